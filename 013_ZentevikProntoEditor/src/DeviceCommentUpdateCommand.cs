/*
 * Swaps a device's comment text with the string the command holds, so one method both makes the
 * change and reverses it. Device notifications are held off during the write. Afterwards, if
 * Notify is set, a single Comment change event goes out through the device, carrying the
 * initiator.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the comments of a device.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class DeviceCommentUpdateCommand : Command
    {
        private Device device;
        private string comments;

        public DeviceCommentUpdateCommand(Device device, string comments)
        {
            this.device = device;
            this.comments = comments;
            this.description = "Update Device Comments";
        }

        protected override void Dispose(bool disposing)
        {
            this.device = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.device.SuppressNotifications = true;
            string previousComments = this.device.Comments;
            this.device.Comments = this.comments;
            // Example: the device holds "A" and the command holds "B"; after this call the device
            // shows "B" and the command keeps "A" for the next call.
            this.comments = previousComments;
            this.device.SuppressNotifications = false;
            if (this.Notify)
            {
                DeviceAttributeChangeEventArgs e = new DeviceAttributeChangeEventArgs(DeviceAttributeChangeEventArgs.ChangeFlags.Comment);
                e.Initiator = initiator;
                this.device.Notify(e);
            }
            return true;
        }

        public override bool Undo()
        {
            return Execute(this);
        }

        public override bool Redo()
        {
            return Execute(this);
        }
    }
}
