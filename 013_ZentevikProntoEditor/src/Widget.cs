namespace Zentevik.Pronto.Editor
{
    using System;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    using Zentevik.Pronto.Editor.ViewModel;

    /// <summary>
    /// Base for every element on a page. It holds selection, reference, highlight and visibility
    /// state and asks the enclosing page frame to repaint when these change. It computes and
    /// hit-tests the eight resize handles. Most drawing and geometry members are empty here and
    /// left to derived classes.
    /// </summary>
    public class Widget : IDisposable
    {
        /// <summary>
        /// enclosing pageframe
        /// </summary>
        protected PageFrame pageFrame;

        /// <summary>
        /// the data element associated to this widget
        /// </summary>
        protected Element element;

        /// <summary>
        /// indicates whether the widget is visible or not
        /// </summary>
        protected bool visible = true;

        /// <summary>
        /// indicates whether the widget is selected or not
        /// </summary>
        protected bool selected;

        /// <summary>
        /// indicates whether the widget is a reference widget or not
        /// </summary>
        protected bool reference;

        /// <summary>
        /// indicates whether the widget is focused or not
        /// </summary>
        protected bool focused;

        /// <summary>
        /// indicates whether the widget is highlighted or not
        /// </summary>
        protected bool highlighted;

        /// <summary>
        /// rectangle representing the outer border of the widget
        /// </summary>
        protected Rectangle outerBorderRect;

        /// <summary>
        /// rectangle representing the inner border of the widget
        /// </summary>
        protected Rectangle innerBorderRect;

        /// <summary>
        /// position of the upper left corner of the widget
        /// </summary>
        protected Point location;

        /// <summary>
        /// size of the widget
        /// </summary>
        protected Size size;

        /// <summary>
        /// collection of rectangles that comprise the draggable edge of the widget
        /// </summary>
        protected Collection<Rectangle> dragRectangles = new Collection<Rectangle>();

        /// <summary>
        /// rectangle that is to be invalidated when the widget changes
        /// </summary>
        protected Rectangle invalidateRect;

        /// <summary>
        /// the zoom mode of the widget
        /// </summary>
        protected ZoomMode zoom;
        /// <summary>
        /// Set once by Dispose(bool) so that later calls, including the finalizer's, do nothing.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// initializes a new instance of the Widget class
        /// </summary>
        /// <param name="pageFrame">enclosing pageframe</param>
        public Widget(PageFrame pageFrame)
        {
            this.pageFrame = pageFrame;
            // OuterBorderRect is virtual, so a derived override runs here before the derived
            // constructor body; it must not rely on fields set there. With the base getter this
            // copies the still-default outer border rectangle.
            this.invalidateRect = this.OuterBorderRect;
        }

        /// <summary>
        /// destructor that tidies up garbage
        /// </summary>
        ~Widget()
        {
            // Passes false because other managed objects may already have been finalized at this
            // point.
            this.Dispose(false);
        }
        #region IDisposable Members
        /// <summary>
        /// Releases the unmanaged resources used by the Widget and optionally releases the managed resources.
        /// </summary>
        public virtual void Dispose()
        {
            this.Dispose(true);
            // After explicit disposal the finalizer is no longer needed, so it is suppressed to
            // avoid a second Dispose(false) run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// releases resources allocated to this Widget
        /// </summary>
        /// <param name="disposing">indicates whether it is safe to access Disposable members</param>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            this.disposed = true;
        }
        #endregion

        /// <summary>
        /// Gets the data element of the Widget
        /// </summary>
        public virtual Element DataElement
        {
            // The base widget has no data element; callers must expect null unless a derived class
            // overrides this.
            get { return null; }
        }

        /// <summary>
        /// Gets a rectangle representing the outline of the Widget
        /// </summary>
        public virtual Rectangle Bounds
        {
            // Built from the unscaled Location and Size; it can differ from OuterBorderRect, which
            // derived classes compute.
            get { return new Rectangle(this.Location, this.Size); }
        }

        /// <summary>
        /// Provides read/write access to the <see cref="selected"/> flag.
        /// </summary>
        public virtual bool Select
        {
            get
            {
                return this.selected;
            }

            set
            {
                if (this.selected != value)
                {
                    this.selected = value;
                    // Deselecting also clears the reference flag, so a widget never stays a
                    // reference once it is deselected. Selecting it again starts without a
                    // reference.
                    if (!this.selected)
                    {
                        this.reference = false;
                    }

                    // Repaints the current invalidation rectangle so the selection indicator is
                    // drawn or erased.
                    this.pageFrame.Invalidate(this.InvalidateRect);
                }
            }
        }

        /// <summary>
        /// Provides read/write access to the state of the selection
        /// reference. If the widget is selected and <see cref="reference"/>
        /// is true, the widget is actually a reference widget.
        /// </summary>
        public virtual bool SelectionReference
        {
            get
            {
                // Reference counts only while selected. A leftover reference flag on an unselected
                // widget reads as false.
                if (this.selected && this.reference)
                {
                    return true;
                }

                return false;
            }

            set
            {
                if (this.reference != value)
                {
                    // On an unselected widget the set is ignored and no repaint happens. Select
                    // must be set to true before a reference can be set.
                    if (this.selected)
                    {
                        this.reference = value;
                        this.pageFrame.Invalidate(this.InvalidateRect);
                    }
                }
            }
        }

        /// <summary>
        /// Provides read/write access to the <see cref="focused"/> flag.
        /// </summary>
        public virtual bool Focus
        {
            get
            {
                return this.focused;
            }

            set
            {
                // Unlike the other flags, a focus change does not repaint the widget.
                if (this.focused != value)
                {
                    this.focused = value;
                }
            }
        }

        /// <summary>
        /// Provides read/write access to the <see cref="highlighted"/> flag.
        /// </summary>
        public virtual bool Highlight
        {
            get
            {
                return this.highlighted;
            }

            set
            {
                if (this.highlighted != value)
                {
                    // Highlighting changes only the look, so the widget area is repainted without
                    // recomputing geometry.
                    this.highlighted = value;
                    this.pageFrame.Invalidate(this.InvalidateRect);
                }
            }
        }

        /// <summary>
        /// Provides read/write access to the <see cref="visible"/> flag.
        /// </summary>
        public virtual bool Visible
        {
            get
            {
                return this.visible;
            }

            set
            {
                if (this.visible != value)
                {
                    // Hiding or showing repaints the widget area; geometry stays as it was.
                    this.visible = value;
                    this.pageFrame.Invalidate(this.InvalidateRect);
                }
            }
        }

        /// <summary>
        /// Provides read/write access to the <see cref="location"/> property.
        /// </summary>
        public virtual Point Location
        {
            get
            {
                return this.location;
            }

            set
            {
                if (this.location != value)
                {
                    this.location = value;
                    // Border first, then the drag handles that read it, then the invalidation
                    // rectangle. No repaint is requested here, so the caller must invalidate after
                    // moving.
                    this.ComputeBorderRectangle();
                    this.ComputeDragRectangles();
                    this.ComputeInvalidationRectangle();
                }
            }
        }

        /// <summary>
        /// Provides read/write access to the <see cref="size"/> property.
        /// </summary>
        public virtual Size Size
        {
            get
            {
                return this.size;
            }

            set
            {
                if (this.size != value)
                {
                    this.size = value;
                    // Same order as for Location. Resizing requests no repaint either.
                    this.ComputeBorderRectangle();
                    this.ComputeDragRectangles();
                    this.ComputeInvalidationRectangle();
                }
            }
        }

        /// <summary>
        /// Gets the drag rectangles.
        /// </summary>
        /// <value>The drag rectangles.</value>
        public Collection<Rectangle> DragRectangles
        {
            get { return this.dragRectangles; }
        }

        /// <summary>
        /// Provides read/write access to the <see cref="zoom"/> mode.
        /// </summary>
        public virtual ZoomMode ZoomMode
        {
            get
            {
                return this.zoom;
            }

            set
            {
                if (this.zoom != value)
                {
                    // Zoom changes the on-screen geometry, so all three rectangles are recomputed
                    // before the new invalidation rectangle is repainted.
                    this.zoom = value;
                    this.ComputeBorderRectangle();
                    this.ComputeDragRectangles();
                    this.ComputeInvalidationRectangle();
                    this.pageFrame.Invalidate(this.InvalidateRect);
                }
            }
        }

        /// <summary>
        /// Gets the outer border rectangle.
        /// </summary>
        public virtual Rectangle OuterBorderRect
        {
            get { return this.outerBorderRect; }
        }

        /// <summary>
        /// Gets the inner border rectangle
        /// </summary>
        public virtual Rectangle InnerBorderRect
        {
            get { return this.innerBorderRect; }
        }

        /// <summary>
        /// Gets the invalidate rectangle.
        /// </summary>
        /// <value>The invalidate rectangle.</value>
        public virtual Rectangle InvalidateRect
        {
            get { return this.invalidateRect; }
        }

        /// <summary>
        /// Gets the type of the widget.
        /// </summary>
        /// <value>The type.</value>
        public virtual WidgetType Type
        {
            get
            {
                return WidgetType.UnknownWidget;
            }
        }

        /// <summary>
        /// checks whter the widget is a containing itself the given element
        /// </summary>
        /// <param name="elem">element to check containment for</param>
        /// <returns>true if contained</returns>
        public virtual bool IsRelated(Element elem)
        {
            return false;
        }

        /// <summary>
        /// checks whether a given point - this point should be translated
        /// into coordinate space relative to the page - is contained within
        /// the widget
        /// </summary>
        /// <param name="point">point to check for containment</param>
        /// <returns>whether the point is contained or not</returns>
        public virtual bool Contains(Point point)
        {
            // The base widget never reports a hit, so it cannot be picked with the mouse unless a
            // derived class overrides this.
            return false;
        }

        /// <summary>
        /// Gets the contained elements.
        /// </summary>
        /// <param name="elements">The elements.</param>
        public virtual void GetContainedElements(out Collection<Element> elements)
        {
            // Set to null rather than an empty collection; callers must check for null before
            // iterating.
            elements = null;
        }

        /// <summary>
        /// computes the rectangles that comprise the draggable edge of the
        /// widget
        /// </summary>
        public virtual void ComputeDragRectangles()
        {
            Rectangle rect;
            int size;

            // The order of the eight handles is fixed: clockwise from top-left (top-left, top,
            // top-right, right, bottom-right, bottom, bottom-left, left). IsDragResizePossible
            // maps index to direction by this order, so both must change together.
            this.dragRectangles.Clear();

            // Handles sit inside the outer border rectangle, flush with its edges.
            // ComputeBorderRectangle must therefore run first, or the handles are placed around a
            // stale border.
            rect = this.OuterBorderRect;
            size = this.pageFrame.DragRectWidth;
            this.dragRectangles.Add(new Rectangle(rect.Left, rect.Top, size, size));
            this.dragRectangles.Add(
                new Rectangle(rect.Left + 1 + (rect.Width / 2) - (size / 2), rect.Top, size, size));
            this.dragRectangles.Add(new Rectangle(rect.Right - size, rect.Top, size, size));
            this.dragRectangles.Add(
                new Rectangle(rect.Right - size, rect.Top + 1 + (rect.Height / 2) - (size / 2), size, size));
            this.dragRectangles.Add(new Rectangle(rect.Right - size, rect.Bottom - size, size, size));
            this.dragRectangles.Add(
                new Rectangle(rect.Left + 1 + (rect.Width / 2) - (size / 2), rect.Bottom - size, size, size));
            this.dragRectangles.Add(new Rectangle(rect.Left, rect.Bottom - size, size, size));
            this.dragRectangles.Add(
                new Rectangle(rect.Left, rect.Top + 1 + (rect.Height / 2) - (size / 2), size, size));
        }

        /// <summary>
        /// computes the outer border rectangle of the widget
        /// </summary>
        public virtual void ComputeBorderRectangle()
        {
        }

        /// <summary>
        /// Computes the invalidation rectangle.
        /// </summary>
        public virtual void ComputeInvalidationRectangle()
        {
        }

        /// <summary>
        /// Sets the temp label.
        /// </summary>
        /// <param name="tempLabel">The temp label.</param>
        public virtual void SetTempLabel(string tempLabel)
        {
        }

        /// <summary>
        /// Determines whether move is allowed with the specified new location.
        /// </summary>
        /// <param name="newLocation">The new location.</param>
        /// <param name="pageRect">The page rect.</param>
        /// <returns>
        /// 	<c>true</c> if [is move allowed] [the specified new location]; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsMoveAllowed(Point newLocation, Rectangle pageRect)
        {
            // The base widget refuses every move.
            return false;
        }

        /// <summary>
        /// moves the widget temporarily by a certain offset; correcting for the zoom factor
        /// </summary>
        /// <param name="tempOffset">offset by which to move the button</param>
        public virtual void TemporarilyMoveBy(Point tempOffset)
        {
            // Without an explicit choice, the offset is corrected for the zoom factor.
            this.TemporarilyMoveBy(tempOffset, true);
        }

        /// <summary>
        /// moves the widget temporarily by a certain offset
        /// </summary>
        /// <param name="tempOffset">offset by which to move the button</param>
        /// <param name="correctForZoomFactor">indicates whether the move should be corrected for the zoom factor</param>
        public virtual void TemporarilyMoveBy(Point tempOffset, bool correctForZoomFactor)
        {
        }

        /// <summary>
        /// resets the widets temporary settings
        /// </summary>
        public virtual void ResetTemporaryOffset()
        {
        }

        /// <summary>
        /// draws the widget while it is temporarily dragged
        /// </summary>
        public virtual void DrawTemporarily()
        {
        }

        /// <summary>
        /// Resizes the with the given drag resize.
        /// </summary>
        /// <param name="tempOffset">The temp offset.</param>
        /// <param name="dr">The dr.</param>
        public virtual void TemporarilyResizeBy(Point tempOffset, DragResize dr)
        {
        }

        /// <summary>
        /// temporarily resizes the widget by a certain offset and a given <see cref="DragResize">direction</see>
        /// preserving the widjet's aspect ratio
        /// </summary>
        /// <param name="tempOffset">offset by which to resize the widget</param>
        /// <param name="dr">direction in which the widget's edge is dragged for resizing</param>
        public virtual void TemporarilyResizeWithAspectRatio(Point tempOffset, DragResize dr)
        {
        }

        /// <summary>
        /// draws a part of the widget
        /// </summary>
        /// <param name="g">graphics object to draw with</param>
        /// <param name="scale">scale factor for drawing</param>
        public virtual void Draw(Graphics g, float scale)
        {
        }
        /// <summary>
        /// Draws the button at the specified location.
        /// </summary>
        /// <param name="g">The graphics object to be drawn on.</param>
        /// <param name="position">The location that should be used for drawing.</param>
        /// <param name="scale">factor to use for scaling.</param>
        public virtual void DrawAt(Graphics g, Point position, float scale)
        {
        }

        /// <summary>
        /// Draws the object at given location.
        /// </summary>
        /// <param name="g">The graphics object to be drawn on.</param>
        /// <param name="x">The location that should be used for drawing in horizontal direction.</param>
        /// <param name="y">The location that should be used for drawing in vertical direction.</param>
        /// <param name="scale">The factor to use for scaling.</param>
        public virtual void DrawAt(Graphics g, int x, int y, float scale)
        {
            this.DrawAt(g, new Point(x, y), scale);
        }

        /// <summary>
        /// Draws the object at given location.
        /// </summary>
        /// <param name="g">The graphics object to be drawn on.</param>
        /// <param name="fx">The location that should be used for drawing in horizontal direction.</param>
        /// <param name="fy">The location that should be used for drawing in vertical direction.</param>
        /// <param name="scale">The factor to use for scaling.</param>
        public virtual void DrawAt(Graphics g, float fx, float fy, float scale)
        {
            // The casts truncate toward zero, so 3.9 draws at 3 and -3.9 at -3.
            this.DrawAt(g, new Point((int)fx, (int)fy), scale);
        }

        /// <summary>
        /// Draws the selected indicator for the widget
        /// </summary>
        /// <param name="g">graphics object to draw with</param>
        /// <param name="scale">scale factor for drawing</param>
        public virtual void DrawSelected(Graphics g, float scale)
        {
        }

        /// <summary>
        /// highlights the widgets if it is highlightened
        /// </summary>
        /// <param name="g">graphics object to draw with</param>
        /// <param name="scale">scale factor for drawing</param>
        public virtual void DrawHighlited(Graphics g, float scale)
        {
        }

        /// <summary>
        /// draws the outer  border of the widget
        /// </summary>
        /// <param name="g">graphics object to draw with</param>
        /// <param name="scale">scale factor for drawing</param>
        public virtual void DrawBorder(Graphics g, float scale)
        {
        }

        /// <summary>
        /// draws the inner border around the widget if the widget is a reference widget
        /// </summary>
        /// <param name="g">graphics object to draw with</param>
        /// <param name="scale">scale factor for drawing</param>
        public virtual void DrawReference(Graphics g, float scale)
        {
        }

        /// <summary>
        /// draws the appropriate background for the thumbnail (used for on widgets like toggle edits, +/-edits etc.)
        /// the appropriate backgrounds are needed because the off background will be drawn underneath the widget
        /// when clicking by the activation browse
        /// </summary>
        /// <param name="g">graphics object to draw with</param>
        /// <param name="scale">scale factor for drawing</param>
        public virtual void DrawForBackground(Graphics g, float scale)
        {
        }

        /// <summary>
        /// draws feedback for emphasis of actions
        /// </summary>
        /// <param name="g">graphics object to draw with</param>
        /// <param name="scale">scale factor for drawing</param>
        public virtual void DrawForActions(Graphics g, float scale)
        {
        }

        /// <summary>
        /// draw the sizing info, when dragging resizing
        /// </summary>
        /// <param name="g">graphics object to draw with</param>
        /// <param name="scale">scale factor for drawing</param>
        public virtual void DrawDragRectangles(Graphics g, float scale)
        {
            // An empty widget gets no handles drawn and its drag rectangles are left as they were.
            if (this.Size.Height == 0 || this.Size.Width == 0)
            {
                return;
            }

            // Handles are recomputed on every draw so they follow the current border even if it
            // changed without going through Location, Size or ZoomMode.
            this.ComputeDragRectangles();

            for (int i = 0; i < this.dragRectangles.Count; i++)
            {
                Rectangle rect = this.dragRectangles[i];
                // AutoScrollPosition is negative once the frame is scrolled, so adding it shifts
                // the handle up or left. It is divided by scale before the rectangle goes to
                // Scaling with that same scale, e.g. scroll -40 at scale 2 adds -20.
                // Convert.ToInt32 rounds to the nearest integer, sending halves to the even
                // neighbour.
                rect.X += Convert.ToInt32(1 / scale * this.pageFrame.AutoScrollPosition.X);
                rect.Y += Convert.ToInt32(1 / scale * this.pageFrame.AutoScrollPosition.Y);
                Scaling.FillScaledRectangle(g, scale, Brushes.White, rect);
                Scaling.DrawScaledRectangle(g, scale, Pens.Gray, rect);
                // Each black line spans the edge minus one pixel at both ends, so it covers the
                // gray outline except at the four corner pixels, which stay gray.
                Scaling.DrawScaledLine(g, scale, Pens.Black, rect.Left + 1, rect.Top, rect.Right - 1, rect.Top);
                Scaling.DrawScaledLine(g, scale, Pens.Black, rect.Right, rect.Top + 1, rect.Right, rect.Bottom - 1);
                Scaling.DrawScaledLine(g, scale, Pens.Black, rect.Left + 1, rect.Bottom, rect.Right - 1, rect.Bottom);
                Scaling.DrawScaledLine(g, scale, Pens.Black, rect.Left, rect.Top + 1, rect.Left, rect.Bottom - 1);
            }
        }

        /// <summary>
        /// checks whther we are in draggin resizing state for the widget,
        /// i.e. checks whether the mouse cursor position <paramref name="curPoint"/> is on a
        /// draggable edge of the widget
        /// </summary>
        /// <param name="curPoint">current position of the mouse cursor, i.e. where the mouse was clicked to
        /// stat drag resizing</param>
        /// <returns>which drag resizing is allowed in direction of the edge where the mouse-click occured</returns>
        public virtual DragResize IsDragResizePossible(Point curPoint)
        {
            // The point is scaled by the zoom factor, truncating toward zero, into the space the
            // drag rectangles were computed in. The rectangles are not recomputed here, so they
            // reflect the last ComputeDragRectangles call.
            curPoint.X = (int)(curPoint.X * this.pageFrame.ZoomFactor);
            curPoint.Y = (int)(curPoint.Y * this.pageFrame.ZoomFactor);
            // The first handle containing the point wins. On a widget narrower or lower than two
            // handle widths the handles overlap, and the earlier index takes precedence. The count
            // guards make a shorter or empty collection return None instead of throwing.
            if (0 < this.dragRectangles.Count)
            {
                Rectangle rect = this.dragRectangles[0];
                if (rect.Contains(curPoint))
                {
                    return DragResize.TopLeft;
                }
            }

            if (1 < this.dragRectangles.Count)
            {
                Rectangle rect = this.dragRectangles[1];
                if (rect.Contains(curPoint))
                {
                    return DragResize.Top;
                }
            }

            if (2 < this.dragRectangles.Count)
            {
                Rectangle rect = this.dragRectangles[2];
                if (rect.Contains(curPoint))
                {
                    return DragResize.TopRight;
                }
            }

            if (3 < this.dragRectangles.Count)
            {
                Rectangle rect = this.dragRectangles[3];
                if (rect.Contains(curPoint))
                {
                    return DragResize.Right;
                }
            }

            if (4 < this.dragRectangles.Count)
            {
                Rectangle rect = this.dragRectangles[4];
                if (rect.Contains(curPoint))
                {
                    return DragResize.BottomRight;
                }
            }

            if (5 < this.dragRectangles.Count)
            {
                Rectangle rect = this.dragRectangles[5];
                if (rect.Contains(curPoint))
                {
                    return DragResize.Bottom;
                }
            }

            if (6 < this.dragRectangles.Count)
            {
                Rectangle rect = this.dragRectangles[6];
                if (rect.Contains(curPoint))
                {
                    return DragResize.BottomLeft;
                }
            }

            if (7 < this.dragRectangles.Count)
            {
                Rectangle rect = this.dragRectangles[7];
                if (rect.Contains(curPoint))
                {
                    return DragResize.Left;
                }
            }

            return DragResize.None;
        }
    }
}
