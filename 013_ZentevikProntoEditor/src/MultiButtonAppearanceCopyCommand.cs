using System.Collections.ObjectModel;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// The command that copies a button appearance in the page to multiple buttons in
	/// a page
	/// </summary>
	public class MultiButtonAppearanceCopyCommand : Command
	{
		#region Private Fields
		/// <summary>
		/// A private copy of the caller's list, so later changes to that list do not alter what
		/// this command notifies.
		/// </summary>
		private Collection<ButtonItem> buttons;
		private Collection<ButtonAppearanceCopyCommand> appearanceCopyCommands = null;
		private Page page;
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the button appearance command
		/// </summary>
		/// <param name="buttons">Button to be changed</param>
		/// <param name="page">Page to which the button belongs to</param>
		/// <param name="refButton">Button that serves the appearance to be copied</param>
		public MultiButtonAppearanceCopyCommand(Collection<ButtonItem> buttons,Page page,
			ButtonItem refButton)
		{
			//initialise local variables
			this.buttons = new Collection<ButtonItem>();

			this.page = page;
			this.appearanceCopyCommands = new Collection<ButtonAppearanceCopyCommand>();
			//setup the commands
			for (int i = 0;i < buttons.Count;i++)
			{
				ButtonAppearanceCopyCommand appearanceCopyCommand = 
					new ButtonAppearanceCopyCommand(buttons[i],refButton);
				// Child commands stay silent so the page receives one combined notification per
				// operation instead of one per button.
				appearanceCopyCommand.Notify = false;
				this.appearanceCopyCommands.Add(appearanceCopyCommand);
				this.buttons.Add(buttons[i]);
			}
			this.description = Program.RM.GetString("CommandButtonAppearanceCopyDescription");
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Disposes all the buttons used by this object
		/// </summary>
		/// <param name="disposing">True for managed or false for unmanaged resources</param>
		protected override void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					//dispose all the commands first
					if (this.appearanceCopyCommands != null)
					{
						for (int i = 0; i < this.appearanceCopyCommands.Count; i++)
						{
							this.appearanceCopyCommands[i].Dispose();
						}
						this.appearanceCopyCommands.Clear();
						this.appearanceCopyCommands = null;
					}
					this.buttons = null;
				}
				base.Dispose(disposing);
				this.disposed = true;
			}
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
			for (int i = 0;i<this.appearanceCopyCommands.Count;i++)
			{
				// Stops at the first failing child without rolling back those already applied, so
				// a failure can leave some buttons changed.
				if (!this.appearanceCopyCommands[i].Execute(initiator))
					return false;
			}
			if (this.Notify)
			{
				MultipleButtonAttributeChangeEventArgs buttonAttributeChangedArgs = 
					new MultipleButtonAttributeChangeEventArgs(this.buttons,ButtonAttributeChangeEventArgs.ChangeFlags.Appearance);
				buttonAttributeChangedArgs.Initiator = initiator;
				this.page.Notify(buttonAttributeChangedArgs);

				//notify dimension change also
				Collection<Item> itemList = new Collection<Item>();
				foreach (ButtonItem button in this.buttons)
				{
					itemList.Add(button);
				}
				MultipleItemAttributeChangeEventArgs itemAttributeChangedArgs = 
					new MultipleItemAttributeChangeEventArgs(itemList,ItemAttributeChangeEventArgs.ChangeFlags.Dimension);
				itemAttributeChangedArgs.Initiator = initiator;
				this.page.Notify(itemAttributeChangedArgs);
			}
			return true;
		}

		/// <summary>
		/// Undo the command.
		/// </summary>
		public override bool Undo()
		{
			for (int i = 0;i<this.appearanceCopyCommands.Count;i++)
			{
				// Children are undone in the same order they were executed.
				if (!this.appearanceCopyCommands[i].Undo())
					return false;
			}
			if (this.Notify)
			{
				MultipleButtonAttributeChangeEventArgs buttonAttributeChangedArgs = 
					new MultipleButtonAttributeChangeEventArgs(this.buttons,ButtonAttributeChangeEventArgs.ChangeFlags.Appearance);
				buttonAttributeChangedArgs.Initiator = this;
				this.page.Notify(buttonAttributeChangedArgs);

				//notify dimension change also
				Collection<Item> itemList = new Collection<Item>();
				foreach (ButtonItem button in this.buttons)
				{
					itemList.Add(button);
				}
				MultipleItemAttributeChangeEventArgs itemAttributeChangedArgs = 
					new MultipleItemAttributeChangeEventArgs(itemList,ItemAttributeChangeEventArgs.ChangeFlags.Dimension);
				itemAttributeChangedArgs.Initiator = this;
				this.page.Notify(itemAttributeChangedArgs);
			}
			return true;
		}

		/// <summary>
		/// Re-does the command after its undo.
		/// </summary>
		/// <returns>True if successfully completed.</returns>
		public override bool Redo()
		{
			// Redo forwards to each child's Redo rather than calling Execute, so every child
			// restores its own redo state.
			for (int i = 0;i<this.appearanceCopyCommands.Count;i++)
			{
				if (!this.appearanceCopyCommands[i].Redo())
					return false;
			}
			if (this.Notify)
			{
				MultipleButtonAttributeChangeEventArgs args = 
					new MultipleButtonAttributeChangeEventArgs(this.buttons,ButtonAttributeChangeEventArgs.ChangeFlags.Appearance);
				// Initiator is the command itself here, matching Undo.
				args.Initiator = this;
				this.page.Notify(args);

				//notify dimension change also
				Collection<Item> itemList = new Collection<Item>();
				foreach (ButtonItem button in this.buttons)
				{
					itemList.Add(button);
				}
				MultipleItemAttributeChangeEventArgs itemAttributeChangedArgs = 
					new MultipleItemAttributeChangeEventArgs(itemList,ItemAttributeChangeEventArgs.ChangeFlags.Dimension);
				itemAttributeChangedArgs.Initiator = this;
				this.page.Notify(itemAttributeChangedArgs);
			}
			return true;
		}
		#endregion
	}
}
