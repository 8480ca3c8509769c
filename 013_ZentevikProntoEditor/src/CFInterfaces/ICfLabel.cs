/*
 * Contract for text on an item: either text or a single symbol character, plus alignment, font
 * style, size and colour. It does not extend ICfElement, so a label has no id, and FontFileName
 * and FontFilePath are read-only.
 */
using System.Drawing;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfLabel
    {
        string Text { get; set; }
        char Symbol { get; set; }
        TextAlignment TextAlignment { get; set; }
        bool Bold { get; set; }
        bool Italic { get; set; }
        string FontName { get; set; }
        string FontFileName { get; }
        string FontFilePath { get; }
        uint FontSize { get; set; }
        Color TextColor { get; set; }
        bool UsesSymbol { get; set; }
    }
}
