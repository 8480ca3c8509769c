using System;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Tells listeners what changed on a JumpAction; the setters send a single flag per event.
    /// </summary>
    public class JumpActionAttributeChangeEventArgs : EventArgs
    {
        /// <summary>
        /// The attributes that were changed
        /// </summary>
        public ChangeFlags WhatChanged;

        /// <summary>
        /// This object was the initiator of the change, can be null
        /// </summary>
        public object Initiator;

        public JumpActionAttributeChangeEventArgs(ChangeFlags changes)
        {
            this.WhatChanged = changes;
        }

        [Flags]
            public enum ChangeFlags : short
        {
            NoChange        = 0x0000,
            JumpType        = 0x0001,
            Target          = 0x0002,
            OverlayDisplayMode = 0x0004,
            TransitionMode  = 0x0008,
            /// <summary>
            /// 0xFF sets bits beyond the four defined ones.
            /// </summary>
            AllNew          = 0x00FF    // All change flags are set    
        }
    }
}
