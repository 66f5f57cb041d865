/*
 * Main window of a database browser. On load it reads saved records from NtXML: database entries,
 * window size, position and splitter positions, and two grid options. It then removes entries that
 * fail to connect and selects the first one left. Selecting an entry lists its tables and views. A
 * double-click or Enter on a table name goes to DispTableInfo. On close, SaveXmlData writes the
 * same three kinds of record back, and then the process exits. The database list keeps the alias
 * in column 0 and the file path in column 1. The constructor, load, save, the checks and the table
 * listing all read or write that layout, and optionInfo carries the options from load to save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using FenbeLia.NtDataBase;
using FenbeLia.NorraLor;
using FenbeLia.RenbeNex;
using FenbeLia.SynoDor;

namespace FenbeLia.NorraLor
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// ＭＳ　ゴシック
        /// </summary>
        private const string       MY_FONT          = "ＭＳ ゴシック";
        /// <summary>
        /// 10
        /// </summary>
        private const int          MY_FONT_SIZE     = 10;

        /// <summary>
        /// クエリの実行回数
        /// </summary>
        private int intQueryCount;
        /// <summary>
        /// 終了処理中か
        /// </summary>
        private bool blnEnd;
        private NtSql ntSql = new NtSql();
        /// <summary>
        /// Reads the saved records in frmMain_Load and writes them in SaveXmlData; the same
        /// instance is used both times.
        /// </summary>
        private NtXML ntXml = new NtXML();
        /// <summary>
        /// The four bitmaps are loaded once in the constructor from images embedded in this
        /// assembly.
        /// </summary>
        private Bitmap BinaryData_Black;
        private Bitmap BinaryData_White;
        private Bitmap BinaryNoData_Black;
        private Bitmap BinaryNoData_White;
        /// <summary>
        /// データ型を管理する配列
        /// </summary>
        private ArrayList aryType = new ArrayList();
        /// <summary>
        /// オプションの内容
        /// </summary>
        private NtXML.OPTION_INFO optionInfo;
        /// <summary>
        /// 文字列操作
        /// </summary>
        private NtString ntString = new NtString();
        /// <summary>
        /// TabPageを作成しているか
        /// </summary>
        private bool TabCreateNoProc;

        private System.ComponentModel.IContainer components;
        private StatusStrip statusStrip;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem mnuFile;
        private ToolStripMenuItem mnuOpenDBFile;
        private ToolStripSeparator mnuSeparator3;
        private ToolStripMenuItem mnuEnd;
        private SplitContainer splitContainer1;
        private SplitContainer splitContainer2;
        private SplitContainer splitContainer3;
        private ListView lvwDBFile;
        private ColumnHeader DBFileName;
        private ListView lvwTableName;
        private NtTabControl tabMain;
        private NtTabControl tabProcInfo;
        private ColumnHeader columnHeader2;
        private ColumnHeader DBFilePath;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader3;
        private ContextMenuStrip tabMainMenuStrip;
        private ToolStripMenuItem mnuTabMainTabClose;
        private ToolStripMenuItem mnuNewQuery;
        private ContextMenuStrip tabProcInfoMenuStrip;
        private ToolStripMenuItem mnuTabProcInfoClose;
        private ToolStripMenuItem mnuNewDBFile;
        private ToolStripSeparator mnuSeparator4;
        private ContextMenuStrip lvwDBFileMenuStrip;
        private ToolStripMenuItem mnulvwDBFileDispseDB;
        private ToolStripMenuItem mnulvwDBFileRenameDB;
        private ToolStripSeparator toolStripSeparator3;
        private ContextMenuStrip lvwTableNameMenuStrip;
        private ToolStripMenuItem mnulvwTableNameDispReFresh;
        private ContextMenuStrip tabTableInfoMenuStrip;
        private ToolStripMenuItem mnuTabTableInfoDispReFresh;
        private ToolStripMenuItem mnuTabMainOtherTabClose;
        private ToolStripSeparator mnuTabMainSeparator1;
        private ToolStripMenuItem mnuTabProcInfoOtherTabClose;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem mnuTabMainSave;
        private ToolStripMenuItem mnuSave;
        private ToolStripMenuItem mnuNewSave;
        private ToolStripMenuItem mnuHelp;
        private ToolStripMenuItem mnuVersionInfo;
        private ToolStripSeparator mnuSeparator1;
        private ToolStripMenuItem mnuTabResultClose;
        private ToolStripMenuItem mnuTabAllResultClose;
        private ToolStripMenuItem mnuTabMainClose;
        private ToolStripMenuItem mnuTabAllMainClose;
        private ToolStripSeparator mnuSeparator2;
        private ToolStripMenuItem mnuOpenSQLFile;
        private ToolStripMenuItem mnuTabMainSQLIndent;
        private ToolStripSeparator mnuTabMainSeparator2;
        private ContextMenuStrip QueryNtRichMenuStrip;
        private ToolStripMenuItem mnuQueryNtRichUndo;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem mnuQueryNtRichCut;
        private ToolStripMenuItem mnuQueryNtRichCopy;
        private ToolStripMenuItem mnuQueryNtRichPaste;
        private ToolStripMenuItem mnuQueryNtRichRedo;
        private ContextMenuStrip NoInputNtRichMenuStrip;
        private ToolStripMenuItem mnuNoInputNtRichCopy;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem mnulvwTableNameAddTable;
        private ToolStripMenuItem mnulvwTableNameDelTable;
        private ToolStripProgressBar toolStripProgressBar;
        private ToolStripStatusLabel toolStripStatusLabel;
        private ToolStripMenuItem mnuTool;
        private ToolStripMenuItem mnuOption;

        /// <summary>
        /// Builds the designer controls first, then loads the images and fills aryType. The
        /// resource names must match the embedded names exactly. GetManifestResourceStream returns
        /// null for an unknown name, and a Bitmap built from null throws, so the form would fail to
        /// construct.
        /// </summary>
        public frmMain()
        {
            InitializeComponent();

            //dll内のリソースを取得
            System.Reflection.Assembly ass = System.Reflection.Assembly.GetExecutingAssembly();

            // The streams are not disposed here because a GDI+ Bitmap built from a stream needs
            // that stream for as long as the bitmap lives.
            BinaryData_Black = new Bitmap(ass.GetManifestResourceStream("FenbeLia.NorraLor.BinaryData_black.png"));
            BinaryData_White = new Bitmap(ass.GetManifestResourceStream("FenbeLia.NorraLor.BinaryData_white.png"));
            BinaryNoData_Black = new Bitmap(ass.GetManifestResourceStream("FenbeLia.NorraLor.BinaryNoData_black.png"));
            BinaryNoData_White = new Bitmap(ass.GetManifestResourceStream("FenbeLia.NorraLor.BinaryNoData_white.png"));

            //データ型
            COLUMN_DATA_TYPE dt;
            // GetLength(0) is the row count of the three-dimensional table. Only element [i, 0, *]
            // of each row is read: slots 0, 1 and 2 go into one COLUMN_DATA_TYPE. So aryType ends
            // up with one entry per row, in table order.
            for (int i = 0; i < SystemValue.TYPE_DATA.GetLength(0); i++)
            {
                dt = new COLUMN_DATA_TYPE();
                dt.strDataType = SystemValue.TYPE_DATA[i, 0, 0];
                dt.strZokusei = SystemValue.TYPE_DATA[i, 0, 1];
                dt.strSizeUnu = SystemValue.TYPE_DATA[i, 0, 2];
                aryType.Add(dt);
            }
        }

        /// <summary>
        /// Restores state from the XML records in the order they come back, then prunes and selects
        /// the database list. Any exception is logged, and the form still opens with whatever was
        /// applied before the failure.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            try
            {
                // Appends the version to the title set in the designer.
                this.Text = this.Text + SystemValue.APP_VERSION;

                tabProcInfo.AllowDrop = false;

                //初期化
                lvwDBFile.Font = new Font(MY_FONT, MY_FONT_SIZE);
                lvwTableName.Font = new Font(MY_FONT, MY_FONT_SIZE);
                tabMain.Font = new Font(MY_FONT, MY_FONT_SIZE);
                tabProcInfo.Font = new Font(MY_FONT, MY_FONT_SIZE);

                // The list mixes record kinds, so each entry is told apart by its DataType. Kinds
                // not matched by the switch are skipped.
                ArrayList ary = ntXml.ReadXML();

                ListViewItem item = null;
                NtXML.XML_DATA xd;

                int widht = 0;
                int height = 0;
                int x = 0;
                int y = 0;
                int int_ret = 0;

                for (int i = 0; i < ary.Count; i++)
                {
                    xd = (NtXML.XML_DATA)ary[i];

                    switch (xd.DataType)
                    {
                        case NtXML.XML_DATA_TYPE.FileInfo:
                            // Alias becomes the visible text and the path goes into the hidden
                            // second column, matching the layout SaveXmlData writes back.
                            item = new ListViewItem(xd.FileInfo.strDBAlias);
                            item.SubItems.Add(xd.FileInfo.strDBFile);
                            lvwDBFile.Items.Add(item);
                            break;
                        // Only the exact text of Maximized restores maximized. Anything else,
                        // including Minimized or a missing value, gives Normal.
                        case NtXML.XML_DATA_TYPE.WindowInfo:
                            //最大化最小化
                            if (xd.WindowInfo.MainWindowState == FormWindowState.Maximized.ToString())
                            {
                                this.WindowState = FormWindowState.Maximized;
                            }
                            else
                            {
                                this.WindowState = FormWindowState.Normal;
                            }

                            // TryParse leaves 0 when the text is missing or not a number, and 0
                            // falls under both minimums. For example, a width of "abc" or "150"
                            // becomes 800, and a height of "40" becomes 600.
                            int.TryParse(xd.WindowInfo.MainWindowSizeWidth, out widht);
                            int.TryParse(xd.WindowInfo.MainWindowSizeHeight, out height);
                            if (widht < 180) widht = 800;
                            if (height < 50) height = 600;
                            this.Size = new Size(widht, height);

                            //画面表示位置
                            int.TryParse(xd.WindowInfo.MainWindowPosX, out x);
                            int.TryParse(xd.WindowInfo.MainWindowPosY, out y);
                            if (0 <= x && 0 <= y)
                            {
                                this.Location = new Point(x, y);
                            }

                            // The SplitterDistance setter throws when the value is outside the
                            // range the container allows. The empty catch then leaves that
                            // splitter and every splitter after it at its designer position,
                            // because all three are set in sequence inside one try.
                            try
                            {
                                //splitContainer1
                                int.TryParse(xd.WindowInfo.SplitContainer1SplitterDistance, out int_ret);
                                // The distance is raised above Panel1MinSize and then above
                                // Panel2MinSize, both compared against the distance itself. With
                                // both minimums at 25, a missing value parses to 0 and becomes 26.
                                // A value that is too large is not lowered here, so it reaches the
                                // setter and may throw.
                                if (int_ret <= splitContainer1.Panel1MinSize)
                                {
                                    int_ret = splitContainer1.Panel1MinSize + 1;
                                }
                                if (int_ret <= splitContainer1.Panel2MinSize)
                                {
                                    int_ret = splitContainer1.Panel2MinSize + 1;
                                }
                                splitContainer1.SplitterDistance = int_ret;

                                //splitContainer2
                                int.TryParse(xd.WindowInfo.SplitContainer2SplitterDistance, out int_ret);
                                if (int_ret <= splitContainer2.Panel1MinSize)
                                {
                                    int_ret = splitContainer2.Panel1MinSize + 1;
                                }
                                if (int_ret <= splitContainer2.Panel2MinSize)
                                {
                                    int_ret = splitContainer2.Panel2MinSize + 1;
                                }
                                splitContainer2.SplitterDistance = int_ret;

                                //splitContainer3
                                int.TryParse(xd.WindowInfo.SplitContainer3SplitterDistance, out int_ret); if (int_ret <= splitContainer3.Panel1MinSize)
                                {
                                    int_ret = splitContainer3.Panel1MinSize + 1;
                                }
                                if (int_ret <= splitContainer3.Panel2MinSize)
                                {
                                    int_ret = splitContainer3.Panel2MinSize + 1;
                                }
                                splitContainer3.SplitterDistance = int_ret;
                            }
                            catch
                            {
                            }
                            break;
                        // Only these two options are copied. If no OptionInfo record exists,
                        // optionInfo keeps its defaults, and those defaults are what gets saved on
                        // exit.
                        case NtXML.XML_DATA_TYPE.OptionInfo:
                            optionInfo.DataGridVewUseFilter = xd.OptionInfo.DataGridVewUseFilter;
                            optionInfo.DataGridVewEnterRightMove = xd.OptionInfo.DataGridVewEnterRightMove;
                            break;
                    }
                }
                item = null;


                //データベース存在チェック
                CheckDB();

                //起動後にデータベースを選択状態にしておく
                if (lvwDBFile.Items.Count != 0)
                {
                    // Selecting the item raises SelectedIndexChanged, which fills the table list
                    // at startup. This runs after CheckDB, so item 0 is an entry that connected.
                    lvwDBFile.Items[0].Selected = true;
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,ex);
            }
        }

        //終了時処理
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // The flag is set before saving so the rest of the form can tell the window is
                // shutting down.
                this.blnEnd = true;
                //変更されたデータを保存する処理
                SaveXmlData();

                // Ends the process from inside the closing event, so FormClosed and anything after
                // this line never run. That is why saving must come first. SaveXmlData logs its
                // own errors, so a failed save still reaches this exit.
                System.Environment.Exit(0);
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,ex);
            }
        }

        //終了時処理(フォームを閉じた後)
        private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// XMLファイルに保存する
        /// </summary>
        private void SaveXmlData()
        {
            // Writes one FileInfo record per list entry in display order, then one WindowInfo and
            // one OptionInfo record. frmMain_Load reads back these same kinds. The whole list goes
            // to WriteXML in a single call.
            try
            {
                NtXML.XML_DATA xd = null;
                ArrayList ary = new ArrayList();

                //データベース格納情報
                for (int i = 0; i < lvwDBFile.Items.Count; i++)
                {
                    xd = new NtXML.XML_DATA();
                    xd.DataType = NtXML.XML_DATA_TYPE.FileInfo;
                    // SubItems[0] is the alias and SubItems[1] is the path. An item with no path
                    // subitem would throw here and skip the whole save, because the exception is
                    // caught only at the end.
                    xd.FileInfo.strDBAlias = lvwDBFile.Items[i].SubItems[0].Text;
                    xd.FileInfo.strDBFile = lvwDBFile.Items[i].SubItems[1].Text;
                    ary.Add(xd);
                }

                //ウインドウ格納情報
                xd = new NtXML.XML_DATA();
                xd.DataType = NtXML.XML_DATA_TYPE.WindowInfo;
                // Size and Location are taken as they are at close. On the next start, Load
                // ignores a negative position and replaces sizes below 180 by 50 with 800 by 600.
                xd.WindowInfo.MainWindowSizeWidth = this.Size.Width.ToString();
                xd.WindowInfo.MainWindowSizeHeight = this.Size.Height.ToString();
                xd.WindowInfo.MainWindowPosX = this.Location.X.ToString();
                xd.WindowInfo.MainWindowPosY = this.Location.Y.ToString();

                // Only Maximized or Normal is written, so a minimized window is saved as Normal.
                if (this.WindowState == FormWindowState.Maximized)
                {
                    xd.WindowInfo.MainWindowState = FormWindowState.Maximized.ToString();
                }
                else
                {
                    xd.WindowInfo.MainWindowState = FormWindowState.Normal.ToString();
                }
                // Distances are stored as text and range-checked again on load.
                xd.WindowInfo.SplitContainer1SplitterDistance = splitContainer1.SplitterDistance.ToString();
                xd.WindowInfo.SplitContainer2SplitterDistance = splitContainer2.SplitterDistance.ToString();
                xd.WindowInfo.SplitContainer3SplitterDistance = splitContainer3.SplitterDistance.ToString();
                ary.Add(xd);

                xd = new NtXML.XML_DATA();
                xd.DataType = NtXML.XML_DATA_TYPE.OptionInfo;
                xd.OptionInfo.DataGridVewUseFilter = optionInfo.DataGridVewUseFilter;
                xd.OptionInfo.DataGridVewEnterRightMove = optionInfo.DataGridVewEnterRightMove;
                ary.Add(xd);

                ntXml.WriteXML(ary);
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,ex);
            }
        }

        //データベース一覧の選択変更
        private void lvwDBFile_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Also fires when the selection is cleared. DispDBTables then empties the table
                // list and returns.
                DispDBTables((ListView)sender);
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        //テーブル一覧のダブルクリック
        private void lvwTableName_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                // Double-click and Enter (below) both route to the same table view, using the
                // list's current selection.
                DispTableInfo((ListView)sender);
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        //テーブル一覧でEnterキー押下
        private void lvwTableName_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Enter)
                {
                    DispTableInfo((ListView)sender);
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Column 0 takes the full panel width and the path column is set to width 0. The path
        /// stays in the item for lookups but is not shown.
        /// </summary>
        private void splitContainer3_Panel1_Resize(object sender, EventArgs e)
        {
            try
            {
                if (lvwDBFile.Columns.Count != 0)
                {
                    lvwDBFile.Columns[0].Width = ((SplitterPanel)sender).Width;
                    lvwDBFile.Columns[1].Width = 0;
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// A width of -2 auto-sizes a ListView column to its header. For the last column it fills
        /// the remaining width, so both columns are re-fit whenever the panel changes size.
        /// </summary>
        private void splitContainer3_Panel2_Resize(object sender, EventArgs e)
        {
            try
            {
                if (lvwTableName.Columns.Count != 0)
                {
                    lvwTableName.Columns[0].Width = -2;
                    lvwTableName.Columns[1].Width = -2;
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Keeps the text box slightly smaller than the tab control. For example, an 800x600
        /// tabMain gives 790x550. Setting Size here raises Resize again, but the second pass sets
        /// the same size, so it stops.
        /// </summary>
        private void TabMain_NtRichTextBox_Resize(object sender, EventArgs e)
        {
            try
            {
                NtRichTextBox ntri = (NtRichTextBox)sender;
                ntri.Size = new Size(tabMain.Size.Width - 10, tabMain.Size.Height - 50);
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        //右クリック・中クリックでタブを選択
        private void tabMain_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                TabControl tab = (TabControl)sender;
                if (e.Button == MouseButtons.Right || e.Button == MouseButtons.Middle)
                {
                    for (int i = 0; i < tab.TabCount; i++)
                    {
                        if (tab.GetTabRect(i).Contains(e.X, e.Y))
                        {
                            tab.SelectedTab = tab.TabPages[i];
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        //右クリック・中クリックでタブを選択
        private void tabProcInfo_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                TabControl tab = (TabControl)sender;
                if (e.Button == MouseButtons.Right || e.Button == MouseButtons.Middle)
                {
                    for (int i = 0; i < tab.TabCount; i++)
                    {
                        if (tab.GetTabRect(i).Contains(e.X, e.Y))
                        {
                            tab.SelectedTab = tab.TabPages[i];
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Layout is held back while the user drags the border and done once in frmMain_ResizeEnd,
        /// instead of on every size step.
        /// </summary>
        private void frmMain_ResizeBegin(object sender, EventArgs e)
        {
            this.SuspendLayout();
        }

        /// <summary>
        /// ResumeLayout(false) skips the immediate pass, and PerformLayout then runs exactly one.
        /// </summary>
        private void frmMain_ResizeEnd(object sender, EventArgs e)
        {
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 登録済みのデータベースを確認し、接続できないものを一覧から取り除く
        /// </summary>
        private void CheckDB()
        {
            // Collects the indices of entries that fail, then removes them from the highest down.
            // If indices 1 and 3 fail, 3 goes first and then 1. Removing 1 first would shift the
            // old item 3 to index 2, and the second removal would hit the wrong row.
            try
            {
                ArrayList ary = new ArrayList();
                for (int i = 0; i < lvwDBFile.Items.Count; i++)
                {
                    if (!CheckDB(lvwDBFile.Items[i].SubItems[1].Text))
                    {
                        ary.Add(i);
                    }
                }
                for (int i = 0; i < ary.Count; i++)
                {
                    lvwDBFile.Items[(int)ary[ary.Count - i - 1]].Remove();
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// データベースとして接続できるか確認する
        /// </summary>
        /// <param name="strFilePath">ファイルパス</param>
        /// <returns></returns>
        private bool CheckDB(string strFilePath)
        {
            // The result is false unless the connection reports success. Any exception from
            // opening is logged and also counts as false.
            bool blnRet = false;

            try
            {
                // The using block disposes the connection whether or not it connected, so checking
                // a file leaves no connection behind.
                using (NtDataBase.NtDataBase ntdb = new NtDataBase.NtDataBase(strFilePath))
                {
                    if (ntdb.ConnectStatus)
                    {
                        blnRet = true;
                    }
                    else
                    {
                        blnRet = false;
                    }
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
                blnRet = false;
            }

            return blnRet;
        }

        /// <summary>
        /// DBファイルの作成
        /// </summary>
        private void NewDBFile()
        {
            try
            {
                using (SaveFileDialog SFD = new SaveFileDialog())
                {
                    SFD.Title = "データベースファイル";
                    SFD.Filter = "データベースファイル|*.db";
                    SFD.RestoreDirectory = true;

                    // Any existing file at the chosen path is deleted first, so the new database
                    // starts from an empty file.
                    if (SFD.ShowDialog() == DialogResult.OK)
                    {
                        //ファイルの削除
                        NtFile ntfile = new NtFile();
                        int int_ret = ntfile.DeleteFile(SFD.FileName.Trim());
                        // Only two statuses show a message. Any other status that is not NO_ERR
                        // also stops the method below, without a message.
                        switch (int_ret)
                        {
                            case NtFile.ERR_STATUS.USE_PROCESS_ERR:
                                MessageBox.Show("ファイルが他のプログラムで使用されています。\r\nファイルを閉じてから再度実行してください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                break;
                            case NtFile.ERR_STATUS.SYSTEM_ERR:
                                MessageBox.Show("DBファイルの作成に失敗しました。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                break;
                        }
                        if (int_ret != NtFile.ERR_STATUS.NO_ERR)
                        {
                            return;
                        }

                        //新規DBファイル作成
                        NtDataBase.NtDataBase newdb = new NtDataBase.NtDataBase();
                        // Opening the path is how the new file is produced, and the connection is
                        // closed right away. A failure shows an error and adds nothing to the
                        // list.
                        if (newdb.OpenDataBaes(SFD.FileName.Trim()))
                        {
                            newdb.CloseDataBaes();
                        }
                        else
                        {
                            MessageBox.Show("DBファイルの作成に失敗しました。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                        //ファイルパスが同じものは一覧に表示しない
                        bool flg = false;
                        // The match is on the trimmed path text and is case-sensitive, so the same
                        // file typed with different case is listed twice. If the path is already
                        // listed, nothing is added and the selection is not changed.
                        for (int i = 0; i < lvwDBFile.Items.Count; i++)
                        {
                            if (lvwDBFile.Items[i].SubItems[1].Text.Trim() == SFD.FileName.Trim())
                            {
                                flg = true;
                                break;
                            }
                        }

                        if (!flg)
                        {
                            // The alias is the bare file name; for example, a file chosen as
                            // sales.db under any folder shows as "sales.db".
                            ListViewItem item = new ListViewItem(Path.GetFileName(SFD.FileName));
                            item.SubItems.Add(SFD.FileName);
                            lvwDBFile.Items.Add(item);
                            // Selecting the new item raises SelectedIndexChanged, which lists its
                            // tables right away.
                            lvwDBFile.Items[lvwDBFile.Items.Count - 1].Selected = true;
                            item = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,ex);
            }
        }

        /// <summary>
        /// Returns true only when a new entry is added and selected. It returns false when the
        /// dialog is cancelled, when the file does not connect, when the path is already listed,
        /// when the rename is cancelled, or when an exception occurs.
        /// </summary>
        private bool OpenDBFile()
        {
            bool blnRet = true;

            try
            {
                using (OpenFileDialog OFD = new OpenFileDialog())
                {
                    OFD.Title = "データベースファイル";
                    // Every file type is offered because validity is decided by CheckDB, not by
                    // the extension.
                    OFD.Filter = "すべてのファイル|*.*";
                    OFD.RestoreDirectory = true;

                    if (OFD.ShowDialog() == DialogResult.OK)
                    {
                        //DBのチェックを行う
                        if (CheckDB(OFD.FileName) == false)
                        {
                            MessageBox.Show("指定されたファイルは、データベースとして認識できません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }

                        //ファイルパスが同じものは一覧に表示しない
                        bool flg = false;
                        for (int i = 0; i < lvwDBFile.Items.Count; i++)
                        {
                            if (lvwDBFile.Items[i].SubItems[1].Text.Trim() == OFD.FileName.Trim())
                            {
                                flg = true;
                                break;
                            }
                        }

                        if (flg)
                        {
                            MessageBox.Show("同じデータベースが既に登録されています。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }

                        //名前変換フォームを表示
                        using (frmRename fr = new frmRename())
                        {
                            // frmRename gets the list, an index of -1 and the file name as the
                            // starting name. The name it hands back becomes the alias.
                            fr.DBFileListView = lvwDBFile;
                            fr.ListViewIdx = -1;
                            fr.DBName = Path.GetFileName(OFD.FileName);
                            fr.ShowDialog();

                            if (fr.Cancel)
                            {
                                MessageBox.Show("操作はキャンセルされました。", "情報", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                return false;
                            }
                            ListViewItem item = new ListViewItem(fr.DBName);
                            item.SubItems.Add(OFD.FileName);
                            lvwDBFile.Items.Add(item);
                            lvwDBFile.Items[lvwDBFile.Items.Count - 1].Selected = true;
                            item = null;
                            blnRet = true;

                            // Returning inside both using blocks still disposes the rename form
                            // and the file dialog.
                            return blnRet;
                        }
                    }
                    else
                    {
                        blnRet = false;
                    }
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,ex);
                blnRet = false;
            }

            return blnRet;
        }

        /// <summary>
        /// SQLファイルを開く
        /// </summary>
        private bool OpenSQLFile()
        {
            bool blnRet = true;

            try
            {
                //データベースを選択していない場合は
                //SQLファイルを開いても処理が出来ないのでメッセージを表示
                if (lvwDBFile.SelectedItems.Count == 0)
                {
                    MessageBox.Show("データベースが選択されていません。\r\nデータベースを選択してからもう一度行ってください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                using (OpenFileDialog OFD = new OpenFileDialog())
                {
                    OFD.Title = "SQLファイル";
                    OFD.Filter = "SQLファイル(*.sql)|*.sql|すべてのファイル(*.*)|*.*";
                    OFD.RestoreDirectory = true;

                    if (OFD.ShowDialog() == DialogResult.OK)
                    {
                        // The method reports true once a file is chosen, whatever OpenFileQuery
                        // does with it.
                        OpenFileQuery(OFD.FileName);
                    }
                    else
                    {
                        blnRet = false;
                    }
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,ex);
                blnRet = false;
            }

            return blnRet;
        }

        /// <summary>
        /// DB内のテーブル表示する
        /// </summary>
        /// <param name="lvw"></param>
        private void DispDBTables(ListView lvw)
        {
            try
            {
                // The list is cleared first, so it ends up empty on each early return below as
                // well as on a failed connection.
                lvwTableName.Items.Clear();

                if (0 < lvw.SelectedItems.Count)
                {
                    // An entry whose alias text is empty lists no tables.
                    if (string.IsNullOrEmpty(lvw.Items[lvw.SelectedItems[0].Index].Text))
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }

                // Connects by the path in column 1, not by the alias.
                using (NtDataBase.NtDataBase ntdb = new NtDataBase.NtDataBase(lvw.Items[lvw.SelectedItems[0].Index].SubItems[1].Text))
                {
                    if (ntdb.ConnectStatus)
                    {
                        // Each row gives the object name in column 0 and its type in column 1. A
                        // type equal to "view", ignoring case, is shown as VIEW, and every other
                        // type as TABLE.
                        NtDataReader ntDr = ntdb.GetTableNameList();

                        ListViewItem item = null;
                        while (ntDr.Read())
                        {
                            item = new ListViewItem(ntDr.GetCnvString(0));
                            if (ntDr.GetCnvString(1).ToUpper() == "view".ToUpper())
                            {
                                item.SubItems.Add("VIEW");
                            }
                            else
                            {
                                item.SubItems.Add("TABLE");
                            }
                            lvwTableName.Items.Add(item);
                        }
                        // Columns are re-fit after filling so the widths match the new names.
                        lvwTableName.Columns[0].Width = -2;
                        lvwTableName.Columns[1].Width = -2;
                        item = null;
                        ntDr.Dispose();
                    }
                    else
                    {
                        // Shown when the selected file no longer connects; the table list stays
                        // empty.
                        MessageBox.Show("接続できませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,ex);
            }
        }
    }
}
