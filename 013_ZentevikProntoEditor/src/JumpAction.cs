/*
 * Models a jump action that targets an activity or a page and keeps two-way links with that
 * target. Setting a target removes this action from the old target's references and adds it to the
 * new one's, so the target can later call the ILink members to drop, replace or revalidate the
 * link. The type and target setters recompute a cached validity bit set through CheckAndSetState,
 * which passes any change to the parent and to element-state listeners. They then raise
 * JumpActionChanged unless raiseEvents is off. On load only numeric ids are stored;
 * ResolveAfterLoad turns them into object links through the DataManager and then zeroes them.
 * OverlayAction reuses all of this with a Page type and different display defaults.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.XPath;

namespace Zentevik.Pronto.Editor
{
    public class JumpAction : Action
        , CFInterfaces.ICfJumpAction
        , ILink<Activity, ActivityAttributeChangeEventArgs>
        , ILink<Page, PageAttributeChangeEventArgs>
    {
        public event EventHandler<JumpActionAttributeChangeEventArgs> JumpActionChanged;

        #region construction and destruction
        /// <summary>
        /// A new action is a Home jump with no activity or page and zero load ids. OverlayAction's
        /// constructor then overrides the type and both display modes.
        /// </summary>
        public JumpAction(DataManager dataManager, uint id) : base(dataManager, id)
        {
            activity   = null;
            page       = null;
            type       = JumpActionType.Home;
            activityId = 0;
            pageId     = 0;
            OverlayDisplayMode = OverlayDisplayMode.Jump;
            JumpTransitionMode = JumpTransitionMode.UseAnimationMode;
        }

        protected override void Dispose(bool disposing)
        {
            // The disposed guard turns repeated calls into no-ops. The finally block makes sure
            // base cleanup runs and the flag is set even if RemoveReference throws.
            if(!disposed)
            {
                try
                {
                    if(disposing)
                    {
                        // Removing our self from the references list of our Activity and Page
                        // members must be done first.
                        if(activity!=null)
                        {
                            // The fields are nulled directly rather than through the setters, so
                            // no CheckAndSetState or change event fires during disposal.
                            activity.RemoveReference(this);
                            activity=null;
                        }
                        if(page!=null)
                        {
                            page.RemoveReference(this);
                            page=null;
                        }
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                    disposed=true;
                }
            }
        }
        #endregion
        #region attributes
        /// <summary>
        /// Decides which stored target is meaningful: the Activity and Page getters, the validity
        /// check, load resolution and copying all switch on it.
        /// </summary>
        private JumpActionType type;
        #endregion
        #region ICfJumpAction Members

        public JumpActionType JumpType
        {
            get
            {
                return type;
            }

            set
            {
                // Changing the type re-evaluates validity, because which target is required
                // depends on the type. The stored activity and page links are kept, so switching
                // back to a type restores its target.
                if(type == value)
                {
                    //no change
                    return;
                }
                type = value;
                CheckAndSetState();
                JumpActionAttributeChangeEventArgs ca = new JumpActionAttributeChangeEventArgs(JumpActionAttributeChangeEventArgs.ChangeFlags.JumpType);
                OnJumpActionChanged(this, ca);
            }
        }
        #endregion // ICfJumpAction Members

        #region Implementation of ILink<Activity, ActivityAttributeChangeEventArgs>

        public Activity Activity
        {
            get
            {
                // For a Page jump the activity comes from the page's parent, not from the stored
                // activity field. For Home and any other type it returns null, even when a link is
                // stored.
                switch(type)
                {
                    case JumpActionType.Activity:
                        return activity;
                    case JumpActionType.Page:
                        // get the activity link from page link
                        if(page!=null)
                        {
                            return page.Parent as Activity;
                        }
                        break;
                }
                return null;
            }

            set
            {
                // This reference bookkeeping is what lets the target call DropReference,
                // ReplaceTarget or OnTargetValidityChange on this action. Assigning the same
                // activity returns early, so no duplicate reference is added.
                if(activity == value)
                {
                    //no change
                    return;
                }

                //remove the reference to the old target
                if(activity != null)
                {
                    activity.RemoveReference(this);
                }

                //update the target
                activity = value;

                //setup a new reference to the new target
                if(activity != null)
                {
                    activity.AddReference(this);
                }

                // Validity is recomputed before the event is raised, so handlers already see the
                // new state.
                CheckAndSetState();


                //send a change notification
                JumpActionAttributeChangeEventArgs ca = new JumpActionAttributeChangeEventArgs(JumpActionAttributeChangeEventArgs.ChangeFlags.Target);
                OnJumpActionChanged(this, ca);

            }
        }

        public virtual Page Page
        {
            get
            {
                // Only Page jumps expose the page. For an Activity jump a leftover page link stays
                // stored but is hidden here.
                if(JumpType == JumpActionType.Page)
                {
                    return page;
                }
                return null;
            }

            set
            {
                if(page == value)
                {
                    //same anyway, nothing to do
                    return;
                }

                //remove the reference to the old target
                if(page != null)
                {
                    page.RemoveReference(this);
                }

                //update the target
                page = value;

                //setup a new reference to the new target
                if(page != null)
                {
                    page.AddReference(this);

                    // if page has an activity as its parent, set this.Activity to it
                    // prevent processing change notifications for the duration
                    bool oldValue = raiseEvents;
                    raiseEvents = false;
                    Activity activity = page.Parent as Activity;
                    if (activity != null)
                    {
                        // Copying the page's parent keeps the activity field consistent with the
                        // page, so switching the type to Activity later targets that parent. The
                        // nested Target event is silenced by raiseEvents, which leaves one event
                        // at the end. When the page is cleared, or its parent is not an Activity,
                        // the stored activity is left as it was.
                        this.Activity = activity;
                    }
                    raiseEvents = oldValue; 
                }

                CheckAndSetState();

                //send a change notification
                JumpActionAttributeChangeEventArgs ca = new JumpActionAttributeChangeEventArgs(JumpActionAttributeChangeEventArgs.ChangeFlags.Target);
                OnJumpActionChanged(this, ca);
            }
        }
        #endregion // Implementation of ILink<Activity, ActivityAttributeChangeEventArgs>

        #region ICfJumpAction properties
        public uint ActivityId
        {
            get
            {
                // Reports the id of the live target, or 0 when no activity applies or it is
                // deleted or removed. The setter only stores a load-time id in the field, so
                // ActivityId = 7 on a fresh action still reads back 0 until ResolveAfterLoad links
                // an object.
                Activity activity = this.Activity;
                if(activity != null && !activity.Deleted && !activity.Removed)
                {
                    return activity.Id;
                }
                return 0;
            }
            set
            {
                this.activityId = value;
            }
        }

        public uint PageId
        {
            get
            {
                // Follows the same pattern as ActivityId: the result is nonzero only when JumpType
                // is Page and the page is neither deleted nor removed.
                Page page = this.Page;
                if(page != null && !page.Deleted && !page.Removed)
                {
                    return page.Id;
                }
                return 0;
            }
            set
            {
                this.pageId = value;
            }
        }

        public void GetActivity(out CFInterfaces.ICfActivity cfActivity)
        {
            // Filters like ActivityId but hands out null instead of 0 for a missing or unavailable
            // target; GetPage below does the same for the page.
            Activity activity = this.Activity;
            if(activity != null && !activity.Deleted && !activity.Removed)
            {
                cfActivity = activity;
            }
            else
            {
                cfActivity = null;
            }
        }
        public void GetPage(out CFInterfaces.ICfPage cfPage)
        {
            Page activity = this.Page;
            if(activity != null && !activity.Deleted && !activity.Removed)
            {
                cfPage = activity;
            }
            else
            {
                cfPage = null;
            }
        }
        #endregion ICfJumpAction properties

        #region Jump overlay properties

        /// <summary>
        /// The display and transition modes do not affect validity, so these setters only raise
        /// their own change flag.
        /// </summary>
        public OverlayDisplayMode OverlayDisplayMode
        {
            get
            {
                return overlayDisplayMode;
            }
            set
            {
                if(overlayDisplayMode == value)
                {
                    return;
                }
                overlayDisplayMode = value;
                JumpActionAttributeChangeEventArgs ca = new JumpActionAttributeChangeEventArgs(JumpActionAttributeChangeEventArgs.ChangeFlags.OverlayDisplayMode);
                OnJumpActionChanged(this, ca);
            }
        }

        public JumpTransitionMode JumpTransitionMode
        {
            get
            {
                return jumpTransitionMode;
            }
            set
            {
                if(jumpTransitionMode == value)
                {
                    return;
                }
                jumpTransitionMode = value;
                JumpActionAttributeChangeEventArgs ca = new JumpActionAttributeChangeEventArgs(JumpActionAttributeChangeEventArgs.ChangeFlags.TransitionMode);
                OnJumpActionChanged(this, ca);
            }
        } 
        #endregion Jump overlay properties


        #region Attributes
        /// <summary>
        /// Raw link targets. The public getters filter them by JumpType, so code that needs the
        /// stored link (dispose, copying, ILink callbacks) reads these fields directly.
        /// </summary>
        private Activity activity;
        /// <summary>
        /// activityId and pageId hold only the ids read at load, until ResolveAfterLoad resolves
        /// them and sets them to 0.
        /// </summary>
        protected uint activityId;

        private Page page;
        protected uint pageId;

        private OverlayDisplayMode overlayDisplayMode;
        private JumpTransitionMode jumpTransitionMode;

        #endregion
        #region Special functions


        #region Additional behaviour not related to attributes

        /// <summary>
        /// Lookup the activity and page that was specified by id on load
        /// </summary>
        public override void ResolveAfterLoad()
        {
            // Page jumps set the activity before the page. The Page setter then replaces the
            // activity with the page's parent when that parent is an Activity, so the loaded page
            // wins over a mismatched activity id.
            switch (JumpType)
            {
                case JumpActionType.Activity:
                    {
                        this.Activity = DataManager.LookupActivity(activityId);
                        this.Page = null;
                    }
                    break;
                case JumpActionType.Page:
                    {
                        this.Activity = DataManager.LookupActivity(activityId);
                        this.Page = DataManager.LookupPage(pageId);
                    }
                    break;
                default:
                    {
                        this.Activity = null;
                        this.Page = null;
                    }
                    break;
            }
            //cleanup ids
            activityId = 0;
            pageId = 0;


            // Base resolution runs last, after the links are in place.
            base.ResolveAfterLoad();
        }

        #endregion //Additional behaviour not related to attributes

        #endregion special functions

        #region Overrides of Element

        public override ElementType ElementType
        {
            get { return ElementType.JumpAction; }
        }

        #region validity behaviour 
        /// <summary>
        /// Validity problems as bits. The action is valid only when no bit is set, and several bits
        /// can be set at once.
        /// </summary>
        [Flags]
            public enum JumpActionStateFlags : short
        {
            None = 0,
            ActivityNotSet           = 0x01,
            ActivityNotAvailable     = 0x02,
            PageNotSet               = 0x04,
            PageNotAvailable         = 0x08,
            NotAllowed               = 0x10,
        }

        /// <summary>
        /// Cached result of the last CheckAndSetState; Valid, ValidityReason and the flag
        /// properties read it rather than recomputing it.
        /// </summary>
        private JumpActionStateFlags jumpactionstate;

        public override string ValidityReason
        {
            get
            {
                // Base reasons take precedence. After that, one message is chosen in a fixed
                // priority: NotAllowed, PageNotSet, PageNotAvailable, ActivityNotSet,
                // ActivityNotAvailable. For example, state 0x14 (NotAllowed | PageNotSet) shows
                // only the NotAllowed message. The result is an empty string when no flag is set.
                if (base.Valid == false)
                {
                    return base.ValidityReason;
                }

                if (NotAllowed)
                {
                    return GetValidityReason(JumpActionStateFlags.NotAllowed);
                }

                if (PageNotSet)
                {
                    return GetValidityReason(JumpActionStateFlags.PageNotSet);
                }

                if (PageNotAvailable)
                {
                    return GetValidityReason(JumpActionStateFlags.PageNotAvailable);
                }

                if (ActivityNotSet)
                {
                    return GetValidityReason(JumpActionStateFlags.ActivityNotSet);
                }

                if (ActivityNotAvailable)
                {
                    return GetValidityReason(JumpActionStateFlags.ActivityNotAvailable);
                }
                return "";
            }
        }

        /// <summary>
        /// Expects a single flag: a combined value such as 0x03 matches no case and yields an empty
        /// string. The messages are looked up by key in the program's resource manager.
        /// </summary>
        protected virtual string GetValidityReason(JumpActionStateFlags state)
        {
            switch (state)
            {
                case JumpActionStateFlags.ActivityNotAvailable: return Program.RM.GetString("Warning_Jump_ActivityNotAvailable");    
                case JumpActionStateFlags.ActivityNotSet: return Program.RM.GetString("Warning_Jump_ActivityNotSet");           
                case JumpActionStateFlags.PageNotAvailable: return Program.RM.GetString("Warning_Jump_PageNotAvailable");    
                case JumpActionStateFlags.PageNotSet: return Program.RM.GetString("Warning_Jump_PageNotSet");           
                case JumpActionStateFlags.NotAllowed: return Program.RM.GetString("Warning_Jump_NotAllowed");  
                default: return "";
            }

        }

        public override bool Valid
        {
            get
            {
                if (base.Valid == false)
                {
                    return false;
                }

                return jumpactionstate == JumpActionStateFlags.None;
            }
        }

        public override ActionType Type
        {
            get { return ActionType.Jump; }
        }

        /// <summary>
        /// An activity owned by a different DataManager counts as external. ClearExternalLinks uses
        /// this check to cut links that cross data sets.
        /// </summary>
        bool ILink<Activity, ActivityAttributeChangeEventArgs>.IsTargetExternal()
        {
            if(activity == null) return false;
            return activity.DataManager != DataManager;
        }

        /// <summary>
        /// The Activity is no longer accessible because it is deleted or invisible.
        /// </summary>
        public void DropReference(Activity target) 
        {
            // Compares the raw field, so the drop also works while JumpType hides the activity.
            // Going through the setter also removes this action from the target's references and
            // revalidates it.
            if (activity == target)
            {
                this.Activity = null; // this is deleteing the link
            }
        }

        public void ReplaceTarget(Activity original, Activity replacement) 
        {
            if (activity == original)
            {
                this.Activity = replacement;
            }
        }

        /// <summary>
        /// A target's validity change can flip ActivityNotAvailable, so the state is recomputed. A
        /// Target change is announced even when the computed state stays the same.
        /// </summary>
        void  ILink<Activity, ActivityAttributeChangeEventArgs>.OnTargetValidityChange(ElementEventArgs args) 
        {
            this.CheckAndSetState(); //this will update states

            OnJumpActionChanged(this, new JumpActionAttributeChangeEventArgs(JumpActionAttributeChangeEventArgs.ChangeFlags.Target));
        }

        /// <summary>
        /// Only renames are forwarded, reported as a Target change; other activity attribute
        /// changes are ignored here.
        /// </summary>
        public void OnTargetAttributeChange(ActivityAttributeChangeEventArgs args) 
        {
            if(args.NameChanged)
            {
                OnJumpActionChanged(this, new JumpActionAttributeChangeEventArgs(JumpActionAttributeChangeEventArgs.ChangeFlags.Target));
            }
        }

        #endregion
        #region Implentation of ILink<Page, PageAttributeChangeEventArgs>

        /// <summary>
        /// Same ownership test as for the activity, applied to the raw page field.
        /// </summary>
        bool ILink<Page, PageAttributeChangeEventArgs>.IsTargetExternal()
        {
            if (page == null) return false;
            return (page.DataManager != DataManager);
        }

        public void ReplaceTarget(Page original, Page replacement)
        {
            if (page == original)
            {
                this.Page = replacement;
            }
        }

        /// <summary>
        /// Clearing the page leaves behind any activity link that the Page setter copied from the
        /// page's parent.
        /// </summary>
        public void DropReference(Page target)
        {
            if (page == target)
            {
                this.Page = null; // this is deleteing the link
            }
        }

        /// <summary>
        /// Mirrors the activity callback: recompute flags such as PageNotAvailable, then announce a
        /// Target change.
        /// </summary>
        void ILink<Page, PageAttributeChangeEventArgs>.OnTargetValidityChange(ElementEventArgs args)
        {
            this.CheckAndSetState(); //this will update states

            OnJumpActionChanged(this, new JumpActionAttributeChangeEventArgs(JumpActionAttributeChangeEventArgs.ChangeFlags.Target));
        }

        public void OnTargetAttributeChange(PageAttributeChangeEventArgs args)
        {
            if(args.NameChanged)
            {
                OnJumpActionChanged(this, new JumpActionAttributeChangeEventArgs(JumpActionAttributeChangeEventArgs.ChangeFlags.Target));
            }
        }


        #endregion

        #region Copy creation

        /// <summary>
        /// Create a copy of this JumpAction.
        /// <param name="usedatamanager">DataManager that should be used for the copy</param>
        /// </summary>
        public override Element CreateCopy(DataManager usedatamanager)
        {
            // Returns null without a DataManager. The type is copied first so the target lands
            // under the same type. Only the target that the type uses is copied, and the copy
            // links to the same activity or page object.
            if(usedatamanager == null)
            {
                return null;
            }

            JumpAction jumpActionCopy   = usedatamanager.CreateJumpAction();

            jumpActionCopy.JumpType     = type;

            switch(type)
            {
                case JumpActionType.Activity:
                {
                    jumpActionCopy.Activity   = activity;
                }
                break;

                case JumpActionType.Page:
                {
                    // For a Page jump the Page setter also fills the copy's activity from the
                    // page's parent.
                    jumpActionCopy.Page   = page;
                }
                break;

            }

            jumpActionCopy.JumpTransitionMode = this.JumpTransitionMode;
            jumpActionCopy.OverlayDisplayMode = this.OverlayDisplayMode;
            return jumpActionCopy;
        }

        /// <summary>
        /// Create a copy of this JumpAction.
        /// <param name="usedatamanager">DataManager that should be used for the copy</param>
        /// <param name="substitutiontable">Dictionary table containing all that should be exchanged when making the copy</param>
        /// </summary>
        public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
        {
            if(usedatamanager == null)
            {
                return null;
            }

            // Builds on the plain copy and then replaces targets that have an entry in the table,
            // with the setters moving references from the old to the new target. A table entry
            // that is not of the expected type leaves the link null. Because CreateCopy is
            // virtual, an OverlayAction's plain copy has no page, and this switch supplies it.
            JumpAction jumpActionCopy   = (JumpAction)CreateCopy(usedatamanager);

            switch(type)
            {
                case JumpActionType.Activity:
                {
                    if(substitutiontable != null && activity != null && substitutiontable.ContainsKey(activity))
                    {
                        jumpActionCopy.Activity = substitutiontable[activity]as Activity;
                    }
                    else
                    {
                        jumpActionCopy.Activity = activity;
                    }
                }
                break;

                case JumpActionType.Page:
                {
                    if(substitutiontable != null && page != null && substitutiontable.ContainsKey(page))
                    {
                        jumpActionCopy.Page = substitutiontable[page]as Page;
                    }
                    else
                    {
                        jumpActionCopy.Page = page;
                    }
                }
                break;

            }
            return jumpActionCopy;
        }

        /// <summary>
        /// Substitutes any linked Element with its replacement, according to the table provided
        /// </summary>
        /// <param name="substitutiontable">Dictionary of Elements to substitute</param>
        public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
        {
            // Checks both raw fields regardless of JumpType, and substituting the page may also
            // replace the activity through the page's parent. A null table throws here, unlike in
            // CreateCopy.
            if(activity != null && substitutiontable.ContainsKey(activity))
            {
                Activity = substitutiontable[activity] as Activity;
            }

            if(page != null && substitutiontable.ContainsKey(page))
            {
                Page = substitutiontable[page] as Page;
            }
        } 
        #endregion Copy creation

        #region Adjust all change notification 
        /// <summary>
        /// Adjust all change notification 
        /// </summary>
        public virtual void Notify(JumpActionAttributeChangeEventArgs args)
        {
            // Turns raiseEvents on before raising and leaves it on afterwards, so events that were
            // suppressed earlier flow again.
            raiseEvents = true;
            OnJumpActionChanged(this, args);
        }

        #endregion Adjust all change notification 

        #region Clearing references that might be external

        public override void ClearExternalLinks()
        {
            // The casts are needed because both IsTargetExternal methods are explicit interface
            // implementations. Clearing goes through the setters, so the external targets also
            // lose their reference to this action.
            if (((ILink<Activity, ActivityAttributeChangeEventArgs>)this).IsTargetExternal())
            {
                Activity = null;
            }
    
            if (((ILink<Page, PageAttributeChangeEventArgs>)this).IsTargetExternal())
            {
                Page = null;
            }
        }

        #endregion Clearing references that might be external

        /// <summary>
        /// Check our referenced elements to see if everything is okay.
        /// Adjust our valid state accordingly if it is out of sync.
        /// </summary>
        protected override ElementEventArgs CheckAndSetState()
        {
            // Check our possible Child PropertyList's state.
            ElementEventArgs args = base.CheckAndSetState();
            // Starts from the base result and rebuilds all flags from scratch, so outdated flags
            // are dropped. Home and other types add no target flags. For example, an Activity jump
            // whose activity was deleted yields 0x02.
            JumpActionStateFlags state = JumpActionStateFlags.None;

            switch(type)
            {
                case JumpActionType.Activity:
                {
                    if(activity == null)
                    {
                        state |= JumpActionStateFlags.ActivityNotSet;
                    }
                    else if(activity.Deleted || activity.Removed)
                    {
                        state |= JumpActionStateFlags.ActivityNotAvailable;
                    }
        			break;

                }
                case JumpActionType.Page:
                {
                    // Type is virtual and OverlayAction reports Overlay, so an overlay never gets
                    // page flags, even without a page.
                    if (Type != ActionType.Overlay)
                    {
                        if (page == null)
                        {
                            state |= JumpActionStateFlags.PageNotSet;
                        }
                        else if (page.Deleted || page.Removed)
                        {
                            state |= JumpActionStateFlags.PageNotAvailable;
                        }
                    }
                    break;
                }
            }

            // Reads the NotAllowed bit from the previous state and carries it into the new one;
            // none of the checks above produce that bit.
            if(NotAllowed)
            {
                state |= JumpActionStateFlags.NotAllowed;
            }

            // Only a real change in the flags adds the validity bit. Any change, whether from here
            // or from the base, is then propagated once to the parent and to listeners.
            if(jumpactionstate != state)
            {
                jumpactionstate = state;
                args.WhatChanged |= ElementEventArgs.ChangeFlags.ValidityOfActionOrMacroItem;
            }


            if(args.WhatChanged != ElementEventArgs.ChangeFlags.NoChange)
            {
                PropagateState(args);
            }

            return args;

        }

        /// <summary>
        /// The parent is told first, then this action's element-state listeners.
        /// </summary>
        protected override void PropagateState(ElementEventArgs e)
        {
            if(parent != null)
            {
                parent.ChildStateChanged(e);
            }

            this.OnElementStateChanged(this, e);
        }

        /// <summary>
        /// Each flag property tests one bit of the cached state, so a combined state reports every
        /// bit that is set.
        /// </summary>
        protected bool ActivityNotSet
        {
            get { return (jumpactionstate & JumpActionStateFlags.ActivityNotSet) == JumpActionStateFlags.ActivityNotSet; }
        }

        protected bool ActivityNotAvailable
        {
            get { return (jumpactionstate & JumpActionStateFlags.ActivityNotAvailable) == JumpActionStateFlags.ActivityNotAvailable; }
        }

        protected bool PageNotSet
        {
            get { return (jumpactionstate & JumpActionStateFlags.PageNotSet) == JumpActionStateFlags.PageNotSet; }
        }

        protected bool PageNotAvailable
        {
            get { return (jumpactionstate & JumpActionStateFlags.PageNotAvailable) == JumpActionStateFlags.PageNotAvailable; }
        }

        protected bool NotAllowed
        {
            get { return (jumpactionstate & JumpActionStateFlags.NotAllowed) == JumpActionStateFlags.NotAllowed; }
        }

        #endregion Overrides of Element
        /// <summary>
        /// Events are skipped while raiseEvents is off; the Page setter relies on this to silence
        /// its nested Activity assignment.
        /// </summary>
        protected virtual void OnJumpActionChanged(object sender, JumpActionAttributeChangeEventArgs e)
        {
            if(raiseEvents && JumpActionChanged != null)
            {
                JumpActionChanged(sender, e);
            }
        }
    }

    /// <summary>
    /// Overlay variant that starts as a Page jump with toggle display. Because its Type is Overlay,
    /// CheckAndSetState never sets page flags for it.
    /// </summary>
    public class OverlayAction : JumpAction, CFInterfaces.ICfOverlayAction
    {
        public OverlayAction (DataManager dataManager, uint id) : base(dataManager, id)
        {
            JumpType = JumpActionType.Page;
            OverlayDisplayMode = OverlayDisplayMode.Toggle;
            JumpTransitionMode = JumpTransitionMode.SlideToCenterFromLeftAndRightEdges;
        }

        /// <summary>
        /// Copies only the type and the two modes, with no target link; the substitution overload
        /// of CreateCopy adds the page afterwards.
        /// </summary>
        public override Element CreateCopy(DataManager usedatamanager)
        {
            if(usedatamanager == null)
            {
                return null;
            }

            OverlayAction jumpActionCopy   = usedatamanager.CreateOverlayAction();

            jumpActionCopy.JumpType     = JumpType;
            jumpActionCopy.JumpTransitionMode = this.JumpTransitionMode;
            jumpActionCopy.OverlayDisplayMode = this.OverlayDisplayMode;
            return jumpActionCopy;
        }
        public override ActionType Type
        {
            get { return ActionType.Overlay; }
        }
    }
}
