/*
 * Shows one image inside a rounded outline on a RadioButton base, painting the outline, the image
 * and the empty-state fill itself. The image comes from the Image or ImageSource property or from
 * a dropped file; when one of these replaces imgLocal, it raises ImageChanged with the new source
 * and repaints. The outline and fill shapes are two GraphicsPath objects cached from the client
 * size and rebuilt after the resize handler clears them. The pens, brush and paths belong to the
 * control and are released in Dispose.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Collections.Specialized;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Controls
{
	public class ImagePreviewControl : RadioButton
	{
		private ImageSource imgLocal;
		private string imagepath ;

		/// <summary>
		/// Normal passes an area inset by 2 px to DrawBestFit. NoResize draws at scale 1.0 clipped
		/// to the outline. ZoomImageWithMargins passes an area inset by a height-based margin.
		/// </summary>
		public enum EnumDrawMode
		{
			Normal,
			NoResize,
			ZoomImageWithMargins
		}
		private EnumDrawMode eDrawMode;
		
		private Pen penActiveBorder;
		private Pen penInactiveBorder;
		private GraphicsPath pathBorder;
		private GraphicsPath pathClientArea;
		private SolidBrush brushFillColor;

		private System.ComponentModel.IContainer components;

		public event EventHandler<ImagePreviewControlEventArgs> ImageChanged;

		#region Base Class Property Hidings
		/// <summary>
		/// These get-only `new` properties stop callers holding an ImagePreviewControl from
		/// changing what the constructor set through base; a RadioButton reference still can.
		/// </summary>
		[ReadOnly(true)]
		public new System.Windows.Forms.FlatStyle FlatStyle
		{
			get
			{
				return base.FlatStyle;
			}
		}
		
		[Browsable(false)]
		public new Image BackgroundImage
		{
			get
			{
				return base.BackgroundImage;
			}
		}
		
		[Browsable(false)]
		public new ImageLayout BackgroundImageLayout
		{
			get
			{
				return base.BackgroundImageLayout;
			}
		}

		[Browsable(false)]
		public new bool AutoCheck
		{
			get
			{
				return base.AutoCheck;
			}
		}

		[Browsable(false)]
		public new ContentAlignment ImageAlign
		{
			get
			{
				return base.ImageAlign;
			}
		}
		#endregion

		[Category("Appearance")]
		[Description("Colour to be filled in the control if no image is present")]
		public Color FillColor
		{
			set
			{
				// The brush is changed in place, so the next empty-state paint uses the new colour
				// without building a new brush.
				this.brushFillColor.Color = value;
				this.Refresh();
			}
			
			get
			{
				return this.brushFillColor.Color;
			}
		}

		[Category("Appearance")]
		[Description("Image drawing mode")]
		public EnumDrawMode DrawMode
		{
			get
			{
				return eDrawMode;
			}
			
			set
			{
				eDrawMode = value;
				this.Refresh();
			}
		}

		[Category("Appearance")]
		[Description("Border colour when activated")]
		public Color ActiveBorderColor
		{
			set
			{
				this.penActiveBorder.Color = value;
				this.Refresh();
			}
			
			get
			{
				return this.penActiveBorder.Color;
			}
		}

		[Description("Border colour when inactive")]
		public Color InactiveBorderColor
		{
			get
			{
				return this.penInactiveBorder.Color;
			}
					
			set
			{
				this.penInactiveBorder.Color = value;
				this.Refresh();
			}
		}

		[Description("Bitmap to be displayed on the control")]
		[Browsable(true)]
		[Category("Appearance")]
		public Bitmap Image
		{
			set
			{
				// A fresh ImageSource is built and ImageChanged raised on every assignment, even
				// of the same bitmap; ImagePath is left as it was.
				imgLocal = new ImageSource();
				imgLocal.FromBitmap(value);
				
				if(this.ImageChanged != null)
					this.ImageChanged(this,new ImagePreviewControlEventArgs(imgLocal));
				
				this.Refresh();
			}
			
			get
			{
				if(imgLocal == null)
					return null;

				Bitmap img = (Bitmap)imgLocal;
				
				return img;
			}
		}

		[Browsable(false)]
		[ReadOnly(true)]
		public ImageSource ImageSource
		{
			set
			{
				// Only a different reference is stored, so assigning the current source again
				// raises no event and causes no repaint.
				if(imgLocal != value)
				{
					imgLocal = value;

					if(this.ImageChanged != null)
						this.ImageChanged(this,new ImagePreviewControlEventArgs(imgLocal));
					
					this.Refresh();
				}
			}
			
			get
			{
				return imgLocal;
			}
		}

		public string ImagePath
		{
			set
			{
				this.imagepath = value;
			}
			get
			{
				return imagepath;
			}
		}
		

		[Browsable(false)]
		private GraphicsPath BorderPath
		{
			get
			{
				// Built once and cached until the resize handler assigns null. The corner size d
				// is 10% of the client height, and each arc sits in a d×d square. For a 100×50
				// client, d is 5 and the outline spans (0,0) to (99,49).
				if(pathBorder == null)
				{
					pathBorder = new GraphicsPath();
										
					RectangleF rect = this.ClientRectangle;
					
					float x1 = rect.Left;
					// Right and Bottom lie one past the last pixel; subtracting 1 keeps the
					// outline on visible pixels.
					float x2 = rect.Right - 1;

					float y1 = rect.Top;
					float y2 = rect.Bottom - 1;
					
					float d = rect.Height * 0.1f;

					// Left edge
					pathBorder.AddLine(new PointF(x1,y2 - d),new PointF(x1,y1 + d));
				
					// Top-Left Corner
					pathBorder.AddArc(new RectangleF(x1,y1,d,d),180,90);
				
					// Top Edge
					pathBorder.AddLine(new PointF(x1 + d,y1),new PointF(x2 - d,y1));
				
					// Top Right Corner
					pathBorder.AddArc(new RectangleF(x2 - d,y1,d,d),270,90);

					// Right Edge
					pathBorder.AddLine(new PointF(x2,y1 + d),new PointF(x2,y2 - d));

					// Bottom-Right Corner
					pathBorder.AddArc(new RectangleF(x2 - d,y2 - d,d,d),0,90);
				
					// Bottom Edge
					pathBorder.AddLine(new PointF(x2 - d,y2),new PointF(x1 + d,y2));
				
					// Bottom-Left Corner
					pathBorder.AddArc(new RectangleF(x1,y2 - d,d,d),90,90);

					// Close Figure
					pathBorder.CloseFigure();

				}

				return pathBorder;
			}
			
			set
			{
				// Assigning null disposes the cached path, which makes the getter rebuild it for
				// the current size.
				if(pathBorder != null)
					pathBorder.Dispose();

				pathBorder = value;
			}
		}

		[Browsable(false)]
		private GraphicsPath ClientAreaPath
		{
			get
			{
				if(pathClientArea == null)
				{
					pathClientArea = new GraphicsPath();

					RectangleF rect = this.ClientRectangle;
					// Shrinks the area by 1 px on every side so the fill stays inside the border.
					// A 100×50 client gives a rect at (1,1) sized 98×48, with d = 4.8.
					rect.Inflate(-1,-1);

					float x1 = rect.Left;
					float x2 = rect.Right - 1;

					float y1 = rect.Top;
					float y2 = rect.Bottom - 1 ;

					float d = rect.Height * 0.1f;

					// Left edge
					this.pathClientArea.AddLine(new PointF(x1,y2 - d),new PointF(x1,y1 + d));
				
					// Top-Left Corner
					this.pathClientArea.AddArc(new RectangleF(x1,y1,d,d),180,90);
				
					// Top Edge
					this.pathClientArea.AddLine(new PointF(x1 + d,y1),new PointF(x2 - d,y1));
				
					// Top Right Corner
					this.pathClientArea.AddArc(new RectangleF(x2 - d,y1,d,d),270,90);

					// Right Edge
					this.pathClientArea.AddLine(new PointF(x2,y1 + d),new PointF(x2,y2 - d));

					// Bottom-Right Corner
					this.pathClientArea.AddArc(new RectangleF(x2 - d,y2 - d,d,d),0,90);
				
					// Bottom Edge
					this.pathClientArea.AddLine(new PointF(x2 - d,y2),new PointF(x1 + d,y2));
				
					// Bottom-Left Corner
					this.pathClientArea.AddArc(new RectangleF(x1,y2 - d,d,d),90,90);

					// Close Figure
					this.pathClientArea.CloseFigure();

				}

				return pathClientArea;
			}
			
			set
			{
				if(pathClientArea != null)
					pathClientArea.Dispose();

				pathClientArea = value;
			}		
		}

		public ImagePreviewControl()
		{
			InitializeComponent();

			// The DragEnter and DragDrop handlers receive drops only when AllowDrop is true.
			base.AllowDrop = true;
			this.Checked = false;
			base.FlatStyle = FlatStyle.Standard;
			// AutoCheck lets a click check this control and clear sibling radio buttons in the
			// same container, so tiles sharing a parent act as a single-choice group.
			base.AutoCheck = true;

			imgLocal = null;
			penActiveBorder = new Pen(Color.Gold,2);
			penInactiveBorder = new Pen(Color.SkyBlue,2);
			brushFillColor = new SolidBrush(Color.White);
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			// Only the background comes from the base class. base.OnPaint is not called, so
			// everything else on the surface is drawn by the code below.
			base.OnPaintBackground (pe);

			pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

			// A disabled control shows only a system-coloured shape, skipping the image and the
			// checked-state border.
			if(!this.Enabled)
			{
				pe.Graphics.FillPath(SystemBrushes.Control,BorderPath);
				pe.Graphics.DrawPath(SystemPens.ControlDark,BorderPath);
				return;
			}
			
			if(imgLocal != null && imgLocal.Valid)
			{
				switch(this.eDrawMode)
				{
					case EnumDrawMode.Normal:
					{
						Rectangle rect = this.ClientRectangle;
						rect.Inflate(-2,-2);
						
						imgLocal.DrawBestFit(pe.Graphics,rect);
					}
					break;

					case EnumDrawMode.NoResize:
					{
						Point loc = this.ClientRectangle.Location;
						loc.X += 2;
						loc.Y += 2;

						// The container scopes the clip to the outline, so the clip is gone again
						// before the border is drawn below.
						GraphicsContainer container = pe.Graphics.BeginContainer();
						pe.Graphics.SetClip(BorderPath);

						imgLocal.Draw(pe.Graphics,loc,1.0f);
						
						pe.Graphics.EndContainer(container);
					}
					break;

					case EnumDrawMode.ZoomImageWithMargins:
					{
						// Best fit inside a margin as wide as the rounded corners (10% of the
						// height), so the image stays clear of the outline.
						Rectangle rect = this.ClientRectangle;
						// A 60 px high client gives a 6 px margin. A 15 px high client gives 1,
						// which is raised to the 2 px minimum.
						int margin = Math.Max(2, (int)(rect.Height * 0.1f));
						rect.Inflate(-margin,-margin);

						imgLocal.DrawBestFit(pe.Graphics,rect);
					}
					break;

					default:
						break;
				}
							
			}
			else
			{	
				// Without a valid image, only the 1 px inset client area is filled with FillColor.
				pe.Graphics.FillPath(brushFillColor,this.ClientAreaPath);
			}
				
			// The border is drawn last so it sits over the image. The checked state picks the
			// active pen (gold by default) or the inactive pen (sky blue by default).
			if(this.Checked == true)
				pe.Graphics.DrawPath(penActiveBorder,this.BorderPath);
			else
				pe.Graphics.DrawPath(this.penInactiveBorder,this.BorderPath);
		}

		/// <summary>
		/// Wired to both Resize and SizeChanged, so it runs twice for one size change. Clearing the
		/// cached paths makes the next paint rebuild them at the new size.
		/// </summary>
		private void ImagePreviewControl_SizeChanged(object sender, EventArgs e)
		{
			ClientAreaPath = null;
			BorderPath = null;
			this.Refresh();
		}

		private void PreviewPaneControl_DragEnter(object sender, DragEventArgs e)
		{
			if(e.Data.GetDataPresent(DataFormats.FileDrop) == true)
			{
				StringCollection col = (e.Data as DataObject).GetFileDropList();
				// Only the first dropped file is checked, and its extension is the text after the
				// last dot: "photo.jpg" gives "jpg". A name with no dot yields the whole name,
				// because LastIndexOf returns -1.
				int extstart = col[0].LastIndexOf('.');
				string ext = col[0].Substring(extstart+1);

				if(ImageSource.IsFormatSupported(ext) == true)
					e.Effect = DragDropEffects.All;
				else
					e.Effect = DragDropEffects.None;
			}
			else
				e.Effect = DragDropEffects.None;
		}

		private void PreviewPaneControl_DragDrop(object sender, DragEventArgs e)
		{
			StringCollection col = (e.Data as DataObject).GetFileDropList();

			// An empty drop list ends the drop without changing the image or ImagePath.
			if(col.Count <= 0)
				return;

			int extstart = col[0].LastIndexOf('.');
			string ext = col[0].Substring(extstart+1);

			if(ImageSource.IsFormatSupported(ext) == true)
			{
				imgLocal = new ImageSource();
				imagepath = col[0];
				imgLocal.FromFile(col[0]);

				if(this.ImageChanged != null)
					this.ImageChanged(this,new ImagePreviewControlEventArgs(imgLocal));

				this.Refresh();
			}
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				if(components != null)
					components.Dispose();
			}

			// The pens, paths and brush are released whether or not disposing is true, and their
			// fields are nulled afterwards.
			if(penActiveBorder != null)
				penActiveBorder.Dispose();

			if(penInactiveBorder != null)
				penInactiveBorder.Dispose();
			
			if(pathBorder != null)
				pathBorder.Dispose();
			
			if(pathClientArea != null)
				pathClientArea.Dispose();
			
			if(brushFillColor != null)
				brushFillColor.Dispose();
		
			imgLocal = null;

			penActiveBorder = null;
			penInactiveBorder = null;
			pathBorder = null;
			pathClientArea = null;
			brushFillColor = null;

			base.Dispose (disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// ImagePreviewControl
			// 
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.PreviewPaneControl_DragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.PreviewPaneControl_DragEnter);
			this.Resize += new System.EventHandler(this.ImagePreviewControl_SizeChanged);
			this.SizeChanged += new System.EventHandler(this.ImagePreviewControl_SizeChanged);
			this.ResumeLayout(false);

		}
		#endregion
	}

	/// <summary>
	/// Carries the ImageSource that the control holds at the moment ImageChanged is raised.
	/// </summary>
	public class ImagePreviewControlEventArgs : EventArgs
	{
		
		private ImageSource imgLocal;
		public ImageSource Image
		{
			set
			{
				imgLocal = value;
			}

			get
			{
				return imgLocal;
			}
		}

		public ImagePreviewControlEventArgs(ImageSource img)
		{
			this.imgLocal = img;
		}
	}
}
