namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Command class to support undo/redo of ControlPanel cursor key behaviour changes
    /// </summary>
    public class ControlPanelCursorKeyBehaviourCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public ControlPanelCursorKeyBehaviourCommand(ControlPanelSettings controlPanelSettings, KeyBehaviour value)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.CursorKeyBehaviour)
        {
            this.cursorKeyBehaviour = value;
        }
    }
}
