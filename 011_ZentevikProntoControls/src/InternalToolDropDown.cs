/*
 * A tool-strip drop-down that treats Up and Down as input keys and leaves every other key to the
 * base class.
 */
using System.Windows.Forms;

namespace Zentevik.Pronto.Controls
{
    /// <summary>
    /// Summary description for InternalToolDropDown.
    /// </summary>
    public class InternalToolDropDown : ToolStripDropDown
    {
        public InternalToolDropDown()
        {
        }

        /// <summary>
        /// Returning true sends Up and Down to the drop-down's own key handling.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Up:
                case Keys.Down:
                    return true;
                default:
                    return base.IsInputKey(keyData);
            }
        }
    }
}
