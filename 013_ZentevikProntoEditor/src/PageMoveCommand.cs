/*
 * Moves a page from a source activity to a target activity, placing it after a reference page.
 * Notifications on both activities are held back during the move. Afterwards the source is told of
 * a removal and the target of an addition. The index field carries the page's old position in the
 * source from Execute to Undo, which reinserts the page there. Redo runs Execute again, and that
 * sets the index afresh.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Moves a page to another activity, after a reference page there (first when there is none);
    /// undo puts it back at its old position.
    /// </summary>
    public class PageMoveCommand : Command
    {
        private Page page;
        private Page referencePage;
        private Activity sourceActivity;
        private Activity targetActivity;
        /// <summary>
        /// Holds the position in the source as RemovePage returned it, or -1 when the removal
        /// failed.
        /// </summary>
        private int index;

        public PageMoveCommand(Page page, Page referencePage, Activity sourceActivity, Activity targetActivity)
        {
            this.page = page;
            this.referencePage = referencePage;
            this.sourceActivity = sourceActivity;
            this.targetActivity = targetActivity;
            this.description = Program.RM.GetString("CommandPageMoveDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.page = null;
            this.referencePage = null;
            this.sourceActivity = null;
            this.targetActivity = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            // This is read before the removal, because it is the position the source's listeners
            // are told the page left.
            int shown = this.sourceActivity.IndexOf(this.page);
            this.sourceActivity.SuppressNotifications = true;
            this.targetActivity.SuppressNotifications = true;
            this.index = this.sourceActivity.RemovePage(this.page);
            // The insert is tried only if the removal succeeded, so either failure leaves result
            // at -1.
            int result = (this.index == -1) ? -1 : this.targetActivity.InsertPageAfter(this.page, this.referencePage);
            if (this.index != -1 && result == -1)
            {
                // The target refused the page: it goes back where it was.
                this.sourceActivity.InsertPage(this.index, this.page);
            }
            this.sourceActivity.SuppressNotifications = false;
            this.targetActivity.SuppressNotifications = false;
            // Nothing is sent on failure. When the target refused the page, it is already back in
            // the source at its old index.
            if (result == -1)
            {
                return false;
            }
            Send(this.sourceActivity, this.targetActivity, shown, initiator);
            return true;
        }

        public override bool Undo()
        {
            // This is read before the removal, because it is the position reported in the target's
            // Removed event.
            int shown = this.targetActivity.IndexOf(this.page);
            this.sourceActivity.SuppressNotifications = true;
            this.targetActivity.SuppressNotifications = true;
            this.targetActivity.RemovePage(this.page);
            // Reinserting at the stored index restores the old order: a page removed from position
            // 2 goes back to position 2.
            this.sourceActivity.InsertPage(this.index, this.page);
            this.sourceActivity.SuppressNotifications = false;
            this.targetActivity.SuppressNotifications = false;
            // Source and target swap roles here, so the target is told of the removal and the
            // source of the addition.
            Send(this.targetActivity, this.sourceActivity, shown, this);
            return true;
        }

        public override bool Redo()
        {
            return Execute(this);
        }

        private void Send(Activity from, Activity to, int index, object initiator)
        {
            if (this.Notify)
            {
                PageListChangeEventArgs e = new PageListChangeEventArgs(ParentEventArgs<Page>.ChangeFlags.Removed, 1,
                    new int[] { index }, new Page[] { this.page });
                e.Initiator = initiator;
                from.Notify(e);
                e = new PageListChangeEventArgs(ParentEventArgs<Page>.ChangeFlags.Added, 1,
                    new int[] { to.IndexOf(this.page) }, new Page[] { this.page });
                e.Initiator = initiator;
                to.Notify(e);
            }
        }
    }
}
