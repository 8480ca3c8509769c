/*
 * Contract for a page that holds items, with name, visibility, lock and page type, plus a
 * script-name lock and a repeat interval. Items are read through an out collection and added one
 * at a time.
 */
using System;
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfPage : ICfProntoScriptElement
    {
        void GetItems(out Collection<ICfItem> cfItems);
        void AddItem(ICfItem item);
        string Name { get; set; }
        bool Hidden { get; set; }
        bool ProntoScriptNameReadOnly { get; set; }
        int ProntoScriptRepeatInterval { get; set; }
        bool Locked { get; set; }
        PageType Type { get; set; }
    }
}
