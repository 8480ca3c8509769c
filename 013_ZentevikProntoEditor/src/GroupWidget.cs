/*
 * Shows a group item as a composite widget that holds one child widget for each button, panel or
 * system item in the group. The constructor copies the item's position and size, builds the
 * children and subscribes to the item's attribute-change event; Dispose unsubscribes. Border and
 * invalidation rectangles come from Bounds scaled by the page frame's zoom factor, and a zoom
 * change recomputes them for the group and every child. During a drag the group moves or resizes
 * itself and then shifts or rescales each child; ResetTemporaryOffset puts the locations back to
 * those stored in the items. Content drawing goes to the children, while the outline methods draw
 * the group's own border rectangles.
 */
using System;
using System.Drawing;

using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.ViewModel;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Child widgets live in the inherited widgets list. Each rectangle and draw method below
	/// either loops over that list or works from the group's own rectangles.
	/// </summary>
	public class GroupWidget : CompositeWidget
	{
		/// <summary>
		/// The model item behind this widget. DataElement returns it, IsRelated compares against it
		/// by reference, and the constructor and Dispose add and remove the change handler on it.
		/// </summary>
		private GroupItem		groupItem;
		/// <summary>
		/// Set once Dispose has run, so a second Dispose call skips both the unsubscribe and the
		/// base call.
		/// </summary>
		private bool			disposed;
		
		/// <summary>
		/// Location and size are copied from the item before the three Compute calls, because those
		/// calls work from Bounds. At this point the widgets list is still empty, so the child
		/// loops inside the Compute methods do nothing.
		/// </summary>
		public GroupWidget(PageFrame pageFrame, GroupItem groupItem) : base(pageFrame)
		{
			this.groupItem = groupItem;
			location = groupItem.Position;
			size = groupItem.Dimension;
			ComputeBorderRectangle();
			ComputeDragRectangles();
			ComputeInvalidationRectangle();

			// Builds one child per supported item type. A nested group and any type the switch
			// does not name produce no widget, so widgets can hold fewer entries than itemList.
			System.Collections.ObjectModel.Collection<Item> itemList = groupItem.GetItems();
			Widget widget = null;
			for (int i = 0; i < itemList.Count; i++)
			{
				// Reset on each pass so that an item with no widget type cannot add the previous
				// item's widget a second time.
				widget = null;
				switch (itemList[i].ItemType)
				{
					case ItemType.Button:
						widget = new ButtonWidget(pageFrame, itemList[i] as ButtonItem);
						break;		
					case ItemType.Group:
						// A group inside a group is reported through an assertion and then skipped
						// like an unknown type.
						Log.Assert(false, "Invalid Item");
						break;
					case ItemType.Panel:
						widget = new PanelWidget(pageFrame, itemList[i] as PanelItem);
						break;	
					case ItemType.SystemItem:
						widget = new SystemItemWidget(pageFrame, itemList[i] as SystemItem);
						break;	
					default:
						break;
				}
				
				if (widget != null)
				{
					widgets.Add(widget);
				}
			}

			// Subscribed only after every child exists, so a change event never reaches a
			// half-built widget. Dispose removes this handler again.
			this.groupItem.ItemAttributeChanged += new System.EventHandler<ItemAttributeChangeEventArgs>(ItemAttributeChanged);
		}

		/// <summary>
		/// The handler is removed only when disposing is true, not on the finalizer path. The flag
		/// is set inside the try block, and the base call sits in finally, so base disposal runs
		/// even if removing the handler throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!(disposed))
			{
				try
				{
					if (disposing)
					{
						// A new delegate instance can remove the earlier one because delegate
						// equality compares the target and the method.
						groupItem.ItemAttributeChanged -= new System.EventHandler<ItemAttributeChangeEventArgs>(ItemAttributeChanged);
					}
					disposed = true;
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
		}

		#region Widget Methods

		public override ZoomMode	ZoomMode
		{
			get
			{
				return zoom;
			}
			set
			{
				// Nothing happens when the mode is unchanged. Otherwise the rectangles are
				// recomputed first, so the Invalidate call uses the rectangle for the new zoom.
				if (zoom != value)
				{
					zoom = value;
					ComputeBorderRectangle();
					ComputeDragRectangles();
					ComputeInvalidationRectangle();
					pageFrame.Invalidate(InvalidateRect);
				}
			}
		}
					
		/// <summary>
		/// Only the exact group item instance matches. An equal but different item does not.
		/// </summary>
		public override bool IsRelated(Element elem)
		{
			return object.ReferenceEquals(elem, groupItem);
		}

		/// <summary>
		/// The point is tested against unscaled Bounds, with no zoom factor applied.
		/// </summary>
		public override bool Contains(Point point)
		{
			return (Bounds).Contains(point);
		}

		/// <summary>
		/// Scales Bounds to screen pixels, truncating each corner. For example, Bounds
		/// (10,20,50,30) at zoom 2 gives lx=20, ty=40, rx=(10+49)*2=118 and by=(20+29)*2=98. Width
		/// is then 118-20+1-1=98 and height is 98-40+1-1=58, and the inner rectangle is
		/// (21,41,96,56). After that, each child recomputes its own rectangle.
		/// </summary>
		public override void ComputeBorderRectangle()
		{
			outerBorderRect = Bounds;
			float scaleFactor = pageFrame.ZoomFactor;

			int lx = (int)(outerBorderRect.X * scaleFactor);
			int	ty = (int)(outerBorderRect.Y * scaleFactor);
			// The right and bottom edges use the last pixel inside the rectangle (X+Width-1), not
			// X+Width. The (int) cast truncates toward zero.
			int	rx = (int)((outerBorderRect.X + outerBorderRect.Width-1) * scaleFactor);
			int	by = (int)((outerBorderRect.Y + outerBorderRect.Height-1) * scaleFactor);
			
			outerBorderRect.X = lx;
			outerBorderRect.Y = ty;
			outerBorderRect.Width = rx - lx + 1;
			outerBorderRect.Height = by - ty + 1;
			outerBorderRect.Width -= 1;
			outerBorderRect.Height -= 1;
		
			// The inner rectangle is inset by one pixel on every side. For very small groups its
			// width or height can be zero or negative, which is why the draw methods check for at
			// least 1 before drawing it.
			innerBorderRect = new Rectangle(outerBorderRect.X+1, outerBorderRect.Y+1, outerBorderRect.Width-2, outerBorderRect.Height-2);

			for (int i = 0 ; i < widgets.Count ; i++ )
			{
				widgets[i].ComputeBorderRectangle();
			}		
		}
		
		/// <summary>
		/// Like the border rectangle, but the far edges are rounded up and the result grows by one
		/// pixel on each side. For example, Bounds (11,21,50,30) at zoom 0.5 gives lx=5, ty=10,
		/// rx=ceil(30)=30 and by=ceil(25)=25. The result is (4,9,28,18).
		/// </summary>
		public override void ComputeInvalidationRectangle()
		{
			invalidateRect = Bounds;
			float scaleFactor = pageFrame.ZoomFactor;
			int lx = (int)(invalidateRect.X * scaleFactor);
			int	ty = (int)(invalidateRect.Y * scaleFactor);
			int	rx = (int)(Math.Ceiling((invalidateRect.X + invalidateRect.Width-1) * scaleFactor));
			int	by = (int)(Math.Ceiling((invalidateRect.Y + invalidateRect.Height-1) * scaleFactor));
			
			invalidateRect.X = lx-1;
			invalidateRect.Y = ty-1;
			invalidateRect.Width = rx - lx + 3;
			invalidateRect.Height = by - ty + 3;
			
			for (int i = 0 ; i < widgets.Count ; i++ )
			{
				widgets[i].ComputeInvalidationRectangle();
			}		
		}

		public override WidgetType Type
		{
			get 
			{
				return WidgetType.GroupWidget;
			}
		}

		/// <summary>
		/// Converts the screen-space drag offset into item units according to the zoom mode. At 50%
		/// it is multiplied by 2; at 200% and 400% it is divided by 2 and 4 with integer division,
		/// which truncates toward zero, so (5,-7) at 200% becomes (2,-3). A zoom mode not listed
		/// leaves pos at (0,0).
		/// </summary>
		public override bool IsMoveAllowed(Point offsetPoint, System.Drawing.Rectangle pageRect)
		{
			Point pos = default(Point);
			switch (pageFrame.ZoomMode)
			{
				case ZoomMode.FiftyPercentZoom:
					pos.X = (int)(offsetPoint.X * 2);
					pos.Y = (int)(offsetPoint.Y * 2);
					break;
				
				case ZoomMode.HundredPercentZoom:
					pos = offsetPoint; 
					break;
				
				case ZoomMode.TwoHundredPercentZoom:
					pos.X = offsetPoint.X / 2;
					pos.Y = offsetPoint.Y / 2;
					break;

				case ZoomMode.FourHundredPercentZoom:
					pos.X = offsetPoint.X / 4;
					pos.Y = offsetPoint.Y / 4;
					break;
			}

			Point newPos = Location;
			newPos.Offset(pos.X, pos.Y);

			// The test rectangle uses the size field, not the scaled border rectangle.
			Rectangle rect = new Rectangle(newPos, size);
				
			// Any overlap with the page counts, so the group may end up partly off the page.
			if (pageRect.IntersectsWith(rect))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Only widget locations change; the items keep their stored positions until
		/// ResetTemporaryOffset reads them back. When correctForZoomFactor is false, or the zoom
		/// mode is not listed, the offset is used unchanged.
		/// </summary>
		public override void TemporarilyMoveBy(Point tempOffset, bool correctForZoomFactor)
		{
			Point pos = tempOffset;
			if (correctForZoomFactor)
			{
				switch (pageFrame.ZoomMode)
				{
					case ZoomMode.FiftyPercentZoom:
						pos.X = (int)(tempOffset.X * 2);
						pos.Y = (int)(tempOffset.Y * 2);
						break;
					
					case ZoomMode.HundredPercentZoom:
						pos = tempOffset;
						break;
					
					case ZoomMode.TwoHundredPercentZoom:
						pos.X = tempOffset.X / 2;
						pos.Y = tempOffset.Y / 2;
						break;

					case ZoomMode.FourHundredPercentZoom:
						pos.X = tempOffset.X / 4;
						pos.Y = tempOffset.Y / 4;
						break;
				}
			}

			Point newPos = Location;
			newPos.X += pos.X;
			newPos.Y += pos.Y;
			Location = newPos;

			// Each child is shifted by the same item-unit offset and drawn temporarily. The
			// children's own TemporarilyMoveBy is not called, so no second zoom correction is
			// applied.
			for (int i = 0 ; i < widgets.Count ; i++ )
			{
				newPos = widgets[i].Location;
				newPos.X += pos.X;
				newPos.Y += pos.Y;
				widgets[i].Location = newPos;
				widgets[i].DrawTemporarily();
			}
		}

		/// <summary>
		/// Here tempOffset is a page point, not a delta. The item's stored position and dimension
		/// stay the anchor for the whole drag. The dragged edge follows the point, and if the point
		/// crosses the opposite edge the rectangle flips. For example, with item X=100 and Width=80
		/// on a Right handle, X=150 gives width 50 at X=100, and X=60 gives width 40 at X=60.
		/// </summary>
		public override void TemporarilyResizeBy(Point tempOffset, DragResize dr)
		{
			Size newSize = Size;
			Point position = Location;
			Item item = DataElement as Item;

			if ((dr == DragResize.Right) || (dr == DragResize.BottomRight) || (dr == DragResize.TopRight))
			{
				if (item.Position.X < tempOffset.X) 
				{
					newSize.Width = tempOffset.X - item.Position.X;
					position.X = item.Position.X;
				}
				else 
				{ 
					newSize.Width = item.Position.X - tempOffset.X;
					position.X = tempOffset.X;
				}
			}
			// Left handles keep the stored right edge (X+Width) fixed. With X=100 and Width=80, a
			// point at 120 gives width 60 at X=120, and a point at 200 gives width 20 at X=180.
			if ((dr == DragResize.Left) || (dr == DragResize.BottomLeft) || (dr == DragResize.TopLeft))
			{
				if ( item.Position.X + item.Dimension.Width < tempOffset.X )
				{
					newSize.Width = (tempOffset.X - (item.Position.X+item.Dimension.Width));
					position.X = (item.Position.X+item.Dimension.Width);
				}
				else 
				{
					newSize.Width = (item.Dimension.Width - (tempOffset.X - item.Position.X));
					position.X = tempOffset.X;
				}
			}

			// The vertical handles mirror the horizontal ones. Bottom keeps the stored top fixed,
			// and Top keeps the stored bottom (Y+Height) fixed.
			if ((dr == DragResize.Bottom) || (dr == DragResize.BottomRight) || (dr == DragResize.BottomLeft))
			{
				if (item.Position.Y < tempOffset.Y) 
				{
					newSize.Height = tempOffset.Y - item.Position.Y;
					position.Y = item.Position.Y;
				}
				else 
				{ 
					newSize.Height = item.Position.Y - tempOffset.Y;
					position.Y = tempOffset.Y;
				}
			}
			if ((dr == DragResize.Top) || (dr == DragResize.TopLeft) || (dr == DragResize.TopRight))
			{
				if ( item.Position.Y + item.Dimension.Height < tempOffset.Y )
				{
					newSize.Height = (tempOffset.Y - (item.Position.Y+item.Dimension.Height));
					position.Y = (item.Position.Y+item.Dimension.Height);
				}
				else 
				{
					newSize.Height = (item.Dimension.Height - (tempOffset.Y - item.Position.Y));
					position.Y = tempOffset.Y;
				}
			}

			// If either side would be 4 or less, the call returns before applying anything. The
			// widget keeps whatever temporary size it had from the previous call.
			if ((newSize.Height <= 4) || (newSize.Width <= 4))
			{
				return ;
			}

			Size = newSize;
			Location = position;
			DrawTemporarily();
	

			// This is the full scale factor new/stored; for example, width 60 over stored 80 gives
			// 0.75. A stored dimension of zero gives infinity or NaN through float division rather
			// than an exception.
			float relWidth = (float)Size.Width/(float)((DataElement as Item).Dimension.Width);
			float relHeight = (float)Size.Height/(float)((DataElement as Item).Dimension.Height);

			for (int index = 0 ; index < widgets.Count ; index++)
			{
				Widget widget = widgets[index];
				Item wItem = widget.DataElement as Item;
				if (widget != null)
				{
					// Builds the drag point passed to the child. It starts at the child's stored
					// position and is pushed by a multiple of the child's own size, in a direction
					// that depends on whether the group kept or flipped its anchor edge.
					Point pos = new Point(wItem.Position.X, wItem.Position.Y);
					if ((dr == DragResize.Right) || (dr == DragResize.BottomRight) || (dr == DragResize.TopRight))
					{
						// Location.X still equal to the stored X means the left edge held and the
						// group did not flip leftwards.
						if (Location.X == (DataElement as Item).Position.X)
						{
							pos.X = (int)(pos.X + wItem.Dimension.Width * relWidth);
						}
						else
						{
							pos.X = (int)(pos.X - wItem.Dimension.Width * relWidth);

						}
					}
					if ((dr == DragResize.Left) || (dr == DragResize.BottomLeft) || (dr == DragResize.TopLeft))
					{
						// Three cases for a left handle: flipped exactly onto the stored right
						// edge, shrunk (left edge moved right), or grown past the stored left edge
						// (left edge moved left).
						if (Location.X == (DataElement as Item).Position.X + (DataElement as Item).Dimension.Width)
						{
							pos.X = (int)(pos.X + wItem.Dimension.Width * (1 + relWidth));
						}
						else if (Location.X > (DataElement as Item).Position.X)
						{
							pos.X = (int)(pos.X + wItem.Dimension.Width * (1 - relWidth));
						}
                        else
                        {
							pos.X = (int)(pos.X - wItem.Dimension.Width * Math.Abs(1 - relWidth));
                        }
					}
					if ((dr == DragResize.Bottom) || (dr == DragResize.BottomRight) || (dr == DragResize.BottomLeft))
					{
						if (Location.Y == (DataElement as Item).Position.Y)
						{
							pos.Y = (int)(pos.Y + wItem.Dimension.Height * relHeight);
						}
						else
						{
							pos.Y = (int)(pos.Y - wItem.Dimension.Height * relHeight);

						}
					}
					if ((dr == DragResize.Top) || (dr == DragResize.TopLeft) || (dr == DragResize.TopRight))
					{
						if (Location.Y == (DataElement as Item).Position.Y + (DataElement as Item).Dimension.Height)
						{
							pos.Y = (int)(pos.Y + wItem.Dimension.Height * (1 + relHeight));
						}
						else if (Location.Y > (DataElement as Item).Position.Y)
						{
							pos.Y = (int)(pos.Y + wItem.Dimension.Height * (1 - relHeight));
						}
						else
						{
							pos.Y = (int)(pos.Y - wItem.Dimension.Height * Math.Abs(1 - relHeight));
						}
					}

					// The child resizes itself first. Its Location is then overwritten by scaling
					// its stored offset from the group's stored origin around the group's new
					// position. For example, a group at (100,50) and a child at (120,70) with
					// relWidth 0.75 and relHeight 1 place the child at (115,70).
					widgets[index].TemporarilyResizeBy(pos, dr);
					Point pos1 = (widgets[index].DataElement as Item).Position;
					Point np = default(Point);
					np.X = position.X + (int)(relWidth * (pos1.X- item.Position.X));
					np.Y = position.Y + (int)(relHeight * (pos1.Y - item.Position.Y)); ;
					widgets[index].Location = np;
					widgets[index].DrawTemporarily();
				}
			}
		}

		/// <summary>
		/// Edge handles set the dragged side as TemporarilyResizeBy does, then scale the other side
		/// by the same fractional change of the current size. For example, with current 80x40 and a
		/// Right drag giving width 100, ratioW=0.25 and the height grows by 10 to 50.
		/// Convert.ToInt32 rounds to the nearest integer, and halves go to the even neighbour.
		/// </summary>
		public override void TemporarilyResizeWithAspectRatio(Point tempOffset, DragResize dr)
		{
			Size newSize = Size;
			Point position = Location;
			Item item = DataElement as Item;

			if(dr == DragResize.Right)
			{
				// A zero current width would make the ratio divide by zero, so the call returns
				// before any change.
				if( newSize.Width != 0)
				{
					double ratioW = 0;
					int newWidth = 0;

					if (item.Position.X < tempOffset.X) 
					{
						newWidth = tempOffset.X - item.Position.X;
						ratioW = (double)(newWidth - newSize.Width) / (double)newSize.Width;
						newSize.Width = newWidth;

						// On a Right drag the top-left corner stays at the stored position while
						// both sides change.
						position.X = item.Position.X;
					
						newSize.Height += Convert.ToInt32(newSize.Height * ratioW);
	
						position.Y = item.Position.Y;
					}
					else 
					{ 
						newWidth = item.Position.X - tempOffset.X;
						ratioW = (double)(newWidth - newSize.Width) / (double)newSize.Width;
						newSize.Width = newWidth;
						
						position.X = tempOffset.X;

						newSize.Height += Convert.ToInt32(newSize.Height * ratioW);
						position.Y = item.Position.Y;
					}
				}
				else
				{
					return;
				}
				
			}
			else if(dr == DragResize.Left)
			{
				// Left drag: the width is measured from the stored right edge, as in
				// TemporarilyResizeBy, and the height follows the same ratio with the top pinned.
				if( newSize.Width != 0)
				{
					double ratioW = 0;
					int newWidth = 0;

					if ( item.Position.X + item.Dimension.Width < tempOffset.X )
					{
						newWidth = (tempOffset.X - (item.Position.X+item.Dimension.Width));
						ratioW = (double)(newWidth - newSize.Width) / (double)newSize.Width;
						newSize.Width = newWidth;
							
						position.X = (item.Position.X+item.Dimension.Width);
					
						newSize.Height += Convert.ToInt32(newSize.Height * ratioW);
						position.Y = item.Position.Y;
					}
					else 
					{
						newWidth = (item.Dimension.Width - (tempOffset.X - item.Position.X));
						ratioW = (double)(newWidth - newSize.Width) / (double)newSize.Width;
						newSize.Width = newWidth;

						position.X = tempOffset.X;
					
						newSize.Height += Convert.ToInt32(newSize.Height * ratioW);
						position.Y = item.Position.Y;
					}

					
				}
				else
				{
					return;
				}
			
			}
			else if(dr == DragResize.Bottom)
			{
				// Bottom and Top repeat the edge logic vertically. The width follows the height
				// ratio, and X is pinned to the stored left edge.
				if( newSize.Height != 0)
				{
					
					double ratioH = 0;
					int newHeight = 0;

					if (item.Position.Y < tempOffset.Y) 
					{
						newHeight = tempOffset.Y - item.Position.Y;
						ratioH = (double)(newHeight - newSize.Height) / (double)newSize.Height;
						newSize.Height = newHeight;
						
						position.Y = item.Position.Y;
						
						newSize.Width += Convert.ToInt32(newSize.Width * ratioH);
						position.X = item.Position.X;
					}
					else 
					{ 
						newHeight = item.Position.Y - tempOffset.Y;
						ratioH = (double)(newHeight - newSize.Height) / (double)newSize.Height;
						newSize.Height = newHeight;
						position.Y = tempOffset.Y;
						
						newSize.Width += Convert.ToInt32(newSize.Width * ratioH);
						position.X = item.Position.X;
					}
				}
				else
				{
					return;
				}
				
			}
			else if(dr == DragResize.Top)
			{
				if( newSize.Height != 0)
				{
					double ratioH = 0;
					int newHeight = 0;

					if ( item.Position.Y + item.Dimension.Height < tempOffset.Y )
					{
						newHeight = (tempOffset.Y - (item.Position.Y+item.Dimension.Height));
						ratioH = (double)(newHeight - newSize.Height) / (double)newSize.Height;
						newSize.Height = newHeight;
								
						position.Y = (item.Position.Y+item.Dimension.Height);
							
						newSize.Width += Convert.ToInt32(newSize.Width * ratioH);
						position.X = item.Position.X;
					}
					else 
					{
						newHeight = (item.Dimension.Height - (tempOffset.Y - item.Position.Y));
						ratioH = (double)(newHeight - newSize.Height) / (double)newSize.Height;
						newSize.Height = newHeight;

						position.Y = tempOffset.Y;
			
						newSize.Width += Convert.ToInt32(newSize.Width * ratioH);
						position.X = item.Position.X;
					}
				
				}
				else
				{
					return;
				}
			}
			else if(dr == DragResize.TopRight)
			{
				if( newSize.Width == 0 && newSize.Height == 0)
				{
					return;
				}

				// The call returns unchanged when the point falls inside rectThreshold but outside
				// rectThreshold2. For TopRight that means the span up to 4 units past the current
				// right edge, or 4 units above or below the current top edge.
				Rectangle rectThreshold = new Rectangle(position.X, position.Y - 4, newSize.Width+4, newSize.Height+4);
				Rectangle rectThreshold2 = new Rectangle(position.X, position.Y + 4, newSize.Width-4, newSize.Height-4);
				if(  rectThreshold.Contains(tempOffset) && !rectThreshold2.Contains(tempOffset))
				{
					return;
				}

				// The axis the pointer has moved farther along, measured from the stored right and
				// top edges, drives the resize. Ties go to the width.
				int difWidth = Math.Abs( tempOffset.X - (item.Position.X+item.Dimension.Width));
				int difHeight = Math.Abs( tempOffset.Y - item.Position.Y);

				if(difWidth >= difHeight)
				{
					double ratioW = 0;
					int newWidth = 0;
					// If the point is not right of the stored left edge, ratioW stays 0. The
					// height then falls back to the stored height, and the width keeps its current
					// value.
					if (item.Position.X < tempOffset.X) 
					{
						newWidth = tempOffset.X - item.Position.X;
						// A step is refused when the new width is zero or less, or when it differs
						// from the current widget width by more than 60.
						if(newWidth <= 0 || Math.Abs(newWidth - newSize.Width) > 60)
						{
							return;
						}
						// Corner handles measure the ratio against the stored item size, not the
						// current widget size as the edge handles do.
						ratioW = (double)(newWidth - item.Dimension.Width) / (double)item.Dimension.Width;
						newSize.Width = newWidth;

						position.X = position.X;
					}
				
					// The height gain is subtracted from Y, so the stored bottom stays fixed. For
					// example, an item at (100,50) sized 80x40 with new width 100 gives ratio
					// 0.25, height 50 and Y=40.
					int oldH = item.Dimension.Height;
					newSize.Height = item.Dimension.Height + Convert.ToInt32(item.Dimension.Height * ratioW);
					position.Y = item.Position.Y - (newSize.Height-oldH);
					
				}
				else
				{
					double ratioH = 0;
					// If the point lies below the stored bottom, ratioH stays 0 and the width
					// reverts to the stored width.
					if (item.Position.Y + item.Dimension.Height >= tempOffset.Y) 
					{
						int newHeight = (item.Dimension.Height - (tempOffset.Y - item.Position.Y));
						if(newHeight <= 0 || Math.Abs(newHeight - newSize.Height) > 60)
						{
							return;
						}
						ratioH = (double)(newHeight - item.Dimension.Height) / (double)item.Dimension.Height;
						newSize.Height = newHeight;
						position.Y = tempOffset.Y;
					}
					
					newSize.Width = item.Dimension.Width + Convert.ToInt32(item.Dimension.Width * ratioH);
					position.X = item.Position.X;
				}
			}
			else if(dr == DragResize.TopLeft)
			{
				if( newSize.Width == 0 && newSize.Height == 0)
				{
					return;
				}

				// TopLeft pads the threshold rectangles by 4 on the left as well, so the band
				// covers the current left and top edges.
				Rectangle rectThreshold = new Rectangle(position.X-4, position.Y - 4, newSize.Width+4, newSize.Height+4);
				Rectangle rectThreshold2 = new Rectangle(position.X+4, position.Y + 4, newSize.Width-4, newSize.Height-4);
				if(  rectThreshold.Contains(tempOffset) && !rectThreshold2.Contains(tempOffset))
				{
					return;
				}

				// Distances are measured from the stored left and top edges, the two edges this
				// handle moves.
				int difWidth = Math.Abs( tempOffset.X - (item.Position.X));
				int difHeight = Math.Abs( tempOffset.Y - item.Position.Y);

				if(difWidth >= difHeight)
				{
					double ratioW = 0;
					int newWidth = 0;
					if (tempOffset.X <= item.Position.X + item.Dimension.Width) 
					{
						newWidth = (item.Dimension.Width - (tempOffset.X - item.Position.X));
						if(newWidth <= 0 || Math.Abs(newWidth - newSize.Width) > 60)
						{
							return;
						}
						ratioW = (double)(newWidth - item.Dimension.Width) / (double)item.Dimension.Width;
						newSize.Width = newWidth;

						position.X = tempOffset.X;
					}
				
					// X was set to the pointer, and Y moves up by the height gain, so the stored
					// bottom-right corner stays fixed.
					newSize.Height = item.Dimension.Height + Convert.ToInt32(item.Dimension.Height * ratioW);
					position.Y = item.Position.Y - (newSize.Height-item.Dimension.Height);
					
				}
				else
				{
					double ratioH = 0;
					if (item.Position.Y + item.Dimension.Height >= tempOffset.Y) 
					{
						int newHeight = (item.Dimension.Height - (tempOffset.Y - item.Position.Y));
						if(newHeight <= 0 || Math.Abs(newHeight - newSize.Height) > 60)
						{
							return;
						}
						ratioH = (double)(newHeight - item.Dimension.Height) / (double)item.Dimension.Height;
						newSize.Height = newHeight;
						position.Y = tempOffset.Y;
					}
					// On the vertical path the width gain is subtracted from X, keeping the right
					// edge at the stored position.
					int oldW = item.Dimension.Width;
					newSize.Width = item.Dimension.Width + Convert.ToInt32(item.Dimension.Width * ratioH);
					position.X = item.Position.X - (newSize.Width-oldW);
				}
			}
			else if(dr == DragResize.BottomRight)
			{
				if( newSize.Width == 0 && newSize.Height == 0)
				{
					return;
				}

				// BottomRight reuses the same threshold rectangles as TopRight.
				Rectangle rectThreshold = new Rectangle(position.X, position.Y - 4, newSize.Width+4, newSize.Height+4);
				Rectangle rectThreshold2 = new Rectangle(position.X, position.Y + 4, newSize.Width-4, newSize.Height-4);
				if(  rectThreshold.Contains(tempOffset) && !rectThreshold2.Contains(tempOffset))
				{
					return;
				}

				// Distances are measured from the stored right and bottom edges. The stored
				// top-left corner stays fixed on both paths.
				int difWidth = Math.Abs( tempOffset.X - (item.Position.X + item.Dimension.Width));
				int difHeight = Math.Abs( tempOffset.Y - (item.Position.Y + item.Dimension.Height));

				if(difWidth >= difHeight)
				{
					double ratioW = 0;
					int newWidth = 0;
					if (item.Position.X < tempOffset.X) 
					{
						newWidth = tempOffset.X - item.Position.X;
						if(newWidth <= 0 || Math.Abs(newWidth - newSize.Width) > 60)
						{
							return;
						}
						ratioW = (double)(newWidth - item.Dimension.Width) / (double)item.Dimension.Width;
						newSize.Width = newWidth;

						position.X = item.Position.X;
					}
				
					newSize.Height = item.Dimension.Height + Convert.ToInt32(item.Dimension.Height * ratioW);
					position.Y = item.Position.Y;
				}
				else
				{
					double ratioH = 0;
					if (item.Position.Y < tempOffset.Y) 
					{
						int newHeight = tempOffset.Y - item.Position.Y;
						if(newHeight <= 0 || Math.Abs(newHeight - newSize.Height) > 60)
						{
							return;
						}
						ratioH = (double)(newHeight - item.Dimension.Height) / (double)item.Dimension.Height;
						newSize.Height = newHeight;
						position.Y = item.Position.Y;
					}
					
					newSize.Width = item.Dimension.Width + Convert.ToInt32(item.Dimension.Width * ratioH);
					position.X = item.Position.X;
				}
			}
			else if(dr == DragResize.BottomLeft)
			{
				if( newSize.Width == 0 && newSize.Height == 0)
				{
					return;
				}

				// BottomLeft uses the same padded threshold rectangles as TopLeft.
				Rectangle rectThreshold = new Rectangle(position.X-4, position.Y - 4, newSize.Width+4, newSize.Height+4);
				Rectangle rectThreshold2 = new Rectangle(position.X+4, position.Y + 4, newSize.Width-4, newSize.Height-4);
				if(  rectThreshold.Contains(tempOffset) && !rectThreshold2.Contains(tempOffset))
				{
					return;
				}

				int difWidth = Math.Abs( tempOffset.X - (item.Position.X));
				int difHeight = Math.Abs( tempOffset.Y - (item.Position.Y + item.Dimension.Height));

				if(difWidth >= difHeight)
				{
					double ratioW = 0;
					int newWidth = 0;
					if (tempOffset.X <= item.Position.X + item.Dimension.Width) 
					{
						newWidth = (item.Dimension.Width - (tempOffset.X - item.Position.X));
						if(newWidth <= 0 || Math.Abs(newWidth - newSize.Width) > 60)
						{
							return;
						}
						ratioW = (double)(newWidth - item.Dimension.Width) / (double)item.Dimension.Width;
						newSize.Width = newWidth;

						position.X = tempOffset.X;
					}
				
					newSize.Height = item.Dimension.Height + Convert.ToInt32(item.Dimension.Height * ratioW);
					position.Y = item.Position.Y;
				}
				else
				{
					double ratioH = 0;
					if (item.Position.Y < tempOffset.Y) 
					{
						int newHeight = tempOffset.Y - item.Position.Y;
						if(newHeight <= 0 || Math.Abs(newHeight - newSize.Height) > 60)
						{
							return;
						}
						ratioH = (double)(newHeight - item.Dimension.Height) / (double)item.Dimension.Height;
						newSize.Height = newHeight;
						position.Y = item.Position.Y;
					}
					
					int oldW = item.Dimension.Width;
					newSize.Width = item.Dimension.Width + Convert.ToInt32(item.Dimension.Width * ratioH);
					// The width gain moves X left, so the stored right edge and top edge stay
					// fixed.
					position.X = item.Position.X - (newSize.Width-oldW);
				}
			}

			// The same minimum size as TemporarilyResizeBy: 4 or less on either side leaves
			// everything unchanged.
			if ((newSize.Height <= 4) || (newSize.Width <= 4))
			{
				return ;
			}

			Size = newSize;
			Location = position;
			DrawTemporarily();
	

			// Unlike TemporarilyResizeBy, these are fractional changes ((new-stored)/stored). For
			// example, width 100 over stored 80 gives 0.25, and the child drag points below are
			// built from them.
			float relWidth = (float)(Size.Width - (DataElement as Item).Dimension.Width)/(float)((DataElement as Item).Dimension.Width);
			float relHeight = (float)(Size.Height - (DataElement as Item).Dimension.Height)/(float)((DataElement as Item).Dimension.Height);

			for (int index = 0 ; index < widgets.Count ; index++)
			{
				Widget widget = widgets[index];
				Item wItem = widget.DataElement as Item;
				if (widget != null)
				{
					// The child's drag point lies on its far edge plus its own size times the
					// change for right and bottom handles, and on its near edge minus that amount
					// for left and top handles.
					Point pos = new Point(wItem.Position.X, wItem.Position.Y);
					if ((dr == DragResize.Right))
					{
						
						pos.X = (wItem.Position.X + wItem.Dimension.Width + Convert.ToInt32(wItem.Dimension.Width * relWidth));
					}
					if ((dr == DragResize.Left))
					{
						pos.X = (wItem.Position.X - Convert.ToInt32(wItem.Dimension.Width * relWidth));
					}
					if ((dr == DragResize.Bottom))
					{
						pos.Y = (wItem.Position.Y + wItem.Dimension.Height + Convert.ToInt32(wItem.Dimension.Height * relHeight));
					}
					if ((dr == DragResize.Top))
					{
						pos.Y = (wItem.Position.Y - Convert.ToInt32(wItem.Dimension.Height * relHeight));
					}
					if ((dr == DragResize.TopRight))
					{
						pos.X = (wItem.Position.X + wItem.Dimension.Width + Convert.ToInt32(wItem.Dimension.Width * relWidth));					
						pos.Y = (wItem.Position.Y - Convert.ToInt32(wItem.Dimension.Height * relHeight));
					}
					if ((dr == DragResize.TopLeft)) 
					{
						pos.X = (wItem.Position.X - Convert.ToInt32(wItem.Dimension.Width * relWidth));					
						pos.Y = (wItem.Position.Y - Convert.ToInt32(wItem.Dimension.Height * relHeight));
					}
					if ((dr == DragResize.BottomRight)) 
					{
						pos.X = (wItem.Position.X + wItem.Dimension.Width + Convert.ToInt32(wItem.Dimension.Width * relWidth));
						pos.X = (wItem.Position.X + wItem.Dimension.Width + Convert.ToInt32(wItem.Dimension.Width * relWidth));
						pos.Y = (wItem.Position.Y + wItem.Dimension.Height + Convert.ToInt32(wItem.Dimension.Height * relHeight));
					}
					if ((dr == DragResize.BottomLeft)) 
					{
						pos.X = (wItem.Position.X - Convert.ToInt32(wItem.Dimension.Width * relWidth));					
						pos.Y = (wItem.Position.Y + wItem.Dimension.Height + Convert.ToInt32(wItem.Dimension.Height * relHeight));
					}
					
					// After the child resizes, its location is recomputed from the full ratio
					// Size/stored around the group's new position, the same mapping
					// TemporarilyResizeBy uses.
					widgets[index].TemporarilyResizeWithAspectRatio(pos, dr);
					float WidthRatio = (float)(Size.Width) / (float)((DataElement as Item).Dimension.Width);
					float HeightRatio = (float)(Size.Height) / (float)((DataElement as Item).Dimension.Height);
					Point wpos = (widgets[index].DataElement as Item).Position;
					Point np = default(Point);
					np.X = position.X + (int)(WidthRatio * (wpos.X- item.Position.X));
					np.Y = position.Y + (int)(HeightRatio * (wpos.Y - item.Position.Y));
					widgets[index].Location = np;
					widgets[index].DrawTemporarily();
				}
			}
		}	   
		
		/// <summary>
		/// Restores only locations: the group's from groupItem and each ItemWidget child's from its
		/// own item. Sizes are not reset here, and children that are not ItemWidget are skipped.
		/// </summary>
		public override void ResetTemporaryOffset()
		{		
			HandlePositionChangedEvent(groupItem);
			ItemWidget widget = null;
			for (int index = 0 ; index < widgets.Count ; index++)
			{
				widget = widgets[index] as ItemWidget;
				if (widget != null)
				{
					widget.HandlePositionChangedEvent(widget.DataElement as Item);
				}
			}		
		}
		
		#endregion	//	Widget Methods

		#region Widget Properties

		/// <summary>
		/// The resize methods cast this to Item to read the stored position and dimension.
		/// </summary>
		public override Element DataElement
		{
			get
			{
				return groupItem;
			}
		}
		#endregion		//	Widget Properties

		#region Event Handlers

		/// <summary>
		/// Changes the page frame made itself are ignored. Otherwise the area is invalidated, the
		/// dimension is applied before the position, this widget is selected, and the area is
		/// invalidated again. Invalidating before and after lets both the old and any updated area
		/// repaint.
		/// </summary>
		private void ItemAttributeChanged(object sender, ItemAttributeChangeEventArgs e)
		{
			if (object.ReferenceEquals(e.Initiator, pageFrame))
			{
				return;
			}
			
			Item item = sender as Item;

			// A sender that is not an Item ends the handler before any repaint or selection.
			if (item == null)
			{
				return ;
			}
						
			pageFrame.Invalidate(InvalidateRect);
				
			if (e.DimensionChanged)		
			{
				HandleDimensionChangedEvent(item);
			}
				
			if (e.PositionChanged)
			{
				HandlePositionChangedEvent(item);
			}

			pageFrame.SelectWidget(this);
			pageFrame.Invalidate(InvalidateRect);
		}

		#endregion	//	Event Handlers

		#region Event Handlers
		/// <summary>
		/// Sets only the group's Size; the children are left as they are.
		/// </summary>
		public void HandleDimensionChangedEvent(Item item)
		{
			Size = item.Dimension;
		}
		
		/// <summary>
		/// Sets only the group's Location; the children are moved separately, as
		/// ResetTemporaryOffset does.
		/// </summary>
		public void HandlePositionChangedEvent(Item item)
		{
			Location = item.Position;		
		}
		#endregion	//	Event Handlers
		#region Draw Methods

		/// <summary>
		/// Only Draw checks Visible. The other delegating draw methods call the children
		/// regardless.
		/// </summary>
		public override void Draw(Graphics g, float scale)
		{
			if (Visible)
			{
				for (int i = 0 ; i < widgets.Count ; i++ )
				{
					widgets[i].Draw(g, scale);
				}
			}
		}

		/// <summary>
		/// Every child receives the same position argument.
		/// </summary>
		public override void DrawAt(Graphics g, Point position, float scale)
		{
			for (int i = 0 ; i < widgets.Count ; i++ )
			{
				widgets[i].DrawAt(g, position, scale);
			}
		}
		public override void DrawForBackground(Graphics g, float scale)
		{
			for (int i = 0 ; i < widgets.Count ; i++ )
			{
				widgets[i].DrawForBackground(g, scale);
			}
		}
		/// <summary>
		/// A rectangle one pixel wide or less is drawn as a vertical line on its left edge, and one
		/// pixel high or less as a horizontal line on its top edge. The scroll position is
		/// multiplied by 1/scale before it is added to each coordinate. Width and height are passed
		/// multiplied by scale.
		/// </summary>
		public override void DrawSelected(Graphics g, float scale)
		{
			if(this.OuterBorderRect.Width <= 1)
			{
				Scaling.DrawScaledLine(g, scale, pageFrame.OuterSelectionPen, OuterBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f/scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Bottom + (1f/scale) * pageFrame.AutoScrollPosition.Y);
			}
			else if(this.OuterBorderRect.Height <= 1)
			{
				Scaling.DrawScaledLine(g, scale, pageFrame.OuterSelectionPen, OuterBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f/scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Right + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f/scale) * pageFrame.AutoScrollPosition.Y);
			}
			else
			{
				Scaling.DrawScaledRectangle(g, scale, pageFrame.OuterSelectionPen, OuterBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f/scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Width * scale,	OuterBorderRect.Height * scale);
			}

			// The inner outline is drawn only when it is at least 1x1, which excludes the zero or
			// negative sizes ComputeBorderRectangle can produce.
			if(this.InnerBorderRect.Width >= 1 && this.InnerBorderRect.Height >= 1)
			{
				Scaling.DrawScaledRectangle(g, scale, pageFrame.InnerSelectionPen, InnerBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, InnerBorderRect.Top + (1f/scale) * pageFrame.AutoScrollPosition.Y, InnerBorderRect.Width * scale,	InnerBorderRect.Height * scale);
			}
		}

		/// <summary>
		/// Same layout as DrawSelected, with ReferencePen for the outer outline and
		/// InnerSelectionPen for the inner one.
		/// </summary>
		public override void DrawReference(Graphics g, float scale)
		{
			if(this.OuterBorderRect.Width <= 1)
			{
				Scaling.DrawScaledLine(g, scale, pageFrame.ReferencePen, OuterBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f/scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Bottom + (1f/scale) * pageFrame.AutoScrollPosition.Y);
			}
			else if(this.OuterBorderRect.Height <= 1)
			{
				Scaling.DrawScaledLine(g, scale, pageFrame.ReferencePen, OuterBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f/scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Right + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f/scale) * pageFrame.AutoScrollPosition.Y);
			}
			else
			{
				Scaling.DrawScaledRectangle(g, scale, pageFrame.ReferencePen, OuterBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f/scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Width * scale,	OuterBorderRect.Height * scale);
			}

			if(this.InnerBorderRect.Width >= 1 && this.InnerBorderRect.Height >= 1)
			{
				Scaling.DrawScaledRectangle(g, scale, pageFrame.InnerSelectionPen, InnerBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, InnerBorderRect.Top + (1f/scale) * pageFrame.AutoScrollPosition.Y, InnerBorderRect.Width * scale,	InnerBorderRect.Height * scale);
			}
		}
		/// <summary>
		/// Same layout again with HilightPen, but the rectangle width and height are passed without
		/// multiplying by scale.
		/// </summary>
		public override void DrawHighlited(Graphics g, float scale)
		{
			if(this.OuterBorderRect.Width <= 1)
			{
				Scaling.DrawScaledLine(g, scale, pageFrame.HilightPen, OuterBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f/scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Bottom + (1f/scale) * pageFrame.AutoScrollPosition.Y);
			}
			else if(this.OuterBorderRect.Height <= 1)
			{
				Scaling.DrawScaledLine(g, scale, pageFrame.HilightPen, OuterBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f/scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Right + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f/scale) * pageFrame.AutoScrollPosition.Y);
			}
			else
			{
				Scaling.DrawScaledRectangle(g, scale, pageFrame.HilightPen, OuterBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f/scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Width,	OuterBorderRect.Height);
			}

			if(this.InnerBorderRect.Width >= 1 && this.InnerBorderRect.Height >= 1)
			{
				Scaling.DrawScaledRectangle(g, scale, pageFrame.InnerSelectionPen, InnerBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, InnerBorderRect.Top + (1f/scale) * pageFrame.AutoScrollPosition.Y, InnerBorderRect.Width,	InnerBorderRect.Height);
			}
		}
		/// <summary>
		/// Draws with BorderPen. As in DrawHighlited, width and height are passed unscaled.
		/// </summary>
		public override void DrawBorder(Graphics g, float scale)
		{
			if(this.OuterBorderRect.Width <= 1)
			{
				Scaling.DrawScaledLine(g, scale, pageFrame.BorderPen, OuterBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f/scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Bottom + (1f/scale) * pageFrame.AutoScrollPosition.Y);
			}
			else if(this.OuterBorderRect.Height <= 1)
			{
				Scaling.DrawScaledLine(g, scale, pageFrame.BorderPen, OuterBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f/scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Right + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f/scale) * pageFrame.AutoScrollPosition.Y);
			}
			else
			{
				Scaling.DrawScaledRectangle(g, scale, pageFrame.BorderPen, OuterBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f/scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Width,	OuterBorderRect.Height);
			}

			if(this.InnerBorderRect.Width >= 1 && this.InnerBorderRect.Height >= 1)
			{
				Scaling.DrawScaledRectangle(g, scale, pageFrame.InnerSelectionPen, InnerBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, InnerBorderRect.Top + (1f/scale) * pageFrame.AutoScrollPosition.Y, InnerBorderRect.Width,	InnerBorderRect.Height);
			}
		}
		/// <summary>
		/// Draws no outline of its own, only the children's action drawing.
		/// </summary>
		public override void DrawForActions(Graphics g, float scale)
		{
			for (int i = 0 ; i < widgets.Count ; i++ )
			{
				widgets[i].DrawForActions(g, scale);
			}
		}
		#endregion	//	Draw Methods
	}
}
