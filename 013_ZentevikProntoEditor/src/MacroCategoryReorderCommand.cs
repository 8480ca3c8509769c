/*
 * Moves one macro category within a macro activity's category list and reports the move as a
 * single Reordered notice. Execute removes the category, keeps the index it had, and inserts it
 * after the reference category. Undo removes it again and reinserts it at that index, and Redo
 * runs Execute again. Every list change runs with the activity's SuppressNotifications set, and
 * the notice goes out through Send only when Notify is true.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Moves a macro category to the place after a reference category; undo puts it back at its old
    /// position.
    /// </summary>
    public class MacroCategoryReorderCommand : Command
    {
        private MacroCategory category;
        private MacroCategory referenceCategory;
        private MacroActivity macroActivity;
        /// <summary>
        /// Position the category held before Execute removed it; Undo reinserts the category at
        /// this index.
        /// </summary>
        private int index;

        public MacroCategoryReorderCommand(MacroCategory category, MacroCategory referenceCategory, MacroActivity macroActivity)
        {
            this.category = category;
            this.referenceCategory = referenceCategory;
            this.macroActivity = macroActivity;
            this.description = Program.RM.GetString("CommandMacroCategoryReorderDescription");
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.category = null;
                this.referenceCategory = null;
                this.macroActivity = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            // Moving a category after itself is refused before the list is touched.
            if (this.category == this.referenceCategory)
            {
                return false;
            }
            this.macroActivity.SuppressNotifications = true;
            // RemoveCategory returns the old position, or -1 when the category is not in the list,
            // in which case nothing has changed.
            this.index = this.macroActivity.RemoveCategory(this.category);
            if (this.index == -1)
            {
                this.macroActivity.SuppressNotifications = false;
                return false;
            }
            // Example: with categories A, B, C, moving B after A removes B from index 1 and
            // inserts it at index 1 again, so the result equals the old index and Execute returns
            // false rather than report an empty move.
            int result = this.macroActivity.InsertCategoryAfter(this.category, this.referenceCategory);
            // No move, or a failed insert: the category goes back where it was.
            if (result == this.index || result == -1)
            {
                this.macroActivity.RemoveCategory(this.category);
                this.macroActivity.InsertCategory(this.index, this.category);
                this.macroActivity.SuppressNotifications = false;
                return false;
            }
            this.macroActivity.SuppressNotifications = false;
            // The index is read after the move, so the notice carries the new position.
            Send(ParentEventArgs<MacroCategory>.ChangeFlags.Reordered, this.macroActivity.IndexOf(this.category), initiator);
            return true;
        }

        public override bool Undo()
        {
            this.macroActivity.SuppressNotifications = true;
            this.macroActivity.RemoveCategory(this.category);
            // After Execute the category is still in the list, so it is removed before being
            // reinserted at the remembered index.
            this.macroActivity.InsertCategory(this.index, this.category);
            this.macroActivity.SuppressNotifications = false;
            Send(ParentEventArgs<MacroCategory>.ChangeFlags.Reordered, this.macroActivity.IndexOf(this.category), this);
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
