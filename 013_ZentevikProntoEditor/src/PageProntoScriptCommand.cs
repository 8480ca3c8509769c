/*
 * Replaces a page's script text by swapping a stored script with the page's current one. Execute
 * applies the stored text and keeps the old text. Undo and Redo both call Execute, so each call
 * swaps the two again. Notifications are held back during the change, and one ProntoScript
 * attribute event follows it when Notify is set.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the ProntoScript of a page.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class PageProntoScriptCommand : Command
    {
        private Page page;
        private string script;

        public PageProntoScriptCommand(Page page, string script)
        {
            this.page = page;
            this.script = script;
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
            string previousProntoScript = this.page.ProntoScript;
            this.page.ProntoScript = this.script;
            // For example, with script A on the page and B stored, Execute leaves B on the page
            // and A stored, and Undo puts A back.
            this.script = previousProntoScript;
            this.page.SuppressNotifications = false;
            if (this.Notify)
            {
                PageAttributeChangeEventArgs e = new PageAttributeChangeEventArgs(PageAttributeChangeEventArgs.ChangeFlags.ProntoScript);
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
