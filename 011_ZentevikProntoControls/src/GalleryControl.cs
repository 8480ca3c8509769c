/*
 * Shows a scrolling grid of gallery objects by reusing a fixed set of GalleryItemControl children.
 * The resize handler builds one control per visible grid cell. ShowGalleryItems then fills those
 * cells row by row, starting at position StartIndex and following the display order in sortedlist,
 * and hides the cells past the last item. Callers pass in the objects, the order list, the first
 * position and the selection through the public ShowGalleryItems. StartIndex and the vertical
 * scroll bar mirror each other and both stay on row starts. The selection is a position in
 * sortedlist; keys and item focus change it and SelectionChanged reports it, while drag, drop and
 * Delete activity on the cells is re-raised with the gallery as sender.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Zentevik.Pronto.Controls
{
    /// <!-- #Region Description --> 
    /// <summary>
    ///   Gallery control used in Content Editor
    /// </summary>
    /// <!-- #EndRegion --> 
    public partial class GalleryControl : UserControl
    {
        #region Constants

        /// <summary>
        /// Pixels added above each row of cells in the resize layout; HORIZONTALGUTTER is the space
        /// between columns and also feeds the column count in NumItemsPerRow.
        /// </summary>
        private static readonly int VERTICALGUTTER = 5;
        private static readonly int HORIZONTALGUTTER = 15;
        /// <summary>
        /// Win32 message ids for key presses without and with Alt; ProcessCmdKey only handles its
        /// shortcuts for these messages.
        /// </summary>
        private static readonly int WM_KEYDOWN = 0x100;
        private static readonly int WM_SYSKEYDOWN = 0x0104;
        /// <summary>
        /// PageUp and PageDown move by one tenth of the item count, so about ten presses cross the
        /// list, but never by less than one screen of cells.
        /// </summary>
        private static readonly int MAXPAGEUPDOWN = 10;

        #endregion

        #region Declarations

        /// <summary>
        /// Backing delegates for the custom event accessors further down; each is null until a
        /// handler subscribes, which is why every raise checks for null first.
        /// </summary>
        private EventHandler<GalleryEventArgs> selectionChanged;
        private EventHandler<GalleryEventArgs> startIndexChange;
        private EventHandler<GalleryItemDragEventArgs> galleryItemDragged;
        private EventHandler<GiveFeedbackEventArgs> galleryItemGiveFeedback;
        private EventHandler<QueryContinueDragEventArgs> galleryItemQueryContinueDrag;
        private EventHandler<DragEventArgs> galleryItmDragOver;
        private EventHandler<DragEventArgs> galleryItmDragDrop;
        private EventHandler<EventArgs> galleryItemDelete;
        /// <summary>
        /// Position in sortedlist shown by the first cell, kept at a row start; written through
        /// StartIndex, except in the scroll bar handler, which sets it directly.
        /// </summary>
        private int startindex;
        /// <summary>
        /// Objects to display, indexed by the values stored in sortedlist; null after Reset.
        /// </summary>
        private Collection<IGalleryObject> galleryobjects;
        /// <summary>
        /// Display order: entry p is the index into galleryobjects for the p-th shown position, so
        /// it must have at least ItemCount entries.
        /// </summary>
        private Collection<int> sortedlist;
        /// <summary>
        /// Selected position in sortedlist, not an index into galleryobjects; -1 means no
        /// selection, and SelectionIndex does the translation.
        /// </summary>
        private int selectioninsortedlist = -1;
        /// <summary>
        /// Mirror of vScrollBar.Maximum, the last slot of the last row; it starts at -1 so that the
        /// first assignment always reaches the scroll bar.
        /// </summary>
        private int scrollbarmaxsize = -1;
        /// <summary>
        /// Request to focus the selected cell on the next refresh; ShowGalleryItems flips it each
        /// time it moves focus.
        /// </summary>
        private bool shiftfocus;
        private bool showcontrols = true;
        /// <summary>
        /// Cell that last gained focus; GalleryItemDragDrop starts drags from it.
        /// </summary>
        private GalleryItemControl draggedControl = null;
        /// <summary>
        /// One tooltip component shared by all cells; each refresh rebinds its text to the object
        /// each cell now shows.
        /// </summary>
        ToolTip ttp = new ToolTip();

        #endregion

        #region Constructor

        /// <!-- #Region Description --> 
        /// <summary>
        ///   default constructor 
        ///   <para>
        ///     Double Buffering will be used to reduce flicker during drawing 
        ///   </para>
        /// </summary>
        /// <!-- #EndRegion --> 
        public GalleryControl()
        {
            this.InitializeComponent();
            // Double buffering cuts flicker from the Invalidate and Update pairs that every
            // refresh issues.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.UpdateStyles();
            this.galleryPanel.Click += new EventHandler(this.galleryPanel_Click);
            // Wheel input arrives on the panel, so wheel scrolling is handled there rather than on
            // the user control.
            this.galleryPanel.MouseWheel +=new MouseEventHandler(galleryPanel_MouseWheel);
        }

        #endregion
        /// <!-- #Region Description --> 
        /// <summary>
        ///   Select the gallery panel and refresh the shown items
        /// </summary>
        /// <!-- #EndRegion --> 
        private void galleryPanel_Click(object sender, EventArgs e)
        {
            // Moving focus into the panel first makes ContainsFocus true, so the refresh below
            // also puts focus on the selected cell.
            this.galleryPanel.Select();
            this.ShowGalleryItems();
        }

        #region Method

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Reset the control which clears up all the gallery items in it.
        /// </summary>
        /// <!-- #EndRegion --> 
        public void Reset()
        {
            this.galleryobjects = null;
            this.sortedlist = null;
            GalleryItemControl galItm = null;
            // i is the child count taken before the loop starts; the loop only hides and unbinds
            // the cells and removes none of them.
            for (int i = this.galleryPanel.Controls.Count, j = 0; j < i; j++)
            {
                galItm = this.galleryPanel.Controls[j] as GalleryItemControl;
                if (galItm != null)
                {
                    galItm.MyGalleryObject = null;
                    galItm.SortedListIndex = -1;
                    galItm.Checked = false;
                    galItm.Hide();
                }
            }
            // Resets the scroll range and sets the step sizes to the current column count, then
            // hides the bar.
            this.ScrollBarMaximumSize = 100; 
            this.vScrollBar.Minimum = 0;
            this.vScrollBar.SmallChange = this.NumItemsPerRow;
            this.vScrollBar.LargeChange = this.NumItemsPerRow;
            this.vScrollBar.Hide();
            // The StartIndex setter clamps negative values to 0, so this scrolls to the top; with
            // galleryobjects null, any refresh it triggers returns at once.
            this.StartIndex = -1; 
            // Clearing the selection raises SelectionChanged with -1 if an item was selected.
            this.SortedListIndex = -1;
            this.Invalidate();
            this.Update();
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   UCContentMgrGallery calls this method to get the object collection and decides how many
        ///   Items to display and its orders
        /// </summary>
        /// <!-- #EndRegion --> 
        public void ShowGalleryItems(Collection<IGalleryObject> objectcollection, Collection<int> displaycollection, int startIndex, int selectedIndex, bool focus)
        {
            // A null or empty collection is treated as a reset rather than stored.
            if (objectcollection == null || objectcollection.Count == 0)
            {
                this.Reset();
                return;
            }
            this.galleryobjects = objectcollection;
            // Both collections are kept by reference, so later changes to them show on the next
            // refresh.
            this.sortedlist = displaycollection;

            this.SortedListIndex = selectedIndex;
            this.shiftfocus = focus;

            // The scroll maximum is the last slot of the last row, counting a partial row as full:
            // with 5 per row, 23 items give (4 + 1) * 5 - 1 = 24, 20 items give 19, and 5 or fewer
            // give 0.
            if (this.ItemCount > NumItemsPerRow)
            {
                if ((this.ItemCount % this.NumItemsPerRow) != 0)
                {
                    this.ScrollBarMaximumSize = ((this.ItemCount / this.NumItemsPerRow) + 1) * this.NumItemsPerRow - 1;
                }
                else
                {
                    this.ScrollBarMaximumSize = ((this.ItemCount / this.NumItemsPerRow) * this.NumItemsPerRow) - 1;
                }
            }
            else
            {
                this.ScrollBarMaximumSize = 0;
            }

            // The bar is shown once the item slots reach the number of cells; with 15 cells and 5
            // per row, 15 items give a maximum of 14 and already show the bar.
            if (this.ScrollBarMaximumSize >= this.GalleryItemControlCount - 1)
            {
                this.vScrollBar.Show();
            }
            else
            {
                this.vScrollBar.Hide();
            }

            // Rounds the requested start down to the start of its row: 13 with 5 per row becomes
            // 10.
            startIndex = ((startIndex % NumItemsPerRow) > 0 ? startIndex - (startIndex % NumItemsPerRow) : startIndex);
            // If the start does not change, the StartIndex setter would do nothing, so the cells
            // are refreshed here to show the new collections and selection.
            if (this.StartIndex == startIndex)
            {
                this.ShowGalleryItems();
            }
            else
            {
                this.StartIndex = startIndex;
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Start a drag and drop operation from the focused gallery item
        /// </summary>
        /// <!-- #EndRegion --> 
        public DragDropEffects GalleryItemDragDrop(Object galleryObject, DragDropEffects dde)
        {
            // Uses the cell that last received focus as the drag source and returns the effect the
            // drop target reported; draggedControl is only set by galleryItemControl_FocusChanged.
            return this.draggedControl.DoDragDrop(galleryObject, dde);
        }

        #endregion

        #region Response Methods
        /// <!-- #Region Description --> 
        /// <summary>
        ///   Helper to show the object gallery in Content Mgr.
        /// </summary>
        /// <!-- #EndRegion --> 
        private void ShowGalleryItems()
        {
            // Nothing is shown until both collections are set, for example before the first call
            // to the public ShowGalleryItems or after Reset.
            if (this.galleryobjects == null || this.sortedlist == null)
            {
                return;
            }
            if (this.ItemCount <= 0)
            {
                return;
            }
            GalleryItemControl galItm = null;
            int totalControls = this.galleryPanel.Controls.Count;
            int start = this.StartIndex;
            // Children are visited in the order the resize handler added them, row by row from
            // left to right, so consecutive positions fill the grid in reading order.
            for (int i = 0; i < totalControls; i++)
			{
                galItm = this.galleryPanel.Controls[i] as GalleryItemControl;
                if (galItm != null)
                {
                    if (start < this.ItemCount)
                    {
                        // start is the display position; sortedlist turns it into the index of the
                        // object to show.
                        int index = this.sortedlist[start];

                        galItm.Show();
                        galItm.MyGalleryObject = this.galleryobjects[index];
                        galItm.SortedListIndex = start;
                        ttp.SetToolTip(galItm, galItm.MyGalleryObject.ToolTipText);

                        // Only the cell at the selected position is checked; every other visible
                        // cell is unchecked, which also clears any check set by the focus handler.
                        if (start == this.SortedListIndex)
                        {
                            galItm.Checked = true;
                            // Focus follows the selection only when focus is already inside the
                            // gallery or a focus shift was requested. Flipping shiftfocus uses up
                            // a pending request, while a move made without one leaves a request
                            // pending for the next refresh.
                            if (this.galleryPanel.ContainsFocus || this.vScrollBar.ContainsFocus || this.shiftfocus)
                            {
                                galItm.Focus(); 
                                this.shiftfocus = !this.shiftfocus;
                            }
                        }
                        else
                        {
                            galItm.Checked = false;
                        }
                        start++;
                    }
                    else
                    {
                        // Cells past the last item are unbound and hidden, and their
                        // SortedListIndex of -1 makes the focus handler ignore them as a
                        // selection.
                        galItm.MyGalleryObject = null;
                        galItm.SortedListIndex = -1;
                        galItm.Checked = false;
                        galItm.Hide();
                    }
                }
            }
            this.Invalidate();
            this.Update();
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Show visible focus for Gallery Control
        /// </summary>
        /// <!-- #EndRegion --> 
        private void GalleryControl_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            Rectangle rect = this.ClientRectangle;
            // Inflate pulls the frame 1 pixel in, and width and height lose one more pixel because
            // DrawRectangle draws its right and bottom edges at x + width and y + height; a 613 by
            // 239 client area gives a 610 by 236 rectangle at (1, 1).
            rect.Inflate(-1, -1);
            rect.Width = rect.Width - 1;
            rect.Height = rect.Height - 1;
            e.Graphics.DrawRectangle(Pens.LightSteelBlue, rect);
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Show the Gallery items based on the startIndex
        /// </summary>
        /// <!-- #EndRegion --> 
        private void vScrollBar_ValueChanged(object sender, EventArgs e)
        {
            // Turns the scroll value into a row start: a value of 13 with 5 per row gives 10.
            int startIndex = this.vScrollBar.Value / this.NumItemsPerRow * this.NumItemsPerRow;
            // When the StartIndex setter has just moved the bar to a row start, startindex already
            // holds this value, so this handler does not refresh or raise the event a second time.
            if (startIndex != this.startindex)
            {
                // The field is written directly, skipping the setter's clamp and bar update, since
                // the bar already holds this value.
                this.startindex = startIndex;
                if (this.startIndexChange != null)
                {
                    this.startIndexChange(this, new GalleryEventArgs(this.startindex));
                }
                this.ShowGalleryItems();
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Handle the Drag Over Event from GalleryItemControl
        /// </summary>
        /// <!-- #EndRegion --> 
        private void galItem_DragOver(object sender, DragEventArgs e)
        {
            if (this.galleryItmDragOver != null)
            {
                this.galleryItmDragOver(this, e);
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Handle the Drag Drop Event from GalleryItemControl
        /// </summary>
        /// <!-- #EndRegion --> 
        private void galItem_DragDrop(object sender, DragEventArgs e)
        {
            if (this.galleryItmDragDrop != null)
            {
                this.galleryItmDragDrop(this, e);
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Handle the Dragged Event from GalleryItemControl
        /// </summary>
        /// <!-- #EndRegion --> 
        private void galItem_GalleryItemDragged(object sender, GalleryItemDragEventArgs e)
        {
            if (this.galleryItemDragged != null)
            {
                // Re-raised with new arguments that carry the same gallery object, with the
                // gallery as sender.
                this.galleryItemDragged(this, new GalleryItemDragEventArgs(e.galleryObject)); 
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Handle the Query Continue Drag Event from GalleryItemControl
        /// </summary>
        /// <!-- #EndRegion --> 
        private void galItem_GalleryItemQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (this.galleryItemQueryContinueDrag != null)
            {
                this.galleryItemQueryContinueDrag(this, e);
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Handel the Give Feed back Event from the GalleryItemControl
        /// </summary>
        /// <!-- #EndRegion --> 
        private void galItem_GalleryItemGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (this.galleryItemGiveFeedback != null) 
            {
                this.galleryItemGiveFeedback(this, e);
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Remember the focused item as drag source and make it the selection
        /// </summary>
        /// <!-- #EndRegion --> 
        private void galleryItemControl_FocusChanged(object sender, EventArgs e)
        {
            // Records the newly focused cell as the drag source and checks it; its position
            // becomes the selection only if the cell shows an object, since hidden cells carry -1.
            this.draggedControl = sender as GalleryItemControl;
            this.draggedControl.Checked = true;
            if (this.draggedControl.SortedListIndex >= 0)
            {
                this.SortedListIndex = this.draggedControl.SortedListIndex;
            }
        }

        #endregion

        #region overridden methods
        /// <!-- #Region Description --> 
        /// <summary>
        ///   Process Ctrl+Home and Ctrl+End keys.
        ///   <para>We need to track those special cases and act accordingly. </para>
        /// </summary>
        /// <!-- #EndRegion --> 
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Only key-down messages are handled here. keyData includes the modifiers, so only
            // exactly Ctrl+Home and Ctrl+End match, and not the same keys with Shift added.
            if (msg.Msg == WM_KEYDOWN || msg.Msg == WM_SYSKEYDOWN)
            {
                Keys keyCode = keyData;
                switch (keyCode)
                {
                    case Keys.Control | Keys.Home:
                        this.SortedListIndex = 0;
                        // If the view is already at the top, the setter would not refresh, so the
                        // cells are redrawn directly to show the moved selection.
                        if (this.StartIndex != 0)
                        {
                            this.StartIndex = 0;
                        }
                        else
                        {
                            this.ShowGalleryItems();
                        }
                        return true;
                    // Selects the last item and scrolls so the last row is at the top: with a
                    // maximum of 24 and 5 per row, StartIndex becomes 24 - 5 + 1 = 20. Returning
                    // true marks the key as handled.
                    case Keys.Control | Keys.End:
                        this.SortedListIndex = this.ItemCount - 1;
                        if (this.StartIndex == this.ScrollBarMaximumSize - this.NumItemsPerRow +1)
                        {
                            this.ShowGalleryItems();
                            return true;
                        }
                        this.StartIndex = this.ScrollBarMaximumSize - this.NumItemsPerRow + 1;
                        return true; 
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion

        #region Gallery KeyDown

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Handle the KeyDown event of the gallery items
        ///   (arrow keys, Home, End, PageUp, PageDown and Delete)
        /// </summary>
        /// <!-- #EndRegion --> 
        private void galleryItemControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Keyboard navigation works on positions in sortedlist; each branch either moves
            // SortedListIndex and refreshes, or sets StartIndex, whose setter refreshes when the
            // bar has to move.
            if (e.KeyData == Keys.Down)
            {
                // A selection already in the last row stays where it is, and the view only scrolls
                // to bring that row to the top; Max - n + 1 is the first position of the last row,
                // for example 20 with a maximum of 24 and 5 per row.
                if (this.SortedListIndex >= this.scrollbarmaxsize - this.NumItemsPerRow + 1)
                {
                    // A maximum of 0 means everything fits in one row, where the formula would
                    // give 1 - n, so no scrolling is done.
                    if (this.scrollbarmaxsize != 0)
                    {
                        this.StartIndex = this.scrollbarmaxsize - this.NumItemsPerRow + 1;
                    }
                    return; 
                }
                else
                {
                    // Moves one row down, or selects the last item when the row below is shorter:
                    // with 23 items and 5 per row, 17 goes to 22 and 19 also ends at 22.
                    int next = this.SortedListIndex + this.NumItemsPerRow;
                    if (next < this.ItemCount)
                    {
                        this.SortedListIndex = next;
                    }
                    else
                    {
                        if (this.SortedListIndex > this.ScrollBarMaximumSize)
                        {
                            return;
                        }
                        this.SortedListIndex = this.ItemCount - 1;
                    }
                    // When the selection falls below the visible cells, the view scrolls so the
                    // row above the selection's row is on top: with 15 cells and 5 per row, moving
                    // from 12 to 17 in a view starting at 0 sets StartIndex to (3 - 1) * 5 = 10.
                    if (this.SortedListIndex >= this.StartIndex + this.GalleryItemControlCount)
                    {
                        this.StartIndex = (this.SortedListIndex / this.NumItemsPerRow - 1) * this.NumItemsPerRow;
                        return;
                    }
                    if (this.SortedListIndex < this.StartIndex)
                    {
                        this.StartIndex = (this.SortedListIndex / this.NumItemsPerRow - 1) * this.NumItemsPerRow;
                        return;
                    }
                        // The selection is still inside the visible cells, so only the check marks
                        // and focus need redrawing.
                        this.ShowGalleryItems();
                        return;
                    }
                }
            if (e.KeyData == Keys.Up)
            {
                // Moves one row up when there is a row above; in the first row the selection
                // stays, but the check below still scrolls if the selection lies off screen.
                if (this.SortedListIndex - this.NumItemsPerRow >= 0)
                {
                    this.SortedListIndex = this.SortedListIndex - this.NumItemsPerRow;
                    this.ShowGalleryItems();
                }

                // When the selection is outside the visible cells, the view scrolls so the
                // selection's row is on top: 12 with 5 per row gives 10.
                if ((this.SortedListIndex < this.StartIndex) ||
                    (this.SortedListIndex > this.StartIndex + this.GalleryItemControlCount))
                {
                    this.StartIndex = (this.SortedListIndex / this.NumItemsPerRow * this.NumItemsPerRow);
                }
                return;
            }
            if (e.KeyData == Keys.Left)
            {
                // Moves one item back, stopping at position 0; the view scrolls the same way as
                // for the Up key.
                if (this.SortedListIndex - 1 >= 0)
                {
                    this.SortedListIndex = this.SortedListIndex - 1;
                    this.ShowGalleryItems();
                }

                if ((this.SortedListIndex < this.StartIndex) ||
                    (this.SortedListIndex > this.StartIndex + this.GalleryItemControlCount))
                {
                    this.StartIndex = (this.SortedListIndex / this.NumItemsPerRow * this.NumItemsPerRow);
                }
                return;
            }
            if (e.KeyData == Keys.Right)
            {
                // On the last item, Right only scrolls the last row to the top, with the same
                // one-row guard as the Down key.
                if (this.SortedListIndex == this.ItemCount - 1)
                {
                    if (this.scrollbarmaxsize != 0)
                    {
                        this.StartIndex = this.scrollbarmaxsize - this.NumItemsPerRow + 1;
                    }
                    return;
                }
                else if (this.SortedListIndex + 1 < this.ItemCount)
                {
                    this.SortedListIndex = this.SortedListIndex + 1;
                    this.ShowGalleryItems();
                }

                // Moving past the bottom cell scrolls so the selection's row is second from the
                // top: with 15 cells and 5 per row, going from 14 to 15 sets StartIndex to (3 - 1)
                // * 5 = 10.
                if ((this.SortedListIndex < this.StartIndex) ||
                    (this.SortedListIndex >= this.StartIndex + this.GalleryItemControlCount))
                {
                    this.StartIndex = (this.SortedListIndex / this.NumItemsPerRow - 1) * this.NumItemsPerRow;
                }
                return;
                }
            // Home and End move only within the visible cells; Ctrl+Home and Ctrl+End in
            // ProcessCmdKey cover the whole list.
            if (e.KeyData == Keys.Home)
            {
                this.SortedListIndex = this.StartIndex;
                this.ShowGalleryItems();
                return;
            }
            if (e.KeyData == Keys.End)
            {
                // End picks the last visible cell, or the last item when the cells reach past it:
                // with StartIndex 10, 15 cells and 23 items, 10 + 14 = 24 is not below 23, so 22
                // is selected.
                if (this.StartIndex + this.GalleryItemControlCount - 1 < this.ItemCount)
                {
                    this.SortedListIndex = this.StartIndex + this.GalleryItemControlCount - 1;
                }
                else
                {
                    this.SortedListIndex = this.ItemCount - 1;
                }
                this.ShowGalleryItems();
                return; 
            }
            if (e.KeyData == Keys.PageUp)
            {
                // PageUp jumps by a tenth of the items but at least one screen of cells; near the
                // top it goes to position 0.
                int pagesize = this.ItemCount / GalleryControl.MAXPAGEUPDOWN;
                if (pagesize < this.GalleryItemControlCount) pagesize = this.GalleryItemControlCount;

                if (this.StartIndex - pagesize <= 0)
                {
                    this.StartIndex = 0;
                    this.SortedListIndex = 0;
                    this.ShowGalleryItems();
                    return;
                }
                else
                {
                    // Moves the selection back by the page size, down to its row start, and puts
                    // that row on top: 200 items and 15 cells give a page of 20, so with 5 per row
                    // selection 57 becomes 37 - 2 = 35, which is also the new StartIndex.
                    pagesize = this.SortedListIndex - pagesize;
                    pagesize = pagesize - (pagesize % this.NumItemsPerRow);
                    this.SortedListIndex = pagesize;
                    this.StartIndex = this.SortedListIndex;
                    return;
                }
            }
            if (e.KeyData == Keys.PageDown)
            {
                // With fewer than ten items the page size is 0, and PageDown simply selects the
                // last item.
                int pagesize = this.ItemCount / GalleryControl.MAXPAGEUPDOWN;
                if (pagesize > 0)
                {
                    // A page smaller than the cells becomes two screens of cells.
                    if (pagesize < this.GalleryItemControlCount) pagesize = this.GalleryItemControlCount * 2;
                    // If the jump would land in the last row or beyond, the last item is selected
                    // and the last row is scrolled to the top.
                    if (this.SortedListIndex + pagesize > ( this.ScrollBarMaximumSize - this.NumItemsPerRow))
                    {
                        this.SortedListIndex = this.ItemCount - 1; 
                        this.StartIndex = this.ScrollBarMaximumSize - this.NumItemsPerRow + 1;
                        return; 
                    }
                    else
                    {
                        pagesize = pagesize + this.SortedListIndex;
                        // Rounds the target up to the end of its row, selects the last item of
                        // that row and scrolls so that row is the bottom of the visible cells: 200
                        // items, 15 cells and 5 per row give a page of 20, so from selection 32
                        // the target 52 becomes 55, the selection becomes 54 and StartIndex
                        // becomes 55 - 15 = 40.
                        pagesize = pagesize + (this.NumItemsPerRow - (pagesize % this.NumItemsPerRow));
                        this.SortedListIndex = pagesize - 1;
                        this.StartIndex = pagesize - this.GalleryItemControlCount;
                        return;
                    }
                }
                else
                {
                    this.SortedListIndex = this.ItemCount - 1;
                    this.ShowGalleryItems();
                    return;
                }
            }
            // Delete is only reported: the subscriber decides what to remove, for example by
            // reading SelectionIndex, and the gallery itself changes no state.
            if (e.KeyData == Keys.Delete && this.galleryItemDelete != null)
            {
                EventArgs args = new EventArgs();
                this.galleryItemDelete(this, args); 
            }
        }

        #endregion

        #region Events

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Determines the index of the Content Item that has been selected
        /// </summary>
        /// <!-- #EndRegion --> 
        public event EventHandler<GalleryEventArgs> SelectionChanged
        {
            // Each accessor is marked Synchronized, so adding and removing handlers lock on this
            // instance, while raising the event reads the field without that lock; the arguments
            // carry the position in sortedlist, not the object index.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.selectionChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.selectionChanged -= value;
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Fired when the start index change
        /// </summary>
        /// <!-- #EndRegion --> 
        public event EventHandler<GalleryEventArgs> StartIndexChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.startIndexChange += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.startIndexChange -= value;
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Fired when a gallery item is dragged
        /// </summary>
        /// <!-- #EndRegion --> 
        public event EventHandler<GalleryItemDragEventArgs> GalleryItemDragged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.galleryItemDragged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.galleryItemDragged -= value;
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Fired when a dragged gallery item gives feedback
        /// </summary>
        /// <!-- #EndRegion --> 
        public event EventHandler<GiveFeedbackEventArgs> GalleryItemGiveFeedBack
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.galleryItemGiveFeedback += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.galleryItemGiveFeedback -= value;
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Fired when a gallery item drag asks whether to continue
        /// </summary>
        /// <!-- #EndRegion --> 
        public event EventHandler<QueryContinueDragEventArgs> GalleryItemQueryContinueDrag
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.galleryItemQueryContinueDrag += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.galleryItemQueryContinueDrag -= value;
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Fired when something is dragged over a gallery item
        /// </summary>
        /// <!-- #EndRegion --> 
        public event EventHandler<DragEventArgs> GalleryItmDragOver
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.galleryItmDragOver += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.galleryItmDragOver -= value;
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Fired when something is dropped on a gallery item
        /// </summary>
        /// <!-- #EndRegion --> 
        public event EventHandler<DragEventArgs> GalleryItmDragDrop
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.galleryItmDragDrop += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.galleryItmDragDrop -= value;
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Fired when the Delete key is pressed on a gallery item
        /// </summary>
        /// <!-- #EndRegion --> 
        public event EventHandler<EventArgs> GalleryItemDelete
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.galleryItemDelete += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.galleryItemDelete -= value;
            }
        }

        #endregion

        #region Properties

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Scroll Bar Max value which depends on Items/Row and number of Items
        /// </summary>
        /// <!-- #EndRegion --> 
        public int ScrollBarMaximumSize
        {
            get
            {
                return this.scrollbarmaxsize;
            }
            set
            {
                // vScrollBar.Maximum is only written when the value changes. With LargeChange
                // equal to the column count, the highest value a user can scroll to is Maximum -
                // LargeChange + 1, the first position of the last row.
                if (this.scrollbarmaxsize != value)
                {
                    this.scrollbarmaxsize = value;
                    this.vScrollBar.Maximum = value;
                }
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   read-only property for number of items per row
        ///   This property is based on the size 
        /// </summary>
        /// <!-- #EndRegion --> 
        public int NumItemsPerRow
        {
            get
            {
                // Counts the columns that fit across the panel width minus the system scroll bar
                // width: first whole cells of item width plus gutter, then one more if the space
                // left holds a last item without its trailing gutter. With an item width of 100
                // and 572 pixels, 572 / 115 = 4, and 3 * 115 + 7 + 200 = 552 is below 572, so
                // there are 5 columns.
                int count = this.galleryPanel.Width - SystemInformation.VerticalScrollBarWidth;
                int ret = count / (GalleryItemControl.ControlArea.Width + HORIZONTALGUTTER);
                if (((ret - 1) * (GalleryItemControl.ControlArea.Width + HORIZONTALGUTTER) + HORIZONTALGUTTER / 2 + 2 * GalleryItemControl.ControlArea.Width) < count)
                {
                    ret++;
                }
                return ret;
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Return the number items to display
        /// </summary>
        /// <!-- #EndRegion --> 
        public int ItemCount
        {
            get
            {
                if (this.galleryobjects != null)
                {
                    return this.galleryobjects.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Return the controls over the Gallery Panel
        /// </summary>
        /// <!-- #EndRegion --> 
        public int GalleryItemControlCount
        {
            get
            {
                // Counts every child of the panel; the resize handler fills the panel only with
                // cells, rows times columns of them.
                return this.galleryPanel.Controls.Count; 
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        /// SelectionChanged event notifies and this identify the seleted index
        /// </summary>
        /// <!-- #EndRegion --> 
        public int SelectionIndex
        {
            get
            {
                // Translates the selected position into an index in the object collection; it
                // needs a selection of 0 or more and a set sortedlist.
                return this.sortedlist[this.selectioninsortedlist];
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   SortedlistIndex property for Gallery Lists
        /// </summary>
        /// <!-- #EndRegion --> 
        public int SortedListIndex
        {
            get
            {
                return this.selectioninsortedlist;
            }
            set
            {
                if (this.selectioninsortedlist != value)
                {
                    this.selectioninsortedlist = value;
                    // SelectionChanged is raised only on a real change, so setting the same
                    // position twice notifies once.
                    if (this.selectionChanged != null)
                        this.selectionChanged(this, new GalleryEventArgs(this.selectioninsortedlist));
                }
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   StartIndex property for Gallery Lists
        /// </summary>
        /// <!-- #EndRegion --> 
        public int StartIndex
        {
            get
            {
                return this.startindex;
            }
            set
            {
                if (this.startindex != value)
                {
                    // Clamps the value to the range from 0 to the first position of the last row,
                    // Maximum - columns + 1.
                    if (value < 0)
                    {
                        this.startindex = 0;
                    }
                    else if (value <= this.ScrollBarMaximumSize - this.NumItemsPerRow + 1)
                    {
                        this.startindex = value;
                    }
                    else
                    {
                        this.startindex = this.ScrollBarMaximumSize - this.NumItemsPerRow + 1;
                    }
                    // Moving the bar fires its ValueChanged handler, which finds startindex
                    // already at the row start and returns, and the refresh here then fills the
                    // cells; when the bar already holds the value, no refresh is done here.
                    if (this.startindex != this.vScrollBar.Value)
                    {
                        this.vScrollBar.Value = this.startindex;
                        this.ShowGalleryItems(); 
                    }
                    // Listeners get the clamped start, not the requested value.
                    if (this.startIndexChange != null)
                    {
                        this.startIndexChange(this, new GalleryEventArgs(this.startindex));
                    }
                }
            }
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Determines whether to show or Hide the controls
        /// </summary>
        /// <!-- #EndRegion --> 
        public bool ShowControls
        {
            get
            {
                return this.showcontrols;
            }
            set
            {
                if (this.showcontrols != value)
                {
                    this.showcontrols = value;
                    // Shows or hides both direct children, the panel and the scroll bar, which
                    // overrides the bar visibility chosen by ShowGalleryItems or Reset.
                    for (int i = 0; i < this.Controls.Count; i++)
                    {
                        this.Controls[i].Visible = this.showcontrols;
                    }
                }
            }
        }

        #endregion

        #region private methods
        private void galleryPanel_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A negative delta (wheel turned toward the user) scrolls one row down while the next
            // start stays below the maximum, and a positive delta scrolls one row up; with a
            // maximum of 24 and 5 per row, 15 can move to 20 but 20 stays.
            if (e.Delta < 0)
            {
                if (this.StartIndex + this.NumItemsPerRow < this.ScrollBarMaximumSize)
                {
                    this.StartIndex = this.StartIndex + this.NumItemsPerRow;
                }
            }
            else
            {
                if (this.StartIndex - this.NumItemsPerRow >= 0)
                {
                    this.StartIndex = this.StartIndex - this.NumItemsPerRow;
                }
            }
        }

        private void GalleryControl_Resize(object sender, EventArgs e)
        {
            //The logic to calculate the no of rows and columns is as below.
            //1. widthOfComponent (W), heightOfComponent(H) , indicate the space left for showing the thumbnials. They depend on the width and height of the gallery control 
            //and width of the vertical scroll. Horizontal scroll is nt being used.
            //2. Find N columns.  N = W / (Va + Vg)
            //        Va= Thumb nail width
            //        Vg= horizontal padding between each thumbnails
            //   Then adjust N based on remainder calculation. If W left after N columns is large enough, increment N by 1
            //3. R rows = H / (thumbnail height + vertical padding), rounded up
            this.galleryPanel.Height = this.Height-6;
            // Leaves a 3-pixel margin on each side and room for the scroll bar to the right of the
            // panel.
            this.galleryPanel.Width = this.Width - 6 - SystemInformation.VerticalScrollBarWidth;
            Control[] oldItems = new Control[this.galleryPanel.Controls.Count];
            this.galleryPanel.Controls.CopyTo(oldItems, 0);
            // The grid is rebuilt from scratch on every resize: old cells lose their tooltip and
            // are disposed, so the cell count always matches the new size.
            this.galleryPanel.Controls.Clear(); //at first clear the entire thing
            foreach (Control oldItem in oldItems)
            {
                ttp.SetToolTip(oldItem, null);
                oldItem.Dispose();
            }

            GalleryItemControl galItm = null;
            int galleryPanelColCount = this.NumItemsPerRow;
            // Rows are rounded up so a partly visible bottom row still gets cells; for example, a
            // 233-pixel panel with a 70-pixel cell and a 5-pixel gutter gives 233 / 75 = 3.1, so 4
            // rows.
            int galleryPanelRowCount = (int)Math.Ceiling((double)this.galleryPanel.Height / (GalleryItemControl.ControlArea.Height + GalleryControl.VERTICALGUTTER));
            int x = this.galleryPanel.Location.X;
            int y = this.galleryPanel.Location.Y;

            for (int i = 0; i < galleryPanelRowCount; i++) //loop on the galleryPanel's row count
            {
                y = y + VERTICALGUTTER;
                // Cell coordinates are inside the panel but start from the panel's own location
                // plus 5, so the first cell sits at (8, 8) for a panel at (3, 3).
                x = this.galleryPanel.Location.X + 5;
                for (int j = 0; j < galleryPanelColCount; j++) //loop on the galleryPanel's column count
                {
                    galItm = new GalleryItemControl();
                    galItm.ActiveBorderColor = System.Drawing.SystemColors.MenuHighlight;
                    galItm.AllowDrop = true;
                    galItm.Appearance = System.Windows.Forms.Appearance.Button;
                    galItm.FillColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
                    galItm.InactiveBorderColor = System.Drawing.SystemColors.InactiveBorder;
                    galItm.SortedListIndex = -1;
                    galItm.TabIndex = 1;
                    galItm.TabStop = true;
                    galItm.UseVisualStyleBackColor = true;
                    galItm.Location = new System.Drawing.Point(x, y);
                    // Each cell forwards keys, focus and drag activity to the gallery handlers
                    // above; cells are added in row order, which ShowGalleryItems relies on.
                    galItm.KeyDown += new KeyEventHandler(galleryItemControl_KeyDown);
                    galItm.FocusChanged += new EventHandler(galleryItemControl_FocusChanged);
                    galItm.GalleryItemDragged += new EventHandler<GalleryItemDragEventArgs>(galItem_GalleryItemDragged);
                    galItm.GalleryItemGiveFeedback += new EventHandler<GiveFeedbackEventArgs>(galItem_GalleryItemGiveFeedback);
                    galItm.GalleryItemQueryContinueDrag += new EventHandler<QueryContinueDragEventArgs>(galItem_GalleryItemQueryContinueDrag);
                    galItm.DragOver +=new DragEventHandler(galItem_DragOver);
                    galItm.DragDrop +=new DragEventHandler(galItem_DragDrop);
                    this.galleryPanel.Controls.Add(galItm);
                    x = x + HORIZONTALGUTTER;
                    x = x + GalleryItemControl.ControlArea.Width;
                }
                y = y + GalleryItemControl.ControlArea.Height;
            }
            this.vScrollBar.Location = new Point(this.galleryPanel.Location.X + this.galleryPanel.Width, this.galleryPanel.Location.Y);
            this.vScrollBar.Height = this.galleryPanel.Height;
            // One small or large step moves exactly one row, which keeps scroll values on row
            // starts.
            this.vScrollBar.SmallChange = galleryPanelColCount;
            this.vScrollBar.LargeChange = galleryPanelColCount;
            // Refills the new cells from the current start and selection.
            this.ShowGalleryItems();
        }
        #endregion
     }
}
