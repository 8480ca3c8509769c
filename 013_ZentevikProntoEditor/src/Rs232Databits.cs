/*
 * Data bit counts whose values equal the count; Invalid is -1.
 */
namespace Zentevik.Pronto.Editor
{
    public enum Rs232Databits
    {
        Invalid = -1,
        Databit5 = 5,
        Databit6 = 6,
        Databit7 = 7,
        Databit8 = 8
    };
}
