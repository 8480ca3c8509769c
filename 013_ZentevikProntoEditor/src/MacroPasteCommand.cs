using System;
using System.Text;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// The command that pastes a macro into the tree.
	/// </summary>
	public class MacroPasteCommand : Command
	{
		private Macro macro;
		Macro referenceMacro;
		private MacroCategory category;
		private MacroActivity activity;
		/// <summary>
		/// Becomes true only after Undo has taken the macro out of the category; while it is false
		/// the category holds the macro and Dispose leaves it alone.
		/// </summary>
		private bool disposeMacro;

		/// <summary>
		/// Instantiates the macro paste command.
		/// Disposing the command will not automatically dispose the pasted macro.
		/// The macro will be disposed if the paste has been undone.
		/// </summary>
		/// <param name="macro">the pasted macro</param>
		/// <param name="referenceMacro">This can be null. If not, the macro will be 
		/// inserted after the referenceMacro</param>
		/// <param name="category">The category to which the macro belongs with</param>
		/// <param name="activity">The macro activity</param>
		public MacroPasteCommand(Macro macro, Macro referenceMacro,
			MacroCategory category, MacroActivity activity)
		{
			this.macro = macro;
			this.referenceMacro = referenceMacro;
			this.category = category;
			this.activity = activity;
			this.description = Program.RM.GetString("CommandMacroPasteDescription");
		}

		#region Protected Methods
		/// <summary>
		/// Disposes all the unmanaged resources used by this object
		/// </summary>
		/// <param name="disposing">True for managed or false for unmanaged resources</param>
		protected override void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				try
				{
					if (disposing)
					{
						// The macro is disposed only when the paste ended undone, because then
						// nothing else refers to it.
						if (disposeMacro && macro != null)
						{
							this.macro.Dispose();
						}
						this.macro = null;
					}
				}
				finally
				{
					// In finally so the base cleanup and the disposed flag still run if disposing
					// the macro throws.
					base.Dispose(disposing);
					this.disposed = true;

				}
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Executed the command.
		/// </summary>
		/// <remarks>
		/// This method will set the flag to control the notification
		/// using the Command.Notify property. The method will
		/// reset the action done earlier once the notification is done.
		/// This method inserts the macro into the category.
		/// </remarks>
		/// <param name="initiator">Initiater object of the change</param>
		/// <returns>True if successfully completed.</returns>
		public override bool Execute(Object initiator)
		{
			this.category.SuppressNotifications = true;

			int insertionIndex = category.InsertMacroAfter(this.macro, this.referenceMacro);

			this.category.SuppressNotifications = false;

			// On a failed insert disposeMacro keeps its value, so a fresh command leaves the macro
			// to the caller.
			if (insertionIndex == -1)
			{
				return false;
			}

			// The category now holds the macro, so the command must not dispose it.
			disposeMacro = false;

			if (this.Notify)
			{
				MacroListChangeEventArgs macroListchangeEvent = 
					new MacroListChangeEventArgs(MacroListChangeEventArgs.ChangeFlags.Added);
				macroListchangeEvent.Count = 1;
				macroListchangeEvent.Index = new int[macroListchangeEvent.Count];
				macroListchangeEvent.Item = new Macro[macroListchangeEvent.Count];
				macroListchangeEvent.Index[0] = this.category.IndexOf(this.macro);
				macroListchangeEvent.Item[0] = this.macro;
				macroListchangeEvent.Initiator = initiator;
				this.category.Notify(macroListchangeEvent);
			}
			return true;
		}
		
		/// <summary>
		/// Undo the command.
		/// </summary>
		public override bool Undo()
		{
			this.category.SuppressNotifications = true;
			int removalIndex = this.category.RemoveMacro(this.macro);
			this.category.SuppressNotifications = false;
			// Once removed, the macro is held only by this command and is disposed with it unless
			// redone.
			disposeMacro = true;

			if (this.Notify)
			{
				MacroListChangeEventArgs macroListchangeEvent = 
					new MacroListChangeEventArgs(MacroListChangeEventArgs.ChangeFlags.Removed);
				macroListchangeEvent.Count = 1;
				macroListchangeEvent.Index = new int[macroListchangeEvent.Count];
				macroListchangeEvent.Item = new Macro[macroListchangeEvent.Count];
				// The index the macro had before removal, so views can drop the right row.
				macroListchangeEvent.Index[0] = removalIndex;
				macroListchangeEvent.Item[0] = this.macro;
				macroListchangeEvent.Initiator = this;
				this.category.Notify(macroListchangeEvent);
			}
			return true;
		}
		
		/// <summary>
		/// Re-does the command after its undo.
		/// </summary>
		/// <returns>True if successfully completed.</returns>
		public override bool Redo()
		{
			return this.Execute(this);
		}
		#endregion
	}
}
