/*
 * Contract for a hardware key with a replaceable action list and writable script-active and
 * punch-through flags.
 */
namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfHardKey : ICfKey
    {
        void GetActionList(out ICfActionList cfActionList);
        void SetActionList(ICfActionList cfActionList);
        bool IsProntoScriptActive { get; set; }
        bool PunchThrough { get; set; }
    }
}
