/*
 * Shows an overlay action as one row of an action list and lets it be edited in place through two
 * drop-down lists: one for the display mode, one for the transition. The constructor fills both
 * lists once. Each supported enum value goes into the slot that a private order enum gives it, and
 * the constructor subscribes to the action's change events. Edit places the lists on the owner row
 * and selects the action's current values. Save compares the selections with the action, then
 * either submits an OverlayActionCommand or writes the values directly, and rebuilds the row text.
 * Clear unsubscribes, drops the action and empties both lists.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using static Zentevik.Pronto.Controls.MultiImageListView;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Summary description for OverlayItem.
	/// </summary>
	internal class OverlayItem : ActionListControl.ActionListItem
	{
		/// <summary>
		/// Set to null by Clear; Save and InitializeDisplayString return early when it is null.
		/// </summary>
		private OverlayAction				action;

		/// <summary>
		/// Taken from the active project at construction; Save submits the change through it when
		/// issueCommand is true.
		/// </summary>
		private CommandManager				commandManager;

		/// <summary>
		/// Items follow OverlayDisplayModeOrder, and each carries its OverlayDisplayMode in Tag so
		/// Save can read the value back from the selection.
		/// </summary>
		private ComboBox					typeCombo;
		/// <summary>
		/// Items follow JumpTransitionModeOrder, and each carries its JumpTransitionMode in Tag.
		/// </summary>
		private ComboBox					animationCombo;

		/// <summary>
		/// Both lists are built and filled even when action is null; only the text, icon and event
		/// subscriptions need an action.
		/// </summary>
		public OverlayItem(OverlayAction action, MultiImageListViewItem owner, bool inEditMode): base(owner)
		{
			this.action = action;
			this.owner.Tag = this.action;

			this.commandManager = SolutionManager.Instance.ActiveProject.CommandManager;

			typeCombo = new ComboBox();
			typeCombo.DropDownStyle = ComboBoxStyle.DropDownList;

			animationCombo = new ComboBox();
			animationCombo.DropDownStyle = ComboBoxStyle.DropDownList;

			// initialize typeCombo
			ComboBoxItem[] typeItemsInSpecificOrder
				= new ComboBoxItem[Enum.GetValues(typeof(OverlayDisplayModeOrder)).Length];

			// The array is sized by the order enum, not by OverlayDisplayMode, so each supported
			// mode lands at its order index whatever its declaration order: Toggle in slot 0, Hide
			// in 1, Show in 2.
			foreach (OverlayDisplayMode overlayMode in Enum.GetValues(typeof(OverlayDisplayMode))){
				string			 modeStr = null;
				// -1 marks a mode that gets no slot; such a mode is left out of the list.
				int modeIndexToBeFilled = -1;
				switch (overlayMode)
				{
					case OverlayDisplayMode.Hide:
						modeIndexToBeFilled = (int)OverlayDisplayModeOrder.Hide;
						modeStr = Program.RM.GetString("OverlayActionTypeHide");
						break;
					case OverlayDisplayMode.Show:
						modeIndexToBeFilled = (int)OverlayDisplayModeOrder.Show;
						modeStr = Program.RM.GetString("OverlayActionTypeShow");
						break;
					case OverlayDisplayMode.Toggle:
						modeIndexToBeFilled = (int)OverlayDisplayModeOrder.Toggle;
						modeStr = Program.RM.GetString("OverlayActionTypeToggle");
						break;
					case OverlayDisplayMode.Jump:
						// Currently not supported. Leave 'modeStr' null to remain unused
						break;
					// A mode added to OverlayDisplayMode without a case here is logged and left
					// out of the list.
					default:
						Log.Error("No description found for enum '" + overlayMode + "'.");
						break;
				}

				// check if any code produced a 'modeStr' string
				if (modeIndexToBeFilled >= 0){
					// Each supported mode writes exactly one slot, so after the loop the array is
					// ordered by the order enum rather than by enumeration order.
					typeItemsInSpecificOrder[modeIndexToBeFilled] = new ComboBoxItem(modeStr, overlayMode);
				}
			}
			typeCombo.Items.AddRange(typeItemsInSpecificOrder);

			// initialize animationCombo, is located right of typeCombo
			ComboBoxItem[] animationItemsInSpecificOrder
				= new ComboBoxItem[Enum.GetValues(typeof(JumpTransitionModeOrder)).Length];
			// Transitions use the same slot scheme: None goes to slot 0,
			// SlideToCenterFromLeftAndRightEdges to slot 1, and UseAnimationMode gets no slot.
			foreach (JumpTransitionMode transitionMode
					in Enum.GetValues(typeof(JumpTransitionMode))){
				string			  description = null;
				int innerIndexToBeInitialized = -1;
				switch (transitionMode)
				{
					case JumpTransitionMode.None:
						innerIndexToBeInitialized = (int)JumpTransitionModeOrder.None;
						description = Program.RM.GetString("OverlayAnimationNone");
						break;
					case JumpTransitionMode.SlideToCenterFromLeftAndRightEdges:
						innerIndexToBeInitialized = (int)JumpTransitionModeOrder
													  .SlideToCenterFromLeftAndRightEdges;
						description = Program.RM.GetString("OverlayAnimationSlideFromVerticalSides");
						break;
					case JumpTransitionMode.UseAnimationMode:
						// Currently not supported. Leave 'description' null to remain unused
						break;
					default:
						Log.Error("No description found for enum '" + transitionMode + "'.");
						break;
				}

				// check if any code produced a 'description' string
				if (innerIndexToBeInitialized >= 0){
					animationItemsInSpecificOrder[innerIndexToBeInitialized]
						= new ComboBoxItem(description, transitionMode);
				}
			}
			animationCombo.Items.AddRange(animationItemsInSpecificOrder);

			// Without an action, the item keeps its filled lists but gets no text, icon or event
			// handlers.
			if (action != null)
			{
				this.editingmode = inEditMode;

				InitializeDisplayString();
				this.ImageIndex = 9;

				// These keep the row text in step when the action changes from elsewhere; Clear
				// removes the same two handlers.
				action.ElementStateChanged += new EventHandler<ElementEventArgs>(action_ElementStateChanged);
				action.JumpActionChanged += new EventHandler<JumpActionAttributeChangeEventArgs>(action_JumpActionChanged);
			}
		}

		public override Zentevik.Pronto.Editor.Action Action
		{
			get
			{
				return action;
			}
		}

		/// <summary>
		/// Blanks the row text so that only the lists show. It places the lists one pixel above the
		/// owner row's top, with the animation list 15 pixels right of the type list, then selects
		/// the action's current values.
		/// </summary>
		public override Control[] Edit()
		{
			this.Text = String.Empty;

			typeCombo.Location = new System.Drawing.Point(typeCombo.Location.X, owner.Position.Y - 1);
			animationCombo.Location = new System.Drawing.Point(typeCombo.Location.X + typeCombo.Size.Width + 15, owner.Position.Y - 1);

			this.editingmode = true;

			this.PopulateControls();

			return new Control[] { typeCombo, animationCombo };
		}

		/// <summary>
		/// With issueCommand the change goes to the command manager; otherwise the action's
		/// properties are set directly.
		/// </summary>
		public override void Save(bool issueCommand)
		{
			if (action == null)
			{
				return;
			}

			// With no display mode selected there is nothing to save, so editing ends and the text
			// is rebuilt.
			if (typeCombo.SelectedIndex < 0)
			{
				Cancel();
				return;
			}

			// get values from combo boxes
			OverlayDisplayMode selectedMode
				= ((OverlayDisplayMode)((ComboBoxItem)typeCombo.SelectedItem).Tag);

			// If the action's transition mode is not listed, the animation combo has no selection
			// and the stored mode is kept.
			JumpTransitionMode selectedJumpMode = animationCombo.SelectedIndex < 0
				? action.JumpTransitionMode
				: (JumpTransitionMode)((ComboBoxItem)animationCombo.SelectedItem).Tag;

			// only continue when values have changed from what's stored in the action
			if ((selectedMode == action.OverlayDisplayMode)
				&& selectedJumpMode == action.JumpTransitionMode)
			{
				Cancel();
				return;
			}

			// Cleared before the change is applied, so any text rebuild the change triggers shows
			// the validity marker instead of suppressing it for edit mode.
			this.editingmode = false;

			if (issueCommand)
			{
				OverlayActionCommand overlayCmd
					= new OverlayActionCommand(action, selectedMode, selectedJumpMode);

				// When SubmitCommand returns false, the text is rebuilt from the action so the
				// blank editing text does not stay on the row.
				if (!commandManager.SubmitCommand(this, overlayCmd))
				{
					InitializeDisplayString();
				}
			}
			else
			{
				// record new values on the underling (data base) object
				action.OverlayDisplayMode = selectedMode;
				action.JumpTransitionMode = selectedJumpMode;
				// update text representation describing the action
				InitializeDisplayString();
			}
		}

		/// <summary>
		/// Ends editing and rebuilds the text, which also restores the validity marker hidden
		/// during editing.
		/// </summary>
		public override void Cancel()
		{
			this.editingmode = false;

			InitializeDisplayString();
		}

		/// <summary>
		/// The new delegates compare equal to the subscribed ones because they wrap the same method
		/// and target, so -= removes the constructor's handlers. Afterwards InitializeDisplayString
		/// and Save return early.
		/// </summary>
		public override void Clear()
		{
			if (action != null)
			{
				action.ElementStateChanged -= new EventHandler<ElementEventArgs>(action_ElementStateChanged);
				action.JumpActionChanged -= new EventHandler<JumpActionAttributeChangeEventArgs>(action_JumpActionChanged);
			}

			action = null;
			image = null;
			editingmode = false;
			typeCombo.Items.Clear();
			animationCombo.Items.Clear();
		}

		/// <summary>
		/// Builds the text as the mode followed by the transition in parentheses, e.g. Show with
		/// None gives the Show string, " (", the None string, ")". An unknown value is logged and
		/// its part left empty.
		/// </summary>
		private void InitializeDisplayString()
		{
			if (action == null)
			{
				return;
			}

			StringBuilder builder = new StringBuilder();

			switch (action.OverlayDisplayMode)
			{
				case OverlayDisplayMode.Hide:
					builder.Append(Program.RM.GetString("OverlayActionTypeHide"));
					break;
				case OverlayDisplayMode.Show:
					builder.Append(Program.RM.GetString("OverlayActionTypeShow"));
					break;
				case OverlayDisplayMode.Toggle:
					builder.Append(Program.RM.GetString("OverlayActionTypeToggle"));
					break;
				default:
					Log.Error("Default case reached with value " + action.OverlayDisplayMode);
					break;
			}

			builder.Append(" (");

			switch (action.JumpTransitionMode)
			{
				case JumpTransitionMode.None:
					builder.Append(Program.RM.GetString("OverlayAnimationNone"));
					break;
				case JumpTransitionMode.SlideToCenterFromLeftAndRightEdges:
					builder.Append(
						Program.RM.GetString("OverlayAnimationSlideFromVerticalSides"));
					break;
				default:
					Log.Error("Default case reached with value "
								+ action.JumpTransitionMode);
					break;
			}

			builder.Append(")");

			try
			{
				this.Text = builder.ToString();
				// The owner row's marker is cleared while editing or when the action is valid, and
				// image 10 is shown otherwise; the tooltip always gets the action's validity
				// reason.
				if (action.Valid || this.editingmode)
				{
					this.owner.ImageIndex = -1;
				}
				else
				{
					this.owner.ImageIndex = 10;
				}
				// Repaints only the owner's bounds so the new text and marker appear.
				owner.ListView.Invalidate(owner.Bounds);
				owner.ToolTipText = action.ValidityReason;
			}
			catch (Exception)
			{
				// do nothing, ignore exceptions
			}
		}

		/// <summary>
		/// Selects, in each list, the slot that the order enum gives for the action's current
		/// value. A value without a slot is logged and leaves the earlier selection in place. An
		/// unselected animation list makes Save keep the stored transition, and an unselected type
		/// list makes it cancel.
		/// </summary>
		private void PopulateControls()
		{
			// initialize typeCombo-, OverlayDisplayMode status
			int indexToBeSelected = -1;

			switch (action.OverlayDisplayMode)
			{
				case OverlayDisplayMode.Hide:
					indexToBeSelected = (int)OverlayDisplayModeOrder.Hide;
					break;
				case OverlayDisplayMode.Show:
					indexToBeSelected = (int)OverlayDisplayModeOrder.Show;
					break;
				case OverlayDisplayMode.Toggle:
					indexToBeSelected = (int)OverlayDisplayModeOrder.Toggle;
					break;
				default:
					Log.Error("Default case reached with value "
								+ action.OverlayDisplayMode);
					break;
			}

			if (indexToBeSelected >= 0){
				typeCombo.SelectedIndex = indexToBeSelected;
			}

			// initialize animationCombo's value from Action underlying database object
			indexToBeSelected = -1;

			switch (action.JumpTransitionMode)
			{
				case JumpTransitionMode.None:
					indexToBeSelected = (int)JumpTransitionModeOrder.None;
					break;
				case JumpTransitionMode.SlideToCenterFromLeftAndRightEdges:
					indexToBeSelected = (int)JumpTransitionModeOrder
												.SlideToCenterFromLeftAndRightEdges;
					break;
				default:
					Log.Error("Default case reached with value "
								+ action.JumpTransitionMode);
					break;
			}

			if (indexToBeSelected >= 0){
				animationCombo.SelectedIndex = indexToBeSelected;
			}
		}

		/// <summary>
		/// Any jump attribute change on the action rebuilds the text.
		/// </summary>
		private void action_JumpActionChanged(
						object sender,
						JumpActionAttributeChangeEventArgs e)
		{
			InitializeDisplayString();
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

		/// <summary>
		/// Slot indices in animationCombo; they must run from 0 without gaps, because they index an
		/// array sized by this enum's count.
		/// </summary>
		private enum JumpTransitionModeOrder
		{
			None = 0,
			SlideToCenterFromLeftAndRightEdges = 1,
		}

		/// <summary>
		/// Slot order of typeCombo: Toggle first, then Hide, then Show, independent of
		/// OverlayDisplayMode's declaration order.
		/// </summary>
		private enum OverlayDisplayModeOrder
		{
			Toggle = 0,
			Hide = 1,
			Show = 2,
		}
	}
}
