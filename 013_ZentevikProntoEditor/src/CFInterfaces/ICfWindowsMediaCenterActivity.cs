/*
 * Activity contract that adds only a network address.
 */
namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfWindowsMediaCenterActivity : ICfActivity, ICfProntoScriptElement
    {
        NetworkAddress NetworkAddress { get; set; }
    }
}
