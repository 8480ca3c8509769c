namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Pastes a macro category after a reference category (at the end when there is none). While the
    /// paste is undone the command owns the category and disposes it.
    /// </summary>
    public class MacroCategoryPasteCommand : Command
    {
        private MacroCategory category;
        private MacroCategory referenceCategory;
        private MacroActivity macroActivity;
        private bool disposeCategory;

        public MacroCategoryPasteCommand(MacroCategory category, MacroCategory referenceCategory, MacroActivity macroActivity)
        {
            this.category = category;
            this.referenceCategory = referenceCategory;
            this.macroActivity = macroActivity;
            this.description = Program.RM.GetString("CommandMacroCategoryPasteDescription");
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing && this.disposeCategory && this.category != null)
                {
                    this.category.Dispose();
                }
                this.category = null;
                this.referenceCategory = null;
                this.macroActivity = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            this.macroActivity.SuppressNotifications = true;
            int result = (this.referenceCategory == null) ? this.macroActivity.AddCategory(this.category)
                : this.macroActivity.InsertCategoryAfter(this.category, this.referenceCategory);
            this.macroActivity.SuppressNotifications = false;
            if (result == -1)
            {
                return false;
            }
            this.disposeCategory = false;
            Send(ParentEventArgs<MacroCategory>.ChangeFlags.Added, this.macroActivity.IndexOf(this.category), initiator);
            return true;
        }

        public override bool Undo()
        {
            int shown = this.macroActivity.IndexOf(this.category);
            this.macroActivity.SuppressNotifications = true;
            int result = this.macroActivity.RemoveCategory(this.category);
            this.macroActivity.SuppressNotifications = false;
            if (result == -1)
            {
                return false;
            }
            this.disposeCategory = true;
            Send(ParentEventArgs<MacroCategory>.ChangeFlags.Removed, shown, this);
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
