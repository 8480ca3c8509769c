/*
 * Draws one system item from its default image and label, and refreshes the image when the item
 * reports an image change made outside this page frame. The constructor subscribes to the item's
 * SystemItemAttributeChanged event, and Dispose unsubscribes it.
 */
using System;
using System.Drawing;

namespace Zentevik.Pronto.Editor
{
    public class SystemItemWidget : ItemWidget
    {
        private SystemItem systemItem;
        /// <summary>
        /// Guards Dispose so that unsubscribing and the base call happen once.
        /// </summary>
        private Boolean disposed;

        public override WidgetType Type { get { return WidgetType.SystemItemWidget; } }

        /// <summary>
        /// The background pass draws the image, then the label, skipping whichever renderer is
        /// absent.
        /// </summary>
        public override void DrawForBackground(Graphics g, float scale)
        {
            if (imageRenderer != null)
            {
                this.imageRenderer.DrawForBackground(g, scale);
            }

            if (this.labelRenderer != null)
            {
                this.labelRenderer.DrawForBackground(g, scale);
            }
        }

        public SystemItemWidget(PageFrame pageFrame, SystemItem systemItem)
            : base(pageFrame, systemItem)
        {
            this.systemItem = systemItem;

            if (this.systemItem.DefaultImage != null)
            {
                this.Image = systemItem.DefaultImage.ImageData;
            }
            else
            {
                this.Image = null;
            }
            this.Label = systemItem.Label;

            this.systemItem.SystemItemAttributeChanged += new EventHandler<SystemItemAttributeChangeEventArgs>(systemItem_SystemItemAttributeChanged);
        }

        #region Dispose Pattern Implementation

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                try
                {
                    if (disposing)
                    {
                        // free managed resources
                        this.systemItem.SystemItemAttributeChanged -= new EventHandler<SystemItemAttributeChangeEventArgs>(systemItem_SystemItemAttributeChanged);
                    }

                    this.disposed = true;
                }
                finally
                {
                    // call Dispose on base class
                    base.Dispose(disposing);
                }
            }
        }

        #endregion

        /// <summary>
        /// Only image changes are applied; the widget is selected and repainted for any such event
        /// from elsewhere.
        /// </summary>
        private void systemItem_SystemItemAttributeChanged(object sender, SystemItemAttributeChangeEventArgs e)
        {
            if (e.Initiator == this.pageFrame)
            {
                return;
            }

            SystemItem systemItem = sender as SystemItem;
            if (systemItem == null)
            {
                return;
            }

            if (e.ImagesChanged)
            {
                HandleImageChangedEvent(systemItem);
            }

            this.pageFrame.SelectWidget(this);
            this.pageFrame.Invalidate(this.InvalidateRect);
        }

        /// <summary>
        /// A missing default image clears the widget's image instead of keeping the old one.
        /// </summary>
        public void HandleImageChangedEvent(SystemItem curSystemItem)
        {
            if (curSystemItem.DefaultImage != null)
            {
                this.Image = curSystemItem.DefaultImage.ImageData;
            }
            else
            {
                this.Image = null;
            }
        }
    }
}
