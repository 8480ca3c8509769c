/*
 * Zoom levels where each percentage member's value equals its percent, so HundredPercentZoom is
 * 0x64, which is 100; Unknown is 0 and Auto is 1.
 */
namespace Zentevik.Pronto.Editor
{
    public enum ZoomMode
    {
        [StringValue("Unknown")]
        Unknown = 0x00000000,

        [StringValue("Auto")]
        Auto = 0x00000001,

        [StringValue("25%")]
        TwentyFivePercentZoom = 25,

        [StringValue("50%")]
        FiftyPercentZoom = 50,

        [StringValue("100%")]
        HundredPercentZoom = 0x00000064,

        [StringValue("200%")]
        TwoHundredPercentZoom = 0x000000c8,

        [StringValue("400%")]
        FourHundredPercentZoom = 0x00000190
    }
}
