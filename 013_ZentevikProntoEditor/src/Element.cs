using System;
using System.Collections.Generic;
using Zentevik.Pronto.Editor.CFInterfaces;
using System.Windows.Forms;
using System.Resources;

namespace Zentevik.Pronto.Editor
{
	public abstract class Element : IDisposable, ICfElement,  IDragObject
	{
		public event EventHandler<ElementEventArgs> ElementStateChanged;

		protected virtual void OnElementStateChanged (Element sender, ElementEventArgs e)
		{
			if (notificationsEnabled && ElementStateChanged != null)
				ElementStateChanged (this, e);
		}

		public abstract Zentevik.Pronto.Editor.ElementType ElementType {get;}

		// Releases the handle of Bitmap.GetHicon once an Icon has taken its own copy.
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		protected static extern bool DestroyIcon(IntPtr hIcon);
		
		#region Lifespan management
		/// <summary>
		/// Implementation of the IDisposable interface
		/// </summary>
		public void Dispose ()
		{
			Dispose (true);
			// After explicit disposal the finalizer has nothing left to do, so it is suppressed.
			GC.SuppressFinalize (this);
		}
		
		protected virtual void Dispose (bool disposing)
		{
			// Guarded so a second Dispose, or the finalizer after Dispose, does nothing. From the
			// finalizer only the flag is set, since other objects must not be touched there.
			if (!this.disposed) 
			{
				if (disposing) 
				{
					notificationsEnabled = false;
				}
				
				this.disposed = true;
			}
		}
		~Element ()
		{
			Dispose (false);
		}
		protected bool notificationsEnabled = true;

		/// <summary>
		/// The notification switch under the name the activity and sound action code uses.
		/// </summary>
		protected bool Actionstate
		{
			get { return notificationsEnabled; }
			set { notificationsEnabled = value; }
		}

		// The same switch under the names the pages, items, activities, devices and the data
		// manager use for it.
		protected internal bool initialisationFinished { get { return notificationsEnabled; } set { notificationsEnabled = value; } }
		protected internal bool ab { get { return notificationsEnabled; } set { notificationsEnabled = value; } }
		protected internal bool eventsenabled { get { return notificationsEnabled; } set { notificationsEnabled = value; } }
		protected internal bool active { get { return notificationsEnabled; } set { notificationsEnabled = value; } }
		protected internal bool alive { get { return notificationsEnabled; } set { notificationsEnabled = value; } }
		protected internal bool dfinalized { get { return notificationsEnabled; } set { notificationsEnabled = value; } }
		protected internal bool ItemListHasBeenLoadedAtLeastOnce { get { return notificationsEnabled; } set { notificationsEnabled = value; } }
		protected internal bool isUpdating { get { return notificationsEnabled; } set { notificationsEnabled = value; } }
		protected internal bool suppressevents { get { return notificationsEnabled; } set { notificationsEnabled = value; } }
		protected internal bool eventHandlingEnabled { get { return notificationsEnabled; } set { notificationsEnabled = value; } }
		protected internal bool HasListener { get { return notificationsEnabled; } set { notificationsEnabled = value; } }
		protected internal bool ActiveComponentNotificationEnabled { get { return notificationsEnabled; } set { notificationsEnabled = value; } }
		protected internal bool changed { get { return notificationsEnabled; } set { notificationsEnabled = value; } }
		protected internal bool enabled { get { return notificationsEnabled; } set { notificationsEnabled = value; } }

		// The element's data manager under the names some elements use for it.
		protected internal DataManager aa { get { return dataManager; } }
		protected internal DataManager cs { get { return dataManager; } }
		protected internal DataManager datamanager { get { return dataManager; } }
		protected internal DataManager dataManagerToBeUsedOnlyForAdditions { get { return dataManager; } }
		protected internal DataManager P3Solution { get { return dataManager; } }
		#endregion


		/// <summary>
		///  The uniqueId is a tag of a container element. It is guaranteed to be unique within the editor.
		/// </summary>
		private uint id;
		/// <summary>
		/// The DataManager that provides access to the internal kds structure
		/// </summary>
		protected DataManager dataManager;
		/// <summary>
		/// The Element's parent
		/// </summary>
		protected Element parent;
		/// <summary>
		/// Indication whether this element has been disposed.
		/// </summary>
		protected bool disposed = false;
		/// <summary>
		/// Constructs the Element
		/// </summary>
		/// <param name="mgr">DataManager to use</param>
		/// <param name="id">Unique Id for this element</param>
		public Element(DataManager mgr, uint id)
		{
			dataManager = mgr;
			this.id = id;

			// These calls can raise state events and call the virtual PropagateState while the
			// object is still being built, so an override runs before the derived constructor
			// body. No handler can be attached yet at this point.
			if (dataManager == null)
				SetState(ElementStateFlags.DataManagerNotSet);
			else
				ResetState(ElementStateFlags.DataManagerNotSet);


			if (id > 0)
				ResetState(ElementStateFlags.Unidentified);
			else
				SetState(ElementStateFlags.Unidentified); 
		}

		#region New Code

		/// <summary>
		/// Creates a copy of this Element with the specified DataManager.
		/// </summary>
		/// <param name="usedatamanager"></param>
		/// <returns></returns>
		public abstract Element CreateCopy(DataManager usedatamanager);

		/// <summary>
		/// Creates a copy of this Element with the specified DataManager. All linked children are copied as well
		/// </summary>
		/// <param name="usedatamanager">The DataManager to coopy this Element to</param>
		/// <param name="substitutiontable">Substitution table for Element that have been copied already</param>
		/// <returns>The copy of this element</returns>
		public abstract Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable);
		/// <summary>
		/// To be invoked when copying a dialog that has linked children. It makes sure that those linked children
		/// will link to the new object's children instead of to the originally linked children
		/// </summary>
		/// <param name="substitutiontable"></param>
		/// <returns></returns>
		public abstract void SubstituteLinks(Dictionary<Element, Element> substitutiontable);

		/// <summary>
		/// Clears references to external objects. When creating a (deep) copy of an object the Links in this
		/// required substitution. Is in case no longer required.
		/// </summary>
		public abstract void ClearExternalLinks();
		#endregion

		#region Public Properties

		public uint Id
		{
			get { return this.id; }
			set 
			{
				id = value;
				// Id is unsigned, so 0 is the only value that marks the element Unidentified.
				if (id > 0)
					ResetState(ElementStateFlags.Unidentified);
				else
					SetState(ElementStateFlags.Unidentified); 
			}
		}
		/// <summary>
		/// Accessor method for the DataManager object associated with the element.
		/// </summary>
		public DataManager DataManager
		{
			get
			{
				return this.dataManager;
			}
		}
	
		/// <summary>
		/// Accesses the Element's Parent. We can only get and set the Parent. To remove it,
		/// we have to set it to 'null'
		/// </summary>
		public virtual Element Parent
		{
			get
			{
				return this.parent;
			}
			set
			{
				// Assigning the current parent again raises no event.
				if (this.parent == value)
					return;

				this.parent = value;
				// Only null counts as removal here; a non-null parent clears Removed even if that
				// parent is itself Deleted or Removed. CheckAndSetState and ParentStateChanged do
				// take the parent's state into account.
				if (this.parent == null)
					SetState(ElementStateFlags.Removed);
				else
					ResetState(ElementStateFlags.Removed);
			}
		}
		public virtual bool SuppressNotifications
		{
			get { return !this.notificationsEnabled; }
			set { this.notificationsEnabled = !value; }
		}

		/// <summary>
		/// returns a reason string if the outcome from an IsValid method is false. The string
		/// should explain what the reason the family isn't valid is containing the error code.
		/// </summary>
		public virtual string ValidityReason
		{
			get
			{
				// Deleted takes precedence over Removed. Unidentified and DataManagerNotSet yield
				// no reason, so an empty string does not mean every flag is clear.
				if (Deleted)
					return GetValidityReason(ElementStateFlags.Deleted);
				if (Removed)
					return GetValidityReason(ElementStateFlags.Removed);
				return "";
			}
		}

		protected string GetValidityReason(ElementStateFlags reason)
		{
			// Reason texts come from the resource manager; any other flag, or a combination of
			// flags, returns an empty string.
			switch(reason)
			{
				case ElementStateFlags.Deleted:
					return Program.RM.GetString("Warning_Element_Deleted");
				case ElementStateFlags.Removed:
					return Program.RM.GetString("Warning_Element_Removed");
				default:
					return "";
			}
		}
		#endregion
		#region Public Methods

		/// <summary>
		/// Sets the deleted flag. An Element marked for deletion should not be used 
		/// anymore.
		/// </summary>
		public virtual void Delete()
		{
			// Only the Deleted bit changes; Parent and the other flags are left as they are, so
			// Restore undoes exactly this.
			SetState(ElementStateFlags.Deleted);
		}
		/// <summary>
		/// Resets the 'Deleted' flag.
		/// </summary>
		public virtual void Restore()
		{
			ResetState(ElementStateFlags.Deleted);
		}

		/// <summary>
		/// Resolves references that have chances during a saveas or validate. Before these actions, all references have to remain unchanged, since the elements 
		/// are needed for the SaveAs and validate code. After these actions, new objects are to be used. This method takes care that the objects are 
		/// updated. This enables individual elements to do optimizations in their save/validate behaviour and ensures that element's don't save references to 
		/// removed content.
		/// </summary>
		public virtual void ResolveBeforeSave()
		{	
		}
		
		/// <summary>
		/// Method called in after load to resolve references. References during the load are usually loaded trough a special collection that contains the
		/// references as strings. As all references are loaded during the load pass, all elements can resolve their references after load. This
		/// method takes care that all references are resolved.
		/// </summary>
		public virtual void ResolveAfterLoad()
		{
			// Recomputes the state once references are in place. The returned event args are
			// dropped here, so no notification is raised.
			CheckAndSetState();
		}
		

		/// <summary>
		/// Is called to indicate that the parent element has changed in its state. this is done by the ParentStateChanged method. 
		/// </summary>
		/// <param name="changesOnParent">The parent's changes</param>
		public virtual void ParentStateChanged(ElementEventArgs changesOnParent)
		{
			// ignore any notification not for this parent
			if (changesOnParent.Element != parent)
				return;

			// Only these three kinds of change matter. The child mirrors the parent as Removed
			// while the parent is Deleted or Removed, and never becomes Deleted itself.
			if (changesOnParent.Removed || changesOnParent.Deleted || changesOnParent.Restored)
			{
				if (parent.Deleted || parent.Removed)
					SetState(ElementStateFlags.Removed);
				else
					ResetState(ElementStateFlags.Removed);
			}
		}

		/// <summary>
		/// Is called to indicate that the child element has changed in its state. this is done by the ChildStateChanged method.
		/// </summary>
		/// <param name="changesOnChild">The child's changes</param>
		public virtual void ChildStateChanged(ElementEventArgs changesOnChild)
		{
		}


		/// <summary>
		/// Indicates how this particular type of element can be dragged in the editor.
		/// </summary>
		public virtual DragOperation DragOperation
		{
			// Base defaults: a drag may start (IsDragAllowed is true) but no drop, cut, copy,
			// paste, delete or move is accepted until a derived type overrides them.
			get { return DragOperation.None; }
		}

		/// <summary>
		/// Gets or sets the cursor used for dragging this object.
		/// </summary>
		public virtual Cursor DragCursor
		{
			get { return Cursors.Default; }
			// The assigned cursor is discarded; the getter always returns the default cursor.
			set { }
		}

		/// <summary>
		/// Retrieves the description to use while dragging this object.
		/// </summary>
		public virtual string DragDescription
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Update cached keystate information.
		/// </summary>
		public virtual void SetKeyState()
		{
		}


		/// <summary>
		/// Determines whether this element can be dragged at the current place in an treeview.
		/// NB this is NOT callled during the actual dragging, but during the MouseDown.
		/// </summary>
		/// <returns>Indicates whether this element can be dragged.</returns>
		public virtual bool IsDragAllowed()
		{
			return true;
		}

		/// <summary>
		/// Determines whether the provided element can be dropped at the current place in an treeview.
		/// </summary>
		/// <param name="draggedElement">The element that's being dragged.</param>
		/// <returns></returns>
		public virtual bool IsDropAllowed(Element draggedElement)
		{
			return false;
		}

		/// <summary>
		/// Determines whether the provided element can be dropped at the current place in an treeview.
		/// </summary>
		/// <param name="draggedActions">The action node that is being dragged.</param>
		/// <returns></returns>
		public virtual bool IsDropAllowed(ActionListControl.DraggedActions draggedActions)
		{
			return false;
		}

		/// <summary>
		/// Deteremines whether this Element can be cut.
		/// </summary>
		/// <returns>Indication whether this Element might be cut</returns>
		public virtual bool IsCutAllowed()
		{
			return false;
		}


		/// <summary>
		/// Determines whether this Element can be copied
		/// </summary>
		/// <returns>Indication whether this Element might be copied</returns>
		public virtual bool IsCopyAllowed()
		{
			return false;
		}
		/// <summary>
		/// Determines whether something of the specified ContentType can be pasted
		/// into this element.
		/// </summary>
		/// <param name="contentType">The ContentType that the user is trying to paste</param>
		/// <returns>Indication whether an Element of the specified Content Type can be pasted into this Element</returns>
		public virtual bool IsPasteAllowed(ClipboardContentType contentType)
		{
			return false;
		}

		/// <summary>
		/// Determines whether this Element can be deleted from its Parent
		/// </summary>
		/// <returns>Indication whether this Element can be deleted from its Parent</returns>
		public virtual bool IsDeleteAllowed()
		{
			return false;
		}

		/// <summary>
		/// Determines whether this Element can be moved up with respect to its parent
		/// </summary>
		/// <returns>
		/// Indication whether this element can be moved up with respect to its parent. 
		/// Notice that the root cannot be moved up, and therefore always returns false
		/// </returns>
		public virtual bool IsMoveUpAllowed()
		{
			return false;
		}
		/// <summary>
		/// Determines whether this Element can be moved down with respect to its parent
		/// </summary>
		/// <returns>
		/// Indication whether this element can be moved down with respect to its parent. 
		/// Notice that the root cannot be moved down, and therefore always returns false
		/// </returns>
		public virtual bool IsMoveDownAllowed()
		{
			return false;
		}
		#endregion


		/// <summary>
		/// Notifies the Element immediately of an event
		/// </summary>
		/// <param name="args">ElementEventArgs that describes the event</param>
		public virtual void Notify(ElementEventArgs args)
		{
			// allow for OnElementStateChanged
			notificationsEnabled = true;

			// The flag stays enabled after this call, so SuppressNotifications reads false from
			// here on even if it was set before.
			OnElementStateChanged (this, args);
		}

		#region private stuff
		/// <summary>
		/// Each value is a distinct bit so states combine; Valid (0) means no flag is set.
		/// </summary>
		[Flags]
		protected enum ElementStateFlags : short
		{
			Valid = 0,
			Deleted = 1,
			Removed = 2,
			DataManagerNotSet = 4,
			Unidentified = 8
		}
		/// <summary>
		/// A new element starts Removed and stays so until a non-null Parent is assigned or
		/// CheckAndSetState finds a live parent.
		/// </summary>
		protected ElementStateFlags elementstate = ElementStateFlags.Removed;
		
		public short State
		{
			// Raw bits, e.g. Removed|Unidentified reads as 10.
			get{ return (short)this.elementstate; }
		}
		protected void SetState(ElementStateFlags more)
		{
			ElementStateFlags oldstate = elementstate;
			ElementStateFlags newstate = this.elementstate;

			newstate |= more;
			if (elementstate != newstate)
			{
				elementstate = newstate;
				// XOR with the old state leaves only the bits that flipped. Example: old
				// Removed|Unidentified (10), adding Deleted gives 11, and 11 ^ 10 = 1, so only
				// Deleted is reported.
				newstate ^= oldstate;
				ElementEventArgs e = new ElementEventArgs(ElementEventArgs.ChangeFlags.None, this);
				e.Initiator = null;
				if (newstate == ElementStateFlags.Valid)
					e.WhatChanged = ElementEventArgs.ChangeFlags.Valid;
				else if ((newstate & ElementStateFlags.Deleted) == ElementStateFlags.Deleted)
				{
					if (Deleted)
						e.WhatChanged = ElementEventArgs.ChangeFlags.Deleted;
					else
						e.WhatChanged = ElementEventArgs.ChangeFlags.Restored;
				}
				else if ((newstate & ElementStateFlags.Removed) == ElementStateFlags.Removed)
				{
					if (Removed)
						e.WhatChanged = ElementEventArgs.ChangeFlags.Removed;
					else
						e.WhatChanged = ElementEventArgs.ChangeFlags.Restored;
				}
				PropagateState(e);
			}
		}
		protected void ResetState(ElementStateFlags less)
		{
			ElementStateFlags oldstate = elementstate;
			ElementStateFlags newstate = this.elementstate;
			newstate &= ~less;

			if (elementstate != newstate)
			{
					
				elementstate = newstate;
				// As in SetState, the XOR isolates the cleared bits, and the event is built from
				// them with the same priority of Deleted over Removed.
				newstate ^= oldstate;
				ElementEventArgs e = new ElementEventArgs(ElementEventArgs.ChangeFlags.None, this);
				e.Initiator = null;
				if (newstate == ElementStateFlags.Valid)
					e.WhatChanged = ElementEventArgs.ChangeFlags.Valid;
				else if ((newstate & ElementStateFlags.Deleted) == ElementStateFlags.Deleted)
				{
					if (Deleted)
						e.WhatChanged = ElementEventArgs.ChangeFlags.Deleted;
					else
						e.WhatChanged = ElementEventArgs.ChangeFlags.Restored;
				}
				else if ((newstate & ElementStateFlags.Removed) == ElementStateFlags.Removed)
				{
					if (Removed)
						e.WhatChanged = ElementEventArgs.ChangeFlags.Removed;
					else
						e.WhatChanged = ElementEventArgs.ChangeFlags.Restored;
				}
				PropagateState(e);
			}
		}
		protected virtual void PropagateState(ElementEventArgs e)
		{
			OnElementStateChanged (this, e);
		}
		/// <summary>
		/// Rebuilds the state from scratch rather than adjusting it. Deleted is read before the
		/// field is overwritten and so is kept; DataManagerNotSet is not recomputed, so it is
		/// always clear afterwards. The args are returned, not raised; the caller decides whether
		/// to propagate them.
		/// </summary>
		protected virtual ElementEventArgs CheckAndSetState()
		{
			ElementStateFlags oldstate = this.elementstate;
			ElementStateFlags newstate = ElementStateFlags.Valid;

			if (id == 0)
				newstate |= ElementStateFlags.Unidentified;
			if (parent == null || parent.Deleted || parent.Removed)
				newstate |= ElementStateFlags.Removed;
			if (Deleted)
				newstate |= ElementStateFlags.Deleted;

			elementstate = newstate;

			ElementEventArgs e = new ElementEventArgs(ElementEventArgs.ChangeFlags.None, this);
			e.Initiator = null;

			// Unlike SetState, this compares the whole new state, so Valid is reported only when
			// every flag is clear, and the change is described by which flags are now set, not by
			// which flipped.
			if (elementstate != oldstate)
				if (elementstate == ElementStateFlags.Valid)
					e.WhatChanged |= ElementEventArgs.ChangeFlags.Valid;
				else if ((elementstate & ElementStateFlags.Deleted) == ElementStateFlags.Deleted)
					if (Deleted)
						e.WhatChanged |= ElementEventArgs.ChangeFlags.Deleted;
					else
						e.WhatChanged |= ElementEventArgs.ChangeFlags.Restored;
				else if ((elementstate & ElementStateFlags.Removed) == ElementStateFlags.Removed)
					if (Removed)
						e.WhatChanged |= ElementEventArgs.ChangeFlags.Removed;
					else
						e.WhatChanged |= ElementEventArgs.ChangeFlags.Restored;

			return e;
		}
		protected bool Unidentified
		{
			get { return (elementstate & ElementStateFlags.Unidentified)==ElementStateFlags.Unidentified;}
		}
		protected bool DataManagerNotSet
		{
			get { return (elementstate & ElementStateFlags.DataManagerNotSet)==ElementStateFlags.DataManagerNotSet;}
		}

		public virtual bool Valid
		{
			// The base always reports valid, independent of the state flags; derived types that
			// validate override this.
			get{ return true;}
		}

		public virtual bool Deleted
		{
			get { return (elementstate & ElementStateFlags.Deleted)==ElementStateFlags.Deleted;}
		}
		public virtual bool Removed
		{
			get { return (elementstate & ElementStateFlags.Removed)==ElementStateFlags.Removed;}
		}
		
		#endregion
	}
}
