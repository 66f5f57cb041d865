/*
 * Drives a table's tab in the main form through MainHost. It opens tables, edits rows in the data
 * grid, loads and saves binary cells, and changes or creates a table's structure from the field
 * page, then checks the database file with Db.Scalar. DataGrid, Page and Fields select a page and
 * pump messages before its control is read. Type, Key, Leave and Pick act as the user on cells and
 * rows. Apply and Press call a field page button's private handler while Ui.WithDialogs answers
 * the message boxes it raises and returns their texts.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FenbeLia.NorraLor;
using Xunit;

namespace NorraLor.Tests
{
    /// <summary>A table's tab, its data and its structure.</summary>
    public class TableTabTests
    {
        internal static NtDataGridView DataGrid(NtTabControl tab)
        {
            // Selects the data page and pumps messages so the page's grid is in place; the grid is
            // the page's first control.
            tab.SelectedIndex = 0;
            Application.DoEvents();
            NtDataGridView grid = (NtDataGridView)tab.TabPages[0].Controls[0];
            // Mono counts the displayed rows when it paints, and scrolls to a new current row by them.
            grid.Refresh();
            return grid;
        }

        internal static T Page<T>(NtTabControl tab, int page) where T : Control
        {
            // Selects the page, pumps messages, and returns the first control of type T in the
            // order Ui.All yields the page's controls. First throws if there is none.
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
                // The six pages are, in order: data, fields, indexes, triggers, schema and SQL
                // statements; the later checks reach them by these indexes.
                Assert.Equal(new[] { "データ", "フィールド", "インデックス", "トリガー", "スキーマ", "SQL文" }, tab.TabPages.Cast<TabPage>().Select(p => p.Text));
                NtDataGridView data = DataGrid(tab);
                // The grid carries ROWID as a hidden first column. The pic column is shown as an
                // image column, and the name header has no auto-filter cell.
                Assert.Equal(new[] { "ROWID", "id", "name", "qty", "pic" }, data.Columns.Cast<DataGridViewColumn>().Select(c => c.Name));
                Assert.False(data.Columns[0].Visible);
                Assert.IsType<DataGridViewImageColumn>(data.Columns["pic"]);
                Assert.IsNotType<DataGridViewAutoFilter.DataGridViewAutoFilterColumnHeaderCell>(data.Columns["name"].HeaderCell);
                // Three rows from the file plus the empty new row at index 3, which later tests
                // type into.
                Assert.Equal(4, data.RowCount);
                Assert.False(data.ReadOnly);

                // The index and trigger pages show each name in their grid's first cell. The
                // schema page shows the CREATE statement with blue in its RTF colour table.
                Assert.Equal("ix_item_name", Page<NtDataGridView>(tab, 2)[0, 0].Value);
                Assert.Equal("tr_item", Page<NtDataGridView>(tab, 3)[0, 0].Value);
                NtRichTextBox schema = Page<NtRichTextBox>(tab, 4);
                Assert.StartsWith("CREATE TABLE item", schema.Text);
                Assert.Contains("\\red0\\green0\\blue255", schema.Rtf);
                // The SQL page holds one template tab per statement kind, coloured like the
                // schema.
                NtTabControl templates = Page<NtTabControl>(tab, 5);
                Assert.Equal(new[] { "SELECT", "INSERT", "UPDATE", "DELETE" }, templates.TabPages.Cast<TabPage>().Select(p => p.Text));
                Assert.Contains("\\red0\\green0\\blue255", ((NtRichTextBox)templates.TabPages[0].Controls[0]).Rtf);

                // 再表示 rebuilds the tab.
                host.Click("mnuTabTableInfoDispReFresh_Click");
                // The tab was rebuilt, so the grid is fetched again from the selected tab.
                data = DataGrid((NtTabControl)host.TabMain.SelectedTab.Controls[0]);
                Assert.Equal(4, data.RowCount);
                // Without a current cell the program gives binary cells no picture; painting them must
                // not fail (a failed paint ends the program under Mono).
                data.CurrentCell = null;
                Assert.Null(data["pic", 0].FormattedValue);
                Assert.Null(data["pic", 1].FormattedValue);

                // Opening the view adds a second tab. Opening item again selects its existing tab
                // at index 0 rather than adding a third.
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
                // Both a view and the sqlite_sequence table must give a read-only grid with no new
                // row, a field page with every button hidden and a read-only name box. The SELECT
                // template still lists their columns.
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
            // Makes the cell current, starts an edit with its text selected, sets the editing
            // control's text and marks the cell dirty. The value is committed only when the grid
            // later ends the edit, for example when the row or the focus changes.
            grid.CurrentCell = grid[col, row];
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            grid.NotifyCurrentCellDirty(true);
        }

        /// <summary>A key pressed on the grid.</summary>
        internal static void Key(DataGridView grid, Keys key)
        {
            // Calls the grid's non-public key handler through reflection, as a key press would
            // reach it, then pumps messages so that work posted by the handler runs.
            typeof(NtDataGridView).GetMethod("ProcessDataGridViewKey", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(grid, new object[] { new KeyEventArgs(key) });
            Application.DoEvents();
        }

        /// <summary>Leaves the current row by moving to another one.</summary>
        internal static void Leave(DataGridView grid, int toRow)
        {
            // Keeps the current column and moves to toRow, which ends any edit and lets the grid
            // act on the row it leaves.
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

                // An edit is saved when the focus leaves the grid, as when it leaves the row.
                grid.Focus();
                Type(grid, 2, 0, "pear");
                host.DBList.Focus();
                Application.DoEvents();
                // Db.Scalar reads the file itself, so this shows the edit was written and not only
                // held in the grid.
                Assert.Equal("pear", Db.Scalar(db, "SELECT name FROM item WHERE id = 1"));

                // The key column is NOT NULL in the grid's table, so a new row needs it typed.
                Type(grid, 1, 3, "10");
                Type(grid, 2, 3, "cherry");
                // Leaving the former new row inserts it into the file.
                Leave(grid, 0);
                Assert.Equal(4L, Db.Scalar(db, "SELECT ROWID FROM item WHERE name = 'cherry'"));

                // A row breaking a constraint (name is NOT NULL) shows the error and keeps the row.
                Type(grid, 1, 4, "11");
                Leave(grid, 0);
                // The failed insert leaves the constraint message in the row's ErrorText, keeps
                // row 4 current and adds nothing. Typing the name and leaving again inserts it.
                Assert.Contains("name", grid.Rows[4].ErrorText);
                Assert.Equal(4, grid.CurrentCell.RowIndex);
                Assert.Equal(4L, Db.Scalar(db, "SELECT COUNT(*) FROM item"));
                Type(grid, 2, 4, "date");
                Leave(grid, 0);
                Assert.Equal(5L, Db.Scalar(db, "SELECT COUNT(*) FROM item"));
                Assert.Equal(5L, Db.Scalar(db, "SELECT qty FROM item WHERE name = 'cherry'"));

                grid.ClearSelection();
                grid.Rows[1].Selected = true;
                // Delete with row 1 selected asks for confirmation, which Ui.Yes answers; the row
                // then leaves the file and the log table holds its name.
                Ui.WithDialogs(() => Key(grid, Keys.Delete), Ui.Yes);
                Application.DoEvents();
                Assert.Equal(0L, Db.Scalar(db, "SELECT COUNT(*) FROM item WHERE name = 'banana'"));
                Assert.Equal("banana", Db.Scalar(db, "SELECT msg FROM log"));
            }
        }
    
        [Fact]
        public void ABinaryCellLoadsAFileAndSavesItsDataToAFile()
        {
            using (MainHost host = new MainHost())
            {
                string db = Db.Create(host.Dir, "a.db", Db.Sample);
                host.Register(db, "a");
                NtDataGridView grid = DataGrid(host.OpenTable("item"));
                string input = host.PathOf("in.bin");
                File.WriteAllBytes(input, new byte[] { 9, 8, 7, 6 });
                string output = host.PathOf("out.bin");

                // Row 1 (banana) has no data: load a file into it.
                grid.CurrentCell = grid[4, 1];
                // Double-clicking the empty binary cell opens frmBinaryIO. The first answer checks
                // that Save is disabled and presses Load through Ui.Later. The second fills the
                // open-file dialog with the input path and then presses OK on the form that is
                // still open.
                Ui.WithDialogs(() => host.Call("dgvData_CellDoubleClick", grid, new DataGridViewCellEventArgs(4, 1)),
                    Ui.Own<frmBinaryIO>(f =>
                    {
                        Assert.False(Ui.Get<Button>(f, "btnSave").Enabled);
                        Ui.Later(() => Ui.Press(f, "btnLoad_Click"));
                    }),
                    f => { Ui.File(input)(f); Ui.Later(() => Ui.Press(Application.OpenForms.OfType<frmBinaryIO>().First(), "btnOK_Click")); });
                // Leaving the row writes the loaded bytes to the file.
                Leave(grid, 0);
                Assert.Equal(new byte[] { 9, 8, 7, 6 }, Db.Scalar(db, "SELECT pic FROM item WHERE name = 'banana'"));

                // Row 0 (apple) holds 0x0102: save it to a file.
                grid.CurrentCell = grid[4, 0];
                // Save on apple's cell opens a file dialog that gets the output path. The form is
                // then cancelled, and the bytes written by Save stay on disk.
                Ui.WithDialogs(() => host.Call("dgvData_CellDoubleClick", grid, new DataGridViewCellEventArgs(4, 0)),
                    Ui.Own<frmBinaryIO>(f => Ui.Later(() => Ui.Press(f, "btnSave_Click"))),
                    f => { Ui.File(output)(f); Ui.Later(() => Ui.Cancel(Application.OpenForms.OfType<frmBinaryIO>().First())); });
                Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(output));
            }
        }
    
        /// <summary>The field page's grid.</summary>
        internal static NtDataGridView Fields(NtTabControl tab, int page)
        {
            NtDataGridView grid = Page<NtDataGridView>(tab, page);
            // Refreshing makes the field grid paint, as DataGrid does for the data page, before
            // its rows are used.
            grid.Refresh();
            return grid;
        }

        /// <summary>Presses 反映 on a field page, answering the dialogs it shows.</summary>
        internal static System.Collections.Generic.List<string> Apply(MainHost host, NtTabControl tab, int page, params Action<Form>[] answers)
        {
            // The button is matched by its text, 反映(&S), including the access-key marker.
            return Press(host, tab, page, "btnAction_Click", "反映(&S)", answers);
        }

        internal static System.Collections.Generic.List<string> Press(MainHost host, NtTabControl tab, int page, string handler, string text, params Action<Form>[] answers)
        {
            // Finds the page's button by its exact text and calls the named private handler with
            // it as the sender. Each dialog raised is answered in turn by answers, and the
            // returned list holds what was shown.
            Button button = Ui.All(tab.TabPages[page]).OfType<Button>().First(b => b.Text == text);
            return Ui.WithDialogs(() => host.Call(handler, button, EventArgs.Empty), answers);
        }

        [Fact]
        public void AStructureChangeRenamesAndAddsFieldsKeepingRowsIndexTriggerAndView()
        {
            using (MainHost host = new MainHost())
            {
                string db = Db.Create(host.Dir, "a.db", Db.Sample);
                host.Register(db, "a");
                NtTabControl tab = host.OpenTable("item");
                NtDataGridView fields = Fields(tab, 1);
                // The field grid's first two columns are the name and the type, and id's type
                // reads AUTOINCREMENT.
                Assert.Equal(new[] { "id:AUTOINCREMENT", "name:TEXT", "qty:INTEGER", "pic:BLOB" },
                    Enumerable.Range(0, 4).Select(i => fields[0, i].Value + ":" + fields[1, i].Value));
                // Only the AUTOINCREMENT row's cells are shown locked.
                Assert.Equal(FenbeLia.SynoDor.SystemValue.NoInputRichTextBackColor, fields[4, 0].InheritedStyle.BackColor);
                Assert.NotEqual(FenbeLia.SynoDor.SystemValue.NoInputRichTextBackColor, fields[4, 2].InheritedStyle.BackColor);

                // Renames qty to amount, types note into the new row at index 4 with type TEXT,
                // and leaves the row so it is committed before 反映 is confirmed with Yes.
                Type(fields, 0, 2, "amount");
                Type(fields, 0, 4, "note");
                fields[1, 4].Value = "TEXT";
                Leave(fields, 0);
                Apply(host, tab, 1, Ui.Yes);

                // The rebuild keeps the columns in order with note last, keeps the values under
                // the renamed column, and keeps the index and trigger on item and the view
                // working. Only three tables remain, so no work table is left behind.
                Assert.Equal("id,name,amount,pic,note", string.Join(",", Db.Scalar(db, "SELECT group_concat(name) FROM pragma_table_info('item')")));
                Assert.Equal(11L, Db.Scalar(db, "SELECT SUM(amount) FROM item"));
                Assert.Equal(1L, Db.Scalar(db, "SELECT COUNT(*) FROM sqlite_master WHERE name = 'ix_item_name' AND tbl_name = 'item'"));
                Assert.Equal(1L, Db.Scalar(db, "SELECT COUNT(*) FROM sqlite_master WHERE name = 'tr_item' AND tbl_name = 'item'"));
                Assert.Equal(3L, Db.Scalar(db, "SELECT COUNT(*) FROM v_item"));
                Assert.Equal(3L, Db.Scalar(db, "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'"));
            }
        }
    
        [Fact]
        public void ACompositeKeyIsShownAndKeptAndARenameKeepsAnIndexOnAColumnNamedAfterTheTable()
        {
            using (MainHost host = new MainHost())
            {
                // A composite key over order_id and line_no, and an index on line_text, a column
                // whose name starts with the table's name.
                string db = Db.Create(host.Dir, "a.db", "CREATE TABLE line(order_id INTEGER, line_no INTEGER, line_text TEXT, PRIMARY KEY(order_id, line_no));" +
                    "CREATE INDEX ix_line ON line(line_text); INSERT INTO line VALUES (1, 1, 'a'), (1, 2, 'b');");
                host.Register(db, "a");
                NtTabControl tab = host.OpenTable("line");
                Assert.Equal(3, DataGrid(tab).RowCount);
                NtDataGridView fields = Fields(tab, 1);
                // Column 5 of the field grid is the PK check box; it is set for both key columns.
                Assert.Equal(new object[] { true, true, false }, Enumerable.Range(0, 3).Select(i => fields[5, i].Value));

                // A new name in the name box rebuilds the table as entry. The key order 1 and 2
                // survives, and the index is rewritten on entry while line_text keeps its name.
                Page<TextBox>(tab, 1).Text = "entry";
                Apply(host, tab, 1, Ui.Yes);
                Assert.Equal("order_id:1,line_no:2,line_text:0", Db.Scalar(db, "SELECT group_concat(name || ':' || pk) FROM pragma_table_info('entry')"));
                Assert.Equal("CREATE INDEX ix_line ON entry(line_text)", Db.Scalar(db, "SELECT sql FROM sqlite_master WHERE name = 'ix_line'"));
                Assert.Equal(2L, Db.Scalar(db, "SELECT COUNT(*) FROM entry"));
            }
        }

        [Fact]
        public void EachStructureCheckRefusesWithItsOwnMessage()
        {
            using (MainHost host = new MainHost())
            {
                string db = Db.Create(host.Dir, "a.db", Db.Sample);
                host.Register(db, "a");
                NtTabControl tab = host.OpenTable("item");
                NtDataGridView fields = Fields(tab, 1);
                DataTable table = (DataTable)fields.DataSource;
                TextBox name = Page<TextBox>(tab, 1);
                // Each press answers the single refusal with OK and returns its text. The refusals
                // below come in turn for a blank name, a name log already has, an empty field
                // name, a duplicate field name, a bad size and a second AUTOINCREMENT.
                Func<string> press = () => Apply(host, tab, 1, Ui.Ok)[0];

                name.Text = " ";
                Assert.Equal("テーブル名が入力されていません。", press());
                name.Text = "log";
                Assert.Equal("テーブル名が重複しています。", press());
                name.Text = "item";
                table.Rows[1][0] = "";
                Assert.Equal("フィールド項目は必須入力です。", press());
                table.Rows[1][0] = "qty";
                Assert.Equal("フィールド名が重複しています。", press());
                table.Rows[1][0] = "name";
                table.Rows[1][2] = "x";
                Assert.Equal("サイズの入力が不正です。", press());
                table.Rows[1][2] = "";
                table.Rows[2][1] = "AUTOINCREMENT";
                Assert.Equal("AUTOINCREMENT型は１テーブルに複数設定できません。", press());
                // None of the refused presses changed the file.
                Assert.Equal("id,name,qty,pic", string.Join(",", Db.Scalar(db, "SELECT group_concat(name) FROM pragma_table_info('item')")));

                // 元に戻す reloads the fields from the file.
                Press(host, tab, 1, "btnCancel_Click", "元に戻す(&C)", Ui.Yes);
                fields = Fields((NtTabControl)host.TabMain.SelectedTab.Controls[0], 1);
                // The edits are gone, and the first rows read id, name and qty as in the file.
                Assert.Equal(new[] { "id:AUTOINCREMENT", "name:TEXT", "qty:INTEGER" }, Enumerable.Range(0, 3).Select(i => fields[0, i].Value + ":" + fields[1, i].Value));

                // A new-table tab has its fields on page 0. With no fields it refuses, and キャンセル
                // answered Yes closes it, leaving only the item tab.
                host.Click("mnulvwTableNameAddTable_Click");
                NtTabControl fresh = (NtTabControl)host.TabMain.SelectedTab.Controls[0];
                Page<TextBox>(fresh, 0).Text = "t2";
                Assert.Equal("フィールドが登録されていません。", Apply(host, fresh, 0, Ui.Ok)[0]);
                Press(host, fresh, 0, "btnCancel_Click", "キャンセル(&C)", Ui.Yes);
                Assert.Equal(new[] { "a:item" }, host.TabMain.TabPages.Cast<TabPage>().Select(p => p.Text));
            }
        }

        [Fact]
        public void AFailedCopyOffersToKeepTheBackupTable()
        {
            using (MainHost host = new MainHost())
            {
                string db = Db.Create(host.Dir, "a.db", Db.Sample);
                host.Register(db, "a");
                NtTabControl tab = host.OpenTable("log");
                // Two equal msg values, so a key over msg cannot hold them.
                Db.Scalar(db, "INSERT INTO log VALUES ('x'), ('x')");
                DataTable table = (DataTable)Fields(tab, 1).DataSource;
                // A key over duplicate values: the copy fails on the unique constraint.
                table.Rows[0][5] = true;
                // The first Yes confirms the change. The second answers the question after the
                // copy error, which is the second message, and keeps the backup. log is left
                // empty, and a table whose name starts with log_2 stays; the underscore is escaped
                // in the LIKE.
                System.Collections.Generic.List<string> seen = Apply(host, tab, 1, Ui.Yes, Ui.Yes);
                Assert.StartsWith("データの移行でエラーが有りました。", seen[1]);
                Assert.Equal(0L, Db.Scalar(db, "SELECT COUNT(*) FROM log"));
                Assert.Equal(1L, Db.Scalar(db, "SELECT COUNT(*) FROM sqlite_master WHERE name LIKE 'log!_2%' ESCAPE '!'"));
            }
        }
    
        [Fact]
        public void ANewTableIsCreatedFromItsFieldsAndListed()
        {
            using (MainHost host = new MainHost())
            {
                string db = Db.Create(host.Dir, "a.db", Db.Sample);
                host.Register(db, "a");
                host.Click("mnulvwTableNameAddTable_Click");
                // The new tab is titled with the alias and the default name.
                Assert.Equal("a:新しいテーブル", host.TabMain.SelectedTab.Text);
                NtTabControl tab = (NtTabControl)host.TabMain.SelectedTab.Controls[0];
                NtDataGridView fields = Fields(tab, 0);
                Page<TextBox>(tab, 0).Text = "t2";
                Button apply = Ui.All(tab.TabPages[0]).OfType<Button>().First(b => b.Text == "反映(&S)");
                fields.Focus();
                Type(fields, 0, 0, "k");
                fields[1, 0].Value = "INTEGER";
                // The first field is an INTEGER marked as key in column 5.
                fields[5, 0].Value = true;
                // Leaving the grid from an untouched new row keeps that row open for typing on return.
                Leave(fields, 1);
                apply.Focus();
                fields.Focus();
                // Back in the grid, row 1 is open for the second field.
                Type(fields, 0, 1, "v");
                fields[1, 1].Value = "VARCHAR";
                // VARCHAR with size 20 becomes the column type VARCHAR(20).
                Type(fields, 2, 1, "20");
                // The focus goes to 反映 with the last row still in edit: leaving the grid commits it.
                apply.Focus();
                Application.DoEvents();
                Apply(host, tab, 0, Ui.Yes);

                Assert.Equal("k:INTEGER:1,v:VARCHAR(20):0", Db.Scalar(db, "SELECT group_concat(name || ':' || type || ':' || pk) FROM pragma_table_info('t2')"));
                // After creation the table is listed, and its tab is retitled with the new name.
                Assert.Contains("t2", host.TableList.Items.Cast<ListViewItem>().Select(i => i.Text));
                Assert.Equal("a:t2", host.TabMain.SelectedTab.Text);
            }
        }

        [Fact]
        public void DroppingATableOrViewAsksThenRefreshesTheListAndSelectsANeighbour()
        {
            using (MainHost host = new MainHost())
            {
                string db = Db.Create(host.Dir, "a.db", Db.Sample);
                host.Register(db, "a");
                // Row 1 of the sample's list is log.
                host.TableList.Items[1].Selected = true;
                Ui.WithDialogs(() => host.Click("mnulvwTableNameDelTable_Click"), Ui.No);
                Assert.Equal(4, host.TableList.Items.Count);

                Ui.WithDialogs(() => host.Click("mnulvwTableNameDelTable_Click"), Ui.Yes);
                Assert.Equal(new[] { "item", "sqlite_sequence", "v_item" }, host.TableList.Items.Cast<ListViewItem>().Select(i => i.Text));
                // After log is dropped, the first row, item, is selected.
                Assert.True(host.TableList.Items[0].Selected);

                // Row 2 is now v_item; after its drop, row 1, sqlite_sequence, is selected.
                host.TableList.Items[2].Selected = true;
                Ui.WithDialogs(() => host.Click("mnulvwTableNameDelTable_Click"), Ui.Yes);
                Assert.Equal(0L, Db.Scalar(db, "SELECT COUNT(*) FROM sqlite_master WHERE name IN ('log', 'v_item')"));
                Assert.True(host.TableList.Items[1].Selected);
            }
        }
    
        /// <summary>Picks a type from the 型 cell's drop-down as the user does (the cell stays in edit).</summary>
        private static void Pick(NtDataGridView fields, int row, string type)
        {
            // Sets the combo box's SelectedItem without ending the edit, so the program reacts
            // only when the test leaves the row or presses a key.
            fields.CurrentCell = fields[1, row];
            fields.BeginEdit(true);
            ((ComboBox)fields.EditingControl).SelectedItem = type;
            Application.DoEvents();
        }

        /// <summary>Which of the size, NOT NULL, default and PK cells of a row are locked and shown so.</summary>
        private static string Locks(NtDataGridView fields, int row)
        {
            // One letter for each of columns 2 to 5: L when the cell is read-only and painted in
            // the locked colour, - otherwise. For example, L--- is a row whose size alone is
            // locked.
            return string.Concat(Enumerable.Range(2, 4).Select(c => fields[c, row].ReadOnly && fields[c, row].InheritedStyle.BackColor == FenbeLia.SynoDor.SystemValue.NoInputRichTextBackColor ? "L" : "-"));
        }

        [Fact]
        public void ATypePickedFromTheDropDownLocksOrOpensItsCellsAndIsRebuiltSo()
        {
            using (MainHost host = new MainHost())
            {
                // Rows 0, 1 and 2 of the field grid are id, code and memo.
                string db = Db.Create(host.Dir, "a.db", "CREATE TABLE t(id INTEGER, code CHAR(10), memo TEXT);");
                host.Register(db, "a");
                NtTabControl tab = host.OpenTable("t");
                NtDataGridView fields = Fields(tab, 1);

                // A type without a size, left with the mouse: the size is cleared and locked.
                Pick(fields, 1, "DATE");
                Leave(fields, 2);
                Assert.Equal("", fields[2, 1].Value);
                Assert.Equal("L---", Locks(fields, 1));
                // A type with a size opens the row again.
                Pick(fields, 1, "VARCHAR");
                Leave(fields, 2);
                Assert.Equal("----", Locks(fields, 1));
                Assert.Equal(System.Drawing.Color.White, fields[2, 1].InheritedStyle.BackColor);
                Type(fields, 2, 1, "20");
                // AUTOINCREMENT, left with a key: a key without size, default or NOT NULL, all locked.
                Pick(fields, 0, "AUTOINCREMENT");
                Key(fields, Keys.Tab);
                // The size, NOT NULL, default and PK cells become empty, false, empty and true.
                Assert.Equal(new object[] { "", false, "", true }, Enumerable.Range(2, 4).Select(c => fields[c, 0].Value));
                Assert.Equal("LLLL", Locks(fields, 0));
                // Away from AUTOINCREMENT to a type without a size: only the size stays locked.
                Pick(fields, 0, "DATE");
                Leave(fields, 2);
                Assert.Equal("L---", Locks(fields, 0));
                Pick(fields, 0, "AUTOINCREMENT");
                Key(fields, Keys.Tab);
                Apply(host, tab, 1, Ui.Yes);
                // id is rebuilt as an INTEGER key with AUTOINCREMENT in the CREATE statement, and
                // code keeps the size 20 typed earlier.
                Assert.Equal("id:INTEGER:1,code:VARCHAR(20):0,memo:TEXT:0", Db.Scalar(db, "SELECT group_concat(name || ':' || type || ':' || pk) FROM pragma_table_info('t')"));
                Assert.Contains("AUTOINCREMENT", (string)Db.Scalar(db, "SELECT sql FROM sqlite_master WHERE name = 't'"));

                // On a new table: rows typed into the new row keep their locks when the next row is added.
                host.Click("mnulvwTableNameAddTable_Click");
                NtTabControl fresh = (NtTabControl)host.TabMain.SelectedTab.Controls[0];
                fields = Fields(fresh, 0);
                Page<TextBox>(fresh, 0).Text = "t2";
                // On a new table, the first row is typed into the new row and then made
                // AUTOINCREMENT; the second row gets DATE.
                Type(fields, 0, 0, "k");
                Pick(fields, 0, "AUTOINCREMENT");
                Key(fields, Keys.Tab);
                Type(fields, 0, 1, "d");
                Pick(fields, 1, "DATE");
                Leave(fields, 0);
                Assert.Equal("LLLL", Locks(fields, 0));
                Assert.Equal("L---", Locks(fields, 1));
                Apply(host, fresh, 0, Ui.Yes);
                Assert.Equal("k:INTEGER:1,d:DATE:0", Db.Scalar(db, "SELECT group_concat(name || ':' || type || ':' || pk) FROM pragma_table_info('t2')"));
                // No failure from the cell-validated handler was written to the log.
                Assert.DoesNotContain("dgv_CellValidated", File.Exists(host.PathOf("SMS.log")) ? File.ReadAllText(host.PathOf("SMS.log")) : "");
            }
        }

        [Fact]
        public void FieldRulesCheckSizesNamesAutoIncrementsAndInitialValues()
        {
            using (MainHost host = new MainHost())
            {
                host.Register(Db.Create(host.Dir, "a.db", Db.Sample), "a");
                NtDataGridView fields = Fields(host.OpenTable("item"), 1);
                DataTable table = (DataTable)fields.DataSource;

                // Puts v in row 1's size cell and runs the private check. Whole numbers, n,m and a
                // blank pass; letters, hex, three parts and a trailing comma fail.
                Func<string, bool> size = v => { table.Rows[1][2] = v; return (bool)host.Call("chkSizeInput", fields); };
                Assert.True(size("10"));
                Assert.True(size("10,2"));
                Assert.True(size("10,0"));
                Assert.True(size(" "));
                Assert.False(size("x"));
                Assert.False(size("0x1"));
                Assert.False(size("1,2,3"));
                Assert.False(size("10,"));
                table.Rows[1][2] = "";

                Assert.True((bool)host.Call("chkFldNameInput", fields));
                table.Rows[3][0] = "qty";
                // The duplicate name on row 3 fails the check until that row is deleted; a deleted
                // DataRow no longer counts.
                Assert.False((bool)host.Call("chkFldNameInput", fields));
                table.Rows[3].Delete();
                Assert.True((bool)host.Call("chkFldNameInput", fields));

                // chkAutoIncrementInput returns how many rows have the AUTOINCREMENT type: 1, then
                // 2.
                Assert.Equal(1, (int)host.Call("chkAutoIncrementInput", fields));
                table.Rows[2][1] = "AUTOINCREMENT";
                Assert.Equal(2, (int)host.Call("chkAutoIncrementInput", fields));

                // Initial values by type name, in any case: numeric and Bool types give 0, text
                // gives a quoted empty string, TIMESTAMP the formatted minimum date, guid a
                // parsable GUID, and an unknown type an empty string.
                Assert.Equal("0", host.Call("GetTypeInitValue", "integer"));
                Assert.Equal("0", host.Call("GetTypeInitValue", "Bool"));
                Assert.Equal("''", host.Call("GetTypeInitValue", "NVARCHAR"));
                Assert.Equal(DateTime.MinValue.ToString("yyyy/MM/dd"), host.Call("GetTypeInitValue", "TIMESTAMP"));
                Guid guid;
                Assert.True(Guid.TryParse((string)host.Call("GetTypeInitValue", "guid"), out guid));
                Assert.Equal("", host.Call("GetTypeInitValue", "NOSUCHTYPE"));
            }
        }

        [Fact]
        public void PastedLinesFillTheSelectedRowsThenNewRowsAndReachTheFile()
        {
            using (MainHost host = new MainHost())
            {
                string db = Db.Create(host.Dir, "a.db", Db.Sample);
                host.Register(db, "a");
                NtDataGridView grid = DataGrid(host.OpenTable("item"));
                grid.ClearSelection();
                // The new row is selected too: lines beyond the selected rows become new rows.
                grid.Rows[3].Selected = true;
                grid.Rows[1].Selected = true;
                // Three filled lines and a blank one. fig fills row 1, the first selected row;
                // kiwi fills the selected new row 3; lime goes into a further new row. The blank
                // line changes no row.
                Clipboard.SetText("2\tfig\t4\r\n\r\n20\tkiwi\t6\r\n21\tlime\t8\r\n");
                host.Call("dgvData_KeyDown", grid, new KeyEventArgs(Keys.Control | Keys.V));

                Assert.Equal(new[] { "apple", "fig", "apple", "kiwi", "lime" }, grid.dtData.Rows.Cast<DataRow>().Select(r => (string)r["name"]));
                Assert.Equal(new[] { 4L, 5L }, new[] { (long)grid.dtData.Rows[3]["ROWID"], (long)grid.dtData.Rows[4]["ROWID"] });
                // The pasted fields fill the visible columns in order, so lime's third field lands
                // in qty.
                Assert.Equal(8L, grid.dtData.Rows[4]["qty"]);
                // Leaving a changed row writes every change of the grid.
                Leave(grid, 1);
                Leave(grid, 0);
                // Leaving the rows writes them, and the file holds the pasted rows in ROWID order.
                Assert.Equal("apple,fig,apple,kiwi,lime", Db.Scalar(db, "SELECT group_concat(name) FROM (SELECT name FROM item ORDER BY ROWID)"));
            }
        }
    }
}
