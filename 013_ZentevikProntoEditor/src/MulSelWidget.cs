using System;
using System.Collections.ObjectModel;
using System.Drawing;
using ProntoEditObject = Zentevik.Pronto.Editor;

namespace Zentevik.Pronto.Editor
{
	public class MulSelWidget : CompositeWidget
	{
		// for checking dispose called or not
		private bool disposed = false;
		// holds -the insertion order of the widgets
		private System.Collections.ArrayList insertionOrder = new System.Collections.ArrayList(257);

        public MulSelWidget(PageFrame pageFrame) : base(pageFrame)
		{
		}

		protected override void Dispose(bool disposing) 
		{
			if (!this.disposed) 
			{
				try 
				{
					this.disposed = true;
				} 
				finally 
				{
					base.Dispose(disposing);
				}
			}
		}

		public override Point Location 
		{
			get 
			{
				int count = GetWidgetCount();
				if (count <= 0) 
				{
					return (new Point(0, 0));
				}
				Widget widget = GetWidget(0);
			
				// The group's origin is the top-left of the union of all child bounds. An empty
				// group reports (0,0), and null children after the first are skipped.
				Rectangle originalRect = new Rectangle(widget.Location, widget.Size);
				Rectangle tmpRect = new Rectangle(0, 0, 0, 0);
				for (int i = 1; i < count; i++) 
				{
					widget = GetWidget(i);
					if (widget != null) 
					{
						tmpRect = widget.Bounds;
						originalRect = Rectangle.Union(originalRect, tmpRect);
					}
				}
				return originalRect.Location;
			}
			set 
			{
				// move all the widgets belongs to this one
				Point currentLocation = Location;
				for (int index = 0; index < this.widgets.Count; index++)
				{
					// shift each widget by the offset of the group
					Point childLocation = this.widgets[index].Location;
					this.widgets[index].Location = new Point(childLocation.X + value.X - currentLocation.X, childLocation.Y + value.Y - currentLocation.Y);
					// then calculate the border rectangle
					this.widgets[index].ComputeBorderRectangle();
					// compute the drag rectangles
					this.widgets[index].ComputeDragRectangles();
					// compute the invalidation rectangle
					this.widgets[index].ComputeInvalidationRectangle();
				}
			}
		}

		public override Size Size 
		{
			get 
			{
				int count = GetWidgetCount();
				if (count <= 0) 
				{
					return (new Size(0, 0));
				}
				Widget widget = GetWidget(0);
				
				// Same union as in Location, but returning the combined width and height.
				Rectangle originalRect = new Rectangle(widget.Location, widget.Size);
				Rectangle tmpRect = new Rectangle(0, 0, 0, 0);
				for (int i = 1; i < count; i++) 
				{
					widget = GetWidget(i);
					if (widget != null) 
					{
						tmpRect = widget.Bounds;
						originalRect = Rectangle.Union(originalRect, tmpRect);
					}
				}
				return originalRect.Size;
			}
			set
			{
				// set the size all the widget belongs to this multiple select widget
				for (int index = 0; index < this.widgets.Count; index++)
				{
					// for the moment set what is there
					this.widgets[index].Size = value;
					// then calculate the border rectangle
					this.widgets[index].ComputeBorderRectangle();
					// compute the drag rectangles
					this.widgets[index].ComputeDragRectangles();
					// compute the invalidation rectangle
					this.widgets[index].ComputeInvalidationRectangle();
				}
			}
		}

		public override WidgetType Type 
		{
			get 
			{
				return (WidgetType.MulSelWidget);
			}
		}
        /// <summary>
        /// Gets the rectangle which combines the invalidation rectangles of the contained widgets.
        /// </summary>
		public override Rectangle InvalidateRect
		{
			get
			{
                // With no children this stays an empty rectangle, so nothing is redrawn.
                Rectangle invalidateRect = new Rectangle();
                if (this.widgets.Count >= 1)
                {
                    invalidateRect = this.widgets[0].InvalidateRect;
                    for (int i = 1; i <= this.widgets.Count - 1; i++)
                    {
                        invalidateRect = Rectangle.Union(invalidateRect, this.widgets[i].InvalidateRect);
                    }
                }
				return invalidateRect;
			}
		}

		public override void GetContainedElements(out Collection<Element> items)
		{
            // Element order follows the widgets list, not the insertion order.
            items = new Collection<Element>();
            
            for (int i = 0; i < this.widgets.Count; i++)
			{
				items.Add(this.widgets[i].DataElement);
			}
		}

		public override bool IsMoveAllowed(Point offsetPoint, Rectangle pageRect) 
		{
			bool moveAllowed = true;
			for (int index = 0;  index < this.widgets.Count; index++) 
			{
				// A single child that refuses the move vetoes the move for the whole group.
				if (! this.widgets[index].IsMoveAllowed(offsetPoint, pageRect)) 
				{
					moveAllowed = false;
					break;
				}
			}
			return (moveAllowed);
		}

		public override void DeleteWidget(int index)
		{
			base.DeleteWidget(index);
			// The insertion order is rebuilt after every change to the set of widgets, so it
			// always matches the current widgets.
			UpdateInsertionOrder();
		}

		public override int DeleteWidget(Widget widget)
		{
			int index = base.DeleteWidget(widget);
			UpdateInsertionOrder();
			return index;
		}

		public override void InsertWidget(int index, Widget widget)
		{
			base.InsertWidget(index, widget);
			UpdateInsertionOrder();
		}

		public override int InsertWidget(Widget widget)
		{
			int index = base.InsertWidget(widget);
			UpdateInsertionOrder();
			return index;
		}

		private void UpdateInsertionOrder()
		{
			insertionOrder.Clear();
			Widget childWidget = null;

			int widgetCount = widgets.Count;
			// Create duplicate arrays, which contain the positions of the items within the page
			int[] itemPosition = new int[widgetCount];
			// A pair of arrays: itemPosition is consumed as items are picked, while
			// originalItemPosition keeps the page indexes for comparison.
			int[] originalItemPosition = new int[widgetCount];
			for (int i=0; i<widgetCount; i++)
			{
				childWidget = (Widget) widgets[i];
				// Only item widgets read their page index. Any other widget keeps position 0, so
				// it sorts at the front of the order.
				if (childWidget is ItemWidget) {
					ProntoEditObject.Item item = childWidget.DataElement as ProntoEditObject.Item;
					ProntoEditObject.Page prontoPage = item.Parent as ProntoEditObject.Page;
					originalItemPosition[i] = itemPosition[i] = prontoPage.IndexOf(item);
				}
			}

			// Find the widget with a lowest itemPosition and add it to the collection
			for (int j=0; j<widgetCount; j++) 
			{
				// Find the min itemposition
				int value = -1;
				for (int k=0; k<widgetCount; k++)
				{
					if (itemPosition[k] >= 0)
					{
						if (value < 0)
						{
							value = k;
						}
						else if (itemPosition[k] < originalItemPosition[value] )
						{
							value = k;
						}
					}
				}
				if (value != -1) 
				{
					insertionOrder.Add(value);
					itemPosition[value] = -1;
				}

			}
			itemPosition = null;
			originalItemPosition = null;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="g"></param>
		/// <param name="position"></param>
		/// <param name="scale"></param>
		public override void DrawAt(Graphics g, Point position, float scale)
		{
			// Read once before the loop, because Location recomputes the union of all children on
			// each access.
			Point currentLocation = Location;
			Point newPos = new Point(0, 0);	// position of the widget when drawn
			Point locationOffset = new Point(0, 0);
			Widget widget = null;
			int count = this.widgets.Count;
			for (int index = 0; index < count; index ++)
			{
				widget = this.widgets[index];

				if (widget != null)
				{
					newPos= widget.Location;		// reuse for speed
					// Each child keeps its offset from the group's top-left corner. For example,
					// with the group at (10,20), a child at (15,30) and position (100,100), the
					// child is drawn at (105,110).
					locationOffset.X =  newPos.X - currentLocation.X;
					locationOffset.Y =  newPos.Y - currentLocation.Y;
					// move position
					newPos.X = position.X + locationOffset.X;
					newPos.Y = position.Y + locationOffset.Y;
					// tell the widget to paint itself where it is positioned now.
					widget.DrawAt(g, newPos, scale);
				}
			}
		}
		
		public override void DrawSelected(Graphics g, float scale) 
		{
		}

		public override void DrawReference(Graphics g, float scale) 
		{
			// do nothing
		}

		public override void DrawForBackground(Graphics g, float scale)
		{
			Widget childWidget = null;

			int widgetCount = widgets.Count;

			for (int i=0; i<widgetCount; i++)
			{
				childWidget = (Widget) widgets[i];
				if (childWidget != null)
				{
					childWidget.DrawForBackground(g, scale);
				}
			}
		}
	}
}
