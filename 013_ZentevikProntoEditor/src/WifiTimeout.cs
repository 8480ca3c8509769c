/*
 * Timeout choices with implicit values 0 to 7, not minute counts.
 */
namespace Zentevik.Pronto.Editor
{
    public enum WifiTimeout
    {
    FifteenMinutes,
    ThirtyMinutes,
    OneHour,
    TwoHours,
    FourHours,
    EightHours,
    TwelveHours,
    TwentyFourHours
    }
}
