using System;
using System.Net;

namespace Zentevik.Pronto.Editor
{
	public struct NetworkAddress
	{
		public NetworkAddressType Type;
		private string hostname;
		private IPAddress ipAddress;

		public string HostName
        {
            get
            {
                // A default-constructed struct has a null hostname, so the getter fills it with ""
                // on first read.
                if (hostname == null)
                    hostname = "";
                return hostname;
            }
            set
            {
                if (value == null)
                    value = "";
                hostname = value;
            }
		}

		public string IpAddress
		{
			get
			{
                if (ipAddress == null)
                {
                    ipAddress = new IPAddress(0);
                }
				return ipAddress.ToString();
			}
		    set
			{
                IPAddress newAddr = new IPAddress(0);
                bool b = IPAddress.TryParse(value, out newAddr);
                if (b)
                {
                    this.ipAddress = newAddr;
                }
                else
                {
                    this.ipAddress = new IPAddress(0);
                }
			}
		}

		/// <summary>
		/// Both fields are assigned before the property setters run, because a struct constructor
		/// must fully assign its fields before it uses this.
		/// </summary>
		public NetworkAddress(NetworkAddressType type, string host)
		{
            this.Type = type;
            this.hostname = "";
            this.ipAddress = new IPAddress(0);

			switch (type)
			{
				case NetworkAddressType.HostName:
					this.HostName = host;
					break;
				case NetworkAddressType.IpAddress:
					this.IpAddress = host;
					break;
				// An unrecognized type is turned into HostName, so the host text is kept rather
				// than lost.
				default :
					this.Type = NetworkAddressType.HostName;
					this.HostName = host;
					break;
			}

			return;
		}

        public bool IsSameAs(NetworkAddress refNetworkAddress)
        {
            if (Type != refNetworkAddress.Type)
                return false;

            // Only the field matching Type is compared, so two host-name addresses with different
            // stored IPs still count as the same.
            switch (Type)
            {
                case NetworkAddressType.HostName:
                    if (HostName.CompareTo(refNetworkAddress.HostName) != 0)
                        return false;
                    break;
                case NetworkAddressType.IpAddress:
                    if (IpAddress.CompareTo(refNetworkAddress.IpAddress) != 0)
                        return false;
                    break;
                default:
                    return false;
            }

            return true;
        }

		public bool Valid
		{
			get
			{
				switch (this.Type)
				{
					case NetworkAddressType.HostName:
						if (String.IsNullOrEmpty(HostName))
							return false;
						break;
					case NetworkAddressType.IpAddress:
                        if (this.IpAddress.Equals(new IPAddress(0).ToString()))
							return false;
						break;
					default:
						return false;
				}
				return true;
			}
		}

	}

}
