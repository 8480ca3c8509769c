namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Command class to support undo/redo of ControlPanel firm key behaviour changes
    /// </summary>
    public class ControlPanelFirmKeyBehaviourCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public ControlPanelFirmKeyBehaviourCommand(ControlPanelSettings controlPanelSettings, KeyBehaviour value)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.FirmKeyBehaviour)
        {
            this.firmKeyBehaviour = value;
        }
    }
}
