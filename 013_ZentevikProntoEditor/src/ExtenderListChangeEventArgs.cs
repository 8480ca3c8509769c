/*
 * Event data for an extender being added to or removed from a list, carrying the extender, its id
 * and an optional initiator.
 */
using System;

namespace Zentevik.Pronto.Editor
{
    public class ExtenderListChangeEventArgs : System.EventArgs
    {
        public enum ChangeFlags
        {
            NoChange = 0x00,
            Added = 0x01,
            Removed = 0x02
        }

        public ExtenderId ExtenderId;
        public ChangeFlags WhatChanged;
        public Extender Extender;
        public object Initiator;

        public ExtenderListChangeEventArgs(ChangeFlags change)
        {
            WhatChanged = change;
        }
        /// <summary>
        /// Added and Removed compare by equality and the enum has no Flags attribute, so each event
        /// reports a single kind of change.
        /// </summary>
        public bool Added
        {
            get
            {
                return (WhatChanged == ChangeFlags.Added);
            }
        }
        public bool Removed
        {
            get
            {
                return (WhatChanged == ChangeFlags.Removed);
            }
        }

    }//ExtenderListChangeEventArgs

}//namespace Zentevik.Pronto.Editor
