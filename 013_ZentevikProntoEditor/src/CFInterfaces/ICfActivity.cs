/*
 * Contract for an activity: a named element that owns pages, keys, include libraries, background
 * image settings, and action lists for itself and for rotary input. Most reads hand their results
 * back through out parameters paired with setters or adders, while GetIncludes also has an
 * overload that returns the collection. BackgroundImageId is a number, and GetBackgroundImage
 * returns the image element for it.
 */
using System;
using System.Drawing;
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfActivity : ICfProntoScriptElement, ICfElement
    {
        ActivityType Type { get; }
        string Name { get; set; }
        bool IsOverlayPage(int pageId);
        void GetPages(out Collection<ICfPage> cfPages);
        void AddPage(ICfPage page);
        void GetKeys(out Collection<ICfKey> cfKeys);
        void AddKey(ICfKey key);
        void GetActionList(out ICfActionList cfActionList);
        void SetActionList(ICfActionList cfActionList);
        bool StretchBackground { get; set; }
        uint BackgroundImageId { get; set; }
        void GetBackgroundImage(out ICfImageElement cfImage);
        System.Drawing.Size BackgroundSize { get; }
        int AddInclude(ICfInclude library);
        int AddInclude(ICfInclude library, out bool restored);
        void GetIncludes(out Collection<ICfInclude> library);
        Collection<ICfInclude> GetIncludes();
        /// <summary>
        /// Rotary input has separate counter-clockwise and clockwise action lists, each with its
        /// own getter and setter.
        /// </summary>
        void GetRotaryCCWActionList(out ICfActionList rotaryCCWActionList);
        void SetRotaryCCWActionList(ICfActionList rotaryCCWActionList);
        void GetRotaryCWActionList(out ICfActionList rotaryCWActionList);
        void SetRotaryCWActionList(ICfActionList rotaryCWActionList);
        void GetAutoIncludeScriptLibraries(out Collection<ICfScriptInclude> cfScriptIncludes);
        ProntoType ProntoType { get; set; }
        Size Dimension { get; }
    }
}
