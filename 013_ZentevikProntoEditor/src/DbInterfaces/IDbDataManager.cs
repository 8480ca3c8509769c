/*
 * Contract for a device database that creates devices and functions through out parameters, stores
 * and lists devices, and raises DeviceListChanged.
 */
using System;
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor.DbInterfaces
{
    public interface IDbDataManager
    {
        void CreateDevice(out IDbDevice device);
        void CreateIrFunction(out IDbIrFunction irFunction);
        void CreateSerialFunction(out IDbSerialFunction serialFunction);

        int AddDevice(IDbDevice device);
        void GetDevices(out Collection<IDbDevice> dbDevices);

        event EventHandler<Zentevik.Pronto.Editor.DeviceListChangeEventArgs> DeviceListChanged;
    }
}
