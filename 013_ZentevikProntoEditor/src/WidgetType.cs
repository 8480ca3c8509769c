/*
 * Widget kinds numbered 0 through 0x0b in declaration order, with UnknownWidget as 0.
 */
namespace Zentevik.Pronto.Editor
{
    public enum WidgetType
    {
        UnknownWidget = 0x00000000,
        ActivityWidget = 0x00000001,
        ButtonWidget = 0x00000002,
        FirmkeyWidget = 0x00000003,
        GroupWidget = 0x00000004,
        MulSelWidget = 0x00000005,
        PageWidget = 0x00000006,
        PanelWidget = 0x00000007,
        SystemItemWidget = 0x00000008,
        HardKeyLayoutWidget = 0x00000009,
        HardKeyActivityWidget = 0x0000000a,
        HardButtonWidget = 0x0000000b
    }
}
