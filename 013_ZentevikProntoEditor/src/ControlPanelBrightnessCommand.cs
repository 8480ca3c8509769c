namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Command class to support undo/redo of ControlPanel LCD brightness changes
    /// </summary>
    public class ControlPanelBrightnessCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public ControlPanelBrightnessCommand(ControlPanelSettings controlPanelSettings, ControlPanelBrightness value)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.Brightness)
        {
            this.brightness = value;
        }
    }
}
