/*
 * Contract for an action that sends an open, close or toggle command to an extender port.
 */
namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfRelayAction : ICfAction
    {
        uint ExtenderId { get; set; }
        ExtenderPort ExtenderPort { get; set; }
        RelayCommand Command { get; set; }
        void GetExtender(out ICfExtender cfExtender);
    }
}
