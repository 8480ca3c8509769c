/*
 * Numeric codes for supported device models, with Unknown as 0. Values are explicit, not in
 * declaration order and not contiguous, so compare them by value and never iterate them as a
 * range.
 */
namespace Zentevik.Pronto.Editor
{
    public enum ProntoType
    {
        Unknown = 0x00000000,
        TSU3000 = 0x00000003,
        RU950 = 0x00000005,
        TSU7000 = 0x00000007,
        RU980 = 0x00000008,
        RC5400 = 0x00000009,
        RC9500 = 0x0000000a,
        TSU3500 = 0x0000000b,
        RU960 = 0x0000000c,
        TSU7500 = 0x0000000d,
        RU990 = 0x0000000e,
        TSU9600 = 0x00002580,
        TSU9400 = 0x000024B8,
        TSU9300 = 0x00002454,
        TSU9800 = 0x00002648,
        TSW9500 = 0x00002649,
        RC9001 = 0x00002329
    }
}
