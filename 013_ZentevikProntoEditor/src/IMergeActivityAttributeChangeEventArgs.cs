using System;


using Zentevik.Pronto.Editor.CFInterfaces;



namespace Zentevik.Pronto.Editor

{
    /// <summary>

    /// Event args for (IMerge Client) Activity's Changed event.

    /// NetworkAddress and OutputZone changes make up for this kind of event.

    /// </summary>

    public class IMergeActivityAttributeChangeEventArgs : System.EventArgs

    {

        /// <summary>

        /// Set of change types.

        /// </summary>

        [Flags]

        public enum ChangeFlags : short

        {

            /// <summary>
            /// Flags combine. Handlers test single bits through OutputZoneChanged and
            /// NetworkAddressChanged.
            /// </summary>
            NoChange = 0,

            OutputZone = 1,

            NetworkAddress = 2,

            /// <summary>
            /// Equals 3, meaning both attributes changed at once.
            /// </summary>
            AllNew = OutputZone + NetworkAddress

        }



        public ChangeFlags WhatChanged;

        /// <summary>
        /// The constructor does not set this, so it stays null unless a caller assigns it.
        /// </summary>
        public object Initiator;



        /// <summary>

        /// Ctor.

        /// </summary>

        /// <param name="change">Kind of change that this event represents.</param>

        public IMergeActivityAttributeChangeEventArgs(ChangeFlags change)

        {

            WhatChanged = change;

        }



        public bool OutputZoneChanged

        {

            get { return ((WhatChanged & ChangeFlags.OutputZone) == ChangeFlags.OutputZone); }

        }



        public bool NetworkAddressChanged

        {

            get { return ((WhatChanged & ChangeFlags.NetworkAddress) == ChangeFlags.NetworkAddress); }

        }





    }

}
