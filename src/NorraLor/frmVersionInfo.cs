/*
 * A small About dialog showing the assembly name followed by SystemValue.APP_VERSION, with a
 * single OK button.
 */
using System.Drawing;
using System.Windows.Forms;
using FenbeLia.SynoDor;

namespace FenbeLia.NorraLor
{
    /// <summary>
    /// バージョン情報画面
    /// </summary>
    public class frmVersionInfo : Form
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public frmVersionInfo()
        {
            Label lblVersion = new Label();
            // The name is read from the assembly metadata at run time rather than from a fixed
            // string.
            lblVersion.Text = typeof(frmVersionInfo).Assembly.GetName().Name + "  " + SystemValue.APP_VERSION;
            lblVersion.Location = new Point(12, 20);
            lblVersion.AutoSize = true;

            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.Location = new Point(177, 60);
            btnOK.DialogResult = DialogResult.OK;

            this.Text = "バージョン情報";
            this.ClientSize = new Size(264, 95);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.AcceptButton = btnOK;
            // The same button is both accept and cancel button, so Enter and Esc each close the
            // dialog with DialogResult.OK.
            this.CancelButton = btnOK;
            this.Controls.AddRange(new Control[] { lblVersion, btnOK });
        }
    }
}
