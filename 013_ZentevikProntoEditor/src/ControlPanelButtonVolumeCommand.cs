namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Command class to support undo/redo of ControlPanel button volume changes
    /// </summary>
    public class ControlPanelButtonVolumeCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public ControlPanelButtonVolumeCommand(ControlPanelSettings controlPanelSettings, ControlPanelVolume value)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.ButtonVolume)
        {
            this.buttonVol = value;
        }
    }
}
