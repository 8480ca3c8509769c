/*
 * Declares a nine-way text alignment and its separate horizontal and vertical parts.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Members run row by row, so value % 3 gives the TextHorizontalAlignment value and value / 3
    /// the TextVerticalAlignment value: MiddleRight is 5, which gives Right and Center.
    /// </summary>
    public enum TextAlignment
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }
    public enum TextHorizontalAlignment
    {
        Left,
        Center,
        Right
    }
    public enum TextVerticalAlignment
    {
        Top,
        Center,
        Bottom
    }
}
