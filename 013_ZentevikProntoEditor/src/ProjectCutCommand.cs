/*
 * Cuts a project out of the solution's data manager as an undoable command. It keeps the project's
 * former index so that Undo can reinsert it in the same place. The disposeProject flag records
 * whether the command owns the project: true while the project is out of the list, false once Undo
 * puts it back. Dispose disposes the project only while the flag is true, so a cut project that is
 * never restored goes with the command. List edits run with notifications suppressed and are
 * followed by one Removed or Added event.
 */
using System;

namespace Zentevik.Pronto.Editor
{
    public class ProjectCutCommand : Command
    {
        Project project;
        private SolutionDataManager dataManager;
        /// <summary>
        /// Former position returned by RemoveProject; Undo inserts the project back here.
        /// </summary>
        private int index;
        /// <summary>
        /// True only while the project is out of the list after a successful Execute.
        /// </summary>
        private bool disposeProject;

		public ProjectCutCommand(Project project, SolutionDataManager dataManger)
		{
            this.project = project;
            this.dataManager = dataManger;
			this.description = "Cut Project";
		} // ProjectCutCommand

		protected override void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
                // The finally block makes sure the base cleanup runs and the disposed flag is set
                // even if disposing the project throws.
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

            // -1 means the project was not removed.
            this.index = this.dataManager.RemoveProject(this.project);

            this.dataManager.SuppressNotifications = false;

            if (this.index == -1)
            {
                return false;
            }

            // The project is now out of the solution, so the command is responsible for disposing
            // it.
            this.disposeProject = true;

            if (this.Notify)
            {
                ProjectListChangeEventArgs e = new ProjectListChangeEventArgs(ParentEventArgs<Project>.ChangeFlags.Removed);
                e.Count = 1;
                e.Index = new int[e.Count];
                e.Item = new Project[e.Count];
                // -1 is used because the project no longer has a position in the list.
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

            // Reinserts at the index saved by Execute.
            this.dataManager.InsertProject(this.index, this.project);
            
            this.dataManager.SuppressNotifications = false;

            // Back in the list, so the command must not dispose the project.
            this.disposeProject = false;

            if (this.Notify)
            {
                ProjectListChangeEventArgs e = new ProjectListChangeEventArgs(ParentEventArgs<Project>.ChangeFlags.Added);
                e.Count = 1;
                e.Index = new int[e.Count];
                e.Item = new Project[e.Count];
                // Read after the insert, so it gives the project's actual new position.
                e.Index[0] = this.dataManager.IndexOf(this.project);
                e.Item[0] = this.project;
                e.Initiator = this;
                this.dataManager.Notify(e);
            }

            return true;
        } // Undo


        public override bool Redo()
        {
            // Redo cuts the project again and stores a fresh index.
            return this.Execute(this);
        } // Redo
    }
}
