/*
 * Renames an activity by exchanging its name with the one the command holds, then sends a Name
 * attribute change. After a run the field holds the previous name, so Undo and Redo just run
 * Execute again with the command as initiator.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the name of an activity.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class ActivityNameCommand : Command
    {
        private Activity activity;
        private string name;

        public ActivityNameCommand(Activity activity, string name)
        {
            this.activity = activity;
            this.name = name;
            this.description = Program.RM.GetString("CommandActivityNameDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.activity = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.activity.SuppressNotifications = true;
            string previousName = this.activity.Name;
            this.activity.Name = this.name;
            // Example: the activity is named "A" and the command holds "B"; afterwards the
            // activity is "B" and the command holds "A" for the next call.
            this.name = previousName;
            // Suppression covers only the property change; the one Name event below reports it.
            this.activity.SuppressNotifications = false;
            if (this.Notify)
            {
                ActivityAttributeChangeEventArgs e = new ActivityAttributeChangeEventArgs(ActivityAttributeChangeEventArgs.ChangeFlags.Name);
                e.Initiator = initiator;
                this.activity.Notify(e);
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
