/*
 * Stop bit settings where the StringValue text, not the number, gives the count: Stopbit1 is 0 but
 * tagged "1".
 */
namespace Zentevik.Pronto.Editor
{
    public enum Rs232Stopbits
    {
        [StringValue("0")]
        Invalid = -1,

        [StringValue("1")]
        Stopbit1 = 0x00000000,

        [StringValue("1.5")]
        Stopbit1_5 = 0x00000001,

        [StringValue("2")]
        Stopbit2 = 0x00000002
    };
}
