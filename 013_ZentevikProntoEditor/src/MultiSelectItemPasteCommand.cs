using System;
using System.Collections.ObjectModel;
using System.Drawing;

using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// This class is used as a Command for pasting items that were copied earlier. 
    /// Used usually during an Edit->Paste operation for undoing and re-doing currently.
    /// </summary>
    public class MultiSelectItemPasteCommand : Command 
    {
        /// <summary>
        /// Used to create a MultiSelectItemPasteCommand
        /// </summary>
        /// <param name="items">The list of items that are to be pasted into the page. The items are copied into a list held by this command.</param>
        /// <param name="referenceItem">A reference to an item already in the page list. Currently this is used to determine where to paste the items.</param>
        /// <param name="page">The page from whose ChangedEventHandler handler which these changes originated. A reference to this handler is held so a notification
        /// can be sent to it on a dimension change.</param>
        /// <param name="originalProntoType">The device type the items were copied from. It is used to scale the items to the target device.</param>
        public MultiSelectItemPasteCommand(Collection<Item> items, Item referenceItem, Page page, ProntoType originalProntoType) 
        {
            // Execute reads items[0], so items must also be non-empty by the time the command
            // runs.
            Log.Assert(items != null, "The reference to the items collection cannot be a null reference");
            Log.Assert(page != null, "The reference to the page cannot be a null reference");

            this.page = page;
            // The items are inserted after this item; its position in the page list decides where
            // the paste lands.
            this.referenceItem = referenceItem;
            // The source device type is kept so Execute can rescale the items to the device of the
            // page being pasted into.
            this.originalProntoType = originalProntoType;
            // The command holds its own list of the pasted items and decides whether to dispose
            // them when it is itself disposed.
            this.items = new Collection<Item>();
            for (int i = 0; i < items.Count; i++)
            {
                this.items.Add(items[i]);
            }

            this.description = Program.RM.GetString("CommandMultiSelectItemPasteDescription");
        }


        /// <summary>
        /// If the items were removed from the page by an undo they are disposed. The collection is cleared in any case and the command is disposed.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The finally block ensures the base dispose runs and the flag is set even if an
            // item's Dispose throws.
            if( !disposed )
            {
                try
                {
                    if ( disposing )
                    {
                        // The items have been removed from the page by an undo and are no longer needed.
                        if ( this.disposeItems == true )
                        {
                            // The items are disposed only while the last successful step was Undo,
                            // so items still on the page are never disposed here.
                            for(int i=0; i<items.Count; i++)
                            {
                                // Null entries are skipped.
                                if ( items[i] != null )
                                {
                                    items[i].Dispose();
                                }
                            }
                        }
                        if ( this.items != null )
                        {
                            this.items.Clear();
                            this.items = null;
                        }
                        this.page = null;
                        this.referenceItem = null;
                    }
                }
                finally
                {
                    base.Dispose (disposing);
                    disposed = true;
                }
            }
        }
 
        /// <summary>
        /// Executes this command by scaling the items to the page's device and inserting them into a previously designated place in the page list. A notification is created only if the inserting operation succeeds. 
        /// The notification's changedEventType will be ParentEventArgs.ChangeFlags.Added.
        /// This command check's the initiator variable of this instance. If this variable is false then this instance does not issue a notification.
        /// This flag should be turned off if the command is a part of a larger group of commands that create a more high level notification. This is useful when
        /// an operation like File->Open or BatchConversion occurs. This flag is useful to suppress the internal notification generated by each command during these operations.
        /// This flag should never be turned off if there the source of the operation is direct user initiated.
        /// </summary>
        /// <param name="initiator">The reference to the object initiating this command.</param>
        /// <returns>Returns a true value if the command operation succeeded or a false value if it failed.</returns>
        public override bool Execute(object initiator)
        {
            // Notifications are held back while items are scaled and inserted, so listeners get
            // one Added event instead of one per change.
            page.SuppressNotifications = true;
            // The target device is taken from the first item's data manager; every pasted item is
            // taken to share that manager.
            ProntoType newProntoType = items[0].DataManager.ProntoType;
            Size originalSize = DeviceSpecManager.GetDeviceSpecs(originalProntoType).Dimension;
            Size newSize = DeviceSpecManager.GetDeviceSpecs(newProntoType).Dimension;
            // Example: a source screen of 240 wide pasted onto a 480-wide target gives a factor
            // from those two sizes, and each item is scaled by it.
            float scaleFactor = Zentevik.Pronto.Editor.ViewModel.Scaling.GetScale(newSize, originalSize);
            foreach (Item item in items)
            {
                item.Scale(scaleFactor);
            }
            // Afterwards the source type equals the target, so a Redo through Execute gives a
            // factor for identical sizes and does not scale the items twice.
            originalProntoType = newProntoType;
            // The returned indices are kept so Undo can check that removal happens at the same
            // positions.
            this.itemIndices = page.InsertItemsAfter(items, referenceItem);
            // Suppression is lifted before the result checks, so it is cleared on both success and
            // failure here.
            page.SuppressNotifications = false;
            if ( this.itemIndices == null )
            {
                return false;
            }
            for(int i=0; i < this.itemIndices.Length; i++)
            {
                // A negative index marks an item that was not inserted, and the paste is reported
                // as failed.
                if ( itemIndices[i] < 0 )
                {
                    return false;
                }
            }
            // The items now belong to the page, so disposing the command must not dispose them.
            disposeItems = false;
            if ( Notify )
            {
                ItemListChangeEventArgs ev = new ItemListChangeEventArgs(ParentEventArgs<Item>.ChangeFlags.Added);
                ev.Count = itemIndices.Length;
                ev.Initiator = initiator;
                ev.Item = new Item[itemIndices.Length];
                ev.Index = new int[itemIndices.Length];
                ev.SelectionOrder = new int[itemIndices.Length];
                for(int i=0; i < items.Count; i++ )
                {
                    ev.Item[i] = items[i];
                    // The index is read from the page again after insertion rather than taken from
                    // itemIndices.
                    ev.Index[i] = page.IndexOf(items[i]);
                    // The selection order follows the order of the items as passed in.
                    ev.SelectionOrder[i] = i;
                }
                page.Notify(ev);
            }
            return true;
        }

        /// <summary>
        /// Undoes the previous execution of the command by removing the items from the page in a multi-select item removal operation. 
        /// A notification is created and the changedEventType will be ParentEventArgs.ChangeFlags.Removed.
        /// </summary>
        /// <returns>Returns a true value if the undo operation succeeded or false value if if failed.</returns>
        public override bool Undo()
        {
            page.SuppressNotifications = true;
            // The removal indices are matched one by one against those recorded at insertion; any
            // difference is treated as failure.
            Int32 [] indices = page.RemoveItems(items); 
            page.SuppressNotifications = false;
            if ( indices == null )
            {
                return false;
            }
            if ( indices.Length != itemIndices.Length )
            {
                return false;
            }
            for(int i=0; i<indices.Length; i++)
            {
                if ( indices[i] != itemIndices[i] )
                {

                    return false;
                }
            }
            // The items are off the page now, so this command owns them and disposes them if it is
            // discarded in this state.
            disposeItems = true;
            if ( Notify )
            {
                ItemListChangeEventArgs ev = new ItemListChangeEventArgs ( ParentEventArgs<Item>.ChangeFlags.Removed );
                ev.Count = itemIndices.Length;
                // A single -1 index stands for the whole removed set instead of one index per
                // item.
                ev.Index = new Int32[1] { -1 };
                ev.Item = new Item[itemIndices.Length];
                ev.SelectionOrder = new int[itemIndices.Length];
                for(int i=0; i<items.Count; i++)
                {
                    ev.Item[i] = items[i];
                    ev.SelectionOrder[i] = i;
                }
                ev.Initiator = this;
                page.Notify(ev);
            }
            return true;
        }

        /// <summary>
        /// Same functionality as the Execute operation. It simply calls Execute.
        /// </summary>
        /// <returns>Returns a true value if the command operation succeeded or a false value if it failed.</returns>
        public override bool Redo()
        {
            // Redo re-inserts through Execute; the scale factor is neutral by then because Execute
            // already set the source type to the target.
            return this.Execute(this);
        }

        // A reference to the page for which this command is created
        private Collection<Item> items;
        private Item referenceItem;
        private Page page;
        private Int32[] itemIndices;
        private bool disposeItems;
        private ProntoType originalProntoType;
    }
}
