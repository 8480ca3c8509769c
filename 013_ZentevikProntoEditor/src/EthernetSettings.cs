/*
 * Holds a control panel's Ethernet configuration (enabled flag, DHCP or fixed IP, and the fixed
 * address, subnet mask, gateway and DNS strings) and reads and writes it as XML. When the parent
 * is a ControlPanelSettings that inherits from its solution, the getters for configuration, mask,
 * gateway and DNS return the solution's values instead of the local fields. While the local
 * configuration is FixedIP, the setters keep a private mask of NotSet bits current, and Valid and
 * ValidityReason report from that mask. ReadXml assigns through the setters, so loading a FixedIP
 * block rebuilds the bits as it goes.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
	public class EthernetSettings : ICfEthernetSettings, IXmlSerializable
	{
		[Flags]
		public enum EthernetSettingsStateFlags : short
		{
			/// <summary>
			/// Valid is the zero value, meaning no NotSet bit is on; the other members are single
			/// bits that can be combined.
			/// </summary>
			Valid				= 0x0000,
			IPAddressNotSet		= 0x0001,
			SubNetMaskNotSet	= 0x0002,
			DefaultGatewayNotSet = 0x0004,
			DNSNotSet			= 0x0008
		}

		private bool enabled;
		private IPConfiguration ipconfig;
		private string ipaddress;
		private string subnetMask;
		private string defaultGateway;
		private string dns;
		/// <summary>
		/// Starts at zero and changes only through SetState and ResetState called from the setters,
		/// never in the constructors.
		/// </summary>
		private EthernetSettings.EthernetSettingsStateFlags ethernetsettingsstate;
		/// <summary>
		/// Untyped owner; it matters only when it is a ControlPanelSettings, which turns on
		/// inheritance from the solution.
		/// </summary>
		private object parent;

		/// <summary>
		/// Defaults to DHCP with placeholder addresses; the state mask stays empty, so a fresh
		/// instance is Valid.
		/// </summary>
		public EthernetSettings(object parent)
		{
			enabled = false;
			ipconfig = IPConfiguration.DHCP;
			ipaddress = "0.0.0.0";
			subnetMask = "255.255.255.0";
			defaultGateway = "0.0.0.0";
			dns = "0.0.0.0";
			Parent = parent;
		}

		/// <summary>
		/// Copies through the public getters, so for a source that inherits, the solution's
		/// configuration, mask, gateway and DNS are copied while IPAddress is the source's own
		/// field. The new instance has no parent and an empty state mask.
		/// </summary>
		public EthernetSettings(EthernetSettings other)
		{
			enabled = other.Enabled;
			ipconfig = other.IPConfiguration;
			ipaddress = other.IPAddress;
			subnetMask = other.SubnetMask;
			defaultGateway = other.DefaultGateway;
			dns = other.DNS;
		}

		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}

		public IPConfiguration IPConfiguration
		{
			get
			{
				// Inheritance applies only when the parent is a ControlPanelSettings whose
				// InheritFromSolution is true; otherwise the local field is returned.
				if (InheritFromSolution)
				{
					ControlPanelSettings x = parent as ControlPanelSettings;
					if (x != null)
					{
						EthernetSettings e = x.GetSolutionControlPanelSettings().EthernetSettings;
						return e.IPConfiguration;
					}
				}
				return ipconfig;
			}	
			set
			{
				ipconfig = value;
				// The NotSet flags are recomputed when switching to FixedIP; switching to
				// DHCP clears them.
				if (ipconfig == IPConfiguration.FixedIP)
				{
					// These checks read the public getters, so under inheritance the solution's
					// mask, gateway and DNS are tested, while IPAddress is always the local field.
					// Example: switching to FixedIP with DNS empty and the rest filled sets
					// DNSNotSet and clears the other three bits.
					if (String.IsNullOrEmpty(IPAddress))
					{
						SetState(EthernetSettingsStateFlags.IPAddressNotSet);
					}
					else
					{
						ResetState(EthernetSettingsStateFlags.IPAddressNotSet);
					}

					if (String.IsNullOrEmpty(SubnetMask))
					{
						SetState(EthernetSettingsStateFlags.SubNetMaskNotSet);
					}
					else
					{
						ResetState(EthernetSettingsStateFlags.SubNetMaskNotSet);
					}

					if (String.IsNullOrEmpty(DefaultGateway))
					{
						SetState(EthernetSettingsStateFlags.DefaultGatewayNotSet);
					}
					else
					{
						ResetState(EthernetSettingsStateFlags.DefaultGatewayNotSet);
					}

					if (String.IsNullOrEmpty(DNS))
					{
						SetState(EthernetSettingsStateFlags.DNSNotSet);
					}
					else
					{
						ResetState(EthernetSettingsStateFlags.DNSNotSet);
					}
				}
				else
				{
					// Under DHCP none of the address fields matter, so all four bits are cleared
					// at once; while the local configuration is DHCP the mask therefore stays
					// empty.
					ResetState(EthernetSettingsStateFlags.IPAddressNotSet | EthernetSettingsStateFlags.SubNetMaskNotSet | EthernetSettingsStateFlags.DefaultGatewayNotSet | EthernetSettingsStateFlags.DNSNotSet);
				}
			}
		}

		public string IPAddress
		{
			get
			{
				// Unlike the other three address getters, this one never consults the solution
				// settings.
				return ipaddress;
			}
			set
			{
				ipaddress = value;
				// Checks the local field, not the inherited configuration, so an inherited FixedIP
				// setting does not trigger this validation.
				if (ipconfig == IPConfiguration.FixedIP)
				{
					if (String.IsNullOrEmpty(ipaddress))
					{
						SetState(EthernetSettingsStateFlags.IPAddressNotSet);
					}
					else
					{
						ResetState(EthernetSettingsStateFlags.IPAddressNotSet);
					}
				}
			}
		}

		public string SubnetMask
		{
			get
			{
				if (InheritFromSolution)
				{
					ControlPanelSettings x = parent as ControlPanelSettings;
					if (x != null)
					{
						EthernetSettings e = x.GetSolutionControlPanelSettings().EthernetSettings;
						return e.SubnetMask;
					}
				}
				return subnetMask;
			}
			set
			{
				subnetMask = value;
				if (ipconfig == IPConfiguration.FixedIP)
				{
					if (String.IsNullOrEmpty(subnetMask))
					{
						SetState(EthernetSettingsStateFlags.SubNetMaskNotSet);
					}
					else
					{
						ResetState(EthernetSettingsStateFlags.SubNetMaskNotSet);
					}
				}
			}
		}

		public string DefaultGateway
		{
			get
			{
				if (InheritFromSolution)
				{
					ControlPanelSettings x = parent as ControlPanelSettings;
					if (x != null)
					{
						EthernetSettings e = x.GetSolutionControlPanelSettings().EthernetSettings;
						return e.DefaultGateway;
					}
				}
				return defaultGateway;
			}
			set
			{
				defaultGateway = value;
				if (ipconfig == IPConfiguration.FixedIP)
				{
					if (String.IsNullOrEmpty(defaultGateway))
					{
						SetState(EthernetSettingsStateFlags.DefaultGatewayNotSet);
					}
					else
					{
						ResetState(EthernetSettingsStateFlags.DefaultGatewayNotSet);
					}
				}
			}
		}

		public string DNS
		{
			get 
			{
				if (InheritFromSolution)
				{
					ControlPanelSettings x = parent as ControlPanelSettings;
					if (x != null)
					{
						EthernetSettings e = x.GetSolutionControlPanelSettings().EthernetSettings;
						return e.DNS;
					}
				}
				return dns;
			}
			set
			{
				dns = value;
				if (ipconfig == IPConfiguration.FixedIP)
				{
					if (String.IsNullOrEmpty(dns))
					{
						SetState(EthernetSettingsStateFlags.DNSNotSet);
					} else {
						ResetState(EthernetSettingsStateFlags.DNSNotSet);
					}
				}
			}
		}

		public bool Valid
		{
			get
			{
				// Any single NotSet bit makes the settings invalid.
				if (IPAddressNotSet || DefaultGatewayNotSet || SubNetMaskNotSet || DNSNotSet)
				{
					return false;
				}
				return true;
			}
		}

		public string ValidityReason
		{
			get 
			{ 
				// Only the first missing value is reported, in the order address, mask, gateway,
				// DNS; an empty string means valid.
				if (IPAddressNotSet) 
				{
					return GetValidityReason(EthernetSettingsStateFlags.IPAddressNotSet); 
				}
				if (SubNetMaskNotSet) 
				{
					return GetValidityReason(EthernetSettingsStateFlags.SubNetMaskNotSet); 
				}
				if (DefaultGatewayNotSet) 
				{
					return GetValidityReason(EthernetSettingsStateFlags.DefaultGatewayNotSet); 
				}
				if (DNSNotSet) 
				{
					return GetValidityReason(EthernetSettingsStateFlags.DNSNotSet); 
				}
				return ""; 
			}
		}

		private string GetValidityReason (EthernetSettingsStateFlags state)
		{
			// Maps one bit to a localized warning from Program.RM; a combined or zero value
			// matches no case and yields an empty string.
			switch (state) {
				case EthernetSettingsStateFlags.DefaultGatewayNotSet : {
					return Program.RM.GetString ("Warning_WifiSettings_DefaultGatewayNotSet");
				}
				case EthernetSettingsStateFlags.DNSNotSet : {
					return Program.RM.GetString ("Warning_WifiSettings_DNSNotSet");
				}
				case EthernetSettingsStateFlags.IPAddressNotSet : {
					return Program.RM.GetString ("Warning_WifiSettings_IPAddressNotSet");
				}
				case EthernetSettingsStateFlags.SubNetMaskNotSet : {
					return Program.RM.GetString ("Warning_WifiSettings_SubNetMaskNotSet");
				}
			}
			return "";
		}

		private void SetState(EthernetSettingsStateFlags more)
		{
			// Bitwise OR adds bits; example: state 0x0001 with more 0x0008 becomes 0x0009.
			EthernetSettingsStateFlags newState = ethernetsettingsstate | more;
			if (ethernetsettingsstate != newState)
			{
				ethernetsettingsstate = newState;
			}
		}

		private void ResetState(EthernetSettingsStateFlags less)
		{
			// AND with the complement clears only the given bits; example: state 0x0009 with less
			// 0x0001 becomes 0x0008.
			EthernetSettingsStateFlags newState = ethernetsettingsstate & ~less;
			if (ethernetsettingsstate != newState)
			{
				ethernetsettingsstate = newState;
			}
		}

		private bool IPAddressNotSet
		{
			get { return (ethernetsettingsstate & EthernetSettingsStateFlags.IPAddressNotSet) == EthernetSettingsStateFlags.IPAddressNotSet; }
		}

		private bool SubNetMaskNotSet 
		{
			get { return (ethernetsettingsstate & EthernetSettingsStateFlags.SubNetMaskNotSet) == EthernetSettingsStateFlags.SubNetMaskNotSet; }
		}

		private bool DefaultGatewayNotSet
		{
			get { return (ethernetsettingsstate & EthernetSettingsStateFlags.DefaultGatewayNotSet) == EthernetSettingsStateFlags.DefaultGatewayNotSet; }
		}

		private bool DNSNotSet
		{
			get { return (ethernetsettingsstate & EthernetSettingsStateFlags.DNSNotSet) == EthernetSettingsStateFlags.DNSNotSet; }
		}

		/// <summary>
		/// Returns null, as IXmlSerializable implementations are expected to.
		/// </summary>
		public XmlSchema GetSchema()
		{
			return (null);
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1502:AvoidExcessiveComplexity")]
		public void ReadXml (XmlReader reader)
		{
			// The reader starts on the EthernetSettings element; if that element is empty, every
			// value stays unchanged.
			if (!reader.IsEmptyElement) // <EthernetSettings>
			{
				while (reader.Read())
				{
					if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == reader.NameTable.Get ("Enabled")))
					{
						if (ReadElement (reader))
						{
							// Only the exact text false disables; any other text, such as False or
							// 1, enables.
							string s = reader.Value;
							if (s == "false") 
							{
								Enabled = false;
							} 
							else 
							{
								Enabled = true;
							}
						}
					}
					else if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == reader.NameTable.Get ("IPConfiguration")))
					{
						if (!reader.IsEmptyElement)
						{
							while (reader.Read())
							{
								if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == reader.NameTable.Get ("FixedIP")))
								{
									// Assigned before the child values are read, so the setters
									// below see FixedIP and update the NotSet flags.
									IPConfiguration = IPConfiguration.FixedIP;
									// FixedIP tag
									if (!reader.IsEmptyElement)
									{
										// get other settings
										while (reader.Read())
										{
											// Child elements match in any order; an empty one
											// leaves the previous value, and unknown elements are
											// skipped.
											if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == reader.NameTable.Get ("Address")))
											{
												if (ReadElement (reader))
												{
													// reader.Value is the text node that ReadElement
													// moved to; assigning through the setter updates the
													// matching NotSet bit.
													IPAddress = reader.Value;
												}
											} 
											else if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == reader.NameTable.Get ("NetMask")))
											{
												if (ReadElement (reader))
												{
													SubnetMask = reader.Value;
												}
											}
											else if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == reader.NameTable.Get ("Gateway")))
											{
												if (ReadElement (reader))
												{
													DefaultGateway = reader.Value;
												}
											}
											else if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == reader.NameTable.Get ("DNS")))
											{
												if (ReadElement (reader))
												{
													DNS = reader.Value;
												}
											}
											else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get ("FixedIP"))
											{
												// end of FixedIP tag
												break;
											}
										}
									}
								}
								else if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == reader.NameTable.Get ("DHCP")))
								{
									// A DHCP element switches back and clears all NotSet bits,
									// even if a FixedIP block came earlier.
									IPConfiguration = IPConfiguration.DHCP;
								}
								else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get ("IPConfiguration"))
								{
									// end of IPConfiguration tag
									break;
								}
							}
						}
					}
					else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get ("EthernetSettings"))
					{
						// end of EthernetSettings tag
						break;
					}
				}
			}
		} // end ReadXml

		public void WriteXml (XmlWriter writer)
		{
			// Enabled is written as lowercase true or false, which ReadXml reads back correctly.
			if (Enabled)
			{
				writer.WriteElementString ("Enabled", "true");
			}
			else
			{
				writer.WriteElementString ("Enabled", "false");
			}

			writer.WriteStartElement ("IPConfiguration");
			// Writes through the getters, so when inheriting, the solution's configuration, mask,
			// gateway and DNS are saved; an unrecognised configuration value writes an empty
			// IPConfiguration element.
			switch (IPConfiguration)
			{
				case IPConfiguration.DHCP:
					writer.WriteElementString ("DHCP", "");
					break;
				case IPConfiguration.FixedIP:
					writer.WriteStartElement ("FixedIP");
					writer.WriteElementString ("Address", IPAddress);
					writer.WriteElementString ("NetMask", SubnetMask);
					writer.WriteElementString ("Gateway", DefaultGateway);
					writer.WriteElementString ("DNS", DNS);
					writer.WriteEndElement ();
					break;
			}
			writer.WriteEndElement ();
		} // end WriteXml

		public object Parent
		{
			get
			{
				return parent;
			}
			set
			{
				parent = value;
			}
		}

		private bool InheritFromSolution
		{
			get
			{
				// False when there is no parent or it is not a ControlPanelSettings, so such
				// instances use only local values.
				if (parent == null)
				{
					return false;
				}

				ControlPanelSettings x = parent as ControlPanelSettings;
				if (x == null)
				{
					return false;
				}
				return x.InheritFromSolution;
			}
		}

		private bool ReadElement(XmlReader reader)
		{
			// Moves the reader one step into a non-empty element so the caller can read its text
			// from reader.Value; returns false for an empty element or at end of input.
			if (!reader.IsEmptyElement)
			{
				if (reader.Read())
				{
					return true;
				}
			}
			return false;
		}
	}
}
