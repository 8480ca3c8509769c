/*
 * Runs the editor's startup work. It loads drag-and-drop cursors from embedded resources, builds
 * the localized Undo and Redo prefixes, and on first run only (while the "Initialized" setting
 * reads false) writes default folder paths and values into AppConfiguration. On every start it
 * reads those settings back to build the gallery, script and library managers, then checks the
 * system project folder. It stops with false if that folder holds no configurations; otherwise it
 * sets up windows and menu commands. Three menu dropdowns are rebuilt as system-rendered context
 * menus, and one File>New entry is added per supported device type when there is more than one.
 */
namespace Zentevik.Pronto.Editor {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Text;
    using Zentevik.Pronto.Common;
    using Zentevik.Pronto.Controls;

    // Main form for ProntoEdit3
    public partial class MainForm : Form {
        // Custom initilization
        /// <summary>
        /// Inits this instance.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if initiated successfully; otherwise, <c>false</c>.
        /// </returns>
        public bool Init()
        {
            // Each cursor is read from an embedded stream of this assembly, so every name here
            // must match the namespace-qualified name the resource was embedded under.
            Assembly assembly = Assembly.GetExecutingAssembly();
            FunctionCursor = new Cursor(assembly.GetManifestResourceStream("Zentevik.Pronto.Editor.Resources.function.cur"));
            JumpsCursor = new Cursor(assembly.GetManifestResourceStream("Zentevik.Pronto.Editor.Resources.jumps.cur"));
            DelayCursor = new Cursor(assembly.GetManifestResourceStream("Zentevik.Pronto.Editor.Resources.delay.cur"));
            ActionsCursor = new Cursor(assembly.GetManifestResourceStream("Zentevik.Pronto.Editor.Resources.actions.cur"));
            ImagesCursor = new Cursor(assembly.GetManifestResourceStream("Zentevik.Pronto.Editor.Resources.images.cur"));
            ReplaceCursor = new Cursor(assembly.GetManifestResourceStream("Zentevik.Pronto.Editor.Resources.replace.cur"));
            CopyCursor = new Cursor(assembly.GetManifestResourceStream("Zentevik.Pronto.Editor.Resources.copy.cur"));
            MoveCursor = new Cursor(assembly.GetManifestResourceStream("Zentevik.Pronto.Editor.Resources.move.cur"));
            NoDropCursor = new Cursor(assembly.GetManifestResourceStream("Zentevik.Pronto.Editor.Resources.nodrop.cur"));
            ReplaceDelayCursor = new Cursor(assembly.GetManifestResourceStream("Zentevik.Pronto.Editor.Resources.replacedelay.cur"));
            ReplaceFunctionCursor = new Cursor(assembly.GetManifestResourceStream("Zentevik.Pronto.Editor.Resources.replacefunction.cur"));
            ReplaceJumpsCursor = new Cursor(assembly.GetManifestResourceStream("Zentevik.Pronto.Editor.Resources.replacejumps.cur"));

            //undo string to be appended to be mnuEditUndo
            StringBuilder tempString = new StringBuilder(Program.RM.GetString("Undo"));
            // The localized word is followed by one space so the menu code can append an action
            // name right after it, e.g. "Undo" becomes "Undo ".
            tempString.Append(" ");
            undoString = tempString.ToString();
            // Empties the builder so it can be reused; without this the redo text would start with
            // the undo text, giving "Undo Redo ".
            tempString.Remove(0, tempString.Length);
            tempString.Append(Program.RM.GetString("Redo"));
            tempString.Append(" ");
            redoString = tempString.ToString();

            // Create any outstanding "Default Values" for the Settings
            bool initialized = false;
            // The defaults block runs only while this flag reads false. The flag is stored as true
            // before the other values, so later starts skip the whole block and keep whatever the
            // user has changed.
            AppConfiguration.GetValue("Initialized", out initialized);
            if (initialized == false) {
                initialized = true;
                AppConfiguration.SetValue("Initialized", initialized);
                // Set path for to PronoProject files                
                // Read the saved custom path first
                string prontoProjectsPath = "";
                // A saved projects path is kept; only a null or empty one is replaced by "Pronto
                // Projects" under the user's Personal (Documents) folder, e.g.
                // "C:\Users\X\Documents\Pronto Projects".
                AppConfiguration.GetValue("Pronto Projects Path", out prontoProjectsPath);
                if (string.IsNullOrEmpty(prontoProjectsPath)) {
                    prontoProjectsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Pronto Projects");
                    AppConfiguration.SetValue("Pronto Projects Path", prontoProjectsPath);
                }
                // Default database opening folder
                string lastFileOpenPath = null;
                // The file-open dialog starts in the projects folder unless a location was already
                // saved.
                AppConfiguration.GetValue("Last File Open Path", out lastFileOpenPath);
                if (string.IsNullOrEmpty(lastFileOpenPath)) {
                    AppConfiguration.SetValue("Last File Open Path", prontoProjectsPath);
                }
                // Set path to the included files
                string galleryPath = Path.Combine(Application.StartupPath, "Gallery");
                // Paths under the install folder are written unconditionally, unlike the user
                // folders below, which keep saved values. With StartupPath "C:\App" the gallery
                // path becomes "C:\App\Gallery".
                AppConfiguration.SetValue("Gallery Path", galleryPath);
                string scriptPath = Path.Combine(Application.StartupPath, "ProntoScriptModules");
                AppConfiguration.SetValue("ProntoScriptModule Path", scriptPath);
                // Only the startup folder itself is stored here, not a subfolder.
                string includesFolderPath = Application.StartupPath; // Program will auto check "Includes" folder for default libraries
                AppConfiguration.SetValue("IncludesFolder Path", includesFolderPath);
                string tempSolutionPath = Path.Combine(Application.StartupPath, "Data");
                AppConfiguration.SetValue("TempSolution Path", tempSolutionPath);
                // The temp folder is nested inside the temp solution folder, e.g.
                // "C:\App\Data\Data".
                string tempFolderPath = Path.Combine(tempSolutionPath, "Data");
                AppConfiguration.SetValue("TempFolder Path", tempFolderPath);
                string scriptImportFolderPath = Path.Combine(Application.StartupPath, "ProntoScripts");
                AppConfiguration.SetValue("ProntoScriptsFolder Path", scriptImportFolderPath);
                string soundFolderPath = Path.Combine(Application.StartupPath, "Sounds");
                AppConfiguration.SetValue("SoundsFolder Path", soundFolderPath);
                // Simulator used to store data needed by the Pronto Simulator
                string simulatorFolderPath = Path.Combine(Application.StartupPath, "Simulator");
                AppConfiguration.SetValue("SimulatorFolder Path", simulatorFolderPath);

                // Setup UserFolders paths
                string galleryImportFolderPath = null;
                // The gallery import, script import and add-image folders each fall back to the
                // projects path only when no value is saved.
                AppConfiguration.GetValue("GalleryImportFolder Path", out galleryImportFolderPath);
                if (string.IsNullOrEmpty(galleryImportFolderPath)) {
                    AppConfiguration.SetValue("GalleryImportFolder Path", prontoProjectsPath);
                }

                string scriptImportFolder = null;
                AppConfiguration.GetValue("ScriptImportFolder Path", out scriptImportFolder);
                if(string.IsNullOrEmpty(scriptImportFolder)) {
                    AppConfiguration.SetValue("ScriptImportFolder Path", prontoProjectsPath);
                }

                string addImageFolderPath = null;
                AppConfiguration.GetValue("AddImageFolder Path", out addImageFolderPath);
                if(string.IsNullOrEmpty(addImageFolderPath)) {
                    AppConfiguration.SetValue("AddImageFolder Path", prontoProjectsPath);
                }

                // Setup System Project Paths
                string systemFilePath = Path.Combine(Application.StartupPath, "SystemProjects");
                AppConfiguration.SetValue("SystemProjectFolder Path", systemFilePath);
                AppConfiguration.SetValue("QSW Template Projects Path", Path.Combine(Application.StartupPath, "QSWTemplateProjects"));

                // Application View Mode
                AppConfiguration.SetValue("ApplicationViewMode", (int)UserPreferences.ApplicationViewModeEnum.Standard);

                // Set the temporary folder for image conversion
                string tempImageConvPath = null;
                // Image conversion uses a folder under the install path unless one is already
                // configured.
                AppConfiguration.GetValue("TempImageConv Path", out tempImageConvPath);
                if(string.IsNullOrEmpty(tempImageConvPath)) {
                    AppConfiguration.SetValue("TempImageConv Path", Path.Combine(Application.StartupPath, "PEPTempImageConv"));
                }
                
                // Setup the application data path
                string appDataPath = null;
                AppConfiguration.GetValue("AppData Path", out appDataPath);
                if(string.IsNullOrEmpty(appDataPath)){
                    AppConfiguration.SetValue("AppData Path", Application.StartupPath);
                }

                // Attempt to detect the installation path of the master database
                // using the registry.
                string databasePath = "";
                try {
                    // The registry key and value names come from the resource table. If the subkey
                    // is missing, OpenSubKey returns null and the next call throws; the catch
                    // below handles that case.
                    Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine;
                    ResourceManager RM = Program.RM;
                    key = key.OpenSubKey(RM.GetString("SubKey"));
                    object o = key.GetValue(RM.GetString("SubKeyFrom"));
                    // A missing value also leaves the path empty. Otherwise the file name is added
                    // after a separator, for example "C:\Db" becoming "C:\Db\<DataBaseFileName>".
                    if(o != null) { databasePath = Path.Combine(o.ToString(), RM.GetString("DataBaseFileName")); }
                }
                catch(Exception) {
                    // Any failure, such as a missing key or denied access, stores an empty
                    // database path rather than stopping startup.
                    databasePath = "";
                }
                AppConfiguration.SetValue("Database Path", databasePath);

                // Set the default label color
                AppConfiguration.SetValue("DefaultLabelColor", Color.White.ToArgb());
            }

            // Scan for all gallery files
            string galleryFolder = null;
            // From here on the code runs on every start and reads back values written by the
            // first-run block or saved later.
            AppConfiguration.GetValue("Gallery Path", out galleryFolder);
            galleryManager = new GalleryManager(ref galleryFolder);
            string galleryDefault = null;
            // The same variable is reused for the three defaults; each out call overwrites it, so
            // each value is assigned to the manager before the next read. All three are set before
            // the gallery is scanned.
            AppConfiguration.GetValue("Default Button", out galleryDefault);
            galleryManager.DefaultButton = galleryDefault;
            AppConfiguration.GetValue("Default Panel", out galleryDefault);
            galleryManager.DefaultPanel = galleryDefault;
            AppConfiguration.GetValue("Default Background", out galleryDefault);
            galleryManager.DefaultBackground = galleryDefault;
            galleryManager.PopulateGalleryFiles();

            // Scan for all script files
            string scriptFolder = null;
            AppConfiguration.GetValue("ProntoScriptModule Path", out scriptFolder);
            // Scripts are scanned from the configured module folder right after the manager is
            // created.
            scriptManager = new ProntoScriptManager(ref scriptFolder);
            scriptManager.PopulateScriptFiles();

            // Scan for all libraries
            string includesFolder = null;
            AppConfiguration.GetValue("IncludesFolder Path", out includesFolder);
            // The library manager is given the install folder and scans every library at once.
            libraryManager = new LibraryManager(includesFolder);
            libraryManager.PopulateAll();

            // Load SystemProject data
            string configPath = null;
            AppConfiguration.GetValue("SystemProjectFolder Path", out configPath);
            // This is the only early exit. On failure the view manager, menu commands and menu
            // rebuilding below never run.
            if(!DiscoverAvailableConfigurations(configPath))
                return false;

            // MainForm manual initialization                        
            InitViewManager(); // window management
            InitializeMenuCommands();

            // Add new menu panels and gallery. 
            ContextMenuStrip cms = new ContextMenuStrip();
            // Walking from last to first and inserting at index 0 keeps the original order. For
            // items A,B,C: i=2 gives [C], i=1 gives [B,C], i=0 gives [A,B,C]. Adding an item to
            // another ToolStrip takes it off its old owner, so the source shrinks as it goes;
            // counting down keeps each index valid.
            int count = this.galleryToolStripMenuItem.DropDown.Items.Count - 1;
            for(int i = count; i >= 0; i--) {
                cms.Items.Insert(0, this.galleryToolStripMenuItem.DropDown.Items[i]);
            }
            // The new dropdown shows no image or check margin and uses the system renderer.
            cms.ShowImageMargin = false;
            cms.ShowCheckMargin = false;
            cms.RenderMode = ToolStripRenderMode.System;
            this.galleryToolStripMenuItem.DropDown = cms;

            // The system properties dropdown is rebuilt the same way.
            cms = new ContextMenuStrip();
            count = this.systemPropertiesToolStripMenuItem.DropDown.Items.Count - 1;
            for(int i = count; i >= 0; i--) {
                cms.Items.Insert(0, this.systemPropertiesToolStripMenuItem.DropDown.Items[i]);
            }
            cms.ShowImageMargin = false;
            cms.ShowCheckMargin = false;
            cms.RenderMode = ToolStripRenderMode.System;
            this.systemPropertiesToolStripMenuItem.DropDown = cms;

            // The gallery import dropdown under File is rebuilt the same way.
            cms = new ContextMenuStrip();
            count = this.fileImportGalleryToolStripMenuItem.DropDown.Items.Count - 1;
            for(int i = count; i >= 0; i--) {
                cms.Items.Insert(0, this.fileImportGalleryToolStripMenuItem.DropDown.Items[i]);
            }
            cms.ShowImageMargin = false;
            cms.ShowCheckMargin = false;
            cms.RenderMode = ToolStripRenderMode.System;
            this.fileImportGalleryToolStripMenuItem.DropDown = cms;

            // Add menu items to the File>>New menu item.
            AddProntoTypeFileNewMenuItems();

            return true;
        }

        ///<summary>
        /// Opens each .cfg file in the system config directory and extracts the Pronto Type, preparing a list of device types for the  userPreferences class.
        ///</summary>
        private bool DiscoverAvailableConfigurations(string systemConfigPath) {
            // A missing folder shows the same error as an empty one, and the caller then aborts
            // startup.
            if(!Directory.Exists(systemConfigPath)) {
                MessageBox.Show(Program.RM.GetString("LoadSystemProjectMessage"), Application.ProductName,
								MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Pronto Projects found in system directory
            string[] systemFiles = Directory.GetFiles(systemConfigPath, "*.cfg");

            // The folder exists but holds no .cfg files; this is treated as fatal too.
            if(systemFiles.Length == 0) {
                MessageBox.Show(Program.RM.GetString("LoadSystemProjectMessage"), Application.ProductName,
								MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            StringBuilder prontoTypes = new StringBuilder();
            // Every .cfg file is read for its device type.
            foreach(string szFile in systemFiles) {

                // Only the file's metadata is read here, not the full project.
                ConfigFileMetadata metaData = Project.ReadConfigFileMetadata(szFile);
                // Files whose type reads as Unknown are left out. If every file is skipped, an empty
                // string is stored, yet the method still returns true.
                if(metaData.ProntoType != ProntoType.Unknown) {
                    prontoTypes.Append(metaData.ProntoType.ToString());
                    prontoTypes.Append(" ");
                }
            }
            // Types are joined with a trailing space and trimmed, so types X and Y are stored as
            // "X Y".
            AppConfiguration.SetValue("AvailableProntoTypes", prontoTypes.ToString().Trim());
            return true;
        }

        /// <summary>
        /// Builds one File&gt;New submenu entry for each supported device type, showing the type
        /// name and its device icon.
        /// </summary>
        private void AddProntoTypeFileNewMenuItems() {
            Collection<ProntoType> prontoTypes = UserPreferences.Instance.GetSupportedProntoTypes();
            if(prontoTypes.Count > 1) { //only add the sub menu items if there is more to select from - this also ensured that there is always at least 1 system config loaded
                for(int i = 0; i < prontoTypes.Count; i++) {
                    ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem();
                    toolStripMenuItem.Text = prontoTypes[i].ToString();
                    // The icon bitmap comes from the device specs looked up for that type.
                    toolStripMenuItem.Image = DeviceSpecManager.GetDeviceSpecs(prontoTypes[i]).IconBitmap;
                    prontoTypeContextMenu.Items.Add(toolStripMenuItem);
                }
                // The empty-project item gets the type list as its dropdown. With one type or
                // fewer, the item keeps its default behavior.
                fileNewProjectEmptyToolStripMenuItem.DropDown = prontoTypeContextMenu;
            }
        }
    }
}
