/*
 * Takes a category out of a macro activity and inserts it again at the same index on undo. The
 * index returned by RemoveCategory is kept for InsertCategory, while the position reported to
 * listeners is read before the removal. The disposeCategory flag records whether the category is
 * currently cut out, and Dispose frees the category only in that state. Redo repeats the cut.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Takes a macro category out of the macro activity and remembers its position; while it is cut,
    /// the command owns the category and disposes it.
    /// </summary>
    public class MacroCategoryCutCommand : Command
    {
        private MacroCategory category;
        private MacroActivity macroActivity;
        private int index;
        /// <summary>
        /// This is true only between a successful cut and its undo, and only then does Dispose free
        /// the category.
        /// </summary>
        private bool disposeCategory;

        public MacroCategoryCutCommand(MacroCategory category, MacroActivity macroActivity)
        {
            this.category = category;
            this.macroActivity = macroActivity;
            this.description = Program.RM.GetString("CommandMacroCategoryCutCommandDescription");
        }

        protected override void Dispose(bool disposing)
        {
            // The disposed check lets Dispose run its cleanup only once, even if it is called
            // again.
            if (!this.disposed)
            {
                if (disposing && this.disposeCategory && this.category != null)
                {
                    this.category.Dispose();
                }
                this.category = null;
                this.macroActivity = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            // The position is read while the category is still in the activity, and the Removed
            // event reports that position.
            int shown = this.macroActivity.IndexOf(this.category);
            this.macroActivity.SuppressNotifications = true;
            this.index = this.macroActivity.RemoveCategory(this.category);
            this.macroActivity.SuppressNotifications = false;
            // -1 from RemoveCategory means nothing was removed. In that case ownership stays as it
            // was and no event is sent.
            if (this.index == -1)
            {
                return false;
            }
            this.disposeCategory = true;
            Send(ParentEventArgs<MacroCategory>.ChangeFlags.Removed, shown, initiator);
            return true;
        }

        public override bool Undo()
        {
            this.macroActivity.SuppressNotifications = true;
            // The category goes back at the index returned by the last successful cut.
            this.macroActivity.InsertCategory(this.index, this.category);
            this.macroActivity.SuppressNotifications = false;
            // The category is back in the activity, so the command must no longer dispose it.
            this.disposeCategory = false;
            // The position is read after the insert, so the Added event reports where the category
            // now sits.
            Send(ParentEventArgs<MacroCategory>.ChangeFlags.Added, this.macroActivity.IndexOf(this.category), this);
            return true;
        }

        public override bool Redo()
        {
            return Execute(this);
        }

        private void Send(ParentEventArgs<MacroCategory>.ChangeFlags change, int index, object initiator)
        {
            if (this.Notify)
            {
                // Every event covers exactly one category: a count of 1, one index and a
                // one-element category array.
                MacroCategoryListChangeEventArgs e = new MacroCategoryListChangeEventArgs(change, 1, new int[] { index }, new MacroCategory[] { this.category });
                e.Initiator = initiator;
                this.macroActivity.Notify(e);
            }
        }
    }
}
