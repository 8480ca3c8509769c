/*
 * Contract for an action that carries a single unsigned Delay value.
 */
namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfDelayAction : ICfAction
    {
        uint Delay { get; set; }
    }
}
