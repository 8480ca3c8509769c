/*
 * Removes a page from its activity, keeps the returned position for Undo, and sends one Removed or
 * Added page-list notice per step. The disposePage flag is set when the page leaves the activity
 * and cleared when Undo reinserts it, so Dispose frees the page only while it is cut.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Takes a page out of its activity and remembers its position; while it is cut, the command owns
    /// the page and disposes it.
    /// </summary>
    public class PageCutCommand : Command
    {
        private Page page;
        private Activity activity;
        /// <summary>
        /// Position returned by RemovePage; Undo reinserts the page at this index.
        /// </summary>
        private int index;
        private bool disposePage;

        public PageCutCommand(Page page, Activity activity)
        {
            this.page = page;
            this.activity = activity;
            this.description = Program.RM.GetString("CommandPageCutCommandDescription");
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing && this.disposePage && this.page != null)
                {
                    this.page.Dispose();
                }
                this.page = null;
                this.activity = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            // Read before the removal, so the notice names the position the page held while it was
            // still in the activity.
            int shown = this.activity.IndexOf(this.page);
            this.activity.SuppressNotifications = true;
            this.index = this.activity.RemovePage(this.page);
            this.activity.SuppressNotifications = false;
            // -1 means the page was not removed, so the command takes no ownership and sends
            // nothing.
            if (this.index == -1)
            {
                return false;
            }
            this.disposePage = true;
            Send(ParentEventArgs<Page>.ChangeFlags.Removed, shown, initiator);
            return true;
        }

        public override bool Undo()
        {
            this.activity.SuppressNotifications = true;
            this.activity.InsertPage(this.index, this.page);
            this.activity.SuppressNotifications = false;
            this.disposePage = false;
            // The notice uses the page's position after reinsertion.
            Send(ParentEventArgs<Page>.ChangeFlags.Added, this.activity.IndexOf(this.page), this);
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
