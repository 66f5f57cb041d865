/*
 * Saves application settings to the file SMS.xml, resolved against the current working directory,
 * and reads them back. WriteXML takes an ArrayList of XML_DATA entries; each entry's DataType
 * selects which of its three structs becomes a DB_Info, Window_Info or Option_Info block under the
 * SMS_Data root. ReadXML walks the file with a forward-only reader, starting a new entry at each
 * block's start tag, filling it from child elements and adding it to the result at the block's end
 * tag. Neither method throws; failures set XmlErrStatus, which nothing but the constructor resets
 * to NO_ERR.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace FenbeLia.RenbeNex
{
    /// <summary>
    /// Dispose only sets a flag; no file stays open between calls, because each method opens and
    /// closes its own reader or writer in a using block.
    /// </summary>
    public class NtXML : IDisposable
    {
        #region 定数

        /* XMLタグ "SMS_Data"  */
        private const string SMS_DATA = "SMS_Data";

        /* XMLタグ "DBファイル情報"  */
        private const string XML_DB_INFO = "DB_Info";
        /// <summary>
        /// Child elements of each DB_Info block, carrying DATABASE_INFO.strDBAlias and strDBFile.
        /// </summary>
        private const string XML_DB_FILE_ALIAS = "DB_Alias";
        private const string XML_DB_FILE_PATH = "DB_File";

        /* XMLタグ "ウィンドウ情報"  */
        private const string XML_WINDOW_INFO = "Window_Info";

        /* XMLタグ "オプション情報"  */
        private const string XML_OPTION_INFO = "Option_Info";

        /// <summary>
        /// XMLデータ種別列挙型
        /// </summary>
        public enum XML_DATA_TYPE
        {
            /// <summary>
            /// These values drive the switch in WriteXML; an entry whose DataType is none of them
            /// is skipped without output.
            /// </summary>
            FileInfo = 0,
            WindowInfo = 1,
            OptionInfo = 2,
        }
        #endregion

        #region 構造体

        /// <summary>
        /// XMLデータクラス
        /// </summary>
        public class XML_DATA
        {
            /// <summary>
            /// new XML_DATA_TYPE() is 0, which is FileInfo, so an entry counts as file info until
            /// DataType is set.
            /// </summary>
            public XML_DATA_TYPE DataType = new XML_DATA_TYPE();
            /// <summary>
            /// Only the struct matching DataType is written; the other two keep default values with
            /// null strings.
            /// </summary>
            public DATABASE_INFO FileInfo;
            public WINDOW_INFO WindowInfo;
            public OPTION_INFO OptionInfo;
        }
     
        /// <summary>
        /// XMLエラーステータス構造体
        /// </summary>
        public struct XML_ERR_STATUS
        {
            /// <summary>
            /// エラー無し
            /// </summary>
            public static int NO_ERR = 0;
            
            /// <summary>
            /// ファイル無しエラー
            /// </summary>
            public static int NO_FILE_ERR = 1;

            /// <summary>
            /// システムエラー
            /// </summary>
            public static int SYSTEM_ERR = 255;

        }

        public struct DATABASE_INFO
        {
            public string strDBAlias;
            public string strDBFile;
        }

        /// <summary>
        /// The XML element names are DataGridViewUseFilter and DataGridViewEnterRightMove; they
        /// differ from these field names, and WriteXML and ReadXML map one to the other.
        /// </summary>
        public struct OPTION_INFO
        {
            public string DataGridVewUseFilter;
            public string DataGridVewEnterRightMove;
        }

        /// <summary>
        /// All values are kept as strings; converting them to sizes, positions or a window state is
        /// left to the caller.
        /// </summary>
        public struct WINDOW_INFO
        {
            public string MainWindowSizeWidth;
            public string MainWindowSizeHeight;
            public string MainWindowPosX;
            public string MainWindowPosY;
            public string MainWindowState;
            public string SplitContainer1SplitterDistance;
            public string SplitContainer2SplitterDistance;
            public string SplitContainer3SplitterDistance;
        }

        #endregion

        #region フィールド

        /// <summary>
        /// XMLファイル名
        /// </summary>
        private string strXMLFile = "SMS.xml";

        /// <summary>
        /// XMLエラーステータス
        /// </summary>
        private int intXmlErrStatus = NtXML.XML_ERR_STATUS.NO_ERR;

        /// <summary>
        /// Dispose フラグ
        /// </summary>
        private bool _disposed;
        #endregion

        #region コンストラクタ・デストラクタ

        /// <summary>
        /// {概要：NtXMLクラスのコンストラクタ}
        /// 
        /// </summary>
        public NtXML()
        {
            // XMLエラーステータス
            intXmlErrStatus = NtXML.XML_ERR_STATUS.NO_ERR;

            // Dispose フラグ
            _disposed = false;
        }

        /// <summary>
        /// {概要：NtXMLクラスのデストラクタ}
        /// 
        /// </summary>
        ~NtXML()
		{
            // メソッド「Dispose」呼出し
            Dispose();
		}

        #endregion

        #region プロパティ
        /// <summary>
        /// XMLエラーステータス
        /// (0：エラー無 0以外：エラー有り)
        /// </summary>
        [Description("XMLエラーステータス\r\n(0：エラー無 0以外：エラー有り)")]
        public int XmlErrStatus
        {
            // Once set to an error, the value stays until a new instance is created, so a later
            // successful call still reports the earlier error.
            get { return intXmlErrStatus; }
        }


        #endregion

        #region メソッド

        /// <summary>
        /// オブジェクト破棄
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose( bool disposing ) {

            // Repeated calls return here, so Dispose can run from both the public method and the
            // finalizer.
            if ( _disposed ) {
                return;
            }

            _disposed = true;
        }

        /// <summary>
        /// Disposeメソッド
        /// </summary>
        public void Dispose() {
            // The finalizer also calls Dispose(); after an explicit call, SuppressFinalize keeps
            // the finalizer from running.
            Dispose( true );

            // ファイナライザを呼ばないように設定
            GC.SuppressFinalize( this );
        }
        
        /// <summary>
        /// {概要：XMLファイルへ情報を書き込む処理}
        /// </summary>
        /// <param name="altXmlData">{説明：XmlData型に格納されたデータ格納したArrayList}</param>
        /// <remarks>{特記事項：}</remarks>
        public void WriteXML(ArrayList altXmlData)
        {
            // The writer is created before the list is touched, so an existing SMS.xml is replaced
            // even when a later step fails, for example a null list that throws at Count and ends
            // as SYSTEM_ERR.
            try
            {

                // XML文書ストリーム作成
                // (引数):ファイルのパスと名前,エンコード
                using (XmlTextWriter writer = new XmlTextWriter(strXMLFile, Encoding.UTF8))
                {
                    // インデントを設ける
                    writer.Formatting = Formatting.Indented;

                    /* XML宣言 */
                    writer.WriteStartDocument(true);

                    // ルートタグ<SMS Data>開始
                    writer.WriteStartElement(SMS_DATA);

                    /* XMLデータ書き込み */
                    if (altXmlData.Count != 0)
                    {
                        // Entries are written in list order, and ReadXML adds them at each block's
                        // end tag, so reading returns them in the same order.
                        for (int index = 0; index < altXmlData.Count; index++)
                        {
                            // Each element must be an XML_DATA; any other object throws
                            // InvalidCastException, which the catch turns into SYSTEM_ERR.
                            switch (((NtXML.XML_DATA)altXmlData[index]).DataType)
                            {
                                // For example, alias main and file C:\db\a.db become a DB_Info
                                // element holding DB_Alias main and DB_File C:\db\a.db; a null
                                // value is written as an empty element.
                                case ( XML_DATA_TYPE.FileInfo ):
                                    /* DBファイル情報開始 */
                                    writer.WriteStartElement(XML_DB_INFO);
                                    writer.WriteElementString(XML_DB_FILE_ALIAS, ((NtXML.XML_DATA)altXmlData[index]).FileInfo.strDBAlias);
                                    writer.WriteElementString(XML_DB_FILE_PATH, ((NtXML.XML_DATA)altXmlData[index]).FileInfo.strDBFile);
                                    /* DBファイル情報終了 */
                                    writer.WriteEndElement();
                                    break;

                                // MainWindowSizeWidth is written first on purpose: ReadXML sets
                                // the WindowInfo type when it meets that element.
                                case (XML_DATA_TYPE.WindowInfo):
                                    /* ウィンドウ情報開始 */
                                    writer.WriteStartElement(XML_WINDOW_INFO);
                                    writer.WriteElementString("MainWindowSizeWidth", ((NtXML.XML_DATA)altXmlData[index]).WindowInfo.MainWindowSizeWidth);
                                    writer.WriteElementString("MainWindowSizeHeight", ((NtXML.XML_DATA)altXmlData[index]).WindowInfo.MainWindowSizeHeight);

                                    writer.WriteElementString("MainWindowPosX", ((NtXML.XML_DATA)altXmlData[index]).WindowInfo.MainWindowPosX);
                                    writer.WriteElementString("MainWindowPosY", ((NtXML.XML_DATA)altXmlData[index]).WindowInfo.MainWindowPosY);

                                    writer.WriteElementString("MainWindowState", ((NtXML.XML_DATA)altXmlData[index]).WindowInfo.MainWindowState);

                                    writer.WriteElementString("SplitContainer1SplitterDistance", ((NtXML.XML_DATA)altXmlData[index]).WindowInfo.SplitContainer1SplitterDistance);
                                    writer.WriteElementString("SplitContainer2SplitterDistance", ((NtXML.XML_DATA)altXmlData[index]).WindowInfo.SplitContainer2SplitterDistance);
                                    writer.WriteElementString("SplitContainer3SplitterDistance", ((NtXML.XML_DATA)altXmlData[index]).WindowInfo.SplitContainer3SplitterDistance);                                    
                                    /* ウィンドウ情報終了 */
                                    writer.WriteEndElement();
                                    break;

                                // DataGridViewUseFilter comes first because ReadXML sets the
                                // OptionInfo type when it meets that element.
                                case (XML_DATA_TYPE.OptionInfo):
                                    /* オプション情報開始 */
                                    writer.WriteStartElement(XML_OPTION_INFO);
                                    writer.WriteElementString("DataGridViewUseFilter", ((NtXML.XML_DATA)altXmlData[index]).OptionInfo.DataGridVewUseFilter);
                                    writer.WriteElementString("DataGridViewEnterRightMove", ((NtXML.XML_DATA)altXmlData[index]).OptionInfo.DataGridVewEnterRightMove);
                                    /* オプション情報終了 */
                                    writer.WriteEndElement();
                                    break;
                            }

                        }
                    }

                    // ルートタグ<SMS Data>終了
                    writer.WriteEndElement();

                    // XML文書終了
                    writer.WriteEndDocument();
                }
            }
            catch (Exception ex)
            {
                // XMLエラーステータス「システムエラー」
                intXmlErrStatus = XML_ERR_STATUS.SYSTEM_ERR;

                // ログ情報設定
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// {概要：XMLファイルを読み込む処理}
        /// </summary>
        /// <returns>{説明：XmlData型に格納されたデータのArrayList}</returns>
        /// <remarks>{特記事項：}</remarks>
        public ArrayList ReadXML()
        {
            // Returned as is when the file is missing or reading fails; entries added before a
            // failure are kept in the list.
            ArrayList almRetData = new ArrayList();       

            // A missing file is not an exception: it sets NO_FILE_ERR and returns an empty list.
            try
            {
                // XMLファイル無し時
                if (File.Exists(strXMLFile) == false)
                {
                    // XMLエラーステータス「ファイル無しエラー」
                    intXmlErrStatus = XML_ERR_STATUS.NO_FILE_ERR;

                    // 戻り値
                    return almRetData;
                }

                /* XML文書ストリーム作成 */
                // (引数):ファイルと名前
                using (XmlTextReader reader = new XmlTextReader(strXMLFile))
                {
                    // DTD処理を禁止する
                    reader.DtdProcessing = DtdProcessing.Prohibit;

                    // Holds the block being filled; it is null until the first block start tag, so
                    // a known child element outside any block throws NullReferenceException and
                    // ends reading with SYSTEM_ERR.
                    XML_DATA xmlData = null;

                    // 解析終了まで継続
                    while (reader.Read())
                    {
                        // Only start and end elements are inspected; text content is consumed by
                        // ReadString inside the element branch.
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            // DBファイル情報・ウィンドウッド情報・オプション情報ブロック(開始タグ)
                            if (reader.LocalName.Equals(XML_DB_INFO) || reader.LocalName.Equals(XML_WINDOW_INFO) || reader.LocalName.Equals(XML_OPTION_INFO))
                            {
                                // A new object for each block is needed because XML_DATA is a
                                // class; reusing one would make every list entry point to the same
                                // data.
                                xmlData = new XML_DATA();
                            }
                            // DB別名ブロック(開始タグ)
                            else if (reader.LocalName.Equals(XML_DB_FILE_ALIAS))
                            {
                                // The type comes from the first child of a block: DB_Alias here,
                                // MainWindowSizeWidth and DataGridViewUseFilter below; a block
                                // without that child keeps the default FileInfo.
                                xmlData.DataType = NtXML.XML_DATA_TYPE.FileInfo;
                                // ReadString returns the element's text and moves the reader on;
                                // FileInfo is a field of a class instance, so this assignment
                                // updates the stored struct in place.
                                xmlData.FileInfo.strDBAlias = reader.ReadString();
                            }
                            // DBファイルパスブロック(開始タグ)
                            else if (reader.LocalName.Equals(XML_DB_FILE_PATH))
                            {
                                xmlData.FileInfo.strDBFile = reader.ReadString();
                            }
                            // メインウィンドウサイズ幅(開始タグ)
                            else if (reader.LocalName.Equals("MainWindowSizeWidth"))
                            {
                                // Sets WindowInfo for a Window_Info block; the seven remaining
                                // window elements only fill values.
                                xmlData.DataType = NtXML.XML_DATA_TYPE.WindowInfo;
                                xmlData.WindowInfo.MainWindowSizeWidth = reader.ReadString();
                            }
                            // メインウィンドウサイズ高さ(開始タグ)
                            else if (reader.LocalName.Equals("MainWindowSizeHeight"))
                            {
                                xmlData.WindowInfo.MainWindowSizeHeight = reader.ReadString();
                            }
                            // メインウィンドウ開始位置X(開始タグ)
                            else if (reader.LocalName.Equals("MainWindowPosX"))
                            {
                                xmlData.WindowInfo.MainWindowPosX = reader.ReadString();
                            }
                            // メインウィンドウ開始位置Y(開始タグ)
                            else if (reader.LocalName.Equals("MainWindowPosY"))
                            {
                                xmlData.WindowInfo.MainWindowPosY = reader.ReadString();
                            }
                            // メインウィンドウ状態(開始タグ)
                            else if (reader.LocalName.Equals("MainWindowState"))
                            {
                                xmlData.WindowInfo.MainWindowState = reader.ReadString();
                            }
                            // SplitContainer1SplitterDistance(開始タグ)
                            else if (reader.LocalName.Equals("SplitContainer1SplitterDistance"))
                            {
                                xmlData.WindowInfo.SplitContainer1SplitterDistance = reader.ReadString();
                            }
                            // SplitContainer2SplitterDistance(開始タグ)
                            else if (reader.LocalName.Equals("SplitContainer2SplitterDistance"))
                            {
                                xmlData.WindowInfo.SplitContainer2SplitterDistance = reader.ReadString();
                            }
                            // SplitContainer3SplitterDistance(開始タグ)
                            else if (reader.LocalName.Equals("SplitContainer3SplitterDistance"))
                            {
                                xmlData.WindowInfo.SplitContainer3SplitterDistance = reader.ReadString();
                            }
                            // DataGridViewUseFilter(開始タグ)
                            else if (reader.LocalName.Equals("DataGridViewUseFilter"))
                            {
                                // Sets OptionInfo for an Option_Info block.
                                xmlData.DataType = NtXML.XML_DATA_TYPE.OptionInfo;
                                xmlData.OptionInfo.DataGridVewUseFilter = reader.ReadString();
                            }
                            // DataGridViewEnterRightMove(開始タグ)
                            else if (reader.LocalName.Equals("DataGridViewEnterRightMove"))
                            {
                                xmlData.OptionInfo.DataGridVewEnterRightMove = reader.ReadString();
                            }

                        }
                        // 終了要素の取得
                        else if (reader.NodeType == XmlNodeType.EndElement)
                        {
                            // DBファイル情報ブロック(終了タグ)
                            if (reader.LocalName.Equals(XML_DB_INFO))
                            {
                                // The entry is added at the block's end tag once all its children
                                // are read; the end of SMS_Data and of child elements adds
                                // nothing.
                                almRetData.Add(xmlData);
                            }

                            // ウィンドウッド情報ブロック(終了タグ)                            
                            if (reader.LocalName.Equals(XML_WINDOW_INFO))
                            {
                                // A Window_Info block is added the same way; its type depends on
                                // which children it contained.
                                almRetData.Add(xmlData);
                            }

                            // オプション情報ブロック(終了タグ)
                            if (reader.LocalName.Equals(XML_OPTION_INFO))
                            {
                                // Blocks with other names never reach the list, though known child
                                // elements inside them still change the current entry.
                                almRetData.Add(xmlData);
                            }
                        }
                    }
                }
            }
            // XML文書読込エラー
            catch (Exception ex)
            {
                // XMLエラーステータス「システムエラー」
                intXmlErrStatus = XML_ERR_STATUS.SYSTEM_ERR;

                // ログ情報設定
                NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex);
            }

            // 戻り値
            return almRetData;
        }
        #endregion
    }
}
