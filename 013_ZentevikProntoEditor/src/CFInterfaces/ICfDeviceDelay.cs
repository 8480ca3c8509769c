/*
 * Contract for a device delay: a DelayType and its unsigned value.
 */
namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfDeviceDelay : ICfElement
    {
        DelayType DelayType { get; set; }
        uint Delay { get; set; }
    }
}
