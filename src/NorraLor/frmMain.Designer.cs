using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenbeLia.NorraLor
{
    partial class frmMain
    {
        /// <summary>クエリ入力のクリア</summary>
        private ToolStripMenuItem mnuQueryNtRichClear;

        /// <summary>
        /// メニュー項目の名前・表示文字・クリックイベントを設定する
        /// </summary>
        private static ToolStripMenuItem InitMenuItem(ToolStripMenuItem item, string strName, string strText, EventHandler click)
        {
            item.Name = strName;
            item.Text = strText;
            if (click != null)
            {
                item.Click += click;
            }
            return item;
        }

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.statusStrip = new StatusStrip();
            this.toolStripProgressBar = new ToolStripProgressBar();
            this.toolStripStatusLabel = new ToolStripStatusLabel();
            this.menuStrip1 = new MenuStrip();
            this.mnuFile = new ToolStripMenuItem();
            this.mnuNewDBFile = new ToolStripMenuItem();
            this.mnuOpenDBFile = new ToolStripMenuItem();
            this.mnuSeparator1 = new ToolStripSeparator();
            this.mnuNewQuery = new ToolStripMenuItem();
            this.mnuOpenSQLFile = new ToolStripMenuItem();
            this.mnuSeparator4 = new ToolStripSeparator();
            this.mnuSave = new ToolStripMenuItem();
            this.mnuNewSave = new ToolStripMenuItem();
            this.mnuSeparator2 = new ToolStripSeparator();
            this.mnuTabMainClose = new ToolStripMenuItem();
            this.mnuTabAllMainClose = new ToolStripMenuItem();
            this.mnuTabResultClose = new ToolStripMenuItem();
            this.mnuTabAllResultClose = new ToolStripMenuItem();
            this.mnuSeparator3 = new ToolStripSeparator();
            this.mnuEnd = new ToolStripMenuItem();
            this.mnuTool = new ToolStripMenuItem();
            this.mnuOption = new ToolStripMenuItem();
            this.mnuHelp = new ToolStripMenuItem();
            this.mnuVersionInfo = new ToolStripMenuItem();
            this.splitContainer1 = new SplitContainer();
            this.splitContainer2 = new SplitContainer();
            this.splitContainer3 = new SplitContainer();
            this.lvwDBFile = new ListView();
            this.DBFileName = new ColumnHeader();
            this.DBFilePath = new ColumnHeader();
            this.lvwTableName = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.columnHeader3 = new ColumnHeader();
            this.tabMain = new NtTabControl();
            this.tabProcInfo = new NtTabControl();
            this.lvwDBFileMenuStrip = new ContextMenuStrip(this.components);
            this.mnulvwDBFileRenameDB = new ToolStripMenuItem();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.mnulvwDBFileDispseDB = new ToolStripMenuItem();
            this.lvwTableNameMenuStrip = new ContextMenuStrip(this.components);
            this.mnulvwTableNameDispReFresh = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.mnulvwTableNameAddTable = new ToolStripMenuItem();
            this.mnulvwTableNameDelTable = new ToolStripMenuItem();
            this.tabMainMenuStrip = new ContextMenuStrip(this.components);
            this.mnuTabMainSave = new ToolStripMenuItem();
            this.mnuTabMainSeparator1 = new ToolStripSeparator();
            this.mnuTabMainSQLIndent = new ToolStripMenuItem();
            this.mnuTabMainSeparator2 = new ToolStripSeparator();
            this.mnuTabMainTabClose = new ToolStripMenuItem();
            this.mnuTabMainOtherTabClose = new ToolStripMenuItem();
            this.tabProcInfoMenuStrip = new ContextMenuStrip(this.components);
            this.mnuTabProcInfoClose = new ToolStripMenuItem();
            this.toolStripSeparator5 = new ToolStripSeparator();
            this.mnuTabProcInfoOtherTabClose = new ToolStripMenuItem();
            this.tabTableInfoMenuStrip = new ContextMenuStrip(this.components);
            this.mnuTabTableInfoDispReFresh = new ToolStripMenuItem();
            this.QueryNtRichMenuStrip = new ContextMenuStrip(this.components);
            this.mnuQueryNtRichUndo = new ToolStripMenuItem();
            this.mnuQueryNtRichRedo = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.mnuQueryNtRichCut = new ToolStripMenuItem();
            this.mnuQueryNtRichCopy = new ToolStripMenuItem();
            this.mnuQueryNtRichPaste = new ToolStripMenuItem();
            this.mnuQueryNtRichClear = new ToolStripMenuItem();
            this.NoInputNtRichMenuStrip = new ContextMenuStrip(this.components);
            this.mnuNoInputNtRichCopy = new ToolStripMenuItem();
            this.SuspendLayout();

            //
            // menuStrip1
            //
            InitMenuItem(this.mnuNewDBFile, "mnuNewDBFile", "データベースファイルの新規作成(&N)...", this.mnuNewDBFile_Click);
            InitMenuItem(this.mnuOpenDBFile, "mnuOpenDBFile", "データベースファイルを開く(&O)...", this.mnuOpenDBFile_Click);
            this.mnuSeparator1.Name = "mnuSeparator1";
            InitMenuItem(this.mnuNewQuery, "mnuNewQuery", "新しいクエリ(&Q)", this.mnuNewQuery_Click);
            InitMenuItem(this.mnuOpenSQLFile, "mnuOpenSQLFile", "SQLファイルを開く(&L)...", this.mnuOpenSQLFile_Click);
            this.mnuSeparator4.Name = "mnuSeparator4";
            InitMenuItem(this.mnuSave, "mnuSave", "保存(&S)", this.mnuSave_Click);
            InitMenuItem(this.mnuNewSave, "mnuNewSave", "名前を付けて保存(&A)...", this.mnuNewSave_Click);
            this.mnuSeparator2.Name = "mnuSeparator2";
            InitMenuItem(this.mnuTabMainClose, "mnuTabMainClose", "クエリタブを閉じる(&C)", this.mnuTabMainClose_Click);
            InitMenuItem(this.mnuTabAllMainClose, "mnuTabAllMainClose", "クエリタブをすべて閉じる", this.mnuTabAllMainClose_Click);
            InitMenuItem(this.mnuTabResultClose, "mnuTabResultClose", "結果タブを閉じる(&R)", this.mnuTabResultClose_Click);
            InitMenuItem(this.mnuTabAllResultClose, "mnuTabAllResultClose", "結果タブをすべて閉じる", this.mnuTabAllResultClose_Click);
            this.mnuSeparator3.Name = "mnuSeparator3";
            InitMenuItem(this.mnuEnd, "mnuEnd", "終了(&X)", this.mnuEnd_Click);
            InitMenuItem(this.mnuFile, "mnuFile", "ファイル(&F)", null);
            this.mnuFile.DropDownItems.AddRange(new ToolStripItem[] {
                this.mnuNewDBFile, this.mnuOpenDBFile, this.mnuSeparator1,
                this.mnuNewQuery, this.mnuOpenSQLFile, this.mnuSeparator4,
                this.mnuSave, this.mnuNewSave, this.mnuSeparator2,
                this.mnuTabMainClose, this.mnuTabAllMainClose, this.mnuTabResultClose, this.mnuTabAllResultClose,
                this.mnuSeparator3, this.mnuEnd });
            this.mnuFile.DropDownOpening += new EventHandler(this.mnuFile_DropDownOpening);
            InitMenuItem(this.mnuOption, "mnuOption", "オプション(&O)...", this.mnuOption_Click);
            InitMenuItem(this.mnuTool, "mnuTool", "ツール(&T)", null);
            this.mnuTool.DropDownItems.Add(this.mnuOption);
            InitMenuItem(this.mnuVersionInfo, "mnuVersionInfo", "バージョン情報(&A)...", this.mnuVersionInfo_Click);
            InitMenuItem(this.mnuHelp, "mnuHelp", "ヘルプ(&H)", null);
            this.mnuHelp.DropDownItems.Add(this.mnuVersionInfo);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Items.AddRange(new ToolStripItem[] { this.mnuFile, this.mnuTool, this.mnuHelp });

            //
            // statusStrip
            //
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Visible = false;
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Items.AddRange(new ToolStripItem[] { this.toolStripProgressBar, this.toolStripStatusLabel });

            //
            // lvwDBFileMenuStrip
            //
            InitMenuItem(this.mnulvwDBFileRenameDB, "mnulvwDBFileRenameDB", "名前の変更(&R)...", this.mnulvwDBFileRenameDB_Click);
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            InitMenuItem(this.mnulvwDBFileDispseDB, "mnulvwDBFileDispseDB", "登録解除(&D)", this.mnulvwDBFileDispseDB_Click);
            this.lvwDBFileMenuStrip.Name = "lvwDBFileMenuStrip";
            this.lvwDBFileMenuStrip.Items.AddRange(new ToolStripItem[] { this.mnulvwDBFileRenameDB, this.toolStripSeparator3, this.mnulvwDBFileDispseDB });

            //
            // lvwTableNameMenuStrip
            //
            InitMenuItem(this.mnulvwTableNameDispReFresh, "mnulvwTableNameDispReFresh", "再表示(&R)", this.mnulvwTableNameDispReFresh_Click);
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            InitMenuItem(this.mnulvwTableNameAddTable, "mnulvwTableNameAddTable", "新規テーブル追加(&A)", this.mnulvwTableNameAddTable_Click);
            InitMenuItem(this.mnulvwTableNameDelTable, "mnulvwTableNameDelTable", "テーブルを削除(&D)", this.mnulvwTableNameDelTable_Click);
            this.lvwTableNameMenuStrip.Name = "lvwTableNameMenuStrip";
            this.lvwTableNameMenuStrip.Items.AddRange(new ToolStripItem[] { this.mnulvwTableNameDispReFresh, this.toolStripSeparator2, this.mnulvwTableNameAddTable, this.mnulvwTableNameDelTable });

            //
            // tabMainMenuStrip
            //
            InitMenuItem(this.mnuTabMainSave, "mnuTabMainSave", "保存(&S)", this.mnuTabMainSave_Click);
            this.mnuTabMainSeparator1.Name = "mnuTabMainSeparator1";
            InitMenuItem(this.mnuTabMainSQLIndent, "mnuTabMainSQLIndent", "SQL整形(&I)", this.mnuTabMainSQLIndent_Click);
            this.mnuTabMainSeparator2.Name = "mnuTabMainSeparator2";
            InitMenuItem(this.mnuTabMainTabClose, "mnuTabMainTabClose", "閉じる(&C)", this.mnuTabMainTabClose_Click);
            InitMenuItem(this.mnuTabMainOtherTabClose, "mnuTabMainOtherTabClose", "ほかのタブを閉じる(&O)", this.mnuTabMainOtherTabClose_Click);
            this.tabMainMenuStrip.Name = "tabMainMenuStrip";
            this.tabMainMenuStrip.Items.AddRange(new ToolStripItem[] { this.mnuTabMainSave, this.mnuTabMainSeparator1, this.mnuTabMainSQLIndent, this.mnuTabMainSeparator2, this.mnuTabMainTabClose, this.mnuTabMainOtherTabClose });
            this.tabMainMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.tabMainMenuStrip_Opening);

            //
            // tabProcInfoMenuStrip
            //
            InitMenuItem(this.mnuTabProcInfoClose, "mnuTabProcInfoClose", "閉じる(&C)", this.mnuTabProcInfoClose_Click);
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            InitMenuItem(this.mnuTabProcInfoOtherTabClose, "mnuTabProcInfoOtherTabClose", "ほかのタブを閉じる(&O)", this.mnuTabProcInfoOtherTabClose_Click);
            this.tabProcInfoMenuStrip.Name = "tabProcInfoMenuStrip";
            this.tabProcInfoMenuStrip.Items.AddRange(new ToolStripItem[] { this.mnuTabProcInfoClose, this.toolStripSeparator5, this.mnuTabProcInfoOtherTabClose });

            //
            // tabTableInfoMenuStrip
            //
            InitMenuItem(this.mnuTabTableInfoDispReFresh, "mnuTabTableInfoDispReFresh", "再表示(&R)", this.mnuTabTableInfoDispReFresh_Click);
            this.tabTableInfoMenuStrip.Name = "tabTableInfoMenuStrip";
            this.tabTableInfoMenuStrip.Items.Add(this.mnuTabTableInfoDispReFresh);

            //
            // QueryNtRichMenuStrip
            //
            InitMenuItem(this.mnuQueryNtRichUndo, "mnuQueryNtRichUndo", "元に戻す(&U)", this.mnuQueryNtRichUndo_Click);
            InitMenuItem(this.mnuQueryNtRichRedo, "mnuQueryNtRichRedo", "やり直し(&R)", this.mnuQueryNtRichRedo_Click);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            InitMenuItem(this.mnuQueryNtRichCut, "mnuQueryNtRichCut", "切り取り(&T)", this.mnuQueryNtRichCut_Click);
            InitMenuItem(this.mnuQueryNtRichCopy, "mnuQueryNtRichCopy", "コピー(&C)", this.mnuQueryNtRichCopy_Click);
            InitMenuItem(this.mnuQueryNtRichPaste, "mnuQueryNtRichPaste", "貼り付け(&P)", this.mnuQueryNtRichPaste_Click);
            InitMenuItem(this.mnuQueryNtRichClear, "mnuQueryNtRichClear", "クリア(&L)", this.mnuQueryNtRichClear_Click);
            this.QueryNtRichMenuStrip.Name = "QueryNtRichMenuStrip";
            this.QueryNtRichMenuStrip.Items.AddRange(new ToolStripItem[] { this.mnuQueryNtRichUndo, this.mnuQueryNtRichRedo, this.toolStripSeparator1, this.mnuQueryNtRichCut, this.mnuQueryNtRichCopy, this.mnuQueryNtRichPaste, this.mnuQueryNtRichClear });
            this.QueryNtRichMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.QueryNtRichMenuStrip_Opening);

            //
            // NoInputNtRichMenuStrip
            //
            InitMenuItem(this.mnuNoInputNtRichCopy, "mnuNoInputNtRichCopy", "コピー(&C)", this.mnuNoInputNtRichCopy_Click);
            this.NoInputNtRichMenuStrip.Name = "NoInputNtRichMenuStrip";
            this.NoInputNtRichMenuStrip.Items.Add(this.mnuNoInputNtRichCopy);

            //
            // lvwDBFile
            //
            this.DBFileName.Text = "データベース";
            this.DBFileName.Width = 180;
            this.DBFilePath.Text = "パス";
            this.DBFilePath.Width = 0;
            this.lvwDBFile.Name = "lvwDBFile";
            this.lvwDBFile.Columns.AddRange(new ColumnHeader[] { this.DBFileName, this.DBFilePath });
            this.lvwDBFile.ContextMenuStrip = this.lvwDBFileMenuStrip;
            this.lvwDBFile.Dock = DockStyle.Fill;
            this.lvwDBFile.FullRowSelect = true;
            this.lvwDBFile.HideSelection = false;
            this.lvwDBFile.MultiSelect = false;
            this.lvwDBFile.View = View.Details;
            this.lvwDBFile.SelectedIndexChanged += new EventHandler(this.lvwDBFile_SelectedIndexChanged);

            //
            // lvwTableName
            //
            this.columnHeader1.Text = "名前";
            this.columnHeader2.Text = "種類";
            this.lvwTableName.Name = "lvwTableName";
            this.lvwTableName.Columns.AddRange(new ColumnHeader[] { this.columnHeader1, this.columnHeader2 });
            this.lvwTableName.ContextMenuStrip = this.lvwTableNameMenuStrip;
            this.lvwTableName.Dock = DockStyle.Fill;
            this.lvwTableName.FullRowSelect = true;
            this.lvwTableName.HideSelection = false;
            this.lvwTableName.MultiSelect = false;
            this.lvwTableName.View = View.Details;
            this.lvwTableName.DoubleClick += new EventHandler(this.lvwTableName_DoubleClick);
            this.lvwTableName.KeyDown += new KeyEventHandler(this.lvwTableName_KeyDown);

            //
            // tabMain / tabProcInfo
            //
            this.tabMain.Name = "tabMain";
            this.tabMain.ContextMenuStrip = this.tabMainMenuStrip;
            this.tabMain.Dock = DockStyle.Fill;
            this.tabMain.MouseDown += new MouseEventHandler(this.tabMain_MouseDown);
            this.tabProcInfo.Name = "tabProcInfo";
            this.tabProcInfo.ContextMenuStrip = this.tabProcInfoMenuStrip;
            this.tabProcInfo.Dock = DockStyle.Fill;
            this.tabProcInfo.MouseDown += new MouseEventHandler(this.tabProcInfo_MouseDown);

            //
            // splitContainer3 (データベース一覧 | テーブル一覧)
            //
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Dock = DockStyle.Fill;
            this.splitContainer3.FixedPanel = FixedPanel.Panel1;
            this.splitContainer3.Orientation = Orientation.Horizontal;
            this.splitContainer3.Panel1.Controls.Add(this.lvwDBFile);
            this.splitContainer3.Panel2.Controls.Add(this.lvwTableName);

            //
            // splitContainer2 (メインタブ | 処理結果タブ)
            //
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Dock = DockStyle.Fill;
            this.splitContainer2.FixedPanel = FixedPanel.Panel1;
            this.splitContainer2.Orientation = Orientation.Horizontal;
            this.splitContainer2.Panel1.Controls.Add(this.tabMain);
            this.splitContainer2.Panel2.Controls.Add(this.tabProcInfo);

            //
            // splitContainer1 (左 | 右)
            //
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.FixedPanel = FixedPanel.Panel1;
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer3);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);

            //
            // frmMain
            //
            this.Name = "frmMain";
            this.Text = "NorraLor ";
            this.ClientSize = new Size(800, 600);
            this.StartPosition = FormStartPosition.WindowsDefaultLocation;
            this.MainMenuStrip = this.menuStrip1;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuStrip1);
            // 分割位置は各コンテナの大きさを決めてから設定する
            this.splitContainer1.Size = new Size(800, 554);
            this.splitContainer1.SplitterDistance = 200;
            this.splitContainer2.Size = new Size(596, 554);
            this.splitContainer2.SplitterDistance = 350;
            this.splitContainer3.Size = new Size(200, 554);
            this.splitContainer3.SplitterDistance = 200;
            this.splitContainer3.Panel1.Resize += new EventHandler(this.splitContainer3_Panel1_Resize);
            this.splitContainer3.Panel2.Resize += new EventHandler(this.splitContainer3_Panel2_Resize);
            this.Load += new EventHandler(this.frmMain_Load);
            this.FormClosing += new FormClosingEventHandler(this.frmMain_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.frmMain_FormClosed);
            this.ResizeBegin += new EventHandler(this.frmMain_ResizeBegin);
            this.ResizeEnd += new EventHandler(this.frmMain_ResizeEnd);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
