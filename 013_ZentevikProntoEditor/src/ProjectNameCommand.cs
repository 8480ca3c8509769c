/*
 * Renames a project as an undoable command by swapping the stored name with the project's current
 * one. It refuses with false when the name is already taken. Undo and Redo re-run Execute, so the
 * name check also applies when swapping back.
 */
namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Summary description for ProjectNameCommand.
	/// </summary>
	public class ProjectNameCommand : Command
	{
		private Project project;
		/// <summary>
		/// Name to apply next; after each Execute it holds the name the project had before.
		/// </summary>
		private string projectName;

		public ProjectNameCommand(Project project, string projectName)
		{
			this.project = project;
			this.projectName = projectName;
			this.description = Program.RM.GetString("CommandProjectNameDescription");
		} // ProjectNameCommand


		// //////////////////// Dispose ///////////////////////////
		protected override void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				this.project = null;

				base.Dispose(disposing);  //let our parent clean up
				this.disposed = true;
			}
		} // Dispose


		//	//////////////////// Execute ///////////////////////////
		public override bool Execute(object initiator)
		{
			// The check goes through the active solution's data manager at call time. On Undo this
			// tests the old name, so Undo returns false if another project now holds it.
			if(SolutionManager.Instance.ActiveSolution.DataManager.IsProjectNameTaken(this.projectName))
			{
				return false;
			}
			this.project.SuppressNotifications = true;

			// Example: the project is named X and the field holds Y. Execute leaves the project
			// named Y and the field holding X.
			string previous = this.project.Name;
			this.project.Name = this.projectName;
			this.projectName = previous;

			this.project.SuppressNotifications = false;

			if (this.Notify)
			{
				ProjectAttributeChangeEventArgs e = new ProjectAttributeChangeEventArgs(ProjectAttributeChangeEventArgs.ChangeFlags.Name);
				e.Initiator = initiator;
				this.project.Notify(e);
			}

			return true;
		} // Execute


		//	//////////////////// Undo ///////////////////////////
		public override bool Undo()
		{
			// Swapping again restores the earlier name, provided that name is still free.
			return this.Execute(this);
		} // Undo


		//	//////////////////// Redo ///////////////////////////
		public override bool Redo()
		{
			return this.Execute(this);
		} // Redo
	}// ProjectNameCommand
} // Zentevik.Pronto.Editor
