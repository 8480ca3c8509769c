using System;
using System.Drawing;
using System.Windows.Forms;


namespace Zentevik.Pronto.Editor {
    /// <summary>
    /// HKWidget is the basic group of PRONTO elements. It looks like a white
    /// rectangle with black border. It occupates a area in the view. The size 
    /// of this area is differerent among diffrent editor.
    /// </summary>
    public abstract class HKWidget : IDisposable
    {
        #region Attribute

        /// <summary>
        /// The setters call view.Invalidate, so view must not be null once any setter runs.
        /// </summary>
        protected ActivityFrame view;
        protected Point  location = new Point(0, 0);
        protected Size   size = new Size(0, 0);
        protected float  zoom = 1.0f;

        /// <summary>
        /// These stay empty rectangles until Location, Size or ZoomFactor first changes, because
        /// the constructor does not compute them.
        /// </summary>
        protected Rectangle outerborder;
        protected Rectangle innerborder;
        protected Rectangle invalidatearea;           // include selection square
        protected bool      selected;
        protected bool      disposed;

        #endregion

        public HKWidget( ActivityFrame view) { this.view = view; }

        #region IDisposable Support

		public virtual void Dispose()
		{
			Dispose(true);
			// Dispose(true) has already run, so the finalizer is suppressed to keep it from
			// running again.
			System.GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// The only effect, whether disposing or finalizing, is to set this flag.
			this.disposed = true;
		}

		~HKWidget()
		{
			Dispose(false);
		}

		#endregion


        #region Bounds Check Property

        /// <summary>
        /// Get the Bounds area of this widget.
        /// </summary>
        public virtual Rectangle Bounds
        {
            get { return new Rectangle( Location, Size); }
        }
        #endregion

        #region Selection Property

        /// <summary>
        /// Get the selection state.
        /// </summary>
        public virtual bool Selected
        {
            get { return selected; }
            set 
            { 
                // Selection changes no geometry, so the stored InvalidateRect is reused without
                // recomputing it.
                if( selected == value )   return;
                selected = value;
                view.Invalidate( InvalidateRect);    
            }
        }
        #endregion

        #region Geometry Related Property

        /// <summary>
        /// Get the location of this widget.
        /// </summary>
        public virtual Point Location  
        {
            get { return location; }
            set 
            { 
                // Equal values return early so that no repaint is queued for them.
                if( location == value ) return;
                location = value;
                // The borders are recomputed before invalidating, so the view repaints the area
                // the new geometry covers.
                ComputeBorderRectangle();
                view.Invalidate( InvalidateRect );
            }
        }

        /// <summary>
        /// The size iff the borber rectangle of the widget.
        /// </summary>
        public virtual Size Size
        {
            get { return size; }
            set 
            { 
                if( size == value) return;
                size = value;
                ComputeBorderRectangle();
                view.Invalidate( InvalidateRect );
            }
        }

        /// <summary>
        /// Get the zoom factor of this widget.
        /// </summary>
        public virtual float ZoomFactor
        {
            get { return zoom; }
            set 
            { 
                // This is an exact float comparison, so a zoom that differs only by rounding still
                // recomputes and repaints.
                if( zoom == value ) return;
                zoom = value;
                ComputeBorderRectangle();
                view.Invalidate( InvalidateRect );
            }
        }

        /// <summary>
        /// Get the larger border rectangle of this widget in the coordinate of
        /// view.
        /// </summary>
        public virtual Rectangle OuterBorderRect { get { return outerborder; } }

        /// <summary>
        /// Get the smaller border rectangle of this widget in the coordinate of
        /// view.
        /// </summary>
        public virtual Rectangle InnerBorderRect { get { return innerborder; } }

        /// <summary>
        /// Get the invalidate rectangle of this widget in the coordinate of view.
        /// </summary>
        public virtual Rectangle InvalidateRect { get { return invalidatearea; } }

        #endregion

        /// <summary>
        /// Get the graphics element type of this widget.
        /// </summary>
        public virtual WidgetType Type { get { return WidgetType.UnknownWidget; } }

        #region Hit Test Mathods

        /// <summary>
        /// If p ( given in view's coordinate frame) is contained in
        /// this widget, return truem otherwise, return false.
        /// </summary>
        /// <param name="point">The test point given in view's coordinate frame</param>
        /// <returns>it hits this widget or not</returns>
        public virtual bool Contains( Point point) { return Bounds.Contains( point); }

        #endregion

        #region Selecting Geometry Operations

        /// <summary>
        /// Calculate the border and selection rectangle accroding to the size and
        /// location of this widget.
        /// </summary>
        public virtual void ComputeBorderRectangle()
        {
            // Bounds is virtual, so an override also moves these three rectangles. With Bounds
            // (10,10,50,30) the result is outer (10,10,49,29), inner (11,11,47,27) and invalidate
            // (9,9,52,32).
            outerborder = Bounds;
            // Width and height shrink by one because a rectangle outline drawn by GDI+ covers one
            // extra pixel on the right and bottom, so this outline stays inside Bounds.
            outerborder.Width--;
            outerborder.Height--;

            // With a size under 3 the inner width or height goes negative; for example, size (2,2)
            // gives an inner width of -1.
            innerborder = new Rectangle( outerborder.X+1, outerborder.Y+1, 
                                         outerborder.Width-2, outerborder.Height-2);

            // invalidatearea is used for invalidate view when widget changes.
            invalidatearea = Bounds;
            // The repaint area reaches one pixel past Bounds on every side.
            invalidatearea.X--;
            invalidatearea.Y--;
            invalidatearea.Width+=2; 
            invalidatearea.Height+=2;
        }
        #endregion

        #region TempLabel
        /// <summary>
        /// Show a temporary label on the widget. For PageLabel Widget only.
        /// </summary>
        public virtual void SetTempLabel( string text)
        {
        }
        #endregion

        #region TemporarilyMove
        /// <summary>
        /// If an element can be moved to a new location.
        /// </summary>
        /// <param name="offset">New location</param>
        /// <param name="area">crop the element</param> 
        /// <returns>If it is allowed to move the widget to the new location</returns>
        public virtual bool IsMoveAllowed( Point offset, Rectangle area)
        {
            // By default a widget refuses every temporary move, whatever the offset and area.
            return false;
        }

        /// <summary>
        /// Temporary move the widget to a new location.
        /// </summary>
        /// <param name="offset">New location</param>
        public virtual void TemporarilyMoveTo( Point offset)
        {
        }
 
        /// <summary>
        /// Reset the offset which is used for temporarily move to original.
        /// </summary>
        public virtual void ResetTemporaryOffset()
        {
        }
        #endregion
        
		#region Draw
		/// <summary>
		/// If the element reference to the same element as this widget.
		/// </summary>
		/// <param name="elem">Check this element</param>
        /// <returns>If the element reference to the same element as this widget.</returns>
		public abstract bool IsRelated(Element elem);
		public abstract Element Element {get;}

		/// <summary>
		/// Draw this widget on given graphcd scaled to given factor
		/// </summary>
		/// <param name="g">The graphics device</param>
		/// <param name="scale">The scale factor</param>
        public abstract void Draw(Graphics g, float scale);

        /// <summary>
        /// Draw the selection indicator for this widget on given graphcd scaled to given factor
        /// </summary>
        /// <param name="g">The graphics device</param>
        /// <param name="scale">The scale factor</param>
        public abstract void DrawSelectionState(Graphics g, float scale);
        #endregion

	}
}
