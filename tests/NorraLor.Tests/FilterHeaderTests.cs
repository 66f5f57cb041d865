/*
 * Builds a settings document with the filter option on, opens the sample item table through the
 * main window host, and checks that every column header has become an auto-filter header cell. It
 * then clicks the drop-down mark of the name header and reads the filter menu from the cell's
 * private field. Next it picks a value and checks that only the matching rows remain. Finally it
 * picks the first entry and checks that all three rows come back.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DataGridViewAutoFilter;
using FenbeLia.NorraLor;
using Xunit;

namespace NorraLor.Tests
{
    /// <summary>With the filter option on, a data column's header lists its values and filters by one.</summary>
    public class FilterHeaderTests
    {
        [Fact]
        public void PickingAValueInAHeaderFiltersTheRowsAndAllShowsThemAgain()
        {
            string dir = Path.Combine(Path.GetTempPath(), "norralor-filter");
            Directory.CreateDirectory(dir);
            // The folder has a fixed name shared by every run, so the old database is deleted
            // first and Db.Create starts again from the sample.
            File.Delete(Path.Combine(dir, "f.db"));
            string db = Db.Create(dir, "f.db", Db.Sample);
            // The database file path goes into DB_File unescaped, and DataGridViewUseFilter set to
            // True is what turns the headers into filter cells.
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><SMS_Data><DB_Info><DB_Alias>f</DB_Alias><DB_File>" + db + "</DB_File></DB_Info>"
                + "<Option_Info><DataGridViewUseFilter>True</DataGridViewUseFilter><DataGridViewEnterRightMove>False</DataGridViewEnterRightMove></Option_Info></SMS_Data>";
            using (MainHost host = new MainHost(xml))
            {
                NtDataGridView grid = TableTabTests.DataGrid(host.OpenTable("item"));
                Assert.All(grid.Columns.Cast<DataGridViewColumn>(), c => Assert.IsType<DataGridViewAutoFilterColumnHeaderCell>(c.HeaderCell));

                // A click on the mark at the right of the header.
                DataGridViewColumnHeaderCell header = grid.Columns["name"].HeaderCell;
                // Row index -1 gives the header's rectangle. The click lands 4 pixels in from its
                // right edge and 5 down.
                System.Drawing.Rectangle rect = grid.GetCellDisplayRectangle(header.ColumnIndex, -1, false);
                // OnMouseClick is protected, so it is reached by reflection and raised as a real
                // left click would raise it.
                typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid,
                    new object[] { new MouseEventArgs(MouseButtons.Left, 1, rect.Right - 4, rect.Top + 5, 0) });
                ContextMenuStrip list = (ContextMenuStrip)typeof(DataGridViewAutoFilterColumnHeaderCell).GetField("cmsFilter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(header);
                Assert.Equal(new[] { "(すべて)", "apple", "banana" }, list.Items.Cast<ToolStripItem>().Select(i => i.Text));

                list.Items[1].PerformClick();
                // DoEvents lets the filter take effect before the rows are read. The row kept for
                // new input is skipped in both checks.
                Application.DoEvents();
                Assert.Equal(new[] { "apple", "apple" }, Enumerable.Range(0, grid.RowCount).Where(i => !grid.Rows[i].IsNewRow).Select(i => grid["name", i].Value));
                list.Items[0].PerformClick();
                Application.DoEvents();
                Assert.Equal(3, Enumerable.Range(0, grid.RowCount).Count(i => !grid.Rows[i].IsNewRow));
                list.Close();
            }
        }
    }
}
