/*
 * Event data that pairs the kind of device list change with the device it affects. Both fields are
 * readonly and set only in the constructor, so an instance cannot change after the event is
 * raised.
 */
using System;
using Zentevik.Pronto.Editor.DbInterfaces;
namespace Zentevik.Pronto.Editor.DbInterfaces
{
    public class DeviceListChangeEventArgs : EventArgs
    {
        private readonly DeviceListChangedEventType _eventtype;
        private readonly IDbDevice _device;

        public DeviceListChangeEventArgs(DeviceListChangedEventType eventtype, IDbDevice device)
        {
            _eventtype = eventtype;
            _device = device;

        }

        public DeviceListChangedEventType EventType
        {
            get { return _eventtype; }
        }

        public IDbDevice Device
        {
            get { return _device; }
        }
    }
}
