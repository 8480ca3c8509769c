/*
 * Drives IR learning, IR test sends, and the resolution of out-of-sync rows between the component
 * functions grid and the active project. InitiateLearn fills the shared learnIrWorkerArgs, starts
 * backGroundWorker, and blocks on a modal progress dialog. The worker reports progress to that
 * dialog and leaves learned bytes in the shared basicIrCode. The completion handler converts those
 * bytes and, in fast-learn mode, restarts the worker on the next row. StartIrEvent and SendIR
 * parse a row's code into basicIrCode and send it. The conflict methods copy values from the grid
 * to the project or from the project to the grid, replacing the OutOfSync warning bitmap with
 * bmpCheck.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Media;
using System.Text;
using System.Windows.Forms;
using Zentevik.Pronto.Controls;
using Zentevik.Pronto.Editor.Communication;
using Zentevik.Pronto.Editor.DbInterfaces;
using Zentevik.Pronto.Editor.Properties;
using Zentevik.Pronto.Common;


namespace Zentevik.Pronto.Editor.Framework
{
    public partial class MyDatabaseView : CustomTabPage
    {
        /// <summary>
        /// Starts a normal or fast IR learn for the first selected row. The worker arguments are
        /// rebuilt on every call. functionName is filled only when that row's FunctionName cell
        /// holds a value. The method returns early, with a message in txtResult, when no device is
        /// connected or the device specs do not report IR learning.
        /// </summary>
        private void InitiateLearn(bool fastLearn)
        {
            // Kept in a field rather than a local because RunWorkerCompleted reads errMessage,
            // ProntoType and functionName from this same instance and passes it again to
            // RunWorkerAsync for the next row in fast-learn mode.
            this.learnIrWorkerArgs = new LearnIrWorkerArgs();
            this.learnIrWorkerArgs.fastLearn = fastLearn;
            // The raw flag is captured here for the worker, but RunWorkerCompleted reads
            // chkRawLearn again when it picks the conversion format, so both reads see the
            // checkbox at different moments.
            this.learnIrWorkerArgs.rawLearn = this.chkRawLearn.Checked;

            if (this.componentFunctionsDataGrid.SelectedRows.Count > 0 && this.componentFunctionsDataGrid.Rows[this.componentFunctionsDataGrid.SelectedRows[0].Index].Cells
                                                                        [MyDatabaseView.FunctionColumnHeaders.FunctionName.ToString()].Value != null)
            {
                this.learnIrWorkerArgs.functionName = this.componentFunctionsDataGrid.Rows[this.componentFunctionsDataGrid.SelectedRows[0].Index].Cells
                                                           [MyDatabaseView.FunctionColumnHeaders.FunctionName.ToString()].Value.ToString();
            }
            if (!IsDeviceConnected())
            {
                this.txtResult.Text = Program.RM.GetString("Database_DeviceConnection_Failure");
                return;
            }
            // Any value other than true stops the learn, so the device must positively report
            // support.
            if (DeviceSpecManager.GetDeviceSpecs(prontoType).SupportsIrLearning!=true)
            {
                this.txtResult.Text = Program.RM.GetString("Database_DeviceDoesNotSupportIrLearning");
                return;
            }
            this.learnIrWorkerArgs.ProntoType = this.prontoType.ToString();

            // Fast learn first arms the device with StartFastLearn; a nonzero code is translated
            // into text and neither the worker nor the dialog is started.
            if (fastLearn)
            {
                int result = CommDLL.StartFastLearn(this.prontoType.ToString(), 0);
                if (result != 0)
                {
                    this.txtResult.Text = CommDllErrorCodeTranslator.Translate(result);
                    return;
                }
                else
                {
                    this.txtResult.Text = "";
                    this.testLearnProgressDialog = new DbFunctionsTestDialog(Program.RM.GetString("Database_FastLearn_Progress"));
                    this.testLearnProgressDialog.CancelButton.Text = Program.RM.GetString("Database_CancelButton_Text");
                    this.testLearnProgressDialog.CancelButton.Visible = true;
                    // Both the Cancel click and the dialog's FormClosing run the cancel handler,
                    // so every Close of this dialog also requests worker cancellation and calls
                    // CancelFastLearn, including the Close calls in RunWorkerCompleted. The
                    // handlers are attached to a newly created dialog each time, so they do not
                    // pile up across learns.
                    this.testLearnProgressDialog.CancelButton.Click += new EventHandler(this.TestLearnCancelButton_Click);
                    this.testLearnProgressDialog.FormClosing += new FormClosingEventHandler(this.TestLearnCancelButton_Click);
                    this.currentOperation = CurrentOperation.FastLearnIr;
                }
            }
            else
            {
                // A normal learn offers no Cancel button; the dialog stays open until
                // RunWorkerCompleted closes it after the single attempt.
                this.testLearnProgressDialog = new DbFunctionsTestDialog(Program.RM.GetString("Database_LearnIR_DlgHeader"));
                this.testLearnProgressDialog.CancelButton.Visible = false;
                this.currentOperation = CurrentOperation.LearnIr;
            }
            // The project operation is set to FastLearn for both modes and is only returned to
            // Idle after the worker has fully stopped.
            SolutionManager.Instance.ActiveProject.CurrentProjectOperation = ProjectOperation.FastLearn;
            // The worker must start before ShowDialog, because ShowDialog blocks here until the
            // dialog closes. The worker's progress and completion events are handled on the UI
            // thread while the dialog runs its message loop.
            this.backGroundWorker.RunWorkerAsync(this.learnIrWorkerArgs);
            this.testLearnProgressDialog.ShowDialog();

            // The dialog can close while the worker is still running, for example while a cancel
            // request waits for the current device call to return. Messages are pumped until
            // IsBusy clears so that the completion handler still runs before the project goes back
            // to Idle.
            while (backGroundWorker.IsBusy)
            {
                Application.DoEvents();
            }
            SolutionManager.Instance.ActiveProject.CurrentProjectOperation = ProjectOperation.Idle;

        }

        /// <summary>
        /// Begins a test send for the clicked row and returns true only when the row's code parses,
        /// validates, and SendIR returns 0. It reads SelectedRows[0], so at least one row must be
        /// selected.
        /// </summary>
        private bool StartIrEvent(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Records whether the click landed on a row other than the first selected one, for use
            // by other handlers of this view.
            if (e.RowIndex != this.componentFunctionsDataGrid.SelectedRows[0].Index)
            {
                this.operationBeforeSelection = true;
            }
            else
            {
                this.operationBeforeSelection = false;
            }
            if (!IsDeviceConnected())
            {
                this.txtResult.Text = Program.RM.GetString("Database_DeviceConnection_Failure");
                return false;
            }
            this.txtResult.Text = "";

            // Rows without a function name, such as a blank trailing row, are ignored without any
            // message.
            if (this.componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.FunctionName.ToString()].Value == null)
            {
                return false;
            }

            // The code is parsed into the shared basicIrCode only to validate it here; SendIR
            // reads and parses the same cell again before sending.
            string irCodeFromGrid = this.componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.IrCode.ToString()].Value.ToString();
            if (!this.basicIrCode.FromString(irCodeFromGrid) || !this.basicIrCode.IsValidIr())
            {
                this.txtResult.Text = Program.RM.GetString("Database_InvalidIrCode");
                return false;
            }

            // The 250 default is kept for WhilePressed durations; any other duration type replaces
            // it with the row's own duration value, truncated to int. For example, a fixed
            // duration of 1000 gives a timeout of 1000.
            int timeoutValue = Convert.ToInt32(250f);
            IrDuration durationFromGrid = this.InterpretGridIrDuration(this.componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.Duration.ToString()].Value.ToString());
            if (durationFromGrid.Type != IrDurationType.WhilePressed)
            {
                timeoutValue = (int)durationFromGrid.Duration;
            }
            TestIrButtonCell testCell = this.componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.Test.ToString()] as TestIrButtonCell;
            int rt;
            // The test cell's timer starts only after a successful send. On failure the translated
            // error is shown, the cell is reset, and the caller receives false. SendIR reads
            // testCell.TimerValue before StartTimer is called here.
            if ((rt = this.SendIR(e.RowIndex)) == 0)
            {
                testCell.StartTimer(timeoutValue);
            }
            else
            {
                this.txtResult.Text = CommDllErrorCodeTranslator.Translate(rt);
                testCell.Reset();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Ends a test send. The success text is set first, and the first selected row's test cell
        /// is reset if it is a TestIrButtonCell (the as-cast yields null otherwise). The method
        /// returns whether StopIRCode reported 0.
        /// </summary>
        private bool StopIrEvent(object sender)
        {
            this.txtResult.Text = Program.RM.GetString("Database_Testing_Success");
            TestIrButtonCell testCell = this.componentFunctionsDataGrid.Rows[this.componentFunctionsDataGrid.SelectedRows[0].Index].Cells[FunctionColumnHeaders.Test.ToString()] as TestIrButtonCell;
            if (testCell != null)
            {
                testCell.Reset();
            }
            if (CommDLL.StopIRCode(this.prontoType.ToString(), 0) != 0)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Returns -1 for an out-of-range row index or an invalid code, otherwise the CommDLL send
        /// result. Protected codes are sent as parsed. Unprotected codes are sent only after a
        /// successful conversion to Ecf; if that conversion fails, result stays -1 and the
        /// translated text for -1 is shown.
        /// </summary>
        private int SendIR(int rowindex)
        {
            int result = -1;
            if (rowindex < 0 || rowindex >= this.componentFunctionsDataGrid.RowCount)
            {
                this.txtResult.Text = Program.RM.GetString("Database_InvalidIrCode");
                return result;
            }

            // A null IrCode cell becomes an empty string, so it goes through the same FromString
            // and IsValidIr checks instead of throwing on ToString.
            string irCode = "";
            if (this.componentFunctionsDataGrid.Rows[rowindex].Cells[FunctionColumnHeaders.IrCode.ToString()].Value != null)
            {
                irCode = this.componentFunctionsDataGrid.Rows[rowindex].Cells[FunctionColumnHeaders.IrCode.ToString()].Value.ToString();
            }
            if (!this.basicIrCode.FromString(irCode) || !this.basicIrCode.IsValidIr())
            {
                this.txtResult.Text = Program.RM.GetString("Database_InvalidIrCode");
                return result;
            }
            // A direct cast is used here, so a Test cell of another type raises
            // InvalidCastException, unlike the as-cast in StopIrEvent.
            TestIrButtonCell testCell = (TestIrButtonCell)(this.componentFunctionsDataGrid.Rows[rowindex].Cells[FunctionColumnHeaders.Test.ToString()]);
            // The IsRCSCode column decides whether the code is sent in its parsed form or
            // converted to Ecf first.
            bool isProtected = DatabaseAccess.InterpretDbStringProtected(this.componentFunctionsDataGrid.Rows[rowindex].Cells[FunctionColumnHeaders.IsRCSCode.ToString()].Value.ToString());
            if (isProtected)
            {
                result = CommDLL.SendIRCode(prontoType.ToString(), 0, testCell.TimerValue, this.basicIrCode.GetIrCodeData());
            }
            else if (this.basicIrCode.ConvertTo(IrFormat.Ecf))
            {
                result = CommDLL.SendIRCode(prontoType.ToString(), 0, testCell.TimerValue, this.basicIrCode.GetIrCodeData());
            }
            if(result == 0)
            { 
                this.txtResult.Text = Program.RM.GetString("Database_Testing_Progress");
            }
            else
            {
                this.txtResult.Text = CommDllErrorCodeTranslator.Translate(result);
            }


            return result;
        }

        /// <summary>
        /// Shows a modal test dialog naming the clicked row's function. It blocks until
        /// EndUserDialog or another Close call shuts it. It reuses the testLearnProgressDialog
        /// field, replacing any learn dialog reference held there.
        /// </summary>
        private void ShowUserDialog(object sender, DataGridViewCellMouseEventArgs e)
        {
            this.testLearnProgressDialog = new DbFunctionsTestDialog(Program.RM.GetString("Database_TestIR_DlgHeader"));
            testLearnProgressDialog.CancelButton.Visible = false;
            testLearnProgressDialog.StatusMessageLabel.Text = string.Format(Program.RM.GetString("Database_Testing_ProgressDlg"),
                                                                    this.componentFunctionsDataGrid.Rows[e.RowIndex].Cells[FunctionColumnHeaders.FunctionName.ToString()].Value.ToString());
            testLearnProgressDialog.ShowDialog();
        }


        /// <summary>
        /// Closes whichever dialog the shared field currently holds, whether it was created by a
        /// test or by a learn.
        /// </summary>
        private void EndUserDialog(object sender, EventArgs e)
        {
            if (this.testLearnProgressDialog != null)
            {
                testLearnProgressDialog.Close();
            }
        }

        #region Backgound worker methods
        /// <summary>
        /// Runs on a worker thread and leaves either ProgressStatus.Success or a translated error
        /// string in e.Result, which RunWorkerCompleted compares as a string. Learned bytes are
        /// written into the shared basicIrCode from this thread. Any exception is logged and
        /// swallowed, leaving e.Result unset.
        /// </summary>
        private void backGroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                BackgroundWorker worker = sender as BackgroundWorker;

                LearnIrWorkerArgs args = e.Argument as LearnIrWorkerArgs;
                byte[] irBuffer;
                int result = -1;

                if (!args.fastLearn)
                {
                    // A normal learn always reports percentage 0. ProgressChanged updates the
                    // dialog only when the percentage equals the parsed Success or Failure value.
                    worker.ReportProgress(0, args.functionName);
                    result = CommDLL.LearnIRCode(args.ProntoType, 0, out irBuffer, args.rawLearn);
                    if (result == 0)
                    {
                        // Only the raw bytes are stored here; conversion to Hex or Ecf and
                        // validation happen later on the UI thread in RunWorkerCompleted.
                        this.basicIrCode.SetLearnIrData(irBuffer, irBuffer.Length);
                        e.Result = ProgressStatus.Success;
                    }
                    else
                    {
                        e.Result = CommDllErrorCodeTranslator.Translate(result);
                    }

                }
                else if (args.fastLearn)
                {
                    // Fast learn makes at most three attempts, for cycle values 1, 2 and 3. A
                    // success breaks out immediately. A code in the listed set advances the cycle
                    // and keeps its translated text as the result. Any other code requests
                    // cancellation and stops. For example, two listed codes followed by a success
                    // end in Success on cycle 3, while three listed codes leave the third
                    // translated error in e.Result.
                    int cycle = 1;
                    int dummy;

                    while (cycle < 4)
                    {

                        if (cycle > 1)
                        {

                            // Attempts after the first report the parsed Failure value, which
                            // ProgressChanged turns into the relearn prompt. If TryParse fails,
                            // dummy becomes 0.
                            int.TryParse(MyDatabaseView.ProgressStatus.Failure, out dummy);
                            worker.ReportProgress(dummy, args.functionName);
                        }

                        else
                        {

                            // The first attempt reports the parsed Success value, which
                            // ProgressChanged shows as the initial learn prompt for the function.
                            int.TryParse(MyDatabaseView.ProgressStatus.Success, out dummy);
                            worker.ReportProgress(dummy, args.functionName);

                        }

                        // Blocks this worker thread until the device call returns; a cancel
                        // request is only seen after it does.
                        result = CommDLL.FastLearnIRCode(args.ProntoType, 0, 0, out irBuffer, args.rawLearn);
                        if (result == 0)
                        {
                            this.basicIrCode.SetLearnIrData(irBuffer, irBuffer.Length);
                            e.Result = ProgressStatus.Success;
                            break;
                        }

                        // Only these result codes lead to another attempt; every other nonzero
                        // code ends the fast learn through the cancel path below.
                        if (result == -22 || result == -25 || result == -34 || result == -38 || result == -43 || result == -44 || result == -46)
                        {
                            cycle = cycle + 1;
                            e.Result = CommDllErrorCodeTranslator.Translate(result);
                        }
                        else
                        {

                            // The cancellation request makes the check below set e.Cancel, so
                            // RunWorkerCompleted takes its cancelled branch and shows errMessage
                            // instead of e.Result.
                            worker.CancelAsync();
                            break;
                        }

                    }

                }
                // CancellationPending can come from the cancel handler (button or dialog closing)
                // or from the line above. With result -3 the translated device text becomes the
                // message; any other result gets the generic cancelled text. errMessage is written
                // to the same object that learnIrWorkerArgs refers to, so the completion handler
                // can read it.
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    if (result == -3)
                    {
                        args.errMessage = CommDllErrorCodeTranslator.Translate(result);
                    }
                    else
                    {
                        args.errMessage = Program.RM.GetString("Database_Learn_Cancelled");
                    }
                }

            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so RunWorkerCompleted sees no error and handles
                // the missing result as a failure text.
                Log.Exception("Error when doing background work ", ex);
            }

        }

        /// <summary>
        /// Runs on the UI thread after DoWork ends, taking exactly one of three branches: error,
        /// cancelled, or completed. In fast-learn mode the completed branch restarts the same
        /// worker, so this handler runs once per learned row.
        /// </summary>
        private void backGroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            if (e.Error != null)
            {
                string message = string.Format("An error occurred: {0}", e.Error.Message);
                MessageBox.Show(message);
                return;
            }

            else if (e.Cancelled)
            {
                // The cancelled branch calls CancelFastLearn in both learn modes and closes the
                // dialog only if it is still visible. That Close raises FormClosing, which runs
                // the cancel handler again.
                this.txtResult.Text = this.learnIrWorkerArgs.errMessage;
                CommDLL.CancelFastLearn(this.learnIrWorkerArgs.ProntoType, 0);
                this.currentOperation = CurrentOperation.NoOperation;
                if (this.testLearnProgressDialog.Visible)
                {
                    this.testLearnProgressDialog.Close();
                }
            }

            else
            {

                // bResult becomes true only when the learn succeeded and both the conversion and
                // IsValidIr passed. The success sound below depends on it.
                bool bResult = false;

                if (e.Result as string == ProgressStatus.Success)
                {
                    // Raw learning converts only to Ecf. Otherwise Hex is tried first, with Ecf as
                    // the fallback when Hex conversion fails.
                    if (this.chkRawLearn.Checked)
                    {
                        bResult = this.basicIrCode.ConvertTo(IrFormat.Ecf);
                    }
                    else
                    {
                        bResult = this.basicIrCode.ConvertTo(IrFormat.Hex);
                        if (!bResult)
                        {
                            bResult = this.basicIrCode.ConvertTo(IrFormat.Ecf);
                        }
                    }
                    if (bResult)
                    {
                        bResult = this.basicIrCode.IsValidIr();
                    }
                    if (bResult)
                    {
                        this.txtResult.Text = Program.RM.GetString("Database_Learn_Success");
                        // Only txtIrCode receives the learned code here; the grid row itself is
                        // not written by this handler.
                        this.txtIrCode.Text = this.basicIrCode.ToString();
                    }
                    else
                    {
                        this.txtResult.Text = Program.RM.GetString("Database_InvalidIrCode");
                    }
                }
                else
                {
                    // e.Result holds the translated device error, or null if DoWork threw. The
                    // error sound plays only during fast learn, and any playback exception is
                    // ignored.
                    this.txtResult.Text = e.Result as string;
                    if (this.currentOperation == CurrentOperation.FastLearnIr)
                    {
                        try
                        {
                            this.player.Stream = Resources.Error_Mono;
                            this.player.Play();
                        }
                        catch { }
                    }
                }
                // Fast learn moves on to the next row after every attempt, successful or not. The
                // `if (bResult)` guards only the success-sound block. Learning stops once the
                // selected row index equals Rows.Count - 2, the last row the loops in this file
                // visit. For example, with 5 grid rows, learning on row 3 closes the dialog, while
                // row 2 moves the selection to row 3.
                if (this.currentOperation == CurrentOperation.FastLearnIr)
                {
                    if (bResult)
                    try
                    {
                        this.player.Stream = Resources.Success_Mono;
                        this.player.Play();
                    }
                    catch { }
                    int rowindex = this.componentFunctionsDataGrid.SelectedRows[0].Index;
                    if (rowindex == this.componentFunctionsDataGrid.Rows.Count - 2)
                    {
                        CommDLL.CancelFastLearn(this.learnIrWorkerArgs.ProntoType, 0);
                        this.testLearnProgressDialog.Close();
                        this.currentOperation = CurrentOperation.NoOperation;
                        return;
                    }

                    // The worker is restarted from inside its own completion handler, which works
                    // because IsBusy is already false at this point. The same args object is
                    // reused with only functionName changed. The progress dialog stays open across
                    // rows, and the scroll position keeps the just-learned row at the top.
                    this.componentFunctionsDataGrid.Rows[rowindex + 1].Selected = true;
                    this.componentFunctionsDataGrid.FirstDisplayedScrollingRowIndex = rowindex;
                    this.learnIrWorkerArgs.functionName = this.componentFunctionsDataGrid.Rows[rowindex + 1].Cells
                                                          [FunctionColumnHeaders.FunctionName.ToString()].Value.ToString();
                    this.txtResult.Text = "";
                    worker.RunWorkerAsync(this.learnIrWorkerArgs);
                }
                else
                {
                    // A normal learn closes the dialog after one attempt whatever its outcome.
                    this.testLearnProgressDialog.Close();
                    this.currentOperation = CurrentOperation.NoOperation;
                }
            }

        }

        /// <summary>
        /// Maps the reported percentage to dialog text by comparing it with the parsed Success and
        /// Failure values; any other percentage is ignored. A Failure report also writes a failure
        /// line naming the function into txtResult.
        /// </summary>
        private void backGroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

            if (e.ProgressPercentage == int.Parse(ProgressStatus.Success))
            {
                this.testLearnProgressDialog.StatusMessageLabel.Text = string.Format(Program.RM.GetString("Database_Learn_Info"), e.UserState as string);
            }
            else if (e.ProgressPercentage == int.Parse(ProgressStatus.Failure))
            {
                this.testLearnProgressDialog.StatusMessageLabel.Text = string.Format(Program.RM.GetString("Database_ReLearn_Message"), e.UserState as string);
                this.txtResult.Text = string.Format(Program.RM.GetString("Database_Learn_Failure"), e.UserState as string);
            }
            
        }
        #endregion

        /// <summary>
        /// Also attached to the dialog's FormClosing event, which has a compatible signature. It
        /// requests worker cancellation and tells the device to cancel fast learn. The worker
        /// notices the request only after its current device call returns.
        /// </summary>
        private void TestLearnCancelButton_Click(object sender, System.EventArgs e)
        {
            this.backGroundWorker.CancelAsync();
            CommDLL.CancelFastLearn(this.prontoType.ToString(), 0);
        }


        /// <summary>
        /// Updates the conflicting function in the currently selected row in the project
        /// Returns true on success else false
        /// </summary>
        internal bool UpdateConflictInProject()
        {
            // Without a database pane there is no active project to update, so nothing changes.
            if (this.databasePane == null)
            {
                return false;
            }

            string functionName = this.componentFunctionsDataGrid.CurrentRow.Cells[FunctionColumnHeaders.FunctionName.ToString()].EditedFormattedValue.ToString();
            // CodeLinkId identifies the project function to update; a non-numeric value returns
            // false without touching the row.
            string codeLinkId = this.componentFunctionsDataGrid.CurrentRow.Cells[FunctionColumnHeaders.CodeLinkId.ToString()].Value.ToString();
            int tempId = 0;
            if (!int.TryParse(codeLinkId, out tempId))
            {
                return false;
            }

            // Only IR and Serial control types are handled; any other type falls through to false.
            // The row is marked in sync only when DbSyncManager reports success. Duration and
            // SerialCodeType use EditedFormattedValue, so a pending, uncommitted edit in those
            // cells is what gets saved.
            switch (this.componentControlType)
            {
                case DeviceControlType.IR:
                    string durationValue = this.componentFunctionsDataGrid.CurrentRow.Cells[FunctionColumnHeaders.Duration.ToString()].EditedFormattedValue.ToString();
                    string irCode = this.componentFunctionsDataGrid.CurrentRow.Cells[FunctionColumnHeaders.IrCode.ToString()].Value.ToString();
                    string protectedFlag = this.componentFunctionsDataGrid.CurrentRow.Cells[FunctionColumnHeaders.IsRCSCode.ToString()].Value.ToString();
                    IrDuration irDuration = this.InterpretGridIrDuration(durationValue);
                    bool isProtected = DatabaseAccess.InterpretDbStringProtected(protectedFlag);
                    if (this.databasePane.ActiveProject.DbSyncManager.UpdateConflictInProject(irCode, isProtected, irDuration, this.currentComponentId, tempId))
                    {
                        this.componentFunctionsDataGrid.CurrentRow.Cells[FunctionColumnHeaders.OutOfSync.ToString()].Value = this.bmpCheck;
                        this.componentFunctionsDataGrid.CurrentRow.Cells[FunctionColumnHeaders.OutOfSync.ToString()].ToolTipText = "";
                        return true;
                    }
                    break;
                case DeviceControlType.Serial:
                    string serialCode = this.componentFunctionsDataGrid.CurrentRow.Cells[FunctionColumnHeaders.SerialCode.ToString()].Value.ToString();
                    string repeatFlag = this.componentFunctionsDataGrid.CurrentRow.Cells[FunctionColumnHeaders.RepeatFlag.ToString()].Value.ToString();
                    string duration = this.componentFunctionsDataGrid.CurrentRow.Cells[FunctionColumnHeaders.Duration.ToString()].Value.ToString();
                    string serialCommandType = this.componentFunctionsDataGrid.CurrentRow.Cells[FunctionColumnHeaders.SerialCodeType.ToString()].EditedFormattedValue.ToString();
                    SerialCommandType commandType = DatabaseAccess.InterpretDbStringSerialCommandType(serialCommandType);
                    bool repeat = this.InterpretGridRepeatFlag(repeatFlag);
                    // For serial rows the Duration column holds the repeat delay text, which
                    // InterpretGridRepeatDelay turns into an unsigned delay.
                    uint delay = this.InterpretGridRepeatDelay(duration);
                    if (this.databasePane.ActiveProject.DbSyncManager.UpdateConflictInProject(serialCode, repeat, delay, commandType, this.currentComponentId, tempId))
                    {
                        this.componentFunctionsDataGrid.CurrentRow.Cells[FunctionColumnHeaders.OutOfSync.ToString()].Value = this.bmpCheck;
                        this.componentFunctionsDataGrid.CurrentRow.Cells[FunctionColumnHeaders.OutOfSync.ToString()].ToolTipText = "";
                        return true;
                    }
                    break;
            }
            return false;
        }


        /// <summary>
        /// Updates all conflicting functions in the project with the values of their rows in the componentfunctions DataGridView.
        /// Returns false on failure else true
        /// </summary>
        internal bool UpdateAllConflictsInProject()
        {
            // Without a database pane nothing can be updated, and only this case returns false
            // before the loop.
            if (this.databasePane == null)
            {
                return false;
            }

            // Rows.Count - 1 leaves out the last grid row. Only rows whose OutOfSync value equals
            // bmpWarning are processed, and rows with a non-numeric CodeLinkId are skipped. A
            // failed update leaves the warning in place, yet the loop continues and the method
            // still returns true.
            for (int i = 0; i < this.componentFunctionsDataGrid.Rows.Count - 1; i++)
            {
                if (this.componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.OutOfSync.ToString()].Value.Equals(this.bmpWarning))
                {
                    int tempId = -1;

                    if (int.TryParse(this.componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.CodeLinkId.ToString()].Value.ToString(), out tempId))
                    {
                        string functionName = this.componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.FunctionName.ToString()].EditedFormattedValue.ToString();
                        string codeLinkId = this.componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.CodeLinkId.ToString()].Value.ToString();

                        if (!int.TryParse(codeLinkId, out tempId))
                        {
                            return false;
                        }

                        switch (this.componentControlType)
                        {
                            case DeviceControlType.IR:
                                string durationValue = this.componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.Duration.ToString()].EditedFormattedValue.ToString();
                                string irCode = this.componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.IrCode.ToString()].Value.ToString();
                                string protectedFlag = this.componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.IsRCSCode.ToString()].Value.ToString();
                                IrDuration irDuration = this.InterpretGridIrDuration(durationValue);
                                bool isProtected = DatabaseAccess.InterpretDbStringProtected(protectedFlag);
                                if (this.databasePane.ActiveProject.DbSyncManager.UpdateConflictInProject(irCode, isProtected, irDuration, this.currentComponentId, tempId))
                                {
                                    this.componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.OutOfSync.ToString()].Value = bmpCheck;
                                    this.componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.OutOfSync.ToString()].ToolTipText = "";
                                }
                                break;
                            case DeviceControlType.Serial:
                                string serialCode = this.componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.SerialCode.ToString()].Value.ToString();
                                string repeatFlag = this.componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.RepeatFlag.ToString()].Value.ToString();
                                string duration = this.componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.Duration.ToString()].Value.ToString();
                                string serialCommandType = this.componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.SerialCodeType.ToString()].EditedFormattedValue.ToString();
                                SerialCommandType commandType = DatabaseAccess.InterpretDbStringSerialCommandType(serialCommandType);
                                bool repeat = this.InterpretGridRepeatFlag(repeatFlag);
                                uint delay = this.InterpretGridRepeatDelay(duration);
                                if (this.databasePane.ActiveProject.DbSyncManager.UpdateConflictInProject(serialCode, repeat, delay, commandType, this.currentComponentId, tempId))
                                {
                                    this.componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.OutOfSync.ToString()].Value = bmpCheck;
                                    this.componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.OutOfSync.ToString()].ToolTipText = "";
                                }
                                break;
                        }

                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Updates the conflicting function in the database with the values of the selected row in the project.
        /// Returns true on success else false
        /// </summary>
        internal bool UpdateConflictInDatabase()
        {
            // Reads the project's stored function into the grid's bound DataRow, then writes the
            // same values back through UpdateConflictInProject, so grid and project end up equal.
            // The row is marked with bmpCheck whatever that update call returns.
            int tempId = -1;
            if (!int.TryParse(this.componentFunctionsDataGrid.CurrentRow.Cells[FunctionColumnHeaders.CodeLinkId.ToString()].Value.ToString(), out tempId))
            {
                return false;
            }
            IDbFunction function = this.databasePane.ActiveProject.DbSyncManager.GetFunctionFromProject(this.currentComponentId, tempId);
            if (function == null)
            {
                return false;
            }
            // Writing to the bound DataRow rather than to the cells lets data binding refresh the
            // grid, which requires the row to be bound to a DataRowView.
            DataRowView rowView = this.componentFunctionsDataGrid.CurrentRow.DataBoundItem as DataRowView;
            DataRow row = rowView.Row;
            switch (this.componentControlType)
            {
                case DeviceControlType.IR:
                    IDbIrFunction irFunction = function as IDbIrFunction;
                    // A WhilePressed duration is shown as the localized default text, and any
                    // other duration goes through ConvertDBGridDurationForDisplay. Column keys mix
                    // FunctionColumnHeaders and MyDbFunctionHeaders names, so each key string must
                    // match a column of the bound table.
                    if (irFunction.IrDuration.Type == IrDurationType.WhilePressed)
                    {
                        row[MyDatabaseView.FunctionColumnHeaders.Duration.ToString()] = Program.RM.GetString("Database_DefaultDuration");
                    }
                    else
                    {
                        row[MyDbFunctionHeaders.Duration.ToString()] = DatabaseAccess.ConvertDBGridDurationForDisplay(irFunction.IrDuration);
                    }
                    row[MyDbFunctionHeaders.IsRCSCode.ToString()] = DatabaseAccess.ConvertToDbStringProtected(irFunction.ProtectedCode);
                    row[MyDbFunctionHeaders.IRCode.ToString()] = irFunction.IrCode;
                    this.databasePane.ActiveProject.DbSyncManager.UpdateConflictInProject(irFunction.IrCode, irFunction.ProtectedCode, irFunction.IrDuration, this.currentComponentId, tempId);
                    break;
                case DeviceControlType.Serial:
                    IDbSerialFunction serialFunction = function as IDbSerialFunction;
                    row[MyDbFunctionHeaders.SerialCode.ToString()] = serialFunction.Command;
                    row[MyDbFunctionHeaders.SerialCodeType.ToString()] = DatabaseAccess.ConvertToDbStringSerialCommandType(serialFunction.CommandType);
                    // A repeating serial command shows the repeat text and its formatted delay; a
                    // non-repeating one shows the no-repeat and send-once texts in the RepeatFlag
                    // and Duration columns.
                    if (serialFunction.CommandRepeat == true)
                    {
                        row[MyDatabaseView.FunctionColumnHeaders.RepeatFlag.ToString()] = Program.RM.GetString("Database_RepeatValue");
                        row[MyDbFunctionHeaders.Duration.ToString()] = DatabaseAccess.ConvertToDbStringRSDuration(serialFunction.CommandRepeatDelay);
                    }
                    else if (serialFunction.CommandRepeat == false)
                    {
                        row[MyDbFunctionHeaders.RepeatFlag.ToString()] = Program.RM.GetString("Database_NoRepeatValue");
                        row[MyDatabaseView.FunctionColumnHeaders.Duration.ToString()] = Program.RM.GetString("Database_SendOnce");
                    }
                    this.databasePane.ActiveProject.DbSyncManager.UpdateConflictInProject(serialFunction.Command, serialFunction.CommandRepeat, serialFunction.CommandRepeatDelay, serialFunction.CommandType, this.currentComponentId, tempId);
                    break;
            }
            this.componentFunctionsDataGrid.CurrentRow.Cells[FunctionColumnHeaders.OutOfSync.ToString()].Value = this.bmpCheck;
            this.componentFunctionsDataGrid.CurrentRow.Cells[FunctionColumnHeaders.OutOfSync.ToString()].ToolTipText = "";

            // Refreshes the detail controls so they show the values just copied from the project.
            this.DisplayValuesOfFunction(this.componentFunctionsDataGrid.CurrentRow.Index);
            return true;
        }


        /// <summary>
        /// Updates all the conflicting functions in the database with values of selected row of the project.
        /// Returns true on success else false
        /// </summary>
        internal bool UpdateAllConflictsInDatabase()
        {
            // Applies the same project-to-grid copy as UpdateConflictInDatabase to every row
            // marked with bmpWarning, skipping rows whose id is non-numeric or whose project
            // function is not found. It always returns true and afterwards refreshes the detail
            // controls for the first selected row, if there is one.
            for (int i = 0; i < this.componentFunctionsDataGrid.Rows.Count - 1; i++)
            {
                int tempId = -1;
                if (int.TryParse(this.componentFunctionsDataGrid.Rows[i].Cells
                    [FunctionColumnHeaders.CodeLinkId.ToString()].Value.ToString(), out tempId))
                { 
                    if (this.componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.OutOfSync.ToString()].Value.Equals(this.bmpWarning))
                    {
                        IDbFunction function = this.databasePane.ActiveProject.DbSyncManager.GetFunctionFromProject(this.currentComponentId, tempId);
                        if (function != null)
                        {
                            DataRowView rowView = this.componentFunctionsDataGrid.Rows[i].DataBoundItem as DataRowView;
                            DataRow row = rowView.Row;
                            switch (this.componentControlType)
                            {
                                case DeviceControlType.IR:
                                    IDbIrFunction irFunction = function as IDbIrFunction;
                                    if (irFunction.IrDuration.Type == IrDurationType.WhilePressed)
                                    {
                                        row[MyDatabaseView.FunctionColumnHeaders.Duration.ToString()] = Program.RM.GetString("Database_DefaultDuration");
                                    }
                                    else
                                    {
                                        row[MyDbFunctionHeaders.Duration.ToString()] = DatabaseAccess.ConvertDBGridDurationForDisplay(irFunction.IrDuration);
                                    }
                                    row[MyDbFunctionHeaders.IsRCSCode.ToString()] = DatabaseAccess.ConvertToDbStringProtected(irFunction.ProtectedCode);
                                    row[MyDbFunctionHeaders.IRCode.ToString()] = irFunction.IrCode;
                                    this.databasePane.ActiveProject.DbSyncManager.UpdateConflictInProject(irFunction.IrCode, irFunction.ProtectedCode, irFunction.IrDuration, this.currentComponentId, tempId);
                                    break;
                                case DeviceControlType.Serial:
                                    IDbSerialFunction serialFunction = function as IDbSerialFunction;
                                    row[MyDbFunctionHeaders.SerialCode.ToString()] = serialFunction.Command;
                                    row[MyDbFunctionHeaders.SerialCodeType.ToString()] = DatabaseAccess.ConvertToDbStringSerialCommandType(serialFunction.CommandType);
                                    if (serialFunction.CommandRepeat == true)
                                    {
                                        row[MyDatabaseView.FunctionColumnHeaders.RepeatFlag.ToString()] = Program.RM.GetString("Database_RepeatValue");
                                        row[MyDbFunctionHeaders.Duration.ToString()] = DatabaseAccess.ConvertToDbStringRSDuration(serialFunction.CommandRepeatDelay);
                                    }
                                    else if (serialFunction.CommandRepeat == false)
                                    {
                                        row[MyDbFunctionHeaders.RepeatFlag.ToString()] = Program.RM.GetString("Database_NoRepeatValue");
                                        row[MyDatabaseView.FunctionColumnHeaders.Duration.ToString()] = Program.RM.GetString("Database_SendOnce");
                                    }
                                    this.databasePane.ActiveProject.DbSyncManager.UpdateConflictInProject(serialFunction.Command, serialFunction.CommandRepeat, serialFunction.CommandRepeatDelay, serialFunction.CommandType, this.currentComponentId, tempId);
                                    break;
                            }
                            this.componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.OutOfSync.ToString()].Value = this.bmpCheck;
                            this.componentFunctionsDataGrid.Rows[i].Cells[FunctionColumnHeaders.OutOfSync.ToString()].ToolTipText = "";
                        }
                    }
                }
            }
            if (componentFunctionsDataGrid.SelectedRows.Count > 0)
            {
                this.DisplayValuesOfFunction(componentFunctionsDataGrid.SelectedRows[0].Index);
            }
            return true;
        }

        /// <summary>
        /// Selects the next conflicting function after the currently selected row, wrapping around.
        /// Returns true if one was found else false
        /// </summary>
        internal bool ShowNextConflict()
        {
            // Searches forward from the row after the first selected one and wraps to 0 once past
            // Rows.Count - 2. Reaching the starting row means a full circle with no conflict, so
            // it returns false; the starting row itself is never tested. For example, with 5 rows
            // and row 2 selected, rows 3, 0 and 1 are tried before returning false.
            int started = this.componentFunctionsDataGrid.SelectedRows[0].Index;
            int next = started + 1;

            if (next > this.componentFunctionsDataGrid.Rows.Count - 2)
            {
                next = 0;
            }

            for (int i = next; i < (this.componentFunctionsDataGrid.Rows.Count - 1); i++)
            {
                if (started == i)
                {
                    return false;
                }
                else if (this.ShowConflictFunction(i))
                {
                    int cellNum = this.componentFunctionsDataGrid.Columns[FunctionColumnHeaders.OutOfSync.ToString()].Index;
                    // Moving CurrentCell to the OutOfSync column of the found row brings that row
                    // into focus in the grid.
                    this.componentFunctionsDataGrid.CurrentCell = this.componentFunctionsDataGrid[cellNum, i];
                    return true;
                }
                else if (i == this.componentFunctionsDataGrid.Rows.Count - 2)
                {
                    // Setting i to -1 lets the loop's increment restart the scan at row 0, which
                    // produces the wrap-around.
                    i = -1;
                }
            }
            return false;
        }


    }
}
