/*
 * A tab page that reports title changes and can hand its painting to an outside painter. Setting
 * Text raises CustomTabPageTitleChanged with the new text. OnPaint uses paintPage when it is set,
 * otherwise the default painting. PageIndex and CurvatureRadius are only stored here. The fill
 * brush is made white on first read and disposed with the page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zentevik.Pronto.Controls
{
    /// <summary>
    /// A page of a CustomTabControl. Its Text is the title shown on the page's tab button; the
    /// owning control may paint the page through paintPage.
    /// </summary>
    public class CustomTabPage : Panel
    {
        public delegate void PagePaintEventHandler(object sender, PaintEventArgs e);

        /// <summary>
        /// An external painter. When set, it replaces the default painting.
        /// </summary>
        public CustomTabPage.PagePaintEventHandler paintPage;

        public event EventHandler<TitleChangeEventArgs> CustomTabPageTitleChanged;

        private int pageIndex;
        private int curvatureRadius;
        private SolidBrush pageFillColorBrush;

        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }

        public int CurvatureRadius
        {
            get { return curvatureRadius; }
            set { curvatureRadius = value; }
        }

        public SolidBrush PageFillColorBrush
        {
            get
            {
                // Made on first read; every later read returns the same brush, which the page owns
                // and disposes in Dispose.
                if (pageFillColorBrush == null)
                {
                    pageFillColorBrush = new SolidBrush(Color.White);
                }
                return pageFillColorBrush;
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Raised after the base handling, so handlers read the new Text.
            if (CustomTabPageTitleChanged != null)
            {
                CustomTabPageTitleChanged(this, new TitleChangeEventArgs(this.Text));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // With a painter set, base.OnPaint is skipped, so Paint event handlers on the page do
            // not run.
            if (paintPage != null)
            {
                paintPage(this, e);
            }
            else
            {
                base.OnPaint(e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && pageFillColorBrush != null)
            {
                pageFillColorBrush.Dispose();
                // Nulled so a second Dispose does not dispose it again.
                pageFillColorBrush = null;
            }
            base.Dispose(disposing);
        }
    }
}
