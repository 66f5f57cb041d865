/*
 * Wraps one SQLite connection for a form-length lifetime. It opens a database file, runs SQL text
 * as readers, non-queries, DataTables or adapter updates, and drives transactions with plain
 * begin, Commit and rollback statements. Every reader it hands out goes through Track into
 * lstReader, and CloseDataBaes closes those readers before it closes the connection. Most methods
 * catch their own exceptions, log them through NtLog and return a fallback such as null, 0, an
 * empty table or an error flag or code, so callers must check results instead of catching. No
 * method checks ConnectStatus or TransactionStatus before running SQL.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SQLite;
using FenbeLia.RenbeNex;

namespace FenbeLia.NtDataBase
{
    /// <summary>
    /// データベースアクセスクラス
    /// Form_Load
    /// Form_Unloadと同ライフサイクルを想定
    /// </summary>
    public class NtDataBase : IDisposable
    {
        /// <summary>
        /// True only after a constructor or OpenDataBaes has opened conSql without error;
        /// CloseDataBaes and Dispose set it back to false.
        /// </summary>
        private bool blnConnectStatus;
        /// <summary>
        /// Set by a successful BeginTransaction and cleared only by a successful Commit or
        /// Rollback, so a failed Commit or Rollback leaves it true.
        /// </summary>
        private bool blnTransactionStatus;
        /// <summary>
        /// The single connection shared by every query method. It is null until a file is opened
        /// and again after CloseDataBaes, and while it is null the SQL methods take their error
        /// paths.
        /// </summary>
        private SQLiteConnection conSql;
        /// <summary>
        /// Set by the first Dispose(bool) call, from either Dispose or the finalizer; after that,
        /// further calls do nothing.
        /// </summary>
        private bool _disposed = false;
        /// <summary>
        /// Readers handed out on this connection. With this provider a reader that was not read to
        /// its end keeps its read lock after the connection closes, so CloseDataBaes closes them.
        /// </summary>
        private System.Collections.Generic.List<SQLiteDataReader> lstReader = new System.Collections.Generic.List<SQLiteDataReader>();

        /// <summary>リーダーを記録して返す</summary>
        private SQLiteDataReader Track(SQLiteDataReader rdr)
        {
            // The list grows by one for each reader and is emptied only by CloseDataBaes, so
            // readers that callers have already disposed stay referenced until then.
            lstReader.Add(rdr);
            return rdr;
        }

        /// <summary>データベースコネクション結果</summary>
        public bool ConnectStatus
        {
            get { return blnConnectStatus; }
        }

        /// <summary>トランザクション中かどうか</summary>
        public bool TransactionStatus
        {
            get { return blnTransactionStatus; }
        }

        #region デストラクタ
        /// <summary>
        /// Runs only when Dispose was not called, because Dispose suppresses finalization.
        /// </summary>
        ~NtDataBase()
        {
            // The connection may already be finalized here, so only the flag is set.
            Dispose (false);
        }//デストラクタ NtDataBase(終了)
        #endregion

        #region コンストラクタ
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public NtDataBase()
        {
            try
            {
                // This constructor opens nothing, so OpenDataBaes must be called before any SQL
                // runs; until then conSql is null.
                _disposed = false;
                blnConnectStatus = false;
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name,ex);
                blnConnectStatus = false;
            }
        }//デフォルトコンストラクタ(終了)

        /// <summary>
        /// 引数指定コンストラクタ
        /// </summary>
        /// <param name="DBFilePath">DBFilePath</param>
        public NtDataBase(string DBFilePath)
        {
            try
            {
                _disposed = false;
                // A missing file leaves the object unconnected and is not logged, so this
                // constructor never creates a new database file.
                if (System.IO.File.Exists(DBFilePath) == false)
                {
                    blnConnectStatus = false;
                }
                else
                {
                    conSql = new SQLiteConnection("Data Source=" + DBFilePath);
                    conSql.Open();
                    // This provider's Open does not read the file, so the header is read here and a
                    // file that is not a database fails with NotADb as it did on Open before.
                    using (SQLiteCommand cmdCheck = new SQLiteCommand("SELECT COUNT(*) FROM sqlite_master", conSql))
                    {
                        cmdCheck.ExecuteScalar();
                    }
                    // Reached only when both Open and the sqlite_master probe succeed.
                    blnConnectStatus = true;
                }
            }
            catch (SQLiteException ex)
            {
                // A file that exists but is not a SQLite database is treated as an expected
                // outcome and is not logged, while any other SQLite error is logged; both leave
                // the status false.
                if (ex.ResultCode != SQLiteErrorCode.NotADb)
                {
                    NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name,ex);
                }
                blnConnectStatus = false;
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name,ex);
                blnConnectStatus = false;
            }
        }//引数指定コンストラクタ(終了)

        #endregion


        /// <summary>オブジェクト破棄メソッド</summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;
            // Only the explicit Dispose path closes conSql, and it leaves the readers in lstReader
            // as they are, unlike CloseDataBaes.
            if (disposing)
            {
                blnConnectStatus = false;
                if (conSql != null)
                {
                    conSql.Close();
                    conSql.Dispose();
                }
            }
            _disposed = true;
        }//オブジェクト破棄メソッド(終了)

        /// <summary>オブジェクト破棄メソッド</summary>
        public void Dispose() 
        {
            Dispose(true);
            // Finalization is skipped because the connection has already been released.
            GC.SuppressFinalize(this);
        }//オブジェクト破棄メソッド(終了)

        /// <summary>
        ///  SQLiteデータベースオープン
        /// </summary>
        /// <param name="DBFilePath">DBFilePath</param>
        /// <returns>オープン結果</returns>
        public bool OpenDataBaes(string DBFilePath)
        {
            try
            {
                // Unlike the constructor, there is no existence check here, so a missing path is
                // created as a new empty database. Any earlier conSql is closed first.
                CloseDataBaes();
                // CloseDataBaes has already disposed and nulled any previous connection, so this
                // one replaces it. There is also no sqlite_master probe here, so a file that is
                // not a database can open without error and fail only on its first query.
                conSql = new SQLiteConnection("Data Source=" + DBFilePath);
                conSql.Open();
                blnConnectStatus = true;
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name,ex);    
                blnConnectStatus = false;
            }
            // Returns the same value that ConnectStatus now holds: true on success, or false after
            // a logged failure.
            return blnConnectStatus;
        }//SQLiteデータベースオープン(終了)

        /// <summary>
        ///  SQLiteデータベースクローズ
        /// </summary>
        public void CloseDataBaes()
        {
            try
            {
                // The flag is cleared first, so ConnectStatus reads false even if closing a reader
                // or the connection throws.
                blnConnectStatus = false;
                // Readers are closed before the connection, so their read locks are released
                // before it goes away.
                foreach (SQLiteDataReader rdr in lstReader)
                {
                    rdr.Close();
                }
                lstReader.Clear();
                if (conSql != null)
                {
                    conSql.Close();
                    conSql.Dispose();
                    // Nulling conSql lets a later Dispose or CloseDataBaes skip the connection,
                    // and makes the query methods fail until OpenDataBaes runs again.
                    conSql = null;
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged; if a reader's Close threw, lstReader is not
                // cleared and conSql may still be set.
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name,ex);
            }
        }//SQLiteデータベースクローズ(終了)

        /// <summary>
        /// トランザクション制御のSQLを実行し、失敗したら例外を投げる
        /// </summary>
        /// <param name="SQL">begin, Commit, rollback</param>
        private void ExecuteTransactionSql(string SQL)
        {
            // Turns the flag-style ExecuteNonQuery overload into an exception, so each transaction
            // method can handle SQL failures and its own logging in one try/catch.
            bool blnErr = false;
            Exception excErr = null;
            ExecuteNonQuery(SQL, ref blnErr, ref excErr);
            if (blnErr)
            {
                throw excErr;
            }
        }

        /// <summary>
        /// トランザクション開始
        /// </summary>
        /// <returns>0:OK 9:Error</returns>
        public int BeginTransaction()
        {
            int intRetCDe = 0;
            try
            {
                // SQLite does not nest transactions, so calling begin while a transaction is
                // already open fails, and the method returns 9.
                ExecuteTransactionSql("begin");
                blnTransactionStatus = true;
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name,ex);
                // A failed begin clears the flag, even when an earlier transaction is still open
                // on the connection.
                blnTransactionStatus = false;
                intRetCDe = 9;
            }

            return intRetCDe;
        }//トランザクション開始(終了)

        /// <summary>
        /// トランザクション終了（コミット）
        /// </summary>
        /// <returns>0:OK 9:Error</returns>
        public int Commit()
        {
            int rtnCde = 0;
            try
            {
                ExecuteTransactionSql("Commit");
                // The flag is cleared only after COMMIT succeeds; on failure it keeps its previous
                // value.
                blnTransactionStatus = false;
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name,ex);
                // Returns 9 on any failure, including a Commit with no open transaction, which
                // SQLite rejects.
                rtnCde = 9;
            }

            return rtnCde;
        }//トランザクション終了（コミット）(終了)

        /// <summary>
        /// トランザクション終了（ロールバック）
        /// </summary>
        /// <returns>0:OK 9:Error</returns>
        public int Rollback()
        {
            int rtnCde = 0;
            try
            {
                ExecuteTransactionSql("rollback");
                // As with Commit, the flag changes only when the statement succeeds.
                blnTransactionStatus = false;
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name,ex);
                rtnCde = 9;
            }

            return rtnCde;
        }//トランザクション終了（ロールバック）(終了)

        /// <summary>
        /// SQLiteDataReaderを取得して返す
        /// </summary>
        /// <param name="SQL">SQL文</param>
        /// <returns>取得できたSQLiteDataReader</returns>
        public SQLiteDataReader ExecuteReaderOriginal(string SQL)
        {
            SQLiteCommand cmdSql = null;

            try
            {
                // The command is disposed on leaving the using block, while the reader it produced
                // is returned to the caller.
                using (cmdSql = new SQLiteCommand(SQL, conSql))
                {
                    // Unlike ExecuteReader, this returns the raw SQLiteDataReader, so NULL columns
                    // and conversion errors reach the caller without NtDataReader's fallbacks.
                    return Track(cmdSql.ExecuteReader());
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
                // Returns null rather than an empty reader on failure, so callers must check for
                // null before reading.
                return null;
            }

        }//SQLiteDataReaderを取得して返す(終了)

        /// <summary>
        /// NtDataReaderを取得して返す
        /// </summary>
        /// <param name="SQL">SQL文</param>
        /// <returns>取得できたNtDataReader</returns>
        public NtDataReader ExecuteReader(string SQL)
        {
            SQLiteCommand cmdSql;

            try
            {
                // The NtDataReader is created empty and its SqlReader is filled in below. The
                // caller reads and disposes it.
                NtDataReader ntReader = new NtDataReader();
                using (cmdSql = new SQLiteCommand(SQL, conSql))
                {
                    //コマンド生成の際に、接続情報を渡して
                    //１つのコネクションで複数のデータリーダークラスを使用するとエラーになる
                    ntReader.SqlReader = Track(cmdSql.ExecuteReader());
                    return ntReader;
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name,ex);
                // A failed query is logged and returns null; the half-built NtDataReader is
                // dropped without a reader.
                return null;
            }

        }//NtDataReaderを取得して返す(終了)

        /// <summary>
        /// NtDataReaderを取得して返す
        /// </summary>
        /// <param name="SQL">SQL文</param>
        /// <param name="Err">エラーフラグ(Trueの場合ROLLBACK)</param>
        /// <returns>取得できたNtDataReader</returns>
        public NtDataReader ExecuteReader(string SQL, ref bool Err, ref System.Exception exception)
        {
            SQLiteCommand cmdSql = null;
            // Err is reset on entry so a value from an earlier call does not carry over; exception
            // is written only on failure, so after a success it keeps whatever value it had.
            Err = false;

            try
            {
                NtDataReader ntReader = new NtDataReader();
                using (cmdSql = new SQLiteCommand(SQL, conSql))
                {
                    //コマンド生成の際に、接続情報を渡して
                    //１つのコネクションで複数のデータリーダークラスを使用するとエラーになる
                    ntReader.SqlReader = Track(cmdSql.ExecuteReader());
                    return ntReader;
                }
            }
            catch (Exception ex)
            {
                // This overload does not log; the exception is handed back through the ref
                // parameters and the method returns null.
                Err = true;
                exception = ex;
                return null;
            }

        }//NtDataReaderを取得して返す(終了)


        /// <summary>
        /// SQL実行
        /// </summary>
        /// <param name="SQL">SQL文</param>
        /// <returns>SQLで影響を受ける行数</returns>
        public int ExecuteNonQuery(string SQL)
        {
            int intRetData = 0;
            SQLiteCommand cmdSql = null;

            try
            {
                using (cmdSql = new SQLiteCommand(SQL, conSql))
                {
                    // Returns the provider's count of affected rows; for example, an UPDATE that
                    // changes three rows returns 3.
                    intRetData = cmdSql.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name,ex);
            }

            // A failed statement also returns 0 after logging, so 0 alone cannot tell a failure
            // from a statement that changed no rows.
            return intRetData;
        }//終了

        /// <summary>
        /// SQL実行
        /// </summary>
        /// <param name="SQL">SQL文</param>
        /// <returns>SQLで影響を受ける行数</returns>
        public int ExecuteNonQuery(string SQL, ref bool Err, ref Exception exception)
        {
            int intRetData = 0;
            SQLiteCommand cmdSql = null;
            // Err starts false on every call, while exception is assigned only on failure.
            Err = false;

            try
            {
                using (cmdSql = new SQLiteCommand(SQL, conSql))
                {
                    intRetData = cmdSql.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // No logging here; ExecuteTransactionSql turns this flag into a thrown exception.
                Err = true;
                exception = ex;
            }
            return intRetData;

        }//終了

        /// <summary>
        /// メモリ上のDBにてSQLを実行して、結果のみ返す
        /// </summary>
        /// <param name="SQL">実行SQL文</param>
        /// <param name="exception">発生した例外</param>
        /// <returns>False:正常 True:異常</returns>
        public bool CheckExecuteSQLInMemory(string SQL, ref System.Exception exception)
        {
            bool blnRetData = false;
            try
            {
                // A fresh, empty in-memory database is used, so the SQL never touches the opened
                // file, and SQL that refers to tables in that file reports an error here.
                using (SQLiteConnection conMemory = new SQLiteConnection("Data Source=:memory:"))
                {
                    conMemory.Open();
                    SQLiteCommand cmdMemory;
                    using (cmdMemory = new SQLiteCommand(SQL, conMemory))
                    {
                        //SQL文を実行
                        //結果のみ受け取る
                        cmdMemory.ExecuteNonQuery();
                    }
                    conMemory.Close();
                }
             }
             catch (System.Exception ex)
             {
                exception = ex;
                // True means the SQL failed; on success, exception is left unchanged.
                blnRetData= true;
             }
             return blnRetData;
        }//終了

        /// <summary>
        /// データテーブルを取得して返す
        /// </summary>
        /// <param name="SQL">SQL文</param>
        /// <returns>取得できたDataTable</returns>
        public DataTable GetDataTable(string SQL, string strTableName)
        {
            try
            {
                // conSql is already open, so the adapter uses it as it is. Fill loads every row
                // into memory, and no reader is added to lstReader.
                using (SQLiteDataAdapter sda = new SQLiteDataAdapter(SQL, conSql))
                {
                    DataSet ds = new DataSet();
                    // strTableName names the DataTable that Fill creates; for example, "T1" yields
                    // ds.Tables["T1"], which is also Tables[0] because the DataSet starts empty.
                    sda.Fill(ds, strTableName);

                    if (ds.Tables[0] != null)
                    {
                        return ds.Tables[0];
                    }
                    else
                    {
                        return new DataTable();
                    }
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name,ex);
                // Any failure returns an empty DataTable with no columns, whereas a query that
                // matches no rows still returns its columns.
                return new DataTable();
            }

        }//データテーブルを取得して返す(終了)

        /// <summary>
        /// データテーブルをデータベースに反映する
        /// </summary>
        /// <param name="SQL">SQL文 SelectのみでOK</param>
        /// <param name="dtData">反映させるDataTable</param>
        /// <returns>False：正常 True：異常</returns>
        public bool SetDataTable(string SQL, DataTable dtData)
        {
            bool blnRetData = false;
            SQLiteDataAdapter da;
            SQLiteCommandBuilder cb;

            try
            {
                // SQL is the SELECT from which SQLiteCommandBuilder derives the INSERT, UPDATE and
                // DELETE statements, so it has to read a single table and include its key columns.
                using (da = new SQLiteDataAdapter(SQL, conSql))
                {
                    using (cb = new SQLiteCommandBuilder(da))
                    {
                        // With SetAllValues false, each generated UPDATE sets only the columns
                        // that changed in that row.
                        cb.SetAllValues = false;
                        // OverwriteChanges makes the WHERE clause match on the key columns only,
                        // so a row changed elsewhere since it was read is overwritten instead of
                        // raising a concurrency error.
                        cb.ConflictOption = ConflictOption.OverwriteChanges;

                        // Each command is built separately and a build failure is ignored, for
                        // example when the table has no primary key; the adapter then fails only
                        // if dtData holds a row that needs the missing command.
                        try { da.UpdateCommand = cb.GetUpdateCommand(); }
                        catch { }
                        try { da.InsertCommand = cb.GetInsertCommand(); }
                        catch { }
                        try { da.DeleteCommand = cb.GetDeleteCommand(); }
                        catch { }

                        // Update sends dtData's added, modified and deleted rows one at a time and
                        // stops at the first error; rows already sent stay written unless a
                        // transaction opened with BeginTransaction is rolled back.
                        da.Update(dtData);
                    }
                }
            }
            catch (SQLiteException ex)
            {
                blnRetData = true;
                SQLiteErrorCode intErrCde = ex.ResultCode;
                // Constraint violations, such as a duplicate key, still return true but are not
                // logged.
                if (intErrCde != SQLiteErrorCode.Constraint)
                {
                    NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name,ex);
                }
            }
            catch (Exception ex)
            {
                blnRetData = true;
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name,ex);
            }

            // False means every change was written; true means an exception occurred.
            return blnRetData;

        }//データテーブルをデータベースに反映する(終了)

        /// <summary>
        /// オブジェクト一覧を取得
        /// </summary>
        /// <returns>True：オブジェクト有り False：無し</returns>
        public bool CheckDBFile()
        {
            bool blnRetData = false;

            try
            {
                // Lists every object, not only tables, from both the main and temp schemas; only
                // whether any row exists matters.
                StringBuilder strSQL = new StringBuilder();
                strSQL.AppendLine("    SELECT");
                strSQL.AppendLine("     *");
                strSQL.AppendLine("    FROM");
                strSQL.AppendLine("     sqlite_master");
                strSQL.AppendLine("UNION ALL");
                strSQL.AppendLine("    SELECT");
                strSQL.AppendLine("     *");
                strSQL.AppendLine("    FROM");
                strSQL.AppendLine("     sqlite_temp_master");

                using (NtDataReader ntRs = new NtDataReader())
                {
                    using (SQLiteCommand cmdSql = new SQLiteCommand(strSQL.ToString(), conSql))
                    {
                        ntRs.SqlReader = Track(cmdSql.ExecuteReader());
                        // True if either schema holds any table, index, view or trigger, so a new,
                        // empty database file returns false. The using blocks dispose the reader
                        // at once, but it stays in lstReader until CloseDataBaes.
                        blnRetData = ntRs.HasRows;
                    }
                }
            }
            catch (Exception ex)
            {
                blnRetData = false;
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name,ex);
            }
            return blnRetData;
        }//終了

        /// <summary>
        /// DBにあるテーブル一覧を取得するメソッド
        /// </summary>
        /// <returns>テーブル一覧を格納したNtDataReader</returns>
        public NtDataReader GetTableNameList()
        {
            try
            {
                // The final ORDER BY sorts the whole UNION ALL by name, so main and temp entries
                // are interleaved, and a name present in both schemas appears twice.
                StringBuilder strSQL = new StringBuilder();
                strSQL.AppendLine("    SELECT");
                strSQL.AppendLine("     name");
                strSQL.AppendLine("    ,type");
                strSQL.AppendLine("    FROM");
                strSQL.AppendLine("     sqlite_master");
                strSQL.AppendLine("    WHERE type='table'");
                strSQL.AppendLine("       OR type='view'");
                strSQL.AppendLine("UNION ALL");
                strSQL.AppendLine("    SELECT");
                strSQL.AppendLine("     name");
                strSQL.AppendLine("    ,type");
                strSQL.AppendLine("    FROM");
                strSQL.AppendLine("     sqlite_temp_master");
                strSQL.AppendLine("    WHERE type='table'");
                strSQL.AppendLine("       OR type='view'");
                strSQL.AppendLine("    ORDER BY name");

                // Not in a using block, because ownership of the NtDataReader, and through it of
                // the SQLiteDataReader, passes to the caller.
                NtDataReader ntRs = new NtDataReader();
                using (SQLiteCommand cmdSql = new SQLiteCommand(strSQL.ToString(), conSql))
                {
                    ntRs.SqlReader = Track(cmdSql.ExecuteReader());
                    return ntRs;
                }
                
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name,ex);
                // Returns null on failure, as ExecuteReader does.
                return null;
            }

        }//終了

    }
}
