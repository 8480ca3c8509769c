/*
 * Shows and edits the action list or ProntoScript of whichever element is selected, inside a tab
 * page whose child controls are looked up by name the first time any RefreshPage or Reset runs.
 * Each element-taking RefreshPage overload detaches attribute-change handlers from the previous
 * element, takes the active project's command manager, stores the new element, rebuilds control
 * visibility for its ElementType and attaches handlers again; pages and multi-item selections
 * clear the page instead. Toolbar buttons are bound to menu commands whose update callbacks set
 * enablement from the action list's state. Script edits become commands submitted when the script
 * box loses focus or work is committed. A private submit flag is cleared while the page rewrites
 * its own controls, so those writes are not sent back as user edits.
 */
using System;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
	public class ActionPage : TabPage
	{
		#region Public methods

		/// <summary>
		/// Returns early when the same activity is already shown, which keeps handlers and control
		/// state as they are. InitializeControls still runs before that check, so the one-time
		/// lookup of child controls is never skipped.
		/// </summary>
		public void RefreshPage (Activity activity)
		{
			InitializeControls ();

			if (element == activity)
				return;

			UnsubscribeElementEvents ();

			// The command manager is read again on every change of element, so commands go to
			// whichever project is active at that moment.
			commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
			element = activity;

			DisplayRelevantControls ();

			SubscribeElementEvents ();
		}

		public void RefreshPage (Macro macro)
		{
			InitializeControls ();

			if (element == macro)
				return;

			UnsubscribeElementEvents ();

			commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
			element = macro;

			DisplayRelevantControls ();

			SubscribeElementEvents ();
		}

		/// <summary>
		/// Only ButtonItem items get an action page; any other item type clears the page through
		/// Reset, leaving element null.
		/// </summary>
		public void RefreshPage (Item item)
		{
			InitializeControls ();

			if (element == item)
				return;

			UnsubscribeElementEvents ();

			commandManager = SolutionManager.Instance.ActiveProject.CommandManager;

			if (item.ElementType != ElementType.ButtonItem)
			{
				Reset ();
				return;
			}

			element = item;

			DisplayRelevantControls ();

			SubscribeElementEvents ();
		}

		public void RefreshPage (HardKey key)
		{
			InitializeControls ();

			if (element == key)
				return;

			UnsubscribeElementEvents ();

			commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
			element = key;

			DisplayRelevantControls ();

			SubscribeElementEvents ();
		}

		/// <summary>
		/// A whole page or a set of several items leaves nothing for this page to edit, so both of
		/// these overloads clear it.
		/// </summary>
		public void RefreshPage (Page page)
		{
			Reset ();
		}

		public void RefreshPage (Collection <Item> items)
		{
			Reset ();
		}

		/// <summary>
		/// With element null, DisplayRelevantControls disables every child control and detaches the
		/// action list. Handlers are removed while element still refers to the last element, before
		/// it is set to null.
		/// </summary>
		public void Reset ()
		{
			InitializeControls ();

			UnsubscribeElementEvents ();

			commandManager = null;
			element = null;

			DisplayRelevantControls ();
		}

		/// <summary>
		/// Clipboard and delete are refused while the ProntoScript toolbar toggle is checked;
		/// otherwise each check defers to the action list's own state.
		/// </summary>
		public bool IsCutAllowed ()
		{
			bool result = actionListControl.IsCutEnabled () && 
				!addScriptButton.Checked;

			return result;
		}

		public bool IsCopyAllowed ()
		{
			bool result = actionListControl.IsCopyEnabled () && 
				!addScriptButton.Checked;

			return result;
		}

		public bool IsPasteAllowed (ClipboardContentType contentType)
		{
			bool result = actionListControl.IsPasteEnabled (contentType) && 
				!addScriptButton.Checked;

			return result;
		}

		public bool IsDeleteAllowed ()
		{
			bool result = actionListControl.IsDeleteEnabled () && 
				!addScriptButton.Checked;

			return result;
		}

		/// <summary>
		/// These forward directly to the action list and do not re-check the Is...Allowed guards
		/// above.
		/// </summary>
		public void PerformCut ()
		{
			actionListControl.PerformCut ();
		}

		public void PerformCopy ()
		{
			actionListControl.PerformCopy ();
		}

		public void PerformPaste ()
		{
			actionListControl.PerformPaste ();
		}

		public void PerformDelete ()
		{
			actionListControl.PerformDelete ();
		}

		/// <summary>
		/// Flushes pending edits into the model: every listed element type saves the action list's
		/// state, and buttons and hard or rotary keys also submit any script box change as a
		/// command. An unlisted ElementType only writes an error to the log.
		/// </summary>
		public void CommitUnsavedWork ()
		{
			if (element == null)
				return;

			switch (element.ElementType)
			{
				case ElementType.Activity:
				case ElementType.WindowsMediaCenterActivity:
				case ElementType.EscientServerActivity:
				case ElementType.HomeActivity:
				case ElementType.IMergeServerActivity:
				case ElementType.LutronLightingActivity:
				case ElementType.Macro:
					actionListControl.SaveState ();
					break;

				case ElementType.ButtonItem:
					actionListControl.SaveState ();
					SubmitButtonProntoScriptChanged ();
					break;

				case ElementType.HardKey:
				case ElementType.RotaryKey:
					actionListControl.SaveState ();
					SubmitHardKeyProntoScriptChanged ();
					break;

				default:
					Log.Error ("Default case reached with value " +
						element.ElementType);
					break;
			}
		}

		/// <summary>
		/// Adds a channel macro action only for a button whose script is inactive; for any other
		/// element nothing happens.
		/// </summary>
		public void ShowChannelMacroDlg ()
		{
			ButtonItem button = element as ButtonItem;

			// Don't do anything if we have ProntoScript
			if (button != null && !button.IsProntoScriptActive)
			{
				actionListControl.AddChannelMacroAction ();
			}
		}

		#endregion

		
		#region Private methods

		/// <summary>
		/// Must run before element is replaced, since it reads the current element to know which
		/// event to detach. The handler passed to -= is a new delegate, which matches the attached
		/// one because delegate equality compares target and method.
		/// </summary>
		private void UnsubscribeElementEvents ()
		{
			if (element == null)
				return;

			switch (element.ElementType)
			{
				case ElementType.ButtonItem:
					ButtonItem button = element as ButtonItem;
					if (button != null)
					{
						button.ButtonAttributeChanged -= 
							new EventHandler <ButtonAttributeChangeEventArgs> 
							(ButtonAttributeChanged);
					}
					break;

				case ElementType.HardKey:
				case ElementType.RotaryKey:
					HardKey hardKey = element as HardKey;
					if (hardKey != null)
					{
						hardKey.HardKeyAttributeChanged -= 
							new EventHandler <HardKeyAttributeChangeEventArgs> 
							(HardKeyAttributeChanged);
					}
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Mirrors UnsubscribeElementEvents for the newly stored element. Activities and macros get
		/// no subscription, so the page does not follow their attribute changes.
		/// </summary>
		private void SubscribeElementEvents ()
		{
			if (element == null)
				return;

			switch (element.ElementType)
			{
				case ElementType.ButtonItem:
					ButtonItem button = element as ButtonItem;
					if (button != null)
					{
						button.ButtonAttributeChanged += 
							new EventHandler <ButtonAttributeChangeEventArgs> 
							(ButtonAttributeChanged);
					}
					break;

				case ElementType.HardKey:
				case ElementType.RotaryKey:
					HardKey hardKey = element as HardKey;
					if (hardKey != null)
					{
						hardKey.HardKeyAttributeChanged += 
							new EventHandler <HardKeyAttributeChangeEventArgs> 
							(HardKeyAttributeChanged);
					}
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Ignores changes this page submitted itself (Initiator is this) and changes to any button
		/// other than the one shown. submit is cleared while controls and the script box are
		/// updated, so that these updates are not turned back into commands by scriptBox_Leave or
		/// OnProntoScript.
		/// </summary>
		private void ButtonAttributeChanged (object sender, 
			ButtonAttributeChangeEventArgs e)
		{
			if (e.Initiator == this)
				return;

			ButtonItem button = sender as ButtonItem;
		
			if (button == null || element != button)
				return;

			submit = false;

			if (e.ProntoScriptActiveChanged)
			{
				DisplayRelevantControls ();
			}

			if (e.ProntoScriptChanged)
			{
				this.scriptBox.Text = button.ProntoScript;
			}

			// A hard-key link change can alter which script and actions the button shows, so both
			// are reloaded from the button.
			if (e.HardKeyLinkActiveChanged || e.HardKeyLinkChanged)
				DisplayActionsForButton (button);

			submit = true;
		}

		/// <summary>
		/// Same pattern as ButtonAttributeChanged. A punch-through change is handled like a
		/// script-activity change because DisplayRelevantControls chooses enablement from
		/// PunchThrough.
		/// </summary>
		private void HardKeyAttributeChanged (object sender, 
			HardKeyAttributeChangeEventArgs e)
		{
			if (e.Initiator == this)
				return;

			HardKey key = sender as HardKey;
				
			if (key == null || element != key)
				return;

			submit = false;

			if (e.ProntoScriptActiveChanged || e.PunchThroughChanged)
			{
				DisplayRelevantControls ();
			}

			if (e.ProntoScriptChanged)
			{
				this.scriptBox.Text = key.ProntoScript;
			}

			submit = true;
		}

		/// <summary>
		/// Saves the action list's pending edits whenever focus leaves the page. The null check
		/// covers a page left before InitializeControls has run.
		/// </summary>
		protected override void OnLeave (EventArgs e)
		{
			if (actionListControl != null)
			{
				actionListControl.SaveState ();
			}
			base.OnLeave (e);
		}

		/// <summary>
		/// Lays the toolbar out again once it shows: under Mono a layout made while the pane was
		/// hidden leaves items that come back from the overflow drawn on top of others.
		/// </summary>
		protected override void OnVisibleChanged (EventArgs e)
		{
			base.OnVisibleChanged (e);
			if (actionsToolStrip != null && actionsToolStrip.Visible)
				actionsToolStrip.PerformLayout ();
		}

		/// <summary>
		/// Runs once, since a non-null actionListControl marks the lookup as done. Controls and
		/// toolbar items are found by their designer names, so a renamed one yields null from the
		/// as-cast. Event wiring also happens only here, which keeps handlers from being attached
		/// twice.
		/// </summary>
		private void InitializeControls ()
		{
			if (actionListControl != null)
				return;
			
			actionListControl = 
				Controls ["ActionsActionList"] as ActionListControl;

			scriptBox =
				Controls ["ProntoScriptBox"] as ProntoScriptTextBox;

			actionsToolStrip =
				Controls ["ActionsToolStrip"] as ToolStrip;

			saveToFileButton =
				Controls["saveToFileButton"] as Button;

			reloadFromFileButton =
				Controls["reloadFromFileButton"] as Button;

			prontoscriptEditingHelpButton =
				Controls["prontoscriptEditingHelpButton"] as Button;

			prontoScriptNotVisibleLabel =
				Controls["prontoScriptNotVisibleLabel"] as System.Windows.Forms.Label;

			#region Initialize context menus

			addDelayButton =
				actionsToolStrip.Items ["icbAddDelay"] as ToolStripButton;
			addSoundButton =
				actionsToolStrip.Items ["icbAddSound"] as ToolStripButton;
			addRelayButton =
				actionsToolStrip.Items ["icbAddRelay"] as ToolStripButton;
			addJumpButton =
				actionsToolStrip.Items ["icbAddJump"] as ToolStripButton;
			addChannelButton =
				actionsToolStrip.Items ["icbAddChannelMacro"] as ToolStripButton;
			addFunctionButton =
				actionsToolStrip.Items ["icbAddFunction"] as ToolStripButton;
			powersenseButton =
				actionsToolStrip.Items ["icbAddPowerSense"] as ToolStripButton;
			moveupButton =
				actionsToolStrip.Items ["icbMoveUp"] as ToolStripButton;
			movedownButton =
				actionsToolStrip.Items ["icbMoveDown"] as ToolStripButton;
			deleteButton =
				actionsToolStrip.Items ["icbDeleteAction"] as ToolStripButton;
			addScriptButton =
				actionsToolStrip.Items ["icbProntoScript"] as ToolStripButton;
			addMacroButton =
				actionsToolStrip.Items ["icbAddMacro"] as ToolStripButton;
			addOverlayButton =
				actionsToolStrip.Items ["icbAddOverlay"] as ToolStripButton;
			
			scriptBox.Leave +=
				new EventHandler (scriptBox_Leave);
			scriptBox.HandleUndoRedo +=
				new EventHandler<UndoRedoEventArgs>(scriptBox_HandleUndoRedo);

			// Register events
			saveToFileButton.Click +=
				new EventHandler (saveToFileButton_Click);
			reloadFromFileButton.Click +=
				new EventHandler (reloadFromFileButton_Click);
			prontoscriptEditingHelpButton.Click +=
				new System.EventHandler(prontoscriptEditingHelpButton_Click);

			// The list builds its own context menu, and its Popup handler is wired here once.
			actionListControl.ContextMenu = actionListControl.CreateContextMenu ();

			actionListControl.ContextMenu.Popup +=
				actionListControl.ContextMenu_Popup;

			// Commands are created only after every toolbar button field is filled, because each
			// command is bound to one of those buttons.
			InitializeActionMenuCommands ();

			// I couldn't seem to find a more elegant way of
			// doing ctrl-a from actionlistControl than this.
			actionListControl.KeyDown += new KeyEventHandler(actionListControl_KeyDown);
			#endregion
		}
		
		/// <summary>
		/// Rebuilds enablement and visibility for the current element. Order matters: every child
		/// control is first enabled or disabled in bulk, then the script box and its three buttons
		/// are set one by one. submit stays false for the whole rebuild because setting
		/// scriptBox.Text here must not count as a user edit; the null branch returns before submit
		/// is touched.
		/// </summary>
		private void DisplayRelevantControls ()
		{
			if (element == null)
			{
				for (int i = 0; i < this.Controls.Count; i++)
				{
					this.Controls [i].Enabled = false;
				}

				actionListControl.Show ();
				scriptBox.Hide ();
				saveToFileButton.Hide ();
				reloadFromFileButton.Hide ();
				prontoscriptEditingHelpButton.Hide ();
				actionListControl.ActionList = null;
				addScriptButton.Visible = false;
				prontoScriptNotVisibleLabel.Hide();
				return;
			}

			submit = false;
			prontoScriptNotVisibleLabel.Hide();
			addMacroButton.Visible = true;

			switch (element.ElementType)
			{
				// Activity kinds show only the action list; the script controls are hidden and
				// disabled and the ProntoScript toggle is removed.
				case ElementType.Activity:
				case ElementType.WindowsMediaCenterActivity:
				case ElementType.EscientServerActivity:
				case ElementType.HomeActivity:
				case ElementType.IMergeServerActivity:
				case ElementType.LutronLightingActivity:
					Activity activity = element as Activity;

					for (int i = 0; i < this.Controls.Count; i++)
					{
						this.Controls [i].Enabled = true;
					}

					actionListControl.Show ();
					scriptBox.Hide ();
					saveToFileButton.Hide ();
					reloadFromFileButton.Hide ();
					prontoscriptEditingHelpButton.Hide ();
					
					this.scriptBox.Enabled = false;
					this.saveToFileButton.Enabled = false;
					this.reloadFromFileButton.Enabled = false;
					this.prontoscriptEditingHelpButton.Enabled = false;

					actionListControl.ActionList = activity.ActionList;
					addScriptButton.Visible = false;
					break;

				// Buttons show either the script box or the action list, chosen by
				// IsProntoScriptActive. In any view mode other than Advanced an active script is
				// not shown at all: for example, a button with script active then hides both the
				// list and the box, leaving only the label.
				case ElementType.ButtonItem:

					ButtonItem button = element as ButtonItem;

					for (int i = 0; i < this.Controls.Count; i++)
					{
						this.Controls [i].Enabled = true;
					}
					
					// Scriptbox and buttons should always be 
					// enabled for Buttons
					this.scriptBox.Enabled = true;
					this.saveToFileButton.Enabled = true;
					this.reloadFromFileButton.Enabled = true;
					this.prontoscriptEditingHelpButton.Enabled = true;

					// Display ProntoScript? Otherwise show list
					if (button.IsProntoScriptActive)
					{
						actionListControl.Hide ();
						if (Zentevik.Pronto.Editor.UserPreferences.Instance.ApplicationViewMode == Zentevik.Pronto.Editor.
							UserPreferences.ApplicationViewModeEnum.Advanced)
						{
							scriptBox.Show ();
							saveToFileButton.Show ();
							reloadFromFileButton.Show ();
							prontoscriptEditingHelpButton.Show ();
						}
						else
						{	
							prontoScriptNotVisibleLabel.Show();
						}
					}
					else
					{
						scriptBox.Hide ();
						saveToFileButton.Hide ();
						reloadFromFileButton.Hide ();
						prontoscriptEditingHelpButton.Hide ();
						actionListControl.Show ();
					}

					// Loads the button's script text and action list regardless of which of the
					// two is visible.
					DisplayActionsForButton (button);

					break;

				case ElementType.Macro:

					Macro macro = element as Macro;

					for (int i = 0; i < this.Controls.Count; i++)
					{
						this.Controls [i].Enabled = true;
					}

					scriptBox.Hide ();
					saveToFileButton.Hide ();
					reloadFromFileButton.Hide ();
					prontoscriptEditingHelpButton.Hide ();

					actionListControl.ActionList = macro.ActionList;
					actionListControl.Show ();

					addScriptButton.Visible = false;
					addMacroButton.Visible = true;

					break;
					
				// A punch-through hard key still loads its script and actions, but every control
				// is disabled so they can only be viewed; otherwise every control is enabled.
				case ElementType.HardKey:

					HardKey hardKey = element as HardKey;

					if (hardKey.PunchThrough)
					{
						this.scriptBox.Text = hardKey.ProntoScript;
						actionListControl.ActionList = hardKey.ActionList;

						for (int i = 0; i < this.Controls.Count; i++)
						{
							this.Controls [i].Enabled = false;
						}
					}
					else
					{
						for (int i = 0; i < this.Controls.Count; i++)
						{
							this.Controls [i].Enabled = true;
						}

						this.scriptBox.Text = hardKey.ProntoScript;
						actionListControl.ActionList = hardKey.ActionList;
					}

					// Display ProntoScript? Otherwise show list
					if (hardKey.IsProntoScriptActive)
					{
						actionListControl.Hide ();
						if (Zentevik.Pronto.Editor.UserPreferences.Instance.
							ApplicationViewMode == Zentevik.Pronto.Editor.
							UserPreferences.ApplicationViewModeEnum.Advanced)
						{
							scriptBox.Show ();
							saveToFileButton.Show ();
							reloadFromFileButton.Show ();
							prontoscriptEditingHelpButton.Show ();
						}
						else
						{
							prontoScriptNotVisibleLabel.Show();
						}
					}
					else
					{
						scriptBox.Hide ();
						saveToFileButton.Hide ();
						reloadFromFileButton.Hide ();
						prontoscriptEditingHelpButton.Hide ();
						actionListControl.Show ();
					}

					addScriptButton.Visible = true;
					break;

				// Rotary keys never show script: the box is blanked and hidden and the toggle
				// removed, leaving the action list, which is disabled when the key is
				// punch-through.
				case ElementType.RotaryKey:

					RotaryKey rotaryKey = element as RotaryKey;

					if (rotaryKey.PunchThrough)
					{
						this.scriptBox.Text = "";
						actionListControl.ActionList = rotaryKey.ActionList;

						for (int i = 0; i < this.Controls.Count; i++)
						{
							this.Controls [i].Enabled = false;
						}
					}
					else
					{
						for (int i = 0; i < this.Controls.Count; i++)
						{
							this.Controls [i].Enabled = true;
						}

						this.scriptBox.Text = "";
						actionListControl.ActionList = rotaryKey.ActionList;
					}

					scriptBox.Hide ();
					saveToFileButton.Hide ();
					reloadFromFileButton.Hide ();
					prontoscriptEditingHelpButton.Hide ();
					addScriptButton.Visible = false;
					actionListControl.Show ();

					break;
					
				default:
					break;
			}
			
			submit = true;
		}
		
		/// <summary>
		/// Turns a changed script box into a command. Two cases submit nothing: text equal to the
		/// button's script, and a button whose script is null while the box is empty, since null
		/// and an empty string compare unequal. A button linked to a hard key writes to that key,
		/// or to its related system activity key when the linked key is punch-through. If the
		/// manager refuses the command, the box is reset to the model's script.
		/// </summary>
		private void SubmitButtonProntoScriptChanged ()
		{
			if (element == null)
				return;

			ButtonItem button = element as ButtonItem;

			if (button.ProntoScript == this.scriptBox.Text)
				return;
			
			if (button.ProntoScript == null && String.IsNullOrEmpty (this.scriptBox.Text))
				return;

			Command command = null;

			if (button.IsLinkedToHardKey)
			{
				HardKey hardKey = button.GetLinkedHardKey ();
				if (hardKey.PunchThrough)
				{
					hardKey = hardKey.GetRelatedSystemActivityHardKey ();
				}
				command = new HardKeyProntoScriptCommand (hardKey, this.scriptBox.Text);
			}
			else
			{
				command = new ButtonProntoScriptCommand (button, this.scriptBox.Text);
			}

			if (!commandManager.SubmitCommand (this, command))
			{
				this.scriptBox.Text = button.ProntoScript;
			}
		}

		/// <summary>
		/// Hard-key counterpart of SubmitButtonProntoScriptChanged with the same two checks; it
		/// targets the shown key directly, without following punch-through.
		/// </summary>
		private void SubmitHardKeyProntoScriptChanged ()
		{
			if (element == null)
				return;

			HardKey hardKey = element as HardKey;

			if (hardKey.ProntoScript == this.scriptBox.Text)
				return;

			if (hardKey.ProntoScript == null && String.IsNullOrEmpty(this.scriptBox.Text))
				return;

			HardKeyProntoScriptCommand command = 
				new HardKeyProntoScriptCommand (hardKey, this.scriptBox.Text);

			if (!commandManager.SubmitCommand (this, command))
			{
				this.scriptBox.Text = hardKey.ProntoScript;
			}
		}

		/// <summary>
		/// Null is ignored; otherwise the button's script and action list are loaded and the
		/// ProntoScript toggle is made visible.
		/// </summary>
		private void DisplayActionsForButton (ButtonItem button)
		{
			if (button == null)
				return;

			this.scriptBox.Text = button.ProntoScript;

			actionListControl.ActionList = button.ActionList;
			addScriptButton.Visible = true;
		}
			
		/// <summary>
		/// Binds each toolbar button to a named command with an execute callback and an update
		/// callback; every add command except power sense shares OnUpdateAddGeneralAction. The new
		/// manager replaces the one from the field initializer.
		/// </summary>
		private void InitializeActionMenuCommands ()
		{
			menuCommandManager = new MenuCommandManager ();

			/*
			 * The second parameter can be null, but we add it anyway
			 */
			menuCommandManager.AddCommand (
				new MenuCommand ("AddDelay", OnAddDelay, OnUpdateAddGeneralAction),
				null, addDelayButton);

			menuCommandManager.AddCommand (
				new MenuCommand ("AddSound", OnAddSound, OnUpdateAddGeneralAction),
				null, addSoundButton);
			
			menuCommandManager.AddCommand (
				new MenuCommand ("AddRelay", OnAddRelay, OnUpdateAddGeneralAction),
				null, addRelayButton);

			menuCommandManager.AddCommand (
				new MenuCommand ("AddJump", OnAddJump, OnUpdateAddGeneralAction),
				null, addJumpButton);

			menuCommandManager.AddCommand (
				new MenuCommand ("AddChannel", OnAddChannelMacro, OnUpdateAddGeneralAction),
				null, addChannelButton);

			menuCommandManager.AddCommand (
				new MenuCommand ("AddFunction", OnAddFunction, OnUpdateAddGeneralAction),
				null, addFunctionButton);

			menuCommandManager.AddCommand (
				new MenuCommand ("AddPowerSense", OnAddPowerSense, OnUpdateAddPowerSense),
				null, powersenseButton);
			
			menuCommandManager.AddCommand (
				new MenuCommand ("MoveUp", OnMoveUp, OnUpdateMoveUp),
				null, moveupButton);
			
			menuCommandManager.AddCommand (
				new MenuCommand ("MoveDown", OnMoveDown, OnUpdateMoveDown),
				null, movedownButton);

			menuCommandManager.AddCommand (
				new MenuCommand ("Delete", OnDelete, OnUpdateDelete),
				null, deleteButton);

			menuCommandManager.AddCommand (
				new MenuCommand ("ProntoScript", OnProntoScript, OnUpdateProntoScript),
				null, addScriptButton);

			menuCommandManager.AddCommand (
				new MenuCommand ("AddMacro", OnAddMacro, OnUpdateAddGeneralAction),
				null, addMacroButton);

			menuCommandManager.AddCommand (
				new MenuCommand ("AddOverlay", OnAddOverlay, OnUpdateAddGeneralAction),
				null, addOverlayButton);
		}

		#endregion


		#region Menu commans callbacks

		/// <summary>
		/// These callbacks only delegate to the action list control; whether they can run is
		/// decided by the matching update handlers below.
		/// </summary>
		private void OnAddDelay (MenuCommand command)
		{
			actionListControl.AddDelayAction ();
		}

		private void OnAddSound (MenuCommand command)
		{
			actionListControl.AddSoundAction ();
		}

		private void OnAddJump (MenuCommand command)
		{
			actionListControl.AddJumpAction ();
		}

		private void OnAddRelay (MenuCommand command)
		{
			actionListControl.AddRelayAction ();
		}

		private void OnAddFunction (MenuCommand command)
		{
			actionListControl.AddFunctionAction ();
		}

		private void OnAddChannelMacro (MenuCommand command)
		{
			actionListControl.AddChannelMacroAction ();
		}

		private void OnAddPowerSense (MenuCommand command)
		{
			actionListControl.AddPowerSense ();
		}

		private void OnMoveUp (MenuCommand command)
		{
			actionListControl.MoveUp ();
		}

		private void OnMoveDown (MenuCommand command)
		{
			actionListControl.MoveDown ();
		}

		/// <summary>
		/// Delete goes through PerformDelete, the same path as the editor-level delete.
		/// </summary>
		private void OnDelete (MenuCommand command)
		{
			PerformDelete ();
		}

		/// <summary>
		/// Toggles script mode for the shown element. It does nothing while submit is false, and
		/// commits pending edits first so list state and script text are saved before the mode
		/// flips. Linked buttons toggle their hard key, or its related system activity key when
		/// punch-through. Controls are rebuilt only when the manager accepts the command; a refused
		/// one is disposed. Element types other than ButtonItem and HardKey leave the switch
		/// without effect.
		/// </summary>
		private void OnProntoScript (MenuCommand command)
		{
			if (!submit)
				return;

			CommitUnsavedWork ();

			switch (element.ElementType)
			{
				case ElementType.ButtonItem:
					Command prontoScriptCommand = null;
					ButtonItem button = element as ButtonItem;
					if (button.IsLinkedToHardKey)
					{
						HardKey hardKey = button.GetLinkedHardKey ();
						if (hardKey.PunchThrough)
						{
							hardKey = hardKey.GetRelatedSystemActivityHardKey ();
						}
						prontoScriptCommand = new HardKeyProntoScriptActiveCommand (hardKey);
					}
					else
					{
						prontoScriptCommand = 
							new ButtonProntoScriptActiveCommand (button);
					}

					if (commandManager.SubmitCommand (this, prontoScriptCommand))
					{
						DisplayRelevantControls();
					}
					else
					{
						prontoScriptCommand.Dispose ();
						prontoScriptCommand = null;
					}
					break;

				case ElementType.HardKey:
					HardKeyProntoScriptActiveCommand cmd = 
						new HardKeyProntoScriptActiveCommand (element as HardKey);
					if (commandManager.SubmitCommand (this, cmd))
					{
						DisplayRelevantControls ();
					}
					else
					{
						cmd.Dispose ();
						cmd = null;
					}
					break;
			}
		}

		private void OnAddMacro (MenuCommand command)
		{
			actionListControl.AddMacro ();
		}

		private void OnAddOverlay(MenuCommand command)
		{
			actionListControl.AddOverlay();
		}

		#endregion


		#region Menu commad update handlers

		/// <summary>
		/// A command is enabled only when the list is visible, enabled and reports power sense as
		/// possible; the move and delete handlers below follow the same three checks.
		/// </summary>
		private void OnUpdateAddPowerSense (MenuCommand command)
		{
			if (!actionListControl.Visible)
			{
				command.Enabled = false;
				return;
			}

			if (!actionListControl.Enabled)
			{
				command.Enabled = false;
				return;
			}

			if (!actionListControl.IsPowerSenseEnabled ())
			{
				command.Enabled = false;
				return;
			}

			command.Enabled = true;
		}

		private void OnUpdateMoveUp (MenuCommand command)
		{
			if (!actionListControl.Visible)
			{
				command.Enabled = false;
				return;
			}

			if (!actionListControl.Enabled)
			{
				command.Enabled = false;
				return;
			}

			if (!actionListControl.IsMoveUpEnabled ())
			{
				command.Enabled = false;
				return;
			}

			command.Enabled = true;
		}

		private void OnUpdateMoveDown (MenuCommand command)
		{
			if (!actionListControl.Visible)
			{
				command.Enabled = false;
				return;
			}

			if (!actionListControl.Enabled)
			{
				command.Enabled = false;
				return;
			}

			if (!actionListControl.IsMoveDownEnabled ())
			{
				command.Enabled = false;
				return;
			}

			command.Enabled = true;
		}

		private void OnUpdateDelete (MenuCommand command)
		{
			if (!actionListControl.Visible)
			{
				command.Enabled = false;
				return;
			}

			if (!actionListControl.Enabled)
			{
				command.Enabled = false;
				return;
			}

			if (!actionListControl.IsDeleteEnabled ())
			{
				command.Enabled = false;
				return;
			}

			command.Enabled = true;
		}

		/// <summary>
		/// The toggle is disabled with no element or for a punch-through hard key, and reads as
		/// checked exactly when the script box is visible. Outside Advanced view mode the box stays
		/// hidden, so the toggle reads unchecked even while script is active.
		/// </summary>
		private void OnUpdateProntoScript (MenuCommand command)
		{
			bool visible = true;

			if (element == null)
			{
				visible = false;
			}
			else if (element.ElementType == ElementType.HardKey)
			{
				visible = !(element as HardKey).PunchThrough;
			}

			command.Enabled = visible;

			command.Checked = scriptBox.Visible;
		}

		/// <summary>
		/// Unlike the handlers above, this one asks the list nothing further: any visible, enabled
		/// list accepts new actions.
		/// </summary>
		private void OnUpdateAddGeneralAction (MenuCommand command)
		{
			if (!actionListControl.Visible)
			{
				command.Enabled = false;
				return;
			}
			if (!actionListControl.Enabled)
			{
				command.Enabled = false;
				return;				
			}
			command.Enabled = true;
		}

		#endregion


		#region Event handlers

		/// <summary>
		/// Commits when focus leaves the script box, unless the page is setting its own controls.
		/// </summary>
		private void scriptBox_Leave(object sender, EventArgs e)
		{
			if (!submit)
				return;
			
			CommitUnsavedWork ();
		}

		/// <summary>
		/// Undo commits pending edits first, so unsaved script text becomes a command before the
		/// manager undoes the latest one; Redo runs without a commit. Operations are matched by the
		/// exact strings Undo and Redo.
		/// </summary>
		private void scriptBox_HandleUndoRedo(object sender, UndoRedoEventArgs e)
		{
			if (e.curOperation.Equals("Undo"))
			{
				CommitUnsavedWork();
				if (commandManager.CanUndo)
				{
					commandManager.Undo();
				}

			}
			else if (e.curOperation.Equals("Redo"))
			{
				if (commandManager.CanRedo)
				{
					commandManager.Redo();
				}
			}
		}

		/// <summary>
		/// Only elements implementing ICfProntoScriptElement can be written out; null and other
		/// elements are ignored.
		/// </summary>
		private void saveToFileButton_Click(object sender, System.EventArgs e)
		{
			if (element == null)
				return;

			ICfProntoScriptElement prontoScriptElement = element as ICfProntoScriptElement;
			
			if (prontoScriptElement == null)
				return;
			
			UtilityFunctions.WriteProntoScriptElementToFile (prontoScriptElement);
		}

		/// <summary>
		/// The reload is applied through the active solution's command manager rather than the
		/// commandManager field.
		/// </summary>
		private void reloadFromFileButton_Click(object sender, System.EventArgs e)
		{
			if (element == null)
				return;

			ICfProntoScriptElement prontoScriptElement = element as ICfProntoScriptElement;
			
			if (prontoScriptElement == null)
				return;
			
			UtilityFunctions.ReadProntoScriptElementFromFile (
				prontoScriptElement, 
				SolutionManager.Instance.ActiveSolution.ActiveCommandManager
				);
		}

		private void prontoscriptEditingHelpButton_Click(object sender, System.EventArgs e)
		{
			// show prontoscript help
			PropertiesPane.ShowProntoscriptEditingHelp();
		}

		/// <summary>
		/// Ctrl+A selects every action in the list.
		/// </summary>
		private void actionListControl_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Control && e.KeyCode == Keys.A)
			{
				actionListControl.SelectAllItems();
			}
		}

		#endregion


		public ActionPage ()
		{
		}

		/// <summary>
		/// Replaced by InitializeActionMenuCommands on first initialization.
		/// </summary>
		private MenuCommandManager menuCommandManager = new MenuCommandManager ();

		/// <summary>
		/// The element on display, or null after Reset; compared by reference so that refreshing
		/// with the same element is skipped.
		/// </summary>
		private Element element = null;
		private CommandManager commandManager = null;
		/// <summary>
		/// Null until InitializeControls runs; being non-null is what marks the controls as looked
		/// up.
		/// </summary>
		private ActionListControl actionListControl = null;
		private ToolStrip actionsToolStrip = null;
		private ToolStripButton addDelayButton = null;
		private ToolStripButton addSoundButton = null;
		private ToolStripButton addRelayButton = null;
		private ToolStripButton addJumpButton = null;
		private ToolStripButton addChannelButton = null;
		private ToolStripButton addFunctionButton = null;
		private ToolStripButton powersenseButton = null;
		private ToolStripButton moveupButton = null;
		private ToolStripButton movedownButton = null;
		private ToolStripButton deleteButton = null;
		private ToolStripButton addScriptButton = null;
		private ToolStripButton addMacroButton = null;
		private ToolStripButton addOverlayButton = null;
		private ProntoScriptTextBox scriptBox = null;
		private Button saveToFileButton = null;
		private Button reloadFromFileButton = null;
		private Button prontoscriptEditingHelpButton = null;
		private System.Windows.Forms.Label prontoScriptNotVisibleLabel = null;
		/// <summary>
		/// False while the page sets control contents itself; scriptBox_Leave and OnProntoScript
		/// check it so those updates are not submitted. It starts false, so nothing is submitted
		/// until DisplayRelevantControls with an element, or an attribute handler, first sets it.
		/// </summary>
		private bool submit = false;
	}
}
