using System;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{

    /// <summary>
    /// Used to represent the master project tab and it's controls in ProntoEdit
    ///   -handles the UI-specific events on the tab page
    /// </summary>
    public class MasterProjectPage : TabPage
    {
        //flag used to perform initialization on the UI controls the first time the tab page is displayed
        //is set to true after the UI controls are initialized
        private bool _controlsInitialized = false;

        //reference to the solution for the currently displayed master project
        private Solution _solution = null;

        /// <summary>
        /// Name edits are pushed into the model live as the user types, and only become an undoable
        /// command on Leave.
        /// </summary>
        private Controls.TextBoxControl _txtMasterProjectName;

        private Controls.AutoscrollTextBox _txtMasterProjectComments;

        /// <summary>
        /// True means the next keystroke starts a new edit session, so the pre-edit name is
        /// captured then.
        /// </summary>
        private bool _startChangingMasterProjectName = true;

        /// <summary>
        /// Name held before the current typing session. Submit restores it so the command records
        /// the real old value.
        /// </summary>
        private string _oldMasterProjectName = "";

        /// <summary>
        /// Used to initialize all the UI controls on the tab page with the data of the master project
        /// </summary>
        private void InitializeControls()
        {
            if (_controlsInitialized)
            {
                return;
            }

            _controlsInitialized = true;

            // Retreive the reference for all UI controls
            _txtMasterProjectComments = Controls["txtMasterProjectComments"]
                                        as Controls.AutoscrollTextBox;
            _txtMasterProjectName = Controls["txtMasterProjectName"]
                                         as Controls.TextBoxControl;

            //_solution is already set when this function is called, hence no need to set it again here

            // Associate handlers to events for all UI controls
            _txtMasterProjectComments.Leave +=
                new EventHandler(TxtMasterProjectComments_Leave);
            _txtMasterProjectComments.HandleUndoRedo +=
                new EventHandler<Controls.UndoRedoEventArgs>(TxtMasterProjectComments_HandleUndoRedo);
            _txtMasterProjectName.Leave +=
                new EventHandler(TxtMasterProjectName_Leave);
            _txtMasterProjectName.HandleUndoRedo +=
                new EventHandler<Controls.UndoRedoEventArgs>(TxtMasterProjectName_HandleUndoRedo);
            _txtMasterProjectName.TextChanged +=
                new EventHandler(TxtMasterProjectName_TextChanged);
        }

        /// <summary>
        /// Handler for the TextChanged event raised in the masterProjectName textBox.
        /// This function will change the displayed master project name text.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtMasterProjectName_TextChanged(object sender, EventArgs e)
        {
            if (_solution == null)
            {
                return;
            }

            string name = (sender as Controls.TextBoxControl).Text;

            if (_startChangingMasterProjectName)
            {
                _startChangingMasterProjectName = false;
                // The original name is saved once per session, before the first live write
                // overwrites it.
                _oldMasterProjectName = _solution.DataManager.MasterProjectName;
            }
            
            // This live write happens without a command, so it does not pass through undo.
            // SubmitMasterProjectNameChanged later turns the whole session into one command.
            _solution.DataManager.MasterProjectName = name;
        }

        /// <summary>
        /// Used to subscribe to events triggered on the solution (if it is provided)
        /// and it's attributes (masterProjectName in this case)
        /// </summary>
        /// <param name="solution"></param>
        private void SubscribeToMasterProjectEvents(Solution solution)
        {
            if (solution != null)
            {
                solution.DataManager.SolutionDataManagerAttributeChanged += 
                    new EventHandler<SolutionDataManagerAttributeChangeEventArgs>(DataManager_SolutionDataManagerAttributeChanged);
            }
        }


        /// <summary>
        /// Used to unsubscribe to events triggered on the solution (if it is provided)
        /// and it's attributes (masterProjectName in this case)
        /// </summary>
        /// <param name="solution"></param>
        private void UnsubscribeToMasterProjectEvents(Solution solution)
        {
            if (solution != null)
            {
                solution.DataManager.SolutionDataManagerAttributeChanged -=
                    new EventHandler<SolutionDataManagerAttributeChangeEventArgs>(DataManager_SolutionDataManagerAttributeChanged);
            }
        }

        /// <summary>
        /// Handles changes on usercomments (which is part of solution data manager attributes)
        /// and handles creations of a command to commit the changes to the solution to which the currently
        /// displayed master project belongs.  The command is added to the command manager associated with the solution
        /// </summary>
        /// <param name="sender"></param>
        private void SubmitUserCommentsChanged(object sender)
        {
            if (_solution == null)
            {
                return;
            }

            string userComments = (sender as Controls.AutoscrollTextBox).Text;

            if (_solution.DataManager.UserComments == userComments)
            {
                return;
            }

            // Comments are committed only on Leave, undo, or CommitUnsavedWork, never per
            // keystroke.
            UserCommentCommand command =
                new UserCommentCommand(userComments, _solution.DataManager);
            if (!_solution.CommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
                command = null;
                (sender as TextBox).Text = _solution.DataManager.UserComments;
            }

        }



        private void SubmitMasterProjectNameChanged(object sender)
        {
            if (_solution == null)
            {
                return;
            }

            string masterProjectName = (sender as Controls.TextBoxControl).Text;
                // The pre-edit name is restored first, so the command sees the correct old value
                // and the equality check compares against the original name.
                _solution.DataManager.MasterProjectName = _oldMasterProjectName;

                // If the text is unchanged since the session began, no command is created. The
                // session flag is still reset in this case, so the next keystroke re-captures the
                // old name.
                if (_solution.DataManager.MasterProjectName == masterProjectName)
                {
                    _startChangingMasterProjectName = true;
                    return;
                }


                MasterProjectNameCommand command =
                    new MasterProjectNameCommand(masterProjectName);
                if (!_solution.CommandManager.SubmitCommand(this, command))
                {
                    command.Dispose();
                    command = null;
                    (sender as Controls.TextBoxControl).Text = _solution.DataManager.MasterProjectName;
                }
                
            // The session flag is also reset after a command was attempted.
            _startChangingMasterProjectName = true;
        }



        /// <summary>
        /// Refreshes the contents of all the UI controls with the data from the provided solution
        /// </summary>
        /// <param name="solution"></param>
        public void RefreshPage(Solution solution)
        {
            if (_solution == solution)
            {
                return;
            }

            // The old solution is unsubscribed before the field is replaced. A null old solution
            // is a no-op.
            UnsubscribeToMasterProjectEvents(_solution);
            SubscribeToMasterProjectEvents(solution);
            _solution = solution;

            // Control lookup happens lazily on the first refresh. Setting Text below assumes that
            // lookup found both controls.
            InitializeControls();

            // Fill the controls with project specific information
            this._txtMasterProjectComments.Text = solution.DataManager.UserComments;
            // The assignment raises TextChanged, which captures the old name and writes it back
            // unchanged.
            this._txtMasterProjectName.Text = solution.DataManager.MasterProjectName;
        }

        public void CommitUnsavedWork()
        {
            //protects against the case where the MasterProjectContext is never initialized
            if (_solution == null)
            {
                return;
            }
            //commit unsaved work if the text box that might have changes has focus
            if (_txtMasterProjectName.Focused)
            {
                this.SubmitMasterProjectNameChanged(_txtMasterProjectName);
            }
            else if (_txtMasterProjectComments.Focused)
            {
                this.SubmitUserCommentsChanged(_txtMasterProjectComments);
            }
        }


        private void TxtMasterProjectComments_HandleUndoRedo(object sender, Controls.UndoRedoEventArgs e)
        {
            if (e.curOperation.Equals("Undo"))
            {
                // Pending typing is committed first so that Undo reverts it instead of an older
                // command.
                this.SubmitUserCommentsChanged(sender);
                if (_solution.CommandManager.CanUndo)
                {
                    _solution.CommandManager.Undo();
                }
            }
            else if (e.curOperation.Equals("Redo"))
            {
                if (_solution.CommandManager.CanRedo)
                {
                    _solution.CommandManager.Redo();
                }
            }
        }

        private void TxtMasterProjectComments_Leave(object sender, EventArgs e)
        {
            this.SubmitUserCommentsChanged(sender);
        }


        private void TxtMasterProjectName_HandleUndoRedo(object sender, Controls.UndoRedoEventArgs e)
        {
            if (e.curOperation.Equals("Undo"))
            {
                this.SubmitMasterProjectNameChanged(sender);
                if (_solution.CommandManager.CanUndo)
                {
                    _solution.CommandManager.Undo();
                }
            }
            else if (e.curOperation.Equals("Redo"))
            {
                if (_solution.CommandManager.CanRedo)
                {
                    _solution.CommandManager.Redo();
                }
            }
        }

        private void TxtMasterProjectName_Leave(object sender, EventArgs e)
        {
            this.SubmitMasterProjectNameChanged(sender);
        }

        private void DataManager_SolutionDataManagerAttributeChanged(object sender, SolutionDataManagerAttributeChangeEventArgs e)
        {
            // Changes this page made itself are skipped, since the text boxes already show them.
            if (e.Initiator == this)
            {
                return;
            }

            if (e.MasterProjectNameChanged)
            {
                // This raises TextChanged, which starts a new name-edit session from the incoming
                // value.
                this._txtMasterProjectName.Text = (sender as SolutionDataManager).MasterProjectName;
            }
            if (e.UsercommentsChanged)
            {
                this._txtMasterProjectComments.Text = (sender as SolutionDataManager).UserComments;
            }

        }

    }
}
