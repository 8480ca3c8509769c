using System;

namespace Zentevik.Pronto.Controls
{
    /// <!-- #Region Description --> 
    /// <summary>
    /// Gallery Event Argument
    /// </summary>
    /// <!-- #EndRegion --> 
    public class GalleryEventArgs : EventArgs
    {
        #region Declarations

        /// <summary>
        /// GalleryControl puts a sorted-list position here for SelectionChanged and a start index
        /// for StartIndexChanged.
        /// </summary>
        public int ItemIndex;

        #endregion

        #region Constructors

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Constructor with Index
        /// </summary>
        /// <!-- #EndRegion --> 
        public GalleryEventArgs(int index)
        {
            this.ItemIndex = index;
        }

        #endregion
    }
}
