/*
 * Whether the Wi-Fi channel is picked automatically or set by hand.
 */
namespace Zentevik.Pronto.Editor
{
    public enum WifiChannelSelectionMode
    {
        Automatic,
        Manual
    }
}
