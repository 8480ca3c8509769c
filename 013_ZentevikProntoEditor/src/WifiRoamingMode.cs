/*
 * Roaming choice: default, one access point or several.
 */
namespace Zentevik.Pronto.Editor
{
    public enum WifiRoamingMode
    {
        Default,
        SingleAccessPoint,
        MultipeAccessPoints
    }
}
