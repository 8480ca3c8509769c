/*
 * A delay step among actions that keeps a delay value clamped to 10..32000, raises an event only
 * when that value really changes, and copies itself through a data manager. Change events are
 * dropped until Initialized is set, which Notify does before raising one. After the base state
 * check, any reported state change is propagated onward.
 */
using System;
using System.Collections.Generic;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
    public class DelayAction:Action ,ICfDelayAction
    {
        /// <summary>
        /// Starts at the lowest allowed value, so a new action is already within range.
        /// </summary>
        private uint delay = 10u;

        public DelayAction(DataManager dataManager, uint id)
            : base(dataManager, id)
        {
        }//constructor
        
        public uint Delay
        {
            get
            {
                return delay;
            }
            set
            {
                // Out-of-range values are clamped, not rejected: 5 becomes 10 and 40000 becomes
                // 32000.
                if (value < 10u)
                {
                    value = 10u;
                }
                else if (value > 32000u)
                {
                    value = 32000u;
                }
                // Returning on equal values means setting the same delay again, or a value that
                // clamps to the current one, raises no event.
                if (delay == value)
                {
                    return;
                }
                delay = value;
                OnDelayChanged(this, new DelayActionAttributeChangeEventArgs(DelayActionAttributeChangeEventArgs.ChangeFlags.Delay));
            }
        }//Delay

        public override ActionType Type
        {
            get
            {
                return ActionType.Delay;
            }
        }//Type

        public override ElementType ElementType
        {
            get
            {
                return Zentevik.Pronto.Editor.ElementType.DelayAction;
            }
        }//ElementType

        public override Element CreateCopy(DataManager usedatamanager)
        {
            if (usedatamanager == null)
            {
                return null;
            }

            // The copy is made by the target data manager and only Delay is carried over.
            DelayAction da = usedatamanager.CreateDelayAction();
            da.Delay = this.Delay;
            return da;
        }//CreateCopy

        /// <summary>
        /// The substitution table is ignored because this class holds no references to other
        /// elements to remap.
        /// </summary>
        public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
        {
            return CreateCopy(usedatamanager);
        }//CreateCopy

        public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
        {
        }//SubstituteLinks

        public override void ClearExternalLinks()
        {
        }

        public event EventHandler<DelayActionAttributeChangeEventArgs> DelayActionChanged;

        protected virtual void OnDelayChanged(object sender, DelayActionAttributeChangeEventArgs e)
        {
            // Fires only once the element is Initialized and there is at least one subscriber.
            if (Initialized && (DelayActionChanged!=null))
            {
                DelayActionChanged(sender, e);
            }
        }//OnDelayChanged

        public virtual void Notify(DelayActionAttributeChangeEventArgs args)
        {
            // Set first, since OnDelayChanged would otherwise drop the event.
            Initialized = true;
            OnDelayChanged(this, args);
        }//Notify

        protected override ElementEventArgs CheckAndSetState()
        {
            ElementEventArgs args = base.CheckAndSetState();
            // Propagation runs only when the base check reports some change.
            if (args.WhatChanged != ElementEventArgs.ChangeFlags.NoChange)
            {
                PropagateState(args);
            }
            return args;
        }
    }//DelayAction

}//namespace Zentevik.Pronto.Editor
