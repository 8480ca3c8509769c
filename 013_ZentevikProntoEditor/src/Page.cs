/*
 * Models one editor page: its attributes (name, script settings, visibility, lock), an ordered
 * list of items, and the links that point at the page. The item list is kept in z-order, with
 * index 0 at the back, and it still holds soft-deleted items; public indices and events use
 * visible positions that skip deleted items. Every item mutation comes in a single form and a
 * batch form. Each batch form clears initialisationFinished while it loops, so the single calls
 * stay silent, then restores it and raises one combined ItemListChanged. Validity is kept as bit
 * flags in pageState, and each change is pushed to links, items and base listeners through
 * PropagateState.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

using Zentevik.Pronto.Editor.CFInterfaces;
using Zentevik.Pronto.Editor.Properties;
using ICfItem = Zentevik.Pronto.Editor.CFInterfaces.ICfItem;


namespace Zentevik.Pronto.Editor
{
	#region class Page

	public class Page : Element, ICfPage, ITarget<Page, PageAttributeChangeEventArgs>
	{
		/// <summary>
		/// Receivers get visible indices, which skip deleted items, and not raw list positions.
		/// </summary>
		public event EventHandler<ItemListChangeEventArgs> ItemListChanged;
		/// <summary>
		/// Every On... raiser in this class fires only once initialisationFinished is true. Events
		/// are therefore silent during load, and the batch methods can mute the single-item calls
		/// they make by clearing the flag.
		/// </summary>
		protected virtual void OnItemListChanged(object sender, ItemListChangeEventArgs e)
		{
			if (initialisationFinished && ItemListChanged != null)
			{
				ItemListChanged (sender, e);
			}
		}
		/// <summary>
		/// The args carry a ChangeFlags value naming the attribute that changed (Name, Visibility,
		/// ProntoScript and so on).
		/// </summary>
		public event EventHandler<PageAttributeChangeEventArgs> PageAttributeChanged;
		protected virtual void OnPageAttributeChanged(object sender, PageAttributeChangeEventArgs e)
		{
			if (initialisationFinished && PageAttributeChanged != null)
			{
				PageAttributeChanged (sender, e);
			}
		}
		public event EventHandler<MultipleItemAttributeChangeEventArgs> MultipleItemAttributeChanged;
		protected virtual void OnMultipleItemAttributeChanged(object sender, MultipleItemAttributeChangeEventArgs e)
		{
			if (initialisationFinished && MultipleItemAttributeChanged != null)
			{
				MultipleItemAttributeChanged (sender, e);
			}
		}
		public event EventHandler<MultipleButtonAttributeChangeEventArgs> MultipleButtonAttributeChanged;
		protected virtual void OnMultipleButtonAttributeChanged(object sender, MultipleButtonAttributeChangeEventArgs e)
		{
			if (initialisationFinished && MultipleButtonAttributeChanged != null)
			{
				MultipleButtonAttributeChanged (sender, e);
			}
		}
		public event EventHandler<MultiplePanelAttributeChangeEventArgs> MultiplePanelAttributeChanged;
		protected virtual void OnMultiplePanelAttributeChanged(object sender, MultiplePanelAttributeChangeEventArgs e)
		{
			if (initialisationFinished && MultiplePanelAttributeChanged != null)
			{
				MultiplePanelAttributeChanged (sender, e);
			}
		}
		#region state
		/// <summary>
		/// Each set bit is one reason the page is invalid; Valid holds only when all bits are
		/// clear.
		/// </summary>
		[Flags]
		public enum PageStateFlags : short
		{
			None					= 0,
			NoName 					= 1 << 0,
		};
		/// <summary>
		/// Starts as NoName because the constructor writes name as "" directly, bypassing the Name
		/// setter that would otherwise set the flag.
		/// </summary>
		private PageStateFlags pageState = PageStateFlags.NoName;
		#endregion state
		protected string				name;
		protected PageType				type;
		protected bool					hidden;
		protected string				prontoScript;
		protected string				prontoScriptName;
		protected int					prontoScriptRepeatInterval;
		/// <summary>
		/// Raw item list in z-order, index 0 at the back. Deleted items stay in it until removed.
		/// </summary>
		protected Collection<Item>		items;
		/// <summary>
		/// dragOperation, dragCursor and dragDescription are written by SetKeyState and read
		/// through the drag properties.
		/// </summary>
		protected DragOperation 		dragOperation;
		protected System.Windows.Forms.Cursor	dragCursor	  = Cursors.Default;
		protected string 				dragDescription = "";
		/// <summary>
		/// Links that reference this page. Name changes and validity changes are pushed to each of
		/// them.
		/// </summary>
		private Collection<ILink<Page, PageAttributeChangeEventArgs>>	links;

		protected bool					locked;
		/// <summary>
		/// When true, the ProntoScriptName setter silently ignores new values.
		/// </summary>
		protected bool					prontoScriptNameReadOnly;

		public Page(DataManager dataManager, uint id) : base(dataManager, id)
		{
			name							= "";
			items							= new Collection<Item>();
			links							= new Collection<ILink<Page, PageAttributeChangeEventArgs>>();
			type							= PageType.Normal;
			parent							= null;
			hidden							= false;
			prontoScript					= "";
			prontoScriptName				= "";
			prontoScriptRepeatInterval		= 0;
		}

		/// <summary>
		/// Links are dropped before the items are disposed. Items are taken from the back of the
		/// list so RemoveAt never shifts an index still to be visited.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				try
				{
					if (disposing)
					{
						DropAllLinks();
						int lastIndex = items.Count;
						for (int i = lastIndex - 1; i >= 0; i--)
						{
							items[i].Dispose();
							items[i] = null;
							items.RemoveAt(i);
						}
					}
				}
				finally
				{
					base.Dispose(disposing);
					disposed = true;
				}
			}
		}

		/// <summary>
		/// Fills a new collection with the visible items (non-null, not deleted) in z-order, as
		/// ICfItem.
		/// </summary>
		public void GetItems(out Collection<ICfItem> cfItems)
		{
			cfItems = new Collection<ICfItem>();
			Item item = null;
			for (int i = 0; i < items.Count; i++)
			{
				item = items[i];
				if (item != null && !item.Deleted)
				{
					cfItems.Add(items[i]);
				}
			}
		}

		/// <summary>
		/// Appends with a cast to Item, so any other ICfItem implementation throws
		/// InvalidCastException. Unlike AddItem(Item), it neither sets Parent nor raises
		/// ItemListChanged.
		/// </summary>
		public void AddItem(ICfItem item)
		{
			if (item != null)
			{
				items.Add((Item)item);
			}
		}

		/// <summary>
		/// Null becomes "", so null and "" count as the same name. A real change updates the NoName
		/// flag, which can propagate a validity change. It then tells each link and raises
		/// PageAttributeChanged with the Name flag, in that order.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					value = "";
				}
				if (name == value)
				{
					return;
				}
				name = value;
				if (string.IsNullOrEmpty(name))
				{
					SetState(PageStateFlags.NoName);
				}
				else
				{
					ResetState(PageStateFlags.NoName);
				}
				PageAttributeChangeEventArgs e = new PageAttributeChangeEventArgs(PageAttributeChangeEventArgs.ChangeFlags.Name);
				for (int i = 0; i < links.Count; i++)
				{
					links[i].OnTargetAttributeChange(e);
				}
				OnPageAttributeChanged(this, e);
			}
		}

		/// <summary>
		/// Raises PageAttributeChanged with the Visibility flag. Unlike Name, it does not notify
		/// the links.
		/// </summary>
		public virtual bool Hidden
		{
			get
			{
				return hidden;
			}
			set
			{
				if (hidden == value)
				{
					return;
				}
				hidden = value;
				PageAttributeChangeEventArgs e = new PageAttributeChangeEventArgs(PageAttributeChangeEventArgs.ChangeFlags.Visibility);
				OnPageAttributeChanged(this, e);
			}
		}

		/// <summary>
		/// The read-only check comes first, so a locked name never raises an event. Null is
		/// normalised to "" as in Name.
		/// </summary>
		public string ProntoScriptName
		{
			get
			{
				return prontoScriptName;
			}
			set
			{
				if (ProntoScriptNameReadOnly)
				{
					return;
				}
				if (string.IsNullOrEmpty(value))
				{
					value = "";
				}
				if (prontoScriptName == value)
				{
					return;
				}
				prontoScriptName = value;
				PageAttributeChangeEventArgs e = new PageAttributeChangeEventArgs(PageAttributeChangeEventArgs.ChangeFlags.ProntoScriptName);
				OnPageAttributeChanged(this, e);
			}
		}

		public bool ProntoScriptNameReadOnly
		{
			get
			{
				return prontoScriptNameReadOnly;
			}
			set
			{
				prontoScriptNameReadOnly = value;
			}
		}

		public string ProntoScript
		{
			get
			{
				return prontoScript;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					value = "";
				}
				if (prontoScript == value)
				{
					return;
				}
				prontoScript = value;
				PageAttributeChangeEventArgs e = new PageAttributeChangeEventArgs(PageAttributeChangeEventArgs.ChangeFlags.ProntoScript);
				OnPageAttributeChanged(this, e);
			}
		}

		public int ProntoScriptRepeatInterval
		{
			get
			{
				return prontoScriptRepeatInterval;
			}
			set
			{
				if (prontoScriptRepeatInterval == value)
				{
					return;
				}
				prontoScriptRepeatInterval = value;
				PageAttributeChangeEventArgs e = new PageAttributeChangeEventArgs(PageAttributeChangeEventArgs.ChangeFlags.ProntoScriptRepeatInterval);
				OnPageAttributeChanged(this, e);
			}
		}

		/// <summary>
		/// Every item, deleted ones included, has its Parent set to this page before it resolves
		/// itself. The base class resolves last.
		/// </summary>
		public override void ResolveAfterLoad()
		{
			for (int i = 0; i < items.Count; ++i)
			{
				items[i].Parent = this;
				items[i].ResolveAfterLoad();
			}
			base.ResolveAfterLoad();
		}

		/// <summary>
		/// Items resolve first, then the base class.
		/// </summary>
		public override void ResolveBeforeSave()
		{
			for (int i = 0; i < items.Count; ++i)
			{
				items[i].ResolveBeforeSave();
			}
			base.ResolveBeforeSave();
		}

		public override ElementType ElementType
		{
			get
			{
				return Zentevik.Pronto.Editor.ElementType.Page;
			}
		}

		/// <summary>
		/// A reason from the base class takes precedence. After that only the NoName flag has a
		/// message, and a valid page yields "".
		/// </summary>
		public override string ValidityReason
		{
			get
			{
				if (!base.Valid)
				{
					return base.ValidityReason;
				}
				if (NoName)
				{
					return GetValidityReason(PageStateFlags.NoName);
				}
				return "";
			}
		}

		/// <summary>
		/// Maps a single flag to its resource text. Any other value, combined flags included,
		/// yields "".
		/// </summary>
		protected string GetValidityReason(PageStateFlags state)
		{
			switch (state)
			{
			case PageStateFlags.NoName:
				return Program.RM.GetString("Warning_Page_NoName");
			}
			return "";
		}

		/// <summary>
		/// Requires both base validity and a page state with no flags set.
		/// </summary>
		public override bool Valid
		{
			get
			{
				if (!base.Valid)
					return false;
				return pageState == PageStateFlags.None;
			}
		}

		/// <summary>
		/// Ignores a link that is already registered, so each link appears at most once.
		/// </summary>
		public virtual void AddReference(ILink<Page, PageAttributeChangeEventArgs> link)
		{
			if (!links.Contains(link))
				links.Add(link);
		}

		public virtual void RemoveReference(ILink<Page, PageAttributeChangeEventArgs> link)
		{
			if (links.Contains(link))
				links.Remove(link);
		}

		/// <summary>
		/// Asks the link to drop its reference to this page; the link is not removed from the list
		/// here.
		/// </summary>
		public virtual void DropLink(ILink<Page, PageAttributeChangeEventArgs> link)
		{
			if (links.Contains(link))
				link.DropReference((Page)this);
		}

		/// <summary>
		/// The loop re-reads the count after each call, so it ends only if each DropReference call
		/// removes that link from this page's list.
		/// </summary>
		public virtual void DropAllLinks()
		{
			int count = links.Count - 1;
			while (count >= 0)
			{
				links[count].DropReference(this);
				count = links.Count - 1;
			}
		}

		public virtual void DropExternalLinks()
		{
			// The count is re-read as in DropAllLinks. Only external links are dropped, and the
			// loop steps down past the links it keeps.
			int count = links.Count - 1;
			while (count >= 0)
			{
				if (links[count].IsTargetExternal())
				{
					links[count].DropReference(this);
				}
				// Example with links [A ext, B, C ext]: count 2 drops C, leaving [A,B], and count
				// becomes min(1,1)=1. B is kept and count becomes min(0,1)=0. A is dropped, then
				// count becomes -1.
				count = Math.Min(count - 1, links.Count - 1);
			}
		}

		public virtual int LinkCount
		{
			get
			{
				return links.Count;
			}
		}

		/// <summary>
		/// Returns a separate collection, so changing this page's links while walking the result
		/// does not disturb the enumeration.
		/// </summary>
		public virtual Collection<ILink<Page, PageAttributeChangeEventArgs>> GetLinks()
		{
			Collection<ILink<Page, PageAttributeChangeEventArgs>>
				result = new Collection<ILink<Page, PageAttributeChangeEventArgs>>();

			foreach (ILink<Page, PageAttributeChangeEventArgs> link in links)
			{
				result.Add(link);
			}
			return result;
		}

		/// <summary>
		/// Plain setter: it raises no event and does not re-check validity.
		/// </summary>
		public PageType Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		/// <summary>
		/// Plain setter with no event. It affects the icon and the cut and delete rules.
		/// </summary>
		public bool Locked
		{
			get
			{
				return locked;
			}
			set
			{
				locked = value;
			}
		}

		public virtual System.Drawing.Icon Icon
		{
			get
			{
				Bitmap bitmap = Resources.page;
				// Home pages ignore Hidden and show only locked or unlocked. System pages and any
				// other type use the same hidden and locked choice as Normal pages.
				switch (Type)
				{
					case PageType.Home:
						if (Locked)
							bitmap = Resources.pageHomeLocked;
						else
							bitmap = bitmap = Resources.pageHome;
						break;
					case PageType.Normal:
						if (Locked)
						{
							if (Hidden)
								bitmap = Resources.pageHiddenLocked;
							else
								bitmap = Resources.pageLocked;
						}
						else
						{
							if (Hidden)
								bitmap = Resources.pageHidden;
							else
								bitmap = Resources.page;
						}
						break;
					case PageType.System:
					default:
						if (Locked)
						{
							if (Hidden)
								bitmap = Resources.pageHiddenLocked;
							else
								bitmap = Resources.pageLocked;
						}
						else
						{
							if (Hidden)
								bitmap = Resources.pageHidden;
							else
								bitmap = Resources.page;
						}
						break;
				}
				// The icon is copied from a GDI handle obtained through GetHicon, and that handle
				// is destroyed afterwards. The temporary bitmap is disposed once the icon exists.
				IntPtr hIcon = bitmap.GetHicon();
				Icon icon;
				using (Icon temp = Icon.FromHandle(hIcon))
				{
					icon = (Icon)temp.Clone();
				}
				DestroyIcon(hIcon);
				bitmap.Dispose();
				return icon;
			}
		}

		/// <summary>
		/// Visible items only, in z-order. The result is a new collection, so changing it does not
		/// change the page.
		/// </summary>
		public virtual Collection<Item> GetItems()
		{
			Collection<Item>
				result = new Collection<Item>();

			Item item = null;
			for (int i = 0; i < items.Count; i++)
			{
				item = items[i];
				if (item != null && !item.Deleted)
				{
					result.Add(item);
				}
			}
			return result;
		}

		/// <summary>
		/// Counts the same items GetItems() returns.
		/// </summary>
		public virtual int ItemCount
		{
			get
			{
				Item item = null;
				int count = 0;
				for (int i = 0; i < items.Count; i++)
				{
					item = items[i];
					if (item != null && !item.Deleted)
					{
						count++;
					}
				}
				return count;
			}
		}

		/// <summary>
		/// Converts a raw position into a visible one by subtracting the deleted items in front of
		/// it. Example: [A, B(deleted), C] gives C raw index 2, minus 1 deleted, so visible index
		/// 1. An item not on the page gives raw -1, the loop does not run, and the result is -1.
		/// </summary>
		public virtual int IndexOf(Item item)
		{
			if (item == null || item.Deleted)
			{
				return -1;
			}
			int index = items.IndexOf(item);
			int deletedCount = 0;
			for (int i = 0; i < index; i++)
			{
				if (items[i].Deleted)
				{
					deletedCount ++;
				}
			}
			return index - deletedCount;
		}

		/// <summary>
		/// Returns the raw position, counting deleted items in front, but still returns -1 when the
		/// item itself is deleted or null.
		/// </summary>
		public virtual int IndexOfIncludingDeleted(Item item)
		{
			if (item == null || item.Deleted)
			{
				return -1;
			}
			return items.IndexOf(item);
		}

		/// <summary>
		/// Skips only null entries; deleted items are included in raw order.
		/// </summary>
		public virtual Collection<Item> GetItemsIncludingDeleted()
		{
			Collection<Item>
				result = new Collection<Item>();

			Item item = null;
			for (int i = 0; i < items.Count; i++)
			{
				item = items[i];
				if (item != null)
				{
					result.Add(item);
				}
			}
			return result;
		}

		public virtual int AddItem(Item item)
		{
			return InsertItem(items.Count, item);
		}

		/// <summary>
		/// index is a raw position, deleted items counted, and is clamped to 0..Count. Example:
		/// index 10 on a 3-item list inserts at 3. An item already present returns its existing raw
		/// index with no event. The event reports the visible index, while the return value is the
		/// raw one.
		/// </summary>
		public virtual int InsertItem(int index, Item item)
		{
			if (item == null)
			{
				return -1;
			}
			int alreadyAdded = items.IndexOf(item);
			if (alreadyAdded >= 0)
			{
				return alreadyAdded;
			}
			if (index < 0)
			{
				index = 0;
			}
			else if (index > items.Count)
			{
				index = items.Count;
			}
			items.Insert(index, item);
			item.Parent = this;
			if (initialisationFinished && ItemListChanged != null)
			{
				int[] insertedIndices = new int[1];
				Item[] insertedItems = new Item[1];
				insertedIndices[0] = IndexOf(item);
				insertedItems[0] = item;
				ItemListChangeEventArgs args = new ItemListChangeEventArgs(
					ItemListChangeEventArgs.ChangeFlags.Added, 1,
					insertedIndices, insertedItems);
				OnItemListChanged(this, args);
			}
			return index;
		}

		/// <summary>
		/// insertedIndices must have at least as many entries as insertItems. Each index applies to
		/// the list as it stands after the earlier inserts. The combined event arrays are sized to
		/// the input, and slots for null items are left 0/null while the count gives how many were
		/// accepted.
		/// </summary>
		public virtual int[] InsertItems(int[] insertedIndices,
			Collection<Item> insertItems)
		{
			int[] result = new int[insertItems.Count];
			bool oldIntialisationFinished = initialisationFinished;
			initialisationFinished = false;
			for (int i = 0; i < insertItems.Count; ++i)
			{
				// An item already on the page returns its existing index here, so it counts as
				// inserted in the combined event.
				result[i] = InsertItem(insertedIndices[i], insertItems[i]);
			}
			initialisationFinished = oldIntialisationFinished;
			if (initialisationFinished && ItemListChanged != null)
			{
				int[] insertedIndicesOut = new int[insertItems.Count];
				Item[] insertedItemsOut = new Item[insertItems.Count];
				int inserted = 0;
				for (int i = 0; i < insertItems.Count; ++i)
				{
					if (result[i] >= 0)
					{
						insertedIndicesOut[i] = IndexOf(insertItems[i]);
						insertedItemsOut[i]= insertItems[i];
						inserted++;
					}
				}
				ItemListChangeEventArgs args = new ItemListChangeEventArgs(
					ItemListChangeEventArgs.ChangeFlags.Added, inserted,
					insertedIndicesOut, insertedItemsOut);
				OnItemListChanged(this, args);
			}
			return result;
		}

		/// <summary>
		/// A null reference inserts at raw 0, the back of the z-order. A reference not on the page
		/// returns its negative index and inserts nothing. Otherwise the item goes directly in
		/// front of the reference.
		/// </summary>
		public virtual int InsertItemAfter(Item insertItem, Item referenceItem)
		{
			if (insertItem == null)
			{
				return -1;
			}
			int alreadyAdded = items.IndexOf(insertItem);
			if (alreadyAdded >= 0)
			{
				return alreadyAdded;
			}
			int referenceIndex;
			if (referenceItem == null)
			{
				referenceIndex = 0;
			}
			else
			{
				referenceIndex = items.IndexOf(referenceItem);
				if (referenceIndex < 0)
				{
					return referenceIndex;
				}
				referenceIndex++;
			}
			return InsertItem(referenceIndex, insertItem);
		}

		/// <summary>
		/// Every result slot starts at -1, so an unknown reference returns all -1 and inserts
		/// nothing.
		/// </summary>
		public virtual int[] InsertItemsAfter(Collection<Item> insertItems,
			Item referenceItem)
		{
			int[] result = new int[insertItems.Count];
			for (int i = 0; i < result.Length; ++i)
			{
				result[i] = -1;
			}
			int referenceIndex = -1;
			if (referenceItem == null)
			{
				referenceIndex = 0;
			}
			else
			{
				referenceIndex = items.IndexOf(referenceItem);
				if (referenceIndex < 0)
				{
					return result;
				}
				referenceIndex++;
			}
			bool oldIntialisationFinished = initialisationFinished;
			initialisationFinished = false;
			for (int i = 0; i < insertItems.Count; ++i)
			{
				result[i] = InsertItem(referenceIndex, insertItems[i]);
				if (result[i] >= 0)
				{
					// Advancing only after a successful insert keeps the input order. Example:
					// reference at raw 2 with inputs X, Y puts X at 3 and Y at 4.
					referenceIndex++;
				}
			}
			initialisationFinished = oldIntialisationFinished;
			if (initialisationFinished && ItemListChanged != null)
			{
				int[] insertedIndices = new int[insertItems.Count];
				Item[] insertedItms = new Item[insertItems.Count];
				int inserted = 0;
				for (int i = 0; i < insertItems.Count; ++i)
				{
					if (result[i] >= 0)
					{
						insertedIndices[i] = IndexOf(insertItems[i]);
						insertedItms[i] = insertItems[i];
						inserted++;
					}
				}
				ItemListChangeEventArgs args = new ItemListChangeEventArgs(
					ItemListChangeEventArgs.ChangeFlags.Added, inserted,
					insertedIndices, insertedItms);
				OnItemListChanged(this, args);
			}
			return result;
		}

		/// <summary>
		/// The visible index is read before removal, because afterwards IndexOf returns -1. The
		/// return value is the raw index, and Parent is cleared.
		/// </summary>
		public virtual int RemoveItem(Item item)
		{
			if (item == null)
			{
				return -1;
			}
			int index = items.IndexOf(item);
			if (index < 0)
			{
				return index;
			}
			int reportIndex = IndexOf(item);
			items.Remove(item);
			item.Parent = null;
			if (initialisationFinished && ItemListChanged != null)
			{
				int[] removedIndices = new int[1];
				Item[] removedItems = new Item[1];
				removedIndices[0] = reportIndex;
				removedItems[0] = item;
				ItemListChangeEventArgs args = new ItemListChangeEventArgs(
					ItemListChangeEventArgs.ChangeFlags.Removed, 1,
					removedIndices, removedItems);
				OnItemListChanged(this, args);
			}
			return index;
		}

		/// <summary>
		/// A null collection returns null. The result and index arrays line up with the input;
		/// entries for items not found are -1.
		/// </summary>
		public virtual int[] RemoveItems(Collection<Item> collection)
		{
			if (collection == null)
			{
				return null;
			}
			bool oldIntialisationFinished = initialisationFinished;
			initialisationFinished = false;
			int[]
				result = new int[collection.Count],
				removedIndices = new int[collection.Count];

			//remove in reverse order
			for (int i = collection.Count - 1; i >= 0; i--)
			{
				// Each index is read just before that item is removed, so it reflects the list
				// after the later entries were removed. Example: visible [A,B,C], removing {A,C}:
				// C is taken first at 2, then A at 0.
				removedIndices[i] = IndexOf(collection[i]);
				result[i] = RemoveItem(collection[i]);
			}
			initialisationFinished = oldIntialisationFinished;
			if (initialisationFinished && ItemListChanged != null)
			{
				Item[] removedItems = new Item[collection.Count];
				int removed = 0;
				for (int i = 0; i < collection.Count; ++i)
				{
					if (removedIndices[i] >= 0)
					{
						removedItems[i] = collection[i];
						removed++;
					}
				}
				ItemListChangeEventArgs args = new ItemListChangeEventArgs(
					ItemListChangeEventArgs.ChangeFlags.Removed, removed,
					removedIndices, removedItems);
				OnItemListChanged(this, args);
			}
			return result;
		}

		/// <summary>
		/// Soft delete: the item stays in the list and only its Deleted flag changes. The visible
		/// index is read before Delete, because a deleted item's IndexOf is -1. An item that is
		/// already deleted is therefore reported with -1.
		/// </summary>
		public virtual int DeleteItem(Item item)
		{
			if (item == null)
			{
				return -1;
			}
			int index = items.IndexOf(item);
			if (index < 0)
			{
				return index;
			}
			int reportIndex = IndexOf(item);
			item.Delete();
			if (initialisationFinished && ItemListChanged != null)
			{
				int[] removedIndices = new int[1];
				Item[] removedItems = new Item[1];
				removedIndices[0] = reportIndex;
				removedItems[0] = item;
				ItemListChangeEventArgs args = new ItemListChangeEventArgs(
					ItemListChangeEventArgs.ChangeFlags.Deleted, 1,
					removedIndices, removedItems);
				OnItemListChanged(this, args);
			}
			return index;
		}

		/// <summary>
		/// Follows the same pattern as RemoveItems, but marks items deleted and raises a Deleted
		/// event.
		/// </summary>
		public virtual int[] DeleteItems(Collection<Item> collection)
		{
			if (collection == null)
			{
				return null;
			}
			bool oldIntialisationFinished = initialisationFinished;
			initialisationFinished = false;
			int[]
				result = new int[collection.Count],
				removedIndices = new int[collection.Count];

			//remove in reverse order
			for (int i = collection.Count - 1; i >= 0; i--)
			{
				removedIndices[i] = IndexOf(collection[i]);
				result[i] = DeleteItem(collection[i]);
			}
			initialisationFinished = oldIntialisationFinished;
			if (initialisationFinished && ItemListChanged != null)
			{
				Item[] removedItems = new Item[collection.Count];
				int removed = 0;
				for (int i = 0; i < collection.Count; ++i)
				{
					if (removedIndices[i] >= 0)
					{
						removedItems[i] = collection[i];
						removed++;
					}
				}
				ItemListChangeEventArgs args = new ItemListChangeEventArgs(
					ItemListChangeEventArgs.ChangeFlags.Deleted, removed,
					removedIndices, removedItems);
				OnItemListChanged(this, args);
			}
			return result;
		}

		/// <summary>
		/// The index is taken after Restore, so the event gives the item's visible position once it
		/// is visible again. The return value is the raw index, which Restore does not change.
		/// </summary>
		public virtual int RestoreItem(Item item)
		{
			if (item == null)
			{
				return -1;
			}
			int index = items.IndexOf(item);
			if (index < 0)
			{
				return -1;
			}
			item.Restore();
			if (initialisationFinished && ItemListChanged != null)
			{
				int[] restoreIndices = new int[1];
				Item[] restoreItems = new Item[1];
				restoreIndices[0] = IndexOf(item);
				restoreItems[0] = item;
				ItemListChangeEventArgs args = new ItemListChangeEventArgs(
					ItemListChangeEventArgs.ChangeFlags.Restored, 1,
					restoreIndices, restoreItems);
				OnItemListChanged(this, args);
			}
			return index;
		}

		/// <summary>
		/// Restores in forward order. Event indices are computed after all restores, so they give
		/// the final visible positions.
		/// </summary>
		public virtual int[] RestoreItems(Collection<Item> collection)
		{
			if (collection == null)
			{
				return null;
			}
			bool oldIntialisationFinished = initialisationFinished;
			initialisationFinished = false;
			int[]
				result = new int[collection.Count];
			for (int i = 0; i < collection.Count; ++i)
			{
				result[i] = RestoreItem(collection[i]);
			}
			initialisationFinished = oldIntialisationFinished;
			if (initialisationFinished && ItemListChanged != null)
			{
				int[] restoredIndices = new int[collection.Count];
				Item[] restoredItems = new Item[collection.Count];
				int restored = 0;
				for (int i = 0; i < collection.Count; ++i)
				{
					if (result[i] >= 0)
					{
						restoredIndices[i] = IndexOf(collection[i]);
						restoredItems[i] = collection[i];
						restored++;
					}
				}
				ItemListChangeEventArgs args = new ItemListChangeEventArgs(
					ItemListChangeEventArgs.ChangeFlags.Restored, restored,
					restoredIndices, restoredItems);
				OnItemListChanged(this, args);
			}
			return result;
		}

		/// <summary>
		/// Reorder an item (z-order).
		/// </summary>
		/// <param name="item">The item to be reordered</param>
		/// <param name="zOrder">The reordering operation, either BringToFront,
		/// BringForward, SendBackward or SendToBack</param>
		/// <returns>The new index of the reordered item, or its old index if the
		/// reordering had no effect (-1 if the item is not on this page).</returns>
		public int ReorderItem(Item item, ReorderingOperation zOrder)
		{
			// Positions here are raw, counting deleted items.
			int oldPosition = -1;
			int newPosition = -1;
			int i = 0;
			int itemsCount = items.Count;

			// find item position in the item collection
			for (i = 0; i < itemsCount; i++)
			{
				if (items[i] == item)
				{
					oldPosition = i;
					break;
				}
			}
			// calculate the new position based on the operation
			switch (zOrder)
			{
				case ReorderingOperation.SendToBack:
					newPosition = 0;
					break;
				case ReorderingOperation.BringToFront:
					newPosition = items.Count - 1;
					break;
				// Picks the last non-deleted item behind the item, so deleted items are jumped
				// over. Example: [A, B(deleted), C] with C gives position 0. C is removed from 2
				// and inserted at 0, giving [C, A, B]. An item already at the back leaves
				// newPosition at -1, and its old index is returned.
				case ReorderingOperation.SendBackward:
					for (i = 0; i < oldPosition; i++)
					{
						if (!items[i].Deleted)
						{
							newPosition = i;
						}
					}
					break;
				// Picks the first non-deleted item in front. Example: [A,B,C] with A gives
				// position 1. Removing A gives [B,C], and inserting at 1 gives [B,A,C], so A lands
				// just in front of B.
				case ReorderingOperation.BringForward:
					for (i = oldPosition + 1; i < itemsCount; ++i)
					{
						if (!items[i].Deleted)
						{
							newPosition = i;
							break;
						}
					}
					break;
			}
			// if required, move the item to the new position
			if (oldPosition >= 0 && newPosition >= 0 &&
				oldPosition != newPosition)
			{
				if (newPosition >= items.Count)
				{
					newPosition = items.Count - 1;
				}
				// RemoveAt happens first, so BringToFront's Count-1, which equals the shortened
				// count, appends the item at the very front.
				items.RemoveAt(oldPosition);
				items.Insert(newPosition, item);
				if (initialisationFinished && ItemListChanged != null)
				{
					int[] reorderedIndices = new int[1];
					Item[] reorderedItems = new Item[1];
					reorderedIndices[0] = IndexOf(item);
					reorderedItems[0] = item;
					ItemListChangeEventArgs args = new ItemListChangeEventArgs(
						ItemListChangeEventArgs.ChangeFlags.Reordered, 1,
						reorderedIndices, reorderedItems);
					OnItemListChanged(this, args);
				}
				return newPosition;
			}
			return oldPosition;
		}

		/// <summary>
		/// Puts the items in the Collection inside a newly created GroupItem.
		/// </summary>
		/// <param name="groupItems">A collection of items to be put inside the GroupItem.</param>
		/// <returns>the newly created GroupItem,
		/// containing the items, inserted at place of the last one groupped.
		/// Residents stay relative to their siblings at the new index.</returns>
		public GroupItem GroupItems(Collection<Item> groupItems)
		{
			// Membership is tested on the raw list, so deleted items count. The group is created
			// only if at least one item is on the page.
			bool found = false;
			int count = groupItems.Count;

			// test whether items are indeed members of this page
			for (int i = 0 ; i < count ; ++i)
			{
				if (items.IndexOf(groupItems[i]) >= 0 )
				{
					found = true;
				}
			}
			if (!found)
			{
				// none of the items to be grouped were in the collection,
				// thus we pretend nothing was done.
				return null;
			}

			//create the group...
			GroupItem groupItem = DataManager.CreateGroupItem();

			int referencedIndex = -1;

			count = items.Count;
			Collection<Item> selection = new Collection<Item>();

			// get the items in this group, store their indices
			for (int i = 0; i < count; ++i)
			{
				// Selected items are gathered in page order, and referencedIndex ends at the raw
				// index of the frontmost one.
				if (groupItems.Contains(items[i]))
				{
					selection.Add(items[i]);
					referencedIndex = i;
				}
			}
			// Counts the positions from the frontmost selected item to the end, inclusive.
			// Example: [A,B,C,D,E] grouping {B,D} gives referencedIndex 3 and a value of 5-3=2.
			// After removal [A,C,E] has count 3, so the group goes at 3-1=2, giving [A,C,G,E],
			// where D was.
			int removedItemsBefore = items.Count - referencedIndex;
			// remove the items from the Page
			RemoveItems(selection);
			// and insert the Groupitem at the appropriate position
			int newGroupitemIndex = items.Count - (removedItemsBefore - 1);

			// a negative result means the insertion has failed
			if (InsertItem(newGroupitemIndex, groupItem) < 0)
			{
				Debug.Assert(false); // should *never* happen
				return null;
			}

			// items can now be added to the groupItem
			for (int i = 0; i < selection.Count; ++i)
			{
				// The items are added in page order, so their relative z-order survives inside the
				// group. RemoveItems and InsertItem above each raise their own ItemListChanged.
				groupItem.AddItem(selection[i]);
			}
			return groupItem;
		}

		/// <summary>
		/// Membership is tested with the visible IndexOf, so a selection of only deleted items
		/// returns -1. The selected items are removed from the page, but unlike the other overload
		/// they are not added to groupItem here. Returns InsertItem's raw index for the supplied
		/// group.
		/// </summary>
		public int GroupItems(ref Collection<Item> groupItems, ref GroupItem groupItem)
		{
			bool found = false;
			int count;

			count = groupItems.Count;
			// test whether items are indeed members of this page
			for (int i = 0 ; i < count ; ++i)
			{
				if (IndexOf(groupItems[i]) >= 0)
				{
					found = true;
				}
			}
			if (! found)
			{
				// none of the items to be grouped were in the collection,
				// thus we pretend nothing was done.
				return -1;
			}

			int referenceIndex = -1;
			Collection<Item> selection = new Collection<Item>();

			// get the items in this group..
			count = items.Count;
			for (int i = 0; i < count; ++i)
			{
				if (groupItems.Contains(items[i]))
				{
					selection.Add(items[i]);
					referenceIndex = i;
				}
			}
			int removedItemsBefore = items.Count - referenceIndex;
			// remove the items from the Page
			RemoveItems(selection);
			// and insert the Groupitem at the appropriate position
			int newGroupitemIndex = items.Count - (removedItemsBefore - 1);
			// a negative result means the insertion has failed
			return InsertItem(newGroupitemIndex, groupItem);
		}

		/// <summary>
		/// The group is removed and its children are inserted at index, index+1 and so on, taking
		/// the group's old place in their own order. Example: a group at raw 2 with X, Y puts X at
		/// 2 and Y at 3. Each insert sets Parent to this page and raises its own event.
		/// </summary>
		public Collection<Item> UnGroup(GroupItem groupItem)
		{
			int index = items.IndexOf(groupItem);
			if (index < 0)
			{
				Debug.Assert(false); // should *never* happen
				return null;
			}
			this.RemoveItem(groupItem);

			Collection<Item> ungroupItems = new Collection<Item>();
			int count = groupItem.ItemCount;
			Item item = null;
			for (int i = 0; i < count; ++i)
			{
				item = groupItem.GetItem(i);
				InsertItem(index + i, item);
				ungroupItems.Add(item);
			}
			return ungroupItems;
		}

		/// <summary>
		/// Switches initialisationFinished on for good before raising, so events work from then on
		/// even if they were muted before.
		/// </summary>
		public virtual void Notify(ItemListChangeEventArgs args) //from sender to receiver
		{
			initialisationFinished = true;
			OnItemListChanged(this, args);
		}

		public virtual void Notify(PageAttributeChangeEventArgs args) //from sender to receiver
		{
			initialisationFinished = true;
			OnPageAttributeChanged(this, args);
		}

		public virtual void Notify(MultipleItemAttributeChangeEventArgs args) //from sender to receiver
		{
			initialisationFinished = true;
			OnMultipleItemAttributeChanged(this, args);
		}

		public virtual void Notify(MultipleButtonAttributeChangeEventArgs args) //from sender to receiver
		{
			initialisationFinished = true;
			OnMultipleButtonAttributeChanged(this, args);
		}

		public virtual void Notify(MultiplePanelAttributeChangeEventArgs args) //from sender to receiver
		{
			initialisationFinished = true;
			OnMultiplePanelAttributeChanged(this, args);
		}

		/// <summary>
		/// The table maps each original element to its copy. After the whole tree is copied,
		/// SubstituteLinks on the copy can redirect references that point inside the copied tree.
		/// </summary>
		public override Element CreateCopy(DataManager usedatamanager)
		{
			Dictionary<Element,Element>
				substitutiontable = new Dictionary<Element,Element>();

			Element result = CreateCopy(usedatamanager, substitutiontable);

			if (substitutiontable.Count > 0)
				result.SubstituteLinks(substitutiontable);

			return result;
		}

		public override Element CreateCopy(DataManager usedatamanager,
			Dictionary<Element,Element> substitutiontable)
		{
			if (usedatamanager == null || substitutiontable == null)
				return null;

			Page
				result = usedatamanager.CreatePage();
			// The page is registered before its items are copied, so items that refer to it can
			// map to the copy. Dictionary.Add throws if this page is already in the table.
			substitutiontable.Add(this, result);
			// The copy goes through the public setters, so its NoName state is updated and events
			// fire under the copy's own initialisationFinished.
			result.Name							= name;
			result.Type							= type;
			result.Hidden						= hidden;
			result.Locked						= locked;
			result.ProntoScript					= prontoScript;
			result.ProntoScriptName				= prontoScriptName;
			result.ProntoScriptRepeatInterval	= prontoScriptRepeatInterval;
			Item copiedItem = null;
			for (int i = 0; i < items.Count; i++)
			{
				copiedItem = items[i];
				// Deleted items are not copied.
				if (copiedItem != null && !copiedItem.Deleted)
				{
					result.AddItem(copiedItem.CreateCopy(usedatamanager, substitutiontable) as Item);
				}
			}
			return result;
		}

		/// <summary>
		/// Delegates to every item, deleted ones included.
		/// </summary>
		public override void SubstituteLinks(Dictionary<Element,Element> substitutiontable)
		{
			for (int i = 0; i < items.Count; i++)
				items[i].SubstituteLinks(substitutiontable);
		}

		public override void ClearExternalLinks()
		{
			for (int i = 0; i < items.Count; ++i)
			{
				items[i].ClearExternalLinks();
			}
		}

		public override bool IsDragAllowed()
		{
			if (Type == PageType.System)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Only a Normal page may be dropped, and only onto a Home or Normal page. A null element
		/// or any other element type is refused.
		/// </summary>
		public override bool IsDropAllowed(Element draggedElement)
		{
			if (draggedElement == null)
			{
				return false;
			}
			if (draggedElement.ElementType == ElementType.Page)
			{
				Page page = draggedElement as Page;
				if (page == null || page.Type != PageType.Normal)
				{
					return false;
				}
				if (Type == PageType.Home || Type == PageType.Normal)
				{
					return true;
				}
			}
			return false;
		}

		public override DragOperation DragOperation
		{
			get
			{
				return dragOperation;
			}
		}

		public override System.Windows.Forms.Cursor DragCursor
		{
			get
			{
				return dragCursor;
			}
			set
			{
				dragCursor = value;
			}
		}

		public override string DragDescription
		{
			get
			{
				return dragDescription;
			}
		}

		/// <summary>
		/// A page that is not Normal, or has no Activity parent, can only be jumped to (left drag)
		/// or replaced (Alt). A Normal page inside an activity can also be copied (Ctrl) or moved
		/// (plain left drag). Modifiers are compared exactly, so Ctrl+Shift falls through to move
		/// or jump. With the left button up, the fields keep their previous values.
		/// </summary>
		public override void SetKeyState()
		{
			Activity activity = Parent as Activity;
			if (Type != PageType.Normal || activity == null)
			{
				if (Control.MouseButtons == MouseButtons.Left &&
					Control.ModifierKeys == Keys.Alt)
				{
					dragOperation = DragOperation.PageReplace;
					dragCursor = MainForm.ReplaceJumpsCursor;
					dragDescription = Program.RM.GetString("PageReplace");
				}
				else if (Control.MouseButtons == MouseButtons.Left)
				{
					dragOperation = DragOperation.PageJump;
					dragCursor = MainForm.JumpsCursor;
					dragDescription = Program.RM.GetString("PageJump");
				}
			}
			else
			{
				if (Control.MouseButtons == MouseButtons.Left &&
					Control.ModifierKeys == Keys.Control)
				{
					dragOperation = DragOperation.PageCopy;
					dragCursor = MainForm.CopyCursor;
					dragDescription = Program.RM.GetString("PageCopy");
				}
				else if (Control.MouseButtons == MouseButtons.Left &&
					Control.ModifierKeys == Keys.Alt)
				{
					dragOperation = DragOperation.PageReplace;
					dragCursor = MainForm.ReplaceJumpsCursor;
					dragDescription = Program.RM.GetString("PageReplace");
				}
				else if (Control.MouseButtons == MouseButtons.Left)
				{
					dragOperation = DragOperation.PageMove;
					dragCursor = MainForm.MoveCursor;
					dragDescription = Program.RM.GetString("PageMove");
				}
			}
		}

		/// <summary>
		/// Cut needs a Normal, unlocked page in an activity that keeps at least one other page.
		/// </summary>
		public override bool IsCutAllowed()
		{
			if (Type != PageType.Normal)
			{
				return false;
			}
			Activity activity = Parent as Activity;
			if (activity == null || activity.PageCount <= 1)
			{
				return false;
			}
			if (Locked)
			{
				return false;
			}
			return true;
		}

		public override bool IsCopyAllowed()
		{
			if (Type != PageType.Normal)
			{
				return false;
			}
			return true;
		}

		public override bool IsPasteAllowed(
			ClipboardContentType contentType)
		{
			switch (contentType)
			{
				case ClipboardContentType.Activity:
					return true;
				case ClipboardContentType.LutronLightingControlActivity:
				case ClipboardContentType.EscientServerActivity:
				case ClipboardContentType.IMergeServerActivity:
				case ClipboardContentType.WindowsMediaCenterActivity:
					// Special activity kinds depend on the device specs for the data manager's
					// Pronto type.
					return DeviceSpecManager.GetDeviceSpecs(DataManager.ProntoType).SupportsSpecialActivities;
				case ClipboardContentType.Page:
					if (Type == PageType.Normal || Type == PageType.Home)
					{
						return true;
					}
					break;
			}
			return false;
		}

		public override bool IsDeleteAllowed()
		{
			Activity activity = Parent as Activity;
			if (activity == null || activity.PageCount <= 1)
			{
				return false;
			}
			if (Locked)
			{
				return false;
			}
			// A non-overlay page is kept while the activity has just two pages and reports an
			// overlay page.
			if (Type != PageType.Overlay && activity.PageCount == 2 && activity.HasOverlayPage)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// A Normal page cannot move up from the top, nor above a Home page directly in front of
		/// it.
		/// </summary>
		public override bool IsMoveUpAllowed()
		{
			if (Type != PageType.Normal)
			{
				return false;
			}
			Activity activity = Parent as Activity;
			if (activity == null || activity.PageCount <= 1)
			{
				return false;
			}
			int index = activity.IndexOf(this);
			if (index == 0)
			{
				return false;
			}
			Collection<Page> pages = activity.GetPages();
			if (pages == null)
			{
				return false;
			}
			Page page = pages[index - 1];
			if (page == null || page.Type == PageType.Home)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Allowed for a Normal page that is not the last page of its activity.
		/// </summary>
		public override bool IsMoveDownAllowed()
		{
			if (Type != PageType.Normal)
			{
				return false;
			}
			Activity activity = Parent as Activity;
			if (activity == null || activity.PageCount <= 1)
			{
				return false;
			}
			int index = activity.IndexOf(this);
			if (index >= activity.PageCount - 1)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the first visible system item of the given type, or null when there is none.
		/// </summary>
		public SystemItem IsSystemItemPresent(SystemItemType systemItemType)
		{
			SystemItem result = null;
			Item item = null;
			for (int i = 0; i < items.Count; ++i)
			{
				item = items[i];
				if ((item != null) && !(item.Deleted) &&
					(item.ItemType == ItemType.SystemItem) &&
					((item as SystemItem).Type == systemItemType))
				{
					result = item as SystemItem;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Propagates only when the OR actually adds a bit. Setting NoName when it is already set
		/// does nothing.
		/// </summary>
		private void SetState(PageStateFlags more)
		{
			PageStateFlags originalState = pageState;
			originalState |= more;
			if (pageState != originalState)
			{
				pageState = originalState;
				PropagateState(new ElementEventArgs(
					ElementEventArgs.ChangeFlags.Valid, (Element)this));
			}
		}

		/// <summary>
		/// Same as SetState, but clears bits; it propagates only on a real change.
		/// </summary>
		private void ResetState(PageStateFlags less)
		{
			PageStateFlags originalState = pageState;
			originalState &= ~less;
			if (pageState != originalState)
			{
				pageState = originalState;
				PropagateState(new ElementEventArgs(
					ElementEventArgs.ChangeFlags.Valid, (Element)this));
			}
		}

		/// <summary>
		/// Order: links, then every item (deleted ones included) through ParentStateChanged, then
		/// the page's own state event.
		/// </summary>
		protected override void PropagateState(ElementEventArgs e)
		{
			if (links != null)
			{
				for (int i = 0; i < links.Count; ++i)
				{
					links[i].OnTargetValidityChange(e);
				}
			}
			if (items != null)
			{
				for (int i = 0; i < items.Count; ++i)
				{
					items[i].ParentStateChanged(e);
				}
			}
			OnElementStateChanged(this, e);
		}

		/// <summary>
		/// Recomputes the page flags from scratch instead of adjusting them. A flag change adds
		/// Valid to the base result, and any change, including one found by the base check, is
		/// propagated once.
		/// </summary>
		protected override ElementEventArgs CheckAndSetState()
		{
			ElementEventArgs result = base.CheckAndSetState();
			PageStateFlags newState = PageStateFlags.None;

			// check conditions
			if (string.IsNullOrEmpty(Name))
			{
				newState |= PageStateFlags.NoName;
			}

			if (pageState != newState)
			{
				pageState = newState;
				result.WhatChanged |= ElementEventArgs.ChangeFlags.Valid;
			}
			if (result.WhatChanged != ElementEventArgs.ChangeFlags.None)
			{
				PropagateState(result);
			}
			return result;
		}

		protected bool NoName
		{
			get
			{
				return (pageState & PageStateFlags.NoName) == PageStateFlags.NoName;
			}
		}
	}
	#endregion class Page
}
