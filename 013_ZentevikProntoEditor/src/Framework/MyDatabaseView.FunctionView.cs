/*
 * Backs the function-editing panel of the database view, where a component's functions are listed
 * in a grid and edited through IR or serial controls. InitFunctionControls must run first: it
 * finds the named child controls and wires every handler, and creates the background worker, sound
 * player and BasicIrCode that other members use. The component's control type decides which
 * columns the grid builds, which editors are shown and which are enabled. Edits collect in
 * separate deleted, modified and added tables that CommitChangesToDatabase sends in a fixed order
 * before reloading the component. SetTemporarySyncStatus compares the selected function with the
 * editor controls and marks its row with a check or warning image.
 */
using System;
using System.Data;
using System.Media;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Zentevik.Pronto.Controls;
using Zentevik.Pronto.Editor.DbInterfaces;

namespace Zentevik.Pronto.Editor.Framework
{
    public partial class MyDatabaseView : CustomTabPage
    {
        #region public functions
        /// <summary>
        /// Delete needs a selected row and more than one row in the grid, so a grid with only one
        /// row never allows delete, even when that row is selected.
        /// </summary>
        public bool IsDeleteFunctionEnabled()
        {
            // RowCount counts every row in the grid, including the last one, which
            // HandleAddFunction uses as the entry row for new functions.
            return (componentFunctionsDataGrid.RowCount > 1 && componentFunctionsDataGrid.SelectedRows.Count > 0);
        }

        /// <summary>
        /// Resets the panel when it leaves a component, so the next load starts from nothing
        /// instead of reusing the old table, component id or conflict data.
        /// </summary>
        public void CleanFunctionsViewResources()
        {
            // The grid is unbound before the table is disposed, so it never holds on to a disposed
            // source.
            if (componentFunctionsDataGrid.DataSource != null)
                componentFunctionsDataGrid.DataSource = null;
            if (componentFunctionsDataTable != null)
            {
                componentFunctionsDataTable.Dispose();
                //use this flag to reload only when requried in case user is returning to the same component
                componentFunctionsDataTable = null;
            }
            // -1 marks that no component is loaded, so CommitChangesToDatabase and the loaders
            // must not rely on currentComponentId until a component is loaded again.
            currentComponentId = -1;
            if (conflictResolution != null)
            {
                conflictResolution.Dispose();
                conflictResolution = null;
            }
        }
        /// <summary>
        /// basicIrCode is created in InitFunctionControls, so this only works after that call and
        /// should be called once, when the view is torn down.
        /// </summary>
        public void DisposeBasicIrCode()
        {
            basicIrCode.Dispose();
        }
        #endregion

        #region private functions
        /// <summary>
        /// Looks up each control by its designer name and casts it with "as", so a renamed or
        /// retyped control gives null and the next event subscription throws. Controls inside a
        /// group are only found after the group itself is found.
        /// </summary>
        private void InitFunctionControls()
        {
            #region get controls
            // componentFunctionsGroup must be found first: every lookup below except the grid's
            // group boxes goes through its Controls collection.
            componentFunctionsGroup = base.Controls["componentFunctionsGroup"] as TextPane;
            
            lblComponentFunctionHeader = componentFunctionsGroup.Controls["lblComponentFunctionHeader"] as System.Windows.Forms.Label;

            txtIrCode = componentFunctionsGroup.Controls["txtIrCode"] as IrCodeTextBox;
            // Hooking TextChanged here means programmatic changes to these editors also raise the
            // handlers, not only typing by the user.
            txtIrCode.TextChanged += new EventHandler(txtIrCode_TextChanged);

            grpSerialCommand = componentFunctionsGroup.Controls["grpSerialCommand"] as GroupBox;
            radSerialAscii = grpSerialCommand.Controls["radSerialAscii"] as RadioButton;
            radSerialAscii.CheckedChanged += new EventHandler(radSerialAscii_CheckedChanged);

            radSerialHex = grpSerialCommand.Controls["radSerialHex"] as RadioButton;
            radSerialHex.CheckedChanged += new EventHandler(radSerialHex_CheckedChanged);

            txtSerialCodeAscii = grpSerialCommand.Controls["txtSerialCodeAscii"] as TextBox;
            txtSerialCodeAscii.TextChanged += new EventHandler(txtSerialCodeAscii_TextChanged);

            txtSerialCodeHex = grpSerialCommand.Controls["txtSerialCodeHex"] as HexCodeTextBox;
            txtSerialCodeHex.TextChanged += new EventHandler(txtSerialCodeHex_TextChanged);

            btnAsciiLimiters = grpSerialCommand.Controls["btnAsciiLimiters"] as Button;
            btnAsciiLimiters.Click += new EventHandler(btnAsciiLimiters_Click);

            btnRC56 = componentFunctionsGroup.Controls["btnRC56"] as Button;
            btnRC56.Click += new EventHandler(btnRC56_Click);

            btnRCMM = componentFunctionsGroup.Controls["btnRCMM"] as Button;
            btnRCMM.Click += new EventHandler(btnRCMM_Click);

            btnFastLearn = componentFunctionsGroup.Controls["btnFastLearn"] as Button;
            btnFastLearn.Click += new EventHandler(btnFastLearn_Click);

            chkRawLearn = componentFunctionsGroup.Controls["chkRawLearn"] as CheckBox;

            btnFunctionToProperties = componentFunctionsGroup.Controls["btnFunctionToProperties"] as Button;
            btnFunctionToProperties.Click += new EventHandler(btnFunctionToProperties_Click);

            grpComponentDuration = componentFunctionsGroup.Controls["grpComponentDuration"] as GroupBox;
            
            // The duration and wait group boxes are searched for their own children, because radio
            // buttons only act as a group inside the same container.
            radFunctionMinimumDuration = grpComponentDuration.Controls["radFunctionMinimumDuration"] as RadioButton;
            radFunctionMinimumDuration.CheckedChanged += new EventHandler(radFunctionMinimumDuration_CheckedChanged);

            radFunctionDefaultDuration = grpComponentDuration.Controls["radFunctionDefaultDuration"] as RadioButton;
            radFunctionDefaultDuration.CheckedChanged += new EventHandler(radFunctionDefaultDuration_CheckedChanged);

            nudFunctionDuration = grpComponentDuration.Controls["nudFunctionDuration"] as NumericUpDown;
            nudFunctionDuration.ValueChanged += new EventHandler(nudFunctionDuration_ValueChanged);
            // Each NumericUpDown has both ValueChanged and LostFocus, so a value typed but not
            // committed by the arrows is still handled when focus leaves.
            nudFunctionDuration.LostFocus += new EventHandler(nudFunctionDuration_LostFocus);

            grpFunctionWait = componentFunctionsGroup.Controls["grpFunctionWait"] as GroupBox;
            
            radRepeat = grpFunctionWait.Controls["radRepeat"] as RadioButton;            
            radRepeat.CheckedChanged += new EventHandler(radRepeat_CheckedChanged);
            radSendOnce = grpFunctionWait.Controls["radSendOnce"] as RadioButton;
            radSendOnce.CheckedChanged += new EventHandler(radSendOnce_CheckedChanged);
            nudRepeatInterval = grpFunctionWait.Controls["nudRepeatInterval"] as NumericUpDown;
            nudRepeatInterval.ValueChanged += new EventHandler(nudRepeatInterval_ValueChanged);
            nudRepeatInterval.LostFocus += new EventHandler(nudRepeatInterval_LostFocus);

            // txtResult gets no handler here; only ShowRelatedControls changes its visibility in
            // this code.
            txtResult = componentFunctionsGroup.Controls["txtResult"] as TextBox;

            //Serial Delimiter right-click menu
            serialDelimitersStrip = new ContextMenuStrip();
            //carriage return
            serialDelimitersStrip.Items.Add(Program.RM.GetString("Database_SerialDelimiter_Return"), null, new EventHandler(carriageReturnClicked));
            //line feed
            serialDelimitersStrip.Items.Add(Program.RM.GetString("Database_SerialDelimiter_Feed"), null, new EventHandler(lineFeedClicked));
            //hex byte
            serialDelimitersStrip.Items.Add(Program.RM.GetString("Database_SerialDelimiter_Hex"), null, new EventHandler(hexByteClicked));
            //escape
            serialDelimitersStrip.Items.Add(Program.RM.GetString("Database_SerialDelimiter_Escape"), null, new EventHandler(escapeClicked));
            //tab
            serialDelimitersStrip.Items.Add(Program.RM.GetString("Database_SerialDelimiter_Tab"), null, new EventHandler(tabClicked));
            //backslash
            serialDelimitersStrip.Items.Add(Program.RM.GetString("Database_SerialDelimiter_Backslash"), null, new EventHandler(backslashClicked));

            // Hiding both margins leaves a text-only menu, since every item is added with a null
            // image and none uses a check mark.
            serialDelimitersStrip.ShowCheckMargin = false;
            serialDelimitersStrip.ShowImageMargin = false;
            serialDelimitersStrip.RenderMode = ToolStripRenderMode.System;

            btnComponentList = componentFunctionsGroup.Controls["btnComponentList"] as Button;
            btnComponentList.Click += new EventHandler(btnComponentList_Click);
            btnAddComponentToProject = componentFunctionsGroup.Controls["btnAddComponentToProject"] as Button;
            btnAddComponentToProject.Click += new EventHandler(btnAddComponentToProject_Click);

            // The grid's designer name differs from the field name, so a search for
            // "componentFunctionsDataGrid" would find nothing.
            componentFunctionsDataGrid = componentFunctionsGroup.Controls["dgvComponentFunction"] as DataGridView;
            componentFunctionsDataGrid.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(componentFunctionsDataGrid_DataBindingComplete);
            componentFunctionsDataGrid.LostFocus += new EventHandler(componentFunctionsDataGrid_LostFocus);
            componentFunctionsDataGrid.DataError += new DataGridViewDataErrorEventHandler(componentFunctionsDataGrid_DataError);
            componentFunctionsDataGrid.CellEnter += new DataGridViewCellEventHandler(componentFunctionsDataGrid_CellEnter);
            componentFunctionsDataGrid.CellLeave += new DataGridViewCellEventHandler(componentFunctionsDataGrid_CellLeave);
            componentFunctionsDataGrid.CellMouseEnter += new DataGridViewCellEventHandler(componentFunctionsDataGrid_CellMouseEnter);
            componentFunctionsDataGrid.CellClick += new DataGridViewCellEventHandler(componentFunctionsDataGrid_CellClick);
            componentFunctionsDataGrid.CellEndEdit += new DataGridViewCellEventHandler(componentFunctionsDataGrid_CellEndEdit);
            componentFunctionsDataGrid.CellFormatting += new DataGridViewCellFormattingEventHandler(componentFunctionsDataGrid_CellFormatting);
            componentFunctionsDataGrid.MouseDoubleClick += new MouseEventHandler(componentFunctionsDataGrid_MouseDoubleClick);
            componentFunctionsDataGrid.MouseLeave += new EventHandler(componentFunctionsDataGrid_MouseLeave);
            componentFunctionsDataGrid.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(componentFunctionsDataGrid_EditingControlShowing);
            componentFunctionsDataGrid.KeyDown += new KeyEventHandler(componentFunctionsDataGrid_KeyDown);
            // SelectionChanged is wired last, after all the cell and editing events, in this block
            // that binds the grid.
            componentFunctionsDataGrid.SelectionChanged += new EventHandler(componentFunctionsDataGrid_SelectionChanged);
            #endregion
            #region configure background worker for conflict analysis
            // The worker reports progress and accepts cancellation, and its three events are wired
            // before anything can start it, so progress and completion always reach the UI
            // handlers.
            this.basicIrCode = new BasicIrCode();
            backGroundWorker = new BackgroundWorker();
            backGroundWorker.WorkerReportsProgress = true;
            backGroundWorker.WorkerSupportsCancellation = true;
            backGroundWorker.ProgressChanged += new ProgressChangedEventHandler(backGroundWorker_ProgressChanged);
            backGroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backGroundWorker_RunWorkerCompleted);
            backGroundWorker.DoWork += new DoWorkEventHandler(backGroundWorker_DoWork);

            //Create a WinForms audio player for use by extended edit mode, to make a sound when a component function has be tested.
            this.player = new SoundPlayer();
            #endregion
        }

        /// <summary>
        /// Turns the typed name in the last grid row into a real function. All three checks must
        /// hold: the row was edited, a row is selected, and the current row is the last one.
        /// Otherwise nothing happens, so editing an existing row never adds one.
        /// </summary>
        private void HandleAddFunction()
        {
            //if the add function is for a valid function, add it to the function table
            if ((componentFunctionsDataGrid.IsCurrentRowDirty)
                    && (componentFunctionsDataGrid.SelectedRows.Count > 0)
                    && (componentFunctionsDataGrid.CurrentRow.Index == (componentFunctionsDataGrid.Rows.Count - 1)))
            {
                // EditedFormattedValue reads the text still in the editor, before it is committed
                // to the cell. An empty name stops the add, and the row stays the entry row.
                string newName = componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.CurrentRow.Index].Cells[MyDbFunctionHeaders.FunctionName.ToString()].EditedFormattedValue.ToString();
                if (!String.IsNullOrEmpty(newName))
                {
                    //function name is valid. add the other control properties
                    switch (componentControlType)
                    {
                        // IR functions start with the default duration string. Their code is
                        // filled later through the Test and Learn buttons, which are enabled here.
                        case DeviceControlType.IR:
                            {
                                componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.CurrentRow.Index].Cells[MyDbFunctionHeaders.FunctionName.ToString()].Value = newName;
                                componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.CurrentRow.Index].Cells[MyDbFunctionHeaders.Duration.ToString()].Value = Program.RM.GetString("Database_DefaultDuration");
                                // Enable the buttons in this row
                                TestIrButtonCell butCell = (TestIrButtonCell)componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.Rows.Count - 1].Cells[FunctionColumnHeaders.Test.ToString()];
                                // The cells come from the last row, which the entry check makes
                                // the same as the current row, so the buttons of the new function
                                // are the ones enabled.
                                butCell.Enabled = true;
                                LearnIrButtonCell learnCell = (LearnIrButtonCell)componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.Rows.Count - 1].Cells[FunctionColumnHeaders.Learn.ToString()];
                                learnCell.Enabled = true;

                                SubscribeToTestIrEvents();
                                break;
                            }
                        case DeviceControlType.Serial:
                            {
                                // The serial row copies the current panel settings. With repeat
                                // on, Duration takes the interval number from nudRepeatInterval.
                                // Otherwise it takes the send-once string, so the Duration column
                                // can hold either kind of value.
                                if (radRepeat.Checked)
                                {
                                    componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.CurrentRow.Index].Cells[MyDbFunctionHeaders.RepeatFlag.ToString()].Value = Program.RM.GetString("Database_RepeatValue");
                                    componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.CurrentRow.Index].Cells[MyDbFunctionHeaders.Duration.ToString()].Value = nudRepeatInterval.Value;
                                }
                                else
                                {
                                    componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.CurrentRow.Index].Cells[MyDbFunctionHeaders.RepeatFlag.ToString()].Value = Program.RM.GetString("Database_NoRepeatValue");
                                    componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.CurrentRow.Index].Cells[MyDbFunctionHeaders.Duration.ToString()].Value = Program.RM.GetString("Database_SendOnce");
                                }
                                // The code type is stored as the string "0" for hex and "1" for
                                // ASCII. If neither radio button is checked, the cell is left
                                // unset.
                                if (radSerialHex.Checked)
                                {
                                    componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.CurrentRow.Index].Cells[MyDbFunctionHeaders.SerialCodeType.ToString()].Value = "0";
                                }
                                else if (radSerialAscii.Checked)
                                {
                                    componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.CurrentRow.Index].Cells[MyDbFunctionHeaders.SerialCodeType.ToString()].Value = "1";
                                }
                                break;
                            }
                    }
                    // A new entry row is only added after the current row has all its values, so
                    // the next blank row is again the last one that this method checks for.
                    AddNewFunctionRow();
                    EnableFunctionViewButtons();
                }
            }
        }

        /// <summary>
        /// Sends pending changes in the order delete, update, insert. A failed step drops the later
        /// pending tables, so nothing after a failure reaches the database. Example: delete
        /// succeeds, update fails, so the added table is disposed, result stays false, an error is
        /// shown and the grid table is rolled back.
        /// </summary>
        private bool CommitChangesToDatabase()
        {
            bool result = true;
            if (deletedFunctionsTable != null)
            {
                // Each pending table is passed by ref to the data layer, then disposed and nulled,
                // so a later commit never sends it twice.
                result = databaseAccess.DeleteFunctionsInComponent(ref deletedFunctionsTable);
                deletedFunctionsTable.Dispose();
                deletedFunctionsTable = null;
                if (!result)
                {
                    if (addedFunctionsTable != null)
                    {
                        addedFunctionsTable.Dispose();
                        addedFunctionsTable = null;
                    }
                    if (modifiedFunctionsTable != null)
                    {
                        modifiedFunctionsTable.Dispose();
                        modifiedFunctionsTable = null;
                    }
                }
            }

            // If the delete failed, modifiedFunctionsTable is already null here, so this step and
            // the insert are skipped and result keeps the false from the delete.
            if (modifiedFunctionsTable != null)
            {
                result = databaseAccess.UpdateComponentFunctions(ref modifiedFunctionsTable);
                modifiedFunctionsTable.Dispose();
                modifiedFunctionsTable = null;
                if (!result && addedFunctionsTable != null)
                {
                    //commit failed for updated functions. quit.
                    addedFunctionsTable.Dispose();
                    addedFunctionsTable = null;
                }
            }

            //process insert at the end as databinding gets messed up if modifications are committed later than the insert
            if (addedFunctionsTable != null)
            {
                // New rows are linked to the component through currentComponentId, so it must
                // still hold the id of the loaded component.
                result = databaseAccess.InsertNewFunctions(currentComponentId.ToString(), ref addedFunctionsTable);
                addedFunctionsTable.Dispose();
                addedFunctionsTable = null;
            }

            // With no pending tables at all, result stays true and the component is still
            // reloaded.
            if (result == true)
            {

                // After success the whole table is dropped and read again, so the grid shows the
                // database state, including new rows inserted by the data layer.
                componentFunctionsDataTable.Dispose();
                componentFunctionsDataTable = null;
                LoadComponentFunctions(currentComponentId.ToString());
            }
            else
            {
                MessageBox.Show(Program.RM.GetString("Database_Service_Problem"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // RejectChanges puts the bound table back to its last accepted state, which undoes
                // all unsaved edits shown in the grid, not only those of the failed step.
                componentFunctionsDataTable.RejectChanges();
            }
            return result;
        }

        //return values
        //-1 : error (row has no valid code link id, or ir function with a different control type)
        //0 : func is null or rowindex is not valid
        //1 : sync status has been set to out of sync
        //2 : sync status has been set to in sync
        private int SetTemporarySyncStatus(int rowindex)
        {
            //checks to make sure that the arguments are valid.
            if (currentFunction == null || rowindex < 0)
                return 0;

            //get the code link id for the row
            int codeLinkid = -1;
            // The code link id is read from the grid cell's text, and a negative parsed value
            // sends back the error result before any row is changed.
            int.TryParse(componentFunctionsDataGrid.Rows[rowindex].Cells[MyDatabaseView.FunctionColumnHeaders.CodeLinkId.ToString()].Value.ToString(), out codeLinkid);

            //check if row doesn't have a valid code link id. return error.
            if (codeLinkid < 0)
                return -1;

            // The tooltip text is written to the bound DataRow and then copied to the cell, so the
            // reason stays with the data row as well as the cell.
            DataRowView dr_view = (componentFunctionsDataGrid.Rows[rowindex].DataBoundItem as DataRowView);
            DataRow dr = dr_view.Row;

            // Focus goes to the grid before any cell image changes.
            componentFunctionsDataGrid.Focus();

            switch (componentControlType)
            {
                case DeviceControlType.IR:
                    {
                        //return if the function has a different type of control than the component. don't make any changes.
                        if (currentFunction.Type != FunctionType.IR)
                            return -1; //error

                        // The IR code is compared ignoring case, and a changed code is reported
                        // before any duration check, so the first difference found is the reason
                        // shown.
                        if (string.Compare((currentFunction as IDbIrFunction).IrCode, componentFunctionsDataGrid.Rows[rowindex].Cells[MyDatabaseView.FunctionColumnHeaders.IrCode.ToString()].Value.ToString(), true) != 0)
                        {
                            componentFunctionsDataGrid.Rows[rowindex].Cells[MyDatabaseView.FunctionColumnHeaders.OutOfSync.ToString()].Value = bmpWarning;
                            dr[MyDatabaseView.FunctionColumnHeaders.ToolTipText.ToString()] = currentFunction.GetValidityReason(Function.ReasonForOutOfSync.CommandDiffers);
                            componentFunctionsDataGrid.Rows[rowindex].Cells[MyDatabaseView.FunctionColumnHeaders.OutOfSync.ToString()].ToolTipText = dr[MyDatabaseView.FunctionColumnHeaders.ToolTipText.ToString()].ToString();
                            return 1; //if the blob has any different, return 1
                        }

                        // WhilePressed expects the default-duration radio button. Duration expects
                        // the minimum-duration radio button and the same length in thousandths.
                        switch ((currentFunction as IDbIrFunction).IrDuration.Type)
                        {
                            case IrDurationType.WhilePressed:
                                if (!radFunctionDefaultDuration.Checked)
                                {
                                    componentFunctionsDataGrid.Rows[rowindex].Cells[MyDatabaseView.FunctionColumnHeaders.OutOfSync.ToString()].Value = bmpWarning;
                                    dr[MyDatabaseView.FunctionColumnHeaders.ToolTipText.ToString()] = currentFunction.GetValidityReason(Function.ReasonForOutOfSync.DurationDiffers);
                                    componentFunctionsDataGrid.Rows[rowindex].Cells[MyDatabaseView.FunctionColumnHeaders.OutOfSync.ToString()].ToolTipText = dr[MyDatabaseView.FunctionColumnHeaders.ToolTipText.ToString()].ToString();
                                    return 1; //durations differ
                                }
                                break;
                            case IrDurationType.Duration:
                                // The control value is multiplied by 1000 and rounded. Example:
                                // 1.5 gives 1500, which matches a stored 1500, while 1.499 gives
                                // 1499 and marks the row out of sync.
                                if ((!radFunctionMinimumDuration.Checked)
                                    || (((currentFunction as IDbIrFunction).IrDuration.Duration) != Convert.ToUInt32(Math.Round((float)nudFunctionDuration.Value * 1000f))))
                                {
                                    componentFunctionsDataGrid.Rows[rowindex].Cells[MyDatabaseView.FunctionColumnHeaders.OutOfSync.ToString()].Value = bmpWarning;
                                    dr[MyDatabaseView.FunctionColumnHeaders.ToolTipText.ToString()] = currentFunction.GetValidityReason(Function.ReasonForOutOfSync.DurationDiffers);
                                    componentFunctionsDataGrid.Rows[rowindex].Cells[MyDatabaseView.FunctionColumnHeaders.OutOfSync.ToString()].ToolTipText = dr[MyDatabaseView.FunctionColumnHeaders.ToolTipText.ToString()].ToString();
                                    return 1; //durations differ
                                }
                                break;
                        }
                        break;
                    }
                case DeviceControlType.Serial:
                    {
                        //return if the function has a different type of control than the component. don't make any changes.
                        if (currentFunction.Type != FunctionType.Serial)
                            return 1;

                        // The stored command type must match the checked radio button, and the
                        // command must match that format's text box exactly, with case counted.
                        switch ((currentFunction as IDbSerialFunction).CommandType)
                        {
                            case SerialCommandType.Ascii:
                                if ((!radSerialAscii.Checked) || (!(currentFunction as IDbSerialFunction).Command.Equals(txtSerialCodeAscii.Text)))
                                {
                                    componentFunctionsDataGrid.Rows[rowindex].Cells[MyDatabaseView.FunctionColumnHeaders.OutOfSync.ToString()].Value = bmpWarning;
                                    dr[MyDatabaseView.FunctionColumnHeaders.ToolTipText.ToString()] = currentFunction.GetValidityReason(Function.ReasonForOutOfSync.CommandDiffers);
                                    componentFunctionsDataGrid.Rows[rowindex].Cells[MyDatabaseView.FunctionColumnHeaders.OutOfSync.ToString()].ToolTipText = dr[MyDatabaseView.FunctionColumnHeaders.ToolTipText.ToString()].ToString();
                                    return 1; //serial commands differ
                                }
                                break;
                            case SerialCommandType.Hex:
                                if ((!radSerialHex.Checked) || (!(currentFunction as IDbSerialFunction).Command.Equals(txtSerialCodeHex.Text)))
                                {
                                    componentFunctionsDataGrid.Rows[rowindex].Cells[MyDatabaseView.FunctionColumnHeaders.OutOfSync.ToString()].Value = bmpWarning;
                                    dr[MyDatabaseView.FunctionColumnHeaders.ToolTipText.ToString()] = currentFunction.GetValidityReason(Function.ReasonForOutOfSync.CommandDiffers);
                                    componentFunctionsDataGrid.Rows[rowindex].Cells[MyDatabaseView.FunctionColumnHeaders.OutOfSync.ToString()].ToolTipText = dr[MyDatabaseView.FunctionColumnHeaders.ToolTipText.ToString()].ToString();
                                    return 1; //serial commands differ 
                                }
                                break;
                        }

                        // The repeat setting differs when the function repeats while send-once is
                        // checked, or does not repeat while send-once is unchecked.
                        if ((currentFunction as IDbSerialFunction).CommandRepeat == radSendOnce.Checked)
                        {
                            componentFunctionsDataGrid.Rows[rowindex].Cells[MyDatabaseView.FunctionColumnHeaders.OutOfSync.ToString()].Value = bmpWarning;
                            dr[MyDatabaseView.FunctionColumnHeaders.ToolTipText.ToString()] = currentFunction.GetValidityReason(Function.ReasonForOutOfSync.RepeatDiffers);
                            componentFunctionsDataGrid.Rows[rowindex].Cells[MyDatabaseView.FunctionColumnHeaders.OutOfSync.ToString()].ToolTipText = dr[MyDatabaseView.FunctionColumnHeaders.ToolTipText.ToString()].ToString();
                            return 1; //repeat settings differ
                        }

                        // The delay is only compared for repeating functions, using the same
                        // scale-by-1000 rounding as the IR duration. Example: 0.25 gives 250.
                        if ((currentFunction as IDbSerialFunction).CommandRepeat 
                            && ((currentFunction as IDbSerialFunction).CommandRepeatDelay != Convert.ToUInt32(Math.Round((float)nudRepeatInterval.Value * 1000f))))
                        {
                            componentFunctionsDataGrid.Rows[rowindex].Cells[MyDatabaseView.FunctionColumnHeaders.OutOfSync.ToString()].Value = bmpWarning;
                            dr[MyDatabaseView.FunctionColumnHeaders.ToolTipText.ToString()] = currentFunction.GetValidityReason(Function.ReasonForOutOfSync.RepeatDiffers);
                            componentFunctionsDataGrid.Rows[rowindex].Cells[MyDatabaseView.FunctionColumnHeaders.OutOfSync.ToString()].ToolTipText = dr[MyDatabaseView.FunctionColumnHeaders.ToolTipText.ToString()].ToString();
                            return 1; //repeat delays differ
                        }

                        break;
                    }
            }

            // Reached only when no check above returned. The row gets the check image and an empty
            // tooltip, which clears any earlier warning reason.
            componentFunctionsDataGrid.Rows[rowindex].Cells[MyDatabaseView.FunctionColumnHeaders.OutOfSync.ToString()].Value = bmpCheck;
            dr[MyDatabaseView.FunctionColumnHeaders.ToolTipText.ToString()] = "";
            componentFunctionsDataGrid.Rows[rowindex].Cells[MyDatabaseView.FunctionColumnHeaders.OutOfSync.ToString()].ToolTipText = dr[MyDatabaseView.FunctionColumnHeaders.ToolTipText.ToString()].ToString();
            return 2; //function is in sync.
        }

        /// <summary>
        /// Add-to-project follows whether an active project exists. The editing controls follow
        /// whether the first selected row has a function name, so the entry row keeps them
        /// disabled. With no selected row the editing controls keep their current state.
        /// </summary>
        private void EnableFunctionViewButtons()
        {
            if (databasePane.ActiveProject == null)
            {
                btnAddComponentToProject.Enabled = false;
            }
            else
            {
                btnAddComponentToProject.Enabled = true;
            }

            if (componentFunctionsDataGrid.SelectedRows.Count > 0)
            {
                // Only SelectedRows[0] is checked, so with several rows selected the first one
                // decides the state.
                if (!String.IsNullOrEmpty(componentFunctionsDataGrid.Rows[componentFunctionsDataGrid.SelectedRows[0].Index].Cells[MyDatabaseView.FunctionColumnHeaders.FunctionName.ToString()].Value.ToString()))
                {
                    switch (componentControlType)
                    {
                        case DeviceControlType.IR:
                            {
                                chkRawLearn.Enabled = true;
                                btnFastLearn.Enabled = true;
                                //RC5
                                btnRC56.Enabled = true;
                                //RC-MM
                                btnRCMM.Enabled = true;
                                grpComponentDuration.Enabled = true;
                                break;
                            }
                        case DeviceControlType.Serial:
                            {
                                grpFunctionWait.Enabled = true;
                                break;
                            }
                    }
                }
                else
                {
                    switch (componentControlType)
                    {
                        case DeviceControlType.IR:
                            {
                                chkRawLearn.Enabled = false;
                                btnFastLearn.Enabled = false;
                                //RC5
                                btnRC56.Enabled = false;
                                //RC-MM
                                btnRCMM.Enabled = false;
                                grpComponentDuration.Enabled = false;
                                break;
                            }
                        case DeviceControlType.Serial:
                            {
                                grpFunctionWait.Enabled = false;
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Shows only the editors for the component's control type and hides the others. A control
        /// type other than IR or Serial leaves visibility unchanged.
        /// </summary>
        private void ShowRelatedControls()
        {
            switch (componentControlType)
            {
                case DeviceControlType.IR:
                    {
                        grpSerialCommand.Visible = false;
                        grpFunctionWait.Visible = false;
                        grpComponentDuration.Visible = true;
                        txtIrCode.Visible = true;
                        btnRC56.Visible = true;
                        btnRCMM.Visible = true;
                        chkRawLearn.Visible = true;
                        btnFastLearn.Visible = true;
                        txtResult.Visible = true;
                        break;
                    }
                case DeviceControlType.Serial:
                    {
                        grpComponentDuration.Visible = false;
                        txtIrCode.Visible = false;
                        btnRC56.Visible = false;
                        btnRCMM.Visible = false;
                        chkRawLearn.Visible = false;
                        btnFastLearn.Visible = false;
                        txtResult.Visible = false;
                        grpSerialCommand.Visible = true;
                        grpFunctionWait.Visible = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Rebuilds all columns for the current control type. Every column Name and
        /// DataPropertyName is the enum value's name, so binding finds table columns of that name.
        /// The cell lookups elsewhere in this view also depend on those names.
        /// </summary>
        private void SetComponentFunctionGridProperties()
        {
            componentFunctionsDataGrid.AutoResizeRows();

            // Columns are removed first so that switching between IR and serial components never
            // leaves the other type's columns in the grid.
            RemoveAllColumnsFromGrid();
            CreateAndAddImageColumn(MyDatabaseView.FunctionColumnHeaders.OutOfSync, 100, true);
            CreateAndAddColumn(MyDatabaseView.FunctionColumnHeaders.FunctionName, 300, true);
            switch (componentControlType)
            {
                case DeviceControlType.IR:
                    {
                        // Hidden columns still bind their data, so SetTemporarySyncStatus can read
                        // IrCode and CodeLinkId from cells the user never sees.
                        CreateAndAddColumn(MyDatabaseView.FunctionColumnHeaders.IrCode, 0, false);
                        CreateAndAddColumn(MyDatabaseView.FunctionColumnHeaders.ProtectedCode, 500, true);
                        CreateAndAddColumn(MyDatabaseView.FunctionColumnHeaders.Duration, 100, true);
                        CreateAndAddColumn(MyDatabaseView.FunctionColumnHeaders.IsRCSCode, 0, false);
                        CreateAndAddTestIrColumn(MyDatabaseView.FunctionColumnHeaders.Test, 100, true);
                        CreateAndAddButtonColumn(MyDatabaseView.FunctionColumnHeaders.Learn, 100, true);
                        break;
                    }
                case DeviceControlType.Serial:
                    {
                        CreateAndAddColumn(MyDatabaseView.FunctionColumnHeaders.SerialCode, 500, true);
                        CreateAndAddColumn(MyDatabaseView.FunctionColumnHeaders.RepeatFlag, 200, true);
                        CreateAndAddColumn(MyDatabaseView.FunctionColumnHeaders.Duration, 200, true);
                        CreateAndAddColumn(MyDatabaseView.FunctionColumnHeaders.SerialCodeType, 200, false);
                        break;
                    }
            }

            // These hidden columns are added last for every control type, so they always follow
            // the type-specific columns.
            CreateAndAddColumn(MyDatabaseView.FunctionColumnHeaders.ControlType, 0, false);
            CreateAndAddColumn(MyDatabaseView.FunctionColumnHeaders.Source, 0, false);
            CreateAndAddColumn(MyDatabaseView.FunctionColumnHeaders.Ratings, 0, false);
            CreateAndAddColumn(MyDatabaseView.FunctionColumnHeaders.CodeLinkId, 0, false);
        }

        /// <summary>
        /// Weights act as relative widths among visible columns. Example: FunctionName at 300 next
        /// to OutOfSync at 100 gets about three times its width. The header text comes from the
        /// enum's string attribute, not from the enum name.
        /// </summary>
        private DataGridViewTextBoxColumn CreateAndAddColumn(MyDatabaseView.FunctionColumnHeaders columnHeader, int weight, bool visible)
        {
            DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
            col.SortMode = DataGridViewColumnSortMode.NotSortable;
            col.HeaderText = StringEnum.GetStringValue(columnHeader);
            col.Name = columnHeader.ToString();
            col.DataPropertyName = columnHeader.ToString();
            // FillWeight must be greater than zero, so hidden columns, which are passed 0, skip it
            // and keep the default weight.
            if (visible)
            {
                col.FillWeight = weight;
            }
            col.Visible = visible;
            componentFunctionsDataGrid.Columns.Add(col);
            return col;
        }

        /// <summary>
        /// Image column for the sync marker, filled with the check or warning bitmap by
        /// SetTemporarySyncStatus.
        /// </summary>
        private DataGridViewImageColumn CreateAndAddImageColumn(MyDatabaseView.FunctionColumnHeaders columnHeader, int weight, bool visible)
        {
            DataGridViewImageColumn col = new DataGridViewImageColumn();
            col.HeaderText = StringEnum.GetStringValue(columnHeader);
            col.Name = columnHeader.ToString();
            col.DataPropertyName = columnHeader.ToString();
            col.ImageLayout = DataGridViewImageCellLayout.Normal;
            col.Image = null;
            // A null NullValue makes empty cells draw nothing instead of the grid's default
            // placeholder image, so rows with no sync status look blank.
            col.DefaultCellStyle.NullValue = null;

            if (visible)
            {
                col.FillWeight = weight;
            }
            col.Visible = visible;
            componentFunctionsDataGrid.Columns.Add(col);
            return col;
        }

        /// <summary>
        /// Unbound button column: it has no DataPropertyName, so its cells carry no row data, and
        /// HandleAddFunction turns them on per row.
        /// </summary>
        private TestIrButtonColumn CreateAndAddTestIrColumn(MyDatabaseView.FunctionColumnHeaders columnHeader, int weight, bool visible)
        {
            TestIrButtonColumn col = new TestIrButtonColumn();
            col.HeaderText = StringEnum.GetStringValue(columnHeader);
            col.Text = Program.RM.GetString("Database_TestIRButton");
            col.Name = columnHeader.ToString();
            // UseColumnTextForButtonValue makes every cell show the column's Test text, whatever
            // the cell's own value is.
            col.UseColumnTextForButtonValue = true;
            if (visible)
            {
                col.FillWeight = weight;
            }
            col.Visible = visible;
            componentFunctionsDataGrid.Columns.Add(col);
            return col;
        }

        /// <summary>
        /// Same layout as the Test column, but with the Learn text; HandleAddFunction casts its
        /// cells to LearnIrButtonCell, so the column must produce cells of that type.
        /// </summary>
        private LearnIrButtonColumn CreateAndAddButtonColumn(MyDatabaseView.FunctionColumnHeaders columnHeader, int weight, bool visible)
        {
            LearnIrButtonColumn col = new LearnIrButtonColumn();
            col.Text = Program.RM.GetString("Database_LearnIRButton");
            col.HeaderText = StringEnum.GetStringValue(columnHeader);
            col.Name = columnHeader.ToString();
            col.UseColumnTextForButtonValue = true;
            if (visible)
            {
                col.FillWeight = weight;
            }
            col.Visible = visible;
            componentFunctionsDataGrid.Columns.Add(col);
            return col;
        }
        #endregion
    }
}
