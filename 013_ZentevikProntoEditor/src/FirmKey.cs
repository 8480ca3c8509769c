/*
 * Models a firm key placed in an activity, with its colours, released and pressed images,
 * position, size and label. Its actions and script come from the parent activity's hard key with
 * the same KeyId. While PunchThrough and IsConfigurable both hold, most getters return the values
 * of the firm key with that KeyId in the system activity. The local fields are still written and
 * kept. KeyId and Parent subscribe to the hard key and to that system firm key, and the relay
 * handlers re-raise the system key's events as this key's while PunchThrough holds. Image validity
 * is kept as bit flags in firmkeystate, and those flags feed Valid and ValidityReason.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ServiceProcess;
using System.Windows.Forms;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
	public class FirmKey : Item, ICfFirmKey, ILink<ImageElement, ElementEventArgs>
	{
		/// <summary>
		/// Bits combined in firmkeystate; None means neither image is invalid, and both bits set
		/// gives 3.
		/// </summary>
		public enum FirmKeyStateFlags : short
		{
			None = 0,
			ReleasedStateImageNotValid = (1 << (0)),
			PressedStateImageNotValid = (1 << (1)),
		}

		/// <summary>
		/// When transparent is set, backgroundColor keeps the last opaque colour, but the getter
		/// reports Color.Transparent; the pressed pair works the same way.
		/// </summary>
		private Color backgroundColor;
		private bool transparent;
		private Color backgroundColorPressed;
		private bool transparentPressed;
		private ImageElement image;
		private ImageElement pressedImage;
		private KeyId keyId;
		/// <summary>
		/// Image ids set during load; ResolveAfterLoad turns them into ImageElement references and
		/// then zeroes them, so these are not the live ids.
		/// </summary>
		private uint imageId;
		private uint pressedImageId;
		private FirmKeyStateFlags firmkeystate;

		public event EventHandler<FirmKeyAttributeChangeEventArgs> FirmKeyAttributeChanged;
		/// <summary>
		/// Subscribers are only called once HasListener is true, which Notify sets; until then
		/// attribute changes are dropped silently.
		/// </summary>
		protected virtual void OnFirmKeyAttributeChanged(object sender, FirmKeyAttributeChangeEventArgs e)
		{
			if (HasListener && FirmKeyAttributeChanged != null)
			{
				FirmKeyAttributeChanged(sender, e);
				return;
			}
		}

		public FirmKey(DataManager dataManager, uint id)
			: base(dataManager, id)
		{
			// Both states start opaque white with no images; label is a field of the base Item and
			// gets an empty Label.
			backgroundColor = Color.White;
			transparent = false;
			backgroundColorPressed = Color.White;
			transparentPressed = false;
			image = null;
			pressedImage = null;
			label = new Label();
		}

		/// <summary>
		/// Releases the references this key holds on both images before the base cleanup; the
		/// finally block runs the base dispose and sets disposed even if dropping a reference
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				try
				{
					if (disposing)
					{
						DropReference(image);
						DropReference(pressedImage);
					}
				}
				finally
				{
					base.Dispose(disposing);
					disposed = true;
				}
			}
		}

		public KeyType Type
		{
			get
			{
				return KeyType.FirmKey;
			}
		}

		public KeyId KeyId
		{
			get
			{
				return keyId;
			}
			set
			{
				// An unchanged id returns early, so handlers are never detached and then attached
				// twice for the same key.
				if (keyId == value)
				{
					return;
				}
				
				// detach event listener from hardkey
				Activity activity = parent as Activity;
				HardKey hardKeyDefinition = null;
				if (activity != null)
				{
					// The lookup uses the old keyId, so detaching has to happen before the
					// assignment below; otherwise the handlers stay on the old hard key and keep
					// firing.
					hardKeyDefinition = activity.GetHardKeyFromID(keyId);
					if (hardKeyDefinition != null)
					{
						hardKeyDefinition.HardKeyAttributeChanged -= new EventHandler<HardKeyAttributeChangeEventArgs>(hardKey_HardKeyAttributeChanged);
					}
				}
				
				// detach event listener from corresponding system firmkey
				FirmKey systemActivityFirmKey = GetRelatedSystemActivityFirmKey();
				// The == this check keeps the system activity's own firm key from subscribing to
				// its own events, which would make the relay handlers re-raise every event back
				// into itself.
				if (systemActivityFirmKey != null && !(systemActivityFirmKey == this))
				{
					systemActivityFirmKey.ElementStateChanged -= new EventHandler<ElementEventArgs>(firmkey_ElementStateChanged);
					systemActivityFirmKey.ItemAttributeChanged -= new EventHandler<ItemAttributeChangeEventArgs>(firmkey_ItemAttributeChanged);
					systemActivityFirmKey.FirmKeyAttributeChanged -= new EventHandler<FirmKeyAttributeChangeEventArgs>(firmkey_FirmKeyAttributeChanged);
				}
				
				// do the real work
				keyId = value;
				
				// attach event listener to hardkey
				activity = parent as Activity;
				if (activity != null)
				{
					hardKeyDefinition = activity.GetHardKeyFromID(keyId);
					if (hardKeyDefinition != null)
					{
						hardKeyDefinition.HardKeyAttributeChanged += new EventHandler<HardKeyAttributeChangeEventArgs>(hardKey_HardKeyAttributeChanged);
					}
				}
				
				// attach event listener to corresponding system firmkey
				systemActivityFirmKey = GetRelatedSystemActivityFirmKey();
				if (systemActivityFirmKey != null && !(systemActivityFirmKey == this))
				{
					systemActivityFirmKey.ElementStateChanged += new EventHandler<ElementEventArgs>(firmkey_ElementStateChanged);
					systemActivityFirmKey.ItemAttributeChanged += new EventHandler<ItemAttributeChangeEventArgs>(firmkey_ItemAttributeChanged);
					systemActivityFirmKey.FirmKeyAttributeChanged += new EventHandler<FirmKeyAttributeChangeEventArgs>(firmkey_FirmKeyAttributeChanged);
				}
			}
		}
		
		/// <summary>
		/// Example: a key in a normal activity whose hard key has no definition returns true; a key
		/// with no activity parent, or one in the system activity, returns false; otherwise the
		/// hard key's own flag decides.
		/// </summary>
		public bool PunchThrough
		{
			get
			{
				Activity currentactivity = parent as Activity;
				if (currentactivity == null || currentactivity.Type == ActivityType.System)
				{
					return false;
				}
				
				HardKey hardkey = currentactivity.GetHardKeyFromID(KeyId);
				if (hardkey == null)
				{
					return true;
				}
				return hardkey.PunchThrough;
			}
		}

		/// <summary>
		/// Unlike PunchThrough, this does not exclude the system activity, and it also returns true
		/// when no hard key matches KeyId.
		/// </summary>
		public bool IsConfigurable
		{
			get
			{
				Activity currentactivity = parent as Activity;
				if (currentactivity == null)
				{
					return false;
				}

				HardKey hardkey = currentactivity.GetHardKeyFromID(KeyId);
				if (hardkey == null)
				{
					return true;
				}
				return hardkey.IsConfigurable;
			}
		}

		public Color BackgroundColor
		{
			get
			{
				// Delegation needs both flags; if no system firm key matches KeyId, the local
				// value is used as a fallback.
				if (PunchThrough && IsConfigurable)
				{
					FirmKey systemactivityfirmkey = GetRelatedSystemActivityFirmKey();
					if (systemactivityfirmkey != null)
					{
						return systemactivityfirmkey.BackgroundColor;
					}
				}

				if (transparent)
				{
					return Color.Transparent;
				}
				return backgroundColor;
			}
			set
			{
				// The comparison uses the local stored value, not the delegated one the getter
				// might return, so on a punch-through key, setting the colour the getter shows can
				// still change local state.
				if ((transparent ? Color.Transparent : backgroundColor) == value)
				{
					return;
				}
				
				// Setting Transparent leaves backgroundColor untouched, so the previous opaque
				// colour comes back if the flag is later cleared by an opaque value.
				if (value == Color.Transparent)
				{
					transparent = true;
				}
				else
				{
					backgroundColor = value;
					transparent = false;
				}
				
				// A punch-through key raises no event of its own; listeners learn of changes
				// through the system firm key's events, which the relay handler re-raises.
				if (!PunchThrough)
				{
					FirmKeyAttributeChangeEventArgs eventargs = new FirmKeyAttributeChangeEventArgs(FirmKeyAttributeChangeEventArgs.ChangeFlags.BackColor);
					OnFirmKeyAttributeChanged(this, eventargs);
				}
			}
		}

		public Color BackgroundColorPressed
		{
			get
			{
				if (PunchThrough && IsConfigurable)
				{
					FirmKey systemactivityfirmkey = GetRelatedSystemActivityFirmKey();
					if (systemactivityfirmkey != null)
					{
						return systemactivityfirmkey.BackgroundColorPressed;
					}
				}

				if (transparentPressed)
				{
					return Color.Transparent;
				}
				return backgroundColorPressed;
			}
			set
			{
				if ((transparentPressed ? Color.Transparent : backgroundColorPressed) == value)
				{
					return;
				}
				
				if (value == Color.Transparent)
				{
					transparentPressed = true;
				}
				else
				{
					backgroundColorPressed = value;
					transparentPressed = false;
				}
				
				if (!PunchThrough)
				{
					FirmKeyAttributeChangeEventArgs eventargs = new FirmKeyAttributeChangeEventArgs(FirmKeyAttributeChangeEventArgs.ChangeFlags.PressedBackColor);
					OnFirmKeyAttributeChanged(this, eventargs);
				}			
			}
		}

		/// <summary>
		/// The getter reports the live image's id, or 0 when there is no image or it is deleted;
		/// the setter only records a load-time id and does not change the image.
		/// </summary>
		public uint ImageId
		{
			get
			{
				if (PunchThrough && IsConfigurable)
				{
					FirmKey systemactivityfirmkey = GetRelatedSystemActivityFirmKey();
					if (systemactivityfirmkey != null)
					{
						return systemactivityfirmkey.ImageId;
					}
				}

				if (image != null && !image.Deleted)
				{
					return image.Id;
				}
				return 0;
			}
			set
			{
				imageId = value;
			}
		}

		public uint PressedImageId
		{
			get
			{
				if (PunchThrough && IsConfigurable)
				{
					FirmKey systemactivityfirmkey = GetRelatedSystemActivityFirmKey();
					if (systemactivityfirmkey != null)
					{
						return systemactivityfirmkey.PressedImageId;
					}
				}

				if (pressedImage != null && !pressedImage.Deleted)
				{
					return pressedImage.Id;
				}
				return 0;
			}
			set
			{
				pressedImageId = value;
			}
		}

		/// <summary>
		/// Mirrors ImageId: a deleted image is handed out as null rather than as a deleted element.
		/// </summary>
		public void GetImage(out ICfImageElement cfImage)
		{
			if (PunchThrough && IsConfigurable)
			{
				FirmKey systemactivityfirmkey = GetRelatedSystemActivityFirmKey();
				if (systemactivityfirmkey != null)
				{
					systemactivityfirmkey.GetImage(out cfImage);
					return;
				}
			}

			if (image != null && !image.Deleted)
			{
				cfImage = image;
				return;
			}
			cfImage = null;
		}

		public void GetPressedImage(out ICfImageElement cfImage)
		{
			if (PunchThrough && IsConfigurable)
			{
				FirmKey systemactivityfirmkey = GetRelatedSystemActivityFirmKey();
				if (systemactivityfirmkey != null)
				{
					systemactivityfirmkey.GetPressedImage(out cfImage);
					return;
				}
			}

			if (pressedImage != null && !pressedImage.Deleted)
			{
				cfImage = pressedImage;
				return;
			}
			cfImage = null;
		}

		/// <summary>
		/// On a punch-through configurable key, the system firm key's list is used; if no such key
		/// exists the result is null and the hard key is not tried.
		/// </summary>
		public void GetActionList(out ICfActionList cfActionList)
		{
			ICfActionList cflist = null;
			if (PunchThrough && IsConfigurable)
			{
				FirmKey systemactivityfirmkey = GetRelatedSystemActivityFirmKey();
				if (systemactivityfirmkey != null)
				{
					systemactivityfirmkey.GetActionList(out cflist);
				}
			}
			else
			{
				Activity currentactivity = parent as Activity;
				if (currentactivity != null)
				{
					HardKey hardkey = currentactivity.GetHardKeyFromID(KeyId);
					if (hardkey != null)
					{
						hardkey.GetActionList(out cflist);
					}
				}
			}
			cfActionList = cflist;
		}
		
		/// <summary>
		/// Unlike ProntoScript below, this falls through to the hard key when no system firm key
		/// exists, because it uses no else branch; an empty string means no hard key was found.
		/// </summary>
		public string ProntoScriptName
		{
			get
			{
				if (PunchThrough && IsConfigurable)
				{
					FirmKey systemactivityfirmkey = GetRelatedSystemActivityFirmKey();
					if (systemactivityfirmkey != null)
					{
						return systemactivityfirmkey.ProntoScriptName;
					}
				}
				Activity currentactivity = parent as Activity;
				if (currentactivity != null)
				{
					HardKey hardkey = currentactivity.GetHardKeyFromID(KeyId);
					if (hardkey != null)
					{
						return hardkey.ProntoScriptName;
					}
				}
				return "";
			}
			set
			{
				throw new NotSupportedException("The ProntoScriptName of a FirmKey instance can not be changed.");
			}
		}
		/// <summary>
		/// With punch-through but no system firm key, the else branch is skipped and "" is returned
		/// without asking the hard key; IsProntoScriptActive returns false the same way.
		/// </summary>
		public string ProntoScript
		{
			get
			{
				if (PunchThrough && IsConfigurable)
				{
					FirmKey systemactivityfirmkey = GetRelatedSystemActivityFirmKey();
					if (systemactivityfirmkey != null)
					{
						return systemactivityfirmkey.ProntoScript;
					}
				}
				else
				{
					Activity currentactivity = parent as Activity;
					if (currentactivity != null)
					{
						HardKey hardkey = currentactivity.GetHardKeyFromID(KeyId);
						if (hardkey != null)
						{
							return hardkey.ProntoScript;
						}
					}
				}
				return "";
			}
			set
			{
				throw new NotSupportedException("The ProntoScript of a FirmKey instance can not be changed. Use the corresponding HardKey to change the ProntoScript.");
			}
		}
		public bool IsProntoScriptActive
		{
			get
			{
				if (PunchThrough && IsConfigurable)
				{
					FirmKey systemactivityfirmkey = GetRelatedSystemActivityFirmKey();
					if (systemactivityfirmkey != null)
					{
						return systemactivityfirmkey.IsProntoScriptActive;
					}
				}
				else
				{
					Activity currentactivity = parent as Activity;
					if (currentactivity != null)
					{
						HardKey hardkey = currentactivity.GetHardKeyFromID(KeyId);
						if (hardkey != null)
						{
							return hardkey.IsProntoScriptActive;
						}
					}
				}
				return false;
			}
		}

		public override Element Parent
		{
			get
			{
				return parent;
			}
			set
			{
				// Same detach, assign, attach order as KeyId, because the hard key lookup depends
				// on the parent activity; changing the order would leave handlers on the old
				// activity's hard key.
				if (parent == value)
				{
					return;
				}
				
				// detach event listener from hardkey
				Activity activity = parent as Activity;
				HardKey hardKeyDefinition = null;
				if (activity != null)
				{
					hardKeyDefinition = activity.GetHardKeyFromID(keyId);
					if (hardKeyDefinition != null)
					{
						hardKeyDefinition.HardKeyAttributeChanged -= new EventHandler<HardKeyAttributeChangeEventArgs>(hardKey_HardKeyAttributeChanged);
					}
				}
				
				// detach event listener from corresponding system firmkey
				FirmKey systemActivityFirmKey = GetRelatedSystemActivityFirmKey();
				if (systemActivityFirmKey != null)
				{
					systemActivityFirmKey.ElementStateChanged -= new EventHandler<ElementEventArgs>(firmkey_ElementStateChanged);
					systemActivityFirmKey.ItemAttributeChanged -= new EventHandler<ItemAttributeChangeEventArgs>(firmkey_ItemAttributeChanged);
					systemActivityFirmKey.FirmKeyAttributeChanged -= new EventHandler<FirmKeyAttributeChangeEventArgs>(firmkey_FirmKeyAttributeChanged);
				}
			
				// do the real work
				parent = value;
				
				// handle element removed state
				if (parent == null)
				{
					SetState(ElementStateFlags.Removed);
				}
				else
				{
					ResetState(ElementStateFlags.Removed);
				}
				
				// attach event listener to hardkey
				activity = parent as Activity;
				if (activity != null)
				{
					hardKeyDefinition = activity.GetHardKeyFromID(keyId);
					if (hardKeyDefinition != null)
					{
						hardKeyDefinition.HardKeyAttributeChanged += new EventHandler<HardKeyAttributeChangeEventArgs>(hardKey_HardKeyAttributeChanged);
					}
				}
				
				// attach event listener to corresponding system firmkey
				systemActivityFirmKey = GetRelatedSystemActivityFirmKey();
				if (systemActivityFirmKey != null && !(systemActivityFirmKey == this))
				{
					systemActivityFirmKey.ElementStateChanged += new EventHandler<ElementEventArgs>(firmkey_ElementStateChanged);
					systemActivityFirmKey.ItemAttributeChanged += new EventHandler<ItemAttributeChangeEventArgs>(firmkey_ItemAttributeChanged);
					systemActivityFirmKey.FirmKeyAttributeChanged += new EventHandler<FirmKeyAttributeChangeEventArgs>(firmkey_FirmKeyAttributeChanged);
				}
			}
		}

		/// <summary>
		/// Assigning through Image and PressedImage rather than the fields adds the reference and
		/// updates the validity flags; an id of 0 means no image, and zeroing both ids keeps a
		/// later call from reassigning them.
		/// </summary>
		public override void ResolveAfterLoad()
		{
			if (imageId > 0)
			{
				this.Image = datamanager.LookupImage(imageId);
			}
			if (pressedImageId > 0)
			{
				this.PressedImage = datamanager.LookupImage(pressedImageId);
			}
			imageId = 0;
			pressedImageId = 0;
			base.ResolveAfterLoad();
		}

		public override ElementType ElementType
		{
			get
			{
				return ElementType.FirmKey;
			}
		}

		/// <summary>
		/// Only one reason is returned: base problems come first, then the released image, then the
		/// pressed image, so two bad images report just the released one.
		/// </summary>
		public override string ValidityReason
		{
			get
			{
				if (!base.Valid)
				{
					return base.ValidityReason;
				}

				if (ReleasedStateImageNotValid)
				{
					return GetValidityReason(FirmKeyStateFlags.ReleasedStateImageNotValid);
				}
				if (PressedStateImageNotValid)
				{
					return GetValidityReason(FirmKeyStateFlags.PressedStateImageNotValid);
				}
				return "";
			}
		}
		
		/// <summary>
		/// Messages come from the program's resource manager; a flag value with no case, including
		/// None, gives "".
		/// </summary>
		protected string GetValidityReason(FirmKeyStateFlags reason)
		{
			switch (reason)
			{
				case FirmKeyStateFlags.ReleasedStateImageNotValid:
					return Program.RM.GetString("Warning_FirmKey_ReleasedStateImageNotValid");
				case FirmKeyStateFlags.PressedStateImageNotValid:
					return Program.RM.GetString("Warning_FirmKey_PressedStateImageNotValid");
				default:
					return "";
			}
		}

		/// <summary>
		/// Both the base checks and an empty firmkeystate are needed; a single invalid image makes
		/// the key invalid.
		/// </summary>
		public override bool Valid
		{
			get
			{
				if (!base.Valid)
				{
					return false;
				}

				return (firmkeystate == FirmKeyStateFlags.None);
			}
		}

		/// <summary>
		/// A punch-through configurable key reports the system firm key's deleted state, and counts
		/// as deleted when that key is missing; BaseDeleted gives this key's own state.
		/// </summary>
		public override bool Deleted
		{
			get
			{
				if (PunchThrough && IsConfigurable)
				{
					FirmKey systemactivityfirmkey = GetRelatedSystemActivityFirmKey();
					if (systemactivityfirmkey == null)
						return true;
                    return systemactivityfirmkey.Deleted;
				}
				return base.Deleted;
			}
		}

		/// <summary>
		/// Follows the same rule as Deleted, using the system firm key's removed state, or true
		/// when that key is missing.
		/// </summary>
		public override bool Removed
		{
			get
			{
				if (PunchThrough && IsConfigurable)
				{
					FirmKey systemactivityfirmkey = GetRelatedSystemActivityFirmKey();
					if (systemactivityfirmkey == null)
						return true;
                    return systemactivityfirmkey.Removed;
				}
				return base.Removed;
			}
		}

		/// <summary>
		/// Skips the punch-through delegation so callers can check this instance's own flags.
		/// </summary>
		public virtual bool BaseDeleted
		{
			get
			{
				return base.Deleted;
			}
		}

		public virtual bool BaseRemoved
		{
			get
			{
				return base.Removed;
			}
		}

		public override ItemType ItemType
		{
			get
			{
				return ItemType.FirmKey;
			}
		}

		public override Point Position
		{
			get
			{
				if (PunchThrough && IsConfigurable)
				{
					FirmKey systemactivityfirmkey = GetRelatedSystemActivityFirmKey();
					if (systemactivityfirmkey != null)
					{
						return systemactivityfirmkey.Position;
					}
				}
				return position; 
			}
			set
			{
				// The early return compares the local position, not the delegated one, as the
				// colour setters do.
				if (position == value)
				{
					return;
				}
				
				position = value;
				
				if (!PunchThrough)
				{
					ItemAttributeChangeEventArgs eventargs = new ItemAttributeChangeEventArgs(ItemAttributeChangeEventArgs.ChangeFlags.Position);
					OnItemAttributeChanged(this, eventargs);
				}
			}
		}
		
		public override Size Dimension
		{
			get
			{
				if (PunchThrough && IsConfigurable)
				{
					FirmKey systemactivityfirmkey = GetRelatedSystemActivityFirmKey();
					if (systemactivityfirmkey != null)
					{
						return systemactivityfirmkey.Dimension;
					}
				}
				return dimension; 
			}
			set
			{
				if (dimension == value)
				{
					return;
				}
				
				dimension = value;
				
				if (!PunchThrough)
				{
					ItemAttributeChangeEventArgs eventargs = new ItemAttributeChangeEventArgs(ItemAttributeChangeEventArgs.ChangeFlags.Dimension);
					OnItemAttributeChanged(this, eventargs);
				}
			}
		}

		public override Label Label
		{
			get
			{
				if (PunchThrough && IsConfigurable)
				{
					FirmKey systemactivityfirmkey = GetRelatedSystemActivityFirmKey();
					if (systemactivityfirmkey != null)
					{
						return systemactivityfirmkey.Label;
					}
				}
				return label; 
			}
			set
			{
				// A null label is ignored, so the key keeps its label, and a label that IsSameAs
				// the current one raises no event.
				if (value == null)
				{
					return;
				}
				if (label != null && label.IsSameAs(value))
				{
					return;
				}

				label = value;
				
				// The base item's LabelNotValid flag follows the new label's validity on every
				// accepted assignment.
				if (!label.Valid)
				{
					SetState(ItemStateFlags.LabelNotValid);
				}
				else
				{
					ResetState(ItemStateFlags.LabelNotValid);
				}

				if (!PunchThrough)
				{
					ItemAttributeChangeEventArgs eventargs = new ItemAttributeChangeEventArgs(ItemAttributeChangeEventArgs.ChangeFlags.Label);
					OnItemAttributeChanged(this, eventargs);
				}
			}
		}

		/// <summary>
		/// The modifier checks use exact equality, so Left with Alt+Shift matches neither modifier
		/// branch and becomes a move; with no left button, the previous drag settings are left
		/// unchanged.
		/// </summary>
		public override void SetKeyState()
		{
			if ((Control.MouseButtons == MouseButtons.Left) && (Control.ModifierKeys == Keys.Alt))
			{
				dragOperation = DragOperation.FirmKeyActionReplace;
				dragCursor = MainForm.ActionsCursor;
				dragDescription = Program.RM.GetString("ActionReplace");
			}
			else if ((Control.MouseButtons == MouseButtons.Left) && (Control.ModifierKeys == Keys.Shift))
			{
				dragOperation = DragOperation.FirmKeyAppearanceReplace;
				dragCursor = MainForm.ImagesCursor;
				dragDescription = Program.RM.GetString("AppearanceReplace");
			}
			else if (Control.MouseButtons == MouseButtons.Left)
			{
				dragOperation = DragOperation.FirmKeyMove;
				dragCursor = MainForm.MoveCursor;
				dragDescription = Program.RM.GetString("FirmKeyMove");
			}
		}

		/// <summary>
		/// Uses base.Deleted, the key's own flag, not the delegated Deleted, so a punch-through key
		/// can still be dragged while the system key is deleted.
		/// </summary>
		public override bool IsDragAllowed()
		{
			if (!IsConfigurable)
			{
				return false;
			}
			if (base.Deleted)
			{
				return false;
			}
			return true;
		}

		public override bool IsDeleteAllowed()
		{
			if (!IsConfigurable)
			{
				return false;
			}
			if (base.Deleted)
			{
				return false;
			}
			return true;
		}
		
		public ImageElement Image
		{
			get
			{
				if (PunchThrough && IsConfigurable)
				{
					FirmKey systemactivityfirmkey = GetRelatedSystemActivityFirmKey();
					if (systemactivityfirmkey != null)
					{
						return systemactivityfirmkey.Image;
					}
				}
				return image;
			}
			set
			{
				// The reference count moves with the field: the old image loses this key's
				// reference before the new one gains it, which lets DropReference and disposal
				// find the key later.
				if (image == value)
				{
					return;
				}
				if (image != null)
				{
					image.RemoveReference(this);
				}
				image = value;
				if (image != null)
				{
					image.AddReference(this);
				}

				// A null image counts as valid, so only an assigned image that is not Valid sets
				// the flag; SetState and ResetState raise ValidityChanged only when the bit
				// actually flips.
				if (image == null)
				{
					ResetState(FirmKeyStateFlags.ReleasedStateImageNotValid);
				}
				else if (image.Valid)
				{
					ResetState(FirmKeyStateFlags.ReleasedStateImageNotValid);
				}
				else
				{
					SetState(FirmKeyStateFlags.ReleasedStateImageNotValid);
				}
				
				if (!PunchThrough)
				{
					FirmKeyAttributeChangeEventArgs eventargs = new FirmKeyAttributeChangeEventArgs(FirmKeyAttributeChangeEventArgs.ChangeFlags.Image);
					OnFirmKeyAttributeChanged(this, eventargs);
				}
			}
		}
		
		/// <summary>
		/// Same reference and validity handling as Image, using the PressedStateImageNotValid bit.
		/// </summary>
		public ImageElement PressedImage
		{
			get
			{
				if (PunchThrough && IsConfigurable)
				{
					FirmKey systemactivityfirmkey = GetRelatedSystemActivityFirmKey();
					if (systemactivityfirmkey != null)
					{
						return systemactivityfirmkey.PressedImage;
					}
				}
				return pressedImage;
			}
			set
			{
				if (pressedImage == value)
				{
					return;
				}
				if (pressedImage != null)
				{
					pressedImage.RemoveReference(this);
				}
				pressedImage = value;
				if (pressedImage != null)
				{
					pressedImage.AddReference(this);
				}

				if (pressedImage == null)
				{
					ResetState(FirmKeyStateFlags.PressedStateImageNotValid);
				}
				else if (pressedImage.Valid)
				{
					ResetState(FirmKeyStateFlags.PressedStateImageNotValid);
				}
				else
				{
					SetState(FirmKeyStateFlags.PressedStateImageNotValid);
				}
				
				if (!PunchThrough)
				{
					FirmKeyAttributeChangeEventArgs eventargs = new FirmKeyAttributeChangeEventArgs(FirmKeyAttributeChangeEventArgs.ChangeFlags.PressedImage);
					OnFirmKeyAttributeChanged(this, eventargs);
				}
			}
		}

		/// <summary>
		/// Returns null when there is no activity parent or no hard key matches; with punch-through
		/// and no system firm key, it falls through to the hard key.
		/// </summary>
		public ActionList ActionList
		{
			get
			{
				if (PunchThrough && IsConfigurable)
				{
					FirmKey systemactivityfirmkey = GetRelatedSystemActivityFirmKey();
					if (systemactivityfirmkey != null)
					{
						return systemactivityfirmkey.ActionList;
					}
				}
				Activity currentactivity = parent as Activity;
				if (currentactivity == null)
				{
					return null;
				}
				HardKey hardkey = currentactivity.GetHardKeyFromID(KeyId);
				if (hardkey == null)
				{
					return null;
				}
				return hardkey.ActionList;
			}
		}

		public override Element CreateCopy(DataManager usedatamanager)
		{
			// A null data manager gives a null copy rather than an exception.
			if (usedatamanager == null)
			{
				return null;
			}

			FirmKey copyelement = usedatamanager.CreateFirmKey();
			// Values are read through the getters, so a punch-through key's copy gets the system
			// firm key's effective colours, images, position, size and label as its own local
			// values.
			copyelement.KeyId = KeyId;
			copyelement.BackgroundColor = BackgroundColor;
			copyelement.BackgroundColorPressed = BackgroundColorPressed;
			if (Image != null)
			{
				// Images are duplicated through the target data manager rather than shared, and
				// each copy's reference is then added by the Image setter.
				copyelement.Image = usedatamanager.CreateImageElement(Image);
			}
			if (PressedImage != null)
			{
				copyelement.PressedImage = usedatamanager.CreateImageElement(PressedImage);
			}
			copyelement.Position = Position;
			copyelement.Dimension = Dimension;
			if (this.Label != null)
			{
				// The label is copied with its copy constructor, so later edits to either label do
				// not affect the other.
				copyelement.Label = new Label(this.Label);
			}
			return copyelement;
		}
		
		/// <summary>
		/// The substitution table is ignored; the copy matches the one made by the single-argument
		/// overload.
		/// </summary>
		public override Element CreateCopy(DataManager usedatamanager, System.Collections.Generic.Dictionary<Element, Element> substitutiontable)
		{
			return CreateCopy(usedatamanager);
		}

		public override void SubstituteLinks(System.Collections.Generic.Dictionary<Element, Element> substitutiontable)
		{
			return;
		}

		public override void ClearExternalLinks()
		{
			return;
		}

		/// <summary>
		/// Looks up the firm key with the current KeyId in the data manager's system activity; for
		/// a key that lives in the system activity, this can return the key itself.
		/// </summary>
		private FirmKey GetRelatedSystemActivityFirmKey()
		{
			SystemActivity systemactivity = datamanager.GetSystemActivity();
			if (systemactivity == null)
			{
				return null;
			}
			return systemactivity.GetFirmKeyFromID(KeyId);
		}

		/// <summary>
		/// Sets HasListener permanently before raising the event, so from then on every attribute
		/// change reaches subscribers.
		/// </summary>
		public virtual void Notify(FirmKeyAttributeChangeEventArgs args)
		{
			HasListener = true;
			OnFirmKeyAttributeChanged(this, args);
		}

		/// <summary>
		/// Works on a copy so that ValidityChanged is propagated only when the bit was not already
		/// set; ResetState below does the same when clearing.
		/// </summary>
		private void SetState(FirmKeyStateFlags more)
		{
			FirmKeyStateFlags prevstate = firmkeystate;
			prevstate |= more;
			if (firmkeystate != prevstate)
			{
				firmkeystate = prevstate;
				PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.ValidityChanged, this));
			}
		}

		private void ResetState(FirmKeyStateFlags less)
		{
			FirmKeyStateFlags prevstate = firmkeystate;
			prevstate &= ~less;
			if (firmkeystate != prevstate)
			{
				firmkeystate = prevstate;
				PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.ValidityChanged, this));
			}
		}

		protected override ElementEventArgs CheckAndSetState()
		{
			// The base result is reused, so one propagated event can carry both base and firm-key
			// validity changes.
			ElementEventArgs eventargs = base.CheckAndSetState();

			// Rebuilds both flags from the current images instead of updating them step by step;
			// example: a valid released image and an invalid pressed image give 2.
			FirmKeyStateFlags tmp = FirmKeyStateFlags.None;
			if (image != null && !image.Valid)
			{
				tmp |= FirmKeyStateFlags.ReleasedStateImageNotValid;
			}
			if (pressedImage != null && !pressedImage.Valid)
			{
				tmp |= FirmKeyStateFlags.PressedStateImageNotValid;
			}
			if (firmkeystate != tmp)
			{
				firmkeystate = tmp;
				eventargs.WhatChanged |= ElementEventArgs.ChangeFlags.ValidityChanged;
			}

			// State is propagated only if the base or this step recorded a change.
			if (eventargs.WhatChanged != ElementEventArgs.ChangeFlags.NoChange)
			{
				PropagateState(eventargs);
			}
			
			return eventargs;
		}

		/// <summary>
		/// Punch-through keys stay silent here; their state events come from the system firm key
		/// through firmkey_ElementStateChanged.
		/// </summary>
		protected override void PropagateState(ElementEventArgs e)
		{
			if (PunchThrough)
			{
				return;
			}
			OnElementStateChanged(this, e);
		}

		protected bool ReleasedStateImageNotValid
		{
			get
			{
				return ((firmkeystate & FirmKeyStateFlags.ReleasedStateImageNotValid) == FirmKeyStateFlags.ReleasedStateImageNotValid);
			}
		}
		protected bool PressedStateImageNotValid
		{
			get
			{
				return ((firmkeystate & FirmKeyStateFlags.PressedStateImageNotValid) == FirmKeyStateFlags.PressedStateImageNotValid);
			}
		}

		private void hardKey_HardKeyAttributeChanged(object sender, HardKeyAttributeChangeEventArgs e)
		{
			// Only a change of the hard key's punch-through setting is forwarded, as a
			// PunchThrough flag; other hard key changes are ignored here.
			if (e.PunchThroughChanged)
			{
				FirmKeyAttributeChangeEventArgs eventargs = new FirmKeyAttributeChangeEventArgs(FirmKeyAttributeChangeEventArgs.ChangeFlags.PunchThrough);
				this.OnFirmKeyAttributeChanged(this, eventargs);
			}
		}
		/// <summary>
		/// Re-raises the system firm key's event with this key as sender, but only while
		/// PunchThrough holds, since only then do the getters show that key's values.
		/// </summary>
		private void firmkey_ElementStateChanged(object sender, ElementEventArgs e)
		{
			if (PunchThrough)
			{
				OnElementStateChanged(this, e);
			}
		}
		private void firmkey_ItemAttributeChanged(object sender, ItemAttributeChangeEventArgs e)
		{
			if (PunchThrough)
			{
				OnItemAttributeChanged(this, e);
			}
		}
		private void firmkey_FirmKeyAttributeChanged(object sender, FirmKeyAttributeChangeEventArgs e)
		{
			if (PunchThrough)
			{
				OnFirmKeyAttributeChanged(this, e);
			}
		}
		
		public bool IsTargetExternal()
		{
			return false;
		}
		
		/// <summary>
		/// If one image fills both slots, both are cleared; the validity flags are not reset and no
		/// attribute event is raised.
		/// </summary>
		public void DropReference(ImageElement target)
		{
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
		
		public void OnTargetValidityChange(ElementEventArgs args)
		{
		}
		
		public void OnTargetAttributeChange(ElementEventArgs args)
		{
		}
	}

	public class FirmKeyAttributeChangeEventArgs : EventArgs
	{
		[Flags]
		public enum ChangeFlags : short
		{
			/// <summary>
			/// Each single change uses its own bit; Appearance is 15 (bits 0 to 3) and AllNew is
			/// 31.
			/// </summary>
			NoChange = 0,
			BackColor = (1 << (0)),
			PressedBackColor = (1 << (1)),
			Image = (1 << (2)),
			PressedImage = (1 << (3)),
			Appearance = BackColor | PressedBackColor | Image | PressedImage,
			PunchThrough = (1 << (4)),
			AllNew = Appearance | PunchThrough,
		}

		/// <summary>
		/// A public, writable mask; several bits can be combined in one event.
		/// </summary>
		public FirmKeyAttributeChangeEventArgs.ChangeFlags WhatChanged;
		/// <summary>
		/// Never assigned by the code shown here; the constructor sets only WhatChanged.
		/// </summary>
		public object Initiator;
		
		public FirmKeyAttributeChangeEventArgs(FirmKeyAttributeChangeEventArgs.ChangeFlags change)
		{
			WhatChanged = change;
		}

		/// <summary>
		/// True only when all four appearance bits are set; example: WhatChanged = BackColor gives
		/// 1 &amp; 15 = 1, which is not 15, so the result is false, while AllNew gives true.
		/// </summary>
		public bool AppearanceChanged
		{
			get
			{
				return ((this.WhatChanged & FirmKeyAttributeChangeEventArgs.ChangeFlags.Appearance) == FirmKeyAttributeChangeEventArgs.ChangeFlags.Appearance);
			}
		}

		public bool BackColorChanged
		{
			get
			{
				return ((this.WhatChanged & FirmKeyAttributeChangeEventArgs.ChangeFlags.BackColor) == FirmKeyAttributeChangeEventArgs.ChangeFlags.BackColor);
			}
		}

		public bool PressedBackColorChanged
		{
			get
			{
				return ((this.WhatChanged & FirmKeyAttributeChangeEventArgs.ChangeFlags.PressedBackColor) == FirmKeyAttributeChangeEventArgs.ChangeFlags.PressedBackColor);
			}
		}
		
		public bool ImageChanged
		{
			get
			{
				return ((this.WhatChanged & FirmKeyAttributeChangeEventArgs.ChangeFlags.Image) == FirmKeyAttributeChangeEventArgs.ChangeFlags.Image);
			}
		}

		public bool PressedImageChanged
		{
			get
			{
				return ((this.WhatChanged & FirmKeyAttributeChangeEventArgs.ChangeFlags.PressedImage) == FirmKeyAttributeChangeEventArgs.ChangeFlags.PressedImage);
			}
		}

		/// <summary>
		/// Tests bit 4, which hardKey_HardKeyAttributeChanged sets when the hard key's
		/// punch-through setting changes.
		/// </summary>
		public bool PunchThroughChanged
		{
			get
			{
				return ((this.WhatChanged & FirmKeyAttributeChangeEventArgs.ChangeFlags.PunchThrough) == FirmKeyAttributeChangeEventArgs.ChangeFlags.PunchThrough);
			}
		}
	}
}
