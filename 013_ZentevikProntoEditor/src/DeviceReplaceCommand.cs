/*
 * Swaps two devices in the DataManager: Execute puts the replacement where the original was, and
 * Undo does the reverse through the same Replace method. After each successful swap the replaced
 * flag records which device is in the project, and Dispose reads it to pick the one to dispose.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Puts another device in the place of a device of a project, moving the links (functions,
    /// actions) over to it; undo puts the original back the same way. The command owns and disposes
    /// whichever of the two is out of the project.
    /// </summary>
    public class DeviceReplaceCommand : Command
    {
        private Device original;
        private Device replacement;
        private DataManager dataManager;
        /// <summary>
        /// True while the replacement is in the project. It stays false until the first successful
        /// Execute, so a command that never ran disposes the replacement.
        /// </summary>
        private bool replaced;

        public DeviceReplaceCommand(Device original, Device replacement, DataManager dataManager)
        {
            this.original = original;
            this.replacement = replacement;
            this.dataManager = dataManager;
            this.description = Program.RM.GetString("CommandDeviceReplaceDescription");
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                Device outside = this.replaced ? this.original : this.replacement;
                if (disposing && outside != null)
                {
                    outside.Dispose();
                }
                this.original = null;
                this.replacement = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            return Replace(this.original, this.replacement, initiator);
        }

        public override bool Undo()
        {
            return Replace(this.replacement, this.original, this);
        }

        public override bool Redo()
        {
            return Execute(this);
        }

        private bool Replace(Device from, Device to, object initiator)
        {
            this.dataManager.SuppressNotifications = true;
            int result = this.dataManager.ReplaceDevice(from, to);
            this.dataManager.SuppressNotifications = false;
            // On -1 the flag and both devices stay as they were and no event goes out.
            if (result == -1)
            {
                return false;
            }
            this.replaced = (to == this.replacement);
            if (this.Notify)
            {
                // Both slots of the event share the index of the device now in the list, since the
                // new device took the old one's place; the devices are listed outgoing first, then
                // incoming.
                int index = this.dataManager.IndexOf(to);
                DeviceListChangeEventArgs e = new DeviceListChangeEventArgs(ParentEventArgs<Device>.ChangeFlags.Replaced, 2,
                    new int[] { index, index }, new Device[] { from, to });
                e.Initiator = initiator;
                this.dataManager.Notify(e);
            }
            return true;
        }
    }
}
