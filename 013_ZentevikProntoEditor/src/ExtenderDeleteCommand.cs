/*
 * Removes an extender from use by id through the DataManager and adds it back on Undo, sending an
 * extender list event with the id and the extender when Notify is set. Execute refuses, returning
 * false with no event, when the id is unknown or the extender is already deleted. Undo does no
 * such check and always returns true.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Stops using one of the project's extenders (the project holds all of them, the unused
    /// ones marked deleted); undo takes it into use again.
    /// </summary>
    public class ExtenderDeleteCommand : Command
    {
        private ExtenderId id;
        private DataManager dataManager;

        public ExtenderDeleteCommand(ExtenderId id, DataManager dataManager)
        {
            this.id = id;
            this.dataManager = dataManager;
            this.description = Program.RM.GetString("CommandExtenderDeleteDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.dataManager = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            // The lookup includes deleted extenders, so a deleted one is found and then rejected
            // by the Deleted test rather than treated as missing.
            Extender extender = this.dataManager.GetExtenderIncludingDeleted(this.id);
            if (extender == null || extender.Deleted)
            {
                return false;
            }
            this.dataManager.RemoveExtender(this.id);
            // The event reports the extender object that was read before removal.
            Send(ExtenderListChangeEventArgs.ChangeFlags.Removed, extender, initiator);
            return true;
        }

        public override bool Undo()
        {
            Send(ExtenderListChangeEventArgs.ChangeFlags.Added, this.dataManager.AddExtender(this.id), this);
            return true;
        }

        public override bool Redo()
        {
            return Execute(this);
        }

        private void Send(ExtenderListChangeEventArgs.ChangeFlags change, Extender extender, object initiator)
        {
            if (this.Notify)
            {
                ExtenderListChangeEventArgs e = new ExtenderListChangeEventArgs(change);
                e.ExtenderId = this.id;
                e.Extender = extender;
                e.Initiator = initiator;
                this.dataManager.Notify(e);
            }
        }
    }
}
