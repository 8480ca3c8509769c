namespace MaestroControls {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using MaestroPanel;
	using MaestroProducts;

	/// <summary>
	/// Basic UserControl for all Maestro controls in terms of styling and layout
	/// </summary>
	[ToolboxItem(false)]
	class BaseControl : System.Windows.Forms.UserControl {
		/// <summary> 
		/// 
		/// Required designer variable.</summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// Location for MIDI layout.
		/// </summary>
		Point locationForMidi;

		/// <summary>
		/// Location for Mini layout.
		/// </summary>
		Point locationForMini;

		/// <summary>
		/// Location for Maxi layout.
		/// </summary>
		Point locationForMaxi;

		/// <summary>
		/// Location for Mili layout.
		/// </summary>
		Point locationForMili;

		/// <summary>
		/// Location for Wall layout.
		/// </summary>
		Point locationForWall;


		/// <summary>
		/// Size relative to the product's layout
		/// </summary>
		Size sizeForMidi;

		/// <summary>
		/// Size relative to the product's layout
		/// </summary>
		Size sizeForMini;

		/// <summary>
		/// Size relative to the product's layout
		/// </summary>
		Size sizeForMaxi;

		/// <summary>
		/// Size relative to the product's layout
		/// </summary>
		Size sizeForMili;

		/// <summary>
		/// Size relative to the product's layout
		/// </summary>
		Size sizeForWall;


		/// <summary>
		/// Maestro Product
		/// </summary>
		Product maestroProduct;

		/// <summary>
		/// Specific information about the product
		/// </summary>
		ProductInfo productInfo;
		





		/// <summary>
		/// Constructor
		/// </summary>
		public BaseControl() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Function to be overriden by subclasses that have animations
		/// </summary>
		public virtual void DeActivate() {
		}




		/// <summary>
		/// Location for the MIDI layout
		/// </summary>
		[Category("Maestro")]
		[Browsable(true)]
		[Description("Location for Midi")]
		public Point LocationForMidi {
			// Defaults to Point.Empty until set in the designer or in code.
			get {
				return locationForMidi;
			}
			set {
				locationForMidi = value;
			}
		}

		[Category("Maestro")]
		[Browsable(true)]
		[Description("Location for Mini")]
		public Point LocationForMini {
			get {
				return locationForMini;
			}
			set {
				locationForMini = value;
			}
		}
		
		
		[Category("Maestro")]
		[Browsable(true)]
		[Description("Location for Maxi")]
		public Point LocationForMaxi {
			get {
				return locationForMaxi;
			}
			set {
				locationForMaxi = value;
			}
		}
		
		[Category("Maestro")]
		[Browsable(true)]
		[Description("Location for Mili")]
		public Point LocationForMili {
			get {
				return locationForMili;
			}
			set {
				locationForMili = value;
			}
		}
		
		[Category("Maestro")]
		[Browsable(true)]
		[Description("Location for Wall")]
		public Point LocationForWall {
			get {
				return locationForWall;
			}
			set {
				locationForWall = value;
			}
		}
		
		
		/// <summary>
		/// Size for MIDI layout
		/// </summary>
		[Category("Maestro")]
		[Browsable(true)]
		[Description("Size for Midi")]
		public Size SizeForMidi {
			// Defaults to Size.Empty until set. Applying a product whose layout size was never set
			// shrinks the control to 0x0.
			get {
				return sizeForMidi;
			}
			set {
				sizeForMidi = value;
			}
		}

		[Category("Maestro")]
		[Browsable(true)]
		[Description("Size for Mini")]
		public Size SizeForMini {
			get {
				return sizeForMini;
			}
			set {
				sizeForMini = value;
			}
		}
		
		[Category("Maestro")]
		[Browsable(true)]
		[Description("Size for Maxi")]
		public Size SizeForMaxi {
			get {
				return sizeForMaxi;
			}
			set {
				sizeForMaxi = value;
			}
		}
		
		[Category("Maestro")]
		[Browsable(true)]
		[Description("Size for Mili")]
		public Size SizeForMili {
			get {
				return sizeForMili;
			}
			set {
				sizeForMili = value;
			}
		}
		
		[Category("Maestro")]
		[Browsable(true)]
		[Description("Size for Wall")]
		public Size SizeForWall {
			get {
				return sizeForWall;
			}
			set {
				sizeForWall = value;
			}
		}



		
		/// <summary>
		/// Product used for the control; applies the size and location of the product's layout
		/// </summary>
		[Category("Maestro")]
		[Browsable(true)]
		[Description("Product used for the control")]
		public virtual Product MaestroProduct {
			get {
				return maestroProduct;
			}
			// ProductInfo is looked up before anything else because the switch reads its
			// LayoutStyle. A layout style matching none of the five cases leaves Size and Location
			// unchanged while the product is still stored.
			set {
				productInfo = ProductInfo.GetProductInfo(value);
				// Layout is suspended so the new size and location are laid out in one pass
				// instead of one pass for each property.
				SuspendLayout();
					maestroProduct = value;

					// The SizeForX and LocationForX values are copied only when MaestroProduct is
					// assigned. Set them first, because changing them later does not move or
					// resize the control until the product is assigned again. If the matching
					// layout values were never set, the control gets Size.Empty at Point.Empty.
					switch(productInfo.LayoutStyle) {
						case LayoutStyle.Midi:
							Size = SizeForMidi;
							Location = LocationForMidi;
							break;

						case LayoutStyle.Mini:
							Size = SizeForMini;
							Location = LocationForMini;
							break;
						
						case LayoutStyle.Maxi:
							Size = SizeForMaxi;
							Location = LocationForMaxi;
							break;
						
						case LayoutStyle.Mili:
							Size = SizeForMili;
							Location = LocationForMili;
							break;
						
						case LayoutStyle.Wall:
							Size = SizeForWall;
							Location = LocationForWall;
							break;

					}


				ResumeLayout();
			}
		}
		
		
		/// <summary>
		/// Information about a product. This property is not published via the PropertyBrowser.
		/// </summary>
		[Browsable(false)]
		public ProductInfo ProductInfo {
			// Stays null until MaestroProduct has been assigned, so callers must check it before
			// reading layout or rotary data.
			get {
				return productInfo;
			}
		}


		/// <summary>
		/// Occurs when a hardkey is pressed or released
		/// </summary>
		/// <seealso>MaestroControls.PanelHardKeyEventArgs</seealso>
		[Category("Maestro")]
		[Browsable(true)]
		[DefaultValue("Not Set")]
		[Description("Occurs when a hardkey is pressed or released")]


		public event EventHandler PanelHardKey;

		/// <summary>
		/// Occurs when touchscreen is pressed or released
		/// </summary>
		/// <seealso>MaestroControls.PanelTouchEventArgs</seealso>
		[Category("Maestro")]
		[Browsable(true)]
		[DefaultValue("Not Set")]
		[Description("Occurs when touchscreen is pressed or released")]
		public event EventHandler PanelTouch;

		/// <summary>
		/// Occurs upon moving while pressing the touchscreen
		/// </summary>
		/// <seealso>MaestroControls.PanelMotionEventArgs</seealso>
		[Category("Maestro")]
		[Browsable(true)]
		[DefaultValue("Not Set")]
		[Description("Occurs upon moving while pressing the touchscreen")]
		public event EventHandler PanelMotion;

		/// <summary>
		/// Occurs when rotary is moved
		/// </summary>
		/// <seealso>PanelRotationEventArgs</seealso>
		[Category("Maestro")]
		[Browsable(true)]
		[DefaultValue("Not Set")]
		[Description("Occurs when rotary is moved")]
		public event EventHandler PanelRotation;



		/// <summary>
		/// Used to fire a HardKey event
		/// </summary>
		protected internal void Send_HardKeyEvent(bool press, HardKey hardKey) {
			// Args are only built when at least one handler is subscribed. With no subscriber the
			// event is silently discarded.
			if(PanelHardKey != null) {
				PanelHardKey(this, new PanelHardKeyEventArgs(press, hardKey));
			}
		}

		/// <summary>
		/// Used to fire Touch event
		/// </summary>
		protected internal void Send_TouchEvent(bool press, int x, int y) {
			if(PanelTouch != null) {
				PanelTouch(this, new PanelTouchEventArgs(press, x, y));
			}
		}

		/// <summary>
		/// Used to fire Motion event
		/// </summary>
		protected internal void Send_MotionEvent(int x, int y) {
			if(PanelMotion != null) {
				PanelMotion(this, new PanelMotionEventArgs(x, y));
			}
		}
		
		/// <summary>
		/// Used to fire Rotation event
		/// </summary>
		protected internal void Send_RotationEvent(int delta) {
			if(PanelRotation != null) {
				PanelRotation(this, new PanelRotationEventArgs(delta));
			}
		}
		 

		/// <summary>
		/// Re-raises a child control's event with this control as sender, so a host can subscribe
		/// once on the parent. Events whose args are of another kind are dropped. The args object
		/// is passed on as received.
		/// </summary>
		protected internal virtual void ChildButton_Rotation(object sender, EventArgs e) {
			//pass the event only sent by the Rotation button
			if(e is PanelRotationEventArgs && PanelRotation != null) {
				PanelRotation(this, e);
			}
		}

		protected internal virtual void ChildButton_HardKey(object sender, EventArgs e) {
			//pass on the event only sent by the HardKey button
			if(e is PanelHardKeyEventArgs && PanelHardKey != null) {
				PanelHardKey(this, e);
			}
		}

		protected internal virtual void ChildButton_Touch(object sender, EventArgs e) {
			//pass on the event only sent by the TouchScreen button
			if(e is PanelTouchEventArgs && PanelTouch != null) {
				PanelTouch(this, e);
			}
		}

		protected internal virtual void ChildButton_Motion(object sender, EventArgs e) {
			//pass on the event only sent by the TouchScreen button
			if(e is PanelMotionEventArgs && PanelMotion != null) {
				PanelMotion(this, e);
			}
		}
		
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			SuspendLayout();
			//
			// BaseControl
			//
			DoubleBuffered = true;
			Name = "BaseControl";
			Load += new System.EventHandler(BaseControl_Load);
			ResumeLayout(false);
		}
		#endregion

		private void BaseControl_Load(object sender, EventArgs e) {
		
		}


	}

	/// <summary>
	/// Used to pass information for a Motion event
	/// </summary>
	sealed class PanelMotionEventArgs : EventArgs {
		int x;
		int y;

		/// <summary>
		/// Sets a Motion event's information
		/// </summary>
		public PanelMotionEventArgs(int x, int y) {
			// The args are immutable after construction, so every handler of one event sees the
			// same coordinates.
			this.x = x;
			this.y = y;
		}


		/// <summary>
		/// horizontal coordinate of the touchscreen motion
		/// </summary>
		public int X {
			get {
				return x;
			}
		}

		/// <summary>
		/// vertical coordinate of the touchscreen motion
		/// </summary>
		public int Y {
			get {
				return y;
			}
		}
	}
}
