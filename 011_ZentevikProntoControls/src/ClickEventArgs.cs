using System;

namespace Zentevik.Pronto.Controls
{
    /// <!-- #Region Description --> 
    /// <summary>
    /// Click Event Argument
    /// </summary>
    /// <!-- #EndRegion --> 
    public class ClickEventArgs : EventArgs
    {
        #region Declarations

        /// <summary>
        /// Public field, set once by the constructor and read directly by handlers.
        /// </summary>
        public int SelectedPageIndex;

        #endregion

        #region Constructors

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Constructor with Index
        /// </summary>
        /// <!-- #EndRegion --> 
        public ClickEventArgs(int index)
        {
            this.SelectedPageIndex = index;
        }

        #endregion
    }
}
