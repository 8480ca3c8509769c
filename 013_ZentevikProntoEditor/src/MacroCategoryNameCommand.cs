/*
 * Swaps the name of a macro category with the name held by the command, then raises a Name change
 * event on the category. The event args type is the macro category one, but its flag value is
 * taken from PageAttributeChangeEventArgs.ChangeFlags. Notifications on the category are off
 * during the assignment. Undo and Redo repeat the swap with the command as initiator.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the name of a macro category.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class MacroCategoryNameCommand : Command
    {
        private MacroCategory category;
        private string name;

        public MacroCategoryNameCommand(MacroCategory category, string name)
        {
            this.category = category;
            this.name = name;
            this.description = Program.RM.GetString("CommandPageNameDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.category = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            // Notifications are off only while the name is set, so listeners receive just the Name
            // event sent below.
            this.category.SuppressNotifications = true;
            string previousName = this.category.Name;
            this.category.Name = this.name;
            // For example, renaming "Audio" to "Sound" leaves "Audio" in the field, and the next
            // Execute, called by undo, restores it and stores "Sound".
            this.name = previousName;
            this.category.SuppressNotifications = false;
            if (this.Notify)
            {
                MacroCategoryAttributeChangeEventArgs e = new MacroCategoryAttributeChangeEventArgs(PageAttributeChangeEventArgs.ChangeFlags.Name);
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
