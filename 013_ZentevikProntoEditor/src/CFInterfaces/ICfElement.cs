/*
 * Base contract shared by the element interfaces: a numeric Id, a Valid flag, an ElementType and a
 * parent Element.
 */
using System.Collections.Concurrent;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfElement
    {
        uint Id { get; set; }

        bool Valid { get; }

        ElementType ElementType { get; }

        Element Parent { get; set; }
    }
}
