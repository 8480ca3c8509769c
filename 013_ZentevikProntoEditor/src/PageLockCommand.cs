/*
 * Toggles a page's lock by swapping a stored value with the page's current one. The constructor
 * stores the inverse of the current state, so the first Execute flips the lock. Undo and Redo both
 * call Execute, so they flip it back and forth. Each call sends one Lock attribute event when
 * Notify is set.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Locks or unlocks a page.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class PageLockCommand : Command
    {
        private Page page;
        private bool locked;

        public PageLockCommand(Page page)
        {
            this.page = page;
            this.locked = !page.Locked;
            this.description = "Lock Page";
        }

        protected override void Dispose(bool disposing)
        {
            this.page = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.page.SuppressNotifications = true;
            bool previousLocked = this.page.Locked;
            this.page.Locked = this.locked;
            // The old value is kept so that the next call restores it. For example, on an unlocked
            // page the stored value is true, Execute locks the page and stores false, and Undo
            // unlocks it again.
            this.locked = previousLocked;
            this.page.SuppressNotifications = false;
            if (this.Notify)
            {
                PageAttributeChangeEventArgs e = new PageAttributeChangeEventArgs(PageAttributeChangeEventArgs.ChangeFlags.Lock);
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
