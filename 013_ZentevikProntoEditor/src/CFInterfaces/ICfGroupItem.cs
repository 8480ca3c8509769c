/*
 * Contract for an item that contains other items; since a group is itself an item, groups can
 * nest.
 */
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfGroupItem : ICfItem
    {
        void GetItems(out Collection<ICfItem> items);
        void AddItem(ICfItem item);
    }
}
