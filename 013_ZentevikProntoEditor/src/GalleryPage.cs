/*
 * Represents a gallery page whose preview image is loaded lazily from one entry of a zip archive
 * stored at ImageFile. NormalImage does the one-time load, and DragImage and ToolTipText both
 * depend on it, returning null or the previous tooltip until the image can be read. SetKeyState is
 * expected to run before DragOperation, DragCursor and DragDescription are read, since only it
 * switches them from their initial defaults.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Zentevik.Pronto.Common;
using ICSharpCode.SharpZipLib.Zip;
using Zentevik.Pronto.Controls;


namespace Zentevik.Pronto.Editor
{
	internal class GalleryPage : GalleryObjectBase
	{
		private int				previewFileIndex = -1;
		private string			tooltip;
		private Cursor			dragCursor = Cursors.Default;
		private string			dragDescription = "Move";
		private bool			initialized = false;
		private DragOperation	dragOperation;

		public GalleryPage(String directoryname, String filename, String label, int PreviewFileIndex, ProntoType prontotype) : base(directoryname, filename, label, prontotype)
		{
			previewFileIndex = PreviewFileIndex;
		}

		public override Bitmap DragImage(int zoom)
		{
			Bitmap result = null;
			if (NormalImage != null)
			{
				Rectangle area = new Rectangle(new Point(0,0), GalleryItemControl.ImageArea);
				// The thumbnail is sized to the gallery item image area and cloned, so the caller
				// gets its own bitmap; with no image the result stays null.
				Bitmap thumb = NormalImage.Thumbnail(ref area, true);
				if ( thumb != null )
				{
					result = (Bitmap)thumb.Clone() ;
				}
			}
			return result;
		}

		public override string ToolTipText
		{
			get
			{
				// The tooltip is only rebuilt once the image loads, so before that this returns
				// the last text built, or null.
				if (NormalImage != null)
				{
					tooltip = string.Format("{0}\n{1}{2}", this.Label, Program.RM.GetString("GalleryTooltipProntoTypeString"), prontotype);
				}
				return tooltip;
			}
		}

		public override ImageSource NormalImage
		{
			get
			{
				FileStream fileStream = null;
				ZipInputStream zipInput = null;

				// The initialized flag is set only after a successful read, so a missing file
				// makes later calls retry.
				if (normalImage == null && !initialized)
				{
					if ( !File.Exists(ImageFile))
					{
						// image not yet saved to Gallery folder.

						return null;
					}
					fileStream = new FileStream(ImageFile, FileMode.Open, FileAccess.Read);
					zipInput = new ZipInputStream(fileStream);

					// GetNextEntry runs previewFileIndex + 1 times, so index 2 advances three
					// times and stops on the third entry.
					for (int i=0; i <= previewFileIndex; i++)
					{
						zipInput.GetNextEntry();
					}

					MemoryStream imageMem = new MemoryStream((int)zipInput.Length);
					byte[] buffer = new byte[2048];
					int bytes;

					// Reads the current entry in 2048-byte chunks until Read returns zero at the
					// entry's end.
					while (true)
					{ 
						bytes = zipInput.Read(buffer, 0, buffer.Length);
						if (bytes <= 0)
							break;
						imageMem.Write(buffer, 0, bytes);
					}

					// Rewinds so FromStream reads the image from its first byte.
					imageMem.Position = 0;

					normalImage = new ImageSource();
					normalImage.FromStream(imageMem);
					initialized = true;

					// Cleanup
					if (fileStream != null)
					{
						fileStream.Close();
						fileStream.Dispose();
					}

					if (zipInput != null)
					{
						zipInput.Close();
						zipInput.Dispose();
					}

					if (imageMem != null)
					{
						imageMem.Close();
						imageMem.Dispose();
					}
				}

				return normalImage;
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
			// Only a left-button drag sets insert state; otherwise the earlier values stay.
			if ((Control.MouseButtons == MouseButtons.Left))
			{
				dragOperation = DragOperation.GalleryPageInsert;
				dragCursor = MainForm.CopyCursor;
				dragDescription = Program.RM.GetString("PageInsert");
			}
		}
	}
}
