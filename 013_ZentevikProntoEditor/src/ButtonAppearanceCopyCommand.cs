/*
 * Copies one button's appearance onto another by running five child commands in order: background
 * colour, pressed background colour, images, dimension and label appearance. The values come from
 * the reference button when this command is built, not when it runs. The first four children are
 * silenced, and this command reports their changes itself with one appearance event and one
 * dimension event; the label child sends its own event. Undo runs the same children again, since
 * each one swaps its value.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Gives a button the look of another button: colours, images, size and label appearance. The
    /// parts are done by their own commands, in order, and undone the same way.
    /// </summary>
    public class ButtonAppearanceCopyCommand : Command
    {
        private ButtonItem button;
        /// <summary>
        /// Child commands in the order they are applied. Each one swaps its own value, so the same
        /// instances serve for undo.
        /// </summary>
        private Command[] commands;

        public ButtonAppearanceCopyCommand(ButtonItem button, ButtonItem refButton)
        {
            this.button = button;
            this.commands = new Command[]
            {
                new ButtonBackgroundColorCommand(button, refButton.BackgroundColor),
                new ButtonPressedBackgroundColorCommand(button, refButton.BackgroundColorPressed),
                new ButtonImagesCommand(button, refButton.Image, refButton.PressedImage),
                new ItemDimensionCommand(button, refButton.Dimension),
                new ItemLabelAppearanceCommand(button, refButton.Label)
            };
            // The label command keeps its own notice; this command sends the rest at once.
            for (int i = 0; i < 4; i++)
            {
                this.commands[i].Notify = false;
            }
            this.description = Program.RM.GetString("CommandButtonAppearanceCopyDescription");
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // The children are disposed together with this command.
                foreach (Command command in this.commands)
                {
                    command.Dispose();
                }
                this.button = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            foreach (Command command in this.commands)
            {
                // Stops at the first child that fails. Children already run stay applied, and no
                // event is sent.
                if (!command.Execute(initiator))
                {
                    return false;
                }
            }
            Send(initiator);
            return true;
        }

        public override bool Undo()
        {
            // Undo runs in the same forward order. This works because each child only swaps its
            // own value, independent of the others.
            foreach (Command command in this.commands)
            {
                if (!command.Undo())
                {
                    return false;
                }
            }
            Send(this);
            return true;
        }

        public override bool Redo()
        {
            return Execute(this);
        }

        private void Send(object initiator)
        {
            if (this.Notify)
            {
                ButtonAttributeChangeEventArgs e = new ButtonAttributeChangeEventArgs(ButtonAttributeChangeEventArgs.ChangeFlags.Appearance);
                e.Initiator = initiator;
                this.button.Notify(e);
                // The dimension change needs its own event because the dimension child was
                // silenced.
                ItemAttributeChangeEventArgs ie = new ItemAttributeChangeEventArgs(ItemAttributeChangeEventArgs.ChangeFlags.Dimension);
                ie.Initiator = initiator;
                this.button.Notify(ie);
            }
        }
    }
}
