/*
 * Deletes a device through the DataManager and restores it on undo, reporting each change as a
 * one-item device list event. A result of -1 from DeleteDevice or RestoreDevice counts as failure:
 * the call returns false and no event is sent. Redo repeats Execute with the command itself as
 * initiator.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Marks a device of a project as deleted; undo restores it in place.
    /// </summary>
    public class DeviceDeleteCommand : Command
    {
        private Device device;
        private DataManager dataManager;

        public DeviceDeleteCommand(Device device, DataManager dataManager)
        {
            this.device = device;
            this.dataManager = dataManager;
            this.description = Program.RM.GetString("CommandDeviceDeleteDescription");
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.device = null;
                this.dataManager = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            // The index is read before deleting, so the Deleted event names the position the
            // device held until now.
            int shown = this.dataManager.IndexOf(this.device);
            // Notifications are held off around the list change, so the only event is the one Send
            // builds.
            this.dataManager.SuppressNotifications = true;
            int result = this.dataManager.DeleteDevice(this.device);
            this.dataManager.SuppressNotifications = false;
            if (result == -1)
            {
                return false;
            }
            Send(ParentEventArgs<Device>.ChangeFlags.Deleted, shown, initiator);
            return true;
        }

        public override bool Undo()
        {
            this.dataManager.SuppressNotifications = true;
            int result = this.dataManager.RestoreDevice(this.device);
            this.dataManager.SuppressNotifications = false;
            if (result == -1)
            {
                return false;
            }
            // Here the index is read after restoring, which gives the position the device is back
            // at.
            Send(ParentEventArgs<Device>.ChangeFlags.Restored, this.dataManager.IndexOf(this.device), this);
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
                // A count of 1 with one-element arrays: one index and one device, matched by
                // position.
                DeviceListChangeEventArgs e = new DeviceListChangeEventArgs(change, 1, new int[] { index }, new Device[] { this.device });
                e.Initiator = initiator;
                this.dataManager.Notify(e);
            }
        }
    }
}
