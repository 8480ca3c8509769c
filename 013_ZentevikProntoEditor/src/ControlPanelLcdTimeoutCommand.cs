namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Command class to support undo/redo of ControlPanel LCD timeout changes
    /// </summary>
    public class ControlPanelLcdTimeoutCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public ControlPanelLcdTimeoutCommand(ControlPanelSettings controlPanelSettings, uint value)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.LcdTimeout)
        {
            this.lcdTimeout = value;
        }
    }
}
