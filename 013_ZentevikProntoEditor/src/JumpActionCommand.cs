/*
 * Retargets a jump action with undo. The constructor stores a jump type, activity and page, and
 * each Execute writes all three into the action while keeping the action's previous three in their
 * place, so Undo and Redo, which call Execute again, toggle between the two targets. When Notify
 * is set, one change event carrying both the JumpType and Target flags is raised after the swap.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes where a jump action goes: its jump type, activity and page.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class JumpActionCommand : Command
    {
        private JumpAction action;
        private JumpActionType jumpType;
        private Activity activity;
        private Page page;

        public JumpActionCommand(JumpAction action, JumpActionType jumpType, Activity activity, Page page)
        {
            this.action = action;
            this.jumpType = jumpType;
            this.activity = activity;
            this.page = page;
            this.description = Program.RM.GetString("CommandJumpActionDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.action = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.action.SuppressNotifications = true;
            // All three old values are read before any is written, so the stored triple stays
            // whole; reading after a write would keep the new value instead of the old one.
            JumpActionType previousJumpType = this.action.JumpType;
            Activity previousActivity = this.action.Activity;
            Page previousPage = this.action.Page;
            this.action.JumpType = this.jumpType;
            this.action.Activity = this.activity;
            this.action.Page = this.page;
            this.jumpType = previousJumpType;
            this.activity = previousActivity;
            this.page = previousPage;
            this.action.SuppressNotifications = false;
            if (this.Notify)
            {
                JumpActionAttributeChangeEventArgs e = new JumpActionAttributeChangeEventArgs(JumpActionAttributeChangeEventArgs.ChangeFlags.JumpType | JumpActionAttributeChangeEventArgs.ChangeFlags.Target);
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
