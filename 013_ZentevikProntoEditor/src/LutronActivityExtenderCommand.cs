/*
 * Swaps the extender of a lighting activity with the value held by the command, then raises a
 * single Extender change event on the activity. Notifications are switched off on the activity
 * while the property is set and switched on again before the event is built. The event is sent
 * only when the command's Notify is on. Undo and Redo repeat the swap with the command as
 * initiator.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Chooses the extender of a lighting control activity (null for none).
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class LutronActivityExtenderCommand : Command
    {
        private LutronLightingActivity activity;
        private Extender extender;

        public LutronActivityExtenderCommand(LutronLightingActivity activity, Extender extender)
        {
            this.activity = activity;
            this.extender = extender;
            this.description = Program.RM.GetString("CommandLutronLightingActivityExtenderDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.activity = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            // Notifications are off for the assignment, so listeners learn of the change only
            // through the Extender event sent below.
            this.activity.SuppressNotifications = true;
            Extender previousExtender = this.activity.Extender;
            this.activity.Extender = this.extender;
            // The field now holds the value that undo must restore. For example, setting extender
            // B over A leaves A in the field, and the next Execute puts A back and stores B.
            this.extender = previousExtender;
            this.activity.SuppressNotifications = false;
            if (this.Notify)
            {
                LutronActivityAttributeChangeEventArgs e = new LutronActivityAttributeChangeEventArgs(LutronActivityAttributeChangeEventArgs.ChangeFlags.Extender);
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
