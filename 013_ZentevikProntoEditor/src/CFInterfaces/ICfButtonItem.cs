/*
 * Contract for an on-screen button item: colours and image ids for the normal and pressed states,
 * script settings, an optional link to a hardware key, and its action list.
 */
using System.Drawing;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfButtonItem : ICfItem, ICfProntoScriptElement
    {
        System.Drawing.Color BackgroundColor { get; set; }
        Color BackgroundColorPressed { get; set; }
        /// <summary>
        /// Image ids are stored as numbers; GetImage and GetPressedImage return the corresponding
        /// image elements.
        /// </summary>
        uint ImageId { get; set; }
        uint PressedImageId { get; set; }
        bool ProntoScriptNameReadOnly { get; set; }
        bool IsProntoScriptActive { get; set; }
        
        bool IsLinkedToHardKey { get; set; }
        KeyId KeyId { get; set; }

        void GetActionList(out ICfActionList cfActionList);
        void SetActionList(ICfActionList cfActionList);
        void GetImage(out ICfImageElement cfImage);
        void GetPressedImage(out ICfImageElement cfImage);

    }
}
