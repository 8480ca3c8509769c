namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Adds an action to an action list after a reference action (first when there is none). While the
    /// insert is undone the command owns the action and disposes it.
    /// </summary>
    public class ActionInsertCommand : Command
    {
        private Action action;
        private Action referenceAction;
        private ActionList actionList;
        private bool disposeAction;

        public ActionInsertCommand(Action action, Action referenceAction, ActionList actionList)
        {
            this.action = action;
            this.referenceAction = referenceAction;
            this.actionList = actionList;
            this.description = Program.RM.GetString("CommandActionInsertDescription");
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing && this.disposeAction && this.action != null)
                {
                    this.action.Dispose();
                }
                this.action = null;
                this.referenceAction = null;
                this.actionList = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            this.actionList.SuppressNotifications = true;
            int result = this.actionList.InsertActionAfter(this.action, this.referenceAction);
            this.actionList.SuppressNotifications = false;
            if (result == -1)
            {
                return false;
            }
            this.disposeAction = false;
            Send(ParentEventArgs<Action>.ChangeFlags.Added, this.actionList.IndexOf(this.action), initiator);
            return true;
        }

        public override bool Undo()
        {
            int shown = this.actionList.IndexOf(this.action);
            this.actionList.SuppressNotifications = true;
            int result = this.actionList.RemoveAction(this.action);
            this.actionList.SuppressNotifications = false;
            if (result == -1)
            {
                return false;
            }
            this.disposeAction = true;
            Send(ParentEventArgs<Action>.ChangeFlags.Removed, shown, this);
            return true;
        }

        public override bool Redo()
        {
            return Execute(this);
        }

        private void Send(ParentEventArgs<Action>.ChangeFlags change, int index, object initiator)
        {
            if (this.Notify)
            {
                ActionListChangeEventArgs e = new ActionListChangeEventArgs(change, 1, new int[] { index }, new Action[] { this.action });
                e.Initiator = initiator;
                this.actionList.Notify(e);
            }
        }
    }
}
