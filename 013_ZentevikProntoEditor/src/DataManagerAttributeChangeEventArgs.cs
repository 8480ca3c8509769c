/*
 * Event data for data-manager attribute changes: a flag set saying what changed, an optional
 * initiator object, and a property that tests the user-comments bit.
 */
using System;

namespace Zentevik.Pronto.Editor
{
    public class DataManagerAttributeChangeEventArgs:System.EventArgs
    {
        [Flags]
        public enum ChangeFlags : short
        {
            NoChange = 0x0000,
            Usercomments = 0x0001
        }

        public ChangeFlags WhatChanged;
        public object Initiator;

        public DataManagerAttributeChangeEventArgs(ChangeFlags change)
        {
            WhatChanged = change;
        }

        public bool UsercommentsChanged
        {
            get
            {
                // Masks out the one bit, so it stays true when other flags are also set; for
                // example 0x0003 & 0x0001 gives 0x0001.
                return (((ushort)WhatChanged)&(ushort)ChangeFlags.Usercomments)==(ushort)ChangeFlags.Usercomments;
            }
        }//UsercommentsChanged
        
    }//DataManagerAttributeChangeEventArgs
    
}//namespace Zentevik.Pronto.Editor
