/*
 * Shows and edits one delay action as a row in the action list, displaying the stored delay in
 * seconds and editing it through a numeric up-down control. The constructor bounds the control and
 * subscribes to the action's events. Edit converts the delay into the control, and Save reads the
 * control back, either submitting a command or writing the action directly.
 * InitializeDisplayString rebuilds the row text and status marker, and the action's change events
 * call it again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;

namespace Zentevik.Pronto.Editor {
    internal class DelayItem : ActionListControl.ActionListItem {
        private DelayAction action = null;
        private CommandManager commandManager = null;
        public override event EventHandler<KeyEventArgs> KeyDown;

        public NumericUpDownControl delayControl = new NumericUpDownControl();

		/// <summary>
		/// Raises TabKeyPressed instead of running the default Tab handling, so the owning item
		/// decides what Tab does.
		/// </summary>
		public class NumericUpDownControl : NumericUpDown {
            public NumericUpDownControl() : base() {
            }

			public event EventHandler<EventArgs> TabKeyPressed;
			protected void OnTabKeyPressed(EventArgs e) {
				if (TabKeyPressed != null) {
					TabKeyPressed(this, e);
				}
			}

			protected override bool ProcessTabKey(bool forward) {
				OnTabKeyPressed(new EventArgs());

				// Supress default handling for Tab key
				return(false);
			}
		}

        public DelayItem(DelayAction action, MultiImageListView.MultiImageListViewItem owner, bool inEditMode)
			: base(owner) {

			this.action = action;
            owner.Tag = this.action;
			commandManager = SolutionManager.Instance.ActiveProject.CommandManager;

            // Setup the controls
				delayControl.DecimalPlaces = 2;
            // The control accepts 0.01 to 32 seconds with two decimals, and each spin step is half
            // the minimum: 0.01 / 2 = 0.005.
            delayControl.Minimum = Convert.ToDecimal(0.01M);
            delayControl.Maximum = Convert.ToDecimal(32);
            delayControl.Increment = delayControl.Minimum / 2;
            delayControl.Size = new Size(50, 15);
			delayControl.TabKeyPressed += new EventHandler<EventArgs>(delayControl_TabKeyPressed);
            delayControl.KeyDown += new KeyEventHandler(delayControl_KeyDown);
            delayControl.ValueChanged += new EventHandler(delayControl_ValueChanged);

            // Are we configuring virgin member?
            if (action == null) {
                return;
            }

            // Editing mode is taken from the caller only when there is an action; a null action
            // keeps the base setting.
            editingmode = inEditMode;

            InitializeDisplayString();
            ImageIndex = 0;

			// Wire up with the action
			action.ElementStateChanged += new EventHandler<ElementEventArgs>(action_ElementStateChanged);
			action.DelayActionChanged += new EventHandler<DelayActionAttributeChangeEventArgs>(action_DelayActionChanged);
		}

		#region IEditable Members
		public override Action Action {
			get { return action; }
		}
		public override Control[] Edit() {
			// Locate the controls over the item
			delayControl.Location = new Point(75, owner.Position.Y - 1);

			// Set the edit state
            editingmode = true;

            // Delay is divided by 1000 and then clamped to the control's bounds, so 1500 becomes
            // 1.5 and 0 becomes 0.01. With no action, the control keeps its current value.
            decimal value = action != null ? Convert.ToDecimal(action.Delay / 1000M) : delayControl.Value;
            if (value < delayControl.Minimum) {
                value = delayControl.Minimum;
            }
            if (value > delayControl.Maximum) {
                value = delayControl.Maximum;               
            }
            delayControl.Value = value;
 
			// make sure some text is shown.
			if (delayControl.Text.Length == 0) {
				delayControl.Text = delayControl.Value.ToString(CultureInfo.CurrentCulture);
			}
			
			// Update the display name
			Text = Program.RM.GetString("DelayEditingFormat");

			// Return the edit controls
			return new Control[] { delayControl };
		}
		public override void Save(bool issueCommand) {
			// Clear the edit state
            editingmode = false;

			// Are we saving a new action?
			if (action == null) {
				return;
			}

            // Make sure the data is clean
            decimal value;
            // Text is parsed rather than Value, so typed text that has not been committed yet is
            // still checked. Text that does not parse cancels the edit.
            if (!Decimal.TryParse(delayControl.Text, out value)) {
                Cancel();
                return;
            }
            if (value < delayControl.Minimum) {
                delayControl.Value = delayControl.Minimum;
            }
            if (value > delayControl.Maximum) {
                delayControl.Value = delayControl.Maximum;
            }

			// Don't take any action if the data hasn't changed
			uint newDelay = Convert.ToUInt32(delayControl.Value * 1000);
			if (newDelay == action.Delay) {
				Cancel();
				return;
			}

            // Do we need to submit a command
            if (issueCommand) {
                DelayActionCommand command = new DelayActionCommand(action, newDelay);
                // When the submit returns false, the row text is rebuilt so the editing caption is
                // replaced.
                if (!commandManager.SubmitCommand(this, command)) {
                    InitializeDisplayString();
                }
            }
            else {
                action.Delay = newDelay;
                InitializeDisplayString();
            }

        	// The new delay is written to the configuration whenever it differs from the old one,
        	// whether or not a command was used.
        	AppConfiguration.SetValue("LastSelectedDelay-DelayAction", newDelay.ToString(CultureInfo.CurrentCulture));
        }
		public override void Cancel() {
			// Clear the edit state
			editingmode = false;

			// Update the display name
			InitializeDisplayString();
		}
		/// <summary>
		/// This requires a non-null action, because it unsubscribes the handlers that the
		/// constructor attached.
		/// </summary>
		public override void Clear() {
			// Detach from the controls
			action.ElementStateChanged -= new EventHandler<ElementEventArgs>(action_ElementStateChanged);
			action.DelayActionChanged -= new EventHandler<DelayActionAttributeChangeEventArgs>(action_DelayActionChanged);
  
			// Clear local variables
			action = null;
			image = null;

			// Reset the edit state
			editingmode = false;
		}
		#endregion

		#region Private
		private void InitializeDisplayString() {
			if (action == null) {    // Are we configuring virgin member?
				return;
			}

            decimal value = Convert.ToDecimal(action.Delay / 1000M);
			// The delay is shown in seconds with two decimals in the current culture, so 1500
			// becomes 1.50 in a culture that uses a dot.
			Text = string.Format(Program.RM.GetString("DelayFormat"), String.Format(CultureInfo.CurrentCulture, "{0:f2}", value));

			// Update the status display
            if (action.Valid || editingmode) {
				// The marker is cleared while editing or when the action is valid. Otherwise it is
				// set to 10, and the tooltip carries the validity reason.
				owner.ImageIndex = -1;
			}
			else {
				owner.ImageIndex = 10;
			}
			owner.ListView.Invalidate(owner.Bounds);
			owner.ToolTipText = action.ValidityReason;
		}
		#endregion

		#region Event Handler
		/// <summary>
		/// Focus moves back to the list view, and then "~" (Enter in SendKeys syntax) is sent, so
		/// Tab ends the edit the same way Return does.
		/// </summary>
		private void delayControl_TabKeyPressed(object sender, EventArgs e) {
			if (owner != null && owner.ListView != null) {
				owner.ListView.Select();
			}
			SendKeys.Send("~");
		}
		private void delayControl_KeyDown(object sender, KeyEventArgs e) {
			if (KeyDown != null) {
				KeyDown(this, e);
        // Return and Escape return focus to the list view only when KeyDown has at least one
        // subscriber.
        if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape) {
          if (owner != null && owner.ListView != null) {
					  owner.ListView.Select();
				  }
        }
			}

      	if (e.KeyValue == 109 || e.KeyValue == 189) {  //tfs 309660 '-' not allowed.
      		e.Handled = true;
      		e.SuppressKeyPress = true;
      	}
		}
        /// <summary>
        /// Validating on each value change keeps the control's text and Value in step.
        /// </summary>
        private void delayControl_ValueChanged(object sender, EventArgs e) {
            delayControl.Validate();
        }
        private void action_DelayActionChanged(object sender, DelayActionAttributeChangeEventArgs e) {
			if (e.DelayChanged) {
				InitializeDisplayString();
			}
		}
		private void action_ElementStateChanged(object sender, ElementEventArgs e) {
			// Update the display
			if (e.Parent || e.ParentState || e.Valid) {
				InitializeDisplayString();
			}
		}
		#endregion
	}
}
