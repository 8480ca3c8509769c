/*
 * Activity contract that adds an output zone number and a network address.
 */
namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfIMergeServerActivity : ICfActivity, ICfProntoScriptElement
    {
        uint OutputZone { get; set; }
        NetworkAddress NetworkAddress { get; set; }
    }
}
