/*
 * Holds one remote-control configuration in the editor and runs its long operations: loading and
 * saving the zipped .xcf file, sending a generated binary to a connected device, building a
 * Pack-and-Go executable on top of an installer, and starting the simulator. Each public operation
 * fills a ProjectWorkerArgs, runs ProjectWorker_DoWork on a BackgroundWorker while a modal
 * ProgressDialog or a DoEvents loop waits, then reads the shared operationStatus field that the
 * worker set. Progress from the zip code, the XML parser, the binary writer and the comm library
 * flows through ProjectOperationProgress, which scales each sub-step into one 0–100 range using
 * the projectOperation and projectSubOperation fields. Every one of these operations empties and
 * recreates the static temp folder before it starts. The project also tracks whether its command
 * history still matches what was last downloaded, raising ProjectControlPanelSyncStateChanged when
 * that changes.
 */
namespace Zentevik.Pronto.Editor
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Text;
    using Zentevik.Pronto.Common;
    using Zentevik.Pronto.Editor.BinaryTranslate;
    using Zentevik.Pronto.Editor.Communication;
    using Zentevik.Pronto.Editor.Dialogs;
    using Zentevik.Pronto.Editor.Framework;
    using Zentevik.Pronto.Editor.XmlParser;
    using System.Drawing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.ServiceProcess;
    using System.Windows.Forms;

    /// <summary>
    /// Derives from Element so a project can sit in the solution tree; the element-level copy and
    /// link overrides at the end do nothing, and whole-project copies go through the parameterless
    /// CreateCopy instead.
    /// </summary>
    public class Project : Element
    {
        /// <summary>
        /// Carries the inputs of one background operation into ProjectWorker_DoWork, which switches
        /// on operation and reads only what that case needs: path and metadata for load and save,
        /// just configFileMetadata.ProntoType for download and the simulator.
        /// </summary>
        public class ProjectWorkerArgs
        {
            public string filePath;
            /// <summary>
            /// Passed by ref into DoLoad, so the loader reads and can replace the value held in
            /// this args object.
            /// </summary>
            public ConfigFileMetadata configFileMetadata;
            public ProjectOperation operation;
            /// <summary>
            /// Read only by the load case; the other operations leave it false.
            /// </summary>
            public bool doDatabaseSync;

            public ProjectWorkerArgs()
            {
                filePath = null;
            }
        }

        /// <summary>
        /// Extra inputs for the Pack-and-Go build; DoWork casts the args back to this type for that
        /// case only, so PackAndGo must create this subclass and not the base type.
        /// </summary>
        public class PackAndGoWorkerArgs : ProjectWorkerArgs
        {
            public string installer;
            /// <summary>
            /// Both installer and comments are written into the package as one byte per character,
            /// each followed by its Int32 length.
            /// </summary>
            public string comments;

            public PackAndGoWorkerArgs()
            {
            }
        }

        // Naming scheme for projects
        protected static ulong fileCounter = 1;
        /// <summary>
        /// Backing delegate for ProntoTypeChanged; the explicit add and remove accessors combine
        /// into it, and it is invoked only from OnProntoTypeChanged while notify is set.
        /// </summary>
        private EventHandler<ProjectProntoTypeChangeEventArgs> prontoTypeChanged;
        private EventHandler<ProjectAttributeChangeEventArgs> projectAttributeChanged;
        /// <summary>
        /// Re-raised from the command manager's CommandManagerModified with a fresh args object
        /// carrying the same modified status.
        /// </summary>
        public event EventHandler<DocumentChangeEventArgs> ProjectModified;
        /// <summary>
        /// Raised by the RecentChangesDownloadedToControlPanel setter, and only when that value
        /// actually flips.
        /// </summary>
        public event EventHandler ProjectControlPanelSyncStateChanged;
        /// <summary>
        /// Receives the already scaled overall percentage from ProjectOperationProgress, in
        /// addition to the BackgroundWorker report that drives the dialog.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> ProjectOperationProgressChanged;
        public event EventHandler<ProjectProntoTypeChangeEventArgs> ProntoTypeChanged
        {
            add
            {
                this.prontoTypeChanged = (EventHandler<ProjectProntoTypeChangeEventArgs>)Delegate.Combine(this.prontoTypeChanged, value);
            }
            remove
            {
                this.prontoTypeChanged = (EventHandler<ProjectProntoTypeChangeEventArgs>)Delegate.Remove(this.prontoTypeChanged, value);
            }
        }
        /// <summary>
        /// Raising is gated on notify; a subclass that clears notify silences this and
        /// OnProjectAttributeChanged until one of the Notify overloads sets it back to true.
        /// </summary>
        protected virtual void OnProntoTypeChanged(object Sender, ProjectProntoTypeChangeEventArgs e)
        {
            if (notify)
            {
                if (this.prontoTypeChanged != null) prontoTypeChanged(Sender, e);
            }
        }
        public event EventHandler<ProjectAttributeChangeEventArgs> ProjectAttributeChanged
        {
            add
            {
                this.projectAttributeChanged = (EventHandler<ProjectAttributeChangeEventArgs>)Delegate.Combine(this.projectAttributeChanged, value);
            }
            remove
            {
                this.projectAttributeChanged = (EventHandler<ProjectAttributeChangeEventArgs>)Delegate.Remove(this.projectAttributeChanged, value);
            }
        }
        /// <summary>
        /// Reached from the Name setter with the Name flag and from
        /// Notify(ProjectAttributeChangeEventArgs); the same notify gate applies.
        /// </summary>
        protected virtual void OnProjectAttributeChanged(object sender, ProjectAttributeChangeEventArgs e)
        {
            if (notify)
            {
                if (projectAttributeChanged != null) projectAttributeChanged(sender, e);
            }
        }
        /// <summary>
        /// Load and save split their progress bar between zip work and XML work by these shares,
        /// which add up to 100: load unzips first (0–80) then parses XML (80–100), save writes XML
        /// first (0–20) then zips (20–100).
        /// </summary>
        protected static readonly int ZipPercentage = 80;
        protected static readonly int XMLPercentage = 20;

        private static readonly int[] MCA_MINIMUM_VERSION = new int[3] { 7, 1, 11 };
        /// <summary>
        /// The simulator this editor started last. Under Mono a managed program is not found by its
        /// name, so it is ended by this handle when another starts and when the editor closes.
        /// </summary>
        internal static Process Simulator;

        /// <summary>
        /// filePath and fileName are normally written together through FilePath; Open and Close
        /// write the fields directly.
        /// </summary>
        protected string filePath;
        protected string fileName;
        /// <summary>
        /// Written on the worker thread in ProjectWorker_DoWork and read by the calling method once
        /// the worker has finished; it is the only success signal the public operations return.
        /// </summary>
        protected bool operationStatus; //status of project operations eg. Load, Save etc
        /// <summary>
        /// Also selects the progress scaling in ProjectOperationProgress, so it must name the
        /// running operation before any progress is reported.
        /// </summary>
        protected ProjectOperation projectOperation = ProjectOperation.Idle; // enum for current project operation
        /// <summary>
        /// Starts true for new projects; the path constructor clears it so Load reads the file on
        /// first use, and Open sets it again after a successful load.
        /// </summary>
        protected bool loaded = true; //tells if project is loaded in memory
        /// <summary>
        /// Names the step of the current operation that is reporting progress; each Do method sets
        /// it just before hooking up that step's progress source.
        /// </summary>
        protected ProjectSubOperation projectSubOperation;
        protected DataManager dataManager;
        protected ProgressDialog progressDialog;
        protected BackgroundWorker projectWorker;
        protected CommandManager commandManager;
        protected DatabaseSyncManager dbSyncManager;
        protected bool saveAs;
        /// <summary>
        /// Set by the download, Pack-and-Go and simulator steps when the binary writer reported
        /// skipped items (a fail count above zero); Download and PackAndGo then show MessageLog.txt
        /// from the temp folder.
        /// </summary>
        protected bool errorInDownload;
        protected int xmlMajorVersion;
        protected int xmlMinorVersion;
        protected bool recentChangesDownloaded;
        /// <summary>
        /// Executed-command count recorded at the last successful download; it starts at -1 until
        /// the first download records a real count.
        /// </summary>
        protected int commandManagerSyncIndex;
        /// <summary>
        /// Matters only for projects whose control-panel settings inherit from the solution; the
        /// download setter clears it again.
        /// </summary>
        protected bool solutionSettingsChangedSincelastDownload;
        /// <summary>
        /// Empty until TempImageConvPath first picks a unique folder; the same field is used as the
        /// lock object for that choice.
        /// </summary>
        protected string tempImagePath = "";
        protected bool notify = true;
        /// <summary>
        /// True only when Download itself stopped the ShellHWDetection service, so that only a
        /// service this editor stopped gets started again.
        /// </summary>
        bool shellHardwareDetectionStopped = false;

        /// <summary>
        /// Windows API that expands a short (8.3) path into its long form in the given buffer; Open
        /// runs paths through it before storing them.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetLongPathName(
            [MarshalAs(UnmanagedType.LPTStr)] string path,
            [MarshalAs(UnmanagedType.LPTStr)] StringBuilder longPath,
            int longPathLength);

        /// <summary>
        /// Builds an empty, loaded project: the managers are created, the versions stored, and the
        /// sync state evaluated once, which with the sync index at -1 leaves the project marked as
        /// not downloaded.
        /// </summary>
        public Project(ProntoType type, int xmlMajorVersion, int xmlMinorVersion)
            : base(null, 0)
        {
            //construct managaer objects
            dataManager = new DataManager(); //should be constructed before configBinaryWriter
            // The data manager must already exist here, because the ProntoType setter writes into
            // it and does nothing when it is null.
            this.ProntoType = type;

            commandManager = new CommandManager(50);
            // These two handlers make edits re-raise ProjectModified and re-check whether the
            // project still matches the last download.
            commandManager.CommandManagerModified += commandManager_CommandManagerModified;
            commandManager.ExecutedCommandCountChanged += commandManager_ExecutedCommandCountChanged;
            commandManagerSyncIndex = -1;

            // construct database Sync manager object
            dbSyncManager = new DatabaseSyncManager(this);

            // construct other data objects
            saveAs = false;
            this.XmlMajorVersion = xmlMajorVersion;
            this.XmlMinorVersion = xmlMinorVersion;

            CheckAndSetProjectSyncState();
        }

        /// <summary>
        /// Describes a project whose file has not been read yet: FilePath sets both path and name,
        /// and Loaded false makes Load open the file on demand and makes the sync check and DoSave
        /// treat the project as unread.
        /// </summary>
        public Project(ProntoType type, int xmlMajorVersion, int xmlMinorVersion, string filePath)
            : this(type, xmlMajorVersion, xmlMinorVersion)
        {
            FilePath = filePath;
            Loaded = false;
        }

        /// <summary>
        /// Looked up on every access from the current ProntoType, so it follows type changes
        /// without being cached.
        /// </summary>
        public IDeviceSpecs DeviceSpecs
        {
            get
            {
                return DeviceSpecManager.GetDeviceSpecs(ProntoType);
            }
        }

        public ProntoType ProntoType
        {
            get
            {
                // The type lives in the data manager; while none is set the project reports
                // Unknown and silently ignores assignments.
                if (DataManager == null)
                    return Zentevik.Pronto.Editor.ProntoType.Unknown;
                else
                    return DataManager.ProntoType;
            }
            set
            {
                if (DataManager != null)
                    DataManager.ProntoType = value;
            }
        }

        public bool Modified
        {
            get
            {
                // The modified state comes from the command manager, so the NotifySaved call in
                // Save is what clears it.
                return CommandManager.Modified;
            }
        }

        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        public string FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                filePath = value;
                // Keeping FileName in step means Name, which strips the extension from FileName,
                // follows the path; for example "C:\x\Home.xcf" gives FileName "Home.xcf" and Name
                // "Home".
                FileName = Path.GetFileName(filePath);
            }
        }

        public virtual int XmlMajorVersion
        {
            get
            {
                return xmlMajorVersion;
            }
            protected set
            {
                xmlMajorVersion = value;
            }
        }

        public virtual int XmlMinorVersion
        {
            get
            {
                return xmlMinorVersion;
            }
            protected set
            {
                xmlMinorVersion = value;
            }
        }

        public DataManager DataManager
        {
            get
            {
                return dataManager;
            }
            set
            {
                // The old data manager is closed before it is replaced, so callers must not keep
                // using it; the sync manager is pointed at the new one so later database syncs act
                // on the current data.
                if (dataManager != null) dataManager.Close();
                dataManager = value;
                if (dbSyncManager != null) dbSyncManager.DataManager = value;
            }
        }

        public CommandManager CommandManager
        {
            get
            {
                return commandManager;
            }
            set
            {
                // The old command manager is closed first; the new one is not hooked to this
                // project's CommandManagerModified or ExecutedCommandCountChanged handlers here.
                if (commandManager != null) commandManager.Close();
                commandManager = value;
            }
        }

        public DatabaseSyncManager DbSyncManager
        {
            get
            {
                return dbSyncManager;
            }
        }

        /// <summary>
        /// New, CreateCopy and opening an older-format file set this flag; a non-export Save clears
        /// it.
        /// </summary>
        public bool IsSaveAs
        {
            get
            {
                return saveAs;
            }
            set
            {
                saveAs = value;
            }
        }

        public string Name
        {
            get
            {
                return Path.GetFileNameWithoutExtension(FileName);
            }
            set
            {
                // The early exit avoids raising the attribute event when nothing changed.
                if (Name == value) return;

                // Only the file name changes; FilePath keeps the old location until the next save
                // adopts a new one. For example setting "Den" gives FileName "Den.xcf".
                FileName = value + ".xcf";

                ProjectAttributeChangeEventArgs newChangeArgs = new ProjectAttributeChangeEventArgs(ProjectAttributeChangeEventArgs.ChangeFlags.Name);
                OnProjectAttributeChanged(this, newChangeArgs);
            }
        }

        public ProjectOperation CurrentProjectOperation
        {
            get
            {
                return projectOperation;
            }
            set
            {
                projectOperation = value;
            }
        }

        public bool Loaded
        {
            get
            {
                return loaded;
            }
            private set
            {
                loaded = value;
            }
        }

        public bool SolutionSettingsChangedSincelastDownload
        {
            get
            {
                return solutionSettingsChangedSincelastDownload;
            }
            set
            {
                // Equal values return early, so the sync state is recomputed only on a real
                // change.
                if (solutionSettingsChangedSincelastDownload == value) return;
                solutionSettingsChangedSincelastDownload = value;
                CheckAndSetProjectSyncState();
            }
        }

        public bool RecentChangesDownloadedToControlPanel
        {
            get
            {
                return recentChangesDownloaded;
            }
            private set
            {
                // The early return means the sync index is recorded and the event raised only on a
                // real change.
                if (recentChangesDownloaded == value) return;

                recentChangesDownloaded = value;
                // Going to true records the current executed-command count as the new sync point
                // and clears the pending solution-settings flag without recomputing state.
                if (recentChangesDownloaded)
                {
                    commandManagerSyncIndex = CommandManager.ExectutedCommandCount;
                    solutionSettingsChangedSincelastDownload = false;
                }

                if (ProjectControlPanelSyncStateChanged != null)
                    ProjectControlPanelSyncStateChanged(this, new EventArgs());
            }
        }

        public string TempImageConvPath
        {
            get
            {
                // The folder is chosen once per project under the solution's image-conversion
                // folder, named by a random non-negative number and retried while a folder of that
                // name exists; for example Next() returning 48213 gives "<solution folder>\48213".
                // Later calls return the cached path whether or not that folder exists by then.
                lock (tempImagePath)
                {
                    if (string.IsNullOrEmpty(tempImagePath))
                    {
                        // Ensure that the path is unique
                        tempImagePath = "";
                        Random rnd = new Random();
                        do
                        {
                            uint uid = (uint) Math.Abs(rnd.Next());
                            tempImagePath = Path.Combine(Solution.TempImageConvPath, uid.ToString());
                        }
                        while (Directory.Exists(tempImagePath));
                    }
                }
                return tempImagePath;
            }
        }

        /// <summary>
        /// Reads the page display mode from the device specs of the given type.
        /// </summary>
        public static PageDisplayMode GetLayoutForProntoType(ProntoType prontoType)
        {
            return DeviceSpecManager.GetDeviceSpecs(prontoType).PageDisplayMode;
        }

        public static ProntoType GetProntoTypeFromString(string prontoType)
        {
            // Accepts the bare model number or the prefixed model name, so "9600" and "TSU9600"
            // both give TSU9600; TSW9500 matches only the exact string GetStringFromProntoType
            // produces, and anything else gives Unknown. The comparisons are ordinal and
            // case-sensitive, and a null argument throws at the first Equals.
            if (prontoType.Equals("9600") || prontoType.Equals("TSU9600")) return Zentevik.Pronto.Editor.ProntoType.TSU9600;
            if (prontoType.Equals("9400") || prontoType.Equals("TSU9400")) return Zentevik.Pronto.Editor.ProntoType.TSU9400;
            if (prontoType.Equals("9800") || prontoType.Equals("TSU9800")) return Zentevik.Pronto.Editor.ProntoType.TSU9800;
            if (prontoType.Equals("9300") || prontoType.Equals("TSU9300")) return Zentevik.Pronto.Editor.ProntoType.TSU9300;
            if (prontoType.Equals("9001") || prontoType.Equals("RC9001")) return Zentevik.Pronto.Editor.ProntoType.RC9001;
            if (prontoType.Equals(Project.GetStringFromProntoType(Zentevik.Pronto.Editor.ProntoType.TSW9500))) return Zentevik.Pronto.Editor.ProntoType.TSW9500;
            return Zentevik.Pronto.Editor.ProntoType.Unknown;
        }

        public static string GetStringFromProntoType(ProntoType prontoType)
        {
            // Inverse of GetStringFromProntoType's companion parser for the known models; Unknown
            // and any other value map to an empty string, which then appears as an empty Type
            // field in a saved zip comment.
            switch (prontoType)
            {
                case ProntoType.TSU9300:
                    return "9300";

                case ProntoType.RC9001:
                    return "9001";

                case ProntoType.TSU9600:
                    return "9600";

                case ProntoType.TSU9400:
                    return "9400";

                case ProntoType.TSU9800:
                    return "9800";

                case ProntoType.TSW9500:
                    return "TSW9500";
            }
            return "";
        }

        public static string TempFolderPath
        {
            get
            {
                // Read from the application configuration and expanded, so environment-variable
                // references such as %TEMP% resolve to real folders; this one folder is shared by
                // every project and is wiped at the start of each load, save, download,
                // Pack-and-Go and simulator run.
                string tempFolder;
                AppConfiguration.GetValue("TempFolder Path", out tempFolder);
                return Environment.ExpandEnvironmentVariables(tempFolder);
            }
        }

        public static string ProntoScriptsFolderPath
        {
            get
            {
                string scriptsFolder;
                AppConfiguration.GetValue("ProntoScriptsFolder Path", out scriptsFolder);
                // An empty setting is logged as a failed assertion and then replaced by a
                // ProntoScripts folder beside the executable.
                Log.Assert(!string.IsNullOrEmpty(scriptsFolder), "ProntoScriptsFolderPath is not set !");
                if (string.IsNullOrEmpty(scriptsFolder))
                {
                    scriptsFolder = Path.Combine(Application.StartupPath, "ProntoScripts");
                }
                return scriptsFolder;
            }
        }

        public static string AppDataPath
        {
            get
            {
                string appDataPath;
                AppConfiguration.GetValue("AppData Path", out appDataPath);
                return appDataPath;
            }
        }

        public static Color DefaultLabelColor
        {
            get
            {
                // A missing or unreadable setting falls back to white; values are stored as packed
                // ARGB integers, so opaque red (0xFFFF0000) is kept as -65536.
                try
                {
                    int colorInt;
                    AppConfiguration.GetValue("DefaultLabelColor", out colorInt);
                    return Color.FromArgb(colorInt);
                }
                catch
                {
                    return Color.White;
                }
            }
            set
            {
                AppConfiguration.SetValue("DefaultLabelColor", value.ToArgb());
            }
        }

        // Private methods

        private void ConstructCommentString(int xmlMajorVersion, int xmlMinorVersion, out string comments)
        {
            // Produces the zip comment read back by ReadConfigFileMetadataFromComments: for
            // TSU9600 at version 4.2 it is "Type:9600\nVersion:004.002\nMyDb:1\nComments:..." (the
            // double 1.0 formats as "1"), and the reader takes the version digits at positions 0–2
            // and 4–6.
            string productType = GetStringFromProntoType(ProntoType);
            string version = String.Format("00{0}.00{1}", xmlMajorVersion, xmlMinorVersion);
            comments = String.Format("Type:{0}\nVersion:{1}\nMyDb:{2}\nComments:{3}", productType, version, 1.0, this.dataManager.UserComments);
        }

        // Public methods
        public virtual SystemActivity GetSystemActivity()
        {
            // This getter and the ones after it forward to whichever data manager is currently
            // set, including one replaced through the DataManager property.
            return dataManager.GetSystemActivity();
        }
        public virtual MacroActivity GetReusableMacrosActivity()
        {
            return dataManager.GetReusableMacrosActivity();
        }
        public virtual HomeActivity GetHomeActivity()
        {
            return dataManager.GetHomeActivity();
        }

        public virtual EscientServerActivity GetEscientServerActivity()
        {
            return dataManager.GetEscientServerActivity();
        }

        public virtual LutronLightingActivity GetLutronLightingActivity()
        {
            return dataManager.GetLutronLightingActivity();
        }

        public virtual IMergeServerActivity GetIMergeServerActivity()
        {
            return dataManager.GetIMergeServerActivity();
        }

        public virtual WindowsMediaCenterActivity GetWindowsMediaCenterActivity()
        {
            return dataManager.GetWindowsMediaCenterActivity();
        }
        
        public virtual SpecialPagesActivity GetSpecialPagesActivity()
        {
            return dataManager.GetSpecialPagesActivity();
        }

        /// <summary>
        /// Builds a button from the bundled pressed and released bitmaps; its size is taken from
        /// the released image, its label uses the configured default colour at size 20, and the
        /// temporary image sources are disposed once image elements have been made from them.
        /// </summary>
        public virtual ButtonItem CreateDefaultButton()
        {
            ButtonItem b = dataManager.CreateButtonItem();

            ImageSource pressedSource = new ImageSource();
            pressedSource.FromBitmap(Program.RM.GetObject("DefaultButton_P") as Bitmap);
            ImageSource released = new ImageSource();
            released.FromBitmap(Program.RM.GetObject("DefaultButton_R") as Bitmap);

            ImageElement imgPressed = dataManager.CreateImageElement(pressedSource);
            ImageElement imgReleased = dataManager.CreateImageElement(released);

            b.Label.TextColor = DefaultLabelColor; ;
            if (imgPressed != null)
                b.PressedImage = imgPressed;
            if (imgReleased != null)
            {
                b.Image = imgReleased;
                b.Dimension = imgReleased.ImageData.Size;
            }
            if(pressedSource!=null)
            {
                pressedSource.Dispose();
                pressedSource = null;
            }
            if(released!=null)
            {
                released.Dispose();
                released = null;
            }
            b.Label.FontSize = 20;
            return b;
        }

        /// <summary>
        /// Builds a panel with the bundled default background image, sized to that image, with
        /// black size-14 label text on a white background; the temporary source is disposed
        /// afterwards.
        /// </summary>
        public virtual PanelItem CreateDefaultPanel()
        {
            PanelItem panel = dataManager.CreatePanelItem();

            ImageSource imgSource = new ImageSource();
            imgSource.FromBitmap(Program.RM.GetObject("DefaultPanel") as Bitmap);
            ImageElement img = dataManager.CreateImageElement(imgSource);
            if (imgSource != null)
            {
                panel.Image = img;
                panel.Dimension = img.ImageData.Size;
            }
            if(imgSource!=null)
            {
                imgSource.Dispose();
                imgSource = null;
            }
            panel.BackgroundColor = Color.White;
            panel.Label.TextColor = Color.Black;
            panel.Label.FontSize = 14;

            return panel;
        }

        /// <summary>
        /// A text field is an image-less transparent panel showing the localized default text in
        /// black at size 20, with a fixed 225 by 50 size.
        /// </summary>
        public virtual PanelItem CreateDefaultTextField()
        {
            PanelItem textField = dataManager.CreatePanelItem();

            textField.Transparent = true;
            textField.Label.Text = Program.RM.GetString("DefaultTextFieldText");
            textField.Label.TextColor = Color.Black;
            textField.Label.FontSize = 20;
            textField.Dimension = new Size(225, 50);

            return textField;
        }

        public virtual SystemItem CreateSystemItem()
        {
            return dataManager.CreateSystemItem();
        }

        /// <summary>
        /// An already loaded project returns at once; otherwise the metadata is read from the
        /// file's zip comment and Open runs with a progress dialog and a database sync.
        /// </summary>
        public virtual bool Load()
        {
            if (Loaded)
                return true;
            else
            {
                ConfigFileMetadata configFileMetadata = Project.ReadConfigFileMetadata(FilePath);

                return Open(FilePath, configFileMetadata, true, true);
            }
        }

        /// <summary>
        /// Loads an .xcf file through the background worker; it returns false for a null path, an
        /// unsupported major XML version or a failed load, and in each of those cases Loaded keeps
        /// its previous value.
        /// </summary>
        public virtual bool Open(string path, ConfigFileMetadata configFileMetadata, bool showProgressDialog, bool doDatabaseSync)
        {
            if (path == null)
                return false;

            // The long form replaces path before anything else uses it, so the stored name and
            // path and the import log below all see the expanded name.
            StringBuilder longName = new StringBuilder(255);
            GetLongPathName(path, longName, longName.Capacity);
            path = longName.ToString();

            bool isMajorVersionSupported, isMinorVersionSupported;
            XmlParserFactory.IsSupportedXmlVersion((int)configFileMetadata.XmlMajorVersion, (int)configFileMetadata.XmlMinorVersion, out isMajorVersionSupported, out isMinorVersionSupported);
            
            // Only the major version decides whether loading may go on; the minor-version result
            // is not checked here.
            if (!isMajorVersionSupported)
                return false;

            // Written directly, without the FilePath setter, before the worker starts, so the args
            // below pick up the long path.
            fileName = Path.GetFileName(path);
            filePath = path;

            if (showProgressDialog)
            {
                progressDialog = new ProgressDialog();
                progressDialog.Text = Program.RM.GetString("ProjectLoadProgressDialogTitle");
            }

            ProjectWorkerArgs args = new ProjectWorkerArgs();
            args.filePath = FilePath;
            args.configFileMetadata = configFileMetadata;
            args.operation = ProjectOperation.LoadProject;
            args.doDatabaseSync = doDatabaseSync;
            
            projectWorker = new BackgroundWorker();
            projectWorker.WorkerReportsProgress = true;
            projectWorker.DoWork += new DoWorkEventHandler(ProjectWorker_DoWork);
            projectWorker.ProgressChanged += new ProgressChangedEventHandler(ProjectWorker_ProgressChanged);
            projectWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ProjectWorker_RunWorkerCompleted);
            projectWorker.RunWorkerAsync(args);
            

            // The modal dialog blocks until RunWorkerCompleted closes it; without a dialog the
            // DoEvents loop keeps the UI pumping until the worker is no longer busy, so either way
            // operationStatus is final before it is read.
            if (showProgressDialog)
                progressDialog.ShowDialog();
            while (projectWorker.IsBusy)
                Application.DoEvents();

            // Removing with new delegate instances works because delegates compare equal by target
            // and method, so these lines detach exactly the handlers added above.
            projectWorker.DoWork -= new DoWorkEventHandler(ProjectWorker_DoWork);
            projectWorker.ProgressChanged -= new ProgressChangedEventHandler(ProjectWorker_ProgressChanged);
            projectWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(ProjectWorker_RunWorkerCompleted);
            projectWorker = null;

            if (!operationStatus)
                return false;

            // A file with an older major version than this project's is treated as an import: its
            // conversion log is shown when it has content, and saveAs is set, as New and
            // CreateCopy also do.
            if (configFileMetadata.XmlMajorVersion < XmlMajorVersion)
            {
                ImportXcfMessageLogForm importMessageLogForm = new ImportXcfMessageLogForm(path);
                if (!importMessageLogForm.IsEmptyLog)
                {
                    importMessageLogForm.ShowDialog();
                }

                //after import, the solution should be saved automaticaly
                this.saveAs = true;
            }

            Loaded = true;
            return true;
        }

        public virtual bool Open(string path, bool showProgressDialog, bool doDatabaseSync)
        {
            ConfigFileMetadata configFileMetadata = ReadConfigFileMetadata(path);

            return Open(path, configFileMetadata, showProgressDialog, doDatabaseSync);
        }

        /// <summary>
        /// Starts from the system project of the same type and returns false when none exists for
        /// it.
        /// </summary>
        public virtual bool New()
        {
            Project systemProject = SystemProjectManager.Instance.GetSystemProject(ProntoType);
            if (systemProject == null)
                return false;

            return New(systemProject.DataManager);
        }

        public virtual bool New(DataManager systemDataManager)
        {
            // Each new project takes the next number from the shared static counter, so within one
            // run the first new project gets 1, the next 2, and so on.
            fileName = String.Format(Program.RM.GetString("newProjectTitle"), fileCounter++);

            // For each of the three activities, a copy owned by this data manager is taken from
            // the system project when present, otherwise a fresh empty activity is created.
            SystemActivity sa = systemDataManager.GetSystemActivity();
            if (sa != null)
                dataManager.SetSystemActivity(sa.CreateCopy(dataManager) as SystemActivity);
            else
                dataManager.SetSystemActivity(dataManager.CreateSystemActivity());


            MacroActivity ra = systemDataManager.GetReusableMacrosActivity();
            if (ra != null)
                dataManager.SetReusableMacrosActivity(ra.CreateCopy(dataManager) as MacroActivity);
            else
                dataManager.SetReusableMacrosActivity(dataManager.CreateReusableMacrosActivity());


            HomeActivity ha = systemDataManager.GetHomeActivity();
            if (ha != null)
                dataManager.SetHomeActivity(ha.CreateCopy(dataManager) as HomeActivity);
            else
                dataManager.SetHomeActivity(dataManager.CreateHomeActivity());


            // Extenders are copied one at a time; null entries and failed copies are skipped, and
            // a copy is restored only when its source extender is not marked deleted.
            Collection<Extender> extenders = systemDataManager.GetExtenders();
            for (int i = 0; i < extenders.Count; ++i)
            {
                Extender temp = extenders[i];
                Extender temp1 = null;
                if (temp != null)
                {
                    temp1 = temp.CreateCopy(dataManager) as Extender;
                    if (temp1 != null)
                    {
                        if (temp.Deleted == false)
                            temp1.Restore();
                        dataManager.AddExtender(temp1);
                    }
                }
            }

            // Defaults are applied after all copies are in place; the control-panel settings then
            // inherit from the solution and take the project name, which derives from the file
            // name chosen above.
            dataManager.SetDefaultsForNewProject();
            dataManager.GetSystemActivity().ControlPanelSettings.InheritFromSolution = true;
            dataManager.GetSystemActivity().ControlPanelSettings.ProjectName = this.Name;

            //concretely, this is save as, so set saveAs to true
            saveAs = true;
            
            return true;
        }

        /// <summary>
        /// Writes at the newest supported XML version but, unlike SaveToNewestVersion, passes
        /// isExport so the project keeps its path, save-as flag and modified state.
        /// </summary>
        public virtual bool Export(string filePath, bool showProgressDialog)
        {
            int latestMajorVersion, latestMinorVersion;
            XmlParserFactory.GetLatestSupportedVersion(out latestMajorVersion, out latestMinorVersion);

            return Save(filePath, latestMajorVersion, latestMinorVersion, showProgressDialog, true);
        }

        public virtual bool SaveToNewestVersion(string filePath, bool showProgressDialog)
        {
            int latestMajorVersion, latestMinorVersion;
            XmlParserFactory.GetLatestSupportedVersion(out latestMajorVersion, out latestMinorVersion);

            return Save(filePath, latestMajorVersion, latestMinorVersion, showProgressDialog);
        }
        /// <summary>
        /// The public save passes isExport false, so success makes the target file the project's
        /// own path.
        /// </summary>
        public virtual bool Save(string filePath, int xmlMajorVersion, int xmlMinorVersion, bool showProgressDialog)
        {
            return Save(filePath, xmlMajorVersion, xmlMinorVersion, showProgressDialog, false);
        }

        /// <summary>
        /// Runs a save on the background worker. A read-only target is refused with a message
        /// before anything is touched; the shared temp folder is emptied and recreated, and a
        /// failure there returns false without any message.
        /// </summary>
        private bool Save(string filePath, int xmlMajorVersion, int xmlMinorVersion, bool showProgressDialog, bool isExport)
        {
            if (File.Exists(filePath))
            {
                FileAttributes wAttributes = File.GetAttributes(filePath);
                if ((File.GetAttributes(filePath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    MessageBox.Show(Program.RM.GetString("XcfSaveErrorFileReadOnly"),
                                        Application.ProductName,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                    return false;
                }
            }
            try
            {
                DeleteDirectoriesAndFiles.DeleteDirectory(Project.TempFolderPath);
                Directory.CreateDirectory(Project.TempFolderPath);
            }
            catch
            {
                return false;
            }

            if (showProgressDialog)
            {
                progressDialog = new ProgressDialog();
                progressDialog.Text = Program.RM.GetString("ProjectSaveProgressDialogTitle");
            }

            ProjectWorkerArgs args = new ProjectWorkerArgs();
            args.filePath = filePath;
            args.operation = ProjectOperation.SaveProject;

            // Only the version fields of this metadata are read by the save case; the type and
            // comments written into the zip comment come from the project itself.
            args.configFileMetadata = new ConfigFileMetadata();
            args.configFileMetadata.XmlMajorVersion = xmlMajorVersion;
            args.configFileMetadata.XmlMinorVersion = xmlMinorVersion;

            projectWorker = new BackgroundWorker();
            projectWorker.WorkerReportsProgress = true;
            projectWorker.DoWork += new DoWorkEventHandler(ProjectWorker_DoWork);
            projectWorker.ProgressChanged += new ProgressChangedEventHandler(ProjectWorker_ProgressChanged);
            projectWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ProjectWorker_RunWorkerCompleted);
            projectWorker.RunWorkerAsync(args);

            if (showProgressDialog)
                progressDialog.ShowDialog();
            while (projectWorker.IsBusy)
                Application.DoEvents();

            projectWorker.DoWork -= new DoWorkEventHandler(ProjectWorker_DoWork);
            projectWorker.ProgressChanged -= new ProgressChangedEventHandler(ProjectWorker_ProgressChanged);
            projectWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(ProjectWorker_RunWorkerCompleted);
            projectWorker = null;

            if (!operationStatus)
                return false;

            // A real save adopts the new path, drops the save-as flag and tells the command
            // manager the current state is saved; an export leaves all three as they were.
            if (!isExport)
            {
                FilePath = filePath;
                saveAs = false;
                commandManager.NotifySaved();
            }

            return true;
        }

        /// <summary>
        /// Stops the shell hardware detection service for the transfer, ends any open download
        /// session, starts a new one, and only then runs binary generation and transfer on the
        /// worker. Each early exit starts the service again when this method stopped it.
        /// </summary>
        public virtual bool Download()
        {
            int ret = 0;
            shellHardwareDetectionStopped = this.StopShellHardwareDetection();
            CommDLL.FindFirstConnectedDeviceType();
            ret = CommDLL.CloseDownloadSession("", 0);
            String message; //returned from GetErrorMessage
            // A return of -11 from closing the session aborts with the translated message; any
            // other result lets the download go on.
            if (ret == -11)
            {
                if (shellHardwareDetectionStopped)
                {
                    this.RestartShellHardwareDetection();
                }
                message = CommDllErrorCodeTranslator.Translate(ret);
                MessageBox.Show(message,
                                Application.ProductName,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                return false;
            }
            // Any negative result from starting the session aborts with the translated error.
            ret = CommDLL.StartDownloadSession("", 0);
            if (ret < 0)
            {
                if (shellHardwareDetectionStopped)
                {
                    this.RestartShellHardwareDetection();
                }
                message = CommDllErrorCodeTranslator.Translate(ret);
                MessageBox.Show(message,
                                Application.ProductName,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                return false;
            }

            projectOperation = ProjectOperation.DownloadProject;

            progressDialog = new ProgressDialog();
            progressDialog.Text = Program.RM.GetString("ProjectDownloadProgressDialogTitle");

            // No file path is passed; DoDownload writes the binary into the temp folder and
            // transfers it from there.
            ProjectWorkerArgs args = new ProjectWorkerArgs();
            args.operation = ProjectOperation.DownloadProject;
            args.configFileMetadata.ProntoType = this.ProntoType;

            projectWorker = new BackgroundWorker();
            projectWorker.WorkerReportsProgress = true;
            projectWorker.DoWork += new DoWorkEventHandler(ProjectWorker_DoWork);
            projectWorker.ProgressChanged += new ProgressChangedEventHandler(ProjectWorker_ProgressChanged);
            projectWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ProjectWorker_RunWorkerCompleted);
            projectWorker.RunWorkerAsync(args);
            // Unlike Open and Save there is no DoEvents loop here; the modal dialog is the only
            // wait, and it ends when RunWorkerCompleted closes it.
            progressDialog.ShowDialog();
            projectWorker.DoWork -= new DoWorkEventHandler(ProjectWorker_DoWork);
            projectWorker.ProgressChanged -= new ProgressChangedEventHandler(ProjectWorker_ProgressChanged);
            projectWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(ProjectWorker_RunWorkerCompleted);
            projectWorker = null;

            projectOperation = ProjectOperation.Idle;

            // find connected device type
            string[] connectedDeviceTypes = null;
            CommDLL.GetConnectedDeviceTypes(out connectedDeviceTypes);
            // When the first connected device reports a type other than the project's, a mismatch
            // warning goes into MessageLog.txt: appended if the download already flagged skipped
            // items, otherwise written to a new file, in which case errorInDownload is set so the
            // log is shown below.
            if (connectedDeviceTypes != null && connectedDeviceTypes.Length > 0 && ProntoType != Project.GetProntoTypeFromString(connectedDeviceTypes[0]))
            {
                if (errorInDownload)
                {
                    //append to file
                    StreamWriter sw = new StreamWriter(Path.Combine(Project.TempFolderPath, "MessageLog.txt"),true);
                    if (sw != null)
                    {
                        sw.WriteLine();
                        sw.WriteLine(Program.RM.GetString("ProjectControlPanelMisMatch"));
                        sw.WriteLine();
                        String message1 = String.Format(Program.RM.GetString("ProjectControlPanelMisMatchWarning"));
                        sw.WriteLine(message1);
                        sw.Close();
                    }
                }
                else
                {
                    //create new file
                    StreamWriter sw = new StreamWriter(Path.Combine(Project.TempFolderPath, "MessageLog.txt"));
                    if (sw != null)
                    {
                        errorInDownload = true;
                        sw.WriteLine(Program.RM.GetString("ProjectControlPanelMisMatch"));
                        sw.WriteLine();
                        String message1 = String.Format(Program.RM.GetString("ProjectControlPanelMisMatchWarning"));
                        sw.WriteLine(message1);
                        sw.Close();
                    }
                }
            }

            // The report dialog opens only when the log has content.
            if (errorInDownload)
            {
                ImportXcfMessageLogForm importMessageLogForm = new ImportXcfMessageLogForm(Path.Combine(Project.TempFolderPath, "MessageLog.txt"),
                                "Configuration File Download Report",
                                "Download was successful, but some items were discarded because they were not correctly configured in the Editor. Please check the warning icons on the items for details.");
                if (!importMessageLogForm.IsEmptyLog)
                {
                    importMessageLogForm.ShowDialog();
                }
            }

            // After a failed worker run the mismatch log above may still have been written and
            // shown; only success marks the control panel as up to date, which records the current
            // command count as the sync point.
            if (!operationStatus)
                return false;
            this.RecentChangesDownloadedToControlPanel = true;
            return true;
        }

        /// <summary>
        /// Asks for the target path, installer choice and comments in a form; cancelling returns
        /// false before any work starts.
        /// </summary>
        public virtual bool PackAndGo()
        {
            CreatePackAndGoForm createPackAndGoForm = new CreatePackAndGoForm(Name);

            if (createPackAndGoForm.ShowDialog() != DialogResult.OK)
                return false;

            projectOperation = ProjectOperation.PackAndGoProject;

            progressDialog = new ProgressDialog();
            progressDialog.Text = Program.RM.GetString("ProjectPackAndGoProgressDialogTitle");

            PackAndGoWorkerArgs args = new PackAndGoWorkerArgs();
            args.operation = projectOperation;
            args.configFileMetadata.ProntoType = this.ProntoType;
            args.filePath = createPackAndGoForm.FilePath;
            args.installer = createPackAndGoForm.Installer;
            args.comments = createPackAndGoForm.Comments;
            projectWorker = new BackgroundWorker();
            projectWorker.WorkerReportsProgress = true;
            projectWorker.DoWork += new DoWorkEventHandler(ProjectWorker_DoWork);
            projectWorker.ProgressChanged += new ProgressChangedEventHandler(ProjectWorker_ProgressChanged);
            projectWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ProjectWorker_RunWorkerCompleted);
            projectWorker.RunWorkerAsync(args);
            progressDialog.ShowDialog();
            projectWorker.DoWork -= new DoWorkEventHandler(ProjectWorker_DoWork);
            projectWorker.ProgressChanged -= new ProgressChangedEventHandler(ProjectWorker_ProgressChanged);
            projectWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(ProjectWorker_RunWorkerCompleted);

            projectWorker = null;

            projectOperation = ProjectOperation.Idle;

            if (!operationStatus)
                return false;

            if (errorInDownload)
            {
                ImportXcfMessageLogForm importMessageLogForm = new ImportXcfMessageLogForm(Path.Combine(Project.TempFolderPath, "MessageLog.txt"),
                                "Configuration file generation report",
                                "PackAndGo was successfull but some items were discarded because they were not correctly set in the editor. Please check warning icons.");
                if (!importMessageLogForm.IsEmptyLog)
                {
                    importMessageLogForm.ShowDialog();
                }
            }
            // The folder of the created package is stored in configuration for the next
            // Pack-and-Go.
            AppConfiguration.SetValue("Last PackAndGo Save Path", Path.GetDirectoryName(args.filePath));
            return true;
        }

        /// <summary>
        /// Generates a binary for the current type and starts the simulator on it through the
        /// worker; the return value is the worker's operationStatus.
        /// </summary>
        public virtual bool LaunchSimulator()
        {
            projectOperation = ProjectOperation.LaunchSimulator;

            progressDialog = new ProgressDialog();
            progressDialog.Text = Program.RM.GetString("LaunchSimulatorProgressDialogTitle");

            ProjectWorkerArgs args = new ProjectWorkerArgs();
            args.operation = ProjectOperation.LaunchSimulator;
            args.configFileMetadata.ProntoType = this.ProntoType;

            projectWorker = new BackgroundWorker();
            projectWorker.WorkerReportsProgress = true;
            projectWorker.DoWork += new DoWorkEventHandler(ProjectWorker_DoWork);
            projectWorker.ProgressChanged += new ProgressChangedEventHandler(ProjectWorker_ProgressChanged);
            projectWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ProjectWorker_RunWorkerCompleted);
            projectWorker.RunWorkerAsync(args);
            progressDialog.ShowDialog();
            projectWorker.DoWork -= new DoWorkEventHandler(ProjectWorker_DoWork);
            projectWorker.ProgressChanged -= new ProgressChangedEventHandler(ProjectWorker_ProgressChanged);
            projectWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(ProjectWorker_RunWorkerCompleted);
            projectWorker = null;

            projectOperation = ProjectOperation.Idle;

            if (!operationStatus)
                return false;

            return true;
        }

        /// <summary>
        /// Releases what the project holds, temp folders first; an exception at any step skips the
        /// rest, is logged and gives false.
        /// </summary>
        public virtual bool Close()
        {
            try
            {
                DeleteAllProjectTemporaryFolders();
                commandManager.Close();
                dataManager.Close();
                filePath = null;
                fileName = null;
                dbSyncManager.Close();
                return true;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                return false;
            }
        }

        /// <summary>
        /// Parses the key:value lines written by ConstructCommentString. Lines split on \n or \r\n,
        /// and each line only at its first colon, so "Comments:a:b" keeps "a:b". For example
        /// "Type:9600\nVersion:004.002\nMyDb:1\nComments:first\nsecond" gives TSU9600, versions 4
        /// and 2, MyDb 1 and comments "first\r\nsecond".
        /// </summary>
        public static ConfigFileMetadata ReadConfigFileMetadataFromComments(string zipComment)
        {
            ConfigFileMetadata configFileMetadata = new ConfigFileMetadata();
            try
            {
                string[] separators = new string[] { "\n", "\r\n" };
                char[] separator1 = new char[] { ':' };
                bool commentsSection = false;

                // Once Comments has been seen, lines without a known key are appended to the
                // comment; a later line starting with Type:, Version: or MyDb: is still parsed as
                // that key.
                string[] components = zipComment.Split(separators, StringSplitOptions.None);
                for (int componentCount = 0; componentCount < components.Length; ++componentCount)
                {
                    string[] data = components[componentCount].Split(separator1, 2, StringSplitOptions.None); // ProntoEdit can output more than 1 separator1 character, but will ignore it
                    if (data[0].CompareTo("Type") == 0)
                    { configFileMetadata.ProntoType = Project.GetProntoTypeFromString(data[1]); }
                    else if (data[0].CompareTo("Version") == 0)
                    {
                        // The version field is fixed-width: three digits, one separator character,
                        // three digits, as in "004.002".
                        string xmlMajorVersion = data[1].Substring(0, 3);
                        string xmlMinorVersion = data[1].Substring(4, 3);
                        configFileMetadata.XmlMajorVersion = int.Parse(xmlMajorVersion);
                        configFileMetadata.XmlMinorVersion = int.Parse(xmlMinorVersion);
                    }
                    else if (data[0].CompareTo("MyDb") == 0)
                    { configFileMetadata.MyDbVersion = float.Parse(data[1]); }
                    else if (data[0].CompareTo("Comments") == 0)
                    {
                        configFileMetadata.Comments = data[1];
                        commentsSection = true;
                    }
                    else if (commentsSection == true)
                    {
                        //if there are multi-line comments
                        configFileMetadata.Comments = configFileMetadata.Comments + "\r\n" + components[componentCount];
                    }
                }
            }
            catch (Exception e)
            {
                // Any parse error, such as a key line with no colon or a null comment string, is
                // logged as a warning and the fields read so far are returned; the rest keep their
                // defaults.
                Log.Warning(e.Message);
            }
            return configFileMetadata;
        }

        public static ConfigFileMetadata ReadConfigFileMetadata(string filePath)
        {
            // The metadata lives in the archive's comment, so nothing is extracted to read it.
            string zipComment = Zip.GetZipComments(filePath);

            return ReadConfigFileMetadataFromComments(zipComment);
        }

        /// <summary>
        /// Removes the shared temp folder and this project's image-conversion folder; reading
        /// TempImageConvPath here picks its random folder if none was chosen yet, and such a fresh
        /// folder does not exist and is skipped.
        /// </summary>
        private void DeleteAllProjectTemporaryFolders()
        {
            Log.Assert(!String.IsNullOrEmpty(TempFolderPath), "TempFolderPath should not be empty");
            Log.Assert(!String.IsNullOrEmpty(TempImageConvPath), "TempImageConvPath should not be empty");

            if (Directory.Exists(TempFolderPath))
                DeleteDirectoriesAndFiles.DeleteDirectory(TempFolderPath);

            if (Directory.Exists(TempImageConvPath))
                DeleteDirectoriesAndFiles.DeleteDirectory(TempImageConvPath);
        }

        /// <summary>
        /// The project counts as in sync only when the executed-command count equals the count at
        /// the last download. An unloaded project is never in sync; one inheriting solution
        /// settings is in sync only if those settings have not changed since; otherwise matching
        /// counts suffice. For example a download at count 12 sets the index to 12, and one more
        /// edit makes 13 and marks it out of sync.
        /// </summary>
        private void CheckAndSetProjectSyncState()
        {
            if (commandManagerSyncIndex == CommandManager.ExectutedCommandCount)
            {
                if (!Loaded)
                {
                    //mostly this is a project for a locked control panel, who's project file has not been loaded
                    //in this case changes to solution cannot be downloaded to control panel
                    RecentChangesDownloadedToControlPanel = false;
                }
                //project has no difference with control panel's contents

                else if (dataManager.GetSystemActivity().ControlPanelSettings.InheritFromSolution)
                {
                    RecentChangesDownloadedToControlPanel = !solutionSettingsChangedSincelastDownload;
                }
                else
                {
                    RecentChangesDownloadedToControlPanel = true;
                }
            }
            else
            { RecentChangesDownloadedToControlPanel = false; } //project contents differ from control panel
        }
        /// <summary>
        /// Copies the project into a new empty project of the same type: the data manager is
        /// deep-copied while a substitution table maps originals to copies, and links are rewritten
        /// through it when anything was recorded. Only the file name carries over, not the path;
        /// null comes back when the factory cannot create a project for the type.
        /// </summary>
        public Project CreateCopy()
        {
            Project copyProject = ProjectFactory.CreateEmptyProject(ProntoType);
            if (copyProject == null)
                return null;
            copyProject.FileName = fileName;
            Dictionary<Element, Element> substitutiontable = new Dictionary<Element, Element>();
            // Assigning through the DataManager property closes the empty project's own data
            // manager and points its sync manager at the copy.
            copyProject.DataManager = dataManager.CreateCopy(null, substitutiontable) as DataManager;
            copyProject.IsSaveAs = true; //This is important for save in installed version to the 'user documents' folder
            if (substitutiontable.Count > 0 && copyProject.DataManager != null)
                copyProject.DataManager.SubstituteLinks(substitutiontable);
            return copyProject;
        }

        /// <summary>
        /// Runs on the worker thread. operationStatus is cleared first, so an exception, which is
        /// only logged, leaves the operation reported as failed; a load that succeeds with a
        /// non-empty message shows it as a warning, and any failure shows the error message.
        /// </summary>
        private void ProjectWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ProjectWorkerArgs args = e.Argument as ProjectWorkerArgs;

                operationStatus = false;
                string errorMessage = "";

                switch (args.operation)
                {
                    case ProjectOperation.LoadProject:
                        // Passed by ref so DoLoad works on the value held in args.
                        operationStatus = DoLoad(args.filePath, ref args.configFileMetadata, args.doDatabaseSync, out errorMessage);
                        if (operationStatus && errorMessage != "")
                        {
                            //this is done to just to show xmlParser validation messages
                            MessageBox.Show(errorMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        break;

                    case ProjectOperation.SaveProject:
                        operationStatus = DoSave(args.filePath, args.configFileMetadata.XmlMajorVersion, args.configFileMetadata.XmlMinorVersion, out errorMessage);
                        break;

                    case ProjectOperation.DownloadProject:
                        operationStatus = DoDownload(args.configFileMetadata.ProntoType, out errorMessage);
                        break;

                    case ProjectOperation.PackAndGoProject:
                        operationStatus = DoPackAndGo(args as PackAndGoWorkerArgs, out errorMessage);
                        break;

                    case ProjectOperation.LaunchSimulator:
                        operationStatus = DoLaunchSimulator(args.configFileMetadata.ProntoType, out errorMessage);
                        break;
                }

                if (!operationStatus)
                {
                    MessageBox.Show(errorMessage,
                                    Application.ProductName,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                Log.Exception("Error when doing background work", ex);
            }
        }

        /// <summary>
        /// Scales each sub-step's percentage into its share of the whole operation: load unzip at
        /// 50% gives 40 and XML at 50% gives 90; save zip at 50% gives 60; download generation at
        /// 50% gives 35 and transfer at 50% gives 85; Pack-and-Go 50% gives 45 and 95. Other
        /// combinations pass the raw value through, and the result goes to both the worker report
        /// and ProjectOperationProgressChanged.
        /// </summary>
        private void ProjectOperationProgress(object sender, ProgressChangedEventArgs e)
        {
            int percProgress = e.ProgressPercentage;
            switch (projectOperation)
            {
                case ProjectOperation.LoadProject:
                    switch (projectSubOperation)
                    {
                        case ProjectSubOperation.UnZip:
                            // Integer arithmetic truncates, so unzip at 33% gives 33 * 80 / 100 =
                            // 26.
                            percProgress = (e.ProgressPercentage * ZipPercentage) / 100;
                            break;
                        case ProjectSubOperation.LoadXml:
                            percProgress = ((e.ProgressPercentage * XMLPercentage) / 100) + ZipPercentage;
                            break;
                    }
                    break;
                case ProjectOperation.SaveProject:
                    switch (projectSubOperation)
                    {
                        case ProjectSubOperation.SaveXml:
                            percProgress = (e.ProgressPercentage * XMLPercentage) / 100;
                            break;
                        case ProjectSubOperation.Zip:
                            percProgress = ((e.ProgressPercentage * ZipPercentage) / 100) + XMLPercentage;
                            break;
                    }
                    break;
                case ProjectOperation.DownloadProject:
                    switch (projectSubOperation)
                    {
                        case ProjectSubOperation.GenerateBinary:
                            percProgress = (int)(e.ProgressPercentage * 0.7);
                            //the percentage of overall project progress, for download project operation
                            break;
                        case ProjectSubOperation.DownloadBinary:
                            percProgress = (int)((e.ProgressPercentage * 0.3) + 70);
                            break;
                    }
                    break;
                case ProjectOperation.PackAndGoProject:
                    switch (projectSubOperation)
                    {
                        case ProjectSubOperation.GenerateBinary:
                            percProgress = (int)(e.ProgressPercentage * 0.9);
                            break;
                        case ProjectSubOperation.GeneratePackAndGo:
                            percProgress = (int)((e.ProgressPercentage * 0.1) + 90);
                            break;
                    }
                    break;
                case ProjectOperation.LaunchSimulator:
                    switch (projectSubOperation)
                    {
                        case ProjectSubOperation.GenerateBinary:
                            percProgress = e.ProgressPercentage;
                            break;
                    }
                    break;
            }
            // Call ReportProgress if project worker is not null
            if (projectWorker != null)
            {
                projectWorker.ReportProgress(percProgress, e.UserState);
            }
            // Invoke event if it is not null
            if (ProjectOperationProgressChanged != null)
            {
                ProjectOperationProgressChanged(this, new ProgressChangedEventArgs(percProgress, e.UserState));
            }
        }

        /// <summary>
        /// Values above 100 are logged and dropped; others update the dialog with text such as "45%
        /// completed". Reports arriving with no dialog are ignored.
        /// </summary>
        private void ProjectWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (progressDialog == null)
                return;

            if (e.ProgressPercentage > 100)
            {
                Log.Error("Progress percentage cannot be greater than 100");
                return;
            }

            string msg = String.Format("{0}% completed", e.ProgressPercentage);
            progressDialog.SetProgress(e.ProgressPercentage, msg);
        }

        /// <summary>
        /// Closing the dialog ends the modal ShowDialog in the calling operation, which then reads
        /// operationStatus.
        /// </summary>
        private void ProjectWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (progressDialog != null)
            {
                progressDialog.Close();
                progressDialog.Dispose();
                progressDialog = null;
            }
        }

        /// <summary>
        /// Extracts the .xcf archive into the temp folder, parses ConfigEdit.xml into the data
        /// manager with the parser for the file's version, resolves the loaded data and optionally
        /// syncs with the database; each failure sets a localized message and returns false.
        /// </summary>
        private bool DoLoad(string filePath, ref ConfigFileMetadata configFileMetadata, bool doDatabaseSync, out string errorMessage)
        {
            projectOperation = ProjectOperation.LoadProject;
            try
            {
                //clean up project temporary folders
                DeleteAllProjectTemporaryFolders();
                //create new
                Directory.CreateDirectory(TempFolderPath);
                Directory.CreateDirectory(TempImageConvPath);
            }
            catch (Exception e)
            {
                errorMessage = Program.RM.GetString("CreateTemporaryFolderErrorMessage");
                Log.Exception(e);
                return false;
            }

            // Extraction of Images and CONFIG.XML file from ZIP file
            projectSubOperation = ProjectSubOperation.UnZip;
            // The static zip progress event is hooked only around this extraction and removed
            // right after it.
            Zip.ZipProgress += new ZipProgressHandler(ProjectOperationProgress);
            int productCRC = 0;
            string companyID;
            ZipError unZipErrorCode = Zip.UnzipFile(filePath, TempFolderPath, out companyID, out productCRC);
            Zip.ZipProgress -= new ZipProgressHandler(ProjectOperationProgress);

            if (unZipErrorCode != ZipError.Success)
            {
                errorMessage = Program.RM.GetString("CorruptXCFLoadMessage");
                projectOperation = ProjectOperation.Idle;
                return false;
            }
            // The user comments from the zip comment go to the data manager, from which
            // ConstructCommentString writes them back on save.
            dataManager.UserComments = configFileMetadata.Comments;

            // Load XML file
            IXmlParser xmlParser = XmlParserFactory.LoadXmlParser(configFileMetadata.XmlMajorVersion, configFileMetadata.XmlMinorVersion, dataManager);
            if (xmlParser == null)
            {
                errorMessage = Program.RM.GetString("CorruptXCFLoadMessage");
                projectOperation = ProjectOperation.Idle;
                return false;
            }
            XmlProgressHandler xmlProgressHandler = new XmlProgressHandler(ProjectOperationProgress);
            xmlParser.Subscribe(xmlProgressHandler);
            projectSubOperation = ProjectSubOperation.LoadXml;
            String configXmlFilePath = Path.Combine(TempFolderPath, "ConfigEdit.xml");
            bool result = xmlParser.Load(configXmlFilePath);
            xmlParser.UnSubscribe(xmlProgressHandler);
            if (result == false)
            {
                errorMessage = Program.RM.GetString("CorruptXCFLoadMessage");
                projectOperation = ProjectOperation.Idle;
                return false;
            }

            // Resolving runs after the parse, then the optional database sync, then the version-4
            // image step below.
            dataManager.ResolveAfterLoad();

            if (doDatabaseSync == true)
                DbSyncManager.SyncDatabaseAndProject(false, false);

            //A fix for problem described in MCA ticket 739866, looks like there is an overriding of images
            //done in old system version(2.6.0 came up with this problem, as WifiStatus graphics were are overridden by new ones for 3.0 project)
            //so till we dont keep a track of new library versions in documnet we try and prevent overriden images and add unused images

            if (configFileMetadata.XmlMajorVersion == 4)
            {
                SystemActivity sa = GetSystemActivity();
                //this fix shoud be applied only for the system pages
                if(sa!=null)
                {
                    Page pageSystem = sa.GetPage(0);
                    if (pageSystem != null)
                    {
                        SystemItem systemWifiItem = pageSystem.IsSystemItemPresent(SystemItemType.WifiStatus);
                        if (systemWifiItem != null)
                        {
                            Collection<uint> collSysItemWifi = null;
                            systemWifiItem.GetImageIds(out collSysItemWifi);
                            if (collSysItemWifi.Count == 8)//Earlier the default version had 8 images, for this 3.0 version should have added images
                            {
                                Project project3000 = SystemProjectManager.Instance.GetSystemProject(ProntoType);
                                if (project3000 != null)
                                {
                                    SystemActivity sa3000 = project3000.GetSystemActivity();
                                    if (sa3000 != null)
                                    {
                                        Page pageSystem3000 = sa3000.GetPage(0);
                                        if (pageSystem3000 != null)
                                        {
                                            SystemItem systemWifiItem3000 = pageSystem3000.IsSystemItemPresent(SystemItemType.WifiStatus);
                                            if (systemWifiItem3000 != null)
                                            {
                                                //get collection of all images
                                                systemWifiItem3000.GetImageIds(out collSysItemWifi);
                                                for (int iCount = 0; iCount < collSysItemWifi.Count; ++iCount)
                                                {
                                                    //add images from 9th position, the first of the infact new images
                                                    if (iCount >= 8)
                                                    {
                                                        systemWifiItem.AddImage(this.DataManager.CreateImageElement(systemWifiItem3000.GetImage(iCount)));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // A successful load can still return a message when the parser corrected script
            // libraries; DoWork shows it as a warning.
            errorMessage = "";
            projectOperation = ProjectOperation.Idle;
            if (xmlParser.InvalidLibrariesValidated)
            {
                errorMessage = "This project file contains invalid ProntoScript Libraries and ProntoEdit Professional has fixed them.";
            }
            return true;
        }
        /// <summary>
        /// Builds the .xcf archive: prepares the temp folder, writes a preview, images, libraries
        /// and ConfigEdit.xml into it, then zips the folder to filePath with the metadata comment;
        /// each failure sets a localized message and returns false.
        /// </summary>
        private bool DoSave(string filePath, int xmlMajorVersion, int xmlMinorVersion, out string errorMessage)
        {
            try
            {
                //clean existing
                DeleteDirectoriesAndFiles.DeleteDirectory(Project.TempFolderPath);
                //create new
                Directory.CreateDirectory(Project.TempFolderPath);
            }
            catch (Exception)
            {
                errorMessage = Program.RM.GetString("CreateTemporaryFolderErrorMessage");
                return false;
            }

            // An unread project writes nothing and returns true, so the calling Save then adopts
            // the path and clears the modified state although no archive was written.
            if (!Loaded)
            {
                //mostly this is a project for a locked control panel, who's project file has not been loaded
                //so packaging this project again would be just waste of time
                errorMessage = "";
                return true;
            }
            projectOperation = ProjectOperation.SaveProject;

            // Data is resolved first, then the preview image, images and libraries are written
            // into the temp folder, then ConfigEdit.xml, and the folder is zipped last, so every
            // file must be in place before the zip step.
            dataManager.ResolveBeforeSave();
            
            //Generate preview image
            String previewImagePath = Path.Combine(TempFolderPath, "preview.png");
            PreviewImageGenerator previewImageGenerator = new PreviewImageGenerator();
            previewImageGenerator.Generate(dataManager, previewImagePath);
            previewImageGenerator.Dispose();
            if (!dataManager.SaveImages(TempFolderPath))
            {
                errorMessage = Program.RM.GetString("SaveImagesErrorMessage");
                projectOperation = ProjectOperation.Idle;
                return false;
            }

            // Save ProntoScript Libraries (if needed)
            if (xmlMajorVersion >= 6)
            {
                dataManager.SaveLibraries(TempFolderPath);
            }

            // Working on the xml file
            IXmlParser xmlParser = XmlParserFactory.LoadXmlParser(xmlMajorVersion, xmlMinorVersion, dataManager);
            if (xmlParser == null)
            {
                errorMessage = Program.RM.GetString("XCFSaveFailMessage");
                projectOperation = ProjectOperation.Idle;
                return false;
            }
            XmlProgressHandler xmlProgressHandler = new XmlProgressHandler(ProjectOperationProgress);
            xmlParser.Subscribe(xmlProgressHandler);
            projectSubOperation = ProjectSubOperation.SaveXml;
            bool xmlSaveResult = xmlParser.Save(Path.Combine(TempFolderPath, "ConfigEdit.xml"));
            xmlParser.UnSubscribe(xmlProgressHandler);

            if (!xmlSaveResult)
            {
                errorMessage = Program.RM.GetString("SaveXCFErrorMessage");
                projectOperation = ProjectOperation.Idle;
                return false;
            }

            //write the metadata to the xcf file
            string comments = null;
            // The zip comment carries the type, the version, a MyDb value and the user comments.
            this.ConstructCommentString(xmlMajorVersion, xmlMinorVersion, out comments);

            //Zip the generated xcf file
            Zip.ZipProgress += new ZipProgressHandler(ProjectOperationProgress);
            projectSubOperation = ProjectSubOperation.Zip;
            // The entire temp folder, preview included, goes into the archive at filePath.
            ZipError ziperrorCode = Zip.ZipFiles(TempFolderPath, filePath, comments);
            Zip.ZipProgress -= new ZipProgressHandler(ProjectOperationProgress);
            if (ziperrorCode != ZipError.Success)
            {
                errorMessage = Program.RM.GetString("SaveXCFErrorMessage");
                projectOperation = ProjectOperation.Idle;
                return false;
            }

            errorMessage = "";
            projectOperation = ProjectOperation.Idle;
            return true;
        }
        /// <summary>
        /// Generates ConfigEdit.bin in the temp folder and sends it through the comm library inside
        /// the session Download opened; the finally block returns projectOperation to Idle on every
        /// exit.
        /// </summary>
        private bool DoDownload(ProntoType prontoType, out string errorMessage)
        {
            try
            {
                projectOperation = ProjectOperation.DownloadProject;

                // clean temp folder
                try
                {
                    DeleteDirectoriesAndFiles.DeleteDirectory(TempFolderPath);
                    //create new
                    Directory.CreateDirectory(TempFolderPath);
                }
                catch (Exception)
                {
                    errorMessage = Program.RM.GetString("CreateTemporaryFolderErrorMessage");
                    return false;
                }

                projectSubOperation = ProjectSubOperation.GenerateBinary;
                ConfigBinaryWriter.BinaryConversionProgress += new BinaryConversionProgressHandler(ProjectOperationProgress);
                string binaryFilePath = Path.Combine(TempFolderPath, "ConfigEdit.bin");
                int numberFails;
                // numberFails counts items the writer skipped; a nonzero count still lets the
                // download go on but sets errorInDownload.
                bool convResult = ConfigBinaryWriter.GenerateBinaryFile(this, binaryFilePath, out numberFails);
                ConfigBinaryWriter.BinaryConversionProgress -= new BinaryConversionProgressHandler(ProjectOperationProgress);

                // On conversion failure the detection service is started again and the session
                // opened in Download is closed before returning.
                if (!convResult)
                {
                    ConfigBinaryWriter.enumConversionError convReturnError = ConfigBinaryWriter.GetLastError();
                    switch (convReturnError)
                    {
                        case ConfigBinaryWriter.enumConversionError.CONVERSION_ERROR_UNSUPPORTED_IMAGE:
                            errorMessage = Program.RM.GetString("BinTranslateUnsupportedImage");
                            break;
                        default:
                            errorMessage = Program.RM.GetString("BinTranslateUnsupportedElement");
                            break;
                    }
                    if (shellHardwareDetectionStopped)
                    {
                        this.RestartShellHardwareDetection();
                    }
                    CommDLL.CloseDownloadSession("", 0);
                    return false;
                }

                projectSubOperation = ProjectSubOperation.DownloadBinary;
                CommDLL.DownloadProgress += new DownloadProgressHandler(ProjectOperationProgress);
                int downloadResult = CommDLL.DownloadFile(binaryFilePath, "");
                
                CommDLL.DownloadProgress -= new DownloadProgressHandler(ProjectOperationProgress);
                // The service is started again as soon as the transfer ends, whatever its result.
                if (shellHardwareDetectionStopped)
                {
                    this.RestartShellHardwareDetection();
                }
                // A non-zero transfer result gives the translated message and clears
                // errorInDownload so no report is shown.
                if (downloadResult != 0)
                {
                    errorMessage = CommDllErrorCodeTranslator.Translate(downloadResult);
                    errorInDownload = false;
                    return false;
                }
                errorInDownload = (numberFails > 0) ? true : false;
                errorMessage = "";
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                Log.Exception(ex);
                return false;
            }
            finally
            {
                projectOperation = ProjectOperation.Idle;
            }
        }
        /// <summary>
        /// Generates ConfigEdit.bin, then writes the package file: installer bytes followed by data
        /// blocks, each with its offset or length written after it. The finally block returns
        /// projectOperation to Idle on every exit.
        /// </summary>
        private bool DoPackAndGo(PackAndGoWorkerArgs args, out string errorMessage)
        {
            try
            {
                projectOperation = ProjectOperation.PackAndGoProject;

                // clean temp folder
                try
                {
                    DeleteDirectoriesAndFiles.DeleteDirectory(TempFolderPath);
                    //create new
                    Directory.CreateDirectory(TempFolderPath);
                }
                catch (Exception)
                {
                    errorMessage = Program.RM.GetString("CreateTemporaryFolderErrorMessage");
                    return false;
                }
                projectSubOperation = ProjectSubOperation.GenerateBinary;
                ConfigBinaryWriter.BinaryConversionProgress += new BinaryConversionProgressHandler(ProjectOperationProgress);
                string binaryFilePath = Path.Combine(TempFolderPath, "ConfigEdit.bin");
                int numberFails;
                bool convResult = ConfigBinaryWriter.GenerateBinaryFile(this, binaryFilePath, out numberFails);
                ConfigBinaryWriter.BinaryConversionProgress -= new BinaryConversionProgressHandler(ProjectOperationProgress);
                // A failed conversion only sets the message here; packaging still runs, and a
                // successful package step replaces the message with an empty one.
                if (!convResult)
                {
                    ConfigBinaryWriter.enumConversionError convReturnError = ConfigBinaryWriter.GetLastError();
                    switch (convReturnError)
                    {
                        case ConfigBinaryWriter.enumConversionError.CONVERSION_ERROR_UNSUPPORTED_IMAGE:
                            errorMessage = Program.RM.GetString("BinTranslateUnsupportedImage");
                            break;
                        default:
                            errorMessage = Program.RM.GetString("BinTranslateUnsupportedElement");
                            break;
                    }
                }
                projectSubOperation = ProjectSubOperation.GeneratePackAndGo;
                // Retrieving files (installer, bin file, Comm.dll)
                // create a new file and append the installer

                try
                {
                    // create the .exe file
                    FileStream output = File.Open(args.filePath, FileMode.Create, FileAccess.ReadWrite);
                    // Read the installer to the buffer
                    string installerPath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "PackAndGo.exe");
                    FileStream fileInput = File.Open(installerPath, FileMode.Open, FileAccess.Read);
                    // The whole installer is read into memory and copied first, so the package
                    // begins with the unchanged bytes of PackAndGo.exe.
                    byte[] buffer = new Byte[fileInput.Length];
                    fileInput.Read(buffer, 0, Convert.ToInt32(fileInput.Length));
                    fileInput.Close();
                    BinaryWriter binaryWriter = new BinaryWriter(output);
                    // write the installer into our new file
                    binaryWriter.Write(buffer);
                    // BinaryWriter.Write(string) writes a length-prefixed UTF-8 string, so "9600"
                    // becomes the byte 4 followed by four characters.
                    binaryWriter.Write(GetStringFromProntoType(this.ProntoType));
                    // write the Config.bin into our new file.
                    string CONFIG_BIN = "ConfigEdit.bin";
                    // The block name goes out as bare characters with its length, 14, written
                    // after it.
                    binaryWriter.Write(CONFIG_BIN.ToCharArray());
                    binaryWriter.Write((Int32)CONFIG_BIN.Length);
                    FileStream fileInput1 = File.Open(Path.Combine(TempFolderPath, "ConfigEdit.bin"), FileMode.Open, FileAccess.Read);
                    // The position is taken before the binary is written, so it is the offset of
                    // the binary's first byte: with a 100000-byte installer and type "9600" it is
                    // 100000 + 5 + 14 + 4 = 100023.
                    long nPosition = output.Position;
                    buffer = new byte[fileInput1.Length];
                    fileInput1.Read(buffer, 0, Convert.ToInt32(fileInput1.Length));
                    binaryWriter.Write(buffer);
                    binaryWriter.Write((int)nPosition);
                    binaryWriter.Write((int)fileInput1.Length);
                    fileInput1.Close();
                    // write the Comm.dll to the file
                    string commDllPath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Comm.dll");
                    FileStream fileInput2 = File.Open(commDllPath, FileMode.Open, FileAccess.Read);
                    // The same offset-then-length trailer follows the Comm.dll bytes.
                    nPosition = output.Position;
                    buffer = new byte[fileInput2.Length];
                    fileInput2.Read(buffer, 0, Convert.ToInt32(fileInput2.Length));
                    binaryWriter.Write(buffer);
                    binaryWriter.Write((Int32)nPosition);
                    binaryWriter.Write((Int32)fileInput2.Length);
                    fileInput2.Close();
                    // Each character is cast to a byte, keeping only its low eight bits, so 'é'
                    // (U+00E9) becomes 0xE9; the length follows the bytes.
                    char[] chars = args.installer.ToCharArray();
                    byte[] bytes = new byte[args.installer.Length];
                    for (int iCount = 0; iCount < args.installer.Length; ++iCount)
                        bytes[iCount] = (byte)chars[iCount];
                    binaryWriter.Write(bytes);
                    binaryWriter.Write((Int32)args.installer.Length);

                    chars = args.comments.ToCharArray();
                    bytes = new byte[args.comments.Length];
                    for (int iCount = 0; iCount < args.comments.Length; ++iCount)
                        bytes[iCount] = (byte)chars[iCount];
                    binaryWriter.Write(bytes);
                    binaryWriter.Write((Int32)args.comments.Length);

                    // write if the file is using the new PP Zip format or not.
                    string tempString = "PAGO_PEP2.0";
                    // The marker's characters end the package, with no length after them.
                    binaryWriter.Write(tempString.ToCharArray());

                    // finalize 
                    binaryWriter.Close();
                    output.Close();
                }
                catch
                {
                    errorMessage = Program.RM.GetString("PackAndGoCreationErrorMessage");
                    return false;
                }

                errorMessage = "";
                // Only a successful package step reaches here; skipped items set the flag that
                // makes PackAndGo show the report.
                errorInDownload = (numberFails > 0) ? true : false;
                return true;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                errorMessage = ex.Message;
                return false;
            }
            finally
            {
                projectOperation = ProjectOperation.Idle;
            }
        }
        /// <summary>
        /// Generates ConfigEdit.bin and starts the simulator executable from the configured
        /// simulator folder on it; the finally block returns projectOperation to Idle on every
        /// exit.
        /// </summary>
        private bool DoLaunchSimulator(ProntoType prontoType, out string errorMessage)
        {
            try
            {
                string homeFolder = null;
                AppConfiguration.GetValue("SimulatorFolder Path", out homeFolder);
                projectOperation = ProjectOperation.LaunchSimulator;

                try
                {
                    //clean up temporary folders
                    DeleteDirectoriesAndFiles.DeleteDirectory(TempFolderPath);
                    //create new
                    Directory.CreateDirectory(TempFolderPath);
                }
                catch (Exception)
                {
                    errorMessage = Program.RM.GetString("CreateTemporaryFolderErrorMessage");
                    return false;
                }

                projectSubOperation = ProjectSubOperation.GenerateBinary;
                ConfigBinaryWriter.BinaryConversionProgress += new BinaryConversionProgressHandler(ProjectOperationProgress);
                string binaryFilePath = Path.Combine(TempFolderPath, "ConfigEdit.bin");
                int numberFails;
                bool convResult = ConfigBinaryWriter.GenerateBinaryFile(this, binaryFilePath, out numberFails);
                ConfigBinaryWriter.BinaryConversionProgress -= new BinaryConversionProgressHandler(ProjectOperationProgress);

                errorMessage = "";
                // As in Pack-and-Go, a failed conversion only sets the message; the launch is
                // still attempted, and success clears the message.
                if (!convResult)
                {
                    ConfigBinaryWriter.enumConversionError convReturnError = ConfigBinaryWriter.GetLastError();
                    switch (convReturnError)
                    {
                        case ConfigBinaryWriter.enumConversionError.CONVERSION_ERROR_UNSUPPORTED_IMAGE:
                            errorMessage = Program.RM.GetString("BinTranslateUnsupportedImage");
                            break;
                        default:
                            errorMessage = Program.RM.GetString("BinTranslateUnsupportedElement");
                            break;
                    }
                }
                // launching Simulator
                try
                {
                    string simulatorProcessName = Program.RM.GetString("SimulatorProcessName");
                    // The handle kept in Simulator is ended first, then every process found under
                    // the localized process name.
                    Process[] simulatorProcesses = Process.GetProcessesByName(simulatorProcessName);
                    if (Simulator != null && !Simulator.HasExited)
                        Simulator.Kill();
                    foreach(Process p in simulatorProcesses) //Kill all intances of simulator
                        p.Kill();
                    Process simulator = new Process();
                    // The command line passes the simulator's appli-win32 folder, the type as its
                    // enum name (such as "TSU9600"), Simulator.conf from the same home folder, the
                    // full path of the generated binary, then a fixed list of switches as written.
                    simulator.StartInfo.FileName = Path.Combine(homeFolder, simulatorProcessName + ".exe");
                    simulator.StartInfo.Arguments = "/G:\"" + Path.Combine(homeFolder, "appli-win32") + "\"" +
                                                            " /P:" + prontoType.ToString() +
                                                            " /U:\"" + Path.Combine(homeFolder, "Simulator.conf") + "\"" +
                                                            " \"" + Path.GetFullPath(binaryFilePath) + "\"" +
                                                            " /D:initialcalibration" + 
                                                            " /D:tcpsocket" +
                                                            " /D:extender" +
                                                            " /D:contentserver" +
                                                            " /E:prontoscript" + 
                                                            " /E:irhandling" + 
                                                            " /E:alp" +
                                                            " /D:dispatcher" +
                                                            " /D:dns" +
                                                            " /D:ssdpdiscovery" +
                                                            " /D:pm" + 
                                                            " /D:tcpsocket" +
                                                            " /D:usb" +
                                                            " /D:wificheck" +
                                                            " /D:wificontrol" +
                                                            " /M:fullscreen" + 
                                                            " /M:zoom" + 
                                                            " /M:reset" +
                                                            " /M:pstoggle" +
                                                            " /M:combo1" +
                                                            " /M:combo2" +
                                                            " /M:psconsole";
                    simulator.StartInfo.CreateNoWindow = true;
                    simulator.Start();
                    // The new process replaces the stored handle, so the next launch ends this one
                    // first.
                    Simulator = simulator;
                }
                catch
                {
                    // A failure while ending old processes or starting the new one gives the
                    // launch error message.
                    errorMessage = Program.RM.GetString("LaunchSimulatorErrorMessage");
                    return false;
                }

                errorMessage = "";
                errorInDownload = (numberFails > 0 ? true : false);
                return true;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                errorMessage = ex.Message;
                return false;
            }
            finally
            {
                projectOperation = ProjectOperation.Idle;
            }
        }
        /// <summary>
        /// Stops the local ShellHWDetection service only when it is running and returns true only
        /// in that case, so the caller knows a restart is owed; any error counts as not stopped.
        /// </summary>
        private bool StopShellHardwareDetection()
        {
            bool isSHDstopped = false;
            try
            {
                ServiceController shdController = new ServiceController();
                shdController.MachineName = ".";
                shdController.ServiceName = "ShellHWDetection";
                ServiceControllerStatus state = shdController.Status;
                if (state == ServiceControllerStatus.Running)
                {
                    shdController.Stop();
                    isSHDstopped = true;
                }
                return isSHDstopped;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Starts the service again; errors are swallowed so a failed restart does not interrupt
        /// the calling flow.
        /// </summary>
        private void RestartShellHardwareDetection()
        {
            try
            {
                ServiceController shdController = new ServiceController();
                shdController.MachineName = ".";
                shdController.ServiceName = "ShellHWDetection";
                shdController.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forces notify back on before raising, so an explicit Notify call always reaches
        /// subscribers.
        /// </summary>
        public virtual void Notify(ProjectProntoTypeChangeEventArgs args)
        {
            notify = true;
            OnProntoTypeChanged(this, args);
        }

        public virtual void Notify(ProjectAttributeChangeEventArgs args)
        {
            notify = true;
            OnProjectAttributeChanged(this, args);
        }

        private void commandManager_CommandManagerModified(object sender, DocumentChangeEventArgs e)
        {
            if (ProjectModified != null)
                ProjectModified(this, new DocumentChangeEventArgs(e.CurrentModifiedStatus));
        }

        /// <summary>
        /// Each change in the executed-command count rechecks whether the project still matches the
        /// last download.
        /// </summary>
        private void commandManager_ExecutedCommandCountChanged(object sender, System.EventArgs e)
        {
            CheckAndSetProjectSyncState();
        }

        #region Override ElementManager
        /// <summary>
        /// Formats as the type followed by the name, for example "(TSU9600) Living".
        /// </summary>
        public override String ToString()
        {
            return "(" + ProntoType.ToString() + ") " + this.Name;
        }
        public override ElementType ElementType
        {
            get { return ElementType.Project; }
        }
        /// <summary>
        /// Element-level copies return null; whole projects are copied through the parameterless
        /// CreateCopy.
        /// </summary>
        public override Element CreateCopy(DataManager usedatamanager)
        {
            return null;
        }
        public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
        {
            return null;
        }
        public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
        {
        }
        public override void ClearExternalLinks()
        {
        }
        /// <summary>
        /// Empty while in sync; otherwise the tooltip text saying recent changes are not
        /// downloaded.
        /// </summary>
        public override string ValidityReason
        {
            get
            {
                if (RecentChangesDownloadedToControlPanel)
                    return "";
                else
                    return Program.RM.GetString("RecentChangesNotDownloadedTooltip");
            }
        }
        /// <summary>
        /// Cutting follows the same rule as deleting.
        /// </summary>
        public override bool IsCutAllowed()
        {
            return IsDeleteAllowed();
        }
        public override bool IsCopyAllowed()
        {
            return true;
        }
        /// <summary>
        /// Only project clipboard content can be pasted onto a project.
        /// </summary>
        public override bool IsPasteAllowed(ClipboardContentType contentType)
        {
            switch (contentType)
            {
                case ClipboardContentType.Project:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Allowed only inside a SolutionDataManager that holds at least two projects: 2 gives
        /// true, 1 gives false, and any other parent gives false.
        /// </summary>
        public override bool IsDeleteAllowed()
        {
            // A single project cannot be deleted
            SolutionDataManager parentAsDM = this.parent as SolutionDataManager;
            if (parentAsDM == null || parentAsDM.ProjectCount <= 1)
                return false;
            return true;
        }
        /// <summary>
        /// Project order in the tree cannot be changed in either direction.
        /// </summary>
        public override bool IsMoveUpAllowed()
        {
            return false;
        }
        public override bool IsMoveDownAllowed()
        {
            return false;
        }
        #endregion Override ElementManager
    }
}
