/*
 * Contract for wireless settings: enable flag and timeout, network name, channel and mode,
 * encryption and key, IP addressing, roaming and channel selection, a BitArray bitmask and rescan
 * timing. The addresses and the key are plain strings. ScanStrategy is read-only, so callers
 * cannot set it through this interface.
 */
using System.Xml.Serialization;
using System.Collections;


namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfWifiSettings
    {

        bool Enabled { get; set; }
        WifiTimeout Timeout { get; set; }

        string SSID {get;set;}
        int Channel { get; set; }
        WifiMode Mode { get; set; }
        WifiEncryption  Encryption { get; set; }
        WifiEncryptionKeyType EncryptionKeyType { get; set; }
        string EncryptionKey { get; set; }
        IPConfiguration IPConfiguration { get; set; }
        string IPAddress { get; set; }
        string SubnetMask { get; set; }
        string DefaultGateway { get; set; }
        string DNS { get; set; }
        WifiRoamingMode RoamingMode { get; set; }
        WifiChannelSelectionMode ChannelSelectionMode { get; set; }
        BitArray WifiBitmask { get; set; }
        uint RescanInterval { get; set; }
        WifiScanStrategy ScanStrategy { get; }
        
    }

    
}
