/*
 * Swaps the extender port of a device with the port held by the command; a second call swaps it
 * back, which is how Undo and Redo work. The device's notifications are suppressed while the port
 * is set. Then, if Notify is on, one ExtenderPort change event is sent through the device.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Chooses the extender port a device is connected to.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class DeviceExtenderPortCommand : Command
    {
        private Device device;
        private ExtenderPort port;

        public DeviceExtenderPortCommand(Device device, ExtenderPort port)
        {
            this.device = device;
            this.port = port;
            this.description = Program.RM.GetString("CommandDeviceExtenderPortDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.device = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.device.SuppressNotifications = true;
            ExtenderPort previousExtenderPort = this.device.ExtenderPort;
            this.device.ExtenderPort = this.port;
            // After this line the field holds the old port, ready to be put back.
            this.port = previousExtenderPort;
            this.device.SuppressNotifications = false;
            if (this.Notify)
            {
                DeviceAttributeChangeEventArgs e = new DeviceAttributeChangeEventArgs(DeviceAttributeChangeEventArgs.ChangeFlags.ExtenderPort);
                e.Initiator = initiator;
                this.device.Notify(e);
            }
            return true;
        }

        public override bool Undo()
        {
            // The command, not the original caller, becomes the initiator of the event.
            return Execute(this);
        }

        public override bool Redo()
        {
            return Execute(this);
        }
    }
}
