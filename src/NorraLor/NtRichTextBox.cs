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
    }
}
