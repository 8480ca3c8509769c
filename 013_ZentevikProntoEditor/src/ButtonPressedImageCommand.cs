/*
 * Replaces a button's pressed image, which is held apart from its Image. The previous pressed
 * image is stored, so each later call swaps them back. Only the PressedImage property and its
 * change flag are touched.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the pressed image of a button (null removes it).
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class ButtonPressedImageCommand : Command
    {
        private ButtonItem button;
        private ImageElement image;

        public ButtonPressedImageCommand(ButtonItem button, ImageElement image)
        {
            this.button = button;
            this.image = image;
            this.description = Program.RM.GetString("CommandButtonPressedImageDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.button = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.button.SuppressNotifications = true;
            // If null was passed to the constructor, the first Execute removes the pressed image
            // and saves it here, so Undo puts it back.
            ImageElement previousPressedImage = this.button.PressedImage;
            this.button.PressedImage = this.image;
            this.image = previousPressedImage;
            this.button.SuppressNotifications = false;
            if (this.Notify)
            {
                // The PressedImage flag, not Image, marks which attribute changed.
                ButtonAttributeChangeEventArgs e = new ButtonAttributeChangeEventArgs(ButtonAttributeChangeEventArgs.ChangeFlags.PressedImage);
                e.Initiator = initiator;
                this.button.Notify(e);
            }
            return true;
        }

        public override bool Undo()
        {
            // Undo reports the command as initiator, not the caller of the first Execute.
            return Execute(this);
        }

        public override bool Redo()
        {
            return Execute(this);
        }
    }
}
