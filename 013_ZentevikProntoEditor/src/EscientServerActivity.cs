using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Zentevik.Pronto.Editor.CFInterfaces;
using System.Drawing;
using System.Windows.Forms;
using Zentevik.Pronto.Editor.Properties;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Represents an Escient server activity element
    /// </summary>
    public sealed class EscientServerActivity : Activity, ICfEscientServerActivity
    {
        #region Events, delegates, fields & constructors
        /// <summary>Raised when a media server activity attribute changes</summary>
        public event EventHandler<EscientActivityAttributeChangeEventArgs> EscientActivityAttributeChanged;

        /// <summary>Raises the EscientActivityAttributeChanged event</summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Change information</param>
        private void OnEscientActivityAttributeChanged(object sender, EscientActivityAttributeChangeEventArgs e)
        {
            // As with the other elements, listeners are called only once the inherited changed
            // flag is set.
            if (changed && EscientActivityAttributeChanged != null)
                EscientActivityAttributeChanged(sender, e);
        }

        /// <summary>
        /// Escient server activity states
        /// </summary>
        [FlagsAttribute]
        public enum EscientServerActivityStateFlags : short
        {
            /// <summary>
            /// Valid
            /// </summary>
            None = 0x0000,
            /// <summary>
            /// Initially invalid: network address of the media server
            /// </summary>
            NetworkAddressNotValid = 0x0001
        }

        /// <summary>
        /// Different types of activity content
        /// </summary>
        public enum MediaServerType
        {
            /// <summary>
            /// Music
            /// </summary>
            Music,							// Music Activity
            /// <summary>
            /// Movies
            /// </summary>
            Movies,							// Video Activity
        }

        /// <summary> Media state</summary>
        private EscientServerActivity.EscientServerActivityStateFlags escientactivitystate 
            = EscientServerActivity.EscientServerActivityStateFlags.NetworkAddressNotValid;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataManager">Datamanager</param>
        /// <param name="id">ID</param>
        public EscientServerActivity(DataManager dataManager, UInt32 id)
            : base(dataManager, id)
        {
            this.mediaType = MediaServerType.Music;
            this.networkAddress = new NetworkAddress(NetworkAddressType.IpAddress, "0.0.0.0");
        }
        #endregion // .ctor

        #region Properties
        /// <summary>Type of this activity: Escient server</summary>
        public override ActivityType Type
        {
            get
            {
                return ActivityType.EscientServer;
            }
        }

        /// <summary>Media server type</summary>
        private MediaServerType mediaType;
        /// <summary>Media server activity type</summary>
        public MediaServerType MediaType
        {
            get
            {
                return mediaType;
            }
            set
            {
                if (mediaType != value)
                {
                    mediaType = value;
                    EscientActivityAttributeChangeEventArgs e = new EscientActivityAttributeChangeEventArgs(EscientActivityAttributeChangeEventArgs.ChangeFlags.MediaType);
                    OnEscientActivityAttributeChanged(this, e);
                }
            }
        }

        /// <summary>Media server IP address</summary>
        private NetworkAddress    networkAddress;
        /// <summary>Network server IP address</summary>
        public NetworkAddress NetworkAddress
        {
            get
            {
                return networkAddress;
            }
            set
            {
                // The current address is dereferenced here, so it must never be null. The
                // constructor guarantees this by assigning a default.
                if (!networkAddress.IsSameAs(value))
                {
                    networkAddress = value;
                    // The validity flag follows the new address, and SetState/ResetState propagate
                    // only when the flag actually flips.
                    if (!networkAddress.Valid)
                        SetState(EscientServerActivity.EscientServerActivityStateFlags.NetworkAddressNotValid);
                    else
                        ResetState(EscientServerActivity.EscientServerActivityStateFlags.NetworkAddressNotValid);


                    EscientActivityAttributeChangeEventArgs e = new EscientActivityAttributeChangeEventArgs(EscientActivityAttributeChangeEventArgs.ChangeFlags.NetworkAddress);
                    OnEscientActivityAttributeChanged(this, e);
                }
            }
        }
        #endregion
        #region Functions

        /// <summary>
        /// Locks the fixed hard keys and sets the page types after loading
        /// </summary>
        public override void ResolveAfterLoad()
        {
            base.ResolveAfterLoad();

            // These navigation, cursor and firm keys are fixed for this activity after loading, so
            // users cannot configure them. The rotary keys are locked only in AddDefaultHardKeys.
            for (int i = 0; i < this.hardKeys.Count; i++)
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
                    default:
                        break;
                }
            }

            // Every page is forced to the media-server page type, whatever type was loaded.
            for (int i = 0; i < this.pages.Count; i++)
            {
                this.pages[i].Type = PageType.EscientServer;
            }
        }

        /// <summary>TPO type of this element (referred to by CompactFlash files)</summary>
        public override ElementType ElementType
        {
            get
            {
                return ElementType.EscientServerActivity;
            }
        }

        /// <summary>Gives the reason why this object is invalid as a TPO info string</summary>
        public override string ValidityReason
        {
            get
            {
                // Base problems are reported ahead of the address problem, so only one reason is
                // shown at a time.
                if (!base.Valid)
                {
                    return base.ValidityReason;
                }

                if (NetworkAddressNotValid)
                {
                    return this.GetValidityReason(EscientServerActivity.EscientServerActivityStateFlags.NetworkAddressNotValid);
                }

                // An empty string means there is no reason to report.
                return "";
            }
        }

        /// <summary>
        /// Reason text for an invalid state
        /// </summary>
        /// <param name="state">Invalid state</param>
        /// <returns>Reason text</returns>
        private string GetValidityReason(EscientServerActivity.EscientServerActivityStateFlags state)
        {
            switch (state)
            {
                case EscientServerActivity.EscientServerActivityStateFlags.NetworkAddressNotValid:
                    return Program.RM.GetString("Warning_EscientServer_NetworkAddressNotValid");
            }

            return "";
        }

        /// <summary>Whether object is valid</summary>
        public override bool Valid
        {
            get
            {
                if (!base.Valid)
                {
                    return false;
                }

                // Any set state flag makes the activity invalid, even when the base is valid.
                return (this.escientactivitystate == EscientServerActivity.EscientServerActivityStateFlags.None);
            }
        }

        /// <summary>Adds default hard keys to an activity, depending on the project's device type</summary>
        public override void AddDefaultHardKeys()
        {
            // This runs only once per instance; later calls do nothing even if keys were removed.
            if (defaultKeysAdded)
                return;

            Collection<HardKey> copyHardKeys = null;
            Collection<FirmKey> copyFirmKeys = null;

            SystemProjectManager.Instance.GetDefaultKeysInfo(this.ProntoType, out copyHardKeys, out copyFirmKeys);

            if (copyHardKeys != null)
            {
                for (int i = 0; i < copyHardKeys.Count; i++)
                {
                    // Only keys the activity does not already have are created, so existing keys
                    // keep their settings and no duplicates appear.
                    HardKey hardKey = GetHardKeyFromID(copyHardKeys[i].KeyId);

                    if (hardKey == null)
                    {
                        hardKey = dataManager.CreateHardKey();
                        hardKey.KeyId = copyHardKeys[i].KeyId;
                        this.hardKeys.Add(hardKey);
                        // New keys are appended to the list before Parent is set.
                        hardKey.Parent = this;
                    }
                }
            }

            // The lock is applied to all hard keys, including those that already existed, and here
            // it also covers the rotary keys.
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
                    case KeyId.RotaryCW:
                    case KeyId.RotaryCCW:
                        hardKeys[i].IsConfigurable = false;
                        break;
                    default:
                        break;
                }
            }

            defaultKeysAdded = true;
        }

        /// <summary>Whether the firm keys are editable</summary>
        public override bool AreFirmKeysConfigurable
        {
            get
            {
                return false;
            }
        }

        /// <summary>Icon of the activity, depends on subtype</summary>
        public override Icon Icon
        {
            get
            {
                Bitmap b;

                // The icon depends on Valid, so it must be fetched again after the state changes.
                if (this.Valid)
                    b = Resources.activityEscient;
                else
                    b = Resources.warningActivityEscient;

                // The bitmap is disposed once the icon is made, but the returned icon owns a GDI
                // handle that the caller has to dispose.
                IntPtr hIcon = b.GetHicon();
                Icon temp = Icon.FromHandle(hIcon);
                Icon icon = (Icon)temp.Clone();
                temp.Dispose();
                DestroyIcon(hIcon);
                b.Dispose();
                return icon; // Warning: make sure to dispose icon once it's used in order to avoid gdi handle leak
            }
        }

        /// <summary>Try to change this activity to the same Wall panel activity</summary>
        /// <param name="overlayFirmKey">Firm key used for the overlay</param>
        /// <returns>Always true</returns>
        public override bool ConvertToWallPanel(KeyId overlayFirmKey)
        {
            return true;
        }
        #endregion
        #region Overrides

        /// <summary>Creates a copy of itself. Used by CreateCopy(DataManager, Project)</summary>
        /// <param name="usedatamanager">To create a copy with another datamanager (probably making a 
        ///     copy to clipboard.</param>
        /// <param name="substitutiontable">Table mapping originals to their copies</param>
        /// <returns>The copy</returns>
        public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
        {
            if (usedatamanager == null || substitutiontable == null)
                return null;
            EscientServerActivity copy = usedatamanager.CreateBlankEscientServerActivity();
            // The original is registered before children are copied, so references to this
            // activity found during their copying can be mapped to the copy.
            substitutiontable.Add(this, copy);

            copy.MediaType = this.mediaType;
            // The address object is assigned, not cloned, so the copy and the original refer to
            // the same NetworkAddress instance.
            copy.NetworkAddress = this.networkAddress;
            copy.Name = Name;
            copy.ProntoScriptName = this.ProntoScriptName;
            copy.ProntoScript = this.ProntoScript;
            copy.ProntoType = this.ProntoType;
            copy.StretchBackground = this.StretchBackground;
            if (backgroundImage != null)
                copy.BackgroundImage = usedatamanager.CreateImageElement(backgroundImage);


            // Delete the existing pages that were created by default
            Collection<Page> tempPages = copy.GetPagesIncludingDeleted();
            // The blank activity may already hold default pages, which are removed so that only
            // the original's pages remain.
            if (tempPages != null)
            {
                for(int i = 0; i < tempPages.Count; i++)
                {
                    copy.RemovePage(tempPages[i]);
                    tempPages[i].Dispose();
                    tempPages[i] = null;
                }
            }

            Page originalPage = null;
            for (int i = 0; i < pages.Count; i++)
            {
                originalPage = pages[i];
                // Deleted pages, keys and firm keys are left out of the copy.
                if (originalPage != null && !originalPage.Deleted)
                    copy.AddPage(originalPage.CreateCopy(usedatamanager, substitutiontable) as Page);
            }

            HardKey originalHardKey = null;
            for (int i = 0; i < hardKeys.Count; i++)
            {
                originalHardKey = hardKeys[i];
                if (originalHardKey != null && !originalHardKey.Deleted)
                    copy.AddHardKey(originalHardKey.CreateCopy(usedatamanager, substitutiontable) as HardKey);
            }

            FirmKey originalFirmKey = null;
            for (int i = 0; i < firmKeys.Count; i++)
            {
                originalFirmKey = firmKeys[i];
                if (originalFirmKey != null && !originalFirmKey.Deleted)
                    copy.AddFirmKey(originalFirmKey.CreateCopy(usedatamanager, substitutiontable) as FirmKey);
            }

            // The defaults are filled in after the copied keys are added, so copied keys take
            // precedence and only missing ones are created.
            copy.AddDefaultHardKeys();
            copy.AddMissingFirmKeys();

            copy.ActionList = this.ActionList.CreateCopy(usedatamanager, substitutiontable) as ActionList;

            return copy;
        }

        /// <summary>Implements interface ICfElement</summary>
        public override void SetKeyState()
        {
            // Ctrl and Alt are tested before plain left drag, because that branch would also
            // match. With no left button, the previous drag state is kept.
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
                dragOperation = DragOperation.ActivityMove;
                dragCursor = MainForm.MoveCursor;
                dragDescription = Program.RM.GetString("ActivityMove");
            }
        }

        /// <summary>Whether paste operation is allowed</summary>
        /// <param name="contentType">Type of the clipboard content</param>
        /// <returns>Whether paste is allowed</returns>
        public override bool IsPasteAllowed(ClipboardContentType contentType)
        {
            if (!base.IsPasteAllowed(contentType))
                return false;

            switch (contentType)
            {
                // Pages cannot be pasted into this activity, even where the base allows it.
                case ClipboardContentType.Page:
                    return false;
            }

            return true;
        }
        #endregion

        #region Notify
        /// <summary>notification that media server activity attribute changed</summary>
        /// <param name="args">Change information</param>
        public void Notify(EscientActivityAttributeChangeEventArgs args)
        {
            // Setting changed first is what allows the attribute event to be raised.
            changed = true;
            OnEscientActivityAttributeChanged(this, args);
        }

        /// <summary>
        /// Set state flags
        /// </summary>
        /// <param name="more">Flags to add</param>
        private void SetState(EscientServerActivity.EscientServerActivityStateFlags more)
        {
            EscientServerActivity.EscientServerActivityStateFlags newstate = escientactivitystate;
            newstate |= more;
            if (escientactivitystate != newstate)
            {
                escientactivitystate = newstate;
                // Propagation happens only when the set of flags actually changes.
                PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.State, this));
            }
        }

        /// <summary>
        /// Clear state flags
        /// </summary>
        /// <param name="less">Flags to clear</param>
        private void ResetState(EscientServerActivity.EscientServerActivityStateFlags less)
        {
            EscientServerActivity.EscientServerActivityStateFlags newstate = escientactivitystate;
            newstate &= ~less;
            if (escientactivitystate != newstate)
            {
                escientactivitystate = newstate;
                PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.State, this));
            }
        }


        /// <summary>
        /// Check and set state
        /// </summary>
        /// <returns>Change information</returns>
        protected override ElementEventArgs CheckAndSetState()
        {
            ElementEventArgs e = base.CheckAndSetState();
            EscientServerActivity.EscientServerActivityStateFlags newstate = EscientServerActivity.EscientServerActivityStateFlags.None;
            // The state is rebuilt from the current address rather than patched, so stale flags
            // are dropped.
            if (!networkAddress.Valid)
                newstate |= EscientServerActivity.EscientServerActivityStateFlags.NetworkAddressNotValid;
            if (escientactivitystate != newstate)
            {
                escientactivitystate = newstate;
                // The State bit is added so that the propagation below happens even if the base
                // reported no change.
                e.WhatChanged |= ElementEventArgs.ChangeFlags.State;    // So propagation will occur
            }
            if (e.WhatChanged != ElementEventArgs.ChangeFlags.NoChange)
                PropagateState(e);
            return e;
        }

        private bool NetworkAddressNotValid { get { return (((short)escientactivitystate & 0x01) == 0x01); } }

        #endregion
    }
 
    #region Event Classes
    #region EscientActivityAttributeChangeEventArgs
    /// <summary>This class provides information about the media server activity attribute that changed</summary>
    public class EscientActivityAttributeChangeEventArgs : EventArgs
    {
        /// <summary>Flags expressing what change(s) occurred</summary>
        [FlagsAttribute]
        public enum ChangeFlags : short 
        { 
            /// <summary> No change</summary>   
            NoChange = 0x00, 
            /// <summary>Media type changed</summary>   
            MediaType = 0x01,  
            /// <summary>IP address changed</summary>   
            NetworkAddress = 0x02,
            /// <summary>All changed</summary>
            AllNew = 0x03   
        }
        /// <summary>Flags describing which properties changed</summary>
        public ChangeFlags WhatChanged;
        /// <summary>The object sender that caused the change</summary>
        public object Initiator;
        
        /// <summary>constructor</summary>
        /// <param name="change">change that was made</param>
        public EscientActivityAttributeChangeEventArgs(ChangeFlags change)
        {
            WhatChanged = change;
        }

        /// <summary>has the media type changed</summary>
        public bool MediaTypeChanged { get { return ((ChangeFlags)((short)WhatChanged & 0x01) == ChangeFlags.MediaType); } }
        /// <summary>has the network address changed</summary>
        public bool NetworkAddressChanged { get { return ((ChangeFlags)((short)WhatChanged & 0x02) == ChangeFlags.NetworkAddress); } }
    }
    #endregion // class EscientActivityAttributeChangeEventArgs
    #endregion // event classes
}
