/*
 * Holds a control panel's Wi-Fi and network configuration and saves and loads it as XML. Most
 * getters check the parent first: when it is a ControlPanelSettings with InheritFromSolution set,
 * they return the solution-level WifiSettings value instead of the local field, while setters
 * always write the local field. A bit-flag state records which required values are empty; the SSID
 * and address setters keep it current, and Valid and ValidityReason read it. ReadXml assigns
 * through the property setters, so clamping and flag updates also apply to loaded values, and
 * WriteXml emits the element names that ReadXml expects.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Zentevik.Pronto.Editor.CFInterfaces;
using System.Xml.Schema;
using System.Net.Sockets;
using System.Collections;


namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Implements IXmlSerializable by hand, so the XmlSerializer calls ReadXml and WriteXml instead
	/// of reflecting over the public properties.
	/// </summary>
	public class WifiSettings : ICfWifiSettings, IXmlSerializable
	{
		/// <summary>
		/// Upper bound for RescanInterval; the setter stores any larger value as this one.
		/// </summary>
		private readonly uint MAX_RESCANINTERVAL = 5940;

		#region Fields
		/// <summary>
		/// Each member except Valid is its own bit, so several missing values can be recorded at
		/// once; Valid is 0, the value with no bits set.
		/// </summary>
		[Flags]
		public enum WifiSettingsStateFlags : short
		{
			Valid              = 0,
			SSIDNotSet		   = 1,
			IPAddressNotSet    = 2,
			SubNetMaskNotSet   = 4,
			DefaultGatewayNotSet = 8,
			DNSNotSet          = 16
		}

		private bool enabled;
		private WifiTimeout timeout;
		private string ssid;
		private int  channel;
		private WifiMode mode;
		private WifiEncryption encryption;
		private WifiEncryptionKeyType encryptionType;
		private string encryptionKey;
		private IPConfiguration ipconfig;
		private string ipaddress;
		private string subnetMask;
		private string defaultGateway;
		private string dns;

		/// <summary>
		/// Starts at 0 (Valid) because no constructor sets it. Only SetState and ResetState change
		/// it.
		/// </summary>
		private WifiSettingsStateFlags wifisettingsstate;

		private WifiRoamingMode wifiRoamingMode;
		private WifiChannelSelectionMode wifiChannelSelectionMode;
		/// <summary>
		/// Indexed by channel number minus one. ReadXml only sets bits 0 to 13, and WriteXml turns
		/// each set bit back into a one-based channel number.
		/// </summary>
		private BitArray wifiBitmask;
		/// <summary>
		/// Only written through the RescanInterval setter, which clamps it, so it never exceeds
		/// MAX_RESCANINTERVAL.
		/// </summary>
		private UInt32 rescanInterval;

		/// <summary>
		/// Drives inheritance. Only a ControlPanelSettings parent enables it; any other object, or
		/// null, makes every getter return its local field.
		/// </summary>
		private object parent;
		#endregion

		#region Construction
		/// <summary>
		/// Most defaults go straight into the fields and bypass the setters, so no state flag is
		/// set yet. DHCP is the default, so the address flags are not needed.
		/// </summary>
		public WifiSettings(object parent)
		{
			enabled = true;
			timeout = WifiTimeout.OneHour;
			// The default SSID is a localized resource string.
			ssid = Program.RM.GetString("SSID");
			channel = 1;
			mode = WifiMode.Adhoc;
			encryption = WifiEncryption.Off;
			encryptionType = WifiEncryptionKeyType.PassPhrase;
			encryptionKey = "";
			ipconfig = IPConfiguration.DHCP;
			ipaddress = "0.0.0.0";
			subnetMask = "255.255.255.0";
			defaultGateway = "0.0.0.0";
			dns = "0.0.0.0";

			// These go through the property setters. For RescanInterval this passes 0 through the
			// clamp.
			RoamingMode = WifiRoamingMode.Default;
			ChannelSelectionMode = WifiChannelSelectionMode.Automatic;
			// 16 bits, all false, so no channel is selected at first.
			WifiBitmask = new BitArray(16);
			RescanInterval = 0;

			Parent = parent;
		}

		/// <summary>
		/// Reads each value through the other object's getters, so if that object inherits from the
		/// solution, the copy receives the solution's values. Parent stays null here, so the copy
		/// never inherits and always returns the values captured here.
		/// </summary>
		public WifiSettings(WifiSettings other)
		{
			enabled = other.Enabled;
			timeout = other.Timeout;
			ssid = other.SSID;
			channel = other.Channel;
			mode = other.Mode;
			encryption = other.Encryption;
			encryptionType = other.EncryptionKeyType;
			encryptionKey = other.EncryptionKey;
			ipconfig = other.IPConfiguration;
			ipaddress = other.IPAddress;
			subnetMask = other.SubnetMask;
			defaultGateway = other.DefaultGateway;
			dns = other.DNS;
			RoamingMode = other.RoamingMode;
			ChannelSelectionMode = other.ChannelSelectionMode;
			// BitArray is a reference type, so this assignment makes both objects refer to the
			// same bit array.
			WifiBitmask = other.WifiBitmask;
			RescanInterval = other.RescanInterval;
		}
		#endregion

		#region Properties

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		public WifiTimeout Timeout
		{
			get { 
				// The same inheritance check appears in most getters below. A parent that is not a
				// ControlPanelSettings falls through to the local field.
				if (InheritFromSolution) {

					ControlPanelSettings pnlsettings = parent as ControlPanelSettings;
					if (pnlsettings != null) {
						return pnlsettings.GetSolutionControlPanelSettings().WifiSettings.Timeout;
					}

				}
				return timeout; }
			set { timeout = value; }
		}

		public string SSID
		{
			get { 
				if (InheritFromSolution) {

					ControlPanelSettings pnlsettings = parent as ControlPanelSettings;
					if (pnlsettings != null) {
						return pnlsettings.GetSolutionControlPanelSettings().WifiSettings.SSID;
					}

				}
				return ssid; }
			// An empty or null SSID sets SSIDNotSet, and any other value clears it. The flag
			// tracks the assigned value, not the inherited one.
			set { ssid = value;  
				  if (string.IsNullOrEmpty(ssid)) SetState(WifiSettingsStateFlags.SSIDNotSet); else ResetState(WifiSettingsStateFlags.SSIDNotSet); }
		}

		public int Channel
		{
			get { 
				if (InheritFromSolution) {

					ControlPanelSettings pnlsettings = parent as ControlPanelSettings;
					if (pnlsettings != null) {
						return pnlsettings.GetSolutionControlPanelSettings().WifiSettings.Channel;
					}

				}
				return channel; }
			set { channel = value;  }
		}

		public WifiMode Mode
		{
			get { 
				if (InheritFromSolution) {

					ControlPanelSettings pnlsettings = parent as ControlPanelSettings;
					if (pnlsettings != null) {
						return pnlsettings.GetSolutionControlPanelSettings().WifiSettings.Mode;
					}

				}
				
				return mode; }
			set { mode = value; }
		}

		public WifiEncryption Encryption
		{
			get { 
				if (InheritFromSolution) {

					ControlPanelSettings pnlsettings = parent as ControlPanelSettings;
					if (pnlsettings != null) {
						return pnlsettings.GetSolutionControlPanelSettings().WifiSettings.Encryption;
					}

				}
				return encryption; }
			set { encryption = value; }
		}

		public WifiEncryptionKeyType EncryptionKeyType
		{
			get { 
				if (InheritFromSolution) {

					ControlPanelSettings pnlsettings = parent as ControlPanelSettings;
					if (pnlsettings != null) {
						return pnlsettings.GetSolutionControlPanelSettings().WifiSettings.EncryptionKeyType;
					}

				}
				return encryptionType; }
			set { encryptionType = value; }
		}

		public string EncryptionKey
		{
			get { 
				if (InheritFromSolution) {

					ControlPanelSettings pnlsettings = parent as ControlPanelSettings;
					if (pnlsettings != null) {
						return pnlsettings.GetSolutionControlPanelSettings().WifiSettings.EncryptionKey;
					}

				}
				return encryptionKey; }
			set { encryptionKey = value; }
		}

		public IPConfiguration IPConfiguration
		{
			get { 
				if (InheritFromSolution) {

					ControlPanelSettings pnlsettings = parent as ControlPanelSettings;
					if (pnlsettings != null) {
						return pnlsettings.GetSolutionControlPanelSettings().WifiSettings.IPConfiguration;
					}
				
				}
				return ipconfig; }
			// Flags are recomputed when switching to FixedIP. Switching to DHCP clears the
			// address flags, since DHCP needs no fixed addresses.
			set { ipconfig = value; 
				// The four checks read through the getters, so while inheriting they test the
				// solution's subnet, gateway and DNS. IPAddress has no inheritance branch, so it
				// always tests the local address.
				if (ipconfig == IPConfiguration.FixedIP)
				{
					if (string.IsNullOrEmpty(IPAddress))
						SetState(WifiSettingsStateFlags.IPAddressNotSet); else ResetState(WifiSettingsStateFlags.IPAddressNotSet); 
					if (string.IsNullOrEmpty(SubnetMask))
						SetState(WifiSettingsStateFlags.SubNetMaskNotSet); else ResetState(WifiSettingsStateFlags.SubNetMaskNotSet); 
					if (string.IsNullOrEmpty(DefaultGateway))
						SetState(WifiSettingsStateFlags.DefaultGatewayNotSet); else ResetState(WifiSettingsStateFlags.DefaultGatewayNotSet); 
					if (string.IsNullOrEmpty(DNS))
						SetState(WifiSettingsStateFlags.DNSNotSet); else ResetState(WifiSettingsStateFlags.DNSNotSet); 
				}
				else
					ResetState(WifiSettingsStateFlags.IPAddressNotSet | WifiSettingsStateFlags.SubNetMaskNotSet | WifiSettingsStateFlags.DefaultGatewayNotSet | WifiSettingsStateFlags.DNSNotSet);
			}
		}

		/// <summary>
		/// Unlike most neighbouring properties, this getter never consults the solution settings.
		/// </summary>
		public string IPAddress
		{
			get { return ipaddress; }
			set { ipaddress = value;
				  // The flag is only updated under FixedIP. Under DHCP, an empty address leaves
				  // the flags alone, and a later switch to FixedIP recomputes them.
				  if (ipconfig == IPConfiguration.FixedIP) { if (string.IsNullOrEmpty(ipaddress)) SetState(WifiSettingsStateFlags.IPAddressNotSet); else ResetState(WifiSettingsStateFlags.IPAddressNotSet); } }
		}

		public string SubnetMask
		{
			get { 
				if (InheritFromSolution) {

					ControlPanelSettings pnlsettings = parent as ControlPanelSettings;
					if (pnlsettings != null) {
						return pnlsettings.GetSolutionControlPanelSettings().WifiSettings.SubnetMask;
					}

				}
				return subnetMask; }
			set { subnetMask = value;  
				  if (ipconfig == IPConfiguration.FixedIP) { if (string.IsNullOrEmpty(subnetMask)) SetState(WifiSettingsStateFlags.SubNetMaskNotSet); else ResetState(WifiSettingsStateFlags.SubNetMaskNotSet); } }
		}

		public string DefaultGateway
		{
			get { 
				if (InheritFromSolution) {

					ControlPanelSettings pnlsettings = parent as ControlPanelSettings;
					if (pnlsettings != null) {
						return pnlsettings.GetSolutionControlPanelSettings().WifiSettings.DefaultGateway;
					}

				}
				return defaultGateway; }
			set { defaultGateway = value;  
				  if (ipconfig == IPConfiguration.FixedIP) { if (string.IsNullOrEmpty(defaultGateway)) SetState(WifiSettingsStateFlags.DefaultGatewayNotSet); else ResetState(WifiSettingsStateFlags.DefaultGatewayNotSet); } }
		}

		public string DNS
		{
			get { 
				if (InheritFromSolution) {

					ControlPanelSettings pnlsettings = parent as ControlPanelSettings;
					if (pnlsettings != null) {
						return pnlsettings.GetSolutionControlPanelSettings().WifiSettings.DNS;
					}

				}
				return dns; }
			set { dns = value;  
				  if (ipconfig == IPConfiguration.FixedIP) { if (string.IsNullOrEmpty(dns)) SetState(WifiSettingsStateFlags.DNSNotSet); else ResetState(WifiSettingsStateFlags.DNSNotSet); } }
		}

		//Added new members and properties for roaming
		public WifiRoamingMode RoamingMode
		{
			get { 
				if (InheritFromSolution) {

					ControlPanelSettings pnlsettings = parent as ControlPanelSettings;
					if (pnlsettings != null) {
						return pnlsettings.GetSolutionControlPanelSettings().WifiSettings.RoamingMode;
					}

				}
				return wifiRoamingMode; }
			set { wifiRoamingMode = value; }
		}

		public WifiChannelSelectionMode ChannelSelectionMode
		{
			get { 
				if (InheritFromSolution) {

					ControlPanelSettings pnlsettings = parent as ControlPanelSettings;
					if (pnlsettings != null) {
						return pnlsettings.GetSolutionControlPanelSettings().WifiSettings.ChannelSelectionMode;
					}

				}
				return wifiChannelSelectionMode; }
			set { wifiChannelSelectionMode = value; }
		}

		/// <summary>
		/// The getter returns the stored BitArray itself, so a caller that changes its bits changes
		/// this object's mask.
		/// </summary>
		public BitArray WifiBitmask
		{
			get { 
				if (InheritFromSolution) {
					ControlPanelSettings pnlsettings = parent as ControlPanelSettings;
					if (pnlsettings != null) {
						return pnlsettings.GetSolutionControlPanelSettings().WifiSettings.WifiBitmask;
					}

				}
				return wifiBitmask; }
			set { wifiBitmask = value; }
		}

		public UInt32 RescanInterval
		{
			get { 
				if (InheritFromSolution) {

					ControlPanelSettings pnlsettings = parent as ControlPanelSettings;
					if (pnlsettings != null) {
						return pnlsettings.GetSolutionControlPanelSettings().WifiSettings.RescanInterval;
					}

				}
				return rescanInterval; }
			// Example: assigning 6000 stores 5940, while assigning 300 stores 300. A uint cannot
			// be negative, so no lower clamp is needed.
			set { 
				//check max value for RescanInterval
				if (value > MAX_RESCANINTERVAL){
					rescanInterval = MAX_RESCANINTERVAL;
				}
				else{
					rescanInterval = value;
				}
			}
		}

		/// <summary>
		/// A derived, read-only value. A rescan interval of 0 maps to WhenConnectivityLost and any
		/// other value maps to TimeOut; with 300 the result is TimeOut.
		/// </summary>
		public WifiScanStrategy ScanStrategy
		{
			get { 
				if (InheritFromSolution) {

					ControlPanelSettings pnlsettings = parent as ControlPanelSettings;
					if (pnlsettings != null) {
						return pnlsettings.GetSolutionControlPanelSettings().WifiSettings.ScanStrategy;
					}

				}
				
				if (this.RescanInterval == 0) 
					return WifiScanStrategy.WhenConnectivityLost;
				else
					return WifiScanStrategy.TimeOut; }
		}



		/// <summary>
		/// Checks only the four address flags. SSIDNotSet is reported by ValidityReason but does
		/// not affect this result.
		/// </summary>
		public bool Valid { get { return !IPAddressNotSet && !DefaultGatewayNotSet && !SubNetMaskNotSet && !DNSNotSet ? true : false; } }

		/// <summary>
		/// Tests the flags in a fixed order and returns the message for the first one set. With
		/// both SSIDNotSet and DNSNotSet set, only the SSID message is returned. With no flags set,
		/// it returns an empty string.
		/// </summary>
		public string ValidityReason
		{
			get {
				if (SSIDNotSet) return GetValidityReason(WifiSettingsStateFlags.SSIDNotSet);
				if (IPAddressNotSet) return GetValidityReason(WifiSettingsStateFlags.IPAddressNotSet);
				if (SubNetMaskNotSet) return GetValidityReason(WifiSettingsStateFlags.SubNetMaskNotSet);
				if (DefaultGatewayNotSet) return GetValidityReason(WifiSettingsStateFlags.DefaultGatewayNotSet);
				if (DNSNotSet) return GetValidityReason(WifiSettingsStateFlags.DNSNotSet);
				return "";
			}
		}

		/// <summary>
		/// Expects exactly one flag. A combined value or Valid matches no case and yields an empty
		/// string.
		/// </summary>
		private string GetValidityReason(WifiSettingsStateFlags state)
		{
			switch (state)
			{
				case WifiSettingsStateFlags.DefaultGatewayNotSet: return Program.RM.GetString("Warning_WifiSettings_DefaultGatewayNotSet");
				case WifiSettingsStateFlags.DNSNotSet: return Program.RM.GetString("Warning_WifiSettings_DNSNotSet");
				case WifiSettingsStateFlags.IPAddressNotSet: return Program.RM.GetString("Warning_WifiSettings_IPAddressNotSet");
				case WifiSettingsStateFlags.SSIDNotSet: return Program.RM.GetString("Warning_WifiSettings_SSIDNotSet");
				case WifiSettingsStateFlags.SubNetMaskNotSet: return Program.RM.GetString("Warning_WifiSettings_SubNetMaskNotSet");
			}
			return "";
		}

		/// <summary>
		/// ORs the given bits into the state. Bits that are already set stay set.
		/// </summary>
		private void SetState(WifiSettingsStateFlags more)
		{
			WifiSettingsStateFlags state = wifisettingsstate;
			state |= more;
			if (wifisettingsstate != state) wifisettingsstate = state;
		}

		/// <summary>
		/// Clears only the given bits. Example: with state 6 (IPAddressNotSet and
		/// SubNetMaskNotSet), clearing IPAddressNotSet leaves 4.
		/// </summary>
		private void ResetState(WifiSettingsStateFlags less)
		{
			WifiSettingsStateFlags state = wifisettingsstate;
			state &= ~less;
			if (wifisettingsstate != state) wifisettingsstate = state;
		}

		/// <summary>
		/// Each helper tests one bit, whatever the other bits hold.
		/// </summary>
		private bool SSIDNotSet { get { return (wifisettingsstate & WifiSettingsStateFlags.SSIDNotSet) == WifiSettingsStateFlags.SSIDNotSet; } }
		private bool IPAddressNotSet { get { return (wifisettingsstate & WifiSettingsStateFlags.IPAddressNotSet) == WifiSettingsStateFlags.IPAddressNotSet; } }
		private bool SubNetMaskNotSet { get { return (wifisettingsstate & WifiSettingsStateFlags.SubNetMaskNotSet) == WifiSettingsStateFlags.SubNetMaskNotSet; } }
		private bool DefaultGatewayNotSet { get { return (wifisettingsstate & WifiSettingsStateFlags.DefaultGatewayNotSet) == WifiSettingsStateFlags.DefaultGatewayNotSet; } }
		private bool DNSNotSet { get { return (wifisettingsstate & WifiSettingsStateFlags.DNSNotSet) == WifiSettingsStateFlags.DNSNotSet; } }
		#endregion

		#region IXmlSerializable Members
		public XmlSchema GetSchema() { return null; }

		/// <summary>
		/// Reads elements in any order until the WiFiSettings end tag or the end of input. Elements
		/// it does not recognise are skipped. Values missing from the XML keep what the object
		/// already held, because nothing is reset first.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{ 
			// A self-closing WiFiSettings element holds no children, so every value stays as it
			// was.
			if (reader.IsEmptyElement)
				return;

			// Each branch leaves the reader on a node inside its element, and the Read at the
			// bottom moves on. The loop ends only at the WiFiSettings end tag or when Read reports
			// the end of input.
			while (true)
			{
				if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Enabled"))
				{
					// Only the exact text "false" disables the settings. Any other text, including
					// "False", enables them.
					if (ReadElement(reader)) { string value = reader.Value; if (value == "false") Enabled = false; else Enabled = true; }
				}
				else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("TimeOut"))
				{
					// int.Parse throws on non-numeric text, and the exception leaves ReadXml.
					// RescanInterval instead falls back to 0.
					if (ReadElement(reader)) Timeout = (WifiTimeout)int.Parse(reader.Value);
				}
				else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("SSID"))
				{
					if (ReadElement(reader)) { SSID = reader.Value; }
				}
				else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Channel"))
				{
					if (ReadElement(reader)) { Channel = XmlConvert.ToInt32(reader.Value); }
				}
				else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Roaming"))
				{
					// A nested loop over the Roaming children that stops at the Roaming end tag.
					// Any Strategy or ChannelSelectionMode text that Enum.Parse rejects becomes
					// Default or Automatic.
					if (!reader.IsEmptyElement)
					while (true)
					{
						//WifiRoamingMode 
						if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Strategy"))
						{
							WifiRoamingMode roammode;
							if (ReadElement(reader)) 
							{
								try{
										roammode = (WifiRoamingMode)Enum.Parse(typeof(WifiRoamingMode), reader.Value); 
										}
								catch{roammode = WifiRoamingMode.Default;}
								
								RoamingMode = roammode;
							}
						}
						//WifiChannelSelectionMode
						else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ChannelSelectionMode"))
						{
							WifiChannelSelectionMode chselect;
							if (ReadElement(reader)) 
							{
								try{
										chselect = (WifiChannelSelectionMode)Enum.Parse(typeof(WifiChannelSelectionMode), reader.Value); 
									}
								catch{chselect = WifiChannelSelectionMode.Automatic;}
								
								ChannelSelectionMode = chselect;
							}
						}
						//WifiBitmask
						else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("WiFiChannels"))
						{
							if (ReadElement(reader)) 
							{
								// The new mask has the current mask's length, so it stays 16 bits
								// after a constructor-built object. Channels missing from the list
								// stay false.
								BitArray bm = new BitArray(WifiBitmask.Count); //all FALSE
								// Example: "1,6,11" sets bits 0, 5 and 10.
								string[] chArr = reader.Value.Split(new char[] { ',' });
								foreach (string s in chArr)
								{
									try
									{
										// A token that Convert rejects, such as "x" or "-3",
										// throws and is skipped by the catch. "0" gives index -1
										// and "15" gives index 14, and the range check drops both.
										int index = Convert.ToUInt16(s)-1;
										if (index >= 0 && index <= 13)
											bm[index] = true;
									}
									catch{/*ignore any misformatting*/}
								}
								WifiBitmask = bm;
							}
						}
						//end
						else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Roaming"))
							break;
						// Leaves the Roaming loop if the input ends before its end tag, so the
						// outer loop then ends as well.
						if (!reader.Read())
							break;
					}
				}
				else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("RescanInterval"))
				{
					if (ReadElement(reader)) 
					{
						UInt32 interval;
						// A value that is not a valid unsigned number becomes 0, which selects the
						// WhenConnectivityLost scan strategy. The setter clamps values above 5940.
						try { interval = Convert.ToUInt32(reader.Value); }
						catch { interval = 0;}
						RescanInterval = interval;
					}
				}
				
				
				else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Mode"))
				{
					// The text must match exactly; unknown text leaves Mode unchanged. Encryption
					// below follows the same rule.
					if (ReadElement(reader)) { string value = reader.Value; if (value == "AdHoc") Mode = WifiMode.Adhoc; else if (value == "Managed") Mode = WifiMode.Managed; }
				}
				else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Encryption"))
				{
					if (ReadElement(reader)) { string value = reader.Value; if (value == "Off") Encryption = WifiEncryption.Off; else if (value == "WEP128") Encryption = WifiEncryption.WEP128; else if (value == "WEP64") Encryption = WifiEncryption.WEP64; else if (value == "WPA") Encryption = WifiEncryption.WPA; }
				}
				else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PassKey"))
				{
					// The element name decides the key type, and the type is set even when the
					// element is empty, in which case the key keeps its old value.
					EncryptionKeyType = WifiEncryptionKeyType.HexKey;
					if (ReadElement(reader)) { EncryptionKey = reader.Value; }
				}
				else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PassPhrase"))
				{
					EncryptionKeyType = WifiEncryptionKeyType.PassPhrase;
					if (ReadElement(reader)) { EncryptionKey = reader.Value; }
				}


				else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("IPConfiguration"))
				{
					// Whichever of FixedIP or DHCP appears last decides IPConfiguration.
					if (!reader.IsEmptyElement)
					while (true)
					{
						if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("FixedIP"))
						{
							// Switching to FixedIP first recomputes all four address flags from
							// the current values. Each Address, NetMask, Gateway or DNS child then
							// updates its own flag through its setter.
							IPConfiguration = IPConfiguration.FixedIP;
							// A self-closing FixedIP element sets the mode but loads no addresses,
							// so the flags reflect the values already held.
							if (!reader.IsEmptyElement)
							while (true)
							{
								if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Address"))
								{
									if (ReadElement(reader)) { IPAddress = reader.Value; }
								}
								else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("NetMask"))
								{
									if (ReadElement(reader)) { SubnetMask = reader.Value; }
								}
								else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Gateway"))
								{
									if (ReadElement(reader)) { DefaultGateway = reader.Value; }
								}
								else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("DNS"))
								{
									if (ReadElement(reader)) { DNS = reader.Value; }
								}
								else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("FixedIP"))
									break;
								if (!reader.Read())
									break;
							}
						}
						else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("DHCP"))
						{
							// Clears all four address flags through the setter. The stored address
							// strings are kept.
							IPConfiguration = IPConfiguration.DHCP;
						}
						else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("IPConfiguration"))
							break;
						if (!reader.Read())
							break;
					}
				}
				else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("WiFiSettings"))
					break;
				// False only at the end of input, which ends the read even without a WiFiSettings
				// end tag.
				if (!reader.Read())
					break;
			}
		}

		/// <summary>
		/// Writes values through the getters, so inherited settings are saved as the solution's
		/// values. The caller writes the enclosing WiFiSettings element.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			if (Enabled) writer.WriteElementString("Enabled", "true"); else writer.WriteElementString("Enabled", "false");
			writer.WriteElementString("TimeOut", ((int)Timeout).ToString());
			writer.WriteElementString("SSID", SSID);
			writer.WriteElementString("Channel", Channel.ToString());
			switch (Mode)
			{
				case WifiMode.Adhoc: writer.WriteElementString("Mode", "AdHoc"); break;
				case WifiMode.Managed: writer.WriteElementString("Mode", "Managed"); break;
			}
			//write roaming element
			writer.WriteStartElement("Roaming");			
			// Strategy is always written. ChannelSelectionMode is written only for a non-Default
			// roaming mode, and the channel list only when selection is also not Automatic, so
			// ReadXml keeps its current values for whatever is left out.
			writer.WriteElementString("Strategy", RoamingMode.ToString());
			if ((RoamingMode != WifiRoamingMode.Default))
			{
				writer.WriteElementString("ChannelSelectionMode", ChannelSelectionMode.ToString());
				if (ChannelSelectionMode != WifiChannelSelectionMode.Automatic)
				{
					//contain WiFi channel bitmask
					writer.WriteStartElement("WiFiChannels");
					StringBuilder sb = new StringBuilder();
					// Example: bits 0, 5 and 10 set produce "1,6,11,", and the trailing comma is
					// then removed. An empty mask writes an empty WiFiChannels element.
					for (int ch = 0; ch < WifiBitmask.Count; ch++)
					{
						if (WifiBitmask[ch])
						{
							sb.Append(ch + 1).Append(",");
						}
					}
					if (sb.Length > 0)
						sb.Remove(sb.Length - 1, 1);
					writer.WriteString(sb.ToString());
					writer.WriteEndElement();
				}
			}
			
			writer.WriteEndElement();
			// Written after the Roaming element closes, so it sits beside Roaming, not inside it.
			writer.WriteElementString("RescanInterval", 
				string.Format("{0}", RescanInterval));			
			switch (Encryption)
			{
				case WifiEncryption.Off: writer.WriteElementString("Encryption", "Off"); break;
				case WifiEncryption.WEP64: writer.WriteElementString("Encryption", "WEP64"); break;
				case WifiEncryption.WEP128: writer.WriteElementString("Encryption", "WEP128"); break;
				case WifiEncryption.WPA: writer.WriteElementString("Encryption", "WPA"); break;
			}
			// The key type picks the element name, and ReadXml uses that name to restore the type.
			switch (EncryptionKeyType)
			{
				case WifiEncryptionKeyType.HexKey: writer.WriteElementString("PassKey", EncryptionKey); break;
				case WifiEncryptionKeyType.PassPhrase: writer.WriteElementString("PassPhrase", EncryptionKey); break;
			}

			// DHCP writes an empty marker element. FixedIP writes the four addresses under it, in
			// the same names ReadXml looks for.
			writer.WriteStartElement("IPConfiguration");
			switch (IPConfiguration)
			{
				case IPConfiguration.DHCP: writer.WriteElementString("DHCP", ""); break;
				case IPConfiguration.FixedIP:
					writer.WriteStartElement("FixedIP");
					writer.WriteElementString("Address", IPAddress);
					writer.WriteElementString("NetMask", SubnetMask);
					writer.WriteElementString("Gateway", DefaultGateway);
					writer.WriteElementString("DNS", DNS);
					writer.WriteEndElement();
					break;
			}
			writer.WriteEndElement();
		}
		#endregion

		public object Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		/// <summary>
		/// True only when the parent is a ControlPanelSettings whose own InheritFromSolution flag
		/// is set.
		/// </summary>
		private bool InheritFromSolution {
			get {
				
				if (this.parent == null) return false;
				ControlPanelSettings cpsettings = this.parent as ControlPanelSettings;
				if (cpsettings == null) return false;
				return cpsettings.InheritFromSolution;
			}
		}

		/// <summary>
		/// Returns false for a self-closing element, so the caller leaves the property unchanged.
		/// Otherwise it moves one node forward and returns true. For a simple element that node is
		/// the text, so reader.Value is the content; for an empty pair of tags it is the end tag,
		/// whose Value is empty.
		/// </summary>
		private bool ReadElement(XmlReader reader)
		{
			if (reader.IsEmptyElement)
				return false;
			if (!reader.Read())
				return false;
			return true;
		}
	}
}
