/*
 * Change data for the device-delay list; both constructors only pass the flags and optional count,
 * indices and items to ParentEventArgs.
 */
namespace Zentevik.Pronto.Editor
{
	public class DeviceDelayListChangeEventArgs:ParentEventArgs<DeviceDelay>
	{
		public DeviceDelayListChangeEventArgs(ChangeFlags changes)
			: base(changes)
		{
		}

		public DeviceDelayListChangeEventArgs(ChangeFlags changes, int count, int[] indices, DeviceDelay[] items)
			: base(changes, count, indices, items)
		{
		}
	}
}
