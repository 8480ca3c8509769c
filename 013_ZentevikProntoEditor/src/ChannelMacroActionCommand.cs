/*
 * Applies a change to a channel macro action's channel and device, and optionally to its delay and
 * its start and end function actions, by swapping each stored value with the action's current one.
 * Each swap leaves the previous value in the command's fields, so Undo and Redo both just call
 * Execute again and the action flips between the two states. A function action removed from the
 * action is kept by the command, so a later call can put the same object back, and Dispose
 * releases any still held. Each Execute gathers the changed attributes into one flags value and
 * sends one notification when Notify is set.
 */
using System;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Command class to support undo/redo of ChannelMacroAction attribute changes
    /// </summary>
    public class ChannelMacroActionCommand : Command
    {
        /// <summary>
        /// The action being edited; every Execute swaps values between it and the fields below.
        /// </summary>
        private ChannelMacroAction action;
        private string channel;
        private Device device;
        /// <summary>
        /// Holds a start function action while it is detached from the action, so the next Execute
        /// can reattach that same object; null while it is attached.
        /// </summary>
        private FunctionAction startFunctionAction;
        private FunctionAction endFunctionAction;
        /// <summary>
        /// Function to apply on the next Execute; null asks for the start function action to be
        /// removed, and after each Execute it holds the value that reverses that call.
        /// </summary>
        private Function startFunction;
        private Function endFunction;
        /// <summary>
        /// Delay to apply; after Execute it holds the previous delay, so repeated calls toggle
        /// between the two.
        /// </summary>
        private uint delayValue;
        /// <summary>
        /// False when built with the three-argument constructor; Execute then swaps only channel
        /// and device and leaves the delay and function actions as they are.
        /// </summary>
        private bool useFunctions;

        /// <summary>Constructor</summary>
        public ChannelMacroActionCommand(ChannelMacroAction action, string channel, Device device, Function startFunction, Function endFunction, uint delayValue)
        {
            this.action = action;
            this.channel = channel;
            this.device = device;
            startFunctionAction = null; // only used for undo/redo
            endFunctionAction = null; // only used for undo/redo
            this.startFunction = startFunction;
            this.endFunction = endFunction;
            this.delayValue = delayValue;
            // Delay and start/end functions are applied only when this is true.
            useFunctions = true;

            // Same description for both constructors, so undo/redo menus show one text for every
            // channel macro action change.
            description = Program.RM.GetString("CommandChannelMacroActionDescription");
        }

        /// <summary>Constructor</summary>
        public ChannelMacroActionCommand(ChannelMacroAction action, string channel, Device device)
        {
            this.action = action;
            this.channel = channel;
            this.device = device;
            startFunctionAction = null; // only used for undo/redo
            endFunctionAction = null; // only used for undo/redo
            startFunction = null;
            endFunction = null;
            delayValue = 0;
            // With functions off, delay and function fields stay unused and Execute never creates
            // or detaches a function action.
            useFunctions = false;

            description = Program.RM.GetString("CommandChannelMacroActionDescription");
        }

        /// <summary>Release resources</summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                try
                {
                    if (disposing)
                    {
                        // Only a function action currently detached and held by this command is
                        // disposed; one attached to the action is not touched here.
                        if (null != startFunctionAction)
                        {
                            startFunctionAction.Dispose();
                        }
                        startFunctionAction = null;

                        if (null != endFunctionAction)
                        {
                            endFunctionAction.Dispose();
                        }
                        endFunctionAction = null;
                    }
                }
                finally
                {
                    // Runs in finally so base cleanup and the disposed flag happen even if
                    // disposing a held function action throws.
                    base.Dispose(disposing);
                    disposed = true;
                }
            }
        }

        /// <summary>
        /// Executes/redoes the command
        /// </summary>
        /// <param name="initiator">Type of the command initiator (for debugging only)</param>
        /// <returns>true on success, false when failed</returns>
        public override bool Execute(object initiator)
        {
            // Notifications stay suppressed while the fields are swapped, and one combined
            // notification is sent after they are cleared again.
            action.SuppressNotifications = true;
            ChannelMacroAttributeChangeEventArgs.ChangeFlags flags = ChannelMacroAttributeChangeEventArgs.ChangeFlags.NoChange;

            // remember the action function values in case they are going to be replaced
            Function restoreStartFunction = null;
            // Captured before any change, so that when this call replaces or removes a function
            // action its old function can be kept for the reverse call.
            if (null != action.StartFunctionAction)
            {
                restoreStartFunction = action.StartFunctionAction.Function;
            }
            Function restoreEndFunction = null;
            if (null != action.EndFunctionAction)
            {
                restoreEndFunction = action.EndFunctionAction.Function;
            }

            // Example: action channel "A", field "B"; Execute sets the action to "B" and the field
            // to "A", so the next Execute restores "A". Equal values set no flag.
            if (action.Channel.CompareTo(channel) != 0)
            {
                string change = action.Channel;
                action.Channel = channel;
                channel = change;
                flags |= ChannelMacroAttributeChangeEventArgs.ChangeFlags.Channel;
            }

            // The device swap comes before the function blocks, so any function action attached or
            // updated below gets the new device.
            if (action.Device != device)
            {
                Device change = action.Device;
                action.Device = device;
                device = change;
                flags |= ChannelMacroAttributeChangeEventArgs.ChangeFlags.Device;
            }

            if (useFunctions && (action.DelayAction.Delay != delayValue))
            {
                uint change = action.DelayAction.Delay;
                action.DelayAction.Delay = delayValue;
                delayValue = change;
                flags |= ChannelMacroAttributeChangeEventArgs.ChangeFlags.Delay;
            }

            // DataManager is needed to create a function action when none is held; without it no
            // function change is applied.
            if (useFunctions && null != action.DataManager)
            {
                // start/none or start/end transitions support undo/redo
                if (null == startFunction)
                {
                    if (null != action.StartFunctionAction)
                    {
                        if (null != action.StartFunctionAction)
                        {
                            // Removal: the attached action moves into the command, and
                            // startFunction gets its old function so the next Execute takes the
                            // attach path and puts it back.
                            startFunctionAction = action.StartFunctionAction; // remember for next undo/redo
                            action.StartFunctionAction = null;
                            startFunction = restoreStartFunction; // remember for next execute, could be only with No_Start_Function, only occurs with Macro_From_Macro
                            flags |= ChannelMacroAttributeChangeEventArgs.ChangeFlags.StartAction;
                        }
                    }
                }
                else
                {
                    // Attach path: the command has no function action on the action yet.
                    if (null == action.StartFunctionAction)
                    {
                        if (null == startFunctionAction)
                        {
                            // Created only the first time; after a removal the held object is
                            // reused, so undo and redo keep one identity.
                            startFunctionAction = action.DataManager.CreateFunctionAction();
                        }
                        startFunctionAction.Device = action.Device;
                        startFunctionAction.Function = startFunction;
                        action.StartFunctionAction = startFunctionAction;
                        // Both cleared once attached: the command no longer holds the object, and
                        // a null startFunction makes the next Execute take the removal path.
                        startFunctionAction = null;
                        startFunction = null;
                        flags |= ChannelMacroAttributeChangeEventArgs.ChangeFlags.StartAction;
                    }
                    else
                    {
                        // Replace path: the existing action gets the new function and device, and
                        // startFunction takes the old function so the next Execute writes it back.
                        action.StartFunctionAction.Device = action.Device;
                        action.StartFunctionAction.Function = startFunction;
                        startFunctionAction = null;
                        // remember for next execute, could be only with No_Start_Function, only occurs with Macro_From_Macro
                        startFunction = restoreStartFunction;
                        flags |= ChannelMacroAttributeChangeEventArgs.ChangeFlags.StartAction;
                    }
                }

                // end/none or end/end transitions support undo/redo
                if (null == endFunction)
                {
                    // End function handling mirrors the start function block: remove, attach or
                    // replace, each leaving the fields set to reverse itself.
                    if (null != action.EndFunctionAction)
                    {
                        if (null != action.EndFunctionAction)
                        {
                            endFunctionAction = action.EndFunctionAction; // remember for next undo/redo
                            action.EndFunctionAction = null;
                            endFunction = restoreEndFunction; // remember for next execute
                            flags |= ChannelMacroAttributeChangeEventArgs.ChangeFlags.EndAction;
                        }
                    }
                }
                else
                {
                    if (null == action.EndFunctionAction)
                    {
                        if (null == endFunctionAction)
                        {
                            endFunctionAction = action.DataManager.CreateFunctionAction();
                        }
                        endFunctionAction.Device = action.Device;
                        endFunctionAction.Function = endFunction;
                        action.EndFunctionAction = endFunctionAction;
                        endFunctionAction = null;
                        endFunction = null;
                        flags |= ChannelMacroAttributeChangeEventArgs.ChangeFlags.EndAction;
                    }
                    else
                    {
                        action.EndFunctionAction.Device = action.Device;
                        action.EndFunctionAction.Function = endFunction;
                        endFunctionAction = null;
                        endFunction = restoreEndFunction;
                        flags |= ChannelMacroAttributeChangeEventArgs.ChangeFlags.EndAction;
                    }
                }
            }

            // Cleared before Notify so the combined notification below is not suppressed.
            action.SuppressNotifications = false;

            if (Notify)
            {
                // flags stays NoChange when nothing differed, and the notification is still sent
                // with it.
                ChannelMacroAttributeChangeEventArgs arg = new ChannelMacroAttributeChangeEventArgs(flags);
                arg.Initiator = initiator;
                action.Notify(arg);
            }

            // Always succeeds, so CommandManager.SubmitCommand never sees false from this command.
            return true;
        }

        /// <summary>
        /// Undoes the command
        /// </summary>
        /// <returns>true on success, false when failed</returns>
        public override bool Undo()
        {
            // Executing again swaps the stored values back; the command itself is passed as the
            // initiator.
            return Execute(this);
        }

        /// <summary>
        /// Redoes the command
        /// </summary>
        /// <returns>true on success, false when failed</returns>
        public override bool Redo()
        {
            // Same swap as Undo: after an undo the fields hold the values of the original change.
            return Execute(this);
        }
    }
}
