using System;
using System.Text;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// The command that moves a macro from one category to another
	/// </summary>
	public class MacroMoveCommand : Command
	{
		#region Private Fields
		private MacroCategory sourceCategory;
		private MacroCategory targetCategory;
		private Macro macro;
		private Macro referenceMacro;
		/// <summary>
		/// Set by Execute to the position the macro held before removal, so Undo can put it back at
		/// the same place.
		/// </summary>
		private int macroIndexOnSourceCategory;
		#endregion

		#region Constructor

		/// <summary>
		/// Instantiates the macro move command.
		/// Disposing the command will not automatically dispose the macro.
		/// </summary>
		/// <param name="macro">Macro to be moved</param>
		/// <param name="referenceMacroOnTargetCategory">This can be null.
		/// If not, the macro will be inserted after the referenceMacroOnTargetCategory</param>
		/// <param name="sourceCategory">The source category from where the macro is to be moved from</param>
		/// <param name="targetCategory">The target category to where the macro is to be moved into</param>
		public MacroMoveCommand(Macro macro, Macro referenceMacroOnTargetCategory, 
			MacroCategory sourceCategory, MacroCategory targetCategory)
		{
			this.macro = macro;
			this.referenceMacro = referenceMacroOnTargetCategory;
			this.sourceCategory = sourceCategory;
			this.targetCategory = targetCategory;
			this.description = Program.RM.GetString("CommandMacroMoveDescription");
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
				this.sourceCategory = null;
				this.targetCategory = null;
				this.macro = null;
				this.referenceMacro = null;
				base.Dispose(disposing);
				this.disposed = true;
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
		/// </remarks>
		/// <param name="initiator">Initiater object of the change</param>
		/// <returns>True if successfully completed.</returns>
		public override bool Execute(Object initiator)
		{
			// Both categories are muted during the remove and insert so views see no half-finished
			// move; the Notify block below reports it as one removal and one addition.
			this.targetCategory.SuppressNotifications = true;
			this.sourceCategory.SuppressNotifications = true;
			
			// Remove the macro first. If we fail, nothing has been done yet.
			this.macroIndexOnSourceCategory = sourceCategory.RemoveMacro(this.macro);
			// A negative index means the macro was not in the source category; nothing has changed
			// yet, so the method only lifts the suppression and fails.
			if (this.macroIndexOnSourceCategory < 0)
			{
				//nothing got moved. so return
				this.targetCategory.SuppressNotifications = false;
				this.sourceCategory.SuppressNotifications = false;
				return false;
			}

			// A null reference macro is passed through unchanged; where it then lands is decided
			// by InsertMacroAfter.
			int newIndex = targetCategory.InsertMacroAfter(this.macro, this.referenceMacro);

			this.targetCategory.SuppressNotifications = false;
			this.sourceCategory.SuppressNotifications = false;

			// The insert failed after the removal succeeded, so the macro is put back at its old
			// source index to leave both categories as they were.
			if (newIndex < 0)
			{
				// Insert the macro back on the source category
				this.sourceCategory.InsertMacro(this.macroIndexOnSourceCategory, this.macro);
				return false;
			}

			if (this.Notify)
			{
				MacroListChangeEventArgs macroListchangeEvent = 
					new MacroListChangeEventArgs(MacroListChangeEventArgs.ChangeFlags.Removed);
				macroListchangeEvent.Count = 1;
				macroListchangeEvent.Index= new int[macroListchangeEvent.Count];
				macroListchangeEvent.Item = new Macro[macroListchangeEvent.Count];
				// The removed macro has no position left in the source category, so -1 is sent as
				// its index.
				macroListchangeEvent.Index[0] = -1;
				macroListchangeEvent.Item[0] = macro;
				macroListchangeEvent.Initiator = initiator;
				this.sourceCategory.Notify(macroListchangeEvent);

				macroListchangeEvent = 
					new MacroListChangeEventArgs(MacroListChangeEventArgs.ChangeFlags.Added);
				macroListchangeEvent.Count = 1;
				macroListchangeEvent.Index= new int[macroListchangeEvent.Count];
				macroListchangeEvent.Item = new Macro[macroListchangeEvent.Count];
				// The index is read after insertion so views get the macro's final place in the
				// target category.
				macroListchangeEvent.Index[0] = this.targetCategory.IndexOf(this.macro);
				macroListchangeEvent.Item[0] = this.macro;
				macroListchangeEvent.Initiator = initiator;
				this.targetCategory.Notify(macroListchangeEvent);
			}
			return true;
		}

		/// <summary>
		/// Undo the command.
		/// </summary>
		public override bool Undo()
		{
			// Undo assumes Execute succeeded and stored a valid source index; the return values of
			// the remove and insert below are not checked.
			this.targetCategory.SuppressNotifications = true;
			this.sourceCategory.SuppressNotifications = true;

			// Remove the macro from the target category 
			this.targetCategory.RemoveMacro(this.macro);

			// Insert the macro back on the source category.
			this.sourceCategory.InsertMacro(this.macroIndexOnSourceCategory, this.macro);

			this.targetCategory.SuppressNotifications = false;
			this.sourceCategory.SuppressNotifications = false;

			if (this.Notify)
			{
				MacroListChangeEventArgs macroListchangeEvent = 
					new MacroListChangeEventArgs(MacroListChangeEventArgs.ChangeFlags.Removed);
				macroListchangeEvent.Count = 1;
				macroListchangeEvent.Index = new int[macroListchangeEvent.Count];
				macroListchangeEvent.Item = new Macro[macroListchangeEvent.Count];
				macroListchangeEvent.Index[0] = -1;
				macroListchangeEvent.Item[0] = macro;
				// Undo and Redo pass the command itself as initiator, while Execute passes the
				// caller's object.
				macroListchangeEvent.Initiator = this;
				this.targetCategory.Notify(macroListchangeEvent);

				macroListchangeEvent = 
					new MacroListChangeEventArgs(MacroListChangeEventArgs.ChangeFlags.Added);
				macroListchangeEvent.Count = 1;
				macroListchangeEvent.Index = new int[macroListchangeEvent.Count];
				macroListchangeEvent.Item = new Macro[macroListchangeEvent.Count];
				macroListchangeEvent.Index[0] = this.sourceCategory.IndexOf(this.macro);
				macroListchangeEvent.Item[0] = this.macro;
				macroListchangeEvent.Initiator = this;
				this.sourceCategory.Notify(macroListchangeEvent);
			}
			return true;
		}

		/// <summary>
		/// Re-does the command after its undo.
		/// </summary>
		/// <returns>True if successfully completed.</returns>
		public override bool Redo()
		{
			// Redo runs the full move again, so it recomputes the source index and sends the same
			// pair of notifications.
			return this.Execute(this);
		}
		#endregion
	}
}
