/*
 * A modal dialog for entering or changing a database alias, checked against the aliases already
 * shown in a list view. Before showing it, the caller sets DBFileListView, the starting DBName,
 * and ListViewIdx, which is the row being renamed or -1 for a new entry. Load copies DBName into
 * the text box. OK trims the input and refuses an empty name or one equal to another row's text;
 * only then does it store the trimmed name in DBName, clear Cancel and close.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using FenbeLia.RenbeNex;

namespace FenbeLia.NorraLor
{
    /// <summary>
    /// データベース名(別名)の入力画面
    /// </summary>
    public class frmRename : Form
    {
        /// <summary>登録済みデータベースの一覧</summary>
        public ListView DBFileListView;
        /// <summary>名前を変更する行(新規は-1)</summary>
        public int ListViewIdx = -1;
        /// <summary>データベース名(入力値・結果)</summary>
        public string DBName;
        /// <summary>キャンセルされたか</summary>
        public bool Cancel = true;

        private TextBox txtDBName;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public frmRename()
        {
            Label lblDBName = new Label();
            lblDBName.Text = "データベース名";
            lblDBName.Location = new Point(12, 15);
            lblDBName.AutoSize = true;

            txtDBName = new TextBox();
            txtDBName.Location = new Point(12, 35);
            txtDBName.Size = new Size(300, 19);

            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.Location = new Point(156, 70);
            btnOK.Click += new EventHandler(btnOK_Click);

            Button btnCancel = new Button();
            btnCancel.Text = "キャンセル";
            btnCancel.Location = new Point(237, 70);
            btnCancel.DialogResult = DialogResult.Cancel;

            this.Text = "データベース名の設定";
            this.ClientSize = new Size(324, 105);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            this.Controls.AddRange(new Control[] { lblDBName, txtDBName, btnOK, btnCancel });
            this.Load += new EventHandler(frmRename_Load);
        }

        private void frmRename_Load(object sender, EventArgs e)
        {
            txtDBName.Text = DBName;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                string strName = txtDBName.Text.Trim();
                // A name of only spaces trims to empty and is refused here; the dialog stays open
                // for another try.
                if (string.IsNullOrEmpty(strName))
                {
                    MessageBox.Show("データベース名が入力されていません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // 自分以外の行に同じ名前があれば登録できない
                for (int i = 0; i < DBFileListView.Items.Count; i++)
                {
                    // Skipping ListViewIdx lets a row keep its own name, and with -1 no row is
                    // skipped, so a new alias must differ from every row. The comparison is exact
                    // and case-sensitive, so "Alias" and "alias" can both be registered.
                    if (i != ListViewIdx && DBFileListView.Items[i].Text == strName)
                    {
                        MessageBox.Show("同じ名前のデータベースが既に登録されています。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
                DBName = strName;
                Cancel = false;
                this.Close();
            }
            catch (Exception ex)
            {
                // After any exception the dialog stays open, and Cancel and DBName keep their
                // earlier values.
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
        }
    }
}
