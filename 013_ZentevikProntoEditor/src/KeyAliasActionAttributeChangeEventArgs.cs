using System;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// WhatChanged tells listeners which KeyAliasAction property was set; the setters always send a
    /// single flag.
    /// </summary>
    public class KeyAliasActionAttributeChangeEventArgs : EventArgs
    {
        /// <summary>
        /// The attributes that were changed
        /// </summary>
        public ChangeFlags WhatChanged;

        /// <summary>
        /// This object was the initiator of the change, can be null
        /// </summary>
        public object Initiator;

        #region Construction and destruction

        /// <summary>
        /// Construction with change flags. This should always be the case.
        /// </summary>
        public KeyAliasActionAttributeChangeEventArgs(ChangeFlags changes)
        {
            this.WhatChanged = changes;
        }

        #endregion

        [Flags]
            public enum ChangeFlags : short
        {
            NoChange = 0,
            Activity = 0x01,
            HardKey = 0x02,
            Behaviour = 0x04,
            /// <summary>
            /// 0xFF sets bits beyond the three defined ones.
            /// </summary>
            AllNew = 0xFF            // All change flags are set    
        }

    }
}
