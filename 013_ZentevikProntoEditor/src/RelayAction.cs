/*
 * Points a relay command at one port of an Extender object. Changing the extender, port or command
 * updates the extender's reference list, re-checks validity and raises RelayActionChanged. The
 * extender calls back through the ILink methods when it is dropped, replaced, changes validity or
 * changes attributes. A loaded action holds only an id until ResolveAfterLoad turns it into the
 * extender. CreateCopy, SubstituteLinks and ClearExternalLinks redirect the link when elements are
 * copied between data managers.
 */
using System;
using System.Collections.Generic;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Opens, closes or toggles the relay on one port of an extender.
    /// </summary>
    public class RelayAction : Action, ICfRelayAction, ILink<Extender, ExtenderAttributeChangeEventArgs>
    {
        private Extender extender;
        private uint extenderId;
        private ExtenderPort extenderPort = new ExtenderPort(PortType.Relay, 1);
        /// <summary>
        /// New actions default to toggling relay port 1.
        /// </summary>
        private RelayCommand command = RelayCommand.Toggle;

        public event EventHandler<RelayActionAttributeChangeEventArgs> RelayActionChanged;

        public RelayAction(DataManager dataManager, uint id) : base(dataManager, id)
        {
        }

        public override ActionType Type
        {
            get { return ActionType.Relay; }
        }

        public override ElementType ElementType
        {
            get { return ElementType.RelayAction; }
        }

        public Extender Extender
        {
            get { return extender; }
            set
            {
                // Assigning the same extender again raises no event and does not register twice.
                if (extender == value)
                {
                    return;
                }
                // The old extender is unregistered before the new one is registered, so only the
                // current extender sends ILink callbacks here.
                if (extender != null)
                {
                    extender.RemoveReference(this);
                }
                extender = value;
                if (extender != null)
                {
                    extender.AddReference(this);
                }
                // Validity is recomputed before listeners hear of the change, so they see the new
                // state.
                CheckAndSetState();
                OnRelayActionChanged(this, new RelayActionAttributeChangeEventArgs(RelayActionAttributeChangeEventArgs.ChangeFlags.Extender));
            }
        }

        /// <summary>
        /// Reads the live extender's id; the setter records the id that ResolveAfterLoad resolves.
        /// </summary>
        public uint ExtenderId
        {
            // Ignores the stored extenderId. For example, after ExtenderId = 5 and before
            // ResolveAfterLoad it still returns 0, as it does when the extender is deleted.
            get { return (extender != null && !extender.Deleted) ? extender.Id : 0; }
            set { extenderId = value; }
        }

        public ExtenderPort ExtenderPort
        {
            get { return extenderPort; }
            set
            {
                // No event is raised when the new port IsSameAs the current one.
                if (extenderPort.IsSameAs(value))
                {
                    return;
                }
                extenderPort = value;
                CheckAndSetState();
                OnRelayActionChanged(this, new RelayActionAttributeChangeEventArgs(RelayActionAttributeChangeEventArgs.ChangeFlags.Port));
            }
        }

        public RelayCommand Command
        {
            get { return command; }
            set
            {
                if (command == value)
                {
                    return;
                }
                // The command plays no part in validity, so unlike the other setters there is no
                // CheckAndSetState here.
                command = value;
                OnRelayActionChanged(this, new RelayActionAttributeChangeEventArgs(RelayActionAttributeChangeEventArgs.ChangeFlags.RelayCommand));
            }
        }

        public void GetExtender(out ICfExtender cfExtender)
        {
            cfExtender = extender;
        }

        protected virtual void OnRelayActionChanged(object sender, RelayActionAttributeChangeEventArgs e)
        {
            // notificationsEnabled comes from the base. While it is false, changes are made
            // silently.
            if (notificationsEnabled && RelayActionChanged != null)
            {
                RelayActionChanged(sender, e);
            }
        }

        public virtual void Notify(RelayActionAttributeChangeEventArgs args)
        {
            // Turns notifications on and leaves them on, then raises the given change.
            notificationsEnabled = true;
            OnRelayActionChanged(this, args);
        }

        #region Validity

        private bool ExtenderNotSet
        {
            get { return extender == null || extender.Deleted; }
        }

        private bool PortNotRelay
        {
            get { return extenderPort.Type != PortType.Relay; }
        }

        public override bool Valid
        {
            // Invalid if the base is invalid, there is no extender, the extender is deleted, or
            // the port is not a relay port.
            get { return base.Valid && !ExtenderNotSet && !PortNotRelay; }
        }

        public override string ValidityReason
        {
            get
            {
                // Checks run in the same order as Valid, the first failing reason wins, and a
                // valid action returns an empty string.
                string reason = base.ValidityReason;
                if (reason.Length > 0)
                {
                    return reason;
                }
                if (ExtenderNotSet)
                {
                    return Program.RM.GetString("Warning_RelayAction_ExtenderNotSet");
                }
                if (PortNotRelay)
                {
                    return Program.RM.GetString("Warning_RelayAction_PortTypeIncorrect");
                }
                return "";
            }
        }

        protected override ElementEventArgs CheckAndSetState()
        {
            ElementEventArgs args = base.CheckAndSetState();
            // Forces the validity flag on, so propagation always reports a validity change
            // whatever the base found.
            args.WhatChanged |= ElementEventArgs.ChangeFlags.ValidityChange;
            PropagateState(args);
            return args;
        }

        #endregion

        #region ILink<Extender, ExtenderAttributeChangeEventArgs>

        public bool IsTargetExternal()
        {
            // True when the extender belongs to another data manager, for example right after a
            // copy into another project.
            return extender != null && extender.DataManager != dataManager;
        }

        public void DropReference(Extender target)
        {
            if (extender == target)
            {
                // Goes through the property so the reference is removed, validity re-checked and
                // the change reported.
                Extender = null;
            }
        }

        public void ReplaceTarget(Extender original, Extender replacement)
        {
            if (extender == original)
            {
                Extender = replacement;
            }
        }

        public void OnTargetValidityChange(ElementEventArgs args)
        {
            CheckAndSetState();
        }

        public void OnTargetAttributeChange(ExtenderAttributeChangeEventArgs args)
        {
            // Any change on the extender is passed on as a change of this action's Extender.
            OnRelayActionChanged(this, new RelayActionAttributeChangeEventArgs(RelayActionAttributeChangeEventArgs.ChangeFlags.Extender));
        }

        #endregion

        #region Element

        public override void ResolveAfterLoad()
        {
            // Only runs when no extender is set yet and an id was recorded; id 0 means none. The
            // field is set directly, so no change event fires during loading.
            if (extender == null && extenderId != 0)
            {
                extender = dataManager.LookupExtender(extenderId);
                if (extender != null)
                {
                    extender.AddReference(this);
                }
            }
            base.ResolveAfterLoad();
        }

        public override Element CreateCopy(DataManager usedatamanager)
        {
            return CreateCopy(usedatamanager, null);
        }

        public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
        {
            if (usedatamanager == null)
            {
                return null;
            }
            RelayAction copy = usedatamanager.CreateRelayAction();
            // The copy still points at this extender, even in another data manager.
            // SubstituteLinks or ClearExternalLinks redirect it afterwards.
            copy.Extender = extender;
            copy.ExtenderPort = extenderPort;
            copy.Command = command;
            if (substitutiontable != null)
            {
                // Dictionary.Add throws if this action is already a key, so each action is copied
                // at most once per table.
                substitutiontable.Add(this, copy);
            }
            return copy;
        }

        public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
        {
            if (extender != null && substitutiontable.ContainsKey(extender))
            {
                // A replacement that is not an Extender turns into null through "as" and clears
                // the link.
                Extender = substitutiontable[extender] as Extender;
            }
        }

        public override void ClearExternalLinks()
        {
            if (IsTargetExternal())
            {
                Extender = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The reference is dropped only on the explicit dispose path and only once, guarded by
            // the base's disposed flag.
            if (!disposed && disposing && extender != null)
            {
                extender.RemoveReference(this);
                extender = null;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
