/*
 * Adds a device to the DataManager on Execute and Redo and removes it on Undo, each time sending a
 * one-item device list event when Notify is on. The disposeDevice flag tracks who owns the device:
 * it is set only after a successful Undo and cleared after a successful Execute, so Dispose frees
 * the device only while it sits outside the project.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Adds a device to a project. While the insert is undone the command owns the device and disposes it.
    /// </summary>
    public class DeviceInsertCommand : Command
    {
        private Device device;
        private DataManager dataManager;
        private bool disposeDevice;

        public DeviceInsertCommand(Device device, DataManager dataManager)
        {
            this.device = device;
            this.dataManager = dataManager;
            this.description = Program.RM.GetString("CommandDeviceInsertDescription");
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // The device is disposed only when disposing is true and the last successful step
                // was Undo.
                if (disposing && this.disposeDevice && this.device != null)
                {
                    this.device.Dispose();
                }
                this.device = null;
                this.dataManager = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            this.dataManager.SuppressNotifications = true;
            int result = this.dataManager.AddDevice(this.device);
            this.dataManager.SuppressNotifications = false;
            // On -1 the ownership flag is left as it was and no event is sent.
            if (result == -1)
            {
                return false;
            }
            this.disposeDevice = false;
            // The index is taken after adding, so the event gives the device's new position.
            Send(ParentEventArgs<Device>.ChangeFlags.Added, this.dataManager.IndexOf(this.device), initiator);
            return true;
        }

        public override bool Undo()
        {
            // Read before removal, since the Removed event must name where the device was.
            int shown = this.dataManager.IndexOf(this.device);
            this.dataManager.SuppressNotifications = true;
            int result = this.dataManager.RemoveDevice(this.device);
            this.dataManager.SuppressNotifications = false;
            if (result == -1)
            {
                return false;
            }
            this.disposeDevice = true;
            Send(ParentEventArgs<Device>.ChangeFlags.Removed, shown, this);
            return true;
        }

        public override bool Redo()
        {
            return Execute(this);
        }

        private void Send(ParentEventArgs<Device>.ChangeFlags change, int index, object initiator)
        {
            if (this.Notify)
            {
                DeviceListChangeEventArgs e = new DeviceListChangeEventArgs(change, 1, new int[] { index }, new Device[] { this.device });
                e.Initiator = initiator;
                this.dataManager.Notify(e);
            }
        }
    }
}
