namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Command class to support undo/redo of ControlPanel animation mode changes
    /// </summary>
    public class ControlPanelAnimationModeCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public ControlPanelAnimationModeCommand(ControlPanelSettings controlPanelSettings, AnimationMode value)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.AnimationMode)
        {
            this.animationMode = value;
        }
    }
}
