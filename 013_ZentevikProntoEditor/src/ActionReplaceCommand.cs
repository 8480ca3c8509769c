/*
 * Replaces an action list's whole contents with another collection while the list's notifications
 * are suppressed, then reports the change as one Removed event for the outgoing actions and one
 * Added event for the incoming ones. Execute reads the list's current actions only on its first
 * run, so later undo and redo move the same two sets back and forth. The replaced flag records
 * which set is out of the list, and Dispose relies on it.
 */
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Replaces all actions of an action list with other actions; undo puts the old ones back. The
    /// command owns and disposes whichever set is out of the list.
    /// </summary>
    public class ActionReplaceCommand : Command
    {
        private ActionList actionList;
        private Collection<Action> actions;
        private Collection<Action> oldActions;
        /// <summary>
        /// True after Execute or Redo and false after Undo or before any run; Dispose picks the
        /// collection to free from this flag.
        /// </summary>
        private bool replaced;

        public ActionReplaceCommand(ActionList actionList, Collection<Action> actions)
        {
            this.actionList = actionList;
            this.actions = actions;
            this.description = Program.RM.GetString("CommandActionReplaceDescription");
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Example: after Execute then Undo, replaced is false, so the new actions, which
                // are no longer in the list, are the ones disposed.
                Collection<Action> outside = this.replaced ? this.oldActions : this.actions;
                if (disposing && outside != null)
                {
                    foreach (Action action in outside)
                    {
                        action.Dispose();
                    }
                }
                this.actionList = null;
                this.actions = null;
                this.oldActions = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            // Read only once, so Redo, which calls Execute, reuses these actions and does not read
            // the list back while it holds the new ones.
            if (this.oldActions == null)
            {
                this.oldActions = this.actionList.GetActions();
            }
            Replace(this.oldActions, this.actions, initiator);
            this.replaced = true;
            return true;
        }

        public override bool Undo()
        {
            Replace(this.actions, this.oldActions, this);
            this.replaced = false;
            return true;
        }

        public override bool Redo()
        {
            return Execute(this);
        }

        private void Replace(Collection<Action> from, Collection<Action> to, object initiator)
        {
            // Positions are read before removal, because the removed actions have no index
            // afterwards; the Removed event reports these positions.
            int[] removed = new int[from.Count];
            for (int i = 0; i < removed.Length; i++)
            {
                removed[i] = this.actionList.IndexOf(from[i]);
            }
            // The removal and every add happen with notifications suppressed; the two events below
            // describe the whole change instead.
            this.actionList.SuppressNotifications = true;
            this.actionList.RemoveActions(from);
            foreach (Action action in to)
            {
                this.actionList.AddAction(action);
            }
            this.actionList.SuppressNotifications = false;
            if (this.Notify)
            {
                Action[] items = new Action[from.Count];
                from.CopyTo(items, 0);
                ActionListChangeEventArgs e = new ActionListChangeEventArgs(ParentEventArgs<Action>.ChangeFlags.Removed,
                    items.Length, removed, items);
                e.Initiator = initiator;
                this.actionList.Notify(e);
                items = new Action[to.Count];
                to.CopyTo(items, 0);
                int[] indices = new int[items.Length];
                // Positions of the added actions are read after all of them are in, from the list
                // as it now stands.
                for (int i = 0; i < items.Length; i++)
                {
                    indices[i] = this.actionList.IndexOf(items[i]);
                }
                e = new ActionListChangeEventArgs(ParentEventArgs<Action>.ChangeFlags.Added, items.Length, indices, items);
                e.Initiator = initiator;
                this.actionList.Notify(e);
            }
        }
    }
}
