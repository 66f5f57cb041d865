/*
 * Orders ListViewItem objects by the text of one sub-item column, compared as strings, 32-bit
 * integers or date-times, for any caller using it as an IComparer. Setting Column to the column
 * already in use reverses the order, so repeated sets on one column alternate between ascending
 * and descending. Compare reads the column, order, Mode and ColumnModes each time it runs, so
 * changes between sorts take effect on the next one. ColumnModes entries override Mode for the
 * columns they cover.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace FenbeLia.RenbeNex
{
    /// <summary>
    /// リストビューアイテムを独自にソートを行うインターフェイスを継承したクラスです。
    /// </summary>
    public class ListViewItemComparer : IComparer
    {
        //------------------------------------------------------------------------------
        // private member
        //------------------------------------------------------------------------------
        #region private member variable

        /// <summary>ソートの列</summary>        
        private int _column = 0;
        /// <summary>ソート順</summary>
        private SortOrder _order = SortOrder.Ascending;
        /// <summary>ソートモード</summary>
        private ComparerMode _mode = ComparerMode.String;
        /// <summary>カラムのモード定義</summary>
        private ComparerMode[] _columnModes;

        #endregion private member variable

        //------------------------------------------------------------------------------
        // property member
        //------------------------------------------------------------------------------
        #region property member variable

        /// <summary>列番号</summary>
        public int Column
        {
            get
            {
                return _column;
            }
            set
            {
                // Setting the same column again flips the order: with Column 2 ascending, setting
                // 2 gives descending and setting 2 again gives ascending. SortOrder.None is left
                // unchanged, and switching to another column keeps the current order.
                if (_column == value)
                {
                    if (_order == SortOrder.Ascending)
                    {
                        _order = SortOrder.Descending;
                    }
                    else if(_order == SortOrder.Descending)
                    {
                        _order = SortOrder.Ascending;
                    }
                }
                _column = value;
            }
        }

        /// <summary>ソート順</summary>
        public SortOrder Order
        {
            get
            {
                return _order;
            }
            set
            {
                _order = value;
            }
        }

        /// <summary>ソートモード</summary>
        public ComparerMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
            }
        }

        /// <summary>カラムソートモード</summary>
        public ComparerMode[] ColumnModes
        {
            set
            {
                // The array is stored as given; setting null makes every column use Mode.
                _columnModes = value;
            }
        }
        #endregion property member variable

        //------------------------------------------------------------------------------
        // method
        //------------------------------------------------------------------------------
        #region method

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="col">ソートの列</param>
        /// <param name="ord">ソート順</param>
        /// <param name="cmod">ソートモード</param>
        public ListViewItemComparer(int col, SortOrder ord, ComparerMode cmod)
        {
            // These assignments go to the fields directly, so the Column setter's toggle does not
            // run. _columnModes stays null until ColumnModes is set.
            _column = col;
            _order = ord;
            _mode = cmod;
        }

        /// <summary>
        /// インスタンスを初期化します。
        /// 列0/並び順昇順/文字列モード
        /// </summary>
        public ListViewItemComparer()
        {
            // These defaults match the field initializers.
            _column = 0;
            _order = SortOrder.Ascending;
            _mode = ComparerMode.String;
        }

        /// <summary>
        /// ソートモード
        /// </summary>
        public enum ComparerMode
        {
            /// <summary>文字列モード</summary>
            String,
            /// <summary>数値型モード</summary>
            Integer,
            /// <summary>時間型モード</summary>
            DateTime
        }

        /// <summary>
        /// ソートを行ないます。
        /// </summary>
        /// <param name="x">リストビューアイテム</param>
        /// <param name="y">リストビューアイテム</param>
        /// <returns>ソート結果数値</returns>
        public int Compare(object x, object y)
        {
            int compareResult = 0;
            // Arguments that are not ListViewItem throw InvalidCastException here. A null item
            // passes the cast and fails later, when its SubItems are read.
            ListViewItem itemx = (ListViewItem)x;
            ListViewItem itemy = (ListViewItem)y;


            // A per-column mode, when one exists for this column, is used in place of Mode.
            // Columns beyond the array use Mode.
            ComparerMode mode = _mode;
            if (_columnModes != null && _columnModes.Length > _column)
            {
                mode = _columnModes[_column];
            }

            //ソートモードによって比較
            switch (mode)
            {
                // Uses the two-string String.Compare, which compares by the current culture rather
                // than ordinally.
                case ComparerMode.String:
                    // 文字列モード
                    compareResult = String.Compare(itemx.SubItems[_column].Text, itemy.SubItems[_column].Text);
                    break;
                // Compares by numeric value, so "9" sorts before "10", where string mode would put
                // "10" first. Int32.Parse throws on empty or non-numeric text and on values
                // outside the Int32 range.
                case ComparerMode.Integer:
                    // 数値型モード
                    compareResult = Int32.Parse(itemx.SubItems[_column].Text).CompareTo(Int32.Parse(itemy.SubItems[_column].Text));
                    break;
                // DateTime.Parse reads the text in the current culture and throws FormatException
                // if it cannot.
                case ComparerMode.DateTime:
                    // 時間型モード
                    compareResult = System.DateTime.Compare(System.DateTime.Parse(itemx.SubItems[_column].Text), System.DateTime.Parse(itemy.SubItems[_column].Text));
                    break;
            }

            // Descending negates the result so larger values come first. None returns 0 for every
            // pair, so all items compare as equal.
            if (_order == SortOrder.Descending)
            {
                //降順
                compareResult = -compareResult;
            }
            else if (_order == SortOrder.None)
            {
                //並び順の指定がない場合
                compareResult = 0;
            }

            return compareResult;
        }
        #endregion method
    }
}
