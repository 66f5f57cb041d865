// 外部ライブラリ DataGridViewAutoFilter の代替 (stub)。
// frmMain.TableTab.cs が呼ぶコンストラクタだけを持つ、列ヘッダーのフィルター用セル。
// ヘッダー右端の▼をクリックすると「(すべて)」と列の値の一覧を出し、選んだ値で
// グリッドの BindingSource.Filter を設定する(「(すべて)」で解除)。
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DataGridViewAutoFilter
{
    /// <summary>
    /// ドロップダウンでフィルターを選べる列ヘッダーセル
    /// </summary>
    public class DataGridViewAutoFilterColumnHeaderCell : DataGridViewColumnHeaderCell
    {
        /// <summary>すべての行を表示する項目</summary>
        private const string ALL_ITEM = "(すべて)";
        /// <summary>ドロップダウンボタンの幅</summary>
        private const int BUTTON_WIDTH = 16;
        /// <summary>値の一覧(最後に開いたもの)</summary>
        private ContextMenuStrip cmsFilter;
        /// <summary>クリックを受け取っているグリッド</summary>
        private DataGridView dgvOwner;

        /// <summary>
        /// 元のヘッダーセルの値とスタイルを引き継いで作成する
        /// </summary>
        /// <param name="oldHeaderCell">元のヘッダーセル</param>
        public DataGridViewAutoFilterColumnHeaderCell(DataGridViewColumnHeaderCell oldHeaderCell)
        {
            this.Value = oldHeaderCell.Value;
            this.Style = oldHeaderCell.Style;
            this.ContextMenuStrip = oldHeaderCell.ContextMenuStrip;
            this.ToolTipText = oldHeaderCell.ToolTipText;
            this.Tag = oldHeaderCell.Tag;
        }

        /// <summary>
        /// ヘッダーを描画し、右端にドロップダウンの印を付ける
        /// </summary>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates dataGridViewElementState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue,
                errorText, cellStyle, advancedBorderStyle, paintParts);

            int intX = cellBounds.Right - BUTTON_WIDTH + 4;
            int intY = cellBounds.Top + cellBounds.Height / 2 - 2;
            graphics.FillPolygon(Brushes.Black, new Point[] {
                new Point(intX, intY), new Point(intX + 8, intY), new Point(intX + 4, intY + 4) });
        }

        /// <summary>
        /// グリッドに付いた時、列ヘッダーのクリックを受け取るようにする
        /// (Monoはヘッダーセル自身にはマウスのイベントを渡さないため、グリッドのイベントを使う)
        /// </summary>
        protected override void OnDataGridViewChanged()
        {
            base.OnDataGridViewChanged();
            if (dgvOwner != null)
            {
                dgvOwner.ColumnHeaderMouseClick -= Owner_ColumnHeaderMouseClick;
            }
            dgvOwner = this.DataGridView;
            if (dgvOwner != null)
            {
                dgvOwner.ColumnHeaderMouseClick += Owner_ColumnHeaderMouseClick;
            }
        }

        /// <summary>
        /// ドロップダウンの印がクリックされたら値の一覧を表示する
        /// </summary>
        private void Owner_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            BindingSource bsData = this.DataGridView.DataSource as BindingSource;
            Rectangle rctCell = this.DataGridView.GetCellDisplayRectangle(this.ColumnIndex, -1, false);
            if (e.ColumnIndex != this.ColumnIndex || bsData == null || e.X < rctCell.Width - BUTTON_WIDTH)
            {
                return;
            }

            cmsFilter = new ContextMenuStrip();
            // This list holds only the all-rows item and the column's non-null values; the
            // library's cell also offers (Blanks) and (NonBlanks) entries.
            cmsFilter.Items.Add(ALL_ITEM).Click += delegate { SetFilter(bsData, null); };
            foreach (string strValue in GetDistinctValues(bsData))
            {
                string strFilterValue = strValue;
                cmsFilter.Items.Add(strValue).Click += delegate { SetFilter(bsData, strFilterValue); };
            }
            cmsFilter.Show(this.DataGridView, new Point(rctCell.Left, rctCell.Bottom));
        }

        /// <summary>
        /// 列の値(NULLを除く)を重複なしで並べて返す
        /// </summary>
        private List<string> GetDistinctValues(BindingSource bsData)
        {
            List<string> lstValue = new List<string>();
            DataTable dtData = GetDataTable(bsData);
            string strColumn = this.OwningColumn.DataPropertyName;
            if (dtData != null && dtData.Columns.Contains(strColumn))
            {
                foreach (DataRow row in dtData.Rows)
                {
                    if (row.RowState != DataRowState.Deleted && !row.IsNull(strColumn) && !lstValue.Contains(row[strColumn].ToString()))
                    {
                        lstValue.Add(row[strColumn].ToString());
                    }
                }
            }
            lstValue.Sort();
            return lstValue;
        }

        /// <summary>
        /// この列の値でフィルターを設定する(nullで解除)
        /// </summary>
        /// <param name="bsData">グリッドのBindingSource</param>
        /// <param name="strValue">表示する値の文字列表現</param>
        private void SetFilter(BindingSource bsData, string strValue)
        {
            if (strValue == null)
            {
                bsData.RemoveFilter();
                return;
            }
            string strColumn = this.OwningColumn.DataPropertyName.Replace("\\", "\\\\").Replace("]", "\\]");
            // Assigning Filter replaces the whole expression, so a value chosen here drops a
            // filter set from another column's header; the library's cell keeps the other columns'
            // conditions and changes only its own.
            bsData.Filter = "Convert([" + strColumn + "], 'System.String') = '" + strValue.Replace("'", "''") + "'";
        }

        /// <summary>
        /// BindingSourceの元のDataTableを返す
        /// </summary>
        private static DataTable GetDataTable(BindingSource bsData)
        {
            if (bsData.DataSource is DataTable)
            {
                return (DataTable)bsData.DataSource;
            }
            DataView dvData = bsData.List as DataView;
            return (dvData == null) ? null : dvData.Table;
        }
    }
}
