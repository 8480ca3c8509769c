/*
 * Runs a fixed-size dialog where the user picks a device and one of its functions, and can add a
 * power sense condition: a port on that device's extender, whether it must be on or off, and a
 * delay. The constructor fills the device list from the DataManager. Choosing a device rebuilds
 * the function list, keeping a function with the same name, and rebuilds the port list from the
 * device's extender, keeping only power sense ports. Every selection change re-checks whether OK
 * may be enabled. Set Device before Function, because a device change rebuilds the function list.
 */
namespace Zentevik.Pronto.Editor {
	using System;
	using System.Text;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Collections.ObjectModel;
	///////////////////////////////////////////////////////////////////////////////
	public class AddPowerSense : Form {
		private DataManager dataManager;
		private System.ComponentModel.IContainer components;
		private GroupBox grpCondition;
		private System.Windows.Forms.Label lblExtender;
		private System.Windows.Forms.Label lblPort;
		private RadioButton btnOff;
		private RadioButton btnOn;
		private System.Windows.Forms.Label lblIs;
		private ComboBox cboPorts;
		private Button btnCancel;
		private Button btnOK;
		private GroupBox grpFunction;
		private System.Windows.Forms.Label lblFunction;
		private System.Windows.Forms.Label lblDevice;
		private ComboBox cboFunctions;
		private ComboBox cboDevices;
		private GroupBox grpDelay;
		private System.Windows.Forms.Label lblRange;
		private System.Windows.Forms.Label lblSec;
		private NumericUpDown numericDelay;
		private System.Windows.Forms.Label lblDelay;
		private TextBox txtExtender;
		private CheckBox chkPowerSense;
		/// <summary>
		/// Entry i of devices is shown as combo item i + 1, because item 0 is the "SelectOne"
		/// placeholder; functions uses the same offset, but ports matches cboPorts index for index
		/// with no placeholder.
		/// </summary>
		private Collection<Device> devices = new Collection<Device>();
		private Collection<Function> functions = new Collection<Function>();
		private Collection<ExtenderPort> ports = new Collection<ExtenderPort>();
		///////////////////////////////////////////////////////////////////////////
		public AddPowerSense(DataManager manager) {
			// With a null manager the device combo stays empty, so Device, Function and Extender
			// all read null and OK stays disabled.
			InitializeComponent();
			this.dataManager = manager;
			if (this.dataManager != null) {
				this.PopulateControls();
			}
		}
		///////////////////////////////////////////////////////////////////////////
		public Device Device {
			get {
				// Index 0 is the placeholder and counts as no selection; for example,
				// SelectedIndex 3 maps to devices[2].
				if (this.cboDevices.SelectedIndex <= 0 ||
						this.cboDevices.Items.Count <= 0){
					return null;
				}
				return this.devices[this.cboDevices.SelectedIndex - 1];
			}
			set {
				this.SetDevice(value);
			}
		}
		///////////////////////////////////////////////////////////////////////////
		public Function Function {
			get {
				if (this.cboFunctions.SelectedIndex <= 0 ||
					this.cboFunctions.Items.Count <= 0) {
					return null;
				}
				return this.functions[this.cboFunctions.SelectedIndex - 1];
			}
			set {
				this.SetFunction(value);
			}
		}
		///////////////////////////////////////////////////////////////////////////
		public Extender Extender {
			get {
				if (this.Device == null) {
					return null;
				}
				return this.Device.Extender;
			}
		}
		///////////////////////////////////////////////////////////////////////////
		public ExtenderPort Port {
			get {
				if (this.cboPorts.SelectedIndex < 0 ||
						this.cboPorts.Items.Count <= 0) {
					// Returns a fresh ExtenderPort instead of null when nothing is selected, so
					// EnableDisableOk can read Port.Type without a null check.
					return new ExtenderPort();
				}
				return this.ports[this.cboPorts.SelectedIndex];
			}
			set {
				this.SetPort(value);
			}
		}
		///////////////////////////////////////////////////////////////////////////
		public bool UsesPowerSense {
			get {
				return this.chkPowerSense.Checked;
			}
			set {
				this.chkPowerSense.Checked = value;
			}
		}
		///////////////////////////////////////////////////////////////////////////
		public bool PortOn {
			get {
				return this.btnOn.Checked;
			}
			set {
				// Sets both radio buttons, but the getter reads only btnOn.
				this.btnOn.Checked = value;
				this.btnOff.Checked = !value;
			}
		}
		///////////////////////////////////////////////////////////////////////////
		public decimal Delay {
			get {
				return this.numericDelay.Value;
			}
			set {
				// NumericUpDown.Value throws outside Minimum..Maximum, so the value is clamped
				// first; for example, 40 becomes Maximum.
				if (value < numericDelay.Minimum) {
					value = numericDelay.Minimum;
				}
				if (value > numericDelay.Maximum) {
					value = numericDelay.Maximum;
				}
				this.numericDelay.Value = value;
			}
		}
		///////////////////////////////////////////////////////////////////////////
		private void PopulateControls() {
			cboDevices.Items.Clear();
			devices.Clear();
			// The placeholder is added before the devices, which is why the getters and SetDevice
			// shift indices by one.
			cboDevices.Items.Add(Program.RM.GetString("SelectOne"));
			devices = dataManager.GetDevices();
			String s = null;
			String name;
			foreach (Device device in devices) {
				name = device.DisplayString();
				cboDevices.Items.Add(name);
				// Keeps the longest name by character count, then measures it in pixels to widen
				// the drop-down.
				if (s == null || s.Length < name.Length) {
					s = name;
				}
			}
			if (s != null) {
				Graphics g = this.cboDevices.CreateGraphics();
				SizeF sizeF = g.MeasureString(s, this.cboDevices.Font);
				this.cboDevices.DropDownWidth = (int)sizeF.Width;
				g.Dispose();
			}
			// Selecting the placeholder raises cboDevices_SelectedIndexChanged, which loads an
			// empty function list and clears the extender and ports.
			this.cboDevices.SelectedIndex = 0;
		}
		///////////////////////////////////////////////////////////////////////////
		private void EnableDisableOk() {
			// OK needs a device and a function; with power sense checked it also needs an
			// Advanced-model extender and a selected port of PowerSense type.
			bool enabled = true;
			if (this.Device == null) {
				enabled = false;
			}
			if (this.Function == null) {
				enabled = false;
			}
			if (this.UsesPowerSense) {
				if (this.Extender == null) {
					enabled = false;
				}
				else if (this.Extender.Model != ExtenderModel.Advanced) {
					enabled = false;
				}
				if (this.Port.Type != PortType.PowerSense) {
					enabled = false;
				}
			}
			this.btnOK.Enabled = enabled;
		}
		///////////////////////////////////////////////////////////////////////////
		private void SetDevice(Device selection) {
			// The +1 maps a collection position to a combo index; a device not in the list gives
			// IndexOf -1, so index 0, and the current selection is left as is.
			int index = this.devices.IndexOf(selection)+1;
			if (index <= 0) {
				return;
			}
			// Skips the assignment when the device is already shown, so the functions and ports
			// are not rebuilt.
			if (index == cboDevices.SelectedIndex) {
				return;
			}
			cboDevices.SelectedIndex = index;
		}
		///////////////////////////////////////////////////////////////////////////
		private void SetFunction(Function selection) {
			if (selection == null) {
				cboFunctions.SelectedIndex = 0;
				return;
			}
			// A match by reference is used only when its index is above 0; otherwise the
			// case-insensitive name search below picks the first function whose name matches.
			int index = functions.IndexOf(selection);
			if (index > 0) {
				cboFunctions.SelectedIndex = index + 1;
				return;
			}
			index = 0;  // default to "Select One" if no match is found
			// For example, "power" matches "Power" at i = 2, which selects combo item 3.
			for (int i = 0; i < functions.Count; i++) {
				if (String.Compare(functions[i].Name, selection.Name, true) == 0) {
					index = i + 1;
					break;
				}
			}
			cboFunctions.SelectedIndex = index;
		}
		///////////////////////////////////////////////////////////////////////////
		private void SetExtender(Extender extender) {
			// Reads the port before the list is cleared, so a power sense port with the same type
			// and number on the new extender stays selected.
			ExtenderPort port = this.Port;  // in case transition between extenders
			if (extender == null) {
				txtExtender.Text = String.Empty;
			}
			else {
				txtExtender.Text = extender.Name;
			}
			// cboPorts and ports are rebuilt together so their indices stay aligned.
			this.cboPorts.Items.Clear();
			this.ports.Clear();
			if (extender != null) {
				Collection<ExtenderPort> allExtenderPorts = extender.GetPorts();
				for (int i=0; i<allExtenderPorts.Count; i++) {
					if (allExtenderPorts[i].Type == PortType.PowerSense) {
						this.cboPorts.Items.Add(allExtenderPorts[i].ToString());
						this.ports.Add(allExtenderPorts[i]);
					}
				}
			}
			// Port choice falls back in this order: the previous port, then the first power sense
			// port, then no selection.
			if (port.Type == PortType.PowerSense) {
				this.SetPort(port);
			}
			else if (this.ports.Count > 0) {
				this.SetPort(ports[0]);
			}
			else {
				this.cboPorts.SelectedIndex = -1;
			}
		}
		///////////////////////////////////////////////////////////////////////////
		private void SetPort(ExtenderPort selection) {
			// Starts from the current index, so a port with no match leaves the selection
			// unchanged; if several match, the last one wins.
			int index = this.cboPorts.SelectedIndex;
			for (int i=0; i<ports.Count; i++) {
				if (ports[i].Type == selection.Type && ports[i].Number == selection.Number) {
					index = i;
				}
			}
			if (index == this.cboPorts.SelectedIndex) {
				return;
			}
			cboPorts.SelectedIndex = index;
		}
		///////////////////////////////////////////////////////////////////////////
		private void cboDevices_SelectedIndexChanged(object sender, EventArgs e) {
			// Read before the function list is replaced, because the Function getter indexes into
			// functions.
			Function prevFunction = this.Function;
			Device device = this.Device;
			functions.Clear();
			if (device != null) {
				functions = device.GetFunctions();
			}
			cboFunctions.Items.Clear();
			cboFunctions.Items.Add(Program.RM.GetString("SelectOne"));
			Function func = null;
			int ndx = 0;
			for (int i=0; i<functions.Count; i++) {
				func = functions[i];
				cboFunctions.Items.Add(func.Name);
				// A function whose name matches the previous one, ignoring case, stays selected
				// when the device changes; if none matches, the placeholder is chosen.
				if (prevFunction != null && prevFunction.Name.ToLower().CompareTo(func.Name.ToLower()) == 0) {
						ndx = i + 1;
				}
			}
			cboFunctions.SelectedIndex = ndx;
			prevFunction = null;
			if (device == null) {
				SetExtender(null);
			}
			else {
				SetExtender(device.Extender);
			}
			// Runs after SetExtender, because Extender and Port only match the new device at that
			// point.
			this.EnableDisableOk();
		}
		///////////////////////////////////////////////////////////////////////////
		private void cboFunctions_SelectedIndexChanged(object sender, EventArgs e) {
			this.EnableDisableOk();
		}
		///////////////////////////////////////////////////////////////////////////
		private void chkPowerSense_CheckedChanged(object sender, EventArgs e) {
			// The port, on/off and delay controls are usable only while the condition is enabled;
			// the checkbox starts checked, so they start enabled.
			this.btnOff.Enabled = this.chkPowerSense.Checked;
			this.btnOn.Enabled = this.chkPowerSense.Checked;
			this.cboPorts.Enabled = this.chkPowerSense.Checked;
			this.numericDelay.Enabled = this.chkPowerSense.Checked;
			this.EnableDisableOk();
		}
		///////////////////////////////////////////////////////////////////////////
		private void cboPorts_SelectedIndexChanged(object sender, EventArgs e) {
			this.EnableDisableOk();
		}
		///////////////////////////////////////////////////////////////////////////
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		///////////////////////////////////////////////////////////////////////////
		#region Windows Forms Designer generated code
		private void InitializeComponent() {
			this.grpCondition = new System.Windows.Forms.GroupBox();
			this.chkPowerSense = new System.Windows.Forms.CheckBox();
			this.txtExtender = new System.Windows.Forms.TextBox();
			this.btnOff = new System.Windows.Forms.RadioButton();
			this.btnOn = new System.Windows.Forms.RadioButton();
			this.lblIs = new System.Windows.Forms.Label();
			this.cboPorts = new System.Windows.Forms.ComboBox();
			this.lblPort = new System.Windows.Forms.Label();
			this.lblExtender = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.grpFunction = new System.Windows.Forms.GroupBox();
			this.lblFunction = new System.Windows.Forms.Label();
			this.lblDevice = new System.Windows.Forms.Label();
			this.cboFunctions = new System.Windows.Forms.ComboBox();
			this.cboDevices = new System.Windows.Forms.ComboBox();
			this.grpDelay = new System.Windows.Forms.GroupBox();
			this.lblRange = new System.Windows.Forms.Label();
			this.lblSec = new System.Windows.Forms.Label();
			this.numericDelay = new System.Windows.Forms.NumericUpDown();
			this.lblDelay = new System.Windows.Forms.Label();
			this.grpCondition.SuspendLayout();
			this.grpFunction.SuspendLayout();
			this.grpDelay.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericDelay)).BeginInit();
			this.SuspendLayout();
			// 
			// grpCondition
			// 
			this.grpCondition.Controls.Add(this.chkPowerSense);
			this.grpCondition.Controls.Add(this.txtExtender);
			this.grpCondition.Controls.Add(this.btnOff);
			this.grpCondition.Controls.Add(this.btnOn);
			this.grpCondition.Controls.Add(this.lblIs);
			this.grpCondition.Controls.Add(this.cboPorts);
			this.grpCondition.Controls.Add(this.lblPort);
			this.grpCondition.Controls.Add(this.lblExtender);
			this.grpCondition.Location = new System.Drawing.Point(12, 105);
			this.grpCondition.Name = "grpCondition";
			this.grpCondition.Size = new System.Drawing.Size(314, 141);
			this.grpCondition.TabIndex = 1;
			this.grpCondition.TabStop = false;
			this.grpCondition.Text = "Set Condition";
			// 
			// chkPowerSense
			// 
			this.chkPowerSense.AutoSize = true;
			this.chkPowerSense.Checked = true;
			this.chkPowerSense.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkPowerSense.Location = new System.Drawing.Point(104, 22);
			this.chkPowerSense.Name = "chkPowerSense";
			this.chkPowerSense.Size = new System.Drawing.Size(172, 17);
			this.chkPowerSense.TabIndex = 0;
			this.chkPowerSense.Text = "Enable Power Sense Condition";
			this.chkPowerSense.UseVisualStyleBackColor = true;
			this.chkPowerSense.CheckedChanged += new System.EventHandler(this.chkPowerSense_CheckedChanged);
			// 
			// txtExtender
			// 
			this.txtExtender.Location = new System.Drawing.Point(104, 54);
			this.txtExtender.Name = "txtExtender";
			this.txtExtender.ReadOnly = true;
			this.txtExtender.Size = new System.Drawing.Size(186, 20);
			this.txtExtender.TabIndex = 2;
			// 
			// btnOff
			// 
			this.btnOff.AutoSize = true;
			this.btnOff.Location = new System.Drawing.Point(254, 112);
			this.btnOff.Name = "btnOff";
			this.btnOff.Size = new System.Drawing.Size(39, 17);
			this.btnOff.TabIndex = 7;
			this.btnOff.Text = "Off";
			this.btnOff.UseVisualStyleBackColor = true;
			// 
			// btnOn
			// 
			this.btnOn.AutoSize = true;
			this.btnOn.Checked = true;
			this.btnOn.Location = new System.Drawing.Point(254, 89);
			this.btnOn.Name = "btnOn";
			this.btnOn.Size = new System.Drawing.Size(39, 17);
			this.btnOn.TabIndex = 6;
			this.btnOn.TabStop = true;
			this.btnOn.Text = "On";
			this.btnOn.UseVisualStyleBackColor = true;
			// 
			// lblIs
			// 
			this.lblIs.AutoSize = true;
			this.lblIs.Location = new System.Drawing.Point(233, 89);
			this.lblIs.Name = "lblIs";
			this.lblIs.Size = new System.Drawing.Size(14, 13);
			this.lblIs.TabIndex = 5;
			this.lblIs.Text = "is";
			// 
			// cboPorts
			// 
			this.cboPorts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboPorts.FormattingEnabled = true;
			this.cboPorts.Location = new System.Drawing.Point(104, 86);
			this.cboPorts.Name = "cboPorts";
			this.cboPorts.Size = new System.Drawing.Size(120, 21);
			this.cboPorts.TabIndex = 4;
			this.cboPorts.SelectedIndexChanged += new System.EventHandler(this.cboPorts_SelectedIndexChanged);
			// 
			// lblPort
			// 
			this.lblPort.AutoSize = true;
			this.lblPort.Location = new System.Drawing.Point(15, 89);
			this.lblPort.Name = "lblPort";
			this.lblPort.Size = new System.Drawing.Size(71, 13);
			this.lblPort.TabIndex = 3;
			this.lblPort.Text = "Check if Port:";
			// 
			// lblExtender
			// 
			this.lblExtender.AutoSize = true;
			this.lblExtender.Location = new System.Drawing.Point(15, 57);
			this.lblExtender.Name = "lblExtender";
			this.lblExtender.Size = new System.Drawing.Size(82, 13);
			this.lblExtender.TabIndex = 1;
			this.lblExtender.Text = "Using Extender:";
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(251, 362);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(161, 362);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			// 
			// grpFunction
			// 
			this.grpFunction.Controls.Add(this.lblFunction);
			this.grpFunction.Controls.Add(this.lblDevice);
			this.grpFunction.Controls.Add(this.cboFunctions);
			this.grpFunction.Controls.Add(this.cboDevices);
			this.grpFunction.Location = new System.Drawing.Point(12, 9);
			this.grpFunction.Name = "grpFunction";
			this.grpFunction.Size = new System.Drawing.Size(314, 90);
			this.grpFunction.TabIndex = 0;
			this.grpFunction.TabStop = false;
			this.grpFunction.Text = "Selected Function";
			// 
			// lblFunction
			// 
			this.lblFunction.AutoSize = true;
			this.lblFunction.Location = new System.Drawing.Point(15, 59);
			this.lblFunction.Name = "lblFunction";
			this.lblFunction.Size = new System.Drawing.Size(51, 13);
			this.lblFunction.TabIndex = 2;
			this.lblFunction.Text = "Function:";
			// 
			// lblDevice
			// 
			this.lblDevice.AutoSize = true;
			this.lblDevice.Location = new System.Drawing.Point(15, 27);
			this.lblDevice.Name = "lblDevice";
			this.lblDevice.Size = new System.Drawing.Size(64, 13);
			this.lblDevice.TabIndex = 0;
			this.lblDevice.Text = "Component:";
			// 
			// cboFunctions
			// 
			this.cboFunctions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboFunctions.FormattingEnabled = true;
			this.cboFunctions.Location = new System.Drawing.Point(104, 56);
			this.cboFunctions.Name = "cboFunctions";
			this.cboFunctions.Size = new System.Drawing.Size(186, 21);
			this.cboFunctions.TabIndex = 3;
			this.cboFunctions.SelectedIndexChanged += new System.EventHandler(this.cboFunctions_SelectedIndexChanged);
			// 
			// cboDevices
			// 
			this.cboDevices.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboDevices.FormattingEnabled = true;
			this.cboDevices.Location = new System.Drawing.Point(104, 24);
			this.cboDevices.Name = "cboDevices";
			this.cboDevices.Size = new System.Drawing.Size(186, 21);
			this.cboDevices.TabIndex = 1;
			this.cboDevices.SelectedIndexChanged += new System.EventHandler(this.cboDevices_SelectedIndexChanged);
			// 
			// grpDelay
			// 
			this.grpDelay.Controls.Add(this.lblRange);
			this.grpDelay.Controls.Add(this.lblSec);
			this.grpDelay.Controls.Add(this.numericDelay);
			this.grpDelay.Controls.Add(this.lblDelay);
			this.grpDelay.Location = new System.Drawing.Point(12, 252);
			this.grpDelay.Name = "grpDelay";
			this.grpDelay.Size = new System.Drawing.Size(313, 72);
			this.grpDelay.TabIndex = 2;
			this.grpDelay.TabStop = false;
			this.grpDelay.Text = "Delay after Function";
			// 
			// lblRange
			// 
			this.lblRange.AutoSize = true;
			this.lblRange.Location = new System.Drawing.Point(101, 47);
			this.lblRange.Name = "lblRange";
			this.lblRange.Size = new System.Drawing.Size(49, 13);
			this.lblRange.TabIndex = 3;
			this.lblRange.Text = "[0.1 - 32]";
			// 
			// lblSec
			// 
			this.lblSec.AutoSize = true;
			this.lblSec.Location = new System.Drawing.Point(174, 26);
			this.lblSec.Name = "lblSec";
			this.lblSec.Size = new System.Drawing.Size(24, 13);
			this.lblSec.TabIndex = 2;
			this.lblSec.Text = "sec";
			// 
			// numericDelay
			// 
			this.numericDelay.DecimalPlaces = 2;
			this.numericDelay.Increment = new decimal(new int[] {
			5,
			0,
			0,
			131072});
			this.numericDelay.Location = new System.Drawing.Point(104, 24);
			this.numericDelay.Maximum = new decimal(new int[] {
			32,
			0,
			0,
			0});
			this.numericDelay.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			65536});
			this.numericDelay.Name = "numericDelay";
			this.numericDelay.Size = new System.Drawing.Size(64, 20);
			this.numericDelay.TabIndex = 1;
			this.numericDelay.Value = new decimal(new int[] {
			1,
			0,
			0,
			65536});
			// 
			// lblDelay
			// 
			this.lblDelay.AutoSize = true;
			this.lblDelay.Location = new System.Drawing.Point(15, 26);
			this.lblDelay.Name = "lblDelay";
			this.lblDelay.Size = new System.Drawing.Size(47, 13);
			this.lblDelay.TabIndex = 0;
			this.lblDelay.Text = "Wait for:";
			// 
			// AddPowerSense
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(338, 397);
			this.Controls.Add(this.grpDelay);
			this.Controls.Add(this.grpFunction);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.grpCondition);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddPowerSense";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Power Sense";
			this.grpCondition.ResumeLayout(false);
			this.grpCondition.PerformLayout();
			this.grpFunction.ResumeLayout(false);
			this.grpFunction.PerformLayout();
			this.grpDelay.ResumeLayout(false);
			this.grpDelay.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericDelay)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
