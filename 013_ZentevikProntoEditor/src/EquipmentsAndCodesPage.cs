/*
 * Shows the active project's equipment on one tab page: the devices, the selected device's
 * functions and delays, the extenders with their ports, and the device location. Setting
 * ViewManager leads to ActiveSolution and then to DataManager, and each DataManager change clears
 * the page, subscribes to the new manager and reloads the devices and extenders. Selecting a
 * device row runs ShowDeviceFunctions, ShowDeviceLocation and SelectExtenderForDevice, and the
 * device, function, delay and extender events keep single rows in step afterwards. User edits
 * become commands submitted to the active project's CommandManager. The shared loadingProperties
 * flag keeps the edit handlers from submitting commands while code changes the controls, and
 * InitControls must run before any other member because it finds the child controls and wires
 * their events.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using Zentevik.Pronto.Controls;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// InitControls finds the page's child controls by name, so they must already be on the page
    /// when it is called; until then every control field is null.
    /// </summary>
    public class EquipmentsAndCodesPage : TabPage
    {
        /// <summary>
        /// Each row's Tag holds its Device, and SelectedDevice and IndexOf(Device) depend on that
        /// to map rows back to devices.
        /// </summary>
        MultiImageListView projectDevicesList;
        /// <summary>
        /// Holds the selected device's functions first, then its general delay and then its
        /// power-on delay; each row's Tag is a Function or a DeviceDelay.
        /// </summary>
        MultiImageListView deviceFunctionsList;
        /// <summary>
        /// One row per extender; SelectExtenderForDevice checks the row of the selected device's
        /// extender, and ItemCheck on these rows submits extender commands.
        /// </summary>
        ExtenderListView extenderListView;
        /// <summary>
        /// Shows port names as strings only; the ExtenderPort objects behind them are kept in the
        /// ports field and matched by their ToString text.
        /// </summary>
        ComboBox extenderPorts;
        TextBoxControl deviceLocation;
        /// <summary>
        /// Created once in InitControls and reused for every replace, so its selected values stay
        /// set from one ShowDialog call to the next.
        /// </summary>
        ReplaceDeviceDialog replaceDeviceDlg;
        ToolStrip buildingBlockToolStrip;
        ToolStripButton deleteDevice;
        ToolStripButton replaceDevice;
        ToolStripButton syncedWithMyDB;
        ToolStripButton addDevice;
        ViewManager viewManager;
        DataManager dataManager;
        /// <summary>
        /// Updated from the DragObject on each QueryContinueDrag while a function or delay drag is
        /// running.
        /// </summary>
        Cursor dragCursor = Cursors.Default;
        /// <summary>
        /// Each value is an index into the icons collection, so the order of the Add calls in the
        /// constructor must match these numbers.
        /// </summary>
        enum EquipmentAndCodesIcons
        {
            IrFunction = 0,
            RsFunction = 1,
            Warning = 2,
            PowerOnDelay = 3,
            GenericDelay = 4,
            Device = 5
        }
        /// <summary>
        /// Shared by both MultiImageListViews; SetItemImageAt and ImageIndex take positions from
        /// EquipmentAndCodesIcons.
        /// </summary>
        Collection<Bitmap> icons = new Collection<Bitmap>();
        Solution activeSolution;
        /// <summary>
        /// Full port list of the extender last given to LoadExtenderPorts, or null; the combo may
        /// show only part of it, filtered by control type, so combo positions and list positions
        /// can differ.
        /// </summary>
        Collection<ExtenderPort> ports;
        /// <summary>
        /// True while code sets extender checks, the port selection or the location text, so the
        /// ItemCheck and port handlers return without submitting a command for a change the user
        /// did not make.
        /// </summary>
        bool loadingProperties;
        /// <summary>
        /// Set when a drag starts in deviceFunctionsList and set back to null on drop or cancel;
        /// GiveFeedback changes cursors only while it is not null.
        /// </summary>
        DragObject dragObject;
        ImageDragDrop dragImage;

        /// <summary>
        /// Adds the icons in the same order as the EquipmentAndCodesIcons values, e.g. Warning is
        /// index 2 because it is added third.
        /// </summary>
        public EquipmentsAndCodesPage()
        {
            icons.Add(Zentevik.Pronto.Editor.Properties.Resources.functionIR);
            icons.Add(Zentevik.Pronto.Editor.Properties.Resources.functionRS);
            icons.Add(Zentevik.Pronto.Editor.Properties.Resources.warning);
            icons.Add( Zentevik.Pronto.Editor.Properties.Resources.functionPowerOnDelay);
            icons.Add(Zentevik.Pronto.Editor.Properties.Resources.functionGeneralDelay);
            icons.Add(Zentevik.Pronto.Editor.Properties.Resources.device);
        }
        /// <summary>
        /// A null view manager is ignored and the page is left as it is.
        /// </summary>
        public void PopulateProjectDatabase(ViewManager viewmgr)
        {
            if (viewmgr != null)
            {
                ClearProjectDatabase();
                // This assignment can already reload through the DataManager setter when the
                // manager changes; the two loads below reload again, so the page is rebuilt even
                // when the manager stays the same.
                ViewManager = viewmgr;
                LoadDevices(true);
                LoadExtenders();
            }
        }
        /// <summary>
        /// Each lookup walks nested containers by name; if a container name is missing, the indexer
        /// returns null and the next .Controls call throws.
        /// </summary>
        public void InitControls()
        {
            extenderPorts = this.Controls["eqCodesTableLayoutPanel"].Controls["portTableLayoutPanel"].Controls["extenderPorts"] as ComboBox;
            extenderListView = this.Controls["eqCodesTableLayoutPanel"].Controls["extenderListView"] as ExtenderListView;
            deviceLocation = this.Controls["eqCodesTableLayoutPanel"].Controls["locationTableLayoutPanel"].Controls["deviceLocation"] as TextBoxControl;

            projectDevicesList = this.Controls["eqCodesTableLayoutPanel"].Controls["projectDevicesList"] as MultiImageListView;
            projectDevicesList.Icons = icons;
            projectDevicesList.Columns.Add("ImageColumn");
            projectDevicesList.Columns.Add("DeviceColumn");
            // The image column is as wide as the Warning icon plus 5 pixels, e.g. a 16-pixel icon
            // gives a 21-pixel column; the 80-pixel text column is widened later by
            // AdjustColumnWidth.
            projectDevicesList.Columns[0].Width = icons[(int)EquipmentAndCodesIcons.Warning].Width + 5;
            projectDevicesList.Columns[1].Width = 80;

            deviceFunctionsList = this.Controls["eqCodesTableLayoutPanel"].Controls["deviceFunctionsList"] as MultiImageListView;
            deviceFunctionsList.Icons = icons;
            deviceFunctionsList.Columns.Add("ImageColumn");
            deviceFunctionsList.Columns.Add("FunctionColumn");
            deviceFunctionsList.Columns[0].Width = icons[(int)EquipmentAndCodesIcons.Warning].Width + 5;
            deviceFunctionsList.Columns[1].Width = 80;

            buildingBlockToolStrip = this.Controls["buildingBlockToolStrip"] as ToolStrip;
            deleteDevice = buildingBlockToolStrip.Items["deleteDevice"] as ToolStripButton;
            replaceDevice = buildingBlockToolStrip.Items["replaceDevice"] as ToolStripButton;
            syncedWithMyDB = buildingBlockToolStrip.Items["synchronizeDevice"] as ToolStripButton;
            addDevice = buildingBlockToolStrip.Items["addDevice"] as ToolStripButton;

            replaceDeviceDlg = new ReplaceDeviceDialog();

            this.projectDevicesList.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(projectDevicesList_ItemSelectionChanged);
            this.extenderListView.ItemCheck += new ItemCheckEventHandler(extenderListView_ItemCheck);
            this.extenderPorts.SelectionChangeCommitted += new EventHandler(extenderPorts_SelectionChangeCommitted);
            // Leaving the combo runs the same handler as a committed selection; the IsSameAs check
            // there stops a repeat when the port has not changed.
            this.extenderPorts.Leave +=new EventHandler(extenderPorts_SelectionChangeCommitted);
            this.deviceLocation.KeyDown += new KeyEventHandler(deviceLocation_KeyDown);
            this.deviceLocation.Leave += new EventHandler(deviceLocation_Leave);
            // Routes undo and redo from the location box to the project's CommandManager, so they
            // undo project commands.
            this.deviceLocation.HandleUndoRedo +=new EventHandler<UndoRedoEventArgs>(deviceLocation_HandleUndoRedo);
            this.deviceFunctionsList.ItemDrag += new ItemDragEventHandler(deviceFunctionsList_ItemDrag);
            this.deviceFunctionsList.QueryContinueDrag += new QueryContinueDragEventHandler(deviceFunctionsList_QueryContinueDrag);
            this.deviceFunctionsList.GiveFeedback += new GiveFeedbackEventHandler(deviceFunctionsList_GiveFeedback);
            deleteDevice.Click += new EventHandler(deleteDevice_Click);
            replaceDevice.Click += new EventHandler(replaceDevice_Click);
            syncedWithMyDB.Click += new EventHandler(syncedWithMyDB_Click);
            addDevice.Click += new EventHandler(addDevice_Click);
        }

        #region Private Properties
        /// <summary>
        /// Unsubscribes from the current manager through the DataManager property but does not
        /// change the dataManager field; the DataManager setter calls this first and only then
        /// stores the new manager.
        /// </summary>
        public void ClearProjectDatabase()
        {
            UnsubscribeToDataManagerEvents(DataManager);
            ClearDeviceList();
            ClearFunctionsList();
            LoadExtenderPorts(null);
            ShowDeviceLocation(null);
        }

        /// <summary>
        /// Delete is offered only while the device list itself has focus and a row is selected.
        /// </summary>
        public bool IsDeleteAllowed()
        {
            if (projectDevicesList.ContainsFocus && SelectedDevice != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A rejected command is disposed and the page stays unchanged; on success the row is
        /// removed here, because datamanager_DeviceListChanged ignores events whose Initiator is
        /// this page.
        /// </summary>
        public void PerformDelete()
        {
            Device device = SelectedDevice;
            if (device == null || DataManager == null)
            {
                return;
            }

            DeviceDeleteCommand command = new DeviceDeleteCommand(device, DataManager);
            if (!ActiveSolution.ActiveProject.CommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
                command = null;
                return;
            }

            // Chooses the row that moves into the deleted row's place, e.g. with three rows and
            // row 2 deleted, two rows remain and index is clamped to 1; deleting the only row
            // leaves index -1.
            int index = IndexOf(device);
            projectDevicesList.Items.RemoveAt(index);
            if (index >= projectDevicesList.Items.Count)
            {
                index = projectDevicesList.Items.Count - 1;
            }

            // No devices remain, so the detail panels are emptied and the device buttons and
            // extender checkboxes are turned off.
            if (index < 0)
            {
                ClearFunctionsList();
                LoadExtenderPorts(null);
                ShowDeviceLocation(null);
                deleteDevice.Enabled = false;
                replaceDevice.Enabled = false;
                syncedWithMyDB.Enabled = false;
                extenderListView.CheckBoxes = false;
                
            }
            else
            {
                // Selecting the row raises ItemSelectionChanged, which fills the functions,
                // location and extender panels for that device.
                projectDevicesList.Items[index].Selected = true;
                projectDevicesList.Items[index].Focused = true;
                extenderListView.CheckBoxes = true;
            }
        }

        /// <summary>
        /// Moves focus to the first checked extender and scrolls it into view; with no checked row
        /// nothing happens.
        /// </summary>
        public void SetFocusToExtenders()
        {
            if (extenderListView.CheckedIndices.Count > 0)
            {
                int index;
                    index = extenderListView.CheckedIndices[0];

                extenderListView.SetFocusOnCheckedItem(index);
                extenderListView.EnsureVisible(index);
            }
        }

        /// <summary>
        /// The location box commits only on Enter or Leave, so toolbar actions call this first to
        /// submit typed text before their own command.
        /// </summary>
        public void CommitUnsavedWork()
        {
            if (deviceLocation.ContainsFocus)
            {
                SubmitDeviceLocationCommand();
            }
        }

        /// <summary>
        /// The icon is Device only when the device is Valid and SyncedWithMyDb and Warning
        /// otherwise; the tooltip is ValidityReason in every case, and only that row is repainted.
        /// </summary>
        public void UpdateProjectComponentIcon(Device device)
        {
            int index = IndexOf(device);
            if (index >= 0)
            {
                ListViewItem item = projectDevicesList.Items[index];
                item.ToolTipText = device.ValidityReason;
                if (device.Valid)
                {
                    if (device.SyncedWithMyDb)
                    {
                        projectDevicesList.SetItemImageAt(index, (int)EquipmentAndCodesIcons.Device);
                    }
                    else
                    {
                        projectDevicesList.SetItemImageAt(index, (int)EquipmentAndCodesIcons.Warning);
                    }
                }
                else
                {
                    projectDevicesList.SetItemImageAt(index, (int)EquipmentAndCodesIcons.Warning);
                }
                projectDevicesList.Invalidate(item.Bounds);
            }
        }

        /// <summary>
        /// Setting this also sets ActiveSolution from the view manager, or to null, which leads on
        /// to DataManager and a reload.
        /// </summary>
        public ViewManager ViewManager
        {
            get
            {
                return viewManager;
            }
            set
            {
                viewManager = value;
                if (viewManager != null)
                {
                    ActiveSolution = viewManager.ActiveSolution;
                }
                else
                {
                    ActiveSolution = null;
                }
            }
        }

        /// <summary>
        /// Assigning the same solution does nothing, so no events are subscribed twice and no sync
        /// is repeated.
        /// </summary>
        Solution ActiveSolution
        {
            get
            {
                return activeSolution;
            }
            set
            {
                if (activeSolution == value)
                {
                    return;
                }
                if (activeSolution != null)
                {
                    // Removal works with a newly created delegate because delegates compare equal
                    // when their target and method match.
                    activeSolution.ActiveProjectChanged -= new Solution.ActiveProjectChangedEventHandler(activeSolution_ActiveProjectChanged);
                    DataManager = null;
                }
                activeSolution = value;

                if (activeSolution != null)
                {
                    activeSolution.ActiveProjectChanged += new Solution.ActiveProjectChangedEventHandler(activeSolution_ActiveProjectChanged);
                    if (activeSolution.ActiveProject != null)
                    {
                        DataManager = activeSolution.ActiveProject.DataManager;
                        // Whenever a solution with an active project is adopted, the project is
                        // synced with the database right after its DataManager is taken over.
                        activeSolution.ActiveProject.DbSyncManager.SyncDatabaseAndProject(false, false);
                    }
                    else
                    {
                        DataManager = null;
                    }
                }
            }
        }

        /// <summary>
        /// The setter returns at once for the same manager; otherwise it clears, stores, subscribes
        /// and reloads, in that order.
        /// </summary>
        DataManager DataManager
        {
            get
            {
                return dataManager;
            }
            set
            {
                if (dataManager == value)
                {
                    return;
                }
                // Must run before the field changes, because ClearProjectDatabase unsubscribes
                // through the DataManager property and so needs the old manager still in place.
                ClearProjectDatabase();
                dataManager = value;
                this.SubscribeToDataManagerEvents(dataManager);
                LoadDevices(true);
                LoadExtenders();
            }
        }

        /// <summary>
        /// The getter returns the first selected row's Device, or null when nothing is selected.
        /// The setter clears the selection for null and ignores devices that have no row; selecting
        /// a row raises ItemSelectionChanged, which refreshes the detail panels.
        /// </summary>
        Device SelectedDevice
        {
            get
            {
                if (projectDevicesList.Items.Count > 0 && projectDevicesList.SelectedItems.Count > 0)
                {
                    return projectDevicesList.SelectedItems[0].Tag as Device;
                }
                return null;
            }
            set
            {
                if (projectDevicesList.Items.Count <= 0)
                {
                    return;
                }
                if (value == null)
                {
                    projectDevicesList.SelectedItems.Clear();
                    return;
                }
                int index = IndexOf(value);
                if (index >= 0)
                {
                    projectDevicesList.Items[index].Selected = true;
                    projectDevicesList.Items[index].Focused = true;
                }
            }
        }

        #endregion
        //Subscribe to parent/child events.
        #region Private Methods
        void SubscribeToDataManagerEvents(DataManager datamanager)
        {
            UnsubscribeToDataManagerEvents(datamanager);
            if (datamanager != null)
            {
                datamanager.ExtenderListChanged += new EventHandler<ExtenderListChangeEventArgs>(datamanager_ExtenderListChanged);
                datamanager.DeviceListChanged += new EventHandler<DeviceListChangeEventArgs>(datamanager_DeviceListChanged);
            }
            // The ProntoTypeChanged handler is attached to whichever project is active at the time
            // of this call.
            if (ActiveSolution != null && ActiveSolution.ActiveProject != null)
            {
                ActiveSolution.ActiveProject.ProntoTypeChanged += new EventHandler<ProjectProntoTypeChangeEventArgs>(CurrentProject_ProntoTypeChanged);
            }
        }

        void UnsubscribeToDataManagerEvents(DataManager datamanager)
        {
            if (datamanager != null)
            {
                datamanager.ExtenderListChanged -= new EventHandler<ExtenderListChangeEventArgs>(datamanager_ExtenderListChanged);
                datamanager.DeviceListChanged -= new EventHandler<DeviceListChangeEventArgs>(datamanager_DeviceListChanged);
            }
            if (ActiveSolution != null && ActiveSolution.ActiveProject != null)
            {
                ActiveSolution.ActiveProject.ProntoTypeChanged -= new EventHandler<ProjectProntoTypeChangeEventArgs>(CurrentProject_ProntoTypeChanged);
            }
        }
        
        /// <summary>
        /// Each Subscribe method below removes its handlers before adding them, so calling it again
        /// for an element already shown does not make one change fire a handler twice; each
        /// Unsubscribe method ignores null.
        /// </summary>
        void SubscribeToDeviceEvents(Device device)
        {
            UnsubscribeToDeviceEvents(device);

            if (device != null)
            {
                device.ElementStateChanged += new EventHandler<ElementEventArgs>(device_ElementStateChanged);
                device.DeviceAttributeChanged += new EventHandler<DeviceAttributeChangeEventArgs>(device_DeviceAttributeChanged);
                device.FunctionListChanged += new EventHandler<FunctionListChangeEventArgs>(device_FunctionListChanged);
                device.DeviceDelayListChanged += new EventHandler<DeviceDelayListChangeEventArgs>(device_DeviceDelayListChanged);
            }
        }

        void UnsubscribeToDeviceEvents(Device device)
        {
            if (device != null)
            {
                device.ElementStateChanged -= new EventHandler<ElementEventArgs>(device_ElementStateChanged);
                device.DeviceAttributeChanged -= new EventHandler<DeviceAttributeChangeEventArgs>(device_DeviceAttributeChanged);
                device.FunctionListChanged -= new EventHandler<FunctionListChangeEventArgs>(device_FunctionListChanged);
                device.DeviceDelayListChanged -= new EventHandler<DeviceDelayListChangeEventArgs>(device_DeviceDelayListChanged);
            }
        }

        /// <summary>
        /// Only model changes are acted on by the handler, see extender_ExtenderAttributeChanged.
        /// </summary>
        void SubscribeToExtenderEvents(Extender extender)
        {
            UnsubscribeToExtenderEvents(extender);

            if (extender != null)
            {
                extender.ExtenderAttributeChanged += new EventHandler<ExtenderAttributeChangeEventArgs>(extender_ExtenderAttributeChanged);

            }
        }

        void UnsubscribeToExtenderEvents(Extender extender)
        {
            if (extender != null)
            {
                extender.ExtenderAttributeChanged -= new EventHandler<ExtenderAttributeChangeEventArgs>(extender_ExtenderAttributeChanged);
            }
        }

        /// <summary>
        /// Subscribed per row by ShowDeviceFunctions and released by ClearFunctionsList when the
        /// list is rebuilt.
        /// </summary>
        void SubscribeToFunctionEvents(Function function)
        {
            UnsubscribeToFunctionEvents(function);
            if (function != null)
            {
                function.ElementStateChanged += new EventHandler<ElementEventArgs>(function_ElementStateChanged);
                function.NameChanged += new EventHandler<FunctionNameEventArgs>(function_NameChanged);
            }
        }

        void UnsubscribeToFunctionEvents(Function function)
        {
            if (function != null)
            {
                function.ElementStateChanged -= new EventHandler<ElementEventArgs>(function_ElementStateChanged);
                function.NameChanged -= new EventHandler<FunctionNameEventArgs>(function_NameChanged);
            }
        }

        /// <summary>
        /// Used for the general and power-on delay rows that ShowDeviceFunctions appends after the
        /// functions.
        /// </summary>
        void SubscribeToDeviceDelayEvents(DeviceDelay delay)
        {
            UnsubscribeToDeviceDelayEvents(delay);
            if (delay != null)
            {
                delay.ElementStateChanged += new EventHandler<ElementEventArgs>(delay_ElementStateChanged);
                delay.DeviceDelayChanged += new EventHandler<DeviceDelayChangeEventArgs>(delay_DeviceDelayChanged);
            }
        }

        void UnsubscribeToDeviceDelayEvents(DeviceDelay delay)
        {
            if (delay != null)
            {
                delay.ElementStateChanged -= new EventHandler<ElementEventArgs>(delay_ElementStateChanged);
                delay.DeviceDelayChanged -= new EventHandler<DeviceDelayChangeEventArgs>(delay_DeviceDelayChanged);
            }
        }
        #endregion

        #region Subscribed To Events
        /// <summary>
        /// Changes made by this page are skipped, because PerformDelete and the replace button
        /// update the list themselves. Add, delete, remove and restore rebuild the whole list;
        /// replace changes only the old device's row.
        /// </summary>
        void datamanager_DeviceListChanged(object sender, DeviceListChangeEventArgs e)
        {
            if (e.Initiator == this)
            {
                return;
            }

            Device selected = SelectedDevice;
            if (e.Deleted || e.Removed || e.Added || e.Restored)
            {
                // Reloads without the automatic first-row selection, so the selection can be
                // chosen below instead.
                LoadDevices(false);
                if (projectDevicesList.Items.Count > 0)
                {
                    extenderListView.CheckBoxes = true;
                }
                else
                {
                    extenderListView.CheckBoxes = false;
                }

                // The first device named by the event wins over the earlier selection, so e.g. an
                // added device becomes the selected row.
                if (e.Item != null && e.Item.Length > 0)
                {
                    selected = e.Item[0];
                }

                // Falls back to the first row when the chosen device has no row, e.g. the selected
                // device was the one deleted.
                if (selected != null && IndexOf(selected) >= 0)
                {
                    SelectedDevice = selected;
                }
                else if (projectDevicesList.Items.Count > 0)
                {
                    projectDevicesList.Items[0].Selected = true;
                    projectDevicesList.Items[0].Focused = true;
                }
                // Rebuilds the extender list only when the number of extenders differs from the
                // number of rows shown.
                if (DataManager.ExtenderCount != extenderListView.Items.Count)
                {
                    LoadExtenders();
                }

                if (projectDevicesList.Items.Count <= 0)
                {
                    ClearFunctionsList();
                    LoadExtenderPorts(null);
                    ShowDeviceLocation(null);
                }
            }
            else if (e.Replaced)
            {
                selected = e.Item[0];
                Device newDevice = e.Item[1];
                int index = IndexOf(selected);
                if (index >= 0)
                {
                    projectDevicesList.Items[index].SubItems[1].Text = newDevice.ToString();
                    projectDevicesList.Items[index].Tag = newDevice;
                    // Here the icon is chosen from Valid alone, with Warning for an invalid device
                    // and Device otherwise.
                    if (!(newDevice.Valid))
                    {
                        projectDevicesList.SetItemImageAt(index, (int)EquipmentAndCodesIcons.Warning);
                    }
                    else
                    {
                        projectDevicesList.SetItemImageAt(index, (int)EquipmentAndCodesIcons.Device );
                    }
                    projectDevicesList.Items[index].ToolTipText = newDevice.ValidityReason;
                    projectDevicesList.Invalidate(projectDevicesList.Items[index].Bounds);
                    // Moves the event subscriptions from the old device to the new one, so the old
                    // device no longer updates this row.
                    UnsubscribeToDeviceEvents(e.Item[0]);
                    SubscribeToDeviceEvents(newDevice);

                    // If the row was already selected, the Tag swap makes SelectedDevice the new
                    // device but no selection event fires, so the panels are refreshed here;
                    // otherwise selecting it triggers the refresh.
                    if (SelectedDevice == newDevice)
                    {
                        ShowDeviceFunctions(newDevice);
                        SelectExtenderForDevice(newDevice);
                        ShowDeviceLocation(newDevice);
                    }
                    else
                    {
                        SelectedDevice = newDevice;
                    }
                }
            }
        }

        /// <summary>
        /// Any extender list change rebuilds the extender rows and re-checks the selected device's
        /// extender.
        /// </summary>
        void datamanager_ExtenderListChanged(object sender, ExtenderListChangeEventArgs e)
        {
            LoadExtenders();
        }

        /// <summary>
        /// Acts only when the event args report Valid, and then recomputes the device's row icon
        /// and tooltip.
        /// </summary>
        void device_ElementStateChanged(object sender, ElementEventArgs e)
        {
            if (e.Valid)
            {
                Device device = sender as Device;
                int index = IndexOf(device);
                if (index >= 0)
                {
                    UpdateProjectComponentIcon(device);
                }
            }
        }

        /// <summary>
        /// Changes made by other sources first select the changed device, which refreshes its
        /// panels, and then update the parts named by the flags.
        /// </summary>
        void device_DeviceAttributeChanged(object sender, DeviceAttributeChangeEventArgs e)
        {
            if (e.Initiator == this)
            {
                return;
            }
            Device device = sender as Device;
            int index = IndexOf(device);
            if (index < 0)
            {
                return;
            }
            if (device != SelectedDevice)
            {
                SelectedDevice = device;
            }

            if (e.BrandChanged || e.DeviceTypeChanged || e.ModelChanged)
            {
                ListViewItem item = projectDevicesList.Items[index];
                item.SubItems[1].Text = device.ToString();
            }
            if (e.ControlTypeChanged)
            {
                ShowDeviceFunctions(device);
            }
            // For the TSU9300 project type an IR function's warning depends on whether the device
            // has an extender, so the function list is rebuilt as well.
            if (e.ExtenderChanged)
            {
                SelectExtenderForDevice(device);
                if (ActiveSolution.ActiveProject.ProntoType == ProntoType.TSU9300 )
                {
                    ShowDeviceFunctions(device);
                }
            }
            else if (e.ExtenderPortChanged)
            {
                SelectPortForDevice(device);
            }
            if (e.LocationChanged)
            {
                ShowDeviceLocation(device);
            }
            // A comment change only refreshes the icon and tooltip, since the tooltip shows
            // ValidityReason.
            if (e.CommentChanged)
            {
                UpdateProjectComponentIcon(device);
            }
        }

        /// <summary>
        /// Only list changes rebuild the function list, after first selecting the owning device
        /// when it is not already selected.
        /// </summary>
        void device_FunctionListChanged(object sender, FunctionListChangeEventArgs e)
        {
            if (e.Deleted || e.Removed || e.Added || e.Restored || e.Replaced)
            {
                Device device = sender as Device;
                int index = IndexOf(device);
                if (index < 0)
                {
                    return;
                }

                if (device != SelectedDevice)
                {
                    SelectedDevice = device;
                }
                ShowDeviceFunctions(device);
            }
        }

        /// <summary>
        /// Only added delays rebuild the list; other delay list changes are not handled here.
        /// </summary>
        void device_DeviceDelayListChanged(object sender, DeviceDelayListChangeEventArgs e)
        {
            if (e.Added)
            {
                Device device = sender as Device;
                int index = IndexOf(device);
                if (index < 0)
                {
                    return;
                }
                if (device != SelectedDevice)
                {
                    SelectedDevice = device;
                }
                ShowDeviceFunctions(device);
            }
        }

        /// <summary>
        /// A model change relabels the extender row; if that extender is checked for the selected
        /// device, its ports are reloaded and the previous port stays selected when its name still
        /// exists.
        /// </summary>
        void extender_ExtenderAttributeChanged(object sender, ExtenderAttributeChangeEventArgs e)
        {
            Extender extender = sender as Extender;

            if (e.ModelChanged)
            {
                int index = IndexOf(extender);
                if (index >= 0)
                {
                    if (extender.Model == ExtenderModel.Basic)
                    {
                        extenderListView.Items[index].SubItems[1].Text = Program.RM.GetString("BasicExtender");
                    }
                    else
                    {
                        extenderListView.Items[index].SubItems[1].Text = Program.RM.GetString("AdvancedExtender");
                    }

                    // Looks for a checked row whose Tag is this extender; when none is found, the
                    // port combo belongs to another extender and is left alone.
                    bool selected = false;
                    for (int i = 0; i < extenderListView.Items.Count; i++)
                    {
                        if (extenderListView.Items[i].Checked)
                        {
                            if (extenderListView.Items[i].Tag as Extender == extender)
                            {
                                selected = true;
                                break;
                            }
                        }
                    }

                    if (!selected)
                    {
                        return;
                    }

                    // The current port name is saved first, because LoadExtenderPorts clears the
                    // combo items.
                    string str = extenderPorts.SelectedItem as string;
                    LoadExtenderPorts(extender);

                    if (!String.IsNullOrEmpty(str))
                    {
                        for (int i = 0; i < extenderPorts.Items.Count; i++)
                        {
                            if (extenderPorts.Items[i].ToString().Equals(str))
                            {
                                // Setting SelectedIndex in code does not raise
                                // SelectionChangeCommitted, which WinForms raises only for user
                                // changes, so no port command is submitted here.
                                extenderPorts.SelectedIndex = i;
                                return;
                            }
                        }
                    }
                    extenderPorts.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Applies the same icon rules as ShowDeviceFunctions to one row, then refreshes the owning
        /// device's row, whose icon and tooltip may change with it.
        /// </summary>
        void function_ElementStateChanged(object sender, ElementEventArgs e)
        {
            if (e.Valid)
            {
                Function function = sender as Function;

                // Functions whose parent is not a Device are ignored.
                Device device = function.Parent as Device;
                if (device == null)
                {
                    return;
                }

                int index = IndexOf(function);
                if (index >= 0)
                {
                    ListViewItem item = deviceFunctionsList.Items[index];

                    // Not being synced with MyDb wins over every other state: the row shows
                    // Warning with ValidityReason.
                    if (!(function.SyncedWithMyDb))
                    {
                        deviceFunctionsList.SetItemImageAt(index, (int)EquipmentAndCodesIcons.Warning);
                        item.ToolTipText = function.ValidityReason;
                    }
                    else if (function.Type == FunctionType.IR)
                    {
                        if (!(function.Valid))
                        {
                            deviceFunctionsList.SetItemImageAt(index, (int)EquipmentAndCodesIcons.Warning);
                            item.ToolTipText = function.ValidityReason;
                        }
                        else if (ActiveSolution.ActiveProject.ProntoType == ProntoType.TSU9300 && !((function as IrFunction).ValidForTSU9300) && device.Extender == null)
                        {
                            deviceFunctionsList.SetItemImageAt(index, (int)EquipmentAndCodesIcons.Warning);
                            item.ToolTipText = Program.RM.GetString("Warning_Function_IrCodeNotValidForTSU9300");
                        }
                        else
                        {
                            deviceFunctionsList.SetItemImageAt(index, (int)EquipmentAndCodesIcons.IrFunction);
                            item.ToolTipText = function.ValidityReason;
                        }
                    }
                    else if (function.Type == FunctionType.Serial)
                    {
                        if (function.Valid)
                        {
                            deviceFunctionsList.SetItemImageAt(index, (int)EquipmentAndCodesIcons.RsFunction);
                        }
                        else
                        {
                            deviceFunctionsList.SetItemImageAt(index, (int)EquipmentAndCodesIcons.Warning);
                        }
                        item.ToolTipText = function.ValidityReason;
                    }
                    deviceFunctionsList.Invalidate(item.Bounds);
                    UpdateProjectComponentIcon(device);
                }
            }
        }

        /// <summary>
        /// Only the text column is updated; the icon and tooltip stay as they are.
        /// </summary>
        void function_NameChanged(object sender, FunctionNameEventArgs e)
        {
            if (e.NameChanged)
            {
                Function function = sender as Function;
                int index = IndexOf(function);
                if (index >= 0)
                {
                    ListViewItem item = deviceFunctionsList.Items[index];

                    item.SubItems[1].Text = function.Name;
                    deviceFunctionsList.Invalidate(item.Bounds);
                }
            }
        }

        /// <summary>
        /// Invalid delays show Warning; valid ones show the icon for their DelayType, and other
        /// delay types keep their current icon.
        /// </summary>
        void delay_ElementStateChanged(object sender, ElementEventArgs e)
        {
            if (e.Valid)
            {
                DeviceDelay delay = sender as DeviceDelay;
                int index = IndexOf(delay);
                if (index >= 0)
                {
                    ListViewItem item = deviceFunctionsList.Items[index];
                    item.ToolTipText = delay.ValidityReason;
                    if (!(delay.Valid))
                    {
                        deviceFunctionsList.SetItemImageAt(index, (int)EquipmentAndCodesIcons.Warning);
                    }
                    else if (delay.DelayType == DelayType.General)
                    {
                        deviceFunctionsList.SetItemImageAt(index, (int)EquipmentAndCodesIcons.GenericDelay);
                    }
                    else if (delay.DelayType == DelayType.PowerOn)
                    {
                        deviceFunctionsList.SetItemImageAt(index, (int)EquipmentAndCodesIcons.PowerOnDelay);
                    }
                    deviceFunctionsList.Invalidate(item.Bounds);
                }
            }
        }

        /// <summary>
        /// A change of delay value or type updates the row text from delay.ToString() and then
        /// applies the same icon rules as delay_ElementStateChanged.
        /// </summary>
        void delay_DeviceDelayChanged(object sender, DeviceDelayChangeEventArgs e)
        {
            if (e.DelayChanged || e.TypeChanged)
            {
                DeviceDelay delay = sender as DeviceDelay;
                int index = IndexOf(delay);
                if (index >= 0)
                {
                    ListViewItem item = deviceFunctionsList.Items[index];

                    item.SubItems[1].Text = delay.ToString();
                    item.ToolTipText = delay.ValidityReason;
                    if (!(delay.Valid))
                    {
                        deviceFunctionsList.SetItemImageAt(index, (int)EquipmentAndCodesIcons.Warning);
                    }
                    else if (delay.DelayType == DelayType.General)
                    {
                        deviceFunctionsList.SetItemImageAt(index, (int)EquipmentAndCodesIcons.GenericDelay);
                    }
                    else if (delay.DelayType == DelayType.PowerOn)
                    {
                        deviceFunctionsList.SetItemImageAt(index, (int)EquipmentAndCodesIcons.PowerOnDelay);
                    }
                    deviceFunctionsList.Invalidate(item.Bounds);
                }
            }
        }

        /// <summary>
        /// The project type affects the IR warning rule, so the selected device's function list is
        /// rebuilt; a null selection just empties it.
        /// </summary>
        void CurrentProject_ProntoTypeChanged(object sender, ProjectProntoTypeChangeEventArgs e)
        {
            ShowDeviceFunctions(SelectedDevice);
        }

        /// <summary>
        /// Only selection fills the panels; a deselection leaves them showing the last device.
        /// </summary>
        void projectDevicesList_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (e.IsSelected)
            {
                Device device = e.Item.Tag as Device;
                ShowDeviceFunctions(device);
                ShowDeviceLocation(device);
                SelectExtenderForDevice(device);
            }
        }

        /// <summary>
        /// ItemCheck fires before the check state changes, so NewValue is the state being applied.
        /// Checking another extender assigns it to the device, unchecking the device's own extender
        /// clears it, and any other change submits nothing.
        /// </summary>
        void extenderListView_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (!(loadingProperties) && SelectedDevice != null)
            {
                DeviceExtenderCommand command = null;
                Extender extender = extenderListView.Items[e.Index].Tag as Extender;
                if (e.NewValue == CheckState.Checked)
                {
                    if (extender != SelectedDevice.Extender)
                    {
                        command = new DeviceExtenderCommand(SelectedDevice, extender);
                    }
                }
                else
                {
                    if (extender == SelectedDevice.Extender)
                    {
                        command = new DeviceExtenderCommand(SelectedDevice, null);
                    }
                }

                if (command != null && ActiveSolution != null && ActiveSolution.ActiveProject != null)
                {
                    if (ActiveSolution.ActiveProject.CommandManager.SubmitCommand(this, command))
                    {
                        // After a change is accepted, the port list is rebuilt for the device's
                        // extender, which is null after an uncheck and so disables the combo.
                        LoadExtenderPorts(SelectedDevice.Extender);
                        SelectPortForDevice(SelectedDevice);
                        if (ActiveSolution.ActiveProject.ProntoType == ProntoType.TSU9300 )
                        {
                            ShowDeviceFunctions(SelectedDevice);
                        }
                    }
                    else
                    {
                        // A rejected change sets the checks back from the device's current
                        // extender, with loadingProperties guarding against another command.
                        SelectExtenderForDevice(SelectedDevice);
                        command.Dispose();
                        command = null;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the chosen text back to an ExtenderPort by matching names in the full ports list,
        /// because the combo may list only IR or only serial ports and its positions need not match
        /// ports.
        /// </summary>
        void extenderPorts_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (loadingProperties || SelectedDevice == null)
            {
                return;
            }

            int portIndex = extenderPorts.SelectedIndex;
            if (portIndex >= 0 && ports != null && ports.Count > portIndex)
            {
                // If no port name matches, this default ExtenderPort is what gets compared and
                // possibly submitted.
                ExtenderPort port = new ExtenderPort();
                string portStr = extenderPorts.SelectedItem as string;
                if (!String.IsNullOrEmpty(portStr))
                {
                    for (int i = 0; i < ports.Count; i++)
                    {
                        if (ports[i].ToString().Equals(portStr))
                        {
                            port = ports[i];
                            break;
                        }
                    }
                }

                // Skips the command when the device already has this port, which also covers the
                // repeat call made when focus leaves the combo.
                if (!port.IsSameAs(SelectedDevice.ExtenderPort))
                {
                    DeviceExtenderPortCommand command = new DeviceExtenderPortCommand(SelectedDevice, port);

                    if (!ActiveSolution.ActiveProject.CommandManager.SubmitCommand(this, command))
                    {
                        SelectPortForDevice(SelectedDevice);
                        command.Dispose();
                        command = null;
                    }
                }
            }
        }

        /// <summary>
        /// Enter submits the typed location at once; Leave and CommitUnsavedWork submit it
        /// otherwise.
        /// </summary>
        void deviceLocation_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                SubmitDeviceLocationCommand();
            }
        }



        /// <summary>
        /// Pending location text is committed first, so it is on the undo stack before Undo or Redo
        /// runs on the project's CommandManager; any other operation text does nothing.
        /// </summary>
        void deviceLocation_HandleUndoRedo(object sender, UndoRedoEventArgs e)
        {
            if (viewManager == null)
                return;
            if (ActiveSolution.ActiveProject == null)
                return;
            if (ActiveSolution.ActiveProject == null)
                return;
            CommitUnsavedWork();
            if (e.curOperation.Equals("Undo"))
            {
                if (ActiveSolution.ActiveProject.CommandManager.CanUndo)
                {
                    ActiveSolution.ActiveProject.CommandManager.Undo();
                }
            }
            else if (e.curOperation.Equals("Redo"))
            {
                if (ActiveSolution.ActiveProject.CommandManager.CanRedo)
                {
                    ActiveSolution.ActiveProject.CommandManager.Redo();
                }
            }
        }

        void deviceLocation_Leave(object sender, EventArgs e)
        {
            SubmitDeviceLocationCommand();
        }

        /// <summary>
        /// Taking the new project's DataManager makes the setter clear and reload the page; the
        /// project is then synced with the database, and with no project the page is emptied.
        /// </summary>
        void activeSolution_ActiveProjectChanged(Project project)
        {
            if (project == null)
            {
                DataManager = null;
            }
            else
            {
                DataManager = project.DataManager;
                project.DbSyncManager.SyncDatabaseAndProject(false, false);
            }
        }

        /// <summary>
        /// Commits pending location text first, so the delete does not lose it.
        /// </summary>
        public void deleteDevice_Click(object sender, EventArgs e)
        {
            CommitUnsavedWork();
            PerformDelete();
        }

        /// <summary>
        /// Shows the replace dialog for the selected device and builds the new Device from the set
        /// of codes chosen there; a cancelled dialog or an empty code set id or control type
        /// changes nothing.
        /// </summary>
        public void replaceDevice_Click(object sender, EventArgs e)
        {
            CommitUnsavedWork();
            Device device = SelectedDevice;
            if (device == null || DataManager == null)
            {
                return;
            }

            replaceDeviceDlg.ReplacedDevice = device.ToString();
            if (replaceDeviceDlg.ShowDialog() == DialogResult.OK)
            {
                if (String.IsNullOrEmpty(replaceDeviceDlg.SelectedSetOfCodeId) || String.IsNullOrEmpty(replaceDeviceDlg.SelectedControlType))
                {
                    return;
                }

                Device newDevice = null;

                // A factory database choice is first copied into MyDatabase, and the new device is
                // created from that copy's id; if the copy fails nothing is replaced.
                if (replaceDeviceDlg.SelectedDatabase == DatabaseAccess.DatabaseType.FactoryDatabase)
                {
                    DatabaseAccess db = DatabaseAccess.Instance;
                    string setOfCodeIDInMyDatabase;
                    bool added = false;
                    added = db.AddComponentFromFactoryDatabaseToMyDatabase(replaceDeviceDlg.SelectedSetOfCodeId, out setOfCodeIDInMyDatabase);
                    if (!added)
                    {
                        return;
                    }

                    newDevice = ActiveSolution.ActiveProject.DbSyncManager.CreateComponentFromDb(DatabaseAccess.DatabaseType.MyDatabase, setOfCodeIDInMyDatabase) as Device;
                    if (newDevice == null)
                    {
                        return;
                    }
                }
                else
                {

                    newDevice = ActiveSolution.ActiveProject.DbSyncManager.CreateComponentFromDb(replaceDeviceDlg.SelectedDatabase, replaceDeviceDlg.SelectedSetOfCodeId) as Device;
                    if (newDevice == null)
                    {
                        return;
                    }
                }

                DeviceReplaceCommand command = new DeviceReplaceCommand(device, newDevice, DataManager);
                if (!ActiveSolution.ActiveProject.CommandManager.SubmitCommand(this, command))
                {
                    command.Dispose();
                    command = null;
                    return;
                }

                // On success the row is updated here in the same way as the Replaced branch of
                // datamanager_DeviceListChanged, since events from this page are skipped there.
                int index = IndexOf(device);
                projectDevicesList.Items[index].SubItems[1].Text = newDevice.ToString();
                projectDevicesList.Items[index].Tag = newDevice;
                if (!(newDevice.Valid))
                {
                    projectDevicesList.SetItemImageAt(index, (int)EquipmentAndCodesIcons.Warning);
                }
                else
                {
                    projectDevicesList.SetItemImageAt(index, (int)EquipmentAndCodesIcons.Device);
                }
                projectDevicesList.Items[index].ToolTipText = newDevice.ValidityReason;
                projectDevicesList.Invalidate(projectDevicesList.Items[index].Bounds);
                UnsubscribeToDeviceEvents(device);
                SubscribeToDeviceEvents(newDevice);
                ShowDeviceFunctions(newDevice);
                SelectExtenderForDevice(newDevice);
                ShowDeviceLocation(newDevice);
            }
        }

        /// <summary>
        /// Passes the selected device to the view manager to show its functions; with no device or
        /// no data manager nothing happens.
        /// </summary>
        public void syncedWithMyDB_Click(object sender, EventArgs e)
        {
            CommitUnsavedWork();
            Device device = SelectedDevice;
            if (device == null || DataManager == null)
            {
                return;
            }

            viewManager.SwitchToComponentFunctionView(device);
        }

        /// <summary>
        /// Opens the database view on the MyDb tab, where devices are chosen for the project.
        /// </summary>
        public void addDevice_Click(object sender, EventArgs e)
        {
            CommitUnsavedWork();
            ViewManager.ShowDatabase(DatabaseViewTabs.MyDbView);
        }

        /// <summary>
        /// Starts a drag only for the left mouse button with a row selected; the dragged element is
        /// the first selected row's Function or DeviceDelay, wrapped with a drag image in a
        /// DragObject.
        /// </summary>
        public void deviceFunctionsList_ItemDrag(object sender, ItemDragEventArgs ide)
        {
            if (deviceFunctionsList.SelectedItems.Count <= 0)
            {
                return;
            }

            if (Control.MouseButtons != MouseButtons.Left)
            {
                return;
            }

            IDragObject dragDropObject = null;
            if (deviceFunctionsList.SelectedItems[0].Tag is Function)
            {
                Function function = deviceFunctionsList.SelectedItems[0].Tag as Function;
                if (function != null)
                {
                    dragDropObject = function;

                    dragImage = ConstructDragImage(function);
                    dragObject = new DragObject(dragDropObject, dragImage);
                    dragObject.SetKeyState();
                    if (dragImage != null)
                    {
                        // Places the image 2 pixels right and half a cursor height up, e.g. -16
                        // for a 32-pixel cursor, so it sits level with the cursor.
                        dragImage.StartDrag(0, 2, -dragObject.DragCursor.Size.Height / 2);
                    }
                }
            }
            else if (deviceFunctionsList.SelectedItems[0].Tag is DeviceDelay)
            {
                DeviceDelay delay = deviceFunctionsList.SelectedItems[0].Tag as DeviceDelay;
                if (delay != null)
                {
                    dragDropObject = delay;
                    dragImage = ConstructDragImage(delay);
                    dragObject = new DragObject(dragDropObject, dragImage);
                    dragObject.SetKeyState();
                    if (dragImage != null)
                    {
                        dragImage.StartDrag(0, 2, -dragObject.DragCursor.Size.Height / 2);
                    }
                }
            }

            // Only the four insert and replace operations start a real drag; DoDragDrop returns
            // when the drag ends, after which the image is released.
            switch (dragObject.DragOperation)
            {
                case DragOperation.FunctionInsert:
                case DragOperation.FunctionReplace:
                case DragOperation.DelayInsert:
                case DragOperation.DelayReplace:
                    deviceFunctionsList.DoDragDrop(dragObject, DragDropEffects.All);
                    break;
                default:
                    break;
            }
            dragImage.CompleteDrag();
            dragImage.DestroyImageList();
            dragImage.Dispose();
            dragImage = null;
        }

        /// <summary>
        /// Uses the DragObject's own cursor while a drop is allowed and MainForm.NoDropCursor where
        /// it is not.
        /// </summary>
        public void deviceFunctionsList_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (dragObject != null)
            {
                e.UseDefaultCursors = false;
                if (e.Effect != DragDropEffects.None)
                {
                    Cursor.Current = dragObject.DragCursor;
                }
                else
                {
                    Cursor.Current = MainForm.NoDropCursor;
                }
            }
        }

        /// <summary>
        /// On drop or cancel the drag state is cleared and the image hidden; otherwise key state,
        /// cursor and image position are refreshed on each query.
        /// </summary>
        public void deviceFunctionsList_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (e.Action == DragAction.Cancel || e.Action == DragAction.Drop)
            {
                dragObject = null;
                if (dragImage != null)
                {
                    dragImage.HideImage(true);
                }
            }
            if (dragObject != null)
            {
                dragObject.SetKeyState();
                dragCursor = dragObject.DragCursor;
                if (dragImage != null)
                {
                    dragImage.DragImage();
                }
            }
        }

        /// <summary>
        /// Draws the element's text on a highlight-colored bitmap and loads it into a new
        /// ImageDragDrop; elements other than a delay or an IR or serial function give null.
        /// </summary>
        private ImageDragDrop ConstructDragImage(Element element)
        {
            if (element == null)
            {
                return null;
            }

            string str = "";
            SizeF ImageSize = new SizeF();

            switch (element.ElementType)
            {
                case ElementType.DeviceDelay:
                    DeviceDelay delay = element as DeviceDelay;
                    if (delay == null)
                    {
                        return null;
                    }
                    str = delay.ToString();
                    ImageSize.Height = deviceFunctionsList.ItemHeight;
                    break;
                case ElementType.IrFunction:
                case ElementType.SerialFunction :
                    Function function = element as Function;
                    if (function == null)
                    {
                        return null;
                    }
                    str = function.Name;
                    // Functions owned by a device add its name, giving text of the form
                    // "<function> on <device>".
                    if (function.Parent != null)
                    {
                        Device device = function.Parent as Device;
                        if (device != null)
                        {
                            str += " on ";
                            str += device.ToString();
                        }
                    }
                    ImageSize.Height = deviceFunctionsList.ItemHeight;
                    break;
                default:
                    return null;
            }
            Graphics g = CreateGraphics();
            // Width is the measured text width, wrapped at most at 300, plus 2, e.g. 120.4 gives
            // 122.4, which the Bitmap size cast cuts to 122; the height is one list row.
            ImageSize.Width = g.MeasureString(str, SystemFonts.DefaultFont, 300).Width + 2;
            g.Dispose();
            g = null;

            StringFormat sf = new StringFormat(StringFormatFlags.NoWrap);
            sf.Trimming = StringTrimming.EllipsisCharacter;

            Bitmap bmp = new Bitmap((int)ImageSize.Width, (int)ImageSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            g = Graphics.FromImage(bmp);
            RectangleF rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            g.FillRectangle(SystemBrushes.Highlight, 0, 0, bmp.Width, bmp.Height);
            // Text starts one pixel inside the filled rectangle and is cut with an ellipsis rather
            // than wrapped.
            rect.X += 1;
            rect.Y += 1;
            rect.Width -= 1;
            rect.Height -= 1;
            g.DrawString(str, SystemFonts.DefaultFont, SystemBrushes.HighlightText, rect, sf);
            g.Dispose();
            g = null;


            ImageDragDrop imgDrag = new ImageDragDrop();
            // The image list holds a single image of the bitmap's size, created with the ILC_MASK
            // and ILC_COLOR32 flags combined.
            imgDrag.CreateImageList(bmp.Width, bmp.Height, (int)(Constants.ILC_MASK | Constants.ILC_COLOR32), 1, 1);
            IntPtr hBitmap = bmp.GetHbitmap();
            imgDrag.AddToImageList(ref hBitmap, new IntPtr(0));
            bmp.Dispose();
            bmp = null;
            return imgDrag;
        }


        /// <summary>
        /// Rebuilds the device rows from DataManager, subscribing to each device; with no manager
        /// or no devices the list stays empty and the device buttons stay disabled.
        /// </summary>
        void LoadDevices(bool updateSelection)
        {
            ClearDeviceList();
            if (DataManager == null)
            {
                return;
            }
            Collection<Device> devices = DataManager.GetDevices(); 
            if (devices.Count <= 0)
            {
                return;
            }

            deleteDevice.Enabled = true;
            replaceDevice.Enabled = true;
            syncedWithMyDB.Enabled =  true;

            projectDevicesList.BeginUpdate();
            for (int i = 0; i < devices.Count; i++)
            {
                MultiImageListView.MultiImageListViewItem itm = new MultiImageListView.MultiImageListViewItem();
                projectDevicesList.Items.Add(itm);
                // Warning unless the device is both Valid and SyncedWithMyDb, the same rule as
                // UpdateProjectComponentIcon.
                if (!(devices[i].Valid))
                {
                    itm.ImageIndex = (int)EquipmentAndCodesIcons.Warning;
                }
                else if (devices[i].SyncedWithMyDb)
                {
                    itm.ImageIndex = (int)EquipmentAndCodesIcons.Device;
                }
                else
                {
                    itm.ImageIndex = (int)EquipmentAndCodesIcons.Warning;
                }
                projectDevicesList.Items[i].ToolTipText = devices[i].ValidityReason;
                MultiImageListView.MultiImageListViewSubItem subItem = new MultiImageListView.MultiImageListViewSubItem(itm, devices[i].ToString());
                projectDevicesList.Items[i].SubItems.Add(subItem);
                projectDevicesList.Items[i].Tag = devices[i];
                SubscribeToDeviceEvents(devices[i]);
            }

            projectDevicesList.AdjustColumnWidth();

            // Row 0 exists here because the empty case returned earlier; selecting it fills the
            // detail panels.
            if (updateSelection)
            {
             
                projectDevicesList.Items[0].Selected = true;
                projectDevicesList.Items[0].Focused = true;
            }
            projectDevicesList.EndUpdate();
        }

        /// <summary>
        /// Rebuilds extender rows with a Basic or Advanced label from the resources, then re-checks
        /// the selected device's extender.
        /// </summary>
        void LoadExtenders()
        {
            ClearExtenderList();
            // Checkboxes are shown only when the project has devices, since a check assigns the
            // extender to the selected device.
            if ( projectDevicesList.Items.Count > 0 )
            {
                 extenderListView.CheckBoxes = true;
            }
            else
            {
                 extenderListView.CheckBoxes = false;
            }

            if (DataManager == null)
            {
                return;
            }

            Collection<Extender> extenders = DataManager.GetExtenders();
            extenderListView.BeginUpdate();
            for (int i = 0; i < extenders.Count; i++)
            {
                extenderListView.Items.Insert(i, extenders[i].ToString());
                if (extenders[i].Model == ExtenderModel.Basic)
                {
                    extenderListView.Items[i].SubItems.Add(Program.RM.GetString("BasicExtender"));
                }
                else
                {
                    extenderListView.Items[i].SubItems.Add(Program.RM.GetString("AdvancedExtender"));
                }
                extenderListView.Items[i].Tag = extenders[i];
                SubscribeToExtenderEvents(extenders[i]);
            }

            extenderListView.ResizeColumnToHideScroll();
            extenderListView.EndUpdate();
            if (SelectedDevice != null)
            {
                SelectExtenderForDevice(SelectedDevice);
            }
        }

        /// <summary>
        /// Checks only the row of the device's extender and selects its port; loadingProperties
        /// stays set the whole time, so the check changes submit no commands.
        /// </summary>
        void SelectExtenderForDevice(Device device)
        {
            // With no extender rows the port combo is just emptied and disabled.
            if (extenderListView.Items.Count <= 0)
            {
                LoadExtenderPorts(null);
                return;
            }

            loadingProperties = true;
            Extender selectedExtender = null;
            if (device != null)
            {
                selectedExtender = device.Extender;
            }

            extenderListView.BeginUpdate();
            int index = 0;
            for (index = 0; index < extenderListView.Items.Count; index++)
            {
                extenderListView.Items[index].Checked = false;
            }

            // A device with no extender, or one without a row, leaves all rows unchecked and the
            // port combo disabled.
            index = IndexOf(selectedExtender);
            if (index >= 0)
            {
                extenderListView.SelectedExtenderIndex = index;
                extenderListView.Items[index].Checked = true;
                extenderListView.EnsureVisible(extenderListView.SelectedExtenderIndex);
                LoadExtenderPorts(selectedExtender);
                SelectPortForDevice(device);
            }
            else
            {
                LoadExtenderPorts(null);
                extenderListView.SelectedExtenderIndex = -1;
            }
          
            extenderListView.EndUpdate();
            loadingProperties = false;
        }

        /// <summary>
        /// A null extender empties and disables the combo. Otherwise ports keeps every port, while
        /// the combo lists all of them for no selection or an Unknown control type, only IR ports
        /// for IR, only serial ports for Serial, and none for any other type.
        /// </summary>
        void LoadExtenderPorts(Extender extender)
        {
            extenderPorts.Items.Clear();
            if (extender == null)
            {
                ports = null;
                extenderPorts.Enabled = false;
                return;
            }

            extenderPorts.Enabled = true;
            ports = extender.GetPorts();
            int index;
            if (SelectedDevice == null)
            {
                for (index = 0; index < ports.Count; index++)
                {
                    extenderPorts.Items.Add(ports[index].ToString());
                }
            }
            else
            {
                switch (SelectedDevice.ControlType)
                {
                    case DeviceControlType.Unknown:
                        for (index = 0; index < ports.Count; index++)
                        {
                            extenderPorts.Items.Add(ports[index].ToString());
                        }
                        break;
                    case DeviceControlType.IR:
                        for (index = 0; index < ports.Count; index++)
                        {
                            if (ports[index].Type == PortType.IR)
                            {
                                extenderPorts.Items.Add(ports[index].ToString());
                            }
                        }
                        break;
                    case DeviceControlType.Serial:
                        for (index = 0; index < ports.Count; index++)
                        {
                            if (ports[index].Type == PortType.Serial)
                            {
                                extenderPorts.Items.Add(ports[index].ToString());
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Selects the combo entry whose text equals the device's port text, or no entry when none
        /// matches; loadingProperties is set during the change and cleared on both exits.
        /// </summary>
        void SelectPortForDevice(Device device)
        {
            if (extenderPorts.Items.Count <= 0)
            {
                return;
            }

            loadingProperties = true;
            string str = "";
            if (device != null)
            {
                str = device.ExtenderPort.ToString();
            }

            if (!String.IsNullOrEmpty(str))
            {
                for (int i = 0; i < extenderPorts.Items.Count; i++)
                {
                    if (extenderPorts.Items[i].ToString().Equals(str))
                    {
                        extenderPorts.SelectedIndex = i;
                        loadingProperties = false;
                        return;
                    }
                }
            }
            extenderPorts.SelectedIndex = -1;
            loadingProperties = false;
        }
        /// <summary>
        /// Rebuilds the list with all functions first, then at most one general delay row and at
        /// most one power-on delay row, subscribing to each element shown; the delay index returned
        /// through index1 is not used.
        /// </summary>
        void ShowDeviceFunctions(Device device)
        {
            ClearFunctionsList();
            if (device == null)
            {
                return;
            }

            Collection<Function> functions = device.GetFunctions();
            deviceFunctionsList.BeginUpdate();
            for (int i = 0; i < functions.Count; i++)
            {
               MultiImageListView.MultiImageListViewItem itm = new MultiImageListView.MultiImageListViewItem();
                deviceFunctionsList.Items.Add(itm);
                deviceFunctionsList.Items[i].Tag = functions[i];

                // Each function row's icon and tooltip follow the same rules as
                // function_ElementStateChanged.
                if (!(functions[i].SyncedWithMyDb))
                {
                    itm.ImageIndex = (int)EquipmentAndCodesIcons.Warning;
                    deviceFunctionsList.Items[i].ToolTipText = functions[i].ValidityReason;
                    
                }
                else if (functions[i].Type == FunctionType.IR)
                {
                    if (!(functions[i].Valid))
                    {
                        itm.ImageIndex = (int)EquipmentAndCodesIcons.Warning;
                        deviceFunctionsList.Items[i].ToolTipText = functions[i].ValidityReason;
                    }
                    else if (ActiveSolution.ActiveProject.ProntoType == ProntoType.TSU9300 && !((functions[i] as IrFunction).ValidForTSU9300) && device.Extender == null)
                    {
                        itm.ImageIndex = (int)EquipmentAndCodesIcons.Warning;
                        deviceFunctionsList.Items[i].ToolTipText = Program.RM.GetString("Warning_Function_IrCodeNotValidForTSU9300");
                    }
                    else
                    {
                        itm.ImageIndex = (int)EquipmentAndCodesIcons.IrFunction;
                        deviceFunctionsList.Items[i].ToolTipText = functions[i].ValidityReason;
                    }
                }
                else if (functions[i].Type == FunctionType.Serial)
                {
                    if (functions[i].Valid)
                    {
                        itm.ImageIndex = (int)EquipmentAndCodesIcons.RsFunction;
                    }
                    else
                    {
                        itm.ImageIndex = (int)EquipmentAndCodesIcons.Warning;
                    }
                    deviceFunctionsList.Items[i].ToolTipText = functions[i].ValidityReason;
                }
                MultiImageListView.MultiImageListViewSubItem subItem = new MultiImageListView.MultiImageListViewSubItem(itm, functions[i].Name);
                deviceFunctionsList.Items[i].SubItems.Add(subItem);
                SubscribeToFunctionEvents(functions[i]);
            }

            uint index1 = 0;
            DeviceDelay delay = device.GetDelay(DelayType.General, out index1);
            if (delay != null)
            {
               MultiImageListView.MultiImageListViewItem itm = new MultiImageListView.MultiImageListViewItem();
                deviceFunctionsList.Items.Add(itm);
                // Delay rows are added at the end, so the last item is the one just added.
                deviceFunctionsList.Items[deviceFunctionsList.Items.Count - 1].Tag = delay;
                if (!(delay.Valid))
                {
                    itm.ImageIndex = (int)EquipmentAndCodesIcons.Warning;
                }
                else
                {
                    itm.ImageIndex = (int)EquipmentAndCodesIcons.GenericDelay;
                }
                deviceFunctionsList.Items[deviceFunctionsList.Items.Count - 1].ToolTipText = delay.ValidityReason;
               MultiImageListView.MultiImageListViewSubItem subItem = new MultiImageListView.MultiImageListViewSubItem(itm, delay.ToString());
                deviceFunctionsList.Items[deviceFunctionsList.Items.Count - 1].SubItems.Add(subItem);
                SubscribeToDeviceDelayEvents(delay);
            }

            delay = device.GetDelay(DelayType.PowerOn, out index1);
            if (delay != null)
            {
               MultiImageListView.MultiImageListViewItem itm = new MultiImageListView.MultiImageListViewItem();
                deviceFunctionsList.Items.Add(itm);
                deviceFunctionsList.Items[deviceFunctionsList.Items.Count - 1].Tag = delay;
                if (!(delay.Valid))
                {
                    itm.ImageIndex = (int)EquipmentAndCodesIcons.Warning;
                }
                else
                {
                    itm.ImageIndex = (int)EquipmentAndCodesIcons.PowerOnDelay;
                }
                deviceFunctionsList.Items[deviceFunctionsList.Items.Count - 1].ToolTipText = delay.ValidityReason;
               MultiImageListView.MultiImageListViewSubItem subItem = new MultiImageListView.MultiImageListViewSubItem(itm, delay.ToString());
                deviceFunctionsList.Items[deviceFunctionsList.Items.Count - 1].SubItems.Add(subItem);

                SubscribeToDeviceDelayEvents(delay);
            }
            deviceFunctionsList.AdjustColumnWidth();
            deviceFunctionsList.EndUpdate();
        }

        /// <summary>
        /// A null device empties and disables the box; the text is set with loadingProperties
        /// raised.
        /// </summary>
        void ShowDeviceLocation(Device device)
        {
            string str = "";
            if (device != null)
            {
                str = device.Location;
                deviceLocation.Enabled = true;
            }
            else
            {
                deviceLocation.Enabled = false;
            }

            loadingProperties = true;
            deviceLocation.Text = str;
            loadingProperties = false;
        }

        /// <summary>
        /// Each IndexOf overload scans its list for the row whose Tag is this very object and
        /// returns -1 for null or when no row has it.
        /// </summary>
        int IndexOf(Device device)
        {
            if (device == null)
            {
                return -1;
            }
            for (int i = 0; i < projectDevicesList.Items.Count; i++)
            {
                if (device == projectDevicesList.Items[i].Tag as Device)
                {
                    return i;
                }
            }
            return -1;
        }

        int IndexOf(Extender extender)
        {
            if (extender == null)
            {
                return -1;
            }
            for (int i = 0; i < extenderListView.Items.Count; i++)
            {
                if (extender == extenderListView.Items[i].Tag as Extender)
                {
                    return i;
                }
            }
            return -1;
        }

        int IndexOf(Function function)
        {
            if (function == null)
            {
                return -1;
            }
            for (int i = 0; i < deviceFunctionsList.Items.Count; i++)
            {
                if (function == deviceFunctionsList.Items[i].Tag as Function)
                {
                    return i;
                }
            }
            return -1;
        }

        int IndexOf(DeviceDelay delay)
        {
            if (delay == null)
            {
                return -1;
            }
            for (int i = 0; i < deviceFunctionsList.Items.Count; i++)
            {
                if (delay == deviceFunctionsList.Items[i].Tag as DeviceDelay)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Unsubscribes every shown device before the rows go, so removed devices no longer call
        /// back into this page, and disables the device buttons.
        /// </summary>
        void ClearDeviceList()
        {
            for (int i = 0; i < projectDevicesList.Items.Count; i++)
            {
                UnsubscribeToDeviceEvents(projectDevicesList.Items[i].Tag as Device);
            }
            projectDevicesList.ClearAll();
            deleteDevice.Enabled = false;
            replaceDevice.Enabled = false;
            syncedWithMyDB.Enabled = false;
        }

        void ClearExtenderList()
        {
            for (int i = 0; i < extenderListView.Items.Count; i++)
            {
                UnsubscribeToExtenderEvents(extenderListView.Items[i].Tag as Extender);
            }
            extenderListView.Items.Clear();
        }

        /// <summary>
        /// Rows hold either a Function or a DeviceDelay, so every row that is not a Function is
        /// released as a delay.
        /// </summary>
        void ClearFunctionsList()
        {
            for (int i = 0; i < deviceFunctionsList.Items.Count; i++)
            {
                if (deviceFunctionsList.Items[i].Tag is Function)
                {
                    UnsubscribeToFunctionEvents(deviceFunctionsList.Items[i].Tag as Function);
                }
                else
                {
                    UnsubscribeToDeviceDelayEvents(deviceFunctionsList.Items[i].Tag as DeviceDelay);
                }
            }
            deviceFunctionsList.ClearAll();
        }

        /// <summary>
        /// Submits the box text as the selected device's location when it differs from the stored
        /// one; if the command is rejected, the box is set back to the stored location.
        /// </summary>
        void SubmitDeviceLocationCommand()
        {
            Device device = SelectedDevice;
            if (device == null)
            {
                return;
            }
            if (deviceLocation.Text.Equals(device.Location))
            {
                return;
            }
            DeviceLocationCommand locationCommand = new DeviceLocationCommand(device, deviceLocation.Text);
            if (!ActiveSolution.ActiveProject.CommandManager.SubmitCommand(this, locationCommand))
            {
                deviceLocation.Text = device.Location;
                locationCommand.Dispose();
                locationCommand = null;
            }
        }
        #endregion
    }

}
