/*
 * Keeps a settings page in sync with one ControlPanelSettings object, for either a whole solution
 * or a single system activity, and turns user edits into undoable commands. Load must run first:
 * it fills the combo boxes from comma-separated resource strings, finds the child controls by name
 * and wires their events. RefreshPage then attaches the page to a settings object and its command
 * manager and copies values into the controls. The submit flag is cleared whenever the code itself
 * writes to a control, so those writes don't submit commands. Change notifications from the
 * settings object and the active project update the controls, except for changes this page started
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;

using Zentevik.Pronto.Controls;


namespace Zentevik.Pronto.Editor
{
    public class ControlPanelSettingPage1 : TabPage
    {
        /// <summary>
        /// Display strings for each enum-backed combo box; an enum value is used directly as an
        /// index into its array.
        /// </summary>
        private string[] controlpanelBrightness;
        private string[] buttonvolume;
        private string[] generalvolume;
        private string[] autoDim;
        /// <summary>
        /// True when the page shows solution-level settings, false for a system activity; it
        /// changes how auto-dim is enabled.
        /// </summary>
        private bool isSolution;

        private CommandManager commandManager;
        private ControlPanelSettings currentCPCettings;
        /// <summary>
        /// The project whose ProntoTypeChanged event was hooked, kept so the same project is
        /// unhooked later even if the active project has changed since.
        /// </summary>
        private Project subscribedProject;

        private GroupBox grpLCDBackLightSetting;
        private GroupBox grpKeyBackLightSetting;
        private GroupBox grpVolumeSettings;

        private ComboBox brightnessComboBox;
        private ComboBox generalVolComboBox;
        private ComboBox buttonVolComboBox;
        private ComboBox autoDimComboBox;

        private NumericTextBoxControl lcdtimeOutTextBox;
        private NumericTextBoxControl keytimeOutTextBox;

        private RadioButton lcdTimeOutManualRadioButton;
        private RadioButton lcdTimeOutAlwaysOnRadioButton;
        
        /// <summary>
        /// While false, control changes made by code don't produce commands; every write to
        /// controls from the model clears it and then sets it again.
        /// </summary>
        private bool submit = true;

        /// <summary>
        /// Must run once before any RefreshPage or Reset call, because every other member uses the
        /// fields set here. Child controls are looked up by their designer names, so renaming one
        /// in the designer breaks these lookups.
        /// </summary>
        public void Load()
        {
            string tempcontrolpanelBrightness;
            string tempstrbuttonvolume;
            string tempstrgeneralvolume;
            string tempAutoDim;

            // get string from resource
            tempcontrolpanelBrightness = Program.RM.GetString("ControlPanelBrightness");

            // Button volume and general volume both read the same resource, so their lists hold
            // the same entries.
            tempstrbuttonvolume = Program.RM.GetString("ControlPanelVolume");

            tempstrgeneralvolume = Program.RM.GetString("ControlPanelVolume");

            tempAutoDim = Program.RM.GetString("ControlPanelAutoDim");
            
            // split string with commma- as above to make them as array
            controlpanelBrightness = tempcontrolpanelBrightness.Split(',');
            buttonvolume = tempstrbuttonvolume.Split(',');
            generalvolume = tempstrgeneralvolume.Split(',');
            autoDim = tempAutoDim.Split(',');

            grpLCDBackLightSetting = Controls["LCDBackLightSettingGroup"] as GroupBox;
            grpKeyBackLightSetting = Controls["GrpKeyBackLightSetting"] as GroupBox;
            grpVolumeSettings = Controls["GrpVolumeSettings"] as GroupBox;

            brightnessComboBox = Controls["LCDBackLightSettingGroup"].Controls["BrightnessComboBox"] as ComboBox;
            generalVolComboBox = Controls["GrpVolumeSettings"].Controls["GeneralVolComboBox"] as ComboBox;
            buttonVolComboBox = Controls["GrpVolumeSettings"].Controls["ButtonVolComboBox"] as ComboBox;

            lcdtimeOutTextBox = Controls["LCDBackLightSettingGroup"].Controls["lcdTimeoutPanel"].Controls["TimeOutTextBox1"] as NumericTextBoxControl;
            autoDimComboBox = Controls["LCDBackLightSettingGroup"].Controls["autoDimComboBox"] as ComboBox;
            keytimeOutTextBox = Controls["GrpKeyBackLightSetting"].Controls["TimeOutTextBox2"] as NumericTextBoxControl;
            lcdTimeOutManualRadioButton = Controls["LCDBackLightSettingGroup"].Controls["lcdTimeoutPanel"].Controls["lcdTimeOutManualRadioButton"] as RadioButton;
            lcdTimeOutAlwaysOnRadioButton = Controls["LCDBackLightSettingGroup"].Controls["lcdTimeoutPanel"].Controls["lcdTimeOutAlwaysOnRadioButton"] as RadioButton;

            brightnessComboBox.Items.AddRange(controlpanelBrightness);
            generalVolComboBox.Items.AddRange(generalvolume);
            buttonVolComboBox.Items.AddRange(buttonvolume);
            autoDimComboBox.Items.AddRange(autoDim);

            brightnessComboBox.SelectedIndexChanged += new System.EventHandler(this.BrightnessComboBox_SelectedIndexChanged);
            autoDimComboBox.SelectedIndexChanged += new System.EventHandler(this.autoDimComboBox_SelectedIndexChanged);
            // The Return key handlers only move focus; the actual submission happens in the Leave
            // handlers.
            lcdtimeOutTextBox.KeyDown += new KeyEventHandler(this.TimeOutTextBox1_Enter);
            keytimeOutTextBox.KeyDown += new KeyEventHandler(TimeOutTextBox2_Enter);
            lcdtimeOutTextBox.Leave += new System.EventHandler(TimeOutTextBox1_Leave);
            keytimeOutTextBox.Leave += new System.EventHandler(TimeOutTextBox2_Leave);

            // Both timeout boxes send their undo and redo keystrokes to the page's command
            // manager, not to text-box-level undo.
            lcdtimeOutTextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUndoRedo);
            keytimeOutTextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUndoRedo);

            buttonVolComboBox.SelectedIndexChanged += new System.EventHandler(this.ButtonVolComboBox_SelectedIndexChanged);
            generalVolComboBox.SelectedIndexChanged += new System.EventHandler(this.GeneralVolComboBox_SelectedIndexChanged);

            lcdTimeOutAlwaysOnRadioButton.CheckedChanged += new System.EventHandler(this.LCDTimeOutRadioButton_CheckedChanged);
            lcdTimeOutManualRadioButton.CheckedChanged += new System.EventHandler(this.LCDTimeOutRadioButton_CheckedChanged);
        }

        /// <summary>
        /// Copies every value from currentCPCettings into the controls, with submit cleared so the
        /// combo box handlers only compare values and don't submit. Each enum value must be a valid
        /// index into its string array. When the settings inherit from the solution, all three
        /// groups are disabled, so the user can't edit them here.
        /// </summary>
        private void RefreshControls()
        {
            submit = false;

            brightnessComboBox.Text = controlpanelBrightness[(int)currentCPCettings.LCDBrightness];
            keytimeOutTextBox.Text = currentCPCettings.KeyBacklightTimeout.ToString();

            generalVolComboBox.Text = generalvolume[(int)currentCPCettings.GeneralVolume];
            buttonVolComboBox.Text = buttonvolume[(int)currentCPCettings.ButtonVolume];
            autoDimComboBox.Text = autoDim[(int)currentCPCettings.AutoDim];

            grpLCDBackLightSetting.Enabled = !(currentCPCettings.InheritFromSolution);

            // The key backlight box is disabled only when there is an active project and its
            // device spec reports no key backlight. With no active project it stays enabled.
            if (SolutionManager.Instance.ActiveProject != null && !(DeviceSpecManager.GetDeviceSpecs(SolutionManager.Instance.ActiveProject.ProntoType).HasKeyBacklight))
            {
                keytimeOutTextBox.Enabled = false;
            }
            else
            {
                keytimeOutTextBox.Enabled = true;
            }

            grpKeyBackLightSetting.Enabled = !currentCPCettings.InheritFromSolution;

            grpVolumeSettings.Enabled = !currentCPCettings.InheritFromSolution;

            // Called last, because it checks the radio buttons, and their handler sets submit back
            // to true.
            RefreshLCDTimeOutControls();

            submit = true;
        }

        #region Public Methods

        /// <summary>
        /// When in solution project, refresh data in this setting page
        /// </summary>
        /// <param name="solution">current solution</param>
        public void RefreshPage(Solution solution)
        {
            ControlPanelSettings tempSetting = solution.DataManager.ControlPanelSettings;

            // Returning early for the same object avoids attaching a second copy of the event
            // handlers.
            if (currentCPCettings == tempSetting)
            {
                // do nothing.
                return;
            }
            this.isSolution = true;
            // Must run before currentCPCettings is replaced, because it unhooks whatever object
            // that field still refers to.
            UnSubscribeToPrevElementEvents();

            submit = true;
            currentCPCettings = tempSetting;
            SubscribeToCPSettingsEvents();

            commandManager = solution.CommandManager;

            RefreshControls();
        }

        /// <summary>
        /// When in sub-solution, refesh data in this setting page
        /// </summary>
        /// <param name="activity">current system activity</param>
        public void RefreshPage(SystemActivity activity)
        {
            // Expects an active project, because its command manager is used below.
            ControlPanelSettings tempSetting = activity.ControlPanelSettings;

            if (currentCPCettings == tempSetting)
            {
                // do nothing.
                return;
            }
            this.isSolution = false;

            UnSubscribeToPrevElementEvents();

            submit = true;

            currentCPCettings = tempSetting;
            SubscribeToCPSettingsEvents();

            commandManager = SolutionManager.Instance.ActiveProject.CommandManager;

            RefreshControls();
        }

        /// <summary>
        /// Reset all datas and events in this setting page
        /// </summary>
        public void Reset()
        {
            UnSubscribeToPrevElementEvents();
            // With no settings object, CommitUnsavedWork and the LCD helpers do nothing until the
            // next RefreshPage.
            currentCPCettings = null;

            submit = false;
        }

        #endregion // Public Methods

        #region Private Routines

        /// <summary>
        /// Submits pending edits of the focused timeout text boxes
        /// </summary>
        /// <remarks>
        /// if a timeout text box is focused and its value has been changed,
        /// the change is submitted before focus moves elsewhere
        /// </remarks>
        public void CommitUnsavedWork()
        {
            // Acts only on a focused box whose text differs from the stored value. Undo and redo
            // go through here so that a value typed but not yet submitted becomes a command first.
            if (currentCPCettings == null)
            {
                return;
            }
            if (lcdtimeOutTextBox.Focused)
            {
                if (lcdtimeOutTextBox.Text != currentCPCettings.LCDTimeout.ToString())
                {
                    SubmitLCDTimeoutChanged();
                }
            }
            if (keytimeOutTextBox.Focused)
            {
                if (keytimeOutTextBox.Text != currentCPCettings.KeyBacklightTimeout.ToString())
                {
                    SubmitKeyBacklightChanged();
                }
            }
        }

        private void SubscribeToCPSettingsEvents()
        {
            if (currentCPCettings == null)
            {
                return;
            }
            // Settings changes and project type changes both lead back to refreshing the controls.
            currentCPCettings.ControlPanelSettingsChanged += new EventHandler<ControlPanelSettingsChangeEventArgs>(cp_controlPanelSettingsChanged);

            subscribedProject = SolutionManager.Instance.ActiveProject;
            if (subscribedProject != null)
            {
                subscribedProject.ProntoTypeChanged += new EventHandler<ProjectProntoTypeChangeEventArgs>(ActiveProject_ProntoTypeChanged);
            }
        }

        private void UnSubscribeToPrevElementEvents()
        {
            // When no settings object is attached, the project handler isn't removed either; Reset
            // unhooks before clearing the field, so the normal sequence still detaches both.
            if (currentCPCettings == null)
            {
                return;
            }
            currentCPCettings.ControlPanelSettingsChanged -= new EventHandler<ControlPanelSettingsChangeEventArgs>(cp_controlPanelSettingsChanged);

            // This detaches from the project the page subscribed to.
            if (subscribedProject != null)
            {
                subscribedProject.ProntoTypeChanged -= new EventHandler<ProjectProntoTypeChangeEventArgs>(ActiveProject_ProntoTypeChanged);
            }
        }

        /// <summary>
        /// A new device type can change whether the key backlight box and the auto-dim box are
        /// enabled, so all controls are refreshed.
        /// </summary>
        private void ActiveProject_ProntoTypeChanged(object sender, ProjectProntoTypeChangeEventArgs e)
        {
            RefreshControls();
        }

        private void cp_controlPanelSettingsChanged(object sender, ControlPanelSettingsChangeEventArgs e)
        {

            // Commands submitted by this page pass it as initiator, so its own edits don't come
            // back here and rewrite controls the user is working in.
            if(e.Initiator == this)
            {
                return;
            }           

            // Only the fields flagged in the event args are updated. Submit is cleared so these
            // SelectedIndex writes reach the combo box handlers, which return early because the
            // values now match.
            ControlPanelSettings settings = sender as ControlPanelSettings;
            submit = false;

            if (e.BrightnessChanged)
            {
                brightnessComboBox.SelectedIndex = (int)settings.LCDBrightness;
            }

            if (e.ButtonVolumeChanged)
            {
                buttonVolComboBox.SelectedIndex = (int)settings.ButtonVolume;
            }

            if (e.GeneralVolumeChanged)
            {
                generalVolComboBox.SelectedIndex = (int)settings.GeneralVolume;
            }

            if (e.LcdTimeoutChanged)
            {
                RefreshLCDTimeOutControls();
            }

            if (e.LcdAutoDimChanged)
            {
                autoDimComboBox.SelectedIndex = (int)settings.AutoDim;
            }

            if (e.KeyBacklightTimeoutChanged)
            {
                keytimeOutTextBox.Text = settings.KeyBacklightTimeout.ToString();
            }

            if (e.InheritFromSolutionChanged)
            {
                // Inheritance changes which groups are enabled, so a full refresh is needed;
                // RefreshControls restores submit itself.
                RefreshControls();
            }
            submit = true;
        }

        /// <summary>
        /// Shows the stored LCD timeout clamped to the 4–240 range. It then picks the radio button
        /// that matches the always-on flag and decides whether auto-dim is enabled. Checking a
        /// radio button that is already checked raises no CheckedChanged, so the call from the
        /// radio handler doesn't keep recursing.
        /// </summary>
        private void RefreshLCDTimeOutControls()
        {
            if (currentCPCettings == null)
            {
                return;
            }
            lcdtimeOutTextBox.Text = currentCPCettings.LCDTimeout.ToString();
            ValidatingTimeOut(lcdtimeOutTextBox);

            if (currentCPCettings.LCDBacklightAlwaysOn == true)//backlight on, manual grayed
            {
                lcdTimeOutAlwaysOnRadioButton.Checked = true;
                autoDimComboBox.Enabled = false;
            }
            else
            {
                lcdTimeOutManualRadioButton.Checked = true;
                // For a solution this is always true, because this branch runs only when always-on
                // is false.
                if (isSolution)
                {
                    autoDimComboBox.Enabled = !currentCPCettings.LCDBacklightAlwaysOn;
                }
                else 
                {
                    // For an inheriting activity, auto-dim keeps its current enabled state; its
                    // group is already disabled by RefreshControls.
                    if (!currentCPCettings.InheritFromSolution)
                    {
                        // For a non-inheriting activity, auto-dim is enabled only for TSW9500
                        // projects.
                        autoDimComboBox.Enabled = (SolutionManager.Instance.ActiveProject.ProntoType == ProntoType.TSW9500) && !currentCPCettings.LCDBacklightAlwaysOn;
                    }
                }
            }  
          
        }

        /// <summary>
        /// Clamps the text into 4..240. Spaces are removed only for the check, and the text is
        /// rewritten only when clamped. Examples: "300" becomes "240", "2" becomes "4", and empty
        /// becomes "4". "99999" overflows Int16 and becomes "240". Any other parse error shows a
        /// message box and leaves the text as it is.
        /// </summary>
        private void ValidatingTimeOut(NumericTextBoxControl numericTextBoxControl)
        {
            if (numericTextBoxControl.Text != "")
            {
                try
                {
                    if (Int16.Parse(numericTextBoxControl.Text.Replace(" ", "")) > 240)
                    {
                        numericTextBoxControl.Text = "240";
                    }
                    else if (Int16.Parse(numericTextBoxControl.Text.Replace(" ", "")) < 4)
                    {
                        numericTextBoxControl.Text = "4";
                    }
                }
                catch (System.OverflowException)
                {
                    numericTextBoxControl.Text = "240";
                }
                catch (Exception exception)
                {
                    System.Windows.Forms.MessageBox.Show(exception.Message + exception.StackTrace, "ProntoEditProfessional", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                numericTextBoxControl.Text = "4";
            }
        }


        /// <summary>
        /// Runs when the LCD box loses focus, from CommitUnsavedWork, and when manual mode is
        /// chosen. It clamps first, so typing "500" submits 240, or nothing at all if 240 is
        /// already stored.
        /// </summary>
        private void SubmitLCDTimeoutChanged()
        {
            if (currentCPCettings == null)
            {
                return;
            }
            ValidatingTimeOut(lcdtimeOutTextBox);

            if (currentCPCettings.LCDTimeout.ToString() == lcdtimeOutTextBox.Text)
            {
                return;
            }
            if (submit == true)
            {
                ControlPanelLcdTimeoutCommand cmd = new ControlPanelLcdTimeoutCommand(
                    currentCPCettings, UInt32.Parse(lcdtimeOutTextBox.Text));

                // When the command manager rejects the command, the box is reset to the stored
                // value so the view matches the model.
                if (commandManager.SubmitCommand(this, cmd) == false)
                {
                    //fail            
                    cmd.Dispose();
                    cmd = null;
                    lcdtimeOutTextBox.Text = currentCPCettings.LCDTimeout.ToString();
                }
            }
        }

        /// <summary>
        /// Same flow as the LCD timeout, for the key backlight timeout: clamp, skip if the value is
        /// unchanged, submit, and restore the text on rejection.
        /// </summary>
        private void SubmitKeyBacklightChanged()
        {
            if (currentCPCettings == null)
            {
                return;
            }
            ValidatingTimeOut(keytimeOutTextBox);

            if (currentCPCettings.KeyBacklightTimeout.ToString() == keytimeOutTextBox.Text)
            {
                return;
            }

            if (submit == true)
            {
                ControlPanelKeyBacklightTimeoutCommand cmd = new ControlPanelKeyBacklightTimeoutCommand(
                    currentCPCettings, UInt32.Parse(keytimeOutTextBox.Text));

                if (commandManager.SubmitCommand(this, cmd) == false)
                {
                    //fail            
                    cmd.Dispose();
                    cmd = null;
                    keytimeOutTextBox.Text = currentCPCettings.KeyBacklightTimeout.ToString();
                }
            }
        }

        #region ControlPanelSetting Page1 Event Handlers

        /// <summary>
        /// The early return makes restoring the index after a failed submit, or syncing from the
        /// model, harmless: the restore raises this event again, but the values then match.
        /// </summary>
        private void BrightnessComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if ((int)currentCPCettings.LCDBrightness == brightnessComboBox.SelectedIndex)
            {
                return;
            }
            if (submit == true)
            {
                ControlPanelBrightnessCommand cmd = new ControlPanelBrightnessCommand(
                    currentCPCettings, (ControlPanelBrightness)brightnessComboBox.SelectedIndex);

                if (commandManager.SubmitCommand(this, cmd) == false)
                {
                    //fail            
                    cmd.Dispose();
                    cmd = null;
                    brightnessComboBox.SelectedIndex = (int)currentCPCettings.LCDBrightness;
                }
            }
        }

        /// <summary>
        /// Return moves focus forward to the next tab stop, without wrapping. That raises Leave and
        /// so submits the value.
        /// </summary>
        private void TimeOutTextBox1_Enter(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                this.SelectNextControl(sender as NumericTextBoxControl, true, true, true, false);
            }
        }

        /// <summary>
        /// Leaving the box is the point where typed text becomes a command.
        /// </summary>
        private void TimeOutTextBox1_Leave(object sender, System.EventArgs e)
        {
            SubmitLCDTimeoutChanged();
        }

        private void TimeOutTextBox2_Enter(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                this.SelectNextControl(sender as NumericTextBoxControl, true, true, true, false);
            }
        }

        private void TimeOutTextBox2_Leave(object sender, System.EventArgs e)
        {
            SubmitKeyBacklightChanged();
        }

        /// <summary>
        /// Follows the brightness pattern: compare, submit, and restore the selection on rejection.
        /// </summary>
        private void ButtonVolComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if ((int)currentCPCettings.ButtonVolume == buttonVolComboBox.SelectedIndex)
            {
                return;
            }
            if (submit == true)
            {
                ControlPanelButtonVolumeCommand cmd = new ControlPanelButtonVolumeCommand(
                    currentCPCettings, (ControlPanelVolume)buttonVolComboBox.SelectedIndex);

                if (commandManager.SubmitCommand(this, cmd) == false)
                {
                    //fail            
                    cmd.Dispose();
                    cmd = null;
                    buttonVolComboBox.SelectedIndex = (int)currentCPCettings.ButtonVolume;
                }
            }
        }

        /// <summary>
        /// Follows the brightness pattern for the general volume.
        /// </summary>
        private void GeneralVolComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if ((int)currentCPCettings.GeneralVolume == generalVolComboBox.SelectedIndex)
            {
                return;
            }
            if (submit == true)
            {
                ControlPanelGeneralVolumeCommand cmd = new ControlPanelGeneralVolumeCommand(
                    currentCPCettings, (ControlPanelVolume)generalVolComboBox.SelectedIndex);

                if (commandManager.SubmitCommand(this, cmd) == false)
                {
                    //fail            
                    cmd.Dispose();
                    cmd = null;
                    generalVolComboBox.SelectedIndex = (int)currentCPCettings.GeneralVolume;
                }
            }
        }

        /// <summary>
        /// The Undo path commits pending text first, so the command stack includes the typed value
        /// before it is undone. Operation strings other than "Undo" and "Redo" are ignored.
        /// </summary>
        private void HandleUndoRedo(object sender, UndoRedoEventArgs e)
        {
            if (e.curOperation.Equals("Undo"))
            {
                CommitUnsavedWork();
                if (commandManager.CanUndo)
                {
                    commandManager.Undo();
                }
            }
            else
            {
                if (e.curOperation.Equals("Redo") && commandManager.CanRedo)
                {
                    commandManager.Redo();
                }
            }
        }

        /// <summary>
        /// when a radio button is checked, enable or disable the LCD timeout text box
        /// </summary>
        private void LCDTimeOutRadioButton_CheckedChanged(object sender, EventArgs e)
        {          
                // Both buttons raise this event on each switch; only the one that became checked
                // does any work.
                if (currentCPCettings == null)
                {
                    return;
                }
                RadioButton rb = sender as RadioButton;
                if (rb != null && rb.Checked)
                {
                    // Manual mode enables the box and submits its current text. If the stored
                    // timeout was above 240, the clamped text "240" is what gets sent.
                    if (rb == lcdTimeOutManualRadioButton)
                    {
                        lcdtimeOutTextBox.Enabled = true;
                        if (submit)
                        {
                            SubmitLCDTimeoutChanged();
                        }
                    }
                    else if (rb == lcdTimeOutAlwaysOnRadioButton)
                    {
                        lcdtimeOutTextBox.Enabled = false;

                        if (submit)
                        {
                            // Always-on is submitted as an LCD timeout command with value 241,
                            // above the 4..240 range allowed for typed values.
                            if (currentCPCettings.LCDBacklightAlwaysOn != true)
                            {
                                ControlPanelSettingsCommand cmd = new ControlPanelLcdTimeoutCommand(
                                    currentCPCettings, 241);

                                if (commandManager.SubmitCommand(this, cmd) == false)
                                {
                                    // fail   
                                    cmd.Dispose();
                                    cmd = null;

                                    // The rollback checks the manual button with submit cleared,
                                    // so the nested CheckedChanged doesn't submit the restored
                                    // timeout again.
                                    submit = false;

                                    lcdtimeOutTextBox.Text = currentCPCettings.LCDTimeout.ToString();
                                    lcdTimeOutManualRadioButton.Checked = true;

                                    submit = true;
                                }
                            }
                        }
                    }
                    // Re-syncs the text, radio buttons and auto-dim from the model after each
                    // switch, whether the command was accepted or not.
                    submit = false;
                    RefreshLCDTimeOutControls();
                    submit = true;
                }
        }

        /// <summary>
        /// Follows the brightness pattern; the restored index raises this event again and returns
        /// early.
        /// </summary>
        private void autoDimComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((int)currentCPCettings.AutoDim == this.autoDimComboBox.SelectedIndex)
            {
                return;
            }

            if (submit == true)
            {
                ControlPanelLcdAutoDimCommand cmd = new ControlPanelLcdAutoDimCommand(
                    currentCPCettings, (ControlPanelAutoDim)autoDimComboBox.SelectedIndex);

                if (commandManager.SubmitCommand(this, cmd) == false)
                {
                    // fail            
                    cmd.Dispose();
                    cmd = null;
                    autoDimComboBox.SelectedIndex = (int)currentCPCettings.AutoDim;
                }

            }
        }
        #endregion // ControlPanelSetting Page1 Event Handlers

        #endregion // Private Routines
    }
}
