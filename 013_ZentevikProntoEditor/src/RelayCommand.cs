/*
 * Commands a relay action can send to a port: open, close or toggle.
 */
namespace Zentevik.Pronto.Editor
{
    public enum RelayCommand
    {
        Open,
        Close,
        Toggle
    }
}
