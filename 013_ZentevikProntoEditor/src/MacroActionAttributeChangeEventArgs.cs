/*
 * Event data that names which attribute of a macro action changed and which object started the
 * change. TargetChanged tests the Target bit of WhatChanged.
 */
using System;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Tells listeners that the target macro of a MacroAction changed.
    /// </summary>
    public class MacroActionAttributeChangeEventArgs : System.EventArgs
    {
        [Flags]
        public enum ChangeFlags : short
        {
            NoChange = 0x0000,
            Target = 0x0001,
            /// <summary>
            /// AllNew uses the same bit as Target, so an event built with AllNew also reports
            /// TargetChanged as true.
            /// </summary>
            AllNew = 0x0001
        }

        public ChangeFlags WhatChanged;
        public object Initiator;

        public MacroActionAttributeChangeEventArgs(ChangeFlags change)
        {
            WhatChanged = change;
        }

        public bool TargetChanged
        {
            get { return (WhatChanged & ChangeFlags.Target) == ChangeFlags.Target; }
        }
    }
}
