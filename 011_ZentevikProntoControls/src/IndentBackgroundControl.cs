/*
 * Paints a filled panel whose top-left corner is cut away by IndentSize, with rounded corners
 * along the cut. The outline is built lazily as a GraphicsPath in client coordinates, and the same
 * path becomes the control's Region, so the cut-away part is not part of the control. Changing the
 * size, the indent or the fill colour discards the cached path, pen or brush, and the next paint
 * rebuilds them. Colour, image and text properties inherited from Control are hidden from the
 * property grid, and BackColor always reads as transparent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Zentevik.Pronto.Controls
{
	/// <summary>
	/// A background-only control. It draws one filled shape and cannot take focus.
	/// </summary>
	public class IndentBackgroundControl : System.Windows.Forms.Control
	{
        private System.ComponentModel.IContainer components = null;

		public IndentBackgroundControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            // Allows the transparent BackColor to be used, so the parent shows through outside the
            // filled shape. Clearing Selectable keeps the control out of focus.
            SetStyle((ControlStyles.SupportsTransparentBackColor), true);
            SetStyle(ControlStyles.Selectable, false);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			
			if (disposing)
			{
				FillColorBrush.Dispose();
				// need to set to null, otherwise FillColorBrush 'getter' fails on "disposed object"
				FillColorBrush = null;
			}

			base.Dispose( disposing );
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
            // IndentBackgroundControl
            // 
            this.Size = new System.Drawing.Size(150, 100);
            this.Resize += new System.EventHandler(this.IndentBackgroundControl_Resize);
            this.SizeChanged += new System.EventHandler(this.IndentBackgroundControl_Resize);
            this.ResumeLayout(false);

		}
		#endregion

        [Browsable(true)]
        [Category("Appearance")]
        [Description("Specifies the size of the indent.")]
        public Size IndentSize
        {
            get
            {
                return sizeIndent;
            }
            set
            {
                // A size with zero width or height is ignored. Any other value drops the cached
                // path and repaints.
                if (value.Height != 0 && value.Width != 0)
                {
                    sizeIndent = value;
                    BorderPath = null;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Default cut-away is 85 wide by 20 high, which gives 10-pixel corner arcs.
        /// </summary>
        private Size sizeIndent = new Size(85, 20);

        [Browsable(true)]
        [Category("Appearance")]
        [Description("Specifies the fill color for the client area.")]
        public Color FillColor
        {
            get
            {
                return colorFill;
            }
            set
            {
                colorFill = value;
                // Nulling both through their setters disposes the old pen and brush. The getters
                // then create new ones in the new colour on the next paint.
                FillColorPen = null;
                FillColorBrush = null;
                Refresh();
            }
        }

        private Color colorFill = SystemColors.Control;

        [Browsable(false)]
        public override Color BackColor
        {
            // Always transparent, regardless of anything assigned.
            get
            {
                return Color.Transparent;
            }
        }

        [Browsable(false)]
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
        }

        [Browsable(false)]
        public override Image BackgroundImage
        {
            get
            {
                return base.BackgroundImage;
            }
        }

        [Browsable(false)]
        public override ImageLayout BackgroundImageLayout
        {
            get
            {
                return base.BackgroundImageLayout;
            }
        }

        [Browsable(false)]
        public override string Text
        {
            get
            {
                // Always empty; this control shows no text.
                return "";
            }
        }

        Pen penEdge = null;
        /// <summary>
        /// Created on first use from colorFill. Assigning a different value disposes the previous
        /// pen.
        /// </summary>
        protected Pen FillColorPen
        {
            get
            {
                if (penEdge == null)
                {
                    penEdge = new Pen(colorFill);
                }
                return penEdge;
            }
            set
            {
                if (value != penEdge)
                {
                    if (penEdge != null)
                    {
                        penEdge.Dispose();
                    }
                    penEdge = value;
                }
            }
        }

        Brush brushFill = null;
        protected Brush FillColorBrush
        {
            get
            {
                if (brushFill == null)
                {
                    brushFill = new SolidBrush(colorFill);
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

        GraphicsPath pathBorder = null;
        /// <summary>
        /// The getter builds the outline only when none is cached. It also sets Region, so reading
        /// it reshapes the control. Assigning disposes the cached path.
        /// </summary>
        protected GraphicsPath BorderPath
        {
            get
            {
                if (pathBorder == null)
                {
                    pathBorder = new GraphicsPath();
                    Rectangle r = Bounds;
                    // Shifting Bounds by minus Location gives a rectangle at (0,0) of the
                    // control's size, i.e. client coordinates.
                    r.Offset(-Location.X, -Location.Y);
                    // Corner arcs are half the indent height across. With the default height of
                    // 20, top1 is 20 and the arcs are 10 pixels.
                    float cornerSize = sizeIndent.Height * 0.5f;
                    float left = r.Left;
                    float left1 = r.Left+sizeIndent.Width;
                    float right = r.Right;
                    float top = r.Top;
                    float top1 = r.Top+sizeIndent.Height;
                    float bottom = r.Bottom;

                    // Traced clockwise from the bottom-left: up to the indent depth, across to the
                    // indent width, up that edge to the top with rounded corners, along the top,
                    // down the right side, and back along the bottom.
                    pathBorder.AddLine(new PointF(left, bottom), new PointF(left, top1));
                    pathBorder.AddLine(new PointF(left, top1), new PointF(left1, top1));
                    pathBorder.AddArc(new RectangleF(left1 - cornerSize, top1 - cornerSize, cornerSize, cornerSize), 0.0F, 90.0F);
                    pathBorder.AddLine(new PointF(left1, top1), new PointF(left1, top + cornerSize));
                    pathBorder.AddArc(new RectangleF(left1, top, cornerSize, cornerSize), 180.0F, 90.0F);
                    pathBorder.AddLine(new PointF(left1+cornerSize, top), new PointF(right, top));
                    pathBorder.AddLine(new PointF(right, top), new PointF(right, bottom));
                    pathBorder.AddLine(new PointF(right, bottom), new PointF(left, bottom));
                    Region = new Region(pathBorder);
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

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);

            pevent.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            // The outline is drawn in the fill colour before filling, so anti-aliased edges are
            // covered on both sides of the path.
            pevent.Graphics.DrawPath(FillColorPen, BorderPath);

            pevent.Graphics.FillPath(FillColorBrush, BorderPath);
        }

        /// <summary>
        /// Attached to both Resize and SizeChanged. It drops the path, so the next paint rebuilds
        /// the path and Region at the new size.
        /// </summary>
        private void IndentBackgroundControl_Resize(object sender, EventArgs e)
        {
            BorderPath = null;
            Refresh();
        }
    }
}
