/*
 * Models a group of editor items that are moved, resized, copied and validated as one unit. The
 * group keeps a private list of child items that includes deleted ones, and most public queries
 * filter out children whose Deleted flag is set. Moving or resizing the group pushes the change
 * down to every child, and adding a child recomputes the group's bounding box from the children's
 * boxes. A NoItems state flag tracks whether the list is empty and feeds Valid and ValidityReason.
 * List changes are reported through GroupItemListChanged, which stays silent until Notify has run
 * once.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
    public class GroupItem : Item, CFInterfaces.ICfGroupItem
    {
        /// <summary>
        /// Raised with the undeleted index of an added or removed child, except from RemoveAll,
        /// which reports raw list positions.
        /// </summary>
        public event EventHandler<GroupItemListChangeEventArgs> GroupItemListChanged;
        protected virtual void OnGroupItemListChanged(object sender, GroupItemListChangeEventArgs e)
        {
            // Events are held back until the inherited ItemListHasBeenLoadedAtLeastOnce flag is
            // set, which Notify does, so changes made while the list is first being built raise
            // nothing.
            if (ItemListHasBeenLoadedAtLeastOnce && GroupItemListChanged != null)
            {
                GroupItemListChanged(sender, e);
            }
        }

        #region Construction and disposal

        public GroupItem(DataManager dataManager,uint id)
            : base(dataManager,id)
        {
            // The list starts empty while groupitemstate starts as NoItems, so a new group reads
            // as invalid until a child is added.
            items = new Collection<Item>();
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                try
                {
                    if (disposing)
                    {
                        // Children are disposed from the end so that RemoveAt never shifts the
                        // indices still to be visited.
                        int deepSize = items.Count;
                        for (int i = deepSize - 1; i >= 0; i--)
                        {
                            items[i].Dispose();
                            items[i] = null;
                            items.RemoveAt(i);
                        }
                    }
                }
                finally
                {
                    // This runs in finally so that the base element is disposed and the disposed
                    // flag is set even if a child's Dispose throws.
                    base.Dispose(disposing);
                    disposed = true;
                }
            }
        }

        #endregion Construction and disposal

        /// <summary>
        /// Builds a new collection, typed for the interface, that holds only the undeleted children
        /// and skips null entries.
        /// </summary>
        public void GetItems(out Collection<CFInterfaces.ICfItem> cfItems)
        {
            cfItems = new Collection<CFInterfaces.ICfItem>();
            Item item = null;
            for (int i = 0; i < items.Count; i++)
            {
                item = items[i];
                if(item != null && !item.Deleted)
                {
                    cfItems.Add(items[i]);
                }
            }
        }

        /// <summary>
        /// Unlike the Item overload, this appends directly, with no duplicate check, parent
        /// assignment, state change, event or bounds update.
        /// </summary>
        public void AddItem(CFInterfaces.ICfItem item)
        {
            if (item != null)
            {
                items.Add(item as Item);
            }
        }
        
        #region Access to element attributes

        public override Element Parent
        {
            get
            {
                return parent;
            }
            set
            {
                // Children receive the group's own parent rather than the group itself, matching
                // ResolveAfterLoad and AddItem.
                if (parent == value) return;
                parent = value;
                for (int i = 0; i < items.Count; i++)
                {
                    items[i].Parent = parent;
                }
                // A null parent marks the group Removed, and attaching it to any parent clears
                // that flag.
                if (parent == null)
                {
                    this.SetState(ElementStateFlags.Removed);
                }
                else
                {
                    this.ResetState(ElementStateFlags.Removed);
                }
            }
        }

        #region Key and Item State, Resolving, etc

        public override void ResolveAfterLoad()
        {
            for (int i = 0; i < items.Count; i++)
            {
                // Children are resolved first and given the group's parent, so their positions and
                // sizes are final before RecomputeBounds derives the group's box from them.
                items[i].Parent = Parent;
                items[i].ResolveAfterLoad();
            }
            RecomputeBounds();
            base.ResolveAfterLoad();
        }

        public override void ResolveBeforeSave()
        {
            // Children are prepared for saving before the group's own base step runs.
            for (int i = 0; i < items.Count; i++)
            {
                items[i].ResolveBeforeSave();
            }
            base.ResolveBeforeSave();
        }

        public override ElementType ElementType
        {
            get
            {
                return ElementType.GroupItem;
            }
        }

        public override string ValidityReason
        {
            get
            {
                // A reason from the base level takes priority over the group's NoItems warning,
                // and an empty string means there is nothing to report.
                if (!base.Valid)
                    return base.ValidityReason;

                if (NoItems)
                {
                    return GetValidityReason(GroupItemStateFlags.NoItems);
                }
                return "";
            }
        }

        protected string GetValidityReason(GroupItemStateFlags reason)
        {
            switch (reason)
            {
                case GroupItemStateFlags.NoItems:
                    // The warning text comes from the program's resource strings, and any other
                    // flag value yields an empty string.
                    return Program.RM.GetString("Warning_Group_NoItems");

                default:
                    return "";
            }
        }

        public override bool Valid
        {
            get
            {
                if (!base.Valid)
                    return false;

                // NoItems is the only defined group flag, so this is false exactly when the base
                // is invalid or the group is marked empty.
                return (this.groupitemstate == GroupItemStateFlags.None);
            }
        }

        #endregion

        #endregion Access to element attributes

        #region Item attributes\behavior

        public override ItemType ItemType
        {
            get
            {
                return ItemType.Group;
            }
        }

        private void RecomputeBounds()
        {
            int deepSize = items.Count;
            // With no children, the stored position and dimension are left as they were.
            if (deepSize <= 0)
                return;
            // The first child seeds both the top-left corner and the union rectangle, and each
            // later child lowers the corner and widens the union. Example: children at (10,10)
            // with size 20x20 and at (5,30) with size 10x10 give position (5,10) and a union
            // spanning x 5..30 and y 10..40, so dimension becomes 25x30.
            position = items[0].Position;
            dimension = items[0].Dimension;
            Rectangle bounds = new Rectangle(position, dimension);
            Point ipoint;
            Size isize;
            for (int i = 1; i < items.Count; i++)
            {
                ipoint = items[i].Position;
                if (ipoint.X < position.X)
                {
                    position.X = ipoint.X;
                }
                if (ipoint.Y < position.Y)
                {
                    position.Y = ipoint.Y;
                }
                isize = items[i].Dimension;
                bounds = Rectangle.Union(bounds, new Rectangle(ipoint, isize));
            }
            dimension = bounds.Size;
        }

        //changes positions of all items in the group
        public override Point Position
        {
            //returns group's top left, lowest, leftmost position
            get
            {
                return position;
            }

            set
            {
                // Setting the current position returns early, so no child moves and no event is
                // raised.
                if (position == value)
                    return;
                // The offset between the new and old corner is applied to every child. Example:
                // moving from (10,20) to (15,18) gives a distance of (5,-2), so a child at (30,40)
                // goes to (35,38). A child that is itself a group passes the move on to its own
                // children.
                Size distance = (Size)value - (Size)position;
                position = value;
                //move all childs, broadcast 
                int i = 0;
                Point newpoint;
                for (i = 0; i < items.Count; i++)
                {
                    newpoint = items[i].Position + distance;
                    items[i].Position = newpoint;
                }
                // A single Position change is raised through the inherited OnItemAttributeChanged,
                // after all children have moved.
                ItemAttributeChangeEventArgs args = new ItemAttributeChangeEventArgs(ItemAttributeChangeEventArgs.ChangeFlags.Position);
                OnItemAttributeChanged(this, args);
            }
        }

        //changes dimensions of all items in the group
        public override Size Dimension
        {
            get
            {
                return dimension;
            }

            set
            {
                if (dimension == value)
                    return;
                //get items, new dimensions
                float rwidth, rheight;
                // The scale factors are ratios of the new size to the old one, and they are
                // computed before dimension is overwritten because the old size is the divisor.
                rwidth = ((float)value.Width) / ((float)dimension.Width);
                rheight = ((float)value.Height) / ((float)dimension.Height);

                dimension = value;
                for (int i = 0; i < items.Count; i++)
                {
                    Size newSize = items[i].Dimension;
                    // Child sizes are scaled and rounded up, while each child's offset from the
                    // group corner is scaled and truncated. Example: growing from 100x50 to 200x50
                    // gives rwidth 2 and rheight 1, so a child 25 wide at X 30 in a group at X 10
                    // becomes 50 wide at X 10 + 2*20 = 50.
                    newSize.Width = (int)System.Math.Ceiling((newSize.Width * rwidth));
                    newSize.Height = (int)System.Math.Ceiling((newSize.Height * rheight));
                    items[i].Dimension = newSize;

                    Point newPoint = items[i].Position;
                    newPoint.X = position.X + (int)(rwidth * (newPoint.X - position.X));
                    newPoint.Y = position.Y + (int)(rheight * (newPoint.Y - position.Y));
                    items[i].Position = newPoint;
                }
                ItemAttributeChangeEventArgs args = new ItemAttributeChangeEventArgs(ItemAttributeChangeEventArgs.ChangeFlags.Dimension);
                OnItemAttributeChanged(this, args);
            }
        }

        private Label Label
        {
            set
            {
                //do nothing here
            }
        }

        /// <summary>
        /// Chooses the drag mode from the live mouse and keyboard state. Left button with Ctrl
        /// alone selects a group copy, and left button otherwise selects a group move. Ctrl
        /// combined with another modifier fails the exact ModifierKeys test and falls through to
        /// move. With the left button up, the previous drag fields are left unchanged.
        /// </summary>
        public override void SetKeyState()
        {
            if (Control.MouseButtons == MouseButtons.Left && Control.ModifierKeys == Keys.Control)
            {
                dragOperation = DragOperation.GroupCopy;
                dragCursor = MainForm.CopyCursor;
                dragDescription = Program.RM.GetString("GroupCopy");
                return;
            }
            if (Control.MouseButtons == MouseButtons.Left)
            {
                dragOperation = DragOperation.GroupMove;
                dragCursor = MainForm.MoveCursor;
                dragDescription = Program.RM.GetString("GroupMove");
                return;
            }
        }

        #endregion Item attributes / behavior

        /// <summary>
        /// Return all undeleted items in the groupitem
        /// </summary>
        virtual public Collection<Item> GetItems()
        {
            // Null and deleted children are filtered out, and the returned collection is new, so
            // changing it does not change the group.
            Collection<Item> c = new Collection<Item>();
            Item item = null;
            for (int i = 0; i < items.Count; i++)
            {
                item = items[i];
                if (item != null && !item.Deleted)
                {
                    c.Add(item);
                }
            }
            return c;
        }

        /// <summary>
        /// Return the number of items in the groupitem
        /// </summary>
        virtual public int ItemCount
        {
            get 
            { 
                Item item = null;
                int count = 0;
                // Counts the same children that GetItems returns, without building a collection.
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
        /// Returns the index of item in the group (undeleted items),
        /// if not found or item is deleted, return -1
        /// </summary>
        virtual public int IndexOf(Item item)
        {
            if (item == null || item.Deleted)
                return -1;

            // The raw position is lowered by the number of deleted children before it. Example:
            // for [A deleted, B, C deleted, D], D has raw index 3 with two deleted children before
            // it, so the result is 1, its place in GetItems. A child not in the list gives -1
            // because the loop never runs.
            int index = items.IndexOf(item);
            int deletedindex = 0;
            for (int i = 0; i < index; i++)
            {
                if (items[i].Deleted)
                {
                    deletedindex++;
                }
            }
            return index - deletedindex;
        }

        /// <summary>
        /// Return an collection of all items in the group (deleted or not)
        /// </summary>
        public Collection<Item> GetItemsIncludingDeleted()
        {
            // Keeps deleted children but still drops null entries.
            Collection<Item> c = new Collection<Item>();
            Item item = null;
            for (int i = 0; i < items.Count; i++)
            {
                item = items[i];
                if (item != null)
                {
                    c.Add(item);
                }
            }
            return c;
        }

        public int AddItem(Item item)
        {
            if (item == null)
            {
                return -1;
            }

            // Adding a child that is already in the list returns its existing raw index and raises
            // no event.
            int index = items.IndexOf(item);
            if (index >= 0)
            {
                return index;
            }
            items.Add(item);
            item.Parent = Parent;
            // Any addition clears NoItems, even when the added child is marked deleted.
            ResetState(GroupItemStateFlags.NoItems);
            if (ItemListHasBeenLoadedAtLeastOnce && GroupItemListChanged != null)
            {
                int[] indices = new int[1];
                Item[] itms = new Item[1];
                indices[0] = this.IndexOf(item);  //note that IndexOf returns undeleted items index
                itms[0] = item;
                GroupItemListChangeEventArgs args = new GroupItemListChangeEventArgs(ParentEventArgs<Item>.ChangeFlags.Added, 1, indices, itms);
                OnGroupItemListChanged(this, args);
            }
            // Bounds are recomputed after the event, so handlers still see the group's box from
            // before the addition.
            RecomputeBounds();
            // Returns the raw index in the full list, while the event carried the undeleted index,
            // and the two differ when deleted children come earlier.
            return items.IndexOf(item);
        }

        public int RemoveItem(Item item)
        {
            if (item == null)
            {
                return -1;
            }

            // A child that is not in the list returns -1 with no state change and no event.
            int index = items.IndexOf(item);
            if (index < 0)
            {
                return index;
            }

            // The undeleted index must be taken before removal, because IndexOf on a child that is
            // no longer in the list gives -1.
            int undeletedindex = IndexOf(item);
            items.Remove(item);
            // NoItems follows the raw count, so a group whose remaining children are all deleted
            // is not marked empty.
            if (items.Count <= 0)
            {
                 SetState(GroupItemStateFlags.NoItems);
            }
            else
            {
                 ResetState(GroupItemStateFlags.NoItems);
            }
            if (ItemListHasBeenLoadedAtLeastOnce && GroupItemListChanged != null)
            {
                int[] indices = new int[1];
                Item[] itms = new Item[1];
                indices[0] = undeletedindex;
                itms[0] = item;
                GroupItemListChangeEventArgs args = new GroupItemListChangeEventArgs(ParentEventArgs<Item>.ChangeFlags.Removed, 1, indices, itms);
                OnGroupItemListChanged(this, args);
            }

            // Returns the raw index the child had before removal.
            return index;
        }

        public void RemoveAll()
        {
            // The event data is captured before Clear so handlers receive the removed children.
            // The indices here are raw positions 0..count-1, deleted children included, and the
            // children are not disposed.
            int count = items.Count;
            if (ItemListHasBeenLoadedAtLeastOnce && GroupItemListChanged != null)
            {
                int[] indices = new int[count];
                Item[] itms = new Item[count];
                for (int i = 0; i < count; i++)
                {
                    indices[i] = i;
                    itms[i] = items[i];
                }
                GroupItemListChangeEventArgs args = new GroupItemListChangeEventArgs(ParentEventArgs<Item>.ChangeFlags.Removed, count, indices, itms);
                OnGroupItemListChanged(this, args);
            }
            items.Clear();
            // Set unconditionally, but SetState propagates only if the group was not already
            // marked empty.
            SetState(GroupItemStateFlags.NoItems);
        }

        public bool ContainsItem(Item item)
        {
            // Checks the full list, so a deleted child still counts as contained.
            return items.Contains(item);
        }

        public Item GetItem(int i)
        {
            // i is a raw position that includes deleted children, unlike the index from IndexOf,
            // and out-of-range values return null instead of throwing.
            if (i < 0 || i >= items.Count)
            {
                return null;
            }
            return items[i];
        }

        public virtual void Notify(GroupItemListChangeEventArgs args)
        {
            // Turns on event delivery for this group and forwards the supplied args, so every
            // later list change is reported.
            ItemListHasBeenLoadedAtLeastOnce = true;
            OnGroupItemListChanged(this, args);
        }

        #region Copy and Paste
        public override Element CreateCopy(DataManager usedatamanager)
        {
            return CreateCopy(usedatamanager,null);
        }

        public override Element CreateCopy(DataManager usedatamanager, System.Collections.Generic.Dictionary<Element, Element> substitutiontable)
        {
            // Without a data manager, no copy is made.
            if (usedatamanager == null)
            {
                return null;
            }
            // Only undeleted children are copied, each through its own CreateCopy with the same
            // substitution table. Each copy goes through the Item overload of AddItem, so the new
            // group's NoItems flag and bounds are updated per child.
            GroupItem copy = (GroupItem)usedatamanager.CreateGroupItem();
            Item item = null;
            for (int i = 0; i < items.Count; i++)
            {
                item = items[i];
                if (item != null && !item.Deleted)
                {
                    copy.AddItem(item.CreateCopy(usedatamanager, substitutiontable) as Item);
                }
            }
            return copy;
        }

        public override void SubstituteLinks(System.Collections.Generic.Dictionary<Element, Element> substitutiontable)
        {
            // Visits every child, deleted ones included, as ClearExternalLinks below also does.
            for (int i = 0; i < items.Count; i++)
            {
                items[i].SubstituteLinks(substitutiontable);
            }
        }

        public override void ClearExternalLinks()
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].ClearExternalLinks();
            }
        }
        #endregion Copy and Paste

        #region State Management

        /// <summary>
        /// Group-specific state bits, kept apart from the base element state.
        /// </summary>
        [Flags()]
        protected enum GroupItemStateFlags : short
        {
            None = (short)(0),
            NoItems = (short)(1 << 0),
        }

        Collection<Item> items;
        /// <summary>
        /// Starts as NoItems to match the empty list, and is kept in step by AddItem, RemoveItem,
        /// RemoveAll and CheckAndSetState.
        /// </summary>
        GroupItemStateFlags groupitemstate = GroupItemStateFlags.NoItems;

        private void SetState(GroupItemStateFlags more)
        {
            // ORs the bits in and propagates a State change only if the value actually changed, so
            // repeated calls are silent.
            GroupItemStateFlags newstate = groupitemstate;
            newstate |= (GroupItemStateFlags)(short)(more);
            if (groupitemstate != newstate)
            {
                groupitemstate = newstate;
                this.PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.State, this));
            }
        }

        private void ResetState(GroupItemStateFlags less)
        {
            GroupItemStateFlags newstate = groupitemstate;
            // Clears the given bits by ANDing with their complement, and as in SetState, it
            // propagates only on a real change.
            newstate &= (GroupItemStateFlags)(short)~(short)(less);
            if (groupitemstate != newstate)
            {
                groupitemstate = newstate;
                this.PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.State, this));
            }
        }

        protected override ElementEventArgs CheckAndSetState()
        {
            // Recomputes the group flags from the raw list size and merges any change into the
            // base's args, so one PropagateState call covers both base and group changes.
            ElementEventArgs args = base.CheckAndSetState();

            GroupItemStateFlags newstate = GroupItemStateFlags.None;
            if (items.Count <= 0)
                newstate |= GroupItemStateFlags.NoItems;
                
            if (groupitemstate != newstate)
            {
                groupitemstate = newstate;
                args.WhatChanged |= ElementEventArgs.ChangeFlags.State;
            }

            if (args.WhatChanged != ElementEventArgs.ChangeFlags.NoChange)
            {
                this.PropagateState(args);
            }
            return args;
        }

        protected bool NoItems
        {
            get
            {
                // True when the NoItems bit is set, whatever other bits are present.
                return ((short)(groupitemstate & GroupItemStateFlags.NoItems) == (short)(GroupItemStateFlags.NoItems));
            }
        }

        #endregion State Management
    }

    /// <summary>
    /// Describes the change made.
    /// </summary>
    public class GroupItemListChangeEventArgs : ParentEventArgs<Item>
    {
        public GroupItemListChangeEventArgs(ChangeFlags changes) :
            base(changes)
        {
        }

        /// <summary>
        /// Count, indices and items are passed on as given, and the group's callers fill indices
        /// and items in matching order.
        /// </summary>
        public GroupItemListChangeEventArgs(ChangeFlags changes, int count, int[] indices, Item[] items) :
            base(changes, count, indices, items)
        {
        }
    }
}
