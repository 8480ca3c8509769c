/*
  This is the main class which handles all aspects of operations on the Project.
Primarily
1) Load Project .xcf file - by open ==> to Edit
2) New project - to Edit
3) Some util methods , to find active pages etc..

Private classes:
  ProjectMetaData - This class represents the system project and corresponding hardkey info */

using System;
using System.IO;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.XmlParser;
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor
{
  #region IpConfiguration

  /// <summary>
  /// This enum defines the two Configurations DHCP and Fixed IP for Ethernet Connection
  /// </summary>
  public enum EthernetIPConfiguration
  {
    FixedIP,
    DHCP
  }

  /// <summary>
  /// This enum defines the two Configurations DHCP and Fixed IP for WIFI Connection
  /// </summary>
  public enum WifiIPConfiguration
  {
    FixedIP,
    DHCP
  }

  #endregion IpConfiguration

  public sealed class ProjectManager
  {
    #region Fields

    private static ProjectManager projectManager = null;
    private Project activeProject = null;
    private Collection<ProjectMetadata> projectMetadataCollection = null;
    private ProntoType defaultProntoType = ProntoType.Unknown;
    private bool forceSaveAs = false;  // If RC9001 XCF opened as TSU9600 then save only as in TSU9600

    #endregion Fields

    #region Constructor

    /// <summary>
    /// One metadata entry is created up front for each supported type. Their projects and layouts
    /// are filled in lazily by the getters.
    /// </summary>
    private ProjectManager()
    {
      projectMetadataCollection = new Collection<ProjectMetadata>();

      Collection<ProntoType> supportedTypeCollection = UserPreferences.Instance.GetSupportedProntoTypes();
      if (supportedTypeCollection != null)
      {
        ProjectMetadata projectMetaData = null;
        for (int index = 0; index < supportedTypeCollection.Count; index++)
        {
          projectMetaData = new ProjectMetadata(supportedTypeCollection[index]);
          projectMetadataCollection.Add(projectMetaData);
        }
      }
    }
    #endregion Constructor

    #region Public Properties

    /// <summary>
    /// Handle to single instance of ProjectManager class
    /// </summary>
    public static ProjectManager Instance
    {
      get
      {
        // Created on first access, which also reads the supported types from UserPreferences.
        if (projectManager == null)
        {
          projectManager = new ProjectManager();
        }
        return projectManager;
      }
    }
    /// <summary>
    /// The active project
    /// </summary>
    public Project ActiveProject
    {
      get { return activeProject; }
      set { activeProject = value; }
    }

    /// <summary>
    /// Gets/sets the Default Pronto type.
    /// </summary>
    public ProntoType DefaultProntoType
    {
      get { return this.defaultProntoType; }
      set { this.defaultProntoType = value; }
    }

    /// <summary>
    /// Returns/sets true if RC9001 saved as TSU9600.
    /// </summary>
    public bool ForceSaveAs
    {
      get { return this.forceSaveAs; }
      set { this.forceSaveAs = value; }
    }
    #endregion Public Properties

    #region Private Methods

    // Gets the mapped data for the given pronto type
    private ProjectMetadata GetProjectMetaData(ProntoType prontoType)
    {
      ProjectMetadata projectMetaData = null;
      for (int index = 0; index < projectMetadataCollection.Count; index++)
      {
        projectMetaData = projectMetadataCollection[index];
        if (projectMetaData.ProntoType == prontoType)
          return projectMetaData;
      }
      return null;
    }
    /// <summary>
    /// This function loads the system project of the given type.
    /// </summary>
    private bool LoadSystemProject(string filePath, ref ProjectMetadata projectMetadata)
    {
      // System projects load silently and without database sync.
      projectMetadata.SystemProject = LoadProject(filePath, false, false);
      if (projectMetadata.SystemProject == null)
      {
        MessageBox.Show(Program.RM.GetString("LoadSystemProjectMessage"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return false;
      }

      // The system project must be loaded before the hard-key info, and either failure reports the
      // same message.
      if (!LoadHardKeyInfo(ref projectMetadata))
      {
        MessageBox.Show(Program.RM.GetString("LoadSystemProjectMessage"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return false;
      }
      return true;
    }
    /// <summary>
    /// This function loads Hardkey info
    /// </summary>
    /// <param name="projectMetadata"></param>
    private bool LoadHardKeyInfo(ref ProjectManager.ProjectMetadata projectMetadata)
    {
      XmlParserHardButtonsConfig xmlParserHardButtonsConfig = new XmlParserHardButtonsConfig();

      // The layout is read from Project.TempFolderPath with the same file name for every model. It
      // is read right after the system project is opened, so whatever file is in the temp folder
      // at that moment is the one used.
      string hardButtonsConfig = Project.TempFolderPath + "//HardButtonsConfig.xml";
      HardButtonConfiguration hardButtonConfig = null;
      bool ret = xmlParserHardButtonsConfig.Load(hardButtonsConfig, out hardButtonConfig);
      projectMetadata.HardButtonsInfo = hardButtonConfig;
      return ret;
    }

    /// <summary>
    /// This function loads the QSW template project of the given type.
    /// </summary>
    /// <param name="prontoType"></param>
    /// <param name="projectMetadata"></param>
    private bool LoadDefaultProject(ProntoType prontoType, ref ProjectMetadata projectMetadata)
    {
      string projectsPath;
      AppConfiguration.GetValue("QSW Template Projects Path", out projectsPath);
      if (projectsPath == null)
        return false;

      // Template path layout, for example for TSU9600: <templates path>\<folder for the type>\QSW
      // Template TSU9600.xcf. The file name uses the enum name, not GetStringFromProntoType.
      string singleProjectsPath = Path.Combine(projectsPath, Project.GetStringFromProntoType(prontoType));
      if (Directory.Exists(singleProjectsPath))
      {
        string prptProject = Path.Combine(singleProjectsPath, "QSW Template " + prontoType.ToString() + ".xcf");
        if (prptProject != string.Empty)
        {
          projectMetadata.DefaultProject = LoadProject(prptProject, false, false);
        }
      }
      return false;
    }

    /// <summary>
    /// This function load project and returns a projct of the corresponding project type.
    /// This function is used to loaded the complete project or the system/admin project.
    /// </summary>
    /// <param name="filePath">contains the project file path of the project to be loaded.
    /// </param>
    /// <param name="showProgressDialog">specifies if progress dialog needs to be displayed or not.
    /// </param>
    /// <param name="doDatabaseSync">does database synchronization
    /// </param>
    /// <returns>Loaded project.
    /// </returns>
    private Project LoadProject(string filePath, bool showProgressDialog, bool doDatabaseSync)
    {
      // Every load clears ForceSaveAs first. Loading a system or template project goes through
      // here too, so any later load resets the flag that an earlier Open may have set.
      ForceSaveAs = false;
      if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
        return null;

      ConfigFileMetadata configFileMetadata = Project.ReadConfigFileMetadata(filePath);
      bool majorVersionSupported;
      bool minorVersionSupported;
      // An unsupported major version always rejects the file. An unsupported minor version only
      // warns, and the user may choose to continue.
      XmlParserFactory.IsSupportedXmlVersion(configFileMetadata.XmlMajorVersion, configFileMetadata.XmlMinorVersion, out majorVersionSupported, out minorVersionSupported);
      if (! majorVersionSupported)
      {
        MessageBox.Show(Program.RM.GetString("UnSupportedXCFLoadMessage"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return null;
      }
      if (! minorVersionSupported)
      {
        if (MessageBox.Show(Program.RM.GetString("UnSupportedXCFMinorVersionLoadMessage"), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
        {
          return null;
        }
      }
      ProntoType prontoType = configFileMetadata.ProntoType;

      // A model missing from the user's supported list is opened as its mapped equivalent.
      // ForceSaveAs records that the file must then be saved as the mapped model.
      if (!IsProntoTypeSupportedForOpen(prontoType))
      {
        prontoType = GetEquivalentSupportedProntoType(prontoType);
        ForceSaveAs = true;
      }
      // The project is built for the possibly remapped type, while the XML version still comes
      // from the file's own metadata.
      Project project = ProjectFactory.CreateEmptyProject(prontoType, configFileMetadata.XmlMajorVersion, configFileMetadata.XmlMinorVersion);
      if (project == null)
      {
        MessageBox.Show(Program.RM.GetString("UnSupportedXCFLoadMessage"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return null;
      }

      if (!project.Open(filePath, configFileMetadata, showProgressDialog, doDatabaseSync))
      {
        // A project that failed to open is closed here so the caller never receives a half-opened
        // project.
        project.Close();
        return null;
      }

      return project;
    }

    private bool IsProntoTypeSupportedForOpen(ProntoType prontoType)
    {
      Collection<ProntoType> supportedTypeCollection = UserPreferences.Instance.GetSupportedProntoTypes();
      return supportedTypeCollection.Contains(prontoType);
    }

    /// <summary>
    /// Only called for types that are not supported. RC9001 maps to TSU9600, and the
    /// TSU9300/9400/9600/9800 models map to RC9001. Any other type falls back to the first
    /// supported type, or to Unknown when the list is empty. The result is not checked against the
    /// supported list.
    /// </summary>
    private ProntoType GetEquivalentSupportedProntoType(ProntoType prontoType)
    {
      switch (prontoType)
      {
        // "RC9001" is not supported but TSU9600 is supported as of now.
        case ProntoType.RC9001:
          return ProntoType.TSU9600;

        // These types are mapped to RC9001.
        case ProntoType.TSU9300:
        case ProntoType.TSU9400:
        case ProntoType.TSU9600:
        case ProntoType.TSU9800:
          return ProntoType.RC9001;
      }

      Collection<ProntoType> supportedTypeCollection = UserPreferences.Instance.GetSupportedProntoTypes();
      if (supportedTypeCollection.Count > 0)
        return supportedTypeCollection[0]; // return the 1st supported type.

      return ProntoType.Unknown;  // return default
    }
    #endregion Private Methods

    #region Public Methods

    /// <summary>
    /// Opens a existing project (pronto project file)
    /// </summary>
    /// <param name="filePath">File path of the pronto project file
    /// </param>
    /// <returns>true on success, false on failure
    /// </returns>
    public bool Open(string filePath, bool showDialog, out Project project)
    {
      // Opening for edit shows progress only if asked and always synchronises with the database.
      project = LoadProject(filePath, showDialog, true);
      if (project == null)
        return false;

      // This requires the hard-key layout for the project's type and may trigger a system-data
      // load. If it fails, the loaded project is still handed back through project, but
      // ActiveProject keeps its previous value.
      bool forceSaveAsOnOpen = ForceSaveAs;
      HardButtonConfiguration hardButtonsInfo = ProjectManager.Instance.GetHardButtonInfo(project.ProntoType);
      ForceSaveAs = forceSaveAsOnOpen;
      if (hardButtonsInfo == null)
        return false;

      ActiveProject = project;

      return true;
    }
    /// <summary>
    /// For Project.New
    /// </summary>
    public bool New(ProntoType prontoType, out Project project)
    {
      if (prontoType == ProntoType.Unknown)
      {
        project = null;
        return false;
      }

      // The requested type becomes the default before anything else can fail, so it stays changed
      // even when New returns false.
      DefaultProntoType = prontoType;

      project = ProjectFactory.CreateProject(this.DefaultProntoType);
      if (project == null)
      {
        return false;
      }

      Project systemProject = this.GetSystemProject(this.DefaultProntoType);
      if (systemProject == null)
      {
        project = null;
        return false;
      }

      // The new project is seeded from the system project's DataManager, which is why the system
      // project must exist first.
      if (!project.New(systemProject.DataManager))
      {
        project.Close();
        project = null;
        return false;
      }

      ActiveProject = project;

      return true;
    }

    /// <summary>
    /// New project with the data from qsw project
    /// </summary>
    /// <param name="qswProject"></param>
    /// <returns></returns>
    public bool NewWithQuickStartWizard(Project qswProject)
    {
      this.ActiveProject = qswProject;
      // The database is synchronised before the project's fields are set, on the project that has
      // just become active.
      this.ActiveProject.DbSyncManager.SyncDatabaseAndProject(false, false);
      this.ActiveProject.FileName = qswProject.FileName;
      this.ActiveProject.IsSaveAs = true;
      DefaultProntoType = this.ActiveProject.ProntoType;
      // This persists the type so the parameterless LoadSystemData starts from it next time.
      AppConfiguration.SetValue("Default ProntoType", DefaultProntoType.ToString());
      return true;
    }

    /// <summary>
    /// Merges the data in the project by opening the another XCF.
    /// </summary>
    /// <param name="filePath">File path of the pronto project file</param>
    /// <returns>true if successfully loaded, false in case of failure
    /// </returns>
    public bool Merge(string filePath, out Project project)
    {
      // A merge source is loaded with a progress dialog and without database sync. It is never
      // made the active project.
      project = LoadProject(filePath, true, false);
      if (project == null)
      {
        return false;
      }

      return true;
    }
    #endregion Public Methods

    #region Manager Functions

    /// <summary>
    /// Gets the system(admin xcf) project from the respective cache used when the 
    /// corresponding project is closed.
    /// </summary>
    /// <returns></returns>
    public bool LoadSystemData(ProntoType prontoType)
    {
      if (prontoType == ProntoType.Unknown)
      {
        return false;
      }

      ProjectMetadata projectMetadata = GetProjectMetaData(prontoType);
      // A cached system project short-circuits the search, so each model's system project is read
      // at most once while it stays cached.
      if ((null != projectMetadata) && (null != projectMetadata.SystemProject))
        return true;

      // Side effect: asking for a model's system data also makes that model the default type.
      if (null == projectMetadata)
      {
        projectMetadata = new ProjectMetadata(prontoType);
        projectMetadataCollection.Add(projectMetadata);
      }
      DefaultProntoType = prontoType;
      string configurationPath;
      AppConfiguration.GetValue("SystemProjectFolder Path", out configurationPath);
      if (Directory.Exists(configurationPath))
      {
        // Only *.cfg files in the configured folder are scanned. The first one whose metadata
        // names the requested type is loaded, and any other match is ignored.
        string[] xcfFiles = Directory.GetFiles(configurationPath, "*.cfg");
        foreach (string xcfFile in xcfFiles)
        {
          ConfigFileMetadata configFileMetadata = Project.ReadConfigFileMetadata(xcfFile);
          if (configFileMetadata.ProntoType == prontoType)
          {
            return LoadSystemProject(xcfFile, ref projectMetadata);
          }
        }
      }
      return false;
    }

    // Loads the system data for the configured default pronto type
    public bool LoadSystemData()
    {
      string defaultProntoType;
      AppConfiguration.GetValue("Default ProntoType", out defaultProntoType);
      // The type comes from the "Default ProntoType" setting, which NewWithQuickStartWizard
      // writes.
      return LoadSystemData(Project.GetProntoTypeFromString(defaultProntoType));
    }

    /// <summary>
    /// Gets the system project corresponding to the current project type
    /// </summary>
    /// <returns></returns>
    public Project GetSystemProject(ProntoType prontoType)
    {
      if (prontoType == ProntoType.Unknown)
      {
        return null;
      }

      ProjectMetadata projectMetadata = GetProjectMetaData(prontoType);
      // Types outside the supported list get an entry on first request, so the collection can grow
      // beyond what the constructor created.
      if (null == projectMetadata)
      {
        projectMetadata = new ProjectMetadata(prontoType);
        projectMetadataCollection.Add(projectMetadata);
      }


      if (null == projectMetadata.SystemProject)
      {
        LoadSystemData(prontoType);
      }
      return projectMetadata.SystemProject;
    }

    public HardButtonConfiguration GetHardButtonInfo(ProntoType prontoType)
    {
      if (prontoType == ProntoType.Unknown)
      {
        return null;
      }

      ProjectMetadata projectMetadata = GetProjectMetaData(prontoType);
      if (null == projectMetadata)
      {
        projectMetadata = new ProjectMetadata(prontoType);
        projectMetadataCollection.Add(projectMetadata);
      }

      if (null == projectMetadata.HardButtonsInfo)
      {
        LoadSystemData(prontoType);
      }
      return projectMetadata.HardButtonsInfo;
    }

    /// <summary>
    /// Gets the default QuickStartWizard project corresponding to the current project type
    /// </summary>
    /// <returns></returns>
    public Project GetDefaultProject(ProntoType prontoType)
    {
      if (prontoType == ProntoType.Unknown)
      {
        return null;
      }

      ProjectMetadata projectMetadata = GetProjectMetaData(prontoType);
      if (null == projectMetadata)
      {
        projectMetadata = new ProjectMetadata(prontoType);
        projectMetadataCollection.Add(projectMetadata);
      }

      if (null == projectMetadata.DefaultProject)
      {
        // The template is only loaded while DefaultProject is still null, so a loaded template is
        // reused for later calls.
        LoadDefaultProject(prontoType, ref projectMetadata);
      }
      return projectMetadata.DefaultProject;
    }

    /// <summary>
    /// method to return SystemProject for default pronotype
    /// </summary>
    public SystemActivity GetDefaultSystemActivity()
    {
      Project project = null;
      // The active project's type is used when one exists; DefaultProntoType is used only when
      // nothing is open. The same rule holds in the other GetDefault...Activity methods.
      if (activeProject != null)
      {
        project = GetSystemProject(ActiveProject.ProntoType);
      }
      else
      {
        project = GetSystemProject(DefaultProntoType);
      }
      if (project != null)
      {
        return project.GetSystemActivity();
      }

      return null;
    }
    /// <summary>
    /// method to return MacroActivity for default pronotype
    /// </summary>
    public MacroActivity GetDefaultMacroActivity()
    {
      Project project = null;
      if (activeProject != null)
      {
        project = GetSystemProject(ActiveProject.ProntoType);
      }
      else
      {
        project = GetSystemProject(DefaultProntoType);
      }
      if (project != null)
      {
        return project.GetReusableMacrosActivity();
      }
      return null;
    }

    /// <summary>
    /// Method to get the Default Home activity
    /// </summary>
    /// <returns>Default Home Activity</returns>
    public HomeActivity GetDefaultHomeActivity()
    {
      Project project = null;
      if (activeProject != null)
      {
        project = GetSystemProject(ActiveProject.ProntoType);
      }
      else
      {
        project = GetSystemProject(DefaultProntoType);
      }
      if (project != null)
      {
        return project.GetHomeActivity();
      }
      return null;
    }

    /// <summary>
    /// method to return Escient Activity for default pronotype
    /// </summary>
    public EscientServerActivity GetDefaultEscientActivity()
    {
      Project project = null;
      if (activeProject != null)
      {
        project = GetSystemProject(ActiveProject.ProntoType);
      }
      else
      {
        project = GetSystemProject(DefaultProntoType);
      }
      if (project != null)
      {
        return project.GetEscientServerActivity();
      }
      return null;
    }

    /// <summary>
    /// method to return Lutron Lighting Activity for default pronotype
    /// </summary>
    public LutronLightingActivity GetDefaultLutronLightingActivity()
    {
      Project project = null;
      if (activeProject != null)
      {
        project = GetSystemProject(ActiveProject.ProntoType);
      }
      else
      {
        project = GetSystemProject(this.DefaultProntoType);
      }
      if (project != null)
      {
        return project.GetLutronLightingActivity();
      }
      return null;
    }

    /// <summary>
    /// method to return Server Activity for default pronotype
    /// </summary>
    public IMergeServerActivity GetDefaultIMergeServerActivity()
    {
      Project project = null;
      if (activeProject != null)
      {
        project = GetSystemProject(ActiveProject.ProntoType);
      }
      else
      {
        project = GetSystemProject(DefaultProntoType);
      }
      if (project != null)
      {
        return project.GetIMergeServerActivity();
      }
      return null;
    }

    /// <summary>
    /// method to return Windows Media Center Activity for default pronotype
    /// </summary>
    public WindowsMediaCenterActivity GetDefaultWindowsMediaCenterActivity()
    {
      Project project = null;
      if (activeProject != null)
      {
        project = GetSystemProject(ActiveProject.ProntoType);
      }
      else
      {
        project = GetSystemProject(DefaultProntoType);
      }
      if (project != null)
      {
        return project.GetWindowsMediaCenterActivity();
      }
      return null;
    }

    /// <summary>
    /// Gets a copy of the SystemItem of the specified type from the SystemActivity of the system project
    /// </summary>
    /// <param name="sysItemType">The SystemItemType of the SystemItem to be returned</param>
    public SystemItem GetSystemItem(SystemItemType sysItemType)
    {
      SystemItem sysItem = null;
      SystemActivity sysActivity = GetDefaultSystemActivity();
      if (sysActivity != null)
      {
        // Only page 0 is searched, and the first SystemItem of the requested type wins.
        Page page = sysActivity.GetPage(0); // The SystemItems are on the first page of the SystemActivity
        if (page != null)
        {
          Collection<Item> items = page.GetItems();
          SystemItem systemItem;
          foreach (Item item in items)
          {
            systemItem = item as SystemItem;
            if (systemItem != null && systemItem.Type == sysItemType)
            {
              // The copy belongs to the active project's DataManager, so an active project must be
              // set before calling this.
              sysItem = systemItem.CreateCopy(this.activeProject.DataManager) as SystemItem;
              break;
            }
          }
        }
      }

      return sysItem;
    }

    /// <summary>
    /// Gets a copy of a button item specified in the database.
    /// </summary>
    /// <returns></returns>
    public ButtonItem GetDefaultButton()
    {
      // Requires an active project; the same holds for the panel and text-field defaults below.
      return this.activeProject.CreateDefaultButton();
    }

    public PanelItem GetDefaultPanel()
    {
      return this.activeProject.CreateDefaultPanel();
    }

    public PanelItem GetDefaultTextField()
    {
      return this.activeProject.CreateDefaultTextField();
    }

    /// <summary>
    /// Gets the Default Hardkey info - from the system(admin xcf) project
    /// </summary>
    public void GetDefaultKeysInfo(out Collection<HardKey> hardKeys, out Collection<FirmKey> firmKeys)
    {
      hardKeys = null;
      firmKeys = null;
      ProjectMetadata projectMetadata = GetProjectMetaData(DefaultProntoType);
      // Keys are returned only if the default type's system project is already cached. This method
      // never triggers a load, and both outputs stay null otherwise.
      if (null == projectMetadata || null == projectMetadata.SystemProject)
        return;

      Project systemProject = GetSystemProject(DefaultProntoType);
      if (systemProject == null)
        return;

      hardKeys = systemProject.DataManager.GetSystemActivity().GetHardKeys();
      firmKeys = systemProject.DataManager.GetSystemActivity().GetFirmKeys();
    }

    /// <summary>
    /// Checks if ethernet is supported for the given prontoType or not.
    /// </summary>
    /// <param name="prontoType"></param>
    /// <returns></returns>
    public bool IsEthernetSupported(ProntoType prontoType)
    {
      // Only TSU9800 reports Ethernet; every other type, including Unknown, reports false.
      switch (prontoType)
      {
        case ProntoType.TSU9800:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Checks if ethernet is supported in the editor or not.
    /// </summary>
    /// <returns></returns>
    public bool IsEthernetSupportedInEditor()
    {
      Collection<ProntoType> supportedTypes = UserPreferences.Instance.GetSupportedProntoTypes();
      // Ethernet is offered in the editor exactly when TSU9800 is among the user's supported
      // types.
      return supportedTypes.Contains(ProntoType.TSU9800);
    }

    #endregion Manager Functions

    #region ProjectMetaData
    private class ProjectMetadata
    {
      #region Fields
      // Fields
      private ProntoType prontoType;    // This Project's XCF pronto type
      private Project systemProject = null; // The Admin/Config Xcf pointer - for editing macros will need it for now 
      private Project defaultProject = null; // The Admin/Config Xcf pointer - will be used in QSW
      private HardButtonConfiguration hardButtonInfo;
      #endregion Fields
      #region ctor
      public ProjectMetadata(ProntoType prontoType)
      {
        this.prontoType = prontoType;
        this.systemProject = null;
        this.defaultProject = null;
        this.hardButtonInfo = null;
      }
      #endregion ctor
      #region Public properties
      /// <summary>
      /// The system project
      /// </summary>
      public Project SystemProject
      {
        get { return systemProject; }
        set
        {
          // Replacing the system project closes the one held before, so callers must not keep
          // using an old reference after it is replaced.
          if (systemProject != null)
          {
            systemProject.Close();
          }
          systemProject = value;
        }
      }
      /// <summary>
      /// The default project
      /// </summary>
      public Project DefaultProject
      {
        get { return defaultProject; }
        set
        {
          // Unlike SystemProject, a replaced default project is not closed here.
          defaultProject = value;
        }
      }

      public ProntoType ProntoType
      {
        get { return prontoType; }
      }

      public HardButtonConfiguration HardButtonsInfo
      {
        get { return this.hardButtonInfo; }
        set { this.hardButtonInfo = value; }
      }
      #endregion Public properties
    }
    #endregion ProjectMetaData
  }

}
