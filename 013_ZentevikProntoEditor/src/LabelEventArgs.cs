/*
 * Carries a set of label change bits and the object that caused them; each property is true only
 * when every bit of its named value is present in WhatChanged.
 */
using System;
namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Summary description for LabelEventArgs.
	/// </summary>
	public class LabelEventArgs : EventArgs
	{
		[FlagsAttribute]
		public enum LabelChange : short
		{
			NothingChanged      = 0x0000,
			TextChanged         = 0x0001,
			FontChanged         = 0x0002,
			AlignmentChanged    = 0x0004,
			ItalicChanged       = 0x0008,
			BoldChanged         = 0x0010,
			ColorChanged        = 0x0020,
			SymbolUsageChanged  = 0x0040,
			/// <summary>
			/// StyleChanged and AppearanceChanged are unions, so their properties need every member
			/// bit. With only BoldChanged (0x10) set, 0x10 &amp; 0x18 is 0x10, not 0x18, so
			/// StyleChanged is false while BoldChanged is true.
			/// </summary>
			StyleChanged        = BoldChanged | ItalicChanged,
			AppearanceChanged   = FontChanged | AlignmentChanged | StyleChanged | ColorChanged | SymbolUsageChanged,
			/// <summary>
			/// AllNew is all seven single bits, 0x7F, so AllNewChanged is true only when each of
			/// them is set.
			/// </summary>
			AllNew              = TextChanged | FontChanged | AlignmentChanged | ItalicChanged | BoldChanged | ColorChanged | SymbolUsageChanged,
		}
		public LabelChange WhatChanged;
		
		public LabelEventArgs(LabelChange changes) 
		{
			this.WhatChanged = changes; 
		}
		
		public bool TextChanged
		{
			get { return ((this.WhatChanged & LabelChange.TextChanged) == LabelChange.TextChanged); }
		}

		public bool SymbolUsageChanged
		{
			get { return ((this.WhatChanged & LabelChange.SymbolUsageChanged) == LabelChange.SymbolUsageChanged); }
		}

		public bool FontChanged
		{
			get { return ((this.WhatChanged & LabelChange.FontChanged) == LabelChange.FontChanged); }
		}

		public bool AlignmentChanged
		{
			get { return ((this.WhatChanged & LabelChange.AlignmentChanged) == LabelChange.AlignmentChanged); }
		}
		
		/// <summary>
		/// Because it needs both bits, a change to bold alone or italic alone does not count here;
		/// check BoldChanged or ItalicChanged for those.
		/// </summary>
		public bool StyleChanged
		{
			get { return ((this.WhatChanged & LabelChange.StyleChanged) == LabelChange.StyleChanged); }
		}

		public bool ColorChanged
		{
			get { return ((this.WhatChanged & LabelChange.ColorChanged) == LabelChange.ColorChanged); }
		}
		
		public bool AllNewChanged
		{
			get { return ((this.WhatChanged & LabelChange.AllNew) == LabelChange.AllNew); }
		}

		public bool BoldChanged
		{
			get { return ((this.WhatChanged & LabelChange.BoldChanged) == LabelChange.BoldChanged); }
		}

		public bool ItalicChanged
		{
			get { return ((this.WhatChanged & LabelChange.ItalicChanged) == LabelChange.ItalicChanged); }
		}
		
		/// <summary>
		/// True only when font, alignment, bold, italic, colour and symbol usage are all marked;
		/// text changes do not affect it.
		/// </summary>
		public bool AppearanceChanged
		{
			get { return ((this.WhatChanged & LabelChange.AppearanceChanged) == LabelChange.AppearanceChanged); }
		}

		public Object Initiator;
	}
}
