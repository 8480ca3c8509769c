/*
 * Changes a page's ProntoScript name by swapping a stored name with the page's current one.
 * Execute, Undo and Redo all perform the same swap, so each call reverses the one before it.
 * Notifications are held back during the change, and one ProntoScriptName attribute event follows
 * it when Notify is set. The description uses the same resource string as the script command.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the ProntoScript name of a page.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class PageProntoScriptNameCommand : Command
    {
        private Page page;
        private string name;

        public PageProntoScriptNameCommand(Page page, string name)
        {
            this.page = page;
            this.name = name;
            this.description = Program.RM.GetString("CommandProntoScript");
        }

        protected override void Dispose(bool disposing)
        {
            this.page = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.page.SuppressNotifications = true;
            string previousProntoScriptName = this.page.ProntoScriptName;
            this.page.ProntoScriptName = this.name;
            // For example, with name X on the page and Y stored, Execute leaves Y on the page and
            // X stored, ready for Undo.
            this.name = previousProntoScriptName;
            this.page.SuppressNotifications = false;
            if (this.Notify)
            {
                PageAttributeChangeEventArgs e = new PageAttributeChangeEventArgs(PageAttributeChangeEventArgs.ChangeFlags.ProntoScriptName);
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
