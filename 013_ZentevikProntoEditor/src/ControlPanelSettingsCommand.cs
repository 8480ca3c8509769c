/*
 * Gives undo and redo to single control panel setting changes by swapping one stored value with
 * the live setting. Each derived constructor writes the requested value into one protected field
 * and passes the one change flag naming that setting to this base class. Execute builds change
 * event arguments from that flag, and for each setting it reports as changed, puts the field's
 * value into the settings and keeps the previous value in the field. Undo and Redo just call
 * Execute again, so every call reverses the one before it, and a single notification carrying the
 * flag follows when Notify is set.
 */
using System;
using System.Collections;
using System.Drawing;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Abstract base class for commands manipulating control panel settings
    /// </summary>
    public abstract class ControlPanelSettingsCommand : Command
    {
        /// <summary>
        /// Settings being edited; Dispose sets it to null, so Execute must not run after disposal.
        /// </summary>
        private ControlPanelSettings controlPanelSettings;
        /// <summary>
        /// Flags passed to the event arguments; they decide which swap blocks in Execute run.
        /// </summary>
        private ControlPanelSettingsChangeEventArgs.ChangeFlags change;

        /// <summary>
        /// Each protected field below holds the value to apply next and, after Execute, the value
        /// it replaced; derived constructors set only the one their flag selects.
        /// </summary>
        protected string projectName;
        protected ControlPanelTimeFormat timeFormat;
        protected ControlPanelTimeZone timeZone;
        protected bool daylightSaving;
        protected NetworkOption networkOption;
        protected WifiTimeout wifiTimeout;
        protected string ssid;
        protected int channel;
        protected WifiMode mode;
        protected WifiEncryption encryption;
        protected WifiEncryptionKeyType encryptionKeyType;
        protected string encryptionKey;
        /// <summary>
        /// Wi-Fi address fields; the ethernet-prefixed fields below hold the matching Ethernet
        /// values so the two networks are kept apart.
        /// </summary>
        protected IPConfiguration ipconfig;
        protected string ipaddress;
        protected string subnetMask;
        protected string defaultGateway;
        protected string dNS;
        protected IPConfiguration ethernetIpConfig;
        protected string ethernetIpAddress;
        protected string ethernetSubnetMask;
        protected string ethernetDefaultGateway;
        protected string ethernetDNS;
        protected ControlPanelLanguage language;
        protected bool pickupSensorState;
        protected AnimationMode animationMode;
        protected ControlPanelVolume generalVol;
        protected ControlPanelVolume buttonVol;
        protected uint lcdTimeout;
        protected ControlPanelBrightness brightness;
        protected uint keyBacklightTimeout;
        protected KeyBehaviour firmKeyBehaviour;
        protected KeyBehaviour cursorKeyBehaviour;
        protected Point scrollAreaTop;
        protected Point scrollAreaBottom;
        protected WifiRoamingMode roamingMode;
        protected WifiChannelSelectionMode channelSelectionMode;
        /// <summary>
        /// Roaming channel mask, swapped together with roaming mode, channel selection mode and
        /// rescan interval as one group.
        /// </summary>
        protected BitArray roamingChannels;
        protected uint rescanInterval;
        protected ControlPanelAutoDim autoDim;

        /// <summary>Constructor</summary>
        public ControlPanelSettingsCommand(ControlPanelSettings controlPanelSettings,
            ControlPanelSettingsChangeEventArgs.ChangeFlags change)
        {
            // The settings and flag are fixed for the command's lifetime; derived classes add the
            // new value afterward.
            this.controlPanelSettings = controlPanelSettings;
            this.change = change;

            // Generic description; several derived constructors replace it with a network-specific
            // one after this base constructor has run.
            description = Program.RM.GetString("CommandControlPanelSettingsDescription");
        }

        /// <summary>Release resources</summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Only the reference is dropped; the settings object itself is not disposed here.
                controlPanelSettings = null;

                base.Dispose(disposing);
                disposed = true;
            }
        }

        /// <summary>
        /// Executes/redoes the command
        /// </summary>
        /// <param name="initiator">Type of the command initiator (for debugging only)</param>
        /// <returns>true on success, false when failed</returns>
        public override bool Execute(object initiator)
        {
            // Built from the stored flag on every call, so each Execute runs the same swap blocks
            // as the first one.
            ControlPanelSettingsChangeEventArgs arg =
                new ControlPanelSettingsChangeEventArgs(change);

            // Pattern for every block below: read the live value, write the stored one, keep the
            // old one in the field. Example: name "Old" live, field "New"; Execute leaves "New"
            // live and "Old" in the field, and Undo swaps them back.
            if (arg.ProjectNameChanged)
            {
                string temp = controlPanelSettings.ProjectName;
                controlPanelSettings.ProjectName = projectName;
                projectName = temp;
            }

            if (arg.TimeFormatChanged)
            {
                ControlPanelTimeFormat temp = controlPanelSettings.TimeFormat;
                controlPanelSettings.TimeFormat = timeFormat;
                timeFormat = temp;
            }

            if (arg.TimeZoneChanged)
            {
                ControlPanelTimeZone temp = controlPanelSettings.TimeZone;
                controlPanelSettings.TimeZone = timeZone;
                timeZone = temp;
            }

            if (arg.DayLightSavingChanged)
            {
                bool temp = controlPanelSettings.DayLightSaving;
                controlPanelSettings.DayLightSaving = daylightSaving;
                daylightSaving = temp;
            }

            // Unlike the other settings, the requested network option is checked against what the
            // active project's device supports before it is applied.
            if (arg.NetworkOptionChanged)
            {
                NetworkOption temp = controlPanelSettings.NetworkOption;
                // Specs come from the active project's Pronto type at execution time, not from
                // when the command was created.
                IDeviceSpecs deviceSpecs = DeviceSpecManager.GetDeviceSpecs(SolutionManager.Instance.ActiveProject.ProntoType);
                // Example: live option Wireless, requested Ethernet, device without Ethernet; the
                // live value stays Wireless and the field gets Wireless, so undo writes Wireless
                // again and nothing changes.
                if (networkOption == NetworkOption.Ethernet && !deviceSpecs.SupportsEthernet)
                {
                    // Ethernet is not supported by the device, keep the current option
                    controlPanelSettings.NetworkOption = temp;
                }
                else if (networkOption == NetworkOption.Wireless && !deviceSpecs.SupportsWLan)
                {
                    // Same rule for a wireless request on a device without WLAN: the current
                    // option is written back unchanged.
                    controlPanelSettings.NetworkOption = temp;
                }
                else
                {
                    controlPanelSettings.NetworkOption = networkOption;
                }
                // The previous option is kept whether or not the request was accepted, so a
                // rejected change reverses to the same value.
                networkOption = temp;
            }

            // Wi-Fi values live on the WifiSettings object of the settings rather than on the
            // settings object directly.
            if (arg.WifiTimeoutChanged)
            {
                WifiTimeout temp = controlPanelSettings.WifiSettings.Timeout;
                controlPanelSettings.WifiSettings.Timeout = wifiTimeout;
                wifiTimeout = temp;
            }

            if (arg.WifiSsidChanged)
            {
                string temp = controlPanelSettings.WifiSettings.SSID;
                controlPanelSettings.WifiSettings.SSID = ssid;
                ssid = temp;
            }

            if (arg.WifiChannelChanged)
            {
                int temp = controlPanelSettings.WifiSettings.Channel;
                controlPanelSettings.WifiSettings.Channel = channel;
                channel = temp;
            }

            if (arg.WifiModeChanged)
            {
                WifiMode temp = controlPanelSettings.WifiSettings.Mode;
                controlPanelSettings.WifiSettings.Mode = mode;
                mode = temp;
            }

            if (arg.WifiEncryptionChanged)
            {
                WifiEncryption temp = controlPanelSettings.WifiSettings.Encryption;
                controlPanelSettings.WifiSettings.Encryption = encryption;
                encryption = temp;
            }

            // Key type and key are swapped as a pair, so undoing a key type change also brings
            // back the key that was in place.
            if (arg.WifiEncryptionKeyTypeChanged)
            {
                WifiEncryptionKeyType temp = controlPanelSettings.WifiSettings.EncryptionKeyType;
                string tempKey = controlPanelSettings.WifiSettings.EncryptionKey;
                controlPanelSettings.WifiSettings.EncryptionKeyType = encryptionKeyType;
                controlPanelSettings.WifiSettings.EncryptionKey = encryptionKey;
                encryptionKey = tempKey;
                encryptionKeyType = temp;
            }

            // A key-only change swaps just the key; the key type is left as it is.
            if (arg.WifiEncryptionKeyChanged)
            {
                string temp = controlPanelSettings.WifiSettings.EncryptionKey;
                controlPanelSettings.WifiSettings.EncryptionKey = encryptionKey;
                encryptionKey = temp;
            }

            // The previous value is read from WifiSettings, while the new one is written through
            // the IPConfiguration property of the settings object itself.
            if (arg.WifiIPConfigurationChanged)
            {
                IPConfiguration temp = controlPanelSettings.WifiSettings.IPConfiguration;
                controlPanelSettings.IPConfiguration = ipconfig;
                ipconfig = temp;
            }

            // Reads the previous value from EthernetSettings and writes the new one through the
            // same IPConfiguration property of the settings used for Wi-Fi.
            if (arg.EthernetIPConfigurationChanged)
            {
                IPConfiguration temp = controlPanelSettings.EthernetSettings.IPConfiguration;
                controlPanelSettings.IPConfiguration = ethernetIpConfig;
                ethernetIpConfig = temp;
            }

            // Address, mask, gateway and DNS each come in a Wi-Fi and an Ethernet block; both read
            // from their own settings object and write through one property of the settings.
            if (arg.WifiIpAdressChanged)
            {
                string temp = controlPanelSettings.WifiSettings.IPAddress;
                controlPanelSettings.IPAddress = ipaddress;
                ipaddress = temp;
            }

            if (arg.EthernetIpAdressChanged)
            {
                string temp = controlPanelSettings.EthernetSettings.IPAddress;
                controlPanelSettings.IPAddress = ethernetIpAddress;
                ethernetIpAddress = temp;
            }

            if (arg.WifiSubnetMaskChanged)
            {
                string temp = controlPanelSettings.WifiSettings.SubnetMask;
                controlPanelSettings.SubnetMask = subnetMask;
                subnetMask = temp;
            }

            if (arg.EthernetSubnetMaskChanged)
            {
                string temp = controlPanelSettings.EthernetSettings.SubnetMask;
                controlPanelSettings.SubnetMask = ethernetSubnetMask;
                ethernetSubnetMask = temp;
            }

            if (arg.WifiDefaultGatewayChanged)
            {
                string temp = controlPanelSettings.WifiSettings.DefaultGateway;
                controlPanelSettings.DefaultGateway = defaultGateway;
                defaultGateway = temp;
            }

            if (arg.EthernetDefaultGatewayChanged)
            {
                string temp = controlPanelSettings.EthernetSettings.DefaultGateway;
                controlPanelSettings.DefaultGateway = ethernetDefaultGateway;
                ethernetDefaultGateway = temp;
            }

            if (arg.WifiDNSChanged)
            {
                string temp = controlPanelSettings.WifiSettings.DNS;
                controlPanelSettings.DNS = dNS;
                dNS = temp;
            }

            if (arg.EthernetDNSChanged)
            {
                string temp = controlPanelSettings.EthernetSettings.DNS;
                controlPanelSettings.DNS = ethernetDNS;
                ethernetDNS = temp;
            }

            // General settings from here on are read and written directly on the settings object.
            if (arg.LanguageChanged)
            {
                ControlPanelLanguage temp = controlPanelSettings.Language;
                controlPanelSettings.Language = language;
                language = temp;
            }

            if (arg.PickupSensorStateChanged)
            {
                bool temp = controlPanelSettings.PickupSensorState;
                controlPanelSettings.PickupSensorState = pickupSensorState;
                pickupSensorState = temp;
            }

            if (arg.AnimationModeChanged)
            {
                AnimationMode temp = controlPanelSettings.AnimationMode;
                controlPanelSettings.AnimationMode = animationMode;
                animationMode = temp;
            }

            if (arg.GeneralVolumeChanged)
            {
                ControlPanelVolume temp = controlPanelSettings.GeneralVolume;
                controlPanelSettings.GeneralVolume = generalVol;
                generalVol = temp;
            }

            if (arg.ButtonVolumeChanged)
            {
                ControlPanelVolume temp = controlPanelSettings.ButtonVolume;
                controlPanelSettings.ButtonVolume = buttonVol;
                buttonVol = temp;
            }

            // Timeout stored as an unsigned integer, swapped like the other values.
            if (arg.LcdTimeoutChanged)
            {
                uint temp = controlPanelSettings.LCDTimeout;
                controlPanelSettings.LCDTimeout = lcdTimeout;
                lcdTimeout = temp;
            }

            if (arg.LcdAutoDimChanged)
            {
                ControlPanelAutoDim temp = controlPanelSettings.AutoDim;
                controlPanelSettings.AutoDim = autoDim;
                autoDim = temp;
            }

            if (arg.BrightnessChanged)
            {
                ControlPanelBrightness temp = controlPanelSettings.LCDBrightness;
                controlPanelSettings.LCDBrightness = brightness;
                brightness = temp;
            }

            if (arg.KeyBacklightTimeoutChanged)
            {
                uint temp = controlPanelSettings.KeyBacklightTimeout;
                controlPanelSettings.KeyBacklightTimeout = keyBacklightTimeout;
                keyBacklightTimeout = temp;
            }

            if (arg.FirmKeyBehaviourChanged)
            {
                KeyBehaviour temp = controlPanelSettings.FirmKeyBehaviour;
                controlPanelSettings.FirmKeyBehaviour = firmKeyBehaviour;
                firmKeyBehaviour = temp;
            }

            if (arg.CursorKeyBehaviourChanged)
            {
                KeyBehaviour temp = controlPanelSettings.CursorKeyBehaviour;
                controlPanelSettings.CursorKeyBehaviour = cursorKeyBehaviour;
                cursorKeyBehaviour = temp;
            }

            // Bottom and top scroll area points are separate flags, so a command can swap either
            // one alone.
            if (arg.ScrollAreaBottomChanged)
            {
                Point temp = controlPanelSettings.ScrollAreaBottom;
                controlPanelSettings.ScrollAreaBottom = scrollAreaBottom;
                scrollAreaBottom = temp;
            }

            if (arg.ScrollAreaTopChanged)
            {
                Point temp = controlPanelSettings.ScrollAreaTop;
                controlPanelSettings.ScrollAreaTop = scrollAreaTop;
                scrollAreaTop = temp;
            }

            // All four advanced Wi-Fi values are read before any is written, so the group can be
            // swapped back in one later call.
            if (arg.AdvancedWifiChanged)
            {
                WifiRoamingMode modeTemp = controlPanelSettings.WifiSettings.RoamingMode;
                WifiChannelSelectionMode selectionModeTemp = controlPanelSettings.WifiSettings.ChannelSelectionMode;
                BitArray roamingChannelsTemp = controlPanelSettings.WifiSettings.WifiBitmask;
                uint rescanIntervalTemp = controlPanelSettings.WifiSettings.RescanInterval;

                // Written in this order: roaming mode, channel selection mode, channel mask,
                // rescan interval.
                controlPanelSettings.WifiSettings.RoamingMode = roamingMode;
                controlPanelSettings.WifiSettings.ChannelSelectionMode = channelSelectionMode;
                controlPanelSettings.WifiSettings.WifiBitmask = roamingChannels;
                controlPanelSettings.WifiSettings.RescanInterval = rescanInterval;

                roamingMode = modeTemp;
                channelSelectionMode = selectionModeTemp;
                roamingChannels = roamingChannelsTemp;
                rescanInterval = rescanIntervalTemp;
            }

            // The event arguments built at the start carry the flag to listeners; undo and redo
            // report the command itself as initiator.
            if (Notify)
            {
                arg.Initiator = initiator;
                controlPanelSettings.Notify(arg);
            }

            // Always returns true, so CommandManager.SubmitCommand always accepts these commands.
            return true;
        }

        /// <summary>
        /// Undoes the command
        /// </summary>
        /// <returns>true on success, false when failed</returns>
        public override bool Undo()
        {
            // Executing again swaps the stored value back into the settings.
            return Execute(this);
        }

        /// <summary>
        /// Redoes the command
        /// </summary>
        /// <returns>true on success, false when failed</returns>
        public override bool Redo()
        {
            // After an undo the field holds the requested value again, so the same swap reapplies
            // it.
            return Execute(this);
        }
    }

    /// <summary>
    /// Command class to support undo/redo of ControlPanel project name changes
    /// </summary>
    public class ControlPanelProjectNameCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public ControlPanelProjectNameCommand(ControlPanelSettings controlPanelSettings, string projectName)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.ProjectName)
        {
            // Only projectName is set; every other protected field keeps its default and is never
            // touched because only the ProjectName flag is passed.
            this.projectName = projectName;
        }
    }

    /// <summary>
    /// Command class to support undo/redo of ControlPanel time format changes
    /// </summary>
    public class ControlPanelTimeFormatCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public ControlPanelTimeFormatCommand(ControlPanelSettings controlPanelSettings, ControlPanelTimeFormat timeFormat)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.TimeFormat)
        {
            // Sets the one field the TimeFormat flag makes Execute swap.
            this.timeFormat = timeFormat;
        }
    }

    /// <summary>
    /// Command class to support undo/redo of ControlPanel time zone changes
    /// </summary>
    public class ControlPanelTimeZoneCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public ControlPanelTimeZoneCommand(ControlPanelSettings controlPanelSettings, ControlPanelTimeZone timeZone)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.TimeZone)
        {
            // Sets the one field the TimeZone flag makes Execute swap.
            this.timeZone = timeZone;
        }
    }

    /// <summary>
    /// Command class to support undo/redo of ControlPanel daylight saving changes
    /// </summary>
    public class ControlPanelDayLightSavingCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public ControlPanelDayLightSavingCommand(ControlPanelSettings controlPanelSettings, bool daylightSaving)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.DayLightSaving)
        {
            // Sets the one field the DayLightSaving flag makes Execute swap.
            this.daylightSaving = daylightSaving;
        }
    }

    /// <summary>
    /// Command class to support undo/redo of Network Option changes
    /// </summary>
    public class NetworkOptionCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public NetworkOptionCommand(ControlPanelSettings controlPanelSettings, NetworkOption networkOption)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.NetworkOption)
        {
            // Requested option; Execute may still keep the current one if the device lacks support
            // for it.
            this.networkOption = networkOption;

            // Replaces the generic description set in the base constructor with the network
            // settings text.
            description = Program.RM.GetString("CommandNetworkSettingsDescription");
        }
    }

    /// <summary>
    /// Command class to support undo/redo of Wifi timeout changes
    /// </summary>
    public class WifiTimeoutCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public WifiTimeoutCommand(ControlPanelSettings controlPanelSettings, WifiTimeout wifiTimeout)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.WifiTimeout)
        {
            // Sets the one field the WifiTimeout flag makes Execute swap.
            this.wifiTimeout = wifiTimeout;

            // Wi-Fi commands from here share one description text, so undo/redo menus do not tell
            // them apart.
            description = Program.RM.GetString("CommandWiFiSettingsDescription");
        }
    }

    /// <summary>
    /// Command class to support undo/redo of Wifi SSID changes
    /// </summary>
    public class WifiSsidCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public WifiSsidCommand(ControlPanelSettings controlPanelSettings, string ssid)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.WifiSsid)
        {
            // Sets the one field the WifiSsid flag makes Execute swap.
            this.ssid = ssid;

            description = Program.RM.GetString("CommandWiFiSettingsDescription");
        }
    }

    /// <summary>
    /// Command class to support undo/redo of Wifi channel changes
    /// </summary>
    public class WifiChannelCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public WifiChannelCommand(ControlPanelSettings controlPanelSettings, int channel)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.WifiChannel)
        {
            // Sets the one field the WifiChannel flag makes Execute swap.
            this.channel = channel;

            description = Program.RM.GetString("CommandWiFiSettingsDescription");
        }
    }

    /// <summary>
    /// Command class to support undo/redo of Wifi mode changes
    /// </summary>
    public class WifiModeCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public WifiModeCommand(ControlPanelSettings controlPanelSettings, WifiMode mode)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.WifiMode)
        {
            // Sets the one field the WifiMode flag makes Execute swap.
            this.mode = mode;

            description = Program.RM.GetString("CommandWiFiSettingsDescription");
        }
    }

    /// <summary>
    /// Command class to support undo/redo of Wifi encryption changes
    /// </summary>
    public class WifiEncryptionCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public WifiEncryptionCommand(ControlPanelSettings controlPanelSettings, WifiEncryption encryption)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.WifiEncryption)
        {
            // Sets the one field the WifiEncryption flag makes Execute swap.
            this.encryption = encryption;

            description = Program.RM.GetString("CommandWiFiSettingsDescription");
        }
    }

    /// <summary>
    /// Command class to support undo/redo of Wifi encryption key type changes
    /// </summary>
    public class WifiEncryptionKeyTypeCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public WifiEncryptionKeyTypeCommand(ControlPanelSettings controlPanelSettings, WifiEncryptionKeyType encryptionKeyType)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.WifiEncryptionKeyType)
        {
            // Execute writes this type together with encryptionKey, because the key type block
            // swaps both values.
            this.encryptionKeyType = encryptionKeyType;
            // The key written along with the new type; the previous key moves into this field, so
            // an undo restores it.
            encryptionKey = "";

            description = Program.RM.GetString("CommandWiFiSettingsDescription");
        }
    }

    /// <summary>
    /// Command class to support undo/redo of Wifi encryption key changes
    /// </summary>
    public class WifiEncryptionKeyCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public WifiEncryptionKeyCommand(ControlPanelSettings controlPanelSettings, string encryptionKey)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.WifiEncryptionKey)
        {
            // Sets only the key; the WifiEncryptionKey flag leaves the key type alone.
            this.encryptionKey = encryptionKey;

            description = Program.RM.GetString("CommandWiFiSettingsDescription");
        }
    }

    /// <summary>
    /// Command class to support undo/redo of Wifi IP configuration changes
    /// </summary>
    public class WifiIPConfigurationCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public WifiIPConfigurationCommand(ControlPanelSettings controlPanelSettings, IPConfiguration ipconfig)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.WifiIPConfiguration)
        {
            // Stored in the Wi-Fi field ipconfig, which only the WifiIPConfiguration block reads.
            this.ipconfig = ipconfig;

            description = Program.RM.GetString("CommandWiFiSettingsDescription");
        }
    }

    /// <summary>
    /// Command class to support undo/redo of Ethernet IP configuration changes
    /// </summary>
    public class EthernetIPConfigurationCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public EthernetIPConfigurationCommand(ControlPanelSettings controlPanelSettings, IPConfiguration ipconfig)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.EthernetIPConfiguration)
        {
            // Ethernet commands fill the ethernet-prefixed fields, so Wi-Fi and Ethernet values
            // never share a field.
            ethernetIpConfig = ipconfig;

            // Ethernet commands from here on share one description text, set after the base
            // constructor's generic one.
            description = Program.RM.GetString("CommandEthernetSettingsDescription");
        }
    }

    /// <summary>
    /// Command class to support undo/redo of Wifi IP Adress changes
    /// </summary> 
    public class WifiIPAddressCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public WifiIPAddressCommand(ControlPanelSettings controlPanelSettings, string ipaddress)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.WifiIpAdress)
        {
            // Sets the Wi-Fi field swapped by the WifiIpAdress block.
            this.ipaddress = ipaddress;

            description = Program.RM.GetString("CommandWiFiSettingsDescription");
        }
    }

    /// <summary>
    /// Command class to support undo/redo of Ethernet IP Adress changes
    /// </summary> 
    public class EthernetIPAddressCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public EthernetIPAddressCommand(ControlPanelSettings controlPanelSettings, string ipaddress)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.EthernetIpAdress)
        {
            // Sets the Ethernet field swapped by the EthernetIpAdress block.
            ethernetIpAddress = ipaddress;

            description = Program.RM.GetString("CommandEthernetSettingsDescription");
        }
    }

    /// <summary>
    /// Command class to support undo/redo of Wifi subnet mask changes
    /// </summary>
    public class WifiSubnetMaskCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public WifiSubnetMaskCommand(ControlPanelSettings controlPanelSettings, string subnetMask)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.WifiSubnetMask)
        {
            // Sets the Wi-Fi field swapped by the WifiSubnetMask block.
            this.subnetMask = subnetMask;

            description = Program.RM.GetString("CommandWiFiSettingsDescription");
        }
    }

    /// <summary>
    /// Command class to support undo/redo of Ethernet subnet mask changes
    /// </summary>
    public class EthernetSubnetMaskCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public EthernetSubnetMaskCommand(ControlPanelSettings controlPanelSettings, string subnetMask)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.EthernetSubnetMask)
        {
            // Sets the Ethernet field swapped by the EthernetSubnetMask block.
            ethernetSubnetMask = subnetMask;

            description = Program.RM.GetString("CommandEthernetSettingsDescription");
        }
    }

    /// <summary>
    /// Command class to support undo/redo of Wifi default gateway changes
    /// </summary> 
    public class WifiDefaultGatewayCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public WifiDefaultGatewayCommand(ControlPanelSettings controlPanelSettings, string defaultGateway)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.WifiDefaultGateway)
        {
            // Sets the Wi-Fi field swapped by the WifiDefaultGateway block.
            this.defaultGateway = defaultGateway;

            description = Program.RM.GetString("CommandWiFiSettingsDescription");
        }
    }

    /// <summary>
    /// Command class to support undo/redo of Ethernet default gateway changes
    /// </summary> 
    public class EthernetDefaultGatewayCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public EthernetDefaultGatewayCommand(ControlPanelSettings controlPanelSettings, string defaultGateway)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.EthernetDefaultGateway)
        {
            // Sets the Ethernet field swapped by the EthernetDefaultGateway block.
            ethernetDefaultGateway = defaultGateway;

            description = Program.RM.GetString("CommandEthernetSettingsDescription");
        }
    }

    /// <summary>
    /// Command class to support undo/redo of Wifi DNS changes
    /// </summary>
    public class WifiDNSCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public WifiDNSCommand(ControlPanelSettings controlPanelSettings, string dNS)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.WifiDNS)
        {
            // Sets the Wi-Fi field swapped by the WifiDNS block.
            this.dNS = dNS;

            description = Program.RM.GetString("CommandWiFiSettingsDescription");
        }
    }

    /// <summary>
    /// Command class to support undo/redo of Ethernet DNS changes
    /// </summary>
    public class EthernetDNSCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public EthernetDNSCommand(ControlPanelSettings controlPanelSettings, string dNS)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.EthernetDNS)
        {
            // Sets the Ethernet field swapped by the EthernetDNS block.
            ethernetDNS = dNS;

            description = Program.RM.GetString("CommandEthernetSettingsDescription");
        }
    }
}
