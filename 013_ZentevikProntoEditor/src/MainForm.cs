/*
 * Implements the editor's single main window, which holds the menus, toolbars, status bar and dock
 * panel, and drives the File menu commands for the active solution. The form is created only
 * through the locked, lazily filled Instance property, and the constructor fills captions and the
 * icon from resource strings. ActiveSolution is the one point where the open solution changes: its
 * setter moves the SolutionModified handler to the new value and refreshes the caption. Opening,
 * creating and merging all go through CloseSolution first, which may ask the user to save, and
 * stop if it returns false. Each menu command has an OnUpdate partner that sets Enabled, mostly
 * only in project view with a project or solution present. Calls to CommitUnsavedWork come before
 * saving, closing and exporting.
 */
using System;
using System.IO;
using System.Data.OleDb;   
using System.Collections.ObjectModel;

using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Runtime.Remoting.Channels;

using Zentevik.Pronto.Common;

using ICSharpCode.SharpZipLib.Zip;
using WeifenLuo.WinFormsUI.Docking;
using Zentevik.Pronto.Editor.XmlParser;

namespace Zentevik.Pronto.Editor
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Default window width and height, 1024 by 760.
        /// </summary>
        private const int DEFAULT_WIDTH = 1024;
        private const int DEFAULT_HEIGHT = 760;
        /// <summary>
        /// Public, so code outside this class can refer to the same layout file name.
        /// </summary>
        public const string DOCKPANEL_SERIALIZATION_FILENAME = "panels.xml";

        /// <summary>
        /// Win32 call that maps a string to a message id; the same string gives the same id in
        /// every process, and 0 means failure. SetLastError lets the error code be read with
        /// Marshal.GetLastWin32Error, and CharSet.Auto picks the Unicode entry point on Windows NT
        /// systems.
        /// </summary>
        [System.Runtime.InteropServices.DllImport( "user32.dll",
            CharSet = System.Runtime.InteropServices.CharSet.Auto,
            SetLastError = true )]
        static extern uint RegisterWindowMessage( string lpString );

        uint queryCancelAutoPlay;

        private MenuCommandManager menuCommandManager = null;
        /// <summary>
        /// Backing field for ActiveSolution. Change it only through that property, so that the
        /// SolutionModified handler stays attached to exactly the current solution and the caption
        /// stays current.
        /// </summary>
        private Solution activeSolution = null;

        private string undoString;
        private string redoString;
        /// <summary>
        /// Receives each path that was opened or saved successfully through AddToRecentFiles;
        /// failed opens and saves are not added.
        /// </summary>
        private RecentFileListManager recentFileListManager;
        /// <summary>
        /// Set from Program.RM in the constructor and used here for captions, messages and file
        /// extension lookups.
        /// </summary>
        private ResourceManager rm;
        /// <summary>
        /// Built in the constructor rather than by the designer, and no items are added to it here;
        /// clicking an item starts a new project whose type is parsed from the item's text.
        /// </summary>
        private ContextMenuStrip prontoTypeContextMenu;
        private System.ComponentModel.IContainer components;
        private MenuStrip projectMenuStrip;
        private ToolStripMenuItem helpMenuItemSeparator1;
        private ToolStripMenuItem prontoEditProfessionalHelpToolStripMenuItem;
        private ToolStripSeparator menuItemSeparator6;
        private ToolStripMenuItem aboutToolStripMenuItem;
        public ToolStrip projectToolStrip;
        private ToolStripButton newProjectToolStripButton;
        private ToolStripButton saveProjectToolStripButton;
        private ToolStripSeparator toolbarItemSeparator1;
        private ToolStripButton helpToolStripButton;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem fileNewProjectToolStripMenuItem;
        private ToolStripMenuItem fileCloseProjectToolStripMenuItem;
        private ToolStripMenuItem fileSaveProjectToolStripMenuItem;
        private ToolStripMenuItem fileSaveProjectAsToolStripMenuItem;
        private ToolStripSeparator fileMenuItemSeparator3;
        private ToolStripMenuItem fileExitToolStripMenuItem;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel statusToolStripStatusLabel;
        private ToolStripStatusLabel objecttypeToolStripStatusLabel;
        private ToolStripStatusLabel positionToolStripStatusLabel;
        private ToolStripStatusLabel dimensionToolStripStatusLabel;
        private ToolStripButton switchViewsButton;
        private ToolStripSeparator toolbarItemSeparator2;
        private ToolStripMenuItem fileNewProjectEmptyToolStripMenuItem;
        private ToolStripMenuItem fileNewProjectQuickStartWizardToolStripMenuItem;
        private ToolStripMenuItem fileImportGalleryToolStripMenuItem;
        private ToolStripMenuItem fileImportGalleryMergeToolStripMenuItem;
        private ToolStripMenuItem fileImportGalleryReplaceToolStripMenuItem;
        private ToolStripMenuItem fileExportGalleryToolStripMenuItem;
        private ToolStripSeparator fileMenuItemSeparator4;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripMenuItem editUndoToolStripMenuItem;
        private ToolStripMenuItem editRedoToolStripMenuItem;
        private ToolStripSeparator editMenuItemSeparator1;
        private ToolStripMenuItem editCutToolStripMenuItem;
        private ToolStripMenuItem editCopyToolStripMenuItem;
        private ToolStripMenuItem editPasteToolStripMenuItem;
        private ToolStripMenuItem editDeleteToolStripMenuItem;
        private ToolStripButton undoToolStripButton;
        private ToolStripButton redoToolStripButton;
        private ToolStripButton cutToolStripButton;
        private ToolStripButton copyToolStripButton;
        private ToolStripButton pasteToolStripButton;
        private ToolStripButton deleteToolStripButton;
        private ToolStripSeparator toolbarItemSeparator3;
        private ToolStripMenuItem fileDownloadToolStripMenuItem;
        private ToolStripButton downloadToolStripButton;
        private ToolStripSeparator fileMenuItemSeparator2;
        private ToolStripMenuItem shortCutsToolStripMenuItem;
        private ToolStripMenuItem toolsToolStripMenuItem;
        private ToolStripMenuItem selectNextPaneToolStripMenuItem;
        private ToolStripMenuItem selectNextControlToolStripMenuItem;
        private ToolStripMenuItem userPreferencesToolStripMenuItem;
        private ToolStripMenuItem doNothingToolStripMenuItem;
        private ToolStripMenuItem extenderDiscoverytoolStripMenuItem;
        private ToolStripMenuItem fileSaveProjectAsPackAndGoToolStripMenuItem;
        private ToolStripMenuItem fileRecentFilesToolStripMenuItem;
        private ToolStripSeparator fileMenuItemSeparator6;
        private ToolStripMenuItem addChannelMacroToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem projectToolStripMenuItem;
        private ToolStripMenuItem systemPropertiesToolStripMenuItem;
        private ToolStripMenuItem galleryToolStripMenuItem;
        private ToolStripMenuItem gallerybuttonsToolStripMenuItem;
        private ToolStripMenuItem gallerybackgroundsToolStripMenuItem;
        private ToolStripMenuItem gallerychannelIconsToolStripMenuItem;
        private ToolStripMenuItem gallerypagesToolStripMenuItem;
        private ToolStripMenuItem galleryactivitiesToolStripMenuItem;
        private ToolStripMenuItem databaseToolStripMenuItem;
        private ToolStripMenuItem myDatabaseToolStripMenuItem;
        private ToolStripMenuItem reportAnIssueToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem projectNameToolStripMenuItem;
        private ToolStripMenuItem wiFiSettingsToolStripMenuItem;
        private ToolStripMenuItem systemBackgroundImageToolStripMenuItem;
        private ToolStripMenuItem settingsToolStripMenuItem;
        private ToolStripMenuItem devicesComponentsToolStripMenuItem;
        private ToolStripMenuItem extendersToolStripMenuItem;
        private ToolStripMenuItem homePageToolStripMenuItem;
        private ToolStripMenuItem systemPageToolStripMenuItem;
        private ToolStripMenuItem zentevikFactoryDatabaseToolStripMenuItem;
        private ToolStripMenuItem fileDatabaseToolStripMenuItem;
        private ToolStripMenuItem backupMyDatabaseToolStripMenuItem;
        private ToolStripMenuItem restoreMyDatabaseToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem reloadDatabaseToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem openOtherDatabaseToolStripMenuItem;
        private ToolStripMenuItem gallerypanelsToolStripMenuItem;
        private ToolStripMenuItem fileImportScriptToolStripMenuItem;
        private ToolStripMenuItem fileExportScriptToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem fileImportScriptMergeToolStripMenuItem;
        private ToolStripMenuItem fileImportScriptReplaceToolStripMenuItem;
        private ToolStripMenuItem simulatorToolStripMenuItem;
        private ToolStripMenuItem createEmptyProjectToolStripMenuItem;
        private ToolStripButton simulatorToolStripButton;
        private ToolStripMenuItem insertToolStripMenuItem;
        private ToolStripMenuItem insertActivityToolStripMenuItem;
        private ToolStripMenuItem insertPageToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem insertButtonToolStripMenuItem;
        private ToolStripMenuItem insertPanelToolStripMenuItem;
        private ToolStripMenuItem insertTextFieldToolStripMenuItem;
        private ToolStripMenuItem systemItemToolStripMenuItem;
        private ToolStripMenuItem insertSendingIconToolStripMenuItem;
        private ToolStripMenuItem insertActivityLabelToolStripMenuItem;
        private ToolStripMenuItem insertBatteryLevelToolStripMenuItem;
        private ToolStripMenuItem insertTimeToolStripMenuItem;
        private ToolStripMenuItem insertDateToolStripMenuItem;
        private ToolStripMenuItem insertPageNumberToolStripMenuItem;
        private ToolStripMenuItem insertSettingsToolStripMenuItem;
        private ToolStripMenuItem insertWifiLevelToolStripMenuItem;
        private ToolStripMenuItem insertUSBStatusToolStripMenuItem;
        private ToolStripMenuItem fileMergeToolStripMenuItem;
        private ToolStripSeparator fileMenuItemStripSeparator7;
        private ToolStripButton stdOpenProjectToolStripButton;
        private ToolStripMenuItem fileOpenProjectStdToolStripMenuItem;
        private ToolStripMenuItem fileImportLibraryToolStripMenuItem;
        private ToolStripMenuItem fileExportLibraryToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem fileImportLibraryMergeToolStripMenuItem;
        private ToolStripMenuItem fileImportLibraryReplaceToolStripMenuItem;
        /// <summary>
        /// Exposed to other code through the DockPanel property, typed there as the docking
        /// library's base class.
        /// </summary>
        private PepDockPanel dockPanel;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem projectOverviewToolStripMenuItem;
        private ToolStripMenuItem propertiesToolStripMenuItem;
        private ToolStripMenuItem buildingBlocksToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem resetRedockablePanelsToolStripMenuItem;
        private ToolStripMenuItem insertMacroCategoryToolStripMenuItem;
        private ToolStripMenuItem insertMacroToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem insertOverlayPageToolStripMenuItem;
        private ToolStripMenuItem fileNewProjectMasterToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem fileImportProjectToolStripMenuItem;
        private ToolStripMenuItem fileExportProjectToolStripMenuItem;
        private ToolStripSeparator fileNewSeparator;

        #region Constructors and Destructor

        // Default constructor
        private MainForm()
        {
            // Must run first, because the loop and the text assignments below touch controls that
            // it creates.
            InitializeComponent();

            // Change the color of the main form - otherwise it appears black
            foreach ( Control c in this.Controls )
            {
                // The exact type is compared, so a class derived from MdiClient would not match.
                // The MDI client is the area in which child windows are shown.
                if ( c.GetType() == typeof( System.Windows.Forms.MdiClient ) )
                {
                    // A system colour is used, so the background follows the user's Windows colour
                    // scheme.
                    c.BackColor = System.Drawing.SystemColors.ControlLightLight;
                }
            }

            // Get the resource manager object from the Program argument
            rm = Program.RM;

            // Create the context menu for the Pronto Type list
            this.prontoTypeContextMenu = new ContextMenuStrip();
            // Items clicked in this menu are sent to prontoTypeContextMenu_ItemClicked, which
            // creates a project of the clicked type.
            this.prontoTypeContextMenu.ItemClicked +=
                new ToolStripItemClickedEventHandler(
                    this.prontoTypeContextMenu_ItemClicked );

            // Setup captions and menu items
            this.aboutToolStripMenuItem.Text =
                this.rm.GetString( "HelpAboutMenuItemText" );
            // ResourceManager.GetString returns null for a missing key, so a missing entry gives
            // an empty menu caption and no exception.
            this.prontoEditProfessionalHelpToolStripMenuItem.Text =
                this.rm.GetString( "HelpHelpMenuItemText" );
            this.zentevikFactoryDatabaseToolStripMenuItem.Text =
                this.rm.GetString( "FactoryDBText" );
            this.Text = this.rm.GetString( "MainFormText" );
            // The as cast gives null instead of throwing when the resource is missing or is not an
            // Icon.
            this.Icon = this.rm.GetObject( "Editor" ) as Icon;
        }
#endregion
        #region Functions/Properties
        /// <summary>
        /// The constructor is private, so this is the only way to get the form. The lock ensures
        /// that two threads reading this at the same time cannot both create a MainForm; every
        /// later read returns the same object.
        /// </summary>
        public static MainForm Instance
        {
            get
            {
                lock( instanceLock )
                {
                    if ( instance == null )
                    {
                        instance = new MainForm();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Returns the shared field as it is, with no lazy creation, unlike Clipboard and Instance.
        /// </summary>
        public static ViewManager ViewManager
        {
            get
            {
                return viewManager;
            }
        }

        public static GalleryManager GalleryManager
        {
            get
            {
                return galleryManager;
            }
        }
        public static ProntoScriptManager ScriptManager
        {
            get
            {
                return scriptManager;
            }
        }
        public static LibraryManager LibraryManager
        {
            get
            {
                return libraryManager;
            }
        }
        /// <summary>
        /// Created on the first read and reused afterwards; unlike Instance, this getter takes no
        /// lock. The type cannot be the static Windows Forms Clipboard class, because that class
        /// cannot be constructed with new.
        /// </summary>
        public static Clipboard Clipboard
        {
            get
            {
                if ( clipboard == null )
                {
                    clipboard = new Clipboard();
                }
                return clipboard;
            }
        }
       
        /// <summary>
        /// Returns the PepDockPanel field typed as the docking library's DockPanel, so callers see
        /// only the base API.
        /// </summary>
        public WeifenLuo.WinFormsUI.Docking.DockPanel DockPanel
        {
            get
            {
                return dockPanel;
            }
        }

        /// <summary>
        /// The getter can be null when no solution is open; the setter is private, so only this
        /// form replaces the solution.
        /// </summary>
        public Solution ActiveSolution
        {
            get
            {
                return activeSolution;
            }
            private set
            {
                // Returning early on the same value avoids adding the handler a second time and
                // avoids a needless caption refresh.
                if ( activeSolution == value )
                {
                    return;
                }

                // unregister event handler if an active solution exists
                if ( activeSolution != null )
                {
                    // Removing works with a new delegate, because delegates compare equal when
                    // their target and method match.
                    activeSolution.SolutionModified -= 
                        new EventHandler<SolutionChangeEventArgs>( ActiveSolution_SolutionModified );
                }

                // The handler moves together with the field, so modifications are reported to this
                // form only by the current solution.
                this.activeSolution = value;

                // register event handler if an active solution exists
                if ( activeSolution != null )
                {
                    activeSolution.SolutionModified +=
                        new EventHandler<SolutionChangeEventArgs>( ActiveSolution_SolutionModified );
                }
                // update captions
                this.SetCaption();
            }
        }
        /// <summary>
        /// Null when no solution is open; otherwise it is whatever the solution reports, which may
        /// itself be null.
        /// </summary>
        public Project ActiveProject
        {
            get
            {
                if ( ActiveSolution == null )
                    return null;

                return ActiveSolution.ActiveProject;
            }
        }
        /// <summary>
        /// Replaces the current solution with a new, empty one. Because &amp;&amp; short-circuits,
        /// New is not called when CloseSolution returns false (the user cancelled or the save
        /// failed), and the views are updated only after ActiveSolution is set.
        /// </summary>
        private void NewSolution()
        {
            // Make sure that the File menu shrivels up right away.
            this.fileToolStripMenuItem.HideDropDown();

            Solution solution = null;
            if ( CloseSolution() && SolutionManager.Instance.New( out solution ) )
            {
                ActiveSolution = solution;
                viewManager.UpdateViews( solution );
            }
        }
        /// <summary>
        /// Adds a project of the given type. If no solution is open, one is created first and made
        /// active. Returns false when creating the solution, creating the project or submitting the
        /// insert command fails, and true otherwise.
        /// </summary>
        private bool NewProject( ProntoType prontoType )
        {
            // Make sure that the File menu shrivels up right away.
            this.fileToolStripMenuItem.HideDropDown();

            Solution solution = this.ActiveSolution;
            // This one flag decides both whether a solution is created here and how the project is
            // added further down.
            bool newSolutionCreated = ( solution == null );

            if ( newSolutionCreated )
            {
                if ( !SolutionManager.Instance.New( out solution ) )
                {
                    return false;
                }

                this.ActiveSolution = solution;
                viewManager.UpdateViews( this.ActiveSolution );
            }

            // Create an appropriate project type from the project context
            Project project = ProjectFactory.CreateProject( prontoType );
            if ( project == null )
            {
                return false;
            }

            // Add the project to the new solution
            if ( newSolutionCreated )
            {
                // A solution that was just created gets the project directly from its DataManager,
                // not through a command.
                solution.DataManager.AddProject( project );
            }
            else
            {
                // For an existing solution, the insert goes through the solution's command manager
                // rather than straight into the data.
                ProjectInsertCommand command = new ProjectInsertCommand( project, null, this.ActiveSolution.DataManager );
                if ( !this.ActiveSolution.CommandManager.SubmitCommand( this, command ) )
                {
                    // Only a rejected command is disposed here; a submitted one is left to the
                    // command manager.
                    command.Dispose();
                    command = null;
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Asks the user for a file and opens it. The dialog starts at the value stored under "Last
        /// File Open Path", and the three resource filters are joined with '|', the separator the
        /// dialog uses between filter entries. If the user cancels, filename stays null and the
        /// overload below returns false.
        /// </summary>
        private bool OpenProject()
        {
            string filename = null;
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.FileName = filename;

            string path = null;
            AppConfiguration.GetValue( "Last File Open Path", out path );

            openFileDialog.InitialDirectory = path;

            openFileDialog.Filter = Program.RM.GetString( "prontoAllProjectsFileFilter" )
                + "|" + Program.RM.GetString( "prontoSolutionFileFilter" )
                + "|" + Program.RM.GetString( "prontoFileFilter" );

            if ( openFileDialog.ShowDialog( this ) == DialogResult.OK )
            {
                filename = openFileDialog.FileName;

                // The dialog's full FileName is stored under this key only after the user
                // confirms.
                AppConfiguration.SetValue( "Last File Open Path", openFileDialog.FileName );
            }

            // Opening from the dialog always shows progress.
            return OpenProject( filename, true );
        }
        /// <summary>
        /// Opens a file with a supported extension as the new active solution. Returns false for
        /// null, for an unsupported extension (after an error box), when the current solution
        /// cannot be closed, or when opening fails.
        /// </summary>
        private bool OpenProject( string fileName, bool showProgress )
        {
            if ( fileName == null )
            {
                return false;
            }

            // GetExtension keeps the leading dot and TrimStart removes it, so "demo.abc" gives
            // "abc" for the case-insensitive comparison. A name with no extension gives "" and
            // fails the check.
            string fileExtension = Path.GetExtension( fileName ).TrimStart( '.' );

            if ( !fileExtension.Equals( rm.GetString("prontoFileExtension"), StringComparison.OrdinalIgnoreCase )
                && !fileExtension.Equals( Solution.FileExtension, StringComparison.OrdinalIgnoreCase ) )
            {
                MessageBox.Show( rm.GetString("UnSupportedXCFLoadMessage"),
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error );
                return false;
            }

            Solution solution = null;
            // CloseSolution runs before Open, so the user can save or cancel first. If Open then
            // fails, the old solution is already closed and no solution is active.
            if ( ( fileName != null ) && CloseSolution() && SolutionManager.Instance.Open( fileName, showProgress, out solution ) )
            {
                this.ActiveSolution = solution;
                ViewManager.UpdateViews( solution );
                // Only a successful open is added to the recent files list.
                recentFileListManager.AddToRecentFiles( fileName );
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true when nothing is open or the solution was closed, and false when the user
        /// cancels or a save fails; callers such as NewSolution and OpenProject stop on false.
        /// </summary>
        private bool CloseSolution()
        {
            // If there is no solution then just return true
            if ( this.ActiveSolution == null )
            {
                return true;
            }
            // Runs before the Modified check, so that any work the views push into the solution
            // counts towards it.
            viewManager.CommitUnsavedWork();
            // If the solution has not been modified then just close it.
            if ( !this.ActiveSolution.Modified )
            {
                // The close order is the same in every branch: the views close, then the solution
                // closes, and then ActiveSolution is set to null, which removes the handler and
                // refreshes the caption.
                viewManager.CloseSolution();
                this.ActiveSolution.Close();
                this.ActiveSolution = null;
                return true;
            }

            // If the solution has been modified then ask the user to save it.
            DialogResult result = MessageBox.Show( this, 
                string.Format( Program.RM.GetString( "projectSaveMessage" ), this.ActiveSolution.FileName ),
                Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question );
            // Yes saves first and keeps the solution open if the save fails or its dialog is
            // cancelled; No discards the changes and closes; Cancel and any other result leave
            // everything as it was.
            switch ( result )
            {
                case DialogResult.Yes:
                    {
                        // If data was saved successfully then
                        // close the solution
                        if ( this.ActiveSolution.ForceSaveAs )
                        {
                            // A solution flagged ForceSaveAs is never saved silently to its
                            // current path; the user must pick one.
                            if ( !this.SaveSolution( SaveType.SaveAs ) )
                            {
                                return false;
                            }
                        }
                        else if ( !this.SaveSolution( SaveType.Save ) )
                        {
                            return false;
                        }

                        viewManager.CloseSolution();
                        this.ActiveSolution.Close();
                        this.ActiveSolution = null;

                        return true;
                    }
                case DialogResult.No:
                    // Discard changes and close solution
                    viewManager.CloseSolution();
                    this.ActiveSolution.Close();
                    this.ActiveSolution = null;
                    return true;
                case DialogResult.Cancel:
                    {
                        return false;
                    }
                default:
                    {
                        // shouldn't reach here, but return false to be on the safe side.
                        return false;
                    }
            }
        }
        /// <summary>
        /// Merges a chosen project file into the active project through an undoable command path.
        /// Returns false when there is no active project, the dialog is cancelled, the extension is
        /// not ".xcf", the file is the active project's own file, the project cannot be created, or
        /// the command is rejected.
        /// </summary>
        private bool MergeProject()
        {
            if ( this.ActiveProject == null )
            {
                return false;
            }

            string filename = null;
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.FileName = filename;

            string path = null;
            AppConfiguration.GetValue( "Last File Open Path", out path );

            openFileDialog.InitialDirectory = path;

            // Only the single-project filter is offered here, because a solution file cannot be
            // merged.
            openFileDialog.Filter = Program.RM.GetString( "prontoFileFilter" );

            if ( openFileDialog.ShowDialog( this ) == DialogResult.OK )
            {
                filename = openFileDialog.FileName;

                AppConfiguration.SetValue( "Last File Open Path", openFileDialog.FileName );
            }

            if ( filename == null )
            {
                return false;
            }

            // Unlike OpenProject, the extension is compared with its dot, since GetExtension
            // returns ".xcf"; the comparison ignores case, so "A.XCF" passes.
            if ( !Path.GetExtension( filename ).Equals( ".xcf", StringComparison.OrdinalIgnoreCase ) )
            {
                MessageBox.Show( rm.GetString("UnSupportedXCFLoadMessage"),
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error );
                return false;
            }

            // The two full path strings are compared without regard to case, so "C:\P\a.xcf" and
            // "c:\p\A.XCF" are treated as the same file, while the same file written another way,
            // such as a relative path, is not caught.
            if ( this.ActiveProject != null && !string.IsNullOrEmpty( this.ActiveProject.FilePath )
                && this.ActiveProject.FilePath.Equals( filename, StringComparison.OrdinalIgnoreCase ) )
            {
                MessageBox.Show( "Please select another file",
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error );
                return false;
            }

            Project projectToBeMerged = null;

            if ( filename != null )
            {
                projectToBeMerged = ProjectFactory.CreateProjectFromFile( filename, true, true, false);
                if ( projectToBeMerged != null )
                {
                    // The operation flag is set only while the command is submitted, and it is
                    // reset to Idle on both the failure path and the success path.
                    this.ActiveProject.CurrentProjectOperation = ProjectOperation.MergeProject;
                    FileMergeCommand command = new FileMergeCommand( projectToBeMerged );
                    if ( !this.ActiveSolution.CommandManager.SubmitCommand( this, command ) )
                    {
                        command.Dispose();
                        command = null;
                        this.ActiveProject.CurrentProjectOperation = ProjectOperation.Idle;
                        return false;
                    }
                    this.ActiveProject.CurrentProjectOperation = ProjectOperation.Idle;

                    // Refreshes the overview pane's selection after a successful merge, so it
                    // reflects the merged content.
                    viewManager.ProjectOverviewPane.RefreshSelection();
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Save writes to the solution's current path; SaveAs asks for a path first.
        /// </summary>
        private enum SaveType
        {
            Save,
            SaveAs,
        }
        /// <summary>
        /// Writes the active solution to disk in the newest format that SolutionXmlParserFactory
        /// reports. Returns false when the dialog is cancelled or the save fails. On success, it
        /// records the directory as "Last File Save Path", adds the file to the recent list and
        /// refreshes the caption.
        /// </summary>
        private bool SaveSolution( SaveType type )
        {
            string path = "";
            string extension = Solution.FileExtension;

            // Work still held in the views is committed before anything is written.
            viewManager.CommitUnsavedWork();

            int major, minor;

            SolutionXmlParserFactory.GetLatestSupportedVersion( out major, out minor );

            // The dialog also appears on a plain Save when the active project reports IsSaveAs.
            if ( type == SaveType.SaveAs || this.ActiveProject.IsSaveAs )
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();

                string initialDirectory = null;

                // The starting folder is chosen in this order: the solution's FilePath if set,
                // then the last save folder, then a folder named after the current year inside the
                // "Pronto Projects Path" folder.
                if ( string.IsNullOrEmpty( this.ActiveSolution.FilePath ) )
                {
                    AppConfiguration.GetValue( "Last File Save Path", out initialDirectory );

                    if ( string.IsNullOrEmpty( initialDirectory ) )
                    {
                        // Last file save path is not found.
                        // So get the pronto projects path, append current year and create the folder

                        string prontoProjectsPath = null;
                        AppConfiguration.GetValue( "Pronto Projects Path", out prontoProjectsPath );

                        if ( !string.IsNullOrEmpty( prontoProjectsPath ) )
                        {
                            string currentYear = DateTime.Now.Year.ToString();
                            // The year folder is made from DateTime.Now.Year digits and created
                            // when it is missing, so the dialog opens in an existing folder.
                            initialDirectory = Path.Combine(prontoProjectsPath, currentYear);

                            if ( !Directory.Exists( initialDirectory ) )
                            {
                                Directory.CreateDirectory( initialDirectory );
                            }
                        }
                    }
                }
                else
                {
                    initialDirectory = this.ActiveSolution.FilePath;
                }

                saveFileDialog.InitialDirectory = initialDirectory;
                saveFileDialog.FileName = this.ActiveSolution.FileName;

                ResourceManager resourceManager = Program.RM;
                saveFileDialog.DefaultExt = extension;
                saveFileDialog.Filter = Program.RM.GetString( "prontoSolutionFileFilter" );

                DialogResult result = saveFileDialog.ShowDialog( this );
                if ( result == DialogResult.OK )
                {
                    path = saveFileDialog.FileName;
                    // The comparison is exact and case-sensitive, and GetExtension keeps the dot,
                    // so "plan.txt" becomes "plan.txt." followed by the solution extension.
                    if ( Path.GetExtension( path ) != "." + extension )
                    {
                        // Add the proper extension since the dialog was not
                        // able to add it automatically
                        path = path + "." + extension;
                    }
                }
                else if ( result == DialogResult.Cancel )
                {
                    // A cancelled dialog ends the save without writing anything, so CloseSolution
                    // keeps the solution open.
                    return false;
                }
            }
            else if ( type == SaveType.Save )
            {
                path = this.ActiveSolution.FilePath;
            }

            // major and minor come from GetLatestSupportedVersion above, so each save upgrades the
            // file to the newest supported version.
            bool saved = SolutionManager.Instance.Save( path, major, minor );
            if ( saved )
            {
                AppConfiguration.SetValue( "Last File Save Path", Path.GetDirectoryName( path ) );
                this.recentFileListManager.AddToRecentFiles( path );
                SetCaption();
            }

            return saved;
        }
        #endregion

        // Command handlers
        #region File Menu

        #region New Master Project
        public void OnFileNewProjectMaster( MenuCommand command )
        {
            // Starts a new solution only while the editor shows the project view.
            if ( viewManager.CurrentView == ViewManager.EditorView.ProjectView )
            {
                this.NewSolution();
            }
        }
        /// <summary>
        /// The same view test as the handler decides whether the command is enabled.
        /// </summary>
        public void OnUpdateFileNewProjectMaster( MenuCommand command )
        {
            if ( viewManager.CurrentView == ViewManager.EditorView.ProjectView )
            {
                command.Enabled = true;
            }
            else
            {
                command.Enabled = false;
            }
        }
        #endregion

        #region New Project Empty
        /// <summary>
        /// Does nothing when more than one Pronto type is supported. Otherwise it reads the type
        /// name stored under "Default ProntoType", converts it and, if the project is created,
        /// records that type as the system default.
        /// </summary>
        public void OnFileNewProjectEmpty( MenuCommand command )
        {
            Collection<ProntoType> supportedPronto = UserPreferences.Instance.GetSupportedProntoTypes();
            if( supportedPronto.Count > 1)
                return;

            if ( viewManager.CurrentView == ViewManager.EditorView.ProjectView )
            {
                string type = null;
                AppConfiguration.GetValue( "Default ProntoType", out type );

                ProntoType defaultType = Project.GetProntoTypeFromString( type );
                if ( this.NewProject( defaultType ) )
                {
                    SystemProjectManager.Instance.DefaultProntoType = defaultType;
                }
            }
        }
        /// <summary>
        /// Enabled only in project view; the supported type count is not checked here.
        /// </summary>
        public void OnUpdateFileNewProjectEmpty( MenuCommand command )
        {
            if ( viewManager.CurrentView == ViewManager.EditorView.ProjectView )
            {
                command.Enabled = true;
            }
            else
            {
                command.Enabled = false;
            }
        }
        #endregion

        #region New Project through Shortcut
        /// <summary>
        /// Same steps as OnFileNewProjectEmpty without the supported type count check, so the
        /// shortcut always uses the configured default type.
        /// </summary>
        public void OnNewProjectThroughShortcut( MenuCommand command )
        {
            if ( viewManager.CurrentView == ViewManager.EditorView.ProjectView )
            {
                string type = null;
                AppConfiguration.GetValue( "Default ProntoType", out type );

                ProntoType defaultType = Project.GetProntoTypeFromString( type );
                if ( NewProject( defaultType ) )
                {
                    SystemProjectManager.Instance.DefaultProntoType = defaultType;
                }
            }
        }
        public void OnUpdateNewProjectThroughShortcut( MenuCommand command )
        {
            if ( viewManager.CurrentView == ViewManager.EditorView.ProjectView )
            {
                command.Enabled = true;
            }
            else
            {
                command.Enabled = false;
            }
        }
        /// <summary>
        /// The clicked item's display text is parsed as the type name, so the item texts must be
        /// strings that GetProntoTypeFromString accepts. A type chosen here becomes the new default
        /// after a successful create.
        /// </summary>
        public void prontoTypeContextMenu_ItemClicked( object sender, ToolStripItemClickedEventArgs e )
        {
            if ( viewManager.CurrentView == ViewManager.EditorView.ProjectView )
            {
                ProntoType newProntoType = Project.GetProntoTypeFromString( e.ClickedItem.Text );
                if ( this.NewProject( newProntoType ) )
                {
                    SystemProjectManager.Instance.DefaultProntoType = newProntoType;
                }
            }
        }
        #endregion 

        #region New Project using Wizard
        /// <summary>
        /// Runs the Quick Start Wizard path, only in project view.
        /// </summary>
        public void OnFileNewProjectQuickStartWizard( MenuCommand command )
        {
            if ( viewManager.CurrentView == ViewManager.EditorView.ProjectView )
            {
                CreateProjectUsingQSW();
            }
        }
        public void OnUpdateFileNewProjectQuickStartWizard( MenuCommand command )
        {
            if ( viewManager.CurrentView == ViewManager.EditorView.ProjectView )
            {
                command.Enabled = true;
            }
            else
            {
                command.Enabled = false;
            }
        }
        #endregion

        #region Open Project
        /// <summary>
        /// This handler does not test the view itself; the OnUpdate method below sets Enabled from
        /// it.
        /// </summary>
        public void OnFileOpenProject( MenuCommand command )
        {
            this.OpenProject();
        }
        public void OnUpdateFileOpenProject( MenuCommand command )
        {
            if ( viewManager.CurrentView == ViewManager.EditorView.ProjectView )
            {
                command.Enabled = true;
            }
            else
            {
                command.Enabled = false;
            }
        }
        #endregion

        #region Close Project
        /// <summary>
        /// The return value is ignored; a cancelled close leaves the solution open.
        /// </summary>
        public void OnFileCloseProject( MenuCommand command )
        {
            this.CloseSolution();
        }
        /// <summary>
        /// Enabled only in project view with an active project.
        /// </summary>
        public void OnUpdateFileCloseProject( MenuCommand command )
        {
            if ( viewManager.CurrentView == ViewManager.EditorView.ProjectView && ActiveProject != null)
            {
                command.Enabled = true;
            }
            else
            {
                command.Enabled = false;
            }
        }
        #endregion

        #region Merge Project
        /// <summary>
        /// MergeProject does its own checks and shows errors in message boxes, so the result is not
        /// needed here.
        /// </summary>
        public void OnFileMergeProject( MenuCommand command )
        {
            this.MergeProject();
        }
        public void OnUpdateFileMergeProject( MenuCommand command )
        {
            if ( viewManager.CurrentView == ViewManager.EditorView.ProjectView && ActiveProject != null )
            {
                command.Enabled = true;
            }
            else
            {
                command.Enabled = false;
            }
        }
        #endregion

        #region Save Project
        /// <summary>
        /// Does nothing when no solution is open; ForceSaveAs turns a plain Save into Save As.
        /// </summary>
        public void OnFileSaveProject( MenuCommand command )
        {
            if ( this.ActiveSolution != null )
            {
                if ( this.ActiveSolution.ForceSaveAs )
                {
                    this.SaveSolution( SaveType.SaveAs );
                }
                else
                {
                    this.SaveSolution( SaveType.Save );
                }
            }
        }
        public void OnUpdateFileSaveProject( MenuCommand command )
        {
            if ( viewManager.CurrentView == ViewManager.EditorView.ProjectView && ActiveProject != null )
            {
                command.Enabled = true;
            }
            else
            {
                command.Enabled = false;
            }
        }
        #endregion

        #region Save Project As
        /// <summary>
        /// Always asks for a path, whatever ForceSaveAs says.
        /// </summary>
        public void OnFileSaveProjectAs( MenuCommand command )
        {
            this.SaveSolution( SaveType.SaveAs );
        }
        public void OnUpdateFileSaveProjectAs( MenuCommand command )
        {
            if ( viewManager.CurrentView == ViewManager.EditorView.ProjectView && ActiveProject != null )
            {
                command.Enabled = true;
            }
            else
            {
                command.Enabled = false;
            }
        }
        #endregion

        #region Export Project
        /// <summary>
        /// Work is committed before exporting, so the export includes edits still held in the
        /// views.
        /// </summary>
        public void OnFileExportProject( MenuCommand command )
        {
            ViewManager.CommitUnsavedWork();
            ViewManager.ProjectOverviewPane.ExportProject();
        }
        public void OnUpdateFileExportProject( MenuCommand command )
        {
            // Same rule as the other project commands, written as a single expression.
            command.Enabled = ViewManager.CurrentView == ViewManager.EditorView.ProjectView && ActiveProject != null;
        }
        #endregion

        #region Import Project
        public void OnFileImportProject( MenuCommand command )
        {
            ViewManager.ProjectOverviewPane.ImportProject();
        }
        public void OnUpdateFileImportProject( MenuCommand command )
        {
            // Needs only an open solution, not an active project, because importing adds a project
            // to the solution.
            command.Enabled = ViewManager.CurrentView == ViewManager.EditorView.ProjectView && ActiveSolution != null;
        }
        #endregion

        #region Save Project as Pack and Go
        /// <summary>
        /// Commits pending view edits first, then asks the active project to build its pack.
        /// </summary>
        public void OnFileSaveProjectAsPackAndGo( MenuCommand command )
        {
            viewManager.CommitUnsavedWork();
            this.ActiveProject.PackAndGo();
        }
        #endregion

        #endregion // File Menu

    }
}
