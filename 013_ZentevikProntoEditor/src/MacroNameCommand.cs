using System;
using System.Text;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// This command changes the name of a macro.
	/// </summary>
	public class MacroNameCommand : Command
	{
		#region Private Fields
		private string name;
		private Macro macro;
		#endregion

		#region Constructor
		/// <summary>
		/// Instantiate the set the macro name command. 
		/// Dispose the command will not automatically dispose the
		/// referenced macro object.
		/// </summary>
		/// <param name="macro">Macro to change the name</param>
		/// <param name="name">Macro name to set</param>
		public MacroNameCommand(Macro macro, string name)
		{
			this.macro = macro;
			this.name = name;
			this.description = Program.RM.GetString("CommandPageNameDescription");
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
				this.macro = null;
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
		public override bool Execute(Object initiator)
		{
			// Execute swaps the stored name with the macro's current name, so each call flips
			// between the two. Undo and Redo both rely on this toggle.
			this.macro.SuppressNotifications = true;

			string tempName = this.macro.Name;
			this.macro.Name = this.name;

			// After the swap this field holds the previous name, which the next call restores.
			this.name = tempName;
			this.macro.SuppressNotifications = false;
			if (this.Notify)
			{
				// notify if the user wants to be notified
				MacroAttributeChangeEventArgs macroAttributeChangedArgs = 
					new MacroAttributeChangeEventArgs(MacroAttributeChangeEventArgs.ChangeFlags.Name);
				macroAttributeChangedArgs.Initiator = initiator;
				this.macro.Notify(macroAttributeChangedArgs);
			}
			return true;
		}

		/// <summary>
		/// Undo the command.
		/// </summary>
		public override bool Undo()
		{
			// Calling Execute again swaps the names back; this only holds while calls alternate
			// Execute, Undo, Redo.
			return Execute(this);
		}

		/// <summary>
		/// Re-does the command after its undo.
		/// </summary>
		/// <returns>True if successfully completed.</returns>
		public override bool Redo()
		{
			return Execute(this);
		}
		#endregion
	}
}
