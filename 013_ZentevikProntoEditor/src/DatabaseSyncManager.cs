/*
 * Keeps each device of one project linked to a component record in the local MyDatabase and each
 * of its functions linked to a database function id, and records bit flags saying how each device
 * and function differs from its record. Three lists share one index per tracked device:
 * deviceCollection holds the project device, componentIdList its database component id, and
 * syncComponents its flags and function links. SyncDatabaseAndProject runs SyncDevice for every
 * project device, either inline or on a BackgroundWorker behind a modal progress dialog, and that
 * pass builds the links and flags. Events from the DatabaseAccess singleton and from the project's
 * data manager then keep links and flags current, or push database edits into the project as
 * undoable commands. The query methods read the result for the editor, and Close detaches every
 * event subscription.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Collections.ObjectModel;

using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.DbInterfaces;
using Zentevik.Pronto.Editor.Dialogs;
using System.Data;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{

    /// <summary>
    /// A manager subscribes to DatabaseAccess and data manager events in its constructor and holds
    /// them until Close is called. All bookkeeping assumes index i means the same device in
    /// deviceCollection, componentIdList and syncComponents.
    /// </summary>
    public class DatabaseSyncManager
    {
        /// <summary>
        /// Links one project function to one database function. Its flags mirror those kept on
        /// dmFunction; most callers set or clear the same bit on both objects together.
        /// </summary>
        private class SyncFunction
        {
            /// <summary>
            /// -1 means the function is not linked. Lookups match on this id, and several loops
            /// treat any value of zero or less as no link.
            /// </summary>
            public int FunctionId = -1;
            /// <summary>
            /// The project function this link refers to. Code in this class that creates a link
            /// also sets this field, and later loops dereference it without a null check.
            /// </summary>
            public IDbFunction dmFunction;

            /// <summary>
            /// Starts at the enum's zero value and is changed only through SetReason and
            /// ResetReason.
            /// </summary>
            protected Function.ReasonForOutOfSync outofsyncreason;

            /// <summary>
            /// ORs the given bits into the current set. For example, CommandDiffers followed by
            /// DurationDiffers leaves both bits set.
            /// </summary>
            public void SetReason(Function.ReasonForOutOfSync more)
            {
                outofsyncreason |= more;
            }

            /// <summary>
            /// Clears the given bits with AND NOT and leaves the others alone. Passing AllDifferent
            /// clears every bit that AllDifferent includes.
            /// </summary>
            public void ResetReason(Function.ReasonForOutOfSync less)
            {
                outofsyncreason &= ~less;
            }

            /// <summary>
            /// Reports one message even when several bits are set, checked in the order command,
            /// repeat, duration. With CommandDiffers and DurationDiffers both set, only the command
            /// text is returned; with no bits set, the result is an empty string.
            /// </summary>
            public string ValidityReason
            {
                get
                {
                    if (CommandDiffers)
                    {
                        return GetValidityReason(Function.ReasonForOutOfSync.CommandDiffers);
                    }
                    if (RepeatDiffers)
                    {
                        return GetValidityReason(Function.ReasonForOutOfSync.RepeatDiffers);
                    }
                    if (DurationDiffers)
                    {
                        return GetValidityReason(Function.ReasonForOutOfSync.DurationDiffers);
                    }
                    return "";
                }
            }

            /// <summary>
            /// Returns the result of Program.RM.GetString for the key that matches a single flag.
            /// Any other value, including a combination of flags, falls through to an empty string.
            /// </summary>
            private string GetValidityReason(Function.ReasonForOutOfSync reason)
            {
                switch (reason)
                {
                    case Function.ReasonForOutOfSync.CommandDiffers:
                        return Program.RM.GetString("Warning_ConflictRsln_CommandDiffers");
                    case Function.ReasonForOutOfSync.DurationDiffers:
                        return Program.RM.GetString("Warning_ConflictRsln_DurationDiffers");
                    case Function.ReasonForOutOfSync.RepeatDiffers:
                        return Program.RM.GetString("Warning_ConflictRsln_RepeatDiffers");
                    default:
                        break;
                }
                return "";
            }

            /// <summary>
            /// True whenever any bit differs from Valid, so one remaining flag is enough to report
            /// the function as out of sync.
            /// </summary>
            public bool OutOfSync
            {
                get
                {
                    return (outofsyncreason != Function.ReasonForOutOfSync.Valid);
                }
            }

            /// <summary>
            /// Mask test for a single flag. The three private tests below feed only ValidityReason.
            /// </summary>
            private bool CommandDiffers
            {
                get
                {
                    return ((outofsyncreason & Function.ReasonForOutOfSync.CommandDiffers) == Function.ReasonForOutOfSync.CommandDiffers);
                }
            }

            private bool DurationDiffers
            {
                get
                {
                    return ((outofsyncreason & Function.ReasonForOutOfSync.DurationDiffers) == Function.ReasonForOutOfSync.DurationDiffers);
                }
            }
         
            private bool RepeatDiffers
            {
                get
                {
                    return ((outofsyncreason & Function.ReasonForOutOfSync.RepeatDiffers) == Function.ReasonForOutOfSync.RepeatDiffers);
                }
            }
        }

        /// <summary>
        /// Device-level counterpart of SyncFunction. It adds two state flags set from database
        /// events, and a function list that stays null until a sync or insert builds it; every
        /// reader checks for null first.
        /// </summary>
        private class SyncComponent
        {
            /// <summary>
            /// Only CommentDiffers is tested and reported in this class. Other bits still make
            /// OutOfSync true.
            /// </summary>
            protected Device.ReasonForOutOfSync outofsyncreason;
            /// <summary>
            /// Set when the database component's brand, type, model or control type no longer
            /// matches the project device. Lookups by component id then skip this device until
            /// SyncDevice or a replace clears the flag.
            /// </summary>
            public bool mismatched;
            /// <summary>
            /// Follows the delete state of the database component. Like mismatched, it hides the
            /// device from the lookup methods.
            /// </summary>
            public bool removed;
            /// <summary>
            /// Null means no links were built. Code that inserts functions from database events
            /// skips a device while this is null.
            /// </summary>
            public Collection<SyncFunction> syncFunctions;

            /// <summary>
            /// ORs device-level bits in, the same way as SyncFunction.SetReason.
            /// </summary>
            public void SetReason(Device.ReasonForOutOfSync more)
            {
                outofsyncreason |= more;
            }

            public void ResetReason(Device.ReasonForOutOfSync less)
            {
                outofsyncreason &= ~less;
            }

            /// <summary>
            /// Only a comment difference produces a message. Any other set bit gives an empty
            /// string even though OutOfSync is true.
            /// </summary>
            public string ValidityReason
            {
                get
                {
                    if (CommentDiffers)
                    {
                        return GetValidityReason(Device.ReasonForOutOfSync.CommentDiffers);
                    }
                    return "";
                }
            }

            /// <summary>
            /// Returns the Program.RM.GetString result for the device comment warning key when the
            /// reason is CommentDiffers, and an empty string for any other reason.
            /// </summary>
            private string GetValidityReason(Device.ReasonForOutOfSync reason)
            {
                switch (reason)
                {
                    case Device.ReasonForOutOfSync.CommentDiffers:
                        return Program.RM.GetString("Warning_Device_CommentDiffers");
                    default:
                        break;
                }
                return "";
            }

            /// <summary>
            /// True when any device-level bit differs from Valid.
            /// </summary>
            public bool OutOfSync
            {
                get
                {
                    return (outofsyncreason != Device.ReasonForOutOfSync.Valid);
                }
            }

            private bool CommentDiffers
            {
                get
                {
                    return ((outofsyncreason & Device.ReasonForOutOfSync.CommentDiffers) == Device.ReasonForOutOfSync.CommentDiffers);
                }
            }
        }
 
        /// <summary>
        /// One entry per tracked device, at the same index as in deviceCollection and
        /// componentIdList. Every add in this class appends to all three lists together, and only
        /// ResetAllSyncDataStructure removes entries, by clearing all three.
        /// </summary>
        private Collection<SyncComponent> syncComponents;
        /// <summary>
        /// Holds the project device objects. Devices are located by reference or Equals, never by
        /// name.
        /// </summary>
        private Collection<IDbDevice> deviceCollection;
        /// <summary>
        /// Database component id per tracked device, or -1 when none was found. Several devices may
        /// share one id, so the conflict and event methods collect every matching index instead of
        /// stopping at the first.
        /// </summary>
        private List<int> componentIdList;

        /// <summary>
        /// Source of the project's devices. It also raises DeviceListChanged, which
        /// dataManager_DeviceListChanged handles.
        /// </summary>
        private IDbDataManager dataManager;

        /// <summary>
        /// Copy of the SwitchView argument of the latest SyncDatabaseAndProject call. While true,
        /// SyncDevice writes devices and functions missing from the database into it and does not
        /// copy database-only functions into the project.
        /// </summary>
        private bool switchView;
        /// <summary>
        /// Set after a sync with switchView true finishes. It makes later switchView syncs return
        /// at once, and it stops SyncDevice from adding database-only functions to the project.
        /// ResetAllSyncDataStructure clears it.
        /// </summary>
        private bool switchViewOnce;

        /// <summary>
        /// Lowered while SyncDevice inserts a project function into the database.
        /// dataAccess_DbFunctionChanged handles an insert notification as a project insert only
        /// while this is true, so a notification that arrives in that window goes to the update
        /// path instead.
        /// </summary>
        private bool submit=true;

        /// <summary>
        /// The DatabaseAccess singleton, shared with every other manager instance. That is why each
        /// database handler first checks that this manager belongs to the active project.
        /// </summary>
        private DatabaseAccess dataAccess;

        /// <summary>
        /// When set, the status and lookup methods use this device's index directly instead of
        /// searching componentIdList. StoreSelectedDmDevice sets it; ResetSelectedDmDevice and each
        /// SyncDatabaseAndProject clear it.
        /// </summary>
        private IDbDevice selectedDmDevice;
        /// <summary>
        /// Non-null only while a sync runs behind the progress dialog. ProjectWorker_DoWork reports
        /// progress only when this is set.
        /// </summary>
        protected BackgroundWorker projectWorker;
        /// <summary>
        /// Created for each dialog sync and closed and cleared by ProjectWorker_RunWorkerCompleted.
        /// </summary>
        protected ProgressDialog progressDialog;
        /// <summary>
        /// Gives access to the command manager and the current-operation state used during syncs.
        /// </summary>
        private Project project;

        // Public Methods ///////////////////////////////////////////////////////////////////////
        public DatabaseSyncManager(Project project)
        {
            // Both flags start false, so the first switchView sync after construction runs in
            // full.
            switchView = false;
            switchViewOnce = false;
            this.dataManager = project.DataManager;
            this.Project = project;
            deviceCollection = new Collection<IDbDevice>();
            componentIdList = new List<int>();
            syncComponents = new Collection<SyncComponent>();

            // These subscriptions stay in place until Close. Close removes them with new delegate
            // instances, which works because delegates for the same target and method compare
            // equal.
            dataAccess = DatabaseAccess.Instance;
            // Database function inserts, deletes and updates are all routed through
            // dataAccess_DbFunctionChanged.
            dataAccess.DbFunctionChanged += new System.EventHandler<DatabaseFunctionEventArgs>(dataAccess_DbFunctionChanged);
            dataAccess.DbComponentChanged += new System.EventHandler<DatabaseComponentEventArgs>(dataAccess_DbComponentChanged);
            dataAccess.DbRestored += new EventHandler<DatabaseRestoreEventArgs>(dataAccess_DbRestored);
            this.dataManager.DeviceListChanged += new System.EventHandler<DeviceListChangeEventArgs>(dataManager_DeviceListChanged);
        }
        /// <summary>
        /// The setter swaps the manager without moving the DeviceListChanged subscription. Close
        /// detaches from whichever manager the property holds at that time.
        /// </summary>
        public IDbDataManager DataManager
        {
            get { return dataManager; }
            set{dataManager = value;}
        } 
        /// <summary>
        /// Private accessor used for the command manager and CurrentProjectOperation.
        /// </summary>
        private Project Project
        {
            get { return project; }
            set { project = value; }
        }

        /// <summary>
        /// Returns the component id of the given device and remembers the device as the selection,
        /// or returns -1 without changing the selection. For example, if the device sits at index
        /// 2, is not mismatched, and componentIdList[2] is 57, the result is 57. A tracked device
        /// whose id is still -1 is selected but returns -1.
        /// </summary>
        public int StoreSelectedDmDevice(IDbDevice device)
        {
            // A device that is not tracked at all returns -1 here before the loop runs.
            if (deviceCollection != null && !deviceCollection.Contains(device))
            {
                return -1;
            }

            int componentId = -1;
            // Takes the first index whose device is equal and not mismatched. A device that is
            // mismatched at every one of its indexes returns -1 and is not selected.
            for (int i = 0; i < deviceCollection.Count; i++)
            {
                if (deviceCollection[i].Equals(device) && 
                    (!(syncComponents[i].mismatched)))
                {
                    componentId = componentIdList[i];
                    selectedDmDevice = device;
                    return componentId;
                }
            }
            return -1;
        }

        /// <summary>
        /// Reports the state of the first usable device with this component id: not removed, not
        /// mismatched, and neither Deleted nor Removed on the project device. If no index
        /// qualifies, the outputs keep the defaults set below: not in project, in sync, no reason.
        /// </summary>
        public void GetComponentStatus(int componentId, out bool inProject, out bool inSync, out string reason)
        {
            inProject = false;
            inSync = true;
            reason = "";

            // find device index
            for (int componentIndex = 0; componentIndex < componentIdList.Count; componentIndex++)
            {
                // The same five-part filter is repeated in the lookup methods below, so a device
                // hidden here is hidden from all of them.
                if ((componentIdList[componentIndex]==componentId)&&
                    (!syncComponents[componentIndex].removed)&&
                    (!syncComponents[componentIndex].mismatched)&&
                    (!deviceCollection[componentIndex].Deleted)&&
                    (!deviceCollection[componentIndex].Removed))
                {
                    // Checks each linked function through the five-argument overload. When a
                    // device is selected, that overload reads the selected device instead of this
                    // index.
                    for (int functionIndex = 0; functionIndex < syncComponents[componentIndex].syncFunctions.Count; functionIndex++)
                    {
                        GetComponentFunctionStatus(componentId, syncComponents[componentIndex].syncFunctions[functionIndex].FunctionId,
                                                   out inProject, out inSync, out reason);

                        // Stops at the first function that is linked but differs, and reports that
                        // function's reason. For example, with function A in sync and B flagged
                        // CommandDiffers, the outputs are inProject true, inSync false, and the
                        // command message.
                        if (inProject && (!inSync))
                        {
                            return;
                        }
                    }
                    // Reached only when no linked function differs. The device's own flags,
                    // currently just the comment, then decide inSync and the reason.
                    inProject = true;
                    inSync = (!(syncComponents[componentIndex].OutOfSync));
                    reason = syncComponents[componentIndex].ValidityReason;
                    return;
                }
            }
        }

        /// <summary>
        /// Works only on selectedDmDevice and ignores component ids. It does not test the device's
        /// Deleted and Removed properties, unlike the id-based search.
        /// </summary>
        public void GetComponentFunctionStatus(int functionId, out bool inProject, out bool inSync, out string reason)
        {
            inProject = false;
            inSync = true;
            reason = "";

            // find device index
            int deviceIndex = deviceCollection.IndexOf(selectedDmDevice);
             // A selection that is no longer in deviceCollection leaves the defaults unchanged.
             if (deviceIndex < 0)
            {
                return;
            }
            // A removed or mismatched device reports its functions as not in the project.
            if (syncComponents[deviceIndex].removed || syncComponents[deviceIndex].mismatched)
            {
                return;
            }
            SyncComponent syncComponent = syncComponents[deviceIndex];

            // find function index
            if (syncComponent.syncFunctions == null)
            {
                return;
            }

            // Returns at the first link with this function id. If nothing matches, the function is
            // reported as not in the project and in sync.
            for (int i = 0; i < syncComponent.syncFunctions.Count; i++)
            {
                if (syncComponent.syncFunctions[i].FunctionId == functionId)
                {
                    inProject = true;
                    inSync = (!(syncComponent.syncFunctions[i].OutOfSync));
                    reason = syncComponent.syncFunctions[i].ValidityReason;
                    return;
                }
            }
        }


         /// <summary>
         /// When a device is selected, componentId is ignored and the selected device answers.
         /// Otherwise the first usable device with this id is searched and its function link is
         /// read.
         /// </summary>
         public void GetComponentFunctionStatus(int componentId, int functionId, out bool inProject, out bool inSync, out string reason)
        {
            // Delegates to the overload above, which uses only the selected device.
            if (selectedDmDevice!=null)
            {
                GetComponentFunctionStatus(functionId, out inProject, out inSync, out reason);
                return;
            }
            // Defaults returned when no usable device or link is found.
            inProject = false;
            inSync = true;
            reason = "";

            // find device index
            int deviceIndex = componentIdList.IndexOf(componentId);
            // Quick exit when the id is absent from componentIdList altogether.
            if (deviceIndex<0)
            {
                return;
            }
            // The IndexOf result is discarded because it may point at a device that is mismatched
            // or removed. The loop can find a later usable entry: with ids [12, 12] and index 0
            // mismatched, IndexOf gives 0 but the loop settles on 1.
            deviceIndex = -1;
            for (int i = 0; i < componentIdList.Count; i++)
            {
                if ((componentIdList[i] == componentId)&&
                    (!syncComponents[i].removed)&&
                    (!syncComponents[i].mismatched)&&
                    (!deviceCollection[i].Deleted)&&
                    (!deviceCollection[i].Removed))
                {
                    deviceIndex = i;
                    break;
                }
            }
            if (deviceIndex < 0)
            {
                return;
            }

            // From here the code matches the selected-device overload: a null function list or no
            // matching id leaves the defaults.
            SyncComponent syncComponent = syncComponents[deviceIndex];

            // find function index
            if (syncComponent.syncFunctions == null)
            {
                return;
            }

            for (int i = 0; i < syncComponent.syncFunctions.Count; i++)
            {
                if (syncComponent.syncFunctions[i].FunctionId == functionId)
                {
                    inProject = true;
                    inSync = (!(syncComponent.syncFunctions[i].OutOfSync));
                    reason = syncComponent.syncFunctions[i].ValidityReason;
                    return;
                }
            }
        }
       
        /// <summary>
        /// After this, the lookup methods go back to searching by component id.
        /// </summary>
        public void ResetSelectedDmDevice()
        {
            selectedDmDevice = null;
        }

        /// <summary>
        /// Returns null for any componentId of zero or less, even when a device is selected. With a
        /// selection, any positive id returns the selected device, or null if it is no longer
        /// tracked.
        /// </summary>
        public IDbDevice GetDeviceFromProject(int componentId)
        {
            if (componentId<=0)
            {
                return null;
            }
            int index = -1;
            // Without a selection, the first device that passes the usable filter wins.
            if (selectedDmDevice == null)
            {
                for (int i = 0; i < componentIdList.Count; i++)
                {
                    if ((componentIdList[i] == componentId)&&
                        (!syncComponents[i].removed)&&
                        (!syncComponents[i].mismatched)&&
                        (!deviceCollection[i].Deleted)&&
                        (!deviceCollection[i].Removed))
                    {
                        index = i;
                        break;
                    }
                }
            }
            else
            {
                // The selected device is returned regardless of its removed, mismatched or deleted
                // state.
                index = deviceCollection.IndexOf(selectedDmDevice);
            }
            if (index < 0)
            {
                return null;
            }
            return deviceCollection[index];
        }

        /// <summary>
        /// Resolves the device in the same way as GetDeviceFromProject, then returns the project
        /// function linked to functionId. It returns null when the id is zero or less, when no
        /// device resolves, when the link list is null, or when no link has that id.
        /// </summary>
        public IDbFunction GetFunctionFromProject(int componentId, int functionId)
        {
            if (componentId <= 0)
            {
                return null;
            }
            int deviceIndex=-1;

            if (selectedDmDevice == null)
            {
                for (int i = 0; i < componentIdList.Count; i++)
                {
                    if ((componentIdList[i] == componentId)&&
                        (!syncComponents[i].removed)&&
                        (!syncComponents[i].mismatched)&&
                        (!deviceCollection[i].Deleted)&&
                        (!deviceCollection[i].Removed))
                    {
                        deviceIndex = i;
                        break;
                    }
                }
            }else
                deviceIndex = deviceCollection.IndexOf(selectedDmDevice);

            if (deviceIndex < 0)
            {
                return null;
            }

            // On the selection path the device's removed and mismatched flags are not tested, so a
            // hidden device's links can still be returned.
            SyncComponent syncComponent = syncComponents[deviceIndex];
            if (syncComponent.syncFunctions == null)
            {
                return null;
            }

            for (int i = 0; i < syncComponent.syncFunctions.Count; i++)
            {
                if (syncComponent.syncFunctions[i].FunctionId == functionId)
                {
                    return syncComponent.syncFunctions[i].dmFunction;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the project device's comment, not the database's, for the device resolved as in
        /// the lookups above. Null means no device resolved, but the comment itself may also be
        /// null.
        /// </summary>
        public string GetCommentFromProject(int componentId)
        {
            if (componentId <= 0)
            {
                return null;
            }
            int deviceIndex = -1;

            if (selectedDmDevice == null)
            {
                for (int i = 0; i < componentIdList.Count; i++)
                {
                    if ((componentIdList[i] == componentId)&&
                        (!syncComponents[i].removed)&&
                        (!syncComponents[i].mismatched)&&
                        (!deviceCollection[i].Deleted)&&
                        (!deviceCollection[i].Removed))
                    {
                        deviceIndex = i;
                        break;
                    }
                }
            }else
                deviceIndex = deviceCollection.IndexOf(selectedDmDevice);

            if (deviceIndex < 0)
            {
                return null;
            }

            // This is the value that SetSyncState and SyncDevice compare with the database
            // comment.
            return deviceCollection[deviceIndex].Comments;
        }

        /// <summary>
        /// Runs SyncDevice for every device the data manager reports, first clearing the selection.
        /// When SwitchView is true it also writes missing devices and functions into the database,
        /// and after it completes, later SwitchView calls do nothing until the sync state is reset.
        /// </summary>
        public void SyncDatabaseAndProject(bool SwitchView, bool showProgressDlg)
        {
            selectedDmDevice = null;
            // Stored before the early return below, so a skipped call still leaves switchView set
            // for later event handling and syncs.
            switchView = SwitchView;
            // The early return leaves CurrentProjectOperation unchanged and does not touch any
            // flags.
            if (switchView && switchViewOnce)
            {
                // only sync the database and project once
                // the first time the user clicks on the 'synchronize' icon button 
                // after file->open
                return;
            }

            // Marks the project busy for the whole pass; the state is set back to Idle at the end
            // of this method.
            this.Project.CurrentProjectOperation = ProjectOperation.SynchronizingProject;

            // get all devices in project ///////////////////////////////////////////////
            Collection<IDbDevice> deviceCollection;
            // This local list shadows the field of the same name. The field is filled later by
            // SyncDevice as it tracks each device.
            this.dataManager.GetDevices(out deviceCollection);

            // The worker is used only when a dialog is requested and there are at least two
            // devices. One device, or no dialog, syncs inline on the calling thread.
            if (showProgressDlg && deviceCollection.Count > 1)
            {
                // A new worker is created for each sync and discarded afterwards, so each run's
                // handlers are attached only once.
                projectWorker = new BackgroundWorker();

                // init
                progressDialog = new ProgressDialog();
                // Dialog title; the text is not taken from the resource manager.
                progressDialog.Text = "Synchronizing Project and My Database...";
                projectWorker.WorkerReportsProgress = true; // support progress reporting
                projectWorker.DoWork += new DoWorkEventHandler(ProjectWorker_DoWork);
                projectWorker.ProgressChanged += new ProgressChangedEventHandler(ProjectWorker_ProgressChanged);
                projectWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ProjectWorker_RunWorkerCompleted);

                // start thread
                progressDialog.SetProgress(2, "Initializing...");
                // Starts SyncDevice on a pool thread before the modal dialog opens, so the dialog
                // can receive progress reports.
                projectWorker.RunWorkerAsync();
                // Blocks here until ProjectWorker_RunWorkerCompleted closes the dialog. That is
                // why the handlers can be detached right after this call.
                progressDialog.ShowDialog();

                // Detaching with new delegates matches the ones attached above because delegates
                // with the same target and method are equal.
                projectWorker.DoWork -= new DoWorkEventHandler(ProjectWorker_DoWork);
                projectWorker.ProgressChanged -= new ProgressChangedEventHandler(ProjectWorker_ProgressChanged);
                projectWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(ProjectWorker_RunWorkerCompleted);

                // Clearing the field stops later code from reporting to a finished worker.
                projectWorker = null;
            }
            else
            {
                // Inline path: each device is synced in turn on the caller's thread.
                for (int i = 0; i < deviceCollection.Count; i++)
                {
                    // sync sub-tree Database - Project
                    SyncDevice(deviceCollection[i]);
                }
            }
            // Restores Idle after either path.
            this.Project.CurrentProjectOperation = ProjectOperation.Idle;
            // Only a completed switchView sync arms switchViewOnce.
            if (SwitchView)
            {
                switchViewOnce=true;
            }
        }

        /// <summary>
        /// Creates a project device from database component setOfcodesId, inserts it through the
        /// command manager, and starts tracking it with links to the database functions. Returns
        /// true only when the device is tracked and its function list was read; an error box is
        /// shown only for the two creation and insert failures.
        /// </summary>
        public bool AddComponentsFromDbToProject(DatabaseAccess.DatabaseType db, string setOfcodesId)
        {
            // Fetched up front so both failure paths below show the same text.
            string error = Program.RM.GetString("FailedToAddComponentToProject");

            // Null means the component query failed. Missing properties or functions still produce
            // a device.
            IDbDevice newDevice = CreateComponentFromDb(db, setOfcodesId);
            if (newDevice == null)
            {
                MessageBox.Show(error, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // The command takes the concrete Device and DataManager types, obtained here with as
            // casts.
            DeviceInsertCommand cmd = new DeviceInsertCommand(newDevice as Device, dataManager as DataManager);
            CommandManager manager = this.Project.CommandManager;
            // On refusal, the command is disposed here because it was never taken over by the
            // command manager.
            if (!manager.SubmitCommand(this, cmd))
            {
                MessageBox.Show(error, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                cmd.Dispose();
                cmd = null;
                return false;
            }

            int componentId=-1;
            // A non-numeric id leaves componentId at 0, which fails the check below.
            int.TryParse(setOfcodesId,out componentId);
            if (componentId <= 0)
            {
                return false;
            }

            // Appends at the end of all three lists so they keep one shared index.
            int index=deviceCollection.Count;
            // add 1. device
            deviceCollection.Insert(index, newDevice);

            componentIdList.Insert(index, componentId);

            // add 2. syncComponents
            SyncComponent syncComponent = new SyncComponent();
            // The new SyncComponent has no function list yet. If the function query below fails,
            // it stays null and the device is tracked without links.
            syncComponents.Insert(index, syncComponent);
         
            DataTable dbFunctions = null;
            // The same query already ran inside CreateComponentFromDb; it runs again here to read
            // the CodeLinkID of each row.
            if (!dataAccess.GetComponentFunctions(db, setOfcodesId, out dbFunctions))
            {
                return false;
            }
            // The list is attached before it is filled, so the links appear on the component as
            // they are added.
            Collection<SyncFunction> syncFunctions = new Collection<SyncFunction>();
            syncComponents[index].syncFunctions = syncFunctions;

            Collection<IDbFunction> functions;
            newDevice.GetFunctions(out functions);
            // for all functions in IRDB
            for (int dbIndex = 0; dbIndex < dbFunctions.Rows.Count; dbIndex++)
            {
                for (int prIndex = 0; prIndex < functions.Count; prIndex++)
                {
                    // compare by function names (potential problem namecollision: solution use unique functionIds)
                    if (string.Compare(dbFunctions.Rows[dbIndex][MyDbFunctionHeaders.FunctionName.ToString()].ToString(), functions[prIndex].Name, true) == 0)
                    {
                        int functionId = -1;
                        int.TryParse(dbFunctions.Rows[dbIndex][MyDbFunctionHeaders.CodeLinkID.ToString()].ToString(), out functionId);
                        // Rows whose CodeLinkID does not parse to a positive number produce no
                        // link.
                        if (functionId > 0)
                        {
                            SyncFunction syncFunction = new SyncFunction();
                            syncFunction.dmFunction = functions[prIndex];
                            // register for name changes /////////////////////////
                            syncFunction.dmFunction.NameChanged+=new System.EventHandler<FunctionNameEventArgs>(dmFunction_NameChanged);

                            // The link is stored with the database id so later events can find it
                            // by that id.
                            syncFunction.FunctionId = functionId;
                            syncFunctions.Add(syncFunction);
                            break;
                        }
                     }
                }
            }

            return true;
        }

        /// <summary>
        /// Builds an unattached project device from one database component. It reads component row
        /// 0 for identity, properties row 0 for delays, port settings and comments, and creates one
        /// function per function row. It returns null only when the component query fails.
        /// </summary>
        public IDbDevice CreateComponentFromDb(DatabaseAccess.DatabaseType db, string setOfcodesId)
        {
            //////////////////////////////////////////////////////////
            DatabaseAccess dal = DatabaseAccess.Instance;

            /// 1. component (brand, type, model, controltype) /////////////////
            DataTable components=null;
            // The properties and functions queries below can fail without stopping creation; their
            // data is then simply left at the device's defaults.
            if (!dal.GetComponents(db,setOfcodesId,out components))
            {
                return null;
            }

            IDbDevice newDevice=null;
            // The data manager creates the device, but it is not added to the project here;
            // AddComponentsFromDbToProject does that.
            this.dataManager.CreateDevice(out newDevice);
         
            // Only the first row is read. Brand, type and model are copied without trimming.
            newDevice.Brand = components.Rows[0][MyDbColumnHeaders.BrandName.ToString()].ToString();
            newDevice.DeviceType = components.Rows[0][MyDbColumnHeaders.TypeName.ToString()].ToString();
            newDevice.Model = components.Rows[0][MyDbColumnHeaders.ModelName.ToString()].ToString();

            // Case-insensitive comparison with the Serial string value. Anything else, including
            // an empty value, becomes IR.
            if (string.Compare(components.Rows[0][MyDbColumnHeaders.ControlType.ToString()].ToString(), StringEnum.GetStringValue(DeviceControlType.Serial), true) == 0)
            {
                newDevice.ControlType = DeviceControlType.Serial;
            }
            else
            {
                newDevice.ControlType = DeviceControlType.IR;
            }
            // Disposed as soon as the identity fields are copied.
            components.Dispose();
            components = null;

            /// 2. properties ///////////////////////////
            DataTable componentProperties = null;
            // Delays and port settings are taken from the first properties row.
            if (dal.GetComponentProperties(db, setOfcodesId, out componentProperties))
            {
                // delay general
                uint delay = DatabaseAccess.InterpretDbStringGeneralDelay(componentProperties.Rows[0][MyDbComponentProperties.GenericDelay.ToString()].ToString());
                // The database strings are converted by DatabaseAccess helpers, which
                // AddMissingDevicesToMyDb reverses when writing.
                newDevice.AddDelay(DelayType.General, delay);

                // delay poweron
                delay = DatabaseAccess.InterpretDbStringPowerOnDelay(componentProperties.Rows[0][MyDbComponentProperties.SpecificDelay.ToString()].ToString());
                newDevice.AddDelay(DelayType.PowerOn, delay);

                // portsettings
                DeviceControlType controlType = DatabaseAccess.InterpretDbStringControlType(
                                                                                            componentProperties.Rows[0][MyDbColumnHeaders.ControlType.ToString()].ToString()
                                                                                            );
                // Port settings are built only when the properties row's own control type column
                // reads Serial. This is a separate column from the one on the component row above.
                if (controlType == DeviceControlType.Serial)
                {
                    // A fresh settings object replaces the device's port settings only on the
                    // serial path.
                    DevicePortSettings portSettings = new DevicePortSettings();
                    portSettings.BaudRate = DatabaseAccess.InterpretDbStringBaudRate(componentProperties.Rows[0][MyDbComponentProperties.BaudRate.ToString()].ToString());
                    portSettings.Parity = DatabaseAccess.InterpretDbStringParity(componentProperties.Rows[0][MyDbComponentProperties.Parity.ToString()].ToString());
                    portSettings.Databits = DatabaseAccess.InterpretDbStringDatabits(
                                                                                      componentProperties.Rows[0][MyDbComponentProperties.StartBits.ToString()].ToString()
                                                                                    );
                    portSettings.Stopbits = DatabaseAccess.InterpretDbStringStopbits(
                                                                                      componentProperties.Rows[0][MyDbComponentProperties.StopBits.ToString()].ToString()
                                                                                    );
                    newDevice.PortSettings = portSettings;
                }

                // Any exception while reading or assigning the comment is logged, and the device
                // is still returned without it.
                try
                {
                    newDevice.Comments = componentProperties.Rows[0][MyDbComponentProperties.Comments.ToString()].ToString();
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }

            }
            // The properties table is disposed whether or not the query succeeded, if one was
            // returned.
            if (componentProperties != null)
            {
                componentProperties.Dispose();
                componentProperties = null;
            }



            /// 3. functions ///////////////////////////////////////
            DataTable functions=null;
            // Functions are created for the device's control type decided above. Rows are read in
            // the order the query returns them.
            if (dal.GetComponentFunctions(db, setOfcodesId, out functions))
            {
                // The control type set above chooses which columns are read: serial rows use
                // SerialCode, RepeatFlag and SerialCodeType, while IR rows use IRCode and
                // IsRCSCode. Both read Duration, through different converters.
                switch (newDevice.ControlType)
                {
                    // Each row becomes a new serial function, added straight to the device and not
                    // through a command.
                    case DeviceControlType.Serial:
                        IDbSerialFunction rsFunction = null;
                        foreach (DataRow row in functions.Rows)
                        {
                            // function
                            this.dataManager.CreateSerialFunction(out rsFunction);
                            rsFunction.Name = row[MyDbFunctionHeaders.FunctionName.ToString()].ToString();
                            rsFunction.Command = row[MyDbFunctionHeaders.SerialCode.ToString()].ToString();
                            rsFunction.CommandRepeatDelay = DatabaseAccess.InterpretDbStringRSDuration(row[MyDbFunctionHeaders.Duration.ToString()].ToString());
                            rsFunction.CommandRepeat = DatabaseAccess.InterpretDbStringRepeatFlag(row[MyDbFunctionHeaders.RepeatFlag.ToString()].ToString());
                            rsFunction.CommandType = DatabaseAccess.InterpretDbStringSerialCommandType(row[MyDbFunctionHeaders.SerialCodeType.ToString()].ToString());

                            // add function to device
                            newDevice.AddFunction(rsFunction);
                        }
                        break;
                    // Each row becomes a new IR function; the protected flag comes from IsRCSCode.
                    case DeviceControlType.IR:
                        IDbIrFunction irFunction = null;
                        foreach (DataRow row in functions.Rows)
                        {
                            // function
                            this.dataManager.CreateIrFunction(out irFunction);
                            irFunction.Name = row[MyDbFunctionHeaders.FunctionName.ToString()].ToString();
                            irFunction.ProtectedCode = DatabaseAccess.InterpretDbStringProtected(row[MyDbFunctionHeaders.IsRCSCode.ToString()].ToString());
                            irFunction.IrCode = row[MyDbFunctionHeaders.IRCode.ToString()].ToString();
                            irFunction.IrDuration = DatabaseAccess.InterpretDbStringIRDuration(row[MyDbFunctionHeaders.Duration.ToString()].ToString());

                            // add function to device
                            newDevice.AddFunction(irFunction);
                        }
                        break;
                }
            }

            // Disposed even when the query failed, if a table came back.
            if (functions != null)
            {
                functions.Dispose();
                functions = null;
            }
            return newDevice;
        }

        // used by command handler in SearchMyDatabase.cs
        public static Collection<string> GetFunctionAlias(string functionName)
        {
            // Returns every non-empty AKACodeName value for functionName. The result is an empty
            // collection when the query fails or finds nothing, so callers never receive null.
            Collection<string> alias = new Collection<string>();
            DataTable dbFunctionAlias=null;
            // This query fills the table through a ref parameter, unlike the out parameters used
            // elsewhere.
            if (DatabaseAccess.Instance.GetFunctionAlias(functionName, ref dbFunctionAlias))
            {
                string ak=null;
                foreach (DataRow row in dbFunctionAlias.Rows)
                {
                    ak = row[MyDbFunctionHeaders.AKACodeName.ToString()].ToString();
                    // Null or empty aliases are skipped, so the result can have fewer items than
                    // the table has rows.
                    if (!string.IsNullOrEmpty(ak))
                    {
                        alias.Add(ak);
                    }
                }
                // Disposed only when the query succeeded.
                dbFunctionAlias.Dispose();
                dbFunctionAlias = null;
            }
            return alias;
        }

        /// <summary>
        /// Ends tracking: clears the selection and all lists, detaches NameChanged from every
        /// linked function, then removes the four subscriptions made in the constructor. The
        /// manager receives no further events after this.
        /// </summary>
        public void Close()
        {
            // The selection is cleared before the lists are emptied.
            ResetSelectedDmDevice();
            ResetAllSyncDataStructure();
            // Each removal uses a new delegate instance, which equals the one added in the
            // constructor.
            dataAccess.DbComponentChanged -= new System.EventHandler<DatabaseComponentEventArgs>(dataAccess_DbComponentChanged);
            dataAccess.DbFunctionChanged -= new System.EventHandler<DatabaseFunctionEventArgs>(dataAccess_DbFunctionChanged);
            dataAccess.DbRestored -= new EventHandler<DatabaseRestoreEventArgs>(dataAccess_DbRestored);
            this.DataManager.DeviceListChanged -= new System.EventHandler<DeviceListChangeEventArgs>(dataManager_DeviceListChanged);
         }

        // add a missing device to my database (used by SyncDevice)
        private int AddMissingDevicesToMyDb(IDbDevice device)
        {
            // default add the device back to database, if the device is already there then the database
            // will not allow this to happen because brand, type combined need to be unique
            // default set componentId to -1
            int componentId = -1;
            // Returns the new component id, or -1 when the schema cannot be read, the insert
            // fails, or any exception occurs. For example, a device whose Brand is null throws in
            // Trim, the bare catch turns that into -1, and finally disposes the table.
            DataTable dbTable = null;
            try
            {
                // get the schema ////////////////////////////
                if (!dataAccess.GetTableSchema(DatabaseAccess.DatabaseTable.M_SetOfCodes, out dbTable)) 
                {
                    // No schema means no row can be built; the finally block still runs.
                    return componentId;
                }

                // set column values /////////////////////////////////////
                DataRow row = dbTable.NewRow();
                // Placeholder id sent with the insert; the real id is read back from the same row
                // after the insert.
                row[MyDbColumnHeaders.SetOfCodesID.ToString()] = "-1";
                // The brand, type and model columns receive the trimmed text of the device.
                // SyncDevice later searches with the same trimmed values.
                row[MyDbColumnHeaders.BrandID.ToString()] = device.Brand.Trim();
                row[MyDbColumnHeaders.TypeID.ToString()] = device.DeviceType.Trim();
                row[MyDbColumnHeaders.ModelName.ToString()] = device.Model.Trim();
                // The device's control type is converted to the database's string form.
                row[MyDbColumnHeaders.ControlType.ToString()] = DatabaseAccess.ConvertToDbStringControlType(device.ControlType);

                // component properties
                row[MyDbComponentProperties.GenericDelay.ToString()] = DatabaseAccess.ConvertToDbStringGeneralDelay(device.GetDelay(DelayType.General));
                // Delays and all four serial port values are written even for IR devices.
                row[MyDbComponentProperties.SpecificDelay.ToString()] = DatabaseAccess.ConvertToDbStringPowerOnDelay(device.GetDelay(DelayType.PowerOn));
                row[MyDbComponentProperties.StartBits.ToString()] = DatabaseAccess.ConvertToDbStringDatabits(device.PortSettings.Databits);
                row[MyDbComponentProperties.StopBits.ToString()] = DatabaseAccess.ConvertToDbStringStopbits(device.PortSettings.Stopbits);
                row[MyDbComponentProperties.BaudRate.ToString()] = DatabaseAccess.ConvertToDbStringBaudRate(device.PortSettings.BaudRate);
                row[MyDbComponentProperties.Parity.ToString()] = DatabaseAccess.ConvertToDbStringParity(device.PortSettings.Parity);

                // The new component is stored as not deleted.
                row[MyDbColumnHeaders.IsDelete.ToString()] = "0"; //default false 
                // The comment is written in its own try, so a failure there only logs and the row
                // is still inserted without it.
                try
                {
                    row[MyDbComponentProperties.Comments.ToString()] = device.Comments.Trim();
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }

                // A single row is inserted, which is why the result is read from row 0.
                dbTable.Rows.Add(row);

                // commit //////////////////////////////////
                if (!dataAccess.InsertNewComponent(ref dbTable))
                {
                    // A refused insert returns -1 without reading the row.
                    componentId = -1;
                    return componentId;
                }
                else //return the new componentid
                {
                    // A value that does not parse leaves 0, which SyncDevice treats like a missing
                    // component because it checks for values of zero or less.
                    int.TryParse(dbTable.Rows[0][MyDbColumnHeaders.SetOfCodesID.ToString()].ToString(), out componentId);
                    return componentId;
                }
            }
            catch
            {
                // The exception is swallowed; the finally block disposes the table and -1 is
                // returned after it.
                componentId = -1;
            }
            finally
            {
                // Runs on every path, including the early returns inside try.
                if (dbTable != null)
                {
                    dbTable.Dispose();
                    dbTable = null;
                }
            }
            return componentId;
        }

        // add missing functions to the project (used by SyncDevice)
        private void AddMissingRSFunctiontoProject(Collection<string> functionNames, Collection<string> commands, Collection<uint> durations,
                                                       Collection<bool> repeatFlags, Collection<SerialCommandType> commandTypes, IDbDevice currentDevice)
        {
            // Creates one serial function per name. The other four collections must each hold at
            // least functionNames.Count items at matching indexes.
            IDbSerialFunction newFunction = null;
            for (int i = 0; i < functionNames.Count; i++)
            {
                // Functions are added straight to the device, not through the command manager.
                this.dataManager.CreateSerialFunction(out newFunction);
                newFunction.Name = functionNames[i];
                newFunction.Command = commands[i];
                newFunction.CommandRepeat = repeatFlags[i];
                newFunction.CommandRepeatDelay = durations[i];
                newFunction.CommandType = commandTypes[i];
                // The function is added to the device after all of its fields are set.
                currentDevice.AddFunction(newFunction);
            }
        }

        // add missing functions to the project (used by SyncDevice)
        private void AddMissingIrFunctionstoProject(Collection<string> functionNames, Collection<bool> protectedFlags, Collection<string> codes,
                                                    Collection<IrDuration> durations, IDbDevice currentDevice)
        {
            // Same parallel-index contract as the serial version. The protected flag and code are
            // taken from the same index as the name.
            IDbIrFunction newFunction = null;
            for (int i = 0; i < functionNames.Count; i++)
            {
                this.dataManager.CreateIrFunction(out newFunction);
                newFunction.Name = functionNames[i];
                newFunction.IrDuration = durations[i];
                newFunction.ProtectedCode = protectedFlags[i];
                newFunction.IrCode = codes[i];
                // The new function has no link; the next sync or a device replace builds one.
                currentDevice.AddFunction(newFunction);
            }
        }

        /// <summary>
        /// Drops every link and empties the three lists, so the next sync starts from nothing. It
        /// also clears switchViewOnce, so the next switchView sync runs in full.
        /// </summary>
        private void ResetAllSyncDataStructure()
        {
            // The selection is dropped along with the lists it indexes into.
            selectedDmDevice = null;
            switchViewOnce = false;

            // unregister events in syncFunctions
            for (int i = 0; i < syncComponents.Count; i++)
            {
                // Components without a list are skipped.
                if (syncComponents[i].syncFunctions != null)
                {
                    foreach (SyncFunction function in syncComponents[i].syncFunctions)
                    {
                        // Removing a handler that was never added, as happens for links created in
                        // dataAccess_DbFunctionChanged, has no effect.
                        function.dmFunction.NameChanged -= new System.EventHandler<FunctionNameEventArgs>(dmFunction_NameChanged);
                    }
                    // The link list is emptied and then set to null.
                    syncComponents[i].syncFunctions.Clear();
                    syncComponents[i].syncFunctions = null;
                }
            }
            // All three lists are cleared together to keep their indexes aligned.
            syncComponents.Clear();
            deviceCollection.Clear();
            componentIdList.Clear();
        }

        // mainly used by receiving of IdbFunction and IDbComponent events
        private void ResetSyncState(SyncComponent component)
        {
            // Clears every difference flag on the component, its project device, each link and
            // each linked project function, so the editor stops showing differences. Used when the
            // database component no longer matches or has been deleted.
            int devicesIndex = -1;
            for (int deviceIndex = 0; deviceIndex < syncComponents.Count; deviceIndex++)
            {
                // Compared by reference through object casts, so an overridden Equals or operator
                // is not involved.
                if ((object)(syncComponents[deviceIndex]) == (object)(component))
                {
                    devicesIndex = deviceIndex;
                    break;
                }
            }

            // A component that is not in syncComponents leaves all flags alone.
            if (devicesIndex < 0)
            {
                return;
            }
             
             // sub-tree Project - Database

            component.ResetReason(Device.ReasonForOutOfSync.AllDifferent);

            // device level
            deviceCollection[devicesIndex].ResetReason(Device.ReasonForOutOfSync.AllDifferent);
            // With no link list, only the device-level flags are cleared.
            if (component.syncFunctions == null)
            {
                return;
            }

            // function level
            for (int functionIndex = 0; functionIndex < component.syncFunctions.Count; functionIndex++)
            {
                // Both the link and the project function are cleared, so they stay consistent.
                component.syncFunctions[functionIndex].ResetReason(Function.ReasonForOutOfSync.AllDifferent);
                component.syncFunctions[functionIndex].dmFunction.ResetReason(Function.ReasonForOutOfSync.AllDifferent);
            }
        }

        // mainly used by receiving of IDbFunction and IDbComponent events
        private void SetSyncState(SyncComponent component, int dbComponentId)
        {
            // Recomputes the comment flag and every linked function's flags from the database
            // record dbComponentId. It finds the component's index by reference first and does
            // nothing if the component is not tracked.
            int devicesIndex = -1;
            for (int deviceIndex = 0; deviceIndex < syncComponents.Count; deviceIndex++)
            {
                if ((object)(syncComponents[deviceIndex]) == (object)(component))
                {
                    devicesIndex = deviceIndex;
                    break;
                }
            }
            // A component that is not found leaves all flags unchanged.
            if (devicesIndex < 0)
            {
                return;
            }

            // sub-tree Project - Database
            DataTable comp = null;
            // Properties are fetched from MyDatabase using the id as a string.
            if (!dataAccess.GetComponentProperties(DatabaseAccess.DatabaseType.MyDatabase, dbComponentId.ToString(), out comp))
            {
                return;
            }
            // Exactly one properties row is required. With zero or several rows, the method
            // returns and the previous flags stay.
            if (comp.Rows.Count != 1)
            {
                return;
            }

            // 1. Device level ///////////////////////////////////////////////////////////

            // comments
            try
            {
                // The database side is trimmed but the project comment is not. A database value
                // "Living room " matches a project "Living room", but a project "Living room " is
                // flagged as different.
                if (comp.Rows[0][MyDbComponentProperties.Comments.ToString()].ToString().Trim().Equals(deviceCollection[devicesIndex].Comments))
                {
                    // Matching comments clear the bit on both the link component and the device.
                    component.ResetReason(Device.ReasonForOutOfSync.CommentDiffers);
                    deviceCollection[devicesIndex].ResetReason(Device.ReasonForOutOfSync.CommentDiffers);
                }
                else
                {
                    // Differing comments set the bit on both the link component and the device.
                    component.SetReason(Device.ReasonForOutOfSync.CommentDiffers);
                    deviceCollection[devicesIndex].SetReason(Device.ReasonForOutOfSync.CommentDiffers);
                }
            }
            catch (Exception ex)
            {
                // A read failure, such as a null project comment, is logged and the function
                // comparison below still runs.
                Log.Exception(ex);
            }

            // 2. Function level //////////////////////////////////////////////////
            if (component.syncFunctions == null)
            {
                // Without links there is nothing to compare at function level.
                return;
            }

            // All functions of the component are fetched, with no name filter.
            DataTable functions = null;
            if (!dataAccess.GetComponentFunctions(DatabaseAccess.DatabaseType.MyDatabase, dbComponentId.ToString(), out functions))
            {
                return;
            }

            // Rows are matched to links by CodeLinkID, never by name. A project function without a
            // matching row keeps its old flags.
            int functionId;
            int functionsIndex;
            // compare by functionId key
            foreach (DataRow row in functions.Rows)
            {
                // Reset for each row so that a failed parse cannot reuse the previous row's id.
                functionId = -1;
                int.TryParse(row[MyDbFunctionHeaders.CodeLinkID.ToString()].ToString(), out functionId);
                // Rows with a CodeLinkID of zero or less cannot be linked and are skipped.
                if (functionId <= 0)
                {
                    continue;
                }
                // Only the first link with this id is compared; the break below ends the search.
                for (functionsIndex = 0; functionsIndex < component.syncFunctions.Count; functionsIndex++)
                {
                    // compare key
                    if (component.syncFunctions[functionsIndex].FunctionId == functionId)
                    {
                        // The linked function's own Type, not the device control type, picks the
                        // comparison.
                        switch (component.syncFunctions[functionsIndex].dmFunction.Type)
                        {
                            case FunctionType.IR:
                                // The linked project function is cast to IR so its code,
                                // protection and duration can be read.
                                IDbIrFunction irFunction = component.syncFunctions[functionsIndex].dmFunction as IDbIrFunction;

                                // compare //////////
                                bool isProtected = DatabaseAccess.InterpretDbStringProtected(row[MyDbFunctionHeaders.IsRCSCode.ToString()].ToString());
                                // The IR code text is compared below ignoring case.
                                string ircode = row[MyDbFunctionHeaders.IRCode.ToString()].ToString();
                                // The duration converter returns an IrDuration, which is compared
                                // with Equals.
                                IrDuration duration = DatabaseAccess.InterpretDbStringIRDuration(row[MyDbFunctionHeaders.Duration.ToString()].ToString());

                                // compare duration and ircodes
                                if (!(irFunction.ProtectedCode.Equals(isProtected)) ||
                                    ((!irFunction.ProtectedCode)&&
                                    string.Compare(ircode, irFunction.IrCode, true) != 0))
                                {
                                    // CommandDiffers is set when the protection flags differ, or
                                    // when both sides are unprotected and the codes differ
                                    // ignoring case. If both sides are protected, the codes are
                                    // not compared: "A1" and "B2" still count as in sync.
                                    irFunction.SetReason(Function.ReasonForOutOfSync.CommandDiffers);
                                    component.syncFunctions[functionsIndex].SetReason(Function.ReasonForOutOfSync.CommandDiffers);
                                }
                                else
                                {
                                    irFunction.ResetReason(Function.ReasonForOutOfSync.CommandDiffers);
                                    component.syncFunctions[functionsIndex].ResetReason(Function.ReasonForOutOfSync.CommandDiffers);
                                }

                                // Duration differences are tracked apart from command differences,
                                // so one function can carry both bits.
                                if (!(duration.Equals(irFunction.IrDuration)))
                                {
                                    irFunction.SetReason(Function.ReasonForOutOfSync.DurationDiffers);
                                    component.syncFunctions[functionsIndex].SetReason(Function.ReasonForOutOfSync.DurationDiffers);
                                }
                                else
                                {
                                    irFunction.ResetReason(Function.ReasonForOutOfSync.DurationDiffers);
                                    component.syncFunctions[functionsIndex].ResetReason(Function.ReasonForOutOfSync.DurationDiffers);
                                }
                                break;

                            // Serial functions compare repeat, delay, code type and command text
                            // separately.
                            case FunctionType.Serial:
                                // The linked project function is cast to serial to read its
                                // command data.
                                IDbSerialFunction rsFunction = component.syncFunctions[functionsIndex].dmFunction as IDbSerialFunction;

                                // compare //////////
                                bool repeatFlag = DatabaseAccess.InterpretDbStringRepeatFlag(row[MyDbFunctionHeaders.RepeatFlag.ToString()].ToString());
                                // The database repeat delay, as a number.
                                uint repeatDelay = DatabaseAccess.InterpretDbStringRSDuration(row[MyDbFunctionHeaders.Duration.ToString()].ToString());
                                // The database code type, compared below together with the command
                                // text.
                                SerialCommandType codeType = DatabaseAccess.InterpretDbStringSerialCommandType(row[MyDbFunctionHeaders.SerialCodeType.ToString()].ToString());
                                // The command text, compared below case-sensitively.
                                string command = row[MyDbFunctionHeaders.SerialCode.ToString()].ToString();

                                // RepeatDiffers reflects only the repeat flag itself.
                                if (!(rsFunction.CommandRepeat.Equals(repeatFlag)))
                                {
                                    rsFunction.SetReason(Function.ReasonForOutOfSync.RepeatDiffers);
                                    component.syncFunctions[functionsIndex].SetReason(Function.ReasonForOutOfSync.RepeatDiffers);
                                }
                                else
                                {
                                    rsFunction.ResetReason(Function.ReasonForOutOfSync.RepeatDiffers);
                                    component.syncFunctions[functionsIndex].ResetReason(Function.ReasonForOutOfSync.RepeatDiffers);
                                }

                                // The delay is compared only when both sides repeat. With project
                                // repeat true and delay 100 against database repeat false and
                                // delay 200, RepeatDiffers is set and DurationDiffers is cleared.
                                if ((rsFunction.CommandRepeat && repeatFlag != false) &&
                                     rsFunction.CommandRepeatDelay != repeatDelay)
                                {
                                    rsFunction.SetReason(Function.ReasonForOutOfSync.DurationDiffers);
                                    component.syncFunctions[functionsIndex].SetReason(Function.ReasonForOutOfSync.DurationDiffers);
                                }
                                else
                                {
                                    rsFunction.ResetReason(Function.ReasonForOutOfSync.DurationDiffers);
                                    component.syncFunctions[functionsIndex].ResetReason(Function.ReasonForOutOfSync.DurationDiffers);
                                }

                                // Either a different code type or different command text, compared
                                // case-sensitively, sets CommandDiffers.
                                if (codeType != rsFunction.CommandType ||
                                    !rsFunction.Command.Equals(command))
                                {
                                    rsFunction.SetReason(Function.ReasonForOutOfSync.CommandDiffers);
                                    component.syncFunctions[functionsIndex].SetReason(Function.ReasonForOutOfSync.CommandDiffers);
                                }
                                else
                                {
                                    rsFunction.ResetReason(Function.ReasonForOutOfSync.CommandDiffers);
                                    component.syncFunctions[functionsIndex].ResetReason(Function.ReasonForOutOfSync.CommandDiffers);
                                }
                                break;
                        }
                        // Stops after the first link with this id, so one row updates one link per
                        // component.
                        break;
                    }
                }
            }
        }

        // synchronizes a device from the project with a device from the database
        private void SyncDevice(IDbDevice device)
        {
            // The device's slot in the three lists, found or created below.
            int index = -1;
            // Stays -1 unless a stored id is reused, which forces the database lookup below.
            int componentId = -1;

            // A device that is not tracked yet is appended to all three lists with id -1 and a
            // fresh SyncComponent, and is then looked up like any other.
            if ((deviceCollection != null) && (!deviceCollection.Contains(device)))
            {
                // add, something has gone terribly wrong, i.e. 
                // brand, model, device type does not match
                index = deviceCollection.Count;
                // The device is appended at the same index as its id and component entries.
                deviceCollection.Insert(index, device);

                // default set
                componentIdList.Insert(index, -1);

                // need to add this to the the syncComponent as well
                SyncComponent syncComponent = new SyncComponent();
                // The new component has no link list until this method builds it further down.
                syncComponents.Insert(index, syncComponent);
                
            }
            else
            {
                // A tracked device that was mismatched or removed is revived: its flags are
                // cleared and its id is reset, so it is looked up again by brand, type and model.
                index = deviceCollection.IndexOf(device);
                // Clearing these flags makes the device visible to the lookup methods again.
                if (syncComponents[index].mismatched || syncComponents[index].removed)
                {
                    // The revived device must find its component again, since the old id may no
                    // longer fit.
                    syncComponents[index].mismatched = false;
                    syncComponents[index].removed = false;
                    // default set
                    componentIdList[index] = -1;
                }
                else
                {
                    // Otherwise the stored id is reused. It may still be -1, which leads to a
                    // fresh lookup.
                    componentId = componentIdList[index];
                }
            }


            // Only devices without a usable id search the database.
            if (componentId<0)
            {
                ///  get the components from myDb ////////////////
                string brand = device.Brand.Trim();
                // Brand, type and model are trimmed before the lookup, the same way
                // AddMissingDevicesToMyDb writes them.
                string type = device.DeviceType.Trim();
                string model = device.Model.Trim();
                // The control type is converted to the database's string form for the query.
                string controlType = DatabaseAccess.ConvertToDbStringControlType(device.ControlType);

                ///////////////////////////////////////////////////////
                DataTable components=null;
                // The first matching row's SetOfCodesID is taken; a value that does not parse
                // leaves 0.
                if (dataAccess.GetComponents(DatabaseAccess.DatabaseType.MyDatabase,brand, type, model, controlType, out components))
                {
                    int.TryParse(components.Rows[0][MyDbColumnHeaders.SetOfCodesID.ToString()].ToString(), out componentId);
                }

                // add missing device into Database
                if (componentId <= 0 && switchView)
                {
                    // Only in switchView mode is a device that is absent from the database written
                    // into it.
                    componentId = AddMissingDevicesToMyDb(device);
                }

                // With no component, the device keeps id -1 and its previous links. No flags are
                // recomputed for it.
                if (componentId <= 0)
                {
                    // return with out updating the componentIdList
                    // the project now contains a device which is not in the database
                    return;
                }
                // The found or newly created id is stored at this device's index.
                componentIdList[index] = componentId;
            }


            /// 2. properties ///////////////////////////
            DataTable componentProperties = null;
            // The call's result is not checked; only a null table stops the sync. Values are read
            // from row 0.
            dataAccess.GetComponentProperties(DatabaseAccess.DatabaseType.MyDatabase, componentId.ToString(), out componentProperties);
            // Without properties the method stops before any function is compared or linked.
            if (componentProperties == null)
            {
                return;
            }

            // delay general
            uint generaldelay = DatabaseAccess.InterpretDbStringGeneralDelay(componentProperties.Rows[0][MyDbComponentProperties.GenericDelay.ToString()].ToString());
            // Delays are copied from the database into the project when they differ. Database
            // values win, and no out-of-sync flag is set for them, unlike comments.
            if (device.GetDelay(DelayType.General) != generaldelay)
            {
                device.AddDelay(DelayType.General, generaldelay);
            }

            // delay poweron
            generaldelay = DatabaseAccess.InterpretDbStringPowerOnDelay(componentProperties.Rows[0][MyDbComponentProperties.SpecificDelay.ToString()].ToString());
            // The power-on delay is compared and copied in the same way as the general delay.
            if (device.GetDelay(DelayType.PowerOn) != generaldelay)
            {
                device.AddDelay(DelayType.PowerOn, generaldelay);
            }

            // portsettings
            DevicePortSettings portSettings = device.PortSettings;
            // The StartBits column supplies the data bits value, the same column
            // CreateComponentFromDb reads for data bits.
            Rs232Databits databits = DatabaseAccess.InterpretDbStringDatabits(
                                                                              componentProperties.Rows[0][MyDbComponentProperties.StartBits.ToString()].ToString()
                                                                              );
            // Each port field is overwritten with the database value when it differs.
            if (portSettings.Databits != databits)
            {
                portSettings.Databits = databits;
            }
            Rs232Stopbits stopbits = DatabaseAccess.InterpretDbStringStopbits(
                                                                              componentProperties.Rows[0][MyDbComponentProperties.StopBits.ToString()].ToString()
                                                                              );
            if (portSettings.Stopbits != stopbits)
            {
                portSettings.Stopbits = stopbits;
            }

            Rs232BaudRate baudrate = DatabaseAccess.InterpretDbStringBaudRate(componentProperties.Rows[0][MyDbComponentProperties.BaudRate.ToString()].ToString());
            if (portSettings.BaudRate != baudrate)
            {
                portSettings.BaudRate = baudrate;
            }

            Rs232Parity parity = DatabaseAccess.InterpretDbStringParity(componentProperties.Rows[0][MyDbComponentProperties.Parity.ToString()].ToString());
            if (portSettings.Parity != parity)
            {
                portSettings.Parity = parity;
            }

            // The settings are read from the device again, and the updated object is assigned back
            // only when IsSameAs reports a difference.
            DevicePortSettings currentPortSettings = device.PortSettings;
            if (!currentPortSettings.IsSameAs(portSettings))
            {
                device.PortSettings = portSettings;
            }

            // comments
            try
            {
                // Both sides are trimmed here. A null on either side throws, and the empty catch
                // below leaves the comment flags as they were.
                if (device.Comments.Trim() != componentProperties.Rows[0][MyDbComponentProperties.Comments.ToString()].ToString().Trim())
                {
                    // The comment is never copied into the project here; a difference only sets
                    // the flag, which UpdateConflictInProject can later resolve.
                    device.SetReason(Device.ReasonForOutOfSync.CommentDiffers);
                    syncComponents[index].SetReason(Device.ReasonForOutOfSync.CommentDiffers);
                }
                else
                {
                    device.ResetReason(Device.ReasonForOutOfSync.CommentDiffers);
                    syncComponents[index].ResetReason(Device.ReasonForOutOfSync.CommentDiffers);
                }
            }
            catch
            {
            }

            // These are the project functions as they are before any database-only functions are
            // added at the end of this method.
            Collection<IDbFunction> functions;
            // Only the project functions are fetched here; the database rows come from the two
            // queries below.
            device.GetFunctions(out functions);

            // build the list of function names used to query the corresponding functions ////
            StringBuilder sb = new StringBuilder();
            // Builds a quoted, comma-separated name list, doubling single quotes inside names.
            // Names Power and Kid's give ", 'Power', 'Kid''s'", and removing the first character
            // leaves " 'Power', 'Kid''s'".
            foreach (IDbFunction f in functions)
            {
                // Each single quote in a name is doubled, the standard escape for a quote inside
                // an SQL string literal.
                string fname = f.Name.Replace("'","''");
                sb.Append(", '"+fname + "'");
            }
            // Only a non-empty list loses its leading comma.
            if (sb.Length > 0)
            {
                // Only the leading comma is removed; the following space stays in the list.
                sb = sb.Remove(0, 1); // remove first char
            }
            // These lists collect database rows for the first query; they are indexed together and
            // passed on to the AddMissing helpers.
            Collection<string> missingFunctionNames = new Collection<string>();
            Collection<string> missingCommands = new Collection<string>();
            Collection<IrDuration> missingDurations = new Collection<IrDuration>();
            Collection<uint> missingRSDurations = new Collection<uint>();
            Collection<bool> missingRepeatFlags = new Collection<bool>();
            Collection<bool> missingProtectedFlags = new Collection<bool>();
            Collection<SerialCommandType> missingRSCodeType = new Collection<SerialCommandType>();

            // A single table variable is reused by both function queries below.
            DataTable componentFunctions = null;
            // Starts true so that the later checks depend on what the queries actually return.
            bool res = true;
            // With names, the query is passed the list and true, and its rows fill the missing
            // lists used to add database-only functions to the project.
            if (sb.Length > 0)
            {
                // The function list string and the flag true select the first set of rows.
                res = dataAccess.GetComponentFunctions(DatabaseAccess.DatabaseType.MyDatabase, componentId.ToString(), sb.ToString(), true, out componentFunctions);
            }
            else if (sb.Length == 0)
            {
                // With no project functions, every database function of the component counts as
                // missing.
                res = dataAccess.GetComponentFunctions(DatabaseAccess.DatabaseType.MyDatabase, componentId.ToString(), out componentFunctions);
            }
            // When the query fails, the missing lists stay empty and nothing is added to the
            // project.
            if (res)
            {
                // The device control type, not each row, decides which columns are read.
                switch (device.ControlType)
                {
                    // IR rows fill the name, code, protection and duration lists.
                    case DeviceControlType.IR:
                        // get all functions out of database (that do not match the ones from the project 
                        foreach (DataRow row in componentFunctions.Rows)
                        {
                            // All four IR lists grow together, one item per row, so index i
                            // matches across them.
                            missingFunctionNames.Add(row[MyDbFunctionHeaders.FunctionName.ToString()].ToString());
                            missingCommands.Add(row[MyDbFunctionHeaders.IRCode.ToString()].ToString());
                            missingProtectedFlags.Add(DatabaseAccess.InterpretDbStringProtected(row[MyDbFunctionHeaders.IsRCSCode.ToString()].ToString()));
                            missingDurations.Add(DatabaseAccess.InterpretDbStringIRDuration(row[MyDbFunctionHeaders.Duration.ToString()].ToString()));
                        }
                        break;
                    // Serial rows fill the name, command, repeat, code type and delay lists.
                    case DeviceControlType.Serial:
                        // get all functions out of database (that do not match the ones from the project 
                        foreach (DataRow row in componentFunctions.Rows)
                        {
                            // All five serial lists grow together, one item per row.
                            missingFunctionNames.Add(row[MyDbFunctionHeaders.FunctionName.ToString()].ToString());
                            missingCommands.Add(row[MyDbFunctionHeaders.SerialCode.ToString()].ToString());
                            missingRepeatFlags.Add(DatabaseAccess.InterpretDbStringRepeatFlag(row[MyDbFunctionHeaders.RepeatFlag.ToString()].ToString()));
                            missingRSCodeType.Add(DatabaseAccess.InterpretDbStringSerialCommandType(row[MyDbFunctionHeaders.SerialCodeType.ToString()].ToString()));
                            missingRSDurations.Add(DatabaseAccess.InterpretDbStringRSDuration(row[MyDbFunctionHeaders.Duration.ToString()].ToString()));

                        }
                        break;
                }
            }

            // gather data for synchronization
            Collection<string> missingFunctionNames2 = new Collection<string>();
            // The second set of lists holds the database rows whose names match project functions,
            // including their CodeLinkID, and is read by index j in the linking loop below.
            Collection<string> missingCommands2 = new Collection<string>();
            Collection<IrDuration> missingDurations2 = new Collection<IrDuration>();
            Collection<uint> missingRSDurations2 = new Collection<uint>();
            Collection<bool> missingRepeatFlags2 = new Collection<bool>();
            Collection<bool> missingProtectedFlags2= new Collection<bool>();
            Collection<SerialCommandType> missingRSCodeType2 = new Collection<SerialCommandType>();
            // Ids are kept as strings and parsed when a link is made.
            Collection<string> missingFunctionIds2 = new Collection<string>();

            // The same name list with false selects the second set of rows. With no names, res
            // keeps its earlier value, but the block below is skipped anyway.
            if (sb.Length > 0)
            {
                // This query reuses the componentFunctions variable and replaces the table from
                // the first query.
                res = dataAccess.GetComponentFunctions(DatabaseAccess.DatabaseType.MyDatabase, componentId.ToString(), sb.ToString(), false, out componentFunctions);
            }
            // Both a non-empty name list and a successful query are needed before the second lists
            // are filled.
            if (sb.Length > 0 && res)
            {
                // Again the device control type decides which columns are read.
                switch (device.ControlType)
                {
                    // IR rows fill the id, name, code, protection and duration lists.
                    case DeviceControlType.IR:
                        // get all functions out of database that match the ones from the project
                        foreach (DataRow row in componentFunctions.Rows)
                        {
                            // The id comes first so that index j maps a name to its database id.
                            missingFunctionIds2.Add(row[MyDbFunctionHeaders.CodeLinkID.ToString()].ToString());
                            missingFunctionNames2.Add(row[MyDbFunctionHeaders.FunctionName.ToString()].ToString());
                            missingCommands2.Add(row[MyDbFunctionHeaders.IRCode.ToString()].ToString());
                            missingProtectedFlags2.Add(DatabaseAccess.InterpretDbStringProtected(row[MyDbFunctionHeaders.IsRCSCode.ToString()].ToString()));

                            missingDurations2.Add(DatabaseAccess.InterpretDbStringIRDuration(row[MyDbFunctionHeaders.Duration.ToString()].ToString()));
                            // Filler values keep the repeat and code-type lists the same length as
                            // the name list. The IR loop below does not read them.
                            missingRepeatFlags2.Add(false);  // unused dummy value
                            missingRSCodeType2.Add(SerialCommandType.Ascii);  // unused dummy value
                        }
                        break;
                    // Serial rows fill the id, name, command, delay, repeat and code-type lists.
                    case DeviceControlType.Serial:
                        // get all functions out of database that match the ones from the project
                        foreach (DataRow row in componentFunctions.Rows)
                        {
                            // The id is stored per row for the serial link step below.
                            missingFunctionIds2.Add(row[MyDbFunctionHeaders.CodeLinkID.ToString()].ToString());
                            missingFunctionNames2.Add(row[MyDbFunctionHeaders.FunctionName.ToString()].ToString());
                            missingCommands2.Add(row[MyDbFunctionHeaders.SerialCode.ToString()].ToString());
                            missingRSDurations2.Add(DatabaseAccess.InterpretDbStringRSDuration(row[MyDbFunctionHeaders.Duration.ToString()].ToString()));
                            missingRepeatFlags2.Add(DatabaseAccess.InterpretDbStringRepeatFlag(row[MyDbFunctionHeaders.RepeatFlag.ToString()].ToString()));
                            missingRSCodeType2.Add(DatabaseAccess.InterpretDbStringSerialCommandType(row[MyDbFunctionHeaders.SerialCodeType.ToString()].ToString()));
                            // Filler protected flag; the serial loop does not read it.
                            missingProtectedFlags2.Add(false); // dummy
                        }
                        break;
                }
            }
            // Reset discards the remaining table's rows and columns once its values have been
            // copied into the lists.
            if (componentFunctions != null)
            {
                // Only the table held in the variable at this point is reset.
                componentFunctions.Reset();
            }


            /// remove previous syncfunctions ////////////
            if (syncComponents[index].syncFunctions != null)
            {
                // The old links are discarded and their NameChanged handlers removed, so every
                // link and FunctionId is rebuilt by this pass.
                foreach (SyncFunction syncFunction in syncComponents[index].syncFunctions)
                {
                    syncFunction.dmFunction.NameChanged -= new System.EventHandler<FunctionNameEventArgs>(dmFunction_NameChanged);
                }
                // The old list is emptied before the reference to it is dropped.
                syncComponents[index].syncFunctions.Clear();
                syncComponents[index].syncFunctions = null;
            }

            // The new list is attached to the component before it is filled.
            Collection<SyncFunction> syncFunctions = new Collection<SyncFunction>();
            syncComponents[index].syncFunctions = syncFunctions;

            // Every project function gets one link, whether or not the database has a match. An
            // unmatched link keeps FunctionId -1 unless switchView inserts the function into the
            // database.
            for (int i = 0; i < functions.Count; i++)
            {
                // Each function's own Type picks the IR or serial branch.
                switch (functions[i].Type)
                {
                    // IR branch: find or create a link, match it to a database row by name, and
                    // compare or insert.
                    case FunctionType.IR:
                        #region IRFUNCTION
                        // The project function is cast to IR to read its name, code, protection
                        // and duration.
                        IDbIrFunction irFunction = functions[i] as IDbIrFunction;

                        // find or create the sync function
                        int irSyncIndex = -1;
                        // Because the list is new, a link is found here only when the same
                        // function object appeared earlier in functions.
                        for (int k = 0; k < syncFunctions.Count && irSyncIndex < 0; k++)
                        {
                            if (syncFunctions[k].dmFunction.Equals(irFunction))
                            {
                                irSyncIndex = k;
                            }
                        }
                        // A new link starts at FunctionId -1 and subscribes to renames, so
                        // dmFunction_NameChanged can recompare it.
                        if (irSyncIndex < 0)
                        {
                            SyncFunction newsyncfunction = new SyncFunction();
                            newsyncfunction.dmFunction = irFunction;
                            newsyncfunction.dmFunction.NameChanged+=new System.EventHandler<FunctionNameEventArgs>(dmFunction_NameChanged);
                            syncFunctions.Add(newsyncfunction);
                            irSyncIndex = syncFunctions.Count - 1;
                        }

                        // matching function by function name
                        string dbIrCode = "";
                        // Defaults stay in place only when no row matches, and they are not read
                        // in that case.
                        IrDuration dbIrDuration = new IrDuration(IrDurationType.WhilePressed, 0u);
                        bool dbProtected = false;
                        int functionId = -1;
                        bool irFound = false;
                        // Scans rows whose names match ignoring case, skipping a database id that
                        // an earlier project function already holds. If the project has "Play"
                        // twice and the database has one "Play" with id 40, the first gets 40 and
                        // the second stays unlinked.
                        for (int j = 0; j < missingFunctionNames2.Count && !irFound; j++)
                        {
                            // Names are compared ignoring case.
                            if (string.Compare(missingFunctionNames2[j].ToString(), irFunction.Name, true) == 0)
                            {
                                // A value that does not parse leaves 0 as the id.
                                int.TryParse(missingFunctionIds2[j], out functionId);
                                // Marks a candidate row; the check below can still reject it.
                                irFound = true;

                                // a database function can only be linked once
                                for (int k = 0; k < syncFunctions.Count; k++)
                                {
                                    // If an earlier link already holds this id, the row is
                                    // rejected and the scan moves on to later rows with the same
                                    // name.
                                    if (functionId == syncFunctions[k].FunctionId)
                                    {
                                        irFound = false;
                                        break;
                                    }
                                }
                                // Values are copied only from the row that is accepted.
                                if (irFound)
                                {
                                    dbIrCode = missingCommands2[j];
                                    dbProtected = missingProtectedFlags2[j];
                                    dbIrDuration = missingDurations2[j];
                                }
                            }
                        }

                        // Unmatched in switchView mode: the project function is written to the
                        // database as a new function of this component.
                        if (!irFound && switchView)
                        {
                            // Synchronize backwards from "empty" device perspective 

                            // do not add invalid name
                            if (irFunction.Name.Trim().Length <= 0)
                            {
                                // A blank or whitespace name is skipped, and its link stays at -1.
                                continue;
                            }

                            // insert function into database
                            DataTable dbschemaFunctions = null;
                            // Without the function grid schema, this function stays unlinked and
                            // the loop moves on.
                            if (!dataAccess.GetTableSchema(DatabaseAccess.DatabaseTable.V_FunctionsGrid, out dbschemaFunctions))
                            {
                                continue;
                            }
                            // One new row is built in the schema's shape.
                            DataRow newFunction = dbschemaFunctions.NewRow();
                            // Placeholder id; the real CodeLinkID is read back from row 0 after
                            // the insert.
                            newFunction[MyDbFunctionHeaders.CodeLinkID.ToString()] = "-1";
                            newFunction[MyDbFunctionHeaders.FunctionName.ToString()] = irFunction.Name;
                            newFunction[MyDbFunctionHeaders.IRCode.ToString()] = irFunction.IrCode;
                            newFunction[MyDbFunctionHeaders.Duration.ToString()] = DatabaseAccess.ConvertToDbStringIRDuration(irFunction.IrDuration);
                            newFunction[MyDbFunctionHeaders.IsRCSCode.ToString()] = DatabaseAccess.ConvertToDbStringProtected(irFunction.ProtectedCode);

                            // dummmy
                            newFunction[MyDbFunctionHeaders.RepeatFlag.ToString()] = "0";

                            // Lowered for the duration of the insert so that
                            // dataAccess_DbFunctionChanged does not treat a notification in this
                            // window as a project insert; it is raised again on both outcomes.
                            submit = false;
                            dbschemaFunctions.Rows.Add(newFunction);

                            // On failure the flag is restored and the link stays unlinked.
                            if (!dataAccess.InsertNewFunctions(componentId.ToString(), ref dbschemaFunctions))
                            {
                                submit = true;
                                continue;
                            }
                            else
                            {
                                // The flag is raised again before the row is read back.
                                submit = true;

                                // name is not allowed to have duplicate names. maybe it is changed in the database. lets update the device
                                if (dbschemaFunctions.Rows[0][MyDbFunctionHeaders.FunctionName.ToString()].ToString() != irFunction.Name)
                                {
                                    // When the database stores a different name, the project
                                    // function is renamed to match through a FunctionNameCommand
                                    // submitted by this manager. dmFunction_NameChanged ignores
                                    // renames that this manager initiates.
                                    FunctionNameCommand cmd = new FunctionNameCommand(
                                        dbschemaFunctions.Rows[0][MyDbFunctionHeaders.FunctionName.ToString()].ToString(),
                                        irFunction as Function);

                                    // The rename is submitted through the project's command
                                    // manager.
                                    this.Project.CommandManager.SubmitCommand(this, cmd, false);
                                }

                                // update functionid in the syncFunction
                                int.TryParse(dbschemaFunctions.Rows[0][MyDbFunctionHeaders.CodeLinkID.ToString()].ToString(), out functionId);
                                // The link takes the id returned by the database; a value that
                                // does not parse gives 0.
                                syncFunctions[irSyncIndex].FunctionId = functionId;
                            }
                        }
                        else if (irFound)
                        {
                            // Matched: the link takes the row's id, and flags are set with the
                            // same rules as SetSyncState. Protected codes are not compared, and
                            // duration is tracked separately.
                            syncFunctions[irSyncIndex].FunctionId = functionId;

                           // check for ircode, duration differences ////////////////
                            if (!irFunction.ProtectedCode.Equals(dbProtected) ||
                                (!irFunction.ProtectedCode &&
                                 string.Compare(dbIrCode, irFunction.IrCode, true) != 0))
                            {
                                // Protection differences, or code differences between unprotected
                                // functions, set CommandDiffers on both the function and the link.
                                functions[i].SetReason(Function.ReasonForOutOfSync.CommandDiffers);
                                syncFunctions[irSyncIndex].SetReason(Function.ReasonForOutOfSync.CommandDiffers);
                            }
                            else
                            {
                                functions[i].ResetReason(Function.ReasonForOutOfSync.CommandDiffers);
                                syncFunctions[irSyncIndex].ResetReason(Function.ReasonForOutOfSync.CommandDiffers);
                            }

                            // Duration is compared with Equals.
                            if (!(dbIrDuration.Equals(irFunction.IrDuration)))
                            {
                                functions[i].SetReason(Function.ReasonForOutOfSync.DurationDiffers);
                                syncFunctions[irSyncIndex].SetReason(Function.ReasonForOutOfSync.DurationDiffers);
                            }
                            else
                            {
                                functions[i].ResetReason(Function.ReasonForOutOfSync.DurationDiffers);
                                syncFunctions[irSyncIndex].ResetReason(Function.ReasonForOutOfSync.DurationDiffers);
                            }
                        }
                        #endregion
                        break;
                    case FunctionType.Serial:
                        #region RSFUNCTION
                        // Serial branch: the same steps as the IR branch, using serial fields.
                        IDbSerialFunction rsFunction = functions[i] as IDbSerialFunction;

                        // find or create the sync function
                        int rsSyncIndex = -1;
                        // Finds a link for this function object, or creates one below.
                        for (int k = 0; k < syncFunctions.Count && rsSyncIndex < 0; k++)
                        {
                            if (syncFunctions[k].dmFunction.Equals(rsFunction))
                            {
                                rsSyncIndex = k;
                            }
                        }
                        // A new link starts unlinked and subscribes to renames.
                        if (rsSyncIndex < 0)
                        {
                            SyncFunction rssyncfunction = new SyncFunction();
                            rssyncfunction.dmFunction = rsFunction;
                            rssyncfunction.dmFunction.NameChanged+=new System.EventHandler<FunctionNameEventArgs>(dmFunction_NameChanged);
                            syncFunctions.Add(rssyncfunction);
                            rsSyncIndex = syncFunctions.Count - 1;
                        }

                        // matching function by function name
                        string dbCommand = "";
                        // Defaults stay in place only when no row matches.
                        uint dbRepeatDelay = 0u;
                        bool dbRepeatFlag = false;
                        SerialCommandType dbCodeType = SerialCommandType.Hex;
                        int functionId2 = -1;
                        bool rsFound = false;
                        // Name matching ignores case, and a database id already held by another
                        // link is rejected, as in the IR branch.
                        for (int j = 0; j < missingFunctionNames2.Count && !rsFound; j++)
                        {
                            if (string.Compare(missingFunctionNames2[j].ToString(), rsFunction.Name, true) == 0)
                            {
                                int.TryParse(missingFunctionIds2[j], out functionId2);
                                rsFound = true;

                                // a database function can only be linked once
                                for (int k = 0; k < syncFunctions.Count; k++)
                                {
                                    if (functionId2 == syncFunctions[k].FunctionId)
                                    {
                                        rsFound = false;
                                        break;
                                    }
                                }
                                if (rsFound)
                                {
                                    dbCommand = missingCommands2[j];
                                    dbRepeatFlag = missingRepeatFlags2[j];
                                    dbRepeatDelay = missingRSDurations2[j];
                                    dbCodeType = missingRSCodeType2[j];
                                }
                            }
                        }

                        // Unmatched in switchView mode: the serial function is inserted into the
                        // database.
                        if (!rsFound && switchView)
                        {
                            // Synchronize backwards from "empty" device perspective 

                            // do not add invalid name
                            if (rsFunction.Name.Trim().Length <= 0)
                            {
                                // A blank or whitespace name is not inserted.
                                continue;
                            }

                            // insert function into database
                            DataTable dbschemaFunctions = null;
                            // Without the schema, this function is left unlinked.
                            if (!dataAccess.GetTableSchema(DatabaseAccess.DatabaseTable.V_FunctionsGrid, out dbschemaFunctions))
                            {
                                continue;
                            }
                            DataRow newFunction = dbschemaFunctions.NewRow();
                            newFunction[MyDbFunctionHeaders.CodeLinkID.ToString()] = "-1";
                            newFunction[MyDbFunctionHeaders.FunctionName.ToString()] = rsFunction.Name;
                            newFunction[MyDbFunctionHeaders.SerialCode.ToString()] = rsFunction.Command;
                            newFunction[MyDbFunctionHeaders.Duration.ToString()] = DatabaseAccess.ConvertToDbStringRSDuration(rsFunction.CommandRepeatDelay);
                            newFunction[MyDbFunctionHeaders.RepeatFlag.ToString()] = DatabaseAccess.ConvertToDbStringRepeatFlag(rsFunction.CommandRepeat);
                            newFunction[MyDbFunctionHeaders.SerialCodeType.ToString()] = DatabaseAccess.ConvertToDbStringSerialCommandType(rsFunction.CommandType);

                            // The insert is bracketed by the submit flag, as in the IR branch.
                            submit = false;
                            dbschemaFunctions.Rows.Add(newFunction);
                            // On failure the flag is restored and the link stays unlinked.
                            if (!dataAccess.InsertNewFunctions(componentId.ToString(), ref dbschemaFunctions))
                            {
                                submit = true;
                                continue;
                            }
                            else
                            {
                                // The flag is raised again before the row is read back.
                                submit = true;

                                // name is not allowed to have duplicate names. maybe it is changed in the database. lets update the device
                                if (dbschemaFunctions.Rows[0][MyDbFunctionHeaders.FunctionName.ToString()].ToString() != rsFunction.Name)
                                {
                                    // Takes the database's name if it was changed on insert.
                                    FunctionNameCommand cmd = new FunctionNameCommand(
                                        dbschemaFunctions.Rows[0][MyDbFunctionHeaders.FunctionName.ToString()].ToString(),
                                        rsFunction as Function);

                                    this.Project.CommandManager.SubmitCommand(this, cmd, false);
                                }

                                // update functionid in the syncFunction
                                int.TryParse(dbschemaFunctions.Rows[0][MyDbFunctionHeaders.CodeLinkID.ToString()].ToString(), out functionId2);
                                // The link takes the returned id; a value that does not parse
                                // gives 0.
                                syncFunctions[rsSyncIndex].FunctionId = functionId2;
                            }
                        }
                        else if (rsFound)
                        {
                            // Matched: repeat, delay and command flags follow the same rules as
                            // SetSyncState.
                            syncFunctions[rsSyncIndex].FunctionId = functionId2;
                           // check for rscommand, duration, serialtype differences ////////////////
                            if (!rsFunction.CommandRepeat.Equals(dbRepeatFlag))
                            {
                                // RepeatDiffers reflects only the repeat flag.
                                functions[i].SetReason(Function.ReasonForOutOfSync.RepeatDiffers);
                                syncFunctions[rsSyncIndex].SetReason(Function.ReasonForOutOfSync.RepeatDiffers);
                            }
                            else
                            {
                                functions[i].ResetReason(Function.ReasonForOutOfSync.RepeatDiffers);
                                syncFunctions[rsSyncIndex].ResetReason(Function.ReasonForOutOfSync.RepeatDiffers);
                            }

                            // The delay is compared only when both sides repeat.
                            if ((rsFunction.CommandRepeat && dbRepeatFlag != false) &&
                                 rsFunction.CommandRepeatDelay != dbRepeatDelay)
                            {
                                functions[i].SetReason(Function.ReasonForOutOfSync.DurationDiffers);
                                syncFunctions[rsSyncIndex].SetReason(Function.ReasonForOutOfSync.DurationDiffers);
                            }
                            else
                            {
                                functions[i].ResetReason(Function.ReasonForOutOfSync.DurationDiffers);
                                syncFunctions[rsSyncIndex].ResetReason(Function.ReasonForOutOfSync.DurationDiffers);
                            }

                            // A different code type or command text sets CommandDiffers; the text
                            // is compared case-sensitively.
                            if (dbCodeType != rsFunction.CommandType ||
                                !rsFunction.Command.Equals(dbCommand))
                            {
                                functions[i].SetReason(Function.ReasonForOutOfSync.CommandDiffers);
                                syncFunctions[rsSyncIndex].SetReason(Function.ReasonForOutOfSync.CommandDiffers);
                            }
                            else
                            {
                                functions[i].ResetReason(Function.ReasonForOutOfSync.CommandDiffers);
                                syncFunctions[rsSyncIndex].ResetReason(Function.ReasonForOutOfSync.CommandDiffers);
                            }
                        }
                        #endregion
                        break;
                }
            }

            // Database-only functions are copied into the project only in a normal sync and only
            // before any switchView sync has completed. They are added after the linking loop, so
            // they get no link in this pass.
            if (missingFunctionNames.Count > 0 &&
                (!switchView)&&(!(switchViewOnce)))
            {
                // The device control type chooses which set of parallel lists is passed.
                switch (device.ControlType)
                {
                    case DeviceControlType.IR:
                        // The IR helper receives the name, protection, code and duration lists.
                        AddMissingIrFunctionstoProject(missingFunctionNames, missingProtectedFlags, missingCommands, missingDurations, device);
                        break;
                    case DeviceControlType.Serial:
                        // The serial helper receives the name, command, delay, repeat and
                        // code-type lists.
                        AddMissingRSFunctiontoProject(missingFunctionNames, missingCommands, missingRSDurations, missingRepeatFlags, missingRSCodeType, device);
                        break;
                }
            }
        }

        // used by ConnectToDatabase.cs /////////////////////////////////////////////////////////////
        internal bool UpdateConflictInProject(int componentId, string comments)
        {
            // Resolves a comment conflict by copying the database comment into the first device
            // with this id. Returns true only when a change was submitted; false when the id is
            // unknown, the cast fails, the comments are already equal, or the command is refused.
            int index = -1;
            // search matching device from componentId /////////////
            for (int i = 0; i < componentIdList.Count; i++)
            {
                // Only the first device with this id is updated, even if several share it.
                if (componentIdList[i] == componentId)
                {
                    index = i;
                    break;
                }
            }
            // did not find matching device
            if (index < 0)
            {
                return false;
            }
            // The command needs a concrete Device, so any other implementation returns false.
            Device dev = deviceCollection[index] as Device;

            // no device found. problem with project state
            if (dev == null)
            {
                return false;
            }

            // Plain string inequality: a difference only in case or whitespace still triggers an
            // update.
            if (dev.Comments != comments)
            {
                // Submitted through the command manager with the same two-argument form plus a
                // false flag used by the other conflict methods.
                DeviceCommentUpdateCommand cmdCommentUpdate = new DeviceCommentUpdateCommand(dev, comments);
                // A refused command is disposed here.
                if (!Project.CommandManager.SubmitCommand(this, cmdCommentUpdate, false))
                {
                    cmdCommentUpdate.Dispose();
                    cmdCommentUpdate = null;
                    return false;
                }
                // The flag is cleared only after the command is accepted.
                syncComponents[index].ResetReason(Device.ReasonForOutOfSync.CommentDiffers);
                dev.ResetReason(Device.ReasonForOutOfSync.CommentDiffers);
                return true;
            }
            // Equal comments need no update, and false is returned.
            return false;
        }

        // used by ConnectToDatabase.cs /////////////////////////////////////////////////////////////
        internal bool UpdateConflictInProject(string ircode, bool isprotected, IrDuration irduration, int componentId, int functionId)
        { 
            // find all matching devices    
            Collection<int> componentIndexes = new Collection<int>();
            // Pushes database IR values into every project function linked to functionId, across
            // all devices with this component id, as one undoable command.
            for (int index = 0; index < componentIdList.Count; index++)
            {
                if (componentIdList[index] == componentId)
                {
                    componentIndexes.Add(index);
                }
            }
            // An unknown component id returns false before any link lists are read.
            if (componentIndexes.Count <= 0)
            {
                return false;
            }

            // store those needed for function update /////////////////////////////////
            Collection<int> functionsIndexes = new Collection<int>();
            // Functions whose values already match are skipped, so only differing ones are
            // changed.
            Collection<Function> functions = new Collection<Function>();
            SyncComponent syncComponent = null;
            // Each device is checked in turn; at most one function per device is collected.
            foreach (int index in componentIndexes)
            {
                syncComponent = syncComponents[index];

                // The loop reads syncFunctions without a null check, so each matching device needs
                // a link list.
                for (int i = 0; i < syncComponent.syncFunctions.Count; i++)
                {
                    // search by functionId
                    if ( syncComponent.syncFunctions[i].FunctionId == functionId &&
                        syncComponent.syncFunctions[i].dmFunction != null)
                    {
                        // A link with this id that is not an IrFunction stops the search in this
                        // device.
                        IrFunction irFunction = syncComponent.syncFunctions[i].dmFunction as IrFunction;
                        // A non-IR link ends the scan for this device without collecting anything.
                        if (irFunction == null)
                        {
                            // should not happen
                            break;
                        }
                        // eliminate the matched functions
                        if (irduration.Equals(irFunction.IrDuration) && 
                            (irFunction.ProtectedCode.Equals(isprotected))
                            &&(isprotected || string.Compare(ircode, irFunction.IrCode, true) == 0)
                                )
                        {
                            // Already matching: duration equal, protection equal, and either
                            // protected or the codes equal ignoring case. The scan then continues
                            // in case another link carries the same id.
                            continue;
                        }

                        // The first differing link in this device is collected, and the scan of
                        // this device stops.
                        functionsIndexes.Add(i);
                        functions.Add(syncComponent.syncFunctions[i].dmFunction as Function); 
                        break;
                    }
                }
            }
            // When every linked function already matches, no command is built and false is
            // returned.
            if (functions.Count == 0)
            {
                return false;
            }
             // One command updates every collected function together.
             FunctionUpdateCommand cmdFunctionUpdate = new FunctionUpdateCommand(functions,
                                                                                ircode,
                                                                                isprotected,
                                                                                irduration);
            // Flags stay as they were when the command is refused.
            if (!Project.CommandManager.SubmitCommand(this, cmdFunctionUpdate, false))
            {
                cmdFunctionUpdate.Dispose();
                cmdFunctionUpdate = null;
                return false;
            }


            //reset sync state ////////////////////
            foreach (int index in componentIndexes)
            {
                // Clears all flags on every link with this id in the matched devices, including
                // links that already matched. For example, if devices X and Y share component 12
                // and only X differs, the command changes X and both are cleared.
                syncComponent = syncComponents[index];

                for (int i = 0; i < syncComponent.syncFunctions.Count; i++)
                {
                    // search by functionId
                    if (syncComponent.syncFunctions[i].FunctionId == functionId)
                    {
                        // Both the link and the project function are cleared.
                        syncComponent.syncFunctions[i].ResetReason(Function.ReasonForOutOfSync.AllDifferent);
                        syncComponent.syncFunctions[i].dmFunction.ResetReason(Function.ReasonForOutOfSync.AllDifferent);
                    }
                }
            }
            // True means a command was accepted.
            return true;
        }

        /// <summary>
        /// Serial counterpart of the IR overload: it collects differing links with this id across
        /// all devices with componentid, updates them in one command, and then clears their flags.
        /// </summary>
        internal bool UpdateConflictInProject(string rsCommand, bool repeatFlag, uint repeatDelay, SerialCommandType codeType, int componentid, int functionId)
        {
            // find all matching devices    
            Collection<int> componentIndexes = new Collection<int>();
            // Every device with this component id is collected.
            for (int index = 0; index < componentIdList.Count; index++)
            {
                if (componentIdList[index] == componentid)
                {
                    componentIndexes.Add(index);
                }
            }
            if (componentIndexes.Count <= 0)
            {
                return false;
            }

            // store those needed for function update /////////////////////////////////
            Collection<int> functionsIndexes = new Collection<int>();
            Collection<Function> functions = new Collection<Function>();
            SyncComponent syncComponent = null;
            foreach (int index in componentIndexes)
            {
                syncComponent = syncComponents[index];

                // As in the IR overload, syncFunctions must be non-null for each matching device.
                for (int i = 0; i < syncComponent.syncFunctions.Count; i++)
                {
                    // search by functionId
                    if (syncComponent.syncFunctions[i].FunctionId == functionId &&
                        syncComponent.syncFunctions[i].dmFunction != null)
                    {
                        // A non-serial link with this id stops the search in this device.
                        SerialFunction rsFunction = syncComponent.syncFunctions[i].dmFunction as SerialFunction;
                        if (rsFunction == null)
                        {
                            // should not happen
                            break;
                        }
                        // collect the mismatched functions
                        if (!rsFunction.CommandRepeat.Equals(repeatFlag) ||
                            (rsFunction.CommandRepeat && repeatFlag != false &&
                            rsFunction.CommandRepeatDelay != repeatDelay) ||
                            (codeType != rsFunction.CommandType ||
                            !rsFunction.Command.Equals(rsCommand))
                            )
                        {
                            // Collected when the repeat flag differs, when both repeat with
                            // different delays, or when the code type or command text
                            // (case-sensitive) differs, the same test SyncDevice uses for its
                            // flags.
                            functionsIndexes.Add(i);
                            functions.Add(syncComponent.syncFunctions[i].dmFunction as Function);
                            break;
                        }
                    }
                }
            }
            if (functions.Count == 0)
            {
                return false;
            }
            // One command applies all four database values to every collected function.
            FunctionUpdateCommand cmdFunctionUpdate = new FunctionUpdateCommand(functions,
                                                                                rsCommand,
                                                                                repeatFlag,
                                                                                repeatDelay,
                                                                                codeType);
            if (!Project.CommandManager.SubmitCommand(this, cmdFunctionUpdate, false))
            {
                cmdFunctionUpdate.Dispose();
                cmdFunctionUpdate = null;
                return false;
            }


            //reset sync state ////////////////////
            foreach (int index in componentIndexes)
            {
                // Flags are cleared only after the command is accepted, on every link with this
                // id.
                syncComponent = syncComponents[index];

                for (int i = 0; i < syncComponent.syncFunctions.Count; i++)
                {
                    // search by functionId
                    if (syncComponent.syncFunctions[i].FunctionId == functionId)
                    {
                        // Both the link and the project function are cleared.
                        syncComponent.syncFunctions[i].ResetReason(Function.ReasonForOutOfSync.AllDifferent);
                        syncComponent.syncFunctions[i].dmFunction.ResetReason(Function.ReasonForOutOfSync.AllDifferent);
                    }
                }
            }
            return true;
        }

        // by projecteditform when the user selects different controltype for conflict resolution
        internal bool UpadateConflictInProject(int componentid, DeviceControlType controlType)
        {
            // find all matching devices    
            Collection<int> componentIndexes = new Collection<int>();
            // Only devices with this id and the requested control type take part; others sharing
            // the id are left out.
            for (int index = 0; index < componentIdList.Count; index++)
            {
                if (componentIdList[index] == componentid && 
                    deviceCollection[index].ControlType==controlType)
                {
                    componentIndexes.Add(index);
                }
            }
            if (componentIndexes.Count <= 0)
            {
                return false;
            }

            SyncComponent syncComponent = null; 
            DataTable componentFunctions;
            // The database is queried once per matching device that has links.
            foreach (int index in componentIndexes)
            {
                syncComponent = syncComponents[index];
                // Devices without a link list are skipped.
                if (syncComponent.syncFunctions != null)
                {
                    componentFunctions = null;
                    // Each link is resolved against the full function list of the component.
                    if (DatabaseAccess.Instance.GetComponentFunctions(DatabaseAccess.DatabaseType.MyDatabase, componentid.ToString(), out componentFunctions))
                    {
                        for (int i = 0; i < syncComponent.syncFunctions.Count; i++)
                        {
                            // Only links whose project function reports it is not synced with MyDb
                            // are resolved.
                            if (syncComponent.syncFunctions[i].dmFunction != null &&
                                (!syncComponent.syncFunctions[i].dmFunction.SyncedWithMyDb))
                            {
                                // Only positive ids can match a database row.
                                int functionId = syncComponent.syncFunctions[i].FunctionId;
                                if (functionId > 0)
                                {
                                    // Rows are matched by comparing CodeLinkID as text with the
                                    // link id.
                                    foreach (DataRow row in componentFunctions.Rows)
                                    {
                                        // Each matching row hands its values to the overload for
                                        // the control type.
                                        if (row[MyDbFunctionHeaders.CodeLinkID.ToString()].ToString().Equals(functionId.ToString()))
                                        {
                                            switch (controlType)
                                            {
                                                case DeviceControlType.IR:
                                                    string ircode = row[MyDbFunctionHeaders.IRCode.ToString()].ToString();
                                                    bool isprotected = DatabaseAccess.InterpretDbStringProtected(row[MyDbFunctionHeaders.IsRCSCode.ToString()].ToString());
                                                    IrDuration irduration = DatabaseAccess.InterpretDbStringIRDuration(row[MyDbFunctionHeaders.Duration.ToString()].ToString());

                                                    // This overload scans every device with the id
                                                    // again, not just the current one.
                                                    UpdateConflictInProject(ircode, isprotected, irduration,componentid, functionId);
                                                    break;
                                                case DeviceControlType.Serial:
                                                    string rscommand = row[MyDbFunctionHeaders.SerialCode.ToString()].ToString();
                                                    bool repeatflag = DatabaseAccess.InterpretDbStringRepeatFlag(row[MyDbFunctionHeaders.RepeatFlag.ToString()].ToString());
                                                    uint repeatdelay = DatabaseAccess.InterpretDbStringRSDuration(row[MyDbFunctionHeaders.Duration.ToString()].ToString());
                                                    SerialCommandType codetype = DatabaseAccess.InterpretDbStringSerialCommandType(row[MyDbFunctionHeaders.SerialCodeType.ToString()].ToString());

                                                    // Serial values from the row are passed to the
                                                    // serial overload.
                                                    UpdateConflictInProject(rscommand, repeatflag, repeatdelay, codetype, componentid, functionId);
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Returns true whenever at least one device qualified, whether or not anything
            // changed.
            return true;
        }

        // PRIVATE CALLBACKS /////////////////////////////////////////////////////
        private void dataAccess_DbComponentChanged(object sender, DatabaseComponentEventArgs e)
        {
            // check if applicable /////////////////
            if (SolutionManager.Instance.ActiveProject == null || this.dataManager != SolutionManager.Instance.ActiveProject.DataManager)
            {
                return;
            }

            // Get the corresponding devices from this project first
            Collection<int> deviceIndexes = new Collection<int>();
            // Handles a change to one database component for every project device tracked with
            // that id. Events for other projects are ignored by the check above.
            for (int i = 0; i < componentIdList.Count; i++)
            {
                if (componentIdList[i] == e.ComponentId)
                {
                    deviceIndexes.Add(i);
                }
            }
            if (deviceIndexes.Count <= 0)
            {
                return;
            }

            SyncComponent syncComponent = null;
            foreach (int deviceIndex in deviceIndexes)
            {
                // Each device with this id is processed in turn.
                syncComponent = syncComponents[deviceIndex];

                // check if brand, type, model and/or control type has changed
                if (e.BrandChanged || e.DeviceTypeChanged || e.ModelChanged || e.ControlTypeChanged)
                {
                    // it has changed: check if it is still the same component
                    if (!deviceCollection[deviceIndex].Brand.Equals(e.Brand) ||
                        !deviceCollection[deviceIndex].DeviceType.Equals(e.DeviceType) ||
                        !deviceCollection[deviceIndex].Model.Equals(e.Model) ||
                        deviceCollection[deviceIndex].ControlType != e.ControlType)
                    {
                        // reset sync state of UI
                        syncComponent.mismatched = true;

                        // Brand, type, model or control type no longer match, compared
                        // case-sensitively. The device is hidden from lookups and all its flags
                        // are cleared.
                        ResetSyncState(syncComponent);
                    }
                    else
                    {
                        // set sync with UI
                        syncComponent.mismatched = false;

                        // The identity still matches, so the device is shown again and its comment
                        // and function flags are recomputed.
                        SetSyncState(syncComponent, componentIdList[deviceIndex]);
                    }
                }

                // check if delay, port settings or comment has changed
                if (e.GeneralDelayChanged)
                {
                    // Delays are copied into the project device whether or not it is mismatched,
                    // and without a command.
                    deviceCollection[deviceIndex].AddDelay(DelayType.General, e.GeneralDelay);
                }
                if (e.PowerOnDelayChanged)
                {
                    deviceCollection[deviceIndex].AddDelay(DelayType.PowerOn, e.PowerOnDelay);
                }

                // Port settings are taken from the event in the same way.
                if (e.PortSettingsChanged)
                {
                    // The settings object from the event is assigned to the device directly.
                    deviceCollection[deviceIndex].PortSettings = e.PortSettings;
                }

                // A comment change is compared only for devices that still match their component.
                if (e.CommentChanged && (!syncComponent.mismatched))
                {
                    // update sync state of UI
                    SetSyncState(syncComponent, componentIdList[deviceIndex]);
                }
                // Deleting clears the flags and undeleting recomputes them; removed then follows
                // the event.
                if (e.DeleteState)
                {
                    if (e.IsDeleted)
                    {
                        ResetSyncState(syncComponents[deviceIndex]);
                    }
                    else
                    {
                        SetSyncState(syncComponents[deviceIndex], componentIdList[deviceIndex]);
                    }

                    // The removed flag hides or shows the device in the lookups.
                    syncComponents[deviceIndex].removed = e.IsDeleted;
                }
            }
        }

        /// <summary>
        /// Applies one database function change to every project device with that component id. It
        /// picks one of three paths: insert (only while submit is true), delete, or update.
        /// </summary>
        private void dataAccess_DbFunctionChanged(object sender, DatabaseFunctionEventArgs e)
        {
            // check if applicable ///////////////////////////////
            if (SolutionManager.Instance.ActiveProject == null || this.dataManager != SolutionManager.Instance.ActiveProject.DataManager)
            {
                return;
            }

            // get number of matching IDbDevices that have the same ids
            Collection<int> deviceIndexes = new Collection<int>();
            // Every device with this component id is collected.
            for (int i = 0; i < componentIdList.Count; i++)
            {
                if (componentIdList[i] == e.ComponentId)
                {
                    deviceIndexes.Add(i);
                }
            }

            if (deviceIndexes.Count <= 0)
            {
                return;
            }

            SyncComponent syncComponent;

            // An insert notification while submit is false does not take this path and falls to
            // the update path below.
            if (e.Insert&&submit)
            {
                // Add functions to my devices
                Collection<Device> devices = new Collection<Device>();
                // Every device with this id is checked for eligibility.
                foreach (int index in deviceIndexes)
                {
                    syncComponent = syncComponents[index];

                    // only accept if is not mismatched and where we have created a place holder for functions in database
                    if (!syncComponent.mismatched && syncComponent.syncFunctions != null)
                    {
                        // Only matching devices that have a link list receive the new function.
                        devices.Add(deviceCollection[index] as Device);
                    }
                }
                // With no eligible device, no command is built.
                if (devices.Count == 0)
                {
                    return;
                }

                FunctionInsertCommand cmd;
                // The first device's control type chooses the IR or serial form of the command for
                // all the devices.
                if (devices[0].ControlType == DeviceControlType.IR)
                {
                    cmd = new FunctionInsertCommand(
                                                    devices,
                                                    e.FunctionName,
                                                    e.IrCode,
                                                    e.IsProtected,
                                                    e.IrDuration
                                                   );
                }
                else
                {
                    cmd = new FunctionInsertCommand(
                                                    devices,
                                                    e.FunctionName,
                                                    e.SerialCommand,
                                                    e.SerialType,
                                                    e.RepeatFlag,
                                                    e.RepeatDelay
                                                   );
                }
                // If the command is refused, no links are added.
                if (!this.Project.CommandManager.SubmitCommand(this, cmd, false))
                {
                    cmd.Dispose();
                    cmd = null;
                    return;
                }

                // update syncFunctions list
                for (int i = 0; i < deviceIndexes.Count; i++)
                {
                    // The same eligibility test as above, so links are added exactly to the
                    // devices that got the function.
                    if (syncComponents[deviceIndexes[i]].mismatched || syncComponents[deviceIndexes[i]].syncFunctions == null)
                    {
                        continue;
                    }
                    /// get the last function //// 
                    Collection<IDbFunction> functions = null;
                    // The device is read from the same index as its component entry.
                    IDbDevice dev = deviceCollection[deviceIndexes[i]];
                    dev.GetFunctions(out functions);

                    // The new link is created without a NameChanged subscription.
                    SyncFunction syncFunction = new SyncFunction();
                    // The code links the last function of each device, taking it to be the one the
                    // command just added.
                    syncFunction.dmFunction = functions[functions.Count - 1];
                    syncFunction.FunctionId = e.FunctionId;
                    syncComponents[deviceIndexes[i]].syncFunctions.Add(syncFunction);
                }
            }

            else if (e.DeleteState)
            {
                // delete functions from my devices
                Collection<Device> devices = new Collection<Device>();
                // Delete path: the first link with this id in each eligible device identifies the
                // project function to remove.
                Collection<Function> functions = new Collection<Function>();
                foreach (int index in deviceIndexes)
                {
                    syncComponent = syncComponents[index];

                    // Only matching devices that have a link list are searched.
                    if (!syncComponent.mismatched && syncComponent.syncFunctions != null)
                    // normal processing, project is synchronized with db
                    {
                         for (int i = 0; i < syncComponent.syncFunctions.Count; i++)
                        {
                            if (syncComponent.syncFunctions[i].FunctionId == e.FunctionId)
                            {
                                // Functions and devices are collected in pairs for the delete
                                // command.
                                functions.Add(syncComponent.syncFunctions[i].dmFunction as Function);
                                devices.Add(deviceCollection[index] as Device);
                                break;
                            }
                        }
                    }
                }

                // With nothing linked, no command is built.
                if (devices.Count == 0 || functions.Count==0)
                {
                    return;
                }

                // find corresponding functions to functionIds in projectstore
                FunctionDeleteCommand cmd = new FunctionDeleteCommand(devices, functions);
                // If the command is refused, the links stay in place.
                if (!this.Project.CommandManager.SubmitCommand(this, cmd, false))
                {
                    cmd.Dispose();
                    cmd = null;
                    return;
                }

                // update sync funtion list
                foreach (int index in deviceIndexes)
                {
                    // After the delete, the same links are dropped, one per device.
                    syncComponent = syncComponents[index];

                    if (!syncComponent.mismatched && syncComponent.syncFunctions != null)
                    // normal processing, project is synchronized with db
                    {
                        for (int i = 0; i < syncComponent.syncFunctions.Count; i++)
                        {
                            if (syncComponent.syncFunctions[i].FunctionId == e.FunctionId)
                            {
                                // Removing by index is safe because the loop exits right after.
                                syncComponent.syncFunctions.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
             }
            else 
            {
                // update functionname, repeatflag, duration, code, controltype and duration of functions
                SyncComponent currentCmp = null;
                // Update path: the first link with this id in each eligible device is recompared
                // against the event.
                foreach (int index in deviceIndexes)
                {
                    currentCmp = syncComponents[index];

                    // Devices that are mismatched or have no links are skipped.
                    if (!currentCmp.mismatched && currentCmp.syncFunctions != null) // normal processing, project is synchronized with db
                    {
                        for (int i = 0; i < currentCmp.syncFunctions.Count; i++)
                        {
                            if (currentCmp.syncFunctions[i].FunctionId == e.FunctionId) // update data in function
                            {
                                // UpdateInternalTables does the comparison for this link.
                                UpdateInternalTables(currentCmp, i, e);
                                break;
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Recomputes one link's flags from the values in a function-change event, and renames the
        /// project function when the database name changed. Only serial and IR functions are
        /// handled; any other type returns without changes.
        /// </summary>
        private void UpdateInternalTables(SyncComponent component, int functionindex, DatabaseFunctionEventArgs e)
        {
            // A null component or negative index leaves everything unchanged.
            if (component == null || functionindex<0)
            {
                return;
            }
            // The index is used as given.
            IDbFunction function = component.syncFunctions[functionindex].dmFunction;
            IDbSerialFunction rsFunction = null;
            IDbIrFunction irFunction = null;
            // The function type is found with is checks.
            if (function is IDbSerialFunction)
            {
                rsFunction = function as IDbSerialFunction;
            }
            else if (function is IDbIrFunction)
            {
                irFunction = function as IDbIrFunction;
            }
            // A function of neither type is left unchanged.
            if (rsFunction == null && irFunction == null)
            {
                return;
            }

            // functionname
            if (e.NameChanged && (!(e.FunctionName.Equals(function.Name))))
            {
                // need to update name change from database 
                FunctionNameCommand cmd = new FunctionNameCommand(
                                                                    e.FunctionName,
                                                                    function as Function
                                                                 );
                // The rename is submitted by this manager, so dmFunction_NameChanged ignores it; a
                // refused command is disposed and the other checks still run.
                if (!this.Project.CommandManager.SubmitCommand(this, cmd, false))
                {
                    cmd.Dispose();
                    cmd = null;
                }
            }

            // repeatflag
            if (e.SerialRepeatChanged && rsFunction != null)
            {
                // The repeat flag is compared only when the event reports it changed, and only for
                // serial functions.
                if (rsFunction.CommandRepeat != e.RepeatFlag)
                {
                    component.syncFunctions[functionindex].SetReason(Function.ReasonForOutOfSync.RepeatDiffers);
                    function.SetReason(Function.ReasonForOutOfSync.RepeatDiffers);
                }
                else
                {
                    component.syncFunctions[functionindex].ResetReason(Function.ReasonForOutOfSync.RepeatDiffers);

                    function.ResetReason(Function.ReasonForOutOfSync.RepeatDiffers);
                }
            }

            // controltype, code, 
            if (e.SerialTypeChanged || e.CodeChanged || e.ProtectionChanged)
            {
                // For serial functions, a changed type or code is compared as both type and
                // command text.
                if (rsFunction != null)
                {
                    // A protection change alone does not touch serial flags.
                    if (e.SerialTypeChanged || e.CodeChanged)
                    {
                        if (rsFunction.CommandType != e.SerialType ||
                            !rsFunction.Command.Equals(e.SerialCommand))
                        {
                            component.syncFunctions[functionindex].SetReason(Function.ReasonForOutOfSync.CommandDiffers);
                            function.SetReason(Function.ReasonForOutOfSync.CommandDiffers);
                        }
                        else
                        {
                            component.syncFunctions[functionindex].ResetReason(Function.ReasonForOutOfSync.CommandDiffers);
                            function.ResetReason(Function.ReasonForOutOfSync.CommandDiffers);
                        }
                    }
                }
                // For IR functions, only the code text is compared, ignoring case; the event's
                // protection value is not read here.
                if (irFunction != null)
                {
                    // Either a code change or a protection change triggers the comparison.
                    if (e.CodeChanged || e.ProtectionChanged)
                    {
                        // A case-insensitive comparison of the project code with the event code.
                        if (string.Compare(irFunction.IrCode, e.IrCode, true) != 0)
                        {
                            component.syncFunctions[functionindex].SetReason(Function.ReasonForOutOfSync.CommandDiffers);
                            function.SetReason(Function.ReasonForOutOfSync.CommandDiffers);
                        }
                        else
                        {
                            component.syncFunctions[functionindex].ResetReason(Function.ReasonForOutOfSync.CommandDiffers);
                            function.ResetReason(Function.ReasonForOutOfSync.CommandDiffers);
                        }
                    }
                }
            }

            // duration (depends also on repeat flag)
            if (e.DurationChanged)
            {
                // The serial delay is compared only when both the project function and
                // e.RepeatFlag repeat.
                if (rsFunction != null)
                {
                    // e.RepeatFlag is read here even when SerialRepeatChanged is false.
                    if ((rsFunction.CommandRepeat && e.RepeatFlag) &&
                          rsFunction.CommandRepeatDelay != e.RepeatDelay)
                    {
                        component.syncFunctions[functionindex].SetReason(Function.ReasonForOutOfSync.DurationDiffers);
                        function.SetReason(Function.ReasonForOutOfSync.DurationDiffers);
                    }
                    else
                    {
                        component.syncFunctions[functionindex].ResetReason(Function.ReasonForOutOfSync.DurationDiffers);
                        function.ResetReason(Function.ReasonForOutOfSync.DurationDiffers);
                    }
                }
                else if (!irFunction.IrDuration.IsSameAs(e.IrDuration))
                {
                    // The IR duration is compared with IsSameAs here, while the other methods use
                    // Equals.
                    component.syncFunctions[functionindex].SetReason(Function.ReasonForOutOfSync.DurationDiffers);
                    function.SetReason(Function.ReasonForOutOfSync.DurationDiffers);
                }
                else
                {
                    component.syncFunctions[functionindex].ResetReason(Function.ReasonForOutOfSync.DurationDiffers);
                    function.ResetReason(Function.ReasonForOutOfSync.DurationDiffers);
                }
            }

            // If delete state has changed and functiondata is still  in database
            // Sync as "if new function was added to database" case.
            if (e.DeleteState)
            {
                // set function id as invalid
                component.syncFunctions[functionindex].FunctionId = -1;
                // reset all functions from a previously mismatched devices.
                if (e.IsDeleted)
                {
                    // A deletion unlinks the function and clears the project function's flags; the
                    // link's own flags are left as they are.
                    function.ResetReason(Function.ReasonForOutOfSync.AllDifferent);
                }
            }
        }

        /// <summary>
        /// Recompares a renamed project function against its linked database row. Links are keyed
        /// by id, so a rename does not relink; the new name is not used in the comparison.
        /// </summary>
        void dmFunction_NameChanged(object sender, FunctionNameEventArgs e)
        {
            // Renames submitted by this manager are ignored.
            if (e.Initiator == this)
            {
                return;
            }

            // Only renames flagged as modified are handled.
            if (e.Modified)
            {    
                // The sender must be a concrete Function; anything else is ignored.
                Function function = sender as Function;
                if (function == null)
                {
                    return;
                }

                // The owning device is found through Parent, and an untracked device is ignored.
                IDbDevice dev = function.Parent as Device;
                if (dev == null)
                {
                    return;
                }

                // The device must be one this manager tracks.
                int deviceIndex = deviceCollection.IndexOf(dev);
                if (deviceIndex < 0)
                {
                    return;
                }
                // not synced with database. no need to compare to see what changed
                if (syncComponents[deviceIndex].removed || syncComponents[deviceIndex].mismatched)
                {
                    // A device that is removed or mismatched is not compared.
                    return;
                }
                SyncComponent syncComponent = syncComponents[deviceIndex];
                if (syncComponent.syncFunctions == null)
                {
                    return;
                }

                // Only the link that holds this function object is recompared.
                for (int i = 0; i < syncComponent.syncFunctions.Count; i++)
                {
                    // Links are compared by the function object, using Equals.
                    if (syncComponent.syncFunctions[i].dmFunction.Equals(function))
                    {
                        DataTable functions = null;
                        // All functions of the device's component are fetched.
                        if (!dataAccess.GetComponentFunctions(DatabaseAccess.DatabaseType.MyDatabase, componentIdList[deviceIndex].ToString(), out functions))
                        {
                            return;
                        }

                        // The rows are scanned for the one whose CodeLinkID matches the link.
                        foreach (DataRow row in functions.Rows)
                        {
                            int functionId = -1;
                            int.TryParse(row[MyDbFunctionHeaders.CodeLinkID.ToString()].ToString(), out functionId);
                            // Rows that cannot be linked, or that belong to other links, are
                            // skipped until the link's own row is found.
                            if (functionId < 1 || functionId != syncComponent.syncFunctions[i].FunctionId)
                            {
                                // not a valid db schema or the previously stored function are not valid (should not happend, but could if user has been editing the database 
                                // and device simultaneously when offline
                                continue;
                            }
                            // The function's own Type picks the comparison.
                            switch (function.Type)
                            {
                                case FunctionType.IR:
                                    IrFunction irFunction = function as IrFunction;

                                    // compare //////////
                                    string ircode = row[MyDbFunctionHeaders.IRCode.ToString()].ToString();
                                    bool isProtected = DatabaseAccess.InterpretDbStringProtected(row[MyDbFunctionHeaders.IsRCSCode.ToString()].ToString());
                                    IrDuration irDuration = DatabaseAccess.InterpretDbStringIRDuration(row[MyDbFunctionHeaders.Duration.ToString()].ToString());

                                    // Same IR rule as SetSyncState: protection must match, and
                                    // unprotected codes must match ignoring case.
                                    if (!irFunction.ProtectedCode.Equals(isProtected) ||
                                        (!irFunction.ProtectedCode &&string.Compare(ircode, irFunction.IrCode, true) != 0))
                                    {
                                        irFunction.SetReason(Function.ReasonForOutOfSync.CommandDiffers);
                                        syncComponent.syncFunctions[i].SetReason(Function.ReasonForOutOfSync.CommandDiffers);
                                    }
                                    else
                                    {
                                        irFunction.ResetReason(Function.ReasonForOutOfSync.CommandDiffers);
                                        syncComponent.syncFunctions[i].ResetReason(Function.ReasonForOutOfSync.CommandDiffers);
                                    }

                                    // The IR duration is compared with Equals.
                                    if (!(irDuration.Equals(irFunction.IrDuration)))
                                    {
                                        irFunction.SetReason(Function.ReasonForOutOfSync.DurationDiffers);
                                        syncComponent.syncFunctions[i].SetReason(Function.ReasonForOutOfSync.DurationDiffers);
                                    }
                                    else
                                    {
                                        irFunction.ResetReason(Function.ReasonForOutOfSync.DurationDiffers);
                                        syncComponent.syncFunctions[i].ResetReason(Function.ReasonForOutOfSync.DurationDiffers);
                                    }
                                    break;

                                case FunctionType.Serial:
                                    SerialFunction rsFunction = function as SerialFunction;

                                    // compare //////////
                                    string rscommand = row[MyDbFunctionHeaders.SerialCode.ToString()].ToString();
                                    uint repeatDelay = DatabaseAccess.InterpretDbStringRSDuration(row[MyDbFunctionHeaders.Duration.ToString()].ToString());
                                    bool repeatFlag = DatabaseAccess.InterpretDbStringRepeatFlag(row[MyDbFunctionHeaders.RepeatFlag.ToString()].ToString());
                                    SerialCommandType codeType = DatabaseAccess.InterpretDbStringSerialCommandType(row[MyDbFunctionHeaders.SerialCodeType.ToString()].ToString());

                                    // Same serial rules as SetSyncState: repeat flag first.
                                    if (!rsFunction.CommandRepeat.Equals(repeatFlag))
                                    {
                                        rsFunction.SetReason(Function.ReasonForOutOfSync.RepeatDiffers);
                                        syncComponent.syncFunctions[i].SetReason(Function.ReasonForOutOfSync.RepeatDiffers);
                                    }
                                    else
                                    {
                                        rsFunction.ResetReason(Function.ReasonForOutOfSync.RepeatDiffers);
                                        syncComponent.syncFunctions[i].ResetReason(Function.ReasonForOutOfSync.RepeatDiffers);
                                    }

                                    // The delay counts only when both sides repeat.
                                    if (rsFunction.CommandRepeat && repeatFlag != false &&
                                        rsFunction.CommandRepeatDelay != repeatDelay)
                                    {
                                        rsFunction.SetReason(Function.ReasonForOutOfSync.DurationDiffers);
                                        syncComponent.syncFunctions[i].SetReason(Function.ReasonForOutOfSync.DurationDiffers);
                                    }
                                    else
                                    {
                                        rsFunction.ResetReason(Function.ReasonForOutOfSync.DurationDiffers);
                                        syncComponent.syncFunctions[i].ResetReason(Function.ReasonForOutOfSync.DurationDiffers);
                                    }

                                    // A code type or case-sensitive command difference sets
                                    // CommandDiffers.
                                    if (codeType != rsFunction.CommandType ||
                                        !rsFunction.Command.Equals(rscommand))
                                    {
                                        rsFunction.SetReason(Function.ReasonForOutOfSync.CommandDiffers);
                                        syncComponent.syncFunctions[i].SetReason(Function.ReasonForOutOfSync.CommandDiffers);
                                    }
                                    else
                                    {
                                        rsFunction.ResetReason(Function.ReasonForOutOfSync.CommandDiffers);
                                        syncComponent.syncFunctions[i].ResetReason(Function.ReasonForOutOfSync.CommandDiffers);
                                    }
                                    break;
                            }
                            /// compare ends here //////////
                            break;
                        }
                        // Stops after the first link that holds this function.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// When the database is restored, every link is discarded and a full switchView sync runs
        /// without a dialog. Project devices and functions missing from the restored database are
        /// then written back into it.
        /// </summary>
        private void dataAccess_DbRestored(object sender, DatabaseRestoreEventArgs e)
        {
            // check if applicable ///////////////////////////////
            if (SolutionManager.Instance.ActiveProject == null || this.dataManager != SolutionManager.Instance.ActiveProject.DataManager)
            {
                return;
            }

            // A notification that does not report a restore changes nothing.
            if (e.Restored)
            {
                // Clears the selection, all three lists, every link and switchViewOnce before the
                // sync.
                ResetAllSyncDataStructure();
                switchViewOnce = false;
                // Runs a switchView sync without a progress dialog.
                SyncDatabaseAndProject(true, false);
            }
        }

        // callback for device insert/replace/remove/clear/sync into project fn
        private void dataManager_DeviceListChanged(object sender, DeviceListChangeEventArgs e)
        {
            // Device list changes made by this manager are ignored.
            if (e.Initiator == this)
            {
                return;
            }
            // Only replace notifications are handled; Item[0] is the old device and Item[1] the
            // new one, matched by reference.
            int index=-1;
            // Every other kind of notification changes nothing here.
            if (e.Replaced)
            {
                // The old device is searched for by reference.
                for (int i = 0; i < deviceCollection.Count; i++)
                {
                    if ((object)(deviceCollection[i]) == (object)e.Item[0])
                    {
                        index = i;
                        break;
                    }
                }
                // Item[1] is the device that replaces the old one.
                IDbDevice newDevice = e.Item[1];

                // device not present in the sync lists, create new records for syncComponents, compId and devCollection
                if (index == -1)
                {
                    // An untracked old device makes the new one a fresh entry in all three lists.
                    deviceCollection.Add(newDevice);
                    componentIdList.Add(-1);
                    index = deviceCollection.Count - 1;
                    SyncComponent syncComponent = new SyncComponent();
                    syncComponents.Add(syncComponent);
            
                }
                else // update devices, compid
                {
                    // A tracked device is swapped in place, keeping its index.
                    deviceCollection[index] = newDevice;
                    //default set
                    componentIdList[index] = -1;
                }
                
                // find matching device ////////////
                string brand = newDevice.Brand.Trim();
                // The new device is looked up by its trimmed identity, as in SyncDevice.
                string type = newDevice.DeviceType.Trim();
                string model = newDevice.Model.Trim();
                string ctrlType = DatabaseAccess.ConvertToDbStringControlType(newDevice.ControlType);

                // The table receives the lookup result.
                DataTable components = null;
                int componentId=-1;
                // If the lookup fails, the id stays -1, and the device is still marked as
                // matching.
                if (dataAccess.GetComponents(DatabaseAccess.DatabaseType.MyDatabase, brand, type, model, ctrlType, out components))
                {
                    // The first row's id is taken; a value that does not parse gives 0.
                    int.TryParse(components.Rows[0][MyDbColumnHeaders.SetOfCodesID.ToString()].ToString(), out componentId);
                }
                
                // update sync component info
                componentIdList[index] = componentId;
                // Both flags are cleared, so the device is visible to lookups again.
                syncComponents[index].mismatched = false;
                syncComponents[index].removed = false;

                /// get only those functions that is present in my database ////////
                DataTable functions = null;
     
                // update syncfunctions structure. Because replace, remove, clear results in a new IDbDevice being shown
                // sync functions should be updated
                IDbDevice dev = newDevice;
                // The new device's current functions are read for relinking.
                Collection<IDbFunction> functions2 = null;
                // These project functions are relinked below.
                dev.GetFunctions(out functions2);

                Collection<string> functionNames = new Collection<string>();
                Collection<string> functionIds = new Collection<string>();
                // Only names and ids are read; no flags are recomputed on this path.
                if (dataAccess.GetComponentFunctions(DatabaseAccess.DatabaseType.MyDatabase, componentId.ToString(), out functions))
                {
                    // collect the function ids and names from db
                    switch (dev.ControlType)
                    {
                        case DeviceControlType.IR:
                            foreach (DataRow row in functions.Rows)
                            {
                                functionIds.Add(row[MyDbFunctionHeaders.CodeLinkID.ToString()].ToString());
                                functionNames.Add(row[MyDbFunctionHeaders.FunctionName.ToString()].ToString());
                            }
                            break;
                        case DeviceControlType.Serial:
                            foreach (DataRow row in functions.Rows)
                            {
                                functionIds.Add(row[MyDbFunctionHeaders.CodeLinkID.ToString()].ToString());
                                functionNames.Add(row[MyDbFunctionHeaders.FunctionName.ToString()].ToString());
                            }
                            break;
                    }
                }


                // remove previous syncfunctions ////////////
                if (syncComponents[index].syncFunctions != null)
                {
                    // Old links lose their rename handler before being dropped.
                    foreach (SyncFunction syncFunction in syncComponents[index].syncFunctions)
                    {
                        syncFunction.dmFunction.NameChanged -= new System.EventHandler<FunctionNameEventArgs>(dmFunction_NameChanged);
                    }

                    syncComponents[index].syncFunctions.Clear();
                    syncComponents[index].syncFunctions = null;
                }

                // add current sync functions based on the replaced/removed/cleared/synchronize functions
                Collection<SyncFunction> syncFunctions = new Collection<SyncFunction>();
                // The link list is rebuilt in the order of the device's functions.
                syncComponents[index].syncFunctions = syncFunctions;

                // Each project function gets a fresh link and is linked by name.
                for (int i = 0; i < functions2.Count; i++)
                {
                    // The function's Type decides how it is cast.
                    switch (functions2[i].Type)
                    {
                        case FunctionType.IR:
                            IDbIrFunction irFunction = functions2[i] as IDbIrFunction;
                            SyncFunction newsyncfunction = new SyncFunction();
                            newsyncfunction.dmFunction = irFunction;
                            newsyncfunction.dmFunction.NameChanged += new System.EventHandler<FunctionNameEventArgs>(dmFunction_NameChanged);
                            syncFunctions.Add(newsyncfunction);

                            // Starts unlinked until a name matches.
                            int functionId = -1;
                            // The scan has no break, so the last row with a matching name wins.
                            // With rows "Menu" id 5 and "MENU" id 9, the link gets 9.
                            for (int j = 0; j < functionNames.Count; j++)
                            {
                                if (string.Compare(functionNames[j].ToString(), irFunction.Name, true) == 0)
                                {
                                    // A value that does not parse gives 0.
                                    int.TryParse(functionIds[j], out functionId);
                                }
                            }
                            // Indexing by i assumes exactly one link was added for each earlier
                            // function.
                            syncFunctions[i].FunctionId = functionId; // -1 or valid id
                            break;
                        case FunctionType.Serial:
                            IDbSerialFunction rsFunction = functions2[i] as IDbSerialFunction;

                            SyncFunction rssyncfunction = new SyncFunction();
                            rssyncfunction.dmFunction = rsFunction;
                            rssyncfunction.dmFunction.NameChanged += new System.EventHandler<FunctionNameEventArgs>(dmFunction_NameChanged);
                            syncFunctions.Add(rssyncfunction);

                            // The serial link starts unlinked in the same way.
                            int functionId2 = -1;
                            for (int j = 0; j < functionNames.Count; j++)
                            {
                                if (string.Compare(functionNames[j].ToString(), rsFunction.Name, true) == 0)
                                {
                                    int.TryParse(functionIds[j], out functionId2);
                                }
                            }
                            // The serial link takes the last matching id, or -1.
                            syncFunctions[i].FunctionId = functionId2; // -1 or valid id
                            break;
                    }
                }
            }
        }

         
        // The sync with database done by a background worker thread
        private void ProjectWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread and fetches the project's devices again. Any exception is
            // logged, so RunWorkerCompleted still closes the dialog.
            try
            {
                // get all devices in project ///////////////////////////////////////////////
                Collection<IDbDevice> deviceCollection;
                // The devices are fetched again on the worker thread.
                this.dataManager.GetDevices(out deviceCollection);

                // Each device is synced in turn on the worker thread.
                for (int i = 0; i < deviceCollection.Count; i++)
                {
                    // sync sub-tree Database - Project
                    SyncDevice(deviceCollection[i]);
                    if (projectWorker != null)
                    {
                        // Progress is the share of devices done. With 3 devices, Convert.ToInt32
                        // rounds 33.33 to 33, 66.67 to 67, and 100 stays 100.
                        float progress = (float)(i + 1) * 100 / (float)(deviceCollection.Count);
                        // Reported only while the worker field is set.
                        projectWorker.ReportProgress(Convert.ToInt32(progress));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exception("Exception when doing background work", ex);
            }

        }

        /// <summary>
        /// Displays an operation progress in the progress dialog
        /// </summary>
        private void ProjectWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The text reads as the percentage followed by "% completed".
            string text = string.Format("{0}% completed", e.ProgressPercentage);
            // Moves the dialog to the reported percentage.
            progressDialog.SetProgress(e.ProgressPercentage, text);
        }

        /// <summary>
        /// Closing the dialog ends ShowDialog in SyncDatabaseAndProject, which then detaches the
        /// worker's handlers.
        /// </summary>
        private void ProjectWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The dialog field is cleared after closing.
            if (progressDialog != null)
            {
                progressDialog.Close();
                progressDialog = null;
            }
        }

    }
}
