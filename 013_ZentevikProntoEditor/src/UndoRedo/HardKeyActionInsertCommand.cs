using System;
using System.Text;

namespace Zentevik.Pronto.Editor.UndoRedo
{
    /// <summary>
    /// Type: Class
    /// Name: HardKeyActionInsertCommand
    /// Purpose: Command for handling undo and redo actions for HardKey action insert
    /// </summary>
    internal class HardKeyActionInsertCommand : Command
    {
        /// <summary>
        /// Action that is to be inserted.
        /// </summary>
        private Action action = null;

        /// <summary>
        /// The hardkey to which the new action is being inserted.
        /// </summary>
        private HardKey hardkey = null;

        /// <summary>
        /// The reference action. The new action is inserted immediately
        /// following the reference action. If the reference action is null,
        /// the action is inserted at the end.
        /// </summary>
        private Action referenceAction = null;

        /// <summary>
        /// If the hard key is punch-through enabled, then before performing any
        /// insert operation, we need to make the hardkey segregated. To do this,
        /// the punch through status has to be disabled and all the actions from the
        /// complementary page to be copied into the key. A receive backup of the
        /// complementary actions are stored within this object.
        /// </summary>
        private KeyPunchThroughCommand punchThruCommand = null;

        /// <summary>
        /// If Undo makes the action flies to be removed, then this flag decides
        /// whether u dispose the action after adding it at end, or will it be done by 
        /// the caller. Default value is false, which makes the caller delete the action
        /// object.
        /// </summary>
        private bool disposeAction = false;

        /// <summary>
        /// Constructor for consuming new HardKeyAction.
        /// </summary>
        public HardKeyActionInsertCommand(HardKey key, Action action, Action referenceAction)
        {
            // Whether punch-through must be undone is decided once, here; if the key's
            // punch-through state changes before Execute, this choice is not updated.
            this.hardkey = key;
            this.action = action;
            this.referenceAction = referenceAction;

            if (key.PunchThrough)
            {
                // The punch-through command is owned by this command and is disposed with it.
                punchThruCommand = new KeyPunchThroughCommand(key);

                // Do not generate notification for this.
                punchThruCommand.Notify = false;
            }

            // Set description value from internationalized resources.
            this.description = Program.RM.GetString("CommandActionInsertDescription");
        }

        /// <summary>
        /// Type: Destructor
        /// Name: ~HardKeyActionInsertCommand
        /// Purpose: All resources used are freed here before destroying the object.
        /// </summary>

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Release managed resources
                if (disposing)
                {
                    if (punchThruCommand != null)
                    {
                        punchThruCommand.Dispose();
                    }

                    punchThruCommand = null;

                    // The action is freed only when Undo has taken it out of the list; while it is
                    // in the list, the list owns it.
                    if (disposeAction && action != null)
                    {
                        action.Dispose();
                    }

                    action = null;
                    referenceAction = null;
                    hardkey = null;
                }

                //Let the base class explicitly free up it's resources.
                base.Dispose(disposing);

                //Set Disposed flag to true indicating that object has been
                //disposed out of memory.
                disposed = true;
            }
        }

        /// <summary>
        /// Type:	Function
        /// Name:	Execute
        /// Args:	none
        /// Purpose:	Starts execution of the command.
        /// </summary>
        /// <returns>true, if command was executed - false otherwise.</returns>
        public override bool Execute(object initiator)
        {
            int index = -1;

            
            // Suppress notifications because the KeyPunchThrough operation
            // will initiate a batch update of the notifications.
            hardkey.SuppressNotifications = true;

            // The new action list does not make sense for a punch-through
            // hard key. Hence, if the hard key has punch-through enabled,
            // it needs to be disabled. For this, the complementary actions
            // need to come back into this hard key. By doing this, we
            // make the complementary page also segregated.
            if (punchThruCommand != null && !punchThruCommand.Execute(initiator))
            {
                // Dont bother with errors.
                return false;
            }

            // Suppress notifications so that the insertion operation can
            // let the key know about the change.
            hardkey.ActionList.SuppressNotifications = true;

            // Perform the insert operation and if it fails abort.
            index = hardkey.ActionList.InsertActionAfter(action, referenceAction);
            if (index == -1)
            {
                hardkey.ActionList.SuppressNotifications = false;
                if (punchThruCommand != null)
                {
                    punchThruCommand.Undo();
                }
                hardkey.SuppressNotifications = false;
                return false;
            }

            // Update success flags
            disposeAction = false;

            hardkey.SuppressNotifications = false;
            hardkey.ActionList.SuppressNotifications = false;
            
	        // Prepare the command's notification
            if (Notify)
            {
                // When punch-through changed, one key-level PunchThrough event is sent instead of
                // an action-list event, so views rebuild the whole key.
                if (punchThruCommand != null)
                {
                    // Prepare a key change notification that says punch-through
                    // is no longer true.
                    HardKeyAttributeChangeEventArgs keyChangeEventArgs = new HardKeyAttributeChangeEventArgs(
                        HardKeyAttributeChangeEventArgs.ChangeFlags.PunchThrough);
                    keyChangeEventArgs.Initiator = initiator;
                    hardkey.Notify(keyChangeEventArgs);
                }
                else
                {
                    // Prepare an action list change notification.
                    ActionList actionList = hardkey.ActionList;
                    ActionListChangeEventArgs actionListEvent = new ActionListChangeEventArgs(
                        ActionListChangeEventArgs.ChangeFlags.Added);
                    actionListEvent.Count = 1;
                    actionListEvent.Index = new int[1];
                    actionListEvent.Item = new Action[1];
                    actionListEvent.Index[0] = actionList.IndexOf(action);
                    actionListEvent.Item[0] = action;
                    actionListEvent.Initiator = initiator;
                    actionList.Notify(actionListEvent);
                }
            }

            return true;
        }

        /// <summary>
        /// Type:	Function
        /// Name:	Undo
        /// Args:	none
        /// Purpose:	Undo the command.
        /// </summary>
        /// <returns>true, if command was executed - false otherwise.</returns>
        public override bool Undo()
        {
            // Suppress notifications because key punchthrough will initiate
            // a batch update of the notifications.
            hardkey.SuppressNotifications = true;
            hardkey.ActionList.SuppressNotifications = true;

            // Remove the inserted action
            int index = hardkey.ActionList.IndexOf(action);
            hardkey.ActionList.RemoveAction(action);
            // From here on this command owns the removed action and frees it on Dispose, unless
            // Redo puts it back first.
            disposeAction = true;

            // The action list is turned back on before punch-through is restored, so that step
            // runs with the list as it finally stands.
            hardkey.ActionList.SuppressNotifications = false;

            // Punch-through is restored only after the inserted action is gone, which reverses the
            // order Execute used.
            if (punchThruCommand != null && !punchThruCommand.Undo())
            {
                // Dont bother with errors.
                return false;
            }

            // Hard key punch through will make the key come back to punch-through
            // mode, so it is important to re-enable notification for the key.
            hardkey.SuppressNotifications = false;

            // Prepare the command's notification
            if (Notify)
            {
                if (punchThruCommand != null)
                {
                    // Prepare a key change notification that says punch-through
                    // is true.
                    HardKeyAttributeChangeEventArgs keyChangeEventArgs = new HardKeyAttributeChangeEventArgs(
                        HardKeyAttributeChangeEventArgs.ChangeFlags.PunchThrough);

                    keyChangeEventArgs.Initiator = this;
                    hardkey.Notify(keyChangeEventArgs);
                }
                else
                {
                    // Prepare an action list change notification.
                    ActionListChangeEventArgs actionListEvent = new ActionListChangeEventArgs(ActionListChangeEventArgs.ChangeFlags.Removed);
                    actionListEvent.Count = 1;
                    actionListEvent.Index = new int[1];
                    actionListEvent.Item = new Action[1];
                    actionListEvent.Index[0] = index;
                    actionListEvent.Item[0] = action;
                    actionListEvent.Initiator = this;
                    hardkey.ActionList.Notify(actionListEvent);
                }
            }

            return true;
        }

        /// <summary>
        /// Type:	Function
        /// Name:	Redo
        /// Args:	none
        /// Purpose:	Redo the command.
        /// </summary>
        /// <returns>true, if command was executed - false otherwise.</returns>
        public override bool Redo()
        {
            // Redo reruns the whole Execute, including punch-through, with this command as
            // initiator.
            return Execute(this);
        }
    }
}
