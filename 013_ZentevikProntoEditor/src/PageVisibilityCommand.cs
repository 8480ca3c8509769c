/*
 * Toggles a page's Hidden flag as an undoable command. Execute inverts the flag rather than
 * setting a fixed value, so Undo and Redo just call it again. Each call sends one Visibility event
 * when Notify is set.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Summary description for PageVisibilityCommand.
    /// </summary>
    public class PageVisibilityCommand : Command
    {
        /// <summary>
        /// The only state is the page itself; the flag to restore is always the opposite of the
        /// current one.
        /// </summary>
        private Page page;

        // //////////////////// PageVisibilityCommand ///////////////////////////
        public PageVisibilityCommand(Page page)
        {
            this.page = page;
            this.description = Program.RM.GetString("CommandPageVisibilityDescription");
        } // PageVisibilityCommand


        //  //////////////////// Dispose ///////////////////////////
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.page = null;

                base.Dispose(disposing);  //let our parent clean up
                this.disposed = true;
            }
        } // Dispose


        // //////////////////// Execute ///////////////////////////
        public override bool Execute(object initiator)
        {
            // Suppression stops the Hidden setter from announcing the change itself; the single
            // Visibility event below replaces it.
            this.page.SuppressNotifications = true;

            if (this.page.Hidden)
            {
                this.page.Hidden = false;
            }
            else
            {
                this.page.Hidden = true;
            }

            this.page.SuppressNotifications = false;

            if (this.Notify)
            {
                PageAttributeChangeEventArgs e = new PageAttributeChangeEventArgs(PageAttributeChangeEventArgs.ChangeFlags.Visibility);
                e.Initiator = initiator;
                this.page.Notify(e);
            }

            return true;
        } // Execute


        // //////////////////// Undo ///////////////////////////
        public override bool Undo()
        {
            // A second toggle restores the earlier value, with the command itself named as
            // initiator.
            return this.Execute(this);
        } // Undo


        // //////////////////// Redo ///////////////////////////
        public override bool Redo()
        {
            return this.Execute(this);
        } // Redo
    }
}
