/*
 * Replaces an activity's ProntoScript by exchanging it with the script the command holds, then
 * sends a ProntoScript attribute change. After a run the field holds the previous script, so Undo
 * and Redo just run Execute again with the command as initiator.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the ProntoScript of an activity.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class ActivityProntoScriptCommand : Command
    {
        private Activity activity;
        private string script;

        public ActivityProntoScriptCommand(Activity activity, string script)
        {
            this.activity = activity;
            this.script = script;
            this.description = Program.RM.GetString("CommandProntoScript");
        }

        protected override void Dispose(bool disposing)
        {
            this.activity = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.activity.SuppressNotifications = true;
            string previousProntoScript = this.activity.ProntoScript;
            this.activity.ProntoScript = this.script;
            // Example: the activity has script X and the command holds Y; afterwards the activity
            // runs Y and the command keeps X for undo.
            this.script = previousProntoScript;
            // Suppression covers only the property change; the one ProntoScript event below
            // reports it.
            this.activity.SuppressNotifications = false;
            if (this.Notify)
            {
                ActivityAttributeChangeEventArgs e = new ActivityAttributeChangeEventArgs(ActivityAttributeChangeEventArgs.ChangeFlags.ProntoScript);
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
