/*
 * Declares nested data holders and an enum for the main form: a column data-type record of three
 * strings, a record of a tab index with X and Y coordinates, and a tab record that tags a tab with
 * its kind.
 */
using System;
using System.Windows.Forms;

namespace FenbeLia.NorraLor
{
    public partial class frmMain : Form
    {

        #region 構造体

        /// <summary>
        /// フィールド(カラム)データ型
        /// </summary>
        private struct COLUMN_DATA_TYPE
        {
            public string strDataType;
            public string strZokusei;
            public string strSizeUnu;
        }

        /// <summary>
        /// タブコントロールのX，Y座標格納用構造体
        /// </summary>
        public struct TabInfo
        {
            public Int32 Index;
            public Int32 CtlX;
            public Int32 CtlY;
        }

        private struct TAB_INFO
        {
            public TAB_KIND TabKind;
        }

        #endregion

        #region 列挙型

        /// <summary>
        /// Values 0 to 2 are given explicitly, so each tab kind keeps a fixed integer if it is cast
        /// or stored.
        /// </summary>
        private enum TAB_KIND
        {
            テーブル情報 = 0,
            ビュー情報 = 1,
            クエリ = 2,
        }
        #endregion

    }
}
