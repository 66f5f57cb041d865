/**
 * @file NtString.cs
 * @brief {概要：文字列操作関連}
 */
using System;
using System.Text;

namespace FenbeLia.RenbeNex
{
    /// <summary>
    /// {概要：文字列操作関連クラス}
    /// </summary>
    public class NtString
    {
        /// <summary>
        /// {概要：文字列をboolに変換する}
        /// </summary>
        /// <param name="strValue">{説明：bool.ToString()で保存された文字列}</param>
        /// <returns>{説明："True"(大文字小文字問わず)の時のみtrue}</returns>
        public bool StringToBool(string strValue)
        {
            // string.Equals gives false for null, so a missing setting reads as false. "true" and
            // "TRUE" give true, while "1" or "yes" give false.
            return string.Equals(strValue, bool.TrueString, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// {概要：文字列の右端から指定バイト数(Shift_JIS)を取得する}
        /// </summary>
        /// <param name="strValue">{説明：対象文字列}</param>
        /// <param name="intByteCount">{説明：取得バイト数}</param>
        /// <returns>{説明：右端のバイトを文字列に戻したもの}</returns>
        public string RightB(string strValue, int intByteCount)
        {
            // Counts are in Shift_JIS bytes: ASCII takes one byte and most Japanese characters
            // take two.
            Encoding enc = Encoding.GetEncoding("Shift_JIS");
            byte[] btValue = enc.GetBytes(strValue);
            // The cap means a count beyond the length returns the whole string; for example, "abc"
            // with 5 takes 3 bytes from offset 0.
            int intCount = Math.Min(intByteCount, btValue.Length);

            return enc.GetString(btValue, btValue.Length - intCount, intCount);
        }
    }
}
