/*
 * Contract for a panel item with a colour or image and a transparency flag; it carries a script
 * name but no script body.
 */
using System.Drawing;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfPanelItem : ICfItem, ICfProntoScriptTagElement
    {
        System.Drawing.Color BackgroundColor { get; set; }
        uint ImageId { get; set; }
        bool Transparent { get; set; }
        void GetImage(out ICfImageElement cfImage);
    }
}
