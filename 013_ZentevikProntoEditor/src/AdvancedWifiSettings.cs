/*
 * Builds the Advanced WiFi dialog in code and turns its controls into one
 * WifiAdvancedSettingsCommand submitted to the active project's command manager. The constructor
 * reads the project's Wi-Fi settings once to set the roaming buttons, channel checks and rescan
 * value. The OK handler builds fresh values from the controls instead of editing the settings
 * directly. Cancel closes through the form's CancelButton and submits nothing.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// The Advanced WiFi dialog of the wireless settings page: roaming mode, automatic or manual
    /// channel selection with the channels (1 to 14) to use, and the rescan interval in seconds
    /// (0 rescans only when the connection is lost). OK submits the values as one command.
    /// </summary>
    public class AdvancedWifiSettings : Form
    {
        /// <summary>
        /// Number of channel rows shown. The settings bitmask may be shorter or longer than this.
        /// </summary>
        private const int ChannelCount = 14;

        private ControlPanelSettings settings;
        /// <summary>
        /// Index i of this array stands for roaming mode value i, both when the dialog reads the
        /// mode and when it writes it back.
        /// </summary>
        private RadioButton[] roamingButtons = new RadioButton[3];
        private RadioButton automaticButton = new RadioButton();
        private RadioButton manualButton = new RadioButton();
        private CheckedListBox channelsList = new CheckedListBox();
        private NumericUpDown rescanUpDown = new NumericUpDown();

        public AdvancedWifiSettings(ControlPanelSettings controlPanelSettings)
        {
            settings = controlPanelSettings;
            WifiSettings wifi = settings.WifiSettings;

            Text = "Advanced WiFi";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(330, 420);

            GroupBox roamingGroup = new GroupBox();
            roamingGroup.Text = "Roaming";
            roamingGroup.SetBounds(12, 12, 306, 100);
            string[] roamingTexts = { "Default", "Single access point", "Multiple access points" };
            for (int i = 0; i < roamingButtons.Length; i++)
            {
                roamingButtons[i] = new RadioButton();
                roamingButtons[i].Text = roamingTexts[i];
                roamingButtons[i].AutoSize = true;
                roamingButtons[i].Location = new Point(12, 20 + i * 24);
                // Only the button whose index equals the current mode's number starts checked. A
                // mode outside 0 to 2 leaves all three unchecked.
                roamingButtons[i].Checked = (int)wifi.RoamingMode == i;
                roamingGroup.Controls.Add(roamingButtons[i]);
            }

            GroupBox channelGroup = new GroupBox();
            channelGroup.Text = "Channels";
            channelGroup.SetBounds(12, 118, 306, 200);
            automaticButton.Text = "Automatic";
            automaticButton.AutoSize = true;
            automaticButton.Location = new Point(12, 20);
            manualButton.Text = "Manual";
            manualButton.AutoSize = true;
            manualButton.Location = new Point(140, 20);
            channelsList.SetBounds(12, 48, 282, 140);
            channelsList.MultiColumn = true;
            channelsList.ColumnWidth = 60;
            channelsList.CheckOnClick = true;
            for (int channel = 1; channel <= ChannelCount; channel++)
                channelsList.Items.Add(channel, channel - 1 < wifi.WifiBitmask.Count && wifi.WifiBitmask[channel - 1]);
            automaticButton.Checked = wifi.ChannelSelectionMode == WifiChannelSelectionMode.Automatic;
            manualButton.Checked = !automaticButton.Checked;
            channelsList.Enabled = manualButton.Checked;
            // Both radio buttons share the channel group, so switching to Automatic also raises
            // CheckedChanged on Manual. This one handler therefore keeps the list enabled only in
            // manual mode.
            manualButton.CheckedChanged += delegate { channelsList.Enabled = manualButton.Checked; };
            channelGroup.Controls.AddRange(new Control[] { automaticButton, manualButton, channelsList });

            System.Windows.Forms.Label rescanLabel = new System.Windows.Forms.Label();
            rescanLabel.Text = "Rescan interval (s)";
            rescanLabel.SetBounds(12, 332, 140, 20);
            rescanUpDown.SetBounds(160, 330, 80, 20);
            rescanUpDown.Maximum = 5940;
            // The stored interval is capped at the control's maximum, because NumericUpDown
            // rejects values above it.
            rescanUpDown.Value = Math.Min(wifi.RescanInterval, 5940);

            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.SetBounds(162, 380, 75, 25);
            okButton.Click += new EventHandler(OkButton_Click);
            Button cancelButton = new Button();
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.SetBounds(243, 380, 75, 25);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            Controls.AddRange(new Control[] { roamingGroup, channelGroup, rescanLabel, rescanUpDown, okButton, cancelButton });
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // If no roaming button is checked, the mode stays Default. Otherwise the checked index
            // is cast to the mode.
            WifiRoamingMode roamingMode = WifiRoamingMode.Default;
            for (int i = 0; i < roamingButtons.Length; i++)
            {
                if (roamingButtons[i].Checked)
                    roamingMode = (WifiRoamingMode)i;
            }
            // The new mask keeps the old mask's length. Only the first 14 bits, or fewer if the
            // mask is shorter, come from the list, and any later bits stay false; for example, in
            // a 16-bit mask, bits 14 and 15 end up cleared.
            BitArray channels = new BitArray(settings.WifiSettings.WifiBitmask.Count);
            for (int i = 0; i < ChannelCount && i < channels.Count; i++)
                channels[i] = channelsList.GetItemChecked(i);
            WifiChannelSelectionMode selectionMode = automaticButton.Checked ? WifiChannelSelectionMode.Automatic : WifiChannelSelectionMode.Manual;

            WifiAdvancedSettingsCommand command = new WifiAdvancedSettingsCommand(settings, roamingMode, selectionMode, channels, (uint)rescanUpDown.Value);
            // If the command manager does not accept the command, the dialog disposes it. Either
            // way the dialog closes with OK.
            if (!SolutionManager.Instance.ActiveProject.CommandManager.SubmitCommand(this, command))
                command.Dispose();
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
