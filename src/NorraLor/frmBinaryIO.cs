/*
 * Builds in code a small dialog for a binary cell value. The caller sets CellData to a byte[] or
 * DBNull, and the dialog shows its size on Load. The user can replace the data from a file or save
 * the current bytes to one. Cancel starts true, so closing by the cancel button, Escape or the
 * close box leaves it true; only OK clears it before closing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using FenbeLia.RenbeNex;

namespace FenbeLia.NorraLor
{
    /// <summary>
    /// バイナリ(BLOB)セルの入出力画面
    /// </summary>
    public class frmBinaryIO : Form
    {
        /// <summary>セルの値(byte[] または DBNull、入力値・結果)</summary>
        public object CellData;
        /// <summary>キャンセルされたか</summary>
        public bool Cancel = true;

        private Label lblSize;
        private Button btnSave;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public frmBinaryIO()
        {
            lblSize = new Label();
            lblSize.Location = new Point(12, 20);
            lblSize.AutoSize = true;

            Button btnLoad = new Button();
            btnLoad.Text = "読込(&L)";
            btnLoad.Location = new Point(12, 50);
            btnLoad.Click += new EventHandler(btnLoad_Click);

            btnSave = new Button();
            btnSave.Text = "保存(&S)";
            btnSave.Location = new Point(93, 50);
            btnSave.Click += new EventHandler(btnSave_Click);

            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.Location = new Point(156, 95);
            // OK has no DialogResult; btnOK_Click clears Cancel and closes the form itself.
            btnOK.Click += new EventHandler(btnOK_Click);

            Button btnCancel = new Button();
            btnCancel.Text = "キャンセル";
            btnCancel.Location = new Point(237, 95);
            // The DialogResult closes the form without touching the Cancel field, and CancelButton
            // also maps Escape to this button.
            btnCancel.DialogResult = DialogResult.Cancel;

            this.Text = "バイナリデータ";
            this.ClientSize = new Size(324, 130);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.CancelButton = btnCancel;
            this.Controls.AddRange(new Control[] { lblSize, btnLoad, btnSave, btnOK, btnCancel });
            // The size is shown on Load, so a CellData value set after construction and before
            // showing is the one displayed.
            this.Load += new EventHandler(frmBinaryIO_Load);
        }

        private void frmBinaryIO_Load(object sender, EventArgs e)
        {
            DispSize();
        }

        /// <summary>
        /// データサイズを表示し、データが無ければ保存できなくする
        /// </summary>
        private void DispSize()
        {
            // Anything other than a byte[] (DBNull or null) counts as no data; the size uses digit
            // grouping, e.g. 1234567 shows as 1,234,567.
            byte[] btData = CellData as byte[];
            lblSize.Text = (btData == null) ? "データなし" : "サイズ：" + btData.Length.ToString("#,0") + " バイト";
            // Disabled when there is no data, so the cast to byte[] in btnSave_Click runs only
            // when CellData holds bytes.
            btnSave.Enabled = (btData != null);
        }

        private void btnLoad_Click(object sender, EventArgs e)
        {
            try
            {
                using (OpenFileDialog OFD = new OpenFileDialog())
                {
                    OFD.Title = "読み込むファイル";
                    OFD.Filter = "すべてのファイル|*.*";
                    if (OFD.ShowDialog(this) == DialogResult.OK)
                    {
                        // CellData is replaced only after a successful read; a failed read keeps
                        // the previous value and goes to the error path.
                        CellData = File.ReadAllBytes(OFD.FileName);
                        DispSize();
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with this class and method name, then tells the user.
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
                MessageBox.Show("ファイルを読み込めませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                using (SaveFileDialog SFD = new SaveFileDialog())
                {
                    SFD.Title = "保存するファイル";
                    SFD.Filter = "すべてのファイル|*.*";
                    if (SFD.ShowDialog(this) == DialogResult.OK)
                    {
                        File.WriteAllBytes(SFD.FileName, (byte[])CellData);
                    }
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
                MessageBox.Show("ファイルを保存できませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Cancel = false;
            this.Close();
        }
    }
}
