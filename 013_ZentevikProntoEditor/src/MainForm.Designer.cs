using System;
using System.ComponentModel;
using Zentevik.Pronto.Editor.Properties;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Builds menus, toolbar, status strip and docking area; resumes suspended layouts last.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			WeifenLuo.WinFormsUI.Docking.DockPanelSkin dockPanelSkin1 = new WeifenLuo.WinFormsUI.Docking.DockPanelSkin();
			WeifenLuo.WinFormsUI.Docking.AutoHideStripSkin autoHideStripSkin1 = new WeifenLuo.WinFormsUI.Docking.AutoHideStripSkin();
			WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
			WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient1 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
			WeifenLuo.WinFormsUI.Docking.DockPaneStripSkin dockPaneStripSkin1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripSkin();
			WeifenLuo.WinFormsUI.Docking.DockPaneStripGradient dockPaneStripGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripGradient();
			WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient2 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
			WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient2 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
			WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient3 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
			WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient3 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
			WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient4 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
			WeifenLuo.WinFormsUI.Docking.DockPaneStripToolWindowGradient dockPaneStripToolWindowGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripToolWindowGradient();
			WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient5 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
			WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient6 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
			WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient7 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
			this.projectMenuStrip = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileNewProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileNewProjectMasterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileNewSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.fileNewProjectEmptyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileNewProjectQuickStartWizardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileOpenProjectStdToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileCloseProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileMenuItemStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.fileSaveProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileSaveProjectAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
			this.fileImportProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileExportProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileMenuItemSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.fileMergeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileSaveProjectAsPackAndGoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileDownloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileMenuItemSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.fileImportGalleryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileImportGalleryMergeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileImportGalleryReplaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileExportGalleryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileMenuItemSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.fileImportScriptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileImportScriptMergeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileImportScriptReplaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileExportScriptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileMenuItemSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.fileImportLibraryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileImportLibraryMergeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileImportLibraryReplaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileExportLibraryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.fileRecentFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.fileExitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileDatabaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.backupMyDatabaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.restoreMyDatabaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.reloadDatabaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.projectOverviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.propertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.buildingBlocksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.resetRedockablePanelsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertMacroCategoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertMacroToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
			this.insertActivityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertPageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertOverlayPageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.insertButtonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertPanelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertTextFieldToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.systemItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertSendingIconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertActivityLabelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertBatteryLevelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertTimeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertDateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertPageNumberToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertWifiLevelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertUSBStatusToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editUndoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editRedoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editMenuItemSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.editCutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editCopyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editPasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editDeleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.projectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.devicesComponentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.extendersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.homePageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.systemPageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.systemPropertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.projectNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.wiFiSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.systemBackgroundImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.galleryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.galleryactivitiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gallerybackgroundsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gallerybuttonsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gallerychannelIconsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gallerypanelsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gallerypagesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.simulatorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.databaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.myDatabaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.zentevikFactoryDatabaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openOtherDatabaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.extenderDiscoverytoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.userPreferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpMenuItemSeparator1 = new System.Windows.Forms.ToolStripMenuItem();
			this.prontoEditProfessionalHelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.reportAnIssueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.shortCutsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selectNextPaneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selectNextControlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.doNothingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addChannelMacroToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.createEmptyProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.projectToolStrip = new System.Windows.Forms.ToolStrip();
			this.newProjectToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.stdOpenProjectToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.saveProjectToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolbarItemSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.undoToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.redoToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolbarItemSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.cutToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.copyToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.pasteToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.deleteToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolbarItemSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.helpToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.simulatorToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.downloadToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.switchViewsButton = new System.Windows.Forms.ToolStripButton();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.statusToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.objecttypeToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.positionToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.dimensionToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.dockPanel = new Zentevik.Pronto.Editor.PepDockPanel();
			this.projectMenuStrip.SuspendLayout();
			this.projectToolStrip.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// projectMenuStrip
			// 
			this.projectMenuStrip.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(235)))), ((int)(((byte)(240)))));
			this.projectMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.fileDatabaseToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.insertToolStripMenuItem,
            this.editToolStripMenuItem,
            this.projectToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.helpMenuItemSeparator1,
            this.shortCutsToolStripMenuItem});
			this.projectMenuStrip.Location = new System.Drawing.Point(0, 0);
			this.projectMenuStrip.Name = "projectMenuStrip";
			this.projectMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.projectMenuStrip.Size = new System.Drawing.Size(1018, 24);
			this.projectMenuStrip.TabIndex = 1;
			this.projectMenuStrip.Text = "projectMenuStrip";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileNewProjectToolStripMenuItem,
            this.fileOpenProjectStdToolStripMenuItem,
            this.fileCloseProjectToolStripMenuItem,
            this.fileMenuItemStripSeparator7,
            this.fileSaveProjectToolStripMenuItem,
            this.fileSaveProjectAsToolStripMenuItem,
            this.toolStripSeparator9,
            this.fileImportProjectToolStripMenuItem,
            this.fileExportProjectToolStripMenuItem,
            this.fileMenuItemSeparator2,
            this.fileMergeToolStripMenuItem,
            this.fileSaveProjectAsPackAndGoToolStripMenuItem,
            this.fileDownloadToolStripMenuItem,
            this.fileMenuItemSeparator3,
            this.fileImportGalleryToolStripMenuItem,
            this.fileExportGalleryToolStripMenuItem,
            this.fileMenuItemSeparator6,
            this.fileImportScriptToolStripMenuItem,
            this.fileExportScriptToolStripMenuItem,
            this.fileMenuItemSeparator4,
            this.fileImportLibraryToolStripMenuItem,
            this.fileExportLibraryToolStripMenuItem,
            this.toolStripSeparator7,
            this.fileRecentFilesToolStripMenuItem,
            this.toolStripSeparator5,
            this.fileExitToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
			this.fileToolStripMenuItem.Text = "&File";
			// 
			// fileNewProjectToolStripMenuItem
			// 
			this.fileNewProjectToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileNewProjectMasterToolStripMenuItem,
            this.fileNewSeparator,
            this.fileNewProjectEmptyToolStripMenuItem,
            this.fileNewProjectQuickStartWizardToolStripMenuItem});
			this.fileNewProjectToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.project;
			this.fileNewProjectToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.fileNewProjectToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.fileNewProjectToolStripMenuItem.MergeIndex = 0;
			this.fileNewProjectToolStripMenuItem.Name = "fileNewProjectToolStripMenuItem";
			this.fileNewProjectToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
			this.fileNewProjectToolStripMenuItem.Text = "&New";
			// 
			// fileNewProjectMasterToolStripMenuItem
			// 
			this.fileNewProjectMasterToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.masterProject;
			this.fileNewProjectMasterToolStripMenuItem.Name = "fileNewProjectMasterToolStripMenuItem";
			this.fileNewProjectMasterToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
			this.fileNewProjectMasterToolStripMenuItem.Text = "&Master Project";
			// 
			// fileNewSeparator
			// 
			this.fileNewSeparator.Name = "fileNewSeparator";
			this.fileNewSeparator.Size = new System.Drawing.Size(200, 6);
			// 
			// fileNewProjectEmptyToolStripMenuItem
			// 
			this.fileNewProjectEmptyToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.fileNew;
			this.fileNewProjectEmptyToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.fileNewProjectEmptyToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.fileNewProjectEmptyToolStripMenuItem.MergeIndex = 0;
			this.fileNewProjectEmptyToolStripMenuItem.Name = "fileNewProjectEmptyToolStripMenuItem";
			this.fileNewProjectEmptyToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
			this.fileNewProjectEmptyToolStripMenuItem.Text = "&Empty Project";
			// 
			// fileNewProjectQuickStartWizardToolStripMenuItem
			// 
			this.fileNewProjectQuickStartWizardToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.quickStartWizard;
			this.fileNewProjectQuickStartWizardToolStripMenuItem.Name = "fileNewProjectQuickStartWizardToolStripMenuItem";
			this.fileNewProjectQuickStartWizardToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Q | System.Windows.Forms.Keys.Control)));
			this.fileNewProjectQuickStartWizardToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
			this.fileNewProjectQuickStartWizardToolStripMenuItem.Text = "&Quick Start Wizard";
			// 
			// fileOpenProjectStdToolStripMenuItem
			// 
			this.fileOpenProjectStdToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.fileOpen;
			this.fileOpenProjectStdToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.fileOpenProjectStdToolStripMenuItem.Name = "fileOpenProjectStdToolStripMenuItem";
			this.fileOpenProjectStdToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.O | System.Windows.Forms.Keys.Control)));
			this.fileOpenProjectStdToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
			this.fileOpenProjectStdToolStripMenuItem.Text = "&Open ...";
			// 
			// fileCloseProjectToolStripMenuItem
			// 
			this.fileCloseProjectToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.fileCloseProjectToolStripMenuItem.MergeIndex = 2;
			this.fileCloseProjectToolStripMenuItem.Name = "fileCloseProjectToolStripMenuItem";
			this.fileCloseProjectToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F4 | System.Windows.Forms.Keys.Control)));
			this.fileCloseProjectToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
			this.fileCloseProjectToolStripMenuItem.Text = "&Close";
			// 
			// fileMenuItemStripSeparator7
			// 
			this.fileMenuItemStripSeparator7.Name = "fileMenuItemStripSeparator7";
			this.fileMenuItemStripSeparator7.Size = new System.Drawing.Size(238, 6);
			// 
			// fileSaveProjectToolStripMenuItem
			// 
			this.fileSaveProjectToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.fileSave;
			this.fileSaveProjectToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.fileSaveProjectToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.fileSaveProjectToolStripMenuItem.MergeIndex = 4;
			this.fileSaveProjectToolStripMenuItem.Name = "fileSaveProjectToolStripMenuItem";
			this.fileSaveProjectToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.S | System.Windows.Forms.Keys.Control)));
			this.fileSaveProjectToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
			this.fileSaveProjectToolStripMenuItem.Text = "&Save Master Project";
			// 
			// fileSaveProjectAsToolStripMenuItem
			// 
			this.fileSaveProjectAsToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.fileSaveProjectAsToolStripMenuItem.MergeIndex = 5;
			this.fileSaveProjectAsToolStripMenuItem.Name = "fileSaveProjectAsToolStripMenuItem";
			this.fileSaveProjectAsToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
			this.fileSaveProjectAsToolStripMenuItem.Text = "Save Master Project &As...";
			// 
			// toolStripSeparator9
			// 
			this.toolStripSeparator9.Name = "toolStripSeparator9";
			this.toolStripSeparator9.Size = new System.Drawing.Size(238, 6);
			// 
			// fileImportProjectToolStripMenuItem
			// 
			this.fileImportProjectToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.fileImportProject;
			this.fileImportProjectToolStripMenuItem.Name = "fileImportProjectToolStripMenuItem";
			this.fileImportProjectToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
			this.fileImportProjectToolStripMenuItem.Text = "&Import Project ...";
			// 
			// fileExportProjectToolStripMenuItem
			// 
			this.fileExportProjectToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.fileExportProject;
			this.fileExportProjectToolStripMenuItem.Name = "fileExportProjectToolStripMenuItem";
			this.fileExportProjectToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
			this.fileExportProjectToolStripMenuItem.Text = "&Export Project ...";
			// 
			// fileMenuItemSeparator2
			// 
			this.fileMenuItemSeparator2.Name = "fileMenuItemSeparator2";
			this.fileMenuItemSeparator2.Size = new System.Drawing.Size(238, 6);
			// 
			// fileMergeToolStripMenuItem
			// 
			this.fileMergeToolStripMenuItem.Name = "fileMergeToolStripMenuItem";
			this.fileMergeToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
			this.fileMergeToolStripMenuItem.Text = "&Merge Project...";
			// 
			// fileSaveProjectAsPackAndGoToolStripMenuItem
			// 
			this.fileSaveProjectAsPackAndGoToolStripMenuItem.Name = "fileSaveProjectAsPackAndGoToolStripMenuItem";
			this.fileSaveProjectAsPackAndGoToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
			this.fileSaveProjectAsPackAndGoToolStripMenuItem.Text = "Save Project as Pack And &Go file...";
			// 
			// fileDownloadToolStripMenuItem
			// 
			this.fileDownloadToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.fileDownload;
			this.fileDownloadToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.fileDownloadToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.fileDownloadToolStripMenuItem.MergeIndex = 6;
			this.fileDownloadToolStripMenuItem.Name = "fileDownloadToolStripMenuItem";
			this.fileDownloadToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.D | System.Windows.Forms.Keys.Control)));
			this.fileDownloadToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
			this.fileDownloadToolStripMenuItem.Text = "&Download to Control Panel";
			// 
			// fileMenuItemSeparator3
			// 
			this.fileMenuItemSeparator3.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.fileMenuItemSeparator3.MergeIndex = 6;
			this.fileMenuItemSeparator3.Name = "fileMenuItemSeparator3";
			this.fileMenuItemSeparator3.Size = new System.Drawing.Size(238, 6);
			// 
			// fileImportGalleryToolStripMenuItem
			// 
			this.fileImportGalleryToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileImportGalleryMergeToolStripMenuItem,
            this.fileImportGalleryReplaceToolStripMenuItem});
			this.fileImportGalleryToolStripMenuItem.Name = "fileImportGalleryToolStripMenuItem";
			this.fileImportGalleryToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
			this.fileImportGalleryToolStripMenuItem.Text = "&Import Gallery...";
			// 
			// fileImportGalleryMergeToolStripMenuItem
			// 
			this.fileImportGalleryMergeToolStripMenuItem.Name = "fileImportGalleryMergeToolStripMenuItem";
			this.fileImportGalleryMergeToolStripMenuItem.Size = new System.Drawing.Size(112, 22);
			this.fileImportGalleryMergeToolStripMenuItem.Text = "&Merge";
			// 
			// fileImportGalleryReplaceToolStripMenuItem
			// 
			this.fileImportGalleryReplaceToolStripMenuItem.Name = "fileImportGalleryReplaceToolStripMenuItem";
			this.fileImportGalleryReplaceToolStripMenuItem.Size = new System.Drawing.Size(112, 22);
			this.fileImportGalleryReplaceToolStripMenuItem.Text = "&Replace";
			// 
			// fileExportGalleryToolStripMenuItem
			// 
			this.fileExportGalleryToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.gallery;
			this.fileExportGalleryToolStripMenuItem.Name = "fileExportGalleryToolStripMenuItem";
			this.fileExportGalleryToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
			this.fileExportGalleryToolStripMenuItem.Text = "&Export Gallery...";
			// 
			// fileMenuItemSeparator6
			// 
			this.fileMenuItemSeparator6.Name = "fileMenuItemSeparator6";
			this.fileMenuItemSeparator6.Size = new System.Drawing.Size(238, 6);
			// 
			// fileImportScriptToolStripMenuItem
			// 
			this.fileImportScriptToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileImportScriptMergeToolStripMenuItem,
            this.fileImportScriptReplaceToolStripMenuItem});
			this.fileImportScriptToolStripMenuItem.Name = "fileImportScriptToolStripMenuItem";
			this.fileImportScriptToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
			this.fileImportScriptToolStripMenuItem.Text = "Import ProntoScript Modules...";
			// 
			// fileImportScriptMergeToolStripMenuItem
			// 
			this.fileImportScriptMergeToolStripMenuItem.Name = "fileImportScriptMergeToolStripMenuItem";
			this.fileImportScriptMergeToolStripMenuItem.Size = new System.Drawing.Size(112, 22);
			this.fileImportScriptMergeToolStripMenuItem.Text = "Merge";
			// 
			// fileImportScriptReplaceToolStripMenuItem
			// 
			this.fileImportScriptReplaceToolStripMenuItem.Name = "fileImportScriptReplaceToolStripMenuItem";
			this.fileImportScriptReplaceToolStripMenuItem.Size = new System.Drawing.Size(112, 22);
			this.fileImportScriptReplaceToolStripMenuItem.Text = "Replace";
			// 
			// fileExportScriptToolStripMenuItem
			// 
			this.fileExportScriptToolStripMenuItem.Name = "fileExportScriptToolStripMenuItem";
			this.fileExportScriptToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
			this.fileExportScriptToolStripMenuItem.Text = "Export ProntoScript Modules ...";
			// 
			// fileMenuItemSeparator4
			// 
			this.fileMenuItemSeparator4.Name = "fileMenuItemSeparator4";
			this.fileMenuItemSeparator4.Size = new System.Drawing.Size(238, 6);
			// 
			// fileImportLibraryToolStripMenuItem
			// 
			this.fileImportLibraryToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileImportLibraryMergeToolStripMenuItem,
            this.fileImportLibraryReplaceToolStripMenuItem});
			this.fileImportLibraryToolStripMenuItem.Name = "fileImportLibraryToolStripMenuItem";
			this.fileImportLibraryToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
			this.fileImportLibraryToolStripMenuItem.Text = "Import ProntoScript Libraries...";
			// 
			// fileImportLibraryMergeToolStripMenuItem
			// 
			this.fileImportLibraryMergeToolStripMenuItem.Name = "fileImportLibraryMergeToolStripMenuItem";
			this.fileImportLibraryMergeToolStripMenuItem.Size = new System.Drawing.Size(112, 22);
			this.fileImportLibraryMergeToolStripMenuItem.Text = "Merge";
			// 
			// fileImportLibraryReplaceToolStripMenuItem
			// 
			this.fileImportLibraryReplaceToolStripMenuItem.Name = "fileImportLibraryReplaceToolStripMenuItem";
			this.fileImportLibraryReplaceToolStripMenuItem.Size = new System.Drawing.Size(112, 22);
			this.fileImportLibraryReplaceToolStripMenuItem.Text = "Replace";
			// 
			// fileExportLibraryToolStripMenuItem
			// 
			this.fileExportLibraryToolStripMenuItem.Name = "fileExportLibraryToolStripMenuItem";
			this.fileExportLibraryToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
			this.fileExportLibraryToolStripMenuItem.Text = "Export ProntoScript Libraries...";
			// 
			// toolStripSeparator7
			// 
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			this.toolStripSeparator7.Size = new System.Drawing.Size(238, 6);
			// 
			// fileRecentFilesToolStripMenuItem
			// 
			this.fileRecentFilesToolStripMenuItem.Name = "fileRecentFilesToolStripMenuItem";
			this.fileRecentFilesToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
			this.fileRecentFilesToolStripMenuItem.Text = "&Recent Files";
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(238, 6);
			// 
			// fileExitToolStripMenuItem
			// 
			this.fileExitToolStripMenuItem.Name = "fileExitToolStripMenuItem";
			this.fileExitToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
			this.fileExitToolStripMenuItem.Text = "E&xit";
			// 
			// fileDatabaseToolStripMenuItem
			// 
			this.fileDatabaseToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.backupMyDatabaseToolStripMenuItem,
            this.restoreMyDatabaseToolStripMenuItem,
            this.toolStripSeparator1,
            this.reloadDatabaseToolStripMenuItem,
            this.toolStripSeparator4,
            this.exitToolStripMenuItem});
			this.fileDatabaseToolStripMenuItem.Name = "fileDatabaseToolStripMenuItem";
			this.fileDatabaseToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
			this.fileDatabaseToolStripMenuItem.Text = "&File";
			this.fileDatabaseToolStripMenuItem.Visible = false;
			// 
			// backupMyDatabaseToolStripMenuItem
			// 
			this.backupMyDatabaseToolStripMenuItem.Name = "backupMyDatabaseToolStripMenuItem";
			this.backupMyDatabaseToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
			this.backupMyDatabaseToolStripMenuItem.Text = "&Backup My Database";
			// 
			// restoreMyDatabaseToolStripMenuItem
			// 
			this.restoreMyDatabaseToolStripMenuItem.Name = "restoreMyDatabaseToolStripMenuItem";
			this.restoreMyDatabaseToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
			this.restoreMyDatabaseToolStripMenuItem.Text = "&Restore My Database";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(175, 6);
			// 
			// reloadDatabaseToolStripMenuItem
			// 
			this.reloadDatabaseToolStripMenuItem.Name = "reloadDatabaseToolStripMenuItem";
			this.reloadDatabaseToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
			this.reloadDatabaseToolStripMenuItem.Text = "Re&load Database";
			this.reloadDatabaseToolStripMenuItem.Visible = false;
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(175, 6);
			this.toolStripSeparator4.Visible = false;
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
			this.exitToolStripMenuItem.Text = "E&xit";
			// 
			// viewToolStripMenuItem
			// 
			this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.projectOverviewToolStripMenuItem,
            this.propertiesToolStripMenuItem,
            this.buildingBlocksToolStripMenuItem,
            this.toolStripMenuItem1,
            this.resetRedockablePanelsToolStripMenuItem});
			this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			this.viewToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
			this.viewToolStripMenuItem.Text = "View";
			// 
			// projectOverviewToolStripMenuItem
			// 
			this.projectOverviewToolStripMenuItem.Name = "projectOverviewToolStripMenuItem";
			this.projectOverviewToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
			this.projectOverviewToolStripMenuItem.Text = "Project Overview";
			this.projectOverviewToolStripMenuItem.Click += new System.EventHandler(this.projectOverviewToolStripMenuItem_Click);
			// 
			// propertiesToolStripMenuItem
			// 
			this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
			this.propertiesToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
			this.propertiesToolStripMenuItem.Text = "Properties";
			this.propertiesToolStripMenuItem.Click += new System.EventHandler(this.propertiesToolStripMenuItem_Click);
			// 
			// buildingBlocksToolStripMenuItem
			// 
			this.buildingBlocksToolStripMenuItem.Name = "buildingBlocksToolStripMenuItem";
			this.buildingBlocksToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
			this.buildingBlocksToolStripMenuItem.Text = "Building Blocks";
			this.buildingBlocksToolStripMenuItem.Click += new System.EventHandler(this.buildingBlocksToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(160, 6);
			// 
			// resetRedockablePanelsToolStripMenuItem
			// 
			this.resetRedockablePanelsToolStripMenuItem.AccessibleDescription = "tTe";
			this.resetRedockablePanelsToolStripMenuItem.Name = "resetRedockablePanelsToolStripMenuItem";
			this.resetRedockablePanelsToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
			this.resetRedockablePanelsToolStripMenuItem.Text = "Reset View Layout";
			this.resetRedockablePanelsToolStripMenuItem.Click += new System.EventHandler(this.resetRedockablePanelsToolStripMenuItem_Click);
			// 
			// insertToolStripMenuItem
			// 
			this.insertToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.insertMacroCategoryToolStripMenuItem,
            this.insertMacroToolStripMenuItem,
            this.toolStripSeparator8,
            this.insertActivityToolStripMenuItem,
            this.insertPageToolStripMenuItem,
            this.insertOverlayPageToolStripMenuItem,
            this.toolStripSeparator6,
            this.insertButtonToolStripMenuItem,
            this.insertPanelToolStripMenuItem,
            this.insertTextFieldToolStripMenuItem,
            this.systemItemToolStripMenuItem});
			this.insertToolStripMenuItem.Name = "insertToolStripMenuItem";
			this.insertToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
			this.insertToolStripMenuItem.Text = "&Insert";
			// 
			// insertMacroCategoryToolStripMenuItem
			// 
			this.insertMacroCategoryToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.ReusableMacroCategory;
			this.insertMacroCategoryToolStripMenuItem.Name = "insertMacroCategoryToolStripMenuItem";
			this.insertMacroCategoryToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Alt)));
			this.insertMacroCategoryToolStripMenuItem.Size = new System.Drawing.Size(233, 22);
			this.insertMacroCategoryToolStripMenuItem.Text = "Reusable Macro Category";
			// 
			// insertMacroToolStripMenuItem
			// 
			this.insertMacroToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.ReusableMacro;
			this.insertMacroToolStripMenuItem.Name = "insertMacroToolStripMenuItem";
			this.insertMacroToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.M | System.Windows.Forms.Keys.Alt)));
			this.insertMacroToolStripMenuItem.Size = new System.Drawing.Size(233, 22);
			this.insertMacroToolStripMenuItem.Text = "Macro";
			// 
			// toolStripSeparator8
			// 
			this.toolStripSeparator8.Name = "toolStripSeparator8";
			this.toolStripSeparator8.Size = new System.Drawing.Size(230, 6);
			// 
			// insertActivityToolStripMenuItem
			// 
			this.insertActivityToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.activityNormal;
			this.insertActivityToolStripMenuItem.Name = "insertActivityToolStripMenuItem";
			this.insertActivityToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.A | System.Windows.Forms.Keys.Alt)));
			this.insertActivityToolStripMenuItem.Size = new System.Drawing.Size(233, 22);
			this.insertActivityToolStripMenuItem.Text = "&Activity";
			// 
			// insertPageToolStripMenuItem
			// 
			this.insertPageToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.page;
			this.insertPageToolStripMenuItem.Name = "insertPageToolStripMenuItem";
			this.insertPageToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.G | System.Windows.Forms.Keys.Alt)));
			this.insertPageToolStripMenuItem.Size = new System.Drawing.Size(233, 22);
			this.insertPageToolStripMenuItem.Text = "Pa&ge";
			// 
			// insertOverlayPageToolStripMenuItem
			// 
			this.insertOverlayPageToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.overlayPage;
			this.insertOverlayPageToolStripMenuItem.Name = "insertOverlayPageToolStripMenuItem";
			this.insertOverlayPageToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.O | System.Windows.Forms.Keys.Alt)));
			this.insertOverlayPageToolStripMenuItem.Size = new System.Drawing.Size(233, 22);
			this.insertOverlayPageToolStripMenuItem.Text = "&Overlay Page";
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new System.Drawing.Size(230, 6);
			// 
			// insertButtonToolStripMenuItem
			// 
			this.insertButtonToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.button;
			this.insertButtonToolStripMenuItem.Name = "insertButtonToolStripMenuItem";
			this.insertButtonToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.B | System.Windows.Forms.Keys.Alt)));
			this.insertButtonToolStripMenuItem.Size = new System.Drawing.Size(233, 22);
			this.insertButtonToolStripMenuItem.Text = "&Button";
			// 
			// insertPanelToolStripMenuItem
			// 
			this.insertPanelToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.panel;
			this.insertPanelToolStripMenuItem.Name = "insertPanelToolStripMenuItem";
			this.insertPanelToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.P | System.Windows.Forms.Keys.Alt)));
			this.insertPanelToolStripMenuItem.Size = new System.Drawing.Size(233, 22);
			this.insertPanelToolStripMenuItem.Text = "&Panel";
			// 
			// insertTextFieldToolStripMenuItem
			// 
			this.insertTextFieldToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.textField;
			this.insertTextFieldToolStripMenuItem.Name = "insertTextFieldToolStripMenuItem";
			this.insertTextFieldToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.T | System.Windows.Forms.Keys.Alt)));
			this.insertTextFieldToolStripMenuItem.Size = new System.Drawing.Size(233, 22);
			this.insertTextFieldToolStripMenuItem.Text = "&Text Field";
			// 
			// systemItemToolStripMenuItem
			// 
			this.systemItemToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.insertSendingIconToolStripMenuItem,
            this.insertActivityLabelToolStripMenuItem,
            this.insertBatteryLevelToolStripMenuItem,
            this.insertTimeToolStripMenuItem,
            this.insertDateToolStripMenuItem,
            this.insertPageNumberToolStripMenuItem,
            this.insertSettingsToolStripMenuItem,
            this.insertWifiLevelToolStripMenuItem,
            this.insertUSBStatusToolStripMenuItem});
			this.systemItemToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.systemItem;
			this.systemItemToolStripMenuItem.Name = "systemItemToolStripMenuItem";
			this.systemItemToolStripMenuItem.Size = new System.Drawing.Size(233, 22);
			this.systemItemToolStripMenuItem.Text = "&System Item";
			// 
			// insertSendingIconToolStripMenuItem
			// 
			this.insertSendingIconToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.systemitemSending;
			this.insertSendingIconToolStripMenuItem.Name = "insertSendingIconToolStripMenuItem";
			this.insertSendingIconToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
			this.insertSendingIconToolStripMenuItem.Text = "Sending &Icon";
			// 
			// insertActivityLabelToolStripMenuItem
			// 
			this.insertActivityLabelToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.systemitemActivityLabel;
			this.insertActivityLabelToolStripMenuItem.Name = "insertActivityLabelToolStripMenuItem";
			this.insertActivityLabelToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
			this.insertActivityLabelToolStripMenuItem.Text = "Activity &Label";
			// 
			// insertBatteryLevelToolStripMenuItem
			// 
			this.insertBatteryLevelToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.systemitemBattery;
			this.insertBatteryLevelToolStripMenuItem.Name = "insertBatteryLevelToolStripMenuItem";
			this.insertBatteryLevelToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
			this.insertBatteryLevelToolStripMenuItem.Text = "&Battery Level";
			// 
			// insertTimeToolStripMenuItem
			// 
			this.insertTimeToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.systemitemTime;
			this.insertTimeToolStripMenuItem.Name = "insertTimeToolStripMenuItem";
			this.insertTimeToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
			this.insertTimeToolStripMenuItem.Text = "&Time";
			// 
			// insertDateToolStripMenuItem
			// 
			this.insertDateToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.systemitemDate;
			this.insertDateToolStripMenuItem.Name = "insertDateToolStripMenuItem";
			this.insertDateToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
			this.insertDateToolStripMenuItem.Text = "&Date";
			// 
			// insertPageNumberToolStripMenuItem
			// 
			this.insertPageNumberToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.systemitemPageLabel;
			this.insertPageNumberToolStripMenuItem.Name = "insertPageNumberToolStripMenuItem";
			this.insertPageNumberToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
			this.insertPageNumberToolStripMenuItem.Text = "&Page Number";
			// 
			// insertSettingsToolStripMenuItem
			// 
			this.insertSettingsToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.settings;
			this.insertSettingsToolStripMenuItem.Name = "insertSettingsToolStripMenuItem";
			this.insertSettingsToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
			this.insertSettingsToolStripMenuItem.Text = "&Settings";
			// 
			// insertWifiLevelToolStripMenuItem
			// 
			this.insertWifiLevelToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.systemitemWifi;
			this.insertWifiLevelToolStripMenuItem.Name = "insertWifiLevelToolStripMenuItem";
			this.insertWifiLevelToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
			this.insertWifiLevelToolStripMenuItem.Text = "&Network Status";
			// 
			// insertUSBStatusToolStripMenuItem
			// 
			this.insertUSBStatusToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.systemitemUsb;
			this.insertUSBStatusToolStripMenuItem.Name = "insertUSBStatusToolStripMenuItem";
			this.insertUSBStatusToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
			this.insertUSBStatusToolStripMenuItem.Text = "&USB Status";
			// 
			// editToolStripMenuItem
			// 
			this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editUndoToolStripMenuItem,
            this.editRedoToolStripMenuItem,
            this.editMenuItemSeparator1,
            this.editCutToolStripMenuItem,
            this.editCopyToolStripMenuItem,
            this.editPasteToolStripMenuItem,
            this.editDeleteToolStripMenuItem});
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			this.editToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.editToolStripMenuItem.Text = "&Edit";
			// 
			// editUndoToolStripMenuItem
			// 
			this.editUndoToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.editUndo;
			this.editUndoToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.editUndoToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.editUndoToolStripMenuItem.MergeIndex = 0;
			this.editUndoToolStripMenuItem.Name = "editUndoToolStripMenuItem";
			this.editUndoToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Z | System.Windows.Forms.Keys.Control)));
			this.editUndoToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.editUndoToolStripMenuItem.Text = "&Undo";
			// 
			// editRedoToolStripMenuItem
			// 
			this.editRedoToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.editRedo;
			this.editRedoToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.editRedoToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.editRedoToolStripMenuItem.MergeIndex = 1;
			this.editRedoToolStripMenuItem.Name = "editRedoToolStripMenuItem";
			this.editRedoToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Y | System.Windows.Forms.Keys.Control)));
			this.editRedoToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.editRedoToolStripMenuItem.Text = "&Redo";
			// 
			// editMenuItemSeparator1
			// 
			this.editMenuItemSeparator1.Name = "editMenuItemSeparator1";
			this.editMenuItemSeparator1.Size = new System.Drawing.Size(136, 6);
			// 
			// editCutToolStripMenuItem
			// 
			this.editCutToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.editCut;
			this.editCutToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.editCutToolStripMenuItem.Name = "editCutToolStripMenuItem";
			this.editCutToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.X | System.Windows.Forms.Keys.Control)));
			this.editCutToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.editCutToolStripMenuItem.Text = "Cu&t";
			// 
			// editCopyToolStripMenuItem
			// 
			this.editCopyToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.editCopy;
			this.editCopyToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.editCopyToolStripMenuItem.Name = "editCopyToolStripMenuItem";
			this.editCopyToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Control)));
			this.editCopyToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.editCopyToolStripMenuItem.Text = "&Copy";
			// 
			// editPasteToolStripMenuItem
			// 
			this.editPasteToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.editPaste;
			this.editPasteToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.editPasteToolStripMenuItem.Name = "editPasteToolStripMenuItem";
			this.editPasteToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.V | System.Windows.Forms.Keys.Control)));
			this.editPasteToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.editPasteToolStripMenuItem.Text = "&Paste";
			// 
			// editDeleteToolStripMenuItem
			// 
			this.editDeleteToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.editDelete;
			this.editDeleteToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.editDeleteToolStripMenuItem.Name = "editDeleteToolStripMenuItem";
			this.editDeleteToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
			this.editDeleteToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.editDeleteToolStripMenuItem.Text = "&Delete";
			// 
			// projectToolStripMenuItem
			// 
			this.projectToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.devicesComponentsToolStripMenuItem,
            this.extendersToolStripMenuItem,
            this.homePageToolStripMenuItem,
            this.systemPageToolStripMenuItem,
            this.systemPropertiesToolStripMenuItem});
			this.projectToolStripMenuItem.Name = "projectToolStripMenuItem";
			this.projectToolStripMenuItem.Size = new System.Drawing.Size(53, 20);
			this.projectToolStripMenuItem.Text = "Pro&ject";
			// 
			// devicesComponentsToolStripMenuItem
			// 
			this.devicesComponentsToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.device;
			this.devicesComponentsToolStripMenuItem.Name = "devicesComponentsToolStripMenuItem";
			this.devicesComponentsToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
			this.devicesComponentsToolStripMenuItem.Text = "&Devices / Components";
			// 
			// extendersToolStripMenuItem
			// 
			this.extendersToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.extender;
			this.extendersToolStripMenuItem.Name = "extendersToolStripMenuItem";
			this.extendersToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
			this.extendersToolStripMenuItem.Text = "&Extenders";
			// 
			// homePageToolStripMenuItem
			// 
			this.homePageToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.pageHome;
			this.homePageToolStripMenuItem.Name = "homePageToolStripMenuItem";
			this.homePageToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
			this.homePageToolStripMenuItem.Text = "&Home Page";
			// 
			// systemPageToolStripMenuItem
			// 
			this.systemPageToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.pageSystem;
			this.systemPageToolStripMenuItem.Name = "systemPageToolStripMenuItem";
			this.systemPageToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
			this.systemPageToolStripMenuItem.Text = "Sys&tem Page";
			// 
			// systemPropertiesToolStripMenuItem
			// 
			this.systemPropertiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.projectNameToolStripMenuItem,
            this.wiFiSettingsToolStripMenuItem,
            this.systemBackgroundImageToolStripMenuItem,
            this.settingsToolStripMenuItem});
			this.systemPropertiesToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.systemProperties;
			this.systemPropertiesToolStripMenuItem.Name = "systemPropertiesToolStripMenuItem";
			this.systemPropertiesToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
			this.systemPropertiesToolStripMenuItem.Text = "&System Properties";
			// 
			// projectNameToolStripMenuItem
			// 
			this.projectNameToolStripMenuItem.Name = "projectNameToolStripMenuItem";
			this.projectNameToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
			this.projectNameToolStripMenuItem.Text = "Project &Name";
			// 
			// wiFiSettingsToolStripMenuItem
			// 
			this.wiFiSettingsToolStripMenuItem.Name = "wiFiSettingsToolStripMenuItem";
			this.wiFiSettingsToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
			this.wiFiSettingsToolStripMenuItem.Text = "&Network Settings";
			// 
			// systemBackgroundImageToolStripMenuItem
			// 
			this.systemBackgroundImageToolStripMenuItem.Name = "systemBackgroundImageToolStripMenuItem";
			this.systemBackgroundImageToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
			this.systemBackgroundImageToolStripMenuItem.Text = "System &Background Image";
			// 
			// settingsToolStripMenuItem
			// 
			this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
			this.settingsToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
			this.settingsToolStripMenuItem.Text = "Se&ttings";
			// 
			// toolsToolStripMenuItem
			// 
			this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.galleryToolStripMenuItem,
            this.simulatorToolStripMenuItem,
            this.databaseToolStripMenuItem,
            this.extenderDiscoverytoolStripMenuItem,
            this.userPreferencesToolStripMenuItem});
			this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
			this.toolsToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
			this.toolsToolStripMenuItem.Text = "T&ools";
			// 
			// galleryToolStripMenuItem
			// 
			this.galleryToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.galleryactivitiesToolStripMenuItem,
            this.gallerybackgroundsToolStripMenuItem,
            this.gallerybuttonsToolStripMenuItem,
            this.gallerychannelIconsToolStripMenuItem,
            this.gallerypanelsToolStripMenuItem,
            this.gallerypagesToolStripMenuItem});
			this.galleryToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.gallery;
			this.galleryToolStripMenuItem.Name = "galleryToolStripMenuItem";
			this.galleryToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
			this.galleryToolStripMenuItem.Text = "&Gallery";
			// 
			// galleryactivitiesToolStripMenuItem
			// 
			this.galleryactivitiesToolStripMenuItem.Name = "galleryactivitiesToolStripMenuItem";
			this.galleryactivitiesToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
			this.galleryactivitiesToolStripMenuItem.Text = "&Activities";
			// 
			// gallerybackgroundsToolStripMenuItem
			// 
			this.gallerybackgroundsToolStripMenuItem.Name = "gallerybackgroundsToolStripMenuItem";
			this.gallerybackgroundsToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
			this.gallerybackgroundsToolStripMenuItem.Text = "Bac&kgrounds";
			// 
			// gallerybuttonsToolStripMenuItem
			// 
			this.gallerybuttonsToolStripMenuItem.Name = "gallerybuttonsToolStripMenuItem";
			this.gallerybuttonsToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
			this.gallerybuttonsToolStripMenuItem.Text = "&Buttons";
			// 
			// gallerychannelIconsToolStripMenuItem
			// 
			this.gallerychannelIconsToolStripMenuItem.Name = "gallerychannelIconsToolStripMenuItem";
			this.gallerychannelIconsToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
			this.gallerychannelIconsToolStripMenuItem.Text = "&Channel Icons";
			// 
			// gallerypanelsToolStripMenuItem
			// 
			this.gallerypanelsToolStripMenuItem.Name = "gallerypanelsToolStripMenuItem";
			this.gallerypanelsToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
			this.gallerypanelsToolStripMenuItem.Text = "&Images";
			// 
			// gallerypagesToolStripMenuItem
			// 
			this.gallerypagesToolStripMenuItem.Name = "gallerypagesToolStripMenuItem";
			this.gallerypagesToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
			this.gallerypagesToolStripMenuItem.Text = "&Pages";
			// 
			// simulatorToolStripMenuItem
			// 
			this.simulatorToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.simulate;
			this.simulatorToolStripMenuItem.Name = "simulatorToolStripMenuItem";
			this.simulatorToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.M | System.Windows.Forms.Keys.Control)));
			this.simulatorToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
			this.simulatorToolStripMenuItem.Text = "&Simulator";
			this.simulatorToolStripMenuItem.ToolTipText = "Start Simulator";
			// 
			// databaseToolStripMenuItem
			// 
			this.databaseToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.myDatabaseToolStripMenuItem,
            this.zentevikFactoryDatabaseToolStripMenuItem,
            this.openOtherDatabaseToolStripMenuItem});
			this.databaseToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.database;
			this.databaseToolStripMenuItem.Name = "databaseToolStripMenuItem";
			this.databaseToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
			this.databaseToolStripMenuItem.Text = "&Database";
			// 
			// myDatabaseToolStripMenuItem
			// 
			this.myDatabaseToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.databaseMyDb;
			this.myDatabaseToolStripMenuItem.Name = "myDatabaseToolStripMenuItem";
			this.myDatabaseToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
			this.myDatabaseToolStripMenuItem.Text = "&My Database";
			// 
			// zentevikFactoryDatabaseToolStripMenuItem
			// 
			this.zentevikFactoryDatabaseToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.databaseFactory;
			this.zentevikFactoryDatabaseToolStripMenuItem.Name = "zentevikFactoryDatabaseToolStripMenuItem";
			this.zentevikFactoryDatabaseToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
			this.zentevikFactoryDatabaseToolStripMenuItem.Text = "Zentevik &Factory Database";
			// 
			// openOtherDatabaseToolStripMenuItem
			// 
			this.openOtherDatabaseToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.databaseOther;
			this.openOtherDatabaseToolStripMenuItem.Name = "openOtherDatabaseToolStripMenuItem";
			this.openOtherDatabaseToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
			this.openOtherDatabaseToolStripMenuItem.Text = "Open &Other Database";
			// 
			// extenderDiscoverytoolStripMenuItem
			// 
			this.extenderDiscoverytoolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.extenderDiscovery;
			this.extenderDiscoverytoolStripMenuItem.Name = "extenderDiscoverytoolStripMenuItem";
			this.extenderDiscoverytoolStripMenuItem.Size = new System.Drawing.Size(191, 22);
			this.extenderDiscoverytoolStripMenuItem.Text = "&Extender Discovery Tool";
			// 
			// userPreferencesToolStripMenuItem
			// 
			this.userPreferencesToolStripMenuItem.Name = "userPreferencesToolStripMenuItem";
			this.userPreferencesToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
			this.userPreferencesToolStripMenuItem.Text = "&Options...";
			// 
			// helpMenuItemSeparator1
			// 
			this.helpMenuItemSeparator1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.prontoEditProfessionalHelpToolStripMenuItem,
            this.menuItemSeparator6,
            this.reportAnIssueToolStripMenuItem,
            this.toolStripSeparator3,
            this.aboutToolStripMenuItem});
			this.helpMenuItemSeparator1.Name = "helpMenuItemSeparator1";
			this.helpMenuItemSeparator1.Size = new System.Drawing.Size(40, 20);
			this.helpMenuItemSeparator1.Text = "&Help";
			// 
			// prontoEditProfessionalHelpToolStripMenuItem
			// 
			this.prontoEditProfessionalHelpToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.help;
			this.prontoEditProfessionalHelpToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.prontoEditProfessionalHelpToolStripMenuItem.Name = "prontoEditProfessionalHelpToolStripMenuItem";
			this.prontoEditProfessionalHelpToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F1;
			this.prontoEditProfessionalHelpToolStripMenuItem.Size = new System.Drawing.Size(229, 22);
			this.prontoEditProfessionalHelpToolStripMenuItem.Text = "ProntoEdit Professional &Help";
			// 
			// menuItemSeparator6
			// 
			this.menuItemSeparator6.Name = "menuItemSeparator6";
			this.menuItemSeparator6.Size = new System.Drawing.Size(226, 6);
			// 
			// reportAnIssueToolStripMenuItem
			// 
			this.reportAnIssueToolStripMenuItem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.mail;
			this.reportAnIssueToolStripMenuItem.Name = "reportAnIssueToolStripMenuItem";
			this.reportAnIssueToolStripMenuItem.Size = new System.Drawing.Size(229, 22);
			this.reportAnIssueToolStripMenuItem.Text = "Report an &Issue";
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(226, 6);
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.Size = new System.Drawing.Size(229, 22);
			this.aboutToolStripMenuItem.Text = "&About ProntoEdit Professional...";
			// 
			// shortCutsToolStripMenuItem
			// 
			this.shortCutsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectNextPaneToolStripMenuItem,
            this.selectNextControlToolStripMenuItem,
            this.doNothingToolStripMenuItem,
            this.addChannelMacroToolStripMenuItem,
            this.createEmptyProjectToolStripMenuItem});
			this.shortCutsToolStripMenuItem.Name = "shortCutsToolStripMenuItem";
			this.shortCutsToolStripMenuItem.Size = new System.Drawing.Size(67, 20);
			this.shortCutsToolStripMenuItem.Text = "ShortCuts";
			this.shortCutsToolStripMenuItem.Visible = false;
			// 
			// selectNextPaneToolStripMenuItem
			// 
			this.selectNextPaneToolStripMenuItem.Name = "selectNextPaneToolStripMenuItem";
			this.selectNextPaneToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F6;
			this.selectNextPaneToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
			this.selectNextPaneToolStripMenuItem.Text = "Select Next Pane";
			// 
			// selectNextControlToolStripMenuItem
			// 
			this.selectNextControlToolStripMenuItem.Name = "selectNextControlToolStripMenuItem";
			this.selectNextControlToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F6 | System.Windows.Forms.Keys.Control)));
			this.selectNextControlToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
			this.selectNextControlToolStripMenuItem.Text = "Select Next Control";
			// 
			// doNothingToolStripMenuItem
			// 
			this.doNothingToolStripMenuItem.Name = "doNothingToolStripMenuItem";
			this.doNothingToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.LButton | System.Windows.Forms.Keys.Back) | System.Windows.Forms.Keys.Control)));
			this.doNothingToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
			this.doNothingToolStripMenuItem.Text = "Do Nothing";
			// 
			// addChannelMacroToolStripMenuItem
			// 
			this.addChannelMacroToolStripMenuItem.Name = "addChannelMacroToolStripMenuItem";
			this.addChannelMacroToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F8;
			this.addChannelMacroToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
			this.addChannelMacroToolStripMenuItem.Text = "Add Channel Macro";
			// 
			// createEmptyProjectToolStripMenuItem
			// 
			this.createEmptyProjectToolStripMenuItem.Name = "createEmptyProjectToolStripMenuItem";
			this.createEmptyProjectToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.N | System.Windows.Forms.Keys.Control)));
			this.createEmptyProjectToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
			this.createEmptyProjectToolStripMenuItem.Text = "Create Empty Project";
			// 
			// projectToolStrip
			// 
			this.projectToolStrip.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(235)))), ((int)(((byte)(240)))));
			this.projectToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.projectToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newProjectToolStripButton,
            this.stdOpenProjectToolStripButton,
            this.saveProjectToolStripButton,
            this.toolbarItemSeparator1,
            this.undoToolStripButton,
            this.redoToolStripButton,
            this.toolbarItemSeparator2,
            this.cutToolStripButton,
            this.copyToolStripButton,
            this.pasteToolStripButton,
            this.deleteToolStripButton,
            this.toolbarItemSeparator3,
            this.helpToolStripButton,
            this.toolStripSeparator2,
            this.simulatorToolStripButton,
            this.downloadToolStripButton,
            this.switchViewsButton});
			this.projectToolStrip.Location = new System.Drawing.Point(0, 24);
			this.projectToolStrip.Name = "projectToolStrip";
			this.projectToolStrip.Padding = new System.Windows.Forms.Padding(10, 0, 1, 0);
			this.projectToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.projectToolStrip.Size = new System.Drawing.Size(1018, 29);
			this.projectToolStrip.TabIndex = 9;
			this.projectToolStrip.Text = "projectToolStrip";
			// 
			// newProjectToolStripButton
			// 
			this.newProjectToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.newProjectToolStripButton.Image = global::Zentevik.Pronto.Editor.Properties.Resources.quickStartWizard;
			this.newProjectToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.newProjectToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.newProjectToolStripButton.Name = "newProjectToolStripButton";
			this.newProjectToolStripButton.Size = new System.Drawing.Size(23, 26);
			this.newProjectToolStripButton.Text = "Start New Project with Wizard";
			// 
			// stdOpenProjectToolStripButton
			// 
			this.stdOpenProjectToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.stdOpenProjectToolStripButton.Image = global::Zentevik.Pronto.Editor.Properties.Resources.fileOpen;
			this.stdOpenProjectToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.stdOpenProjectToolStripButton.Name = "stdOpenProjectToolStripButton";
			this.stdOpenProjectToolStripButton.Size = new System.Drawing.Size(23, 26);
			this.stdOpenProjectToolStripButton.Text = "Open Project";
			// 
			// saveProjectToolStripButton
			// 
			this.saveProjectToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.saveProjectToolStripButton.Image = global::Zentevik.Pronto.Editor.Properties.Resources.fileSave;
			this.saveProjectToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.saveProjectToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.saveProjectToolStripButton.Name = "saveProjectToolStripButton";
			this.saveProjectToolStripButton.Size = new System.Drawing.Size(23, 26);
			this.saveProjectToolStripButton.Text = "Save Project";
			// 
			// toolbarItemSeparator1
			// 
			this.toolbarItemSeparator1.Name = "toolbarItemSeparator1";
			this.toolbarItemSeparator1.Size = new System.Drawing.Size(6, 29);
			// 
			// undoToolStripButton
			// 
			this.undoToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.undoToolStripButton.Image = global::Zentevik.Pronto.Editor.Properties.Resources.editUndo;
			this.undoToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.undoToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.undoToolStripButton.Name = "undoToolStripButton";
			this.undoToolStripButton.Size = new System.Drawing.Size(23, 26);
			this.undoToolStripButton.Text = "Undo";
			// 
			// redoToolStripButton
			// 
			this.redoToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.redoToolStripButton.Image = global::Zentevik.Pronto.Editor.Properties.Resources.editRedo;
			this.redoToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.redoToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.redoToolStripButton.Name = "redoToolStripButton";
			this.redoToolStripButton.Size = new System.Drawing.Size(23, 26);
			this.redoToolStripButton.Text = "Redo";
			// 
			// toolbarItemSeparator2
			// 
			this.toolbarItemSeparator2.Name = "toolbarItemSeparator2";
			this.toolbarItemSeparator2.Size = new System.Drawing.Size(6, 29);
			// 
			// cutToolStripButton
			// 
			this.cutToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.cutToolStripButton.Image = global::Zentevik.Pronto.Editor.Properties.Resources.editCut;
			this.cutToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.cutToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.cutToolStripButton.Name = "cutToolStripButton";
			this.cutToolStripButton.Size = new System.Drawing.Size(23, 26);
			this.cutToolStripButton.Text = "Cut";
			// 
			// copyToolStripButton
			// 
			this.copyToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.copyToolStripButton.Image = global::Zentevik.Pronto.Editor.Properties.Resources.editCopy;
			this.copyToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.copyToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.copyToolStripButton.Name = "copyToolStripButton";
			this.copyToolStripButton.Size = new System.Drawing.Size(23, 26);
			this.copyToolStripButton.Text = "Copy";
			// 
			// pasteToolStripButton
			// 
			this.pasteToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.pasteToolStripButton.Image = global::Zentevik.Pronto.Editor.Properties.Resources.editPaste;
			this.pasteToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.pasteToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.pasteToolStripButton.Name = "pasteToolStripButton";
			this.pasteToolStripButton.Size = new System.Drawing.Size(23, 26);
			this.pasteToolStripButton.Text = "Paste";
			// 
			// deleteToolStripButton
			// 
			this.deleteToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.deleteToolStripButton.Image = global::Zentevik.Pronto.Editor.Properties.Resources.editDelete;
			this.deleteToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.deleteToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.deleteToolStripButton.Name = "deleteToolStripButton";
			this.deleteToolStripButton.Size = new System.Drawing.Size(23, 26);
			this.deleteToolStripButton.Text = "Delete";
			// 
			// toolbarItemSeparator3
			// 
			this.toolbarItemSeparator3.Name = "toolbarItemSeparator3";
			this.toolbarItemSeparator3.Size = new System.Drawing.Size(6, 29);
			// 
			// helpToolStripButton
			// 
			this.helpToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.helpToolStripButton.Image = global::Zentevik.Pronto.Editor.Properties.Resources.help;
			this.helpToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.helpToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.helpToolStripButton.Name = "helpToolStripButton";
			this.helpToolStripButton.Size = new System.Drawing.Size(23, 26);
			this.helpToolStripButton.Text = "Help";
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 29);
			// 
			// simulatorToolStripButton
			// 
			this.simulatorToolStripButton.Image = global::Zentevik.Pronto.Editor.Properties.Resources.simulate;
			this.simulatorToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.simulatorToolStripButton.Name = "simulatorToolStripButton";
			this.simulatorToolStripButton.Size = new System.Drawing.Size(71, 26);
			this.simulatorToolStripButton.Text = "Simulator";
			// 
			// downloadToolStripButton
			// 
			this.downloadToolStripButton.Image = global::Zentevik.Pronto.Editor.Properties.Resources.fileDownload;
			this.downloadToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.downloadToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.downloadToolStripButton.Name = "downloadToolStripButton";
			this.downloadToolStripButton.Size = new System.Drawing.Size(74, 26);
			this.downloadToolStripButton.Text = "Download";
			// 
			// switchViewsButton
			// 
			this.switchViewsButton.AutoSize = false;
			this.switchViewsButton.Image = global::Zentevik.Pronto.Editor.Properties.Resources.databaseMyDb;
			this.switchViewsButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.switchViewsButton.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.switchViewsButton.Name = "switchViewsButton";
			this.switchViewsButton.Size = new System.Drawing.Size(100, 26);
			this.switchViewsButton.Text = "Switch Views";
			// 
			// statusStrip
			// 
			this.statusStrip.GripMargin = new System.Windows.Forms.Padding(0);
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusToolStripStatusLabel,
            this.objecttypeToolStripStatusLabel,
            this.positionToolStripStatusLabel,
            this.dimensionToolStripStatusLabel});
			this.statusStrip.Location = new System.Drawing.Point(0, 710);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
			this.statusStrip.ShowItemToolTips = true;
			this.statusStrip.Size = new System.Drawing.Size(1018, 22);
			this.statusStrip.SizingGrip = false;
			this.statusStrip.TabIndex = 10;
			this.statusStrip.Text = "statusStrip";
			// 
			// statusToolStripStatusLabel
			// 
			this.statusToolStripStatusLabel.BackColor = System.Drawing.Color.Transparent;
			this.statusToolStripStatusLabel.Name = "statusToolStripStatusLabel";
			this.statusToolStripStatusLabel.Padding = new System.Windows.Forms.Padding(650, 0, 0, 0);
			this.statusToolStripStatusLabel.Size = new System.Drawing.Size(650, 17);
			this.statusToolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// objecttypeToolStripStatusLabel
			// 
			this.objecttypeToolStripStatusLabel.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Top)
						| System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)
						| System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom)));
			this.objecttypeToolStripStatusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Sunken;
			this.objecttypeToolStripStatusLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.objecttypeToolStripStatusLabel.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.objecttypeToolStripStatusLabel.Name = "objecttypeToolStripStatusLabel";
			this.objecttypeToolStripStatusLabel.Size = new System.Drawing.Size(117, 17);
			this.objecttypeToolStripStatusLabel.Spring = true;
			this.objecttypeToolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// positionToolStripStatusLabel
			// 
			this.positionToolStripStatusLabel.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Top)
						| System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)
						| System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom)));
			this.positionToolStripStatusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Sunken;
			this.positionToolStripStatusLabel.Name = "positionToolStripStatusLabel";
			this.positionToolStripStatusLabel.Size = new System.Drawing.Size(117, 17);
			this.positionToolStripStatusLabel.Spring = true;
			this.positionToolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// dimensionToolStripStatusLabel
			// 
			this.dimensionToolStripStatusLabel.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Top)
						| System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)
						| System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom)));
			this.dimensionToolStripStatusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Sunken;
			this.dimensionToolStripStatusLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.dimensionToolStripStatusLabel.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.dimensionToolStripStatusLabel.Name = "dimensionToolStripStatusLabel";
			this.dimensionToolStripStatusLabel.Size = new System.Drawing.Size(117, 17);
			this.dimensionToolStripStatusLabel.Spring = true;
			this.dimensionToolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// dockPanel
			// 
			this.dockPanel.ActiveAutoHideContent = null;
			this.dockPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dockPanel.DockBackColor = System.Drawing.SystemColors.Control;
			this.dockPanel.Location = new System.Drawing.Point(0, 53);
			this.dockPanel.Name = "dockPanel";
			this.dockPanel.ShowDocumentIcon = true;
			this.dockPanel.Size = new System.Drawing.Size(1018, 657);
			dockPanelGradient1.EndColor = System.Drawing.SystemColors.ControlLight;
			dockPanelGradient1.StartColor = System.Drawing.SystemColors.ControlLight;
			autoHideStripSkin1.DockStripGradient = dockPanelGradient1;
			tabGradient1.EndColor = System.Drawing.SystemColors.Control;
			tabGradient1.StartColor = System.Drawing.SystemColors.Control;
			tabGradient1.TextColor = System.Drawing.SystemColors.ControlDarkDark;
			autoHideStripSkin1.TabGradient = tabGradient1;
			dockPanelSkin1.AutoHideStripSkin = autoHideStripSkin1;
			tabGradient2.EndColor = System.Drawing.SystemColors.ControlLightLight;
			tabGradient2.StartColor = System.Drawing.SystemColors.ControlLightLight;
			tabGradient2.TextColor = System.Drawing.SystemColors.ControlText;
			dockPaneStripGradient1.ActiveTabGradient = tabGradient2;
			dockPanelGradient2.EndColor = System.Drawing.SystemColors.Control;
			dockPanelGradient2.StartColor = System.Drawing.SystemColors.Control;
			dockPaneStripGradient1.DockStripGradient = dockPanelGradient2;
			tabGradient3.EndColor = System.Drawing.SystemColors.ControlLight;
			tabGradient3.StartColor = System.Drawing.SystemColors.ControlLight;
			tabGradient3.TextColor = System.Drawing.SystemColors.ControlText;
			dockPaneStripGradient1.InactiveTabGradient = tabGradient3;
			dockPaneStripSkin1.DocumentGradient = dockPaneStripGradient1;
			tabGradient4.EndColor = System.Drawing.SystemColors.ActiveCaption;
			tabGradient4.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			tabGradient4.StartColor = System.Drawing.SystemColors.GradientActiveCaption;
			tabGradient4.TextColor = System.Drawing.SystemColors.ActiveCaptionText;
			dockPaneStripToolWindowGradient1.ActiveCaptionGradient = tabGradient4;
			tabGradient5.EndColor = System.Drawing.SystemColors.Control;
			tabGradient5.StartColor = System.Drawing.SystemColors.Control;
			tabGradient5.TextColor = System.Drawing.SystemColors.ControlText;
			dockPaneStripToolWindowGradient1.ActiveTabGradient = tabGradient5;
			dockPanelGradient3.EndColor = System.Drawing.SystemColors.ControlLight;
			dockPanelGradient3.StartColor = System.Drawing.SystemColors.ControlLight;
			dockPaneStripToolWindowGradient1.DockStripGradient = dockPanelGradient3;
			tabGradient6.EndColor = System.Drawing.SystemColors.GradientInactiveCaption;
			tabGradient6.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			tabGradient6.StartColor = System.Drawing.SystemColors.GradientInactiveCaption;
			tabGradient6.TextColor = System.Drawing.SystemColors.ControlText;
			dockPaneStripToolWindowGradient1.InactiveCaptionGradient = tabGradient6;
			tabGradient7.EndColor = System.Drawing.Color.Transparent;
			tabGradient7.StartColor = System.Drawing.Color.Transparent;
			tabGradient7.TextColor = System.Drawing.SystemColors.ControlDarkDark;
			dockPaneStripToolWindowGradient1.InactiveTabGradient = tabGradient7;
			dockPaneStripSkin1.ToolWindowGradient = dockPaneStripToolWindowGradient1;
			dockPanelSkin1.DockPaneStripSkin = dockPaneStripSkin1;
			this.dockPanel.Skin = dockPanelSkin1;
			this.dockPanel.TabIndex = 15;
			// 
			// MainForm
			// 
			this.AllowDrop = true;
			this.ClientSize = new System.Drawing.Size(1018, 732);
			this.Controls.Add(this.dockPanel);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.projectToolStrip);
			this.Controls.Add(this.projectMenuStrip);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.IsMdiContainer = true;
			this.MainMenuStrip = this.projectMenuStrip;
			this.MinimumSize = new System.Drawing.Size(640, 480);
			this.Name = "MainForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "ProntoEdit Professional 3";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.SizeChanged += new System.EventHandler(this.MainForm_Resize);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.MainForm_DragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.MainForm_DragEnter);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnApplicationExit);
			this.projectMenuStrip.ResumeLayout(false);
			this.projectMenuStrip.PerformLayout();
			this.projectToolStrip.ResumeLayout(false);
			this.projectToolStrip.PerformLayout();
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
