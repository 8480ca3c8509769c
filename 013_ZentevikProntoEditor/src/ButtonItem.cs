/*
 * Models an editable button: its released and pressed appearance (colours with a separate
 * transparency flag, plus image references), its action list and script text, and an optional link
 * to a hard key of the enclosing activity. While the link is on and the hard key is found, the
 * getters for script, script name, active flag and action list return the hard key's values, and
 * the hard key's attribute changes are re-raised as this button's ButtonAttributeChanged events.
 * Image validity is kept in a small flag set that drives Valid, ValidityReason and state
 * propagation to the action list. After loading, ResolveAfterLoad turns stored image ids into
 * references and subscribes to the hard key. ButtonAttributeChangeEventArgs carries the bit mask
 * of what changed.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
	public class ButtonItem : Item, CFInterfaces.ICfButtonItem, ILink<ImageElement, ElementEventArgs>
	{
        /// <summary>
        /// Bit flags, so both image problems can be recorded at once; the value None means the
        /// button adds no validity problem of its own to the base item's.
        /// </summary>
        [Flags]
        protected enum ButtonItemStateFlags : short
        {
            None                            = 0,
	        ReleasedStateImageNotValid      = (1 << 0),
            PressedStateImageNotValid       = (1 << 1),
        }

        /// <summary>
        /// Raised by every attribute setter below, but only while
        /// ActiveComponentNotificationEnabled is true.
        /// </summary>
        public event EventHandler<ButtonAttributeChangeEventArgs> ButtonAttributeChanged;

        #region Active Component Notification
        protected virtual void OnButtonAttributeChanged(object sender, ButtonAttributeChangeEventArgs e)
        {
            // Events are dropped, not queued, while notification is disabled; Notify turns
            // notification back on before raising.
            if (                ActiveComponentNotificationEnabled == true
                && ButtonAttributeChanged != null) ButtonAttributeChanged(sender, e);
        }

        #endregion

        // Private attributes
        private Color backgroundColor;
        private bool transparent;
        private Color backgroundColorPressed;
        private bool transparentPressed;
        private ImageElement image;
        /// <summary>
        /// Holds an image id read during loading until ResolveAfterLoad looks it up; the ImageId
        /// getter never reads it.
        /// </summary>
        private uint imageId;
        private ImageElement pressedImage;
        private uint pressedImageId;

        /// <summary>
        /// May stay null until the ActionList getter creates one on first access.
        /// </summary>
        protected ActionList actionList;
        private string prontoScript;
        private string prontoScriptName;
        private bool isProntoScriptActive;

        // Ignore, this is how we store state.  Ignore is better than making member functions private.
        private ButtonItemStateFlags buttonitemstate;

        private bool prontoScriptNameReadOnly;
        /// <summary>
        /// Only used through GetLinkedHardKey, and only while isLinkedToHardKey is true.
        /// </summary>
        private KeyId hardKeyId = KeyId.Home_RC54Exit;
        private bool isLinkedToHardKey;

		public ButtonItem(DataManager dataManager, UInt32 id)
			: base(dataManager, id)
		{
			this.backgroundColor = Color.White;
			this.transparent = false;

			this.backgroundColorPressed = Color.White;
			this.transparentPressed = false;

			this.image = null;
			this.pressedImage = null;

            this.prontoScript = "";
            this.prontoScriptName = "";
            this.isProntoScriptActive = false;

			// Every new button starts with an empty label object, so CreateCopy's label check is
			// true unless the label is later set to null.
			this.label = new Label();
		}

        protected override void Dispose(bool disposing)
        {
            // Guard so a second Dispose call does nothing.
            if (disposed)
            {
                return;
            }

            try
            {
                if (disposing)
                {
                    // Dispose managed resources.
                    DropReference(image);
                    // DropReference also removes this button's reference from each image, so both
                    // image fields are null afterwards.
                    DropReference(pressedImage);
                    if (this.actionList != null)
                    {
                        // The action list is owned by this button, so it is disposed here, not
                        // only unlinked.
                        this.actionList.Dispose();
                        this.actionList = null;
                    }
                }
            }
            finally
            {
                // Call base.Dispose(disposing).
                base.Dispose(disposing);

                // Complete disposing of object.
                disposed = true;
            }
        }

        //------------
        // Properties
        //------------
        public Color BackgroundColor
        {
            // The stored colour is kept while transparent, so switching transparency off restores
            // nothing by itself; a later non-transparent set supplies the colour.
            get
            {
                if (transparent)
                        return Color.Transparent;

                return backgroundColor;
            }
            set
            {
                // Compares with the getter, not the field: while transparent, setting
                // Color.Transparent again is a no-op and raises no event.
                if (BackgroundColor == value)
                        return;

                // Only a value equal to Color.Transparent under Color's == sets the flag; for
                // example, with backgroundColor White, setting Transparent leaves the field White
                // and makes the getter return Transparent.
                if (value == Color.Transparent)
                        transparent = true;
                else
                {
                        transparent = false;
                        backgroundColor = value;
                }

                ButtonAttributeChangeEventArgs args = new ButtonAttributeChangeEventArgs(ButtonAttributeChangeEventArgs.ChangeFlags.BackColor);
                OnButtonAttributeChanged(this, args);
            }
        }

        public Color BackgroundColorPressed
        {
            get
            {
                if (transparentPressed)
                        return Color.Transparent;

                return backgroundColorPressed;
            }
            set
            {
                // Same scheme as BackgroundColor, applied to the pressed state and its own
                // transparency flag.
                if (BackgroundColorPressed == value)
                        return;

                if (value == Color.Transparent)
                        transparentPressed = true;
                else
                {
                        transparentPressed = false;
                        backgroundColorPressed = value;
                }

                ButtonAttributeChangeEventArgs args = new ButtonAttributeChangeEventArgs(ButtonAttributeChangeEventArgs.ChangeFlags.PressedBackColor);
                OnButtonAttributeChanged(this, args);
            }
        }

        public UInt32 ImageId
        {
            get
            {
                // Reports the id of the live image reference, or 0 when there is none or it was
                // deleted, regardless of what the setter stored.
                if (image != null && image.Deleted == false) return image.Id;
                return 0;
            }
            // Only records a pending id for ResolveAfterLoad; it changes no image reference and
            // raises no event.
            set { imageId = value; }
        }

        public UInt32 PressedImageId
        {
            get
            {
                if (pressedImage != null && pressedImage.Deleted == false) return pressedImage.Id;
                return 0;
            }
            set { pressedImageId = value; }
        }

        public bool ProntoScriptNameReadOnly
        {
            get { return prontoScriptNameReadOnly; }
            set { prontoScriptNameReadOnly = value; }
        }

        public virtual string ProntoScriptName
        {
            get
            {                
                string str = prontoScriptName;
                // When linked and the hard key is found, the hard key's name is shown; otherwise
                // the button's own name is returned.
                if (IsLinkedToHardKey)
                {
                    HardKey hardKey = GetLinkedHardKey();
                    if (hardKey != null)
                    {
                        str = hardKey.ProntoScriptName;
                    }
                }
                return str;
            }
            set
            {
                // While read-only, every assignment is ignored silently, including clearing the
                // name.
                if (ProntoScriptNameReadOnly) return;

                // Null and empty both become "", so a null assignment to an empty name raises no
                // event.
                if (string.IsNullOrEmpty(value)) value = "";
                // Compares with the button's own field, not the getter, so while linked a set
                // still writes the local name, which the getter hides.
                if (prontoScriptName == value) return;

                prontoScriptName = value;

                ButtonAttributeChangeEventArgs args = new ButtonAttributeChangeEventArgs(ButtonAttributeChangeEventArgs.ChangeFlags.ProntoScriptName);
                OnButtonAttributeChanged(this, args);
            }
        }

        public string ProntoScript
        {
            get 
            {                
                // A linked button whose hard key cannot be found, for example one with no Activity
                // grandparent, falls back to its own script.
                if (IsLinkedToHardKey)
                {
                    HardKey hardKey = GetLinkedHardKey();
                    if (hardKey != null)
                    {
                        return hardKey.ProntoScript;
                    }
                }
                return prontoScript;
            }
            set 
            {
                // Writes the local script even while linked; the getter keeps returning the hard
                // key's script until the link is removed.
                if (string.IsNullOrEmpty(value)) value = "";
                if (prontoScript == value) return;

                prontoScript = value;

                ButtonAttributeChangeEventArgs args = new ButtonAttributeChangeEventArgs(ButtonAttributeChangeEventArgs.ChangeFlags.ProntoScript);
                OnButtonAttributeChanged(this, args);
            }
        }

        public bool IsProntoScriptActive
        {
            get 
            {                
                if (IsLinkedToHardKey)
                {
                    HardKey hardKey = GetLinkedHardKey();
                    if (hardKey != null)
                    {
                        return hardKey.IsProntoScriptActive;
                    }
                }
                return isProntoScriptActive;
            }
            set 
            {
                // Like the other setters, this writes only the button's own flag; the linked hard
                // key's flag is not touched.
                if (isProntoScriptActive == value) return;
                isProntoScriptActive = value;

                ButtonAttributeChangeEventArgs args = new ButtonAttributeChangeEventArgs(ButtonAttributeChangeEventArgs.ChangeFlags.ProntoScriptActive);
                OnButtonAttributeChanged(this, args); 
            }
        }

        //--------------------
        // CF Interface stuff
        //--------------------
        public void GetActionList(out CFInterfaces.ICfActionList cfActionList)
        {
            // Uses the ActionList property, so while linked this returns the hard key's list, and
            // on an unlinked button it may create an empty list first.
            if (this.ActionList != null && this.ActionList.Deleted == false)
                     cfActionList = this.ActionList;
            else     cfActionList = null;
        }

        public void SetActionList(CFInterfaces.ICfActionList cfActionList)
        {
            // A value that is not an ActionList becomes null, which detaches the current list.
            this.ActionList = cfActionList as ActionList;
        }

        public void GetImage(out CFInterfaces.ICfImageElement cfImage)
        {
            if (image != null && image.Deleted == false) cfImage = image;
            else                                            cfImage = null;
        }

        public void GetPressedImage(out CFInterfaces.ICfImageElement cfImage)
        {
            if (pressedImage != null && pressedImage.Deleted == false) cfImage = pressedImage;
            else                                                          cfImage = null;
        }

        public bool IsLinkedToHardKey
        {
            get { return isLinkedToHardKey; }
            set 
            {
                if (isLinkedToHardKey == value) 
                {
                    return;
                }

                // Order matters: Unsubscribe and Subscribe only act while the flag is true, so
                // unsubscribing must happen before clearing it and subscribing after setting it.
                if (isLinkedToHardKey)
                {
                    UnsubscribeToLinkedHardKeyEvents();
                }

                isLinkedToHardKey = value;

                if (isLinkedToHardKey)
                {
                    SubscribeToLinkedHardKeyEvents();
                }

                OnButtonAttributeChanged(this,
                   new ButtonAttributeChangeEventArgs(ButtonAttributeChangeEventArgs.ChangeFlags.HardKeyLinkActive));
            }
        }

        public KeyId KeyId
        {
            get { return hardKeyId; }
            set 
            { 
                if (hardKeyId == value)
                {
                    return;
                }

                // GetLinkedHardKey looks up the key by KeyId, so the handler is removed from the
                // old key before the id changes and added to the new key afterwards.
                UnsubscribeToLinkedHardKeyEvents();
                hardKeyId = value;
                SubscribeToLinkedHardKeyEvents();

                OnButtonAttributeChanged(this,
                   new ButtonAttributeChangeEventArgs(ButtonAttributeChangeEventArgs.ChangeFlags.HardKeyLink));
            }
        }
        
        public override ItemType ItemType
        {
            get { return ItemType.Button; }
        }

        /// <summary>
        /// Allow any delayed components to resolve their associates.
        /// </summary>
        public override void ResolveAfterLoad()
        {
            // Stored ids are resolved through the setters, so references are counted and image
            // validity flags are set as they would be on a normal assignment.
            if (imageId > 0) Image = this.DataManager.LookupImage(imageId);
            if (pressedImageId > 0) PressedImage = this.DataManager.LookupImage(pressedImageId);
            if (actionList != null)
            {
                actionList.Parent = this;
                // The action list's parent is set before it resolves, so its own resolution can
                // reach this button.
                actionList.ResolveAfterLoad();
            }
            // Pending ids are cleared so a repeated call does not look the images up again.
            this.imageId = 0;
            this.pressedImageId = 0;
            // Subscribing needs the Parent.Parent chain to reach an Activity, which is why it runs
            // here and not in the constructor.
            SubscribeToLinkedHardKeyEvents();

            //base has to be called last - as this will target the Parent's Parent and this might still need the method to be executed.
            base.ResolveAfterLoad();
        }

        public override ElementType ElementType
        {
            get { return ElementType.ButtonItem; }
        }

        public override string ValidityReason
        {
            get
            {
                // A problem in the base item takes priority; of the button's own problems, the
                // released image is reported before the pressed one, and "" means none.
                if (base.Valid == false) return base.ValidityReason;

                if (ReleasedStateImageNotValid)                 return GetValidityReason(ButtonItemStateFlags.ReleasedStateImageNotValid           );
                if (PressedStateImageNotValid)                  return GetValidityReason(ButtonItemStateFlags.PressedStateImageNotValid            );
                
                return "";
            }
        }

        protected string GetValidityReason(ButtonItemStateFlags reason)
        {
            switch (reason)
            {
                // Each flag maps to a localised resource string; an unknown or combined flag value
                // yields "".
                case ButtonItemStateFlags.ReleasedStateImageNotValid:           return Program.RM.GetString("Warning_Button_ReleasedStateImageNotValid");
                case ButtonItemStateFlags.PressedStateImageNotValid:            return Program.RM.GetString("Warning_Button_PressedStateImageNotValid" );
            }
            return "";
        }

        public override bool Valid
        {
            get
            {
                if (base.Valid == false) return false;
                // Any set flag makes the button invalid, even when the base item is valid.
                return (buttonitemstate == ButtonItemStateFlags.None);
            }
        }

        /// <summary>
        /// Chooses the drag operation from the mouse button and the exact modifier set; when the
        /// left button is not down, the previous drag fields stay as they were.
        /// </summary>
        public override void SetKeyState()
        {
            // ModifierKeys is compared with ==, so combined modifiers match none of the three
            // modifier branches: left drag with Ctrl+Shift falls through to ButtonMove.
            if (Control.MouseButtons == MouseButtons.Left && (Control.ModifierKeys == Keys.Control))
            {
                dragOperation = DragOperation.ButtonCopy;
                dragCursor = MainForm.CopyCursor;
                dragDescription = Program.RM.GetString("ButtonCopy");
                return;
            }
 
            if (Control.MouseButtons == MouseButtons.Left && (Control.ModifierKeys == Keys.Alt))
            {
                dragOperation = DragOperation.ButtonActionReplace;
                dragCursor = MainForm.ActionsCursor;
                dragDescription = Program.RM.GetString("ActionReplace");
                return;
            }
 
            if (Control.MouseButtons == MouseButtons.Left && (Control.ModifierKeys == Keys.Shift))
            {
                dragOperation = DragOperation.ButtonAppearanceReplace;
                dragCursor = MainForm.ImagesCursor;
                dragDescription = Program.RM.GetString("AppearanceReplace");
                return;
            }
 
            if (Control.MouseButtons == MouseButtons.Left)
            {
                dragOperation = DragOperation.ButtonMove;
                dragCursor = MainForm.MoveCursor;
                dragDescription = Program.RM.GetString("ButtonMove");
                return;
             }
        }
		
        public virtual ActionList ActionList
		{
			get
            {
                // While linked and the hard key is found, the hard key's list is returned and no
                // local list is created.
                if (IsLinkedToHardKey)
                {
                    HardKey hardKey = GetLinkedHardKey();
                    if (hardKey != null)
                    {
                        return hardKey.ActionList;
                    }
                }
                if (actionList == null)
                {
                    // Creates the list through the setter so the old-list parent reset and parent
                    // assignment happen in one place; with no DataManager, an unregistered list
                    // with id 0 is made.
                    if (this.DataManager != null)
                             this.ActionList = this.DataManager.CreateActionList();
                    else     this.ActionList = new ActionList(null, 0);

                    actionList.Parent = this;
                }
                return actionList;
            }

			set
            {
                if (actionList == value) return;

				// Detaches the old list so it no longer treats this button as its parent; the old
				// list is not disposed.
				if (actionList != null)
						actionList.Parent = null;
				
				actionList = value;
				
				if (actionList != null)
						actionList.Parent = this;
			}
		}

		public ImageElement Image
		{
			get { return image; }
			set
            {
                // The reference count is moved from the old image to the new one, so each image
                // knows which buttons use it.
                if (image == value) return;

				// Drop our previous (if any) reference to the image
				if (image != null)
						image.RemoveReference(this);

				image = value;
				
				// Add our reference to new image (if any)
				if (image != null)
						image.AddReference(this);
		
				// Our wrapper doesn't exist any more...
				if (image == null || image.Valid == true)
						ResetState(ButtonItemStateFlags.ReleasedStateImageNotValid);
				else	SetState(ButtonItemStateFlags.ReleasedStateImageNotValid);

                // Raised even when the image was cleared, so listeners can redraw without it.
                ButtonAttributeChangeEventArgs args = new ButtonAttributeChangeEventArgs(ButtonAttributeChangeEventArgs.ChangeFlags.Image);
                OnButtonAttributeChanged(this, args);
			}
		}

		public ImageElement PressedImage
		{
			get { return pressedImage; }
			set 
			{
                // Mirrors the Image setter for the pressed state, with its own validity flag and
                // change flag.
                if (pressedImage == value) return;

				// Drop our previous (if any) reference to the image
				if (pressedImage != null)
						pressedImage.RemoveReference(this);

				pressedImage = value;
				
				// Add our reference to new image (if any)
				if (pressedImage != null)
						pressedImage.AddReference(this);
		
				// Our wrapper doesn't exist any more...
				if (pressedImage == null || pressedImage.Valid == true)
						ResetState(ButtonItemStateFlags.PressedStateImageNotValid);
				else	SetState(ButtonItemStateFlags.PressedStateImageNotValid);

                ButtonAttributeChangeEventArgs args = new ButtonAttributeChangeEventArgs(ButtonAttributeChangeEventArgs.ChangeFlags.PressedImage);
                OnButtonAttributeChanged(this, args);
			}
		}

        //-----------------
		// Element Methods
		//-----------------
        public override Element CreateCopy(DataManager usedatamanager)
		{
			return CreateCopy(usedatamanager, null);
		}

		public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
		{
			// Without a target data manager nothing can be created, so the copy is null rather
			// than an exception.
			if (usedatamanager == null)
				return null;
			
			ButtonItem buttonitem =  usedatamanager.CreateButtonItem();

			buttonitem.Position = this.position;
			buttonitem.Dimension = this.dimension;
			
			// The label is duplicated, so the copy does not share the label object with this
			// button.
			if (label != null)	buttonitem.Label = new Label(label);

			// Uses the getters, so a transparent colour is copied as Color.Transparent, and the
			// copy's setter turns it into its own transparency flag.
			buttonitem.BackgroundColor = this.BackgroundColor;
			buttonitem.BackgroundColorPressed = this.BackgroundColorPressed;
			
			// The images get new image elements in the target data manager, so reference counts on
			// the original images are not affected.
			if (image != null)         buttonitem.Image        = (ImageElement) usedatamanager.CreateImageElement(this.image);
			if (pressedImage != null)  buttonitem.PressedImage = (ImageElement) usedatamanager.CreateImageElement(this.pressedImage);
			
			// Goes through the ActionList getter, so a linked button copies the hard key's list,
			// and the substitution table lets links inside the copied actions be redirected to
			// copied elements.
			buttonitem.ActionList       = this.ActionList.CreateCopy(usedatamanager, substitutiontable) as ActionList;
            buttonitem.ProntoScript     = this.prontoScript;
            buttonitem.IsProntoScriptActive = this.isProntoScriptActive;
            buttonitem.ProntoScriptName = this.prontoScriptName;
            // The link flag is set before KeyId, so the KeyId setter's unsubscribe and resubscribe
            // already run under the copied link state.
            buttonitem.IsLinkedToHardKey = this.isLinkedToHardKey;
            buttonitem.KeyId            = this.KeyId;
      
            return buttonitem;
		}

        public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
		{
            // Only the action list holds links that can point into the substitution table; images
            // are not substituted.
            if (actionList != null) actionList.SubstituteLinks(substitutiontable);
		}

		public override void ClearExternalLinks()
		{
            if (actionList != null) actionList.ClearExternalLinks();
		}

        /// <summary>
        /// Leaves ActiveComponentNotificationEnabled true after the call, so later attribute
        /// changes are raised too.
        /// </summary>
        public virtual void Notify(ButtonAttributeChangeEventArgs args)
        {
            // Make sure notifications are enabled so the change gets raised
            ActiveComponentNotificationEnabled = true;

            //this should activate the "property" changed which will refresh everything
            OnButtonAttributeChanged(this, args);
        }

		#region Element state and state change processing
		private void SetState(ButtonItemStateFlags more)
		{
            ButtonItemStateFlags newState = buttonitemstate;
			// For example, with ReleasedStateImageNotValid (1) already set, adding
			// PressedStateImageNotValid (2) gives 3, a change that is propagated as a validity
			// change.
			newState |= more;

			// Setting a flag that is already set changes nothing and propagates nothing.
			if (buttonitemstate != newState)
			{
				buttonitemstate = newState;
				PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.Validity, this));
			}
		}

		private void ResetState(ButtonItemStateFlags less)
		{
			ButtonItemStateFlags newState = buttonitemstate;
			// Clears only the given bits; for example, resetting ReleasedStateImageNotValid on a
			// state of 2 leaves 2, so nothing is propagated.
			newState &= ~less;
			if (buttonitemstate != newState)
			{
				buttonitemstate = newState;
				PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.Validity, this));
			}
		}
		
		protected override void PropagateState(ElementEventArgs e)
		{
            // The action list is told before this button's own state event is raised.
            if (actionList != null) actionList.ParentStateChanged(e);
            OnElementStateChanged(this, e);
		}

        protected override ElementEventArgs CheckAndSetState()
        {
            // Recomputes the image flags from scratch instead of adjusting them, so flags left
            // over from images that have since become valid are cleared.
            ElementEventArgs args = base.CheckAndSetState();
            
            ButtonItemStateFlags newState = ButtonItemStateFlags.None;

            if (image != null && image.Valid == false)
                    newState |= ButtonItemStateFlags.ReleasedStateImageNotValid;
			
            if (pressedImage != null && pressedImage.Valid == false)
                    newState |= ButtonItemStateFlags.PressedStateImageNotValid;
			
			if (buttonitemstate != newState)
			{
				buttonitemstate = newState;
				// Validity is merged into the base's change mask, so one propagation carries both
				// the base item's changes and the button's own.
				args.WhatChanged |= ElementEventArgs.ChangeFlags.Validity;
			}

			// Nothing is propagated when neither the base nor the image checks changed anything.
			if (args.WhatChanged != ElementEventArgs.ChangeFlags.NoChange)
					PropagateState(args);
	
			return args;
        }

        /// <summary>
        /// True only when the released-image bit is set, whatever the other bit is.
        /// </summary>
        protected bool ReleasedStateImageNotValid   { get { return (buttonitemstate & ButtonItemStateFlags.ReleasedStateImageNotValid  ) == ButtonItemStateFlags.ReleasedStateImageNotValid  ; } }
        protected bool PressedStateImageNotValid    { get { return (buttonitemstate & ButtonItemStateFlags.PressedStateImageNotValid   ) == ButtonItemStateFlags.PressedStateImageNotValid   ; } }
		#endregion

        #region ILink interface
        /// <summary>
        /// Indicate that this element targets an element external to this file
        /// </summary>
        /// <returns></returns>
        public bool IsTargetExternal()
        {
            // Image targets of a button always count as internal to the file.
            return false;
        }

        /// <summary>
        /// Notification from target that we no longer target it.
        /// </summary>
        /// <param name="target"></param>
        public void DropReference(ImageElement target)
        {
            // Both fields are checked, so an image used as both released and pressed image is
            // dropped from both; this does not update the validity flags.
            if (image != null && target == image)
            {
                image.RemoveReference(this);
                image = null;
            }
            if (pressedImage != null && target == pressedImage)
            {
                pressedImage.RemoveReference(this);
                pressedImage = null;
            }
        }

        public void ReplaceTarget(ImageElement original, ImageElement replacement)
        {

        }
        /// <summary>
        /// The target has been invalidated
        /// </summary>
        /// <param name="args"></param>
        public void OnTargetValidityChange(ElementEventArgs args)
        {

        }

        // target attribute has been changed
        public void OnTargetAttributeChange(ElementEventArgs args)
        {

        }
        #endregion

        #region HardKey stuff
        public HardKey GetLinkedHardKey()
        {
            // Returns null in every case where no key can be found: link off, no parent or
            // grandparent, or a grandparent that is not an Activity.
            if (IsLinkedToHardKey == false)
            {
                return null;
            }

            if (this.Parent == null || this.Parent.Parent == null)
            {
                return null;
            }

            Activity activity = this.Parent.Parent as Activity;
            if (activity == null)
            {
                return null;
            }

            // The hard key is looked up on the enclosing Activity for each call, not cached, so
            // the result follows the current parent chain and KeyId.
            return activity.GetHardKeyFromID(this.KeyId);
        }

        public void SubscribeToLinkedHardKeyEvents()
        {
            if (IsLinkedToHardKey)
            {
                HardKey hardKey = GetLinkedHardKey();
                // If the hard key cannot be found yet, no handler is attached, and a later call is
                // needed once the parent chain exists.
                if (hardKey != null)                
                {
                    hardKey.HardKeyAttributeChanged +=
                        new EventHandler<HardKeyAttributeChangeEventArgs>(hardKey_HardKeyAttributeChanged);
                }
            }
        }

        /// <summary>
        /// Unsubscribe from notifications on the hardkey
        /// </summary>
        private void UnsubscribeToLinkedHardKeyEvents()
        {
            if (IsLinkedToHardKey)
            {
                HardKey hardKey = GetLinkedHardKey();
                if (hardKey != null)
                {
                    // Removing works with a new delegate instance because delegates for the same
                    // method and target compare equal.
                    hardKey.HardKeyAttributeChanged -=
                        new EventHandler<HardKeyAttributeChangeEventArgs>(hardKey_HardKeyAttributeChanged);
                }
            }
        }

        /// <summary>
        /// Handle notifications from the hardkey that is linked to this button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void hardKey_HardKeyAttributeChanged(object sender, HardKeyAttributeChangeEventArgs e)
        {
            // use the element itself, but only when linked
            if (IsLinkedToHardKey)
            {
                ButtonAttributeChangeEventArgs.ChangeFlags changeFlag = ButtonAttributeChangeEventArgs.ChangeFlags.NoChange;
                // Each hard key change maps onto the matching button flag so that listeners treat
                // it like a change made on the button itself.
                if (e.ActionsChanged)               changeFlag |= ButtonAttributeChangeEventArgs.ChangeFlags.Actions;
                if (e.ProntoScriptActiveChanged)    changeFlag |= ButtonAttributeChangeEventArgs.ChangeFlags.ProntoScriptActive;
                if (e.ProntoScriptChanged)          changeFlag |= ButtonAttributeChangeEventArgs.ChangeFlags.ProntoScript;
                // A punch-through change on the hard key is reported as a HardKeyLink change.
                if (e.PunchThroughChanged)          changeFlag |= ButtonAttributeChangeEventArgs.ChangeFlags.HardKeyLink;

                // Raised even when no known flag was set, in which case it carries NoChange.
                OnButtonAttributeChanged(this, new ButtonAttributeChangeEventArgs(changeFlag));
            }
        }
        #endregion      
	}


	/// <summary>
	/// Element event args class for ButtonAttributeChange events raised from Elements during updates.
	/// </summary>
	public class ButtonAttributeChangeEventArgs : EventArgs
	{
        /// <summary>
        /// Bit flags, so one event can report several changes at once.
        /// </summary>
        [Flags]
		public enum ChangeFlags : int
		{
			NoChange				= 0x0000,
            BackColor               = 0x0001,
			PressedBackColor		= 0x0002,
			Image					= 0x0004,
			PressedImage			= 0x0008,
			/// <summary>
			/// Appearance combines the four appearance bits, giving 0x000F.
			/// </summary>
			Appearance				= (BackColor | PressedBackColor | Image | PressedImage),
			Actions					= 0x0010,
            ProntoScriptName        = 0x0020,
            ProntoScriptActive      = 0x0040,
            ProntoScript            = 0x0080,
            HardKeyLinkActive       = 0x0100,
            HardKeyLink             = 0x0200,
			/// <summary>
			/// AllNew sets every defined bit, so every XChanged property is true for it.
			/// </summary>
			AllNew					= 0xFFFF
		}

		public ChangeFlags		WhatChanged;
		public object			Initiator;

		/// <summary>
		/// Initiator is left unset by this constructor.
		/// </summary>
		public ButtonAttributeChangeEventArgs(ChangeFlags change)
		{
			this.WhatChanged = change;
		}

        /// <summary>
        /// True only when all four appearance bits are set: for Image alone, 0x0004 &amp; 0x000F is
        /// 0x0004, not 0x000F, so this is false.
        /// </summary>
        public bool AppearanceChanged           { get { return ((WhatChanged & ChangeFlags.Appearance         ) == ChangeFlags.Appearance         ); } }
        /// <summary>
        /// Each single-bit property is true whenever its own bit is set, whatever other bits are
        /// also present.
        /// </summary>
        public bool BackColorChanged            { get { return ((WhatChanged & ChangeFlags.BackColor          ) == ChangeFlags.BackColor          ); } }
        public bool PressedBackColorChanged     { get { return ((WhatChanged & ChangeFlags.PressedBackColor   ) == ChangeFlags.PressedBackColor   ); } }
        public bool ImageChanged                { get { return ((WhatChanged & ChangeFlags.Image              ) == ChangeFlags.Image              ); } }
        public bool PressedImageChanged         { get { return ((WhatChanged & ChangeFlags.PressedImage       ) == ChangeFlags.PressedImage       ); } }
        public bool ActionsChanged              { get { return ((WhatChanged & ChangeFlags.Actions            ) == ChangeFlags.Actions            ); } }
        public bool ProntoScriptNameChanged     { get { return ((WhatChanged & ChangeFlags.ProntoScriptName   ) == ChangeFlags.ProntoScriptName   ); } }
        public bool ProntoScriptChanged         { get { return ((WhatChanged & ChangeFlags.ProntoScript       ) == ChangeFlags.ProntoScript       ); } }
        public bool ProntoScriptActiveChanged   { get { return ((WhatChanged & ChangeFlags.ProntoScriptActive ) == ChangeFlags.ProntoScriptActive ); } }
        public bool HardKeyLinkActiveChanged    { get { return ((WhatChanged & ChangeFlags.HardKeyLinkActive  ) == ChangeFlags.HardKeyLinkActive  ); } }
        public bool HardKeyLinkChanged          { get { return ((WhatChanged & ChangeFlags.HardKeyLink        ) == ChangeFlags.HardKeyLink        ); } }
	}
}
