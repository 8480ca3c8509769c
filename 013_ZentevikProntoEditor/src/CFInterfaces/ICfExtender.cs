/*
 * Contract for an extender element with model, id, name and addressing; IpAddress sits beside the
 * UsesFixedIpAddress flag, and GetPorts returns its ports.
 */
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfExtender : ICfElement
    {
        ExtenderModel Model { get; set; }
        ExtenderId ExtenderId { get; set; }
        string Name { get; set; }
        bool UsesFixedIpAddress { get; set; }
        string IpAddress { get; set; }
        Collection<ExtenderPort> GetPorts();
    }
}
