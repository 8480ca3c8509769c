/*
 * Kinds of system status item, numbered 0 through 8 in declaration order and used by
 * ICfSystemItem.Type.
 */
namespace Zentevik.Pronto.Editor
{
    public enum SystemItemType
    {
        TimeStatus = 0x00000000,
        DateStatus  = 0x00000001,
        BatteryLevelStatus  = 0x00000002,
        ActionPlayStatus = 0x00000003,
        ActivityNameStatus = 0x00000004,
        PageNrStatus = 0x00000005,
        Settings = 0x00000006,
        UsbStatus = 0x00000007,
        WifiStatus = 0x00000008
    }
}
