/*
 * Shows one ControlPanelSettings object in combo boxes and turns each user choice into a command
 * submitted through a CommandManager. Load has to run first: it reads comma-separated option lists
 * from resources, finds the child controls by name, fills them, sorts the time zones by GMT offset
 * and attaches the handlers. RefreshPage binds the page to a solution's or an activity's settings,
 * swaps the event subscriptions and fills the controls through RefreshControls. Changes made by
 * other initiators come back through the settings' change event and are copied into the controls.
 * The submit flag is cleared while the code itself writes to controls, so those writes never
 * become commands, and a rejected command sets the control back to the stored value.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;
using Zentevik.Pronto.Editor.Dialogs;

namespace Zentevik.Pronto.Editor
{
    public class ControlPanelSettingPage2 : TabPage
    {
        #region Member Fields

        /// <summary>
        /// Option texts split from the ControlPanelTimeFormat resource. RefreshControls indexes
        /// this array with the enum value, and the handler casts SelectedIndex back to the enum, so
        /// the resource order must follow the enum order.
        /// </summary>
        private string[] timeformat;

        /// <summary>
        /// Filled from ControlPanelFlag. The handlers compare the displayed text with the literals
        /// "On" and "Off" rather than indexing this array.
        /// </summary>
        private string[] daylightsavingtime;

        /// <summary>
        /// Built from the same ControlPanelFlag resource as daylightsavingtime, so both combo boxes
        /// offer the same entries.
        /// </summary>
        private string[] pickupsensor;

        /// <summary>
        /// Indexed by (int)Language in RefreshControls, so the entry order has to match the
        /// ControlPanelLanguage values.
        /// </summary>
        private string[] language;

        /// <summary>
        /// Indexed by the AnimationMode value. EnableLayoutButton later checks the displayed text
        /// against "None".
        /// </summary>
        private string[] animationmode;

        /// <summary>
        /// Shares the ControlPanelKeyBehaviour resource with cursorkeysbehaviour, and both are
        /// indexed by KeyBehaviour values.
        /// </summary>
        private string[] firmkeysbehaviour;

        private string[] cursorkeysbehaviour;

        /// <summary>
        /// Settings currently shown. The field is null until RefreshPage runs and again after
        /// Reset, and the combo box handlers read it without a null check.
        /// </summary>
        private ControlPanelSettings currentCPCettings;

        /// <summary>
        /// Receives every command this page creates. It is the solution's manager in master project
        /// context and the active project's manager for an activity.
        /// </summary>
        private CommandManager commandManager;

        /// <summary>
        /// Neither the group boxes nor the controls below are created here; Load looks them up by
        /// name among the page's existing children.
        /// </summary>
        private GroupBox grpTimeSettings;
        private GroupBox grpOtherSettings;
        private ComboBox dayLightSavingTimeComboBox;
        private ComboBox pickupSensorComboBox;
        private ComboBox timeZoneComboBox;
        private ComboBox formatComboBox;
        private ComboBox languageComboBox;
        private ComboBox animationModeComboBox;
        private ComboBox firmKeysBehaviourComboBox;
        private ComboBox cursorKeysBehaviourComboBox;
        private System.Windows.Forms.Button layoutButton;

        #endregion

        /// <summary>
        /// Preconditions: the named child controls must already exist on the page. Each call
        /// appends items and attaches handlers again instead of replacing them.
        /// </summary>
        public void Load()
        {
            ResourceManager rm = Program.RM;
            string temp;

            temp = rm.GetString("ControlPanelFlag");
            // Split keeps any spaces and empty entries, so each entry appears in the combo box
            // exactly as written between the commas.
            daylightsavingtime = temp.Split(new char[] { ',' });

            // Uses the same resource key as the line above, so the pickup sensor list equals the
            // daylight saving list.
            temp = rm.GetString("ControlPanelFlag");
            pickupsensor = temp.Split(new char[] { ',' });

            temp = rm.GetString("ControlPanelAnimationMode");
            animationmode = temp.Split(new char[] { ',' });

            temp = rm.GetString("ControlPanelKeyBehaviour");
            firmkeysbehaviour = temp.Split(new char[] { ',' });

            temp = rm.GetString("ControlPanelTimeFormat");
            timeformat = temp.Split(new char[] { ',' });

            temp = rm.GetString("ControlPanelLanguage");
            language = temp.Split(new char[] { ',' });

            // Reads ControlPanelKeyBehaviour a second time, giving the cursor keys the same
            // choices as the firm keys.
            temp = rm.GetString("ControlPanelKeyBehaviour");
            cursorkeysbehaviour = temp.Split(new char[] { ',' });


            // The string indexer of a control collection returns null when no child has that name,
            // and the as-cast also yields null on a type mismatch. Either way, the failure only
            // shows up later as a NullReferenceException.
            grpTimeSettings = Controls["GrpTimeSettings"] as GroupBox;
            grpOtherSettings = Controls["GrpOtherSettings"] as GroupBox;

            // The combo boxes are children of the group boxes, not of the page, so each lookup
            // goes through the group's own Controls collection.
            dayLightSavingTimeComboBox = Controls["GrpTimeSettings"].Controls["DayLightSavingTimeComboBox"] as ComboBox;
            pickupSensorComboBox = Controls["GrpOtherSettings"].Controls["PickupSensorComboBox"] as ComboBox;
            timeZoneComboBox = Controls["GrpTimeSettings"].Controls["TimeZoneComboBox"] as ComboBox;
            formatComboBox = Controls["GrpTimeSettings"].Controls["FormatComboBox"] as ComboBox;
            languageComboBox = Controls["GrpOtherSettings"].Controls["LanguageComboBox"] as ComboBox;
            animationModeComboBox = Controls["GrpOtherSettings"].Controls["AnimationModeComboBox"] as ComboBox;
            // The layout button sits in the other-settings group, so the enable loop in
            // EnableOrDisableOtherSettingsGroupElements also reaches it.
            layoutButton = Controls["GrpOtherSettings"].Controls["layoutButton"] as System.Windows.Forms.Button;
            firmKeysBehaviourComboBox = Controls["GrpOtherSettings"].Controls["FirmKeysBehaviourComboBox"] as ComboBox;
            cursorKeysBehaviourComboBox = Controls["GrpOtherSettings"].Controls["CursorKeysBehaviourComboBox"] as ComboBox;

            // AddRange keeps the array order. The handlers rely on this when they cast
            // SelectedIndex straight to an enum value.
            dayLightSavingTimeComboBox.Items.AddRange(daylightsavingtime);

            pickupSensorComboBox.Items.AddRange(pickupsensor);

            formatComboBox.Items.AddRange(timeformat);

            languageComboBox.Items.AddRange(language);

            animationModeComboBox.Items.AddRange(animationmode);

            firmKeysBehaviourComboBox.Items.AddRange(firmkeysbehaviour);

            cursorKeysBehaviourComboBox.Items.AddRange(cursorkeysbehaviour);
            
            // Builds one item per ControlPanelTimeZone value. The item shows the enum's string
            // value and keeps the enum in Tag, so SelectTimeZone and the time zone handler can map
            // a row back to a value.
            List<ComboBoxItem> timeZones = new List<ComboBoxItem>();
            foreach (ControlPanelTimeZone timezone in Enum.GetValues(typeof(ControlPanelTimeZone)))
            {
                ComboBoxItem item = new ComboBoxItem(StringEnum.GetStringValue(timezone), timezone);
                timeZones.Add(item);
            }

            // Sort timezones depending on their timezone value, with DST enabled and then by zone name
            timeZones.Sort(delegate(ComboBoxItem x, ComboBoxItem y)
            {
                // The result stays 0 when both texts are identical. Otherwise one of the branches
                // below sets it.
                int result = 0;

                string xText = x.Text;
                string yText = y.Text;

                if (xText != yText)
                {
                    // Regular expression to find the GMT difference, positive or negative
                    System.Text.RegularExpressions.Regex GMTDiffRegex = new System.Text.RegularExpressions.Regex(".*(([+-])([0-9]{1,2}):([0-9]{2})).*");
                    // The greedy leading ".*" backtracks to the last run of spaces, so group 1 is
                    // the text after the final space. For "A B Zone" it is "Zone".
                    System.Text.RegularExpressions.Regex timeZoneRegex = new System.Text.RegularExpressions.Regex(@"^.* +(.*)$");

                    // Match the regular expressions to the time zones texts
                    System.Text.RegularExpressions.Match xGMTMatch = GMTDiffRegex.Match(xText);
                    // Because of the greedy ".*", GMTDiffRegex captures the last
                    // sign-hours:minutes group in each text. Group 2 is the sign, group 3 is one
                    // or two hour digits and group 4 is two minute digits.
                    System.Text.RegularExpressions.Match yGMTMatch = GMTDiffRegex.Match(yText);

                    System.Text.RegularExpressions.Match xTimeZone = timeZoneRegex.Match(xText);
                    System.Text.RegularExpressions.Match yTimeZone = timeZoneRegex.Match(yText);

                    // We found a value for both strings and they are of the same sign
                    if (xGMTMatch.Success && yGMTMatch.Success)
                    {
                        // Same sign on both sides: the texts are ordered by their total offset in
                        // minutes.
                        if (xGMTMatch.Groups[2].ToString() == yGMTMatch.Groups[2].ToString())
                        {
                            // The sign is applied after hours and minutes are combined, so
                            // "-03:30" becomes -210, not -150.
                            bool isNegative = xGMTMatch.Groups[2].ToString() == "-";

                            // The groups hold at most two digits, so Convert.ToInt16 cannot
                            // overflow here. The results are widened to int.
                            int xGMTDiffHours = Convert.ToInt16(xGMTMatch.Groups[3].ToString());
                            int yGMTDiffHours = Convert.ToInt16(yGMTMatch.Groups[3].ToString());

                            int xGMTDiffMinutes = Convert.ToInt16(xGMTMatch.Groups[4].ToString()) + xGMTDiffHours * 60;
                            int yGMTDiffMinutes = Convert.ToInt16(yGMTMatch.Groups[4].ToString()) + yGMTDiffHours * 60;

                            if (isNegative)
                            {
                                xGMTDiffMinutes *= -1;
                                yGMTDiffMinutes *= -1;
                            }

                            // Equal offsets fall back to the culture-sensitive CompareTo of the
                            // final words.
                            if (xGMTDiffMinutes == yGMTDiffMinutes)
                            {
                                result = xTimeZone.Groups[1].ToString().CompareTo(yTimeZone.Groups[1].ToString());
                            }
                            else
                            {
                                // Worked example: "+05:30" gives 330 and "+04:00" gives 240, so
                                // the first text sorts after the second. "-03:00" gives -180 and
                                // "-10:00" gives -600, so "-10:00" comes first.
                                result = xGMTDiffMinutes.CompareTo(yGMTDiffMinutes);
                            }
                        }
                        // One string is of smaller value that the other
                        else if (xGMTMatch.Groups[2].ToString() == "-")
                        {
                            // Opposite signs: the negative offset always sorts before the positive
                            // one. A "+00:00" zone therefore follows every negative zone.
                            result = -1;
                        }
                        else
                        {
                            result = 1;
                        }
                    }
                    // One string does not have value while the other has
                    else if (xGMTMatch.Success)
                    {
                        if (xGMTMatch.Groups[2].ToString() == "-")
                        {
                            result = -1;
                        }
                        else
                        {
                            result = 1;
                        }
                    }
                    else if (yGMTMatch.Success)
                    {
                        // Mirror of the branch above: if y's offset is negative, the offset-less x
                        // sorts after it, otherwise before it.
                        if (yGMTMatch.Groups[2].ToString() == "-")
                        {
                            result = 1;
                        }
                        else
                        {
                            result = -1;
                        }
                    }
                    // Neither of the string have a GMT value
                    else
                    {
                        // Neither text has an offset, so only the final words decide the order.
                        result = xTimeZone.Groups[1].ToString().CompareTo(yTimeZone.Groups[1].ToString());
                    }
                }

                return result;
            }
            );


            // The combo box rows follow the sorted order, not the enum order. Time zone selection
            // therefore goes by text in RefreshControls and by Tag in SelectTimeZone, never by
            // enum index.
            timeZoneComboBox.Items.AddRange(timeZones.ToArray());

            // The layout button stays disabled until RefreshControls reaches EnableLayoutButton.
            layoutButton.Enabled = false;

            // Every handler attached here dereferences currentCPCettings and commandManager, so
            // RefreshPage must have bound the page before the user changes a selection.
            timeZoneComboBox.SelectedIndexChanged += TimeZoneComboBox_SelectedIndexChanged;
            formatComboBox.SelectedIndexChanged += FormatComboBox_SelectedIndexChanged;
            dayLightSavingTimeComboBox.SelectedIndexChanged += DayLightSavingTimeComboBox_SelectedIndexChanged;
            pickupSensorComboBox.SelectedIndexChanged += PickupSensorComboBox_SelectedIndexChanged;
            languageComboBox.SelectedIndexChanged += LanguageComboBox_SelectedIndexChanged;
            firmKeysBehaviourComboBox.SelectedIndexChanged += FirmKeysBehaviourComboBox_SelectedIndexChanged;
            animationModeComboBox.SelectedIndexChanged += AnimationModeComboBox_SelectedIndexChanged;
            cursorKeysBehaviourComboBox.SelectedIndexChanged += CursorKeysBehaviourComboBox_SelectedIndexChanged;
            layoutButton.Click += layoutButton_Click;
        }

        /// <summary>
        /// While true, the handlers turn user changes into commands. The code sets it to false
        /// while it pushes model values into the controls, so those echoed selection changes are
        /// not submitted.
        /// </summary>
        private bool submit = true;

        /// <summary>
        /// Context passed to the last RefreshControls call, reused when the device type changes.
        /// </summary>
        private bool masterProjectContext;


        #region Private methods

        /// <summary>
        /// Copies every value of currentCPCettings into the controls with submit off. Setting Text
        /// can change SelectedIndex and fire the handlers, but these then stop at their equality
        /// check or at the submit test.
        /// </summary>
        private void RefreshControls(bool isMasterProjectContext)
        {
            masterProjectContext = isMasterProjectContext;
            submit = false;
            // The time zone is chosen by display text because the rows are in sorted order, not
            // enum order.
            timeZoneComboBox.Text = StringEnum.GetStringValue(currentCPCettings.TimeZone);
            formatComboBox.Text = timeformat[(int)currentCPCettings.TimeFormat];

            if (currentCPCettings.DayLightSaving)
            {
                // The handlers compare against these same literals, so they and the
                // ControlPanelFlag entries have to agree for a selection to map back to a boolean.
                dayLightSavingTimeComboBox.Text = "On";
            }
            else
            {
                dayLightSavingTimeComboBox.Text = "Off";
            }
            if (currentCPCettings.PickupSensorState)
            {
                pickupSensorComboBox.Text = "On";
            }
            else
            {
                pickupSensorComboBox.Text = "Off";
            }

            languageComboBox.Text = language[(int)currentCPCettings.Language];
            animationModeComboBox.Text = animationmode[(int)currentCPCettings.AnimationMode];
            firmKeysBehaviourComboBox.Text = firmkeysbehaviour[(int)currentCPCettings.FirmKeyBehaviour];
            cursorKeysBehaviourComboBox.Text = cursorkeysbehaviour[(int)currentCPCettings.CursorKeyBehaviour];

            // The time group is disabled whenever the settings inherit from the solution, in
            // either context. The other group is handled by the context-aware method below.
            grpTimeSettings.Enabled = !currentCPCettings.InheritFromSolution;
            EnableOrDisableOtherSettingsGroupElements(isMasterProjectContext);
            // submit is restored only after all controls, including the enabled states, have been
            // written.
            submit = true;
        }

        /// <summary>
        /// Enable (or not) certain controls, depending on which setting panel we are in
        /// (Master Project, Solution or Activity context).
        /// </summary>
        private void EnableOrDisableOtherSettingsGroupElements(bool isMasterProjectContext)
        {
            // In Master Project context, everything should be enabled
            bool shouldBeEnabled = isMasterProjectContext || !currentCPCettings.InheritFromSolution;

            // Sets every child of the group, including the layout button, to one common state
            // first. The device checks that follow can then only switch individual controls off.
            ControlCollection table = grpOtherSettings.Controls;

            for (int i = 0; i < table.Count; i++)
            {
                table[i].Enabled = shouldBeEnabled;
            }

            // Disable some settings that do not apply to this project's pronto type.
            if (SolutionManager.Instance.ActiveProject != null)
            {
                // Runs after the loop so that these disables win. When the pronto type changes,
                // RefreshControls repeats this check through ActiveProject_ProntoTypeChanged.
                if (!DeviceSpecManager.GetDeviceSpecs(
                    SolutionManager.Instance.ActiveProject.ProntoType).HasPickupSensor)
                {
                    pickupSensorComboBox.Enabled = false;
                }
                if (!DeviceSpecManager.GetDeviceSpecs(
                    SolutionManager.Instance.ActiveProject.ProntoType).HasCursorKeys)
                {
                    cursorKeysBehaviourComboBox.Enabled = false;
                }
            }

            // LayoutButton is always false when we are in the MasterProjectContext
            layoutButton.Visible = !isMasterProjectContext;

            // Called last, so the layout button's Enabled ends up following the animation mode
            // text whatever the loop set.
            EnableLayoutButton();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Opens a CP setting to display its attributes
        /// </summary>
        /// <param name="solution"></param>
        public void RefreshPage(Solution solution)
        {
            // Returns early if the same settings object is already bound, so repeated calls
            // neither resubscribe nor reset the controls.
            ControlPanelSettings panelSettings = solution.DataManager.ControlPanelSettings;
            if (currentCPCettings == panelSettings)
                return;

            // Has to run before currentCPCettings is replaced, because it detaches from whatever
            // the field currently references.
            UnSubscribeToPrevElementEvents();
            submit = true;
            currentCPCettings = panelSettings;
            SubscribeToCPSettingsEvents();
            commandManager = solution.CommandManager;

            // true marks master project context, which keeps the other-settings group enabled and
            // hides the layout button.
            RefreshControls(true);

        }

        public void RefreshPage(SystemActivity activity)
        {
            // Same flow as the solution overload, but the command manager comes from the active
            // project, which must not be null here, and the context is false.
            ControlPanelSettings panelSettings = activity.ControlPanelSettings;
            if (currentCPCettings == panelSettings)
                return;

            UnSubscribeToPrevElementEvents();
            submit = true;
            currentCPCettings = panelSettings;
            SubscribeToCPSettingsEvents();
            commandManager = SolutionManager.Instance.ActiveProject.CommandManager;

            RefreshControls(false);
        }

        /// <summary>
        /// Leaves no settings bound and submit off. The next RefreshPage call therefore always
        /// rebinds, because null never equals a real settings object.
        /// </summary>
        public void Reset()
        {
            UnSubscribeToPrevElementEvents();
            currentCPCettings = null;
            submit = false;
        }


        /// <summary>
        /// Looks at the displayed text "None", not at the AnimationMode value, so it depends on how
        /// the resource names that mode.
        /// </summary>
        public void EnableLayoutButton()
        {
            if (animationModeComboBox.Text.Equals("None"))
            {
                layoutButton.Enabled = false;
            }
            else
            {
                layoutButton.Enabled = true;
            }
        }

        /// <summary>
        /// Searches the rows linearly by Tag because they are sorted by offset. If no row matches,
        /// the selection stays as it was. Setting SelectedIndex fires the time zone handler.
        /// </summary>
        void SelectTimeZone(ControlPanelTimeZone timeZone)
        {
            int i = 0;

            foreach (Object obj in timeZoneComboBox.Items)
            {
                ComboBoxItem item = obj as ComboBoxItem;
                if (item != null && (ControlPanelTimeZone)(item.Tag) == timeZone)
                {
                    timeZoneComboBox.SelectedIndex = i;
                    break;
                }
                i++;
            }
        }


        #endregion

        #region Private methods
        /// <summary>
        /// Subscribes to whichever project is active at the time of the call.
        /// UnSubscribeToPrevElementEvents reads ActiveProject again when it detaches.
        /// </summary>
        void SubscribeToCPSettingsEvents()
        {
            if (currentCPCettings == null)
            {
                return;
            }

            currentCPCettings.ControlPanelSettingsChanged += cp_controlPanelSettingsChanged;

            if (SolutionManager.Instance.ActiveProject != null)
            {
                SolutionManager.Instance.ActiveProject.ProntoTypeChanged += ActiveProject_ProntoTypeChanged;
            }
        }

        void UnSubscribeToPrevElementEvents()
        {
            if (currentCPCettings == null)
            {
                return;
            }

            currentCPCettings.ControlPanelSettingsChanged -= cp_controlPanelSettingsChanged;

            if (SolutionManager.Instance.ActiveProject != null)
            {
                SolutionManager.Instance.ActiveProject.ProntoTypeChanged -= ActiveProject_ProntoTypeChanged;
            }
        }

        /// <summary>
        /// Repeats the refresh with the stored context, so the device-spec disables follow the new
        /// pronto type.
        /// </summary>
        void ActiveProject_ProntoTypeChanged(object sender, ProjectProntoTypeChangeEventArgs e)
        {
            RefreshControls(masterProjectContext);
        }



        /// <summary>
        /// Mirrors changes made by other initiators into the controls. Changes initiated by this
        /// page return at once, because the control already shows the new value.
        /// </summary>
        void cp_controlPanelSettingsChanged(object sender, ControlPanelSettingsChangeEventArgs e)
        {
            if (e.Initiator == this)
            {
                return;
            }

            // The sender is expected to be the settings object itself, and its fields are read
            // from there.
            ControlPanelSettings cpSettings = sender as ControlPanelSettings;

            // Keeps the selection changes below from being submitted back as new commands.
            submit = false;
            if (e.TimeZoneChanged)
            {
                // Goes through SelectTimeZone because the time zone rows are not in enum order.
                SelectTimeZone(cpSettings.TimeZone);
            }
            if (e.TimeFormatChanged)
            {
                // For these lists the item index equals the enum value, so the cast can be
                // assigned directly.
                formatComboBox.SelectedIndex = (int)cpSettings.TimeFormat;
            }
            if (e.DayLightSavingChanged)
            {
                if (cpSettings.DayLightSaving)
                {
                    dayLightSavingTimeComboBox.Text = "On";
                }
                else
                {
                    dayLightSavingTimeComboBox.Text = "Off";
                }
            }
            if (e.PickupSensorStateChanged)
            {
                if (cpSettings.PickupSensorState)
                {
                    pickupSensorComboBox.Text = "On";
                }
                else
                {
                    pickupSensorComboBox.Text = "Off";
                }
            }
            if (e.LanguageChanged)
            {
                languageComboBox.SelectedIndex = (int)cpSettings.Language;
            }
            if (e.AnimationModeChanged)
            {
                animationModeComboBox.SelectedIndex = (int)cpSettings.AnimationMode;
                // Changing the animation mode can turn the layout button on or off.
                EnableLayoutButton();
            }
            if (e.FirmKeyBehaviourChanged)
            {
                firmKeysBehaviourComboBox.SelectedIndex = (int)cpSettings.FirmKeyBehaviour;
            }
            if (e.CursorKeyBehaviourChanged)
            {
                cursorKeysBehaviourComboBox.SelectedIndex = (int)cpSettings.CursorKeyBehaviour;
            }
            if (e.InheritFromSolutionChanged)
            {
                // Rebuilds every control with context false, as RefreshPage(SystemActivity) does.
                // RefreshControls sets submit back to true before the line below does the same.
                RefreshControls(false);
            }

            submit = true;
        }



        #endregion

        #region Private events

        /// <summary>
        /// Maps the chosen row back to its enum through Tag. Nothing happens if that value is
        /// already stored.
        /// </summary>
        void TimeZoneComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBoxItem item = (ComboBoxItem)timeZoneComboBox.Items[timeZoneComboBox.SelectedIndex];

            ControlPanelTimeZone timeZone = (ControlPanelTimeZone)item.Tag;

            if (currentCPCettings.TimeZone == timeZone)
            {
                return;
            }

            if (submit)
            {
                ControlPanelTimeZoneCommand command =
                    new ControlPanelTimeZoneCommand(currentCPCettings, timeZone);
                // If the manager refuses the command, the command is disposed and the stored zone
                // is reselected. That reselection fires this handler again, which then stops at
                // the equality check.
                if (!commandManager.SubmitCommand(this, command))
                {
                    command.Dispose();
                    command = null;
                    SelectTimeZone(currentCPCettings.TimeZone);
                }
            }
        }


        void FormatComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected index is cast straight to ControlPanelTimeFormat, which relies on the
            // list order matching the enum.
            if (currentCPCettings.TimeFormat == (ControlPanelTimeFormat)formatComboBox.SelectedIndex)
            {
                return;
            }

            if (submit)
            {
                ControlPanelTimeFormatCommand command =
                    new ControlPanelTimeFormatCommand(currentCPCettings, (ControlPanelTimeFormat)formatComboBox.SelectedIndex);
                if (!commandManager.SubmitCommand(this, command))
                {
                    command.Dispose();
                    command = null;
                    // Restoring the index fires this handler again, and the equality check above
                    // then ends that call.
                    formatComboBox.SelectedIndex = (int)currentCPCettings.TimeFormat;
                }
            }
        }

        void DayLightSavingTimeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Returns when the displayed text already matches the stored boolean, which covers the
            // echoes caused by RefreshControls and the rollback below.
            if ((currentCPCettings.DayLightSaving && dayLightSavingTimeComboBox.Text == "On") || (!currentCPCettings.DayLightSaving && dayLightSavingTimeComboBox.Text == "Off"))
            {
                return;
            }
            // flag records whether the manager accepted the command. It stays false when
            // submission fails.
            bool flag = false;
            if (submit)
            {
                if (dayLightSavingTimeComboBox.Text == "On")
                {
                    ControlPanelDayLightSavingCommand command =
                        new ControlPanelDayLightSavingCommand(currentCPCettings, true);
                    if (commandManager.SubmitCommand(this, command))
                    {
                        flag = true;
                    }
                    else
                    {
                        flag = false;
                        command.Dispose();
                        command = null;
                    }
                }
                else
                {
                    ControlPanelDayLightSavingCommand command =
                        new ControlPanelDayLightSavingCommand(currentCPCettings, false);
                    if (commandManager.SubmitCommand(this, command))
                    {
                        flag = true;
                    }
                    else
                    {
                        flag = false;
                        command.Dispose();
                        command = null;
                    }

                }

                // On failure the text goes back to the stored state, and the handler's first check
                // then ignores the resulting event.
                if (!flag)
                {
                    if (currentCPCettings.DayLightSaving)
                    {
                        dayLightSavingTimeComboBox.Text = "On";
                    }
                    else
                    {
                        dayLightSavingTimeComboBox.Text = "Off";
                    }
                }

            }
        }

        void PickupSensorComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same pattern as the daylight saving handler: compare the text with the stored
            // boolean, submit a command, and restore the text if the command is rejected.
            if ((currentCPCettings.PickupSensorState && pickupSensorComboBox.Text == "On") ||
                (!currentCPCettings.PickupSensorState && pickupSensorComboBox.Text == "Off"))
            {
                return;
            }
            bool flag = false;
            if (submit)
            {
                if (pickupSensorComboBox.Text == "On")
                {
                    ControlPanelPickupSensorStateCommand command =
                        new ControlPanelPickupSensorStateCommand(currentCPCettings, true);
                    if (commandManager.SubmitCommand(this, command))
                    {
                        flag = true;
                    }
                    else
                    {
                        flag = false;
                        command.Dispose();
                        command = null;
                    }
                }
                else
                {
                    ControlPanelPickupSensorStateCommand command =
                        new ControlPanelPickupSensorStateCommand(currentCPCettings, false);
                    if (commandManager.SubmitCommand(this, command))
                    {
                        flag = true;
                    }
                    else
                    {
                        flag = false;
                        command.Dispose();
                        command = null;
                    }

                }

                if (!flag)
                {
                    if (currentCPCettings.PickupSensorState)
                    {
                        pickupSensorComboBox.Text = "On";
                    }
                    else
                    {
                        pickupSensorComboBox.Text = "Off";
                    }
                }

            }
        }

        void LanguageComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected index is cast to ControlPanelLanguage. A rejected command restores the
            // stored language, as in the other index-based handlers.
            if (currentCPCettings.Language == (ControlPanelLanguage)languageComboBox.SelectedIndex)
            {
                return;
            }
            if (submit)
            {
                ControlPanelLanguageCommand command =
                    new ControlPanelLanguageCommand(currentCPCettings, (ControlPanelLanguage)languageComboBox.SelectedIndex);

                if (!commandManager.SubmitCommand(this, command))
                {
                    command.Dispose();
                    command = null;
                    languageComboBox.SelectedIndex = (int)currentCPCettings.Language;
                }
            }
        }

        void AnimationModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Compares the index cast to AnimationMode with the stored mode before building a
            // command.
            if (currentCPCettings.AnimationMode == (AnimationMode)animationModeComboBox.SelectedIndex)
            {
                return;
            }
            if (submit)
            {
                ControlPanelAnimationModeCommand command =
                    new ControlPanelAnimationModeCommand(currentCPCettings, (AnimationMode)animationModeComboBox.SelectedIndex);
                if (!commandManager.SubmitCommand(this, command))
                {
                    command.Dispose();
                    command = null;
                    animationModeComboBox.SelectedIndex = (int)currentCPCettings.AnimationMode;
                }
                // Runs after both acceptance and rollback, so the layout button follows whatever
                // mode the combo box shows in the end.
                EnableLayoutButton();
            }
        }

        void FirmKeysBehaviourComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The firm keys and cursor keys handlers share the KeyBehaviour enum. They differ only
            // in which property and command they use.
            if (currentCPCettings.FirmKeyBehaviour == (KeyBehaviour)firmKeysBehaviourComboBox.SelectedIndex)
            {
                return;
            }
            if (submit)
            {
                ControlPanelFirmKeyBehaviourCommand command =
                    new ControlPanelFirmKeyBehaviourCommand(currentCPCettings, (KeyBehaviour)firmKeysBehaviourComboBox.SelectedIndex);
                if (!commandManager.SubmitCommand(this, command))
                {
                    command.Dispose();
                    command = null;
                    firmKeysBehaviourComboBox.SelectedIndex = (int)currentCPCettings.FirmKeyBehaviour;
                }
            }
        }
        void CursorKeysBehaviourComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (currentCPCettings.CursorKeyBehaviour == (KeyBehaviour)cursorKeysBehaviourComboBox.SelectedIndex)
            {
                return;
            }
            if (submit)
            {
                ControlPanelCursorKeyBehaviourCommand command =
                    new ControlPanelCursorKeyBehaviourCommand(currentCPCettings, (KeyBehaviour)cursorKeysBehaviourComboBox.SelectedIndex);
                if (!commandManager.SubmitCommand(this, command))
                {
                    command.Dispose();
                    command = null;
                    cursorKeysBehaviourComboBox.SelectedIndex = (int)currentCPCettings.CursorKeyBehaviour;
                }
            }
        }

        /// <summary>
        /// Opens a modal LayoutDialog owned by this page for the current settings. This handler
        /// creates no command itself.
        /// </summary>
        void layoutButton_Click(object sender, EventArgs e)
        {
            LayoutDialog dialog = new LayoutDialog(currentCPCettings);
            dialog.ShowDialog(this);
        }
        #endregion
    }
}
