/*
 * Inserts a page into an activity while the activity's notifications are held back, then raises a
 * single Added event itself. Undo removes the page and Redo runs Execute again. The disposePage
 * flag records who owns the page: it becomes false once the activity holds the page and true after
 * Undo takes it out. Dispose disposes the page only while that flag is true.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Adds a page after a reference page (first when there is none). While the insert is undone the
    /// command owns the page and disposes it.
    /// </summary>
    public class PageInsertCommand : Command
    {
        private Page page;
        private Page referencePage;
        private Activity activity;
        /// <summary>
        /// This starts false, so a command disposed before any successful Undo leaves the page
        /// alone.
        /// </summary>
        private bool disposePage;

        public PageInsertCommand(Page page, Page referencePage, Activity activity)
        {
            this.page = page;
            this.referencePage = referencePage;
            this.activity = activity;
            this.description = Program.RM.GetString("CommandPageInsertCommandDescription");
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
                this.referencePage = null;
                this.activity = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            // Notifications are held back during the insert so that listeners hear of the change
            // once, through Send, with the initiator attached.
            this.activity.SuppressNotifications = true;
            int result = this.activity.InsertPageAfter(this.page, this.referencePage);
            this.activity.SuppressNotifications = false;
            if (result == -1)
            {
                return false;
            }
            // The activity now holds the page, so a later Dispose must not dispose it.
            this.disposePage = false;
            // The index is read after the insert, which gives listeners the page's new position.
            Send(ParentEventArgs<Page>.ChangeFlags.Added, this.activity.IndexOf(this.page), initiator);
            return true;
        }

        public override bool Undo()
        {
            // The index must be read before the removal, while the page is still in the activity;
            // the Removed event reports this old position.
            int shown = this.activity.IndexOf(this.page);
            this.activity.SuppressNotifications = true;
            int result = this.activity.RemovePage(this.page);
            this.activity.SuppressNotifications = false;
            if (result == -1)
            {
                return false;
            }
            this.disposePage = true;
            // The command passes itself as the initiator on undo, as Redo also does.
            Send(ParentEventArgs<Page>.ChangeFlags.Removed, shown, this);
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
