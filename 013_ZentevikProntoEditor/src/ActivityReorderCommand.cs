/*
 * Moves an activity in the data manager's activity list so that it follows a reference activity,
 * and keeps its old index so Undo can put it back. Execute removes and reinserts with the
 * manager's notifications suppressed, and restores the old position if the move changes nothing or
 * fails. Only a real move sends a single Reordered list event. Redo repeats Execute, which records
 * the old index again.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Moves an activity to the place after a reference activity; undo puts it back at its old
    /// position.
    /// </summary>
    public class ActivityReorderCommand : Command
    {
        private Activity activity;
        private Activity referenceActivity;
        private DataManager dataManager;
        /// <summary>
        /// Index the activity had before the last Execute removed it. Undo reinserts it here. It is
        /// -1 after a remove that found nothing.
        /// </summary>
        private int index;

        public ActivityReorderCommand(Activity activity, Activity referenceActivity, DataManager dataManager)
        {
            this.activity = activity;
            this.referenceActivity = referenceActivity;
            this.dataManager = dataManager;
            this.description = Program.RM.GetString("CommandActivityReorderDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.activity = null;
            this.referenceActivity = null;
            this.dataManager = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            // An activity cannot follow itself, so this fails before the list is touched.
            if (this.activity == this.referenceActivity)
            {
                return false;
            }
            this.dataManager.SuppressNotifications = true;
            this.index = this.dataManager.RemoveActivity(this.activity);
            // -1 means the activity was not in the list. Nothing was removed, so only
            // notifications need turning back on.
            if (this.index == -1)
            {
                this.dataManager.SuppressNotifications = false;
                return false;
            }
            // The result is treated as the new index. Example: the activity is at 2 and the
            // reference at 1. After the remove, the reference is still at 1, and inserting after
            // it gives 2 again, which equals the old index and counts as no move.
            int result = this.dataManager.InsertActivityAfter(this.activity, this.referenceActivity);
            // No move, or a failed insert: the activity goes back where it was.
            if (result == this.index || result == -1)
            {
                this.dataManager.InsertActivity(this.index, this.activity);
                this.dataManager.SuppressNotifications = false;
                return false;
            }
            this.dataManager.SuppressNotifications = false;
            Send(initiator);
            return true;
        }

        public override bool Undo()
        {
            // Removes the activity from wherever it now is and reinserts it at the saved index,
            // then reports one Reordered event with the command as initiator.
            this.dataManager.SuppressNotifications = true;
            this.dataManager.RemoveActivity(this.activity);
            this.dataManager.InsertActivity(this.index, this.activity);
            this.dataManager.SuppressNotifications = false;
            Send(this);
            return true;
        }

        public override bool Redo()
        {
            return Execute(this);
        }

        private void Send(object initiator)
        {
            if (this.Notify)
            {
                // The event lists one activity, with the index it holds after the change.
                ActivityListChangeEventArgs e = new ActivityListChangeEventArgs(ParentEventArgs<Activity>.ChangeFlags.Reordered, 1,
                    new int[] { this.dataManager.IndexOf(this.activity) }, new Activity[] { this.activity });
                e.Initiator = initiator;
                this.dataManager.Notify(e);
            }
        }
    }
}
