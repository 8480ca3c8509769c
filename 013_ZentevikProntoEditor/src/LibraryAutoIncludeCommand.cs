/*
 * Flips the AutoInclude flag of several script includes in one step and keeps the flags to put
 * back in a private array that runs parallel to the include array. After the swap it tells the
 * owning activity which includes changed and where each one sits in it. All the work is done in
 * Execute, so Undo and Redo call it with the command itself as initiator.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Sets whether script libraries of an activity are included automatically. Each call swaps
    /// the stored and the current flags, so it serves as execute, undo and redo.
    /// </summary>
    public class LibraryAutoIncludeCommand : Command
    {
        private Activity activity;
        private ScriptInclude[] includes;
        private bool[] autoIncludes;

        public LibraryAutoIncludeCommand(Activity activity, ScriptInclude[] includes, bool[] autoIncludes)
        {
            this.activity = activity;
            this.includes = includes;
            // The caller's array is cloned, so later changes to it do not alter what this command
            // applies. Entry i belongs to includes[i], so both arrays must have the same length.
            this.autoIncludes = (bool[])autoIncludes.Clone();
            this.description = "Auto Include Library";
        }

        protected override void Dispose(bool disposing)
        {
            this.activity = null;
            this.includes = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            int[] indices = new int[this.includes.Length];
            for (int i = 0; i < this.includes.Length; i++)
            {
                bool previous = this.includes[i].AutoInclude;
                // The new flag is written first and the old one is then kept in the same slot. For
                // example, stored {true, false} over current {false, false} leaves the includes at
                // {true, false} and the array at {false, false}.
                this.includes[i].AutoInclude = this.autoIncludes[i];
                this.autoIncludes[i] = previous;
                // The position is looked up after the flag has been set. For example, includes at
                // positions 3 and 5 of the activity give indices {3, 5}.
                indices[i] = this.activity.IndexOf(this.includes[i]);
            }
            if (this.Notify)
            {
                IncludeListChangeEventArgs e = new IncludeListChangeEventArgs(IncludeListChangeEventArgs.ChangeFlags.AutoIncluded,
                    this.includes.Length, indices, (Include[])this.includes.Clone());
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
