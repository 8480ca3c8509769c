/*
 * Sets an item's Dimension and keeps the size it replaced, so repeated calls trade the two sizes.
 * Notifications are held off during the write. Afterwards, if the Notify flag is set, one
 * Dimension attribute-change event is sent.
 */
using System.Drawing;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Resizes an item.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class ItemDimensionCommand : Command
    {
        private Item item;
        private Size dimension;

        public ItemDimensionCommand(Item item, Size dimension)
        {
            this.item = item;
            this.dimension = dimension;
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
            this.item.Dimension = this.dimension;
            // Example: the command stores 100x40 and the item is 80x30. Execute resizes the item
            // to 100x40 and stores 80x30 for Undo.
            this.dimension = previousDimension;
            this.item.SuppressNotifications = false;
            if (this.Notify)
            {
                ItemAttributeChangeEventArgs e = new ItemAttributeChangeEventArgs(ItemAttributeChangeEventArgs.ChangeFlags.Dimension);
                e.Initiator = initiator;
                this.item.Notify(e);
            }
            return true;
        }

        public override bool Undo()
        {
            // The command itself is the initiator for undo, which marks the event as not coming
            // from the original action.
            return Execute(this);
        }

        public override bool Redo()
        {
            return Execute(this);
        }
    }
}
