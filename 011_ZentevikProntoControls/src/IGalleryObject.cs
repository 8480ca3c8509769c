/*
 * Contract for an object the gallery can show: a label, tooltip text, normal and hover images, and
 * a bitmap shown while dragging at a given zoom.
 */
using System.Drawing;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Controls
{
    /// <!-- #Region Description --> 
    /// <summary>
    /// 	Interface representing the Gallery Controls functionality.
    /// </summary>
    /// <!-- #EndRegion --> 
    public interface IGalleryObject
    {
        #region Methods

        string Label
        {
            get;
        }

        /// <summary>
        /// GalleryControl sets this text as the tooltip of the cell showing the object on each
        /// refresh.
        /// </summary>
        string ToolTipText
        {
            get;
        }

        ImageSource NormalImage
        {
            get;
        }

        ImageSource HoverImage
        {
            get;
        }

        Bitmap DragImage(int zoom);

        #endregion
    }
}
