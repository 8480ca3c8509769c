namespace Zentevik.Pronto.Editor
{
  partial class PagePane
  {
    private System.ComponentModel.IContainer components = null;

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      this.PageToolStrip = new System.Windows.Forms.ToolStrip();
      this.AddButton = new System.Windows.Forms.ToolStripButton();
      this.AddPanel = new System.Windows.Forms.ToolStripButton();
      this.AddTextField = new System.Windows.Forms.ToolStripButton();
      this.addSystemItem = new System.Windows.Forms.ToolStripDropDownButton();
      this.sendingIconItem = new System.Windows.Forms.ToolStripMenuItem();
      this.activityNameItem = new System.Windows.Forms.ToolStripMenuItem();
      this.batteryLevelItem = new System.Windows.Forms.ToolStripMenuItem();
      this.timeItem = new System.Windows.Forms.ToolStripMenuItem();
      this.dateItem = new System.Windows.Forms.ToolStripMenuItem();
      this.pageLabelItem = new System.Windows.Forms.ToolStripMenuItem();
      this.settingsItem = new System.Windows.Forms.ToolStripMenuItem();
      this.wifiLevelItem = new System.Windows.Forms.ToolStripMenuItem();
      this.usbItem = new System.Windows.Forms.ToolStripMenuItem();
      this.insertSeperator = new System.Windows.Forms.ToolStripSeparator();
      this.widgetAlign = new Zentevik.Pronto.Controls.ToolsDropDown();
      this.leftAlign = new Zentevik.Pronto.Controls.IconButton();
      this.centerAlign = new Zentevik.Pronto.Controls.IconButton();
      this.rightAlign = new Zentevik.Pronto.Controls.IconButton();
      this.topAlign = new Zentevik.Pronto.Controls.IconButton();
      this.middleAlign = new Zentevik.Pronto.Controls.IconButton();
      this.bottomAlign = new Zentevik.Pronto.Controls.IconButton();
      this.widgetCenter = new Zentevik.Pronto.Controls.ToolsDropDown();
      this.centerVertically = new Zentevik.Pronto.Controls.IconButton();
      this.centerHorizontally = new Zentevik.Pronto.Controls.IconButton();
      this.widgetDistribute = new Zentevik.Pronto.Controls.ToolsDropDown();
      this.distributeVertical = new Zentevik.Pronto.Controls.IconButton();
      this.increaseVerticalSpacing = new Zentevik.Pronto.Controls.IconButton();
      this.decreaseVerticalSpacing = new Zentevik.Pronto.Controls.IconButton();
      this.removeVerticalSpacing = new Zentevik.Pronto.Controls.IconButton();
      this.distributeHorizontal = new Zentevik.Pronto.Controls.IconButton();
      this.increaseHorizontalSpacing = new Zentevik.Pronto.Controls.IconButton();
      this.decreaseHorizontalSpacing = new Zentevik.Pronto.Controls.IconButton();
      this.removeHorizontalSpacing = new Zentevik.Pronto.Controls.IconButton();
      this.distributeSeperator = new System.Windows.Forms.ToolStripSeparator();
      this.groupButton = new System.Windows.Forms.ToolStripButton();
      this.ungroupButton = new System.Windows.Forms.ToolStripButton();
      this.groupSeperator = new System.Windows.Forms.ToolStripSeparator();
      this.widgetReorder = new Zentevik.Pronto.Controls.ToolsDropDown();
      this.bringToFront = new Zentevik.Pronto.Controls.IconButton();
      this.bringForward = new Zentevik.Pronto.Controls.IconButton();
      this.sendBackward = new Zentevik.Pronto.Controls.IconButton();
      this.sendToBack = new Zentevik.Pronto.Controls.IconButton();
      this.reorderSeperator = new System.Windows.Forms.ToolStripSeparator();
      this.viewOptions = new System.Windows.Forms.ToolStripDropDownButton();
      this.viewOptionActionIcons = new System.Windows.Forms.ToolStripMenuItem();
      this.viewOptionRuler = new System.Windows.Forms.ToolStripMenuItem();
      this.viewOptionGuide = new System.Windows.Forms.ToolStripMenuItem();
      this.viewoptionsSeparator = new System.Windows.Forms.ToolStripSeparator();
      this.toggleViewButton = new System.Windows.Forms.ToolStripButton();
      this.zoomComboBox = new System.Windows.Forms.ToolStripComboBox();
      this.zoomSeperator = new System.Windows.Forms.ToolStripSeparator();
      this.toggleGrid = new System.Windows.Forms.ToolStripButton();
      this.snapToGrid = new System.Windows.Forms.ToolStripButton();
      this.gridInterval = new System.Windows.Forms.ToolStripTextBox();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.Delete = new System.Windows.Forms.ToolStripButton();
      this.PageOutline = new Zentevik.Pronto.Controls.RectangularOutline();
      this.PageToolStrip.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.widgetAlign)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.widgetCenter)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.widgetDistribute)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.widgetReorder)).BeginInit();
      this.SuspendLayout();
      // 
      // PageToolStrip
      // 
      this.PageToolStrip.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.PageToolStrip.AutoSize = false;
      this.PageToolStrip.BackColor = System.Drawing.Color.FromArgb(230, 235, 240);
      this.PageToolStrip.Dock = System.Windows.Forms.DockStyle.None;
      this.PageToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.PageToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AddButton,
            this.AddPanel,
            this.AddTextField,
            this.addSystemItem,
            this.insertSeperator,
            this.widgetAlign,
            this.widgetCenter,
            this.widgetDistribute,
            this.distributeSeperator,
            this.groupButton,
            this.ungroupButton,
            this.groupSeperator,
            this.widgetReorder,
            this.reorderSeperator,
            this.viewOptions,
            this.viewoptionsSeparator,
            this.toggleViewButton,
            this.zoomComboBox,
            this.zoomSeperator,
            this.toggleGrid,
            this.snapToGrid,
            this.gridInterval,
            this.toolStripSeparator1,
            this.Delete});
      this.PageToolStrip.Location = new System.Drawing.Point(6, 6);
      this.PageToolStrip.Name = "PageToolStrip";
      this.PageToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
      this.PageToolStrip.Size = new System.Drawing.Size(746, 25);
      this.PageToolStrip.TabIndex = 1;
      this.PageToolStrip.Click += new System.EventHandler(this.PageToolStrip_Click);
      // 
      // AddButton
      // 
      this.AddButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.AddButton.Image = global::Zentevik.Pronto.Editor.Properties.Resources.button;
      this.AddButton.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.AddButton.Name = "AddButton";
      this.AddButton.Size = new System.Drawing.Size(23, 22);
      this.AddButton.Text = "toolStripButton1";
      this.AddButton.ToolTipText = "Insert Button";
      this.AddButton.Click += new System.EventHandler(this.AddButton_Click);
      // 
      // AddPanel
      // 
      this.AddPanel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.AddPanel.Image = global::Zentevik.Pronto.Editor.Properties.Resources.panel;
      this.AddPanel.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.AddPanel.Name = "AddPanel";
      this.AddPanel.Size = new System.Drawing.Size(23, 22);
      this.AddPanel.Text = "toolStripButton2";
      this.AddPanel.ToolTipText = "Insert Panel";
      this.AddPanel.Click += new System.EventHandler(this.AddPanel_Click);
      // 
      // AddTextField
      // 
      this.AddTextField.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.AddTextField.Image = global::Zentevik.Pronto.Editor.Properties.Resources.textField;
      this.AddTextField.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.AddTextField.Name = "AddTextField";
      this.AddTextField.Size = new System.Drawing.Size(23, 22);
      this.AddTextField.Text = "toolStripButton3";
      this.AddTextField.ToolTipText = "Insert Text Field";
      this.AddTextField.Click += new System.EventHandler(this.AddTextField_Click);
      // 
      // addSystemItem
      // 
      this.addSystemItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.addSystemItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sendingIconItem,
            this.activityNameItem,
            this.batteryLevelItem,
            this.timeItem,
            this.dateItem,
            this.pageLabelItem,
            this.settingsItem,
            this.wifiLevelItem,
            this.usbItem});
      this.addSystemItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.systemItem;
      this.addSystemItem.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.addSystemItem.Name = "addSystemItem";
      this.addSystemItem.Size = new System.Drawing.Size(29, 22);
      this.addSystemItem.Text = "Insert System Item";
      // 
      // sendingIconItem
      // 
      this.sendingIconItem.BackColor = System.Drawing.Color.Transparent;
      this.sendingIconItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.systemitemSending;
      this.sendingIconItem.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.sendingIconItem.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.sendingIconItem.Name = "sendingIconItem";
      this.sendingIconItem.Size = new System.Drawing.Size(148, 22);
      this.sendingIconItem.Text = "Sending Icon";
      this.sendingIconItem.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.sendingIconItem.Click += new System.EventHandler(this.sendingIconItem_Click);
      // 
      // activityNameItem
      // 
      this.activityNameItem.BackColor = System.Drawing.Color.Transparent;
      this.activityNameItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.systemitemActivityLabel;
      this.activityNameItem.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.activityNameItem.Name = "activityNameItem";
      this.activityNameItem.Size = new System.Drawing.Size(148, 22);
      this.activityNameItem.Text = "Activity Label";
      this.activityNameItem.Click += new System.EventHandler(this.activityNameItem_Click);
      // 
      // batteryLevelItem
      // 
      this.batteryLevelItem.BackColor = System.Drawing.Color.Transparent;
      this.batteryLevelItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.systemitemBattery;
      this.batteryLevelItem.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.batteryLevelItem.Name = "batteryLevelItem";
      this.batteryLevelItem.Size = new System.Drawing.Size(148, 22);
      this.batteryLevelItem.Text = "Battery Level";
      this.batteryLevelItem.Click += new System.EventHandler(this.batteryLevelItem_Click);
      // 
      // timeItem
      // 
      this.timeItem.BackColor = System.Drawing.Color.Transparent;
      this.timeItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.systemitemTime;
      this.timeItem.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.timeItem.Name = "timeItem";
      this.timeItem.Size = new System.Drawing.Size(148, 22);
      this.timeItem.Text = "Time";
      this.timeItem.Click += new System.EventHandler(this.timeItem_Click);
      // 
      // dateItem
      // 
      this.dateItem.BackColor = System.Drawing.Color.Transparent;
      this.dateItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.systemitemDate;
      this.dateItem.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.dateItem.Name = "dateItem";
      this.dateItem.Size = new System.Drawing.Size(148, 22);
      this.dateItem.Text = "Date";
      this.dateItem.Click += new System.EventHandler(this.dateItem_Click);
      // 
      // pageLabelItem
      // 
      this.pageLabelItem.BackColor = System.Drawing.Color.Transparent;
      this.pageLabelItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.systemitemPageLabel;
      this.pageLabelItem.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.pageLabelItem.Name = "pageLabelItem";
      this.pageLabelItem.Size = new System.Drawing.Size(148, 22);
      this.pageLabelItem.Text = "Page Number";
      this.pageLabelItem.Click += new System.EventHandler(this.pageLabelItem_Click);
      // 
      // settingsItem
      // 
      this.settingsItem.BackColor = System.Drawing.Color.Transparent;
      this.settingsItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.settings;
      this.settingsItem.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.settingsItem.Name = "settingsItem";
      this.settingsItem.Size = new System.Drawing.Size(148, 22);
      this.settingsItem.Text = "Settings";
      this.settingsItem.Click += new System.EventHandler(this.settingsItem_Click);
      // 
      // wifiLevelItem
      // 
      this.wifiLevelItem.BackColor = System.Drawing.Color.Transparent;
      this.wifiLevelItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.systemitemWifi;
      this.wifiLevelItem.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.wifiLevelItem.Name = "wifiLevelItem";
      this.wifiLevelItem.Size = new System.Drawing.Size(148, 22);
      this.wifiLevelItem.Text = "Network Status";
      this.wifiLevelItem.Click += new System.EventHandler(this.wifiLevelItem_Click);
      // 
      // usbItem
      // 
      this.usbItem.BackColor = System.Drawing.Color.Transparent;
      this.usbItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.systemitemUsb;
      this.usbItem.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.usbItem.Name = "usbItem";
      this.usbItem.Size = new System.Drawing.Size(148, 22);
      this.usbItem.Text = "USB Status";
      this.usbItem.Click += new System.EventHandler(this.usbItem_Click);
      // 
      // insertSeperator
      // 
      this.insertSeperator.Name = "insertSeperator";
      this.insertSeperator.Size = new System.Drawing.Size(6, 25);
      // 
      // widgetAlign
      // 
      this.widgetAlign.ColumnCount = 6;
      this.widgetAlign.DefaultSelection = -1;
      this.widgetAlign.Image = global::Zentevik.Pronto.Editor.Properties.Resources.alignLeft;
      this.widgetAlign.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.widgetAlign.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.leftAlign,
            this.centerAlign,
            this.rightAlign,
            this.topAlign,
            this.middleAlign,
            this.bottomAlign});
      this.widgetAlign.Name = "widgetAlign";
      this.widgetAlign.RowCount = 1;
      this.widgetAlign.Size = new System.Drawing.Size(32, 23);
      this.widgetAlign.Text = "Align Items";
      this.widgetAlign.TitleToolTip = "Align Items";
      this.widgetAlign.SelectedIndexChanged += new System.EventHandler<Zentevik.Pronto.Controls.ToolsDropDownEventArgs>(this.widgetAlign_SelectedIndexChanged);
      // 
      // leftAlign
      // 
      this.leftAlign.BackColor = System.Drawing.Color.Transparent;
      this.leftAlign.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      this.leftAlign.Image = global::Zentevik.Pronto.Editor.Properties.Resources.alignLeft;
      this.leftAlign.Margin = new System.Windows.Forms.Padding(2, 1, 1, 2);
      this.leftAlign.Name = "leftAlign";
      this.leftAlign.Size = new System.Drawing.Size(23, 20);
      this.leftAlign.ToolTipText = "Left Align";
      // 
      // centerAlign
      // 
      this.centerAlign.BackColor = System.Drawing.Color.Transparent;
      this.centerAlign.Image = global::Zentevik.Pronto.Editor.Properties.Resources.alignCenter;
      this.centerAlign.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
      this.centerAlign.Name = "centerAlign";
      this.centerAlign.Size = new System.Drawing.Size(23, 20);
      this.centerAlign.ToolTipText = "Center Align";
      // 
      // rightAlign
      // 
      this.rightAlign.BackColor = System.Drawing.Color.Transparent;
      this.rightAlign.Image = global::Zentevik.Pronto.Editor.Properties.Resources.alignRight;
      this.rightAlign.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
      this.rightAlign.Name = "rightAlign";
      this.rightAlign.Size = new System.Drawing.Size(23, 20);
      this.rightAlign.ToolTipText = "Right Align";
      // 
      // topAlign
      // 
      this.topAlign.BackColor = System.Drawing.Color.Transparent;
      this.topAlign.Image = global::Zentevik.Pronto.Editor.Properties.Resources.alignTop;
      this.topAlign.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
      this.topAlign.Name = "topAlign";
      this.topAlign.Size = new System.Drawing.Size(23, 20);
      this.topAlign.ToolTipText = "Top Align";
      // 
      // middleAlign
      // 
      this.middleAlign.BackColor = System.Drawing.Color.Transparent;
      this.middleAlign.Image = global::Zentevik.Pronto.Editor.Properties.Resources.alignMiddle;
      this.middleAlign.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
      this.middleAlign.Name = "middleAlign";
      this.middleAlign.Size = new System.Drawing.Size(23, 20);
      this.middleAlign.ToolTipText = "Middle Align";
      // 
      // bottomAlign
      // 
      this.bottomAlign.BackColor = System.Drawing.Color.Transparent;
      this.bottomAlign.Image = global::Zentevik.Pronto.Editor.Properties.Resources.alignBottom;
      this.bottomAlign.Margin = new System.Windows.Forms.Padding(1, 1, 2, 2);
      this.bottomAlign.Name = "bottomAlign";
      this.bottomAlign.Size = new System.Drawing.Size(23, 20);
      this.bottomAlign.ToolTipText = "Bottom Align";
      // 
      // widgetCenter
      // 
      this.widgetCenter.ColumnCount = 2;
      this.widgetCenter.DefaultSelection = -1;
      this.widgetCenter.Image = global::Zentevik.Pronto.Editor.Properties.Resources.centerVertical;
      this.widgetCenter.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.widgetCenter.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.centerVertically,
            this.centerHorizontally});
      this.widgetCenter.Name = "widgetCenter";
      this.widgetCenter.RowCount = 1;
      this.widgetCenter.Size = new System.Drawing.Size(32, 23);
      this.widgetCenter.Text = "Center Items";
      this.widgetCenter.TitleToolTip = "Center Items";
      this.widgetCenter.SelectedIndexChanged += new System.EventHandler<Zentevik.Pronto.Controls.ToolsDropDownEventArgs>(this.widgetCenter_SelectedIndexChanged);
      // 
      // centerVertically
      // 
      this.centerVertically.BackColor = System.Drawing.Color.Transparent;
      this.centerVertically.Image = global::Zentevik.Pronto.Editor.Properties.Resources.centerVertical;
      this.centerVertically.Margin = new System.Windows.Forms.Padding(2, 1, 1, 2);
      this.centerVertically.Name = "centerVertically";
      this.centerVertically.Size = new System.Drawing.Size(23, 20);
      this.centerVertically.ToolTipText = "Center Vertically";
      // 
      // centerHorizontally
      // 
      this.centerHorizontally.BackColor = System.Drawing.Color.Transparent;
      this.centerHorizontally.Image = global::Zentevik.Pronto.Editor.Properties.Resources.centerHorizontal;
      this.centerHorizontally.Margin = new System.Windows.Forms.Padding(1, 1, 2, 2);
      this.centerHorizontally.Name = "centerHorizontally";
      this.centerHorizontally.Size = new System.Drawing.Size(23, 20);
      this.centerHorizontally.ToolTipText = "Center Horizontally";
      // 
      // widgetDistribute
      // 
      this.widgetDistribute.ColumnCount = 4;
      this.widgetDistribute.DefaultSelection = -1;
      this.widgetDistribute.Image = global::Zentevik.Pronto.Editor.Properties.Resources.distributeVertical;
      this.widgetDistribute.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.widgetDistribute.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.distributeVertical,
            this.increaseVerticalSpacing,
            this.decreaseVerticalSpacing,
            this.removeVerticalSpacing,
            this.distributeHorizontal,
            this.increaseHorizontalSpacing,
            this.decreaseHorizontalSpacing,
            this.removeHorizontalSpacing});
      this.widgetDistribute.Name = "widgetDistribute";
      this.widgetDistribute.RowCount = 2;
      this.widgetDistribute.Size = new System.Drawing.Size(32, 23);
      this.widgetDistribute.Text = "Distribute Items";
      this.widgetDistribute.TitleToolTip = "Distribute Items";
      this.widgetDistribute.SelectedIndexChanged += new System.EventHandler<Zentevik.Pronto.Controls.ToolsDropDownEventArgs>(this.widgetDistribute_SelectedIndexChanged);
      // 
      // distributeVertical
      // 
      this.distributeVertical.BackColor = System.Drawing.Color.Transparent;
      this.distributeVertical.Image = global::Zentevik.Pronto.Editor.Properties.Resources.distributeVertical;
      this.distributeVertical.Margin = new System.Windows.Forms.Padding(2, 1, 1, 2);
      this.distributeVertical.Name = "distributeVertical";
      this.distributeVertical.Size = new System.Drawing.Size(23, 20);
      this.distributeVertical.ToolTipText = "Space Even Vertically";
      // 
      // increaseVerticalSpacing
      // 
      this.increaseVerticalSpacing.Image = global::Zentevik.Pronto.Editor.Properties.Resources.increaseVerticalSpacing;
      this.increaseVerticalSpacing.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.increaseVerticalSpacing.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
      this.increaseVerticalSpacing.Name = "increaseVerticalSpacing";
      this.increaseVerticalSpacing.Size = new System.Drawing.Size(23, 20);
      this.increaseVerticalSpacing.ToolTipText = "Increase Vertical Spacing";
      // 
      // decreaseVerticalSpacing
      // 
      this.decreaseVerticalSpacing.Image = global::Zentevik.Pronto.Editor.Properties.Resources.decreaseVerticalSpacing;
      this.decreaseVerticalSpacing.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.decreaseVerticalSpacing.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
      this.decreaseVerticalSpacing.Name = "decreaseVerticalSpacing";
      this.decreaseVerticalSpacing.Size = new System.Drawing.Size(23, 20);
      this.decreaseVerticalSpacing.ToolTipText = "Decrease Vertical Spacing";
      // 
      // removeVerticalSpacing
      // 
      this.removeVerticalSpacing.Image = global::Zentevik.Pronto.Editor.Properties.Resources.removeVerticalSpacing;
      this.removeVerticalSpacing.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.removeVerticalSpacing.Margin = new System.Windows.Forms.Padding(1, 1, 2, 2);
      this.removeVerticalSpacing.Name = "removeVerticalSpacing";
      this.removeVerticalSpacing.Size = new System.Drawing.Size(23, 20);
      this.removeVerticalSpacing.ToolTipText = "Remove Vertical Spacing";
      // 
      // distributeHorizontal
      // 
      this.distributeHorizontal.BackColor = System.Drawing.Color.Transparent;
      this.distributeHorizontal.Image = global::Zentevik.Pronto.Editor.Properties.Resources.distributeHorizontal;
      this.distributeHorizontal.Margin = new System.Windows.Forms.Padding(2, 1, 1, 2);
      this.distributeHorizontal.Name = "distributeHorizontal";
      this.distributeHorizontal.Size = new System.Drawing.Size(23, 20);
      this.distributeHorizontal.ToolTipText = "Space Even Horizontally";
      // 
      // increaseHorizontalSpacing
      // 
      this.increaseHorizontalSpacing.Image = global::Zentevik.Pronto.Editor.Properties.Resources.increaseHorizontalSpacing;
      this.increaseHorizontalSpacing.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.increaseHorizontalSpacing.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
      this.increaseHorizontalSpacing.Name = "increaseHorizontalSpacing";
      this.increaseHorizontalSpacing.Size = new System.Drawing.Size(23, 20);
      this.increaseHorizontalSpacing.ToolTipText = "Increase Horizontal Spacing";
      // 
      // decreaseHorizontalSpacing
      // 
      this.decreaseHorizontalSpacing.Image = global::Zentevik.Pronto.Editor.Properties.Resources.decreaseHorizontalSpacing;
      this.decreaseHorizontalSpacing.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.decreaseHorizontalSpacing.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
      this.decreaseHorizontalSpacing.Name = "decreaseHorizontalSpacing";
      this.decreaseHorizontalSpacing.Size = new System.Drawing.Size(23, 20);
      this.decreaseHorizontalSpacing.ToolTipText = "Decrease Horizontal Spacing";
      // 
      // removeHorizontalSpacing
      // 
      this.removeHorizontalSpacing.Image = global::Zentevik.Pronto.Editor.Properties.Resources.removeHorizontalSpacing;
      this.removeHorizontalSpacing.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.removeHorizontalSpacing.Margin = new System.Windows.Forms.Padding(1, 1, 2, 2);
      this.removeHorizontalSpacing.Name = "removeHorizontalSpacing";
      this.removeHorizontalSpacing.Size = new System.Drawing.Size(23, 20);
      this.removeHorizontalSpacing.ToolTipText = "Remove Horizontal Spacing";
      // 
      // distributeSeperator
      // 
      this.distributeSeperator.Name = "distributeSeperator";
      this.distributeSeperator.Size = new System.Drawing.Size(6, 25);
      // 
      // groupButton
      // 
      this.groupButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.groupButton.Image = global::Zentevik.Pronto.Editor.Properties.Resources.group;
      this.groupButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.groupButton.Name = "groupButton";
      this.groupButton.Size = new System.Drawing.Size(23, 22);
      this.groupButton.Text = "Group Items";
      this.groupButton.Click += new System.EventHandler(this.groupButton_Click);
      // 
      // ungroupButton
      // 
      this.ungroupButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.ungroupButton.Image = global::Zentevik.Pronto.Editor.Properties.Resources.ungroup;
      this.ungroupButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.ungroupButton.Name = "ungroupButton";
      this.ungroupButton.Size = new System.Drawing.Size(23, 22);
      this.ungroupButton.Text = "Ungroup Items";
      this.ungroupButton.Click += new System.EventHandler(this.ungroupButton_Click);
      // 
      // groupSeperator
      // 
      this.groupSeperator.Name = "groupSeperator";
      this.groupSeperator.Size = new System.Drawing.Size(6, 25);
      // 
      // widgetReorder
      // 
      this.widgetReorder.ColumnCount = 4;
      this.widgetReorder.DefaultSelection = -1;
      this.widgetReorder.Image = global::Zentevik.Pronto.Editor.Properties.Resources.bringToFront;
      this.widgetReorder.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.widgetReorder.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bringToFront,
            this.bringForward,
            this.sendBackward,
            this.sendToBack});
      this.widgetReorder.Name = "widgetReorder";
      this.widgetReorder.RowCount = 1;
      this.widgetReorder.Size = new System.Drawing.Size(32, 23);
      this.widgetReorder.Text = "Reorder Item";
      this.widgetReorder.TitleToolTip = "Reorder Item";
      this.widgetReorder.SelectedIndexChanged += new System.EventHandler<Zentevik.Pronto.Controls.ToolsDropDownEventArgs>(this.widgetReorder_SelectedIndexChanged);
      // 
      // bringToFront
      // 
      this.bringToFront.Image = global::Zentevik.Pronto.Editor.Properties.Resources.bringToFront;
      this.bringToFront.Margin = new System.Windows.Forms.Padding(2, 1, 1, 2);
      this.bringToFront.Name = "bringToFront";
      this.bringToFront.Size = new System.Drawing.Size(23, 20);
      this.bringToFront.ToolTipText = "Bring To Front";
      // 
      // bringForward
      // 
      this.bringForward.Image = global::Zentevik.Pronto.Editor.Properties.Resources.bringForward;
      this.bringForward.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
      this.bringForward.Name = "bringForward";
      this.bringForward.Size = new System.Drawing.Size(23, 20);
      this.bringForward.ToolTipText = "Bring Forward";
      // 
      // sendBackward
      // 
      this.sendBackward.Image = global::Zentevik.Pronto.Editor.Properties.Resources.sendBackward;
      this.sendBackward.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
      this.sendBackward.Name = "sendBackward";
      this.sendBackward.Size = new System.Drawing.Size(23, 20);
      this.sendBackward.ToolTipText = "Send Backward";
      // 
      // sendToBack
      // 
      this.sendToBack.Image = global::Zentevik.Pronto.Editor.Properties.Resources.sendToBack;
      this.sendToBack.Margin = new System.Windows.Forms.Padding(1, 1, 2, 2);
      this.sendToBack.Name = "sendToBack";
      this.sendToBack.Size = new System.Drawing.Size(23, 20);
      this.sendToBack.ToolTipText = "Send To Back";
      // 
      // reorderSeperator
      // 
      this.reorderSeperator.Name = "reorderSeperator";
      this.reorderSeperator.Size = new System.Drawing.Size(6, 25);
      // 
      // viewOptions
      // 
      this.viewOptions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.viewOptions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewOptionActionIcons,
            this.viewOptionRuler,
            this.viewOptionGuide});
      this.viewOptions.Image = global::Zentevik.Pronto.Editor.Properties.Resources.viewOptions;
      this.viewOptions.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.viewOptions.Name = "viewOptions";
      this.viewOptions.Size = new System.Drawing.Size(29, 22);
      this.viewOptions.ToolTipText = "View Options";
      // 
      // viewOptionActionIcons
      // 
      this.viewOptionActionIcons.CheckOnClick = true;
      this.viewOptionActionIcons.Image = global::Zentevik.Pronto.Editor.Properties.Resources.viewoptionActionIcons;
      this.viewOptionActionIcons.Name = "viewOptionActionIcons";
      this.viewOptionActionIcons.Size = new System.Drawing.Size(162, 22);
      this.viewOptionActionIcons.Text = "Show Action Icons";
      this.viewOptionActionIcons.CheckedChanged += new System.EventHandler(this.viewOptionActionIcons_CheckedChanged);
      // 
      // viewOptionRuler
      // 
      this.viewOptionRuler.CheckOnClick = true;
      this.viewOptionRuler.Image = global::Zentevik.Pronto.Editor.Properties.Resources.viewoptionRuler;
      this.viewOptionRuler.Name = "viewOptionRuler";
      this.viewOptionRuler.Size = new System.Drawing.Size(162, 22);
      this.viewOptionRuler.Text = "Show Ruler";
      // 
      // viewOptionGuide
      // 
      this.viewOptionGuide.CheckOnClick = true;
      this.viewOptionGuide.Image = global::Zentevik.Pronto.Editor.Properties.Resources.viewoptionGuide;
      this.viewOptionGuide.Name = "viewOptionGuide";
      this.viewOptionGuide.Size = new System.Drawing.Size(162, 22);
      this.viewOptionGuide.Text = "Show Guide";
      // 
      // viewoptionsSeparator
      // 
      this.viewoptionsSeparator.Name = "viewoptionsSeparator";
      this.viewoptionsSeparator.Size = new System.Drawing.Size(6, 25);
      // 
      // toggleViewButton
      // 
      this.toggleViewButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toggleViewButton.Image = global::Zentevik.Pronto.Editor.Properties.Resources.toggleViewMode;
      this.toggleViewButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.toggleViewButton.Name = "toggleViewButton";
      this.toggleViewButton.Size = new System.Drawing.Size(23, 22);
      this.toggleViewButton.Text = "toolStripButton1";
      this.toggleViewButton.Click += new System.EventHandler(this.toggleViewButton_Click);
      // 
      // zoomComboBox
      // 
      this.zoomComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.zoomComboBox.Items.AddRange(new object[] {
            "Autozoom",
            "50%",
            "100%",
            "200%",
            "400%"});
      this.zoomComboBox.Name = "zoomComboBox";
      this.zoomComboBox.Size = new System.Drawing.Size(75, 25);
      this.zoomComboBox.SelectedIndexChanged += new System.EventHandler(this.zoomComboBox_SelectedIndexChanged);
      // 
      // zoomSeperator
      // 
      this.zoomSeperator.Name = "zoomSeperator";
      this.zoomSeperator.Size = new System.Drawing.Size(6, 25);
      // 
      // toggleGrid
      // 
      this.toggleGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toggleGrid.Image = global::Zentevik.Pronto.Editor.Properties.Resources.toggleGridOff;
      this.toggleGrid.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.toggleGrid.Name = "toggleGrid";
      this.toggleGrid.Size = new System.Drawing.Size(23, 22);
      this.toggleGrid.ToolTipText = "Grid Interval";
      this.toggleGrid.Click += new System.EventHandler(this.toggleGrid_Click);
      // 
      // snapToGrid
      // 
      this.snapToGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.snapToGrid.Image = global::Zentevik.Pronto.Editor.Properties.Resources.toggleSnapToGridOff;
      this.snapToGrid.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.snapToGrid.Name = "snapToGrid";
      this.snapToGrid.Size = new System.Drawing.Size(23, 22);
      this.snapToGrid.Click += new System.EventHandler(this.snapToGrid_Click);
      // 
      // gridInterval
      // 
      this.gridInterval.MaxLength = 3;
      this.gridInterval.Name = "gridInterval";
      this.gridInterval.Size = new System.Drawing.Size(50, 25);
      this.gridInterval.ToolTipText = "Grid Resolution";
      this.gridInterval.Leave += new System.EventHandler(this.gridInterval_Leave);
      this.gridInterval.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.gridInterval_KeyPress);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
      // 
      // Delete
      // 
      this.Delete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.Delete.Image = global::Zentevik.Pronto.Editor.Properties.Resources.editDelete;
      this.Delete.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.Delete.Name = "Delete";
      this.Delete.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
      this.Delete.Size = new System.Drawing.Size(23, 22);
      this.Delete.Text = "Delete";
      this.Delete.Click += new System.EventHandler(this.Delete_Click);
      // 
      // PageOutline
      // 
      this.PageOutline.ActiveColor = System.Drawing.Color.Blue;
      this.PageOutline.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.PageOutline.BackColor = System.Drawing.Color.Transparent;
      this.PageOutline.InactiveColor = System.Drawing.Color.DarkGray;
      this.PageOutline.Location = new System.Drawing.Point(59, 102);
      this.PageOutline.Name = "PageOutline";
      this.PageOutline.ShowActive = false;
      this.PageOutline.Size = new System.Drawing.Size(296, 219);
      this.PageOutline.TabIndex = 4;
      this.PageOutline.TabStop = false;
      this.PageOutline.Enter += new System.EventHandler(this.PageOutline_Enter);
      // 
      // PagePane
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.FromArgb(230, 235, 240);
      this.ClientSize = new System.Drawing.Size(758, 379);
      this.ControlBox = false;
      this.Controls.Add(this.PageOutline);
      this.Controls.Add(this.PageToolStrip);
      this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Document;
      this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "PagePane";
      this.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "Page";
      this.Load += new System.EventHandler(this.PagePaneLoad);
      this.Activated += new System.EventHandler(this.PagePaneActivated);
      this.TextChanged += new System.EventHandler(this.PagePaneTextChanged);
      this.PageToolStrip.ResumeLayout(false);
      this.PageToolStrip.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.widgetAlign)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.widgetCenter)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.widgetDistribute)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.widgetReorder)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.ToolStrip PageToolStrip;
    private System.Windows.Forms.ToolStripButton AddButton;
    private System.Windows.Forms.ToolStripButton AddPanel;
    private System.Windows.Forms.ToolStripButton AddTextField;
    private System.Windows.Forms.ToolStripButton Delete;
    private Zentevik.Pronto.Controls.ToolsDropDown widgetAlign;
    private System.Windows.Forms.ToolStripSeparator insertSeperator;
    private System.Windows.Forms.ToolStripSeparator distributeSeperator;
    private Zentevik.Pronto.Controls.IconButton leftAlign;
    private Zentevik.Pronto.Controls.IconButton centerAlign;
    private Zentevik.Pronto.Controls.IconButton rightAlign;
    private Zentevik.Pronto.Controls.IconButton topAlign;
    private Zentevik.Pronto.Controls.IconButton middleAlign;
    private Zentevik.Pronto.Controls.IconButton bottomAlign;
    private Zentevik.Pronto.Controls.ToolsDropDown widgetCenter;
    private Zentevik.Pronto.Controls.IconButton centerVertically;
    private Zentevik.Pronto.Controls.IconButton centerHorizontally;
    private System.Windows.Forms.ToolStripDropDownButton addSystemItem;
    private System.Windows.Forms.ToolStripMenuItem sendingIconItem;
    private System.Windows.Forms.ToolStripMenuItem activityNameItem;
    private System.Windows.Forms.ToolStripMenuItem batteryLevelItem;
    private System.Windows.Forms.ToolStripMenuItem timeItem;
    private System.Windows.Forms.ToolStripMenuItem dateItem;
    private System.Windows.Forms.ToolStripMenuItem pageLabelItem;
    private System.Windows.Forms.ToolStripMenuItem wifiLevelItem;
    private System.Windows.Forms.ToolStripMenuItem usbItem;
    private Zentevik.Pronto.Controls.ToolsDropDown widgetDistribute;
    private Zentevik.Pronto.Controls.IconButton distributeVertical;
    private Zentevik.Pronto.Controls.IconButton distributeHorizontal;
    private System.Windows.Forms.ToolStripSeparator zoomSeperator;
    private System.Windows.Forms.ToolStripButton groupButton;
    private System.Windows.Forms.ToolStripButton ungroupButton;
    private System.Windows.Forms.ToolStripSeparator groupSeperator;
    private Zentevik.Pronto.Controls.ToolsDropDown widgetReorder;
    private System.Windows.Forms.ToolStripSeparator reorderSeperator;
    private Zentevik.Pronto.Controls.IconButton bringToFront;
    private Zentevik.Pronto.Controls.IconButton bringForward;
    private Zentevik.Pronto.Controls.IconButton sendBackward;
    private Zentevik.Pronto.Controls.IconButton sendToBack;
    private Zentevik.Pronto.Controls.IconButton increaseVerticalSpacing;
    private Zentevik.Pronto.Controls.IconButton decreaseVerticalSpacing;
    private Zentevik.Pronto.Controls.IconButton removeVerticalSpacing;
    private Zentevik.Pronto.Controls.IconButton increaseHorizontalSpacing;
    private Zentevik.Pronto.Controls.IconButton decreaseHorizontalSpacing;
    private Zentevik.Pronto.Controls.IconButton removeHorizontalSpacing;
    private System.Windows.Forms.ToolStripSeparator viewoptionsSeparator;
    private System.Windows.Forms.ToolStripDropDownButton viewOptions;
    private System.Windows.Forms.ToolStripMenuItem viewOptionActionIcons;
    private System.Windows.Forms.ToolStripMenuItem viewOptionRuler;
    private System.Windows.Forms.ToolStripMenuItem viewOptionGuide;
    private Zentevik.Pronto.Controls.RectangularOutline PageOutline;
    private System.Windows.Forms.ToolStripMenuItem settingsItem;
    private System.Windows.Forms.ToolStripComboBox zoomComboBox;
    private System.Windows.Forms.ToolStripButton toggleViewButton;
    private System.Windows.Forms.ToolStripButton snapToGrid;
    private System.Windows.Forms.ToolStripButton toggleGrid;
    private System.Windows.Forms.ToolStripTextBox gridInterval;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
  }
}
