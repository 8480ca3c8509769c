/*
 * Draws one panel item and keeps its image, background and label in step with the item. The
 * constructor copies these values from the PanelItem and subscribes to its PanelAttributeChanged
 * event. That handler and PageWidget's multi-panel handler both go through HandleImageChangedEvent
 * and HandleBackgroundChangedEvent. The background colour lives on the image renderer, which the
 * Transparent setter creates when missing, and Dispose unsubscribes the event.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Zentevik.Pronto.Editor
{
    public class PanelWidget : ItemWidget
    {
        private PanelItem panelItem;
        private Boolean disposed;

        /// <summary>
        /// Write-only. With no renderer yet, it creates one with a transparent background whatever
        /// the value. With a renderer, true makes the background transparent and false leaves the
        /// current colour.
        /// </summary>
        private Boolean Transparent
        {
            set
            {
                if (this.imageRenderer == null)
                {
                    this.imageRenderer = new ImageRenderer(this, Color.Transparent);
                    return;
                }

                if (value)
                {
                    this.imageRenderer.BackGroundColor = Color.Transparent;
                }
            }
        }

        public override WidgetType Type { get { return WidgetType.PanelWidget; } }

        public PanelWidget(PageFrame pageFrame, PanelItem panelItem)
            : base(pageFrame, panelItem)
        {
            this.panelItem = panelItem;
            
            if (this.panelItem.Image != null)
            {
                this.Image = panelItem.Image.ImageData;
            }
            else
            {
                this.Image = null;
            }
            
            this.BackGroundColor = panelItem.BackgroundColor;
            // Set after BackGroundColor, so a transparent panel ends with a transparent renderer
            // background. It also creates imageRenderer if still missing, which the background
            // handlers rely on.
            this.Transparent = panelItem.Transparent;
            this.Label = panelItem.Label;

            this.panelItem.PanelAttributeChanged += new EventHandler<PanelAttributeChangeEventArgs>(panelItem_PanelAttributeChanged);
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
                        this.panelItem.PanelAttributeChanged -= new EventHandler<PanelAttributeChangeEventArgs>(panelItem_PanelAttributeChanged);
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
        /// Handles one panel's changes made outside this page frame. Selection and repaint happen
        /// even when neither the image flag nor the background flag is set.
        /// </summary>
        private void panelItem_PanelAttributeChanged(object sender, PanelAttributeChangeEventArgs e)
        {
            if (e.Initiator == this.pageFrame)
            {
                return;
            }

            PanelItem panel = sender as PanelItem;
            if (panel == null)
            {
                return;
            }

            if (e.ImageChanged)
            {
                HandleImageChangedEvent(panel);
            }
            if (e.BackColorChanged)
            {
                HandleBackgroundChangedEvent(panel);
            }

            this.pageFrame.SelectWidget(this);
            this.pageFrame.Invalidate(this.InvalidateRect);
        }

        public void HandleImageChangedEvent(PanelItem curPanelItem)
        {
            if (curPanelItem.Image != null)
            {
                this.Image = curPanelItem.Image.ImageData;
            }
            else
            {
                this.Image = null;
            }
        }

        /// <summary>
        /// A Color.Transparent background defers to the item's Transparent flag; any other colour
        /// is written straight to the renderer.
        /// </summary>
        public void HandleBackgroundChangedEvent(PanelItem curPanelItem)
        {
            if (curPanelItem.BackgroundColor == Color.Transparent)
            {
                this.Transparent = curPanelItem.Transparent;
            }
            else
            {
                this.imageRenderer.BackGroundColor = curPanelItem.BackgroundColor;
            }
        }

        /// <summary>
        /// Copies another panel's image, background, size and label styling onto this widget but
        /// keeps this widget's own label text and symbol. These are saved before Label.Copy
        /// overwrites them and restored afterwards, and then the base PerformAppearanceReplace
        /// runs.
        /// </summary>
        public void PerformAppearanceReplace(PanelItem sourcePanel)
        {
            if (sourcePanel.Image != null)
            {
                this.Image = sourcePanel.Image.ImageData;
            }
            else
            {
                this.Image = null;
            }

            if (sourcePanel.BackgroundColor == Color.Transparent)
            {
                this.Transparent = sourcePanel.Transparent;
            }
            else
            {
                this.imageRenderer.BackGroundColor = sourcePanel.BackgroundColor;
            }

            this.Size = sourcePanel.Dimension;

            String labelText = this.Label.Text;
            Char labelSymbol = this.Label.Symbol;

            this.Label.Copy(sourcePanel.Label);
            
            this.Label.Text = labelText;
            this.Label.Symbol = labelSymbol;

            this.PerformAppearanceReplace();
        }
    }
}
