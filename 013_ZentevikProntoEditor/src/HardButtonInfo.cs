/*
 * Describes one hardware button by its key id, image, clickable rectangle and tooltip text, with
 * IsSameAs requiring all four to match.
 */
using System.Drawing;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
	public struct HardButtonInfo
	{
		public KeyId				Id;
		public ImageSource			Image;
		public Rectangle			ClickRectangle;
		public string				ToolTipText;

        public HardButtonInfo(KeyId id, ImageSource image, Rectangle rectangle, string text)
		{
			this.Id				= id;
			this.Image			= image;
			this.ClickRectangle	= rectangle;
			this.ToolTipText	= text;

			return;
		}

        public bool IsSameAs(HardButtonInfo refHardButtonInfo)
        {
            if (Id != refHardButtonInfo.Id)
                return false;

            // The image comparison is left to ImageSource.IsSameAs. The rectangle compares by
            // position and size, and the tooltip by string value, so a null tooltip differs from
            // an empty one.
            if (!Image.IsSameAs(refHardButtonInfo.Image))
                return false;

            if (ClickRectangle != refHardButtonInfo.ClickRectangle)
                return false;

            if (ToolTipText != refHardButtonInfo.ToolTipText)
                return false;

            return true;
        }
	}

}
