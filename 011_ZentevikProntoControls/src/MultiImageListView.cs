/*
 * Owner-draws a details list in which each row and each cell can show a bitmap from the view's
 * shared Icons collection, followed by its text. Rows and cells take their picture when ImageIndex
 * is set, by looking it up in Icons through the owning view. At that moment the item must already
 * be in a MultiImageListView and Icons must be filled, and later changes to Icons don't reach
 * pictures already taken. The DrawItem handler paints each row and then every
 * MultiImageListViewSubItem in it, so DrawSubItem stays empty. AdjustColumnWidth stretches the
 * last column over the remaining width on each resize, and mouse-up or mouse-leave reselect the
 * focused row when none is selected.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zentevik.Pronto.Controls
{
    public class MultiImageListView : ListView
    {
        #region Component designer generated code
        
        private IContainer components;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
        /// <summary>
        /// Shared bitmap list read by the ImageIndex setters. It starts out null, so no pictures
        /// appear until Icons is assigned.
        /// </summary>
        protected Collection<Bitmap> icons;
        public MultiImageListView()
        {
            InitializeComponent();

            // OwnerDraw is true so the handlers below paint the rows. Settings that are hidden by
            // getter-only properties further down are written through base.
            base.OwnerDraw = true;
            base.View = View.Details;
            FullRowSelect = true;
            GridLines = false;
            base.HeaderStyle = ColumnHeaderStyle.None;
            base.Scrollable = true;
            // Drawing to an off-screen buffer avoids flicker while rows are repainted.
            DoubleBuffered = true;

            DrawSubItem += new DrawListViewSubItemEventHandler(MultiImageListView_DrawSubItem);
            DrawItem += new DrawListViewItemEventHandler(MultiImageListView_DrawItem);
        }

        #region MultiImageListViewItem

#pragma warning disable 1591 // P2-445: missing comments for public/protected members
        /// <summary>
        /// A row that holds one bitmap picked from the owning view's Icons. The draw handler skips
        /// rows of other ListViewItem types.
        /// </summary>
        public class MultiImageListViewItem : ListViewItem
        {
#pragma warning restore 1591
            protected Bitmap image;
#pragma warning disable 1591 // P2-445: missing comments for public/protected members
            public MultiImageListViewItem()
            {
            }
            public MultiImageListViewItem(string text)
            {
                Text = text;
            }
#pragma warning restore 1591

            /// <summary>
            /// Set-only. It stores the bitmap Icons[value] rather than the index. The picture is
            /// cleared when value is negative, the item is not in a MultiImageListView, Icons is
            /// null, or value is past the end. Example: with 3 icons, value 3 fails because 3 &lt;
            /// 4, and the row is left without a picture. This hides ListViewItem.ImageIndex, so
            /// SmallImageList is not the source of this picture.
            /// </summary>
            public int ImageIndex
            {
                set
                {
                    image = null;
                    if (value < 0)
                        return;
                    MultiImageListView lv = ListView as MultiImageListView;
                    if (lv == null)
                        return;
                    if (lv.Icons == null)
                        return;
                    if (lv.Icons.Count < value + 1)
                        return;

                    image = lv.icons[value];
                }
            }
#pragma warning disable 1591 // P2-445: missing comments for public/protected members
            /// <summary>
            /// Background: when the view has focus, a selected row is filled with the highlight
            /// color, other rows get the normal background, and the focus rectangle routine runs.
            /// Without focus, a selected row is filled beige and other rows are not filled. The
            /// image is then drawn 2 pixels from the left edge and centered vertically, and the
            /// text follows the image.
            /// </summary>
            public void DoDraw(DrawListViewItemEventArgs e)
            {
                if (e.Item.ListView.ContainsFocus)
                {
                    if (e.Item.Selected)
                    {
                        e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                    }
                    else
                        e.DrawBackground();

                    e.DrawFocusRectangle();
                }
                else if (e.Item.Selected)
                    e.Graphics.FillRectangle(Brushes.Beige, e.Bounds); 

                if (image != null)
                {
                    // Example: bounds at Y 20 with height 18 and a 16-pixel image give top = 20 +
                    // 9 − 8 = 21, which leaves one pixel above and below the image.
                    int top = e.Bounds.Y + e.Bounds.Height / 2 - image.Height / 2;
                    e.Graphics.DrawImage(image, new Rectangle(e.Bounds.X + 2,top,image.Width,image.Height));
                }
                if (!string.IsNullOrEmpty(Text))
                {
                    int top = e.Bounds.Y + e.Bounds.Height / 2 - Font.Height / 2;
                    int left = e.Bounds.X + 2;
                    if (image != null)
                        left += image.Width;
                    // White text goes on the highlight fill. The beige unfocused case keeps the
                    // normal control text color.
                    if (e.Item.ListView.ContainsFocus && e.Item.Selected)
                    {
                        e.Graphics.DrawString(Text, Font, Brushes.White, left, top);
                    }
                    else
                        e.Graphics.DrawString(Text, Font, SystemBrushes.ControlText, left, top);
                }
            }
#pragma warning restore 1591
        }
#endregion
        #region MultiImageListViewSubItem
#pragma warning disable 1591 // P2-445: missing comments for public/protected members
        /// <summary>
        /// A cell that holds one bitmap. It reaches the view through its owner row, since a subitem
        /// has no reference to the view of its own.
        /// </summary>
        public class MultiImageListViewSubItem : ListViewItem.ListViewSubItem
        {
#pragma warning restore 1591
            protected Bitmap image;
            protected MultiImageListViewItem owner;

#pragma warning disable 1591 // P2-445: missing comments for public/protected members
            public MultiImageListViewSubItem(MultiImageListViewItem owner)
            {this.owner = owner;}
            public MultiImageListViewSubItem(MultiImageListViewItem owner, string text)
            {  
                this.owner = owner;
                Text = text;
            }
#pragma warning restore 1591
            /// <summary>
            /// Follows the same lookup and clearing rules as the row's ImageIndex but goes through
            /// owner, so owner must already be in a MultiImageListView.
            /// </summary>
            public int ImageIndex
            {
                set
                {
                    image = null;
                    if (value < 0)
                        return;
                    if(owner == null)
                        return;
                    MultiImageListView lv = owner.ListView as MultiImageListView;
                    if (lv == null)
                        return;
                    if (lv.Icons == null)
                        return;
                    if (lv.Icons.Count < value+1)
                        return;

                    image = lv.icons[value];
                }
            }

            //States the Invalidate method only causes the item itself to be redrawn, not the subitems
            //So I implemented this method for the MultiListSubItem but has left the one in the MultiListViewItem class
            //in case it was used previously.
            public void DoDraw(DrawListViewSubItemEventArgs e)
            {              
                if (image != null)
                {
                    int top = e.Bounds.Y + e.Bounds.Height / 2 - image.Height / 2;
                    e.Graphics.DrawImage(image, new Rectangle(e.Bounds.X + 2, top, image.Width, image.Height));
                }
                if (!string.IsNullOrEmpty(Text))
                {
                    int top = e.Bounds.Y + e.Bounds.Height / 2 - Font.Height / 2;
                    int left = e.Bounds.X + 2;
                    if (image != null)
                        left += image.Width;

                    if (e.Item.ListView.ContainsFocus && e.Item.Selected)
                    {
                        e.Graphics.DrawString(Text, Font, Brushes.White, left, top);
                    }
                    else
                        e.Graphics.DrawString(Text, Font, SystemBrushes.ControlText, left, top);
                }
            }
            /// <summary>
            /// This is the overload the row draw handler calls. The event bounds cover the whole
            /// row, so the position comes from this subitem's own Bounds. It paints no background,
            /// because the row's DoDraw has already filled it.
            /// </summary>
            public void DoDraw(DrawListViewItemEventArgs e)
            {
                if (image != null)
                {
                    int top = Bounds.Y + Bounds.Height / 2 - image.Height / 2;
                    e.Graphics.DrawImage(image, new Rectangle(Bounds.X + 2, top, image.Width, image.Height));
                }
                if (!string.IsNullOrEmpty(Text))
                {
                    int top = Bounds.Y + Bounds.Height / 2 - Font.Height / 2;
                    int left = Bounds.X + 2;
                    if (image != null)
                        left += image.Width;

                    if (e.Item.ListView.ContainsFocus && e.Item.Selected)
                    {
                        e.Graphics.DrawString(Text, Font, Brushes.White, left, top);
                    }
                    else
                        e.Graphics.DrawString(Text, Font, SystemBrushes.ControlText, left, top);
                }
            }
        }
        #endregion

        #region Access Members
#pragma warning disable 1591 // P2-445: missing comments for public/protected members
        /// <summary>
        /// These getters hide the base setters, as in the row settings, so the owner-drawn details
        /// layout can't be changed through this type. SmallImageList is hidden as well, so only
        /// ItemHeight creates or resizes it.
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public new ColumnHeaderStyle HeaderStyle
        { get { return base.HeaderStyle; } }

        [Browsable(false), ReadOnly(true)]
        public new bool OwnerDraw
        { get { return base.OwnerDraw; } }

        [Browsable(false), ReadOnly(true)]
        public new bool Scrollable
        { get { return base.Scrollable; } }

        [Browsable(false), ReadOnly(true)]
        public new View View
        { get { return base.View; } }

        [Browsable(false), ReadOnly(true)]
        public new ImageList SmallImageList
        { get { return base.SmallImageList; } }
#pragma warning restore 1591

        /// <summary>
        /// Replacing the collection does not update pictures already assigned; ImageIndex must be
        /// set again to pick from the new collection.
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public Collection<Bitmap> Icons
        {
            get {return icons;}
            set {icons = value;}
        }
        [Browsable(true)]
        public int ItemHeight
        {
            // Reading or writing creates an empty ImageList when none exists. Writing makes its
            // images value × value, and that image height sets the row height in details view and
            // is read by AdjustColumnWidth.
            get { if (base.SmallImageList == null) base.SmallImageList = new ImageList (); return base.SmallImageList.ImageSize.Height; }
            set { if (base.SmallImageList == null) base.SmallImageList = new ImageList(); base.SmallImageList.ImageSize = new Size(value, value); }
        }
        #endregion
        #region Extra Methods
        /// <summary>
        /// Sets the picture of row itemIndex by its index into Icons; the rules of
        /// MultiImageListViewItem.ImageIndex apply.
        /// </summary>
        public void SetItemImageAt(int itemIndex, int imageIndex)
        {
            if (Items.Count > 0 && Items[itemIndex] != null)
            {
                (Items[itemIndex] as MultiImageListViewItem).ImageIndex = imageIndex;
            }
        }
        /// <summary>
        /// SubItems[0] holds the row's own text, so the cells that can carry pictures start at
        /// index 1.
        /// </summary>
        public void SetSubItemImageAt(int itemIndex, int subItemIndex, int imageIndex)
        {
            if (Items.Count > 0 && Items[itemIndex].SubItems.Count > 0 && Items[itemIndex].SubItems[subItemIndex] != null)
            {
                (Items[itemIndex].SubItems[subItemIndex] as MultiImageListViewSubItem).ImageIndex = imageIndex;
            }
        }

        /// <summary>
        /// Works like IconListView.AdjustColumnWidth, except that every column but the last keeps
        /// its width and the last column takes what remains. Example: Width 200, columns of 50 and
        /// 60 before the last, and enough items to scroll give a last column of 200 − 110 − 21 =
        /// 69. With fewer items the last column gets 200 − 110 − 4 = 86.
        /// </summary>
        public  void AdjustColumnWidth()
        {
            int hScrollWidth;
            int viewWidth;
            int fontHeight;
            int imageHeight;
            int imageWidth;
            int tempItemSize;
            int itemCount;
            int totalWidth;
            int i;
            int j;
            hScrollWidth = SystemInformation.VerticalScrollBarWidth;
            viewWidth = this.Width;
            fontHeight = 0;
            imageHeight = 0;
            imageWidth = 0;
            tempItemSize = 0;
            totalWidth = 0;

            if (this.Font != null)
            {
                fontHeight = this.Font.Height;
            }
            if (this.SmallImageList != null)
            {
                imageHeight = this.SmallImageList.ImageSize.Height;
                imageWidth = this.SmallImageList.ImageSize.Width;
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
                // Same fit test: if there are at least Height divided by the larger of font and
                // image height items, a vertical scroll bar is expected.
                if (itemCount >= (this.Height / tempItemSize))
                {
                    if (viewWidth > hScrollWidth)
                    {
                        if (Columns.Count > 0)
                        {
                            for (i = 0; i < this.Columns.Count - 1; i++)
                            {
                                totalWidth = totalWidth + this.Columns[i].Width;
                            }
                            this.Columns[this.Columns.Count - 1].Width = viewWidth - totalWidth - 21;
                        }
                    }
                }
                else
                {
                    if (viewWidth > 4)
                    {
                        if (this.Columns.Count > 0)
                        {
                            for (j = 0; j < this.Columns.Count - 1; j++)
                            {
                                totalWidth = totalWidth + this.Columns[j].Width;
                            }
                            this.Columns[this.Columns.Count - 1].Width = viewWidth - totalWidth - 4;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empties the subitems of each row, then removes the rows themselves.
        /// </summary>
        public void ClearAll()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].SubItems.Clear();
            }
            Items.Clear();
        }
#pragma warning restore 1591
        #endregion
        /// <summary>
        /// Unlike IconListView, the columns are resized after base has raised SizeChanged.
        /// </summary>
        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            AdjustColumnWidth();
        }

        /// <summary>
        /// If the click left no row selected, the row that holds focus is selected again; with no
        /// focused row nothing changes.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (this.SelectedIndices.Count <= 0)
            {
                if (this.FocusedItem != null)
                    this.FocusedItem.Selected = true;
            }
        }

        /// <summary>
        /// Applies the same restore when the pointer leaves the control.
        /// </summary>
        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            if (this.SelectedIndices.Count <= 0)
            {
                if (this.FocusedItem != null)
                    this.FocusedItem.Selected = true;
            }
        }

        /// <summary>
        /// Only MultiImageListViewItem rows are painted. The row is drawn first so its background
        /// lies under the cells.
        /// </summary>
        void MultiImageListView_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            MultiImageListViewItem item = e.Item as MultiImageListViewItem;
            MultiImageListViewSubItem subitem = null;

            if (item == null)
                return;
            item.DoDraw(e);

            //We also need to draw the subitems when drawing a row.

            int subCount = item.SubItems.Count;
            // Cells of other subitem types are not drawn.
            for (int i = 1; i < subCount; i++) //start on 1 since first subitem is allways the Owner(ListViewItem) 
            {
                subitem = item.SubItems[i] as MultiImageListViewSubItem;
                if (subitem != null)
                    subitem.DoDraw(e);
            }
        }

        /// <summary>
        /// With OwnerDraw on and this handler doing nothing, cells appear only through the DrawItem
        /// handler, so they are painted once per row.
        /// </summary>
        void MultiImageListView_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            //We want all drawing to be handled in the DrawItem method so this one is empty.
        }
    }
}
