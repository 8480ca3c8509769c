using System;
using System.Drawing;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.ViewModel;
using Zentevik.Pronto.Editor.Properties;

namespace Zentevik.Pronto.Editor {
	/// <summary>
	/// Draws a widget's picture, or a solid fill where no picture is set. It owns the fill brush,
	/// so dispose it when done.
	/// </summary>
	public class ImageRenderer : IDisposable {
		#region Private Member variables
		private ImageSource image;
		private Widget widget;
		private Color backgroundColor;
		private SolidBrush backgroundColorBrush;
		private bool disposed;
		private Rectangle imageRect;
		#endregion

		#region Public Properties
		public ImageSource Image {
			get { return image; }
			set { image = value; }
		}
		public Color BackGroundColor {
			set {
				// Setting the same colour keeps the current brush; a new colour drops it so the
				// next fill builds one in that colour.
				if (backgroundColor != value) {
					backgroundColor = value;
					BackGroundColorBrush = null;
				}
			}
		}
		public Rectangle ImageRect {
			get { return imageRect; }
			set { imageRect = value; }
		}
		#endregion

		#region Private Properties
		/// <summary>
		/// The getter never returns null and builds the brush on first use. Assigning a different
		/// brush disposes the old one first.
		/// </summary>
		private SolidBrush BackGroundColorBrush {
			get {
				if (backgroundColorBrush == null) {
					backgroundColorBrush = new SolidBrush(backgroundColor);
				}
				return backgroundColorBrush;
			}
			set {
				if (backgroundColorBrush != value) {
					if (backgroundColorBrush != null) {
						backgroundColorBrush.Dispose();
						backgroundColorBrush = null;
					}
					backgroundColorBrush = value;
				}
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="widget"></param>
		/// <param name="image"></param>
		public ImageRenderer(Widget widget, ImageSource image) {
			this.widget = widget;
			BackGroundColor = Color.Black;
			Image = image;
			ImageRect = widget.Bounds;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="widget"></param>
		/// <param name="backgroundColor"></param>
		public ImageRenderer(Widget widget, Color backgroundColor) {
			Image = null;
			BackGroundColor = backgroundColor;
			this.widget = widget;
			ImageRect = widget.Bounds;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="hkwidget"></param>
		/// <param name="image"></param>
		public ImageRenderer(HKWidget hkwidget, ImageSource image) {
			BackGroundColor = Color.Black;
			Image = image;
			ImageRect = hkwidget.Bounds;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="hkitemwidget"></param>
		/// <param name="image"></param>
		public ImageRenderer(HKItemWidget hkitemwidget, ImageSource image) {
			BackGroundColor = Color.Black;
			Image = image;
			ImageRect = new Rectangle(hkitemwidget.Position, hkitemwidget.Dimension);
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="hardkeywidget"></param>
		/// <param name="backgroundColor"></param>
		public ImageRenderer(HKWidget hardkeywidget, Color backgroundColor) {
			Image = null;
			BackGroundColor = backgroundColor;
			ImageRect = hardkeywidget.Bounds;
		}
		#endregion

		#region IDisposable Interface
		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Dispose
		/// </summary>
		/// <param name="disposing"></param>
		private void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					if (BackGroundColorBrush != null) {
						BackGroundColorBrush = null;
					}
				}
				disposed = true;
			}
		}
		#endregion

		#region Drawing
		/// <summary>
		/// Draws an image at the location of the its widget.
		/// </summary>
		/// <param name="g"></param>
		/// <param name="scale"></param>
		public void Draw(Graphics g, float scale) {
			DrawAt(g, ImageRect, scale);
		}
		/// <summary>
		/// Draws an image at the specified location.
		/// </summary>
		/// <param name="g"></param>
		/// <param name="location"></param>
		/// <param name="scale"></param>
		public void DrawAt(Graphics g, Point location, float scale) {
			// Only the origin moves; the size still comes from ImageRect.
			Rectangle destinationRect = new Rectangle(location, ImageRect.Size);
			DrawAt(g, destinationRect, scale);
		}
		/// <summary>
		/// Draws the image at the the specified destination rectangle.
		/// </summary>
		/// <param name="g"></param>
		/// <param name="destinationRect"></param>
		/// <param name="scale"></param>
		public void DrawAt(Graphics g, Rectangle destinationRect, float scale) {
			// A null picture falls back to the solid fill, so colour-only renderers use this same
			// path.
			if (image != null) {
                DrawImage(g, destinationRect, scale);
			} else {
                DrawBackground(g, destinationRect, scale);
			}
		}
		/// <summary>
		/// Draw an image at the specified location
		/// </summary>
		/// <param name="g"></param>
		/// <param name="destRect"></param>
		/// <param name="scale"></param>
		public void DrawImage(Graphics g, Rectangle destRect, float scale) {
            // There is no null check here, unlike DrawAt. Call this only while Image is set.
            image.Draw(g, destRect, scale);
		}

        /// <summary>
        /// Draw a background in the specified destination rectangle.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="destRect"></param>
        /// <param name="scale"></param>
        public void DrawBackground(Graphics g, Rectangle destRect, float scale) {
            Scaling.FillScaledRectangle(g, scale, BackGroundColorBrush, destRect);
        }
		/// <summary>
		/// Draws the image for making the background of other widgets.
		/// </summary>
		/// <param name="g"></param>
		/// <param name="scale"></param>
		public void DrawForBackground(Graphics g, float scale) {
			Draw(g, scale);
		}
		/// <summary>
		/// Draws the image at its own size.
		/// </summary>
		/// <param name="g"></param>
		/// <param name="scale"></param>
		public void DrawUnscaled(Graphics g, float scale) {
			// Rectangle is a struct, so resizing this copy leaves ImageRect unchanged. The
			// position comes from ImageRect and the size from the picture. For example, a 40x20
			// picture at (5,5) draws over (5,5,40,20) whatever size ImageRect has.
			Rectangle destinationRect = ImageRect;
			// With no picture the fill covers ImageRect at its own size.
			if (image != null) {
				destinationRect.Size = image.Size;
			}
			DrawAt(g, destinationRect, scale);
		}

        /// <summary>
        /// srcRect picks the part of the picture to draw. Image must be set, as in the other
        /// DrawImage.
        /// </summary>
        public void DrawImage(Graphics g, Rectangle destRect, Rectangle srcRect, float scale) {
            image.Draw(g, destRect, srcRect, scale);
        }
		#endregion
    }
}
