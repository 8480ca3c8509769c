/*
 * Device-list change event data that passes change flags, and optionally a count, indices and
 * items, straight to the generic parent base.
 */
namespace Zentevik.Pronto.Editor
{
    public class DeviceListChangeEventArgs:ParentEventArgs<Device>
    {

        public DeviceListChangeEventArgs(ChangeFlags changes) : base(changes)
        {
        }

        public DeviceListChangeEventArgs(ChangeFlags changes, int count, int[] indices, Device[] items)
            : base(changes, count, indices, items)
        {
        }

    }//DeviceListChangeEventArgs

}//namespace Zentevik.Pronto.Editor
