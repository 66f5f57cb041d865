/**
 * @file NtLog.cs
 * @brief {概要：エラーログ出力}
 */
using System;
using System.IO;
using System.Text;
using FenbeLia.SynoDor;

namespace FenbeLia.RenbeNex
{
    /// <summary>
    /// {概要：エラーログ出力クラス}
    /// 
    /// {詳細：作業ディレクトリのログファイル(SystemValue.LOG_FILE_NAME)に追記する}
    /// </summary>
    public static class NtLog
    {
        /// <summary>
        /// {概要：エラーログ書き込み処理}
        /// </summary>
        /// <param name="strClassName">{説明：クラス名}</param>
        /// <param name="strMethodName">{説明：メソッド名}</param>
        /// <param name="ex">{説明：発生した例外}</param>
        /// <remarks>{特記事項：ログが書けなくても例外は投げない}</remarks>
        public static void WriteErrLog(string strClassName, string strMethodName, Exception ex)
        {
            try
            {
                // Append mode creates the file when it is missing and adds to it otherwise. The
                // name is used as given, so a relative name resolves against the process's current
                // directory. The file is opened and closed on each call, so nothing holds it
                // between entries.
                using (StreamWriter sw = new StreamWriter(SystemValue.LOG_FILE_NAME, true, Encoding.UTF8))
                {
                    // 日時、クラス名、メソッド名、例外を1行で追記する
                    sw.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + "\t" + strClassName + "\t" + strMethodName + "\t" + ex);
                }
            }
            catch
            {
                // ログ出力の失敗は無視する
            }
        }
    }
}
