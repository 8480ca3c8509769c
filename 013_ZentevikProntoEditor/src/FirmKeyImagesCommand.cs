/*
 * Swaps a firm key's released and pressed images with two stored images as an undoable edit. The
 * edit can also carry a punch-through change on the hard key that has the firm key's KeyId. Each
 * swap leaves the key's previous images in the command's fields, so Undo repeats the same exchange
 * and Redo replays Execute. Execute runs any punch-through step before touching the key, and Undo
 * reverses that step after restoring the images; either path returns false if the inner step
 * fails. Change events go to the hard key when one was found, and to the firm key otherwise.
 */
namespace Zentevik.Pronto.Editor
{
    public class FirmKeyImagesCommand : Command
    {
        private FirmKey firmkey = null;
        private HardKey hardkey = null;
        /// <summary>
        /// Before Execute this holds the image to apply; after each swap it holds the image the key
        /// had before, which the next swap puts back.
        /// </summary>
        private ImageElement releasedimage = null;
        private ImageElement pressedimage = null;
        /// <summary>
        /// Built only for punch-through keys whose parent is an Activity that has a hard key with
        /// the same KeyId. Otherwise it is null, Execute and Undo skip it, and events go to the
        /// firm key.
        /// </summary>
        private KeyPunchThroughCommand punchThruCommand = null;

        /// <summary>
        /// Follows the same steps as the four-argument constructor called with
        /// raisePunchThruCommand true.
        /// </summary>
        public FirmKeyImagesCommand(FirmKey key, ImageElement imagereleased, ImageElement imagepressed)
        {
            this.firmkey = key;
            this.releasedimage = imagereleased;
            this.pressedimage = imagepressed;
            if (key.PunchThrough)
            {
                Activity activity = key.Parent as Activity;
                if (activity != null)
                {
                    this.hardkey = activity.GetHardKeyFromID(key.KeyId);
                    if (this.hardkey != null)
                    {
                        this.punchThruCommand = new KeyPunchThroughCommand(this.hardkey);
                        // The inner command raises no events of its own here, so the single event
                        // sent by this command covers both changes.
                        this.punchThruCommand.Notify = false;
                    }
                }
            }
            this.description = Program.RM.GetString("CommandFirmKeyImagesDescription");
        }

        /// <summary>
        /// Passing false leaves hardkey and the punch-through command null even for a punch-through
        /// key, so only the firm key changes and only it is notified.
        /// </summary>
        public FirmKeyImagesCommand(FirmKey key, ImageElement imagereleased, ImageElement imagepressed, bool raisePunchThruCommand)
        {
            this.firmkey = key;
            this.releasedimage = imagereleased;
            this.pressedimage = imagepressed;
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
            this.description = Program.RM.GetString("CommandFirmKeyImagesDescription");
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
                    this.releasedimage = null;
                    this.pressedimage = null;
                }
                base.Dispose(disposing);
                this.disposed = true;
            }
        }

        /// <summary>
        /// Each assignment is copied to the punch-through command, so the inner command follows
        /// this one after the constructor had set it to false.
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
            if((this.punchThruCommand != null) && !this.punchThruCommand.Execute(initiator))
            {
                // A failed punch-through step ends Execute here, before the images are touched, so
                // the key keeps its images.
                return false;
            }

            // The key's notifications are held off for both property writes and turned back on
            // before the explicit event below.
            this.firmkey.SuppressNotifications = true;
            // Example: the key shows images A and B and the command holds C and D. After these two
            // swaps the key shows C and D, and the fields hold A and B, ready for Undo.
            ImageElement temporaryImage = this.firmkey.Image;
            this.firmkey.Image = this.releasedimage;
            this.releasedimage = temporaryImage;
            temporaryImage = this.firmkey.PressedImage;
            this.firmkey.PressedImage = this.pressedimage;
            this.pressedimage = temporaryImage;
            this.firmkey.SuppressNotifications = false;
            if(this.Notify)
            {            
                // When a hard key is involved, the change is reported as a punch-through change on
                // that hard key instead of an image change on the firm key.
                if(this.hardkey != null)
                {
                    HardKeyAttributeChangeEventArgs args = new HardKeyAttributeChangeEventArgs(HardKeyAttributeChangeEventArgs.ChangeFlags.PunchThrough);
                    args.Initiator = initiator;
                    this.hardkey.Notify(args);
                }
                else
                {
                    FirmKeyAttributeChangeEventArgs fargs = new FirmKeyAttributeChangeEventArgs(FirmKeyAttributeChangeEventArgs.ChangeFlags.Image | FirmKeyAttributeChangeEventArgs.ChangeFlags.PressedImage);
                    fargs.Initiator = initiator;
                    this.firmkey.Notify(fargs);
                }
            }            
            return true;
        }

        public override bool Undo()
        {
            // The images are swapped back first. If the punch-through undo then fails, false is
            // returned with the images already restored.
            this.firmkey.SuppressNotifications = true;
            ImageElement temporaryImage = this.firmkey.Image;
            this.firmkey.Image = this.releasedimage;
            this.releasedimage = temporaryImage;
            temporaryImage = this.firmkey.PressedImage;
            this.firmkey.PressedImage = this.pressedimage;
            this.pressedimage = temporaryImage;
            this.firmkey.SuppressNotifications = false;
            if((this.punchThruCommand != null) && !this.punchThruCommand.Undo())
            {
                return false;
            }
            if(this.Notify)
            {
                if(this.hardkey != null)
                {
                    HardKeyAttributeChangeEventArgs args = new HardKeyAttributeChangeEventArgs(HardKeyAttributeChangeEventArgs.ChangeFlags.PunchThrough);
                    // Undo names itself as initiator rather than the caller of Execute.
                    args.Initiator = this;
                    this.hardkey.Notify(args);
                }
                else
                {
                    FirmKeyAttributeChangeEventArgs fargs = new FirmKeyAttributeChangeEventArgs(FirmKeyAttributeChangeEventArgs.ChangeFlags.Image | FirmKeyAttributeChangeEventArgs.ChangeFlags.PressedImage);
                    fargs.Initiator = this;
                    this.firmkey.Notify(fargs);
                }                
            }
            return true;
        }

        public override bool Redo()
        {
            // Swaps again with this command as initiator, which reapplies the images that Undo
            // left in the fields.
            return this.Execute(this);
        }
    }
}
