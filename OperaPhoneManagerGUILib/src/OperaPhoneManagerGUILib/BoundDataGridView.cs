using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace OperaPhoneManagerGUILib
{
    /// <summary>
    /// A grid bound to a BindingSource over a data table, whose new row (the one marked *) works
    /// under Mono as it does on Windows: entering it starts one new entry, the cells typed stay in
    /// that entry, leaving it untouched adds nothing, and a value the table refuses is reported
    /// through DataError instead of ending the program. Mono's own DataGridView adds an entry
    /// through the binding again while it moves onto the entry it has just added (so an empty entry,
    /// or a second one with the same key, is committed), shows default values in the entry being
    /// typed, and puts entries added to the list in rows of their own after the new row. On Windows
    /// the grid is left as it is.
    /// </summary>
    public class BoundDataGridView : DataGridView
    {
        private static readonly bool onMono = Type.GetType("Mono.Runtime") != null;

        private DataRowView pending;
        private object[] untouched;
        private bool adding;
        private bool resync;
        private bool shortcut;
        private BindingSource bindings;

        private bool Active
        {
            get { return onMono && bindings != null; }
        }

        protected override void OnDataSourceChanged(EventArgs e)
        {
            base.OnDataSourceChanged(e);
            if (bindings != null)
            {
                bindings.ListChanged -= bindings_ListChanged;
            }
            bindings = DataSource as BindingSource;
            pending = null;
            if (bindings != null)
            {
                bindings.ListChanged += bindings_ListChanged;
            }
        }

        /// <summary>
        /// The new entry becomes a row of its own, above the new row, so the grid treats it as a
        /// plain row while it is typed.
        /// </summary>
        protected override void OnUserAddedRow(DataGridViewRowEventArgs e)
        {
            if (!Active)
            {
                base.OnUserAddedRow(e);
                return;
            }
            // The grid also comes to the new row while it follows a change of the list (its rows are
            // then one more or less than the list's entries and the new row): no entry is started.
            if (adding || NewRowIndex != bindings.Count)
            {
                return;
            }
            adding = true;
            try
            {
                AllowUserToAddRows = false;
                bindings.CurrencyManager.AddNew();
                pending = bindings.Current as DataRowView;
                untouched = pending == null ? null : pending.Row.ItemArray;
            }
            catch (Exception ex)
            {
                OnDataError(false, new DataGridViewDataErrorEventArgs(ex, CurrentCellAddress.X, CurrentCellAddress.Y, DataGridViewDataErrorContexts.Commit));
            }
            finally
            {
                AllowUserToAddRows = true;
                adding = false;
            }
            // An entry started by BindingSource.AddNew (Ctrl+N) is committed by this AddNew, and
            // Mono's grid gives it a second row.
            bindings_ListChanged(bindings, new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Leaving a new entry that was not typed into removes it; going to the new row from it
        /// stays in it.
        /// </summary>
        protected override bool SetCurrentCellAddressCore(int columnIndex, int rowIndex, bool setAnchorCellAddress, bool validateCurrentCell, bool throughMouseClick)
        {
            if (!Active)
            {
                return base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
            }
            if (pending != null && !adding && rowIndex >= 0)
            {
                int pendingIndex = PendingRowIndex();
                bool untyped = pendingIndex >= 0 && pending.IsNew && !IsCurrentCellInEditMode && untouched != null && pending.Row.ItemArray.SequenceEqual(untouched);
                if (pendingIndex < 0 || !pending.IsNew)
                {
                    pending = null;
                }
                else if (untyped && rowIndex == NewRowIndex)
                {
                    rowIndex = pendingIndex;
                }
                else if (untyped && rowIndex != pendingIndex)
                {
                    DataRowView entry = pending;
                    pending = null;
                    adding = true;
                    try
                    {
                        if (bindings.Current == entry)
                            bindings.CancelEdit();
                        else
                            entry.CancelEdit();
                    }
                    finally
                    {
                        adding = false;
                    }
                }
            }
            try
            {
                return base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
            }
            catch (Exception ex)
            {
                // e.g. a ConstraintException when the entry left is committed
                OnDataError(false, new DataGridViewDataErrorEventArgs(ex, columnIndex, rowIndex, DataGridViewDataErrorContexts.Commit));
                return false;
            }
        }

        /// <summary>
        /// A letter or digit typed with Ctrl or Alt is a shortcut for the grid's KeyDown, as on
        /// Windows: Mono's grid starts editing the current cell for it as for the key alone, and
        /// hands the keys that follow to the editing control. Nor does a key's release start
        /// editing (Mono's grid started it when Ctrl was let go first). Editing started by a
        /// KeyDown handler still starts.
        /// </summary>
        protected override bool ProcessKeyEventArgs(ref Message m)
        {
            const int WM_KEYUP = 0x101, WM_SYSKEYUP = 0x105;
            shortcut = onMono && !IsCurrentCellInEditMode
                && ((ModifierKeys & (Keys.Control | Keys.Alt)) != 0 || m.Msg == WM_KEYUP || m.Msg == WM_SYSKEYUP);
            try
            {
                return base.ProcessKeyEventArgs(ref m);
            }
            finally
            {
                shortcut = false;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            shortcut = false;
            base.OnKeyDown(e);
        }

        public override bool BeginEdit(bool selectAll)
        {
            return !shortcut && base.BeginEdit(selectAll);
        }

        /// <summary>
        /// Mono's grid puts an entry that comes to the list from elsewhere (a load, an import, a
        /// restore) after the new row, and a committed new entry, which the list reports as added a
        /// second time, into a row of its own; entries removed after that leave it with rows the list
        /// no longer has. The rows are then built again from the list.
        /// </summary>
        private void bindings_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Mono's BindingSource.AddNew stays on the entry it was on; on Windows it goes to the new one.
            DataRowView added = e.ListChangedType == ListChangedType.ItemAdded && e.NewIndex < bindings.Count ? bindings[e.NewIndex] as DataRowView : null;
            if (onMono && !adding && added != null && added.IsNew && bindings.Position != e.NewIndex)
            {
                bindings.Position = e.NewIndex;
            }
            if (!onMono || adding || resync || (e.ListChangedType != ListChangedType.ItemAdded
                && Rows.Count == bindings.Count + (AllowUserToAddRows && ColumnCount > 0 ? 1 : 0)))
            {
                return;
            }
            resync = true;
            if (IsHandleCreated)
            {
                BeginInvoke(new MethodInvoker(Resync));
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (resync)
            {
                BeginInvoke(new MethodInvoker(Resync));
            }
        }

        /// <summary>
        /// The current cell keeps its column (Mono's grid goes to the first), and its editing
        /// when it was being edited (a new entry started by Ctrl+N).
        /// </summary>
        private void Resync()
        {
            resync = false;
            if (bindings != null)
            {
                int column = CurrentCellAddress.X;
                bool editing = IsCurrentCellInEditMode;
                bindings.ResetBindings(false);
                if (column >= 0 && CurrentCellAddress.Y >= 0)
                {
                    CurrentCell = this[column, CurrentCellAddress.Y];
                    if (editing)
                    {
                        BeginEdit(true);
                    }
                }
            }
        }

        private int PendingRowIndex()
        {
            for (int i = Rows.Count - 1; i >= 0; i--)
            {
                if (Rows[i].DataBoundItem == pending)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
