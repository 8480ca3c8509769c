namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Pastes an activity after a reference activity (at the end when there is none). While the
    /// paste is undone the command owns the activity and disposes it.
    /// </summary>
    public class ActivityPasteCommand : Command
    {
        private Activity activity;
        private Activity referenceActivity;
        private DataManager dataManager;
        private bool disposeActivity;

        public ActivityPasteCommand(Activity activity, Activity referenceActivity, DataManager dataManager)
        {
            this.activity = activity;
            this.referenceActivity = referenceActivity;
            this.dataManager = dataManager;
            this.description = Program.RM.GetString("CommandActivityPasteDescription");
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
                this.referenceActivity = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            this.dataManager.SuppressNotifications = true;
            int result = (this.referenceActivity == null) ? this.dataManager.AddActivity(this.activity)
                : this.dataManager.InsertActivityAfter(this.activity, this.referenceActivity);
            this.dataManager.SuppressNotifications = false;
            if (result == -1)
            {
                return false;
            }
            this.disposeActivity = false;
            Send(ParentEventArgs<Activity>.ChangeFlags.Added, this.dataManager.IndexOf(this.activity), initiator);
            return true;
        }

        public override bool Undo()
        {
            int index = this.dataManager.IndexOf(this.activity);
            this.dataManager.SuppressNotifications = true;
            int result = this.dataManager.RemoveActivity(this.activity);
            this.dataManager.SuppressNotifications = false;
            if (result == -1)
            {
                return false;
            }
            this.disposeActivity = true;
            Send(ParentEventArgs<Activity>.ChangeFlags.Removed, index, this);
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
