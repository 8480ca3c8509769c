/*
 * Deletes a category by marking it rather than removing it, so undo restores the same object and
 * the command never has to own or dispose it. Execute counts as done only when DeletePage does not
 * return -1 and the category then reports Deleted. Undo counts as done only when RestorePage does
 * not return -1. Listeners receive Deleted or Restored list events that carry the category's
 * position.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Marks a macro category as deleted; undo restores it in place.
    /// </summary>
    public class MacroCategoryDeleteCommand : Command
    {
        private MacroCategory category;
        private MacroActivity macroActivity;

        public MacroCategoryDeleteCommand(MacroCategory category, MacroActivity macroActivity)
        {
            this.category = category;
            this.macroActivity = macroActivity;
            this.description = Program.RM.GetString("CommandMacroCategoryDeleteCommandDescription");
        }

        /// <summary>
        /// Only the references are dropped here; unlike the cut and insert commands, this command
        /// never disposes the category.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.category = null;
                this.macroActivity = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            // The position is taken before DeletePage runs, and the Deleted event reports that
            // earlier position.
            int shown = this.macroActivity.IndexOf(this.category);
            this.macroActivity.SuppressNotifications = true;
            int result = this.macroActivity.DeletePage(this.category);
            this.macroActivity.SuppressNotifications = false;
            // DeletePage refuses the last category and then returns -1.
            if (result == -1 || !this.category.Deleted)
            {
                // If either check fails, the command sends no event and returns false, even when
                // DeletePage returned a value other than -1.
                return false;
            }
            Send(ParentEventArgs<MacroCategory>.ChangeFlags.Deleted, shown, initiator);
            return true;
        }

        public override bool Undo()
        {
            this.macroActivity.SuppressNotifications = true;
            int result = this.macroActivity.RestorePage(this.category);
            this.macroActivity.SuppressNotifications = false;
            if (result == -1)
            {
                // A failed restore sends no event, and the category keeps its deleted mark.
                return false;
            }
            // The position is read after RestorePage, so the Restored event reports where the
            // category now is.
            Send(ParentEventArgs<MacroCategory>.ChangeFlags.Restored, this.macroActivity.IndexOf(this.category), this);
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
                MacroCategoryListChangeEventArgs e = new MacroCategoryListChangeEventArgs(change, 1, new int[] { index }, new MacroCategory[] { this.category });
                e.Initiator = initiator;
                this.macroActivity.Notify(e);
            }
        }
    }
}
