using System;
using System.Collections.ObjectModel;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// The command that deletes multiple selected items.
	/// </summary>
	public class MultiSelectItemDeleteCommand : Command
	{
		#region Private Fields
		private Collection<Item> items;
		private Page page;
		/// <summary>
		/// Same meaning as in the cut command: positions in items sorted by original page index,
		/// used to restore them in order.
		/// </summary>
		private int[] insertionOrder;
		private int[] itemIndices;
		#endregion

		#region Constructors

		/// <summary>
		/// Instantiates the multi item delete command.
		/// Disposing the command will not automatically dispose
		/// the referenced items.
		/// </summary>
		/// <param name="deletedItems">Items to be deleted</param>
		/// <param name="page">Page that has the items</param>
		public MultiSelectItemDeleteCommand(Collection<Item> deletedItems, Page page)
		{
			Log.Assert(deletedItems != null, "The reference to the items collection cannot be a null reference");
			Log.Assert(page != null, "The reference to the page cannot be a null reference");
			this.items = new Collection<Item>();
			for (int i = 0;i < deletedItems.Count;i++)
				this.items.Add(deletedItems[i]);
			this.itemIndices = new int[this.items.Count];
			this.insertionOrder = new int[this.items.Count];
			this.page = page;
			this.description = Program.RM.GetString("CommandMultiSelectItemDeleteDescription");
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Disposes all the unmanaged resources used by this object
		/// </summary>
		/// <param name="disposing">True for managed or false for unmanaged resources</param>
		protected override void Dispose(bool disposing)
		{
			// Deleted items are never disposed here; the page still keeps them, as
			// IndexOfIncludingDeleted and RestoreItem show.
			if (!this.disposed)
			{
				this.page = null;
				if (this.items != null)
				{
					this.items.Clear();
				}
				base.Dispose(disposing);
				this.disposed = true;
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
		/// This method deletes the items from the page.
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
					// Deleted items still count in this index, so the positions stay comparable
					// with those RestoreItem restores.
					this.itemIndices[i] = this.page.IndexOfIncludingDeleted(item);
					tempItemIndices[i] = this.itemIndices[i] ;
					// An item already marked deleted cannot be deleted again, so the whole command
					// fails without changes.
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

			//copy the items in the order in which they are deleted,
			// so we can undo it.
			for (i = 0;i < collectionCount ; i++)
			{
				// Ascending sort by original page index, the same as in the cut command. Example:
				// {4, 1} gives {1, 0}.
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

			// DeleteItems marks the items as deleted instead of removing them. This is why Undo
			// restores them rather than reinserting by index.
			page.DeleteItems(this.items);
			this.page.SuppressNotifications = false;
			if (this.Notify)
			{
				//notify if the user wants to be notified
				ItemListChangeEventArgs itemDeletedArgs = 
					new ItemListChangeEventArgs(ItemListChangeEventArgs.ChangeFlags.Deleted);
				itemDeletedArgs.Count = this.itemIndices.Length;
				itemDeletedArgs.Index = new int[] {-1} ; // we don't care about index when deleted.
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

			for (insertionOrderIndex = 0; insertionOrderIndex < collectionCount ; insertionOrderIndex ++)
			{
				itemInsertionIndex = this.insertionOrder[insertionOrderIndex];
				item = this.items[itemInsertionIndex];
				// The items are being restored at the right insertion order ( and therefore the right index)
				tempItemIndices[insertionOrderIndex] = this.page.RestoreItem(item);

			}
			if (tempItemIndices.Length != this.itemIndices.Length)
			{
				// problem with the removal
				// should expect to remove the same amount
				return false;
			}
			this.page.SuppressNotifications = false;
			if (this.Notify)
			{
				//notify if the user wants to be notified
				ItemListChangeEventArgs itemDeletedArgs = 
					new ItemListChangeEventArgs(ItemListChangeEventArgs.ChangeFlags.Restored);
				itemDeletedArgs.Count = this.itemIndices.Length;
				itemDeletedArgs.Index = new int[itemDeletedArgs.Count];
				itemDeletedArgs.Item = new Item[itemDeletedArgs.Count];
				for (insertionOrderIndex = 0;insertionOrderIndex < itemDeletedArgs.Count ;insertionOrderIndex++)
				{
					itemDeletedArgs.Item[insertionOrderIndex] = this.items[insertionOrderIndex];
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
