/*
 * Execute exchanges the one stored string with the data manager's comments, then, only while
 * Notify is set, sends the Usercomments change with the caller as initiator: as solution change
 * event args to a SolutionDataManager, or as plain data manager event args to any other data
 * manager.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the user comments of a project, or of the master project when the data manager is
    /// the solution's. Each call swaps the stored and the current comments, so it serves as
    /// execute, undo and redo.
    /// </summary>
    public class UserCommentCommand : Command
    {
        private string comments;
        private DataManager dataManager;

        public UserCommentCommand(string comments, DataManager dataManager)
        {
            this.comments = comments;
            this.dataManager = dataManager;
            this.description = Program.RM.GetString("CommandUserCommentDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.dataManager = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            // Example: stored "new", current "old": after the three steps the data manager holds
            // "new" and this command holds "old", so the next call puts "old" back.
            string previous = this.dataManager.UserComments;
            this.dataManager.UserComments = this.comments;
            this.comments = previous;
            if (this.Notify)
            {
                // The solution data manager gets its own event args type, so its listeners see the
                // change with the solution's flag.
                SolutionDataManager solution = this.dataManager as SolutionDataManager;
                if (solution != null)
                {
                    SolutionDataManagerAttributeChangeEventArgs e = new SolutionDataManagerAttributeChangeEventArgs(
                        SolutionDataManagerAttributeChangeEventArgs.ChangeFlags.Usercomments);
                    e.Initiator = initiator;
                    solution.Notify(e);
                }
                else
                {
                    DataManagerAttributeChangeEventArgs e = new DataManagerAttributeChangeEventArgs(
                        DataManagerAttributeChangeEventArgs.ChangeFlags.Usercomments);
                    e.Initiator = initiator;
                    this.dataManager.Notify(e);
                }
            }
            return true;
        }

        /// <summary>
        /// Undo and Redo pass the command itself as initiator, while the first Execute passes the
        /// caller.
        /// </summary>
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
