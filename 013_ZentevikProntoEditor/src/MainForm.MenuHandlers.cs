/*
 * Menu command handlers for the editor's main form, each taking a MenuCommand. Most action
 * handlers pass work to the shared viewManager field, to the gallery, script and library managers,
 * or to the active project. Most OnUpdate handlers only set the command's Enabled flag, and the
 * undo and redo ones also set its Text, from the current view, the active project and what the
 * panes allow. Nearly all handlers dereference viewManager, so InitViewManager has to run before
 * any of them. Several action handlers repeat the checks of their update handler, and a few depend
 * on that update handler alone.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Resources;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor {
    public partial class MainForm : System.Windows.Forms.Form {

        /// <summary>
        /// Enabled only while the project view is showing and a project is open; in the database
        /// view, or with no project, the command is disabled.
        /// </summary>
        public void OnUpdateFileSaveProjectAsPackAndGo(MenuCommand command) {
            if (viewManager.CurrentView == ViewManager.EditorView.ProjectView && this.ActiveProject != null) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        /// <summary>
        /// Shows the wait cursor for the whole download. CommitUnsavedWork runs first so that edits
        /// still held in the panes reach the project before Download reads it. ActiveProject is not
        /// checked here; OnUpdateFileDownloadToControlPanel enables the command only when it is
        /// non-null in the project view. The default cursor is restored only after Download returns
        /// normally.
        /// </summary>
        public void OnFileDownloadToControlPanel(MenuCommand command) {
            this.Cursor = Cursors.WaitCursor;
            viewManager.CommitUnsavedWork();
            ActiveProject.Download();
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Uses the same rule as the save-as-pack-and-go update: project view and an open project.
        /// </summary>
        public void OnUpdateFileDownloadToControlPanel(MenuCommand command) {
            if (viewManager.CurrentView == ViewManager.EditorView.ProjectView && this.ActiveProject != null ) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        /// <summary>
        /// The flag passed to ImportGallery is false in this Merge handler and true in the Replace
        /// handler below; the gallery manager decides what each value means.
        /// </summary>
        public void OnFileImportGalleryMerge(MenuCommand command) {
            galleryManager.ImportGallery( false );
        }

        public void OnFileImportGalleryReplace(MenuCommand command) {
            galleryManager.ImportGallery( true );
        }

        public void OnFileExportGallery(MenuCommand command) {
            galleryManager.ExportGallery();
        }

        /// <summary>
        /// Same pattern as the gallery handlers: false from the Merge handler, true from the
        /// Replace handler.
        /// </summary>
        public void OnFileImportScriptMerge(MenuCommand command) {
            scriptManager.ImportScript( false );
        }

        public void OnFileImportScriptReplace(MenuCommand command) {
            scriptManager.ImportScript( true );
        }

        public void OnFileExportScript(MenuCommand command) {
            scriptManager.ExportScript();
        }

        /// <summary>
        /// LibraryManager is used through its type name, not through an instance field like the
        /// gallery and script managers; export and import take no form or view state.
        /// </summary>
        public void OnFileExportLibrary(MenuCommand command) {
            LibraryManager.Export();
        }

        /// <summary>
        /// Passes false here and true in OnFileImportLibraryReplace, matching the gallery and
        /// script import pairs.
        /// </summary>
        public void OnFileImportLibraryMerge(MenuCommand command) {
            LibraryManager.Import( false );
        }

        public void OnFileImportLibraryReplace(MenuCommand command) {
            LibraryManager.Import( true );
        }

        /// <summary>
        /// Reloads through the database pane that viewManager owns; no project or view check is
        /// made here.
        /// </summary>
        public void OnFileReloadDatabase(MenuCommand command)
        {
            viewManager.DatabasePane.ReloadDatabase();
        }

        /// <summary>
        /// Passes this form to the DatabaseAccess singleton, which receives it as a parameter of
        /// the backup call.
        /// </summary>
        public void OnFileBackupMyDatabase(MenuCommand command) {
            DatabaseAccess.Instance.BackupMyDatabase( this );
        }

        /// <summary>
        /// A restore is refused while any project is open: the localized DBRestoreError text is
        /// shown in an error box titled with the product name, and the method returns before any
        /// database call.
        /// </summary>
        public void OnFileRestoreMyDatabase(MenuCommand command) {
            if (this.ActiveProject != null) {
                MessageBox.Show(Program.RM.GetString("DBRestoreError"),
                Application.ProductName,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
                return;
            }
            // The database pane is switched to the "my database" view before the restore runs, so
            // the view already shows that database when RestoreMyDatabase is called.
            viewManager.DatabasePane.ViewMyDatabase();
            DatabaseAccess.Instance.RestoreMyDatabase( this );
        }

        /// <summary>
        /// The form closes only when CloseSolution returns true; on false the application stays
        /// open with the solution as it was.
        /// </summary>
        public void OnFileExit(MenuCommand command) {
            if (this.CloseSolution()) {
                this.Close();
            }
        }


        /// <summary>
        /// Pending edits are committed before CanUndo is read, so the undo stack includes them. The
        /// CanUndo check keeps Undo from being called on an empty stack. ActiveSolution is not
        /// null-checked here; the update handler disables the command outside the project view or
        /// without a project.
        /// </summary>
        public void OnEditUndo(MenuCommand command) {
            viewManager.CommitUnsavedWork();
            if (this.ActiveSolution.ActiveCommandManager.CanUndo)
                this.ActiveSolution.ActiveCommandManager.Undo();
        }

        /// <summary>
        /// Builds the menu text from undoString followed by the command manager's UndoDescription;
        /// with undoString "Undo " and a description "Insert Button" the item reads "Undo Insert
        /// Button". Every disabled case, whether no undo is possible, another view is showing or no
        /// project is open, shows the localized MenuTextCantUndo text instead.
        /// </summary>
        public void OnUpdateEditUndo(MenuCommand command) {
            if (viewManager.CurrentView == ViewManager.EditorView.ProjectView && this.ActiveProject != null) {
                if (this.ActiveSolution.ActiveCommandManager.CanUndo) {
                    command.Enabled = true;
                    command.Text = undoString + this.ActiveSolution.ActiveCommandManager.UndoDescription;
                    return;
                } else {
                    command.Enabled = false;
                    command.Text = Program.RM.GetString("MenuTextCantUndo");
                    return;
                }
            }
            command.Enabled = false;
            command.Text = Program.RM.GetString("MenuTextCantUndo");
        }

        /// <summary>
        /// Unlike OnEditUndo this does not call CommitUnsavedWork first; it only checks CanRedo
        /// before calling Redo.
        /// </summary>
        public void OnEditRedo(MenuCommand command) {
            if (this.ActiveSolution.ActiveCommandManager.CanRedo)
                this.ActiveSolution.ActiveCommandManager.Redo();
        }

        /// <summary>
        /// Mirrors OnUpdateEditUndo with redoString, RedoDescription and the MenuTextCantRedo text.
        /// </summary>
        public void OnUpdateEditRedo(MenuCommand command) {
            if (viewManager.CurrentView == ViewManager.EditorView.ProjectView && this.ActiveProject != null) {
                if (this.ActiveSolution.ActiveCommandManager.CanRedo) {
                    command.Enabled = true;
                    command.Text = redoString + this.ActiveSolution.ActiveCommandManager.RedoDescription;
                    return;
                } else {
                    command.Enabled = false;
                    command.Text = Program.RM.GetString("MenuTextCantRedo");
                    return;
                }
            }
            command.Enabled = false;
            command.Text = Program.RM.GetString("MenuTextCantRedo");
        }

        /// <summary>
        /// Cut, copy, paste and delete all go to viewManager, which acts on whichever pane it
        /// considers current; the matching update handlers ask viewManager the same question.
        /// </summary>
        public void OnEditCut(MenuCommand command) {
            viewManager.PerformCut();
        }

        public void OnUpdateEditCut(MenuCommand command) {
            if (viewManager.IsCutAllowed()) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        public void OnEditCopy(MenuCommand command) {
            viewManager.PerformCopy();
        }

        public void OnUpdateEditCopy(MenuCommand command) {
            if (viewManager.IsCopyAllowed()) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        public void OnEditPaste(MenuCommand command) {
            viewManager.PerformPaste();
        }

        /// <summary>
        /// Paste is enabled from the clipboard's content type, so the menu state follows what was
        /// last cut or copied and whether the current pane accepts that kind of item.
        /// </summary>
        public void OnUpdateEditPaste(MenuCommand command) {
            if (viewManager.IsPasteAllowed(Clipboard.ContentType)) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        public void OnEditDelete(MenuCommand command) {
            viewManager.PerformDelete();
        }

        public void OnUpdateEditDelete(MenuCommand command) {
            if (viewManager.IsDeleteAllowed()) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        // Menu "Project"
        public void OnUpdateProject(MenuCommand command) {
            if( ActiveProject == null ) {
                command.Enabled = false;
            } else {
                command.Enabled =true;
            }
        }

        // Menu "Help"
        public void OnHelpPepHelp(MenuCommand command) {
            this.InvokeApplicationHelp();
        }

        /// <summary>
        /// The about box is shown modally with no owner set.
        /// </summary>
        public void OnHelpAboutPep(MenuCommand command) {
            AboutBoxForm p = new AboutBoxForm();
            p.ShowDialog();
        }

        /// <summary>
        /// Toggles between views through SwitchViews; OnSelectNextControl below makes the same
        /// call.
        /// </summary>
        public void OnSwitchToDatabaseView(MenuCommand command) {
             viewManager.SwitchViews();
        }

        /// <summary>
        /// Leaves the command's Enabled and Text as they are.
        /// </summary>
        public void OnUpdateSwitchToDatabaseView(MenuCommand command) {
        }

        /// <summary>
        /// The Insert menu as a whole depends only on an open project; each item under it has its
        /// own update rule.
        /// </summary>
        public void OnUpdateInsert(MenuCommand command) {
            if( ActiveProject != null ) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        /// <summary>
        /// Macro categories, macros, activities and pages are inserted through the project overview
        /// pane, and only in the project view with that pane created and a project open; if any
        /// check fails the command does nothing.
        /// </summary>
        public void OnInsertMacroCategory(MenuCommand command) {
            if (viewManager.CurrentView == ViewManager.EditorView.ProjectView &&
                    viewManager.ProjectOverviewPane != null && this.ActiveProject != null) {
                viewManager.ProjectOverviewPane.InsertMacroCategory();
            }
        }

        public void OnInsertMacro(MenuCommand command) {
            if (viewManager.CurrentView == ViewManager.EditorView.ProjectView &&
                    viewManager.ProjectOverviewPane != null && this.ActiveProject != null) {
                viewManager.ProjectOverviewPane.InsertMacro();
            }
        }

        public void OnInsertActivity(MenuCommand command) {
            if (viewManager.CurrentView == ViewManager.EditorView.ProjectView &&
                    viewManager.ProjectOverviewPane != null && this.ActiveProject != null) {
                viewManager.ProjectOverviewPane.InsertActivity();
            }
        }


        /// <summary>
        /// Leaves the command as it is, so the item's state is governed by the Insert menu's update
        /// alone.
        /// </summary>
        public void OnUpdateInsertActivity(MenuCommand command) {
        }

        public void OnInsertPage(MenuCommand command) {
            if (viewManager.CurrentView == ViewManager.EditorView.ProjectView &&
                    viewManager.ProjectOverviewPane != null && this.ActiveProject != null) {
                viewManager.ProjectOverviewPane.InsertPage();
            }
        }

        /// <summary>
        /// The overview pane decides whether a page can be inserted at its current selection; with
        /// no overview pane the item is disabled.
        /// </summary>
        public void OnUpdateInsertPage(MenuCommand command) {
            if (viewManager.ProjectOverviewPane != null && viewManager.ProjectOverviewPane.IsInsertPageAllowed()) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        public void OnInsertOverlayPage(MenuCommand command) {
            if (viewManager.CurrentView == ViewManager.EditorView.ProjectView &&
                    viewManager.ProjectOverviewPane != null && this.ActiveProject != null) {
                viewManager.ProjectOverviewPane.InsertOverlayPage();
            }
        }

        /// <summary>
        /// Same rule as OnUpdateInsertPage, using the pane's overlay-page check.
        /// </summary>
        public void OnUpdateInsertOverlayPage(MenuCommand command) {
            if (viewManager.ProjectOverviewPane != null && viewManager.ProjectOverviewPane.IsInsertOverlayPageAllowed()) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        /// <summary>
        /// Page items such as buttons need the page pane as well and are refused while the activity
        /// view is showing. The action repeats the view and project checks, but not
        /// IsEditAllowedOnCurPage, which is tested only in OnUpdateInsertButton.
        /// </summary>
        public void OnInsertButton(MenuCommand command) {
            if (viewManager.CurrentView == ViewManager.EditorView.ProjectView &&
                viewManager.ProjectOverviewPane != null && this.ActiveProject != null && 
                viewManager.PagePane != null && !viewManager.IsActivityViewVisible()) {
                    viewManager.PagePane.InsertButton();
            }
        }

        /// <summary>
        /// Does not check CurrentView or ActiveProject; it relies on the page pane existing, the
        /// activity view being hidden and the current page allowing edits.
        /// </summary>
        public void OnUpdateInsertButton(MenuCommand command) {
            if (viewManager.PagePane != null && !viewManager.IsActivityViewVisible() && viewManager.PagePane.IsEditAllowedOnCurPage()) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        /// <summary>
        /// The F8 key is routed to viewManager rather than to the page pane, with fewer checks than
        /// the insert commands: no overview pane or project test.
        /// </summary>
        public void OnKeyF8Pressed(MenuCommand command) {
            if (viewManager.CurrentView == ViewManager.EditorView.ProjectView &&
                viewManager.PagePane != null && !viewManager.IsActivityViewVisible()) {
                    viewManager.OnKeyF8Pressed();
            }
        }

        /// <summary>
        /// Unlike the insert updates, F8 stays enabled even on a page where IsEditAllowedOnCurPage
        /// is false.
        /// </summary>
        public void OnUpdateF8(MenuCommand command) {
            if (viewManager.PagePane != null && !viewManager.IsActivityViewVisible()) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        public void OnInsertPanel(MenuCommand command) {
            if (viewManager.CurrentView == ViewManager.EditorView.ProjectView &&
                viewManager.ProjectOverviewPane != null && this.ActiveProject != null && 
                viewManager.PagePane != null && !viewManager.IsActivityViewVisible()) {
                    viewManager.PagePane.InsertPanel();
            }
        }

        public void OnUpdateInsertPanel(MenuCommand command) {
            if (viewManager.PagePane != null && !viewManager.IsActivityViewVisible() && viewManager.PagePane.IsEditAllowedOnCurPage()) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        public void OnInsertTextField(MenuCommand command) {
            if (viewManager.CurrentView == ViewManager.EditorView.ProjectView &&
                viewManager.ProjectOverviewPane != null && this.ActiveProject != null && 
                viewManager.PagePane != null && !viewManager.IsActivityViewVisible()) {
                    viewManager.PagePane.InsertTextField();
            }
        }

        public void OnUpdateInsertTextField(MenuCommand command) {
            if (viewManager.PagePane != null && !viewManager.IsActivityViewVisible() && viewManager.PagePane.IsEditAllowedOnCurPage()) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        /// <summary>
        /// The "sending icon" is inserted as the ActionPlayStatus system item; all status items
        /// below go through InsertSystemItem with their own SystemItemType.
        /// </summary>
        public void OnInsertSendingIcon(MenuCommand command) {
            if (viewManager.CurrentView == ViewManager.EditorView.ProjectView &&
                viewManager.ProjectOverviewPane != null && this.ActiveProject != null &&
                viewManager.PagePane != null && !viewManager.IsActivityViewVisible()) {
                    viewManager.PagePane.InsertSystemItem(SystemItemType.ActionPlayStatus);
            }
        }

        public void OnUpdateInsertSendingIcon(MenuCommand command) {
            if (viewManager.PagePane != null && !viewManager.IsActivityViewVisible() && viewManager.PagePane.IsEditAllowedOnCurPage()) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        public void OnInsertActivityLabel(MenuCommand command) {
            if( viewManager.CurrentView == ViewManager.EditorView.ProjectView && 
                  viewManager.ProjectOverviewPane != null && this.ActiveProject != null && 
                  viewManager.PagePane != null && !viewManager.IsActivityViewVisible() ) {
                      viewManager.PagePane.InsertSystemItem( SystemItemType.ActivityNameStatus );
            }
        }

        public void OnUpdateActivityLabel(MenuCommand command) {
            if( viewManager.PagePane != null && !viewManager.IsActivityViewVisible() && viewManager.PagePane.IsEditAllowedOnCurPage() ) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        /// <summary>
        /// Adds one more condition to the usual insert checks: the project's device specs must
        /// report a battery, so on a device without one the command does nothing.
        /// </summary>
        public void OnInsertBatteryLevel(MenuCommand command) {
            if( viewManager.CurrentView == ViewManager.EditorView.ProjectView && 
                  viewManager.ProjectOverviewPane != null && this.ActiveProject != null && 
                  viewManager.PagePane != null && !viewManager.IsActivityViewVisible() && 
                  this.ActiveProject.DeviceSpecs.HasBattery ) {
                      viewManager.PagePane.InsertSystemItem( SystemItemType.BatteryLevelStatus );
            }
        }

        /// <summary>
        /// ActiveProject is tested before DeviceSpecs.HasBattery, and the &amp;&amp; short-circuit
        /// keeps DeviceSpecs from being read when no project is open.
        /// </summary>
        public void OnUpdateInsertBatteryLevel(MenuCommand command) {
            if( viewManager.PagePane != null && 
                  !viewManager.IsActivityViewVisible() && viewManager.PagePane.IsEditAllowedOnCurPage() && 
                  this.ActiveProject != null && this.ActiveProject.DeviceSpecs.HasBattery ) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        /// <summary>
        /// Time, date, page number, settings, Wi-Fi and USB items share the same guard as the
        /// activity label and differ only in the SystemItemType passed.
        /// </summary>
        public void OnInsertTime(MenuCommand command) {
            if( viewManager.CurrentView == ViewManager.EditorView.ProjectView && 
                  viewManager.ProjectOverviewPane != null && this.ActiveProject != null && 
                  viewManager.PagePane != null && !viewManager.IsActivityViewVisible() ) {
                      viewManager.PagePane.InsertSystemItem( SystemItemType.TimeStatus );
            }
        }

        public void OnUpdateInsertTime(MenuCommand command) {
            if( viewManager.PagePane != null && 
                  !viewManager.IsActivityViewVisible() && viewManager.PagePane.IsEditAllowedOnCurPage() ) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        public void OnInsertDate(MenuCommand command) {
            if( viewManager.CurrentView == ViewManager.EditorView.ProjectView && 
                  viewManager.ProjectOverviewPane != null && this.ActiveProject != null && 
                  viewManager.PagePane != null && !viewManager.IsActivityViewVisible() ) {
                      viewManager.PagePane.InsertSystemItem( SystemItemType.DateStatus );
            }
        }

        public void OnUpdateInsertDate(MenuCommand command) {
            if( viewManager.PagePane != null && 
                  !viewManager.IsActivityViewVisible() && viewManager.PagePane.IsEditAllowedOnCurPage() ) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        public void OnInsertPageNumber(MenuCommand command) {
            if( viewManager.CurrentView == ViewManager.EditorView.ProjectView && 
                  viewManager.ProjectOverviewPane != null && this.ActiveProject != null && 
                  viewManager.PagePane != null && !viewManager.IsActivityViewVisible() ) {
                      viewManager.PagePane.InsertSystemItem( SystemItemType.PageNrStatus );
            }
        }

        public void OnUpdateInsertPageNumber(MenuCommand command) {
            if( viewManager.PagePane != null && 
                  !viewManager.IsActivityViewVisible() && viewManager.PagePane.IsEditAllowedOnCurPage() ) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        public void OnInsertSettings(MenuCommand command) {
            if( viewManager.CurrentView == ViewManager.EditorView.ProjectView && 
                  viewManager.ProjectOverviewPane != null && this.ActiveProject != null && 
                  viewManager.PagePane != null && !viewManager.IsActivityViewVisible() ) {
                      viewManager.PagePane.InsertSystemItem( SystemItemType.Settings );
            }
        }

        public void OnUpdateInsertSettings(MenuCommand command) {
            if( viewManager.PagePane != null && 
                  !viewManager.IsActivityViewVisible() && viewManager.PagePane.IsEditAllowedOnCurPage() ) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        public void OnInsertWifiLevel(MenuCommand command) {
            if( viewManager.CurrentView == ViewManager.EditorView.ProjectView && 
                  viewManager.ProjectOverviewPane != null && this.ActiveProject != null && 
                  viewManager.PagePane != null && !viewManager.IsActivityViewVisible() ) {
                      viewManager.PagePane.InsertSystemItem( SystemItemType.WifiStatus );
            }
        }

        public void OnUpdateInsertWifiLevel(MenuCommand command) {
            if( viewManager.PagePane != null && 
                  !viewManager.IsActivityViewVisible() && viewManager.PagePane.IsEditAllowedOnCurPage() ) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        public void OnInsertUSBStatus(MenuCommand command) {
            if( viewManager.CurrentView == ViewManager.EditorView.ProjectView && 
                  viewManager.ProjectOverviewPane != null && this.ActiveProject != null && 
                  viewManager.PagePane != null && !viewManager.IsActivityViewVisible() ) {
                      viewManager.PagePane.InsertSystemItem( SystemItemType.UsbStatus );
            }
        }

        public void OnUpdateInsertUSBStatus(MenuCommand command) {
            if( viewManager.PagePane != null && 
                  !viewManager.IsActivityViewVisible() && viewManager.PagePane.IsEditAllowedOnCurPage() ) {
                command.Enabled = true;
            } else {
                command.Enabled = false;
            }
        }

        /// <summary>
        /// Moves focus to the next pane in viewManager's order.
        /// </summary>
        public void OnSelectNextPane(MenuCommand command) {
            viewManager.SelectNextPane();
        }

        /// <summary>
        /// Despite the name it calls SwitchViews, the same as OnSwitchToDatabaseView.
        /// </summary>
        public void OnSelectNextControl(MenuCommand command) {
            viewManager.SwitchViews();
        }

        public void OnUpdateSelectNextControl(MenuCommand command) {
        }

        /// <summary>
        /// Takes no action; the command it is bound to has no effect.
        /// </summary>
        public void OnDoNothing(MenuCommand command) {
        }

        /// <summary>
        /// The dialog is owned by this form and opened modally. StartPosition is set to Manual so
        /// that the Location set below takes effect. The offsets come only from the two sizes: a
        /// 1000x800 form and a 400x300 dialog give (300, 250). If the dialog is larger than the
        /// form, an offset goes negative.
        /// </summary>
        public void OnUserPreferences(MenuCommand command) {
            UserPreferencesForm f = new UserPreferencesForm();
            f.Owner = this;
            f.StartPosition = FormStartPosition.Manual;
            int x = ( this.Width - f.Width ) / 2;
            int y = ( this.Height - f.Height ) / 2;
            f.Location = new Point( x, y );
            f.ShowDialog();
        }

        /// <summary>
        /// The tool is looked for in the directory of the editor's own executable, with its
        /// command-line argument taken from the resource string ExtenderDiscoveryToolParameter. Any
        /// exception from building the path or starting the process, such as a missing executable,
        /// ends in the localized ExtenderDiscoveryToolMissingError box.
        /// </summary>
        public void OnExtenderDiscoveryTool(MenuCommand command) {
            try {
                String executable = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.ExecutablePath), "ExtenderDiscovery.exe");
                String param = Program.RM.GetString("ExtenderDiscoveryToolParameter");
                System.Diagnostics.Process.Start(executable,param);
            }
            catch (Exception) {
                MessageBox.Show(Program.RM.GetString("ExtenderDiscoveryToolMissingError"),
                    Application.ProductName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
             }
        }

        /// <summary>
        /// Each gallery handler picks one GalleryItemType to show; note the Panels handler asks for
        /// Images.
        /// </summary>
        public void OnGalleryWithButtons(MenuCommand command) {
            viewManager.ShowGalleryItem(GalleryItemType.Buttons);
        }

        public void OnGalleryWithPanels(MenuCommand command) {
            viewManager.ShowGalleryItem(GalleryItemType.Images);
        }

        public void OnGalleryWithBackgrounds(MenuCommand command) {
            viewManager.ShowGalleryItem(GalleryItemType.Backgrounds);
        }

        public void OnGalleryWithChannelIcons(MenuCommand command) {
            viewManager.ShowGalleryItem(GalleryItemType.ChannelIcons);
        }

        public void OnGalleryWithPages(MenuCommand command) {
            viewManager.ShowGalleryItem(GalleryItemType.Pages);
        }

        public void OnGalleryWithActivities(MenuCommand command) {
            viewManager.ShowGalleryItem(GalleryItemType.Activities);
        }

        /// <summary>
        /// Commits pending pane edits so the simulator starts from the current project state.
        /// ActiveProject is not null-checked here; OnUpdateLaunchSimulator enables the command only
        /// in the project view with a project open.
        /// </summary>
        public void OnLaunchSimulator(MenuCommand command) {
            viewManager.CommitUnsavedWork();
            ActiveProject.LaunchSimulator();
        }

        public void OnUpdateLaunchSimulator(MenuCommand command) {
            if (viewManager.CurrentView == ViewManager.EditorView.ProjectView 
                && this.ActiveProject != null) {
                command.Enabled = true;    
            } else {
                command.Enabled = false;
            }
        }

        /// <summary>
        /// The three database handlers open the database view on a chosen tab through ShowDatabase.
        /// </summary>
        public void OnOtherDatabase(MenuCommand command) {
            viewManager.ShowDatabase(DatabaseViewTabs.OtherDbView);
        }

        public void OnMyDatabase(MenuCommand command) {
            viewManager.ShowDatabase(DatabaseViewTabs.MyDbView);
        }

        public void OnZentevikFactoryDatabase(MenuCommand command) {
            viewManager.ShowDatabase(DatabaseViewTabs.FactoryDbView);
        }

        /// <summary>
        /// Each system handler opens the system properties on one SystemPropertyPage.
        /// </summary>
        public void OnSystemProjectName(MenuCommand command) {
            viewManager.ShowSystemProperties( SystemPropertyPage.ProjectName);
        }

        public void OnSystemWiFiSettings(MenuCommand command) {
            viewManager.ShowSystemProperties( SystemPropertyPage.WiFiSettings);
        }

        public void OnSystemBackgroundImage(MenuCommand command) {
            viewManager.ShowSystemProperties( SystemPropertyPage.SystemBackgroundImage);
        }

        public void OnSystemSettings(MenuCommand command) {
            viewManager.ShowSystemProperties( SystemPropertyPage.Settings);
        }

        /// <summary>
        /// Checks viewManager.ActiveProject rather than the form's ActiveProject; without a project
        /// the command does nothing.
        /// </summary>
        public void OnEquipmentsAndCodes(MenuCommand command) {
            if (viewManager.ActiveProject != null)
                viewManager.ShowEquipmentAndCodes();
        }

        public void OnExtenders(MenuCommand command) {
            if (viewManager.ActiveProject != null)
                viewManager.ShowExtenders();
        }

        /// <summary>
        /// Home and system pages are shown through viewManager with no project check here.
        /// </summary>
        public void OnHomePage(MenuCommand command) {
            viewManager.ShowHomePage();
        }

        public void OnSystemPage(MenuCommand command) {
            viewManager.ShowSystemPage();
        }

        /// <summary>
        /// The recipient comes from the ReportIssueAddress configuration value. When it is missing
        /// or empty, nothing is opened. The URL takes the form
        /// mailto:&lt;address&gt;?Subject=&lt;product name&gt;, with both parts inserted unescaped
        /// by string.Format. The empty catch swallows any failure, so a missing mail handler shows
        /// nothing to the user.
        /// </summary>
        public void OnReportIssue(MenuCommand command) {
            try {
                string emailAddress = "";
                AppConfiguration.GetValue("ReportIssueAddress", out emailAddress);

                //If email ID is empty or Null, return.
                if (string.IsNullOrEmpty(emailAddress))
                    return;

                string subject = Application.ProductName;
                string url = string.Format("mailto:{0}?Subject={1}", emailAddress, subject);
                // Starting a mailto URL hands it to the system's default mail handler. Mono 6.8 finds
                // xdg-open for a URL but does not start it, so there xdg-open is started by name.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    System.Diagnostics.Process.Start("xdg-open", url);
                else
                    System.Diagnostics.Process.Start(url);

            }
            catch {
            }
        }

        /// <summary>
        /// Creates a new ViewManager and hands it this form. Calling it again replaces the field
        /// with a fresh instance, so any handler reading viewManager then uses the new one.
        /// </summary>
        public void InitViewManager()
        {
            viewManager = new ViewManager();
            viewManager.Initialize(this);  
        } 
    }
}
