/*
 * Stores the sense port, the wanted port state and a delay action that this object creates and
 * parents itself. The constructor and the DelayAction setter both point the delay back at this
 * object, and ResolveAfterLoad does it again after loading. Copies are made through the target
 * data manager: port and state are copied over, and only the delay value moves into the copy's own
 * delay action.
 */
using System;
using System.Collections.Generic;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// The power-sense check of a function action: the function is sent only when the sense port
    /// of the device's extender is not yet in the wanted state, and the delay follows it.
    /// </summary>
    public class PowerSense : Element, ICfPowerSense
    {
        /// <summary>
        /// Defaults to power-sense port 1 with the wanted state "on".
        /// </summary>
        private ExtenderPort extenderPort = new ExtenderPort(PortType.PowerSense, 1);
        private bool portOn = true;
        private DelayAction delayAction;

        public PowerSense(DataManager dataManager, uint id) : base(dataManager, id)
        {
            // Without a data manager no delay action is created, so DelayAction stays null and
            // every user of it checks for that.
            if (dataManager != null)
            {
                delayAction = dataManager.CreateDelayAction();
                delayAction.Parent = this;
            }
        }

        public override ElementType ElementType
        {
            get { return ElementType.PowerSense; }
        }

        public ExtenderPort ExtenderPort
        {
            get { return extenderPort; }
            set { extenderPort = value; }
        }

        public bool PortOn
        {
            get { return portOn; }
            set { portOn = value; }
        }

        public DelayAction DelayAction
        {
            get { return delayAction; }
            set
            {
                delayAction = value;
                if (delayAction != null)
                {
                    delayAction.Parent = this;
                }
            }
        }

        public void GetDelayAction(out ICfDelayAction cfDelay)
        {
            cfDelay = delayAction;
        }

        public void SetDelayAction(ICfDelayAction cfDelay)
        {
            // An ICfDelayAction that is not a DelayAction becomes null through "as", which clears
            // the delay.
            DelayAction = cfDelay as DelayAction;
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
            PowerSense copy = usedatamanager.CreatePowerSense();
            copy.ExtenderPort = extenderPort;
            copy.PortOn = portOn;
            if (delayAction != null)
            {
                // The copy keeps the delay action it got when it was created and takes only the
                // Delay value, so the two objects never share one delay action.
                copy.DelayAction.Delay = delayAction.Delay;
            }
            return copy;
        }

        /// <summary>
        /// Nothing to remap, since the fields hold no references to other elements that a paste
        /// could replace.
        /// </summary>
        public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
        {
        }

        public override void ClearExternalLinks()
        {
        }

        public override void ResolveAfterLoad()
        {
            if (delayAction != null)
            {
                // Parent is set before the delay resolves, because a delay action read from a file
                // is not tied to this object by the constructor.
                delayAction.Parent = this;
                delayAction.ResolveAfterLoad();
            }
            base.ResolveAfterLoad();
        }
    }
}
