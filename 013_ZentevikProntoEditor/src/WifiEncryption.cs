/*
 * Wi-Fi encryption choices; the WPA member is tagged "WPA/WPA2".
 */
namespace Zentevik.Pronto.Editor
{
    public enum WifiEncryption
    {
        [StringValue("Off")]
        Off,

        [StringValue("WEP64")]
        WEP64,

        [StringValue("WEP128")]
        WEP128,

        [StringValue("WPA/WPA2")]
        WPA
    }
}
