/*
 * Contract for the central store that turns numeric element ids into typed interfaces, with one
 * lookup per element kind: images, extenders, devices, functions, delays, each kind of activity,
 * macros, pages, actions, items, keys, action lists and power-sense settings. Callers that hold
 * only an id, such as an action's DeviceId, come here to get the object. GetDevice also has an
 * overload that matches on brand, device type, model and control type instead of an id, and whole
 * lists come back through out parameters.
 */
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfDataManager {
        //Read
        ICfImageElement GetImageElement(uint id);
        ICfExtender GetExtender(uint id);
        ICfDevice GetDevice(uint id);
        ICfDevice GetDevice(string brand, string deviceType, string model, DeviceControlType controlType);
        ICfSerialFunction GetSerialFunction(uint id);
        /// <summary>
        /// The two GetAndAdd methods take a device plus a command or IR code and return a function,
        /// which the implementation may add to the store.
        /// </summary>
        ICfSerialFunction GetAndAddSerialFunction(ICfDevice device, string command);
        ICfIrFunction GetIrFunction(uint id);
        ICfIrFunction GetAndAddIrFunction(ICfDevice device, string irCode, bool protectedCode);

        /// <summary>
        /// A device delay is looked up by its id together with a DelayType, not by id alone.
        /// </summary>
        ICfDeviceDelay GetDeviceDelay(uint id, DelayType delayType);

        ICfActivity GetActivity(uint id);
        ICfSystemActivity GetSystemActivity(uint id);
        ICfHomeActivity GetHomeActivity(uint id);
        ICfLutronLightingActivity GetLutronLightingActivity(uint id);
        ICfEscientServerActivity GetEscientServerActivity(uint id);
        ICfIMergeServerActivity GetIMergeServerActivity(uint id);
        ICfWindowsMediaCenterActivity GetWindowsMediaCenterActivity(uint id);
        ICFMacroActivity GetReusableMacrosActivity(uint id);
        ICfSpecialPagesActivity GetSpecialPagesActivity(uint id);
        
        ICFMacroCategory GetReusableMacroCategory(uint id);
        ICFMacro GetMacro(uint id);

        ICfPage GetPage(uint id);
        ICfOverlayPage GetOverlayPage(uint id);

        ICfFunctionAction GetFunctionAction(uint id);
        ICfDelayAction GetDelayAction(uint id);
        ICfJumpAction GetJumpAction(uint id);
        ICfSoundAction GetSoundAction(uint id);
        ICfScriptInclude GetScriptInclude(uint id);
        ICfRelayAction GetRelayAction(uint id);
        ICfChannelMacroAction GetChannelMacroAction(uint id);
        ICfMacroAction GetMacroAction(uint id);

        ICfButtonItem GetButtonItem(uint id);
        ICfPanelItem GetPanelItem(uint id);
        ICfSystemItem GetSystemItem(uint id);
        ICfGroupItem GetGroupItem(uint id);

        ICfHardKey GetHardKey(uint id);
        ICfFirmKey GetFirmKey(uint id);
        ICfRotaryKey GetRotaryKey(uint id);
        ICfActionList GetActionList(uint id);
        ICfPowerSense GetPowerSense(uint id);
        ICfOverlayAction GetOverlayAction(uint id);

        void GetActivities(out Collection<ICfActivity> cfActivities);
        void GetImages(out Collection<ICfImageElement> cfImages);
        void GetDevices(out Collection<ICfDevice> cfDevices);
        void GetExtenders(out Collection<ICfExtender> cfExtenders);
        
        /// <summary>
        /// Free-text comments kept with the data set.
        /// </summary>
        string UserComments { get; set; }
    }
}
