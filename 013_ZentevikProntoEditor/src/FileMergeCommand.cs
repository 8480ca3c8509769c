/*
 * Merges another project into the active project. Each activity of the source project is copied
 * into the target's data manager and appended, and then each device is copied and added. Jump,
 * function and link references are moved from the source elements onto their copies. Each item is
 * inserted with the target's notifications suppressed, and a single list-change event follows if
 * Notify is set. When a TSW9500 target takes a TSU9600 or TSU9800 source, the user picks one firm
 * key in a dialog before the loop. Every copied activity is then converted with that key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Zentevik.Pronto;

namespace Zentevik.Pronto.Editor
{
    public class FileMergeCommand : Command
    {
        /// <summary>
        /// Source project set at construction. Execute reads its data manager for activities and
        /// devices. The target is not stored: it is whatever project is active when Execute runs.
        /// </summary>
        private Project projectToMerge = null;

        public FileMergeCommand(Project project)
        {
            projectToMerge = project;
            description = Program.RM.GetString("CommandActivityPasteDescription");
        }

        public override bool Execute(object initiator)
        {
            // The target is looked up on each call, so a later Execute merges into the project
            // active at that moment. With no active project, nothing is merged and false is
            // returned.
            Project tgtProject = SolutionManager.Instance.ActiveProject;
            if (tgtProject == null)
            {
                return false;
            }

            // get a copy of the activities of the project to merge
            Collection<Activity> activitiesToMerge =
                projectToMerge.DataManager.GetActivities();
            // A null activity list ends the merge before anything is inserted, so no devices are
            // merged either.
            if (activitiesToMerge == null)
            {
                return false;
            }

            // The overlay key stays KeyId.Invalid unless the dialog below runs. It is read only by
            // ConvertToWallPanel, which runs under the same target and source type test.
            KeyId keyIdForOverlay = KeyId.Invalid;
            if ( tgtProject.ProntoType == ProntoType.TSW9500 )
            {
                if ( projectToMerge.ProntoType == ProntoType.TSU9600 
                    || projectToMerge.ProntoType == ProntoType.TSU9800 )
                {
                    Dialogs.OverlayFirmKeySelectionDialog selectDialog =
                        new Dialogs.OverlayFirmKeySelectionDialog();
                    // ShowDialog blocks until the dialog closes. The key is then read whatever the
                    // dialog result was.
                    selectDialog.ShowDialog();
                    keyIdForOverlay = selectDialog.KeyIdForOverlayAction;
                }
            }
            for (int i = 0; i < activitiesToMerge.Count; i++)
            {
                // Suppress change notifications
                tgtProject.DataManager.SuppressNotifications = true;

                Activity activity = null;
                // Activity types not listed here leave activity null, so they are skipped and
                // nothing is inserted for them.
                switch (activitiesToMerge[i].Type)
                {
                    case ActivityType.Macro:
                        {
                            // Macro activities are not inserted as activities. Each of their
                            // categories is copied into the target's reusable-macros activity, and
                            // activity stays null.
                            MacroActivity reusableMacros = tgtProject.GetReusableMacrosActivity();
                            Collection<MacroCategory> mergingMacros =
                                (activitiesToMerge[i] as MacroActivity).GetMacroCategories();
                            if (mergingMacros != null && reusableMacros != null)
                            {
                                for (int haxe = 0; haxe < mergingMacros.Count; haxe++)
                                {
                                    MacroCategory mergingCategory =
                                        mergingMacros[haxe].CreateCopy(tgtProject.DataManager) as MacroCategory;
                                    if (mergingCategory != null)
                                    {
                                        // Inserting at PageCount appends: with 3 existing
                                        // categories, the copy goes to index 3.
                                        reusableMacros.InsertCategory(reusableMacros.PageCount, mergingCategory);
                                        // Reconnect old devices in the function actions to new ones
                                        tgtProject.DataManager.ReconnectMacros(mergingMacros[haxe],
                                            mergingCategory, 0);
                                    }
                                }
                            }
                            break;
                        }

                    case ActivityType.Home:
                        {
                            // A source home activity becomes a normal activity in the target and
                            // is renamed after the target project. For a target named "Den", the
                            // copy is called "Den - Home".
                            activity = (activitiesToMerge[i] as HomeActivity).CopyHomeActivityToNormalActivity(tgtProject.DataManager)
                                as Activity;
                            activity.Name = tgtProject.Name + " - Home";

                            // also change the page type from "Home" to "Normal"
                            Collection<Page> pages = activity.GetPages();
                            // Only the first page of type Home is changed. The break leaves any
                            // later Home pages as they are.
                            foreach (Page page in pages)
                            {
                                if (page.Type == PageType.Home)
                                {
                                    page.Type = PageType.Normal;
                                    break;
                                }
                            }
                            break;
                        }

                    case ActivityType.Normal:
                        activity =
                            activitiesToMerge[i].CreateCopy(tgtProject.DataManager) as Activity;
                        break;

                    case ActivityType.EscientServer:
                        // This server activity, like the two below it, is skipped entirely on a
                        // TSW9500 target.
                        if (tgtProject.ProntoType != ProntoType.TSW9500)
                            activity =
                                activitiesToMerge[i].CreateCopy(tgtProject.DataManager) as EscientServerActivity;
                        break;

                    case ActivityType.IMergeServer:
                        if (tgtProject.ProntoType != ProntoType.TSW9500)
                            activity =
                                activitiesToMerge[i].CreateCopy(tgtProject.DataManager) as IMergeServerActivity;
                        break;
                    case ActivityType.WindowsMediaCenter:
                        if (tgtProject.ProntoType != ProntoType.TSW9500)
                            activity =
                                activitiesToMerge[i].CreateCopy(tgtProject.DataManager) as WindowsMediaCenterActivity;
                        break;
                    case ActivityType.LutronLighting:
                        if (tgtProject.ProntoType != ProntoType.TSW9500)
                        {
                            // The copied lighting activity is bound to the target's first
                            // extender. If the target has no extenders, the copy's extender is
                            // left unchanged.
                            Collection<Extender> curExtenders = tgtProject.DataManager.GetExtenders();
                            activity =
                                activitiesToMerge[i].CreateCopy(tgtProject.DataManager) as LutronLightingActivity;
                            if (curExtenders.Count > 0)
                            {
                                (activity as LutronLightingActivity).Extender = curExtenders[0];
                            }
                        }
                        break;
                }

                // A skipped activity never reaches the line that resumes notifications inside the
                // block below, so they are resumed here for it.
                if (activity == null)
                {
                    tgtProject.DataManager.SuppressNotifications = false;
                }
                if (activity != null)
                {
                    // add at the end of the activity list
                    int activityId = tgtProject.DataManager.InsertActivity(
                        tgtProject.DataManager.ActivityCount, activity);

                    // Reconcile the jump references
                    tgtProject.DataManager.ReconnectJumps(activitiesToMerge[i], activity);

                    // if the project is a wallpanel, then need to merge in specified firmkeys to this
                    // wallpanel from this merging activity
                    if (tgtProject.ProntoType == ProntoType.TSW9500)
                    {
                        if (projectToMerge.ProntoType == ProntoType.TSU9600 || projectToMerge.ProntoType == ProntoType.TSU9800)
                        {
                            // Conversion comes after insertion and jump reconnection, and uses the
                            // overlay key picked before the loop.
                            activity.ConvertToWallPanel(keyIdForOverlay);
                        }
                    }

                    // Resume change notifications
                    tgtProject.DataManager.SuppressNotifications = false;

                    // Returning here stops the merge partway. Activities already inserted stay in
                    // the target, and no devices are merged.
                    if (activityId == -1)
                    {
                        return false;
                    }

                    // Notify changes
                    if (Notify)
                    {
                        // The event describes one added activity, with its index read back from
                        // the data manager after insertion.
                        ActivityListChangeEventArgs e = new ActivityListChangeEventArgs(
                            ActivityListChangeEventArgs.ChangeFlags.Added);
                        e.Count = 1;
                        e.Index = new int[e.Count];
                        e.Item = new Activity[e.Count];
                        e.Index[0] = tgtProject.DataManager.IndexOf(activity);
                        e.Item[0] = activity;
                        e.Initiator = initiator;
                        tgtProject.DataManager.Notify(e);
                    }
                }
            }

            // get a copy of the devices of the project to merge
            Collection<Device> devices =
                projectToMerge.DataManager.GetDevices();
            // A null device list returns false, but every activity merged above stays in the
            // target.
            if (devices == null)
            {
                return false;
            }

            for (int i = 0; i < devices.Count; i++)
            {
                // Suppress change notifications
                tgtProject.DataManager.SuppressNotifications = true;

                Device device = 
                    devices[i].CreateCopy(tgtProject.DataManager) as Device;

                if (device != null)
                {
                    // if the device's extender is not belong to the target project,
                    // its extender should be set as null.
                    if (device.ExtenderId > 0)
                    {
                        device.Extender = null;
                    }
                    // AddDevice returns -1 on failure. The link reconnection and the event are
                    // then skipped for this device, and the loop goes on.
                    int deviceId = tgtProject.DataManager.AddDevice(device);

                    // Resume change notifications
                    tgtProject.DataManager.SuppressNotifications = false;

                    if (deviceId != -1)
                    {
                        // Deleted functions are included, so their links are also moved to the
                        // copied functions.
                        Collection<Function> clipFunctions =
                            devices[i].GetFunctionsIncludingDeleted();

                        // Reconcile the references to the merged functions in other
                        // merged elements, mainly command references
                        Dictionary<FunctionAction, Function> actions =
                            devices[i].ReconnectBrokenLinks(device);

                        // Get dictionary of equivalent new function for each 
                        // original function
                        Dictionary<Function, Function> equivalentFuncs =
                            Device.GetEquivalentFunctions(devices[i], device);

                        // Note:
                        //	The order in which the links to the device and the function are
                        //  replaced is important. The device's function links are removed
                        //  when the device's links to its container are removed. Therefore,
                        //  if the function links are replaced first, the subsequent 
                        //  replacement of the device links will not result in the desired 
                        //  linking.

                        // Get the device's links to its container
                        Collection<ILink<Device, DeviceAttributeChangeEventArgs>> devicelinks =
                            devices[i].GetLinks();

                        // Get the device's functions' links to their containers
                        Dictionary<Function, Collection<ILink<Function, ElementEventArgs>>> funclinks =
                            new Dictionary<Function, Collection<ILink<Function, ElementEventArgs>>>();
                        // The link collection is taken for every function before any device link
                        // is replaced. Add throws ArgumentException if the same function appears
                        // twice in clipFunctions.
                        foreach (Function func in clipFunctions)
                        {
                            funclinks.Add(func, func.GetLinks());
                        }

                        // Replace the device's links to its container
                        foreach (ILink<Device, DeviceAttributeChangeEventArgs> devicelink in devicelinks)
                        {
                            // Each container link that pointed at the source device is made to
                            // point at the copy.
                            devicelink.ReplaceTarget(devices[i], device);
                        }

                        // Replace the device's functions links to their containers
                        foreach (Function func in clipFunctions)
                        {
                            foreach (ILink<Function, ElementEventArgs> funclink in funclinks[func])
                            {
                                funclink.ReplaceTarget(func, equivalentFuncs[func]);
                            }
                        }
                        foreach (KeyValuePair<FunctionAction, Function> item in actions)
                        {
                            // Function actions are repointed last, after both link passes.
                            item.Key.Function = item.Value;
                        }
                        if (clipFunctions != null)
                        {
                            clipFunctions.Clear();
                        }
                        if (actions != null)
                        {
                            actions.Clear();
                        }
                        if (equivalentFuncs != null)
                        {
                            equivalentFuncs.Clear();
                        }
                        if (devicelinks != null)
                        {
                            devicelinks.Clear();
                        }
                        if (funclinks != null)
                        {
                            foreach (KeyValuePair<Function, Collection<ILink<Function, ElementEventArgs>>> item in funclinks)
                            {
                                item.Value.Clear();
                            }
                            funclinks.Clear();
                        }
                        // Notify changes
                        if (Notify)
                        {
                            DeviceListChangeEventArgs e = new DeviceListChangeEventArgs(
                                DeviceListChangeEventArgs.ChangeFlags.Added);
                            e.Count = 1;
                            e.Index = new int[e.Count];
                            e.Item = new Device[e.Count];
                            // The event describes one added device, with its index read back after
                            // AddDevice.
                            e.Index[0] = tgtProject.DataManager.IndexOf(device);
                            e.Item[0] = device;
                            e.Initiator = initiator;
                            tgtProject.DataManager.Notify(e);
                        }
                    }
                }
            }
            // Returns true once both loops finish, even if some devices were skipped because
            // CreateCopy or AddDevice failed.
            return true;
        }

        public override bool Undo()
        {
            return (Execute(this));
        }

        public override bool Redo()
        {
            return (Execute(this));
        }

        public override bool IsUndoable
        {
            get
            {
                return (false);
            }
        }
    }
}
