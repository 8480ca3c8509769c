/*
 * Contract for a database device: identity, port settings, control type, functions and per-type
 * delays, plus sync state that SetReason and ResetReason change by one ReasonForOutOfSync value at
 * a time.
 */
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor.DbInterfaces
{
    public interface IDbDevice
    {
        string Brand { get; set; }
        string DeviceType { get; set; }
        string Model { get; set; }
        DevicePortSettings PortSettings { get; set; }
        DeviceControlType ControlType { get; set; }
        string Comments { get; set; }
        void GetFunctions(out Collection<IDbFunction> functions);
        int AddFunction(IDbFunction function);
        uint GetDelay(DelayType delayType);
        /// <summary>
        /// Returns a bool telling whether the delay for that type was stored.
        /// </summary>
        bool AddDelay(DelayType delayType, uint delayValue);
        bool Deleted{ get; }
       
        bool Removed { get; }
       
        bool SyncedWithMyDb { get; }

        void SetReason(Device.ReasonForOutOfSync more);
        void ResetReason(Device.ReasonForOutOfSync less);
    }
}
