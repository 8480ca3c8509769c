/*
 * Changes the released image of a firm key as an undoable step. The stored ImageElement is swapped
 * with the key's current image on each Execute and each Undo. If the key punches through to a hard
 * key of its parent activity, a punch-through command runs first on Execute and last on Undo. The
 * event is then PunchThrough on the hard key instead of Image on the firm key.
 */
using System.Drawing;

using Zentevik.Pronto;

namespace Zentevik.Pronto.Editor
{
	public class FirmKeyImageCommand : Command
	{
		private FirmKey firmkey;
		private HardKey hardkey;
		/// <summary>
		/// Image to apply next. After each Execute or Undo it holds the image the key had just
		/// before.
		/// </summary>
		private ImageElement releasedimage;
		private KeyPunchThroughCommand punchThruCommand;

		public FirmKeyImageCommand(FirmKey key, ImageElement image) : base()
		{
			firmkey = key;
			releasedimage = image;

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

			description = Program.RM.GetString("CommandFirmKeyImageDescription");
		}

		public FirmKeyImageCommand(FirmKey key, ImageElement image, bool raisePunchThruCommand)
			: base()
		{
			firmkey = key;
			releasedimage = image;

			// Only with raisePunchThruCommand true is the hard key looked up. Otherwise hardkey
			// stays null, and the Image event goes to the firm key.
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

			description = Program.RM.GetString("CommandFirmKeyImageDescription");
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
					// Unlike the color and size commands, which store values, this one also drops
					// its image reference on dispose.
					releasedimage = null;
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

			// Notifications are suppressed during the swap, so the key raises no event of its own
			// before the one below.
			firmkey.SuppressNotifications = true;
			ImageElement prevImage = firmkey.Image;
			firmkey.Image = releasedimage;
			releasedimage = prevImage;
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
						FirmKeyAttributeChangeEventArgs.ChangeFlags.Image);
					e.Initiator = initiator;
					firmkey.Notify(e);
				}
			}

			return true;
		}

		/// <summary>
		/// The image is swapped back before the punch-through is undone, the reverse of Execute's
		/// order.
		/// </summary>
		public override bool Undo()
		{
			firmkey.SuppressNotifications = true;
			ImageElement prevImage = firmkey.Image;
			firmkey.Image = releasedimage;
			releasedimage = prevImage;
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
					FirmKeyAttributeChangeEventArgs e = new FirmKeyAttributeChangeEventArgs(
						FirmKeyAttributeChangeEventArgs.ChangeFlags.Image);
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
