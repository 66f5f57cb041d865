/*
 * Runs the main window's query features through the test host. It covers new query tabs, running
 * statements with their result and message tabs, the error path, opening, saving and dropping SQL
 * files, the formatting menu, the editing context menus, and the menus that close tabs. The
 * helpers at the top find the query box and result tabs of the selected pages and press a tab's
 * execute button. They also open a context menu on a given control, so that the menu's items act
 * on that control.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FenbeLia.NorraLor;
using Xunit;

namespace NorraLor.Tests
{
    /// <summary>Query tabs, SQL files, formatting, editing menus and closing tabs.</summary>
    public class QueryTabTests
    {
        internal static NtRichTextBox QueryBox(MainHost host)
        {
            // The query box is the first rich text box on the selected main tab. This throws if
            // the tab has none.
            return (NtRichTextBox)host.TabMain.SelectedTab.Controls.Cast<Control>().First(c => c is NtRichTextBox);
        }

        internal static System.Collections.Generic.List<string> Execute(MainHost host, params Action<Form>[] answers)
        {
            // The first button on the tab is taken as its execute button and passed to Exec_Click
            // as the sender.
            Button exec = host.TabMain.SelectedTab.Controls.OfType<Button>().First();
            // The returned list holds the text of each dialog shown during the run, first dialog
            // first. The answers deal with those dialogs in turn.
            return Ui.WithDialogs(() => host.Call("Exec_Click", exec, EventArgs.Empty), answers);
        }

        /// <summary>A context menu opened on a control by a right click (Mono sets its SourceControl then).</summary>
        internal static void OpenOn(ContextMenuStrip menu, Control control)
        {
            // Both members are non-public, so they are reached by reflection. The source is set
            // before Opening is raised, and the editing test shows the items acting on the control
            // set here.
            typeof(ContextMenuStrip).GetMethod("SetSourceControl", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(menu, new object[] { control });
            menu.GetType().GetMethod("OnOpening", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(menu, new object[] { new System.ComponentModel.CancelEventArgs() });
        }

        internal static NtTabControl Result(MainHost host)
        {
            // The selected result tab holds, as its first control, the inner tab control of result
            // grids and messages.
            return (NtTabControl)host.TabProcInfo.SelectedTab.Controls[0];
        }

        [Fact]
        public void RunningSqlShowsEachResultSetAndTheCountAndWritesInOneTransaction()
        {
            using (MainHost host = new MainHost())
            {
                string db = Db.Create(host.Dir, "a.db", Db.Sample);
                host.Register(db, "a");
                host.Click("mnuNewQuery_Click");
                // A new query tab is named after the database alias, with a running number that
                // starts at 0.
                Assert.Equal("a:クエリ[0]", host.TabMain.SelectedTab.Text);
                NtRichTextBox box = QueryBox(host);
                box.Text = "SELECT name FROM item ORDER BY id;\r\nUPDATE item SET qty = qty + 1;\r\nSELECT SUM(qty) AS total FROM item;\r\nDELETE FROM log";
                Execute(host);

                // A result tab takes its query tab's name plus its own running number.
                Assert.Equal("a:クエリ[0]:結果(0)", host.TabProcInfo.SelectedTab.Text);
                NtTabControl result = Result(host);
                // Each SELECT gets one result page, numbered from 0, followed by the message page.
                // UPDATE and DELETE add no grid.
                Assert.Equal(new[] { "結果[0]", "結果[1]", "メッセージ" }, result.TabPages.Cast<TabPage>().Select(p => p.Text));
                NtDataGridView first = (NtDataGridView)result.TabPages[0].Controls[0];
                Assert.Equal(new object[] { "apple", "banana", "apple" }, Enumerable.Range(0, first.RowCount).Select(i => first[0, i].Value));
                NtDataGridView second = (NtDataGridView)result.TabPages[1].Controls[0];
                // The sample's qty sums to 11, so after +1 on each of the 3 rows the later SELECT
                // sees 14. The statements run in order within one run.
                Assert.Equal(14L, second[0, 0].Value);
                string message = ((NtRichTextBox)result.TabPages[2].Controls[0]).Text;
                Assert.Contains("実行時間：", message);
                Assert.Contains("処理件数:3件が処理されました。", message);
                // Read from the file after the run, which shows the writes were committed.
                Assert.Equal(14L, Db.Scalar(db, "SELECT SUM(qty) FROM item"));

                // Only the selected text runs.
                box.Text = "UPDATE item SET qty = 0;\r\nUPDATE item SET qty = 1 WHERE id = 1";
                // Only the selected statement runs. Row id 1 goes from 4 to 1, so the sum falls
                // from 14 to 11 instead of to 0.
                box.Select(box.Text.IndexOf("UPDATE item SET qty = 1"), "UPDATE item SET qty = 1 WHERE id = 1".Length);
                Execute(host);
                // Each run opens a new result tab, so the number moves on to 1.
                Assert.Equal("a:クエリ[0]:結果(1)", host.TabProcInfo.SelectedTab.Text);
                Assert.Equal(11L, Db.Scalar(db, "SELECT SUM(qty) FROM item"));
            }
        }

        [Fact]
        public void AnErrorRollsBackShowsItsTextAndTheErrorDialog()
        {
            using (MainHost host = new MainHost())
            {
                string db = Db.Create(host.Dir, "a.db", Db.Sample);
                host.Register(db, "a");
                host.Click("mnuNewQuery_Click");
                QueryBox(host).Text = "UPDATE item SET qty = 0;\r\nSELECT * FROM nosuch";
                // Ui.Ok answers the error dialog, whose text is the first one returned.
                Assert.Equal("実行に失敗しました。\r\nメッセージタグのエラーを参照してください。", Execute(host, Ui.Ok)[0]);
                // The first UPDATE had set every qty to 0 before the failure, yet the sum is still
                // the sample's 11, so the whole run was rolled back.
                Assert.Equal(11L, Db.Scalar(db, "SELECT SUM(qty) FROM item"));
                NtTabControl result = Result(host);
                // After an error, the message page is brought to the front.
                Assert.Equal("メッセージ", result.SelectedTab.Text);
                Assert.Contains("no such table: nosuch", ((NtRichTextBox)result.SelectedTab.Controls[0]).Text);

                // An error in the first statement.
                QueryBox(host).Text = "SELEC 1";
                Execute(host, Ui.Ok);
                // With the error in the first statement, no result grid comes before the message
                // page, so it sits at index 0.
                Assert.Contains("syntax error", ((NtRichTextBox)Result(host).TabPages[0].Controls[0]).Text);
            }
        }
    
        [Fact]
        public void SqlFilesOpenSaveSaveAsAndDropIntoTabsNamedAfterThem()
        {
            using (MainHost host = new MainHost())
            {
                host.Register(Db.Create(host.Dir, "a.db", Db.Sample), "a");
                string file = host.PathOf("q1.sql");
                File.WriteAllText(file, "-- 一覧\nSELECT * FROM item");
                // Ui.File answers the open dialog with the path. The new tab is named from the
                // alias and the file name.
                Ui.WithDialogs(() => host.Click("mnuOpenSQLFile_Click"), Ui.File(file));
                Assert.Equal("a:q1.sql", host.TabMain.SelectedTab.Text);
                NtRichTextBox box = QueryBox(host);
                Assert.Equal("-- 一覧\nSELECT * FROM item", box.Text);

                box.Text = "-- 保存\nSELECT 1";
                // Saving a tab that came from a file writes straight back to that file without
                // asking.
                host.Click("mnuSave_Click");
                Assert.Equal("-- 保存\nSELECT 1", File.ReadAllText(file));

                string other = host.PathOf("q2.sql");
                // Save As writes the current text to the new file and renames the tab after it.
                Ui.WithDialogs(() => host.Click("mnuNewSave_Click"), Ui.File(other));
                Assert.Equal("a:q2.sql", host.TabMain.SelectedTab.Text);
                Assert.Equal("-- 保存\nSELECT 1", File.ReadAllText(other));

                // The tab's own menu names the file and saves it.
                box.Text = "SELECT 'tab'";
                OpenOn(host.Get<ContextMenuStrip>("tabMainMenuStrip"), host.TabMain);
                // Opening the tab menu puts the current file's name into the save item's text.
                Assert.Equal("q2.sql の保存(&S)", host.Get<ToolStripMenuItem>("mnuTabMainSave").Text);
                host.Get<ToolStripMenuItem>("mnuTabMainSave").PerformClick();
                Assert.Equal("SELECT 'tab'", File.ReadAllText(other));

                // A new query saved for the first time asks for the file.
                host.Click("mnuNewQuery_Click");
                QueryBox(host).Text = "SELECT 2";
                string third = host.PathOf("q3.sql");
                Ui.WithDialogs(() => host.Click("mnuSave_Click"), Ui.File(third));
                Assert.Equal("a:q3.sql", host.TabMain.SelectedTab.Text);
                Assert.Equal("SELECT 2", File.ReadAllText(third));

                // Dropping a file on a query box opens it; an open file's tab is selected again.
                host.Call("File_DragDrop", QueryBox(host), new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { other }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                Assert.Equal(2, host.TabMain.TabCount);
                Assert.Equal(0, host.TabMain.SelectedIndex);
                string fourth = host.PathOf("q4.sql");
                File.WriteAllText(fourth, "SELECT 4");
                host.Call("File_DragDrop", QueryBox(host), new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { fourth }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                // A file that is not yet open gets a new tab holding its text.
                Assert.Equal("a:q4.sql", host.TabMain.SelectedTab.Text);
                Assert.Equal("SELECT 4", QueryBox(host).Text);
            }
        }

        [Fact]
        public void FormattingReplacesTheQueryWithItsIndentedForm()
        {
            using (MainHost host = new MainHost())
            {
                host.Register(Db.Create(host.Dir, "a.db", Db.Sample), "a");
                host.Click("mnuNewQuery_Click");
                string sql = "select id,name from item where qty=3 and name='apple' order by id";
                QueryBox(host).Text = sql;
                host.Click("mnuTabMainSQLIndent_Click");
                // The menu gives the same text as NtSql.SQLIndent, keeping the keywords lowercase
                // as they were typed.
                Assert.Equal(new FenbeLia.RenbeNex.NtSql().SQLIndent(sql), QueryBox(host).Text);
                Assert.StartsWith("select\n", QueryBox(host).Text.Replace("\r\n", "\n"));
            }
        }
    
        [Fact]
        public void EditingMenusActOnTheBoxTheyWereOpenedOn()
        {
            using (MainHost host = new MainHost())
            {
                host.Register(Db.Create(host.Dir, "a.db", Db.Sample), "a");
                host.Click("mnuNewQuery_Click");
                NtRichTextBox box = QueryBox(host);
                host.Click("mnuNewQuery_Click");
                NtRichTextBox other = QueryBox(host);
                other.Text = "other";
                ContextMenuStrip menu = host.Get<ContextMenuStrip>("QueryNtRichMenuStrip");
                // Each click opens the menu on the first box, so its items act there even though
                // the second box's tab is the selected one.
                Action<string> click = name => { OpenOn(menu, box); host.Get<ToolStripMenuItem>(name).PerformClick(); Application.DoEvents(); };

                box.Text = "SELECT 1";
                box.SelectAll();
                click("mnuQueryNtRichCopy");
                Assert.Equal("SELECT 1", Clipboard.GetText());
                box.Select(0, 7);
                click("mnuQueryNtRichCut");
                // Cut removes the 7 selected characters, SELECT and its space, which leaves "1".
                Assert.Equal("1", box.Text);
                Assert.Equal("SELECT ", Clipboard.GetText());
                box.Select(1, 0);
                Clipboard.SetText(" + '日本語'");
                click("mnuQueryNtRichPaste");
                Assert.Equal("1 + '日本語'", box.Text);
                // Undo takes back the whole paste as one step, and Redo restores it.
                click("mnuQueryNtRichUndo");
                Assert.Equal("1", box.Text);
                click("mnuQueryNtRichRedo");
                Assert.Equal("1 + '日本語'", box.Text);
                click("mnuQueryNtRichClear");
                Assert.Equal("", box.Text);
                // No action touched the box of the other tab.
                Assert.Equal("other", other.Text);

                // A read-only box offers copy.
                NtTabControl tab = host.OpenTable("item");
                // Page 4 of the table tab holds the read-only schema text, whose first 17
                // characters are CREATE TABLE item.
                NtRichTextBox schema = TableTabTests.Page<NtRichTextBox>(tab, 4);
                schema.Select(0, 17);
                ContextMenuStrip readOnly = host.Get<ContextMenuStrip>("NoInputNtRichMenuStrip");
                OpenOn(readOnly, schema);
                host.Get<ToolStripMenuItem>("mnuNoInputNtRichCopy").PerformClick();
                Assert.Equal("CREATE TABLE item", Clipboard.GetText());
            }
        }

        [Fact]
        public void TabsCloseOneOthersOrAllFromTheMenusAndAClickSelectsATab()
        {
            using (MainHost host = new MainHost())
            {
                host.Register(Db.Create(host.Dir, "a.db", Db.Sample), "a");
                for (int i = 0; i < 3; i++)
                {
                    host.Click("mnuNewQuery_Click");
                    QueryBox(host).Text = "SELECT " + i;
                    // Each run opens one result tab, so the query tabs and result tabs pair up by
                    // number.
                    Execute(host);
                }
                Func<TabControl, string> names = t => string.Join(",", t.TabPages.Cast<TabPage>().Select(p => p.Text.Replace("a:クエリ", "q")));
                Assert.Equal("q[0],q[1],q[2]", names(host.TabMain));
                Assert.Equal("q[0]:結果(0),q[1]:結果(0),q[2]:結果(0)", names(host.TabProcInfo));

                // A right or middle click on a tab selects it.
                System.Drawing.Rectangle rect = host.TabMain.GetTabRect(0);
                // The handlers are called directly, with a point 3 pixels inside the tab's
                // rectangle.
                host.Call("tabMain_MouseDown", host.TabMain, new MouseEventArgs(MouseButtons.Right, 1, rect.X + 3, rect.Y + 3, 0));
                Assert.Equal(0, host.TabMain.SelectedIndex);
                rect = host.TabProcInfo.GetTabRect(1);
                host.Call("tabProcInfo_MouseDown", host.TabProcInfo, new MouseEventArgs(MouseButtons.Middle, 1, rect.X + 3, rect.Y + 3, 0));
                Assert.Equal(1, host.TabProcInfo.SelectedIndex);

                // Close acts on the selected tab, which is the first one, selected just above.
                host.Click("mnuTabMainClose_Click");
                Assert.Equal("q[1],q[2]", names(host.TabMain));
                host.TabMain.SelectedIndex = 1;
                // Closing the other tabs keeps the selected one, q[2] at index 1.
                host.Click("mnuTabMainOtherTabClose_Click");
                Assert.Equal("q[2]", names(host.TabMain));
                host.Click("mnuTabMainTabClose_Click");
                // Closing query tabs leaves their result tabs open, as the next check shows.
                Assert.Equal("", names(host.TabMain));

                // Result tab 1 is still selected from the middle click, so q[1]'s result is the
                // one closed.
                host.Click("mnuTabResultClose_Click");
                Assert.Equal("q[0]:結果(0),q[2]:結果(0)", names(host.TabProcInfo));
                host.Click("mnuTabProcInfoOtherTabClose_Click");
                Assert.Single(host.TabProcInfo.TabPages);
                host.Click("mnuTabProcInfoClose_Click");
                Assert.Empty(host.TabProcInfo.TabPages);

                host.Click("mnuNewQuery_Click");
                host.Click("mnuNewQuery_Click");
                // Each run works on the selected query tab and adds a result tab. The close-all
                // items then empty both strips.
                Execute(host);
                Execute(host);
                host.Click("mnuTabAllMainClose_Click");
                host.Click("mnuTabAllResultClose_Click");
                Assert.Empty(host.TabMain.TabPages);
                Assert.Empty(host.TabProcInfo.TabPages);

                // With no tab, the File menu disables closing and hides saving.
                host.Click("mnuFile_DropDownOpening");
                Assert.False(host.Get<ToolStripMenuItem>("mnuTabMainClose").Enabled);
                Assert.False(host.Get<ToolStripMenuItem>("mnuTabResultClose").Enabled);
                Assert.False(host.Get<ToolStripMenuItem>("mnuSave").Visible);
            }
        }
    }
}
