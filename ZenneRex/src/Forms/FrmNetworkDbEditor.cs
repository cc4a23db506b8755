/*
 * Edits the tables of a GcNetworkDbManager in a data grid. The constructor binds the manager's
 * table list to cmbTable. Choosing a table loads it into currentTable, swaps looked-up columns for
 * combo-box columns and refills the filter-column list. Edits go back through the manager's
 * UpdateData on selection changes, before a table switch, a filter change or an added row, and on
 * OK. Filtering sets the RowFilter of currentTable's DefaultView from the chosen column and value
 * text, and new rows are seeded with the filter value, then found again after a reload and opened
 * for edit. IsSelectionChangedEnabled keeps selection changes from writing while the grid is
 * rebuilt, and IsRowAddedEnabled lets the row-added work run once per AddRow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;


namespace ZenneRex.Forms
{
    public partial class FrmNetworkDbEditor : BaseGeonicsForm
    {
        /// <summary>
        /// Supplies the table list, table data, column descriptions and lookups; every write of the
        /// grid's data goes through its UpdateData.
        /// </summary>
        readonly GcNetworkDbManager _manager;
        List<GcNetworkDbManager.TableInfo> _tablesList;

        /// <summary>
        /// The table bound to the grid. It is null until the first table is chosen; WriteEdits
        /// skips EndCurrentEdit while it is null but still hands it to UpdateData.
        /// </summary>
        DataTable currentTable;
        /// <summary>
        /// Lookups for the current table's fields whose values are keys into a parent table. Their
        /// ParentTable feeds the combo columns and the filter value lists, and is cleared when
        /// another table is chosen.
        /// </summary>
        List<GcNetworkDbManager.LookUpInfo> _lookUps;
        /// <summary>
        /// Set by AddRow and cleared first thing in gridViewSelectedTable_RowsAdded, so that work
        /// runs once per added row, whether the grid or AddRow calls the handler first.
        /// </summary>
        private bool IsRowAddedEnabled = false;
        /// <summary>
        /// Only gridViewSelectedTable_SelectionChanged reads this flag; other handlers still run
        /// while it is false.
        /// </summary>
        private bool IsSelectionChangedEnabled = true;

        public FrmNetworkDbEditor(GcNetworkDbManager manager)
        {
            DialogName = "GcNetDbEditor";
            InitializeComponent();
            _manager = manager;
            FillTablesList();
        }

        private void FrmNetworkDbEditor_Load(object sender, EventArgs e)
        {
            LoadDialogData();
            // Binding the list in FillTablesList already chose index 0 before the grid was shown,
            // and choosing the same index raises no SelectedIndexChanged; clearing it first shows
            // the table as choosing it does.
            cmbTable.SelectedIndex = -1;
            try
            {
                // Reads the index that OK saved. A missing value gives 0; an index outside the
                // list or a value that cannot be cast throws, and the catch falls back to the
                // first table.
                var index = LoadDialogData("CurrentTableIndex") ?? 0;
                cmbTable.SelectedIndex = (int)index;
            }
            catch 
            {
                cmbTable.SelectedIndex = 0;
            }
        }

        private void FillTablesList()
        {
            // This blocks only the SelectionChanged write; binding the list still raises
            // cmbTable's own events.
            stopEvents();
            _tablesList = _manager.TablesList();
            cmbTable.DataSource = _tablesList;
            cmbTable.ValueMember = "Name";
            cmbTable.DisplayMember = "Desc";
            startEvents();
        }        

        /// <summary>
        /// Loads the chosen table into a fresh DataTable, rebuilds the grid's columns and refills
        /// the filter-column list. Setting SelectedIndex to -1 writes the old table and then stops
        /// with the grid unchanged.
        /// </summary>
        private void cmbTable_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The old table is written before it is replaced.
            WriteEdits();
            // Switched off after the write above, so rebuilding the columns and binding below
            // cannot start extra UpdateData calls; the finally switches it back on even on the
            // early return.
            stopEvents();
            try
            {
                if (cmbTable.SelectedIndex == -1)
                    return;

                var tableName = ((GcNetworkDbManager.TableInfo)cmbTable.SelectedItem).Name;

                // A new DataTable is made for each choice, so no columns carry over from the
                // previous table; LoadTable receives it by ref.
                currentTable = new DataTable();
                _manager.LoadTable(tableName, ref currentTable);
                // Columns and binding are dropped before the old lookups' parent tables are
                // cleared, so the clearing touches no combo column still bound to them.
                gridViewSelectedTable.Columns.Clear();
                gridViewSelectedTable.DataSource = null;

                if (_lookUps != null)
                {
                    foreach (var item in _lookUps)
                    {
                        item.ParentTable.Clear();
                    }
                    _lookUps.Clear();
                }
                cmbFilterColumn.Items.Clear();

                _lookUps = _manager.GetLookUpInfo(tableName);

                gridViewSelectedTable.DataSource = currentTable;
                // Item 0 has an empty Name and means no filter; ShowFullList treats a
                // filter-column index below 1 as off.
                cmbFilterColumn.Items.Add(new GcNetworkDbManager.ColumnInfo() { Name = "", Desc = "Отключен" });
                cmbFilterColumn.DisplayMember = "Desc";
                cmbFilterColumn.ValueMember = "Name";
                // This raises cmbFilterColumn_SelectedIndexChanged, whose FilterItems call returns
                // at once because the new table's RowFilter is still empty.
                cmbFilterColumn.SelectedIndex = 0;

                cmbFilterValue.Items.Clear();
                cmbFilterValue.Text = "";

                // Walks by index because a looked-up column is removed and its combo column
                // inserted at the same position i, so later columns keep their indexes. col still
                // names the removed column afterwards, and its Visible and ValueType match the
                // copy.
                for (var i = 0; i < gridViewSelectedTable.Columns.Count; i++)
                {
                    var col = gridViewSelectedTable.Columns[i];
                    if (col.ValueType == typeof(double))
                    {
                        // Doubles show at most three decimals: 3.14159 shows as 3.142, 12.5 as
                        // 12.5 and 7.0 as 7.
                        col.DefaultCellStyle.Format = "0.###";
                    }
                    // A column with no description is hidden and never offered as a filter column.
                    var colInfo = _manager.GetColumnInfo(tableName, col.Name);
                    
                    if (colInfo != null)
                    {
                        col.HeaderText = colInfo.Desc;
                        col.Visible = colInfo.IsVisible;

                        // Only visible columns with a lookup become combo columns; the first
                        // lookup with a matching FieldName is used.
                        if (col.Visible && _lookUps.Any(x => x.FieldName == col.Name))
                        {
                            var comboCol = new DataGridViewComboBoxColumn { CellTemplate = new LookUpCell() };
                            var lookUp = _lookUps.First(x => x.FieldName == col.Name);

                            comboCol.Name = col.Name;
                            comboCol.HeaderText = col.HeaderText;
                            comboCol.DataPropertyName = col.DataPropertyName;
                            comboCol.ValueType = col.ValueType;
                            comboCol.DataSource = lookUp.ParentTable;
                            comboCol.ValueMember = lookUp.ParentValueField;
                            comboCol.DisplayMember = lookUp.ParentDisplayField;
                            gridViewSelectedTable.Columns.Remove(col);
                            gridViewSelectedTable.Columns.Insert(i, comboCol);
                            // Marks the column so that the filter builds a list of display names
                            // and maps a chosen name back to its key.
                            colInfo.UseValueList = true;
                        }

                        if (col.Visible)
                        {
                            // The filter and AddRow pick how to compare or convert the value by
                            // this type.
                            colInfo.ValueType = col.ValueType;
                            cmbFilterColumn.Items.Add(colInfo);
                        }
                    }
                    else
                        col.Visible = false;
                }
                gridViewSelectedTable.AutoResizeColumns();
            }
            catch (Exception ex)
            {
                // Errors from loading are shown, and the grid keeps whatever columns were built up
                // to that point.
                GcUtilities.ShowError(ex.Message);
            }
            finally { startEvents(); }
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            ShowHelp("red_bd_nsi.htm");
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Edits are written before the dialog data is saved and before DialogResult closes the
            // form; the saved table index is read back in the next Load.
            WriteEdits();
            SaveDialogData();
            SaveDialogData("CurrentTableIndex", cmbTable.SelectedIndex);
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Ends the cell and row being edited and writes the table. Under Mono, SelectAll raises no
        /// SelectionChanged to write it, and a row's edit ends only when another row becomes current.
        /// A cell's text that cannot be parsed keeps Mono's edit open, so it is dropped instead.
        /// </summary>
        private void WriteEdits()
        {
            if (!gridViewSelectedTable.EndEdit())
                gridViewSelectedTable.CancelEdit();
            if (currentTable != null)
                BindingContext[currentTable].EndCurrentEdit();
            _manager.UpdateData(ref currentTable);
        }

        private void stopEvents()
        {
            IsSelectionChangedEnabled = false;
        }

        private void startEvents()
        {
            IsSelectionChangedEnabled = true;
        }

        /// <summary>
        /// Left empty so the grid shows no error dialog for a value it cannot convert or cannot
        /// find in a combo column's list.
        /// </summary>
        private void gridViewSelectedTable_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }

        private void gridViewSelectedTable_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (currentTable.TableName == "PIPE_DIAMETERS")
                {
                    var colName = gridViewSelectedTable.Columns[e.ColumnIndex].Name;
                    var val = Convert.ToDouble(gridViewSelectedTable.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);

                    // With outer 100 and wall 5, editing outer copies 100 into passage_diameter
                    // and sets inner to 100 - 5*2 = 90. A result below zero is stored as 0, so
                    // outer 10 with wall 6 gives inner 0.
                    if (colName == "outer_diameter")
                    {
                        gridViewSelectedTable.Rows[e.RowIndex].Cells["passage_diameter"].Value = val;
                        var wall = Convert.ToDouble(gridViewSelectedTable.Rows[e.RowIndex].Cells["pipe_wall_width"].Value);
                        var result = val - wall * 2;
                        if (result < 0)
                            result = 0;
                        gridViewSelectedTable.Rows[e.RowIndex].Cells["inner_diameter"].Value = result;
                    }
                    else if (colName == "inner_diameter")
                    {
                        var outer = Convert.ToDouble(gridViewSelectedTable.Rows[e.RowIndex].Cells["outer_diameter"].Value);
                        // With outer 100 and inner 90 the wall becomes (100 - 90) / 2 = 5.
                        var result = (outer - val) / 2;
                        if (result < 0)
                            result = 0;
                        gridViewSelectedTable.Rows[e.RowIndex].Cells["pipe_wall_width"].Value = result;
                    }
                    else if (colName == "pipe_wall_width")
                    {
                        var outer = Convert.ToDouble(gridViewSelectedTable.Rows[e.RowIndex].Cells["outer_diameter"].Value);
                        // With outer 100 and wall 4 the inner becomes 100 - 4*2 = 92.
                        var result = outer - val * 2;
                        if (result < 0)
                            result = 0;
                        gridViewSelectedTable.Rows[e.RowIndex].Cells["inner_diameter"].Value = result;
                    }
                }
            }
            catch { }
        }

        private void gridViewSelectedTable_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Mono's combo box cells show the stored key, so the key is looked up to its name here.
            if (gridViewSelectedTable.Columns[e.ColumnIndex] is DataGridViewComboBoxColumn col)
                e.Value = ((DataTable)col.DataSource).AsEnumerable().FirstOrDefault(r => r[col.ValueMember].Equals(e.Value))?[col.DisplayMember] ?? e.Value;
        }

        private void gridViewSelectedTable_SelectionChanged(object sender, EventArgs e)
        {
            if (!IsSelectionChangedEnabled)
                return;
            // Row edits reach the database as the user moves the selection, unless a reload or
            // filter has switched the flag off.
            _manager.UpdateData(ref currentTable);
        }

        private void gridViewSelectedTable_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Reloads the table after a row is added, finds the new row by the key that UpdateData
            // or the DETAILS_GROUPS branch gives, then selects it, scrolls to it and opens its
            // first visible cell for editing.
            if (!IsRowAddedEnabled)
                return;
            IsRowAddedEnabled = false;

            try
            {
                IsSelectionChangedEnabled = false;
                // Falls back to the index the event reports when the key search below finds no
                // row.
                var lastRowIndex = e.RowIndex;
                var newId = -1;

                // Для групп узлов нужно при добавлении генерировать новый ключ.
                if (currentTable.TableName == "DETAILS_GROUPS")
                {
                    try
                    {
                        // The new key is one past the largest existing DetGr_id: with keys 1, 2
                        // and 7 the new row gets 8. With no keyed rows Max throws, the catch
                        // leaves the key unset, and newId stays -1.
                        var max = currentTable.AsEnumerable().Where(row => row["DetGr_id"] != DBNull.Value).Max(row => Convert.ToInt32(row["DetGr_id"]));
                        var newRow = currentTable.AsEnumerable().First(row => row["DetGr_id"] == DBNull.Value);
                        newId = max + 1;
                        newRow["DetGr_id"] = newId;
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }

                // UpdateData returns the written row's id and its key field name; for
                // DETAILS_GROUPS both are replaced by the key set above whenever one was set.
                var id = _manager.UpdateData(ref currentTable, out string fieldName);

                if (currentTable.TableName == "DETAILS_GROUPS")
                    fieldName = "DetGr_id";

                if (newId == -1)
                    newId = id;

                // The table is reloaded by its name so the new row comes back with its stored
                // values; its position may change, so it is searched for below.
                currentTable.Clear();
                _manager.LoadTable(currentTable.TableName, ref currentTable);

                if (!string.IsNullOrEmpty(fieldName))
                {
                    for (var i = 0; i < gridViewSelectedTable.Rows.Count; i++)
                    {
                        var cellValue = gridViewSelectedTable.Rows[i].Cells[fieldName].Value;
                        // Only int cells are compared, so a key stored as another type leaves
                        // lastRowIndex at e.RowIndex.
                        if (cellValue != null && cellValue.GetType() == typeof(int) && (int)cellValue == newId)
                        {
                            lastRowIndex = i;
                            break;
                        }
                    }
                }

                // MultiSelect is off while the row is selected, so the target row ends up as the
                // only selected row.
                gridViewSelectedTable.MultiSelect = false;
                gridViewSelectedTable.Rows[lastRowIndex].Selected = true;
                gridViewSelectedTable.FirstDisplayedScrollingRowIndex = lastRowIndex;

                var colIndex = 0;
                // Picks the first visible column, or column 0 if every column is hidden.
                for (var i = 0; i < gridViewSelectedTable.Columns.Count; i++)
                {
                    if (gridViewSelectedTable.Columns[i].Visible)
                    {
                        colIndex = i;
                        break;
                    }
                }

                gridViewSelectedTable.MultiSelect = true;
                gridViewSelectedTable.CurrentCell = gridViewSelectedTable.Rows[lastRowIndex].Cells[colIndex];
                // Opens the editor without selecting its text; any failure above is swallowed, and
                // the finally turns selection writes back on.
                gridViewSelectedTable.BeginEdit(false);
            }
            catch (Exception)
            {
                // ignored
            }
            finally { IsSelectionChangedEnabled = true; }
        }

        /// <summary>
        /// Rebuilds the value box for the chosen column's type. A bool column gets three fixed
        /// items in drop-down-list mode, a looked-up column gets an "all" item plus the parent
        /// display names, and any other column takes free text.
        /// </summary>
        private void cmbFilterColumn_SelectedIndexChanged(object sender, EventArgs e)
        {
            cmbFilterValue.Items.Clear();
            // Reset to free text, since an earlier bool column leaves the box in DropDownList
            // mode.
            cmbFilterValue.DropDownStyle = ComboBoxStyle.DropDown;
            if (cmbFilterColumn.SelectedIndex > 0)
            {
                var colInfo = (GcNetworkDbManager.ColumnInfo)cmbFilterColumn.SelectedItem;
                if (colInfo.ValueType == typeof(bool))
                {
                    cmbFilterValue.Items.Add("Всё");
                    cmbFilterValue.Items.Add("Да");
                    cmbFilterValue.Items.Add("Нет");
                    cmbFilterValue.DropDownStyle = ComboBoxStyle.DropDownList;
                    // Picking item 0 here already runs FilterItems through SelectedIndexChanged,
                    // before the call at the end of this method.
                    cmbFilterValue.SelectedIndex = 0;
                }
                else if (colInfo.UseValueList)
                {
                    var lookUp = _lookUps.First(x => x.FieldName == colInfo.Name);
                    cmbFilterValue.Items.Add("Всё");

                    foreach (DataRow item in lookUp.ParentTable.Rows)
                    {
                        cmbFilterValue.Items.Add(item[lookUp.ParentDisplayField]);
                    }
                    cmbFilterValue.SelectedIndex = 0;
                }
            }

            FilterItems();
        }

        private void cmbFilterValue_TextChanged(object sender, EventArgs e)
        {
            FilterItems();
        }

        /// <summary>
        /// The filter is off when the value text is empty, when the value list's first ("all") item
        /// is chosen, or when the filter column is item 0.
        /// </summary>
        private bool ShowFullList => cmbFilterValue.Text == "" || (cmbFilterValue.Items.Count > 0 && cmbFilterValue.SelectedIndex == 0) || cmbFilterColumn.SelectedIndex < 1;

        private void FilterItems()
        {
            // Skips the write when there is neither a filter to set nor one to clear, so typing
            // into an empty setup costs nothing.
            if (ShowFullList && currentTable.DefaultView.RowFilter == "")
                return;
            stopEvents();
            try
            {                
                // Edits are written before RowFilter changes, as the new filter may hide the row
                // being edited.
                WriteEdits();
                if (ShowFullList)
                {
                    currentTable.DefaultView.RowFilter = "";
                    return;
                }
                var colInfo = (GcNetworkDbManager.ColumnInfo)cmbFilterColumn.SelectedItem;
                // Quotes are doubled for string literals in DataColumn expressions, so it's
                // becomes it''s.
                var filterText = cmbFilterValue.Text.Replace("'", "''");
                if (colInfo.ValueType == typeof(string))
                {
                    // Substring match: the text pipe on column Name gives Name like '%pipe%'.
                    currentTable.DefaultView.RowFilter =
                        $"{colInfo.Name} like '%{filterText}%'";
                }
                else if (colInfo.ValueType == typeof(double))
                {
                    try
                    {
                        var val = Convert.ToDouble(cmbFilterValue.Text);
                        // The expression takes a decimal point whatever the culture.
                        currentTable.DefaultView.RowFilter = FormattableString.Invariant($"{colInfo.Name} = {val}");
                    }
                    catch
                    {
                        try
                        {
                            // Text that is not a number is used as the rest of the expression: >
                            // 10 gives Name > 10. An expression that fails is dropped by the
                            // catch.
                            currentTable.DefaultView.RowFilter = $"{colInfo.Name} {cmbFilterValue.Text}";
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
                else if (colInfo.ValueType == typeof(bool))
                {
                    // Bool columns compare to true or false: item 1 is "Да", anything else "Нет".
                    // Item 0 ("Всё") is handled by ShowFullList.
                    currentTable.DefaultView.RowFilter = $"{colInfo.Name} = {(cmbFilterValue.SelectedIndex == 1 ? "true" : "false")}";
                }
                else if (colInfo.ValueType == typeof(int) || colInfo.ValueType == typeof(long))
                {
                    if (colInfo.UseValueList == false)
                    {
                        try
                        {
                            // Plain integers work as for doubles: 5 gives = 5, and text such as <
                            // 5 is used as the expression.
                            var val = Convert.ToInt32(cmbFilterValue.Text);
                            currentTable.DefaultView.RowFilter = $"{colInfo.Name} = {val}";
                        }
                        catch
                        {
                            try
                            {
                                currentTable.DefaultView.RowFilter = $"{colInfo.Name} {cmbFilterValue.Text}";
                            }
                            catch
                            {
                                // ignored
                            }
                        }
                    }
                    else 
                    {
                        var lookUp = _lookUps.First(x => x.FieldName == colInfo.Name);

                        DataRow[] rows;
                        // Index -1 means typed text, matched as a substring of the display names;
                        // a chosen item is matched exactly.
                        if (cmbFilterValue.SelectedIndex == -1)
                            rows = lookUp.ParentTable.Select(
                                $"{lookUp.ParentDisplayField} like '%{filterText}%'");
                        else
                            rows = lookUp.ParentTable.Select(
                                $"{lookUp.ParentDisplayField} = '{filterText}'");

                        var rowfilter = "";
                        for (var i = 0; i < rows.Length; i++)
                        {
                            // Keys are joined with commas: parent keys 2 and 5 give Name in (2,
                            // 5). With no matching parent row the list is empty, and the failing
                            // expression is dropped by the catch below.
                            rowfilter = $"{rowfilter}{(rowfilter.Length > 0 ? ", " : "")}{rows[i][lookUp.ParentValueField]}";
                        }
                        try
                        {
                            currentTable.DefaultView.RowFilter = $"{colInfo.Name} in ({rowfilter})";
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
            finally { startEvents(); }
        }

        private void ToolStripMenuItemAdd_Click(object sender, EventArgs e)
        {
            AddRow();
        }

        /// <summary>
        /// Turns the current cell into a filter on its column. For a looked-up column the key is
        /// shown as its display name when exactly one parent row has that key.
        /// </summary>
        private void ToolStripMenuItemFilter_Click(object sender, EventArgs e)
        {
            if (gridViewSelectedTable.CurrentCell == null)
                return;
            var colVal = gridViewSelectedTable.CurrentCell.Value.ToString();
            var valIndex = -1;
            var colName = gridViewSelectedTable.Columns[gridViewSelectedTable.CurrentCell.ColumnIndex].Name;

            if (_lookUps.Any(x => x.FieldName == colName))
            {
                try
                {
                    var lookUp = _lookUps.First(x => x.FieldName == colName);
                    var rows = lookUp.ParentTable.Select($"{lookUp.ParentValueField} = {gridViewSelectedTable.CurrentCell.Value}");
                    if (rows.Length == 1)
                        colVal = rows[0][lookUp.ParentDisplayField].ToString();
                }
                catch { }
            }

            // Selecting the column rebuilds the value list, and setting Text then runs FilterItems
            // through TextChanged. A column absent from the filter list, such as a hidden one,
            // leaves the filter unchanged.
            for (var i = 0; i < cmbFilterColumn.Items.Count; i++)
            {
                var item = (GcNetworkDbManager.ColumnInfo)cmbFilterColumn.Items[i];
                if (item.Name != colName) continue;
                cmbFilterColumn.SelectedIndex = i;
                if (valIndex == -1)
                    cmbFilterValue.Text = colVal;
                else
                    cmbFilterValue.SelectedIndex = valIndex;
                break;
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            AddRow();
        }
        private void AddRow()
        {
            // Under Mono a cell's edit is still open when the button is pressed, and reloading the
            // table below under it leaves the grid empty; it is ended and written first, as OK does.
            WriteEdits();
            // Set before the row is added, so whichever call of gridViewSelectedTable_RowsAdded
            // comes first does the reload and selection.
            IsRowAddedEnabled = true;
            var row = currentTable.NewRow();

            // The filter value is copied into the new row so that the row still passes the filter:
            // with a string filter abc, the row gets abc and matches like '%abc%'. A bool row gets
            // true only when item 1 is chosen.
            if (!ShowFullList)
            {
                try
                {
                    var colInfo = (GcNetworkDbManager.ColumnInfo)cmbFilterColumn.SelectedItem;

                    if (colInfo.ValueType == typeof(string))
                    {
                        row[colInfo.Name] = cmbFilterValue.Text;
                    }
                    else if (colInfo.ValueType == typeof(double))
                    {
                        var val = Convert.ToDouble(cmbFilterValue.Text);
                        row[colInfo.Name] = val;
                    }
                    else if (colInfo.ValueType == typeof(bool))
                    {
                        row[colInfo.Name] = cmbFilterValue.SelectedIndex == 1;
                    }
                    else if (colInfo.ValueType == typeof(int) || colInfo.ValueType == typeof(long))
                    {
                        if (colInfo.UseValueList == false)
                        {
                            var val = Convert.ToInt32(cmbFilterValue.Text);
                            row[colInfo.Name] = val;
                        }
                        else
                        {
                            var lookUp = _lookUps.First(x => x.FieldName == colInfo.Name);
                            // Typed text leaves SelectedIndex at -1 (item 0 would have made
                            // ShowFullList true), so only a chosen name is mapped to its key
                            // through an exact match.
                            if (cmbFilterValue.SelectedIndex > 0)
                            {
                                var rows = lookUp.ParentTable.Select(
                                    $"{lookUp.ParentDisplayField} = '{cmbFilterValue.Text.Replace("'", "''")}'");
                                var val = Convert.ToInt32(rows[0][lookUp.ParentValueField]);
                                row[colInfo.Name] = val;
                            }
                            else
                            {
                                GcUtilities.ShowError("Не удалось добавить значение фильтра к новой строке, из-за чего добавленная строка может быть скрыта по условиям фильтра.");
                            }
                        }
                    }
                }
                catch
                {
                    // A value that fails to convert, such as > 10 on a number column, lands here;
                    // the row is still added without it.
                    GcUtilities.ShowError("Не удалось добавить значение фильтра к новой строке, из-за чего добавленная строка может быть скрыта по условиям фильтра.");
                }
            }

            if (currentTable.TableName == "MATERIALS")
            {
                row["thickness"] = 0; // BACK COMPATIBLE, не описано в таблице
            }

            currentTable.Rows.Add(row);
            // Mono's grid raises no RowsAdded for a row added to its table, so the handler is run
            // here; where the grid raised it, IsRowAddedEnabled is already off and this does nothing.
            gridViewSelectedTable_RowsAdded(gridViewSelectedTable, new DataGridViewRowsAddedEventArgs(gridViewSelectedTable.Rows.Count - 1, 1));
        }

        private void btnDel_Click(object sender, EventArgs e)
        {
            // Each row with at least one selected cell is collected once before any delete, since
            // deleting changes the selection and row indexes, and Delete on an already deleted row
            // throws.
            var rows = new List<DataGridViewRow>();
            for (var i = 0; i < gridViewSelectedTable.SelectedCells.Count; i++)
            {
                var row = gridViewSelectedTable.Rows[gridViewSelectedTable.SelectedCells[i].RowIndex];
                if (rows.Contains(row)) continue;
                rows.Add(row);
            }

            for (var i = 0; i < rows.Count; i++)
            {
                // Under Mono, Rows.Remove on a data-bound row leaves its DataRow; deleting the DataRow
                // removes the row from the grid and lets UpdateData write the deletion.
                ((DataRowView)rows[i].DataBoundItem).Row.Delete();
            }
        }

        /// <summary>
        /// Mono's combo box cell starts its editor on the list's current item rather than the
        /// cell's, and parses the chosen name as the key, which fails and keeps the cell in edit;
        /// the editor starts on the cell's key and the chosen item's key is stored. With nothing
        /// chosen the cell keeps DBNull, as the grid cannot store the list's null SelectedValue.
        /// </summary>
        private class LookUpCell : DataGridViewComboBoxCell
        {
            public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
            {
                // The base sets up the editor first; its choice is then replaced by the key stored
                // in the cell, read by GetValue.
                base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
                ((ComboBox)DataGridView.EditingControl).SelectedValue = GetValue(rowIndex);
            }

            /// <summary>
            /// The editor's SelectedValue is the key under ValueMember, so the formatted name
            /// passed in is not used.
            /// </summary>
            public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter formattedValueTypeConverter, System.ComponentModel.TypeConverter valueTypeConverter)
                => ((ComboBox)DataGridView.EditingControl).SelectedValue ?? DBNull.Value;
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            // Export, import and copy each pass one command name to GcUtilities.ExecuteCommand;
            // these handlers write no pending grid edits before it runs.
            GcUtilities.ExecuteCommand("_GcNtExportBase");
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            GcUtilities.ExecuteCommand("_GcNtImportBase");
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            GcUtilities.ExecuteCommand("_GcNtCopyBase");
        }
    }
}
