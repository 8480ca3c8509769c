/*
 * A single-column details list that sizes its one column to the control's width and tries to keep
 * a row selected. The constructor fixes the view settings through base, and the getter-only
 * properties stop callers from changing them through this type. AdjustColumnWidth runs after
 * designer initialization (EndInit) and on every resize, and it leaves room for a vertical scroll
 * bar once the items fill the visible height. curSelectedIndex follows the selected row through
 * OnSelectedIndexChanged. After a mouse-up, a double click or a focus loss that leaves nothing
 * selected, SetItemSelection selects that row again, or the first row.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Zentevik.Pronto.Controls
{
    public class IconListView : ListView, ISupportInitialize
    {
        public delegate void SortingAlgorithm(ListViewItemCollection itemCollection);
        /// <summary>
        /// Index of the last row seen selected. A value of -1 means no row yet, and
        /// SetItemSelection then falls back to the first row.
        /// </summary>
        private int curSelectedIndex = -1;
        #region Component Designer generated code
        
        private IContainer components;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }
        #endregion

        public IconListView()
        {
            InitializeComponent();
            this.InitializeDefaultSettings();
        }
       
        /// <summary>
        /// These settings are written through base because the properties below hide the setters
        /// and expose only getters. Details view with no header and a single column gives a plain
        /// list, and full-row selection highlights the whole line.
        /// </summary>
        private void InitializeDefaultSettings()
        {            
            base.AllowColumnReorder = false;
            base.AutoArrange = true;
            base.CheckBoxes = false;
            // this.Columns returns base.Columns, so this adds the single column that
            // AdjustColumnWidth sizes later. Columns[0] exists from here on.
            this.Columns.Add("Column");
            this.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.None);
            base.FullRowSelect = true;
            base.HeaderStyle = ColumnHeaderStyle.None;
            base.HideSelection = false;
            base.HotTracking = false;
            base.HoverSelection = false;
            base.LabelEdit = false;
            base.LabelWrap = false;
            base.LargeImageList = null;
            base.MultiSelect = false;
            base.OwnerDraw = false;
            base.View = System.Windows.Forms.View.Details;
            base.Scrollable = true;
            base.ShowGroups = false;
            base.VirtualListSize = 0;
            base.VirtualMode = false;
            base.StateImageList = null;
        }

        /// <summary>
        /// Replaces the current rows with clones of the given items, kept in their given order, so
        /// the caller's collection keeps its own item objects. A null argument leaves the list
        /// empty. Cloning is needed because an item that already belongs to another ListView can't
        /// be added to this one.
        /// </summary>
        public void SortIconListView(ListView.ListViewItemCollection sortedItems)
        {
            this.Items.Clear();
            if (sortedItems != null)
            {
                for (int i = 0; i < sortedItems.Count; i++)
                {
                    this.Items.Add((ListViewItem)sortedItems[i].Clone());
                }                
            }
            
        }
        #region Access Modifiers

        /// <summary>
        /// Each property in this region hides the base property behind a getter only. Code typed as
        /// IconListView can read these values but not set them, and Browsable(false) keeps them out
        /// of the designer's property grid.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public new bool AllowColumnReorder
        {
            get
            {
                bool val;
                val = base.AllowColumnReorder;
                return val;
            }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public new bool AutoArrange
        {
            get
            {
                bool val;
                val = base.AutoArrange;
                return val;
            }
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public new bool CheckBoxes
        {
            get
            {
                bool val;
                val = base.CheckBoxes;
                return val;
            }
        }

        /// <summary>
        /// Only the property itself is read-only. The live collection is still returned, so columns
        /// can be added or resized through it.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public new ListView.ColumnHeaderCollection Columns
        {
            get
            {
                ListView.ColumnHeaderCollection val;
                val = base.Columns;
                return val;
            }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public new bool FullRowSelect
        {
            get
            {
                bool val;
                val = base.FullRowSelect;
                return val;
            }
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public new ListViewGroupCollection Groups
        {
            get
            {
                ListViewGroupCollection val;
                val = base.Groups;
                return val;
            }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public new ColumnHeaderStyle HeaderStyle
        {
            get
            {
                ColumnHeaderStyle val;
                val = base.HeaderStyle;
                return val;
            }
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public new bool HideSelection
        {
            get
            {
                bool val;
                val = base.HideSelection;
                return val;
            }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public new bool HotTracking
        {
            get
            {
                bool val;
                val = base.HotTracking;
                return val;
            }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public new bool HoverSelection
        {
            get
            {
                bool val;
                val = base.HoverSelection;
                return val;
            }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public new bool LabelEdit
        {
            get
            {
                bool val;
                val = base.LabelEdit;
                return val;
            }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public new bool LabelWrap
        {
            get
            {
                bool val;
                val = base.LabelWrap;
                return val;
            }
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public new ImageList LargeImageList
        {
            get
            {
                ImageList val;
                val = base.LargeImageList;
                return val;
            }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public new bool MultiSelect
        {
            get
            {
                bool val;
                val = base.MultiSelect;
                return val;
            }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public new bool OwnerDraw
        {
            get
            {
                bool val;
                val = base.OwnerDraw;
                return val;
            }
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public new bool Scrollable
        {
            get
            {
                bool val;
                val = base.Scrollable;
                return val;
            }
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public new bool ShowGroups
        {
            get
            {
                bool val;
                val = base.ShowGroups;
                return val;
            }
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public new Size TileSize
        {
            get
            {
                Size val;
                val = base.TileSize;
                return val;
            }
        }
       
        [ReadOnly(true)]
        [Browsable(false)]
        public new View View
        {
            get
            {
                View val;
                val = base.View;
                return val;
            }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public new int VirtualListSize
        {
            get
            {
                int val;
                val = base.VirtualListSize;
                return val;
            }
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public new bool VirtualMode
        {
            get
            {
                bool val;
                val = base.VirtualMode;
                return val;
            }
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public new ImageList StateImageList
        {
            get
            {
                ImageList val;
                val = base.StateImageList;
                return val;
            }
        }
        #endregion

        /// <summary>
        /// Nothing needs to happen before initialization; the work waits for EndInit.
        /// </summary>
        public void BeginInit()
        {
        }

        /// <summary>
        /// Runs after the designer has applied all properties, so Width, Height, Font and
        /// SmallImageList hold their final values when the column is sized.
        /// </summary>
        public void EndInit()
        {
            this.AdjustColumnWidth();
        }

        /// <summary>
        /// Row height is taken as the larger of the font height and the small image height. If the
        /// number of items is at least Height / rowHeight, the list is assumed to scroll
        /// vertically. Example: Height 100 with 16-pixel rows gives 6 visible rows, so 6 items set
        /// the column to Width − 21 and 5 items set it to Width − 4. If both heights are 0, or
        /// Width is not above the margin, the column keeps its width.
        /// </summary>
        public void AdjustColumnWidth()
        {
            int viewWidth;
            int tempItemSize;
            int fontHeight;
            int imageHeight;
            int itemCount;

            viewWidth = this.Width;
            fontHeight = 0;
            imageHeight = 0;
            tempItemSize = 0;

            if (this.Font != null)
            {
                fontHeight = this.Font.Height;
            }
            if (this.SmallImageList != null)
            {
                imageHeight = Int32.Parse(this.SmallImageList.ImageSize.Height.ToString());
            }
            if (fontHeight >= imageHeight)
            {
                tempItemSize = fontHeight;
            }
            else
            {
                tempItemSize = imageHeight;
            }
            itemCount = this.Items.Count;
            if (tempItemSize > 0)
            {
                // Integer division rounds down, so a last row that is only partly visible does not
                // count as fitting.
                if (itemCount >= (this.Height / tempItemSize))
                {
                    // leave room for the vertical scroll bar and the focus rectangle
                    if (viewWidth > 21 && this.Columns.Count > 0)
                    {
                        this.Columns[0].Width = viewWidth - 21;
                        return;
                    }
                }
                else
                {
                    // leave room for the focus rectangle
                    if (viewWidth > 4 && this.Columns.Count > 0)
                    {
                        this.Columns[0].Width = viewWidth - 4;
                    }
                }
            }
        }

        /// <summary>
        /// Forgets the remembered row, so the next time SetItemSelection finds nothing selected it
        /// picks the first row.
        /// </summary>
        public void ResetAllSelections()
        {
            curSelectedIndex = -1;
        }

        /// <summary>
        /// The column is resized before base raises SizeChanged, so handlers of that event already
        /// see the new column width.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            AdjustColumnWidth();
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Acts only when the list has rows and none is selected. Selecting a row here raises
        /// SelectedIndexChanged, which stores that row back into curSelectedIndex. If the
        /// remembered index is past the end because the list shrank, no row is selected.
        /// </summary>
        private void SetItemSelection()
        {
            if (this.Items.Count > 0)
            {
                if (this.SelectedIndices.Count == 0)
                {
                    if (curSelectedIndex < 0)
                    {
                        this.Items[0].Selected = true;
                    }
                    else if (curSelectedIndex <= this.Items.Count - 1)
                    {
                        this.Items[curSelectedIndex].Selected = true;
                    }
                }               
            }
        }
        /// <summary>
        /// If the click left no row selected, the remembered row is selected again.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            SetItemSelection();
        }

        /// <summary>
        /// The stored index is overwritten only when a row is selected. A brief empty selection
        /// therefore keeps the last row for SetItemSelection to restore. Emptying the list resets
        /// the index to -1.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (this.SelectedIndices.Count > 0)
            {
                curSelectedIndex = this.SelectedIndices[0];
            }
            if (this.Items.Count == 0)
            {
                curSelectedIndex = -1;
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            SetItemSelection();
        }

        /// <summary>
        /// Leaving the control with nothing selected also restores a row, and because HideSelection
        /// is false that row stays visible while focus is elsewhere.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            SetItemSelection();
        }
    }
}
