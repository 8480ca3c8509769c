using System;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Tells listeners that a function was renamed.
    /// </summary>
    public class FunctionNameEventArgs : EventArgs
    {
        [Flags]
        public enum ChangeFlags : short
        {
            NoChange = 0x0000,
            Name = 0x0001,
            Modified = 0x0002
        }

        public ChangeFlags WhatChanged;

        /// <summary>
        /// This object was the initiator of the change, can be null
        /// </summary>
        public object Initiator;

        public FunctionNameEventArgs(ChangeFlags change)
        {
            this.WhatChanged = change;
        }

        public bool NameChanged
        {
            get { return (WhatChanged & ChangeFlags.Name) == ChangeFlags.Name; }
        }

        /// <summary>
        /// True when any change is reported, a new name as well as new function data.
        /// </summary>
        public bool Modified
        {
            get { return WhatChanged != ChangeFlags.NoChange; }
        }
    }
}
