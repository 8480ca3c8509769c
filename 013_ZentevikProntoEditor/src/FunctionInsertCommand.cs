/*
 * Creates a function with the same name and code on every device in a collection as an undoable
 * edit. Each device gets an IR or serial function according to its control type. Execute builds
 * new function objects and records them in device order, and Undo and Redo remove and re-add those
 * same objects by index, so functions[i] must line up with devices[i]. A flag tracks whether the
 * functions are currently outside their devices, and Dispose disposes them only in that case.
 */
namespace Zentevik.Pronto.Editor
{
    using System;
    using System.Collections.ObjectModel;

    public class FunctionInsertCommand : Command
    {
        private Collection<Device> devices;
        /// <summary>
        /// Filled by Execute in device order; Undo and Redo index it alongside devices.
        /// </summary>
        private Collection<Function> functions = new Collection<Function>();
        private string name;
        /// <summary>
        /// Holds the IR code or the serial command, depending on which constructor was used.
        /// </summary>
        private string code;
        private bool isprotected;
        private bool repeatflag;
        private uint repeatdelay;
        private IrDuration duration;
        private SerialCommandType commandtype;
        /// <summary>
        /// True after Undo, when no device holds the functions any more; false after Execute or
        /// Redo, when the devices hold them.
        /// </summary>
        private bool disposefunctions;

        /// <summary>
        /// IR constructor: the serial fields keep their defaults, and IR devices use name, code,
        /// protection and duration.
        /// </summary>
        public FunctionInsertCommand(Collection<Device> deviceCollection, string name, string ircode, bool isprotected, IrDuration irduration)
        {
            this.devices = deviceCollection;
            this.name = name;
            this.code = ircode;
            this.duration = irduration;
            this.isprotected = isprotected;
            this.description = Program.RM.GetString("CommandFunctionInsertDescription");
        }

        /// <summary>
        /// Serial constructor: isprotected stays false and duration keeps its default.
        /// </summary>
        public FunctionInsertCommand(Collection<Device> deviceCollection, string name, string command, SerialCommandType commandtype, bool repeatflag, uint repeatdelay)
        {
            this.devices = deviceCollection;
            this.name = name;
            this.code = command;
            this.commandtype = commandtype;
            this.repeatflag = repeatflag;
            this.repeatdelay = repeatdelay;
            this.description = Program.RM.GetString("CommandFunctionInsertDescription");
        }

        protected override void Dispose(bool disposing)
        {
            if(!this.disposed)
            {
                // The try/finally makes base disposal and the disposed flag run even if disposing
                // a function throws.
                try
                {
                    if (disposing)
                    {
                        if (this.disposefunctions)
                        {
                            for (int i = 0; i < this.functions.Count; i++)
                            {
                                this.functions[i].Dispose();
                                this.functions[i] = null;
                            }
                        }
                        // The device collection is the object passed to the constructor, so
                        // clearing it empties it for every holder of that reference.
                        this.devices.Clear();
                        this.functions.Clear();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                    this.disposed = true;
                }
            }
        }	

        public override bool Execute(object initiator)
        {
            foreach (Device device in this.devices)
            {
                Function function = null;
                // Control types other than IR and Serial leave function null, which ends Execute
                // with false.
                switch(device.ControlType)
                {
                    case DeviceControlType.IR:
                        IrFunction irfunction = device.DataManager.CreateIrFunction();
                        irfunction.Name = this.name;
                        irfunction.ProtectedCode = this.isprotected;
                        irfunction.IrCode = this.code;
                        irfunction.IrDuration = this.duration;
                        function = irfunction;
                        break;
                    case DeviceControlType.Serial:
                        SerialFunction serialfunction = device.DataManager.CreateSerialFunction();
                        serialfunction.Name = this.name;
                        serialfunction.Command = this.code;
                        serialfunction.CommandType = this.commandtype;
                        serialfunction.CommandRepeat = this.repeatflag;
                        serialfunction.CommandRepeatDelay = this.repeatdelay;
                        function = serialfunction;
                        break;
                }
                if(function == null)
                {
                    // Returning here leaves functions already added to earlier devices in place
                    // and recorded.
                    return false;
                }
                device.SuppressNotifications = true;
                int index = device.AddFunction(function);
                device.SuppressNotifications = false;
                // AddFunction returns -1 on failure, and the created function is then not
                // recorded.
                if (index == -1)
                {
                    return false;
                }
                this.functions.Add(function);
                if (this.Notify)
                {
                    FunctionListChangeEventArgs fargs = new FunctionListChangeEventArgs(FunctionListChangeEventArgs.ChangeFlags.Added);
                    fargs.Count = 1;
                    fargs.Index = new int[fargs.Count];
                    fargs.Item = new Function[fargs.Count];
                    // The index is looked up after the add.
                    fargs.Index[0] = device.IndexOf(function);
                    fargs.Item[0] = function;
                    fargs.Initiator = initiator;
                    device.Notify(fargs);
                }
            }
            this.disposefunctions = false;
            return true;
        }

        public override bool Undo()
        {
            for (int i = 0; i < this.devices.Count; i++)
            {
                this.devices[i].SuppressNotifications = true;
                // The index returned by RemoveFunction goes into the removed event.
                int index = this.devices[i].RemoveFunction(this.functions[i]);
                this.devices[i].SuppressNotifications = false;
                if (this.Notify)
                {
                    FunctionListChangeEventArgs fargs = new FunctionListChangeEventArgs(FunctionListChangeEventArgs.ChangeFlags.Removed);
                    fargs.Count = 1;
                    fargs.Index = new int[fargs.Count];
                    fargs.Item = new Function[fargs.Count];
                    fargs.Index[0] = index;
                    fargs.Item[0] = this.functions[i];
                    fargs.Initiator = this;
                    this.devices[i].Notify(fargs);
                }
            }
            // The functions are now out of the devices, so Dispose will dispose them.
            this.disposefunctions = true;
            return true;
        }

        public override bool Redo()
        {
            // Redo re-adds the objects Execute created instead of building new ones; calling
            // Execute again would create and append further functions.
            for (int i = 0; i < this.devices.Count; i++)
            {
                this.devices[i].SuppressNotifications = true;
                this.devices[i].AddFunction(this.functions[i]);
                this.devices[i].SuppressNotifications = false;
                if (this.Notify)
                {
                    FunctionListChangeEventArgs fargs = new FunctionListChangeEventArgs(FunctionListChangeEventArgs.ChangeFlags.Added);
                    fargs.Count = 1;
                    fargs.Index = new int[fargs.Count];
                    fargs.Item = new Function[fargs.Count];
                    fargs.Index[0] = this.devices[i].IndexOf(this.functions[i]);
                    fargs.Item[0] = this.functions[i];
                    fargs.Initiator = this;
                    this.devices[i].Notify(fargs);
                }
            }
            // The devices hold the functions again, so Dispose must leave them alone.
            this.disposefunctions = false;
            return true;
        }
    }
}
