/*
 * Sets a button's normal and pressed images in one step by exchanging both stored images with the
 * button's current pair. The two always change together, so undo never leaves a mismatched pair. A
 * single event flags both Image and PressedImage. Undo and Redo call Execute again, so calls must
 * alternate.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the normal and the pressed image of a button together.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class ButtonImagesCommand : Command
    {
        private ButtonItem button;
        private ImageElement image;
        /// <summary>
        /// Together with the normal image, this is the pair to apply next. After each Execute the
        /// two fields hold the pair that was replaced.
        /// </summary>
        private ImageElement pressedImage;

        public ButtonImagesCommand(ButtonItem button, ImageElement image, ImageElement pressedImage)
        {
            this.button = button;
            this.image = image;
            this.pressedImage = pressedImage;
            this.description = Program.RM.GetString("CommandButtonImagesDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.button = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.button.SuppressNotifications = true;
            // Both old images are read before either is set, so the pair is swapped as a unit.
            ImageElement previousImage = this.button.Image;
            ImageElement previousPressedImage = this.button.PressedImage;
            this.button.Image = this.image;
            this.button.PressedImage = this.pressedImage;
            this.image = previousImage;
            this.pressedImage = previousPressedImage;
            this.button.SuppressNotifications = false;
            if (this.Notify)
            {
                // One event carries both flags, so listeners see a single change for the pair.
                ButtonAttributeChangeEventArgs e = new ButtonAttributeChangeEventArgs(ButtonAttributeChangeEventArgs.ChangeFlags.Image | ButtonAttributeChangeEventArgs.ChangeFlags.PressedImage);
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
