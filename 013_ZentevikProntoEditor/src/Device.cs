/*
 * Models one controllable device in the editor's data model. It holds descriptive text attributes,
 * an ordered function list that supports soft delete and restore, delays keyed by type, and one
 * outbound reference to an Extender. Elements that target the device register in links and are
 * told of attribute and validity changes, while the device registers itself with its extender and
 * re-checks its own state when that extender changes. Validity is kept as DeviceStateFlags in
 * devicestate, and database sync differences are kept apart in outofsyncreason. After loading,
 * ResolveAfterLoad must run to bind the extender from its stored id and prune functions and
 * delays; the public events stay silent until a Notify call sets dfinalized.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// The class plays two roles: as ITarget it is pointed at by inbound links held in links, and
    /// as ILink it points outward at one Extender, so the two groups of interface members work in
    /// opposite directions.
    /// </summary>
    public class Device : 
        Element, 
        CFInterfaces.ICfDevice, 
        DbInterfaces.IDbDevice, 
        ILink<Extender, ExtenderAttributeChangeEventArgs>,
        ITarget<Device, DeviceAttributeChangeEventArgs>
    {
        #region Events

        /// <summary>
        /// Raised after a function is inserted, soft-deleted, restored or removed; the args carry
        /// the visible index, which skips soft-deleted functions, not the raw position in
        /// functions.
        /// </summary>
        public event System.EventHandler<FunctionListChangeEventArgs> FunctionListChanged;
        /// <summary>
        /// Each of the three raisers checks dfinalized first, and the Notify overloads set that
        /// flag, so changes made while a device is still being built or loaded raise no public
        /// events.
        /// </summary>
        protected virtual void OnFunctionListChanged(object sender, FunctionListChangeEventArgs e)
        {
            if (dfinalized && FunctionListChanged != null)
            {
                FunctionListChanged(sender, e);
            }
        }

        public event System.EventHandler<DeviceDelayListChangeEventArgs> DeviceDelayListChanged;
        protected virtual void OnDeviceDelayListChanged(object sender, DeviceDelayListChangeEventArgs e)
        {
            if (dfinalized && DeviceDelayListChanged != null)
            {
                DeviceDelayListChanged(sender, e);
            }
        }

        public event System.EventHandler<DeviceAttributeChangeEventArgs> DeviceAttributeChanged;
        protected virtual void OnDeviceAttributeChanged(object sender, DeviceAttributeChangeEventArgs e)
        {
            if (dfinalized && DeviceAttributeChanged != null)
            {
                DeviceAttributeChanged(sender, e);
            }
        }

        /// <summary>
        /// Builds a map from every function of original, soft-deleted ones included, to a function
        /// of replacement with the same name or a known alias, or to null when neither matches.
        /// Both devices are only read.
        /// </summary>
        public static Dictionary<Function, Function> GetEquivalentFunctions(Device 
            original, Device replacement)
        {
            Dictionary<Function, Function> equivalents = 
                new Dictionary<Function, Function>();

            Collection<Function> allOriginalFunctions = 
                original.GetFunctionsIncludingDeleted();
            Collection<Function> allReplacementFunctions = 
                replacement.GetFunctionsIncludingDeleted();

            int replacementcount = allReplacementFunctions.Count;
            bool foundreplacement;
            int ri;
            // For each original function the direct name match is tried first, then the alias
            // list, and null is stored as a last resort, so every original function ends up as a
            // key.
            foreach (Function oldfunc in allOriginalFunctions)
            {

                foundreplacement = false;

                for (ri = 0; ri < replacementcount; ri++)
                {
                    // The comparison ignores case, so "Power" on the original matches "POWER" on
                    // the replacement; the first such replacement in list order wins and the
                    // search stops.
                    if (string.Compare(oldfunc.Name, allReplacementFunctions[ri].Name, true) == 0)
                    {
                        equivalents.Add(oldfunc, allReplacementFunctions[ri]);
                        foundreplacement = true;
                        break;
                    }
                }

                if (!foundreplacement)
                {
                    // The alias list comes from DatabaseSyncManager for the old name. Aliases are
                    // tried in list order, each against every replacement function, and the first
                    // alias that hits decides the match.
                    Collection<string> FunctionAliasList =
                        DatabaseSyncManager.GetFunctionAlias(oldfunc.Name);

                    int FunctionAliasListCount = FunctionAliasList.Count;
                    int i;
                    int ii;
                    for (i = 0; i < FunctionAliasListCount; i++)
                    {
                        for (ii = 0; ii < replacementcount; ii++)
                        {
                            if (string.Compare(FunctionAliasList[i], allReplacementFunctions[ii].Name, true) == 0)
                            {
                                equivalents.Add(oldfunc, allReplacementFunctions[ii]);
                                foundreplacement = true;
                                break;
                            }
                        }
                        // Leaves the alias loop as soon as the inner loop found a match, so later
                        // aliases cannot add a second entry for the same key.
                        if (foundreplacement) { break; }
                    }
                    FunctionAliasList.Clear(); FunctionAliasList = null;
                }

                if (!foundreplacement)
                {
                    equivalents.Add(oldfunc, null);
                }
            }

            // Both collections were built freshly by GetFunctionsIncludingDeleted, so clearing
            // them leaves the devices' own function lists untouched.
            allOriginalFunctions.Clear(); allOriginalFunctions = null;
            allReplacementFunctions.Clear(); allReplacementFunctions = null;

            return equivalents;
        }

        #endregion

        #region Constructor and Destructor

        /// <summary>
        /// A new device starts as IR-controlled, with no extender, empty function and delay lists
        /// and no inbound links; devicestate starts as EmptyFunctions through its field
        /// initializer, so Valid is false until a function is added or the state is recomputed.
        /// </summary>
        public Device(DataManager dataManager, uint id) : base(dataManager, id) 
        {
            brand = "";
            deviceType = "";
            model = "";
            location = "";
            extender = null;
            functions = new Collection<Function>();
            delays = new Collection<DeviceDelay>();
            links = new Collection<ILink<Device, DeviceAttributeChangeEventArgs>>();
            controlType = DeviceControlType.IR;
            extenderId = 0;
        }

        /// <summary>
        /// Teardown order matters: inbound links are dropped first so no link still points at a
        /// disposed device, then the extender is told to forget this device, then children are
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                try
                {
                    if (disposing)
                    {
                        DropAllLinks();
                        if (extender != null)
                        {
                            extender.RemoveReference(this);
                            extender = null;
                        }
                        int maxcount = functions.Count;
                        // Functions and delays are disposed from the last entry down, so RemoveAt
                        // never shifts an entry that has not yet been visited.
                        for (int i = maxcount - 1; i >= 0; i--)
                        {
                            functions[i].Dispose();
                            functions[i] = null;
                            functions.RemoveAt(i);
                        }
                        maxcount = delays.Count;
                        for (int i = maxcount - 1; i >= 0; i--)
                        {
                            delays[i].Dispose();
                            delays[i] = null;
                            delays.RemoveAt(i);
                        }
                    }
                }
                finally
                {
                    // Runs even if disposing a link, function or delay throws, so the base cleanup
                    // always happens and disposed is set, which makes any later Dispose call do
                    // nothing.
                    base.Dispose(disposing);
                    disposed = true;
                }
            }
        }

        #endregion

        #region Primitive Properties

        public string Brand
        {
            get
            {
                // An unset brand reads as a localized placeholder from Program.RM, while the field
                // keeps the empty string; CreateCopy reads the field, so the placeholder is never
                // copied as a real brand.
                if (string.IsNullOrEmpty(brand))
                {
                    return Program.RM.GetString("UnknownBrandName");
                }
                return brand;
            }
            set
            {
                // Null and empty both store "". An unchanged value returns before any
                // notification, so setting the same brand twice notifies at most once; otherwise
                // inbound links hear of it first and then DeviceAttributeChanged is raised.
                if (string.IsNullOrEmpty(value)) { value = ""; }
                if (brand == value) { return; }
                brand = value;
                DeviceAttributeChangeEventArgs e =
                    new DeviceAttributeChangeEventArgs(DeviceAttributeChangeEventArgs.ChangeFlags.Brand);
                for (int i = 0; i < links.Count; i++)
                {
                    links[i].OnTargetAttributeChange(e);
                }
                OnDeviceAttributeChanged(this, e);
            }
        }

        /// <summary>
        /// Same pattern as Brand: empty reads as a localized placeholder, and a real change
        /// notifies inbound links and then raises DeviceAttributeChanged.
        /// </summary>
        public string DeviceType
        {
            get
            {
                if (string.IsNullOrEmpty(deviceType))
                {
                    return Program.RM.GetString("UnknownDeviceTypeName");
                }
                return deviceType;
            }
            set
            {
                if (string.IsNullOrEmpty(value)) { value = ""; }
                if (deviceType == value) { return; }
                deviceType = value;
                DeviceAttributeChangeEventArgs e =
                    new DeviceAttributeChangeEventArgs(DeviceAttributeChangeEventArgs.ChangeFlags.DeviceType);
                for (int i = 0; i < links.Count; i++)
                {
                    links[i].OnTargetAttributeChange(e);
                }
                OnDeviceAttributeChanged(this, e);
            }
        }

        /// <summary>
        /// Same pattern as Brand, with its own placeholder resource and ChangeFlags.Model in the
        /// event.
        /// </summary>
        public string Model
        {
            get
            {
                if (string.IsNullOrEmpty(model))
                {
                    return Program.RM.GetString("UnknownModelName");
                }
                return model;
            }
            set
            {
                if (string.IsNullOrEmpty(value)) { value = ""; }
                if (model == value) { return; }
                model = value;
                DeviceAttributeChangeEventArgs e =
                    new DeviceAttributeChangeEventArgs(DeviceAttributeChangeEventArgs.ChangeFlags.Model);
                for (int i = 0; i < links.Count; i++)
                {
                    links[i].OnTargetAttributeChange(e);
                }
                OnDeviceAttributeChanged(this, e);
            }
        }

        /// <summary>
        /// Changing the control type changes which extender and port combinations are valid, so the
        /// setter recomputes state through CheckAndSetState; unlike the text attributes it raises
        /// only DeviceAttributeChanged and does not call the links directly.
        /// </summary>
        public DeviceControlType ControlType
        {
            get
            {
                return controlType;
            }
            set
            {
                if (controlType == value) { return; }
                controlType = value;
                CheckAndSetState();
                DeviceAttributeChangeEventArgs e =
                    new DeviceAttributeChangeEventArgs(DeviceAttributeChangeEventArgs.ChangeFlags.ControlType);
                OnDeviceAttributeChanged(this, e);
            }
        }

        /// <summary>
        /// Unlike Brand, DeviceType and Model, an unset location reads as "" with no placeholder,
        /// which lets DisplayString leave it out.
        /// </summary>
        public string Location
        {
            get
            {
                return location;
            }
            set
            {
                if (string.IsNullOrEmpty(value)) { value = ""; }
                if (location == value) { return; }
                location = value;
                DeviceAttributeChangeEventArgs e =
                    new DeviceAttributeChangeEventArgs(DeviceAttributeChangeEventArgs.ChangeFlags.Location);
                for (int i = 0; i < links.Count; i++)
                {
                    links[i].OnTargetAttributeChange(e);
                }
                OnDeviceAttributeChanged(this, e);
            }
        }

        /// <summary>
        /// The getter reports the live extender's Id, or 0 when there is none or it is deleted; it
        /// never reads extenderId.
        /// </summary>
        public uint ExtenderId
        {
            get
            {
                if ((extender != null) && !extender.Deleted)
                {
                    return extender.Id;
                }
                return 0;
            }
            set
            {
                // Only stores the id for ResolveAfterLoad to look up; it does not change the
                // current extender, raise events or re-check state.
                extenderId = value;
            }
        }

        public ExtenderPort ExtenderPort
        {
            get
            {
                return port;
            }
            set
            {
                // IsSameAs decides equality, so assigning an equal port does nothing; a real
                // change recomputes state because the port type is checked against the control
                // type.
                if (port.IsSameAs(value)) { return; }
                port = value;
                CheckAndSetState();
                DeviceAttributeChangeEventArgs e =
                    new DeviceAttributeChangeEventArgs(DeviceAttributeChangeEventArgs.ChangeFlags.ExtenderPort);
                OnDeviceAttributeChanged(this, e);
            }
        }

        /// <summary>
        /// Port settings do not take part in validity, so a change raises only
        /// DeviceAttributeChanged, with no state check and no direct link calls.
        /// </summary>
        public DevicePortSettings PortSettings
        {
            get
            {
                return serialportSettings;
            }
            set
            {
                if (serialportSettings.IsSameAs(value)) { return; }
                serialportSettings = value;
                DeviceAttributeChangeEventArgs e =
                    new DeviceAttributeChangeEventArgs(DeviceAttributeChangeEventArgs.ChangeFlags.PortSettings);
                OnDeviceAttributeChanged(this, e);
            }
        }

        /// <summary>
        /// Comments are not shown to inbound links: a change raises only DeviceAttributeChanged.
        /// </summary>
        public string Comments
        {
            get
            {
                if (string.IsNullOrEmpty(comments)) { return ""; }
                return comments;
            }
            set
            {
                if (string.IsNullOrEmpty(value)) { value = ""; }
                if (comments == value) { return; }
                comments = value;
                DeviceAttributeChangeEventArgs e =
                    new DeviceAttributeChangeEventArgs(DeviceAttributeChangeEventArgs.ChangeFlags.Comment);
                OnDeviceAttributeChanged(this, e);
            }
        }

        #endregion

        #region ICfDevice Members

        /// <summary>
        /// Returns a new collection holding only the non-null, non-deleted functions in list order.
        /// </summary>
        public void GetFunctions(out Collection<CFInterfaces.ICfFunction> cfFunctions)
        {
            cfFunctions = new Collection<CFInterfaces.ICfFunction>();
            Function curFunction = null;
            for (int i = 0; i < functions.Count; i++)
            {
                curFunction = functions[i];
                if ((curFunction != null) && !curFunction.Deleted)
                {
                    cfFunctions.Add(curFunction as CFInterfaces.ICfFunction);
                }
            }
        }

        /// <summary>
        /// Appends straight to the list: no duplicate check, no Parent assignment, no state change
        /// and no event. Because of the "as" cast, an object that is not a Function is appended as
        /// null, which the reading methods skip.
        /// </summary>
        public void AddFunction(CFInterfaces.ICfFunction function)
        {
            functions.Add(function as Function);
        }

        /// <summary>
        /// Returns a new collection holding only non-null delays that are not marked deleted.
        /// </summary>
        public void GetDelays(out Collection<CFInterfaces.ICfDeviceDelay> cfDelays)
        {
            cfDelays = new Collection<CFInterfaces.ICfDeviceDelay>();
            DeviceDelay curDelay = null;
            for (int i = 0; i < delays.Count; i++)
            {
                curDelay = delays[i];
                if ((curDelay != null) && !curDelay.Deleted)
                {
                    cfDelays.Add(curDelay as CFInterfaces.ICfDeviceDelay);
                }
            }
        }

        /// <summary>
        /// Appends straight to the delay list with no type check and no event; the "as" cast yields
        /// null for an object that is not a DeviceDelay.
        /// </summary>
        public void AddDelay(CFInterfaces.ICfDeviceDelay delay)
        {
            delays.Add(delay as DeviceDelay);
        }

        /// <summary>
        /// A deleted extender is reported as null, the same as having none.
        /// </summary>
        public void GetExtender(out CFInterfaces.ICfExtender cfExtender)
        {
            if ((extender != null) && !extender.Deleted)
            {
                cfExtender = extender as CFInterfaces.ICfExtender;
            }
            else
            {
                cfExtender = null;
            }
        }

        #endregion

        #region IDbDevice Members

        /// <summary>
        /// Same filter as the ICfDevice overload: non-null, non-deleted functions in list order.
        /// </summary>
        public void GetFunctions(out Collection<DbInterfaces.IDbFunction> dbFunctions)
        {
            dbFunctions = new Collection<DbInterfaces.IDbFunction>();
            Function curFunction = null;
            for (int i = 0; i < functions.Count; i++)
            {
                curFunction = functions[i];
                if ((curFunction != null) && !curFunction.Deleted)
                {
                    dbFunctions.Add(curFunction as DbInterfaces.IDbFunction);
                }
            }
        }

        /// <summary>
        /// Unlike the ICfFunction overload, this goes through InsertFunction at the end of the
        /// list, so it gets the duplicate check, Parent assignment, state update and event, and it
        /// returns the full index.
        /// </summary>
        public int AddFunction(DbInterfaces.IDbFunction function)
        {
            return AddFunction(function as Function);
        }

        /// <summary>
        /// Returns the stored delay for the type when one exists; otherwise PowerOn defaults to
        /// 1000 and every other type to 10. A stored delay of 0 is returned as 0, not replaced by
        /// the default.
        /// </summary>
        public uint GetDelay(DelayType delayType)
        {
            uint delayval;
            if (GetDelay(delayType, out delayval) != null)
            {
                return delayval;
            }
            switch (delayType)
            {
                case DelayType.PowerOn:
                    return Convert.ToUInt32(1000f);
                case DelayType.General:
                    return 10;
                default:
                    return 10;
            }
        }

        #endregion

        #region Public Methods

        public bool SyncedWithMyDb 
        {
            get
            {
                // True only when no out-of-sync bit is set; this is separate from Valid, which
                // ignores outofsyncreason.
                return outofsyncreason == ReasonForOutOfSync.Valid;
            }
        }

        /// <summary>
        /// Adds reason bits with OR. Notify is called only when the value really changes, so
        /// setting CommentDiffers when it is already set sends nothing.
        /// </summary>
        public void SetReason(ReasonForOutOfSync more)
        {
            ReasonForOutOfSync oldreason = outofsyncreason;
            outofsyncreason |= more;
            if (outofsyncreason != oldreason)
            {
                ElementEventArgs eeargs = new ElementEventArgs(ElementEventArgs.ChangeFlags.NewFlags, this);
                eeargs.Initiator = null;
                Notify(eeargs);
            }
        }

        /// <summary>
        /// Clears the given bits; for example, ResetReason(AllDifferent) clears every defined
        /// reason and SyncedWithMyDb then turns true. Notify runs only on a real change.
        /// </summary>
        public void ResetReason(ReasonForOutOfSync less)
        {
            ReasonForOutOfSync oldreason = outofsyncreason;
            outofsyncreason &= ~less;
            if (outofsyncreason != oldreason)
            {
                ElementEventArgs eeargs = new ElementEventArgs(ElementEventArgs.ChangeFlags.NewFlags, this);
                eeargs.Initiator = null;
                Notify(eeargs);
            }
        }

        #endregion

        #region ILoadable Members

        /// <summary>
        /// Must run once the loaded data manager can resolve ids: it binds the extender from
        /// extenderId, settles the control type from the functions, drops functions of the other
        /// kind, removes duplicate delays and then hands on to the base.
        /// </summary>
        public override void ResolveAfterLoad()
        {
            // The lookup result replaces whatever extender was set; if it finds one, the extender
            // is told to reference this device so later changes reach OnTargetAttributeChange.
            extender = dataManager.LookupExtender(extenderId);
            if (extender != null)
            {
                extender.AddReference(this);
            }

            int maxcount = functions.Count;
            // With at least one function the stored control type is ignored and decided again from
            // the functions; with none it keeps the loaded value.
            if (maxcount > 0)
            {
                controlType = DeviceControlType.Unknown;
            }
            Function curFunction = null;
            int curIndex;
            for (curIndex = 0; curIndex < maxcount; curIndex++)
            {
                curFunction = functions[curIndex];
                // The first function whose type is IR or Serial fixes the control type. For
                // [Other, IR, Serial]: Other is removed while the type is still Unknown, IR sets
                // IR and is kept, Serial is removed, which leaves [IR].
                if (controlType == DeviceControlType.Unknown)
                {
                    if (curFunction.Type == FunctionType.IR)
                    {
                        controlType = DeviceControlType.IR;
                    }
                    else if (curFunction.Type == FunctionType.Serial)
                    {
                        controlType = DeviceControlType.Serial;
                    }
                }
                switch (controlType)
                {
                    case DeviceControlType.IR:
                        if (curFunction.Type == FunctionType.IR)
                        {
                            curFunction.Parent = this;
                            curFunction.ResolveAfterLoad();
                        }
                        else
                        {
                            // After RemoveAt, curIndex and maxcount are both stepped back so the
                            // next pass reads the entry that slid into this slot and the loop
                            // still ends at the new count.
                            curFunction = null;
                            functions.RemoveAt(curIndex);
                            curIndex--;
                            maxcount--;
                        }
                        break;
                    case DeviceControlType.Serial:
                        if (curFunction.Type == FunctionType.Serial)
                        {
                            curFunction.Parent = this;
                            curFunction.ResolveAfterLoad();
                        }
                        else
                        {
                            curFunction = null;
                            functions.RemoveAt(curIndex);
                            curIndex--;
                            maxcount--;
                        }
                        break;
                    case DeviceControlType.Unknown:
                        curFunction = null;
                        functions.RemoveAt(curIndex);
                        curIndex--;
                        maxcount--;
                        break;
                    default:
                        break;
                }
            }
            // If no function could decide the type, all functions were removed along the way and
            // the device falls back to IR.
            if (controlType == DeviceControlType.Unknown)
            {
                controlType = DeviceControlType.IR;
            }

            DeviceDelay curDelay = null;
            // Keeps the first delay of each type. For [General a, PowerOn b, General c]: at index
            // 0, c is disposed and nulled; a and b are resolved; at index 2 the null slot is
            // removed, which leaves [a, b].
            for (int curIndex2 = 0; curIndex2 < delays.Count; curIndex2++)
            {
                curDelay = delays[curIndex2];
                if (curDelay != null)
                {
                    if (curIndex2 < delays.Count)
                    {
                        for (int i = curIndex2 + 1; i < delays.Count; i++)
                        {
                            if ((delays[i] != null) && (curDelay.DelayType == delays[i].DelayType))
                            {
                                delays[i].Dispose();
                                delays[i] = null;
                            }
                        }
                    }
                    // Only General and PowerOn delays are resolved; delays of other types stay in
                    // the list unresolved.
                    switch (curDelay.DelayType)
                    {
                        case DelayType.General:
                        case DelayType.PowerOn:
                            curDelay.ResolveAfterLoad();
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Removes slots nulled by the duplicate pass, and any loaded null, stepping
                    // the index back so the next entry is not skipped.
                    delays.RemoveAt(curIndex2);
                    curIndex2--;
                }
            }
            // The base step runs last, after the device's extender, functions and delays are in
            // place.
            base.ResolveAfterLoad();
        }

        #endregion

        #region IElement Members


        public override ElementType ElementType
        {
            get
            {
                return Editor.ElementType.Device;
            }
        }

        public override string ValidityReason
        {
            get
            {
                // Reasons are checked in a fixed order and only the first is reported: base
                // problems, then extender not set, not available, wrong type, not valid, then port
                // type, empty functions and last the comment difference; "" means nothing to
                // report.
                if (!base.Valid)
                {
                    return base.ValidityReason;
                }
                if (ExtenderNotSet)
                {
                    return GetValidityReason(DeviceStateFlags.ExtenderNotSet);
                }
                if (ExtenderNotAvailable)
                {
                    return GetValidityReason(DeviceStateFlags.ExtenderNotAvailable);
                }
                if (ExtenderTypeIncorrect)
                {
                    return GetValidityReason(DeviceStateFlags.ExtenderTypeIncorrect);
                }
                if (ExtenderNotValid)
                {
                    return GetValidityReason(DeviceStateFlags.ExtenderNotValid);
                }
                if (PortTypeIncorrect)
                {
                    return GetValidityReason(DeviceStateFlags.PortTypeIncorrect);
                }
                if (EmptyFunctions)
                {
                    return GetValidityReason(DeviceStateFlags.EmptyFunctions);
                }
                // CommentDiffers comes from outofsyncreason, so a device can be Valid and still
                // report this reason here.
                if (CommentDiffers)
                {
                    return GetValidityReason(ReasonForOutOfSync.CommentDiffers);
                }
                return "";
            }
        }

        /// <summary>
        /// Maps exactly one flag to its localized warning. A combined value such as
        /// ExtenderTypeIncorrect | PortTypeIncorrect (0x18) matches no case and returns "", which
        /// is why ValidityReason tests the flags one at a time.
        /// </summary>
        protected string GetValidityReason(DeviceStateFlags state)
        {
            switch (state)
            {
                case DeviceStateFlags.ExtenderNotValid:
                    return Program.RM.GetString("Warning_Device_ExtenderNotValid");
                case DeviceStateFlags.ExtenderNotSet:
                    return Program.RM.GetString("Warning_Device_ExtenderNotSet");
                case DeviceStateFlags.ExtenderTypeIncorrect:
                    return Program.RM.GetString("Warning_Device_ExtenderTypeIncorrect");
                case DeviceStateFlags.ExtenderNotAvailable:
                    return Program.RM.GetString("Warning_Device_ExtenderNotAvailable");
                case DeviceStateFlags.PortTypeIncorrect:
                    return Program.RM.GetString("Warning_Device_PortTypeIncorrect");
                case DeviceStateFlags.EmptyFunctions:
                    return Program.RM.GetString("Warning_Device_EmptyFunctions");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Only CommentDiffers has a message; any other value, combined ones included, returns "".
        /// </summary>
        public string GetValidityReason(ReasonForOutOfSync reason)
        {
            switch (reason)
            {
                case ReasonForOutOfSync.CommentDiffers:
                    return Program.RM.GetString("Warning_Device_CommentDiffers");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Valid needs both the base to be valid and devicestate to be None; out-of-sync reasons
        /// play no part.
        /// </summary>
        public override bool Valid
        {
            get
            {
                if (!base.Valid)
                {
                    return false;
                }
                return (devicestate == DeviceStateFlags.None);
            }
        }

        #endregion

        #region InBound Link Management

        /// <summary>
        /// Each problem is one bit so several can hold at once; CheckAndSetState rebuilds the whole
        /// set and SetState/ResetState change single bits.
        /// </summary>
        [Flags]
        protected enum DeviceStateFlags : short
        {
            None = 0x0000,
            ExtenderNotSet = 0x0001,
            ExtenderNotAvailable = 0x0002,
            ExtenderNotValid = 0x0004,
            ExtenderTypeIncorrect = 0x0008,
            PortTypeIncorrect = 0x0010,
            EmptyFunctions = 0x0020
        }

        /// <summary>
        /// Valid (0) means in sync; AllDifferent sets all twelve low bits, so it covers
        /// CommentDiffers as well.
        /// </summary>
        [Flags]
        public enum ReasonForOutOfSync : short
        {
            Valid = 0x0000,
            CommentDiffers = 0x0001,
            AllDifferent = 0x0FFF
        }

        /// <summary>
        /// Starts with EmptyFunctions set, matching the empty function list a new device has.
        /// </summary>
        private DeviceStateFlags devicestate = DeviceStateFlags.EmptyFunctions;

        /// <summary>
        /// Adding a link that is already present does nothing, so each link appears at most once
        /// and receives each notification once.
        /// </summary>
        public void AddReference(ILink<Device, DeviceAttributeChangeEventArgs> 
            link)
        {
            if (!links.Contains(link))
            {
                links.Add(link);
            }
        }

        public void RemoveReference(
            ILink<Device, DeviceAttributeChangeEventArgs> link)
        {
            if (links.Contains(link))
            {
                links.Remove(link);
            }
        }

        /// <summary>
        /// Does not change links itself: it asks the link to drop its reference to this device, and
        /// the entry leaves the list only if that leads back to RemoveReference.
        /// </summary>
        public void DropLink(ILink<Device, DeviceAttributeChangeEventArgs> 
            link)
        {
            if (links.Contains(link))
            {
                link.DropReference(this);
            }
        }

        /// <summary>
        /// The loop re-reads the count after every call and ends only when the list is empty, so it
        /// relies on each DropReference removing that link from links.
        /// </summary>
        public void DropAllLinks()
        {
            int lastindex = links.Count - 1;
            while (lastindex >= 0)
            {
                links[lastindex].DropReference(this);
                lastindex = links.Count - 1;
            }
        }

        /// <summary>
        /// Walks down from the end, re-clamping to the current count after each call. A link that
        /// is not external is skipped and stays in the list.
        /// </summary>
        public void DropExternalLinks()
        {
            int lastindex = links.Count - 1;
            while (lastindex >= 0)
            {
                if (links[lastindex].IsTargetExternal())
                {
                    links[lastindex].DropReference(this);
                }
                // Example: three links, index 2 is external and its drop removes it, leaving two,
                // so the next index is min(1, 1) = 1. If that drop had removed two links, leaving
                // one, the next index would be min(1, 0) = 0.
                lastindex = Math.Min(lastindex - 1, links.Count - 1);
            }
        }

        public int LinkCount
        {
            get
            {
                return links.Count;
            }
        }

        /// <summary>
        /// Returns a new collection of the same links, so callers can iterate it while links are
        /// added to or dropped from the device.
        /// </summary>
        public Collection<ILink<Device, 
            DeviceAttributeChangeEventArgs>> GetLinks()
        {
            Collection<ILink<Device, 
                DeviceAttributeChangeEventArgs>> listLinks =
            new Collection<ILink<Device, DeviceAttributeChangeEventArgs>>();
            foreach (ILink<Device, DeviceAttributeChangeEventArgs> curlink
                in links)
            {
                listLinks.Add(curlink);
            }
            return listLinks;
        }

        /// <summary>
        /// For inbound FunctionAction links that lost their function but still carry a function
        /// name, finds the matching function on replacement by name or alias. It returns the pairs
        /// and does not change any link; unmatched actions are left out of the map, unlike
        /// GetEquivalentFunctions, which maps them to null.
        /// </summary>
        public Dictionary<FunctionAction, Function> 
            ReconnectBrokenLinks(Device replacement)
        {

            Dictionary<FunctionAction, Function> equivalents =
                new Dictionary<FunctionAction, Function>();

            Collection<Function> allReplacementFunctions =
                replacement.GetFunctionsIncludingDeleted();

            int replacementcount = allReplacementFunctions.Count;

            FunctionAction linkfa;
            bool foundreplacement;
            int ri;
            foreach (ILink<Device, DeviceAttributeChangeEventArgs> curlink in
                links)
            {
                if (curlink is FunctionAction)
                {
                    linkfa = curlink as FunctionAction;
                    // Only actions with no bound function and a non-empty FunctionName count as
                    // broken; actions still bound to a function are skipped.
                    if ((linkfa != null) && (linkfa.Function == null) && 
                        !string.IsNullOrEmpty(linkfa.FunctionName))
                    {
                        foundreplacement = false;

                        for (ri = 0; ri < replacementcount; ri++)
                        {
                            if (string.Compare(linkfa.FunctionName, 
                                allReplacementFunctions[ri].Name, 
                                true) == 0)
                            {
                                equivalents.Add(linkfa, allReplacementFunctions[ri]);
                                foundreplacement = true;
                                break;
                            }
                        }

                        // Falls back to the aliases of the stored name, tried in list order
                        // against every replacement function; the first hit wins.
                        if (!foundreplacement)
                        {
                            Collection<string> FunctionAliasList = DatabaseSyncManager.GetFunctionAlias(linkfa.FunctionName);
                            int FunctionAliasListCount = FunctionAliasList.Count;
                            int i;
                            int ii;
                            for (i = 0; i < FunctionAliasListCount; i++)
                            {
                                for (ii = 0; ii < replacementcount; ii++)
                                {
                                    if (string.Compare(FunctionAliasList[i], allReplacementFunctions[ii].Name, true) == 0)
                                    {
                                        equivalents.Add(linkfa, allReplacementFunctions[ii]);
                                        foundreplacement = true;
                                        break;
                                    }
                                }
                                if (foundreplacement) { break; }
                            }
                            FunctionAliasList.Clear(); FunctionAliasList = null;
                        }
                    }
                }
            }
            allReplacementFunctions.Clear(); allReplacementFunctions = null;

            return equivalents;
        }
        #endregion

        #region ILink<T, TEventArgs> Members

        /// <summary>
        /// The extender link is external when the extender belongs to another DataManager than this
        /// device; with no extender nothing is external.
        /// </summary>
        public bool IsTargetExternal()
        {
            if (extender == null)
            {
                return false;
            }
            return (extender.DataManager != dataManager);
        }

        /// <summary>
        /// Goes through the Extender setter, so reference registration, state check and
        /// notifications all run; an extender other than the current one is ignored.
        /// </summary>
        public void ReplaceTarget(Extender original, Extender replacement)
        {
            if (extender == original)
            {
                Extender = replacement;
            }
        }

        /// <summary>
        /// Also goes through the Extender setter, so clearing the link unregisters this device from
        /// the extender and re-checks state.
        /// </summary>
        public void DropReference(Extender target)
        {
            if (extender == target)
            {
                Extender = null;
            }
        }

        #endregion

        #region ITarget<T, TEventArgs> Members

        /// <summary>
        /// Any validity or attribute change of the extender can change this device's flags, so both
        /// callbacks only recompute state.
        /// </summary>
        public void OnTargetValidityChange(ElementEventArgs args)
        {
            CheckAndSetState();
        }

        public void OnTargetAttributeChange(ExtenderAttributeChangeEventArgs args)
        {
            CheckAndSetState();
        }

        #endregion

        #region Outbound Link Management
        /// <summary>
        /// Setting a new extender unregisters this device from the old one, registers it with the
        /// new one, recomputes state, then notifies inbound links and raises
        /// DeviceAttributeChanged; setting the current value again does nothing.
        /// </summary>
        public Extender Extender
        {
            get
            {
                return extender;
            }
            set
            {
                if (extender == value) { return; }
                if (extender != null)
                {
                    extender.RemoveReference(this);
                }
                extender = value;
                if (extender != null)
                {
                    extender.AddReference(this);
                }
                CheckAndSetState();
                DeviceAttributeChangeEventArgs e =
                    new DeviceAttributeChangeEventArgs(DeviceAttributeChangeEventArgs.ChangeFlags.Extender);
                for (int i = 0; i < links.Count; i++)
                {
                    links[i].OnTargetAttributeChange(e);
                }
                OnDeviceAttributeChanged(this, e);
            }
        }

        /// <summary>
        /// Returns a new collection of the visible functions, that is non-null and not
        /// soft-deleted, in list order.
        /// </summary>
        public virtual Collection<Function> GetFunctions()
        {
            Collection<Function> outCollection = new Collection<Function>();
            Function curFunction = null;
            for (int i = 0; i < functions.Count; i++)
            {
                curFunction = functions[i];
                if ((curFunction != null) && !curFunction.Deleted)
                {
                    outCollection.Add(curFunction);
                }
            }
            return outCollection;
        }

        /// <summary>
        /// Counted on every read by scanning the list, skipping null and soft-deleted entries.
        /// </summary>
        public virtual int FunctionCount
        {
            get
            {
                Function curFunction = null;
                int visiblefunctioncount = 0;
                for (int i = 0; i < functions.Count; i++)
                {
                    curFunction = functions[i];
                    if ((curFunction != null) && !curFunction.Deleted)
                    {
                        visiblefunctioncount++;
                    }
                }
                return visiblefunctioncount;
            }
        }

        /// <summary>
        /// Converts a raw position into a visible one by subtracting the deleted functions before
        /// it. For [A, B (deleted), C], IndexOf(C) is 2 - 1 = 1; a null or deleted function gives
        /// -1.
        /// </summary>
        public virtual int IndexOf(Function function)
        {
            if ((function == null) || function.Deleted)
            {
                return -1;
            }
            int fullIndex = functions.IndexOf(function);
            int jumps = 0;
            for (int i = 0; i < fullIndex; i++)
            {
                if (functions[i].Deleted)
                {
                    jumps++;
                }
            }
            return fullIndex - jumps;
        }

        /// <summary>
        /// Includes soft-deleted functions and skips only null slots; the name matching in
        /// GetEquivalentFunctions and ReconnectBrokenLinks uses this, so deleted functions can
        /// still match.
        /// </summary>
        public Collection<Function> GetFunctionsIncludingDeleted()
        {
            Collection<Function> outCollection = new Collection<Function>();
            Function curFunction = null;
            for (int i = 0; i < functions.Count; i++)
            {
                curFunction = functions[i];
                if (curFunction != null)
                {
                    outCollection.Add(curFunction);
                }
            }
            return outCollection;
        }

        /// <summary>
        /// Appends by inserting at the current count, so it shares every rule of InsertFunction.
        /// </summary>
        public int AddFunction(Function function)
        {
            return InsertFunction(functions.Count, function);
        }

        /// <summary>
        /// Inserts a function, makes this device its Parent, clears EmptyFunctions, tells
        /// ChannelMacroAction links and raises FunctionListChanged; returns the function's full
        /// index in functions, soft-deleted entries counted.
        /// </summary>
        public virtual int InsertFunction(int index, Function function)
        {
            if (function == null)
            {
                return -1;
            }
            // A function already in the list is not inserted again; its current full index is
            // returned and no event is raised.
            int findex = functions.IndexOf(function);
            if (findex >= 0)
            {
                return findex;
            }
            // The index is clamped to the raw list: -5 becomes 0 and a value past the end, such as
            // 9 on a list of 4, becomes 4, an append.
            if (index < 0)
            {
                index = 0;
            }
            else if (index > functions.Count)
            {
                index = functions.Count;
            }
            functions.Insert(index, function);
            function.Parent = this;
            int[] indexes = new int[1];
            Function[] affectedItems = new Function[1];
            // The event carries the visible index, computed after insertion and Parent assignment,
            // while the return value is the full index.
            indexes[0] = IndexOf(function);
            affectedItems[0] = function;
            FunctionListChangeEventArgs e =
                new FunctionListChangeEventArgs(ParentEventArgs<Function>.ChangeFlags.Added,
                1, indexes, affectedItems);

            // At least one function now exists, so the empty flag is cleared; ResetState
            // propagates only if the flag was set.
            ResetState(DeviceStateFlags.EmptyFunctions);

            for (int i = 0; i < links.Count; i++)
            {   // don't touch: allowed for all macroactions
                if (links[i] is ChannelMacroAction)
                {
                    (links[i] as ChannelMacroAction).OnTargetAttributeChange(e);
                }
            }
            OnFunctionListChanged(this, e);
            return functions.IndexOf(function);
        }

        /// <summary>
        /// Soft-deletes: the function stays in the list but is marked deleted, so RestoreFunction
        /// can bring it back at the same position; returns the full index, or -1 for null or a
        /// function not in this device.
        /// </summary>
        public virtual int DeleteFunction(Function function)
        {
            if (function == null)
            {
                return -1;
            }
            int fullindex = functions.IndexOf(function);
            if (fullindex < 0)
            {
                return fullindex;
            }
            // The visible index must be taken before Delete, since IndexOf returns -1 for a
            // deleted function.
            int visibleIndex = IndexOf(function);
            function.Delete();
            int[] indexes = new int[1];
            Function[] affectedItems = new Function[1];
            indexes[0] = visibleIndex;
            affectedItems[0] = function;
            FunctionListChangeEventArgs e =
                new FunctionListChangeEventArgs(ParentEventArgs<Function>.ChangeFlags.Deleted,
                1, indexes, affectedItems);
            
            // FunctionCount already excludes the deleted function, so deleting the last visible
            // function sets EmptyFunctions even though the raw list is not empty.
            if (FunctionCount == 0) 
            { 
                SetState(DeviceStateFlags.EmptyFunctions); 
            }
            else 
            { 
                ResetState(DeviceStateFlags.EmptyFunctions); 
            }

            // Walking from the end means an entry removed from links during its own callback does
            // not cause a later entry to be skipped.
            for (int i = links.Count - 1; i >= 0; i--)
            {   // don't touch: allowed for all macroactions
                if (links[i] is ChannelMacroAction)
                {
                    (links[i] as ChannelMacroAction).OnTargetAttributeChange(e);
                }
            }
            OnFunctionListChanged(this, e);
            return fullindex;
        }

        /// <summary>
        /// Clears the soft delete of a function still in the list; the event carries its new
        /// visible index while the return value is the full index.
        /// </summary>
        public virtual int RestoreFunction(Function function)
        {
            if (function == null)
            {
                return -1;
            }
            int index = functions.IndexOf(function);
            if (index < 0)
            {
                return -1;
            }
            function.Restore();
            int[] indexes = new int[1];
            Function[] affectedItems = new Function[1];
            indexes[0] = IndexOf(function);
            affectedItems[0] = function;
            FunctionListChangeEventArgs e =
                new FunctionListChangeEventArgs(ParentEventArgs<Function>.ChangeFlags.Restored,
                1, indexes, affectedItems);

            ResetState(DeviceStateFlags.EmptyFunctions);

            for (int i = 0; i < links.Count; i++)
            {   // don't touch: allowed for all macroactions
                if (links[i] is ChannelMacroAction)
                {
                    (links[i] as ChannelMacroAction).OnTargetAttributeChange(e);
                }
            }
            OnFunctionListChanged(this, e);
            return index;
        }

        /// <summary>
        /// Unlike DeleteFunction, this takes the function out of the list and clears its Parent, so
        /// it cannot be restored through this device.
        /// </summary>
        public virtual int RemoveFunction(Function function)
        {
            if (function == null)
            {
                return -1;
            }
            int fullindex = functions.IndexOf(function);
            if (fullindex < 0)
            {
                return fullindex;
            }
            // The visible index is read before removal, as IndexOf gives -1 afterwards.
            int visibleIndex = IndexOf(function);
            functions.Remove(function);
            function.Parent = null;
            int[] indexes = new int[1];
            Function[] affectedItems = new Function[1];
            indexes[0] = visibleIndex;
            affectedItems[0] = function;
            FunctionListChangeEventArgs e =
                new FunctionListChangeEventArgs(ParentEventArgs<Function>.ChangeFlags.Removed,
                1, indexes, affectedItems);

            if (FunctionCount == 0)
            {
                SetState(DeviceStateFlags.EmptyFunctions);
            }
            else
            {
                ResetState(DeviceStateFlags.EmptyFunctions);
            }

            for (int i = links.Count - 1; i >= 0; i--)
            {   // don't touch: allowed for all macroactions
                if (links[i] is ChannelMacroAction)
                {
                    (links[i] as ChannelMacroAction).OnTargetAttributeChange(e);
                }
            }
            OnFunctionListChanged(this, e);
            return fullindex;
        }

        /// <summary>
        /// Keeps one delay per type: an existing delay of that type just gets the new value and no
        /// list event, otherwise a new DeviceDelay is created by the data manager and appended.
        /// Always returns true.
        /// </summary>
        public bool AddDelay(DelayType delayType, uint delayValue)
        {
            DeviceDelay curDeviceDelay = null;
            for (int i = 0; i < delays.Count; i++)
            {
                curDeviceDelay = delays[i];
                if (curDeviceDelay.DelayType == delayType)
                {
                    curDeviceDelay.Delay = delayValue;
                    return true;
                }
            }
            // not found.. so create a new delay
            curDeviceDelay = dataManager.CreateDeviceDelay();
            curDeviceDelay.DelayType = delayType;
            curDeviceDelay.Delay = delayValue;
            delays.Add(curDeviceDelay);

            // The list event is built only when it would actually be raised, that is after Notify
            // has set dfinalized and someone has subscribed.
            if (dfinalized && DeviceDelayListChanged != null)
            {
                int[] indexes = new int[1];
                DeviceDelay[] affectedItems = new DeviceDelay[1];
                indexes[0] = delays.IndexOf(curDeviceDelay);
                affectedItems[0] = curDeviceDelay;
                DeviceDelayListChangeEventArgs e = new DeviceDelayListChangeEventArgs(
                    ParentEventArgs<DeviceDelay>.ChangeFlags.Added,
                    1, indexes, affectedItems);
                OnDeviceDelayListChanged(this, e);
            }
            return true;
        }

        /// <summary>
        /// Returns the first delay of the given type and its value; when none exists, the result is
        /// null and delayValue is 0, which GetDelay(DelayType) turns into a default.
        /// </summary>
        public DeviceDelay GetDelay(DelayType delayType, out uint delayValue)
        {
            DeviceDelay curDelay = null;
            for (int i = 0; i < delays.Count; i++)
            {
                curDelay = delays[i];
                if (curDelay.DelayType == delayType)
                {
                    delayValue = curDelay.Delay;
                    return curDelay;
                }
            }
            // not found.. 
            delayValue = 0;
            return null;
        }

        /// <summary>
        /// Unlike the ICfDevice GetDelays, this skips only null slots and keeps delays marked
        /// deleted.
        /// </summary>
        public Collection<DeviceDelay> GetDelays()
        {
            Collection<DeviceDelay> outCollection = new Collection<DeviceDelay>();
            DeviceDelay curDelay = null;
            for (int i = 0; i < delays.Count; i++)
            {
                curDelay = delays[i];
                if (curDelay != null)
                {
                    outCollection.Add(curDelay);
                }
            }
            return outCollection;
        }

        /// <summary>
        /// Uses the properties, so unset parts show their localized placeholders, giving three
        /// parts joined by " - ".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sbuilder = new StringBuilder();
            sbuilder.Append(Brand);
            sbuilder.Append(" - ");
            sbuilder.Append(DeviceType);
            sbuilder.Append(" - ");
            sbuilder.Append(Model);
            return sbuilder.ToString();
        }

        public string DisplayString()
        {
            StringBuilder sbuilder = new StringBuilder();
            sbuilder.Append(Brand);
            sbuilder.Append(" - ");
            sbuilder.Append(DeviceType);
            sbuilder.Append(" - ");
            sbuilder.Append(Model);
            // Location is appended as a fourth part only when it is non-empty, since its getter
            // has no placeholder.
            if (!string.IsNullOrEmpty(Location))
            {
                sbuilder.Append(" - ");
                sbuilder.Append(Location);
            }
            return sbuilder.ToString();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Disposes every non-null function and empties the list without raising events or updating
        /// devicestate.
        /// </summary>
        private void ClearFunctions()
        {
            Function curFunction = null;
            for (int i = 0; i < functions.Count; i++)
            {
                curFunction = functions[i];
                if (curFunction != null)
                {
                    curFunction.Dispose();
                    curFunction = null;
                }
            }
            functions.Clear();
        }

        /// <summary>
        /// Disposes every non-null delay and empties the list, again with no event or state update.
        /// </summary>
        private void ClearDelays()
        {
            DeviceDelay curDelay = null;
            for (int i = 0; i < delays.Count; i++)
            {
                curDelay = delays[i];
                if (curDelay != null)
                {
                    curDelay.Dispose();
                    curDelay = null;
                }
            }
            delays.Clear();
        }

        // Element
        public override Element CreateCopy(DataManager usedatamanager)
        {
            // One table records each source element and its copy, so links between copied elements
            // can later be redirected to the copies.
            Dictionary<Element, Element> substitutiontable =
                new Dictionary<Element, Element>();

            Element outElement =
                CreateCopy(usedatamanager, substitutiontable);

            // The overload adds this device to the table before copying anything, so the count is
            // zero only when it returned null, which also keeps SubstituteLinks off a null result.
            if (substitutiontable.Count > 0)
            {
                outElement.SubstituteLinks(substitutiontable);
            }

            return outElement;
        }

        // Element
        public override Element CreateCopy(
            DataManager usedatamanager,
            Dictionary<Element, Element> substitutiontable)
        {
            // A null data manager or table gives null rather than a partial copy.
            if ((usedatamanager == null) || (substitutiontable == null))
            {
                return null;
            }
            Device newdevice = usedatamanager.CreateDevice();
            // The device is entered before its functions are copied, so a function copy that
            // refers back to this device can be mapped to newdevice.
            substitutiontable.Add(this, newdevice);
            // Raw fields are copied, not the properties, so an unset brand, type or model stays
            // empty instead of becoming the placeholder text.
            newdevice.Brand = brand;
            newdevice.DeviceType = deviceType;
            newdevice.Model = model;
            newdevice.Location = location;
            // If the target data manager knows an extender with the same ExtenderId, the copy
            // links to that one; otherwise it keeps the source's extender, which is then an
            // external link that IsTargetExternal and ClearExternalLinks detect.
            if (Extender != null)
            {
                if (usedatamanager.GetExtender(Extender.ExtenderId) != null)
                {
                    newdevice.Extender = usedatamanager.GetExtenderIncludingDeleted(Extender.ExtenderId);
                }
                else
                {
                    newdevice.Extender = Extender;
                }
            }
            newdevice.ExtenderPort = port;

            if (functions != null)
            {
                Function curFunction = null;
                for (int i = 0; i < functions.Count; i++)
                {
                    curFunction = functions[i];
                    if ((curFunction != null) && !curFunction.Deleted)
                    {
                        // Only visible functions are copied, each through its own CreateCopy with
                        // the shared table, and added through AddFunction, so the copy gets
                        // Parent, state and event handling.
                        newdevice.AddFunction(curFunction.CreateCopy(usedatamanager, substitutiontable) as Function);
                    }
                }
            }
            if (delays != null)
            {
                DeviceDelay curDelay = null;
                for (int i = 0; i < delays.Count; i++)
                {
                    curDelay = delays[i];
                    if ((curDelay != null) && !curDelay.Deleted)
                    {
                        // Delays go through AddDelay, so if the source holds two delays of one
                        // type, the copy keeps a single delay with the later value.
                        newdevice.AddDelay(curDelay.DelayType, curDelay.Delay);
                    }
                }
            }
            newdevice.PortSettings = serialportSettings;
            // ControlType is set last; its setter recomputes state only when the value differs
            // from the copy's initial IR.
            newdevice.ControlType = controlType;
            return newdevice;
        }

        // IElement
        public override void SubstituteLinks(
            Dictionary<Element, Element> substitutiontable)
        {
            // If the extender was copied in the same operation, the copy is redirected to that
            // extender copy through the setter, so references and state stay consistent.
            if ((extender != null) && substitutiontable.ContainsKey(extender))
            {
                Extender = substitutiontable[extender] as Extender;
            }
        }

        public override void ClearExternalLinks()
        {
            // Drops the extender only when it belongs to another data manager.
            if (IsTargetExternal())
            {
                Extender = null;
            }
        }

        // IADMElement
        public virtual void Notify(DeviceAttributeChangeEventArgs args)
        {
            // Sets dfinalized before raising, so the first Notify call also turns on the other
            // events, which stay on afterwards.
            dfinalized = true;
            OnDeviceAttributeChanged(this, args);
        }

        // IADMElement
        public virtual void Notify(FunctionListChangeEventArgs args)
        {
            dfinalized = true;
            OnFunctionListChanged(this, args);
        }

        #endregion

        #region Element State Handlers

        /// <summary>
        /// Adds bits and propagates only on a real change. Example: with devicestate None,
        /// SetState(EmptyFunctions) gives 0x20 and propagates; a second call leaves it at 0x20 and
        /// does nothing.
        /// </summary>
        private void SetState(DeviceStateFlags more)
        {
            DeviceStateFlags oldstate = devicestate;
            oldstate |= more;
            if (devicestate != oldstate)
            {
                devicestate = oldstate;
                PropagateState(new ElementEventArgs(
                    ElementEventArgs.ChangeFlags.NewFlags, this));
            }
        }

        /// <summary>
        /// Clears bits with the same rule: propagation happens only if at least one of them was
        /// set.
        /// </summary>
        private void ResetState(DeviceStateFlags less)
        {
            DeviceStateFlags oldstate = devicestate;
            oldstate &= ~less;
            if (devicestate != oldstate)
            {
                devicestate = oldstate;
                PropagateState(new ElementEventArgs(
                    ElementEventArgs.ChangeFlags.NewFlags, this));
            }
        }

        // Element
        protected override void PropagateState(ElementEventArgs e)
        {
            // Order of propagation: inbound links, then each function, then each delay, and last
            // the device's own element-state event.
            if (links != null)
            {
                for (int i = 0; i < links.Count; i++)
                {
                    links[i].OnTargetValidityChange(e);
                }
            }
            if (functions != null)
            {
                for (int i = 0; i < functions.Count; i++)
                {
                    functions[i].ParentStateChanged(e);
                }
            }
            if (delays != null)
            {
                for (int i = 0; i < delays.Count; i++)
                {
                    delays[i].ParentStateChanged(e);
                }
            }
            OnElementStateChanged(this, e);
        }

        // Element
        protected override ElementEventArgs CheckAndSetState()
        {
            // Rebuilds devicestate from scratch instead of editing single bits, merges the result
            // into the base's change flags and propagates once if anything changed.
            ElementEventArgs eeargs = base.CheckAndSetState();
            DeviceStateFlags differences = DeviceStateFlags.None;

            // Counts every entry, soft-deleted ones included, so this rebuild differs from
            // DeleteFunction and RemoveFunction, which test the visible FunctionCount.
            if ((functions == null) || (functions.Count == 0))
            {
                differences |= DeviceStateFlags.EmptyFunctions;
            }

            // An IR device without an extender is acceptable; any other control type needs one.
            if (extender == null)
            {
                if (controlType != DeviceControlType.IR)
                {
                    differences |= DeviceStateFlags.ExtenderNotSet;
                }
            }
            else
            {
                if (!extender.Valid)
                {
                    differences |= DeviceStateFlags.ExtenderNotValid;
                }
                if ((extender.Deleted) || (extender.Removed))
                {
                    differences |= DeviceStateFlags.ExtenderNotAvailable;
                }
            }

            // Example: a Serial device on an extender whose model is not Advanced and whose port
            // type is IR gets ExtenderTypeIncorrect | PortTypeIncorrect = 0x18, and ValidityReason
            // reports the extender type first. Without an extender no port or model check is made.
            switch (controlType)
            {
                case DeviceControlType.IR:
                    if ((port.Type != PortType.IR) && (extender != null))
                    {
                        differences |= DeviceStateFlags.PortTypeIncorrect;
                    }
                    break;
                case DeviceControlType.Serial:
                    if ((extender != null) && (extender.Model != ExtenderModel.Advanced))
                    {
                        differences |= DeviceStateFlags.ExtenderTypeIncorrect;
                    }
                    if ((port.Type != PortType.Serial) && (extender != null))
                    {
                        differences |= DeviceStateFlags.PortTypeIncorrect;
                    }
                    break;
            }

            // Only a real difference replaces devicestate and marks NewFlags, so recomputing an
            // unchanged device does not propagate unless the base reported a change.
            if (devicestate != differences)
            {
                devicestate = differences;
                eeargs.WhatChanged |= ElementEventArgs.ChangeFlags.NewFlags;
            }

            if (eeargs.WhatChanged != ElementEventArgs.ChangeFlags.None)
            {
                PropagateState(eeargs);
            }
            return eeargs;
        }

        /// <summary>
        /// Each of these getters tests one bit of devicestate; ValidityReason uses them to pick its
        /// first reported problem.
        /// </summary>
        private bool ExtenderNotSet 
        { 
            get
            {
                return ((devicestate & DeviceStateFlags.ExtenderNotSet) == DeviceStateFlags.ExtenderNotSet);
            }
        }
        
        private bool ExtenderNotAvailable
        {
            get
            {
                return ((devicestate & DeviceStateFlags.ExtenderNotAvailable) == DeviceStateFlags.ExtenderNotAvailable);
            }
        }
        private bool ExtenderTypeIncorrect
        {
            get
            {
                return ((devicestate & DeviceStateFlags.ExtenderTypeIncorrect) == DeviceStateFlags.ExtenderTypeIncorrect);
            }
        }
        private bool ExtenderNotValid
        {
            get
            {
                return ((devicestate & DeviceStateFlags.ExtenderNotValid) == DeviceStateFlags.ExtenderNotValid);
            }
        }
        private bool PortTypeIncorrect
        {
            get
            {
                return ((devicestate & DeviceStateFlags.PortTypeIncorrect) == DeviceStateFlags.PortTypeIncorrect);
            }
        }
        private bool EmptyFunctions
        {
            get
            {
                return ((devicestate & DeviceStateFlags.EmptyFunctions) == DeviceStateFlags.EmptyFunctions);
            }
        }

        private bool CommentDiffers
        {
            get
            {
                // Reads outofsyncreason rather than devicestate, which is why it affects
                // ValidityReason but not Valid.
                return ((outofsyncreason & ReasonForOutOfSync.CommentDiffers) == ReasonForOutOfSync.CommentDiffers);
            }
        }

        #endregion

        #region Attributes

        /// <summary>
        /// The text fields hold the raw values, "" when unset; the placeholders come only from the
        /// property getters.
        /// </summary>
        private string brand;
        private string deviceType;
        private string model;
        private DeviceControlType controlType;
        private string location;
        private Extender extender;
        /// <summary>
        /// Set through ExtenderId during loading and read only by ResolveAfterLoad to find the
        /// extender.
        /// </summary>
        private uint extenderId;
        private ExtenderPort port;
        private DevicePortSettings serialportSettings;
        private string comments;

        /// <summary>
        /// Holds soft-deleted functions as well, so a raw position differs from the visible index
        /// that IndexOf and the list events report.
        /// </summary>
        private Collection<Function> functions;
        private Collection<DeviceDelay> delays;

        /// <summary>
        /// Flags for differences against the database; SetReason and ResetReason change them and
        /// notify only on a real change.
        /// </summary>
        protected ReasonForOutOfSync outofsyncreason = 
            ReasonForOutOfSync.Valid;

        #endregion

        #region Links

        /// <summary>
        /// Inbound links from elements that target this device; AddReference keeps it free of
        /// duplicates, and attribute and validity changes are sent to each entry.
        /// </summary>
        private Collection<ILink<
            Device, DeviceAttributeChangeEventArgs>> links;

        #endregion
    }
}
