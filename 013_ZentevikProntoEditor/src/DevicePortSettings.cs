/*
 * Holds the four serial-line settings of a device port as a value type, with IsSameAs comparing
 * each one.
 */
namespace Zentevik.Pronto.Editor
{
	public struct DevicePortSettings
	{
		public Rs232Parity		Parity;
		public Rs232Databits	Databits;
		public Rs232BaudRate	BaudRate;
		public Rs232Stopbits	Stopbits;

        /// <summary>
        /// Returns true only when parity, data bits, baud rate and stop bits all match; the first
        /// difference ends the check.
        /// </summary>
        public bool IsSameAs(DevicePortSettings refDevicePortSettings)
        {
            if (Parity != refDevicePortSettings.Parity)
                return false;

            if (Databits != refDevicePortSettings.Databits)
                return false;

            if (BaudRate != refDevicePortSettings.BaudRate)
                return false;

            if (Stopbits != refDevicePortSettings.Stopbits)
                return false;

            return true;
        }

	}

}
