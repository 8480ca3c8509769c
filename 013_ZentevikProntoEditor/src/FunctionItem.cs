using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;

namespace Zentevik.Pronto.Editor {
	/// <summary>
	/// List row for a device function step: picks a device, then one of that device's functions.
	/// </summary>
	internal class FunctionItem : ActionListControl.ActionListItem {
        private FunctionAction action = null;
        private CommandManager commandManager = null;
        public override event EventHandler<KeyEventArgs> KeyDown;

		/// <summary>
		/// Index-aligned with functionCombo.Items and rebuilt whenever the selected device changes.
		/// </summary>
		private Collection<Function> functions = new Collection<Function>();
		private Collection<Device> devices = new Collection<Device>();
       
        public ComboBox functionCombo = new ComboBox();
        public ComboBox deviceCombo = new ComboBox();

        public FunctionItem(FunctionAction action, MultiImageListView.MultiImageListViewItem owner, bool inEditMode)
			: base(owner) {

			this.action = action;
            owner.Tag = this.action;
			commandManager = SolutionManager.Instance.ActiveProject.CommandManager;

			// Setup the controls
            functionCombo.Size = new Size(85, 15);
            deviceCombo.Size = new Size(150, 15);
            functionCombo.KeyDown += new KeyEventHandler(functionName_KeyDown);
            deviceCombo.KeyDown += new KeyEventHandler(functionDevice_KeyDown);
            // The device combo drives the function list, so selecting a device in PopulateControls
            // also fills functionCombo.
            deviceCombo.SelectedIndexChanged += new EventHandler(functionDevice_SelectedIndexChanged);
            functionCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            deviceCombo.DropDownStyle = ComboBoxStyle.DropDownList;

            // Are we configuring virgin member?
            if (action == null) {
                return;
            }

            editingmode = inEditMode;

            InitializeDisplayString();

			// Wire up with the action
			action.ElementStateChanged += new EventHandler<ElementEventArgs>(action_ElementStateChanged);
			action.FunctionActionChanged += new EventHandler<FunctionActionAttributeChangeEventArgs>(action_FunctionActionChanged);

            // Listening to the function's rename keeps the shown name current.
            if (action.Function != null) {
				 action.Function.NameChanged += new EventHandler<FunctionNameEventArgs>(Function_NameChanged);
			}
		}

        #region IEditable Members
        public override Action Action {
			get { return action; }
		}
		public override Control[] Edit() {
			// Locate the controls over the item
			functionCombo.Location = new Point(93, owner.Position.Y - 1);
			deviceCombo.Location = new Point(197, owner.Position.Y - 1);

			// Set the edit state
            editingmode = true;

			// Populate the controls with data
			PopulateControls();

			// Update the display name
			Text = Program.RM.GetString("FunctionEditingFormat");

			// Return the edit controls
			return new Control[] { functionCombo, deviceCombo };
		}
		public override void Save(bool issueCommand) {
			// Clear the edit state
			editingmode = false;
			
			// Are we saving a new action?
			if (action == null) {
				return;
			}

			// Make sure the data is clean
			if (functionCombo.SelectedIndex < 0 || deviceCombo.SelectedIndex < 0) {
				Cancel();
				return;
			}

			// Don't take any action if the data hasn't changed
			Device device = devices[deviceCombo.SelectedIndex];
			Function function = functions[functionCombo.SelectedIndex];
			if (device == action.Device && function == action.Function) {
				Cancel();
				return;
			}

			// Do we need to submit a command
			if (issueCommand) {
				FunctionActionCommand command = new FunctionActionCommand(action, device, function);
				if (!commandManager.SubmitCommand(this, command)) {
                    InitializeDisplayString();
                }
			}
			else {
				action.Device = device;
				action.Function = function;
                InitializeDisplayString();
			}

			// The function and it's device may have changed after the edit. We need to update our
			// registration for the NameChanged event
			if (action != null && action.Function != null) {
				action.Function.NameChanged += new EventHandler<FunctionNameEventArgs>(Function_NameChanged);
			}
            if (device != null ) {
                // Remembers the last choice through the device's ToString and the function name.
                AppConfiguration.SetValue("LastSelectedDevice-FunctionAction", device.ToString());
            }
            if (function != null) {
                AppConfiguration.SetValue("LastSelectedFunction-FunctionAction", function.Name);
            }
		}
		public override void Cancel() {
			// Clear the edit state
			editingmode = false;

			// Update the display name
			InitializeDisplayString();
		}
		public override void Clear() {
			// Clear the device list
            functions.Clear();
            devices.Clear();

			// Detach from the controls
			action.ElementStateChanged -= new EventHandler<ElementEventArgs>(action_ElementStateChanged);
			action.FunctionActionChanged -= new EventHandler<FunctionActionAttributeChangeEventArgs>(action_FunctionActionChanged);
			if (action.Function != null) {
				action.Function.NameChanged -= new EventHandler<FunctionNameEventArgs>(Function_NameChanged);
			}
			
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
			string functionDisplay = Program.RM.GetString("NoneSelected");
			if (action.Device != null) {
				deviceDisplay = action.Device.DisplayString();
			}
			if (action.Function != null) {
				functionDisplay = action.Function.Name;
			}
			Text = string.Format(Program.RM.GetString("FunctionFormat"), functionDisplay, deviceDisplay);

            // Update the image
			if (action.UsesPowerSense) {
				ImageIndex = 4;
			}
            else if (action.Device == null) {
                ImageIndex = 6;
            }
            else {
                switch (action.Device.ControlType) {
                    case DeviceControlType.IR: {
                        // Companion function
                        ImageIndex = 6;
                        break;
                    }
                    case DeviceControlType.Serial: {
                        // Intelligent function
                        ImageIndex = 7;
                        break;
                    }
                }
            }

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
            functionCombo.Items.Clear();
            deviceCombo.Items.Clear();
            functions.Clear();
            devices.Clear();
            
            // Devices are matched by reference so duplicate display names still select the right
            // one.
            devices = action.DataManager.GetDevices();
            int deviceNameIndex = 0;
            String longestDeviceNameString=null;

            // Prevent Device Combo to select wrong device when a device in database
            // is entered twice with the same name, during device import or by editing 
            // naming string in device detail view.
            for (Int32 i = 0; i<devices.Count; i++) {
                Device device = devices[i];
                string deviceString = device.DisplayString();
                deviceCombo.Items.Add(deviceString);
                if (longestDeviceNameString == null || longestDeviceNameString.Length < deviceString.Length ) {
                    longestDeviceNameString = deviceString;
                }
                if (device == action.Device) {
                    deviceNameIndex = i;
                }
            }

            if (longestDeviceNameString != null) {
                // resize device dropdown to longest device
                Graphics g = deviceCombo.CreateGraphics();
                SizeF sf = g.MeasureString(longestDeviceNameString, deviceCombo.Font);
                deviceCombo.DropDownWidth = (int)sf.Width;
                g.Dispose();
            }

            // Select the device if there is at least one item in the list
            if (deviceCombo.Items.Count > 0) {
                deviceCombo.SelectedIndex = deviceNameIndex;
            }

            // Update the image
			if (action.UsesPowerSense) {
				ImageIndex = 4;
			}
            else if (deviceCombo.SelectedIndex < 0) {
                ImageIndex = 6;
            }
            else {
                switch (devices[deviceCombo.SelectedIndex].ControlType) {
                    case DeviceControlType.IR: {
                        // Companion function
                        ImageIndex = 6;
                        break;
                    }
                    case DeviceControlType.Serial: {
                        // Intelligent function
                        ImageIndex = 7;
                        break;
                    }
                }
            }
        }
		#endregion

		#region Event Handler
		private void functionDevice_SelectedIndexChanged(object sender, EventArgs e) {
			// Clear the data so there aren't duplication of entries
            functionCombo.Items.Clear();
			functions.Clear();

			// Get the device functions
			Device device = devices[deviceCombo.SelectedIndex];
			functions = device.GetFunctions();

			// Populate the combo box
            int selectedFunction = -1;
            string longestFunctionString = null;
			for (int i=0; i<functions.Count; i++) {
				Function function = functions[i];
                functionCombo.Items.Add(function.Name);
				if (longestFunctionString == null || longestFunctionString.Length < function.Name.Length) {
                    longestFunctionString = function.Name;
				}

				// An exact instance match is preferred over the name search below.
				if (function == action.Function) {
					selectedFunction = i;
				}
			}

			// Resize the dropdown width so that it fits all the functions
			if (longestFunctionString != null) {
                Graphics g = functionCombo.CreateGraphics();
                SizeF sf = g.MeasureString(longestFunctionString, functionCombo.Font);
                // Adds scrollbar width so the longest name is not hidden by the list's scrollbar.
                functionCombo.DropDownWidth = (int)sf.Width + SystemInformation.VerticalScrollBarWidth;
                functionCombo.DropDownHeight = 250;
                g.Dispose();
			}

			// Try to select the function
            if (functionCombo.Items.Count <= 0) {
				return;
			}
			if (selectedFunction >= 0) {
                functionCombo.SelectedIndex = selectedFunction;
				return;
			}

			// If the function doesn't exist in the device, then we try to show the intention
			selectedFunction = 0;
			if (action.Function != null) {

				for (int i=0; i<functions.Count; i++) {
					if (string.Compare(functions[i].Name, action.Function.Name, true) == 0) {
						selectedFunction = i;
						break;
					}
				}
			}
            functionCombo.SelectedIndex = selectedFunction;
		}
		private void functionName_KeyDown(object sender, KeyEventArgs e) {
			if (KeyDown != null) {
				KeyDown(this, e);
			}
		}
		private void functionDevice_KeyDown(object sender, KeyEventArgs e) {
			if (KeyDown != null) {
				KeyDown(this, e);
			}
		}
		private void action_FunctionActionChanged(object sender, FunctionActionAttributeChangeEventArgs e) {
			if (e.DeviceChanged || e.FunctionChanged || e.PowerSensingChanged) {
				InitializeDisplayString();
			}
		}
		private void action_ElementStateChanged(object sender, ElementEventArgs e) {
			// Update the display
			if (e.Parent || e.ParentState || e.Valid) {
				InitializeDisplayString();
			}
		}
		private void Function_NameChanged(object sender, FunctionNameEventArgs e) {
			if (e.NameChanged) {
                InitializeDisplayString();
			}
		}
		#endregion
	}
}
