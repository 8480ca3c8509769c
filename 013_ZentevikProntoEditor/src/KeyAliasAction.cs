/*
 * Links a hard key, limited to the SUPPORTED_KEYIDS list, with an activity and a behaviour
 * setting. The activity link is two-way: its setter moves this action between the targets'
 * reference lists, and the ILink callbacks let the activity drop, replace or revalidate it. The
 * hard key is held as a plain field, and its setter rejects unsupported keys. After each attribute
 * change, CheckAndSetState recomputes the cached validity bits and passes any change to the parent
 * and listeners. KeyAliasActionChanged then fires unless raiseEvents is off.
 */
using System;
using System.Collections.Generic;

namespace Zentevik.Pronto.Editor
{
    public class KeyAliasAction : Action, CFInterfaces.ICfKeyAliasAction, ILink<Activity, ActivityAttributeChangeEventArgs>
    {
        #region Constants and Enums

        /// <summary>
        /// List of valid keyids that can be reassigned as keyalias.
        /// </summary>
        public static KeyId[] SUPPORTED_KEYIDS = new KeyId[] 
        {
            Editor.KeyId.Backlight, 
            Editor.KeyId.PageUp, 
            Editor.KeyId.PageDown, 
            Editor.KeyId.VolumeUp, 
            Editor.KeyId.VolumeDown, 
            Editor.KeyId.ChannelUp, 
            Editor.KeyId.ChannelDown, 
            Editor.KeyId.CursorUp, 
            Editor.KeyId.CursorDown, 
            Editor.KeyId.CursorLeft, 
            Editor.KeyId.CursorRight, 
            Editor.KeyId.CursorOk, 
            Editor.KeyId.Mute, 
            Editor.KeyId.Home_RC54Exit, 
            Editor.KeyId.Menu, 
            Editor.KeyId.Guide, 
            Editor.KeyId.Power, 
            Editor.KeyId.Info, 
            Editor.KeyId.Return, 
            Editor.KeyId.RotaryCCW, 
            Editor.KeyId.RotaryCW 
        };

        /// <summary>
        /// Each missing or unavailable link sets its own bit. DefaultState (0x05) is HardKeyNotSet
        /// | ActivityNotSet, the flags CheckAndSetState yields when neither link is set.
        /// </summary>
        [Flags]
        public enum KeyAliasActionStateFlags : short
        {
            None = (short)0,

            ActivityNotSet = 0x0001,
            ActivityNotAvailable = 0x0002,
            HardKeyNotSet = 0x0004,
            HardKeyNotAvailable = 0x0008,

            DefaultState = HardKeyNotSet | ActivityNotSet
        }

        #endregion

        #region Construction and deconstruction

        /// <summary>
        /// Assigning null to Activity and HardKey returns early, because the fields already hold
        /// null. Only the behaviour setter can trigger a state check here, and if it does the state
        /// becomes 0x05.
        /// </summary>
        public KeyAliasAction(DataManager dataManager, uint id)
            : base(dataManager, id)
        {
            Activity = null;
            HardKey = null;
            KeyAliasBehaviour = KeyAliasBehaviourType.OnlyPerformActionList;
        }
        #endregion

        #region Events

        /// <summary>
        /// Event handler to deal with changes to KeyAliasAction.
        /// </summary>
        public EventHandler<KeyAliasActionAttributeChangeEventArgs> KeyAliasActionChanged;

        #endregion

        #region Attributes

        private Activity _activity;
        private HardKey _hardkey;
        /// <summary>
        /// Cached flags from the last CheckAndSetState, SetState or ResetState; Valid reads them.
        /// </summary>
        private KeyAliasActionStateFlags _keyAliasActionState;
        private KeyAliasBehaviourType _keyAliasBehaviour;

        #endregion

        #region Public Properties

        public Activity Activity
        {
            get { return _activity; }
            set
            {
                //wenn der Attri gleich bleibt, dann nix tun.
                if (_activity == value)
                {
                    return;
                }

                // falls notwendig, den alten eintrag entfernen
                if (_activity != null)
                {
                    _activity.RemoveReference(this);
                }

                _activity = value;

                // falls notwendig, den neuen Eintrag sichern
                if (_activity != null)
                {
                    _activity.AddReference(this);
                }

                // A null activity yields ActivityNotSet, and a deleted or removed one yields
                // ActivityNotAvailable.
                CheckAndSetState();

                // eventuell verändert, also senden wir ein event
                KeyAliasActionAttributeChangeEventArgs e = new KeyAliasActionAttributeChangeEventArgs(KeyAliasActionAttributeChangeEventArgs.ChangeFlags.Activity);
                OnKeyAliasActionChanged(this, e);
            }
        }

        public HardKey HardKey
        {
            get { return _hardkey; }
            set
            {
                //wenn der Attri gleich bleibt, dann nix tun.
                if (_hardkey == value)
                {
                    return;
                }

                // Keys outside SUPPORTED_KEYIDS throw before any field changes. Null is accepted
                // and leads to HardKeyNotSet. Unlike Activity, no reference is registered on the
                // hard key here.
                if (value != null && IsValidKeyId(value.KeyId) == false)
                {
                    throw new ArgumentException("The specified HardKey cannot be linked to.");
                }

                _hardkey = value;

                CheckAndSetState();

                // eventuell verändert, also senden wir ein event
                KeyAliasActionAttributeChangeEventArgs e = new KeyAliasActionAttributeChangeEventArgs(KeyAliasActionAttributeChangeEventArgs.ChangeFlags.HardKey);
                OnKeyAliasActionChanged(this, e);
            }

        }

        /// <summary>
        /// Unlike in JumpAction, the id is returned even for a deleted or removed activity; only a
        /// missing activity gives 0.
        /// </summary>
        public uint ActivityId
        {
            get 
            {
                //falls die Activity, auf die gezeigt wird verfügbar sit, geben wir deren ID raus.
                if (this.Activity != null)
                {
                    return this.Activity.Id;
                }
                return 0;
            }
        }

        public KeyId KeyId
        {
            get 
            {
                //falls der Hardkey, auf den gezeigt wird verfügbar ist, geben wir dessen Keyid raus.
                if (this.HardKey != null)
                {
                    return this.HardKey.KeyId;
                }
                return KeyId.Invalid;
            }
        }

        /// <summary>
        /// Maps the two rotary ids to their _BIN ids and passes every other supported id through
        /// unchanged. For example, RotaryCW becomes RotaryCW_BIN and Menu stays Menu. Without a
        /// hard key, or with an unsupported id, the result is Invalid.
        /// </summary>
        public KeyId BinaryKeyId
        {
            get
            {
                if (this.HardKey != null && IsValidKeyId(this.KeyId))
                {
                    switch (this.KeyId)
                    {
                        case KeyId.RotaryCCW: return KeyId.RotaryCCW_BIN;
                        case KeyId.RotaryCW: return KeyId.RotaryCW_BIN;

                        default: return this.KeyId;
                    }
                }
                return KeyId.Invalid;
            }
        }

        public KeyAliasBehaviourType KeyAliasBehaviour
        {
            get { return _keyAliasBehaviour; }
            set 
            {
                //bleibt der Wert der selbe, dann tun wir nichts.
                if(_keyAliasBehaviour == value)
                {
                    return;
                }

                _keyAliasBehaviour = value;

                // The behaviour does not enter the validity flags, but the check still runs so
                // that base state changes are propagated.
                CheckAndSetState();

                KeyAliasActionAttributeChangeEventArgs e = 
                    new KeyAliasActionAttributeChangeEventArgs(KeyAliasActionAttributeChangeEventArgs.ChangeFlags.Behaviour);
                OnKeyAliasActionChanged(this, e);
            }
        }

        #endregion

        #region Protected Functions

        /// <summary>
        /// Check to see if event handler for KeyAliasAction exists and invoke event handler.
        /// </summary>
        protected virtual void OnKeyAliasActionChanged(object sender, KeyAliasActionAttributeChangeEventArgs e)
        {
            // Events are suppressed while raiseEvents is off.
            if (raiseEvents && (KeyAliasActionChanged != null))
            {
                KeyAliasActionChanged(sender, e);
            }
        }

        #endregion

        #region Overrides of Element

        public override ElementType ElementType
        {
            get { return ElementType.KeyAliasAction; }
        }

        /// <summary>
        /// Create a copy of this KeyAliasAction.
        /// <param name="usedatamanager">DataManager that should be used for the copy</param>
        /// </summary>
        public override Element CreateCopy(DataManager usedatamanager)
        {
            if (usedatamanager == null)
            {
                return null;
            }

            // The setters link the copy to the same activity and hard key objects and register the
            // copy as a reference on the activity. The HardKey setter rechecks the key id, so an
            // unsupported key would throw here.
            KeyAliasAction keyAliasActionCopy = usedatamanager.CreateKeyAliasAction();

            keyAliasActionCopy.Activity = Activity;
            keyAliasActionCopy.HardKey = HardKey;
            keyAliasActionCopy.KeyAliasBehaviour = KeyAliasBehaviour;

            return keyAliasActionCopy;
        }

        /// <summary>
        /// Create a copy of this KeyAliasAction.
        /// <param name="usedatamanager">DataManager that should be used for the copy</param>
        /// <param name="substitutiontable">Dictionary table containing all that should be exchanged when making the copy</param>
        /// </summary>
        public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
        {
            if (usedatamanager == null)
            {
                return null;
            }

            // This overload substitutes only the activity; the hard key and behaviour are copied
            // as they are.
            KeyAliasAction keyAliasActionCopy = usedatamanager.CreateKeyAliasAction();

            // A table entry that is not an Activity leaves the copy's activity null.
            if (substitutiontable != null && Activity != null && substitutiontable.ContainsKey(Activity))
            {
                keyAliasActionCopy.Activity = substitutiontable[Activity] as Activity;
            }
            else
            {
                keyAliasActionCopy.Activity = Activity;
            }

            keyAliasActionCopy.HardKey = HardKey;
            keyAliasActionCopy.KeyAliasBehaviour = KeyAliasBehaviour;


            return keyAliasActionCopy;
        }

        /// <summary>
        /// Substitutes any linked Element with its replacement, according to the table provided
        /// </summary>
        /// <param name="substitutiontable">Dictionary of Elements to substitute</param>
        public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
        {
            // A null table throws here. Only the activity is substituted; the hard key is kept.
            if (Activity != null && substitutiontable.ContainsKey(Activity))
            {
                Activity = substitutiontable[Activity] as Activity;
            }
        }

        public override void ClearExternalLinks()
        {
            // Only the activity can be external; the hard key link is kept.
            if (IsTargetExternal())
            {
                Activity = null;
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

                // Valid only when no flag is set, so an action that lacks its activity or its hard
                // key is invalid.
                return _keyAliasActionState == KeyAliasActionStateFlags.None;
            }
        }

        public override ActionType Type
        {
            get { return ActionType.KeyAlias; }
        }


        #endregion

        #region Implementation of ILink<Activity, ActivityAttributeChangeEventArgs>

        public bool IsTargetExternal()
        {
            // An activity owned by another DataManager counts as external.
            if (Activity == null) return false;
            return Activity.DataManager != DataManager;
        }

        /// <summary>
        /// The Activity is no longer accessible because it is deleted or invisible.
        /// </summary>
        public void DropReference(Activity target)
        {
            if (Activity == target)
            {
                Activity = null; // this is deleting the link
            }
        }

        public void ReplaceTarget(Activity original, Activity replacement)
        {
            if (Activity == original)
            {
                Activity = replacement;
            }
        }

        /// <summary>
        /// Both callbacks only recompute state. No KeyAliasActionChanged is raised, so listeners
        /// see the change only through element-state propagation.
        /// </summary>
        public void OnTargetValidityChange(ElementEventArgs args)
        {
            CheckAndSetState();
        }

        public void OnTargetAttributeChange(ActivityAttributeChangeEventArgs args)
        {
            CheckAndSetState();
        }

        #endregion

        #region Private/Protected Functions

        /// <summary>
        /// Adds bits to the cached state and propagates only if that changes it. For example, state
        /// 0x01 with more = 0x04 becomes 0x05 and notifies, while more = 0x01 does nothing.
        /// CheckAndSetState replaces the whole state, overriding bits set here.
        /// </summary>
        protected void SetState(KeyAliasActionStateFlags more)
        {
            KeyAliasActionStateFlags newState = _keyAliasActionState;
            newState |= more;

            if (_keyAliasActionState != newState)
            {
                _keyAliasActionState = newState;
                PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.ValidityOfActionOrMacroItem, this));
            }
        }

        /// <summary>
        /// Clears bits and propagates only on a real change; for example, 0x05 with less = 0x04
        /// becomes 0x01.
        /// </summary>
        protected void ResetState(KeyAliasActionStateFlags less)
        {
            KeyAliasActionStateFlags newState = _keyAliasActionState;
            newState &= ~less;

            if (_keyAliasActionState != newState)
            {
                _keyAliasActionState = newState;
                PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.ValidityOfActionOrMacroItem, this));
            }
        }

        protected override ElementEventArgs CheckAndSetState()
        {
            ElementEventArgs args = base.CheckAndSetState();
            // The activity and the hard key are checked independently, so their flags combine; for
            // example, no activity and a deleted hard key give 0x09. A hard key whose id is
            // Invalid also counts as not available.
            KeyAliasActionStateFlags state = KeyAliasActionStateFlags.None;

            if (Activity == null)
            {
                state |= KeyAliasActionStateFlags.ActivityNotSet;
            }
            else if (Activity.Deleted || Activity.Removed)
            {
                state |= KeyAliasActionStateFlags.ActivityNotAvailable;
            }

            if (HardKey == null)
            {
                state |= KeyAliasActionStateFlags.HardKeyNotSet;
            }
            else if(HardKey.Deleted || HardKey.Removed || HardKey.KeyId == KeyId.Invalid)
            {
                state |= KeyAliasActionStateFlags.HardKeyNotAvailable;
            }

            // Only a real change adds the validity bit. Any change, whether from the base or from
            // here, then propagates once.
            if (_keyAliasActionState != state)
            {
                _keyAliasActionState = state;
                args.WhatChanged |= ElementEventArgs.ChangeFlags.ValidityOfActionOrMacroItem;
            }

            if (args.WhatChanged != ElementEventArgs.ChangeFlags.NoChange)
            {
                PropagateState(args);
            }

            return args;
        }

        protected override void PropagateState(ElementEventArgs e)
        {
            if (parent != null)
            {
                parent.ChildStateChanged(e);
            }

            OnElementStateChanged(this, e);
        }

        /// <summary>
        /// Checks if the given keyId is in the SUPPORTED_KEYIDS array.
        /// </summary>
        /// <param name="keyId">the keyid to check</param>
        /// <returns>bool: true = keyid is supported</returns>
        private bool IsValidKeyId(KeyId keyId)
        {
            // Linear scan that stops at the first match. KeyId.Invalid is not in the list, so it
            // returns false.
            bool isValid = false;

            for(int i = 0; i < SUPPORTED_KEYIDS.Length && isValid == false; i++)
            {
                isValid = SUPPORTED_KEYIDS[i] == keyId;
            }
            return isValid;
        }

        #endregion
    }
}
