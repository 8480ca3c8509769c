/*
 * Swaps the ProntoScript name of a macro category with the one held by the command, then raises a
 * ProntoScriptName change event on the category. As in the name command, the flag comes from
 * PageAttributeChangeEventArgs.ChangeFlags. Notifications are off while the property is set, and
 * Undo and Redo repeat the swap with the command as initiator.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the ProntoScript name of a macro category.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class MacroCategoryProntoScriptNameCommand : Command
    {
        private MacroCategory category;
        private string name;

        public MacroCategoryProntoScriptNameCommand(MacroCategory category, string name)
        {
            this.category = category;
            this.name = name;
            this.description = Program.RM.GetString("CommandProntoScript");
        }

        protected override void Dispose(bool disposing)
        {
            this.category = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            // Notifications are off only for the assignment and are switched back on before the
            // ProntoScriptName event is built.
            this.category.SuppressNotifications = true;
            string previousProntoScriptName = this.category.ProntoScriptName;
            this.category.ProntoScriptName = this.name;
            // For example, setting "tv" over "video" leaves "video" in the field, so the next
            // Execute restores it and stores "tv" for redo.
            this.name = previousProntoScriptName;
            this.category.SuppressNotifications = false;
            if (this.Notify)
            {
                MacroCategoryAttributeChangeEventArgs e = new MacroCategoryAttributeChangeEventArgs(PageAttributeChangeEventArgs.ChangeFlags.ProntoScriptName);
                e.Initiator = initiator;
                this.category.Notify(e);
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
