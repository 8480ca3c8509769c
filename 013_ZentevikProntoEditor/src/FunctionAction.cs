/*
 * An action that sends one function of one device and is registered with both of them. Setting
 * Device or Function moves this action's link from the old target to the new one, rechecks
 * validity and raises FunctionActionChanged. The targets call back through the ILink methods to
 * drop or replace themselves or to report changes. After loading only the ids are known, and
 * ResolveAfterLoad looks up the objects and registers the links. The function's name outlives its
 * removal.
 */
using System;
using System.Collections.Generic;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Sends one function of one device, optionally guarded by a power-sense check. The name of
    /// the function is kept when the function goes away, so that a replacement device can
    /// reconnect the action by name.
    /// </summary>
    public class FunctionAction : Action,
                                  ICfFunctionAction,
                                  ILink<Device, DeviceAttributeChangeEventArgs>,
                                  ILink<Function, ElementEventArgs>
    {
        private Device device;
        /// <summary>
        /// Filled only by loading. ResolveAfterLoad uses it while device is null, and the DeviceId
        /// getter never returns it.
        /// </summary>
        private uint deviceId;
        private Function function;
        private uint functionId;
        /// <summary>
        /// Holds the last function name, which is read whenever function is null.
        /// </summary>
        private string functionName = "";
        private bool usesPowerSense;
        private PowerSense powerSense;

        public event EventHandler<FunctionActionAttributeChangeEventArgs> FunctionActionChanged;

        public FunctionAction(DataManager dataManager, uint id) : base(dataManager, id)
        {
        }

        public override ActionType Type
        {
            get { return ActionType.Function; }
        }

        public override ElementType ElementType
        {
            get { return ElementType.FunctionAction; }
        }

        #region Attributes

        public Device Device
        {
            get { return device; }
            set
            {
                if (device == value)
                {
                    return;
                }
                // The old device drops this action before the new one registers it, so no device
                // keeps a link from an action that has moved on.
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
                OnFunctionActionChanged(this, new FunctionActionAttributeChangeEventArgs(FunctionActionAttributeChangeEventArgs.ChangeFlags.Device));
            }
        }

        public uint DeviceId
        {
            // Returns 0 when there is no device or it is deleted, and never the loaded deviceId,
            // so a value set here reads back differently until ResolveAfterLoad.
            get { return (device != null && !device.Deleted) ? device.Id : 0; }
            set { deviceId = value; }
        }

        public Function Function
        {
            get { return function; }
            set
            {
                if (function == value)
                {
                    return;
                }
                if (function != null)
                {
                    function.RemoveReference(this);
                }
                function = value;
                if (function != null)
                {
                    function.AddReference(this);
                    // Setting null does not clear functionName, so the last name stays.
                    functionName = function.Name;
                }
                CheckAndSetState();
                OnFunctionActionChanged(this, new FunctionActionAttributeChangeEventArgs(FunctionActionAttributeChangeEventArgs.ChangeFlags.Function));
            }
        }

        public uint FunctionId
        {
            get { return (function != null && !function.Deleted) ? function.Id : 0; }
            set { functionId = value; }
        }

        /// <summary>
        /// The name of the last function this action was set to.
        /// </summary>
        public string FunctionName
        {
            // The current name of a set function wins, so a rename shows here without an update;
            // the stored name is used only while no function is set.
            get { return function != null ? function.Name : functionName; }
            // Null is stored as an empty string.
            set { functionName = value ?? ""; }
        }

        public string LastValidFunctionName
        {
            get { return FunctionName; }
            set { FunctionName = value; }
        }

        public bool UsesPowerSense
        {
            get { return usesPowerSense; }
            set
            {
                if (usesPowerSense == value)
                {
                    return;
                }
                usesPowerSense = value;
                // Turning power sense on creates a PowerSense only when none exists and a data
                // manager is present. Turning it off keeps the object, so turning it on again
                // reuses it.
                if (usesPowerSense && powerSense == null && dataManager != null)
                {
                    PowerSense = dataManager.CreatePowerSense();
                }
                OnFunctionActionChanged(this, new FunctionActionAttributeChangeEventArgs(FunctionActionAttributeChangeEventArgs.ChangeFlags.UsesPowerSense));
            }
        }

        public PowerSense PowerSense
        {
            get { return powerSense; }
            set
            {
                // This setter neither compares nor notifies; it only makes this action the parent,
                // and null is accepted.
                powerSense = value;
                if (powerSense != null)
                {
                    powerSense.Parent = this;
                }
            }
        }

        public void GetPowerSense(out ICfPowerSense cfPowerSense)
        {
            cfPowerSense = powerSense;
        }

        public void SetPowerSense(ICfPowerSense cfPowerSense)
        {
            // An object that is not a PowerSense becomes null through the as cast.
            PowerSense = cfPowerSense as PowerSense;
        }

        public void GetDevice(out ICfDevice cfDevice)
        {
            cfDevice = device;
        }

        public void GetFunction(out ICfFunction cfFunction)
        {
            cfFunction = function;
        }

        #endregion

        #region Notification

        protected virtual void OnFunctionActionChanged(object sender, FunctionActionAttributeChangeEventArgs e)
        {
            if (notificationsEnabled && FunctionActionChanged != null)
            {
                FunctionActionChanged(sender, e);
            }
        }

        public virtual void Notify(FunctionActionAttributeChangeEventArgs args)
        {
            // Like Function.Notify, this leaves notifications switched on for later changes.
            notificationsEnabled = true;
            OnFunctionActionChanged(this, args);
        }

        /// <summary>
        /// A power-sense change is shown to listeners as a change of the power-sense use.
        /// </summary>
        public virtual void Notify(PowerSenseAttributeChangeEventArgs args)
        {
            // A change inside the power sense reaches listeners as a UsesPowerSense change with
            // the original initiator; the flags in args are not passed on.
            FunctionActionAttributeChangeEventArgs e = new FunctionActionAttributeChangeEventArgs(FunctionActionAttributeChangeEventArgs.ChangeFlags.UsesPowerSense);
            e.Initiator = args.Initiator;
            Notify(e);
        }

        #endregion

        #region Validity

        /// <summary>
        /// The first problem in the order device, function, power sense; null when there is none.
        /// </summary>
        private string FindProblem()
        {
            // Returns a resource key, not text: ValidityReason looks the key up, while Valid only
            // tests it for null.
            if (device == null)
            {
                return "Warning_Function_DeviceNotSet";
            }
            if (device.Deleted || device.Removed)
            {
                return "Warning_Function_DeviceNotAvailable";
            }
            if (!device.Valid)
            {
                return "Warning_Function_DeviceNotValid";
            }
            if (function == null)
            {
                return "Warning_Function_FunctionNotSet";
            }
            if (function.Deleted || function.Removed)
            {
                return "Warning_Function_FunctionNotAvailable";
            }
            if (!function.Valid)
            {
                return "Warning_Function_FunctionNotValid";
            }
            // Power sense counts as broken when it is on and either missing or attached to an
            // extender port whose type is not PowerSense.
            if (usesPowerSense && (powerSense == null || powerSense.ExtenderPort.Type != PortType.PowerSense))
            {
                return "Warning_Function_PowerSenseNotValid";
            }
            return null;
        }

        public override bool Valid
        {
            get { return base.Valid && FindProblem() == null; }
        }

        public override string ValidityReason
        {
            get
            {
                string reason = base.ValidityReason;
                if (reason.Length > 0)
                {
                    return reason;
                }
                string problem = FindProblem();
                if (problem != null)
                {
                    return Program.RM.GetString(problem);
                }
                // Reached only when FindProblem found nothing, so function is set here and its own
                // reason is shown, which may be a My Database difference or empty.
                return function.ValidityReason;
            }
        }

        protected override ElementEventArgs CheckAndSetState()
        {
            ElementEventArgs args = base.CheckAndSetState();
            // The validity flag is added whatever the base reported, before the state is
            // propagated.
            args.WhatChanged |= ElementEventArgs.ChangeFlags.ValidityChange;
            PropagateState(args);
            return args;
        }

        #endregion

        #region ILink members

        public bool IsTargetExternal()
        {
            // A target counts as external when it belongs to another DataManager, as for a copy
            // that still points into the project it came from.
            return (device != null && device.DataManager != dataManager) ||
                   (function != null && function.DataManager != dataManager);
        }

        public void DropReference(Device target)
        {
            if (device == target)
            {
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

        public void OnTargetAttributeChange(DeviceAttributeChangeEventArgs args)
        {
            // Any device attribute change reaches listeners as a Device change; validity is not
            // rechecked here.
            OnFunctionActionChanged(this, new FunctionActionAttributeChangeEventArgs(FunctionActionAttributeChangeEventArgs.ChangeFlags.Device));
        }

        /// <summary>
        /// The function goes away, but its name stays for a later reconnection.
        /// </summary>
        public void DropReference(Function target)
        {
            if (function == target)
            {
                // Function = null leaves functionName as it was stored when the function was set,
                // which can be stale after a rename, so the current name is saved and written
                // back.
                string keptName = function.Name;
                Function = null;
                functionName = keptName;
            }
        }

        public void ReplaceTarget(Function original, Function replacement)
        {
            if (function == original)
            {
                Function = replacement;
            }
        }

        public void OnTargetAttributeChange(ElementEventArgs args)
        {
            // Attribute changes and validity changes of the function both recheck this action's
            // state.
            CheckAndSetState();
        }

        public void OnTargetValidityChange(ElementEventArgs args)
        {
            CheckAndSetState();
        }

        #endregion

        #region Element

        public override void ResolveAfterLoad()
        {
            // Fields are set directly, not through the properties, so loading raises no
            // FunctionActionChanged and does not call CheckAndSetState here.
            if (device == null && deviceId != 0)
            {
                device = dataManager.LookupDevice(deviceId);
                if (device != null)
                {
                    device.AddReference(this);
                }
            }
            // A failed lookup leaves function null, so the action reports FunctionNotSet;
            // functionId keeps the loaded value.
            if (function == null && functionId != 0)
            {
                function = dataManager.LookupFunction(functionId);
                if (function != null)
                {
                    function.AddReference(this);
                    functionName = function.Name;
                }
            }
            if (powerSense != null)
            {
                powerSense.Parent = this;
                powerSense.ResolveAfterLoad();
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
                return null;
            }
            // The copy points at the same device and function, which are not copied, so in another
            // DataManager its links stay external until SubstituteLinks or ClearExternalLinks
            // runs.
            FunctionAction copy = usedatamanager.CreateFunctionAction();
            copy.Device = device;
            copy.Function = function;
            // Written after Function, which has already taken the name from the function, so a
            // stored name is kept even when function is null.
            copy.functionName = functionName;
            // Turning this on may create a fresh PowerSense on the copy; a source PowerSense then
            // replaces it with a copy of its own.
            copy.UsesPowerSense = usesPowerSense;
            if (powerSense != null)
            {
                copy.PowerSense = powerSense.CreateCopy(usedatamanager) as PowerSense;
            }
            if (substitutiontable != null)
            {
                // Dictionary.Add throws if this action is already a key, so an action can be
                // copied only once per table.
                substitutiontable.Add(this, copy);
            }
            return copy;
        }

        public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
        {
            // Only targets that appear as keys in the table are swapped; the others stay as they
            // are.
            if (device != null && substitutiontable.ContainsKey(device))
            {
                Device = substitutiontable[device] as Device;
            }
            if (function != null && substitutiontable.ContainsKey(function))
            {
                Function = substitutiontable[function] as Function;
            }
        }

        public override void ClearExternalLinks()
        {
            if (device != null && device.DataManager != dataManager)
            {
                Device = null;
            }
            if (function != null && function.DataManager != dataManager)
            {
                // DropReference is used for the function so that its name is kept, while the
                // device is simply cleared.
                DropReference(function);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // References are removed only when disposing is true and the action is not yet
            // disposed.
            if (!disposed && disposing)
            {
                if (device != null)
                {
                    device.RemoveReference(this);
                }
                if (function != null)
                {
                    function.RemoveReference(this);
                }
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
