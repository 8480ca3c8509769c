/*
 * Sets an overlay action's display mode and transition mode together and stores the replaced pair,
 * so each call reverses the one before. Example: the action has mode M1 with transition T1, and
 * the command is built with M2 and T2. After Execute the action holds M2 and T2 and the command
 * holds M1 and T1; Undo swaps them back.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes how an overlay action shows the overlay page: display mode and animation.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class OverlayActionCommand : Command
    {
        private OverlayAction action;
        private OverlayDisplayMode displayMode;
        private JumpTransitionMode transitionMode;

        public OverlayActionCommand(OverlayAction action, OverlayDisplayMode displayMode, JumpTransitionMode transitionMode)
        {
            this.action = action;
            this.displayMode = displayMode;
            this.transitionMode = transitionMode;
            this.description = Program.RM.GetString("CommandJumpActionDescription");
        }

        protected override void Dispose(bool disposing)
        {
            // Only the action reference is dropped; the stored modes stay in their fields.
            this.action = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.action.SuppressNotifications = true;
            OverlayDisplayMode previousOverlayDisplayMode = this.action.OverlayDisplayMode;
            JumpTransitionMode previousJumpTransitionMode = this.action.JumpTransitionMode;
            this.action.OverlayDisplayMode = this.displayMode;
            this.action.JumpTransitionMode = this.transitionMode;
            this.displayMode = previousOverlayDisplayMode;
            this.transitionMode = previousJumpTransitionMode;
            // Both values are written while notifications are suppressed, so the change goes out
            // only through the notice below.
            this.action.SuppressNotifications = false;
            if (this.Notify)
            {
                // One notice carries both flags combined, since every call changes both values.
                JumpActionAttributeChangeEventArgs e = new JumpActionAttributeChangeEventArgs(JumpActionAttributeChangeEventArgs.ChangeFlags.OverlayDisplayMode | JumpActionAttributeChangeEventArgs.ChangeFlags.TransitionMode);
                e.Initiator = initiator;
                this.action.Notify(e);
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
