using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zentevik.Pronto.Controls;

namespace Zentevik.Pronto.Editor.Framework
{
    /// <summary>
    /// This class manages and wraps all the control used in the My Database view
    /// </summary>
    public partial class MyDatabaseView : CustomTabPage
    {
        #region Event Handlers

        /// <summary>
        /// Occurs at the end of cell editing
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Associated event args</param>
        private void myDbDataGrid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // A positive SetOfCodesID marks a row already stored in the database. Clearing its
            // model name is not accepted: the value saved in prevModelName is put back and then
            // reset, so every stored component keeps a non-empty model name.
            if (Convert.ToInt32(myDbDataGrid.Rows[e.RowIndex].Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value.ToString()) > 0)
            {
                if (string.IsNullOrEmpty((myDbDataGrid.Rows[e.RowIndex].Cells[MyDbColumnHeaders.ModelName.ToString()].Value.ToString())))
                {
                    myDbDataGrid.Rows[e.RowIndex].Cells[MyDbColumnHeaders.ModelName.ToString()].Value = prevModelName;
                    prevModelName = "";

                }
            }
            //if cell index is greater than 0, new row will be added. Therefore procced
            if (Convert.ToInt32(myDbDataGrid.Rows[e.RowIndex].Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value.ToString()) < 0)
            {
                if (e.ColumnIndex == myDbDataGrid.Rows[e.RowIndex].Cells[MyDbColumnHeaders.ModelName.ToString()].ColumnIndex ||
                   e.ColumnIndex == myDbDataGrid.Rows[e.RowIndex].Cells[MyDbColumnHeaders.BrandName.ToString()].ColumnIndex ||
                   e.ColumnIndex == myDbDataGrid.Rows[e.RowIndex].Cells[MyDbColumnHeaders.TypeName.ToString()].ColumnIndex)
                {
                    // The cell is marked dirty before the add runs, so the pending value counts as
                    // a change and is not cancelled if the editing control loses focus.
                    myDbDataGrid.NotifyCurrentCellDirty(true); //added this to avoid the scenario where editing control loses the focus and cancel happens
                    HandleAddOrUpdateComponent();
                }
            }
        }

        /// <summary>
        /// The grid reuses one editing control per cell type, so handlers attached here would pile
        /// up on every edit. Each is removed before it is added again, so it is attached only once.
        /// </summary>
        private void dgvMyDbGrid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // The row is held in an edit, so the sorted view does not move it to another grid row
            // while Mono's grid commits the cell (and commits it again to the row found there).
            ((System.Data.DataRowView)myDbDataGrid.CurrentRow.DataBoundItem).BeginEdit();
            // Control type cells keep the fixed drop-down list. Only Return and Escape are hooked
            // for them, so the user cannot type new values.
            if (myDbDataGrid.CurrentCell.OwningColumn.HeaderCell.Value.ToString() == StringEnum.GetStringValue(MyDbColumnHeaders.ControlType))
            {

                Type type = e.Control.GetType();

                if (type.Name == "DataGridViewComboBoxEditingControl")
                {
                    editableCombo = (DataGridViewComboBoxEditingControl)e.Control;

                    if (editableCombo != null)
                    {
                        editableCombo.KeyDown -= new KeyEventHandler(editableCombo_KeyDown);
                        editableCombo.KeyDown += new KeyEventHandler(editableCombo_KeyDown);
                        editableCombo.PreviewKeyDown -= new PreviewKeyDownEventHandler(editableCombo_PreviewKeyDown);
                        editableCombo.PreviewKeyDown += new PreviewKeyDownEventHandler(editableCombo_PreviewKeyDown);
                    }
                }

            }
            else
            {
                Type type = e.Control.GetType();

                if (type.Name == "DataGridViewComboBoxEditingControl")
                {
                    editableCombo = (DataGridViewComboBoxEditingControl)e.Control;

                    if (editableCombo != null)
                    {
                        // The other combo columns are switched to DropDown so the user can type a
                        // brand or type that is not yet in the list. Validating is attached only
                        // on this switch, and the reused control stays DropDown afterwards, so it
                        // is attached once.
                        if (editableCombo.DropDownStyle != ComboBoxStyle.DropDown)
                        {
                            editableCombo.DropDownStyle = ComboBoxStyle.DropDown;
                            // This re-prepares the control after the style change, selecting all
                            // its text, so typing replaces the current value.
                            editableCombo.PrepareEditingControlForEdit(true);
                            editableCombo.KeyDown -= new KeyEventHandler(editableCombo_KeyDown);
                            editableCombo.KeyDown += new KeyEventHandler(editableCombo_KeyDown);
                            editableCombo.Validating += new System.ComponentModel.CancelEventHandler(editableCombo_Validating);
                        }
                    }
                }
                else if (type.Name == "DataGridViewTextBoxEditingControl")
                {
                    DataGridViewTextBoxEditingControl editableTextBox = (DataGridViewTextBoxEditingControl)e.Control;

                    if (editableTextBox != null)
                    {
                        editableTextBox.KeyDown -= new KeyEventHandler(editableTextBox_KeyDown);
                        editableTextBox.KeyDown += new KeyEventHandler(editableTextBox_KeyDown);
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when a data grid column header is clicked.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Associated event args</param>
        private void dgvMyDbGrid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            //Ignore click, if not left mouse button
            if (e.Button == MouseButtons.Right || e.Button == MouseButtons.Middle)
            {
                return;
            }
            //Sort When column header clicked
            SortData(e.ColumnIndex, sortOrder);
            // After a sort the old current cell may point at a different component, so the
            // selection moves to the Brand cell of the first row. This assumes the grid has at
            // least one row whenever a current cell exists.
            if (myDbDataGrid.CurrentCell != null)
            {
                myDbDataGrid.CurrentCell = myDbDataGrid[MyDbColumnHeaders.BrandName.ToString(), 0];
            }
        }

        /// <summary>
        /// Occurs when a key is pressed while focus is on this control.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Key event args</param>
        private void dgvMyDbGrid_KeyDown(object sender, KeyEventArgs e)
        {

            // Keys are ignored when there is no current cell, for example on an empty grid.
            if (myDbDataGrid.CurrentCell == null)
                return;


            switch (e.KeyCode)
            {
                // Return and F2 are marked handled so the grid does not also move down or start
                // its own edit.
                case Keys.Return:
                    InitiateEditModeForMyDbView();
                    e.Handled = true;
                    break;
                case Keys.F2:
                    InitiateEditModeForMyDbView();
                    e.Handled = true;
                    break;
                case Keys.Delete:
                    {
                        DeleteComponent();
                    }
                    break;
                case Keys.Escape:
                    break;

            }



        }

        /// <summary>
        /// Occurs when the control is double-clicked.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Associated event args</param>
        private void dgvMyDbGrid_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            //Ignore click, if not left mouse button
            if (e.Button == MouseButtons.Right || e.Button == MouseButtons.Middle)
            {
                return;
            }

            // Double-clicks on the column header area are ignored, so header clicks only sort and
            // never start an edit.
            if (e.Location.Y > myDbDataGrid.ColumnHeadersHeight)
                if (myDbDataGrid.CurrentCell != null)
                {
                    InitiateEditModeForMyDbView();
                }

        }

        /// <summary>
        /// Occurs when an exception is thrown by the DataGridView
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Associated event args</param>
        private void dgvMyDbGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Cancelling stops the grid from showing its default error dialog. Values that fail to
            // format or parse are dropped quietly.
            e.Cancel = true;
        }

        /// <summary>
        /// Occurs when the selection changes
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Associated event args</param>
        private void dgvMyDbGrid_SelectionChanged(object sender, EventArgs e)
        {
            if (myDBGridLoading == true)
                return;

            // newRowPosition is -1 unless a rebind has just located the previous current row.
            if (newRowPosition > -1)
            {
                myDbDataGrid.CurrentCell = myDbDataGrid[myDbDataGrid.Columns[MyDbColumnHeaders.BrandName.ToString()].Index, newRowPosition];
                currentRow = null;
                newRowPosition = -1;
            }

            EnableViewButtons();
        }

        /// <summary>
        /// Occurs when the editable drop-down is losing focus
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Associated event args</param>
        private void editableCombo_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Text typed into a DropDown-style combo is not in the column's item list. If it were
            // not added, the grid would reject the value and raise DataError.
            DataGridViewComboBoxEditingControl dgvcbEditControl = sender as DataGridViewComboBoxEditingControl;

            DataGridView dataGridView = dgvcbEditControl.EditingControlDataGridView;
            object val = dgvcbEditControl.Text;

            // Blank or whitespace text is left alone, so no empty entry is ever added to the list.
            if (dgvcbEditControl.Items.IndexOf(val) == -1 && dgvcbEditControl.Text.Trim() != "")
            {
                DataGridViewComboBoxColumn col =
                    dataGridView.Columns[dataGridView.CurrentCell.ColumnIndex] as DataGridViewComboBoxColumn;
                // The value is added to both the editing control and the column, so the list shown
                // and the list the cell value is checked against stay the same. The cell is then
                // set to it directly.
                dgvcbEditControl.Items.Add(val);
                col.Items.Add(val);
                dataGridView.CurrentCell.Value = val;
            }
        }

        /// <summary>
        /// Occurs when preview key down event in editale drop-down menu
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Associated event args</param>
        private void editableCombo_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    // Marking Return as an input key lets it reach editableCombo_KeyDown, where it
                    // commits the edit. Without this the grid would treat Return itself.
                    e.IsInputKey = true;
                    break;
                case Keys.Escape:
                    myDbDataGrid.EndEdit();
                    break;
            }
        }

        /// <summary>
        /// Occurs when key down event is triggered in editale drop-down menu
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Associated event args</param>
        private void editableCombo_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.F4)
            {
                if (!editableCombo.DroppedDown)
                {
                    editableCombo.DroppedDown = false;
                }
            }

            // Return commits the edit, marks the cell dirty and then runs the add or update, in
            // that order, so the committed value is the one saved. Handling it stops the grid from
            // also moving to the next row.
            if (e.KeyCode == Keys.Return)
            {
                myDbDataGrid.EndEdit();
                myDbDataGrid.NotifyCurrentCellDirty(true); //added this to avoid the scenario where editing control loses the focus and cancel happens

                HandleAddOrUpdateComponent();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Occurs when key down event is triggered in editale text box
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Associated event args</param>
        private void editableTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Return in a text cell commits the edit and saves the row in the same way as in a
            // combo cell. Handling it keeps the current row from changing.
            if (e.KeyCode == Keys.Return)
            {
                myDbDataGrid.EndEdit();
                myDbDataGrid.NotifyCurrentCellDirty(true);
                //added this to avoid the scenario where editing control loses the focus and cancel happens

                HandleAddOrUpdateComponent();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Occurs when the row binding for the data grid is complete.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Associated event args</param>
        private void myDbDataGrid_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            //Manage row position changes.
            if (e.ListChangedType == ListChangedType.Reset || e.ListChangedType == ListChangedType.ItemMoved)
            {
                //Reset the row position.
                newRowPosition = -1;
                if (bindingManager != null && currentRow != null && textChange != true)
                {
                    textChange = false;
                    String[] colValues = null;
                    // DataView.Find needs the key values in the same order as the view's Sort
                    // columns. Each case matches the column order SortData sets for the same
                    // dgvColumnClicked value. For example, case 2 goes with the sort "DummyColumn,
                    // TypeName, BrandName, ModelName, ControlType". Any other value leaves
                    // colValues null.
                    switch (dgvColumnClicked)
                    {
                        case 1:
                            colValues = new String[] { currentRow[MyDbColumnHeaders.DummyColumn.ToString()].ToString(), currentRow[MyDbColumnHeaders.BrandName.ToString()].ToString(), currentRow[MyDbColumnHeaders.TypeName.ToString()].ToString(), currentRow[MyDbColumnHeaders.ModelName.ToString()].ToString(), currentRow[MyDbColumnHeaders.ControlType.ToString()].ToString() };
                            break;
                        case 2:
                            colValues = new String[] { currentRow[MyDbColumnHeaders.DummyColumn.ToString()].ToString(), currentRow[MyDbColumnHeaders.TypeName.ToString()].ToString(), currentRow[MyDbColumnHeaders.BrandName.ToString()].ToString(), currentRow[MyDbColumnHeaders.ModelName.ToString()].ToString(), currentRow[MyDbColumnHeaders.ControlType.ToString()].ToString() };
                            break;
                        case 3:
                            colValues = new String[] { currentRow[MyDbColumnHeaders.DummyColumn.ToString()].ToString(), currentRow[MyDbColumnHeaders.ModelName.ToString()].ToString(), currentRow[MyDbColumnHeaders.TypeName.ToString()].ToString(), currentRow[MyDbColumnHeaders.BrandName.ToString()].ToString(), currentRow[MyDbColumnHeaders.ControlType.ToString()].ToString() };
                            break;
                        case 4:
                            colValues = new String[] { currentRow[MyDbColumnHeaders.DummyColumn.ToString()].ToString(), currentRow[MyDbColumnHeaders.ControlType.ToString()].ToString(), currentRow[MyDbColumnHeaders.ModelName.ToString()].ToString(), currentRow[MyDbColumnHeaders.TypeName.ToString()].ToString(), currentRow[MyDbColumnHeaders.BrandName.ToString()].ToString() };
                            break;
                        default:
                            break;
                    }
                    // Find returns -1 when no row matches, for example after the search filter has
                    // hidden the row. In that case nothing is selected.
                    int currentRowPosition = componentsTable.DefaultView.Find(colValues);

                    //Update index of the current selected item, if yes set it back.
                    newRowPosition = currentRowPosition;
                    if (newRowPosition >= 0)  //If matched 
                    {
                        myDbDataGrid.FirstDisplayedScrollingRowIndex = newRowPosition;
                        //Select the recently added row
                        myDbDataGrid.Rows[newRowPosition].Selected = true;

                    }
                }
                else if (textChange == true)
                {
                    // After a search-text change, the list goes back to brand order, ascending,
                    // instead of restoring the previous row.
                    SortData(myDbDataGrid.Columns[MyDbColumnHeaders.BrandName.ToString()].Index, SortOrder.None);
                    textChange = false;
                }
            }
        }

        #endregion

        #region Panel Events

        /// <summary>
        /// Occurs when the text of search box is changed
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Associated event args</param>
        private void txtMyDbSearch_TextChanged(object sender, EventArgs e)
        {
            // Changes made while the grid is loading are not treated as a user search.
            if (myDBGridLoading == true)
                return;
            textChange = true;
            FilterViewUsingSearch(false);
        }

        /// <summary>
        /// Occurs when the trash component list button is clicked
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Associated event args</param>
        private void btnTrashComponentList_Click(object sender, EventArgs e)
        {
            // Both buttons call SwitchToMyDb with false. The wait cursor is shown only while that
            // call runs.
            this.Cursor = Cursors.WaitCursor;

            this.SwitchToMyDb(false);

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Displays the Database View
        /// </summary>
        private void btnViewAllComponents_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            this.SwitchToMyDb(false);

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Adds the component to project.
        /// </summary>
        private void btnMyDbAddToProject_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            AddComponentToProject();

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Displays the selected components properties
        /// </summary>
        private void btnMyDBDeviceProp_Click(object sender, EventArgs e)
        {
            if (myDbDataGrid.SelectedRows.Count == 0)
                return;

            // The last grid row is the empty new-row line, which has no stored component, so it
            // never opens properties.
            if (myDbDataGrid.SelectedRows[0].Index == myDbDataGrid.Rows.Count - 1)
            {
                return;
            }

            currentPropertiesRow = myDbDataGrid.SelectedRows[0].Index;

            VisiblePane(DatabasePaneType.ComponentProperties);
            // The component is added to the recent list before its properties are loaded. If
            // loading fails, the view returns to My Database, but the recent-list entry remains.
            databaseAccess.AddComponentToRecentList(myDbDataGrid.SelectedRows[0].Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value.ToString());
            if (!LoadDeviceProperties(myDbDataGrid.SelectedRows[0].Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value.ToString()))
            {
                VisiblePane(DatabasePaneType.MyDatabase);
            }
        }

        /// <summary>
        /// Displays the selected device functions
        /// </summary>
        private void btnMyDBDeviceFunc_Click(object sender, EventArgs e)
        {
            if (myDbDataGrid.SelectedRows.Count == 0)
                return;

            // This skips the empty new-row line, as the properties button does.
            if (myDbDataGrid.SelectedRows[0].Index == myDbDataGrid.Rows.Count - 1)
            {
                return;
            }
            currentPropertiesRow = myDbDataGrid.SelectedRows[0].Index;
            // The pane switches first. It switches back to My Database if the functions cannot be
            // loaded.
            VisiblePane(DatabasePaneType.ComponentFunctions);
            databaseAccess.AddComponentToRecentList(myDbDataGrid.SelectedRows[0].Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value.ToString());
            if (!LoadComponentFunctions(myDbDataGrid.SelectedRows[0].Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value.ToString()))
            {
                VisiblePane(DatabasePaneType.MyDatabase);
            }
        }

        /// <summary>
        /// Occurs when the search tips button is clicked
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Associated event args</param>
        private void btnMyDbSearchTips_Click(object sender, EventArgs e)
        {
            databasePane.ShowDatabaseSearchTips();
        }

        #endregion

        #region private Methods

        /// <summary>
        /// Initialize all the controls from control window
        /// </summary>
        private void InitControls()
        {

            // Controls are found by their designer names. A renamed control makes the lookup
            // return null, and the next line fails.
            visiblePane = DatabasePaneType.MyDatabase;


            //Component List Controls
            myDbComponentListGroup = (this.Controls["myDbComponentListGroup"] as TextPane);

            myDbDataGrid = (myDbComponentListGroup.Controls["dgvMyDbGrid"] as CustomDataGridView);
            myDbDataGrid.MouseLeave += new EventHandler(myDbDataGrid_MouseLeave);
            myDbDataGrid.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(myDbDataGrid_DataBindingComplete);
            myDbDataGrid.CellEndEdit += new DataGridViewCellEventHandler(myDbDataGrid_CellEndEdit);
            myDbDataGrid.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(dgvMyDbGrid_EditingControlShowing);
            myDbDataGrid.SelectionChanged += new EventHandler(dgvMyDbGrid_SelectionChanged);
            myDbDataGrid.CellEnter += new DataGridViewCellEventHandler(dgvMyDbGrid_CellEnter);
            myDbDataGrid.CellLeave += new DataGridViewCellEventHandler(dgvMyDbGrid_CellLeave);
            myDbDataGrid.KeyDown += new KeyEventHandler(dgvMyDbGrid_KeyDown);
            myDbDataGrid.DataError += new DataGridViewDataErrorEventHandler(dgvMyDbGrid_DataError);
            myDbDataGrid.MouseDoubleClick += new MouseEventHandler(dgvMyDbGrid_MouseDoubleClick);
            myDbDataGrid.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(dgvMyDbGrid_ColumnHeaderMouseClick);
            myDbDataGrid.CellFormatting += new DataGridViewCellFormattingEventHandler(myDbDataGrid_CellFormatting);

            btnMyDBDeviceProp = (myDbComponentListGroup.Controls["btnMyDBDeviceProp"] as Button);
            btnMyDBDeviceProp.Click += new EventHandler(btnMyDBDeviceProp_Click);

            btnMyDBDeviceFunc = (myDbComponentListGroup.Controls["btnMyDBDeviceFunc"] as Button);
            btnMyDBDeviceFunc.Click += new EventHandler(btnMyDBDeviceFunc_Click);


            btnMyDbAddToProject = (myDbComponentListGroup.Controls["btnMyDbAddToProject"] as Button);
            btnMyDbAddToProject.Click += new EventHandler(btnMyDbAddToProject_Click);

            btnViewAllComponents = (myDbComponentListGroup.Controls["btnViewAllComponents"] as Button);
            btnViewAllComponents.Click += new EventHandler(btnViewAllComponents_Click);

            textPaneMyDBSearch = (myDbComponentListGroup.Controls["textPaneMyDBSearch"] as TextPane);

            txtMyDbSearch = ((textPaneMyDBSearch as TextPane).Controls["txtMyDbSearch"] as TextBox);
            txtMyDbSearch.TextChanged += new EventHandler(txtMyDbSearch_TextChanged);
            btnMyDbSearchTips = ((textPaneMyDBSearch as TextPane).Controls["btnMyDbSearchTips"] as Button);
            btnMyDbSearchTips.Click += new EventHandler(btnMyDbSearchTips_Click);

            myDbTrashListGroup = (this.Controls["myDbTrashListGroup"] as TextPane);

            trashDataGrid = (myDbTrashListGroup.Controls["dgvTrash"] as DataGridView);

            btnTrashComponentList = (myDbTrashListGroup.Controls["btnTrashComponentList"] as Button);
            btnTrashComponentList.Click += new EventHandler(btnTrashComponentList_Click);

            lblMyDbComponentList = (myDbComponentListGroup.Controls["lblMyDbComponentList"] as System.Windows.Forms.Label);

            // The columns are created after the handlers are attached, so the grids start with
            // exactly the columns listed in the two Set...GridProperties methods.
            InitComponentPropertiesControls();
            InitFunctionControls();
            SetMyDbGridProperties();
            SetTrashGridProperties();

        }

        /// <summary>
        /// Occurs when the mouse leaves the grid.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Associated event args</param>
        private void myDbDataGrid_MouseLeave(object sender, EventArgs e)
        {
            // Moving the mouse out of the grid commits an open edit and saves it, so the change is
            // not lost when the user clicks a button outside the grid. Mono also raises MouseLeave
            // when a cell's edit box opens under the pointer, so the pointer must be off the grid.
            if (myDbDataGrid.IsCurrentCellInEditMode && !myDbDataGrid.ClientRectangle.Contains(myDbDataGrid.PointToClient(Control.MousePosition)))
            {
                myDbDataGrid.EndEdit();
                HandleAddOrUpdateComponent();
            }
        }

        /// <summary>
        /// Set My DataBase view
        /// </summary>
        private void SetMyDbGridProperties()
        {
            myDbDataGrid.AutoResizeRows();

            // The ID columns are hidden, but they must still exist because rows are read by column
            // name, for example SetOfCodesID, in the edit and button handlers.
            CreateAndAddColumn(MyDbColumnHeaders.SetOfCodesID, myDbDataGrid, 0, false);

            // The brand, type and control type columns are combos so the user picks existing
            // values. The second argument names the list field used as both value and display
            // member.
            CreateAndAddComboColumn(MyDbColumnHeaders.BrandName, "Brands", myDbDataGrid, 300, true);

            CreateAndAddComboColumn(MyDbColumnHeaders.TypeName, "TypeName", myDbDataGrid, 300, true);

            CreateAndAddColumn(MyDbColumnHeaders.ModelName, myDbDataGrid, 500, true);

            CreateAndAddComboColumn(MyDbColumnHeaders.ControlType, "ControlType", myDbDataGrid, 230, true);

            CreateAndAddImageColumn(MyDbColumnHeaders.InProject, myDbDataGrid, 200, true);

            CreateAndAddColumn(MyDbColumnHeaders.BrandID, myDbDataGrid, 0, false);

            CreateAndAddColumn(MyDbColumnHeaders.TypeID, myDbDataGrid, 0, false);

            CreateAndAddColumn(MyDbColumnHeaders.IsDelete, myDbDataGrid, 0, false);
        }

        /// <summary>
        /// Set Trash view
        /// </summary>
        private void SetTrashGridProperties()
        {
            trashDataGrid.AutoResizeRows();
            // The trash grid shows the same fields as plain text columns, so its entries cannot be
            // picked from lists.
            CreateAndAddColumn(MyDbColumnHeaders.SetOfCodesID, trashDataGrid, 0, false);

            CreateAndAddColumn(MyDbColumnHeaders.BrandName, trashDataGrid, 300, true);

            CreateAndAddColumn(MyDbColumnHeaders.TypeName, trashDataGrid, 300, true);

            CreateAndAddColumn(MyDbColumnHeaders.ModelName, trashDataGrid, 500, true);

            CreateAndAddColumn(MyDbColumnHeaders.ControlType, trashDataGrid, 200, true);

            CreateAndAddColumn(MyDbColumnHeaders.BrandID, trashDataGrid, 0, false);

            CreateAndAddColumn(MyDbColumnHeaders.TypeID, trashDataGrid, 0, false);

            CreateAndAddColumn(MyDbColumnHeaders.IsDelete, trashDataGrid, 0, false);

        }

        /// <summary>
        /// Sets the sort glyph on the column header.
        /// </summary>
        /// <param name="columnIndex">Index of the column.</param>
        private void SetSortGlyphOnColumnHeader(int columnIndex)
        {
            DataGridViewColumn currentColumn = this.myDbDataGrid.Columns[columnIndex];
            DataGridViewColumn prevColumn = this.sortedColumn;
            ListSortDirection direction = ListSortDirection.Descending;

            //Figure out the new sort order.
            if (this.sortOrder == SortOrder.Ascending)
            {
                direction = ListSortDirection.Ascending;
                this.sortOrder = SortOrder.Descending;
            }
            else
            {
                direction = ListSortDirection.Descending;
                this.sortOrder = SortOrder.Ascending;
            }

            //Remove the sort glyph from the previously sorted column.
            prevColumn.HeaderCell.SortGlyphDirection = SortOrder.None;

            //Set the sort glyph to the column header cell.
            currentColumn.HeaderCell.SortGlyphDirection = (direction == ListSortDirection.Ascending) ? SortOrder.Ascending : SortOrder.Descending;

            //Save this column as the new sortedColumn.
            this.sortedColumn = currentColumn;
        }

        /// <summary>
        /// Sorts the data.
        /// </summary>
        /// <param name="columnIndex">Index of the column.</param>
        /// <param name="order">The order.</param>
        private void SortData(int columnIndex, SortOrder order)
        {
            if (componentsTable == null)
            {
                return;
            }

            // SortOrder.None is the request for a fresh sort, and it always begins Ascending. Any
            // other value keeps the order stored in sortOrder.
            switch (order)
            {
                case SortOrder.None:
                    {
                        sortOrder = SortOrder.Ascending;
                        break;
                    }
                default:
                    {
                        //do nothing
                        break;
                    }
            }

            // DummyColumn is always the first sort key, so the clicked column only orders rows
            // within each DummyColumn group. The remaining columns break ties in a fixed order. A
            // click on a column not listed here, such as InProject, leaves the current Sort
            // unchanged.
            if (myDbDataGrid.Columns[MyDbColumnHeaders.BrandName.ToString()].Index == columnIndex)
            {
                dgvColumnClicked = 1;
                sortedColumn = myDbDataGrid.Columns[MyDbColumnHeaders.BrandName.ToString()];

                componentsTable.DefaultView.Sort = (sortOrder == SortOrder.Ascending) ? MyDbColumnHeaders.DummyColumn.ToString() + ","
                    + MyDbColumnHeaders.BrandName.ToString() + "," + MyDbColumnHeaders.TypeName.ToString() + "," + MyDbColumnHeaders.ModelName.ToString() + "," + MyDbColumnHeaders.ControlType.ToString()
                    : MyDbColumnHeaders.DummyColumn.ToString() + "," + MyDbColumnHeaders.BrandName.ToString() + " DESC" + "," + MyDbColumnHeaders.TypeName.ToString() + " DESC" + "," + MyDbColumnHeaders.ModelName.ToString() + " DESC" + "," + MyDbColumnHeaders.ControlType.ToString() + " DESC";
            }

            else if (myDbDataGrid.Columns[MyDbColumnHeaders.TypeName.ToString()].Index == columnIndex)
            {
                dgvColumnClicked = 2;
                sortedColumn = myDbDataGrid.Columns[MyDbColumnHeaders.TypeName.ToString()];

                componentsTable.DefaultView.Sort = (sortOrder == SortOrder.Ascending) ? MyDbColumnHeaders.DummyColumn.ToString() + ","
                    + MyDbColumnHeaders.TypeName.ToString() + "," + MyDbColumnHeaders.BrandName.ToString() + "," + MyDbColumnHeaders.ModelName.ToString() + "," + MyDbColumnHeaders.ControlType.ToString()
                    : MyDbColumnHeaders.DummyColumn.ToString() + "," + MyDbColumnHeaders.TypeName.ToString() + " DESC" + "," + MyDbColumnHeaders.BrandName.ToString() + " DESC" + "," + MyDbColumnHeaders.ModelName.ToString() + " DESC" + "," + MyDbColumnHeaders.ControlType.ToString() + " DESC";
            }

            else if (myDbDataGrid.Columns[MyDbColumnHeaders.ModelName.ToString()].Index == columnIndex)
            {
                dgvColumnClicked = 3;
                sortedColumn = myDbDataGrid.Columns[MyDbColumnHeaders.ModelName.ToString()];

                componentsTable.DefaultView.Sort = (sortOrder == SortOrder.Ascending) ? MyDbColumnHeaders.DummyColumn.ToString() + ","
                    + MyDbColumnHeaders.ModelName.ToString() + "," + MyDbColumnHeaders.TypeName.ToString() + "," + MyDbColumnHeaders.BrandName.ToString() + "," + MyDbColumnHeaders.ControlType.ToString()
                    : MyDbColumnHeaders.DummyColumn.ToString() + "," + MyDbColumnHeaders.ModelName.ToString() + " DESC" + "," + MyDbColumnHeaders.TypeName.ToString() + " DESC" + "," + MyDbColumnHeaders.BrandName.ToString() + " DESC" + "," + MyDbColumnHeaders.ControlType.ToString() + " DESC";
            }

            else if (myDbDataGrid.Columns[MyDbColumnHeaders.ControlType.ToString()].Index == columnIndex)
            {
                dgvColumnClicked = 4;
                sortedColumn = myDbDataGrid.Columns[MyDbColumnHeaders.ControlType.ToString()];

                componentsTable.DefaultView.Sort = (sortOrder == SortOrder.Ascending) ? MyDbColumnHeaders.DummyColumn.ToString() + ","
                    + MyDbColumnHeaders.ControlType.ToString() + "," + MyDbColumnHeaders.ModelName.ToString() + "," + MyDbColumnHeaders.TypeName.ToString() + "," + MyDbColumnHeaders.BrandName.ToString() + " "
                    : MyDbColumnHeaders.DummyColumn.ToString() + "," + MyDbColumnHeaders.ControlType.ToString() + " DESC" + "," + MyDbColumnHeaders.ModelName.ToString() + " DESC" + "," + MyDbColumnHeaders.TypeName.ToString() + " DESC" + "," + MyDbColumnHeaders.BrandName.ToString() + " DESC";
            }

            // The stored search expression is applied again only when a filter is already active.
            // An unfiltered view stays unfiltered.
            if (!string.IsNullOrEmpty(componentsTable.DefaultView.RowFilter.ToString()))
            {
                componentsTable.DefaultView.RowFilter = searchExpression;
            }
            myDbDataGrid.DataSource = componentsTable.DefaultView;

            // The InProject column never sorts, so it gets no glyph and does not flip sortOrder.
            if (myDbDataGrid.Columns[MyDbColumnHeaders.InProject.ToString()].Index != columnIndex)
            {
                //Added the sort glyph to the column header cell.
                SetSortGlyphOnColumnHeader(columnIndex);
            }
        }

        /// <summary>
        /// Represents a DataGridViewTextBoxColumn.
        /// </summary>
        /// <param name="columnHeader">MyDbColumnHeaders column header</param>
        /// <param name="dataGrid">Data grid view</param>
        /// <param name="weight">fill weight of the column</param>
        /// <param name="visible">True if visible; else false</param>
        /// <returns></returns>
        private DataGridViewTextBoxColumn CreateAndAddColumn(MyDbColumnHeaders columnHeader, DataGridView dataGrid, float weight, bool visible)
        {
            DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
            // Programmatic sort mode stops the grid's own header sorting, so SortData alone
            // decides the sort order and glyph.
            column.SortMode = DataGridViewColumnSortMode.Programmatic;
            column.HeaderText = StringEnum.GetStringValue(columnHeader);
            column.Name = columnHeader.ToString();
            column.DataPropertyName = columnHeader.ToString();
            // The fill weight is set only on visible columns. Hidden ones keep the default weight,
            // because it does not affect their layout.
            if (visible)
            {
                column.FillWeight = weight;
            }
            column.Visible = visible;
            dataGrid.Columns.Add(column);
            return column;
        }

        /// <summary>
        /// Represents a DataGridViewComboboxColumn.
        /// </summary>
        /// <param name="columnHeader">MyDbColumnHeaders column header</param>
        /// <param name="valueMember">value and display member of the column</param>
        /// <param name="dataGrid">Data grid view</param>
        /// <param name="weight">fill weight of the column</param>
        /// <param name="visible">True if visible; else false</param>
        /// <returns></returns>
        private DataGridViewComboBoxColumn CreateAndAddComboColumn(MyDbColumnHeaders columnHeader, string valueMember, DataGridView dataGrid, float weight, bool visible)
        {
            DataGridViewComboBoxColumn column = new DataGridViewComboBoxColumn();
            column.SortMode = DataGridViewColumnSortMode.Programmatic;
            column.HeaderText = StringEnum.GetStringValue(columnHeader);
            column.Name = columnHeader.ToString();
            column.DataPropertyName = columnHeader.ToString();
            column.DropDownWidth = 129;
            column.Width = 129;
            column.MaxDropDownItems = 5;
            column.FlatStyle = FlatStyle.Flat;
            // DisplayStyle Nothing draws the cell like plain text and shows the drop-down only
            // while editing.
            column.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
            column.DisplayStyleForCurrentCellOnly = false;
            column.AutoComplete = true;
            column.ValueMember = valueMember;
            column.DisplayMember = valueMember;
            // Sorted keeps the item list in alphabetical order, including values added in
            // editableCombo_Validating.
            column.Sorted = true;
            if (visible)
            {
                column.FillWeight = weight;
            }
            column.Visible = visible;
            dataGrid.Columns.Add(column);
            return column;
        }

        /// <summary>
        /// Represents a DataGridViewImageColumn.
        /// </summary>
        /// <param name="columnHeader">MyDbColumnHeaders column header</param>
        /// <param name="dataGrid">Data grid view</param>
        /// <param name="weight">fill weight of the column</param>
        /// <param name="visible">True if visible; else false</param>
        /// <returns></returns>
        private DataGridViewImageColumn CreateAndAddImageColumn(MyDbColumnHeaders columnHeader, DataGridView dataGrid, float weight, bool visible)
        {
            DataGridViewImageColumn column = new DataGridViewImageColumn();
            column.HeaderText = StringEnum.GetStringValue(columnHeader);
            column.Name = columnHeader.ToString();
            column.DataPropertyName = columnHeader.ToString();
            column.ImageLayout = DataGridViewImageCellLayout.Normal;
            column.Image = null;
            // A null NullValue leaves cells that have no image blank instead of showing the
            // default missing-image icon.
            column.DefaultCellStyle.NullValue = null;
            if (visible)
            {
                column.FillWeight = weight;
            }
            column.Visible = visible;
            dataGrid.Columns.Add(column);
            return column;
        }

        #endregion
    }
}
