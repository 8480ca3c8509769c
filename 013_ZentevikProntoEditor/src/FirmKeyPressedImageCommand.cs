/*
 * Changes only a firm key's pressed image to a stored image as an undoable edit. When the key is
 * punch-through, the edit also carries a punch-through change on the hard key that has its KeyId.
 * Both Execute and Undo exchange the key's pressed image with the field, so each run reverses the
 * previous one, and Redo calls Execute. The punch-through step comes before the image change in
 * Execute and after it in Undo, and a failure there returns false. Events go to the hard key when
 * one exists, otherwise to the firm key with the PressedImage flag.
 */
namespace Zentevik.Pronto.Editor
{
    public class FirmKeyPressedImageCommand : Command
    {
        private FirmKey firmkey = null;
        private HardKey hardkey = null;
        /// <summary>
        /// Holds the image to apply before Execute; after each swap it holds the image the key
        /// showed before.
        /// </summary>
        private ImageElement pressedimage = null;
        private KeyPunchThroughCommand punchThruCommand = null;

        public FirmKeyPressedImageCommand(FirmKey key, ImageElement image)
        {
            this.firmkey = key;
            this.pressedimage = image;
            // The hard key and punch-through command are only set when the parent is an Activity
            // that has a hard key with this KeyId.
            if (key.PunchThrough)
            {
                Activity activity = key.Parent as Activity;
                if (activity != null)
                {
                    this.hardkey = activity.GetHardKeyFromID(key.KeyId);
                    if (this.hardkey != null)
                    {
                        this.punchThruCommand = new KeyPunchThroughCommand(this.hardkey);
                        // The inner command raises no events, so listeners see one event from this
                        // command.
                        this.punchThruCommand.Notify = false;
                    }
                }
            }
            this.description = Program.RM.GetString("CommandFirmKeyPressedImageDescription");
        }

        /// <summary>
        /// Passing false skips the hard-key lookup, so only the firm key is changed and notified.
        /// </summary>
        public FirmKeyPressedImageCommand(FirmKey key, ImageElement image, bool raisePunchThruCommand)
        {
            this.firmkey = key;
            this.pressedimage = image;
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
            this.description = Program.RM.GetString("CommandFirmKeyPressedImageDescription");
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
                    this.pressedimage = null;
                }
                base.Dispose(disposing);
                this.disposed = true;
            }
        }

        /// <summary>
        /// Assigning Notify also sets it on the punch-through command when one exists.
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
                // A failed punch-through step leaves the pressed image unchanged and returns
                // false.
                return false;
            }

            this.firmkey.SuppressNotifications = true;
            // Example: the key's pressed image is A and the field holds B. After the swap the key
            // shows B and the field holds A, which Undo puts back.
            ImageElement temporaryImage = this.firmkey.PressedImage;
            this.firmkey.PressedImage = this.pressedimage;
            this.pressedimage = temporaryImage;
            this.firmkey.SuppressNotifications = false;
            if (this.Notify)
            {
                // With a hard key, the change is announced as a punch-through change on it rather
                // than as a pressed-image change on the firm key.
                if (this.hardkey != null)
                {
                    HardKeyAttributeChangeEventArgs args = new HardKeyAttributeChangeEventArgs(HardKeyAttributeChangeEventArgs.ChangeFlags.PunchThrough);
                    args.Initiator = initiator;
                    this.hardkey.Notify(args);
                }
                else
                {
                    FirmKeyAttributeChangeEventArgs fargs = new FirmKeyAttributeChangeEventArgs(FirmKeyAttributeChangeEventArgs.ChangeFlags.PressedImage);
                    fargs.Initiator = initiator;
                    this.firmkey.Notify(fargs);
                }
            }
            return true;
        }

        public override bool Undo()
        {
            // The image swap happens before the inner undo, so a false return below comes with the
            // image already restored.
            this.firmkey.SuppressNotifications = true;
            ImageElement temporaryImage = this.firmkey.PressedImage;
            this.firmkey.PressedImage = this.pressedimage;
            this.pressedimage = temporaryImage;
            this.firmkey.SuppressNotifications = false;
            if ((this.punchThruCommand != null) && !this.punchThruCommand.Undo())
            {
                return false;
            }
            if (this.Notify)
            {
                if (this.hardkey != null)
                {
                    HardKeyAttributeChangeEventArgs args = new HardKeyAttributeChangeEventArgs(HardKeyAttributeChangeEventArgs.ChangeFlags.PunchThrough);
                    // Undo names itself as initiator.
                    args.Initiator = this;
                    this.hardkey.Notify(args);
                }
                else
                {
                    FirmKeyAttributeChangeEventArgs fargs = new FirmKeyAttributeChangeEventArgs(FirmKeyAttributeChangeEventArgs.ChangeFlags.PressedImage);
                    fargs.Initiator = this;
                    this.firmkey.Notify(fargs);
                }
            }
            return true;
        }

        public override bool Redo()
        {
            // Redo reapplies the image through Execute, with this command as initiator.
            return this.Execute(this);
        }
    }
}
