/*
 * Builds and maintains the per-table tabs of the main form for a SQLite database. It drops tables,
 * opens one outer tab per "database:table" title, and fills an inner tab control with data, field,
 * index, trigger, schema and SQL pages. It also handles grid events for clipboard paste, binary
 * cell editing, binary cell markers and column setup. Several pieces of form state are shared. The
 * outer tab page's Tag holds a TAB_INFO saying whether the object is a table or a view.
 * TabCreateNoProc silences cell formatting while a tab is being built, and blnEnd silences binding
 * setup during shutdown. The usual path is DispTableInfo, then AddTabTableInfo, which calls
 * ntTab_AddData and the other ntTab_Add methods in page order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using FenbeLia.SynoDor;
using FenbeLia.NtDataBase;
using FenbeLia.RenbeNex;
using static FenbeLia.RenbeNex.NtXML;
using System.Data.SQLite;

namespace FenbeLia.NorraLor
{
    public partial class frmMain : Form
    {
        #region SQL用の名前の引用
        /// <summary>
        /// テーブル名などをSQL用に二重引用符で囲む
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        private static string QuoteName(string strName)
        {
            // Embedded double quotes are doubled, then the whole name is wrapped in double quotes,
            // and null is treated as an empty name. For example, my"tab becomes "my""tab", which
            // SQLite reads back as the identifier my"tab.
            return "\"" + (strName ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
        #endregion

        #region テーブル削除処理
        /// <summary>
        /// テーブル削除処理
        /// </summary>
        /// <param name="lvwDB"></param>
        /// <param name="lvwTable"></param>
        private void DelDBTables(ListView lvwDB, ListView lvwTable)
        {
            // Both list views need a selection. The database list's selected item supplies the
            // file path in SubItems[1]. The table list's selected item supplies the object name in
            // SubItems[0] and, in SubItems[1], the object kind used as the word after DROP.
            try
            {
                //DB[リストビューの選択チェック]
                if (lvwDB.SelectedItems.Count <= 0)
                {
                    // Each guard returns silently, without a message, when nothing is selected or
                    // a needed text is empty.
                    return;
                }
                //DB[リストビュ]用引数チェック
                if (string.IsNullOrEmpty(lvwDB.Items[lvwDB.SelectedItems[0].Index].Text))
                {
                    return;
                }
                //テーブル[リストビューの選択チェック]
                if (lvwTable.SelectedItems.Count <= 0)
                {
                    return;
                }
                //テーブル[リストビュ]用引数チェック
                if (string.IsNullOrEmpty(lvwTable.SelectedItems[0].SubItems[0].Text))
                {
                    return;
                }
                //テーブル[リストビュ]用引数チェック
                if (string.IsNullOrEmpty(lvwTable.SelectedItems[0].SubItems[1].Text))
                {
                    return;
                }

                // The position is saved before the drop so the neighbouring entry can be
                // reselected after the list is rebuilt.
                int intIndex = lvwTable.SelectedItems[0].Index;

                // Button2 is the default button, so pressing Enter answers No and nothing is
                // dropped.
                if (MessageBox.Show("テーブルの削除を行います。" + "\r\n" + "よろしいですか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    // The connection lives only for this block, and the using statement disposes
                    // it even on the early return below.
                    using (NtDataBase.NtDataBase ntDB = new NtDataBase.NtDataBase(lvwDB.Items[lvwDB.SelectedItems[0].Index].SubItems[1].Text))
                    {
                        if (!ntDB.ConnectStatus)
                        {
                            MessageBox.Show("接続できませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                        // The kind text goes in unquoted and only the name goes through QuoteName.
                        // For example, kind "table" and name "a b" give DROP table "a b".
                        ntDB.ExecuteNonQuery("DROP " + lvwTable.SelectedItems[0].SubItems[1].Text + " " + QuoteName(lvwTable.SelectedItems[0].SubItems[0].Text));
                        // The database's object list is redisplayed so the dropped entry
                        // disappears before a new selection is made.
                        DispDBTables(lvwDB);
                        if (lvwTableName.Items.Count != 0)
                        {
                            // The entry just above the dropped one is selected, clamped at the
                            // top. Dropping the entry at index 3 selects index 2, and dropping
                            // index 0 selects index 0.
                            intIndex = intIndex - 1;
                            if (intIndex < 0)
                            {
                                intIndex = 0;
                            }
                            lvwTableName.Items[intIndex].Selected = true;
                        }
                    }
                }
            }
            catch (Exception execpt)
            {
                // Failures are only written to the error log with class and method name; the user
                // sees no message.
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, execpt);
            }
        }
        #endregion

        #region 指定したデータ型の初期値を返します
        /// <summary>
        /// 指定したデータ型の初期値を返します
        /// </summary>
        /// <param name="strType"></param>
        /// <returns></returns>
        private string GetTypeInitValue(string strType)
        {
            // The initial value is found by looking up aryType entries whose strDataType equals
            // the upper-cased strType. The first match's strZokusei, upper-cased, picks the SQL
            // literal text to return. With no match, indexing the empty array throws, and the
            // catch returns an empty string. A null strType also ends in the catch.
            string strTypeInitValue = string.Empty;
            try
            {
                //Select * From aryType Where Type = XX Select NetType
                //                    1      2       3
                IEnumerable<string> query =
                    from cdt in aryType.Cast<COLUMN_DATA_TYPE>()
                    where cdt.strDataType == strType.ToUpper()               //①
                    select cdt.strZokusei.ToUpper();

                // Only the first matching entry counts, so duplicate type entries after it are
                // ignored. A strZokusei that no case handles leaves the empty string.
                switch (query.ToArray()[0])                                  //②
                {
                    case "DECIMAL":
                        strTypeInitValue = "0";
                        break;
                    case "SINGLE":
                        strTypeInitValue = "0";
                        break;
                    case "DOUBLE":
                        strTypeInitValue = "0";
                        break;
                    case "INT16":
                        strTypeInitValue = "0";
                        break;
                    case "INT32":
                        strTypeInitValue = "0";
                        break;
                    case "INT64":
                        strTypeInitValue = "0";
                        break;
                    case "BYTE":
                        strTypeInitValue = "0";
                        break;
                    case "STRING":
                        // Two single quotes form an empty SQL string literal, unlike the numeric
                        // cases, which return a bare 0.
                        strTypeInitValue = "''";
                        break;
                    case "BOOLEAN":
                        strTypeInitValue = "0";
                        break;
                    case "DATETIME":
                        // The "/" in the format is the culture's date separator, so with a "/"
                        // culture this yields 0001/01/01.
                        strTypeInitValue = DateTime.MinValue.ToString("yyyy/MM/dd");
                        break;
                    case "BINARY":
                        strTypeInitValue = "''";
                        break;
                    case "GUID":
                        // Each call produces a fresh random GUID, so two calls for the same type
                        // return different values.
                        strTypeInitValue = Guid.NewGuid().ToString();
                        break;
                }

            }
            catch (Exception execpt)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, execpt);
                // The value is reset so a partly chosen value never leaks out after an error.
                strTypeInitValue = string.Empty;
            }
            return strTypeInitValue;
        }
        #endregion

        #region テーブル情報の表示
        /// <summary>
        /// テーブル情報の表示
        /// </summary>
        /// <param name="lvwSender"></param>
        private void DispTableInfo(ListView lvwSender)
        {
            // Opens or reuses the outer tab for the selected table. lvwDBFile's selection is also
            // read here, and an exception from either list lands in the outer catch and is logged.
            try
            {
                //リストビューの選択チェック
                if (lvwSender.SelectedItems.Count <= 0)
                {
                    return;
                }
                //リストビュ]用引数チェック
                if (string.IsNullOrEmpty(lvwSender.Items[lvwSender.SelectedItems[0].Index].Text))
                {
                    return;
                }

                // The search leaves intCount on the matching tab, which is reused below when a tab
                // is found.
                bool blnFound = false;
                int intCount;
                // Tabs are identified only by their title "database file text:table text", so two
                // identical titles would resolve to the first one.
                for (intCount = 0; intCount < tabMain.TabPages.Count; intCount++)
                {
                    if (lvwDBFile.Items[lvwDBFile.SelectedItems[0].Index].Text + ":" + lvwSender.Items[lvwSender.SelectedItems[0].Index].Text == tabMain.TabPages[intCount].Text)
                    {
                        blnFound = true;
                        break;
                    }
                }

                if (blnFound)
                {
                    // An already-open tab is just brought to the front, without being rebuilt or
                    // reloaded.
                    tabMain.SelectedIndex = intCount;
                }
                else
                {
                    // The new page is appended, filled by AddTabTableInfo at its last index, and
                    // then selected.
                    tabMain.TabPages.Add(new TabPage(lvwDBFile.Items[lvwDBFile.SelectedItems[0].Index].Text + ":" + lvwSender.Items[lvwSender.SelectedItems[0].Index].Text));
                    AddTabTableInfo(tabMain.TabPages.Count - 1, lvwDBFile.Items[lvwDBFile.SelectedItems[0].Index].SubItems[1].Text, lvwSender.Items[lvwSender.SelectedItems[0].Index].Text);
                    tabMain.SelectedIndex = tabMain.TabPages.Count - 1;
                }
                // Focusing the grid is best effort: the empty catch swallows any failure to find
                // or cast the inner controls.
                try
                {
                    // The outer page holds the inner NtTabControl, and the grid is looked up
                    // inside that control's currently selected page.
                    NtTabControl tabTable = (NtTabControl)GetControlsObject(tabMain.SelectedTab.Controls, "NtTabControl");
                    NtDataGridView grdTable = (NtDataGridView)GetControlsObject(tabTable.SelectedTab.Controls, "NtDataGridView");
                    grdTable.Focus();
                }
                catch
                {
                }
            }
            catch (Exception execpt)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, execpt);
            }
        }
        #endregion

        #region ビュー情報のデータもフィールドもReadOnlyにしてビジビリティをFalseにする
        /// <summary>
        /// ビュー情報のデータもフィールドもReadOnlyにしてビジビリティをFalseにする
        /// </summary>
        /// <param name="Controls"></param>
        private void ChangeReadonlyAndVisible(Control.ControlCollection Controls)
        {
            // Walks a control tree depth first and makes it view-only. Matching is by exact
            // runtime type name, so a control whose type is a subclass with a different name is
            // not changed. Grids become read-only with no add row, buttons are hidden, text boxes
            // become read-only, and a label reading テーブル名 is renamed to ビュー名.
            try
            {
                foreach (Control objCtl in Controls)
                {
                    // The style changes use SystemValue.NoInputRichTextBackColor so read-only
                    // grids and text boxes share one look.
                    switch (objCtl.GetType().Name)
                    {
                        case "NtDataGridView":
                            ((NtDataGridView)objCtl).ReadOnly = true;
                            ((NtDataGridView)objCtl).AllowUserToAddRows = false;
                            ((NtDataGridView)objCtl).DefaultCellStyle.BackColor = SystemValue.NoInputRichTextBackColor;
                            break;
                        case "Button":
                            ((Button)objCtl).Visible = false;
                            break;
                        case "TextBox":
                            ((TextBox)objCtl).ReadOnly = true;
                            ((TextBox)objCtl).BackColor = SystemValue.NoInputRichTextBackColor;
                            break;
                        case "Label":
                            // Only the exact label text is replaced; other labels are left as they
                            // are.
                            if (((Label)objCtl).Text.Equals("テーブル名"))
                            {
                                ((Label)objCtl).Text = "ビュー名";
                            }
                            break;
                    }
                    // The recursion runs after the switch, so a container is changed first and
                    // then its children.
                    if (objCtl.Controls.Count != 0)
                    {
                        ChangeReadonlyAndVisible(objCtl.Controls);
                    }
                }
            }
            catch (Exception objExcept)
            {
                // Each recursive call has its own catch, so a failure stops only the rest of that
                // one control collection, not the whole walk.
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, objExcept);
            }
        }
        #endregion


        #region テーブルのタブ情報の追加
        /// <summary>
        /// Builds the inner tab control for one table or view in four steps. It adds six pages,
        /// connects, and reads the object's type from sqlite_master into the outer page's Tag. It
        /// then fills pages 0 to 5 in order and makes the result read-only for views and management
        /// tables. The connection is closed in finally, so it is held only while the tab is being
        /// built.
        /// </summary>
        private void AddTabTableInfo(int intTabPage, string strDBPath, string strTableName)
        {
            NtTabControl ntTabControl = new NtTabControl(strDBPath);
            try
            {
                try
                {
                    // The progress maximum of 9 matches the nine increments below, from the first
                    // step to the final one after the control is shown.
                    toolStripProgressBar.Maximum = 9;
                    toolStripProgressBar.Value = 0;
                    toolStripProgressBar.Visible = true;

                    // The control stays hidden while it is filled and is only shown once every
                    // step has finished.
                    ntTabControl.Visible = false;
                    ntTabControl.Dock = DockStyle.Fill;
                    ntTabControl.AllowDrop = false;
                    ntTabControl.ContextMenuStrip = tabTableInfoMenuStrip;
                    ntTabControl.strTableName = strTableName;
                    // While this flag is true, dgvData_CellFormatting returns at once. This keeps
                    // formatting work out of the DoEvents calls made during the build.
                    TabCreateNoProc = true;
                    // DoEvents lets the status bar repaint between the slow steps.
                    Application.DoEvents();

                    toolStripProgressBar.Value = toolStripProgressBar.Value + 1;
                    tabMain.TabPages[intTabPage].Controls.Add(ntTabControl);

                    // The page order fixes the indexes passed to the ntTab_Add calls below: data
                    // 0, fields 1, indexes 2, triggers 3, schema 4, SQL 5.
                    ntTabControl.TabPages.Add("データ");
                    ntTabControl.TabPages.Add("フィールド");
                    ntTabControl.TabPages.Add("インデックス");
                    ntTabControl.TabPages.Add("トリガー");
                    ntTabControl.TabPages.Add("スキーマ");
                    ntTabControl.TabPages.Add("SQL文");

                    //データベースに接続する
                    ntTabControl.ntDataBase = new NtDataBase.NtDataBase(ntTabControl.strDBFilePash);
                    if (!ntTabControl.ntDataBase.ConnectStatus)
                    {
                        MessageBox.Show("データベースに接続できませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // Returning here still runs finally, which closes the database, clears the
                        // flag and hides the progress bar.
                        return;
                    }

                    //テーブル情報の設定
                    NtDataReader ntReader;
                    StringBuilder sbSQL = new StringBuilder();
                    sbSQL.AppendLine("SELECT");
                    sbSQL.AppendLine(" TYPE");
                    sbSQL.AppendLine("FROM sqlite_master");
                    sbSQL.AppendLine("WHERE");
                    // The table name is a string literal here, so single quotes are doubled. For
                    // example, O'Hara becomes 'O''Hara'.
                    sbSQL.AppendLine("    TBL_NAME = '" + (strTableName ?? string.Empty).Replace("'", "''") + "'");
                    sbSQL.AppendLine("AND (   TYPE     = 'table'");
                    sbSQL.AppendLine("     OR TYPE     = 'view')");
                    ntReader = ntTabControl.ntDataBase.ExecuteReader(sbSQL.ToString());
                    // Only the first row of the result is used to decide the kind.
                    ntReader.Read();
                    TAB_INFO tabInfo = new TAB_INFO();
                    // The comparison ignores case. A type that is neither table nor view leaves
                    // TabKind at TAB_INFO's default.
                    if (ntReader.GetCnvString(0).ToUpper() == "table".ToUpper())
                    {
                        tabInfo.TabKind = TAB_KIND.テーブル情報;
                    }
                    else if (ntReader.GetCnvString(0).ToUpper() == "view".ToUpper())
                    {
                        tabInfo.TabKind = TAB_KIND.ビュー情報;
                    }
                    // Later code reads the kind from the outer page's Tag, so it must be stored
                    // before the data page is built.
                    tabMain.TabPages[intTabPage].Tag = tabInfo;

                    //データ情報の取得
                    toolStripStatusLabel.Text = "データタブ作成中";
                    Application.DoEvents();
                    toolStripProgressBar.Value = toolStripProgressBar.Value + 1;
                    // tabInfo is passed so the data query and key setup can differ between a table
                    // and a view.
                    ntTab_AddData(ref ntTabControl, 0, strTableName, tabInfo);
                    //フィールド情報の取得
                    toolStripStatusLabel.Text = "フィールドタブ作成中";
                    Application.DoEvents();
                    toolStripProgressBar.Value = toolStripProgressBar.Value + 1;
                    ntTab_AddField(ref ntTabControl, 1, strTableName);
                    //インデックス情報の取得
                    toolStripStatusLabel.Text = "インデックスタブ作成中";
                    Application.DoEvents();
                    toolStripProgressBar.Value = toolStripProgressBar.Value + 1;
                    ntTab_AddIndex(ref ntTabControl, 2, strTableName);
                    //トリガー情報の取得
                    toolStripStatusLabel.Text = "トリガータブ作成中";
                    Application.DoEvents();
                    toolStripProgressBar.Value = toolStripProgressBar.Value + 1;
                    ntTab_AddTrigger(ref ntTabControl, 3, strTableName);
                    //スキーマ情報の取得
                    toolStripStatusLabel.Text = "スキーマタブ作成中";
                    Application.DoEvents();
                    toolStripProgressBar.Value = toolStripProgressBar.Value + 1;
                    ntTab_AddSchema(ref ntTabControl, 4, strTableName);
                    //SQLコマンド
                    toolStripStatusLabel.Text = "SQLコマンドタブ作成中";
                    Application.DoEvents();
                    toolStripProgressBar.Value = toolStripProgressBar.Value + 1;
                    ntTab_AddSQLCommand(ref ntTabControl, 5, strTableName);



                    //ビュー情報とデータベース管理テーブルのデータとフィールドタブを非表示
                    toolStripStatusLabel.Text = "データ検証中";
                    Application.DoEvents();
                    toolStripProgressBar.Value = toolStripProgressBar.Value + 1;
                    // A view's pages are made read-only, with buttons hidden and the label
                    // renamed.
                    if (tabInfo.TabKind == TAB_KIND.ビュー情報)
                    {
                        ChangeReadonlyAndVisible(ntTabControl.Controls);
                    }

                    // Management tables are matched by name without regard to case, and a match
                    // gets the same read-only treatment as a view.
                    for (int cnt = 0; cnt < SystemValue.MANEGMENT_TABLE.Count(); cnt++)
                    {
                        if (strTableName.ToUpper() == SystemValue.MANEGMENT_TABLE[cnt].ToUpper())
                        {
                            ChangeReadonlyAndVisible(ntTabControl.Controls);
                        }
                    }
                    // The flag is cleared before the control is shown so the first paint formats
                    // binary cells normally.
                    TabCreateNoProc = false;
                    ntTabControl.Visible = true;
                    toolStripProgressBar.Value = toolStripProgressBar.Value + 1;
                }
                catch (Exception execpt)
                {
                    NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, execpt);
                }
            }
            finally
            {
                // Runs on success, early return and error alike, so no connection stays open after
                // the tab exists.
                ntTabControl.ntDataBase.CloseDataBaes();
                ntTabControl.ntDataBase.Dispose();
                TabCreateNoProc = false;

                toolStripStatusLabel.Text = "";
                toolStripProgressBar.Visible = false;

            }
        }
        #endregion


        #region 新規テーブルのタブ情報の追加
        /// <summary>
        /// Prepares the tab for a table being created. Only a field page is built, and the inner
        /// control is attached after that page is filled. The Tag is always marked as a table.
        /// There is no progress bar and no TabCreateNoProc handling. If the connection fails, the
        /// method returns before attaching anything, so the outer page stays empty and has no Tag.
        /// </summary>
        private void NewTabTableInfo(int intTabPage, string strDBPath, string strTableName)
        {
            NtTabControl ntTabControl = new NtTabControl(strDBPath);
            try
            {
                ntTabControl.Dock = DockStyle.Fill;
                ntTabControl.AllowDrop = false;
                ntTabControl.ContextMenuStrip = tabTableInfoMenuStrip;
                ntTabControl.strTableName = strTableName;

                ntTabControl.TabPages.Add("フィールド");

                //データベースに接続する
                ntTabControl.ntDataBase = new NtDataBase.NtDataBase(ntTabControl.strDBFilePash);
                if (!ntTabControl.ntDataBase.ConnectStatus)
                {
                    MessageBox.Show("データベースに接続できませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                
                //フィールド情報を取得する
                ntTab_AddField(ref ntTabControl, 0, strTableName);
                tabMain.TabPages[intTabPage].Controls.Add(ntTabControl);
                TAB_INFO tabInfo = new TAB_INFO();
                tabInfo.TabKind = TAB_KIND.テーブル情報;

                tabMain.TabPages[intTabPage].Tag = tabInfo;

            }
            catch (Exception execpt)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, execpt);
            }
            finally
            {
                // The connection is closed once the fields are loaded, whether or not an error
                // occurred.
                ntTabControl.ntDataBase.CloseDataBaes();
                ntTabControl.ntDataBase.Dispose();
            }
        }
        #endregion

        #region データグリッドビューKeyDown
        /// <summary>
        /// DataGridView用KeyDownイベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        /// <remarks>
        /// Excel等で『コピー』したデータを『DataGridView』で『貼り付け』を
        /// 可能とするため、Keyイベントをオーバーライドする
        /// </remarks>
        private void dgvData_KeyDown(object sender, KeyEventArgs e)
        {
            // Pastes clipboard text into the grid's table. Lines go to the selected rows in
            // ascending index order. Once a target index lies past the last data row, paste
            // switches to append mode for every remaining line. Column 0 (ROWID) gets an ID, and
            // the tab-separated fields fill columns 1 onward. All edits are made on a copy of the
            // table, which replaces the grid's table only when every line succeeds.
            NtDataGridView dtGridView = (NtDataGridView)sender;
            try
            {
                //******** [Shift]+[Insert] or [Ctrl]+[v]
                if ((e.Shift && e.KeyCode == Keys.Insert) || (e.Control && e.KeyCode == Keys.V))
                {
                    // Paste only works on whole-row selections; cell-only selections are ignored.
                    if (dtGridView.SelectedRows.Count == 0)
                    {
                        return;
                    }
                    //***** クリップボードを『行分割ハンドラ』を使用して分割
                    string strClip = Clipboard.GetText();
                    if (string.IsNullOrEmpty(strClip))
                    {
                        return;
                    }
                    // CRLF is converted before lone CR, so a CRLF pair becomes one newline, not
                    // two. For example, "a\r\nb\rc" becomes "a\nb\nc".
                    strClip = strClip.Replace("\r\n", "\n");
                    strClip = strClip.Replace('\r', '\n');
                    strClip.TrimEnd('\n');

                    // A trailing newline leaves an empty last element, which the empty-line check
                    // below skips.
                    string[] strClipLines = strClip.Split('\n');
                    int TargLine = 0;
                    int TargRow = 0;
                    bool newRowsFlag = false;
                    BindingSource bsDataTable = (BindingSource)dtGridView.DataSource;
                    // Working on a copy means an exception part way through discards every change,
                    // and the bound table is left as it was.
                    DataTable dtWork = ((DataTable)bsDataTable.DataSource).Copy();

                    //***** 現在選択中の行をリストにする
                    ArrayList selectRowsIdxList = new ArrayList();
                    foreach (DataGridViewRow dr in dtGridView.SelectedRows)
                    {
                        selectRowsIdxList.Add(dr.Index);
                    }
                    // Sorting makes lines fill rows from the top, whatever order the rows were
                    // selected in.
                    selectRowsIdxList.Sort();

                    //***** 分割した行のフィールド数分ループ
                    DataRow row = null;
                    try
                    {
                        foreach (string lines in strClipLines)
                        {
                            //***** 先頭の行から対象とするデータの位置(行-TargLine)を計算
                            if (dtGridView.SelectedRows.Count <= TargLine && !newRowsFlag)
                            {
                                break;
                            }

                            if (newRowsFlag)
                            {
                                // In append mode, the target is always one past the current end,
                                // which grows as rows are added.
                                TargRow = dtWork.Rows.Count;
                            }
                            else
                            {
                                TargRow = (int)selectRowsIdxList[TargLine];
                            }

                            //***** 選択中のセルが最終行の場合
                            //                              ①
                            if (dtWork.Rows.Count <= TargRow)
                            {
                                // Append mode is never switched off, so every later line also
                                // becomes a new row.
                                newRowsFlag = true;
                            }

                            //***** AreaRows1データセット作成
                            if (newRowsFlag)
                            {
                                // A new row starts with the column defaults set in ntTab_AddData.
                                row = dtWork.NewRow();
                            }
                            else
                            {
                                row = dtWork.Rows[TargRow];
                            }

                            // Blank lines are skipped without using up a selected row, because
                            // TargLine only advances for non-empty lines.
                            if (!string.IsNullOrEmpty(lines))        //②
                            {
                                int MaxId;

                                if (newRowsFlag)
                                {
                                    //***** 最終行のID列の値を取得
                                    //③
                                    if (dtWork.Rows.Count.Equals(0))
                                    {
                                        // An empty table gives the first pasted row ID 0.
                                        MaxId = 0;
                                    }
                                    else
                                    {
                                        // The new ID is one more than the largest ROWID in the
                                        // copy. For example, ROWIDs 5 and 9 give 10. A second
                                        // appended line sees 10 and gets 11.
                                        MaxId = (int)(long)dtWork.Compute("MAX(ROWID)", null) + 1;
                                    }
                                }
                                else
                                {
                                    // An existing row keeps its current ROWID from column 0.
                                    MaxId = (int)(long)row[0];
                                }

                                //***** 1行ずつデータを取得
                                string lineData = MaxId.ToString() + '\t' + lines;
                                // The ID is put in front of the line so that the split fields line
                                // up with the columns. For example, ID 10 and line "a\tb" give
                                // ["10","a","b"] for columns 0, 1 and 2.
                                string[] strLineDatas = lineData.Split('\t');      //④
                                for (int lineCnt = 0; lineCnt < dtWork.Columns.Count; lineCnt++)
                                {
                                    //***** 対象フィールド数分以上のカラムは除く
                                    if (strLineDatas.Count() == lineCnt)             //⑤
                                    {
                                        // A line with fewer fields than columns leaves the
                                        // remaining columns unchanged. Extra fields are never
                                        // read, because the loop is bounded by the column count.
                                        break;
                                    }

                                    // Strings are assigned, and the DataRow converts them to the
                                    // column type. A value that cannot be converted throws, which
                                    // aborts the whole paste.
                                    row[lineCnt] = strLineDatas[lineCnt];
                                }
                                //***** AreaRows1データセット作成
                                if (newRowsFlag)
                                {
                                    // Adding checks the table's constraints, such as the unique
                                    // key on ROWID or the primary key. A clash throws, and the
                                    // message below is shown.
                                    dtWork.Rows.Add(row);
                                }
                                // Advances to the next selected row only after a non-empty line
                                // has been applied.
                                TargLine++;
                            }
                        }

                        //***** dataTableをグリッドにデータを貼付け
                        dtGridView.dtData = dtWork;
                        // A fresh BindingSource over the new table rebinds the grid, which also
                        // raises its binding setup again.
                        BindingSource bsData = new BindingSource(dtGridView.dtData, null);
                        dtGridView.DataSource = bsData;
                    }
                    catch (Exception execpt)
                    {
                        // The user sees the message and the copy is discarded, so no partial paste
                        // appears.
                        MessageBox.Show(this, ("以下のエラーが発生したため、処理を中断しました。" + "\n" + "\n" + "エラー" + "【" + execpt.Message + "】"), "エラーが発生しました", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    // The key is marked handled whether or not the paste succeeded.
                    e.Handled = true;
                }
            }
            catch (Exception execpt)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, execpt);
            }
        }
        #endregion

        #region オートインクリメントのカラム位置を取得する
        /// <summary>
        /// オートインクリメントのカラム位置を取得する
        /// </summary>
        /// <param name="strTableName"></param>
        /// <param name="ntDataBase"></param>
        /// <returns>
        /// オートインクリメント行があれば、それの列位置を戻します。
        /// なければ、「-1」を返します。
        /// </returns>
        private int GetAutoIncrementColIdx(string strTableName, NtDataBase.NtDataBase ntDataBase)
        {
            // Runs SELECT * on the table and scans the reader's schema table. It returns the index
            // of the first column whose schema row holds true at ItemArray position 17, or -1 when
            // none does. Indexes count result columns of SELECT *, which has no ROWID prefix, so
            // they are one lower than the grid columns built in ntTab_AddData.
            int AutoColIdx = -1;
            try
            {
                StringBuilder sbSQL = new StringBuilder();
                sbSQL.AppendLine("SELECT");
                sbSQL.AppendLine(" *");
                sbSQL.AppendLine("FROM " + QuoteName(strTableName));
                NtDataReader ntReader = ntDataBase.ExecuteReader(sbSQL.ToString());
                // GetSchemaTable is called again on each pass; the scan stops at the first true
                // value.
                for (int rowcnt = 0; rowcnt < ntReader.SqlReader.GetSchemaTable().Rows.Count; rowcnt++)
                {
                    if ((bool)ntReader.SqlReader.GetSchemaTable().Rows[rowcnt].ItemArray[17])
                    {
                        AutoColIdx = rowcnt;
                        break;
                    }
                }
                ntReader.Dispose();
            }
            catch (Exception execpt)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, execpt);
                // Any error, such as an unknown table name, is reported as -1, the same result as
                // having no such column.
                AutoColIdx = -1;
            }
            return AutoColIdx;
        }

        /// <summary>
        /// オートインクリメントのカラム位置を取得する
        /// </summary>
        /// <param name="strTableName"></param>
        /// <param name="ntDataBase"></param>
        /// <param name="ColIdx"></param>
        /// <returns>
        /// オートインクリメント行があれば、それの列位置を戻します。
        /// なければ、「-1」を返します。
        /// </returns>
        private bool GetAutoIncrementColIdx(string strTableName, NtDataBase.NtDataBase ntDataBase, out int ColIdx)
        {
            // Adds a success flag over the int version: it returns true and sets ColIdx only when
            // the index is not -1.
            bool result = false;
            try
            {
                ColIdx = GetAutoIncrementColIdx(strTableName, ntDataBase);
                if (ColIdx != -1)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception execpt)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, execpt);
                // ColIdx must be assigned on every path because it is an out parameter.
                ColIdx = -1;
                result = false;
            }
            return result;
        }
        #endregion

        #region データタブ情報の追加
        private void ntTab_AddData(ref NtTabControl ntTab, int intTabIndex, string strTableName, TAB_INFO tabInfo)
        {
            try
            {
                #region データタブのコントロール情報の追加
                NtDataGridView dgvData = new NtDataGridView();
                dgvData.Dock = DockStyle.Fill;
                dgvData.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
                dgvData.Font = new Font(MY_FONT, MY_FONT_SIZE);
                // CellFormatting and CellDoubleClick handle the binary columns, and KeyDown
                // handles paste.
                dgvData.CellPainting += new DataGridViewCellPaintingEventHandler(dgvData_CellPainting);
                dgvData.DataError += new DataGridViewDataErrorEventHandler(dgvData_DataError);
                dgvData.RowValidating += new DataGridViewCellCancelEventHandler(dgvData_RowValidating);
                dgvData.RowValidated += new DataGridViewCellEventHandler(dgvData_RowValidated);
                dgvData.UserDeletingRow += new DataGridViewRowCancelEventHandler(dgvData_UserDeletingRow);
                dgvData.UserDeletedRow += new DataGridViewRowEventHandler(dgvData_UserDeletedRow);
                dgvData.BindingContextChanged += new EventHandler(dgvData_BindingContextChanged);
                dgvData.KeyDown += new KeyEventHandler(dgvData_KeyDown);
                dgvData.CellFormatting += new DataGridViewCellFormattingEventHandler(dgvData_CellFormatting);
                dgvData.CellDoubleClick += new DataGridViewCellEventHandler(dgvData_CellDoubleClick);
                dgvData.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
                dgvData.EnableHeadersVisualStyles = false;
                // VirtualMode is turned on together with the BindingSource data binding below.
                dgvData.VirtualMode = true;
                // Whether Enter moves right is read from the saved options text.
                dgvData.blnEnterRightMove = ntString.StringToBool(optionInfo.DataGridVewEnterRightMove);
                #endregion

                #region データにデータを追加
                StringBuilder sbSQL = new StringBuilder();
                sbSQL.AppendLine("SELECT");
                // A view has no ROWID since SQLite 3.36, so its ROWID column is left empty.
                sbSQL.AppendLine(tabInfo.TabKind == TAB_KIND.ビュー情報 ? " NULL AS ROWID,*" : " ROWID AS ROWID,*");
                sbSQL.AppendLine("FROM " + QuoteName(strTableName));
                // The SQL is kept on the grid so the same query is available to later code through
                // dgvData.SQL.
                dgvData.dtData = ntTab.ntDataBase.GetDataTable(sbSQL.ToString(), strTableName);
                dgvData.SQL = sbSQL.ToString();
                #endregion

                #region フィールド情報から「NULL許可」と「主キー」の設定を行う
                NtDataReader ntReader = ntTab.ntDataBase.ExecuteReader("PRAGMA TABLE_INFO(" + QuoteName(strTableName) + ")");
                ArrayList PrimaryKeyCols = new ArrayList();
                int intCount = 1;

                //フィールド名の行を読み込む
                while (ntReader.Read())
                {
                    //「NULL許可」をセットする
                    if (ntReader.GetCnvString(3) == "1")
                    {
                        // notnull equal to "1" makes the column refuse DBNull in the grid.
                        dgvData.dtData.Columns[intCount].AllowDBNull = false;
                    }
                    else
                    {
                        dgvData.dtData.Columns[intCount].AllowDBNull = true;
                    }

                    //「主キー」をセットする (複合キーでは2以降も主キー)
                    if (ntReader.GetCnvString(5) != "0")
                    {
                        // Every member of a composite key has a non-zero pk value, so all of them
                        // are collected in declaration order and made non-null.
                        PrimaryKeyCols.Add(dgvData.dtData.Columns[intCount]);
                        dgvData.dtData.Columns[intCount].AllowDBNull = false;
                    }

                    //初期値をセットする

                    if (!string.IsNullOrEmpty(ntReader.GetCnvString(4)))
                    {
                        // The branch follows the .NET type of the loaded column. DateTime and Guid
                        // columns get no default. TryParse leaves 0 or false when the SQL default
                        // text does not parse, and DEFAULT 5 on an Int64 column gives 5.
                        switch (dgvData.dtData.Columns[intCount].DataType.Name.ToUpper())
                        {
                            case "DATETIME":
                                break;
                            case "GUID":
                                break;
                            case "BYTE[]":
                                // Binary defaults are the default text encoded as Shift_JIS bytes.
                                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
                                dgvData.dtData.Columns[intCount].DefaultValue = enc.GetBytes(ntReader.GetCnvString(4));
                                break;
                            case "BYTE":
                                byte byVal = 0;
                                byte.TryParse((ntReader.GetCnvString(4)), out byVal);
                                dgvData.dtData.Columns[intCount].DefaultValue = byVal;
                                break;
                            case "BOOLEAN":
                                bool boolVal = false;
                                Boolean.TryParse((ntReader.GetCnvString(4)), out boolVal);
                                dgvData.dtData.Columns[intCount].DefaultValue = boolVal;
                                break;
                            case "DOUBLE":
                                double dblVal = 0;
                                double.TryParse((ntReader.GetCnvString(4)), out dblVal);
                                dgvData.dtData.Columns[intCount].DefaultValue = dblVal;
                                break;
                            case "DECIMAL":
                                decimal decVal = 0;
                                decimal.TryParse((ntReader.GetCnvString(4)), out decVal);
                                dgvData.dtData.Columns[intCount].DefaultValue = decVal;
                                break;
                            case "INT16":
                                Int16 int16Val = 0;
                                Int16.TryParse((ntReader.GetCnvString(4)), out int16Val);
                                dgvData.dtData.Columns[intCount].DefaultValue = int16Val;
                                break;
                            case "INT32":
                                Int32 int32Val = 0;
                                Int32.TryParse((ntReader.GetCnvString(4)), out int32Val);
                                dgvData.dtData.Columns[intCount].DefaultValue = int32Val;
                                break;
                            case "INT64":
                                Int64 int64Val = 0;
                                Int64.TryParse((ntReader.GetCnvString(4)), out int64Val);
                                dgvData.dtData.Columns[intCount].DefaultValue = int64Val;
                                break;
                            case "STRING":
                                dgvData.dtData.Columns[intCount].DefaultValue = ntReader.GetCnvString(4);
                                break;
                            case "SINGLE":
                                float fltVal = 0;
                                float.TryParse((ntReader.GetCnvString(4)), out fltVal);
                                dgvData.dtData.Columns[intCount].DefaultValue = fltVal;
                                break;
                            default:
                                // An unknown type takes the default text as it stands.
                                dgvData.dtData.Columns[intCount].DefaultValue = ntReader.GetCnvString(4);
                                break;
                        }
                    }
                    intCount++;

                }

                //テーブル情報用か？
                if (tabInfo.TabKind == TAB_KIND.テーブル情報)
                {
                    //主キーが存在するか
                    if (PrimaryKeyCols.Count != 0)
                    {
                        DataColumn[] keys = new DataColumn[PrimaryKeyCols.Count];
                        int cntDt = 0;
                        foreach (DataColumn item in PrimaryKeyCols)
                        {
                            keys[cntDt] = item;
                            cntDt++;
                        }
                        // Existing constraints are cleared so the key columns carry only this
                        // composite unique constraint.
                        dgvData.dtData.Constraints.Clear();
                        UniqueConstraint pkc = new UniqueConstraint(keys);
                        dgvData.dtData.Constraints.Add(pkc);
                    }
                    else
                    {
                        //***** 主キーがなければ左端を主キーにする
                        UniqueConstraint pkc = new UniqueConstraint(dgvData.dtData.Columns[0]);
                        // With no declared key, column 0, the ROWID, is made unique instead, so
                        // duplicate IDs from paste or editing are rejected.
                        dgvData.dtData.Constraints.Add(pkc);
                    }
                }

                ntReader.Dispose();
                #endregion

                #region データビューグリッドに追加
                BindingSource bsData = new BindingSource(dgvData.dtData, null);
                // Binding through a BindingSource raises BindingContextChanged, which hides ROWID
                // and sets up the columns.
                dgvData.DataSource = bsData;
                ntTab.TabPages[intTabIndex].Controls.Add(dgvData);
                #endregion
            }
            catch (Exception execpt)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, execpt);
            }
        }
        #endregion



        #region バイナリセルのダブルクリックでバイナリ入出力画面を開く

        /// <summary>
        /// Double-clicking a cell in an image column (used for binary data) opens frmBinaryIO with
        /// the cell's value. If the dialog is not cancelled, its result is written back. On the
        /// new-row placeholder, a real row is added to a copy of the table and the grid is rebound.
        /// Otherwise the cell value is set directly.
        /// </summary>
        private void dgvData_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            NtDataGridView dataGridView = (NtDataGridView)sender;
            try
            {
                // Header clicks have a negative row or column index and are ignored.
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                {
                    if (dataGridView.Columns[e.ColumnIndex].GetType().Name == "DataGridViewImageColumn")
                    {
                        using (frmBinaryIO f = new frmBinaryIO())
                        {
                            f.CellData = dataGridView[e.ColumnIndex, e.RowIndex].Value;
                            f.ShowDialog();
                            if (!f.Cancel)
                            {
                                if (e.RowIndex == dataGridView.NewRowIndex)
                                {
                                    // The placeholder row has no DataRow behind it yet, so a new
                                    // row is added to a copy. The copy is only bound if Add
                                    // succeeds.
                                    DataTable dtWork = dataGridView.dtData.Copy();
                                    DataRow NewRow = dtWork.NewRow();
                                    NewRow[e.ColumnIndex] = f.CellData;
                                    dtWork.Rows.Add(NewRow);
                                    dataGridView.dtData = dtWork;
                                    // Rebinding replaces the grid's rows, so the current cell is
                                    // set again below.
                                    BindingSource bsData = new BindingSource(dataGridView.dtData, null);
                                    dataGridView.DataSource = bsData;

                                    // The same coordinates now point at the row just added.
                                    dataGridView.CurrentCell = dataGridView[e.ColumnIndex, e.RowIndex];

                                }
                                else
                                {
                                    dataGridView[e.ColumnIndex, e.RowIndex].Value = f.CellData;
                                }
                            }
                        }
                    }
                }
            }
            catch (ConstraintException constraintException)
            {
                // A constraint clash, such as a duplicate key, is shown as the row's error text,
                // not logged.
                dataGridView.Rows[e.RowIndex].ErrorText = constraintException.Message;
            }
            catch (Exception execpt)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, execpt);
            }
        }

        #endregion

        #region データベースにバイナリ情報が設定されていたら黒色の○印を設定する
        /// <summary>
        /// データベースにバイナリ情報が設定されていたら黒色の○印を設定する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvData_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Returns at once while AddTabTableInfo is building a tab, when the flag is true.
            if (TabCreateNoProc)
            {
                return;
            }
            // Image-column cells get one of four markers. A cell with data gets BinaryData and an
            // empty or new-row cell gets BinaryNoData, each in a white variant when it is the
            // current cell and black otherwise.
            try
            {
                NtDataGridView dataGridView = (NtDataGridView)sender;
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                {
                    if (dataGridView.Columns[e.ColumnIndex].GetType().Name == "DataGridViewImageColumn")
                    {
                        if (dataGridView.CurrentCell == null || dataGridView[e.ColumnIndex, e.RowIndex].Value == null)
                        {
                            // Without a current cell, FormattingApplied stays false and the grid
                            // formats the value itself.
                            return;
                        }
                        // DBNull and the new-row placeholder both count as "no data".
                        if (!dataGridView[e.ColumnIndex, e.RowIndex].Value.Equals(DBNull.Value) && !dataGridView.Rows[e.RowIndex].IsNewRow)
                        {
                            if (e.RowIndex == dataGridView.CurrentCell.RowIndex && e.ColumnIndex == dataGridView.CurrentCell.ColumnIndex)
                            {
                                e.Value = BinaryData_White;
                            }
                            else
                            {
                                e.Value = BinaryData_Black;
                            }
                        }
                        else
                        {
                            if (e.RowIndex == dataGridView.CurrentCell.RowIndex && e.ColumnIndex == dataGridView.CurrentCell.ColumnIndex)
                            {
                                e.Value = BinaryNoData_White;
                            }
                            else
                            {
                                e.Value = BinaryNoData_Black;
                            }
                        }
                        // Marking the formatting as applied makes the grid draw the chosen image,
                        // not the stored bytes.
                        e.FormattingApplied = true;
                    }
                }
            }
            catch (Exception execpt)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, execpt);
            }
        }
        #endregion

        #region データのバインディング情報が設定されたとき
        /// <summary>
        /// データのバインディング情報が設定されたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvData_BindingContextChanged(object sender, EventArgs e)
        {
            //******** 起動中の終了処理かどうか
            if (blnEnd)
            {
                // No column setup happens while the form is shutting down (blnEnd).
                return;
            }

            //******* データグリッドビューオブジェクト
            NtDataGridView dataGridView = (NtDataGridView)sender;
            try
            {
                // Runs when binding changes; an unbound grid has nothing to set up.
                if (dataGridView.DataSource == null)
                {
                    return;
                }
                //******* タブコントロールオブジェクト
                NtTabControl objCtl = (NtTabControl)dataGridView.Parent.Parent;

                //******* カラム情報をセット
                try
                {
                    foreach (DataGridViewColumn col in dataGridView.Columns)
                    {
                        // Only image columns get special handling inside this switch.
                        switch (col.GetType().Name)
                        {
                            case "DataGridViewImageColumn":
                                // A null NullValue makes empty binary cells draw no image.
                                col.DefaultCellStyle.NullValue = null;
                                break;
                        }

                        //********** ROWIDの非表示化
                        if (col.Index.Equals(0))
                        {
                            // Column 0 is the ROWID added by the data query, so it is hidden.
                            col.Visible = false;
                        }

                        // When the filter option is on, each header becomes an auto-filter header
                        // that wraps the old one, and the alignment is set by value type.
                        if (ntString.StringToBool(optionInfo.DataGridVewUseFilter))
                        {
                            col.HeaderCell = new DataGridViewAutoFilter.DataGridViewAutoFilterColumnHeaderCell(col.HeaderCell);
                            //****** 列のデフォルトテキスト揃えの設定を行う
                            if (col.ValueType.Name.ToUpper() == "String".ToUpper()
                            || col.ValueType.Name.ToUpper() == "DateTime".ToUpper()
                            || col.ValueType.Name.ToUpper() == "Guid".ToUpper()
                            || col.ValueType.Name.ToUpper() == "Binary".ToUpper()
                            )
                            {
                                // The type names are compared without regard to case. String,
                                // DateTime, Guid and Binary align left, Boolean is centred, and
                                // all other types align right.
                                col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                            }
                            else if (col.ValueType.Name.ToUpper() == "Boolean".ToUpper())
                            {
                                col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                            }
                            else
                            {
                                col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                            }
                        }
                    }
                }
                catch (Exception execpt)
                {
                    // This inner catch lets the column resize below still run after a setup error.
                    NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, execpt);
                }

                // Columns are resized once after all header and style changes are in place.
                dataGridView.AutoResizeColumns();

            }
            catch (Exception execpt)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, execpt);
            }
        }
        #endregion

    }
}
