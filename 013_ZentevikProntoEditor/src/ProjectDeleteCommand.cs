/*
 * Deletes a project through the data manager's DeleteProject and undoes the delete with
 * RestoreProject, sending Deleted and Restored events. Unlike the cut command, it keeps no index
 * and no ownership flag, and it never disposes the project. Where the project reappears is left to
 * RestoreProject.
 */
using System;
using Zentevik.Pronto.Editor.Dialogs;

namespace Zentevik.Pronto.Editor
{
    public class ProjectDeleteCommand : Command
    {
        Project project;
        private SolutionDataManager dataManager;
        
        public ProjectDeleteCommand(Project project, SolutionDataManager dataManger)
		{
            this.project = project;
            this.dataManager = dataManger;
			this.description = "Delete Project";
		} // ProjectDeleteCommand

		protected override void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
                // Dispose only clears the references; the project object is left alone.
                this.project = null;
                this.dataManager = null;

                base.Dispose(disposing);  //let our parent clean up
                this.disposed = true;
			}
		} //Dispose

        public override bool Execute(object initiator)
        {
            this.dataManager.SuppressNotifications = true;

            // -1 means the delete did not happen; no event is sent.
            int result = this.dataManager.DeleteProject(this.project);

            this.dataManager.SuppressNotifications = false;

            if (result == -1)
            {
                return false;
            }

            if (this.Notify)
            {
                ProjectListChangeEventArgs e = new ProjectListChangeEventArgs(ParentEventArgs<Project>.ChangeFlags.Deleted);
                e.Count = 1;
                e.Index = new int[e.Count];
                e.Item = new Project[e.Count];
                // -1 because a deleted project has no position in the list.
                e.Index[0] = -1;
                e.Item[0] = this.project;
                e.Initiator = initiator;
                this.dataManager.Notify(e);
            }

            return true;
        } // Execute

        public override bool Undo()
        {
            this.dataManager.SuppressNotifications = true;

            // Notifications stay suppressed during the restore, so only the Restored event below
            // reports it.
            this.dataManager.RestoreProject(this.project);
            
            this.dataManager.SuppressNotifications = false;

            if (this.Notify)
            {
                ProjectListChangeEventArgs e = new ProjectListChangeEventArgs(ParentEventArgs<Project>.ChangeFlags.Restored);
                e.Count = 1;
                e.Index = new int[e.Count];
                e.Item = new Project[e.Count];
                // Read after the restore, so it gives the position RestoreProject chose.
                e.Index[0] = this.dataManager.IndexOf(this.project);
                e.Item[0] = this.project;
                e.Initiator = this;
                this.dataManager.Notify(e);
            }

            return true;
        } // Undo


        public override bool Redo()
        {
            // Redo calls DeleteProject again and sends a new Deleted event.
            return this.Execute(this);
        } // Redo
    }
}
