/*
 * Models one extender as an Element: its model, id, optional fixed IP address and a port list
 * rebuilt from the model. The setters for model, fixed-IP use and address keep a private validity
 * mask, notify every registered link first and then raise ExtenderAttributeChanged, which fires
 * only while the inherited enabled field is true. Mask changes reach links and element observers
 * through PropagateState, and CheckAndSetState rebuilds the mask from scratch. Links register
 * through AddReference and detach through their own DropReference calls, including on dispose.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Text;
using System.Xml.Schema;
using System.Xml.Serialization;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
	public class Extender : Element, ICfExtender, ITarget<Extender, ExtenderAttributeChangeEventArgs>
	{
		// Callback for attribute change.
		public event EventHandler<ExtenderAttributeChangeEventArgs> ExtenderAttributeChanged;

		/// <summary>
		/// Nothing is raised while the inherited enabled field is false; Notify turns it on before
		/// raising.
		/// </summary>
		protected virtual void OnExtenderAttributeChanged(object sender, ExtenderAttributeChangeEventArgs e)
		{
			if (enabled && (ExtenderAttributeChanged != null))
			{
				ExtenderAttributeChanged(sender, e);
			}
		}

		/// <summary>
		/// Formats the id as hexadecimal and keeps only the last digit, so an id of 0x1A gives
		/// Extender A and ids 16 apart share a name.
		/// </summary>
		public static string ToString(ExtenderId id)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Extender ");
			string s = id.ToString("X");
			sb.Append(s.Substring(s.Length - 1));
			return sb.ToString();
		}


		/// <summary>
		/// Its values are combined with | and &amp; like flags; None means the extender's own
		/// checks pass.
		/// </summary>
		public enum ExtenderStateFlags: short
		{
			None					= 0x0000,
			ModelNotValid			= 0x0001,
			IPAddressNotValid		= 0x0002

		}

		private ExtenderModel model;
		private ExtenderId extenderId;
		private bool usesFixedIpAddress;
		private IPAddress ipAddress;
		private Collection<ExtenderPort> ports;
		private ExtenderStateFlags extenderstate;
		/// <summary>
		/// Observers that depend on this extender; they get attribute and validity callbacks before
		/// the event's subscribers.
		/// </summary>
		private Collection<ILink<Extender, ExtenderAttributeChangeEventArgs>> links;


		public Extender(DataManager dataManager, uint id)
			: base(dataManager, id)
		{
			model = ExtenderModel.Basic;
			extenderId = ExtenderId.Zero;
			usesFixedIpAddress = false;
			ipAddress = new IPAddress(0);
			ports = new Collection<ExtenderPort>();
			links = new Collection<ILink<Extender, ExtenderAttributeChangeEventArgs>>();
			// model is assigned above before this call because AddDefaultPorts reads Model to pick
			// the layout; Basic gives four IR ports.
			AddDefaultPorts();
			Delete();	// Explicit restore required after creation.
		}

		protected override void Dispose(bool disposing)
		{
			if (disposed == false)
			{
				try
				{
					if (disposing)
					{
						// free managed resources
						DropAllLinks();
					}
				}
				finally
				{
					// The finally block makes sure the base disposes and the flag is set even if
					// dropping links throws.
					base.Dispose(disposing);
					disposed = true;
				}
			}
		}


		public ExtenderModel Model
		{
			get
			{
				return model;
			}

			set
			{
				// An unchanged model returns early, so ports are not rebuilt and nothing is
				// notified.
				if (model.CompareTo(value) == 0)
				{	// Nothing to do
					return;
				}
				model = value;
				// Rebuilds the port list for the new model, discarding previous entries; Model
				// already returns the new value here.
				AddDefaultPorts();
				if ((model == ExtenderModel.Advanced) || (model == ExtenderModel.Basic))
				{
					ResetState(ExtenderStateFlags.ModelNotValid);
				}
				else
				{
					SetState(ExtenderStateFlags.ModelNotValid);
				}
				ExtenderAttributeChangeEventArgs args = new ExtenderAttributeChangeEventArgs(ExtenderAttributeChangeEventArgs.ChangeFlags.Model);
				// Links are told first, then the extender's own event; both receive the same args
				// instance.
				for (int i = 0; i < links.Count; i++)
				{
					links[i].OnTargetAttributeChange(args);
				}
				OnExtenderAttributeChanged(this, args);
			}
		}

		public ExtenderId ExtenderId
		{
			get { return extenderId; }
			set { extenderId = value; }
		}

		public string Name
		{
			get { return (this.ToString()); }
			set {}
		}

		public bool UsesFixedIpAddress
		{
			get
			{
				return usesFixedIpAddress;
			}
			set
			{
				if (usesFixedIpAddress == value)
				{	// Nothing to do
					return;
				}
				usesFixedIpAddress = value;
				if (usesFixedIpAddress && ipAddress.Equals(new IPAddress(0)))
				{
					SetState(ExtenderStateFlags.IPAddressNotValid);
				}
				else
				{
					ResetState(ExtenderStateFlags.IPAddressNotValid);
				}
				// Reported as an IpAddress change, since the fixed-IP flag has no bit of its own.
				ExtenderAttributeChangeEventArgs args = new ExtenderAttributeChangeEventArgs(ExtenderAttributeChangeEventArgs.ChangeFlags.IpAddress);
				for (int i = 0; i < links.Count; i++)
				{
					links[i].OnTargetAttributeChange(args);
				}
				OnExtenderAttributeChanged(this, args);
			}
		}

		public string IpAddress
		{
			get
			{
				return ipAddress.ToString();
			}
			set
			{
				// Text that does not parse as an IP address is ignored without error, keeping the
				// old address and state.
				IPAddress ip = new IPAddress(0);
				if (!IPAddress.TryParse(value, out ip))
				{	// Parse failed
					return;
				}
				if (ipAddress.Equals(ip))
				{	// Nothing to do
					return;
				}
				ipAddress = ip;
				if (usesFixedIpAddress && ipAddress.Equals(new IPAddress(0)))
				{
					SetState(ExtenderStateFlags.IPAddressNotValid);
				}
				else
				{
					ResetState(ExtenderStateFlags.IPAddressNotValid);
				}
				ExtenderAttributeChangeEventArgs args = new ExtenderAttributeChangeEventArgs(ExtenderAttributeChangeEventArgs.ChangeFlags.IpAddress);
				for (int i = 0; i < links.Count; i++)
				{
					links[i].OnTargetAttributeChange(args);
				}
				OnExtenderAttributeChanged(this, args);
			}
		}

		public Collection<ExtenderPort> GetPorts()
		{
			// Return a copy, so that none of the client's side editing gets to our internal collection
			Collection<ExtenderPort> v = new Collection<ExtenderPort>();
			// ExtenderPort is a value type, so the caller receives copies and cannot change the
			// stored ports through them.
			for (int i = 0; i < ports.Count; i++)
			{
				v.Add(ports[i]);
			}
			return v;
		}

		public override string ToString()
		{
			return ToString(ExtenderId);
		}

		public override ElementType ElementType
		{
			get
			{
				return ElementType.Extender;
			}
		}

		public override void ResolveAfterLoad()
		{
			base.ResolveAfterLoad();
		}

		public override string ValidityReason
		{
			get
			{
				// Base reasons take priority, then model, then IP address; an empty string means
				// valid.
				if (!base.Valid)
				{
					return base.ValidityReason;
				}
				if (ExtenderModelNotValid)
				{
					return GetValidityReason(ExtenderStateFlags.ModelNotValid);
				}
				if (IPAddressNotValid)
				{
					return GetValidityReason(ExtenderStateFlags.IPAddressNotValid);
				}
				return "";
			}
		}

		protected string GetValidityReason(ExtenderStateFlags state)
		{
			switch (state)
			{
				case ExtenderStateFlags.ModelNotValid:
					{
						return Program.RM.GetString("Warning_Extender_ModelNotValid");
					}
				case ExtenderStateFlags.IPAddressNotValid:
					{
						return Program.RM.GetString("Warning_Extender_IPAddressNotValid");
					}
				default:
					{
						return "";
					}
			}
		}

		public override bool Valid
		{
			get
			{
				if (!base.Valid)
				{
					return false;
				}
				// Valid only when the base element is valid and no extender bit is set.
				return (extenderstate == ExtenderStateFlags.None);
			}
		}

		public void AddReference(ILink<Extender, ExtenderAttributeChangeEventArgs> link)
		{
			// Duplicate registrations are ignored, so each link is notified once per change.
			if (!links.Contains(link))
			{
				links.Add(link);
			}
		}

		public void RemoveReference(ILink<Extender, ExtenderAttributeChangeEventArgs> link)
		{
			if (links.Contains(link))
			{
				links.Remove(link);
			}
		}

		public void DropLink(ILink<Extender, ExtenderAttributeChangeEventArgs> link)
		{
			// Unregistered links are ignored; the link itself does the detaching through
			// DropReference.
			if (links.Contains(link))
			{
				link.DropReference(this);
			}
		}

		// Terminate all links
		public void DropAllLinks()
		{
			// The index is reread from links.Count after each call, so the loop ends when the
			// collection is empty and needs each DropReference to remove its link.
			for (int originallinks = links.Count - 1; originallinks >= 0; originallinks = links.Count - 1)
			{
				links[originallinks].DropReference(this);
			}
		}

		public void DropExternalLinks()
		{
			// Math.Min keeps the index in range when a DropReference call removes entries;
			// example: 5 links, i at 4 removed, next i is min(3, 3) = 3.
			for (int i = links.Count - 1; i >= 0; i = Math.Min(i - 1, links.Count - 1))
			{
				if (links[i].IsTargetExternal())
				{	// External link found which is not in our newly cloned collection
					links[i].DropReference(this);
				}
			}
		}

		public int LinkCount
		{
			get
			{
				return links.Count;
			}
		}

		public Collection<ILink<Extender, ExtenderAttributeChangeEventArgs>> GetLinks()
		{
			// Return a copy, so that none of the client's side editing gets to our internal collection
			Collection<ILink<Extender, ExtenderAttributeChangeEventArgs>> v = new Collection<ILink<Extender, ExtenderAttributeChangeEventArgs>>();
			foreach (ILink<Extender, ExtenderAttributeChangeEventArgs> l in links)
			{
				v.Add(l);
			}
			return v;
		}


		private void AddDefaultPorts()
		{
			// ExtenderPort must be a value type, since this unassigned local is filled field by
			// field; each Add stores a copy, so reusing the local does not alter earlier entries.
			ExtenderPort	port;
			uint			i;

			// Port numbers start at 1 within each type; Basic gets 4 ports and Advanced 17 (4 IR,
			// 4 serial, 4 relay, 4 power sense, 1 Ethernet).
			ports.Clear();
			switch (Model)
			{
				case ExtenderModel.Basic:
					{
						// IR.4
						for (i = 0; i < 4; i++)
						{
							port.Type = PortType.IR;
							port.Number = i + 1;
							ports.Add(port);
						}
						break;
					}
				case ExtenderModel.Advanced:
					{
						// IR.4
						for (i = 0; i < 4; i++)
						{
							port.Type = PortType.IR;
							port.Number = i + 1;
							ports.Add(port);
						}
						// Serial.4
						for (i = 0; i < 4; i++)
						{
							port.Type = PortType.Serial;
							port.Number = i + 1;
							ports.Add(port);
						}
						// Relay.4
						for (i = 0; i < 4; i++)
						{
							port.Type = PortType.Relay;
							port.Number = i + 1;
							ports.Add(port);
						}
						// PowerSense.4
						for (i = 0; i < 4; i++)
						{
							port.Type = PortType.PowerSense;
							port.Number = i + 1;
							ports.Add(port);
						}
						// Ethernet.1
						for (i = 0; i < 1; i++)
						{
							port.Type = PortType.Ethernet;
							port.Number = i + 1;
							ports.Add(port);
						}
						break;
					}
				default:
					{
						// Any other model leaves the list empty.
						break;
					}
			}
		}

		public override Element CreateCopy(DataManager usedatamanager)
		{
			// Returns null without a data manager; otherwise values go through the setters, so the
			// copy's ports and validity mask are recomputed and no links are copied.
			if (usedatamanager == null)
			{
				return (null);
			}
			Extender copyOfMe = usedatamanager.CreateExtender();
			copyOfMe.ExtenderId = extenderId;
			copyOfMe.Model = model;
			// Fixed-IP use is set before the address so the address setter evaluates the mask in
			// the right mode.
			copyOfMe.UsesFixedIpAddress = usesFixedIpAddress;
			copyOfMe.IpAddress = IpAddress;
			return (copyOfMe);
		}

		public override Element CreateCopy(DataManager usedatamanager, System.Collections.Generic.Dictionary<Element, Element> substitutiontable)
		{
			// The substitution table is ignored and a plain copy is made.
			return CreateCopy(usedatamanager);
		}

		public override void SubstituteLinks(System.Collections.Generic.Dictionary<Element, Element> substitutiontable)
		{
			// This is a leaf node object; no links to substitute 
		}

		public override void ClearExternalLinks()
		{
			// This is a leaf node object; no links to remove 
		}

		/// <summary>
		/// Notify all observers that a primary attribute has changed
		/// </summary>
		/// <param name="args">The attribute change</param>
		public virtual void Notify(ExtenderAttributeChangeEventArgs args)
		{	// Notification received from authorized links for the purpose of notifying any observers of attribute changes
			// Leaves enabled on after this call, so links can reach observers even when raising
			// was off.
			enabled = true;
			OnExtenderAttributeChanged(this, args);
		}

		#region IStateManagement<ExtenderStateFlags> Members

		private void SetState(ExtenderStateFlags more)
		{
			// Only an actual change in the mask triggers PropagateState, so repeating a call with
			// the same bit is silent.
			ExtenderStateFlags newState = extenderstate | more;
			if (extenderstate != newState)
			{
				extenderstate = newState;
				PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.Valid, this));
			}
		}

		private void ResetState(ExtenderStateFlags less)
		{
			ExtenderStateFlags newState = extenderstate & ~less;
			if (extenderstate != newState)
			{
				extenderstate = newState;
				PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.Valid, this));
			}
		}

		/// <summary>
		/// Propagates the state to its links and observers
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected override void PropagateState(ElementEventArgs e)
		{	// Inform all links that we changed
			if (links != null)
			{
				for (int i = 0; i < links.Count; i++)
				{
					links[i].OnTargetValidityChange(e);
				}
			}
			// Inform our own observers that we changed
			OnElementStateChanged(this, e);
		}

		protected override ElementEventArgs CheckAndSetState()
		{
			ElementEventArgs lElementEventArgs = base.CheckAndSetState();

			ExtenderStateFlags newState = ExtenderStateFlags.None;
			// Model not valid
			if ((model != ExtenderModel.Advanced) && (model != ExtenderModel.Basic))
			{
				newState = newState | ExtenderStateFlags.ModelNotValid;
			}
			// IPAddress not valid
			if (usesFixedIpAddress && ipAddress.Equals(new IPAddress(0)))
			{
				newState = newState | ExtenderStateFlags.IPAddressNotValid;
			}
			// Done, set state
			if (extenderstate != newState)
			{
				extenderstate = newState;
				lElementEventArgs.WhatChanged = lElementEventArgs.WhatChanged | ElementEventArgs.ChangeFlags.Valid;
			}

			// Propagate state if necessary
			if (lElementEventArgs.WhatChanged != 0)
			{
				// Propagates once with the combined flags, and only if something changed.
				PropagateState(lElementEventArgs);
			}
			return lElementEventArgs;
		}

		protected bool IPAddressNotValid
		{
			get { return ((extenderstate & ExtenderStateFlags.IPAddressNotValid) == ExtenderStateFlags.IPAddressNotValid); }
		}

		protected bool ExtenderModelNotValid
		{
			get { return ((extenderstate & ExtenderStateFlags.ModelNotValid) == ExtenderStateFlags.ModelNotValid); }
		}

		#endregion  // IStateManagement<ExtenderStateFlags> Members
	}
}
