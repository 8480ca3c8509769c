namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Command class to support undo/redo of ControlPanel pickup sensor changes
    /// </summary>
    public class ControlPanelPickupSensorStateCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public ControlPanelPickupSensorStateCommand(ControlPanelSettings controlPanelSettings, bool value)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.PickupSensorState)
        {
            this.pickupSensorState = value;
        }
    }
}
