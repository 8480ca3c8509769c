/*
 * Shows a relay action as an action-list row and edits it in place with three drop-down lists: the
 * relay command, the extender and its port. Each list has a parallel collection holding the real
 * objects, so a selected index maps straight back to a RelayCommand, Extender or ExtenderPort.
 * Edit places the lists and fills them from the action, and choosing an extender refills the port
 * list with that extender's relay ports. Save works out which of the three values differ from the
 * action, then submits a matching RelayActionCommand or assigns them directly. Key presses in any
 * list are raised again as this item's KeyDown.
 */
using System;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using Zentevik.Pronto.Common;
using static Zentevik.Pronto.Controls.MultiImageListView;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Summary description for RelayItem.
	/// </summary>
	internal class RelayItem : Zentevik.Pronto.Editor.ActionListControl.ActionListItem
	{
		/// <summary>
		/// Backing event for the overridden KeyDown; the KeyDown handler of each list raises it
		/// with this item as sender.
		/// </summary>
		private event EventHandler<KeyEventArgs>	KeyDownInternal;
		public override event EventHandler<KeyEventArgs> KeyDown
		{
			add 
			{ 
				KeyDownInternal += value; 
			} 
			remove 
			{ 
				KeyDownInternal -= value; 
			}
		}

		/// <summary>
		/// Item i of each list matches item i of its collection below; PopulateControls and the
		/// extender handler always add to both together.
		/// </summary>
		public ComboBox actionCombo					= new ComboBox();
		public ComboBox portCombo					= new ComboBox();
		public ComboBox extenderCombo				= new ComboBox();

		/// <summary>
		/// Parallel to actionCombo: Open, Close and Toggle at indices 0, 1 and 2.
		/// </summary>
		private Collection<RelayCommand>			actions		= new Collection<RelayCommand>();
		/// <summary>
		/// Relay ports of the currently selected extender, parallel to portCombo.
		/// </summary>
		private Collection<ExtenderPort>			ports		= new Collection<ExtenderPort>();
		/// <summary>
		/// Only extenders whose model is Advanced, parallel to extenderCombo.
		/// </summary>
		private Collection<Extender>				extenders	= new Collection<Extender>();

		private RelayAction							action;
		private CommandManager						commandManager;

		/// <summary>
		/// Handlers are wired before the null check, so an item without an action still has working
		/// lists but no text or action subscriptions.
		/// </summary>
		public RelayItem(RelayAction action, MultiImageListViewItem owner, bool inEditMode) : base(owner)
		{
			this.action				= action;
			this.owner.Tag			= action;

			this.commandManager		= SolutionManager.Instance.ActiveProject.CommandManager;

			actionCombo.Size		= new System.Drawing.Size(60, 15);
			portCombo.Size			= new System.Drawing.Size(85, 15);
			extenderCombo.Size		= new System.Drawing.Size(80, 15);

			actionCombo.KeyDown		+= new KeyEventHandler(this.relayActionCombo_KeyDown);
			portCombo.KeyDown		+= new KeyEventHandler(this.relayPortCombo_KeyDown);
			extenderCombo.KeyDown	+= new KeyEventHandler(this.relayExtenderCombo_KeyDown);
			
			// Choosing an extender rebuilds the port list. This also fires when PopulateControls
			// sets the extender selection, which is how the port list first gets filled.
			extenderCombo.SelectedIndexChanged	+= new EventHandler(this.relayExtenderCombo_SelectedIndexChanged);

			actionCombo.DropDownStyle	= ComboBoxStyle.DropDownList;
			portCombo.DropDownStyle		= ComboBoxStyle.DropDownList;
			extenderCombo.DropDownStyle = ComboBoxStyle.DropDownList;

			if (action == null)
			{
				return;
			}

			this.editingmode = inEditMode;

			this.InitializeDisplayString();
			this.ImageIndex = 2;

			action.ElementStateChanged		+= new EventHandler<ElementEventArgs>(this.action_ElementStateChanged);
			action.RelayActionChanged		+= new EventHandler<RelayActionAttributeChangeEventArgs>(this.action_RelayActionChanged);
		}

		public override Zentevik.Pronto.Editor.Action Action
		{
			get
			{
				return this.action;
			}
		}

		/// <summary>
		/// Places the three lists at fixed x positions on the owner row, fills them from the
		/// action, and shows the RelayEditingFormat text.
		/// </summary>
		public override Control[] Edit()
		{
			this.extenderCombo.Location	= new System.Drawing.Point(241, this.owner.Position.Y - 1);
			this.portCombo.Location		= new System.Drawing.Point(140, this.owner.Position.Y - 1);
			this.actionCombo.Location	= new System.Drawing.Point(75, this.owner.Position.Y - 1);

			this.editingmode = true;

			this.PopulateControls();

			this.Text = Program.RM.GetString("RelayEditingFormat");

			return new Control[] { actionCombo, portCombo, extenderCombo };
		}

		/// <summary>
		/// Edit mode is cleared first, so every exit path, including the early returns, leaves the
		/// item out of edit mode.
		/// </summary>
		public override void Save(bool issueCommand)
		{
			this.editingmode = false;

			if (action == null)
			{
				return;
			}

			// Any list without a selection ends editing unchanged, e.g. when there is no Advanced
			// extender, which leaves the extender and port lists empty.
			if (actionCombo.SelectedIndex < 0 || extenderCombo.SelectedIndex < 0 ||
				portCombo.SelectedIndex < 0)
			{
				Cancel();
				return;
			}

			RelayCommand	newCommand	= this.actions[actionCombo.SelectedIndex];
			ExtenderPort	newPort		= this.ports[portCombo.SelectedIndex];
			Extender		newExtender = this.extenders[extenderCombo.SelectedIndex];

			bool commandChanged = false;
			bool portChanged	= false;
			bool extenderChanged= false;

			if (newCommand != action.Command)
			{
				commandChanged = true;
			}

			if (newExtender != action.Extender)
			{
				extenderChanged = true;
			}

			// Ports are compared by type and number, so a port object from a fresh GetPorts call
			// counts as unchanged when it names the same port.
			if (newPort.Type != action.ExtenderPort.Type || newPort.Number != action.ExtenderPort.Number)
			{
				portChanged = true;
			}

			if (commandChanged == false && extenderChanged == false && portChanged == false)
			{
				Cancel();
				return;
			}

			if (issueCommand)
			{
				// The overload depends on what changed: a new command with a new extender or port
				// takes all three values, a command alone takes just the command, an extender
				// change carries the port too, and a port change alone takes just the port.
				RelayActionCommand	rac = null;
			
				if (commandChanged)
				{
					if (extenderChanged || portChanged)
					{
						rac = new RelayActionCommand(action, newCommand, newExtender, newPort);
					}
					else
					{
						rac = new RelayActionCommand(action, newCommand);
					}
				}
				else
				{
					if (extenderChanged)
					{
						rac = new RelayActionCommand(action, newExtender, newPort);
					}
					else if (portChanged)
					{
						rac = new RelayActionCommand(action, newPort);
					}
				}

				// When SubmitCommand returns false, the text is rebuilt from the action, replacing
				// the editing text.
				if (!commandManager.SubmitCommand(this, rac))
				{
					InitializeDisplayString();
				}
			}
			else
			{
				// All three values are written even when only one changed, then the text is
				// rebuilt.
				action.Command			= newCommand;
				action.ExtenderPort		= newPort;
				action.Extender			= newExtender;

				InitializeDisplayString();
			}
		}

		public override void Cancel()
		{
			this.editingmode = false;

			InitializeDisplayString();
		}

		/// <summary>
		/// Empties the lookup collections and removes the constructor's handlers before dropping
		/// the action.
		/// </summary>
		public override void Clear()
		{
			this.actions.Clear();
			this.ports.Clear();
			this.extenders.Clear();

			action.ElementStateChanged		-= new EventHandler<ElementEventArgs>(action_ElementStateChanged);
			action.RelayActionChanged		-= new EventHandler<RelayActionAttributeChangeEventArgs>(action_RelayActionChanged);

			action					= null;
			image					= null;
			editingmode				= false;
		}


		/// <summary>
		/// Formats RelayFormat with the command, port and extender; a missing extender is shown
		/// with the NoneSelected string.
		/// </summary>
		private void InitializeDisplayString()
		{
			if (action == null)
			{
				return;
			}

			string	extenderStr = Program.RM.GetString("NoneSelected");

			if (action.Extender != null)
			{
				extenderStr = action.Extender.ToString();
			}

			this.Text =	String.Format(Program.RM.GetString("RelayFormat"), action.Command.ToString(), action.ExtenderPort.ToString(), extenderStr);

			if (action.Valid || this.editingmode)
			{
				this.owner.ImageIndex	= -1;
			}
			else
			{
				this.owner.ImageIndex	= 10;
			}
			owner.ListView.Invalidate(owner.Bounds);
			owner.ToolTipText		= action.ValidityReason;
		}

		/// <summary>
		/// Rebuilds all three lists and their collections from scratch, so repeated Edit calls do
		/// not pile up items. A command outside the three cases leaves actionCombo unselected, and
		/// Save then cancels.
		/// </summary>
		private void PopulateControls()
		{
			this.actionCombo.Items.Clear();
			this.extenderCombo.Items.Clear();
			this.portCombo.Items.Clear();

			this.actions.Clear();
			this.extenders.Clear();
			this.ports.Clear();

			this.actionCombo.Items.Add(RelayCommand.Open.ToString());
			this.actionCombo.Items.Add(RelayCommand.Close.ToString());
			this.actionCombo.Items.Add(RelayCommand.Toggle.ToString());

			this.actions.Add(RelayCommand.Open);
			this.actions.Add(RelayCommand.Close);
			this.actions.Add(RelayCommand.Toggle);
			switch (this.action.Command)
			{
				case RelayCommand.Open:
					this.actionCombo.SelectedIndex = 0;
					break;
				case RelayCommand.Close:
					this.actionCombo.SelectedIndex = 1;
					break;
				case RelayCommand.Toggle:
					this.actionCombo.SelectedIndex = 2;
					break;
			}

			// Only Advanced extenders are offered; if the action's extender is not among them, the
			// first listed one stays selected through the default of 0.
			Collection<Extender>	allExtenders	= action.DataManager.GetExtenders();

			int selectedIndex = 0;
			for (int i = 0; i < allExtenders.Count; i++)
			{
				Extender	ext		= allExtenders[i];
				if (ext.Model == ExtenderModel.Advanced)
				{
					int	newIndex	= extenderCombo.Items.Add(ext.ToString());
					extenders.Add(ext);
					if (ext == action.Extender)
					{
						selectedIndex = newIndex;
					}
				}
			}

			// Setting the selection raises SelectedIndexChanged, which fills the port list; with
			// no Advanced extender both lists stay empty.
			if (extenderCombo.Items.Count > 0)
			{
				this.extenderCombo.SelectedIndex = selectedIndex;
			}
		}

		/// <summary>
		/// Keeps the port choice across extender changes. The port to match is the one selected in
		/// portCombo, or the action's port when none is selected. Among the new extender's Relay
		/// ports, the one with the same type and number is selected, otherwise the first; e.g. with
		/// relay port 3 selected and the new extender offering ports 1 to 4, port 3 stays selected.
		/// </summary>
		private void relayExtenderCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			ExtenderPort	portToSelect = action.ExtenderPort;
			if (this.portCombo.SelectedIndex >= 0)
			{
				portToSelect = this.ports[this.portCombo.SelectedIndex];
			}

			this.portCombo.Items.Clear();
			this.ports.Clear();

			Extender	ext			= this.extenders[this.extenderCombo.SelectedIndex];

			Collection<ExtenderPort>	allPorts	= ext.GetPorts();
			int selectedIndex = 0;
			for (int i = 0; i < allPorts.Count; i++)
			{
				ExtenderPort	port	= allPorts[i];
				if (port.Type == PortType.Relay)
				{
					int index		= portCombo.Items.Add(port.ToString());
					this.ports.Add(port);
					if (port.Type == portToSelect.Type && port.Number == portToSelect.Number)
					{
						selectedIndex = index;
					}
				}
			}

			if (this.portCombo.Items.Count > 0)
			{
				this.portCombo.SelectedIndex = selectedIndex;
			}
		}

		/// <summary>
		/// Forwards the key to this item's KeyDown subscribers, with the item as sender.
		/// </summary>
		private void relayActionCombo_KeyDown(object sender, KeyEventArgs e)
		{
			if (this.KeyDownInternal != null)
			{
				this.KeyDownInternal(this, e);
			}
		}

		/// <summary>
		/// Same forwarding for the extender list.
		/// </summary>
		private void relayExtenderCombo_KeyDown(object sender, KeyEventArgs e)
		{
			if (this.KeyDownInternal != null)
			{
				this.KeyDownInternal(this, e);
			}
		}

		/// <summary>
		/// Same forwarding for the port list.
		/// </summary>
		private void relayPortCombo_KeyDown(object sender, KeyEventArgs e)
		{
			if (this.KeyDownInternal != null)
			{
				this.KeyDownInternal(this, e);
			}
		}

		/// <summary>
		/// Rebuilds the text only for a change to the extender, port or command.
		/// </summary>
		private void action_RelayActionChanged(object sender, RelayActionAttributeChangeEventArgs e)
		{
			if (e.ExtenderChanged || e.PortChanged || e.RelayCommandChanged)
			{
				this.InitializeDisplayString();
			}
		}

		/// <summary>
		/// Rebuilds only when the event flags a parent, parent-state or validity change.
		/// </summary>
		private void action_ElementStateChanged(object sender, ElementEventArgs e)
		{
			if (e.Parent || e.ParentState || e.Valid)
			{
				this.InitializeDisplayString();
			}
		}
	}
}
