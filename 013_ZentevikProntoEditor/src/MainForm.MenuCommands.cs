/*
 * Registers the main form's menu and toolbar commands with a new MenuCommandManager, and keeps the
 * window title in step with the active solution. Each registration pairs a command name with an
 * execute handler and an optional update handler, plus a menu item and a toolbar button, either of
 * which may be null. Two export commands also get a flag that is computed once, at registration,
 * from whether a directory named in the application configuration exists. SetCaption builds the
 * title from the solution's file name and modified state, and moves itself onto the UI thread when
 * it is called from another thread.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{  
    public partial class MainForm : Form
    {
        #region Private Methods
        /// <summary>
        /// Assigns a fresh MenuCommandManager on every call, so the manager built by an earlier
        /// call is replaced along with everything registered on it. The menu item and button fields
        /// are read at call time, so any item not yet created by then is registered as a null
        /// reference.
        /// </summary>
        private void InitializeMenuCommands()
        {
            // Create commands and add them to a list to be fed by the MenuCommandManager
            menuCommandManager = new MenuCommandManager();
            // Both handlers are null, so this entry has no action of its own to run and no update
            // callback from this form. It only ties the name to the menu item.
            menuCommandManager.AddCommand(new MenuCommand("FileNewProject", null, null),
                fileNewProjectToolStripMenuItem, null);
            // After the MenuCommand, each AddCommand call takes the menu item and then the toolbar
            // button. A null in either slot means the command has no item of that kind.
            menuCommandManager.AddCommand(new MenuCommand("FileNewProjectMaster", OnFileNewProjectMaster, OnUpdateFileNewProjectMaster),
                fileNewProjectMasterToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("FileNewProjectEmpty", OnFileNewProjectEmpty, OnUpdateFileNewProjectEmpty),
                fileNewProjectEmptyToolStripMenuItem, null);
            // This is a second named command with its own handlers, bound to a different menu item
            // from FileNewProjectEmpty.
            menuCommandManager.AddCommand(new MenuCommand("NewProjectThroughShortcut", OnNewProjectThroughShortcut, OnUpdateNewProjectThroughShortcut),
                createEmptyProjectToolStripMenuItem, null);
            // The toolbar's newProjectToolStripButton is bound to the quick start wizard command,
            // not to either of the empty-project commands above. Clicking it therefore runs
            // OnFileNewProjectQuickStartWizard.
            menuCommandManager.AddCommand(new MenuCommand("FileNewProjectQuickStartWizard", OnFileNewProjectQuickStartWizard, OnUpdateFileNewProjectQuickStartWizard),
                fileNewProjectQuickStartWizardToolStripMenuItem, newProjectToolStripButton);
            menuCommandManager.AddCommand(new MenuCommand("FileOpenProject", OnFileOpenProject, OnUpdateFileOpenProject),
                fileOpenProjectStdToolStripMenuItem, stdOpenProjectToolStripButton);
            menuCommandManager.AddCommand(new MenuCommand("FileCloseProject", OnFileCloseProject, OnUpdateFileCloseProject),
                fileCloseProjectToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("FileMergeProject", OnFileMergeProject, OnUpdateFileMergeProject),
                fileMergeToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("FileSaveProject", OnFileSaveProject, OnUpdateFileSaveProject),
                fileSaveProjectToolStripMenuItem, saveProjectToolStripButton);
            menuCommandManager.AddCommand(new MenuCommand("FileSaveProjectAs", OnFileSaveProjectAs, OnUpdateFileSaveProjectAs),
                fileSaveProjectAsToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("FileExportProject", OnFileExportProject, OnUpdateFileExportProject),
                fileExportProjectToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("FileImportProject", OnFileImportProject, OnUpdateFileImportProject),
                fileImportProjectToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("FileSaveProjectAsPackAndGo", OnFileSaveProjectAsPackAndGo, OnUpdateFileSaveProjectAsPackAndGo),
                fileSaveProjectAsPackAndGoToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("FileDownloadToControlPanel", OnFileDownloadToControlPanel, OnUpdateFileDownloadToControlPanel),
                fileDownloadToolStripMenuItem, downloadToolStripButton);
            // From here on, many commands pass null as the update handler. For those, this form
            // supplies no callback that recomputes the item's state.
            menuCommandManager.AddCommand(new MenuCommand("FileImportGalleryMerge", OnFileImportGalleryMerge, null),
                fileImportGalleryMergeToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("FileImportGalleryReplace", OnFileImportGalleryReplace, null),
                fileImportGalleryReplaceToolStripMenuItem, null);

            // The local starts as null. If GetValue leaves it null because no "Gallery Path" entry
            // is found, Directory.Exists returns false for a null path.
            string galleryDirectoryCompletePath = null;
            AppConfiguration.GetValue("Gallery Path", out galleryDirectoryCompletePath);
            // Uses the overload with two extra booleans. The first is true only if the configured
            // gallery directory exists at the moment this line runs, and the second is always
            // false. The check is not repeated, so creating the directory later does not change
            // the value passed here.
            menuCommandManager.AddCommand(new MenuCommand("FileExportGallery", OnFileExportGallery, null), Directory.Exists(galleryDirectoryCompletePath), false,
                                          fileExportGalleryToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("FileImportScriptMerge", OnFileImportScriptMerge, null),
                fileImportScriptMergeToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("FileImportScriptReplace", OnFileImportScriptReplace, null),
                fileImportScriptReplaceToolStripMenuItem, null);

            // Works the same way as the gallery path above, but reads the "ProntoScriptModule
            // Path" entry.
            string scriptDirectoryCompletePath = null;
            AppConfiguration.GetValue("ProntoScriptModule Path", out scriptDirectoryCompletePath);
            // The first boolean is true only if the configured script directory exists when this
            // runs. For example, a missing key or a deleted folder gives Directory.Exists false,
            // and false is what gets registered.
            menuCommandManager.AddCommand(new MenuCommand("FileExportScript", OnFileExportScript, null), Directory.Exists(scriptDirectoryCompletePath), false,
                                          fileExportScriptToolStripMenuItem, null);

            menuCommandManager.AddCommand(new MenuCommand("FileExportLibrary", OnFileExportLibrary, null),
                fileExportLibraryToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("FileImportLibraryMerge", OnFileImportLibraryMerge, null),
                fileImportLibraryMergeToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("FileImportLibraryReplace", OnFileImportLibraryReplace, null),
                fileImportLibraryReplaceToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("FileReloadDatabase", OnFileReloadDatabase, null),
                reloadDatabaseToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("FileBackupMyDatabase", OnFileBackupMyDatabase, null),
                backupMyDatabaseToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("FileRestoreMyDatabase", OnFileRestoreMyDatabase, null),
                restoreMyDatabaseToolStripMenuItem, null);
            // FileProjectExit and FileDatabaseExit share OnFileExit. The two names exist so that
            // two separate menu items, fileExitToolStripMenuItem and exitToolStripMenuItem, can
            // each be registered, and both exit through the same handler.
            menuCommandManager.AddCommand(new MenuCommand("FileProjectExit", OnFileExit, null),
                fileExitToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("FileDatabaseExit", OnFileExit, null),
                exitToolStripMenuItem, null);
            // The edit commands each bind a menu item and a toolbar button to one command. Both
            // items are driven by the same execute and update handlers.
            menuCommandManager.AddCommand(new MenuCommand("EditUndo", OnEditUndo, OnUpdateEditUndo),
                editUndoToolStripMenuItem, undoToolStripButton);
            menuCommandManager.AddCommand(new MenuCommand("EditRedo", OnEditRedo, OnUpdateEditRedo),
                editRedoToolStripMenuItem, redoToolStripButton);
            menuCommandManager.AddCommand(new MenuCommand("EditCut", OnEditCut, OnUpdateEditCut),
                editCutToolStripMenuItem, cutToolStripButton);
            menuCommandManager.AddCommand(new MenuCommand("EditCopy", OnEditCopy, OnUpdateEditCopy),
                editCopyToolStripMenuItem, copyToolStripButton);
            menuCommandManager.AddCommand(new MenuCommand("EditPaste", OnEditPaste, OnUpdateEditPaste),
                editPasteToolStripMenuItem, pasteToolStripButton);
            menuCommandManager.AddCommand(new MenuCommand("EditDelete", OnEditDelete, OnUpdateEditDelete),
                editDeleteToolStripMenuItem, deleteToolStripButton);
            // Project has no execute handler, only OnUpdateProject. The top-level menu item
            // therefore runs nothing itself, and its state comes from the update callback.
            menuCommandManager.AddCommand(new MenuCommand("Project", null, OnUpdateProject),
                projectToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("HelpPepHelp", OnHelpPepHelp, null),
                prontoEditProfessionalHelpToolStripMenuItem, helpToolStripButton);
            menuCommandManager.AddCommand(new MenuCommand("HelpAboutPep", OnHelpAboutPep, null),
                aboutToolStripMenuItem, null);
            // This is the only registration here with a null menu item. The command is reachable
            // only through switchViewsButton.
            menuCommandManager.AddCommand(new MenuCommand("SwitchToDatabaseView", OnSwitchToDatabaseView, OnUpdateSwitchToDatabaseView),
                null, switchViewsButton);
            // Like Project, Insert registers only an update handler for its top-level menu item.
            menuCommandManager.AddCommand(new MenuCommand("Insert", null, OnUpdateInsert),
                insertToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("InsertMacroCategory", OnInsertMacroCategory, null),
                insertMacroCategoryToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("InsertMacro", OnInsertMacro, null),
                insertMacroToolStripMenuItem, null);
            // Each insert command from here to InsertUSBStatus has its own update handler, which
            // it passes to the manager alongside the execute handler.
            menuCommandManager.AddCommand(new MenuCommand("InsertActivity", OnInsertActivity, OnUpdateInsertActivity),
                insertActivityToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("InsertPage", OnInsertPage, OnUpdateInsertPage),
                insertPageToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("InsertOverlayPage", OnInsertOverlayPage, OnUpdateInsertOverlayPage),
                insertOverlayPageToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("InsertButton", OnInsertButton, OnUpdateInsertButton),
                insertButtonToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("InsertPanel", OnInsertPanel, OnUpdateInsertPanel),
                insertPanelToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("InsertTextField", OnInsertTextField, OnUpdateInsertTextField),
                insertTextFieldToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("InsertSendingIcon", OnInsertSendingIcon, OnUpdateInsertSendingIcon),
                insertSendingIconToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("InsertActivityLabel", OnInsertActivityLabel, OnUpdateActivityLabel),
                insertActivityLabelToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("InsertBatteryLevel", OnInsertBatteryLevel, OnUpdateInsertBatteryLevel),
                insertBatteryLevelToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("InsertTime", OnInsertTime, OnUpdateInsertTime),
                insertTimeToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("InsertDate", OnInsertDate, OnUpdateInsertDate),
                insertDateToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("InsertPageNumber", OnInsertPageNumber, OnUpdateInsertPageNumber),
                insertPageNumberToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("InsertSettings", OnInsertSettings, OnUpdateInsertSettings),
                insertSettingsToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("InsertWifiLevel", OnInsertWifiLevel, OnUpdateInsertWifiLevel),
                insertWifiLevelToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("InsertUSBStatus", OnInsertUSBStatus, OnUpdateInsertUSBStatus),
                insertUSBStatusToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("SelectNextPane", OnSelectNextPane, null),
                selectNextPaneToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("SelectNextControl", OnSelectNextControl, null),
                selectNextControlToolStripMenuItem, null);
            // The menu item reuses OnKeyF8Pressed and OnUpdateF8 rather than handlers named after
            // AddChannelMacro.
            menuCommandManager.AddCommand(new MenuCommand("AddChannelMacro", OnKeyF8Pressed, OnUpdateF8),
                addChannelMacroToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("DoNothing", OnDoNothing, null),
                doNothingToolStripMenuItem, null);

            // The commands from here to the end pass only an execute handler and a menu item. None
            // has an update handler, apart from Simulator, and only Simulator has a toolbar
            // button.
            menuCommandManager.AddCommand(new MenuCommand("UserPreferences", OnUserPreferences, null),
                userPreferencesToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("ExtenderDiscoveryTool", OnExtenderDiscoveryTool, null),
                extenderDiscoverytoolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("GalleryButtons", OnGalleryWithButtons, null),
                gallerybuttonsToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("GalleryPanels", OnGalleryWithPanels, null),
                gallerypanelsToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("GalleryBackgrounds", OnGalleryWithBackgrounds, null),
                gallerybackgroundsToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("GalleryChannelIcons", OnGalleryWithChannelIcons, null),
                gallerychannelIconsToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("GalleryPages", OnGalleryWithPages, null),
                gallerypagesToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("GalleryActivities", OnGalleryWithActivities, null),
                galleryactivitiesToolStripMenuItem, null);
            // Simulator binds both simulatorToolStripMenuItem and simulatorToolStripButton, and it
            // has an update handler, OnUpdateLaunchSimulator.
            menuCommandManager.AddCommand(new MenuCommand("Simulator", OnLaunchSimulator, OnUpdateLaunchSimulator),
                simulatorToolStripMenuItem, simulatorToolStripButton);
            menuCommandManager.AddCommand(new MenuCommand("ZentevikFactoryDatabase", OnZentevikFactoryDatabase, null),
                zentevikFactoryDatabaseToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("MyDatabase", OnMyDatabase, null),
                myDatabaseToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("OtherDatabase", OnOtherDatabase, null),
                openOtherDatabaseToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("ProjectName", OnSystemProjectName, null),
                projectNameToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("WiFiSettings", OnSystemWiFiSettings, null),
                wiFiSettingsToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("SystemBackgroundImage", OnSystemBackgroundImage, null),
                systemBackgroundImageToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("Settings", OnSystemSettings, null),
                settingsToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("EquipmentAndCodes", OnEquipmentsAndCodes, null),
                devicesComponentsToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("Extenders", OnExtenders, null),
                extendersToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("HomePage", OnHomePage, null),
                homePageToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("SystemPage", OnSystemPage, null),
                systemPageToolStripMenuItem, null);
            menuCommandManager.AddCommand(new MenuCommand("ReportIssue", OnReportIssue, null),
                reportAnIssueToolStripMenuItem, null);
        }

        /// <summary>
        /// Set the form title based on the setting of the solution.
        /// If there is no solution the form caption defaults to
        /// the main form text.
        /// </summary>
        private void SetCaption()
        {
            // InvokeRequired is true when the caller is on a thread other than the one that
            // created the form. Touching Text from such a thread is not allowed in Windows Forms.
            if (InvokeRequired)
            {
                // BeginInvoke queues SetCaption on the UI thread and returns at once, so the title
                // changes some time after this call returns, not before it. When the queued call
                // runs, InvokeRequired is false and the else branch sets the text.
                BeginInvoke(new MethodInvoker(SetCaption));
            }
            else
            {
                // Choosing between the two branches depends on ActiveSolution alone. After
                // Modified or FileName changes, SetCaption has to be called again for the title to
                // show the new state.
                if (ActiveSolution != null)
                {
                    // The asterisk is appended only when ActiveSolution.Modified is true. For
                    // example, with ProductName "App", FileName "Home.xcf" and Modified true, the
                    // title becomes "App - [Home.xcf*]", and after saving it would be "App -
                    // [Home.xcf]".
                    Text = String.Format("{0} - [{1}{2}]", Application.ProductName, ActiveSolution.FileName, (ActiveSolution.Modified ? "*" : ""));
                }
                else
                {
                    // With no active solution, the title is the resource string "MainFormText"
                    // from Program.RM, passed through a single "{0}" format, which yields the
                    // string unchanged. Application.ProductName is not used in this branch.
                    Text = String.Format("{0}", Program.RM.GetString("MainFormText"));
                }
            }
        }
        #endregion
    }
}
