#if TRACE
#define LOGGING

#endif

using System;

using System.Drawing;

using System.Collections.Generic;

using System.Collections.ObjectModel;

using Zentevik.Pronto.Editor.CFInterfaces;



namespace Zentevik.Pronto.Editor

{

	/// <summary>

	/// Represents an editable iMerge server activity.

	/// </summary>

    public sealed class IMergeServerActivity : Activity, ICfIMergeServerActivity

    {

        #region Public Interface

        #region Events

        public event EventHandler<IMergeActivityAttributeChangeEventArgs> IMergeActivityAttributeChanged;

        private void OnIMergeActivityAttributeChanged(object sender, IMergeActivityAttributeChangeEventArgs e)

        {

            if (!suppressevents)

            {

                return;

            }

            if (IMergeActivityAttributeChanged != null)

            {

                IMergeActivityAttributeChanged(sender, e);

            }

        }



        #endregion Events

        /// <summary>

        /// The execution zone on the iMergeServer.

        /// </summary>

        private uint outputZone;



        /// <summary>

        /// The network address to contact the iMergeServer.

        /// </summary>

        private NetworkAddress networkAddress;



        private IMergeServerActivityStateFlags imergeserverstate = IMergeServerActivityStateFlags.NetworkAddressNotValid;



        /// <summary>

        /// Service state completendess flags.

        /// </summary>

        [Flags]

        public enum IMergeServerActivityStateFlags : short

        {

            None = 0,

            NetworkAddressNotValid = 1,



        }



        /// <summary>

        /// Constructor. Do not construct explicitly, use the creator methods from AbstractData instead.

        /// </summary>

        public IMergeServerActivity(DataManager dataManager, uint id)

			: base(dataManager, id)

		{

            outputZone = 1;

            networkAddress = new NetworkAddress(NetworkAddressType.IpAddress, "0.0.0.0");

		}



        /// <summary>

        /// Gets the type of this activity.

        /// </summary>

        public override ActivityType Type

        {

            get { return ActivityType.IMergeServer; }

        }



        /// <summary>

        /// The execution zone on the iMergeServer that the task / sequence belongs to

        /// </summary>

        /// <value>The output zone.</value>

        public uint OutputZone

        {

            get { return outputZone; }

            set

            {

                if (value == outputZone) return;



                if (value < 1 || value > 16)

                {

                    outputZone = 1;

                }

                else

                {

                    outputZone = value;

                }

                var changeArgs = new IMergeActivityAttributeChangeEventArgs(IMergeActivityAttributeChangeEventArgs.ChangeFlags.OutputZone);

                OnIMergeActivityAttributeChanged(this, changeArgs);

            }

        }



        /// <summary>

        /// Gets / sets the NetworkAddress to contact the IMergeServer

        /// </summary>

        /// <value>The network address.</value>

        public NetworkAddress NetworkAddress

        {

            get { return networkAddress; }

            set

            {

                if (networkAddress.IsSameAs((value))) return;

                networkAddress = value;

                if (!networkAddress.Valid)

                    SetState(IMergeServerActivityStateFlags.NetworkAddressNotValid);

                else

                    ResetState(IMergeServerActivityStateFlags.NetworkAddressNotValid);

                var changeArgs = new IMergeActivityAttributeChangeEventArgs(IMergeActivityAttributeChangeEventArgs.ChangeFlags.NetworkAddress);

                OnIMergeActivityAttributeChanged(this, changeArgs);

            }

        }



        /// <summary>

        /// Resolves the element and all children to integrate them into the whole data context.

        /// </summary>

        /// <remarks>

        /// Called on all SaveElements after the browser StartScene block has been parsed,

        /// assigns all element IDs to elements, resolves all links between the elements and

        /// sets up the element tree.

        /// </remarks>

        public override void ResolveAfterLoad()

        {

            base.ResolveAfterLoad();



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



            for (int i = 0; i < pages.Count; i++)

            {

                pages[i].Type = PageType.IMergeServer;

            }

        }



        /// <summary>

        /// Gets or sets a value indicating the type of element.

        /// </summary>

        public override ElementType ElementType

        {

            get { return ElementType.IMergeServerActivity; }

        }



        public override string ValidityReason

        {

            get

            {

                if (!base.Valid) return base.ValidityReason;

                if (NetworkAddressNotValid)

                {

                    return (GetValidityReason(IMergeServerActivityStateFlags.NetworkAddressNotValid));

                }

                return "";

            }

        }



        private string GetValidityReason(IMergeServerActivityStateFlags state)

        {

            switch (state)

            {

                case IMergeServerActivityStateFlags.NetworkAddressNotValid:

                    return Program.RM.GetString("Warning_IMergeServer_NetworkAddressNotValid");

            }

            return "";

        }



        /// <summary>

        /// Indicates whether this element is referentially intact and supported by

        /// all associated data objects.

        /// </summary>

        public override bool Valid

        {

            get

            {

                if (!base.Valid) return false;

                return (imergeserverstate == IMergeServerActivityStateFlags.None);

            }

        }



        #endregion



        #region Defaults



        /// <summary>

        /// Adds the default hard keys.

        /// </summary>

        public override void AddDefaultHardKeys()

        {

            if (defaultKeysAdded) return;



            Collection<HardKey> hardKeyInfo = null;

            Collection<FirmKey> firmKeyInfo = null;

            SystemProjectManager.Instance.GetDefaultKeysInfo(ProntoType, out hardKeyInfo, out firmKeyInfo);



            if (hardKeyInfo != null)

            {

                //add buttons from settings

                for (int hardkeyInfoIdx = 0; hardkeyInfoIdx < hardKeyInfo.Count; hardkeyInfoIdx++)

                {

                    HardKey key = GetHardKeyFromID(hardKeyInfo[hardkeyInfoIdx].KeyId);

                    if (key == null)

                    {

                        key = aa.CreateHardKey();

                        key.KeyId = hardKeyInfo[hardkeyInfoIdx].KeyId;

                        hardKeys.Add(key);

                        key.Parent = this;

                    }

                }

            }



            // Iterate over all our existing HardKeys and mark the keys handled by the remote itself

            // (Page Up/Down, firm keys, navigation arrows, rotary wheel) as not configurable.

            // Everything else keeps its configurable state.

            for (int i = 0; i < hardKeys.Count; i++)

            {

                switch (hardKeys[i].KeyId)

                {

                    // These are not configurable.

                    case KeyId.PageUp:

                    case KeyId.PageDown:

                    case KeyId.Firm1:

                    case KeyId.Firm2:

                    case KeyId.Firm3:

                    case KeyId.Firm4:

                    case KeyId.Firm5:

                    case KeyId.CursorUp:

                    case KeyId.CursorDown:

                    case KeyId.CursorLeft:

                    case KeyId.CursorRight:

                    case KeyId.CursorOk:

                    case KeyId.RotaryCW:

                    case KeyId.RotaryCCW:

                        hardKeys[i].IsConfigurable = false;

                        break;

                }

            }



            defaultKeysAdded = true;

        }



        /// <summary>

        /// Gets a value indicating whether firm keys are configurable.

        /// </summary>

        /// <value>

        /// 	<c>true</c> if firmkeys are configurable; otherwise, <c>false</c>.

        /// </value>

        public override bool AreFirmKeysConfigurable

        {

            get { return false; }

        }



        #endregion



        #region Conversions



        /// <summary>

        /// Gets the proper activity icon.

        /// </summary>

        public override Icon Icon

        {

            get

            {

                Bitmap currentImage;

                if (Valid)

                {

                    currentImage = Properties.Resources.activityImerge;

                }

                else

                {

                    currentImage = Properties.Resources.warningActivityImerge;

                }

                IntPtr hIcon = currentImage.GetHicon();
                Icon result;
                using (Icon temp = Icon.FromHandle(hIcon))
                {
                    result = (Icon)temp.Clone();
                }
                DestroyIcon(hIcon);

                currentImage.Dispose();

                return result;

            }

        }



        /// <summary>

        /// Converts the activity to a wallpanel.

        /// </summary>

        /// <param name="overlayFirmKey">The key to use for the overlay activity.</param>

        /// <returns>True when transformation was successful.</returns>

        public override bool ConvertToWallPanel(KeyId overlayFirmKey)

        {

            return true;

        }

        #endregion



        #region Cloning



        /// <summary>

        /// Makes an independent copy of this object.

        /// Elements will have a new, unique ID.

        /// </summary>

        /// <param name="usedatamanager">the datamanager the clone is supposed to belong to</param>

        /// <param name="substitutiontable">all instances of the copied objects from the first table

        /// are supposed to be replaced with its corresponding element in the second table</param>

        /// <returns>An independent copy of this object as a Element</returns>

        /// <remarks>See the MSDN documentation concerning C# cloning. A shallow copy is very probably what you do not need,

        /// and the compiler warns you about it.</remarks>

        public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)

        {

            if (usedatamanager == null || substitutiontable == null)

            {

                return null;

            }



            IMergeServerActivity abc = usedatamanager.CreateBlankIMergeServerActivity();

            substitutiontable.Add(this, abc);



            // General Settings

            abc.OutputZone = outputZone;

            abc.NetworkAddress = networkAddress;

            abc.Name = Name;

            abc.ProntoScriptName = ProntoScriptName;

            abc.ProntoScript = ProntoScript;

            abc.ProntoType = ProntoType;

            abc.StretchBackground = StretchBackground;

            if (backgroundImage != null)

            {

                abc.BackgroundImage = usedatamanager.CreateImageElement(backgroundImage);

            }



            // Pages -- We have to create a new page collection, since CreateBlankIMergeServerActivity

            // content with an initial default page. The source Activity may or may not have a empty

            // page collection.

            Collection<Page> discardCollection1 = abc.GetPagesIncludingDeleted();

            if (discardCollection1 != null)

            {

                for (int fIdx = 0; fIdx < discardCollection1.Count; fIdx++)

                {

                    abc.RemovePage(discardCollection1[fIdx]);

                    discardCollection1[fIdx].Dispose();

                    discardCollection1[fIdx] = null;

                }

            }

            Page currentPage = null;

            for (int fIdx = 0; fIdx < pages.Count; fIdx++)

            {

                currentPage = pages[fIdx];

                if (currentPage != null && !currentPage.Deleted)

                {

                    abc.AddPage(currentPage.CreateCopy(usedatamanager, substitutiontable) as Page);

                }

            }



            // Hardkeys

            HardKey currentHardKey = null;

            for (int fIdx = 0; fIdx < hardKeys.Count; fIdx++)

            {

                currentHardKey = hardKeys[fIdx];

                if (currentHardKey != null && !currentHardKey.Deleted)

                {

                    abc.AddHardKey(currentHardKey.CreateCopy(usedatamanager, substitutiontable) as HardKey);

                }

            }



            // Firmkeys

            FirmKey currentFirmKey = null;

            for (int fIdx = 0; fIdx < firmKeys.Count; fIdx++)

            {

                currentFirmKey = firmKeys[fIdx];

                if (currentFirmKey != null && !currentFirmKey.Deleted)

                {

                    abc.AddFirmKey(currentFirmKey.CreateCopy(usedatamanager, substitutiontable) as FirmKey);

                }

            }



            // add defaults

            abc.AddDefaultHardKeys();

            abc.AddMissingFirmKeys();



            abc.ActionList = ActionList.CreateCopy(usedatamanager, substitutiontable) as ActionList;



            return abc;

        }

        #endregion



        #region Navigation



        /// <summary>

        /// Set the mouse cursor image hint, depending on mouse and key states.

        /// Called whenever the element is highlighted in treeview, so its's pretty cheap already.

        /// </summary>

        public override void SetKeyState()

        {

            if ((System.Windows.Forms.Control.MouseButtons == System.Windows.Forms.MouseButtons.Left) &&

                (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Control))

            {

                dragOperation = DragOperation.ActivityCopy;

                dragCursor = Zentevik.Pronto.Editor.MainForm.CopyCursor;

                dragDescription = Program.RM.GetString("ActivityCopy");

                return;

            }

            if ((System.Windows.Forms.Control.MouseButtons == System.Windows.Forms.MouseButtons.Left) &&

                (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Alt))

            {

                dragOperation = DragOperation.ActivityReplace;

                dragCursor = Zentevik.Pronto.Editor.MainForm.ReplaceJumpsCursor;

                dragDescription = Program.RM.GetString("ActivityReplace");

            }

            else if ((System.Windows.Forms.Control.MouseButtons == System.Windows.Forms.MouseButtons.Left))

            {

                dragOperation = DragOperation.ActivityMove;

                dragCursor = Zentevik.Pronto.Editor.MainForm.MoveCursor;

                dragDescription = Program.RM.GetString("ActivityMove");

            }

        }



        /// <summary>

        /// Determines whether a paste operation is allowed for the specified element.

        /// </summary>

        /// <param name="contentType">Type of the content.</param>

        /// <returns>

        /// 	<c>true</c> if a paste operation is allowed for the specified element; otherwise, <c>false</c>.

        /// </returns>

        public override bool IsPasteAllowed(ClipboardContentType contentType)

        {

            if (!base.IsPasteAllowed(contentType))

            {

                return false;

            }



            switch (contentType)

            {

                case ClipboardContentType.Page:

                    return false;



                default:

                    break;

            }

            return true;

        }



        /// <summary>

        /// Notify Activity Attribute Changed to subscribers

        /// </summary>

        /// <param name="args"></param>

        public void Notify(IMergeActivityAttributeChangeEventArgs args)

        {

            suppressevents = true;

            OnIMergeActivityAttributeChanged(this, args);

        }

        #endregion



        #region State stuff



        private void SetState(IMergeServerActivityStateFlags more)

        {

            IMergeServerActivityStateFlags temp = imergeserverstate;

            temp |= more;

            if (imergeserverstate != temp)

            {

                imergeserverstate = temp;

                PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.ValidityChanged, this));

            }

        }



        private void ResetState(IMergeServerActivityStateFlags less)

        {

            IMergeServerActivityStateFlags temp = imergeserverstate;

            temp &= ~less;

            if (imergeserverstate != temp)

            {

                imergeserverstate = temp;

                PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.ValidityChanged, this));

            }

        }



        protected override ElementEventArgs CheckAndSetState()

        {

            ElementEventArgs args = base.CheckAndSetState();

            IMergeServerActivityStateFlags temp = IMergeServerActivityStateFlags.None;

            if (!networkAddress.Valid)

            {

                temp |= IMergeServerActivityStateFlags.NetworkAddressNotValid;

            }

            if (imergeserverstate != temp)

            {

                imergeserverstate = temp;

                args.WhatChanged |= ElementEventArgs.ChangeFlags.ValidityChanged;

            }

            if (args.WhatChanged != ElementEventArgs.ChangeFlags.NoChange)

            {

                PropagateState(args);

            }

            return args;

        }


        private bool NetworkAddressNotValid
        {
            get { return ((imergeserverstate & IMergeServerActivityStateFlags.NetworkAddressNotValid) == IMergeServerActivityStateFlags.NetworkAddressNotValid); }
        }

        #endregion State stuff
    }
}
