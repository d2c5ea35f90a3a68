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
        /// Mono's grid puts an entry that comes to the list from elsewhere (a load, an import, a
        /// restore) after the new row, and a committed new entry, which the list reports as added a
        /// second time, into a row of its own; entries removed after that leave it with rows the list
        /// no longer has. The rows are then built again from the list.
        /// </summary>
        private void bindings_ListChanged(object sender, ListChangedEventArgs e)
        {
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

        private void Resync()
        {
            resync = false;
            if (bindings != null)
            {
                bindings.ResetBindings(false);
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
