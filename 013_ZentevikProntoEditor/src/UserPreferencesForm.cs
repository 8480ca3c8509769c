/*
 * Runs the editor's Options dialog. It copies the shared UserPreferences object into checkboxes,
 * radio buttons and text boxes on several tab pages, and writes each edit straight back; there is
 * no OK or Apply step. The constructor builds one radio button per supported Pronto type and
 * prunes the tab set. Load fills every control from the preferences and only then attaches most
 * change handlers, so the initial fill does not write back. Most handlers set one property and
 * call Notify with this form as the initiator. The form also listens to PreferencesChanged and to
 * the active project's ProntoTypeChanged to refresh itself, and FormClosing commits the focused
 * text box and detaches those listeners.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Summary description for UserPreferencesForm.
    /// </summary>
    public class UserPreferencesForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Shared preferences object taken from UserPreferences.Instance; every Get* method reads
        /// it and every handler writes to it, so edits take effect immediately rather than on
        /// close.
        /// </summary>
        private UserPreferences userPreferences;
        /// <summary>
        /// Guard for chkShowActionIcons_CheckedChanged. GetActionIconSettings clears it while it
        /// reloads the checkboxes, so programmatic changes to the master checkbox are not treated
        /// as user edits.
        /// </summary>
        private bool submit;
        private System.Windows.Forms.TabPage tpActivityLayout;
        private System.Windows.Forms.TabPage tpActionIcons;
        private System.Windows.Forms.TabPage tpGrid;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label lblBorderRange;
        private System.Windows.Forms.CheckBox chkShowBorder;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txtBorderMargin;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox chkGridAboveItem;
        private System.Windows.Forms.CheckBox chkShowGrid;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox chkSnapToGrid;
        private System.Windows.Forms.TextBox txtGridInterval;
        private System.Windows.Forms.TabControl tabSetPreferences;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.PictureBox pictureBox6;
        private System.Windows.Forms.PictureBox pictureBox4;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.CheckBox chkShowPronto;
        private System.Windows.Forms.CheckBox chkShowEmpty;
        private System.Windows.Forms.CheckBox chkShowMacro;
        private System.Windows.Forms.CheckBox chkShowJump;
        private System.Windows.Forms.CheckBox chkShowActionIcons;
        private System.Windows.Forms.GroupBox grpProntoTypes;
        private System.Windows.Forms.TabPage tpRulersGuides;
        private System.Windows.Forms.TabPage tpViewMode;
        private System.Windows.Forms.TabPage tpQuickStartWizard;
        private System.Windows.Forms.CheckBox chkShowGuide;
        private System.Windows.Forms.CheckBox chkShowRuler;
        private System.Windows.Forms.RadioButton radLandscape;
        private System.Windows.Forms.RadioButton radPortrait;
        private System.Windows.Forms.ComboBox cmbQuickStartWizard;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Button CloseButton;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.GroupBox groupBox6;
        /// <summary>
        /// Designer container; Dispose releases it only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabPage tpDefaultFiles;
        private System.Windows.Forms.CheckBox chkFileDialog;
        private System.Windows.Forms.GroupBox groupBox8;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.Button btnBrowseFolder;
        private System.Windows.Forms.TextBox txtProjectsPath;
        private System.Windows.Forms.CheckBox chkShowFunction;
        private System.Windows.Forms.CheckBox chkShowWarning;
        private System.Windows.Forms.CheckBox chkShowChannel;
        private System.Windows.Forms.PictureBox pictureBox7;
        private System.Windows.Forms.PictureBox pictureBox5;
        private System.Windows.Forms.TabPage tpOpenFileDialog;
        private System.Windows.Forms.GroupBox grpOpenProjectMode;
        private System.Windows.Forms.RadioButton radStandardView;
        private System.Windows.Forms.RadioButton radClassicView;
        private System.Windows.Forms.CheckBox checkAddDataStamp;
        private System.Windows.Forms.GroupBox grpGalAutoSize;
        private System.Windows.Forms.CheckBox checkGalAutoResize;
        private System.Windows.Forms.GroupBox grpApplicationViewMode;
        private System.Windows.Forms.RadioButton radApplicationAdvancedView;
        private System.Windows.Forms.RadioButton radApplicationStandardView;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// When false, UserPreferencesForm_Deactivate leaves Opacity alone.
        /// ApplicationView_CheckedChanged clears it only for the duration of its Notify call.
        /// </summary>
        private bool makeOpac = true;



        /** Construction/Destruction */

        public UserPreferencesForm()
        {
            // Must run first: CreateControls positions its buttons from grpProntoTypes, and the
            // tab filter below walks tabSetPreferences, both of which are created here.
            InitializeComponent();
            // Taken before CreateControls and before the event subscriptions below, since both
            // depend on the shared preferences object.
            userPreferences = UserPreferences.Instance;
            // Adds the Pronto type radio buttons now, so AddEventHandlers can wire them during
            // Load.
            CreateControls();
            //Keep only the supported tabs
            foreach (TabPage oCurrentTab in tabSetPreferences.TabPages)
            {
                // Only the Activity Layout, Action Icons, General Settings (tpOpenFileDialog) and
                // Quick Start Wizard pages survive. Grid, View Mode, Rulers & Guides and Startup
                // are dropped, although their controls are still filled and wired in Load.
                if (oCurrentTab.Name != "tpActivityLayout" && oCurrentTab.Name != "tpActionIcons" && oCurrentTab.Name != "tpOpenFileDialog" && oCurrentTab.Name != "tpQuickStartWizard")
                {
                    // Removing a page shifts the indexes of later pages, which also changes what
                    // userPreferences.TabIndex points at when it is restored in Load.
                    tabSetPreferences.TabPages.Remove(oCurrentTab);
                }
                //Remove the activity layout tab if the startup screen is active.
                else if (oCurrentTab.Name == "tpActivityLayout" && Zentevik.Pronto.Editor.SolutionManager.Instance.ActiveProject == null)
                {
                    // With no active project there is no project whose type could change, so the
                    // Change Project Type page is removed.
                    tabSetPreferences.TabPages.Remove(oCurrentTab);
                }

            }

            // Lets changes made elsewhere (for example another window calling Notify) refresh this
            // dialog. FormClosing removes the same handler again so the shared object stops
            // calling into a closed form.
            userPreferences.PreferencesChanged += new EventHandler<UserPreferences.PreferencesChangedEventArgs>(userPrefernces_PreferencesChanged);

            // The project subscription is made only if a project is active when the form is built;
            // FormClosing performs the matching null check before unsubscribing.
            if (SolutionManager.Instance.ActiveProject != null)
            {
                // Refreshes the checked Pronto type radio button when the project's type changes
                // through any route, not only through this dialog.
                SolutionManager.Instance.ActiveProject.ProntoTypeChanged += new EventHandler<ProjectProntoTypeChangeEventArgs>(CurrentProject_ProntoTypeChanged);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the managed path (disposing true) releases child components; the base call then
            // disposes the form's own handle and controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /** Private interface */

        /// <summary>
        /// Adds event handlers for this form and its controls.
        /// </summary>
        private void AddEventHandlers()
        {
            //preferences page
            txtBorderMargin.KeyPress += new KeyPressEventHandler(NumericTextBox_KeyPress);
            // Both numeric text boxes share one KeyPress filter that allows only digits and
            // control keys. Together with MaxLength 3 on txtGridInterval, this limits typed grid
            // intervals to 0–999 before SetGridColumns clamps the value.
            txtGridInterval.KeyPress += new KeyPressEventHandler(NumericTextBox_KeyPress);

            // Called from Load only after GetValues. Attaching these handlers earlier would make
            // the initial fill write every value back and raise a Notify for each.
            chkShowActionIcons.CheckedChanged += new EventHandler(chkShowActionIcons_CheckedChanged);
            chkShowEmpty.CheckedChanged += new EventHandler(chkShowEmpty_CheckedChanged);
            chkShowMacro.CheckedChanged += new EventHandler(chkShowMacro_CheckedChanged);
            chkShowJump.CheckedChanged += new EventHandler(chkShowJump_CheckedChanged);
            chkShowPronto.CheckedChanged += new EventHandler(chkShowPronto_CheckedChanged);
            chkShowFunction.CheckedChanged += new EventHandler(chkShowFunction_CheckedChanged);
            chkShowWarning.CheckedChanged += new EventHandler(chkShowWarning_CheckedChanged);
            chkShowChannel.CheckedChanged += new EventHandler(chkShowChannel_CheckedChanged);
            
            chkShowGrid.CheckedChanged += new EventHandler(chkShowGrid_CheckedChanged);
            chkGridAboveItem.CheckedChanged += new EventHandler(chkGridAboveItem_CheckedChanged);
            chkSnapToGrid.CheckedChanged += new EventHandler(chkSnapToGrid_CheckedChanged);
            // Text boxes commit on Leave rather than on each keystroke, so a half-typed number is
            // never clamped. Their value is applied by SetGridColumns or SetBorderMargin when
            // focus moves away.
            txtGridInterval.Leave += new EventHandler(txtGridColumns_Leave);

            chkShowBorder.CheckedChanged += new EventHandler(chkShowBorder_CheckedChanged);
            txtBorderMargin.Leave += new EventHandler(txtBorderMargin_Leave);

            chkShowRuler.CheckedChanged += new EventHandler(chkShowRuler_CheckedChanged);
            chkShowGuide.CheckedChanged += new EventHandler(chkShowGuide_CheckedChanged);

            // The combo box's selection handler attaches only after GetQuickStartWizardFiles has
            // set the initial SelectedIndex, so that first selection does not store a file.
            cmbQuickStartWizard.SelectedIndexChanged += new EventHandler(cmbQuickStartWizard_SelectedIndexChanged);

            radLandscape.CheckedChanged += new EventHandler(radLandscape_CheckedChanged);
            radPortrait.CheckedChanged += new EventHandler(radPortrait_CheckedChanged);

            chkFileDialog.CheckedChanged += new EventHandler(chkFileDialog_CheckedChanged);

            txtProjectsPath.Leave += new EventHandler(txtProjectsPath_Leave);

            radClassicView.CheckedChanged += new EventHandler(radClassicView_CheckedChanged);
            radStandardView.CheckedChanged += new EventHandler(radStandardView_CheckedChanged);
            // Casts every child of grpProntoTypes to RadioButton. The group is filled only by
            // CreateControls, but adding any other control type there would raise
            // InvalidCastException here.
            foreach (RadioButton rbtn in grpProntoTypes.Controls)
            {
                // One handler serves all type buttons; it reads the type from the sender's Text.
                rbtn.CheckedChanged += new EventHandler(radPronto_CheckedChanged);
            }

            // Both application view buttons share one handler, which works out the mode from
            // radApplicationStandardView rather than from the sender.
            radApplicationStandardView.CheckedChanged += new EventHandler(ApplicationView_CheckedChanged);
            radApplicationAdvancedView.CheckedChanged += new EventHandler(ApplicationView_CheckedChanged);
        }

        /// <summary>
        /// Creates the Pronto type radio controls
        /// </summary>
        private void CreateControls()
        {
            //Start position
            int x = grpProntoTypes.Left + 11;
            // x and y are offset by the group box's own Left/Top even though the buttons become
            // its children. With the designer location (6, 6), the first button lands at (17, 27)
            // inside the group.
            int y = grpProntoTypes.Top + 21;

            //Get the collection of supported types.
            System.Collections.ObjectModel.Collection<ProntoType> types = UserPreferences.Instance.GetSupportedProntoTypes();

            //create a radio button for each Pronto type that is supported.
            foreach (ProntoType type in types)
            {
                // The button's Text is the only link back to its ProntoType: GetActivityLayout and
                // radPronto_CheckedChanged both match on type.ToString(), so the displayed text
                // must stay exactly that string.
                RadioButton rbtn = new RadioButton();
                rbtn.Text = type.ToString();
                rbtn.Left = x;
                rbtn.Top = y;
                // Buttons are stacked vertically, each one its own Height plus 9 pixels below the
                // previous. An empty type collection leaves the group with no buttons.
                y = y + rbtn.Height + 9;
                this.grpProntoTypes.Controls.Add(rbtn);
            }
        }

        /// <summary>
        /// Copies every preference into its controls. Load calls it before AddEventHandlers, so the
        /// control changes made here do not run the preference-writing handlers, except for
        /// checkAddDataStamp and checkGalAutoResize, whose handlers the designer already wired;
        /// those write back the value just read.
        /// </summary>
        private void GetValues()
        {
            GetActivityLayout();
            GetGridSettings();
            GetBorderSettings();
            GetActionIconSettings();
            GetViewMode();
            GetRulersAndGuidesSettings();
            // Also fills the combo box items, so it must run only once per form: calling it again
            // would add every file name a second time.
            GetQuickStartWizardFiles();
            chkFileDialog.Checked = userPreferences.ShowAdvancedFileDialog;
            txtProjectsPath.Text = userPreferences.ProntoProjectsPath;
            checkAddDataStamp.Checked = userPreferences.QSWAddDateStamp;

            // Any ApplicationViewMode other than Advanced is shown as Standard view.
            if (userPreferences.ApplicationViewMode == UserPreferences.ApplicationViewModeEnum.Advanced)
            {
                radApplicationAdvancedView.Checked = true;
            }
            else
            {
                radApplicationStandardView.Checked = true;
            }
            checkGalAutoResize.Checked = userPreferences.ResizeGalleryToPage;
            // Runs last; if OpenFileDialog holds neither known mode, neither radio button is
            // checked.
            GetOpenFileDialogMode();
        }

        private void GetRulersAndGuidesSettings()
        {
            chkShowRuler.Checked = userPreferences.ShowRulers;
            chkShowGuide.Checked = userPreferences.ShowGuides;
        }

        private void GetQuickStartWizardFiles()
        {
           
            // Path of the previously chosen Quick Start Wizard file, used below to preselect its
            // entry.
            string prvQSWF = userPreferences.QuickStartWizardFile;
            FileInfo file = null;
            if (prvQSWF != null && File.Exists(prvQSWF))
            {
                file = new FileInfo(prvQSWF);
            }
            string op;
            // The folder to list comes from the application configuration key "SystemProjectFolder
            // Path"; every file in it, of any extension, becomes a combo box entry.
            AppConfiguration.GetValue("SystemProjectFolder Path", out op);
            string directory = op;
            string[] filenames = Directory.GetFiles(directory, "*.*");
            int selIndex = 0;
            foreach (string name in filenames)
            {
                file = new FileInfo(name);
                // Uses LastIndexOf so only the final extension is stripped: "Home.v2.xcf" is
                // listed as "Home.v2".
                int id = file.Name.LastIndexOf('.');
                string fileName = file.Name.Remove(id);
                int fileindex=cmbQuickStartWizard.Items.Add(fileName);
                // Exact string match between the stored path and the path returned by
                // Directory.GetFiles. If nothing matches, selIndex stays 0 and the first file is
                // preselected.
                if (prvQSWF == name)
                {
                    selIndex = fileindex;
                }
               
            }
            // Set before AddEventHandlers attaches SelectedIndexChanged, so this initial selection
            // does not call SetQuickStartWizardFiles.
            cmbQuickStartWizard.SelectedIndex = selIndex ;
        }

        /// <summary>
        /// Checks the radio button of the active project's Pronto type.
        /// </summary>
        private void GetActivityLayout()
        {
            // With no active project, the current radio button state is left as it is.
            if (SolutionManager.Instance.ActiveProject != null)
            {
                ProntoType type = SolutionManager.Instance.ActiveProject.ProntoType;
                foreach (RadioButton btn in grpProntoTypes.Controls)
                {
                    // Matches the project's type by the text CreateControls gave each button. The
                    // first match is checked and the loop stops; if no button matches, nothing
                    // changes.
                    if (btn.Text.CompareTo(type.ToString()) == 0)
                    {
                        // Once handlers are attached, checking a button here also raises
                        // radPronto_CheckedChanged for it.
                        btn.Checked = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves the grid settings and sets the respective user controls
        /// </summary>
        private void GetGridSettings()
        {
            chkShowGrid.Checked = userPreferences.ShowGrid;
            chkGridAboveItem.Checked = userPreferences.DrawGridAboveItem;
            chkSnapToGrid.Checked = userPreferences.SnapToGrid;
            // Shown as a plain integer; edits return through SetGridColumns.
            txtGridInterval.Text = userPreferences.GridInterval.ToString();
            // Keeps "Draw Grid Above Item" usable only while the grid is shown.
            EnableGridControls(chkShowGrid.Checked);
        }

        /// <summary>
        /// Retrieves the border settings and sets the respective user controls
        /// </summary>
        private void GetBorderSettings()
        {
            chkShowBorder.Checked = userPreferences.ShowBorder;
            txtBorderMargin.Text = userPreferences.BorderMargin.ToString();
            // Displays the allowed range, for example "[ 0 - 50 ]" when the bounds are 0 and 50.
            // SetBorderMargin clamps to the same two bounds.
            lblBorderRange.Text = String.Format("[ {0} - {1} ]", userPreferences.MinBorderMargin, userPreferences.MaxBorderMargin);
        }

        private void GetActionIconSettings()
        {
            // Cleared so that setting chkShowActionIcons below does not write back or re-notify
            // through its handler. The per-icon checkboxes have no such guard, so their handlers
            // still run when this method is called after Load.
            submit = false;

            chkShowActionIcons.Checked = userPreferences.ShowActionIcons;
            chkShowEmpty.Checked = userPreferences.ShowActionEmptyIcon;
            chkShowJump.Checked = userPreferences.ShowActionJumpIcon;
            chkShowMacro.Checked = userPreferences.ShowActionMacroIcon;
            chkShowPronto.Checked = userPreferences.ShowActionProntoIcon;
            chkShowFunction.Checked = userPreferences.ShowActionFunctionIcon;
            chkShowWarning.Checked = userPreferences.ShowActionWarningIcon;
            chkShowChannel.Checked = userPreferences.ShowActionChannelIcon;

            // Sub-icon checkboxes are enabled only while the master "Show Action Icons" box is
            // checked.
            EnableActionControls(chkShowActionIcons.Checked);
            // Restored only after the enable state is set, so later user clicks on the master box
            // are handled again.
            submit = true;
        }

        private void GetViewMode()
        {

            // Portrait is shown only for an exact Portrait value; any other value falls back to
            // Landscape.
            if (userPreferences.ViewMode == UserPreferences.PageViewMode.Landscape)
            {
                radLandscape.Checked = true;
            }
            else if (userPreferences.ViewMode == UserPreferences.PageViewMode.Portrait)
            {
                radPortrait.Checked = true;
            }
            else
            {
                radLandscape.Checked = true;

            }
        }

        private void GetOpenFileDialogMode()
        {
            // Classic maps to radClassicView and AdvancedFileDialog to radStandardView, the
            // reverse of the mapping in the two radio handlers.
            if (userPreferences.OpenFileDialog == UserPreferences.OpenFileDialogMode.ClassicFileDialog)
            {
                radClassicView.Checked = true;
            }
            else if (userPreferences.OpenFileDialog == UserPreferences.OpenFileDialogMode.AdvancedFileDialog)
            {
                radStandardView.Checked = true;
            }
        }

        /// <summary>
        /// Enables/disables the action icon checkboxes.
        /// </summary>
        /// <param name="condition">True enables all the controls; False disables them.</param>
        private void EnableActionControls(bool condition)
        {

            // The master checkbox itself is not touched, so the user can always turn the group
            // back on.
            chkShowEmpty.Enabled = condition;
            chkShowJump.Enabled = condition;
            chkShowMacro.Enabled = condition;
            chkShowPronto.Enabled = condition;
            chkShowFunction.Enabled = condition;
            chkShowWarning.Enabled = condition;
            chkShowChannel.Enabled = condition;
        }

        /// <summary>
        /// Enables/disables the grid controls.
        /// </summary>
        /// <param name="condition">True enables the controls; False disables them.</param>
        private void EnableGridControls(bool condition)
        {
            // Snap to Grid and the interval box stay enabled regardless of whether the grid is
            // shown.
            chkGridAboveItem.Enabled = condition;
        }

        /// <summary>
        /// Updates the grid interval.
        /// </summary>
        private void SetGridColumns()
        {

            // Trimmed so stray spaces do not make TryParse fail.
            string text = txtGridInterval.Text.Trim();
            int interval;

            // Non-numeric or empty input leaves GridInterval unchanged, and the text box is reset
            // to the stored value below.
            if (int.TryParse(text, out interval))
            {
                // Only a lower bound applies here. If MinGridInterval were 4, typing "2" would
                // store 4 and the box would show "4"; there is no upper clamp beyond the
                // three-digit input limit.
                if (interval < userPreferences.MinGridInterval)
                {
                    userPreferences.GridInterval = userPreferences.MinGridInterval;
                }
                else
                {
                    userPreferences.GridInterval = interval;
                }
            }
            // Always rewrites the box so it shows the value actually stored, whether it was
            // clamped, rejected or accepted.
            txtGridInterval.Text = userPreferences.GridInterval.ToString();

            // Notifies even when the value did not change.
            userPreferences.Notify(this, UserPreferences.ChangedPreference.Grid);
        }

        /// <summary>
        /// Updates the border margin.
        /// </summary>
        private void SetBorderMargin()
        {
            // Same commit pattern as SetGridColumns, but the value is clamped at both ends.
            string text = txtBorderMargin.Text.Trim();
            int margin;

            if (int.TryParse(text, out margin))
            {
                // With bounds 0 and 50, entering 70 stores 50 and entering 20 stores 20. An
                // unparsable entry keeps the old margin.
                if (margin < userPreferences.MinBorderMargin)
                {
                    userPreferences.BorderMargin = userPreferences.MinBorderMargin;
                }
                else if (margin > userPreferences.MaxBorderMargin)
                {
                    userPreferences.BorderMargin = userPreferences.MaxBorderMargin;
                }
                else
                {
                    userPreferences.BorderMargin = margin;
                }
            }
            // Shows the value actually kept, so the box never displays an out-of-range number.
            txtBorderMargin.Text = userPreferences.BorderMargin.ToString();

            userPreferences.Notify(this, UserPreferences.ChangedPreference.Border);
        }

        private void SetQuickStartWizardFiles()
        {
            // Compared with each candidate below so that reselecting the current file does not
            // reassign the property.
            string prvQSWF = userPreferences.QuickStartWizardFile;
            FileInfo file = null;
            if (prvQSWF != null && File.Exists(prvQSWF))
            {
                file = new FileInfo(prvQSWF);
            }
            string op;
            // Lists the same configured folder that GetQuickStartWizardFiles used to fill the
            // combo box, so a displayed name can be mapped back to its full path.
            AppConfiguration.GetValue("SystemProjectFolder Path", out op);
            string directory = op;
            string[] filenames = Directory.GetFiles(directory, "*.*");

            foreach (string name in filenames)
            {
                file = new FileInfo(name);
                int id = file.Name.LastIndexOf('.');
                string fileName = file.Name.Remove(id);

                // Matches on the extension-less name shown in the combo box. If two files share a
                // base name (for example "a.xml" and "a.txt"), the last one enumerated is stored.
                if (fileName == cmbQuickStartWizard.Text && file.FullName != prvQSWF)
                {
                    // Stores the FullName form, which GetQuickStartWizardFiles later compares
                    // against the paths from Directory.GetFiles.
                    userPreferences.QuickStartWizardFile = file.FullName;
                }
            }
        }

        private void SetProjectsPath()
        {

            // Trimmed before the existence check, so surrounding spaces do not cause a valid
            // folder to be rejected.
            string newPath = txtProjectsPath.Text.Trim();

            //make sure its an exisiting directory before we change it.
            if (Directory.Exists(newPath))
            {
                // Unlike most setters on this form, the projects path is stored without a Notify
                // call.
                userPreferences.ProntoProjectsPath = newPath;

            }
            else
            {
                // A path that is not an existing directory is discarded, and the box reverts to
                // the stored path.
                txtProjectsPath.Text = userPreferences.ProntoProjectsPath;
            }

        }


        /** Event Handlers */

        /// <summary>
        /// Tells the form that a preference has changed. 
        /// </summary>
        /// <param name="sender">The object that fired this event.</param>
        /// <param name="e">The preference that changed.</param>
        private void userPrefernces_PreferencesChanged(Object sender, UserPreferences.PreferencesChangedEventArgs e)
        {
            // Changes this form announced itself (Notify is called with this as initiator) are
            // skipped, because the controls already show them; reloading would also re-fire
            // control handlers.
            if (e.Initiator == this)
            {
                // already processed
                return;
            }

            // inform dialog of change of preference
            switch (e.ChangedPreference)
            {
                // Each case reloads only the controls for the preference group that changed.
                // Groups not listed here, such as RulersAndGuides and ApplicationViewMode, are
                // ignored.
                case UserPreferences.ChangedPreference.ProntoType:
                    GetActivityLayout();
                    break;
                case UserPreferences.ChangedPreference.Grid:
                    GetGridSettings();
                    break;
                case UserPreferences.ChangedPreference.ActionIcons:
                    // Reloading goes through the submit guard, so the master Action Icons checkbox
                    // does not echo the change back.
                    GetActionIconSettings();
                    break;
                case UserPreferences.ChangedPreference.Border:
                    GetBorderSettings();
                    break;
                case UserPreferences.ChangedPreference.ViewMode:
                    GetViewMode();
                    break;
                case UserPreferences.ChangedPreference.OpenFileDialog:
                    GetOpenFileDialogMode();
                    break;
                default:
                    break;
            }
        }

        private void CurrentProject_ProntoTypeChanged(Object sender, ProjectProntoTypeChangeEventArgs e)
        {
            // Only the radio selection is refreshed; the set of buttons built by CreateControls
            // does not change.
            GetActivityLayout();

        }

        /// <summary>
        /// Closes this form.
        /// </summary>
        private void CloseButton_Click(object sender, System.EventArgs e)
        {
            // Starts the normal close sequence, so UserPreferencesForm_FormClosing still commits
            // the focused text box. The same button also serves as AcceptButton and CancelButton,
            // so Enter and Escape close the form as well.
            this.Close();
        }

        /// <summary>
        /// Initializes the form.
        /// </summary>
        private void UserPreferencesForm_Load(object sender, System.EventArgs e)
        {
            // Restores the tab last selected when the form was closed. The index refers to the
            // already filtered tab list.
            tabSetPreferences.SelectedIndex = userPreferences.TabIndex;
            // Controls are filled before AddEventHandlers on the next line, so the fill is not
            // treated as user edits.
            GetValues();
            AddEventHandlers();
            // Replaces the designer's caption at load time.
            grpProntoTypes.Text = "Select new Project Type";
            System.Collections.ObjectModel.Collection<ProntoType> types = UserPreferences.Instance.GetSupportedProntoTypes();
            // With fewer than two supported types there is nothing to switch to, so the Change
            // Project Type page is removed as well.
            if (types.Count < 2)
            {
                foreach (TabPage tbpg in this.tabSetPreferences.TabPages)
                {
                    if (tbpg.Name == "tpActivityLayout")
                    {
                        this.tabSetPreferences.TabPages.Remove(tbpg);
                    }
                }
            }
        }

        /// <summary>
        /// Numeric textboxes only accept digits
        /// </summary>
        private void NumericTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Control characters (Backspace, Ctrl shortcuts) pass through so the box stays
            // editable. Any other non-digit is swallowed by setting Handled.
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// Changes the Pronto type.
        /// </summary>
        private void radPronto_CheckedChanged(Object sender, System.EventArgs e)
        {
            // A checked-state change fires for both the button being cleared and the one being
            // set; only the newly checked button acts.
            RadioButton rbtn = sender as RadioButton;
            if (rbtn.Checked)
            {
                
                string newTypeName = rbtn.Text;
                // Shows the wait cursor while the type change command is submitted.
                this.Cursor = Cursors.WaitCursor;
                // Converts the button text back into a ProntoType; this relies on the text
                // CreateControls set from type.ToString().
                ProntoType type = Project.GetProntoTypeFromString(newTypeName);
                ProjectProntoTypeCommand command = new ProjectProntoTypeCommand(type, true);

                // The change goes through the active project's command manager rather than being
                // set directly. If SubmitCommand returns false, this form disposes the command;
                // otherwise it is left with the command manager.
                if (!SolutionManager.Instance.ActiveProject.CommandManager.SubmitCommand(this, command))
                {
                    command.Dispose();
                    command = null;
                }

                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Shows the grid.
        /// </summary>
        private void chkShowGrid_CheckedChanged(object sender, EventArgs e)
        {

            // The preference is written before Notify, so listeners read the new value.
            userPreferences.ShowGrid = chkShowGrid.Checked;
            userPreferences.Notify(this, UserPreferences.ChangedPreference.Grid);
            // Updated after Notify so the dependent checkbox follows the new state.
            EnableGridControls(chkShowGrid.Checked);
        }

        /// <summary>
        /// Draw the grid above each item.
        /// </summary>
        private void chkGridAboveItem_CheckedChanged(object sender, EventArgs e)
        {

            userPreferences.DrawGridAboveItem = chkGridAboveItem.Checked;
            userPreferences.Notify(this, UserPreferences.ChangedPreference.Grid);
        }

        /// <summary>
        /// Snap to closest grid position.
        /// </summary>
        private void chkSnapToGrid_CheckedChanged(object sender, EventArgs e)
        {
            userPreferences.SnapToGrid = chkSnapToGrid.Checked;
            userPreferences.Notify(this, UserPreferences.ChangedPreference.Grid);
        }

        /// <summary>
        /// The cursor left the grid interval textbox.
        /// </summary>
        private void txtGridColumns_Leave(Object sender, System.EventArgs e)
        {
            // Commits the interval when focus leaves the box; FormClosing covers the case where
            // the form closes while the box still has focus.
            SetGridColumns();
        }

        /// <summary>
        /// Shows the border.
        /// </summary>
        private void chkShowBorder_CheckedChanged(object sender, EventArgs e)
        {
            userPreferences.ShowBorder = chkShowBorder.Checked;
            userPreferences.Notify(this, UserPreferences.ChangedPreference.Border);
        }

        /// <summary>
        /// The cursor left the border margin textbox.
        /// </summary>
        private void txtBorderMargin_Leave(Object sender, System.EventArgs e)
        {
            // Commits the margin when focus leaves the box; FormClosing commits it if the form
            // closes while the box is still focused.
            SetBorderMargin();
        }

        /// <summary>
        /// Toggles the guides view.
        /// </summary>
        private void chkShowGuide_CheckedChanged(object sender, EventArgs e)
        {
            userPreferences.ShowGuides = chkShowGuide.Checked;
            // Rulers and guides share a single RulersAndGuides notification.
            userPreferences.Notify(this, UserPreferences.ChangedPreference.RulersAndGuides);
        }

        /// <summary>
        /// Toggles the rulers view.
        /// </summary>
        private void chkShowRuler_CheckedChanged(object sender, EventArgs e)
        {
            userPreferences.ShowRulers = chkShowRuler.Checked;
            userPreferences.Notify(this, UserPreferences.ChangedPreference.RulersAndGuides);
        }

        /// <summary>
        /// Enables/Disables the action icons.
        /// </summary>
        private void chkShowActionIcons_CheckedChanged(object sender, EventArgs e)
        {
            // Skips calls made while GetActionIconSettings is reloading from the preferences.
            if (!submit)
            {
                return;
            }

            userPreferences.ShowActionIcons = chkShowActionIcons.Checked;
            userPreferences.Notify(this, UserPreferences.ChangedPreference.ActionIcons);

            // The sub-icon checkboxes follow the master box after listeners have been told.
            EnableActionControls(chkShowActionIcons.Checked);
        }

        /// <summary>
        /// Toggles the Jump action icon.
        /// </summary>
        private void chkShowJump_CheckedChanged(object sender, EventArgs e)
        {
            // Each icon checkbox writes its own flag and raises the shared ActionIcons
            // notification.
            userPreferences.ShowActionJumpIcon = chkShowJump.Checked;
            userPreferences.Notify(this, UserPreferences.ChangedPreference.ActionIcons);
        }

        /// <summary>
        /// Toggles the Macro action icon.
        /// </summary>
        private void chkShowMacro_CheckedChanged(object sender, EventArgs e)
        {
            userPreferences.ShowActionMacroIcon = chkShowMacro.Checked;
            userPreferences.Notify(this, UserPreferences.ChangedPreference.ActionIcons);
        }

        /// <summary>
        /// Toggles the Empty action icon.
        /// </summary>
        private void chkShowEmpty_CheckedChanged(object sender, EventArgs e)
        {
            userPreferences.ShowActionEmptyIcon = chkShowEmpty.Checked;
            userPreferences.Notify(this, UserPreferences.ChangedPreference.ActionIcons);
        }

        /// <summary>
        /// Toggles the Pronto action icon.
        /// </summary>
        private void chkShowPronto_CheckedChanged(object sender, EventArgs e)
        {
            userPreferences.ShowActionProntoIcon = chkShowPronto.Checked;
            userPreferences.Notify(this, UserPreferences.ChangedPreference.ActionIcons);
        }

        /// <summary>
        /// Toggles the Function action icon.
        /// </summary>
        private void chkShowFunction_CheckedChanged(object sender, EventArgs e)
        {
            userPreferences.ShowActionFunctionIcon = chkShowFunction.Checked;
            userPreferences.Notify(this, UserPreferences.ChangedPreference.ActionIcons);
        }

        /// <summary>
        /// Toggles the Channel Macro action icon.
        /// </summary>
        private void chkShowChannel_CheckedChanged(object sender, EventArgs e)
        {
            userPreferences.ShowActionChannelIcon = chkShowChannel.Checked;
            userPreferences.Notify(this, UserPreferences.ChangedPreference.ActionIcons);
        }

        /// <summary>
        /// Toggles the warning icon.
        /// </summary>
        private void chkShowWarning_CheckedChanged(object sender, EventArgs e)
        {
            userPreferences.ShowActionWarningIcon = chkShowWarning.Checked;
            userPreferences.Notify(this, UserPreferences.ChangedPreference.ActionIcons);
        }

        private void chkFileDialog_CheckedChanged(object sender, EventArgs e)
        {
            // Stored without a Notify call.
            userPreferences.ShowAdvancedFileDialog = chkFileDialog.Checked;
        }

        private void txtProjectsPath_Leave(object sender, EventArgs e)
        {
            // Focus leaving the box, including after btnBrowseFolder_Click moves focus there, is
            // what commits the typed or browsed path.
            SetProjectsPath();
        }


        private void radStandardView_CheckedChanged(object sender, EventArgs e)
        {
            // Acts only for the newly checked button; clearing it is handled by radClassicView's
            // handler firing with Checked true.
            if (radStandardView.Checked)
            {
                // The Project Browser button (radStandardView) maps to AdvancedFileDialog.
                userPreferences.OpenFileDialog = UserPreferences.OpenFileDialogMode.AdvancedFileDialog;
                userPreferences.Notify(this, UserPreferences.ChangedPreference.OpenFileDialog);
            }
        }

        private void radClassicView_CheckedChanged(object sender, EventArgs e)
        {
            if (radClassicView.Checked)
            {
                userPreferences.OpenFileDialog = UserPreferences.OpenFileDialogMode.ClassicFileDialog;
                userPreferences.Notify(this, UserPreferences.ChangedPreference.OpenFileDialog);
            }
        }

        private void radLandscape_CheckedChanged(object sender, EventArgs e)
        {
            // Only the button that becomes checked writes the mode, so one switch produces one
            // ViewMode notification.
            if (radLandscape.Checked)
            {
                userPreferences.ViewMode = UserPreferences.PageViewMode.Landscape;
                userPreferences.Notify(this, UserPreferences.ChangedPreference.ViewMode);
            }
        }

        private void radPortrait_CheckedChanged(object sender, EventArgs e)
        {
            if (radPortrait.Checked)
            {
                userPreferences.ViewMode = UserPreferences.PageViewMode.Portrait;
                userPreferences.Notify(this, UserPreferences.ChangedPreference.ViewMode);
            }
        }

        private void cmbQuickStartWizard_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Maps the chosen display name back to a full file path and stores it.
            SetQuickStartWizardFiles();
        }

        /// <summary>
        /// Commits the value of the focused textbox and removes the event handlers.
        /// </summary>
        private void UserPreferencesForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Enter and Escape close the form through AcceptButton/CancelButton without moving
            // focus, so Leave may never fire. At most one text box can hold focus, and its pending
            // value is committed here.
            if (txtGridInterval.Focused)
            {
                SetGridColumns();
            }
            else if (txtBorderMargin.Focused)
            {
                SetBorderMargin();
            }
            else if (txtProjectsPath.Focused)
            {
                SetProjectsPath();
            }
            // Saves the selected tab so Load can reopen the dialog on the same page.
            userPreferences.TabIndex = tabSetPreferences.SelectedIndex;

            // Removing a new delegate detaches the one added in the constructor, because delegates
            // compare equal by target and method.
            userPreferences.PreferencesChanged -= new EventHandler<UserPreferences.PreferencesChangedEventArgs>(userPrefernces_PreferencesChanged);

            // Unsubscribes from whichever project is active now.
            if (SolutionManager.Instance.ActiveProject != null)
            {
                SolutionManager.Instance.ActiveProject.ProntoTypeChanged -= new EventHandler<ProjectProntoTypeChangeEventArgs>(CurrentProject_ProntoTypeChanged);
            }
        }

        private void btnBrowseFolder_Click(object sender, EventArgs e)
        {

            // Any cancel result leaves the path unchanged.
            FolderBrowserDialog folderBrowserDlg = new FolderBrowserDialog();
            if (folderBrowserDlg.ShowDialog() == DialogResult.OK)
            {
                txtProjectsPath.Text = folderBrowserDlg.SelectedPath;
                // Moves focus into the path box so that its Leave event later runs SetProjectsPath
                // on the browsed folder.
                txtProjectsPath.Focus();
            }
        }

        private void UserPreferencesForm_Activated(object sender, EventArgs e)
        {
            // Restores full opacity whenever the dialog regains activation.
            this.Opacity = 1;
        }

        private void UserPreferencesForm_Deactivate(object sender, EventArgs e)
        {
            // The dialog fades to 80% opacity when it loses activation, unless
            // ApplicationView_CheckedChanged is in the middle of its Notify call.
            if (makeOpac)
            {
                this.Opacity = 0.8;
            }
        }

        private void checkAddDataStamp_CheckedChanged(object sender, EventArgs e)
        {
            // Wired in the designer, so it also runs when GetValues sets the checkbox and writes
            // back the same value.
            userPreferences.QSWAddDateStamp = checkAddDataStamp.Checked;
        }

        private void checkGalAutoResize_CheckedChanged(object sender, EventArgs e)
        {
            // Wired in the designer like checkAddDataStamp; stored without Notify.
            userPreferences.ResizeGalleryToPage = checkGalAutoResize.Checked;
        }

        private void ApplicationView_CheckedChanged(object sender, EventArgs e)
        {
            // Suppresses the Deactivate fade only while the view mode change is being applied.
            makeOpac = false;
            // Both buttons call this handler, so one switch can run it twice. Each run derives the
            // mode from radApplicationStandardView.Checked, so both write the same final mode.
            if (radApplicationStandardView.Checked)
            {
                userPreferences.ApplicationViewMode = UserPreferences.ApplicationViewModeEnum.Standard;
            }
            else
            {
                userPreferences.ApplicationViewMode = UserPreferences.ApplicationViewModeEnum.Advanced;
            }
            userPreferences.Notify(this, UserPreferences.ChangedPreference.ApplicationViewMode);
            // Re-enabled after Notify returns, so later deactivations fade the dialog again.
            makeOpac = true;
        }

        /** Windows Form Designer generated code */

        private void InitializeComponent()
        {
            this.tpActivityLayout = new System.Windows.Forms.TabPage();
            this.grpProntoTypes = new System.Windows.Forms.GroupBox();
            this.tpActionIcons = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.chkShowWarning = new System.Windows.Forms.CheckBox();
            this.chkShowChannel = new System.Windows.Forms.CheckBox();
            this.chkShowFunction = new System.Windows.Forms.CheckBox();
            this.pictureBox6 = new System.Windows.Forms.PictureBox();
            this.pictureBox7 = new System.Windows.Forms.PictureBox();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.chkShowPronto = new System.Windows.Forms.CheckBox();
            this.chkShowEmpty = new System.Windows.Forms.CheckBox();
            this.chkShowMacro = new System.Windows.Forms.CheckBox();
            this.chkShowJump = new System.Windows.Forms.CheckBox();
            this.chkShowActionIcons = new System.Windows.Forms.CheckBox();
            this.tpGrid = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lblBorderRange = new System.Windows.Forms.Label();
            this.chkShowBorder = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txtBorderMargin = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkGridAboveItem = new System.Windows.Forms.CheckBox();
            this.chkShowGrid = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.chkSnapToGrid = new System.Windows.Forms.CheckBox();
            this.txtGridInterval = new System.Windows.Forms.TextBox();
            this.tabSetPreferences = new System.Windows.Forms.TabControl();
            this.tpViewMode = new System.Windows.Forms.TabPage();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.radLandscape = new System.Windows.Forms.RadioButton();
            this.radPortrait = new System.Windows.Forms.RadioButton();
            this.tpRulersGuides = new System.Windows.Forms.TabPage();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.chkShowRuler = new System.Windows.Forms.CheckBox();
            this.chkShowGuide = new System.Windows.Forms.CheckBox();
            this.tpQuickStartWizard = new System.Windows.Forms.TabPage();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.checkAddDataStamp = new System.Windows.Forms.CheckBox();
            this.cmbQuickStartWizard = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tpOpenFileDialog = new System.Windows.Forms.TabPage();
            this.grpApplicationViewMode = new System.Windows.Forms.GroupBox();
            this.radApplicationAdvancedView = new System.Windows.Forms.RadioButton();
            this.radApplicationStandardView = new System.Windows.Forms.RadioButton();
            this.grpGalAutoSize = new System.Windows.Forms.GroupBox();
            this.checkGalAutoResize = new System.Windows.Forms.CheckBox();
            this.grpOpenProjectMode = new System.Windows.Forms.GroupBox();
            this.radStandardView = new System.Windows.Forms.RadioButton();
            this.radClassicView = new System.Windows.Forms.RadioButton();
            this.tpDefaultFiles = new System.Windows.Forms.TabPage();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.btnBrowseFolder = new System.Windows.Forms.Button();
            this.txtProjectsPath = new System.Windows.Forms.TextBox();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.chkFileDialog = new System.Windows.Forms.CheckBox();
            this.CloseButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.tpActivityLayout.SuspendLayout();
            this.tpActionIcons.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.tpGrid.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabSetPreferences.SuspendLayout();
            this.tpViewMode.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.tpRulersGuides.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.tpQuickStartWizard.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.tpOpenFileDialog.SuspendLayout();
            this.grpApplicationViewMode.SuspendLayout();
            this.grpGalAutoSize.SuspendLayout();
            this.grpOpenProjectMode.SuspendLayout();
            this.tpDefaultFiles.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.SuspendLayout();
            // 
            // tpActivityLayout
            // 
            this.tpActivityLayout.Controls.Add(this.grpProntoTypes);
            this.tpActivityLayout.Location = new System.Drawing.Point(4, 40);
            this.tpActivityLayout.Name = "tpActivityLayout";
            this.tpActivityLayout.Padding = new System.Windows.Forms.Padding(3);
            this.tpActivityLayout.Size = new System.Drawing.Size(524, 204);
            this.tpActivityLayout.TabIndex = 2;
            this.tpActivityLayout.Text = "Change Project Type";
            this.tpActivityLayout.UseVisualStyleBackColor = true;
            // 
            // grpProntoTypes
            // 
            this.grpProntoTypes.Location = new System.Drawing.Point(6, 6);
            this.grpProntoTypes.Name = "grpProntoTypes";
            this.grpProntoTypes.Size = new System.Drawing.Size(511, 201);
            this.grpProntoTypes.TabIndex = 4;
            this.grpProntoTypes.TabStop = false;
            this.grpProntoTypes.Text = "Select Pronto Type";
            // 
            // tpActionIcons
            // 
            this.tpActionIcons.Controls.Add(this.groupBox3);
            this.tpActionIcons.Controls.Add(this.chkShowActionIcons);
            this.tpActionIcons.Location = new System.Drawing.Point(4, 40);
            this.tpActionIcons.Name = "tpActionIcons";
            this.tpActionIcons.Padding = new System.Windows.Forms.Padding(3);
            this.tpActionIcons.Size = new System.Drawing.Size(524, 204);
            this.tpActionIcons.TabIndex = 1;
            this.tpActionIcons.Text = "Action Icons";
            this.tpActionIcons.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.chkShowWarning);
            this.groupBox3.Controls.Add(this.chkShowChannel);
            this.groupBox3.Controls.Add(this.chkShowFunction);
            this.groupBox3.Controls.Add(this.pictureBox6);
            this.groupBox3.Controls.Add(this.pictureBox7);
            this.groupBox3.Controls.Add(this.pictureBox5);
            this.groupBox3.Controls.Add(this.pictureBox4);
            this.groupBox3.Controls.Add(this.pictureBox3);
            this.groupBox3.Controls.Add(this.pictureBox2);
            this.groupBox3.Controls.Add(this.pictureBox1);
            this.groupBox3.Controls.Add(this.chkShowPronto);
            this.groupBox3.Controls.Add(this.chkShowEmpty);
            this.groupBox3.Controls.Add(this.chkShowMacro);
            this.groupBox3.Controls.Add(this.chkShowJump);
            this.groupBox3.Location = new System.Drawing.Point(183, 6);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(334, 201);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Show an icon when";
            // 
            // chkShowWarning
            // 
            this.chkShowWarning.AutoSize = true;
            this.chkShowWarning.Location = new System.Drawing.Point(69, 101);
            this.chkShowWarning.Name = "chkShowWarning";
            this.chkShowWarning.Size = new System.Drawing.Size(158, 17);
            this.chkShowWarning.TabIndex = 3;
            this.chkShowWarning.Text = "Button has an invalid Action";
            this.chkShowWarning.UseVisualStyleBackColor = true;
            // 
            // chkShowChannel
            // 
            this.chkShowChannel.AutoSize = true;
            this.chkShowChannel.Location = new System.Drawing.Point(69, 170);
            this.chkShowChannel.Name = "chkShowChannel";
            this.chkShowChannel.Size = new System.Drawing.Size(161, 17);
            this.chkShowChannel.TabIndex = 6;
            this.chkShowChannel.Text = "Button has a Channel Macro";
            this.chkShowChannel.UseVisualStyleBackColor = true;
            // 
            // chkShowFunction
            // 
            this.chkShowFunction.AutoSize = true;
            this.chkShowFunction.Location = new System.Drawing.Point(69, 78);
            this.chkShowFunction.Name = "chkShowFunction";
            this.chkShowFunction.Size = new System.Drawing.Size(193, 17);
            this.chkShowFunction.TabIndex = 2;
            this.chkShowFunction.Text = "Button has a single Function Action";
            this.chkShowFunction.UseVisualStyleBackColor = true;
            // 
            // pictureBox6
            // 
            this.pictureBox6.Image = Properties.Resources.actionIconMacroLarge;
            this.pictureBox6.Location = new System.Drawing.Point(30, 124);
            this.pictureBox6.Name = "pictureBox6";
            this.pictureBox6.Size = new System.Drawing.Size(16, 16);
            this.pictureBox6.TabIndex = 10;
            this.pictureBox6.TabStop = false;
            // 
            // pictureBox7
            // 
            this.pictureBox7.Image = Properties.Resources.actionIconWarningLarge;
            this.pictureBox7.Location = new System.Drawing.Point(30, 101);
            this.pictureBox7.Name = "pictureBox7";
            this.pictureBox7.Size = new System.Drawing.Size(16, 16);
            this.pictureBox7.TabIndex = 8;
            this.pictureBox7.TabStop = false;
            // 
            // pictureBox5
            // 
            this.pictureBox5.Image = Properties.Resources.actionIconChannelLarge;
            this.pictureBox5.Location = new System.Drawing.Point(30, 170);
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.Size = new System.Drawing.Size(16, 16);
            this.pictureBox5.TabIndex = 8;
            this.pictureBox5.TabStop = false;
            // 
            // pictureBox4
            // 
            this.pictureBox4.Image = Properties.Resources.actionIconFunctionLarge;
            this.pictureBox4.Location = new System.Drawing.Point(30, 78);
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.Size = new System.Drawing.Size(16, 16);
            this.pictureBox4.TabIndex = 8;
            this.pictureBox4.TabStop = false;
            // 
            // pictureBox3
            // 
            this.pictureBox3.Image = Properties.Resources.actionIconProntoScriptLarge;
            this.pictureBox3.Location = new System.Drawing.Point(30, 55);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(16, 16);
            this.pictureBox3.TabIndex = 7;
            this.pictureBox3.TabStop = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = Properties.Resources.actionIconNullLarge;
            this.pictureBox2.Location = new System.Drawing.Point(30, 32);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(16, 16);
            this.pictureBox2.TabIndex = 6;
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Properties.Resources.actionIconJumpLarge;
            this.pictureBox1.Location = new System.Drawing.Point(30, 147);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(16, 16);
            this.pictureBox1.TabIndex = 5;
            this.pictureBox1.TabStop = false;
            // 
            // chkShowPronto
            // 
            this.chkShowPronto.AutoSize = true;
            this.chkShowPronto.Location = new System.Drawing.Point(69, 55);
            this.chkShowPronto.Name = "chkShowPronto";
            this.chkShowPronto.Size = new System.Drawing.Size(205, 17);
            this.chkShowPronto.TabIndex = 1;
            this.chkShowPronto.Text = "Button is configured for a ProntoScript";
            this.chkShowPronto.UseVisualStyleBackColor = true;
            // 
            // chkShowEmpty
            // 
            this.chkShowEmpty.AutoSize = true;
            this.chkShowEmpty.Location = new System.Drawing.Point(69, 32);
            this.chkShowEmpty.Name = "chkShowEmpty";
            this.chkShowEmpty.Size = new System.Drawing.Size(224, 17);
            this.chkShowEmpty.TabIndex = 0;
            this.chkShowEmpty.Text = "Button does not have any Actions (Empty)";
            this.chkShowEmpty.UseVisualStyleBackColor = true;
            // 
            // chkShowMacro
            // 
            this.chkShowMacro.AutoSize = true;
            this.chkShowMacro.Location = new System.Drawing.Point(69, 124);
            this.chkShowMacro.Name = "chkShowMacro";
            this.chkShowMacro.Size = new System.Drawing.Size(234, 17);
            this.chkShowMacro.TabIndex = 4;
            this.chkShowMacro.Text = "Button has more than one Actions (a Macro)";
            this.chkShowMacro.UseVisualStyleBackColor = true;
            // 
            // chkShowJump
            // 
            this.chkShowJump.AutoSize = true;
            this.chkShowJump.Location = new System.Drawing.Point(69, 147);
            this.chkShowJump.Name = "chkShowJump";
            this.chkShowJump.Size = new System.Drawing.Size(147, 17);
            this.chkShowJump.TabIndex = 5;
            this.chkShowJump.Text = "Button has a Jump Action";
            this.chkShowJump.UseVisualStyleBackColor = true;
            // 
            // chkShowActionIcons
            // 
            this.chkShowActionIcons.AutoSize = true;
            this.chkShowActionIcons.Location = new System.Drawing.Point(23, 37);
            this.chkShowActionIcons.Name = "chkShowActionIcons";
            this.chkShowActionIcons.Size = new System.Drawing.Size(115, 17);
            this.chkShowActionIcons.TabIndex = 0;
            this.chkShowActionIcons.Text = "Show Action Icons";
            this.chkShowActionIcons.UseVisualStyleBackColor = true;
            // 
            // tpGrid
            // 
            this.tpGrid.Controls.Add(this.groupBox2);
            this.tpGrid.Controls.Add(this.groupBox1);
            this.tpGrid.Location = new System.Drawing.Point(4, 40);
            this.tpGrid.Name = "tpGrid";
            this.tpGrid.Padding = new System.Windows.Forms.Padding(3);
            this.tpGrid.Size = new System.Drawing.Size(524, 204);
            this.tpGrid.TabIndex = 0;
            this.tpGrid.Text = "Grid";
            this.tpGrid.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.lblBorderRange);
            this.groupBox2.Controls.Add(this.chkShowBorder);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.txtBorderMargin);
            this.groupBox2.Location = new System.Drawing.Point(6, 130);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(511, 68);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Border";
            this.groupBox2.Visible = false;
            // 
            // lblBorderRange
            // 
            this.lblBorderRange.AutoSize = true;
            this.lblBorderRange.Location = new System.Drawing.Point(260, 25);
            this.lblBorderRange.Name = "lblBorderRange";
            this.lblBorderRange.Size = new System.Drawing.Size(16, 13);
            this.lblBorderRange.TabIndex = 3;
            this.lblBorderRange.Text = "[ ]";
            // 
            // chkShowBorder
            // 
            this.chkShowBorder.AutoSize = true;
            this.chkShowBorder.Location = new System.Drawing.Point(14, 23);
            this.chkShowBorder.Name = "chkShowBorder";
            this.chkShowBorder.Size = new System.Drawing.Size(87, 17);
            this.chkShowBorder.TabIndex = 0;
            this.chkShowBorder.Text = "Show Border";
            this.chkShowBorder.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(152, 25);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(39, 13);
            this.label8.TabIndex = 1;
            this.label8.Text = "Margin";
            // 
            // txtBorderMargin
            // 
            this.txtBorderMargin.Location = new System.Drawing.Point(205, 21);
            this.txtBorderMargin.Name = "txtBorderMargin";
            this.txtBorderMargin.Size = new System.Drawing.Size(44, 20);
            this.txtBorderMargin.TabIndex = 2;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.chkGridAboveItem);
            this.groupBox1.Controls.Add(this.chkShowGrid);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.chkSnapToGrid);
            this.groupBox1.Controls.Add(this.txtGridInterval);
            this.groupBox1.Location = new System.Drawing.Point(6, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(511, 83);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Grid";
            // 
            // chkGridAboveItem
            // 
            this.chkGridAboveItem.AutoSize = true;
            this.chkGridAboveItem.Location = new System.Drawing.Point(308, 60);
            this.chkGridAboveItem.Name = "chkGridAboveItem";
            this.chkGridAboveItem.Size = new System.Drawing.Size(130, 17);
            this.chkGridAboveItem.TabIndex = 4;
            this.chkGridAboveItem.Text = "Draw Grid Above Item";
            this.chkGridAboveItem.UseVisualStyleBackColor = true;
            this.chkGridAboveItem.Visible = false;
            // 
            // chkShowGrid
            // 
            this.chkShowGrid.AutoSize = true;
            this.chkShowGrid.Location = new System.Drawing.Point(14, 23);
            this.chkShowGrid.Name = "chkShowGrid";
            this.chkShowGrid.Size = new System.Drawing.Size(75, 17);
            this.chkShowGrid.TabIndex = 0;
            this.chkShowGrid.Text = "Show Grid";
            this.chkShowGrid.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(152, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(42, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Interval";
            // 
            // chkSnapToGrid
            // 
            this.chkSnapToGrid.AutoSize = true;
            this.chkSnapToGrid.Location = new System.Drawing.Point(14, 46);
            this.chkSnapToGrid.Name = "chkSnapToGrid";
            this.chkSnapToGrid.Size = new System.Drawing.Size(85, 17);
            this.chkSnapToGrid.TabIndex = 8;
            this.chkSnapToGrid.Text = "Snap to Grid";
            this.chkSnapToGrid.UseVisualStyleBackColor = true;
            // 
            // txtGridInterval
            // 
            this.txtGridInterval.Location = new System.Drawing.Point(205, 21);
            this.txtGridInterval.MaxLength = 3;
            this.txtGridInterval.Name = "txtGridInterval";
            this.txtGridInterval.Size = new System.Drawing.Size(44, 20);
            this.txtGridInterval.TabIndex = 2;
            // 
            // tabSetPreferences
            // 
            this.tabSetPreferences.Controls.Add(this.tpActivityLayout);
            this.tabSetPreferences.Controls.Add(this.tpActionIcons);
            this.tabSetPreferences.Controls.Add(this.tpGrid);
            this.tabSetPreferences.Controls.Add(this.tpViewMode);
            this.tabSetPreferences.Controls.Add(this.tpRulersGuides);
            this.tabSetPreferences.Controls.Add(this.tpQuickStartWizard);
            this.tabSetPreferences.Controls.Add(this.tpOpenFileDialog);
            this.tabSetPreferences.Controls.Add(this.tpDefaultFiles);
            this.tabSetPreferences.Location = new System.Drawing.Point(4, 2);
            this.tabSetPreferences.Multiline = true;
            this.tabSetPreferences.Name = "tabSetPreferences";
            this.tabSetPreferences.SelectedIndex = 0;
            this.tabSetPreferences.Size = new System.Drawing.Size(532, 248);
            this.tabSetPreferences.TabIndex = 0;
            // 
            // tpViewMode
            // 
            this.tpViewMode.Controls.Add(this.groupBox4);
            this.tpViewMode.Location = new System.Drawing.Point(4, 40);
            this.tpViewMode.Name = "tpViewMode";
            this.tpViewMode.Padding = new System.Windows.Forms.Padding(3);
            this.tpViewMode.Size = new System.Drawing.Size(524, 204);
            this.tpViewMode.TabIndex = 4;
            this.tpViewMode.Text = "View Mode";
            this.tpViewMode.UseVisualStyleBackColor = true;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.radLandscape);
            this.groupBox4.Controls.Add(this.radPortrait);
            this.groupBox4.Location = new System.Drawing.Point(6, 6);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(511, 201);
            this.groupBox4.TabIndex = 0;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Select View Mode";
            // 
            // radLandscape
            // 
            this.radLandscape.AutoSize = true;
            this.radLandscape.Location = new System.Drawing.Point(17, 30);
            this.radLandscape.Name = "radLandscape";
            this.radLandscape.Size = new System.Drawing.Size(78, 17);
            this.radLandscape.TabIndex = 0;
            this.radLandscape.TabStop = true;
            this.radLandscape.Text = "Landscape";
            this.radLandscape.UseVisualStyleBackColor = true;
            // 
            // radPortrait
            // 
            this.radPortrait.AutoSize = true;
            this.radPortrait.Location = new System.Drawing.Point(17, 65);
            this.radPortrait.Name = "radPortrait";
            this.radPortrait.Size = new System.Drawing.Size(58, 17);
            this.radPortrait.TabIndex = 1;
            this.radPortrait.TabStop = true;
            this.radPortrait.Text = "Portrait";
            this.radPortrait.UseVisualStyleBackColor = true;
            // 
            // tpRulersGuides
            // 
            this.tpRulersGuides.Controls.Add(this.groupBox5);
            this.tpRulersGuides.Location = new System.Drawing.Point(4, 40);
            this.tpRulersGuides.Name = "tpRulersGuides";
            this.tpRulersGuides.Padding = new System.Windows.Forms.Padding(3);
            this.tpRulersGuides.Size = new System.Drawing.Size(524, 204);
            this.tpRulersGuides.TabIndex = 3;
            this.tpRulersGuides.Text = "Rulers & Guides";
            this.tpRulersGuides.UseVisualStyleBackColor = true;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.chkShowRuler);
            this.groupBox5.Controls.Add(this.chkShowGuide);
            this.groupBox5.Location = new System.Drawing.Point(6, 6);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(511, 201);
            this.groupBox5.TabIndex = 0;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Rulers && Guide Settings";
            // 
            // chkShowRuler
            // 
            this.chkShowRuler.AutoSize = true;
            this.chkShowRuler.Location = new System.Drawing.Point(17, 30);
            this.chkShowRuler.Name = "chkShowRuler";
            this.chkShowRuler.Size = new System.Drawing.Size(81, 17);
            this.chkShowRuler.TabIndex = 0;
            this.chkShowRuler.Text = "Show Ruler";
            this.chkShowRuler.UseVisualStyleBackColor = true;
            // 
            // chkShowGuide
            // 
            this.chkShowGuide.AutoSize = true;
            this.chkShowGuide.Location = new System.Drawing.Point(17, 65);
            this.chkShowGuide.Name = "chkShowGuide";
            this.chkShowGuide.Size = new System.Drawing.Size(84, 17);
            this.chkShowGuide.TabIndex = 1;
            this.chkShowGuide.Text = "Show Guide";
            this.chkShowGuide.UseVisualStyleBackColor = true;
            // 
            // tpQuickStartWizard
            // 
            this.tpQuickStartWizard.Controls.Add(this.groupBox6);
            this.tpQuickStartWizard.Location = new System.Drawing.Point(4, 40);
            this.tpQuickStartWizard.Name = "tpQuickStartWizard";
            this.tpQuickStartWizard.Padding = new System.Windows.Forms.Padding(3);
            this.tpQuickStartWizard.Size = new System.Drawing.Size(524, 204);
            this.tpQuickStartWizard.TabIndex = 5;
            this.tpQuickStartWizard.Text = "Quick Start Wizard";
            this.tpQuickStartWizard.UseVisualStyleBackColor = true;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.checkAddDataStamp);
            this.groupBox6.Controls.Add(this.cmbQuickStartWizard);
            this.groupBox6.Controls.Add(this.label3);
            this.groupBox6.Location = new System.Drawing.Point(6, 6);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(511, 201);
            this.groupBox6.TabIndex = 0;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Quick Start Wizard Settings";
            // 
            // checkAddDataStamp
            // 
            this.checkAddDataStamp.AutoSize = true;
            this.checkAddDataStamp.Location = new System.Drawing.Point(10, 29);
            this.checkAddDataStamp.Name = "checkAddDataStamp";
            this.checkAddDataStamp.Size = new System.Drawing.Size(226, 17);
            this.checkAddDataStamp.TabIndex = 2;
            this.checkAddDataStamp.Text = "Add date stamp to the generated file name";
            this.checkAddDataStamp.UseVisualStyleBackColor = true;
            this.checkAddDataStamp.CheckedChanged += new System.EventHandler(this.checkAddDataStamp_CheckedChanged);
            // 
            // cmbQuickStartWizard
            // 
            this.cmbQuickStartWizard.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbQuickStartWizard.FormattingEnabled = true;
            this.cmbQuickStartWizard.Location = new System.Drawing.Point(301, 156);
            this.cmbQuickStartWizard.Name = "cmbQuickStartWizard";
            this.cmbQuickStartWizard.Size = new System.Drawing.Size(191, 21);
            this.cmbQuickStartWizard.TabIndex = 1;
            this.cmbQuickStartWizard.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(298, 140);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(194, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Select Default file for QuickStart Wizard";
            this.label3.Visible = false;
            // 
            // tpOpenFileDialog
            // 
            this.tpOpenFileDialog.Controls.Add(this.grpApplicationViewMode);
            this.tpOpenFileDialog.Controls.Add(this.grpGalAutoSize);
            this.tpOpenFileDialog.Controls.Add(this.grpOpenProjectMode);
            this.tpOpenFileDialog.Location = new System.Drawing.Point(4, 40);
            this.tpOpenFileDialog.Name = "tpOpenFileDialog";
            this.tpOpenFileDialog.Padding = new System.Windows.Forms.Padding(3);
            this.tpOpenFileDialog.Size = new System.Drawing.Size(524, 204);
            this.tpOpenFileDialog.TabIndex = 7;
            this.tpOpenFileDialog.Text = "General Settings";
            this.tpOpenFileDialog.UseVisualStyleBackColor = true;
            // 
            // grpApplicationViewMode
            // 
            this.grpApplicationViewMode.Controls.Add(this.radApplicationAdvancedView);
            this.grpApplicationViewMode.Controls.Add(this.radApplicationStandardView);
            this.grpApplicationViewMode.Location = new System.Drawing.Point(193, 7);
            this.grpApplicationViewMode.Name = "grpApplicationViewMode";
            this.grpApplicationViewMode.Size = new System.Drawing.Size(148, 201);
            this.grpApplicationViewMode.TabIndex = 3;
            this.grpApplicationViewMode.TabStop = false;
            this.grpApplicationViewMode.Text = "View Mode Selection";
            // 
            // radApplicationAdvancedView
            // 
            this.radApplicationAdvancedView.AutoSize = true;
            this.radApplicationAdvancedView.Location = new System.Drawing.Point(6, 54);
            this.radApplicationAdvancedView.Name = "radApplicationAdvancedView";
            this.radApplicationAdvancedView.Size = new System.Drawing.Size(99, 17);
            this.radApplicationAdvancedView.TabIndex = 1;
            this.radApplicationAdvancedView.TabStop = true;
            this.radApplicationAdvancedView.Text = "Advanced view";
            this.radApplicationAdvancedView.UseVisualStyleBackColor = true;
            // 
            // radApplicationStandardView
            // 
            this.radApplicationStandardView.AutoSize = true;
            this.radApplicationStandardView.Location = new System.Drawing.Point(6, 31);
            this.radApplicationStandardView.Name = "radApplicationStandardView";
            this.radApplicationStandardView.Size = new System.Drawing.Size(93, 17);
            this.radApplicationStandardView.TabIndex = 0;
            this.radApplicationStandardView.TabStop = true;
            this.radApplicationStandardView.Text = "Standard view";
            this.radApplicationStandardView.UseVisualStyleBackColor = true;
            // 
            // grpGalAutoSize
            // 
            this.grpGalAutoSize.Controls.Add(this.checkGalAutoResize);
            this.grpGalAutoSize.Location = new System.Drawing.Point(6, 7);
            this.grpGalAutoSize.Name = "grpGalAutoSize";
            this.grpGalAutoSize.Size = new System.Drawing.Size(177, 201);
            this.grpGalAutoSize.TabIndex = 2;
            this.grpGalAutoSize.TabStop = false;
            this.grpGalAutoSize.Text = "Gallery Auto Resize";
            // 
            // checkGalAutoResize
            // 
            this.checkGalAutoResize.AutoSize = true;
            this.checkGalAutoResize.Location = new System.Drawing.Point(9, 31);
            this.checkGalAutoResize.Name = "checkGalAutoResize";
            this.checkGalAutoResize.Size = new System.Drawing.Size(161, 17);
            this.checkGalAutoResize.TabIndex = 0;
            this.checkGalAutoResize.Text = "Auto-resizing Gallery to Page";
            this.checkGalAutoResize.UseVisualStyleBackColor = true;
            this.checkGalAutoResize.CheckedChanged += new System.EventHandler(this.checkGalAutoResize_CheckedChanged);
            // 
            // grpOpenProjectMode
            // 
            this.grpOpenProjectMode.Controls.Add(this.radStandardView);
            this.grpOpenProjectMode.Controls.Add(this.radClassicView);
            this.grpOpenProjectMode.Location = new System.Drawing.Point(6, 7);
            this.grpOpenProjectMode.Name = "grpOpenProjectMode";
            this.grpOpenProjectMode.Size = new System.Drawing.Size(153, 201);
            this.grpOpenProjectMode.TabIndex = 0;
            this.grpOpenProjectMode.TabStop = false;
            this.grpOpenProjectMode.Text = "On File Open Show";
            this.grpOpenProjectMode.Visible = false;
            // 
            // radStandardView
            // 
            this.radStandardView.AutoSize = true;
            this.radStandardView.Location = new System.Drawing.Point(17, 65);
            this.radStandardView.Name = "radStandardView";
            this.radStandardView.Size = new System.Drawing.Size(99, 17);
            this.radStandardView.TabIndex = 1;
            this.radStandardView.TabStop = true;
            this.radStandardView.Text = "Project Browser";
            this.radStandardView.UseVisualStyleBackColor = true;
            // 
            // radClassicView
            // 
            this.radClassicView.AutoSize = true;
            this.radClassicView.Location = new System.Drawing.Point(17, 30);
            this.radClassicView.Name = "radClassicView";
            this.radClassicView.Size = new System.Drawing.Size(84, 17);
            this.radClassicView.TabIndex = 0;
            this.radClassicView.TabStop = true;
            this.radClassicView.Text = "Classic View";
            this.radClassicView.UseVisualStyleBackColor = true;
            // 
            // tpDefaultFiles
            // 
            this.tpDefaultFiles.Controls.Add(this.groupBox8);
            this.tpDefaultFiles.Controls.Add(this.groupBox7);
            this.tpDefaultFiles.Location = new System.Drawing.Point(4, 40);
            this.tpDefaultFiles.Name = "tpDefaultFiles";
            this.tpDefaultFiles.Size = new System.Drawing.Size(524, 204);
            this.tpDefaultFiles.TabIndex = 6;
            this.tpDefaultFiles.Text = "Startup";
            this.tpDefaultFiles.UseVisualStyleBackColor = true;
            // 
            // groupBox8
            // 
            this.groupBox8.Controls.Add(this.btnBrowseFolder);
            this.groupBox8.Controls.Add(this.txtProjectsPath);
            this.groupBox8.Location = new System.Drawing.Point(6, 59);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.Size = new System.Drawing.Size(511, 79);
            this.groupBox8.TabIndex = 1;
            this.groupBox8.TabStop = false;
            this.groupBox8.Text = "Pronto Projects Path";
            // 
            // btnBrowseFolder
            // 
            this.btnBrowseFolder.Location = new System.Drawing.Point(237, 45);
            this.btnBrowseFolder.Name = "btnBrowseFolder";
            this.btnBrowseFolder.Size = new System.Drawing.Size(75, 23);
            this.btnBrowseFolder.TabIndex = 1;
            this.btnBrowseFolder.Text = "Browse";
            this.btnBrowseFolder.UseVisualStyleBackColor = true;
            this.btnBrowseFolder.Click += new System.EventHandler(this.btnBrowseFolder_Click);
            // 
            // txtProjectsPath
            // 
            this.txtProjectsPath.Location = new System.Drawing.Point(15, 19);
            this.txtProjectsPath.Name = "txtProjectsPath";
            this.txtProjectsPath.Size = new System.Drawing.Size(297, 20);
            this.txtProjectsPath.TabIndex = 0;
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.chkFileDialog);
            this.groupBox7.Location = new System.Drawing.Point(6, 6);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(511, 47);
            this.groupBox7.TabIndex = 0;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "File Open Dialog";
            // 
            // chkFileDialog
            // 
            this.chkFileDialog.AutoSize = true;
            this.chkFileDialog.Location = new System.Drawing.Point(15, 19);
            this.chkFileDialog.Name = "chkFileDialog";
            this.chkFileDialog.Size = new System.Drawing.Size(193, 17);
            this.chkFileDialog.TabIndex = 0;
            this.chkFileDialog.Text = "Always Show Advanced File Dialog";
            this.chkFileDialog.UseVisualStyleBackColor = true;
            // 
            // CloseButton
            // 
            this.CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseButton.Location = new System.Drawing.Point(461, 256);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(75, 23);
            this.CloseButton.TabIndex = 1;
            this.CloseButton.Text = "Cl&ose";
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(255, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(33, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "pixels";
            // 
            // UserPreferencesForm
            // 
            this.AcceptButton = this.CloseButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CloseButton;
            this.ClientSize = new System.Drawing.Size(539, 286);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.tabSetPreferences);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserPreferencesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Options";
            this.Deactivate += new System.EventHandler(this.UserPreferencesForm_Deactivate);
            this.Load += new System.EventHandler(this.UserPreferencesForm_Load);
            this.Activated += new System.EventHandler(this.UserPreferencesForm_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UserPreferencesForm_FormClosing);
            this.tpActivityLayout.ResumeLayout(false);
            this.tpActionIcons.ResumeLayout(false);
            this.tpActionIcons.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.tpGrid.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabSetPreferences.ResumeLayout(false);
            this.tpViewMode.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.tpRulersGuides.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.tpQuickStartWizard.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.tpOpenFileDialog.ResumeLayout(false);
            this.grpApplicationViewMode.ResumeLayout(false);
            this.grpApplicationViewMode.PerformLayout();
            this.grpGalAutoSize.ResumeLayout(false);
            this.grpGalAutoSize.PerformLayout();
            this.grpOpenProjectMode.ResumeLayout(false);
            this.grpOpenProjectMode.PerformLayout();
            this.tpDefaultFiles.ResumeLayout(false);
            this.groupBox8.ResumeLayout(false);
            this.groupBox8.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
