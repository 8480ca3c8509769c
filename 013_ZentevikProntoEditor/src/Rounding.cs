/*
 * Selects rounding to the nearest value, down or up.
 */
namespace Zentevik.Pronto.Editor
{
    public enum Rounding
    {
        Round,
        Floor,
        Ceiling
    }
}
