/*
 * Moves a page within an activity so that it sits after a reference page, as an undoable command.
 * Execute removes the page and keeps the index it had. It then inserts the page after the
 * reference page. If the page lands at its old index, or the insert fails, Execute returns false,
 * and for a failed insert it first puts the page back. List edits run with the activity's
 * notifications suppressed, and a single Reordered event follows. Undo removes the page and
 * reinserts it at the saved index, while Redo simply runs Execute again.
 */
using System;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Summary description for PageReorderCommand.
    /// </summary>
    public class PageReorderCommand : Command
    {
        private Page page;
        private Page referencePage;
        /// <summary>
        /// Position the page held before Execute removed it; Undo reinserts the page here.
        /// </summary>
        private int index;
        private Activity activity;

        // //////////////////// PageReorderCommand ///////////////////////////
        public PageReorderCommand(Page page, Page referencePage, Activity activity)
        {
            this.page = page;
            this.referencePage = referencePage;
            this.activity = activity;
            this.description = Program.RM.GetString("CommandPageReorderDescription");
        } // PageReorderCommand


        // //////////////////// Dispose ///////////////////////////
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.page = null;
                this.referencePage = null;
                this.activity = null;

                base.Dispose(disposing);  //let our parent clean up
                this.disposed = true;
            }
        } // Dispose


        // //////////////////// Execute ///////////////////////////
        public override bool Execute(object initiator)
        {
            // Suppression keeps the remove and insert calls from raising events of their own;
            // every exit path below turns it back off.
            this.activity.SuppressNotifications = true;

            index = this.activity.RemovePage(this.page);
            // -1 means the page was not in the activity, so nothing was changed.
            if (index == -1)
            {
                this.activity.SuppressNotifications = false;
                return false;
            }

            int result = this.activity.InsertPageAfter(this.page, this.referencePage);

            // When the index returned by the insert equals the saved one, the page ended up where
            // it started and no event is sent.
            if (result == this.index)
            {
                this.activity.SuppressNotifications = false;
                return false;  // no change in position
            }

            // The page has already been removed at this point, so it is put back at its old index
            // to leave the list as it was.
            if (result == -1)
            {
                this.activity.InsertPage(this.index, this.page);
                this.activity.SuppressNotifications = false;
                return false;  // can't move page this way
            }

            this.activity.SuppressNotifications = false;

            if (this.Notify)
            {
                PageListChangeEventArgs e = new PageListChangeEventArgs(ParentEventArgs<Page>.ChangeFlags.Reordered);
                e.Count = 1;
                e.Index = new int[e.Count];
                e.Item = new Page[e.Count];
                // Read after the insert, so the event carries the page's new position.
                e.Index[0] = this.activity.IndexOf(this.page);
                e.Item[0] = this.page;
                e.Initiator = initiator;
                this.activity.Notify(e);
            }

            return true;
        } // Execute


        // //////////////////// Undo ///////////////////////////
        public override bool Undo()
        {
            this.activity.SuppressNotifications = true;

            // The page's current position, the one Execute gave it, is captured before it is moved
            // back.
            int result = this.activity.RemovePage(this.page);

            this.activity.InsertPage(this.index, this.page);

            this.activity.SuppressNotifications = false;

            if (this.Notify)
            {
                PageListChangeEventArgs e = new PageListChangeEventArgs(ParentEventArgs<Page>.ChangeFlags.Reordered);
                e.Count = 1;
                e.Index = new int[e.Count];
                e.Item = new Page[e.Count];
                e.Index[0] = this.activity.IndexOf(this.page);
                e.Item[0] = this.page;
                e.Initiator = this;
                // Stores the post-Execute position in the index field.
                this.index = result;
                this.activity.Notify(e);
            }

            return true;
        } // Undo


        // //////////////////// Redo ///////////////////////////
        public override bool Redo()
        {
            // Redo removes the page again and reinserts it after the same reference page.
            return this.Execute(this);
        } // Redo
    }
}
