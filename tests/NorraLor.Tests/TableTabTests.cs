using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FenbeLia.NorraLor;
using Xunit;

namespace NorraLor.Tests
{
    /// <summary>J8 to J13: a table's tab, its data and its structure.</summary>
    public class TableTabTests
    {
        internal static NtDataGridView DataGrid(NtTabControl tab)
        {
            tab.SelectedIndex = 0;
            Application.DoEvents();
            NtDataGridView grid = (NtDataGridView)tab.TabPages[0].Controls[0];
            // Mono counts the displayed rows when it paints, and scrolls to a new current row by them.
            grid.Refresh();
            return grid;
        }

        internal static T Page<T>(NtTabControl tab, int page) where T : Control
        {
            tab.SelectedIndex = page;
            Application.DoEvents();
            return Ui.All(tab.TabPages[page]).OfType<T>().First();
        }

        [Fact]
        public void OpeningATableShowsItsSixPagesAndOpeningAgainSelectsTheTab()
        {
            using (MainHost host = new MainHost())
            {
                host.Register(Db.Create(host.Dir, "a.db", Db.Sample), "a");
                NtTabControl tab = host.OpenTable("item");

                Assert.Equal("a:item", host.TabMain.SelectedTab.Text);
                Assert.Equal(new[] { "データ", "フィールド", "インデックス", "トリガー", "スキーマ", "SQL文" }, tab.TabPages.Cast<TabPage>().Select(p => p.Text));
                NtDataGridView data = DataGrid(tab);
                Assert.Equal(new[] { "ROWID", "id", "name", "qty", "pic" }, data.Columns.Cast<DataGridViewColumn>().Select(c => c.Name));
                Assert.False(data.Columns[0].Visible);
                Assert.IsType<DataGridViewImageColumn>(data.Columns["pic"]);
                Assert.Equal(4, data.RowCount);
                Assert.False(data.ReadOnly);

                Assert.Equal("ix_item_name", Page<NtDataGridView>(tab, 2)[0, 0].Value);
                Assert.Equal("tr_item", Page<NtDataGridView>(tab, 3)[0, 0].Value);
                NtRichTextBox schema = Page<NtRichTextBox>(tab, 4);
                Assert.StartsWith("CREATE TABLE item", schema.Text);
                Assert.Contains("\\red0\\green0\\blue255", schema.Rtf);
                NtTabControl templates = Page<NtTabControl>(tab, 5);
                Assert.Equal(new[] { "SELECT", "INSERT", "UPDATE", "DELETE" }, templates.TabPages.Cast<TabPage>().Select(p => p.Text));
                Assert.Contains("\\red0\\green0\\blue255", ((NtRichTextBox)templates.TabPages[0].Controls[0]).Rtf);

                host.OpenTable("v_item");
                Assert.Equal(2, host.TabMain.TabCount);
                host.OpenTable("item");
                Assert.Equal(2, host.TabMain.TabCount);
                Assert.Equal(0, host.TabMain.SelectedIndex);
            }
        }

        [Fact]
        public void AViewAndTheSequenceTableAreReadOnly()
        {
            using (MainHost host = new MainHost())
            {
                host.Register(Db.Create(host.Dir, "a.db", Db.Sample), "a");
                foreach (string name in new[] { "v_item", "sqlite_sequence" })
                {
                    NtTabControl tab = host.OpenTable(name);
                    NtDataGridView data = DataGrid(tab);
                    Assert.True(data.ReadOnly);
                    Assert.False(data.AllowUserToAddRows);
                    Assert.All(Ui.All(tab.TabPages[1]).OfType<Button>(), b => Assert.False(b.Visible));
                    Assert.True(Page<TextBox>(tab, 1).ReadOnly);
                    Assert.Contains("name", ((NtRichTextBox)Page<NtTabControl>(tab, 5).TabPages[0].Controls[0]).Text);
                }
            }
        }
    
        /// <summary>Types a value into a cell as the user does.</summary>
        internal static void Type(DataGridView grid, int col, int row, string text)
        {
            grid.CurrentCell = grid[col, row];
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            grid.NotifyCurrentCellDirty(true);
        }

        /// <summary>A key pressed on the grid.</summary>
        internal static void Key(DataGridView grid, Keys key)
        {
            typeof(NtDataGridView).GetMethod("ProcessDataGridViewKey", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(grid, new object[] { new KeyEventArgs(key) });
            Application.DoEvents();
        }

        /// <summary>Leaves the current row by moving to another one.</summary>
        internal static void Leave(DataGridView grid, int toRow)
        {
            grid.CurrentCell = grid[grid.CurrentCell.ColumnIndex, toRow];
            Application.DoEvents();
        }

        [Fact]
        public void EditedAddedAndDeletedRowsReachTheFileRightAfterOpening()
        {
            using (MainHost host = new MainHost())
            {
                string db = Db.Create(host.Dir, "a.db", Db.Sample);
                host.Register(db, "a");
                NtDataGridView grid = DataGrid(host.OpenTable("item"));

                Type(grid, 2, 0, "pear");
                Leave(grid, 1);
                Assert.Equal("pear", Db.Scalar(db, "SELECT name FROM item WHERE id = 1"));

                // The key column is NOT NULL in the grid's table, so a new row needs it typed.
                Type(grid, 1, 3, "10");
                Type(grid, 2, 3, "cherry");
                Leave(grid, 0);
                Assert.Equal(4L, Db.Scalar(db, "SELECT ROWID FROM item WHERE name = 'cherry'"));
                Assert.Equal(5L, Db.Scalar(db, "SELECT qty FROM item WHERE name = 'cherry'"));

                grid.ClearSelection();
                grid.Rows[1].Selected = true;
                Ui.WithDialogs(() => Key(grid, Keys.Delete), Ui.Yes);
                Application.DoEvents();
                Assert.Equal(0L, Db.Scalar(db, "SELECT COUNT(*) FROM item WHERE name = 'banana'"));
                Assert.Equal("banana", Db.Scalar(db, "SELECT msg FROM log"));
            }
        }
    }
}
