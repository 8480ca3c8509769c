/*
 * Sets a sound action's file name as an undoable command. It swaps the stored name with the
 * action's current one, so Undo and Redo simply execute again. Each run sends one FileName event
 * when Notify is set.
 */
namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Summary description for SoundActionCommand.
	/// </summary>
	public class SoundActionCommand : Command
	{
		private SoundAction action;
		/// <summary>
		/// File name to apply next; after each Execute it holds the name the action had before.
		/// </summary>
		private string filename;


		// //////////////////// Dispose ///////////////////////////
		protected override void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				this.action = null;

				base.Dispose(disposing);  //let our parent clean up
				this.disposed = true;
			}
		} // Dispose
        

		public SoundActionCommand(SoundAction action, string filename)
		{
			this.action = action;
			this.filename = filename;
			this.description = Program.RM.GetString("CommandSoundActionDescription");
		} // SoundActionCommand


		public override bool Execute(object initiator)
		{
            this.action.SuppressNotifications = true;

            // Example: the action holds file X and the field holds Y. Execute leaves the action
            // with Y and the field with X.
            string previous = this.action.FileName;
			this.action.FileName = this.filename;
			this.filename = previous;

            this.action.SuppressNotifications = false;

			if (this.Notify)
			{
                SoundActionAttributeChangeEventArgs e = new SoundActionAttributeChangeEventArgs(SoundActionAttributeChangeEventArgs.ChangeFlags.FileName);
                e.Initiator = initiator;
                this.action.Notify(e);
            }

			return true;
		} // Execute

		public override bool Undo()
		{
			// A second swap restores the earlier file name.
			return this.Execute(this);
		} // Undo


		public override bool Redo()
		{
			return this.Execute(this);
		} // Redo
	}
}
