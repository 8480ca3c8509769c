/*
 * Handles editing of components in the My Database grid, which is bound to componentsTable and
 * ends with a placeholder row whose SetOfCodesID comes from the decrementing setofCodesIdCounter.
 * HandleAddOrUpdateComponent reads the current row and, by the sign of its ID, calls AddComponent
 * or UpdateComponent. These and the rename methods build a one-row table from a database schema,
 * pass it to databaseAccess, copy back the returned values and call AcceptChanges, so the local
 * table matches what was stored. FilterViewUsingSearch builds the view's RowFilter and keeps the
 * placeholder row visible. Pane switching and brand combobox handlers complete the editing UI.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using Zentevik.Pronto.Editor.Dialogs;

namespace Zentevik.Pronto.Editor.Framework
{
    public partial class MyDatabaseView : Zentevik.Pronto.Controls.CustomTabPage
    {
        #region Methods And Event Handling

        /// <summary>
        /// Enables the properties and functions buttons only when a row is selected whose
        /// SetOfCodesID parses to a number above zero, which excludes the placeholder row with its
        /// negative ID. Int32.Parse throws if the cell holds non-numeric text. The add-to-project
        /// button is switched on only while a project is active.
        /// </summary>
        private void EnableViewButtons()
        {
            if (myDbDataGrid.SelectedRows.Count > 0 && myDbDataGrid.SelectedRows[0].Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value != null
                && Int32.Parse(myDbDataGrid.SelectedRows[0].Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value.ToString()) > 0)
            {
                if (!btnMyDBDeviceProp.Enabled)
                {
                    btnMyDBDeviceProp.Enabled = true;
                }
                if (!btnMyDBDeviceFunc.Enabled)
                {
                    btnMyDBDeviceFunc.Enabled = true;
                }
                // With no active project the method returns and the add-to-project button keeps
                // whatever state it already had.
                if (databasePane.ActiveProject == null)
                {
                    if (btnMyDbAddToProject.Enabled)
                    {
                        btnMyDbAddToProject.Enabled = true;
                    }
                    return;
                }
                else
                {
                    btnMyDbAddToProject.Enabled = true;
                }
            }
            else
            {
                // No saved component is selected, so every button is switched off; each Enabled
                // check skips an assignment that would not change the value.
                if (btnMyDBDeviceProp.Enabled)
                {
                    btnMyDBDeviceProp.Enabled = false;
                }
                if (btnMyDBDeviceFunc.Enabled)
                {
                    btnMyDBDeviceFunc.Enabled = false;
                }
                if (btnMyDbAddToProject.Enabled)
                {
                    btnMyDbAddToProject.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Appends a fresh placeholder row. The post-decrement gives the row the counter's current
        /// value and then lowers the counter, so with a counter of -1 the row gets -1 and the
        /// counter becomes -2. FilterViewUsingSearch later names this row as setofCodesIdCounter +
        /// 1. HandleAddOrUpdateComponent treats a negative ID as a component still to be added.
        /// </summary>
        private void AddNewComponentRow()
        {
            DataRow newComponentModifyRow = componentsTable.NewRow();

            newComponentModifyRow[MyDbColumnHeaders.SetOfCodesID.ToString()] = setofCodesIdCounter--;
            // DummyColumn is "1" on the placeholder; AddComponent sets it to "0" once the row has
            // been stored.
            newComponentModifyRow[MyDbColumnHeaders.DummyColumn.ToString()] = "1";

            componentsTable.Rows.Add(newComponentModifyRow);

        }

        /// <summary>
        /// Adds each selected grid row to the active project and to the recent list, but only when
        /// the first selected row is not the last grid row. The first failed project insert shows
        /// an error and ends the method, so components handled before it stay added and
        /// MarkInProjectAndSyncComponents is not called.
        /// </summary>
        private void AddComponentToProject()
        {
            string setOfCodesId;

            if (myDbDataGrid.SelectedRows.Count > 0 && myDbDataGrid.SelectedRows[0].Index < myDbDataGrid.Rows.Count - 1)
            {
                foreach (DataGridViewRow row in myDbDataGrid.SelectedRows)
                {
                    setOfCodesId = row.Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value.ToString();

                    // With no active project the project insert is skipped, and the component
                    // still goes onto the recent list.
                    if (databasePane.ActiveProject != null && !databaseAccess.AddComponentFromMyDatabaseToProject(databasePane.ActiveProject, setOfCodesId))
                    {
                        MessageBox.Show(Program.RM.GetString("Database_Service_Error"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    databaseAccess.AddComponentToRecentList(setOfCodesId);
                }
                // Called once after the whole loop has succeeded, not once per row.
                MarkInProjectAndSyncComponents(true);
            }
        }

        /// <summary>
        /// Stores the last grid row as a new component. Nothing happens unless brand, type, model
        /// and control type are all filled in, and a failed schema read also returns without a
        /// message. The new record gets fixed defaults; on success the ID and model name from the
        /// service replace the row's temporary values.
        /// </summary>
        private void AddComponent()
        {
            DataRowView myDbDataRowView = null;
            DataRow newComponentRow = null;

            myDbDataRowView = myDbDataGrid.Rows[myDbDataGrid.Rows.Count - 1].DataBoundItem as DataRowView;
            newComponentRow = myDbDataRowView.Row;

            if (string.IsNullOrEmpty(newComponentRow[MyDbColumnHeaders.BrandName.ToString()].ToString())
                || string.IsNullOrEmpty(newComponentRow[MyDbColumnHeaders.TypeName.ToString()].ToString())
                || string.IsNullOrEmpty(newComponentRow[MyDbColumnHeaders.ModelName.ToString()].ToString())
                || string.IsNullOrEmpty(newComponentRow[MyDbColumnHeaders.ControlType.ToString()].ToString()))
            {
                return;
            }

            // Get the schema of the table
            DataTable tempSetOfCodesTable = null;
            // The one-row table follows the M_SetOfCodes schema, while the update methods below
            // use the V_M_SetofCodes schema.
            if (!databaseAccess.GetTableSchema(DatabaseAccess.DatabaseTable.M_SetOfCodes, out tempSetOfCodesTable))
            {
                return;
            }

            // Creata a new row
            DataRow tempSetOfCodesRow = tempSetOfCodesTable.NewRow();
            tempSetOfCodesRow[MyDbColumnHeaders.SetOfCodesID.ToString()] = newComponentRow[MyDbColumnHeaders.SetOfCodesID.ToString()];
            // The brand and type names are written into the BrandID and TypeID columns as they
            // stand.
            tempSetOfCodesRow[MyDbColumnHeaders.BrandID.ToString()] = newComponentRow[MyDbColumnHeaders.BrandName.ToString()];
            tempSetOfCodesRow[MyDbColumnHeaders.TypeID.ToString()] = newComponentRow[MyDbColumnHeaders.TypeName.ToString()];
            tempSetOfCodesRow[MyDbColumnHeaders.ModelName.ToString()] = newComponentRow[MyDbColumnHeaders.ModelName.ToString()];
            tempSetOfCodesRow[MyDbColumnHeaders.ControlType.ToString()] = newComponentRow[MyDbColumnHeaders.ControlType.ToString()];
            tempSetOfCodesRow[MyDbColumnHeaders.IsDelete.ToString()] = "0";

            tempSetOfCodesRow[MyDbComponentProperties.IsModel.ToString()] = "1";
            tempSetOfCodesRow[MyDbComponentProperties.Author.ToString()] = Environment.UserName;
            // The date is stored as a short date string in the current culture's format.
            tempSetOfCodesRow[MyDbComponentProperties.CodeDate.ToString()] = DateTime.Today.Date.ToShortDateString();
            // Default delays are 10 for the generic delay and 1000 for the power-on delay, each
            // converted to its database string by DatabaseAccess.
            tempSetOfCodesRow[MyDbComponentProperties.GenericDelay.ToString()] = DatabaseAccess.ConvertToDbStringGeneralDelay(Convert.ToUInt32(10f));
            tempSetOfCodesRow[MyDbComponentProperties.SpecificDelay.ToString()] = DatabaseAccess.ConvertToDbStringPowerOnDelay(Convert.ToUInt32(1000f));

            // Only serial components get port settings: 9600 baud, no parity, 8 data bits and 1
            // stop bit. For other control types these columns stay as NewRow left them.
            if (DatabaseAccess.InterpretDbStringControlType(newComponentRow[MyDbColumnHeaders.ControlType.ToString()].ToString()) == DeviceControlType.Serial)
            {
                tempSetOfCodesRow[MyDbComponentProperties.BaudRate.ToString()] = DatabaseAccess.ConvertToDbStringBaudRate(Rs232BaudRate.BaudRate9600);
                tempSetOfCodesRow[MyDbComponentProperties.Parity.ToString()] = DatabaseAccess.ConvertToDbStringParity(Rs232Parity.None);
                tempSetOfCodesRow[MyDbComponentProperties.StartBits.ToString()] = DatabaseAccess.ConvertToDbStringDatabits(Rs232Databits.Databit8);
                tempSetOfCodesRow[MyDbComponentProperties.StopBits.ToString()] = DatabaseAccess.ConvertToDbStringStopbits(Rs232Stopbits.Stopbit1);
            }

            tempSetOfCodesTable.Rows.Add(tempSetOfCodesRow);

            // InsertNewComponent takes the table by ref; row 0 of the table as it stands after the
            // call supplies the model name and ID that the grid row shows from then on.
            if (!databaseAccess.InsertNewComponent(ref tempSetOfCodesTable))
            {
                MessageBox.Show(Program.RM.GetString("Database_Service_Problem"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (newComponentRow != null)
            {
                newComponentRow[MyDbColumnHeaders.ModelName.ToString()] = tempSetOfCodesTable.Rows[0][MyDbColumnHeaders.ModelName.ToString()].ToString();
                newComponentRow[MyDbColumnHeaders.SetOfCodesID.ToString()] = tempSetOfCodesTable.Rows[0][MyDbColumnHeaders.SetOfCodesID.ToString()].ToString();
                // With a real ID set and DummyColumn "0", the row is no longer the placeholder,
                // and currentRow now refers to it.
                newComponentRow[MyDbColumnHeaders.DummyColumn.ToString()] = "0";

                currentRow = newComponentRow; // to update the RB Data
            }
            // AcceptChanges marks the local rows Unchanged, so the insert is not later seen as a
            // pending edit. HandleAddOrUpdateComponent appends the next placeholder after this
            // method returns.
            componentsTable.AcceptChanges();
            databaseAccess.AddComponentToRecentList(tempSetOfCodesTable.Rows[0][MyDbColumnHeaders.SetOfCodesID.ToString()].ToString());
        }

        /// <summary>
        /// Deletes the first selected row. If it is the last grid row, it is only dropped from
        /// componentsTable and a new placeholder with the next counter value is appended. Otherwise
        /// the component is deleted through databaseAccess, taken off the recent list and then
        /// removed locally.
        /// </summary>
        private void DeleteComponent()
        {
            if (myDbDataGrid.SelectedRows.Count == 0)
                return;
            DataRowView myDbDataRowView;
            DataRow deleteProgramsRow;
            if (myDbDataGrid.SelectedRows[0].Index == myDbDataGrid.Rows.Count - 1)
            {
                myDbDataRowView = myDbDataGrid.SelectedRows[0].DataBoundItem as DataRowView;
                deleteProgramsRow = myDbDataRowView.Row;
                // CancelEdit discards any pending edit on the row before it is removed from
                // componentsTable.
                deleteProgramsRow.CancelEdit();
                componentsTable.Rows.Remove(deleteProgramsRow);
                AddNewComponentRow();
                return;
            }
            DataRowView myDbDataRow = null;
            DataRow toBeDeletedDataRow = null;
            if (myDbDataGrid.SelectedRows.Count > 0)
            {
                myDbDataRow = myDbDataGrid.SelectedRows[0].DataBoundItem as DataRowView;
                toBeDeletedDataRow = myDbDataRow.Row;
            }
            DataRow[] toBeDeletedDataRows = new DataRow[] { toBeDeletedDataRow };
            // On failure nothing changes locally; an error message is shown and the row stays in
            // the grid.
            if (!databaseAccess.DeleteComponentsFromMyDatabase(toBeDeletedDataRows))
            {
                MessageBox.Show(Program.RM.GetString("Database_Service_Problem"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            databaseAccess.RemoveComponentToRecentList(toBeDeletedDataRow[MyDbColumnHeaders.SetOfCodesID.ToString()].ToString());
            // Delete followed by AcceptChanges removes the row from componentsTable completely
            // instead of leaving it in the Deleted state.
            toBeDeletedDataRow.Delete();
            componentsTable.AcceptChanges();
        }

        /// <summary>
        /// Saves edits to the first selected row, but only when that row is in the Modified state
        /// after EndEdit. An empty selection, an unchanged row, or a placeholder row still in the
        /// Added state does nothing here.
        /// </summary>
        private void UpdateComponent()
        {
            DataRowView myDbDataRow = null;
            DataRow myDbRow = null;
            if (myDbDataGrid.SelectedRows.Count > 0)
            {
                myDbDataRow = myDbDataGrid.SelectedRows[0].DataBoundItem as DataRowView;
                // The row's edit ends only once the row is taken, so it reaches the Modified state
                // checked below even where the sorted view then moves it to another grid row.
                myDbDataRow.EndEdit();
                myDbRow = myDbDataRow.Row;
            }
            if (myDbRow is DataRow && myDbRow.RowState == DataRowState.Modified)
            {
                // Get the schema of the table
                DataTable tempSetOfCodesTable = null;
                // Only the identity and display columns are sent, built on the V_M_SetofCodes
                // schema, with IsDelete set to "0".
                if (!databaseAccess.GetTableSchema(DatabaseAccess.DatabaseTable.V_M_SetofCodes, out tempSetOfCodesTable))
                {
                    return;
                }

                // Creata a new row
                DataRow tempSetOfCodesRow = tempSetOfCodesTable.NewRow();
                tempSetOfCodesRow[MyDbColumnHeaders.SetOfCodesID.ToString()] = myDbRow[MyDbColumnHeaders.SetOfCodesID.ToString()];
                tempSetOfCodesRow[MyDbColumnHeaders.BrandID.ToString()] = myDbRow[MyDbColumnHeaders.BrandName.ToString()];
                tempSetOfCodesRow[MyDbColumnHeaders.TypeID.ToString()] = myDbRow[MyDbColumnHeaders.TypeName.ToString()];
                tempSetOfCodesRow[MyDbColumnHeaders.ModelName.ToString()] = myDbRow[MyDbColumnHeaders.ModelName.ToString()];
                tempSetOfCodesRow[MyDbColumnHeaders.ControlType.ToString()] = myDbRow[MyDbColumnHeaders.ControlType.ToString()];
                tempSetOfCodesRow[MyDbColumnHeaders.IsDelete.ToString()] = "0";
                tempSetOfCodesTable.Rows.Add(tempSetOfCodesRow);

                if (!databaseAccess.UpdateComponent(ref tempSetOfCodesTable, false))
                {
                    // RejectChanges rolls back all pending changes in componentsTable, so the
                    // edited row shows its last accepted values again.
                    MessageBox.Show(Program.RM.GetString("Database_Service_Problem"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error); 
                    // Sync issue fix
                    componentsTable.RejectChanges();
                    return;
                }

                // The model name returned by the service replaces the edited one before
                // AcceptChanges commits the row.
                myDbRow[MyDbColumnHeaders.ModelName.ToString()] = tempSetOfCodesTable.Rows[0][MyDbColumnHeaders.ModelName.ToString()].ToString();
                databaseAccess.AddComponentToRecentList(tempSetOfCodesTable.Rows[0][MyDbColumnHeaders.SetOfCodesID.ToString()].ToString());
                MarkInProjectAndSyncComponents(false);
                componentsTable.AcceptChanges();
            }
        }

        /// <summary>
        /// Saves a new brand for the grid row at rowNo, an index into myDbDataGrid.Rows, sending
        /// newBrandName while the other columns come from the row as it stands. No RowState check
        /// is made, so the update is sent every time. The row's own BrandName column is not written
        /// here, and unlike UpdateComponent the component is not added to the recent list.
        /// </summary>
        private void UpdateComponentBrandName(int rowNo, string newBrandName)
        {
            DataRowView myDbDataRowView = null;
            DataRow myDbRow = null;
            myDbDataRowView = myDbDataGrid.Rows[rowNo].DataBoundItem as DataRowView;
            myDbRow = myDbDataRowView.Row;

            if (myDbRow != null)
            {
                // Get the schema of the table
                DataTable tempSetOfCodesTable = null;
                if (!databaseAccess.GetTableSchema(DatabaseAccess.DatabaseTable.V_M_SetofCodes, out tempSetOfCodesTable))
                {
                    return;
                }

                // Creata a new row
                DataRow tempSetOfCodesRow = tempSetOfCodesTable.NewRow();
                tempSetOfCodesRow[MyDbColumnHeaders.SetOfCodesID.ToString()] = myDbRow[MyDbColumnHeaders.SetOfCodesID.ToString()];
                tempSetOfCodesRow[MyDbColumnHeaders.BrandID.ToString()] = newBrandName;
                tempSetOfCodesRow[MyDbColumnHeaders.TypeID.ToString()] = myDbRow[MyDbColumnHeaders.TypeName.ToString()];
                tempSetOfCodesRow[MyDbColumnHeaders.ModelName.ToString()] = myDbRow[MyDbColumnHeaders.ModelName.ToString()];
                tempSetOfCodesRow[MyDbColumnHeaders.ControlType.ToString()] = myDbRow[MyDbColumnHeaders.ControlType.ToString()];
                tempSetOfCodesRow[MyDbColumnHeaders.IsDelete.ToString()] = "0";
                tempSetOfCodesTable.Rows.Add(tempSetOfCodesRow);

                if (!databaseAccess.UpdateComponent(ref tempSetOfCodesTable, false))
                {
                    MessageBox.Show(Program.RM.GetString("Database_Service_Problem"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Sync issue fix
                    componentsTable.RejectChanges();
                    return;
                }

                // Only the model name from the service is copied back before the table is
                // committed.
                myDbRow[MyDbColumnHeaders.ModelName.ToString()] = tempSetOfCodesTable.Rows[0][MyDbColumnHeaders.ModelName.ToString()].ToString();
                MarkInProjectAndSyncComponents(false);
                componentsTable.AcceptChanges();
            }

        }

        /// <summary>
        /// Follows the same steps as UpdateComponentBrandName, with newComponentType sent in the
        /// TypeID column. The row's TypeName column is left as it is, and the component is not
        /// added to the recent list.
        /// </summary>
        private void UpdateComponentComponentType(int rowNo, string newComponentType)
        {
            DataRowView myDbDataRowView = null;
            DataRow myDbRow = null;

            myDbDataRowView = myDbDataGrid.Rows[rowNo].DataBoundItem as DataRowView;
            myDbRow = myDbDataRowView.Row;

            if (myDbRow != null)
            {
                // Get the schema of the table
                DataTable tempSetOfCodesTable = null;
                if (!databaseAccess.GetTableSchema(DatabaseAccess.DatabaseTable.V_M_SetofCodes, out tempSetOfCodesTable))
                {
                    return;
                }

                // Creata a new row
                DataRow tempSetOfCodesRow = tempSetOfCodesTable.NewRow();
                tempSetOfCodesRow[MyDbColumnHeaders.SetOfCodesID.ToString()] = myDbRow[MyDbColumnHeaders.SetOfCodesID.ToString()];
                tempSetOfCodesRow[MyDbColumnHeaders.BrandID.ToString()] = myDbRow[MyDbColumnHeaders.BrandName.ToString()];
                tempSetOfCodesRow[MyDbColumnHeaders.TypeID.ToString()] = newComponentType;
                tempSetOfCodesRow[MyDbColumnHeaders.ModelName.ToString()] = myDbRow[MyDbColumnHeaders.ModelName.ToString()];
                tempSetOfCodesRow[MyDbColumnHeaders.ControlType.ToString()] = myDbRow[MyDbColumnHeaders.ControlType.ToString()];
                tempSetOfCodesRow[MyDbColumnHeaders.IsDelete.ToString()] = "0";
                tempSetOfCodesTable.Rows.Add(tempSetOfCodesRow);

                if (!databaseAccess.UpdateComponent(ref tempSetOfCodesTable, false))
                {
                    MessageBox.Show(Program.RM.GetString("Database_Service_Problem"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Sync issue fix
                    componentsTable.RejectChanges();
                    return;
                }

                myDbRow[MyDbColumnHeaders.ModelName.ToString()] = tempSetOfCodesTable.Rows[0][MyDbColumnHeaders.ModelName.ToString()].ToString();
                MarkInProjectAndSyncComponents(false);
                componentsTable.AcceptChanges();
            }

        }

        /// <summary>
        /// Asks databaseAccess to copy the selected component, then fills the last row of
        /// componentsTable with the copy and appends a new placeholder. Nothing happens when no row
        /// is selected or the last grid row is selected. On a service failure an error is shown and
        /// pending table changes are rolled back.
        /// </summary>
        private void DuplicateComponent()
        {
            if ((myDbDataGrid.SelectedRows.Count == 0) || (myDbDataGrid.SelectedRows[0].Index == myDbDataGrid.Rows.Count - 1))
            {
                return;
            }

            DataRowView myDbDataRowView = null;
            DataRow myDbRow = null;

            if (myDbDataGrid.SelectedRows.Count > 0)
            {
                myDbDataRowView = myDbDataGrid.SelectedRows[0].DataBoundItem as DataRowView;
                myDbRow = myDbDataRowView.Row;
            }
            String duplicatedComponentSetOfCodesID = null;
            String duplicatedComponentModelName = null;

            if (!databaseAccess.DuplicateComponent(myDbRow[MyDbColumnHeaders.SetOfCodesID.ToString()].ToString(),
                out duplicatedComponentSetOfCodesID,
                out duplicatedComponentModelName))
            {
                MessageBox.Show(Program.RM.GetString("Database_Service_Problem"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                //Sync issue fix
                componentsTable.RejectChanges();
                return;
            }

            DataRow lastRow = componentsTable.Rows[componentsTable.Rows.Count - 1];
            // Copies each column except the last. A column whose text equals the source's
            // SetOfCodesID, which always includes the ID column itself, writes the new ID into the
            // SetOfCodesID column instead of copying. Every value is copied as a string.
            for (int index = 0; index < myDbRow.ItemArray.Length - 1; index++)
            {
                if (myDbRow[index].ToString() == myDbRow[MyDbColumnHeaders.SetOfCodesID.ToString()].ToString())
                {
                    lastRow[MyDbColumnHeaders.SetOfCodesID.ToString()] = duplicatedComponentSetOfCodesID;
                }
                else
                {
                    lastRow[index] = myDbRow.ItemArray[index].ToString();
                }
            }
            // The model name is the one the service chose for the copy.
            lastRow[MyDbColumnHeaders.ModelName.ToString()] = duplicatedComponentModelName;
            databaseAccess.AddComponentToRecentList(duplicatedComponentSetOfCodesID);
            // The copy is committed before the new placeholder is appended, so that placeholder is
            // the only row left in the Added state.
            componentsTable.AcceptChanges();
            AddNewComponentRow();
            // When a filter is active it is rebuilt. In the search view the search box is emptied
            // first, so the rebuilt filter has no search words to narrow it. In the recent view
            // the recent list is read from the configuration again.
            if (!String.IsNullOrEmpty(componentsTable.DefaultView.RowFilter.ToString()))
            {
                if (!recentView)
                {
                    txtMyDbSearch.Text = "";
                    FilterViewUsingSearch(false);
                }
                else
                    FilterViewUsingSearch(true);
            }

            string[] values = new string[]
            { 
                lastRow[8].ToString(),
                lastRow[MyDbColumnHeaders.BrandName.ToString()].ToString(),
                lastRow[MyDbColumnHeaders.TypeName.ToString()].ToString(),
                lastRow[MyDbColumnHeaders.ModelName.ToString()].ToString(),
                lastRow[MyDbColumnHeaders.ControlType.ToString()].ToString()
            };

            // DataView.Find matches these five values against the view's Sort key columns in
            // order, so they must line up with the current Sort. It returns the row's index in the
            // view, used here as the grid row index, or -1, in which case the current cell is left
            // unchanged.
            int index2 = this.componentsTable.DefaultView.Find(values);
            if (index2 >= 0)
            {
                myDbDataGrid.CurrentCell
                   = myDbDataGrid[myDbDataGrid.Columns[MyDbColumnHeaders.BrandName.ToString()].Index, index2];
            }
        }

        /// <summary>
        /// Shows exactly one of the four groups and records it in visiblePane; a value outside the
        /// four cases falls back to the My Database list. Only the My Database case moves focus to
        /// the grid.
        /// </summary>
        private void VisiblePane(DatabasePaneType paneToBeMadeVisible)
        {
            //This code is to save the changes done in the current control
            ExecutePendingUpdates();
            switch (paneToBeMadeVisible)
            {
                case DatabasePaneType.MyDatabase:
                    myDbComponentListGroup.Visible = true;
                    myDbTrashListGroup.Visible = false;
                    componentPropertiesGroup.Visible = false;
                    componentFunctionsGroup.Visible = false;
                    myDbDataGrid.Focus();
                    visiblePane = DatabasePaneType.MyDatabase;
                    break;
                case DatabasePaneType.ComponentProperties:
                    myDbTrashListGroup.Visible = false;
                    myDbComponentListGroup.Visible = false;
                    componentFunctionsGroup.Visible = false;
                    componentPropertiesGroup.Visible = true;
                    visiblePane = DatabasePaneType.ComponentProperties;
                    break;
                case DatabasePaneType.ComponentFunctions:
                    myDbTrashListGroup.Visible = false;
                    myDbComponentListGroup.Visible = false;
                    componentPropertiesGroup.Visible = false;
                    componentFunctionsGroup.Visible = true;
                    visiblePane = DatabasePaneType.ComponentFunctions;
                    break;
                case DatabasePaneType.ComponentTrash:
                    myDbTrashListGroup.Visible = true;
                    myDbComponentListGroup.Visible = false;
                    componentPropertiesGroup.Visible = false;
                    componentFunctionsGroup.Visible = false;
                    visiblePane = DatabasePaneType.ComponentTrash;
                    break;
                default:
                    myDbComponentListGroup.Visible = true;
                    componentPropertiesGroup.Visible = false;
                    componentFunctionsGroup.Visible = false;
                    myDbTrashListGroup.Visible = false;
                    visiblePane = DatabasePaneType.MyDatabase;
                    break;
            }
        }


        /// <summary>
        /// Starts editing the current cell. A control type cell is first set to "IR", and a model
        /// name cell has its value kept in prevModelName before the edit starts.
        /// </summary>
        private void InitiateEditModeForMyDbView()
        {
            // Initialize the combo box with default values .
            if (myDbDataGrid.CurrentCell.ColumnIndex == myDbDataGrid.Columns[MyDbColumnHeaders.ControlType.ToString()].Index)
            {
                myDbDataGrid.CurrentCell.Value = "IR";
            }
            else if (myDbDataGrid.CurrentCell.ColumnIndex == myDbDataGrid.Columns[MyDbColumnHeaders.ModelName.ToString()].Index)
            {
                prevModelName = myDbDataGrid.CurrentCell.Value.ToString();
            }
            // BeginEdit(true) selects the cell's whole content.
            myDbDataGrid.BeginEdit(true);
        }

        /// <summary>
        /// Builds componentsTable.DefaultView.RowFilter and keeps it in searchExpression. In search
        /// mode each space-separated word must match the start of the brand name or any part of the
        /// type or model name. In recent mode only IDs from the configured recent list pass. Both
        /// filters also admit the placeholder's ID, setofCodesIdCounter + 1, so the new-entry row
        /// stays visible.
        /// </summary>
        private void FilterViewUsingSearch(bool showOnlyRecent)
        {
            if (componentsTable == null)
            {
                return;
            }
            System.Text.StringBuilder filterString = new System.Text.StringBuilder();
            string tempChar = string.Empty;
            string charSearch = string.Empty;
            if (!showOnlyRecent)
            {
                string searchText = txtMyDbSearch.Text;
                char[] charArray = { '!', '@', '#', '$', '%', '^', '&', '*', '[', ']', '_', ',', '~', '\\' };
                string[] words = null;
                // Each character found in charArray is wrapped in brackets so the LIKE pattern
                // treats it literally; for example "50%" becomes "50[%]".
                for (int i = 0; i < searchText.Length; i++)
                {
                    char value = searchText[i];
                    tempChar = value.ToString();
                    if (tempChar.IndexOfAny(charArray) >= 0)
                    {
                        tempChar = "[" + tempChar + "]";
                    }
                    charSearch = charSearch + tempChar;
                }
                // Single quotes are doubled so the text stays inside the quoted pattern. Splitting
                // on single spaces turns repeated spaces into empty words, whose patterns match
                // any non-null value; an empty search likewise gives one empty word.
                words = charSearch.Replace("'", "''").Trim().Split(' ');
                for (int i = 0; i < words.Length; i++)
                {
                    // Example: "ab cd" gives (BrandName LIKE 'ab%' OR TypeName LIKE '%ab%' OR
                    // ModelName LIKE '%ab%') AND the same group for cd.
                    if (i != 0)
                    {
                        filterString.Append(" AND ");
                    }
                    filterString.Append("( ");
                    filterString.Append(MyDbColumnHeaders.BrandName.ToString() + " LIKE '" +
                                                            words[i].Trim() + "%' ");
                    filterString.Append(" OR " + MyDbColumnHeaders.TypeName.ToString() + " LIKE '%" +
                                                            words[i].Trim() + "%' ");
                    filterString.Append(" OR " + MyDbColumnHeaders.ModelName.ToString() + " LIKE '%" +
                                                            words[i].Trim() + "%' ) ");
                }
                // AND binds tighter than OR, so this clause admits the placeholder row whatever
                // the search words match.
                filterString.Append(" OR " + MyDbColumnHeaders.SetOfCodesID.ToString() + " = " +
                                                                        (setofCodesIdCounter + 1));
            }
            else
            {
                // Get the list of components recently accessed.
                string listOfComponents;

                // The recent list is read from the application configuration under a key taken
                // from the resources and is inserted into the IN list as it stands.
                Zentevik.Pronto.Common.AppConfiguration.GetValue(Program.RM.GetString("Database_Recent_Components"), out listOfComponents);

                if (!string.IsNullOrEmpty(listOfComponents))
                {
                    filterString.Append(MyDbColumnHeaders.SetOfCodesID.ToString() + " IN (" +
                                                                listOfComponents + " ,"
                                                                + (setofCodesIdCounter + 1) + ")");
                }
                else
                {
                    // With no recent components, only the placeholder row passes the filter.
                    filterString.Append(MyDbColumnHeaders.SetOfCodesID.ToString() + " = " + (setofCodesIdCounter + 1));
                }
            }
            searchExpression = filterString.ToString();
            componentsTable.DefaultView.RowFilter = searchExpression.ToString();
        }

        /// <summary>
        /// Commits the current grid row. A row counts as changed if the grid reports it dirty, or
        /// if its bound row is still being edited or is not Unchanged. A negative ID leads to
        /// AddComponent; any other ID leads to UpdateComponent. Either path needs brand, type,
        /// model and control type all non-empty, otherwise nothing is saved.
        /// </summary>
        private void HandleAddOrUpdateComponent()
        {
            if (componentsTable == null || myDbDataGrid.DataSource == null)
            {
                return;
            }

            // Check if the entry is valid or not.
            // Mono's grid keeps IsCurrentRowDirty false once the edit has ended, so the bound row's own state counts too.
            DataRowView currentRowView = myDbDataGrid.CurrentRow == null ? null : myDbDataGrid.CurrentRow.DataBoundItem as DataRowView;
            if (myDbDataGrid.IsCurrentRowDirty || (currentRowView != null && (currentRowView.IsEdit || currentRowView.Row.RowState != DataRowState.Unchanged)))
            {
                // EditedFormattedValue returns what the cell shows, including text typed into a
                // combobox cell that has not yet reached the bound row.
                String brandNameValue = myDbDataGrid.Rows[myDbDataGrid.CurrentRow.Index].Cells[MyDbColumnHeaders.BrandName.ToString()].EditedFormattedValue.ToString();
                String typeNameValue = myDbDataGrid.Rows[myDbDataGrid.CurrentRow.Index].Cells[MyDbColumnHeaders.TypeName.ToString()].EditedFormattedValue.ToString();
                String modelNameValue = myDbDataGrid.Rows[myDbDataGrid.CurrentRow.Index].Cells[MyDbColumnHeaders.ModelName.ToString()].EditedFormattedValue.ToString();
                String controlTypeValue = myDbDataGrid.Rows[myDbDataGrid.CurrentRow.Index].Cells[MyDbColumnHeaders.ControlType.ToString()].EditedFormattedValue.ToString();

                string strSetOfCodesID = "";
                int setofCodesID = -1;
                if (myDbDataGrid.Rows[myDbDataGrid.CurrentRow.Index].Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value != null)
                {
                    strSetOfCodesID = myDbDataGrid.Rows[myDbDataGrid.CurrentRow.Index].Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value.ToString();
                }
                // TryParse sets setofCodesID to 0 when the text is empty or not a number.
                int.TryParse(strSetOfCodesID, out setofCodesID);
                if (setofCodesID < 0) // Add component
                {
                    if (!(String.IsNullOrEmpty(brandNameValue) || String.IsNullOrEmpty(typeNameValue) ||
                         String.IsNullOrEmpty(modelNameValue) || String.IsNullOrEmpty(controlTypeValue)))
                    {
                        //this is because for some reason comboboxes dont automatically change their bound datasource, evne when commited.
                        myDbDataGrid.Rows[myDbDataGrid.CurrentRow.Index].Cells[MyDbColumnHeaders.BrandName.ToString()].Value = brandNameValue;
                        myDbDataGrid.Rows[myDbDataGrid.CurrentRow.Index].Cells[MyDbColumnHeaders.TypeName.ToString()].Value = typeNameValue;
                        myDbDataGrid.Rows[myDbDataGrid.CurrentRow.Index].Cells[MyDbColumnHeaders.ModelName.ToString()].Value = modelNameValue;
                        myDbDataGrid.Rows[myDbDataGrid.CurrentRow.Index].Cells[MyDbColumnHeaders.ControlType.ToString()].Value = controlTypeValue;

                        // After the save, AddNewComponentRow appends the next placeholder row.
                        AddComponent();
                        AddNewComponentRow();
                        // With a filter active, the filter is rebuilt and no sort runs. Otherwise
                        // the rows are sorted again by the column recorded in dgvColumnClicked: 1
                        // is brand, 2 is type, 3 is model, and any other value sorts by brand.
                        if (!String.IsNullOrEmpty(componentsTable.DefaultView.RowFilter.ToString()))
                        {
                            if (!recentView)
                            {
                                txtMyDbSearch.Text = "";
                                FilterViewUsingSearch(false);
                            }
                            else
                                FilterViewUsingSearch(true);
                            return;
                        }
                        else
                        {
                            switch (dgvColumnClicked)
                            {
                                case 1:
                                    SortData(myDbDataGrid.Columns[MyDbColumnHeaders.BrandName.ToString()].Index, SortOrder.None);
                                    break;
                                case 2:
                                    SortData(myDbDataGrid.Columns[MyDbColumnHeaders.TypeName.ToString()].Index, SortOrder.None);
                                    break;
                                case 3:
                                    SortData(myDbDataGrid.Columns[MyDbColumnHeaders.ModelName.ToString()].Index, SortOrder.None);
                                    break;
                                default:
                                    SortData(myDbDataGrid.Columns[MyDbColumnHeaders.BrandName.ToString()].Index, SortOrder.None);
                                    break;
                            }
                        }
                    }
                }
                else // Update component
                {

                    if (!(String.IsNullOrEmpty(brandNameValue) || String.IsNullOrEmpty(typeNameValue)
                        || String.IsNullOrEmpty(modelNameValue) || String.IsNullOrEmpty(controlTypeValue)))
                    {
                        UpdateComponent();
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Opens the comment conflict dialog for the component in uniqueComponentId, converted to
        /// an int, with the comments held by this view. It needs an active project for its sync
        /// manager. ShowConflict loads the conflict before the modal ShowDialog call, and the
        /// dialog is disposed once it closes.
        /// </summary>
        private void imgCommentsWarning_Click(object sender, EventArgs e)
        {
            CommentConflictResolutionDialog dlg = new CommentConflictResolutionDialog(this, databasePane.ActiveProject.DbSyncManager);
            int setOfCodesId = Convert.ToInt32(uniqueComponentId);
            dlg.ShowConflict(setOfCodesId, comments);
            dlg.ShowDialog();
            dlg.Dispose();
        }

        private void imgCommentsWarning_MouseEnter(object sender, EventArgs e)
        {
            tt.Active = false;
            tt.Active = true;

        }

        #region Brand combobox event handlers.
        /// <summary>
        /// Event handler for the selectedindexchanged
        /// event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboBrand_SelectedIndexChanged(object sender, EventArgs e)
        {
            // If new is different from existing, then
            // they'll be updated when the user hits Save program.
            if (String.Compare(brand, cboBrand.Text, true) != 0)
            {
                // String.Compare with ignoreCase true means a change in letter case alone leaves
                // brand at its old value.
                brand = cboBrand.Text;
            }
        }

        /// <summary>
        /// Event handler for the leave event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboBrand_Leave(object sender, EventArgs e)
        {
            // Restore old value if new is blank.
            if (String.IsNullOrEmpty(cboBrand.Text.Trim()))
            {
                // brand holds the last accepted text, and it is used here to put that text back.
                cboBrand.SelectedItem = brand;
            }
            else
            {
                // The user may have entered something in
                // the editable combobox which is not currently
                // in the list. Add it to the list.
                if (cboBrand.FindString(cboBrand.Text) == -1)
                {
                    // FindString matches the start of an item without regard to case, so typed
                    // text that begins an existing item is not added. The trimmed text goes into
                    // the list, while brand keeps the text as typed.
                    cboBrand.Items.Add(cboBrand.Text.Trim());
                }
                brand = cboBrand.Text;
            }
        }

        /// <summary>
        /// Event handler for the preview key event .
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboBrand_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Hitting the escape key restores the old value.
            if (Object.Equals(e.KeyData, Keys.Escape))
            {
                // Reset the entry to what it was originally.
                cboBrand.Text = brand;
            }

            // In some cases the user may enter a value and hit
            // enter rather than choose and then hit enter.
            // Add the value to the combo box before they
            // see the error about a blank entry message.
            if (Object.Equals(e.KeyData, Keys.Return))
            {
                // KeyData includes modifier keys, so only a plain Escape or Return reaches these
                // branches. Blank text on Return leaves the list and brand unchanged.
                if (!String.IsNullOrEmpty(cboBrand.Text))
                {
                    // Save the old index value.
                    int id = cboBrand.FindStringExact(cboBrand.Text);

                    // See if it is already there.
                    if (id == -1)
                    {
                        // Add it in, and select it.
                        id = cboBrand.Items.Add(cboBrand.Text.Trim());
                    }
                    // Only an exact match is selected, so the typed text becomes the brand.
                    cboBrand.SelectedIndex = id;

                    // Assign the newly created value to brand.
                    brand = cboBrand.Text;
                }
            }
        }

        /// <summary>
        /// Hitting a key moves the combobox into editmode
        /// if there is anything in the list that starts with that letter.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboBrand_KeyDown(object sender, KeyEventArgs e)
        {
            // Don't move into editmode is somebody's hit an alt key.
            if (!e.Alt && !e.Control)
            {
                // Check that the key is not a function key.
                if (!(e.KeyValue >= Convert.ToInt32(Keys.F1)
                    &&
                    e.KeyValue <= Convert.ToInt32(Keys.F24)))
                {
                    // Check for the entry being visible and for the
                    // scrollbar being at the left extreme.
                    if ((char.IsLetterOrDigit(Convert.ToChar(e.KeyValue)) ||
                        char.IsSymbol(Convert.ToChar(e.KeyValue))) &&
                        !cboBrand.DroppedDown && cboBrand.SelectionStart <= 0)
                    {
                        // Open the drop down.
                        cboBrand.DroppedDown = true;
                    }
                }

                // Function keys close the drop down.
                else
                {
                    // The range test relies on F1 to F24 having consecutive key codes; any of
                    // these keys closes the list.
                    cboBrand.DroppedDown = false;
                }
            }

            else
            {
                // Alt and control keys close the drop down.
                cboBrand.DroppedDown = false;

            }
        }


        #endregion
    }
}
