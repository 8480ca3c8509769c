using System;
using System.Text;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// The command that reorders a macro.
	/// </summary>
	public class MacroReorderCommand : Command
	{
		#region Variables
		private Macro macro;
		private Macro referenceMacro;
		/// <summary>
		/// Execute sets this to the macro's position before the move, and Undo restores the macro
		/// there.
		/// </summary>
		private int index;
		private MacroCategory category;
		#endregion

		#region Constructors
		/// <summary>
		/// Instantiates the macro reorder command.
		/// </summary>
		/// <param name="macro">The macro to be reordered</param>
		/// <param name="referenceMacro">The reference macro. If this is null,
		/// the macro to be reordered will be appended at the end.
		/// If not, the macro will be inserted after the reference macro</param>
		/// <param name="category">The category to which the macro belongs to</param>
		public MacroReorderCommand(Macro macro, Macro referenceMacro, 
			MacroCategory category)
		{
			this.macro = macro;
			this.referenceMacro = referenceMacro;
			this.category = category;
			this.description = Program.RM.GetString("CommandMacroReorderDescription");
		}
		#endregion

		#region Methods
		/// <summary>
		/// Disposes all the resources used by this class
		/// </summary>
		/// <param name="disposing">True if is disposing managed resourcs.
		/// Else means being disposed by the finalizer.</param>
		protected override void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				this.macro = null;
				this.referenceMacro = null;
				this.category = null;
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
			this.category.SuppressNotifications = true;

			// Notifications stay suppressed until every return path below, so no intermediate
			// state reaches the views.
			this.index = this.category.RemoveMacro(this.macro);

			if (this.index == -1)
			{
				//the removal itself failed, nothing has happened
				//so return
				this.category.SuppressNotifications = false;
				return false;
			}

			// Insert the macro right after the reference macro
			int newIndex = category.InsertMacroAfter(this.macro, this.referenceMacro);

			// Landing at the old index means nothing changed; the command reports failure so it is
			// not kept as an undo step. The macro is already back in place, so nothing else is
			// undone.
			if (newIndex == this.index)
			{
				//the position of the macro did not change at all, 
				//so no real reorder was done, so return
				this.category.SuppressNotifications = false;
				return false;
			}
			// Insertion failed after removal, so the macro goes back to its original index before
			// returning.
			if (newIndex == -1)
			{
				// insertion failed, so undo the removal 
				this.category.InsertMacro(this.index, this.macro);
				this.category.SuppressNotifications = false;
				// can't do the macro reordering
				return false;
			}
			this.category.SuppressNotifications = false;
			if (this.Notify)
			{
				MacroListChangeEventArgs macroListchangeEvent = 
					new MacroListChangeEventArgs(MacroListChangeEventArgs.ChangeFlags.Reordered);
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
			// The current index is captured before the macro is moved back.
			int removalIndex = this.category.RemoveMacro(this.macro);

			// Insert the macro at the old index
			this.category.InsertMacro(this.index, this.macro);

			this.category.SuppressNotifications = false;
			if (this.Notify)
			{
				MacroListChangeEventArgs macroListchangeEvent = 
					new MacroListChangeEventArgs(MacroListChangeEventArgs.ChangeFlags.Reordered);
				macroListchangeEvent.Count = 1;
				macroListchangeEvent.Index = new int[macroListchangeEvent.Count];
				macroListchangeEvent.Item = new Macro[macroListchangeEvent.Count];
				macroListchangeEvent.Index[0] = this.category.IndexOf(this.macro);
				macroListchangeEvent.Item[0] = this.macro;
				macroListchangeEvent.Initiator = this;
				// The field takes the index the macro held after the reorder. This happens only
				// inside the Notify block, and a later Execute overwrites the field anyway.
				this.index = removalIndex;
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
		#endregion //Methods
	}
}
