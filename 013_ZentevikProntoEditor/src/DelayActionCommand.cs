/*
 * Undoable edit of a delay action's Delay. The command holds the value to apply, and each Execute
 * swaps it with the action's current value. Undo and Redo therefore just call Execute again, with
 * the command itself as initiator.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the delay (ms) of a delay action.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class DelayActionCommand : Command
    {
        private DelayAction action;
        private uint delay;

        public DelayActionCommand(DelayAction action, uint delay)
        {
            this.action = action;
            this.delay = delay;
            this.description = Program.RM.GetString("CommandDelayActionValueDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.action = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            // Notifications are suppressed during the assignment; afterwards one Delay change
            // event is sent, if Notify is set. Example: the action is at 100 and the command was
            // made with 500. Execute sets 500 and stores 100; Undo then sets 100 and stores 500.
            this.action.SuppressNotifications = true;
            uint previousDelay = this.action.Delay;
            this.action.Delay = this.delay;
            this.delay = previousDelay;
            this.action.SuppressNotifications = false;
            if (this.Notify)
            {
                DelayActionAttributeChangeEventArgs e = new DelayActionAttributeChangeEventArgs(DelayActionAttributeChangeEventArgs.ChangeFlags.Delay);
                e.Initiator = initiator;
                this.action.Notify(e);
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
