/*
 * Event data for FunctionAction changes: a flag set of what changed, the object that started the
 * change, and one property that tests each flag.
 */
using System;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Tells listeners what changed on a FunctionAction.
    /// </summary>
    public class FunctionActionAttributeChangeEventArgs : System.EventArgs
    {
        [Flags]
        public enum ChangeFlags : short
        {
            NoChange = 0x0000,
            Device = 0x0001,
            Function = 0x0002,
            UsesPowerSense = 0x0004,
            /// <summary>
            /// AllNew combines the three bits (0x0007); each property tests its own bit alone, so
            /// AllNew makes all three true.
            /// </summary>
            AllNew = 0x0007
        }

        public ChangeFlags WhatChanged;
        public object Initiator;

        public FunctionActionAttributeChangeEventArgs(ChangeFlags change)
        {
            WhatChanged = change;
        }

        public bool DeviceChanged
        {
            get { return (WhatChanged & ChangeFlags.Device) == ChangeFlags.Device; }
        }

        public bool FunctionChanged
        {
            get { return (WhatChanged & ChangeFlags.Function) == ChangeFlags.Function; }
        }

        public bool PowerSensingChanged
        {
            get { return (WhatChanged & ChangeFlags.UsesPowerSense) == ChangeFlags.UsesPowerSense; }
        }
    }
}
