/*
 * Event data for delay-action changes, holding a flag set of what changed, an optional initiator,
 * and a test for the Delay bit.
 */
using System;

namespace Zentevik.Pronto.Editor
{
    public class DelayActionAttributeChangeEventArgs : System.EventArgs
    {
        [Flags]
        public enum ChangeFlags : short
        {
            NoChange = 0x0000,
            Delay = 0x0001
        }//ChangeFlags

        public ChangeFlags WhatChanged;
        public object Initiator;

        public DelayActionAttributeChangeEventArgs(ChangeFlags change)
        {
            WhatChanged = change;
        }//constructor

        public bool DelayChanged
        {
            get
            {
                // A bit test rather than equality, so it holds even when more flags are combined.
                return (((ushort)WhatChanged) & (ushort)ChangeFlags.Delay) == (ushort)ChangeFlags.Delay;
            }
        }//DelayChanged

    }//DelayActionAttributeChangeEventArgs

}//namespace Zentevik.Pronto.Editor
