/*
 * Lays out SQL text as indented lines and colours SQL words in a rich text box, both driven by the
 * reserved-word table that the constructor copies into aryReserve. SQLIndent hides quoted text and
 * line comments behind numbered markers and normalises the spacing. It then walks the
 * space-separated words once, writing each with a prefix, a suffix and four spaces per nesting
 * level, all chosen by a set of clause flags. Text holding CREATE or DROP as a word outside quotes
 * and comments comes back unchanged. ChangeRichTextBoxColorSQL scans the box's text character by
 * character, colours comments green and looks up each run of letters, digits and underscores
 * through ChkReserveAndGetColor, then copies the result back as RTF. Errors in either path are
 * logged and not rethrown.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;
using FenbeLia.NorraLor;

namespace FenbeLia.RenbeNex
{
    #region Class NtSql

    /// <summary>
    /// SQLクラス
    /// </summary>
    public class NtSql
    {
        #region 定数

        /// <summary>エクセプション発生要因</summary>
        /// <remarks>0:正常終了,1:人為的な異常,255:システム異常</remarks>
        public struct ERR_STATUS
        {
            /// <summary>正常終了</summary>
            public const int NO_ERR = 0;
            /// <summary>人為的な異常</summary>
            public const int USE_PROCESS_ERR = 1;
            /// <summary>システム異常</summary>
            public const int SYSTEM_ERR = 255;
        }

        #endregion

        #region 構造体

        /// <summary>予約語配列</summary>
        private class ReserveArray
        {
            /// <summary>
            /// Reserved word as matched by ChkReserve. Lookups compare it with the upper-cased
            /// word, so an entry holding lower-case letters never matches.
            /// </summary>
            public string strReserve;
            /// <summary>
            /// Colour code kept as text. ChkReserveAndGetColor parses it with Convert.ToInt32, and
            /// CheckAndChangeColor acts on the codes 1, 2 and 3.
            /// </summary>
            public string strColor;
        }

        /// <summary>
        /// One nesting level of the layout, kept in aryParenthesesCnt; Cnt counts the "(" opened at
        /// that level and not yet closed. Being a struct, an entry read from the ArrayList is a
        /// copy, so every change is written back by index.
        /// </summary>
        private struct Parentheses
        {
            public int Idx;
            public int Cnt;
        }

        #endregion

        #region 変数

        /// <summary>
        /// Reserved-word entries in table order, filled once by the constructor and only read
        /// afterwards, by ChkReserve and ChkReserveAndGetColor.
        /// </summary>
        private ArrayList aryReserve = new ArrayList();

        #endregion

        #region コンストラクタ

        /// <summary>
        /// Copies each row of the two-column SynoDor.SystemValue.strReserveArray into aryReserve:
        /// column 0 is the word, column 1 its colour code. GetLength(0) is the row count, so every
        /// row is taken once.
        /// </summary>
        public NtSql()
        {
            ReserveArray resAry = null;

            //
            //予約語配列に予約語をセット
            // 
            for (int iLoop = 0; iLoop < SynoDor.SystemValue.strReserveArray.GetLength(0); iLoop++)
            {
                // A new object per row is needed because the list keeps references; reusing one
                // object would leave every entry showing the last row.
                resAry = new ReserveArray();
                resAry.strReserve = SynoDor.SystemValue.strReserveArray[iLoop, 0];
                resAry.strColor = SynoDor.SystemValue.strReserveArray[iLoop, 1];

                this.aryReserve.Add(resAry);
            }
        }

        #endregion

        #region デストラクタ

        ~NtSql()
        {
        }

        #endregion

        #region パブリック関数

        /// <summary>
        /// SQLインデント処理
        /// </summary>
        /// <param name="strSql">SQL文</param>
        /// <returns></returns>
        public string SQLIndent(string strSql)
        {
            // The input is the fallback result. It is returned as given when it is empty, when a
            // CREATE or DROP word is found, or when an exception is caught before the finished
            // layout is assigned near the end.
            string strOutSql = strSql;

            try
            {
                // Null and empty strings return at once; the Replace calls below would throw on
                // null.
                if (string.IsNullOrEmpty(strSql))
                {
                    return strOutSql;
                }

                // インデントを開始するかのチェック

                // Quoted text and line comments are set aside as single words, so the padding, the
                // joined lines and the collapsed spaces below leave them as written. They are put
                // back after the layout.
                ArrayList aryKeep = new ArrayList();
                // The alternation is tried at each position and the earliest match wins, so a "--"
                // inside a quoted string stays part of the string, and a quote after "--" stays
                // part of the comment. Doubled quotes ('' or "") count as part of the quoted text.
                // Each match is replaced by its list index between two U+0001 characters; the
                // first match becomes U+0001, 0, U+0001.
                strSql = Regex.Replace(strSql, "'(?:[^']|'')*'|\"(?:[^\"]|\"\")*\"|--[^\r\n]*", m =>
                {
                    aryKeep.Add(m.Value);
                    // The closing U+0001 keeps markers apart when they are put back, so marker 1
                    // cannot match inside marker 11. A marker holds no space, so the split below
                    // keeps it as one word.
                    return "\u0001" + (aryKeep.Count - 1) + "\u0001";
                });

                //インデント開始時の不要なスペースやタブは削除する。
                strSql = strSql.Replace("\t", " ");
                // Line breaks of every kind become spaces, so the input is one line of words and
                // the layout writes all breaks itself.
                strSql = strSql.Replace("\r\n", " ");
                strSql = strSql.Replace("\r", " ");
                strSql = strSql.Replace("\n", " ");
                // The full-width (ideographic) space is treated as an ordinary space too.
                strSql = strSql.Replace("　", " ");
                // Commas, brackets and "=" are padded so each becomes a word of its own after the
                // split. For example, "a=b,(c)" becomes "a = b , ( c )" once the spaces are
                // collapsed. "<=", ">=", "!=" and "==" stay whole.
                strSql = strSql.Replace(",", " , ");
                strSql = strSql.Replace("(", " ( ");
                strSql = strSql.Replace(")", " ) ");
                // $0 is the whole match, so "a<=b" becomes "a <= b". "<>" holds no "=" and is left
                // as written.
                strSql = Regex.Replace(strSql, "[<>!=]?=", " $0 ");

                // Repeated until no double space is left, because one pass turns three spaces into
                // two. With single spaces and the Trim below, Split(' ') yields no empty words.
                while (strSql.IndexOf("  ") != -1)
                {
                    strSql = strSql.Replace("  ", " ");
                }
                strSql = strSql.Trim();

                bool blnFlg = false;
                // Upper-casing makes the CREATE/DROP test case-insensitive. Words inside quotes or
                // line comments are hidden behind markers here, so they do not count.
                foreach (string strSplit in strSql.Split(' '))
                {
                    switch (strSplit.ToUpper())
                    {
                        case "CREATE":
                        case "DROP":
                            blnFlg = true;
                            break;
                    }

                    if (blnFlg)
                    {
                        break;
                    }
                }

                // インデントを開始しない条件は処理を抜ける。
                if (blnFlg)
                {
                    // The original text is returned, not the padded and joined copy.
                    return strOutSql;
                }
                //
                // インデント処理
                //
                StringBuilder sbSql = new StringBuilder();
                // strNewLine is written before the current word and strNextLine after it. Both are
                // cleared for every word, so each branch only sets what differs.
                string strNewLine = string.Empty;
                string strNextLine = string.Empty;
                // idx is the current nesting level and the index of its entry in
                // aryParenthesesCnt; idx2 adds one extra step for the current word only. Each step
                // is four spaces.
                int idx = 0;
                int idx2 = 0;
                // blnFrom is set by SELECT and gives the first plain word after it a four-space
                // prefix. The clause flags below work the same way for their own keywords.
                bool blnFrom = false;
                bool blnAnd = false;
                bool blnWhere = false;
                bool blnOrderBy = false;
                bool blnGroupBy = false;
                bool blnHaving = false;
                // intCntIn counts brackets opened inside a function call or IN list, so that only
                // the ")" that brings it back to zero ends the list.
                int intCntIn = 0;
                // blnSetIn is set by IN and by the listed function names. While it is set, words
                // are written with no separator, which keeps a call or list such as COUNT(*) on
                // one line.
                bool blnSetIn = false;
                bool blnLike = false;
                bool blnBetween = false;
                bool blnUnion = false;
                int intCntSelect = 0;
                bool blnValues = false;
                // blnInsert with blnInsertInto, and blnUpdate with blnUpdateTable, count the plain
                // words after INSERT and UPDATE, so the table name and the first name after it are
                // told apart.
                bool blnUpdate = false;
                bool blnUpdateTable = false;
                bool blnInsert = false;
                bool blnInsertInto = false;
                bool blnDelete = false;
                bool blnDrop = false;
                bool blnCreate = false;
                bool blnCreateComplete = false;
                // Separates the first SELECT of a statement, which stays at the current level,
                // from every later one, each of which opens a new level.
                bool blnFirstSelect = false;
                bool blnFromTable = false;

                // Stack of nesting levels indexed by idx, seeded with level 0 holding no open
                // brackets.
                ArrayList aryParenthesesCnt = new ArrayList();
                // parenthesesTmp is reused. Each Add stores a boxed copy of it, so changing it
                // afterwards does not touch entries already in the list.
                Parentheses parenthesesTmp = new Parentheses();

                parenthesesTmp.Idx = idx;
                parenthesesTmp.Cnt = 0;
                aryParenthesesCnt.Add(parenthesesTmp);
                // Example, with SELECT and FROM in the reserved table and a and t not: "SELECT a
                // FROM t" is written as "SELECT\r\n    a\r\nFROM\r\n    t\r\n". SELECT and FROM
                // end their lines, and the first plain word after each takes a four-space prefix.
                foreach (string strWord in strSql.Split(' '))
                {
                    strNewLine = string.Empty;
                    strNextLine = string.Empty;
                    idx2 = 0;
                    //予約語と一致するかチェック
                    if (this.ChkReserve(strWord))
                    {
                        // Each clause keyword ends any pending LIKE, BETWEEN, IN or function
                        // state, so a flag left set by one clause cannot shape the next.
                        switch (strWord.ToUpper())
                        {
                            case "SELECT":
                            case "INSERT":
                            case "UPDATE":
                            case "DELETE":
                            case "DROP":
                            case "CREATE":
                            case "FROM":
                            case "WHERE":
                            case "UNION":
                            case "GROUP":
                            case "ORDER":
                            case "HAVING":
                            case "VALUES":
                            case "SET":
                                {
                                    blnLike = false;
                                    intCntIn = 0;
                                    blnBetween = false;
                                    blnSetIn = false;
                                    blnAnd = false;
                                    blnHaving = false;

                                    break;
                                }
                        }

                        // When UNION is directly followed by another reserved word, the space
                        // written after UNION is removed and a line break put in its place, so
                        // "UNION SELECT" leaves UNION alone on its line. ALL is left out here
                        // because it joins the UNION line.
                        if (blnUnion && !strWord.ToUpper().Equals("ALL"))
                        {
                            //最終行の改行を削除して、改行を+1行する。
                            if (sbSql.Length > 0)
                            {
                                sbSql.Remove(sbSql.Length - 1, 1);
                            }

                            sbSql.Append("\r\n");
                            blnUnion = false;
                        }

                        switch (strWord.ToUpper())
                        {
                            // Each later SELECT, such as a subquery, pushes a new level with no
                            // open brackets. SELECT itself is then indented at the new level, and
                            // its lines are four spaces further in.
                            case "SELECT":
                                {
                                    strNextLine = "\r\n";
                                    blnFrom = true;
                                    if (!blnFirstSelect)
                                    {
                                        blnFirstSelect = true;
                                    }
                                    else
                                    {
                                        idx += 1;
                                        parenthesesTmp.Idx = idx;
                                        parenthesesTmp.Cnt = 0;
                                        aryParenthesesCnt.Add(parenthesesTmp);
                                    }
                                    break;
                                }
                            // INSERT, UPDATE and DELETE keep the following words on their line.
                            // The general branch decides where the table name ends.
                            case "INSERT":
                                {
                                    strNextLine = " ";
                                    blnInsert = true;
                                    break;
                                }
                            case "VALUES":
                                {
                                    strNextLine = "\r\n";
                                    blnValues = true;
                                    break;
                                }
                            // INTO ends its line, except directly after INSERT, where "INSERT
                            // INTO" and the table name share one line.
                            case "INTO":
                                {
                                    if (blnInsert)
                                    {
                                        strNextLine = " ";
                                    }
                                    else
                                    {
                                        strNextLine = "\r\n";
                                    }
                                    break;
                                }
                            // Example: "UPDATE t SET a = 1" is written as "UPDATE t SET\r\n    a =
                            // 1\r\n". The table name stays on the UPDATE line followed by a space,
                            // so SET joins it, and the first name after SET takes the four-space
                            // prefix.
                            case "UPDATE":
                                {
                                    strNextLine = " ";
                                    blnUpdate = true;
                                    break;
                                }
                            case "SET":
                                {
                                    strNextLine = "\r\n";
                                    break;
                                }
                            case "DELETE":
                                {
                                    strNextLine = " ";
                                    blnDelete = true;
                                    break;
                                }
                            case "DROP":
                                {
                                    strNextLine = " ";
                                    blnDrop = true;
                                    break;
                                }
                            case "TABLE":
                                {
                                    if (blnDrop)
                                    {
                                        strNextLine = " ";
                                    }
                                    else if (blnCreate)
                                    {
                                        strNextLine = " ";
                                    }
                                    else
                                    {
                                        strNextLine = "\r\n";
                                    }
                                    break;
                                }
                            case "CREATE":
                                {
                                    strNextLine = " ";
                                    blnCreate = true;
                                    blnCreateComplete = true;
                                    break;
                                }
                            // After DELETE, FROM stays on the line, so "DELETE FROM t" is one
                            // line. Otherwise FROM ends its line and marks the next plain word as
                            // the table.
                            case "FROM":
                                {
                                    if (blnDelete)
                                    {
                                        strNextLine = " ";
                                    }
                                    else
                                    {
                                        strNextLine = "\r\n";
                                        blnFromTable = true;
                                    }
                                    break;
                                }
                            case "WHERE":
                                {
                                    strNextLine = "\r\n";
                                    blnWhere = true;
                                    break;
                                }
                            // GROUP and ORDER keep their line so that BY joins them. BY then ends
                            // the line, and the next plain word takes the four-space prefix.
                            case "GROUP":
                                {
                                    strNextLine = " ";
                                    blnGroupBy = true;
                                    break;
                                }
                            case "ORDER":
                                {
                                    strNextLine = " ";
                                    blnOrderBy = true;
                                    break;
                                }
                            case "BY":
                                {
                                    strNextLine = "\r\n";
                                    break;
                                }
                            // HAVING ends with a space, so its condition follows on the same line.
                            case "HAVING":
                                {
                                    strNextLine = " ";
                                    blnHaving = true;
                                    break;
                                }
                            case "UNION":
                                {
                                    strNextLine = " ";
                                    blnUnion = true;
                                    break;
                                }
                            // Joins ASC or DESC to the previous word. When at least two characters
                            // have been written, the last two are removed; after a plain word
                            // these are its "\r\n". So "ORDER BY a DESC" ends as "    a DESC\r\n".
                            case "ASC":
                            case "DESC":
                                {
                                    strNextLine = "\r\n";
                                    if (sbSql.Length > 1)
                                    {
                                        strNewLine = " ";
                                        sbSql.Remove(sbSql.Length - 2, 2);
                                    }
                                    break;
                                }
                            // ALL ends the UNION line, so "UNION ALL" is written as "UNION
                            // ALL\r\n". It also clears the pending UNION, so the next reserved
                            // word adds no extra break.
                            case "ALL":
                                {
                                    strNextLine = "\r\n";
                                    if (blnUnion)
                                    {
                                        blnUnion = false;
                                    }
                                    break;
                                }
                            // Example: "SELECT DISTINCT a" becomes "SELECT DISTINCT\r\n    a\r\n".
                            // blnFrom stays set, so the first name still takes the four-space
                            // prefix.
                            case "DISTINCT":
                                {
                                    strNewLine = " ";
                                    strNextLine = "\r\n";
                                    // A function after SELECT, as in "SELECT COUNT(DISTINCT a)",
                                    // leaves blnFrom set, so the "\r\n" written after SELECT is
                                    // checked to be the last thing written.
                                    if (blnFrom && sbSql.ToString().EndsWith("\r\n"))
                                    {
                                        sbSql.Remove(sbSql.Length - 2, 2);
                                    }
                                    break;
                                }

                            //関数は改行しない
                            case "ABORT":
                            case "ABS":
                            case "AUTO_VACUUM":
                            case "AUTOMATIC_INDEX":
                            case "AVG":
                            case "CACHE_SIZE":
                            case "CASE_SENSITIVE_LIKE":
                            case "CHANGES":
                            case "COALESCE":
                            case "COLLATION_LIST":
                            case "COMMENT":
                            case "COMPILE_OPTIONS":
                            case "COUNT":
                            case "COUNT_CHANGES":
                            case "DATABASE_LIST":
                            case "DATE":
                            case "DATETIME":
                            case "DEFAULT_CACHE_SIZE":
                            case "EMPTY_RESULT_CALLBACKS":
                            case "ENCODING":
                            case "FAIL":
                            case "FOREIGN_KEY_LIST":
                            case "FOREIGN_KEYS":
                            case "FREELIST_COUNT":
                            case "FULL_COLUMN_NAMES":
                            case "FULLFSYNC":
                            case "GLOB":
                            case "GROUP_CONCAT":
                            case "HEX":
                            case "IFNULL":
                            case "IGNORE":
                            case "INCREMENTAL_VACUUM":
                            case "INDEX_INFO":
                            case "INDEX_LIST":
                            case "INTEGRITY_CHECK":
                            case "ISNULL":
                            case "JOURNAL_MODE":
                            case "JOURNAL_SIZE_LIMIT":
                            case "JULIANDAY":
                            case "LAST_INSERT_ROWID":
                            case "LEGACY_FILE_FORMAT":
                            case "LENGTH":
                            case "LOAD_EXTENSION":
                            case "LOCKING_MODE":
                            case "LOWER":
                            case "LTRIM":
                            case "MAX":
                            case "MAX_PAGE_COUNT":
                            case "MIN":
                            case "NULLIF":
                            case "PAGE_COUNT":
                            case "PAGE_SIZE":
                            case "PARSER_TRACE":
                            case "QUICK_CHECK":
                            case "QUOTE":
                            case "RANDOM":
                            case "RANDOMBLOB":
                            case "READ_UNCOMMITTED":
                            case "RECURSIVE_TRIGGERS":
                            case "REPLACE":
                            case "REVERSE_UNORDERED_SELECTS":
                            case "ROLLBACK":
                            case "ROUND":
                            case "RTRIM":
                            case "SCHEMA_VERSION":
                            case "SECURE_DELETE":
                            case "SHORT_COLUMN_NAMES":
                            case "SOUNDEX":
                            case "SQLITE_COMPILEOPTION_GET":
                            case "SQLITE_COMPILEOPTION_USED":
                            case "SQLITE_SOURCE_ID":
                            case "SQLITE_VERSION":
                            case "STRFTIME":
                            case "SUBSTR":
                            case "SUM":
                            case "SYNCHRONOUS":
                            case "TABLE_INFO":
                            case "TEMP_STORE":
                            case "TEMP_STORE_DIRECTORY":
                            case "TIME":
                            case "TOTAL":
                            case "TOTAL_CHANGES":
                            case "TRIM":
                            case "TYPEOF":
                            case "UPPER":
                            case "USER_VERSION":
                            case "VDBE_LISTING":
                            case "VDBE_TRACE":
                            case "WAL_AUTOCHECKPOINT":
                            case "WAL_CHECKPOINT":
                            case "ZEROBLOB":
                                {
                                    // Function names leave their suffix empty and switch on list
                                    // mode. With AS in the reserved table, "COUNT ( * ) AS c" is
                                    // written as "COUNT(*) AS c\r\n": the call is joined, the
                                    // closing bracket adds a space, and the word after AS ends the
                                    // line.
                                    blnSetIn = true;
                                    break;
                                }
                            case "AS":
                                {
                                    strNextLine = " ";
                                    break;
                                }
                            // LIKE joins the previous word's line and switches to LIKE mode, in
                            // which plain words stay on the line. An AND then starts a new line
                            // and ends the mode, so in "a LIKE 'x%' AND b = 1" the AND begins the
                            // next line.
                            case "LIKE":
                                {
                                    if (sbSql.Length > 1)
                                    {
                                        strNewLine = " ";
                                        sbSql.Remove(sbSql.Length - 2, 2);
                                    }
                                    strNextLine = " ";
                                    blnLike = true;
                                    break;
                                }
                            // BETWEEN works like LIKE, except that its first AND stays on the
                            // line. "a BETWEEN 1 AND 2" remains one line, and the word after that
                            // AND goes through the general branch again.
                            case "BETWEEN":
                                {
                                    if (sbSql.Length > 1)
                                    {
                                        strNewLine = " ";
                                        sbSql.Remove(sbSql.Length - 2, 2);
                                    }
                                    strNextLine = " ";
                                    blnBetween = true;
                                    break;
                                }
                            // IN joins the previous word's line with nothing after it, because
                            // strNextLine was cleared for this word, and list mode keeps the
                            // values joined. "a IN ( 1 , 2 )" is written as "a IN(1,2) ".
                            case "IN":
                                {
                                    if (sbSql.Length > 1)
                                    {
                                        strNewLine = " ";
                                        sbSql.Remove(sbSql.Length - 2, 2);
                                    }
                                    blnSetIn = true;
                                    break;
                                }
                            case "AND":
                                {
                                    // blnAnd is set when a function call or IN list has just
                                    // closed. An AND after it starts a new line and leaves list
                                    // mode.
                                    if (blnAnd)
                                    {
                                        strNewLine = "\r\n";
                                        strNextLine = " ";
                                        blnSetIn = false;
                                        blnAnd = false;
                                    }
                                    else
                                    {
                                        if (blnLike)
                                        {
                                            strNewLine = "\r\n";
                                            strNextLine = " ";
                                            blnLike = false;
                                        }
                                        else if (blnBetween)
                                        {
                                            strNextLine = " ";
                                            blnBetween = false;
                                        }
                                        else
                                        {
                                            // A plain AND gets no prefix. The previous word
                                            // already ended its line, so AND starts the next one
                                            // and its condition follows after a space.
                                            strNextLine = " ";
                                        }
                                    }
                                    break;
                                }
                            default:
                                {
                                    strNextLine = "\r\n";
                                    break;
                                }
                        }
                    }
                    else if (blnCreateComplete)
                    {
                        switch (strWord.ToUpper())
                        {
                            case ";":
                                {
                                    idx = 0;
                                    idx2 = 0;
                                    blnFrom = false;
                                    blnAnd = false;
                                    blnWhere = false;
                                    blnOrderBy = false;
                                    blnGroupBy = false;
                                    blnHaving = false;
                                    intCntIn = 0;
                                    blnSetIn = false;
                                    blnLike = false;
                                    blnBetween = false;
                                    blnUnion = false;
                                    intCntSelect = 0;
                                    blnValues = false;
                                    blnUpdate = false;
                                    blnInsert = false;
                                    blnInsertInto = false;
                                    blnDelete = false;
                                    blnDrop = false;
                                    blnCreate = false;
                                    blnCreateComplete = false;
                                    blnFirstSelect = false;
                                    blnFromTable = false;
                                    aryParenthesesCnt = new ArrayList();
                                    parenthesesTmp.Idx = idx;
                                    parenthesesTmp.Cnt = 0;
                                    aryParenthesesCnt.Add(parenthesesTmp);
                                    strNextLine = "\r\n\r\n";
                                    break;
                                }
                            default:
                                {
                                    strNextLine = "\r\n";
                                    break;
                                }
                        }
                    }
                    else if (blnSetIn)
                    {
                        switch (strWord.ToUpper())
                        {
                            // Brackets inside a call or list are only counted. The counter keeps a
                            // nested call such as ROUND(AVG(x),2) joined until its outermost ")".
                            case "(":
                                {
                                    //カッコが開いたら開始位置を+1
                                    intCntIn += 1;
                                    break;
                                }
                            case ")":
                                {

                                    // A ")" right after a closed call or list is taken as closing
                                    // an enclosing bracket. It goes on a line of its own and, like
                                    // the general ")" case, lowers the current level's count and
                                    // pops the level when that count reaches zero or below.
                                    if (blnAnd == true)
                                    {
                                        strNewLine = "\r\n";
                                        strNextLine = "\r\n";
                                        //カッコが閉じていて、idxが最後でなければ、//\r\n t\r\n カッコの数による+行-1行を行う。
                                        if (aryParenthesesCnt.Count > 0)
                                        {
                                            // The struct is copied out of the list, changed and
                                            // stored back; changing only the copy would leave the
                                            // list entry as it was.
                                            parenthesesTmp = (Parentheses)aryParenthesesCnt[idx];
                                            parenthesesTmp.Cnt -= 1;
                                            aryParenthesesCnt[idx] = parenthesesTmp;
                                            if (((Parentheses)aryParenthesesCnt[idx]).Cnt <= 0)
                                            {
                                                aryParenthesesCnt.RemoveAt(idx);
                                                idx -= 1;
                                                idx2 = 1;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //カッコが開いていたらカッコの開始位置の数を-1 カッコの開始位置の数が0になったら改行しない
                                        intCntIn -= 1;
                                        // An inner bracket closed. The call or list is still open,
                                        // so nothing is added after it.
                                        if (intCntIn > 0)
                                        {
                                            break;
                                        }

                                        // The outermost bracket closed. A space follows, and
                                        // blnAnd lets the next word decide how the line continues.
                                        blnAnd = true;
                                        strNextLine = " ";
                                    }

                                    break;
                                }
                            case ",":
                                {
                                    // A comma after a closed call or list starts a new line with
                                    // the comma first and three spaces after it, the same
                                    // leading-comma layout as the general branch. A comma inside
                                    // the list is written with no spaces.
                                    if (blnAnd)
                                    {
                                        strNewLine = "\r\n";
                                        strNextLine = "   ";
                                        blnSetIn = false;
                                        blnAnd = false;
                                    }
                                    break;
                                }
                            default:
                                {
                                    //データの取得が終わったら、INフラグをOFFにする
                                    if (blnAnd)
                                    {
                                        // Any other word after a closed list, such as an alias
                                        // after AS, ends the line and leaves list mode.
                                        strNextLine = "\r\n";
                                        blnSetIn = false;
                                        blnAnd = false;
                                    }
                                    break;
                                }
                        }
                    }
                    else if (blnLike)
                    {
                        switch (strWord.ToUpper())
                        {
                            default:
                                {
                                    // Inside a LIKE tail every non-reserved word is followed by a
                                    // space, so the pattern stays on one line. The BETWEEN branch
                                    // below does the same for its range.
                                    strNextLine = " ";
                                    break;
                                }
                        }
                    }
                    else if (blnBetween)
                    {
                        switch (strWord.ToUpper())
                        {
                            default:
                                {
                                    strNextLine = " ";
                                    break;
                                }
                        }
                    }
                    else
                    {
                        switch (strWord.ToUpper())
                        {
                            // Comparison operators join both sides onto one line. When at least
                            // two characters have been written, the previous word's "\r\n" is
                            // removed and the operator is written between single spaces, so "a =
                            // b" stays together and the right side ends the line.
                            case "=":
                            case "<=":
                            case ">=":
                            case "!=":
                            case "==":
                                {
                                    strNewLine = " ";
                                    strNextLine = " ";
                                    if (sbSql.Length > 1)
                                    {
                                        sbSql.Remove(sbSql.Length - 2, 2);
                                    }
                                    break;
                                }
                            case ",":
                                {
                                    //Selectの最後以外はカンマで改行しない。
                                    strNextLine = "   ";
                                    // Example: "SELECT a , b" gives "SELECT\r\n    a\r\n,
                                    // b\r\n". The comma plus three spaces puts b in column 4,
                                    // under the four-space prefix of a.
                                    break;
                                }
                            case "*":
                                {
                                    // A "*" joins the previous line in the same way, so "SELECT *"
                                    // is written as "SELECT * " and the next word follows on that
                                    // line.
                                    strNewLine = " ";
                                    strNextLine = " ";
                                    if (sbSql.Length > 1)
                                    {
                                        sbSql.Remove(sbSql.Length - 2, 2);
                                    }

                                    break;
                                }
                            case "(":
                                {
                                    // An opening bracket ends its line and raises the open count
                                    // of the current level.
                                    strNextLine = "\r\n";
                                    //カッコが開いたら開始位置を+1 \r\n t(+1) 
                                    if (aryParenthesesCnt.Count == 0)
                                    {
                                        break;
                                    }
                                    parenthesesTmp = (Parentheses)aryParenthesesCnt[idx];
                                    parenthesesTmp.Cnt += 1;
                                    aryParenthesesCnt[idx] = parenthesesTmp;
                                    break;
                                }
                            case ")":
                                {
                                    // Example: in "SELECT a FROM ( SELECT b FROM t ) x", the "("
                                    // raises level 0 to 1 and the inner SELECT pushes level 1 with
                                    // count 0. The ")" takes that count to -1, pops level 1 and is
                                    // written four spaces in.
                                    strNextLine = "\r\n";

                                    //カッコが閉じていて、idxが最後でなければ、//\r\n t\r\n カッコの数による+行-1行を行う。
                                    if (aryParenthesesCnt.Count == 0)
                                    {
                                        break;
                                    }
                                    parenthesesTmp = (Parentheses)aryParenthesesCnt[idx];
                                    parenthesesTmp.Cnt -= 1;
                                    aryParenthesesCnt[idx] = parenthesesTmp;
                                    // When the count for this level falls to zero, the level's
                                    // brackets are all closed and the level is popped. A count
                                    // below zero means this ")" closes the bracket that opened the
                                    // level; that level alone is popped too and the enclosing
                                    // level stays. idx2 = 1 keeps the ")" itself one step in from
                                    // the level it returns to.
                                    if (((Parentheses)aryParenthesesCnt[idx]).Cnt <= 0)
                                    {
                                        aryParenthesesCnt.RemoveAt(idx);
                                        idx -= 1;
                                        idx2 = 1;
                                    }
                                    break;
                                }
                            case ";":
                                {
                                    // A semicolon ends the statement. Every flag and the level
                                    // stack return to their starting state, and a blank line
                                    // separates this statement from the next.
                                    idx = 0;
                                    idx2 = 0;
                                    blnFrom = false;
                                    blnAnd = false;
                                    blnWhere = false;
                                    blnOrderBy = false;
                                    blnGroupBy = false;
                                    blnHaving = false;
                                    intCntIn = 0;
                                    blnSetIn = false;
                                    blnLike = false;
                                    blnBetween = false;
                                    blnUnion = false;
                                    intCntSelect = 0;
                                    blnValues = false;
                                    blnUpdate = false;
                                    blnInsert = false;
                                    blnInsertInto = false;
                                    blnDelete = false;
                                    blnDrop = false;
                                    blnCreate = false;
                                    blnCreateComplete = false;
                                    blnFirstSelect = false;
                                    blnFromTable = false;
                                    aryParenthesesCnt = new ArrayList();
                                    parenthesesTmp.Idx = idx;
                                    parenthesesTmp.Cnt = 0;
                                    aryParenthesesCnt.Add(parenthesesTmp);
                                    strNextLine = "\r\n\r\n";
                                    break;
                                }
                            // The flags below are checked in this order and only the first one set
                            // applies. Most are cleared by the word they format, so only the first
                            // plain word after a keyword gets the four-space prefix.
                            default:
                                {
                                    //単語はスペース区切りで改行
                                    if (blnFrom)
                                    {
                                        strNewLine = "    ";
                                        blnFrom = false;
                                        strNextLine = "\r\n";
                                    }
                                    else if (blnInsert)
                                    {
                                        // INSERT takes two plain words. The table name ends the
                                        // "INSERT INTO t" line, and the first word after it,
                                        // normally the first column after "(", takes the
                                        // four-space prefix.
                                        if (!blnInsertInto)
                                        {
                                            blnInsertInto = true;
                                            strNextLine = "\r\n";
                                        }
                                        else
                                        {
                                            blnInsert = false;
                                            blnInsertInto = false;
                                            strNewLine = "    ";
                                            strNextLine = "\r\n";
                                        }
                                    }
                                    else if (blnUpdate)
                                    {
                                        // UPDATE likewise takes two plain words. The table name
                                        // stays on the line followed by a space so that SET joins
                                        // it, and the first name after SET takes the prefix.
                                        if (!blnUpdateTable)
                                        {
                                            blnUpdateTable = true;
                                            strNextLine = " ";
                                        }
                                        else
                                        {
                                            blnUpdate = false;
                                            blnUpdateTable = false;
                                            strNewLine = "    ";
                                            strNextLine = "\r\n";
                                        }
                                    }
                                    else if (blnDelete)
                                    {
                                        // After DELETE, the table name ends the "DELETE FROM t"
                                        // line with no prefix.
                                        blnDelete = false;
                                        strNextLine = "\r\n";
                                    }
                                    else if (blnDrop)
                                    {
                                        blnDrop = false;
                                        strNextLine = "\r\n";
                                    }
                                    else if (blnCreate)
                                    {
                                        blnCreate = false;
                                        strNextLine = "\r\n";
                                    }
                                    else if (blnValues)
                                    {
                                        // The first value after VALUES takes the four-space prefix
                                        // and is written after the "(" line.
                                        blnValues = false;
                                        strNewLine = "    ";
                                        strNextLine = "\r\n";
                                    }
                                    else if (blnFromTable)
                                    {
                                        // FROM, WHERE, GROUP BY and ORDER BY each give only their
                                        // first plain word the four-space prefix. Later words in
                                        // the clause start their lines at the level indent alone.
                                        blnFromTable = false;
                                        strNewLine = "    ";
                                        strNextLine = "\r\n";
                                    }
                                    else if (blnWhere)
                                    {
                                        blnWhere = false;
                                        strNewLine = "    ";
                                        strNextLine = "\r\n";
                                    }
                                    else if (blnGroupBy)
                                    {
                                        blnGroupBy = false;
                                        strNewLine = "    ";
                                        strNextLine = "\r\n";
                                    }
                                    else if (blnOrderBy)
                                    {
                                        blnOrderBy = false;
                                        strNewLine = "    ";
                                        strNextLine = "\r\n";
                                    }
                                    else if (blnHaving)
                                    {
                                        // Words after HAVING are pulled onto the previous line
                                        // after a space. blnHaving stays set until a clause
                                        // keyword clears it. HAVING itself already ends with a
                                        // space.
                                        if (sbSql.ToString().EndsWith("\r\n"))
                                        {
                                            sbSql.Remove(sbSql.Length - 2, 2);
                                            strNewLine = " ";
                                        }
                                        strNextLine = "\r\n";
                                    }
                                    else
                                    {
                                        // Any other plain word ends its line. Names, values and
                                        // keywords outside the table each get a line of their own
                                        // unless a following operator, comma or keyword joins
                                        // them.
                                        strNextLine = "\r\n";
                                        if (intCntSelect == 1)
                                        {
                                            intCntSelect = 2;
                                        }
                                    }
                                    break;
                                }
                        }
                    }

                    //インデント
                    if (intCntSelect == 0)
                    {
                        // The indent comes before strNewLine, so a prefix such as the four spaces
                        // of a clause's first word is added on top of the level indent.
                        for (int iLoop = 0; iLoop < (idx + idx2); iLoop++)
                        {
                            sbSql.Append("    ");
                        }
                    }

                    if (intCntSelect == 2)
                    {
                        intCntSelect = 0;
                    }

                    // Every word is written as prefix, word, suffix. Where a word must join the
                    // previous line, the previous suffix has already been cut from sbSql.
                    sbSql.Append(strNewLine);
                    sbSql.Append(strWord);
                    sbSql.Append(strNextLine);
                }

                strSql = sbSql.ToString();

                // Markers are put back in index order, and each is replaced whole.
                for (int iKeep = 0; iKeep < aryKeep.Count; iKeep++)
                {
                    string strKeep = (string)aryKeep[iKeep];
                    string strMark = "\u0001" + iKeep + "\u0001";
                    // A line comment has to end its line, or the words after it would become
                    // comment text.
                    if (strKeep.StartsWith("--") && strSql.IndexOf(strMark + "\r\n") == -1)
                    {
                        // Example: a comment inside a LIKE tail is followed by a space rather than
                        // a line break. That space is dropped and "\r\n" is added to the comment,
                        // so the following word starts a new line.
                        strSql = strSql.Replace(strMark + " ", strMark);
                        strKeep += "\r\n";
                    }
                    strSql = strSql.Replace(strMark, strKeep);
                }

                // A line break at the very start is removed. The break written after the last word
                // stays.
                if (strSql.IndexOf("\r\n") == 0)
                {
                    strSql = strSql.Substring(2);

                }

                strOutSql = strSql;

            }
            catch (Exception ex)
            {
                //ログ取得
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
                                System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }

            return strOutSql;
        }

        #endregion

        #region プライベート関数

        /// <summary>
        /// 文字が予約語と一致するかを返す
        /// </summary>
        /// <param name="strCheck">チェック文字</param>
        /// <returns></returns>
        private bool ChkReserve(string strCheck)
        {
            // Compares the upper-cased word with each entry by ordinary string equality, so the
            // word's case is ignored but the entries themselves must be upper case.
            bool blnRet = false;

            try
            {
                var resAry = from ResAry in aryReserve.Cast<ReserveArray>()
                             where ResAry.strReserve == strCheck.ToUpper()
                             select new
                             {
                                 Reserve = ResAry.strReserve
                             };

                // Any match counts, and duplicate entries make no difference. A null word yields
                // false.
                if (resAry.Count() != 0)
                {
                    blnRet = true;
                }
            }
            catch (Exception ex)
            {
                //ログ取得
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
                                System.Reflection.MethodBase.GetCurrentMethod().Name, ex);

                blnRet = false;
            }
            return blnRet;
        }

        /// <summary>
        /// 文字が予約語と一致するか
        /// またどのカラーに着色するかのリターンを行う
        /// </summary>
        /// <param name="strCheck">チェック文字</param>
        /// <returns></returns>
        private int ChkReserveAndGetColor(string strCheck)
        {
            // -1 means the word is not in the table or its colour code could not be read.
            // CheckAndChangeColor leaves such words uncoloured.
            int intRet = -1;

            try
            {
                var resAry = from ResAry in aryReserve.Cast<ReserveArray>()
                             where ResAry.strReserve == strCheck.ToUpper()
                             select new
                             {
                                 Reserve = ResAry.strReserve,
                                 Color = ResAry.strColor
                             };

                // When one word has several entries, the loop keeps the colour of the last one in
                // table order. Colour text that is not a number makes Convert.ToInt32 throw, and
                // the result becomes -1.
                foreach (var resFromAry in resAry)
                {
                    intRet = Convert.ToInt32(resFromAry.Color);
                }
            }
            catch (Exception ex)
            {
                //ログ取得
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
                                System.Reflection.MethodBase.GetCurrentMethod().Name, ex);

                intRet = -1;
            }
            return intRet;
        }

        /// <summary>
        /// インデントされたSQLを色付けする
        /// </summary>
        /// <param name="rtb">テキストボックス</param>
        public void ChangeRichTextBoxColorSQL(ref NtRichTextBox rtb)
        {
            // Exceptions are logged and not rethrown.
            try
            {
                // The colouring runs on a separate box that holds a copy of the text and font. rtb
                // changes only when the finished RTF is assigned below.
                NtRichTextBox ntRich = new NtRichTextBox();

                ntRich.Text = rtb.Text;
                ntRich.Font = rtb.Font;

                // intST is the start of the word or comment being read. blnWord and the two
                // comment flags tell which of these is being read, and blnSlashItigoFlg skips one
                // character.
                int intST = 0;
                bool blnWord = false;
                bool blnCommentSimple = false;
                bool blnCommentComplex = false;
                bool blnSlashItigoFlg = false;

                // ワード文字の検索を行い、色付けをする
                for (int iLoop = 0; iLoop < ntRich.Text.Length; iLoop++)
                {
                    // Skips the "/" that closes a block comment, so it is not read as the start of
                    // a new token.
                    if (blnSlashItigoFlg)
                    {
                        blnSlashItigoFlg = false;
                        continue;
                    }

                    #region if文

                    //コメント文の場合処理を行う
                    if (blnCommentSimple)
                    {
                        // A line comment runs to the next "\n", which is left out of the coloured
                        // range; a "\r" before it falls inside.
                        if (ntRich.Text.Substring(iLoop, 1) == "\n")
                        {
                            blnCommentSimple = false;
                            //コメントの色付けを行う。
                            CommentChangeColor(ref ntRich, intST, (iLoop - intST));
                        }
                    }
                    else if (blnCommentComplex)
                    {
                        // The bound check keeps Substring inside the text when "*" is the last
                        // character.
                        if (iLoop + 1 < ntRich.Text.Length && ntRich.Text.Substring((iLoop + 1), 1) == "/" 
                            && ntRich.Text.Substring(iLoop, 1) == "*")
                        {
                            // The coloured range starts at the opening "/", and its length counts
                            // up to and including the "*" at iLoop.
                            blnCommentComplex = false;
                            //コメントの色付けを行う。
                            CommentChangeColor(ref ntRich, intST, ((iLoop - intST) + 1));
                            blnSlashItigoFlg = true;
                        }
                    }
                    else if (iLoop + 1 < ntRich.Text.Length && ntRich.Text.Substring((iLoop + 1), 1) == "-" 
                        && ntRich.Text.Substring(iLoop, 1) == "-")
                    {
                        // A word that runs straight into "--" is coloured first, ending at the
                        // dash. The comment then starts at the first dash, and the second dash
                        // falls inside it.
                        blnCommentSimple = true;

                        if (blnWord)
                        {
                            //文字の色付けを行う。
                            CheckAndChangeColor(ref ntRich, intST, (iLoop - intST));
                        }

                        blnWord = false;
                        intST = iLoop;
                    }
                    else if (iLoop + 1 < ntRich.Text.Length && ntRich.Text.Substring((iLoop + 1), 1) == "*" 
                        && ntRich.Text.Substring(iLoop, 1) == "/")
                    {
                        blnCommentComplex = true;
                        if (blnWord)
                        {
                            //文字の色付けを行う。
                            CheckAndChangeColor(ref ntRich, intST, (iLoop - intST));
                        }

                        blnWord = false;
                        intST = iLoop;
                    }

                    #endregion

                    else if (char.IsLetterOrDigit(ntRich.Text, iLoop) 
                        || ntRich.Text.Substring(iLoop, 1) == "_")
                    {
                        // Letters, digits and "_" extend a word. char.IsLetterOrDigit accepts
                        // Unicode letters, so non-Latin text forms words too. Quoted text gets no
                        // special handling, so a reserved word inside quotes is coloured as well.
                        if (!blnWord)
                        {
                            blnWord = true;
                            intST = iLoop;
                        }
                    }
                    else
                    {
                        // Any other character closes the current word, which is looked up and
                        // coloured if it is reserved. The closing character itself is not coloured
                        // here.
                        if (blnWord)
                        {
                            blnWord = false;
                            //文字の色付けを行う。
                            CheckAndChangeColor(ref ntRich, intST, (iLoop - intST));
                        }
                    }
                }

                //途中で終わっていたら処理する
                if (blnWord)
                {
                    //文字の色付けを行う。
                    CheckAndChangeColor(ref ntRich, intST, (ntRich.Text.Length - intST));
                }
                else if (blnCommentSimple || blnCommentComplex)
                {
                    //コメントの色付けを行う。
                    CommentChangeColor(ref ntRich, intST, (ntRich.Text.Length - intST));
                }

                // The coloured copy replaces rtb's content as RTF. The caret is then put at the
                // start with nothing selected, and black is set as the typing colour.
                rtb.Rtf = ntRich.Rtf;
                // The copy is disposed only after its RTF has been read.
                ntRich.Dispose();
                rtb.SelectionLength = 0;
                rtb.SelectionStart = 0;
                rtb.ForeColor = Color.Black;
                rtb.SelectionColor = Color.Black;
            }
            catch (Exception ex)
            {
                //ログ取得
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
                                System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// コメントの色付けを行う
        /// </summary>
        /// <param name="ntRich">NT リッチテキストボックスコントロール</param>
        /// <param name="intST">開始位置</param>
        /// <param name="intLen">レングス</param>
        private void CommentChangeColor(ref NtRichTextBox ntRich, int intST, int intLen)
        {
            try
            {
                // Selects the range on the working box and sets it green. intST and intLen come
                // from the scan in ChangeRichTextBoxColorSQL.
                ntRich.SelectionStart = intST;
                ntRich.SelectionLength = intLen;
                ntRich.SelectionColor = Color.Green;
            }
            catch (Exception ex)
            {
                //ログ取得
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
                                System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// チェック文字列が予約語と一致するかを判定し、一致するなら色付けを行う
        /// </summary>
        /// <param name="ntRich">NT リッチテキストボックスコントロール</param>
        /// <param name="intST">開始位置</param>
        /// <param name="intLen">レングス</param>
        private void CheckAndChangeColor(ref NtRichTextBox ntRich, int intST, int intLen)
        {
            try
            {
                // Codes 1, 2 and 3 map to blue, Peru and dark grey. -1 and any other code leave
                // the word's colour as it is.
                switch (ChkReserveAndGetColor(ntRich.Text.Substring(intST, intLen)))
                {
                    case 1:
                        {
                            ntRich.SelectionStart = intST;
                            ntRich.SelectionLength = intLen;
                            ntRich.SelectionColor = Color.Blue;
                            break;
                        }
                    case 2:
                        {
                            ntRich.SelectionStart = intST;
                            ntRich.SelectionLength = intLen;
                            ntRich.SelectionColor = Color.Peru;
                            break;
                        }
                    case 3:
                        {
                            ntRich.SelectionStart = intST;
                            ntRich.SelectionLength = intLen;
                            ntRich.SelectionColor = Color.DarkGray;
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                //ログ取得
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
                                System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        #endregion
    }

    #endregion
}
