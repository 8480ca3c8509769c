using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Shows the actions of an action list, one row each, and edits them in place. Each row holds
	/// an ActionListItem for its action type (delay, sound, relay, jump, function, channel macro,
	/// macro, overlay), which supplies the edit controls and saves through the project's commands.
	/// </summary>
	public class ActionListControl : UserControl
	{
		/// <summary>
		/// The editing part of one row: a sub item of the row that shows the action's icon and text
		/// and gives the controls to edit the action with.
		/// </summary>
		public abstract class ActionListItem : MultiImageListView.MultiImageListViewSubItem
		{
			/// <summary>
			/// True while the row's edit controls are shown.
			/// </summary>
			protected bool editingmode;

			protected ActionListItem(MultiImageListView.MultiImageListViewItem owner) : base(owner)
			{
			}

			public abstract Action Action { get; }

			/// <summary>
			/// Starts editing and returns the controls to place over the row.
			/// </summary>
			public abstract Control[] Edit();

			/// <summary>
			/// Takes over the edited values; through a command when issueCommand is set.
			/// </summary>
			public abstract void Save(bool issueCommand);

			public abstract void Cancel();

			/// <summary>
			/// Detaches the item from its action before the row goes away.
			/// </summary>
			public abstract void Clear();

			/// <summary>
			/// Key presses in the edit controls; items with edit controls raise it.
			/// </summary>
			public virtual event EventHandler<KeyEventArgs> KeyDown;
		}

		/// <summary>
		/// The actions being dragged out of an action list: copied when Ctrl is held, otherwise
		/// moved.
		/// </summary>
		public class DraggedActions : Collection<Action>, IDragObject
		{
			private readonly ActionList source;
			private DragOperation dragOperation = DragOperation.ActionsMove;
			private Cursor dragCursor = Cursors.Default;

			public DraggedActions(Collection<Action> actions, ActionList source)
				: base(new System.Collections.Generic.List<Action>(actions))
			{
				this.source = source;
				SetKeyState();
			}

			public ActionList Source
			{
				get { return source; }
			}

			public DragOperation DragOperation
			{
				get { return dragOperation; }
			}

			public Cursor DragCursor
			{
				get { return dragCursor; }
				set { dragCursor = value; }
			}

			public string DragDescription
			{
				get { return Count == 1 ? this[0].Type.ToString() : Count.ToString() + " actions"; }
			}

			public void SetKeyState()
			{
				dragOperation = (Control.ModifierKeys & Keys.Control) == Keys.Control ? DragOperation.ActionsCopy : DragOperation.ActionsMove;
			}
		}

		private readonly MultiImageListView listView = new MultiImageListView();
		private ActionList actionList;
		private ActionListItem editedItem;
		private Control[] editControls;

		public ActionListControl()
		{
			listView.Name = "actionListView";
			listView.Dock = DockStyle.Fill;
			listView.MultiSelect = true;
			// A refused action shows the warning mark, and its reason as the row's tooltip.
			listView.ShowItemToolTips = true;
			listView.ItemHeight = 20;
			listView.Columns.Add("", 20);
			listView.Columns.Add("", 400);
			// One icon per action kind, in the order the items pick them: delay, sound, relay, jump,
			// power-sensed function, channel, IR function, serial function, macro, overlay; then
			// the warning mark. Kinds without a picture of their own get a blank one.
			Collection<Bitmap> icons = new Collection<Bitmap>();
			icons.Add(Properties.Resources.functionGeneralDelay);
			icons.Add(new Bitmap(16, 16));
			icons.Add(new Bitmap(16, 16));
			icons.Add(Properties.Resources.actionIconJumpLarge);
			icons.Add(Properties.Resources.functionPowerOnDelay);
			icons.Add(Properties.Resources.actionIconChannelLarge);
			icons.Add(Properties.Resources.functionIR);
			icons.Add(Properties.Resources.functionRS);
			icons.Add(Properties.Resources.ReusableMacro);
			icons.Add(Properties.Resources.overlayPage);
			icons.Add(Properties.Resources.warning);
			listView.Icons = icons;
			listView.DoubleClick += new EventHandler(listView_DoubleClick);
			listView.KeyDown += new KeyEventHandler(listView_KeyDown);
			listView.SelectedIndexChanged += new EventHandler(listView_SelectedIndexChanged);
			listView.Resize += new EventHandler(listView_Resize);
			listView.ItemDrag += new ItemDragEventHandler(listView_ItemDrag);
			listView.AllowDrop = true;
			listView.DragOver += new DragEventHandler(listView_DragOver);
			listView.DragDrop += new DragEventHandler(listView_DragDrop);
			Controls.Add(listView);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ActionList = null;
			}
			base.Dispose(disposing);
		}

		#region Properties

		/// <summary>
		/// The action list shown; null shows an empty list. Setting it saves an edit in progress.
		/// </summary>
		public ActionList ActionList
		{
			get { return actionList; }
			set
			{
				if (actionList == value)
				{
					return;
				}
				SaveState();
				if (actionList != null)
				{
					actionList.ActionListChanged -= new EventHandler<ActionListChangeEventArgs>(actionList_ActionListChanged);
				}
				actionList = value;
				if (actionList != null)
				{
					actionList.ActionListChanged += new EventHandler<ActionListChangeEventArgs>(actionList_ActionListChanged);
				}
				FillList(null);
			}
		}

		/// <summary>
		/// The row item being edited, or null.
		/// </summary>
		public ActionListItem EditedItem
		{
			get { return editedItem; }
		}

		private CommandManager CommandManager
		{
			get { return SolutionManager.Instance.ActiveProject.CommandManager; }
		}

		private DataManager DataManager
		{
			get { return actionList == null ? null : actionList.DataManager; }
		}

		#endregion

		#region Rows

		private ActionListItem GetItem(int row)
		{
			if (row < 0 || row >= listView.Items.Count || listView.Items[row].SubItems.Count < 2)
			{
				return null;
			}
			return listView.Items[row].SubItems[1] as ActionListItem;
		}

		/// <summary>
		/// The item for an action row: the editing item of the action's kind.
		/// </summary>
		private static ActionListItem CreateItem(Action action, MultiImageListView.MultiImageListViewItem owner, bool inEditMode)
		{
			if (action is OverlayAction)
			{
				return new OverlayItem(action as OverlayAction, owner, inEditMode);
			}
			if (action is JumpAction)
			{
				return new JumpItem(action as JumpAction, owner, inEditMode);
			}
			if (action is DelayAction)
			{
				return new DelayItem(action as DelayAction, owner, inEditMode);
			}
			if (action is SoundAction)
			{
				return new SoundItem(action as SoundAction, owner, inEditMode);
			}
			if (action is RelayAction)
			{
				return new RelayItem(action as RelayAction, owner, inEditMode);
			}
			if (action is FunctionAction)
			{
				return new FunctionItem(action as FunctionAction, owner, inEditMode);
			}
			if (action is ChannelMacroAction)
			{
				return new ChannelMacroItem(action as ChannelMacroAction, owner);
			}
			if (action is MacroAction)
			{
				return new MacroItem(action as MacroAction, owner, inEditMode);
			}
			return null;
		}

		/// <summary>
		/// Rebuilds the rows from the action list and selects the given actions.
		/// </summary>
		private void FillList(Collection<Action> select)
		{
			EndEdit(false);
			for (int i = 0; i < listView.Items.Count; i++)
			{
				ActionListItem old = GetItem(i);
				if (old != null && old.Action != null)
				{
					old.Clear();
				}
			}
			listView.BeginUpdate();
			listView.Items.Clear();
			if (actionList != null)
			{
				foreach (Action action in actionList.GetActions())
				{
					MultiImageListView.MultiImageListViewItem row = new MultiImageListView.MultiImageListViewItem();
					row.Tag = action;
					listView.Items.Add(row);
					ActionListItem item = CreateItem(action, row, false);
					if (item == null)
					{
						row.SubItems.Add(new MultiImageListView.MultiImageListViewSubItem(row, action.Type.ToString()));
					}
					else
					{
						row.SubItems.Add(item);
					}
					if (select != null && select.Contains(action))
					{
						row.Selected = true;
					}
				}
			}
			listView.EndUpdate();
			listView.Invalidate();
		}

		private Collection<Action> GetSelectedActions()
		{
			Collection<Action> actions = new Collection<Action>();
			foreach (ListViewItem row in listView.SelectedItems)
			{
				Action action = row.Tag as Action;
				if (action != null)
				{
					actions.Add(action);
				}
			}
			return actions;
		}

		public void SelectAllItems()
		{
			foreach (ListViewItem row in listView.Items)
			{
				row.Selected = true;
			}
		}

		#endregion

		#region Editing

		/// <summary>
		/// Puts the edit controls of a row over it.
		/// </summary>
		private void BeginEdit(int row)
		{
			EndEdit(true);
			ActionListItem item = GetItem(row);
			if (item == null || item.Action == null || !Enabled)
			{
				return;
			}
			editedItem = item;
			editControls = item.Edit();
			item.KeyDown += new EventHandler<KeyEventArgs>(editedItem_KeyDown);
			if (editControls != null)
			{
				// Added in order and not brought to the front: under Mono a list view child brought to the
				// front, or shown later after one that was, goes under the rows.
				foreach (Control control in editControls)
				{
					listView.Controls.Add(control);
				}
				if (editControls.Length > 0)
				{
					editControls[0].Focus();
				}
			}
			listView.Invalidate();
		}

		/// <summary>
		/// Ends an edit in progress, saving it through a command or cancelling it.
		/// </summary>
		private void EndEdit(bool save)
		{
			ActionListItem item = editedItem;
			if (item == null)
			{
				return;
			}
			editedItem = null;
			item.KeyDown -= new EventHandler<KeyEventArgs>(editedItem_KeyDown);
			if (editControls != null)
			{
				foreach (Control control in editControls)
				{
					listView.Controls.Remove(control);
				}
			}
			editControls = null;
			if (save)
			{
				item.Save(true);
			}
			else
			{
				item.Cancel();
			}
			listView.Invalidate();
		}

		/// <summary>
		/// Saves the edit in progress, e.g. when the page loses focus or shows another element.
		/// </summary>
		public void SaveState()
		{
			EndEdit(true);
		}

		private void editedItem_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				e.Handled = true;
				EndEdit(true);
				listView.Focus();
			}
			else if (e.KeyCode == Keys.Escape)
			{
				e.Handled = true;
				EndEdit(false);
				listView.Focus();
			}
		}

		private void listView_DoubleClick(object sender, EventArgs e)
		{
			if (listView.SelectedIndices.Count == 1)
			{
				BeginEdit(listView.SelectedIndices[0]);
			}
		}

		private void listView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F2 && listView.SelectedIndices.Count == 1)
			{
				BeginEdit(listView.SelectedIndices[0]);
				e.Handled = true;
				return;
			}
			OnKeyDown(e);
		}

		private void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (editedItem != null && (listView.SelectedItems.Count != 1 || listView.SelectedItems[0].SubItems[1] != editedItem))
			{
				EndEdit(true);
			}
		}

		private void listView_Resize(object sender, EventArgs e)
		{
			if (listView.Columns.Count > 1)
			{
				listView.Columns[1].Width = Math.Max(100, listView.ClientSize.Width - listView.Columns[0].Width);
			}
		}

		/// <summary>
		/// Dragging the selected actions out, e.g. onto a hard key or a macro.
		/// </summary>
		private void listView_ItemDrag(object sender, ItemDragEventArgs e)
		{
			Collection<Action> actions = GetSelectedActions();
			if (actions.Count == 0 || editedItem != null)
			{
				return;
			}
			DraggedActions dragged = new DraggedActions(actions, actionList);
			DoDragDrop(new DragObject(dragged), DragDropEffects.Copy | DragDropEffects.Move);
		}

		/// <summary>
		/// A function, delay, page or activity, or actions, dropped on the list: as on a button.
		/// </summary>
		private void listView_DragOver(object sender, DragEventArgs e)
		{
			DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;
			e.Effect = dragObject != null && actionList != null && Enabled && ReplacesActions(dragObject.DragOperation).HasValue ? e.AllowedEffect : DragDropEffects.None;
		}

		private void listView_DragDrop(object sender, DragEventArgs e)
		{
			DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;
			if (dragObject != null && actionList != null && Enabled)
			{
				EndEdit(true);
				Collection<Action> actions = actionList.GetActions();
				DropActions(dragObject, actionList, actions.Count > 0 ? actions[actions.Count - 1] : null, this);
			}
		}

		/// <summary>
		/// How a drag lands on an action list: null where it brings no actions, true where its
		/// actions take the place of the list's actions, false where its action goes in.
		/// </summary>
		public static bool? ReplacesActions(DragOperation operation)
		{
			switch (operation)
			{
				case DragOperation.FunctionInsert:
				case DragOperation.DelayInsert:
				case DragOperation.PageMove:
				case DragOperation.PageCopy:
				case DragOperation.PageJump:
				case DragOperation.ActivityMove:
				case DragOperation.ActivityCopy:
				case DragOperation.ActivityJump:
					return false;
				case DragOperation.FunctionReplace:
				case DragOperation.DelayReplace:
				case DragOperation.PageReplace:
				case DragOperation.ActivityReplace:
				case DragOperation.ActionsMove:
				case DragOperation.ActionsCopy:
				case DragOperation.ButtonActionReplace:
					return true;
			}
			return null;
		}

		/// <summary>
		/// Puts what a drag brings into an action list through a command: a function, delay or
		/// jump action after the reference action, or in place of the list's actions with the
		/// replace key; copies of dragged actions or of a button's actions in place of them. Actions
		/// are not dropped on the list they come from.
		/// </summary>
		public static bool DropActions(DragObject dragObject, ActionList actionList, Action referenceAction, object sender)
		{
			bool? replace = ReplacesActions(dragObject.DragOperation);
			object element = dragObject.DragElement;
			ButtonItem button = element as ButtonItem;
			DraggedActions dragged = element as DraggedActions;
			Collection<Action> source = button != null ? button.ActionList.GetActions() : dragged;
			if (!replace.HasValue || (button != null && button.ActionList == actionList) || (dragged != null && dragged.Source == actionList))
			{
				return false;
			}
			DataManager dataManager = actionList.DataManager;
			Collection<Action> actions = new Collection<Action>();
			if (source != null)
			{
				foreach (Action action in source)
				{
					actions.Add(action.CreateCopy(dataManager) as Action);
				}
			}
			else if (element is Function)
			{
				FunctionAction functionAction = dataManager.CreateFunctionAction();
				functionAction.Device = ((Function)element).Parent as Device;
				functionAction.Function = (Function)element;
				actions.Add(functionAction);
			}
			else if (element is DeviceDelay)
			{
				DelayAction delayAction = dataManager.CreateDelayAction();
				delayAction.Delay = ((DeviceDelay)element).Delay;
				actions.Add(delayAction);
			}
			else
			{
				JumpAction jumpAction = dataManager.CreateJumpAction();
				jumpAction.JumpType = element is Page ? JumpActionType.Page : JumpActionType.Activity;
				jumpAction.Page = element as Page;
				jumpAction.Activity = element as Activity;
				actions.Add(jumpAction);
			}
			Command command = replace.Value ? (Command)new ActionReplaceCommand(actionList, actions) : new ActionInsertCommand(actions[0], referenceAction, actionList);
			if (!SolutionManager.Instance.ActiveProject.CommandManager.SubmitCommand(sender, command))
			{
				if (!replace.Value)
				{
					actions[0].Dispose();
				}
				command.Dispose();
				return false;
			}
			return true;
		}

		private void actionList_ActionListChanged(object sender, ActionListChangeEventArgs e)
		{
			Collection<Action> select = new Collection<Action>();
			if ((e.Added || e.Restored) && e.Item != null)
			{
				foreach (Action action in e.Item)
				{
					select.Add(action);
				}
			}
			else
			{
				select = GetSelectedActions();
			}
			FillList(select);
		}

		#endregion

		#region Adding actions

		/// <summary>
		/// Inserts a new action after the last selected one (at the end when nothing is selected)
		/// through the command manager, and starts editing it when asked.
		/// </summary>
		private bool InsertAction(Action action, bool edit)
		{
			if (action == null || actionList == null)
			{
				return false;
			}
			EndEdit(true);
			Collection<Action> selected = GetSelectedActions();
			Collection<Action> actions = actionList.GetActions();
			Action referenceAction = null;
			if (selected.Count > 0)
			{
				referenceAction = selected[selected.Count - 1];
			}
			else if (actions.Count > 0)
			{
				referenceAction = actions[actions.Count - 1];
			}
			ActionInsertCommand command = new ActionInsertCommand(action, referenceAction, actionList);
			if (!CommandManager.SubmitCommand(this, command))
			{
				action.Dispose();
				command.Dispose();
				return false;
			}
			// The list event rebuilt the rows; select the new one alone and edit it.
			int row = actionList.IndexOf(action);
			listView.SelectedItems.Clear();
			if (row >= 0 && row < listView.Items.Count)
			{
				listView.Items[row].Selected = true;
				listView.Items[row].EnsureVisible();
				if (edit)
				{
					BeginEdit(row);
				}
			}
			return true;
		}

		public void AddDelayAction()
		{
			if (DataManager != null)
			{
				InsertAction(DataManager.CreateDelayAction(), true);
			}
		}

		public void AddSoundAction()
		{
			if (DataManager != null)
			{
				InsertAction(DataManager.CreateSoundAction(), true);
			}
		}

		public void AddJumpAction()
		{
			if (DataManager != null)
			{
				InsertAction(DataManager.CreateJumpAction(), true);
			}
		}

		public void AddRelayAction()
		{
			if (DataManager != null)
			{
				InsertAction(DataManager.CreateRelayAction(), true);
			}
		}

		public void AddFunctionAction()
		{
			if (DataManager != null)
			{
				InsertAction(DataManager.CreateFunctionAction(), true);
			}
		}

		public void AddChannelMacroAction()
		{
			if (DataManager != null)
			{
				InsertAction(DataManager.CreateChannelMacroAction(), true);
			}
		}

		public void AddMacro()
		{
			if (DataManager != null)
			{
				InsertAction(DataManager.CreateMacroAction(), true);
			}
		}

		public void AddOverlay()
		{
			if (DataManager != null)
			{
				InsertAction(DataManager.CreateOverlayAction(), true);
			}
		}

		/// <summary>
		/// Asks for a device function and its power-sense check. With one function action selected
		/// that action is changed; otherwise a new function action is added.
		/// </summary>
		public void AddPowerSense()
		{
			if (DataManager == null)
			{
				return;
			}
			EndEdit(true);
			Collection<Action> selected = GetSelectedActions();
			FunctionAction current = selected.Count == 1 ? selected[0] as FunctionAction : null;
			using (AddPowerSense dialog = new AddPowerSense(DataManager))
			{
				if (current != null)
				{
					dialog.Device = current.Device;
					dialog.Function = current.Function;
					dialog.UsesPowerSense = current.UsesPowerSense;
					if (current.PowerSense != null)
					{
						dialog.Port = current.PowerSense.ExtenderPort;
						dialog.PortOn = current.PowerSense.PortOn;
						dialog.Delay = current.PowerSense.DelayAction.Delay / 1000M;
					}
				}
				else
				{
					dialog.UsesPowerSense = true;
				}
				if (dialog.ShowDialog(this) != DialogResult.OK || dialog.Function == null)
				{
					return;
				}
				uint delay = Convert.ToUInt32(dialog.Delay * 1000);
				if (current != null)
				{
					CommandManager.SubmitCommand(this, new FunctionActionCommand(current, dialog.Device, dialog.Function,
						dialog.UsesPowerSense, dialog.Port, dialog.PortOn, delay));
					return;
				}
				FunctionAction action = DataManager.CreateFunctionAction();
				action.Device = dialog.Device;
				action.Function = dialog.Function;
				action.UsesPowerSense = dialog.UsesPowerSense;
				if (action.UsesPowerSense)
				{
					action.PowerSense.ExtenderPort = dialog.Port;
					action.PowerSense.PortOn = dialog.PortOn;
					action.PowerSense.DelayAction.Delay = delay;
				}
				InsertAction(action, false);
			}
		}

		#endregion

		#region Enabling

		public bool IsPowerSenseEnabled()
		{
			return actionList != null && DataManager != null && DataManager.GetDevices().Count > 0;
		}

		public bool IsMoveUpEnabled()
		{
			return listView.SelectedIndices.Count == 1 && listView.SelectedIndices[0] > 0;
		}

		public bool IsMoveDownEnabled()
		{
			return listView.SelectedIndices.Count == 1 && listView.SelectedIndices[0] < listView.Items.Count - 1;
		}

		public bool IsDeleteEnabled()
		{
			return actionList != null && listView.SelectedItems.Count > 0;
		}

		public bool IsCutEnabled()
		{
			return IsDeleteEnabled();
		}

		public bool IsCopyEnabled()
		{
			return IsDeleteEnabled();
		}

		public bool IsPasteEnabled(ClipboardContentType contentType)
		{
			return actionList != null &&
				(contentType == ClipboardContentType.Action || contentType == ClipboardContentType.MultipleSelectionWithActions);
		}

		#endregion

		#region Clipboard and ordering

		public void PerformCopy()
		{
			Collection<Action> actions = GetSelectedActions();
			if (actions.Count > 0)
			{
				MainForm.Clipboard.Copy(actions);
			}
		}

		public void PerformCut()
		{
			PerformCopy();
			PerformDelete();
		}

		public void PerformDelete()
		{
			EndEdit(false);
			Collection<Action> actions = GetSelectedActions();
			if (actionList == null || actions.Count == 0)
			{
				return;
			}
			CommandManager.SubmitCommand(this, new DeleteActionsCommand(actionList, actions));
		}

		/// <summary>
		/// Inserts copies of the clipboard actions after the selection.
		/// </summary>
		public void PerformPaste()
		{
			if (actionList == null || !IsPasteEnabled(MainForm.Clipboard.ContentType))
			{
				return;
			}
			foreach (Element content in MainForm.Clipboard.Contents)
			{
				Action action = content as Action;
				if (action != null)
				{
					InsertAction(action.CreateCopy(DataManager) as Action, false);
				}
			}
		}

		private void Move(int offset)
		{
			EndEdit(true);
			if (actionList == null || listView.SelectedItems.Count != 1)
			{
				return;
			}
			Action action = listView.SelectedItems[0].Tag as Action;
			Collection<Action> actions = actionList.GetActions();
			int index = actions.IndexOf(action);
			int target = index + offset;
			if (index < 0 || target < 0 || target >= actions.Count)
			{
				return;
			}
			CommandManager.SubmitCommand(this, new MoveActionCommand(actionList, action, actions[target], offset < 0));
			int row = actionList.IndexOf(action);
			listView.SelectedItems.Clear();
			if (row >= 0 && row < listView.Items.Count)
			{
				listView.Items[row].Selected = true;
			}
		}

		public void MoveUp()
		{
			Move(-1);
		}

		public void MoveDown()
		{
			Move(1);
		}

		#endregion

		#region Context menu

		public ContextMenu CreateContextMenu()
		{
			ContextMenu menu = new ContextMenu();
			menu.MenuItems.Add(new MenuItem(Program.RM.GetString("MenuEditCut") ?? "Cut", delegate { PerformCut(); }));
			menu.MenuItems.Add(new MenuItem(Program.RM.GetString("MenuEditCopy") ?? "Copy", delegate { PerformCopy(); }));
			menu.MenuItems.Add(new MenuItem(Program.RM.GetString("MenuEditPaste") ?? "Paste", delegate { PerformPaste(); }));
			menu.MenuItems.Add(new MenuItem(Program.RM.GetString("MenuEditDelete") ?? "Delete", delegate { PerformDelete(); }));
			menu.MenuItems.Add(new MenuItem("-"));
			menu.MenuItems.Add(new MenuItem(Program.RM.GetString("MenuMoveUp") ?? "Move Up", delegate { MoveUp(); }));
			menu.MenuItems.Add(new MenuItem(Program.RM.GetString("MenuMoveDown") ?? "Move Down", delegate { MoveDown(); }));
			return menu;
		}

		/// <summary>
		/// Enables the menu entries for the current selection.
		/// </summary>
		public void ContextMenu_Popup(object sender, EventArgs e)
		{
			ContextMenu menu = sender as ContextMenu;
			if (menu == null || menu.MenuItems.Count < 7)
			{
				return;
			}
			menu.MenuItems[0].Enabled = IsCutEnabled();
			menu.MenuItems[1].Enabled = IsCopyEnabled();
			menu.MenuItems[2].Enabled = IsPasteEnabled(MainForm.Clipboard.ContentType);
			menu.MenuItems[3].Enabled = IsDeleteEnabled();
			menu.MenuItems[5].Enabled = IsMoveUpEnabled();
			menu.MenuItems[6].Enabled = IsMoveDownEnabled();
		}

		#endregion

		#region Commands of the list

		/// <summary>
		/// Deletes actions from the list; undo restores them.
		/// </summary>
		private class DeleteActionsCommand : Command
		{
			private readonly ActionList list;
			private readonly Collection<Action> actions;

			public DeleteActionsCommand(ActionList list, Collection<Action> actions)
			{
				this.list = list;
				this.actions = new Collection<Action>(new System.Collections.Generic.List<Action>(actions));
				description = Program.RM.GetString("CommandActionDeleteDescription") ?? "Delete action";
			}

			public override bool Execute(object initiator)
			{
				list.DeleteActions(actions);
				return true;
			}

			public override bool Undo()
			{
				list.RestoreActions(actions);
				return true;
			}

			public override bool Redo()
			{
				return Execute(this);
			}
		}

		/// <summary>
		/// Moves an action to just before (up) or after (down) a neighbour; undo moves it back.
		/// </summary>
		private class MoveActionCommand : Command
		{
			private readonly ActionList list;
			private readonly Action action;
			private readonly Action neighbour;
			private readonly bool up;

			public MoveActionCommand(ActionList list, Action action, Action neighbour, bool up)
			{
				this.list = list;
				this.action = action;
				this.neighbour = neighbour;
				this.up = up;
				description = Program.RM.GetString("CommandActionMoveDescription") ?? "Move action";
			}

			private void Place(Action moved, Action reference, bool before)
			{
				list.RemoveAction(moved);
				int rawIndex = list.IndexOfIncludingDeleted(reference);
				list.InsertAction(before ? rawIndex : rawIndex + 1, moved);
			}

			public override bool Execute(object initiator)
			{
				Place(action, neighbour, up);
				return true;
			}

			public override bool Undo()
			{
				Place(neighbour, action, up);
				return true;
			}

			public override bool Redo()
			{
				return Execute(this);
			}
		}

		#endregion
	}
}
