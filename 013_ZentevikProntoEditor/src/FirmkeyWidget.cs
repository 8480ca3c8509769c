/*
 * Mirrors a FirmKey on the canvas together with the hard key that its parent Activity pairs with
 * it by key id. The constructor copies position, size, image, background and label and subscribes
 * to both keys' attribute events, which Dispose removes. Firm key changes refresh the background
 * and image. Punch-through changes on the hard key re-read the image from the firm key found
 * through the hard key's id. Both handlers skip changes initiated by this widget's own page frame
 * and repaint only the widget's invalidation rectangle.
 */
namespace Zentevik.Pronto.Editor
{
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System;

    //////////////////////////////////////////////////////////////////////////////
    /// This class represents a firm key widget
    //////////////////////////////////////////////////////////////////////////////
    public class FirmKeyWidget : ItemWidget
    {
        /// <summary>
        /// The mirrored key, also returned as DataElement and used for identity in IsRelated.
        /// </summary>
        private FirmKey firmKey;
        /// <summary>
        /// The paired hard key, held so its subscription can be removed in Dispose.
        /// </summary>
        private HardKey hardKey;
        private bool disposed;

        //////////////////////////////////////////////////////////////////////////////
        /// Constructor
        //////////////////////////////////////////////////////////////////////////////
        public FirmKeyWidget(PageFrame pageFrame, FirmKey firmKey) : base(pageFrame, firmKey)
        {
            this.firmKey = firmKey;

            // The firm key's parent must be an Activity, otherwise the cast yields null and this
            // call throws; a null hard key would make the subscription below throw.
            this.hardKey = (firmKey.Parent as Activity).GetHardKeyFromID(firmKey.KeyId);

            // Position and size are copied from the key here, along with its appearance.
            this.Location = firmKey.Position;
            this.Size = firmKey.Dimension;

            if (firmKey.Image != null)
            {
                Image = firmKey.Image.ImageData;
            }
            else
            {
                Image = null;
            }

            BackGroundColor = firmKey.BackgroundColor;

            Label = firmKey.Label;

            this.firmKey.FirmKeyAttributeChanged += new EventHandler<FirmKeyAttributeChangeEventArgs>(this.FirmKeyAttributeChanged);
            this.hardKey.HardKeyAttributeChanged += new EventHandler<HardKeyAttributeChangeEventArgs>(this.HardKeyAttributeChanged);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Reviewed. Suppression is OK here.")]
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                try
                {
                    if (disposing)
                    {
                        this.firmKey.FirmKeyAttributeChanged -= new EventHandler<FirmKeyAttributeChangeEventArgs>(this.FirmKeyAttributeChanged);
                        this.hardKey.HardKeyAttributeChanged -= new EventHandler<HardKeyAttributeChangeEventArgs>(this.HardKeyAttributeChanged);
                    }
                    this.disposed = true;
                }
                finally
                {
                    // Runs even if unsubscribing throws, so base disposal still happens on the
                    // first call.
                    base.Dispose(disposing);
                }
            }
        }

        //////////////////////////////////////////////////////////////////////////////
        /// Does this widget contains the given point?
        //////////////////////////////////////////////////////////////////////////////
        public override bool Contains(Point point)
        {
            // Hit testing uses the plain bounds rectangle.
            return this.Bounds.Contains(point);
        }

        //////////////////////////////////////////////////////////////////////////////
        /// Get associated data element
        //////////////////////////////////////////////////////////////////////////////
        public override Element DataElement
        {
            get { return (this.firmKey); }
        }

        //////////////////////////////////////////////////////////////////////////////
        /// Is this widget related to the given element?
        //////////////////////////////////////////////////////////////////////////////
        public override bool IsRelated(Element elem)
        {
            // Identity by reference, so a separate element with equal contents does not count as
            // related.
            return object.ReferenceEquals(elem, this.firmKey);
        }

        //////////////////////////////////////////////////////////////////////////////
        /// Gets the type of the widget.
        //////////////////////////////////////////////////////////////////////////////
        public override WidgetType Type
        {
            get { return (WidgetType.FirmkeyWidget); }
        }

        //////////////////////////////////////////////////////////////////////////////
        /// Handle image change event
        //////////////////////////////////////////////////////////////////////////////
        private void HandleImageChangedEvent(FirmKey curFirmKey)
        {
            if (curFirmKey.Image != null)
            {
                Image = curFirmKey.Image.ImageData;
            }
            else
            {
                Image = null;
            }
        }

        //////////////////////////////////////////////////////////////////////////////
        /// Handle background change event
        //////////////////////////////////////////////////////////////////////////////
        private void HandleBackgroundChangedEvent(FirmKey curFirmKey)
        {
            BackGroundColor = curFirmKey.BackgroundColor;
        }

        //////////////////////////////////////////////////////////////////////////////
        /// Event handler for the FirmKeyAttributeChanged event
        //////////////////////////////////////////////////////////////////////////////
        private void FirmKeyAttributeChanged(object sender, FirmKeyAttributeChangeEventArgs e)
        {
            FirmKey curFirmKeyItem;

            // Changes initiated by this widget's own page frame are skipped.
            if (e.Initiator == (object)this.pageFrame)
            {
                return;
            }

            // A sender that is not a FirmKey ends the handler without repainting.
            curFirmKeyItem = sender as FirmKey;

            if (curFirmKeyItem == null)
            {
                return;
            }

            // Background and image flags are independent, so one event can refresh both before the
            // single repaint.
            if (e.BackColorChanged)
            {
                this.HandleBackgroundChangedEvent(curFirmKeyItem);
            }

            if (e.ImageChanged)
            {
                this.HandleImageChangedEvent(curFirmKeyItem);
            }

            this.pageFrame.Invalidate(this.InvalidateRect);
        }

        //////////////////////////////////////////////////////////////////////////////
        /// Event handler for the HardKeyAttributeChanged event
        //////////////////////////////////////////////////////////////////////////////
        private void HardKeyAttributeChanged(object sender, HardKeyAttributeChangeEventArgs e)
        {
            Activity parentActivity;
            HardKey curHardKeyItem;
            FirmKey curFirmKeyItem;

            if (e.Initiator == (object)this.pageFrame)
            {
                return;
            }

            // Only punch-through changes refresh the image; any other hard key change just
            // repaints.
            if (e.PunchThroughChanged == true)
            {
                curHardKeyItem = sender as HardKey;

                if (curHardKeyItem == null)
                {
                    return;
                }

                parentActivity = curHardKeyItem.Parent as Activity;
                // The firm key is looked up again through the sender's parent activity and key id
                // rather than taken from the stored field; if none is found, the handler ends
                // without repainting.
                curFirmKeyItem = parentActivity.GetFirmKeyFromID(curHardKeyItem.KeyId);

                if (curFirmKeyItem == null)
                {
                    return;
                }

                HandleImageChangedEvent(curFirmKeyItem);
            }

            this.pageFrame.Invalidate(this.InvalidateRect);
        }
    }
}
