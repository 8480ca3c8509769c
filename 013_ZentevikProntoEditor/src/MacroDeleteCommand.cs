/*
 * Marks a macro as deleted in its category and reverses that with a restore, sending one Deleted
 * or Restored notice per step. The macro stays with the category throughout, so the command never
 * disposes it; Dispose only drops its references.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Marks a macro as deleted; undo restores it in place.
    /// </summary>
    public class MacroDeleteCommand : Command
    {
        private Macro macro;
        private MacroCategory category;

        public MacroDeleteCommand(Macro macro, MacroCategory category)
        {
            this.macro = macro;
            this.category = category;
            this.description = Program.RM.GetString("CommandMacroDeleteDescription");
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.macro = null;
                this.category = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            // Taken before DeleteItem, so the notice carries the position the macro had while it
            // was visible.
            int shown = this.category.IndexOf(this.macro);
            this.category.SuppressNotifications = true;
            int result = this.category.DeleteItem(this.macro);
            this.category.SuppressNotifications = false;
            // -1 from DeleteItem means nothing was deleted, so no notice is sent and the step
            // reports failure.
            if (result == -1)
            {
                return false;
            }
            Send(ParentEventArgs<Macro>.ChangeFlags.Deleted, shown, initiator);
            return true;
        }

        public override bool Undo()
        {
            this.category.SuppressNotifications = true;
            int result = this.category.RestoreItem(this.macro);
            this.category.SuppressNotifications = false;
            // A failed restore returns false without a notice.
            if (result == -1)
            {
                return false;
            }
            // The position is read after the restore, since the macro sits there again.
            Send(ParentEventArgs<Macro>.ChangeFlags.Restored, this.category.IndexOf(this.macro), this);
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
