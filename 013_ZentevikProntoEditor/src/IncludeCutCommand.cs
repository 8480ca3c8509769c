/*
 * Removes a set of library includes from an activity and can put them back where they were.
 * Execute records two numbers for each include: its index from IndexOf, and its position from
 * IndexOfIncludingDeleted. It then removes the includes, and Undo reinserts them by those
 * positions. The disposeIncludes flag tracks ownership: it is set after a cut, cleared after an
 * undo, and read only by Dispose.
 */
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Takes library includes out of an activity and remembers their positions; while they are
    /// cut, the command owns the includes and disposes them.
    /// </summary>
    public class IncludeCutCommand : Command
    {
        private Activity activity;
        private Collection<Include> includes;
        private int[] positions;
        private bool disposeIncludes;

        public IncludeCutCommand(Activity activity, Collection<Include> includes)
        {
            this.activity = activity;
            // The caller's collection is copied, so later changes to it do not alter what this
            // command cuts or restores.
            this.includes = new Collection<Include>(new System.Collections.Generic.List<Include>(includes));
            this.description = "Cut Library";
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Includes are disposed only while they are cut out; after an undo they belong to
                // the activity again.
                if (disposing && this.disposeIncludes && this.includes != null)
                {
                    foreach (Include include in this.includes)
                    {
                        include.Dispose();
                    }
                }
                this.includes = null;
                this.activity = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            int count = this.includes.Count;
            int[] indices = new int[count];
            this.positions = new int[count];
            for (int i = 0; i < count; i++)
            {
                indices[i] = this.activity.IndexOf(this.includes[i]);
                this.positions[i] = this.activity.IndexOfIncludingDeleted(this.includes[i]);
                if (indices[i] < 0)
                {
                    // Every include is checked before any is removed, so a false return leaves the
                    // activity unchanged.
                    return false;
                }
            }
            this.activity.SuppressNotifications = true;
            foreach (Include include in this.includes)
            {
                this.activity.RemoveInclude(include);
            }
            this.activity.SuppressNotifications = false;
            this.disposeIncludes = true;
            // The includes page drops rows on Deleted.
            Send(IncludeListChangeEventArgs.ChangeFlags.Deleted, indices, initiator);
            return true;
        }

        public override bool Undo()
        {
            int count = this.includes.Count;
            // Positions are put back from the lowest, so each lands where it was.
            int[] order = new int[count];
            for (int i = 0; i < count; i++)
            {
                order[i] = i;
            }
            // Array.Sort reorders order by the position keys. The keys are a clone because sorting
            // rearranges them in place and would break their pairing with includes. Example:
            // positions {5, 2} give order {1, 0}. The include from 2 goes back first, so the one
            // from 5 then finds its old slot.
            System.Array.Sort((int[])this.positions.Clone(), order);
            this.activity.SuppressNotifications = true;
            foreach (int i in order)
            {
                this.activity.InsertInclude(this.positions[i], this.includes[i]);
            }
            this.activity.SuppressNotifications = false;
            this.disposeIncludes = false;
            // Indices are taken only after every include is back, so each one reflects the final
            // list.
            int[] indices = new int[count];
            for (int i = 0; i < count; i++)
            {
                indices[i] = this.activity.IndexOf(this.includes[i]);
            }
            Send(IncludeListChangeEventArgs.ChangeFlags.Added, indices, this);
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
                Include[] items = new Include[this.includes.Count];
                this.includes.CopyTo(items, 0);
                IncludeListChangeEventArgs e = new IncludeListChangeEventArgs(change, items.Length, indices, items);
                e.Initiator = initiator;
                this.activity.Notify(e);
            }
        }
    }
}
