/*
 * Removes a macro from its category, keeps the removed position for Undo, and sends one Removed or
 * Added notice per step. The disposeMacro flag tracks ownership: Execute sets it once the macro is
 * out of the category, Undo clears it after putting the macro back, and Dispose disposes the macro
 * only while the flag is set.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Takes a macro out of its category and remembers its position; while it is cut, the command owns
    /// the macro and disposes it.
    /// </summary>
    public class MacroCutCommand : Command
    {
        private Macro macro;
        private MacroCategory category;
        /// <summary>
        /// Position returned by RemoveMacro; Undo reinserts the macro at this index.
        /// </summary>
        private int index;
        private bool disposeMacro;

        public MacroCutCommand(Macro macro, MacroCategory category)
        {
            this.macro = macro;
            this.category = category;
            this.description = Program.RM.GetString("CommandMacroCutCommandDescription");
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // The macro is disposed only on an explicit Dispose call and only while it is cut,
                // so a macro back in its category stays alive.
                if (disposing && this.disposeMacro && this.macro != null)
                {
                    this.macro.Dispose();
                }
                this.macro = null;
                this.category = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            // Read before the removal, so the notice names the position the macro held while it
            // was still in the category.
            int shown = this.category.IndexOf(this.macro);
            this.category.SuppressNotifications = true;
            this.index = this.category.RemoveMacro(this.macro);
            this.category.SuppressNotifications = false;
            if (this.index == -1)
            {
                // A -1 result means the macro was not removed, so ownership stays unchanged and no
                // notice is sent.
                return false;
            }
            this.disposeMacro = true;
            Send(ParentEventArgs<Macro>.ChangeFlags.Removed, shown, initiator);
            return true;
        }

        public override bool Undo()
        {
            this.category.SuppressNotifications = true;
            this.category.InsertMacro(this.index, this.macro);
            this.category.SuppressNotifications = false;
            this.disposeMacro = false;
            Send(ParentEventArgs<Macro>.ChangeFlags.Added, this.category.IndexOf(this.macro), this);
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
