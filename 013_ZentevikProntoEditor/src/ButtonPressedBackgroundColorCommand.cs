/*
 * Sets a button's pressed background colour through the undo system by exchanging the stored
 * colour with the button's current one. Undo and Redo both call Execute again, so calls must
 * alternate. The change is made with notifications suppressed and reported afterwards by one
 * PressedBackColor event when Notify is on, which lets a parent command silence it.
 */
using System.Drawing;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the pressed background colour of a button.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class ButtonPressedBackgroundColorCommand : Command
    {
        private ButtonItem button;
        /// <summary>
        /// The pressed colour to apply next. After each Execute it holds the colour that was
        /// replaced.
        /// </summary>
        private Color color;

        public ButtonPressedBackgroundColorCommand(ButtonItem button, Color color)
        {
            this.button = button;
            this.color = color;
            this.description = Program.RM.GetString("CommandButtonPressedBackgroundColorDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.button = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.button.SuppressNotifications = true;
            Color previousBackgroundColorPressed = this.button.BackgroundColorPressed;
            this.button.BackgroundColorPressed = this.color;
            this.color = previousBackgroundColorPressed;
            this.button.SuppressNotifications = false;
            if (this.Notify)
            {
                // Sent only when Notify is on, with the initiator the caller passed.
                ButtonAttributeChangeEventArgs e = new ButtonAttributeChangeEventArgs(ButtonAttributeChangeEventArgs.ChangeFlags.PressedBackColor);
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
