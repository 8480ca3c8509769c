/*
 * A split button whose drop-down part lays out IconButton items in a table of RowCount by
 * ColumnCount. It remembers one selected item and shows that item's image on the button face.
 * Picking an item moves the selection through SelectionIndex and raises SelectedIndexChanged.
 * Clicking the face raises the event again for the current item, with a flag that tells a repeat
 * from a change. Between BeginInit and EndInit, layout values are only stored; EndInit then
 * applies the layout, keeps the designer's image as the fallback face and applies
 * DefaultSelection. Up and Down keys in the drop down move the highlight through the grid,
 * wrapping at the edges.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;



namespace Zentevik.Pronto.Controls
{
    [DefaultEvent("SelectedIndexChanged")]
    public class ToolsDropDown : ToolStripSplitButton, ISupportInitialize
    {
        #region Member Fields
        private System.ComponentModel.IContainer components;
        #endregion

        [System.ComponentModel.Description("Event raised when item is selected.")]
        public event EventHandler<ToolsDropDownEventArgs> SelectedIndexChanged;

        /// <summary>
        /// -1 means nothing is selected; SelectionIndex also falls back to -1 whenever it is given
        /// an index it cannot use.
        /// </summary>
        private int index = -1;
        private int cols;
        private int rows;
        /// <summary>
        /// Applied through SelectionIndex only in EndInit, so changing it later does not move the
        /// selection.
        /// </summary>
        private int defaultselection = -1;
        private string titletooltip;
        /// <summary>
        /// The face image taken in EndInit and shown again whenever the selection is cleared;
        /// Dispose releases it.
        /// </summary>
        private Image defaultimage;
        /// <summary>
        /// True between BeginInit and EndInit; while it is set, ColumnCount and RowCount only store
        /// their values.
        /// </summary>
        private bool initializing;

        #region Constructor
        public ToolsDropDown()
        {
            InitializeComponent();

            #region Child Control Initialisation
            //Custom Initializations
            InternalToolDropDown tDropDown = new InternalToolDropDown();
            tDropDown.Name = "ToolStripDropDown";
            // The stock drop down is replaced by an InternalToolDropDown before any items are
            // added, so the Items collection belongs to that drop down.
            this.DropDown = tDropDown;
            ((ToolStripDropDown)this.DropDown).LayoutStyle = ToolStripLayoutStyle.Table;
            // AutoSize is turned off, so the fixed width of 32 set on the next line is kept.
            base.AutoSize = false;
            this.Width = 32;
            base.DoubleClickEnabled = false;
            base.DisplayStyle = ToolStripItemDisplayStyle.Image;
            base.TextAlign = ContentAlignment.MiddleCenter;
            base.TextDirection = ToolStripTextDirection.Horizontal;

            this.AutoToolTip = false;

            this.ButtonClick += new EventHandler(ToolsDropDown_ButtonClick);
            // Item clicks are taken from the drop down itself: Mono raises DropDownItemClicked on
            // the owner only for menu items.
            this.DropDown.ItemClicked += new ToolStripItemClickedEventHandler(ToolsDropDown_DropDownItemClicked);
            // Up and Down in the drop down are handled by dropDown_KeyDown below.
            this.DropDown.KeyDown += new KeyEventHandler(dropDown_KeyDown);
            #endregion
        }
        #endregion

        protected void UpdateLayout()
        {
            ((ToolStripDropDown)this.DropDown).LayoutStyle = ToolStripLayoutStyle.Table;

            TableLayoutSettings settings = (TableLayoutSettings)this.DropDown.LayoutSettings;

            settings.ColumnCount = cols;
            settings.RowCount = rows;
        }

        private void ResetToolTip()
        {
            string SelectedToolTip = String.Empty;
            // The tooltip is rebuilt from the title each time. For example, a title of "Shapes"
            // and a selected button tooltip of "Circle" give "Shapes" and then "(Circle)" on a
            // second line.
            base.ToolTipText = titletooltip;

            if (SelectedButton != null)
            {
                SelectedToolTip = SelectedButton.ToolTipText;
                if (!string.IsNullOrEmpty(SelectedToolTip))
                {
                    base.ToolTipText = base.ToolTipText + "\n(" + SelectedToolTip + ")";
                }
            }
        }

        #region Exposed Properties

        #region Stop rendering

        /// <summary>
        /// Another name for Items, kept out of serialization so the collection is written only
        /// once, through Items.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public ToolStripItemCollection DropDownItems
        {
            get { return this.Items; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly (true)]
        public new bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(false)]
        public new ToolStripItemDisplayStyle DisplayStyle
        {
            get
            {
                return base.DisplayStyle;
            }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        public new string ToolTipText
        {
            get
            {
                return base.ToolTipText;
            }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        public new bool DoubleClickEnabled
        {
            get
            {
                return base.DoubleClickEnabled;
            }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        public new int DropDownButtonWidth
        {
            get
            {
                return base.DropDownButtonWidth;
            }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        public new ContentAlignment TextAlign
        {
            get
            {
                return base.TextAlign;
            }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        public new ToolStripTextDirection TextDirection
        {
            get
            {
                return base.TextDirection;
            }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        public new TextImageRelation TextImageRelation
        {
            get
            {
                return base.TextImageRelation;
            }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        public new bool RightToLeftAutoMirrorImage
        {
            get
            {
                return base.RightToLeftAutoMirrorImage;
            }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        public new RightToLeft RightToLeft
        {
            get
            {
                return base.RightToLeft;
            }
        }
        #endregion

        [System.ComponentModel.Editor(typeof(IconButtonCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [System.ComponentModel.Description("Specifies the IconButton to be displayed when dropdown is clicked")]
        public ToolStripItemCollection Items
        {
            // The items live in the drop down, not on the split button, so adding an item here
            // places it in the table.
            get { return this.DropDown.Items; }
        }

        [System.ComponentModel.DefaultValue("0")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("The No. of columns allowed.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int ColumnCount
        {
            get
            {
                return cols;
            }
            set
            {
                // Negative values and unchanged values are ignored. After initialization, a change
                // rebuilds the table and closes an open drop down.
                if (value != cols && value >= 0)
                {
                    cols = value;
                    if (!initializing)
                    {
                        this.UpdateLayout();
                        this.HideDropDown();
                    }
                }
            }
        }

        [System.ComponentModel.DefaultValue("0")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("The no. of buttons allowed in a row.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int RowCount
        {
            get
            {
                return rows;
            }
            set
            {
                if (value != rows && value >= 0)
                {
                    rows = value;
                    if (!initializing)
                    {
                        this.UpdateLayout();
                        this.HideDropDown();
                    }
                }
            }
        }
        [System.ComponentModel.DefaultValue("ButtonTitle")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Localizable(true)]
        public string TitleToolTip
        {
            get
            {
                return titletooltip;
            }
            set
            {
                titletooltip = value;
                // An empty or null title turns AutoToolTip off and leaves ToolTipText as it was; a
                // non-empty title turns it on and rebuilds the text with the selected button's
                // tooltip.
                if (string.IsNullOrEmpty(titletooltip))
                {
                    this.AutoToolTip = false;
                }
                else
                {
                    this.AutoToolTip = true;
                    this.ResetToolTip();
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectionIndex
        {
            get
            {
                return index;
            }
            set
            {
                // Values at or above Items.Count, and the current value, are ignored. A negative
                // value passes this check and, below, ends up as -1 with the default image.
                // Setting this property raises no event.
                if ((value < Items.Count && index != value))
                {
                    if (SelectedButton != null)
                    {
                        // The old button is unchecked before index changes, because SelectedButton
                        // reads the index.
                        SelectedButton.Checked = false;
                    }

                    index = value;
                    bool valueok = false;

                    if (index >= 0)
                    {
                        IconButton ibtn = Items[index] as IconButton;

                        if (ibtn != null)
                        {
                            ibtn.Checked = true;
                            if (ibtn.Image != null)
                            {
                                // A selected button with no image leaves the current face image in
                                // place.
                                Image = ibtn.Image;
                            }
                            valueok = true;
                        }
                    }

                    if (!valueok)
                    {
                        // Reached for a negative index, or when the item at the index is not an
                        // IconButton. For example, with a separator at index 1, setting 1 clears
                        // the selection.
                        index = -1;
                        Image = defaultimage;
                    }

                    ResetToolTip();
                }
            }
        }

        [System.ComponentModel.Browsable(true)]
        public int DefaultSelection
        {
            get
            {
                return defaultselection;
            }
            set
            {
                // A new value is taken only when it differs and the currently stored value is
                // below Items.Count; the new value itself is checked only in EndInit, where it
                // passes through SelectionIndex.
                if (value != defaultselection && defaultselection < Items.Count)
                {
                    defaultselection = value;
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public IconButton SelectedButton
        {
            get
            {
                IconButton ibtn = null;

                // Null when nothing is selected, when the index is out of range, or when the item
                // there is not an IconButton.
                if (SelectionIndex >= 0 && SelectionIndex < Items.Count)
                {
                    ibtn = Items[SelectionIndex] as IconButton;
                }

                return ibtn;
            }
        }

        #endregion


        #region Event Handlers

        private void DropDown_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
        }

        private void ToolsDropDown_ButtonClick(object sender, EventArgs e)
        {
            // The final true marks a click on the current selection; with no selection, the face
            // click raises nothing.
            if (SelectedIndexChanged != null && SelectedButton != null)
            {
                ToolsDropDownEventArgs selectedClick = new ToolsDropDownEventArgs(SelectedButton, SelectionIndex, true);
                SelectedIndexChanged(sender, selectedClick);
            }
        }

        void ToolsDropDown_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (SelectedButton != null)
            {
                // Unchecks early. The same-item branch checks it again, so picking the current
                // button again leaves it checked.
                SelectedButton.Checked = false;
            }

            // An item that is not an IconButton gives null here, and its index is looked up as
            // null.
            IconButton clicked = e.ClickedItem as IconButton;
            int index = Items.IndexOf(clicked);

            // Picking the selected item again raises the event with the repeat flag true. Picking
            // another item goes through SelectionIndex, which updates the check mark, face image
            // and tooltip, and then raises the event with the flag false.
            if (SelectionIndex == index)
            {
                if (SelectedButton != null)
                {
                    SelectedButton.Checked = true;
                }
                if (SelectedIndexChanged != null && SelectedButton != null)
                {
                    ToolsDropDownEventArgs selectedClick = new ToolsDropDownEventArgs(SelectedButton, SelectionIndex, true);
                    SelectedIndexChanged(sender, selectedClick);
                }
            }
            else
            {
                this.SelectionIndex = index;
                if (SelectedIndexChanged != null && SelectedButton != null)
                {
                    ToolsDropDownEventArgs selectedChanged = new ToolsDropDownEventArgs(SelectedButton, SelectionIndex, false);
                    // No event is raised when the new index was rejected and the selection fell
                    // back to -1, because SelectedButton is then null.
                    SelectedIndexChanged(sender, selectedChanged);
                }
            }
        }

        void dropDown_KeyDown(object sender, KeyEventArgs e)
        {
            int count = 0;
            int selectionIndex = 0;

            count = this.DropDown.Items.Count;

            // The last cell of the grid. For example, 3 rows by 4 columns give cells 0 to 11. This
            // can be past the last item, and such moves are dropped by the range check at the end.
            int totalcount = (rows * cols) - 1;
            TableLayoutSettings settings = (TableLayoutSettings)this.DropDown.LayoutSettings;

            // The first highlighted item is the starting cell; if nothing is highlighted the
            // search starts from cell 0.
            for (int i = 0; i < count; i++)
            {
                if (this.DropDown.Items[i].Selected)
                {
                    selectionIndex = i;
                    break;
                }
            }

            switch (e.KeyCode)
            {
                case Keys.Up:
                    if (selectionIndex - 1 < 0)
                    {
                        // Up from cell 0 wraps to the last cell.
                        selectionIndex = totalcount;
                    }
                    else if (selectionIndex < this.cols)
                    {
                        // Up from the top row wraps to the bottom row, one column to the left.
                        // With 3 by 4, cell 2 goes to (3 - 1) * 4 + 2 - 1 = 9.
                        selectionIndex = (this.rows - 1) * this.cols + selectionIndex - 1;
                    }
                    else
                    {
                        // Otherwise Up moves one row up; after UpdateLayout, settings.ColumnCount
                        // equals cols.
                        selectionIndex -= settings.ColumnCount;
                    }
                    break;
                case Keys.Down:
                    if (selectionIndex == totalcount)
                    {
                        // Down from the last cell wraps to cell 0.
                        selectionIndex -= totalcount;
                    }
                    else if (selectionIndex < totalcount)
                    {
                        if (selectionIndex > (totalcount - cols))
                        {
                            // Down from the bottom row wraps to the top row, one column to the
                            // right. With 3 by 4, cell 9 is above 11 - 4 = 7, so it goes to 9 - 8
                            // + 1 = 2, the reverse of the Up example.
                            selectionIndex = selectionIndex - ((this.rows - 1) * cols) + 1;
                        }
                        else
                        {
                            selectionIndex += cols;
                        }
                    }
                    break;
            }

            if (selectionIndex >= 0 && selectionIndex < count)
            {
                // Any other key, or a computed cell with no item, leaves the target unchanged, so
                // the starting cell is highlighted again; with nothing highlighted, any key
                // highlights item 0.
                this.DropDown.Items[selectionIndex].Select();
            }
        }

        #endregion

        #region ISupportInitialize Members

        public void BeginInit()
        {
            initializing = true;
        }

        public void EndInit()
        {
            initializing = false;
            this.UpdateLayout();
            // The image set by the designer is kept as the fallback before SelectionIndex can
            // replace it with a button's image.
            defaultimage = this.Image;
            // index is still -1 at this point, so a DefaultSelection of -1 leaves the setter with
            // no change to make.
            this.SelectionIndex = DefaultSelection;

            if (SelectionIndex < 0)
            {
                this.Image = defaultimage;
            }
            else if (SelectedButton != null)
            {
                SelectedButton.Checked = true;
                if (SelectedButton.Image != null)
                {
                    this.Image = SelectedButton.Image;
                }
            }

            ResetToolTip();
        }

        #endregion

        #region Destructor

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                // Each item is disposed before the collection is cleared, so no item outlives the
                // control.
                for (int i = 0; i < Items.Count; i++)
                {
                    Items[i].Dispose();
                }

                Items.Clear();

                if (defaultimage != null)
                {
                    defaultimage.Dispose();
                    defaultimage = null;
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code


        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
