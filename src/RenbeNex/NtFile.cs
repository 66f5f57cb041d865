/**
 * @file NtFile.cs
 * @brief {概要：ファイル操作関連}
 * @note 
 * {詳細：
 * ・ファイル操作関数を提供する
 * 
 * }
 * 
 */
using System;
using System.IO;
using System.Reflection;

namespace FenbeLia.RenbeNex
{
    /// <summary>
    /// {概要：ファイル操作関連クラス}
    /// 
    /// {詳細：ファイル操作関連関数を集めたクラス}
    /// </summary>
    public class NtFile
    {
        #region 定数

        /// <summary>
        /// エラーステータス構造体
        /// </summary>
        public struct ERR_STATUS
        {
            /// <summary>
            /// DeleteFile returns one of these three codes; 0 covers both a completed delete and an
            /// empty path that was skipped.
            /// </summary>
            public const int NO_ERR =           0;                              // エラー無し
            /// <summary>
            /// Reported when File.Delete throws an IOException, for example when another process
            /// holds the file open.
            /// </summary>
            public const int USE_PROCESS_ERR =  1;                              // ファイル使用中エラー                            
            /// <summary>
            /// Reported for any exception other than IOException, after it has been written to the
            /// error log.
            /// </summary>
            public const int SYSTEM_ERR =       255;                            // システムエラー                            

        }
        #endregion

        #region コンストラクタ・デストラクタ

        /// <summary>
        /// {概要：NtFileクラスのコンストラクタ}
        /// 
        /// </summary>
        public NtFile()
        {
        }

        /// <summary>
        /// {概要：NtFileクラスのデストラクタ}
        /// 
        /// </summary>
        ~NtFile()
		{
		}

        #endregion

        #region メソッド

        /// <summary>
        /// {概要：ディレクトリにマークを付けて返す処理}
        /// </summary>
        /// <param name="strFilePath">{説明：ファイル名}</param>
        /// <returns>{説明：AddYenMark}</returns>
        /// <remarks>{特記事項：}</remarks>
        public string AddYenMark(string strFilePath)
        {
            // Any exception is logged and swallowed, so the method never throws and returns the
            // path as far as it was built.
            try
            {
                // Null and empty input are returned unchanged instead of becoming a lone
                // backslash.
                if (string.IsNullOrEmpty(strFilePath) == true)
                {
                    return strFilePath;
                }

                // When the result of RightB(strFilePath, 1) is not a single backslash one is
                // appended: C:\Data becomes C:\Data\, while C:\Data\ stays as it is.
                NtString ntString = new NtString();

                // 最右文字がマーク無し時
                if (ntString.RightB(strFilePath, 1) != "\\")
                {
                    // マークを付ける
                    strFilePath = strFilePath + "\\";
                }
            }
            catch (Exception ex)
            {
                // ログ情報設定
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);

                // 処理無し
            }

            // Single exit for the normal and the exception path.
            return strFilePath;
        }

        /// <summary>
        /// フォルダ新規作成
        /// </summary>
        /// <param name="strFilePath"></param>
        public void CreateDirectory(string strFilePath)
        {
            // Creates the parent directory of a file path, not a directory named by the path
            // itself; failures are logged and not rethrown.
            try
            {
                if (string.IsNullOrEmpty(strFilePath) == true)
                {
                    return;
                }

                // ディレクトリ名が取得できない場合は何もしない
                string strDirPath = Path.GetDirectoryName(strFilePath);
                // Path.GetDirectoryName yields null for a root such as C:\ and an empty string for
                // a bare name such as a.txt, so nothing is created in those cases.
                if (string.IsNullOrEmpty(strDirPath) == true)
                {
                    // Otherwise, for C:\Work\out\a.txt the directory C:\Work\out\ is created along
                    // with any missing parents, and an existing directory is left as it is.
                    return;
                }

                // ディレクトリにマークを付けて返す処理
                strDirPath = AddYenMark(strDirPath);

                // ディレクトリが存在しない場合はディレクトリを作る
                Directory.CreateDirectory(strDirPath);
            }
            catch (Exception ex)
            {
                // ログ情報設定
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// {概要：ファイル削除処理}
        /// </summary>
        /// <param name="strFilePath">{説明：ファイル名}</param>
        /// <returns>{説明：削除ステータス}</returns>
        /// <remarks>{特記事項：}</remarks>
        public int DeleteFile(string strFilePath)
        {
            // Starts as success, so an empty path and a completed delete both return NO_ERR.
            int intRetSts = ERR_STATUS.NO_ERR;

            try
            {
                if (string.IsNullOrEmpty(strFilePath) == true)
                {
                    return intRetSts;
                }

                // File.Delete does not throw for a missing file, so a nonexistent file in an
                // existing directory also returns NO_ERR; a missing directory raises
                // DirectoryNotFoundException, which derives from IOException and is therefore
                // reported as USE_PROCESS_ERR.
                File.Delete(strFilePath);
            }
            catch (IOException)
            {
                // 使用中エラー詳細設定
                intRetSts = ERR_STATUS.USE_PROCESS_ERR;
            }
            catch (Exception ex)
            {
                // ログ情報設定
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);

                // Reached for failures that are not IOException, such as an invalid path or denied
                // access.
                intRetSts = ERR_STATUS.SYSTEM_ERR;
            }

            // The code is returned, never an exception, so callers must check it.
            return intRetSts;
        }

        #endregion

    }
}
