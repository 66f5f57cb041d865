/*
 * Extends DataGridView so that editing a bound table behaves consistently. AfterBinding finishes
 * each binding: it adds byte[] image columns, applies the stored autosize mode and raises a
 * delayed BindingContextChanged. OnUserAddedRow appends a pending item through the CurrencyManager
 * and records its index, and OnCellValueChanged marks that item dirty. When the current row is
 * left, SetCurrentCellAddressCore and OnValidating call CommitRow, which either cancels an
 * untouched pending item or ends the edit and raises RowValidating/RowValidated. The shared flags
 * blnRowChanging and blnAddingRow stop these overrides from re-entering each other while the base
 * grid moves the current cell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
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

        // Monoでは列の追加やバインドの前にAllCellsにすると例外になるため、値を預かり、
        // バインドの後でDataGridViewに設定する
        private DataGridViewAutoSizeColumnsMode autoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
        // MonoはBindingContextChangedを列の作成前に発生させるため、列ができてから通知する
        private EventHandler bindingContextChanged;
        // 行を離れる時の確定中か、新規行の追加中か(その間のMono内部のカレントセルの変更では確定しない)
        private bool blnRowChanging;
        /// <summary>
        /// Also set around CancelCurrentEdit in CommitRow, so the row removal that follows does not
        /// start another commit or add.
        /// </summary>
        private bool blnAddingRow;
        // 入力中の新規行(確定前)の位置(無ければ-1)と、値が入力されたか
        private int intPendingRow = -1;
        /// <summary>
        /// Set false when a pending row is created and true by OnCellValueChanged; CommitRow
        /// cancels the pending row only while this is still false.
        /// </summary>
        private bool blnPendingDirty;

        /// <summary>列幅の自動調整モード(バインドの後で反映する)</summary>
        public new DataGridViewAutoSizeColumnsMode AutoSizeColumnsMode
        {
            // Returns the stored mode, which can differ from the base grid's mode while a rebind
            // has set the base to None.
            get { return autoSizeColumnsMode; }
            set
            {
                autoSizeColumnsMode = value;
                // Before the handle exists the value is only stored; AfterBinding applies it from
                // OnHandleCreated.
                if (IsHandleCreated)
                {
                    base.AutoSizeColumnsMode = value;
                }
            }
        }

        /// <summary>データソース(再バインドの間は列幅の自動調整を止める)</summary>
        public new object DataSource
        {
            get { return base.DataSource; }
            set
            {
                // Autosizing is off while the base rebinds and generates columns; AfterBinding
                // restores it from autoSizeColumnsMode.
                base.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
                // A pending row index refers to the old data, so it is cleared; otherwise
                // CommitRow could treat a row of the new source as the uncommitted one.
                intPendingRow = -1;
                base.DataSource = value;
                // Without a handle, AfterBinding runs later from OnHandleCreated instead.
                if (IsHandleCreated)
                {
                    AfterBinding();
                }
            }
        }

        /// <summary>選択行(Monoは選択された新規行を含めないため加える)</summary>
        public new List<DataGridViewRow> SelectedRows
        {
            get
            {
                // A fresh list is built on each call, so DeleteSelectedRows can remove rows while
                // enumerating it.
                List<DataGridViewRow> rows = new List<DataGridViewRow>();
                foreach (DataGridViewRow row in base.SelectedRows)
                {
                    rows.Add(row);
                }
                // NewRowIndex is -1 when AllowUserToAddRows is off; the Contains check keeps the
                // new row from being listed twice when the base collection already holds it.
                if (NewRowIndex >= 0 && Rows[NewRowIndex].Selected && !rows.Contains(Rows[NewRowIndex]))
                {
                    rows.Add(Rows[NewRowIndex]);
                }
                return rows;
            }
        }

        /// <summary>列の作成後に通知されるBindingContextChanged</summary>
        public new event EventHandler BindingContextChanged
        {
            // Handlers go to the private delegate rather than to the base event, so subscribers
            // are invoked only from AfterBinding, after the columns exist.
            add { bindingContextChanged += value; }
            remove { bindingContextChanged -= value; }
        }

        /// <summary>
        /// ハンドル作成時(Monoはここで列を作ってバインドする)
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            // AfterBinding runs after the base handler so that the columns created there already
            // exist when it checks them.
            base.OnHandleCreated(e);
            AfterBinding();
        }

        /// <summary>
        /// バインドの後処理：バイナリ列の追加、列幅の自動調整、BindingContextChangedの通知
        /// </summary>
        private void AfterBinding()
        {
            // Monoの列の自動生成はbyte[]の列を作らないため、画像列として追加する
            CurrencyManager cm = (AutoGenerateColumns && base.DataSource != null) ? BindingContext[base.DataSource, DataMember] as CurrencyManager : null;
            // cm is null when AutoGenerateColumns is off or nothing is bound; then only the
            // autosize mode and the event are applied.
            if (cm != null)
            {
                PropertyDescriptorCollection props = cm.GetItemProperties();
                for (int i = 0; i < props.Count; i++)
                {
                    // The name check makes a second binding, or a byte[] field that already has a
                    // column, skip the insert, so each field gets at most one column.
                    if (props[i].PropertyType == typeof(byte[]) && !Columns.Contains(props[i].Name))
                    {
                        DataGridViewImageColumn col = new DataGridViewImageColumn();
                        col.Name = props[i].Name;
                        col.HeaderText = props[i].Name;
                        col.DataPropertyName = props[i].Name;
                        col.ValueType = typeof(byte[]);
                        // Inserts at the property's position so the column order follows the data;
                        // Math.Min clamps the index when earlier fields have no column, e.g.
                        // property 5 with only 3 columns goes to index 3.
                        Columns.Insert(Math.Min(i, Columns.Count), col);
                    }
                }
            }
            // Restores the mode held by the AutoSizeColumnsMode property now that all columns
            // exist.
            base.AutoSizeColumnsMode = autoSizeColumnsMode;
            if (bindingContextChanged != null)
            {
                bindingContextChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 新規行に入った時：確定前の行をデータの最後に追加し、新規行(最下行)はその下に残す
        /// (Monoの新規行の処理は、確定前の行を二重に追加したり取り消したりするため)
        /// </summary>
        protected override void OnUserAddedRow(DataGridViewRowEventArgs e)
        {
            // Unbound grids keep the base behaviour.
            if (base.DataSource == null)
            {
                base.OnUserAddedRow(e);
                return;
            }
            // Moving the current cell inside this method can reach this override again; the flag
            // ignores that nested call.
            if (blnAddingRow)
            {
                return;
            }
            CurrencyManager cm = (CurrencyManager)BindingContext[base.DataSource, DataMember];
            blnAddingRow = true;
            try
            {
                int intCol = CurrentCell.ColumnIndex;
                // The current item count is the index the new item gets: with 4 items, AddNew
                // creates index 4 and the blank new row then sits at 5.
                int intRow = cm.Count;
                // With AllowUserToAddRows off around AddNew, the grid's own new row is removed so
                // that only the data item is created; turning it on again puts the blank row below
                // it.
                AllowUserToAddRows = false;
                cm.AddNew();
                AllowUserToAddRows = true;
                intPendingRow = intRow;
                blnPendingDirty = false;
                // Calls the base method directly, so this class's row-change logic is skipped
                // while the cursor moves to the same column of the pending row.
                base.SetCurrentCellAddressCore(intCol, intRow, true, false, false);
            }
            finally
            {
                blnAddingRow = false;
            }
        }

        /// <summary>
        /// 画像列の値(byte[]やDBNull)を絵にしない(CellFormattingで絵が設定されない時、Monoは値を画像に変換しようとして失敗する)
        /// </summary>
        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            // Applies only to image columns whose value is not already an Image and that no
            // handler has formatted; a null value with FormattingApplied stops any further
            // conversion of byte[] or DBNull.
            if (!e.FormattingApplied && !(e.Value is System.Drawing.Image) && e.ColumnIndex >= 0 && Columns[e.ColumnIndex] is DataGridViewImageColumn)
            {
                e.Value = null;
                e.FormattingApplied = true;
            }
        }

        /// <summary>
        /// 列のCellTemplateのスタイルを列の既定のスタイルに移す
        /// (MonoはCellTemplateのスタイルを全セルで共有するため、1セルの色が列全体に付く)
        /// </summary>
        protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
        {
            // The template style is moved into DefaultCellStyle and cleared before the base
            // handler runs, so cells get the look by inheritance instead of through one shared
            // style object.
            if (e.Column.CellTemplate != null && e.Column.CellTemplate.HasStyle)
            {
                e.Column.DefaultCellStyle.ApplyStyle(e.Column.CellTemplate.Style);
                e.Column.CellTemplate.Style = null;
            }
            base.OnColumnAdded(e);
        }

        /// <summary>
        /// 新規行に値が入力されたことを記録する
        /// </summary>
        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            // Only edits to the pending row are tracked; CommitRow cancels that row when nothing
            // was entered.
            if (e.RowIndex == intPendingRow)
            {
                blnPendingDirty = true;
            }
            base.OnCellValueChanged(e);
        }

        /// <summary>
        /// セルの検証後：編集中の値をセルに確定してからCellValidatedを発生させる
        /// (MonoはCellValidatedの後で値を確定するため、ハンドラが選ぶ前の値を読む)
        /// </summary>
        protected override void OnCellValidated(DataGridViewCellEventArgs e)
        {
            DataGridViewCell cell = CurrentCell;
            // Runs only when the validated cell is the one being edited; ParseFormattedValue
            // converts the editor text to the cell's value type before handlers read Value.
            if (cell != null && cell.IsInEditMode && cell.ColumnIndex == e.ColumnIndex && cell.RowIndex == e.RowIndex)
            {
                cell.Value = cell.ParseFormattedValue(cell.EditedFormattedValue, cell.InheritedStyle, null, null);
            }
            base.OnCellValidated(e);
        }

        /// <summary>
        /// カレントセルの変更：行が変わる時は、行の編集を確定してRowValidating/RowValidatedを発生させる
        /// (Monoは行を離れる時にこれらを発生させないため)。値の無い新規行は取り消す。
        /// </summary>
        protected override bool SetCurrentCellAddressCore(int columnIndex, int rowIndex, bool setAnchorCellAddress, bool validateCurrentCell, bool throughMouseClick)
        {
            // The base path is taken when a commit or add is already running, there is no current
            // cell, the target row is negative or the same row, or the grid is unbound; only real
            // row changes on bound data commit.
            if (blnRowChanging || blnAddingRow || CurrentCell == null || rowIndex < 0 || rowIndex == CurrentCell.RowIndex || base.DataSource == null)
            {
                return base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
            }
            blnRowChanging = true;
            try
            {
                int intRow = CurrentCell.RowIndex;
                bool blnCancelled;
                // A false result (EndEdit refused, commit error or RowValidating cancelled)
                // refuses the move, and the cursor stays on the current row.
                if (!CommitRow(out blnCancelled))
                {
                    return false;
                }
                if (blnCancelled)
                {
                    // Cancelling the pending row removes it, so targets below it shift up by one:
                    // leaving pending row 4 for new row 5 lands on row 4.
                    rowIndex = (rowIndex > intRow) ? rowIndex - 1 : rowIndex;
                    bool blnRet = base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
                    // If the target is now the blank new row and no pending row remains, a pending
                    // row is created there again, as a click on the new row would.
                    if (rowIndex == NewRowIndex && intPendingRow < 0)
                    {
                        OnUserAddedRow(new DataGridViewRowEventArgs(Rows[rowIndex]));
                    }
                    return blnRet;
                }
                return base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
            }
            finally
            {
                blnRowChanging = false;
            }
        }

        /// <summary>
        /// フォーカスが他のコントロールへ移る時：行の編集を確定してRowValidating/RowValidatedを発生させる
        /// (Monoはセルの編集を終えるだけのため)。確定できない時はフォーカスを移さない。
        /// 値の無い新規行はデータに含まれないため、戻った時の入力に備えてそのまま残す。
        /// </summary>
        protected override void OnValidating(CancelEventArgs e)
        {
            // Skipped while another commit or add runs, and for an untouched pending row with no
            // edit in progress, which is left in place instead of being cancelled.
            if (!blnRowChanging && !blnAddingRow && CurrentCell != null && base.DataSource != null
                && !(CurrentCell.RowIndex == intPendingRow && !blnPendingDirty && !IsCurrentCellDirty))
            {
                blnRowChanging = true;
                try
                {
                    bool blnCancelled;
                    // A failed commit sets Cancel, which keeps focus in the grid.
                    e.Cancel = !CommitRow(out blnCancelled);
                }
                finally
                {
                    blnRowChanging = false;
                }
            }
            base.OnValidating(e);
        }

        /// <summary>
        /// クリック時：フォーカスが無ければフォーカスを移す
        /// (Monoは一覧などから戻るクリックでキー入力をグリッドへ移さないため)
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Taking focus first means the following key input reaches the grid.
            if (!ContainsFocus)
            {
                Focus();
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// 現在の行の編集を確定し、RowValidating/RowValidatedを発生させる。値の無い新規行は取り消す。
        /// </summary>
        /// <param name="blnCancelled">新規行を取り消したか</param>
        /// <returns>行を離れてよいか</returns>
        private bool CommitRow(out bool blnCancelled)
        {
            blnCancelled = false;
            DataGridViewCell cell = CurrentCell;
            int intRow = cell.RowIndex;
            CurrencyManager cm = (CurrencyManager)BindingContext[base.DataSource, DataMember];
            // If EndEdit fails, e.g. on a rejected cell value, the row stays uncommitted and the
            // caller keeps the cursor there.
            if (!EndEdit())
            {
                return false;
            }
            // An untouched pending row is cancelled instead of committed, and RowValidating is not
            // raised for it; blnAddingRow is set so the removal does not run the commit path
            // again.
            if (intRow == intPendingRow && !blnPendingDirty)
            {
                intPendingRow = -1;
                blnAddingRow = true;
                cm.CancelCurrentEdit();
                blnAddingRow = false;
                blnCancelled = true;
                return true;
            }
            try
            {
                // EndCurrentEdit pushes the row's values into the data source, where constraints
                // such as keys or non-null columns are checked.
                cm.EndCurrentEdit();
            }
            catch (Exception ex)
            {
                // 制約違反などは行のエラーとして扱い、行に留まる
                OnDataError(false, new DataGridViewDataErrorEventArgs(ex, cell.ColumnIndex, intRow, DataGridViewDataErrorContexts.Commit));
                return false;
            }
            // cm.Refresh rebuilds the grid rows and drops per-cell ReadOnly and Style, so these
            // are captured for rows 0 to intRow first and written back afterwards.
            if (intRow == intPendingRow)
            {
                // Monoは確定した新規行をもう一度追加するため、行を作り直す
                // (作り直しで消えるセルの入力不可と色は、確定した行までを移す)
                intPendingRow = -1;
                // The arrays are sized intRow + 1 by ColumnCount; rows below the committed row are
                // not preserved.
                bool[,] blnReadOnly = new bool[intRow + 1, ColumnCount];
                DataGridViewCellStyle[,] styles = new DataGridViewCellStyle[intRow + 1, ColumnCount];
                for (int r = 0; r <= intRow; r++)
                {
                    for (int c = 0; c < ColumnCount; c++)
                    {
                        blnReadOnly[r, c] = this[c, r].ReadOnly;
                        styles[r, c] = this[c, r].HasStyle ? this[c, r].Style : null;
                    }
                }
                cm.Refresh();
                // The r < RowCount check covers a refresh that leaves fewer rows than before.
                for (int r = 0; r <= intRow && r < RowCount; r++)
                {
                    for (int c = 0; c < ColumnCount; c++)
                    {
                        if (blnReadOnly[r, c])
                        {
                            this[c, r].ReadOnly = true;
                        }
                        // Only cells that had their own style get one back; null means the style
                        // was inherited.
                        if (styles[r, c] != null)
                        {
                            this[c, r].Style = styles[r, c];
                        }
                    }
                }
            }
            // Raised after the data commit, so handlers see the saved values; a cancel keeps the
            // cursor in the row while the data stays committed.
            DataGridViewCellCancelEventArgs args = new DataGridViewCellCancelEventArgs(cell.ColumnIndex, intRow);
            OnRowValidating(args);
            if (args.Cancel)
            {
                return false;
            }
            OnRowValidated(new DataGridViewCellEventArgs(cell.ColumnIndex, intRow));
            return true;
        }

        /// <summary>
        /// Deleteキー：選択行ごとにUserDeletingRow(取消可)、削除、UserDeletedRowの順に処理する
        /// (MonoはDeleteキーでこれらのイベントを発生させないため)
        /// </summary>
        private bool DeleteSelectedRows()
        {
            // Returning false lets the key go on to base processing when deleting is not allowed
            // or nothing is selected.
            if (!AllowUserToDeleteRows || ReadOnly || SelectedRows.Count == 0)
            {
                return false;
            }
            foreach (DataGridViewRow row in SelectedRows)
            {
                // Skips the blank new row and detached rows; each remaining row gets its own
                // UserDeletingRow, and a cancel skips only that row.
                if (row.Index < 0 || row.IsNewRow)
                {
                    continue;
                }
                DataGridViewRowCancelEventArgs args = new DataGridViewRowCancelEventArgs(row);
                OnUserDeletingRow(args);
                if (args.Cancel)
                {
                    continue;
                }
                if (base.DataSource != null)
                {
                    // Bound rows are removed through the CurrencyManager so the item leaves the
                    // data source; row.Index is read just before removal because earlier deletions
                    // shift the indices.
                    BindingContext[base.DataSource, DataMember].RemoveAt(row.Index);
                }
                else
                {
                    Rows.RemoveAt(row.Index);
                }
                OnUserDeletedRow(new DataGridViewRowEventArgs(row));
            }
            // Returns true even when every row was cancelled, so the key still counts as handled.
            return true;
        }

        /// <summary>
        /// 編集中のキー処理
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter can arrive here or in ProcessDataGridViewKey, depending on whether a cell is
            // being edited; both paths send it to MoveRight.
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
            // Delete removes rows only outside edit mode; inside an editor it goes to base
            // handling.
            if (e.KeyData == Keys.Delete && !IsCurrentCellInEditMode)
            {
                return DeleteSelectedRows();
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
            // Searches from the next column: with visible columns 0, 2 and 3 and the current
            // column 3, none is left, so the first visible column of the next row is used.
            int intCol = GetVisibleColumnIndex(CurrentCell.ColumnIndex + 1);
            // On the last row with no column to the right, intCol stays -1, the cell does not
            // move, and true is still returned so Enter is consumed.
            if (intCol < 0 && intRow + 1 < RowCount)
            {
                intRow++;
                intCol = GetVisibleColumnIndex(0);
            }
            if (intCol >= 0)
            {
                // Setting CurrentCell goes through SetCurrentCellAddressCore, so moving to the
                // next row also commits the current row.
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
            // intStart may equal ColumnCount, in which case -1 is returned at once.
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
