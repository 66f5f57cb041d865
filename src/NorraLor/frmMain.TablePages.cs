using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.Drawing;

using FenbeLia;
using FenbeLia.SynoDor;
using FenbeLia.RenbeNex;
using FenbeLia.NtDataBase;

namespace FenbeLia.NorraLor
{
    /// <summary>
    /// メインフォームクラスです。
    /// </summary>
    public partial class frmMain : Form
    {
        #region "フィールドデータ"
        /// <summary>
        /// 子画面にフィールドデータを表示します。
        /// </summary>
        /// <param name="ntTab">タブコントロール</param>
        /// <param name="intTabIndex">タブインデックス（追加先）</param>
        /// <param name="strTableName">テーブル名</param>
        private void ntTab_AddField(ref NtTabControl ntTab, int intTabIndex, string strTableName)
        {
            // The page is laid out as a fixed top strip holding the table name, a grid below it,
            // and a fixed bottom strip holding the two buttons.
            try
            {
                // 操作ボタン
                SplitContainer spcOpeBtn = new SplitContainer();
                // spc is declared outside the inner try because the grid is added to spc.Panel1 at
                // the end of the method.
                SplitContainer spc       = new SplitContainer();
                Label lblTableName       = new Label();
                TextBox txtTableName     = new TextBox();
                Button btnAction         = new Button();
                Button btnCancel         = new Button();

                // Any exception while building the layout is swallowed here, and the grid below is
                // still built and added.
                try
                {
                    spcOpeBtn.Dock             = System.Windows.Forms.DockStyle.Fill;
                    spcOpeBtn.Orientation      = System.Windows.Forms.Orientation.Horizontal;
                    spcOpeBtn.TabStop          = false;
                    spcOpeBtn.IsSplitterFixed  = true;
                    // SplitterDistance on a horizontal split is Panel1's height, so the name strip
                    // is MY_FONT_SIZE pixels tall. FixedPanel keeps that height when the tab is
                    // resized.
                    spcOpeBtn.SplitterDistance = MY_FONT_SIZE;
                    spcOpeBtn.FixedPanel       = System.Windows.Forms.FixedPanel.Panel1;
                    ntTab.TabPages[intTabIndex].Controls.Add(spcOpeBtn);

                    txtTableName.Dock = System.Windows.Forms.DockStyle.Left;
                    txtTableName.Text = strTableName;
                    // Tag keeps the name the page was opened with, while Text can be edited
                    // afterwards.
                    txtTableName.Tag = strTableName;
                    lblTableName.Dock = System.Windows.Forms.DockStyle.Left;
                    lblTableName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    lblTableName.Text = "テーブル名";
                    spcOpeBtn.Panel1.Controls.Add(txtTableName);
                    // Left-docked controls are laid out from the last one added, so the label,
                    // added second, sits at the far left with the text box to its right.
                    spcOpeBtn.Panel1.Controls.Add(lblTableName);

                    spc.Dock             = System.Windows.Forms.DockStyle.Fill;
                    spc.Orientation      = System.Windows.Forms.Orientation.Horizontal;
                    spc.TabStop          = false;
                    spc.IsSplitterFixed  = true;
                    // Panel2, which holds the buttons, gets about MY_FONT_SIZE pixels (less the
                    // splitter width). Because it is the fixed panel, the grid in Panel1 takes any
                    // extra height.
                    spc.SplitterDistance = spc.Height - MY_FONT_SIZE;
                    spc.FixedPanel       = System.Windows.Forms.FixedPanel.Panel2;
                    spcOpeBtn.Panel2.Controls.Add(spc);
                    btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
                    btnCancel.AutoSize = true;
                    // An empty table name means a new table is being defined, so the button
                    // cancels; for an existing table it reverts the edits.
                    if (string.IsNullOrEmpty(strTableName))
                    {
                        btnCancel.Text = "キャンセル(&C)";
                    }
                    else
                    {
                        btnCancel.Text = "元に戻す(&C)";
                    }
                    btnCancel.Click += btnCancel_Click;
                    btnAction.Dock = System.Windows.Forms.DockStyle.Right;
                    btnAction.AutoSize = true;
                    btnAction.Text = "反映(&S)";
                    btnAction.Click += btnAction_Click;
                    // Right-docked controls are also laid out from the last one added, so
                    // btnAction ends up at the far right and btnCancel to its left.
                    spc.Panel2.Controls.Add(btnCancel);
                    spc.Panel2.Controls.Add(btnAction);
                }
                catch
                {
                }

                // NtDataGridView
                DataColumn column;
                // Columns of the backing table are named the same as the grid columns so that the
                // DataPropertyName mapping below can bind them. The two flag columns are Boolean
                // so that they can back the check box columns.
                DataTable table = new DataTable("フィールド");
                column = new DataColumn("フィールド名", System.Type.GetType("System.String"));
                table.Columns.Add(column);
                column = new DataColumn("型", System.Type.GetType("System.String"));
                table.Columns.Add(column);
                column = new DataColumn("サイズ", System.Type.GetType("System.String"));
                table.Columns.Add(column);
                column = new DataColumn("NOT NULL制約", System.Type.GetType("System.Boolean"));
                table.Columns.Add(column);
                column = new DataColumn("デフォルト値", System.Type.GetType("System.String"));
                table.Columns.Add(column);
                column = new DataColumn("PK", System.Type.GetType("System.Boolean"));
                table.Columns.Add(column);
                // The table is wrapped in a DataSet and later fetched back by name as the grid's
                // DataSource.
                DataSet myTables = new DataSet("DataSet");
                myTables.Tables.Add(table);

                NtDataGridView dgv = new NtDataGridView();
                // With column generation off, only the six columns built below are shown, and each
                // is bound through DataPropertyName.
                dgv.AutoGenerateColumns = false;
                dgv.Dock = System.Windows.Forms.DockStyle.Fill;
                dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
                dgv.Font = new System.Drawing.Font(MY_FONT, MY_FONT_SIZE);

                // These handlers keep the size, NOT NULL, default and PK cells locked or open to
                // match the type in column 1. They also confirm deletes and toggle the new-row
                // line around a deletion.
                dgv.BindingContextChanged += dgv_BindingContextChanged;
                dgv.CellValidated += dgv_CellValidated;
                dgv.UserDeletingRow += dgv_UserDeletingRow;
                dgv.UserDeletedRow += dgv_UserDeletedRow;
                dgv.EnableHeadersVisualStyles = false;
                dgv.blnIsNew = false;
                // The Enter-key behaviour comes from the user's option setting, which is stored as
                // a string.
                dgv.blnEnterRightMove = ntString.StringToBool(optionInfo.DataGridVewEnterRightMove);

                DataGridViewTextBoxColumn dgvColFieldName = new DataGridViewTextBoxColumn();
                dgvColFieldName.Name = "フィールド名";

                DataGridViewComboBoxColumn dgvColType = new DataGridViewComboBoxColumn();
                dgvColType.Name = "型";
                // The drop-down is drawn only on the current cell; other rows show plain text.
                dgvColType.DisplayStyleForCurrentCellOnly = true;

                DataGridViewTextBoxColumn dgvColSize = new DataGridViewTextBoxColumn();
                dgvColSize.Name = "サイズ";
                // Size and default values are right-aligned, as numbers usually are.
                dgvColSize.CellTemplate.Style.Alignment = DataGridViewContentAlignment.MiddleRight;

                DataGridViewCheckBoxColumn dgvColNotNull = new DataGridViewCheckBoxColumn();
                dgvColNotNull.Name = "NOT NULL制約";

                DataGridViewTextBoxColumn dgvColDflt = new DataGridViewTextBoxColumn();
                dgvColDflt.Name = "デフォルト値";
                dgvColDflt.CellTemplate.Style.Alignment = DataGridViewContentAlignment.MiddleRight;

                DataGridViewCheckBoxColumn dgvColPrimaryKey = new DataGridViewCheckBoxColumn();
                dgvColPrimaryKey.Name = "PK";

                dgv.Columns.Add(dgvColFieldName);
                dgv.Columns.Add(dgvColType);
                dgv.Columns.Add(dgvColSize);
                dgv.Columns.Add(dgvColNotNull);
                dgv.Columns.Add(dgvColDflt);
                dgv.Columns.Add(dgvColPrimaryKey);

                // The type list is every strDataType in aryType, sorted by name. A type cell's
                // value is expected to be one of these items.
                var q = from cdt in aryType.Cast<COLUMN_DATA_TYPE>()
                        orderby cdt.strDataType
                        select cdt.strDataType;
                dgvColType.Items.AddRange(q.ToArray());

                // Each grid column is bound to the DataTable column of the same name, so column
                // order in the grid is fixed by the Add calls above.
                dgv.Columns["フィールド名"].DataPropertyName = "フィールド名";
                dgv.Columns["型"].DataPropertyName           = "型";
                dgv.Columns["サイズ"].DataPropertyName       = "サイズ";
                dgv.Columns["NOT NULL制約"].DataPropertyName = "NOT NULL制約";
                dgv.Columns["デフォルト値"].DataPropertyName = "デフォルト値";
                dgv.Columns["PK"].DataPropertyName           = "PK";

                // SQLを実行します。
                NtDataReader ntDataReader = null;
                // For a new table the grid starts empty and only blnIsNew changes.
                if (!string.IsNullOrEmpty(strTableName))
                {
                    StringBuilder SQL = new StringBuilder();
                    // Double quotes inside the name are doubled so it stays one quoted identifier,
                    // e.g. my"tab becomes "my""tab".
                    SQL.AppendLine("PRAGMA TABLE_INFO(\"" + strTableName.Replace("\"", "\"\"") + "\")");
                    ntDataReader = ntTab.ntDataBase.ExecuteReader(SQL.ToString());

                    // The returned index is compared with the zero-based row count below. A value
                    // that equals no row position marks no column as AUTOINCREMENT.
                    int intAutoIncrementColumnIndex = GetAutoIncrementColIdx(strTableName, ntTab.ntDataBase);

                    object[] objTemp;
                    string strDataType = string.Empty;
                    string strDataTypeName = string.Empty;
                    string strDataTypeSize = string.Empty;
                    int intCount = 0;
                    while (ntDataReader.Read())
                    {
                        objTemp = new object[6];

                        objTemp[0] = ntDataReader.GetCnvString(1);

                        if (intAutoIncrementColumnIndex == intCount)
                        {
                            strDataTypeName = "AUTOINCREMENT";
                            strDataTypeSize = string.Empty;
                        }
                        else
                        {
                            strDataType = ntDataReader.GetCnvString(2);
                            // A declared type with a size is split at the first parenthesis into
                            // name and size.
                            if (strDataType.IndexOf("(") != -1)
                            {
                                strDataTypeName = strDataType.Split('(')[0];
                                string tempstr = strDataType.Split('(')[1];
                                // The size is the text after the parenthesis minus its last
                                // character. For VARCHAR(20) that is 20) cut to 20, and for
                                // DECIMAL(10,2) it is 10,2) cut to 10,2.
                                strDataTypeSize = tempstr.Substring(0, strDataType.Split('(')[1].Length - 1);
                            }
                            else
                            {
                                strDataTypeName = strDataType;
                                strDataTypeSize = string.Empty;
                            }
                        }

                        // The lookup is case-insensitive. A type not listed in aryType, the
                        // AUTOINCREMENT name included, leaves both type and size blank rather than
                        // putting an unlisted value into the combo cell.
                        if (chkExistDataType(strDataTypeName))
                        {
                            // The name is stored in upper case, so integer and INTEGER load the
                            // same way.
                            objTemp[1] = strDataTypeName.ToUpper();
                            objTemp[2] = strDataTypeSize;
                        }
                        else
                        {
                            objTemp[1] = string.Empty;
                            objTemp[2] = string.Empty;
                        }

                        // notnull is 1 or 0 and becomes "True" or "False", which the Boolean
                        // DataTable column accepts.
                        objTemp[3] = StringToBoolStr(ntDataReader.GetCnvString(3));
                        // With no default, slot 4 is left unset, so the default-value cell starts
                        // empty.
                        if (ntDataReader.GetCnvString(4) != string.Empty)
                        {
                            objTemp[4] = ntDataReader.GetCnvString(4);
                        }
                        // pk is the column's position within the key, 1, 2 or 3 for a composite
                        // key, and 0 for a column outside it.
                        objTemp[5] = (ntDataReader.GetCnvString(5) != "0").ToString();
                        table.Rows.Add(objTemp);

                        intCount++;
                    }
                    ntDataReader.Dispose();
                    // blnIsNew records whether the grid describes a table that already exists
                    // (false) or one being defined (true).
                    dgv.blnIsNew = false;
                }
                else
                {
                    dgv.blnIsNew = true;
                }

                // Sorting is turned off on every column so that row order stays the column order
                // from the database.
                foreach (DataGridViewColumn c in dgv.Columns)
                {
                    c.SortMode = DataGridViewColumnSortMode.NotSortable;
                }

                // Accepting changes marks the loaded rows Unchanged, so only the user's later
                // edits alter each row's RowState.
                myTables.Tables[0].AcceptChanges();
                // The data source is set before the grid is placed in the panel, so the
                // BindingContextChanged handler finds data when the grid joins the form.
                dgv.DataSource = myTables.Tables["フィールド"];
                spc.Panel1.Controls.Add(dgv);
            }
            catch (Exception ex)
            {
                // Errors are logged with this class and method name, and the caller gets no
                // exception.
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// DataGridViewのデータを削除するときのイベントです。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgv_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            // While blnEnd is set, the handler does nothing, so rows are deleted with no prompt.
            if (blnEnd)
            {
                return;
            }

            NtDataGridView dgv = (NtDataGridView)sender;
            try
            {
                // Setting CurrentCell resets the row selection, so the selected row indexes are
                // saved first and reselected afterwards.
                ArrayList selectrow = new ArrayList();
                foreach (DataGridViewRow row in dgv.SelectedRows)
                {
                    selectrow.Add(row.Index);
                }
                // The current cell moves to the type column of the row being deleted.
                dgv.CurrentCell = dgv[1, e.Row.Index];
                foreach (int index in selectrow)
                {
                    dgv.Rows[index].Selected = true;
                }

                // No is the default button. The event fires once per row being deleted, so
                // removing three selected rows asks three times.
                if (MessageBox.Show("行の削除を行います。\r\nよろしいですか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    // Cancelling keeps this row and leaves AllowUserToAddRows as it was.
                    e.Cancel = true;
                    return;
                }

                // The new-row line is hidden only once a deletion is confirmed. dgv_UserDeletedRow
                // turns it back on after the row is gone.
                dgv.AllowUserToAddRows = false;
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// DataGridViewのデータを削除したときのイベントです。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgv_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            // While blnEnd is set, AllowUserToAddRows is left as dgv_UserDeletingRow set it.
            if (blnEnd)
            {
                return;
            }

            NtDataGridView dgv = (NtDataGridView)sender;
            try
            {
                // This restores the new-row line that dgv_UserDeletingRow hid once the delete was
                // confirmed.
                dgv.AllowUserToAddRows = true;
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// DataGridViewの行に色指定をします。
        /// AUTOINCREMENTの場合は、列を無効（色を消す）にします。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgv_BindingContextChanged(object sender, EventArgs e)
        {
            // This runs again each time the grid's binding context changes, and it reapplies the
            // locks from the type values in the loaded rows.
            NtDataGridView dgv = (NtDataGridView)sender;
            try
            {
                if (dgv.DataSource == null)
                {
                    // 初期時の場合は何もしません。
                    return;
                }

                // Rows.Count includes the new-row line, whose empty type cell is skipped by the
                // null check below.
                for (int intRowIndex = 0; intRowIndex < dgv.Rows.Count; intRowIndex++)
                {
                    if (dgv[1, intRowIndex].Value != null)
                    {
                        // This match is case-sensitive, which fits loaded rows because their type
                        // names were stored in upper case.
                        if (dgv[1, intRowIndex].Value.ToString().Equals("AUTOINCREMENT"))
                        {
                            //非アクティブ時はグレーにする。
                            dgv[2, intRowIndex].ReadOnly = true;
                            dgv[3, intRowIndex].ReadOnly = true;
                            dgv[4, intRowIndex].ReadOnly = true;
                            dgv[5, intRowIndex].ReadOnly = true;

                            dgv[2, intRowIndex].Style.BackColor = SystemValue.NoInputRichTextBackColor;
                            dgv[3, intRowIndex].Style.BackColor = SystemValue.NoInputRichTextBackColor;
                            dgv[4, intRowIndex].Style.BackColor = SystemValue.NoInputRichTextBackColor;
                            dgv[5, intRowIndex].Style.BackColor = SystemValue.NoInputRichTextBackColor;
                        }
                        else if (!chkDataTypeSizeInput((string)dgv[1, intRowIndex].Value))
                        {
                            // For a listed type without a size, only the size cell is locked. For
                            // a type not in aryType, chkDataTypeSizeInput also returns false, so
                            // the size cell is locked as well.
                            dgv[2, intRowIndex].ReadOnly = true;

                            dgv[2, intRowIndex].Style.BackColor = SystemValue.NoInputRichTextBackColor;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// DataGridViewのセル編集終了時の発生するイベントです。
        /// AUTOINCREMENTの場合は、列を無効（色を消す）にします。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgv_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            // Unlike the binding handler, this one reacts to a single edited cell, and it also
            // changes values as well as locks.
            NtDataGridView dgv = (NtDataGridView)sender;
            try
            {
                if (dgv.DataSource == null)
                {
                    // 初期時の場合は何もしません。
                    return;
                }

                //新規行への入力では何もせずに抜ける。
                if (e.RowIndex == dgv.NewRowIndex)
                {
                    // The new-row line gets no values or locks until it becomes a real row.
                    return;
                }

                // 値変更列の場合は入力可、不可の調整を行います。
                if (e.ColumnIndex.Equals(1))
                {
                    // Here the type is compared case-insensitively, so a typed autoincrement is
                    // treated the same as AUTOINCREMENT.
                    if (dgv[e.ColumnIndex, e.RowIndex].Value != null && dgv[e.ColumnIndex, e.RowIndex].Value.ToString().ToUpper().Equals(@"AUTOINCREMENT"))
                    {
                        // An AUTOINCREMENT row is forced to no size, NULL allowed, no default and
                        // PK set, and then all four cells are locked so those values stay.
                        dgv[2, e.RowIndex].Value = string.Empty;
                        dgv[3, e.RowIndex].Value = false;
                        dgv[4, e.RowIndex].Value = string.Empty;
                        dgv[5, e.RowIndex].Value = true;

                        dgv[2, e.RowIndex].ReadOnly = true;
                        dgv[3, e.RowIndex].ReadOnly = true;
                        dgv[4, e.RowIndex].ReadOnly = true;
                        dgv[5, e.RowIndex].ReadOnly = true;

                        dgv[2, e.RowIndex].Style.BackColor = SystemValue.NoInputRichTextBackColor;
                        dgv[3, e.RowIndex].Style.BackColor = SystemValue.NoInputRichTextBackColor;
                        dgv[4, e.RowIndex].Style.BackColor = SystemValue.NoInputRichTextBackColor;
                        dgv[5, e.RowIndex].Style.BackColor = SystemValue.NoInputRichTextBackColor;
                    }
                    else if (chkDataTypeSizeInput((string)dgv[e.ColumnIndex, e.RowIndex].Value))
                    {
                        // A type that takes a size unlocks all four cells. This also reopens a row
                        // changed away from AUTOINCREMENT.
                        dgv[2, e.RowIndex].ReadOnly = false;
                        dgv[3, e.RowIndex].ReadOnly = false;
                        dgv[4, e.RowIndex].ReadOnly = false;
                        dgv[5, e.RowIndex].ReadOnly = false;

                        dgv[2, e.RowIndex].Style.BackColor = Color.White;
                        dgv[3, e.RowIndex].Style.BackColor = Color.White;
                        dgv[4, e.RowIndex].Style.BackColor = Color.White;
                        dgv[5, e.RowIndex].Style.BackColor = Color.White;
                    }
                    else
                    {
                        // A type without a size clears any size already entered and locks it. The
                        // other cells are opened, as a row changed away from AUTOINCREMENT has
                        // them locked.
                        dgv[2, e.RowIndex].Value = string.Empty;
                        dgv[2, e.RowIndex].ReadOnly = true;
                        dgv[3, e.RowIndex].ReadOnly = false;
                        dgv[4, e.RowIndex].ReadOnly = false;
                        dgv[5, e.RowIndex].ReadOnly = false;

                        dgv[2, e.RowIndex].Style.BackColor = SystemValue.NoInputRichTextBackColor;
                        dgv[3, e.RowIndex].Style.BackColor = Color.White;
                        dgv[4, e.RowIndex].Style.BackColor = Color.White;
                        dgv[5, e.RowIndex].Style.BackColor = Color.White;
                    }
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// データ型サイズが、入力可かチェックします。
        /// </summary>
        /// <param name="strDataType">データ型（特殊な型、日本語型は利用不可）</param>
        /// <returns>データ型サイズが、入力可の場合、true。</returns>
        private bool chkDataTypeSizeInput(string strDataType)
        {
            // The result starts as false, so an unknown type, an exception or a size flag of "1"
            // all mean no size can be entered.
            bool blnRtn = false;
            string strTemp = string.Empty;
            try
            {
                // The match here is exact and case-sensitive, unlike chkExistDataType.
                var q = from cdt in aryType.Cast<COLUMN_DATA_TYPE>()
                        where cdt.strDataType == strDataType
                        select cdt.strSizeUnu;
                if (q.Count() > 0)
                {
                    // If several entries share the name, the flag of the last one decides.
                    foreach (string p in q)
                    {
                        strTemp = p;
                    }
                    // Any flag other than "1", e.g. "0" or an empty string, allows a size. A null
                    // flag throws inside the try, is logged, and gives false.
                    if (!strTemp.Equals(@"1"))
                    {
                        blnRtn = true;
                    }
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }

            return blnRtn;
        }

        /// <summary>
        /// データタイプ名が定義されているかチェックします。
        /// </summary>
        /// <param name="strDataType">チェックをする型名</param>
        /// <returns>存在しない場合は、false。</returns>
        private bool chkExistDataType(string strDataType)
        {
            // The result starts as true, so an exception, such as a null type name, is logged and
            // still reports the type as existing.
            bool blnRtn = true;
            try
            {
                // Both sides are upper-cased, so integer matches an entry named INTEGER.
                var q = from cdt in aryType.Cast<COLUMN_DATA_TYPE>()
                        where cdt.strDataType.ToUpper() == strDataType.ToUpper()
                        select cdt.strSizeUnu;
                if (q.Count() == 0)
                {
                    blnRtn = false;
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }

            return blnRtn;
        }

        /// <summary>
        /// 数字文字列の0,1を文字列にします。
        /// </summary>
        /// <param name="strBuf">文字の数字（0,1のみ）</param>
        /// <returns>文字列の場合は、"True"、"False"</returns>
        private string StringToBoolStr(string strBuf)
        {
            // Only "1" after trimming gives "True". Any other text gives "False", and a null input
            // throws, is logged, and also gives "False".
            string strRtn = "False";
            try
            {
                if (strBuf.Trim().Equals("1"))
                {
                    strRtn = "True";
                }
                else
                {
                    strRtn = "False";
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }

            return strRtn;
        }
        #endregion

        #region "インデックス"
        /// <summary>
        /// 子画面にインデックスを表示します。
        /// </summary>
        /// <param name="ntTab">タブコントロール</param>
        /// <param name="intTabIndex">タブインデックス（追加先）</param>
        /// <param name="strTableName">テーブル名</param>
        private void ntTab_AddIndex(ref NtTabControl ntTab, int intTabIndex, string strTableName)
        {
            // Index rows for the table are read from sqlite_master and shown as read-only text,
            // one grid row per index.
            try
            {
                NtDataGridView dgv = new NtDataGridView();
                // Read-only with no add or delete, so this grid only displays data, and its cells
                // take the no-input colour.
                dgv.ReadOnly = true;
                dgv.AllowUserToAddRows = false;
                dgv.AllowUserToDeleteRows = false;
                dgv.Dock = System.Windows.Forms.DockStyle.Fill;
                dgv.Font = new System.Drawing.Font(MY_FONT, MY_FONT_SIZE);
                dgv.DefaultCellStyle.BackColor = SystemValue.NoInputRichTextBackColor;
                dgv.ScrollBars = System.Windows.Forms.ScrollBars.Both;
                dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
                // Copying to the clipboard leaves out the header text.
                dgv.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
                dgv.EnableHeadersVisualStyles = false;
                dgv.blnEnterRightMove = ntString.StringToBool(optionInfo.DataGridVewEnterRightMove);

                // SQLを実行します。
                NtDataReader ntDataReader;
                StringBuilder SQL = new StringBuilder();
                SQL.AppendLine(@"SELECT");
                SQL.AppendLine(@" NAME AS インデックス名");
                SQL.AppendLine(@",SQL  AS SQL");
                SQL.AppendLine(@"FROM sqlite_master");
                SQL.AppendLine(@"WHERE");
                // Single quotes are doubled so the name stays one string literal. A null name is
                // treated as empty and matches no row.
                SQL.AppendLine(@"    TBL_NAME = '" + (strTableName ?? string.Empty).Replace("'", "''") + "'");
                SQL.AppendLine(@"AND TYPE     = 'index'");
                ntDataReader = ntTab.ntDataBase.ExecuteReader(SQL.ToString());

                // The grid's columns come from the result's field names, i.e. the aliases in the
                // SELECT.
                for (int intFieldIndex = 0; intFieldIndex < ntDataReader.FieldCount; intFieldIndex++)
                {
                    dgv.Columns.Add(ntDataReader.GetName(intFieldIndex), ntDataReader.GetName(intFieldIndex));
                }
                foreach (DataGridViewColumn c in dgv.Columns)
                {
                    c.SortMode = DataGridViewColumnSortMode.NotSortable;
                }

                // Adding rows is off, so each Rows.Add appends at the end and intRowIndex tracks
                // the new row's index.
                int intRowIndex = 0;
                while (ntDataReader.Read())
                {
                    dgv.Rows.Add();
                    for (int intFieldIndex = 0; intFieldIndex < ntDataReader.FieldCount; intFieldIndex++)
                    {
                        dgv[intFieldIndex, intRowIndex].Value = ntDataReader.GetCnvString(intFieldIndex);
                    }
                    intRowIndex++;
                }
                // The grid is attached to the tab page only after all rows are filled in.
                ntTab.TabPages[intTabIndex].Controls.Add(dgv);
                ntDataReader.Dispose();
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }
        #endregion

        #region "トリガー"
        /// <summary>
        /// 子画面にトリガーを表示します。
        /// </summary>
        /// <param name="ntTab">タブコントロール</param>
        /// <param name="intTabIndex">タブインデックス（追加先）</param>
        /// <param name="strTableName">テーブル名</param>
        private void ntTab_AddTrigger(ref NtTabControl ntTab, int intTabIndex, string strTableName)
        {
            // This works like ntTab_AddIndex but lists the table's triggers, each with its name
            // and CREATE TRIGGER text.
            try
            {
                NtDataGridView dgv = new NtDataGridView();
                dgv.ReadOnly = true;
                dgv.AllowUserToAddRows = false;
                dgv.AllowUserToDeleteRows = false;
                dgv.Dock = System.Windows.Forms.DockStyle.Fill;
                dgv.Font = new System.Drawing.Font(MY_FONT, MY_FONT_SIZE);
                dgv.DefaultCellStyle.BackColor = SystemValue.NoInputRichTextBackColor;
                dgv.ScrollBars = System.Windows.Forms.ScrollBars.Both;
                dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
                dgv.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
                dgv.EnableHeadersVisualStyles = false;
                dgv.blnEnterRightMove = ntString.StringToBool(optionInfo.DataGridVewEnterRightMove);

                // SQLを実行します。
                NtDataReader ntDataReader;
                StringBuilder SQL = new StringBuilder();
                SQL.AppendLine(@"SELECT");
                SQL.AppendLine(@" NAME AS トリガー名");
                SQL.AppendLine(@",SQL  AS SQL");
                SQL.AppendLine(@"FROM sqlite_master");
                SQL.AppendLine(@"WHERE");
                // The quoting is the same as for the index query: single quotes are doubled, and a
                // null name becomes empty.
                SQL.AppendLine(@"    TBL_NAME = '" + (strTableName ?? string.Empty).Replace("'", "''") + "'");
                SQL.AppendLine(@"AND TYPE     = 'trigger'");
                ntDataReader = ntTab.ntDataBase.ExecuteReader(SQL.ToString());

                for (int intFieldIndex = 0; intFieldIndex < ntDataReader.FieldCount; intFieldIndex++)
                {
                    dgv.Columns.Add(ntDataReader.GetName(intFieldIndex), ntDataReader.GetName(intFieldIndex));
                }
                foreach (DataGridViewColumn c in dgv.Columns)
                {
                    c.SortMode = DataGridViewColumnSortMode.NotSortable;
                }

                int intRowIndex = 0;
                // Each trigger row fills one grid row, field by field, in the result's column
                // order.
                while (ntDataReader.Read())
                {
                    dgv.Rows.Add();
                    for (int intFieldIndex = 0; intFieldIndex < ntDataReader.FieldCount; intFieldIndex++)
                    {
                        dgv[intFieldIndex, intRowIndex].Value = ntDataReader.GetCnvString(intFieldIndex);
                    }
                    intRowIndex++;
                }
                ntTab.TabPages[intTabIndex].Controls.Add(dgv);
                ntDataReader.Dispose();
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }
        #endregion

        #region "スキーマ"
        /// <summary>
        /// 子画面にスキーマを表示します。
        /// </summary>
        /// <param name="ntTab">タブコントロール</param>
        /// <param name="intTabIndex">タブインデックス（追加先）</param>
        /// <param name="strTableName">テーブル名</param>
        private void ntTab_AddSchema(ref NtTabControl ntTab, int intTabIndex, string strTableName)
        {
            // The table's or view's CREATE statement is shown as read-only text with SQL
            // highlighting.
            try
            {
                NtRichTextBox ntRichTextBox = new NtRichTextBox();
                ntRichTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
                ntRichTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Both;
                ntRichTextBox.Font = new System.Drawing.Font(MY_FONT, MY_FONT_SIZE);
                ntRichTextBox.LanguageOption = System.Windows.Forms.RichTextBoxLanguageOptions.DualFont;
                ntRichTextBox.ContextMenuStrip = NoInputNtRichMenuStrip;
                ntRichTextBox.BackColor = SystemValue.NoInputRichTextBackColor;
                ntRichTextBox.ReadOnly = true;

                // SQLを実行します。
                NtDataReader ntDataReader;
                StringBuilder SQL = new StringBuilder();
                SQL.AppendLine(@"SELECT");
                SQL.AppendLine(@" SQL");
                SQL.AppendLine(@"FROM sqlite_master");
                SQL.AppendLine(@"WHERE");
                SQL.AppendLine(@"    TBL_NAME = '" + (strTableName ?? string.Empty).Replace("'", "''") + "'");
                // Both tables and views are matched, so the same page serves a view.
                SQL.AppendLine(@"AND TYPE IN('table','view')");
                ntDataReader = ntTab.ntDataBase.ExecuteReader(SQL.ToString());

                // Read is called before the row check. If the name matches nothing, HasRows is
                // false and the box is left empty.
                ntDataReader.Read();
                if (ntDataReader.HasRows)
                {
                    ntRichTextBox.Text = ntDataReader.GetCnvString(0);
                }
                else
                {
                    ntRichTextBox.Text = "";
                }
                // The colouring is applied after the text is set, including when the text is
                // empty.
                ntSql.ChangeRichTextBoxColorSQL(ref ntRichTextBox);

                // The text box is added to the page before the reader is disposed.
                ntTab.TabPages[intTabIndex].Controls.Add(ntRichTextBox);
                ntDataReader.Dispose();
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }
        #endregion

        #region "SQLコマンド"
        /// <summary>
        /// 子画面にSQLコマンドを表示します。
        /// </summary>
        /// <param name="ntTab">タブコントロール</param>
        /// <param name="intTabIndex">タブインデックス（追加先）</param>
        /// <param name="strTableName">テーブル名</param>
        private void ntTab_AddSQLCommand(ref NtTabControl ntTab, int intTabIndex, string strTableName)
        {
            // One query is run and its result columns are used to build four read-only SQL text
            // pages in a nested tab control.
            try
            {
                // The pages are added in the order SELECT, INSERT, UPDATE, DELETE, and the tab
                // indexes 0 to 3 passed below depend on that order.
                NtTabControl ntTabChild = new NtTabControl();
                ntTabChild.Dock = System.Windows.Forms.DockStyle.Fill;
                ntTabChild.Font = new System.Drawing.Font(MY_FONT, MY_FONT_SIZE);
                ntTabChild.TabPages.Add("SELECT");
                ntTabChild.TabPages.Add("INSERT");
                ntTabChild.TabPages.Add("UPDATE");
                ntTabChild.TabPages.Add("DELETE");

                NtDataReader ntDataReader;
                StringBuilder SQL = new StringBuilder();
                SQL.AppendLine(@"SELECT");
                SQL.AppendLine(@" *");
                // Double quotes in the name are doubled so it stays one quoted identifier, and a
                // null name becomes an empty one.
                SQL.AppendLine("FROM \"" + (strTableName ?? string.Empty).Replace("\"", "\"\"") + "\"");
                SQL.AppendLine(@"WHERE");
                // Only the result's column names are used. Asking for ROWID 1 keeps the result to
                // at most one row, and the names are still there when the table is empty.
                // A view has no ROWID since SQLite 3.36, so a view's one row is asked with LIMIT.
                SQL.AppendLine(((TAB_INFO)ntTab.Parent.Tag).TabKind == TAB_KIND.ビュー情報 ? "    1 = 1 LIMIT 1" : @"    ROWID = 1");
                // The parent's Tag is cast to TAB_INFO in the line above, so this tab control must
                // sit inside a control whose Tag holds one.
                ntDataReader = ntTab.ntDataBase.ExecuteReader(SQL.ToString());

                // All four builders share one reader and use its FieldCount and GetName. None of
                // them is shown to call Read, so the order of the calls does not change the column
                // list.
                ntTabChild_AddSelect(ref ntTabChild, 0, ntDataReader, strTableName);   // インデックス0
                ntTabChild_AddInsert(ref ntTabChild, 1, ntDataReader, strTableName);   // インデックス1
                ntTabChild_AddUpdate(ref ntTabChild, 2, ntDataReader, strTableName);   // インデックス2
                ntTabChild_AddDelete(ref ntTabChild, 3, ntDataReader, strTableName);   // インデックス3

                // The reader is released before the nested tabs are added to the page.
                ntDataReader.Dispose();

                ntTab.TabPages[intTabIndex].Controls.Add(ntTabChild);
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// 子画面にSQLコマンド（SELECT）を表示します。
        /// </summary>
        /// <param name="ntTab">タブコントロール</param>
        /// <param name="intTabPage">タブのインデックス出力</param>
        /// <param name="ntDataReader">サンプルのデータリーダー</param>
        /// <param name="strTableName">テーブル名</param>
        private void ntTabChild_AddSelect(ref NtTabControl ntTab, int intTabPage, NtDataReader ntDataReader, string strTableName)
        {
            // The statement lists every column of the sample reader, one per line with leading
            // commas, and the text is read-only.
            try
            {
                StringBuilder SQL = new StringBuilder();
                SQL.AppendLine(@"SELECT");
                // For columns id and name of table t this gives the lines SELECT, "     id", ",
                // name", FROM and "     t".
                for (int intFieldIndex = 0; intFieldIndex < ntDataReader.FieldCount; intFieldIndex++)
                {
                    if (intFieldIndex == 0)
                    {
                        SQL.AppendLine(@"     " + ntDataReader.GetName(intFieldIndex));
                    }
                    else
                    {
                        SQL.AppendLine(@",    " + ntDataReader.GetName(intFieldIndex));
                    }
                }
                SQL.AppendLine(@"FROM");
                // The table name is written as given, without quoting.
                SQL.AppendLine(@"     " + strTableName);

                NtRichTextBox ntRichTextBox = new NtRichTextBox();
                ntRichTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
                ntRichTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Both;
                ntRichTextBox.Font = new System.Drawing.Font(MY_FONT, MY_FONT_SIZE);
                ntRichTextBox.LanguageOption = System.Windows.Forms.RichTextBoxLanguageOptions.DualFont;
                ntRichTextBox.ContextMenuStrip = NoInputNtRichMenuStrip;
                ntRichTextBox.BackColor = SystemValue.NoInputRichTextBackColor;
                ntRichTextBox.ReadOnly = true;
                // The text is set first and then coloured by ntSql, the same way as on the schema
                // page.
                ntRichTextBox.Text = SQL.ToString();
                ntSql.ChangeRichTextBoxColorSQL(ref ntRichTextBox);

                ntTab.TabPages[intTabPage].Controls.Add(ntRichTextBox);
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }
        #endregion
    }
}
