/*
 * Sets an item's size and position together and keeps both replaced values, so repeated calls
 * trade them back and forth. It uses the same description resource as the resize command. It sends
 * a single event carrying both the Dimension and Position flags, so listeners hear of the change
 * once.
 */
using System.Drawing;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Resizes and moves an item in one step.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class ItemDimensionPositionCommand : Command
    {
        private Item item;
        private Size dimension;
        private Point position;

        public ItemDimensionPositionCommand(Item item, Size dimension, Point position)
        {
            this.item = item;
            this.dimension = dimension;
            this.position = position;
            this.description = Program.RM.GetString("CommandItemDimensionDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.item = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.item.SuppressNotifications = true;
            Size previousDimension = this.item.Dimension;
            // Both old values are read before either is written, so the stored pair is the item's
            // state before this call.
            Point previousPosition = this.item.Position;
            this.item.Dimension = this.dimension;
            this.item.Position = this.position;
            this.dimension = previousDimension;
            // Example: the command stores 100x40 at (10,20) and the item is 80x30 at (0,0). After
            // Execute the item is 100x40 at (10,20), and the command holds 80x30 at (0,0).
            this.position = previousPosition;
            this.item.SuppressNotifications = false;
            if (this.Notify)
            {
                ItemAttributeChangeEventArgs e = new ItemAttributeChangeEventArgs(ItemAttributeChangeEventArgs.ChangeFlags.Dimension | ItemAttributeChangeEventArgs.ChangeFlags.Position);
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
