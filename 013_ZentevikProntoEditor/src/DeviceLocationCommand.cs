namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the location of a device.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class DeviceLocationCommand : Command
    {
        private Device device;
        private string location;

        public DeviceLocationCommand(Device device, string location)
        {
            this.device = device;
            this.location = location;
            this.description = Program.RM.GetString("CommandDeviceLocationDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.device = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            // Notifications are held back during the swap. Afterwards one Location change event is
            // sent, and only when Notify is set.
            this.device.SuppressNotifications = true;
            string previousLocation = this.device.Location;
            this.device.Location = this.location;
            // Example: device at "Hall", command holding "Den". Afterwards the device is at "Den"
            // and the command holds "Hall" for the next call.
            this.location = previousLocation;
            this.device.SuppressNotifications = false;
            if (this.Notify)
            {
                DeviceAttributeChangeEventArgs e = new DeviceAttributeChangeEventArgs(DeviceAttributeChangeEventArgs.ChangeFlags.Location);
                e.Initiator = initiator;
                this.device.Notify(e);
            }
            return true;
        }

        public override bool Undo()
        {
            // Undo and redo pass the command itself as initiator.
            return Execute(this);
        }

        public override bool Redo()
        {
            return Execute(this);
        }
    }
}
