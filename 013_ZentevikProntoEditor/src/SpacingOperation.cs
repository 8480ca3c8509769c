/*
 * Selects even spacing along the horizontal or the vertical axis.
 */
namespace Zentevik.Pronto.Editor
{
    public enum SpacingOperation
    {
        SpaceEvenHorizontally,
        SpaceEvenVertically
    }
}
