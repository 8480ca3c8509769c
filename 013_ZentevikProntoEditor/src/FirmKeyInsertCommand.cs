/*
 * Adds a firm key with a given KeyId to an activity, taken from the system configuration, and
 * removes it again on Undo. If the activity's hard key with that KeyId, deleted ones included, has
 * punch-through set, one KeyPunchThroughCommand is built. That command runs inside both Execute
 * and Undo while the activity's notifications are suppressed. Each successful step sends one
 * firm-key list event that carries the key and its index.
 */
namespace Zentevik.Pronto.Editor
{
    using System;

    public class FirmKeyInsertCommand : Command
    {
        private KeyId keyid;
        private Activity activity;
        private KeyPunchThroughCommand punchThruCommand;

        public FirmKeyInsertCommand(KeyId keyid, Activity activity)
        {
            this.keyid = keyid;
            this.activity = activity;
            if(this.activity != null)
            {
                // Deleted hard keys are included in the lookup, so a punch-through hard key is
                // found even when it is no longer active.
                HardKey hardkey = activity.GetHardKeyFromIDIncludingDeleted(keyid);
                if((hardkey != null) && hardkey.PunchThrough)
                {
                    // Its Notify is not set to false here; it only follows this command's Notify
                    // once that property is assigned.
                    this.punchThruCommand = new KeyPunchThroughCommand(hardkey);
                }
            }
            this.description = Program.RM.GetString("CommandFirmKeyInsertDescription");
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
                if (this.punchThruCommand != null)
                {
                    this.punchThruCommand.Notify = value;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if(!this.disposed)
            {
                if(disposing)
                {
                    if(this.punchThruCommand != null)
                    {
                        this.punchThruCommand.Dispose();
                    }
                    this.punchThruCommand = null;
                    this.activity = null;
                }
                base.Dispose(disposing);
                this.disposed = true;
            }
        }

        public override bool Execute(object initiator)
        {
            // Check whether the KeyId already exists
            if(this.activity.GetFirmKeyFromID(this.keyid) != null)
            {
                // If a key with this KeyId is already present, nothing is added and false is
                // returned before any punch-through step runs.
                return false;
            }

            this.activity.SuppressNotifications = true;
            if(this.punchThruCommand != null)
            {
                // Its result is not checked. It runs before the key is added, so a null key below
                // returns false after this step has already run.
                this.punchThruCommand.Execute(initiator);
            }
            FirmKey key = this.activity.AddNewFirmKeyFromSystemConfig(this.keyid);
            this.activity.SuppressNotifications = false;

            if(key == null)
            {
                return false;
            }

            if(this.Notify)
            {
                FirmKeyListChangeEventArgs args = new FirmKeyListChangeEventArgs(FirmKeyListChangeEventArgs.ChangeFlags.Added);
                args.Count = 1;
                args.Index = new int[args.Count];
                args.Item = new FirmKey[args.Count];
                // The index is looked up after insertion, giving the key's position in the
                // activity's firm-key list.
                args.Index[0] = this.activity.IndexOf(key);
                args.Item[0] = key;
                args.Initiator = initiator;
                this.activity.Notify(args);
            }            
            return true;
        }

        public override bool Undo()
        {
            // The index is taken before removal because the removed event must report where the
            // key was. A negative index returns false with nothing changed.
            int index = this.activity.IndexOf(this.activity.GetFirmKeyFromID(this.keyid));
            if(index < 0)
            {
                return false;
            }
            this.activity.SuppressNotifications = true;
            FirmKey key = this.activity.RemoveFirmKey(this.keyid);
            if(this.punchThruCommand != null)
            {
                // Undo runs the punch-through command's Execute again, with this command as
                // initiator, not its Undo.
                this.punchThruCommand.Execute(this);
            }
            this.activity.SuppressNotifications = false;

            if(this.Notify)
            {
                FirmKeyListChangeEventArgs args = new FirmKeyListChangeEventArgs(FirmKeyListChangeEventArgs.ChangeFlags.Removed);
                args.Count = 1;
                args.Index = new int[args.Count];
                args.Item = new FirmKey[args.Count];
                args.Index[0] = index;
                args.Item[0] = key;
                args.Initiator = this;
                this.activity.Notify(args);
            }            
            return true;
        }

        public override bool Redo()
        {
            // Redo goes through Execute, so it also returns false if a key with this KeyId exists
            // by then.
            return this.Execute(this);
        }
    }
}
