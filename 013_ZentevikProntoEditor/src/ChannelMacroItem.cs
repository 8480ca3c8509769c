using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

using Zentevik.Pronto.Controls;

namespace Zentevik.Pronto.Editor {
    /// <summary>
    /// List row for a channel macro step: shows channel and device as text, and swaps in a channel
    /// text box and device combo while editing.
    /// </summary>
    public class ChannelMacroItem : ActionListControl.ActionListItem {
        private ChannelMacroAction action = null;
        private CommandManager commandManager = null;
        public override event EventHandler<KeyEventArgs> KeyDown;

        /// <summary>
        /// Parallel to deviceCombo.Items: entry i is the device shown at combo index i, so Save
        /// maps the selected index back through this list rather than matching display strings.
        /// </summary>
        private Collection<Device> devices = new Collection<Device>();

        public TextBox channelNumberText = new ChannelTextControl();
        public ComboBox deviceCombo = new ComboBox();

        public ChannelMacroItem(ChannelMacroAction action, MultiImageListView.MultiImageListViewItem owner)
			: base(owner) {

            this.action = action;
            owner.Tag = this.action;
            commandManager = SolutionManager.Instance.ActiveProject.CommandManager;

            // Setup the controls
            channelNumberText.Size = new Size(35, 15);
            deviceCombo.Size = new Size(175, 15);
            channelNumberText.KeyDown += new KeyEventHandler(channelNumberText_KeyDown);
            channelNumberText.KeyPress += new KeyPressEventHandler(channelNumberText_KeyPress);
            deviceCombo.KeyDown += new KeyEventHandler(deviceCombo_KeyDown);
            deviceCombo.DropDownStyle = ComboBoxStyle.DropDownList;

            // Are we configuring virgin member?
            if (action == null) {
                return;
            }

            InitializeDisplayString();
            ImageIndex = 5;

            // Wire up with the action
            action.ElementStateChanged += new EventHandler<ElementEventArgs>(action_ElementStateChanged);
            action.ChannelMacroChanged += new EventHandler<ChannelMacroAttributeChangeEventArgs>(action_ChannelMacroChanged);
        }

        #region IEditable Members

        public override Action Action {
            get { return action; }
        }

        public override Control[] Edit() {
            // Locate the controls over the item
            channelNumberText.Location = new Point(75, owner.Position.Y - 1);
            deviceCombo.Location = new Point(125, owner.Position.Y - 1);

            // Set the edit state
            editingmode = true;

            // Populate the controls with data
            PopulateControls();

            // Update the display name
            Text = Program.RM.GetString("ChannelMacroEditingFormat");

            // Return the edit controls
            return new Control[] { channelNumberText, deviceCombo };
        }

        public override void Save(bool issueCommand) {
            // Clear the edit state
            editingmode = false;

            // Are we saving a new action?
            if (action == null) {
                return;
            }

            // Make sure the data is clean
            channelNumberText.Text = channelNumberText.Text.Trim();
            // An empty channel or no selected device is treated as abandoning the edit rather than
            // saving blanks.
            if (string.IsNullOrEmpty(channelNumberText.Text) || deviceCombo.SelectedIndex < 0) {
                Cancel();
                return;
            }

            // Don't take any action if the data hasn't changed
            Device device = devices[deviceCombo.SelectedIndex];
            // Device is compared by reference, so an equal-looking but different instance counts
            // as a change.
            if (channelNumberText.Text == action.Channel && device == action.Device) {
                Cancel();
                return;
            }

            // Do we need to submit a command
            if (issueCommand) {
                ChannelMacroActionCommand command = new ChannelMacroActionCommand(action, channelNumberText.Text, device);
                // When submission fails no change event arrives, so the row text is refreshed here
                // to drop the editing caption.
                if (!commandManager.SubmitCommand(this, command)) {
                    InitializeDisplayString();
                }
            }
            else {
                action.Channel = channelNumberText.Text;
                action.Device = device;
                InitializeDisplayString();
            }
        }

        public override void Cancel() {
            // Clear the edit state
            editingmode = false;

            // Update the display name
            InitializeDisplayString();
        }

        /// <summary>
        /// Must run while action is still set: it detaches the handlers first, then drops the
        /// reference.
        /// </summary>
        public override void Clear() {
            // Clear the device list
            devices.Clear();

            // Detach from the controls
            action.ElementStateChanged -= new EventHandler<ElementEventArgs>(action_ElementStateChanged);
            action.ChannelMacroChanged -= new EventHandler<ChannelMacroAttributeChangeEventArgs>(action_ChannelMacroChanged);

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

            string deviceDisplay = Program.RM.GetString("NoneSelected");
            if (action.Device != null) {
                deviceDisplay = action.Device.DisplayString();
            }
            Text = string.Format(Program.RM.GetString("ChannelMacroFormat"), action.Channel, deviceDisplay);

            // Update the status display
            if (action.Valid || editingmode) {
                owner.ImageIndex = -1;
            }
            else {
                owner.ImageIndex = 10;
            }
            owner.ListView.Invalidate(owner.Bounds);
            owner.ToolTipText = action.ValidityReason;
        }

        private void PopulateControls() {
            deviceCombo.Items.Clear();
            devices.Clear();

            if (action == null) {    // Are we configuring virgin member?
                channelNumberText.Text = string.Empty;
                return;
            }

            channelNumberText.Text = action.Channel;

            //fill combo box with values from database
            devices = action.DataManager.GetDevices();

            //Adjust device combo width to longest string
            int deviceNameIndex = 0;
            String longestDeviceNameString = null;

            // Prevent Device Combo to select wrong device when a device in database
            // is entered twice with the same name, during device import or by editing 
            // naming string in device detail view.
            for (int i = 0; i < devices.Count; i++) {
                Device dev = devices[i];
                string deviceString = dev.DisplayString();
                deviceCombo.Items.Add(deviceString);
                if (longestDeviceNameString == null || longestDeviceNameString.Length < deviceString.Length) {
                    longestDeviceNameString = deviceString;
                }
                // Matching by reference keeps duplicate display names from selecting the wrong
                // device; with no match index 0 is chosen.
                if (dev == action.Device) {
                    deviceNameIndex = i;
                }
            }

            if (longestDeviceNameString != null) {
                Graphics g = deviceCombo.CreateGraphics();
                SizeF sf = g.MeasureString(longestDeviceNameString, deviceCombo.Font);
                // Only the dropdown list is widened; the closed combo keeps its fixed 175 width.
                deviceCombo.DropDownWidth = (int)sf.Width;
                g.Dispose();
            }

            // Select the device if there is at least one item in the list
            if (deviceCombo.Items.Count > 0) {
                deviceCombo.SelectedIndex = deviceNameIndex;
            }
        }
		#endregion

		#region Event Handler
        private void deviceCombo_KeyDown(object sender, KeyEventArgs e) {
			if (KeyDown != null) {
				KeyDown(this, e);
			}
		}
		private void channelNumberText_KeyDown(object sender, KeyEventArgs e) {
			if (KeyDown != null) {
				KeyDown(this, e);
			}
		}
		private void channelNumberText_KeyPress(object sender, KeyPressEventArgs e) {
			// Only digits, '.', '-' and control keys reach the box, so Backspace and clipboard
			// shortcuts still work.
			if (!char.IsControl(e.KeyChar) && // Allow all control characters
				!char.IsDigit(e.KeyChar) &&	  // Allow all digits
				e.KeyChar != '.' &&			  // Allow '.' character
				e.KeyChar != '-' ) {		  // Allow '-' character
				e.Handled = true;
			}
		}
        private void action_ChannelMacroChanged(object sender, ChannelMacroAttributeChangeEventArgs e) {
            // Redraws only for channel or device changes, which covers undo and redo made through
            // commands.
            if (e.ChannelChanged || e.DeviceChanged) {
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
