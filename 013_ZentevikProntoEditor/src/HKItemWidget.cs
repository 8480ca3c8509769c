using System.Drawing;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Hot key widget that wraps an activity item.
	/// </summary>
	public class HKItemWidget : HKWidget
	{
		#region Private Members
		/// <summary>
		/// Model item whose Position and Dimension are mirrored here in unzoomed units; location
		/// and size hold the zoomed on-canvas values.
		/// </summary>
		protected Item item;
		protected Pronto.Common.ImageSource image;
		protected Label label;
		protected ImageRenderer imageRenderer;
		protected LabelRenderer labelRenderer;

		protected System.Drawing.Color backgroundColor;

		/// <summary>
		/// Added to the zoomed position, so changing it shifts every widget on the view without
		/// touching the model coordinates.
		/// </summary>
		protected System.Drawing.Point origin = new Point(); //having the effect of changing view level translation easily

		protected System.Drawing.Point position = new Point();
		protected System.Drawing.Size dimension = new Size();
		#endregion
		
		#region Life Cycle

		/// <summary>
		/// Hot key widget that wraps an activity item.
		/// </summary>
		/// <param name="view">the parent view for the hot key widget</param>
		/// <param name="element">activity item which needs to be wrapped</param>
		public HKItemWidget(ActivityFrame view, Item element):base(view)
		{
			item = element;
			//set the locations and sizes
			this.position = item.Position;
			this.dimension = item.Dimension;

			// Screen coordinates round up: with zoom 1.5 a position of 7 gives Ceiling(10.5) = 11,
			// plus origin.X.
			this.location.X = System.Convert.ToInt32(System.Math.Ceiling((double)(position.X * zoom))) + origin.X;
			this.location.Y = System.Convert.ToInt32(System.Math.Ceiling((double)(position.Y*zoom))) + origin.Y;
			this.size.Width = System.Convert.ToInt32(System.Math.Ceiling((double)(dimension.Width * zoom)));
			this.size.Height = System.Convert.ToInt32(System.Math.Ceiling((double)(dimension.Height * zoom)));

			//set the label
			this.label = item.Label;
			// Created before ComputeBorderRectangle so the override can give the renderer its
			// LabelRect; the image renderer stays null until Image or BackGroundColor is set.
			this.labelRenderer = new LabelRenderer(this.label, this);

			ComputeBorderRectangle();
			
			// Subscribed for the widget's lifetime; Dispose removes the same handler so the item
			// does not keep this widget alive.
			item.ItemAttributeChanged += new System.EventHandler<ItemAttributeChangeEventArgs>((this.OnItemAttributeChanged));
		}
		#endregion
		
		#region Interface

		/// <summary>
		/// Dispose method
		/// </summary>
		/// <param name="disposing"> Whether to dispose managed resource.</param>
		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing) //dispose managed resource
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
						// Removing a new delegate works because delegates compare equal by target
						// and method.
						item.ItemAttributeChanged -= new System.EventHandler<ItemAttributeChangeEventArgs>((this.OnItemAttributeChanged));

					}
					finally
					{
						// Runs even if a renderer's Dispose throws, so the base always releases
						// its resources.
						base.Dispose(disposing);
					}
				}
			}//if disposed
		}

		/// <summary>
		///  The represented element.
		/// </summary>
		public override Element Element {get {return item;}}

		/// <summary>
		/// Check whether the given activity element is the one represented by this widget.
		/// a widget may contain/associates with other activity elements such as relationship,
		/// command and label.
		/// </summary>
		/// <param name="elem"> activity element to be checked </param>
		/// <returns> true if the given element is the one represented by this widget; otherwise false</returns>
		public override bool IsRelated(Element elem)
		{
			return object.ReferenceEquals(elem, this.item);
		}

		/// <summary>
		/// Zoom factor for current widget. This value may be derived from its parent view or be set individually.
		/// </summary>
		public override float ZoomFactor
		{
			set 
			{
				// Exact float comparison; an unchanged zoom skips the recompute and redraw.
				if (zoom == value) return;
				zoom = value;

				// Every zoom change recomputes from the unzoomed position and dimension, so
				// rounding does not build up over repeated zooms.
				location.X = System.Convert.ToInt32(System.Math.Ceiling((double)(position.X * zoom))) + origin.X;
				location.Y = System.Convert.ToInt32(System.Math.Ceiling((double)(position.Y*zoom))) + origin.Y;
				size.Width = System.Convert.ToInt32(System.Math.Ceiling((double)(dimension.Width * zoom)));
				size.Height = System.Convert.ToInt32(System.Math.Ceiling((double)(dimension.Height * zoom)));
				
				ComputeBorderRectangle();

				view.Invalidate(InvalidateRect);
			}

			get {return zoom;}
		}
		
		/// <summary>
		/// view level translation origin
		/// </summary>
		public virtual Point Origin
		{
			get {return origin;}
			set
			{
				if (origin == value) return;

				// Offset is old minus new origin, so subtracting it moves location by exactly the
				// change: origin 0 to 10 moves location.X from 30 to 40.
				Point offset = new Point(origin.X - value.X, origin.Y-value.Y);

				origin = value;

				location.X = location.X - offset.X;
				location.Y = location.Y - offset.Y;
				
				ComputeBorderRectangle();

				view.Invalidate(InvalidateRect);
			}
		}
				
		/// <summary>
		/// Position of top left corner in relation to its parent's coordinates.
		/// </summary>
		public virtual Point Position
		{
			get { return position; }

			set
			{
				if (position == value) return;
				
				position = value;

				// Only location changes here; size depends on dimension and zoom alone.
				location.X = System.Convert.ToInt32(System.Math.Ceiling((double)(position.X * zoom))) + origin.X;
				location.Y = System.Convert.ToInt32(System.Math.Ceiling((double)(position.Y*zoom))) + origin.Y;

				ComputeBorderRectangle();
				view.Invalidate(InvalidateRect);
			}
		}

		/// <summary>
		/// The width and height of the widget.
		/// </summary>
		public virtual Size Dimension
		{
			get {return dimension;}

			set
			{
				if (dimension == value) return;
				
				dimension = value;
				
				size.Width = System.Convert.ToInt32(System.Math.Ceiling((double)(dimension.Width * zoom)));
				size.Height = System.Convert.ToInt32(System.Math.Ceiling((double)(dimension.Height * zoom)));

				ComputeBorderRectangle();
				view.Invalidate(InvalidateRect);
			}
		}

		/// <summary>
		/// Location of top left corner
		/// </summary>
		public override System.Drawing.Point Location
		{
			get {return location;}

			set
			{
				if (location == value) return;
				
				// Converts back to unzoomed units: strip the origin, divide by zoom and round up.
				// At zoom 2, screen X 21 with origin 0 gives position 11, which shows at 22, so
				// the round trip may shift by a pixel.
				value.X = value.X - origin.X;
				value.Y = value.Y - origin.Y;

				Point offset = new Point();
				offset.X = System.Convert.ToInt32(System.Math.Ceiling((double)(value.X / zoom)));
				offset.Y = System.Convert.ToInt32(System.Math.Ceiling((double)(value.Y / zoom)));

				// Goes through Position so the recompute and redraw run only when the unzoomed
				// value actually changes.
				this.Position = offset;
			}
		}


		/// <summary>
		/// Size of current widget.
		/// </summary>
		public override System.Drawing.Size Size
		{
			get {return size;}

			set
			{
				if (size == value) return;
				
				Size offset = new Size();
				// value.Width / zoom is float division because zoom is a float; at zoom 1.5 a
				// width of 10 gives Ceiling(6.67) = 7.
				offset.Width = System.Convert.ToInt32(System.Math.Ceiling((double)(value.Width / zoom)));
				offset.Height = System.Convert.ToInt32(System.Math.Ceiling((double)(value.Height / zoom)));

				this.Dimension = offset;
			}
		}

		/// <summary>
		/// Compute the area bounded by the border with possible certain contract/expand  
		/// to accomodate other pixels.
		/// </summary>
		public override void ComputeBorderRectangle()
		{
			base.ComputeBorderRectangle();
			if (labelRenderer != null) 
			{
				// Label bounds use unzoomed Position and Dimension, not location and size.
				labelRenderer.LabelRect = new Rectangle(this.Position, this.Dimension);
			}
		
		}
		/// <summary>
		/// Set a temp text for the label portion of the hot key widget
		/// </summary>
		/// <param name="text">Text to display</param>
		public override void SetTempLabel(string text)
		{
			// Changes only the renderer's text; the Label model stays as it was.
			this.labelRenderer.LabelText = text;
			view.Invalidate(InvalidateRect);
		}

		/// <summary>
		/// Determine whether a widget is allowed to move to a certain area.
		/// </summary>
		/// <param name="offset"> The target location </param>
		/// <param name="area"> Valid target area </param>
		/// <returns> true if target is allowed; otherwise false </returns>
		public override bool IsMoveAllowed(Point offset, Rectangle area)
		{
			// Uses the current zoomed size, and a partial overlap with the area is enough to allow
			// the move.
			Rectangle target = new Rectangle(offset,size);
			if (area.IntersectsWith(target))
				return true;
			else return false;
		}

		/// <summary>
		/// Move widget temporarily to a certain spot.
		/// </summary>
		/// <param name="offset"> Location to move to </param>
		public override void TemporarilyMoveTo(Point offset)
		{
			// Invalidates both old and new bounds so no trace is left behind at the old spot.
			view.Invalidate(InvalidateRect);
			// Goes through Location, which converts to an unzoomed Position; the wrapped item's
			// Position is not changed.
			this.Location = offset;
			if (labelRenderer != null)
			{
				labelRenderer.LabelRect = new Rectangle(this.Position, this.Dimension);
			}
			if (imageRenderer != null)
			{
				imageRenderer.ImageRect = new Rectangle(this.Position, this.Dimension);
			}

			view.Invalidate(InvalidateRect);
		}

		/// <summary>
		/// Reset temporary offset to the original position
		/// </summary>
		public override void ResetTemporaryOffset()
		{
			view.Invalidate(InvalidateRect);
			// Restores from the model, undoing any TemporarilyMoveTo.
			this.Position = item.Position;
			if (labelRenderer != null)
			{
				labelRenderer.LabelRect = new Rectangle(this.Position, this.Dimension);
			}
			if (imageRenderer != null)
			{
				imageRenderer.ImageRect = new Rectangle(this.Position, this.Dimension);
			}
			 
			view.Invalidate(InvalidateRect);
		}

		/// <summary>
		/// Draw the widget by its renderers (image and label)
		/// </summary>
		/// <param name="g">The graphics context for drawing</param>
		/// <param name="scale"> print factor </param>	
		public override void Draw(Graphics g, float scale)
		{	
			if (imageRenderer != null)
			{
				this.imageRenderer.Draw(g, scale);
			}
			if (labelRenderer != null)
			{
				this.labelRenderer.Draw(g, scale);	
			}		
		}

		public override void DrawSelectionState(Graphics g, float scale)
		{
            // Handle vertical line
            if (OuterBorderRect.Width <= 1)
            {
                Zentevik.Pronto.Editor.ViewModel.Scaling.DrawScaledLine(g, scale, view.OuterSelectionPen,
                    OuterBorderRect.Left, OuterBorderRect.Top, OuterBorderRect.Left, OuterBorderRect.Bottom);
            }
            // Handle horizontal line
            else if (OuterBorderRect.Height <= 1)
            {
                Zentevik.Pronto.Editor.ViewModel.Scaling.DrawScaledLine(g, scale, view.OuterSelectionPen,
                    OuterBorderRect.Left, OuterBorderRect.Top, OuterBorderRect.Right, OuterBorderRect.Top);
            }
            // Handle everything else
            else
            {
                Zentevik.Pronto.Editor.ViewModel.Scaling.DrawScaledRectangle(g, scale, view.OuterSelectionPen,
                     OuterBorderRect.Left, OuterBorderRect.Top, OuterBorderRect.Width, OuterBorderRect.Height);
            }
            
			// The inner outline is skipped when the border has shrunk below one pixel in either
			// direction.
			if (InnerBorderRect.Width >= 1 && InnerBorderRect.Height >=1)
			{
                Zentevik.Pronto.Editor.ViewModel.Scaling.DrawScaledRectangle(g, scale, view.InnerSelectionPen,
                    InnerBorderRect.Left, InnerBorderRect.Top, InnerBorderRect.Width, InnerBorderRect.Height);
			}
		}

		/// <summary>
		/// The wrapped activity item
		/// </summary>
		public virtual Item Item
		{
			get {return item;}
		}

		public virtual Pronto.Common.ImageSource Image 
		{
			get { return image; }
			set
			{
				if (image == value) return;
				image = value;
				// The image renderer is created on first use; later changes only update it.
				if (imageRenderer == null)
					imageRenderer = new ImageRenderer(this, image);
				else
					imageRenderer.Image = image;
			
				view.Invalidate(InvalidateRect);
			}
		}

		public virtual System.Drawing.Color BackGroundColor
		{
			get {return backgroundColor;}
			set
			{
				if (backgroundColor == value) return;
				backgroundColor = value;
				if (imageRenderer == null)
					imageRenderer = new ImageRenderer(this, backgroundColor);
				else
					imageRenderer.BackGroundColor = backgroundColor ;
				
				view.Invalidate(InvalidateRect);

			}

		}

		public virtual Label Label
		{
			get { return label; }
			set
			{
				if (label == value) return;
				
				label = value;
				// The old renderer is disposed and replaced, never reused, even when the new label
				// is null.
				if (labelRenderer != null)
				{
					labelRenderer.Dispose();
				}

				labelRenderer = new LabelRenderer(label, this);
				labelRenderer.LabelRect = new Rectangle(this.Position, this.Dimension);
				
				view.Invalidate(InvalidateRect);
			}
		}
		#endregion
		#region Internal Methods

		/// <summary>
		/// Event handler for attribtue change event of the represented element 
		/// </summary>
		/// <param name="sender">sender of the event</param>
		/// <param name="e">associated event arguments</param>
		private void OnItemAttributeChanged(object sender, ItemAttributeChangeEventArgs e)
		{
			// Changes made by this widget's own view are ignored, so the widget does not redraw
			// twice for its own edits.
			if (object.ReferenceEquals(e.Initiator, view))
				return;

			// The local item hides the field; handlers use the event sender.
			Item item = sender as Item;
			if (item == null)
				return;

			if (e.DimensionChanged)
				this.HandleDimensionChangedEvent(item);

			if (e.PositionChanged)
				this.HandlePositionChangedEvent(item);
		
			if (e.LabelChanged)
				this.HandleLabelChangedEvent(item, e.LabelEventArgs);
		}

		public void HandleDimensionChangedEvent(Item item)
		{
			view.Invalidate(this.InvalidateRect);
			this.Dimension = item.Dimension;
			// imageRenderer is null until an image or background colour has been set.
			labelRenderer.LabelRect = new Rectangle(this.Position, this.Dimension);
			if (imageRenderer != null)
				imageRenderer.ImageRect = new Rectangle(this.Position, this.Dimension);
			view.Invalidate(this.InvalidateRect);

			// Ensure that the selection outline is recalculated
			view.SelectWidget(item);
		}

		public void HandlePositionChangedEvent(Item item)
		{
			view.Invalidate(this.InvalidateRect);
			this.Position = item.Position;
			labelRenderer.LabelRect = new Rectangle(this.Position, this.Dimension);
			if (imageRenderer != null)
				imageRenderer.ImageRect = new Rectangle(this.Position, this.Dimension);
			view.Invalidate(this.InvalidateRect);

			// Ensure that the selection outline is recalculated
			view.SelectWidget(item);
		}

		public void HandleLabelChangedEvent(Item item, LabelEventArgs e)
		{
			// Replacing the Label creates a new renderer, and the update calls below then act on
			// that new renderer.
			this.Label = item.Label;

			// Symbol usage and text both need the text rebuilt, so either flag calls UpdateText,
			// and it may run twice.
			if (e.SymbolUsageChanged)
			{
				this.labelRenderer.UpdateText();
			}

			if (e.TextChanged)
			{
				this.labelRenderer.UpdateText();
			}
					
			if (e.AlignmentChanged)
			{
				this.labelRenderer.UpdateAlignment();
			}

			if (e.FontChanged || e.StyleChanged || e.BoldChanged || e.ItalicChanged)
			{
				this.labelRenderer.UpdateFont();
			}

			if (e.ColorChanged)
			{
				this.labelRenderer.UpdateColor();
			}
			
			view.Invalidate(this.InvalidateRect);

			// Ensure that the selection outline is recalculated
			view.SelectWidget(item);
		}


		#endregion
	}
}
