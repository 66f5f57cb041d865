/*
 * Extends RichTextBox with the state a query tab keeps: database path, SQL file path, connection
 * and the counter for result tabs. It adjusts three behaviours. RTF set before the handle exists
 * is kept and set again in OnHandleCreated, non-RTF saving writes the Lines through
 * File.WriteAllText, and height changes are ignored while the box is docked left or right.
 */
using System.Windows.Forms;

namespace FenbeLia.NorraLor
{
    /// <summary>
    /// クエリの接続先と保存先を持つリッチテキストボックス
    /// </summary>
    public class NtRichTextBox : RichTextBox
    {
        /// <summary>データベースファイルのパス</summary>
        public string pstrDBFilePash;
        /// <summary>SQLファイルのパス(未保存は空)</summary>
        public string pstrSQLFilePash = "";
        /// <summary>空の状態のRTFヘッダー</summary>
        public string pstrRTFHeader;
        /// <summary>データベース接続</summary>
        public NtDataBase.NtDataBase ntDataBase;
        /// <summary>次の結果タブの番号</summary>
        public int intChildTabCnt = 0;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NtRichTextBox()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pstrDBFilePash">データベースファイルのパス</param>
        public NtRichTextBox(string pstrDBFilePash)
        {
            this.pstrDBFilePash = pstrDBFilePash;
        }

        /// <summary>ハンドル作成前に設定されたRTF(Monoはハンドル作成時に色を失うため再設定する)</summary>
        private string strRtfBeforeHandle;

        /// <summary>RTF形式のテキスト</summary>
        public new string Rtf
        {
            get { return base.Rtf; }
            set
            {
                base.Rtf = value;
                // The copy is kept only when RTF is set before the handle exists; a later set
                // after creation clears it, so OnHandleCreated never restores older text.
                strRtfBeforeHandle = IsHandleCreated ? null : value;
            }
        }

        /// <summary>
        /// ハンドル作成時、その前に設定されたRTF(色付け)を設定し直す
        /// </summary>
        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);
            if (strRtfBeforeHandle != null)
            {
                // Cleared after use so that the text is applied only once.
                base.Rtf = strRtfBeforeHandle;
                strRtfBeforeHandle = null;
            }
        }

        /// <summary>
        /// ファイルへ保存する(テキスト形式は読込と同じUTF-8で保存する。MonoはASCIIで保存して日本語が失われるため)
        /// </summary>
        public new void SaveFile(string path, RichTextBoxStreamType fileType)
        {
            // Both RTF stream types go to the base method; every other type is written as text
            // below.
            if (fileType == RichTextBoxStreamType.RichText || fileType == RichTextBoxStreamType.RichNoOleObjs)
            {
                base.SaveFile(path, fileType);
                return;
            }
            // File.WriteAllText without an encoding writes UTF-8 without a byte order mark; the
            // lines are joined with the platform newline, so the last line has no trailing
            // newline.
            System.IO.File.WriteAllText(path, string.Join(System.Environment.NewLine, Lines));
        }

        /// <summary>
        /// 左右にドッキングしている時、高さはドッキングに任せて、Sizeの指定からは幅だけを使う
        /// (Monoではクエリ入力のResizeでSizeを設定するとレイアウトと交互にサイズ変更が続くため)
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // Any call that includes Height keeps the current height, e.g. a request for 300x500
            // on a left-docked box 400 high changes only the width to 300.
            if ((Dock == DockStyle.Left || Dock == DockStyle.Right) && (specified & BoundsSpecified.Height) != 0)
            {
                height = this.Height;
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }
    }
}
