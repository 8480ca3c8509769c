/*
 * Lets the user pick which Advanced extender, and which of its serial ports, a Lutron lighting
 * activity uses. Load binds the named child controls and must run first. RefreshPage then attaches
 * the activity, but the extender list and port combo are only filled once the tab has been entered
 * (OnEnter); after that, refreshes fill them at once. User choices are submitted as
 * LutronActivityExtenderCommand and LutronActivityExtenderPortCommand, and the controls are
 * re-synced from the activity when a command is rejected. Events from the activity, its data
 * manager and each extender keep the controls in step, and the submit flag is cleared during
 * programmatic updates so they raise no commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Forms;
using Zentevik.Pronto.Editor;
using Zentevik.Pronto.Controls;

namespace Zentevik.Pronto.Editor
{
    public class LutronSettingPage : TabPage
    {
        /// <summary>
        /// Taken from the active project each time a new activity is attached, and cleared by
        /// Reset.
        /// </summary>
        CommandManager commandManager;
        LutronLightingActivity activity = null;
        /// <summary>
        /// Set on the first OnEnter; until then the lists stay empty and the data manager is not
        /// watched.
        /// </summary>
        bool activated = false;
        /// <summary>
        /// False while the code itself changes check states or the combo selection, so the
        /// ItemCheck and SelectedIndexChanged handlers do not turn those changes into commands.
        /// </summary>
        bool submit = true;
        ExtenderListView extenderList;
        ComboBox portsCombo;
        GroupBox portsGroup;
        /// <summary>
        /// Parallel to portsCombo.Items: the combo shows port.ToString() and ports[i] holds the
        /// port for combo index i, so both are cleared and filled together.
        /// </summary>
        Collection<ExtenderPort> ports = new Collection<ExtenderPort>();

        /// <summary>
        /// Resolves the controls by name from the designer layout and wires the list and combo
        /// handlers. Each call attaches the handlers again, so a second call would make each event
        /// run its handler twice.
        /// </summary>
        public void Load()
        {
            this.portsGroup = this.Controls["LutronSettingGroupBox"] as GroupBox;
            this.portsCombo = this.Controls["LutronSettingGroupBox"].Controls["LutronSettingsComboBox"] as ComboBox;
            this.extenderList = this.Controls["LutronSettingExtenderListView"] as ExtenderListView;
            this.portsCombo.Items.Clear();
            this.ports.Clear();
            this.extenderList.ItemCheck += new ItemCheckEventHandler(ExtenderList_ItemCheck);
            this.portsCombo.SelectedIndexChanged += new EventHandler(PortsCombo_SelectedIndexChanged);
        }

        /// <summary>
        /// Switches the page to another activity. Passing the same activity does nothing, and a
        /// null or non-Lutron activity resets the page. The old activity's subscriptions are
        /// dropped first so it no longer calls into this page.
        /// </summary>
        public void RefreshPage(Activity givenactivity)
        {
            LutronLightingActivity activityTemp = givenactivity as LutronLightingActivity;
            if (this.activity == activityTemp) // do nothing
                return;

            if (this.activity != null)
            {
                this.UnsubscribeToDatamanagerEvents(this.activity.DataManager);
                this.UnsubscribeToLutronActivityEvents();
            }

            if (activityTemp == null)
                this.Reset();
            else
            {
                this.commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
                this.activity = activityTemp;
                this.SubscribeToLutronActivityEvents();
                // Before the first OnEnter only the activity subscription is made; OnEnter does
                // the loading later.
                if (this.activated)
                {
                    this.SubscribeToDatamanagerEvents(this.activity.DataManager);
                    this.LoadExtenders();
                    this.SetPortSelection();
                }
            }
        }

        /// <summary>
        /// Detaches from the activity, its data manager and every extender the data manager lists,
        /// then empties the controls and the port list.
        /// </summary>
        public void Reset()
        {
            this.UnsubscribeToLutronActivityEvents();
            if (this.activity != null)
            {
                this.UnsubscribeToDatamanagerEvents(this.activity.DataManager);
                Collection<Extender> extenders = this.activity.DataManager.GetExtenders();
                for (int i = 0; i < extenders.Count; i++)
                {
                    this.UnsubscribeToExtenderEvents(extenders[i]);
                }
            }
            this.commandManager = null;
            this.activity = null;
            this.extenderList.Items.Clear();
            this.portsCombo.Items.Clear();
            this.ports.Clear();
        }

        /// <summary>
        /// Rebuilds the list with one row per Advanced extender, tagging each row with its
        /// Extender. Every extender, shown or not, stays subscribed, so a later model change to
        /// Advanced can add it.
        /// </summary>
        private void LoadExtenders()
        {
            this.extenderList.Items.Clear();
            Collection<Extender> extenders = this.activity.DataManager.GetExtenders();
            for (int i = 0; i < extenders.Count; i++)
            {
                // Unsubscribing before subscribing keeps a single handler per extender across
                // repeated reloads.
                this.UnsubscribeToExtenderEvents(extenders[i]);
                if (extenders[i].Model == ExtenderModel.Advanced)
                {
                    ListViewItem item = this.extenderList.Items.Add(extenders[i].ToString());
                    item.SubItems.Add(Program.RM.GetString("AdvancedExtender"));
                    item.Tag = extenders[i];
                }
                this.SubscribeToExtenderEvents(extenders[i]);
            }
            // Re-checks the row for the activity's extender and shows or hides the port group.
            this.SetExtenderSelection();
        }

        /// <summary>
        /// Fills the combo with the extender's serial ports only. It selects the port matching the
        /// current combo choice, or the activity's port if nothing is chosen, and falls back to the
        /// first entry. Example: ports IR, serial A and serial B with last port B give combo items
        /// A and B, with index 1 selected.
        /// </summary>
        private void LoadPorts(Extender extender)
        {
            // Clearing and refilling the combo would otherwise submit port commands.
            this.submit = false;
            ExtenderPort lastPort = this.activity.ExtenderPort;
            if (this.portsCombo.SelectedIndex >= 0)
                lastPort = this.ports[this.portsCombo.SelectedIndex];

            this.portsCombo.Items.Clear();
            this.ports.Clear();
            int selectedIndex = 0;
            if (extender != null)
            {
                foreach (ExtenderPort port in extender.GetPorts())
                {
                    if (port.Type == PortType.Serial)
                    {
                        int index = portsCombo.Items.Add(port.ToString());
                        this.ports.Add(port);
                        if (port.IsSameAs(lastPort))
                            selectedIndex = index;
                    }
                }
            }
            // With no serial ports, or a null extender, the combo stays empty and unselected. The
            // fallback to index 0 is only displayed, not submitted, because submit is false here.
            if (this.portsCombo.Items.Count > 0)
                this.portsCombo.SelectedIndex = selectedIndex;

            this.submit = true;
        }

        /// <summary>
        /// Checks only the row tagged with the activity's extender and loads that extender's ports.
        /// The port group is shown only if such a row exists, so with no extender, or one that is
        /// not Advanced, the group is hidden.
        /// </summary>
        private void SetExtenderSelection()
        {
            this.submit = false;
            bool microExtender = true;
            for (int i = 0; i < this.extenderList.Items.Count; i++)
            {
                if (this.activity != null && this.activity.Extender != null
                    && this.activity.Extender.Equals(this.extenderList.Items[i].Tag as Extender))
                {
                    microExtender = false;
                    this.extenderList.Items[i].Checked = true;
                    this.LoadPorts(this.activity.Extender);
                }
                else
                    this.extenderList.Items[i].Checked = false;
            }

            if (microExtender)
                this.portsGroup.Hide();
            else
                this.portsGroup.Show();

            this.submit = true;
        }

        /// <summary>
        /// Selects the combo entry matching the activity's port, stopping at the first match. With
        /// no match the index becomes -1, which clears the selection.
        /// </summary>
        private void SetPortSelection()
        {
            this.submit = false;
            int comboIndex = -1;
            for (int i = 0; i < this.ports.Count && comboIndex < 0; i++)
            {
                if (this.activity != null)
                {
                    if (this.activity.ExtenderPort.IsSameAs(this.ports[i]))
                        comboIndex = i;
                }
            }
            this.portsCombo.SelectedIndex = comboIndex;
            this.submit = true;
        }

        /// <summary>
        /// The extender of the first checked row, or null when no row is checked.
        /// </summary>
        Extender SelectedExtender
        {
            get
            {
                for (int i = 0; i < this.extenderList.Items.Count; i++)
                {
                    if (this.extenderList.Items[i].Checked)
                        return this.extenderList.Items[i].Tag as Extender;
                }

                return null;
            }
        }

        /// <summary>
        /// The port for the combo selection. With nothing selected, a new default ExtenderPort is
        /// returned rather than null.
        /// </summary>
        ExtenderPort SelectedPort
        {
            get
            {
                if (this.portsCombo.SelectedIndex >= 0)
                    return this.ports[this.portsCombo.SelectedIndex];

                return new ExtenderPort();
            }
        }

        /// <summary>
        /// Performs the deferred first load the first time the tab is entered; later entries only
        /// call the base.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);

            if (!this.activated)
            {
                this.activated = true;
                if (this.activity != null)
                {
                    this.SubscribeToDatamanagerEvents(this.activity.DataManager);
                    this.LoadExtenders();
                    this.SetPortSelection();
                }
            }
        }

        /// <summary>
        /// ItemCheck runs before the check state changes. Checking a row other than the assigned
        /// extender submits a command to assign it; unchecking the assigned extender submits one
        /// that clears it with null. A rejected command is disposed and the checks are re-synced
        /// from the activity, and a rejected check is also reverted. Afterwards the ports and the
        /// port group follow whatever extender the activity now holds.
        /// </summary>
        private void ExtenderList_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (extenderList.Items.Count <= 0)
                return;

            Extender oldExtender = this.activity.Extender;
            Extender newExtender = this.extenderList.Items[e.Index].Tag as Extender;
            if (e.NewValue == CheckState.Checked)
            {
                if (e.Index != -1)
                {
                    this.extenderList.SelectedExtenderIndex = e.Index;
                    this.extenderList.Items[e.Index].Selected = true;
                }

                if (this.submit && !newExtender.Equals(oldExtender))
                {
                    LutronActivityExtenderCommand command = new LutronActivityExtenderCommand(this.activity, newExtender);
                    if (!this.commandManager.SubmitCommand(this, command))
                    {
                        command.Dispose();
                        command = null;
                        this.SetExtenderSelection();
                        // Cancels the pending check so the row keeps its previous state.
                        e.NewValue = e.CurrentValue;
                    }
                    // Re-read so the port reload below uses the extender the command actually left
                    // on the activity.
                    oldExtender = this.activity.Extender;
                }
            }
            else if (this.submit && newExtender.Equals(oldExtender))
            {
                LutronActivityExtenderCommand command = new LutronActivityExtenderCommand(this.activity, null);
                if (!this.commandManager.SubmitCommand(this, command))
                {
                    command.Dispose();
                    command = null;
                    this.SetExtenderSelection();
                }
                oldExtender = this.activity.Extender;
            }

            this.LoadPorts(oldExtender);
            if (oldExtender != null)
                this.portsGroup.Show();
            else
                this.portsGroup.Hide();
        }

        /// <summary>
        /// Submits the chosen port unless the change came from code. On rejection the combo is set
        /// back to the activity's port.
        /// </summary>
        private void PortsCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.submit)
                return;
            LutronActivityExtenderPortCommand command = new LutronActivityExtenderPortCommand(this.activity, this.SelectedPort);
            if (!this.commandManager.SubmitCommand(this, command))
            {
                command.Dispose();
                command = null;
                this.SetPortSelection();
            }
        }

        /// <summary>
        /// Null data managers are ignored. The matching unsubscribe removes this handler again
        /// because delegates to the same method on the same object compare equal.
        /// </summary>
        private void SubscribeToDatamanagerEvents(DataManager dataManager)
        {
            if (dataManager == null)
                return;

            dataManager.ExtenderListChanged += new EventHandler<ExtenderListChangeEventArgs>(this.DataManager_ExtenderListChanged);
        }

        private void UnsubscribeToDatamanagerEvents(DataManager dataManager)
        {
            if (dataManager == null)
                return;

            dataManager.ExtenderListChanged -= new EventHandler<ExtenderListChangeEventArgs>(this.DataManager_ExtenderListChanged);
        }

        private void SubscribeToExtenderEvents(Extender extender)
        {
            if (extender == null)
                return;

            extender.ExtenderAttributeChanged += new EventHandler<ExtenderAttributeChangeEventArgs>(this.Extender_ExtenderAttributeChanged);
        }

        private void UnsubscribeToExtenderEvents(Extender extender)
        {
            if (extender == null)
                return;

            extender.ExtenderAttributeChanged -= new EventHandler<ExtenderAttributeChangeEventArgs>(this.Extender_ExtenderAttributeChanged);
        }

        private void SubscribeToLutronActivityEvents()
        {
            if (this.activity == null)
                return;

            this.activity.LutronActivityAttributeChanged += new EventHandler<LutronActivityAttributeChangeEventArgs>(LutronActivity_AttributeChanged);
        }

        private void UnsubscribeToLutronActivityEvents()
        {
            if (this.activity == null)
                return;

            this.activity.LutronActivityAttributeChanged -= new EventHandler<LutronActivityAttributeChangeEventArgs>(LutronActivity_AttributeChanged);
        }

        /// <summary>
        /// Skips changes this page initiated, since its controls already show them; otherwise
        /// re-syncs the port and/or extender selection.
        /// </summary>
        private void LutronActivity_AttributeChanged(object sender, LutronActivityAttributeChangeEventArgs e)
        {
            if (e.Initiator == this)
                return;

            if (e.ExtenderPortChanged)
                this.SetPortSelection();

            if (e.ExtenderChanged)
                this.SetExtenderSelection();
        }

        /// <summary>
        /// On removal the extender is unsubscribed here because GetExtenders no longer returns it,
        /// so the unsubscribe loop in LoadExtenders would not reach it.
        /// </summary>
        private void DataManager_ExtenderListChanged(object sender, ExtenderListChangeEventArgs e)
        {
            if (e.Added)
                this.LoadExtenders();

            if (e.Removed)
            {
                this.UnsubscribeToExtenderEvents(e.Extender);
                this.LoadExtenders();
            }
        }

        /// <summary>
        /// Reacts only to model changes. An extender that becomes Advanced triggers a reload that
        /// adds its row. Any other model removes the extender's row, first hiding the port group if
        /// it was the checked one. The extender stays subscribed, so it can reappear later.
        /// </summary>
        private void Extender_ExtenderAttributeChanged(object sender, ExtenderAttributeChangeEventArgs e)
        {
            if (e.ModelChanged)
            {
                Extender extender = sender as Extender;
                if (extender.Model == ExtenderModel.Advanced)
                    this.LoadExtenders();
                else
                {
                    if (extender == this.SelectedExtender)
                        portsGroup.Hide();
                    for (int i = 0; i < this.extenderList.Items.Count; i++)
                    {
                        if (extender.Equals(this.extenderList.Items[i].Tag))
                        {
                            this.extenderList.Items[i].Remove();
                            return;
                        }
                    }
                }
            }
        }
    }
}
