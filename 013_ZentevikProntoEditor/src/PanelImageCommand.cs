/*
 * Sets a panel's image as an undoable command by swapping the stored image element with the
 * panel's current one. Undo and Redo re-run Execute, which swaps back and forth. Each run sends
 * one Image event when Notify is set.
 */
using System.Drawing;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Summary description for PanelImageCommand.
	/// </summary>
	public class PanelImageCommand : Command
	{

		private PanelItem panel;
		/// <summary>
		/// Image to apply next; after each Execute it holds the image the panel had before.
		/// </summary>
		private ImageElement image;

		public PanelImageCommand(PanelItem panel, ImageElement image)
		{
			this.panel = panel;
			this.image = image;
			this.description = Program.RM.GetString("CommandPanelImageDescription");
		} // PanelImageCommand



		// //////////////////// Dispose ///////////////////////////
		protected override void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				this.panel = null;
				// Only the reference is dropped; the image element itself is not disposed here.
				this.image = null;

				base.Dispose(disposing);  //let our parent clean up
				this.disposed = true;
			}
		} // Dispose


		// //////////////////// Execute ///////////////////////////
		public override bool Execute(object initiator)
		{
			this.panel.SuppressNotifications = true;

			// Example: the panel shows image A and the field holds B. Execute leaves the panel
			// with B and the field with A, and a second call reverses this.
			ImageElement  previous = this.panel.Image;
			this.panel.Image = this.image;
			this.image = previous;

			this.panel.SuppressNotifications = false;

			if (this.Notify)
			{
				PanelAttributeChangeEventArgs e = new PanelAttributeChangeEventArgs(PanelAttributeChangeEventArgs.ChangeFlags.Image);
				e.Initiator = initiator;
				this.panel.Notify(e);
			}

			return true;
		} // Execute


		// //////////////////// Undo ///////////////////////////
		public override bool Undo()
		{
			// The second swap restores the panel's previous image.
			return this.Execute(this);
		} // Undo


		// //////////////////// Redo ///////////////////////////
		public override bool Redo()
		{
			return this.Execute(this);
		} // Redo
	}// PanelImageCommand
} // Zentevik.Pronto.Editor
