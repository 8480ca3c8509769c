/*
 * Applies one new set of values to many functions and reverses it for undo and redo, in one of two
 * modes fixed by the constructor: IR functions (code, protected flag, duration) or serial
 * functions (command, repeat flag, repeat delay, command type). Execute saves each function's old
 * values into parallel backup collections, one entry per function in collection order, then writes
 * the new values. Undo reads those backups back by the same index, and Redo writes the stored new
 * values again. Execute must run before Undo, because Undo indexes into the backups Execute
 * filled.
 */
using System;
using System.Text;
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Type: Class
    /// Name: FunctionUpdateCommand
    /// Purpose: Command for handling undo and redo actions for updating functions.
    /// </summary>
    public class FunctionUpdateCommand : Command
    {
        /// <summary>
        /// The collection of the functions on which the command
        /// is applicable.
        /// </summary>
        Collection<Function> functions = null;

        /// <summary>
        /// Whether the functions belong to the IR table set, or the
        /// Serial command set.
        /// </summary>
        bool useIrTables = true;

        /// <summary>
        /// Backup of the prior IR Function code and flags.
        /// </summary>
        private Collection<String> codes;
        /// <summary>
        /// Holds the new IR code in IR mode and the new serial command in serial mode, so both
        /// modes share this field and the codes backup.
        /// </summary>
        private String newcode;

        /// <summary>
        /// Created only by the IR constructor, like irDurations, so it stays null in serial mode.
        /// </summary>
        private Collection<Boolean> protectedFlags;
        private Boolean newprotected;

        private Collection<IrDuration> irDurations;
        private IrDuration newduration;

        /// <summary>
        /// Backup of the prior Serial command and flags.
        /// </summary>
        private Collection<Boolean> repeatFlags;
        /// <summary>
        /// Created only by the serial constructor, like repeatDelays and commandTypes, so these
        /// stay null in IR mode.
        /// </summary>
        private Boolean newrepeatflag;

        private Collection<uint> repeatDelays;
        private uint newrepeatdelay;

        private Collection<SerialCommandType> commandTypes;
        private SerialCommandType newcommandtype;

        /// <summary>
        /// Constructor for updating IR functions.
        /// </summary>
        public FunctionUpdateCommand(Collection<Function> functioncollection, String ircode, Boolean isprotected, IrDuration irduration)
        {
            // The caller's collection is kept as given, not copied. Backups are matched to
            // functions by position, so its order and count must not change between Execute and
            // Undo.
            functions = functioncollection;
            codes = new Collection<System.String>();
            protectedFlags = new Collection<System.Boolean>();
            irDurations = new Collection<IrDuration>();
            // Chooses the IR branch in Execute, Undo and Redo. Only the IR backup collections were
            // created above, so the serial branch must not be taken.
            useIrTables = true;
            newcode = ircode;
            newprotected = isprotected;
            newduration = irduration;
            
            // Set description value from internationalized resources.
            this.description = Program.RM.GetString("CommandFunctionUpdateDescription");
        }

        /// <summary>
        /// Constructor for updating serial functions.
        /// </summary>
        public FunctionUpdateCommand(Collection<Function> functioncollection, String rscommand, Boolean repeatflag, uint repeatdelay, SerialCommandType commandtype)
        {
            // Same reference as in the IR constructor: backups are tied to positions in this
            // collection.
            functions = functioncollection;
            codes = new Collection<System.String>();
            repeatFlags = new Collection<System.Boolean>();
            repeatDelays = new Collection<System.UInt32>();
            commandTypes = new Collection<SerialCommandType>();
            // Routes every method to the serial branch, which uses the serial backup collections
            // created just above.
            useIrTables = false;
            newcode = rscommand;
            newrepeatflag = repeatflag;
            newrepeatdelay = repeatdelay;
            newcommandtype = commandtype;
            
            // Set description value from internationalized resources.
            this.description = Program.RM.GetString("CommandFunctionUpdateDescription");
        }

        /// <summary>
        /// Backs up the current values of the functions and applies the new ones.
        /// </summary>
        /// <returns></returns>
        public override bool Execute(object initiator)
        {
            // Both branches follow the same pattern: save old values, write new ones, then send
            // one notification per function.
            if (useIrTables)
            {
                for (int ii = 0; ii < functions.Count; ii++)
                {
                    // A function of the other kind gives null here instead of throwing.
                    IrFunction function = functions[ii] as IrFunction;

                    if (function == null)
                    {
                        // Functions before index ii are already changed and their old values
                        // already appended to the backups when this returns.
                        return false;
                    }

                    // Turned off while the properties change and back on afterwards, so at most
                    // the single Modified event below is sent for this function.
                    function.SuppressNotifications = true;
                    // Appended in loop order, so after Execute codes[ii] holds the old code of
                    // functions[ii]. Undo relies on this.
                    codes.Add(function.IrCode);
                    protectedFlags.Add(function.ProtectedCode);
                    irDurations.Add(function.IrDuration);
                    function.ProtectedCode = newprotected;
                    function.IrCode = newcode;
                    function.IrDuration = newduration;
                    function.SuppressNotifications = false;

                    // The event carries the caller's initiator, while Undo and Redo pass the
                    // command itself.
                    if (notify)
                    {
                        FunctionNameEventArgs eventArgs = new FunctionNameEventArgs(FunctionNameEventArgs.ChangeFlags.Modified);

                        eventArgs.Initiator = initiator;

                        function.Notify(eventArgs);
                    }
                }
            }
            else
            {
                for (int ii = 0; ii < functions.Count; ii++)
                {
                    SerialFunction function = functions[ii] as SerialFunction;

                    if (function == null)
                    {
                        return false;
                    }

                    function.SuppressNotifications = true;
                    // Same indexing rule as the IR branch: entry ii in each serial backup belongs
                    // to functions[ii].
                    codes.Add(function.Command);
                    repeatFlags.Add(function.CommandRepeat);
                    repeatDelays.Add(function.CommandRepeatDelay);
                    commandTypes.Add(function.CommandType);
                    // newcode holds the serial command here, because the serial constructor stored
                    // rscommand in it.
                    function.Command = newcode;
                    function.CommandRepeat = newrepeatflag;
                    function.CommandRepeatDelay = newrepeatdelay;
                    function.CommandType = newcommandtype;
                    function.SuppressNotifications = false;

                    if (notify)
                    {
                        FunctionNameEventArgs eventArgs = new FunctionNameEventArgs(FunctionNameEventArgs.ChangeFlags.Modified);

                        eventArgs.Initiator = initiator;

                        function.Notify(eventArgs);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Undo the update operation.
        /// </summary>
        /// <returns></returns>
        public override bool Undo()
        {
            // Restores by position and does not clear the backups, so a later Redo and another
            // Undo still find them.
            if (useIrTables)
            {
                for (int ii = 0; ii < functions.Count; ii++)
                {
                    IrFunction function = functions[ii] as IrFunction;

                    if (function == null)
                    {
                        return false;
                    }

                    function.SuppressNotifications = true;
                    // For example, with functions [A, B], index 1 restores B's protected flag,
                    // code and duration from the second entry of each backup.
                    function.ProtectedCode = protectedFlags[ii];
                    // The codes collection already holds strings, so this cast only passes the
                    // element through.
                    function.IrCode = codes[ii] as String;
                    function.IrDuration = irDurations[ii];
                    function.SuppressNotifications = false;

                    if (notify)
                    {
                        FunctionNameEventArgs eventArgs = new FunctionNameEventArgs(FunctionNameEventArgs.ChangeFlags.Modified);

                        // The command itself is the initiator, because Undo takes no initiator
                        // argument.
                        eventArgs.Initiator = this;

                        function.Notify(eventArgs);
                    }
                }
            }
            else
            {
                for (int ii = 0; ii < functions.Count; ii++)
                {
                    SerialFunction function = functions[ii] as SerialFunction;

                    if (function == null)
                    {
                        return false;
                    }

                    function.SuppressNotifications = true;
                    // The serial command is restored from the shared codes backup that Execute
                    // filled in the serial branch.
                    function.Command = codes[ii] as String;
                    function.CommandRepeat = repeatFlags[ii];
                    function.CommandRepeatDelay = repeatDelays[ii];
                    function.CommandType = commandTypes[ii];
                    function.SuppressNotifications = false;

                    if (notify)
                    {
                        FunctionNameEventArgs eventArgs = new FunctionNameEventArgs(FunctionNameEventArgs.ChangeFlags.Modified);

                        eventArgs.Initiator = this;

                        function.Notify(eventArgs);
                    } 
                }
            }
            // Also reached when functions is empty, and then nothing changes.
            return true;
        }

        /// <summary>
        /// Redo action.
        /// </summary>
        /// <returns></returns>
        public override bool Redo()
        {
            // Writes the stored new values directly instead of calling Execute. Execute would
            // append a second set of backups and break the index match Undo uses.
            if (useIrTables)
            {
                for (int ii = 0; ii < functions.Count; ii++)
                {
                    IrFunction function = functions[ii] as IrFunction;

                    if (function == null)
                    {
                        return false;
                    }

                    function.SuppressNotifications = true;
                    // Same new values as in Execute. They never change after construction, so
                    // repeated Redo calls give the same result.
                    function.ProtectedCode = newprotected;
                    function.IrCode = newcode;
                    function.IrDuration = newduration;
                    function.SuppressNotifications = false;

                    if (notify)
                    {
                        FunctionNameEventArgs eventArgs = new FunctionNameEventArgs(FunctionNameEventArgs.ChangeFlags.Modified);

                        eventArgs.Initiator = this;

                        function.Notify(eventArgs);
                    }
                }
            }
            else
            {
                for (int ii = 0; ii < functions.Count; ii++)
                {
                    SerialFunction function = functions[ii] as SerialFunction;

                    if (function == null)
                    {
                        return false;
                    }

                    function.SuppressNotifications = true;
                    // Serial Redo also leaves the backups untouched, so Undo after Redo restores
                    // the values saved by the first Execute.
                    function.Command = newcode;
                    function.CommandRepeat = newrepeatflag;
                    function.CommandRepeatDelay = newrepeatdelay;
                    function.CommandType = newcommandtype;
                    function.SuppressNotifications = false;

                    if (notify)
                    {
                        FunctionNameEventArgs eventArgs = new FunctionNameEventArgs(FunctionNameEventArgs.ChangeFlags.Modified);

                        eventArgs.Initiator = this;

                        function.Notify(eventArgs);
                    }
                }
            }
            // As in Execute, an element of the wrong kind stops the loop with false and leaves
            // earlier functions already updated.
            return true;
        }
    }
}
