/*
 * Drives the option dialog from the main window host. It checks that OK pushes the Enter setting
 * into a grid that is already open, that Cancel leaves it unchanged, and that SaveXmlData writes
 * both options to the settings file. It also reads the labels of the version dialog. Finally, it
 * calls the grid's non-public key handler by reflection to follow where Enter moves the current
 * cell.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenbeLia.NorraLor;
using FenbeLia.RenbeNex;
using FenbeLia.SynoDor;
using Xunit;

namespace NorraLor.Tests
{
    /// <summary>Options, version and the Enter rule of NtDataGridView.</summary>
    public class OptionVersionTests
    {
        [Fact]
        public void OptionsAreSetInTheDialogReachOpenGridsAndAreKeptInTheSettingsFile()
        {
            using (MainHost host = new MainHost())
            {
                host.Register(Db.Create(host.Dir, "a.db", Db.Sample), "a");
                NtDataGridView grid = (NtDataGridView)Ui.All(host.OpenTable("item")).First(c => c is NtDataGridView);
                // A fresh host starts with Enter not moving right.
                Assert.False(grid.blnEnterRightMove);

                // The answer passed to Ui.WithDialogs fills in and confirms the option form that
                // the menu click opens.
                Ui.WithDialogs(() => host.Click("mnuOption_Click"), Ui.Own<frmOption>(f =>
                {
                    Ui.Get<CheckBox>(f, "chkUseFilter").Checked = true;
                    Ui.Get<CheckBox>(f, "chkEnterRightMove").Checked = true;
                    Ui.Press(f, "btnOK_Click");
                }));
                Assert.True(grid.blnEnterRightMove);

                // Cancel keeps what was set.
                Ui.WithDialogs(() => host.Click("mnuOption_Click"), Ui.Own<frmOption>(f =>
                {
                    // The dialog opens with the values set last time.
                    Assert.True(Ui.Get<CheckBox>(f, "chkUseFilter").Checked);
                    Ui.Get<CheckBox>(f, "chkEnterRightMove").Checked = false;
                    Ui.Cancel(f);
                }));
                Assert.True(grid.blnEnterRightMove);

                // The settings are written by calling SaveXmlData directly, then read back through
                // a new NtXML.
                host.Call("SaveXmlData");
                NtXML.XML_DATA option = new NtXML().ReadXML().Cast<NtXML.XML_DATA>().Single(x => x.DataType == NtXML.XML_DATA_TYPE.OptionInfo);
                Assert.Equal("True", option.OptionInfo.DataGridVewUseFilter);
                Assert.Equal("True", option.OptionInfo.DataGridVewEnterRightMove);
            }
        }

        [Fact]
        public void VersionInfoShowsTheNameAndVersion()
        {
            using (MainHost host = new MainHost())
            {
                string shown = null;
                Ui.WithDialogs(() => host.Click("mnuVersionInfo_Click"), f =>
                {
                    shown = string.Join(" ", Ui.All(f).OfType<Label>().Select(l => l.Text));
                    Ui.Ok(f);
                });
                Assert.Contains("NorraLor", shown);
                // The version is taken from SystemValue.APP_VERSION, so this check holds whatever
                // its value.
                Assert.Contains(SystemValue.APP_VERSION, shown);
            }
        }

        [Fact]
        public void EnterMovesRightThenToTheNextRowOnlyWhenSet()
        {
            using (Form form = new Form())
            {
                NtDataGridView grid = new NtDataGridView();
                grid.Columns.Add("a", "a");
                grid.Columns.Add("b", "b");
                grid.Columns.Add("c", "c");
                // Column b is hidden, so a move to the right must skip it.
                grid.Columns["b"].Visible = false;
                grid.Rows.Add(3);
                grid.AllowUserToAddRows = false;
                form.Controls.Add(grid);
                form.Show();
                MethodInfo key = typeof(NtDataGridView).GetMethod("ProcessDataGridViewKey", BindingFlags.Instance | BindingFlags.NonPublic);

                grid.blnEnterRightMove = true;
                grid.CurrentCell = grid[0, 0];
                key.Invoke(grid, new object[] { new KeyEventArgs(Keys.Enter) });
                // From column 0, the next visible cell to the right is column 2 in the same row.
                Assert.Equal(new[] { 2, 0 }, new[] { grid.CurrentCell.ColumnIndex, grid.CurrentCell.RowIndex });
                key.Invoke(grid, new object[] { new KeyEventArgs(Keys.Enter) });
                // From the last visible column, Enter wraps to column 0 of the next row.
                Assert.Equal(new[] { 0, 1 }, new[] { grid.CurrentCell.ColumnIndex, grid.CurrentCell.RowIndex });

                grid.blnEnterRightMove = false;
                key.Invoke(grid, new object[] { new KeyEventArgs(Keys.Enter) });
                // With the option off, Enter moves down one row and keeps the column.
                Assert.Equal(new[] { 0, 2 }, new[] { grid.CurrentCell.ColumnIndex, grid.CurrentCell.RowIndex });
            }
        }
    }
}
