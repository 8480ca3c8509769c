/*
 * Models a Windows Media Center activity whose own data is a network address, layered on the
 * shared Activity behaviour for pages, keys, validity, copying and drag handling. Setting the
 * address updates a private flag set of hard validity failures and raises
 * MediaCenterActivityAttributeChanged, which is delivered only while eventHandlingEnabled is true;
 * Notify turns that on and re-raises a given change. The flag set feeds Valid, ValidityReason and
 * the choice of Icon, and CheckAndSetState rebuilds it from scratch. Key setup runs in
 * ResolveAfterLoad and AddDefaultHardKeys, and CreateCopy rebuilds a full copy through a
 * DataManager.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using System.Diagnostics;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
    #region WindowsMediaCenterActivity

    /// <summary>
    /// Summary description for WindowsMediaCenterActivity.
    /// </summary>
	public sealed class WindowsMediaCenterActivity : Activity, ICfWindowsMediaCenterActivity
    {
        #region data fields

        // Events
        // ======
        /// <summary>
        /// Occurs when the value of the Network Address changes.
        /// </summary>
        public event EventHandler<MediaCenterActivityAttributeChangeEventArgs> MediaCenterActivityAttributeChanged;
        // This method is used to raise / fire the MediaCenterActivityAttributeChanged event.
        // <remarks>The event is also synthesized when the WindowsMediaCenterActivity is loaded from the Controller</remarks>
        private void OnMediaCenterActivityAttributeChanged(object sender, MediaCenterActivityAttributeChangeEventArgs e)
        {
            // Both conditions are needed: the flag suppresses raises until Notify has enabled
            // handling, and the null check skips the call when nobody has subscribed.
            if (eventHandlingEnabled && MediaCenterActivityAttributeChanged != null)
            {
                MediaCenterActivityAttributeChanged(sender, e); 
            }
        }

        /// <summary>
        /// Each failure reason is one bit, so several can be held together; None (zero) means the
        /// activity's own checks all pass.
        /// </summary>
        [Flags]
        public enum WindowsMediaCenterStateActivityFlags : short
        {
            None = 0,
            NetworkAddressNotValid = 1 << 0,    // WindowsMediaCenterActivity does not have a valid network address
        }
        /// <summary>
        /// Starts with the address marked invalid, whatever the constructor's address is, until the
        /// setter or CheckAndSetState recomputes the flags.
        /// </summary>
        private WindowsMediaCenterStateActivityFlags windowsmediacenterstate = WindowsMediaCenterStateActivityFlags.NetworkAddressNotValid;

        private NetworkAddress networkAddress;
        #endregion

        #region Constructor

        public WindowsMediaCenterActivity(DataManager dataManager, uint id)
            : base(dataManager, id)
		{
            this.networkAddress = new NetworkAddress(NetworkAddressType.IpAddress, "0.0.0.0");
        }
        #endregion

 		#region Properties

        public NetworkAddress NetworkAddress
        {
            get { return this.networkAddress; }
            set
            {
                // Only valid addresses are expected here; the Valid check below still sets or
                // clears the flag whichever value arrives.
                System.Diagnostics.Debug.Assert(value.Valid);
                // An equal address returns early, so no state change and no
                // MediaCenterActivityAttributeChanged event are produced.
                if (this.networkAddress.IsSameAs(value))
                {
                    return;
                }

                this.networkAddress = value;

                // update state
                if (!this.networkAddress.Valid)
                {
                    // SetState and ResetState only propagate a state change when the flag actually
                    // flips, so reassigning an address of the same validity stays quiet.
                    this.SetState(WindowsMediaCenterStateActivityFlags.NetworkAddressNotValid);
                }
				else {
					this.ResetState(WindowsMediaCenterStateActivityFlags.NetworkAddressNotValid);
				}

                // raise the MediaCenterActivityAttributeChanged event
                MediaCenterActivityAttributeChangeEventArgs c = new MediaCenterActivityAttributeChangeEventArgs(MediaCenterActivityAttributeChangeEventArgs.ChangeFlags.NetworkAddress);
                // The event args carry only the NetworkAddress flag; Initiator is left unset here.
                OnMediaCenterActivityAttributeChanged(this, c);
            }
        }

        public override ActivityType Type { get { return ActivityType.WindowsMediaCenter; } }
        #endregion

        #region public methods
        public override void ResolveAfterLoad()
        {
            base.ResolveAfterLoad();
            // Locks twelve keys against configuration: page up/down, Firm1 to Firm5 and the five
            // cursor keys.
            for (int i = 0; i < hardKeys.Count; i++)
            {
                switch (hardKeys[i].KeyId)
                {
                    case KeyId.PageUp:
                    case KeyId.PageDown:
                    case KeyId.Firm1:
                    case KeyId.Firm2:
                    case KeyId.Firm3:
                    case KeyId.Firm4:
                    case KeyId.CursorUp:
                    case KeyId.CursorDown:
                    case KeyId.CursorLeft:
                    case KeyId.CursorRight:
                    case KeyId.CursorOk:
                    case KeyId.Firm5:
                        hardKeys[i].IsConfigurable = false;
                        break;
                }
            }
            // set the Type of the pages to WindowsMediaCenterActivity
            for (int j = 0; j < pages.Count; j++)
            {
                // Every loaded page is forced to the Windows Media Center page type, whatever type
                // it was saved with.
                pages[j].Type = PageType.WindowsMediaCenter;
            }
        }

        public override ElementType ElementType
        {
            get { return ElementType.WindowsMediaCenterActivity; }
        }

        #region state related
        public override string ValidityReason
        {
            get
            {
                // Base problems take priority, so a base failure hides this class's own reason; an
                // empty string means valid.
                if (!base.Valid)
                {
                    return base.ValidityReason;
                }
                if (this.NetworkAddressNotValid)
                {
                    return GetValidityReason(WindowsMediaCenterStateActivityFlags.NetworkAddressNotValid);
                }
                return "";      // Everything OK
            }
        }

        private string GetValidityReason(WindowsMediaCenterStateActivityFlags state)
        {
            // Expects a single flag; a combined value such as two bits together falls through to
            // the default empty string.
            switch (state)
            {
                // These are all hard criteria
                case WindowsMediaCenterStateActivityFlags.NetworkAddressNotValid:
                    // The text comes from the program's resource manager, so the message is
                    // localized under this key.
                    return Program.RM.GetString("Warning_WindowsMediaCenter_NetworkAddressNotValid");
                default:
                    return "";
            }
        }

        public override bool Valid
        {
            get
            {
                // Valid needs both the base checks to pass and no bit left in this class's own
                // flag set.
                if (!base.Valid)
                {
                    return false;
                }
                // See if there are any state flags set
                return this.windowsmediacenterstate == WindowsMediaCenterStateActivityFlags.None;
            }
        }

        #endregion

        #region keyboard methods
        public override void AddDefaultHardKeys()
        {
            // The defaultKeysAdded guard makes this a one-time step per instance; later calls do
            // nothing.
            if (defaultKeysAdded)
            {
                return;
            }

            Collection<HardKey> defaultHardKeys = null;
            Collection<FirmKey> defaultFirmKeys = null;
            // Default keys depend on ProntoType; either collection may come back null, and the
            // firm key defaults are not used here.
            SystemProjectManager.Instance.GetDefaultKeysInfo(ProntoType, out defaultHardKeys, out defaultFirmKeys);

            if (defaultHardKeys != null)
            {
                for (int i = 0; i < defaultHardKeys.Count; i++)
                {
                    HardKey hk = this.GetHardKeyFromID(defaultHardKeys[i].KeyId);
                    // A key is only created when no key with that id exists, so keys already
                    // present (for example copied ones) are kept unchanged.
                    if (hk == null)
                    {
                        // The new key is made through the data manager, then given its id, added
                        // to this activity's list and parented to it.
                        hk = dataManagerToBeUsedOnlyForAdditions.CreateHardKey();
                        hk.KeyId = defaultHardKeys[i].KeyId;
                        this.hardKeys.Add(hk);
                        hk.Parent = this;
                    }
                }
            }
            // Locks the same twelve keys as ResolveAfterLoad plus the two rotary keys, fourteen in
            // all, whether they were just created or already present.
            for (int i = 0; i < this.hardKeys.Count; i++)
            {
                switch (this.hardKeys[i].KeyId)
                {
                    case KeyId.PageUp:
                    case KeyId.PageDown:
                    case KeyId.Firm1:
                    case KeyId.Firm2:
                    case KeyId.Firm3:
                    case KeyId.Firm4:
                    case KeyId.CursorUp:
                    case KeyId.CursorDown:
                    case KeyId.CursorLeft:
                    case KeyId.CursorRight:
                    case KeyId.CursorOk:
                    case KeyId.Firm5:
                    case KeyId.RotaryCW:
                    case KeyId.RotaryCCW:
                        this.hardKeys[i].IsConfigurable = false;
                        break;
                }
            }
            defaultKeysAdded = true;
        }

        public override bool AreFirmKeysConfigurable
        {
            // Firm keys on this activity are never user-configurable.
            get { return false; }
        }

        #endregion

        public override System.Drawing.Icon Icon
        {
            get
            {
                Bitmap bitmap;

                // Valid picks the normal or the warning bitmap, so the icon shows the current
                // validity state.
                if (Valid)
                {
                    bitmap = Zentevik.Pronto.Editor.Properties.Resources.activityMediaCenter;
                }
                else
                {
                    bitmap = Zentevik.Pronto.Editor.Properties.Resources.warningActivityMediaCenter;
                }
                // The bitmap is disposed once the icon handle has been made; the HICON from
                // GetHicon is destroyed after an owned copy of the icon is taken.
                IntPtr hIcon = bitmap.GetHicon();
                System.Drawing.Icon icon;
                using (System.Drawing.Icon tmp = System.Drawing.Icon.FromHandle(hIcon))
                {
                    // The clone must be taken before DestroyIcon, because tmp only wraps hIcon and
                    // the returned icon has to outlive that handle.
                    icon = (System.Drawing.Icon)tmp.Clone();
                }
                DestroyIcon(hIcon);

                bitmap.Dispose();
                return icon;
            }
        }

        #region misc
        public override bool ConvertToWallPanel(KeyId overlayFirmKey)
        {
            // Always reports success, whatever overlay key is passed.
            return true;
        }

        public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
        {
            // With either argument null nothing is copied and null is returned.
            if (usedatamanager == null || substitutiontable == null)
            {
                return null;
            }
            WindowsMediaCenterActivity media = usedatamanager.CreateBlankWindowsMediaCenterActivity();
            // The original-to-copy mapping is recorded before children are copied, so copies made
            // below can look up this activity's substitute.
            substitutiontable.Add(this, media);
            // Goes through the NetworkAddress setter, so the copy's validity flags are updated and
            // its change event is raised if handling is enabled there.
            media.NetworkAddress = this.networkAddress;
            media.Name = Name;
            media.ProntoScriptName = ProntoScriptName;
            media.ProntoScript = ProntoScript;
            media.ProntoType = this.ProntoType;
            if (this.backgroundImage != null)
            {
                media.BackgroundImage = usedatamanager.CreateImageElement(this.backgroundImage);
            }

            Collection<Page> delpages = media.GetPagesIncludingDeleted();
            if (delpages != null)
            {
                for (int i = 0; i < delpages.Count; i++)
                {
                    // Pages the blank activity already has, deleted ones included, are removed and
                    // disposed so that only copied pages remain.
                    media.RemovePage(delpages[i]);
                    delpages[i].Dispose();
                    delpages[i] = null;
                }
            }

            Page page = null;
            for (int i = 0; i < pages.Count; i++)
            {
                page = pages[i];

                // Null and deleted pages are skipped; the same rule is used for hard keys and firm
                // keys below.
                if (page != null && !page.Deleted)
                {
                    media.AddPage(page.CreateCopy(usedatamanager, substitutiontable) as Page);
                }
            }
            HardKey hk = null;
            for (int i = 0; i < hardKeys.Count; i++)
            {
                hk = hardKeys[i];
                if (hk != null && !hk.Deleted)
                {
                    media.AddHardKey(hk.CreateCopy(usedatamanager, substitutiontable) as HardKey);
                }
            }
            FirmKey fk = null;
            for (int i = 0; i < firmKeys.Count; i++)
            {
                fk = firmKeys[i];
                if (fk != null && !fk.Deleted)
                {
                    media.AddFirmKey(fk.CreateCopy(usedatamanager, substitutiontable) as FirmKey);
                }
            }
            // Default and missing keys are filled in only after the copied keys are added, so
            // copied keys with the same id are kept rather than replaced.
            media.AddDefaultHardKeys();
            media.AddMissingFirmKeys();

            media.ActionList = this.ActionList.CreateCopy(usedatamanager, substitutiontable) as ActionList;
            
            return media;
        }

        public override void SetKeyState()
        {
            // ModifierKeys is compared for equality, so only exactly Ctrl or exactly Alt choose
            // copy or replace; for example left button with Ctrl+Shift falls through to move.
            if (Control.MouseButtons == MouseButtons.Left && Control.ModifierKeys == Keys.Control)
            {
                dragOperation = DragOperation.ActivityCopy;
                dragCursor = MainForm.CopyCursor;
                dragDescription = Program.RM.GetString("ActivityCopy");
            }
            else if (Control.MouseButtons == MouseButtons.Left && Control.ModifierKeys == Keys.Alt)
            {
                dragOperation = DragOperation.ActivityReplace;
                dragCursor = MainForm.ReplaceJumpsCursor;
                dragDescription = Program.RM.GetString("ActivityReplace");
            }
            else if (Control.MouseButtons == MouseButtons.Left)
            {
                // Without the left button none of the branches run and the previous drag fields
                // stay as they were.
                dragOperation = DragOperation.ActivityMove;
                dragCursor = MainForm.MoveCursor;
                dragDescription = Program.RM.GetString("ActivityMove");
            }
        }
        public override bool IsPasteAllowed(ClipboardContentType contentType)
        {
            // The base class can veto any paste; after that only pages are refused.
            if (!base.IsPasteAllowed(contentType))
            {
                return false;
            }
            switch (contentType)
            {
                case ClipboardContentType.Page:  //By default Disable this 
                    return false;
                default:
                    return true;
            }
        }

        #endregion

        #endregion

        #region internal event handling methods
        /// <summary>
        /// To be called after the Windows Media Center activity has notified us about a state change (or
        /// has loaded a project from cfControl).
        /// </summary>
        /// <param name="args"></param>
        public void Notify(MediaCenterActivityAttributeChangeEventArgs args)
        {
            // Handling is switched on before raising, so this event and later ones from the
            // NetworkAddress setter reach subscribers until the flag is cleared.
            eventHandlingEnabled = true;
			OnMediaCenterActivityAttributeChanged(this, args);
        }
        #endregion

        #region private methods
        private void SetState(WindowsMediaCenterStateActivityFlags more)
        {
            WindowsMediaCenterStateActivityFlags newstate = this.windowsmediacenterstate;
            // Bitwise OR adds the bits; for example None with NetworkAddressNotValid becomes 1,
            // and a second call leaves 1 so nothing propagates.
            newstate = (WindowsMediaCenterStateActivityFlags)((short)newstate | (short)more);

            if (this.windowsmediacenterstate != newstate)
            {
                this.windowsmediacenterstate = newstate;

                // Create an ElementEventArgs and set the appropriate flags since the model has changed
                ElementEventArgs c = new ElementEventArgs(ElementEventArgs.ChangeFlags.State, this);
                // A state change is pushed to PropagateState so that listeners of the general
                // element model see it, separately from the media center event.
                this.PropagateState(c);
            }
        }

        private void ResetState(WindowsMediaCenterStateActivityFlags less)
        {
            WindowsMediaCenterStateActivityFlags newstate = this.windowsmediacenterstate;
            // AND with the complement clears only the given bits; for example 1 with
            // NetworkAddressNotValid becomes 0, that is None.
            newstate = (WindowsMediaCenterStateActivityFlags)((short) newstate & (short) ~((short) less));
            if (this.windowsmediacenterstate != newstate)
            {
                this.windowsmediacenterstate = newstate;

                // Create an ElementEventArgs and set the appropriate flags since the model has changed
                ElementEventArgs c = new ElementEventArgs(ElementEventArgs.ChangeFlags.State, this);
                this.PropagateState(c);
            }
        }

        /// <summary>
        /// Just like in intermediaries, also this object has a valid state wich needs and interface
        /// to be set. When accessed, this method is used to check all hard and soft criteria for being
        /// marked as invalid.
        /// </summary>
        /// <returns>Returns an aggregated ElementEventArgs</returns>
        protected override ElementEventArgs CheckAndSetState()
        {
            // Any WindowsMediaCenterActivity is by default as valid as any other element that is a child of Element
            // E.g. has all it's required fields filled in, etc.
            ElementEventArgs args = base.CheckAndSetState();

            // Create and set the state, it is faster to create a local variable and set it once that it is to check
            // the state var for each state flag and then set it. 

            WindowsMediaCenterStateActivityFlags newhardstate = WindowsMediaCenterStateActivityFlags.None;

            // NetworkAddress
            if (!this.networkAddress.Valid)
            {
                // Rebuilt from None each time, so a flag that no longer applies is dropped rather
                // than left set.
                newhardstate |= WindowsMediaCenterStateActivityFlags.NetworkAddressNotValid;
            }

            // Check if anything changed
            if (this.windowsmediacenterstate != newhardstate)
            {
                this.windowsmediacenterstate = newhardstate;
                // Own changes are merged into the base result instead of being propagated on their
                // own, so one combined notification is sent.
                args.WhatChanged |= ElementEventArgs.ChangeFlags.State;
            }

            // Create an ElementEventArgs and set the appropriate flags since the model has changed
            if (args.WhatChanged != ElementEventArgs.ChangeFlags.NoChange)
            {
                // Propagation is skipped when neither the base checks nor this class changed
                // anything.
                this.PropagateState(args);
            }

            return args;
        }

        private bool NetworkAddressNotValid
        {
            // True only while that bit is set in the flag set, whatever other bits may be present.
            get { return ((this.windowsmediacenterstate & WindowsMediaCenterStateActivityFlags.NetworkAddressNotValid) == WindowsMediaCenterStateActivityFlags.NetworkAddressNotValid); }
        }
        #endregion
    }
    #endregion
}
