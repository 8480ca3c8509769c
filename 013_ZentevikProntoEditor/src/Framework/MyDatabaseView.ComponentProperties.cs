using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;
using Zentevik.Pronto.Editor.DbInterfaces;

namespace Zentevik.Pronto.Editor.Framework
{
    public partial class MyDatabaseView : CustomTabPage
    {
    #region Event Handling

        #region Database Pane Events

        /// <summary>
        /// Brand text box text changed handler
        /// </summary>
        /// <param name="sender">Object sending the text change event</param>
        /// <param name="e">Current text change event</param>
        private void cboBrand_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(cboBrand.Text))
            {
                // Empty brand should never be allowed into database
                return;
            }

            // The brand comparison is case-sensitive, unlike the other fields, so a change that
            // only alters letter case still marks the record for saving and refreshes the sync
            // status.
            if (string.Compare(brand, cboBrand.Text, false) != 0)
            {
                brand = cboBrand.Text;
                updateDatabase = true;
                SetTemporaryComponentSyncStatus();
            }
        }

        /// <summary>
        /// Device type text box selected index changed handler
        /// </summary>
        /// <param name="sender">Object sending the selected index changed event</param>
        /// <param name="e">Current selected index changed event</param>
        private void cboDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Case is ignored, so a selection that differs only in letter case keeps the stored
            // device type. Like the text-changed handler, this one sets the save flag.
            if (string.Compare(deviceType, cboDevice.Text, true) != 0)
            {
                deviceType = cboDevice.Text;
                updateDatabase = true;
                SetTemporaryComponentSyncStatus();
            }
        }

        /// <summary>
        /// Device type text box leave handler
        /// </summary>
        /// <param name="sender">Object sending the leave event</param>
        /// <param name="e">Current leave event</param>
        private void cboDevice_Leave(object sender, EventArgs e)
        {
            // Whitespace-only input counts as blank and reverts to the last committed device type.
            if (string.IsNullOrEmpty(cboDevice.Text.Trim()))
            {
                // No blank values allowed for device type.  Revert to original value.
                cboDevice.SelectedItem = deviceType;
                return;
            }

            // Add typed value to combo box if it doesn't already exist
            if (cboDevice.FindString(cboDevice.Text) == -1)
            {
                // The trimmed text is added, but the field below keeps the untrimmed text.
                cboDevice.Items.Add(cboDevice.Text.Trim());
            }

            deviceType = cboDevice.Text;
        }

        /// <summary>
        /// Device type combo box text box key down handler
        /// </summary>
        /// <param name="sender">Object sending the key down event</param>
        /// <param name="e">Current key event</param>
        private void cboDevice_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Escape restores the last committed device type, discarding what was typed since.
            if (e.KeyData.Equals(Keys.Escape))
            {
                // Discard changes
                cboDevice.Text = deviceType;
            }
            else if (e.KeyData.Equals(Keys.Return) && !string.IsNullOrEmpty(cboDevice.Text))
            {
                // Save changes
                int selectedIndex = cboDevice.FindStringExact(cboDevice.Text);
                // Only an exact match is selected, so the typed text becomes the device type.
                if (selectedIndex == -1)
                {
                    // If not already an entry in the list, add it
                    selectedIndex = cboDevice.Items.Add(cboDevice.Text.Trim());
                }
                cboDevice.SelectedIndex = selectedIndex;
                deviceType = cboDevice.Text;
            }
        }

        /// <summary>
        /// Device type combo box key press event handling method
        /// </summary>
        /// <param name="sender">Object sending the key press event</param>
        /// <param name="e">Current key event data</param>
        private void cboDevice_KeyDown(object sender, KeyEventArgs e)
        {
            // Alt or Ctrl combinations and the function keys F1 to F24 close the drop-down list,
            // so shortcuts and menu keys are not taken as typed input.
            if (e.Alt || e.Control
                || (e.KeyValue >= Convert.ToInt32(Keys.F1) && e.KeyValue <= Convert.ToInt32(Keys.F24)))
            {
                cboDevice.DroppedDown = false;
            }
            else if ((char.IsLetterOrDigit(Convert.ToChar(e.KeyValue)) || char.IsSymbol(Convert.ToChar(e.KeyValue)))
                && !cboDevice.DroppedDown && cboDevice.SelectionStart <= 0)
            {
                cboDevice.DroppedDown = true;
            }
        }

        /// <summary>
        /// Device type text change event handling method
        /// </summary>
        /// <param name="sender">Object sending the text changed event</param>
        /// <param name="e">Current text change event data</param>
        private void cboDevice_TextChanged(object sender, EventArgs e)
        {
            if (loadingProperties)
            {
                // Don't process selection changed while main properties are initializing
                return;
            }

            if (string.IsNullOrEmpty(cboDevice.Text))
            {
                // Empty device type should never be allowed into database
                return;
            }

            // Case is ignored here, so retyping the device type in different letter case (for
            // example "tv" to "TV") does not mark the record for saving.
            if (string.Compare(deviceType, cboDevice.Text, true) != 0)
            {
                deviceType = cboDevice.Text;
                updateDatabase = true;
                SetTemporaryComponentSyncStatus();
            }
        }

        /// <summary>
        /// Model number text box text change event handling method
        /// </summary>
        /// <param name="sender">Object sending the text changed event</param>
        /// <param name="e">Current text change event data</param>
        private void txtModelNumber_TextChanged(object sender, EventArgs e)
        {
            if (loadingProperties)
            {
                // Don't process selection changed while main properties are initializing
                return;
            }

            // Assigning Text here raises this handler again. That nested call finds the text equal
            // to the stored model and returns without flagging, so a blank model never reaches the
            // save.
            if (string.IsNullOrEmpty(txtModelNumber.Text.Trim()))
            {
                // Don't allow blank model number to be entered in the database
                txtModelNumber.Text = model;
            }
            // Case-only edits of the model are ignored for saving.
            if (string.Compare(model, txtModelNumber.Text, true) != 0)
            {
                updateDatabase = true;
                model = txtModelNumber.Text;
                SetTemporaryComponentSyncStatus();
            }
        }

        /// <summary>
        /// Control type combo box selected index change event handling method
        /// </summary>
        /// <param name="sender">Object sending the selected index changed event</param>
        /// <param name="e">Current selected index change event data</param>
        private void cboControlType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (loadingProperties)
            {
                // Don't process selection changed while main properties are initializing
                return;
            }

            // The control type is derived from the displayed text, not from the selected index.
            DeviceControlType selectedControlType = DatabaseAccess.InterpretDbStringControlType(cboControlType.Text);

            // The warning check needs the new control type, because the control type is part of
            // the identity matched against the project.
            if (selectedControlType != controlType)
            {
                controlType = selectedControlType;
                updateDatabase = true;
                SetTemporaryComponentSyncStatus();
            }

            // Enable RS232 settings if control type is serial
            if (controlType == DeviceControlType.Serial)
            {
                grpRS232.Enabled = true;
            }
            else
            {
                grpRS232.Enabled = false;
            }
        }

        /// <summary>
        /// Generic delay text box leave event handling method
        /// </summary>
        /// <param name="sender">Object sending the leave event</param>
        /// <param name="e">Current click event data</param>
        private void numGenericDelay_Leave(object sender, EventArgs e)
        {
            // A blank entry reverts to the last accepted delay text before the range check, so the
            // check below always sees a value.
            if (string.IsNullOrEmpty(numGenericDelay.Text.Trim()))
            {
                // Do not allow blank delay values
                numGenericDelay.Text = genericDelay;
            }

            // Delays are capped at 32. Leaving the box at 40, for example, rewrites it to "32",
            // and that text is then compared against the stored value.
            float genericDelayMaximum = 32;
            if (numGenericDelay.Value > (decimal)genericDelayMaximum)
            {
                // Do not allow delay values greater than maximum
                numGenericDelay.Text = genericDelayMaximum.ToString();
            }

            // The stored delay is kept as the box's text, so "5" and "5.0" would count as
            // different values.
            if (string.Compare(genericDelay, numGenericDelay.Text, true) != 0)
            {
                updateDatabase = true;
            }
            genericDelay = numGenericDelay.Text;
        }

        /// <summary>
        /// Power on delay text box leave event handling method
        /// </summary>
        /// <param name="sender">Object sending the leave event</param>
        /// <param name="e">Current click event data</param>
        private void numPowerOnDelay_Leave(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(numPowerOnDelay.Text.Trim()))
            {
                // Do not allow blank delay values
                numPowerOnDelay.Text = powerOnDelay;
            }

            // Do not allow delay values greater than maximum
            float powerOnDelayMaximum = 32;
            // Same cap of 32 as the generic delay. Larger values are rewritten to "32" before the
            // change check.
            if (numPowerOnDelay.Value > (decimal)powerOnDelayMaximum)
            {
                numPowerOnDelay.Text = powerOnDelayMaximum.ToString();
            }

            if (string.Compare(powerOnDelay, numPowerOnDelay.Text, true) != 0)
            {
                updateDatabase = true;
            }

            powerOnDelay = numPowerOnDelay.Text;
        }

        /// <summary>
        /// Device owner text box leave event handling method
        /// </summary>
        /// <param name="sender">Object sending the leave event</param>
        /// <param name="e">Current click event data</param>
        private void txtOwner_Leave(object sender, EventArgs e)
        {
            // A blank owner falls back to the Windows user name of the current session, not to the
            // previously stored owner.
            if (string.IsNullOrEmpty(txtOwner.Text.Trim()))
            {
                // No blank values allowed for owner.  Revert to default value.
                txtOwner.Text = Environment.UserName;
            }

            // Case-only changes to the owner do not mark the record for saving, although the new
            // text is still kept.
            if (string.Compare(owner, txtOwner.Text, true) != 0)
            {
                updateDatabase = true;
            }
            owner = txtOwner.Text;
        }

        /// <summary>
        /// Device version text box leave event handling method
        /// </summary>
        /// <param name="sender">Object sending the leave event</param>
        /// <param name="e">Current click event data</param>
        private void txtVersion_Leave(object sender, EventArgs e)
        {
            // A blank version reverts to the last stored version text.
            if (string.IsNullOrEmpty(txtVersion.Text.Trim()))
            {
                // Don't allow blank versions for devices
                txtVersion.Text = version;
            }

            if (string.Compare(version, txtVersion.Text, true) != 0)
            {
                updateDatabase = true;
            }
            version = txtVersion.Text;
        }

        /// <summary>
        /// Device comments text box text change event handling method
        /// </summary>
        /// <param name="sender">Object sending the text changed event</param>
        /// <param name="e">Current text change event data</param>
        private void txtComments_TextChanged(object sender, EventArgs e)
        {
            if (loadingProperties)
            {
                // Don't process selection changed while main properties are initializing
                return;
            }

            // Comment edits also refresh the sync status. A changed comment is what the comment
            // warning with the project is about.
            if (string.Compare(comments, txtComments.Text, true) != 0)
            {
                updateDatabase = true;
                comments = txtComments.Text;
                SetTemporaryComponentSyncStatus();
            }
        }

        /// <summary>
        /// Approved check box leave event handling method
        /// </summary>
        /// <param name="sender">Object sending the leave event</param>
        /// <param name="e">Current leave event data</param>
        private void chkApproved_Leave(object sender, EventArgs e)
        {
            // The approval state is committed only when focus leaves the check box, so the
            // pre-save focus change is what captures a click.
            if (chkApproved.Checked != approved)
            {
                updateDatabase = true;
            }
            approved = chkApproved.Checked;
        }

        /// <summary>
        /// Baud rate leave event handling method
        /// </summary>
        /// <param name="sender">Object sending the leave event</param>
        /// <param name="e">Current click event data</param>
        private void cboBaudRate_Leave(object sender, EventArgs e)
        {
            if (string.Compare(baudRate, cboBaudRate.Text, true) != 0)
            {
                updateDatabase = true;
            }
            baudRate = cboBaudRate.Text;
        }

        /// <summary>
        /// Data bits leave event handling method
        /// </summary>
        /// <param name="sender">Object sending the leave event</param>
        /// <param name="e">Current click event data</param>
        private void cboDataBits_Leave(object sender, EventArgs e)
        {
            if (string.Compare(dataBits, cboDataBits.Text, true) != 0)
            {
                updateDatabase = true;
            }
            dataBits = cboDataBits.Text;
        }

        /// <summary>
        /// Parity leave event handling method
        /// </summary>
        /// <param name="sender">Object sending the leave event</param>
        /// <param name="e">Current click event data</param>
        private void cboParity_Leave(object sender, EventArgs e)
        {
            if (string.Compare(parity, cboParity.Text, true) != 0)
            {
                updateDatabase = true;
            }
            parity = cboParity.Text;
        }

        /// <summary>
        /// Stop bits leave event handling method
        /// </summary>
        /// <param name="sender">Object sending the leave event</param>
        /// <param name="e">Current click event data</param>
        private void cboStopBits_Leave(object sender, EventArgs e)
        {
            if (string.Compare(stopBits, cboStopBits.Text, true) != 0)
            {
                updateDatabase = true;
            }

            // With no item selected, the stop bits fall back to one stop bit. The change check
            // above has already compared against the raw text.
            if (cboStopBits.SelectedIndex < 0)
            {
                stopBits = StringEnum.GetStringValue(Rs232Stopbits.Stopbit1);
            }
            else
            {
                // The list index is cast straight to the enum. This relies on the items being
                // added in the same order as the enum members: 1, 1.5, 2.
                stopBits = StringEnum.GetStringValue((Rs232Stopbits)cboStopBits.SelectedIndex);
            }
        }

        /// <summary>
        /// Switch to component list view button click event handling method
        /// </summary>
        /// <param name="sender">Object sending the click event</param>
        /// <param name="e">Current click event data</param>
        private void btnComponentPropertiesComponentList_Click(object sender, EventArgs e)
        {
            // Returning to the component list does not re-sort the grid.
            SwitchToMyDbWithoutSorting(false);
        }

        /// <summary>
        /// Show selected component function list view button click event handling method
        /// </summary>
        /// <param name="sender">Object sending the click event</param>
        /// <param name="e">Current click event data</param>
        private void btnComponentPropertiesFunctionsList_Click(object sender, EventArgs e)
        {
            // Change cursor to busy
            Cursor = Cursors.WaitCursor;

            // Show functions pane for this component
            VisiblePane(DatabasePaneType.ComponentFunctions);
            
            // Save component to Recent list
            databaseAccess.AddComponentToRecentList(uniqueComponentId);

            // Load functions for this component
            if (!LoadComponentFunctions(uniqueComponentId))
            {
                // No functions to display
                VisiblePane(DatabasePaneType.ComponentProperties);
            }

            // Restore cursor to default
            Cursor = Cursors.Default;
        }

        #endregion
        #region Component Properties

        /// <summary>
        /// Get references the component properties controls and attache event handlers
        /// </summary>
        private void InitComponentPropertiesControls()
        {
            // Controls are looked up by name. A renamed control in the designer makes the lookup
            // return null, and the handler wiring after it throws.
            componentPropertiesGroup = Controls["componentPropertiesGroup"] as TextPane;
            grpIdentity = componentPropertiesGroup.Controls["grpIdentity"] as GroupBox;
            grpOwnership = componentPropertiesGroup.Controls["grpOwnership"] as GroupBox;
            grpDelay = componentPropertiesGroup.Controls["grpDelay"] as GroupBox;
            grpRS232 = componentPropertiesGroup.Controls["grpRS232"] as GroupBox;
            grpComments = componentPropertiesGroup.Controls["grpComments"] as GroupBox;

            cboBrand = grpIdentity.Controls["cboBrand"] as ComboBox;
            // Brand handlers other than TextChanged are defined elsewhere in this class.
            cboBrand.SelectedIndexChanged += new EventHandler(cboBrand_SelectedIndexChanged);
            cboBrand.KeyDown += new KeyEventHandler(cboBrand_KeyDown);
            cboBrand.PreviewKeyDown += new PreviewKeyDownEventHandler(cboBrand_PreviewKeyDown);
            cboBrand.Leave += new EventHandler(cboBrand_Leave);
            cboBrand.TextChanged += new EventHandler(cboBrand_TextChanged);

            cboDevice = grpIdentity.Controls["cboDevice"] as ComboBox;
            cboDevice.SelectedIndexChanged += new EventHandler(cboDevice_SelectedIndexChanged);
            cboDevice.KeyDown += new KeyEventHandler(cboDevice_KeyDown);
            cboDevice.PreviewKeyDown += new PreviewKeyDownEventHandler(cboDevice_PreviewKeyDown);
            cboDevice.Leave += new EventHandler(cboDevice_Leave);
            cboDevice.TextChanged += new EventHandler(cboDevice_TextChanged);

            txtModelNumber = grpIdentity.Controls["txtModelNumber"] as TextBox;
            txtModelNumber.TextChanged += new EventHandler(txtModelNumber_TextChanged);

            cboControlType = grpIdentity.Controls["cboControlType"] as ComboBox;
            cboControlType.SelectedIndexChanged += new EventHandler(cboControlType_SelectedIndexChanged);

            // The delay and serial fields are committed only on Leave, not per keystroke, so
            // UpdateComponentProperties moves focus first to flush them.
            numGenericDelay = grpDelay.Controls["numGenericDelay"] as NumericUpDown;
            numGenericDelay.Leave += new EventHandler(numGenericDelay_Leave);
            numPowerOnDelay = grpDelay.Controls["numPowerOnDelay"] as NumericUpDown;
            numPowerOnDelay.Leave += new EventHandler(numPowerOnDelay_Leave);

            cboBaudRate = grpRS232.Controls["cboBaudRate"] as ComboBox;
            cboBaudRate.Leave += new EventHandler(cboBaudRate_Leave);
            cboParity = grpRS232.Controls["cboParity"] as ComboBox;
            cboParity.Leave += new EventHandler(cboParity_Leave);
            cboDataBits = grpRS232.Controls["cboDataBits"] as ComboBox;
            cboDataBits.Leave += new EventHandler(cboDataBits_Leave);
            cboStopBits = grpRS232.Controls["cboStopBits"] as ComboBox;
            cboStopBits.Leave += new EventHandler(cboStopBits_Leave);

            txtOwner = grpOwnership.Controls["txtOwner"] as TextBox;
            txtOwner.Leave += new EventHandler(txtOwner_Leave);
            txtVersion = grpOwnership.Controls["txtVersion"] as TextBox;
            txtVersion.Leave += new EventHandler(txtVersion_Leave);
            chkApproved = grpOwnership.Controls["chkApproved"] as CheckBox;
            chkApproved.Leave += new EventHandler(chkApproved_Leave);

            txtComments = grpComments.Controls["txtComments"] as TextBox;
            txtComments.TextChanged += new EventHandler(txtComments_TextChanged);

            btnComponentPropertiesComponentList = componentPropertiesGroup.Controls["btnComponentPropertiesComponentList"] as Button;
            btnComponentPropertiesComponentList.Click += new EventHandler(btnComponentPropertiesComponentList_Click);
            btnComponentPropertiesFunctionsList = componentPropertiesGroup.Controls["btnComponentPropertiesFunctionsList"] as Button;
            btnComponentPropertiesFunctionsList.Click += new EventHandler(btnComponentPropertiesFunctionsList_Click);

            // The comment warning icon is hidden or shown by the sync code. Clicking or hovering
            // it runs handlers defined elsewhere in this class.
            imgCommentsWarning = componentPropertiesGroup.Controls["imgCommentsWarning"] as PictureBox;
            imgCommentsWarning.Click += new EventHandler(imgCommentsWarning_Click);
            imgCommentsWarning.MouseEnter += new EventHandler(imgCommentsWarning_MouseEnter);
        }

        /// <summary>
        /// This method retrieves all the properties of the given device.
        /// </summary>
        /// <param name="setOfCodesID">Set of codes ID</param>
        /// <returns>True if successful, false otherwise</returns>
        /// <remarks>If "All" or nothing is selected, then this method is not invoked at all</remarks>
        private bool LoadDeviceProperties(string setOfCodesID)
        {
            // Asking again for the component already shown returns at once. The controls keep any
            // unsaved edits and are not refreshed from the database.
            if (uniqueComponentId == setOfCodesID)
            {
                // No need to reload.  Component hasn't changed.
                return true;
            }

            // Clean out any previously obtained table to ensure correct recounting of components
            if (propertiesDataTable != null)
            {
                propertiesDataTable.Dispose();
                propertiesDataTable = null;
            }

            if (databaseAccess == null)
            {
                return false;
            }

            // The id is recorded before the query. After a failed query it is cleared, so asking
            // again for the same id reloads.
            uniqueComponentId = setOfCodesID;

            // Get all of the properties of the given device
            if (!databaseAccess.GetComponentProperties(DatabaseAccess.DatabaseType.MyDatabase, uniqueComponentId, out propertiesDataTable))
            {
                uniqueComponentId = null;
                return false;
            }

            // The guard is set only after the properties are fetched. From here on, the
            // text-changed handlers ignore the control updates made while filling the form.
            loadingProperties = true;

            DataTable brandDataTable = null;

            // Fill brands into combo box
            if (databaseAccess.GetAllBrands(DatabaseAccess.DatabaseType.MyDatabase, out brandDataTable))
            {
                cboBrand.Items.Clear();
                foreach (DataRow brandRow in brandDataTable.Rows)
                {
                    cboBrand.Items.Add(brandRow[1]);
                }
            }

            // Select brand in combo box or enter brand for display in combo box
            if (cboBrand.Items.Count > 0)
            {
                // Brand and device type come from the selected row of the component grid, not from
                // the properties table, so a row must be selected when this runs. The brand field
                // is set before the combo changes, so the brand handler, which has no loading
                // guard, finds them equal and does not flag a change.
                brand = myDbDataGrid.Rows[myDbDataGrid.SelectedRows[0].Index].Cells[MyDbColumnHeaders.BrandName.ToString()].Value.ToString();
                int selectBrand = cboBrand.FindString(brand);
                if (selectBrand >= 0)
                {
                    cboBrand.SelectedIndex = selectBrand;
                }
                else
                {
                    // A brand missing from the list is set as the selected item. The combo box
                    // ignores an item that is not in its list.
                    cboBrand.SelectedItem = brand;
                }
            }

            DataTable typeDataTable = null;

            // Fill device types into combo box
            if (databaseAccess.GetAllDeviceTypes(DatabaseAccess.DatabaseType.MyDatabase, out typeDataTable))
            {
                cboDevice.Items.Clear();
                foreach (DataRow typeRow in typeDataTable.Rows)
                {
                    cboDevice.Items.Add(typeRow[1]);
                }
            }

            // Select device type in combo box or enter device type for display
            if (cboDevice.Items.Count > 0)
            {
                // The device type is also taken from the grid row and stored before the combo
                // changes, for the same reason as the brand.
                deviceType = myDbDataGrid.Rows[myDbDataGrid.SelectedRows[0].Index].Cells[MyDbColumnHeaders.TypeName.ToString()].Value.ToString();
                int selectDeviceType = cboDevice.FindString(deviceType);
                if (selectDeviceType >= 0)
                {
                    cboDevice.SelectedIndex = selectDeviceType;
                }
                else
                {
                    cboDevice.SelectedItem = deviceType;
                }
            }

            // Set model text box value
            model = propertiesDataTable.Rows[0][MyDbColumnHeaders.ModelName.ToString()].ToString();
            txtModelNumber.Text = model;

            // Fill out popup list of control types
            DataTable controlTypeDataTable = null;
            if (databaseAccess.GetControlTypes(out controlTypeDataTable))
            {
                cboControlType.Items.Clear();
                foreach (DataRow cdbtRow in controlTypeDataTable.Rows)
                {
                    cboControlType.Items.Add(cdbtRow[0]);
                }
            }

            // Initialize selected control type
            controlType = DatabaseAccess.InterpretDbStringControlType(propertiesDataTable.Rows[0][MyDbColumnHeaders.ControlType.ToString()].ToString());
            if (cboControlType.Items.Count > 0)
            {
                // The enum value is used as a list index. This relies on the database returning
                // control types in enum order.
                cboControlType.SelectedIndex = (int)controlType;
            }

            numGenericDelay.Text = propertiesDataTable.Rows[0][MyDbComponentProperties.GenericDelay.ToString()].ToString();
            genericDelay = numGenericDelay.Text;
            numPowerOnDelay.Text = propertiesDataTable.Rows[0][MyDbComponentProperties.SpecificDelay.ToString()].ToString();
            powerOnDelay = numPowerOnDelay.Text;

            // Fill out and select Baud rate
            cboBaudRate.Items.Clear();
            // Members with a value of zero or less are left out, so only real baud rates are
            // offered.
            foreach (int rateValue in Enum.GetValues(typeof(Rs232BaudRate)))
            {
                if (rateValue > 0)
                {
                    cboBaudRate.Items.Add(rateValue);
                }
            }
            Rs232BaudRate baudRateSelected = DatabaseAccess.InterpretDbStringBaudRate(propertiesDataTable.Rows[0][MyDbComponentProperties.BaudRate.ToString()].ToString());
            // Setting Text rather than SelectedIndex lets a rate outside the list still be shown.
            cboBaudRate.Text = ((int)(baudRateSelected)).ToString();
            baudRate = cboBaudRate.Text;

            // Fill out and select Parity
            cboParity.Items.Clear();
            cboParity.Items.Add(Rs232Parity.None.ToString());
            cboParity.Items.Add(Rs232Parity.Even.ToString());
            cboParity.Items.Add(Rs232Parity.Odd.ToString());
            cboParity.Items.Add(Rs232Parity.Mark.ToString());
            cboParity.Items.Add(Rs232Parity.Space.ToString());
            Rs232Parity paritySelected = DatabaseAccess.InterpretDbStringParity(propertiesDataTable.Rows[0][MyDbComponentProperties.Parity.ToString()].ToString());
            // Parity items are added in enum order (None, Even, Odd, Mark, Space), so the enum
            // value can be used as the index.
            cboParity.SelectedIndex = (int)paritySelected;
            parity = cboParity.Text;

            // Fill out and select Data bits
            cboDataBits.Items.Clear();
            foreach (int dataBitsValue in Enum.GetValues(typeof(Rs232Databits)))
            {
                if (dataBitsValue > 0)
                {
                    cboDataBits.Items.Add(dataBitsValue.ToString());
                }
            }
            // Data bits are read from the StartBits column, and UpdateComponentProperties writes
            // them back to that same column.
            Rs232Databits dataBitsSelected = DatabaseAccess.InterpretDbStringDatabits(propertiesDataTable.Rows[0][MyDbComponentProperties.StartBits.ToString()].ToString());
            cboDataBits.Text = ((int)(dataBitsSelected)).ToString();
            dataBits = cboDataBits.Text;

            // Fill out and select Stop bits
            cboStopBits.Items.Clear();
            cboStopBits.Items.Add(StringEnum.GetStringValue(Rs232Stopbits.Stopbit1));
            cboStopBits.Items.Add(StringEnum.GetStringValue(Rs232Stopbits.Stopbit1_5));
            cboStopBits.Items.Add(StringEnum.GetStringValue(Rs232Stopbits.Stopbit2));
            Rs232Stopbits stopBitsSelected = DatabaseAccess.InterpretDbStringStopbits(propertiesDataTable.Rows[0][MyDbComponentProperties.StopBits.ToString()].ToString());
            cboStopBits.SelectedIndex = (int) stopBitsSelected;
            // The stored string is taken back from the enum, not from the raw database text, so it
            // is in the same form the Leave handler produces.
            stopBits = StringEnum.GetStringValue((Rs232Stopbits)cboStopBits.SelectedIndex);

            // The IR and serial cases are handled here. The selection-changed handler returned early
            // during loading, so it did not set the group's state.
            if (controlType == DeviceControlType.IR)
            {
                grpRS232.Enabled = false;
            }
            else if (controlType == DeviceControlType.Serial)
            {
                grpRS232.Enabled = true;
            }

            // Remaining textboxes
            txtOwner.Text = propertiesDataTable.Rows[0][MyDbComponentProperties.Author.ToString()].ToString();
            owner = txtOwner.Text;
            txtVersion.Text = propertiesDataTable.Rows[0][MyDbComponentProperties.Version.ToString()].ToString();
            version = txtVersion.Text;
            chkApproved.Checked = DatabaseAccess.InterpretDbStringApproved(propertiesDataTable.Rows[0][MyDbComponentProperties.Approved.ToString()].ToString());
            approved = chkApproved.Checked;
            txtComments.Text = propertiesDataTable.Rows[0][MyDbComponentProperties.Comments.ToString()].ToString();
            comments = txtComments.Text;
            // The setters above may have raised the save flag, so it is cleared last. A freshly
            // loaded component counts as unchanged.
            updateDatabase = false;

            // This call comes after every field is loaded, so the sync comparison sees the new
            // component's identity.
            SetTemporaryComponentSyncStatus();
            
            loadingProperties = false;

            return true;
        }

        /// <summary>
        /// This method updates all the properties of the current device that's being accessed in the my library.
        /// </summary>
        private void UpdateComponentProperties()
        {
            // Set focus to another button control to ensure values aren't reverted after typed changes
            btnComponentPropertiesComponentList.Focus();

            if (!updateDatabase)
            {
                return;
            }

            // The BrandID and TypeID columns receive the brand and type names, not ids. The update
            // call is left to resolve them.
            propertiesDataTable.Rows[0][MyDbColumnHeaders.BrandID.ToString()] = brand;
            propertiesDataTable.Rows[0][MyDbColumnHeaders.TypeID.ToString()] = deviceType;
            propertiesDataTable.Rows[0][MyDbColumnHeaders.ModelName.ToString()] = model;
            propertiesDataTable.Rows[0][MyDbColumnHeaders.ControlType.ToString()] = DatabaseAccess.ConvertToDbStringControlType(controlType);
            propertiesDataTable.Rows[0][MyDbComponentProperties.GenericDelay.ToString()] = genericDelay;
            propertiesDataTable.Rows[0][MyDbComponentProperties.SpecificDelay.ToString()] = powerOnDelay;
            // The serial settings are written only for serial devices. For IR devices the stored
            // serial values stay unchanged.
            if (controlType == DeviceControlType.Serial)
            {
                propertiesDataTable.Rows[0][MyDbComponentProperties.StartBits.ToString()] = dataBits;
                propertiesDataTable.Rows[0][MyDbComponentProperties.StopBits.ToString()] = stopBits;
                propertiesDataTable.Rows[0][MyDbComponentProperties.BaudRate.ToString()] = baudRate;
                propertiesDataTable.Rows[0][MyDbComponentProperties.Parity.ToString()] = parity;
            }
            // Owner and version are written from the trimmed text boxes, not from the tracked
            // fields.
            propertiesDataTable.Rows[0][MyDbComponentProperties.Author.ToString()] = txtOwner.Text.ToString().Trim();
            propertiesDataTable.Rows[0][MyDbComponentProperties.Version.ToString()] = txtVersion.Text.ToString().Trim();
            propertiesDataTable.Rows[0][MyDbComponentProperties.Approved.ToString()] = DatabaseAccess.ConvertToDbStringApproved(chkApproved.Checked);
            // Comments are written only while the comments group is enabled. A failure to write
            // them is logged and does not stop the save.
            if (grpComments.Enabled)
            {
                try
                {
                    propertiesDataTable.Rows[0][MyDbComponentProperties.Comments.ToString()] = txtComments.Text.ToString().Trim();
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }
            // The component is always saved as not deleted.
            propertiesDataTable.Rows[0][MyDbColumnHeaders.IsDelete.ToString()] = "0";

            // Accepting the changes marks the row unchanged before it is handed to
            // UpdateComponent, which receives the table by reference and may replace it.
            propertiesDataTable.AcceptChanges();

            if (!databaseAccess.UpdateComponent(ref propertiesDataTable, true))
            {
                return;
            }

            // Retrieve model in case it was changed
            model = propertiesDataTable.Rows[0][MyDbColumnHeaders.ModelName.ToString()].ToString();
            txtModelNumber.Text = model;

            // The save flag stays set when the update fails, so a later call tries again.
            updateDatabase = false;
        }

        /// <summary>
        /// This method sets the value of the sync status icon based on changes that have been made in the My Library side
        /// </summary>
        private void SetTemporaryComponentSyncStatus()
        {
            // The warning icon is hidden first and shown again only when the comments differ from
            // those of the project copy.
            imgCommentsWarning.Visible = false;

            int selectComponentId;
            // Ids that are not numeric, or a missing project, leave the warning hidden and the
            // tool tip unchanged.
            if (databasePane != null && databasePane.ActiveProject != null && int.TryParse(uniqueComponentId, out selectComponentId))
            {
                IDbDevice componentInProject = databasePane.ActiveProject.DbSyncManager.GetDeviceFromProject(selectComponentId);
                if (componentInProject == null)
                {
                    return;
                }

                // The warning is shown only when brand, model and device type match, ignoring case,
                // the control type is equal and the comments differ. A device whose identity differs
                // from the project copy gets no comment warning.
                if (string.Compare(componentInProject.Brand, brand, true) == 0
                    && string.Compare(componentInProject.Model, model, true) == 0
                    && string.Compare(componentInProject.DeviceType, deviceType, true) == 0
                    && componentInProject.ControlType == controlType
                    && string.Compare(componentInProject.Comments, comments) != 0)
                {
                    // Identity matches the project and the comments differ - show the comment warning
                    tt.SetToolTip(imgCommentsWarning, Program.RM.GetString("Warning_Device_CommentDiffers"));
                    imgCommentsWarning.Visible = true;
                }
            }
        }

        /// <summary>
        /// Updates the conflicting comments between My Library and the selected project
        /// </summary>
        /// <returns>True if comments updated, false otherwise</returns>
        internal bool UpdateCommentConflictInProject()
        {
            if (databasePane == null)
            {
                // No database pane in use.  Disable Update Project button.
                return false;
            }

            int selectedComponentId = 0;
            if (!int.TryParse(uniqueComponentId, out selectedComponentId))
            {
                return false;
            }

            // The project is updated from the tracked comments field, so typed comments not yet
            // seen by the text-changed handler are not sent.
            if (databasePane.ActiveProject.DbSyncManager.UpdateConflictInProject(selectedComponentId, comments))
            {
                imgCommentsWarning.Visible = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates the conflicting comments between the selected project and My Library
        /// </summary>
        /// <returns>True if comments updated, false otherwise</returns>
        internal bool UpdateCommentConflictInDatabase()
        {
            if (databasePane == null)
            {
                // No database pane in use.  Disable Update My Library button.
                return false;
            }

            // Get latest comment from project
            int selectedComponentId = 0;
            if (!int.TryParse(uniqueComponentId, out selectedComponentId))
            {
                return false;
            }
            Device inProjectSyncDevice = databasePane.ActiveProject.DbSyncManager.GetDeviceFromProject(selectedComponentId) as Device;
            if (inProjectSyncDevice == null)
            {
                return false;
            }

            // Update text box with content from project
            txtComments.Text = inProjectSyncDevice.Comments;
            imgCommentsWarning.Visible = false;
            return true;
        }
        #endregion
        #region Component Functions

        /// <summary>
        /// This method retrieves all the functions that contains the given set of codes ID and loads it into the function grid
        /// </summary>
        /// <param name="setOfCodesId">Set of codes ID in string format</param>
        /// <returns>True if there were functions, false otherwise</returns>
        public bool LoadComponentFunctions(string setOfCodesId)
        {   
            // The current function row is reset before anything else, so later steps never refer
            // to a row from the previous component.
            currentFunctionRow = null;

            // Initialize variables for function grid
            functionGridLoading = true;
            // The grid-loading flag is raised before the buttons are refreshed, so handlers fired
            // while the grid is rebuilt can tell it is loading.
            initializingControls = false;
            EnableFunctionViewButtons();

            // Destroy any previously loaded function grid data source
            if (databaseAccess == null)
            {
                componentFunctionsDataGrid.DataSource = null;
                functionGridLoading = false;
                return false;
            }
            // The data source is detached before the tables behind it are disposed.
            if (componentFunctionsDataGrid.DataSource != null)
            {
                componentFunctionsDataGrid.DataSource = null;
            }
            if (addedFunctionsTable != null)
            {
                addedFunctionsTable.Dispose();
                addedFunctionsTable = null;
            }
            if (deletedFunctionsTable != null)
            {
                deletedFunctionsTable.Dispose();
                deletedFunctionsTable = null;
            }
            if (modifiedFunctionsTable != null)
            {
                modifiedFunctionsTable.Dispose();
                modifiedFunctionsTable = null;
            }
            if (componentFunctionsDataTable != null)
            {
                componentFunctionsDataTable.Dispose();
                componentFunctionsDataTable = null;
            }

            // Get component ID if component is serialized
            if (!int.TryParse(setOfCodesId, out currentComponentId))
            {
                currentComponentId = -1;
            }

            // Query database for all component info
            DataTable componentDataTable = null;
            databaseAccess.GetComponents(DatabaseAccess.DatabaseType.MyDatabase, setOfCodesId, out componentDataTable);


            // A component that is not found leaves the header label and control type from the
            // previous load.
            if (componentDataTable != null && componentDataTable.Rows.Count > 0)
            {

                // Extract component info into strings for convienience
                string componentBrand = componentDataTable.Rows[0][MyDbColumnHeaders.BrandName.ToString()].ToString();
                string componentDeviceType = componentDataTable.Rows[0][MyDbColumnHeaders.TypeName.ToString()].ToString();
                string componentModelName = componentDataTable.Rows[0][MyDbColumnHeaders.ModelName.ToString()].ToString();
                componentControlType = DatabaseAccess.InterpretDbStringControlType(componentDataTable.Rows[0][MyDbColumnHeaders.ControlType.ToString()].ToString());

                // Update label stating source controller device
                lblComponentFunctionHeader.Text = string.Format(Program.RM.GetString("Database_FunctionViewHeader"),
                    componentBrand, componentDeviceType, componentModelName);
            }

            // Adjust the grid's column styles to match the control type of the component
            SetComponentFunctionGridProperties();

            // Get function results for the given component
            if (!databaseAccess.GetComponentFunctions(DatabaseAccess.DatabaseType.MyDatabase, setOfCodesId, out componentFunctionsDataTable))
            {
                // No results found
                componentFunctionsDataGrid.DataSource = null;
                functionGridLoading = false;
                return false;
            }

            // New-row entry is handled by AddNewFunctionRow rather than by the grid itself.
            componentFunctionsDataGrid.AllowUserToAddRows = false;
            // Three display-only columns are added: a placeholder, an out-of-sync icon stored as a
            // Bitmap, and its tool tip text.
            componentFunctionsDataTable.Columns.Add(MyDatabaseView.FunctionColumnHeaders.DummyColumn.ToString());
            componentFunctionsDataTable.Columns.Add(MyDatabaseView.FunctionColumnHeaders.OutOfSync.ToString(), typeof(Bitmap));
            componentFunctionsDataTable.Columns.Add(MyDatabaseView.FunctionColumnHeaders.ToolTipText.ToString());

            // Adjust column names to match needed values
            foreach (DataRow functionRow in componentFunctionsDataTable.Rows)
            {
                // Control types other than IR and serial leave the row's duration and repeat
                // columns unchanged.
                switch (componentControlType)
                {
                    case DeviceControlType.IR:
                        // Set generic delay if one has been specified
                        IrDuration irDuration = DatabaseAccess.InterpretDbStringIRDuration(functionRow[MyDatabaseView.FunctionColumnHeaders.Duration.ToString()].ToString());
                        // A default IR duration is shown as localized text instead of a number.
                        if (irDuration.Type == IrDurationType.WhilePressed)
                        {
                            functionRow[MyDatabaseView.FunctionColumnHeaders.Duration.ToString()] = Program.RM.GetString("Database_DefaultDuration");
                        }
                        else
                        {
                            functionRow[MyDatabaseView.FunctionColumnHeaders.Duration.ToString()] = DatabaseAccess.ConvertDBGridDurationForDisplay(irDuration);
                        }
                        break;
                    case DeviceControlType.Serial:
                        // Set delay type column and delay value depending on setting
                        bool repeat = DatabaseAccess.InterpretDbStringRepeatFlag(functionRow[MyDatabaseView.FunctionColumnHeaders.RepeatFlag.ToString()].ToString());
                        if (repeat)
                        {
                            // Repeat value type - milliseconds
                            functionRow[MyDatabaseView.FunctionColumnHeaders.RepeatFlag.ToString()] = Program.RM.GetString("Database_RepeatValue");

                            // Automatically set values to max in case decimal value is out of bounds for float
                            uint repeatDuration = DatabaseAccess.InterpretDbStringRSDuration(functionRow[MyDatabaseView.FunctionColumnHeaders.Duration.ToString()].ToString());
                            // Only durations above 500 are converted to seconds and capped at 0.5.
                            // For example, 800 gives 0.8, which is capped to 0.5. A value of 500
                            // or less stays as the raw number.
                            if (repeatDuration > 500) // milliseconds is greater than half a second
                            {
                                float repeatInSeconds = 0;
                                // The uint is parsed from its text, and the parse result is
                                // ignored. A failed parse leaves 0.
                                float.TryParse(repeatDuration.ToString(), out repeatInSeconds);
                                repeatInSeconds = repeatInSeconds / 1000; // Convert to seconds
                                if (repeatInSeconds > 0.5f)
                                {
                                    // Repeat duration is greater than maximum allowed
                                    repeatInSeconds = 0.5f;
                                }
                                functionRow[MyDatabaseView.FunctionColumnHeaders.Duration.ToString()] = repeatInSeconds;
                            }
                        }
                        else
                        {
                            // Non-repeat value type - x1
                            functionRow[MyDatabaseView.FunctionColumnHeaders.RepeatFlag.ToString()] = Program.RM.GetString("Database_NoRepeatValue");
                            functionRow[MyDatabaseView.FunctionColumnHeaders.Duration.ToString()] = Program.RM.GetString("Database_SendOnce");
                        }
                        break;
                }

                // Dummy column is needed since one row must be highlighted at all times and we must be able to add a row at
                // the end (hence the PROBLEM: (Last row highlable: Mouse enter + Key arrow down) with column "Function"
                functionRow[MyDatabaseView.FunctionColumnHeaders.DummyColumn.ToString()] = "0";
            }

            // Bind results to the function grid for display
            componentFunctionsDataGrid.AutoGenerateColumns = false;
            // The grid binds to the default view, so sorting and filtering on the view apply
            // without changing the table.
            componentFunctionsDataGrid.DataSource = componentFunctionsDataTable.DefaultView;

            // Capture function grid binding manager in case we need to do manual reordering
            functionsBindingManager = componentFunctionsDataGrid.BindingContext[componentFunctionsDataGrid.DataSource, componentFunctionsDataGrid.DataMember];

            // Initialize all relevant controls for current function and control type
            ShowRelatedControls();
            componentFunctionsDataGrid.Focus();
            EnableFunctionViewButtons();

            // The loading flag is cleared before the first row is selected, so the selection
            // handlers run normally for that selection.
            functionGridLoading = false;

            if (componentFunctionsDataGrid.Rows.Count > 0)
            {
                // Deselecting and then selecting again makes sure the selection-changed event
                // fires even if row 0 was already selected.
                componentFunctionsDataGrid.Rows[0].Selected = false;
                componentFunctionsDataGrid.Rows[0].Selected = true;
            }

            // Highlight function names whose sync data doesn't match the equivelant name in the component definition
            MarkOutOfSyncFunction();

            // Changes are accepted after the out-of-sync marking, so the marking and display
            // conversions are not counted as user edits. The blank row added next is not accepted
            // here.
            componentFunctionsDataTable.AcceptChanges();

            // Add blank row if no other functions exist so that the mouse can show the green highlight box
            AddNewFunctionRow();

            // Enable event handlers on IR radio buttons
            SubscribeToTestIrEvents();

            // Disable Test and Learn buttons for all added function rows
            DisableTestAndLearnIrButtonCells();

            // Set up control side disable/enable
            if (componentControlType == DeviceControlType.Serial)
            {
                // With neither radio button checked, both serial text boxes and the delimiter
                // button keep their previous enabled state.
                if (radSerialHex.Checked)
                {
                    txtSerialCodeHex.Enabled = true;
                    txtSerialCodeAscii.Enabled = false;
                    btnAsciiLimiters.Enabled = false;
                }
                else if (radSerialAscii.Checked)
                {
                    txtSerialCodeHex.Enabled = false;
                    txtSerialCodeAscii.Enabled = true;
                    btnAsciiLimiters.Enabled = true;
                }
            }

            return true;
        }

        /// <summary>
        /// This method enables user to enter a new function in the grid
        /// </summary>
        public void InsertNewFunction()
        {
            // Put focus into grid, ensure last row is highlighted
            componentFunctionsDataGrid.Focus();
            // The last row is the blank entry row, so this always places the caret in the
            // function-name cell of the row meant for new input.
            componentFunctionsDataGrid.CurrentCell = componentFunctionsDataGrid[componentFunctionsDataGrid.Columns[MyDbFunctionHeaders.FunctionName.ToString()].Index, componentFunctionsDataGrid.Rows.Count - 1];
            // Passing true selects the cell's existing content, so typing replaces it.
            componentFunctionsDataGrid.BeginEdit(true);
        }

        /// <summary>
        /// This method deletes the currently selected function row
        /// </summary>
        public void DeleteSelectedFunction()
        {
            DeleteFunctionRow();
        }

        /// <summary>
        /// This method duplicates the currently selected function row
        /// </summary>
        public void DuplicateSelectedFunction()
        {
            DuplicateFunctionRow();
        }

        /// <summary>
        /// This method determines if the function duplicate action is enabled
        /// </summary>
        /// <returns>True if duplicate is enabled, false otherwise</returns>
        public bool IsDuplicateFunctionEnabled()
        {
            // A single row may be only the blank entry row, so duplication needs at least two
            // rows.
            if (componentFunctionsDataGrid.RowCount <= 1)
            {
                // No rows, no selection, or new entry row
                return false;
            }

            return (componentFunctionsDataGrid.SelectedRows.Count > 0);
        }
        #endregion
    #endregion
    }
}
