using System.Drawing;
using System.Collections.ObjectModel;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// The command to change button attributes for mutiple buttons at the same time
	/// </summary>
	public class MultiButtonAttributeCommand : Command
	{
		#region Private Fields
		private Collection<ButtonItem> buttons = null;
		/// <summary>
		/// Each child list is built only when its state flag is set and stays null otherwise; the
		/// changeType bits below guard every access to these lists.
		/// </summary>
		private Collection<ButtonBackgroundColorCommand> bkgndColorCommands = null;
		private Collection<ButtonPressedBackgroundColorCommand> pressedBkgndColorCommands = null;
		private Collection<ButtonImageCommand> imageCommands = null;
		private Collection<ButtonPressedImageCommand> pressedImageCommands = null;
		private Page page;
		/// <summary>
		/// Starts with no flags. The constructors OR in one flag per requested state, so one
		/// command can cover released and pressed changes together and notify both.
		/// </summary>
		private ButtonAttributeChangeEventArgs.ChangeFlags changeType;
		#endregion

		#region Constructor

		/// <summary>
		/// Instantiate the multi button attribute command
		/// for background color changes.
		/// </summary>
		/// <param name="buttons">Collection of buttons</param>
		/// <param name="page">Current page</param>
		/// <param name="backgroundColor">New background color</param>
		/// <param name="pressedstate">True to change the pressed state color</param>
		/// <param name="releasedstate">True to change the released state color</param>
		public MultiButtonAttributeCommand(Collection<ButtonItem> buttons, 
			Page page, Color backgroundColor,bool pressedstate,bool releasedstate)
		{
			Log.Assert(buttons != null, "The reference to the buttons collection cannot be a null reference");
			Log.Assert(page != null, "The reference to the page cannot be a null reference");
			// The buttons are copied so the notification list matches the children created below
			// even if the caller's collection changes.
			this.buttons = new Collection<ButtonItem>();
			for (int i = 0; i < buttons.Count;i++)
			{
				this.buttons.Add(buttons[i]);
			}
			// The released state maps to the plain background color, and pressed to the pressed
			// background color; both use the same color value.
			if (releasedstate)
			{
				this.bkgndColorCommands = new Collection<ButtonBackgroundColorCommand>();
				this.changeType = this.changeType|ButtonAttributeChangeEventArgs.ChangeFlags.BackColor;
				for (int i = 0;i<buttons.Count;i++)
				{
					ButtonBackgroundColorCommand bkgndColorCommand = new ButtonBackgroundColorCommand(
						buttons[i], backgroundColor);
					// Children are muted; this command sends one page notification carrying every
					// flag it changed.
					bkgndColorCommand.Notify = false;
					this.bkgndColorCommands.Add(bkgndColorCommand);
				}
			}
			if (pressedstate)
			{
				this.pressedBkgndColorCommands = new Collection<ButtonPressedBackgroundColorCommand>();
				this.changeType = this.changeType|ButtonAttributeChangeEventArgs.ChangeFlags.PressedBackColor;
				for (int i = 0;i<buttons.Count;i++)
				{
					ButtonPressedBackgroundColorCommand bkgndColorCommand = new ButtonPressedBackgroundColorCommand(
						buttons[i], backgroundColor);
					bkgndColorCommand.Notify = false;
					this.pressedBkgndColorCommands.Add(bkgndColorCommand);
				}
			}
			this.page = page;
			this.description = Program.RM.GetString("CommandMultiSelectButtonAttributeDescription");
		}

		/// <summary>
		/// Instantiate the multi button attribute command
		/// for image of the button.
		/// </summary>
		/// <param name="buttons">Collection of buttons</param>
		/// <param name="page">Current page</param>
		/// <param name="pressedimage">New image element for the pressed state</param>
		/// <param name="releasedimage">New image element for the released state</param>
		/// <param name="pressed">True to change the pressed state image</param>
		/// <param name="released">True to change the released state image</param>
		public MultiButtonAttributeCommand(Collection<ButtonItem> buttons, 
			Page page,ImageElement pressedimage,ImageElement releasedimage,bool pressed,bool released)
		{
			Log.Assert(buttons != null, "The reference to the buttons collection cannot be a null reference");
			Log.Assert(page != null, "The reference to the page cannot be a null reference");
			// Both images are asserted non-null even when only one state is requested.
			Log.Assert(pressedimage != null, "The reference to the pressed image cannot be a null reference");
			Log.Assert(releasedimage != null, "The reference to the released image cannot be a null reference");
			this.buttons = new Collection<ButtonItem>();
			for (int i = 0; i < buttons.Count;i++)
			{
				this.buttons.Add(buttons[i]);
			}
			// If neither flag is set, no child commands are created and Execute only sends a
			// notification with an empty change type.
			if (released)
			{
				this.imageCommands = new  Collection<ButtonImageCommand>();
				this.changeType = this.changeType|ButtonAttributeChangeEventArgs.ChangeFlags.Image;
				for (int i = 0;i<buttons.Count;i++)
				{
					ButtonImageCommand imageCommand = new ButtonImageCommand(
						buttons[i], releasedimage);
					imageCommand.Notify = false;
					this.imageCommands.Add(imageCommand);
				}
			}
			if (pressed)
			{
				this.pressedImageCommands = new  Collection<ButtonPressedImageCommand>();
				this.changeType = this.changeType|ButtonAttributeChangeEventArgs.ChangeFlags.PressedImage;
				for (int i = 0;i<buttons.Count;i++)
				{
					ButtonPressedImageCommand imageCommand = new ButtonPressedImageCommand(
						buttons[i], pressedimage);
					imageCommand.Notify = false;
					this.pressedImageCommands.Add(imageCommand);
				}
			}
			this.page = page;
			this.description = Program.RM.GetString("CommandMultiSelectButtonAttributeDescription");
		}

		#endregion

		#region Protected Methods
		/// <summary>
		/// Disposes all the unmanaged resources used by this object
		/// </summary>
		/// <param name="disposing">True for managed or false for unmanaged resources</param>
		protected override void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					//dispose the attribute copy commands.
					if (this.bkgndColorCommands != null)
					{
						for (int i = 0; i < this.bkgndColorCommands.Count;i++)
						{
							this.bkgndColorCommands[i].Dispose();
						}
						this.bkgndColorCommands.Clear();
					}
					if (this.pressedBkgndColorCommands != null)
					{
						for (int i = 0; i < this.pressedBkgndColorCommands.Count;i++)
						{
							this.pressedBkgndColorCommands[i].Dispose();
						}
						this.pressedBkgndColorCommands.Clear();
					}
					if (this.imageCommands != null)
					{
						for (int i = 0; i < this.imageCommands.Count;i++)
						{
							this.imageCommands[i].Dispose();
						}
						this.imageCommands.Clear();
					}
					if (this.pressedImageCommands != null)
					{
						for (int i = 0; i < this.pressedImageCommands.Count;i++)
						{
							this.pressedImageCommands[i].Dispose();
						}
						this.pressedImageCommands.Clear();
					}
					this.page = null;
					if (this.buttons != null)
					{
						this.buttons.Clear();
					}
				}
				base.Dispose(disposing);
				this.disposed = true;
			}
		}

		/// <summary>
		/// Restores page notifications, reports the changes made so far and returns false.
		/// </summary>
		/// <param name="initiator">Initiater object of the change</param>
		/// <returns>Always false.</returns>
		private bool EndWithFailure(object initiator)
		{
			this.page.SuppressNotifications = false;
			if (this.Notify)
			{
				MultipleButtonAttributeChangeEventArgs buttonAttributeChangedArgs = 
					new MultipleButtonAttributeChangeEventArgs(this.buttons,this.changeType);
				buttonAttributeChangedArgs.Initiator = initiator;
				this.page.Notify(buttonAttributeChangedArgs);
			}
			return false;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <remarks>
		/// This method will set the flag to control the notification
		/// using the Command.Notify property. The method will
		/// reset the action done earlier once the notification is done.
		/// </remarks>
		/// <param name="initiator">Initiater object of the change</param>
		/// <returns>True if successfully completed.</returns>
		public override bool Execute(object initiator)
		{
			// On a child failure the page notifications are restored and the changes made so far
			// are reported; earlier children stay applied.
			this.page.SuppressNotifications = true;

			// Each flag test matches the list it guards, so a null list is never touched.
			if ((this.changeType&ButtonAttributeChangeEventArgs.ChangeFlags.BackColor)>0)
			{
				for(int i = 0;i<this.bkgndColorCommands.Count;i++)
				{
					if (!this.bkgndColorCommands[i].Execute(initiator))
						return this.EndWithFailure(initiator);
				}
			}
			if ((this.changeType&ButtonAttributeChangeEventArgs.ChangeFlags.PressedBackColor)>0)
			{
				for(int i = 0;i<this.pressedBkgndColorCommands.Count;i++)
				{
					if (!this.pressedBkgndColorCommands[i].Execute(initiator))
						return this.EndWithFailure(initiator);
				}
			}
			if ((this.changeType&ButtonAttributeChangeEventArgs.ChangeFlags.Image)>0)
			{
				for(int i = 0;i<this.imageCommands.Count;i++)
				{
					if (!this.imageCommands[i].Execute(initiator))
						return this.EndWithFailure(initiator);
				}
			}
			if ((this.changeType&ButtonAttributeChangeEventArgs.ChangeFlags.PressedImage)>0)
			{
				for(int i = 0;i<this.pressedImageCommands.Count;i++)
				{
					if (!this.pressedImageCommands[i].Execute(initiator))
						return this.EndWithFailure(initiator);
				}
			}
			this.page.SuppressNotifications = false;
			if (this.Notify)
			{
				// One event for all buttons, carrying the combined flags from construction.
				MultipleButtonAttributeChangeEventArgs buttonAttributeChangedArgs = 
					new MultipleButtonAttributeChangeEventArgs(this.buttons,this.changeType);
				buttonAttributeChangedArgs.Initiator = initiator;
				this.page.Notify(buttonAttributeChangedArgs);
			}
			return true;
		}

		/// <summary>
		/// Undo the command.
		/// </summary>
		public override bool Undo()
		{
			// Children are undone in the same group order as Execute: background, pressed
			// background, image, pressed image.
			this.page.SuppressNotifications = true;
			
			if ((this.changeType&ButtonAttributeChangeEventArgs.ChangeFlags.BackColor)>0)
			{
				for(int i = 0;i<this.bkgndColorCommands.Count;i++)
				{
					if (!this.bkgndColorCommands[i].Undo())
						return this.EndWithFailure(this);
				}
			}
			if ((this.changeType&ButtonAttributeChangeEventArgs.ChangeFlags.PressedBackColor)>0)
			{
				for(int i = 0;i<this.pressedBkgndColorCommands.Count;i++)
				{
					if (!this.pressedBkgndColorCommands[i].Undo())
						return this.EndWithFailure(this);
				}
			}
			if ((this.changeType&ButtonAttributeChangeEventArgs.ChangeFlags.Image)>0)
			{
				for(int i = 0;i<this.imageCommands.Count;i++)
				{
					if (!this.imageCommands[i].Undo())
						return this.EndWithFailure(this);
				}
			}
			if ((this.changeType&ButtonAttributeChangeEventArgs.ChangeFlags.PressedImage)>0)
			{
				for(int i = 0;i<this.pressedImageCommands.Count;i++)
				{
					if (!this.pressedImageCommands[i].Undo())
						return this.EndWithFailure(this);
				}
			}
			this.page.SuppressNotifications = false;
			if (this.Notify)
			{
				MultipleButtonAttributeChangeEventArgs buttonAttributeChangedArgs = 
					new MultipleButtonAttributeChangeEventArgs(this.buttons,this.changeType);
				buttonAttributeChangedArgs.Initiator = this;
				this.page.Notify(buttonAttributeChangedArgs);
			}
			return true;
		}

		/// <summary>
		/// Re-does the command after its undo.
		/// </summary>
		/// <returns>True if successfully completed.</returns>
		public override bool Redo()
		{
			// Redo uses each child's Redo rather than Execute, keeping whatever state each child
			// kept from its undo.
			this.page.SuppressNotifications = true;
			
			if ((this.changeType&ButtonAttributeChangeEventArgs.ChangeFlags.BackColor)>0)
			{
				for(int i = 0;i<this.bkgndColorCommands.Count;i++)
				{
					if (!this.bkgndColorCommands[i].Redo())
						return this.EndWithFailure(this);
				}
			}
			if ((this.changeType&ButtonAttributeChangeEventArgs.ChangeFlags.PressedBackColor)>0)
			{
				for(int i = 0;i<this.pressedBkgndColorCommands.Count;i++)
				{
					if (!this.pressedBkgndColorCommands[i].Redo())
						return this.EndWithFailure(this);
				}
			}
			if ((this.changeType&ButtonAttributeChangeEventArgs.ChangeFlags.Image)>0)
			{
				for(int i = 0;i<this.imageCommands.Count;i++)
				{
					if (!this.imageCommands[i].Redo())
						return this.EndWithFailure(this);
				}
			}
			if ((this.changeType&ButtonAttributeChangeEventArgs.ChangeFlags.PressedImage)>0)
			{
				for(int i = 0;i<this.pressedImageCommands.Count;i++)
				{
					if (!this.pressedImageCommands[i].Redo())
						return this.EndWithFailure(this);
				}
			}
			this.page.SuppressNotifications = false;
			if (this.Notify)
			{
				MultipleButtonAttributeChangeEventArgs buttonAttributeChangedArgs = 
					new MultipleButtonAttributeChangeEventArgs(this.buttons,this.changeType);
				buttonAttributeChangedArgs.Initiator = this;
				this.page.Notify(buttonAttributeChangedArgs);
			}
			return true;
		}
		#endregion
	}
}
