/*
 * Reports changes as bit flags, one bit per power-sense attribute. Several bits can be combined in
 * one event, and each Changed property tests only its own bit.
 */
using System;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Tells listeners what changed on the power sense of a FunctionAction.
    /// </summary>
    public class PowerSenseAttributeChangeEventArgs : System.EventArgs
    {
        [Flags]
        public enum ChangeFlags : short
        {
            NoChange = 0x0000,
            ExtenderPort = 0x0001,
            PortOn = 0x0002,
            Delay = 0x0004,
            /// <summary>
            /// 0x7 is 1|2|4, so with AllNew every Changed property returns true.
            /// </summary>
            AllNew = 0x0007
        }

        public ChangeFlags WhatChanged;
        /// <summary>
        /// The constructor never sets this, so it stays null unless the sender assigns it.
        /// </summary>
        public object Initiator;

        public PowerSenseAttributeChangeEventArgs(ChangeFlags change)
        {
            WhatChanged = change;
        }

        public bool ExtenderPortChanged
        {
            get { return (WhatChanged & ChangeFlags.ExtenderPort) == ChangeFlags.ExtenderPort; }
        }

        public bool PortOnChanged
        {
            get { return (WhatChanged & ChangeFlags.PortOn) == ChangeFlags.PortOn; }
        }

        public bool DelayChanged
        {
            get { return (WhatChanged & ChangeFlags.Delay) == ChangeFlags.Delay; }
        }
    }
}
