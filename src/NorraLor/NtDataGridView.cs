using System.Data;
using System.Windows.Forms;

namespace FenbeLia.NorraLor
{
    /// <summary>
    /// データと更新用SQLを持つデータグリッドビュー
    /// </summary>
    public class NtDataGridView : DataGridView
    {
        /// <summary>表示しているデータ</summary>
        public DataTable dtData;
        /// <summary>データ取得SQL(更新にも使う)</summary>
        public string SQL;
        /// <summary>新規テーブルか</summary>
        public bool blnIsNew;
        /// <summary>Enterキーで右のセルへ移動するか</summary>
        public bool blnEnterRightMove;

        /// <summary>
        /// 編集中のキー処理
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Enter && blnEnterRightMove)
            {
                return MoveRight();
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// グリッド上のキー処理
        /// </summary>
        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {
            if (e.KeyData == Keys.Enter && blnEnterRightMove)
            {
                return MoveRight();
            }
            return base.ProcessDataGridViewKey(e);
        }

        /// <summary>
        /// 現在のセルを右へ移動する(最終列の次は次の行の先頭の表示列)
        /// </summary>
        /// <returns>キーを処理したか</returns>
        private bool MoveRight()
        {
            if (CurrentCell == null)
            {
                return false;
            }
            int intRow = CurrentCell.RowIndex;
            int intCol = GetVisibleColumnIndex(CurrentCell.ColumnIndex + 1);
            if (intCol < 0 && intRow + 1 < RowCount)
            {
                intRow++;
                intCol = GetVisibleColumnIndex(0);
            }
            if (intCol >= 0)
            {
                CurrentCell = this[intCol, intRow];
            }
            return true;
        }

        /// <summary>
        /// 指定した列から右で最初の表示列を返す(無ければ-1)
        /// (MonoのColumns.GetNextColumnは見つけられないため自前で探す)
        /// </summary>
        private int GetVisibleColumnIndex(int intStart)
        {
            for (int i = intStart; i < ColumnCount; i++)
            {
                if (Columns[i].Visible)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
