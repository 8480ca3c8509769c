/*
 * Brings an extender of the project that is marked deleted back into use through the DataManager,
 * and tells listeners about it. Execute looks the extender up, including deleted ones, calls
 * AddExtender and sends an Added notice. Undo calls RemoveExtender and sends a Removed notice.
 * Redo runs Execute again with the command itself as initiator.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Takes one of the project's extenders into use (the project holds all of them, the unused
    /// ones marked deleted); undo marks it unused again.
    /// </summary>
    public class ExtenderInsertCommand : Command
    {
        private ExtenderId id;
        private DataManager dataManager;

        public ExtenderInsertCommand(ExtenderId id, DataManager dataManager)
        {
            this.id = id;
            this.dataManager = dataManager;
            this.description = Program.RM.GetString("CommandExtenderInsertDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.dataManager = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            Extender extender = this.dataManager.GetExtenderIncludingDeleted(this.id);
            // An unknown id, or an extender that is not marked deleted, ends the command with
            // false and sends no notice.
            if (extender == null || !extender.Deleted)
            {
                return false;
            }
            this.dataManager.AddExtender(this.id);
            Send(ExtenderListChangeEventArgs.ChangeFlags.Added, extender, initiator);
            return true;
        }

        public override bool Undo()
        {
            this.dataManager.RemoveExtender(this.id);
            // The extender is fetched again after RemoveExtender through the lookup that includes
            // deleted ones, so the Removed notice can still carry it.
            Send(ExtenderListChangeEventArgs.ChangeFlags.Removed, this.dataManager.GetExtenderIncludingDeleted(this.id), this);
            return true;
        }

        public override bool Redo()
        {
            return Execute(this);
        }

        private void Send(ExtenderListChangeEventArgs.ChangeFlags change, Extender extender, object initiator)
        {
            // When Notify is off, the data manager change still happens but nothing is sent.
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
