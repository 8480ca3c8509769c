/*
 * Represents a gallery panel whose tooltip shows its label and image size, and whose drag
 * behaviour depends on the mouse button and keys held when SetKeyState runs.
 */
using System;
using System.Windows.Forms;
using System.Text;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;

namespace Zentevik.Pronto.Editor
{
	public class GalleryPanel : GalleryObjectBase
	{
		private string			tooltip;
		private Cursor			dragCursor = Cursors.Default;
		private string			dragDescription = "Move";
		private DragOperation	dragOperation;

		public GalleryPanel(String directoryname, String filename, String label) : base(directoryname, filename, label)
		{
		}

		public override string ToolTipText
		{
			get
			{
				if (NormalImage != null)
				{
					tooltip = string.Format("{0}\n{1}{2}x{3}", this.Label, Program.RM.GetString("GalleryTooltipSizeString"), ImageSize.Width, ImageSize.Height);
				}
				return tooltip;
			}
		}

		public override DragOperation DragOperation
		{
			get
			{
				return dragOperation;
			}
		}

		public override Cursor DragCursor
		{
			get
			{
				return dragCursor;
			}
			set
			{
				dragCursor = value;
			}
		}

		public override string DragDescription
		{
			get
			{
				return dragDescription;
			}
		}

		public override void SetKeyState()
		{
			// Shift must be the only modifier held: Shift+Ctrl with the left button fails this
			// test and falls through to the insert branch, while holding no left button leaves the
			// previous drag state unchanged.
			if ((Control.MouseButtons == MouseButtons.Left) && (Control.ModifierKeys == Keys.Shift))
			{
				dragOperation = DragOperation.GalleryPanelImageReplace;
				dragCursor = MainForm.ImagesCursor;
				dragDescription = Program.RM.GetString("PanelImageReplace");
			}
			else if ((Control.MouseButtons == MouseButtons.Left))
			{
				dragOperation = DragOperation.GalleryPanelInsert;
				dragCursor = MainForm.CopyCursor;
				dragDescription = Program.RM.GetString("PanelInsert");
			}
		}
	}
}
