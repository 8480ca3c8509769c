/*
 * Links an action to one macro and, through that macro's parent, to a macro category, and keeps a
 * set of flags that says whether both links are usable. Each change to a link goes through the
 * Macro or MacroCategory setter. The setter moves the reference registration from the old target
 * to the new one, rebuilds the flags in CheckAndSetState and raises MacroActionChanged. After
 * loading, the stored ids are turned into objects by ResolveAfterLoad. Linked targets call back
 * through the two ILink implementations to replace, drop or re-check a link, and copies can point
 * their links at elements copied in the same operation.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    ///     Stores the information required to select a specific macro from a specific macro category
    ///     together with caching for validity
    /// </summary>
    public class MacroAction
        : Action,
          CFInterfaces.ICfMacroAction,
          ILink<Macro, MacroAttributeChangeEventArgs>,
          ILink<MacroCategory, MacroCategoryAttributeChangeEventArgs>
    {
        #region Member Variables

        /// <summary>
        /// The category that holds this action's reference registration. The MacroCategory getter
        /// does not read this field; it returns the macro's parent instead.
        /// </summary>
        private MacroCategory category;
        private Macro         macro;
        /// <summary>
        /// Ids read at load time are kept here only until ResolveAfterLoad turns them into objects
        /// and sets them back to zero.
        /// </summary>
        private uint          categoryId;
        private uint          macroId;

        #endregion


        #region Constructors

        /// <summary>
        ///     MacroAction constructor
        /// </summary>
        public MacroAction(DataManager dataManager, uint id)
            : base(dataManager, id)
        {
            // Both links start empty, which matches the initial flag value DefaultState
            // (CategoryNotSet | MacroNotSet).
            this.category = null;
            this.macro = null;
        }

        #endregion

        #region Events

        public event EventHandler<MacroActionAttributeChangeEventArgs> MacroActionChanged;

        protected virtual void OnMacroActionChanged(object sender, MacroActionAttributeChangeEventArgs e)
        {
            // Listeners are notified only while Changeable is true. The Macro setter turns it off
            // during its nested category assignment, so that assignment raises no event of its
            // own.
            if (this.Changeable && MacroActionChanged != null)
            {
                this.MacroActionChanged(sender, e);
            }
        }

        #endregion

        #region Functions

        /// <summary>
        ///     Notify implementation
        /// </summary>
        public virtual void Notify(MacroActionAttributeChangeEventArgs args)
        {
            // Changeable is forced on and left on, so this event is raised even if notifications
            // were off before the call.
            this.Changeable = true;
            this.OnMacroActionChanged(this, args);
        }

        /// <summary>
        ///     Gets the type of the action
        /// </summary>
        public override ActionType Type
        {
            get { return ActionType.Macro; }
        }

        /// <summary>
        ///     Gets the type of the element
        /// </summary>
        public override ElementType ElementType
        {
            get { return ElementType.MacroAction; }
        }

        /// <summary>
        ///     Creates a copy of this element.
        /// </summary>
        /// <returns>The new copy</returns>
        public override Element CreateCopy(DataManager usedatamanager)
        {
            // With no target DataManager no copy is made, and null is returned instead of an
            // exception.
            if (usedatamanager == null)
            {
                return null;
            }
            MacroAction elem = usedatamanager.CreateMacroAction();
            // The category is assigned first, but the Macro setter then sets it again from the
            // macro's parent whenever that parent is a MacroCategory.
            elem.MacroCategory = this.MacroCategory;
            elem.Macro = this.Macro;
            return elem;
        }

        /// <summary>
        ///     Creates a copy of this element.
        /// </summary>
        /// <param name="substitutiontable">
        ///     Substitution table used to solve links that are not entirely
        ///     copied.
        /// </param>
        /// <returns>The new copy.</returns>
        public override Element CreateCopy(DataManager usedatamanager,
                                           Dictionary<Element, Element> substitutiontable)
        {
            if (usedatamanager == null)
            {
                return null;
            }
            MacroAction elem = usedatamanager.CreateMacroAction();
            // If the linked category was copied in the same operation, the copy links to that new
            // category; otherwise it shares the original. The `as` cast gives null if the
            // substitute is not a MacroCategory.
            if (substitutiontable != null && this.category != null &&
                substitutiontable.ContainsKey(this.category))
            {
                elem.MacroCategory = substitutiontable[this.category] as MacroCategory;
            }
            else
            {
                elem.MacroCategory = this.MacroCategory;
            }
            if (substitutiontable != null && this.macro != null && substitutiontable.ContainsKey(this.macro))
            {
                elem.Macro = substitutiontable[this.macro] as Macro;
            }
            else
            {
                elem.Macro = this.Macro;
            }
            return elem;
        }

        /// <summary>
        ///     Substitute all links found in the table with the element in the table
        /// </summary>
        /// <param name="substitutiontable">Substitution table used to resolve links</param>
        public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
        {
            // Links are replaced in place through the setters, so references are re-registered and
            // change events fire. The table must be non-null, because ContainsKey is called on it
            // directly.
            if (this.category != null && substitutiontable.ContainsKey(this.category))
            {
                MacroCategory = substitutiontable[this.category] as MacroCategory;
            }
            if (this.macro != null && substitutiontable.ContainsKey(this.macro))
            {
                Macro = substitutiontable[this.macro] as Macro;
            }
        }

        /// <summary>
        ///     Clears all links that point to elements in other datamanagers
        /// </summary>
        public override void ClearExternalLinks()
        {
            // A link is external when its target belongs to another DataManager. Clearing it
            // through the setter also removes this action's reference from that target.
            if (((ILink<MacroCategory, MacroCategoryAttributeChangeEventArgs>) this).IsTargetExternal())
            {
                this.MacroCategory = null;
            }

            if (((ILink<Macro, MacroAttributeChangeEventArgs>) this).IsTargetExternal())
            {
                this.Macro = null;
            }
        }

        /// <summary>
        ///     Gets the MacroActivity-Id of the MacroCategory of the Macro that
        ///     belongs to this MacroAction.
        /// </summary>
        public UInt32 ActivityId
        {
            get
            {
                // Walks macro, then parent category, then that category's parent MacroActivity.
                // The result is 0 if any level is missing, deleted or removed. For example, a live
                // macro whose category has been removed gives 0 even though the activity still
                // exists.
                MacroCategory category = this.MacroCategory;

                if (category != null && !category.Deleted && !category.Removed)
                {
                    MacroActivity activity = category.Parent as MacroActivity;

                    if (activity != null && !activity.Deleted && !activity.Removed)
                    {
                        return activity.Id;
                    }
                }

                return 0;
            }
            set { this.categoryId = value; }
        }

        /// <summary>
        ///     Gets the MacroCategory-Id of the Macro that belongs to this
        ///     MacroAction.
        /// </summary>
        public UInt32 CategoryId
        {
            get
            {
                // Returns 0 when there is no macro, when the macro's parent is not a
                // MacroCategory, or when that category is deleted or removed.
                MacroCategory category = this.MacroCategory;

                if (category != null && !category.Deleted && !category.Removed)
                {
                    return category.Id;
                }

                return 0;
            }
            set { this.categoryId = value; }
        }

        /// <summary>
        ///     Gets the Macro-Id of the Macro that belongs to this MacroAction.
        /// </summary>
        public UInt32 MacroId
        {
            get
            {
                Macro macro = this.Macro;

                // A deleted or removed macro reports id 0, the same as a macro that was never set.
                if (macro != null && !macro.Deleted && !macro.Removed)
                {
                    return this.macro.Id;
                }

                return 0;
            }
            set { this.macroId = value; }
        }

        public bool GetValid()
        {
            return this.Valid;
        }

        /// <summary>
        ///     Gets or sets the parent of the macro action
        /// </summary>
        public MacroCategory MacroCategory
        {
            get
            {
                // The category is derived from the macro. So with no macro this returns null, even
                // if the category field holds a value, as it can after ResolveAfterLoad assigns
                // the category before the macro.
                if (this.macro == null)
                {
                    return null;
                }
                else
                {
                    return this.macro.Parent as MacroCategory;
                }
            }
            set
            {
                // Assigning the current value does nothing, so no reference is removed or added
                // twice and no event is raised.
                if (this.category == value)
                {
                    return; // harmless
                }
                // The old target drops its reference before the new target gets one, so each
                // category's reference list contains only the actions that currently link to it.
                if (this.category != null)
                {
                    this.category.RemoveReference(this);
                }
                this.category = value;
                if (this.category != null)
                {
                    this.category.AddReference(this);
                }
                // Flags are rebuilt before the event is raised, so handlers already see the new
                // validity.
                CheckAndSetState();
                MacroActionAttributeChangeEventArgs args =
                    new MacroActionAttributeChangeEventArgs(MacroActionAttributeChangeEventArgs.ChangeFlags.Target);
                OnMacroActionChanged(this, args);
            }
        }

        /// <summary>
        ///     Gets or sets the link to the macro
        /// </summary>
        public Macro Macro
        {
            get { return this.macro; }
            set
            {
                if (this.macro == value)
                {
                    return; // Harmless
                }
                if (this.macro != null)
                {
                    this.macro.RemoveReference(this);
                }
                this.macro = value;
                if (this.macro != null)
                {
                    this.macro.AddReference(this);
                    // Notifications are paused while the category follows the new macro's parent,
                    // then restored. Setting a macro therefore raises only the one event at the
                    // end of this setter.
                    bool temp = this.Changeable;
                    this.Changeable = false;
                    MacroCategory category = this.macro.Parent as MacroCategory;
                    if (category != null)
                    {
                        // Only a parent that is a MacroCategory is adopted. Otherwise the category
                        // field keeps its previous value.
                        this.MacroCategory = category;
                    }
                    this.Changeable = temp;
                }
                // This also runs when the macro is cleared; in that case only the MacroNotSet flag
                // is left.
                CheckAndSetState();
                MacroActionAttributeChangeEventArgs args =
                    new MacroActionAttributeChangeEventArgs(MacroActionAttributeChangeEventArgs.ChangeFlags.Target);
                OnMacroActionChanged(this, args);
            }
        }

        /// <summary>
        ///     Resolve IDs after load
        /// </summary>
        public override void ResolveAfterLoad()
        {
            // The category is resolved before the macro, and the Macro setter may then replace it
            // with the macro's parent. The ids are reset to zero once they have been used, and the
            // base class resolves last.
            this.MacroCategory = DataManager.LookupMacroCategory(this.categoryId);
            this.Macro = DataManager.LookupMacro(this.macroId);
            this.categoryId = 0;
            this.macroId = 0;
            base.ResolveAfterLoad();
        }

        /// <summary>
        ///     Returns true if the instance is valid
        /// </summary>
        public override bool Valid
        {
            get
            {
                // The action is valid only if the base element is valid and no macro flag is set.
                if (!base.Valid)
                {
                    return false;
                }
                return this.macroflags == MacroActionStateFlags.None;
            }
        }

        /// <summary>
        ///     Returns a string describing the reason why the instance is not valid
        ///     or an empty string if it is valid
        /// </summary>
        public override string ValidityReason
        {
            get
            {
                // Only one reason is returned, checked in this order: the base reason, category
                // not available, category not set, macro not available, macro not set. For
                // example, a deleted macro whose category is also deleted reports the category
                // reason.
                if (!base.Valid)
                {
                    return base.ValidityReason;
                }
                if (this.CategoryNotAvailable)
                {
                    return GetValidityReason(MacroActionStateFlags.CategoryNotAvailable);
                }
                if (this.CategoryNotSet)
                {
                    return GetValidityReason(MacroActionStateFlags.CategoryNotSet);
                }
                if (this.MacroNotAvailable)
                {
                    return GetValidityReason(MacroActionStateFlags.MacroNotAvailable);
                }
                if (this.MacroNotSet)
                {
                    return GetValidityReason(MacroActionStateFlags.MacroNotSet);
                }
                return "";
            }
        }

        /// <summary>
        ///     Utility for getting validity string
        /// </summary>
        protected string GetValidityReason(MacroActionStateFlags state)
        {
            // Only a single flag maps to a localized resource string. A combined value such as
            // DefaultState falls through to the default and gives an empty string.
            switch (state)
            {
                case MacroActionStateFlags.CategoryNotAvailable:
                    return Program.RM.GetString("Warning_Macro_CategoryNotAvailable");

                case MacroActionStateFlags.CategoryNotSet:
                    return Program.RM.GetString("Warning_Macro_CategoryNotSet");

                case MacroActionStateFlags.MacroNotAvailable:
                    return Program.RM.GetString("Warning_Macro_MacroNotAvailable");

                case MacroActionStateFlags.MacroNotSet:
                    return Program.RM.GetString("Warning_Macro_MacroNotSet");

                default:
                    return "";
            }
        }

        /// <summary>
        /// Adds bits to the flags and tells the parent and listeners only if the value actually
        /// changed.
        /// </summary>
        private void SetState(MacroActionStateFlags more)
        {
            MacroActionStateFlags newState = this.macroflags;
            newState |= more;
            if (this.macroflags != newState)
            {
                this.macroflags = newState;
                PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.ChildState, this));
            }
        }

        /// <summary>
        /// Removes bits from the flags. Like SetState, it propagates only on a real change.
        /// </summary>
        private void ResetState(MacroActionStateFlags less)
        {
            MacroActionStateFlags newState = this.macroflags;
            newState &= ~less;
            if (this.macroflags != newState)
            {
                this.macroflags = newState;
                PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.ChildState, this));
            }
        }

        /// <summary>
        /// Flags are rebuilt from scratch using only the macro and its parent; the category field
        /// is not consulted. For example, a live macro whose parent is deleted gives
        /// CategoryNotAvailable (0x2). No macro gives only MacroNotSet (0x4), so the default 0x5
        /// loses CategoryNotSet.
        /// </summary>
        protected override ElementEventArgs CheckAndSetState()
        {
            ElementEventArgs args = base.CheckAndSetState();
            MacroActionStateFlags newState = MacroActionStateFlags.None;
            if (this.macro == null)
            {
                newState |= MacroActionStateFlags.MacroNotSet;
            }
            else
            {
                if (this.macro.Deleted || this.macro.Removed)
                {
                    newState |= MacroActionStateFlags.MacroNotAvailable;
                }
                if (this.macro.Parent == null)
                {
                    newState |= MacroActionStateFlags.CategoryNotSet;
                }
                else if (this.macro.Parent.Deleted || this.macro.Parent.Removed)
                {
                    newState |= MacroActionStateFlags.CategoryNotAvailable;
                }
            }
            // ChildState is added to the base result only when these flags changed. Propagation
            // happens if either the base class or this class reported a change.
            if (this.macroflags != newState)
            {
                this.macroflags = newState;
                args.WhatChanged |= ElementEventArgs.ChangeFlags.ChildState;
            }
            if (args.WhatChanged != ElementEventArgs.ChangeFlags.NoChange)
            {
                PropagateState(args);
            }
            return args;
        }

        protected override void PropagateState(ElementEventArgs e)
        {
            // The parent element learns of the change before this element's own state listeners.
            if (parent != null)
            {
                parent.ChildStateChanged(e);
            }
            OnElementStateChanged(this, e);
        }

        #region Implementation of ILink<Macro>

        /// <summary>
        /// An empty link counts as internal, so ClearExternalLinks leaves it alone.
        /// </summary>
        bool ILink<Macro, MacroAttributeChangeEventArgs>.IsTargetExternal()
        {
            if (this.macro == null)
            {
                return false;
            }
            return !(this.macro.DataManager == DataManager);
        }

        /// <summary>
        /// Replacement goes through the setter, so references, flags and the change event are all
        /// updated. The link is replaced only if it currently points to the original.
        /// </summary>
        public void ReplaceTarget(Macro original, Macro replacement)
        {
            if (this.macro == original)
            {
                this.Macro = replacement;
            }
        }

        public void DropReference(Macro target)
        {
            if (this.macro == target)
            {
                this.Macro = null;
            }
        }

        /// <summary>
        /// A change to the target's validity or attributes can change Deleted, Removed or Parent,
        /// so the flags are rebuilt.
        /// </summary>
        public void OnTargetValidityChange(ElementEventArgs args)
        {
            CheckAndSetState();
        }

        public void OnTargetAttributeChange(ElementEventArgs args)
        {
            CheckAndSetState();
        }

        /// <summary>
        /// Only a macro name change is passed on, as a Target change, and only while Changeable is
        /// true. Other attribute changes raise nothing here.
        /// </summary>
        public void OnTargetAttributeChange(MacroAttributeChangeEventArgs args)
        {
            if (args.NameChanged)
            {
                OnMacroActionChanged(this, new MacroActionAttributeChangeEventArgs(MacroActionAttributeChangeEventArgs.ChangeFlags.Target));
            }
        }

        #endregion

        #region Implementation of ILink<MacroCategory>

        bool ILink<MacroCategory, MacroCategoryAttributeChangeEventArgs>.IsTargetExternal()
        {
            if (this.category == null)
            {
                return false;
            }
            return !(this.category.DataManager == DataManager);
        }

        /// <summary>
        /// Calls made through either ILink interface reach these explicit implementations rather
        /// than the public OnTargetValidityChange. These also raise a Target change event after
        /// rebuilding the flags.
        /// </summary>
        void ILink<MacroCategory, MacroCategoryAttributeChangeEventArgs>.OnTargetValidityChange(
            ElementEventArgs args)
        {
            CheckAndSetState();
            MacroActionAttributeChangeEventArgs myargs = new MacroActionAttributeChangeEventArgs(MacroActionAttributeChangeEventArgs.ChangeFlags.Target);
            OnMacroActionChanged(this, myargs);
        }

        void ILink<Macro, MacroAttributeChangeEventArgs>.OnTargetValidityChange(ElementEventArgs args)
        {
            CheckAndSetState();
            MacroActionAttributeChangeEventArgs myargs = new MacroActionAttributeChangeEventArgs(MacroActionAttributeChangeEventArgs.ChangeFlags.Target);
            OnMacroActionChanged(this, myargs);
        }
        
        public void ReplaceTarget(MacroCategory original, MacroCategory replacement)
        {
            if (this.category == original)
            {
                this.MacroCategory = replacement;
            }
        }

        public void DropReference(MacroCategory target)
        {
            if (this.category == target)
            {
                this.MacroCategory = null;
            }
        }

        public void OnTargetAttributeChange(MacroCategoryAttributeChangeEventArgs args)
        {
            if (args.NameChanged)
            {
                OnMacroActionChanged(this, new MacroActionAttributeChangeEventArgs(MacroActionAttributeChangeEventArgs.ChangeFlags.Target));
            }
        }

        #endregion

        #endregion

        #region State

        /// <summary>
        ///     State information
        /// </summary>
        [Flags]
        public enum MacroActionStateFlags : short
        {
            /// <summary>
            /// Single-bit values so that several problems can be held at once. DefaultState
            /// combines 0x1 and 0x4 into 0x5.
            /// </summary>
            None = 0x0,
            CategoryNotSet = 0x1,
            CategoryNotAvailable = 0x2,
            MacroNotSet = 0x4,
            MacroNotAvailable = 0x8,
            DefaultState = CategoryNotSet | MacroNotSet,
        }

        public bool CategoryNotSet
        {
            get { return (this.macroflags & MacroActionStateFlags.CategoryNotSet) == MacroActionStateFlags.CategoryNotSet; }
        }

        public bool CategoryNotAvailable
        {
            get { return (this.macroflags & MacroActionStateFlags.CategoryNotAvailable) == MacroActionStateFlags.CategoryNotAvailable; }
        }

        public bool MacroNotSet
        {
            get { return (this.macroflags & MacroActionStateFlags.MacroNotSet) == MacroActionStateFlags.MacroNotSet; }
        }

        public bool MacroNotAvailable
        {
            get { return (this.macroflags & MacroActionStateFlags.MacroNotAvailable) == MacroActionStateFlags.MacroNotAvailable; }
        }

        /// <summary>
        /// Starts as DefaultState, so a new action reads as invalid until CheckAndSetState runs
        /// with a macro set.
        /// </summary>
        private MacroActionStateFlags macroflags = MacroActionStateFlags.DefaultState;

        #endregion
    }
}
