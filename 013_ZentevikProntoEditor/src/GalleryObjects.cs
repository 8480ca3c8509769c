/*
 * Represents gallery items that are backed by image files on disk and can be dragged onto a page.
 * The base class loads the normal and hover images lazily on first access. It reads an image's
 * pixel size from the file once and caches it, and it builds a drag bitmap scaled by a zoom
 * percentage. The item's label is the image name with a fixed number of trailing characters
 * removed. The channel icon subclass exposes its normal image only when a valid hover image
 * exists. It picks its drag operation, cursor and description from the mouse and Shift key state
 * in SetKeyState, so those properties reflect the last SetKeyState call.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;

namespace Zentevik.Pronto.Editor
{
	#region IGalleryObject

	/// <summary>
	/// Abstract base class for all draggable objects
	/// 
	/// </summary>
	public abstract class GalleryObjectBase : IGalleryObject, IDragObject
	{
		private string directory;
		private string normalImageFile;
		private string hoverImageFile;
		protected ImageSource normalImage;
		protected ImageSource hoverImage;
		private Size imagesize;
		/// <summary>
		/// Set after the first attempt to read the file's dimensions, whether or not it succeeded,
		/// so the file is opened at most once once it exists.
		/// </summary>
		private bool initializeimagesize;
		/// <summary>
		/// Set once the normal image has been created, so the getter will not create it again even
		/// if a subclass later sets normalImage back to null.
		/// </summary>
		private bool initialize;
		private string imagename;
		protected string label;
		protected string prontotype;

		public string ImageName
		{
			get { return imagename; }
			set { imagename = value; }
		}

		public string Label
		{
			get { return label; }
		}

		public string ProntoType
		{
			get { return prontotype; }
		}

		public virtual String ToolTipText
		{
			get { return ""; }
		}

		public virtual ImageSource NormalImage
		{
			get
			{
				lock (locknormalimageobject)
				{
					// A null or empty path gives null and never creates an ImageSource.
					if (normalImageFile == null || normalImageFile.Length == 0) return null;

					if (normalImage == null && !initialize)
					{
						normalImage = new ImageSource();
                        normalImage.FromFile(normalImageFile);
						initialize = true;
					}
					return normalImage;
				}
			}
		}

		public virtual ImageSource HoverImage
		{
			get
			{
				if (hoverImageFile == null || hoverImageFile.Length == 0) return null;

				// Created on the first read after the field is null; it is not guarded by a lock
				// or a one-time flag like the normal image.
				if (hoverImage == null)
				{
					hoverImage = new ImageSource();
					hoverImage.FromFile(hoverImageFile);
				}
				return hoverImage;
			}
		}

		/// <summary>
		/// Get the image for a drag operation
		/// </summary>
		/// <param name="zoom">percentage zoom</param>
		/// <returns></returns>
		public virtual Bitmap DragImage(int zoom)
		{
			Bitmap result = null;
			if (NormalImage != null)
			{
				// The scaled size uses integer math and truncates. For example, a 40x20 image at
				// zoom 150 gives 60x30, and a 10-pixel side at zoom 33 gives 3.
				Rectangle rect = new Rectangle(new Point(0, 0), NormalImage.Size);
				rect.Height = rect.Height * zoom / 100;
				rect.Width = rect.Width * zoom / 100;
				// Thumbnail takes the rectangle by reference.
				Bitmap b = NormalImage.Thumbnail(ref rect, true);
				if (b != null)
					result = b.Clone() as Bitmap;
			}
			return result;
		}

	    private object lockimagewidthobject = new object();
        private object locknormalimageobject = new object();
		public Size ImageSize
		{
            get
            {
                lock (lockimagewidthobject)
                {
                    // File.Exists is false for a null path, so the default 0x0 size is returned
                    // and the flag stays clear, so a later call tries again.
                    if (!initializeimagesize && File.Exists(normalImageFile))
                    {
                        try
                        {
                            FileStream fs = new FileStream(normalImageFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                            // Only the Size is needed; the image is opened with embedded color
                            // management and data validation turned off, then disposed with its
                            // stream.
                            System.Drawing.Image image = System.Drawing.Image.FromStream(fs, false, false);
                            this.imagesize = image.Size;
                            image.Dispose();
                            image = null;

                            fs.Close();
                            fs.Dispose();
                        }
                        catch
                        {
                            //nothing to catch here
                        }
                        finally
                        {
                            // Runs even when reading throws, so a failed read is not retried and
                            // the size keeps its earlier value, 0x0 by default.
                            initializeimagesize = true;
                        }
                    }
                    return this.imagesize;
                }
            }
		}

		public string DirectoryName { get { return directory; } }
		public string FileName { get { return ImageName; } }

		public string ImageFile { get { return normalImageFile; } }

		public string HoverImageFile { get { return hoverImageFile; } }

		public GalleryObjectBase(string directoryname, string filename, string imagename)
		{
			this.directory = directoryname;
			this.normalImageFile = filename;

			this.ImageName = imagename;

			// The last four characters are dropped, so "Play.png" becomes "Play". A name shorter
			// than four characters makes Substring throw.
			this.label = imagename.Substring(0, imagename.Length - 4);
		}

		public GalleryObjectBase(string directoryname, string filename, string imagename, ProntoType prontoType)
		{
			this.directory = directoryname;
			this.normalImageFile = filename;

			this.ImageName = imagename;

			this.label = imagename.Substring(0, imagename.Length - 4);
			// Only this constructor sets the type; the other constructors leave it null.
			prontotype = prontoType.ToString();
		}

		public GalleryObjectBase(string directoryname, string normalimagefile, string hoverimagefile, string imagename)
		{
			this.directory = directoryname;
			this.normalImageFile = normalimagefile;
			this.hoverImageFile = hoverimagefile;

			this.ImageName = imagename;

			// This constructor drops six characters instead of four, for example "News1a.png"
			// becomes "News".
			this.label = imagename.Substring(0, imagename.Length - 6);
		}

		// Dragobject

		public virtual DragOperation DragOperation
		{
			get { return Editor.DragOperation.None; }
		}

		public virtual System.Windows.Forms.Cursor DragCursor
		{
			get { return Cursors.Default; }
			// The base class always reports the default cursor.
			set { }	// parameter is ignored
		}

		public virtual string DragDescription
		{
			get { return string.Empty; }
		}

		public virtual void SetKeyState()
		{
		}
	}

	#endregion

	#region GalleryChannelIcon

	class GalleryChannelIcon : GalleryObjectBase
	{
		private string tooltip;
		private DragOperation dragOperation;
		private System.Windows.Forms.Cursor dragCursor = Cursors.Default;
		/// <summary>
		/// These defaults hold until SetKeyState runs; dragOperation starts at the enum's default
		/// (zero) value.
		/// </summary>
		private string dragDescription = "Move";

		public GalleryChannelIcon(string directoryname, string normalimagefile, string hoverimagefile, string displaylabel)
			: base(directoryname, normalimagefile, hoverimagefile, displaylabel)
		{
		}

		// GalleryObject overrides

		public override string ToolTipText
		{
			get
			{
                if (NormalImage != null)
                {
                    // The tooltip is rebuilt only while a normal image is available; otherwise the
                    // last built text is returned, which is null before the first success.
                    tooltip = string.Format("{0}\n{1}{2}x{3}", Label, Program.RM.GetString("GalleryTooltipSizeString"), ImageSize.Width, ImageSize.Height);
                }
				return tooltip;
			}
		}

		public override ImageSource NormalImage
		{
			get
			{
				// The normal image depends on the hover image being present and Valid, so an icon
				// without a usable hover image has no normal image and its DragImage is null.
				if (HoverImage != null && HoverImage.Valid)
					return base.NormalImage;
				return null;
			}
		}

		// DragObject

		public override DragOperation DragOperation
		{
			get { return dragOperation; }
		}

		public override System.Windows.Forms.Cursor DragCursor
		{
			get { return dragCursor; }
			set { dragCursor = value; }
		}

		public override string DragDescription
		{
			get { return dragDescription; }
		}

		public override void SetKeyState()
		{
			// Shift plus left button is tested first, because that case would also satisfy the
			// plain left-button test. Keys.Shift must be the only modifier, so Shift+Ctrl falls
			// through to insert. With no left button, the previous values are kept.
			if (Control.MouseButtons == MouseButtons.Left && Control.ModifierKeys == Keys.Shift)
			{
				dragOperation = Zentevik.Pronto.Editor.DragOperation.GalleryChannelIconImageReplace;
				dragCursor = MainForm.ImagesCursor;
				dragDescription = Program.RM.GetString("ButtonImageReplace");
			}
			else if (Control.MouseButtons == MouseButtons.Left)
			{
				dragOperation = Zentevik.Pronto.Editor.DragOperation.GalleryChannelIconInsert;
				dragCursor = MainForm.CopyCursor;
				dragDescription = Program.RM.GetString("ButtonInsert");
			}
		}
	}
	#endregion
}
