/*
 * Sets a firm key's background color as an undoable step. The stored color is swapped with the
 * key's current color, so one swap serves both Execute and Undo. If the key punches through to a
 * hard key of its parent activity, a punch-through command runs before the change on Execute. On
 * Undo it is undone after the change. The event raised is then PunchThrough on the hard key
 * instead of BackColor on the firm key.
 */
using System.Drawing;

using Zentevik.Pronto;

namespace Zentevik.Pronto.Editor
{
    public class FirmKeyBackgroundColorCommand : Command
    {
        private FirmKey firmkey;
        private HardKey hardkey;
        /// <summary>
        /// Color to apply on the next Execute or Undo. Example: the key is red and the command is
        /// built with blue. Execute makes the key blue and stores red. Undo makes it red and stores
        /// blue again.
        /// </summary>
        private Color backgroundColor;
        private KeyPunchThroughCommand punchThruCommand;

        /// <summary>
        /// This constructor always checks for punch-through. The three-argument one checks only
        /// when raisePunchThruCommand is true, which lets a composite command pass false.
        /// </summary>
        public FirmKeyBackgroundColorCommand(FirmKey key, Color color) : base()
        {
            firmkey = key;
            backgroundColor = color;

            if (key.PunchThrough)
            {
                Activity activity = key.Parent as Activity;
                if (activity != null)
                {
                    hardkey = activity.GetHardKeyFromID(key.KeyId);
                    if (hardkey != null)
                    {
                        punchThruCommand = new KeyPunchThroughCommand(hardkey);
                        // The child starts silent. Setting this command's Notify also sets the
                        // child's.
                        punchThruCommand.Notify = false;
                    }
                }
            }

            description = Program.RM.GetString("CommandFirmKeyBackgroundColorDescription");
        }

        public FirmKeyBackgroundColorCommand(FirmKey key, Color color, bool raisePunchThruCommand)
            : base()
        {
            firmkey = key;
            backgroundColor = color;

            // With raisePunchThruCommand false, hardkey stays null. The firm key's own BackColor
            // event is then raised even when the key punches through.
            if (raisePunchThruCommand && key.PunchThrough)
            {
                Activity activity = key.Parent as Activity;
                if (activity != null)
                {
                    hardkey = activity.GetHardKeyFromID(key.KeyId);
                    if (hardkey != null)
                    {
                        punchThruCommand = new KeyPunchThroughCommand(hardkey);
                        punchThruCommand.Notify = false;
                    }
                }
            }

            description = Program.RM.GetString("CommandFirmKeyBackgroundColorDescription");
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (punchThruCommand != null)
                    {
                        punchThruCommand.Dispose();
                    }
                    punchThruCommand = null;

                    firmkey = null;
                    hardkey = null;
                }
                base.Dispose(disposing);
                disposed = true;
            }
        }

        public override bool Notify
        {
            get
            {
                return base.Notify;
            }
            set
            {
                base.Notify = value;
                if (punchThruCommand != null)
                {
                    punchThruCommand.Notify = value;
                }
            }
        }

        public override bool Execute(object initiator)
        {
            // The punch-through step runs first. If it fails, the color is not touched.
            if ( (punchThruCommand != null) && (!punchThruCommand.Execute(initiator)) )
            {
                return false;
            }

            // Notifications are suppressed around the assignment, so only the single event below
            // is raised.
            firmkey.SuppressNotifications = true;
            Color prevColor = firmkey.BackgroundColor;
            firmkey.BackgroundColor = backgroundColor;
            backgroundColor = prevColor;
            firmkey.SuppressNotifications = false;

            if (Notify)
            {
                if (hardkey != null)
                {
                    HardKeyAttributeChangeEventArgs e = new HardKeyAttributeChangeEventArgs(
                        HardKeyAttributeChangeEventArgs.ChangeFlags.PunchThrough);
                    e.Initiator = initiator;
                    hardkey.Notify(e);
                }
                else
                {
                    FirmKeyAttributeChangeEventArgs e = new FirmKeyAttributeChangeEventArgs(
                        FirmKeyAttributeChangeEventArgs.ChangeFlags.BackColor);
                    e.Initiator = initiator;
                    firmkey.Notify(e);
                }
            }

            return true;
        }

        /// <summary>
        /// This reverses Execute's order: the color is swapped back first, then the punch-through
        /// is undone. If that undo fails, the color stays swapped.
        /// </summary>
        public override bool Undo()
        {
            firmkey.SuppressNotifications = true;
            Color prevColor = firmkey.BackgroundColor;
            firmkey.BackgroundColor = backgroundColor;
            backgroundColor = prevColor;
            firmkey.SuppressNotifications = false;

            if ((punchThruCommand != null) && (!punchThruCommand.Undo()))
            {
                return false;
            }

            if (Notify)
            {
                if (hardkey != null)
                {
                    HardKeyAttributeChangeEventArgs e = new HardKeyAttributeChangeEventArgs(
                        HardKeyAttributeChangeEventArgs.ChangeFlags.PunchThrough);
                    e.Initiator = this;
                    hardkey.Notify(e);
                }
                else
                {
                    FirmKeyAttributeChangeEventArgs e = new FirmKeyAttributeChangeEventArgs(
                        FirmKeyAttributeChangeEventArgs.ChangeFlags.BackColor);
                    e.Initiator = this;
                    firmkey.Notify(e);
                }
            }

            return true;
        }

        public override bool Redo()
        {
            return Execute(this);
        }
    }
}
