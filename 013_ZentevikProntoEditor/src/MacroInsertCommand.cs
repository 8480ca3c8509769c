/*
 * Inserts a macro into a category after a reference macro, and Undo removes it again; Redo runs
 * the insert again. Each step changes the category with SuppressNotifications set, then sends one
 * Added or Removed notice if Notify is true. The disposeMacro flag starts false, so Dispose leaves
 * the macro alone when the command never ran or the insert is in place. Only after a successful
 * Undo does Dispose release the macro.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Adds a macro to a category after a reference macro (at the end when there is none). While the
    /// insert is undone the command owns the macro and disposes it.
    /// </summary>
    public class MacroInsertCommand : Command
    {
        private Macro macro;
        private Macro referenceMacro;
        private MacroCategory category;
        private MacroActivity macroActivity;
        private bool disposeMacro;

        public MacroInsertCommand(Macro macro, Macro referenceMacro, MacroCategory category, MacroActivity macroActivity)
        {
            this.macro = macro;
            this.referenceMacro = referenceMacro;
            this.category = category;
            this.macroActivity = macroActivity;
            this.description = Program.RM.GetString("CommandMacroInsertCommandDescription");
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing && this.disposeMacro && this.macro != null)
                {
                    this.macro.Dispose();
                }
                this.macro = null;
                this.referenceMacro = null;
                this.category = null;
                this.macroActivity = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            this.category.SuppressNotifications = true;
            // InsertMacroAfter returns -1 on failure; the flag and the notice are then left as
            // they were.
            int result = this.category.InsertMacroAfter(this.macro, this.referenceMacro);
            this.category.SuppressNotifications = false;
            if (result == -1)
            {
                return false;
            }
            // The macro now belongs to the category, so disposing the command must not dispose it.
            this.disposeMacro = false;
            Send(ParentEventArgs<Macro>.ChangeFlags.Added, this.category.IndexOf(this.macro), initiator);
            return true;
        }

        public override bool Undo()
        {
            // Read before the removal, while the macro still has a position to report.
            int shown = this.category.IndexOf(this.macro);
            this.category.SuppressNotifications = true;
            int result = this.category.RemoveMacro(this.macro);
            this.category.SuppressNotifications = false;
            if (result == -1)
            {
                return false;
            }
            // From here on, Dispose releases the macro unless a Redo puts it back into the
            // category first.
            this.disposeMacro = true;
            Send(ParentEventArgs<Macro>.ChangeFlags.Removed, shown, this);
            return true;
        }

        public override bool Redo()
        {
            return Execute(this);
        }

        private void Send(ParentEventArgs<Macro>.ChangeFlags change, int index, object initiator)
        {
            if (this.Notify)
            {
                MacroListChangeEventArgs e = new MacroListChangeEventArgs(change, 1, new int[] { index }, new Macro[] { this.macro });
                e.Initiator = initiator;
                this.category.Notify(e);
            }
        }
    }
}
