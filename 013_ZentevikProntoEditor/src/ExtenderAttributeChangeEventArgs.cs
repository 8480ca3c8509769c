/*
 * Event data for extender attribute changes, where AllNew (0x0003) covers both Model and
 * IpAddress; each property tests one bit of WhatChanged.
 */
using System;

namespace Zentevik.Pronto.Editor
{
	public class ExtenderAttributeChangeEventArgs : EventArgs
	{
		[Flags]
		public enum ChangeFlags : short
		{
			NoChange	= 0x0000,
			Model		= 0x0001,
			IpAddress	= 0x0002,

			AllNew = 0x0003
		}

		public ChangeFlags		WhatChanged;
		public object			Initiator;

		public ExtenderAttributeChangeEventArgs(ChangeFlags change)
		{
			WhatChanged	= change;
		}

		public bool ModelChanged
		{
			get { return (WhatChanged & ChangeFlags.Model) == ChangeFlags.Model; }
		}

		public bool IpAddressChanged
		{
			get { return (WhatChanged & ChangeFlags.IpAddress) == ChangeFlags.IpAddress; }
		}
	}
}
