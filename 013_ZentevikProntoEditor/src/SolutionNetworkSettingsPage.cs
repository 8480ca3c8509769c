/*
 * Binds a tab page of WiFi and IP controls to the active solution's control panel settings, in
 * both directions. Load looks up the child controls by name, fills the two combo boxes from
 * comma-separated resource strings and wires every handler. It must run once before RefreshPage,
 * which attaches the page to a settings object and fills the controls from it. User edits become
 * commands sent through the solution's CommandManager with this page as initiator, and a rejected
 * command puts the model value back into the control. Changes arriving through
 * ControlPanelSettingsChanged are copied into the controls with the shared submit flag cleared, so
 * the control events this raises do not submit again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Xml.Xsl;


using Zentevik.Pronto.Controls;
using Zentevik.Pronto.Editor;


namespace Zentevik.Pronto.Editor
{
  /// <summary>
  /// Tab page whose state is the attached settings object plus the submit flag. Reset detaches it,
  /// and RefreshPage attaches another.
  /// </summary>
  public class SolutionNetworkSettingsPage : System.Windows.Forms.TabPage
	{
    #region Private Members

    /// <summary>
    /// Taken from the active solution on each RefreshControls, so submissions go to whichever
    /// solution was active at the last refresh.
    /// </summary>
    private CommandManager commandManager = null;
    /// <summary>
    /// Display strings for the timeout combo, positioned so that the integer value of a WifiTimeout
    /// is its index; for example, timeout value 2 shows wifitimeout[2].
    /// </summary>
    private String[] wifitimeout;
    /// <summary>
    /// Names read from resources; Load keeps only those that parse as WifiEncryption members.
    /// </summary>
    private String[] wifiencryption;

    /// <summary>
    /// Settings object the page is attached to, or null before RefreshPage and after Reset. Its
    /// change event is subscribed only while it is held here.
    /// </summary>
    private ControlPanelSettings currentCPCettings;
    private WifiSettings currentWifiSettings;
    private EthernetSettings currentEthernetSettings;

    private System.Windows.Forms.ComboBox setWifiTimeoutComboBox;
    private TextBoxControl sSIDTextBox;
    private IPTextBoxControl subnetMaskedTextBox;
    private IPTextBoxControl defaultGatewayMaskedTextBox;
    private IPTextBoxControl dNSMaskedTextBox;
    private System.Windows.Forms.ComboBox encryptionComboBox;
    private System.Windows.Forms.RadioButton passphraseRadioButton;
    private TextBoxControl passphraseTextBox;
    private System.Windows.Forms.RadioButton hEXKeyRadioButoon;
    private TextBoxControl hexKeyTextBox;
    private System.Windows.Forms.RadioButton fixedIPRadioButton;
    private System.Windows.Forms.RadioButton dHCPRadioButton;

    private System.Windows.Forms.GroupBox grpDetails;
    private System.Windows.Forms.GroupBox grpIPSettings;
    private System.Windows.Forms.GroupBox grpWiFiSettings;

    private System.Windows.Forms.Button advancedWiFi;
	  private PictureBox advancedWifiWarningIcon;
		private System.Windows.Forms.Label setWirelessTimeout;
    /// <summary>
    /// When set, the next Checked=true event of either IP radio button clears it and does nothing
    /// else.
    /// </summary>
    private bool checkedInternally = false;
		/// <summary>
		/// Shared by ShowWPAWarning and the warning icon's MouseEnter handler; created in Load.
		/// </summary>
		private ToolTip toolTip;
    #endregion

    #region Public Methods
    /// <summary>
    /// Must be called once before RefreshPage, because every control field is null until this
    /// method fills it and RefreshControls uses them unguarded. Calling it again would add the
    /// combo items and attach every handler a second time.
    /// </summary>
    public void Load()
    {
      // for accessing resource strings later
      String text;
      System.Resources.ResourceManager resmgr = Program.RM;

      text = resmgr.GetString("WifiTimeout");
      // Split on commas with no trimming, so "A,B,C" gives three entries and any spaces around
      // commas stay in the item text.
      wifitimeout = text.Split(',');

      text = resmgr.GetString("WifiEncryption");
      wifiencryption = text.Split(',');
			toolTip = new ToolTip();
			// AutoPopDelay is in milliseconds, so the WPA warning stays up for 15 seconds.
			toolTip.AutoPopDelay = 15000;

      // Wifi options
      sSIDTextBox = this.Controls["SolutionGrpWiFiSettings"].Controls["SolutionSSIDTextBox"] as TextBoxControl;

      // IP option
      subnetMaskedTextBox = (this.Controls["SolutionGrpIPSettings"].Controls["SolutionSubnetMaskMaskedTextBox"] as IPTextBoxControl);
      defaultGatewayMaskedTextBox = (this.Controls["SolutionGrpIPSettings"].Controls["SolutionDefaultGatewayMaskedTextBox"] as IPTextBoxControl);
      dNSMaskedTextBox = (this.Controls["SolutionGrpIPSettings"].Controls["SolutionWifiDNSIpControl"] as IPTextBoxControl);

      encryptionComboBox = (this.Controls["SolutionGrpWiFiSettings"].Controls["SolutionEncryptionComboBox"] as System.Windows.Forms.ComboBox);
			advancedWifiWarningIcon = this.Controls["SolutionGrpWiFiSettings"].Controls["SolutionAdvancedWifiWarningIcon"] as PictureBox;
      // The radio buttons sit inside a panel within their group box, so their lookup goes one
      // level deeper than the text boxes.
      passphraseRadioButton = (this.Controls["SolutionGrpWiFiSettings"].Controls["SolutionWifiSettingsPanel"].Controls["SolutionPassphraseRadioButton"] as System.Windows.Forms.RadioButton);
      passphraseTextBox = (this.Controls["SolutionGrpWiFiSettings"].Controls["SolutionPassphraseTextBox"] as TextBoxControl);

      hEXKeyRadioButoon = (this.Controls["SolutionGrpWiFiSettings"].Controls["SolutionWifiSettingsPanel"].Controls["SolutionHEXKeyRadioButoon"] as System.Windows.Forms.RadioButton);
      hexKeyTextBox = (this.Controls["SolutionGrpWiFiSettings"].Controls["SolutionHexKeyTextBox"] as TextBoxControl);

      fixedIPRadioButton = (this.Controls["SolutionGrpIPSettings"].Controls["SolutionIPSettingsPanel"].Controls["SolutionFixedIPRadioButton"] as System.Windows.Forms.RadioButton);
      dHCPRadioButton = (this.Controls["SolutionGrpIPSettings"].Controls["SolutionIPSettingsPanel"].Controls["SolutionDHCPRadioButton"] as System.Windows.Forms.RadioButton);

      grpDetails = (this.Controls["SolutionGrpDetails"] as System.Windows.Forms.GroupBox);
      grpIPSettings = (this.Controls["SolutionGrpIPSettings"] as System.Windows.Forms.GroupBox);

      grpWiFiSettings = (this.Controls["SolutionGrpWiFiSettings"] as System.Windows.Forms.GroupBox);
      setWifiTimeoutComboBox =
        (grpWiFiSettings.Controls["SolutionSetWirelessTimeoutComboBox"] as System.Windows.Forms.ComboBox);
      advancedWiFi = (grpWiFiSettings.Controls["SolutionAdvancedWiFiButton"] as System.Windows.Forms.Button);
      setWirelessTimeout = (grpWiFiSettings.Controls["SolutionLSetWirelessTimeout"] as System.Windows.Forms.Label);

      // Items are added in resource order, which lets RefreshControls and the change handler map a
      // WifiTimeout value straight to an index.
      setWifiTimeoutComboBox.Items.AddRange(wifitimeout);
      foreach (string element in wifiencryption)
      {
        // Entries that are not WifiEncryption member names make Enum.Parse throw. The empty catch
        // drops them so the rest still load. This Enum.Parse overload is case-sensitive.
        try
        {
          WifiEncryption encryp = (WifiEncryption)Enum.Parse(typeof(WifiEncryption), element);
          // The item carries the enum value in its Tag, which
          // EncryptionComboBox_SelectedIndexChanged reads back.
          encryptionComboBox.Items.Add(new WirelessSettingPage.WifiEncryptionComboBoxItem(encryp));
        }
        catch
        {
        }
      }

      // Combo and key-type radio handlers check the submit flag. The IP radio handlers instead
      // check checkedInternally and compare with the model, so values the page writes itself are
      // not resubmitted.
      dHCPRadioButton.CheckedChanged += new EventHandler(DHCPRadioButton_CheckedChanged);
      fixedIPRadioButton.CheckedChanged += new EventHandler(FixedIPRadioButton_CheckedChanged);
      encryptionComboBox.SelectedIndexChanged += new EventHandler(EncryptionComboBox_SelectedIndexChanged);
      passphraseRadioButton.CheckedChanged += new EventHandler(PassphraseRadioButton_CheckedChanged);
      hEXKeyRadioButoon.CheckedChanged += new EventHandler(HEXKeyRadioButoon_CheckedChanged);
      setWifiTimeoutComboBox.SelectedIndexChanged += new EventHandler(SetWirelessTimeoutComboBox_SelectedIndexChanged);

      // Event handlers for Undo Redo feature
      this.sSIDTextBox.Leave += new EventHandler(SSIDTextBox_Leave);
      // KeyDown is wired to the handlers named with "_Enter"; they act only on the Return key.
      sSIDTextBox.KeyDown += new KeyEventHandler(SSIDTextBox_Enter);
      this.passphraseTextBox.Leave += new EventHandler(PassphraseTextBox_Leave);
      passphraseTextBox.KeyDown += new KeyEventHandler(PassphraseTextBox_Enter);
      this.hexKeyTextBox.Leave += new EventHandler(HexKeyTextBox_Leave);
      this.hexKeyTextBox.KeyDown += new KeyEventHandler(HexKeyTextBox_Enter);

      // All undoable controls share one handler that routes to the solution's CommandManager.
      sSIDTextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUndoRedo);
      passphraseTextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUndoRedo);
      hexKeyTextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUndoRedo);

      // The IP fields submit only on Leave. Their Return handlers just move focus, which in turn
      // raises Leave.
      this.subnetMaskedTextBox.Leave += new EventHandler(SubnetMaskMaskedTextBox_Leave);
      subnetMaskedTextBox.KeyDown += new KeyEventHandler(SubnetMaskMaskedTextBox_Enter);
      this.defaultGatewayMaskedTextBox.Leave += new EventHandler(DefaultGatewayMaskedTextBox_Leave);
      this.defaultGatewayMaskedTextBox.KeyDown += new KeyEventHandler(DefaultGatewayMaskedTextBox_Enter);
      this.dNSMaskedTextBox.Leave += new EventHandler(WifiDNSIpControl_Leave);
      this.dNSMaskedTextBox.KeyDown += new KeyEventHandler(WifiDNSIpControl_KeyDown);

      subnetMaskedTextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUndoRedo);
      defaultGatewayMaskedTextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUndoRedo);

      // Filters hex key input to digits, A-F and control characters.
      hexKeyTextBox.KeyPress += new KeyPressEventHandler(HexKeyTextBox_KeyPress);

      advancedWiFi.Click += new EventHandler(advancedWiFi_Click);
			advancedWifiWarningIcon.MouseEnter +=new EventHandler(advancedWifiWarningIcon_MouseEnter);
    }

    /// <summary>
    /// Does nothing when the solution's settings object is the one already attached, so a repeat
    /// call keeps the controls' unsubmitted text. Otherwise the old object's event is detached
    /// before the fields change, because UnSubscribeToPrevElementEvents reads currentCPCettings.
    /// </summary>
    public void RefreshPage(Solution solution)
    {
      
			if (currentCPCettings == solution.DataManager.ControlPanelSettings)
			{
				return;
			}

			//Unsubscribe to events on the previous control panel settings element if one was selected
			UnSubscribeToPrevElementEvents();
			// RefreshControls clears and restores submit itself; setting it here also undoes the
			// false left by Reset.
			submit = true;

			// Store the current control settings



			currentCPCettings = solution.DataManager.ControlPanelSettings;
			// Both sub-settings are cached from the new object, and the Submit methods compare
			// against these cached references.
			currentWifiSettings = currentCPCettings.WifiSettings;
      currentEthernetSettings = currentCPCettings.EthernetSettings;

      // Subscribe to any events on the new element
      SubscribeToCPSettingsEvents(currentCPCettings); 

			// Fill the page with all attributes from the current page
			RefreshControls();
    }

		/// <summary>
		/// Detaches the page so later model events no longer reach it. submit stays false until the
		/// next RefreshPage, so the combo and key-type handlers submit nothing in the meantime.
		/// </summary>
		public void Reset()
    {
			//Unsubscribe to events on the previous control panel settings element if one was selected
			UnSubscribeToPrevElementEvents();
			// With these null, the IP and key-type radio handlers return at once, and
			// CommitUnsavedWork returns because all three are null.
			this.currentCPCettings = null;
      this.currentWifiSettings = null;
      this.currentEthernetSettings = null;

      //value for submit after refresh control is to true
      submit = false;
		}
    #endregion
    #region Private Methods

    /// <summary>
    /// Shows the warning icon only when WiFi is enabled, encryption is WPA, roaming mode is Default
    /// and the Advanced WiFi button is enabled; any other combination hides it.
    /// </summary>
    private void ShowWPAWarning()
    {
			// The tooltip stays inactive while its text and the icon's visibility change, and is
			// turned back on at the end whichever branch ran.
			toolTip.Active = false;

			if( (currentCPCettings.WifiSettings.Enabled) && 
				(currentCPCettings.WifiSettings.Encryption == WifiEncryption.WPA) &&
				(currentCPCettings.WifiSettings.RoamingMode  == WifiRoamingMode.Default) && advancedWiFi.Enabled)
			{
				advancedWifiWarningIcon.Visible = true;
				// Set up the ToolTip text for the Button and Checkbox.
				toolTip.SetToolTip(this.advancedWifiWarningIcon, "The WiFi settings for WPA are not optimal and may cause slow panel response.\nPlease use Fixed IP and go to ‘Advanced WiFi’ to select ‘Single’ or ‘Multiple’\naccess points and set a specific WiFi channel.");
			}
			else
			{
				advancedWifiWarningIcon.Visible = false;
			}

			toolTip.Active = true;


    }

    /// <summary>
    /// Called only from RefreshPage, after the new object is stored. Paired with
    /// UnSubscribeToPrevElementEvents, it keeps at most one subscription.
    /// </summary>
    private void SubscribeToCPSettingsEvents(ControlPanelSettings controlPanelSetting)
    {
      controlPanelSetting.ControlPanelSettingsChanged += new EventHandler<ControlPanelSettingsChangeEventArgs>(cp_controlPanelSettingsChanged);
    }

    private void UnSubscribeToPrevElementEvents()
    {
			if (currentCPCettings == null)
			{
				return;
			}

			// Removing a newly made delegate works because delegates to the same method on the
			// same instance compare equal.
			currentCPCettings.ControlPanelSettingsChanged -= new EventHandler<ControlPanelSettingsChangeEventArgs>(cp_controlPanelSettingsChanged);
    }

    /// <summary>
    /// Runs for every settings change. A change this page submitted only refreshes the warning
    /// icon. A change from any other initiator is copied into the controls whose flags are set in
    /// the event args.
    /// </summary>
    private void cp_controlPanelSettingsChanged(object sender, ControlPanelSettingsChangeEventArgs e)
    {
			// Called before the initiator check so the icon follows encryption, roaming and
			// enabled changes from any source.
			ShowWPAWarning();

			// Submit methods pass this page to SubmitCommand. When the event names this page as
			// initiator, the controls already hold the new value.
			if (e.Initiator == this)
			{
				// don't want to refresh selected item when self has changed something
				return;
			}

			ControlPanelSettings settings = sender as ControlPanelSettings;

			// A change has been issued so lets upadate the screen but
			// dont submit the change

			submit = false;

			// With submit false, the combo and key-type radio handlers raised by the assignments
			// below update enablement without creating new commands.
			if (e.WifiTimeoutChanged)
			{
				// Relies on the timeout combo's items being in WifiTimeout order, so the enum's
				// integer value is the item index.
				setWifiTimeoutComboBox.SelectedIndex = (int)settings.WifiSettings.Timeout;
			}
			if (e.WifiIPConfigurationChanged)
			{
        if (settings.WifiSettings.IPConfiguration == IPConfiguration.FixedIP)
        {
          // This raises FixedIPRadioButton_CheckedChanged, which is not gated by submit. It
          // enables the IP fields and then returns because the model already says FixedIP, so no
          // command follows. The DHCP branch behaves the same way.
          fixedIPRadioButton.Checked = true;
        }
        else
        {
          dHCPRadioButton.Checked = true;
        }
			}
			if (e.WifiSsidChanged)
			{
				sSIDTextBox.Text = settings.WifiSettings.SSID;
			}
			if (e.WifiEncryptionChanged)
			{
				// The index is the enum's integer value, so this mapping holds only while the
				// combo's items line up with WifiEncryption values in order.
				encryptionComboBox.SelectedIndex = (int)settings.WifiSettings.Encryption;
			}
			if (e.WifiEncryptionKeyChanged)
			{
        // A key change fills only the box for the current key type; the other box is left as it
        // is.
        if (settings.WifiSettings.EncryptionKeyType == WifiEncryptionKeyType.HexKey)
        {
          hexKeyTextBox.Text = settings.WifiSettings.EncryptionKey;
        }
        else
        {    
          passphraseTextBox.Text = settings.WifiSettings.EncryptionKey;
        }
			}

			// Checking a radio raises its handler, which clears and disables the other key box
			// before the key text is written here.
			if (e.WifiEncryptionKeyTypeChanged)
			{
        if (settings.WifiSettings.EncryptionKeyType == WifiEncryptionKeyType.HexKey)
        {
          hEXKeyRadioButoon.Checked = true;
          hexKeyTextBox.Text = settings.WifiSettings.EncryptionKey;
        }
        else
        {    
		      passphraseRadioButton.Checked = true;
          passphraseTextBox.Text = settings.WifiSettings.EncryptionKey;
				}
			}

			if (e.WifiSubnetMaskChanged)
			{
				subnetMaskedTextBox.Text = settings.WifiSettings.SubnetMask;

			}
			if (e.WifiDefaultGatewayChanged)
			{
				defaultGatewayMaskedTextBox.Text = settings.WifiSettings.DefaultGateway;
			}
			if (e.WifiDNSChanged)
			{
				dNSMaskedTextBox.Text = settings.WifiSettings.DNS;
			}
			// Restores submitting for user edits once the model values have been copied in.
			submit = true;
    }

    // Populates the controlos with the objects data
    // Important to Notice that the submit variable should be false||refresh settings should not 
    // activate change control events

    private void RefreshControls()
    {
			// Fills every control from the attached settings with submit false, so the change
			// events these assignments raise do not become commands. The timeout combo text comes
			// from wifitimeout, indexed by the WifiTimeout value. Requires RefreshPage to have set
			// the current settings fields.
			commandManager = SolutionManager.Instance.ActiveSolution.CommandManager;

      // Set the submit varibale to false so that any changes in refereshContol don't activate
      // there change control events
      submit = false;

      // Fill all the Textboxes with the appropriate data...setting data for  selected CP Settings object
      setWifiTimeoutComboBox.Text = wifitimeout[(int)currentWifiSettings.Timeout];
      sSIDTextBox.Text = currentWifiSettings.SSID;
      // Toggle IP settigns hordwire & Wireless. 
      if (currentCPCettings.WifiSettings.Enabled || !currentCPCettings.EthernetSettings.Enabled)
      {
        // The IP fields show the WiFi values when WiFi is enabled, and also when neither adapter
        // is enabled. They show Ethernet values only when WiFi is off and Ethernet is on.
        subnetMaskedTextBox.Text = currentWifiSettings.SubnetMask;
        defaultGatewayMaskedTextBox.Text = currentWifiSettings.DefaultGateway;
        dNSMaskedTextBox.Text = currentWifiSettings.DNS;
        if (currentWifiSettings.IPConfiguration == IPConfiguration.DHCP)
        {
          dHCPRadioButton.Checked = true;
        }
        else
        {
          fixedIPRadioButton.Checked = true;
        }
      }
      else
      {
        subnetMaskedTextBox.Text = currentEthernetSettings.SubnetMask;
        defaultGatewayMaskedTextBox.Text = currentEthernetSettings.DefaultGateway;
        dNSMaskedTextBox.Text = currentEthernetSettings.DNS;
        if (currentEthernetSettings.IPConfiguration == IPConfiguration.DHCP)
        {
          dHCPRadioButton.Checked = true;
        }
        else
        {
          fixedIPRadioButton.Checked = true;
        }

      }
      // Setting the text can select the matching item by its display string and raise
      // EncryptionComboBox_SelectedIndexChanged. With submit false, that handler only adjusts the
      // key controls, and the lines below set them again from the model.
      encryptionComboBox.Text = StringEnum.GetStringValue( currentWifiSettings.Encryption);
      // With encryption off, both key boxes are cleared and every key control is disabled; the
      // stored key itself is not touched.
      if (currentWifiSettings.Encryption == WifiEncryption.Off)
      {
        passphraseRadioButton.Enabled = false;
        passphraseTextBox.Enabled = false;
        passphraseTextBox.Text = "";
        hEXKeyRadioButoon.Enabled = false;
        hexKeyTextBox.Enabled = false;
        hexKeyTextBox.Text = "";
      }
      else
      {
        // Only the box for the stored key type gets the key, and the other is emptied. Checking
        // the radio raises its handler, which also enables the matching box.
        if (currentWifiSettings.EncryptionKeyType == WifiEncryptionKeyType.PassPhrase)
        {
          passphraseRadioButton.Checked = true;
          passphraseTextBox.Text = currentWifiSettings.EncryptionKey;
          hexKeyTextBox.Text = "";
        }
        else
        {
          hEXKeyRadioButoon.Checked = true;
          hexKeyTextBox.Text = currentWifiSettings.EncryptionKey;
          passphraseTextBox.Text = "";
        }
      }

			// Re-evaluated here because the attached settings object may have changed.
			ShowWPAWarning();
      // Set the submit is true na whenm pne input changes the settings page pane value and docment too 
      submit = true;

    }
    #region Validations

    #region Submit Changes

    /// <summary>
    /// Submits the gateway text to whichever adapter is in use: WiFi when enabled, otherwise
    /// Ethernet when enabled. With neither enabled, nothing happens. The subnet mask and DNS
    /// methods follow the same shape.
    /// </summary>
    private void SubmitDefaultGatewayChanged(object sender)
    {
			if (currentCPCettings.WifiSettings.Enabled)
			{
				//Avoids erroneous events from text changed method
        if (currentWifiSettings == null)
        {
          return;
        }

				// An unchanged value is not submitted, so leaving the field without editing adds
				// no undo step.
				if (currentWifiSettings.DefaultGateway.Equals((sender as IPTextBoxControl).Text))
				{
					return;
				}

				WifiDefaultGatewayCommand command = new WifiDefaultGatewayCommand(this.currentCPCettings, (sender as IPTextBoxControl).Text);
				// A rejected command is disposed and the field is reset to the stored value, so
				// the control does not keep a value the model did not accept.
				if (!commandManager.SubmitCommand(this, command))
				{
					// The command did not go through so dispose of the command
					command.Dispose();
					command = null;
					(sender as IPTextBoxControl).Text = currentWifiSettings.DefaultGateway;
				}
			}
      else if (currentCPCettings.EthernetSettings.Enabled)
      {
				//Avoids erroneous events from text changed method
        if (currentEthernetSettings == null)
        {
          return;
        }

				if (currentEthernetSettings.DefaultGateway.Equals((sender as IPTextBoxControl).Text))
				{
					return;
				}

        EthernetDefaultGatewayCommand command = new EthernetDefaultGatewayCommand(this.currentCPCettings, (sender as IPTextBoxControl).Text);
        if (!commandManager.SubmitCommand(this, command))
        {
          // The command did not go through so dispose of the command
          command.Dispose();
          command = null;
          (sender as IPTextBoxControl).Text = currentEthernetSettings.DefaultGateway;
        }
      }
    }

    /// <summary>
    /// Same flow as SubmitDefaultGatewayChanged, for the subnet mask: adapter chosen by the Enabled
    /// flags, unchanged text skipped, rejected text put back from the model.
    /// </summary>
    private void SubmitSubnetMaskChanged(object sender)
    {
      if (currentCPCettings.WifiSettings.Enabled)
      {
				//Avoids erroneous events from text changed method
        if (currentWifiSettings == null)
        {
          return;
        }

				if (currentWifiSettings.SubnetMask.Equals((sender as IPTextBoxControl).Text))
				{
					return;
				}

				WifiSubnetMaskCommand command = new WifiSubnetMaskCommand(this.currentCPCettings, (sender as IPTextBoxControl).Text);
				if (!commandManager.SubmitCommand(this, command))
				{
					// The command did not go through so dispose of the command
					command.Dispose();
					command = null;
					(sender as IPTextBoxControl).Text = currentWifiSettings.SubnetMask;
				}
      }
      else if (currentCPCettings.EthernetSettings.Enabled)
      {
				//Avoids erroneous events from text changed method
        if (currentEthernetSettings == null)
        {
          return;
        }

				if (currentEthernetSettings.SubnetMask.Equals((sender as IPTextBoxControl).Text))
				{
					return;
				}

        EthernetSubnetMaskCommand command = new EthernetSubnetMaskCommand(this.currentCPCettings, (sender as IPTextBoxControl).Text);
        if (!commandManager.SubmitCommand(this, command))
        {
          // The command did not go through so dispose of the command
          command.Dispose();
          command = null;
          (sender as IPTextBoxControl).Text = currentEthernetSettings.SubnetMask;
        }
      }
    }

    /// <summary>
    /// Sends the hex box text as the WiFi encryption key. The key type itself is set separately by
    /// the radio handlers, and both key boxes feed the same WifiEncryptionKeyCommand.
    /// </summary>
    private void SubmitHexKeyChanged(object sender)
    {
      // Important to notice that we are only modifying WifiEncryptionKey no need of it for 
      // EthernetEncryptionKey
      
    		//Avoids erroneous events from text changed method
        if (currentWifiSettings == null)
        {
          return;
        }

				// A null stored key counts as equal to an empty box, so leaving an empty field
				// when no key is set submits nothing.
				if ((currentWifiSettings.EncryptionKey == null) &&
					((sender as TextBoxControl).Text == ""))
				{
					return;
				}
				// Equality with a non-null stored key also means no change; the null check keeps
				// Equals from being called on null.
				if ((currentWifiSettings.EncryptionKey != null) &&
					currentWifiSettings.EncryptionKey.Equals((sender as TextBoxControl).Text))
				{
				return;
				}

				WifiEncryptionKeyCommand command = new WifiEncryptionKeyCommand(this.currentCPCettings, (sender as TextBoxControl).Text);
				if (!commandManager.SubmitCommand(this, command))
				{
					// The command did not go through so dispose of the command
					command.Dispose();
					command = null;
					(sender as TextBoxControl).Text = currentWifiSettings.EncryptionKey;
				}
    }

    /// <summary>
    /// Sends the SSID text as a WiFi command. Callers always pass sSIDTextBox, which is why the
    /// blank check reads the field directly while the rest uses sender.
    /// </summary>
    private void SubmitSSIDChanged(object sender)
    {
      // Important to notice that we are only modifying WifiSettings.SSID no need of it for 
      // EthernetSettings
      //Dont submit empty SSID
      //Avoids erroneous events from text changed method
        if (currentWifiSettings == null)
		    {
			    return;
		    }
        
		   // An SSID that is empty or only whitespace is never submitted, and the field is put
		   // back to the stored SSID; for example, "   " turns back into the previous name.
		   if (sSIDTextBox.Text.Trim() == string.Empty) 
		   {		   
			    sSIDTextBox.Text = currentWifiSettings.SSID;
		  	return; 
		   } 

		  	// A null stored SSID never equals the text, so any non-blank text is submitted.
		  	if ( (currentWifiSettings.SSID != null) &&
					(currentWifiSettings.SSID.Equals((sender as TextBoxControl).Text)))
				{
				return;
				}

				// The text is sent untrimmed, so spaces around a non-blank SSID are kept.
				WifiSsidCommand command = new WifiSsidCommand(this.currentCPCettings, (sender as TextBoxControl).Text);
				if (!commandManager.SubmitCommand(this, command))
				{
					// The command did not go through so dispose of the command
					command.Dispose();
					command = null;
					(sender as TextBoxControl).Text = currentWifiSettings.SSID;
				}
       }

    /// <summary>
    /// DNS counterpart of SubmitDefaultGatewayChanged, with the same adapter choice,
    /// unchanged-value skip and revert on rejection.
    /// </summary>
    private void SubmitDNSChanged(object sender)
    {
      if (currentCPCettings.WifiSettings.Enabled)
      {
				//Avoids erroneous events from text changed method
        if (currentWifiSettings == null)
        {
          return;
        }

				if (currentWifiSettings.DNS.Equals((sender as IPTextBoxControl).Text))
				{
					return;
				}

				WifiDNSCommand command = new WifiDNSCommand(this.currentCPCettings, (sender as IPTextBoxControl).Text);
				if (!commandManager.SubmitCommand(this, command))
				{
					// The command did not go through so dispose of the command
					command.Dispose();
					command = null;
					(sender as IPTextBoxControl).Text = currentWifiSettings.DNS;
				}
      }
      else if (currentCPCettings.EthernetSettings.Enabled)
      {
				//Avoids erroneous events from text changed method
        if (currentEthernetSettings == null)
        {
          return;
        }

				if (currentEthernetSettings.DNS.Equals((sender as IPTextBoxControl).Text))
				{
					return;
				}

        EthernetDNSCommand command = new EthernetDNSCommand(this.currentCPCettings, (sender as IPTextBoxControl).Text);
        if (!commandManager.SubmitCommand(this, command))
        {
          // The command did not go through so dispose of the command
          command.Dispose();
          command = null;
          (sender as IPTextBoxControl).Text = currentEthernetSettings.DNS;
        }
      }
    }

    /// <summary>
    /// Same checks as SubmitHexKeyChanged, applied to the passphrase box.
    /// </summary>
    private void SubmitPassphraseChanged(object sender)
    {
      // Important to notice that we are only modifying WifiEncryptionKey no need of it for 
      // EthernetEncryptionKey

			//Avoids erroneous events from text changed method
      if (currentWifiSettings == null)
      {
        return;
      }


			if ((currentWifiSettings.EncryptionKey == null) &&
				((sender as TextBoxControl).Text == ""))
			{
				return;
			}

			if ((currentWifiSettings.EncryptionKey != null) &&
				currentWifiSettings.EncryptionKey.Equals((sender as TextBoxControl).Text))
			{
				return;
			}

			WifiEncryptionKeyCommand command = new WifiEncryptionKeyCommand(this.currentCPCettings, (sender as TextBoxControl).Text);
			if (!commandManager.SubmitCommand(this, command))
			{
				// The command did not go through so dispose of the command
				command.Dispose();
				command = null;
				(sender as TextBoxControl).Text = currentWifiSettings.EncryptionKey;
			}

    }
    #endregion

    #endregion

    #region Control Events

    #region Radio Button Checked Changed Event
    /// <summary>
    /// Runs for both checking and unchecking, so the body acts only when the button becomes
    /// checked. The IP fields are disabled even when the model already uses DHCP, so a refresh also
    /// sets the right enablement.
    /// </summary>
    public void DHCPRadioButton_CheckedChanged(object sender, EventArgs e)
    {
      
      if(currentCPCettings==null)
      {
        return;
      }

      if ((sender as System.Windows.Forms.RadioButton).Checked)
      {
        if (checkedInternally)
        {
          checkedInternally = false;
          return;
        }
        // is DHCP checked
        else
        {
          // The adapter is picked as in the Submit methods, WiFi first and then Ethernet. With
          // neither enabled, the fields keep their state and nothing is submitted.
          if (currentCPCettings.WifiSettings.Enabled)
          {
            this.subnetMaskedTextBox.Enabled = false;
            this.defaultGatewayMaskedTextBox.Enabled = false;
            this.dNSMaskedTextBox.Enabled = false;
            // Already DHCP means the check came from a refresh or an echo of the model, so nothing
            // is submitted.
            if (currentWifiSettings.IPConfiguration == IPConfiguration.DHCP)
            {
              return;
            }

            WifiIPConfigurationCommand command = new WifiIPConfigurationCommand(this.currentCPCettings, IPConfiguration.DHCP);
            // On rejection the command is disposed and this button is unchecked. The unchecking
            // raises this handler again, which ignores it because the button is not checked.
            if (!commandManager.SubmitCommand(this, command))
            {
              // The command did not go through so dispose of the command
              command.Dispose();
              command = null;
              (sender as RadioButton).Checked = false;
            }
          }
          else if(currentCPCettings.EthernetSettings.Enabled)
          {
            this.subnetMaskedTextBox.Enabled = false;
            this.defaultGatewayMaskedTextBox.Enabled = false;
            this.dNSMaskedTextBox.Enabled = false;
            if (currentEthernetSettings.IPConfiguration == IPConfiguration.DHCP)
            {
              return;
            }

            EthernetIPConfigurationCommand command = new EthernetIPConfigurationCommand(this.currentCPCettings, IPConfiguration.DHCP);
            if (!commandManager.SubmitCommand(this, command))
            {
              // The command did not go through so dispose of the command
              command.Dispose();
              command = null;
              (sender as RadioButton).Checked = false;
            }
          }
        }
      }

            
    }

    /// <summary>
    /// Mirror of the DHCP handler that enables the IP fields instead of disabling them.
    /// </summary>
    public void FixedIPRadioButton_CheckedChanged(object sender, EventArgs e)
    {

      if(currentCPCettings==null)
      {
        return;
      }
      
      if ((sender as System.Windows.Forms.RadioButton).Checked)
      {
        if (checkedInternally)
        {
          checkedInternally = false;
          return;
        }
        else
        {
          if (currentCPCettings.WifiSettings.Enabled)
          {
            this.subnetMaskedTextBox.Enabled = true;
            this.defaultGatewayMaskedTextBox.Enabled = true;
            this.dNSMaskedTextBox.Enabled = true;

            // If the model is already FixedIP, nothing is submitted. Otherwise the addresses shown
            // in the three fields are assigned straight to the WiFi settings properties, not
            // through commands, before the configuration command is submitted.
            if (currentWifiSettings.IPConfiguration == IPConfiguration.FixedIP)
            {
              return;
            }

            // Send  command to set all writable IP settings text boxes  if there are commands available for them
            currentCPCettings.WifiSettings.SubnetMask = subnetMaskedTextBox.Text;
            currentCPCettings.WifiSettings.DefaultGateway = defaultGatewayMaskedTextBox.Text;
            currentCPCettings.WifiSettings.DNS = dNSMaskedTextBox.Text;

            WifiIPConfigurationCommand command = new WifiIPConfigurationCommand(this.currentCPCettings, IPConfiguration.FixedIP);
            if (!commandManager.SubmitCommand(this, command))
            {
              // The command did not go through so dispose of the command
              command.Dispose();
              command = null;
              (sender as RadioButton).Checked = false;
            }
          }
          else if (currentCPCettings.EthernetSettings.Enabled)
          {
            this.subnetMaskedTextBox.Enabled = true;
            this.defaultGatewayMaskedTextBox.Enabled = true;
            this.dNSMaskedTextBox.Enabled = true;

            // Same direct assignment of the shown addresses, here to the Ethernet settings, before
            // its configuration command.
            if (currentEthernetSettings.IPConfiguration == IPConfiguration.FixedIP)
            {
              return;
            }

            // Send  command to set all writable IP settings text boxes  if there are commands available for them
            currentCPCettings.EthernetSettings.SubnetMask = subnetMaskedTextBox.Text;
            currentCPCettings.EthernetSettings.DefaultGateway = defaultGatewayMaskedTextBox.Text;
            currentCPCettings.EthernetSettings.DNS = dNSMaskedTextBox.Text;

            EthernetIPConfigurationCommand command = new EthernetIPConfigurationCommand(this.currentCPCettings, IPConfiguration.FixedIP);
            if (!commandManager.SubmitCommand(this, command))
            {
              // The command did not go through so dispose of the command
              command.Dispose();
              command = null;
              (sender as RadioButton).Checked = false;
            }
          }
        }
      }
      
    }
    #endregion

    #region Radio PassPhrase/HexKey Chnaged
    /// <summary>
    /// Whenever this button becomes checked, including during refreshes, it clears and disables the
    /// hex box and enables the passphrase box. A key-type command is submitted only when submit is
    /// set and the stored type differs.
    /// </summary>
    public void PassphraseRadioButton_CheckedChanged(object sender, EventArgs e)
    {
      
      if(currentCPCettings==null)
      {
        return;
      }
      
      
          if ((sender as System.Windows.Forms.RadioButton).Checked)
          {

            // Clearing the hex box here does not change the stored key, since SubmitHexKeyChanged
            // runs only on Leave or Return.
            hexKeyTextBox.Text = "";
            hexKeyTextBox.Enabled = false;
            passphraseTextBox.Enabled = true;
            //cant submit in refereshing control because of empty text box. may replace string empty with system no.
            if (submit)
            {
              if (currentWifiSettings.EncryptionKeyType == WifiEncryptionKeyType.PassPhrase)
              {
                return;
              }
              

              WifiEncryptionKeyTypeCommand command = new WifiEncryptionKeyTypeCommand(this.currentCPCettings, WifiEncryptionKeyType.PassPhrase);
              if (!commandManager.SubmitCommand(this, command))
              {
                // The command did not go through so dispose of the command
                command.Dispose();
                command = null;
                (sender as RadioButton).Checked = false;
              }
            }
          }

    }
      

    /// <summary>
    /// Hex counterpart of PassphraseRadioButton_CheckedChanged: it clears and disables the
    /// passphrase box, and submits a HexKey type change under the same conditions.
    /// </summary>
    public void HEXKeyRadioButoon_CheckedChanged(object sender, EventArgs e)
    {

      if(currentCPCettings==null)
      {
        return;
      }

          if ((sender as System.Windows.Forms.RadioButton).Checked)
          {
            passphraseTextBox.Text = "";
            passphraseTextBox.Enabled = false;
            hexKeyTextBox.Enabled = true;
            //empty string
            if (submit)
            {
              if (currentWifiSettings.EncryptionKeyType == WifiEncryptionKeyType.HexKey)
              {
                return;
              }

              WifiEncryptionKeyTypeCommand command = new WifiEncryptionKeyTypeCommand(this.currentCPCettings, WifiEncryptionKeyType.HexKey);
              if (!commandManager.SubmitCommand(this, command))
              {
                // The command did not go through so dispose of the command
                command.Dispose();
                command = null;
                (sender as RadioButton).Checked = false;
              }
            }
          }
        }
      
    
    #endregion

    #region Encryption Combo box
    /// <summary>
    /// Updates the key controls for the chosen encryption. Then, if submit is set, it sends the
    /// selected index cast to WifiEncryption.
    /// </summary>
    public void EncryptionComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {

                  // Index 0 is handled as no encryption: both key boxes are cleared and every key
                  // control is disabled.
                  if ((sender as System.Windows.Forms.ComboBox).SelectedIndex == 0)
                  {
                    //both false
                    passphraseTextBox.Enabled = false;
                    hexKeyTextBox.Enabled = false;

                    passphraseTextBox.Text = "";
                    hexKeyTextBox.Text = "";

                    passphraseRadioButton.Enabled = false;
                    hEXKeyRadioButoon.Enabled = false;
                  }
                  else
                  {
                    passphraseRadioButton.Enabled = true;

                    // Tag holds the enum value the item was built from in Load.
                    WifiEncryption encryptionType = ((sender as System.Windows.Forms.ComboBox).SelectedItem
                    as WirelessSettingPage.WifiEncryptionComboBoxItem).Tag;

                    // if case is wap only passphrase
                    if (encryptionType == WifiEncryption.WPA)
                    {
                      // WPA allows only a passphrase, so the passphrase radio is checked and the
                      // hex radio disabled.
                      if (!passphraseRadioButton.Checked)
                      {
                        passphraseRadioButton.Checked = true;
                      }
                      hEXKeyRadioButoon.Enabled = false;
                    }
                    else
                    {
                      //also enable hex key     changed descrip
                      hEXKeyRadioButoon.Enabled = true;
                    }

                    // The radios and key box are then set from the stored key type and key, not
                    // from what was typed into the boxes.
                    if (currentWifiSettings.EncryptionKeyType == WifiEncryptionKeyType.PassPhrase)
                    {
                      passphraseRadioButton.Checked = true;
                      passphraseTextBox.Enabled = true;
                      passphraseTextBox.Text = currentWifiSettings.EncryptionKey;
                    }
                    else
                    {
                      hEXKeyRadioButoon.Checked = true;
                      hexKeyTextBox.Enabled = true;
                      hexKeyTextBox.Text = currentWifiSettings.EncryptionKey;
                    }
                  }

                  // Gated by submit, so selections made by RefreshControls or the change handler
                  // create no command.
                  if (submit)
                  {
                    WifiEncryptionCommand command = new WifiEncryptionCommand(this.currentCPCettings, (WifiEncryption)(sender as System.Windows.Forms.ComboBox).SelectedIndex);
                    if (!commandManager.SubmitCommand(this, command))
                    {
                      // The command did not go through so dispose of the command
                      command.Dispose();
                      command = null;
                      // submit is cleared around the revert so that setting SelectedIndex back
                      // does not re-enter this handler and submit the old value as a new command.
                      submit = false;
                      (sender as System.Windows.Forms.ComboBox).SelectedIndex = (int)currentWifiSettings.Encryption;
                      submit = true;
                    }
                  }
    }
    #endregion

    #region Set Wireless Time out combobox
    /// <summary>
    /// Sends the selected index cast to WifiTimeout, which relies on the items being in enum order
    /// as loaded in Load.
    /// </summary>
    public void SetWirelessTimeoutComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (submit)
      {
        WifiTimeoutCommand command = new WifiTimeoutCommand(this.currentCPCettings, (WifiTimeout)(sender as System.Windows.Forms.ComboBox).SelectedIndex);
        if (!commandManager.SubmitCommand(this, command))
        {
          // The command did not go through so dispose of the command
          command.Dispose();
          command = null;
          // Same guarded revert as in the encryption handler.
          submit = false;
          (sender as System.Windows.Forms.ComboBox).SelectedIndex = (int)currentWifiSettings.Timeout;
          submit = true;
        }
      }
    }
    #endregion

    #region SSID Textbox Leave/Enter Event

    /// <summary>
    /// Leaving the box is the main submit point. Return in the KeyDown handler does the same and
    /// then moves focus.
    /// </summary>
    public void SSIDTextBox_Leave(object sender, System.EventArgs e)
    {
      SubmitSSIDChanged(sender);
    }

    public void SSIDTextBox_Enter(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      if (e.KeyData == Keys.Return)
      {
        SubmitSSIDChanged(sender);
        // The SelectNextControl arguments mean: forward, tab stops only, nested controls included,
        // no wrap at the last control. Moving focus raises Leave, which submits nothing more once
        // the stored SSID matches the text.
        SelectNextControl(sender as TextBoxControl, true, true, true, false);
      }
    }
    #endregion

    #region Passphrase Textbox Leave/Enter Event
    /// <summary>
    /// Passphrase edits, like SSID edits, are submitted on Leave and on Return.
    /// </summary>
    public void PassphraseTextBox_Leave(object sender, System.EventArgs e)
    {

      SubmitPassphraseChanged(sender);
    }

    public void PassphraseTextBox_Enter(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      if (e.KeyData == Keys.Return)
      {
        SubmitPassphraseChanged(sender);
        SelectNextControl(sender as TextBoxControl, true, true, true, false);
      }
    }
    #endregion

    #region HEX Key Textbox Leave/Enter Event
    /// <summary>
    /// Hex key edits follow the same Leave and Return pattern.
    /// </summary>
    public void HexKeyTextBox_Leave(object sender, System.EventArgs e)
    {

      SubmitHexKeyChanged(sender);
    }

    public void HexKeyTextBox_Enter(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      if (e.KeyData == Keys.Return)
      {
        SubmitHexKeyChanged(sender);
        SelectNextControl(sender as TextBoxControl, true, true, true, false);
      }
    }
    #endregion

    #region DNS Leave/Enter
    /// <summary>
    /// DNS is submitted on Leave only.
    /// </summary>
    public void WifiDNSIpControl_Leave(object sender, System.EventArgs e)
    {
      SubmitDNSChanged(sender);
    }

    /// <summary>
    /// Return only moves focus; the Leave that follows submits the address.
    /// </summary>
    public void WifiDNSIpControl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      if (e.KeyData == Keys.Return)
      { 
          SelectNextControl(sender as IPTextBoxControl, true, true, true, false);
        
      }
    }
    #endregion

    #region SubnetMask  Event

    /// <summary>
    /// The subnet mask is submitted when focus leaves the field.
    /// </summary>
    public void SubnetMaskMaskedTextBox_Leave(object sender, System.EventArgs e)
    {
      SubmitSubnetMaskChanged(sender);
    }

    //While I can place these in the TextChanged event, they have been placed here
    //for consistency and to make sure that key strokes do not kick in these events
    //prior to there being a complete IP address.
    public void SubnetMaskMaskedTextBox_Enter(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      if (e.KeyData == Keys.Return)
      {
          SelectNextControl(sender as IPTextBoxControl, true, true, true, false);
      }
    }
    #endregion

    #region Default Gateway LeaveEnter
    public void DefaultGatewayMaskedTextBox_Leave(object sender, System.EventArgs e)
    {
      SubmitDefaultGatewayChanged(sender);
    }

    public void DefaultGatewayMaskedTextBox_Enter(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      if (e.KeyData == Keys.Return)
      {
          // Unlike the other fields, wrap is true here, so focus goes back to the first control
          // when there is no later one.
          SelectNextControl(sender as IPTextBoxControl, true, true, true, true);
        }
    }

    #endregion

    #region HEX Keypress

    /// <summary>
    /// Lower-case a-f are turned into upper case before the filter, so 'b' is inserted as 'B'.
    /// Anything that is not a control character, a digit or A-F is then swallowed: '7' and
    /// Backspace pass, while 'g' and 'G' are rejected.
    /// </summary>
    public void HexKeyTextBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
      // Only a-f are mapped; other letters keep their case and fall through to the range check.
      switch (e.KeyChar) 
      { 
        case 'a': 
          e.KeyChar = 'A'; 
          break 
            ;  
        case 'b': 
          e.KeyChar = 'B'; 
          break 
            ;  
        case 'c': 
          e.KeyChar = 'C'; 
          break 
            ;  
        case 'd': 
          e.KeyChar = 'D'; 
          break 
            ;  
        case 'e': 
          e.KeyChar = 'E'; 
          break 
            ;  
        case 'f': 
          e.KeyChar = 'F'; 
          break 
            ;  
      }    

      // Only allow charactors to be entered in the given range and hat aare control charectors
      if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
      {
              // Setting Handled stops the character from reaching the text box.
              if ((e.KeyChar < 'A') || (e.KeyChar > 'F'))
                {
                  e.Handled = true;
                }
      }

    }
    #endregion

    #region Button  Event


    /// <summary>
    /// Buton open addExtenders 
    /// </summary>
    private void addExtenders_Click(object sender, EventArgs e)
    {
      ConfigureExtenders configureExt = new ConfigureExtenders();
      configureExt.ShowDialog(this);
    }
      
    /// <summary>
    /// Opens the advanced dialog modally on the attached settings object.
    /// </summary>
    private void advancedWiFi_Click(object sender, EventArgs e)
    {
			AdvancedWifiSettings wifiSettings = new AdvancedWifiSettings(currentCPCettings);
      wifiSettings.ShowDialog();
    }

		/// <summary>
		/// Turns the tooltip off and on each time the pointer enters the icon, the same cycle
		/// ShowWPAWarning uses.
		/// </summary>
		private void advancedWifiWarningIcon_MouseEnter(object sender, EventArgs e)
		{
			toolTip.Active = false;
			toolTip.Active = true;
		}
    #endregion Button  Event


    #endregion Control Events

		#region event handler for Undo/Redo
		/// <summary>
		/// Undo first commits any edit still pending in a focused field, so that edit becomes a
		/// command and is the one undone. Redo commits nothing. Operation names are compared
		/// exactly, so a name in another case matches neither branch.
		/// </summary>
		public void HandleUndoRedo(object sender, UndoRedoEventArgs e)
		{
			if (e.curOperation.Equals("Undo"))
			{
				CommitUnsavedWork();
				if (commandManager.CanUndo)
				{
					commandManager.Undo();
				}
			}
			else if (e.curOperation.Equals("Redo"))
			{
				if (commandManager.CanRedo)
				{
					commandManager.Redo();
				}
			}
		}

		/// <summary>
		/// Submits the focused field's text if it differs from the model, so an undo sees the
		/// latest edit. Only focused fields are checked, since the others were submitted when they
		/// lost focus.
		/// </summary>
		public void CommitUnsavedWork()
		{
			if ((currentCPCettings == null) && (currentWifiSettings == null) && (currentEthernetSettings == null))
			{
				return;
			}

			// Text box fields use Focused, while IP fields use ContainsFocus, so focus on a child
			// inside an IP control also counts.
			if (sSIDTextBox.Focused && sSIDTextBox.Text != currentWifiSettings.SSID)
			{
				SubmitSSIDChanged(sSIDTextBox);
			}

			if (passphraseTextBox.Focused && passphraseTextBox.Text != currentWifiSettings.EncryptionKey)
			{
				SubmitPassphraseChanged(passphraseTextBox);
			}

			if (hexKeyTextBox.Focused && hexKeyTextBox.Text != currentWifiSettings.EncryptionKey)
			{
				SubmitHexKeyChanged(hexKeyTextBox);
			}

			// The address fields are compared with the WiFi values even when Ethernet is in use.
			// The Submit method then compares again against the adapter it picks, so an unchanged
			// Ethernet value is still not submitted.
			if (subnetMaskedTextBox.ContainsFocus && !currentWifiSettings.SubnetMask.Equals(subnetMaskedTextBox.Text))
			{
				SubmitSubnetMaskChanged(subnetMaskedTextBox);
			}
			if (defaultGatewayMaskedTextBox.ContainsFocus && !currentWifiSettings.DefaultGateway.Equals(defaultGatewayMaskedTextBox.Text))
			{
				SubmitDefaultGatewayChanged(defaultGatewayMaskedTextBox);
			}


			if (dNSMaskedTextBox.ContainsFocus && !currentWifiSettings.DNS.Equals(dNSMaskedTextBox.Text))
			{
				SubmitDNSChanged(dNSMaskedTextBox);
			}
		}
    #endregion
    #endregion
    
    #region Private / Protected Data
    /// <summary>
    /// True until the first refresh. RefreshControls, the change handler and the combo reverts
    /// clear it briefly, and Reset leaves it false until the next RefreshPage.
    /// </summary>
    private bool submit = true;
  
    #endregion

  }
}
