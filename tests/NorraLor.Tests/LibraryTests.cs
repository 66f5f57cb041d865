/*
 * Calls the shared libraries directly. It covers the SQLite wrapper NtDataBase with its readers,
 * transactions and DataTable round trip, the SQL formatter and colourer NtSql, the NtXML settings
 * file, the NtFile helpers and ListViewItemComparer. Each test gets its own folder under the temp
 * path, and the constructor makes that folder the working directory, because the settings file is
 * read back there as SMS.xml. Dispose puts the old directory back. The database tests build files
 * with Db.Create and check the results both through the library and by reading the file afterwards
 * with Db.Scalar.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FenbeLia.NorraLor;
using FenbeLia.NtDataBase;
using FenbeLia.RenbeNex;
using Xunit;

namespace NorraLor.Tests
{
    /// <summary>The library calls the program does not make itself.</summary>
    public class LibraryTests : IDisposable
    {
        /// <summary>
        /// A new Guid in the name keeps each test apart, so no SMS.xml from an earlier run can turn
        /// up in the missing-file check.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "norralor-lib-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initialisers run before the constructor body, so this captures the directory
        /// before it is changed.
        /// </summary>
        private readonly string oldDir = Directory.GetCurrentDirectory();

        public LibraryTests()
        {
            Directory.CreateDirectory(dir);
            // The working directory belongs to the whole process. Any relative path, such as
            // SMS.xml, resolves into this test's folder until Dispose.
            Directory.SetCurrentDirectory(dir);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(oldDir);
        }

        [Fact]
        public void DataBaseRunsStatementsReadersTablesAndTransactions()
        {
            string path = Db.Create(dir, "l.db", Db.Sample);
            NtDataBase db = new NtDataBase();
            // An object built without a path stays unconnected until OpenDataBaes succeeds.
            Assert.False(db.ConnectStatus);
            Assert.True(db.OpenDataBaes(path));
            Assert.True(db.CheckDBFile());
            Exception ex = null;
            // False means the statements ran without error. They run in memory, which is why no
            // table t shows up in the list below.
            Assert.False(db.CheckExecuteSQLInMemory("CREATE TABLE t(a); INSERT INTO t VALUES (1)", ref ex));

            using (NtDataReader tables = db.GetTableNameList())
            {
                ArrayList names = new ArrayList();
                while (tables.Read())
                {
                    names.Add(tables.GetString(0) + ":" + tables.GetString(1));
                }
                // sqlite_sequence appears because SQLite makes it for an AUTOINCREMENT table. The
                // view comes back with the type view.
                Assert.Equal(new[] { "item:table", "log:table", "sqlite_sequence:table", "v_item:view" }, names.Cast<string>());
            }

            NtDataReader reader = db.ExecuteReader("SELECT id, name, qty, pic FROM item ORDER BY id");
            Assert.Equal(4, reader.FieldCount);
            Assert.True(reader.Read());
            Assert.Equal("name", reader.GetName(1));
            Assert.Equal(1L, reader.GetInt64(0));
            Assert.Equal(3, reader.GetInt32(2));
            // GetCnvString takes a column name or an ordinal and gives the value as text, so qty 3
            // becomes "3".
            Assert.Equal("apple", reader.GetCnvString("name"));
            Assert.Equal(new byte[] { 1, 2 }, (byte[])reader.GetValue(3));
            Assert.Equal("3", reader.GetCnvString(2));
            reader.Dispose();
            // Disposing the wrapper closes the provider reader it holds as SqlReader.
            Assert.True(reader.SqlReader.IsClosed);

            bool err = true;
            Exception fault = null;
            // The ref overloads report failure through err and the exception instead of throwing.
            // err starts true here, so the false that follows shows that the call cleared it.
            NtDataReader counted = db.ExecuteReader("SELECT COUNT(*) FROM item", ref err, ref fault);
            Assert.False(err);
            Assert.True(counted.Read());
            Assert.Equal(3L, counted.GetInt64(0));
            // One row matched, so the count is 1. This update runs outside any transaction, which
            // is why qty 9 survives the rollback below.
            Assert.Equal(1, db.ExecuteNonQuery("UPDATE item SET qty = 9 WHERE id = 1", ref err, ref fault));
            Assert.False(err);
            db.ExecuteNonQuery("UPDATE nosuch SET a = 1", ref err, ref fault);
            Assert.True(err);
            Assert.Contains("nosuch", fault.Message);
            // A syntax error gives a null reader with err set.
            Assert.Null(db.ExecuteReader("SELEC", ref err, ref fault));
            Assert.True(err);

            // BeginTransaction, Rollback and Commit return 0 on success and 9 when the call does
            // not fit the state, such as a second begin or a rollback with no transaction open.
            Assert.Equal(0, db.BeginTransaction());
            Assert.True(db.TransactionStatus);
            // A begin inside the open transaction fails and says so.
            Assert.Equal(9, db.BeginTransaction());
            // All 3 sample rows are deleted inside the transaction. The rollback restores them,
            // which the COUNT(*) of 3 below confirms.
            Assert.Equal(3, db.ExecuteNonQuery("DELETE FROM item"));
            Assert.Equal(0, db.Rollback());
            Assert.False(db.TransactionStatus);
            Assert.Equal(9, db.Rollback());
            Assert.Equal(0, db.BeginTransaction());
            // The log table starts empty in the sample, so this committed row is its only row. The
            // final group_concat of "added,changed" shows this.
            db.ExecuteNonQuery("INSERT INTO log VALUES ('kept')");
            Assert.Equal(0, db.Commit());

            // ExecuteReaderOriginal returns the provider's own SQLiteDataReader without the
            // wrapper.
            System.Data.SQLite.SQLiteDataReader original = db.ExecuteReaderOriginal("SELECT COUNT(*) FROM item");
            Assert.True(original.Read());
            Assert.Equal(3L, original.GetInt64(0));

            // ROWID is selected as its own first column, so the table's columns are ROWID then
            // msg. That is why the added row is (null, "added").
            string sql = "SELECT ROWID AS ROWID, * FROM log";
            DataTable table = db.GetDataTable(sql, "log");
            Assert.Equal("kept", table.Rows[0]["msg"]);
            table.Rows[0]["msg"] = "changed";
            table.Rows.Add(null, "added");
            // SetDataTable returns false when the write succeeds. The second test shows it
            // returning true on a constraint error.
            Assert.False(db.SetDataTable(sql, table));
            db.CloseDataBaes();
            Assert.False(db.ConnectStatus);
            // Read through a separate connection after closing. The inner ORDER BY fixes the order
            // of the concatenation.
            Assert.Equal("added,changed", Db.Scalar(path, "SELECT group_concat(msg) FROM (SELECT msg FROM log ORDER BY msg)"));
            Assert.Equal(9L, Db.Scalar(path, "SELECT qty FROM item WHERE id = 1"));
        }

        [Fact]
        public void DataBaseReportsErrorsMissingFilesAndNullMarkers()
        {
            // A missing path leaves the object unconnected, and no file is created for it.
            Assert.False(new NtDataBase(Path.Combine(dir, "missing.db")).ConnectStatus);
            Assert.False(File.Exists(Path.Combine(dir, "missing.db")));
            File.WriteAllText(Path.Combine(dir, "text.db"), new string('x', 200));
            // 200 bytes of text are not a database, so connecting fails here too.
            Assert.False(new NtDataBase(Path.Combine(dir, "text.db")).ConnectStatus);
            Assert.False(new NtDataBase(Db.Create(dir, "empty.db", "")).CheckDBFile());

            // Column e is UNIQUE and already holds 1. The row added further down reuses 1 to force
            // a constraint error.
            NtDataBase db = new NtDataBase(Db.Create(dir, "n.db", "CREATE TABLE n(a INTEGER, b TEXT, c REAL, d BLOB, e INTEGER UNIQUE); INSERT INTO n VALUES (NULL, NULL, NULL, NULL, 1);"));
            Exception ex = null;
            // The in-memory run uses an empty database, so even a valid SELECT on n fails with no
            // such table. True means it failed, and ex holds the reason.
            Assert.True(db.CheckExecuteSQLInMemory("SELECT * FROM n", ref ex));
            Assert.Contains("no such table", ex.Message);

            NtDataReader reader = db.ExecuteReader("SELECT a, b, c, d FROM n");
            Assert.True(reader.Read());
            Assert.True(reader.IsDBNull(0));
            // On a NULL column the typed getters return markers instead of throwing. These are the
            // minimum of each numeric type, 0 for byte, false, -1 for decimal, DateTime.MinValue,
            // Guid.Empty, '\0', an empty string, and null from GetValue.
            Assert.Equal(Int64.MinValue, reader.GetInt64(0));
            Assert.Equal(Int32.MinValue, reader.GetInt32(0));
            Assert.Equal(Int16.MinValue, reader.GetInt16(0));
            Assert.Equal((byte)0, reader.GetByte(0));
            Assert.False(reader.GetBoolean(0));
            Assert.Equal(-1m, reader.GetDecimal(0));
            Assert.Equal(Double.MinValue, reader.GetDouble(2));
            Assert.Equal(float.MinValue, reader.GetFloat(2));
            Assert.Equal(DateTime.MinValue, reader.GetDateTime(1));
            Assert.Equal(Guid.Empty, reader.GetGuid(1));
            Assert.Equal('\0', reader.GetChar(1));
            Assert.Equal("", reader.GetString(1));
            Assert.Equal("", reader.GetCnvString(1));
            Assert.Null(reader.GetValue(3));
            // An ordinal out of range reads as null with an empty name, not as an error.
            Assert.True(reader.IsDBNull(99));
            Assert.Equal("", reader.GetName(99));
            Assert.False(reader.Read());
            // A reader built with no statement has no fields and no rows.
            Assert.Equal(0, new NtDataReader().FieldCount);
            Assert.False(new NtDataReader().HasRows);

            // A constraint error makes SetDataTable report true; the rows stay as they were.
            string sql = "SELECT ROWID AS ROWID, * FROM n";
            DataTable table = db.GetDataTable(sql, "n");
            // The values are ROWID, a, b, c, d and e. Here e = 1 repeats the existing row.
            table.Rows.Add(null, 5, "x", 1.5, null, 1);
            Assert.True(db.SetDataTable(sql, table));
            // A failing query gives an empty table, not null or an exception.
            Assert.Equal(0, db.GetDataTable("SELECT * FROM nosuch", "x").Rows.Count);
            // Dispose also closes the connection.
            db.Dispose();
            Assert.False(db.ConnectStatus);
        }

        [Fact]
        public void SqlIndentLaysOutQueriesAndLeavesCreateAndDropAlone()
        {
            NtSql sql = new NtSql();
            // Keywords keep the case they were typed in, so the Replace calls only uppercase them
            // for the comparison. Each clause keyword gets its own line, list items go on indented
            // lines with a leading comma, and operators get spaces, so a=1 becomes a = 1.
            Assert.Equal("SELECT\r\n    a\r\n,   b\r\nFROM\r\n    t\r\nWHERE\r\n    a = 1\r\n", sql.SQLIndent("select a,b\nfrom t where a=1").Replace("select", "SELECT").Replace("from", "FROM").Replace("where", "WHERE"));
            // UPDATE keeps the table and SET on its first line.
            Assert.Equal("UPDATE t SET\r\n    a = 1\r\nWHERE\r\n    b = 2\r\n", sql.SQLIndent("UPDATE t SET a=1 WHERE b=2"));
            Assert.Equal("create table t(a)", sql.SQLIndent("create table t(a)"));
            // Text that contains DROP, even after another statement, comes back untouched, the
            // SELECT included.
            Assert.Equal("SELECT 1;\n DROP TABLE t", sql.SQLIndent("SELECT 1;\n DROP TABLE t"));
            Assert.Equal("", sql.SQLIndent(""));

            // Comments and quoted text stay as written, comparison operators stay whole.
            Assert.Equal("SELECT\r\n    a\r\n-- note\r\nFROM\r\n    t\r\nWHERE\r\n    b = 'x, (y)=z  w'\r\nAND c <= 1\r\n",
                sql.SQLIndent("SELECT a -- note\nFROM t WHERE b = 'x, (y)=z  w' AND c <= 1"));
            // Inside parentheses nothing is indented. DISTINCT after COUNT( breaks the line, and
            // FROM stays on the line of the closing parenthesis.
            Assert.Equal("SELECT\r\nCOUNT( DISTINCT\r\na) FROM\r\n    t\r\n", sql.SQLIndent("SELECT COUNT(DISTINCT a) FROM t"));
            // HAVING starts its own line, like AND, but keeps its condition on that line.
            Assert.Equal("SELECT\r\n    a\r\nFROM\r\n    t\r\nGROUP BY\r\n    a\r\nHAVING n > 1\r\n", sql.SQLIndent("SELECT a FROM t GROUP BY a HAVING n > 1"));
            // Empty text gives empty text, and null gives null.
            Assert.Null(sql.SQLIndent(null));
        }

        [Fact]
        public void SqlColouringMarksKeywordsFunctionsAndComments()
        {
            using (Form form = new Form())
            {
                // Coloured before it is shown, as the program's schema and template boxes are.
                NtRichTextBox box = new NtRichTextBox();
                box.Text = "SELECT MAX(a) FROM t -- note\r\n";
                // The box is passed by ref and coloured before it is added to any form.
                new NtSql().ChangeRichTextBoxColorSQL(ref box);
                form.Controls.Add(box);
                form.Show();
                Application.DoEvents();
                // Selecting one character and reading SelectionColor gives the colour at that
                // offset. Offset 0 is in SELECT, 7 in MAX, 11 is the a inside the parentheses, and
                // 22 is in the comment.
                Func<int, System.Drawing.Color> colorAt = i => { box.Select(i, 1); return box.SelectionColor; };
                Assert.Equal(System.Drawing.Color.Blue.ToArgb(), colorAt(0).ToArgb());
                Assert.Equal(System.Drawing.Color.Peru.ToArgb(), colorAt(7).ToArgb());
                Assert.Equal(System.Drawing.Color.Black.ToArgb(), colorAt(11).ToArgb());
                Assert.Equal(System.Drawing.Color.Green.ToArgb(), colorAt(22).ToArgb());
                // Colouring leaves the words as written. TrimEnd keeps the check independent of
                // how the trailing line break is stored.
                Assert.Equal("SELECT MAX(a) FROM t -- note", box.Text.TrimEnd());
            }
        }

        [Fact]
        public void SettingsFileRoundTripsAndReportsAMissingOrBrokenFile()
        {
            NtXML missing = new NtXML();
            // With no SMS.xml in the fresh folder, ReadXML returns an empty list and sets
            // NO_FILE_ERR instead of throwing.
            Assert.Empty(missing.ReadXML());
            Assert.Equal(NtXML.XML_ERR_STATUS.NO_FILE_ERR, missing.XmlErrStatus);

            // Each XML_DATA carries a DataType and one filled section. The writer takes them as a
            // list, and they read back in the same order.
            ArrayList data = new ArrayList();
            NtXML.XML_DATA db = new NtXML.XML_DATA();
            db.DataType = NtXML.XML_DATA_TYPE.FileInfo;
            db.FileInfo.strDBAlias = "別名";
            db.FileInfo.strDBFile = "/data/a.db";
            data.Add(db);
            NtXML.XML_DATA window = new NtXML.XML_DATA();
            window.DataType = NtXML.XML_DATA_TYPE.WindowInfo;
            window.WindowInfo.MainWindowSizeWidth = "640";
            window.WindowInfo.MainWindowState = "Maximized";
            window.WindowInfo.SplitContainer3SplitterDistance = "77";
            data.Add(window);
            NtXML.XML_DATA option = new NtXML.XML_DATA();
            option.DataType = NtXML.XML_DATA_TYPE.OptionInfo;
            option.OptionInfo.DataGridVewUseFilter = "True";
            option.OptionInfo.DataGridVewEnterRightMove = "False";
            data.Add(option);
            NtXML xml = new NtXML();
            xml.WriteXML(data);
            Assert.Equal(NtXML.XML_ERR_STATUS.NO_ERR, xml.XmlErrStatus);

            NtXML.XML_DATA[] read = new NtXML().ReadXML().Cast<NtXML.XML_DATA>().ToArray();
            Assert.Equal("FileInfo,WindowInfo,OptionInfo", string.Join(",", read.Select(r => r.DataType)));
            Assert.Equal("別名", read[0].FileInfo.strDBAlias);
            Assert.Equal("/data/a.db", read[0].FileInfo.strDBFile);
            Assert.Equal("640", read[1].WindowInfo.MainWindowSizeWidth);
            Assert.Equal("Maximized", read[1].WindowInfo.MainWindowState);
            Assert.Equal("77", read[1].WindowInfo.SplitContainer3SplitterDistance);
            // A field that was never set reads back as an empty string, not null.
            Assert.Equal("", read[1].WindowInfo.MainWindowPosX);
            Assert.Equal("True", read[2].OptionInfo.DataGridVewUseFilter);
            Assert.Equal("False", read[2].OptionInfo.DataGridVewEnterRightMove);

            // A file cut off part way gives the blocks closed before the break and SYSTEM_ERR.
            string text = File.ReadAllText("SMS.xml");
            File.WriteAllText("SMS.xml", text.Substring(0, text.IndexOf("<Option_Info>")));
            NtXML broken = new NtXML();
            // The file section and the window section come before the cut, so these two are the
            // blocks returned.
            Assert.Equal(2, broken.ReadXML().Count);
            Assert.Equal(NtXML.XML_ERR_STATUS.SYSTEM_ERR, broken.XmlErrStatus);
        }

        [Fact]
        public void FileHelpersMarkFoldersCreateThemAndDeleteFiles()
        {
            NtFile file = new NtFile();
            // A backslash is added only when the text does not already end in one. Null passes
            // through.
            Assert.Equal("abc\\", file.AddYenMark("abc"));
            Assert.Equal("abc\\", file.AddYenMark("abc\\"));
            Assert.Null(file.AddYenMark(null));

            string target = Path.Combine(dir, "x", "y", "z.db");
            // CreateDirectory takes a file path and makes only its folder chain, here x and then
            // y, not a folder named after the file.
            file.CreateDirectory(target);
            Assert.True(Directory.Exists(Path.Combine(dir, "x", "y")));
            Assert.False(Directory.Exists(target));

            string existing = Path.Combine(dir, "del.txt");
            File.WriteAllText(existing, "x");
            Assert.Equal(NtFile.ERR_STATUS.NO_ERR, file.DeleteFile(existing));
            Assert.False(File.Exists(existing));
            // Deleting a file that is already gone is not an error.
            Assert.Equal(NtFile.ERR_STATUS.NO_ERR, file.DeleteFile(existing));
            // An IOException (here a name too long) is returned as in use.
            Assert.Equal(NtFile.ERR_STATUS.USE_PROCESS_ERR, file.DeleteFile(Path.Combine(dir, new string('n', 300))));
            // A name that holds a NUL character fails in another way and comes back as SYSTEM_ERR.
            Assert.Equal(NtFile.ERR_STATUS.SYSTEM_ERR, file.DeleteFile("bad\0name"));
        }

        [Fact]
        public void ListViewSorterComparesAsTextNumberOrDateAndFlipsItsOrder()
        {
            ListViewItem a = new ListViewItem(new[] { "b", "10", "2024/01/02" });
            ListViewItem b = new ListViewItem(new[] { "a", "9", "2023/12/31" });
            ListViewItemComparer sorter = new ListViewItemComparer(0, SortOrder.Ascending, ListViewItemComparer.ComparerMode.String);
            // In String mode "b" sorts after "a", so the compare is positive while ascending.
            Assert.True(sorter.Compare(a, b) > 0);
            // Setting Column to the column already sorted flips the order, and the same compare
            // turns negative.
            sorter.Column = 0;
            Assert.Equal(SortOrder.Descending, sorter.Order);
            Assert.True(sorter.Compare(a, b) < 0);
            // Moving to another column keeps the current order.
            sorter.Column = 1;
            Assert.Equal(SortOrder.Descending, sorter.Order);

            // ColumnModes gives one mode per column index. With Integer for column 1, 10 is
            // greater than 9, where as text "10" would sort before "9".
            sorter.ColumnModes = new[] { ListViewItemComparer.ComparerMode.String, ListViewItemComparer.ComparerMode.Integer, ListViewItemComparer.ComparerMode.DateTime };
            sorter.Order = SortOrder.Ascending;
            Assert.True(sorter.Compare(a, b) > 0);
            // The per-column modes leave Mode itself unchanged.
            Assert.Equal(ListViewItemComparer.ComparerMode.String, sorter.Mode);
            sorter.Column = 2;
            // Column 2 compares as dates, and 2024/01/02 comes after 2023/12/31.
            Assert.True(sorter.Compare(a, b) > 0);
            // A column beyond the modes sorts by Mode, not by the mode of the column sorted before it.
            sorter.ColumnModes = new[] { ListViewItemComparer.ComparerMode.String, ListViewItemComparer.ComparerMode.Integer };
            sorter.Column = 1;
            // A positive result here shows column 1 still uses Integer, because as text "10" would
            // come first.
            Assert.True(sorter.Compare(a, b) > 0);
            sorter.Column = 2;
            // As text, 2024/01/02 also sorts after 2023/12/31, so Mode gives the same sign here.
            Assert.True(sorter.Compare(a, b) > 0);
            sorter.Order = SortOrder.None;
            // With Order set to None, every pair compares as equal.
            Assert.Equal(0, sorter.Compare(a, b));

            using (Form form = new Form())
            {
                ListView view = new ListView();
                form.Controls.Add(view);
                form.Show();
                view.Items.AddRange(new[] { a, b, new ListViewItem(new[] { "c", "100", "2020/01/01" }) });
                view.ListViewItemSorter = new ListViewItemComparer(1, SortOrder.Ascending, ListViewItemComparer.ComparerMode.Integer);
                view.Sort();
                // Sorting the view through the comparer orders column 1 by number: 9, 10, 100.
                Assert.Equal(new[] { "9", "10", "100" }, view.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
            }
        }
    }
}
