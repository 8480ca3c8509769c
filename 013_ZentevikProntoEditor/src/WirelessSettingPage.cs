/*
 * Binds a tab page's designer-built controls to the network settings of one control panel and
 * turns user edits into undoable commands. Load finds the child controls by name and wires their
 * events. RefreshPage then attaches a settings object, subscribes to its change events and copies
 * its values into the controls. Each user edit is compared with the model and, if it differs, sent
 * as a command through the active project's CommandManager; when the command is refused, the
 * control is restored from the model. Model changes made elsewhere flow back through
 * cp_controlPanelSettingsChanged. The submit and refreshing flags keep that back-filling of
 * controls from issuing new commands.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// The page holds only behaviour. Its child controls must already exist under the names Load
    /// looks up, nested in the group boxes and panels that Load walks.
    /// </summary>
    public class WirelessSettingPage : TabPage
    {
    /// <summary>
    /// Undo/redo stack that every command is submitted to. It is null until the first
    /// RefreshControls and is taken again from the active project on each refresh.
    /// </summary>
    private CommandManager commandManager;
    /// <summary>
    /// Display texts for the Wi-Fi timeout choices, split from a comma-separated resource. Entry i
    /// must describe the WifiTimeout whose integer value is i, because RefreshControls and the
    /// timeout handler both convert between the two by position.
    /// </summary>
    private string[] wifitimeout;
    /// <summary>
    /// Encryption names split from a comma-separated resource. Load keeps only those that parse as
    /// WifiEncryption member names, in resource order.
    /// </summary>
    private string[] wifiencryption;
    /// <summary>
    /// Settings object currently shown. It is null before the first RefreshPage and after Reset,
    /// and most handlers test it so they do nothing in that state.
    /// </summary>
    private ControlPanelSettings currentCPCettings;
    /// <summary>
    /// Project whose ProntoTypeChanged event this page listens to. It is kept so that
    /// UnSubscribeToPrevElementEvents detaches from that same project even if another project has
    /// become active since.
    /// </summary>
    private Project subscribedProject;
    private ComboBox setWifiTimeoutComboBox;
    private TextBoxControl sSIDTextBox;
    private IPTextBoxControl subnetMaskedTextBox;
    private IPTextBoxControl defaultGatewayMaskedTextBox;
    private IPTextBoxControl iPAddressMaskedTextBox;
    private IPTextBoxControl dNSMaskedTextBox;
    private TrackBar prontoChannelTrackBar;
    private ComboBox encryptionComboBox;
    /// <summary>
    /// Checked when the Wi-Fi mode is Adhoc.
    /// </summary>
    private RadioButton wifiExtndrRadioButton;
    /// <summary>
    /// Checked for every Wi-Fi mode other than Adhoc; its checked state gates the Advanced Wi-Fi
    /// button in EnableRelevantControls.
    /// </summary>
    private RadioButton wifiAndSerialExtndrRadioButton;
    private RadioButton passphraseRadioButton;
    private TextBoxControl passphraseTextBox;
    private RadioButton hEXKeyRadioButoon;
    private TextBoxControl hexKeyTextBox;
    private RadioButton fixedIPRadioButton;
    private RadioButton dHCPRadioButton;
    private GroupBox grpDetails;
    private GroupBox grpIPSettings;
    private GroupBox grpWiFiSettings;
    private RadioButton radioNoNetwork;
    private RadioButton radioWireless;
    private RadioButton radioEthernet;
    private GroupBox groupNetworkChoice;
    private GroupBox grpProntoControlPanel;
    private Button addExtenders;
    private Button advancedWiFi;
    private PictureBox advancedWifiWarningIcon;
    private System.Windows.Forms.Label prontoChannel;
    private System.Windows.Forms.Label setWirelessTimeout;
    /// <summary>
    /// One-shot flag. The network-choice handlers set it just before they check the DHCP or Fixed
    /// IP radio themselves. The next DHCP/Fixed IP checked handler clears it and skips its own
    /// command.
    /// </summary>
    private bool checkedInternally;
    /// <summary>
    /// True only while RefreshControls copies the model into the controls. Handlers that test it
    /// return at once, so filling controls issues no commands from them.
    /// </summary>
    private bool refreshing;
    /// <summary>
    /// When false, handlers that test it update the controls without submitting a command. Code
    /// that writes model values back into controls sets it false first and restores it to true
    /// afterwards.
    /// </summary>
    private bool submit = true;
    /// <summary>
    /// Tool tip that carries the WPA warning text on advancedWifiWarningIcon; created in Load.
    /// </summary>
    private ToolTip toolTip;
    /// <summary>
    /// Panel holding the DHCP and Fixed IP radios. It is enabled as a whole unless the settings
    /// inherit from the solution.
    /// </summary>
    private Panel ipSettingsPanel;

        /// <summary>
        /// Sets nothing up. Load must be called first, because every other member dereferences the
        /// control fields that Load fills.
        /// </summary>
        public WirelessSettingPage()
        {
        }

        /// <summary>
        /// It calculates which control has to be enabled as per 
        /// the control panel's current settings.
        /// </summary>
        private void EnableRelevantControls()
        {
            // The enabled state of the four IP boxes follows the model's top-level
            // IPConfiguration. With Fixed IP on a network, the address box is always editable,
            // while DNS, gateway and mask are locked when the settings inherit from the solution.
            // With Fixed IP and no network, neither branch runs, so the boxes keep whatever state
            // they already had.
            if (currentCPCettings.IPConfiguration == IPConfiguration.FixedIP &&
                currentCPCettings.NetworkOption != NetworkOption.NoNetwork)
            {
                iPAddressMaskedTextBox.Enabled = true;
                dNSMaskedTextBox.Enabled = !currentCPCettings.InheritFromSolution;
                defaultGatewayMaskedTextBox.Enabled = !currentCPCettings.InheritFromSolution;
                subnetMaskedTextBox.Enabled = !currentCPCettings.InheritFromSolution;
            }
            else if (currentCPCettings.IPConfiguration == IPConfiguration.DHCP)
            {
                //CR 16180
                iPAddressMaskedTextBox.Enabled = false;
                dNSMaskedTextBox.Enabled = false;
                defaultGatewayMaskedTextBox.Enabled = false;
                subnetMaskedTextBox.Enabled = false;
            }

            // The Wi-Fi controls are only touched when the model's network option is Wireless. For
            // other options their enabled state is left as it was, and ShowAndHideControls hides
            // them.
            if (currentCPCettings.NetworkOption == NetworkOption.Wireless)
            {
                grpWiFiSettings.Enabled = !currentCPCettings.InheritFromSolution;
                grpProntoControlPanel.Enabled = !currentCPCettings.InheritFromSolution;
                setWifiTimeoutComboBox.Enabled = !currentCPCettings.InheritFromSolution;
                setWirelessTimeout.Enabled = !currentCPCettings.InheritFromSolution;
                // Advanced Wi-Fi needs both non-inherited settings and a checked managed-mode
                // radio (wifiAndSerialExtndrRadioButton). That radio must already reflect the
                // model here, which RefreshControls ensures by setting it before calling this
                // method.
                advancedWiFi.Enabled =
                    !currentCPCettings.InheritFromSolution && wifiAndSerialExtndrRadioButton.Checked;
            }

            // This runs after the branches above, so inheritance locks the DHCP/Fixed IP choice
            // for every network option, including no network.
            ipSettingsPanel.Enabled = !currentCPCettings.InheritFromSolution;
        }

        /// <summary>
        /// It calculates which controls have to be show and hide as per the 
        /// current control panel settings.
        /// </summary>
        private void ShowAndHideControls()
        {
            // Visibility follows the checked network radio, not the model's NetworkOption, so the
            // radios must be set before this is called. Only the Wi-Fi mode is read from the
            // model.
            if (radioNoNetwork.Checked)  // No Network
            {
                // No network hides every group and control that holds network details, leaving the
                // network choice itself.
                addExtenders.Hide();
                setWifiTimeoutComboBox.Hide();
                setWirelessTimeout.Hide();
                grpProntoControlPanel.Hide();
                grpDetails.Hide();
                grpWiFiSettings.Hide();
                grpIPSettings.Hide();
            }
            else  // Wireless Or Ethernet
            {
                addExtenders.Show();
                grpIPSettings.Show();

                if (radioWireless.Checked)
                {
                    setWifiTimeoutComboBox.Show();
                    setWirelessTimeout.Show();
                    grpProntoControlPanel.Show();
                    grpDetails.Show();
                    grpWiFiSettings.Show();

                    // Places the IP group to the right of the Wi-Fi group with a 2-pixel gap,
                    // top-aligned. For example, a Wi-Fi group at X=10 with width 300 puts the IP
                    // group at X=312, at the Wi-Fi group's Y.
                    grpIPSettings.Location = new Point(grpWiFiSettings.Location.X + grpWiFiSettings.Width + 2, grpWiFiSettings.Location.Y);

                    // The mode sets the final layout and overrides the Show calls above. Adhoc
                    // leaves only the details group (channel) visible. Managed shows the Wi-Fi and
                    // IP groups and hides the details group. Any other mode keeps all three shown
                    // and only logs.
                    switch (currentCPCettings.WifiSettings.Mode)
                    {
                        case WifiMode.Adhoc:
                            grpDetails.Show();
                            grpIPSettings.Hide();
                            grpWiFiSettings.Hide();
                            break;
                        case WifiMode.Managed:
                            grpDetails.Hide();
                            grpIPSettings.Show();
                            grpWiFiSettings.Show();
                            break;
                        default:
                            Log.Error("Unsupported Wifi Mode '" + currentCPCettings.WifiSettings.Mode);
                            break;
                    }
                }
                else if (radioEthernet.Checked)
                {
                    // For Ethernet, the IP group moves back to the left edge of the network-choice
                    // group at a fixed Y of 46.
                    grpIPSettings.Location = new Point(groupNetworkChoice.Location.X, 46);
                    setWifiTimeoutComboBox.Hide();
                    setWirelessTimeout.Hide();
                    grpProntoControlPanel.Hide();
                    grpDetails.Hide();
                    grpWiFiSettings.Hide();
                }
            }
        }
        /// <summary>
        /// This method creates the control for wireless settings
        /// and initializes all the controls.
        /// </summary>
        public void Load()
        {
            // Reads two comma-separated resource strings, finds every child control by name and
            // wires all event handlers. It must run once before RefreshPage, because each call
            // appends combo items and subscribes the handlers again. A name that is missing or of
            // another type leaves a null field because of the as casts, and this surfaces later as
            // a NullReferenceException.
            this.wifitimeout = Program.RM.GetString("WifiTimeout").Split(new char[] { ',' });
            this.wifiencryption = Program.RM.GetString("WifiEncryption").Split(new char[] { ',' });

            toolTip = new ToolTip();
            // AutoPopDelay is in milliseconds, so the warning text stays up for 15 seconds.
            toolTip.AutoPopDelay = 15000;

            // Controls are found by Name through the ControlCollection string indexer, following
            // the designer's nesting. The key-type radios and the DHCP/Fixed IP radios sit one
            // level deeper, inside panels within their group boxes.
            this.setWifiTimeoutComboBox = this.Controls["SetWirelessTimeoutComboBox"] as ComboBox;
            this.sSIDTextBox = (this.Controls["GrpWiFiSettings"] as GroupBox).Controls["SSIDTextBox"] as TextBoxControl;
            this.subnetMaskedTextBox = (this.Controls["GrpIPSettings"] as GroupBox).Controls["SubnetMaskMaskedTextBox"] as IPTextBoxControl;
            this.defaultGatewayMaskedTextBox = (this.Controls["GrpIPSettings"] as GroupBox).Controls["DefaultGatewayMaskedTextBox"] as IPTextBoxControl;
            this.iPAddressMaskedTextBox = (this.Controls["GrpIPSettings"] as GroupBox).Controls["IPAddressMaskedTextBox"] as IPTextBoxControl;
            this.dNSMaskedTextBox = (this.Controls["GrpIPSettings"] as GroupBox).Controls["WifiDNSIpControl"] as IPTextBoxControl;
            this.prontoChannelTrackBar = (this.Controls["GrpDetails"] as GroupBox).Controls["ProntoChannelTrackBar"] as TrackBar;
            this.encryptionComboBox = (this.Controls["GrpWiFiSettings"] as GroupBox).Controls["EncryptionComboBox"] as ComboBox;
            this.wifiExtndrRadioButton = (this.Controls["ProntoControlPanel"] as GroupBox).Controls["WirelessExtndrRadioButton"] as RadioButton;
            this.wifiAndSerialExtndrRadioButton = (this.Controls["ProntoControlPanel"] as GroupBox).Controls["WirelessAndSerialExtndrRadioButton"] as RadioButton;
            this.advancedWifiWarningIcon = (this.Controls["ProntoControlPanel"] as GroupBox).Controls["advancedWifiWarningIcon"] as PictureBox;
            this.passphraseRadioButton = ((this.Controls["GrpWiFiSettings"] as GroupBox).Controls["WifiSettingsPanel"] as Panel).Controls["PassphraseRadioButton"] as RadioButton;
            this.passphraseTextBox = (this.Controls["GrpWiFiSettings"] as GroupBox).Controls["PassphraseTextBox"] as TextBoxControl;
            this.hEXKeyRadioButoon = ((this.Controls["GrpWiFiSettings"] as GroupBox).Controls["WifiSettingsPanel"] as Panel).Controls["HEXKeyRadioButoon"] as RadioButton;
            this.hexKeyTextBox = (this.Controls["GrpWiFiSettings"] as GroupBox).Controls["HexKeyTextBox"] as TextBoxControl;
            this.ipSettingsPanel = (this.Controls["GrpIPSettings"] as GroupBox).Controls["IPSettingsPanel"] as Panel;
            this.fixedIPRadioButton = ((this.Controls["GrpIPSettings"] as GroupBox).Controls["IPSettingsPanel"] as Panel).Controls["FixedIPRadioButton"] as RadioButton;
            this.dHCPRadioButton = ((this.Controls["GrpIPSettings"] as GroupBox).Controls["IPSettingsPanel"] as Panel).Controls["DHCPRadioButton"] as RadioButton;
            this.grpDetails = this.Controls["GrpDetails"] as GroupBox;
            this.grpIPSettings = this.Controls["GrpIPSettings"] as GroupBox;
            this.grpWiFiSettings = this.Controls["GrpWiFiSettings"] as GroupBox;
            this.radioNoNetwork = (this.Controls["groupNetworkChoice"] as GroupBox).Controls["radioNoNetwork"] as RadioButton;
            this.radioWireless = (this.Controls["groupNetworkChoice"] as GroupBox).Controls["radioWireless"] as RadioButton;
            this.radioEthernet = (this.Controls["groupNetworkChoice"] as GroupBox).Controls["radioEthernet"] as RadioButton;
            this.groupNetworkChoice = this.Controls["groupNetworkChoice"] as GroupBox;
            this.grpProntoControlPanel = this.Controls["ProntoControlPanel"] as GroupBox;
            this.addExtenders = this.Controls["AddExtendersButton"] as Button;
            this.advancedWiFi = (this.Controls["ProntoControlPanel"] as GroupBox).Controls["AdvancedWiFiButton"] as Button;
            this.setWirelessTimeout = this.Controls["LSetWirelessTimeout"] as System.Windows.Forms.Label;
            // The channel label's text comes from resources rather than the designer.
            this.prontoChannel = (this.grpDetails.Controls["LProntoChannel"] as System.Windows.Forms.Label);
            this.prontoChannel.Text = Program.RM.GetString("LProntoChannelText");

            // Items are added in resource order, so an item's index equals its WifiTimeout value
            // only if the resource lists the timeouts in the enum's order.
            this.setWifiTimeoutComboBox.Items.AddRange(this.wifitimeout);

            // Each name is parsed as a WifiEncryption member; a name that fails to parse throws
            // and is skipped by the empty catch. The encryption handler casts SelectedIndex to
            // WifiEncryption. The combo index therefore matches the enum value only when the
            // resource names every member in declared order. One skipped name shifts all later
            // indices down by one.
            foreach (string n in this.wifiencryption)
            {
                try
                {
                    WifiEncryption enumval = (WifiEncryption) Enum.Parse(typeof (WifiEncryption), n);
                    this.encryptionComboBox.Items.Add(new WifiEncryptionComboBoxItem(enumval));
                }
                catch
                {
                }
            }
            // The *_Enter handlers below are KeyDown handlers that react only to Return. Text
            // fields commit on Leave and on Return. The IP fields commit only on Leave, and Return
            // there just moves focus on, which raises that Leave.
            this.wifiAndSerialExtndrRadioButton.CheckedChanged += WirelessAndSerialExtndrRadioButton_CheckedChanged;
            this.wifiExtndrRadioButton.CheckedChanged += WirelessExtndrRadioButton_CheckedChanged;
            this.dHCPRadioButton.CheckedChanged += DHCPRadioButton_CheckedChanged;
            this.fixedIPRadioButton.CheckedChanged += FixedIPRadioButton_CheckedChanged;
            this.encryptionComboBox.SelectedIndexChanged += EncryptionComboBox_SelectedIndexChanged;
            this.passphraseRadioButton.CheckedChanged += PassphraseRadioButton_CheckedChanged;
            this.hEXKeyRadioButoon.CheckedChanged += HEXKeyRadioButoon_CheckedChanged;
            this.setWifiTimeoutComboBox.SelectedIndexChanged += SetWirelessTimeoutComboBox_SelectedIndexChanged;
            this.prontoChannelTrackBar.ValueChanged += ProntoChannelTrackBar_ValueChanged;
            this.sSIDTextBox.Leave += SSIDTextBox_Leave;
            this.sSIDTextBox.KeyDown += SSIDTextBox_Enter;
            this.passphraseTextBox.Leave += PassphraseTextBox_Leave;
            this.passphraseTextBox.KeyDown += PassphraseTextBox_Enter;
            this.hexKeyTextBox.Leave += HexKeyTextBox_Leave;
            this.hexKeyTextBox.KeyDown += HexKeyTextBox_Enter;
            // Undo and redo requested from inside a field are routed to the page. This lets a
            // pending edit be committed before undoing.
            this.sSIDTextBox.HandleUndoRedo += HandleUndoRedo;
            this.passphraseTextBox.HandleUndoRedo += HandleUndoRedo;
            this.hexKeyTextBox.HandleUndoRedo += HandleUndoRedo;
            this.iPAddressMaskedTextBox.Leave += IPAddressMaskedTextBox_Leave;
            this.iPAddressMaskedTextBox.KeyDown += IPAddressMaskedTextBox_Enter;
            this.subnetMaskedTextBox.Leave += SubnetMaskMaskedTextBox_Leave;
            this.subnetMaskedTextBox.KeyDown += SubnetMaskMaskedTextBox_Enter;
            this.defaultGatewayMaskedTextBox.Leave += DefaultGatewayMaskedTextBox_Leave;
            this.defaultGatewayMaskedTextBox.KeyDown += DefaultGatewayMaskedTextBox_Enter;
            this.dNSMaskedTextBox.Leave += WifiDNSIpControl_Leave;
            this.dNSMaskedTextBox.KeyDown += WifiDNSIpControl_KeyDown;
            this.iPAddressMaskedTextBox.HandleUndoRedo += HandleUndoRedo;
            this.subnetMaskedTextBox.HandleUndoRedo += HandleUndoRedo;
            this.defaultGatewayMaskedTextBox.HandleUndoRedo += HandleUndoRedo;
            this.hexKeyTextBox.KeyPress += HexKeyTextBox_KeyPress;
            this.addExtenders.Click += addExtenders_Click;
            this.advancedWiFi.Click += advancedWiFi_Click;

            // A radio's CheckedChanged fires both for the newly checked button and for the one
            // that gets unchecked. The handlers act only on the checked one.
            this.radioNoNetwork.CheckedChanged += NoNetworkRadioButton_CheckedChanged;
            this.radioWireless.CheckedChanged += WirelessRadioButton_CheckedChanged;
            this.radioEthernet.CheckedChanged += EthernetRadioButton_CheckedChanged;
            this.advancedWifiWarningIcon.MouseEnter += advancedWifiWarningIcon_MouseEnter;
        }
        
        /// <summary>
        /// Refreshes the page.
        /// </summary>
        /// <param name="activity"></param>
        public void RefreshPage(SystemActivity activity)
        {
            // Nothing is done when the activity carries the settings already shown. Repeated
            // refreshes for the same panel therefore keep the controls and subscriptions as they
            // are.
            if (this.currentCPCettings == activity.ControlPanelSettings)
                return;

            // Order matters: the old subscriptions are removed while currentCPCettings still
            // points at the old object, because the unsubscribe method reads that field. submit is
            // reset in case Reset left it false.
            UnSubscribeToPrevElementEvents();
            submit = true;

            this.currentCPCettings = activity.ControlPanelSettings;
            SubscribeToCPSettingsEvents(this.currentCPCettings);
            // Controls are filled first. Then the network radios get their visibility from the
            // editor's Ethernet support and their enabled state from the active project's device
            // specs.
            RefreshControls();
            if (!SystemProjectManager.Instance.IsEthernetSupportedInEditor())
            {
                radioEthernet.Visible = false;
    }
            else
            {
                radioEthernet.Visible = true;
            }
            // A device without Wi-Fi or Ethernet support gets the matching radio disabled.
            // Disabling does not change its checked state, which RefreshControls has already set
            // from the model.
            IDeviceSpecs specs = DeviceSpecManager.GetDeviceSpecs(SolutionManager.Instance.ActiveProject.ProntoType);
            radioEthernet.Enabled = specs.SupportsEthernet;
            radioWireless.Enabled = specs.SupportsWLan;
        }

        public void Reset()
        {
            // Detaches from the current settings and project and forgets the settings, so handlers
            // that test currentCPCettings do nothing afterwards. submit stays false until the next
            // RefreshPage sets it back to true.
            UnSubscribeToPrevElementEvents();
            this.currentCPCettings = null;
            submit = false;
        }

        private void ShowWPAWarning()
        {
            // The icon appears only when Wi-Fi is enabled, encryption is WPA, roaming is single
            // access point, and the Advanced Wi-Fi button is enabled. Because it reads that
            // button's state, this must run after EnableRelevantControls, as RefreshControls
            // orders it. With no settings, the icon and tool tip are left untouched.
            if (currentCPCettings != null)
            {
                // The tool tip is switched off while the icon's visibility and text change, and
                // switched on again afterwards.
                toolTip.Active = false;
                if (currentCPCettings.WifiSettings.Enabled
                    && currentCPCettings.WifiSettings.Encryption == WifiEncryption.WPA
                    && currentCPCettings.WifiSettings.RoamingMode == WifiRoamingMode.SingleAccessPoint
                    && advancedWiFi.Enabled)
                {
                    this.advancedWifiWarningIcon.Visible = true;
                    toolTip.SetToolTip(advancedWifiWarningIcon, "The WiFi settings for WPA are not optimal and may cause slow panel response." +
                        "\nPlease use Fixed IP and go to ‘Advanced WiFi’ to select ‘Single’ or ‘Multiple’\naccess points and set a specific WiFi channel.");
            }
            else
            {
                    this.advancedWifiWarningIcon.Visible = false;
            }
                toolTip.Active = true;
        }
        }

        /// <summary>
        /// Subscribes to the control panel setting' events.
        /// </summary>
        /// <param name="controlPanelSetting"></param>
        private void SubscribeToCPSettingsEvents(ControlPanelSettings controlPanelSetting)
        {
            // Settings changes come from the settings object, and device-type changes come from
            // the project active at this moment. UnSubscribeToPrevElementEvents removes both
            // handlers again.
            controlPanelSetting.ControlPanelSettingsChanged +=
                cp_controlPanelSettingsChanged;
            subscribedProject = SolutionManager.Instance.ActiveProject;
            subscribedProject.ProntoTypeChanged +=
                ActiveProject_ProntoTypeChanged;
        }

        /// <summary>
        /// Removes the event handlers 
        /// </summary>
        private void UnSubscribeToPrevElementEvents()
        {
            // With no current settings, nothing is detached, and that includes the project
            // handler.
            if (this.currentCPCettings == null)
                return;

            this.currentCPCettings.ControlPanelSettingsChanged -=
                cp_controlPanelSettingsChanged;
            // This detaches from the project the page subscribed to.
            if (subscribedProject != null)
                subscribedProject.ProntoTypeChanged -=
                    ActiveProject_ProntoTypeChanged;
        }

        /// <summary>
        /// Control panel setting change event handler.
        /// Refreshes the controls.
        /// </summary>
        /// <param name="sender">control panel who's settings has been changed</param>
        /// <param name="e">'what' settings have been chanaged</param>
        private void cp_controlPanelSettingsChanged(object sender, ControlPanelSettingsChangeEventArgs e)
        {
            // The WPA warning is recomputed first, for every change including this page's own. The
            // page submits its commands with SubmitCommand(this, ...). Changes whose Initiator is
            // this page stop at the return below, so only changes raised elsewhere are copied into
            // the controls.
            ShowWPAWarning();
            if (e.Initiator == this)
                return;

            var cpSetting = sender as ControlPanelSettings;
            // Disable the automatic override of the values by the controls
            submit = false;

            // Each flag updates only the controls for the setting that changed. Setting a control
            // raises that control's own handler. Those handlers either test submit or compare the
            // control with the model, which already holds the new value.
            if (e.NetworkOptionChanged)
            {
                switch (cpSetting.NetworkOption)
                {
                    case NetworkOption.NoNetwork: this.radioNoNetwork.Checked = true;
                        break;

                    case NetworkOption.Wireless: this.radioWireless.Checked = true;
                        break;

                    case NetworkOption.Ethernet: this.radioEthernet.Checked = true;
                        break;
                }
            }

            // The timeout and encryption combos are set by index equal to the enum's integer
            // value. This is the same mapping that Load's resource order must keep.
            if (e.WifiTimeoutChanged)
            {
                this.setWifiTimeoutComboBox.SelectedIndex = (int)cpSetting.WifiSettings.Timeout;
            }

            if (e.WifiChannelChanged)
            {
                this.prontoChannelTrackBar.Value = cpSetting.WifiSettings.Channel;
            }

            // Adhoc maps to the Wi-Fi extender radio; every other mode checks the Wi-Fi-and-serial
            // radio.
            if (e.WifiModeChanged)
            {
                if (cpSetting.WifiSettings.Mode == WifiMode.Adhoc)
                {
                    this.wifiExtndrRadioButton.Checked = true;
                }
                else
                {
                    this.wifiAndSerialExtndrRadioButton.Checked = true;
                }
            }

            if (e.WifiIPConfigurationChanged)
            {
                if (cpSetting.WifiSettings.IPConfiguration == IPConfiguration.FixedIP)
                {
                    this.fixedIPRadioButton.Checked = true;
                }
                else
                {
                    this.dHCPRadioButton.Checked = true;
                }
            }

            if (e.WifiSsidChanged)
            {
                this.sSIDTextBox.Text = cpSetting.WifiSettings.SSID;
            }

            if (e.WifiEncryptionChanged)
            {
                this.encryptionComboBox.SelectedIndex = (int)cpSetting.WifiSettings.Encryption;
            }

            // A key change lands in the box that matches the model's key type. The other box is
            // left as it is.
            if (e.WifiEncryptionKeyChanged)
            {
                if (cpSetting.WifiSettings.EncryptionKeyType == WifiEncryptionKeyType.HexKey)
                {
                    this.hexKeyTextBox.Text = cpSetting.WifiSettings.EncryptionKey;
                }
                else
                {
                    this.passphraseTextBox.Text = cpSetting.WifiSettings.EncryptionKey;
                }
            }

            if (e.WifiEncryptionKeyTypeChanged)
            {
                if (cpSetting.WifiSettings.EncryptionKeyType == WifiEncryptionKeyType.HexKey)
                {
                    this.hEXKeyRadioButoon.Checked = true;
                    this.hexKeyTextBox.Text = cpSetting.WifiSettings.EncryptionKey;
                }
                else
                {
                    this.passphraseRadioButton.Checked = true;
                    this.passphraseTextBox.Text = cpSetting.WifiSettings.EncryptionKey;
                }
            }

            // Wi-Fi and Ethernet share one set of four IP boxes, so address changes for either
            // network write into the same controls.
            if (e.WifiIpAdressChanged)
            {
                this.iPAddressMaskedTextBox.Text = cpSetting.WifiSettings.IPAddress;
            }

            if (e.WifiSubnetMaskChanged)
            {
                this.subnetMaskedTextBox.Text = cpSetting.WifiSettings.SubnetMask;
            }

            if (e.WifiDefaultGatewayChanged)
            {
                this.defaultGatewayMaskedTextBox.Text = cpSetting.WifiSettings.DefaultGateway;
            }

            if (e.WifiDNSChanged)
            {
                this.dNSMaskedTextBox.Text = cpSetting.WifiSettings.DNS;
            }

            if (e.EthernetIpAdressChanged)
            {
                this.iPAddressMaskedTextBox.Text = cpSetting.EthernetSettings.IPAddress;
            }

            if (e.EthernetSubnetMaskChanged)
            {
                this.subnetMaskedTextBox.Text = cpSetting.EthernetSettings.SubnetMask;
            }

            if (e.EthernetDefaultGatewayChanged)
            {
                this.defaultGatewayMaskedTextBox.Text = cpSetting.EthernetSettings.DefaultGateway;
            }

            if (e.EthernetDNSChanged)
            {
                this.dNSMaskedTextBox.Text = cpSetting.EthernetSettings.DNS;
            }

            if (e.EthernetIPConfigurationChanged)
            {
                if (cpSetting.EthernetSettings.IPConfiguration == IPConfiguration.FixedIP)
                {
                    this.fixedIPRadioButton.Checked = true;
                }
                else
                {
                    this.dHCPRadioButton.Checked = true;
                }
            }

            // Inheritance changes the enabled state of many controls, so the whole page is
            // refilled rather than single fields.
            if (e.InheritFromSolutionChanged)
                this.RefreshControls();

            // Re-enable the submission of control changed events
            submit = true;
        }

        private void ActiveProject_ProntoTypeChanged(object sender, ProjectProntoTypeChangeEventArgs e)
        {
            // A device-type change re-evaluates which network radios the new type supports. As
            // with settings changes, one started by this page stops after the warning update.
            ShowWPAWarning();
            if (e.Initiator == this) return;

            submit = false;
            IDeviceSpecs specs = DeviceSpecManager.GetDeviceSpecs(SolutionManager.Instance.ActiveProject.ProntoType);
            radioEthernet.Enabled = specs.SupportsEthernet;
            radioWireless.Enabled = specs.SupportsWLan;
            // Keeps the no-network radio in step with the model's network option while submit is
            // off.
            radioNoNetwork.Checked = (currentCPCettings.NetworkOption == NetworkOption.NoNetwork);
            submit = true;
        }

        /// <summary>
        /// It refreshes control panel setting.
        /// </summary>
        private void RefreshControls()
        {
            // Copies every model value into the controls, then lays them out, enables them and
            // updates the warning. refreshing and submit are held for the whole copy, so handlers
            // that test either flag skip their commands while controls are being filled.
            refreshing = true;
            // The command manager is taken from the active project on every refresh, so later
            // commands land on that project's undo stack.
            commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
            submit = false;
            // The model's timeout value indexes the display list: a timeout whose integer value is
            // 2 shows the third resource entry. A value past the end of the list throws
            // IndexOutOfRangeException.
            this.setWifiTimeoutComboBox.Text = this.wifitimeout[(int)this.currentCPCettings.WifiSettings.Timeout];
            this.sSIDTextBox.Text = this.currentCPCettings.WifiSettings.SSID;

            // The shared IP boxes show Ethernet values only when Ethernet is enabled. Otherwise,
            // including the no-network case, they show the Wi-Fi values and the Wi-Fi IP
            // configuration.
            if (!this.currentCPCettings.EthernetSettings.Enabled)
            {
                this.iPAddressMaskedTextBox.Text = this.currentCPCettings.WifiSettings.IPAddress;
                this.subnetMaskedTextBox.Text = this.currentCPCettings.WifiSettings.SubnetMask;
                this.defaultGatewayMaskedTextBox.Text = this.currentCPCettings.WifiSettings.DefaultGateway;
                this.dNSMaskedTextBox.Text = this.currentCPCettings.WifiSettings.DNS;

                if (this.currentCPCettings.WifiSettings.IPConfiguration == IPConfiguration.DHCP)
                {
                    this.dHCPRadioButton.Checked = true;
                }
                else
                {
                    this.fixedIPRadioButton.Checked = true;
                }
            }
            else
            {
                this.iPAddressMaskedTextBox.Text = this.currentCPCettings.EthernetSettings.IPAddress;
                this.subnetMaskedTextBox.Text = this.currentCPCettings.EthernetSettings.SubnetMask;
                this.defaultGatewayMaskedTextBox.Text = this.currentCPCettings.EthernetSettings.DefaultGateway;
                this.dNSMaskedTextBox.Text = this.currentCPCettings.EthernetSettings.DNS;

                if (this.currentCPCettings.EthernetSettings.IPConfiguration == IPConfiguration.DHCP)
                {
                    this.dHCPRadioButton.Checked = true;
                }
                else
                {
                    this.fixedIPRadioButton.Checked = true;
                }
            }

            // TrackBar.Value throws ArgumentOutOfRangeException for a value outside the bar's
            // Minimum..Maximum, so the model's channel must lie within the designer's range.
            this.prontoChannelTrackBar.Value = this.currentCPCettings.WifiSettings.Channel;
            // The text is written in the same form the items display, since their ToString also
            // uses StringEnum.GetStringValue.
            this.encryptionComboBox.Text = StringEnum.GetStringValue(this.currentCPCettings.WifiSettings.Encryption);

            // With encryption off, both key radios and boxes are disabled and emptied. Otherwise
            // the radio and box for the model's key type are checked, enabled and filled, and the
            // other box is emptied.
            if (this.currentCPCettings.WifiSettings.Encryption == WifiEncryption.Off)
            {
                //Disable Radio Buttons
                this.passphraseRadioButton.Enabled = false;
                this.passphraseTextBox.Enabled = false;
                this.passphraseTextBox.Text = "";

                this.hEXKeyRadioButoon.Enabled = false;
                this.hexKeyTextBox.Enabled = false;
                this.hexKeyTextBox.Text = "";
            }
            else
            {
                this.passphraseRadioButton.Enabled = true;
                this.hEXKeyRadioButoon.Enabled = true;

                if (this.currentCPCettings.WifiSettings.EncryptionKeyType == WifiEncryptionKeyType.PassPhrase)
                {
                    this.passphraseRadioButton.Checked = true;
                    this.passphraseTextBox.Text = this.currentCPCettings.WifiSettings.EncryptionKey;
                    this.passphraseTextBox.Enabled = true;
                    this.hexKeyTextBox.Text = "";
                }
                else
                {
                    this.hEXKeyRadioButoon.Checked = true;
                    this.hexKeyTextBox.Text = this.currentCPCettings.WifiSettings.EncryptionKey;
                    this.hexKeyTextBox.Enabled = true;
                    this.passphraseTextBox.Text = "";
                }
            }

            // Mode and network radios are set last, because ShowAndHideControls and
            // EnableRelevantControls, called next, read their checked state.
            if (this.currentCPCettings.WifiSettings.Mode == WifiMode.Adhoc)
            {
                this.wifiExtndrRadioButton.Checked = true;
            }
            else
            {
                this.wifiAndSerialExtndrRadioButton.Checked = true;
            }

            // Wi-Fi takes precedence: if both Wi-Fi and Ethernet report enabled, the Wireless
            // radio is checked. With neither enabled, no network is chosen.
            if (this.currentCPCettings.WifiSettings.Enabled)
            {
                this.radioWireless.Checked = true;
            }
            else if (this.currentCPCettings.EthernetSettings.Enabled)
            {
                this.radioEthernet.Checked = true;
            }
            else
            {
                this.radioNoNetwork.Checked = true;
            }

            // Order matters: layout reads the radios, enabling reads the managed-mode radio, and
            // the warning reads the Advanced Wi-Fi button state that enabling has just set.
            ShowAndHideControls();
            this.EnableRelevantControls();
            ShowWPAWarning();
            submit = true;
            refreshing = false;
        }

        // Handles Undo/Redo call from the texbox.
        public void HandleUndoRedo(object sender, UndoRedoEventArgs e)
        {
            // Before an undo, an edit still sitting in a focused field is submitted as a command,
            // so the undo reverts that edit rather than an older command. For example, typing a
            // new SSID and pressing undo without leaving the box first commits the SSID, then
            // undoes it, returning the SSID to its stored value. Redo commits nothing. Any other
            // operation string is ignored.
            if (e.curOperation.Equals("Undo"))
            {
                CommitUnsavedWork();
                if (commandManager.CanUndo)
                    commandManager.Undo();
            }
            else if (e.curOperation.Equals("Redo"))
            {
                if (commandManager.CanRedo)
                    commandManager.Redo();
            }
        }

        /** This method checks whether any of the textbox contains unsaved data.
           * If yes, it commits the work.
           * It is required because we don't unsubmit the command until textbox
           * loses the focus. i.e. commands are submited as soon as user leaves the textbox.*/
        public void CommitUnsavedWork()
        {
            // Only fields that hold focus are checked, since any other field has already submitted
            // on Leave. The IP controls use ContainsFocus, which is also true when focus sits in
            // one of their child controls.
            if (currentCPCettings == null || currentCPCettings.WifiSettings == null || currentCPCettings.EthernetSettings == null)
                return;    // No control panel projects, hence nothing to commit.

            if (sSIDTextBox.Focused && sSIDTextBox.Text != currentCPCettings.WifiSettings.SSID)
            {
                this.SubmitSSIDChanged(sSIDTextBox);
            }

            if (passphraseTextBox.Focused && passphraseTextBox.Text != currentCPCettings.WifiSettings.EncryptionKey)
            {
                this.SubmitPassphraseChanged(passphraseTextBox);
            }

            if (hexKeyTextBox.Focused && hexKeyTextBox.Text != currentCPCettings.WifiSettings.EncryptionKey)
            {
                this.SubmitHexKeyChanged(hexKeyTextBox);
            }

            // The quick tests here compare the IP fields with the Wi-Fi values. Each Submit method
            // then compares again with whichever network is enabled and returns if nothing
            // differs.
            if (iPAddressMaskedTextBox.ContainsFocus && !currentCPCettings.WifiSettings.IPAddress.Equals(iPAddressMaskedTextBox.Text))
            {
                this.SubmitIPAddressChanged(iPAddressMaskedTextBox);
            }

            if (subnetMaskedTextBox.ContainsFocus && !currentCPCettings.WifiSettings.SubnetMask.Equals(subnetMaskedTextBox.Text))
            {
                this.SubmitSubnetMaskChanged(subnetMaskedTextBox);
            }

            if (defaultGatewayMaskedTextBox.ContainsFocus && !currentCPCettings.WifiSettings.DefaultGateway.Equals(defaultGatewayMaskedTextBox.Text))
            {
                this.SubmitDefaultGatewayChanged(defaultGatewayMaskedTextBox);
            }

            if (dNSMaskedTextBox.ContainsFocus && !currentCPCettings.WifiSettings.DNS.Equals(dNSMaskedTextBox.Text))
            {
                this.SubmitDNSChanged(dNSMaskedTextBox);
            }
        }

        /// <summary>
        /// Wi-Fi is tested first, so when both networks report enabled, the Wi-Fi gateway is
        /// updated. With neither enabled, nothing is submitted and the field keeps its typed text.
        /// An unchanged value is skipped, so a Leave after CommitUnsavedWork issues no second
        /// command.
        /// </summary>
        private void SubmitDefaultGatewayChanged(object sender)
        {
            if (currentCPCettings == null)
                return;

            if (currentCPCettings.WifiSettings != null && (currentCPCettings.WifiSettings.Enabled))
            {
                if (currentCPCettings.WifiSettings.DefaultGateway.Equals(((IPTextBoxControl)sender).Text))
                    return;

                WifiDefaultGatewayCommand cmd = new WifiDefaultGatewayCommand(this.currentCPCettings, ((IPTextBoxControl)sender).Text);
                // A refused command is disposed, and the field is reset to the gateway the model
                // still holds.
                if (!this.commandManager.SubmitCommand(this, cmd))
                {
                    cmd.Dispose();
                    cmd = null;
                    ((IPTextBoxControl)sender).Text = this.currentCPCettings.WifiSettings.DefaultGateway;
                }
            }
            else if (currentCPCettings.EthernetSettings != null && (currentCPCettings.EthernetSettings.Enabled))
            {
                if (currentCPCettings.EthernetSettings.DefaultGateway.Equals(((IPTextBoxControl)sender).Text))
                    return;

                EthernetDefaultGatewayCommand cmd = new EthernetDefaultGatewayCommand(this.currentCPCettings, ((IPTextBoxControl)sender).Text);
                if (!this.commandManager.SubmitCommand(this, cmd))
                {
                    cmd.Dispose();
                    cmd = null;
                    ((IPTextBoxControl)sender).Text = this.currentCPCettings.EthernetSettings.DefaultGateway;
                }
            }
        }

        /// <summary>
        /// It ivokes the Command for updating the subnet mask of control panel under solution 
        /// if user has changed it.
        /// </summary>
        /// <param name="sender"></param>
        private void SubmitSubnetMaskChanged(object sender)
        {
            // Same pattern as the gateway: compare with the enabled network's mask, submit that
            // network's command, and restore the field from the model when the command is refused.
            if (currentCPCettings == null)
                return;

            if (currentCPCettings.WifiSettings != null && (currentCPCettings.WifiSettings.Enabled))
            {
                if (currentCPCettings.WifiSettings.SubnetMask.Equals(((IPTextBoxControl)sender).Text))
                    return;

                WifiSubnetMaskCommand cmd = new WifiSubnetMaskCommand(this.currentCPCettings, ((IPTextBoxControl)sender).Text);
                if (!this.commandManager.SubmitCommand(this, cmd))
                {
                    cmd.Dispose();
                    cmd = null;
                    ((IPTextBoxControl)sender).Text = this.currentCPCettings.WifiSettings.SubnetMask;
                }
            }
            else if (currentCPCettings.EthernetSettings != null && (currentCPCettings.EthernetSettings.Enabled))
            {
                if (currentCPCettings.EthernetSettings.SubnetMask.Equals(((IPTextBoxControl)sender).Text))
                    return;

                EthernetSubnetMaskCommand cmd = new EthernetSubnetMaskCommand(this.currentCPCettings, ((IPTextBoxControl)sender).Text);
                if (!this.commandManager.SubmitCommand(this, cmd))
                {
                    cmd.Dispose();
                    cmd = null;
                    ((IPTextBoxControl)sender).Text = this.currentCPCettings.EthernetSettings.SubnetMask;
                }
            }
        }

        /// <summary>
        /// It ivokes the Command for updating the Hexcode for authenticating wifi connection
        /// of control panel under solution if user has changed it.
        /// </summary>
        /// <param name="sender"></param>
        private void SubmitHexKeyChanged(object sender)
        {
            // A null key and an empty field count as equal, so leaving an empty box when no key is
            // stored issues no command. The null test also keeps Equals from being called on a
            // null key. The hex key and the passphrase go to the same EncryptionKey value in the
            // model.
            if (currentCPCettings == null)
                return;

            if (this.currentCPCettings.WifiSettings == null)
                return;

            if (this.currentCPCettings.WifiSettings.EncryptionKey == null && ((TextBoxControl)sender).Text == "")
                return;

            if (this.currentCPCettings.WifiSettings.EncryptionKey != null && this.currentCPCettings.WifiSettings.EncryptionKey.Equals(((TextBoxControl)sender).Text))
                return;

            WifiEncryptionKeyCommand cmd = new WifiEncryptionKeyCommand(this.currentCPCettings, ((TextBoxControl)sender).Text);
            if (!this.commandManager.SubmitCommand(this, cmd))
            {
                cmd.Dispose();
                cmd = null;
                ((TextBoxControl)sender).Text = this.currentCPCettings.WifiSettings.EncryptionKey;
            }
        }

        /// <summary>
        /// It ivokes the Command for updating the SSID , ie, the wifi name of control panel under
        /// solution if user has changed it.
        /// </summary>
        /// <param name="sender"></param>
        private void SubmitSSIDChanged(object sender)
        {
            // A blank or whitespace-only SSID is refused without a command, and the field is put
            // back to the stored SSID; for example, "   " reverts to the previous name. The checks
            // read sSIDTextBox directly, while the command takes its text from sender, which is
            // that same box for every caller here.
            if (currentCPCettings == null)
                return;

            if (this.currentCPCettings.WifiSettings == null)
                return;

            if (this.sSIDTextBox.Text.Trim() == string.Empty)
            {
                this.sSIDTextBox.Text = this.currentCPCettings.WifiSettings.SSID;
                return;
            }
            if (this.currentCPCettings.WifiSettings.SSID != null && this.currentCPCettings.WifiSettings.SSID.Equals(this.sSIDTextBox.Text))
                return;

            WifiSsidCommand cmd = new WifiSsidCommand(this.currentCPCettings, ((TextBoxControl)sender).Text);
            if (!this.commandManager.SubmitCommand(this, cmd))
            {
                cmd.Dispose();
                cmd = null;
                ((TextBoxControl)sender).Text = this.currentCPCettings.WifiSettings.SSID;
            }
        }

        /// <summary>
        /// It ivokes the Command for updating the IP Address of control panel under solution 
        /// if user has changed it.
        /// </summary>
        /// <param name="sender"></param>
        private void SubmitIPAddressChanged(object sender)
        {
            // Follows the gateway pattern for the address. The Fixed IP and network-choice
            // handlers also write the address straight into the model without a command.
            if (currentCPCettings == null)
                return;

            if (currentCPCettings.WifiSettings != null && (currentCPCettings.WifiSettings.Enabled))
            {
                if (currentCPCettings.WifiSettings.IPAddress.Equals(((IPTextBoxControl)sender).Text))
                    return;

                WifiIPAddressCommand cmd = new WifiIPAddressCommand(this.currentCPCettings, ((IPTextBoxControl)sender).Text);
                if (!this.commandManager.SubmitCommand(this, cmd))
                {
                    cmd.Dispose();
                    cmd = null;
                    ((IPTextBoxControl)sender).Text = this.currentCPCettings.WifiSettings.IPAddress;
                }
            }
            else if (currentCPCettings.EthernetSettings != null && (currentCPCettings.EthernetSettings.Enabled))
            {
                if (currentCPCettings.EthernetSettings.IPAddress.Equals(((IPTextBoxControl)sender).Text))
                    return;

                EthernetIPAddressCommand cmd = new EthernetIPAddressCommand(this.currentCPCettings, ((IPTextBoxControl)sender).Text);
                if (!this.commandManager.SubmitCommand(this, cmd))
                {
                    cmd.Dispose();
                    cmd = null;
                    ((IPTextBoxControl)sender).Text = this.currentCPCettings.EthernetSettings.IPAddress;
                }
            }
        }

        /// <summary>
        /// It ivokes the Command for updating the DNS of control panel under solution 
        /// if user has changed it.
        /// </summary>
        /// <param name="sender"></param>
        private void SubmitDNSChanged(object sender)
        {
            // Same pattern as the gateway, for the DNS server of whichever network is enabled,
            // Wi-Fi first.
            if (currentCPCettings == null)
                return;

            if (currentCPCettings.WifiSettings != null && (currentCPCettings.WifiSettings.Enabled))
            {
                if (currentCPCettings.WifiSettings.DNS.Equals(((IPTextBoxControl)sender).Text))
                    return;

                WifiDNSCommand cmd = new WifiDNSCommand(this.currentCPCettings, ((IPTextBoxControl)sender).Text);
                if (!this.commandManager.SubmitCommand(this, cmd))
                {
                    cmd.Dispose();
                    cmd = null;
                    ((IPTextBoxControl)sender).Text = this.currentCPCettings.WifiSettings.DNS;
                }
            }
            else if (currentCPCettings.EthernetSettings != null && (currentCPCettings.EthernetSettings.Enabled))
            {
                if (currentCPCettings.EthernetSettings.DNS.Equals(((IPTextBoxControl)sender).Text))
                    return;

                EthernetDNSCommand cmd = new EthernetDNSCommand(this.currentCPCettings, ((IPTextBoxControl)sender).Text);
                if (!this.commandManager.SubmitCommand(this, cmd))
                {
                    cmd.Dispose();
                    cmd = null;
                    ((IPTextBoxControl)sender).Text = this.currentCPCettings.EthernetSettings.DNS;
                }
            }
        }

        /// <summary>
        /// It ivokes the Command for updating the passphrase for authenticating wifi connection
        /// of control panel under solution if user has changed it.
        /// </summary>
        /// <param name="sender"></param>
        private void SubmitPassphraseChanged(object sender)
        {
            // Same checks as the hex key. The passphrase is stored through the same
            // WifiEncryptionKeyCommand, and only the model's key type tells the two apart.
            if (currentCPCettings == null)
                return;

            if (this.currentCPCettings.WifiSettings == null)
                return;

            if (this.currentCPCettings.WifiSettings.EncryptionKey == null && ((TextBoxControl)sender).Text == "")
                return;

            if (this.currentCPCettings.WifiSettings.EncryptionKey != null && this.currentCPCettings.WifiSettings.EncryptionKey.Equals(((TextBoxControl)sender).Text))
                return;

            WifiEncryptionKeyCommand cmd = new WifiEncryptionKeyCommand(this.currentCPCettings, ((TextBoxControl)sender).Text);
            if (!this.commandManager.SubmitCommand(this, cmd))
            {
                cmd.Dispose();
                cmd = null;
                ((TextBoxControl)sender).Text = this.currentCPCettings.WifiSettings.EncryptionKey;
            }
        }

        /// <summary>
        /// It responds to change in the 'radio' control of no network. Ie. handles
        /// the event when user chooses no network as his network choice.
        /// </summary>
        /// <param name="sender">the 'radio' network option control</param>
        /// <param name="e"></param>
        public void NoNetworkRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Acts only on the newly checked radio, and only when the model is not already on no
            // network. With submit false, the model's NetworkOption is set directly with no
            // undoable command. submit is then turned back to true for the caller's remaining
            // work.
            if ((sender as RadioButton).Checked)
            {
                if (this.currentCPCettings == null || this.currentCPCettings.NetworkOption == NetworkOption.NoNetwork)
                    return;

                if (!submit)
                {
                    this.currentCPCettings.NetworkOption = NetworkOption.NoNetwork;
                    submit = true;
                    return;
                }
                else
                {
                    NetworkOptionCommand cmd = new NetworkOptionCommand(this.currentCPCettings, NetworkOption.NoNetwork);
                    // If the command is refused, the radio is unchecked with submit false. The
                    // nested CheckedChanged call then sees an unchecked radio and does nothing.
                    if (!this.commandManager.SubmitCommand(this, cmd))
                    {
                        cmd.Dispose();
                        cmd = null;
                        submit = false;
                        this.radioNoNetwork.Checked = false;
                        submit = true;
                    }
                }

                // Layout runs after both command outcomes, but not after the direct write, which
                // has already returned.
                ShowAndHideControls();
            }
        }

        public void WirelessRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // When Wireless is checked, the DHCP/Fixed IP radio is first aligned with the Wi-Fi IP
            // configuration. checkedInternally makes that radio's handler skip its command. In the
            // Fixed IP case, the boxes are also refilled from the Wi-Fi values.
            if ((sender as RadioButton).Checked)
            {
                if (this.currentCPCettings != null &&
                    this.currentCPCettings.WifiSettings != null)
                {
                    submit = false;
                    if (this.currentCPCettings.WifiSettings.IPConfiguration == IPConfiguration.FixedIP)
                    {
                        if (!this.fixedIPRadioButton.Checked)
                        {
                            this.checkedInternally = true;
                            this.fixedIPRadioButton.Checked = true;
                            this.iPAddressMaskedTextBox.Enabled = true;
                            this.iPAddressMaskedTextBox.Text = this.currentCPCettings.WifiSettings.IPAddress;
                            this.subnetMaskedTextBox.Enabled = true;
                            this.subnetMaskedTextBox.Text = this.currentCPCettings.WifiSettings.SubnetMask;
                            this.defaultGatewayMaskedTextBox.Enabled = true;
                            this.defaultGatewayMaskedTextBox.Text = this.currentCPCettings.WifiSettings.DefaultGateway;
                            this.dNSMaskedTextBox.Enabled = true;
                            this.dNSMaskedTextBox.Text = this.currentCPCettings.WifiSettings.DNS;
                        }
                    }
                    else
                    {
                        if (!this.dHCPRadioButton.Checked)
                        {
                            this.checkedInternally = true;
                            this.dHCPRadioButton.Checked = true;

                            //CR 16180
                            this.iPAddressMaskedTextBox.Enabled = false;
                            this.subnetMaskedTextBox.Enabled = false;
                            this.defaultGatewayMaskedTextBox.Enabled = false;
                            this.dNSMaskedTextBox.Enabled = false;
                        }
                    }
                    submit = true;
                }

                // The model test comes after the radio alignment, so alignment also happens when
                // the model is already Wireless, for example while a refresh checks this radio.
                if (this.currentCPCettings == null || this.currentCPCettings.NetworkOption == NetworkOption.Wireless)
                    return;

                // Wireless is checked and it was previously ethernet
                // so persisting ethernet settings as wifi settings
                this.currentCPCettings.WifiSettings.IPAddress = this.iPAddressMaskedTextBox.Text;
                this.currentCPCettings.WifiSettings.SubnetMask = this.subnetMaskedTextBox.Text;
                this.currentCPCettings.WifiSettings.DefaultGateway = this.defaultGatewayMaskedTextBox.Text;
                this.currentCPCettings.WifiSettings.DNS = this.dNSMaskedTextBox.Text;

                // Layout and enabling run on both outcomes and read whichever radio is checked
                // afterwards.
                NetworkOptionCommand cmd = new NetworkOptionCommand(this.currentCPCettings, NetworkOption.Wireless);
                if (!this.commandManager.SubmitCommand(this, cmd))
                {
                    cmd.Dispose(); cmd = null;
                    submit = false;
                    this.radioWireless.Checked = false;
                    submit = true;
                }

                ShowAndHideControls();
                this.EnableRelevantControls();
            }
        }

        public void EthernetRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Unlike the Wireless handler, this one skips entirely during refreshes. Checking
            // Ethernet disables Advanced Wi-Fi before anything else.
            if (refreshing) return;

            if ((sender as RadioButton).Checked)
            {
                this.advancedWiFi.Enabled = false;
                if (this.currentCPCettings != null &&
                    this.currentCPCettings.EthernetSettings != null)
                {
                    submit = false;
                    if (this.currentCPCettings.EthernetSettings.IPConfiguration
                        == IPConfiguration.FixedIP)
                    {
                        if (!this.fixedIPRadioButton.Checked)
                        {
                            this.checkedInternally = true;
                            this.fixedIPRadioButton.Checked = true;
                            this.iPAddressMaskedTextBox.Enabled = true;
                            this.iPAddressMaskedTextBox.Text = this.currentCPCettings.EthernetSettings.IPAddress;
                            this.subnetMaskedTextBox.Enabled = true;
                            this.subnetMaskedTextBox.Text = this.currentCPCettings.EthernetSettings.SubnetMask;
                            this.defaultGatewayMaskedTextBox.Enabled = true;
                            this.defaultGatewayMaskedTextBox.Text = this.currentCPCettings.EthernetSettings.DefaultGateway;
                            this.dNSMaskedTextBox.Enabled = true;
                            this.dNSMaskedTextBox.Text = this.currentCPCettings.EthernetSettings.DNS;
                        }
                    }
                    else
                    {
                        if (!this.dHCPRadioButton.Checked)
                        {
                            this.checkedInternally = true;
                            this.dHCPRadioButton.Checked = true;

                            //CR 16180
                            this.iPAddressMaskedTextBox.Enabled = false;
                            this.subnetMaskedTextBox.Enabled = false;
                            this.defaultGatewayMaskedTextBox.Enabled = false;
                            this.dNSMaskedTextBox.Enabled = false;
                        }
                    }
                    submit = true;
                }

                // As in the Wireless handler, the IP boxes' current contents are written into the
                // Ethernet model directly before the network option command is submitted.
                if (this.currentCPCettings == null || this.currentCPCettings.NetworkOption == NetworkOption.Ethernet)
                    return;

                // Ethernet is checked and it was previously wifi
                // so persisting wifi settings as ethernet settings
                this.currentCPCettings.EthernetSettings.IPAddress = this.iPAddressMaskedTextBox.Text;
                this.currentCPCettings.EthernetSettings.SubnetMask = this.subnetMaskedTextBox.Text;
                this.currentCPCettings.EthernetSettings.DefaultGateway = this.defaultGatewayMaskedTextBox.Text;
                this.currentCPCettings.EthernetSettings.DNS = this.dNSMaskedTextBox.Text;

                NetworkOptionCommand cmd = new NetworkOptionCommand(this.currentCPCettings, NetworkOption.Ethernet);
                if (!this.commandManager.SubmitCommand(this, cmd))
                {
                    cmd.Dispose(); cmd = null;
                    submit = false;
                    this.radioEthernet.Checked = false;
                    submit = true;
                }

                ShowAndHideControls();
                this.EnableRelevantControls();
            }
        }

        private void addExtenders_Click(object sender, EventArgs e)
        {
            // Opens the extender configuration dialog modally, owned by this page; the page
            // refreshes nothing when it closes.
            var configureWindow = new ConfigureExtenders();
            configureWindow.ShowDialog(this);
        }

        private void advancedWiFi_Click(object sender, EventArgs e)
        {
            // The dialog receives the current settings object as is and is shown modally without
            // an owner.
            AdvancedWifiSettings wifiSetting = new AdvancedWifiSettings(currentCPCettings);
            wifiSetting.ShowDialog();
        }

        private void advancedWifiWarningIcon_MouseEnter(object sender, EventArgs e)
        {
            // Turns the tool tip off and on each time the pointer enters the icon, resetting its
            // display state for that hover.
            toolTip.Active = false;
            toolTip.Active = true;
        }

        #region Event Handlers for Wireless
        /// <summary>
        /// Handles the radio button change even for checking.
        /// </summary>
        /// <param name="sender">Radio Button for Ad-Hoc mode.</param>
        /// <param name="e"></param>
        public void WirelessExtndrRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Ad-hoc mode is submitted only while the network option is Wireless. The Advanced
            // Wi-Fi button is disabled even when the model is already in Adhoc.
            if (currentCPCettings == null)
                return;

            if (currentCPCettings.NetworkOption != NetworkOption.Wireless)
                return;

            if ((sender as RadioButton).Checked)
            {
                this.advancedWiFi.Enabled = false;
                if (this.currentCPCettings.WifiSettings.Mode == WifiMode.Adhoc)
                    return;

                // On success, ShowAndHideControls reads the new mode from the model and leaves
                // only the details group visible. On refusal, the radio is unchecked and the
                // layout is left alone.
                WifiModeCommand cmd = new WifiModeCommand(this.currentCPCettings, WifiMode.Adhoc);
                if (!this.commandManager.SubmitCommand(this, cmd))
                {
                    cmd.Dispose();
                    cmd = null;
                    (sender as RadioButton).Checked = false;
                    return;
                }

                ShowAndHideControls();
            }
        }

        /// <summary>
        /// Handles the radio button change even for checking.
        /// </summary>
        /// <param name="sender">Radio Button for Managed mode.</param>
        /// <param name="e"></param>
        public void WirelessAndSerialExtndrRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Mirror of the ad-hoc handler. Checking this radio enables Advanced Wi-Fi, and a
            // successful Managed command shows the Wi-Fi and IP groups in place of the details
            // group.
            if (currentCPCettings == null)
                return;

            if (currentCPCettings.NetworkOption != NetworkOption.Wireless)
                return;

            if ((sender as RadioButton).Checked)
            {  
                this.advancedWiFi.Enabled = true;
                if (this.currentCPCettings.WifiSettings.Mode == WifiMode.Managed)
                    return;

                WifiModeCommand cmd = new WifiModeCommand(this.currentCPCettings, WifiMode.Managed);
                if (!this.commandManager.SubmitCommand(this, cmd))
                {
                    cmd.Dispose();
                    cmd = null;
                    (sender as RadioButton).Checked = false;
                    return;
                }

                ShowAndHideControls();
            }
        }

        /// <summary>
        /// Handles the radio button change even for checking.
        /// </summary>
        /// <param name="sender">Radio Button for DHCP</param>
        /// <param name="e"></param>
        public void DHCPRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Skipped while refreshing. It is also skipped once after a network-choice handler
            // checked this radio itself (checkedInternally). Otherwise the IP boxes are locked for
            // whichever network is enabled, Wi-Fi first. A command is sent only if that network is
            // not already on DHCP.
            if (currentCPCettings == null)
                return;

            if (refreshing)
                return;

            if ((sender as RadioButton).Checked)
            {
                if (this.checkedInternally)
                {
                    this.checkedInternally = false;
                    return;
                }

                if (currentCPCettings.WifiSettings.Enabled)
                {
                    this.iPAddressMaskedTextBox.Enabled = false;
                    this.subnetMaskedTextBox.Enabled = false;
                    this.defaultGatewayMaskedTextBox.Enabled = false;
                    this.dNSMaskedTextBox.Enabled = false;

                    if (this.currentCPCettings.WifiSettings.IPConfiguration == IPConfiguration.DHCP)
                        return;

                    WifiIPConfigurationCommand cmd = new WifiIPConfigurationCommand(this.currentCPCettings, IPConfiguration.DHCP);
                    if (!this.commandManager.SubmitCommand(this, cmd))
                    {
                        cmd.Dispose();
                        cmd = null;
                        (sender as RadioButton).Checked = false;
                    }
                }
                else if (currentCPCettings.EthernetSettings.Enabled)
                {
                    this.iPAddressMaskedTextBox.Enabled = false;
                    this.subnetMaskedTextBox.Enabled = false;
                    this.defaultGatewayMaskedTextBox.Enabled = false;
                    this.dNSMaskedTextBox.Enabled = false;

                    if (this.currentCPCettings.EthernetSettings.IPConfiguration == IPConfiguration.DHCP)
                        return;

                    EthernetIPConfigurationCommand cmd = new EthernetIPConfigurationCommand(this.currentCPCettings, IPConfiguration.DHCP);
                    if (!this.commandManager.SubmitCommand(this, cmd))
                    {
                        cmd.Dispose();
                        cmd = null;
                        (sender as RadioButton).Checked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the radio button change event for checking.
        /// </summary>
        /// <param name="sender">Radio Button for Fixed IP.</param>
        /// <param name="e"></param>
        public void FixedIPRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Mirror of the DHCP handler, with the boxes unlocked instead. When switching from
            // DHCP, whatever the four boxes hold is written directly into the enabled network's
            // model before the command. Those values are then already in place when the
            // configuration becomes Fixed IP.
            if (currentCPCettings == null)
                return;

            if (refreshing)
                return;

            if ((sender as RadioButton).Checked)
            {
                if (this.checkedInternally)
                {
                    this.checkedInternally = false;
                    return;
                }

                if (currentCPCettings.WifiSettings.Enabled)
                {
                    this.iPAddressMaskedTextBox.Enabled = true;
                    this.subnetMaskedTextBox.Enabled = true;
                    this.defaultGatewayMaskedTextBox.Enabled = true;
                    this.dNSMaskedTextBox.Enabled = true;

                    if (this.currentCPCettings.WifiSettings.IPConfiguration == IPConfiguration.FixedIP)
                        return;

                    this.currentCPCettings.WifiSettings.IPAddress = this.iPAddressMaskedTextBox.Text;
                    this.currentCPCettings.WifiSettings.SubnetMask = this.subnetMaskedTextBox.Text;
                    this.currentCPCettings.WifiSettings.DefaultGateway = this.defaultGatewayMaskedTextBox.Text;
                    this.currentCPCettings.WifiSettings.DNS = this.dNSMaskedTextBox.Text;

                    WifiIPConfigurationCommand cmd = new WifiIPConfigurationCommand(this.currentCPCettings, IPConfiguration.FixedIP);
                    if (!this.commandManager.SubmitCommand(this, cmd))
                    {
                        cmd.Dispose();
                        cmd = null;
                        (sender as RadioButton).Checked = false;
                    }
                }
                else if (currentCPCettings.EthernetSettings.Enabled)
                {
                    this.iPAddressMaskedTextBox.Enabled = true;
                    this.subnetMaskedTextBox.Enabled = true;
                    this.defaultGatewayMaskedTextBox.Enabled = true;
                    this.dNSMaskedTextBox.Enabled = true;

                    if (this.currentCPCettings.EthernetSettings.IPConfiguration == IPConfiguration.FixedIP)
                        return;

                    this.currentCPCettings.EthernetSettings.IPAddress = this.iPAddressMaskedTextBox.Text;
                    this.currentCPCettings.EthernetSettings.SubnetMask = this.subnetMaskedTextBox.Text;
                    this.currentCPCettings.EthernetSettings.DefaultGateway = this.defaultGatewayMaskedTextBox.Text;
                    this.currentCPCettings.EthernetSettings.DNS = this.dNSMaskedTextBox.Text;

                    EthernetIPConfigurationCommand cmd = new EthernetIPConfigurationCommand(this.currentCPCettings, IPConfiguration.FixedIP);
                    if (!this.commandManager.SubmitCommand(this, cmd))
                    {
                        cmd.Dispose();
                        cmd = null;
                        (sender as RadioButton).Checked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the radio button change even for checking.
        /// </summary>
        /// <param name="sender">Radio Button for Passphrase</param>
        /// <param name="e"></param>
        public void PassphraseRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Checking the passphrase radio empties and locks the hex box. Then, when submit
            // allows, it sends a key-type command if the model differs. The typed key text is not
            // carried across between the two boxes.
            if (currentCPCettings == null)
                return;

            if (refreshing)
                return;

            if ((sender as RadioButton).Checked)
            {
                this.hexKeyTextBox.Text = "";
                this.hexKeyTextBox.Enabled = false;
                this.passphraseTextBox.Enabled = true;

                if (submit)
                {
                    if (this.currentCPCettings.WifiSettings.EncryptionKeyType == WifiEncryptionKeyType.PassPhrase)
                        return;

                    WifiEncryptionKeyTypeCommand cmd = new WifiEncryptionKeyTypeCommand(this.currentCPCettings, WifiEncryptionKeyType.PassPhrase);
                    if (!this.commandManager.SubmitCommand(this, cmd))
                    {
                        cmd.Dispose();
                        cmd = null;
                        (sender as RadioButton).Checked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the radio button change even for checking.
        /// </summary>
        /// <param name="sender">Radio Button for HEX Key</param>
        /// <param name="e"></param>
        public void HEXKeyRadioButoon_CheckedChanged(object sender, EventArgs e)
        {
            // Mirror of the passphrase handler: the passphrase box is emptied and locked, and a
            // HexKey key-type command is sent when submit allows and the model differs.
            if (currentCPCettings == null)
                return;

            if (refreshing)
                return;

            if ((sender as RadioButton).Checked)
            {
                this.passphraseTextBox.Text = "";
                this.passphraseTextBox.Enabled = false;
                this.hexKeyTextBox.Enabled = true;

                if (submit)
                {
                    if (this.currentCPCettings.WifiSettings.EncryptionKeyType == WifiEncryptionKeyType.HexKey)
                        return;

                    WifiEncryptionKeyTypeCommand cmd = new WifiEncryptionKeyTypeCommand(this.currentCPCettings, WifiEncryptionKeyType.HexKey);
                    if (!this.commandManager.SubmitCommand(this, cmd))
                    {
                        cmd.Dispose();
                        cmd = null;
                        (sender as RadioButton).Checked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the selection of encryption item.
        /// </summary>
        /// <param name="sender">comboBox containing the items for encryption.</param>
        /// <param name="e"></param>
        public void EncryptionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is treated as no encryption, so the resource must list that choice first.
            // RefreshControls tests WifiEncryption.Off for the same case.
            if (refreshing)
                return;

            if ((sender as ComboBox).SelectedIndex == 0)
            {
                this.passphraseTextBox.Enabled = false;
                this.hexKeyTextBox.Enabled = false;
                this.passphraseTextBox.Text = "";
                this.hexKeyTextBox.Text = "";
                this.passphraseRadioButton.Enabled = false;
                this.hEXKeyRadioButoon.Enabled = false;
            }
            else
            {
                this.passphraseRadioButton.Enabled = true;
                // WPA allows only a passphrase, so the hex radio is disabled and the passphrase
                // radio is checked. That check raises PassphraseRadioButton_CheckedChanged. With
                // submit true and a different model key type, that handler submits its key-type
                // command before the encryption command below.
                WifiEncryption enc = ((sender as ComboBox).SelectedItem as WifiEncryptionComboBoxItem).Tag;
                
                if (enc != WifiEncryption.WPA)
                {
                    this.hEXKeyRadioButoon.Enabled = true;
                }
                else
                {
                    if (!this.passphraseRadioButton.Checked)
                    {
                        this.passphraseRadioButton.Checked = true;
                    }
                    
                    this.hEXKeyRadioButoon.Enabled = false;
                }

                // The key fields are then filled from the model's current key type and key.
                if (this.currentCPCettings.WifiSettings.EncryptionKeyType == WifiEncryptionKeyType.PassPhrase)
                {
                    this.passphraseRadioButton.Checked = true;
                    this.passphraseTextBox.Enabled = true;
                    this.passphraseTextBox.Text = this.currentCPCettings.WifiSettings.EncryptionKey;
                }
                else
                {
                    this.hEXKeyRadioButoon.Checked = true;
                    this.hexKeyTextBox.Enabled = true;
                    this.hexKeyTextBox.Text = this.currentCPCettings.WifiSettings.EncryptionKey;
                }
            }

            // The command casts SelectedIndex to WifiEncryption, which relies on item order
            // matching enum values. A refusal restores the model's index with submit false, so the
            // nested SelectedIndexChanged issues no second command.
            if (submit)
            {
                WifiEncryptionCommand cmd = new WifiEncryptionCommand(this.currentCPCettings, (WifiEncryption)(sender as ComboBox).SelectedIndex);
                if (!this.commandManager.SubmitCommand(this, cmd))
                {
                    cmd.Dispose();
                    cmd = null;
                    submit = false;
                    (sender as ComboBox).SelectedIndex = (int)this.currentCPCettings.WifiSettings.Encryption;
                    submit = true;
                }
            }
        }

        /// <summary>
        /// Handles the selection of Wifi Timeout item.
        /// </summary>
        /// <param name="sender">comboBox containing the items for Wifi Timeout.</param>
        /// <param name="e"></param>
        public void SetWirelessTimeoutComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Submits the chosen index as a WifiTimeout. A refusal restores the model's index with
            // submit false, so the nested SelectedIndexChanged submits nothing.
            if (refreshing)
                return;

            if (submit)
            {
                WifiTimeoutCommand cmd = new WifiTimeoutCommand(currentCPCettings, ((WifiTimeout)(sender as ComboBox).SelectedIndex));
                if (!this.commandManager.SubmitCommand(this, cmd))
                {
                    cmd.Dispose();
                    cmd = null;
                    submit = false;
                    (sender as ComboBox).SelectedIndex = (int)this.currentCPCettings.WifiSettings.Timeout;
                    submit = true;
                }
            }
        }

        /// <summary>
        /// Handles the selection of Wifi Channel.
        /// </summary>
        /// <param name="sender">TrackBar for Wifi Channel.</param>
        /// <param name="e"></param>
        public void ProntoChannelTrackBar_ValueChanged(object sender, EventArgs e)
        {
            // There is no submit test here. The equality check with the model stops both moves to
            // the same channel and the nested call raised by the restore below.
            if (refreshing)
                return;

            if (this.currentCPCettings.WifiSettings.Channel == (sender as TrackBar).Value)
                return;

            WifiChannelCommand cmd = new WifiChannelCommand(this.currentCPCettings, (sender as TrackBar).Value);
            if (!this.commandManager.SubmitCommand(this, cmd))
            {
                cmd.Dispose();
                cmd = null;
                submit = false;
                (sender as TrackBar).Value = this.currentCPCettings.WifiSettings.Channel;
                submit = true;
            }
        }
        #endregion

        #region Event Handlers for text field containing SSID and Encryption key.
        /// <summary>
        /// Submits the SSID when its textbox loses focus.
        /// </summary>
        /// <param name="sender">textbox containing the SSID.</param>
        /// <param name="e"></param>
        public void SSIDTextBox_Leave(object sender, EventArgs e)
        {
            this.SubmitSSIDChanged(sender);
        }

        /// <summary>
        /// Return commits the SSID and moves focus to the next tab stop without wrapping. The Leave
        /// that follows finds the field equal to the model and submits nothing.
        /// </summary>
        public void SSIDTextBox_Enter(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                this.SubmitSSIDChanged(sender);
                this.SelectNextControl((sender as TextBoxControl), true, true, true, false);
            }
        }
        #endregion

        #region Event Handlers for text field for passphrase.
        /// <summary>
        /// Submits the passphrase when its textbox loses focus.
        /// </summary>
        /// <param name="sender">textbox containing the passphrase.</param>
        /// <param name="e"></param>
        public void PassphraseTextBox_Leave(object sender, EventArgs e)
        {
            this.SubmitPassphraseChanged(sender);
        }

        /// <summary>
        /// Return commits the passphrase and then moves focus on. The following Leave finds no
        /// difference to submit.
        /// </summary>
        public void PassphraseTextBox_Enter(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                this.SubmitPassphraseChanged(sender);
                this.SelectNextControl((sender as TextBoxControl), true, true, true, false);
            }
        }
        #endregion

        #region Event Handlers for text field containing Hex Key.
        /// <summary>
        /// Submits the hex key when its textbox loses focus.
        /// </summary>
        /// <param name="sender">textbox containing the hex key.</param>
        /// <param name="e"></param>
        public void HexKeyTextBox_Leave(object sender, EventArgs e)
        {
            this.SubmitHexKeyChanged(sender);
        }

        /// <summary>
        /// Return commits the hex key and then moves focus on, as with the passphrase.
        /// </summary>
        public void HexKeyTextBox_Enter(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                this.SubmitHexKeyChanged(sender);
                this.SelectNextControl((sender as TextBoxControl), true, true, true, false);
            }
        }
        #endregion

        #region Event Handlers for Masked text field containing IP Address, Subnet Mask and Default Gateway.
        /// <summary>
        /// Submits the IP Address when its control loses focus.
        /// </summary>
        /// <param name="sender">MaskedTextBox containing the IP Address.</param>
        /// <param name="e"></param>
        public void IPAddressMaskedTextBox_Leave(object sender, EventArgs e)
        {
            this.SubmitIPAddressChanged(sender);
        }

        /// <summary>
        /// Return only moves focus on; the address is committed by the Leave handler that this
        /// focus change raises.
        /// </summary>
        public void IPAddressMaskedTextBox_Enter(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                this.SelectNextControl((sender as IPTextBoxControl), true, true, true, false);
            }
        }

        /// <summary>
        /// Submits the DNS when its control loses focus.
        /// </summary>
        /// <param name="sender">MaskedTextBox containing the DNS IP.</param>
        /// <param name="e"></param>
        public void WifiDNSIpControl_Leave(object sender, EventArgs e)
        {
            this.SubmitDNSChanged(sender);
        }

        /// <summary>
        /// Return only moves focus on; the DNS value is committed on Leave.
        /// </summary>
        public void WifiDNSIpControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                this.SelectNextControl((sender as IPTextBoxControl), true, true, true, false);
            }
        }

        /// <summary>
        /// Submits the SubnetMask when its control loses focus.
        /// </summary>
        /// <param name="sender">MaskedTextBox containing the SubnetMask.</param>
        /// <param name="e"></param>
        public void SubnetMaskMaskedTextBox_Leave(object sender, EventArgs e)
        {
            this.SubmitSubnetMaskChanged(sender);
        }

        /// <summary>
        /// Return only moves focus on; the mask is committed on Leave.
        /// </summary>
        public void SubnetMaskMaskedTextBox_Enter(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                this.SelectNextControl((sender as IPTextBoxControl), true, true, true, false);
            }
        }

        /// <summary>
        /// Submits the DefaultGateway when its control loses focus.
        /// </summary>
        /// <param name="sender">MaskedTextBox containing the DefaultGateway.</param>
        /// <param name="e"></param>
        public void DefaultGatewayMaskedTextBox_Leave(object sender, EventArgs e)
        {
            this.SubmitDefaultGatewayChanged(sender);
        }

        public void DefaultGatewayMaskedTextBox_Enter(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                // Unlike the other fields, wrap is true here, so Return in the gateway box can
                // move focus back to the first tab stop when the gateway is the last one.
                this.SelectNextControl((sender as IPTextBoxControl), true, true, true, true);
            }
        }
        #endregion

        #region HexKey Validation handler
        /// <summary>
        /// Handles the keypress events for 'Hex key' textbox.
        /// Filters keypress events to ensure accepted characters are restricted to 0-9, A-F and CTRL.
        /// </summary>
        /// <param name="sender">'Hex key' textbox.</param>
        /// <param name="e">'what' keypress event is?</param>
        public void HexKeyTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Lower-case a to f are turned into upper case before the filter, so typed hex letters
            // arrive upper case. For example, typing 'c' inserts 'C', while 'g' or a space is
            // swallowed by setting Handled.
            switch (e.KeyChar)
            {
                case 'a': e.KeyChar = 'A'; break;
                case 'b': e.KeyChar = 'B'; break;
                case 'c': e.KeyChar = 'C'; break;
                case 'd': e.KeyChar = 'D'; break;
                case 'e': e.KeyChar = 'E'; break;
                case 'f': e.KeyChar = 'F'; break;
            }

            // Control characters such as Backspace and Ctrl shortcuts pass through unchanged, so
            // editing keys keep working in the hex box.
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                if (!(e.KeyChar >= 'A' && e.KeyChar <= 'F'))
                {
                    e.Handled = true;
                }
            }
        }
        #endregion

        #region WifiEncryptionComboBoxItem
        /// <summary>
        /// Combo item that pairs an encryption value with its display text. The ComboBox shows each
        /// item's ToString, and the encryption handler reads the value back from Tag.
        /// </summary>
        public class WifiEncryptionComboBoxItem
        {
            private WifiEncryption encType;
            
            public WifiEncryptionComboBoxItem(WifiEncryption encType)
            {
                this.Tag = encType;
            }

            public override string ToString()
            {
                return StringEnum.GetStringValue(this.Tag);
            }

            /// <summary>
            /// Settable only inside the class, so the value fixed by the constructor cannot change.
            /// </summary>
            public WifiEncryption Tag
            {
                get
                {
                    return this.encType;
                }

                private set
                {
                    this.encType = value;
                }
            }
        }
        #endregion
    }
}
