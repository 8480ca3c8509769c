namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Command class to support undo/redo of ControlPanel scroll area bottom changes
    /// </summary>
    public class ControlPanelScrollAreaBottomCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public ControlPanelScrollAreaBottomCommand(ControlPanelSettings controlPanelSettings, System.Drawing.Point value)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.ScrollAreaBottom)
        {
            this.scrollAreaBottom = value;
        }
    }
}
