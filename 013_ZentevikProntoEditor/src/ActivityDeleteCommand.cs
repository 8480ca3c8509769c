/*
 * Marks an activity deleted through the data manager and sends a Deleted event; Undo asks the data
 * manager to restore it and sends Restored. The command never disposes the activity, so Dispose
 * only drops its references. Each direction returns false and sends nothing when the data manager
 * reports -1, and Redo reruns Execute with the command as initiator.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Marks an activity as deleted; undo restores it in place.
    /// </summary>
    public class ActivityDeleteCommand : Command
    {
        private Activity activity;
        private DataManager dataManager;

        public ActivityDeleteCommand(Activity activity, DataManager dataManager)
        {
            this.activity = activity;
            this.dataManager = dataManager;
            this.description = Program.RM.GetString("CommandActivityDeleteDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.activity = null;
            this.dataManager = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            // The position for the Deleted event is taken before the delete changes the list.
            int shown = this.dataManager.IndexOf(this.activity);
            this.dataManager.SuppressNotifications = true;
            int result = this.dataManager.DeleteActivity(this.activity);
            this.dataManager.SuppressNotifications = false;
            // -1 from the data manager means the delete did not happen, so listeners are not told
            // anything.
            if (result == -1)
            {
                return false;
            }
            Send(ParentEventArgs<Activity>.ChangeFlags.Deleted, shown, initiator);
            return true;
        }

        public override bool Undo()
        {
            this.dataManager.SuppressNotifications = true;
            int result = this.dataManager.RestoreActivity(this.activity);
            this.dataManager.SuppressNotifications = false;
            if (result == -1)
            {
                return false;
            }
            // The Restored event carries the position the activity has after restoring, not the
            // one recorded at delete time.
            Send(ParentEventArgs<Activity>.ChangeFlags.Restored, this.dataManager.IndexOf(this.activity), this);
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
