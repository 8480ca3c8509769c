/*
 * Resizes a firm key as an undoable step. The stored Size is swapped with the key's current
 * dimension on each Execute and each Undo. If the key punches through to a hard key of its parent
 * activity, a punch-through command runs before the change on Execute and is undone after it on
 * Undo. In that case the event is PunchThrough on the hard key. Otherwise it is an item-level
 * Dimension event on the firm key.
 */
using System.Drawing;

using Zentevik.Pronto;

namespace Zentevik.Pronto.Editor
{
	public class FirmKeyDimensionCommand : Command
	{
		private FirmKey firmkey;
		private HardKey hardkey;
		/// <summary>
		/// Size to apply next. Example: the key is 80×40 and the command is built with 100×50.
		/// Execute sets 100×50 and stores 80×40. Undo restores 80×40 and stores 100×50.
		/// </summary>
		private Size dimension;
		private KeyPunchThroughCommand punchThruCommand;

		public FirmKeyDimensionCommand(FirmKey key, Size keydimension) : base()
		{
			firmkey = key;
			dimension = keydimension;

			if (key.PunchThrough)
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

			description = Program.RM.GetString("CommandFirmKeyDimensionDescription");
		}

		public FirmKeyDimensionCommand(FirmKey key, Size keydimension, bool raisePunchThruCommand)
			: base()
		{
			firmkey = key;
			dimension = keydimension;

			// Composite commands pass false here, so they can run one shared punch-through step
			// themselves.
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

			description = Program.RM.GetString("CommandFirmKeyDimensionDescription");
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
			if ( (punchThruCommand != null) && (!punchThruCommand.Execute(initiator)) )
			{
				return false;
			}

			// Suppression keeps the assignment from raising its own event, so only the event below
			// is sent.
			firmkey.SuppressNotifications = true;
			Size prevDimension = firmkey.Dimension;
			firmkey.Dimension = dimension;
			dimension = prevDimension;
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
					// The firm-key event here is the generic item Dimension flag, not a firm-key
					// attribute flag.
					ItemAttributeChangeEventArgs e = new ItemAttributeChangeEventArgs(
						ItemAttributeChangeEventArgs.ChangeFlags.Dimension);
					e.Initiator = initiator;
					firmkey.Notify(e);
				}
			}

			return true;
		}

		/// <summary>
		/// This mirrors Execute in reverse: the size is swapped back before the punch-through is
		/// undone. A failed undo returns false with the size already restored.
		/// </summary>
		public override bool Undo()
		{
			firmkey.SuppressNotifications = true;
			Size prevDimension = firmkey.Dimension;
			firmkey.Dimension = dimension;
			dimension = prevDimension;
			firmkey.SuppressNotifications = false;

			if ( (punchThruCommand != null) && (!punchThruCommand.Undo()) )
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
					ItemAttributeChangeEventArgs e = new ItemAttributeChangeEventArgs(
						ItemAttributeChangeEventArgs.ChangeFlags.Dimension);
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
