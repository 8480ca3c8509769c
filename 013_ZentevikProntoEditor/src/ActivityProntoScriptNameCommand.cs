/*
 * Replaces an activity's ProntoScript name through the undo system by exchanging the name stored
 * in the command with the activity's current name. Undo and Redo both call Execute again, so calls
 * must alternate (Execute, Undo, Redo, and so on) for the stored name to be the right one each
 * time.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the ProntoScript name of an activity.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class ActivityProntoScriptNameCommand : Command
    {
        private Activity activity;
        /// <summary>
        /// The name to apply next. After each Execute it holds the name that was replaced, ready
        /// for the next swap.
        /// </summary>
        private string name;

        public ActivityProntoScriptNameCommand(Activity activity, string name)
        {
            this.activity = activity;
            this.name = name;
            this.description = Program.RM.GetString("CommandProntoScript");
        }

        protected override void Dispose(bool disposing)
        {
            this.activity = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            // The setter runs with the activity's notifications suppressed. The change is then
            // reported by the single ProntoScriptName event below, which carries the initiator.
            this.activity.SuppressNotifications = true;
            string previousProntoScriptName = this.activity.ProntoScriptName;
            this.activity.ProntoScriptName = this.name;
            this.name = previousProntoScriptName;
            this.activity.SuppressNotifications = false;
            if (this.Notify)
            {
                ActivityAttributeChangeEventArgs e = new ActivityAttributeChangeEventArgs(ActivityAttributeChangeEventArgs.ChangeFlags.ProntoScriptName);
                e.Initiator = initiator;
                this.activity.Notify(e);
            }
            return true;
        }

        public override bool Undo()
        {
            // Passes the command itself as initiator, not the object that first triggered the
            // change.
            return Execute(this);
        }

        public override bool Redo()
        {
            return Execute(this);
        }
    }
}
