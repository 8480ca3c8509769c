/*
 * Keeps one process-wide active Solution and routes opening, creating and saving through it. Open
 * picks a path by file type. Both open paths first delete every solution temporary folder, then
 * build a Solution through SolutionFactory and make it active. Assigning ActiveSolution moves the
 * closed-event subscription from the old solution to the new one and raises ActiveSolutionChanged.
 * The closed handler clears ActiveSolution when that same solution closes. ActiveProject and Save
 * forward to the active solution and return null or false, or do nothing, when none is set.
 */
#region Using directives

using System;
using System.Text;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.XmlParser;
using System.IO;

#endregion Using directives

namespace Zentevik.Pronto.Editor {
    public class SolutionManager {

        /// <summary>
        /// Handlers receive the manager and the new active solution, which is null after the active
        /// solution closes.
        /// </summary>
        public delegate void OnActiveSolutionChangedEventHandler(object sender, Solution activeSolution);
        public event OnActiveSolutionChangedEventHandler ActiveSolutionChanged;
        
        private Solution activeSolution;
        
        public Solution ActiveSolution {
            get{ return activeSolution; }
            private set { 
                // Assigning the instance already held returns here, so the handler is not
                // subscribed twice and no change event is raised.
                if(ReferenceEquals(activeSolution, value)) {
                    return;
                }
                // Unhooking the replaced solution means its later close no longer calls back into
                // this manager.
                if(activeSolution != null) {
                    activeSolution.OnSolutionClosed -= new Solution.OnSolutionClosedEventHandler(activeSolution_OnSolutionClosed);
                }
                activeSolution = value;
                if(activeSolution != null) {
                    activeSolution.OnSolutionClosed += new Solution.OnSolutionClosedEventHandler(activeSolution_OnSolutionClosed);
                }
                // Raised only after the subscription is in place, and also raised when the new
                // value is null.
                OnActiveSolutionChanged(this);
            }
        }

        public Project ActiveProject { 
            get{ 
                if(ActiveSolution == null) {
                    return null;
                }
                return ActiveSolution.ActiveProject; 
            }
            // The assignment is silently dropped while no solution is active.
            set {
                if(ActiveSolution == null) {
                    return;
                }
                ActiveSolution.ActiveProject = value;
            }
        }

        private SolutionManager() {
        }

        private void OnActiveSolutionChanged(object sender) {
            if(ActiveSolutionChanged != null) { 
                ActiveSolutionChanged(sender, this.ActiveSolution);
            }
        }
        
        private static SolutionManager instance = null;
        private static object instanceLock = new object();
        public static SolutionManager Instance {
            get {
                // The lock ensures that only one instance is created, even when several threads
                // read Instance for the first time together.
                lock(instanceLock) {
                    if(instance == null) {
                        instance = new SolutionManager();
                    }
                    return instance; 
                }
            }
        }
        
        /// <summary>
        /// Returns true only when a solution was built and made active. For an unknown or
        /// unexpected file type, or on any exception, it reaches the end, sets the out value to
        /// null and returns false.
        /// </summary>
        public bool Open(string filePath, bool showDialog, out Solution solution) {
            try {
                ProntoFileType fileType = UtilityFunctions.GetProntoFileType(filePath);
                switch(fileType) {
                    case ProntoFileType.Project:
                        Project.ReadConfigFileMetadata(filePath);
                        return OpenProject(filePath, showDialog, out solution);
                    case ProntoFileType.Solution:
                        return OpenSolution(filePath, showDialog, out solution);
                    case ProntoFileType.Unknown:
                        MessageBox.Show(Program.RM.GetString("FileTypeNotSupported"), 
                            Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    default:
                        Log.Error("Default case reached with value "+fileType);
                        break;
                }
            }
            catch(Exception e) {
                Log.Exception(e);
            }
            solution = null;
            return false;
        }

        private bool OpenSolution(string filePath, bool showDialog, out Solution solution) {
            bool cleaned = CleanSolutionFolder();
            if(!cleaned) {
                solution = null;
                return false;
            }
            solution = SolutionFactory.CreateSolutionFromFile(filePath);
            if(solution == null) {
                return false;
            }
            // Only a solution with exactly one project gets a loaded active project. If that Load
            // fails, the solution still becomes active without an active project.
            if(solution.DataManager.ProjectCount == 1) {
                Project project = solution.DataManager.GetProjects()[0];
                if(project.Load()) {
                    solution.ActiveProject = project;
                }
            }
            ActiveSolution = solution;
            return true;
        }

        private bool OpenProject(string filePath, bool showDialog, out Solution solution) {
            bool cleaned = CleanSolutionFolder();
            if(!cleaned) {
                solution = null;
                return false;
            }
            // Unlike OpenSolution, no project is loaded or made active here.
            solution = SolutionFactory.CreateSolutionFormProjectFile(filePath);
            if(solution != null) {
                ActiveSolution = solution;
                return true;
            }
            else {
                return false;
            }
        }

        public bool New(out Solution solution) {
            solution = SolutionFactory.CreateSolution();
            if(solution != null) {
                // The solution is made active before the temporary folder is checked. If creating
                // that folder throws, the solution is closed and false is returned, while the out
                // value still refers to it.
                ActiveSolution = solution;
                try {
                    if(!Directory.Exists(Solution.TempSolutionPath)) {
                        Directory.CreateDirectory(Solution.TempSolutionPath);
                    }
                }
                catch(Exception e) {
                    Log.Exception(e);
                    solution.Close();
                    return false;
                }
            }
            return ReferenceEquals(solution, null) == false;
        }

        public bool New(ProntoType prontoType, out Solution solution)
        {
            // Unknown is rejected before any shared state changes. After this check the type
            // becomes the system default even if the factory then returns null.
            if (prontoType == ProntoType.Unknown)
            {
                solution = null;
                return false;
            }
            SystemProjectManager.Instance.DefaultProntoType = prontoType;

            solution = SolutionFactory.CreateSolution(prontoType);
            if (solution == null) {
                return false;
            }
            ActiveSolution = solution;
            return true;
        }

        public bool Save(string filePath) {
            if(ActiveSolution == null) {
                return false;
            }
            return ActiveSolution.Save(filePath);
        }

        public bool Save(string filePath, int xmlMajorVersion, int xmlMinorVersion) {
            if(ActiveSolution == null) {
                return false;
            }
            return ActiveSolution.Save(filePath, xmlMajorVersion, xmlMinorVersion);
        }

        /// <summary>
        /// Turns any exception from the folder deletion into false, so both open paths stop before
        /// creating a solution.
        /// </summary>
        private bool CleanSolutionFolder() {
            try {
                Solution.DeleteAllSolutionTemporaryFolders();
            }
            catch(Exception e) {
                Log.Exception(e);
                return false;
            }
            return true;
        }

        private void activeSolution_OnSolutionClosed(Solution solution) {
            // Closing a solution that is no longer active leaves the current active solution
            // untouched.
            if(ReferenceEquals(solution, this.ActiveSolution)) {
                this.ActiveSolution = null;
            }
        }
    }
}
