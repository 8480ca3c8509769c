/*
 * Supplies fixed hardware capability values for a device type through the IDeviceSpecs members,
 * each object created lazily as a single shared instance per class. SpecsRC9001 inherits every
 * value from SpecsTSU9600 and adds only its own instance and lock.
 */
using System.Drawing;


namespace Zentevik.Pronto.Editor
{
    #region SpecsTSU9600 class


    class SpecsTSU9600 : IDeviceSpecs
    {

        private const int WIDTH = 640;
        private const int HEIGHT = 480;

        /// <summary>
        /// Stays null until the first read of Instance, which creates the object under instanceLock
        /// so concurrent first reads all receive the same object.
        /// </summary>
        private static SpecsTSU9600 instance = null;
        private static object instanceLock = new object();

        /// <summary>
        /// Protected rather than private so SpecsRC9001 can derive from this class, while other
        /// code still has to go through Instance.
        /// </summary>
        protected SpecsTSU9600() { }

        #region IDeviceSpecs Members

        public static SpecsTSU9600 Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new SpecsTSU9600();
                    }
                    return instance;
                }
            }
        }


        /// <summary>
        /// The portrait sizes are literals and are not derived from WIDTH and HEIGHT, so 240x320
        /// portrait sits beside 640x480 landscape.
        /// </summary>
        public int PortraitModeWidth
        {
            get { return 240; }
        }

        public int PortraitModeHeight
        {
            get { return 320; }
        }

        public int LandscapeModeWidth
        {
            get { return WIDTH; }
        }

        public int LandscapModeHeight
        {
            get { return HEIGHT; }
        }

        public bool SupportsEthernet
        {
            get { return false; }
        }

        public bool SupportsWLan
        {
            get { return true; }
        }

        public bool SupportsProntoScript
        {
            get { return true; }
        }

        public PageDisplayMode PageDisplayMode
        {
            get { return Zentevik.Pronto.Editor.PageDisplayMode.LandscapeMode; }
        }

        public bool HasBattery
        {
            get { return true; }
        }

        public bool HasCursorKeys
        {
            get { return true; }
        }

        public bool HasHardButtons
        {
            get { return true; }
        }

        public bool HasPickupSensor
        {
            get { return true; }
        }

        public bool HasKeyBacklight
        {
            get { return true; }
        }

        /// <summary>
        /// Built from the landscape values, giving 640x480, which matches the LandscapeMode
        /// reported by PageDisplayMode.
        /// </summary>
        public Size Dimension
        {
            get { return new Size(LandscapeModeWidth, LandscapModeHeight); }
        }

        public bool SupportsIrLearning
        {
            get { return true; }
        }

        public bool SupportsSpecialActivities
        {
            get { return true; }
        }


        public Bitmap IconBitmap
        {
            get { return global::Zentevik.Pronto.Editor.Properties.Resources.projectTSU9600; }
        }

        #endregion
    }

    #endregion

    #region SpecsRC9001 class

    class SpecsRC9001 : SpecsTSU9600
    {
        /// <summary>
        /// These static fields hide the base ones, so SpecsRC9001.Instance and
        /// SpecsTSU9600.Instance are two separate objects, each guarded by its own lock.
        /// </summary>
        private static SpecsRC9001 instance = null;
        private static object instanceLock = new object();

        private SpecsRC9001() { }

        #region IDeviceSpecs Members

        /// <summary>
        /// Hides the base property with new, so code reading Instance through the SpecsTSU9600 type
        /// still gets the base object, not this one.
        /// </summary>
        public static new SpecsRC9001 Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new SpecsRC9001();
                    }
                    return instance;
                }
            }
        }

        #endregion
    }

    #endregion
}
