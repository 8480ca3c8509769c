/*
 * Declares the item kinds and the base contract for page items: kind, position, size, and a label
 * fetched through an out parameter.
 */
using System.Drawing;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public enum ItemType
    {
        UnKnown=0,
        Button=1,
        Panel=2,
        System=3,
        Group=4
    }

    public interface ICfItem : ICfElement
    {
        Zentevik.Pronto.Editor.ItemType ItemType { get; }
        Point Position { get; set; }
        Size Dimension { get; set; }
        void GetLabel(out ICfLabel Label);
    }
}
