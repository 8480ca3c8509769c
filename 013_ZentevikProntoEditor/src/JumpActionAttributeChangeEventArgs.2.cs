/*
 * Event data for a jump action that records, as bit flags, changes to its jump type, target,
 * transition mode and overlay display mode, plus the object that caused them; each property tests
 * one bit.
 */
using System;

namespace Zentevik.Pronto.Editor
{
	public class JumpActionAttributeChangeEventArgs : System.EventArgs
	{
		[FlagsAttribute]
		public enum ChangeFlags : short
		{
			NoChange          = 0x0000,
			JumpType          = 0x0001,
			Target            = 0x0002,
			TransitionMode    = 0x0004,
			OverlayDisplayMode = 0x0008,
			/// <summary>
			/// AllNew is 0x00FF, which sets the four named bits and four more that have no named
			/// flag, so every property returns true for it.
			/// </summary>
			AllNew			  = 0x00FF
		}
		
		public JumpActionAttributeChangeEventArgs( ChangeFlags change )
		{
			this.WhatChanged = change;
		}


		public ChangeFlags WhatChanged;
		public object Initiator;

		#region Properties

		public bool JumpTypeChanged
		{
			get { return ((this.WhatChanged & ChangeFlags.JumpType) == ChangeFlags.JumpType); }
		}

		public bool TargetChanged
		{
			get { return ((this.WhatChanged & ChangeFlags.Target) == ChangeFlags.Target); }
		}

		public bool TransitionModeChanged
		{
			get { return ((this.WhatChanged & ChangeFlags.TransitionMode) == ChangeFlags.TransitionMode); }
		}

		public bool OverlayDisplayModeChanged
		{
			get { return ((this.WhatChanged & ChangeFlags.OverlayDisplayMode) == ChangeFlags.OverlayDisplayMode); }
		}
		#endregion
	}
}
