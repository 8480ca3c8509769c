/*
 * Parity modes numbered 0 to 4, with Invalid as -1.
 */
namespace Zentevik.Pronto.Editor
{
    public enum Rs232Parity
    {
        Invalid = -1,
        None = 0x00000000,
        Even = 0x00000001,
        Odd  = 0x00000002,
        Mark = 0x00000003,
        Space = 0x00000004
    };
}
