/*
 * Shows the active project's name, user comments and type on a property-pane tab, and turns edits
 * into commands submitted through the project's CommandManager. RefreshPage binds the page to a
 * SystemActivity's ControlPanelSettings and to the active project's DataManager. It subscribes to
 * their change events so that changes made elsewhere are copied back into the controls, and Reset
 * detaches from them. Text edits are submitted when a box loses focus, when Enter moves focus on,
 * on undo, or through CommitUnsavedWork, and a rejected command puts the model's value back in the
 * box. The Submit flag keeps radio buttons checked from code from issuing a type-change command.
 */
using System;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Defines a tab of a property pane. It allows the display of
    /// certain properties on the page.
	/// </summary>
	public class ProjectPage : System.Windows.Forms.TabPage
	{
        /// <summary>
        /// Taken from the active project in RefreshPage. Every command this page issues goes
        /// through it, so no edit can be submitted before the first RefreshPage.
        /// </summary>
        CommandManager commandManager;
        /// <summary>
        /// Settings object whose change event the page handles. Reset sets it to null, and
        /// CommitUnsavedWork does nothing while both it and currentDataManager are null.
        /// </summary>
        ControlPanelSettings currentCPCettings;
        /// <summary>
        /// Data manager whose attribute event the page handles and whose UserComments the comments
        /// box is compared with. Reset sets it to null.
        /// </summary>
        DataManager currentDataManager;
        /// <summary>
        /// Project whose ProntoTypeChanged event is detached when the data manager is unsubscribed,
        /// so it must still hold the previous project at that moment.
        /// </summary>
        Project activeProject;

        #region Auto Generated Methods, Delegates and Eventhandlers
        /// <summary>
        /// Set on the first CheckAndInitializeControls call, so control lookup, handler wiring and
        /// radio button creation happen once per page.
        /// </summary>
        bool initializeControls;
        Zentevik.Pronto.Controls.TextBoxControl textProjectName;
        Zentevik.Pronto.Controls.AutoscrollTextBox textComments;
        /// <summary>
        /// Holds one radio button per type listed in the configuration, built in
        /// CheckAndInitializeControls.
        /// </summary>
        private System.Windows.Forms.GroupBox grpBxPrjType;
       
     #region CP Settings Events
        private void SubscribeToCPSettingsEvents(ControlPanelSettings controlPanelSetting)
        {
            controlPanelSetting.ControlPanelSettingsChanged +=
            new System.EventHandler<ControlPanelSettingsChangeEventArgs>(cp_controlPanelSettingsChanged);
        }

        /// <summary>
        /// Accepts null, so RefreshPage can call it before anything was ever bound. Removing an
        /// equal delegate for the same handler undoes the subscription made in
        /// SubscribeToCPSettingsEvents.
        /// </summary>
        private void UnSubscribeToPrevElementEvents(ControlPanelSettings cpSettings)
        {
            if (cpSettings == null) return;
            cpSettings.ControlPanelSettingsChanged -=
                new System.EventHandler<ControlPanelSettingsChangeEventArgs>(cp_controlPanelSettingsChanged);

        }
        void cp_controlPanelSettingsChanged(object sender, ControlPanelSettingsChangeEventArgs e)
        {
            
            // A change this page submitted carries it as Initiator and is skipped, since the box
            // already shows that value; of the other changes, only a project name change touches
            // the page.
            if (e.Initiator == this) return;
            if (e.ProjectNameChanged)
            {
                textProjectName.Text = (sender as ControlPanelSettings).ProjectName;
            }
           
        }
    #endregion
     
        #region Data Manager Events
        /// <summary>
        /// Besides the DataManager event, this also detaches ProntoTypeChanged from activeProject,
        /// which is why RefreshPage calls it before activeProject is replaced.
        /// </summary>
        private void UnSubscribeToPrevElementEvents(DataManager dataManager)
        {
            if (dataManager == null)
            {
                return;
            }
            dataManager.DataManagerAttributeChanged -=
                new EventHandler<DataManagerAttributeChangeEventArgs>(dm_dataManagerAttributesChanged);
            
            // This detaches from the project the page last attached to.
            if (activeProject != null)
                activeProject.ProntoTypeChanged -= ActiveProject_ProntoTypeChanged;
        }
       
        private void SubscribeToDataManagerEvents(DataManager dataManager)
        {
            dataManager.DataManagerAttributeChanged +=
                new System.EventHandler<DataManagerAttributeChangeEventArgs>(dm_dataManagerAttributesChanged);

            // The project subscribed here is read from SolutionManager, not from the activeProject
            // field.
            SolutionManager.Instance.ActiveProject.ProntoTypeChanged += ActiveProject_ProntoTypeChanged;
        }

        /// <summary>
        /// Moves the radio check to match a type change started elsewhere;
        /// CheckProntoTypeRadioButtons keeps that check from issuing a new command.
        /// </summary>
        void ActiveProject_ProntoTypeChanged(object sender, ProjectProntoTypeChangeEventArgs e)
        {
            if (e.Initiator == this) return;

            if (e.ProntoTypeChanged)
                CheckProntoTypeRadioButtons(e.prontoType);
        }
      
        void dm_dataManagerAttributesChanged(object sender, DataManagerAttributeChangeEventArgs e)
        {
            // Subscribe only for Userscomments.
            if (e.Initiator == this)
                return;

            // Any attribute change not started by this page reloads the comments box from the
            // sender's UserComments.
            textComments.Text = (sender as DataManager).UserComments;
        }
        #endregion
        #endregion
        

        public void RefreshPage(SystemActivity activity)
        {
            // Returns at once when the activity carries the settings object already bound, so
            // repeated refreshes keep subscriptions and text as they are.
            if (currentCPCettings == activity.ControlPanelSettings)
                return;
            
            // Each old source is detached before its field is overwritten, because the unsubscribe
            // methods work from the old references.
            UnSubscribeToPrevElementEvents(currentCPCettings);
            currentCPCettings = activity.ControlPanelSettings;
            SubscribeToCPSettingsEvents(currentCPCettings);

            UnSubscribeToPrevElementEvents(currentDataManager);
            currentDataManager = SolutionManager.Instance.ActiveProject.DataManager;
            SubscribeToDataManagerEvents(currentDataManager);

            // Controls must exist before any text or radio button is set below.
            CheckAndInitializeControls();
            activeProject = SolutionManager.Instance.ActiveProject;
            commandManager = activeProject.CommandManager;
            textProjectName.Text = currentCPCettings.ProjectName;
            textComments.Text = currentDataManager.UserComments;

            CheckProntoTypeRadioButtons(activeProject.ProntoType);

            Collection<ProntoType> supportedProntoTypes = UserPreferences.Instance.GetSupportedProntoTypes();

            // With zero or one supported type there is nothing to choose, so the type group box is
            // hidden.
            if (supportedProntoTypes.Count < 2)
                grpBxPrjType.Visible = false;
        }

        /// <summary>
        /// Checks each button whose text maps to the given type. Submit is cleared around the
        /// assignment, so the CheckedChanged it raises returns in radPronto_CheckedChanged without
        /// submitting a command.
        /// </summary>
        private void CheckProntoTypeRadioButtons(ProntoType type)
        {
            foreach (RadioButton radButton in grpBxPrjType.Controls)
            {
                if (radButton != null &&
                    Project.GetProntoTypeFromString(radButton.Text) == type)
                {
                    Submit = false;
                    radButton.Checked = true;
                    Submit = true;
                }
            }
        }
       
        /// <summary>
        /// Only a focused box needs this, since an unfocused box was already submitted on Leave. A
        /// box whose text equals the model value is left alone.
        /// </summary>
        public void CommitUnsavedWork()
        {
            if (currentCPCettings == null && currentDataManager == null)
                return;

            if (textProjectName.Focused && textProjectName.Text != currentCPCettings.ProjectName)
            {
                this.SubmitProjectNameChanged(textProjectName);
            }
            if (textComments.Focused && textComments.Text != currentDataManager.UserComments)
            {
                this.SubmitUserCommentsChanged(textComments);
            }
        }

        /// <summary>
        /// Clearing both fields makes the next RefreshPage rebind, since a non-null settings object
        /// then differs from the stored one.
        /// </summary>
        public void Reset()
        {
            UnSubscribeToPrevElementEvents(currentCPCettings);
            UnSubscribeToPrevElementEvents(currentDataManager);
            this.currentCPCettings = null;
            this.currentDataManager = null;            
        }

        #region Auto Generated Methods, Delegates and Eventhandlers
        /// <summary>
        /// Looks up the designer-made controls by name, wires their handlers, and builds the type
        /// radio buttons from the space-separated AvailableProntoTypes configuration value.
        /// </summary>
        private void CheckAndInitializeControls()
        {
            if (!initializeControls)
            {
                initializeControls = true;

                this.textProjectName = this.Controls["TextProjectName"] as Zentevik.Pronto.Controls.TextBoxControl;
                this.textComments = this.Controls["TextComments"] as Zentevik.Pronto.Controls.AutoscrollTextBox;
                this.grpBxPrjType = this.Controls["grpBxPrjType"] as GroupBox;

                this.textProjectName.Leave += new System.EventHandler(this.TextProjectName_Leave);
			    this.textProjectName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextProjectName_Enter);
                this.textProjectName.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(TextProjectName_HandleUndoRedo);
                
                this.textComments.Leave += new System.EventHandler(this.TextComments_Leave);
                this.textComments.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(TextComments_HandleUndoRedo);
                
                string stringProntoTypes;
                AppConfiguration.GetValue("AvailableProntoTypes", out stringProntoTypes);

                string[] parts = stringProntoTypes.Split(new char[] { ' ' });

                try
                {
                    // Define the starting reference points and locations            
                    const int StartXAxis = 27;
                    // 27 * 2 + 16 = 70 pixels, the extra step between button columns on top of
                    // StartXAxis.
                    int incXAxis = (StartXAxis * 2) + 16;
                    const int startYAxis = 25;

                    // Clear the any present radio button in the Group box 
                    grpBxPrjType.Controls.Clear();

                    // Define tha variables used in the loops
                    int counter = 0;
                    int radioButtonCounter = 1;
                    int rowOfLocation = 2;
                    
                    // iterate thru the parts array and create the radio buttons
                    foreach (string part in parts)
                    {
                        // find out that how many rows needs to put in the Grp box where the RButton are to put.
                        radioButtonCounter = counter / rowOfLocation;

                        // Increase the value to make it looks as staggered
                        radioButtonCounter++;

                        // Create a radio Button instance
                        RadioButton radioButton = new RadioButton();

                        // Define the Radio button properties 
                        radioButton.Text = Project.GetProntoTypeFromString(part).ToString();
                        radioButton.AutoSize = true;

                        // Buttons fill columns of two (rowOfLocation). Column n, counted from 1,
                        // has Left = n*27 + (n-1)*70: indexes 0 and 1 sit at Left 27, indexes 2
                        // and 3 at 124, and indexes 4 and 5 at 221.
                        radioButton.Left = (radioButtonCounter * StartXAxis + ((radioButtonCounter - 1) * incXAxis));
                        // Top alternates between 25 and 50 with the parity of counter.
                        radioButton.Top = startYAxis + (startYAxis) * (counter % rowOfLocation);

                        // Add the radio button to the group box
                        grpBxPrjType.Controls.Add(radioButton);

                        // Subscribe the checkChange event of the radio Button
                        radioButton.CheckedChanged += new EventHandler(radPronto_CheckedChanged);
                        counter++;
                    }
                    
                }
                catch (ArgumentOutOfRangeException)
                {
                }

            }
        }

        /// <summary>
        /// Cleared only while CheckProntoTypeRadioButtons checks a button from code; tested first
        /// in radPronto_CheckedChanged.
        /// </summary>
        bool Submit = true;
        
        /// <summary>
        /// Does nothing before binding or when the text equals the current name. A rejected command
        /// is disposed and the box shows the model's name again.
        /// </summary>
        private void SubmitProjectNameChanged(object sender)
        {
            if (currentCPCettings == null)
                return;
            if (currentCPCettings.ProjectName.Equals((sender as Zentevik.Pronto.Controls.TextBoxControl).Text))
                return;

            ControlPanelProjectNameCommand CPGPCobj = new ControlPanelProjectNameCommand(currentCPCettings,
                                                            (sender as Zentevik.Pronto.Controls.TextBoxControl).Text);
            if (!commandManager.SubmitCommand(this, CPGPCobj))
            {
                CPGPCobj.Dispose();
                CPGPCobj = null;
                (sender as TextBox).Text = currentCPCettings.ProjectName;
            }
        }

        /// <summary>
        /// Same pattern as SubmitProjectNameChanged for the comments box; the command targets the
        /// active project's DataManager.
        /// </summary>
        private void SubmitUserCommentsChanged(object sender)
        {
            if (currentCPCettings == null)
                return;
            
           
            string comments = (sender as TextBox).Text;
            
            if (currentDataManager.UserComments == comments)
                return;

            UserCommentCommand userCommentsCommand = new UserCommentCommand(comments, SolutionManager.Instance.ActiveProject.DataManager);
            if (!commandManager.SubmitCommand(this, userCommentsCommand))
            {
                userCommentsCommand.Dispose();
                userCommentsCommand = null;
                (sender as TextBox).Text = currentDataManager.UserComments;
            }
          
        }

        private void TextProjectName_Leave(object sender, System.EventArgs e)
        {
            SubmitProjectNameChanged(sender);
        }

        /// <summary>
        /// Handles KeyDown: Enter moves focus to the next control, which raises Leave and so
        /// submits the name.
        /// </summary>
        void TextProjectName_Enter(Object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyData == System.Windows.Forms.Keys.Enter)
                this.SelectNextControl(sender as TextBox, true, true, true, true);
        }

        private void TextComments_Leave(object sender, System.EventArgs e)
        {
            SubmitUserCommentsChanged(sender);
        }

        /// <summary>
        /// A pending edit is submitted first, so the Undo that follows acts on a command stack that
        /// already holds it. Redo submits nothing first.
        /// </summary>
        private void TextProjectName_HandleUndoRedo(Object sender, UndoRedoEventArgs e)
        {
            if (e.curOperation.Equals("Undo"))
            {
                SubmitProjectNameChanged(sender);
                if (commandManager.CanUndo)
                    commandManager.Undo();
            }
            else if (e.curOperation.Equals("Redo"))
            {
                if (commandManager.CanRedo)
                    commandManager.Redo();
            }
        }

        /// <summary>
        /// Same order as TextProjectName_HandleUndoRedo, for the comments box.
        /// </summary>
        private void TextComments_HandleUndoRedo(Object sender, UndoRedoEventArgs e)
        {
            if (e.curOperation.Equals("Undo"))
            {
                SubmitUserCommentsChanged(sender);
                if (commandManager.CanUndo)
                    commandManager.Undo();
            }
            else if (e.curOperation.Equals("Redo"))
            {
                if (commandManager.CanRedo)
                    commandManager.Redo();
            }
        }
        #endregion

        /// <summary>
        /// CheckedChanged fires for the button losing the check and for the one gaining it. Only
        /// the newly checked one, whose type differs from the project's, leads to a command, and a
        /// rejected command is disposed.
        /// </summary>
        private void radPronto_CheckedChanged(object sender, EventArgs e)
        {
            if (Submit == false) return;

            RadioButton radiobutton = sender as RadioButton;

            if (!radiobutton.Checked) return;

            Project current_project = SolutionManager.Instance.ActiveProject;
            if (current_project == null) return;

            ProntoType radiobutton_prontoType = Project.GetProntoTypeFromString(radiobutton.Text);
            if (current_project.ProntoType == radiobutton_prontoType) return;

            ProjectProntoTypeCommand projectPronotoTypeCommand = new ProjectProntoTypeCommand(radiobutton_prontoType, true);

            if (!commandManager.SubmitCommand(this, projectPronotoTypeCommand))
            {
                projectPronotoTypeCommand.Dispose();
                projectPronotoTypeCommand = null;
            }
        }
    }
}
