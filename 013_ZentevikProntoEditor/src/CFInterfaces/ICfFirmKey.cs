/*
 * Contract for a firm key that is both a key and a positioned item, with colours and images for
 * the normal and pressed states. Unlike ICfHardKey, its script-active and punch-through flags are
 * read-only here, and it has no setter for its action list.
 */
using System.Drawing;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfFirmKey : ICfKey, ICfItem
    {
        System.Drawing.Color BackgroundColor { get; set; }
        Color BackgroundColorPressed { get; set; }
        uint ImageId { get; set; }
        uint PressedImageId { get; set; }
        void GetImage(out ICfImageElement cfImage);
        void GetPressedImage(out ICfImageElement cfImage);
        void GetActionList(out ICfActionList cfActionList);
        bool IsProntoScriptActive { get; }
        bool PunchThrough { get; }
    }
}
