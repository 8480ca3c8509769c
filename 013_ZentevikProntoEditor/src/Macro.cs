/*
 * Represents a named macro button whose label text is its display name and whose action list holds
 * the steps it runs. It tracks one validity bit, InvalidActions, which is recomputed when the
 * action list reports a change or a state change and again in CheckAndSetState. Validity changes
 * go to every element linked to the macro and then out through ElementStateChanged. Linking
 * elements register through AddReference and RemoveReference, and DropAllLinks and
 * DropExternalLinks ask them to let go. Attribute changes are raised on MacroAttributeChanged only
 * after the macro is marked alive, as Notify does.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// The Macro is like a only one user remote control, containing one set of actions, but having its 
    /// own label or name  
	/// </summary>
	public class Macro : ButtonItem, ICFMacro, ITarget<Macro, MacroAttributeChangeEventArgs>
	{
        [Flags]
        public enum MacroStateFlags : short
        {
        /// <summary>
        /// No state
        /// </summary>
        None = 0,
        /// <summary>
        /// One or more actions are inavlid
        /// </summary>
        InvalidActions = 1,
        }


        //Events
        #region Events
        #region Macro Attribute Changed
        private EventHandler<MacroAttributeChangeEventArgs> macroAttributeChanged;
        /// <summary>
        /// The accessors are marked Synchronized, so adding and removing handlers lock on this
        /// instance.
        /// </summary>
        public event EventHandler<MacroAttributeChangeEventArgs> MacroAttributeChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.macroAttributeChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.macroAttributeChanged -= value; }
        }

        /// <summary>
        /// Events are swallowed until alive is true; Notify sets it.
        /// </summary>
        protected virtual void OnMacroAttributeChanged(object sender, MacroAttributeChangeEventArgs e)
        {
            if (this.alive == true)
            {
                if (this.macroAttributeChanged != null)
                {
                    macroAttributeChanged(sender, e);
                }
            }
        }
        #endregion // Macro Attribute Changed
        #endregion // events

        #region constructors
        /// <summary>
		/// Constructor
        /// Called by DataManager.CreateMacro
		/// </summary>
        /// <param name="dataManager">Associated Data manager</param>
        public Macro(DataManager dataManager, uint id)
            : base(dataManager, id)
		{
            // The link list exists from construction, so AddReference and PropagateState work
            // before anything else is set.
            links = new Collection<ILink<Macro, MacroAttributeChangeEventArgs>>();
		}
        #endregion // constructors

        // private data
        #region Private data
		private string prontoScriptName;
        /// <summary>
        /// Set by SetKeyState and read back through the DragOperation property.
        /// </summary>
        protected DragOperation dragOperation;
        private Collection<ILink<Macro, MacroAttributeChangeEventArgs>> links;
        protected Cursor dragCursor = Cursors.Default;
        /// <summary>
        /// Defaults to None, so a new macro counts as valid on this score until its actions are
        /// checked.
        /// </summary>
        private Macro.MacroStateFlags macroitemstate;
        #endregion // Private data

        #region Attributes
        // it is possile to set a null value for the actionlist
        // This is to handle the legacy case of RCUs having no actions.
        public override ActionList ActionList
        {
            get
            {
                return base.ActionList;
            }

            set
            {
                // Reassigning the same list does nothing.
                if (this.actionList == value)
                {
                    return;
                }


                // The old list is unsubscribed and detached before the swap, so it stops driving
                // this macro's state.
                if (actionList != null)
                {
                    actionList.ActionListChanged -= new EventHandler<ActionListChangeEventArgs>(ActionList_ActionListChanged);
                    actionList.ElementStateChanged -= new EventHandler<ElementEventArgs>(actionList_ElementStateChanged);
                    actionList.Parent = null;
                }

                actionList = value;

                // A null list is allowed and leaves no handlers attached. The setter itself does
                // not recompute InvalidActions; that waits for a list event or CheckAndSetState.
                if (actionList != null)
                {
                    actionList.ActionListChanged += new EventHandler<ActionListChangeEventArgs>(ActionList_ActionListChanged);
                    actionList.ElementStateChanged += new EventHandler<ElementEventArgs>(actionList_ElementStateChanged);
                    actionList.Parent = this;
                }
            }
        }


        private void actionList_ElementStateChanged(object sender, ElementEventArgs e)
        {
            // Stops at the first invalid action. An empty list counts as all valid and clears
            // InvalidActions, and the flag propagates only when it actually flips.
            bool allActionsAreValid = true;
            // check if all the actions are valid
            foreach (Action a in this.ActionList.GetActions())
            {
                if (a.Valid == false)
                {
                    allActionsAreValid = false;
                    break;
                }
            }

            if (allActionsAreValid == true)
            {
                ResetState(MacroStateFlags.InvalidActions);
            }
            else
            {
                SetState(MacroStateFlags.InvalidActions);
            }
        }

        private void ActionList_ActionListChanged(object sender, ActionListChangeEventArgs e)
        {
            // Runs the same check as actionList_ElementStateChanged, here on an ActionListChanged
            // event.
            bool allActionsAreValid = true;
            // check if all the actions are valid
            foreach (Action a in this.ActionList.GetActions())
            {
                if (a.Valid == false)
                {
                    allActionsAreValid = false;
                    break;
                }
            }

            if (allActionsAreValid == true)
            {
                ResetState(MacroStateFlags.InvalidActions);
            }
            else
            {
                SetState(MacroStateFlags.InvalidActions);
            }
        }

        #region Notify
        public virtual void Notify(MacroAttributeChangeEventArgs args)
        {
            // alive is set first because OnMacroAttributeChanged ignores events while it is false.
            alive = true;
            OnMacroAttributeChanged(this, args);
        }
        #endregion //Notify

        /// <summary>
		/// Get or sets the name to be displayed on the GUI (localizable)
		/// </summary>
		public string Name
		{
			get 
			{
                // Returns an empty string when there is no label or no text, never null.
                if (this.Label == null || this.Label.Text == null)
                {
                    return "";
                }
				return this.Label.Text; 
			}
			set 
			{ 
				// Requires an existing Label; the setter writes through it and does not create
				// one.
				this.Label.Text = value; 
			}
		}

		/// <summary>
        /// Get or set the name to be exported to ProntoScript 
		/// </summary>
		public override string ProntoScriptName
		{
			get 
			{ 
				return prontoScriptName; 
			}

            set
            {
                // A read-only macro silently ignores the assignment.
                if (this.ProntoScriptNameReadOnly)
                {
                    return;
                }
                // Null is stored as an empty string. The field starts null, so the getter can
                // return null until a value has been accepted.
                if (value == null || value == "")
                    value = "";

                // The event fires only on an actual change of name.
                if (this.prontoScriptName == value)
                {
                    return;
                }
				this.prontoScriptName = value;

                MacroAttributeChangeEventArgs args = new MacroAttributeChangeEventArgs(MacroAttributeChangeEventArgs.ChangeFlags.ProntoScriptName);
                OnMacroAttributeChanged(this, args);
            }
        }
        #endregion // Attributes

        #region inherited
        #region Drag and drop
        public override bool IsDragAllowed()
        {
            return true;
        }

        /// <summary>
        /// Dropped an element onto this macro
        /// </summary>
        public override bool IsDropAllowed(Element draggedElement)
        {
            if (draggedElement == null)
            {
                return false;
            }

            // A null element, and any type not listed below, is refused. Other macros and button
            // items are accepted, but a macro cannot be dropped onto itself.
            switch (draggedElement.ElementType)
            {
                case ElementType.ButtonItem:
                {
                    return true;
                }

                case ElementType.Macro:
                {
                    if (draggedElement == this)
                    {
                        return false;
                    }

                    return true;
                }

                // These are  single shot actions so pressing the item actually
                // triggers the Macro to send the action. So handle in this class
                case ElementType.DeviceDelay:
                case ElementType.IrFunction:
                case ElementType.SerialFunction:
                {
                    return true;
                }

                default:
                {
                    break;
                }
            }
            return false;
        }

        /// <summary>
        /// Dropped actions onto this macro
        /// </summary>
        public override bool IsDropAllowed(ActionListControl.DraggedActions draggedActions)
        {
            // Any non-null set of dragged actions is accepted.
            if (draggedActions == null)
            {
                return false;
            }

            return true;
        }

		///<summary>
		///Get the drag operation
		///</summary>
		public override DragOperation DragOperation
		{
			get 
			{
                return this.dragOperation;
            }
        }

        ///<summary>
        ///Get or sets the drag cursor
        ///</summary>
        public override Cursor DragCursor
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

        ///<summary>
        ///Get the drag description
        ///</summary>
        public override string DragDescription
        {
            get
            {
                return this.dragDescription;
            }
        }

        public override void SetKeyState()
        {
            // Only a left-button drag changes the drag fields, and it always selects MacroInsert
            // whatever modifier keys are held.
            if (Control.MouseButtons == MouseButtons.Left)
            {
                dragOperation = DragOperation.MacroInsert;
                dragCursor = MainForm.ActionsCursor;
                dragDescription = Program.RM.GetString("PageJump");
            }
        }
        #endregion // Drag and drop

        public override ElementType ElementType
        {
            get
            {
                return ElementType.Macro;
            }
        }

        public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
        {
            // Only a missing DataManager gives null. A missing substitution table is replaced with
            // a fresh local one, so the caller never sees the mapping.
            if (usedatamanager == null)
            {
                return null;
            }

            Macro macro = usedatamanager.CreateMacro();

            if (substitutiontable == null)
            {
                substitutiontable = new Dictionary<Element, Element>();
            }
            // The macro is registered before its action list is copied, so references back to this
            // macro inside it can be mapped. Add throws if this macro is already in a table the
            // caller passed.
            substitutiontable.Add(this, macro);

            if (this.label != null)
            {
                // Without a source label, the copy keeps whatever label CreateMacro gave it.
                macro.Label = new Label(this.label);
            }
            // A null action list stays null in the copy, matching the legacy case the ActionList
            // setter allows.
            macro.ActionList = this.ActionList == null ? null : this.ActionList.CreateCopy(usedatamanager, substitutiontable) as ActionList;
            // Assigned through the setter, so a null name becomes empty and a read-only copy
            // ignores it.
            macro.ProntoScriptName = this.prontoScriptName;

            return macro;
        }

        #region Clipboard
        public override bool IsCutAllowed()
        {
            return true;
        }

        public override bool IsCopyAllowed()
        {
            return true;
        }

        public override bool IsPasteAllowed(ClipboardContentType contentType)
        {
            // Only macro clipboard content can be pasted here, and the base class is not
            // consulted.
            if (contentType != ClipboardContentType.Macro)
            {
                return false;
            }
            return true;
        }

        public override bool IsDeleteAllowed()
        {
            return true;
        }
        #endregion //Clipboard

        #region Move Up and Down
        public override bool IsMoveUpAllowed()
        {
            // Moving needs a MacroCategory parent holding at least two macros, and the first macro
            // cannot move up.
            MacroCategory parentCategory = parent as MacroCategory;

            if (parentCategory == null)
            {
                return false;
            }

            Collection<Macro> tmp = parentCategory.GetMacros();
            if (tmp.Count <= 1)
            {
                return false;
            }

            if (tmp[0] == this)
            {
                return false;
            }
            return true;
        }

        public override bool IsMoveDownAllowed()
        {
            // Same rule as moving up, except that the last macro cannot move down.
            MacroCategory parentCategory = parent as MacroCategory;

            if (parentCategory == null)
            {
                return false;
            }

            Collection<Macro> tmp = parentCategory.GetMacros();
            if (tmp.Count <= 1)
            {
                return false;
            }

            if (tmp[tmp.Count - 1] == this)
            {
                return false;
            }
            return true;
        }
        #endregion // Move Up and Down

        #region Links
        public virtual void AddReference(ILink<Macro, MacroAttributeChangeEventArgs> link)
        {
            // Duplicate registrations are ignored, so each link appears at most once.
            if (!links.Contains(link))
            {
                links.Add(link);
            }
        }

        public virtual void RemoveReference(ILink<Macro, MacroAttributeChangeEventArgs> link)
        {
            // Removing a link that was never registered is a no-op.
            if (links.Contains(link))
            {
                links.Remove(link);
            }
        }

        public virtual void DropLink(ILink<Macro, MacroAttributeChangeEventArgs> link)
        {
            // Only checks membership; removal is left to the link's DropReference.
            if (links.Contains(link))
            {
                link.DropReference(this);
            }
        }

        public virtual void DropAllLinks()
        {
            // The index is re-read from links.Count after each call, so the loop ends only once
            // the list is empty. It depends on each DropReference call removing its own link
            // through RemoveReference.
            int start = links.Count - 1;
            for (int i = start; i >= 0; i = links.Count - 1)
            {
                links[i].DropReference(this);
            }
        }

        public virtual void DropExternalLinks()
        {
            int start = links.Count - 1;
            // This loop walks from the last index down, so an external link that removes itself
            // does not shift the links still to be visited, and internal links are passed over.
            for (int i = start; i >= 0; i--)
            {
                if (links[i].IsTargetExternal())
                {
                    links[i].DropReference(this);
                }
            }
        }

        public virtual int LinkCount
        {
            get
            {
                return links.Count;
            }
        }

        public virtual Collection<ILink<Macro, MacroAttributeChangeEventArgs>> GetLinks()
        {
            // Returns a new collection, so callers can iterate it while links are added or
            // removed.
            Collection<ILink<Macro, MacroAttributeChangeEventArgs>> tmp = new Collection<ILink<Macro, MacroAttributeChangeEventArgs>>();
            foreach (ILink<Macro, MacroAttributeChangeEventArgs> link in links)
            {
                tmp.Add(link);
            }
            return tmp;
        }
        #endregion // Links
        #endregion // inherited

        // State
        #region State Handling functions
        /// <summary>
        /// Set a state
        /// </summary>
        private void SetState(MacroStateFlags more)
        {
            MacroStateFlags tmp = this.macroitemstate;
            // ORs the bit in. With one flag the state goes from 0 to 1 and propagates once; a
            // repeated call finds no change and does not propagate.
            tmp = (MacroStateFlags)((short)tmp | (short)more);

            if (macroitemstate != tmp)
            {
                macroitemstate = tmp;

                // propagate state change
                PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.Valid, this));
            }
        }

        /// <summary>
        /// Clear a state
        /// </summary>
        private void ResetState(MacroStateFlags less)
        {
            MacroStateFlags tmp = macroitemstate;
            // Clears the bit with AND NOT and propagates only when the state goes from 1 back to
            // 0.
            tmp = (MacroStateFlags)((short)tmp & ~(short)less);

            if (macroitemstate != tmp)
            {
                macroitemstate = tmp;

                // propagate state change
                PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.Valid, this));
            }
        }

        /// <summary>
        /// Main logic for validation
        /// </summary>
        protected override ElementEventArgs CheckAndSetState()
        {
            // A null ActionList counts as all actions valid. The recomputed flags replace the old
            // ones, a change is merged into the base result, and that result is propagated once if
            // anything changed.
            ElementEventArgs e = base.CheckAndSetState();
            MacroStateFlags newstate = MacroStateFlags.None;

            // check if all the actions are valid
            bool allActionsAreValid = true;
            if (this.ActionList != null)
            foreach (Action a in this.ActionList.GetActions())
            {
                if (a.Valid == false)
                {
                    allActionsAreValid = false;
                    break;
                }
            }

            if (allActionsAreValid == false)
            {
                newstate |= MacroStateFlags.InvalidActions;
            }

            //mark the state change
            if (macroitemstate != newstate)
            {
                macroitemstate = newstate;
                e.WhatChanged |= ElementEventArgs.ChangeFlags.Valid;
            }

            if (e.WhatChanged != 0)
            {
                PropagateState(e);
            }

            return e;
        }

        /// <summary>
        /// Propagate state
        /// </summary>
        protected override void PropagateState(ElementEventArgs e)
        {
            // Linked elements are told first, in registration order, and ElementStateChanged
            // subscribers after them.
            if (links != null)
            {
                for (int i = 0; i < links.Count; i++)
                {
                    links[i].OnTargetValidityChange(e);
                }
            }
            OnElementStateChanged(this, e);
        }

        /// <summary>
        /// get the Validity of the Element
        /// </summary>
        public override bool Valid
        {
            get
            {
                if (!base.Valid)
                {
                    return false;
                }

                // Both the base checks and the InvalidActions flag must pass for the macro to be
                // valid.
                return this.macroitemstate == MacroStateFlags.None;
            }
        }
        #endregion State Handling functions
    }
}
