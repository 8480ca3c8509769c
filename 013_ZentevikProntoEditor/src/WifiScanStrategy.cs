/*
 * When rescanning happens: on lost connectivity or on a timeout.
 */
namespace Zentevik.Pronto.Editor
{
    public enum WifiScanStrategy
    {
        WhenConnectivityLost,
        TimeOut
    }
}
