namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Command class to support undo/redo of ControlPanel scroll area top changes
    /// </summary>
    public class ControlPanelScrollAreaTopCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public ControlPanelScrollAreaTopCommand(ControlPanelSettings controlPanelSettings, System.Drawing.Point value)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.ScrollAreaTop)
        {
            this.scrollAreaTop = value;
        }
    }
}
