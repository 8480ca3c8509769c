/*
 * Event data naming which device attributes changed: WhatChanged holds a bit mask and Initiator an
 * optional sender reference. Each read-only property tests one bit, so a handler can react only to
 * the attributes it cares about.
 */
using System;

namespace Zentevik.Pronto.Editor
{
	public class DeviceAttributeChangeEventArgs:EventArgs
	{
		[Flags]
		public enum ChangeFlags : short
		{
			NoChange		= 0x0000,
			Brand			= 0x0001,
			DeviceType		= 0x0002,
			Model			= 0x0004,
			Location		= 0x0008,
			Extender		= 0x0010,
			ExtenderPort	= 0x0020,
			PortSettings    = 0x0040,
			ControlType		= 0x0080,
			Comment			= 0x0100,

			/// <summary>
			/// AllNew sets every bit from 0x0001 to 0x0800, so every per-attribute property below
			/// reads true for it.
			/// </summary>
			AllNew = 0x0FFF
		}

		public ChangeFlags		WhatChanged;
		public object			Initiator;

		public DeviceAttributeChangeEventArgs(ChangeFlags change)
		{
			WhatChanged	= change;
		}

		/// <summary>
		/// Each property masks one bit, so a combined value such as Brand | Model (0x0005) makes
		/// both BrandChanged and ModelChanged true.
		/// </summary>
		public bool BrandChanged
		{
			get { return (WhatChanged & ChangeFlags.Brand) == ChangeFlags.Brand; }
		}

		public bool DeviceTypeChanged
		{
			get { return (WhatChanged & ChangeFlags.DeviceType) == ChangeFlags.DeviceType; }
		}

		public bool ModelChanged
		{
			get { return (WhatChanged & ChangeFlags.Model) == ChangeFlags.Model; }
		}

		public bool LocationChanged
		{
			get { return (WhatChanged & ChangeFlags.Location) == ChangeFlags.Location; }
		}

		public bool ExtenderChanged
		{
			get { return (WhatChanged & ChangeFlags.Extender) == ChangeFlags.Extender; }
		}

		public bool ExtenderPortChanged
		{
			get { return (WhatChanged & ChangeFlags.ExtenderPort) == ChangeFlags.ExtenderPort; }
		}

		public bool PortSettingsChanged
		{
			get { return (WhatChanged & ChangeFlags.PortSettings) == ChangeFlags.PortSettings; }
		}

		public bool ControlTypeChanged
		{
			get { return (WhatChanged & ChangeFlags.ControlType) == ChangeFlags.ControlType; }
		}

		public bool CommentChanged
		{
			get { return (WhatChanged & ChangeFlags.Comment) == ChangeFlags.Comment; }
		}
	}
}
