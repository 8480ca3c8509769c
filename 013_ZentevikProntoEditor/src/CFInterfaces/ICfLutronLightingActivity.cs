/*
 * Activity contract tied to an extender port that holds scenes. AddScene takes its scene by ref,
 * so an implementation may change the caller's variable.
 */
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfLutronLightingActivity : ICfActivity, ICfProntoScriptElement
    {
        uint ExtenderId { get; set; }
        ExtenderPort ExtenderPort { get; set; }
        Collection<LutronLightingActivityScene> GetScenes();
        void AddScene(ref LutronLightingActivityScene scene);
        void GetExtender(out ICfExtender cfExtender);
    }
}
