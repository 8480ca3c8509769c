using System;

namespace MaestroIPC
{
	/// <summary>
	/// Which ProntoScript traces the guest sends on the debug pipe: System.print() output (bit
	/// 0x01), script entry (0x02) and bytecode tracing (0x04). A change raises MaskChange.
	/// </summary>
	public class PSDebugMask
	{
		private const byte PrintBit = 0x01;
		private const byte ExecBit = 0x02;
		private const byte ByteCodeBit = 0x04;

		private byte mask;

		public PSDebugMask(byte mask)
		{
			this.mask = mask;
		}

		public event EventHandler MaskChange;

		public byte Mask
		{
			get { return mask; }
		}

		public bool ShowPrint
		{
			get { return (mask & PrintBit) != 0; }
			set { SetBit(PrintBit, value); }
		}

		public bool ShowExec
		{
			get { return (mask & ExecBit) != 0; }
			set { SetBit(ExecBit, value); }
		}

		public bool ShowByteCode
		{
			get { return (mask & ByteCodeBit) != 0; }
			set { SetBit(ByteCodeBit, value); }
		}

		private void SetBit(byte bit, bool on)
		{
			byte newMask = on ? (byte) (mask | bit) : (byte) (mask & ~bit);
			if (newMask != mask)
			{
				mask = newMask;
				if (MaskChange != null)
				{
					MaskChange(this, EventArgs.Empty);
				}
			}
		}
	}
}
