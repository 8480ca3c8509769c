namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the interval (ms) at which the page script repeats; 0 runs it once.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class PageProntoScriptRepeatIntervalCommand : Command
    {
        private Page page;
        private int interval;

        public PageProntoScriptRepeatIntervalCommand(Page page, int interval)
        {
            this.page = page;
            this.interval = interval;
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
            int previousProntoScriptRepeatInterval = this.page.ProntoScriptRepeatInterval;
            this.page.ProntoScriptRepeatInterval = this.interval;
            this.interval = previousProntoScriptRepeatInterval;
            this.page.SuppressNotifications = false;
            if (this.Notify)
            {
                PageAttributeChangeEventArgs e = new PageAttributeChangeEventArgs(PageAttributeChangeEventArgs.ChangeFlags.ProntoScriptRepeatInterval);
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
