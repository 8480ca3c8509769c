/*
 * Adds a script body to the script-name contract it extends.
 */
namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfProntoScriptElement : ICfProntoScriptTagElement
    {
         string ProntoScript { get; set; }
    }
}
