/*
 * Draws one hard key of the layout: the widget sits on its HardButtonInfo's click rectangle and
 * paints that info's image through an ImageRenderer, which exists only when the info has an image.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Drawing.Design;
using Zentevik.Pronto.Common;
namespace Zentevik.Pronto.Editor
{
	#region HKButtonWidget
	public class HKButtonWidget : HKWidget
	{
		private HardKey hardkey;
		private ImageRenderer imageRenderer;

		private HardButtonInfo hardbuttonInfo;
		/// <summary>
		/// The key and info are kept as given; Location and Size copy info.ClickRectangle, so hit
		/// testing uses that rectangle.
		/// </summary>
		public HKButtonWidget(ActivityFrame view, HardKey key, HardButtonInfo info): base(view)
		{
			hardkey = key;
			hardbuttonInfo = info;

			this.Location = info.ClickRectangle.Location;
			this.Size = info.ClickRectangle.Size;

			if(info.Image != null)
			{
				imageRenderer = new ImageRenderer(this, info.Image);
			}
		}
		/// <summary>
		/// Releases the renderer only on an explicit dispose; the base class cleanup still runs in
		/// finally even if that throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(!this.disposed)
			{
				try
				{
					if(disposing )
					{
						if(imageRenderer != null)
						{
							imageRenderer.Dispose();
							imageRenderer = null;
						}

					}
					this.disposed = true;
				}
				finally
				{
					base.Dispose (disposing);
				}
			}
		}
		public override Element Element
		{
			get{return this.hardkey;}
		}
		public override WidgetType Type
		{
			get{return WidgetType.HardButtonWidget;}
		}
		public override bool IsRelated(Element elem)
		{
			return object.ReferenceEquals(elem, this.hardkey);
		}
		/// <summary>
		/// The image appears only while this widget is selected, so unselected keys leave the
		/// layout background visible.
		/// </summary>
		public override void Draw(Graphics g, float scale)
		{
			if (this.selected && this.imageRenderer != null)
				imageRenderer.Draw(g, scale);
		}
		/// <summary>
		/// Unlike Draw, this paints the image without checking the selected flag.
		/// </summary>
		public override void DrawSelectionState(Graphics g, float scale)
		{
			if (imageRenderer != null)
				imageRenderer.Draw(g, scale);
		}
		public HardKey HardKey
		{
			get{return this.hardkey;}
		}
		public KeyId KeyId
		{
			get{return this.hardkey.KeyId;}
		}
		public HardButtonInfo HardButtonInfo
		{
			get{return this.hardbuttonInfo;}
		}
		
	}
	#endregion
}
