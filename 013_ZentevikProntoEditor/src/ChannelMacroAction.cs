/*
 * Models a channel macro: a channel string that is sent to a device as one function action per
 * character, each found by name among the device's functions. The digits are framed by optional
 * start and end function actions and carry a delay action. The macro keeps a reference on its
 * device and re-checks its validity when the channel, the device, or the device's attributes or
 * function list change. Attribute changes are reported through ChannelMacroChanged. After loading,
 * ResolveAfterLoad turns the stored device id into a device and re-parents the child actions.
 * CreateCopy and SubstituteLinks carry the device and child actions into a copy made by a given
 * data manager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Sends a channel number to a device: an optional start function, one function per digit of
    /// the channel (the device function named after the digit), an optional end function, with a
    /// delay between the steps.
    /// </summary>
    public class ChannelMacroAction : Action,
                                      ICfChannelMacroAction,
                                      ILink<Device, DeviceAttributeChangeEventArgs>
    {
        /// <summary>
        /// Always trimmed and never null. An empty string means no channel, which FindProblem
        /// reports before anything else.
        /// </summary>
        private string channel = "";
        private Device device;
        /// <summary>
        /// Device id read at load time and used only by ResolveAfterLoad. The DeviceId getter does
        /// not return it; it returns the linked device's id.
        /// </summary>
        private uint deviceId;
        private FunctionAction startFunctionAction;
        private FunctionAction endFunctionAction;
        private DelayAction delayAction;

        public event EventHandler<ChannelMacroAttributeChangeEventArgs> ChannelMacroChanged;

        public ChannelMacroAction(DataManager dataManager, uint id) : base(dataManager, id)
        {
            // Without a data manager no delay action is created, so DelayAction starts null.
            if (dataManager != null)
            {
                delayAction = dataManager.CreateDelayAction();
                delayAction.Parent = this;
            }
        }

        public override ActionType Type
        {
            get { return ActionType.ChannelMacro; }
        }

        public override ElementType ElementType
        {
            get { return ElementType.ChannelMacroAction; }
        }

        #region Attributes

        public string Channel
        {
            get { return channel; }
            set
            {
                // Null becomes empty and surrounding spaces are trimmed. So " 12 " after "12"
                // counts as no change and raises no event.
                if (value == null)
                {
                    value = "";
                }
                value = value.Trim();
                if (channel == value)
                {
                    return;
                }
                channel = value;
                CheckAndSetState();
                OnChannelMacroChanged(this, new ChannelMacroAttributeChangeEventArgs(ChannelMacroAttributeChangeEventArgs.ChangeFlags.Channel));
            }
        }

        public Device Device
        {
            get { return device; }
            set
            {
                if (device == value)
                {
                    return;
                }
                // The old device's reference is removed before the new device's is added, so only
                // the linked device holds a reference from this macro.
                if (device != null)
                {
                    device.RemoveReference(this);
                }
                device = value;
                if (device != null)
                {
                    device.AddReference(this);
                }
                CheckAndSetState();
                OnChannelMacroChanged(this, new ChannelMacroAttributeChangeEventArgs(ChannelMacroAttributeChangeEventArgs.ChangeFlags.Device));
            }
        }

        public uint DeviceId
        {
            // Returns 0 when no device is linked or it is deleted, even if a nonzero id was
            // loaded.
            get { return (device != null && !device.Deleted) ? device.Id : 0; }
            set { deviceId = value; }
        }

        public FunctionAction StartFunctionAction
        {
            get { return startFunctionAction; }
            set
            {
                // Unlike Channel and Device, these setters raise their event even when the value
                // is unchanged, and they set Parent to this macro.
                startFunctionAction = value;
                if (startFunctionAction != null)
                {
                    startFunctionAction.Parent = this;
                }
                OnChannelMacroChanged(this, new ChannelMacroAttributeChangeEventArgs(ChannelMacroAttributeChangeEventArgs.ChangeFlags.StartAction));
            }
        }

        public FunctionAction EndFunctionAction
        {
            get { return endFunctionAction; }
            set
            {
                endFunctionAction = value;
                if (endFunctionAction != null)
                {
                    endFunctionAction.Parent = this;
                }
                OnChannelMacroChanged(this, new ChannelMacroAttributeChangeEventArgs(ChannelMacroAttributeChangeEventArgs.ChangeFlags.EndAction));
            }
        }

        public DelayAction DelayAction
        {
            get { return delayAction; }
            set
            {
                delayAction = value;
                if (delayAction != null)
                {
                    delayAction.Parent = this;
                }
                OnChannelMacroChanged(this, new ChannelMacroAttributeChangeEventArgs(ChannelMacroAttributeChangeEventArgs.ChangeFlags.Delay));
            }
        }

        /// <summary>
        /// The device function whose name is the digit (or '.', '-'), or null when the device has
        /// none.
        /// </summary>
        public Function GetDigitFunction(char digit)
        {
            if (device == null)
            {
                return null;
            }
            string digitName = digit.ToString();
            foreach (Function function in device.GetFunctions())
            {
                // Names are trimmed and compared without regard to case, and the first match in
                // the device's function order wins. Example: a function named " 5 " matches the
                // digit '5'.
                if (string.Compare(function.Name.Trim(), digitName, true) == 0)
                {
                    return function;
                }
            }
            return null;
        }

        public void GetStartFunctionAction(out ICfFunctionAction cfFunction)
        {
            cfFunction = startFunctionAction;
        }

        public void SetStartFunctionAction(ICfFunctionAction cfFunction)
        {
            StartFunctionAction = cfFunction as FunctionAction;
        }

        public void GetEndFunctionAction(out ICfFunctionAction cfFunction)
        {
            cfFunction = endFunctionAction;
        }

        public void SetEndFunctionAction(ICfFunctionAction cfFunction)
        {
            EndFunctionAction = cfFunction as FunctionAction;
        }

        public void GetDelayAction(out ICfDelayAction cfDelay)
        {
            cfDelay = delayAction;
        }

        public void SetDelayAction(ICfDelayAction cfDelay)
        {
            DelayAction = cfDelay as DelayAction;
        }

        /// <summary>
        /// Builds one function action per character of the channel from the device's digit
        /// functions. The actions are new and belong to the caller.
        /// </summary>
        public void GetDigitFunctionActions(out Collection<ICfFunctionAction> cfFunctions)
        {
            cfFunctions = new Collection<ICfFunctionAction>();
            // Without a device or data manager the result is an empty collection.
            if (device == null || dataManager == null)
            {
                return;
            }
            foreach (char digit in channel)
            {
                Function function = GetDigitFunction(digit);
                if (function == null)
                {
                    // Characters without a matching function are skipped, so the list can be
                    // shorter than the channel. Example: channel "12a" on a device with functions
                    // "1" and "2" gives two actions.
                    continue;
                }
                // Each digit action is made with this macro's own Id and linked to the same device
                // and the found function.
                FunctionAction digitAction = new FunctionAction(dataManager, Id);
                digitAction.Device = device;
                digitAction.Function = function;
                digitAction.Parent = this;
                cfFunctions.Add(digitAction);
            }
        }

        public bool GetValid()
        {
            return Valid;
        }

        #endregion

        #region Notification

        protected virtual void OnChannelMacroChanged(object sender, ChannelMacroAttributeChangeEventArgs e)
        {
            // Events are raised only while notificationsEnabled is set and a handler is attached.
            if (notificationsEnabled && ChannelMacroChanged != null)
            {
                ChannelMacroChanged(sender, e);
            }
        }

        public virtual void Notify(ChannelMacroAttributeChangeEventArgs args)
        {
            // Turns notifications back on and re-checks validity before raising the given event.
            notificationsEnabled = true;
            CheckAndSetState();
            OnChannelMacroChanged(this, args);
        }

        #endregion

        #region Validity

        /// <summary>
        /// The first problem in the order channel, device, start and end functions, digits; null
        /// when there is none.
        /// </summary>
        private string FindProblem()
        {
            // The returned values are resource keys; ValidityReason turns them into text. Checks
            // run from the channel outward, and the first failing check wins.
            if (channel.Length == 0)
            {
                return "Warning_Channel_ChannelNumberEmpty";
            }
            if (device == null)
            {
                return "Warning_Channel_DeviceNotSet";
            }
            if (device.Deleted || device.Removed)
            {
                return "Warning_Channel_DeviceNotAvailable";
            }
            if (!device.Valid)
            {
                return "Warning_Channel_DeviceNotValid";
            }
            if (startFunctionAction != null)
            {
                // A start action with no function or a deleted function counts as unavailable,
                // which is checked before the function's own validity.
                if (startFunctionAction.Function == null || startFunctionAction.Function.Deleted)
                {
                    return "Warning_Channel_StartFunctionNotAvailable";
                }
                if (!startFunctionAction.Function.Valid)
                {
                    return "Warning_Channel_StartFunctionInvalid";
                }
            }
            if (endFunctionAction != null)
            {
                if (endFunctionAction.Function == null || endFunctionAction.Function.Deleted)
                {
                    return "Warning_Channel_EndFunctionNotAvailable";
                }
                if (!endFunctionAction.Function.Valid)
                {
                    return "Warning_Channel_EndFunctionInvalid";
                }
            }
            // Digits are checked last, in channel order, and each character's first problem is
            // returned at once. Example: in "1x" with an invalid function "1", the result is
            // DigitFunctionInvalid, even though 'x' has no function.
            foreach (char digit in channel)
            {
                Function function = GetDigitFunction(digit);
                if (function == null)
                {
                    return "Warning_Channel_DigitFunctionNotAvailable";
                }
                if (!function.Valid)
                {
                    return "Warning_Channel_DigitFunctionInvalid";
                }
            }
            return null;
        }

        public override bool Valid
        {
            // Valid and ValidityReason each run FindProblem, which scans the device's functions
            // once for every character of the channel.
            get { return base.Valid && FindProblem() == null; }
        }

        public override string ValidityReason
        {
            get
            {
                string reason = base.ValidityReason;
                // A reason from the base class takes precedence over this macro's own problems.
                if (reason.Length > 0)
                {
                    return reason;
                }
                string problem = FindProblem();
                return problem == null ? "" : Program.RM.GetString(problem);
            }
        }

        protected override ElementEventArgs CheckAndSetState()
        {
            ElementEventArgs args = base.CheckAndSetState();
            // Always flags a validity change, whether or not validity actually moved, before
            // PropagateState is called.
            args.WhatChanged |= ElementEventArgs.ChangeFlags.ValidityChange;
            PropagateState(args);
            return args;
        }

        #endregion

        #region ILink<Device, DeviceAttributeChangeEventArgs>

        public bool IsTargetExternal()
        {
            // The device counts as external when it belongs to a data manager other than this
            // macro's.
            return device != null && device.DataManager != dataManager;
        }

        public void DropReference(Device target)
        {
            if (device == target)
            {
                // Goes through the property so the reference is released, validity is re-checked
                // and a Device event is raised.
                Device = null;
            }
        }

        public void ReplaceTarget(Device original, Device replacement)
        {
            if (device == original)
            {
                Device = replacement;
            }
        }

        public void OnTargetValidityChange(ElementEventArgs args)
        {
            CheckAndSetState();
        }

        public void OnTargetAttributeChange(DeviceAttributeChangeEventArgs args)
        {
            // Any attribute change on the device is re-sent as a Device change of this macro.
            CheckAndSetState();
            OnChannelMacroChanged(this, new ChannelMacroAttributeChangeEventArgs(ChannelMacroAttributeChangeEventArgs.ChangeFlags.Device));
        }

        /// <summary>
        /// The device's function list changed, so the digits may now be found or missing.
        /// </summary>
        public void OnTargetAttributeChange(FunctionListChangeEventArgs args)
        {
            CheckAndSetState();
        }

        #endregion

        #region Element

        public override void ResolveAfterLoad()
        {
            // Runs only when no device is linked yet and a nonzero id was loaded. An id that is
            // not found leaves the device null. Setting the field directly raises no change event.
            if (device == null && deviceId != 0)
            {
                device = dataManager.LookupDevice(deviceId);
                if (device != null)
                {
                    device.AddReference(this);
                }
            }
            if (startFunctionAction != null)
            {
                // Each child action is re-parented before it resolves, and the base class resolves
                // last.
                startFunctionAction.Parent = this;
                startFunctionAction.ResolveAfterLoad();
            }
            if (endFunctionAction != null)
            {
                endFunctionAction.Parent = this;
                endFunctionAction.ResolveAfterLoad();
            }
            if (delayAction != null)
            {
                delayAction.Parent = this;
                delayAction.ResolveAfterLoad();
            }
            base.ResolveAfterLoad();
        }

        public override Element CreateCopy(DataManager usedatamanager)
        {
            return CreateCopy(usedatamanager, null);
        }

        public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
        {
            if (usedatamanager == null)
            {
                // A null data manager gives a null copy instead of an exception.
                return null;
            }
            ChannelMacroAction copy = usedatamanager.CreateChannelMacroAction();
            copy.Channel = channel;
            // The copy links the same device and takes its own reference. SubstituteLinks can
            // later swap the device for its copy.
            copy.Device = device;
            if (startFunctionAction != null)
            {
                copy.StartFunctionAction = startFunctionAction.CreateCopy(usedatamanager, substitutiontable) as FunctionAction;
            }
            if (endFunctionAction != null)
            {
                copy.EndFunctionAction = endFunctionAction.CreateCopy(usedatamanager, substitutiontable) as FunctionAction;
            }
            if (delayAction != null)
            {
                // The copy's delay action comes from the data manager; only the delay value is
                // copied across.
                copy.DelayAction.Delay = delayAction.Delay;
            }
            if (substitutiontable != null)
            {
                // Records original to copy for later link substitution. Dictionary.Add throws if
                // the same original is added twice.
                substitutiontable.Add(this, copy);
            }
            return copy;
        }

        public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
        {
            // The device is replaced only when the table holds a copy of it; otherwise the
            // original link is kept.
            if (device != null && substitutiontable.ContainsKey(device))
            {
                Device = substitutiontable[device] as Device;
            }
            if (startFunctionAction != null)
            {
                startFunctionAction.SubstituteLinks(substitutiontable);
            }
            if (endFunctionAction != null)
            {
                endFunctionAction.SubstituteLinks(substitutiontable);
            }
        }

        public override void ClearExternalLinks()
        {
            // A device from another data manager is cleared through the property, releasing its
            // reference. The child actions clear their own links.
            if (IsTargetExternal())
            {
                Device = null;
            }
            if (startFunctionAction != null)
            {
                startFunctionAction.ClearExternalLinks();
            }
            if (endFunctionAction != null)
            {
                endFunctionAction.ClearExternalLinks();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The device reference is released only when disposing explicitly and only on the
            // first call.
            if (!disposed && disposing && device != null)
            {
                device.RemoveReference(this);
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
