namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Command class to support undo/redo of ControlPanel LCD auto dim changes
    /// </summary>
    public class ControlPanelLcdAutoDimCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public ControlPanelLcdAutoDimCommand(ControlPanelSettings controlPanelSettings, ControlPanelAutoDim value)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.LcdAutoDim)
        {
            this.autoDim = value;
        }
    }
}
