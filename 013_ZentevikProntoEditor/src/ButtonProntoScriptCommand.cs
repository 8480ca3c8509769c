/*
 * Replaces a button's ProntoScript text through the undo system by exchanging the stored script
 * with the button's current one. Undo and Redo call Execute again, so calls must alternate. The
 * change is made with notifications suppressed and reported by one ProntoScript event when Notify
 * is on.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the ProntoScript of a button.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class ButtonProntoScriptCommand : Command
    {
        private ButtonItem button;
        /// <summary>
        /// The script to apply next. After each Execute it holds the script that was replaced.
        /// </summary>
        private string script;

        public ButtonProntoScriptCommand(ButtonItem button, string script)
        {
            this.button = button;
            this.script = script;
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
            string previousProntoScript = this.button.ProntoScript;
            this.button.ProntoScript = this.script;
            this.script = previousProntoScript;
            this.button.SuppressNotifications = false;
            if (this.Notify)
            {
                // Sent only when Notify is on, with the initiator the caller passed; Undo and Redo
                // pass the command itself.
                ButtonAttributeChangeEventArgs e = new ButtonAttributeChangeEventArgs(ButtonAttributeChangeEventArgs.ChangeFlags.ProntoScript);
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
