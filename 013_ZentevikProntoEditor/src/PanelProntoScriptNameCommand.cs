/*
 * Sets a panel's ProntoScript name as an undoable command. It swaps the stored name with the
 * panel's current one, so Undo and Redo only need to execute again. Each run sends one
 * ProntoScriptName event when Notify is set.
 */
namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Summary description for PanelProntoScriptNameCommand.
	/// </summary>
	public class PanelProntoScriptNameCommand : Command
	{
		private PanelItem panel;
		/// <summary>
		/// Name to apply next; after each Execute it holds the name the panel had before that run.
		/// </summary>
		protected string prontoScriptName;

		public PanelProntoScriptNameCommand(PanelItem panel, string name)
		{
            this.panel = panel;
            this.prontoScriptName = name;
            // The description comes from the "CommandProntoScript" resource key.
            this.description = Program.RM.GetString("CommandProntoScript");

		} // PanelProntoScriptNameCommand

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

            // Example: the panel is named X and the field holds Y. Execute leaves the panel named
            // Y and the field holding X.
            string previous = this.panel.ProntoScriptName;
            this.panel.ProntoScriptName = this.prontoScriptName;
            this.prontoScriptName = previous;

            // Notifications resume before the single ProntoScriptName event below, so observers
            // hear of the change once.
            this.panel.SuppressNotifications = false;

            if (this.Notify)
            {
                PanelAttributeChangeEventArgs e = new PanelAttributeChangeEventArgs(PanelAttributeChangeEventArgs.ChangeFlags.ProntoScriptName);
                e.Initiator = initiator;
                this.panel.Notify(e);
            }

            return true;
        } // Execute


        public override bool Undo()
        {
            // Swapping again puts back the earlier name.
            return this.Execute(this);
        } // Undo


        public override bool Redo()
        {
            return this.Execute(this);
        } // Redo

	}// PanelProntoScriptNameCommand
} // Zentevik.Pronto.Editor
