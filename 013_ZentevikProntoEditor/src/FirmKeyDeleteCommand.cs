/*
 * Removes the firm key with a given KeyId from an activity. Undo restores it by asking the
 * activity to add a key with the same id. When the key punches through to a hard key, the
 * punch-through command runs before removal and is undone after restoration. Unlike the appearance
 * commands, the punch-through child keeps its default Notify until this command's Notify is set.
 */
using System;

using Zentevik.Pronto;

namespace Zentevik.Pronto.Editor {
	public class FirmKeyDeleteCommand : Command {
		/// <summary>
		/// Only the id is kept, not the key object. Undo gets a key back through AddFirmKey(keyid)
		/// rather than reinserting the instance that Execute removed.
		/// </summary>
		private KeyId keyid;
		private Activity activity;
		private KeyPunchThroughCommand punchThruCommand;

		public FirmKeyDeleteCommand(FirmKey firmkey, Activity activity) : base() {
			this.keyid = firmkey.KeyId;
			this.activity = activity;

			// A null activity skips the punch-through setup. Execute and Undo still dereference
			// the activity.
			if (firmkey.PunchThrough && (activity != null)) {
				HardKey hardkey = activity.GetHardKeyFromID(firmkey.KeyId);
				if (hardkey != null) {
					this.punchThruCommand = new KeyPunchThroughCommand(hardkey);
				}
			}

			description = Program.RM.GetString("CommandFirmKeyDeleteDescription");
		}

		public override bool Notify {
			get {
				return base.Notify;
			}
			set {
				base.Notify = value;
				if (punchThruCommand != null) {
					punchThruCommand.Notify = value;
				}
			}
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					if (punchThruCommand != null) {
						punchThruCommand.Dispose();
					}
					punchThruCommand = null;

					this.activity = null;
				}
				base.Dispose(disposing);
				disposed = true;
			}
		}

		public override bool Execute(object initiator) {
			if ((punchThruCommand != null) && (!punchThruCommand.Execute(initiator))) 
			{
				return false;
			}
			
			// suppress notifications
			activity.SuppressNotifications = true;

			// remove item
			int index = activity.IndexOf(activity.GetFirmKeyFromID(keyid));
			FirmKey firmkey = activity.RemoveFirmKey(keyid); 

			// get notifications back on
			activity.SuppressNotifications = false;

			// check results
			if (index == - 1) 
			{
				return false;
			}

			// Notify changes
			if (Notify) 
			{
				FirmKeyListChangeEventArgs e = new FirmKeyListChangeEventArgs(
					FirmKeyListChangeEventArgs.ChangeFlags.Deleted);
				e.Count = 1;
				e.Index = new int[e.Count];
				e.Item = new FirmKey[e.Count];
				e.Index[0] = index;
				e.Item[0] = firmkey;
				e.Initiator = initiator;
				activity.Notify(e);
			}

			return true;
		}
		
		public override bool Undo() 
		{
			// suppress notifications
			activity.SuppressNotifications = true;

			// add item
			FirmKey firmkey = activity.AddFirmKey(keyid);

			// get notifications back on
			activity.SuppressNotifications = false;

			// check results
			if (firmkey == null) 
			{
				return false;
			}

			// Notify changes
			if (Notify) 
			{
				FirmKeyListChangeEventArgs e = new FirmKeyListChangeEventArgs(
					FirmKeyListChangeEventArgs.ChangeFlags.Restored);
				e.Count = 1;
				e.Index = new int[e.Count];
				e.Item = new FirmKey[e.Count];
				// The index is read after AddFirmKey, so the event reports where the restored key
				// now sits.
				e.Index[0] = activity.IndexOf(firmkey);
				e.Item[0] = firmkey;
				e.Initiator = this;
				activity.Notify(e);
			}

			// The punch-through undo result is ignored. Undo returns true whatever it gives.
			if (punchThruCommand!=null)
				punchThruCommand.Undo();

			return true;
		}

		public override bool Redo() {
			return Execute(this);
		}
	}
}
