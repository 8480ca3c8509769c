namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Switches a hard key between using the system activity's key (punch through) and its own copy.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class KeyPunchThroughCommand : Command
    {
        private HardKey key;
        private bool punchThrough;

        public KeyPunchThroughCommand(HardKey key)
        {
            this.key = key;
            this.punchThrough = !key.PunchThrough;
            this.description = Program.RM.GetString("CommandKeyPunchThroughDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.key = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.key.SuppressNotifications = true;
            bool previousPunchThrough = this.key.PunchThrough;
            this.key.PunchThrough = this.punchThrough;
            this.punchThrough = previousPunchThrough;
            this.key.SuppressNotifications = false;
            if (this.Notify)
            {
                HardKeyAttributeChangeEventArgs e = new HardKeyAttributeChangeEventArgs(HardKeyAttributeChangeEventArgs.ChangeFlags.PunchThrough);
                e.Initiator = initiator;
                this.key.Notify(e);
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
