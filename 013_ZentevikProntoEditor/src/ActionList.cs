namespace Zentevik.Pronto.Editor
{
	using System.Collections.ObjectModel;
	using System.Collections.Generic;

	using Zentevik.Pronto.Editor.CFInterfaces;

	/// <summary>A collection of Actions.</summary>
	public class ActionList : Element, ICfActionList
	{
		#region defines

		/// <summary>Delegate for ActionListChanged event.</summary>
		public event System.EventHandler<ActionListChangeEventArgs> ActionListChanged;

		/// <summary>Parameters in list.</summary>
		private Collection<Action> actions;

		/// <summary>Indicates whether to initiate events.</summary>
		private bool initiateEvents;

		#endregion

		#region constructor

		/// <summary>Constructor</summary>
		/// <param name="dataManager">Datamanager to use for data allocation.</param>
		/// <param name="id">element id</param>
		public ActionList(DataManager dataManager, uint id) : base(dataManager, id)
		{
			// The list holds every action, including soft-deleted ones. Public indices come in two
			// forms: a raw index into this list, and a visible index that skips deleted entries.
			this.actions = new System.Collections.ObjectModel.Collection<Action>();
		}

		#endregion

		#region disposer

		/// <summary>Isolate the objects and make them ready for destruction.</summary>
		/// <param name="disposing">Determines whether managed resources should be disposed.</param> 
		protected override void Dispose(bool disposing)
		{
			// Repeated Dispose calls do nothing after the first one.
			if (!this.disposed)
			{
				try
				{
					if (disposing)
					{
						// dispose managed resources
						for (int i = (this.actions.Count - 1); i >= 0; i--)
						{
							// Actions are disposed from the end backwards, so RemoveAt never
							// shifts an entry that has not been visited yet.
							this.actions[i].Dispose(); // inside loop to ensure disposal even if operation fails
							this.actions[i] = null;
							this.actions.RemoveAt(i);
						}
					}
				}
				finally
				{
					// release unmanaged resources.
					base.Dispose(disposing);
					// The finally block marks the list disposed even when disposing an action
					// throws.
					this.disposed = true;
				}
			}
		}

		#endregion

		#region remote customization

		/// <summary>Returns all actions.</summary>
		/// <param name="cfActions">List of actions.</param>
		public void GetActions(out Collection<ICfAction> cfActions)
		{
			// Interface version of GetActions: a new collection holding only actions that are not
			// deleted, in list order.
			cfActions = new System.Collections.ObjectModel.Collection<ICfAction>();

			Action thisAction = null;
			for (int i = 0; i < actions.Count; i++)
			{
				thisAction = actions[i];
				if ((thisAction != null) && !thisAction.Deleted)
				{
					cfActions.Add(thisAction);
				}
			}
		}

		/// <summary>Add a new action.</summary>
		/// <param name="action">Action to add.</param>
		public void AddAction(ICfAction action)
		{
			// The cast throws InvalidCastException for any ICfAction that is not an Action. Unlike
			// AddAction(Action), this overload sets no Parent, does no duplicate check and raises
			// no event.
			actions.Add((Action) action);
		}

		#endregion

		#region base callbacks

		/// <summary>Sets all dependant parameters after a load has taken place</summary>
		public override void ResolveAfterLoad()
		{
			// reset parents
			for (int i = 0; i < this.actions.Count; i++)
			{
				// Loaded actions carry no back reference, so the parent is set before each child
				// resolves, in case it depends on its parent.
				this.actions[i].Parent = this;
				this.actions[i].ResolveAfterLoad();
			}

			base.ResolveAfterLoad();
		}

		/// <summary>Type as flag</summary>
		public override Zentevik.Pronto.Editor.ElementType ElementType { get { return ElementType.ActionList; } }

		/// <summary>Can take care of the state changes on a child</summary>
		/// <param name="changesOnChild">changes that have occured on child</param>
		public override void ChildStateChanged(ElementEventArgs changesOnChild)
		{
			// Changes reported by children that are not actions are ignored. A valid change on an
			// action is passed upward as a change to this list's contents.
			Action child = changesOnChild.Element as Action;
			if (child == null)
			{
				return;
			}

			if (changesOnChild.Valid)
			{
				OnElementStateChanged(this, new ElementEventArgs(ElementEventArgs.ChangeFlags.ContentsChanged, this));
			}
		}

		#endregion

		#region features

		/// <summary>Returns a collection of all contained actions (without deleted actions).</summary>
		/// <returns>All contained actions in a new collection.</returns>
		public Collection<Action> GetActions()
		{
			Collection<Action> newcollection = new Collection<Action>();

			Action thisAction = null;
			for (int i = 0; i < this.actions.Count; i++)
			{
				thisAction = this.actions[i];
				if ((thisAction != null) && !thisAction.Deleted)
				{
					newcollection.Add(thisAction);
				}
			}

			return newcollection;
		}

		/// <summary>Count of actions (without deleted actions).</summary>
		/// <returns>Amount of actions in list.</returns>
		public virtual int ActionCount
		{
			get
			{
				Action thisAction = null;
				int count = 0;
				for (int i = 0; i < this.actions.Count; i++)
				{
					thisAction = this.actions[i];
					if ((thisAction != null) && !thisAction.Deleted)
					{
						count++;
					}
				}

				return count;
			}
		}

		/// <summary>Get index of action (without deleted actions).</summary>
		/// <param name="action">Action to retrieve index of.</param>
		/// <returns>Index of action.</returns>
		public virtual int IndexOf(Action action)
		{
			// Converts a raw position into a visible one by subtracting the deleted entries in
			// front of it. Example: [A, B(deleted), C] gives IndexOf(C) = 2 - 1 = 1. Null and
			// deleted actions return -1.
			if ((action == null) || action.Deleted)
			{
				return -1;
			}

			// An action that is not in the list gives -1. The loop then does not run, so -1 is
			// returned.
			int index = this.actions.IndexOf(action);

			int deletedCount = 0;
			for (int i = 0; i < index; i++)
			{
				if (this.actions[i].Deleted)
				{
					deletedCount++;
				}
			}

			return index - deletedCount;
		}

		/// <summary>Get index of action (including deleted actions).</summary>
		/// <param name="action">Actions to retrieve index of.</param>
		/// <returns>Index of parameters.</returns>
		public virtual int IndexOfIncludingDeleted(Action action)
		{
			// Raw position, counting deleted entries; -1 if the action is absent.
			return this.actions.IndexOf(action);
		}

		/// <summary>Adds the number of deleted actions in front of the given index to that index.</summary>
		/// <param name="index">Index to convert.</param>
		/// <returns>Index including the deleted actions in front of it.</returns>
		public virtual int IndexOfIncludingDeleted(int index)
		{
			// Adds the deleted entries among the first index raw slots. Index must not exceed the
			// raw count, or the indexer throws.
			int deleteCount = 0;
			for (int i = 0; i < index; i++)
			{
				if (this.actions[i].Deleted)
				{
					deleteCount++;
				}
			}

			return index + deleteCount;
		}

		/// <summary>Retrieve all actions (including deleted ones).</summary>
		/// <returns>All contained actions in a new collection.</returns>
		public Collection<Action> GetActionsIncludingDeleted()
		{
			Collection<Action> newcollection = new Collection<Action>();

			Action thisAction;
			for (int i = 0; i < this.actions.Count; i++)
			{
				thisAction = this.actions[i];
				if (thisAction != null)
				{
					newcollection.Add(thisAction);
				}
			}

			return newcollection;
		}

		/// <summary>Adds a Action at the end of the list.</summary>
		/// <param name="action">action to add.</param>
		/// <returns>Index where action is located/added.</returns>
		public virtual int AddAction(Action action)
		{
			// Appends at the raw end, after any deleted entries.
			return InsertAction(this.actions.Count, action);
		}

		/// <summary>Inserts an Action at the desired index.</summary>
		/// <param name="index">index to insert action at.</param>
		/// <param name="action">Action to insert.</param>
		/// <returns>Index where command is located/added.</returns>
		public virtual int InsertAction(int index, Action action)
		{
			if (action == null)
			{
				return -1;
			}

			// An action is never held twice. If it is already present, its raw index is returned,
			// nothing changes and no event is raised.
			int foundIndex = this.actions.IndexOf(action);

			if (foundIndex >= 0)
			{
				return foundIndex;
			}

			// Out-of-range positions are clamped to [0, Count] instead of throwing. Example:
			// inserting at 9 into a list of 3 appends at 3.
			if (index < 0)
			{
				index = 0;
			}
			else if (index > this.actions.Count)
			{
				index = this.actions.Count;
			}

			this.actions.Insert(index, action);
			action.Parent = this;

			// The event reports the visible index, while the return value is the raw index. The
			// two differ when deleted entries come before the insert position.
			if (this.initiateEvents && (this.ActionListChanged != null))
			{
				int[] indices = new int[1];
				Action[] items = new Action[1];
				indices[0] = IndexOf(action);
				items[0] = action;
				ActionListChangeEventArgs args = new ActionListChangeEventArgs(ActionListChangeEventArgs.ChangeFlags.Added, 1, indices, items);
				OnActionListChanged(this, args);
			}

			return index;
		}

		/// <summary>Insert action collection at index.</summary>
		/// <param name="insertedIndices">Destination where action needs to be inserted.</param>
		/// <param name="insertActions">Actions to insert at destination, order must match with destination.</param>
		/// <returns>indicates index where actions are inserted.</returns>
		public virtual int[] InsertActions(int[] insertedIndices, Collection<Action> insertActions)
		{
			int[] returnindex = new int[insertActions.Count];

			// Events are suppressed while the single inserts run, so that listeners get one
			// combined Added event afterwards. The earlier flag is restored, not forced on.
			bool previousInitiateEvents = initiateEvents;
			this.initiateEvents = false;

			for (int i = 0; i < insertActions.Count; i++)
			{
				// insertedIndices is read at the same position as insertActions. It must have at
				// least as many entries, or an IndexOutOfRangeException is thrown.
				returnindex[i] = InsertAction(insertedIndices[i], insertActions[i]);
			}

			initiateEvents = previousInitiateEvents;

			if (this.initiateEvents && (this.ActionListChanged != null))
			{
				int[] indices = new int[insertActions.Count];
				Action[] items = new Action[insertActions.Count];
				int count = 0;
				for (int i = 0; i < insertActions.Count; i++)
				{
					if (returnindex[i] >= 0)
					{
						// Visible indices are read after all inserts, so they reflect the final
						// layout, not the moment each item went in.
						indices[i] = IndexOf(insertActions[i]);
						items[i] = insertActions[i];
						count++;
					}
				}

				ActionListChangeEventArgs args = new ActionListChangeEventArgs(ActionListChangeEventArgs.ChangeFlags.Added, count, indices, items);
				OnActionListChanged(this, args);
			}

			return returnindex;
		}

		/// <summary>Inserts an Action after the given positioning element.</summary>
		/// <param name="insertAction">Action to insert.</param>
		/// <param name="referenceAction">Action that is used to indicate where to insert action.</param>
		/// <returns>Index where action is located/added.</returns>
		public virtual int InsertActionAfter(Action insertAction, Action referenceAction)
		{
			if (insertAction == null)
			{
				return -1;
			}

			int foundIndex = this.actions.IndexOf(insertAction);

			if (foundIndex >= 0)
			{
				return foundIndex;
			}

			// A null reference inserts at the front. A reference that is not in the list returns
			// -1 and inserts nothing.
			if (referenceAction == null)
			{
				foundIndex = 0;
			}
			else
			{
				foundIndex = this.actions.IndexOf(referenceAction);
				if (foundIndex < 0)
				{
					return foundIndex;					
				}
				
				// The reference's raw index is used, so the new action goes directly after it,
				// even if deleted entries follow.
				foundIndex++;
			}

			return InsertAction(foundIndex, insertAction);
		}

		/// <summary>Insert action collection at index.</summary>
		/// <param name="insertActions">Actions to insert at destination, order must match with destination.</param>
		/// <param name="referenceAction">Reference command at which to insert the concatenated list.</param>
		/// <returns>indicates index where actions are inserted.</returns>
		public virtual int[] InsertActionsAfter(System.Collections.ObjectModel.Collection<Action> insertActions, Action referenceAction)
		{
			// Entries start at -1, so an early return leaves every slot marked as not inserted.
			int[] returnindex = new int[insertActions.Count];
			for (int i = 0; i < returnindex.Length; i++)
			{
				returnindex[i] = -1;
			}

			int commandindex = -1;

			if (referenceAction == null)
			{
				commandindex = 0;
			}
			else
			{
				commandindex = this.actions.IndexOf(referenceAction);
				if (commandindex < 0)
				{
					return returnindex;					
				}
				
				commandindex++;
			}

			bool previousInitiateEvents = initiateEvents;
			this.initiateEvents = false;

			for (int i = 0; i < insertActions.Count; i++)
			{
				returnindex[i] = InsertAction(commandindex, insertActions[i]);
				if (returnindex[i] >= 0)
				{
					// The position moves forward after each insert, so the batch keeps its given
					// order after the reference. Example: inserting X,Y after raw index 2 puts X
					// at 3 and Y at 4.
					commandindex++;
				}
			}

			this.initiateEvents = previousInitiateEvents;

			if (this.initiateEvents && (this.ActionListChanged != null))
			{
				int[] indices = new int[insertActions.Count];
				Action[] items = new Action[insertActions.Count];
				int count = 0;
				for (int i = 0; i < insertActions.Count; i++)
				{
					if (returnindex[i] >= 0)
					{
						indices[i] = IndexOf(insertActions[i]);
						items[i] = insertActions[i];
						count++;
					}
				}

				ActionListChangeEventArgs args = new ActionListChangeEventArgs(ActionListChangeEventArgs.ChangeFlags.Added, count, indices, items);
				OnActionListChanged(this, args);
			}

			return returnindex;
		}

		/// <summary>Removes an Action.</summary>
		/// <param name="action">action to remove from this Action.</param>
		/// <returns>index where action was located.</returns>
		public virtual int RemoveAction(Action action)
		{
			if (action == null)
			{
				return -1;
			}

			int foundIndex = this.actions.IndexOf(action);

			if (foundIndex < 0)
			{
				return foundIndex;
			}

			// The visible index is taken before removal, because afterwards the action is gone and
			// IndexOf would give -1.
			int index = IndexOf(action);
			this.actions.Remove(action);
			// Removal is a hard removal: the action leaves the list and loses its parent. Compare
			// DeleteAction, which only marks it deleted.
			action.Parent = null;

			if (this.initiateEvents && (this.ActionListChanged != null))
			{
				int[] indices = new int[1];
				Action[] deletedActions = new Action[1];
				indices[0] = index;
				deletedActions[0] = action;
				ActionListChangeEventArgs args = new ActionListChangeEventArgs(ActionListChangeEventArgs.ChangeFlags.Removed, 1, indices, deletedActions);
				OnActionListChanged(this, args);
			}

			return foundIndex;
		}

		/// <summary>Removes an actions from this ActionList.</summary>
		/// <returns>indicates indexes where actions were located.</returns>
		public virtual int[] RemoveAllActions()
		{
			// Only actions that are not deleted are removed. Soft-deleted actions stay in the
			// list.
			return RemoveActions(GetActions());
		}

		/// <summary>Removes an amount of actions from this ActionList.</summary>
		/// <param name="collection">collection of actions to remove.</param>
		/// <returns>indicates indexes where the last actions were located.</returns>
		public virtual int[] RemoveActions(System.Collections.ObjectModel.Collection<Action> collection)
		{
			if (collection == null)
			{
				return null;
			}
			bool previousInitiateEvents = this.initiateEvents;
			this.initiateEvents = false;

			int[] returnValue = new int[collection.Count];
			int[] indices = new int[collection.Count];
			// The loop walks backwards and reads each visible index just before that action is
			// removed. Removing later items first leaves the positions of earlier items unchanged.
			for (int i = (collection.Count - 1); i >= 0; i--)
			{
				indices[i] = IndexOf(collection[i]);
				returnValue[i] = RemoveAction(collection[i]);
			}

			this.initiateEvents = previousInitiateEvents;

			if (this.initiateEvents && (this.ActionListChanged != null))
			{
				Action[] deletedActions = new Action[collection.Count];
				int count = 0;
				for (int i = 0; i < collection.Count; i++)
				{
					// Actions that were not found, deleted, or null give index -1 and are not
					// counted.
					if (indices[i] >= 0)
					{
						indices[count] = indices[i];
						deletedActions[count] = collection[i];
						count++;
					}
				}

				ActionListChangeEventArgs args = new ActionListChangeEventArgs(ActionListChangeEventArgs.ChangeFlags.Removed, count, indices, deletedActions);
				OnActionListChanged(this, args);
			}

			return returnValue;
		}

		/// <summary>Deletes an action.</summary>
		/// <param name="action">Action to delete from this ActionList.</param>
		/// <returns>Index where the action was located.</returns>
		public virtual int DeleteAction(Action action)
		{
			if (action == null)
			{
				return -1;
			}

			int foundIndex = this.actions.IndexOf(action);

			if (foundIndex < 0)
			{
				return foundIndex;
			}

			// The action stays in the list and only its Deleted state changes. The visible index
			// must therefore be read before Delete, while it still counts.
			int index = IndexOf(action);
			// Delete does not change Parent or the raw position, so RestoreAction can bring the
			// action back at the same raw slot.
			action.Delete();

			if (this.initiateEvents && (this.ActionListChanged != null))
			{
				int[] indices = new int[1];
				Action[] deletedActions = new Action[1];
				indices[0] = index;
				deletedActions[0] = action;
				ActionListChangeEventArgs args = new ActionListChangeEventArgs(ActionListChangeEventArgs.ChangeFlags.Deleted, 1, indices, deletedActions);
				OnActionListChanged(this, args);
			}

			return foundIndex;
		}

		/// <summary>Deletes an amount of actions from this ActionList.</summary>
		/// <param name="collection">collection of actions to delete.</param>
		/// <returns>indicates indexes where the last actions were located.</returns>
		public virtual int[] DeleteActions(System.Collections.ObjectModel.Collection<Action> collection)
		{
			if (collection == null)
			{
				return null;
			}
			bool previousInitiateEvents = this.initiateEvents;
			this.initiateEvents = false;

			int[] returnValue = new int[collection.Count];
			int[] indices = new int[collection.Count];
			// Visible indices are taken from back to front, before each delete. Deleting later
			// items first keeps the visible indices of earlier items valid.
			for (int i = (collection.Count - 1); i >= 0; i--)
			{
				indices[i] = IndexOf(collection[i]);
				returnValue[i] = DeleteAction(collection[i]);
			}

			this.initiateEvents = previousInitiateEvents;
			if (this.initiateEvents && (this.ActionListChanged != null))
			{
				Action[] deletedActions = new Action[collection.Count];
				int count = 0;
				for (int i = 0; i < collection.Count; i++)
				{
					if (indices[i] >= 0)
					{
						indices[count] = indices[i];
						deletedActions[count] = collection[i];
						count++;
					}
				}

				ActionListChangeEventArgs args = new ActionListChangeEventArgs(ActionListChangeEventArgs.ChangeFlags.Deleted, count, indices, deletedActions);
				OnActionListChanged(this, args);
			}
			return returnValue;
		}

		/// <summary>Restores an action.</summary>
		/// <param name="action">Action to restore in this ActionList.</param>
		/// <returns>Index where the action was located.</returns>
		public virtual int RestoreAction(Action action)
		{
			if (action == null)
			{
				return -1;
			}

			int foundIndex = this.actions.IndexOf(action);

			if (foundIndex < 0)
			{
				return foundIndex;
			}

			// The raw index is returned regardless of whether the action was deleted. The event
			// index is read after Restore, so it reflects the restored position in the visible
			// list.
			action.Restore();

			if (this.initiateEvents && (this.ActionListChanged != null))
			{
				int[] indices = new int[1];
				Action[] restoredActions = new Action[1];


				indices[0] = IndexOf(action); 
				restoredActions[0] = action;
				ActionListChangeEventArgs args = new ActionListChangeEventArgs(ActionListChangeEventArgs.ChangeFlags.Restored, 1, indices, restoredActions);
				OnActionListChanged(this, args);

			}

			return foundIndex;
		}

		/// <summary>Restores an amount of actions in this ActionList.</summary>
		/// <param name="collection">collection of actions to restore.</param>
		/// <returns>indicates indexes where the last actions were located.</returns>
		public virtual int[] RestoreActions(System.Collections.ObjectModel.Collection<Action> collection)
		{
			if (collection == null)
			{
				return null;
			}

			bool previousInitiateEvents = this.initiateEvents;
			this.initiateEvents = false;

			int[] returnValue = new int[collection.Count];
			for (int i = 0; i < collection.Count; i++)
			{
				returnValue[i] = RestoreAction(collection[i]);
			}

			this.initiateEvents = previousInitiateEvents;

			if (this.initiateEvents && (this.ActionListChanged != null))
			{
				int[] indices = new int[collection.Count];
				Action[] restoredActions = new Action[collection.Count];
				int count = 0;
				for (int i = 0; i < collection.Count; i++)
				{
					if (returnValue[i] >= 0)
					{
						// Visible indices are read after all restores, so each one accounts for
						// the other restored items in front of it.
						indices[i] = IndexOf(collection[i]);
						restoredActions[i] = collection[i];
						count++;
					}
				}

				ActionListChangeEventArgs args = new ActionListChangeEventArgs(ActionListChangeEventArgs.ChangeFlags.Restored, count, indices, restoredActions);
				OnActionListChanged(this, args);
			}

			return returnValue;
		}

		/// <summary>Creates a new copy of this element that uses another datamanager context.
		/// The resulting copy must create new objects for all data members and references and
		/// not link to the original object or copy references to share resources.</summary>
		/// <param name="usedatamanager">Context to which the copied data must be added</param>
		/// <returns>Copied element</returns>
		public override Element CreateCopy(DataManager usedatamanager)
		{
			return CreateCopy(usedatamanager, null);
		}

		/// <summary>Creates a new copy of this element that uses another datamanager context.
		/// The resulting copy must create new objects for all data members and references and
		/// not link to the original object or copy references to share resources.</summary>
		/// <param name="usedatamanager">Context to which the copied data must be added</param>
		/// <param name="substitutiontable">Table in which substitutions are reported
		/// (used to substitute references to other items with new items within the net
		/// of created data objects; may be null to supress this function).</param>
		public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
		{
			// Without a target manager no copy is made and null is returned.
			if (usedatamanager == null)
			{
				return null;
			}
			
			ActionList newactionlist = usedatamanager.CreateActionList();
			//copy actions
			Action thisAction = null;
			for (int i = 0; i < this.actions.Count; i++)
			{
				thisAction = this.actions[i];
				// Deleted actions are not copied, so the copy holds only visible actions and has
				// no deleted entries. Example: [A, B(deleted), C] copies to [A', C'].
				if ((thisAction != null) && !thisAction.Deleted)
				{
					Action newAction = thisAction.CreateCopy(usedatamanager, substitutiontable) as Action;
					// The copy's events stay off while it is filled, because Notify has not been
					// called on it. The list therefore raises no Added events during copying.
					newAction.Parent = newactionlist;
					newactionlist.AddAction(newAction);
				}
			}

			return newactionlist;
		}

		/// <summary>Substitutes all internal references with new references if they are in the provided table.</summary>
		/// <param name="substitutiontable">Table containing linking elements that have been substituted during a copy.</param>
		public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
		{
			for (int i = 0; i < this.actions.Count; i++)
			{
				this.actions[i].SubstituteLinks(substitutiontable);
			}
		}

		/// <summary>Clears all external references within this object. Applies them within this object's graph.</summary>
		public override void ClearExternalLinks()
		{
			for (int i = 0; i < actions.Count; i++)
			{
				actions[i].ClearExternalLinks();
			}
		}

		/// <summary>Method to notify an action list change</summary>
		public virtual void Notify(ActionListChangeEventArgs args)
		{
			// Events are off by default. Notify is what turns them on, and they stay on
			// afterwards. Before that call, changes to the list raise no ActionListChanged events.
			this.initiateEvents = true;
			OnActionListChanged(this, args);
		}

		/// <summary>Informs this and all children of a state change.
		/// Only upon (stable) state changed owns its state should be trigger here.</summary>
		/// <param name="e">Change flags to propagate as a state change.</param>
		protected override void PropagateState(ElementEventArgs e)
		{
			//Inform actions!!
			if (this.actions != null)
			{
				for (int i = 0; i < this.actions.Count; i++)
				{
					// Children are informed before the list raises its own state change, so
					// listeners see children already updated.
					this.actions[i].ParentStateChanged(e);
				}
			}

			OnElementStateChanged(this, e);
		}

		/// <summary>CheckAndSet state of element</summary>
		/// <returns>Returns a list of changes that have occured on this object.</returns>
		protected override ElementEventArgs CheckAndSetState()
		{
			ElementEventArgs e = base.CheckAndSetState();
			// State is propagated only when something actually changed.
			if (e.WhatChanged != ElementEventArgs.ChangeFlags.None)
			{
				PropagateState(e);
			}
			return e;
		}

		/// <summary>Raises the ActionListChanged event when events are to be initiated.</summary>
		/// <param name="sender">Object that raises the event.</param>
		/// <param name="e">Changes that have occured on the action list.</param>
		protected virtual void OnActionListChanged(object sender, ActionListChangeEventArgs e)
		{
			// Every raise goes through this check, so batch methods can silence individual changes
			// by clearing initiateEvents.
			if (this.initiateEvents && this.ActionListChanged != null)
			{
				this.ActionListChanged(sender, e);
			}
		}

		#endregion
	}

	/// <summary>Parent event args to listview</summary>
	public class ParentEventArgs<T> : System.EventArgs
	{
		#region defines

		/// <summary>Changed flags</summary>
		public enum ChangeFlags
		{
			/// <summary>Nothing has been changed in the actionlist</summary>
			NoChange = 0,

			/// <summary>Fields have been loaded into the actionlist</summary>
			Added = 1,

			/// <summary>All have been removed from the actionlist</summary>
			Removed = 2,

			/// <summary>Field has been deleted from the actionlist</summary>
			Deleted = 3,

			/// <summary>Fields have been restored in the actionlist</summary>
			Restored = 4,

			/// <summary>Fields have been reordered in the actionlist</summary>
			Reordered =	5,

			/// <summary>Fields have been replaced in the actionlist</summary>
			Replaced =	6,
		}

		/// <summary>items</summary>
		public T[] Item;

		/// <summary>index</summary>
		public int[] Index;

		/// <summary>selection order</summary>
		public int[] SelectionOrder;

		/// <summary>amount of items in eventargs</summary>
		public int Count;

		/// <summary>how the fields have been changed in the actionlist</summary>
		public ChangeFlags WhatChanged;

		/// <summary>object which fired the events</summary>
		public object Initiator;

		#endregion

		#region constructor and destructor

		/// <summary>Parent event arguments</summary>
		/// <param name="changes">changed flags</param>
		public ParentEventArgs(ChangeFlags changes)
		{
			this.WhatChanged = changes;
		}

		/// <summary>Argument constructor</summary>
		/// <param name="changes">Kind of change on fields</param>
		/// <param name="count">amount of items</param>
		/// <param name="indices">Are to be changed</param>
		/// <param name="items">Array of items</param>
		public ParentEventArgs(ChangeFlags changes, int count, int[] indices, T[] items)
		{
			this.WhatChanged = changes;
			
			this.Count = count;
			// Copies only the first count entries. Both arrays must hold at least count elements,
			// and entries after count are dropped.
			this.Index = new int[count];
			this.Item = new T[count];
			for (int i = 0; i < count; i++)
			{
				this.Index[i] = indices[i];
				this.Item[i] = items[i];
			}
		}

		/// <summary>Argument constructor, called when selection order is present.</summary>
		/// <param name="changes">Kind of change on fields</param>
		/// <param name="count">Amount of items</param>
		/// <param name="indices">Array of indices.</param>
		/// <param name="order">Selection order array.</param>
		/// <param name="items">Array of items</param>
		public ParentEventArgs(ChangeFlags changes, int count, int[] indices, int[] order, T[] items)
		{
			this.WhatChanged = changes;
			
			this.Count = count;
			this.Index = new int[count];
			this.Item = new T[count];
			// order must also hold at least count entries.
			this.SelectionOrder = new int[count];
			for (int i = 0; i < count; i++)
			{
				this.Index[i] = indices[i];
				this.Item[i] = items[i];
				this.SelectionOrder[i] = order[i];
			}
		}
		#endregion

		#region features

		/// <summary>Check if field is added</summary>
		public bool Added
		{
			get
			{
				return this.WhatChanged == ChangeFlags.Added;
			}
		}

		/// <summary>Check if field is removed</summary>
		public bool Removed
		{
			get
			{
				return this.WhatChanged == ChangeFlags.Removed;
			}
		}

		/// <summary>Check if field is deleted</summary>
		public bool Deleted
		{
			get
			{
				return this.WhatChanged == ChangeFlags.Deleted;
			}
		}

		/// <summary>Check if field is restored</summary>
		public bool Restored
		{
			get
			{
				return this.WhatChanged == ChangeFlags.Restored;
			}
		}

		/// <summary>Check if field is reordered</summary>
		public bool Reordered
		{
			get
			{
				return this.WhatChanged == ChangeFlags.Reordered;
			}
		}

		/// <summary>Check if field is replaced</summary>
		public bool Replaced
		{
			get
			{
				return this.WhatChanged == ChangeFlags.Replaced;
			}
		}
		#endregion
	}
}
