namespace Zentevik.Pronto.Editor
{
    partial class BuildingBlocksPane 
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BuildingBlocksPane));
            this.importGefButton = new System.Windows.Forms.ToolStripButton();
            this.exportGefButton = new System.Windows.Forms.ToolStripButton();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.BuildingBlockTab = new System.Windows.Forms.TabControl();
            this.EquipmentsAndCodes = new Zentevik.Pronto.Editor.EquipmentsAndCodesPage();
            this.eqCodesTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.SelectPort = new System.Windows.Forms.Label();
            this.locationTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.deviceLocation = new Zentevik.Pronto.Controls.TextBoxControl();
            this.deviceLocationLabel = new System.Windows.Forms.Label();
            this.extenderListView = new Zentevik.Pronto.Editor.ExtenderListView();
            this.columnExtenderName = new System.Windows.Forms.ColumnHeader();
            this.columnExtenderType = new System.Windows.Forms.ColumnHeader();
            this.deviceFunctionsList = new Zentevik.Pronto.Controls.MultiImageListView();
            this.projectDevicesList = new Zentevik.Pronto.Controls.MultiImageListView();
            this.SelectExtender = new System.Windows.Forms.Label();
            this.DeviceFunctionsLabel = new System.Windows.Forms.Label();
            this.ProjectDevicesLabel = new System.Windows.Forms.Label();
            this.portTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.configureExtenders = new System.Windows.Forms.Button();
            this.extenderPorts = new System.Windows.Forms.ComboBox();
            this.buildingBlockToolStrip = new System.Windows.Forms.ToolStrip();
            this.addDevice = new System.Windows.Forms.ToolStripButton();
            this.replaceDevice = new System.Windows.Forms.ToolStripButton();
            this.synchronizeDevice = new System.Windows.Forms.ToolStripButton();
            this.deleteDevice = new System.Windows.Forms.ToolStripButton();
            this.GraphicGallery = new Zentevik.Pronto.Editor.GraphicGalleryPage();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.DefaultItemLabel = new System.Windows.Forms.Label();
            this.labelSort = new System.Windows.Forms.Label();
            this.SortComboBox = new System.Windows.Forms.ComboBox();
            this.DefaultItem = new Zentevik.Pronto.Controls.ImagePreviewControl();
            this.galleryControl = new Zentevik.Pronto.Controls.GalleryControl();
            this.SortOrder = new Zentevik.Pronto.Controls.TwoStateButton();
            this.galleryCategories = new Zentevik.Pronto.Controls.IconListView();
            this.itemsComboBox = new System.Windows.Forms.ComboBox();
            this.ProntoScriptGallery = new Zentevik.Pronto.Editor.ProntoScriptGalleryPage();
            this.buttonDeleteModule = new System.Windows.Forms.Button();
            this.labelSortScript = new System.Windows.Forms.Label();
            this.scriptSortComboBox = new System.Windows.Forms.ComboBox();
            this.scriptControl = new Zentevik.Pronto.Controls.GalleryControl();
            this.scriptSortOrder = new Zentevik.Pronto.Controls.TwoStateButton();
            this.scriptCategories = new Zentevik.Pronto.Controls.IconListView();
            this.LibraryGallery = new Zentevik.Pronto.Editor.LibrariesPage();
            this.libraryDataGridView = new Zentevik.Pronto.Controls.CustomDataGridView();
            this.libraryContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.protectLibraryMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.librarySeparator = new System.Windows.Forms.ToolStripSeparator();
            this.deleteLibraryMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.libraryCategories = new Zentevik.Pronto.Controls.IconListView();
            this.libraryImageList = new System.Windows.Forms.ImageList(this.components);
            this.BuildingBlockTab.SuspendLayout();
            this.EquipmentsAndCodes.SuspendLayout();
            this.eqCodesTableLayoutPanel.SuspendLayout();
            this.locationTableLayoutPanel.SuspendLayout();
            this.portTableLayoutPanel.SuspendLayout();
            this.buildingBlockToolStrip.SuspendLayout();
            this.GraphicGallery.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.galleryCategories)).BeginInit();
            this.ProntoScriptGallery.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.scriptCategories)).BeginInit();
            this.LibraryGallery.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.libraryDataGridView)).BeginInit();
            this.libraryContextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.libraryCategories)).BeginInit();
            this.SuspendLayout();
            // 
            // importGefButton
            // 
            this.importGefButton.Name = "importGefButton";
            this.importGefButton.Size = new System.Drawing.Size(23, 23);
            // 
            // exportGefButton
            // 
            this.exportGefButton.Name = "exportGefButton";
            this.exportGefButton.Size = new System.Drawing.Size(23, 23);
            // 
            // columnHeader3
            // 
            this.columnHeader3.Width = 117;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Width = 185;
            // 
            // BuildingBlockTab
            // 
            this.BuildingBlockTab.AllowDrop = true;
            this.BuildingBlockTab.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.BuildingBlockTab.Controls.Add(this.EquipmentsAndCodes);
            this.BuildingBlockTab.Controls.Add(this.GraphicGallery);
            this.BuildingBlockTab.Controls.Add(this.ProntoScriptGallery);
            this.BuildingBlockTab.Controls.Add(this.LibraryGallery);
            this.BuildingBlockTab.Location = new System.Drawing.Point(6, 6);
            this.BuildingBlockTab.Name = "BuildingBlockTab";
            this.BuildingBlockTab.SelectedIndex = 0;
            this.BuildingBlockTab.Size = new System.Drawing.Size(998, 229);
            this.BuildingBlockTab.TabIndex = 1;
            this.BuildingBlockTab.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.BuildingBlockTab_PreviewKeyDown);
            // 
            // EquipmentsAndCodes
            // 
            this.EquipmentsAndCodes.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(235)))), ((int)(((byte)(240)))));
            this.EquipmentsAndCodes.Controls.Add(this.eqCodesTableLayoutPanel);
            this.EquipmentsAndCodes.Controls.Add(this.buildingBlockToolStrip);
            this.EquipmentsAndCodes.Location = new System.Drawing.Point(4, 22);
            this.EquipmentsAndCodes.Name = "EquipmentsAndCodes";
            this.EquipmentsAndCodes.Padding = new System.Windows.Forms.Padding(3);
            this.EquipmentsAndCodes.Size = new System.Drawing.Size(990, 203);
            this.EquipmentsAndCodes.TabIndex = 0;
            this.EquipmentsAndCodes.Text = "Equipment & Codes";
            this.EquipmentsAndCodes.UseVisualStyleBackColor = true;
            this.EquipmentsAndCodes.ViewManager = null;
            // 
            // eqCodesTableLayoutPanel
            // 
            this.eqCodesTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.eqCodesTableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.eqCodesTableLayoutPanel.ColumnCount = 3;
            this.eqCodesTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33332F));
            this.eqCodesTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
            this.eqCodesTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
            this.eqCodesTableLayoutPanel.Controls.Add(this.SelectPort, 2, 2);
            this.eqCodesTableLayoutPanel.Controls.Add(this.locationTableLayoutPanel, 0, 3);
            this.eqCodesTableLayoutPanel.Controls.Add(this.extenderListView, 2, 1);
            this.eqCodesTableLayoutPanel.Controls.Add(this.deviceFunctionsList, 1, 1);
            this.eqCodesTableLayoutPanel.Controls.Add(this.projectDevicesList, 0, 1);
            this.eqCodesTableLayoutPanel.Controls.Add(this.SelectExtender, 2, 0);
            this.eqCodesTableLayoutPanel.Controls.Add(this.DeviceFunctionsLabel, 1, 0);
            this.eqCodesTableLayoutPanel.Controls.Add(this.ProjectDevicesLabel, 0, 0);
            this.eqCodesTableLayoutPanel.Controls.Add(this.portTableLayoutPanel, 2, 3);
            this.eqCodesTableLayoutPanel.Location = new System.Drawing.Point(2, 28);
            this.eqCodesTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.eqCodesTableLayoutPanel.MinimumSize = new System.Drawing.Size(982, 169);
            this.eqCodesTableLayoutPanel.Name = "eqCodesTableLayoutPanel";
            this.eqCodesTableLayoutPanel.RowCount = 4;
            this.eqCodesTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.eqCodesTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.eqCodesTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 19F));
            this.eqCodesTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            this.eqCodesTableLayoutPanel.Size = new System.Drawing.Size(982, 169);
            this.eqCodesTableLayoutPanel.TabIndex = 12;
            // 
            // SelectPort
            // 
            this.SelectPort.AutoSize = true;
            this.SelectPort.BackColor = System.Drawing.Color.Transparent;
            this.SelectPort.ForeColor = System.Drawing.Color.RoyalBlue;
            this.SelectPort.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.SelectPort.Location = new System.Drawing.Point(657, 122);
            this.SelectPort.Name = "SelectPort";
            this.SelectPort.Size = new System.Drawing.Size(62, 13);
            this.SelectPort.TabIndex = 13;
            this.SelectPort.Text = "Select Port:";
            // 
            // locationTableLayoutPanel
            // 
            this.locationTableLayoutPanel.ColumnCount = 2;
            this.locationTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.locationTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.locationTableLayoutPanel.Controls.Add(this.deviceLocation, 0, 0);
            this.locationTableLayoutPanel.Controls.Add(this.deviceLocationLabel, 0, 0);
            this.locationTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.locationTableLayoutPanel.Location = new System.Drawing.Point(3, 138);
            this.locationTableLayoutPanel.Name = "locationTableLayoutPanel";
            this.locationTableLayoutPanel.RowCount = 1;
            this.locationTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.locationTableLayoutPanel.Size = new System.Drawing.Size(321, 28);
            this.locationTableLayoutPanel.TabIndex = 11;
            // 
            // deviceLocation
            // 
            this.deviceLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.deviceLocation.Location = new System.Drawing.Point(117, 3);
            this.deviceLocation.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.deviceLocation.Name = "deviceLocation";
            this.deviceLocation.Size = new System.Drawing.Size(204, 20);
            this.deviceLocation.TabIndex = 11;
            // 
            // deviceLocationLabel
            // 
            this.deviceLocationLabel.AutoSize = true;
            this.deviceLocationLabel.BackColor = System.Drawing.Color.Transparent;
            this.deviceLocationLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deviceLocationLabel.ForeColor = System.Drawing.Color.RoyalBlue;
            this.deviceLocationLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.deviceLocationLabel.Location = new System.Drawing.Point(3, 0);
            this.deviceLocationLabel.Name = "deviceLocationLabel";
            this.deviceLocationLabel.Size = new System.Drawing.Size(108, 28);
            this.deviceLocationLabel.TabIndex = 10;
            this.deviceLocationLabel.Text = "Component Location:";
            this.deviceLocationLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // extenderListView
            // 
            this.extenderListView.BackColor = System.Drawing.Color.White;
            this.extenderListView.CheckBoxes = true;
            this.extenderListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnExtenderName,
            this.columnExtenderType});
            this.extenderListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.extenderListView.FullRowSelect = true;
            this.extenderListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.extenderListView.Location = new System.Drawing.Point(657, 22);
            this.extenderListView.MultiSelect = false;
            this.extenderListView.Name = "extenderListView";
            this.extenderListView.Size = new System.Drawing.Size(322, 97);
            this.extenderListView.TabIndex = 9;
            this.extenderListView.UseCompatibleStateImageBehavior = false;
            this.extenderListView.View = System.Windows.Forms.View.Details;
            // 
            // columnExtenderName
            // 
            this.columnExtenderName.Text = "Extender";
            this.columnExtenderName.Width = 125;
            // 
            // columnExtenderType
            // 
            this.columnExtenderType.Text = "Type";
            this.columnExtenderType.Width = 161;
            // 
            // deviceFunctionsList
            // 
            this.deviceFunctionsList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deviceFunctionsList.FullRowSelect = true;
            this.deviceFunctionsList.ItemHeight = 17;
            this.deviceFunctionsList.Location = new System.Drawing.Point(330, 22);
            this.deviceFunctionsList.Margin = new System.Windows.Forms.Padding(3, 3, 3, 6);
            this.deviceFunctionsList.MultiSelect = false;
            this.deviceFunctionsList.Name = "deviceFunctionsList";
            this.eqCodesTableLayoutPanel.SetRowSpan(this.deviceFunctionsList, 3);
            this.deviceFunctionsList.ShowItemToolTips = true;
            this.deviceFunctionsList.Size = new System.Drawing.Size(321, 141);
            this.deviceFunctionsList.TabIndex = 8;
            this.deviceFunctionsList.UseCompatibleStateImageBehavior = false;
            // 
            // projectDevicesList
            // 
            this.projectDevicesList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.projectDevicesList.FullRowSelect = true;
            this.projectDevicesList.ItemHeight = 17;
            this.projectDevicesList.Location = new System.Drawing.Point(3, 22);
            this.projectDevicesList.MultiSelect = false;
            this.projectDevicesList.Name = "projectDevicesList";
            this.eqCodesTableLayoutPanel.SetRowSpan(this.projectDevicesList, 2);
            this.projectDevicesList.ShowGroups = false;
            this.projectDevicesList.ShowItemToolTips = true;
            this.projectDevicesList.Size = new System.Drawing.Size(321, 110);
            this.projectDevicesList.TabIndex = 7;
            this.projectDevicesList.UseCompatibleStateImageBehavior = false;
            // 
            // SelectExtender
            // 
            this.SelectExtender.AutoSize = true;
            this.SelectExtender.BackColor = System.Drawing.Color.Transparent;
            this.SelectExtender.ForeColor = System.Drawing.Color.RoyalBlue;
            this.SelectExtender.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.SelectExtender.Location = new System.Drawing.Point(657, 0);
            this.SelectExtender.Name = "SelectExtender";
            this.SelectExtender.Padding = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.SelectExtender.Size = new System.Drawing.Size(88, 19);
            this.SelectExtender.TabIndex = 6;
            this.SelectExtender.Text = "Select Extender:";
            // 
            // DeviceFunctionsLabel
            // 
            this.DeviceFunctionsLabel.AutoSize = true;
            this.DeviceFunctionsLabel.BackColor = System.Drawing.Color.Transparent;
            this.DeviceFunctionsLabel.ForeColor = System.Drawing.Color.RoyalBlue;
            this.DeviceFunctionsLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.DeviceFunctionsLabel.Location = new System.Drawing.Point(330, 0);
            this.DeviceFunctionsLabel.Name = "DeviceFunctionsLabel";
            this.DeviceFunctionsLabel.Padding = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.DeviceFunctionsLabel.Size = new System.Drawing.Size(116, 19);
            this.DeviceFunctionsLabel.TabIndex = 4;
            this.DeviceFunctionsLabel.Text = "Component Functions:";
            // 
            // ProjectDevicesLabel
            // 
            this.ProjectDevicesLabel.AutoSize = true;
            this.ProjectDevicesLabel.BackColor = System.Drawing.Color.Transparent;
            this.ProjectDevicesLabel.ForeColor = System.Drawing.Color.RoyalBlue;
            this.ProjectDevicesLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ProjectDevicesLabel.Location = new System.Drawing.Point(3, 0);
            this.ProjectDevicesLabel.Name = "ProjectDevicesLabel";
            this.ProjectDevicesLabel.Padding = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.ProjectDevicesLabel.Size = new System.Drawing.Size(108, 19);
            this.ProjectDevicesLabel.TabIndex = 2;
            this.ProjectDevicesLabel.Text = "Project Components:";
            // 
            // portTableLayoutPanel
            // 
            this.portTableLayoutPanel.ColumnCount = 2;
            this.portTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.portTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.portTableLayoutPanel.Controls.Add(this.configureExtenders, 0, 0);
            this.portTableLayoutPanel.Controls.Add(this.extenderPorts, 0, 0);
            this.portTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.portTableLayoutPanel.Location = new System.Drawing.Point(657, 138);
            this.portTableLayoutPanel.Name = "portTableLayoutPanel";
            this.portTableLayoutPanel.RowCount = 1;
            this.portTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.portTableLayoutPanel.Size = new System.Drawing.Size(322, 28);
            this.portTableLayoutPanel.TabIndex = 12;
            // 
            // configureExtenders
            // 
            this.configureExtenders.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.configureExtenders.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.configureExtenders.Location = new System.Drawing.Point(179, 3);
            this.configureExtenders.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.configureExtenders.Name = "configureExtenders";
            this.configureExtenders.Size = new System.Drawing.Size(143, 21);
            this.configureExtenders.TabIndex = 13;
            this.configureExtenders.Text = "Add Extenders to Project...";
            this.configureExtenders.UseVisualStyleBackColor = true;
            this.configureExtenders.Click += new System.EventHandler(this.configureExtenders_Click);
            // 
            // extenderPorts
            // 
            this.extenderPorts.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.extenderPorts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.extenderPorts.FormattingEnabled = true;
            this.extenderPorts.Location = new System.Drawing.Point(0, 3);
            this.extenderPorts.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.extenderPorts.Name = "extenderPorts";
            this.extenderPorts.Size = new System.Drawing.Size(173, 21);
            this.extenderPorts.TabIndex = 10;
            // 
            // buildingBlockToolStrip
            // 
            this.buildingBlockToolStrip.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.buildingBlockToolStrip.AutoSize = false;
            this.buildingBlockToolStrip.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(235)))), ((int)(((byte)(240)))));
            this.buildingBlockToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.buildingBlockToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.buildingBlockToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addDevice,
            this.replaceDevice,
            this.synchronizeDevice,
            this.deleteDevice});
            this.buildingBlockToolStrip.Location = new System.Drawing.Point(0, 0);
            this.buildingBlockToolStrip.Name = "buildingBlockToolStrip";
            this.buildingBlockToolStrip.Padding = new System.Windows.Forms.Padding(3, 0, 1, 0);
            this.buildingBlockToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.buildingBlockToolStrip.Size = new System.Drawing.Size(992, 25);
            this.buildingBlockToolStrip.TabIndex = 0;
            // 
            // addDevice
            // 
            this.addDevice.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.addDevice.Image = global::Zentevik.Pronto.Editor.Properties.Resources.deviceAdd;
            this.addDevice.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.addDevice.Name = "addDevice";
            this.addDevice.Size = new System.Drawing.Size(23, 22);
            this.addDevice.Text = "Add Component from My Database";
            // 
            // replaceDevice
            // 
            this.replaceDevice.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.replaceDevice.Image = global::Zentevik.Pronto.Editor.Properties.Resources.deviceReplace;
            this.replaceDevice.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.replaceDevice.Name = "replaceDevice";
            this.replaceDevice.Size = new System.Drawing.Size(23, 22);
            this.replaceDevice.ToolTipText = "Replace Component";
            // 
            // synchronizeDevice
            // 
            this.synchronizeDevice.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.synchronizeDevice.Image = global::Zentevik.Pronto.Editor.Properties.Resources.deviceSynchronize;
            this.synchronizeDevice.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.synchronizeDevice.Name = "synchronizeDevice";
            this.synchronizeDevice.Size = new System.Drawing.Size(23, 22);
            this.synchronizeDevice.ToolTipText = "Edit Component Functions";
            // 
            // deleteDevice
            // 
            this.deleteDevice.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.deleteDevice.Image = global::Zentevik.Pronto.Editor.Properties.Resources.deviceRemove;
            this.deleteDevice.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.deleteDevice.Name = "deleteDevice";
            this.deleteDevice.Size = new System.Drawing.Size(23, 22);
            this.deleteDevice.ToolTipText = "Remove Component";
            // 
            // GraphicGallery
            // 
            this.GraphicGallery.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(235)))), ((int)(((byte)(240)))));
            this.GraphicGallery.Controls.Add(this.buttonDelete);
            this.GraphicGallery.Controls.Add(this.DefaultItemLabel);
            this.GraphicGallery.Controls.Add(this.labelSort);
            this.GraphicGallery.Controls.Add(this.SortComboBox);
            this.GraphicGallery.Controls.Add(this.DefaultItem);
            this.GraphicGallery.Controls.Add(this.galleryControl);
            this.GraphicGallery.Controls.Add(this.SortOrder);
            this.GraphicGallery.Controls.Add(this.galleryCategories);
            this.GraphicGallery.Controls.Add(this.itemsComboBox);
            this.GraphicGallery.Location = new System.Drawing.Point(4, 22);
            this.GraphicGallery.Name = "GraphicGallery";
            this.GraphicGallery.Padding = new System.Windows.Forms.Padding(3);
            this.GraphicGallery.Size = new System.Drawing.Size(990, 203);
            this.GraphicGallery.TabIndex = 1;
            this.GraphicGallery.Text = "Graphics Gallery";
            this.GraphicGallery.UseVisualStyleBackColor = true;
            // 
            // buttonDelete
            // 
            this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDelete.Image = global::Zentevik.Pronto.Editor.Properties.Resources.editDelete;
            this.buttonDelete.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonDelete.Location = new System.Drawing.Point(844, 173);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(128, 23);
            this.buttonDelete.TabIndex = 10;
            this.buttonDelete.Text = "Delete Selected Item";
            this.buttonDelete.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonDelete.UseVisualStyleBackColor = true;
            // 
            // DefaultItemLabel
            // 
            this.DefaultItemLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DefaultItemLabel.AutoSize = true;
            this.DefaultItemLabel.BackColor = System.Drawing.Color.Transparent;
            this.DefaultItemLabel.ForeColor = System.Drawing.Color.RoyalBlue;
            this.DefaultItemLabel.Location = new System.Drawing.Point(857, 35);
            this.DefaultItemLabel.Name = "DefaultItemLabel";
            this.DefaultItemLabel.Size = new System.Drawing.Size(64, 13);
            this.DefaultItemLabel.TabIndex = 9;
            this.DefaultItemLabel.Text = "Default Item";
            // 
            // labelSort
            // 
            this.labelSort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelSort.AutoSize = true;
            this.labelSort.BackColor = System.Drawing.Color.Transparent;
            this.labelSort.ForeColor = System.Drawing.Color.RoyalBlue;
            this.labelSort.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelSort.Location = new System.Drawing.Point(823, 11);
            this.labelSort.Name = "labelSort";
            this.labelSort.Size = new System.Drawing.Size(29, 13);
            this.labelSort.TabIndex = 3;
            this.labelSort.Text = "Sort:";
            // 
            // SortComboBox
            // 
            this.SortComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.SortComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SortComboBox.FormattingEnabled = true;
            this.SortComboBox.Location = new System.Drawing.Point(854, 8);
            this.SortComboBox.Name = "SortComboBox";
            this.SortComboBox.Size = new System.Drawing.Size(109, 21);
            this.SortComboBox.TabIndex = 4;
            // 
            // DefaultItem
            // 
            this.DefaultItem.ActiveBorderColor = System.Drawing.Color.LightSteelBlue;
            this.DefaultItem.AllowDrop = true;
            this.DefaultItem.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DefaultItem.DrawMode = Zentevik.Pronto.Controls.ImagePreviewControl.EnumDrawMode.ZoomImageWithMargins;
            this.DefaultItem.FillColor = System.Drawing.Color.White;
            this.DefaultItem.Image = null;
            this.DefaultItem.ImagePath = null;
            this.DefaultItem.InactiveBorderColor = System.Drawing.Color.LightSteelBlue;
            this.DefaultItem.Location = new System.Drawing.Point(854, 51);
            this.DefaultItem.Name = "DefaultItem";
            this.DefaultItem.Size = new System.Drawing.Size(109, 114);
            this.DefaultItem.TabIndex = 8;
            this.DefaultItem.TabStop = true;
            this.DefaultItem.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.DefaultItem.UseVisualStyleBackColor = true;
            // 
            // galleryControl
            // 
            this.galleryControl.AllowDrop = true;
            this.galleryControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.galleryControl.BackColor = System.Drawing.Color.Transparent;
            this.galleryControl.ForeColor = System.Drawing.SystemColors.ControlText;
            this.galleryControl.Location = new System.Drawing.Point(209, 8);
            this.galleryControl.Name = "galleryControl";
            this.galleryControl.ShowControls = true;
            this.galleryControl.Size = new System.Drawing.Size(610, 189);
            this.galleryControl.SortedListIndex = -1;
            this.galleryControl.StartIndex = 0;
            this.galleryControl.TabIndex = 2;
            // 
            // SortOrder
            // 
            this.SortOrder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.SortOrder.Image = global::Zentevik.Pronto.Editor.Properties.Resources.up;
            this.SortOrder.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.SortOrder.Location = new System.Drawing.Point(965, 8);
            this.SortOrder.Name = "SortOrder";
            this.SortOrder.NormalButtonState = true;
            this.SortOrder.NormalStateImage = global::Zentevik.Pronto.Editor.Properties.Resources.up;
            this.SortOrder.Size = new System.Drawing.Size(20, 21);
            this.SortOrder.TabIndex = 5;
            this.SortOrder.UseVisualStyleBackColor = true;
            this.SortOrder.ZoomStateImage = global::Zentevik.Pronto.Editor.Properties.Resources.down;
            // 
            // galleryCategories
            // 
            this.galleryCategories.Alignment = System.Windows.Forms.ListViewAlignment.Default;
            this.galleryCategories.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.galleryCategories.Location = new System.Drawing.Point(7, 35);
            this.galleryCategories.Name = "galleryCategories";
            this.galleryCategories.Size = new System.Drawing.Size(190, 162);
            this.galleryCategories.TabIndex = 1;
            this.galleryCategories.UseCompatibleStateImageBehavior = false;
            // 
            // itemsComboBox
            // 
            this.itemsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.itemsComboBox.FormattingEnabled = true;
            this.itemsComboBox.Location = new System.Drawing.Point(7, 8);
            this.itemsComboBox.Name = "itemsComboBox";
            this.itemsComboBox.Size = new System.Drawing.Size(190, 21);
            this.itemsComboBox.TabIndex = 0;
            // 
            // ProntoScriptGallery
            // 
            this.ProntoScriptGallery.Controls.Add(this.buttonDeleteModule);
            this.ProntoScriptGallery.Controls.Add(this.labelSortScript);
            this.ProntoScriptGallery.Controls.Add(this.scriptSortComboBox);
            this.ProntoScriptGallery.Controls.Add(this.scriptControl);
            this.ProntoScriptGallery.Controls.Add(this.scriptSortOrder);
            this.ProntoScriptGallery.Controls.Add(this.scriptCategories);
            this.ProntoScriptGallery.Location = new System.Drawing.Point(4, 22);
            this.ProntoScriptGallery.Name = "ProntoScriptGallery";
            this.ProntoScriptGallery.Size = new System.Drawing.Size(990, 203);
            this.ProntoScriptGallery.TabIndex = 2;
            this.ProntoScriptGallery.Text = "ProntoScript Modules";
            this.ProntoScriptGallery.UseVisualStyleBackColor = true;
            // 
            // buttonDeleteModule
            // 
            this.buttonDeleteModule.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDeleteModule.Image = global::Zentevik.Pronto.Editor.Properties.Resources.editDelete;
            this.buttonDeleteModule.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonDeleteModule.Location = new System.Drawing.Point(844, 173);
            this.buttonDeleteModule.Name = "buttonDeleteModule";
            this.buttonDeleteModule.Size = new System.Drawing.Size(128, 23);
            this.buttonDeleteModule.TabIndex = 16;
            this.buttonDeleteModule.Text = "Delete Selected Item";
            this.buttonDeleteModule.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonDeleteModule.UseVisualStyleBackColor = true;
            // 
            // labelSortScript
            // 
            this.labelSortScript.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelSortScript.AutoSize = true;
            this.labelSortScript.ForeColor = System.Drawing.Color.RoyalBlue;
            this.labelSortScript.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelSortScript.Location = new System.Drawing.Point(823, 11);
            this.labelSortScript.Name = "labelSortScript";
            this.labelSortScript.Size = new System.Drawing.Size(29, 13);
            this.labelSortScript.TabIndex = 13;
            this.labelSortScript.Text = "Sort:";
            // 
            // scriptSortComboBox
            // 
            this.scriptSortComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.scriptSortComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.scriptSortComboBox.FormattingEnabled = true;
            this.scriptSortComboBox.Location = new System.Drawing.Point(854, 8);
            this.scriptSortComboBox.Name = "scriptSortComboBox";
            this.scriptSortComboBox.Size = new System.Drawing.Size(109, 21);
            this.scriptSortComboBox.TabIndex = 14;
            // 
            // scriptControl
            // 
            this.scriptControl.AllowDrop = true;
            this.scriptControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.scriptControl.BackColor = System.Drawing.Color.Transparent;
            this.scriptControl.ForeColor = System.Drawing.SystemColors.ControlText;
            this.scriptControl.Location = new System.Drawing.Point(209, 8);
            this.scriptControl.Name = "scriptControl";
            this.scriptControl.ShowControls = true;
            this.scriptControl.Size = new System.Drawing.Size(610, 189);
            this.scriptControl.SortedListIndex = -1;
            this.scriptControl.StartIndex = 0;
            this.scriptControl.TabIndex = 12;
            // 
            // scriptSortOrder
            // 
            this.scriptSortOrder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.scriptSortOrder.Image = global::Zentevik.Pronto.Editor.Properties.Resources.up;
            this.scriptSortOrder.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.scriptSortOrder.Location = new System.Drawing.Point(965, 8);
            this.scriptSortOrder.Name = "scriptSortOrder";
            this.scriptSortOrder.NormalButtonState = true;
            this.scriptSortOrder.NormalStateImage = global::Zentevik.Pronto.Editor.Properties.Resources.up;
            this.scriptSortOrder.Size = new System.Drawing.Size(20, 21);
            this.scriptSortOrder.TabIndex = 15;
            this.scriptSortOrder.UseVisualStyleBackColor = true;
            this.scriptSortOrder.ZoomStateImage = global::Zentevik.Pronto.Editor.Properties.Resources.down;
            // 
            // scriptCategories
            // 
            this.scriptCategories.Alignment = System.Windows.Forms.ListViewAlignment.Default;
            this.scriptCategories.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.scriptCategories.Location = new System.Drawing.Point(7, 8);
            this.scriptCategories.Name = "scriptCategories";
            this.scriptCategories.Size = new System.Drawing.Size(190, 189);
            this.scriptCategories.TabIndex = 11;
            this.scriptCategories.UseCompatibleStateImageBehavior = false;
            // 
            // LibraryGallery
            // 
            this.LibraryGallery.Controls.Add(this.libraryDataGridView);
            this.LibraryGallery.Controls.Add(this.libraryCategories);
            this.LibraryGallery.LibraryCategories = null;
            this.LibraryGallery.LibraryManager = null;
            this.LibraryGallery.Location = new System.Drawing.Point(4, 22);
            this.LibraryGallery.Name = "LibraryGallery";
            this.LibraryGallery.Size = new System.Drawing.Size(990, 203);
            this.LibraryGallery.TabIndex = 3;
            this.LibraryGallery.Text = "ProntoScript Libraries";
            this.LibraryGallery.UseVisualStyleBackColor = true;
            // 
            // libraryDataGridView
            // 
            this.libraryDataGridView.AllowUserToAddRows = false;
            this.libraryDataGridView.AllowUserToDeleteRows = false;
            this.libraryDataGridView.AllowUserToOrderColumns = true;
            this.libraryDataGridView.AllowUserToResizeRows = false;
            this.libraryDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.libraryDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.libraryDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.libraryDataGridView.ContextMenuStrip = this.libraryContextMenu;
            this.libraryDataGridView.Location = new System.Drawing.Point(3, 3);
            this.libraryDataGridView.MultiSelect = false;
            this.libraryDataGridView.Name = "libraryDataGridView";
            this.libraryDataGridView.ReadOnly = true;
            this.libraryDataGridView.RowHeadersVisible = false;
            this.libraryDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.libraryDataGridView.ShowEditingIcon = false;
            this.libraryDataGridView.Size = new System.Drawing.Size(984, 196);
            this.libraryDataGridView.TabIndex = 19;
            // 
            // libraryContextMenu
            // 
            this.libraryContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.protectLibraryMenuItem,
            this.librarySeparator,
            this.deleteLibraryMenuItem});
            this.libraryContextMenu.Name = "libraryContextMenu";
            this.libraryContextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.libraryContextMenu.Size = new System.Drawing.Size(146, 54);
            // 
            // protectLibraryMenuItem
            // 
            this.protectLibraryMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.prontoScriptProtectedLibraryIcon;
            this.protectLibraryMenuItem.Name = "protectLibraryMenuItem";
            this.protectLibraryMenuItem.Size = new System.Drawing.Size(145, 22);
            this.protectLibraryMenuItem.Text = "Protect Library";
            // 
            // librarySeparator
            // 
            this.librarySeparator.Name = "librarySeparator";
            this.librarySeparator.Size = new System.Drawing.Size(142, 6);
            // 
            // deleteLibraryMenuItem
            // 
            this.deleteLibraryMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.editDelete;
            this.deleteLibraryMenuItem.Name = "deleteLibraryMenuItem";
            this.deleteLibraryMenuItem.Size = new System.Drawing.Size(145, 22);
            this.deleteLibraryMenuItem.Text = "Delete Library";
            // 
            // libraryCategories
            // 
            this.libraryCategories.Alignment = System.Windows.Forms.ListViewAlignment.Default;
            this.libraryCategories.Location = new System.Drawing.Point(106, 108);
            this.libraryCategories.Name = "libraryCategories";
            this.libraryCategories.Size = new System.Drawing.Size(118, 30);
            this.libraryCategories.TabIndex = 13;
            this.libraryCategories.UseCompatibleStateImageBehavior = false;
            this.libraryCategories.Visible = false;
            // 
            // libraryImageList
            // 
            this.libraryImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("libraryImageList.ImageStream")));
            this.libraryImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.libraryImageList.Images.SetKeyName(0, "prontoScriptLibraryIcon.png");
            this.libraryImageList.Images.SetKeyName(1, "prontoScriptLibraryEncryptedIcon.png");
            // 
            // BuildingBlocksPane
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(235)))), ((int)(((byte)(240)))));
            this.ClientSize = new System.Drawing.Size(1009, 239);
            this.ControlBox = false;
            this.Controls.Add(this.BuildingBlockTab);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((WeifenLuo.WinFormsUI.Docking.DockAreas.Float | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)));
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BuildingBlocksPane";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Building Blocks";
            this.Load += new System.EventHandler(this.BuildingBlocksPane_Load);
            this.Activated += new System.EventHandler(this.BuildingBlocksPane_Activated);
            this.BuildingBlockTab.ResumeLayout(false);
            this.EquipmentsAndCodes.ResumeLayout(false);
            this.eqCodesTableLayoutPanel.ResumeLayout(false);
            this.eqCodesTableLayoutPanel.PerformLayout();
            this.locationTableLayoutPanel.ResumeLayout(false);
            this.locationTableLayoutPanel.PerformLayout();
            this.portTableLayoutPanel.ResumeLayout(false);
            this.buildingBlockToolStrip.ResumeLayout(false);
            this.buildingBlockToolStrip.PerformLayout();
            this.GraphicGallery.ResumeLayout(false);
            this.GraphicGallery.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.galleryCategories)).EndInit();
            this.ProntoScriptGallery.ResumeLayout(false);
            this.ProntoScriptGallery.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.scriptCategories)).EndInit();
            this.LibraryGallery.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.libraryDataGridView)).EndInit();
            this.libraryContextMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.libraryCategories)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl BuildingBlockTab;
        private System.Windows.Forms.ToolStripButton importGefButton;
        private System.Windows.Forms.ToolStripButton exportGefButton;
        private Zentevik.Pronto.Controls.IconListView galleryCategories;
        private System.Windows.Forms.ComboBox SortComboBox;
        private Zentevik.Pronto.Controls.TwoStateButton SortOrder;
        private System.Windows.Forms.Label labelSort;
        private Zentevik.Pronto.Controls.GalleryControl galleryControl;
        private Zentevik.Pronto.Editor.EquipmentsAndCodesPage EquipmentsAndCodes;
        private Zentevik.Pronto.Editor.GraphicGalleryPage GraphicGallery;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ToolStrip buildingBlockToolStrip;
        private System.Windows.Forms.ToolStripButton replaceDevice;
        private System.Windows.Forms.ToolStripButton synchronizeDevice;
        private System.Windows.Forms.ToolStripButton deleteDevice;
        private Zentevik.Pronto.Controls.ImagePreviewControl DefaultItem;
        private System.Windows.Forms.Label DefaultItemLabel;
        private System.Windows.Forms.ComboBox itemsComboBox;
        private Zentevik.Pronto.Controls.GalleryControl scriptControl;
        private System.Windows.Forms.Label labelSortScript;
        private Zentevik.Pronto.Controls.TwoStateButton scriptSortOrder;
        private System.Windows.Forms.ComboBox scriptSortComboBox;
        private Zentevik.Pronto.Controls.IconListView scriptCategories;
        private Zentevik.Pronto.Editor.ProntoScriptGalleryPage ProntoScriptGallery;
        private Zentevik.Pronto.Editor.LibrariesPage LibraryGallery;
        private System.Windows.Forms.Button buttonDelete;
        private Zentevik.Pronto.Controls.IconListView libraryCategories;
        private System.Windows.Forms.Button buttonDeleteModule;
        private System.Windows.Forms.ToolStripButton addDevice;
        private System.Windows.Forms.TableLayoutPanel eqCodesTableLayoutPanel;
        private ExtenderListView extenderListView;
        private System.Windows.Forms.ColumnHeader columnExtenderName;
        private System.Windows.Forms.ColumnHeader columnExtenderType;
        private Zentevik.Pronto.Controls.MultiImageListView deviceFunctionsList;
        private Zentevik.Pronto.Controls.MultiImageListView projectDevicesList;
        private System.Windows.Forms.Label SelectExtender;
        private System.Windows.Forms.Label DeviceFunctionsLabel;
        private System.Windows.Forms.Label ProjectDevicesLabel;
        private System.Windows.Forms.TableLayoutPanel locationTableLayoutPanel;
        private Zentevik.Pronto.Controls.TextBoxControl deviceLocation;
        private System.Windows.Forms.Label deviceLocationLabel;
        private System.Windows.Forms.TableLayoutPanel portTableLayoutPanel;
        private System.Windows.Forms.Button configureExtenders;
        private System.Windows.Forms.ComboBox extenderPorts;
        private System.Windows.Forms.Label SelectPort;
        private System.Windows.Forms.ImageList libraryImageList;
        private System.Windows.Forms.ContextMenuStrip libraryContextMenu;
        private System.Windows.Forms.ToolStripMenuItem protectLibraryMenuItem;
        private System.Windows.Forms.ToolStripSeparator librarySeparator;
        private System.Windows.Forms.ToolStripMenuItem deleteLibraryMenuItem;
        private Zentevik.Pronto.Controls.CustomDataGridView libraryDataGridView;

    }
}
