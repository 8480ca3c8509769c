/*
 * Swaps an Escient activity's media server type with the value the command holds, so Undo and Redo
 * simply run Execute again. Activity notifications are off during the write. Then, if Notify is
 * set, one MediaType change event goes through the activity, naming as initiator the caller or, on
 * undo and redo, the command itself.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the media server type of an Escient activity.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class EscientActivityMediaTypeCommand : Command
    {
        private EscientServerActivity activity;
        private EscientServerActivity.MediaServerType mediaType;

        public EscientActivityMediaTypeCommand(EscientServerActivity activity, EscientServerActivity.MediaServerType mediaType)
        {
            this.activity = activity;
            this.mediaType = mediaType;
            this.description = Program.RM.GetString("CommandEscientServerActivityMediaTypeDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.activity = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.activity.SuppressNotifications = true;
            EscientServerActivity.MediaServerType previousMediaType = this.activity.MediaType;
            this.activity.MediaType = this.mediaType;
            // Example: the activity has type X and the command holds type Y; after this call the
            // activity has Y and the command keeps X, so the next call restores X.
            this.mediaType = previousMediaType;
            this.activity.SuppressNotifications = false;
            if (this.Notify)
            {
                EscientActivityAttributeChangeEventArgs e = new EscientActivityAttributeChangeEventArgs(EscientActivityAttributeChangeEventArgs.ChangeFlags.MediaType);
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
