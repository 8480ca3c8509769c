/*
 * Points a macro action at another macro by swapping both its category and its macro with the pair
 * held by the command, then raises one Target change event. Both old values are read before either
 * new one is set, so the stored pair always comes from the same moment and undo restores both.
 * Undo and Redo repeat the swap with the command as initiator.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the macro a macro action runs, and its category.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class MacroActionCommand : Command
    {
        private MacroAction action;
        private MacroCategory category;
        private Macro macro;

        public MacroActionCommand(MacroAction action, MacroCategory category, Macro macro)
        {
            this.action = action;
            this.category = category;
            this.macro = macro;
            this.description = "Change Macro Action";
        }

        protected override void Dispose(bool disposing)
        {
            this.action = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.action.SuppressNotifications = true;
            MacroCategory previousMacroCategory = this.action.MacroCategory;
            Macro previousMacro = this.action.Macro;
            // The category is set before the macro, and both are written while notifications are
            // off, so listeners see only the single Target event.
            this.action.MacroCategory = this.category;
            this.action.Macro = this.macro;
            // For example, if the action uses category K and macro M and the command holds K2/M2,
            // after Execute the action uses K2/M2 and the command holds K/M.
            this.category = previousMacroCategory;
            this.macro = previousMacro;
            this.action.SuppressNotifications = false;
            if (this.Notify)
            {
                MacroActionAttributeChangeEventArgs e = new MacroActionAttributeChangeEventArgs(MacroActionAttributeChangeEventArgs.ChangeFlags.Target);
                e.Initiator = initiator;
                this.action.Notify(e);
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
