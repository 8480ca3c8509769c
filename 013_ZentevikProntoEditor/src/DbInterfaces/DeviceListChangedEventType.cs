namespace Zentevik.Pronto.Editor.DbInterfaces
{
    /// <summary>
    /// How the device list changed, as carried by DeviceListChangeEventArgs.
    /// </summary>
    public enum DeviceListChangedEventType
    {
        Added,
        Removed,
        Replaced
    }
}
