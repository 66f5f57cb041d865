/*
 * xUnit tests that drive the main window through MainHost: they invoke its menu handlers by name,
 * answer the dialogs those handlers open through Ui.WithDialogs, and then check the database list,
 * the table list and the tabs. Each test creates its SQLite files with Db inside the host's
 * directory, within a using block that disposes the host. The answers to WithDialogs are given in
 * the order the dialogs are expected to open.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FenbeLia.NorraLor;
using Xunit;

namespace NorraLor.Tests
{
    /// <summary>The database list and its table list.</summary>
    public class DatabaseListTests
    {
        [Fact]
        public void NewDatabaseFileReplacesAnOldFileAndIsListedAndSelected()
        {
            using (MainHost host = new MainHost())
            {
                // The file at the chosen path already holds a table, so an empty sqlite_master
                // afterwards shows that the old file was replaced, not reused.
                string path = Db.Create(host.Dir, "fresh.db", "CREATE TABLE old(a);");
                // Mono's save dialog asks before it overwrites, then the program deletes the file.
                Ui.WithDialogs(() => host.Click("mnuNewDBFile_Click"), Ui.File(path), Ui.Yes);

                Assert.True(File.Exists(path));
                Assert.Equal(0L, Db.Scalar(path, "SELECT COUNT(*) FROM sqlite_master"));
                ListViewItem item = host.DBList.Items.Cast<ListViewItem>().Single();
                Assert.Equal("fresh.db", item.Text);
                Assert.True(host.DBList.Columns[0].Width > 0);
                Assert.Equal(path, item.SubItems[1].Text);
                Assert.True(item.Selected);
                Assert.Empty(host.TableList.Items);
            }
        }

        [Fact]
        public void RegisteringAsksTheAliasAndRefusesWhatIsNoDatabaseOrAlreadyThereOrCancelled()
        {
            using (MainHost host = new MainHost())
            {
                string db = Db.Create(host.Dir, "a.db", Db.Sample);
                string text = host.PathOf("notes.txt");
                File.WriteAllText(text, "these are notes, not a database file; long enough to fill a header of one hundred bytes..........");

                // The alias is passed with spaces at both ends, and the list shows it trimmed.
                host.Register(db, "  my alias  ");
                Assert.Equal("my alias", host.DBList.Items[0].Text);
                Assert.True(host.DBList.Items[0].Selected);
                // Four items: the tables item and log, the view v_item, and sqlite_sequence, which
                // SQLite adds for the AUTOINCREMENT column; the index and trigger are not listed.
                Assert.Equal(4, host.TableList.Items.Count);

                Assert.Equal(new[] { "指定されたファイルは、データベースとして認識できません。" },
                    Ui.WithDialogs(() => host.Click("mnuOpenDBFile_Click"), Ui.File(text), Ui.Ok).Skip(1));
                Assert.Equal(new[] { "同じデータベースが既に登録されています。" },
                    Ui.WithDialogs(() => host.Click("mnuOpenDBFile_Click"), Ui.File(db), Ui.Ok).Skip(1));

                string other = Db.Create(host.Dir, "b.db", "CREATE TABLE t(a);");
                Assert.Equal("操作はキャンセルされました。",
                    Ui.WithDialogs(() => host.Click("mnuOpenDBFile_Click"), Ui.File(other), Ui.Cancel, Ui.Ok).Last());
                Assert.Single(host.DBList.Items);
            }
        }

        [Fact]
        public void RenameRefusesAnEmptyOrDuplicateAliasAndRenamesOnOk()
        {
            using (MainHost host = new MainHost())
            {
                host.Register(Db.Create(host.Dir, "a.db", "CREATE TABLE t(a);"), "first");
                host.Register(Db.Create(host.Dir, "b.db", "CREATE TABLE t(a);"), "second");

                System.Collections.Generic.List<string> seen = Ui.WithDialogs(() => host.Click("mnulvwDBFileRenameDB_Click"),
                    Ui.Own<frmRename>(f =>
                    {
                        // The dialog opens with "second", the alias of the selected row, which
                        // after registering is the last one added.
                        Assert.Equal("second", Ui.Get<TextBox>(f, "txtDBName").Text);
                        Ui.Later(() => { Ui.Set(f, "txtDBName", "   "); Ui.Press(f, "btnOK_Click"); });
                    }),
                    f => { Ui.Ok(f); Ui.Later(() => { frmRename r = Application.OpenForms.OfType<frmRename>().First(); Ui.Set(r, "txtDBName", "first"); Ui.Press(r, "btnOK_Click"); }); },
                    f => { Ui.Ok(f); Ui.Later(() => { frmRename r = Application.OpenForms.OfType<frmRename>().First(); Ui.Set(r, "txtDBName", " third "); Ui.Press(r, "btnOK_Click"); }); });

                Assert.Equal(new[] { "データベース名が入力されていません。", "同じ名前のデータベースが既に登録されています。" }, seen.Skip(1).Take(2));
                Assert.Equal(new[] { "first", "third" }, host.DBList.Items.Cast<ListViewItem>().Select(i => i.Text));
            }
        }

        [Fact]
        public void UnregisterClosesTheDatabaseTabsAndSelectsANeighbour()
        {
            using (MainHost host = new MainHost())
            {
                host.Register(Db.Create(host.Dir, "a.db", "CREATE TABLE t(a);"), "first");
                host.Register(Db.Create(host.Dir, "b.db", "CREATE TABLE u(a);"), "second");
                host.Click("mnuNewQuery_Click");
                host.DBList.Items[0].Selected = true;
                host.Click("mnuNewQuery_Click");
                Assert.Equal(2, host.TabMain.TabCount);

                // This removes the selected database, "first": its query tab closes, the remaining
                // row becomes selected, and that row's table u is listed.
                host.Click("mnulvwDBFileDispseDB_Click");

                Assert.Equal(new[] { "second" }, host.DBList.Items.Cast<ListViewItem>().Select(i => i.Text));
                Assert.True(host.DBList.Items[0].Selected);
                Assert.Equal(new[] { "second:クエリ[0]" }, host.TabMain.TabPages.Cast<TabPage>().Select(p => p.Text));
                Assert.Equal("u", host.TableList.Items[0].Text);
            }
        }

        [Fact]
        public void TableListFollowsTheSelectedDatabaseAndIsRefreshedFromItsMenu()
        {
            using (MainHost host = new MainHost())
            {
                string a = Db.Create(host.Dir, "a.db", "CREATE TABLE t1(a); CREATE VIEW v1 AS SELECT a FROM t1;");
                host.Register(a, "first");
                host.Register(Db.Create(host.Dir, "b.db", "CREATE TABLE t2(a);"), "second");
                Assert.Equal(new[] { "t2" }, host.TableList.Items.Cast<ListViewItem>().Select(i => i.Text));

                host.DBList.Items[0].Selected = true;
                Application.DoEvents();
                // Each row's second column holds the object type, TABLE or VIEW.
                Assert.Equal(new[] { "t1:TABLE", "v1:VIEW" }, host.TableList.Items.Cast<ListViewItem>().Select(i => i.Text + ":" + i.SubItems[1].Text));

                // The table is added on a separate connection, so it appears only after the
                // refresh command reloads the list, where "a0" comes before "t1".
                Db.Scalar(a, "CREATE TABLE a0(x)");
                host.Click("mnulvwTableNameDispReFresh_Click");
                Assert.Equal(new[] { "a0", "t1", "v1" }, host.TableList.Items.Cast<ListViewItem>().Select(i => i.Text));
            }
        }
    }
}
