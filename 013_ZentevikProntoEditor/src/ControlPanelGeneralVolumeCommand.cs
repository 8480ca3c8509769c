namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Command class to support undo/redo of ControlPanel general volume changes
    /// </summary>
    public class ControlPanelGeneralVolumeCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public ControlPanelGeneralVolumeCommand(ControlPanelSettings controlPanelSettings, ControlPanelVolume value)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.GeneralVolume)
        {
            this.generalVol = value;
        }
    }
}
