using System;
using System.Text;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// This command changes the script name of a macro.
	/// </summary>
	public class MacroProntoScriptNameCommand : Command
	{
		#region Private Fields
		private string name;
		private Macro macro;
		#endregion

		#region Constructor
		/// <summary>
		/// Instantiate the set the macro script name command. 
		/// Dispose the command will not automatically dispose the
		/// referenced macro object.
		/// </summary>
		/// <param name="macro">Macro to change the script name</param>
		/// <param name="name">Script name to set</param>
		public MacroProntoScriptNameCommand(Macro macro, string name)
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
			// Same toggle as the macro name command: the stored script name and the current one
			// are swapped on every call.
			this.macro.SuppressNotifications = true;

			string tempName = this.macro.ProntoScriptName;
			this.macro.ProntoScriptName = this.name;

			// Holds the replaced script name so the next Execute, from Undo or Redo, restores it.
			this.name = tempName;
			this.macro.SuppressNotifications = false;
			if (this.Notify)
			{
				// notify if the user wants to be notified
				MacroAttributeChangeEventArgs macroAttributeChangedArgs = 
					new MacroAttributeChangeEventArgs(MacroAttributeChangeEventArgs.ChangeFlags.ProntoScriptName);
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
			// Undo and Redo both swap the values back, so they are correct only while called in
			// turn after Execute.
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
