/*
 * Holds the layout data for a set of hard buttons: a default key id, a base image, an activity
 * rectangle, a background size, a zoom factor and a list of per-button entries looked up by KeyId.
 * These values are fixed at construction, while button entries are appended afterwards through
 * AddKey or the exposed Keys collection.
 */
using System.Collections.ObjectModel;
using System.Drawing;

using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
    public class HardButtonConfiguration
    {
        public HardButtonConfiguration(KeyId defaultid, ImageSource image, Rectangle rectangle, Size background, float scale)
        {
            this.defaultKey = defaultid;
            this.baseImage = image;
            this.activityRectangle = rectangle;
            this.backgroundSize = background;
            this.zoom = scale;
            this.keys = new Collection<HardButtonInfo>();
        }

        public KeyId DefaultKeyId
        {
            get { return this.defaultKey; }
        }

        public ImageSource BaseImage
        {
            get { return this.baseImage; }
        }

        public Rectangle ActivityRectangle
        {
            get { return this.activityRectangle; }
        }

        public Collection<HardButtonInfo> Keys 
        {
            get { return this.keys; }
        }

        public float ZoomFactor
        {
            get { return this.zoom; }
        }

        public Size BackgroundSize
        {
            get { return this.backgroundSize; }
        }

        /// <summary>
        /// There is no duplicate check, and if two entries share an Id, GetKey and FindKey both
        /// match the first one.
        /// </summary>
        public void AddKey(HardButtonInfo key)
        {
            this.keys.Add(key);
        }

        public HardButtonInfo GetKey(KeyId Id)
        {
            for (int i = 0; i < this.keys.Count; i++)
            {
                HardButtonInfo keyinfo = this.keys[i];
                if (keyinfo.Id == Id)
                {
                    return keyinfo;
                }
            }
            // A miss returns a newly constructed HardButtonInfo rather than null, so use FindKey
            // to tell a miss from a match.
            return new HardButtonInfo();
        }
        public bool FindKey(KeyId Id)
        {
            for (int i = 0; i < this.keys.Count; i++)
            {
                if (this.keys[i].Id == Id)
                {
                    return true;
                }
            }
            return false;
        }

        private Collection<HardButtonInfo> keys;

        private KeyId defaultKey;
        private ImageSource baseImage;
        private Rectangle activityRectangle;
        private Size backgroundSize;
        private float zoom;
    }
}
