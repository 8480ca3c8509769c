/*
 * Moves several items of one page as a single undoable step by wrapping one silent
 * ItemPositionCommand per item. After all children have run, the group sends the page one
 * MultipleItemAttributeChangeEventArgs with the Position flag. Redo runs Execute again with the
 * command as initiator.
 */
using System.Collections.ObjectModel;
using System.Drawing;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Moves several items of a page at once, each to its own new position, and tells the page's
    /// views with one notice.
    /// </summary>
    public class MultiSelectItemPositionCommand : Command
    {
        private Collection<Item> items = new Collection<Item>();
        private Collection<ItemPositionCommand> positionCommands = new Collection<ItemPositionCommand>();
        private Page page;

        public MultiSelectItemPositionCommand(Collection<Item> items, Collection<Point> positions, Page page)
        {
            // Items and positions are paired by index, so positions needs at least as many entries
            // as items; a shorter collection throws when its indexer runs past the end.
            for (int i = 0; i < items.Count; i++)
            {
                ItemPositionCommand command = new ItemPositionCommand(items[i], positions[i]);
                // Turning off the child's Notify leaves the single page notice from Send as the
                // only report.
                command.Notify = false;
                this.positionCommands.Add(command);
                this.items.Add(items[i]);
            }
            this.page = page;
            this.description = Program.RM.GetString("CommandMultiSelectItemPositionDescription");
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                foreach (ItemPositionCommand command in this.positionCommands)
                {
                    command.Dispose();
                }
                this.positionCommands.Clear();
                this.items.Clear();
                this.page = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            foreach (ItemPositionCommand command in this.positionCommands)
            {
                // The children's results are not checked, so Execute and Undo send the notice and
                // return true whatever each move returned.
                command.Execute(initiator);
            }
            Send(initiator);
            return true;
        }

        public override bool Undo()
        {
            foreach (ItemPositionCommand command in this.positionCommands)
            {
                command.Undo();
            }
            Send(this);
            return true;
        }

        public override bool Redo()
        {
            return Execute(this);
        }

        private void Send(object initiator)
        {
            if (this.Notify)
            {
                MultipleItemAttributeChangeEventArgs e = new MultipleItemAttributeChangeEventArgs(this.items,
                    ItemAttributeChangeEventArgs.ChangeFlags.Position);
                e.Initiator = initiator;
                this.page.Notify(e);
            }
        }
    }
}
