/*
 * Base contract for elements that carry only a script name.
 */
namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfProntoScriptTagElement : ICfElement
    {
       string ProntoScriptName { get; set; }
    }
}
