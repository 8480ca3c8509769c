/*
 * Converts the editor's data model into the config structure that is written out as binary, and
 * defines the objects that structure is built from. The DataModelReader part copies control panel,
 * Wi-Fi and Ethernet settings into configData.configRoot, turns each data model extender into a
 * ConfigExtender with its ports, and maps enum values, throwing ConfigBinaryWriterException on any
 * value it has no case for. CFobject gives every element do-nothing virtual properties and an
 * Accept hook, and subclasses override only what they store. Actions, ActionLists, bitmaps and
 * devices pass themselves to a Visitor through Accept. ActionList and ConfigBitmap keep
 * alreadySized/alreadyStored flags so that a shared object can be skipped on later visits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Zentevik.Pronto.Editor.CFInterfaces;
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor.BinaryTranslate
{
    public partial class ConfigBinaryWriter
    {
		public partial class ConfigData
		{
          
			private partial class DataModelReader
			{
				#region ConvertDataModelSerialSpeed 
				/// <summary>
				/// Maps each listed baud rate one-to-one onto the config enum. Any other value,
				/// such as an integer cast to Rs232BaudRate that matches no case, falls to the
				/// default and throws with the value and the calling function in the message.
				/// </summary>
				private ConfigSerialAction.CF_SerialSpeed ConvertDataModelSerialSpeed(Rs232BaudRate speed)
				{
					switch (speed)
					{
						case Rs232BaudRate.BaudRate2400:
							return ConfigSerialAction.CF_SerialSpeed.SERIAL_SPEED_2400BPS;

						case Rs232BaudRate.BaudRate4800:
							return ConfigSerialAction.CF_SerialSpeed.SERIAL_SPEED_4800BPS;

						case Rs232BaudRate.BaudRate9600:
							return ConfigSerialAction.CF_SerialSpeed.SERIAL_SPEED_9600BPS;

						case Rs232BaudRate.BaudRate14400:
							return ConfigSerialAction.CF_SerialSpeed.SERIAL_SPEED_14400BPS;

						case Rs232BaudRate.BaudRate19200:
							return ConfigSerialAction.CF_SerialSpeed.SERIAL_SPEED_19200BPS;

						case Rs232BaudRate.BaudRate28800:
							return ConfigSerialAction.CF_SerialSpeed.SERIAL_SPEED_28800BPS;

						case Rs232BaudRate.BaudRate31250:
							return ConfigSerialAction.CF_SerialSpeed.SERIAL_SPEED_31250BPS;

						case Rs232BaudRate.BaudRate38400:
							return ConfigSerialAction.CF_SerialSpeed.SERIAL_SPEED_38400BPS;

						case Rs232BaudRate.BaudRate57600:
							return ConfigSerialAction.CF_SerialSpeed.SERIAL_SPEED_57600BPS;

						case Rs232BaudRate.BaudRate115200:
							return ConfigSerialAction.CF_SerialSpeed.SERIAL_SPEED_115200BPS;

						default:
							throw new ConfigBinaryWriterException("Unsupported speed '{0}' in {1}", speed, DebugSupport.Trace.Function(this));
					}
				}

				#endregion



				#region ConvertDataModelSerialDataLength
				/// <summary>
				/// Maps the four data-bit settings (5 to 8) one-to-one, and throws for any other
				/// value in the same way as the speed conversion.
				/// </summary>
				private ConfigSerialAction.CF_SerialDatabits ConvertDataModelSerialDataLength(Rs232Databits dataLength)
				{
					switch (dataLength)
					{
						case Rs232Databits.Databit5:
							return ConfigSerialAction.CF_SerialDatabits.SERIAL_DATABITS_5;

						case Rs232Databits.Databit6:
							return ConfigSerialAction.CF_SerialDatabits.SERIAL_DATABITS_6;

						case Rs232Databits.Databit7:
							return ConfigSerialAction.CF_SerialDatabits.SERIAL_DATABITS_7;

						case Rs232Databits.Databit8:
							return ConfigSerialAction.CF_SerialDatabits.SERIAL_DATABITS_8;

						default:
							throw new ConfigBinaryWriterException("Unsupported data length '{0}' in {1}", dataLength, DebugSupport.Trace.Function(this));
					}
				}
				#endregion

				#region FillRoot

				/// <summary>
				/// Fills the root header and the device settings block from the data model's system
				/// activity. Any exception inside is rethrown as ConfigBinaryWriterException, which
				/// carries only the original message and this function's name.
				/// </summary>
				private void FillRoot()
				{
					try
					{
						// These header values are constants, written the same way on every run no
						// matter what the data model holds.
						configData.configRoot.RootType = 2;
						configData.configRoot.CFtype = 0x97;//151
						configData.configRoot.VersionMajor = 3;
						configData.configRoot.VersionMinor = 1;

						ICfSystemActivity systemActivity = dataManager.GetSystemActivity();
						ICfControlPanelSettings controlPanelSettings;
						systemActivity.GetControlPanelSettings(out controlPanelSettings);

						var cfsettings = configData.configRoot.CFsettings;

						configData.configRoot.CFsettings.ProjectName = controlPanelSettings.ProjectName;
						configData.configRoot.CFsettings.TimeFormat = controlPanelSettings.TimeFormat;
						configData.configRoot.CFsettings.TimeZone = controlPanelSettings.TimeZone;
						configData.configRoot.CFsettings.DayLightSaving = controlPanelSettings.DayLightSaving;
						configData.configRoot.CFsettings.Animationmode = controlPanelSettings.AnimationMode;
						configData.configRoot.CFsettings.GeneralVolume = controlPanelSettings.GeneralVolume;
						configData.configRoot.CFsettings.KeyVolume = controlPanelSettings.ButtonVolume;
						configData.configRoot.CFsettings.Language = controlPanelSettings.Language;
						configData.configRoot.CFsettings.CursorKeyBehaviour = controlPanelSettings.CursorKeyBehaviour;
						configData.configRoot.CFsettings.FirmKeyBehaviour = controlPanelSettings.FirmKeyBehaviour;
						configData.configRoot.CFsettings.KeyBackLightTimeOut = controlPanelSettings.KeyBacklightTimeout;
						configData.configRoot.CFsettings.LCDBackLightBrightness = controlPanelSettings.LCDBrightness;
						configData.configRoot.CFsettings.KeyBackLightBrightness = controlPanelSettings.LCDBrightness;
						configData.configRoot.CFsettings.LCDTimeOut = controlPanelSettings.LCDTimeout;
						configData.configRoot.CFsettings.PickUpSensor = controlPanelSettings.PickupSensorState;
						// The cast to ushort does not clamp. A coordinate outside 0..65535 wraps
						// (for example -1 becomes 65535), or throws under checked arithmetic.
						configData.configRoot.CFsettings.BottomPosition.x = (ushort)controlPanelSettings.ScrollAreaBottom.X;
						configData.configRoot.CFsettings.BottomPosition.y = (ushort)controlPanelSettings.ScrollAreaBottom.Y;
						configData.configRoot.CFsettings.TopPosition.x = (ushort)controlPanelSettings.ScrollAreaTop.X;
						configData.configRoot.CFsettings.TopPosition.y = (ushort)controlPanelSettings.ScrollAreaTop.Y;


						ICfWifiSettings wifiSettings;
						controlPanelSettings.GetWifiSettings(out wifiSettings);

						configData.configRoot.CFsettings.Channel = (uint)wifiSettings.Channel;
						configData.configRoot.CFsettings.WiFiModes = wifiSettings.Mode;
						configData.configRoot.CFsettings.SSID = wifiSettings.SSID;
						// Only one of the two key fields is assigned. A hex key goes to PassKey;
						// every other key type goes to PassPhrase.
						if (wifiSettings.EncryptionKeyType == WifiEncryptionKeyType.HexKey)
						{
							configData.configRoot.CFsettings.PassKey = wifiSettings.EncryptionKey;
						}
						else
						{
							configData.configRoot.CFsettings.PassPhrase = wifiSettings.EncryptionKey;
						}
						configData.configRoot.CFsettings.EncryptionMode = wifiSettings.Encryption;

						configData.configRoot.CFsettings.WiFiIPConfigurationType = wifiSettings.IPConfiguration;
						configData.configRoot.CFsettings.FixedIP = wifiSettings.IPAddress;
						configData.configRoot.CFsettings.GateWay = wifiSettings.DefaultGateway;
						configData.configRoot.CFsettings.NetMask = wifiSettings.SubnetMask;


						// The timeout is converted to seconds, for example FifteenMinutes gives 60
						// * 15 = 900 and TwelveHours gives 43200. A Timeout value with no case
						// leaves 0, and disabled Wi-Fi also writes 0.
						if (wifiSettings.Enabled)
						{
							uint wifiTimeout = 0;
							switch (wifiSettings.Timeout)
							{
								case WifiTimeout.FifteenMinutes:
									wifiTimeout = 60 * 15;
									break;
								case WifiTimeout.ThirtyMinutes:
									wifiTimeout = 60 * 30;
									break;
								case WifiTimeout.OneHour:
									wifiTimeout = 60 * 60;
									break;
								case WifiTimeout.TwoHours:
									wifiTimeout = 60 * 120;
									break;
								case WifiTimeout.FourHours:
									wifiTimeout = 60 * 240;
									break;
								case WifiTimeout.EightHours:
									wifiTimeout = 60 * 480;
									break;
								case WifiTimeout.TwelveHours:
									wifiTimeout = 60 * 60 * 12;
									break;
								case WifiTimeout.TwentyFourHours:
									wifiTimeout = 60 * 60 * 24;
									break;
							}
							configData.configRoot.CFsettings.WiFiTimeOut = wifiTimeout; // in seconds
						}
						else
						{
							configData.configRoot.CFsettings.WiFiTimeOut = 0;
						}
						configData.configRoot.CFsettings.FixedIPDNS = wifiSettings.DNS;

						ICfEthernetSettings ethernetSettings;
						controlPanelSettings.GetEthernetSettings(out ethernetSettings);
						configData.configRoot.CFsettings.ethernetSettings.EthernetEnabled = ethernetSettings.Enabled;
						// This runs after the Wi-Fi block, so enabled Ethernet always overrides
						// the timeout just computed and sets it to 0. Moving this above the Wi-Fi
						// block would let the Wi-Fi value win.
						if (ethernetSettings.Enabled)
						{
							configData.configRoot.CFsettings.WiFiTimeOut = 0;
						}
						configData.configRoot.CFsettings.ethernetSettings.InterfaceIndex = 0;
						configData.configRoot.CFsettings.ethernetSettings.ipConfig.IPConfigurationType = ethernetSettings.IPConfiguration;
						configData.configRoot.CFsettings.ethernetSettings.ipConfig.FixedIP = ethernetSettings.IPAddress;
						configData.configRoot.CFsettings.ethernetSettings.ipConfig.NetMask = ethernetSettings.SubnetMask;
						configData.configRoot.CFsettings.ethernetSettings.ipConfig.GateWay = ethernetSettings.DefaultGateway;
						configData.configRoot.CFsettings.ethernetSettings.ipConfig.FixedIPDNS = ethernetSettings.DNS;

						// Only bit 0 of the tuning bitmask is set, and only when Wi-Fi is enabled.
						// The roaming channel list comes from the separate WifiBitmask setting.
						configData.configRoot.CFsettings.wifiTuning.wifiBitmask = (byte)(wifiSettings.Enabled ? 0x01 : 0x00);
						configData.configRoot.CFsettings.wifiTuning.roamingMode = wifiSettings.RoamingMode;
						configData.configRoot.CFsettings.wifiTuning.roamingChannelSelectionMode = wifiSettings.ChannelSelectionMode;
						configData.configRoot.CFsettings.wifiTuning.roamingChannels = wifiSettings.WifiBitmask;
						configData.configRoot.CFsettings.wifiTuning.rescanInterval = wifiSettings.RescanInterval;

						configData.configRoot.CFsettings.DimBehaviour = controlPanelSettings.LCDAutoDim;
					}
					catch (Exception ex)
					{
						throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, DebugSupport.Trace.Function(this));
					}

				}
				#endregion


				#region CreateExtenders
				/// <summary>
				/// Builds one ConfigExtender for each data model extender. It sets the
				/// hasAdvancedExtenders/hasBasicExtenders flags as it goes, and fails the whole
				/// pass on a repeated id, on an extender with no ports, or on an unknown port type.
				/// </summary>
				internal void CreateExtenders()
				{
					try
					{
						Collection<ICfActivity> activities;
                        dataManager.GetActivities(out activities);


						Collection<ICfExtender> extenders;
						dataManager.GetExtenders(out extenders);
						foreach (ICfExtender extender in extenders)
						{
							bool addIfNotPresent = true;
							bool doubleReferenceFound;
							// With addIfNotPresent true, the lookup creates the entry when it is
							// missing. If it reports a second reference, this extender id was
							// already filled, so the pass stops rather than overwrite it.
							ConfigExtender kpExtender = configData.GetExtender((int)extender.Id, addIfNotPresent, out doubleReferenceFound);
							if (doubleReferenceFound)
							{
								throw new ConfigBinaryWriterException("Extender {0} is initialized again", extender.Id);
							}
							// The identifier is written as uppercase hex with no prefix or
							// padding, for example 255 becomes "FF".
							kpExtender.ExtenderIdentifierString = string.Format("{0:X}", (int)extender.ExtenderId);

							kpExtender.LabelId = configData.FindOrCreateLabel(extender.Name);

							// Basic is the starting value and is replaced only for the Advanced
							// model, so any other model counts as basic.
							kpExtender.ExtenderType = enumExtenderType.EXTENDER_TYPE_BASIC;
							if (extender.Model == ExtenderModel.Advanced)
							{
								kpExtender.ExtenderType = enumExtenderType.EXTENDER_TYPE_ADVANCED;
								hasAdvancedExtenders = true;
							}
							else
							{
								hasBasicExtenders = true;
							}

							// The address is cleared first, so a ConfigExtender reused from the
							// lookup carries no IP unless this extender uses a fixed one.
							kpExtender.IPaddress = null;
							if (extender.UsesFixedIpAddress)
							{
								kpExtender.IPaddress = extender.IpAddress;
							}

							Collection<ExtenderPort> ports = extender.GetPorts();
							if (ports.Count == 0)
							{
								throw new ConfigBinaryWriterException("Extender {0} has zero ports", extender.Id);
							}
							foreach (ExtenderPort port in ports)
							{
								// Ports are appended in the order GetPorts returns them, and each
								// one keeps its own port number.
								var configPort = kpExtender.AddPort();
								configPort.PortNumber = (int)port.Number;
								configPort.PortType = ConverDataModelPortType(port.Type);
							}
						}
					}
					catch (Exception ex)
					{
						throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, DebugSupport.Trace.Function(this));
					}
				}

				/// <summary>
				/// Maps the five data model port types onto config port types. Any other value
				/// throws.
				/// </summary>
				private enumPortType ConverDataModelPortType(PortType portType)
				{
					switch (portType)
					{
						case PortType.IR:
							return enumPortType.PORT_TYPE_IRPORT;

						case PortType.Relay:
							return enumPortType.PORT_TYPE_RELAY;

						case PortType.PowerSense:
							return enumPortType.PORT_TYPE_POWERSENSE;

						case PortType.Serial:
							return enumPortType.PORT_TYPE_SERIAL;

						case PortType.Ethernet:
							return enumPortType.PORT_TYPE_ETHERNET;

						default:
							throw new ConfigBinaryWriterException("unsupported extender port type {0}", portType);
					}
				}
				#endregion
			}
            #region CFObject base class
            // implements a element of the config structure
            public class CFobject
			{
				/// <summary>
				/// Shared owner of the fonts, labels and other tables that the subclasses look up
				/// or add to.
				/// </summary>
				protected ConfigData configData;

				/// <summary>
				/// Type code that subclasses set in their constructor or in Clone. It stays 0
				/// otherwise.
				/// </summary>
				public int CFtype;
				public int Offset;

				public int XmlID;
				/// <summary>
				/// Set to true only by the Clone methods, on the copy they return.
				/// </summary>
				public bool IsCloned;

				public CFobject(ConfigData configData)
				{
					this.configData = configData;
				}

				/// <summary>
				/// Each virtual property in this class returns a fixed default and ignores writes.
				/// Only subclasses that store the value (see RealItem, ConfigDevice) override both
				/// accessors, so on a plain CFobject a value that is set is silently dropped.
				/// </summary>
				public virtual int LabelId
				{
					get { return -1; }
					set { }
				}

				public virtual ConfigHorizontalTextalignment HorizantalTextAlignment
				{
					get { return ConfigHorizontalTextalignment.CF_TEXTALIGNMENT_CENTER; }
					set { }
				}

				public virtual ConfigVerticalTextalignment VerticalTextAlignment
				{
					get { return ConfigVerticalTextalignment.CF_TEXTALIGNMENT_CENTER; }
					set { }
				}


				public virtual bool Bold 
				{
					 get { return false; }
					 set { }
				}

				public virtual bool Italic 
				{
					 get { return false; }
					 set { }
				}

				public virtual CF_Position Position
				{
					// A new default CF_Position is built on every read, so changing the returned
					// value does not change this object.
					get { return new CF_Position(); }
					set { }
				}

				public virtual CF_Dimension Dimensions
				{
					get { return new CF_Dimension(); }
					set { }
				}

				public virtual ConfigData.CFfont GetFontObject()
				{
					return null;
				}

				public virtual void SetFontObject(string fontName, int fontSize, string fontFilePath, string fontFilename)
				{
				}

				public virtual int TextColor
				{
					get { return 0; }
					set { }
				}

				public virtual int TextColorPressed
				{
					get { return 0; }
					set { }
				}

				public virtual int BGColor
				{
					get { return 0; }
					set { }
				}

				public virtual int BGColorPressed
				{
					get { return 0; }
					set { }
				}

				public virtual int BitmapId
				{
					get { return -1; }
					set { }
				}

				public virtual int BitmapNormalId
				{
					get { return -1; }
					set { }
				}

				public virtual int BitmapPressedId
				{
					get { return -1; }
					set { }
				}

				public virtual bool IsTransparent
				{
					get { return false; }
					set { }
				}

                public virtual enumDataGID GID
                {
                    get { return enumDataGID.GID_NONE; }
                    set { }
                }

                public virtual int StatusSubtype
                {
                    get { return 0; }
                    set {  }
                }

                public virtual List<int> BitmapIds
                {
                    get {  return null;  }
                    set {  }
                }

                public virtual int ExtenderId
                {
                    get { return -1; }
                    set { }
                }

                public virtual int PortNumberId
                {
                    get { return -1; }
                    set { }
                }

				/// <summary>
				/// The default dispatch goes to the general Visit overload. Subclasses with their
				/// own visitor method override this to call it.
				/// </summary>
				public virtual void Accept(Visitor visitor)
				{
					visitor.Visit(this);
				}

			}
			#endregion 




			#region Item base class
			/// <summary>
			/// Base for items that carry an optional GID. Its Accept is empty, so visiting an Item,
			/// or a RealItem, does nothing.
			/// </summary>
			public class Item : CFobject
			{
                public Item(ConfigData configData) : base(configData) {}
			
				private enumDataGID gid;
				public bool HasGID;

				public bool Hidden;
				public bool ReadOnly;

				/// <summary>
				/// Writing GID also sets HasGID, so writing GID_NONE still marks the item as having
				/// a GID. Until the first write, HasGID is false and the getter returns the enum's
				/// zero value.
				/// </summary>
				public override enumDataGID GID
				{
					get { return gid; }
					set 
					{ 
						gid = value;
						HasGID = true;
					}
				}

				public override void Accept(Visitor visitor) {}

			
			}
			#endregion


			#region RealItem
			public class RealItem : Item
			{
				public RealItem(ConfigData configData) : base(configData)
				{
					// A label id of -1 matches the base class value for "no label" until LabelId
					// is assigned.
					labelId = -1;
				}

				public override void Accept(Visitor visitor) {}

				#region Label id
				public int labelId;
				public override int LabelId
				{
					get { return labelId; }
					set { labelId = value; }
				}
				#endregion

				#region TextAlignment

				private ConfigHorizontalTextalignment horizontalTextAlignment;
				public override ConfigHorizontalTextalignment HorizantalTextAlignment
				{
					get { return horizontalTextAlignment; }
					set { horizontalTextAlignment = value; }
				}

				private ConfigVerticalTextalignment verticalTextAlignment;
				public override ConfigVerticalTextalignment VerticalTextAlignment
				{
					get { return verticalTextAlignment; }
					set { verticalTextAlignment = value; }
				}

				#endregion


				#region Bold
				public bool bold;

				public override bool Bold
				{
					get { return bold; }
					set { bold = value; }
				}

				#endregion

				#region Italic
				public bool italic;

				public override bool Italic
				{
					get { return italic; }
					set { italic = value; }
				}

				#endregion

				#region Position

				private CF_Position position;
				public override CF_Position Position
				{
					get { return position; }
					set { position = value; }
				}

				#endregion

				#region Dimensions

				private CF_Dimension dimensions;
				public override CF_Dimension Dimensions
				{
					get { return dimensions; }
					set { dimensions = value; }
				}

				#endregion

				#region GetFontObject

				/// <summary>
				/// Looks up the font by the index stored by SetFontObject. If SetFontObject was
				/// never called, fontId is still 0 and font 0 is returned.
				/// </summary>
				public override ConfigData.CFfont GetFontObject()
				{
					return configData.GetFont(fontId);
				}

				#endregion

				#region GetFontIndex

				private int fontId;
				/// <summary>
				/// Only the index is kept. FindOrCreateFont returns an existing entry for matching
				/// parameters or adds one, so several items can share one font.
				/// </summary>
				public override void SetFontObject(string fontName, int fontSize, string fontFilePath, string fontFilename)
				{
					fontId = configData.FindOrCreateFont(fontName, fontSize, fontFilePath, fontFilename);
				}

				#endregion

				private int textColor;
				public override int TextColor
				{
					get { return textColor; }
					set { textColor = value; }
				}

				private int textColorPressed;
				public override int TextColorPressed
				{
					get { return textColorPressed; }
					set { textColorPressed = value; }
				}

				private int bgColor;
				public override int BGColor
				{
					get { return bgColor; }
					set { bgColor = value; }
				}

				private int bgColorPressed;
				public override int BGColorPressed
				{
					get { return bgColorPressed; }
					set { bgColorPressed = value; }
				}



			}
			#endregion RealItem



			#region Action base class
			/// <summary>
			/// Every concrete action must supply Clone, which ActionList.Clone relies on to copy
			/// its actions deeply.
			/// </summary>
			public abstract class Action : CFobject
			{
				public Action(ConfigData configData) : base(configData)
				{
				}

				public abstract Action Clone();
			}
			#endregion Action base class

			#region ActionList

			public class ActionList : CFobject
			{
				/// <summary>
				/// Skip flags read by Accept, one for the sizing visitor and one for any other
				/// visitor. Accept only reads them and never sets them.
				/// </summary>
				public bool alreadySized;
				public bool alreadyStored;

				public List<Action> Actions;

				/// <summary>
				/// Parent names are left unset by the constructor and are not copied by Clone.
				/// </summary>
				public string ParentActivityName;
				public string ParentPageName;
				public string ParentButtonLabel;
				public string ParentKeyDescriptor;

				public ActionList(ConfigData configData) : base(configData)
				{
					Actions = new List<Action>();
					// Type code fixed for every action list, clones included, because Clone goes
					// through this constructor.
					CFtype = 105;
				}



				/// <summary>
				/// Copies the list with each action cloned through its own Clone and marks the copy
				/// as cloned. The copy starts with false skip flags, no parent names and XmlID 0,
				/// because only the actions are carried over.
				/// </summary>
				public ActionList Clone()
				{
					try
					{
						ActionList result = new ActionList(configData);
						foreach (Action action in Actions)
						{
							result.Actions.Add(action.Clone());
						}
						result.IsCloned = true;
						return result;
					}
					catch (Exception ex)
					{
						throw new ConfigBinaryWriterException("{0}\nException in {1}()", ex.Message, DebugSupport.Trace.Function(this));
					}

				}


				public override void Accept(Visitor visitor)
				{
					try
					{
						// The exact runtime type is compared, so a subclass of SizeVisitor takes
						// the stored branch. Each action is visited before VisitActionList, so the
						// visitor sees every child before the list that holds it.
						if (visitor.GetType() == typeof(SizeVisitor))
						{
							if (alreadySized == false)
							{
								foreach (Action action in Actions)
								{
									action.Accept(visitor);
								}
								visitor.VisitActionList(this);
							}
						}
						else
						{
							if (alreadyStored == false)
							{
								foreach (Action action in Actions)
								{
									action.Accept(visitor);
								}
								visitor.VisitActionList(this);
							}
						}
					}
					catch (Exception ex)
					{
						throw new ConfigBinaryWriterException("{0}\nException in {1}(), xmID = {2}", ex.Message, DebugSupport.Trace.Function(this),
							this.XmlID);
					}
				}

				/// <summary>
				/// Returns the action count, or 0 when Actions has been set to null.
				/// </summary>
				public int Length
				{
					get
					{
						if (Actions != null)
						{
							return Actions.Count;
						}
						else
						{
							return 0;
						}
					}
				}

				public void AddAction(Action action)
				{
					try
					{
						// The null check throws inside the try, so the catch below wraps it again
						// and the message ends up as "adding null action" followed by the function
						// name.
						if (action == null)
						{
							throw new ConfigBinaryWriterException("adding null action");
						}
						Actions.Add(action);
					}
					catch (Exception ex)
					{
						throw new ConfigBinaryWriterException("{0}\nException in {1}()", ex.Message, DebugSupport.Trace.Function(this));
					}

				}

			}
			#endregion


			#region ConfigActivityJump

			public class ConfigActivityJump : Action
			{
				/// <summary>
				/// -1 until assigned. The constructor leaves CFtype at 0, while Clone sets the type
				/// code on the copy.
				/// </summary>
				public int ModuleRef;

				public ConfigActivityJump(ConfigData configData) : base(configData)
				{
					ModuleRef = -1;
				}

				public override Action Clone()
				{
					return new ConfigActivityJump(configData)
					{
						CFtype = 0x134,
						ModuleRef = ModuleRef,
						IsCloned = true
					};
				}

				public override void Accept(Visitor visitor)
				{
					try
					{
						visitor.VisitActivityJump(this);
					}
					catch (Exception ex)
					{
						throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, DebugSupport.Trace.Function(this));
					}
				}
			}
			#endregion

			#region ConfigBitmap
			public class ConfigBitmap : CFobject
			{
				/// <summary>
				/// Same skip flags as ActionList, kept on the bitmap.
				/// </summary>
				public bool alreadySized;
				public bool alreadyStored;

				/// <summary>
				/// Holds the same ConfigData reference the base constructor stores in configData.
				/// </summary>
				public ConfigData configdata;

				public ConfigBitmap(ConfigData configData)
					: base(configData)
				{
					CFtype = 202;
					this.configdata = configData;
					// TransparencyColor starts at -1 and alpha-blended transparency starts off.
					TransparencyColor = -1;
					transparencyAlphaMask = false;
				}

				private bool transparencyAlphaMask;
				public bool AlphaBlendedTransparency
				{
					get { return transparencyAlphaMask; }
					set { transparencyAlphaMask = value; }
				}

				public int TransparencyColor;

				public string DataFilename;
				private byte[] data;
				public string inputFileExtension;
				public byte [] inputdata;
				/// <summary>
				/// Once set, later Accept calls skip loading, conversion and the progress update,
				/// but they still call VisitConfigBitmap.
				/// </summary>
				private bool isOptimised;

                public byte[] Data
                {
                    get { return data; }
                    set { data = value; }
                }

              
                public override void Accept(Visitor visitor)
				{
					try
					{
                        if (isOptimised == false)
                        {
                            // The raw bytes are read from DataFilename only when none were
                            // supplied and the file exists. The extension is taken after the last
                            // dot, so a name with no dot gives the whole name.
                            if (inputdata == null && DataFilename != null && System.IO.File.Exists(DataFilename))
                            {
								inputdata = System.IO.File.ReadAllBytes(DataFilename);

								int dotIdx = DataFilename.LastIndexOf('.');
								inputFileExtension = DataFilename.Substring(dotIdx + 1);
							}

							if (data == null)
							{
								if (inputdata != null)
								{
									// The input array is pinned while its address is passed to the
									// image converter, so the collector cannot move it during the
									// call, and it is freed right after. The converter is passed
									// the inverse of AlphaBlendedTransparency.
									var pinnedArray = System.Runtime.InteropServices.GCHandle.Alloc(inputdata, System.Runtime.InteropServices.GCHandleType.Pinned);
									var bufferPointer = pinnedArray.AddrOfPinnedObject();
									data = CFGenerator.OptimiseImage.ConvertImage(bufferPointer, inputdata.Length, inputFileExtension, !AlphaBlendedTransparency);
									pinnedArray.Free();
									isOptimised = true;
								}
								else
								{
									// With no data and no input bytes an error is reported and
									// isOptimised stays false. The next Accept tries again, and
									// VisitConfigBitmap is still called below.
									ShowError("No bitmap for {0}", DataFilename);
								}
							}
							else
							{
								// Data assigned beforehand is taken as already converted and is
								// used without conversion.
								isOptimised = true;
							}

                            // moved here to avoid doing this twice for every bitmap and also updating progress bitmap count
                            if (isOptimised)
                            {
                                visitor.Writer.CurrentBitmapCount++;
                                // Bitmap progress fills 90 points above the data-read percentage.
                                // For example, with a read percentage of 5 and 3 of 10 bitmaps
                                // done, it is 5 + (int)(90 * 3 / 10) = 32.
                                int progress = dataManagerReadProgressPercentage + (int)(90.0F * (visitor.Writer.CurrentBitmapCount) / (visitor.Writer.TotalBitmapCount));
                                SetProgress(progress);
                            }
                        }
					
						visitor.VisitConfigBitmap(this);
					}
					catch (Exception ex)
					{
						throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, DebugSupport.Trace.Function(this));
					}
				}


				/// <summary>
				/// Rescales inputdata when both sizes are non-zero and differ from the image, and
				/// saves the result in the image's original format. Resize changes only the input
				/// bytes, so it has no effect on a bitmap whose Data was already converted or
				/// supplied.
				/// </summary>
				public void Resize(int resizeWidth, int resizeHeight)
				{
					try
					{
						// GetHashCode on a byte array is the default object hash, which depends on
						// the array instance and not its contents. A null inputdata throws here
						// and is rethrown wrapped.
						HashCodeBeforeResize = this.inputdata.GetHashCode();
						if ((resizeWidth != 0) && (resizeHeight != 0))
						{
							using (System.IO.MemoryStream imageStream = new System.IO.MemoryStream((byte[]) this.inputdata))
							{
								Image image = Image.FromStream(imageStream);

								int currentWidth = image.Width;
								int currentHeight = image.Height;

								if ((currentWidth != resizeWidth) || (currentHeight != resizeHeight))
								{
									ShowInfo("{2}: resizewidth = {0}, resizeheigth = {1}, hash = {3}", resizeWidth, resizeHeight, this.DataFilename, this.inputdata.GetHashCode());

									System.Drawing.Imaging.ImageFormat imageFormat = image.RawFormat;
									Image.GetThumbnailImageAbort callback = new Image.GetThumbnailImageAbort(ThumbnailCallback);
									// The abort callback always returns false. The thumbnail
									// replaces image, which is then saved back into inputdata.
									image = image.GetThumbnailImage(resizeWidth, resizeHeight, callback, IntPtr.Zero);

									using (var memoryStream = new System.IO.MemoryStream())
									{
										image.Save(memoryStream, imageFormat);
										// ToArray copies only the bytes of the saved image.
										this.inputdata = memoryStream.ToArray();
									}
								}
								// The requested size is recorded whenever both sizes are non-zero,
								// even when the image already had that size and nothing was
								// rescaled.
								ResizeWidth = resizeWidth;
								ResizeHeight = resizeHeight;
							}
						}
					}
					catch (Exception ex)
					{
						throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, DebugSupport.Trace.Function(this));
					}
				}

				public int ResizeWidth;
				public int ResizeHeight;
				public int HashCodeBeforeResize;

				public bool ThumbnailCallback()
				{
					return false;
				}
			}
			#endregion

			#region ConfigButtonAlias
			/// <summary>
			/// Both references start at -1 until assigned. Clone copies them and sets the type code
			/// on the copy.
			/// </summary>
			public class ConfigButtonAlias : Action
			{
				public int ActivityRef;
				public int ButtonRef;

				public ConfigButtonAlias(ConfigData configData) : base(configData) 
				{
					ActivityRef = -1;
					ButtonRef = -1;
				}

				public override Action Clone()
				{
					try
					{
						return new ConfigButtonAlias(configData)
						{
							CFtype = 0x12E,
							ActivityRef = ActivityRef,
							ButtonRef = ButtonRef,
							IsCloned = true
						};
					}
					catch (Exception ex)
					{
						throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, DebugSupport.Trace.Function(this));
					}
				}

				public override void Accept(Visitor visitor)
				{
					try
					{
						visitor.VisitButtonAlias(this);
					}
					catch (Exception ex)
					{
						throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, DebugSupport.Trace.Function(this));
					}

				}
			}
			#endregion

			#region ConfigDelay action
			public class ConfigDelay : Action
			{
				/// <summary>
				/// Delay is unsigned 32-bit and is copied as is by Clone, which also sets the type
				/// code.
				/// </summary>
				public UInt32 Delay;

                public ConfigDelay(ConfigData configData) : base(configData)
                {
                }

				public override Action Clone()
				{
					return new ConfigDelay(configData)
					{
						CFtype = 0x132,
						Delay = Delay,
						IsCloned = true
					};
				}

				public override void Accept(Visitor visitor)
				{
					try
					{
						visitor.VisitDelay(this);
					}
					catch (Exception ex)
					{
						throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, DebugSupport.Trace.Function(this));
					}
				}
			}
			#endregion ConfigDelay action

			#region ConfigDevice
			public partial class ConfigDevice : CFobject
			{
				private int nameId;


				private int extenderId;

				public int PortNumber;

				#region ConfigDevice constructor

				/// <summary>
				/// The id and offset lists start empty rather than null, so callers can add to them
				/// without a null check, and both ids start at -1.
				/// </summary>
				public ConfigDevice(ConfigData configData)
					: base(configData)
				{
					nameId = -1;
					extenderId = -1;
					IRcodeIDs = new List<int>();
					IRcodeOffsets = new List<int>();
					SerialFunctionIDs = new List<int>();
					SerialFunctionOffsets = new List<int>();
				}
				#endregion constructor



				#region Extender id
				/// <summary>
				/// Unlike the base class property, this one stores the value, so an extender
				/// assigned to a device is kept and read back.
				/// </summary>
				public override int ExtenderId
				{
					get
					{
						return extenderId;
					}
					set
					{
						extenderId = value;
					}
				}
				#endregion

				public List<int> IRcodeIDs;
				public List<int> IRcodeOffsets;
				public List<int> SerialFunctionIDs;
				public List<int> SerialFunctionOffsets;



			}
			#endregion

		}


    }
}
