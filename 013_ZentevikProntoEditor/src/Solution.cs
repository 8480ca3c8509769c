namespace Zentevik.Pronto.Editor
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows.Forms;
    using System.IO;
    using System.ComponentModel;
    using Zentevik.Pronto.Common;
    using Zentevik.Pronto.Editor.Dialogs;
    using Zentevik.Pronto.Editor.XmlParser;

    #region Solution
    /// <summary>
    /// This class defines the solution used within this application.
    /// This solution is the combination of all projects that are loaded within this
    /// application.
    /// </summary>
    public sealed class Solution : Element
    {

        public delegate void OnSolutionClosedEventHandler(Solution solution);
        public event OnSolutionClosedEventHandler OnSolutionClosed;

        public delegate void ActiveProjectChangedEventHandler(Project project);
        public event ActiveProjectChangedEventHandler ActiveProjectChanged;

        public event EventHandler<SolutionChangeEventArgs> SolutionModified;

        /// <summary>
        /// Progress budget for load and save, in percent. Loading maps unzip to 0..90 and XML to
        /// 90..100. Saving maps the projects to 0..70 and splits the remaining 30 into XML (10% of
        /// it, 70..73) and zip (90% of it, 73..100).
        /// </summary>
        private const int ProjectPercentage = 70;
        private const int SolutionPercentage = 30;
        private const int ZipPercentage = 90;
        private const int XMLPercentage = 10;

        #region constructor


        /// <summary>
        /// This constructor initialises a new empty solution.
        /// </summary>
        public Solution()
            : base(null, 0)
        {
            // The solution starts with no projects and its own command manager. Its modified
            // events feed CheckIfSolutionModified.
            projects = new List<Project>();
            commandManager = new CommandManager();
            commandManager.CommandManagerModified += solutionCommandManager_Modified;
            ActiveProject = null;

            dataManager = new SolutionDataManager();
            // Keeps the ProjectModified subscriptions in step with projects being added, restored,
            // deleted or removed.
            dataManager.ProjectListChanged += dataManager_ProjectListChanged;

            // attach to the control panel change settings event
            dataManager.ControlPanelSettings.ControlPanelSettingsChanged += Solution_ControlPanelSettingsChanged;

            // Starts with the solution-level command manager as the active one.
            ActiveCommandManager = CommandManager;
        }


        #endregion

        #region Clean Solution

        public static readonly string SOLUTION_TYPE_STRING = "SOLUTION";

        /// <summary>
        /// Delete all temporary folders created during solution open.
        /// </summary>
        public static void DeleteAllSolutionTemporaryFolders()
        {
            Log.Assert(!string.IsNullOrEmpty(Solution.TempSolutionPath));
            Log.Assert(!string.IsNullOrEmpty(Solution.TempImageConvPath));

            if (System.IO.Directory.Exists(Solution.TempSolutionPath))
            {
                DeleteDirectoriesAndFiles.DeleteDirectory(Solution.TempSolutionPath);
            }

            if (System.IO.Directory.Exists(Solution.TempImageConvPath))
            {
                DeleteDirectoriesAndFiles.DeleteDirectory(Solution.TempImageConvPath);
            }
        }


        /// <summary>
        /// This method closes the solution
        /// </summary>
        /// <returns></returns>
        public bool Close()
        {
            bool bResult = true;

            DataManager.Close();

            try
            {
                Solution.DeleteAllSolutionTemporaryFolders();
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                bResult = false;
            }

            if (OnSolutionClosed != null)
            {
                OnSolutionClosed(this);
            }

            return bResult;

        }

        #endregion


        #region DataManager Properties

        public SolutionDataManager DataManager
        {
            get
            {
                return dataManager;
            }
        }


        #endregion


        #region CommandManager Properties

        public CommandManager CommandManager
        {
            get
            {
                return commandManager;
            }
        }

        /// <summary>
        /// Get the currently active command manager.
        /// </summary>
        public CommandManager ActiveCommandManager
        {
            // Assigning null makes the getter fall back to the solution's own CommandManager, so
            // it never returns null while that exists.
            get
            {
                if (activeCommandManager != null)
                {
                    return activeCommandManager;
                }
                else
                {
                    return CommandManager;
                }
            }
            set
            {
                activeCommandManager = value;
            }
        }
        #endregion

        #region Project Properties

        /// <summary>
        /// The currently active project
        /// </summary>
        public Project ActiveProject
        {
            get
            {
                return activeProject;
            }
            // Nothing happens when the same project is assigned again, so no reload, resync or
            // event. A project that is not yet loaded is loaded on first activation. The change
            // event is also raised when the value becomes null.
            set
            {
                if (activeProject != value)
                {
                    activeProject = value;

                    if (activeProject != null)
                    {
                        if (!activeProject.Loaded)
                        {
                            activeProject.Load();
                        }

                        // We need to always sync the project with database after any change
                        activeProject.DbSyncManager.SyncDatabaseAndProject(false, false);
                    }

                    if (ActiveProjectChanged != null)
                    {
                        ActiveProjectChanged(activeProject);
                    }
                }
            }
        }

        /// <summary>
        /// Check if the structure of the solution has been modified.
        /// </summary>
        public bool Modified
        {
            get
            {
                return modified;
            }
            // SolutionModified fires only on an actual change of the flag, not on every
            // assignment.
            set
            {
                if (modified != value)
                {
                    modified = value;
                    if (null != SolutionModified)
                    {
                        SolutionModified(this, new SolutionChangeEventArgs(modified));
                    }
                }
            }
        }

        /// <summary>
        /// If true, will present the save as dialog without attempting to save to the last opened file
        /// </summary>
        public bool ForceSaveAs
        {
            get
            {
                return forceSaveAs;
            }
            // Starts as true, so a new solution's first save always asks for a file name. A
            // successful Save resets it to false.
            set
            {
                forceSaveAs = value;
            }
        }
        #endregion


        /// <summary>
        /// Gets/sets current solution operation.
        /// </summary>
        public SolutionOperation CurrentSolutionOperation
        {
            set
            {
                solutionOperation = value;
            }
            get
            {
                return solutionOperation;
            }
        }

        /// <summary>
        /// Gets/sets current solution sub operation.
        /// </summary>
        public SolutionSubOperation CurrentSolutionSubOperation
        {
            set
            {
                solutionSubOperation = value;
            }
            get
            {
                return solutionSubOperation;
            }
        }

        /// <summary>
        /// The filename of the solution (full path)
        /// </summary>
        public string FileName
        {
            get
            {
                return fileName;
            }
            // Unlike FilePath, setting this does not update filePath.
            set
            {
                fileName = value;
            }
        }

        /// <summary>
        /// The file path of this file.
        /// </summary>
        public string FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                // Keeps fileName in step, for example "C:\x\a.xcf" gives "a.xcf".
                filePath = value;
                fileName = Path.GetFileName(filePath);
            }
        }

        /// <summary>
        /// The temporary folder for image conversion operations.
        /// </summary>
        public static string TempImageConvPath
        {
            // Read from the application configuration on every access. Environment variables in
            // the stored value such as %TEMP% are expanded.
            get
            {
                string tempImageConvPath = "";
                AppConfiguration.GetValue("TempImageConv Path", out tempImageConvPath);
                return Environment.ExpandEnvironmentVariables(tempImageConvPath);
            }
        }

        /// <summary>
        /// The temporary folder for storing solution files.
        /// </summary>
        public static string TempSolutionPath
        {
            get
            {
                string tempSolutionPath = "";
                AppConfiguration.GetValue("TempSolution Path", out tempSolutionPath);
                return Environment.ExpandEnvironmentVariables(tempSolutionPath);
            }
        }

        /// <summary>
        /// Returns the file extension for this solution
        /// </summary>
        public static string FileExtension
        {
            get
            {
                return Program.RM.GetString("prontoSolutionFileExtension");
            }
        }



        #region Solution Load/Save Functions


        /// <summary>
        /// Open a solution from a file.
        /// </summary>
        /// <param name="filePath">Name of the XML file that has to be loaded</param>
        /// <returns>True if the loading succeeded, false if not</returns>
        public bool Open(string filePath)
        {
            SolutionFileMetadata newSolutionFileMetadata;

            newSolutionFileMetadata = ReadSolutionFileMetadata(filePath);
            return Open(filePath, newSolutionFileMetadata);
        }

        /// <summary>
        /// Open a solution from a file.
        /// </summary>
        /// <param name="filePath">Name of the XML file that has to be loaded.</param>
        /// <param name="solutionFileMetadata">Metadata of given solution.</param>
        /// <returns>True if the loading succeeded, false if not.</returns>
        public bool Open(string filePath, SolutionFileMetadata solutionFileMetadata)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException(filePath);
            }

            bool isValidMajorVoVersion;
            bool isValidMinorVersion;
            // Only an unsupported major version rejects the file. An unsupported minor version
            // still goes on to load.
            SolutionXmlParserFactory.IsSupportedXmlVersion(solutionFileMetadata.XmlMajorVersion, solutionFileMetadata.XmlMinorVersion, out isValidMajorVoVersion, out isValidMinorVersion);
            if (!isValidMajorVoVersion)
            {
                return false;
            }

            SolutionWorkerArgs solutionArgs = new SolutionWorkerArgs();
            solutionArgs.filePath = filePath;
            solutionArgs.solutionFileMetadata = solutionFileMetadata;
            solutionArgs.operation = SolutionOperation.LoadSolution;

            // create background worker for doing background load executives.
            solutionBackgroundWorker = new BackgroundWorker();
            solutionBackgroundWorker.WorkerReportsProgress = true;
            solutionBackgroundWorker.DoWork += solutionBackgroundWorker_DoWork;
            solutionBackgroundWorker.ProgressChanged += solutionBackgroundWorker_ProgressChanged;
            solutionBackgroundWorker.RunWorkerCompleted += solutionBackgroundWorker_RunWorkerCompleted;

            progressDialog = new ProgressDialog();
            progressDialog.Text = Program.RM.GetString("ProjectLoadProgressDialogTitle");
            solutionBackgroundWorker.RunWorkerAsync(solutionArgs);
            // ShowDialog returns once RunWorkerCompleted closes the dialog.
            progressDialog.ShowDialog();

            // Pumps messages until the worker is no longer busy, so operationStatus is read only
            // after DoWork has finished.
            while (solutionBackgroundWorker.IsBusy)
            {
                System.Windows.Forms.Application.DoEvents();
            }

            // Handlers are detached and the worker dropped so the next Open or Save starts from a
            // fresh worker.
            solutionBackgroundWorker.DoWork -= solutionBackgroundWorker_DoWork;
            solutionBackgroundWorker.ProgressChanged -= solutionBackgroundWorker_ProgressChanged;
            solutionBackgroundWorker.RunWorkerCompleted -= solutionBackgroundWorker_RunWorkerCompleted;
            solutionBackgroundWorker = null;

            // operationStatus was written by DoWork on the worker thread. Modified and FilePath
            // change only after a successful load.
            if (operationStatus)
            {
                Modified = false;
                FilePath = filePath;
            }

            return operationStatus;
        }

        /// <summary>
        /// Closes the modal dialog, which releases the ShowDialog call in Open or Save.
        /// </summary>
        void solutionBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (progressDialog != null)
            {
                progressDialog.Close();
                progressDialog.Dispose();
                progressDialog = null;
            }
        }

        void solutionBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (progressDialog == null)
            {
                return;
            }

            // Values above 100 are logged and not shown. There is no lower bound check.
            if (e.ProgressPercentage > 100)
            {
                Log.Error("Progress percentage cannot be greater than 100");
                return;
            }

            string progressMessage = string.Format("{0}% completed", e.ProgressPercentage);
            progressDialog.SetProgress(e.ProgressPercentage, progressMessage);
        }

        /// <summary>
        /// Runs on the background thread. Exceptions are logged only and leave operationStatus
        /// false, so the caller sees a failed operation.
        /// </summary>
        void solutionBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                SolutionWorkerArgs solutionArgs = e.Argument as SolutionWorkerArgs;
                string message = "";

                // Reset first so a result from an earlier operation is never reported for this
                // one, including the default branch.
                operationStatus = false;

                switch (solutionArgs.operation)
                {
                    case SolutionOperation.SaveSolution:
                        {
                            operationStatus = DoSave(solutionArgs.filePath, solutionArgs.solutionFileMetadata.XmlMajorVersion, solutionArgs.solutionFileMetadata.XmlMinorVersion, out message);
                        }
                        break;
                    case SolutionOperation.LoadSolution:
                        {
                            // The metadata field is passed by ref, which is why SolutionWorkerArgs
                            // exposes fields rather than properties.
                            operationStatus = DoLoad(solutionArgs.filePath, ref solutionArgs.solutionFileMetadata, out message);
                        }
                        break;
                    default:
                        {
                            break;
                        }
                }

                // Failures are reported to the user here. Open and Save themselves only return
                // false.
                if (operationStatus == false)
                {
                    MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
            catch (Exception ex)
            {
                Log.Exception("Error when doing background work", ex);
            }
        }

        /// <summary>
        /// Maps the progress of the current sub-step, 0..100, into the overall range of the
        /// operation, based on the percentages above. Integer division truncates. When no sub-step
        /// matches, the raw value is passed on.
        /// </summary>
        void SolutionOperationProgress(object sender, ProgressChangedEventArgs e)
        {
            int percentage = e.ProgressPercentage;
            int projectIndex, projectCount;
            switch (CurrentSolutionOperation)
            {
                case SolutionOperation.LoadSolution:
                    {
                        switch (CurrentSolutionSubOperation)
                        {
                            case SolutionSubOperation.UnZip:
                                // Example: unzip at 50% gives 50 * 90 / 100 = 45.
                                percentage = e.ProgressPercentage * ZipPercentage / 100;
                                break;

                            case SolutionSubOperation.LoadXml:
                                // Example: XML load at 50% gives 50 * 10 / 100 + 90 = 95.
                                percentage = e.ProgressPercentage * XMLPercentage / 100
                                                    + ZipPercentage;
                                break;

                            default:
                                break;
                        }
                    }
                    break;

                case SolutionOperation.SaveSolution:
                    {
                        switch (CurrentSolutionSubOperation)
                        {
                            case SolutionSubOperation.SaveProjects:
                                // The sender is the project that is saving. Its position among the
                                // loaded projects places its share within 0..70.
                                projectIndex = DataManager.GetLoadedProjects().IndexOf(sender as Project);
                                projectCount = DataManager.LoadedProjectCount;
                                Log.Assert(projectIndex >= 0);
                                Log.Assert(projectCount > 0);
                                if (projectIndex >= 0 && projectCount > 0)
                                {
                                    // Example: second of four projects (index 1) at 50% gives (100
                                    // + 50) * 70 / 400 = 26.
                                    percentage = (projectIndex * 100 + e.ProgressPercentage) * ProjectPercentage / (projectCount * 100);
                                }
                                break;
                            case SolutionSubOperation.SaveXml:
                                // Example: XML save at 50% gives 70 + 50 * 10 * 30 / 10000 = 71.
                                // At 100% it gives 73.
                                percentage = ProjectPercentage + (e.ProgressPercentage * XMLPercentage * Solution.SolutionPercentage) / 10000;
                                break;

                            case SolutionSubOperation.Zip:
                                // continues from the end of the XML save progress
                                percentage = (ProjectPercentage + XMLPercentage * SolutionPercentage / 100)
                                                + (e.ProgressPercentage * ZipPercentage * SolutionPercentage) / 10000;
                                break;
                            default:
                                break;
                        }
                    }
                    break;
            }

            // Progress that arrives while no worker exists, for example outside Open or Save, is
            // dropped.
            if (solutionBackgroundWorker != null)
            {
                solutionBackgroundWorker.ReportProgress(percentage, e.UserState);
            }
        }

        /// <summary>
        /// Unzips the file into the temp solution folder, then parses MasterProject.xml from there.
        /// On failure errorMessage holds the text to show the user.
        /// </summary>
        private bool DoLoad(string filePath, ref SolutionFileMetadata solutionFileMetadata, out string errorMessage)
        {
            errorMessage = "";

            CurrentSolutionOperation = SolutionOperation.LoadSolution;

            try
            {
                // create temporary folder for doing file operations.
                try
                {
                    // Both temp folders are emptied first so files left from an earlier solution
                    // cannot mix with the ones unzipped now.
                    Solution.DeleteAllSolutionTemporaryFolders();
                    Directory.CreateDirectory(TempSolutionPath);
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                    errorMessage = Program.RM.GetString("CreateTemporaryFolderErrorMessage");
                    return false;
                }

                //First, unzip the solution file
                CurrentSolutionSubOperation = SolutionSubOperation.UnZip;
                // ZipProgress is a static event, so the handler is removed straight after the call
                // to keep later zip work from reporting into this solution.
                Zentevik.Pronto.Common.Zip.ZipProgress += new Zentevik.Pronto.Common.ZipProgressHandler(this.SolutionOperationProgress);

                int unzipedFileCount;
                string comments;
                ZipError status = Zentevik.Pronto.Common.Zip.UnzipFile(filePath, TempSolutionPath, out comments, out unzipedFileCount);
                Zip.ZipProgress -= new Zentevik.Pronto.Common.ZipProgressHandler(this.SolutionOperationProgress);

                // An archive that unzips without error but yields no files is also treated as
                // corrupt.
                if (status != ZipError.Success || unzipedFileCount == 0)
                {
                    //in this case, we need to tell user that this is a corrupt solution file
                    errorMessage = Program.RM.GetString("CorruptMXCFLoadMessage");
                    return false;
                }
                // User comments come from the metadata read before the worker started, not from
                // the comments returned by the unzip.
                DataManager.UserComments = solutionFileMetadata.Comments;

                CurrentSolutionSubOperation = SolutionSubOperation.LoadXml;
                //Next, load the XML parser
                if (!ReadXML(solutionFileMetadata.XmlMajorVersion, solutionFileMetadata.XmlMinorVersion, out errorMessage))
                {
                    return false;
                }

                errorMessage = "";
                return true;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                errorMessage = Program.RM.GetString("CorruptMXCFLoadMessage");
                return false;
            }
            finally
            {
                // Back to Idle so later progress events are not mapped as load progress.
                CurrentSolutionOperation = SolutionOperation.Idle;
            }
        }

        /// <summary>
        /// Builds the temp folder contents and zips it to filePath. Unloaded projects keep their
        /// unzipped .xcf files, loaded ones are written afresh, then the solution XML is written,
        /// then everything is zipped.
        /// </summary>
        private bool DoSave(string filePath, int xmlMajorVersion, int xmlMinorVersion, out string errorMessage)
        {
            errorMessage = "";

            CurrentSolutionOperation = SolutionOperation.SaveSolution;

            //First, delete the xcf files from the temp directory, except those of projects that are not loaded
            List<string> unloadedProjects = new List<string>();
            // Unloaded projects are not saved again below, so their .xcf from the opened archive
            // is their only copy and must stay in the temp folder.
            foreach (Project p in this.DataManager.GetProjects())
            {
                if (!p.Loaded)
                    unloadedProjects.Add(p.Name);
            }

            string[] files = Directory.GetFiles(Solution.TempSolutionPath, "*.xcf");
            foreach (string tmpxcfFile in files)
            {
                // Matches file names without extension against project names. Every other .xcf is
                // deleted so a removed or renamed project does not end up in the archive.
                if (!unloadedProjects.Contains( Path.GetFileNameWithoutExtension(tmpxcfFile)) )
                {
                    try
                    {
                        File.Delete(tmpxcfFile);
                    }
                    catch (Exception ex)
                    {
                        Log.Exception(ex);
                        MessageBox.Show(Program.RM.GetString("SaveXCFErrorMessage"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
            }

            //Next, save all loaded projects to separate XCF files in a temporary directory
            CurrentSolutionSubOperation = SolutionSubOperation.SaveProjects;
            // Only loaded projects are written. Progress is scaled over this same list in
            // SolutionOperationProgress.
            foreach (Project project in this.DataManager.GetLoadedProjects()) // saving only valid projects, ignoring corrupted projects
            {
                project.ProjectOperationProgressChanged += new EventHandler<ProgressChangedEventArgs>(this.SolutionOperationProgress);

                // Written as Name.<project extension> into the temp solution folder, so each
                // project name maps to one file there.
                bool saveOk = project.SaveToNewestVersion(Path.Combine(TempSolutionPath, project.Name + "." + Program.RM.GetString("prontoFileExtension")), false);

                project.ProjectOperationProgressChanged -= new EventHandler<ProgressChangedEventArgs>(this.SolutionOperationProgress);

                // The first project that fails to save stops the whole save before any XML or zip
                // is written.
                if (!saveOk)
                {
                    return false;
                }
            }

            try
            {
                //Next, save the solution XML
                CurrentSolutionSubOperation = SolutionSubOperation.SaveXml;

                if (!WriteXML(xmlMajorVersion, xmlMinorVersion, out errorMessage))
                {
                    return false;
                }

                //Next, delete the temporary project folder
                try
                {
                    DeleteDirectoriesAndFiles.DeleteDirectory(Project.TempFolderPath);
                }
                catch
                {
                }

                string comments;
                // The header written as the zip comment is the one
                // ReadSolutionFileMetadataFromComments parses when the file is opened again.
                ConstructCommentString(xmlMajorVersion, xmlMinorVersion, out comments);

                //Finally, zip up the temp directory, write that to the output file
                CurrentSolutionSubOperation = SolutionSubOperation.Zip;
                Zentevik.Pronto.Common.Zip.ZipProgress += new Zentevik.Pronto.Common.ZipProgressHandler(this.SolutionOperationProgress);
                // Zips the whole temp solution folder, including kept unloaded .xcf files and
                // MasterProject.xml.
                var zipResult = Zip.ZipFiles(TempSolutionPath, filePath, comments);
                Zentevik.Pronto.Common.Zip.ZipProgress -= new Zentevik.Pronto.Common.ZipProgressHandler(this.SolutionOperationProgress);

                if (zipResult != ZipError.Success)
                {
                    errorMessage = Program.RM.GetString("SaveXCFErrorMessage");
                    return false;
                }

                return true;
            }
            catch (Exception exc)
            {
                Log.Exception(exc);
                errorMessage = Program.RM.GetString("SaveXCFErrorMessage");
                return false;
            }
            finally
            {
                CurrentSolutionOperation = SolutionOperation.Idle;
            }
        }

        /// <summary>
        /// Save the current solution to a file. Note that the Filename is also set.
        /// </summary>
        /// <param name="filePath">Name of file to save to</param>
        /// <returns></returns>
        public bool Save(string filePath)
        {
            int xmlMajorVersion, xmlMinorVersion;
            SolutionXmlParserFactory.GetLatestSupportedVersion(out xmlMajorVersion, out xmlMinorVersion);
            return Save(filePath, xmlMajorVersion, xmlMinorVersion);
        }

        /// <summary>
        /// Runs DoSave on a background worker behind a modal progress dialog, like Open. Saved
        /// state, file path, last save path and ForceSaveAs change only when the worker reported
        /// success.
        /// </summary>
        public bool Save(string filePath, int xmlMajorVersion, int xmlMinorVersion)
        {
            try
            {
                CurrentSolutionOperation = SolutionOperation.SaveSolution;

                SolutionWorkerArgs solutionArgs = new SolutionWorkerArgs();
                solutionArgs.filePath = filePath;
                solutionArgs.solutionFileMetadata = new SolutionFileMetadata() { XmlMajorVersion = xmlMajorVersion, XmlMinorVersion = xmlMinorVersion };
                solutionArgs.operation = SolutionOperation.SaveSolution;

                // create background worker for doing background save executives.
                solutionBackgroundWorker = new BackgroundWorker();
                solutionBackgroundWorker.WorkerReportsProgress = true;
                solutionBackgroundWorker.DoWork += solutionBackgroundWorker_DoWork;
                solutionBackgroundWorker.ProgressChanged += solutionBackgroundWorker_ProgressChanged;
                solutionBackgroundWorker.RunWorkerCompleted += solutionBackgroundWorker_RunWorkerCompleted;

                progressDialog = new ProgressDialog();
                progressDialog.Text = Program.RM.GetString("ProjectSaveProgressDialogTitle");
                solutionBackgroundWorker.RunWorkerAsync(solutionArgs);
                progressDialog.ShowDialog();

                while (solutionBackgroundWorker.IsBusy)
                {
                    System.Windows.Forms.Application.DoEvents();
                }

                solutionBackgroundWorker.DoWork -= solutionBackgroundWorker_DoWork;
                solutionBackgroundWorker.ProgressChanged -= solutionBackgroundWorker_ProgressChanged;
                solutionBackgroundWorker.RunWorkerCompleted -= solutionBackgroundWorker_RunWorkerCompleted;
                solutionBackgroundWorker = null;

                if (operationStatus != true)
                {
                    return false;
                }

                CommandManager.NotifySaved();

                FilePath = filePath;

                Modified = false;

                AppConfiguration.SetValue("Last File Save Path", filePath);

                ForceSaveAs = false;

                return true;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                MessageBox.Show(Program.RM.GetString("SaveXCFErrorMessage"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                // Reset to Idle here as well as in DoSave, since this method sets it before
                // starting the worker.
                CurrentSolutionOperation = SolutionOperation.Idle;
            }
        }

        /// <summary>
        /// Write the solution to the XML file in the temporary solution folder.
        /// </summary>
        /// <param name="xmlMajorVersion">Major version of the XML format</param>
        /// <param name="xmlMinorVersion">Minor version of the XML format</param>
        /// <param name="errorMessage">Error message if the save failed</param>
        /// <returns>True if the XML file was saved, false if not</returns>
        private bool WriteXML(int xmlMajorVersion, int xmlMinorVersion, out string errorMessage)
        {
            // create XML parser
            ISolutionXmlParser xmlParser = SolutionXmlParserFactory.LoadXmlParser(xmlMajorVersion, xmlMinorVersion, DataManager);
            if (xmlParser == null)
            {
                errorMessage = Program.RM.GetString("XCFSaveFailMessage");
                return false;
            }
            SolutionXmlProgressHandler progressHandler = new SolutionXmlProgressHandler(SolutionOperationProgress);
            xmlParser.Subscribe(progressHandler);

            CurrentSolutionSubOperation = SolutionSubOperation.SaveXml;
            // The fixed file name MasterProject.xml is also what ReadXML loads.
            bool saveOK = xmlParser.Save(Path.Combine(TempSolutionPath, "MasterProject.xml"));
            xmlParser.UnSubscribe(progressHandler);

            if (!saveOK)
            {
                errorMessage = Program.RM.GetString("SaveXCFErrorMessage");
                return false;
            }

            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Load the solution from the XML file in the temporary solution folder.
        /// </summary>
        /// <param name="xmlMajorVersion">Major version of the XML format</param>
        /// <param name="xmlMinorVersion">Minor version of the XML format</param>
        /// <param name="errorMessage">Error message if the load failed</param>
        /// <returns>True if the XML file was loaded, false if not</returns>
        private bool ReadXML(int xmlMajorVersion, int xmlMinorVersion, out string errorMessage)
        {
            // create XML parser
            ISolutionXmlParser xmlParser = SolutionXmlParser.LoadXmlParser(xmlMajorVersion, xmlMinorVersion, DataManager);
            if (xmlParser == null)
            {
                errorMessage = Program.RM.GetString("CorruptMXCFLoadMessage");
                return false;
            }
            SolutionXmlProgressHandler progressHandler = new SolutionXmlProgressHandler(SolutionOperationProgress);
            xmlParser.Subscribe(progressHandler);

            solutionSubOperation = SolutionSubOperation.LoadXml;
            string masterProjectPath = Path.Combine(TempSolutionPath, "MasterProject.xml");
            // The parser is expected to set errorMessage when it returns false.
            bool loadOk = xmlParser.Load(masterProjectPath, out errorMessage);
            xmlParser.UnSubscribe(progressHandler);
            if (!loadOk)
            {
                Log.Assert(errorMessage != "", "errorMessage was not set !");
                return false;
            }

            // Cross-references are resolved only after the whole XML parsed successfully.
            DataManager.ResolveAfterLoad();
            errorMessage = "";
            return true;
        }
        #endregion

        #region Project Functions
        /// <summary>
        /// Get the Project parent of given Activity object
        /// </summary>
        /// <param name="activity">Activity object, for which project is requested</param>
        /// <returns>Project that contains the given Activity</returns>
        public Project GetProjectContainingActivity(Activity activity)
        {
            if (activity == null)
            {
                return null;
            }

            foreach (Project project in DataManager.GetProjects())
            {
                if (project.DataManager.GetActivities().Contains(activity))
                {
                    return project;
                }
            }

            return null;
        }

        /// <summary>
        /// Get the project parent of a particular page.
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public Project GetProjectContainingPage(Page page)
        {
            if (page == null)
            {
                return null;
            }
            // A page whose parent is not an Activity yields null.
            return GetProjectContainingActivity(page.Parent as Activity);
        }

        /// <summary>
        /// Get the project parent of a particular category.
        /// </summary>
        /// <param name="category">MacroCategory object</param>
        /// <returns>The project parent of given category</returns>
        public Project GetProjectContainingMacroCategory(MacroCategory category)
        {
            // A MacroCategory is passed on as a Page, so its parent activity decides the project.
            return GetProjectContainingPage(category);
        }

        /// <summary>
        /// Get the project parent of a particular macro
        /// </summary>
        /// <param name="macro">Macro object</param>
        /// <returns>The project parent of given macro</returns>
        public Project GetProjectContainingMacro(Macro macro)
        {
            if (macro == null)
            {
                return null;
            }

            // A macro whose parent is not a MacroCategory yields null.
            MacroCategory containingCategory = macro.Parent as MacroCategory;
            return GetProjectContainingMacroCategory(containingCategory);
        }

        /// <summary>
        /// Get the project parent of a particular element
        /// </summary>
        /// <param name="element">The element</param>
        /// <returns>Project that contains given element</returns>
        public Project GetProjectContainingElement(Element element)
        {
            switch (element.ElementType)
            {
                case ElementType.Page:
                    return GetProjectContainingPage(element as Page);

                case ElementType.MacroCategory:
                    return GetProjectContainingMacroCategory(element as MacroCategory);

                case ElementType.Macro:
                    return GetProjectContainingMacro(element as Macro);

                case ElementType.Project:
                    return element as Project;

                // Any other element type resolves only if the element is itself an Activity.
                // Otherwise the result is null.
                default:
                    {
                        Activity activity = element as Activity;
                        if (activity != null)
                        {
                            return GetProjectContainingActivity(activity);
                        }
                    }
                    break;
            }

            return null;
        }

        #endregion

        #region Delegates

        void solutionCommandManager_Modified(object sender, DocumentChangeEventArgs e)
        {
            CheckIfSolutionModified();
        }

        void project_ProjectModified(object sender, DocumentChangeEventArgs e)
        {
            CheckIfSolutionModified();
        }

        /// <summary>
        /// Subscriptions follow the list changes, so a project dropped from the solution no longer
        /// affects the solution's modified state.
        /// </summary>
        void dataManager_ProjectListChanged(object sender, ProjectListChangeEventArgs e)
        {
            foreach (Project project in e.Item)
            {
                if (e.Added || e.Restored)
                {
                    project.ProjectModified += project_ProjectModified;
                }
                else if (e.Deleted || e.Removed)
                {
                    project.ProjectModified -= project_ProjectModified;
                }
            }
        }

        void Solution_ControlPanelSettingsChanged(object sender, ControlPanelSettingsChangeEventArgs e)
        {
            // if any settings changed mark that the projects have not been downloaded to the handheld.
            foreach (Project p in DataManager.GetProjects())
            {
                p.SolutionSettingsChangedSincelastDownload = true;
            }
        }

        /// <summary>
        /// Recomputes the flag from the solution command manager and all projects. When all of them
        /// report unmodified, for example after undoing every change, the solution flag is cleared
        /// again.
        /// </summary>
        bool CheckIfSolutionModified()
        {
            bool changed = false;
            if (CommandManager.Modified)
            {
                Modified = true;
                changed = true;
            }
            else
            {
                foreach (Project project in DataManager.GetProjects())
                {
                    if (project.Modified)
                    {
                        Modified = true;
                        changed = true;
                        break;
                    }
                }
            }

            if (!changed)
            {
                //changes has been made and then undone
                Modified = false;
            }

            return Modified;
        }
        #endregion

        /// <summary>
        /// This method reads the version of a solution file from the comments.
        /// The comments in this case are a string containing multiple lines in the following format:
        /// Type:XXXX
        /// Version:mmm.nnn
        /// Comments:YYYY
        /// where
        /// XXXX == the comments being the first line are determined to define the solution type
        ///      == This can be solution or project
        /// YYYY is a one line comment that kan be edited by the user
        /// mmm is the major version number of the file format.
        /// nnn is the minor version number of the file format
        /// </summary>
        /// <param name="zipComment"></param>
        /// <returns></returns>
        public static SolutionFileMetadata ReadSolutionFileMetadataFromComments(string zipComment)
        {
            // Missing or unparsable lines leave the defaults of a new SolutionFileMetadata in
            // place.
            SolutionFileMetadata solutionFileMetadata = new SolutionFileMetadata();

            try
            {
                string[] stringSeparator = new string[] { "\n", "\r\n" };
                char[] chars = ":".ToCharArray();
                bool bLookingForUserComments = false;

                //split the comments along lines, first "\r\n", else "\n"
                string[] splitComments = zipComment.Split(stringSeparator, StringSplitOptions.None);
                for (int i = 0; i < splitComments.Length; ++i)
                {
                    //split each line up along the first ":"
                    string[] splitLine = splitComments[i].Split(chars, 2);

                    //load line which matches up to a known value
                    if (splitLine[0].CompareTo("Version") == 0)
                    {
                        // Expects the fixed "mmm.nnn" layout, for example "001.002" gives 1 and 2.
                        // A shorter value throws and ends parsing.
                        string majorVersionString = splitLine[1].Substring(0, 3);
                        string minorVersionString = splitLine[1].Substring(4, 3);
                        solutionFileMetadata.XmlMajorVersion = int.Parse(majorVersionString);
                        solutionFileMetadata.XmlMinorVersion = int.Parse(minorVersionString);
                    }
                    else if (splitLine[0].CompareTo("Comments") == 0)
                    {
                        solutionFileMetadata.Comments = splitLine[1];
                        // From here on, lines that match no known key are appended to the comments
                        // with "\r\n", so multi-line user comments survive.
                        bLookingForUserComments = true;
                    }
                    else if (bLookingForUserComments)
                    {
                        solutionFileMetadata.Comments += "\r\n" + splitComments[i];
                    }
                }
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }

            return solutionFileMetadata;
        }

        private void ConstructCommentString(int xmlMajorVersion, int xmlMinorVersion, out string comments)
        {
            string type = Solution.SOLUTION_TYPE_STRING;
            // Example: versions 1 and 2 give "001.002", which the reader takes as three digits at
            // position 0 and at position 4.
            string version = string.Format("00{0}.00{1}", xmlMajorVersion, xmlMinorVersion);
            comments = string.Format("Type:{0}\nVersion:{1}\nComments:{2}",
                    type,
                    version,
                    DataManager.UserComments);
        }

        /// <summary>
        /// This method reads the version of the file from the file.
        /// The returned value can for instance be used to figure out which
        /// version of the file format was used in the file.
        /// </summary>
        /// <returns></returns>
        public static SolutionFileMetadata ReadSolutionFileMetadata(string filePath)
        {
            string comments = Zip.GetZipComments(filePath);
            return ReadSolutionFileMetadataFromComments(comments);
        }

        public class SolutionWorkerArgs
        {
            public string filePath;
            public SolutionFileMetadata solutionFileMetadata;
            public SolutionOperation operation;

            public SolutionWorkerArgs()
            {
                filePath = null;
            }
        }

        #region IElement implementation

        public override ElementType ElementType
        {
            get
            {
                return ElementType.Solution;
            }
        }

        /// <summary>
        /// Always returns null, so callers copying elements get no solution copy.
        /// </summary>
        public override Element CreateCopy(DataManager usedatamanager)
        {
            //Solutions cannot actually be copied
            return null;
        }

        public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
        {
            //Solutions cannot actually be copied
            return null;
        }


        /// <summary>
        /// Substitutes any links to the object in the elementtable with references to the correponding referencer
        /// </summary>
        /// <param name="substitutiontable"></param>
        public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
        {
        }


        /// <summary>
        /// Clears all links inside the element to elements outside the element
        /// </summary>
        public override void ClearExternalLinks()
        {
        }

        #endregion

        #region Private member variables
        private List<Project> projects;
        private Project activeProject;
        private bool modified;
        private CommandManager commandManager;
        private CommandManager activeCommandManager;

        private SolutionSubOperation solutionSubOperation;

        /// <summary>
        /// The filename of the solution
        /// </summary>
        string fileName;
        /// <summary>
        /// The filepath of the solution.
        /// </summary>
        string filePath;

        private bool forceSaveAs = true;

        private SolutionDataManager dataManager;

        private SolutionOperation solutionOperation = SolutionOperation.Idle;

        /// <summary>
        /// Written by DoWork on the worker thread and read on the UI thread after the worker
        /// finished.
        /// </summary>
        private bool operationStatus;

        private BackgroundWorker solutionBackgroundWorker;
        private ProgressDialog progressDialog;


        #endregion
    }
    #endregion

    /// <summary>
    /// EventArgs class for Solution events (e.g. solution modified status has changed)
    /// </summary>
    public class SolutionChangeEventArgs : EventArgs
    {
        public bool CurrentModifiedStatus;
        public SolutionChangeEventArgs(bool bModified)
        {
            CurrentModifiedStatus = bModified;
        }
    }

}
