/*
 * Contract for a controlled device: its identity strings, the extender id and port it is reached
 * through, port settings, control type, functions and delays. ExtenderId is a number, and
 * GetExtender returns the matching extender element.
 */
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfDevice : ICfElement
    {
        string Brand { get; set; }
        string DeviceType { get; set; }
        string Model { get; set; }
        string Location { get; set; }
        uint ExtenderId { get; set; }
        ExtenderPort ExtenderPort { get; set; }
        DevicePortSettings PortSettings { get; set; }
        DeviceControlType ControlType { get; set; }
        string Comments { get; set; }
        void GetFunctions(out Collection<ICfFunction> functions);
        void AddFunction(ICfFunction function);
        void GetDelays(out Collection<ICfDeviceDelay> delays);
        void AddDelay(ICfDeviceDelay delay);
        void GetExtender(out ICfExtender cfExtender);
    }
}
