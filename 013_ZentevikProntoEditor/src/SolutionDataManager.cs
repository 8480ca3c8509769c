using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.CFInterfaces;   //20060602 added Prontocompatibility

namespace Zentevik.Pronto.Editor
{	
	/// <summary>
	/// The SolutionDataManager is the base class of holding all data for a solution.
	/// It derives of the DataManager.
	/// </summary>
	[Serializable()]
    public class SolutionDataManager : DataManager, ICfSolutionDataManager
    {
        /// <summary>
        /// Main constructor function for SolutionDataManager.
        /// The SolutionDataManager holds the projects, which in turn hold the data.
        /// </summary>
        public SolutionDataManager()
        {
            // Projects marked deleted stay in this list; most lookups below skip them.
            projects = new Collection<Project>();
            solutionControlPanelSettings = new ControlPanelSettings();
            solutionControlPanelSettings.Parent = this;
            // A new solution starts in managed Wi-Fi mode.
            solutionControlPanelSettings.WifiSettings.Mode = WifiMode.Managed;
            // Set through the property, so the attribute-changed event can be raised during
            // construction.
            this.MasterProjectName = Program.RM.GetString("DefaultSolutionName");
        }

        /// <summary>
        /// Returns the position of the project among the projects that are not deleted.
        /// </summary>
        /// <param name="project">The project to look up.</param>
        /// <returns>The index, or -1 if not found or deleted.</returns>
        public int IndexOf(Project project)
        {
            // The result counts only non-deleted projects before it. Example: list [A, B(deleted),
            // C] gives C the index 1.
            if (project == null || project.Deleted)
            {
                return -1;
            }

            // An unknown project gives -1 here; the loop then does not run, so -1 is returned.
            int index = this.projects.IndexOf(project);
            
            int icount = 0;

            for (int i = 0; i < index; ++i)
            {
                if (this.projects[i].Deleted)
                {
                    ++icount;
                }
            }

            return index - icount;
        }

        /// <summary>
        /// Method that returns all the projects, that is not deleted.
        /// Select them and puts them in collection and return the collection. 
        /// </summary>
        /// <returns>The collection that is not deleted.</returns>
        public Collection<Project> GetProjects()
        {
            Collection<Project> localProjects = new Collection<Project>();

            Project project = null;
            for (int i = 0; i < projects.Count; ++i)
            {
                project = projects[i];
                if (project != null && !project.Deleted)
                {
                    localProjects.Add(project);
                }
            }

            return localProjects;
        }

        /// <summary>
        /// Method that returns the loaded projects
        /// </summary>
        /// <returns>The loaded projects that is not deleted</returns>
        public Collection<Project> GetLoadedProjects()
        {
            Collection<Project> localLoadedProjects = new Collection<Project>();

            Project project = null;
            for (int i = 0; i < projects.Count; ++i)
            {
                project = projects[i];
                if (project != null && !project.Deleted && project.Loaded)
                {
                    localLoadedProjects.Add(project);
                }
            }

            return localLoadedProjects;
        }
        /// <summary>
        /// number of elements in the Collection.
        /// </summary>
        public int ProjectCount
        {
            // Builds a new filtered collection on every read.
            get { return this.GetProjects().Count; }
        }

        /// <summary>
        /// number of elements in the Collection that are loaded
        /// </summary>
        public int LoadedProjectCount
        {
            get
            {
                int count = 0;
                Collection<Project> localProjects = this.GetProjects();
                foreach (Project project in localProjects)
                {
                    // Only non-deleted projects are counted.
                    if (project.Loaded)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Method that adds projects to the collection
        /// </summary>
        /// <param name="project">The project to be added</param>
        /// <returns>The index where the project was inserted</returns>
        public int AddProject(Project project)
        {
            return this.InsertProject(projects.Count, project);
        }

        /// <summary>
        /// Method that inserts a project at a given index.
        /// </summary>
        /// <param name="index">The index for the project to be inserted at.</param>
        /// <param name="project">The project to be added</param>
        /// <returns>The index where the project is added.</returns>
        public int InsertProject(int index, Project project)
        {
            if (project == null)
            {
                return -1;
            }

            // A project already in the list is not inserted again; its raw index is returned.
            int index2 = projects.IndexOf(project);

            if (index2 >= 0)
            {
                return index2;
            }

            // Out-of-range indices are clamped to the range 0 to Count.
            if (index < 0)
            {
                index = 0;
            }
            else if (index > projects.Count)
            {
                index = projects.Count;
            }

            // Name check
            if (this.IsProjectNameTaken(project.Name))
            {
                int i = 1;
                while (true)
                {
                    if (!this.IsProjectNameTaken(project.Name + "_" + i.ToString()))
                    {
                        project.Name = project.Name + "_" + i.ToString();
                        break;
                    }
                    ++i;
                }
            }

            // Parent is set only after the insert, so the project is listed before it refers back
            // to the solution.
            projects.Insert(index, project);
            project.Parent = this;

            if (Actionstate && ProjectListChanged != null)
            {
                int[] indices = new int[1];
                Project[] projectList = new Project[1];

                // The event uses the index among visible projects, while the return value is the
                // raw list index.
                indices[0] = this.IndexOf(project);
                projectList[0] = project;

                ProjectListChangeEventArgs e = new ProjectListChangeEventArgs(ParentEventArgs<Project>.ChangeFlags.Added, 1, indices, projectList);
                OnProjectListChanged(this, e);
            }
            return index;
        }

        /// <summary>
        /// Method to insert a project at a given index AFTER at new position of another project.
        /// </summary>
        /// <param name="insertProject">The project to be insterted.</param>
        /// <param name="referenceProject">The project that the insertProject have to be inserted after.</param>
        /// <returns>The index where the project is added.</returns>
        public int InsertProjectAfter(Project insertProject, Project referenceProject)
        {
            if (insertProject == null || referenceProject == null)
            {
                return -1;
            }
            // A project already present keeps its place; its raw index is returned.
            int index = projects.IndexOf(insertProject);
            if (index >= 0)
            {
                return index;
            }

            index = projects.IndexOf(referenceProject);
            if (index < 0)
            {
                return index;
            }

                // Inserts directly after the reference in the raw list, which counts deleted
                // projects too.
                index++;
            return InsertProject(index, insertProject);
        }



        #region Utility functions
        /// <summary>
        /// Removes a project from the collection.
        /// </summary>
        /// <param name="project">Project to be removed</param>
        /// <returns>the index of the removed project, or -1 if not removed</returns>
        public int RemoveProject(Project project)
        {
            if (project == null)
            {
                return -1;
            }

            int index = projects.IndexOf(project);
            if (index < 0) //we cant remove it, so the list hasnt really changed
            {
                return index;
            }

            // Removed for good and detached from its parent. Use DeleteProject to only mark it.
            projects.Remove(project);
            project.Parent = null;

            if (Actionstate && ProjectListChanged != null)
            {
                int[] indices = new int[1];
                Project[] projectList = new Project[1];

                // The event reports the raw index the project had before removal.
                indices[0] = index;
                projectList[0] = project;

                ProjectListChangeEventArgs e = new ProjectListChangeEventArgs(ParentEventArgs<Project>.ChangeFlags.Removed, 1, indices, projectList);
                OnProjectListChanged(this, e);
            }

            return index;
        }

        /// <summary>
        /// Other than RemoveProject, this function only marks the project as deleted, 
        /// but does not really remove it from the collection yet
        /// </summary>
        /// <param name="project">Project to mark as deleted</param>
        /// <returns>the index of the removed project, or -1 if not marked deleted.</returns>
        public int DeleteProject(Project project)
        {
            if (project == null)
            {
                return -1;
            }

            int index = projects.IndexOf(project);
            if (index < 0)
            {
                return index;
            }

            // The project stays in the list, so Restore can bring it back at the same position.
            project.Delete();

            if (Actionstate && ProjectListChanged != null)
            {
                int[] indices = new int[1];
                Project[] projectList = new Project[1];

                indices[0] = index;
                projectList[0] = project;

                ProjectListChangeEventArgs e = new ProjectListChangeEventArgs(ParentEventArgs<Project>.ChangeFlags.Deleted, 1, indices, projectList);
                OnProjectListChanged(this, e);
            }
            return index;
        }

        /// <summary>
        /// Restores a removed project in the collection.
        /// The project will become visible again, but will maintain its position.
        /// </summary>
        /// <param name="project">Project to be removed</param>
        /// <returns>the index of the removed project, or -1 if not removed</returns>
        public int RestoreProject(Project project)
        {
            if (project == null)
            {
                return -1;
            }

            int index = projects.IndexOf(project);
            if (index < 0) //we cant restore it, so the list hasnt really changed
            {
                return index;
            }

            // Restore keeps the raw position, so visible indices after it shift up by one.
            project.Restore();

            if (Actionstate && ProjectListChanged != null)
            {
                int[] indices = new int[1];
                Project[] projectList = new Project[1];

                indices[0] = index;
                projectList[0] = project;

                ProjectListChangeEventArgs e = new ProjectListChangeEventArgs(ParentEventArgs<Project>.ChangeFlags.Restored, 1, indices, projectList);
                OnProjectListChanged(this, e);
            }
            return index;
        }
        #endregion
        #region Projectname methods
        /// <summary>
        /// Checks if the project name already exists in the list.
        /// </summary>
        /// <param name="name">The project name to be checked</param>
        /// <returns>True if in list; False if not</returns>
        public bool IsProjectNameTaken(string name)
        {
            // Only non-deleted projects are compared, and the comparison is case-sensitive.
            foreach (Project project in this.GetProjects())
            {
                if (project.Name == name) 
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
        /// <summary>
        /// Do the work necessary to close this solution, before releasing the instance.
        /// </summary>
        public override void Close()
        {
            // Closes deleted projects too, because it walks the raw list.
            foreach (Project project in projects)
            {
                project.Close();
            }

            base.Close();
        }

        /// <summary>
        /// The method is called after loading a prontoscript or xml loaded
        /// </summary>
        public override void ResolveAfterLoad()
        {
            base.ResolveAfterLoad();
            // The control panel settings resolve after the base data.
            solutionControlPanelSettings.ResolveAfterLoad();
        }

        #region Attributes & relations
        Collection<Project> projects;
        /// <summary>
        /// Property that returns the SolutionControlPanelSettings.
        /// </summary>
        public ControlPanelSettings ControlPanelSettings
        {
            get { return this.solutionControlPanelSettings; }
        }

		/// <summary>
		/// Property that returns or sets the master projectname 
		/// </summary>
		public string MasterProjectName
		{
            get 
            {
                // Never returns null; a missing name reads as an empty string.
                if (string.IsNullOrEmpty(this.masterProjectName))
                {
                    return "";
                }
                return this.masterProjectName; 
            }
			set
			{
                // Setting the same value raises no event.
                if (this.masterProjectName == value)
                {
                    return;
                }
                this.masterProjectName = value;
				this.OnSolutionDataManagerAttributeChanged(
                    this,
					new SolutionDataManagerAttributeChangeEventArgs(SolutionDataManagerAttributeChangeEventArgs.ChangeFlags.MasterProjectName)
					);
			}
		}

        private ControlPanelSettings solutionControlPanelSettings;
        private string masterProjectName;

        #endregion
        #region Events ProjectList Add/Delete


		/// <summary>
		/// ProjectListChanged is fired when the project order is changed, some are deleted or added.
		/// </summary>
        public event EventHandler<ProjectListChangeEventArgs> ProjectListChanged;

		// Fires the OnListChanged event		
        private void OnProjectListChanged(object sender, ProjectListChangeEventArgs e)
        {
            if (Actionstate && ProjectListChanged != null)
            {
                ProjectListChanged(sender, e);
            }
        }
        #endregion 

        #region Notify functions. Now non-virtual ones

        /// <summary>
        /// The Method that handles the datamanager's listchanged eventargs
        /// </summary>
        /// <param name="args">the ProjectListChangeEventArgs</param>
        public void Notify(ProjectListChangeEventArgs args)
        {
            // Forces notifications on before raising the event again.
            Actionstate = true;
            OnProjectListChanged(this, args);
        }


        //21oct05: changed to use EventArgs. May potentally conflict with Notify(ProjectListChangeEventArgs) 
        //      which is more specific and should be consistent?
        /// <summary>
        /// The method Notify handles the SolutionDataManagerAttributes
        /// </summary>
        public void Notify(SolutionDataManagerAttributeChangeEventArgs args)
        {
            // Turns Actionstate on but calls the handlers directly, without the private raiser.
            Actionstate = true;
            if (SolutionDataManagerAttributeChanged != null)
                SolutionDataManagerAttributeChanged(this, args);
        }

        #endregion
#region MUST BE ELIMINATED WHEN ELIMINATING OLD GUI
		public event EventHandler<SolutionDataManagerAttributeChangeEventArgs> SolutionDataManagerAttributeChanged;

		/// <summary>
		/// Fires the SolutionDataManagerAttributeChanged event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSolutionDataManagerAttributeChanged(object sender, SolutionDataManagerAttributeChangeEventArgs e)
		{
			if (Actionstate && SolutionDataManagerAttributeChanged != null)
			{
				SolutionDataManagerAttributeChanged(sender, e);
			}
		}
#endregion
        #region methods that are inherited from element.
        

        /// <summary>
        /// The solution is not a tree element; these members throw when used.
        /// </summary>
        public override ElementType ElementType
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public override Element CreateCopy(DataManager usedatamanager)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void ClearExternalLinks()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion


        public ICfControlPanelSettings GetControlPanelSettings()
        {
            return this.ControlPanelSettings;
        }

    }
}
