/*
 * Serves as a drag payload of Include objects. SetKeyState reads the mouse buttons and modifier
 * keys to pick the drag operation, cursor and localized description that the read-only properties
 * then return. DragImage draws the selected list view items as highlighted rows on a transparent
 * bitmap and passes its handle to an ImageDragDrop image list.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
    public class DraggedIncludes : Collection<Include>, IDragObject
    {
        private DragOperation dragOperation;

        /// <summary>
        /// If neither branch matches, such as with no left button, the fields keep their earlier
        /// values.
        /// </summary>
        public void SetKeyState()
        {
            // Ctrl must be the only modifier; Ctrl+Shift with the left button falls through to the
            // move branch.
            if ((Control.MouseButtons == MouseButtons.Left) && (Control.ModifierKeys == Keys.Control))
            {
                //only contorl pressed, copy
                dragOperation = DragOperation.ActionsCopy;
                dragCursor = MainForm.CopyCursor;
                dragDescription = Program.RM.GetString("ActionsCopy");
                return;
            }
            else
            {
                if (Control.MouseButtons == MouseButtons.Left)
                {
                    //only left mouse button pressed, move includes
                    dragOperation = DragOperation.LibraryMove;
                    dragCursor = MainForm.MoveCursor;
                    dragDescription = Program.RM.GetString("ActionsMove");
                }
            }
        }

        public DragOperation DragOperation
        {
            get { return dragOperation; }
        }

        private Cursor dragCursor = Cursors.Default;

        public Cursor DragCursor
        {
            get { return dragCursor; }
            set { dragCursor = value; }
        }
        private string dragDescription = "";

        public string DragDescription
        {
            get { return dragDescription; }
        }

        public ImageDragDrop DragImage(ListView.SelectedListViewItemCollection items)
        {
            // An empty selection gives null, so callers must check before using the image.
            if (items.Count <= 0)
                return null;

            Graphics utilityGraphics = items[0].ListView.CreateGraphics();
            // Every row takes the first item's height, so the bitmap height is that height times
            // the count.
            int itemHeight = items[0].Bounds.Height;
            int[] itemWidths = new int[items.Count];
            Size maxSize = new Size(0, 0);
            for (int i = 0; i < items.Count; i++)
            {
                // Widths 80 and 120 give a bitmap width of 122; with 16-pixel rows and two items
                // the height is 32.
                itemWidths[i] = (int)utilityGraphics.MeasureString(items[i].Text, SystemFonts.DefaultFont, 300).Width;
                if (itemWidths[i] > maxSize.Width)
                {
                    maxSize.Width = itemWidths[i];
                }
            }
            maxSize.Width += 2;
            maxSize.Height = itemHeight * items.Count;
            utilityGraphics.Dispose();
            utilityGraphics = null;

            // Text that does not fit its row is cut with an ellipsis rather than wrapping onto the
            // next row.
            StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
            format.Trimming = StringTrimming.EllipsisCharacter;

            Bitmap bitmap = new Bitmap(maxSize.Width, maxSize.Height, PixelFormat.Format32bppArgb);
            utilityGraphics = Graphics.FromImage(bitmap);
            utilityGraphics.FillRectangle(Brushes.Transparent, 0, 0, bitmap.Width, bitmap.Height);
            for (int i = 0; i < itemWidths.Length; i++)
            {
                // Each highlight box is only as wide as its own text plus 2, so shorter items
                // leave transparent space on the right.
                RectangleF itemRect = new Rectangle(0, itemHeight * i, itemWidths[i] + 2, itemHeight);
                utilityGraphics.FillRectangle(SystemBrushes.Highlight, itemRect);
                // The text is inset by one pixel inside the highlight.
                itemRect.X += 1;
                itemRect.Y += 1;
                itemRect.Width -= 1;
                itemRect.Height -= 1;
                utilityGraphics.DrawString(items[i].Text, SystemFonts.DefaultFont, SystemBrushes.HighlightText, itemRect, format);
            }

            utilityGraphics.Dispose();
            utilityGraphics = null;

            ImageDragDrop imageList = new ImageDragDrop();
            imageList.CreateImageList(bitmap.Width, bitmap.Height, 33, 1, 1);
            // The managed bitmap is disposed only after its handle has been added to the image
            // list.
            IntPtr bitmapPtr = bitmap.GetHbitmap();
            imageList.AddToImageList(ref bitmapPtr, new IntPtr(0));
            bitmap.Dispose();
            bitmap = null;
            return imageList;
        }
    }
}
