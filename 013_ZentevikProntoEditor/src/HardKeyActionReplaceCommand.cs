using System;
using System.Text;
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Type: Class
    /// Name: HardKeyActionReplaceCommand
    /// Purpose: Command for handling undo and redo actions for HardKeyActionReplace.
    /// </summary>
    public class HardKeyActionReplaceCommand : Command
    {
        /// <summary>
        /// Hardkey for which the action list is being replaced.
        /// </summary>
        private HardKey hardkey = null;

        /// <summary>
        /// Actions backup during construction.
        /// </summary>
        private Collection<Action> actions = null;

        /// <summary>
        /// Prontoscript that is associated with the key (not the current prontoscript
        /// of the key, but the one that was backed up). 
        /// This can be the prontoscript attached to the first-segment normal actions, or the 
        /// prontoscript associated with the latest action.
        /// </summary>
        private String prontoscript;

        /// <summary>
        /// Flag that represents whether the prontoScript of the key is activated or not.
        /// If there are no scripts, this value will probably be false.
        /// </summary>
        private Boolean prontoscriptactive;

        /// <summary>
        /// If the hard key is punch-through enabled, then before performing any
        /// replace operation, we need to make the hardkey segregated. To do this,
        /// the punch through status has to be disabled and all the actions from the
        /// complementary page to be copied into the key. A receive backup of the 
        /// complementary actions are stored within this object.
        /// </summary>
        private KeyPunchThroughCommand punchThruCommand = null;

        /// <summary>
        /// Constructor for consuming new HardKeyAction.
        /// </summary>
        public HardKeyActionReplaceCommand(HardKey key, Collection<Action> actions)
        {
            hardkey = key;
            // The collection passed in is held by reference, and Execute later clears it, so
            // callers must not use it after this command runs.
            this.actions = actions;
            // Takes the key's script and flag at construction and writes them back in Execute;
            // with this overload the script and flag end up unchanged after the swap.
            prontoscript = key.ProntoScript;
            prontoscriptactive = key.IsProntoScriptActive;

            if (key.PunchThrough)
            {
                punchThruCommand = new KeyPunchThroughCommand(key);

                // Do not generate notification for this.
                punchThruCommand.Notify = false;
            }

            // Set description value from internationalized resources.
            this.description = Program.RM.GetString("CommandHardKeyActionListDescription");
        }

        /// <summary>
        /// Constructor for consuming new HardKeyAction.
        /// </summary>
        public HardKeyActionReplaceCommand(HardKey key, Collection<Action> actions, String script, Boolean scriptactive)
        {
            // This overload writes the given script and flag to the key in Execute; the values the
            // key had are kept for Undo.
            hardkey = key;
            this.actions = actions;
            prontoscript = script;
            prontoscriptactive = scriptactive;

            if (key.PunchThrough)
            {
                punchThruCommand = new KeyPunchThroughCommand(key);

                // Do not generate notification for this.
                punchThruCommand.Notify = false;
            }

            // Set description value from internationalized resources.
            this.description = Program.RM.GetString("CommandHardKeyActionListDescription");
        }

        /// <summary>
        /// Type: Destructor
        /// Name: ~HardKeyActionReplaceCommand
        /// Purpose: All resources used are freed here before destroying the object.
        /// </summary>

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                try
                {
                    // Release managed resources
                    if (disposing)
                    {
                        if (punchThruCommand != null)
                        {
                            punchThruCommand.Dispose();
                        }

                        punchThruCommand = null;

                        // The collection holds whichever action set is currently off the key, the
                        // old one after Execute and the new one after Undo; it is only cleared
                        // here, never disposed.
                        if (actions != null)
                        {
                            actions.Clear();
                        }

                        actions = null;
                        hardkey = null;
                    }
                }
                finally
                {
                    //Let the base class explicitly free up it's resources.
                    base.Dispose(disposing);
                    //Set Disposed flag to true indicating that object has been
                    //disposed out of memory.
                    disposed = true;
                }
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
            // Backup the current prontoscript, and its active status
            Collection<Action> newactions = null;
            String tempProntoScript;
            Boolean tempProntoScriptActive;

            
            // Suppress notifications because the Actionlist replace is a 
            // batch UI update operation.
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

            // Suppress notifications so that the RemoveActions, and AddAction
            // operations don't try to generate notifications.
            hardkey.ActionList.SuppressNotifications = true;

            // Now, perform the replace action
            newactions = hardkey.ActionList.GetActionsIncludingDeleted();

            // Remove the existing actions.
            hardkey.ActionList.RemoveActions(newactions);

            // Insert the required actions
            foreach (Action action in actions)
            {
                hardkey.ActionList.AddAction(action);
            }

            // Clear the backup list, since all flies in it have been handed by
            // the HardKey's actionlist now.
            actions.Clear();
            actions = newactions;

            // Restore the prontoScript settings.
            tempProntoScript = hardkey.ProntoScript;
            hardkey.ProntoScript = prontoscript;
            prontoscript = tempProntoScript;
            tempProntoScriptActive = hardkey.IsProntoScriptActive;
            hardkey.IsProntoScriptActive = prontoscriptactive;
            prontoscriptactive = tempProntoScriptActive;

            hardkey.ActionList.SuppressNotifications = false;
            hardkey.SuppressNotifications = false;

	        // Prepare the command's notification
            if (Notify)
            {
                // When punch-through was turned off, only a PunchThrough event is sent; the script
                // and action changes are expected to reach views through it.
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
                    // Explicitly send the prontoscript and prontoscriptactive change
                    // notification. But if the key was in punch-through state at the
                    // time of the change execute, let the key itself take care of notifying
                    // the prontoscript and prontoscriptactive changes.
                    HardKeyAttributeChangeEventArgs keyChangeEventArgs = new HardKeyAttributeChangeEventArgs(
                        HardKeyAttributeChangeEventArgs.ChangeFlags.ProntoScriptActive | 
                        HardKeyAttributeChangeEventArgs.ChangeFlags.ProntoScript);
                    keyChangeEventArgs.Initiator = initiator;
                    hardkey.Notify(keyChangeEventArgs);

                    // Prepare an action list event now.
                    ActionListChangeEventArgs actionListEvent = new ActionListChangeEventArgs(ActionListChangeEventArgs.ChangeFlags.Replaced);
                    // After the swap, actions holds the removed list, so this Replaced event lists
                    // the removed actions with the positions IndexOf gives them in the key's
                    // current list.
                    actionListEvent.Count = actions.Count;
                    actionListEvent.Index = new int[actionListEvent.Count];
                    actionListEvent.Item = new Action[actionListEvent.Count];

                    for (int ii = 0; ii < actionListEvent.Count; ii++)
                    {
                        actionListEvent.Item[ii] = actions[ii];
                        actionListEvent.Index[ii] = hardkey.ActionList.IndexOf(actions[ii]);
                    }

                    actionListEvent.Initiator = initiator;

                    hardkey.ActionList.Notify(actionListEvent);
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
            // Backup the current prontoscript, and its active status
            Collection<Action> newactions = null;
            String tempProntoScript;
            Boolean tempProntoScriptActive;


            // Suppress notifications because the Actionlist replace is a 
            // batch UI update operation.
            hardkey.SuppressNotifications = true;

            // Suppress notifications so that the RemoveActions, and AddAction
            // operations don't try to generate notifications.
            hardkey.ActionList.SuppressNotifications = true;

            // Now, perform the replace action
            newactions = hardkey.ActionList.GetActionsIncludingDeleted();

            // Remove the existing actions.
            hardkey.ActionList.RemoveActions(newactions);

            // Insert the required actions
            foreach (Action action in actions)
            {
                hardkey.ActionList.AddAction(action);
            }

            // Clear the backup list, since all flies in it have been handed by
            // the HardKey's actionlist now.
            actions.Clear();
            actions = newactions;

            // Restore the prontoScript settings.
            tempProntoScript = hardkey.ProntoScript;
            hardkey.ProntoScript = prontoscript;
            prontoscript = tempProntoScript;
            tempProntoScriptActive = hardkey.IsProntoScriptActive;
            hardkey.IsProntoScriptActive = prontoscriptactive;
            prontoscriptactive = tempProntoScriptActive;

            // The list is restored before punch-through is set back, which reverses the order
            // Execute used.
            hardkey.ActionList.SuppressNotifications = false;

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
                    // Explicitly send the prontoscript and prontoscriptactive change
                    // notification. But if the key was in punch-through state at the
                    // time of the change execute, let the key itself take care of notifying
                    // the prontoscript and prontoscriptactive changes.
                    HardKeyAttributeChangeEventArgs keyChangeEventArgs = new HardKeyAttributeChangeEventArgs(
                        HardKeyAttributeChangeEventArgs.ChangeFlags.ProntoScriptActive | 
                        HardKeyAttributeChangeEventArgs.ChangeFlags.ProntoScript);
                    keyChangeEventArgs.Initiator = this;
                    hardkey.Notify(keyChangeEventArgs);

                    // Prepare an action list event now.
                    ActionListChangeEventArgs actionListEvent = new ActionListChangeEventArgs(
                        ActionListChangeEventArgs.ChangeFlags.Replaced);
                    actionListEvent.Count = actions.Count;
                    actionListEvent.Index = new int[actionListEvent.Count];
                    actionListEvent.Item = new Action[actionListEvent.Count];

                    for (int ii = 0; ii < actionListEvent.Count; ii++)
                    {
                        actionListEvent.Item[ii] = actions[ii];
                        actionListEvent.Index[ii] = hardkey.ActionList.IndexOf(actions[ii]);
                    }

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
            // Redo repeats Execute, which swaps again, so Execute, Undo and Redo must strictly
            // alternate.
            return Execute(this);
        }
    }
}
