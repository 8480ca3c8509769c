using System;
using MaestroPanel;

namespace MaestroIPC
{
	/// <summary>
	/// An input event for the guest. On the control pipe every event is one 16-byte record of
	/// four little-endian 32-bit words: the event type, then up to three values.
	/// </summary>
	public abstract class ControlEvent
	{
		public const int RecordSize = 16;

		public enum EventType
		{
			Motion = 1,
			Touchscreen = 2,
			HardKey = 3,
			Rotation = 4,
			PSDebug = 5
		}

		private EventType type;
		private uint[] values;

		protected ControlEvent(EventType type, uint value1, uint value2, uint value3)
		{
			this.type = type;
			this.values = new uint[] { value1, value2, value3 };
		}

		public byte[] ToBytes()
		{
			byte[] record = new byte[RecordSize];
			BitConverter.GetBytes((uint) type).CopyTo(record, 0);
			for (int i = 0; i < values.Length; i++)
			{
				BitConverter.GetBytes(values[i]).CopyTo(record, 4 + 4 * i);
			}
			return record;
		}
	}

	/// <summary>
	/// The stylus moved while pressed: x, y in guest pixels.
	/// </summary>
	public class MotionControlEvent : ControlEvent
	{
		public MotionControlEvent(uint x, uint y)
			: base(EventType.Motion, x, y, 0)
		{
		}
	}

	/// <summary>
	/// The touchscreen was pressed (1) or released (0) at x, y.
	/// </summary>
	public class TouchscreenControlEvent : ControlEvent
	{
		public TouchscreenControlEvent(bool press, uint x, uint y)
			: base(EventType.Touchscreen, press ? 1u : 0u, x, y)
		{
		}
	}

	/// <summary>
	/// A hard key was pressed (1) or released (0); the key is sent as its key id.
	/// </summary>
	public class HardKeyControlEvent : ControlEvent
	{
		public HardKeyControlEvent(bool press, HardKey key)
			: base(EventType.HardKey, press ? 1u : 0u, (uint) key, 0)
		{
		}
	}

	/// <summary>
	/// The rotary turned by delta ticks (two's complement when negative).
	/// </summary>
	public class RotationControlEvent : ControlEvent
	{
		public RotationControlEvent(int delta)
			: base(EventType.Rotation, unchecked((uint) delta), 0, 0)
		{
		}
	}

	/// <summary>
	/// The ProntoScript trace settings the guest is to apply.
	/// </summary>
	public class PSDebugControlEvent : ControlEvent
	{
		public PSDebugControlEvent(PSDebugMask mask)
			: base(EventType.PSDebug, mask.Mask, 0, 0)
		{
		}
	}
}
