/*
 * Drives the function-details side of the My Database view: the grid that lists a component's
 * functions and the IR or serial controls that edit the selected function. Selecting a row runs
 * DisplayValuesOfFunction, which copies that row's values into the controls while the shared
 * initializingControls flag is raised, so the controls' change handlers do not write those values
 * back. After loading, each control change writes into the selected row's bound DataRow and then
 * calls SetTemporarySyncStatus, returning focus to the control when that result is positive. Grid
 * edit handlers trim or restore function names and pass finished names to HandleAddFunction.
 * Buttons open RC56MMDialog, start a learn, switch panes or copy the component into the active
 * project.
 */
using System;
using System.Text;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using System.Xml.Serialization;

using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;
using Zentevik.Pronto.Editor.Communication;
using Zentevik.Pronto.Editor.DbInterfaces;

namespace Zentevik.Pronto.Editor.Framework
{
    #region "MyDatabaseView"

    /// <summary>
    /// Visualizing the My Database list
    /// </summary>
    public partial class MyDatabaseView : Zentevik.Pronto.Controls.CustomTabPage
    {

        #region event handlers

        /// <summary>
        /// Normalises the function name after an edit, then, if the current cell is the name column
        /// and holds text, marks the selected row and calls HandleAddFunction. The CodeLinkId cell
        /// decides what happens to a blank name: a positive id restores prevFunctionName, and a
        /// negative id stores an empty string. In both cases a non-blank name is stored trimmed, so
        /// "  Power " becomes "Power". An id that does not parse, or equals zero, leaves the name
        /// exactly as typed.
        /// </summary>
        private void componentFunctionsDataGrid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // There is nothing to normalise until the functions table has been loaded.
            if (componentFunctionsDataTable == null)
            {
                return;
            }

            int codeLinkId;
            // The CodeLinkId and FunctionName cells are read with ToString, so both must hold a
            // value when an edit ends.
            bool linkIdParsed = int.TryParse(componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.CodeLinkId.ToString()].Value.ToString(), out codeLinkId);

            if (linkIdParsed && codeLinkId > 0)
            {
                if (string.IsNullOrEmpty(componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.FunctionName.ToString()].Value.ToString().Trim()))
                {
                    // A positive id refers to an existing function, so a blanked name falls back
                    // to prevFunctionName. That field is then cleared so the same saved name
                    // cannot be applied to another row.
                    componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.FunctionName.ToString()].Value = prevFunctionName;
                    prevFunctionName = "";
                }
                else
                {
                    componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.FunctionName.ToString()].Value =
                        componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.FunctionName.ToString()].Value.ToString().Trim();
                }
            }
            else if (linkIdParsed && codeLinkId < 0)
            {
                if (string.IsNullOrEmpty(componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.FunctionName.ToString()].Value.ToString().Trim()))
                {
                    // With a negative id, an all-blank name collapses to an empty string, which
                    // makes the emptiness check below return early.
                    componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.FunctionName.ToString()].Value = string.Empty;
                }
                else
                {
                    componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.FunctionName.ToString()].Value =
                        componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.FunctionName.ToString()].Value.ToString().Trim();
                }
            }

            // Commits any edit that is still open, so the current cell value read below is final.
            if (componentFunctionsDataGrid.IsCurrentCellInEditMode)
            {
                componentFunctionsDataGrid.EndEdit();
            }

            // Only a finished edit in the name column, found here through MyDbFunctionHeaders,
            // goes on to add a function.
            if (componentFunctionsDataGrid.CurrentCell.ColumnIndex ==
                componentFunctionsDataGrid.Columns[MyDbFunctionHeaders.FunctionName.ToString()].Index)
            {
                if (string.IsNullOrEmpty(componentFunctionsDataGrid.CurrentCell.Value.ToString()))
                {
                    return;
                }

                if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
                {
                    return;
                }
                // The row that gets marked is the first selected row, taken from the grid's
                // selection rather than from e.RowIndex.
                DataRowView drv = componentFunctionsDataGrid.SelectedRows[0].DataBoundItem as DataRowView;
                DataRow currentRow = drv.Row;

                // DummyColumn is set to "0" on the bound row before HandleAddFunction runs.
                currentRow[FunctionColumnHeaders.DummyColumn.ToString()] = "0";

                HandleAddFunction();
            }
        }

        /// <summary>
        /// Attaches the key handler only when the cell being edited is the function-name column,
        /// which is identified by comparing header text with the StringEnum value.
        /// </summary>
        private void componentFunctionsDataGrid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (componentFunctionsDataGrid.CurrentCell.OwningColumn.HeaderText !=
                StringEnum.GetStringValue(FunctionColumnHeaders.FunctionName))
            {
                return;
            }

            // Verify that the cell being edited is the correct type.
            DataGridViewTextBoxEditingControl dataGridViewTextBoxEditngControl = e.Control as DataGridViewTextBoxEditingControl;

            // Only a text box editor can carry the name key handling; any other editor is left
            // untouched.
            if (dataGridViewTextBoxEditngControl == null)
            {
                return;
            }

            // The grid can hand back the same editing control for later edits, so detaching first
            // keeps a single subscription and stops the key handler from running more than once
            // per key press.
            dataGridViewTextBoxEditngControl.PreviewKeyDown -= FunctionNameTextBox_PreviewKeyDown;
            dataGridViewTextBoxEditngControl.PreviewKeyDown += FunctionNameTextBox_PreviewKeyDown;
        }

        private void componentFunctionsDataGrid_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Clicks at or above the header height, or made while myDbDataGrid has no current
            // cell, do not start editing.
            if (e.Location.Y <= myDbDataGrid.ColumnHeadersHeight ||
                myDbDataGrid.CurrentCell == null)
            {
                return;
            }

            InitiateEditModeForMyDbFunctionsView();
        }

        private void componentFunctionsDataGrid_MouseLeave(object sender, EventArgs e)
        {
            // Moving the mouse off the grid commits a pending edit, which raises CellEndEdit and
            // its name normalisation.
            if (componentFunctionsDataGrid.IsCurrentCellInEditMode)
            {
                componentFunctionsDataGrid.EndEdit();
            }
        }

        private void componentFunctionsDataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (componentFunctionsDataGrid.CurrentCell == null)
            {
                return;
            }

            // Return and F2 both start editing and are marked handled, so the grid does not also
            // act on the key. Delete removes the row through DeleteFunctionRow and is not marked
            // handled.
            switch (e.KeyCode)
            {
                case Keys.Return:
                case Keys.F2:
                    InitiateEditModeForMyDbFunctionsView();
                    e.Handled = true;
                    break;

                case Keys.Delete:
                    DeleteFunctionRow();
                    break;
            }
        }

        private void componentFunctionsDataGrid_SelectionChanged(object sender, EventArgs e)
        {
            // Selection changes raised while the grid is being filled are ignored, so the controls
            // are not loaded row by row during the fill.
            if (functionGridLoading)
            {
                return;
            }

            // get out if no rows are selected.
            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
            {
                // When nothing is selected, currentFunction is cleared so later actions do not use
                // a function from an earlier selection.
                this.currentFunction = null;
                return;
            }

            // Only the first selected row is displayed.
            this.DisplayValuesOfFunction(componentFunctionsDataGrid.SelectedRows[0].Index);
        }

        #endregion

        /// <summary>
        /// Displays values of function based on Row index
        /// </summary>
        private void DisplayValuesOfFunction(int rowindex)
        {
            // Raised for the whole fill. Every control handler below that writes to the row checks
            // this flag, so values loaded here are not written back and do not call
            // SetTemporarySyncStatus.
            initializingControls = true;

            DataRowView drv = componentFunctionsDataGrid.Rows[rowindex].DataBoundItem as DataRowView;
            DataRow currentRow = drv.Row;

            // Only IR and Serial components fill controls; for any other type, only the txtResult
            // handling at the end runs.
            switch (this.componentControlType)
            {
                case DeviceControlType.IR:
                    // currentFunction is reset on every display and set again only when the row
                    // has a numeric CodeLinkId, a name and an active project.
                    this.currentFunction = null;

                    if (currentRow[FunctionColumnHeaders.CodeLinkId.ToString()] != null)
                    {
                        int codeLinkId = -1;
                        bool intConvert = int.TryParse(currentRow[FunctionColumnHeaders.CodeLinkId.ToString()].ToString(), out codeLinkId);

                        // A row without a numeric id or without a name counts as blank. The
                        // default duration is selected, the IR code is cleared and break skips the
                        // rest of the IR loading.
                        if ((!intConvert) || (string.IsNullOrEmpty(currentRow[FunctionColumnHeaders.FunctionName.ToString()].ToString())))
                        {
                            radFunctionDefaultDuration.Checked = true;
                            txtIrCode.Text = "";
                            break;
                        }

                        if (databasePane.ActiveProject != null)
                        {
                            this.currentFunction = databasePane.ActiveProject.DbSyncManager.GetFunctionFromProject(currentComponentId, codeLinkId);
                        }
                    }

                    // A code flagged as protected is displayed with SetToProtectedCode instead of
                    // its text.
                    if (DatabaseAccess.InterpretDbStringProtected(currentRow[FunctionColumnHeaders.IsRCSCode.ToString()].ToString()))
                    {
                        txtIrCode.SetToProtectedCode();
                    }
                    else if (currentRow[FunctionColumnHeaders.IrCode.ToString()] != null)
                    {
                        txtIrCode.Text = currentRow[FunctionColumnHeaders.IrCode.ToString()].ToString();
                    }

                    // InterpretGridIrDuration turns the Duration cell text into a type and a
                    // number. A WhilePressed type selects the default radio and disables the
                    // numeric box.
                    IrDuration durationInterpreted =
                        InterpretGridIrDuration(currentRow[FunctionColumnHeaders.Duration.ToString()].ToString());

                    if (durationInterpreted.Type == IrDurationType.WhilePressed)
                    {
                        radFunctionDefaultDuration.Checked = true;
                        nudFunctionDuration.Enabled = false;
                    }
                    else
                    {
                        radFunctionMinimumDuration.Checked = true;
                        nudFunctionDuration.Enabled = true;

                        if (durationInterpreted.Duration != 0)
                        {
                            // The stored duration is divided by 1000 for display, so a stored 1500
                            // appears as 1.5. A zero duration leaves the box value as it was.
                            nudFunctionDuration.Value = Convert.ToDecimal((float)durationInterpreted.Duration / 1000f);
                        }

                        // If the box still shows no text, the raw Duration cell text is put into
                        // it.
                        if (string.IsNullOrEmpty(nudFunctionDuration.Text))
                        {
                            nudFunctionDuration.Text = currentRow[FunctionColumnHeaders.Duration.ToString()].ToString();
                        }
                    }
                    break;

                case DeviceControlType.Serial:
                    this.currentFunction = null;

                    if (currentRow[FunctionColumnHeaders.CodeLinkId.ToString()] != null)
                    {
                        int codeLinkId = -1;
                        bool intConvert = int.TryParse(currentRow[FunctionColumnHeaders.CodeLinkId.ToString()].ToString(), out codeLinkId);

                        if ((!intConvert) || (string.IsNullOrEmpty(currentRow[FunctionColumnHeaders.FunctionName.ToString()].ToString())))
                        {
                            // For a blank serial row, a mode the user has already chosen is kept,
                            // with Hex as the fallback. Both code boxes are cleared and send once
                            // is selected.
                            if (!radSerialHex.Checked && !radSerialAscii.Checked)
                            {
                                radSerialHex.Checked = true;
                            }

                            txtSerialCodeHex.Text = "";
                            txtSerialCodeAscii.Text = "";
                            radSendOnce.Checked = true;
                            break;
                        }

                        if (databasePane.ActiveProject != null)
                        {
                            this.currentFunction = databasePane.ActiveProject.DbSyncManager.GetFunctionFromProject(currentComponentId, codeLinkId);
                        }
                    }

                    // The stored type decides which box receives the code. The other box is
                    // cleared, so only one box holds a value after loading.
                    SerialCommandType serialCodeType =
                        DatabaseAccess.InterpretDbStringSerialCommandType(currentRow[FunctionColumnHeaders.SerialCodeType.ToString()].ToString());

                    if (serialCodeType == SerialCommandType.Ascii)
                    {
                        radSerialAscii.Checked = true;

                        // In Ascii mode the code comes from the selected row's grid cell, while
                        // Hex reads it from the DataRow. Both show empty text when the value is
                        // null.
                        if (componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.SelectedRows[0].Index].
                            Cells[FunctionColumnHeaders.SerialCode.ToString()].Value != null)
                        {
                            txtSerialCodeAscii.Text = componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.SelectedRows[0].Index].
                                                                                                        Cells[FunctionColumnHeaders.SerialCode.ToString()].Value.ToString();
                        }
                        else
                        {
                            txtSerialCodeAscii.Text = "";
                        }
                        txtSerialCodeHex.Text = "";
                    }
                    else
                    {
                        radSerialHex.Checked = true;

                        if (currentRow[FunctionColumnHeaders.SerialCode.ToString()] != null)
                        {
                            txtSerialCodeHex.Text = currentRow[FunctionColumnHeaders.SerialCode.ToString()].ToString();
                        }
                        else
                        {
                            txtSerialCodeHex.Text = "";
                        }
                        txtSerialCodeAscii.Text = "";
                    }

                    // RepeatFlag is interpreted from its cell text. False disables the interval
                    // box and selects send once.
                    if (currentRow[FunctionColumnHeaders.RepeatFlag.ToString()] != null)
                    {
                        bool repeatFlag = InterpretGridRepeatFlag(currentRow[FunctionColumnHeaders.RepeatFlag.ToString()].ToString());

                        if (!repeatFlag)
                        {
                            nudRepeatInterval.Enabled = false;
                            radSendOnce.Checked = true;
                        }
                        else
                        {
                            // For a repeating command, the Duration column holds the interval. It
                            // is parsed with the invariant culture, so "0.5" reads the same in
                            // every locale.
                            string repeatValue = currentRow[FunctionColumnHeaders.Duration.ToString()].ToString();
                            try
                            {
                                nudRepeatInterval.Value = decimal.Parse(repeatValue, System.Globalization.CultureInfo.InvariantCulture);
                            }
                            catch (Exception exception)
                            {
                                // An interval that cannot be parsed produces an error message and
                                // a log entry. The box keeps its previous value and loading
                                // continues.
                                MessageBox.Show("We have encountered a problem with your My Database which contains invalid data.\nPlease go to the FAQ section on our website www.support.example and\nlook for Database issue on the Pronto Professional 2 section.",
                                                Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                Log.Exception(exception);
                            }

                            // If the box text is empty, the raw Duration text is shown instead, as
                            // in the IR branch.
                            if (string.IsNullOrEmpty(nudRepeatInterval.Text))
                            {
                                nudRepeatInterval.Text = currentRow[FunctionColumnHeaders.Duration.ToString()].ToString();
                            }

                            radRepeat.Checked = true;
                        }
                    }
                    break;
            }

            // operationBeforeSelection works once: when it is set, txtResult keeps its text for
            // this one selection and the flag is cleared. Otherwise the result box is emptied.
            if (operationBeforeSelection)
            {
                operationBeforeSelection = false;
            }
            else
            {
                txtResult.Text = "";
            }

            // Lowered last, so the change handlers start writing to the row again only after every
            // control has been filled.
            initializingControls = false;
        }

        /// <summary>
        /// Handles Return in the name editor. It commits the edit, appends a row when the last row
        /// was named, and then moves editing to the next row's name cell. For example, with five
        /// rows, naming "Mute" at index 4 calls AddNewFunctionRow; if that makes six rows, index 5
        /// becomes current and enters edit mode. An empty name on the last row adds nothing and
        /// moves nowhere.
        /// </summary>
        private void FunctionNameTextBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    componentFunctionsDataGrid.EndEdit();

                    int currentRowIndex = componentFunctionsDataGrid.SelectedRows[0].Index;

                    if (currentRowIndex == componentFunctionsDataGrid.RowCount - 1)
                    {
                        if (componentFunctionsDataGrid.CurrentCell.Value.ToString() != string.Empty)
                        {
                            AddNewFunctionRow();
                        }
                    }

                    // This check runs after any append, so it covers both a newly added row and an
                    // existing next row.
                    if (currentRowIndex < componentFunctionsDataGrid.RowCount - 1)
                    {
                        componentFunctionsDataGrid.Rows[currentRowIndex + 1].Selected = true;
                        componentFunctionsDataGrid.CurrentCell = componentFunctionsDataGrid[componentFunctionsDataGrid.Columns[FunctionColumnHeaders.FunctionName.ToString()].Index, currentRowIndex + 1];
                        componentFunctionsDataGrid.Focus();
                        InitiateEditModeForMyDbFunctionsView();
                    }

                    break;
            }
        }

        /// <summary>
        /// Stores typed IR text in the selected row as an unprotected code. The loading flag, an
        /// empty selection or a protected display format stop the write, so a protected code is
        /// never stored back as plain text.
        /// </summary>
        private void txtIrCode_TextChanged(object sender, EventArgs e)
        {
            if (initializingControls)
            {
                return;
            }

            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            if (txtIrCode.IrFormat == IrFormat.Protected)
            {
                return;
            }

            DataRowView drv = componentFunctionsDataGrid.SelectedRows[0].DataBoundItem as DataRowView;
            DataRow currentRow = drv.Row;

            // Clears the protected flag, stores the text in IrCode and copies it to the grid's
            // ProtectedCode cell, so the grid shows the new code.
            currentRow[FunctionColumnHeaders.IsRCSCode.ToString()] = DatabaseAccess.ConvertToDbStringProtected(false);
            currentRow[FunctionColumnHeaders.IrCode.ToString()] = txtIrCode.Text;
            componentFunctionsDataGrid.SelectedRows[0].Cells[FunctionColumnHeaders.ProtectedCode.ToString()].Value = txtIrCode.Text;

            // we check the sync here so we're sure the record is there
            if (SetTemporarySyncStatus(componentFunctionsDataGrid.SelectedRows[0].Index) > 0)
            {
                txtIrCode.Focus();
            }
        }

        /// <summary>
        /// Switching to Ascii enables the Ascii box and delimiter button and disables the Hex box,
        /// even while loading. After loading, a row that is already Ascii has its stored code
        /// reloaded into the box. Any other row is converted: the trimmed Ascii box text becomes
        /// SerialCode and the type becomes Ascii, so the Hex code does not carry over.
        /// </summary>
        private void radSerialAscii_CheckedChanged(object sender, EventArgs e)
        {
            if (!(sender as RadioButton).Checked)
            {
                return;
            }

            txtSerialCodeHex.Enabled = false;
            txtSerialCodeAscii.Enabled = true;
            btnAsciiLimiters.Enabled = true;

            if (initializingControls)
            {
                return;
            }

            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            // A row with no SerialCodeType value is left unchanged, although the box enabling
            // above has already happened.
            if (componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.SelectedRows[0].Index].Cells[FunctionColumnHeaders.SerialCodeType.ToString()].Value == null)
            {
                return;
            }

            string serialCodeType = componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.SelectedRows[0].Index].Cells[FunctionColumnHeaders.SerialCodeType.ToString()].Value.ToString();

            SerialCommandType serialCodeTypeInterpreted = DatabaseAccess.InterpretDbStringSerialCommandType(serialCodeType);

            if (serialCodeTypeInterpreted == SerialCommandType.Ascii)
            {
                txtSerialCodeAscii.Text = componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.SelectedRows[0].Index].Cells[FunctionColumnHeaders.SerialCode.ToString()].Value.ToString();
            }
            else
            {
                DataRowView drv = componentFunctionsDataGrid.SelectedRows[0].DataBoundItem as DataRowView;
                DataRow currentRow = drv.Row;

                currentRow[FunctionColumnHeaders.SerialCode.ToString()] = txtSerialCodeAscii.Text.Trim();
                currentRow[FunctionColumnHeaders.SerialCodeType.ToString()] = DatabaseAccess.ConvertToDbStringSerialCommandType(SerialCommandType.Ascii);
            }

            // we check the sync here so we're sure the record is there
            if (SetTemporarySyncStatus(componentFunctionsDataGrid.SelectedRows[0].Index) > 0)
            {
                radSerialAscii.Focus();
            }

        }

        /// <summary>
        /// Mirrors the Ascii handler for Hex. A row that is already Hex reloads its code; otherwise
        /// the Hex box text is stored untrimmed and the type becomes Hex.
        /// </summary>
        private void radSerialHex_CheckedChanged(object sender, EventArgs e)
        {
            if (!(sender as RadioButton).Checked)
            {
                return;
            }

            txtSerialCodeHex.Enabled = true;
            txtSerialCodeAscii.Enabled = false;
            btnAsciiLimiters.Enabled = false;

            if (initializingControls)
            {
                return;
            }

            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
            {
                return;
            }
            if (componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.SelectedRows[0].Index].Cells[FunctionColumnHeaders.SerialCodeType.ToString()].Value == null)
            {
                return;
            }
            string serialCodeType = componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.SelectedRows[0].Index].Cells[FunctionColumnHeaders.SerialCodeType.ToString()].Value.ToString();

            SerialCommandType serialCodeTypeInterpreted = DatabaseAccess.InterpretDbStringSerialCommandType(serialCodeType);
            if (serialCodeTypeInterpreted == SerialCommandType.Hex)
            {
                txtSerialCodeHex.Text = componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.SelectedRows[0].Index].Cells[FunctionColumnHeaders.SerialCode.ToString()].Value.ToString();
            }
            else
            {
                DataRowView drv = componentFunctionsDataGrid.SelectedRows[0].DataBoundItem as DataRowView;
                DataRow currentRow = drv.Row;

                currentRow[FunctionColumnHeaders.SerialCode.ToString()] = txtSerialCodeHex.Text;
                currentRow[FunctionColumnHeaders.SerialCodeType.ToString()] = DatabaseAccess.ConvertToDbStringSerialCommandType(SerialCommandType.Hex);
            }


            // we check the sync here so we're sure the record is there
            if (SetTemporarySyncStatus(componentFunctionsDataGrid.SelectedRows[0].Index) > 0)
            {
                radSerialHex.Focus();
            }
        }

        /// <summary>
        /// Each Ascii text change is stored trimmed in SerialCode. The type column is not changed
        /// here; the Ascii radio handler sets it.
        /// </summary>
        private void txtSerialCodeAscii_TextChanged(object sender, EventArgs e)
        {
            if (initializingControls)
            {
                return;
            }

            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            DataRowView drv = componentFunctionsDataGrid.SelectedRows[0].DataBoundItem as DataRowView;
            DataRow currentRow = drv.Row;

            currentRow[FunctionColumnHeaders.SerialCode.ToString()] = txtSerialCodeAscii.Text.Trim();

            // we check the sync here so we're sure the record is there
            if (SetTemporarySyncStatus(componentFunctionsDataGrid.SelectedRows[0].Index) > 0)
            {
                txtSerialCodeAscii.Focus();
            }
        }

        /// <summary>
        /// Hex text is stored exactly as typed, without trimming, unlike the Ascii box.
        /// </summary>
        private void txtSerialCodeHex_TextChanged(object sender, EventArgs e)
        {
            if (initializingControls)
            {
                return;
            }

            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            DataRowView drv = componentFunctionsDataGrid.SelectedRows[0].DataBoundItem as DataRowView;
            DataRow currentRow = drv.Row;

            currentRow[FunctionColumnHeaders.SerialCode.ToString()] = txtSerialCodeHex.Text;

            // we check the sync here so we're sure the record is there
            if (SetTemporarySyncStatus(componentFunctionsDataGrid.SelectedRows[0].Index) > 0)
            {
                txtSerialCodeHex.Focus();
            }
        }

        /// <summary>
        /// Shows the delimiter menu just below the button. The button's location is relative to
        /// grpSerialCommand, so it is converted to screen coordinates and moved down by the
        /// button's height.
        /// </summary>
        private void btnAsciiLimiters_Click(object sender, EventArgs e)
        {
            Point location = btnAsciiLimiters.Location;

            location = grpSerialCommand.PointToScreen(location);
            location.Y += btnAsciiLimiters.Height;
            this.serialDelimitersStrip.Show(location);
        }

        /// <summary>
        /// Checking the minimum-duration radio always enables the numeric box. For IR components
        /// after loading, it stores the box's current value in the Duration column.
        /// </summary>
        private void radFunctionMinimumDuration_CheckedChanged(object sender, EventArgs e)
        {
            if (!(sender as RadioButton).Checked)
            {
                return;
            }

            nudFunctionDuration.Enabled = true;

            if (initializingControls)
            {
                return;
            }

            if (this.componentControlType != DeviceControlType.IR)
            {
                return;
            }

            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            DataRowView drv = componentFunctionsDataGrid.SelectedRows[0].DataBoundItem as DataRowView;
            DataRow currentRow = drv.Row;

            currentRow[FunctionColumnHeaders.Duration.ToString()] = nudFunctionDuration.Value;

            // we check the sync here so we're sure the record is there
            if (SetTemporarySyncStatus(componentFunctionsDataGrid.SelectedRows[0].Index) > 0)
            {
                radFunctionMinimumDuration.Focus();
            }
        }

        /// <summary>
        /// Checking the default-duration radio always disables the numeric box. For IR components
        /// after loading, it stores the Database_DefaultDuration resource string in the Duration
        /// column instead of a number.
        /// </summary>
        private void radFunctionDefaultDuration_CheckedChanged(object sender, EventArgs e)
        {
            if (!(sender as RadioButton).Checked)
            {
                return;
            }

            nudFunctionDuration.Enabled = false;

            if (initializingControls)
            {
                return;
            }

            if (this.componentControlType != DeviceControlType.IR)
            {
                return;
            }

            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            DataRowView drv = componentFunctionsDataGrid.SelectedRows[0].DataBoundItem as DataRowView;
            DataRow currentRow = drv.Row;

            currentRow[FunctionColumnHeaders.Duration.ToString()] = Program.RM.GetString("Database_DefaultDuration");

            // we check the sync here so we're sure the record is there
            if (SetTemporarySyncStatus(componentFunctionsDataGrid.SelectedRows[0].Index) > 0)
            {
                radFunctionDefaultDuration.Focus();
            }
        }

        /// <summary>
        /// If the user leaves the box with empty text, the row's Duration cell text is put back, so
        /// the box never stays blank.
        /// </summary>
        private void nudFunctionDuration_LostFocus(object sender, EventArgs e)
        {
            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            if (string.IsNullOrEmpty(nudFunctionDuration.Text))
            {
                nudFunctionDuration.Text = componentFunctionsDataGrid.SelectedRows[0].Cells[FunctionColumnHeaders.Duration.ToString()].Value.ToString();
            }
        }

        /// <summary>
        /// After loading, every value change on an IR component writes the new duration into the
        /// selected row.
        /// </summary>
        private void nudFunctionDuration_ValueChanged(object sender, EventArgs e)
        {
            if (initializingControls)
            {
                return;
            }

            if (this.componentControlType != DeviceControlType.IR)
            {
                return;
            }

            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            DataRowView drv = componentFunctionsDataGrid.SelectedRows[0].DataBoundItem as DataRowView;
            DataRow currentRow = drv.Row;

            currentRow[FunctionColumnHeaders.Duration.ToString()] = nudFunctionDuration.Value;

            // we check the sync here so we're sure the record is there
            if (SetTemporarySyncStatus(componentFunctionsDataGrid.SelectedRows[0].Index) > 0)
            {
                nudFunctionDuration.Focus();
            }
        }

        /// <summary>
        /// Requires a selected row with a non-empty name. The dialog opens in RC56 mode, and on OK
        /// GetDefinedIR fills the basicIrCode field, which the RCMM button shares. Setting
        /// txtIrCode.Text then raises txtIrCode_TextChanged, which stores the code in the row.
        /// </summary>
        private void btnRC56_Click(object sender, EventArgs e)
        {
            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            if (componentFunctionsDataGrid.SelectedRows[0].Cells[FunctionColumnHeaders.FunctionName.ToString()].Value == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(
                    componentFunctionsDataGrid.SelectedRows[0].Cells[FunctionColumnHeaders.FunctionName.ToString()].Value.ToString()))
            {
                return;
            }

            RC56MMDialog rcDialog = new RC56MMDialog(RC56MMDialog.RCMode.RC56);

            if (rcDialog.ShowDialog() == DialogResult.OK)
            {
                string fName = null;

                if (rcDialog.GetDefinedIR(out fName, ref basicIrCode))
                {
                    txtIrCode.Text = basicIrCode.ToString();
                }
            }
        }

        /// <summary>
        /// Same flow as the RC56 button, with the dialog opened in RCMM mode.
        /// </summary>
        private void btnRCMM_Click(object sender, EventArgs e)
        {
            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            if (componentFunctionsDataGrid.SelectedRows[0].Cells[FunctionColumnHeaders.FunctionName.ToString()].Value == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(
                    componentFunctionsDataGrid.SelectedRows[0].Cells[FunctionColumnHeaders.FunctionName.ToString()].Value.ToString()))
            {
                return;
            }

            RC56MMDialog rcDialog = new RC56MMDialog(RC56MMDialog.RCMode.RCMM);

            if (rcDialog.ShowDialog() == DialogResult.OK)
            {
                string fName = null;

                if (rcDialog.GetDefinedIR(out fName, ref basicIrCode))
                {
                    txtIrCode.Text = basicIrCode.ToString();
                }
            }
        }

        /// <summary>
        /// Carry out the MyDatabase Function Learn.
        /// </summary>
        private void btnFastLearn_Click(object sender, EventArgs e)
        {
            // Applies the same selected-row and non-empty-name checks as the RC dialogs, so
            // InitiateLearn(true) runs only for a named function.
            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            if (componentFunctionsDataGrid.SelectedRows[0].Cells[FunctionColumnHeaders.FunctionName.ToString()].Value == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(
                    componentFunctionsDataGrid.SelectedRows[0].Cells[FunctionColumnHeaders.FunctionName.ToString()].Value.ToString()))
            {
                return;
            }

            InitiateLearn(true);

        }

        /// <summary>
        /// Checking send once always disables the interval box. For serial components after
        /// loading, it stores the no-repeat and send-once resource strings in RepeatFlag and
        /// Duration.
        /// </summary>
        private void radSendOnce_CheckedChanged(object sender, EventArgs e)
        {
            if (!(sender as RadioButton).Checked)
            {
                return;
            }

            nudRepeatInterval.Enabled = false;

            if (initializingControls)
            {
                return;
            }

            if (this.componentControlType != DeviceControlType.Serial)
            {
                return;
            }

            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            DataRowView drv = componentFunctionsDataGrid.SelectedRows[0].DataBoundItem as DataRowView;
            DataRow currentRow = drv.Row;

            currentRow[FunctionColumnHeaders.RepeatFlag.ToString()] = Program.RM.GetString("Database_NoRepeatValue");
            currentRow[FunctionColumnHeaders.Duration.ToString()] = Program.RM.GetString("Database_SendOnce");

            // we check the sync here so we're sure the record is there
            if (SetTemporarySyncStatus(componentFunctionsDataGrid.SelectedRows[0].Index) > 0)
            {
                radSendOnce.Focus();
            }
        }

        /// <summary>
        /// Checking repeat always enables the interval box. For serial components after loading, it
        /// stores the repeat resource string in RepeatFlag and the current interval in Duration,
        /// the same column IR rows use for their duration.
        /// </summary>
        private void radRepeat_CheckedChanged(object sender, EventArgs e)
        {
            if (!(sender as RadioButton).Checked)
            {
                return;
            }

            nudRepeatInterval.Enabled = true;

            if (initializingControls)
            {
                return;
            }

            if (this.componentControlType != DeviceControlType.Serial)
            {
                return;
            }

            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            DataRowView drv = componentFunctionsDataGrid.SelectedRows[0].DataBoundItem as DataRowView;
            DataRow currentRow = drv.Row;

            currentRow[FunctionColumnHeaders.RepeatFlag.ToString()] = Program.RM.GetString("Database_RepeatValue");
            currentRow[FunctionColumnHeaders.Duration.ToString()] = nudRepeatInterval.Value;

            // we check the sync here so we're sure the record is there
            if (SetTemporarySyncStatus(componentFunctionsDataGrid.SelectedRows[0].Index) > 0)
            {
                radRepeat.Focus();
            }
        }

        /// <summary>
        /// Restores the interval text from the row's Duration cell when the user leaves the box
        /// with empty text.
        /// </summary>
        private void nudRepeatInterval_LostFocus(object sender, EventArgs e)
        {
            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            if (string.IsNullOrEmpty(nudRepeatInterval.Text))
            {
                nudRepeatInterval.Text = componentFunctionsDataGrid.SelectedRows[0].Cells[FunctionColumnHeaders.Duration.ToString()].Value.ToString();
            }
        }

        /// <summary>
        /// After loading, every interval change on a serial component is written to the selected
        /// row's Duration column.
        /// </summary>
        private void nudRepeatInterval_ValueChanged(object sender, EventArgs e)
        {
            if (initializingControls)
            {
                return;
            }

            if (this.componentControlType != DeviceControlType.Serial)
            {
                return;
            }

            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            DataRowView drv = componentFunctionsDataGrid.SelectedRows[0].DataBoundItem as DataRowView;
            DataRow currentRow = drv.Row;

            currentRow[FunctionColumnHeaders.Duration.ToString()] = nudRepeatInterval.Value;

            // we check the sync here so we're sure the record is there
            if (SetTemporarySyncStatus(componentFunctionsDataGrid.SelectedRows[0].Index) > 0)
            {
                nudRepeatInterval.Focus();
            }
        }

        /// <summary>
        /// Each delimiter menu item appends its resource string to the Ascii box. That raises
        /// txtSerialCodeAscii_TextChanged, which stores the longer code in the row.
        /// </summary>
        private void carriageReturnClicked(object sender, EventArgs e)
        {
            txtSerialCodeAscii.Text += Program.RM.GetString("Database_CarriageReturn");
        }

        private void lineFeedClicked(object sender, EventArgs e)
        {
            txtSerialCodeAscii.Text += Program.RM.GetString("Database_LineFeed");
        }

        private void hexByteClicked(object sender, EventArgs e)
        {
            txtSerialCodeAscii.Text += Program.RM.GetString("Database_HexByte");
        }

        private void escapeClicked(object sender, EventArgs e)
        {
            txtSerialCodeAscii.Text += Program.RM.GetString("Database_Escape");
        }

        private void tabClicked(object sender, EventArgs e)
        {
            txtSerialCodeAscii.Text += Program.RM.GetString("Database_Tab");
        }

        private void backslashClicked(object sender, EventArgs e)
        {
            txtSerialCodeAscii.Text += Program.RM.GetString("Database_Backslash");
        }

        /// <summary>
        /// Shows the properties pane under a wait cursor and records the component in the recent
        /// list. If LoadDeviceProperties fails, the functions pane comes back.
        /// </summary>
        private void btnFunctionToProperties_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            this.VisiblePane(DatabasePaneType.ComponentProperties);

            this.databaseAccess.AddComponentToRecentList(currentComponentId.ToString());

            if (!LoadDeviceProperties(currentComponentId.ToString()))
            {
                this.VisiblePane(DatabasePaneType.ComponentFunctions);
            }
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Clears the device selected in the sync manager, when a project is open, and then returns
        /// to the My Database list.
        /// </summary>
        private void btnComponentList_Click(object sender, EventArgs e)
        {
            // reset component
            if (databasePane.ActiveProject != null)
            {
                databasePane.ActiveProject.DbSyncManager.ResetSelectedDmDevice();
            }

            // inhibit the sort on myDb
            SwitchToMyDbWithoutSorting(false);
        }

        /// <summary>
        /// Needs an active project and a selected function row. It shows the My Database pane,
        /// copies the component into the project only when its id is positive, and then returns to
        /// the list.
        /// </summary>
        private void btnAddComponentToProject_Click(object sender, EventArgs e)
        {
            if (databasePane.ActiveProject == null)
            {
                return;
            }

            if (componentFunctionsDataGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            this.VisiblePane(DatabasePaneType.MyDatabase);

            if (currentComponentId > 0)
            {
                // get the component
                databaseAccess.AddComponentFromMyDatabaseToProject(databasePane.ActiveProject, currentComponentId.ToString());
            }

            // inhibit the sort on myDb
            SwitchToMyDbWithoutSorting(false);
        }

        /// <summary>
        /// Reports whether a recognised Pronto is connected and, as a side effect, leaves its type
        /// in the prontoType field. Only the first reported type string is used. An empty list, or
        /// a string that maps to Unknown, returns false with prontoType left as Unknown.
        /// </summary>
        private bool IsDeviceConnected()
        {
            prontoType = ProntoType.Unknown;

            string[] prontoTypes;

            // The out array is read for its Length, so this call must always return an array,
            // possibly empty.
            CommDLL.GetConnectedDeviceTypes(out prontoTypes);

            if (prontoTypes.Length > 0)
            {
                prontoType = Project.GetProntoTypeFromString(prontoTypes[0]);

                if (prontoType == ProntoType.Unknown)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

    }
    #endregion

}
