/*
 * Maps a ProntoType value to the shared Instance of the matching specs class; any type without a
 * case yields null and a logged error.
 */
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
    public class DeviceSpecManager
    {
        /// <summary>
        /// The private constructor keeps the class from being instantiated, so GetDeviceSpecs is
        /// used statically.
        /// </summary>
        private DeviceSpecManager() {}

        public static IDeviceSpecs GetDeviceSpecs(ProntoType prontoType)
        {
            IDeviceSpecs deviceSpecs = null;

            switch(prontoType)
            {
                case ProntoType.RC9001:
                    deviceSpecs = SpecsRC9001.Instance;
                    break;
                case ProntoType.TSU9300:
                    deviceSpecs = SpecsTSU9300.Instance;
                    break;
                case ProntoType.TSU9400:
                    deviceSpecs = SpecsTSU9400.Instance;
                    break;
                case ProntoType.TSU9600:
                    deviceSpecs = SpecsTSU9600.Instance;
                    break;
                case ProntoType.TSU9800:
                    deviceSpecs = SpecsTSU9800.Instance;
                    break;
                case ProntoType.TSW9500:
                    deviceSpecs = SpecsTSW9500.Instance;
                    break;
                // deviceSpecs stays null here, so callers must check the result before use.
                default:
                    Log.Error("No device specs available for " + prontoType.ToString());
                    break;
            }

            return deviceSpecs;
        }
    }
}
