/*
 * Pastes a project into the solution after referenceProject as an undoable command. The
 * disposeProject flag marks when the command owns the project: false after a successful paste,
 * true once Undo removes it. Dispose disposes the project only while the flag is true. Unlike the
 * insert command, Execute always calls InsertProjectAfter and has no branch for a missing
 * reference.
 */
using System;

namespace Zentevik.Pronto.Editor
{
    public class ProjectPasteCommand : Command
    {
        private Project project;
        private Project referenceProject;
        private SolutionDataManager dataManager;
        /// <summary>
        /// True only after Undo has removed the pasted project.
        /// </summary>
        private bool disposeProject;

        public ProjectPasteCommand(Project project, Project referenceProject, SolutionDataManager dataManager)
		{
            this.project = project;
            this.referenceProject = referenceProject;
            this.dataManager = dataManager;
			this.description = "Paste Project";
		} // ProjectPasteCommand

		protected override void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
                // The finally block makes sure the base cleanup and the disposed flag happen even
                // if disposing the project throws.
                try
                {
                    if (disposing)
                    {
                        if (this.disposeProject && this.project != null)
                        {
                            this.project.Dispose();
                        }
                        this.project = null;
                    }
                }
                finally
                {
                    base.Dispose(disposing);  //let our parent clean up
                    this.disposed = true;
                }
			}
		} //Dispose

        public override bool Execute(object initiator)
        {
            this.dataManager.SuppressNotifications = true;

            // A null referenceProject is passed to InsertProjectAfter as it is.
            int result = this.dataManager.InsertProjectAfter(this.project, this.referenceProject);

            this.dataManager.SuppressNotifications = false;

            // -1 means the paste failed; the ownership flag is left as it was.
            if (result == -1)
            {
                return false;
            }

            // The project now lives in the solution and must not be disposed with the command.
            this.disposeProject = false;

            if (this.Notify)
            {
                ProjectListChangeEventArgs e = new ProjectListChangeEventArgs(ParentEventArgs<Project>.ChangeFlags.Added);
                e.Count = 1;
                e.Index = new int[e.Count];
                e.Item = new Project[e.Count];
                // Read after the insert, so it carries the project's real position.
                e.Index[0] = this.dataManager.IndexOf(this.project);
                e.Item[0] = this.project;
                e.Initiator = initiator;
                this.dataManager.Notify(e);
            }

            return true;
        } // Execute

        public override bool Undo()
        {
            this.dataManager.SuppressNotifications = true;

            // Removes the project by reference; the return value is not used.
            this.dataManager.RemoveProject(this.project);

            // Once removed, the project belongs to the command again.
            this.disposeProject = true;
            
            this.dataManager.SuppressNotifications = false;

            if (this.Notify)
            {
                ProjectListChangeEventArgs e = new ProjectListChangeEventArgs(ParentEventArgs<Project>.ChangeFlags.Removed);
                e.Count = 1;
                e.Index = new int[e.Count];
                e.Item = new Project[e.Count];
                // -1 because the project has no list position after removal.
                e.Index[0] = -1;
                e.Item[0] = this.project;
                e.Initiator = this;
                this.dataManager.Notify(e);
            }

            return true;
        } // Undo


        public override bool Redo()
        {
            // Redo pastes the project again after the same reference project.
            return this.Execute(this);
        } // Redo
    }
}
