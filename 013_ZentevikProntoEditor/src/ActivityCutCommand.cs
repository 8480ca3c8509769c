/*
 * Removes an activity from the data manager with notifications suppressed, then sends one Removed
 * event; Undo inserts it back at the index the removal returned and sends Added. The ownership
 * flag is set only after a successful removal and cleared by Undo, so Dispose frees the activity
 * only while it is out of the project. Redo repeats Execute with the command as initiator.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Takes an activity out of the project and remembers its position; while it is cut, the
    /// command owns the activity and disposes it.
    /// </summary>
    public class ActivityCutCommand : Command
    {
        private Activity activity;
        private DataManager dataManager;
        /// <summary>
        /// Position returned by RemoveActivity, used by Undo to put the activity back where it was.
        /// </summary>
        private int index;
        /// <summary>
        /// False until a removal succeeds, so a command that never ran, or whose cut was undone,
        /// leaves the activity alone.
        /// </summary>
        private bool disposeActivity;

        public ActivityCutCommand(Activity activity, DataManager dataManager)
        {
            this.activity = activity;
            this.dataManager = dataManager;
            this.description = Program.RM.GetString("CommandActivityCutDescription");
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing && this.disposeActivity && this.activity != null)
                {
                    this.activity.Dispose();
                }
                this.activity = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            // The position for the event is read before removal, because afterwards the activity
            // can no longer be found.
            int shown = this.dataManager.IndexOf(this.activity);
            this.dataManager.SuppressNotifications = true;
            this.index = this.dataManager.RemoveActivity(this.activity);
            this.dataManager.SuppressNotifications = false;
            // On -1 nothing was removed: no event is sent and ownership is not taken.
            if (this.index == -1)
            {
                return false;
            }
            this.disposeActivity = true;
            Send(ParentEventArgs<Activity>.ChangeFlags.Removed, shown, initiator);
            return true;
        }

        public override bool Undo()
        {
            this.dataManager.SuppressNotifications = true;
            // Reinserts at the index RemoveActivity returned; the event then reports wherever
            // IndexOf finds the activity.
            this.dataManager.InsertActivity(this.index, this.activity);
            this.dataManager.SuppressNotifications = false;
            this.disposeActivity = false;
            Send(ParentEventArgs<Activity>.ChangeFlags.Added, this.dataManager.IndexOf(this.activity), this);
            return true;
        }

        public override bool Redo()
        {
            return Execute(this);
        }

        private void Send(ParentEventArgs<Activity>.ChangeFlags change, int index, object initiator)
        {
            if (this.Notify)
            {
                ActivityListChangeEventArgs e = new ActivityListChangeEventArgs(change, 1, new int[] { index }, new Activity[] { this.activity });
                e.Initiator = initiator;
                this.dataManager.Notify(e);
            }
        }
    }
}
