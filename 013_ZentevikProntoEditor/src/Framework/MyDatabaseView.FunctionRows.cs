/*
 * Manages the function rows of the component functions grid. It edits rows in a bound DataTable,
 * keeps the IR test and learn buttons wired and enabled, and marks each row's sync state with an
 * icon and a tooltip. Add, duplicate and delete act on the table or its view, and row state tracks
 * each change until UpdateComponentFunctions sorts the Added, Deleted and Modified rows into
 * pending tables through AddRowToFunctionsTable. AddRowToFunctionsTable converts grid durations
 * and repeat flags into database strings before it copies a row. The grid event handlers share
 * fields: LostFocus stores currentFunctionRow for DataBindingComplete to scroll back to, and
 * CellEnter and CellLeave swap the shared highlight styles.
 */
using System;
using System.Data;
using System.Text;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Data.Common;
using System.Collections.Generic;

using Zentevik.Pronto.Controls;
using Zentevik.Pronto.Editor.Dialogs;

namespace Zentevik.Pronto.Editor.Framework {
    /**
    * @class MyDatabaseView
    *
    * @brief Provides access to all the Components of the MyDatabase
    *
    */


    public partial class MyDatabaseView: CustomTabPage
    {
        /// <summary>
        /// Removes these fourteen named columns from the grid, leaving any other column in place.
        /// Each name is checked with Contains first, so the method does nothing for a column that
        /// is already gone and can be called on a grid in any layout.
        /// </summary>
        private void RemoveAllColumnsFromGrid()
        {
            if (componentFunctionsDataGrid.Columns.Contains(FunctionColumnHeaders.CodeLinkId.ToString()))
                componentFunctionsDataGrid.Columns.Remove(FunctionColumnHeaders.CodeLinkId.ToString());
            if (componentFunctionsDataGrid.Columns.Contains(FunctionColumnHeaders.Duration.ToString()))
                componentFunctionsDataGrid.Columns.Remove(FunctionColumnHeaders.Duration.ToString());
            if (componentFunctionsDataGrid.Columns.Contains(FunctionColumnHeaders.ControlType.ToString()))
                componentFunctionsDataGrid.Columns.Remove(FunctionColumnHeaders.ControlType.ToString());
            if (componentFunctionsDataGrid.Columns.Contains(FunctionColumnHeaders.Source.ToString()))
                componentFunctionsDataGrid.Columns.Remove(FunctionColumnHeaders.Source.ToString());
            if (componentFunctionsDataGrid.Columns.Contains(FunctionColumnHeaders.FunctionName.ToString()))
                componentFunctionsDataGrid.Columns.Remove(FunctionColumnHeaders.FunctionName.ToString());
            if (componentFunctionsDataGrid.Columns.Contains(FunctionColumnHeaders.ProtectedCode.ToString()))
                componentFunctionsDataGrid.Columns.Remove(FunctionColumnHeaders.ProtectedCode.ToString());
            if (componentFunctionsDataGrid.Columns.Contains(FunctionColumnHeaders.IsRCSCode.ToString()))
                componentFunctionsDataGrid.Columns.Remove(FunctionColumnHeaders.IsRCSCode.ToString());
            if (componentFunctionsDataGrid.Columns.Contains(FunctionColumnHeaders.IrCode.ToString()))
                componentFunctionsDataGrid.Columns.Remove(FunctionColumnHeaders.IrCode.ToString());
            if (componentFunctionsDataGrid.Columns.Contains(FunctionColumnHeaders.Learn.ToString()))
                componentFunctionsDataGrid.Columns.Remove(FunctionColumnHeaders.Learn.ToString());
            if (componentFunctionsDataGrid.Columns.Contains(FunctionColumnHeaders.OutOfSync.ToString()))
                componentFunctionsDataGrid.Columns.Remove(FunctionColumnHeaders.OutOfSync.ToString());
            if (componentFunctionsDataGrid.Columns.Contains(FunctionColumnHeaders.RepeatFlag.ToString()))
                componentFunctionsDataGrid.Columns.Remove(FunctionColumnHeaders.RepeatFlag.ToString());
            if (componentFunctionsDataGrid.Columns.Contains(FunctionColumnHeaders.SerialCode.ToString()))
                componentFunctionsDataGrid.Columns.Remove(FunctionColumnHeaders.SerialCode.ToString());
            if (componentFunctionsDataGrid.Columns.Contains(FunctionColumnHeaders.SerialCodeType.ToString()))
                componentFunctionsDataGrid.Columns.Remove(FunctionColumnHeaders.SerialCodeType.ToString());
            if (componentFunctionsDataGrid.Columns.Contains(FunctionColumnHeaders.Test.ToString()))
                componentFunctionsDataGrid.Columns.Remove(FunctionColumnHeaders.Test.ToString());
        }

        /// <summary>
        /// Acts only on the grid's last row and only for IR components. For any other control type
        /// the method does nothing. The casts assume that, in IR mode, the Test and Learn cells are
        /// TestIrButtonCell and LearnIrButtonCell.
        /// </summary>
        private void DisableTestAndLearnIrButtonCells()
        {
            // An empty grid has no last row, so indexing Rows[Count - 1] would fail.
            if (componentFunctionsDataGrid.Rows.Count <= 0)
                return;

            if (componentControlType == DeviceControlType.IR)
            {
                TestIrButtonCell tb = (TestIrButtonCell)componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.Rows.Count - 1].Cells[FunctionColumnHeaders.Test.ToString()];
                tb.Enabled = false;
                LearnIrButtonCell ib = (LearnIrButtonCell)componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.Rows.Count - 1].Cells[FunctionColumnHeaders.Learn.ToString()];
                ib.Enabled = false;
            }
        }

        /// <summary>
        /// Mirror of DisableTestAndLearnIrButtonCells, with the same IR-only and last-row-only
        /// limits. DuplicateFunctionRow calls it before filling the last table row so that the
        /// buttons work on the copied function.
        /// </summary>
        private void EnableTestAndLearnIrButtonCells()
        {
            if (componentFunctionsDataGrid.Rows.Count <= 0)
                return;

            if (componentControlType == DeviceControlType.IR)
            {
                TestIrButtonCell tb = (TestIrButtonCell)componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.Rows.Count - 1].Cells[FunctionColumnHeaders.Test.ToString()];
                tb.Enabled = true;
                LearnIrButtonCell ib = (LearnIrButtonCell)componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.Rows.Count - 1].Cells[FunctionColumnHeaders.Learn.ToString()];
                ib.Enabled = true;
            }
        }

        /// <summary>
        /// Wires the Test button of every row to this view's handlers, for IR components only.
        /// </summary>
        private void SubscribeToTestIrEvents()
        {
            if (componentControlType == DeviceControlType.IR)
            {
                foreach (DataGridViewRow dgvRow in componentFunctionsDataGrid.Rows)
                {
                    TestIrButtonCell tb = dgvRow.Cells[FunctionColumnHeaders.Test.ToString()] as TestIrButtonCell;

                    // Removing each handler first is a no-op when it was never attached. This
                    // keeps the method repeatable: calling it again after rows are added leaves
                    // each cell with exactly one subscription per handler instead of stacking
                    // duplicates.
                    tb.StartIr -= new TestIrButtonCell.StartIrHandler(this.StartIrEvent);
                    tb.StopIr -= new TestIrButtonCell.StopIrHandler(this.StopIrEvent);
                    tb.ShowDialog -= new TestIrButtonCell.ShowUserDialog(this.ShowUserDialog);
                    tb.EndDialog -= new TestIrButtonCell.EndUserDialogHandler(this.EndUserDialog);

                    tb.StartIr += new TestIrButtonCell.StartIrHandler(this.StartIrEvent);
                    tb.StopIr += new TestIrButtonCell.StopIrHandler(this.StopIrEvent);
                    tb.ShowDialog += new TestIrButtonCell.ShowUserDialog(this.ShowUserDialog);
                    tb.EndDialog += new TestIrButtonCell.EndUserDialogHandler(this.EndUserDialog);
                }
            }
        }

        /// <summary>
        /// Routes an edit request to the right editor for the current cell. Some columns are edited
        /// in the side panel controls rather than in the grid, and this method moves focus there
        /// instead of starting a grid edit.
        /// </summary>
        private void InitiateEditModeForMyDbFunctionsView()
        {
            // Keeps the name from before the edit in prevFunctionName, but only when a row is
            // selected and the FunctionName cell is current.
            if ((componentFunctionsDataGrid.SelectedRows.Count > 0) && (componentFunctionsDataGrid.CurrentCell.ColumnIndex == componentFunctionsDataGrid.Columns[FunctionColumnHeaders.FunctionName.ToString()].Index))
            {
                this.prevFunctionName = componentFunctionsDataGrid.CurrentCell.Value.ToString();
            }

            switch (this.componentControlType)
            {
                case DeviceControlType.IR:
                    // For IR, the protected code is edited in txtIrCode. The break inside this if
                    // leaves the whole switch, so BeginEdit below is skipped.
                    if (componentFunctionsDataGrid.CurrentCell.ColumnIndex == componentFunctionsDataGrid.Columns[FunctionColumnHeaders.ProtectedCode.ToString()].Index)
                    {
                        txtIrCode.Focus();
                        break;
                    }
                    // The Duration column is edited in the duration group. Focus goes to the
                    // default-duration radio button when it is checked, otherwise to the numeric
                    // duration box.
                    if ((componentFunctionsDataGrid.CurrentCell.ColumnIndex == componentFunctionsDataGrid.Columns[FunctionColumnHeaders.Duration.ToString()].Index))
                    {
                        grpComponentDuration.Select();
                        if (radFunctionDefaultDuration.Checked == true)
                            radFunctionDefaultDuration.Focus();
                        else
                            nudFunctionDuration.Focus();
                        break;
                    }
                    // Reached for any other IR column. The true argument selects the cell's full
                    // contents when editing starts.
                    componentFunctionsDataGrid.BeginEdit(true);
                    break;
                case DeviceControlType.Serial:
                    // Serial mode shows both serial code boxes and hides the IR code box before
                    // focus moves.
                    txtSerialCodeAscii.Visible = true;
                    txtSerialCodeHex.Visible = true;
                    txtIrCode.Visible = false;

                    if ((componentFunctionsDataGrid.CurrentCell.ColumnIndex == componentFunctionsDataGrid.Columns[FunctionColumnHeaders.SerialCode.ToString()].Index))
                    {
                        // The row's SerialCodeType cell decides which of the two boxes gets focus:
                        // an ASCII type focuses the ASCII box, and every other type focuses the
                        // hex box.
                        if (DatabaseAccess.InterpretDbStringSerialCommandType(componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.CurrentCell.RowIndex].Cells[FunctionColumnHeaders.SerialCodeType.ToString()].Value.ToString())
                            == SerialCommandType.Ascii)
                            txtSerialCodeAscii.Focus();
                        else
                            txtSerialCodeHex.Focus();
                    }
                    else if ((componentFunctionsDataGrid.CurrentCell.ColumnIndex == componentFunctionsDataGrid.Columns[FunctionColumnHeaders.RepeatFlag.ToString()].Index))
                    {
                        // Both RepeatFlag and Duration open the wait group. While Send Once is
                        // checked, focus stays on that radio button; otherwise it goes to
                        // radRepeat for the flag, or to nudRepeatInterval for the duration.
                        grpFunctionWait.Select();
                        if (radSendOnce.Checked == true)
                            radSendOnce.Focus();
                        else
                            radRepeat.Focus();
                    }
                    else if (componentFunctionsDataGrid.CurrentCell.ColumnIndex == componentFunctionsDataGrid.Columns[FunctionColumnHeaders.Duration.ToString()].Index)
                    {
                        grpFunctionWait.Select();
                        if (radSendOnce.Checked == true)
                            radSendOnce.Focus();
                        else
                            nudRepeatInterval.Focus();
                    }
                    else if ((componentFunctionsDataGrid.CurrentCell.ColumnIndex == componentFunctionsDataGrid.Columns[FunctionColumnHeaders.FunctionName.ToString()].Index))
                        componentFunctionsDataGrid.BeginEdit(true);
                    // In serial mode, any column that is not matched above gets no edit at all.
                    break;
            }
        }

        /// <summary>
        /// Adds a blank row to the bound table, so the grid shows it at once. The row stays in the
        /// Added state until UpdateComponentFunctions handles it.
        /// </summary>
        private void AddNewFunctionRow()
        {
            DataRow newRow = this.componentFunctionsDataTable.NewRow();
            // Post-decrement: the row takes the counter's current value, and the counter then
            // drops by one. Two calls starting at -1 give -1 and then -2, so new rows in this view
            // get distinct ids.
            newRow[MyDbFunctionHeaders.CodeLinkID.ToString()] = codeLinkIdCounter--;
            newRow[FunctionColumnHeaders.DummyColumn.ToString()] = "1";
            this.componentFunctionsDataTable.Rows.Add(newRow);
            // Turns off the IR Test and Learn buttons on the grid's last row.
            DisableTestAndLearnIrButtonCells();
        }

        /// <summary>
        /// Deletes the current row only when a row is selected and its FunctionName is not empty.
        /// </summary>
        private void DeleteFunctionRow()
        {
            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
                return;
            if (String.IsNullOrEmpty(componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.CurrentRow.Index].Cells[MyDbFunctionHeaders.FunctionName.ToString()].Value.ToString()))
            {
                return;
            }

            // Fetches the DataView the grid is bound to through its CurrencyManager, so a grid row
            // index can serve as a view index. Deleting through the view marks an existing DataRow
            // as Deleted rather than removing it, which lets UpdateComponentFunctions report it
            // later.
            DataView dataView = ((CurrencyManager)componentFunctionsDataGrid.BindingContext[componentFunctionsDataGrid.DataSource,
                                componentFunctionsDataGrid.DataMember]).List as DataView;
            if (componentFunctionsDataGrid.CurrentCell.RowIndex >= 0)
                dataView.Delete(componentFunctionsDataGrid.CurrentCell.RowIndex);
        }

        /// <summary>
        /// Copies the selected row into the table's last row, stamps the copy's name with the time,
        /// then appends a fresh blank row and moves the current cell to the copy. The copy is
        /// placed in the last table row, so that row needs to be free for it.
        /// </summary>
        private void DuplicateFunctionRow()
        {
            
            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
                return;
            if (String.IsNullOrEmpty(componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.SelectedRows[0].Index].Cells[MyDbFunctionHeaders.FunctionName.ToString()].Value.ToString()))
            {
                return;
            }
            
            // The buttons are enabled on the last grid row before it receives the copied function.
            EnableTestAndLearnIrButtonCells();
            DataRowView rowView = componentFunctionsDataGrid.SelectedRows[0].DataBoundItem as DataRowView;
            DataRow row = rowView.Row;

            
            // The target is the table's last row, not a new row. Its values are overwritten in
            // place.
            DataRow newRow = componentFunctionsDataTable.Rows[componentFunctionsDataTable.Rows.Count - 1];

            // The copy gets its own id from the counter, so it never shares the source's
            // CodeLinkId.
            int idCopy = codeLinkIdCounter--;

            

            // Copies every column except the last two, as strings. Any column whose text equals
            // the source's CodeLinkId text, the CodeLinkId column included, is not copied; instead
            // the copy's CodeLinkId is set to idCopy.
            for (int i = 0; i < row.ItemArray.Length - 2; i++)
            {
                if (row[i].ToString() == row[FunctionColumnHeaders.CodeLinkId.ToString()].ToString())
                {
                    newRow[FunctionColumnHeaders.CodeLinkId.ToString()] = idCopy;
                }
                else
                {
                    newRow[i] = row.ItemArray[i].ToString();
                }
            }

            
            // Appends a space and a timestamp to the name: day, short month name, year, 12-hour
            // time with fractional seconds and AM/PM. The copy therefore gets a different name
            // from its source, down to the millisecond.
            DateTime dt = System.DateTime.Now;
            StringBuilder sb = new StringBuilder(newRow[FunctionColumnHeaders.FunctionName.ToString()].ToString());
            sb.Append(dt.ToString(" dd-MMM-yyyy hh:mm:ss:FFF tt"));
            newRow[FunctionColumnHeaders.FunctionName.ToString()] = sb.ToString();

            // When the source is not the last grid row, the grid scrolls so the next row is first
            // on screen and selects that row.
            if (componentFunctionsDataGrid.SelectedRows[0].Index != componentFunctionsDataGrid.Rows.Count - 1)
            {
                componentFunctionsDataGrid.FirstDisplayedScrollingRowIndex = componentFunctionsDataGrid.SelectedRows[0].Index + 1;
                componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.SelectedRows[0].Index + 1].Selected = true;
            }

            // Subscribes all rows, including the filled copy, before AddNewFunctionRow appends
            // another blank row.
            SubscribeToTestIrEvents();
            AddNewFunctionRow();
            // After the new blank row is appended, RowCount - 2 is the row that holds the copy,
            // and its FunctionName cell becomes current.
            componentFunctionsDataGrid.CurrentCell = componentFunctionsDataGrid[componentFunctionsDataGrid.Columns[FunctionColumnHeaders.FunctionName.ToString()].Index, componentFunctionsDataGrid.RowCount - 2];
            componentFunctionsDataGrid.Focus();
        }

        /// <summary>
        /// Sets the sync icon and tooltip of every row from the active project's sync manager. Both
        /// the icon and the tooltip text are written into the bound DataRow, so CellMouseEnter can
        /// restore the tooltip later.
        /// </summary>
        private void MarkOutOfSyncFunction()
        {
            // Without an active project, every row's cell shows the blank image and no status is
            // looked up.
            if (this.databasePane.ActiveProject == null)
            {
                for (int i=0; i<componentFunctionsDataGrid.Rows.Count; i++)
                {
                    componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.OutOfSync.ToString()].Value = this.bmpBlank;
                }
                return;
            }

            // A component id of zero or less gets no status lookup, and the existing icons are
            // left unchanged.
            if (this.currentComponentId <= 0)
                return;

            for (int i=0; i<componentFunctionsDataGrid.Rows.Count; i++)
            {
                Int32 functionCodeLinkID = -1;

                // A row whose CodeLinkId text does not parse as an Int32 is skipped and keeps its
                // current icon.
                if (Int32.TryParse(componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.CodeLinkId.ToString()].Value.ToString(), out functionCodeLinkID))
                {
                    Boolean dataExists = false;
                    Boolean isSynced = true;
                    String outOfSyncMsg = String.Empty;
                    this.databasePane.ActiveProject.DbSyncManager.GetComponentFunctionStatus(this.currentComponentId, functionCodeLinkID, out dataExists, out isSynced, out outOfSyncMsg);

                    DataRowView rowView = componentFunctionsDataGrid.Rows[i].DataBoundItem as DataRowView;
                    DataRow row = rowView.Row;

                    // Three outcomes: no sync data gives a blank icon and an empty tooltip, synced
                    // data gives a check icon, and anything else gives a warning icon with the
                    // sync manager's message as its tooltip.
                    if (dataExists == false)
                    {
                        row[FunctionColumnHeaders.OutOfSync.ToString()] = this.bmpBlank;
                        row[FunctionColumnHeaders.ToolTipText.ToString()] = "";
                        componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.OutOfSync.ToString()].ToolTipText = row[FunctionColumnHeaders.ToolTipText.ToString()].ToString();
                        
                    }
                    else if (isSynced == true)
                    {
                        row[FunctionColumnHeaders.OutOfSync.ToString()] = this.bmpCheck;
                        row[FunctionColumnHeaders.ToolTipText.ToString()] = "";
                        componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.OutOfSync.ToString()].ToolTipText = row[FunctionColumnHeaders.ToolTipText.ToString()].ToString();
                        
                    }
                    else
                    {
                         row[FunctionColumnHeaders.OutOfSync.ToString()] = this.bmpWarning;
                         row[FunctionColumnHeaders.ToolTipText.ToString()] = outOfSyncMsg;
                         componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.OutOfSync.ToString()].ToolTipText = row[FunctionColumnHeaders.ToolTipText.ToString()].ToString();
                         
                    }
                }

            }
        }

        /// <summary>
        /// Flushes the grid's pending edit, then sorts every changed row into the added, deleted or
        /// modified pending table before committing to the database.
        /// </summary>
        private void UpdateComponentFunctions()
        {
            if (this.componentFunctionsDataTable == null)
                return;

            // Ends the current edit so that a value still being typed reaches the DataTable and
            // sets the row's state before the scan.
            componentFunctionsDataGrid.BindingContext[componentFunctionsDataGrid.DataSource].EndCurrentEdit();

            // CurrentRows alone would hide deleted rows, so the Deleted flag is added to include
            // them in the scan.
            foreach (DataRow row in this.componentFunctionsDataTable.Select(null, null, DataViewRowState.CurrentRows | DataViewRowState.Deleted))
            {
                switch (row.RowState)
                {
                    case DataRowState.Added:
                        AddNewFunction(row);
                        break;
                    case DataRowState.Deleted:
                        DeleteFunction(row);
                        break;
                    case DataRowState.Modified:
                        UpdateFunction(row);
                        break;
                    default:
                        break;
                }
                // Resets each row to Unchanged, so a second call does not submit it again. For a
                // Deleted row, AcceptChanges removes it from the table.
                row.AcceptChanges();
            }

            CommitChangesToDatabase();
        }

        /// <summary>
        /// A row with an empty FunctionName is not queued. It still gets AcceptChanges in the
        /// caller, so it will not be offered again.
        /// </summary>
        private Boolean AddNewFunction(DataRow dataRow)
        {
            if (String.IsNullOrEmpty(dataRow[MyDbFunctionHeaders.FunctionName.ToString()].ToString()))
            {
                return false;
            }
            if (!AddRowToFunctionsTable(ref this.addedFunctionsTable, dataRow))
                return false;
            return true;
        }

        private Boolean DeleteFunction(DataRow dataRow)
        {
            // A Deleted row's values cannot be read. RejectChanges restores its original values so
            // they can be copied, and Delete marks it deleted again before the caller accepts
            // that.
            dataRow.RejectChanges();
            Boolean bAdded = AddRowToFunctionsTable(ref this.deletedFunctionsTable, dataRow);
            dataRow.Delete();
            return bAdded;
        }

        private Boolean UpdateFunction(DataRow dataRow)
        {
            if (!AddRowToFunctionsTable(ref this.modifiedFunctionsTable, dataRow))
                return false;
            return true;
        }

        /// <summary>
        /// Converts dataRow's grid values into database form in place, then appends a string copy
        /// of it to dataTable. Passing by ref lets a table created here from the V_FunctionsGrid
        /// schema be stored in the caller's field, such as addedFunctionsTable. It returns false
        /// only when that schema cannot be loaded.
        /// </summary>
        private Boolean AddRowToFunctionsTable
        (
            ref DataTable dataTable,
            DataRow dataRow
        )
        {
            if (dataTable == null)
            {
                if (!this.databaseAccess.GetTableSchema(DatabaseAccess.DatabaseTable.V_FunctionsGrid, out dataTable))
                    return false;
            }

            String strDuration = String.Empty;
            float fDuration = 0;
            float fRS = 0;
            Boolean bRepeatFlag = false;

            // Stamps the row with the current component's id as its SetOfCodesID.
            dataRow[MyDbFunctionHeaders.SetOfCodesID.ToString()] = this.currentComponentId.ToString();

            switch (this.componentControlType)
            {
                case DeviceControlType.IR:
                    // The localized default-duration text becomes the database form of a While
                    // Pressed duration of 0.
                    if (dataRow[FunctionColumnHeaders.Duration.ToString()].ToString() == Program.RM.GetString("Database_DefaultDuration"))
                    {
                        dataRow[FunctionColumnHeaders.Duration.ToString()] = DatabaseAccess.ConvertToDbStringIRDuration(new IrDuration(IrDurationType.WhilePressed, 0));
                    }
                    else
                    {
                        // Any other text is read as seconds and stored as whole milliseconds. For
                        // example, "1.5" gives 1500, and text that does not parse stays 0 and is
                        // stored as "0".
                        strDuration = dataRow[FunctionColumnHeaders.Duration.ToString()].ToString();
                        float.TryParse(strDuration, out fDuration);
                        fDuration = (float)Math.Round((fDuration * 1000));
                        dataRow[FunctionColumnHeaders.Duration.ToString()] = fDuration.ToString();
                    }
                    // An empty IR repeat flag is stored as "0".
                    if (dataRow[FunctionColumnHeaders.RepeatFlag.ToString()].ToString() == "")
                        dataRow[FunctionColumnHeaders.RepeatFlag.ToString()] = "0";
                    break;
                case DeviceControlType.Serial:
                    // Any text other than the no-repeat value, an empty string included, counts as
                    // repeating. A serial function that does not repeat has its duration set to 0
                    // from fRS.
                    bRepeatFlag = InterpretGridRepeatFlag(dataRow[FunctionColumnHeaders.RepeatFlag.ToString()].ToString());
                    dataRow[FunctionColumnHeaders.RepeatFlag.ToString()] = DatabaseAccess.ConvertToDbStringRepeatFlag(bRepeatFlag);
                    if (bRepeatFlag == false)
                        dataRow[FunctionColumnHeaders.Duration.ToString()] = fRS;
                    break;
                default:
                    break;
            }

            DataRow newRow = dataTable.NewRow();
            // Copies by column position, for as many columns as the target schema has. This relies
            // on the grid table's first columns matching the V_FunctionsGrid schema in order.
            for (int i = 0; i < newRow.ItemArray.Length; i++)
            {
                newRow[i] = dataRow.ItemArray[i].ToString();
            }
            dataTable.Rows.Add(newRow);
            // Marks the queued row Unchanged inside the pending table.
            dataTable.AcceptChanges();
            return true;
        }

        //Duration value retrieved from the grid is interpreted as follows if the function is an IR function:
        //default will return a duration type of 'While Pressed' and a value of '0'.
        //if the value in the grid is 0, the function returns a duration type of 'While Pressed' and a value of '0'.
        //if the value in the grid is x, where x > 0, the function returns a duration type of 'duration' and a
        //value of x*1000 milliseconds or a minimum of 10.
        private IrDuration InterpretGridIrDuration
        (
            String strDuration
        )
        {
            IrDuration irDuration = new IrDuration(IrDurationType.WhilePressed, 0);
            // The comparison with the localized default text ignores case.
            if (String.Compare(strDuration, Program.RM.GetString("Database_DefaultDuration"), true) != 0)
            {
                float fDuration;
                if (float.TryParse(strDuration, out fDuration))
                    fDuration = (float)fDuration;
                else
                    fDuration = 0;
                if (fDuration == 0)
                {
                    irDuration.Type = IrDurationType.WhilePressed;
                    return irDuration;
                }
                fDuration = fDuration * 1000;	//duration is in milliseconds for SetOfCodes.
                // For example, "0.005" becomes 5 ms and is raised to 10, while "2" becomes 2000
                // ms. Convert.ToUInt32 rounds any fraction to the nearest whole number.
                if (fDuration < 10)
                    fDuration = 10;
                irDuration.Duration = Convert.ToUInt32(fDuration);
                irDuration.Type = IrDurationType.Duration;
                return irDuration;
            }
            return irDuration;
        }

        /// <summary>
        /// Same rules as InterpretGridIrDuration except that the value is not multiplied by 1000.
        /// The number is taken as it stands and raised to at least 10, so "1500" gives a Duration
        /// of 1500, and "0" or text that does not parse gives While Pressed.
        /// </summary>
        private IrDuration InterpretGridIrDurationForDisplay
            (
            String strDuration
            )
        {
            IrDuration irDuration = new IrDuration(IrDurationType.WhilePressed, 0);
            if (String.Compare(strDuration, Program.RM.GetString("Database_DefaultDuration"), true) != 0)
            {
                float fDuration;
                if (float.TryParse(strDuration, out fDuration))
                    fDuration = (float)fDuration;
                else
                    fDuration = 0;
                if (fDuration == 0)
                {
                    irDuration.Type = IrDurationType.WhilePressed;
                    return irDuration;
                }
                if (fDuration < 10)
                    fDuration = 10;
                irDuration.Duration = Convert.ToUInt32(fDuration);
                irDuration.Type = IrDurationType.Duration;
                return irDuration;
            }
            return irDuration;
        }


        /// <summary>
        /// Returns false only for the localized no-repeat text, compared without case. Every other
        /// string, empty included, means repeat.
        /// </summary>
        private Boolean InterpretGridRepeatFlag(String strRepeat)
        {
            Boolean bFlag = true;
            if (String.Compare(strRepeat, Program.RM.GetString("Database_NoRepeatValue"), true) == 0)
                bFlag = false;
            return bFlag;
        }

        /// <summary>
        /// The localized Send Once text, compared without case, gives a delay of 0. Any other text
        /// is parsed by DatabaseAccess.InterpretDbStringRSDuration.
        /// </summary>
        private UInt32 InterpretGridRepeatDelay(String strDelay)
        {
            UInt32 uiDelay = 0;
            if (String.Compare(strDelay, Program.RM.GetString("Database_SendOnce"), true) != 0)
                uiDelay = DatabaseAccess.InterpretDbStringRSDuration(strDelay);
            return uiDelay;
        }

        /// <summary>
        /// After rows are moved, for example by a re-sort, the grid scrolls back to the row
        /// remembered in currentFunctionRow by LostFocus, and the memory is then cleared so it is
        /// used once.
        /// </summary>
        private void componentFunctionsDataGrid_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            if (e.ListChangedType == System.ComponentModel.ListChangedType.ItemMoved)
            {
                if (this.functionsBindingManager == null)
                    return;
                if (this.currentFunctionRow != null)
                {
                    String[] filterValues = null;
                    filterValues = new String[2] { currentFunctionRow[this.componentFunctionsDataTable.Columns.Count-1].ToString(), currentFunctionRow[FunctionColumnHeaders.FunctionName.ToString()].ToString() };
                    // Find looks up the pair of values from the table's last column and
                    // FunctionName. It needs DefaultView to be sorted on two keys in that order,
                    // and it returns -1 when no row matches, in which case the scroll is left as
                    // it is.
                    Int32 rowIndex = componentFunctionsDataTable.DefaultView.Find(filterValues);
                    if (rowIndex >= 0)
                        componentFunctionsDataGrid.FirstDisplayedScrollingRowIndex = rowIndex;
                    this.currentFunctionRow = null;
                }
            }
        }

        /// <summary>
        /// Remembers the selected row's DataRow, or clears the memory when nothing is selected, for
        /// DataBindingComplete to use.
        /// </summary>
        private void componentFunctionsDataGrid_LostFocus(object sender, EventArgs e)
        {
            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
            {
                this.currentFunctionRow = null;
                return;
            }
            DataRowView rowView = componentFunctionsDataGrid.SelectedRows[0].DataBoundItem as DataRowView;
            this.currentFunctionRow = rowView.Row;
        }

        /// <summary>
        /// Handling this event replaces the grid's default data-error dialog with a plain message
        /// box that shows the exception text.
        /// </summary>
        private void componentFunctionsDataGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
        }

        /// <summary>
        /// Highlights the entered cell in gold with black text, but only when the row has a
        /// CodeLinkId value and the current cell holds a value. The same style object is assigned
        /// to every highlighted cell, so changing its colors changes all of them.
        /// </summary>
        private void componentFunctionsDataGrid_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
                return;

            if (!componentFunctionsDataGrid.Columns.Contains(FunctionColumnHeaders.CodeLinkId.ToString()))
                return;

            
            // Guards against rows that carry no CodeLinkId value.
            Object val = componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.CodeLinkId.ToString()].Value;
            if (val != null)
            {
                if (componentFunctionsDataGrid.CurrentCell.Value != null)
                {
                    
                    dgvCellStyleSelected.SelectionBackColor = Color.Gold;
                    dgvCellStyleSelected.SelectionForeColor = Color.Black;
                    componentFunctionsDataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Style = dgvCellStyleSelected;
                }
                
            }
        }

        /// <summary>
        /// Refreshes the OutOfSync cell's tooltip from the row's stored ToolTipText each time the
        /// mouse enters it. A row index of -1 is the header row and is ignored.
        /// </summary>
        private void componentFunctionsDataGrid_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == -1)
                return;
            if (componentFunctionsDataGrid.Rows[e.RowIndex] != null)
            {
                DataRowView rowView = componentFunctionsDataGrid.Rows[e.RowIndex].DataBoundItem as DataRowView;
                if (rowView != null)
                {
                    DataRow row = rowView.Row;

                    if ((componentFunctionsDataGrid.Columns[FunctionColumnHeaders.OutOfSync.ToString()] != null)
                        && (componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.OutOfSync.ToString()] != null)
                        && (row[FunctionColumnHeaders.ToolTipText.ToString()] != null)
                        && (e.ColumnIndex == componentFunctionsDataGrid.Columns[FunctionColumnHeaders.OutOfSync.ToString()].Index))
                    {
                        componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.OutOfSync.ToString()].ToolTipText = row[FunctionColumnHeaders.ToolTipText.ToString()].ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Ends any edit in progress first so the typed value is committed. It then puts the shared
        /// unselected style, with the system highlight colors, back on the cell being left.
        /// </summary>
        private void componentFunctionsDataGrid_CellLeave(object sender, DataGridViewCellEventArgs e)
        {
            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
                return;

            if (!componentFunctionsDataGrid.Columns.Contains(FunctionColumnHeaders.CodeLinkId.ToString()))
                return;

            
            if (componentFunctionsDataGrid.IsCurrentCellInEditMode)
            {
                componentFunctionsDataGrid.EndEdit();
            }
            Object val = componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.CodeLinkId.ToString()].Value;
            if (val != null)
            {
                dgvCellStyleNotSelected.SelectionForeColor = Color.White;
                dgvCellStyleNotSelected.SelectionBackColor = SystemColors.Highlight;
                componentFunctionsDataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Style = dgvCellStyleNotSelected;
            }
            
        }
        
        private void componentFunctionsDataGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            

            // The grid's last row is left unformatted.
            if (componentFunctionsDataGrid.Rows.Count > 0 && e.RowIndex == componentFunctionsDataGrid.Rows.Count - 1)
                return;

            if (componentFunctionsDataGrid.CurrentCell != null)
            {
                if (componentFunctionsDataGrid.Columns[e.ColumnIndex].Name == FunctionColumnHeaders.ProtectedCode.ToString())
                {
                    // In the ProtectedCode column, a protected row shows the localized placeholder
                    // text instead of its code, and any other row shows its IrCode value. A null
                    // IsRCSCode leaves the value as it is.
                    if (componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.IsRCSCode.ToString()].Value == null)
                        return;

                    Boolean bProtect = DatabaseAccess.InterpretDbStringProtected
                        (componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.IsRCSCode.ToString()].Value.ToString());
                    if (bProtect)
                    {
                        e.Value = Program.RM.GetString("Database_DefaultProtectedCode");
                        e.FormattingApplied = true;
                        return;
                    }
                    else
                    {
                        e.Value =
                        componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.IrCode.ToString()].Value;
                    }
                }
            }
        }

        /// <summary>
        /// Handles clicks in two button-like columns. Clicks in header rows (index below 0) are
        /// ignored.
        /// </summary>
        private void componentFunctionsDataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {

            if (e.RowIndex < 0)
                return;

            if (componentFunctionsDataGrid.Columns[e.ColumnIndex].Name == FunctionColumnHeaders.Learn.ToString())
            {
                // A Learn click does anything only when that row's Learn button is enabled. It
                // clears txtResult first, then starts learning when a row is selected.
                if ((componentFunctionsDataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex] as LearnIrButtonCell).Enabled == true)
                {
                    txtResult.Text = "";
                    if (componentFunctionsDataGrid.SelectedRows.Count > 0)
                    {
                        InitiateLearn(false);
                    }
                }
            }

            if (componentFunctionsDataGrid.Columns[e.ColumnIndex].Name == FunctionColumnHeaders.OutOfSync.ToString())
            {
                if (this.databasePane.ActiveProject == null)
                    return;

                // The conflict dialog is created on first use and reused after that. It is shown
                // only when ShowConflictFunction accepts the current row.
                if (this.conflictResolution == null)
                    this.conflictResolution = new ConflictResolution(this, this.databasePane.ActiveProject.DbSyncManager);

                if (ShowConflictFunction(componentFunctionsDataGrid.CurrentRow.Index))
                {
                    this.conflictResolution.ShowDialog();
                }
            }
        }
    }
}
