/*
 * Sets which hard key a button is linked to. The replaced key is kept in the keyId field, so each
 * later Execute, Undo or Redo restores the other one.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Chooses the hard key a button is linked to.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class ButtonHardKeyLinkCommand : Command
    {
        private ButtonItem button;
        private KeyId keyId;

        public ButtonHardKeyLinkCommand(ButtonItem button, KeyId keyId)
        {
            this.button = button;
            this.keyId = keyId;
            this.description = Program.RM.GetString("CommandButtonActionListDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.button = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.button.SuppressNotifications = true;
            KeyId previousKeyId = this.button.KeyId;
            this.button.KeyId = this.keyId;
            // Swap step: if the button had key B and the command held A, the button now has A and
            // the field holds B. The next call reverses this.
            this.keyId = previousKeyId;
            this.button.SuppressNotifications = false;
            if (this.Notify)
            {
                ButtonAttributeChangeEventArgs e = new ButtonAttributeChangeEventArgs(ButtonAttributeChangeEventArgs.ChangeFlags.HardKeyLink);
                e.Initiator = initiator;
                this.button.Notify(e);
            }
            return true;
        }

        public override bool Undo()
        {
            // Passing this as initiator means listeners receive the command itself on undo,
            // whereas the first execution passes on the caller's initiator.
            return Execute(this);
        }

        public override bool Redo()
        {
            return Execute(this);
        }
    }
}
