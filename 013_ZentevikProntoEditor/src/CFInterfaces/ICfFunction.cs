/*
 * Base contract for device functions: a read-only FunctionType and an editable name.
 */
using System;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfFunction : ICfElement
    {
        FunctionType Type { get; }
        string Name { get; set; }
    }
}
