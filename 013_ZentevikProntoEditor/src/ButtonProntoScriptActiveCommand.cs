/*
 * Toggles whether a button uses its ProntoScript instead of its action list, through the undo
 * system. Execute exchanges the stored flag with the button's current flag, so Undo and Redo just
 * call Execute again and calls must alternate. One ProntoScriptActive event reports the change
 * when Notify is on.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Switches a button between its action list and its ProntoScript.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class ButtonProntoScriptActiveCommand : Command
    {
        private ButtonItem button;
        private bool active;

        public ButtonProntoScriptActiveCommand(ButtonItem button)
        {
            this.button = button;
            // The stored flag starts as the opposite of the current state, so the first Execute
            // toggles it. Example: the button is inactive, so the field starts true; Execute sets
            // the button to true and stores false for Undo.
            this.active = !button.IsProntoScriptActive;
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
            bool previousIsProntoScriptActive = this.button.IsProntoScriptActive;
            this.button.IsProntoScriptActive = this.active;
            this.active = previousIsProntoScriptActive;
            this.button.SuppressNotifications = false;
            if (this.Notify)
            {
                // Sent after notifications are turned back on, so listeners see the new flag.
                ButtonAttributeChangeEventArgs e = new ButtonAttributeChangeEventArgs(ButtonAttributeChangeEventArgs.ChangeFlags.ProntoScriptActive);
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
