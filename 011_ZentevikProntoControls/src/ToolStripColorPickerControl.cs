namespace Zentevik.Pronto.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Collections.ObjectModel;

    /// <summary>
    /// This Class provides the properties to the Color Picker Control items.
    /// It provides a Color Drop Down and Colors More Button.
    /// </summary>
    public class ToolStripColorPickerControl : ToolStripSplitButton, ISupportInitialize
    {
        /// <summary>
        /// Defines the color created at the color button
        /// </summary>
        private static Color defaultColor = Color.Green;

        /// <summary>
        /// Collection to hold the Custom Colors
        /// </summary>
        private static Collection<Color> customColors = new Collection<Color>();

        /// <summary>
        /// Declaration of the default components container.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Area in which the button image is drawn
        /// </summary>
        private Rectangle imageRectangle;

        /// <summary>
        /// Area in which the selected color is drawn
        /// </summary>
        private Rectangle colorRectangle;

        /// <summary>
        /// Brush of the selected color
        /// </summary>
        private Brush brushSelectedColor;

        /// <summary>
        /// Drop down holding the color buttons
        /// </summary>
        private ColorDropDown dropDown;

        /// <summary>
        /// No Fill button
        /// </summary>
        private ToolStripButton buttonNoFill;

        /// <summary>
        /// More Colors button
        /// </summary>
        private ToolStripButton buttonMoreColors;

        /// <summary>
        /// Colors shown in the drop down, by name
        /// </summary>
        private Dictionary<string, Color> panelColorList;

        /// <summary>
        /// Dialog used for the More Colors option
        /// </summary>
        private ColorDialog colorDialog;

        /// <summary>
        /// Currently highlighted button of the drop down
        /// </summary>
        private ToolStripButton selectedButton;

        /// <summary>
        /// Tool tip text without the name of the selected color
        /// </summary>
        private string toolTipBase;

        /// <summary>
        /// Tool tip text set on the control
        /// </summary>
        private string controlToolTipText;

        /// <summary>
        /// Selected color
        /// </summary>
        private Color selectedColor = defaultColor;

        /// <summary>
        /// Highlighted color
        /// </summary>
        private Color currentColor = defaultColor;

        /// <summary>
        /// Availability of the No Fill option
        /// </summary>
        private bool btnNoFillAvailable = true;

        #region Construction / Disposal
        #region Dispose
        /// <summary>
        /// Releases the unmanaged resources used by the Control and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">If true, releases both the managed and unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is never assigned in this class, so this branch only runs
            // if something else sets it.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            if (disposing)
            {
                // Reading the property creates a brush when none exists, so a brush is always
                // built and then released here.
                SelectedColorBrush.Dispose();

                if (dropDown != null)
                {
                    dropDown.Dispose();
                }

                if (buttonNoFill != null)
                {
                    buttonNoFill.Dispose();
                }

                if (buttonMoreColors != null)
                {
                    buttonMoreColors.Dispose();
                }

                if (colorDialog != null)
                {
                    // Settings are written only when the More Colors dialog was opened at least
                    // once. The shared customColors list must then hold at least 16 entries, which
                    // LoadSettings adds during EndInit.
                    ToolStripColorPickerControlSettings.Default.CustomColor1 = customColors[0];
                    ToolStripColorPickerControlSettings.Default.CustomColor2 = customColors[1];
                    ToolStripColorPickerControlSettings.Default.CustomColor3 = customColors[2];
                    ToolStripColorPickerControlSettings.Default.CustomColor4 = customColors[3];
                    ToolStripColorPickerControlSettings.Default.CustomColor5 = customColors[4];
                    ToolStripColorPickerControlSettings.Default.CustomColor6 = customColors[5];
                    ToolStripColorPickerControlSettings.Default.CustomColor7 = customColors[6];
                    ToolStripColorPickerControlSettings.Default.CustomColor8 = customColors[7];
                    ToolStripColorPickerControlSettings.Default.CustomColor9 = customColors[8];
                    ToolStripColorPickerControlSettings.Default.CustomColor10 = customColors[9];
                    ToolStripColorPickerControlSettings.Default.CustomColor11 = customColors[10];
                    ToolStripColorPickerControlSettings.Default.CustomColor12 = customColors[11];
                    ToolStripColorPickerControlSettings.Default.CustomColor13 = customColors[12];
                    ToolStripColorPickerControlSettings.Default.CustomColor14 = customColors[13];
                    ToolStripColorPickerControlSettings.Default.CustomColor15 = customColors[14];
                    ToolStripColorPickerControlSettings.Default.CustomColor16 = customColors[15];
                    // Save persists the custom colours and any upgrade done in LoadSettings, which
                    // are not saved anywhere else.
                    ToolStripColorPickerControlSettings.Default.Save();
                    colorDialog.Dispose();
                }

                brushSelectedColor = null;
                dropDown = null;
                buttonNoFill = null;
                buttonMoreColors = null;
                colorDialog = null;
            }

            // call the back to release resources that the base class may hold. ex: System.Windows.Forms.Control etc.
            base.Dispose(disposing);
        }
        #endregion

        #region InitializeComponent
        /// <summary>
        /// Creates the default container for the component and initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            this.DoubleClick += new System.EventHandler(this.ToolStripColorPickerControl_DoubleClick);
            this.DropDownOpened += new System.EventHandler(this.ToolStripColorPickerControl_DropDownOpened);
            this.Click += new System.EventHandler(this.ToolStripColorPickerControl_Click);
        }
        #endregion

        #region constructor
        /// <summary>
        /// This variable is responsible for further clicks
        /// </summary>
        private int Counter;

        /// <summary>
        /// Initializes a new instance of the ToolStripColorPickerControl class.
        /// </summary>
        public ToolStripColorPickerControl()
        {
            InitializeComponent();
            Counter = 0;
            // AutoSize is switched off so the fixed 34 x 22 size holds and the colour strip keeps
            // its place under the image.
            base.AutoSize = false;
            this.Width = 34;
            this.Height = 22;
            // DisplayStyle None stops the base class from drawing the image and text; OnPaint
            // draws both itself.
            base.DisplayStyle = ToolStripItemDisplayStyle.None;
            imageRectangle = new Rectangle(2, 2, 16, 12);
            colorRectangle = new Rectangle(2, 17, 16, 4);
            // The palette must exist before the drop down is built, because PopulateDropDown
            // enumerates it.
            InitializePanelColorList();

            InitializeDropDownButton();
        }
        #endregion
        #endregion

        /// <summary>
        /// Event to notify the change of selected color.
        /// </summary>
        [Description("Occurs when color selection is changed")]
        public event EventHandler<ColorChangedEventArgs> ColorChanged;

        #region Color Properties
        /// <summary>
        /// Gets or sets default color selection of a class
        /// </summary>
        [Description("Default color set on the control")]
        [Category("Appearance")]
        public Color DefaultColor
        {
            get
            {
                // defaultColor is static, so this value is shared by every picker in the process.
                return ToolStripColorPickerControl.defaultColor;
            }

            set
            {
                // Setting this changes the starting colour of every instance that reaches EndInit
                // afterwards, not just this one.
                ToolStripColorPickerControl.defaultColor = value;
            }
        }

        /// <summary>
        /// Gets or sets color selection
        /// </summary>
        [Browsable(false)]
        public Color SelectedColor
        {
            get
            {
                return selectedColor;
            }

            set
            {
                // The field is set first because the tool tip, the brush and the highlight all
                // read the new value.
                selectedColor = value;
                ResetToolTip();
                // Assigning null disposes the old brush; the getter then builds a new one from
                // selectedColor on the next paint.
                this.SelectedColorBrush = null;
                SelectPanelColorListButton(selectedColor);
                currentColor = selectedColor;
                this.Invalidate();
                // ColorChanged is raised on every assignment, even when the value equals the
                // previous one; EndInit also raises it once.
                if (ColorChanged != null)
                {
                    ColorChanged(this, new ColorChangedEventArgs(selectedColor));
                }
            }
        }

        /// <summary>
        /// this property is used if the current color is highlighted
        /// </summary>
        [Browsable(false)]
        public Color CurrentColor
        {
            get
            {
                return currentColor;
            }

            set
            {
                // Unlike SelectedColor, this only moves the highlight; no event is raised and the
                // painted strip keeps the selected colour.
                currentColor = value;
                SelectPanelColorListButton(currentColor);
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the lists of availability of the No Fill option
        /// </summary>
        [Category("Appearance")]
        [Description("Availability of the No Fill option")]
        public bool NoFillAvailable
        {
            get
            {
                return btnNoFillAvailable;
            }

            set
            {
                btnNoFillAvailable = value;

                // If No Fill Option is not available at the time of initializing
                // then it is removed from the lists.
                if (!btnNoFillAvailable)
                {
                    // Removing the button leaves the colour cells at indices 0..39 and More Colors
                    // at 40, which dropDown_KeyDown relies on.
                    dropDown.Items.Remove(buttonNoFill);
                    if (buttonNoFill != null)
                    {
                        buttonNoFill.Dispose();
                        buttonNoFill = null;
                    }

                    TableLayoutSettings layoutSettings = (TableLayoutSettings)dropDown.LayoutSettings;
                    layoutSettings.ColumnCount = 8;
                    buttonMoreColors.Margin = new Padding(3, 0, 0, 0);
                    Padding padding = dropDown.Padding;
                    // A top padding of 10 replaces the space the No Fill row took up.
                    dropDown.Padding = new Padding(padding.Left, 10, padding.Right, padding.Bottom);
                    return;
                }

                // If No Fill Option is available at the time of initializing
                // then it is added to the lists.
                ToolStripButton button = dropDown.Items[0] as ToolStripButton;
                // Items[0] is checked so that setting true more than once does not insert a second
                // No Fill button.
                if (button.Text != "No Fill")
                {
                    // add the buttonNoFill at the beginning of the list.
                    buttonNoFill = new ToolStripButton();
                    buttonNoFill.Text = "No Fill";
                    buttonNoFill.AutoSize = false;
                    buttonNoFill.TextAlign = ContentAlignment.MiddleCenter;

                    // resize the button width
                    buttonNoFill.Size = new Size(dropDown.Width - 15, 23);

                    dropDown.LayoutStyle = ToolStripLayoutStyle.Table;

                    // 8-column table
                    TableLayoutSettings layoutSettings = (TableLayoutSettings)dropDown.LayoutSettings;
                    layoutSettings.ColumnCount = 8;

                    // this will insert the buttonNoFill into the beginning of the list.
                    dropDown.Items.Insert(0, buttonNoFill);

                    // in the table layout, This button covers the whole first row.
                    layoutSettings.SetColumnSpan(buttonNoFill, 8);

                    // in the table layout, This button covers the whole last row.
                    layoutSettings.SetColumnSpan(buttonMoreColors, 8);

                    // adjust to how do you want the empty space to look
                    buttonNoFill.Margin = new Padding(3, 0, 0, 0);
                    buttonMoreColors.Margin = new Padding(3, 0, 0, 0);
                    // This resets all four paddings to 4, undoing the 10-pixel top padding set
                    // when No Fill was removed.
                    dropDown.Padding = new Padding(4);
                }
            }
        }
        #endregion Color Properties

        #region ToolTip
        /// <summary>
        /// Gets or sets controls ToolTip
        /// </summary>
        [Localizable(true)]
        public new string ToolTipText
        {
            get
            {
                return base.ToolTipText;
            }

            set
            {
                // The text is also kept in controlToolTipText; ResetToolTip keeps its own copy in
                // toolTipBase.
                controlToolTipText = value;
                base.ToolTipText = controlToolTipText;
            }
        }
        #endregion
        #region Drop Down Tool Strip

        /// <summary>
        /// Gets or sets the colors shown in the dropdown.
        /// </summary>
        [Browsable(false)]
        public Dictionary<string, Color> DropDownPanelColors
        {
            get
            {
                return panelColorList;
            }

            set
            {
                panelColorList = value;
                // Repopulating reuses the existing No Fill and More Colors buttons and replaces
                // every colour button.
                PopulateDropDown(dropDown);
            }
        }
        #endregion

        #region Remove the unnecessary properties

        /// <summary>
        /// Gets the display style of the control
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public new ToolStripItemDisplayStyle DisplayStyle
        {
            get
            {
                return base.DisplayStyle;
            }
        }

        /// <summary>
        /// Gets the width of the dropdown button
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public new int DropDownButtonWidth
        {
            get
            {
                return base.DropDownButtonWidth;
            }
        }

        /// <summary>
        /// Gets the dropdown object
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public new ToolStripDropDown DropDown
        {
            get
            {
                return base.DropDown;
            }
        }

        /// <summary>
        /// Gets the collection of the dropdown items
        /// </summary>
        [Browsable(false)]
        public new ToolStripItemCollection DropDownItems
        {
            get
            {
                return this.DropDown.Items;
            }
        }

        /// <summary>
        /// Gets the size the control
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public new Size Size
        {
            get
            {
                return base.Size;
            }
        }

        /// <summary>
        /// Gets the content alignment of the drop down image for the control
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public new ContentAlignment ImageAlign
        {
            get
            {
                return base.ImageAlign;
            }
        }

        /// <summary>
        /// Gets the image scaling properties for the control
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public new ToolStripItemImageScaling ImageScaling
        {
            get
            {
                return base.ImageScaling;
            }
        }

        /// <summary>
        /// Gets the direction in which text and images flow within the control
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public new RightToLeft RightToLeft
        {
            get
            {
                return base.RightToLeft;
            }
        }

        /// <summary>
        /// Gets the automatically flip image when RightToLeft is set to RightToLeft.Yes
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public new bool RightToLeftAutoMirrorImage
        {
            get
            {
                return base.RightToLeftAutoMirrorImage;
            }
        }

        /// <summary>
        /// Gets whether Tool Tip set to Automatic
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public new bool AutoToolTip
        {
            get
            {
                return base.AutoToolTip;
            }
        }

        /// <summary>
        /// Gets whether the Control can adjust size automatically
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public new bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
        }

        /// <summary>
        /// Gets the space between controls
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public new Padding Margin
        {
            get
            {
                return base.Margin;
            }
        }

        /// <summary>
        /// Gets the internal spacing, in pixels, between the control container edges and its contents
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public new Padding Padding
        {
            get
            {
                return base.Padding;
            }
        }

        /// <summary>
        /// Gets the text property of the control
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public new string Text
        {
            get
            {
                return base.Text;
            }
        }

        /// <summary>
        /// Gets the alignment of the text on the ToolStripItem
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public new ContentAlignment TextAlign
        {
            get
            {
                return base.TextAlign;
            }
        }

        /// <summary>
        /// Gets the direction of the text on the ToolStripItem
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public new ToolStripTextDirection TextDirection
        {
            get
            {
                return base.TextDirection;
            }
        }

        /// <summary>
        /// Gets the position of the text relative to the image on the ToolStripItem
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public new TextImageRelation TextImageRelation
        {
            get
            {
                return base.TextImageRelation;
            }
        }
        #endregion Remove the unnecessary properties

        #region Properties
        /// <summary>
        /// Gets or sets selected colour brush
        /// </summary>
        private Brush SelectedColorBrush
        {
            get
            {
                if (brushSelectedColor == null)
                {
                    // The brush is created lazily so that a colour change only costs a new brush
                    // when the control is painted again.
                    brushSelectedColor = new SolidBrush(selectedColor);
                }

                return brushSelectedColor;
            }

            set
            {
                // Reassigning the same brush must not dispose it, or the stored brush would be
                // unusable.
                if (value != brushSelectedColor)
                {
                    if (brushSelectedColor != null)
                    {
                        brushSelectedColor.Dispose();
                    }

                    brushSelectedColor = value;
                }
            }
        }
        #endregion

        #region Methods belove PRIVATE

        #region Initialization
        /// <summary>
        /// initializes dictionary values
        /// </summary>
        private void InitializePanelColorList()
        {
            // The capacity of 40 matches the 40 entries below: 5 rows of the 8-column table.
            panelColorList = new Dictionary<string, Color>(40);

            // Color Pallete
            panelColorList.Add("Black", Color.FromArgb(00, 00, 00));
            // The grid order is the enumeration order of this dictionary, which follows insertion
            // order as long as it is only filled with Add. Names must be unique or Add throws.
            panelColorList.Add("Brown", Color.FromArgb(153, 051, 000));
            panelColorList.Add("Olive Green", Color.FromArgb(051, 051, 000));
            panelColorList.Add("Dark Green", Color.FromArgb(000, 051, 000));
            panelColorList.Add("Dark Teal", Color.FromArgb(000, 051, 102));
            panelColorList.Add("Dark Blue", Color.FromArgb(000, 000, 128));
            panelColorList.Add("Indigo", Color.FromArgb(051, 051, 153));
            panelColorList.Add("Gray-80%", Color.FromArgb(051, 051, 051));
            panelColorList.Add("Dark Red", Color.FromArgb(128, 000, 000));
            panelColorList.Add("Orange", Color.FromArgb(255, 102, 000));
            panelColorList.Add("Dark Yellow", Color.FromArgb(128, 128, 000));
            panelColorList.Add("Green", Color.FromArgb(000, 128, 000));
            panelColorList.Add("Teal", Color.FromArgb(000, 128, 128));
            panelColorList.Add("Blue", Color.FromArgb(000, 000, 255));
            panelColorList.Add("Blue Gray", Color.FromArgb(102, 102, 153));
            panelColorList.Add("Gray-50%", Color.FromArgb(128, 128, 128));
            panelColorList.Add("Red", Color.FromArgb(255, 000, 000));
            panelColorList.Add("Light Orange", Color.FromArgb(255, 153, 000));
            panelColorList.Add("Lime", Color.FromArgb(153, 204, 000));
            panelColorList.Add("Sea Green", Color.FromArgb(051, 153, 102));
            panelColorList.Add("Aqua", Color.FromArgb(051, 204, 204));
            panelColorList.Add("Light Blue", Color.FromArgb(051, 102, 255));
            panelColorList.Add("Violet", Color.FromArgb(128, 000, 128));
            panelColorList.Add("Gray-40%", Color.FromArgb(153, 153, 153));
            panelColorList.Add("Pink", Color.FromArgb(255, 000, 255));
            panelColorList.Add("Gold", Color.FromArgb(255, 204, 000));
            panelColorList.Add("Yellow", Color.FromArgb(255, 255, 000));
            panelColorList.Add("Bright Green", Color.FromArgb(000, 255, 000));
            panelColorList.Add("Turquoise", Color.FromArgb(000, 255, 255));
            panelColorList.Add("Sky Blue", Color.FromArgb(000, 204, 255));
            panelColorList.Add("Plum", Color.FromArgb(153, 051, 102));
            panelColorList.Add("Gray-25%", Color.FromArgb(192, 192, 192));
            panelColorList.Add("Rose", Color.FromArgb(255, 153, 204));
            panelColorList.Add("Tan", Color.FromArgb(255, 204, 153));
            panelColorList.Add("Light Yellow", Color.FromArgb(255, 255, 153));
            panelColorList.Add("Light Green", Color.FromArgb(204, 255, 204));
            panelColorList.Add("Light Turquoise", Color.FromArgb(204, 255, 255));
            panelColorList.Add("Pale Blue", Color.FromArgb(153, 204, 255));
            panelColorList.Add("Lavender", Color.FromArgb(204, 153, 255));
            panelColorList.Add("White", Color.FromArgb(255, 255, 255));
        }

        /// <summary>
        /// This function is responsible for the initialization of the drop down button
        /// </summary>
        private void InitializeDropDownButton()
        {
            // initialize and inject the DropDown to the ToolStripDropDownButton.
            dropDown = new ColorDropDown();
            // The custom drop down replaces the default one, so the table layout and key handling
            // below apply to it.
            base.DropDown = dropDown;
            dropDown.AutoClose = true;
            dropDown.KeyDown += new KeyEventHandler(this.dropDown_KeyDown);
            // Item clicks are taken from the drop down itself: Mono raises DropDownItemClicked on
            // the owner only for menu items.
            dropDown.ItemClicked += new ToolStripItemClickedEventHandler(this.ToolStripColorPickerControl_DropDownItemClicked);

            // Use the DropDown's own layout setting.
            dropDown.LayoutStyle = ToolStripLayoutStyle.Table;

            // 8-column table
            TableLayoutSettings layoutSettings = (TableLayoutSettings)dropDown.LayoutSettings;
            // The 8 columns with 40 colours give exactly 5 rows; dropDown_KeyDown moves by 8 on
            // this basis.
            layoutSettings.ColumnCount = 8;
            // btnNoFillAvailable is always true during construction, so buttonNoFill always exists
            // here; SetColumnSpan and the Margin below depend on that.
            if (btnNoFillAvailable)
            {
                buttonNoFill = new ToolStripButton();
                buttonNoFill.Text = "No Fill";
                buttonNoFill.AutoSize = false;
                buttonNoFill.TextAlign = ContentAlignment.MiddleCenter;
            }

            buttonMoreColors = new ToolStripButton();
            buttonMoreColors.Text = "More Colors...";
            buttonMoreColors.AutoSize = false;
            buttonMoreColors.TextAlign = ContentAlignment.MiddleCenter;

            // Populate DropDown with items
            PopulateDropDown(dropDown);

            // in the table layout, This button covers the whole first row.
            layoutSettings.SetColumnSpan(buttonNoFill, 8);

            // in the table layout, This button covers the whole last row.
            layoutSettings.SetColumnSpan(buttonMoreColors, 8);

            // adjust to how do you want the empty space to look
            buttonNoFill.Margin = new Padding(3, 0, 0, 0);
            buttonMoreColors.Margin = new Padding(3, 0, 0, 0);
            dropDown.Padding = new Padding(4);

            // resize the button width
            buttonNoFill.Size = new Size(dropDown.Width - 15, 23);
            buttonMoreColors.Size = new Size(dropDown.Width - 15, 23);
        }

        /// <summary>
        /// Populates the color dropdown menu with the colors and their corresponding tool tips.
        /// </summary>
        /// <param name="dropdown">instance of the color dropdown menu.</param>
        private void PopulateDropDown(ToolStripDropDown dropdown)
        {
            // Clearing first lets this method be called again when DropDownPanelColors is
            // replaced.
            dropdown.Items.Clear();
            if (btnNoFillAvailable)
            {
                // No Fill must be item 0 when present; the arrow-key handling and the search start
                // in SelectPanelColorListButton assume it.
                dropdown.Items.Add(buttonNoFill);
            }

            foreach (KeyValuePair<string, Color> item in panelColorList)
            {
                ToolStripButton button = new ColorButtonControl();
                button.ToolTipText = item.Key;
                // The colour is carried in ForeColor, and selection and search read it back from
                // there.
                button.ForeColor = item.Value;
                button.Anchor = AnchorStyles.None;

                dropdown.Items.Add(button);
            }

            // More Colors is always the last item; arrow-key wrapping treats count - 1 as this
            // button.
            dropdown.Items.Add(buttonMoreColors);
        }

        /// <summary>
        /// Highlights the color button with parameter color.
        /// </summary>
        /// <param name="color">color of the button to be highlighted.</param>
        private void SelectPanelColorListButton(Color color)
        {
            // old Selection is unselected.
            if (selectedButton != null)
            {
                // Only one button is checked at a time; the previously highlighted one is cleared
                // first.
                selectedButton.Checked = false;
            }

            //// Search Color in apearance palete
            if (btnNoFillAvailable &&
                color == Color.Transparent)
            {
                // Transparent stands for "no fill" and is mapped to that button only when it is
                // offered.
                selectedButton = buttonNoFill;
                selectedButton.Checked = true;
                return;
            }

            int start = 0;
            if (btnNoFillAvailable)
            {
                // Index 0 is skipped when No Fill is shown so that its text-button ForeColor is
                // never matched as a palette colour.
                start = 1;
            }

            for (int i = start; i < dropDown.Items.Count; i++)
            {
                ToolStripButton item = dropDown.Items[i] as ToolStripButton;
                // ToArgb is compared instead of Color equality, because a named colour such as
                // Color.Red and FromArgb(255, 0, 0) are not equal as Color values but have the
                // same ARGB.
                if (item.ForeColor.ToArgb() == color.ToArgb())
                {
                    selectedButton = (ToolStripButton)dropDown.Items[i];
                    selectedButton.Checked = true;
                    // Select also moves the keyboard position, so the arrow keys start from the
                    // highlighted colour.
                    dropDown.Items[i].Select();
                    return;
                }
            }
        }
        #endregion Methods belove INITIALIZISING FUNCTIONS and PRIVATE

        #region operational/auxilary functions
        /// <summary>
        /// Sets Colors to Color Dialog Custom Colors
        /// </summary>
        private void SetColorDialogCustomColors()
        {
            if (colorDialog != null)
            {
                // The current array is cloned so that its length, the dialog's slot count, is
                // kept, and only the first slots are overwritten.
                int[] newCustomColors = (int[])colorDialog.CustomColors.Clone();
                for (int i = 0; i < customColors.Count; i++)
                {
                    if (i >= newCustomColors.Length)
                    {
                        // Extra stored colours beyond the dialog's slots are ignored.
                        break;
                    }

                    // The dialog stores colours as Win32 COLORREF values (0x00BBGGRR), e.g. red
                    // 255,0,0 becomes 0x000000FF = 255.
                    newCustomColors[i] = ColorTranslator.ToWin32(customColors[i]);
                }

                // The array is assigned back as a whole; writing into the array returned by
                // CustomColors does not update the dialog.
                colorDialog.CustomColors = newCustomColors;
            }
        }

        /// <summary>
        /// Callback required when creating a thumbnail image; never aborts.
        /// </summary>
        /// <returns>false value</returns>
        private bool ThumbnailCallback()
        {
            // GetThumbnailImage needs an abort callback; returning false lets the thumbnail always
            // complete.
            return false;
        }
        #endregion operational/auxilary functions
        #endregion

        #region Overridden Methods

        /// <summary>
        /// Custom Rendering Stuff
        /// </summary>
        /// <param name="e">Event Argument</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The base paint runs first so the button frame and highlight lie under the image and
            // colour strip.
            base.OnPaint(e);

            // visible button area without borders.
            Rectangle contentRect = this.ContentRectangle;

            //////////////////////////////////////////
            ///             Selection
            //////////////////////////////////////////
            colorRectangle.X = contentRect.X + 1;
            // The strip sits 13 pixels below the content top, right under the 12-pixel image that
            // starts at +1.
            colorRectangle.Y = contentRect.Y + 13;
            colorRectangle.Width = 16;
            colorRectangle.Height = 4;

            // Change Color Selection in Image
            if (this.Enabled)
            {
                e.Graphics.FillRectangle(this.SelectedColorBrush, colorRectangle);
            }
            else
            {
                // A disabled control shows a neutral strip instead of the selected colour.
                e.Graphics.FillRectangle(SystemBrushes.ControlDark, colorRectangle);
            }

            //////////////////////////////////////////
            ///              button image
            //////////////////////////////////////////
            if (this.Image != null)
            {
                imageRectangle.X = contentRect.X + 1;
                imageRectangle.Y = contentRect.Y + 1;
                imageRectangle.Width = 16;
                imageRectangle.Height = 12;

                // Only Bitmap images are drawn; any other Image type leaves the icon area empty.
                Bitmap bt = this.Image as Bitmap;
                if (bt != null)
                {
                    if (this.Enabled)
                    {
                        e.Graphics.DrawImage(bt, imageRectangle);
                    }
                    else
                    {
                        // draws grayed button when the button is disabled.
                        ControlPaint.DrawImageDisabled(e.Graphics, bt.GetThumbnailImage(imageRectangle.Width, imageRectangle.Height, this.ThumbnailCallback, IntPtr.Zero), imageRectangle.X, imageRectangle.Y, this.BackColor);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the tool tip to indicate selected color
        /// </summary>
        private void ResetToolTip()
        {
            string selectedName = string.Empty;
            // The base text is captured on the first call and restored on later ones, so colour
            // names do not pile up.
            if (toolTipBase == null)
            {
                toolTipBase = base.ToolTipText;
            }
            else
            {
                base.ToolTipText = toolTipBase;
            }

            if (selectedButton != null)
            {
                selectedName = this.selectedButton.ToolTipText;
                if (!string.IsNullOrEmpty(selectedName))
                {
                    // Example: a base tip "Font Color" with the Red button highlighted becomes
                    // "Font Color" followed by "(Red)" on a second line.
                    base.ToolTipText = base.ToolTipText + "\n(" + selectedName + ")";
                }
            }
        }

        /// <summary>
        /// Signals the object that initialization is starting
        /// </summary>
        public void BeginInit()
        {
        }

        /// <summary>
        /// Signals the object that initialization is complete
        /// </summary>
        public void EndInit()
        {
            // Settings are loaded here rather than in the constructor, so designer-set properties
            // are applied before the colours are read.
            LoadSettings();
            // This raises ColorChanged once during initialisation, with the shared default colour.
            this.SelectedColor = defaultColor;
            if (btnNoFillAvailable == false)
            {
                // The designer may have set NoFillAvailable to false before initialisation ended;
                // this removes the button if it is still present.
                dropDown.Items.Remove(buttonNoFill);
                buttonNoFill = null;
            }

            // The highlight is set again here because the drop down items may have changed since
            // the SelectedColor assignment above.
            this.SelectPanelColorListButton(this.SelectedColor);
        }

        /// <summary>
        /// Loads all of the custom applications settings when applicable
        /// </summary>
        private void LoadSettings()
        {
            // Upgrade copies settings saved under the previous application version; the flag then
            // stops this from running on later starts.
            if (ToolStripColorPickerControlSettings.Default.UpgradeSettings)
            {
                ToolStripColorPickerControlSettings.Default.Upgrade();
                ToolStripColorPickerControlSettings.Default.UpgradeSettings = false;
            }

            // These entries are appended to the static list shared by all instances, in slot order
            // 1 to 16, matching the indices written back in Dispose.
            customColors.Add(ToolStripColorPickerControlSettings.Default.CustomColor1);
            customColors.Add(ToolStripColorPickerControlSettings.Default.CustomColor2);
            customColors.Add(ToolStripColorPickerControlSettings.Default.CustomColor3);
            customColors.Add(ToolStripColorPickerControlSettings.Default.CustomColor4);
            customColors.Add(ToolStripColorPickerControlSettings.Default.CustomColor5);
            customColors.Add(ToolStripColorPickerControlSettings.Default.CustomColor6);
            customColors.Add(ToolStripColorPickerControlSettings.Default.CustomColor7);
            customColors.Add(ToolStripColorPickerControlSettings.Default.CustomColor8);
            customColors.Add(ToolStripColorPickerControlSettings.Default.CustomColor9);
            customColors.Add(ToolStripColorPickerControlSettings.Default.CustomColor10);
            customColors.Add(ToolStripColorPickerControlSettings.Default.CustomColor11);
            customColors.Add(ToolStripColorPickerControlSettings.Default.CustomColor12);
            customColors.Add(ToolStripColorPickerControlSettings.Default.CustomColor13);
            customColors.Add(ToolStripColorPickerControlSettings.Default.CustomColor14);
            customColors.Add(ToolStripColorPickerControlSettings.Default.CustomColor15);
            customColors.Add(ToolStripColorPickerControlSettings.Default.CustomColor16);
        }
        #endregion Overridden Methods

        #region Control Events
        /// <summary>
        /// if the user accidentally clicks on the another drop down while the drop down is opened
        /// </summary>
        /// <param name="sender">event source.</param>
        /// <param name="e">event args.</param>
        private void ToolStripColorPickerControl_DropDownOpened(object sender, EventArgs e)
        {
            // fix for the highlighting again (to be exactly right)
            // drop down state will highlight again if the main button is pressed
            if (selectedColor != currentColor)
            {
                // The highlighted but not yet selected colour is shown again when the drop down is
                // reopened.
                SelectPanelColorListButton(currentColor);
            }
            else
            {
                SelectPanelColorListButton(selectedColor);
            }
        }

        /// <summary>
        /// If an item is clicked and dropdown is closed
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Parameter object for clicked event</param>
        private void ToolStripColorPickerControl_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // selectedButton is expected to be set by an earlier highlight before any item can be
            // clicked.
            selectedButton.Checked = false;
            selectedButton = (ToolStripButton)e.ClickedItem;
            // The current selection is the fallback, so a cancelled dialog keeps the colour
            // unchanged.
            Color selection = SelectedColor;

            // More Colors(paint) Selection
            if (selectedButton == buttonMoreColors)
            {
                // The drop down is hidden first so it does not stay open over the modal dialog.
                dropDown.Hide();

                // One dialog is reused and kept until Dispose; it holding a value is also what
                // triggers saving the custom colours there.
                if (colorDialog == null)
                {
                    colorDialog = new ColorDialog();
                }

                SetColorDialogCustomColors();
                // The dialog starts on the current colour, and its custom slots start from the
                // stored custom colours.
                colorDialog.Color = SelectedColor;

                // Parent is the owning ToolStrip, used as the dialog owner window.
                if (colorDialog.ShowDialog(this.Parent) == DialogResult.OK)
                {
                    selection = colorDialog.Color;
                    // The list is replaced only on OK, taking all the dialog's slots in order.
                    customColors.Clear();
                    foreach (int c in colorDialog.CustomColors)
                    {
                        // FromWin32 reverses the COLORREF order used in
                        // SetColorDialogCustomColors.
                        customColors.Add(ColorTranslator.FromWin32(c));
                    }
                }
            }
            else if (selectedButton == buttonNoFill)
            {
                selection = Color.Transparent;
            }

            // Color Sellection changed
            else
            {
                selection = selectedButton.ForeColor;
            }

            // Choosing the colour that is already selected or highlighted raises no events.
            if (selection != SelectedColor &&
                selection != currentColor)
            {
                SelectedColor = selection;
                currentColor = selectedColor;
                // ButtonClick is raised so that handlers of the main button also react to a new
                // colour picked from the drop down.
                OnButtonClick(new EventArgs());
            }

            // Choosing an item resets the click count used in the Click handler.
            Counter = 0;
        }

        /// <summary>
        /// Moves the selection within the color table when the arrow keys are pressed
        /// </summary>
        /// <param name="sender">Event Source.</param>
        /// <param name="e">Event object associated with key events.</param>
        private void dropDown_KeyDown(object sender, KeyEventArgs e)
        {
            ColorDropDown dropDown = sender as ColorDropDown;
            if (dropDown == null)
            {
                return;
            }

            // description tool tip will only appear after mouse over on each menu item
            int count = 0;
            int selectedIndex = 0;
            count = dropDown.Items.Count;

            // If no item is selected, selectedIndex stays 0 and the move starts from the first
            // item.
            for (int i = 0; i < count; i++)
            {
                if (dropDown.Items[i].Selected)
                {
                    selectedIndex = i;
                    break;
                }
            }

            TableLayoutSettings layOut = (TableLayoutSettings)dropDown.LayoutSettings;
            switch (e.KeyCode)
            {
                case Keys.Up:

                    // No Fill at the beginning
                    if (NoFillAvailable)
                    {
                        if (selectedIndex - 1 < 0)
                        {
                            // Up from the first item wraps to More Colors at the end.
                            selectedIndex = count - 1;
                        }
                        else if (selectedIndex - 1 == 0)
                        {
                            // Up from the first colour row's first cell goes to No Fill at index
                            // 0.
                            selectedIndex--;
                        }
                        else if (selectedIndex == count - 1)
                        {
                            // Up from More Colors goes to the last colour, at index count - 2.
                            selectedIndex = count - 2;
                        }
                        else
                        {
                            // With No Fill the items are 0 = No Fill, 1..40 = colours, 41 = More
                            // Colors; count 42 gives 40 colours and 40 / 8 = 5 rows.
                            int rows = count - 2;
                            int maximum = rows / layOut.ColumnCount;
                            if (selectedIndex <= layOut.ColumnCount)
                            {
                                // From the top row, Up goes to the bottom row one column to the
                                // left: from index 3 it moves to (5 - 1) * 8 + 3 - 1 = 34.
                                selectedIndex = ((maximum - 1) * layOut.ColumnCount) + selectedIndex - 1;
                            }
                            else
                            {
                                // Otherwise Up moves one row, i.e. 8 items, back.
                                selectedIndex = selectedIndex - layOut.ColumnCount;
                            }
                        }

                        dropDown.Items[selectedIndex].Select();
                    }

                    // no NoFill at the beginning
                    else
                    {
                        if (selectedIndex - 1 < 0)
                        {
                            selectedIndex = count - 1;
                        }
                        else if (selectedIndex == count - 1)
                        {
                            selectedIndex = count - 2;
                        }
                        else
                        {
                            // Without No Fill the items are 0..39 = colours and 40 = More Colors;
                            // count 41 gives 40 colours and 5 rows.
                            int rows = count - 1;
                            int maximum = rows / layOut.ColumnCount;
                            if (selectedIndex < layOut.ColumnCount)
                            {
                                // From the top row, Up goes to the bottom row one column to the
                                // left: from index 3 it moves to 32 + 3 - 1 = 34.
                                selectedIndex = ((maximum - 1) * layOut.ColumnCount) + selectedIndex - 1;
                            }
                            else
                            {
                                selectedIndex = selectedIndex - layOut.ColumnCount;
                            }
                        }

                        dropDown.Items[selectedIndex].Select();
                    }

                    break;
                case Keys.Down:

                    // No Fill at the beginning
                    if (NoFillAvailable)
                    {
                        if (selectedIndex - 1 < 0)
                        {
                            // Down from No Fill goes to the first colour.
                            selectedIndex++;
                        }
                        else if (selectedIndex == count - 1)
                        {
                            // Down from More Colors wraps to index 0, the No Fill button.
                            selectedIndex = selectedIndex - (count - 1);
                        }
                        else if (selectedIndex == count - 2)
                        {
                            // Down from the last colour goes to More Colors.
                            selectedIndex++;
                        }
                        else if (selectedIndex < count - 1)
                        {
                            int rows = count - 2;
                            int maximum = rows / layOut.ColumnCount;
                            if (selectedIndex > (maximum - 1) * layOut.ColumnCount)
                            {
                                // From the bottom row (indices 33..39), Down goes to the top row
                                // one column to the right: from 34 it moves to 34 - 32 + 1 = 3.
                                selectedIndex = selectedIndex - ((maximum - 1) * layOut.ColumnCount) + 1;
                            }
                            else
                            {
                                // The fixed 8 equals the column count set on the layout.
                                selectedIndex = selectedIndex + 8;
                            }
                        }

                        dropDown.Items[selectedIndex].Select();
                    }

                    // no NoFill at the beginning
                    else
                    {
                        if (selectedIndex == count - 1)
                        {
                            // Down from More Colors wraps to the first colour at index 0.
                            selectedIndex = selectedIndex - (count - 1);
                        }
                        else if (selectedIndex == count - 2)
                        {
                            selectedIndex++;
                        }
                        else if (selectedIndex < count - 1)
                        {
                            int rows = count - 1;
                            int maximum = rows / layOut.ColumnCount;
                            if (selectedIndex > ((maximum - 1) * layOut.ColumnCount) - 1)
                            {
                                // From the bottom row (indices 32..38), Down goes to the top row
                                // one column to the right: from 33 it moves to 33 - 32 + 1 = 2.
                                selectedIndex = selectedIndex - ((maximum - 1) * layOut.ColumnCount) + 1;
                            }
                            else
                            {
                                selectedIndex = selectedIndex + 8;
                            }
                        }

                        dropDown.Items[selectedIndex].Select();
                    }

                    break;
            }

            // this makes the highlights appear, but you have to bypass the tool tip
            dropDown.ShowItemToolTips = true;
        }

        /// <summary>
        /// if the user accidentally double clicks on the main button while the drop down is closed
        /// </summary>
        /// <param name="sender">source of the event</param>
        /// <param name="e">It just an event argument</param>
        private void ToolStripColorPickerControl_Click(object sender, EventArgs e)
        {
            // The count resets only when an item is clicked, so a second click on the main button
            // without choosing a colour closes the drop down.
            Counter++;
            if (Counter > 1)
            {
                dropDown.Hide();
                Counter = 0;
            }
        }

        /// <summary>
        /// if the user accidentally double clicks on the main button while the drop down is opened
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">It just an event argument</param>
        private void ToolStripColorPickerControl_DoubleClick(object sender, EventArgs e)
        {
            // A double click always closes the drop down, whatever the click count is.
            dropDown.Hide();
        }
        #endregion
    }
}
