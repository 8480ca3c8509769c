/*
 * Deletes and restores a set of library includes of an activity with DeleteIncludes and
 * RestoreIncludes, each of which takes the whole set in one call. Each direction sends one
 * include-list event that names every include with its index. Execute reports Deleted with the
 * indices held before the delete. Undo reports Restored with the indices read after the restore.
 */
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Marks library includes of an activity as deleted; undo restores them.
    /// </summary>
    public class IncludeDeleteCommand : Command
    {
        private Activity activity;
        private Collection<Include> includes;

        public IncludeDeleteCommand(Activity activity, Collection<Include> includes)
        {
            this.activity = activity;
            // Copying the caller's collection keeps the set fixed for later undo and redo.
            this.includes = new Collection<Include>(new System.Collections.Generic.List<Include>(includes));
            this.description = "Delete Library";
        }

        protected override void Dispose(bool disposing)
        {
            this.activity = null;
            // Only references are dropped; this command does not dispose the includes.
            this.includes = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            // Indices are read before the delete, while the includes still hold them.
            int[] indices = new int[this.includes.Count];
            for (int i = 0; i < indices.Length; i++)
            {
                indices[i] = this.activity.IndexOf(this.includes[i]);
            }
            this.activity.SuppressNotifications = true;
            this.activity.DeleteIncludes(this.includes);
            this.activity.SuppressNotifications = false;
            Send(IncludeListChangeEventArgs.ChangeFlags.Deleted, indices, initiator);
            return true;
        }

        public override bool Undo()
        {
            this.activity.SuppressNotifications = true;
            this.activity.RestoreIncludes(this.includes);
            this.activity.SuppressNotifications = false;
            int[] indices = new int[this.includes.Count];
            for (int i = 0; i < indices.Length; i++)
            {
                indices[i] = this.activity.IndexOf(this.includes[i]);
            }
            Send(IncludeListChangeEventArgs.ChangeFlags.Restored, indices, this);
            return true;
        }

        public override bool Redo()
        {
            return Execute(this);
        }

        private void Send(IncludeListChangeEventArgs.ChangeFlags change, int[] indices, object initiator)
        {
            if (this.Notify)
            {
                // The includes are copied to an array so the event carries its own list.
                Include[] items = new Include[this.includes.Count];
                this.includes.CopyTo(items, 0);
                IncludeListChangeEventArgs e = new IncludeListChangeEventArgs(change, items.Length, indices, items);
                e.Initiator = initiator;
                this.activity.Notify(e);
            }
        }
    }
}
