/*
 * Adds one library include to an activity and takes it out again on undo, reporting each change as
 * a one-element include-list event. The disposeInclude flag records ownership. It is cleared once
 * the include is in the activity and set once an undo has removed it. Dispose reads it, so the
 * command disposes the include only while it is out.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Adds a library include to an activity. While the insert is undone the command owns the
    /// include and disposes it.
    /// </summary>
    public class IncludeInsertCommand : Command
    {
        private Activity activity;
        private Include include;
        private bool disposeInclude;

        public IncludeInsertCommand(Activity activity, Include include)
        {
            this.activity = activity;
            this.include = include;
            this.description = "Insert Library";
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing && this.disposeInclude && this.include != null)
                {
                    this.include.Dispose();
                }
                this.include = null;
                this.activity = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            this.activity.SuppressNotifications = true;
            int index = this.activity.AddInclude(this.include);
            this.activity.SuppressNotifications = false;
            // A negative index means the add failed; false is returned and ownership is left as it
            // was.
            if (index < 0)
            {
                return false;
            }
            this.disposeInclude = false;
            Send(IncludeListChangeEventArgs.ChangeFlags.Added, index, initiator);
            return true;
        }

        public override bool Undo()
        {
            this.activity.SuppressNotifications = true;
            int index = this.activity.RemoveInclude(this.include);
            this.activity.SuppressNotifications = false;
            if (index < 0)
            {
                // A negative index means the activity did not hold the include, so nothing changed
                // and the flag stays as it was.
                return false;
            }
            this.disposeInclude = true;
            // The includes page drops rows on Deleted.
            Send(IncludeListChangeEventArgs.ChangeFlags.Deleted, index, this);
            return true;
        }

        public override bool Redo()
        {
            // Redo passes the command as initiator, as Undo does, so listeners can tell both apart
            // from the first Execute.
            return Execute(this);
        }

        private void Send(IncludeListChangeEventArgs.ChangeFlags change, int index, object initiator)
        {
            if (this.Notify)
            {
                IncludeListChangeEventArgs e = new IncludeListChangeEventArgs(change, 1, new int[] { index }, new Include[] { this.include });
                e.Initiator = initiator;
                this.activity.Notify(e);
            }
        }
    }
}
