/*
 * A transparent, non-focusable control that paints a one-pixel rectangle around its edge in one of
 * two colours, chosen by ShowActive. Each colour has a lazily created pen. Changing a colour
 * disposes the old pen through its property setter, so the next paint builds a pen in the new
 * colour. Dispose releases both pens the same way.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Zentevik.Pronto.Controls
{
	/// <summary>
	/// User control which draw a rectangular outline with specified color.
	/// </summary>
	public class RectangularOutline : UserControl
	{
		private Color colorActive;
		private Color colorInactive;

		private Pen penActive;
		private Pen penInactive;

		private bool boolActive;

		private System.ComponentModel.IContainer components;

		#region Object properties
		[Category("Appearance")]
		[Description("Specifies the border color of an active pane.")]
		[Browsable(true)]
		public Color ActiveColor
		{
			set
			{
				// When the colour is unchanged, nothing happens: the pen is kept and no repaint is
				// queued.
				if (colorActive != value)
				{
					colorActive = value;
					ActivePen = null;
					Invalidate();
				}
			}
			
			get
			{
				return colorActive;
			}
		}
		
		[Description("Specifies the border color of an inactive pane.")]
		[Browsable(true)]
		[Category("Appearance")]
		public Color InactiveColor
		{
			set
			{
				if (colorInactive != value)
				{
					colorInactive = value;
					InactivePen = null;
					Invalidate();
				}
			}
			
			get
			{
				return colorInactive;
			}
		}

		[Browsable(false)]
		public bool ShowActive
		{
			get
			{
				return boolActive;
			}
			set
			{
				if (boolActive != value)
				{
					boolActive = value;
					Invalidate();
				}
			}
		}


		protected Pen ActivePen
		{
			get
			{
				if (penActive == null)
					penActive = new Pen(colorActive);
				
				return penActive;
			}
				
			set
			{
				// The replaced pen is disposed, which is how colour changes and Dispose release it
				// by assigning null. The getter then recreates the pen from colorActive.
				if (value != penActive)
				{
					if (penActive != null) 
						penActive.Dispose();
					
					penActive = value;
				}
			}
		}

		protected Pen InactivePen
		{
			get
			{
				if (penInactive == null)
					penInactive = new Pen(colorInactive);
				
				return penInactive;
			}
				
			set
			{
				if (value != penInactive)
				{
					if (penInactive != null) 
						penInactive.Dispose();
					
					penInactive = value;
				}
			}
		}
		#endregion

		
		public RectangularOutline()
		{
			InitializeComponent();

			// The control is not selectable, so the outline never takes focus.
			SetStyle(ControlStyles.Selectable,false);
			UpdateStyles();

			colorActive = Color.Goldenrod;
			colorInactive = Color.DodgerBlue;
		}

		private void RectangularOutline_Resize(object sender, System.EventArgs e)
		{
			Refresh();
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			base.OnPaintBackground(pevent);
						
			// Bounds minus Location gives the origin (0,0). Width and Height drop by 1 because
			// DrawRectangle covers X through X+Width: a 100×40 control draws its edges at x=0 and
			// x=99.
			Rectangle rect = this.Bounds;
			rect.X = rect.X - this.Location.X;
			rect.Y = rect.Y - this.Location.Y;
			rect.Width -= 1;
			rect.Height -= 1;

			if(ShowActive)
				pevent.Graphics.DrawRectangle(this.ActivePen,rect);
			else
				pevent.Graphics.DrawRectangle(this.InactivePen,rect);
		}

		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
				
				if (disposing)
				{
					ActivePen = null;
					InactivePen = null;
				}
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
			// RectangularOutline
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Name = "RectangularOutline";
			this.Resize += new System.EventHandler(this.RectangularOutline_Resize);
			this.SizeChanged += new System.EventHandler(this.RectangularOutline_Resize);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
