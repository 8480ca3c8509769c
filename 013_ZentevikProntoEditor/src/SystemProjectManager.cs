/*
 * Caches, for each ProntoType, a system project loaded from a .cfg file in a configured folder,
 * plus the hard-button configuration read right after it. It then serves default activities,
 * pages, keys and items taken from those projects. Init must run first: it creates one metadata
 * entry for each type in the user preferences and loads that type's system project, stopping at
 * the first failure. Lookups expect the entry to exist and assert otherwise. Activity getters use
 * the active project's type, or DefaultProntoType when no project is active. Loading goes through
 * ProjectFactory.CreateProjectFromFile, which skips its system-project and hard-button lookups for
 * .cfg paths, so loading a system project does not re-enter this cache.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.XmlParser;

#endregion Using directives

namespace Zentevik.Pronto.Editor {
    /// <summary>
    /// The class that manages the List of all System Projects that can be supported
    /// </summary>
    public sealed class SystemProjectManager {

        /// <summary>
        /// Holds one type's cached data. The system project and the hard-button configuration start
        /// null and are filled in by LoadSystemProject.
        /// </summary>
        private class ProjectMetadata {
           
            private ProntoType prontoType;
            private Project systemProject;
            private Project defaultProject;
            private HardButtonConfiguration hardButtonInfo;

            public ProjectMetadata(ProntoType prontoType) {
                this.prontoType = prontoType;
                systemProject = null;
                defaultProject = null;
                hardButtonInfo = null;
            }
            
            public Project SystemProject {
                get { return systemProject; }
                // Replacing the system project closes the previous one first.
                set {
                    if(systemProject != null) {
                        systemProject.Close();
                    }
                    systemProject = value;
                }
            }

            public Project DefaultProject {
                get { return defaultProject; }
                set {
                    defaultProject = value;
                }
            }

            public ProntoType ProntoType {
                get { return prontoType; }
            }

            public HardButtonConfiguration HardButtonsInfo {
                get { return hardButtonInfo; }
                set { hardButtonInfo = value; }
            }
        }
        
        private static SystemProjectManager projectManager;

        /// <summary>
        /// Filled by Init and GetQSWProject and searched linearly. GetProjectMetaData returns the
        /// first entry whose type matches.
        /// </summary>
        private Collection<ProjectMetadata> projectMetadataCollection;

        /// <summary>
        /// Set by LoadSystemData before each actual load and by SolutionManager.New. The getters
        /// use it whenever no project is active.
        /// </summary>
        private ProntoType defaultProntoType;

        public static SystemProjectManager Instance {
            get {
                if(projectManager == null) {
                    projectManager = new SystemProjectManager();
                }

                return projectManager;
            }
        }

        public ProntoType DefaultProntoType {
            get {
                return this.defaultProntoType;
            }
            set {
                this.defaultProntoType = value;
            }
        }

        private SystemProjectManager() {
            projectMetadataCollection = new Collection<ProjectMetadata>();
        }
        
        private ProjectMetadata GetProjectMetaData(ProntoType prontoType) {
            ProjectMetadata projectMetaData = null;
            for (int i = 0; i < projectMetadataCollection.Count; i++) {
                projectMetaData = projectMetadataCollection[i];
                if (projectMetaData.ProntoType == prontoType) {
                    return projectMetaData;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks in the configured template folder joined with the type's string name. Returns true
        /// when that folder exists, listing its .xcf files, which may be none. Returns false when
        /// the setting is missing or the folder is absent. The out list is never null.
        /// </summary>
        public bool GetQSWTemplateFilenames(ProntoType prontoType, out List<string> filenames) {
            filenames = new List<string>();
            string templateProjectFolderPath;
            AppConfiguration.GetValue(
                "QSW Template Projects Path", out templateProjectFolderPath);
            if (templateProjectFolderPath == null) {
                return false;
            }
            string path = Path.Combine(templateProjectFolderPath, 
                Project.GetStringFromProntoType(prontoType));
            if (Directory.Exists(path)) {
                filenames.AddRange(Directory.GetFiles(path, "*.xcf"));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the QSW reference project.
        /// </summary>
        public Project GetQSWProject(ProntoType prontoType, string path) {
            if (String.IsNullOrEmpty(path)) {
                return null;
            }
            if (File.Exists(path) == false) {
                return null;
            }
            if (prontoType == ProntoType.Unknown) {
                return null;
            }
            // An entry must exist before loading, because CreateProjectFromFile calls
            // GetSystemProject for non-.cfg files, and that call dereferences the entry. The
            // loaded project itself is not cached in the entry.
            ProjectMetadata projectMetaData = GetProjectMetaData(prontoType);
            
            if (projectMetaData == null) {
                projectMetaData = new ProjectMetadata(prontoType);
                projectMetadataCollection.Add(projectMetaData);
            }
            Project project = LoadProject(path, false, false);
            return project;
        }

        private bool LoadSystemProject(string filePath, ref ProjectMetadata projectMetadata) {
            // The project is stored in the entry before the null check, so a failed load leaves
            // SystemProject null.
            projectMetadata.SystemProject = LoadProject(filePath, false, false);
            if (projectMetadata.SystemProject == null) {
                MessageBox.Show(Program.RM.GetString("LoadSystemProjectMessage"), Application.ProductName,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // Hard-button data is read only after the system project loaded. If this step fails,
            // the system project stays assigned to the entry.
            if (!LoadHardKeyInfo(ref projectMetadata)) {
                MessageBox.Show(Program.RM.GetString("LoadSystemProjectMessage"), Application.ProductName,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }
        
        private bool LoadHardKeyInfo(ref ProjectMetadata projectMetadata) {
            XmlParserHardButtonsConfig config = new XmlParserHardButtonsConfig();
            string configXmlPath = Project.TempFolderPath + "//" + @"HardButtonsConfig.xml";
            HardButtonConfiguration hardButtonConfiguration = null;
            bool retValue = config.Load(configXmlPath, out hardButtonConfiguration);
            // Whatever the parser produced is stored, even when Load reports failure, so
            // HardButtonsInfo may be null.
            projectMetadata.HardButtonsInfo = hardButtonConfiguration;
            return retValue;
        }

        /// <summary>
        /// Returns null for an empty or missing path. Otherwise it fully loads the file, with load
        /// set to true.
        /// </summary>
        private Project LoadProject(string filePath, bool showProgressDialog, bool doDatabaseSync) {
            if (String.IsNullOrEmpty(filePath) || (File.Exists(filePath) == false)) {
                return null;
            }
            return ProjectFactory.CreateProjectFromFile(filePath, true, showProgressDialog, doDatabaseSync);
        }

        // -----------------------------------------------------------------
        // Static methods that depend on SystemProjects 
        // -----------------------------------------------------------------

        /// <summary>
        /// Verify whether the pronto type is supported
        /// </summary>
        public static bool IsProntoTypeSupportedForOpen(ProntoType prontoType) {
            Collection<ProntoType> supportedProntoTypes = UserPreferences.Instance.GetSupportedProntoTypes();
            // A type is supported for opening only if it appears in the user-preference list.
            return supportedProntoTypes.Contains(prontoType);
        }

        /// <summary>
        /// Tries to find an equivalent which is supported.
        /// This method is to be used after IsProntoTypeSupported failed.
        /// </summary>
        public static ProntoType GetEquivalentSupportedProntoType(ProntoType prontoType) {
            // RC9001 maps to TSU9600, and TSU9300, TSU9400, TSU9600, TSU9800 and TSW9500 map to
            // RC9001. These results are not checked against the preferences again. Any other type
            // falls through to the first preferred type, or to Unknown when the list is empty.
            switch (prontoType) {
                case ProntoType.RC9001:
                    return ProntoType.TSU9600;
                case ProntoType.TSU9300:
                case ProntoType.TSU9400:
                case ProntoType.TSU9600:
                case ProntoType.TSU9800:
                case ProntoType.TSW9500:
                    return ProntoType.RC9001;
                default:
                    break;
            }
            //return first available ...
            Collection<ProntoType> supportedProntoTypes = UserPreferences.Instance.GetSupportedProntoTypes();
            if (supportedProntoTypes.Count > 0) {
                return supportedProntoTypes[0];
            }
            return ProntoType.Unknown;
        }
        
        private bool LoadSystemData(ProntoType prontoType) {
            if (prontoType == ProntoType.Unknown) {
                return false;
            }

            ProjectMetadata projectMetaData = GetProjectMetaData(prontoType);
            Log.Assert(projectMetaData != null, "The project meta data should already exist here");
            // A type whose system project is already loaded returns true at once, without
            // rescanning the folder.
            if (projectMetaData != null && projectMetaData.SystemProject != null) {
                return true;
            }

            // Set before the folder scan, so the default changes even when no matching file is
            // found.
            DefaultProntoType = prontoType;

            string systemProjectFolderPath;
            AppConfiguration.GetValue(
                "SystemProjectFolder Path", out systemProjectFolderPath);
            // Reads the metadata of each .cfg file until the first one of the requested type. That
            // file's load result is returned, and no further file is tried. A missing folder or no
            // match gives false.
            if (Directory.Exists(systemProjectFolderPath)) {
                string[] filenames = Directory.GetFiles(systemProjectFolderPath, "*.cfg");
                foreach (string filename in filenames) {
                    ConfigFileMetadata metadata = Project.ReadConfigFileMetadata(filename);
                    if(metadata.ProntoType == prontoType) {
                       return LoadSystemProject(filename, ref projectMetaData);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Called to initialize all the System Projects,
        /// or just the ones to be supported based on user preferences.
        /// </summary>
        public bool Init() {
            // An empty preference list yields true with no entries, and a null list yields false.
            bool status = true;
            Collection<ProntoType> supportedProntoTypes = UserPreferences.Instance.GetSupportedProntoTypes();
            if(supportedProntoTypes != null) {
                
                ProjectMetadata projectMetaData = null;
                //Prepare the collection of the supported ...
                for(int i=0;i<supportedProntoTypes.Count;i++) {
                    projectMetaData = new ProjectMetadata(supportedProntoTypes[i]);
                    // The entry is added before LoadSystemData, which asserts that the entry
                    // already exists.
                    projectMetadataCollection.Add(projectMetaData);
                    
                    status = LoadSystemData(supportedProntoTypes[i]);
                    Log.Assert(status, "Unable to load the system project file of " + supportedProntoTypes[i].ToString());
                    if(!status) {
                        // Stopping here means that the remaining preferred types get no entry at
                        // all.
                        break;
                    }
                }
            }
            else {
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Retrieve the system project of the specified pronto type
        /// </summary>
        /// <param name="prontoType">Pronto Type of the System Project to be found</param>
        /// <returns>The system Project</returns>
        public Project GetSystemProject(ProntoType prontoType) {
            // Returns null for Unknown, and also when the entry exists but its system project was
            // never loaded.
            if (prontoType == ProntoType.Unknown) {
                return null;
            }

            ProjectMetadata projectMetaData = GetProjectMetaData(prontoType);
            Log.Assert(projectMetaData != null,
                "ProjectMetaData should already exist for pronto type " + prontoType);
            return projectMetaData.SystemProject;
        }

        public HardButtonConfiguration GetHardButtonInfo(ProntoType prontoType) {
            if (prontoType == ProntoType.Unknown) {
                return null;
            }
            
            ProjectMetadata projectMetaData = GetProjectMetaData(prontoType);
            Log.Assert(projectMetaData != null, "ProjectMetaData should already exist for pronto type " + prontoType);
            return projectMetaData.HardButtonsInfo;
        }

        /// <summary>
        /// Retreieve the System activity of the System Project
        /// </summary>
        /// <returns>System Activity of the System project</returns>
        public SystemActivity GetDefaultSystemActivity() {
            // Picks the active project's type, falling back to DefaultProntoType, and returns null
            // when that type has no loaded system project. The activity getters below follow the
            // same selection.
            Project systemProject = null;
            if (SolutionManager.Instance.ActiveProject != null) {
                systemProject = GetSystemProject(SolutionManager.Instance.ActiveProject.ProntoType);
            }
            else {
                systemProject = GetSystemProject(this.DefaultProntoType);
            }
            if(systemProject != null) {
                return systemProject.GetSystemActivity();
            }
            return null;
        }

        public MacroActivity GetDefaultMacroActivity() {
            Project systemProject = null;
            if (SolutionManager.Instance.ActiveProject != null) {
                systemProject = GetSystemProject(SolutionManager.Instance.ActiveProject.ProntoType);
            }
            else {
                systemProject = GetSystemProject(this.DefaultProntoType);
            }
            if (systemProject != null) {
                return systemProject.GetReusableMacrosActivity();
            }
            return null;
        }

        public HomeActivity GetDefaultHomeActivity() {
            Project systemProject = null;
            if (SolutionManager.Instance.ActiveProject != null) {
                systemProject = GetSystemProject(SolutionManager.Instance.ActiveProject.ProntoType);
            }
            else {
                systemProject = GetSystemProject(this.DefaultProntoType);
            }
            if (systemProject != null) {
                return systemProject.GetHomeActivity();
            }
            return null;
        }

        public EscientServerActivity GetDefaultEscientActivity() {
            Project systemProject = null;
            if (SolutionManager.Instance.ActiveProject != null) {
                systemProject = GetSystemProject(SolutionManager.Instance.ActiveProject.ProntoType);
            }
            else {
                systemProject = GetSystemProject(this.DefaultProntoType);
            }
            if (systemProject != null) {
                return systemProject.GetEscientServerActivity();
            }
            return null;
        }

        public LutronLightingActivity GetDefaultLutronLightingActivity() {
            Project systemProject = null;
            if (SolutionManager.Instance.ActiveProject != null) {
                systemProject = GetSystemProject(SolutionManager.Instance.ActiveProject.ProntoType);
            }
            else {
                systemProject = GetSystemProject(this.DefaultProntoType);
            }
            if (systemProject != null) {
                return systemProject.GetLutronLightingActivity();
            }
            return null;
        }

        /// <summary>
        /// Same selection as the other getters, returning the system project's IMerge server
        /// activity or null.
        /// </summary>
        public IMergeServerActivity GetDefaultIMergeServerActivity() {
            Project systemProject = null;
            if (SolutionManager.Instance.ActiveProject != null) {
                systemProject = GetSystemProject(SolutionManager.Instance.ActiveProject.ProntoType);
            }
            else {
                systemProject = GetSystemProject(this.DefaultProntoType);
            }
            if (systemProject != null) {
                return systemProject.GetIMergeServerActivity();
            }
            return null;
        }

        /// <summary>
        /// Same selection again, returning the Windows Media Center activity or null.
        /// </summary>
        public WindowsMediaCenterActivity GetDefaultWindowsMediaCenterActivity() {
            Project systemProject = null;
            if (SolutionManager.Instance.ActiveProject != null) {
                systemProject = GetSystemProject(SolutionManager.Instance.ActiveProject.ProntoType);
            }
            else {
                systemProject = GetSystemProject(this.DefaultProntoType);
            }
            if (systemProject != null) {
                return systemProject.GetWindowsMediaCenterActivity();
            }
            return null;
        }

        /// <summary>
        /// Scans only the first page of the default system activity and takes the first item of the
        /// requested type. It returns a copy made against the active project's DataManager, so a
        /// match requires an active project. Returns null when there is no match.
        /// </summary>
        public SystemItem GetSystemItem(SystemItemType sysItemType) {
            SystemItem systemItem = null;
            SystemActivity systemActivity = GetDefaultSystemActivity();
            if (systemActivity != null) {
                Page page = systemActivity.GetPage(0);
                if (page != null) {
                    Collection<Item> items = page.GetItems();
                    foreach (Item item in items) {
                        SystemItem sysItem = item as SystemItem;
                        if ((sysItem != null) && (sysItem.Type == sysItemType)) {
                            systemItem =
                                sysItem.CreateCopy(SolutionManager.Instance.ActiveProject.DataManager) as SystemItem;
                            break;
                        }
                    }
                }
            }
            return systemItem; 
        }

        /// <summary>
        /// This method and the two below require an active project and let it build the default
        /// item.
        /// </summary>
        public ButtonItem GetDefaultButton() {
            return SolutionManager.Instance.ActiveProject.CreateDefaultButton();
        }

        public PanelItem GetDefaultPanel() {
            return SolutionManager.Instance.ActiveProject.CreateDefaultPanel();
        }

        /// <summary>
        /// Returns a PanelItem built by the active project's text-field factory.
        /// </summary>
        public PanelItem GetDefaultTextField() {
            return SolutionManager.Instance.ActiveProject.CreateDefaultTextField();
        }

        /// <summary>
        /// Both out values stay null when the entry or its system project is missing. Otherwise
        /// both key collections come from the system activity of the system project's DataManager.
        /// </summary>
        public void GetDefaultKeysInfo(
            ProntoType prontoType, out Collection<HardKey> hardKeys, out Collection<FirmKey> firmKeys) {
            hardKeys = null;
            firmKeys = null;

            ProjectMetadata projectMetaData = GetProjectMetaData(prontoType);
            Log.Assert(projectMetaData != null,
                "ProjectMetaData should already exist for pronto type " + prontoType);
            if (projectMetaData == null || projectMetaData.SystemProject == null) {
                return;
            }
            Project systemProject = GetSystemProject(prontoType);
            if (systemProject == null) {
                return;
            }
            hardKeys = systemProject.DataManager.GetSystemActivity().GetHardKeys();
            firmKeys = systemProject.DataManager.GetSystemActivity().GetFirmKeys();
        }

        /// <summary>
        /// Returns null when the system project or its special-pages activity is missing.
        /// </summary>
        public OverlayPage GetDefaultOverlayPage(ProntoType prontoType) {
            Project systemProject = null;
            SpecialPagesActivity specialPagesActivity = null;
            systemProject = GetSystemProject(prontoType);
            if (systemProject != null) {
                specialPagesActivity = systemProject.GetSpecialPagesActivity();
                if (specialPagesActivity != null) {
                    return specialPagesActivity.GetOverlayPage();
                }
            }
            return null;
        }

        /// <summary>
        /// Same null rules as the overlay page, returning the more-keys page instead.
        /// </summary>
        public Page GetDefaultMoreKeysPage(ProntoType prontoType) {
            Project systemProject = null;
            SpecialPagesActivity specialPagesActivity = null;
            systemProject = GetSystemProject(prontoType);
            if (systemProject != null) {
                specialPagesActivity = systemProject.GetSpecialPagesActivity();
                if (specialPagesActivity != null) {
                    return specialPagesActivity.GetMoreKeysPage();
                }
            }
            return null;
        }

        /// <summary>
        /// True when either TSU9800 or TSW9500 is among the preferred types.
        /// </summary>
        public bool IsEthernetSupportedInEditor() {
            Collection<ProntoType> supportedProntoTypes = UserPreferences.Instance.GetSupportedProntoTypes();
            return (supportedProntoTypes.Contains(ProntoType.TSU9800) ||
                supportedProntoTypes.Contains(ProntoType.TSW9500));
        }
    }
}
