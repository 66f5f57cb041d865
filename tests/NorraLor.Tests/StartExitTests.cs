/*
 * Checks the program's start, its exit and its error log. A start from an XML settings file must
 * restore the database list, the window layout and the options. An exit from the File menu must
 * write that file back. A failed database command must be appended to the log. The exit check runs
 * ChildProgram in a separate mono process inside a temporary directory, because the exit ends its
 * process; the file it writes is then read back with NtXML from that directory. SmsXml builds the
 * settings text that the first two tests share.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FenbeLia.NorraLor;
using FenbeLia.RenbeNex;
using Xunit;

namespace NorraLor.Tests
{
    public class StartExitTests
    {
        /// <summary>
        /// Builds the settings XML. The first DB_Info entry points at missingPath, so the start can
        /// be seen dropping it, and the second points at dbPath. One Window_Info and one
        /// Option_Info block follow, and the tests check their numbers after the start and after
        /// the exit.
        /// </summary>
        private static string SmsXml(string dbPath, string missingPath)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><SMS_Data>"
                + "<DB_Info><DB_Alias>gone</DB_Alias><DB_File>" + missingPath + "</DB_File></DB_Info>"
                + "<DB_Info><DB_Alias>sample</DB_Alias><DB_File>" + dbPath + "</DB_File></DB_Info>"
                + "<Window_Info><MainWindowSizeWidth>900</MainWindowSizeWidth><MainWindowSizeHeight>650</MainWindowSizeHeight>"
                + "<MainWindowPosX>20</MainWindowPosX><MainWindowPosY>30</MainWindowPosY><MainWindowState>Normal</MainWindowState>"
                + "<SplitContainer1SplitterDistance>260</SplitContainer1SplitterDistance><SplitContainer2SplitterDistance>300</SplitContainer2SplitterDistance>"
                + "<SplitContainer3SplitterDistance>120</SplitContainer3SplitterDistance></Window_Info>"
                + "<Option_Info><DataGridViewUseFilter>True</DataGridViewUseFilter><DataGridViewEnterRightMove>False</DataGridViewEnterRightMove></Option_Info>"
                + "</SMS_Data>";
        }

        [Fact]
        public void StartRestoresSettingsDropsLostFilesAndListsTheFirstDatabase()
        {
            string dir = Path.Combine(Path.GetTempPath(), "norralor-start");
            Directory.CreateDirectory(dir);
            // This temp directory is fixed and reused between runs, so any s.db left behind is
            // deleted before Db.Create makes the database.
            File.Delete(Path.Combine(dir, "s.db"));
            string db = Db.Create(dir, "s.db", Db.Sample);
            using (MainHost host = new MainHost(SmsXml(db, Path.Combine(dir, "missing.db"))))
            {
                Assert.EndsWith("Ver1.2.1", host.Form.Text);
                // Only the alias whose file exists is listed; the entry for missing.db is gone,
                // and the kept row's second column holds the file path.
                Assert.Equal(new[] { "sample" }, host.DBList.Items.Cast<ListViewItem>().Select(i => i.Text));
                Assert.Equal(db, host.DBList.Items[0].SubItems[1].Text);
                Assert.True(host.DBList.Items[0].Selected);
                // The tables of the first, selected database are listed by name, the view
                // included, with VIEW as its type in the second column.
                Assert.Equal(new[] { "item", "log", "sqlite_sequence", "v_item" }, host.TableList.Items.Cast<ListViewItem>().Select(i => i.Text));
                Assert.Equal("VIEW", host.TableList.Items[3].SubItems[1].Text);
                // The form size and the three splitter distances match Window_Info, and the filter
                // option matches Option_Info, read through a member fetched by name.
                Assert.Equal(new System.Drawing.Size(900, 650), host.Form.Size);
                Assert.Equal(260, host.Get<SplitContainer>("splitContainer1").SplitterDistance);
                Assert.Equal(300, host.Get<SplitContainer>("splitContainer2").SplitterDistance);
                Assert.Equal(120, host.Get<SplitContainer>("splitContainer3").SplitterDistance);
                Assert.Equal("True", host.Get<NtXML.OPTION_INFO>("optionInfo").DataGridVewUseFilter);
            }
        }

        [Fact]
        public void ExitFromTheFileMenuWritesTheSettingsFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "norralor-exit");
            Directory.CreateDirectory(dir);
            File.Delete(Path.Combine(dir, "SMS.xml"));
            string db = Db.Create(dir, "e.db", "CREATE TABLE IF NOT EXISTS t(a);");
            // The child starts with this settings file in its working directory, and its second
            // entry points at a path with no file.
            File.WriteAllText(Path.Combine(dir, "SMS.xml"), SmsXml(db, "/nowhere/x.db"));

            // The exit path ends its process (Environment.Exit), so it runs in a child process.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + typeof(StartExitTests).Assembly.Location + "\" exit");
            // The child reads SMS.xml from its working directory and writes it back there, which
            // is the temp directory.
            psi.WorkingDirectory = dir;
            psi.UseShellExecute = false;
            using (Process p = Process.Start(psi))
            {
                // Waits at most 60 seconds. Exit code 0 shows the menu's exit ended the process,
                // because ChildProgram exits with 3 if Application.Run returns instead.
                Assert.True(p.WaitForExit(60000));
                Assert.Equal(0, p.ExitCode);
            }

            NtXML xml = new NtXML();
            string old = Directory.GetCurrentDirectory();
            // ReadXML reads from the current directory, so the test switches to the temp directory
            // around the call and sets the old one back afterwards.
            Directory.SetCurrentDirectory(dir);
            System.Collections.ArrayList ary = xml.ReadXML();
            Directory.SetCurrentDirectory(old);
            NtXML.XML_DATA[] data = ary.Cast<NtXML.XML_DATA>().ToArray();
            // The written file holds three entries: the surviving database, the window and the
            // options. The lost database is not written back.
            Assert.Equal(3, data.Length);
            Assert.Equal("sample", data[0].FileInfo.strDBAlias);
            Assert.Equal(db, data[0].FileInfo.strDBFile);
            Assert.Equal("900", data[1].WindowInfo.MainWindowSizeWidth);
            Assert.Equal("260", data[1].WindowInfo.SplitContainer1SplitterDistance);
            Assert.Equal("True", data[2].OptionInfo.DataGridVewUseFilter);
        }

        [Fact]
        public void ACaughtFailureIsAppendedToTheLog()
        {
            using (MainHost host = new MainHost())
            {
                string db = Db.Create(host.Dir, "l.db", "CREATE TABLE t(a);");
                FenbeLia.NtDataBase.NtDataBase ntdb = new FenbeLia.NtDataBase.NtDataBase(db);
                // One command fails on syntax and one on a missing table. The test goes on after
                // both, so ExecuteNonQuery does not let these failures escape.
                ntdb.ExecuteNonQuery("SELEC nothing");
                ntdb.ExecuteNonQuery("DROP TABLE nope");
                string[] lines = File.ReadAllLines(host.PathOf("SMS.log"));
                // Each failure adds one log line with tab-separated fields naming the class and
                // the method, and each line starts with a yyyy/MM/dd HH:mm:ss stamp.
                Assert.Equal(2, lines.Count(l => l.Contains("\tNtDataBase\tExecuteNonQuery\t")));
                Assert.Contains("no such table: nope", File.ReadAllText(host.PathOf("SMS.log")));
                Assert.Matches(@"^\d{4}/\d{2}/\d{2} \d{2}:\d{2}:\d{2}", lines[0]);
            }
        }
    }

    /// <summary>Entry for the child process of the exit test: File > 終了 on a shown main form.</summary>
    public static class ChildProgram
    {
        [System.STAThread]
        public static void Main(string[] args)
        {
            frmMain form = new frmMain();
            // mnuEnd is a private field of the form, so it is read through reflection.
            ToolStripMenuItem mnuEnd = (ToolStripMenuItem)typeof(frmMain).GetField("mnuEnd", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form);
            // The click waits for Shown, so the exit runs on a form that is fully up and inside
            // the message loop.
            form.Shown += delegate { mnuEnd.PerformClick(); };
            Application.Run(form);
            // This is reached only if the form closed without ending the process; exit code 3 then
            // fails the parent test's check for 0.
            System.Environment.Exit(3);
        }
    }
}
