/*
 * Copies the look of one firm key onto another by bundling one child command per property. The
 * properties are background color, pressed background color, image, pressed image, dimension and
 * label. A punch-through command is added when the target key punches through to a hard key of its
 * parent activity. The children are built without their own punch-through step and with events
 * off, so this command runs the single punch-through step itself. It also raises one set of
 * events. Execute runs the punch-through first and then each property. Undo reverses the
 * properties and undoes the punch-through last.
 */
using System.Drawing;

using Zentevik.Pronto;

namespace Zentevik.Pronto.Editor
{
	public class FirmKeyAppearanceCopyCommand : Command
	{
		/// <summary>
		/// Target key. The reference key's values are read once, in the constructor, when the child
		/// commands are built.
		/// </summary>
		private FirmKey firmkey;
		/// <summary>
		/// Set only when the target punches through and its parent activity has a hard key with the
		/// same KeyId. It decides which events are raised.
		/// </summary>
		private HardKey hardkey;
		
		private FirmKeyBackgroundColorCommand backgroundColorCommand;
		private FirmKeyPressedBackgroundColorCommand pressedBackgroundColorCommand;
		private FirmKeyImageCommand imageCommand;
		private FirmKeyPressedImageCommand pressedImageCommand;
		private FirmKeyDimensionCommand dimensionCommand;
		private ItemLabelAppearanceCommand labelCommand;
		private KeyPunchThroughCommand punchThruCommand;

		public FirmKeyAppearanceCopyCommand(FirmKey key, FirmKey refkey) : base()
		{
			firmkey = key;

			// Passing false keeps this child from creating its own punch-through command. Setting
			// Notify to false stops it raising events of its own.
			backgroundColorCommand  = new FirmKeyBackgroundColorCommand(key, refkey.BackgroundColor, false);
			backgroundColorCommand.Notify = false;
			
			pressedBackgroundColorCommand = new FirmKeyPressedBackgroundColorCommand(key, refkey.BackgroundColorPressed, false);
			pressedBackgroundColorCommand.Notify = false;

			imageCommand  = new FirmKeyImageCommand(key, refkey.Image, false);
			imageCommand.Notify = false;
			
			pressedImageCommand  = new FirmKeyPressedImageCommand(key, refkey.PressedImage, false);
			pressedImageCommand.Notify = false;
			
			dimensionCommand = new FirmKeyDimensionCommand(key, refkey.Dimension, false);
			dimensionCommand.Notify = false;

			// Unlike the other children, the label command's Notify is not switched off here. The
			// Notify setter below is what changes it.
			labelCommand = new ItemLabelAppearanceCommand(key, refkey.Label);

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

			description = Program.RM.GetString("CommandFirmKeyAppearanceCopyDescription");
		}

		/// <summary>
		/// Disposes each child command and drops all references. The disposed flag makes a second
		/// call do nothing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					if (backgroundColorCommand != null)
					{
						backgroundColorCommand.Dispose();
					}
					backgroundColorCommand = null;

					if (pressedBackgroundColorCommand != null)
					{
						pressedBackgroundColorCommand.Dispose();
					}
					pressedBackgroundColorCommand = null;

					if (imageCommand != null)
					{
						imageCommand.Dispose();
					}
					imageCommand = null;

					if (pressedImageCommand != null)
					{
						pressedImageCommand.Dispose();
					}
					pressedImageCommand = null;

					if (dimensionCommand != null)
					{
						dimensionCommand.Dispose();
					}
					dimensionCommand = null;

					if (labelCommand != null)
					{
						labelCommand.Dispose();
					}
					labelCommand = null;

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

		/// <summary>
		/// Setting Notify on this command passes the same value to every child that exists.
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
				
				if (backgroundColorCommand != null)
				{
					backgroundColorCommand.Notify = value;
				}

				if (pressedBackgroundColorCommand != null)
				{
					pressedBackgroundColorCommand.Notify = value;
				}

				if (imageCommand != null)
				{
					imageCommand.Notify = value;
				}
				
				if (pressedImageCommand != null)
				{
					pressedImageCommand.Notify = value;
				}

				if (dimensionCommand != null)
				{
					dimensionCommand.Notify = value;
				}

				if (labelCommand != null)
				{
					labelCommand.Notify = value;
				}

				if (punchThruCommand != null)
				{
					punchThruCommand.Notify = value;
				}
			}
		}

		public override bool Execute(object initiator)
		{
			// Do the punch through change first: this will create
			// a duplicate for the hard key, since we know that the
			// firm key has been copied from somewhere else
			if ((punchThruCommand != null) && (!punchThruCommand.Execute(initiator)))
			{
				return false;
			}

			// Each step stops at the first failure. Steps that already ran, including the
			// punch-through, stay applied.
			if (!backgroundColorCommand.Execute(initiator))
			{
				return false;
			}
			
			if (!pressedBackgroundColorCommand.Execute(initiator))
			{
				return false;
			}
			
			if (!imageCommand.Execute(initiator))
			{
				return false;
			}
			
			if (!pressedImageCommand.Execute(initiator))
			{
				return false;
			}
			
			if (!dimensionCommand.Execute(initiator))
			{
				return false;
			}

			if (!labelCommand.Execute(initiator))
			{
				return false;
			}
		
			// When a hard key is involved, one PunchThrough event on the hard key is raised. It
			// takes the place of the Appearance and Dimension events on the firm key.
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
						FirmKeyAttributeChangeEventArgs.ChangeFlags.Appearance);
					e.Initiator = initiator;
					firmkey.Notify(e);

					ItemAttributeChangeEventArgs f = new ItemAttributeChangeEventArgs(
						ItemAttributeChangeEventArgs.ChangeFlags.Dimension);
					f.Initiator = initiator;
					firmkey.Notify(f);
				}
			}

			return true;
		}

		/// <summary>
		/// The property children run in the same order as in Execute, and each swaps back its
		/// stored value. The punch-through is undone last.
		/// </summary>
		public override bool Undo()
		{
			if (!backgroundColorCommand.Undo())
			{
				return false;
			}
			
			if (!pressedBackgroundColorCommand.Undo())
			{
				return false;
			}
			
			if (!imageCommand.Undo())
			{
				return false;
			}
			
			if (!pressedImageCommand.Undo())
			{
				return false;
			}
			
			if (!dimensionCommand.Undo())
			{
				return false;
			}

			if (!labelCommand.Undo())
			{
				return false;
			}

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
					// On Undo the initiator is the command itself, not an object the caller
					// supplied.
					e.Initiator = this;
					hardkey.Notify(e);
				}
				else
				{
					FirmKeyAttributeChangeEventArgs e = new FirmKeyAttributeChangeEventArgs(
						FirmKeyAttributeChangeEventArgs.ChangeFlags.Appearance);
					e.Initiator = this;
					firmkey.Notify(e);

					ItemAttributeChangeEventArgs f = new ItemAttributeChangeEventArgs(
						ItemAttributeChangeEventArgs.ChangeFlags.Dimension);
					f.Initiator = this;
					firmkey.Notify(f);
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
