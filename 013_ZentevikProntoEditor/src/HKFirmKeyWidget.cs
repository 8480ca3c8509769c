using System.Drawing;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// HKWidget that represents a firm key
    /// </summary>
    public class HKFirmKeyWidget : HKItemWidget
    {
        #region Private Members

        /// <summary>
        /// Same object as the base item, kept as a FirmKey for its image, colour and event.
        /// </summary>
        FirmKey firmkey = null;
        #endregion

        #region Life Cycle
        /// <summary>
        /// HKWidget that represents a firm key
        /// </summary>
        /// <param name="view">widget canvas</param>
        /// <param name="key">firm key to be represented</param>
        public HKFirmKeyWidget(ActivityFrame view, FirmKey key):base(view, key)
        {
            firmkey = key;
           
            //load firm key image 
            if (firmkey.Image != null)
            {
                // The image renderer is created before backgroundColor is assigned, so the base
                // constructor's ComputeBorderRectangle call did not see it; the call below sets
                // its ImageRect.
                image = firmkey.Image.ImageData;
                imageRenderer = new ImageRenderer(this, image);
            }
            backgroundColor = firmkey.BackgroundColor;

            // Either way the renderer ends up with the firm key's background colour, whether or
            // not an image was loaded.
            if (imageRenderer == null)
                imageRenderer = new ImageRenderer(this, backgroundColor);
            else
                imageRenderer.BackGroundColor = backgroundColor;

            ComputeBorderRectangle();
            
            firmkey.FirmKeyAttributeChanged += new System.EventHandler<FirmKeyAttributeChangeEventArgs>((this.OnFirmKeyAttributeChanged));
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
                try
                {
                    if (disposing) //dispose managed resource
                    {
                        // Unsubscribes before the base Dispose removes the item handler and
                        // disposes the renderers.
                        firmkey.FirmKeyAttributeChanged -= new System.EventHandler<FirmKeyAttributeChangeEventArgs>((this.OnFirmKeyAttributeChanged));
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }

		}//Dispose

	
		/// <summary>
		/// Type of the widget 
		/// </summary>
		public override WidgetType Type {get {return WidgetType.FirmkeyWidget;}}

		/// <summary>
		/// Check whether the given activity element is the one represented by this widget.
		/// a widget may contain/associates with other activity elements such as relationship,
		/// command and label.
		/// </summary>
		/// <param name="elem"> activity element to be checked </param>
		/// <returns> true if the given element is the one represented by this widget; otherwise false</returns>
		public override bool IsRelated(Element elem)
		{
			return object.ReferenceEquals(elem, this.firmkey);
		}

		/// <summary>
		/// Compute the area bounded by the border with possible certain contract/expand  
		/// to accomodate other pixels.
		/// </summary>
		public override void ComputeBorderRectangle()
		{
			base.ComputeBorderRectangle();
			if (imageRenderer != null)
			{
				// This override sets ImageRect on every border recompute, so the image follows
				// zoom, position and size changes.
				imageRenderer.ImageRect = new Rectangle(this.Position, this.Dimension);
			}
		}
		/// <summary>
		/// Access the encapsulated firmkey
		/// </summary>
		public FirmKey FirmKey{get{return firmkey;}}

   		/// <summary>
		/// Id of the represented firm key
		/// </summary>
		public KeyId KeyId{get {return firmkey.KeyId;}}

		#endregion
		/// <summary>
		/// Update image of the represented firmkey.
		/// </summary>
		public void UpdateImage()
		{
			if (firmkey.Image != null)
			{
				// A missing image maps to null; the background colour stays in the renderer.
				this.Image = firmkey.Image.ImageData;
			}
			else this.Image = null;
			view.Invalidate(InvalidateRect);
		}

		/// <summary>
		/// Update all attributes of the embedded firmkey to ensure that the widget represenation is synchronized with the actual firmkey
		/// representation
		/// </summary>
		public void UpdateAllAtributes()
		{
			this.view.Invalidate(this.InvalidateRect);
			// Each setter returns early when unchanged, so only differing attributes cause work.
			this.Position = firmkey.Position;
			this.Dimension = firmkey.Dimension;
			this.Label = firmkey.Label;
			UpdateImage();
			this.BackGroundColor = firmkey.BackgroundColor;
			this.view.Invalidate(this.InvalidateRect);
		}

		/// <summary>
		/// Event handler to handle attribute change events of the represented firmkey
		/// </summary>
		/// <param name="sender">sender of the event</param>
		/// <param name="e">attachedeventArgs</param>
		private void OnFirmKeyAttributeChanged(object sender, FirmKeyAttributeChangeEventArgs e)
		{
			// Only the first matching flag is handled; a punch-through change refreshes
			// everything, image and colour included.
			if (e.PunchThroughChanged)
			{
				this.UpdateAllAtributes();
			}

			else if (e.ImageChanged)
			{
				this.UpdateImage();
			}

			else if (e.BackColorChanged)
			{
				this.BackGroundColor = firmkey.BackgroundColor;
			}

            // Ensure that the selection outline is recalculated
            view.SelectWidget(sender as FirmKey);

		}
    }
}
