/*
 * Applies a background image and stretch flag to an activity by exchanging them with the pair the
 * command holds, then sends one Background attribute change. After a run the fields hold the
 * values the activity had, so Undo and Redo simply run Execute again, and calls must alternate for
 * the activity to return to each state.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the background image of an activity and whether it is stretched.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class ActivityBackgroundCommand : Command
    {
        private Activity activity;
        private ImageElement image;
        private bool stretch;

        public ActivityBackgroundCommand(Activity activity, ImageElement image, bool stretch)
        {
            this.activity = activity;
            this.image = image;
            this.stretch = stretch;
            this.description = Program.RM.GetString("CommandActivityBackgroundDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.activity = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            // Both properties change under one suppression, so listeners get a single event
            // describing the pair.
            this.activity.SuppressNotifications = true;
            ImageElement previousBackgroundImage = this.activity.BackgroundImage;
            bool previousStretchBackground = this.activity.StretchBackground;
            this.activity.BackgroundImage = this.image;
            this.activity.StretchBackground = this.stretch;
            // Example: the activity has image A unstretched and the command holds B stretched;
            // afterwards the activity shows B stretched and the command holds A unstretched, ready
            // to undo.
            this.image = previousBackgroundImage;
            this.stretch = previousStretchBackground;
            this.activity.SuppressNotifications = false;
            if (this.Notify)
            {
                ActivityAttributeChangeEventArgs e = new ActivityAttributeChangeEventArgs(ActivityAttributeChangeEventArgs.ChangeFlags.Background);
                e.Initiator = initiator;
                this.activity.Notify(e);
            }
            return true;
        }

        public override bool Undo()
        {
            // The command itself is the initiator for undo and redo, while Execute's first call
            // carries the caller's initiator.
            return Execute(this);
        }

        public override bool Redo()
        {
            return Execute(this);
        }
    }
}
