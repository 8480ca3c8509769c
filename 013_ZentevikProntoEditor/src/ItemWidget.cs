/*
 * Shows one Item of the page model as a widget on a PageFrame that can be drawn and selected. The
 * widget draws the item's image and label through two renderer objects and keeps its own Location
 * and Size in step with the item's Position and Dimension. The constructor copies the item's
 * geometry and subscribes to its ItemAttributeChanged event. Changes made elsewhere arrive through
 * that handler, which repaints, updates geometry or label, and selects the widget. During a drag,
 * TemporarilyMoveBy and TemporarilyResizeBy change only the widget, measuring against the item's
 * stored geometry, and ResetTemporaryOffset puts the location back to the item's. The renderers
 * are created only by the Image, BackGroundColor and Label setters, so methods that use them
 * without a null check need one of those setters to have run first.
 */
using System; 
using System.Drawing; 
using System.Drawing.Imaging;

using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.ViewModel;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Widget bound to a single Item; Location and Size hold unzoomed coordinates, while the border
	/// and invalidation rectangles are zoomed pixel values computed from them.
	/// </summary>
	public class ItemWidget : Zentevik.Pronto.Editor.Widget
	{		
		/// <summary>
		/// Lower limits for a resize: TemporarilyResizeBy applies a new size only when width and
		/// height are both strictly greater than these, so the smallest accepted size is 5 by 5.
		/// </summary>
		public const int MIN_WIDTH      = 4;
		public const int MIN_HEIGHT     = 4;

        /// <summary>
        /// Axis a corner drag follows, as chosen by GetResizeDirection; None makes the corner
        /// resize return without changing anything.
        /// </summary>
        private enum ResizeDirection
        {
            None,
            Horizontal,
            Vertical
        }

        /// <summary>
        /// Model element this widget shows; DataElement, IsRelated and ResetTemporaryOffset read
        /// this reference, and Dispose unsubscribes from its event.
        /// </summary>
        protected Item            item;
        /// <summary>
        /// Both renderers start null and are created by the property setters below; Draw, DrawAt,
        /// DrawTemporarily and DrawForBackground check for null, but the resize, event and
        /// SetTempLabel paths use them directly.
        /// </summary>
        protected ImageRenderer   imageRenderer;
        protected LabelRenderer   labelRenderer;

        /// <summary>
        /// Values last passed to the setters; label is compared by reference to decide whether the
        /// label renderer must be rebuilt.
        /// </summary>
        protected Label           label;
        protected ImageSource     image;
        protected Color           backgroundColor;

        /// <summary>
        /// Set once Dispose(true) has finished, so later calls do nothing.
        /// </summary>
        private bool              disposed;
	
        /// <summary>
        /// Setting the image builds the image renderer around it the first time, and after that
        /// hands the new image to the existing renderer, so one renderer is reused across changes.
        /// </summary>
        public virtual ImageSource Image
        {
            get
            {
                return image;
            }

            set
            {
                image = value;

                if (imageRenderer==null) {
                    imageRenderer = new ImageRenderer(this,image);
                } else {
                    imageRenderer.Image = image;
                }
            }
        }

        /// <summary>
        /// Write-only; like Image, it creates the image renderer on first use, here through the
        /// color constructor, and otherwise updates the existing one, so whichever of Image or
        /// BackGroundColor runs first decides which constructor builds it.
        /// </summary>
        protected virtual Color BackGroundColor
        {
            set
            {
                backgroundColor = value;

                if (imageRenderer==null) {
                    imageRenderer = new ImageRenderer(this, backgroundColor);
                } else {
                    imageRenderer.BackGroundColor = backgroundColor;
                }
            }
        }

        /// <summary>
        /// Assigning the same Label object again is ignored; a different one gets a fresh
        /// LabelRenderer, and the previous renderer is disposed before the new one replaces it.
        /// </summary>
        protected virtual Label Label
        {
            get
            {
                return label;
            }

            set
            {
                if (label!=value) {
                    label = value;
                    if (labelRenderer==null) {
                        labelRenderer = new LabelRenderer(label, this);
                    } else {
                        labelRenderer.Dispose();
                        labelRenderer = new LabelRenderer(label, this);
                    }
                }
            }
        }

        /// <summary>
        /// Exposes the item as the generic element that the base widget and the page frame work
        /// with.
        /// </summary>
        public override Element DataElement
        {
            get
            {
                return item;
            }
        }

		/// <summary>
		/// Compares by reference: another Item with equal values is not treated as related.
		/// </summary>
		public override bool IsRelated(Element elem)
		{
			return object.ReferenceEquals(elem, item);
		}
		
		/// <summary>
		/// Hit test against the unscaled Bounds, so the point must be in the same unzoomed
		/// coordinates.
		/// </summary>
		public override bool Contains(Point point)
		{
			return Bounds.Contains(point);
		}
		
		
		/// <summary>
		/// Scales the first and last pixel of Bounds by the zoom factor separately, rebuilds the
		/// rectangle from them, then takes one off width and height; the inner rectangle is inset
		/// by one on every side. Example: Bounds (10,20,30,40) at zoom 2 give start (20,40) and end
		/// (78,118), so the outer rectangle is (20,40,58,78) and the inner one (21,41,56,76).
		/// </summary>
		public override void ComputeBorderRectangle()
		{
			outerBorderRect = Bounds;
			
			// The result depends on the frame's current zoom factor, so the stored rectangle is
			// stale after a zoom change until this runs again.
			float zoomFactor = pageFrame.ZoomFactor;
			int startX       = (int)(outerBorderRect.X * zoomFactor);
			int startY       = (int)(outerBorderRect.Y * zoomFactor);
			int endX         = (int)((outerBorderRect.X + outerBorderRect.Width - 1)  * zoomFactor);
			int endY         = (int)((outerBorderRect.Y + outerBorderRect.Height - 1) * zoomFactor);
			
			outerBorderRect.X      = startX;
			outerBorderRect.Y      = startY;
			outerBorderRect.Width  = endX - startX + 1;
			outerBorderRect.Height = endY - startY + 1;
			outerBorderRect.Width  -= 1;
			outerBorderRect.Height -= 1;
			innerBorderRect = new Rectangle(outerBorderRect.X + 1, 
			                                outerBorderRect.Y + 1, 
			                                outerBorderRect.Width - 2, 
			                                outerBorderRect.Height - 2);
		}

		/// <summary>
		/// Uses the same zoom scaling as the border, then moves the origin five pixels left and up
		/// and widens by ten, so the repaint area goes a few pixels past the scaled bounds on every
		/// side. Example: Bounds (10,20,30,40) at zoom 2 give start (20,40) and end (78,118), hence
		/// (15,35,68,88).
		/// </summary>
		public override void ComputeInvalidationRectangle()
		{
			invalidateRect = Bounds;
			
			float zoomFactor = pageFrame.ZoomFactor;
			int startX       = (int)(invalidateRect.X * zoomFactor);
			int startY       = (int)(invalidateRect.Y * zoomFactor);
			int endX         = (int)((invalidateRect.X + invalidateRect.Width - 1)  * zoomFactor);
			int endY         = (int)((invalidateRect.Y + invalidateRect.Height - 1) * zoomFactor);

			invalidateRect.X      = startX - 5;
			invalidateRect.Y      = startY - 5;
			invalidateRect.Width  = endX - startX + 10;
			invalidateRect.Height = endY - startY + 10;
		}

        /// <summary>
        /// Puts text on the existing label renderer without touching the Label or the item, then
        /// repaints; the label renderer must already exist.
        /// </summary>
        public override void SetTempLabel(string tempLabel)
        {
            labelRenderer.LabelText = tempLabel;
            pageFrame.Invalidate(InvalidateRect);
        }
		
        /// <summary>
        /// Converts the screen offset to unzoomed units and allows the move while the moved
        /// rectangle still overlaps pageRect, so an item may hang partly off the page. At 200% an
        /// offset of (-7,3) becomes (-3,1), because integer division truncates toward zero; at 50%
        /// the offset doubles; a zoom mode not listed leaves it at (0,0), which tests the current
        /// position.
        /// </summary>
        public override bool IsMoveAllowed(Point offsetPoint, Rectangle pageRect)
        {
            Point mylocation = new Point();
            switch (pageFrame.ZoomMode)
            {
                case ZoomMode.FiftyPercentZoom:
                    mylocation.X = (int)(offsetPoint.X / 0.5);
                    mylocation.Y = (int)(offsetPoint.Y / 0.5);
                    break;
                case ZoomMode.HundredPercentZoom:
                    mylocation = offsetPoint;
                    break;
                case ZoomMode.TwoHundredPercentZoom:
                    mylocation.X = offsetPoint.X / 2;
                    mylocation.Y = offsetPoint.Y / 2;
                    break;
                case ZoomMode.FourHundredPercentZoom:
                    mylocation.X = offsetPoint.X / 4;
                    mylocation.Y = offsetPoint.Y / 4;
                    break;
            }

            // Starts from the current Location and the size field, which during a drag may already
            // hold temporary values.
            Point newlocation = Location;
            newlocation.Offset(mylocation.X, mylocation.Y);
            Rectangle newRectangle = new Rectangle(newlocation, size);
            // Rectangle.IntersectsWith needs a real overlap; rectangles that only touch at an edge
            // do not count.
            if (pageRect.IntersectsWith(newRectangle))
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// The offset is added to the current Location, not to the item's Position, so repeated
        /// calls accumulate until ResetTemporaryOffset restores the item's position. With
        /// correction on, the offset is scaled as in IsMoveAllowed, except that a zoom mode not
        /// listed keeps the offset unscaled here.
        /// </summary>
        public override void TemporarilyMoveBy(Point tempOffset, bool correctForZoomFactor)
        {
            Point mylocation = tempOffset;
            if (correctForZoomFactor == true)
            {
                switch (pageFrame.ZoomMode)
                {
                    case ZoomMode.FiftyPercentZoom:
                        mylocation.X = (int)(tempOffset.X / 0.5);
                        mylocation.Y = (int)(tempOffset.Y / 0.5);
                        break;
                    case ZoomMode.HundredPercentZoom:
                        mylocation   = tempOffset;
                        break;
                    case ZoomMode.TwoHundredPercentZoom:
                        mylocation.X = tempOffset.X / 2;
                        mylocation.Y = tempOffset.Y / 2;
                        break;
                    case ZoomMode.FourHundredPercentZoom:
                        mylocation.X = tempOffset.X / 4;
                        mylocation.Y = tempOffset.Y / 4;
                        break;
                }
            }

            // Only the widget moves; the item keeps its Position, and DrawTemporarily then moves
            // the renderer rectangles along.
            Point newlocation = Location;
            newlocation.X += mylocation.X;
            newlocation.Y += mylocation.Y;
            Location = newlocation;
            DrawTemporarily();
        }
        
        /// <summary>
        /// Treats tempOffset as a pointer position in the item's coordinates and, with the drag
        /// handle dr, computes a trial size and location. Every step measures from the item's
        /// stored Position and Dimension, so the result depends on where the pointer is now, not on
        /// earlier steps. Corner handles keep the item's aspect ratio; edge handles move one or two
        /// sides freely.
        /// </summary>
        public override void TemporarilyResizeBy(Point tempOffset, DragResize dr)
        {
            Size  newsize     = Size;
            Point newlocation = Location;

            // This local item hides the field; it is the same object, reached through DataElement.
            Item item = DataElement as Item;
            int deltaX;
            int deltaY;
            ResizeDirection dir;
            double ratio_x;
            int new_width;
            int new_height;
            double ratio_y;

            // Handle values whose integer value is odd go to the corner switch, which covers the
            // four corners and leaves size and location unchanged for any other value; even values
            // take the per-edge branch.
            if ((int)dr % 2 == 1)
            {
                switch(dr)
                {
                    case DragResize.TopLeft:
                        // A widget that currently measures 0 by 0 is left as it is.
                        if (newsize.Width == 0 && newsize.Height == 0)
                            return;

                        // deltaX and deltaY measure how far the pointer lies outside the top-left
                        // corner of the current widget, positive to the left and above;
                        // GetResizeDirection turns them into the axis to follow.
                        deltaX = newlocation.X - tempOffset.X;
                        deltaY = newlocation.Y - tempOffset.Y;
                        dir    = GetResizeDirection(deltaX, deltaY);
                        deltaX = Math.Abs(deltaX);
                        deltaY = Math.Abs(deltaY);
      
                        if (dir == ResizeDirection.None) 
                            return;

                        // Follows the pointer's X and scales the height by the same ratio, keeping
                        // the right and bottom edges fixed. Example: an item at (100,100) sized 50
                        // by 40 with pointer X 90 gives width 60, ratio 0.2, height 48 and
                        // location (90,92). A pointer right of the item's right edge keeps the
                        // current size and location.
                        if (dir == ResizeDirection.Horizontal)
                        {
                            ratio_x = 0;
                            new_width = 0;
                            if (tempOffset.X <= item.Position.X + item.Dimension.Width)
                            {
                                new_width = item.Dimension.Width - (tempOffset.X - item.Position.X);
                                ratio_x = (double)(new_width - item.Dimension.Width) / (double)item.Dimension.Width;
                                newsize.Width = new_width;
                                newlocation.X = tempOffset.X;

                                // Convert.ToInt32 rounds the scaled height to the nearest integer,
                                // with halves going to even, instead of truncating it.
                                newsize.Height = item.Dimension.Height + Convert.ToInt32(item.Dimension.Height * ratio_x);
                                newlocation.Y  = item.Position.Y - (newsize.Height - item.Dimension.Height);
                            }
                        }
                        else
                        {
                            // Same scheme driven by the pointer's Y: the top follows the pointer
                            // and the width is scaled to match, again keeping the bottom-right
                            // corner in place.
                            ratio_y = 0;
                            int old_width;
                            if (item.Position.Y + item.Dimension.Height >= tempOffset.Y)
                            {
                                new_height = item.Dimension.Height - (tempOffset.Y - item.Position.Y);
                                ratio_y = (double)(new_height - item.Dimension.Height) / (double)item.Dimension.Height;
                                newsize.Height = new_height;
                                newlocation.Y = tempOffset.Y;

                                old_width = item.Dimension.Width;
                                newsize.Width = item.Dimension.Width + Convert.ToInt32(item.Dimension.Width * ratio_y);
                                newlocation.X  = item.Position.X - (newsize.Width - old_width);
                            }
                        }
                      
                        break;
                      
                    case DragResize.TopRight:
                        if (newsize.Width == 0 && newsize.Height == 0)
                            return;

                        // For the top-right corner, deltaX is positive right of the right edge and
                        // deltaY is positive above the top edge.
                        deltaX = tempOffset.X - (newlocation.X + newsize.Width);
                        deltaY = newlocation.Y - tempOffset.Y;
                        dir    = GetResizeDirection(deltaX, deltaY);
                        deltaX = Math.Abs(deltaX);
                        deltaY = Math.Abs(deltaY);
      
                        if (dir == ResizeDirection.None) 
                            return;

                        // Width runs from the item's left edge to the pointer and the height
                        // follows the same ratio with the bottom edge fixed; X keeps the widget's
                        // current value. Example: an item at (100,100) sized 50 by 40 with pointer
                        // X 160 gives width 60, height 48 and Y 92.
                        if (dir == ResizeDirection.Horizontal)
                        {
                            ratio_x = 0;
                            new_width = 0;
                            if (item.Position.X < tempOffset.X)
                            {
                                new_width = tempOffset.X - item.Position.X;
                                ratio_x = (double)(new_width - item.Dimension.Width) / (double)item.Dimension.Width;
                                newsize.Width = new_width;

                                int old_height = item.Dimension.Height;
                                newsize.Height = item.Dimension.Height + Convert.ToInt32(item.Dimension.Height * ratio_x);
                                newlocation.Y  = item.Position.Y - (newsize.Height - old_height);
                            }
                        }
                        else
                        {
                            // The vertical case keeps the bottom-left corner fixed: the top
                            // follows the pointer's Y, the width scales, and X goes back to the
                            // item's left edge.
                            ratio_y = 0;
                            if (item.Position.Y + item.Dimension.Height >= tempOffset.Y)
                            {
                                new_height = item.Dimension.Height - (tempOffset.Y - item.Position.Y);
                                ratio_y = (double)(new_height - item.Dimension.Height) / (double)item.Dimension.Height;
                                newsize.Height = new_height;
                                newlocation.Y = tempOffset.Y;

                                newsize.Width = item.Dimension.Width + Convert.ToInt32(item.Dimension.Width * ratio_y);
                                newlocation.X = item.Position.X;
                            }
                        }
                        break;
                      
                    case DragResize.BottomRight:
                        if (newsize.Width == 0 && newsize.Height == 0)
                            return;

                        // For the bottom-right corner, both deltas are positive beyond the right
                        // and bottom edges, and both branches keep the item's top-left corner in
                        // place.
                        deltaX = tempOffset.X - (newlocation.X + newsize.Width);
                        deltaY = tempOffset.Y - (newlocation.Y + newsize.Height);
                        dir    = GetResizeDirection(deltaX, deltaY);
                        deltaX = Math.Abs(deltaX);
                        deltaY = Math.Abs(deltaY);
      
                        if (dir == ResizeDirection.None) 
                            return;

                        // Example: an item at (100,100) sized 50 by 40 with pointer X 125 gives
                        // width 25, ratio -0.5 and height 20. A pointer at or left of the item's
                        // left edge keeps the current size.
                        if (dir == ResizeDirection.Horizontal)
                        {
                            ratio_x = 0;
                            new_width = 0;
                            if (item.Position.X < tempOffset.X)
                            {
                                new_width = tempOffset.X - item.Position.X;
                                ratio_x = (double)(new_width - item.Dimension.Width) / (double)item.Dimension.Width;
                                newsize.Width = new_width;
                                newlocation.X = item.Position.X;

                                newsize.Height = item.Dimension.Height + Convert.ToInt32(item.Dimension.Height * ratio_x);
                                newlocation.Y  = item.Position.Y;
                            }
                        }
                        else
                        {
                            // Height runs from the item's top edge to the pointer, and the width
                            // is scaled by the same ratio.
                            ratio_y = 0;
                            if (item.Position.Y < tempOffset.Y)
                            {
                                new_height = tempOffset.Y - item.Position.Y;
                                ratio_y = (double)(new_height - item.Dimension.Height) / (double)item.Dimension.Height;
                                newsize.Height = new_height;
                                newlocation.Y = item.Position.Y;

                                newsize.Width = item.Dimension.Width + Convert.ToInt32(item.Dimension.Width * ratio_y);
                                newlocation.X  = item.Position.X;
                            }
                        }
                      
                        break;
                        
                    case DragResize.BottomLeft:
                        if (newsize.Width == 0 && newsize.Height == 0)
                            return;

                        // For the bottom-left corner, deltaX is positive left of the left edge and
                        // deltaY is positive below the bottom edge; both branches keep the
                        // top-right corner fixed.
                        deltaX = newlocation.X - tempOffset.X;
                        deltaY = tempOffset.Y - (newlocation.Y + newsize.Height);
                        dir    = GetResizeDirection(deltaX, deltaY);
                        deltaX = Math.Abs(deltaX);
                        deltaY = Math.Abs(deltaY);
      
                        if (dir == ResizeDirection.None) 
                            return;

                        if (dir == ResizeDirection.Horizontal)
                        {
                            ratio_x = 0;
                            new_width = 0;
                            // Uses the same width rule as the top-left corner, while the height
                            // scales downward from the item's top edge.
                            if (tempOffset.X <= item.Position.X + item.Dimension.Width)
                            {
                                new_width = item.Dimension.Width - (tempOffset.X - item.Position.X);
                                ratio_x = (double)(new_width - item.Dimension.Width) / (double)item.Dimension.Width;
                                newsize.Width = new_width;
                                newlocation.X = tempOffset.X;

                                newsize.Height = item.Dimension.Height + Convert.ToInt32(item.Dimension.Height * ratio_x);
                                newlocation.Y  = item.Position.Y;
                            }
                        }
                        else
                        {
                            ratio_y = 0;
                            if (item.Position.Y < tempOffset.Y)
                            {
                                new_height = tempOffset.Y - item.Position.Y;
                                ratio_y = (double)(new_height - item.Dimension.Height) / (double)item.Dimension.Height;
                                newsize.Height = new_height;
                                newlocation.Y = item.Position.Y;

                                int old_width = item.Dimension.Width;
                                newsize.Width = item.Dimension.Width + Convert.ToInt32(item.Dimension.Width * ratio_y);
                                newlocation.X  = item.Position.X - (newsize.Width - old_width);
                            }
                        }

                        break;

                    default:
                        break;
                }
            }
            else
            {
                // Each edge test runs on its own, so a handle named in two tests changes both
                // width and height; each moving edge is measured against the opposite edge of the
                // item.
                if (dr==DragResize.Right || dr==DragResize.BottomRight || dr==DragResize.TopRight)
                {
                    // When the pointer reaches or passes the item's left edge, the width collapses
                    // to 1 at the pointer, which the final minimum check rejects, so the widget
                    // stays at its last accepted size.
                    if (item.Position.X < tempOffset.X)
                    {
                        newsize.Width  = tempOffset.X - item.Position.X;
                        newlocation.X  = item.Position.X;
                    }
                    else
                    {
                        newsize.Width  = 1;
                        newlocation.X  = tempOffset.X;
                    }
                }

                if (dr==DragResize.Left || dr==DragResize.BottomLeft || dr==DragResize.TopLeft)
                {
                    // Mirror of the right edge: the right edge stays at the item's X plus width
                    // and the left edge follows the pointer. Example: an item at X 100 that is 50
                    // wide, with pointer X 120, gives width 30 at X 120.
                    if (item.Position.X + item.Dimension.Width < tempOffset.X)
                    {
                        newsize.Width = 1;
                        newlocation.X = item.Position.X + item.Dimension.Width;
                    }
                    else
                    {
                        newsize.Width = item.Dimension.Width - (tempOffset.X - item.Position.X);
                        newlocation.X = tempOffset.X;
                    }
                }

                // Bottom and top edges follow the same rules as right and left, using Y and
                // Height.
                if (dr==DragResize.Bottom || dr==DragResize.BottomRight || dr==DragResize.BottomLeft)
                {
                    if (item.Position.Y < tempOffset.Y)
                    {
                        newsize.Height = tempOffset.Y - item.Position.Y;
                        newlocation.Y  = item.Position.Y;
                    }
                    else
                    {
                        newsize.Height = 1;
                        newlocation.Y  = tempOffset.Y;
                    }
                }
                
                if (dr==DragResize.Top || dr==DragResize.TopLeft || dr==DragResize.TopRight)
                {
                    if (item.Position.Y + item.Dimension.Height < tempOffset.Y)
                    {
                        newsize.Height = 1;
                        newlocation.Y = item.Position.Y + item.Dimension.Height;
                    }
                    else
                    {
                        newsize.Height = item.Dimension.Height - (tempOffset.Y - item.Position.Y);
                        newlocation.Y = tempOffset.Y;
                    }
                }
            }
            // Unless both sides exceed MIN_WIDTH and MIN_HEIGHT, the widget, its renderers and the
            // screen are left untouched.
            if (newsize.Height > MIN_HEIGHT && newsize.Width > MIN_WIDTH)
            {
                // The first invalidation happens before Size and Location change and the second
                // one after. The renderers get the new Size here because DrawTemporarily only
                // moves their rectangles to Location and keeps their sizes.
                pageFrame.Invalidate(InvalidateRect);
                Size     = newsize;
                Location = newlocation;
            
                labelRenderer.LabelRect = new Rectangle(labelRenderer.LabelRect.Location, Size);
                imageRenderer.ImageRect = new Rectangle(imageRenderer.ImageRect.Location, Size);
                pageFrame.Invalidate(InvalidateRect);
                DrawTemporarily();
            }
        }

        /// <summary>
        /// Picks the axis for a corner drag from the two outward distances, using only their signs
        /// and magnitudes. Examples: (0,-3) gives None; (0,0), (4,-9), (3,5) and (-2,-6) give
        /// Horizontal; (5,3), (-6,-2) and (-3,4) give Vertical.
        /// </summary>
        private ResizeDirection GetResizeDirection(int deltaX, int deltaY)
        {
            if (deltaX == 0 && deltaY < 0)
                return ResizeDirection.None;

            if (deltaX == 0 && deltaY < 0)
                return ResizeDirection.None;

            // The pointer is at or beyond the corner in X but not beyond it in Y.
            if (deltaY <= 0 && deltaX >= 0)
                return ResizeDirection.Horizontal;

            // When both deltas are non-negative, X is chosen if it is the smaller of the two.
            if (deltaY >= 0 && deltaX > 0 && deltaX <= deltaY)
                return ResizeDirection.Horizontal;

            // When both deltas are negative, X is chosen if it is the smaller in magnitude.
            if (deltaY <= 0 && deltaX < 0 && deltaX >= deltaY)
                return ResizeDirection.Horizontal;

            return ResizeDirection.Vertical;
        }

        /// <summary>
        /// Moves both renderer rectangles to the widget's current Location, keeping their sizes, so
        /// the label and image follow a temporary move or resize; a renderer that does not exist is
        /// skipped.
        /// </summary>
        public override void DrawTemporarily()
        {
            if (labelRenderer != null)
            {
                labelRenderer.LabelRect = new Rectangle(Location,labelRenderer.LabelRect.Size);
            }

            if (imageRenderer != null)
            {
                imageRenderer.ImageRect = new Rectangle(Location,imageRenderer.ImageRect.Size);
            }
        }
        
        /// <summary>
        /// Puts Location and the renderer positions back to the item's stored Position, ending a
        /// temporary move; a temporary size is not reset here.
        /// </summary>
        public override void ResetTemporaryOffset()
        {
            HandlePositionChangedEvent(item);
        }

        /// <summary>
        /// Takes the new Size from the given item and stretches both renderer rectangles to it
        /// while keeping their locations; both renderers must exist.
        /// </summary>
        public void HandleDimensionChangedEvent(Item item)
        {
            Size = item.Dimension;
            labelRenderer.LabelRect = new Rectangle(labelRenderer.LabelRect.Location, Size);
            imageRenderer.ImageRect = new Rectangle(imageRenderer.ImageRect.Location, Size);
        }

        /// <summary>
        /// Counterpart for position: moves the widget and both renderer rectangles to the item's
        /// Position, keeping the renderer sizes.
        /// </summary>
        public void HandlePositionChangedEvent(Item item)
        {
            Location = item.Position;
            labelRenderer.LabelRect = new Rectangle(Location, labelRenderer.LabelRect.Size);
            imageRenderer.ImageRect = new Rectangle(Location, imageRenderer.ImageRect.Size);
        }
        
        /// <summary>
        /// Sends the item's current Label through the Label setter first, so a replaced Label
        /// object gets a new renderer before any update runs. Each flag is then handled on its own
        /// and several can be set in one event, so UpdateText or UpdateFont may run twice.
        /// </summary>
        public void HandleLabelChangedEvent(Item item, LabelEventArgs e)
        {
            this.Label = item.Label;

            if (e.SymbolUsageChanged)
            {
                labelRenderer.UpdateText();
            }

            if (e.TextChanged)
            {
                labelRenderer.UpdateText();
            }

            if (e.FontChanged)
            {
                labelRenderer.UpdateFont();
            }

            if (e.AlignmentChanged)
            {
                labelRenderer.UpdateAlignment();
            }

            if (e.StyleChanged || e.BoldChanged || e.ItalicChanged)
            {
                labelRenderer.UpdateFont();
            }

            if (e.ColorChanged)
            {
                labelRenderer.UpdateColor();
            }
        }

        /// <summary>
        /// Clears the label renderer's text brush and font and fits both renderer rectangles to the
        /// widget's Size, keeping their locations.
        /// </summary>
        public void PerformAppearanceReplace()
        {
            labelRenderer.TextBrush = null;
            labelRenderer.TextFont = null;
            labelRenderer.LabelRect = new Rectangle(labelRenderer.LabelRect.Location, Size);
            imageRenderer.ImageRect = new Rectangle(imageRenderer.ImageRect.Location, Size);
        }

        /// <summary>
        /// Writes the location and size fields directly, not through the properties, then derives
        /// the border, drag and invalidation rectangles in that order before subscribing; no
        /// renderer is created here.
        /// </summary>
        public ItemWidget(PageFrame pageFrame, Item item) : base(pageFrame)
		{
			this.item = item;
            location  = item.Position;
			size      = item.Dimension;
			
			ComputeBorderRectangle();
			ComputeDragRectangles();
			ComputeInvalidationRectangle();

			// register to events
            this.item.ItemAttributeChanged += new EventHandler<ItemAttributeChangeEventArgs>(ItemAttributeChanged);
		}

		/// <summary>
		/// Acts once and only when disposing is true; a call with false does nothing and leaves the
		/// flag clear. The renderers are disposed and set to null, then the handler is removed; a
		/// new delegate for the same method and target matches the one added in the constructor.
		/// base.Dispose runs in the finally block even if a renderer throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            if (!disposed)
            {
                if (disposing)
                {
                    try
                    {
                        if (imageRenderer != null)
                        {
                            imageRenderer.Dispose();
                            imageRenderer = null;
                        }

                        if (labelRenderer != null)
                        {
                            labelRenderer.Dispose();
                            labelRenderer = null;
                        }

                        // unregister from events
                        item.ItemAttributeChanged -= new EventHandler<ItemAttributeChangeEventArgs>(ItemAttributeChanged);
                    }
                    finally
                    {
                        base.Dispose(disposing);
                    }

                    disposed = true;
                }
            }
		}


		private void ItemAttributeChanged(object sender, ItemAttributeChangeEventArgs e)
		{
			if (e.Initiator == pageFrame) 
			{
				// this page frame produced the event
				return;
			}
			
			// Senders that are not an Item are ignored without repainting.
			Item item = sender as Item;
            if (item == null)
			{
				return;
			}
            
            pageFrame.Invalidate(InvalidateRect);
			// we need to update the rendering and invalidate the changed parts
			if (e.DimensionChanged) 
			{
				HandleDimensionChangedEvent(item);
			}
			if (e.PositionChanged) 
			{
				HandlePositionChangedEvent(item);
			}
			if (e.LabelChanged) 
			{
                HandleLabelChangedEvent(item,e.LabelEventArgs);
			}
			
			pageFrame.Invalidate(InvalidateRect);

            // Every applied change from another source ends by selecting this widget on its page
            // frame.
            pageFrame.SelectWidget(this);

        }
    
        /// <summary>
        /// Draws nothing while the widget is hidden; the image goes first, so the label is painted
        /// over it.
        /// </summary>
        public override void Draw(Graphics g, float scale)
		{
            if (Visible)
            {
                if (imageRenderer != null)
                {
                    imageRenderer.Draw(g, scale);
                }

                if (labelRenderer != null)
                {
                    labelRenderer.Draw(g, scale);
                }
            }
        }

        /// <summary>
        /// Draws at an explicit position and, unlike Draw, does not check Visible.
        /// </summary>
        public override void DrawAt(Graphics g, Point position, float scale)
        {
            if (imageRenderer != null)
            {
                imageRenderer.DrawAt(g, position, scale);
            }

            if (labelRenderer != null)
            {
                labelRenderer.DrawAt(g, position, scale);
            }
        }

        /// <summary>
        /// If the outer border is at most one pixel wide or high, a single line is drawn instead of
        /// a rectangle. Each left and top coordinate gets the frame's AutoScrollPosition multiplied
        /// by 1/scale added, and widths and heights pass through unchanged. The inner rectangle is
        /// drawn only when it is at least 1 by 1, which needs an outer rectangle of 3 by 3 or more.
        /// </summary>
        public override void DrawSelected(Graphics g, float scale)
		{

            if (OuterBorderRect.Width <= 1)
            {
                g.DrawScaledLine(scale, pageFrame.OuterSelectionPen, OuterBorderRect.Left + (1f/scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f / scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Left + (1f / scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Bottom + (1f / scale) * pageFrame.AutoScrollPosition.Y);
            }
            else if (OuterBorderRect.Height <= 1)
            {
                g.DrawScaledLine(scale, pageFrame.OuterSelectionPen, OuterBorderRect.Left + (1f / scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f / scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Right + (1f / scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f / scale) * pageFrame.AutoScrollPosition.Y);
            }
            else
            {
                g.DrawScaledRectangle(scale, pageFrame.OuterSelectionPen, OuterBorderRect.Left + (1f / scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f / scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Width, OuterBorderRect.Height);
            }
			if (InnerBorderRect.Width >= 1 && InnerBorderRect.Height >= 1) 
			{
                g.DrawScaledRectangle(scale, pageFrame.InnerSelectionPen, InnerBorderRect.Left + (1f / scale) * pageFrame.AutoScrollPosition.X, InnerBorderRect.Top + (1f / scale) * pageFrame.AutoScrollPosition.Y, InnerBorderRect.Width, InnerBorderRect.Height);
			}
		}

		/// <summary>
		/// Same shapes as DrawSelected, with the reference pen for the outer border; the inner
		/// border still uses the inner selection pen.
		/// </summary>
		public override void DrawReference(Graphics g, float scale)
		{
			if (OuterBorderRect.Width <= 1)
			{
                g.DrawScaledLine(scale, pageFrame.ReferencePen, OuterBorderRect.Left + (1f / scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f / scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Left + (1f / scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Bottom + (1f / scale) * pageFrame.AutoScrollPosition.Y);
			} 
			else if (OuterBorderRect.Height <= 1)
			{
                g.DrawScaledLine(scale, pageFrame.ReferencePen, OuterBorderRect.Left + (1f / scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f / scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Right + (1f / scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f / scale) * pageFrame.AutoScrollPosition.Y);
			} 
			else 
			{
                g.DrawScaledRectangle(scale, pageFrame.ReferencePen, OuterBorderRect.Left + (1f / scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f / scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Width, OuterBorderRect.Height);
			}
			if (InnerBorderRect.Width >= 1 && InnerBorderRect.Height >= 1) 
			{
                g.DrawScaledRectangle(scale, pageFrame.InnerSelectionPen, InnerBorderRect.Left + (1f / scale) * pageFrame.AutoScrollPosition.X, InnerBorderRect.Top + (1f / scale) * pageFrame.AutoScrollPosition.Y, InnerBorderRect.Width, InnerBorderRect.Height);
			}
		}

		/// <summary>
		/// Same layout, with the highlight pen outside and the inner selection pen inside.
		/// </summary>
		public override void DrawHighlited(Graphics g, float scale)
		{
			if (OuterBorderRect.Width <= 1)
			{
                g.DrawScaledLine(scale, pageFrame.HilightPen, OuterBorderRect.Left + (1f / scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f / scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Left + (1f / scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Bottom + (1f / scale) * pageFrame.AutoScrollPosition.Y);
			} 
			else if (OuterBorderRect.Height <= 1) 
			{
                g.DrawScaledLine(scale, pageFrame.HilightPen, OuterBorderRect.Left + (1f / scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f / scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Right + (1f / scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f / scale) * pageFrame.AutoScrollPosition.Y);
			} 
			else 
			{
                g.DrawScaledRectangle(scale, pageFrame.HilightPen, OuterBorderRect.Left + (1f / scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f / scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Width, OuterBorderRect.Height);
			}
			if (InnerBorderRect.Width >= 1 && InnerBorderRect.Height >= 1) 
			{
                g.DrawScaledRectangle(scale, pageFrame.InnerSelectionPen, InnerBorderRect.Left + (1f / scale) * pageFrame.AutoScrollPosition.X, InnerBorderRect.Top + (1f / scale) * pageFrame.AutoScrollPosition.Y, InnerBorderRect.Width, InnerBorderRect.Height);
			}
		}

		/// <summary>
		/// Same layout, with the border pen outside and the inner selection pen inside.
		/// </summary>
		public override void DrawBorder(Graphics g, float scale)
		{
			if (OuterBorderRect.Width <= 1)
			{
                g.DrawScaledLine(scale, pageFrame.BorderPen, OuterBorderRect.Left + (1f / scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f / scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Left + (1f / scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Bottom + (1f / scale) * pageFrame.AutoScrollPosition.Y);
			} 
			else if (OuterBorderRect.Height <= 1) 
			{
                g.DrawScaledLine(scale, pageFrame.BorderPen, OuterBorderRect.Left + (1f / scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f / scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Right + (1f / scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f / scale) * pageFrame.AutoScrollPosition.Y);
			} 
			else 
			{
                g.DrawScaledRectangle(scale, pageFrame.BorderPen, OuterBorderRect.Left + (1f / scale) * pageFrame.AutoScrollPosition.X, OuterBorderRect.Top + (1f / scale) * pageFrame.AutoScrollPosition.Y, OuterBorderRect.Width, OuterBorderRect.Height);
			}
			if (InnerBorderRect.Width >= 1 && InnerBorderRect.Height >= 1) 
			{
                g.DrawScaledRectangle(scale, pageFrame.InnerSelectionPen, InnerBorderRect.Left + (1f / scale) * pageFrame.AutoScrollPosition.X, InnerBorderRect.Top + (1f / scale) * pageFrame.AutoScrollPosition.Y, InnerBorderRect.Width, InnerBorderRect.Height);
			}
		}
		
		/// <summary>
		/// The background pass draws only the image and leaves the label out.
		/// </summary>
		public override void DrawForBackground(System.Drawing.Graphics g, float scale)
		{
            if (imageRenderer!=null) 
			{
				imageRenderer.DrawForBackground(g, scale);
			}
		}
	}
}
