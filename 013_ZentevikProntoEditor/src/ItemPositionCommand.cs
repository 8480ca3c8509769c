/*
 * Moves an item to a stored point with undo. Execute writes the stored point into the item and
 * keeps the item's old point in its place, so Undo and Redo, which call Execute again, flip
 * between the two positions. One Position change event follows if Notify is set.
 */
using System.Drawing;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Moves an item on its page.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class ItemPositionCommand : Command
    {
        private Item item;
        private Point position;

        public ItemPositionCommand(Item item, Point position)
        {
            this.item = item;
            this.position = position;
            this.description = Program.RM.GetString("CommandItemPositionDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.item = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.item.SuppressNotifications = true;
            Point previousPosition = this.item.Position;
            this.item.Position = this.position;
            // The old point is kept so the next call can restore it: with (10,20) stored and the
            // item at (0,0), the item ends at (10,20) and the field holds (0,0).
            this.position = previousPosition;
            this.item.SuppressNotifications = false;
            if (this.Notify)
            {
                ItemAttributeChangeEventArgs e = new ItemAttributeChangeEventArgs(ItemAttributeChangeEventArgs.ChangeFlags.Position);
                e.Initiator = initiator;
                this.item.Notify(e);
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
