/*
 * Builds and runs the query tabs of the main form. Each query tab holds an SQL editor created from
 * the item selected in lvwDBFile, plus an execute button, and each run adds a result tab to
 * tabProcInfo with one grid per result set and a message page. NewQuery creates the editor tab,
 * and OpenFileQuery and File_DragDrop fill one from a file. Exec_Click opens a fresh database per
 * click, runs the text inside a transaction, lets AddExecResult build the result view, and commits
 * or rolls back from its error flag. The File menu handlers save editors to .sql files through
 * SaveRichTextBox, close tabs, push option changes into existing grids and set blnEnd before
 * closing; shared state is intQueryCount, each editor's pstrDBFilePash, pstrSQLFilePash and
 * intChildTabCnt, and each page's TAB_INFO Tag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using FenbeLia.RenbeNex;
using FenbeLia.NtDataBase;
using FenbeLia.SynoDor;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace FenbeLia.NorraLor
{
    public partial class frmMain : Form
    {
        #region Add機能

        /// <summary>
        /// 子画面にSQLコマンド（INSERT）を表示します。
        /// </summary>
        /// <param name="ntTab"></param>
        /// <param name="intTabPage"></param>
        /// <param name="ntDataReader"></param>
        /// <param name="strTableName"></param>
        private void ntTabChild_AddInsert(ref NtTabControl ntTab, int intTabPage, NtDataBase.NtDataReader ntDataReader,
        string strTableName)
        {
            try
            {
                // Builds an INSERT template from the reader's column names only; no row is read
                // and no values are filled in. For columns id and name on table T the lines are
                // "INSERT INTO T", "(", "     id", ",    name", ") VALUES (", " ", ",", ")",
                // leaving one value slot per column for the user.
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("INSERT INTO " + strTableName);
                sb.AppendLine("(");
                // The first column gets five spaces of indent and every later one a leading comma,
                // so the names line up and no trailing comma comes before the closing bracket.
                for (int cnt = 0; cnt < ntDataReader.FieldCount; cnt++)
                {
                    if (cnt == 0)
                    {
                        sb.AppendLine("     " + ntDataReader.GetName(cnt));
                    }
                    else
                    {
                        sb.AppendLine(",    " + ntDataReader.GetName(cnt));
                    }
                }
                sb.AppendLine(") VALUES (");
                // Emits one empty slot per column in the same leading-comma layout, so the VALUES
                // list has exactly FieldCount entries to fill; with zero columns both bracket
                // pairs come out empty.
                for (int cnt = 0; cnt < ntDataReader.FieldCount; cnt++)
                {
                    if (cnt == 0)
                    {
                        sb.AppendLine(" ");
                    }
                    else
                    {
                        sb.AppendLine(",");
                    }
                }
                sb.AppendLine(")");

                // The template is shown read-only on the no-input background with the no-input
                // context menu, as reference text the user copies from rather than edits.
                NtRichTextBox ntRichTextBox = new NtRichTextBox();
                ntRichTextBox.Dock = DockStyle.Fill;
                ntRichTextBox.ScrollBars = RichTextBoxScrollBars.Both;
                ntRichTextBox.Font = new Font(MY_FONT, MY_FONT_SIZE);
                ntRichTextBox.LanguageOption = RichTextBoxLanguageOptions.DualFont;
                ntRichTextBox.ContextMenuStrip = NoInputNtRichMenuStrip;
                ntRichTextBox.BackColor = SystemValue.NoInputRichTextBackColor;
                ntRichTextBox.ReadOnly = true;
                ntRichTextBox.Text = sb.ToString();
                ntSql.ChangeRichTextBoxColorSQL(ref ntRichTextBox);
                // The page at intTabPage must already exist in ntTab; an out-of-range index
                // throws, is only logged, and leaves nothing shown.
                ntTab.TabPages[intTabPage].Controls.Add(ntRichTextBox);
            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// 子画面にSQLコマンド（UPDATE）を表示します。
        /// </summary>
        /// <param name="ntTab"></param>
        /// <param name="intTabPage"></param>
        /// <param name="ntDataReader"></param>
        /// <param name="strTableName"></param>
        private void ntTabChild_AddUpdate(ref NtTabControl ntTab, int intTabPage, NtDataBase.NtDataReader ntDataReader,
        string strTableName)
        {
            try
            {
                // Builds an UPDATE template with one "column = " line per reader column and the
                // value left blank, e.g. for id and name: "UPDATE T SET", "     id = ", ",    name
                // = ".
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("UPDATE " + strTableName + " SET");
                for (int cnt = 0; cnt < ntDataReader.FieldCount; cnt++)
                {
                    if (cnt == 0)
                    {
                        sb.AppendLine("     " + ntDataReader.GetName(cnt) + " = ");
                    }
                    else
                    {
                        sb.AppendLine(",    " + ntDataReader.GetName(cnt) + " = ");
                    }
                }
                // The WHERE keyword is written as an SQL line comment, so the user has to
                // uncomment and complete it.
                sb.AppendLine("--WHERE");

                // Same read-only, SQL-colored display as the INSERT template.
                NtRichTextBox ntRichTextBox = new NtRichTextBox();
                ntRichTextBox.Dock = DockStyle.Fill;
                ntRichTextBox.ScrollBars = RichTextBoxScrollBars.Both;
                ntRichTextBox.Font = new Font(MY_FONT, MY_FONT_SIZE);
                ntRichTextBox.LanguageOption = RichTextBoxLanguageOptions.DualFont;
                ntRichTextBox.ContextMenuStrip = NoInputNtRichMenuStrip;
                ntRichTextBox.BackColor = SystemValue.NoInputRichTextBackColor;
                ntRichTextBox.ReadOnly = true;
                ntRichTextBox.Text = sb.ToString();
                ntSql.ChangeRichTextBoxColorSQL(ref ntRichTextBox);
                ntTab.TabPages[intTabPage].Controls.Add(ntRichTextBox);
            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// 子画面にSQLコマンド（DELETE）を表示します。
        /// </summary>
        /// <param name="ntTab"></param>
        /// <param name="intTabPage"></param>
        /// <param name="ntDataReader"></param>
        /// <param name="strTableName"></param>
        private void ntTabChild_AddDelete(ref NtTabControl ntTab, int intTabPage, NtDataBase.NtDataReader ntDataReader,
        string strTableName)
        {
            try
            {
                // Only the table name is used here; the reader is not read, so the text is the
                // same for every column layout.
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("DELETE FROM " + strTableName);
                // As in the UPDATE template, the WHERE line is left commented for the user to
                // complete.
                sb.AppendLine("--WHERE");

                NtRichTextBox ntRichTextBox = new NtRichTextBox();
                ntRichTextBox.Dock = DockStyle.Fill;
                ntRichTextBox.ScrollBars = RichTextBoxScrollBars.Both;
                ntRichTextBox.Font = new Font(MY_FONT, MY_FONT_SIZE);
                ntRichTextBox.LanguageOption = RichTextBoxLanguageOptions.DualFont;
                ntRichTextBox.ContextMenuStrip = NoInputNtRichMenuStrip;
                ntRichTextBox.BackColor = SystemValue.NoInputRichTextBackColor;
                ntRichTextBox.ReadOnly = true;
                ntRichTextBox.Text = sb.ToString();
                ntSql.ChangeRichTextBoxColorSQL(ref ntRichTextBox);
                ntTab.TabPages[intTabPage].Controls.Add(ntRichTextBox);
            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        #endregion

        #region 新規作成
        /// <summary>
        /// 新規のクエリーの作成
        /// </summary>
        private void NewQuery()
        {
            try
            {
                // Without a selected database there is nothing to tie the editor to, so the call
                // does nothing.
                if (lvwDBFile.SelectedItems.Count == 0)
                {
                    return; //項目選択無し
                }

                // Names the tab after the selected item and the running counter, e.g. item "A"
                // with intQueryCount 3 gives "A:クエリ[3]"; the overload advances the counter once
                // the tab exists.
                NewQuery(lvwDBFile.SelectedItems[0].Text + ":クエリ[" + intQueryCount.ToString() + "]");

            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// 新規のクエリーの作成
        /// </summary>
        /// <param name="strTabName">TabName</param>
        private void NewQuery(string strTabName)
        {
            try
            {
                // The overload checks the selection again because OpenFileQuery calls it directly
                // with a file-based name.
                if (lvwDBFile.SelectedItems.Count == 0)
                {
                    return; //項目選択無し
                }

                // The new page is appended last, and every later step addresses it as
                // TabPages.Count - 1, so no other page may be inserted in between.
                tabMain.TabPages.Add(new TabPage(strTabName));

                // The counter also advances for file-named tabs, so the numbers in クエリ names are
                // not contiguous once files have been opened.
                intQueryCount++;
                tabMain.SelectedIndex = tabMain.TabPages.Count - 1;

                // The text of the selected item's second column goes to the editor's constructor;
                // Exec_Click later opens its database from the editor's pstrDBFilePash.
                NtRichTextBox ntRichText =
                    new NtRichTextBox(this.lvwDBFile.Items[lvwDBFile.SelectedItems[0].Index].SubItems[1].Text);
		        ntRichText.Dock = DockStyle.Left;
		        // Files dropped on the editor open as query tabs through File_DragEnter and
		        // File_DragDrop, and the KeyDown handler turns pastes into plain text.
		        ntRichText.AllowDrop = true;
		        ntRichText.Resize += new EventHandler(TabMain_NtRichTextBox_Resize);
		        ntRichText.DragEnter += new DragEventHandler(File_DragEnter);
		        ntRichText.DragDrop += new DragEventHandler(File_DragDrop);
                ntRichText.KeyDown += new KeyEventHandler(QueryntRich_KeyDown);
                ntRichText.Font = new Font(MY_FONT, MY_FONT_SIZE);
                ntRichText.LanguageOption = RichTextBoxLanguageOptions.DualFont;
                // AcceptsTab keeps the Tab key inside the editor as indentation instead of moving
                // focus to the button.
                ntRichText.AcceptsTab = true;
                ntRichText.ContextMenuStrip = QueryNtRichMenuStrip;
                this.tabMain.TabPages[this.tabMain.TabPages.Count - 1].Controls.Add(ntRichText);

                // Taken right after the editor is added and before any text is loaded, so it holds
                // the RTF of an empty box minus its last nine characters.
                ntRichText.pstrRTFHeader = ntRichText.Rtf.Substring(0, ntRichText.Rtf.Length - 9);

                // The button runs Exec_Click, which executes the first NtRichTextBox it finds on
                // the selected page.
                Button cmdExce = new Button();                
                cmdExce.Text = "実行(&E)";
                cmdExce.Click += new EventHandler(Exec_Click);
                cmdExce.Dock = DockStyle.Bottom;
                // The substitute for MY_FONT under Mono is taller, and a button too low for its text shows none.
                cmdExce.AutoSize = true;
                this.tabMain.TabPages[this.tabMain.TabPages.Count - 1].Controls.Add(cmdExce);

                // The TAB_INFO tag marks the page as a query page; mnuFile_DropDownOpening casts
                // the selected page's Tag to TAB_INFO and shows the save items only for this kind.
                TAB_INFO tabInfo = new TAB_INFO();
                tabInfo.TabKind = TAB_KIND.クエリ;
                this.tabMain.TabPages[this.tabMain.TabPages.Count - 1].Tag = tabInfo;

                // Focus moves to the editor so the user can type at once.
                ntRichText.Focus();

            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        } //新規のクエリーの作成

        #endregion

        #region イベント処理
        #region NtRichTextBox（クエリ）

        /// <summary>
        /// NtRichTextBoxのキーダウンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void QueryntRich_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Both paste shortcuts, Shift+Insert and Ctrl+V, are caught in KeyDown, which runs
                // before the box performs the paste.
                if ((e.Shift && e.KeyCode == Keys.Insert) || (e.Control && e.KeyCode == Keys.V))
                {
                    // Writing the clipboard's text back replaces any rich content with plain text,
                    // so the paste that follows inserts unformatted SQL; when the clipboard holds
                    // no text, SetText rejects the empty string and the exception is logged.
                    Clipboard.SetText(Clipboard.GetText());
                }

            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// Ntクエリーの上にファイルがコントロール内にドラッグされたときにでます。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void File_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                // Only file lists show the copy cursor; any other data is refused, so
                // File_DragDrop only receives file drops.
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    e.Effect = DragDropEffects.Copy;
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }

            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// Ntクエリーの上にファイルがドロップされた時にでます。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void File_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                // A drop that carries no file list ends here.
                if (e.Data.GetData(DataFormats.FileDrop) == null)
                {
                    return;
                }

                //データベースが選択されてるかチェック
                if (lvwDBFile.SelectedItems.Count == 0)
                {
                    MessageBox.Show("データベースが選択されていません。\r\n" +
                        "データベースを選択してからファイルをドラックしてください。",
                        "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Only the first of several dropped files is opened; the rest are ignored.
                string[] strFilePash = ((string[])e.Data.GetData(DataFormats.FileDrop));

                OpenFileQuery(strFilePash[0]);

            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// Execボタンクリック
        /// ボタン処理を行います。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Exec_Click(object sender, EventArgs e)
        {
            try
            {
                DateTime stStart;
                DateTime stEnd;

                // Finds the editor on the selected query page by its type name; the clicked button
                // sits on that same visible page.
                NtRichTextBox ntRichText = (NtRichTextBox)GetControlsObject(this.tabMain.SelectedTab.Controls, "NtRichTextBox");

                bool blnErr = false;
                // ex gets a placeholder so it can be passed by ref; its message is shown only when
                // blnErr comes back true.
                Exception ex = new Exception();

                try
                {
                    NtDataReader ntDataReader;

                    // A new NtDataBase is made on every click from the editor's stored path and
                    // kept on the editor only until the finally block closes and disposes it, so
                    // no connection outlives one execution.
                    ntRichText.ntDataBase = new NtDataBase.NtDataBase(ntRichText.pstrDBFilePash);
                    ntRichText.ntDataBase.BeginTransaction();

                    // The timer covers only the ExecuteReader call; loading rows into grids in
                    // AddExecResult happens after stEnd and is not counted.
                    stStart = DateTime.Now;
                    string strSQL = ntRichText.Text;
                    // A non-blank selection runs on its own: with three statements in the box and
                    // only the second highlighted, only that one is sent. A selection of just
                    // spaces is ignored and the whole text runs.
                    if (!String.IsNullOrEmpty(ntRichText.SelectedText.Trim()))
                    {
                        strSQL = ntRichText.SelectedText;
                    }

                    // Returning here still passes through the finally block, so the database
                    // opened above is closed and disposed even though nothing ran.
                    if (String.IsNullOrEmpty(strSQL.Trim()))
                    {
                        return;
                    }

                    // ExecuteReader reports failure through blnErr and ex rather than by throwing,
                    // which is why both are checked below.
                    ntDataReader = ntRichText.ntDataBase.ExecuteReader(strSQL, ref blnErr, ref ex);
                    stEnd = DateTime.Now;

                    // The editor's own counter numbers its result tabs: query tab "A:クエリ[2]" with
                    // counter 0 gives "A:クエリ[2]:結果(0)", and the next run gives 結果(1).
                    int intTabKey = ntRichText.intChildTabCnt;
                    this.tabProcInfo.TabPages.Add(new TabPage(tabMain.SelectedTab.Text +
                        ":結果(" + intTabKey + ")"));
                    // The new result tab is selected and sits last, and that last index is what
                    // AddExecResult receives.
                    this.tabProcInfo.SelectedIndex = this.tabProcInfo.TabPages.Count - 1;

                    //NtTabChildViewでタブが同じにだぶらないように、使えるタグ番号を変数に保存しておく。
                    ntRichText.intChildTabCnt += 1;

                    //実行どうだったか
                    if (blnErr)
                    {
                        // On an execution error the result tab holds a single page, メッセージ, at
                        // index 0, showing the database's message in red.
                        NtTabControl ntTab = new NtTabControl();
                        ntTab.Dock = DockStyle.Fill;
                        ntTab.Font = new Font(MY_FONT, MY_FONT_SIZE);
                        ntTab.TabPages.Add("メッセージ");

                        NtRichTextBox MsgView = AddSQLMessage(ref ntTab, 0);
                        MsgView.ForeColor = Color.Red;
                        MsgView.Text = ex.Message;

                        this.tabProcInfo.TabPages[this.tabProcInfo.TabPages.Count - 1].Controls.Add(ntTab);
                    }
                    else
                    {
                        // On success AddExecResult builds the grids and can itself report an error
                        // while loading rows, which then turns the commit below into a rollback.
                        blnErr = AddExecResult(tabProcInfo.TabPages.Count - 1, ntDataReader, (stEnd - stStart));
                    }

                    // The outcome follows the final blnErr, so a statement that ran but whose
                    // results failed to load is rolled back as well.
                    if (blnErr)
                    {
                        //失敗
                        ntRichText.ntDataBase.Rollback();
                    }
                    else
                    {
                        //成功
                        ntRichText.ntDataBase.Commit();
                    }
                }
                catch (Exception er)
                {
                    // Any exception in the run rolls back only while TransactionStatus reports an
                    // open transaction; a failing rollback is logged on its own so the original
                    // exception is still logged after it.
                    try
                    {
                        if (ntRichText.ntDataBase.TransactionStatus)
                        {
                            ntRichText.ntDataBase.Rollback();
                        }
                    }
                    catch (Exception erRollback)
                    {
                        NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                            MethodBase.GetCurrentMethod().Name, erRollback);
                    }

                    NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                        MethodBase.GetCurrentMethod().Name, er);
                }
                finally
                {
                    // Closing and disposing here runs after commit, rollback, the early return and
                    // any exception alike.
                    ntRichText.ntDataBase.CloseDataBaes();
                    ntRichText.ntDataBase.Dispose();
                }

                // The error box comes up after the database has been closed, so the dialog does
                // not keep it open.
                if (blnErr)
                {
                    MessageBox.Show("実行に失敗しました。\r\nメッセージタグのエラーを参照してください。", "エラー",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                ntRichText.Focus();

            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// 実行結果を追加します。
        /// </summary>
        /// <param name="intTabPage"></param>
        /// <param name="ntDataReader"></param>
        private bool AddExecResult(int intTabPage, NtDataBase.NtDataReader ntDataReader, TimeSpan ProcTime)
        {
            // Returns true when reading or loading the results failed; Exec_Click uses it to
            // choose rollback over commit.
            bool blnErr = false;

            try
            {
                // intTabCnt counts the grid pages added so far and so is also the index of the
                // next page; the message page ends up at that index.
                int intTabCnt = 0;
                string strErrMessage = string.Empty;

                NtTabControl ntTab = new NtTabControl();
                ntTab.Dock = DockStyle.Fill;
                ntTab.Font = new Font(MY_FONT, MY_FONT_SIZE);

                try
                {
                    // Walks every result set the statement produced; a set with no rows gets no
                    // page, so an UPDATE alone yields only the message page.
                    do
                    {
                        if (ntDataReader.HasRows)
                        {
                            // Each grid is read-only, allows no added or deleted rows, and copies
                            // cells without header text.
                            NtDataGridView dgvData = new NtDataGridView();
                            dgvData.ReadOnly = true;
                            dgvData.AllowUserToAddRows = false;
                            dgvData.AllowUserToDeleteRows = false;
                            dgvData.Dock = DockStyle.Fill;
                            dgvData.Font = new Font(MY_FONT, MY_FONT_SIZE);
                            dgvData.DefaultCellStyle.BackColor =
                                SynoDor.SystemValue.NoInputRichTextBackColor;
                            dgvData.ScrollBars = ScrollBars.Both;
                            dgvData.AutoSizeColumnsMode =
                                DataGridViewAutoSizeColumnsMode.AllCells;
                            dgvData.ClipboardCopyMode =
                                DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
                            dgvData.EnableHeadersVisualStyles = false;
                            dgvData.CellPainting +=
                                new DataGridViewCellPaintingEventHandler(dgvData_CellPainting);
                            dgvData.DataError +=
                                new DataGridViewDataErrorEventHandler(dgvData_DataError);
                            dgvData.CellFormatting +=
                                new DataGridViewCellFormattingEventHandler(dgvData_CellFormatting);

                            dgvData.BindingContextChanged +=
                                new EventHandler(dgvDataDisp_BindingContextChanged);
                            // The Enter-key setting is read from the options when the grid is
                            // made; ChangeNtDataGridViewEnterRightMove updates grids that already
                            // exist.
                            dgvData.blnEnterRightMove = 
                                ntString.StringToBool(this.optionInfo.DataGridVewEnterRightMove);

                            try
                            {
                                //DataGridViewへのバインド
                                System.Data.DataTable dtOutDataTable = new System.Data.DataTable();
                                // DataTable.Load consumes the current result set and moves the
                                // reader on to the next one, which is why the success path uses
                                // continue and skips the explicit NextResult below.
                                dtOutDataTable.Load(ntDataReader.SqlReader);
                                System.Windows.Forms.BindingSource OutDataTableBinding =
                                    new BindingSource(dtOutDataTable, null);
                                dgvData.DataSource = OutDataTableBinding;

                                // Pages are named 結果[0], 結果[1] and so on in the order the result
                                // sets arrive.
                                ntTab.TabPages.Add("結果[" + intTabCnt.ToString() + "]");
                                ntTab.TabPages[intTabCnt].Controls.Add(dgvData);

                                intTabCnt++;
                                continue;
                            }
                            catch (Exception er)
                            {
                                // A failed load stops the walk: the grid is dropped, later result
                                // sets are not read, and the message is kept for the message page.
                                blnErr = true;
                                strErrMessage = er.Message;
                                break;
                            }
                        }

                        // Reached only for a result set without rows; when no further set exists
                        // the walk ends.
                        if (!ntDataReader.SqlReader.NextResult())
                        {
                            break;
                        }
                    }
                    while (!ntDataReader.SqlReader.IsClosed);
                }
                catch (Exception er)
                {
                    // An error while moving between result sets is treated like a failed load.
                    blnErr = true;
                    strErrMessage = er.Message;
                }

                // The message page is always added after the grid pages; with two grids it sits at
                // index 2.
                ntTab.TabPages.Add("メッセージ");
                NtRichTextBox MsgView = AddSQLMessage(ref ntTab, intTabCnt);
                MsgView.BackColor = SystemValue.NoInputRichTextBackColor;
                MsgView.ReadOnly = true;

                intTabCnt++;

                // The whole result control goes onto the result tab Exec_Click has just created.
                this.tabProcInfo.TabPages[intTabPage].Controls.Add(ntTab);

                string strJoka = string.Empty;
                // The elapsed time is truncated to whole milliseconds; a run of 0.4 ms prints 0
                // with 以下 appended, meaning "0 ms or less".
                long lngProcMilliseconds = (long)ProcTime.TotalMilliseconds;
                if (lngProcMilliseconds == 0) { strJoka = "以下"; }
                MsgView.Text += "実行時間：" + lngProcMilliseconds + "ミリ秒" + strJoka + "\r\n";
                MsgView.Text += "--------------------------------------------------\r\n";

                // The affected row count is shown only on success and only when rows were
                // affected. Plain SELECT statements report -1, which is not shown.
                if (!blnErr && ntDataReader.SqlReader.RecordsAffected > 0)
                {
                    MsgView.Text += "処理件数:" + ntDataReader.SqlReader.RecordsAffected + "" +
                                "件が処理されました。\r\n";
                    MsgView.Text += "--------------------------------------------------\r\n";             
                }


                //エラーだったら
                if (blnErr)
                {
                    // On error the message page is brought to the front, so the cause shows
                    // instead of an earlier grid.
                    ntTab.SelectedIndex = ntTab.TabPages.Count - 1;

                    MsgView.Text += "エラー内容：\r\n";
                    MsgView.Text += strErrMessage + "\r\n";
                }
                

            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }

            // Exceptions caught by the outer handler are only logged, and the flag then keeps
            // whatever value it held when they were thrown.
            return blnErr;
        }

        /// <summary>
        /// 操作対象の DataSource が切り替えられたときに発生。フォーカスが移動した時以外
        /// でも呼ばれる。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvDataDisp_BindingContextChanged(object sender, EventArgs e)
        {
            // blnEnd is set by mnuEnd_Click before the form closes; the binding context also
            // changes during teardown, and the handler does nothing then.
            if (blnEnd)
            {
                return;
            }

            // The cast sits outside the try, so this handler may only be attached to
            // NtDataGridView instances, as AddExecResult does.
            NtDataGridView dgvDisp = (NtDataGridView)sender;

            try
            {
                // The event fires on any binding context change, not only a new data source, so
                // these settings can be applied more than once with the same result.
                if (dgvDisp.DataSource != null)
                {
                    //ソートの無しと列幅を自動調整するように設定
                    foreach (DataGridViewColumn item in dgvDisp.Columns)
                    {
                        // Sorting is turned off column by column because columns created by
                        // binding default to automatic sorting.
                        item.SortMode = DataGridViewColumnSortMode.NotSortable;
                    }

                    // Column widths are fitted to their content once the bound columns exist.
                    dgvDisp.AutoResizeColumns();
                }
            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                     MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// NTメッセージを追加
        /// </summary>
        /// <param name="ntTab"></param>
        /// <param name="intTabPage"></param>
        private NtRichTextBox AddSQLMessage(ref NtTabControl ntTab, int intTabPage)
        {
            try
            {
                // Builds the read-only box used for messages and places it on page intTabPage of
                // ntTab, which the caller must have added first; on failure the method returns
                // null.
                NtRichTextBox MsgView = new NtRichTextBox();

                MsgView.Dock = DockStyle.Fill;
                MsgView.Size = tabMain.Size;
                MsgView.Dock = DockStyle.Fill;
                MsgView.Font = new Font(MY_FONT, MY_FONT_SIZE);
                MsgView.LanguageOption = RichTextBoxLanguageOptions.DualFont;
                MsgView.BackColor = SystemValue.NoInputRichTextBackColor;
                MsgView.ReadOnly = true;

                // Exec_Click passes index 0 and AddExecResult passes the index after its grid
                // pages.
                ntTab.TabPages[intTabPage].Controls.Add(MsgView);

                return MsgView;
            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);

                return null;
            }
        }

        /// <summary>
        /// NtRichTextBoxの保存
        /// </summary>
        /// <param name="ntRich">保存するNtRichTextBox</param>
        /// <param name="strDefaultFileName">保存先未設定時に表示する既定のファイル名</param>
        private void SaveRichTextBox(ref NtRichTextBox ntRich, string strDefaultFileName)
        {
            try
            {
                // pstrSQLFilePash holds the file this editor was loaded from or last saved to;
                // when it is blank the user is asked for a name.
                string strPash = ntRich.pstrSQLFilePash;

                if (String.IsNullOrEmpty(strPash.Trim()))
                {
                    using (SaveFileDialog frmSave =
                        new SaveFileDialog())
                    {
                        frmSave.Title = "名前を付けてファイルの保存";
                        frmSave.Filter = "SQLファイル(*.sql)|*.sql|すべてのファイル(*.*)|*.*";
                        frmSave.RestoreDirectory = true;
                        // strDefaultFileName only seeds the dialog and has no effect when the
                        // editor already has a path.
                        frmSave.FileName = strDefaultFileName;

                        if (frmSave.ShowDialog() == DialogResult.OK)
                        {
                            strPash = frmSave.FileName.Trim();
                        }
                        else
                        {
                            // Cancelling ends the save with nothing written and the stored path
                            // unchanged.
                            return;
                        }
                    }
                }

                // Saves with TextTextOleObjs, so coloring is dropped and the file holds plain SQL
                // text.
                ntRich.SaveFile(strPash, RichTextBoxStreamType.TextTextOleObjs);

                // The path is stored only after the write succeeds, so later saves go straight to
                // this file without a dialog.
                ntRich.pstrSQLFilePash = strPash;

                TabPage parentTabPage = (TabPage)ntRich.Parent;
                // The tab keeps the part before the first colon and takes the file name after it:
                // "A:クエリ[3]" saved as q.sql becomes "A:q.sql", the same form OpenFileQuery looks
                // for, so reopening q.sql for item A selects this tab.
                parentTabPage.Text = parentTabPage.Text.Split(':')[0] + ":" +
                    Path.GetFileName(ntRich.pstrSQLFilePash);
            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// Controlオブジェクトから目的のコントロールオブジェクトを採取
        /// </summary>
        /// <param name="controls">Controls</param>
        /// <param name="strControlTypeName">探すコントロールの名前</param>
        /// <returns></returns>
        private object GetControlsObject(Control.ControlCollection controls, string strControlTypeName)
        {
            // Returns the first direct child whose runtime type name equals strControlTypeName
            // exactly, or null when none matches; nested controls and subclasses with other names
            // are not found.
            object retObject = null;
            try
            {
                foreach (Control item in controls)
                {
                    if ((item.GetType().Name == strControlTypeName))
                    {
                        retObject = item;
                        break;
                    }
                }
            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }

            return retObject;
        }

        /// <summary>
        /// ファイルを開いて参照
        /// </summary>
        /// <param name="strFilePath"></param>
        private void OpenFileQuery(string strFilePath)
        {
            try
            {
                //選択したデータベースを開く
                string strNewTabName = this.lvwDBFile.SelectedItems[0].Text + ":" + Path.GetFileName(strFilePath);

                bool blnAddTab = false;
                int Cnt = 0;
                // A tab with exactly that title is only selected; the file is not read again, so
                // unsaved edits in that tab remain.
                for (Cnt = 0; Cnt < this.tabMain.TabPages.Count; Cnt++)
                {
                    if (strNewTabName == this.tabMain.TabPages[Cnt].Text)
                    {
                        blnAddTab = true;
                        break;
                    }
                }

                if (blnAddTab)
                {
                    tabMain.SelectedIndex = Cnt;
                }
                else
                {
                    // NewQuery adds and selects the new tab, so SelectedTab below is that tab.
                    NewQuery(strNewTabName);

                    NtRichTextBox ntRichText =
                        (NtRichTextBox)GetControlsObject(tabMain.SelectedTab.Controls, "NtRichTextBox");
                    // Recording the path lets mnuSave write back to the opened file without
                    // asking.
                    ntRichText.pstrSQLFilePash = strFilePath;
                    // The file is read as plain text.
                    ntRichText.LoadFile(strFilePath, RichTextBoxStreamType.PlainText);

                    TabPage parentTabPage = (TabPage)ntRichText.Parent;
                    parentTabPage.Text = strNewTabName;
                }
            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        #endregion
        #region File

        /// <summary>
        /// File メニューのクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuFile_DropDownOpening(object sender, EventArgs e)
        {
            try
            {
                // With no query tab open, the close items are disabled and the save items and
                // their separator hidden.
                if (tabMain.SelectedTab == null)
                {
                    this.mnuTabMainClose.Enabled = false;
                    this.mnuTabAllMainClose.Enabled = false;
                    this.mnuSave.Visible = false;
                    this.mnuNewSave.Visible = false;
                    this.mnuSeparator4.Visible = false;
                }
                else
                {
                    this.mnuTabMainClose.Enabled = true;
                    this.mnuTabAllMainClose.Enabled = true;
                    // Save items appear only on query pages; the cast assumes every page of
                    // tabMain carries a TAB_INFO tag.
                    if (((TAB_INFO)(tabMain.SelectedTab.Tag)).TabKind == TAB_KIND.クエリ)
                    {
                        NtRichTextBox ntRichText =
                            (NtRichTextBox)GetControlsObject(tabMain.SelectedTab.Controls, "NtRichTextBox");

                        string strTabName = "";
                        // The menu label uses the saved file's name when there is one, else the
                        // tab title's text after the first colon, e.g. "クエリ[3]" for "A:クエリ[3]".
                        if (!String.IsNullOrEmpty(ntRichText.pstrSQLFilePash))
                        {
                            strTabName = ntRichText.pstrSQLFilePash;
                        }
                        else
                        {
                            strTabName = tabMain.SelectedTab.Text.Split(':')[1];
                        }
                        this.mnuSave.Text = Path.GetFileName(strTabName) + " の保存(&S)";
                        this.mnuNewSave.Text = "名前を付けて " +
                            Path.GetFileName(strTabName) + " を保存(&A)";
                        this.mnuSave.Visible = true;
                        this.mnuNewSave.Visible = true;
                        this.mnuSeparator4.Visible = true;
                    }
                    else
                    {
                        this.mnuSave.Visible = false;
                        this.mnuNewSave.Visible = false;
                        this.mnuSeparator4.Visible = false;
                    }

                }

                // The result close items follow whether any result tab is selected.
                if (tabProcInfo.SelectedTab == null)
                {
                    this.mnuTabResultClose.Enabled = false;
                    this.mnuTabAllResultClose.Enabled = false;
                }
                else
                {
                    this.mnuTabResultClose.Enabled = true;
                    this.mnuTabAllResultClose.Enabled = true;
                }

            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// 開く - DBFile | DataBaseファイルを開く
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuOpenDBFile_Click(object sender, EventArgs e)
        {
            try
            {
                OpenDBFile();
            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// 新規作成 - DBFile | DataBaseファイルの新規作成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuNewDBFile_Click(object sender, EventArgs e)
        {
            try
            {
                NewDBFile();
            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// 開く - SQLFile | SQLファイルを開く
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuOpenSQLFile_Click(object sender, EventArgs e)
        {
            try
            {
                OpenSQLFile();
            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
            
        }

        /// <summary>
        /// 新規作成 - クエリ | クエリの新規作成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuNewQuery_Click(object sender, EventArgs e)
        {
            try
            {
                NewQuery();
            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// タブの閉じる - クエリ | 選択したタブを閉じる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuTabMainClose_Click(object sender, EventArgs e)
        {
            try
            {
                // Nothing happens when no tab is selected.
                if (tabMain.SelectedIndex != -1)
                {
                    // Disposing the page also removes it from the tab control.
                    this.tabMain.SelectedTab.Dispose();
                    GC.Collect();
                }

            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// タブの閉じる - クエリ | すべて閉じる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuTabAllMainClose_Click(object sender, EventArgs e)
        {
            try
            {
                // DisposeTabPages runs first, then Clear empties the page collection.
                DisposeTabPages(this.tabMain, null);
                this.tabMain.TabPages.Clear();
            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// タブの閉じる - 結果 | 選択したタブを閉じる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuTabResultClose_Click(object sender, EventArgs e)
        {
            try
            {
                if (tabProcInfo.SelectedIndex != -1)
                {
                    // Disposing the page also removes it from the tab control.
                    this.tabProcInfo.SelectedTab.Dispose();
                    GC.Collect();
                }

            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// タブの閉じる - 結果 | すべて閉じる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuTabAllResultClose_Click(object sender, EventArgs e)
        {
            try
            {
                DisposeTabPages(this.tabProcInfo, null);
                this.tabProcInfo.TabPages.Clear();
            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// ファイル | 終了メニュークリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuEnd_Click(object sender, EventArgs e)
        {
            try
            {
                // blnEnd must be set before Close so handlers that fire during teardown, such as
                // dgvDataDisp_BindingContextChanged, return early.
                blnEnd = true;
                this.Close();
            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// SQLファイルの保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Assumes the selected page is a query page; mnuFile_DropDownOpening shows this
                // item only then.
                NtRichTextBox ntRichText = (NtRichTextBox)GetControlsObject(tabMain.SelectedTab.Controls, "NtRichTextBox");

		        string strTabName = String.Empty;
                // The default name is the saved path or the tab title's text after the first
                // colon; SaveRichTextBox uses it only when no path is stored, which here means the
                // second branch.
                if (!String.IsNullOrEmpty(ntRichText.pstrSQLFilePash))
                {
                    strTabName = ntRichText.pstrSQLFilePash;
                }
                else
                {
                    strTabName = tabMain.SelectedTab.Text.Split(':')[1];
                }

                SaveRichTextBox(ref ntRichText, strTabName);
            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// 名前を付けて保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuNewSave_Click(object sender, EventArgs e)
        {
            try
            {
                NtRichTextBox ntRichText = (NtRichTextBox)GetControlsObject(tabMain.SelectedTab.Controls, "NtRichTextBox");

                string strTabName = String.Empty;
                if (!String.IsNullOrEmpty(ntRichText.pstrSQLFilePash))
                {
                    strTabName = ntRichText.pstrSQLFilePash;
                }
                else
                {
                    strTabName = tabMain.SelectedTab.Text.Split(':')[1];
                }

                // Unlike mnuSave, the dialog always appears, seeded with the current path or tab
                // name.
                using (SaveFileDialog frmSave = new SaveFileDialog())
                {
                    frmSave.Title = "名前を付けてファイルの保存";
                    frmSave.Filter = "SQLファイル(*.sql)|*.sql|すべてのファイル(*.*)|*.*";
                    frmSave.RestoreDirectory = true;
                    frmSave.FileName = strTabName;

                    if (frmSave.ShowDialog() == DialogResult.OK)
                    {
                        // The chosen path is stored before saving, so SaveRichTextBox finds a path
                        // and writes without a second dialog; its empty default name is never
                        // used.
                        ntRichText.pstrSQLFilePash = frmSave.FileName.Trim();
                    }
                    else
                    {
                        // On cancel the editor keeps its previous path.
                        return;
                    }
                }

                SaveRichTextBox(ref ntRichText, String.Empty);
            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// オプションの設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuOption_Click(object sender, EventArgs e)
        {
            try
            {
                using (frmOption frmOption = new frmOption())
                {
                    // The Enter-key setting is copied before the dialog opens so the value after
                    // OK can be compared with it.
                    string strDataGridVewEnterRightMove = this.optionInfo.DataGridVewEnterRightMove;

                    frmOption.OptionInfo = this.optionInfo;

                    frmOption.StartPosition = FormStartPosition.CenterParent;
                    frmOption.ShowDialog();

                    //OKボタンだったら
                    if (!frmOption.Cancel)
                    {
                        // The options are taken over from the dialog only on OK.
                        this.optionInfo = frmOption.OptionInfo;

                        //DataGridVewのEnterキー操作が変更されていたら
                        if (strDataGridVewEnterRightMove !=
                            this.optionInfo.DataGridVewEnterRightMove)
                        {
                            // Existing grids are updated only when the setting actually changed,
                            // by walking every control of the form.
                            ChangeNtDataGridViewEnterRightMove(
                                this.ntString.StringToBool(this.optionInfo.DataGridVewEnterRightMove),
                                this.Controls);
                        }
                    }
                }
            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        /// <summary>
        /// NtDataGridViewのEnterRightMove更新
        /// </summary>
        /// <param name="blnVal"></param>
        /// <param name="Controls"></param>
        private void ChangeNtDataGridViewEnterRightMove(bool blnVal, Control.ControlCollection Controls)
        {
            try
            {
                // Walks the whole control tree depth-first and sets the flag on every control
                // whose type name is exactly NtDataGridView, so grids inside result tabs at any
                // depth are reached.
                foreach (Control item in Controls)
                {
                    if (item.GetType().Name == "NtDataGridView")
                    {
                        ((NtDataGridView)item).blnEnterRightMove = blnVal;
                    }

                    if (item.Controls.Count != 0)
                    {
                        ChangeNtDataGridViewEnterRightMove(blnVal, item.Controls);
                    }
                }

            }
            catch (Exception er)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, er);
            }
        }

        #endregion

        #endregion
    }
}
