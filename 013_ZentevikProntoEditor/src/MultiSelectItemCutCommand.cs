using System.Collections.ObjectModel;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// The command that cuts multiple selected items onto the clipboard
	/// </summary>
	public class MultiSelectItemCutCommand : Command
	{
		#region Private Fields
		private Collection<Item> items;
		private Page page;
		/// <summary>
		/// insertionOrder[k] is the position in items of the item with the k-th smallest page
		/// index; Undo reinserts in that order.
		/// </summary>
		private int[] insertionOrder;
		private int[] itemIndices;
		/// <summary>
		/// Set only after a successful cut: the items are then off the page, held only by this
		/// command, and disposed with it.
		/// </summary>
		private bool disposeItems;

		#endregion

		#region Constructors

		/// <summary>
		/// Instantiates the multi item cut command.
		/// The cut items are disposed together with the command
		/// unless the cut has been undone.
		/// </summary>
		/// <param name="deletedItems">Items to be cut</param>
		/// <param name="page">Page that has the items</param>
		public MultiSelectItemCutCommand(Collection<Item> deletedItems, Page page)
		{
			Log.Assert(deletedItems != null, "The reference to the items collection cannot be a null reference");
			Log.Assert(page != null, "The reference to the page cannot be a null reference");
			this.items = new Collection<Item>();
			for (int i = 0;i < deletedItems.Count;i++)
				this.items.Add(deletedItems[i]);
			this.itemIndices = new int[this.items.Count];
			this.insertionOrder = new int[this.items.Count];
			this.page = page;
			this.description = Program.RM.GetString("CommandMultiSelectItemCutDescription");
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Disposes all the unmanaged resources used by this object
		/// </summary>
		/// <param name="disposing">True for managed or false for unmanaged resources</param>
		protected override void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				try
				{
					if (disposing)
					{
						//dispose the item
						if (this.disposeItems)
						{
							// The items list is read without a null check here; it is non-null
							// until this Dispose clears it.
							for (int i = 0;i < this.items.Count;i++)
							{
								if (this.items[i] != null)
								{
									this.items[i].Dispose();
								}
							}
						}
						if (this.items != null)
						{
							this.items.Clear();
						}
						this.page = null;
					}
				}
				finally
				{
					base.Dispose(disposing);
					this.disposed = true;
				}
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Executed the command.
		/// </summary>
		/// <remarks>
		/// This method will set the flag to control the notification
		/// using the Command.Notify property. The method will
		/// reset the action done earlier once the notification is done.
		/// This method removes the items from the page.
		/// </remarks>
		/// <param name="initiator">Initiater object of the change</param>
		/// <returns>True if successfully completed.</returns>
		public override bool Execute(object initiator)
		{
			this.page.SuppressNotifications = true;
			
			Item item = null;
			bool status = true;
			int collectionCount = this.items.Count;
			int[] tempItemIndices = new int[collectionCount];

			int i = 0, j = 0, maxindex = 0;

			// Note doing removal here, until all indices are known. Removal may affect index positons
			// which may trigger exceptions later on.
			for (i = 0;i < collectionCount && status != false ; i++)
			{
				item = this.items[i];
				if (item != null)
				{
					// Indices are all read before any removal, because removing one item would
					// shift the indices of the rest.
					this.itemIndices[i] = this.page.IndexOfIncludingDeleted(item);
					tempItemIndices[i] = this.itemIndices[i] ;
					// A missing item, a deleted one, or a null entry fails the whole cut before
					// the page is touched. Suppression is lifted on that path.
					if ( this.itemIndices[i] < 0 || item.Deleted)
						status = false;
				}
				else
				{
					status = false;
				}
				if (status == false) //could not remove the item.
				{
					this.page.SuppressNotifications = false;
					return false;
				}
			}

			//copy the items in the order in which they are  to be inserted,
			// so we can undo it. Does not matter how they are removed from the list, after cut we don't remove them.
			for (i = 0;i < collectionCount ; i++)
			{
				// Selection sort by page index. Example: page indices {7, 2, 5} give
				// insertionOrder {1, 2, 0}. Each chosen slot is then marked -1 so it is skipped.
				maxindex = -1;
				for (j = 0; j < collectionCount ; j++)
				{
					if (tempItemIndices[j] >= 0)
					{
						if (maxindex < 0)
							maxindex = j;
						else if (tempItemIndices[j] < this.itemIndices[maxindex])
							maxindex = j;
					}
				}
				this.insertionOrder[i] = maxindex;
				tempItemIndices[maxindex] = -1;
			}

			// All items are removed in one call after the order is known.
			page.RemoveItems(this.items);
			this.disposeItems = true;

			this.page.SuppressNotifications = false;
			if (this.Notify)
			{
				//notify if the user wants to be notified
				ItemListChangeEventArgs itemDeletedArgs = 
					new ItemListChangeEventArgs(ItemListChangeEventArgs.ChangeFlags.Removed);
				itemDeletedArgs.Count = this.itemIndices.Length;
				// Only one index slot is sent for all removed items; views must rely on Item and
				// SelectionOrder instead.
				itemDeletedArgs.Index = new int[] {-1} ; // we don't care about index when cut.
				itemDeletedArgs.Item = new Item[itemDeletedArgs.Count];
				for (i = 0;i< itemDeletedArgs.Count ;i++)
				{
					itemDeletedArgs.Item[i] = this.items[i];
				}
				itemDeletedArgs.Initiator = initiator;
				itemDeletedArgs.SelectionOrder = this.insertionOrder; // make sure redo is done right by send the order in which we removed and we want the inverse as well
				this.page.Notify(itemDeletedArgs);
			}
			return true;
		}

		/// <summary>
		/// Undo the command.
		/// </summary>
		public override bool Undo()
		{
			this.page.SuppressNotifications = true;
			Item item = null;
			int itemInsertionIndex = 0;
			int insertionOrderIndex = 0;
			int collectionCount = this.items.Count;
			int[] tempItemIndices = new int[collectionCount];

			// Reinserting in ascending original index means every earlier slot is already filled,
			// so each item goes back to its old position. Example: 2, then 5, then 7.
			for (insertionOrderIndex = 0; insertionOrderIndex < collectionCount ; insertionOrderIndex ++)
			{
				itemInsertionIndex = this.insertionOrder[insertionOrderIndex];
				item = this.items[itemInsertionIndex];
				// The items are being inserted at the right insertion order ( and therefore the right index)
				tempItemIndices[insertionOrderIndex] = this.page.InsertItem(this.itemIndices[itemInsertionIndex], item);
				  
			}

			// Both arrays are always sized from the same count, so this check never fails.
			if (tempItemIndices.Length != this.itemIndices.Length)
			{
				// problem with the removal
				// should expect to remove the same amount
				return false;
			}
			
			// The items are back on the page, so the command no longer owns them.
			this.disposeItems = false; //we don't dispose them, as in the paste case
			this.page.SuppressNotifications = false;
			if (this.Notify)
			{
				//notify if the user wants to be notified
				ItemListChangeEventArgs itemDeletedArgs = 
					new ItemListChangeEventArgs(ItemListChangeEventArgs.ChangeFlags.Added);
				itemDeletedArgs.Count = this.itemIndices.Length;
				itemDeletedArgs.Index = new int[itemDeletedArgs.Count];
				itemDeletedArgs.Item = new Item[itemDeletedArgs.Count];
				for (insertionOrderIndex = 0;insertionOrderIndex < itemDeletedArgs.Count ;insertionOrderIndex++)
				{
					itemDeletedArgs.Item[insertionOrderIndex] = this.items[insertionOrderIndex];
					// Indices are read after all insertions, once positions are final.
					itemDeletedArgs.Index[insertionOrderIndex] = this.page.IndexOf(this.items[insertionOrderIndex]);
				}
				itemDeletedArgs.Initiator = this;
				itemDeletedArgs.SelectionOrder = this.insertionOrder;                //make sure redo is done right by sending the order in which we removed and want the inverse as well				
				this.page.Notify(itemDeletedArgs);
			}

			return true;
		}

		/// <summary>
		/// Re-does the command after its undo.
		/// </summary>
		/// <returns>True if successfully completed.</returns>
		public override bool Redo()
		{
			return this.Execute(this);

		}
		#endregion
	}
}
