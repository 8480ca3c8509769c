/*
 * Event data that records, as bit flags, which of an item's position, size and label changed; it
 * can also carry label details and the object that caused the change.
 */
using System;

namespace Zentevik.Pronto.Editor
{
	public class ItemAttributeChangeEventArgs : EventArgs
	{
		[FlagsAttribute]
		public enum ChangeFlags : short
		{
			NoChange  = 0x0000,
			Position  = 0x0001,
			Dimension = 0x0002,
			Label     = 0x0004,
			/// <summary>
			/// AllNew is 0x0007, the union of the three single bits, so all three properties return
			/// true for it.
			/// </summary>
			AllNew    = 0x0007,
		}
		
		public ChangeFlags WhatChanged;
		public LabelEventArgs LabelEventArgs;
		public object Initiator;

		public ItemAttributeChangeEventArgs(ChangeFlags changes) 
		{
			this.WhatChanged = changes; 
		}
		public bool PositionChanged
		{
			get { return ((this.WhatChanged & ChangeFlags.Position) == ChangeFlags.Position); }
		}
		public bool DimensionChanged
		{
			get { return ((this.WhatChanged & ChangeFlags.Dimension) == ChangeFlags.Dimension); }
		}
		public bool LabelChanged
		{
			get { return ((this.WhatChanged & ChangeFlags.Label) == ChangeFlags.Label);	}
		}
	}
}
