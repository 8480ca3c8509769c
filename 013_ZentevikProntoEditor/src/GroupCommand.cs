using System;
using System.Text;
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Type: Class
    /// Name: GroupCommand
    /// Purpose: Command for handling undo and redo actions for a group operation.
    /// </summary>
    public class GroupCommand : Command
    {
        /// <summary>
        /// Items that belong to the group.
        /// </summary>
        Collection<Item> items = null;

        /// <summary>
        /// The group to which the items in the group belong to.
        /// If deleteGroup is true, this item will be deleted.
        /// </summary>
        GroupItem groupItem = null;

        /// <summary>
        /// Page to which the grouped items belong to.
        /// </summary>
        Page page = null;

        /// <summary>
        /// Positions of items in the page in the same order as items in the "items" collection.
        /// </summary>
        int[] itemIndices = null;

        /// <summary>
        /// Order of selection of items in the "items" collection. Index of item that was selected first
        /// will be at 0 index in this collection.
        /// </summary>
        int[] insertionOrder = null;
        
        /// <summary>
        /// Position of group within the page
        /// </summary>
        int groupIndex = -1;

        /// <summary>
        /// Indicates whether the group should be deleted while disposing.  
        /// </summary>
        bool deleteGroup = false;

        /// <summary>
        /// Type:	Constructor
        /// Name:	GroupCommand
        /// Purpose:	Constructor for the Command.
        /// </summary>
        public GroupCommand(Collection<Item> items, Page page)
        {
            // The copy below is taken at construction, so later changes to the caller's collection
            // do not change which items this command groups.
            Common.Log.Assert(items != null, "Items cannot be null");

            // Make a shallow copy of the collection because further modifications to
            // the caller's collection may lead to problems.
            this.items = new  Collection<Item>();
            for(int ii=0; ii<items.Count; ii++)
            {
                this.items.Add(items[ii]);
            }
            this.page = page;
            // Both arrays have one slot per item and are filled in Execute: itemIndices holds page
            // positions and insertionOrder holds item indices sorted by those positions.
            this.itemIndices = new int[this.items.Count];
            this.insertionOrder = new int[this.items.Count];

            // Set description value from internationalized resources.
            this.description = Program.RM.GetString("CommandGroupDescription");
        }

        /// <summary>
        /// Type: Destructor
        /// Name: ~GroupCommand
        /// Purpose: Frees up resources used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Dispose frees the group only when deleteGroup is set, which is true only after Undo,
            // when the group has left the page; otherwise the group and its items still belong to
            // the page.
            if (!disposed)
            {
                try
                {
                    // Release managed resources
                    if (disposing)
                    {
                        // The children are detached first so disposing the group does not reach
                        // items that Undo has put back on the page.
                        if (deleteGroup && groupItem != null)
                        {
                            // Groupitem won't dispose the child items and we don't
                            // want the child items to be deleted.
                            // Remove all items from the group item.
                            groupItem.RemoveAll();
                            groupItem.Dispose();
                        }

                        groupItem = null;

                        if (items != null)
                        {
                            items.Clear();
                        }

                        items = null;
                    }
                }
                finally
                {
                    //Let the base class explicitly free up it's resources.
                    base.Dispose(disposing);

                    //Set Disposed flag to true indicating that object has been
                    //disposed out of memory.
                    disposed = true;
                }
            }
        }

        /// <summary>
        /// Type:	Function
        /// Name:	Execute
        /// Args:	none
        /// Purpose:	Starts execution of the command.
        /// </summary>
        /// <returns>true, if command was executed - false otherwise.</returns>
        public override bool Execute(object initiator)
        {
            // Execute checks every item, records each page position, builds the order for
            // restoring, and only then groups.
            Item item = null;
            bool ok = true;
            int count = items.Count;
            int sortingIndex = 0;
            int j = 0;
		    int[] sortIndices = new int [count];

            // Suppress notifications because the batch UI operation will take
            // care of updating the UI.
            page.SuppressNotifications = true;

            // Check for validity of items and obtain positions of items in the page.
            for(int ii = 0; ii< count && ok!=false; ii++)
		    {
                item = items[ii] as Item;

                if(item != null)
                {
                    // Deleted items are still counted, so positions line up with what InsertItem
                    // expects during Undo.
                    itemIndices[ii] =  page.IndexOfIncludingDeleted(item);
                    sortIndices[ii] = itemIndices[ii];
				    // A missing item (-1) or one already deleted makes the whole grouping fail
				    // before the page is touched.
				    if(itemIndices[ii] < 0 || item.Deleted )
				    {
					    ok = false;
				    }
                }
                else
                {
                    ok = false;
                }
		    }
		
            // If any item was invalid, avoid disturbing the stacking order.
            if(!ok)
            {
                // Notifications are turned back on before leaving, as on the success path.
                page.SuppressNotifications = false;
                return false;
            }
            else
            {
			    // This selection sort fills insertionOrder with item indices in ascending page
			    // position. For example, positions {7, 2, 5} give {1, 2, 0}, so the lowest
			    // position is reinserted first in Undo.
			    for(int ii = 0; ii < count; ii++)
			    {
				    sortingIndex = -1;
				    for(j=0; j< count; j++)
				    {
					    // An entry set to -1 has already been placed; valid positions are never
					    // negative, since negatives were rejected above.
					    if(sortIndices[j] >= 0)
					    {
						    if(sortingIndex < 0)
						    {
							    sortingIndex = j;
						    }
						    else if (sortIndices[j] < itemIndices[sortingIndex] )
						    {
							    sortingIndex = j;
						    }
					    }
				    }

				    insertionOrder[ii] = sortingIndex;
				    // Marks the chosen item as used so the next pass picks the next-lowest
				    // position.
				    sortIndices[sortingIndex] = -1;
			    }
            }

		
            // Perform the group operation.
            groupItem = page.GroupItems(items);
            // Kept so Redo can put the same group back at the same position.
            groupIndex = page.IndexOfIncludingDeleted(groupItem);

            // By default No need to delete the groupitem as long as 
            // GroupCommnad stack does not contain this command object.
            deleteGroup = false;
            page.SuppressNotifications = false;

            // Send notification
            if (Notify)
            {
                // Send an event for item removal.
                ItemListChangeEventArgs itemChangeEvent = new ItemListChangeEventArgs(ItemListChangeEventArgs.ChangeFlags.Removed);

                // The removal event lists the items in their stored order, and SelectionOrder
                // gives the page-position order for views.
                itemChangeEvent.Count = itemIndices.Length;
                // No need for indices for a removal event.
                itemChangeEvent.Index = new int[] { -1 };
                itemChangeEvent.Item = new Item[itemChangeEvent.Count];
                for (int ii = 0; ii < itemChangeEvent.Count; ii++)
                {
                    itemChangeEvent.Item[ii] = items[ii];
                }

                itemChangeEvent.Initiator = initiator;
                itemChangeEvent.SelectionOrder = insertionOrder;

                // Send an event for item insert.
                ItemListChangeEventArgs groupItemChangeEvent = new ItemListChangeEventArgs(ItemListChangeEventArgs.ChangeFlags.Added);
                groupItemChangeEvent.Count = 1;
                groupItemChangeEvent.Index = new int[1];
                groupItemChangeEvent.Item = new Item[1];
                groupItemChangeEvent.Item[0] = groupItem;
                // The position is read after notifications are turned back on, from the page as it
                // now stands with the group inserted.
                groupItemChangeEvent.Index[0] = page.IndexOf(groupItem);
                groupItemChangeEvent.Initiator = initiator;
                groupItemChangeEvent.SelectionOrder = new int[] { 0 };

                // Send both the notifications at once, so that the UI update will be
                // batched.
                page.Notify(itemChangeEvent);
                page.Notify(groupItemChangeEvent);
            }

            return true;
        }

        /// <summary>
        /// Type:	Function
        /// Name:	Undo
        /// Args:	none
        /// Purpose:	Undo the command.
        /// </summary>
        /// <returns>true, if command was executed - false otherwise.</returns>
        public override bool Undo()
        {
            Item item = null;
            int index = 0;
            int count = items.Count;

            page.SuppressNotifications = true;

            // Get the positions of the group item on the page and if not found, return false.
            if (page.RemoveItem(groupItem)<0)
            {
                return false;
            }

            // Do not add the groupitem back to the page.
            // Restore all the items that were removed by the grouping operation.            
            for (int ii = 0; ii < count; ii++)
            {
                // Iterate along the insertion order of the items, so that their
                // stacking order is also restored. If we use the itemIndices for
                // iteration, we will lose the stacking order of the items.
                index = insertionOrder[ii];

                // Get the item
                item = items[index] as Item;

                // Restore it to its prior position.
                page.InsertItem(itemIndices[index], item);
            }

            // After the undo operation, the group has been removed from the page.
            // Hence, it ought to be deleted. If groupItem was not deleted,
            // dangling items might be created.
            deleteGroup = true;

            page.SuppressNotifications = false;

            if (Notify)
            {
                // Send an event for group removal
                ItemListChangeEventArgs groupItemChangeEvent = new ItemListChangeEventArgs(ItemListChangeEventArgs.ChangeFlags.Removed);
                groupItemChangeEvent.Count = 1;
                // No need for indices for a removal event.
                groupItemChangeEvent.Index = new int[] { -1 };
                groupItemChangeEvent.Item = new Item[1];
                groupItemChangeEvent.Item[0] = groupItem;
                groupItemChangeEvent.Initiator = this;
                groupItemChangeEvent.SelectionOrder = new int[] { 0 };

                // Send an event for item addition
                ItemListChangeEventArgs itemChangeEvent = new ItemListChangeEventArgs(ItemListChangeEventArgs.ChangeFlags.Added);
                itemChangeEvent.Count = itemIndices.Length;
                itemChangeEvent.Index = new int[itemChangeEvent.Count];
                itemChangeEvent.Item = new Item[itemChangeEvent.Count];

                for (int ii = 0; ii < itemChangeEvent.Count; ii++)
                {
                    itemChangeEvent.Item[ii] = items[ii];
                    // Positions are read after all items are back, so each is the item's final
                    // place on the page.
                    itemChangeEvent.Index[ii] = page.IndexOf(items[ii]);
                }

                itemChangeEvent.Initiator = this;
                itemChangeEvent.SelectionOrder = insertionOrder;

                // Send both the events together so that the UI update is batched.
                page.Notify(groupItemChangeEvent);
                page.Notify(itemChangeEvent);
            }

            return true;
        }

        /// <summary>
        /// Type:	Function
        /// Name:	Redo
        /// Args:	none
        /// Purpose:	Redo the command.
        /// </summary>
        /// <returns>true, if command was executed - false otherwise.</returns>
        public override bool Redo()
        {
            page.SuppressNotifications = true;

            // Remove all the items from the page.
            page.RemoveItems(items);

            // Reinsert the group into the page.
            page.InsertItem(groupIndex, groupItem);

            //By default No need to delete the group as long as GroupCommnad stack does not contain this command
            // object.
            deleteGroup = false;

            page.SuppressNotifications = false;

            if (Notify)
            {
                // Send an event for item removal
                ItemListChangeEventArgs itemChangeEvent = new ItemListChangeEventArgs(ItemListChangeEventArgs.ChangeFlags.Removed);
                itemChangeEvent.Count = itemIndices.Length;
                // No need for indices for a removal event.
                itemChangeEvent.Index = new int[]{-1};
                itemChangeEvent.Item = new Item[itemChangeEvent.Count];

                for (int ii = 0; ii < itemChangeEvent.Count; ii++)
                {
                    itemChangeEvent.Item[ii] = items[ii];
                }

                itemChangeEvent.Initiator = this;
                itemChangeEvent.SelectionOrder = insertionOrder;

                // Send an event for group insertion.
                ItemListChangeEventArgs groupItemChangeEvent = new ItemListChangeEventArgs(ItemListChangeEventArgs.ChangeFlags.Added);
                groupItemChangeEvent.Count = 1;
                groupItemChangeEvent.Index = new int[1];
                groupItemChangeEvent.Item = new Item[1];
                groupItemChangeEvent.Item[0] = groupItem;
                groupItemChangeEvent.Index[0] = page.IndexOf(groupItem);
                groupItemChangeEvent.Initiator = this;
                groupItemChangeEvent.SelectionOrder = new int[] { 0 };

                // Send both the events together so that the UI update is batched.
                page.Notify(itemChangeEvent);
                page.Notify(groupItemChangeEvent);
            }

            return true;
        }
    }
}
