using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zentevik.Pronto.Controls
{
    /// <!-- #Region Description --> 
    /// <summary>
    /// 	Represents the GalleryDropDown to popup GalleryControl
    /// </summary>
    /// <!-- #EndRegion --> 
    public class ColorDropDown : ToolStripDropDown
    {
        #region Constructor

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Default Constructor
        /// </summary>
        /// <!-- #EndRegion --> 
        public ColorDropDown()
            : base()
        {

        }

        #endregion

        #region Override Methods

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Overriden to trap arrow keys that would navigate away from dropdown otherwise.
        /// </summary>
        /// <!-- #EndRegion --> 
        protected override bool IsInputKey(Keys keyData)
        {
            Keys keyCode = keyData;
            // Only Up and Down are claimed here. Every other key keeps the base ToolStripDropDown
            // decision.
            switch (keyCode)
            {
                case Keys.Up:
                case Keys.Down:
                    return true;
                default:
                    return base.IsInputKey(keyData);
            }
        }

        #endregion
    }
}
