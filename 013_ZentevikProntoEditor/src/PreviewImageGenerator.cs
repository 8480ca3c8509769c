/*
 * The three Generate overloads reduce a project, activity or page to an (activity, page) pair and
 * all end in Draw. Draw picks the bitmap size from the device specs of the activity's model and
 * fills the bitmap black. It then stretches the activity background over the whole bitmap and
 * draws the page's items on top, descending into groups. The bitmap is kept in a field until the
 * next Draw or until Dispose. A failed write is logged, not thrown.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Draws the preview.png that project and gallery files carry: a page at the model's screen
    /// size with the activity background, then each item's image (or its background colour) and
    /// label text, in page order.
    /// </summary>
    public class PreviewImageGenerator : IDisposable
    {
        /// <summary>
        /// Used when there is no activity or no specs exist for its model type.
        /// </summary>
        private static readonly Size defaultSize = new Size(240, 320);
        private Bitmap bitmap;

        /// <summary>
        /// The project's preview is the first page of its home activity.
        /// </summary>
        public void Generate(DataManager dataManager, string filePath)
        {
            // A null data manager still produces a file: a black 240x320 image.
            Generate(dataManager == null ? null : dataManager.GetHomeActivity(), filePath);
        }

        /// <summary>
        /// An activity's preview is its first page.
        /// </summary>
        public void Generate(Activity activity, string filePath)
        {
            Page page = null;
            if (activity != null)
            {
                Collection<Page> pages = activity.GetPages();
                // An activity without pages gives a preview of just its background.
                if (pages.Count > 0)
                    page = pages[0];
            }
            Draw(activity, page, filePath);
        }

        public void Generate(Page page, string filePath)
        {
            // If the page's parent is not an Activity, the default size applies and no background
            // is drawn.
            Draw(page == null ? null : page.Parent as Activity, page, filePath);
        }

        private void Draw(Activity activity, Page page, string filePath)
        {
            Size size = defaultSize;
            if (activity != null)
            {
                IDeviceSpecs specs = DeviceSpecManager.GetDeviceSpecs(activity.ProntoType);
                if (specs != null)
                    size = specs.Dimension;
            }

            // The previous preview's bitmap is released before a new one replaces it.
            DisposeBitmap();
            bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.Black);
                if (activity != null)
                {
                    ICfImageElement background;
                    activity.GetBackgroundImage(out background);
                    // The background is scaled to the full page rectangle, whatever its own size.
                    DrawImage(g, background, new Rectangle(Point.Empty, size));
                }
                if (page != null)
                {
                    Collection<ICfItem> items;
                    page.GetItems(out items);
                    DrawItems(g, items);
                }
            }
            try
            {
                // Written through a FileStream so the path resolves like every other file the editor writes.
                using (FileStream stream = File.Create(filePath))
                    bitmap.Save(stream, ImageFormat.Png);
            }
            catch (Exception ex)
            {
                // Errors such as a bad path are only logged, and Generate returns normally, so the
                // caller cannot tell whether the file was written.
                Log.Exception(ex);
            }
        }

        private static void DrawItems(Graphics g, Collection<ICfItem> items)
        {
            foreach (ICfItem item in items)
            {
                Rectangle bounds = new Rectangle(item.Position, item.Dimension);
                ICfImageElement image = null;
                // Alpha 0 means "no fill". Only a button, or a panel that is not transparent,
                // replaces it with a real colour.
                Color backColor = Color.Transparent;
                if (item is ICfButtonItem)
                {
                    ((ICfButtonItem)item).GetImage(out image);
                    backColor = ((ICfButtonItem)item).BackgroundColor;
                }
                else if (item is ICfPanelItem)
                {
                    ICfPanelItem panel = (ICfPanelItem)item;
                    panel.GetImage(out image);
                    if (!panel.Transparent)
                        backColor = panel.BackgroundColor;
                }
                else if (item is ICfGroupItem)
                {
                    Collection<ICfItem> groupItems;
                    ((ICfGroupItem)item).GetItems(out groupItems);
                    // Children are drawn at their own positions. The group itself gets no image,
                    // fill or label because of the continue.
                    DrawItems(g, groupItems);
                    continue;
                }

                // The colour fill is used only when no image could be drawn. For example, a button
                // with no image and a red background gives a red rectangle with its label on top.
                // Other item types get the label only.
                if (!DrawImage(g, image, bounds) && backColor.A != 0)
                {
                    using (SolidBrush brush = new SolidBrush(backColor))
                        g.FillRectangle(brush, bounds);
                }
                DrawLabel(g, item, bounds);
            }
        }

        private static bool DrawImage(Graphics g, ICfImageElement imageElement, Rectangle bounds)
        {
            byte[] data;
            string extension;
            // Returns false for a missing element, failed image data or empty data, so the caller
            // falls back to the background colour.
            if (imageElement == null || !imageElement.GetImageData(out data, out extension) || data == null || data.Length == 0)
                return false;
            try
            {
                using (MemoryStream stream = new MemoryStream(data))
                using (Image image = Image.FromStream(stream))
                    g.DrawImage(image, bounds);
                return true;
            }
            catch (ArgumentException)
            {
                // Image.FromStream throws ArgumentException for bytes it cannot read as an image,
                // and these are treated as "no image".
                return false;
            }
        }

        private static void DrawLabel(Graphics g, ICfItem item, Rectangle bounds)
        {
            ICfLabel label;
            item.GetLabel(out label);
            if (label == null || String.IsNullOrEmpty(label.Text))
                return;
            // Regular is zero, so OR-ing it in adds nothing, and bold plus italic yields both
            // flags.
            FontStyle style = (label.Bold ? FontStyle.Bold : FontStyle.Regular) | (label.Italic ? FontStyle.Italic : FontStyle.Regular);
            // The size is in pixels and clamped to at least 1, because Font throws for a size of
            // zero or less.
            using (Font font = new Font(FontFamily.GenericSansSerif, Math.Max(1, label.FontSize), style, GraphicsUnit.Pixel))
            using (SolidBrush brush = new SolidBrush(label.TextColor))
            using (StringFormat format = new StringFormat())
            {
                // The text is centred both ways inside the item's bounds and wraps within that
                // rectangle.
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                g.DrawString(label.Text, font, brush, bounds, format);
            }
        }

        private void DisposeBitmap()
        {
            if (bitmap != null)
            {
                bitmap.Dispose();
                bitmap = null;
            }
        }

        public void Dispose()
        {
            DisposeBitmap();
        }
    }
}
