using System;

namespace FenbeLia.SynoDor
{
    /// <summary>
    /// フォーム上で使用する定数クラス。
    /// </summary>
    static public class SystemValue
    {
        //------------------------------------------------------
        // public field
        //------------------------------------------------------
        #region プログラム情報定数

        /// <summary>バージョン情報</summary>
        public const string APP_VERSION = "Ver1.2.1";

        /// <summary>ログファイル名</summary>
        public const string LOG_FILE_NAME = "SMS.log";

        #endregion プログラム情報定数

        #region 画面設定定数

        /// <summary>未入力色用設定値(RGB)</summary>
        static public readonly System.Drawing.Color NoInputRichTextBackColor
                                            = System.Drawing.Color.FromArgb(240, 236, 255);

        #endregion 画面設定定数

        #region データタイプ定数
        /// <summary>
        /// ***データタイプ表***
        ///                                              N       N      N—False
        /// SQLite型(string)|変換型(string)|S + 0/1 + 0/1|未入力|48データ|初期値|説明
        ///====================================================================================
        /// COUNTER         |Int64        |   0S0       |    123|     123|      0|
        /// AUTOINCREMENT   |Int64        |   1S1       |    123|     123|      1|
        /// IDENTITY        |Int64        |   0S0       |    123|     123|      0|
        /// LONG            |Int64        |   0S0       |    123|     123|      0|
        /// TINYINT         |Byte         |   0S0       |    123|     123|      0|
        /// INTEGER         |Int64        |   0S0       |    123|     123|      0|
        /// INT             |Int32        |   0S0       |    123|     123|      0|
        /// VARCHAR         |String       |   0S0       |    123|     123|      0|
        /// NVARCHAR        |String       |   0S0       |    123|     123|      0|
        /// CHAR            |String       |   0S0       |    123|     123|      0|
        /// NCHAR           |String       |   0S0       |    123|     123|      0|
        /// TEXT            |String       |   0S0       |    123|     123|      0|
        /// NTEXT           |String       |   0S0       |    123|     123|      0|
        /// STRING          |String       |   0S0       |    123|     123|      0|
        /// DOUBLE          |Double       |   0S0       |    123|     123|      0|
        /// FLOAT           |Double       |   0S0       |    123|     123|      0|
        /// REAL            |Single       |   0S0       |    123|     123|      0|
        /// BIT             |Boolean      |   0S0       |    123|     123|      1|
        /// YESNO           |Boolean      |   0S0       |    123|     123|      1|
        /// LOGICAL         |Boolean      |   0S0       |    123|     123|      1|
        /// BOOL            |Boolean      |   0S0       |    123|     123|      1|
        /// NUMERIC         |Decimal      |   0S0       |    123|     123|      0|
        /// DECIMAL         |Decimal      |   0S0       |    123|     123|      0|
        /// MONEY           |Decimal      |   0S0       |    123|     123|      0|
        /// CURRENCY        |Decimal      |   0S0       |    123|     123|      0|
        /// TIME            |DateTime     |   1S1       |    123|     123|      1| 
        /// DATE            |DateTime     |   1S1       |    123|     123|      1|
        /// TIMESTAMP       |DateTime     |   1S1       |    123|     123|      1|
        /// DATETIME        |DateTime     |   1S1       |    123|     123|      1|
        /// BLOB            |Binary       |   1S1       |    123|     123|      1|
        /// BINARY          |Binary       |   1S1       |    123|     123|      1|
        /// VARBINARY       |Binary       |   1S1       |    123|     123|      1|
        /// IMAGE           |Binary       |   1S1       |    123|     123|      1|
        /// GENERAL         |Binary       |   1S1       |    123|     123|      1|
        /// OLEOBJECT       |Binary       |   1S1       |    123|     123|      1|
        /// GUID            |Guid         |   1S1       |      { uNIQUEiDENTIFIER }|      1|
        /// UNIQUEIDENTIFIER|Guid         |   1S1       |      { uNIQUEiDENTIFIER }|      1|
        /// MEMO            |String       |   0S0       |    123|     123|      0|
        /// NOTE            |String       |   0S0       |    123|     123|      0|
        /// LONGTEXT        |String       |   0S0       |    123|     123|      0|
        /// LONGCHAR        |String       |   0S0       |    123|     123|      0|
        /// SMALLINT        |Int16        |   0S0       |    123|     123|      0|
        /// BIGINT          |Int64        |   0S0       |    123|     123|      0|
        /// LONGVARCHAR     |String       |   0S0       |    123|     123|      0|
        /// SMALLDATE       |DateTime     |   1S1       |    123|     123|      1|
        /// SMALLDATETIME   |DateTime     |   1S1       |    123|     123|      1|
        /// ***データタイプ表***
        /// 第二項は、コードから設定していないです。
        /// </summary>
        public static readonly string[,,] TYPE_DATA
                            = {
                                  {{"COUNTER", "Int64", "0"}}
                                 ,{{"AUTOINCREMENT", "Int64", "1"}}
                                 ,{{"IDENTITY", "Int64", "0"}}
                                 ,{{"LONG", "Int64", "0"}}
                                 ,{{"TINYINT", "Byte", "0"}}
                                 ,{{"INTEGER", "Int64", "0"}}
                                 ,{{"INT", "Int32", "0"}}
                                 ,{{"VARCHAR", "String", "0"}}
                                 ,{{"NVARCHAR", "String", "0"}}
                                 ,{{"CHAR", "String", "0"}}
                                 ,{{"NCHAR", "String", "0"}}
                                 ,{{"TEXT", "String", "0"}}
                                 ,{{"NTEXT", "String", "0"}}
                                 ,{{"STRING", "String", "0"}}
                                 ,{{"DOUBLE", "Double", "0"}}
                                 ,{{"FLOAT", "Double", "0"}}
                                 ,{{"REAL", "Single", "0"}}
                                 ,{{"BIT", "Boolean", "1"}}
                                 ,{{"YESNO", "Boolean", "1"}}
                                 ,{{"LOGICAL", "Boolean", "1"}}
                                 ,{{"BOOL", "Boolean", "1"}}
                                 ,{{"NUMERIC", "Decimal", "0"}}
                                 ,{{"DECIMAL", "Decimal", "0"}}
                                 ,{{"MONEY", "Decimal", "0"}}
                                 ,{{"CURRENCY", "Decimal", "0"}}
                                 ,{{"TIME", "DateTime", "1"}}
                                 ,{{"DATE", "DateTime", "1"}}
                                 ,{{"TIMESTAMP", "DateTime", "1"}}
                                 ,{{"DATETIME", "DateTime", "1"}}
                                 ,{{"BLOB", "Binary", "1"}}
                                 ,{{"BINARY", "Binary", "1"}}
                                 ,{{"VARBINARY", "Binary", "1"}}
                                 ,{{"IMAGE", "Binary", "1"}}
                                 ,{{"GENERAL", "Binary", "1"}}
                                 ,{{"OLEOBJECT", "Binary", "1"}}
                                 ,{{"GUID", "Guid", "1"}}
                                 ,{{"UNIQUEIDENTIFIER", "Guid", "1"}}
                                 ,{{"MEMO", "String", "0"}}
                                 ,{{"NOTE", "String", "0"}}
                                 ,{{"LONGTEXT", "String", "0"}}
                                 ,{{"LONGCHAR", "String", "0"}}
                                 ,{{"SMALLINT", "Int16", "0"}}
                                 ,{{"BIGINT", "Int64", "0"}}
                                 ,{{"LONGVARCHAR", "String", "0"}}
                                 ,{{"SMALLDATE", "DateTime", "1"}}
                                 ,{{"SMALLDATETIME", "DateTime", "1"}}
                             };
        #endregion データタイプ定数

        #region 予約語定数

        /// <summary>
        /// ***SQLite3の予約語と関数定義表***
        /// 大分類, 1.予約語 2.関数
        /// 予約語は、ファンクションだったり、特別な使われ方をします。
        /// ***SQLite3の予約語と関数定義表***
        /// </summary>
        public static string[,] strReserveArray
                                 = {
                                     {"ABORT", "1"}
                                    ,{"ABS", "2"}
                                    ,{"ACTION", "1"}
                                    ,{"ADD", "1"}
                                    ,{"AFTER", "1"}
                                    ,{"ALL", "3"}
                                    ,{"ALTER", "1"}
                                    ,{"ANALYZE", "1"}
                                    ,{"AND", "3"}
                                    ,{"AS", "1"}
                                    ,{"ASC", "1"}
                                    ,{"ATTACH", "1"}
                                    ,{"AUTO_VACUUM", "1"}
                                    ,{"AUTOINCREMENT", "1"}
                                    ,{"AUTOMATIC_INDEX", "1"}
                                    ,{"AVG", "2"}
                                    ,{"BEFORE", "1"}
                                    ,{"BEGIN", "1"}
                                    ,{"BETWEEN", "3"}
                                    ,{"BY", "1"}
                                    ,{"CACHE_SIZE", "1"}
                                    ,{"CASCADE", "1"}
                                    ,{"CASE", "1"}
                                    ,{"CASE_SENSITIVE_LIKE", "1"}
                                    ,{"CAST", "2"}
                                    ,{"CHANGES", "1"}
                                    ,{"CHECK", "1"}
                                    ,{"COALESCE", "1"}
                                    ,{"COLLATE", "1"}
                                    ,{"COLLATION_LIST", "1"}
                                    ,{"COLUMN", "1"}
                                    ,{"COMMENT", "1"}
                                    ,{"COMMIT", "1"}
                                    ,{"COMPILE_OPTIONS", "1"}
                                    ,{"CONFLICT", "1"}
                                    ,{"CONSTRAINT", "1"}
                                    ,{"COUNT", "2"}
                                    ,{"COUNT_CHANGES", "1"}
                                    ,{"CREATE", "1"}
                                    ,{"CROSS", "3"}
                                    ,{"CURRENT_DATE", "1"}
                                    ,{"CURRENT_TIME", "1"}
                                    ,{"CURRENT_TIMESTAMP", "1"}
                                    ,{"DATABASE", "1"}
                                    ,{"DATABASE_LIST", "1"}
                                    ,{"DATE", "1"}
                                    ,{"DATETIME", "1"}
                                    ,{"DEFAULT", "1"}
                                    ,{"DEFAULT_CACHE_SIZE", "1"}
                                    ,{"DEFERRABLE", "1"}
                                    ,{"DEFERRED", "1"}
                                    ,{"DELETE", "1"}
                                    ,{"DESC", "1"}
                                    ,{"DETACH", "1"}
                                    ,{"DISTINCT", "1"}
                                    ,{"DROP", "1"}
                                    ,{"EACH", "1"}
                                    ,{"ELSE", "1"}
                                    ,{"EMPTY_RESULT_CALLBACKS", "1"}
                                    ,{"ENCODING", "1"}
                                    ,{"END", "1"}
                                    ,{"ESCAPE", "1"}
                                    ,{"EXCEPT", "1"}
                                    ,{"EXCLUSIVE", "1"}
                                    ,{"EXISTS", "3"}
                                    ,{"EXPLAIN", "1"}
                                    ,{"FAIL", "1"}
                                    ,{"FOR", "1"}
                                    ,{"FOREIGN", "1"}
                                    ,{"FOREIGN_KEY_LIST", "1"}
                                    ,{"FOREIGN_KEYS", "1"}
                                    ,{"FREELIST_COUNT", "1"}
                                    ,{"FROM", "1"}
                                    ,{"FULL", "1"}
                                    ,{"FULL_COLUMN_NAMES", "1"}
                                    ,{"FULLFSYNC", "1"}
                                    ,{"GLOB", "1"}
                                    ,{"GROUP", "1"}
                                    ,{"GROUP_CONCAT", "1"}
                                    ,{"HAVING", "1"}
                                    ,{"HEX", "1"}
                                    ,{"IF", "1"}
                                    ,{"IFNULL", "1"}
                                    ,{"IGNORE", "1"}
                                    ,{"IMMEDIATE", "1"}
                                    ,{"IN", "3"}
                                    ,{"INCREMENTAL_VACUUM", "1"}
                                    ,{"INDEX", "1"}
                                    ,{"INDEX_INFO", "1"}
                                    ,{"INDEX_LIST", "1"}
                                    ,{"INDEXED", "1"}
                                    ,{"INITIALLY", "1"}
                                    ,{"INNER", "3"}
                                    ,{"INSERT", "1"}
                                    ,{"INSTEAD", "1"}
                                    ,{"INTEGRITY_CHECK", "1"}
                                    ,{"INTERSECT", "1"}
                                    ,{"INTO", "1"}
                                    ,{"IS", "3"}
                                    ,{"ISNULL", "2"}
                                    ,{"JOIN", "3"}
                                    ,{"JOURNAL_MODE", "1"}
                                    ,{"JOURNAL_SIZE_LIMIT", "1"}
                                    ,{"JULIANDAY", "1"}
                                    ,{"KEY", "1"}
                                    ,{"LAST_INSERT_ROWID", "1"}
                                    ,{"LEFT", "3"}
                                    ,{"LEGACY_FILE_FORMAT", "1"}
                                    ,{"LENGTH", "1"}
                                    ,{"LIKE", "3"}
                                    ,{"LIMIT", "1"}
                                    ,{"LOAD_EXTENSION", "1"}
                                    ,{"LOCKING_MODE", "1"}
                                    ,{"LOWER", "2"}
                                    ,{"LTRIM", "2"}
                                    ,{"MATCH", "1"}
                                    ,{"MAX", "2"}
                                    ,{"MAX_PAGE_COUNT", "1"}
                                    ,{"MIN", "2"}
                                    ,{"NATURAL", "1"}
                                    ,{"NO", "1"}
                                    ,{"NOT", "3"}
                                    ,{"NOTNULL", "1"}
                                    ,{"NULL", "3"}
                                    ,{"NULLIF", "1"}
                                    ,{"OF", "1"}
                                    ,{"OFFSET", "1"}
                                    ,{"ON", "1"}
                                    ,{"OR", "3"}
                                    ,{"ORDER", "1"}
                                    ,{"OUTER", "3"}
                                    ,{"PAGE_COUNT", "1"}
                                    ,{"PAGE_SIZE", "1"}
                                    ,{"PARSER_TRACE", "1"}
                                    ,{"PLAN", "1"}
                                    ,{"PRAGMA", "1"}
                                    ,{"PRIMARY", "1"}
                                    ,{"QUERY", "1"}
                                    ,{"QUICK_CHECK", "1"}
                                    ,{"QUOTE", "1"}
                                    ,{"RAISE", "1"}
                                    ,{"RANDOM", "1"}
                                    ,{"RANDOMBLOB", "1"}
                                    ,{"READ_UNCOMMITTED", "1"}
                                    ,{"RECURSIVE_TRIGGERS", "1"}
                                    ,{"REFERENCES", "1"}
                                    ,{"REGEXP", "1"}
                                    ,{"REINDEX", "1"}
                                    ,{"RELEASE", "1"}
                                    ,{"RENAME", "1"}
                                    ,{"REPLACE", "2"}
                                    ,{"RESTRICT", "1"}
                                    ,{"REVERSE_UNORDERED_SELECTS", "1"}
                                    ,{"RIGHT", "3"}
                                    ,{"ROLLBACK", "1"}
                                    ,{"ROUND", "2"}
                                    ,{"ROW", "1"}
                                    ,{"RTRIM", "2"}
                                    ,{"SAVEPOINT", "1"}
                                    ,{"SCHEMA_VERSION", "1"}
                                    ,{"SECURE_DELETE", "1"}
                                    ,{"SELECT", "1"}
                                    ,{"SET", "1"}
                                    ,{"SHORT_COLUMN_NAMES", "1"}
                                    ,{"SOUNDEX", "2"}
                                    ,{"SQLITE_COMPILEOPTION_GET", "1"}
                                    ,{"SQLITE_COMPILEOPTION_USED", "1"}
                                    ,{"SQLITE_SOURCE_ID", "1"}
                                    ,{"SQLITE_VERSION", "1"}
                                    ,{"STRFTIME", "1"}
                                    ,{"SUBSTR", "1"}
                                    ,{"SUM", "2"}
                                    ,{"SYNCHRONOUS", "1"}
                                    ,{"TABLE", "1"}
                                    ,{"TABLE_INFO", "1"}
                                    ,{"TEMP", "1"}
                                    ,{"TEMP_STORE", "1"}
                                    ,{"TEMP_STORE_DIRECTORY", "1"}
                                    ,{"TEMPORARY", "1"}
                                    ,{"THEN", "1"}
                                    ,{"TIME", "1"}
                                    ,{"TO", "1"}
                                    ,{"TOTAL", "1"}
                                    ,{"TOTAL_CHANGES", "1"}
                                    ,{"TRANSACTION", "1"}
                                    ,{"TRIGGER", "1"}
                                    ,{"TRIM", "1"}
                                    ,{"TYPEOF", "1"}
                                    ,{"UNION", "1"}
                                    ,{"UNIQUE", "1"}
                                    ,{"UPDATE", "1"}
                                    ,{"UPPER", "2"}
                                    ,{"USER_VERSION", "1"}
                                    ,{"USING", "1"}
                                    ,{"VACUUM", "1"}
                                    ,{"VALUES", "1"}
                                    ,{"VDBE_LISTING", "1"}
                                    ,{"VDBE_TRACE", "1"}
                                    ,{"VIEW", "1"}
                                    ,{"VIRTUAL", "1"}
                                    ,{"WAL_AUTOCHECKPOINT", "1"}
                                    ,{"WAL_CHECKPOINT", "1"}
                                    ,{"WHEN", "1"}
                                    ,{"WHERE", "1"}
                                    ,{"ZEROBLOB", "1"}
                                   };
                

        #region SQLite管理系テーブル

        /// <summary>
        /// SQLite管理系テーブル(システムで使われるテーブル)
        /// 
        /// 同じにしていないことは、アクセサ等なので、クラスは分けなかった。
        /// </summary>
        public static readonly string[] MANEGMENT_TABLE = {
                                                              "SQLITE_SEQUENCE"
                                                          };
        #endregion SQLite管理系テーブル
        #endregion 予約語定数
    }
}
