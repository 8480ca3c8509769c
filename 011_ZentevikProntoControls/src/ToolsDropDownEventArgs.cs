namespace Zentevik.Pronto.Controls
{
    /// <!-- #Region Description --> 
    /// <summary>
    /// 	Generics Event Args class indicating the button clicked and it's selection index.
    /// </summary>
    /// <!-- #EndRegion --> 
    public class ToolsDropDownEventArgs:System.EventArgs
    {
        #region Variables

        /// <!-- #Region Description --> 
        /// <summary>
        /// 	Mark if the button had been reapplied.
        /// </summary>
        /// <!-- #EndRegion --> 
        public bool IsReapplied;

        /// <!-- #Region Description --> 
        /// <summary>
        /// 	Stores the selectedbutton index.
        /// </summary>
        /// <!-- #EndRegion --> 
        public int SelectionIndex;

        /// <!-- #Region Description --> 
        /// <summary>
        /// 	Stores the button that was clicked.
        /// </summary>
        /// <!-- #EndRegion --> 
        public IconButton ItemClicked;

        #endregion

        #region CTORS

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Default CTOR which initialize the base class.
        /// </summary>
        /// <!-- #EndRegion --> 
        public ToolsDropDownEventArgs()
        {
        }

        /// <!-- #Region Description --> 
        /// <summary>
        /// 	Parameterized CTOR which initialize the member variables.
        /// </summary>
        /// <param name="selectedIcon">type of button.</param>
        /// <param name="selectionindex">index of button.</param>
        /// <param name="reapplied">mark if the button had been reapplied.</param>
        /// <!-- #EndRegion --> 
        public ToolsDropDownEventArgs(IconButton selectedIcon, int selectionindex, bool reapplied)
        {
            // The fields are public and writable, so any change made by a handler is seen by later
            // handlers. The parameterless constructor leaves them at false, 0 and null.
            this.IsReapplied = reapplied;
            this.SelectionIndex = selectionindex;
            this.ItemClicked = selectedIcon;
        }

        #endregion
    }
}
