/*
 * A fixed-size modal dialog that edits two yes/no grid settings held in the public OptionInfo
 * record. The caller must set OptionInfo before showing the form, because the Load handler reads
 * its two string fields into the check boxes. OK writes the boxes back as bool strings, clears
 * Cancel and closes. The Cancel button or the window's close box leaves Cancel true and OptionInfo
 * unchanged, and the caller reads both after the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FenbeLia.RenbeNex;

namespace FenbeLia.NorraLor
{
    /// <summary>
    /// オプション設定画面
    /// </summary>
    public class frmOption : Form
    {
        /// <summary>オプションの内容(入力値・結果)</summary>
        public NtXML.OPTION_INFO OptionInfo;
        /// <summary>キャンセルされたか</summary>
        public bool Cancel = true;

        private CheckBox chkUseFilter;
        private CheckBox chkEnterRightMove;
        /// <summary>
        /// Used only by the Load handler; any stored value other than "True" in some letter case
        /// shows as unchecked.
        /// </summary>
        private NtString ntString = new NtString();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public frmOption()
        {
            chkUseFilter = new CheckBox();
            chkUseFilter.Text = "データグリッドの列ヘッダーでフィルターを使用する";
            chkUseFilter.Location = new Point(12, 12);
            chkUseFilter.AutoSize = true;

            chkEnterRightMove = new CheckBox();
            chkEnterRightMove.Text = "データグリッドでEnterキーを押したら右のセルへ移動する";
            chkEnterRightMove.Location = new Point(12, 40);
            chkEnterRightMove.AutoSize = true;

            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.Location = new Point(216, 78);
            // OK uses a Click handler, not a DialogResult, so the values are copied and Cancel is
            // cleared before the form closes.
            btnOK.Click += new EventHandler(btnOK_Click);

            Button btnCancel = new Button();
            btnCancel.Text = "キャンセル";
            btnCancel.Location = new Point(297, 78);
            // A DialogResult on the button closes the modal dialog without any handler, so Cancel
            // keeps its initial true.
            btnCancel.DialogResult = DialogResult.Cancel;

            this.Text = "オプション";
            this.ClientSize = new Size(384, 113);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            this.Controls.AddRange(new Control[] { chkUseFilter, chkEnterRightMove, btnOK, btnCancel });
            this.Load += new EventHandler(frmOption_Load);
        }

        private void frmOption_Load(object sender, EventArgs e)
        {
            chkUseFilter.Checked = ntString.StringToBool(OptionInfo.DataGridVewUseFilter);
            chkEnterRightMove.Checked = ntString.StringToBool(OptionInfo.DataGridVewEnterRightMove);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // 設定ファイルには "True" / "False" で保存する
            OptionInfo.DataGridVewUseFilter = chkUseFilter.Checked.ToString();
            OptionInfo.DataGridVewEnterRightMove = chkEnterRightMove.Checked.ToString();
            Cancel = false;
            this.Close();
        }
    }
}
