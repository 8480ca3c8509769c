/*
 * Sets a panel's background color as an undoable command by swapping the stored color with the
 * panel's current one. After each Execute the field holds the color that was just replaced, so
 * Undo and Redo just execute again. Each run sends one BackColor event when Notify is set.
 */
using System.Drawing;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Summary description for PanelBackgroundColorCommand.
	/// </summary>
	public class PanelBackgroundColorCommand : Command
	{
		private PanelItem panel;
		/// <summary>
		/// Color to apply on the next run; after a run, the color that run replaced.
		/// </summary>
		private Color backgroundColor;

		public PanelBackgroundColorCommand(PanelItem panel, Color backgroundColor)
		{
			this.panel = panel;
			this.backgroundColor = backgroundColor;
			this.description = Program.RM.GetString("CommandPanelBackgroundColorDescription");
		} // PanelBackgroundColorCommand


		// //////////////////// Dispose ///////////////////////////
		protected override void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				this.panel = null;

				base.Dispose(disposing);  //let our parent clean up
				this.disposed = true;
			}
		} // Dispose


		public override bool Execute(object initiator)
		{
			this.panel.SuppressNotifications = true;

			// Example: the panel is red and the field is blue. Execute leaves the panel blue and
			// the field red, and Undo turns the panel red again with blue back in the field.
			Color previous = this.panel.BackgroundColor;
			this.panel.BackgroundColor = this.backgroundColor;
			this.backgroundColor = previous;

			this.panel.SuppressNotifications = false;

			if (this.Notify)
			{
				PanelAttributeChangeEventArgs e = new PanelAttributeChangeEventArgs(PanelAttributeChangeEventArgs.ChangeFlags.BackColor);
				e.Initiator = initiator;
				this.panel.Notify(e);
			}

			return true;
		} // Execute


		public override bool Undo()
		{
			// Swapping again restores the previous color.
			return this.Execute(this);
		} // Undo


		public override bool Redo()
		{
			return this.Execute(this);
		} // Redo
	}// PanelBackgroundColorCommand
} // Zentevik.Pronto.Editor
