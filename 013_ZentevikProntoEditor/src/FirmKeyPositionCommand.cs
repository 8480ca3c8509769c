/*
 * Moves a firm key to a stored position as an undoable edit, optionally together with a
 * punch-through change on the hard key that has its KeyId. Execute and Undo both exchange the
 * key's position with the stored point, so the field always holds the position to switch back to.
 * A punch-through command, when present, runs before the move in Execute and is undone after the
 * move in Undo. With notifications on, both a hard-key punch-through event and a firm-key position
 * event can be sent.
 */
namespace Zentevik.Pronto.Editor
{
    using System.Drawing;

    internal class FirmKeyPositionCommand : Command
    {
        private FirmKey firmkey = null;
        private HardKey hardkey = null;
        /// <summary>
        /// Before Execute this is the target point; after each swap it is the point the key had
        /// before.
        /// </summary>
        private Point position;
        private KeyPunchThroughCommand punchThruCommand = null;

        public FirmKeyPositionCommand(FirmKey key, Point keyposition)
        {
            this.firmkey = key;
            this.position = keyposition;
            // The hard key and punch-through command are set only when the key is punch-through,
            // its parent is an Activity, and that activity has a hard key with the same KeyId.
            if (key.PunchThrough)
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
            this.description = Program.RM.GetString("CommandFirmKeyPositionDescription");
        }

        /// <summary>
        /// With raisePunchThruCommand false no hard key is looked up, so the move changes and
        /// notifies only the firm key.
        /// </summary>
        public FirmKeyPositionCommand(FirmKey key, Point keyposition, bool raisePunchThruCommand)
        {
            this.firmkey = key;
            this.position = keyposition;
            if (raisePunchThruCommand && key.PunchThrough)
            {
                Activity activity = key.Parent as Activity;
                if (activity != null)
                {
                    this.hardkey = activity.GetHardKeyFromID(key.KeyId);
                    if (this.hardkey != null)
                    {
                        this.punchThruCommand = new KeyPunchThroughCommand(this.hardkey);
                        // Inner events are off; the hard-key event sent by this command covers the
                        // punch-through change.
                        this.punchThruCommand.Notify = false;
                    }
                }
            }
            this.description = Program.RM.GetString("CommandFirmKeyPositionDescription");
        }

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
        /// A later assignment is copied to the punch-through command as well.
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
                // If the punch-through step fails, false is returned before the key moves.
                return false;
            }

            // Example: the key is at (10, 20) and the command was built with (30, 40). After the
            // swap the key is at (30, 40) and position holds (10, 20). Undo moves the key back to
            // (10, 20) and leaves (30, 40) for Redo.
            this.firmkey.SuppressNotifications = true;
            Point old = this.firmkey.Position;
            this.firmkey.Position = this.position;
            this.position = old;
            this.firmkey.SuppressNotifications = false;
            if (this.Notify)
            {
                // Unlike the image and color commands, both events are sent here: the
                // punch-through event on the hard key and the position event on the firm key.
                if (this.hardkey != null)
                {
                    HardKeyAttributeChangeEventArgs hargs = new HardKeyAttributeChangeEventArgs(HardKeyAttributeChangeEventArgs.ChangeFlags.PunchThrough);
                    hargs.Initiator = initiator;
                    this.hardkey.Notify(hargs);
                }
                if (this.firmkey != null)
                {
                    ItemAttributeChangeEventArgs iargs = new ItemAttributeChangeEventArgs(ItemAttributeChangeEventArgs.ChangeFlags.Position);
                    iargs.Initiator = initiator;
                    this.firmkey.Notify(iargs);
                }
            }
            return true;
        }

        public override bool Undo()
        {
            this.firmkey.SuppressNotifications = true;
            Point old = this.firmkey.Position;
            this.firmkey.Position = this.position;
            this.position = old;
            this.firmkey.SuppressNotifications = false;
            // The point is swapped back before the inner undo, so a false return here comes after
            // the key has already moved back.
            if ((this.punchThruCommand != null) && !this.punchThruCommand.Undo())
            {
                return false;
            }
            if (this.Notify)
            {
                if (this.hardkey != null)
                {
                    HardKeyAttributeChangeEventArgs hargs = new HardKeyAttributeChangeEventArgs(HardKeyAttributeChangeEventArgs.ChangeFlags.PunchThrough);
                    // Undo names itself as initiator in both events.
                    hargs.Initiator = this;
                    this.hardkey.Notify(hargs);
                }
                if (this.firmkey != null)
                {
                    ItemAttributeChangeEventArgs iargs = new ItemAttributeChangeEventArgs(ItemAttributeChangeEventArgs.ChangeFlags.Position);
                    iargs.Initiator = this;
                    this.firmkey.Notify(iargs);
                }
            }
            return true;
        }

        public override bool Redo()
        {
            // Redo is Execute with this command as initiator.
            return this.Execute(this);
        }
    }
}
