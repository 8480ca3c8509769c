/*
 * Renames a page by swapping a stored name with the page's current one. Execute applies the new
 * name and keeps the old one. Undo and Redo both call Execute, so each call swaps the two names
 * back. Notifications are held back during the change, and one Name attribute event is sent
 * afterwards when Notify is set.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the name of a page.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class PageNameCommand : Command
    {
        private Page page;
        private string name;

        public PageNameCommand(Page page, string name)
        {
            this.page = page;
            this.name = name;
            this.description = Program.RM.GetString("CommandPageNameDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.page = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.page.SuppressNotifications = true;
            string previousName = this.page.Name;
            this.page.Name = this.name;
            // After this step the field holds the name that the next call restores.
            this.name = previousName;
            this.page.SuppressNotifications = false;
            if (this.Notify)
            {
                PageAttributeChangeEventArgs e = new PageAttributeChangeEventArgs(PageAttributeChangeEventArgs.ChangeFlags.Name);
                e.Initiator = initiator;
                this.page.Notify(e);
            }
            return true;
        }

        public override bool Undo()
        {
            return Execute(this);
        }

        public override bool Redo()
        {
            return Execute(this);
        }
    }
}
