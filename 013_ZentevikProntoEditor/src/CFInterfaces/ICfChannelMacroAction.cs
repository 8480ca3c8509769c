/*
 * Contract for a channel macro action tied to a device id: a channel string, start and end
 * function actions, a delay action and a collection of digit function actions. Each part is read
 * through an out parameter and set on its own, and GetValid is a method alongside the inherited
 * Valid property.
 */
namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfChannelMacroAction : ICfAction
    {
        string Channel { get; set; }
        uint DeviceId { get; set; }

        void GetStartFunctionAction(out ICfFunctionAction cfFunction);
        void SetStartFunctionAction(ICfFunctionAction cfFunction);
        void GetEndFunctionAction(out ICfFunctionAction cfFunction);
        void SetEndFunctionAction(ICfFunctionAction cfFunction);
        void GetDelayAction(out ICfDelayAction cfDelay);
        void SetDelayAction(ICfDelayAction cfDelay);       
        void GetDigitFunctionActions(out System.Collections.ObjectModel.Collection<ICfFunctionAction> cfFunctions);
        bool GetValid();
    }
}
