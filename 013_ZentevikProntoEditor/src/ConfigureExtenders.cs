namespace Zentevik.Pronto.Editor {
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;
    using Zentevik.Pronto.Controls;
    #region ConfigureExtenders Class

    public class ConfigureExtenders : Form {
        DataManager datamanager;
        CommandManager commandmanager;
        
        /// <summary>
        /// Survives PopulateExtenderList, so reopening the dialog reselects this row instead of row
        /// 0. It must stay below DataManager.MaxExtenderCount.
        /// </summary>
        int curSelExtenderIndex = -1;    // Current selection index. -1 coresponds to 'no selection'
        int extenderTypeColumn;

        /// <summary>
        /// While true, extenderList_SelectedIndexChanged ignores selection changes, so clearing and
        /// reselecting rows inside extenderList_ItemCheck does not redraw the property panel a
        /// second time.
        /// </summary>
        bool itemCheck;    // To distinguish between checkbox or row click
        /// <summary>
        /// When false, check-state changes only update the UI and send no insert or delete command.
        /// It is cleared whenever this code sets Checked itself.
        /// </summary>
        bool submitCommand;
        /// <summary>
        /// Set on entering the IP box. Leave or FormClosing then submits the typed address once,
        /// because the control's own change event does not cover typing.
        /// </summary>
        bool ipAddressSubmitCommand;
        bool loading;

        /// <summary>
        /// Passed as cmdType to SubmitExtenderCommand.
        /// </summary>
        const int cmdRemove = 0;
        const int cmdInsert = 1;

        private System.Windows.Forms.ListView extenderList;
        private Button CloseBtn;
        private GroupBox SelectTypeGrpBox;
        private RadioButton AdvancedExtender;
        private RadioButton BasicExtender;
        private GroupBox AdvancedSettingsGrpBox;
        private CheckBox FixedIPAddress;
        private ColumnHeader Extender;
        private ColumnHeader ExtenderType;
        private IPTextBoxControl IpAddress;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Configure extendors form constructor.
        /// </summary>
        public ConfigureExtenders() {
            InitializeComponent();
            this.datamanager = SolutionManager.Instance.ActiveProject.DataManager;
            this.commandmanager = SolutionManager.Instance.ActiveProject.CommandManager;
            // The Edit menu undoes on the active command manager; the extender changes go to the project's.
            SolutionManager.Instance.ActiveSolution.ActiveCommandManager = this.commandmanager;

            // extender type column index is 1
            this.extenderTypeColumn = this.extenderList.Columns[1].Index;
        }

        /// <summary>
        /// Initialize all text based upon current culture.
        /// </summary>
        private void InitializeControlText() {
            ResourceManager resMan = Program.RM;

            // Form labels
            this.Text = resMan.GetString("ExtendersFormName");
            this.extenderList.Columns[0].Text = resMan.GetString("ExtenderColumHeader1");
            this.extenderList.Columns[1].Text = resMan.GetString("ExtenderColumnHeader2");
            this.SelectTypeGrpBox.Text = resMan.GetString("ExtenderTypeGrpBox");
            this.AdvancedSettingsGrpBox.Text = resMan.GetString("ExtenderAdvancedGrpBox");
            this.BasicExtender.Text = resMan.GetString("ExtenderTypeBasic");
            this.AdvancedExtender.Text = resMan.GetString("ExtenderTypeAdvanced");
            this.FixedIPAddress.Text = resMan.GetString("ExtenderFixedIPAddress");
            this.CloseBtn.Text = resMan.GetString("ExtenderCloseButton");
        }

        /// <summary>
        /// Populates the extenderList with Extender ids 
        /// Populates the List from Extender Collection (using the datamanager)
        /// </summary>
        private void PopulateExtenderList() {
            this.loading = true;                // to avoid check triggering when loading is in progress
            this.submitCommand = false;         // In loading we do not want to use extender command                 
            this.extenderList.Items.Clear();

            // Enable controls only if the row is checked

            this.EnableExtenderProperties(false);

            Collection<Extender> collection = datamanager.GetExtenders();

            // insert all the extenderids in the ascending order
            for (int index = 0; index < DataManager.MaxExtenderCount; ++index) {
                this.extenderList.Items.Insert(index, Zentevik.Pronto.Editor.Extender.ToString((ExtenderId)index));
                this.extenderList.Items[index].Tag = (ExtenderId)index; // Stores the ID

                // A null or empty collection leaves every row unchecked.
                if (collection != null && collection.Count > 0) {
                    for (int count = 0; count < collection.Count; ++count) {
                        if (collection[count].ExtenderId == (ExtenderId)this.extenderList.Items[index].Tag) {
                            // This raises extenderList_ItemCheck. With loading set it selects
                            // nothing, and with submitCommand cleared it submits no insert, but it
                            // still fills the Type column.
                            this.extenderList.Items[index].Checked = true; // If extender id is in this list, check that extender                            
                            // FixedIP is marked as 1
                            if (collection[count].UsesFixedIpAddress) {
                                this.FixedIPAddress.Checked = true;
                                this.IpAddress.Enabled = true;
                            }

                        }
                    }
                }
            }

            // If the dialog is opened for first time, highlight first row. If the dialog is opened next time,
            // then highlight the row that was being edited previously.
            if (this.curSelExtenderIndex != -1) {
                // With MaxExtenderCount of zero there is no row 0 and this line throws.
                this.extenderList.Items[this.curSelExtenderIndex].Selected = true;
            } else {
                // Highlight the first row
                this.extenderList.Items[0].Selected = true;
            }
            // Flags are reset only after the selection above, so that selection also runs in
            // loading mode.
            this.loading = false;
            this.submitCommand = true;
        }

        /// <summary>
        /// Enable or Disable Extender properties controls based upon selection or deselection of the extender.
        /// </summary>
        /// <param name="Enable">True, if Enable the extender properties; false if Disable</param>
        private void EnableExtenderProperties(bool Enable) {
            // Disable
            this.BasicExtender.Enabled = Enable;
            this.AdvancedExtender.Enabled = Enable;
            this.FixedIPAddress.Checked = false;
            this.FixedIPAddress.Enabled = Enable;
            if (Enable && this.FixedIPAddress.Checked) {
                this.IpAddress.Enabled = true;
            } else {
                this.IpAddress.Clear();
                this.IpAddress.Enabled = false;
            }
        }

        /// <summary>
        /// Requires the row to already have a sub-item at extenderTypeColumn. Indexing SubItems
        /// past its Count throws ArgumentOutOfRangeException.
        /// </summary>
        private void ResetExtenderType(int index) {
            // Subitem collection may be less than the column size
            // but not greater. Hence, assignment is straightforward
            this.extenderList.Items[index].SubItems[extenderTypeColumn].Text = "";
        }

        private void SetExtenderTypeOnRadioButtonSelection() {
            // Extender type based on the radio button selection changes the extender type text in the
            // Type column. Hence in this case, just change the Type column to "" when extender is being 
            // deselected.
            if (this.extenderList.SelectedIndices.Count > 0) // At least one selection should be made
            {
                int lastSelectedIndex = this.extenderList.SelectedIndices[0];
                for (int index = 0; index < this.extenderList.CheckedIndices.Count; index++) {
                    int checkedIndex = this.extenderList.CheckedIndices[index];
                    if (lastSelectedIndex == checkedIndex) {
                        /* Found a match, so return immediately */
                        ResetExtenderType(lastSelectedIndex);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Display extender properties of selected extenders.
        /// </summary>
        /// <param name="Extendertag">Extender tag of the currently selected extender.</param>
        private void DisplayExtenderProperties(int Index, object extenderTag) {
            Collection<Extender> extenders = datamanager.GetExtenders();

            ExtenderId selectedExtender = (ExtenderId)extenderTag;
            // If the id is not in the collection, the model stays Basic and the fixed-IP controls
            // keep whatever they showed before.
            ExtenderModel selectedExtenderModel = ExtenderModel.Basic;
            String selectedIpAddress = "";
            Boolean selectedUsesFixedIpAddress = false;
            // From Extenders collection search for selectedExtender and display the properties
            for (int i = 0; i < extenders.Count; i++) {
                if (selectedExtender == extenders[i].ExtenderId) {
                    selectedExtenderModel = extenders[i].Model;
                    selectedUsesFixedIpAddress = extenders[i].UsesFixedIpAddress;
                    if (selectedUsesFixedIpAddress) {
                        this.FixedIPAddress.Checked = true;
                        selectedIpAddress = extenders[i].IpAddress;
                        this.IpAddress.Enabled = true;
                        this.IpAddress.Text = selectedIpAddress;
                    } else {
                        this.FixedIPAddress.Checked = false;
                        this.IpAddress.Clear();
                        this.IpAddress.Enabled = false;
                    }
                    break;
                }
            }

            if (selectedExtenderModel == ExtenderModel.Basic) {
                // If extender list items subitems count is 1,
                // that means its column data type has not been set.
                // So create a new subitem
                // Else just set the new column value
                if (this.extenderList.Items[Index].SubItems.Count < this.extenderList.Columns.Count) {
                    this.extenderList.Items[Index].SubItems.Add(this.BasicExtender.Text);
                } else {

                    this.extenderList.Items[Index].SubItems[extenderTypeColumn].Text = this.BasicExtender.Text;
                }
                this.BasicExtender.Checked = true;
            } else if (selectedExtenderModel == ExtenderModel.Advanced) {
                // If extender list items subitems count is 1,
                // that means its column data type has not been set.
                // So create a new subitem
                // Else just set the new column value
                if (this.extenderList.Items[Index].SubItems.Count < this.extenderList.Columns.Count) {
                    this.extenderList.Items[Index].SubItems.Add(this.AdvancedExtender.Text);
                } else {

                    this.extenderList.Items[Index].SubItems[extenderTypeColumn].Text = this.AdvancedExtender.Text;
                }
                this.AdvancedExtender.Checked = true;
            }

            this.AdvancedSettingsGrpBox.Enabled = true;
            this.SelectTypeGrpBox.Enabled = true;

        }

        /// <summary>
        /// Returns the selected row only if it is also checked, otherwise -1. MultiSelect is off,
        /// so SelectedIndices[0] is the only selection.
        /// </summary>
        private int GetExtenderSelection() {
            int lastSelectedIndex = -1;
            if (this.extenderList.SelectedIndices.Count > 0) // At least one selection should be made
            {
                int selectedIndex = this.extenderList.SelectedIndices[0];
                for (int index = 0; index < this.extenderList.CheckedIndices.Count; index++) {
                    int checkedIndex = this.extenderList.CheckedIndices[index];
                    if (selectedIndex == checkedIndex) {
                        /* Found a match, so return immediately */
                        lastSelectedIndex = selectedIndex;
                        break;
                    }
                }
            }
            return lastSelectedIndex;
        }

        /// <summary>
        /// Returns true only when something changed and the command manager accepted the command.
        /// An index of -1 does nothing.
        /// </summary>
        private bool SubmitExtenderPropertyCommand(int currentIndex) {
            // Submit extender property command
            if (currentIndex != -1) {
                ExtenderId currentId = (ExtenderId)this.extenderList.Items[currentIndex].Tag;
                Extender currentExtender = datamanager.GetExtender(currentId);
                ExtenderModel currentExtenderModel = ExtenderModel.Basic;
                string currentText = "";
                bool currentUsesFixedIpAddress = false;
                string currentIpAddress = "";

                // retrieve new settings
                if (this.AdvancedExtender.Checked) {
                    currentExtenderModel = ExtenderModel.Advanced;
                    currentText = this.AdvancedExtender.Text;
                }
                // Basic is tested last, so it wins if both buttons report checked.
                if (this.BasicExtender.Checked) {
                    currentExtenderModel = ExtenderModel.Basic;
                    currentText = this.BasicExtender.Text;
                }
                // Without a fixed address the stored value is compared against an empty string.
                if (this.FixedIPAddress.Checked) {
                    currentUsesFixedIpAddress = true;
                    currentIpAddress = this.IpAddress.Text;
                }

                // if the model, fixed-ip flag or IP address are different
                if (currentExtenderModel != currentExtender.Model ||
                    currentUsesFixedIpAddress != currentExtender.UsesFixedIpAddress ||
                    !currentIpAddress.Equals(currentExtender.IpAddress)) {

                    ExtenderPropertyCommand extenderPropertyDetails = new ExtenderPropertyCommand(currentExtender, currentExtenderModel, currentUsesFixedIpAddress, currentIpAddress);
                    if (this.commandmanager.SubmitCommand(this, extenderPropertyDetails)) {
                        // Focusing and selecting the row below must not trigger further commands.
                        this.submitCommand = false; // To avoid recursion

                        // Set the current index of the item being edited (previously selected)
                        // as the currentIndex since the Extender settings go false for that item.
                        this.curSelExtenderIndex = currentIndex;

                        // Change subitem and set Radio button properties
                        ResetExtenderType(this.curSelExtenderIndex);
                        // ResetExtenderType above already requires the Type sub-item, so this
                        // assignment cannot add one.
                        this.extenderList.Items[this.curSelExtenderIndex].SubItems[extenderTypeColumn].Text = currentText;
                        this.extenderList.Focus();
                        this.extenderList.Items[this.curSelExtenderIndex].Focused = true;
                        this.extenderList.Items[this.curSelExtenderIndex].Selected = true;

                        this.submitCommand = true;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The index doubles as the ExtenderId. Returns true only for an accepted insert.
        /// </summary>
        private bool SubmitExtenderCommand(int index, int cmdType) {
            // Submit add extender command when user check the extender
            switch (cmdType) {

                // 1 corresponds to adding an extender
                case cmdInsert:
                    // Add extender in the datamanger
                    ExtenderInsertCommand extenderInsert = new ExtenderInsertCommand((ExtenderId)index, this.datamanager);
                    if (this.commandmanager.SubmitCommand(this, extenderInsert)) {
                        Extender extender = datamanager.GetExtender((ExtenderId)index);
                        // The following will trigger the display which sets the controls appropriately
                        this.extenderList.Items[index].Tag = (ExtenderId)index;
                        // Redisplays from the data manager, so the panel shows the model the
                        // insert command actually created.
                        this.DisplayExtenderProperties(index, this.extenderList.Items[index].Tag);
                        return true;
                    }
                    break;

                // 0 corresponds to removal
                case cmdRemove:
                    // Remove extender in the datamanager
                    ExtenderDeleteCommand extenderDelete = new ExtenderDeleteCommand((ExtenderId)index, this.datamanager);
                    if (!this.commandmanager.SubmitCommand(this, extenderDelete)) {
                        this.submitCommand = false; // To avoid recursion
                        this.extenderList.Items[index].Checked = true;
                        this.submitCommand = true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Called when configure extendors form is being loaded.
        /// </summary>
        /// <param name="sender">Sender objects.</param>
        /// <param name="e">Event parameters.</param>
        private void ConfigureExtenders_Load(object sender, System.EventArgs e) {
            // DisplayExtenderProperties copies the radio button text into the Type column, so
            // localized text must be in place before the list is filled.
            this.InitializeControlText();
            this.PopulateExtenderList();
        }

        /// <summary>
        /// Executes when the Basic extender is clicked.
        /// Rebound to settings of already selected extender
        /// </summary>
        /// <param name="sender">Sender objects.</param>
        /// <param name="e">Event parameters.</param>
        private void BasicExtender_Click(object sender, System.EventArgs e) {
            // Click, unlike CheckedChanged, is not raised when DisplayExtenderProperties sets
            // Checked in code, so only user clicks submit.
            this.SubmitExtenderPropertyCommand(this.GetExtenderSelection());
        }

        /// <summary>
        /// Executes when the Advanced extender is clicked
        /// </summary>
        /// <param name="sender">Sender objects.</param>
        /// <param name="e">Event parameters.</param>
        private void AdvancedExtender_Click(object sender, System.EventArgs e) {
            this.SubmitExtenderPropertyCommand(this.GetExtenderSelection());
        }

        /// <summary>
        /// Execute when fixed IP Address is checked/unchecked.
        /// </summary>
        /// <param name="sender">Sender objects.</param>
        /// <param name="e">Event parameters.</param>
        private void FixedIpAddress_Click(object sender, System.EventArgs e) {

            // -1 means the selected row is unchecked. The controls still toggle, but no command is
            // submitted.
            int lastSelectedIndex = this.GetExtenderSelection();

            if (this.FixedIPAddress.Checked) {
                this.IpAddress.Enabled = true;
                if (lastSelectedIndex != -1) {
                    ExtenderId currentId = (ExtenderId)this.extenderList.Items[lastSelectedIndex].Tag;
                    Extender currentExtender = datamanager.GetExtender(currentId);
                    // Ticking the box refills it with the stored address, so the compare in
                    // SubmitExtenderPropertyCommand only fires on a real change.
                    this.IpAddress.Text = currentExtender.IpAddress;
                }
            } else {
                this.IpAddress.Clear();
                this.IpAddress.Enabled = false;
            }

            // Submit the extender property command
            this.SubmitExtenderPropertyCommand(lastSelectedIndex);
        }

        /// <summary>
        /// Execute when a checkbox is checked/unchecked.
        /// </summary>
        /// <param name="sender">Sender objects.</param>
        /// <param name="e">Event parameters.</param>
        private void extenderList_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e) {
            // Must be set before the selection changes below, which raise SelectedIndexChanged.
            this.itemCheck = true;

            // Clear all selections
            for (int index = 0; index < this.extenderList.Items.Count; ++index) {
                this.extenderList.Items[index].Selected = false;
                this.extenderList.Items[index].Focused = false;
            }
            // Select it 
            if (!this.loading) {
                this.extenderList.Items[e.Index].Selected = true;
                this.extenderList.Items[e.Index].Focused = true;
            }
            // ItemCheck fires before the check state changes, so e.NewValue is the new state and
            // CheckedIndices still holds the old one.
            if (e.NewValue == CheckState.Checked) {
                // Enable controls, based on the type of Extender selected
                this.EnableExtenderProperties(true);
                this.DisplayExtenderProperties(e.Index, this.extenderList.Items[e.Index].Tag);
                this.itemCheck = false; // need to do this since selectedIndexChange will be called later after this handler returns, and enough to do it here alone.
                if (this.submitCommand == true) {
                    // The display above runs before the insert. For an extender not yet in the
                    // collection it shows Basic defaults until the insert redisplays it.
                    this.SubmitExtenderCommand(e.Index, cmdInsert);
                }
            } else {

                // Disable controls (since they have no valid values, they cannot be used)
                // but they must retain the settings (so re-checking it will select those settings)
                this.EnableExtenderProperties(false);
                // Clear columns
                ResetExtenderType(e.Index);
                this.itemCheck = false; // need to do this since selectedIndexChange will be called later after this handler returns, and enough to do it here alone.
                // Remove command
                if (this.submitCommand == true) {
                    this.SubmitExtenderCommand(e.Index, cmdRemove);
                }
            }
        }

        /// <summary>
        /// Execute when extender list item is selected.
        /// </summary>
        /// <param name="sender">Sender objects.</param>
        /// <param name="e">Event parameters.</param>
        private void extenderList_SelectedIndexChanged(object sender, System.EventArgs e) {
            // A true itemCheck means the change came from extenderList_ItemCheck, which has
            // already updated the panel.
            if (this.extenderList.SelectedIndices.Count > 0 && this.itemCheck == false) {
                int lastSelectedIndex = this.extenderList.SelectedIndices[0];
                // Is this newly selected Index someone who is checked?
                for (int index = 0; index < this.extenderList.CheckedIndices.Count; ++index) {
                    int checkedIndex = this.extenderList.CheckedIndices[index];
                    if (lastSelectedIndex == checkedIndex) {
                        /* Found a match, so return immediately */
                        this.EnableExtenderProperties(true);
                        this.DisplayExtenderProperties(lastSelectedIndex, this.extenderList.Items[lastSelectedIndex].Tag);
                        this.curSelExtenderIndex = lastSelectedIndex;
                        return;
                    } else
                        this.EnableExtenderProperties(false);
                }
            }
        }

        /// <summary>
        /// Column widths are fixed. Cancelling alone is paired with resetting NewWidth to the
        /// current width.
        /// </summary>
        private void extenderList_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e) {
            // Cancel the column resize now
            e.Cancel = true;
            // Get the exiting width
            e.NewWidth = this.extenderList.Columns[e.ColumnIndex].Width;
        }

        /// <summary>
        /// Handle Leave event on IP Address field - in case the user simply types in the field, the ValueChanged event 
        /// of the user control is not triggered, so this event reconciles that.
        /// </summary>
        private void IpAddress_Leave(object sender, System.EventArgs e) {
            // The flag is cleared first, so a later FormClosing does not submit the same address
            // again.
            if (this.ipAddressSubmitCommand) {
                this.ipAddressSubmitCommand = false;
                this.SubmitExtenderPropertyCommand(this.GetExtenderSelection());
            }
        }

        private void IpAddress_Enter(object sender, System.EventArgs e) {
            this.ipAddressSubmitCommand = true;
        }

        private void ConfigureExtenders_FormClosing(object sender, FormClosingEventArgs e) {
            // Covers closing while focus is still in the IP box, when Leave has not yet submitted
            // the typed address.
            if (this.ipAddressSubmitCommand) {
                this.SubmitExtenderPropertyCommand(this.GetExtenderSelection());
            }
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.extenderList = new System.Windows.Forms.ListView();
            this.Extender = new System.Windows.Forms.ColumnHeader();
            this.ExtenderType = new System.Windows.Forms.ColumnHeader();
            this.SelectTypeGrpBox = new System.Windows.Forms.GroupBox();
            this.AdvancedExtender = new System.Windows.Forms.RadioButton();
            this.BasicExtender = new System.Windows.Forms.RadioButton();
            this.AdvancedSettingsGrpBox = new System.Windows.Forms.GroupBox();
            this.IpAddress = new Zentevik.Pronto.Controls.IPTextBoxControl();
            this.FixedIPAddress = new System.Windows.Forms.CheckBox();
            this.CloseBtn = new System.Windows.Forms.Button();
            this.SelectTypeGrpBox.SuspendLayout();
            this.AdvancedSettingsGrpBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // extenderList
            // 
            this.extenderList.CheckBoxes = true;
            this.extenderList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Extender,
            this.ExtenderType});
            this.extenderList.FullRowSelect = true;
            this.extenderList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.extenderList.Location = new System.Drawing.Point(13, 13);
            this.extenderList.MultiSelect = false;
            this.extenderList.Name = "extenderList";
            this.extenderList.Size = new System.Drawing.Size(306, 299);
            this.extenderList.TabIndex = 0;
            this.extenderList.UseCompatibleStateImageBehavior = false;
            this.extenderList.View = System.Windows.Forms.View.Details;
            this.extenderList.SelectedIndexChanged += new System.EventHandler(this.extenderList_SelectedIndexChanged);
            this.extenderList.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.extenderList_ItemCheck);
            this.extenderList.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.extenderList_ColumnWidthChanging);
            // 
            // Extender
            // 
            this.Extender.Text = "Extender";
            this.Extender.Width = 113;
            // 
            // ExtenderType
            // 
            this.ExtenderType.Text = "Type";
            this.ExtenderType.Width = 189;
            // 
            // SelectTypeGrpBox
            // 
            this.SelectTypeGrpBox.Controls.Add(this.AdvancedExtender);
            this.SelectTypeGrpBox.Controls.Add(this.BasicExtender);
            this.SelectTypeGrpBox.ForeColor = System.Drawing.Color.RoyalBlue;
            this.SelectTypeGrpBox.Location = new System.Drawing.Point(325, 13);
            this.SelectTypeGrpBox.Name = "SelectTypeGrpBox";
            this.SelectTypeGrpBox.Size = new System.Drawing.Size(200, 84);
            this.SelectTypeGrpBox.TabIndex = 1;
            this.SelectTypeGrpBox.TabStop = false;
            this.SelectTypeGrpBox.Text = "Select Type";
            // 
            // AdvancedExtender
            // 
            this.AdvancedExtender.Checked = true;
            this.AdvancedExtender.ForeColor = System.Drawing.SystemColors.ControlText;
            this.AdvancedExtender.Location = new System.Drawing.Point(11, 53);
            this.AdvancedExtender.Name = "AdvancedExtender";
            this.AdvancedExtender.Size = new System.Drawing.Size(175, 17);
            this.AdvancedExtender.TabIndex = 1;
            this.AdvancedExtender.TabStop = true;
            this.AdvancedExtender.Text = "Serial Extender (RFX9600)";
            this.AdvancedExtender.UseVisualStyleBackColor = true;
            this.AdvancedExtender.Click += new System.EventHandler(this.AdvancedExtender_Click);
            // 
            // BasicExtender
            // 
            this.BasicExtender.ForeColor = System.Drawing.SystemColors.ControlText;
            this.BasicExtender.Location = new System.Drawing.Point(11, 20);
            this.BasicExtender.Name = "BasicExtender";
            this.BasicExtender.Size = new System.Drawing.Size(175, 24);
            this.BasicExtender.TabIndex = 0;
            this.BasicExtender.Text = "Wireless Extender (RFX 9400)";
            this.BasicExtender.UseVisualStyleBackColor = true;
            this.BasicExtender.Click += new System.EventHandler(this.BasicExtender_Click);
            // 
            // AdvancedSettingsGrpBox
            // 
            this.AdvancedSettingsGrpBox.Controls.Add(this.IpAddress);
            this.AdvancedSettingsGrpBox.Controls.Add(this.FixedIPAddress);
            this.AdvancedSettingsGrpBox.ForeColor = System.Drawing.Color.RoyalBlue;
            this.AdvancedSettingsGrpBox.Location = new System.Drawing.Point(325, 106);
            this.AdvancedSettingsGrpBox.Name = "AdvancedSettingsGrpBox";
            this.AdvancedSettingsGrpBox.Size = new System.Drawing.Size(200, 92);
            this.AdvancedSettingsGrpBox.TabIndex = 2;
            this.AdvancedSettingsGrpBox.TabStop = false;
            this.AdvancedSettingsGrpBox.Text = "Advanced";
            // 
            // IpAddress
            // 
            this.IpAddress.BackColor = System.Drawing.SystemColors.Window;
            this.IpAddress.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.IpAddress.ForeColor = System.Drawing.SystemColors.ControlText;
            this.IpAddress.Location = new System.Drawing.Point(38, 55);
            this.IpAddress.Margin = new System.Windows.Forms.Padding(0);
            this.IpAddress.MinimumSize = new System.Drawing.Size(106, 19);
            this.IpAddress.Name = "IpAddress";
            this.IpAddress.Size = new System.Drawing.Size(124, 20);
            this.IpAddress.TabIndex = 2;
            this.IpAddress.Enter += new System.EventHandler(this.IpAddress_Enter);
            this.IpAddress.Leave += new System.EventHandler(this.IpAddress_Leave);
            // 
            // FixedIPAddress
            // 
            this.FixedIPAddress.AutoSize = true;
            this.FixedIPAddress.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FixedIPAddress.Location = new System.Drawing.Point(38, 24);
            this.FixedIPAddress.Name = "FixedIPAddress";
            this.FixedIPAddress.Size = new System.Drawing.Size(124, 17);
            this.FixedIPAddress.TabIndex = 0;
            this.FixedIPAddress.Text = "Use fixed IP Address";
            this.FixedIPAddress.UseVisualStyleBackColor = true;
            this.FixedIPAddress.Click += new System.EventHandler(this.FixedIpAddress_Click);
            // 
            // CloseBtn
            // 
            this.CloseBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseBtn.Location = new System.Drawing.Point(450, 292);
            this.CloseBtn.Name = "CloseBtn";
            this.CloseBtn.Size = new System.Drawing.Size(75, 23);
            this.CloseBtn.TabIndex = 3;
            this.CloseBtn.Text = "Cl&ose";
            this.CloseBtn.UseVisualStyleBackColor = true;
            // 
            // ConfigureExtenders
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CloseBtn;
            this.ClientSize = new System.Drawing.Size(533, 322);
            this.Controls.Add(this.CloseBtn);
            this.Controls.Add(this.AdvancedSettingsGrpBox);
            this.Controls.Add(this.SelectTypeGrpBox);
            this.Controls.Add(this.extenderList);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigureExtenders";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Configure Extenders";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConfigureExtenders_FormClosing);
            this.Load += new System.EventHandler(this.ConfigureExtenders_Load);
            this.SelectTypeGrpBox.ResumeLayout(false);
            this.AdvancedSettingsGrpBox.ResumeLayout(false);
            this.AdvancedSettingsGrpBox.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
    #endregion
}
