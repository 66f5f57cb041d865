/*
 * Wraps a SQLiteDataReader so that every column getter checks for NULL and catches exceptions,
 * returning a fixed fallback value instead of throwing. NtDataBase creates the wrapper empty and
 * assigns SqlReader afterwards; callers then loop on Read, call the getters by column index or
 * name, and dispose the wrapper to dispose the inner reader. Failures are logged through NtLog,
 * but a NULL column and an error return the same value, so the result alone cannot tell them
 * apart. The fallback depends on the type: an empty string, zero, false, null, the type's
 * MinValue, or -1 for decimals.
 */
using System;
using System.Data;
using System.ComponentModel;
using FenbeLia.RenbeNex;

using System.Data.SQLite;

namespace FenbeLia.NtDataBase
{
    /// <summary>
    /// SQLiteDataReaderを再構築したクラス
    /// </summary>
    public class NtDataReader : IDisposable
    {
        /// <summary>
        /// Public and assignable at any time. It is null until NtDataBase sets it, and assigning a
        /// new reader does not dispose the previous one.
        /// </summary>
        public SQLiteDataReader SqlReader;
        private bool _disposed = false;

        /// <summary>データセットのデータ存在フラグを返す</summary>
        [Description("SqlReaderの現在行のデータ存在フラグ(True：有り False：無し)")]
        public bool HasRows
        {
            // Reports whether the result set has any rows at all, whatever position Read has
            // reached; false when no reader is attached.
            get { return (SqlReader != null) ?SqlReader.HasRows : false; }
        }

        /// <summary>フィールドの数を返す</summary>
        [Description("フィールドの数を返す")]
        public int FieldCount
        {
            // The result's column count, or 0 without a reader; valid indexes for the getters run
            // from 0 to FieldCount - 1.
            get { return (SqlReader != null) ? SqlReader.FieldCount : 0; }
        }

        #region デストラクタ
        /// <summary>
        /// Runs only when Dispose was not called, because Dispose suppresses finalization.
        /// </summary>
        ~NtDataReader()
        {
            // The reader may already be finalized here, so only the flag is set.
            Dispose(false);
        }//デストラクタ NtDataReader(終了)
        #endregion

        /// <summary>オブジェクト破棄メソッド</summary>
        protected virtual void Dispose(bool disposing)
        {
            // Repeat calls return at once, so disposing twice is harmless.
            if (_disposed) return;
            if (disposing)
            {
                // The inner reader is disposed only on the explicit Dispose path, and only when
                // one was attached.
                if (SqlReader != null)
                {
                    SqlReader.Dispose();
                }
            }
            _disposed = true;
        }//オブジェクト破棄メソッド(終了)

        /// <summary>オブジェクト破棄メソッド</summary>
        public void Dispose() 
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }//オブジェクト破棄メソッド(終了)

        /// <summary>
        /// SQLiteDataReader.Readメソッドのラッパー
        /// </summary>
        /// <returns>データ有無</returns>
        public bool Read()
        {
            try
            {
                // Moves to the next row; it has to return true before any getter can read a row.
                return SqlReader.Read();
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
                // An exception ends a while (Read()) loop as if the rows had run out, and a
                // missing reader behaves the same way because its NullReferenceException is caught
                // here.
                return false;
            }
        }//SQLiteDataReader.Readメソッドのラッパー(終了)

        /// <summary>
        /// SQLiteDataReader.IsDBNullメソッドのラッパー
        /// </summary>
        /// <param name="Index">項目PIndex</param>
        /// <returns>指定した列が null(Null) を含んでいるかどうかを示す値</returns>
        public bool IsDBNull(int Index)
        {

            try
            {
                return SqlReader.IsDBNull(Index);
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
                // An invalid index or a missing reader reports true, so callers treat the column
                // as NULL.
                return true;
            }
        }//SQLiteDataReader.IsDBNullメソッドのラッパー(終了)


        /// <summary>
        /// SQLiteDataReader.GetNameメソッドのラッパー
        /// </summary>
        /// <param name="Index">項目PIndex</param>
        /// <returns>指定した列の名前</returns>
        public string GetName(int Index)
        {
            string strRetData = string.Empty;

            try
            {
                // An out-of-range index, for example GetName(5) on a three-column result, is
                // logged and returns an empty string.
                strRetData = SqlReader.GetName(Index);
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
            return strRetData;

        }//SQLiteDataReader.GetNameメソッドのラッパー(終了)


        /// <summary>
        /// SQLiteDataReader.GetStringメソッドの変換ラッパー
        /// </summary>
        /// <param name="Index">項目PIndex</param>
        /// <returns>指定した列の文字列表現</returns>
        public string GetCnvString(int Index)
        {
            string strRetData = string.Empty;

            try
            {
                // NULL becomes an empty string and no exception is logged for it.
                if (!SqlReader.IsDBNull(Index))
                {
                    // Uses the indexer's boxed value and ToString, so any column type converts: an
                    // INTEGER 42 yields "42", and doubles and dates are formatted with the current
                    // culture.
                    strRetData = SqlReader[Index].ToString();
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
            return strRetData;

        }//SQLiteDataReader.GetStringメソッドの変換ラッパー(終了)

        /// <summary>
        /// SQLiteDataReader.GetStringメソッドの変換ラッパー
        /// </summary>
        /// <param name="FieldName">項目名</param>
        /// <returns>指定した列の文字列表現</returns>
        public string GetCnvString(string FieldName)
        {
            string strRetData = string.Empty;

            try
            {
                // Whether an unknown FieldName makes GetOrdinal return -1 or throw, the method
                // returns an empty string; only the throwing case is logged.
                int intIndex = SqlReader.GetOrdinal(FieldName);
                if (intIndex != -1)
                {
                    if (!SqlReader.IsDBNull(intIndex))
                    {
                        strRetData = SqlReader[intIndex].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
            return strRetData;

        }//SQLiteDataReader.GetStringメソッドの変換ラッパー(終了)

        /// <summary>
        /// SQLiteDataReader.GetBooleanメソッドのラッパー
        /// </summary>
        /// <param name="Index">項目PIndex</param>
        /// <returns>指定した列のブール値として解釈された値</returns>
        public bool GetBoolean(int Index)
        {
            bool blnRetData = false;

            try
            {
                // A NULL column and a failed conversion both return false.
                if (!SqlReader.IsDBNull(Index))
                {
                    blnRetData = SqlReader.GetBoolean(Index);
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
            return blnRetData;

        }//SQLiteDataReader.GetBooleanメソッドのラッパー(終了)

        /// <summary>
        /// SQLiteDataReader.GetByteメソッドのラッパー
        /// </summary>
        /// <param name="Index">項目PIndex</param>
        /// <returns>指定した列の８ビット符号なし整数として解釈される値</returns>
        public Byte GetByte(int Index)
        {
            Byte btRetData = 0;

            try
            {
                // A NULL column or an error returns 0, the same as a stored 0.
                if (!SqlReader.IsDBNull(Index))
                {
                    btRetData = SqlReader.GetByte(Index);
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
            return btRetData;

        }//SQLiteDataReader.GetByteメソッドのラッパー(終了)

        /// <summary>
        /// SQLiteDataReader.GetCharメソッドのラッパー
        /// </summary>
        /// <param name="Index">項目PIndex</param>
        /// <returns>指定した列の文字として解釈される値</returns>
        public char GetChar(int Index)
        {
            char chrRetData = '\0';

            try
            {
                // A NULL column or an error returns the '\0' character.
                if (!SqlReader.IsDBNull(Index))
                {
                    chrRetData = SqlReader.GetChar(Index);
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
            return chrRetData;

        }//SQLiteDataReader.GetCharメソッドのラッパー(終了)

        /// <summary>
        /// SQLiteDataReader.GetDateTimeメソッドのラッパー
        /// </summary>
        /// <param name="Index">項目PIndex</param>
        /// <returns>指定した列の日付および時刻データ値</returns>
        public DateTime GetDateTime(int Index)
        {
            DateTime dtmRetData = DateTime.MinValue;

            try
            {
                // NULL returns DateTime.MinValue, and a value the provider cannot read as a date
                // also ends with DateTime.MinValue after logging.
                if (!SqlReader.IsDBNull(Index))
                {
                    dtmRetData = SqlReader.GetDateTime(Index);
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
            return dtmRetData;

        }//SQLiteDataReader.GetDateTimeメソッドのラッパー(終了)

        /// <summary>
        /// SQLiteDataReader.GetDecimalメソッドのラッパー
        /// </summary>
        /// <param name="Index">項目PIndex</param>
        /// <returns>指定した列の固定小数点数</returns>
        public decimal GetDecimal(int Index)
        {
            // -1 is the fallback for both NULL and errors, which collides with a stored -1; check
            // IsDBNull first when -1 is a valid value.
            decimal decRetData = -1;

            try
            {
                if (!SqlReader.IsDBNull(Index))
                {
                    decRetData = SqlReader.GetDecimal(Index);
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
            return decRetData;

        }//SQLiteDataReader.GetDecimalメソッドのラッパー(終了)

        /// <summary>
        /// SQLiteDataReader.GetDoubleメソッドのラッパー
        /// </summary>
        /// <param name="Index">項目PIndex</param>
        /// <returns>指定した列の倍精度浮動小数点数</returns>
        public double GetDouble(int Index)
        {
            // Double.MinValue marks a NULL column or a failed read; for example, a NULL column
            // returns -1.7976931348623157E+308.
            double dblRetData = Double.MinValue;

            try
            {
                if (!SqlReader.IsDBNull(Index))
                {
                    dblRetData = SqlReader.GetDouble(Index);
                }

            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
            return dblRetData;

        }//SQLiteDataReader.GetDoubleメソッドのラッパー(終了)

        /// <summary>
        /// SQLiteDataReader.GetFloatメソッドのラッパー
        /// </summary>
        /// <param name="Index">項目PIndex</param>
        /// <returns>指定した列の単精度浮動小数点数</returns>
        public float GetFloat(int Index)
        {
            // float.MinValue, about -3.4E+38, marks a NULL column or a failed read.
            float fltRetData = float.MinValue;

            try
            {
                if (!SqlReader.IsDBNull(Index))
                {
                    fltRetData = SqlReader.GetFloat(Index);
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
            return fltRetData;

        }//SQLiteDataReader.GetFloatメソッドのラッパー(終了)

        /// <summary>
        /// SQLiteDataReader.GetGuidメソッドのラッパー
        /// </summary>
        /// <param name="Index">項目PIndex</param>
        /// <returns>指定した列のGUID値</returns>
        public Guid GetGuid(int Index)
        {
            // A NULL column or an error returns Guid.Empty, the all-zero Guid, the same as a
            // stored empty Guid.
            Guid gudRetData = Guid.Empty;

            try
            {
                if (!SqlReader.IsDBNull(Index))
                {
                    gudRetData = SqlReader.GetGuid(Index);
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
            return gudRetData;

        }//SQLiteDataReader.GetGuidメソッドのラッパー(終了)

        /// <summary>
        /// SQLiteDataReader.GetInt16メソッドのラッパー
        /// </summary>
        /// <param name="Index">項目PIndex</param>
        /// <returns>指定した列の16 ビット符号付き整数</returns>
        public Int16 GetInt16(int Index)
        {
            // A NULL column returns Int16.MinValue, -32768, as does any logged error.
            Int16 intRetData = Int16.MinValue;

            try
            {
                if (!SqlReader.IsDBNull(Index))
                {
                    intRetData = SqlReader.GetInt16(Index);
                }

            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
            return intRetData;

        }//SQLiteDataReader.GetInt16メソッドのラッパー(終了)

        /// <summary>
        /// SQLiteDataReader.GetInt32メソッドのラッパー
        /// </summary>
        /// <param name="Index">項目PIndex</param>
        /// <returns>指定した列の 32 ビット符号付き整数</returns>
        public int GetInt32(int Index)
        {
            // A NULL column returns Int32.MinValue, -2147483648, as does any logged error.
            int intRetData = Int32.MinValue;

            try
            {
                if (!SqlReader.IsDBNull(Index))
                {
                    intRetData = SqlReader.GetInt32(Index);
                }

            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
            return intRetData;

        }//SQLiteDataReader.GetInt32メソッドのラッパー(終了)

        /// <summary>
        /// SQLiteDataReader.GetInt64メソッドのラッパー
        /// </summary>
        /// <param name="Index">項目PIndex</param>
        /// <returns>指定した列の 64 ビット符号付き整数</returns>
        public Int64 GetInt64(int Index)
        {
            // A NULL column returns Int64.MinValue, -9223372036854775808, as does any logged
            // error.
            Int64 intRetData = Int64.MinValue;

            try
            {
                if (!SqlReader.IsDBNull(Index))
                {
                    intRetData = SqlReader.GetInt64(Index);
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
            return intRetData;

        }//SQLiteDataReader.GetInt64メソッドのラッパー(終了)

        /// <summary>
        /// SQLiteDataReader.GetStringメソッドのラッパー
        /// </summary>
        /// <param name="Index">項目PIndex</param>
        /// <returns>指定した列の文字として解釈される値</returns>
        public string GetString(int Index)
        {
            string strRetData = string.Empty;

            try
            {
                // Unlike GetCnvString, this calls the typed GetString, so if the provider rejects
                // the column's type, the result is an empty string after logging.
                if (!SqlReader.IsDBNull(Index))
                {
                    strRetData = SqlReader.GetString(Index);
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
            return strRetData;

        }//SQLiteDataReader.GetStringメソッドのラッパー(終了)

        /// <summary>
        /// SQLiteDataReader.GetValueメソッドのラッパー
        /// </summary>
        /// <param name="Index">項目PIndex</param>
        /// <returns>指定した列の値</returns>
        public Object GetValue(int Index)
        {
            Object ojbRetData = null;

            try
            {
                // NULL yields a C# null rather than DBNull.Value, so callers compare with null;
                // errors also return null.
                if (!SqlReader.IsDBNull(Index))
                {
                    ojbRetData = SqlReader.GetValue(Index);
                }
            }
            catch (Exception ex)
            {
                NtLog.WriteErrLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
            return ojbRetData;

        }//SQLiteDataReader.GetValueメソッドのラッパー(終了)
    }//SQLiteDataReaderを再構築したクラス(終了)
}
