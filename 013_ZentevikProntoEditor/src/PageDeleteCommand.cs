/*
 * Marks a page of an activity as deleted and restores it on Undo, sending one Deleted or Restored
 * page-list notice per step. The page stays with the activity throughout, so the command never
 * disposes it; Dispose only drops its references.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Marks a page as deleted; undo restores it in place.
    /// </summary>
    public class PageDeleteCommand : Command
    {
        private Page page;
        private Activity activity;

        public PageDeleteCommand(Page page, Activity activity)
        {
            this.page = page;
            this.activity = activity;
            this.description = Program.RM.GetString("CommandPageDeleteCommandDescription");
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.page = null;
                this.activity = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            // Taken before DeletePage, so the notice names the position the page held while it was
            // still shown.
            int shown = this.activity.IndexOf(this.page);
            this.activity.SuppressNotifications = true;
            int result = this.activity.DeletePage(this.page);
            this.activity.SuppressNotifications = false;
            // DeletePage refuses the last page of an activity and then returns -1.
            if (result == -1 || !this.page.Deleted)
            {
                return false;
            }
            Send(ParentEventArgs<Page>.ChangeFlags.Deleted, shown, initiator);
            return true;
        }

        public override bool Undo()
        {
            this.activity.SuppressNotifications = true;
            int result = this.activity.RestorePage(this.page);
            this.activity.SuppressNotifications = false;
            // A failed restore returns false and sends no notice.
            if (result == -1)
            {
                return false;
            }
            // Read after the restore, so the notice names the page's position once it is back.
            Send(ParentEventArgs<Page>.ChangeFlags.Restored, this.activity.IndexOf(this.page), this);
            return true;
        }

        public override bool Redo()
        {
            return Execute(this);
        }

        private void Send(ParentEventArgs<Page>.ChangeFlags change, int index, object initiator)
        {
            if (this.Notify)
            {
                PageListChangeEventArgs e = new PageListChangeEventArgs(change, 1, new int[] { index }, new Page[] { this.page });
                e.Initiator = initiator;
                this.activity.Notify(e);
            }
        }
    }
}
