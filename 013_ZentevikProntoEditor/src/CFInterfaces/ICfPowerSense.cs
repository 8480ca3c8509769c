/*
 * Contract for power-sense settings: an extender port, a PortOn flag and a delay action.
 */
namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfPowerSense : ICfElement
    {
        ExtenderPort ExtenderPort { get; set; }
        bool PortOn { get; set; }
        void GetDelayAction(out ICfDelayAction cfDelay);
        void SetDelayAction(ICfDelayAction cfDelay);
    }
}
