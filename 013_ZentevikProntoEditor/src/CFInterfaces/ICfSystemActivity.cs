/*
 * Activity contract that adds control panel settings and a font name.
 */
namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfSystemActivity : ICfActivity, ICfProntoScriptElement
    {
        void GetControlPanelSettings(out ICfControlPanelSettings cfSettings);
        string FontName { get; set; }
    }
}
