/*
 * Carries, as a bit set, which attributes of a channel macro changed, together with an optional
 * initiator object. Each convenience property tests one bit, so a handler can react to several
 * changes reported in one event.
 */
using System;

namespace Zentevik.Pronto.Editor
{
    public class ChannelMacroAttributeChangeEventArgs : EventArgs
    {
        /// <summary>
        /// The attributes that were changed
        /// </summary>
        public ChangeFlags WhatChanged;

        /// <summary>
        /// This object was the initiator of the change, can be null
        /// </summary>
        public object Initiator;

        public ChannelMacroAttributeChangeEventArgs(ChangeFlags change)
        {
            this.WhatChanged = change;
        }

        #region Convenience Members
        /// <summary>
        /// Each property masks WhatChanged with one flag and compares the result to that flag, so
        /// it stays true when other bits are also set. For example, WhatChanged = Channel | Delay
        /// (0x0011) makes both ChannelChanged and DelayChanged true.
        /// </summary>
        public bool ChannelChanged
        {
            get { return (ChangeFlags.Channel & WhatChanged) == ChangeFlags.Channel;   }
        }
        public bool DeviceChanged
        {
            get { return (ChangeFlags.Device & WhatChanged) == ChangeFlags.Device; }
        }
        public bool StartActionChanged
        {
            get { return (ChangeFlags.StartAction & WhatChanged) == ChangeFlags.StartAction; }
        }
        public bool EndActionChanged
        {
            get { return (ChangeFlags.EndAction & WhatChanged) == ChangeFlags.EndAction; }
        }
        public bool DelayChanged
        {
            get { return (ChangeFlags.Delay & WhatChanged) == ChangeFlags.Delay; }
        }
        public bool ExtenderChanged
        {
            get { return (ChangeFlags.Extender & WhatChanged) == ChangeFlags.Extender; }
        }
        #endregion
        
        [Flags]
            public enum ChangeFlags : short
        {
            NoChange   = 0,
            Channel     = 0x0001,
            Device      = 0x0002,
            StartAction = 0x0004,
            EndAction   = 0x0008,
            Delay       = 0x0010,
            Extender    = 0x0020,
            /// <summary>
            /// AllNew is the OR of the six single flags (0x01 through 0x20 give 0x3F), so every
            /// convenience property reports true for it.
            /// </summary>
            AllNew      = 0x003F            // All change flags are set    
        }
    }
}
