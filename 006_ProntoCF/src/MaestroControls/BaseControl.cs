/*
 * Base user control that moves and resizes itself to suit a product's layout style and relays
 * panel input as four events. Setting MaestroProduct looks up the product's info, then applies one
 * of four location and size pairs set in the designer, chosen by the info's layout style.
 * Subclasses raise the events directly through the Send_ methods, or pass child control events
 * through the ChildButton_ handlers, which re-raise them with this control as sender. DeActivate
 * is an empty virtual hook that subclasses override to end any input still in progress.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MaestroPanel;
using MaestroProducts;

namespace MaestroControls
{
	internal class BaseControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;

		public BaseControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components are disposed only on an explicit Dispose call, not during finalization.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Empty here; CursorControl overrides it to release a held key or rotary grab.
		/// </summary>
		public virtual void DeActivate()
		{
		}

		#region Designer properties

		/// <summary>
		/// One location and size pair per layout style; any pair not set in the designer stays
		/// Point.Empty and Size.Empty, so choosing that style moves the control to 0,0 with zero
		/// size.
		/// </summary>
		private Point locationForMidi;
		private Point locationForMini;
		private Point locationForMaxi;
		private Point locationForMili;
		private Size sizeForMidi;
		private Size sizeForMini;
		private Size sizeForMaxi;
		private Size sizeForMili;
		private Product maestroProduct;
		/// <summary>
		/// Stays null until MaestroProduct is first set; derived controls check for null before
		/// using it.
		/// </summary>
		private ProductInfo productInfo;

		[Category("Maestro")]
		[Description("Location for Midi")]
		[Browsable(true)]
		public Point LocationForMidi
		{
			get
			{
				return locationForMidi;
			}
			set
			{
				locationForMidi = value;
			}
		}

		[Category("Maestro")]
		[Description("Location for Mini")]
		[Browsable(true)]
		public Point LocationForMini
		{
			get
			{
				return locationForMini;
			}
			set
			{
				locationForMini = value;
			}
		}

		[Category("Maestro")]
		[Description("Location for Maxi")]
		[Browsable(true)]
		public Point LocationForMaxi
		{
			get
			{
				return locationForMaxi;
			}
			set
			{
				locationForMaxi = value;
			}
		}

		[Category("Maestro")]
		[Description("Location for Mili")]
		[Browsable(true)]
		public Point LocationForMili
		{
			get
			{
				return locationForMili;
			}
			set
			{
				locationForMili = value;
			}
		}

		[Category("Maestro")]
		[Description("Size for Midi")]
		[Browsable(true)]
		public Size SizeForMidi
		{
			get
			{
				return sizeForMidi;
			}
			set
			{
				sizeForMidi = value;
			}
		}

		[Category("Maestro")]
		[Description("Size for Mini")]
		[Browsable(true)]
		public Size SizeForMini
		{
			get
			{
				return sizeForMini;
			}
			set
			{
				sizeForMini = value;
			}
		}

		[Category("Maestro")]
		[Description("Size for Maxi")]
		[Browsable(true)]
		public Size SizeForMaxi
		{
			get
			{
				return sizeForMaxi;
			}
			set
			{
				sizeForMaxi = value;
			}
		}

		[Category("Maestro")]
		[Description("Size for Mili")]
		[Browsable(true)]
		public Size SizeForMili
		{
			get
			{
				return sizeForMili;
			}
			set
			{
				sizeForMili = value;
			}
		}

		[Category("Maestro")]
		[Description("Product used for the control")]
		[Browsable(true)]
		public virtual Product MaestroProduct
		{
			get
			{
				return maestroProduct;
			}
			set
			{
				// The lookup runs before any field changes, so if it throws, both the product and
				// the layout stay unchanged.
				productInfo = ProductInfo.GetProductInfo(value);
				// Suspending layout lets the Size and Location changes below settle in one layout
				// pass at ResumeLayout.
				SuspendLayout ();
				maestroProduct = value;
				switch (productInfo.LayoutStyle)
				{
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
					// An unknown style keeps the current size and location.
					case LayoutStyle.Unknown:
						break;
				}
				ResumeLayout ();
			}
		}

		/// <summary>
		/// Hidden from the property grid; it returns the info looked up by the last MaestroProduct
		/// set.
		/// </summary>
		[Browsable(false)]
		public ProductInfo ProductInfo
		{
			get
			{
				return productInfo;
			}
		}

		#endregion;

		#region Designer events

		/// <summary>
		/// All four events use plain EventHandler, so handlers must cast e to the matching
		/// Panel...EventArgs type to read its data.
		/// </summary>
		[Category("Maestro")]
		[Description("Occurs when a hardkey is pressed or released")]
		[Browsable(true)]
		[System.ComponentModel.DefaultValue("Not Set")]
		public event System.EventHandler PanelHardKey;

		[Category("Maestro")]
		[Description("Occurs when touchscreen is pressed or released")]
		[Browsable(true)]
		[System.ComponentModel.DefaultValue("Not Set")]
		public event System.EventHandler PanelTouch;

		[Category("Maestro")]
		[Description("Occurs upon moving while pressing the touchscreen")]
		[Browsable(true)]
		[System.ComponentModel.DefaultValue("Not Set")]
		public event System.EventHandler PanelMotion;

		[Category("Maestro")]
		[Description("Occurs when rotary is moved")]
		[Browsable(true)]
		[System.ComponentModel.DefaultValue("Not Set")]
		public event System.EventHandler PanelRotation;

		#endregion;

		#region Private Send_### events
		/// <summary>
		/// A fresh args object is built for each event; press is true on key down and false on
		/// release.
		/// </summary>
		protected internal void Send_HardKeyEvent (bool press, HardKey hardKey)
		{
			if (PanelHardKey != null)
				PanelHardKey (this, new PanelHardKeyEventArgs (press, hardKey));
		}

		protected internal void Send_TouchEvent (bool press, int x, int y)
		{
			if (PanelTouch != null)
				PanelTouch (this, new PanelTouchEventArgs (press, x, y));
		}

		protected internal void Send_MotionEvent (int x, int y)
		{
			if (PanelMotion != null)
				PanelMotion (this, new PanelMotionEventArgs (x, y));
		}

		protected internal void Send_RotationEvent (int delta)
		{
			if (PanelRotation != null)
				PanelRotation (this, new PanelRotationEventArgs (delta));
		}

		#endregion

		#region Private ChildButton events
		//these handlers are for child controls like buttons
		//it could have been solved with an array of sub controls
		//instead of declaring separate buttons but this works too
		protected internal virtual void ChildButton_Rotation(object sender, EventArgs e)
		{
			// Args of any other type are dropped, and the sender is replaced with this control, so
			// subscribers never see the child.
			if (e is PanelRotationEventArgs && PanelRotation != null)
				PanelRotation(this, e);
		}

		protected internal virtual void ChildButton_HardKey(object sender, EventArgs e)
		{
			if (e is PanelHardKeyEventArgs && PanelHardKey != null)
				PanelHardKey(this, e);
		}

		protected internal virtual void ChildButton_Touch(object sender, EventArgs e)
		{
			if (e is PanelTouchEventArgs && PanelTouch != null)
				PanelTouch(this, e);
		}

		protected internal virtual void ChildButton_Motion (object sender, EventArgs e)
		{
			if (e is PanelMotionEventArgs && PanelMotion != null)
				PanelMotion(this, e);
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// BaseControl
			// 
			this.DoubleBuffered = true;
			this.Name = "BaseControl";
			this.Load += new System.EventHandler(this.BaseControl_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void BaseControl_Load(object sender, EventArgs e)
		{
		}
	}

	/// <summary>
	/// Touch-drag coordinates; they cannot be changed after construction.
	/// </summary>
	internal sealed class PanelMotionEventArgs : EventArgs
	{
		int x;
		int y;

		public PanelMotionEventArgs (int x, int y)
		{	
			this.x = x;
			this.y = y;
		}

		public int X { get { return x; } }
		public int Y { get { return y; } }
	}
}
