using System;

namespace Zentevik.Pronto.Editor
{
    #region WindowsMediaCenterActivityAttributeChangeEventArgs
    /// <summary>
    /// This class is used to transfer knowledge about a WindowsMediaCenterActivity change
    /// as notified by cfControl.
    /// </summary>
    public class MediaCenterActivityAttributeChangeEventArgs : EventArgs
    {
        #region data fields and constructor

        /// <summary>
        /// A bit set, so one event can report several changed attributes together.
        /// </summary>
        [Flags]
        public enum ChangeFlags : short
        {
            NoChange = 0,
            NetworkAddress = 1 << 0,
        }


        /// <summary>
        /// Indicates what (or which collection) has changed. Is set by the Notify function.
        /// </summary>
        public ChangeFlags WhatChanged;

        /// <summary>
        /// Indicates the initiator of the change. It is set by the SetXXXX function.
        /// </summary>
        /// <remarks>This field is required so that we can check whether the event
        /// is from the ProntoEdit original window or not.
        /// </remarks>
        public object Initiator;

        /// <summary>
        /// Initiator is left null; callers that need it set it afterwards.
        /// </summary>
        public MediaCenterActivityAttributeChangeEventArgs(ChangeFlags change)
        {
            this.WhatChanged = change;
        }
        #endregion
        /// <summary>
        /// Tests only its own bit, so other flags set together with it do not affect the result.
        /// </summary>
        public Boolean NetworkAddressChanged { get { return ((this.WhatChanged & ChangeFlags.NetworkAddress) == ChangeFlags.NetworkAddress); } }
    }
    #endregion
}
