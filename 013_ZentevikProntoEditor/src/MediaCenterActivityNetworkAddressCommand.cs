/*
 * Sets the network address of a media center activity and reports it with one NetworkAddress
 * attribute notice. Example: when the activity has address X and the command is built with Y,
 * Execute leaves Y on the activity and X in the command. The next call, Undo, swaps them back, and
 * Redo swaps them once more.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the network address of a Windows Media Center activity.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class MediaCenterActivityNetworkAddressCommand : Command
    {
        private WindowsMediaCenterActivity activity;
        private NetworkAddress address;

        public MediaCenterActivityNetworkAddressCommand(WindowsMediaCenterActivity activity, NetworkAddress address)
        {
            this.activity = activity;
            this.address = address;
            this.description = Program.RM.GetString("CommandWindowsMediaCenterActivityNetworkAddressDescription");
        }

        protected override void Dispose(bool disposing)
        {
            // Only the activity reference is dropped; the stored address stays in its field.
            this.activity = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.activity.SuppressNotifications = true;
            // The read and the write below both happen while notifications are suppressed, so the
            // swap is reported once, through the notice that follows.
            NetworkAddress previousNetworkAddress = this.activity.NetworkAddress;
            this.activity.NetworkAddress = this.address;
            this.address = previousNetworkAddress;
            this.activity.SuppressNotifications = false;
            if (this.Notify)
            {
                MediaCenterActivityAttributeChangeEventArgs e = new MediaCenterActivityAttributeChangeEventArgs(MediaCenterActivityAttributeChangeEventArgs.ChangeFlags.NetworkAddress);
                e.Initiator = initiator;
                this.activity.Notify(e);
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
