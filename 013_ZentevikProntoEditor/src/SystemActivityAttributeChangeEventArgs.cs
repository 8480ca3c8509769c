/*
 * Carries flags naming which system-activity attributes changed; the SystemActivity FontName
 * setter raises it with Font, and handlers read the bits through the two boolean properties.
 */
using System;

namespace Zentevik.Pronto.Editor
{
	public class SystemActivityAttributeChangeEventArgs : EventArgs
	{
		[Flags]
		public enum ChangeFlags : short
		{
			NoChange = (0 << 0),
			ControlPanelSettings = (1 << 0),
            Font = (1 << 1),
			/// <summary>
			/// Both bits are set (value 3), so both properties report true.
			/// </summary>
			AllNew = (ControlPanelSettings | Font)
		}

		public ChangeFlags WhatChanged;
		public Object Initiator;

		public SystemActivityAttributeChangeEventArgs(ChangeFlags change)
		{
			WhatChanged = change;
		}

		public bool ControlPanelSettingsChanged
		{
            get { return (WhatChanged & ChangeFlags.ControlPanelSettings) == ChangeFlags.ControlPanelSettings; }
		}

        public bool FontChanged
        {
            get { return (WhatChanged & ChangeFlags.Font) == ChangeFlags.Font; }
        }
	}
}
