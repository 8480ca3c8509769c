namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Links a button to a hard key of its activity, or removes the link.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class ButtonHardKeyLinkActiveCommand : Command
    {
        private ButtonItem button;
        private bool linked;

        public ButtonHardKeyLinkActiveCommand(ButtonItem button)
        {
            this.button = button;
            this.linked = !button.IsLinkedToHardKey;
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
            bool previousIsLinkedToHardKey = this.button.IsLinkedToHardKey;
            this.button.IsLinkedToHardKey = this.linked;
            this.linked = previousIsLinkedToHardKey;
            this.button.SuppressNotifications = false;
            if (this.Notify)
            {
                ButtonAttributeChangeEventArgs e = new ButtonAttributeChangeEventArgs(ButtonAttributeChangeEventArgs.ChangeFlags.HardKeyLinkActive);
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
