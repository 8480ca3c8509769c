/*
 * Activity contract that adds a media server type and a network address.
 */
namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfEscientServerActivity : ICfActivity, ICfProntoScriptElement
    {
        EscientServerActivity.MediaServerType MediaType { get; set; }
        NetworkAddress NetworkAddress { get; set; }
    }
}
