/*
 * Contract for wired network settings; the address, mask, gateway and DNS are plain strings, so
 * this interface does no format checking.
 */
using System.Xml.Serialization;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfEthernetSettings
    {
         bool Enabled { get; set; }
         IPConfiguration IPConfiguration { get; set; }
         string IPAddress { get; set; }
         string SubnetMask { get; set; }
         string DefaultGateway { get; set; }
         string DNS { get; set; }
    }
}
