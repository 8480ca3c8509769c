using System.Collections;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Sets the advanced WiFi values (roaming mode, channel selection, channels and rescan
    /// interval) as one undoable step; the base class swaps them together.
    /// </summary>
    public class WifiAdvancedSettingsCommand : ControlPanelSettingsCommand
    {
        public WifiAdvancedSettingsCommand(ControlPanelSettings controlPanelSettings, WifiRoamingMode roamingMode,
            WifiChannelSelectionMode channelSelectionMode, BitArray roamingChannels, uint rescanInterval)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.AdvancedWifiSettings)
        {
            this.roamingMode = roamingMode;
            this.channelSelectionMode = channelSelectionMode;
            this.roamingChannels = roamingChannels;
            this.rescanInterval = rescanInterval;

            description = Program.RM.GetString("CommandWiFiSettingsDescription");
        }
    }
}
