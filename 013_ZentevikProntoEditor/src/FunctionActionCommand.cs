/*
 * Changes a function action's device, function and power-sense settings as an undoable edit. Every
 * change exchanges the action's current value with a stored field, so Undo and Redo both run
 * Execute again, and each run reverts the previous one. The chosen constructor decides whether
 * power sense is left alone or included. When included, it is swapped either as a whole on/off
 * switch with its port, on state and delay, or value by value when the on/off state already
 * matches. Separate events report action changes and power-sense changes, each only for the parts
 * that differed.
 */
namespace Zentevik.Pronto.Editor
{
    public class FunctionActionCommand : Command
    {
        private FunctionAction action;
        private Device device;
        private Function function;
        /// <summary>
        /// When true, Execute leaves power sense untouched. When false, usespowersense, port,
        /// porton and delay hold the state to apply, and after each run they hold the state the
        /// action had.
        /// </summary>
        private bool ignorepowersense;
        private bool usespowersense;
        private ExtenderPort port;
        private bool porton;
        private uint delay;

        /// <summary>
        /// Power sense is ignored, so only device and function are exchanged.
        /// </summary>
        public FunctionActionCommand(FunctionAction action, Device device, Function function)
        {
            this.action = action;
            this.device = device;
            this.function = function;
            this.ignorepowersense = true;
            this.description = Program.RM.GetString("CommandFunctionActionDescription");
        }

        /// <summary>
        /// Example: the action uses power sense and droppowersense is true. The flags match, so
        /// usespowersense becomes false and the current port, on state and delay are kept; Execute
        /// turns power sense off, and a later run turns it back on with those values. If the flags
        /// differ, power sense is ignored.
        /// </summary>
        public FunctionActionCommand(FunctionAction action, Device device, Function function, bool droppowersense)
        {
            this.action = action;
            this.device = device;
            this.function = function;
            // in case the usesPS flag of this action does not equal the new usesPS flag, ignore power sense
            // if its the same, copy the current powersense action in action for the powersense undo/redo possibility.

            if (droppowersense != action.UsesPowerSense)
            {
                this.ignorepowersense = true;
            }
            else
            {
                this.ignorepowersense = false;
                // The opposite of the action's current state is stored, so Execute toggles it.
                this.usespowersense = !droppowersense;
                // Without a PowerSense object, port, on state and delay keep their default values
                // of null, false and zero.
                if (action.PowerSense != null)
                {
                    this.port = action.PowerSense.ExtenderPort;
                    this.porton = action.PowerSense.PortOn;
                    this.delay = action.PowerSense.DelayAction.Delay;
                }
            }
            this.description = Program.RM.GetString("CommandFunctionActionDescription");
        }

        /// <summary>
        /// Supplies the full power-sense state to apply, which Execute exchanges with the action's
        /// state.
        /// </summary>
        public FunctionActionCommand(FunctionAction action, Device device, Function function, bool usespowersense, ExtenderPort port, bool porton, uint delay)
        {
            this.action = action;
            this.device = device;
            this.function = function;
            this.ignorepowersense = false;
            this.usespowersense = usespowersense;
            this.port = port;
            this.porton = porton;
            this.delay = delay;
            this.description = Program.RM.GetString("CommandFunctionActionDescription");
        }

        /// <summary>
        /// References are cleared whether or not disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.action = null;
                this.device = null;
                this.function = null;
                base.Dispose(disposing);
                this.disposed = true;
            }
        }

        public override bool Execute(object initiator)
        {
            // Functionaction adaptation
            this.action.SuppressNotifications = true;
            // The two flag sets gather what changed, so that only those events are sent after the
            // swaps.
            FunctionActionAttributeChangeEventArgs.ChangeFlags fchanges = FunctionActionAttributeChangeEventArgs.ChangeFlags.NoChange;
            PowerSenseAttributeChangeEventArgs.ChangeFlags pschanges = PowerSenseAttributeChangeEventArgs.ChangeFlags.NoChange;
            Device d = this.action.Device;
            Function f = this.action.Function;
            // Device and function are each exchanged only when they differ, and each exchange sets
            // its own flag.
            if (d != this.device)
            {
                this.action.Device = this.device;
                this.device = d;
                fchanges |= FunctionActionAttributeChangeEventArgs.ChangeFlags.Device;
            }
            if (f != this.function)
            {
                this.action.Function = this.function;
                this.function = f;
                fchanges |= FunctionActionAttributeChangeEventArgs.ChangeFlags.Function;
            }
            // powersense actions
            if (!this.ignorepowersense)
            {
                // When the on/off state differs, the whole power-sense state is swapped in one
                // step.
                if (this.action.UsesPowerSense != this.usespowersense)
                {
                    bool b = this.action.UsesPowerSense;
                    // Current values are captured only when power sense is on and a PowerSense
                    // object exists; otherwise the stored values are carried over unchanged.
                    // Example: stored state is on with port P and the action is off. Nothing is
                    // captured, power sense is turned on and P is written. The next run finds it
                    // on, captures P, turns it off and keeps P in the field.
                    bool keepOld = b && this.action.PowerSense != null;
                    ExtenderPort oldPort = keepOld ? this.action.PowerSense.ExtenderPort : this.port;
                    bool oldPortOn = keepOld ? this.action.PowerSense.PortOn : this.porton;
                    uint oldDelay = keepOld ? this.action.PowerSense.DelayAction.Delay : this.delay;
                    this.action.UsesPowerSense = this.usespowersense;
                    this.usespowersense = b;
                    // Only the on/off change is flagged here; the port, on state and delay written
                    // alongside it get no power-sense flags.
                    fchanges |= FunctionActionAttributeChangeEventArgs.ChangeFlags.UsesPowerSense;
                    // Port, on state and delay are written only when power sense is now on; the
                    // values held before power sense is turned off are kept for the next swap.
                    if (this.action.UsesPowerSense)
                    {
                        this.action.PowerSense.ExtenderPort = this.port;
                        this.action.PowerSense.PortOn = this.porton;
                        this.action.PowerSense.DelayAction.Delay = this.delay;
                    }
                    this.port = oldPort;
                    this.porton = oldPortOn;
                    this.delay = oldDelay;
                }
                else if (this.action.PowerSense != null)
                {
                    // so action.UsesPowerSense == usespowersense
                    if (!this.action.PowerSense.ExtenderPort.IsSameAs(this.port))
                    {
                        // Ports are compared with IsSameAs. Each of the three values is exchanged
                        // only if it differs, and only those get a power-sense flag.
                        ExtenderPort ep = this.action.PowerSense.ExtenderPort;
                        this.action.PowerSense.ExtenderPort = this.port;
                        this.port = ep;
                        pschanges |= PowerSenseAttributeChangeEventArgs.ChangeFlags.ExtenderPort;
                    }
                    if (this.action.PowerSense.PortOn != this.porton)
                    {
                        bool b = this.action.PowerSense.PortOn;
                        this.action.PowerSense.PortOn = this.porton;
                        this.porton = b;
                        pschanges |= PowerSenseAttributeChangeEventArgs.ChangeFlags.PortOn;
                    }
                    if (this.action.PowerSense.DelayAction.Delay != this.delay)
                    {
                        uint u = this.action.PowerSense.DelayAction.Delay;
                        this.action.PowerSense.DelayAction.Delay = this.delay;
                        this.delay = u;
                        pschanges |= PowerSenseAttributeChangeEventArgs.ChangeFlags.Delay;
                    }
                }
            }
            this.action.SuppressNotifications = false;
            if (this.Notify)
            {
                // Up to two events go to the action: one for device, function or on/off changes,
                // and one for port, on state or delay. An event whose flags stayed NoChange is not
                // sent.
                if(fchanges != FunctionActionAttributeChangeEventArgs.ChangeFlags.NoChange)
                {
                    FunctionActionAttributeChangeEventArgs args = new FunctionActionAttributeChangeEventArgs(fchanges);
                    args.Initiator = initiator;
                    this.action.Notify (args);
                }
                if (pschanges != PowerSenseAttributeChangeEventArgs.ChangeFlags.NoChange)
                {
                    PowerSenseAttributeChangeEventArgs args = new PowerSenseAttributeChangeEventArgs(pschanges);
                    args.Initiator = initiator;
                    this.action.Notify (args);
                }
            }
            return true;
        }

        public override bool Undo()
        {
            // Undo is the same exchange as Execute; running it puts back the values the previous
            // run stored.
            return this.Execute(this);
        }

        public override bool Redo()
        {
            return this.Execute(this);
        }
    }
}
