/*
 * Test helpers that drive the program's main form inside the test process and reach its private
 * members by reflection. MainHost gives each instance its own temporary directory, makes it the
 * current directory, and can seed SMS.xml there. It then shows frmMain and pumps the message loop
 * after every reflected call. Ui.WithDialogs runs an action while a 50 ms timer answers each new
 * modal form, in order, with scripted answers built from Yes/No/Ok/Cancel, File and Own. The
 * current directory is shared by the whole process, so parallel test runs are switched off below.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenbeLia.NorraLor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorraLor.Tests
{
    /// <summary>
    /// Shows frmMain with a fresh temporary working directory, and calls its private members.
    /// The form is never closed: its FormClosing ends the process.
    /// </summary>
    internal sealed class MainHost : IDisposable
    {
        public readonly string Dir;
        public readonly frmMain Form;
        /// <summary>
        /// Current directory from before construction, restored by Dispose because the setting is
        /// process-wide.
        /// </summary>
        private readonly string oldDir;

        static MainHost()
        {
            // Mono's file dialogs start in the Desktop folder and refuse a typed path when it is missing
            if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)))
            {
                string desktop = Path.Combine(Path.GetTempPath(), "norralor-desktop");
                Directory.CreateDirectory(desktop);
                // Runs only when the Desktop folder is missing, and once per process, since this
                // is the static constructor.
                Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktop);
            }
        }

        public MainHost(string smsXml = null)
        {
            oldDir = Directory.GetCurrentDirectory();
            // The "N" format gives 32 hex digits with no dashes, so every host gets a distinct
            // folder name.
            Dir = Path.Combine(Path.GetTempPath(), "norralor-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Directory.SetCurrentDirectory(Dir);
            if (smsXml != null)
            {
                // Written before the form is constructed, so the file already exists in the
                // working directory when frmMain starts.
                File.WriteAllText("SMS.xml", smsXml);
            }
            Form = new frmMain();
            Form.Show();
            // Handles the messages queued by Show before the caller starts calling into the form.
            Application.DoEvents();
        }

        public string PathOf(string name) { return Path.Combine(Dir, name); }

        public object Call(string method, params object[] args)
        {
            // Picks the first non-public instance method with that name and argument count whose
            // parameters each take a null, a matching instance or any by-ref argument. For
            // example, Click passes (Form, EventArgs.Empty), which fits an (object, EventArgs)
            // handler. First throws if nothing matches.
            MethodInfo mi = typeof(frmMain).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length
                    && m.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i]) || p.ParameterType.IsByRef).All(b => b));
            // Exceptions raised by the handler arrive wrapped in TargetInvocationException, and
            // by-ref results are written back into args.
            object ret = mi.Invoke(Form, args);
            Application.DoEvents();
            return ret;
        }

        /// <summary>Calls an event handler with an empty EventArgs.</summary>
        public void Click(string handler) { Call(handler, Form, EventArgs.Empty); }

        public T Get<T>(string field)
        {
            // Throws NullReferenceException when no such field exists and InvalidCastException
            // when T does not fit its value.
            return (T)typeof(frmMain).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);
        }

        public ListView DBList { get { return Get<ListView>("lvwDBFile"); } }
        public ListView TableList { get { return Get<ListView>("lvwTableName"); } }
        public NtTabControl TabMain { get { return Get<NtTabControl>("tabMain"); } }
        public NtTabControl TabProcInfo { get { return Get<NtTabControl>("tabProcInfo"); } }

        /// <summary>Registers a database through the File menu, answering the dialogs.</summary>
        public void Register(string dbPath, string alias)
        {
            // Answers go in the order the dialogs appear: the file dialog gets dbPath, then
            // frmRename gets the alias and OK.
            Ui.WithDialogs(() => Click("mnuOpenDBFile_Click"), Ui.File(dbPath), Ui.Own<frmRename>(f => { Ui.Set(f, "txtDBName", alias); Ui.Press(f, "btnOK_Click"); }));
        }

        /// <summary>Opens a table of the selected database as the user does (Enter on the table list).</summary>
        public NtTabControl OpenTable(string table)
        {
            // Throws if no item carries that text, and selects only the first match.
            TableList.Items.Cast<ListViewItem>().First(i => i.Text == table).Selected = true;
            Call("lvwTableName_KeyDown", TableList, new KeyEventArgs(Keys.Enter));
            // Returns the first direct NtTabControl child of whichever tab is selected after the
            // Enter key has been handled.
            return (NtTabControl)TabMain.SelectedTab.Controls.Cast<Control>().First(c => c is NtTabControl);
        }

        public void Dispose()
        {
            // A delegate rebuilt for the same target and method compares equal to the one already
            // subscribed, so this detaches the handler before Dispose.
            Form.FormClosing -= (FormClosingEventHandler)Delegate.CreateDelegate(typeof(FormClosingEventHandler), Form, "frmMain_FormClosing");
            Form.Dispose();
            Application.DoEvents();
            Directory.SetCurrentDirectory(oldDir);
            // A leftover locked file leaves the folder in place instead of failing the test.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Answers the modal dialogs that a call shows, in order, from a timer on the UI thread.
    /// </summary>
    internal static class Ui
    {
        /// <summary>
        /// The timer runs on the UI thread, and a modal dialog runs its own nested message loop, so
        /// ticks still fire while act is blocked inside a dialog.
        /// </summary>
        public static List<string> WithDialogs(Action act, params Action<Form>[] answers)
        {
            List<string> seen = new List<string>();
            HashSet<Form> done = new HashSet<Form>();
            int next = 0;
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // done keeps a dialog from being answered twice while it stays visible after its
                // DialogResult is set.
                Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible && !done.Contains(f));
                if (dlg == null)
                {
                    return;
                }
                done.Add(dlg);
                FieldInfo text = dlg.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                // Records the message box text when the form has that private field, otherwise the
                // form's type name, for the failure message.
                seen.Add(text != null ? (string)text.GetValue(dlg) : dlg.GetType().Name);
                if (next < answers.Length)
                {
                    answers[next++](dlg);
                }
                else
                {
                    // Dialogs beyond the scripted answers are cancelled so act can return.
                    dlg.DialogResult = DialogResult.Cancel;
                }
            };
            timer.Start();
            try
            {
                act();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            // Fails only when fewer dialogs appeared than answers were given. For example, two
            // answers and one dialog give "dialogs answered 1 of 2". Extra, cancelled dialogs
            // still pass.
            Assert.True(next == answers.Length, "dialogs answered " + next + " of " + answers.Length + ": " + string.Join(" | ", seen));
            return seen;
        }

        public static readonly Action<Form> Yes = f => f.DialogResult = DialogResult.Yes;
        public static readonly Action<Form> No = f => f.DialogResult = DialogResult.No;
        public static readonly Action<Form> Ok = f => f.DialogResult = DialogResult.OK;
        public static readonly Action<Form> Cancel = f => f.DialogResult = DialogResult.Cancel;

        /// <summary>Types a path into Mono's file dialog and presses Open / Save.</summary>
        public static Action<Form> File(string path)
        {
            return f =>
            {
                // The Mono dialog form keeps its FileDialog in the private field owner, and the
                // path is typed into that dialog's file name box.
                object dialog = f.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                Type t = typeof(FileDialog);
                ((ComboBox)t.GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).Text = path;
                // Later: an overwrite question would otherwise block this answer.
                Later(() => t.GetMethod("OnClickOpenSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { null, EventArgs.Empty }));
            };
        }

        /// <summary>Acts on one of the program's own dialogs.</summary>
        public static Action<Form> Own<T>(Action<T> act) where T : Form
        {
            // Throws InvalidCastException if the dialog at this position is a different form type,
            // so the answer order must match the dialogs.
            return f => act((T)f);
        }

        public static T Get<T>(Form f, string field)
        {
            return (T)f.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
        }

        public static void Set(Form f, string control, string text)
        {
            Get<Control>(f, control).Text = text;
        }

        /// <summary>Runs an action from the message loop, after the current answer has returned.</summary>
        public static void Later(Action act)
        {
            Timer once = new Timer();
            once.Interval = 10;
            // Stops and disposes itself first, so act runs exactly once even if it takes longer
            // than the interval.
            once.Tick += delegate { once.Stop(); once.Dispose(); act(); };
            once.Start();
        }

        public static void Press(Form f, string handler)
        {
            // Expects an (object, EventArgs) handler and passes the form as its sender.
            f.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { f, EventArgs.Empty });
        }

        /// <summary>
        /// Yields lazily in pre-order, each control before its descendants.
        /// </summary>
        public static IEnumerable<Control> All(Control root)
        {
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (Control d in All(c))
                {
                    yield return d;
                }
            }
        }
    }
}
