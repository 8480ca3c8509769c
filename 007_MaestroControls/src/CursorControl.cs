namespace MaestroControls {
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using MaestroPanel;
	using MaestroProducts;

	/// <summary>
	/// Prebuilt control representing the Cursor Buttons panel. 
	/// </summary>
	sealed class CursorControl : BaseControl {
		const int Knobs = 8; // Knobs in the Rotary Disk Animation
		const int Ticks = 40; // Ticks per revolution 

		#region Designer Fields
		/// <summary>
		/// Display area
		/// </summary>
		private System.Windows.Forms.PictureBox pictureBox1;
		#endregion

		
		/// <summary> 
		/// 
		/// Required designer variable.</summary>
		private System.ComponentModel.IContainer components;

		
		/// <summary>
		/// The key that is currently pressed
		/// </summary>
		HardKey pressedKey;

		// Rotation variables:
		
		/// <summary>
		/// Flag that indicates if the rotary is held with the left mouse key
		/// </summary>
		bool rotaryHeld;
		
		/// <summary>
		/// Angle of rotation relative to the "original" position 
		/// </summary>
		double rotaryAngle = 0.0;

		/// <summary>
		/// The position (in ticks) of the last event sent out
		/// </summary>
		int lastTickSent;
		
		/// <summary>
		/// Angle of the mouse press position when rotation begins
		/// </summary>
		double rotaryMotionStartAngle;
		
		/// <summary>
		/// Recorded rotaryAngle when rotation begins
		/// </summary>
		double rotaryPressAngle;

		/// <summary>
		/// Mouse position (used to serve as an orienation angle) of currently moving rotation.
		/// </summary>
		double rotaryMotionAngle;

		/// <summary>
		/// To be used as reference when resizing a control after product selection. Practice in an earlier project indicated the
		/// width should always be used since it is square.
		/// </summary>
		int orginalWidthAndHeight = 0;
		
		#region Constructors

		/// <summary>
		/// Construct a stand alone instance of a cursor control. 
		/// </summary>
		public CursorControl() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			ApplyImage();

		}
		
		/// <summary>
		/// Overrides <see cref="System.Windows.Forms.Control.Dispose"/>
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Overrides

		/// <summary>
		/// Stops animation and sets it to a default state
		/// </summary>
		public override void DeActivate() {
			// Releases any held key, so the host gets its release event when the control is
			// deactivated.
			StopAnimation();
			base.DeActivate();
		}
		#endregion
		#region Properties
		
		/// <summary>
		/// Sets a Maestro Product to be used for this particular control. Defaults to None.
		/// </summary>
		/// <seealso>MaestroControls.MaestroPanel.Product Product{Get; Set;}</seealso>
		public override MaestroProducts.Product MaestroProduct {
			set {
				base.MaestroProduct = value;			
	
				//set picturebox to resize from "base size"
				pictureBox1.Size = Size;
				// This is recorded after the base setter has applied the layout size, so the width
				// ratio is 1 until the control is resized again.
				orginalWidthAndHeight = Size.Height;
				ApplyImage();
			}
		}
		#endregion

		#region System generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(143, 143);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
			this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseMove);
			this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
			this.pictureBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseUp);
			// 
			// CursorControl
			// 
			this.Controls.Add(this.pictureBox1);
			this.Name = "CursorControl";
			this.Size = new System.Drawing.Size(143, 143);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Apply Styles
		/// <summary>
		/// Applies the cursor image of the product for the currently pressed key
		/// </summary>
		private void ApplyImage() {
			// The pressed state is shown by swapping in the product's image for that key.
			// HardKey.None selects the idle image.
			pictureBox1.Image = ProductInfo == null ? null : ProductInfo.GetHardKeyImage(HardKeyImage.Cursor, pressedKey);
		}

		#endregion

		/// <summary>
		/// Determines the part of the cursor clicked by the mouse.
		/// No: None, SW: Video, SE: Audio, NE: Settings, NW: Channel
		/// </summary>
		HardKey WheelArea(int x, int y) {
			// The two diagonals split the square into four triangles, with y growing downward. x >
			// y is the upper-right half, and yline < 0 lies above the anti-diagonal x + y = Width.
			// Points exactly on a diagonal go to the second branch. With Width 143, (71, 10) gives
			// Audio and (71, 130) gives Video.
			int yline = x + y - this.Width; 

			return x > y
				? yline < 0
				  ? HardKey.Audio
				  : HardKey.Settings
				: yline < 0
				  ? HardKey.Channel
				  : HardKey.Video;

		}

		/// <summary>
		/// Utility functions to convert between Angles in radians and point positions
		/// </summary>
		Point Angle2Point(double angle, int radius) {
			Point pt = new Point();
			pt.X = Width/2 + (int)(Math.Cos(angle) * radius);
			pt.Y = Width/2 + (int)(Math.Sin(angle) * radius);
			return pt;
		}
		/// <summary>
		/// Utility functions to convert between Angles in radians and point positions
		/// </summary>
		PointF Angle2PointF(double angle, double radius) {
			PointF pt = new PointF();
			pt.X = (float)(Width/2 + Math.Cos(angle) * radius);
			pt.Y = (float)(Width/2 + Math.Sin(angle) * radius);
			return pt;
		}

		/// <summary>
		/// converts a cartesian x, y coordinate (with the center at 0,0) to a (vertical) angle 
		/// </summary>
		double Point2Angle(int x, int y) {
			// Both axes are centred on Width/2, which assumes a square control. Angles run from +x
			// and grow clockwise on screen within [0, 2π). A point straight below the centre gives
			// π/2, and a point straight above gives 3π/2.
			x -= Width/2;
			y -= Width/2;
			double r = Math.Sqrt(x*x + y*y);
			double angle;

			if(y < 0) {
				angle = 2 * Math.PI - Math.Acos(x / r);
			} else {
				angle = Math.Acos(x / r);
			}
			return angle;
		}
		/// <summary>
		/// converts an arbitrary angle smaller than 2 * PI
		/// </summary>
		static double NormalizeAngle(double angle) {
			// C# % keeps the sign of the dividend, so a negative remainder is shifted up. For
			// example, -0.5 becomes 2π - 0.5.
			double normalizedAngle = angle % (2.0 * Math.PI);
			if(normalizedAngle < 0.0)
				normalizedAngle += 2.0 * Math.PI;
			return normalizedAngle;
		}


		/// <summary>
		/// Not (exactly) the unique point where we "release" a left mouse button
		/// </summary>
		void StopAnimation() {
			// The release event goes out once. pressedKey is then cleared, so a second call, such
			// as MouseUp followed by DeActivate, sends nothing. rotaryAngle and lastTickSent are
			// kept, so the ring resumes from where it stopped.
			if(pressedKey != HardKey.None) {
				Send_HardKeyEvent(false, pressedKey);
				pressedKey = HardKey.None;

				ApplyImage();
			}

			if(rotaryHeld) {
				rotaryHeld = false;
				pictureBox1.Invalidate();
				Invalidate();
			}
		}

		#region Mouse Events
		/// <summary>
		/// First handles the mouse setup, specifically on the left key click.
		/// Then, if the press is on the rotary ring (rotation mode), store the initial angle
		/// </summary>
		private void pictureBox1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			// This scales the product radii, which were measured at the size applied on product
			// selection, to the current width. If the width doubles from 143 to 286, every radius
			// doubles.
			double widthRatio = (double)Width / (double)orginalWidthAndHeight;
			
			if(e.Button == MouseButtons.Left && ProductInfo != null) {
				// No mouse buttons are ever registered when outside the white rotation disk portion
				double pressDistance = Math.Sqrt((Width/2 - e.X) *(Width/2 - e.X) + (Height/2 - e.Y) *(Height/2 - e.Y));

				// The radii are tested from the outside in. Presses beyond the outer radius are
				// ignored. The ring between the inner and outer radius rotates. Between the
				// inner-cursor and inner radius are the direction keys. Inside the OK radius is
				// OK, and the band between OK and inner-cursor presses nothing. This relies on OK
				// ≤ InnerCursor < Inner < Outer.
				if(pressDistance < ProductInfo.RotaryOuterRadius * widthRatio) {

					if(pressDistance < ProductInfo.RotaryInnerRadius * widthRatio) {
						
						if(pressDistance < ProductInfo.RotaryOKRadius * widthRatio) {
							pressedKey = HardKey.OK;
						} else if(pressDistance > ProductInfo.RotaryInnerCursorRadius * widthRatio) {
							pressedKey = WheelArea(e.X, e.Y);
						} else {
							//area between Rotary Inner Cursor Radius (invisible area which actually appears to be the text
							//display for the selection chosen, and unclickable ok key
							pressedKey = HardKey.None;
						}
						
					} else {
						// Both the ring angle and the pointer angle are stored so that MouseMove
						// can apply a relative drag.
						rotaryHeld = true;
						rotaryPressAngle = rotaryAngle;
						rotaryMotionStartAngle = Point2Angle(e.X, e.Y);

						pictureBox1.Invalidate();
						Invalidate();
					}
					
					if(pressedKey != HardKey.None) {
						Send_HardKeyEvent(true, pressedKey);
						ApplyImage();

					}
				}
			}
		}

		/// <summary>
		/// If mouse is released, stop animation to a default state
		/// </summary>
		private void pictureBox1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			if(e.Button == MouseButtons.Left) {
				StopAnimation();
			}
		}


		private void pictureBox1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
			if(rotaryHeld) {
				rotaryMotionAngle = Point2Angle(e.X, e.Y);
				// The new angle is the angle at press plus how far the pointer has turned since
				// the press. Grabbing the ring anywhere therefore does not make it jump.
				rotaryAngle = NormalizeAngle(rotaryPressAngle + (rotaryMotionAngle - rotaryMotionStartAngle));

				// Determine current tick
				int newTick = (int)((rotaryAngle * Ticks) / (2 * Math.PI));
				if(newTick != lastTickSent) {
					int deltaTick = newTick - lastTickSent;
					// This unwraps the step across the 0/40 seam. Going from tick 39 to tick 0
					// gives -39, which becomes +1. Going from 0 to 39 gives +39, which becomes -1.
					// A jump of more than half a turn between two moves is read as the opposite
					// direction.
					if(deltaTick > Ticks/2) {
						deltaTick -= Ticks;
					} else if(-deltaTick > Ticks/2) {
						deltaTick += Ticks;
					}
					
					Send_RotationEvent(deltaTick);
					lastTickSent = newTick % Ticks;
				}

				pictureBox1.Invalidate();
				Invalidate();
			}
		}

		#endregion

		#region Scenic Rotation Functions
		/// <summary>
		/// Draws the gray knobs on the rotary disk at the current rotation angle
		/// </summary>
		void drawKnobs(PaintEventArgs e) {
			double widthRatio = (double)Width / (double)orginalWidthAndHeight;
			// Knob dots scale against a 160-pixel width. At Width 160 a dot is 7 px wide, drawn 3
			// px up and to the left of its point.
			double wr = Width/160.0;
			Brush brushGray = new SolidBrush(Color.Gray);

			for(int i = 0; i < Knobs; i++) {
				// The 8 knobs are spaced 45° apart and turn together with rotaryAngle.
				double angle = rotaryAngle + i * 2 * Math.PI / Knobs;
				PointF pt = Angle2PointF(angle, ProductInfo.RotaryCenterRadius * widthRatio);

				if(pt.X >= 0 && pt.Y >= 0){
					e.Graphics.FillEllipse(brushGray, (float)(pt.X-3*wr), (float)(pt.Y-3*wr), (float)(7*wr), (float)(7*wr));
				}
			}

			brushGray.Dispose();
		}
		
		/// <summary>
		/// Draws the inner white radials in a high quality smoothing mode
		/// </summary>
		void drawRadials(PaintEventArgs e) {
			
			Pen whitePen = new Pen(Color.White);
			
			double widthRatio = (double)Width / (double)orginalWidthAndHeight;
			
			// There are 31 radials spaced 2π/31 ≈ 11.6° apart, drawn from 1.05× the inner radius
			// to 1.05× the centre radius.
			for(int i = 0; i < 31; i++) {
				double angle = rotaryAngle + i * 2 * Math.PI / 31;
				PointF pt1 = Angle2PointF(angle, 1.05 * ProductInfo.RotaryInnerRadius * widthRatio);
				PointF pt2 = Angle2PointF(angle, 1.05 * ProductInfo.RotaryCenterRadius * widthRatio);

				e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
				e.Graphics.DrawLine(whitePen, pt1, pt2);
			}
			
			whitePen.Dispose();
		}

		#endregion
		
		#region Paint
		
		/// <summary>
		/// Conditionally paints the white radials or grey knobs based on the layout of the product selected
		/// </summary>
		private void pictureBox1_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			if(ProductInfo != null) {
				switch(ProductInfo.RotaryStyle) {	
					case RotaryStyle.Knobs:
						drawKnobs(e);
						break;
					
					case RotaryStyle.Radials:
						drawRadials(e);
						break;
				}
			}
		}
		#endregion


	}
}
