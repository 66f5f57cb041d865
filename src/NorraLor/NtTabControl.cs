/*
 * A tab control that carries its own database connection, table name and database file path as
 * public fields, which the form reads back when it rebuilds a table tab.
 */
using System.Windows.Forms;

namespace FenbeLia.NorraLor
{
    /// <summary>
    /// データベースとテーブルの情報を持つタブコントロール
    /// </summary>
    public class NtTabControl : TabControl
    {
        /// <summary>データベース接続</summary>
        public NtDataBase.NtDataBase ntDataBase;
        /// <summary>テーブル名</summary>
        public string strTableName;
        /// <summary>データベースファイルのパス</summary>
        public string strDBFilePash;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NtTabControl()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="strDBFilePash">データベースファイルのパス</param>
        public NtTabControl(string strDBFilePash)
        {
            // Only the path is set here; ntDataBase and strTableName stay null until a caller
            // assigns them.
            this.strDBFilePash = strDBFilePash;
        }
    }
}
