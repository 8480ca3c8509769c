namespace MaestroControls {
	using System;
	using MaestroPanel;

	/// <summary>
	/// Used to pass information for a Touch event
	/// </summary>
	sealed class PanelTouchEventArgs : EventArgs {
		bool press;
		int x;
		int y;

		public PanelTouchEventArgs(bool press, int x, int y) {
			this.press = press;
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// True when the touchscreen is pressed, false when released
		/// </summary>
		public bool Press {
			get {
				return press;
			}
		}

		public int X {
			get {
				return x;
			}
		}

		public int Y {
			get {
				return y;
			}
		}
	}

	/// <summary>
	/// Used to pass information for a HardKey event
	/// </summary>
	sealed class PanelHardKeyEventArgs : EventArgs {
		bool press;
		HardKey hardKey;

		public PanelHardKeyEventArgs(bool press, HardKey hardKey) {
			this.press = press;
			this.hardKey = hardKey;
		}

		public bool Press {
			get {
				return press;
			}
		}

		public HardKey HardKey {
			get {
				return hardKey;
			}
		}
	}

	/// <summary>
	/// Used to pass information for a Rotation event
	/// </summary>
	sealed class PanelRotationEventArgs : EventArgs {
		int delta;

		public PanelRotationEventArgs(int delta) {
			this.delta = delta;
		}

		/// <summary>
		/// Rotary ticks turned, positive clockwise
		/// </summary>
		public int Delta {
			get {
				return delta;
			}
		}
	}
}
