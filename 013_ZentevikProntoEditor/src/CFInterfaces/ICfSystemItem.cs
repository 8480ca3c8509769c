/*
 * Contract for a system status item with a type, background colour and transparency, plus a list
 * of image ids and a default one; GetImages returns the matching image elements.
 */
using System;
using System.Drawing;
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfSystemItem : ICfItem
    {
        SystemItemType Type { get; set; }
        System.Drawing.Color BackgroundColor { get; set; }
        void GetImageIds(out Collection<uint> imageIds);
        void AddImageId(uint id);
        uint DefaultImageId { get; set; }
        bool Transparent { get; set; }
        void GetImages(out Collection<ICfImageElement> cfImages);
    }
}
