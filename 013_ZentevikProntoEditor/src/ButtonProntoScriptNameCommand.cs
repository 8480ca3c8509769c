/*
 * Replaces a button's ProntoScript name through the undo system by exchanging the stored name with
 * the button's current one. Undo and Redo both call Execute again, so calls must alternate. The
 * change is made with the button's notifications suppressed and reported afterwards by one
 * ProntoScriptName event when Notify is on.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the ProntoScript name of a button.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class ButtonProntoScriptNameCommand : Command
    {
        private ButtonItem button;
        /// <summary>
        /// The name to apply next. After each Execute it holds the name that was replaced.
        /// </summary>
        private string name;

        public ButtonProntoScriptNameCommand(ButtonItem button, string name)
        {
            this.button = button;
            this.name = name;
            this.description = Program.RM.GetString("CommandProntoScript");
        }

        protected override void Dispose(bool disposing)
        {
            this.button = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.button.SuppressNotifications = true;
            string previousProntoScriptName = this.button.ProntoScriptName;
            this.button.ProntoScriptName = this.name;
            this.name = previousProntoScriptName;
            this.button.SuppressNotifications = false;
            if (this.Notify)
            {
                // Sent only when Notify is on, with the initiator the caller passed.
                ButtonAttributeChangeEventArgs e = new ButtonAttributeChangeEventArgs(ButtonAttributeChangeEventArgs.ChangeFlags.ProntoScriptName);
                e.Initiator = initiator;
                this.button.Notify(e);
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
