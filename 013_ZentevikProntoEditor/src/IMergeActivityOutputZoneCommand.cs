/*
 * Sets an iMerge server activity's output zone and keeps the zone it replaced, so repeated calls
 * trade the two numbers. The write happens with notifications held off. If the Notify flag is set,
 * one OutputZone attribute-change event follows.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the output zone of an iMerge server activity.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class IMergeActivityOutputZoneCommand : Command
    {
        private IMergeServerActivity activity;
        private uint outputZone;

        public IMergeActivityOutputZoneCommand(IMergeServerActivity activity, uint outputZone)
        {
            this.activity = activity;
            this.outputZone = outputZone;
            this.description = Program.RM.GetString("CommandIMergeServerActivityOutputZoneDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.activity = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.activity.SuppressNotifications = true;
            uint previousOutputZone = this.activity.OutputZone;
            this.activity.OutputZone = this.outputZone;
            // Example: the command stores 3 and the activity is on zone 1. Execute sets zone 3 and
            // stores 1, so Undo sets zone 1 again and stores 3.
            this.outputZone = previousOutputZone;
            this.activity.SuppressNotifications = false;
            if (this.Notify)
            {
                IMergeActivityAttributeChangeEventArgs e = new IMergeActivityAttributeChangeEventArgs(IMergeActivityAttributeChangeEventArgs.ChangeFlags.OutputZone);
                e.Initiator = initiator;
                this.activity.Notify(e);
            }
            return true;
        }

        public override bool Undo()
        {
            // The command is the initiator here, so the event is marked as coming from undo rather
            // than from the caller of Execute.
            return Execute(this);
        }

        public override bool Redo()
        {
            return Execute(this);
        }
    }
}
