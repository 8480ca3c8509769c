namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Moves library includes of an activity: all are taken out, then each is put at its new
    /// position in the activity's list (deleted includes counted), lowest first. Undo does the same
    /// with the positions they had.
    /// </summary>
    public class IncludeReorderCommand : Command
    {
        private Activity activity;
        private Include[] includes;
        private int[] positions;

        public IncludeReorderCommand(Activity activity, Include[] includes, int[] positions)
        {
            this.activity = activity;
            this.includes = includes;
            this.positions = positions;
            this.description = Program.RM.GetString("CommandIncludeReorderDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.activity = null;
            this.includes = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            return Move(initiator);
        }

        public override bool Undo()
        {
            return Move(this);
        }

        public override bool Redo()
        {
            return Move(this);
        }

        /// <summary>
        /// Puts the includes at the stored positions and keeps the positions they came from, so
        /// the next call moves them back.
        /// </summary>
        private bool Move(object initiator)
        {
            int count = this.includes.Length;
            int[] previous = new int[count];
            int[] order = new int[count];
            for (int i = 0; i < count; i++)
            {
                previous[i] = this.activity.IndexOfIncludingDeleted(this.includes[i]);
                if (previous[i] < 0)
                {
                    return false;
                }
                order[i] = i;
            }
            System.Array.Sort((int[])this.positions.Clone(), order);
            this.activity.SuppressNotifications = true;
            foreach (Include include in this.includes)
            {
                this.activity.RemoveInclude(include);
            }
            foreach (int i in order)
            {
                this.activity.InsertInclude(this.positions[i], this.includes[i]);
            }
            this.activity.SuppressNotifications = false;
            this.positions = previous;
            if (this.Notify)
            {
                int[] indices = new int[count];
                for (int i = 0; i < count; i++)
                {
                    indices[i] = this.activity.IndexOf(this.includes[i]);
                }
                IncludeListChangeEventArgs e = new IncludeListChangeEventArgs(IncludeListChangeEventArgs.ChangeFlags.Reordered,
                    count, indices, (Include[])this.includes.Clone());
                e.Initiator = initiator;
                this.activity.Notify(e);
            }
            return true;
        }
    }
}
