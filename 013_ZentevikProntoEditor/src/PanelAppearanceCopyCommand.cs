/*
 * Copies a reference panel's background color, image, dimension and label appearance onto another
 * panel as one undoable step. It does this by building four sub-commands from the reference
 * panel's values at construction. Execute, Undo and Redo run the sub-commands in the same fixed
 * order and return false at the first one that fails, without reversing the ones already run.
 * Afterwards they send one panel Appearance event and one item Dimension event. Three of the
 * sub-commands have Notify turned off, so their changes are announced only through these combined
 * events.
 */
using System.Drawing;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Summary description for PanelAppearanceCopyCommand.
	/// </summary>
	public class PanelAppearanceCopyCommand : Command
	{
		private PanelItem panel;
		private PanelBackgroundColorCommand backgroundColorCommand;
		private PanelImageCommand imageCommand;
		private ItemDimensionCommand dimensionCommand;
		private ItemLabelAppearanceCommand itemLabelCommand;

		/// <summary>
		/// refPanel is not stored; its current background color, image, dimension and label are
		/// handed to the sub-commands here.
		/// </summary>
		public PanelAppearanceCopyCommand(PanelItem panel, PanelItem refPanel)
		{

			this.panel = panel;

			this.backgroundColorCommand = new PanelBackgroundColorCommand(panel, refPanel.BackgroundColor);
			// With Notify off, the sub-command raises no BackColor event; the combined events in
			// Execute cover it.
			this.backgroundColorCommand.Notify = false;

			this.imageCommand = new PanelImageCommand(panel, refPanel.Image);
			this.imageCommand.Notify = false;

			this.dimensionCommand = new ItemDimensionCommand(panel, refPanel.Dimension);
			this.dimensionCommand.Notify = false;

			// Notify is left at its default for the label sub-command, unlike the three above.
			this.itemLabelCommand = new ItemLabelAppearanceCommand(panel, refPanel.Label);

			this.description = Program.RM.GetString("CommandPanelAppearanceCopyDescription");

		} // PanelAppearanceCopyCommand


		protected override void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				// Sub-commands are disposed only on the explicit dispose path, not when disposing
				// is false.
				if(disposing)
				{
					if(this.backgroundColorCommand != null) this.backgroundColorCommand.Dispose();
					if(this.imageCommand != null) this.imageCommand.Dispose();

					if(this.dimensionCommand != null) this.dimensionCommand.Dispose();
					if(this.itemLabelCommand != null) this.itemLabelCommand.Dispose();

					this.panel = null;
				}

				base.Dispose(disposing);  //let our parent clean up
				this.disposed = true;
			}
		} // Dispose


		public override bool Execute(object initiator)
		{
			// Order is background, image, dimension, label; a false result stops the chain and no
			// events are sent.
			if(!this.backgroundColorCommand.Execute(initiator))
			{
				return false;
			}

			if(!this.imageCommand.Execute(initiator))
			{
				return false;
			}


			if(!this.dimensionCommand.Execute(initiator))
			{
				return false;
			}

			if(!this.itemLabelCommand.Execute(initiator))
			{
				return false;
			}



			if (this.Notify)
			{
				// Appearance covers the panel attributes. The dimension is reported separately
				// through ItemAttributeChangeEventArgs.
				PanelAttributeChangeEventArgs e = new PanelAttributeChangeEventArgs(PanelAttributeChangeEventArgs.ChangeFlags.Appearance);

				e.Initiator = initiator;

				this.panel.Notify(e);

				//We also need to notify the dimension
				ItemAttributeChangeEventArgs ie = new ItemAttributeChangeEventArgs(ItemAttributeChangeEventArgs.ChangeFlags.Dimension);

				ie.Initiator = initiator;

				this.panel.Notify(ie);
			}

			return true;
		} // Execute


		/// <summary>
		/// The background and image sub-commands swap values, so their Undo puts back what the
		/// panel had before Execute. This runs in the same order as Execute, not reversed.
		/// </summary>
		public override bool Undo()
		{
			if(!this.backgroundColorCommand.Undo())
			{
				return false;
			}

			if(!this.imageCommand.Undo())
			{
				return false;
			}


			if(!this.dimensionCommand.Undo())
			{
				return false;
			}

			if(!this.itemLabelCommand.Undo())
			{
				return false;
			}


			if (this.Notify)
			{

				PanelAttributeChangeEventArgs e = new PanelAttributeChangeEventArgs(PanelAttributeChangeEventArgs.ChangeFlags.Appearance);

				// The command itself is the initiator for undo and redo events.
				e.Initiator = this;

				this.panel.Notify(e);


				//We also need to notify the dimension
				ItemAttributeChangeEventArgs ie = new ItemAttributeChangeEventArgs(ItemAttributeChangeEventArgs.ChangeFlags.Dimension);

				ie.Initiator = this;

				this.panel.Notify(ie);
			}

			return true;
		} // Undo


		/// <summary>
		/// Each sub-command's Redo re-applies its change, followed by the same two combined events.
		/// </summary>
		public override bool Redo()
		{
			if(!this.backgroundColorCommand.Redo())
			{
				return false;
			}

			if(!this.imageCommand.Redo())
			{
				return false;
			}

			if(!this.dimensionCommand.Redo())
			{
				return false;
			}

			if(!this.itemLabelCommand.Redo())
			{
				return false;
			}


			if (this.Notify)
			{

				PanelAttributeChangeEventArgs e = new PanelAttributeChangeEventArgs ( PanelAttributeChangeEventArgs.ChangeFlags.Appearance );

				e.Initiator = this;

				this.panel.Notify(e);

				//We also need to notify the dimension
				ItemAttributeChangeEventArgs ie = new ItemAttributeChangeEventArgs(ItemAttributeChangeEventArgs.ChangeFlags.Dimension);

				ie.Initiator = this;

				this.panel.Notify(ie);
			}

			return true;

		} // Redo


	}// PanelAppearanceCopyCommand
} // Zentevik.Pronto.Editor
