/*
 * Changes a firm key's pressed background color to a stored color as an undoable edit. When the
 * key is punch-through, the edit also carries a punch-through change on the hard key that has its
 * KeyId. Execute and Undo each exchange the key's color with the stored one, so repeating the
 * exchange reverts it, and Redo simply calls Execute. The punch-through step runs first in Execute
 * and last in Undo, and its failure makes either method return false. Events go to the hard key
 * when one exists, otherwise to the firm key with the pressed-background flag.
 */
namespace Zentevik.Pronto.Editor
{
    using System.Drawing;

    public class FirmKeyPressedBackgroundColorCommand : Command
    {
        private FirmKey firmkey = null;
        private HardKey hardkey = null;
        /// <summary>
        /// Holds the color to apply before Execute, and the color the key had before after each
        /// swap.
        /// </summary>
        private Color backgroundColorPressed;
        private KeyPunchThroughCommand punchThruCommand = null;

        public FirmKeyPressedBackgroundColorCommand(FirmKey key, Color color)
        {
            this.firmkey = key;
            this.backgroundColorPressed = color;
            // A punch-through command is built only if the parent is an Activity that has a hard
            // key with this KeyId; otherwise hardkey stays null.
            if (key.PunchThrough)
            {
                Activity activity = key.Parent as Activity;
                if (activity != null)
                {
                    this.hardkey = activity.GetHardKeyFromID(key.KeyId);
                    if (this.hardkey != null)
                    {
                        this.punchThruCommand = new KeyPunchThroughCommand(this.hardkey);
                        // The inner command stays silent; this command sends the one event for the
                        // whole change.
                        this.punchThruCommand.Notify = false;
                    }
                }
            }
            this.description = Program.RM.GetString("CommandFirmKeyPressedBackgroundColorDescription");
        }

        /// <summary>
        /// With raisePunchThruCommand false the hard key is ignored, so only the firm key's color
        /// changes and only the firm key is notified.
        /// </summary>
        public FirmKeyPressedBackgroundColorCommand(FirmKey key, Color color, bool raisePunchThruCommand)
        {
            this.firmkey = key;
            this.backgroundColorPressed = color;
            if (raisePunchThruCommand && key.PunchThrough)
            {
                Activity activity = key.Parent as Activity;
                if (activity != null)
                {
                    this.hardkey = activity.GetHardKeyFromID(key.KeyId);
                    if (this.hardkey != null)
                    {
                        this.punchThruCommand = new KeyPunchThroughCommand(this.hardkey);
                        this.punchThruCommand.Notify = false;
                    }
                }
            }
            this.description = Program.RM.GetString("CommandFirmKeyPressedBackgroundColorDescription");
        }

        /// <summary>
        /// The inner command is disposed before references are dropped, and the disposed flag turns
        /// repeated calls into no-ops.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this.punchThruCommand != null)
                    {
                        this.punchThruCommand.Dispose();
                    }
                    this.punchThruCommand = null;
                    this.firmkey = null;
                    this.hardkey = null;
                }
                base.Dispose(disposing);
                this.disposed = true;
            }
        }

        /// <summary>
        /// Assignments are copied to the punch-through command, keeping the inner command in step
        /// after the constructor silenced it.
        /// </summary>
        public override bool Notify
        {
            get
            {
                return base.Notify;
            }
            set
            {
                base.Notify = value;
                if (this.punchThruCommand != null)
                {
                    this.punchThruCommand.Notify = value;
                }
            }
        }

        public override bool Execute(object initiator)
        {
            // execute punch through command
            if ((this.punchThruCommand != null) && !this.punchThruCommand.Execute(initiator))
            {
                // If the punch-through step fails, false is returned with the color unchanged.
                return false;
            }

            // Example: the key's pressed color is Red and the command holds Blue. After the swap
            // the key uses Blue and the field holds Red, so Undo restores Red.
            this.firmkey.SuppressNotifications = true;
            Color old = this.firmkey.BackgroundColorPressed;
            this.firmkey.BackgroundColorPressed = this.backgroundColorPressed;
            this.backgroundColorPressed = old;
            this.firmkey.SuppressNotifications = false;
            if (this.Notify)
            {
                // When a hard key is known, a punch-through event on the hard key replaces the
                // color event on the firm key.
                if (this.hardkey != null)
                {
                    HardKeyAttributeChangeEventArgs hargs = new HardKeyAttributeChangeEventArgs(HardKeyAttributeChangeEventArgs.ChangeFlags.PunchThrough);
                    hargs.Initiator = initiator;
                    this.hardkey.Notify(hargs);
                }
                else
                {
                    FirmKeyAttributeChangeEventArgs fargs = new FirmKeyAttributeChangeEventArgs(FirmKeyAttributeChangeEventArgs.ChangeFlags.PressedBackColor);
                    fargs.Initiator = initiator;
                    this.firmkey.Notify(fargs);
                }
            }
            return true;
        }

        public override bool Undo()
        {
            // The color is restored first; a failed punch-through undo afterwards returns false
            // with the color already back.
            this.firmkey.SuppressNotifications = true;
            Color old = this.firmkey.BackgroundColorPressed;
            this.firmkey.BackgroundColorPressed = this.backgroundColorPressed;
            this.backgroundColorPressed = old;
            this.firmkey.SuppressNotifications = false;
            if ((this.punchThruCommand != null) && !this.punchThruCommand.Undo())
            {
                return false;
            }
            if (this.Notify)
            {
                if (this.hardkey != null)
                {
                    HardKeyAttributeChangeEventArgs hargs = new HardKeyAttributeChangeEventArgs(HardKeyAttributeChangeEventArgs.ChangeFlags.PunchThrough);
                    // Undo names itself as the event initiator.
                    hargs.Initiator = this;
                    this.hardkey.Notify(hargs);
                }
                else
                {
                    FirmKeyAttributeChangeEventArgs fargs = new FirmKeyAttributeChangeEventArgs(FirmKeyAttributeChangeEventArgs.ChangeFlags.PressedBackColor);
                    fargs.Initiator = this;
                    this.firmkey.Notify(fargs);
                }
            }
            return true;
        }

        public override bool Redo()
        {
            // Redo swaps again through Execute, with this command as initiator.
            return this.Execute(this);
        }
    }
}
