/*
 * Contract for an action that refers to one device function through a device id and a function id;
 * GetDevice and GetFunction return those objects, and power-sense settings can be attached.
 */
namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfFunctionAction : ICfAction
    {
        uint DeviceId { get; set; }
        uint FunctionId { get; set; }
        bool UsesPowerSense { get; set; }
        string LastValidFunctionName { get; set; }
        void GetPowerSense(out ICfPowerSense cfPowerSense);
        void SetPowerSense(ICfPowerSense cfPowerSense);
        void GetDevice(out ICfDevice cfDevice);
        void GetFunction(out ICfFunction cfFunction);
    }
}
