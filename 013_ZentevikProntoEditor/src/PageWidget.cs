/*
 * Keeps a flat list of child widgets in step with a page's items and paints them in that order.
 * The list is built once from the page's non-deleted items. After that it follows the page's
 * events: item-list changes insert, remove or move widgets, and attribute changes go to the
 * matching widget found by GetWidget. Each handler skips changes whose Initiator is this page
 * frame, repaints the affected areas through pageFrame.Invalidate and updates the frame's
 * selection. Dispose unhooks the same four events and disposes every child, and a separate cursor
 * steps diagonally to place new items.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
    public class PageWidget : CompositeWidget
    {
        private Page page;
        /// <summary>
        /// Cursor returned by GetNextItemInsertPosition; starts at (0,0) and is moved only by
        /// IncrementInsertPosition.
        /// </summary>
        private Point nextInsertPos;
        /// <summary>
        /// Set once Dispose(bool) has run, so a repeated call skips both the cleanup and the base
        /// call.
        /// </summary>
        private Boolean disposed;

        public PageWidget(PageFrame pageFrame, Page page)
            : base(pageFrame)
        {
            this.page = page;
            this.nextInsertPos = new Point(0, 0);

            // Widgets are built before the handlers are attached, and ConstructItemsWidgets clears
            // the list first, so the widget starts from the page's current items.
            ConstructItemsWidgets();
            page.ItemListChanged += new EventHandler<ItemListChangeEventArgs>(PageItemListChanged);

            page.MultipleItemAttributeChanged += new EventHandler<MultipleItemAttributeChangeEventArgs>(MultipleItemAttributeChanged);
            page.MultipleButtonAttributeChanged += new EventHandler<MultipleButtonAttributeChangeEventArgs>(MultipleButtonAttributeChanged);
            page.MultiplePanelAttributeChanged += new EventHandler<MultiplePanelAttributeChangeEventArgs>(MultiplePanelAttributeChanged);
        }

        #region Dispose Pattern Implementation

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // The try/finally makes base.Dispose run even if unhooking an event or disposing a
                // child throws.
                try
                {
                    // Removing a freshly created delegate works because delegates compare equal by
                    // target and method, so the handlers attached in the constructor are the ones
                    // detached.
                    if (disposing)
                    {
                        // free managed resources
                        page.ItemListChanged -= new EventHandler<ItemListChangeEventArgs>(PageItemListChanged);
                        page.MultipleItemAttributeChanged -= new EventHandler<MultipleItemAttributeChangeEventArgs>(MultipleItemAttributeChanged);
                        page.MultipleButtonAttributeChanged -= new EventHandler<MultipleButtonAttributeChangeEventArgs>(MultipleButtonAttributeChanged);
                        page.MultiplePanelAttributeChanged -= new EventHandler<MultiplePanelAttributeChangeEventArgs>(MultiplePanelAttributeChanged);

                        // Children belong to this widget and are disposed along with it.
                        for (int ix = 0; ix < this.widgets.Count; ix++)
                        {
                            this.widgets[ix].Dispose();
                        }
                    }

                    this.disposed = true;
                }
                finally
                {
                    // call Dispose on base class
                    base.Dispose(disposing);
                }
            }
        }

        #endregion

        public override WidgetType Type { get { return WidgetType.PageWidget;  } }
        public override Element DataElement { get { return this.page; } }

        /// <summary>
        /// Rebuilds the child list with one widget per non-deleted item, in the page's item order,
        /// which Draw uses as paint order. Items are read by index up to page.ItemCount from the
        /// collection returned by GetItems.
        /// </summary>
        private void ConstructItemsWidgets()
        {
            this.widgets.Clear();
            Collection<Item> items = page.GetItems();

            Widget newWidget = null;
            for (int i = 0; i < page.ItemCount; i++)
            {
                if (!items[i].Deleted)
                {
                    switch (items[i].ItemType)
                    {
                        case ItemType.Button:
                            newWidget = new ButtonWidget(pageFrame, items[i] as ButtonItem);
                            break;

                        case ItemType.Group:
                            newWidget = new GroupWidget(pageFrame, items[i] as GroupItem);
                            break;

                        case ItemType.Panel:
                            newWidget = new PanelWidget(pageFrame, items[i] as PanelItem);
                            break;

                        case ItemType.SystemItem:
                            newWidget = new SystemItemWidget(pageFrame, items[i] as SystemItem);
                            break;
                    }
                    if (newWidget != null)
                    {
                        this.widgets.Add(newWidget);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors one item-list change. Added or restored items gain widgets, deleted or removed
        /// items lose theirs, and a single reordered item is moved. The flags are tested
        /// independently, so more than one block can run for one event. Any exception is logged and
        /// swallowed, so the page's event raiser never sees it.
        /// </summary>
        private void PageItemListChanged(object sender, ItemListChangeEventArgs e)
        {
            try
            {
                // Changes made through this page frame are not handled here.
                if (e.Initiator == pageFrame)
                {
                    return;
                }

                Page changedPage = sender as Page;
                if (changedPage == null)
                {
                    return;
                }
                
                Widget newWidget = null;
                Item curItem = null;

                //	Insert new widget
                if (e.Added || e.Restored)
                {
                    // Items are visited in e.SelectionOrder, and each new widget goes in at its
                    // item's current index in the page, so the widget list keeps the page's order.
                    int curIndex = -1;
                    Collection<Widget> widgetToSelect = new Collection<Widget>();
                    // The repaint area starts as an empty Rectangle at the origin. Rectangle.Union
                    // takes the outer edges, so a single widget at (10,10,5,5) gives (0,0,15,15).
                    Rectangle invalidateRect = new Rectangle();

                    for (int i = 0; i < e.Count; i++)
                    {
                        curIndex = e.SelectionOrder[i];
                        curItem = e.Item[curIndex];
                        if (curItem != null)
                        {
                            switch (curItem.ItemType)
                            {
                                case ItemType.Button:
                                    newWidget = new ButtonWidget(pageFrame, curItem as ButtonItem);
                                    break;

                                case ItemType.Panel:
                                    newWidget = new PanelWidget(pageFrame, curItem as PanelItem);
                                    break;

                                case ItemType.SystemItem:
                                    newWidget = new SystemItemWidget(pageFrame, curItem as SystemItem);
                                    break;

                                case ItemType.Group:
                                    newWidget = new GroupWidget(pageFrame, curItem as GroupItem);
                                    break;
                            }
                            
							this.widgets.Insert(changedPage.IndexOf(curItem), newWidget);
							invalidateRect = Rectangle.Union(invalidateRect, newWidget.InvalidateRect);
                            widgetToSelect.Add(null);
                        }
                    }

                    // The widgets for e.Item are looked up again in event order and inserted at
                    // the front. With two items the list ends as w0, w1, null, null, because the
                    // first loop's null entries stay behind them.
                    for (int i = 0; i < e.Count; i++)
                    {
                        widgetToSelect.Insert(i, GetWidget(e.Item[i]));
                    }

                    pageFrame.Invalidate(invalidateRect);
                    pageFrame.SelectWidgets(widgetToSelect);
                }

                //	Remove widget
                if (e.Deleted || e.Removed)
                {
                    int curIndex = -1;
                    Widget widgetToSelect = null;
                    Rectangle invalidateRect = new Rectangle();

                    // Runs backwards through the selection order. When i reaches 0,
                    // GetPreviousWidget is asked before that widget is removed, so the selection
                    // moves to the widget preceding the item first in SelectionOrder.
                    for (int i = e.Count - 1; i >= 0; i--)
                    {
                        curIndex = e.SelectionOrder[i];
                        curItem = e.Item[curIndex];
                        if (curItem != null)
                        {
                            newWidget = GetWidget(curItem);
                            
                            if (i == 0)
                            {
                                widgetToSelect = GetPreviousWidget(newWidget);
                            }

                            // The rectangle is taken before the widget is removed and disposed,
                            // while it still reflects the widget's last state.
                            invalidateRect = Rectangle.Union(invalidateRect, newWidget.InvalidateRect);
                            this.widgets.Remove(newWidget);
                            newWidget.Dispose();
                        }
                    }

                    pageFrame.Invalidate(invalidateRect);
                    pageFrame.SelectWidget(widgetToSelect);
                }

                //  Reorder (BringToFront, etc.)
                if (e.Reordered && e.Count == 1)
                {
					// An event with no item and index -1 carries nothing to move.
					if (e.Item[0] == null && e.Index[0] == -1) return;
					
                    // The widget changes position in the list, which is paint order. Its area is
                    // invalidated after removal and again after reinsertion, so overlapping
                    // widgets redraw in the new stacking order.
                    Widget widget = GetWidget(e.Item[0]);
                    RemoveWidget(widget);
                    pageFrame.Invalidate(widget.InvalidateRect);
                    InsertWidget(e.Index[0], widget);
                    pageFrame.Invalidate(widget.InvalidateRect);
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

		/// <summary>
		/// Applies position, dimension and label changes reported for several items at once. For
		/// each flag, the code finds each item's widget, invalidates its current area before it
		/// updates, and routes the change to GroupWidget or ItemWidget. The widget is then added to
		/// the selection. widgetToSelect is not cleared between flags, so an item whose position
		/// and size both changed appears twice in the second SelectWidgets call.
		/// </summary>
		private void MultipleItemAttributeChanged(object sender, MultipleItemAttributeChangeEventArgs e)
        {
            if (e.Initiator == pageFrame)
            {
                return;
            }

            Widget widget;
            Collection<Widget> widgetToSelect = new Collection<Widget>();

            if (e.PositionChanged)
            {
                foreach (Item curItem in e.items)
                {
                    widget = GetWidget(curItem);

                    if (widget != null)
                    {
                        pageFrame.Invalidate(widget.InvalidateRect);
                        
                        // Groups have their own handlers; every other widget is treated as an
                        // ItemWidget.
                        if (widget.Type == WidgetType.GroupWidget)
                        {
                            (widget as GroupWidget).HandlePositionChangedEvent(curItem);
                        }
                        else
                        {
                            (widget as ItemWidget).HandlePositionChangedEvent(curItem);
                        }
                        
                        widgetToSelect.Add(widget);
                    }
                }

                pageFrame.SelectWidgets(widgetToSelect);
            }

            if (e.DimensionChanged)
            {
                foreach (Item curItem in e.items)
                {
                    widget = GetWidget(curItem);

                    if (widget != null)
                    {
                        pageFrame.Invalidate(widget.InvalidateRect);

                        if (widget.Type == WidgetType.GroupWidget)
                        {
                            (widget as GroupWidget).HandleDimensionChangedEvent(curItem);
                        }
                        else
                        {
                            (widget as ItemWidget).HandleDimensionChangedEvent(curItem);
                        }
                        
                        widgetToSelect.Add(widget);
                    }
                }

                pageFrame.SelectWidgets(widgetToSelect);
            }

            if (e.LabelChanged)
            {
                foreach (Item curItem in e.items)
                {
                    widget = GetWidget(curItem);

                    if (widget != null)
                    {
                        pageFrame.Invalidate(widget.InvalidateRect);
                        // Groups get no label handling but are still invalidated and selected.
                        if (widget.Type != WidgetType.GroupWidget)
                        {
                            (widget as ItemWidget).HandleLabelChangedEvent(curItem, e.LabelEventArgs);
                        }
                        widgetToSelect.Add(widget);
                    }
                }

                pageFrame.SelectWidgets(widgetToSelect);
            }
        }

        /// <summary>
        /// Same pattern for button image and background changes; each widget found is cast to
        /// ButtonWidget.
        /// </summary>
        private void MultipleButtonAttributeChanged(object sender, MultipleButtonAttributeChangeEventArgs e)
        {
            if (e.Initiator == pageFrame)
            {
                return;
            }
            
            Widget widget;
            Collection<Widget> widgetToSelect = new Collection<Widget>();

            if (e.ImageChanged)
            {
                foreach (ButtonItem curButton in e.buttons)
                {
                    widget = GetWidget(curButton);

                    if (widget != null)
                    {
                        pageFrame.Invalidate(widget.InvalidateRect);
                        (widget as ButtonWidget).HandleImageChangedEvent(curButton);
                        widgetToSelect.Add(widget);
                    }
                }

                pageFrame.SelectWidgets(widgetToSelect);
            }

            if (e.BackColorChanged)
            {
                foreach (ButtonItem curButton in e.buttons)
                {
                    widget = GetWidget(curButton);

                    if (widget != null)
                    {
                        pageFrame.Invalidate(widget.InvalidateRect);
                        (widget as ButtonWidget).HandleBackgroundChangedEvent(curButton);
                        widgetToSelect.Add(widget);
                    }
                }

                pageFrame.SelectWidgets(widgetToSelect);
            }
        }

        /// <summary>
        /// Same pattern for panels, using the PanelWidget handlers that also serve the panel's own
        /// per-item event.
        /// </summary>
        private void MultiplePanelAttributeChanged(object sender, MultiplePanelAttributeChangeEventArgs e)
        {
            if (e.Initiator == pageFrame)
            {
                return;
            }

            Widget widget;
            Collection<Widget> widgetToSelect = new Collection<Widget>();

            if (e.ImageChanged)
            {
                foreach (PanelItem curPanel in e.panels)
                {
                    widget = GetWidget(curPanel);

                    if (widget != null)
                    {
                        pageFrame.Invalidate(widget.InvalidateRect);
                        (widget as PanelWidget).HandleImageChangedEvent(curPanel);
                        widgetToSelect.Add(widget);
                    }
                }

                pageFrame.SelectWidgets(widgetToSelect);
            }

            if (e.BackColorChanged)
            {
                foreach (PanelItem curPanel in e.panels)
                {
                    widget = GetWidget(curPanel);

                    if (widget != null)
                    {
                        pageFrame.Invalidate(widget.InvalidateRect);
                        (widget as PanelWidget).HandleBackgroundChangedEvent(curPanel);
                        widgetToSelect.Add(widget);
                    }
                }

                pageFrame.SelectWidgets(widgetToSelect);
            }
        }

        /// <summary>
        /// Linear search that asks each child IsRelated and returns the first match. It returns
        /// null when none matches, which the attribute handlers check before use.
        /// </summary>
        private Widget GetWidget(Item item)
        {
            for (int i = 0; i < this.widgets.Count; i++)
            {
                if (this.widgets[i].IsRelated(item))
                {
                    return this.widgets[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Children paint in list order, so widgets for later page items appear on top; the
        /// background and action passes use the same order.
        /// </summary>
        public override void Draw(Graphics g, float scale)
        {
            for (int i = 0; i < this.widgets.Count; i++)
            {
                this.widgets[i].Draw(g, scale);
            }
        }

        public override void DrawForBackground(Graphics g, float scale)
        {
            for (int i = 0; i < this.widgets.Count; i++)
            {
                this.widgets[i].DrawForBackground(g, scale);
            }
        }


        public override void DrawForActions(Graphics g, float scale)
        {
            for (int i = 0; i < this.widgets.Count; i++)
            {
                this.widgets[i].DrawForActions(g, scale);
            }
        }

        public Point GetNextItemInsertPosition()
        {
            return this.nextInsertPos;
        }

        /// <summary>
        /// Moves the cursor 5 units right and down, and returns it to (0,0) once either coordinate
        /// gets within one unit of the page edge. For a 240x320 page, X reaches 240 after 48 steps
        /// and 240 &gt;= 239, so the cursor wraps; the positions used run 0, 5 ... 235.
        /// </summary>
        public void IncrementInsertPosition(Size pageSize)
        {
            this.nextInsertPos.X += 5;
            this.nextInsertPos.Y += 5;
            if (this.nextInsertPos.X >= pageSize.Width-1 || this.nextInsertPos.Y >= pageSize.Height-1)
            {
                this.nextInsertPos.X = 0;
                this.nextInsertPos.Y = 0;
            }
        }
    }
}
