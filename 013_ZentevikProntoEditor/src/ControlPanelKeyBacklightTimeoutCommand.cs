namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Command class to support undo/redo of ControlPanel key backlight timeout changes
    /// </summary>
    public class ControlPanelKeyBacklightTimeoutCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public ControlPanelKeyBacklightTimeoutCommand(ControlPanelSettings controlPanelSettings, uint value)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.KeyBacklightTimeout)
        {
            this.keyBacklightTimeout = value;
        }
    }
}
