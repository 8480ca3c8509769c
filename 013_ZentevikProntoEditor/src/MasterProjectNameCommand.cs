/*
 * Renames the master project with a swap between the command's stored name and the data manager's
 * current one. Example: when the current name is "A" and the command is built with "B", Execute
 * sets "B" and keeps "A". Undo then sets "A" and keeps "B", ready for Redo.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the name of the master project (the solution).
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class MasterProjectNameCommand : Command
    {
        private SolutionDataManager dataManager;
        private string name;

        public MasterProjectNameCommand(string name)
        {
            // The data manager is taken from the solution that is active when the command is
            // built, so later calls act on that solution.
            this.dataManager = SolutionManager.Instance.ActiveSolution.DataManager;
            this.name = name;
            this.description = "Rename Master Project";
        }

        protected override void Dispose(bool disposing)
        {
            this.dataManager = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.dataManager.SuppressNotifications = true;
            string previousMasterProjectName = this.dataManager.MasterProjectName;
            this.dataManager.MasterProjectName = this.name;
            this.name = previousMasterProjectName;
            this.dataManager.SuppressNotifications = false;
            // The rename happens even when Notify is false; only the MasterProjectName attribute
            // notice is skipped.
            if (this.Notify)
            {
                SolutionDataManagerAttributeChangeEventArgs e = new SolutionDataManagerAttributeChangeEventArgs(SolutionDataManagerAttributeChangeEventArgs.ChangeFlags.MasterProjectName);
                e.Initiator = initiator;
                this.dataManager.Notify(e);
            }
            return true;
        }

        public override bool Undo()
        {
            return Execute(this);
        }

        public override bool Redo()
        {
            return Execute(this);
        }
    }
}
