/*
 * Wi-Fi network mode: ad hoc or managed.
 */
namespace Zentevik.Pronto.Editor
{
    public enum WifiMode
    {
        Adhoc,
        Managed
    }
}
