namespace MaestroControls {
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using MaestroPanel;
	using MaestroProducts;

	/// <summary>
	/// The whole panel of a product: the display showing the guest's frame buffer (mouse on it
	/// gives touch and motion events), the cursor wheel and the hard keys. Child events are
	/// passed on with the panel as sender.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	class PanelControl : BaseControl {
		/// <summary>
		/// Bytes per row of the guest frame buffer (640 pixels of RGB565).
		/// </summary>
		const int FrameStride = 1280;

		/// <summary>
		/// Keys shown as buttons; the cursor keys sit on the wheel.
		/// </summary>
		static readonly HardKey[] FirmKeys = { HardKey.Firm1, HardKey.Firm2, HardKey.Firm3, HardKey.Firm4, HardKey.Firm5 };
		static readonly HardKey[] OtherKeys = {
			HardKey.Back, HardKey.Home, HardKey.Menu, HardKey.Guide,
			HardKey.Info, HardKey.Mute, HardKey.PageUp, HardKey.PageDown,
			HardKey.VolumeUp, HardKey.VolumeDown, HardKey.ChannelUp, HardKey.ChannelDown,
			HardKey.Backlight, HardKey.Power };

		DisplayControl display;
		CursorControl cursor;
		KeyButton[] keyButtons;

		public PanelControl() {
			display = new DisplayControl(this);
			cursor = new CursorControl();
			cursor.PanelHardKey += new EventHandler(ChildButton_HardKey);
			cursor.PanelRotation += new EventHandler(ChildButton_Rotation);

			HardKey[] keys = new HardKey[FirmKeys.Length + OtherKeys.Length];
			FirmKeys.CopyTo(keys, 0);
			OtherKeys.CopyTo(keys, FirmKeys.Length);
			keyButtons = new KeyButton[keys.Length];
			for(int i = 0; i < keys.Length; i++) {
				keyButtons[i] = new KeyButton(this, keys[i]);
			}

			SuspendLayout();
			Controls.Add(display);
			Controls.Add(cursor);
			Controls.AddRange(keyButtons);
			ResumeLayout(false);
		}

		/// <summary>
		/// Applies the product's layout to the panel, then places display, wheel and keys in it:
		/// landscape layouts put the display left and the keys right, portrait ones put the
		/// display on top.
		/// </summary>
		public override Product MaestroProduct {
			get {
				return base.MaestroProduct;
			}
			set {
				base.MaestroProduct = value;
				if(ProductInfo == null) {
					return;
				}
				if(ProductInfo.BackgroundImage != null) {
					BackgroundImage = ProductInfo.BackgroundImage;
				}
				display.SetFrameSize(ProductInfo.DisplayWidthInRealLife, ProductInfo.DisplayHeightInRealLife);

				SuspendLayout();
				int margin = Math.Max(8, Width / 40);
				Rectangle keyArea;
				if(ProductInfo.DisplayWidthInRealLife >= ProductInfo.DisplayHeightInRealLife) {
					// The display keeps 4:3 and leaves at least a third of the width for the keys.
					int w = Math.Min((Height - 2 * margin) * 4 / 3, Width * 2 / 3 - margin);
					display.Bounds = new Rectangle(margin, (Height - w * 3 / 4) / 2, w, w * 3 / 4);
					keyArea = Rectangle.FromLTRB(display.Right + margin, margin, Width - margin, Height - margin);
				} else {
					int w = Width - 2 * margin;
					display.Bounds = new Rectangle(margin, margin, w, w * 4 / 3);
					keyArea = Rectangle.FromLTRB(margin, display.Bottom + margin, Width - margin, Height - margin);
				}
				LayoutKeys(keyArea, Math.Max(2, margin / 4));
				ResumeLayout();
			}
		}

		/// <summary>
		/// Firm keys in one row on top of the key area, the wheel below them, the other keys in
		/// rows of four under the wheel.
		/// </summary>
		void LayoutKeys(Rectangle area, int gap) {
			int keyHeight = Math.Max(16, area.Height / 14);
			int firmWidth = (area.Width - (FirmKeys.Length - 1) * gap) / FirmKeys.Length;
			int index = 0;
			for(int i = 0; i < FirmKeys.Length; i++, index++) {
				keyButtons[index].Bounds = new Rectangle(area.Left + i * (firmWidth + gap), area.Top, firmWidth, keyHeight);
			}

			int rows = (OtherKeys.Length + 3) / 4;
			int side = Math.Min(area.Width, area.Height - (rows + 1) * (keyHeight + gap) - gap);
			Rectangle wheel = new Rectangle(area.Left + (area.Width - side) / 2, area.Top + keyHeight + gap, side, side);
			cursor.LocationForMidi = cursor.LocationForMini = cursor.LocationForMaxi = cursor.LocationForMili = cursor.LocationForWall = wheel.Location;
			cursor.SizeForMidi = cursor.SizeForMini = cursor.SizeForMaxi = cursor.SizeForMili = cursor.SizeForWall = wheel.Size;
			cursor.MaestroProduct = MaestroProduct;

			int keyWidth = (area.Width - 3 * gap) / 4;
			for(int i = 0; i < OtherKeys.Length; i++, index++) {
				keyButtons[index].Bounds = new Rectangle(area.Left + (i % 4) * (keyWidth + gap),
					wheel.Bottom + gap + (i / 4) * (keyHeight + gap), keyWidth, keyHeight);
			}
		}

		/// <summary>
		/// Selects smooth (true) or nearest-pixel (false) scaling of the display picture.
		/// </summary>
		public void SetVideoHQ(bool hq) {
			display.HighQuality = hq;
		}

		/// <summary>
		/// Copies the guest frame (RGB565, 1280 bytes a row) at scan0 into the display. Safe to
		/// call from any thread; the frame is copied before the call returns.
		/// </summary>
		public void UpdateVideo(IntPtr scan0) {
			display.CopyFrame(scan0);
		}

		/// <summary>
		/// Releases a held key or touch and stops the wheel.
		/// </summary>
		public override void DeActivate() {
			cursor.DeActivate();
			foreach(KeyButton button in keyButtons) {
				button.Release();
			}
			display.Release();
			base.DeActivate();
		}

		/// <summary>
		/// The LCD: shows the last frame and turns left-button mouse input into touch and motion
		/// events in guest pixels.
		/// </summary>
		sealed class DisplayControl : Control {
			readonly PanelControl panel;
			readonly object frameLock = new object();
			Bitmap frame;
			int[] pixels;
			bool pressed;
			bool highQuality;

			public DisplayControl(PanelControl panel) {
				this.panel = panel;
				SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
				BackColor = Color.Black;
			}

			public bool HighQuality {
				set {
					highQuality = value;
					Invalidate();
				}
			}

			public void SetFrameSize(int width, int height) {
				lock(frameLock) {
					if(frame != null) {
						frame.Dispose();
						frame = null;
					}
					if(width > 0 && height > 0) {
						frame = new Bitmap(width, height, PixelFormat.Format32bppRgb);
						pixels = new int[width * height];
					}
				}
				Invalidate();
			}

			public void CopyFrame(IntPtr scan0) {
				lock(frameLock) {
					if(frame == null || scan0 == IntPtr.Zero) {
						return;
					}
					int width = frame.Width;
					short[] row = new short[width];
					for(int y = 0; y < frame.Height; y++) {
						Marshal.Copy(new IntPtr(scan0.ToInt64() + (long)y * FrameStride), row, 0, width);
						for(int x = 0; x < width; x++) {
							int p = (ushort)row[x];
							int r = (p >> 11) & 0x1F, g = (p >> 5) & 0x3F, b = p & 0x1F;
							pixels[y * width + x] = (r << 19 | (r >> 2) << 16) | (g << 10 | (g >> 4) << 8) | (b << 3 | b >> 2);
						}
					}
					BitmapData data = frame.LockBits(new Rectangle(0, 0, width, frame.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
					Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
					frame.UnlockBits(data);
				}
				if(IsHandleCreated) {
					BeginInvoke(new MethodInvoker(Invalidate));
				}
			}

			protected override void OnPaint(PaintEventArgs e) {
				base.OnPaint(e);
				lock(frameLock) {
					if(frame != null) {
						e.Graphics.InterpolationMode = highQuality ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
						e.Graphics.DrawImage(frame, ClientRectangle);
					}
				}
			}

			Point ToGuest(int x, int y) {
				if(frame == null || Width == 0 || Height == 0) {
					return Point.Empty;
				}
				x = Math.Max(0, Math.Min(Width - 1, x));
				y = Math.Max(0, Math.Min(Height - 1, y));
				return new Point(x * frame.Width / Width, y * frame.Height / Height);
			}

			protected override void OnMouseDown(MouseEventArgs e) {
				base.OnMouseDown(e);
				if(e.Button == MouseButtons.Left) {
					pressed = true;
					Point p = ToGuest(e.X, e.Y);
					panel.Send_TouchEvent(true, p.X, p.Y);
				}
			}

			protected override void OnMouseMove(MouseEventArgs e) {
				base.OnMouseMove(e);
				if(pressed) {
					Point p = ToGuest(e.X, e.Y);
					panel.Send_MotionEvent(p.X, p.Y);
				}
			}

			protected override void OnMouseUp(MouseEventArgs e) {
				base.OnMouseUp(e);
				if(pressed && e.Button == MouseButtons.Left) {
					pressed = false;
					Point p = ToGuest(e.X, e.Y);
					panel.Send_TouchEvent(false, p.X, p.Y);
				}
			}

			public void Release() {
				if(pressed) {
					pressed = false;
					panel.Send_TouchEvent(false, 0, 0);
				}
			}
		}

		/// <summary>
		/// One hard key: pressed while the left button is held on it.
		/// </summary>
		sealed class KeyButton : Control {
			readonly PanelControl panel;
			readonly HardKey key;
			bool pressed;

			public KeyButton(PanelControl panel, HardKey key) {
				this.panel = panel;
				this.key = key;
				Text = key.ToString();
				SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
				BackColor = Color.DimGray;
				ForeColor = Color.White;
				Font = new Font(FontFamily.GenericSansSerif, 7f);
			}

			protected override void OnPaint(PaintEventArgs e) {
				Image image = pressed && panel.ProductInfo != null ? panel.ProductInfo.GetPressedImage(key) : null;
				if(image != null) {
					e.Graphics.DrawImage(image, ClientRectangle);
				}
				e.Graphics.DrawRectangle(Pens.Gray, 0, 0, Width - 1, Height - 1);
				TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor,
					TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
			}

			protected override void OnMouseDown(MouseEventArgs e) {
				base.OnMouseDown(e);
				if(e.Button == MouseButtons.Left && !pressed) {
					pressed = true;
					panel.Send_HardKeyEvent(true, key);
					Invalidate();
				}
			}

			protected override void OnMouseUp(MouseEventArgs e) {
				base.OnMouseUp(e);
				if(e.Button == MouseButtons.Left) {
					Release();
				}
			}

			public void Release() {
				if(pressed) {
					pressed = false;
					panel.Send_HardKeyEvent(false, key);
					Invalidate();
				}
			}
		}
	}
}
