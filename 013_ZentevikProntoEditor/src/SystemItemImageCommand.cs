/*
 * Replaces the image at a fixed index of a system item as an undoable command. The stored image is
 * swapped with the one currently at that index, so Undo and Redo re-run Execute to switch back.
 * Each run sends one Images event when Notify is set.
 */
namespace Zentevik.Pronto.Editor
{
	// Summary description for SystemItemImageCommand.
	public class SystemItemImageCommand : Command
	{
		private SystemItem item;
		private ImageElement image;
        /// <summary>
        /// The image slot to change; the same for every Execute, Undo and Redo.
        /// </summary>
        private int index;

		public SystemItemImageCommand(SystemItem item, ImageElement image, int index)
		{
			this.item = item;
			this.image = image;
            this.index = index;
			this.description = Program.RM.GetString("CommandSystemItemImageDescription");
		} // SystemItemImageCommand


		// //////////////////// Dispose ///////////////////////////
		protected override void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				this.item = null;
				this.image = null;

				base.Dispose(disposing);  //let our parent clean up
				this.disposed = true;
			}
		} // Dispose


		// //////////////////// Execute ///////////////////////////
		public override bool Execute(object initiator)
		{
			this.item.SuppressNotifications = true;

            // The old image at the index is read before ChangeImage replaces it, and is then kept
            // for the next swap.
            ImageElement previous = this.item.GetImage(this.index);
			this.item.ChangeImage(this.image, this.index);
			this.image = previous;

			this.item.SuppressNotifications = false;

			if (this.Notify)
			{
                SystemItemAttributeChangeEventArgs e = new SystemItemAttributeChangeEventArgs(SystemItemAttributeChangeEventArgs.ChangeFlags.Images);
				e.Initiator = initiator;
				this.item.Notify(e);
			}

			return true;
		} // Execute


		// //////////////////// Undo ///////////////////////////
		public override bool Undo()
		{
			// Swapping again puts the earlier image back at the same index.
			return this.Execute(this);
		} // Undo


		// //////////////////// Redo ///////////////////////////
		public override bool Redo()
		{
			return this.Execute(this);
		} // Redo
	}//SystemItemImageCommand
} // Zentevik.Pronto.Editor
