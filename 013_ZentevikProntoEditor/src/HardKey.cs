/*
 * Represents a hardware key together with its action list, script text, script-active flag and
 * punch-through setting. When punch-through is on and the key belongs to a non-system activity,
 * the script, script name, script-active flag and action list are read from the System activity's
 * key with the same KeyId. If no such key exists, the key's own fields are used. The key
 * subscribes to that system key's attribute events and re-raises them as its own, and it delivers
 * its events only after Notify has been called once. A companion event-args class carries flags
 * that describe what changed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
	/// Base class of all keys.
	/// </summary>
	public class HardKey : Element, ICfHardKey
	{
        /// <summary>
        /// Copied by CreateCopy, and only read in this class through IsConfigurable.
        /// </summary>
        protected bool isConfigurable = true;

		public HardKey(DataManager dataManager,uint id): base(dataManager,id)
		{
			// A new key starts with no action list, punch-through on and empty script fields, and
			// the list is created on first read by the ActionList getter.
			actionList = null;
			punchThrough = true;
			prontoScript = "";
            prontoScriptName = "";
            isProntoScriptActive = false;
        }

        //When disposing a hardkey, always dispose its actionList.
        protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				try
				{
					if (disposing)
					{
						if (actionList != null)
						{
							// Uses the field rather than the property, so only the key's own list
							// is disposed and a punched-through system list is left alone.
							actionList.Dispose();
							actionList = null;
						}
					}
				}
				finally
				{
					// This runs in finally so that base disposal and the disposed flag happen even
					// if the list's Dispose throws.
					base.Dispose(disposing);
					disposed = true;
				}
			}
		}

		// *************** access to element attributes ***************
        public virtual KeyType Type
        {
            get
            {
                return KeyType.HardKey;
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
				// Setting the id also picks the script name from the resource strings. CursorOk
				// and Ok share the OK tag, Home_RC54Exit and SmartSurf_RC54Home share the Home
				// tag, and any id not listed gets an empty name.
				keyId = value;
                switch (keyId)
                {
                    case KeyId.Backlight:
                        prontoScriptName = Program.RM.GetString("BackLightProntoTag");
                        break;
                    case KeyId.ChannelDown:
                        prontoScriptName = Program.RM.GetString("ChannelDownProntoTag");
                        break;
                    case KeyId.ChannelUp:
                        prontoScriptName = Program.RM.GetString("ChannelUpProntoTag");
                        break;
                    case KeyId.CursorDown:
                        prontoScriptName = Program.RM.GetString("CursorDownProntoTag");
                        break;
                    case KeyId.CursorLeft:
                        prontoScriptName = Program.RM.GetString("CursorLeftProntoTag");
                        break;
                    case KeyId.CursorOk:
                        prontoScriptName = Program.RM.GetString("OKProntoTag");
                        break;
                    case KeyId.CursorRight:
                        prontoScriptName = Program.RM.GetString("CursorRightProntoTag");
                        break;
                    case KeyId.CursorUp:
                        prontoScriptName = Program.RM.GetString("CursorUpProntoTag");
                        break;
                    case KeyId.Firm1:
                        prontoScriptName = Program.RM.GetString("FirmKey1ProntoTag");
                        break;
                    case KeyId.Firm2:
                        prontoScriptName = Program.RM.GetString("FirmKey2ProntoTag");
                        break;
                    case KeyId.Firm3:
                        prontoScriptName = Program.RM.GetString("FirmKey3ProntoTag");
                        break;
                    case KeyId.Firm4:
                        prontoScriptName = Program.RM.GetString("FirmKey4ProntoTag");
                        break;
                    case KeyId.Firm5:
                        prontoScriptName = Program.RM.GetString("FirmKey5ProntoTag");
                        break;
                    case KeyId.Guide:
                        prontoScriptName = Program.RM.GetString("GuideProntoTag");
                        break;
                    case KeyId.Home_RC54Exit:
                        prontoScriptName = Program.RM.GetString("HomeProntoTag");
                        break;
                    case KeyId.Menu:
                        prontoScriptName = Program.RM.GetString("MenuProntoTag");
                        break;
                    case KeyId.Mute:
                        prontoScriptName = Program.RM.GetString("MuteProntoTag");
                        break;
                    case KeyId.Ok:
                        prontoScriptName = Program.RM.GetString("OKProntoTag");
                        break;
                    case KeyId.PageDown:
                        prontoScriptName = Program.RM.GetString("PageDownProntoTag");
                        break;
                    case KeyId.PageUp:
                        prontoScriptName = Program.RM.GetString("PageUpProntoTag");
                        break;
                    case KeyId.Power:
                        prontoScriptName = Program.RM.GetString("PowerProntoTag");
                        break;
                    case KeyId.SmartSurf_RC54Home:
                        prontoScriptName = Program.RM.GetString("HomeProntoTag");
                        break;
                    case KeyId.VolumeDown:
                        prontoScriptName = Program.RM.GetString("VolumeDownProntoTag");
                        break;
                    case KeyId.VolumeUp:
                        prontoScriptName = Program.RM.GetString("VolumeUpProntoTag");
                        break;
                    case KeyId.Info:
                        prontoScriptName = Program.RM.GetString("InfoProntoTag");
                        break;
                    case KeyId.Return:
                        prontoScriptName = Program.RM.GetString("ReturnProntoTag");
                        break;

                    default:
                        prontoScriptName = "";
                        break;
                }
			}
        }
        
        public bool PunchThrough
        {
            get
            {
                // Reads false when the key is not owned by an Activity, or is owned by the System
                // activity, whatever the stored flag says, so a system key always uses its own
                // data.
                Activity ownerActivity = this.parent as Activity;
                if (ownerActivity == null || ownerActivity.Type == ActivityType.System)
                {
                    return false;
                }

                return punchThrough;
            }

            set
            {
                if (punchThrough == value)
                    return;

                // Changes are ignored for keys owned by the System activity. A key with no
                // Activity parent still stores the value, which takes effect once the key sits in
                // a non-system activity.
                Activity ownerActivity = this.parent as Activity;
                if (ownerActivity != null && ownerActivity.Type == ActivityType.System)
                {
                    return;
                }

                punchThrough = value;
                // The field is updated first because the subscription call reads it to choose
                // between adding and removing the handler.
                SubscribeOrUnsubscribeToHardKeyAttributeChangedEvents();
               
                HardKeyAttributeChangeEventArgs args = new HardKeyAttributeChangeEventArgs(HardKeyAttributeChangeEventArgs.ChangeFlags.PunchThrough);
                OnHardKeyAttributeChanged(this, args);
            }
        }

        public void SubscribeOrUnsubscribeToHardKeyAttributeChangedEvents()
        {
            // Nothing happens unless a live related system key exists, and the field punchThrough
            // decides whether the handler is added or removed.
            HardKey systemHardKey = GetRelatedSystemActivityHardKey();
            if (systemHardKey != null)
            {
                if (punchThrough)
                {
                    systemHardKey.HardKeyAttributeChanged += new EventHandler<HardKeyAttributeChangeEventArgs>(SystemHardKey_HardKeyAttributeChanged);
                }
                else
                {
                    systemHardKey.HardKeyAttributeChanged -= new EventHandler<HardKeyAttributeChangeEventArgs>(this.SystemHardKey_HardKeyAttributeChanged);
                }
            }
        }

        public string ProntoScriptName
        {
            get
            {
                // If punch-through, return value from obtained from related system activity hard key.
                if (this.PunchThrough == true)
                {
                    // With punch-through active and a live related system key, that key's name is
                    // returned, and otherwise this key's own name, which is set by KeyId.
                    HardKey systemHardKey = GetRelatedSystemActivityHardKey();
                    if (systemHardKey != null)
                    {
                        return systemHardKey.ProntoScriptName;
                    }
                }
                return prontoScriptName;
            }            
            // The name is derived from KeyId only, so assigning it always throws
            // NotSupportedException.
            set
            {
                // Don't allow users to change Hardkeys script name
                throw new System.NotSupportedException("The ProntoScriptName of a HardKey instance can not be changed.");
            }
        }

        public string ProntoScript
        {
            // If punch-through, return value from obtained from related system activity hard key.
            get
            {
                if (this.PunchThrough == true)
                {
                    HardKey systemHardKey = GetRelatedSystemActivityHardKey();
                    if (systemHardKey != null)
                    {
                        return systemHardKey.ProntoScript;
                    }
                }
                return prontoScript;
            }            
            set
            {
                // Null and empty both store as an empty string, so switching between them raises
                // no event.
                if (string.IsNullOrEmpty(value))
                    value = "";

                if (prontoScript == value)
                    return;

                // This writes the key's own script even while punch-through makes the getter read
                // the system key's, so the stored text can differ from what the getter returns.
                prontoScript = value;
                HardKeyAttributeChangeEventArgs args = new HardKeyAttributeChangeEventArgs(HardKeyAttributeChangeEventArgs.ChangeFlags.ProntoScript);
                OnHardKeyAttributeChanged(this, args);
            }
        }

        public bool IsProntoScriptActive
        {
            // If punch-through, return value from obtained from related system activity hard key.
            get
            {
                if (this.PunchThrough == true)
                {
                    HardKey systemHardKey = GetRelatedSystemActivityHardKey();
                    if (systemHardKey != null)
                    {
                        return systemHardKey.IsProntoScriptActive;
                    }
                }
                return isProntoScriptActive;
            }            
            set
            {
                if (isProntoScriptActive == value)
                    return;

                // As with ProntoScript, this writes the key's own flag, which the getter ignores
                // while punch-through delegates.
                isProntoScriptActive = value;
                HardKeyAttributeChangeEventArgs args = new HardKeyAttributeChangeEventArgs(HardKeyAttributeChangeEventArgs.ChangeFlags.ProntoScriptActive);
                OnHardKeyAttributeChanged(this, args);
            }
        }

        public bool IsConfigurable
        {
            get
            {
                return isConfigurable;
            }
            
            set
            {
                // Changes to this flag are not announced through HardKeyAttributeChanged.
                isConfigurable = value;
            }
        }

        // -- ICfHardKey methods, exposing ActionList and related-system-hardkey

        public void GetActionList(out CFInterfaces.ICfActionList cfActionList)
        {
            // With punch-through, the result comes from the related system key, or is null when
            // there is none, with no fall back to this key's own list.
            if (this.PunchThrough == true)
            {
                HardKey sysHardKey = GetRelatedSystemActivityHardKey();
                if(sysHardKey != null)
                {
                    sysHardKey.GetActionList(out cfActionList);
                }
                else
                {
                    cfActionList = (CFInterfaces.ICfActionList)null;
                }
            }
            else if (this.ActionList != null && this.ActionList.Deleted == false)
            {
                // Reading ActionList above creates this key's own list if it had none, so this
                // path yields null only for a list marked deleted.
                cfActionList = this.ActionList;
            }
            else
            {
                cfActionList = (CFInterfaces.ICfActionList)null;
            }
        }

        public void SetActionList(CFInterfaces.ICfActionList cfActionList)
        {
            // Assigns the field directly, so unlike the ActionList setter it sets no parent and
            // raises no event, and an argument that is not an ActionList stores null.
            this.actionList = cfActionList as ActionList;
        }

		// ************** key state/resolving **************

        /// <summary>
		/// after load all attributes are properly set, but cross-updates and gui resolving has to be done
		/// </summary>
		public override void ResolveAfterLoad()
		{
			// set parents
			if (actionList != null)
			{
				// Uses the field, so only a list actually loaded for this key is parented and
				// resolved. The punch-through subscription is then set up before the base step.
				actionList.Parent = this;
				actionList.ResolveAfterLoad();
			}
            SubscribeOrUnsubscribeToHardKeyAttributeChangedEvents();
            base.ResolveAfterLoad();
		}

		public override ElementType ElementType
		{
			get
			{
				return ElementType.HardKey;
			}
		}

        public ActionList ActionList
        {
            get
            {
                if (this.PunchThrough == true)
                {
                    HardKey  sysHardKey = GetRelatedSystemActivityHardKey();
                    if (sysHardKey != null)
                    {
                        return sysHardKey.ActionList;
                    }
                }
                // Creates this key's own list on first read, from cs.CreateActionList() when cs is
                // set and otherwise as a standalone ActionList(null, 0), and parents it to this
                // key either way.
                if (actionList == null)
                {
                    if (cs != null)
                    {
                        actionList = cs.CreateActionList();
                    }
                    else
                    {
                        actionList = new ActionList(null, 0);
                    }
                    actionList.Parent = this;
                }

                return actionList;
            }

            set
            {
                // Assigning the same list does nothing. Otherwise the old list is detached, the
                // new one is attached, and an Actions change is raised even when the new value is
                // null.
                if (this.actionList == value)
                    return;
                
                if (actionList != null)
                {
                    // detach from our action list
                    actionList.Parent = null;
                }
                actionList = value;
                if (actionList != null)
                {
                    // and attach ourselves to this action list
                    actionList.Parent = this;
                }

                // broadcast actions have changed
                HardKeyAttributeChangeEventArgs args = new HardKeyAttributeChangeEventArgs(HardKeyAttributeChangeEventArgs.ChangeFlags.Actions);
                OnHardKeyAttributeChanged(this, args);
            }
        }

		// ************** element copy/paste/referencing **************
        public override Element CreateCopy(DataManager usedatamanager)
		{
			return CreateCopy(usedatamanager, null);
		}

		///<summary>
		///Made a copy of key, including all the actions the key contains. If the owner activity / template are also copied, then these pointers
		///are updated as well
		///</summary>
		public override Element CreateCopy(DataManager usedatamanager, System.Collections.Generic.Dictionary<Element, Element> substitutiontable)
		{
			if (usedatamanager == null)
				return null;

			HardKey copy;
			copy = usedatamanager.CreateHardKey();

			copy.KeyId = keyId;
            // Copies the stored flag rather than the getter's result, so a key owned by the System
            // activity passes on its raw setting.
            copy.PunchThrough = punchThrough;
            // Only this key's own list is copied, never a punched-through system list, and the
            // copied list is parented to the copy.
            if (actionList != null)
            {
                copy.ActionList = actionList.CreateCopy(usedatamanager, substitutiontable) as ActionList;
                copy.ActionList.Parent = copy;
            }

			// The stored script fields are copied rather than the possibly delegated getter
			// values, and the script name already came from KeyId above.
			copy.ProntoScript = prontoScript;
            copy.IsProntoScriptActive = isProntoScriptActive;
            copy.IsConfigurable = isConfigurable;

			return copy;
		}

		///<summary>
		/// all base key items which are copied should have their links updated
		///</summary>
		public override void SubstituteLinks(System.Collections.Generic.Dictionary<Element, Element> substitutiontable)
		{
			// actionlist has child action which can also contain links to activities which have been copied
			if (actionList != null)
			{
				actionList.SubstituteLinks(substitutiontable);
			}
		}/// <summary>
        /// Clearing the links in the elements. After copy and paste of a complete activity, 
        /// the parent links will have been substituted, the embedded links referring to elements outside 
        /// the activity should be cleared.
        /// </summary>
        public override void ClearExternalLinks()
        {
            if (actionList != null)
            {
                actionList.ClearExternalLinks();
            }
        }

        /// <summary>
        /// Gets the hard key contained in SystemActivity that has the same key type.
        /// </summary>
        public HardKey GetRelatedSystemActivityHardKey()
        {
            // Looks up the System activity's key with this key's KeyId. A missing System activity,
            // a missing key or a deleted key all give null, which callers treat as no delegation.
            SystemActivity systemActivity = cs.GetSystemActivity();
            if (systemActivity == null)
            {
                return null;
            }

            HardKey sysHardKey = systemActivity.GetHardKeyFromID(this.KeyId);
            if (sysHardKey == null || sysHardKey.Deleted == true)
            {
                return null;
            }

            return sysHardKey;
        }


        public virtual void Notify(HardKeyAttributeChangeEventArgs args)
        {
            // Enables event delivery for this key and then raises the given args from it.
            this.ItemListHasBeenLoadedAtLeastOnce = true;
            OnHardKeyAttributeChanged(this, args);
        }

        public event EventHandler<HardKeyAttributeChangeEventArgs> HardKeyAttributeChanged;
        protected virtual void OnHardKeyAttributeChanged(object sender, HardKeyAttributeChangeEventArgs e)
        {
            if (ItemListHasBeenLoadedAtLeastOnce && HardKeyAttributeChanged != null)
            {
                HardKeyAttributeChanged(sender, e);
            }
        }
        
        // ************** state management **************
        protected override ElementEventArgs CheckAndSetState()
		{
			// The key adds no state of its own, so only changes reported by the base are
			// propagated.
			ElementEventArgs args = base.CheckAndSetState();

			if (args.WhatChanged != ElementEventArgs.ChangeFlags.NoChange)
			{
				PropagateState(args);
			}
			return args;
		}
        
        void SystemHardKey_HardKeyAttributeChanged(object sender, HardKeyAttributeChangeEventArgs e)
        {
            // Re-raises a system key's change with this key as sender, and only while PunchThrough
            // still reads true, for example not after the key moves into the System activity.
            if (PunchThrough == true)
            {
                OnHardKeyAttributeChanged(this, e);
            }
        }

		// *************** data members ***************
        protected ActionList actionList;
		protected KeyId keyId;
        protected bool punchThrough;
        private string prontoScript;
        private string prontoScriptName;
        private bool isProntoScriptActive;
    }

    public class HardKeyAttributeChangeEventArgs : System.EventArgs
    {
        /// <summary>
        /// Bit flags combined with OR, where AllNew sets all four defined bits at once.
        /// </summary>
        [Flags()]
        public enum ChangeFlags : short
        {
            NoChange = (short)(0),
            Actions = (short)(1 << 0),
            PunchThrough= (short)(1 << 1),
            ProntoScriptActive = (short)(1 << 3),
            ProntoScript = (short)(1 << 4),
            AllNew = (short)(ProntoScript | ProntoScriptActive | PunchThrough | Actions),
        }

        public ChangeFlags WhatChanged;
        /// <summary>
        /// Not set by the constructor, so it stays null unless a caller assigns it.
        /// </summary>
        public object Initiator;

        public HardKeyAttributeChangeEventArgs(ChangeFlags change)
        {
            WhatChanged = change;
        }

        public bool ActionsChanged
        {
            get
            {
                // Each of these properties is true when its bit is set, whatever other bits are
                // present, so an AllNew value reports every kind of change.
                return ((short)(WhatChanged & ChangeFlags.Actions) == (short)(ChangeFlags.Actions));
            }
        }

        public bool PunchThroughChanged
        {
            get
            {
                return ((short)(WhatChanged & ChangeFlags.PunchThrough) == (short)(ChangeFlags.PunchThrough));
            }
        }

        public bool ProntoScriptChanged
        {
            get
            {
                return ((short)(WhatChanged & ChangeFlags.ProntoScript) == (short)(ChangeFlags.ProntoScript));
            }
        }

        public bool ProntoScriptActiveChanged
        {
            get
            {
                return ((short)(WhatChanged & ChangeFlags.ProntoScriptActive) == (short)(ChangeFlags.ProntoScriptActive));
            }
        }
    }
}
