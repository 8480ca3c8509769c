/*
 * Deletes a set of functions from their devices as an undoable edit, where functions[i] belongs to
 * devices[i]. Execute deletes the pairs in order and Undo restores them in order. Each device's
 * notifications are suppressed during its call, and each pair gets its own list event when Notify
 * is on.
 */
namespace Zentevik.Pronto.Editor
{
    using System;
    using System.Collections.ObjectModel;

    public class FunctionDeleteCommand : Command
    {
        /// <summary>
        /// Parallel to functions: entry i of each collection forms one device-function pair, so
        /// functions needs at least as many entries as devices.
        /// </summary>
        private Collection<Device> devices;
        private Collection<Function> functions;

        public FunctionDeleteCommand(Collection<Device> devicecollection, Collection<Function> functioncollection)
        {
            this.devices = devicecollection;
            this.functions = functioncollection;
            this.description = Program.RM.GetString("CommandFunctionDeletetDescription");
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Clears the references to avoid dangling
                this.devices.Clear();
                // The collections cleared here are the objects passed to the constructor, because
                // the fields hold those same objects.
                this.functions.Clear();
                base.Dispose(disposing);
                this.disposed = true;
            }
        }

        public override bool Execute(object initiator)
        {
            for (int i = 0; i < this.devices.Count; i++)
            {              
                this.devices[i].SuppressNotifications = true;
                // DeleteFunction returns the function's former index, negative when it could not
                // delete it.
                int index = this.devices[i].DeleteFunction(this.functions[i]) ;
                this.devices[i].SuppressNotifications = false;
                if (index < 0)
                {
                    // A failure stops the loop here. Pairs handled earlier stay deleted and have
                    // already been announced.
                    return false;
                }
                if (this.Notify)
                {
                    FunctionListChangeEventArgs fargs = new FunctionListChangeEventArgs(FunctionListChangeEventArgs.ChangeFlags.Deleted);
                    fargs.Count = 1;
                    fargs.Index = new int[fargs.Count];
                    fargs.Item = new Function[fargs.Count];
                    fargs.Index[0] = index;
                    fargs.Item[0] = this.functions[i];
                    fargs.Initiator = initiator;
                    this.devices[i].Notify(fargs);
                }
            }
            return true;
        }

        public override bool Undo()
        {
            for (int i = 0; i < this.devices.Count; i++)
            {
                this.devices[i].SuppressNotifications = true;
                // The result of RestoreFunction is not used; the event reports the index found
                // after restoring.
                this.devices[i].RestoreFunction(this.functions[i]);
                this.devices[i].SuppressNotifications = false;
                if (this.Notify)
                {
                    FunctionListChangeEventArgs fargs = new FunctionListChangeEventArgs(FunctionListChangeEventArgs.ChangeFlags.Restored);
                    fargs.Count = 1;
                    fargs.Index = new int[fargs.Count];
                    fargs.Item = new Function[fargs.Count];
                    fargs.Index[0] = this.devices[i].IndexOf(this.functions[i]);
                    fargs.Item[0] = this.functions[i];
                    fargs.Initiator = this;
                    this.devices[i].Notify(fargs);
                }
            }
            return true;
        }

        public override bool Redo()
        {
            // Redo deletes again through Execute, with this command as initiator.
            return this.Execute(this);
        }
    }
}
