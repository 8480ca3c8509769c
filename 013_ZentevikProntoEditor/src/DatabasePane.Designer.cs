using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Zentevik.Pronto.Controls;
using Zentevik.Pronto.Editor.Framework;

namespace Zentevik.Pronto.Editor
{
    partial class DatabasePane
    {
        private ToolStrip dbToolStrip;
        private Panel viewPanel;
        private MyDatabaseView myDatabaseView;
        private FactoryDatabaseView factoryDatabaseView;
        private OtherDatabaseView otherDatabaseView;
        private List<ToolStripItem> myDbToolStripItems = new List<ToolStripItem>();

        private const AnchorStyles AnchorAll = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        private const AnchorStyles AnchorBottomLeft = AnchorStyles.Bottom | AnchorStyles.Left;
        private const AnchorStyles AnchorTopRight = AnchorStyles.Top | AnchorStyles.Right;

        /// <summary>Adds a named control; the views find their controls by these names.</summary>
        private static T Add<T>(Control parent, string name, int x, int y, int width, int height, string text) where T : Control, new()
        {
            T control = new T();
            control.Name = name;
            control.Bounds = new Rectangle(x, y, width, height);
            if (text != null)
                control.Text = text;
            parent.Controls.Add(control);
            return control;
        }

        /// <summary>
        /// An image cell bound to DBNull shows its column's NullValue, as on .NET; Mono would try to
        /// convert the DBNull to an image and fail while painting.
        /// </summary>
        private static void ShowNullImagesEmpty(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.Value is DBNull && e.DesiredType == typeof(Image))
            {
                e.Value = ((DataGridView)sender).Columns[e.ColumnIndex].DefaultCellStyle.NullValue;
                e.FormattingApplied = true;
            }
        }

        private static T AddGrid<T>(Control parent, string name, int height) where T : DataGridView, new()
        {
            T grid = Add<T>(parent, name, 10, 40, 970, height, null);
            grid.Anchor = AnchorAll;
            // The views work on whole rows (SelectedRows).
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.CellFormatting += new DataGridViewCellFormattingEventHandler(ShowNullImagesEmpty);
            return grid;
        }

        private static TextPane AddGroup(Control parent, string name, string title, bool visible)
        {
            TextPane group = Add<TextPane>(parent, name, 0, 0, parent.Width, parent.Height, null);
            group.TitleText = title;
            group.ControlColor = SystemColors.Control;
            group.TitleColor = SystemColors.ControlText;
            group.TitleFont = new Font(SystemFonts.DefaultFont.FontFamily, 12);
            group.Anchor = AnchorAll;
            group.Visible = visible;
            return group;
        }

        private static void AddSearch(Control parent, string paneName, string textName, string tipsName)
        {
            TextPane search = Add<TextPane>(parent, paneName, 560, 4, 420, 30, null);
            search.Anchor = AnchorTopRight;
            search.ControlColor = SystemColors.Control;
            search.ShowSeparator = false;
            search.CornerRadius = 10;
            Add<System.Windows.Forms.Label>(search, "lbl" + textName, 6, 8, 60, 18, Program.RM.GetString("SearchLabelText"));
            Add<TextBox>(search, textName, 70, 5, 260, 20, null);
            Add<Button>(search, tipsName, 336, 3, 76, 23, "Tips");
        }

        private static void AddLabeled<T>(Control parent, string label, string name, int y) where T : Control, new()
        {
            Add<System.Windows.Forms.Label>(parent, "lbl" + name, 8, y + 3, 110, 18, label);
            Add<T>(parent, name, 120, y, 180, 21, null);
        }

        private ToolStripButton AddTool(string text, EventHandler click, bool myDbOnly)
        {
            ToolStripButton button = new ToolStripButton(text, null, click);
            button.DisplayStyle = ToolStripItemDisplayStyle.Text;
            dbToolStrip.Items.Add(button);
            if (myDbOnly)
                myDbToolStripItems.Add(button);
            return button;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.dbToolStrip = new ToolStrip();
            this.dbToolStrip.Name = "dbToolStrip";
            this.dbToolStrip.GripStyle = ToolStripGripStyle.Hidden;
            AddTool(Program.RM.GetString("MyDBString"), delegate { SelectDatabaseView(DatabaseViewTabs.MyDbView); }, false);
            AddTool(Program.RM.GetString("FactoryDBString"), delegate { SelectDatabaseView(DatabaseViewTabs.FactoryDbView); }, false);
            AddTool("Other database", delegate { SelectDatabaseView(DatabaseViewTabs.OtherDbView); }, false);
            this.dbToolStrip.Items.Add(new ToolStripSeparator());
            AddTool("New component", new EventHandler(newComponent_Click), true);
            AddTool("Duplicate component", new EventHandler(duplicateComponent_Click), true);
            AddTool("Delete component", new EventHandler(deleteComponent_Click), true);
            this.dbToolStrip.Items.Add(new ToolStripSeparator());
            AddTool("New function", new EventHandler(newFunction_Click), true);
            AddTool("Duplicate function", new EventHandler(duplicateFunction_Click), true);
            AddTool("Delete function", new EventHandler(deleteFunction_Click), true);
            this.dbToolStrip.Items.Add(new ToolStripSeparator());
            AddTool("Trash", new EventHandler(trash_Click), true);
            AddTool("Restore", new EventHandler(restoreFromTrash_Click), true);
            AddTool("Restore all", new EventHandler(restoreAllFromTrash_Click), true);
            AddTool("Delete from trash", new EventHandler(deleteFromTrash_Click), true);
            AddTool("Empty trash", new EventHandler(emptyTrash_Click), true);

            this.viewPanel = new Panel();
            this.viewPanel.Name = "viewPanel";
            this.viewPanel.Dock = DockStyle.Fill;
            this.viewPanel.AutoScroll = true;
            // Sized first: the views and their controls are anchored to this size.
            this.ClientSize = new Size(990, 600);
            this.viewPanel.Bounds = new Rectangle(0, 25, 990, 575);
            this.Controls.Add(this.viewPanel);
            this.Controls.Add(this.dbToolStrip);

            this.myDatabaseView = new MyDatabaseView();
            this.factoryDatabaseView = new FactoryDatabaseView();
            this.otherDatabaseView = new OtherDatabaseView();
            foreach (CustomTabPage view in new CustomTabPage[] { myDatabaseView, factoryDatabaseView, otherDatabaseView })
            {
                view.Bounds = new Rectangle(0, 0, 990, 575);
                view.Anchor = AnchorAll;
                this.viewPanel.Controls.Add(view);
            }
            this.myDatabaseView.Name = "myDatabaseView";
            this.myDatabaseView.Text = Program.RM.GetString("MyDBString");
            this.factoryDatabaseView.Name = "factoryDatabaseView";
            this.factoryDatabaseView.Text = Program.RM.GetString("FactoryDBString");
            this.factoryDatabaseView.Visible = false;
            this.otherDatabaseView.Name = "otherDatabaseView";
            this.otherDatabaseView.Text = "Other database";
            this.otherDatabaseView.Visible = false;

            InitializeMyDatabaseView();
            InitializeFactoryDatabaseView();
            InitializeOtherDatabaseView();

            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.None;
            // Fills the main window's client area whatever its size.
            this.WindowState = FormWindowState.Maximized;
            this.Name = "DatabasePane";
            this.ShowInTaskbar = false;
            this.Text = Program.RM.GetString("switchToDatabaseText");
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void InitializeMyDatabaseView()
        {
            // Component list
            TextPane list = AddGroup(myDatabaseView, "myDbComponentListGroup", Program.RM.GetString("MyDbGridLabelText"), true);
            Add<System.Windows.Forms.Label>(list, "lblMyDbComponentList", 10, 10, 300, 18, null);
            AddSearch(list, "textPaneMyDBSearch", "txtMyDbSearch", "btnMyDbSearchTips");
            AddGrid<CustomDataGridView>(list, "dgvMyDbGrid", 485);
            Add<Button>(list, "btnMyDBDeviceProp", 10, 535, 110, 25, Program.RM.GetString("MyDbPropertiesLabelText")).Anchor = AnchorBottomLeft;
            Add<Button>(list, "btnMyDBDeviceFunc", 126, 535, 110, 25, Program.RM.GetString("MyDbFunctionsButtonText")).Anchor = AnchorBottomLeft;
            Add<Button>(list, "btnMyDbAddToProject", 242, 535, 110, 25, Program.RM.GetString("MyDbAddToPrjButtonText")).Anchor = AnchorBottomLeft;
            Add<Button>(list, "btnViewAllComponents", 358, 535, 110, 25, "View all").Anchor = AnchorBottomLeft;

            // Trash
            TextPane trash = AddGroup(myDatabaseView, "myDbTrashListGroup", "Trash", false);
            AddGrid<DataGridView>(trash, "dgvTrash", 485);
            Add<Button>(trash, "btnTrashComponentList", 10, 535, 110, 25, Program.RM.GetString("MyDbGridLabelText")).Anchor = AnchorBottomLeft;

            // Component properties
            TextPane properties = AddGroup(myDatabaseView, "componentPropertiesGroup", Program.RM.GetString("MyDbPropertiesLabelText"), false);
            GroupBox identity = Add<GroupBox>(properties, "grpIdentity", 10, 40, 320, 140, Program.RM.GetString("IdentityGroupText"));
            AddLabeled<ComboBox>(identity, Program.RM.GetString("BrandType"), "cboBrand", 20);
            AddLabeled<ComboBox>(identity, Program.RM.GetString("DeviceType"), "cboDevice", 50);
            AddLabeled<TextBox>(identity, Program.RM.GetString("ModelText"), "txtModelNumber", 80);
            AddLabeled<ComboBox>(identity, Program.RM.GetString("ControlType"), "cboControlType", 110);
            GroupBox ownership = Add<GroupBox>(properties, "grpOwnership", 10, 190, 320, 110, "Ownership");
            AddLabeled<TextBox>(ownership, "Owner", "txtOwner", 20);
            AddLabeled<TextBox>(ownership, Program.RM.GetString("VersionText"), "txtVersion", 50);
            Add<CheckBox>(ownership, "chkApproved", 120, 80, 180, 20, Program.RM.GetString("ApprovedCheck"));
            GroupBox delay = Add<GroupBox>(properties, "grpDelay", 340, 40, 320, 80, Program.RM.GetString("DelayGroupText"));
            AddLabeled<NumericUpDown>(delay, Program.RM.GetString("GenDelTimeText"), "numGenericDelay", 20);
            AddLabeled<NumericUpDown>(delay, Program.RM.GetString("SpecDelTimeText"), "numPowerOnDelay", 50);
            GroupBox rs232 = Add<GroupBox>(properties, "grpRS232", 340, 130, 320, 140, Program.RM.GetString("RS232GroupText"));
            AddLabeled<ComboBox>(rs232, Program.RM.GetString("BaudRateText"), "cboBaudRate", 20);
            AddLabeled<ComboBox>(rs232, Program.RM.GetString("ParityText"), "cboParity", 50);
            AddLabeled<ComboBox>(rs232, Program.RM.GetString("DataBitsText"), "cboDataBits", 80);
            AddLabeled<ComboBox>(rs232, Program.RM.GetString("StopBitsText"), "cboStopBits", 110);
            GroupBox comments = Add<GroupBox>(properties, "grpComments", 10, 310, 650, 150, Program.RM.GetString("LCommentsText"));
            TextBox txtComments = Add<TextBox>(comments, "txtComments", 8, 20, 634, 120, null);
            txtComments.Multiline = true;
            txtComments.ScrollBars = ScrollBars.Vertical;
            Add<PictureBox>(properties, "imgCommentsWarning", 666, 314, 16, 16, null).Visible = false;
            Add<Button>(properties, "btnComponentPropertiesComponentList", 10, 535, 110, 25, Program.RM.GetString("MyDbGridLabelText")).Anchor = AnchorBottomLeft;
            Add<Button>(properties, "btnComponentPropertiesFunctionsList", 126, 535, 110, 25, Program.RM.GetString("MyDbFunctionsButtonText")).Anchor = AnchorBottomLeft;

            // Component functions
            TextPane functions = AddGroup(myDatabaseView, "componentFunctionsGroup", Program.RM.GetString("MyDbFunctionsButtonText"), false);
            Add<System.Windows.Forms.Label>(functions, "lblComponentFunctionHeader", 10, 10, 600, 18, null);
            AddGrid<DataGridView>(functions, "dgvComponentFunction", 300);
            IrCodeTextBox txtIrCode = Add<IrCodeTextBox>(functions, "txtIrCode", 10, 350, 480, 110, null);
            txtIrCode.Anchor = AnchorBottomLeft;
            GroupBox serial = Add<GroupBox>(functions, "grpSerialCommand", 10, 350, 480, 110, "Serial command");
            serial.Anchor = AnchorBottomLeft;
            Add<RadioButton>(serial, "radSerialAscii", 8, 18, 70, 20, "ASCII");
            Add<RadioButton>(serial, "radSerialHex", 80, 18, 70, 20, "Hex");
            Add<TextBox>(serial, "txtSerialCodeAscii", 8, 44, 380, 21, null);
            Add<HexCodeTextBox>(serial, "txtSerialCodeHex", 8, 44, 380, 21, null);
            Add<Button>(serial, "btnAsciiLimiters", 394, 43, 78, 23, "Delimiters");
            GroupBox duration = Add<GroupBox>(functions, "grpComponentDuration", 500, 350, 230, 110, Program.RM.GetString("DurationGroupText"));
            duration.Anchor = AnchorBottomLeft;
            Add<RadioButton>(duration, "radFunctionDefaultDuration", 8, 18, 210, 20, Program.RM.GetString("Database_DefaultDuration"));
            Add<RadioButton>(duration, "radFunctionMinimumDuration", 8, 44, 100, 20, "Duration");
            Add<NumericUpDown>(duration, "nudFunctionDuration", 110, 44, 100, 21, null);
            GroupBox wait = Add<GroupBox>(functions, "grpFunctionWait", 500, 350, 230, 110, "Repeat");
            wait.Anchor = AnchorBottomLeft;
            Add<RadioButton>(wait, "radSendOnce", 8, 18, 210, 20, Program.RM.GetString("Database_SendOnce"));
            Add<RadioButton>(wait, "radRepeat", 8, 44, 100, 20, Program.RM.GetString("Database_RepeatValue"));
            Add<NumericUpDown>(wait, "nudRepeatInterval", 110, 44, 100, 21, null);
            Add<Button>(functions, "btnRC56", 740, 356, 110, 25, "RC5/RC6").Anchor = AnchorBottomLeft;
            Add<Button>(functions, "btnRCMM", 740, 386, 110, 25, "RC-MM").Anchor = AnchorBottomLeft;
            Add<Button>(functions, "btnFastLearn", 860, 356, 110, 25, Program.RM.GetString("FastLearnButtonText")).Anchor = AnchorBottomLeft;
            Add<CheckBox>(functions, "chkRawLearn", 860, 388, 110, 20, Program.RM.GetString("RawLearnCheckText")).Anchor = AnchorBottomLeft;
            TextBox txtResult = Add<TextBox>(functions, "txtResult", 10, 470, 970, 55, null);
            txtResult.Anchor = AnchorBottomLeft;
            txtResult.Multiline = true;
            txtResult.ReadOnly = true;
            Add<Button>(functions, "btnComponentList", 10, 535, 110, 25, Program.RM.GetString("MyDbGridLabelText")).Anchor = AnchorBottomLeft;
            Add<Button>(functions, "btnFunctionToProperties", 126, 535, 110, 25, Program.RM.GetString("MyDbPropertiesLabelText")).Anchor = AnchorBottomLeft;
            Add<Button>(functions, "btnAddComponentToProject", 242, 535, 110, 25, Program.RM.GetString("MyDbAddToPrjButtonText")).Anchor = AnchorBottomLeft;
        }

        private void InitializeFactoryDatabaseView()
        {
            AddSearch(factoryDatabaseView, "textPaneFactoryDBSearch", "txtFactorySearch", "btnFactoryDBSearchTips");
            Add<CheckBox>(factoryDatabaseView, "chkBxPopularComponents", 10, 10, 300, 20, "Popular components only");
            // The factory grid only browses: every virtual row is a component, none is a new row.
            AddGrid<DataGridView>(factoryDatabaseView, "dgvFactoryGrid", 485).AllowUserToAddRows = false;
            Add<Button>(factoryDatabaseView, "btnFactoryFunctions", 10, 535, 130, 25, Program.RM.GetString("FactoryDbFunctionsButtonText")).Anchor = AnchorBottomLeft;
            Add<Button>(factoryDatabaseView, "btnAddFactoryToMyDb", 146, 535, 130, 25, Program.RM.GetString("FactoryDbAddToDbButtonText")).Anchor = AnchorBottomLeft;
            Add<Button>(factoryDatabaseView, "btnAddFactoryToProject", 282, 535, 130, 25, Program.RM.GetString("MyDbAddToPrjButtonText")).Anchor = AnchorBottomLeft;
        }

        private void InitializeOtherDatabaseView()
        {
            AddSearch(otherDatabaseView, "textPaneOtherDBSearch", "txtOtherDbSearch", "btnOtherDbSearchTips");
            AddGrid<DataGridView>(otherDatabaseView, "dgvOtherDb", 485);
            Add<Button>(otherDatabaseView, "btnAddCompToMyDb", 10, 535, 130, 25, Program.RM.GetString("FactoryDbAddToDbButtonText")).Anchor = AnchorBottomLeft;
            Add<Button>(otherDatabaseView, "btnAddCompToProject", 146, 535, 130, 25, Program.RM.GetString("MyDbAddToPrjButtonText")).Anchor = AnchorBottomLeft;
            Add<Button>(otherDatabaseView, "btnCloseOtherDb", 282, 535, 130, 25, "Close database").Anchor = AnchorBottomLeft;
        }
    }
}
