/*
 * Adds a project to the solution as an undoable command. It uses AddProject when there is no
 * reference project, and otherwise places the new project after referenceProject. The
 * disposeProject flag is false while the project is in the list and true once Undo removes it.
 * Dispose disposes the project only when the flag is true, so a project whose addition was undone
 * goes with the command. The flag starts false, so a project that was never added successfully is
 * not disposed either. Events are Added on execute and Removed on undo.
 */
using System;

namespace Zentevik.Pronto.Editor
{
    public class ProjectInsertCommand : Command
    {
        private Project project;
        private Project referenceProject;
        private SolutionDataManager dataManager;
        /// <summary>
        /// True only after Undo has taken the project out of the list.
        /// </summary>
        private bool disposeProject;

        public ProjectInsertCommand(Project project, Project referenceProject, SolutionDataManager dataManager)
		{
            this.project = project;
            this.referenceProject = referenceProject;
            this.dataManager = dataManager;
			this.description = "Add New Project";
		} // ProjectInsertCommand

		protected override void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
                // The finally block makes sure the base cleanup and the disposed flag happen even
                // if the project's Dispose throws.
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

            int result = -1;
            // A null reference project selects AddProject instead of InsertProjectAfter.
            if (this.referenceProject == null)
            {
                result = this.dataManager.AddProject(this.project);
            }
            else
            {
                result = this.dataManager.InsertProjectAfter(this.project, this.referenceProject);
            }

            this.dataManager.SuppressNotifications = false;

            // On failure the flag is left unchanged and no event is sent.
            if (result == -1)
            {
                return false;
            }

            // The project is in the solution now, so it must not be disposed with the command.
            this.disposeProject = false;

            if (this.Notify)
            {
                ProjectListChangeEventArgs e = new ProjectListChangeEventArgs(ParentEventArgs<Project>.ChangeFlags.Added);
                e.Count = 1;
                e.Index = new int[e.Count];
                e.Item = new Project[e.Count];
                // Read after the insert, so it carries the project's actual position.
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

            // Undo removes the project by reference, not by position.
            this.dataManager.RemoveProject(this.project);

            this.dataManager.SuppressNotifications = false;
            // The removed project now belongs to the command again.
            this.disposeProject = true;

            if (this.Notify)
            {
                ProjectListChangeEventArgs e = new ProjectListChangeEventArgs(ParentEventArgs<Project>.ChangeFlags.Removed);
                e.Count = 1;
                e.Index = new int[e.Count];
                e.Item = new Project[e.Count];
                // -1 because the removed project has no list position.
                e.Index[0] = -1;
                e.Item[0] = this.project;
                e.Initiator = this;
                this.dataManager.Notify(e);
            }

            return true;
        } // Undo


        public override bool Redo()
        {
            // Redo re-adds the project after the same reference project, or through AddProject if
            // there is none.
            return this.Execute(this);
        } // Redo
    }
}
