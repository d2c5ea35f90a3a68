namespace OperaPhoneManagerGUILib
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using global::PhoneCommunicationManager;

    /// <summary>
    /// The grid of one programmable key. It shows the FPK_UserConfig_Standard row that Filter
    /// selects in FPKDataSource as lines of caption and value: the function, the subfunction (for
    /// functions that have some), the label and one line per parameter of the function or
    /// subfunction; a parameter with a selection list gets a list. Edits go straight into the row,
    /// so the data set marks it modified. Parameter01 holds the subfunction id when the function
    /// has subfunctions and the parameters follow from Parameter02; otherwise they start at
    /// Parameter01, position 0 first.
    /// </summary>
    public class FPKDataGridViewControl : UserControl
    {
        /// <summary>
        /// Function id of the shift key, the function that switches the keys to their shifted layer.
        /// </summary>
        private const string FPK_SHIFT_FUNCTION_ID = "18";

        private const string FUNCTION_CAPTION = "Function";
        private const string LABEL_CAPTION = "Label";
        private const string PARAMETER_CAPTION = "Parameter";

        public delegate void FctShiftValueChangedEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised when the key's function becomes the shift function or stops being it.
        /// </summary>
        public event FctShiftValueChangedEventHandler FunctionShiftValueChanged;

        private readonly DataGridView grid;
        private FPKDataCache fpkDataSource;
        private string filter = "";
        private bool shifted;
        private bool shiftedShift;
        private bool enableWithStyle = true;
        private bool buildingUp;

        // What each grid line edits; index = line number.
        private enum LineKind { Function, SubFunction, Label, Parameter }
        private readonly List<LineKind> lineKinds = new List<LineKind>();
        private readonly List<string> lineColumns = new List<string>();

        /// <summary>
        /// One entry of a list cell: the value stored in the row and the text shown.
        /// </summary>
        private class ListItem
        {
            public readonly string Value;
            public readonly string Text;
            public ListItem(string value, string text) { Value = value; Text = text; }
            public override string ToString() { return Text; }
            public override bool Equals(object obj) { return obj is ListItem && ((ListItem)obj).Value == Value; }
            public override int GetHashCode() { return Value == null ? 0 : Value.GetHashCode(); }
        }

        public FPKDataGridViewControl()
        {
            grid = new DataGridView();
            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToResizeRows = false;
            grid.RowHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            grid.MultiSelect = false;
            grid.EditMode = DataGridViewEditMode.EditOnEnter;
            grid.BackgroundColor = Color.FromArgb(229, 235, 235);
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            DataGridViewTextBoxColumn captionColumn = new DataGridViewTextBoxColumn();
            captionColumn.Name = "Caption";
            captionColumn.ReadOnly = true;
            captionColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            captionColumn.FillWeight = 40;
            DataGridViewTextBoxColumn valueColumn = new DataGridViewTextBoxColumn();
            valueColumn.Name = "Value";
            valueColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            valueColumn.FillWeight = 60;
            grid.Columns.Add(captionColumn);
            grid.Columns.Add(valueColumn);
            grid.CellValueChanged += new DataGridViewCellEventHandler(grid_CellValueChanged);
            grid.CurrentCellDirtyStateChanged += new EventHandler(grid_CurrentCellDirtyStateChanged);
            grid.DataError += new DataGridViewDataErrorEventHandler(grid_DataError);
            grid.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(grid_EditingControlShowing);
            this.Controls.Add(grid);
        }

        /// <summary>
        /// Enables the grid for editing, or disables it and shows it grey.
        /// </summary>
        public bool EnableWithStyle
        {
            get { return enableWithStyle; }
            set
            {
                enableWithStyle = value;
                grid.Enabled = value;
                grid.DefaultCellStyle.BackColor = value ? SystemColors.Window : SystemColors.Control;
                grid.DefaultCellStyle.ForeColor = value ? SystemColors.ControlText : SystemColors.GrayText;
                grid.Invalidate();
            }
        }

        /// <summary>
        /// Row filter on FPK_UserConfig_Standard naming this key, like "FPK_ID = '100'".
        /// </summary>
        public string Filter
        {
            get { return filter; }
            set { filter = value == null ? "" : value; }
        }

        public FPKDataCache FPKDataSource
        {
            get { return fpkDataSource; }
            set { fpkDataSource = value; }
        }

        /// <summary>
        /// The key lies on the shifted layer: only functions allowed there are offered.
        /// </summary>
        public bool Shifted
        {
            get { return shifted; }
            set { shifted = value; }
        }

        /// <summary>
        /// Set on a shifted key whose unshifted twin is the shift key: on the shifted layer that
        /// key switches back, so it cannot be given a function here and is shown read-only.
        /// </summary>
        public bool ShiftedShift
        {
            get { return shiftedShift; }
            set
            {
                shiftedShift = value;
                ApplyReadOnly();
            }
        }

        /// <summary>
        /// True when the data set holds the row of this key.
        /// </summary>
        public bool AreDataAvailable()
        {
            return GetRow() != null;
        }

        /// <summary>
        /// Builds the lines anew from the key's row and the function tables.
        /// </summary>
        public void UpdateDataConnectionBuildUp()
        {
            buildingUp = true;
            try
            {
                grid.Rows.Clear();
                lineKinds.Clear();
                lineColumns.Clear();
                FPKDataCache.FPK_UserConfig_StandardRow row = GetRow();
                if (row == null)
                {
                    return;
                }
                grid.Columns[0].HeaderText = CellText(row, "FPK_Name");
                grid.Columns[1].HeaderText = "";

                string fctId = CellText(row, "Fct_ID");
                FPKDataCache.FPKFunctionsRow function = fpkDataSource.FPKFunctions.FindByFPKFunctionId(fctId);
                List<ListItem> functions = new List<ListItem>();
                foreach (FPKDataCache.FPKFunctionsRow f in fpkDataSource.FPKFunctions)
                {
                    if (f.FPKFunctionId == fctId || (f.UserAllowed && (!shifted || f.ShiftAllowed)))
                    {
                        functions.Add(new ListItem(f.FPKFunctionId, f.Name));
                    }
                }
                AddListLine(LineKind.Function, "Fct_ID", FUNCTION_CAPTION, functions, fctId);

                int parameterOwner = -1;
                string firstParameterColumn = "Parameter01";
                if (function != null)
                {
                    parameterOwner = function.ParameterID;
                    FPKDataCache.FPKSubFunctionsRow[] subFunctions = function.GetFPKSubFunctionsRows();
                    if (subFunctions.Length > 0)
                    {
                        string subId = CellText(row, "Parameter01");
                        List<ListItem> subItems = new List<ListItem>();
                        string caption = "";
                        foreach (FPKDataCache.FPKSubFunctionsRow sub in subFunctions)
                        {
                            subItems.Add(new ListItem(sub.FPKSubFunctionId, sub.Name));
                            if (sub.FPKSubFunctionId == subId)
                            {
                                parameterOwner = sub.ParameterID;
                                caption = sub.Caption;
                            }
                        }
                        if (subId.Length == 0)
                        {
                            subItems.Insert(0, new ListItem("", ""));
                            parameterOwner = int.MinValue;
                        }
                        AddListLine(LineKind.SubFunction, "Parameter01", caption, subItems, subId);
                        firstParameterColumn = "Parameter02";
                    }
                }

                AddLine(LineKind.Label, "FPK_Label", LABEL_CAPTION, CellText(row, "FPK_Label"));

                if (function != null)
                {
                    int columnOffset = int.Parse(firstParameterColumn.Substring("Parameter".Length));
                    foreach (FPKDataCache.FPKParametersRow parameter in GetParameters(parameterOwner))
                    {
                        string column = ParameterColumn(columnOffset + int.Parse(parameter.Position));
                        if (column == null)
                        {
                            continue;
                        }
                        string caption = parameter.IsNull("Caption") || parameter.Caption.Length == 0
                            ? PARAMETER_CAPTION + " " + (int.Parse(parameter.Position) + 1) : parameter.Caption;
                        FPKDataCache.FPKParameterSelListRow[] selList = parameter.GetFPKParameterSelListRows();
                        if (selList.Length > 0)
                        {
                            List<ListItem> values = new List<ListItem>();
                            foreach (FPKDataCache.FPKParameterSelListRow sel in selList)
                            {
                                values.Add(new ListItem(sel.DataValue, sel.DataDisplayValue));
                            }
                            AddListLine(LineKind.Parameter, column, caption, values, CellText(row, column));
                        }
                        else
                        {
                            AddLine(LineKind.Parameter, column, caption, CellText(row, column));
                        }
                        if (string.Equals(parameter.ReadOnly, "true", StringComparison.OrdinalIgnoreCase))
                        {
                            grid.Rows[grid.Rows.Count - 1].Cells[1].ReadOnly = true;
                        }
                    }
                }
                ApplyReadOnly();
            }
            finally
            {
                buildingUp = false;
            }
        }

        /// <summary>
        /// Ends the edit of the current cell so its value reaches the row.
        /// </summary>
        public void CommitDataAndExitEditMode()
        {
            if (grid.IsCurrentCellInEditMode)
            {
                grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                grid.EndEdit();
            }
        }

        /// <summary>
        /// The key id the filter names, like 100 for "FPK_ID = '100'"; -1 without one.
        /// </summary>
        public int GetIntValueForFPKId()
        {
            int start = filter.IndexOf('\'');
            int end = start < 0 ? -1 : filter.IndexOf('\'', start + 1);
            int id;
            if (end > start && int.TryParse(filter.Substring(start + 1, end - start - 1), out id))
            {
                return id;
            }
            return -1;
        }

        /// <summary>
        /// True when the key holds the shift function.
        /// </summary>
        public bool IsFunctionDataShift()
        {
            FPKDataCache.FPK_UserConfig_StandardRow row = GetRow();
            return row != null && CellText(row, "Fct_ID") == FPK_SHIFT_FUNCTION_ID;
        }

        private FPKDataCache.FPK_UserConfig_StandardRow GetRow()
        {
            if (fpkDataSource == null || filter.Length == 0)
            {
                return null;
            }
            DataRow[] rows = fpkDataSource.FPK_UserConfig_Standard.Select(filter);
            return rows.Length > 0 ? (FPKDataCache.FPK_UserConfig_StandardRow)rows[0] : null;
        }

        private static string CellText(DataRow row, string column)
        {
            return row.IsNull(column) ? "" : Convert.ToString(row[column]);
        }

        private static string ParameterColumn(int number)
        {
            return (number >= 1 && number <= 20) ? "Parameter" + number.ToString("00") : null;
        }

        /// <summary>
        /// The parameters of one function or subfunction, by position.
        /// </summary>
        private List<FPKDataCache.FPKParametersRow> GetParameters(int owner)
        {
            List<FPKDataCache.FPKParametersRow> parameters = new List<FPKDataCache.FPKParametersRow>();
            foreach (FPKDataCache.FPKParametersRow parameter in fpkDataSource.FPKParameters)
            {
                int position;
                if (parameter.RowState != DataRowState.Deleted && parameter.ParameterIDs == owner && int.TryParse(parameter.Position, out position))
                {
                    parameters.Add(parameter);
                }
            }
            parameters.Sort(delegate (FPKDataCache.FPKParametersRow a, FPKDataCache.FPKParametersRow b) { return int.Parse(a.Position).CompareTo(int.Parse(b.Position)); });
            return parameters;
        }

        private void AddLine(LineKind kind, string column, string caption, string value)
        {
            grid.Rows.Add(caption, value);
            lineKinds.Add(kind);
            lineColumns.Add(column);
        }

        private void AddListLine(LineKind kind, string column, string caption, List<ListItem> items, string value)
        {
            int index = grid.Rows.Add(caption, null);
            DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell();
            ListItem current = new ListItem(value, value);
            if (!items.Contains(current))
            {
                items.Add(current);
            }
            cell.Items.AddRange(items.ToArray());
            cell.ValueType = typeof(ListItem);
            grid.Rows[index].Cells[1] = cell;
            cell.Value = items[items.IndexOf(current)];
            lineKinds.Add(kind);
            lineColumns.Add(column);
        }

        /// <summary>
        /// A locked key and the shifted twin of the shift key are shown but cannot be edited.
        /// </summary>
        private void ApplyReadOnly()
        {
            FPKDataCache.FPK_UserConfig_StandardRow row = GetRow();
            bool locked = row != null && !row.IsNull("Locked") && row.Locked;
            grid.Columns[1].ReadOnly = locked || shiftedShift;
        }

        private void grid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // A choice in a list takes effect at once, not only when the cell is left.
            if (grid.IsCurrentCellDirty && grid.CurrentCell is DataGridViewComboBoxCell)
            {
                grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void grid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Mono's list does not mark the cell as changed when an item is chosen, so the choice is taken here.
            ComboBox list = e.Control as ComboBox;
            if (list != null)
            {
                list.SelectionChangeCommitted -= list_SelectionChangeCommitted;
                list.SelectionChangeCommitted += list_SelectionChangeCommitted;
            }
        }

        private void list_SelectionChangeCommitted(object sender, EventArgs e)
        {
            grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void grid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // A value the list does not offer is not taken; the cell keeps its value.
            e.ThrowException = false;
            e.Cancel = true;
        }

        /// <summary>
        /// Writes an edited value into the key's row. A function the key cannot take (unknown, or
        /// not allowed on the shifted layer) is refused and the lines are shown as before. A new
        /// function takes the function's default label (when the label was empty or still the old
        /// default) and its parameters' default values; a new subfunction the defaults of its
        /// parameters. Both rebuild the lines.
        /// </summary>
        private void grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (buildingUp || e.RowIndex < 0 || e.ColumnIndex != 1 || e.RowIndex >= lineKinds.Count)
            {
                return;
            }
            FPKDataCache.FPK_UserConfig_StandardRow row = GetRow();
            if (row == null)
            {
                return;
            }
            object cellValue = grid.Rows[e.RowIndex].Cells[1].Value;
            DataGridViewComboBoxCell list = grid.Rows[e.RowIndex].Cells[1] as DataGridViewComboBoxCell;
            if (list != null && cellValue is string)
            {
                // Mono's list cell hands back the text shown, not the item chosen.
                foreach (ListItem item in list.Items)
                {
                    if (item.Text == (string)cellValue)
                    {
                        cellValue = item;
                        break;
                    }
                }
            }
            string value = cellValue is ListItem ? ((ListItem)cellValue).Value : Convert.ToString(cellValue);
            string column = lineColumns[e.RowIndex];
            if (CellText(row, column) == value)
            {
                return;
            }

            switch (lineKinds[e.RowIndex])
            {
                case LineKind.Function:
                    FPKDataCache.FPKFunctionsRow oldFunction = fpkDataSource.FPKFunctions.FindByFPKFunctionId(CellText(row, "Fct_ID"));
                    FPKDataCache.FPKFunctionsRow newFunction = fpkDataSource.FPKFunctions.FindByFPKFunctionId(value);
                    if (newFunction == null || (shifted && !newFunction.ShiftAllowed))
                    {
                        // Not a function this key can take (the list does not offer it).
                        BeginRebuild();
                        return;
                    }
                    bool wasShift = IsFunctionDataShift();
                    string label = CellText(row, "FPK_Label");
                    if (label.Length == 0 || (oldFunction != null && label == oldFunction.DefaultLabel))
                    {
                        row.FPK_Label = newFunction.DefaultLabel;
                    }
                    row.Fct_ID = value;
                    FPKDataCache.FPKSubFunctionsRow[] subFunctions = newFunction.GetFPKSubFunctionsRows();
                    if (subFunctions.Length > 0)
                    {
                        SetParameters(row, subFunctions[0].FPKSubFunctionId, subFunctions[0].ParameterID, 2);
                    }
                    else
                    {
                        SetParameters(row, null, newFunction.ParameterID, 1);
                    }
                    if (wasShift != IsFunctionDataShift() && FunctionShiftValueChanged != null)
                    {
                        FunctionShiftValueChanged(this, EventArgs.Empty);
                    }
                    BeginRebuild();
                    break;
                case LineKind.SubFunction:
                    FPKDataCache.FPKFunctionsRow function = fpkDataSource.FPKFunctions.FindByFPKFunctionId(CellText(row, "Fct_ID"));
                    foreach (FPKDataCache.FPKSubFunctionsRow sub in function.GetFPKSubFunctionsRows())
                    {
                        if (sub.FPKSubFunctionId == value)
                        {
                            SetParameters(row, value, sub.ParameterID, 2);
                        }
                    }
                    BeginRebuild();
                    break;
                default:
                    row[column] = value;
                    break;
            }
        }

        /// <summary>
        /// Empties the parameter columns, puts the subfunction id (if any) into Parameter01 and
        /// the default values of the owner's parameters from column number firstColumn on.
        /// </summary>
        private void SetParameters(FPKDataCache.FPK_UserConfig_StandardRow row, string subFunctionId, int owner, int firstColumn)
        {
            for (int i = 1; i <= 20; i++)
            {
                row[ParameterColumn(i)] = "";
            }
            if (subFunctionId != null)
            {
                row.Parameter01 = subFunctionId;
            }
            foreach (FPKDataCache.FPKParametersRow parameter in GetParameters(owner))
            {
                string column = ParameterColumn(firstColumn + int.Parse(parameter.Position));
                if (column != null)
                {
                    row[column] = parameter.IsNull("DefaultDataValue") ? "" : parameter.DefaultDataValue;
                }
            }
        }

        /// <summary>
        /// The lines are rebuilt after the grid has finished the current cell change.
        /// </summary>
        private void BeginRebuild()
        {
            if (IsHandleCreated)
            {
                BeginInvoke(new MethodInvoker(UpdateDataConnectionBuildUp));
            }
            else
            {
                UpdateDataConnectionBuildUp();
            }
        }
    }
}
