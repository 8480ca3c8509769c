/*
 * Models a lighting-control activity tied to one Extender, a port on that extender and a list of
 * named scenes, and keeps a bit set of reasons why that tie cannot be used. The Extender setter,
 * the ExtenderPort setter and CheckAndSetState keep those flags in step with the extender's
 * presence, validity, deletion state and model, and with the port type; Valid, ValidityReason and
 * Icon read them. The activity registers itself with its extender through AddReference and
 * RemoveReference, and the extender calls back through the ILink members when it changes, is
 * replaced or goes away. During XML load only an extender id is stored, and ResolveAfterLoad must
 * run afterwards to turn it into the live reference. Attribute changes are announced on
 * LutronActivityAttributeChanged, which stays silent until the activity is marked alive.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;

using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// The lighting control activity class
    /// It has a reference to an Extender
    /// </summary>
    public sealed class LutronLightingActivity
        : Activity,
            ICfLutronLightingActivity,
            ILink<Extender, ExtenderAttributeChangeEventArgs>
    {
        //events
        #region events
        #region LutronActivityAttributeChanged
        private EventHandler<LutronActivityAttributeChangeEventArgs> lutronActivityAttributeChanged;

        /// <summary>
        /// The accessors are marked Synchronized, so adding and removing handlers lock on this
        /// instance; raising the event does not take that lock.
        /// </summary>
        public event EventHandler<LutronActivityAttributeChangeEventArgs> LutronActivityAttributeChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.lutronActivityAttributeChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.lutronActivityAttributeChanged -= value; }
        }

        /// <summary>
        /// Notifications are dropped while alive is false, so attribute changes made before Notify
        /// runs reach no subscriber.
        /// </summary>
        private void OnLutronActivityAttributeChanged(object sender, LutronActivityAttributeChangeEventArgs e)
        {
            if (this.alive)
            {
                if (this.lutronActivityAttributeChanged != null)
                {
                    lutronActivityAttributeChanged(sender, e);
                }
            }
        }
        #endregion // LutronActivityAttributeChanged
        #endregion //events

        /// <summary>
        /// Flags for the Lutron lighting activity validity
        /// </summary>
        [Flags]
        public enum LutronLightingActivityStateFlags : short
        {
            /// <summary>
            /// The activity is valid
            /// </summary>
            None = 0,

            /// <summary>
            /// The extender has not been set
            /// </summary>
            ExtenderNotSet = 1,

            /// <summary>
            /// The extender is not in the datamanager
            /// </summary>
            ExtenderNotAvailable = 2,

            /// <summary>
            /// The extender is not valid
            /// </summary>
            ExtenderNotValid = 4,

            /// <summary>
            /// The extender type is incorrect
            /// </summary>
            ExtenderTypeIncorrect = 8,

            /// <summary>
            /// The port type is incorrect
            /// </summary>
            PortTypeIncorrect = 16,
        }

        // private data
        #region Private data
        private Extender extender;
        /// <summary>
        /// Extender id read during load; ResolveAfterLoad looks it up, attaches the extender and
        /// then clears this field back to 0.
        /// </summary>
        private uint extenderId;
        /// <summary>
        /// Defaults to serial port 1 in the constructor; any type other than Serial raises
        /// PortTypeIncorrect.
        /// </summary>
        private ExtenderPort port;
        private Collection<LutronLightingActivityScene> scenes;
        /// <summary>
        /// Starts as ExtenderNotSet because no extender is attached yet, so a new activity is
        /// invalid until one is assigned. Bits combine, for example a deleted extender of the wrong
        /// model gives ExtenderNotAvailable|ExtenderTypeIncorrect = 2|8 = 10.
        /// </summary>
        private LutronLightingActivityStateFlags lutronlightingstate = LutronLightingActivityStateFlags.ExtenderNotSet;
        #endregion // Private data

        //csovers
        #region csovers
        public LutronLightingActivity(DataManager dataManager, uint id) : base(dataManager, id)
        {
            this.extender = null;
            // The fields are set directly, so no flags change and no event fires; a serial port
            // already passes the port check, so only ExtenderNotSet is flagged at start.
            this.port.Number = 1;
            this.port.Type = PortType.Serial;
            this.scenes = new Collection<LutronLightingActivityScene>();

            extenderId = 0;
        }
        #endregion // csovers

        //dispose
        #region Dispose
        protected override void Dispose(bool disposing)
        {
            // A second Dispose call does nothing, because disposed is set once the first call
            // finishes.
            if (!this.disposed)
            {
                try
                {
                    // The activity unregisters from the extender only on explicit disposal, so the
                    // extender stops calling back into it. The field is cleared directly,
                    // bypassing the Extender setter, so no flags change and no event is raised.
                    if (disposing && this.extender != null)
                    {
                        this.extender.RemoveReference(this);

                        this.extender = null;
                    }
                }
                finally
                {
                    // This runs in finally so the base cleanup and the disposed mark still happen
                    // if RemoveReference throws.
                    base.Dispose(disposing);

                    this.disposed = true;
                }
            }
        }
        #endregion // Dispose

        //Attributes
        #region Attributes
        public override ActivityType Type
        {
            get
            {
                return ActivityType.LutronLighting;
            }
        }

        public uint ExtenderId
        {
            get
            {
                // Reports the live extender's id, not the stored load-time id; it is 0 when no
                // extender is attached or the attached one is deleted.
                if (this.extender != null && this.extender.Deleted == false)
                {
                    return this.extender.Id;
                }
                return 0;
            }

            set
            {
                // Only records the id for ResolveAfterLoad and does not attach anything, so
                // reading ExtenderId straight after setting it still returns the current
                // extender's id or 0.
                this.extenderId = value;
            }
        }

        /// <summary>
        /// Gets/Sets the port on the associated Extender
        /// </summary>
        public ExtenderPort ExtenderPort
        {
            get
            {
                return this.port;
            }
            set
            {
                // An unchanged port returns early, so neither the flag update nor the ExtenderPort
                // event runs.
                if (port.IsSameAs(value))
                {
                    return;
                }

                port = value;

                // A serial port clears PortTypeIncorrect and any other type sets it. SetState and
                // ResetState propagate a validity change only when the bit actually flips.
                if (port.Type == PortType.Serial)
                {
                    ResetState(LutronLightingActivityStateFlags.PortTypeIncorrect);
                }
                else
                {
                    SetState(LutronLightingActivityStateFlags.PortTypeIncorrect);
                }

                LutronActivityAttributeChangeEventArgs args = new LutronActivityAttributeChangeEventArgs(LutronActivityAttributeChangeEventArgs.ChangeFlags.ExtenderPort);
                OnLutronActivityAttributeChanged(this, args);
            }
        }

        /// <summary>
        /// Gets the scenes
        /// </summary>
        public Collection<LutronLightingActivityScene> GetScenes()
        {
            // Returns a new collection holding the same scene items, so adding to or removing from
            // the result leaves the activity's own list unchanged.
            Collection<LutronLightingActivityScene> collection = new Collection<LutronLightingActivityScene>();
            LutronLightingActivityScene tmp;
            for (int i = 0; i < scenes.Count; i++)
            {
                tmp = scenes[i];
                collection.Add(tmp);
            }
            return collection;
        }

        /// <summary>
        /// Adds a scene to the lutron lighting activity.
        /// </summary>
        public void AddScene(ref LutronLightingActivityScene scene)
        {
            // Appends without checking for an existing scene id and raises no change event.
            // GetSceneName and SetSceneName act on the first scene whose id matches.
            scenes.Add(scene);
        }
        
        /// <summary>
        /// Get the Extender
        /// </summary>
        /// <param name="cfExtender"></param>
        public void GetExtender(out ICfExtender cfExtender)
        {
            // Hands out null for a deleted extender as well as a missing one, which is the same
            // rule ExtenderId follows.
            if( this.extender != null && this.extender.Deleted == false)
            {
                cfExtender = this.extender;
                return;
            }

            cfExtender = null;
        }
        #endregion // attributes

        //Utilities
        #region Utilities
        /// <summary>
        /// Resolves the external references hold on the LightingControlActivity
        /// during XML load
        /// </summary>
        public override void ResolveAfterLoad()
        {
            // resolve references (outside of the object itself)
            this.extender = DataManager.LookupExtender(extenderId);
            // An unknown id leaves extender null. AddReference registers this activity so the
            // extender can notify or drop it later. The field is assigned directly, so the
            // Extender setter's flag updates and change event do not run here.
            if (this.extender != null)
            {
                this.extender.AddReference(this);
            }
            // The pending id is cleared once it has been consumed, so the load-time value does not
            // linger.
            extenderId = 0;

            // This runs after the extender is resolved. Afterwards every hard key is made
            // non-configurable and every page is retyped as LutronLighting, whatever the loaded
            // data said.
            base.ResolveAfterLoad();

            for (int i = 0; i < hardKeys.Count; i++)
            {
                hardKeys[i].IsConfigurable = false;
            }

            for (int j = 0; j < pages.Count; j++)
            {
                pages[j].Type = PageType.LutronLighting;
            }
        }
        #endregion // Utilities

        //Base props
        #region Base Props
        public override ElementType ElementType
        {
            get
            {
                return ElementType.LutronLightingActivity;
            }
        }

        public override string ValidityReason
        {
            get
            {
                // Base problems take precedence over the Lutron flags. When several flags are set
                // only one reason is shown, in the fixed order ExtenderNotSet,
                // ExtenderNotAvailable, ExtenderNotValid, ExtenderTypeIncorrect,
                // PortTypeIncorrect. For example, a state of ExtenderNotValid|PortTypeIncorrect
                // (4|16 = 20) reports the ExtenderNotValid warning.
                if (!base.Valid)
                {
                    return base.ValidityReason;
                }

                if (ExtenderNotSet)
                {
                    return GetValidityReason(LutronLightingActivityStateFlags.ExtenderNotSet);
                }
                else if (ExtenderNotAvailable)
                {
                    return GetValidityReason(LutronLightingActivityStateFlags.ExtenderNotAvailable);
                }
                else if (ExtenderNotValid)
                {
                    return GetValidityReason(LutronLightingActivityStateFlags.ExtenderNotValid);
                }
                else if (ExtenderTypeIncorrect)
                {
                    return GetValidityReason(LutronLightingActivityStateFlags.ExtenderTypeIncorrect);
                }
                else if(PortTypeIncorrect)
                {
                    return GetValidityReason(LutronLightingActivityStateFlags.PortTypeIncorrect);
                }

                // An activity with no Lutron flag set has an empty reason.
                return "";
            }
        }

        private string GetValidityReason(LutronLightingActivityStateFlags state)
        {
            // Matches one flag exactly and reads the localized text from Program.RM. A combined
            // value such as 20 falls to default and yields an empty string, so one flag must be
            // passed at a time, as ValidityReason does.
            switch (state)
            {
                case LutronLightingActivityStateFlags.ExtenderNotAvailable:
                    {
                        return Program.RM.GetString("Warning_Lutron_ExtenderNotAvailable");
                    }
                case LutronLightingActivityStateFlags.ExtenderNotSet:
                    {
                        return Program.RM.GetString("Warning_Lutron_ExtenderNotSet");
                    }
                case LutronLightingActivityStateFlags.ExtenderNotValid:
                    {
                        return Program.RM.GetString("Warning_Lutron_ExtenderNotValid");
                    }
                case LutronLightingActivityStateFlags.ExtenderTypeIncorrect:
                    {
                        return Program.RM.GetString("Warning_Lutron_ExtenderTypeIncorrect");
                    }
                case LutronLightingActivityStateFlags.PortTypeIncorrect:
                    {
                        return Program.RM.GetString("Warning_Lutron_PortTypeIncorrect");
                    }
                default:
                    break;
            }
            return "";
        }

        public override bool Valid
        {
            get
            {
                if (!base.Valid)
                {
                    return false;
                }
                // Both the base checks and every Lutron flag must pass; any set bit makes the
                // activity invalid.
                return lutronlightingstate == LutronLightingActivityStateFlags.None;
            }
        }


        public override void AddDefaultHardKeys()
        {
            // defaultKeysAdded makes the body run once per activity; later calls return without
            // touching the keys.
            if (defaultKeysAdded)
            {
                return;
            }

            // These locals shadow the hardKeys field. Below, hardKeys[i] is the default layout and
            // this.hardKeys is the activity's own collection.
            Collection<HardKey> hardKeys = null;
            Collection<FirmKey> firmKeys = null;

            // Fetches the default key layout for this activity's ProntoType.
            SystemProjectManager.Instance.GetDefaultKeysInfo(ProntoType, out hardKeys, out firmKeys);
            if (hardKeys != null)
            {
                for (int i = 0; i < hardKeys.Count; i++)
                {
                    // Only key ids the activity lacks are created, so existing keys and their
                    // settings are kept.
                    HardKey tmp = GetHardKeyFromID(hardKeys[i].KeyId);
                    if (tmp == null)
                    {
                        tmp = DataManager.CreateHardKey();
                        tmp.KeyId = hardKeys[i].KeyId;
                        this.hardKeys.Add(tmp);
                        // Each new key is added to the activity's collection and given this
                        // activity as its parent.
                        tmp.Parent = this;
                    }
                }
            }

            // Every hard key, old or new, is made non-configurable, matching what ResolveAfterLoad
            // does after load.
            for (int i = 0; i < this.hardKeys.Count; i++)
            {
                this.hardKeys[i].IsConfigurable = false;
            }

            defaultKeysAdded = true;
        }

        /// <summary>
        /// The firmkeys on a Lighting control activity cannot be changed
        /// They are derived from the attached extender
        /// </summary>
        public override bool AreFirmKeysConfigurable
        {
            get
            {
                return false;
            }
        }

        public override Icon Icon
        {
            get
            {
                Bitmap tempBitmap;

                // The image follows Valid, so any flag change switches between the normal and the
                // warning icon.
                if (this.Valid)
                {
                    tempBitmap = Properties.Resources.activityLutron;
                }
                else
                {
                    tempBitmap = Properties.Resources.warningActivityLutron;
                }
                // The returned icon is a copy that owns its handle, so the handle from GetHicon and
                // the bitmap can be released right away.
                IntPtr hIcon = tempBitmap.GetHicon();
                Icon returnIcon;
                using (Icon handleIcon = Icon.FromHandle(hIcon))
                {
                    returnIcon = (Icon)handleIcon.Clone();
                }
                DestroyIcon(hIcon);
                tempBitmap.Dispose();

                return returnIcon;
            }
        }
        #endregion // Base Props

        //Wallpanel
        #region Wallpanel functions
        public override bool ConvertToWallPanel(KeyId overlayFirmKey)
        {
            // Should never come here
            return true;
        }
        #endregion // Wallpanel functions

        // Links
        #region ILink<Extender, ExtenderAttributeChangeEventArgs>
        bool ILink<Extender, ExtenderAttributeChangeEventArgs>.IsTargetExternal()
        {
            // An extender counts as external when it belongs to a different DataManager than this
            // activity. Having no extender counts as not external.
            if (this.extender == null)
            {
                return false;
            }

            return this.extender.DataManager != this.DataManager;
        }

        /// <summary>
        /// Goes through the Extender setter, so the old extender loses this reference, the
        /// replacement gains it and the flags are updated. A call that names some other extender is
        /// ignored.
        /// </summary>
        public void ReplaceTarget(Extender original, Extender replacement)
        {
            if (this.extender == original)
            {
                Extender = replacement;
            }
        }

        /// <summary>
        /// Setting null through the setter unregisters from the extender, raises ExtenderNotSet and
        /// fires the Extender change event.
        /// </summary>
        public void DropReference(Extender target)
        {
            if (this.extender == target)
            {
                Extender = null;
            }
        }

        /// <summary>
        /// Any validity or attribute change on the extender triggers a full recompute of the flags
        /// rather than an update of a single bit.
        /// </summary>
        void ILink<Extender, ExtenderAttributeChangeEventArgs>.OnTargetValidityChange(ElementEventArgs args)
        {
            CheckAndSetState();
        }

        public void OnTargetAttributeChange(ExtenderAttributeChangeEventArgs args)
        {
            CheckAndSetState();
        }
        #endregion // ILink<Extender, ExtenderAttributeChangeEventArgs>

        //Links
        #region Links
        //Link Attribute
        /// <summary>
        /// gets/sets the associated Extender
        /// </summary>
        public Extender Extender
        {
            get { return extender; }
            set
            {
                // Assigning the current extender again is a no-op, with no reference changes and
                // no event.
                if (extender == value)
                {
                    return;
                }

                // The activity unregisters from the old extender before switching, so that
                // extender no longer calls back into it.
                if (extender != null)
                {
                    extender.RemoveReference(this);
                }

                extender = value;

                if (extender != null)
                {
                    extender.AddReference(this);
                }

                // Setting null raises only ExtenderNotSet. ExtenderNotValid, ExtenderNotAvailable
                // and ExtenderTypeIncorrect keep whatever value they had, and ValidityReason
                // reports ExtenderNotSet first anyway.
                if (extender == null)
                {
                    SetState(LutronLightingActivityStateFlags.ExtenderNotSet);
                }
                else
                {
                    ResetState(LutronLightingActivityStateFlags.ExtenderNotSet);
                }

                // Each check updates one bit, and every flip propagates its own validity change,
                // so one assignment can propagate up to four times.
                if (extender != null)
                {
                    if (!extender.Valid)
                    {
                        SetState(LutronLightingActivityStateFlags.ExtenderNotValid);
                    }
                    else
                    {
                        ResetState(LutronLightingActivityStateFlags.ExtenderNotValid);
                    }


                    if (extender.Deleted || extender.Removed)
                    {
                        SetState(LutronLightingActivityStateFlags.ExtenderNotAvailable);
                    }
                    else
                    {
                        ResetState(LutronLightingActivityStateFlags.ExtenderNotAvailable);
                    }


                    // Only the Advanced model is accepted; any other model sets
                    // ExtenderTypeIncorrect.
                    if (extender.Model != ExtenderModel.Advanced)
                    {
                        SetState(LutronLightingActivityStateFlags.ExtenderTypeIncorrect);
                    }
                    else
                    {
                        ResetState(LutronLightingActivityStateFlags.ExtenderTypeIncorrect);
                    }
                }

                // The Extender change event fires for every real change, including a change to
                // null.
                LutronActivityAttributeChangeEventArgs args = new LutronActivityAttributeChangeEventArgs(LutronActivityAttributeChangeEventArgs.ChangeFlags.Extender);
                OnLutronActivityAttributeChanged(this, args);
            }
        }

        /// <summary>
        /// A linear search returns the first scene with this id, or null when none matches.
        /// </summary>
        public string GetSceneName(uint sceneId)
        {
            LutronLightingActivityScene tmp;
            for (int i = 0; i < scenes.Count; i++)
            {
                tmp = scenes[i];
                if (tmp.Id == sceneId)
                {
                    return tmp.Name;
                }
            }
            return null;
        }

        /// <summary>
        /// Renames the first matching scene, stores it back into the list and raises SceneName.
        /// Returns false without an event when no scene has the id.
        /// </summary>
        public bool SetSceneName(uint sceneId, string name)
        {
            LutronLightingActivityScene tmp;
            for (int i = 0; i < scenes.Count; i++)
            {
                tmp = scenes[i];
                if (scenes[i].Id == sceneId)
                {
                    tmp.Name = name;
                    scenes[i] = tmp;
                    LutronActivityAttributeChangeEventArgs args = new LutronActivityAttributeChangeEventArgs(LutronActivityAttributeChangeEventArgs.ChangeFlags.SceneName);
                    OnLutronActivityAttributeChanged(this, args);
                    return true;
                }
            }
            return false;
        }
        #endregion //Links

        //Base methods
        #region Copy and paste
        public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
        {
            // Returns null rather than throwing when either argument is null.
            if (usedatamanager == null || substitutiontable == null)
            {
                return null;
            }

            LutronLightingActivity activity = usedatamanager.CreateBlankLightingControlActivity();
            // The activity is registered before its children are copied, so copies made below and
            // SubstituteLinks afterwards can map it to its copy. Dictionary.Add throws if this
            // activity is already in the table.
            substitutiontable.Add(this, activity);

            if (this.Extender != null)
            {
                // If the target DataManager knows an extender with the same ExtenderId, the copy
                // links to that manager's extender, looked up including deleted ones. Otherwise it
                // keeps the source extender, which may belong to another DataManager and is then
                // what IsTargetExternal and ClearExternalLinks detect.
                if (usedatamanager.GetExtender(this.Extender.ExtenderId) != null)
                {
                    activity.Extender = usedatamanager.GetExtenderIncludingDeleted(this.Extender.ExtenderId);
                }
                else
                {
                    activity.Extender = this.Extender;
                }
            }

            // Assigned through the setter, so the copy's PortTypeIncorrect flag follows the port.
            activity.ExtenderPort = this.ExtenderPort;

            int i;

            for (i = 0; i < scenes.Count; i++)
            {
                LutronLightingActivityScene scene = new LutronLightingActivityScene(scenes[i]);
                activity.AddScene(ref scene);
            }

            activity.Name = Name;
            activity.ProntoScriptName = this.ProntoScriptName;
            activity.ProntoScript = this.ProntoScript;
            activity.ProntoType = this.ProntoType;
            activity.StretchBackground = this.StretchBackground;

            if (this.backgroundImage != null)
            {
                activity.BackgroundImage = usedatamanager.CreateImageElement(backgroundImage);
            }

            // Any pages the blank activity already holds, deleted ones included, are removed and
            // disposed first, so the copy ends up holding only copies of the source's pages.
            Collection<Page> deletedpages = activity.GetPagesIncludingDeleted();
            if (deletedpages != null)
            {
                // delete all pages first
                for (i = 0; i < deletedpages.Count; i++)
                {
                    activity.RemovePage(deletedpages[i]);
                    deletedpages[i].Dispose();
                    deletedpages[i] = null;
                }
            }
            Page page = null;
            for (i = 0; i < pages.Count; i++)
            {
                page = pages[i];
                // Deleted pages, hard keys and firm keys of the source are skipped, so the copy
                // holds only live ones.
                if (page != null && page.Deleted == false)
                {
                    activity.AddPage(page.CreateCopy(usedatamanager, substitutiontable) as Page);
                }
            }

            HardKey hardkey = null;
            for (i = 0; i < hardKeys.Count; i++)
            {
                hardkey = hardKeys[i];
                if (hardkey != null && hardkey.Deleted == false)
                {
                    activity.AddHardKey(hardkey.CreateCopy(usedatamanager, substitutiontable) as HardKey);
                }
            }

            FirmKey firmkey = null;
            for (i = 0; i < firmKeys.Count; i++)
            {
                firmkey = firmKeys[i];
                if (firmkey != null && firmkey.Deleted == false)
                {
                    activity.AddFirmKey(firmkey.CreateCopy(usedatamanager, substitutiontable) as FirmKey);
                }
            }

            // Called after the copied keys are added, so any default hard key it creates is one
            // the copied set lacked; AddMissingFirmKeys then fills the gaps among firm keys.
            activity.AddDefaultHardKeys();
            activity.AddMissingFirmKeys();

            activity.ActionList = this.ActionList.CreateCopy(usedatamanager, substitutiontable) as ActionList;

            return activity;
        }

        public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
        {
            // Base links are substituted first. The extender is replaced through the setter only
            // when it was itself copied in the same operation; otherwise the existing reference
            // stays.
            base.SubstituteLinks(substitutiontable);

            if (this.extender != null)
            {
                if (substitutiontable.ContainsKey(this.extender))
                {
                    Extender = substitutiontable[extender] as Extender;
                }
            }
        }

        public override void ClearExternalLinks()
        {
            base.ClearExternalLinks();

            // Drops the extender only when it belongs to another DataManager, which leaves
            // ExtenderNotSet raised.
            if (((ILink<Extender, ExtenderAttributeChangeEventArgs>)this).IsTargetExternal())
            {
                Extender = null;
            }
        }
        #endregion //Copy and paste

        //Notify
        #region Notify
        public void Notify(LutronActivityAttributeChangeEventArgs args)
        {
            // alive is set first because OnLutronActivityAttributeChanged ignores events while it
            // is false. After this call, later attribute changes are raised as well.
            alive = true;
            OnLutronActivityAttributeChanged(this, args);
        }
        #endregion //Notify

        //Drag and drop
        #region Drag and drop functions
        public override void SetKeyState()
        {
            // Note that this is overridden as we dont allow IR Functions dragged onto
            // this item
            if (Control.MouseButtons == MouseButtons.Left &&
                 Control.ModifierKeys == Keys.Control)
            {
                // Modifier keys must match exactly: Control alone copies and Alt alone replaces. A
                // left drag with no modifier, or any other combination such as Ctrl+Shift, moves.
                // Without the left button the previous drag fields are left as they were.
                dragOperation = DragOperation.ActivityCopy;
                dragCursor = MainForm.CopyCursor;
                dragDescription = Program.RM.GetString("ActivityCopy");
            }
            else if (Control.MouseButtons == MouseButtons.Left &&
                Control.ModifierKeys == Keys.Alt)
            {
                dragOperation = DragOperation.ActivityReplace;
                dragCursor = MainForm.ReplaceCursor;
                dragDescription = Program.RM.GetString("ActivityReplace");
            }
            else if (Control.MouseButtons == MouseButtons.Left)
            {
                dragOperation = DragOperation.ActivityMove;
                dragCursor = MainForm.MoveCursor;
                dragDescription = Program.RM.GetString("ActivityMove");
            }
        }
        #endregion // Drag and drop functions

        public override bool IsPasteAllowed(ClipboardContentType contentType)
        {
            // The base class can veto any content type; of the rest, only pages are refused.
            if( !base.IsPasteAllowed(contentType))
            {
                return false;
            }
            switch (contentType)
            {
                case ClipboardContentType.Page:
                    // a page can be pasted onto the icon of an activity
                    // provided its type is correct
                    // this behaviour is overridden on this type of the activity
                    return false;

                default:
                    return true;
            }
        }

        // state
        #region State Handling functions
        /// <summary>
        /// Set a state
        /// </summary>
        private void SetState(LutronLightingActivityStateFlags more)
        {
            LutronLightingActivityStateFlags tmp = lutronlightingstate;
            // ORs the bits in. For example, state ExtenderNotSet (1) with more = PortTypeIncorrect
            // (16) becomes 17. PropagateState runs only if the value changed, so setting a bit
            // that is already set notifies nobody.
            tmp = (LutronLightingActivityStateFlags)((short)tmp | (short)more);

            if (lutronlightingstate != tmp)
            {
                lutronlightingstate = tmp;

                // propagate state change
                PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.Valid, this));
            }
        }

        /// <summary>
        /// reset (clear) a state
        /// </summary>
        private void ResetState(LutronLightingActivityStateFlags less)
        {
            LutronLightingActivityStateFlags tmp = lutronlightingstate;
            // Clears the bits with AND NOT. For example, 17 with less = ExtenderNotSet (1) becomes
            // 16, and an already clear bit causes no propagation.
            tmp = (LutronLightingActivityStateFlags)((short)tmp & ~(short)less);

            if (lutronlightingstate != tmp)
            {
                lutronlightingstate = tmp;

                // propagate state change
                PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.Valid, this));
            }
        }

        protected override ElementEventArgs CheckAndSetState()
        {
            // Rebuilds the flags from scratch instead of patching bits. It merges a Valid change
            // into the event args returned by the base check and propagates those args once if
            // anything changed.
            ElementEventArgs e = base.CheckAndSetState();
            LutronLightingActivityStateFlags newstate = LutronLightingActivityStateFlags.None;

            // With no extender, only ExtenderNotSet and possibly PortTypeIncorrect can be set. For
            // example, no extender and a non-serial port gives 1|16 = 17.
            if (this.extender == null)
            {
                newstate |= LutronLightingActivityStateFlags.ExtenderNotSet;
            }
            else
            {
                if (this.extender.Model != ExtenderModel.Advanced)
                {
                    newstate |= LutronLightingActivityStateFlags.ExtenderTypeIncorrect;
                }

                if (this.extender.Valid == false)
                {
                    newstate |= LutronLightingActivityStateFlags.ExtenderNotValid;
                }

                if (this.extender.Deleted || this.extender.Removed == true)
                {
                    newstate |= LutronLightingActivityStateFlags.ExtenderNotAvailable;
                }
            }

            if (port.Type != PortType.Serial)
            {
                newstate |= LutronLightingActivityStateFlags.PortTypeIncorrect;
            }

            //mark the state change
            if (lutronlightingstate != newstate)
            {
                lutronlightingstate = newstate;
                e.WhatChanged |= ElementEventArgs.ChangeFlags.Valid;
            }

            if (e.WhatChanged != 0)
            {
                PropagateState(e);
            }

            return e;
        }
        #endregion State Handling functions

        /// <summary>
        /// The Extender referenced by this Lutron lighting activity is not available
        /// or has been deleted
        /// </summary>
        private bool ExtenderNotAvailable
        {
            get
            {
                // Each of these accessors masks one bit out of the state; ValidityReason uses them
                // to pick its message.
                return ((short)lutronlightingstate & (short)LutronLightingActivityStateFlags.ExtenderNotAvailable) == (short)LutronLightingActivityStateFlags.ExtenderNotAvailable;
            }
        }

        /// <summary>
        /// No extender is set in the lutron lighting activity
        /// This means that an extender is not referenced
        /// </summary>
        private bool ExtenderNotSet
        {
            get
            {
                return ((short)lutronlightingstate & (short)LutronLightingActivityStateFlags.ExtenderNotSet) == (short)LutronLightingActivityStateFlags.ExtenderNotSet;
            }
        }

        /// <summary>
        /// The extender is not valid
        /// </summary>
        private bool ExtenderNotValid
        {
            get
            {
                return ((short)lutronlightingstate & (short)LutronLightingActivityStateFlags.ExtenderNotValid) == (short)LutronLightingActivityStateFlags.ExtenderNotValid;
            }
        }

        /// <summary>
        /// The type of the extender associated with it is not correct
        /// </summary>
        private bool ExtenderTypeIncorrect
        {
            get
            {
                return ((short)lutronlightingstate & (short)LutronLightingActivityStateFlags.ExtenderTypeIncorrect) == (short)LutronLightingActivityStateFlags.ExtenderTypeIncorrect;
            }
        }

        /// <summary>
        /// The port specified is not the correct type
        /// </summary>
        private bool PortTypeIncorrect
        {
            get
            {
                return ((short)lutronlightingstate & (short)LutronLightingActivityStateFlags.PortTypeIncorrect) == (short)LutronLightingActivityStateFlags.PortTypeIncorrect;
            }
        }
    }

    /// <summary>
    /// Carries which Lutron activity attributes changed, as flags that can be combined; the Changed
    /// properties each test a single bit.
    /// </summary>
    public class LutronActivityAttributeChangeEventArgs : EventArgs
    {
        [Flags]
        public enum ChangeFlags : short
        {
            NoChange = 0,
            Extender = 1,
            ExtenderPort = 2,
            SceneName = 4,

            /// <summary>
            /// AllNew is all three bits together, 1|2|4 = 7.
            /// </summary>
            AllNew = 7,
        }


        public ChangeFlags WhatChanged;
        /// <summary>
        /// The constructor does not set Initiator, so it stays null unless a caller assigns it.
        /// </summary>
        public object Initiator;

        public LutronActivityAttributeChangeEventArgs(ChangeFlags change)
        {
            WhatChanged = change;
        }

        public bool ExtenderChanged
        {
            get { return ((short)WhatChanged & (short)ChangeFlags.Extender) == (short)ChangeFlags.Extender; }
        }

        public bool ExtenderPortChanged
        {
            get { return ((short)WhatChanged & (short)ChangeFlags.ExtenderPort) == (short)ChangeFlags.ExtenderPort; }
        }

        public bool SceneNameChanged
        {
            get { return ((short)WhatChanged & (short)ChangeFlags.SceneName) == (short)ChangeFlags.SceneName;}
        }
    }
}
