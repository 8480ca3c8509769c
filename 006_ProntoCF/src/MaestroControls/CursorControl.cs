/*
 * Draws a rotary wheel with an OK button and four cursor keys in one picture box, and turns mouse
 * input on it into panel events. Mouse down measures the distance from the centre to choose OK, a
 * cursor key (split by the diagonals), nothing, or a grab of the rotary ring. A key press raises a
 * hard key event and shows the pressed-key image. While the ring is held, mouse moves turn the
 * pointer's change in angle into a wheel angle, count it in 40 ticks per turn and send the tick
 * difference as rotation events. Paint draws knobs or radial lines at that angle, and mouse up and
 * DeActivate both end the input through StopAnimation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MaestroPanel;
using MaestroProducts;

namespace MaestroControls
{
    internal sealed class CursorControl : BaseControl 
    {
        /// <summary>
        /// Knobs is the number of dots drawn around the wheel; Ticks is the number of rotation
        /// steps in one full turn.
        /// </summary>
        private const int Knobs = 8;
        private const int Ticks = 40;

        private System.Windows.Forms.PictureBox pictureBox1;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public CursorControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // ProductInfo is still null here, so the picture box starts with no image.
            ApplyImage();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        public override void DeActivate()
        {
        	StopAnimation();
            base.DeActivate();
        }

        public override MaestroProducts.Product MaestroProduct
        {
        	set
        	{
        		// The base setter resizes the control first, so the Size read next is the layout
        		// style's size; it becomes the reference for scaling the product's radii.
        		base.MaestroProduct = value;
        		pictureBox1.Size = Size;
        		orginalWidthAndHeight = Size.Height;
        		ApplyImage();
        	}
        }
        
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        	this.pictureBox1 = new System.Windows.Forms.PictureBox();
        	(( System.ComponentModel.ISupportInitialize )( this.pictureBox1 )).BeginInit();
        	this.SuspendLayout();
        	// 
        	// pictureBox1
        	// 
			this.pictureBox1.Location = new System.Drawing.Point (0, 0);
        	this.pictureBox1.Name = "pictureBox1";
        	this.pictureBox1.Size = new System.Drawing.Size (143, 143);
        	this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
        	this.pictureBox1.TabIndex = 0;
        	this.pictureBox1.TabStop = false;
        	this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler (this.pictureBox1_MouseDown);
        	this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler (this.pictureBox1_MouseMove);
        	this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler (this.pictureBox1_Paint);
        	this.pictureBox1.MouseUp += new System.Windows.Forms.MouseEventHandler (this.pictureBox1_MouseUp);
        	// 
        	// CursorControl
        	// 
        	this.Controls.Add (this.pictureBox1);
        	this.Name = "CursorControl";
        	this.Size = new System.Drawing.Size (143, 143);
        	(( System.ComponentModel.ISupportInitialize )( this.pictureBox1 )).EndInit();
        	this.ResumeLayout (false);
        }
        #endregion
        
        /// <summary>
        /// pressedKey is None while no key is down; rotaryAngle is the wheel angle in radians, kept
        /// in [0, 2π); lastTickSent is the tick index last reported.
        /// </summary>
        private MaestroPanel.HardKey pressedKey = MaestroPanel.HardKey.None;
        private bool rotaryHeld;
        private double rotaryAngle;
        private int lastTickSent;
		/// <summary>
		/// The wheel angle and the pointer angle captured at grab time, so that later moves add
		/// only the pointer's change.
		/// </summary>
		private double rotaryMotionStartAngle;
		private double rotaryPressAngle;
		private double rotaryMotionAngle;
        private int orginalWidthAndHeight;
        
        private void ApplyImage ()
        {
        	pictureBox1.Image = 
        		ProductInfo == null ?
        			null :
        			ProductInfo.GetHardKeyImage (MaestroPanel.HardKeyImage.Cursor, pressedKey);
        }
        
        private MaestroPanel.HardKey WheelArea (int x, int y)
        {
        	// The two diagonals split the square into four triangles: x > y picks the upper-right
        	// half and scOff < 0 the upper-left half. With Width 143, (100, 20) gives scOff -23
        	// and CursorUp.
        	int scOff = x + y - Width;

        	// Points on the main diagonal (x == y) fall to the Left or Down side.
        	return x > y ?
        		(scOff < 0 ? HardKey.CursorUp : HardKey.CursorRight) :
        		(scOff < 0 ? HardKey.CursorLeft : HardKey.CursorDown);
        }

        private Point Angle2Point (double angle, int radius)
        {
        	return new Point
        	    (
        	    	Width / 2 + (int)(Math.Cos(angle) * radius),
        	    	Width / 2 + (int)(Math.Sin(angle) * radius)
        	    );
		}

        /// <summary>
        /// Angle 0 points right of the centre; because screen y grows downward, larger angles turn
        /// clockwise. Only Width is used, so the control is taken to be square.
        /// </summary>
        private PointF Angle2PointF (double angle, double radius)
        {
        	return new PointF
        	    (
        	    	(float)(Width / 2 + Math.Cos(angle) * radius),
        	    	(float)(Width / 2 + Math.Sin(angle) * radius)
        	    );
        }

        /// <summary>
        /// Reverse of Angle2PointF, giving an angle in [0, 2π]: a point right of the centre gives 0
        /// and one below it gives π/2. A point exactly at the centre gives 0/0, so the result is
        /// NaN.
        /// </summary>
        private double Point2Angle (int x, int y)
        {
           	double xv = x - Width / 2;
        	double yv = y - Width / 2;
        	double length = Math.Sqrt (xv * xv + yv * yv);
        	
        	//acos gives values 0 to pi only which is weird
        	//we need to mirror the result if the sign
        	//of yv is negative
    		double angle = yv >= 0 ?
    			Math.Acos (xv / length) :
    			2 * Math.PI - Math.Acos (xv / length);

        	return angle;
        }

        private static double NormalizeAngle (double angle)
        {
        	// C# % keeps the dividend's sign, so -0.5 stays -0.5 here and becomes about 5.78
        	// below.
        	double normalized = angle % (2 * Math.PI);
        	
        	if (normalized < 0)
				normalized += 2 * Math.PI;
        	
			return normalized;
		}

		/// <summary>
		/// Each part acts only while its input is active, so calling this from both MouseUp and
		/// DeActivate sends at most one release event.
		/// </summary>
		private void StopAnimation ()
		{
			if (pressedKey != HardKey.None)
			{
				Send_HardKeyEvent (false, pressedKey);
				pressedKey = HardKey.None;
				ApplyImage ();
			}
					
			if (rotaryHeld)
			{
				rotaryHeld = false;
				pictureBox1.Invalidate ();
				Invalidate ();
			}
		}

        private void pictureBox1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
        	// Make sure proper dimensioning occurs
        	double dim = (double) Width / orginalWidthAndHeight;
        	// The radii are scaled by the current width divided by the width captured when the
        	// product was set; clicks outside the outer radius are ignored.
        	if (e.Button == MouseButtons.Left && ProductInfo != null)
        	{
	        	// These offsets have the opposite sign to Point2Angle's, but they are only squared
	        	// here.
	        	double xOff = Width / 2 - e.X;
	        	double yOff = Height / 2 - e.Y;
	        	
	        	//apply pythagoras to determine clicking distance from center
	        	double r = Math.Sqrt (xOff * xOff + yOff * yOff);
	        	
	        	if (r < ProductInfo.RotaryOuterRadius * dim)
	        	{
        			if (r < ProductInfo.RotaryInnerRadius * dim)
        			{
        				if (r < ProductInfo.RotaryOKRadius * dim)
        				{
		        			pressedKey = HardKey.OK;
        				}
        				else
        				{
        					// A distance at or below the inner cursor radius (but not below the OK
        					// radius) selects no key.
        					if (r > ProductInfo.RotaryInnerCursorRadius * dim)
        					{
        						//take one of the wheel hardkeys
				        		pressedKey = WheelArea (e.X, e.Y);
		        			}
        					else
        					{
        						//inner cursor 
        						pressedKey = HardKey.None;
        					}
        				}	
					}
					else
					{
        				rotaryHeld = true;
				        // The grab snapshot lets the wheel keep its angle at press instead of
				        // jumping to the pointer.
				        rotaryPressAngle = rotaryAngle; 
				        rotaryMotionStartAngle = Point2Angle (e.X, e.Y);
						pictureBox1.Invalidate ();
						Invalidate ();
        			}
        			
        			//send HardKey event for each OK or wheel click
        			if (pressedKey != HardKey.None)
        			{
	        			Send_HardKeyEvent (true, pressedKey);
	        			ApplyImage ();
        			}
        		}
			}
        }

        private void pictureBox1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
        	if (e.Button == MouseButtons.Left)
        	{
        		StopAnimation ();
        	}
        }

        private void pictureBox1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
        	if (rotaryHeld)
        	{
        		rotaryMotionAngle = Point2Angle (e.X, e.Y);
        		// Example: wheel angle 1.0 at press, pointer at 0.5 then, pointer now at 0.8,
        		// gives a wheel angle of 1.3.
        		rotaryAngle = NormalizeAngle (rotaryPressAngle + rotaryMotionAngle - rotaryMotionStartAngle);
				// Example: 1.3 * 40 / 6.283 ≈ 8.27, which truncates to tick 8.
				int currentTick = (int)(rotaryAngle * Ticks / (2 * Math.PI));
				if (currentTick != lastTickSent)
				{
					int delta = currentTick - lastTickSent;
		        	// A jump of more than half a turn is read as crossing zero: going from tick 39
		        	// to tick 1 gives -38, which becomes +2.
		        	if (delta > 20)
		        		delta -= 40;
		        	else if (-delta > 20)
		        		delta += 40;
		        	             
					Send_RotationEvent (delta);
    				lastTickSent = currentTick % Ticks;
				}
				
				// Both the picture box and the control are repainted so the wheel is drawn at its
				// new angle.
				pictureBox1.Invalidate ();
				Invalidate ();
			}
        }

        private void drawKnobs (PaintEventArgs e)
        {
        	// Make sure proper dimensioning occurs
        	double dim = (double) Width / orginalWidthAndHeight;
        	// The dot size follows a 160-pixel reference width, so at width 143 each dot is about
        	// 6.3 pixels across.
        	double dimfac = Width / 160.0;
			Brush brush = new SolidBrush (Color.Gray);
			
			for (int i = 0; i < Knobs; ++i)
			{
				// The dots are 2π/8 apart and all turn with rotaryAngle.
				double normAngle = rotaryAngle + i * 2 * Math.PI / Knobs;
				
				PointF p = 
					Angle2PointF (normAngle, ProductInfo.RotaryCenterRadius * dim);
				
				// A dot whose centre would fall at a negative coordinate is skipped.
				if (p.X >= 0 && p.Y >= 0)
					e.Graphics.FillEllipse 
						(brush,
						(float)(p.X - 3 * dimfac), 
						(float)(p.Y - 3 * dimfac), 
						(float)(7 * dimfac), 
						(float)(7 * dimfac));
			}
			
			brush.Dispose ();
        }

        private void drawRadials (PaintEventArgs e)
        {
			Pen pen = new Pen (Color.White);
        	// Make sure proper dimensioning occurs
        	double dim = (double) Width / orginalWidthAndHeight;
			
			// Draws 31 lines spaced 2π/31 apart, running from 1.05 times the inner radius to 1.05
			// times the centre radius.
			for (int i = 0; i < Ticks - 9; ++i)
			{
        		double normAngle = rotaryAngle + i * 2 * Math.PI / (Ticks - 9);
        		PointF start = 
        			Angle2PointF (normAngle, 
        					1.05 * ProductInfo.RotaryInnerRadius * dim);
        		PointF end = 
        			Angle2PointF (normAngle,
        					1.05 * ProductInfo.RotaryCenterRadius * dim);
        		e.Graphics.SmoothingMode = 
        			System.Drawing.Drawing2D.SmoothingMode.HighQuality;
        		e.Graphics.DrawLine (pen, start, end);
			}
			
			pen.Dispose ();
        }
 
        private void pictureBox1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
        	// Nothing is drawn over the image until a product is set, and any rotary style other
        	// than these two adds no drawing.
        	if (ProductInfo==null)
        		return;
        	switch(ProductInfo.RotaryStyle) 
        	{
        		case RotaryStyle.Knobs:
					this.drawKnobs(e);
					break;
				case RotaryStyle.Radials:
					this.drawRadials(e);
					break;
			}
        }
    }
}
