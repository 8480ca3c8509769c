namespace Zentevik.Pronto.Controls
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// A user control to replace group boxes.
	/// </summary>
	public class GradientTitlePane : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// The system components
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/* Colors */
		private Color colorActiveTitleDark;
		private Color colorActiveTitleLight;
		private Color colorInactiveTitleDark;
		private Color colorInactiveTitleLight;
		private Color colorActiveBorder;
		private Color colorInactiveBorder;
		private Color colorFill;
		private Color colorActiveText;
		private Color colorInactiveText;
		private bool boolShowSeparator = true;
		/* Pens, brushes, fonts and paths */
		private System.Drawing.Pen penActiveBorder;
		private System.Drawing.Pen penInactiveBorder;
		private System.Drawing.Pen penActiveTitleEdge;
		private System.Drawing.Pen penInactiveTitleEdge;
		private System.Drawing.Brush brushActiveTitleText;
		private System.Drawing.Brush brushInactiveTitleText;
		private System.Drawing.Brush brushFill;
		private System.Drawing.Drawing2D.LinearGradientBrush brushActiveTitleGradient;
		private System.Drawing.Drawing2D.LinearGradientBrush brushInactiveTitleGradient;
		private System.Drawing.Font fontTitle;
		private System.Drawing.Drawing2D.GraphicsPath pathTitle;
		private System.Drawing.Drawing2D.GraphicsPath pathBorder;
		private bool boolActive;	// Active or inactive title
		private string textTitle = "";

		/// <summary>
		/// Initializes a new instance of the GradientTitlePane class.
		/// </summary>
		public GradientTitlePane() : base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Prevents this control from receiving the focus
			this.SetStyle(ControlStyles.Selectable, false);
			// UpdateStyles applies the changed style to a window handle that already exists.
			this.UpdateStyles();

			// Set resonable default values
			colorActiveTitleDark = Color.Gold;
			colorActiveTitleLight = Color.LemonChiffon;
			colorInactiveTitleDark = Color.DimGray;
			colorInactiveTitleLight = Color.Silver;
			colorActiveBorder = Color.Gold;
			colorInactiveBorder = Color.SkyBlue;
			colorFill = Color.FromArgb(255, 230, 235, 240);
			colorActiveText = Color.Black;
			colorInactiveText = Color.White;
			try
			{
				// If creating the font throws, the shared default font is used. Dispose checks for
				// that font so that a shared system object is never disposed.
				fontTitle = new Font("Trebuchet MS", 9.75f, FontStyle.Bold);
			}
			catch
			{
				fontTitle = System.Drawing.SystemFonts.DefaultFont;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			// The properties are read through their getters, which create any object still missing
			// just to dispose it. Assigning null afterwards goes through the setters, which find
			// nothing left to dispose.
			if (disposing)
			{
				ActiveBorderPen.Dispose();
				InactiveBorderPen.Dispose();
				ActiveTitleEdgePen.Dispose();
				InactiveTitleEdgePen.Dispose();
				ActiveTitleTextBrush.Dispose();
				InactiveTitleTextBrush.Dispose();
				FillColorBrush.Dispose();
				ActivePanelBrush.Dispose();
				InactivePanelBrush.Dispose();
				TitlePath.Dispose();
				BorderPath.Dispose();
				// The check is a reference comparison against the default font.
				if (fontTitle != null && fontTitle != System.Drawing.SystemFonts.DefaultFont)
				{
					fontTitle.Dispose();
				}
				ActiveBorderPen = null;
				InactiveBorderPen = null;
				ActiveTitleEdgePen = null;
				InactiveTitleEdgePen = null;
				ActiveTitleTextBrush = null;
				InactiveTitleTextBrush = null;
				FillColorBrush = null;
				ActivePanelBrush = null;
				InactivePanelBrush = null;
				TitlePath = null;
				BorderPath = null;
				fontTitle = null;
			}
			base.Dispose (disposing);
		}


		#region Component Designer generated code
		/// <summary>
		/// This method is required for Windows.Forms Designer support.
		/// 
		/// NOTE: The following procedure is required by the Windows.Forms Designer.
		///  It can be modified using the Windows.Forms Designer.
		///  Do not modify it using the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			//
			// GradientTitlePane
			//
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Name = "GradientTitlePane";
			this.Resize += new System.EventHandler(this.GradientTitlePane_Resize);
			this.SizeChanged += new System.EventHandler(this.GradientTitlePane_Resize);
			this.ResumeLayout(false);
		}
		#endregion


		/* Color properties */

		/// <summary>
		/// Gets or sets color of the upper half of an active title bar (if a title bar gradient is used) or color of an active title bar (if no title bar gradient is used).
		/// </summary>
		[Description("Specifies the title bar gradient end color of an active pane.")]
		[Category("Appearance")]
		[Browsable(true)]
		public Color ActiveTitleDarkColor
		{
			get
			{
				return colorActiveTitleDark;
			}
			set
			{
				colorActiveTitleDark = value;
				// The edge pen uses the dark colour, so it is dropped here as well as the
				// gradient. Setting either one to null disposes the old object, and the getter
				// rebuilds it lazily.
				ActiveTitleEdgePen = null;
				ActivePanelBrush = null;
				this.Refresh();
			}
		}

		/// <summary>
		/// Gets or sets color of the lower half of an active title bar.
		/// </summary>
		[Description("Specifies the title bar gradient start color of an active pane.")]
		[Category("Appearance")]
		[Browsable(true)]
		public Color ActiveTitleLightColor
		{
			get
			{
				return colorActiveTitleLight;
			}
			set
			{
				colorActiveTitleLight = value;
				ActivePanelBrush = null;
				this.Refresh();
			}
		}

		/// <summary>
		/// Gets or sets color of the upper half of an inactive title bar (if a title bar gradient is used) or color of an inactive title bar (if no title bar gradient is used).
		/// </summary>
		[Description("Specifies the title bar gradient end color of an inactive pane.")]
		[Category("Appearance")]
		[Browsable(true)]
		public Color InactiveTitleDarkColor
		{
			get
			{
				return colorInactiveTitleDark;
			}
			set
			{
				colorInactiveTitleDark = value;
				InactiveTitleEdgePen = null;
				InactivePanelBrush = null;
				this.Refresh();
			}
		}

		/// <summary>
		/// Gets or sets color of the lower half of an inactive title bar.
		/// </summary>
		[Description("Specifies the title bar gradient start color of an inactive pane.")]
		[Category("Appearance")]
		[Browsable(true)]
		public Color InactiveTitleLightColor
		{
			get
			{
				return colorInactiveTitleLight;
			}
			set
			{
				colorInactiveTitleLight = value;
				InactivePanelBrush = null;
				this.Refresh();
			}
		}

		/// <summary>
		/// Gets or sets border color of an active control.
		/// </summary>
		[Description("Specifies the border color of an active pane.")]
		[Category("Appearance")]
		[Browsable(true)]
		public Color ActiveBorderColor
		{
			get
			{
				return colorActiveBorder;
			}
			set
			{
				colorActiveBorder = value;
				ActiveBorderPen = null;
				this.Refresh();
			}
		}

		/// <summary>
		/// Gets or sets border color of an inactive control.
		/// </summary>
		[Description("Specifies the border color of an inactive pane.")]
		[Category("Appearance")]
		[Browsable(true)]
		public Color InactiveBorderColor
		{
			get
			{
				return colorInactiveBorder;
			}
			set
			{
				colorInactiveBorder = value;
				InactiveBorderPen = null;
				this.Refresh();
			}
		}

		/// <summary>
		/// Gets or sets fill color of the client area.
		/// </summary>
		[Description("Specifies the fill color for the client area.")]
		[Category("Appearance")]
		[Browsable(true)]
		public Color FillColor
		{
			get
			{
				return colorFill;
			}
			set
			{
				colorFill = value;
				FillColorBrush = null;
				this.Refresh();
			}
		}

		/// <summary>
		/// Gets or sets title text color of an active control.
		/// </summary>
		[Description("Specifies the title text color of an active pane.")]
		[Category("Appearance")]
		[Browsable(true)]
		public Color ActiveTextColor
		{
			get
			{
				return colorActiveText;
			}
			set
			{
				colorActiveText = value;
				ActiveTitleTextBrush = null;
				this.Refresh();
			}
		}

		/// <summary>
		/// Gets or sets title text color of an inactive control.
		/// </summary>
		[Description("Specifies the title text color of an inactive pane.")]
		[Category("Appearance")]
		[Browsable(true)]
		public Color InactiveTextColor
		{
			get
			{
				return colorInactiveText;
			}
			set
			{
				colorInactiveText = value;
				InactiveTitleTextBrush = null;
				this.Refresh();
			}
		}

		/// <summary>
		/// Gets or sets the title text.
		/// </summary>
		[Description("Specifies the title text.")]
		[Category("Appearance")]
		[Browsable(true)]
		[Localizable(true)]
		public string Title
		{
			get { return textTitle; }
			set
			{
				if (value == null)
				{
					textTitle = "";
					this.Refresh();
				}
				else
				{
					// Only the first line of the value that is not empty after trimming leading
					// whitespace is kept. If every line is empty, the last one is kept, so
					// textTitle ends up empty. A null value becomes an empty string.
					string[] _strLines = value.Split('\n', '\r');
					bool boolFound = false;
					for (int i = 0; !boolFound && i <= _strLines.GetUpperBound(0); i++) 
					{
						// TrimStart with an empty array removes leading whitespace only. Trailing
						// spaces remain.
						textTitle = _strLines[i].TrimStart(new char[0]);
						if (textTitle.Length > 0)
							boolFound = true;
					}
					this.Refresh();
				}
			}
		}

		/// <summary>
		/// Gets or sets the font used for the title text.
		/// </summary>
		[Description("Specifies the font used for the title text.")]
		[Category("Appearance")]
		[Browsable(true)]
		[Localizable(true)]
		public Font TitleFont
		{
			get
			{
				return fontTitle;
			}
			set
			{
				// Setting this does not repaint. Dispose later disposes the assigned font unless
				// it is the default font, so the control takes ownership of it.
				fontTitle = value;
			}
		}

		/// <summary>
		/// Show/hide the thin line that separates the title and client area.
		/// </summary>
		[Description("Specifies whether the separator between the title and client area should be displayed.")]
		[Category("Appearance")]
		[Browsable(true)]
		public bool ClientAreaSeparator
		{
			get
			{
				return boolShowSeparator;
			}
			set
			{
				boolShowSeparator = value;
				this.Refresh();
			}
		}

		/// <summary>
		/// Gets or sets whether the pane is shown as active or inactive.
		/// </summary>
		[Browsable (false)]
		public bool ShowActive
		{
			get
			{
				return boolActive;
			}
			set
			{
				boolActive = value;
				// Invalidate only queues a repaint, unlike the colour setters, which repaint at
				// once.
				this.Invalidate();
			}
		}

		/* Rectangle and path properties */

		/// <summary>
		/// Gets client (in control coordinate system) title pane rectangle.
		/// </summary>
		protected Rectangle TitleRect
		{
			get
			{
				System.Drawing.Rectangle _rect = this.Bounds;
				System.Drawing.Point _loc = this.Location;
				// Subtracting Location from Bounds gives the same size at 0,0, in the control's
				// own coordinates.
				_rect.Offset(-_loc.X, -this.Location.Y);
				// The title bar always has a fixed height of 24 pixels. It does not depend on the
				// title font.
				_rect.Height = 24;
				return _rect;
			}
		}

		/// <summary>
		/// Gets client (in control coordinate system) title text rectangle.
		/// </summary>
		protected Rectangle TextRect
		{
			get
			{
				System.Drawing.Rectangle _rect = this.TitleRect;
				// The text is inset 10 pixels on each side and 1 pixel at the top and bottom. On a
				// 200 pixel wide pane this gives a 180 by 22 box.
				_rect.Inflate(-10, -1);
				return _rect;
			}
		}

		/// <summary>
		/// Gets client (in control coordinate system) client's pane rectangle.
		/// </summary>
		protected Rectangle ClientRect
		{
			get
			{
				System.Drawing.Rectangle _rect = this.Bounds;
				System.Drawing.Point _loc = this.Location;
				_rect.Offset(-_loc.X, -this.Location.Y);
				// The client area starts right below the title. Its height loses one more pixel so
				// that the bottom border line stays inside the control. For example, a control 100
				// pixels high gives Y = 24 and Height = 75.
				_rect.Y += TitleRect.Height;
				_rect.Height -= (TitleRect.Height + 1);
				return _rect;
			}
		}

		/* Pens, brushes, fonts and paths */

		/// <summary>
		/// Gets or sets border pen of an active control.
		/// </summary>
		protected System.Drawing.Pen ActiveBorderPen
		{
			get
			{
				if (penActiveBorder == null)
				{
					penActiveBorder = new System.Drawing.Pen(colorActiveBorder);
				}
				return penActiveBorder;
			}
			set
			{
				// Assigning the object that is already held is ignored, so it is not disposed
				// while still in use. Every other assignment disposes the previous pen. The same
				// rule applies to the brush properties below.
				if (value != penActiveBorder)
				{
					if (penActiveBorder != null)
					{
						penActiveBorder.Dispose();
					}
					penActiveBorder = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets border pen of an inactive control.
		/// </summary>
		protected System.Drawing.Pen InactiveBorderPen
		{
			get
			{
				if (penInactiveBorder == null)
				{
					penInactiveBorder = new System.Drawing.Pen(colorInactiveBorder);
				}
				return penInactiveBorder;
			}
			set
			{
				if (value != penInactiveBorder)
				{
					if (penInactiveBorder != null)
					{
						penInactiveBorder.Dispose();
					}
					penInactiveBorder = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets color of the title edge (upper right corner of the title panel shadow) of an active control.
		/// </summary>
		protected System.Drawing.Pen ActiveTitleEdgePen
		{
			get
			{
				if (penActiveTitleEdge == null)
				{
					penActiveTitleEdge = new System.Drawing.Pen(colorActiveTitleDark);
				}
				return penActiveTitleEdge;
			}
			set
			{
				if (value != penActiveTitleEdge)
				{
					if (penActiveTitleEdge != null)
					{
						penActiveTitleEdge.Dispose();
					}
					penActiveTitleEdge = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets title edge pen of an inactive control.
		/// </summary>
		protected System.Drawing.Pen InactiveTitleEdgePen
		{
			get
			{
				if (penInactiveTitleEdge == null)
				{
					penInactiveTitleEdge = new System.Drawing.Pen(colorInactiveTitleDark);
				}
				return penInactiveTitleEdge;
			}
			set
			{
				if (value != penInactiveTitleEdge)
				{
					if (penInactiveTitleEdge != null)
					{
						penInactiveTitleEdge.Dispose();
					}
					penInactiveTitleEdge = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets active title text brush.
		/// </summary>
		protected System.Drawing.Brush ActiveTitleTextBrush
		{
			get
			{
				if (brushActiveTitleText == null)
				{
					brushActiveTitleText = new System.Drawing.SolidBrush(colorActiveText);
				}
				return brushActiveTitleText;
			}
			set
			{
				if (value != brushActiveTitleText)
				{
					if (brushActiveTitleText != null)
					{
						brushActiveTitleText.Dispose();
					}
					brushActiveTitleText = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets inactive title text brush.
		/// </summary>
		protected System.Drawing.Brush InactiveTitleTextBrush
		{
			get
			{
				if (brushInactiveTitleText == null)
				{
					brushInactiveTitleText = new System.Drawing.SolidBrush(colorInactiveText);
				}
				return brushInactiveTitleText;
			}
			set
			{
				if (value != brushInactiveTitleText)
				{
					if (brushInactiveTitleText != null)
					{
						brushInactiveTitleText.Dispose();
					}
					brushInactiveTitleText = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets fill color brush.
		/// </summary>
		protected System.Drawing.Brush FillColorBrush
		{
			get
			{
				if (brushFill == null)
				{
					brushFill = new System.Drawing.SolidBrush(colorFill);
				}
				return brushFill;
			}
			set
			{
				if (value != brushFill)
				{
					if (brushFill != null)
					{
						brushFill.Dispose();
					}
					brushFill = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets active title gradient brush.
		/// </summary>
		protected System.Drawing.Drawing2D.LinearGradientBrush ActivePanelBrush
		{
			get
			{
				if (brushActiveTitleGradient == null)
				{
					// The brush is sized from TitleRect when it is first created, and nothing in
					// this class drops it on resize. After a resize the gradient keeps its old
					// bounds until a title colour changes.
					brushActiveTitleGradient = new System.Drawing.Drawing2D.LinearGradientBrush(this.TitleRect, colorActiveTitleLight, colorActiveTitleDark, System.Drawing.Drawing2D.LinearGradientMode.Vertical);
				}
				return brushActiveTitleGradient;
			}
			set
			{
				if (value != brushActiveTitleGradient)
				{
					if (brushActiveTitleGradient != null)
					{
						brushActiveTitleGradient.Dispose();
					}
					brushActiveTitleGradient = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets inactive title gradient brush.
		/// </summary>
		protected System.Drawing.Drawing2D.LinearGradientBrush InactivePanelBrush
		{
			get
			{
				if (brushInactiveTitleGradient == null)
				{
					brushInactiveTitleGradient = new System.Drawing.Drawing2D.LinearGradientBrush(this.TitleRect, colorInactiveTitleLight, colorInactiveTitleDark, System.Drawing.Drawing2D.LinearGradientMode.Vertical);
				}
				return brushInactiveTitleGradient;
			}
			set
			{
				if (value != brushInactiveTitleGradient)
				{
					if (brushInactiveTitleGradient != null)
					{
						brushInactiveTitleGradient.Dispose();
					}
					brushInactiveTitleGradient = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets title path.
		/// </summary>
		protected System.Drawing.Drawing2D.GraphicsPath TitlePath
		{
			get
			{
				if (pathTitle == null)
				{
					// Calculate and initialize graphical path for the title bar panel:
					//     1/ top corners are rounded and 
					//     2/ bottom edges are lowered by one pixel to allow pretty bottom shadow before the client area
					pathTitle = new System.Drawing.Drawing2D.GraphicsPath();
					System.Drawing.Rectangle _rect = this.TitleRect;
					/* rounding radius is one and one quarter bigger than rectangle height */
					float _fltRadius = _rect.Height*1.25f;
					float _fltLeft = _rect.X;
					float _fltTop = _rect.Y;
					float _fltRight = _rect.X + _rect.Width;
					float _fltBottom = _rect.Y + _rect.Height;
					// With a height of 24, _fltBottom2 is 18. The right and left edges are drawn
					// straight only from 18 down to 24.
					float _fltBottom2 = _rect.Y + _rect.Height*3/4f;
					/* add upper left corner */
					pathTitle.AddArc(new System.Drawing.RectangleF(_fltLeft, (_fltTop), (_fltRadius), (_fltRadius)), 180, 90);
					/* add top edge */
					pathTitle.AddLine(new System.Drawing.PointF(_fltLeft+_fltRadius, (_fltTop)), new System.Drawing.PointF(_fltRight-_fltRadius, (_fltTop)));
					/* add upper right corner */
					pathTitle.AddArc(new System.Drawing.RectangleF((_fltRight-_fltRadius - 1), (_fltTop), (_fltRadius), (_fltRadius)), 270, 90);
					/* add right edge */
					pathTitle.AddLine(new System.Drawing.PointF((_fltRight - 1), (_fltBottom2)), new System.Drawing.PointF((_fltRight - 1), (_fltBottom)));
					/* add lower edge */
					pathTitle.AddLine(new System.Drawing.PointF((_fltRight), (_fltBottom)), new System.Drawing.PointF((_fltLeft), (_fltBottom)));
					/* add lower part of the left edge */
					pathTitle.AddLine(new System.Drawing.PointF((_fltLeft), (_fltBottom)), new System.Drawing.PointF((_fltLeft), (_fltBottom2)));
					/* add rest of the left edge using implicit line */
					pathTitle.CloseFigure();
				}
				return pathTitle;
			}
			set
			{
				// Unlike the other setters, this one has no identity check. Assigning the current
				// path back would dispose it.
				if (pathTitle != null)
				{
					pathTitle.Dispose();
				}
				pathTitle = value;
			}
		}

		/// <summary>
		/// Gets or sets path used for drawing the border.
		/// </summary>
		protected System.Drawing.Drawing2D.GraphicsPath BorderPath
		{
			get
			{
				if (pathBorder == null)
				{
					// Calculate and initialize graphical path of the border around the client area
					pathBorder = new System.Drawing.Drawing2D.GraphicsPath();
					System.Drawing.Rectangle _rect = this.ClientRect;
					float _fltLeft = _rect.X;
					float _fltTop = _rect.Y;
					// The right edge is Width - 1 because the last pixel column lies at X + Width
					// - 1. The top edge is left open, since the title bar covers it.
					float _fltRight = _rect.X + _rect.Width-1;	// win32 one dot rectangle
					// The bottom is Y + Height. ClientRect already takes away one extra pixel for
					// this line.
					float _fltBottom = _rect.Y + _rect.Height;
					/* drawing angles caused some differences between win32 and GDI+ graphics */
					/* so that we have to mimic drawing during path initialization */
					/* add left edge */
					pathBorder.AddLine(new PointF((_fltLeft), (_fltTop)), new PointF((_fltLeft), (_fltBottom)));
					/* add lower edge */
					pathBorder.AddLine(new PointF((_fltLeft), (_fltBottom)), new PointF((_fltRight), (_fltBottom)));
					/* add right edge */
					pathBorder.AddLine(new PointF((_fltRight), (_fltBottom)), new PointF((_fltRight), (_fltTop)));
				}
				return pathBorder;
			}
			set
			{
				if (pathBorder != null)
				{
					pathBorder.Dispose();
				}
				pathBorder = value;
			}
		}

		private void GradientTitlePane_Resize(object sender, System.EventArgs e)
		{
			/* Reset path because of changes in size */
			TitlePath = null;
			BorderPath = null;
			this.Refresh();
		}

		/// <summary>
		/// Handles the PaintBackground event.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pevent)
		{
			base.OnPaintBackground(pevent);
			/* Anybody could forget to change smothing mode in a paint event handler of the group box */
			pevent.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			/* Paint text */
			System.Drawing.StringFormat _sf = new System.Drawing.StringFormat();
			_sf.Alignment = System.Drawing.StringAlignment.Near;
			_sf.LineAlignment = System.Drawing.StringAlignment.Center;
			_sf.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
			_sf.FormatFlags = System.Drawing.StringFormatFlags.NoWrap;

			System.Drawing.Rectangle _rClient = ClientRect;
			// The fill is inset one pixel so that it does not cover the border path drawn
			// afterwards.
			_rClient.Inflate(-1, -1);
			
			pevent.Graphics.FillRectangle(FillColorBrush, _rClient);

			/* Paints title */
			if (ShowActive == true)
			{
				// draws title edge and fills title path with vertical linear gradient brush based on the title rectangle
				pevent.Graphics.DrawPath(ActiveTitleEdgePen, TitlePath);
				// The edge is drawn before the fill, so the fill covers the inner half of the
				// stroke, and only the outer part shows as an edge.
				pevent.Graphics.FillPath(ActivePanelBrush, TitlePath);

				// Paints border
				pevent.Graphics.DrawPath(ActiveBorderPen, BorderPath);

				// Paints title text
				pevent.Graphics.DrawString(this.Title, fontTitle, ActiveTitleTextBrush, this.TextRect, _sf);
			}
			else
			{
				// draws title edge and fills title path with vertical linear gradient brush based on the title rectangle
				pevent.Graphics.DrawPath(InactiveTitleEdgePen, TitlePath);
				pevent.Graphics.FillPath(InactivePanelBrush, TitlePath);

				// Paints border
				pevent.Graphics.DrawPath(InactiveBorderPen, BorderPath);

				// Paints title text
				pevent.Graphics.DrawString(this.Title, fontTitle, InactiveTitleTextBrush, this.TextRect, _sf);
			}

			// These two lines are one pixel apart, at the top of the inset client area and one row
			// below it. They are painted last, over the fill.
			if (ClientAreaSeparator)
			{
				// Paint client area separator
				pevent.Graphics.DrawLine(System.Drawing.SystemPens.ActiveBorder, _rClient.Left + 1, _rClient.Top, _rClient.Right - 1, _rClient.Top);
				pevent.Graphics.DrawLine(System.Drawing.Pens.White, _rClient.Left + 1, _rClient.Top + 1, _rClient.Right - 1, _rClient.Top + 1);
			}
		}

		/// <summary>
		/// A method for a group box like visual "flash" animation.
		/// </summary>
		public void Flash()
		{
			// Save title gradient color
			System.Drawing.Color colorTTL = colorActiveTitleDark;
			System.Drawing.Color colorTTD = colorActiveTitleLight;

			// Animation sequence
			colorActiveTitleDark = colorInactiveTitleDark;
			ActiveTitleLightColor = colorInactiveTitleLight;
			// Each Sleep blocks the calling thread for 100 ms. The whole sequence takes about half
			// a second and pumps no messages. Only the synchronous Refresh in the setter makes
			// each step visible, and nothing shows while the pane is inactive.
			System.Threading.Thread.Sleep(100);
			colorActiveTitleDark = colorTTL;
			ActiveTitleLightColor = colorTTD;
			System.Threading.Thread.Sleep(100);
			colorActiveTitleDark = colorInactiveTitleDark;
			ActiveTitleLightColor = colorInactiveTitleLight;
			System.Threading.Thread.Sleep(100);
			colorActiveTitleDark = colorTTL;
			ActiveTitleLightColor = colorTTD;
			System.Threading.Thread.Sleep(100);
			colorActiveTitleDark = colorInactiveTitleDark;
			ActiveTitleLightColor = colorInactiveTitleLight;
			System.Threading.Thread.Sleep(100);
			// The last step puts back the saved colours, so the final state matches the state
			// before the call. Note that colorTTL holds the dark colour and colorTTD holds the
			// light one.
			colorActiveTitleDark = colorTTL;
			ActiveTitleLightColor = colorTTD;
		}
	}
}
