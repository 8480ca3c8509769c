/*
 * Reports changes to a RelayAction as bit flags, one bit per attribute. Bits can be combined, and
 * each Changed property tests only its own bit.
 */
using System;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Tells listeners what changed on a RelayAction.
    /// </summary>
    public class RelayActionAttributeChangeEventArgs : System.EventArgs
    {
        [Flags]
        public enum ChangeFlags : short
        {
            NoChange = 0x0000,
            RelayCommand = 0x0001,
            Port = 0x0002,
            Extender = 0x0004,
            /// <summary>
            /// 0x7 is 1|2|4, so all three Changed properties are true for AllNew.
            /// </summary>
            AllNew = 0x0007
        }

        public ChangeFlags WhatChanged;
        /// <summary>
        /// Left null unless the sender assigns it after construction.
        /// </summary>
        public object Initiator;

        public RelayActionAttributeChangeEventArgs(ChangeFlags change)
        {
            WhatChanged = change;
        }

        public bool RelayCommandChanged
        {
            get { return (WhatChanged & ChangeFlags.RelayCommand) == ChangeFlags.RelayCommand; }
        }

        public bool PortChanged
        {
            get { return (WhatChanged & ChangeFlags.Port) == ChangeFlags.Port; }
        }

        public bool ExtenderChanged
        {
            get { return (WhatChanged & ChangeFlags.Extender) == ChangeFlags.Extender; }
        }
    }
}
