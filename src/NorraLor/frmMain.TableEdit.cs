/*
 * Handles two editing grids on the main form: one for a table's rows and one for its field
 * definitions, both stored in SQLite. The row grid's handlers number the row headers and show data
 * errors. After a row is edited or deleted, they write the bound DataTable back in a transaction
 * on the tab's NtDataBase, which is reopened when disconnected and closed and disposed after each
 * write. The field editor's checks run before the apply button rebuilds the table, and cancel
 * either removes a new table's tab or reloads the saved definition. Most handlers first check the
 * form flags blnEnd and TabCreateNoProc and do nothing while either is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FenbeLia.NtDataBase;
using FenbeLia.RenbeNex;

namespace FenbeLia.NorraLor
{
    public partial class frmMain : Form
    {
        #region datagridview共通

        /// <summary>
        /// 行ヘッダ数値描画
        /// </summary>
        private void dgvData_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // While TabCreateNoProc is set, the handler returns before painting, so the grid draws
            // its default row header.
            if (TabCreateNoProc)
            {
                return;
            }
            try
            {
                //行ヘッダのとき
                if (e.ColumnIndex < 0 && e.RowIndex >= 0)
                {
                    //セルの通常部分を描画する
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.All);

                    //行番号を描画する範囲を決定する
                    Rectangle indexRect = e.CellBounds;
                    // Shrinks the header rectangle by 2 pixels on each side so the right-aligned
                    // number does not touch the border; a 41×22 header draws its text inside
                    // 37×18.
                    indexRect.Inflate(-2, -2);

                    //行番号を描画する
                    TextRenderer.DrawText(e.Graphics,
                                          (e.RowIndex + 1).ToString(),
                                          e.CellStyle.Font,
                                          indexRect,
                                          e.CellStyle.ForeColor,
                                          TextFormatFlags.Right | TextFormatFlags.VerticalCenter);

                    //描画が完了したことを知らせる
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                // Paint errors are logged and not rethrown from the paint event.
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// データでエラー発生時
        /// </summary>
        private void dgvData_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Once blnEnd is set, data errors are no longer reported on rows.
            if (blnEnd)
            {
                return;
            }
            if (TabCreateNoProc)
            {
                return;
            }
            NtDataGridView dtv = (NtDataGridView)sender;
            // Errors on the new-row placeholder are ignored and Cancel is left untouched.
            if (e.RowIndex == dtv.NewRowIndex)
            {
                return;
            }
            try
            {
                if (e.Exception != null)
                {
                    // Cancel is set for every exception, including the ignored case below, and the
                    // problem is shown through the row's ErrorText instead.
                    e.Cancel = true;
                    // The message is compared as exact text, so this branch matches only that
                    // localized wording; any other wording falls to the generic branch.
                    if (e.Exception.Message.Equals("入力文字列の形式が正しくありません。"))
                    {
                        // A bad value in a column headed "Price" at row index 4 gives a message
                        // naming "Price" and row 5, which is 1-based like the painted row headers.
                        dtv.Rows[e.RowIndex].ErrorText = string.Format("[{0}]列、{1}行目のセルでエラーが発生しました。\n\n説明: {2}"
                                                                     , dtv.Columns[e.ColumnIndex].HeaderText
                                                                     , e.RowIndex + 1
                                                                     , e.Exception.Message);
                    }
                    else if (e.Exception.Message.Equals("使用されたパラメータが有効ではありません。"))
                    {
                        //無視
                    }
                    else
                    {
                        // Any other exception text is shown unchanged as the row's error.
                        dtv.Rows[e.RowIndex].ErrorText = e.Exception.Message;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures while setting the error text are only logged.
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// 行入力確定時
        /// </summary>
        private void dgvData_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (blnEnd)
            {
                return;
            }
            if (TabCreateNoProc)
            {
                return;
            }
            NtDataGridView dtv = (NtDataGridView)sender;
            try
            {
                // Returns for the new row or an unchanged row; nothing later in the method sets
                // e.Cancel, so validation is never blocked here.
                if (e.RowIndex == dtv.NewRowIndex || !dtv.IsCurrentRowDirty)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and validation continues.
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// 行入力確定後
        /// </summary>
        private void dgvData_RowValidated(object sender, DataGridViewCellEventArgs e)
        {
            if (blnEnd)
            {
                return;
            }
            if (TabCreateNoProc)
            {
                return;
            }
            try
            {
                NtDataGridView dtv = (NtDataGridView)sender;
                // Clears any error text that DataError put on the row before deciding whether to
                // save, so a corrected row loses its marker.
                dtv.Rows[e.RowIndex].ErrorText = null;

                //無効な行・新規行は更新しない
                if (e.RowIndex >= dtv.dtData.Rows.Count ||
                    e.RowIndex == dtv.NewRowIndex ||
                    ((DataRowView)dtv.CurrentRow.DataBoundItem).Row.RowState == DataRowState.Unchanged)
                {
                    // Reached for an index beyond the bound table's rows, for the new-row
                    // placeholder, or when the current row's DataRow is Unchanged; that state
                    // check reads CurrentRow, not e.RowIndex.
                    return;
                }

                // An empty first cell gets a key before saving: one more than the highest ROWID in
                // the bound table.
                if (string.IsNullOrEmpty(dtv[0, e.RowIndex].Value.ToString()))
                {
                    long lngMaxNo = 0;
                    DataTable dtTemp = dtv.dtData.Copy();
                    // MAX runs on a copy of dtData. With ROWID values 3 and 7 the result is 7,
                    // giving 8; if no row has a ROWID, Compute returns DBNull and the key becomes
                    // 1.
                    object objMax = dtTemp.Compute("MAX(ROWID)", null);
                    if (objMax.Equals(DBNull.Value))
                    {
                        lngMaxNo = 1;
                    }
                    else
                    {
                        // The unboxing cast needs the ROWID column to hold Int64 values; any other
                        // type throws and is logged by the outer catch.
                        lngMaxNo = (long)objMax;
                        lngMaxNo += 1;
                    }
                    dtv[0, e.RowIndex].Value = lngMaxNo;
                }

                // The NtTabControl is taken as the grid's grandparent, so the grid must sit
                // exactly two levels below it.
                NtTabControl ntTab = (NtTabControl)dtv.Parent.Parent;
                try
                {
                    //データ更新
                    if (!ntTab.ntDataBase.ConnectStatus)
                    {
                        // If the stored connection is not open, a new NtDataBase is created on the
                        // tab's file path; the finally below closes and disposes whatever object
                        // ntTab.ntDataBase holds.
                        ntTab.ntDataBase = new NtDataBase.NtDataBase(ntTab.strDBFilePash);
                    }
                    ntTab.ntDataBase.BeginTransaction();
                    // SetDataTable writes the whole dtData through dtv.SQL. A true result is
                    // treated as failure and rolled back; false is committed.
                    if (ntTab.ntDataBase.SetDataTable(dtv.SQL, dtv.dtData))
                    {
                        ntTab.ntDataBase.Rollback();
                    }
                    else
                    {
                        ntTab.ntDataBase.Commit();
                    }
                }
                catch (Exception ex)
                {
                    NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
                }
                finally
                {
                    // Close and Dispose run even after a failure, so each save opens and releases
                    // its own connection.
                    ntTab.ntDataBase.CloseDataBaes();
                    ntTab.ntDataBase.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Errors from the casts or the key assignment are logged and nothing is saved.
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// 行削除確認
        /// </summary>
        private void dgvData_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            if (blnEnd)
            {
                return;
            }
            NtDataGridView dtv = (NtDataGridView)sender;
            try
            {
                // Indices of all selected rows are saved first, because assigning CurrentCell
                // below can reset the selection; they are selected again afterwards.
                ArrayList list = new ArrayList();
                foreach (DataGridViewRow dr in dtv.SelectedRows)
                {
                    list.Add(dr.Index);
                }

                // Moves the current cell to column 1 of the row being deleted, so the grid needs
                // at least two columns.
                dtv.CurrentCell = dtv[1, e.Row.Index];

                foreach (int item in list)
                {
                    dtv.Rows[item].Selected = true;
                }

                // No is the default button, so pressing Enter keeps the row.
                if (MessageBox.Show("行の削除を行います。\r\nよろしいですか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    // The cancelled row stays and the add-row setting is left unchanged.
                    e.Cancel = true;
                }
                else
                {
                    // Adding rows is switched off while the delete goes through; UserDeletedRow
                    // turns it back on in its finally.
                    dtv.AllowUserToAddRows = false;
                }
            }
            catch (Exception ex)
            {
                // On an error here the delete is not cancelled.
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// 行削除後
        /// </summary>
        private void dgvData_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            if (blnEnd)
            {
                return;
            }
            NtDataGridView dtv = (NtDataGridView)sender;
            try
            {
                // Same save path as RowValidated: reopen if disconnected, write all of dtData in a
                // transaction, and roll back on a true result.
                NtTabControl ntTab = (NtTabControl)dtv.Parent.Parent;
                try
                {
                    //データ更新
                    if (!ntTab.ntDataBase.ConnectStatus)
                    {
                        ntTab.ntDataBase = new NtDataBase.NtDataBase(ntTab.strDBFilePash);
                    }
                    ntTab.ntDataBase.BeginTransaction();
                    if (ntTab.ntDataBase.SetDataTable(dtv.SQL, dtv.dtData))
                    {
                        ntTab.ntDataBase.Rollback();
                    }
                    else
                    {
                        ntTab.ntDataBase.Commit();
                    }
                }
                catch (Exception ex)
                {
                    NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
                }
                finally
                {
                    ntTab.ntDataBase.CloseDataBaes();
                    ntTab.ntDataBase.Dispose();
                    // Restores the new-row line that UserDeletingRow switched off, even if the
                    // save failed.
                    dtv.AllowUserToAddRows = true;
                }
            }
            catch (Exception ex)
            {
                // Errors from the cast to the tab control are logged.
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// サイズの入力が正しいか
        /// </summary>
        /// <param name="dgv">データグリッド</param>
        /// <returns>正 = true 誤 = false</returns>
        private bool chkSizeInput(NtDataGridView dgv)
        {
            // Starts true and turns false at the first bad size; a blank size is allowed.
            bool blnRt = true;
            try
            {
                string strBuf = string.Empty;
                //２項目が入力されているかチェック
                for (int cntr = 0; cntr < dgv.Rows.Count; cntr++)
                {
                    char[] delimiterChars = { ',' };
                    //ValueMember専用行
                    if (dgv.Rows[cntr].IsNewRow)
                    {
                        // The loop stops at the new-row placeholder, which the grid keeps last.
                        break;
                    }
                    // Column 2 holds the size text; a null value throws and the catch turns the
                    // result false.
                    strBuf = dgv[2, cntr].Value.ToString();
                    if (strBuf.Trim() == string.Empty)
                    {
                        continue;
                    }
                    // Splits on commas. "10" and "10,2" pass this step, and "10,2,1" fails at
                    // once.
                    string[] WordArray = strBuf.Split(delimiterChars);
                    if (WordArray.Count() > 2)
                    {
                        blnRt = false;
                        return blnRt;
                    }
                    int intBuf;
                    for (int i = 0; i < WordArray.Count(); i++)
                    {
                        intBuf = 0;
                        // A part that is exactly "0" ends the check of that size, so the parts
                        // after it are not examined.
                        if (WordArray[i] == "0")
                        {
                            break;
                        }
                        // An empty part, as in "10," or ",2", is rejected.
                        if (WordArray[i] == string.Empty)
                        {
                            blnRt = false;
                            return blnRt;
                        }
                        // TryParse leaves 0 on failure, so text such as "abc" and a zero written
                        // any other way, such as " 0", are both rejected; "-3" parses and passes.
                        int.TryParse(WordArray[i].Trim(), out intBuf);
                        if (intBuf == 0)
                        {
                            blnRt = false;
                            return blnRt;
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                // Any exception while reading the grid counts as a failed check.
                blnRt = false;
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
            return blnRt;
        }

        /// <summary>
        /// フィールド必須項目が入力されているか
        /// </summary>
        /// <param name="dgv">データグリッド</param>
        /// <returns>正 = true 誤 = false</returns>
        private bool chkFldRequiredSubjectInput(NtDataGridView dgv)
        {
            bool blnRt = true;
            try
            {
                // DataSource must be a DataTable itself, or the cast fails and the check returns
                // false.
                DataTable dtData = (DataTable)dgv.DataSource;
                //フィールド名が空白でないかのチェック
                for (int cntr = 0; cntr < dtData.Rows.Count; cntr++)
                {
                    // Deleted rows are skipped, because reading ItemArray on a deleted DataRow
                    // throws.
                    if (dtData.Rows[cntr].RowState != DataRowState.Deleted)
                    {
                        // Column 0 is the field name; a blank or whitespace-only name fails.
                        if (dtData.Rows[cntr].ItemArray[0].ToString().Trim().Equals(string.Empty))
                        {
                            blnRt = false;
                            return blnRt;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                blnRt = false;
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
            return blnRt;
        }

        /// <summary>
        /// フィールド名が重複しないか
        /// </summary>
        /// <param name="dgv">データグリッド</param>
        /// <returns>正 = true 誤 = false</returns>
        private bool chkFldNameInput(NtDataGridView dgv)
        {
            bool blnRt = true;
            try
            {
                DataTable dtData = (DataTable)dgv.DataSource;
                //フィールド名が重複していないかのチェック
                DataRow[] dr = null;
                for (int cntr = 0; cntr < dtData.Rows.Count; cntr++)
                {
                    if (dtData.Rows[cntr].RowState != DataRowState.Deleted)
                    {
                        // For each live row, selects every row with the same フィールド名. Single quotes
                        // are doubled so a name like O'Neil stays a valid filter literal. Select
                        // skips deleted rows by default and compares by the table's CaseSensitive
                        // setting, so two or more matches mean a duplicate.
                        dr = dtData.Select("フィールド名 = '" + dtData.Rows[cntr].ItemArray[0].ToString().Replace("'", "''") + "'");
                        if (dr.Count() >= 2)
                        {
                            blnRt = false;
                            return blnRt;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and the method returns the current value of blnRt.
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
            return blnRt;
        }

        /// <summary>
        /// テーブル名が重複しないか
        /// </summary>
        /// <param name="txt">テキストボックス</param>
        /// <returns>正 = true 誤 = false</returns>
        private bool chkTblNameInput(TextBox txt)
        {
            bool blnRt = true;
            // Both names are trimmed and upper-cased, so case and surrounding spaces are ignored.
            string strNow = txt.Text.Trim().ToUpper();
            // Tag holds the name the table was saved under; btnAction_Click sets it to the new
            // name after a successful rebuild.
            string strBef = txt.Tag.ToString().Trim().ToUpper();
            try
            {
                // An unchanged name passes without scanning, so the table is not compared with its
                // own list entry.
                if (!strNow.Equals(strBef))
                {
                    //テーブル名が重複していないかのチェック
                    for (int cntr = 0; cntr < lvwTableName.Items.Count; cntr++)
                    {
                        // Any list entry equal after trimming and upper-casing fails the check;
                        // "items" matches "ITEMS".
                        if (strNow.Equals(lvwTableName.Items[cntr].Text.Trim().ToUpper()))
                        {
                            blnRt = false;
                            return blnRt;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                blnRt = false;
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
            return blnRt;
        }


        /// <summary>
        /// 自動採番項目の設定数が正しいか
        /// </summary>
        /// <param name="dgv">データグリッド</param>
        /// <returns>-1 = エラー </returns>
        private int chkAutoIncrementInput(NtDataGridView dgv)
        {
            // Returns how many field rows have 型 exactly 'AUTOINCREMENT', or -1 if the select
            // throws; btnAction_Click rejects counts above 1.
            int retCnt = -1;
            try
            {
                DataTable dtData = (DataTable)dgv.DataSource;
                DataRow[] dr = null;
                // Select covers current rows only, so deleted fields are not counted.
                dr = dtData.Select("型 = 'AUTOINCREMENT'");
                retCnt = dr.Count();
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
                retCnt = -1;
            }
            return retCnt;
        }

        /// <summary>
        /// Apply button: validates the field editor and asks for confirmation, then builds CREATE
        /// TABLE and INSERT…SELECT text from the field rows and test-runs the CREATE in memory. For
        /// an existing table it then renames the old table to a timestamped backup, creates the new
        /// table, drops and recreates indexes and triggers, copies the rows and drops the backup.
        /// </summary>
        private void btnAction_Click(object sender, EventArgs e)
        {
            //SplitContainer
            Button btn = (Button)sender;
            //sub
            NtTabControl ntTab = (NtTabControl)btn.Parent.Parent.Parent.Parent.Parent.Parent;
            //tabTableInfo
            TabPage tabTableInfo = (TabPage)ntTab.Parent;

            //txtTableName;
            TextBox txtTableName = (TextBox)GetControlsObject(((SplitContainer)btn.Parent.Parent.Parent.Parent).Panel1.Controls, "TextBox");
            //dgvTableFieldList
            NtDataGridView dgvTableFieldList = (NtDataGridView)GetControlsObject(((SplitContainer)btn.Parent.Parent).Panel1.Controls, "NtDataGridView");
            NtDataReader drd;
            try
            {
                // The controls above are found at fixed Parent depths, so changing the layout
                // nesting breaks these casts. The checks below run in order and stop at the first
                // failure with an error box.
                if (string.IsNullOrEmpty(txtTableName.Text.Trim()))
                {
                    MessageBox.Show("テーブル名が入力されていません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // A grid whose only row is the new-row placeholder has no fields.
                if (dgvTableFieldList.Rows.Count == 1)
                {
                    if (dgvTableFieldList.Rows[0].IsNewRow)
                    {
                        MessageBox.Show("フィールドが登録されていません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
                if (!chkFldRequiredSubjectInput(dgvTableFieldList))
                {
                    MessageBox.Show("フィールド項目は必須入力です。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (!chkSizeInput(dgvTableFieldList))
                {
                    MessageBox.Show("サイズの入力が不正です。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (!chkFldNameInput(dgvTableFieldList))
                {
                    MessageBox.Show("フィールド名が重複しています。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (!chkTblNameInput(txtTableName))
                {
                    MessageBox.Show("テーブル名が重複しています。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Checked after the others. A count of 1 also adds a warning to the prompt and
                // keeps a separate PRIMARY KEY clause out of the SQL.
                int cntAutoIncrement = chkAutoIncrementInput(dgvTableFieldList);
                if (cntAutoIncrement > 1)
                {
                    MessageBox.Show("AUTOINCREMENT型は１テーブルに複数設定できません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                StringBuilder SbMsg2 = new StringBuilder();
                SbMsg2.AppendLine("フィールド情報を反映します。");
                // blnIsNew chooses between a plain prompt and a warning that changed types may
                // lose data in the copy.
                if (dgvTableFieldList.blnIsNew)
                {
                    SbMsg2.AppendLine("実行してもよろしいですか？");
                }
                else
                {
                    SbMsg2.AppendLine("型を変更していた場合、データが消える恐れが有りますが実行してもよろしいですか？");
                    SbMsg2.AppendLine("(データの移行に失敗した場合、エラーテーブルとして保存する事ができます。)");
                }
                if (cntAutoIncrement == 1)
                {
                    SbMsg2.AppendLine("");
                    SbMsg2.AppendLine("【注意】");
                    SbMsg2.AppendLine("AUTOINCREMENT型の項目のみがキーになります。");
                    SbMsg2.AppendLine("その他の項目をキーに指定していた場合、設定は無視されます。");
                }
                // No is the default button; declining changes nothing.
                if (MessageBox.Show(SbMsg2.ToString(), "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    return;
                }

                // The name is used as typed, without trimming, and is placed directly into the SQL
                // text.
                string strTableName = txtTableName.Text;
                // The backup name is the old name, an underscore, eight date digits, an underscore
                // and nine time digits, with hh on a 12-hour clock.
                string strOldTableName = ntTab.strTableName + "_" + DateTime.Now.ToString("yyyyMMdd_hhmmssfff");

                // pkList collects the names of fields marked as key, in grid order.
                ArrayList pkList = new ArrayList();

                #region テーブルフィールド作成SQL表記
                // SbSqlBase holds the CREATE TABLE. SbCopySql holds an INSERT whose SELECT list
                // has one expression per new column in the same order, so positions line up.
                StringBuilder SbSqlBase = new StringBuilder();
                SbSqlBase.AppendLine("CREATE TABLE " + strTableName);
                SbSqlBase.AppendLine("(");
                StringBuilder SbCopySql = new StringBuilder();
                SbCopySql.AppendLine("INSERT INTO " + strTableName);
                SbCopySql.AppendLine("SELECT");
                #endregion


                DataTable dtData = (DataTable)dgvTableFieldList.DataSource;
                // Both counters rise together, and each decides whether a comma or a space starts
                // the next entry.
                int cntrCol = 0;
                int cntrColIns = 0;
                // Field row columns as used below: 0 name, 1 type, 2 size, 3 NOT NULL flag, 4
                // default, 5 key flag.
                foreach (DataRow dr in dtData.Rows)
                {
                    // Added, Modified and Unchanged rows become columns; deleted field rows fall
                    // to the default branch and are left out of both statements, so those fields
                    // vanish from the new table.
                    switch (dr.RowState)
                    {
                        //追加
                        case DataRowState.Added:
                        //修正
                        case DataRowState.Modified:
                        //変更なし
                        case DataRowState.Unchanged:
                            {
                                #region テーブルフィールド作成SQL表記
                                if (cntrCol != 0)
                                {
                                    SbSqlBase.Append(",");
                                }
                                else
                                {
                                    SbSqlBase.Append(" ");
                                }
                                if (cntrColIns != 0)
                                {
                                    SbCopySql.Append(",");
                                }
                                else
                                {
                                    SbCopySql.Append(" ");
                                }
                                SbSqlBase.Append(dr[0]);
                                SbSqlBase.Append(" ");

                                // The AUTOINCREMENT type is written as SQLite's INTEGER PRIMARY
                                // KEY AUTOINCREMENT column.
                                if (dr[1].ToString().Equals("AUTOINCREMENT"))
                                {
                                    SbSqlBase.Append("INTEGER PRIMARY KEY AUTOINCREMENT ");
                                }
                                else
                                {
                                    SbSqlBase.Append(dr[1]);
                                }

                                // A non-empty size is added in parentheses, so type DECIMAL with
                                // size "10,2" becomes DECIMAL(10,2).
                                if (!dr[2].ToString().Equals(string.Empty))
                                {
                                    SbSqlBase.Append("(");
                                    SbSqlBase.Append(dr[2]);
                                    SbSqlBase.Append(")");
                                }
                                SbSqlBase.Append(" ");
                                //規定
                                if (!dr[4].ToString().Equals(string.Empty))
                                {
                                    // The default text is inserted as written, so a string default
                                    // needs its own quotes, such as 'abc'.
                                    SbSqlBase.Append("DEFAULT ");
                                    SbSqlBase.Append(dr[4]);
                                    SbSqlBase.Append(" ");
                                }
                                //NOT NULL
                                if (dr[3].ToString().ToUpper() == "TRUE")
                                {
                                    // The flag is compared upper-cased with "TRUE", which matches
                                    // a boolean cell's "True" text.
                                    SbSqlBase.Append("NOT NULL");
                                    SbSqlBase.Append(" ");
                                }

                                //PRIMARY KEY
                                if (dr[5].ToString().ToUpper() == "TRUE")
                                {
                                    // Key fields are gathered here for a table-level clause
                                    // written after the loop.
                                    pkList.Add(dr[0]);
                                }
                                // Each column definition ends its own line.
                                SbSqlBase.AppendLine("");
                                #endregion
                                #region テーブル間でデータをコピーするためのINSERTSQL
                                //新規行
                                if (dr.RowState == DataRowState.Added)
                                {
                                    // A new field has no source column. It gets the type's initial
                                    // value from GetTypeInitValue when NOT NULL or key, otherwise
                                    // NULL.
                                    if (dr[3].ToString().ToUpper() == "TRUE" || dr[5].ToString().ToUpper() == "TRUE")
                                    {
                                        SbCopySql.AppendLine(GetTypeInitValue(dr[1].ToString()));
                                    }
                                    else
                                    {
                                        SbCopySql.AppendLine("NULL");
                                    }
                                }
                                else//既存行
                                {
                                    if (dr[3].ToString().ToUpper() == "TRUE" || dr[5].ToString().ToUpper() == "TRUE")
                                    {
                                        // An existing field reads the column under its original
                                        // name, so a renamed field still copies its old data. NOT
                                        // NULL or key fields are wrapped as IFNULL(oldname,
                                        // initial value) so null source values fit the constraint.
                                        SbCopySql.AppendLine("IFNULL(" + dr[0, DataRowVersion.Original].ToString() + "," + GetTypeInitValue(dr[1].ToString()) + ")");
                                    }
                                    else
                                    {
                                        SbCopySql.AppendLine(dr[0, DataRowVersion.Original].ToString());
                                    }
                                }
                                #endregion
                                // The counters advance only for columns that were written.
                                cntrCol += 1;
                                cntrColIns += 1;
                                break;
                            }
                        case DataRowState.Detached | DataRowState.Unchanged:
                        case DataRowState.Detached:
                        //削除行
                        case DataRowState.Deleted:
                        default:
                            {
                                // Nothing is written for these states.
                                break;
                            }
                    }
                }
                // A table-level key is added only when fields are marked and no AUTOINCREMENT
                // field exists, since that field already carries the key; keys id and code give
                // ",PRIMARY KEY ( id," then "code)".
                if (pkList.Count != 0 && cntAutoIncrement != 1)
                {
                    SbSqlBase.Append(",");
                    SbSqlBase.Append("PRIMARY KEY (");
                    for (int cntr = 0; cntr < pkList.Count; cntr++)
                    {
                        if (cntr != 0)
                        {
                            SbSqlBase.AppendLine(",");
                        }
                        else
                        {
                            SbSqlBase.AppendLine(" ");
                        }
                        SbSqlBase.Append(pkList[cntr]);
                    }
                    SbSqlBase.AppendLine(")");
                }

                // Closes the column list of the CREATE statement.
                SbSqlBase.AppendLine(" ) ");
                // For a new table the SELECT has no FROM, and the copy below runs only for
                // existing tables, so it is never executed.
                if (!dgvTableFieldList.blnIsNew)
                {
                    SbCopySql.AppendLine("FROM " + strOldTableName);
                }

                // The CREATE is tried in memory first. A true result means it failed, exc holds
                // the reason, and nothing is changed on disk.
                Exception exc = new Exception();
                if (ntTab.ntDataBase.CheckExecuteSQLInMemory(SbSqlBase.ToString(), ref exc))
                {
                    MessageBox.Show(this, string.Format(
            "以下のエラーが発生したため、処理を中断しました。\n\nエラー【{0}】", exc.Message), "エラーが発生しました"
                  , MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Reopens the tab's database if an earlier handler left it closed.
                if (!ntTab.ntDataBase.ConnectStatus)
                {
                    ntTab.ntDataBase = new NtDataBase.NtDataBase(ntTab.strDBFilePash);
                }

                #region index・trigger対応
                StringBuilder sqlIndex = new StringBuilder();
                // Lists indexes and triggers stored for the old table name. Rows with NULL or
                // empty SQL, such as SQLite's automatic indexes, fail the comparison and are left
                // out.
                sqlIndex.AppendLine("SELECT TYPE,NAME,SQL FROM SQLite_Master");
                sqlIndex.AppendLine("WHERE");
                sqlIndex.AppendLine("    (TYPE = 'index' OR TYPE = 'trigger')");
                sqlIndex.AppendLine("AND SQL <> ''");
                // Single quotes in the name are doubled inside the literal.
                sqlIndex.AppendLine("AND TBL_NAME = '" + ntTab.strTableName.Replace("'", "''") + "'");
                drd = ntTab.ntDataBase.ExecuteReader(sqlIndex.ToString());

                ArrayList indexSql = new ArrayList();
                ArrayList trigerSql = new ArrayList();

                // Each row adds a DROP statement to trigerSql, for indexes and triggers alike, and
                // its CREATE text, rewritten for the new name, to indexSql.
                while (drd.Read())
                {
                    //とりあえず全部消す
                    trigerSql.Add("DROP " + drd.GetCnvString(0) + " " + drd.GetCnvString(1));
                    // Every occurrence of the old table name as a whole name in the stored CREATE
                    // text is replaced, so the recreated objects point at the new table. Names that
                    // only contain it, such as a column "item_name" of "item", stay.
                    indexSql.Add(Regex.Replace(drd.GetCnvString(2), @"(?<!\w)" + Regex.Escape(ntTab.strTableName) + @"(?!\w)", m => txtTableName.Text));
                }
                #endregion

                if (!dgvTableFieldList.blnIsNew)
                {
                    #region データが既存の場合
                    // Since SQLite 3.25 a rename also points views at the renamed (backup) table,
                    // which is dropped below; the legacy rename leaves them on the table name.
                    ntTab.ntDataBase.ExecuteNonQuery("PRAGMA legacy_alter_table = ON");
                    StringBuilder TableRenameSql = new StringBuilder();
                    //テーブルSQL
                    TableRenameSql.AppendLine(" ALTER TABLE ");
                    TableRenameSql.AppendLine(ntTab.strTableName);
                    TableRenameSql.AppendLine(" RENAME TO ");
                    TableRenameSql.AppendLine(strOldTableName);
                    // The rename runs before the CREATE, so a table kept under the same name does
                    // not collide with the new one.
                    drd = ntTab.ntDataBase.ExecuteReader(TableRenameSql.ToString());
                    #endregion
                }

                #region 実際のSQL実行
                // Creates the new table. The DROPs then remove the old index and trigger names,
                // which the rename moved to the backup table, so the rewritten CREATEs can reuse
                // those names on the new table.
                drd = ntTab.ntDataBase.ExecuteReader(SbSqlBase.ToString());
                //index / trigger対応
                foreach (string strSql in trigerSql)
                {
                    ntTab.ntDataBase.ExecuteReader(strSql);
                }
                foreach (string strSql in indexSql)
                {
                    ntTab.ntDataBase.ExecuteReader(strSql);
                }
                if (!dgvTableFieldList.blnIsNew)
                {
                    bool blnErr = false;
                    Exception excErr = new Exception();
                    // The copy runs with error capture. On failure the user may keep the backup,
                    // and the default No drops it; on success the backup is dropped.
                    drd = ntTab.ntDataBase.ExecuteReader(SbCopySql.ToString(), ref blnErr, ref excErr);
                    if (blnErr)
                    {
                        if (MessageBox.Show("データの移行でエラーが有りました。\r\n元のテーブル[" + strOldTableName + "]を保存しますか？\r\n(※インデックス・トリガーの情報は付いていません。)", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                        {
                            StringBuilder sqlOldTblDel = new StringBuilder();
                            sqlOldTblDel.AppendLine(" DROP TABLE ");
                            sqlOldTblDel.AppendLine(strOldTableName);
                            drd = ntTab.ntDataBase.ExecuteReader(sqlOldTblDel.ToString());
                        }
                    }
                    else
                    {
                        StringBuilder sqlOldTblDel = new StringBuilder();
                        sqlOldTblDel.AppendLine(" DROP TABLE ");
                        sqlOldTblDel.AppendLine(strOldTableName);
                        drd = ntTab.ntDataBase.ExecuteReader(sqlOldTblDel.ToString());
                    }
                }
                #endregion

                #region テーブル一覧更新
                // AcceptChanges makes every field row Unchanged, so the next apply treats the
                // current names as original names.
                dtData.AcceptChanges();

                dgvTableFieldList.DataSource = dtData;
                // Tag and strTableName now hold the new name, which later duplicate checks and
                // backup names use.
                txtTableName.Tag = strTableName;
                dgvTableFieldList.blnIsNew = false;
                ntTab.strTableName = strTableName;
                // The tab caption keeps the text before its first ':' and appends the new name, so
                // "Table:old" becomes "Table:new".
                ntTab.Parent.Text = ntTab.Parent.Text.Split(':')[0] + ":" + strTableName;

                // The refresh menu actions run through PerformClick. The tab control is then
                // looked up again from tabTableInfo, not reused, and its second page is selected.
                mnuTabTableInfoDispReFresh.PerformClick();
                mnulvwTableNameDispReFresh.PerformClick();
                ntTab = (NtTabControl)GetControlsObject(tabTableInfo.Controls, "NtTabControl");
                ntTab.SelectedTab = ntTab.TabPages[1];
                #endregion
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
            finally
            {
                // The finally also runs after validation returns, so the tab's database is closed
                // and disposed after every click.
                ntTab.ntDataBase.CloseDataBaes();
                ntTab.ntDataBase.Dispose();
            }

        }

        /// <summary>
        /// Cancel button, using the same fixed Parent walk. For a new table it asks and removes the
        /// whole tab page; for an existing table it asks and reloads the saved definition, dropping
        /// unsaved edits.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            //SplitContainer
            Button btn = (Button)sender;
            //sub
            NtTabControl ntTab = (NtTabControl)btn.Parent.Parent.Parent.Parent.Parent.Parent;
            //tabTableInfo
            TabPage tabTableInfo = (TabPage)ntTab.Parent;
            //txtTableName;
            TextBox txtTableName = (TextBox)GetControlsObject(((SplitContainer)btn.Parent.Parent.Parent.Parent).Panel1.Controls, "TextBox");
            //dgvTableFieldList
            NtDataGridView dgvTableFieldList = (NtDataGridView)GetControlsObject(((SplitContainer)btn.Parent.Parent).Panel1.Controls, "NtDataGridView");
            try
            {
                //新規の場合
                if (dgvTableFieldList.blnIsNew)
                {
                    if (MessageBox.Show("キャンセルします。よろしいですか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        return;
                    }
                    // The page is removed only while tabMain has a selected page, and GC.Collect
                    // follows the removal.
                    if (tabMain.SelectedIndex != -1)
                    {
                        tabMain.TabPages.Remove(tabTableInfo);
                        GC.Collect();
                    }
                }
                else//編集の場合
                {
                    if (MessageBox.Show("値を元に戻します。よろしいですか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        return;
                    }

                    // Refresh reloads the definition from the database. The tab control is then
                    // fetched again from tabTableInfo and its second page selected.
                    mnuTabTableInfoDispReFresh.PerformClick();
                    ntTab = (NtTabControl)GetControlsObject(tabTableInfo.Controls, "NtTabControl");
                    ntTab.SelectedTab = ntTab.TabPages[1];
                }
            }
            catch (Exception ex)
            {
                // Errors from the dialogs or the refresh are logged.
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }

        }

        #endregion
    }
}
