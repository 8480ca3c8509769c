/*
 * Swaps the extender port of a lighting activity with the value held by the command, then raises a
 * single ExtenderPort change event on the activity. Notifications are switched off on the activity
 * while the property is set, so the only event sent is the one that follows, and only when Notify
 * is on. Undo and Redo repeat the swap with the command as initiator.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Chooses the extender port of a lighting control activity.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class LutronActivityExtenderPortCommand : Command
    {
        private LutronLightingActivity activity;
        private ExtenderPort port;

        public LutronActivityExtenderPortCommand(LutronLightingActivity activity, ExtenderPort port)
        {
            this.activity = activity;
            this.port = port;
            this.description = Program.RM.GetString("CommandLutronLightingActivityExtenderPortDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.activity = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            // Notifications are off only for the assignment and are switched back on before the
            // ExtenderPort event is built.
            this.activity.SuppressNotifications = true;
            ExtenderPort previousExtenderPort = this.activity.ExtenderPort;
            this.activity.ExtenderPort = this.port;
            // For example, choosing port P2 while P1 is set leaves P1 in the field. The next
            // Execute, called by undo, restores P1 and stores P2 for redo.
            this.port = previousExtenderPort;
            this.activity.SuppressNotifications = false;
            if (this.Notify)
            {
                LutronActivityAttributeChangeEventArgs e = new LutronActivityAttributeChangeEventArgs(LutronActivityAttributeChangeEventArgs.ChangeFlags.ExtenderPort);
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
