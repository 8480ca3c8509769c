/*
 * Reads an XML configuration file into the data manager's object model: bitmaps, strings and
 * extenders first, then the system, home and other modules with their keys, pages, items and
 * action lists. Load first caches every MODULE, PAGE, ITEM, KEY, ACTION and ACTIONLIST node in
 * hash tables keyed by its numeric id attribute, and the readers then follow id references through
 * those tables instead of querying the document again. Modules and pages form chains through their
 * Next references, which are walked until an id of 0 or an unknown id. The system module is read
 * first because its activity, its node and its firm keys are shared state that later modules
 * consult when they read their own firm keys and system-object buttons. Text values pass through
 * ConvertSpecialCharacters, which turns \x escapes into characters using a range and offset read
 * from the registry, and an exception in any read step makes Load return false.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;

using Microsoft.Win32;

using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor.XmlParser
{
	/// <summary>
	/// One instance carries the state of a single Load: the id caches, the alias-loop lists and the
	/// system-module objects are fields, so the private readers rely on being called from Load
	/// after the caches are filled and in its order.
	/// </summary>
	public class XmlParserV4 : XmlParser
	{
		private enum ModuleType
		{
			System = 0,
			Home = 1,
			Normal = 2,
			Escient = 3,
			Lutron = 4,
			IMerge = 5,
			WMCEPC = 6
		}

		private enum ElementType
		{
			Button = 0,
			Key = 1
		}

		/// <summary>
		/// Ids of buttons on the current button-alias chain; the button being read is on it, and
		/// ReadButtonLinkAction refuses to follow an id already present, which cuts alias cycles.
		/// </summary>
		private Collection<uint> buttonLinkList;
		/// <summary>
		/// Keys on the current key-alias chain, each stored as module id * 100 + key id (module 5
		/// and key 23 give 523); ReadKeyLinkAction refuses a value already present.
		/// </summary>
		private Collection<uint> keyLinkList;
		/// <summary>
		/// String id to text that has already gone through ConvertSpecialCharacters; filled by
		/// ReadStrings and read by GetStringFromIdNode, so names resolve only after ReadStrings has
		/// run.
		/// </summary>
		private Hashtable stringsHash;
		/// <summary>
		/// This and the next five tables map ids to cached XmlNodes, filled by CacheNodesIntoHash
		/// in Load; a lookup of an unknown id returns null, which the readers treat as a missing
		/// reference.
		/// </summary>
		private Hashtable deviceNodesHash;
		private Hashtable keyNodesHash;
		private Hashtable pageNodesHash;
		private Hashtable itemNodesHash;
		private Hashtable actionlistNodesHash;
		private Hashtable actionNodesHash;
		/// <summary>
		/// Maps each activity to the IR device built from its Brand, Device and Model fields in
		/// ReadDevice; BASICIRCODE actions find their device here, and an activity without a Brand
		/// has no entry.
		/// </summary>
		private Hashtable activityDeviceHash;

		/// <summary>
		/// MODULE node of the system module, kept so ReadButtonSystemObject can search its keys
		/// while pages of any module are read.
		/// </summary>
		private XmlNode systemDeviceNode;
		/// <summary>
		/// Set when the system module is read; firm keys of every later module are checked against
		/// the keys this activity holds.
		/// </summary>
		private ICfSystemActivity systemActivity;
		private Collection<XmlNode> systemObjectFirmKeyNodes = new Collection<XmlNode>();
		/// <summary>
		/// Firm key objects collected from the system module's FIRMKEY keys; CreateFirmKey picks
		/// one by KeyId when a system-object button names that key.
		/// </summary>
		private Collection<ICfFirmKey> systemFirmKeys = new Collection<ICfFirmKey>();
		/// <summary>
		/// KeyId to the system-object ITEM node that gave a firm key its look;
		/// SetSystemFirmKeyProperties copies that look onto firm keys of other modules.
		/// </summary>
		private Hashtable systemFirmKeyNodesHash = new Hashtable();

		/// <summary>
		/// Collects messages about IR codes that could not be imported; Load closes it on both
		/// success and failure.
		/// </summary>
		private XmlParserV4MessageLog messagelog;

		private XmlDocument doc;

		/// <summary>
		/// Font mapping range and offset parsed as hex from the registry; -1 in all three means no
		/// mapping, so every escaped code of 128 or more takes the fixed shift in
		/// ConvertSpecialCharacters.
		/// </summary>
		private int start = -1;
		private int end = -1;
		private int offset = -1;

		/// <summary>
		/// Only creates the empty tables and the message log; nothing is read until Load.
		/// </summary>
		public XmlParserV4(ICfDataManager dataManager, int minorversion) : base(dataManager, minorversion)
		{
			stringsHash = new Hashtable();
			buttonLinkList = new Collection<uint>();
			keyLinkList = new Collection<uint>();
			deviceNodesHash = new Hashtable();
			keyNodesHash = new Hashtable();
			pageNodesHash = new Hashtable();
			itemNodesHash = new Hashtable();
			actionlistNodesHash = new Hashtable();
			actionNodesHash = new Hashtable();
			activityDeviceHash = new Hashtable();

			messagelog = new XmlParserV4MessageLog();
		}

		/// <summary>
		/// Loads the whole file into the data manager and raises progress from 5 to 100; returns
		/// false if any read step throws, so a non-numeric id or number, or a duplicate cached id,
		/// aborts the whole load.
		/// </summary>
		public override bool Load(string xmlFileName)
		{
			RegistryKey rk = null;
			string fontMappingRegString = null;

			// Check the Registry setting for font mapping
			rk = Registry.CurrentUser.OpenSubKey(@"Software\Zentevik Electronics N.V.\ProntoEdit Professional");

			// A missing key leaves fontMappingRegString null, and the mapping fields keep -1.
			if (rk != null)
			{
				fontMappingRegString = (string)rk.GetValue("FontMapping");
				rk.Close();
			}

			// Parse the setting value
			char[] separators = { ':', '-', '=', ';' };

			if (fontMappingRegString != null)
			{
				// The value must split into exactly four tokens with a fixed marker first; for
				// example marker:A0-AF=100 gives start 0xA0 (160), end 0xAF (175) and offset 0x100
				// (256). A fifth token makes the length 5 and the setting is ignored.
				string[] buffer = fontMappingRegString.Split(separators, 5, StringSplitOptions.RemoveEmptyEntries);

				if (buffer.Length == 4)
				{
					try
					{
						if (buffer[0] == "Pronto")
						{
							start = int.Parse(buffer[1], System.Globalization.NumberStyles.HexNumber);
							end = int.Parse(buffer[2], System.Globalization.NumberStyles.HexNumber);
							offset = int.Parse(buffer[3], System.Globalization.NumberStyles.HexNumber);
						}
						else
						{
							start = -1;
							end = -1;
							offset = -1;
						}
					}
					catch
					{
						// A token that is not hex lands here and switches the mapping off again.
						start = -1;
						end = -1;
						offset = -1;
					}
				}
			}

			try
			{
				doc = new XmlDocument();
				// Clearing the resolver means external DTDs or entities referenced by the file are
				// not fetched while it is loaded.
				doc.XmlResolver = null;
				doc.Load(xmlFileName); 
				OnXmlProgress(new ProgressChangedEventArgs(5, "Xml"));

				// Order matters: strings must be in stringsHash before any name is resolved, and
				// every node cache must be filled before the first module is read.
				ReadImages();
				OnXmlProgress(new ProgressChangedEventArgs(10, "Xml"));

				ReadStrings();
				OnXmlProgress(new ProgressChangedEventArgs(15, "Xml"));

				ReadExtenders();
				OnXmlProgress(new ProgressChangedEventArgs(17, "Xml"));

				CacheNodesIntoHash("/ConfigurationFile/Modules/MODULE", deviceNodesHash);
				OnXmlProgress(new ProgressChangedEventArgs(18, "Xml"));

				CacheNodesIntoHash("/ConfigurationFile/Pages/PAGE", pageNodesHash);
				OnXmlProgress(new ProgressChangedEventArgs(19, "Xml"));

				CacheNodesIntoHash("/ConfigurationFile/Items/ITEM", itemNodesHash);
				OnXmlProgress(new ProgressChangedEventArgs(22, "Xml"));

				CacheNodesIntoHash("/ConfigurationFile/Keys/KEY", keyNodesHash);
				OnXmlProgress(new ProgressChangedEventArgs(24, "Xml"));

				CacheNodesIntoHash("/ConfigurationFile/Actions/ACTION", actionNodesHash);
				OnXmlProgress(new ProgressChangedEventArgs(25, "Xml"));

				CacheNodesIntoHash("/ConfigurationFile/ActionLists/ACTIONLIST", actionlistNodesHash);

				// The system module goes before the home and other modules because it sets
				// systemActivity, systemDeviceNode and the collected system firm keys that their
				// firm keys and system-object buttons depend on.
				ReadSystemDevice();
				OnXmlProgress(new ProgressChangedEventArgs(28, "Xml"));

				ReadHomeDevice();
				ReadDevices();

				ReadUserComments();

				OnXmlProgress(new ProgressChangedEventArgs(100, "Xml"));
			}
			catch
			{
				// Any exception ends the load here; the message log is closed and the caller gets
				// false.
				messagelog.Close();
				return false;
			}

			// After a successful load the node caches are no longer needed, so they are emptied
			// and stop holding the XmlNodes.
			stringsHash.Clear();
			deviceNodesHash.Clear();
			keyNodesHash.Clear();
			pageNodesHash.Clear();
			itemNodesHash.Clear();
			actionlistNodesHash.Clear();
			actionNodesHash.Clear();
			activityDeviceHash.Clear();

			messagelog.Close();

			return true;
		}

		/// <summary>
		/// Writing is not supported by this parser; every call throws a plain Exception.
		/// </summary>
		public override bool Save(string filename)
		{
			throw new Exception("The XCF cannot be saved in this version.");
		}

		public override int MajorVersion
		{
			get { return 4; }
		}

		//
        // Helper methods
        //

        private void ReadImages()
		{
			// Gives each BITMAP with a non-zero id an image element from the data manager and sets
			// its file name; unlike strings, the file name is not passed through
			// ConvertSpecialCharacters.
			XmlNodeList imageNodes = doc.SelectNodes("/ConfigurationFile/Bitmaps/BITMAP");

			if (imageNodes == null)
				return;

			ICfImageElement imageElement = null;
			UInt32 id = 0;

			foreach (XmlNode imageNode in imageNodes)
			{
				id = GetElementNodeId(imageNode);

				if (id != 0)
				{
					imageElement = dataManager.GetImageElement(id);
					imageElement.FileName = GetNodeValue(imageNode, "FileName");
				}
			}
		}

		/// <summary>
		/// Fills stringsHash before anything else needs text; each value is converted once here, so
		/// later lookups return final text.
		/// </summary>
		private void ReadStrings()
		{
			XmlNodeList stringNodes = doc.SelectNodes("/ConfigurationFile/Strings/STRING");

			if (stringNodes == null)
				return;

			string value;
			UInt32 id = 0;

			foreach (XmlNode stringNode in stringNodes)
			{
				id = GetElementNodeId(stringNode);

				if (id != 0)
				{
					value = GetNodeValue(stringNode, "Value");
					value = ConvertSpecialCharacters(value);
					// A second STRING with the same id makes Hashtable.Add throw, which fails
					// Load.
					stringsHash.Add(id, value);
				}
			}
		}

		/// <summary>
		/// Sets model, id and fixed address of every EXTENDER the data manager knows; extenders the
		/// data manager does not return are skipped.
		/// </summary>
		private void ReadExtenders()
		{
			XmlNodeList extenderNodes = doc.SelectNodes("/ConfigurationFile/Extenders/EXTENDER");

			if (extenderNodes == null)
				return;

			UInt32 id = 0;
			ICfExtender extender = null;

			//Find Extenders
			XmlNode node = null;

			foreach (XmlNode extenderNode in extenderNodes)
			{
				id = GetElementNodeId(extenderNode);

				if (id != 0)
				{
					extender = dataManager.GetExtender(id);

					if (extender != null)
					{
						// The model comes from whichever child exists; when neither exists the
						// second assignment leaves node null and the id and address are not read.
						if ((node = extenderNode.SelectSingleNode("BASICEXTENDER")) != null)
						{
							extender.Model = ExtenderModel.Basic;
						}
						else if ((node = extenderNode.SelectSingleNode("ADVANCEDEXTENDER")) != null)
						{
							extender.Model = ExtenderModel.Advanced;
						}

						//Extender Id
						if (node != null)
						{
							// Extender Id
							string value = GetNodeValue(node, "ExtenderId");

							// Letters A to F map to the named members; any other text is taken as
							// a number, and a non-numeric value throws.
							if (!string.IsNullOrEmpty(value))
							{
								if (value == "A")
								{
									extender.ExtenderId = ExtenderId.A;
								}
								else if (value == "B")
								{
									extender.ExtenderId = ExtenderId.B;
								}
								else if (value == "C")
								{
									extender.ExtenderId = ExtenderId.C;
								}
								else if (value == "D")
								{
									extender.ExtenderId = ExtenderId.D;
								}
								else if (value == "E")
								{
									extender.ExtenderId = ExtenderId.E;
								}
								else if (value == "F")
								{
									extender.ExtenderId = ExtenderId.F;
								}
								else
								{
									extender.ExtenderId = (ExtenderId)XmlConvert.ToUInt32(value);
								}
							}

							// Extender IP Address
							value = GetNodeValue(node, "IPAddress");

							// Any non-empty IPAddress switches the extender to a fixed address; an
							// empty one leaves both properties unchanged.
							if (!string.IsNullOrEmpty(value))
							{
								extender.UsesFixedIpAddress = true;
								extender.IpAddress = value;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Resolves the system module through the root's SystemModule reference and reads it as the
		/// System activity; a missing reference or an id not in the module cache leaves
		/// systemActivity null.
		/// </summary>
		private void ReadSystemDevice()
		{
			UInt32 id = GetElementNodeId("/ConfigurationFile/Roots/ROOT/UserCF/SystemModule");

			if (id == 0)
				return;

			systemDeviceNode = deviceNodesHash[id] as XmlNode;

			if (systemDeviceNode == null)
				return;

			ReadDevice(systemDeviceNode, id, ActivityType.System);
		}

		/// <summary>
		/// Same pattern for the Home reference; the id of the next module that ReadDevice returns
		/// is ignored, so the home module is read on its own.
		/// </summary>
		private void ReadHomeDevice()
		{
			UInt32 id = GetElementNodeId("/ConfigurationFile/Roots/ROOT/UserCF/Home");

			if (id == 0)
				return;

			XmlNode homeDeviceNode = null;
			homeDeviceNode = deviceNodesHash[id] as XmlNode;

			if (homeDeviceNode == null)
				return;

			ReadDevice(homeDeviceNode, id, ActivityType.Home);
		}

		/// <summary>
		/// Walks the chain of ordinary modules starting at the root's Device reference; each
		/// ReadDevice call returns the id in that module's Next element, and 0 or an uncached id
		/// ends the walk.
		/// </summary>
		private void ReadDevices()
		{
			UInt32 id = GetElementNodeId("/ConfigurationFile/Roots/ROOT/UserCF/Device");

			if (id == 0)
				return;

			XmlNode deviceNode = null;
			int i = 0;

			while (id != 0)
			{
				deviceNode = deviceNodesHash[id] as XmlNode;
				if (deviceNode == null)
					return;

				// The child of Type picks the activity kind; the checks run in this order and the
				// first match wins.
				if (deviceNode.SelectSingleNode("Type/Normal") != null)
				{
					id = ReadDevice(deviceNode, id, ActivityType.Normal);
				}
				else if (deviceNode.SelectSingleNode("Type/Escient") != null)
				{
					id = ReadDevice(deviceNode, id, ActivityType.EscientServer);
				}
				else if (deviceNode.SelectSingleNode("Type/Lutron") != null)
				{
					id = ReadDevice(deviceNode, id, ActivityType.LutronLighting);
				}
				else if (deviceNode.SelectSingleNode("Type/IMerge") != null)
				{
					id = ReadDevice(deviceNode, id, ActivityType.IMergeServer);
				}
				else if (deviceNode.SelectSingleNode("Type/WMCEPC") != null)
				{
					id = ReadDevice(deviceNode, id, ActivityType.WindowsMediaCenter);
				}

				++i;

				// Progress maps modules read onto 28 to 100: with 8 cached modules the second one
				// gives 2 * 72 / 8 + 28 = 46. The divisor counts all cached modules, including
				// system and home, which are not counted in i.
				OnXmlProgress(new ProgressChangedEventArgs(((i * 72) / deviceNodesHash.Count) + 28, "Xml"));
			}
		}

		/// <summary>
		/// Builds one activity from a MODULE node and returns the id of the next module, or 0 when
		/// there is no Next element.
		/// </summary>
		private uint ReadDevice(XmlNode deviceNode, UInt32 deviceId, ActivityType activityType)
		{
			XmlNode nextNode = null;
			ICfActivity activity = null;
			string brand = null;
			string deviceValue = null;
			string model = null;
			ICfDevice dbDevice = null;

			// The data manager is asked for the activity kind that matches activityType; the
			// System case also reads the control panel settings and remembers the activity in
			// systemActivity for later modules.
			switch (activityType)
			{
				case ActivityType.Normal:
					activity = dataManager.GetActivity(deviceId);
					break;
				case ActivityType.System:
					activity = dataManager.GetSystemActivity(deviceId);
					ReadControlPanelSettings(activity as ICfSystemActivity);
					systemActivity = activity as ICfSystemActivity;
					break;
				case ActivityType.Home:
					activity = dataManager.GetHomeActivity(deviceId);
					break;
				case ActivityType.EscientServer:
					activity = dataManager.GetEscientServerActivity(deviceId);
					ReadEscientDevice(deviceNode.SelectSingleNode("Type/Escient"), activity as ICfEscientServerActivity);
					break;
				case ActivityType.LutronLighting:
					activity = dataManager.GetLutronLightingActivity(deviceId);
					ReadLutronDevice(deviceNode.SelectSingleNode("Type/Lutron"), activity as ICfLutronLightingActivity);
					break;
				case ActivityType.IMergeServer:
					activity = dataManager.GetIMergeServerActivity(deviceId);
					ReadIMergeDevice(deviceNode.SelectSingleNode("Type/IMerge"), activity as ICfIMergeServerActivity);
					break;
				case ActivityType.WindowsMediaCenter:
					activity = dataManager.GetWindowsMediaCenterActivity(deviceId);
					ReadWindowsMediaCenterDevice(deviceNode.SelectSingleNode("Type/WMCEPC"), activity as ICfWindowsMediaCenterActivity);
					break;
			}

			// Name holds a string id resolved through stringsHash; an unknown id gives an empty
			// name.
			activity.Name = GetStringFromIdNode(deviceNode.SelectSingleNode("Name"));

			// Project device
			brand = ConvertSpecialCharacters(GetNodeValue(deviceNode, "Brand"));

			// An IR device is created only when Brand has text; here Brand, Device and Model are
			// plain text, while MYDBCODE actions give them as string ids.
			if (!string.IsNullOrEmpty(brand))
			{
				deviceValue = ConvertSpecialCharacters(GetNodeValue(deviceNode, "Device"));
				model = ConvertSpecialCharacters(GetNodeValue(deviceNode, "Model"));

				dbDevice = dataManager.GetDevice(brand, deviceValue, model, DeviceControlType.IR);

				if (dbDevice != null)
				{
					//Extender Id and Port
					XmlNode extenderNode = deviceNode.SelectSingleNode("Extender");

					// Extender and port come from the MODULE node itself, so every basic IR code
					// of this activity uses them.
					if (extenderNode != null)
					{
						dbDevice.ExtenderId = GetElementNodeId(extenderNode);
						dbDevice.ExtenderPort = ReadExtenderPort(deviceNode.SelectSingleNode("Port"));
					}
					
					// Hashtable.Add throws if the same activity is already a key, which would fail
					// the load.
					activityDeviceHash.Add(activity, dbDevice);
				}
			}

			// Launch Script
			activity.ProntoScriptName = ConvertSpecialCharacters(GetNodeValue(deviceNode, "ScriptName"));
			activity.ProntoScript = GetNodeValue(deviceNode, "Script");

			// Keys are read before pages: for the system module this fills systemFirmKeys, which
			// CreateFirmKey needs when the system-object buttons on its pages are read.
			ReadAndAddKeys(deviceNode, activity);

			//Gather pages
			XmlNode firstPageNode = deviceNode.SelectSingleNode("FirstPage");

			if(firstPageNode != null)
			{
                UInt32 pageId = GetElementNodeId(firstPageNode);

                // Pages form a chain: each ReadAndAddPage call returns the next page's id, and 0
                // ends it.
                while (pageId != 0)
                {
                    pageId = ReadAndAddPage(pageId, activity);
                }
			}

			//Find next device
			nextNode = deviceNode.SelectSingleNode("Next");

			if (nextNode == null)
				return 0;

			return GetElementNodeId(nextNode);
		}

		/// <summary>
		/// Copies the root ControlPanelSettings node onto the system activity's settings. Each
		/// setting is applied only when its element has text matching a known value
		/// case-insensitively; unknown text keeps the current value, while non-numeric text in a
		/// numeric field throws and fails the load.
		/// </summary>
		private void ReadControlPanelSettings(ICfSystemActivity systemActivity)
		{
			if (systemActivity == null)
				return;

			XmlNode cpSettingsNode = doc.SelectSingleNode("/ConfigurationFile/Roots/ROOT/ControlPanelSettings");

			if(cpSettingsNode == null)
				return;

			ICfControlPanelSettings cpSettings;
			// The settings object is obtained from the activity and changed in place; nothing is
			// handed back.
			systemActivity.GetControlPanelSettings(out cpSettings);

			//
			// Read the node settings.
			//
			string value = GetNodeValue(cpSettingsNode, "TimeFormat");

			if (!string.IsNullOrEmpty(value))
			{
				if (value.Equals("NoTime", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.TimeFormat = ControlPanelTimeFormat.NoTime;
				}
				else if (value.Equals("AM/PM", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.TimeFormat = ControlPanelTimeFormat.AMPM;
				}
				else if (value.Equals("24H", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.TimeFormat = ControlPanelTimeFormat.TwentyFourHour;
				}
			}

			//Time Zone
			value = GetNodeValue(cpSettingsNode, "TimeZone");

			if (!string.IsNullOrEmpty(value))
			{
				UInt32 val = XmlConvert.ToUInt32(value);
				
				// Time zone numbers are 1-based in the file and 0-based in the enum: 5 becomes
				// (ControlPanelTimeZone)4, and numbers outside 1 to 73 are ignored.
				if (val >= 1 && val <= 73)
				{
					cpSettings.TimeZone = (ControlPanelTimeZone)(val - 1);
				}
			}

			//DayLightSavingTime
			value = GetNodeValue(cpSettingsNode, "DayLightSavingTime");

			if (!string.IsNullOrEmpty(value))
			{
				if (value.Equals("On", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.DayLightSaving = true;
				}
				else if (value.Equals("Off", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.DayLightSaving = false;
				}
			}

			// Wifi Settings
			if (cpSettingsNode.SelectSingleNode("WiFi-Settings") != null)
			{
				//Wifi Settings node from container
				ICfWifiSettings wifiSettings;
				// WiFi settings are read only when a WiFi-Settings element exists; otherwise they
				// keep their current values.
				cpSettings.GetWifiSettings(out wifiSettings);

				ReadWifiSettings(cpSettingsNode.SelectSingleNode("WiFi-Settings"), wifiSettings);
			}

            //Language
			value = GetNodeValue(cpSettingsNode, "Language");

			if (!string.IsNullOrEmpty(value))
			{
				if (value.Equals("Dutch", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.Language = ControlPanelLanguage.Dutch;
				}
					
				else if (value.Equals("English", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.Language = ControlPanelLanguage.English;
				}
					
				else if (value.Equals("French", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.Language = ControlPanelLanguage.French;
				}
					
				else if (value.Equals("German", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.Language = ControlPanelLanguage.German;
				}
					
				else if (value.Equals("Spanish", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.Language = ControlPanelLanguage.Spanish;
				}
			}

			value = GetNodeValue(cpSettingsNode, "PickUpSensor");

			if (!string.IsNullOrEmpty(value))
			{
				if (value.Equals("true", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.PickupSensorState = true;
				}
				else if (value.Equals("false", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.PickupSensorState = false;
				}
			}

			value = GetNodeValue(cpSettingsNode, "AnimationMode");

			if (!string.IsNullOrEmpty(value))
			{
				if (value.Equals("ActivitiesOnly", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.AnimationMode = AnimationMode.ActivitiesOnly;
				}
				else if (value.Equals("Full", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.AnimationMode = AnimationMode.Full;
				}
				else if (value.Equals("None", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.AnimationMode = AnimationMode.None;
				}
				else if (value.Equals("PageOnly", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.AnimationMode = AnimationMode.PageOnly;
				}
			}

			value = GetNodeValue(cpSettingsNode, "GeneralVolume");

			if (!string.IsNullOrEmpty(value))
			{
				if (value.Equals("Off", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.GeneralVolume = ControlPanelVolume.Off;
				}
				else if (value.Equals("level1", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.GeneralVolume = ControlPanelVolume.Level1;
				}
				else if (value.Equals("level2", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.GeneralVolume = ControlPanelVolume.Level2;
				}
				else if (value.Equals("level3", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.GeneralVolume = ControlPanelVolume.Level3;
				}
				else if (value.Equals("level4", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.GeneralVolume = ControlPanelVolume.Level4;
				}
			}

			value = GetNodeValue(cpSettingsNode, "ButtonVolume");

			if (!string.IsNullOrEmpty(value))
			{
				if (value.Equals("Off", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.ButtonVolume = ControlPanelVolume.Off;
				}
				else if (value.Equals("level1", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.ButtonVolume = ControlPanelVolume.Level1;
				}
				else if (value.Equals("level2", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.ButtonVolume = ControlPanelVolume.Level2;
				}
				else if (value.Equals("level3", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.ButtonVolume = ControlPanelVolume.Level3;
				}
				else if (value.Equals("level4", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.ButtonVolume = ControlPanelVolume.Level4;
				}
			}

			value = GetNodeValue(cpSettingsNode, "LCDTimeOut");

			if (!string.IsNullOrEmpty(value))
			{
				// Timeout values are taken as given with no range check; the same holds for the
				// key backlight timeout below.
				cpSettings.LCDTimeout = XmlConvert.ToUInt32(value);
			}

			value = GetNodeValue(cpSettingsNode, "LCDBacklightBrightness");

			if (!string.IsNullOrEmpty(value))
			{
				if (value.Equals("level1", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.LCDBrightness = ControlPanelBrightness.Level1;
				}
				else if (value.Equals("level2", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.LCDBrightness = ControlPanelBrightness.Level2;
				}
				else if (value.Equals("level3", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.LCDBrightness = ControlPanelBrightness.Level3;
				}
				else if (value.Equals("level4", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.LCDBrightness = ControlPanelBrightness.Level4;
				}
			}

			value = GetNodeValue(cpSettingsNode, "KeyBacklightTimeOut");

			if (!string.IsNullOrEmpty(value))
			{
				cpSettings.KeyBacklightTimeout = XmlConvert.ToUInt32(value);
			}

			value = GetNodeValue(cpSettingsNode, "FirmKeysBehaviour");

			if (!string.IsNullOrEmpty(value))
			{
				if (value.Equals("SendIROnly", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.FirmKeyBehaviour = KeyBehaviour.SendIROnly;
				}
				else if (value.Equals("TurnDisplayOnAndSendIR", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.FirmKeyBehaviour = KeyBehaviour.TurnDisplayOnAndSendIR;
				}
				else if (value.Equals("TurnDisplayOnOnly", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.FirmKeyBehaviour = KeyBehaviour.TurnDisplayOnOnly;
				}
			}

			value = GetNodeValue(cpSettingsNode, "CursorKeysBehaviour");

			if (!string.IsNullOrEmpty(value))
			{
				if (value.Equals("SendIROnly", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.CursorKeyBehaviour = KeyBehaviour.SendIROnly;
				}
				else if (value.Equals("TurnDisplayOnAndSendIR", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.CursorKeyBehaviour = KeyBehaviour.TurnDisplayOnAndSendIR;
				}
				else if (value.Equals("TurnDisplayOnOnly", StringComparison.OrdinalIgnoreCase))
				{
					cpSettings.CursorKeyBehaviour = KeyBehaviour.TurnDisplayOnOnly;
				}
			}

			// Scroll area bounds use the x y format of GetPositionFromString, so a missing element
			// gives (0, 0).
			cpSettings.ScrollAreaTop = GetPositionFromString(GetNodeValue(cpSettingsNode, "UserAreaTop"));
			cpSettings.ScrollAreaBottom = GetPositionFromString(GetNodeValue(cpSettingsNode, "UserAreaBottom"));

			cpSettings.ProjectName = ConvertSpecialCharacters(GetNodeValue(cpSettingsNode, "ProjectName"));
        }

		/// <summary>
		/// Copies a WiFi-Settings node onto the wifi settings object; every field is optional and
		/// keeps its value when absent.
		/// </summary>
		private void ReadWifiSettings(XmlNode wifiNode, ICfWifiSettings wifiSettings)
		{
			string value = GetNodeValue(wifiNode, "TimeOut");

			if (!string.IsNullOrEmpty(value))
			{
				UInt32 number = XmlConvert.ToUInt32(value);

				// TimeOut is in minutes and only the listed values are accepted; 0 turns WiFi off
				// without touching Timeout, and a value such as 45 changes nothing.
				switch (number)
				{
					case 0:
						wifiSettings.Enabled = false;
						break;
					case 15:
						wifiSettings.Timeout = WifiTimeout.FifteenMinutes;
						break;
					case 30:
						wifiSettings.Timeout = WifiTimeout.ThirtyMinutes;
						break;
					case 60:
						wifiSettings.Timeout = WifiTimeout.OneHour;
						break;
					case 120:
						wifiSettings.Timeout = WifiTimeout.TwoHours;
						break;
					case 240:
						wifiSettings.Timeout = WifiTimeout.FourHours;
						break;
					case 480:
						wifiSettings.Timeout = WifiTimeout.EightHours;
						break;
					case 720:
						wifiSettings.Timeout = WifiTimeout.TwelveHours;
						break;
					case 1440:
						wifiSettings.Timeout = WifiTimeout.TwentyFourHours;
						break;
					default:
						break;
				}
			}

			wifiSettings.SSID = ConvertSpecialCharacters(GetNodeValue(wifiNode, "SSID"));

			//WIFI channel
			value = GetNodeValue(wifiNode, "Channel");

			if(!string.IsNullOrEmpty(value))
			{
				int channelNr = XmlConvert.ToInt32(value);

				// Only channels 1 to 3 are accepted; other numbers are ignored and non-numeric
				// text throws.
				if(channelNr > 0 && channelNr < 4) 
				{
					wifiSettings.Channel = channelNr;
				}
			}

			//Mode
			value = GetNodeValue(wifiNode, "Mode");

			if (!string.IsNullOrEmpty(value))
			{
				if (value.Equals("AdHoc", StringComparison.OrdinalIgnoreCase))
				{
					wifiSettings.Mode = WifiMode.Adhoc;
				}
				else if (value.Equals("Managed", StringComparison.OrdinalIgnoreCase))
				{
					wifiSettings.Mode = WifiMode.Managed;
				}
			}

			//Encryption
			value = GetNodeValue(wifiNode, "Encryption");

			if (!string.IsNullOrEmpty(value))
			{
				if (value.Equals("Off", StringComparison.OrdinalIgnoreCase))
				{
					wifiSettings.Encryption = WifiEncryption.Off;
				}
				else if (value.Equals("WEP64", StringComparison.OrdinalIgnoreCase))
				{
					wifiSettings.Encryption = WifiEncryption.WEP64;
				}
				else if (value.Equals("WEP128", StringComparison.OrdinalIgnoreCase))
				{
					wifiSettings.Encryption = WifiEncryption.WEP128;
				}
			}

			// Encryption KeyType And Key
			value = GetNodeValue(wifiNode, "HexKey");

			// A HexKey takes precedence; PassPhrase is read only when no hex key is present, and
			// with neither the key type and key stay as they are.
			if(!string.IsNullOrEmpty(value))
			{
				wifiSettings.EncryptionKeyType = WifiEncryptionKeyType.HexKey;
				wifiSettings.EncryptionKey = ConvertSpecialCharacters(value);
			}
			else
			{
				value = GetNodeValue(wifiNode, "PassPhrase");
				if(!string.IsNullOrEmpty(value))
				{
					wifiSettings.EncryptionKeyType = WifiEncryptionKeyType.PassPhrase;
					wifiSettings.EncryptionKey = ConvertSpecialCharacters(value);
				}
			}

			//IP Configuration
			XmlNode ipConfigurationNode = wifiNode.SelectSingleNode("IPConfiguration/DHCP");

			// Anything other than a DHCP child, including no IPConfiguration at all, is treated as
			// a fixed IP.
			if (ipConfigurationNode != null) //DHCP
			{
				wifiSettings.IPConfiguration = IPConfiguration.DHCP;
			}
			else //FixedIP
			{
				wifiSettings.IPConfiguration = IPConfiguration.FixedIP;

				// GetNodeValue returns an empty string rather than null, so each fixed-IP field is
				// assigned, and a missing one becomes empty.
				if ((value = GetNodeValue(wifiNode, "IPConfiguration/FixedIP/Address")) != null)
				{
					wifiSettings.IPAddress = value;
				}

				if ((value = GetNodeValue(wifiNode, "IPConfiguration/FixedIP/NetMask")) != null)
				{
					wifiSettings.SubnetMask = value;
				}

				if ((value = GetNodeValue(wifiNode, "IPConfiguration/FixedIP/Gateway")) != null)
				{
					wifiSettings.DefaultGateway = value;
				}

				if ((value = GetNodeValue(wifiNode, "IPConfiguration/FixedIP/DNS")) != null)
				{
					wifiSettings.DNS = value;
				}
			}
		}
		
		/// <summary>
		/// Sets the network address and media type of this server activity from its Type child
		/// node; returns at once if either argument is null.
		/// </summary>
		private void ReadEscientDevice(XmlNode escientDeviceNode, ICfEscientServerActivity escientServerActivity)
		{
			if (escientDeviceNode == null || escientServerActivity == null)
				return;

			string value = null;

			// An IP address takes precedence over ServerName; only the host name goes through
			// ConvertSpecialCharacters, and with neither element the address is an empty host
			// name.
			if (!string.IsNullOrEmpty(value = GetNodeValue(escientDeviceNode, "IPAddress")))
			{
				escientServerActivity.NetworkAddress = new NetworkAddress(NetworkAddressType.IpAddress, value);
			}
			else
			{
				value = GetNodeValue(escientDeviceNode, "ServerName");
				string servername = ConvertSpecialCharacters(value);

				escientServerActivity.NetworkAddress = new NetworkAddress(NetworkAddressType.HostName, servername);
			}

			// Media Type
			value = GetNodeValue(escientDeviceNode, "MediaType");

			if (!string.IsNullOrEmpty(value))
			{
				if (value.Equals("Movies", StringComparison.OrdinalIgnoreCase))
				{
					escientServerActivity.MediaType = EscientServerActivity.MediaServerType.Movies;
				}
				else if (value.Equals("Music", StringComparison.OrdinalIgnoreCase))
				{
					escientServerActivity.MediaType = EscientServerActivity.MediaServerType.Music;
				}
			}
		}

		/// <summary>
		/// Reads the extender, port and scenes of a lighting activity from its Type child node.
		/// </summary>
		private void ReadLutronDevice(XmlNode lutronDeviceNode, ICfLutronLightingActivity lutronLightingActivity)
		{
			if (lutronDeviceNode == null || lutronLightingActivity == null)
				return;

			// Extender
			UInt32 extenderId = GetElementNodeId(lutronDeviceNode.ParentNode.ParentNode.SelectSingleNode("Extender"));

			if (extenderId != 0)
			{
				lutronLightingActivity.ExtenderId = extenderId;
			}

			//Extender Port
			lutronLightingActivity.ExtenderPort = ReadExtenderPort(lutronDeviceNode.ParentNode.ParentNode.SelectSingleNode("Port"));

			XmlNodeList nodeList = lutronDeviceNode.SelectNodes("Scene");

			if (nodeList == null)
				return;

			LutronLightingActivityScene scene;
			string value;

			foreach(XmlNode node in nodeList)
			{
				scene = new LutronLightingActivityScene();
				scene.Name = GetStringFromIdNode(node.SelectSingleNode("Name"));

				// SceneNumber is an attribute, not a child element; when it is missing the scene
				// keeps the Id it was created with.
				value = GetAttributeValue(node, "SceneNumber");
				if (!string.IsNullOrEmpty(value))
				{
					scene.Id = XmlConvert.ToUInt32(value);
				}

				// Scene numbers 16 and 17 are stored as 11 and 12; all other numbers are kept as
				// read.
				if (scene.Id == 16)
				{
					scene.Id = 11;
				}

				if (scene.Id == 17)
				{
					scene.Id = 12;
				}

				lutronLightingActivity.AddScene(ref scene);
			}
		}

		/// <summary>
		/// Same address rule as the other server activities, plus an output zone: Z01 to Z04 become
		/// 1 to 4, and other text leaves the zone unchanged.
		/// </summary>
		private void ReadIMergeDevice(XmlNode iMergeDeviceNode, ICfIMergeServerActivity iMergeServerActivity)
		{
			if (iMergeDeviceNode == null || iMergeServerActivity == null)
				return;

			string value = null;

			if (!string.IsNullOrEmpty(value = GetNodeValue(iMergeDeviceNode, "IPAddress")))
			{
				iMergeServerActivity.NetworkAddress = new NetworkAddress(NetworkAddressType.IpAddress, value);
			}
			else
			{
				value = GetNodeValue(iMergeDeviceNode, "ServerName");
				string servername = ConvertSpecialCharacters(value);

				iMergeServerActivity.NetworkAddress = new NetworkAddress(NetworkAddressType.HostName, servername);
			}

			// Output Zone
			value = GetNodeValue(iMergeDeviceNode, "OutputZone");

			if (!string.IsNullOrEmpty(value))
			{
				if (value.Equals("Z01", StringComparison.OrdinalIgnoreCase))
				{
					iMergeServerActivity.OutputZone = 1;
				}
				else if (value.Equals("Z02", StringComparison.OrdinalIgnoreCase))
				{
					iMergeServerActivity.OutputZone = 2;
				}
				else if (value.Equals("Z03", StringComparison.OrdinalIgnoreCase))
				{
					iMergeServerActivity.OutputZone = 3;
				}
				else if (value.Equals("Z04", StringComparison.OrdinalIgnoreCase))
				{
					iMergeServerActivity.OutputZone = 4;
				}
			}
		}

		/// <summary>
		/// Only the network address is read for this activity kind, with IPAddress preferred over
		/// ServerName.
		/// </summary>
		private void ReadWindowsMediaCenterDevice(XmlNode windowsMediaCenterDeviceNode, ICfWindowsMediaCenterActivity windowsMediaCenterActivity)
		{
			if (windowsMediaCenterDeviceNode == null || windowsMediaCenterActivity == null)
				return;

			string value = null;

			if (!string.IsNullOrEmpty(value = GetNodeValue(windowsMediaCenterDeviceNode, "IPAddress")))
			{
				windowsMediaCenterActivity.NetworkAddress = new NetworkAddress(NetworkAddressType.IpAddress, value);
			}
			else
			{
				value = GetNodeValue(windowsMediaCenterDeviceNode, "ServerName");
				string servername = ConvertSpecialCharacters(value);

				windowsMediaCenterActivity.NetworkAddress = new NetworkAddress(NetworkAddressType.HostName, servername);
			}
		}

		/// <summary>
		/// Reads the keys a module references, in document order, resolving each Key id through
		/// keyNodesHash; references with id 0 are skipped.
		/// </summary>
		private void ReadAndAddKeys(XmlNode deviceNode, ICfActivity activity)
		{
			UInt32 keyId = 0;
			XmlNode keyNode = null;
			ICfHardKey hardKey = null;
			ICfFirmKey dbfirmKey = null;
			XmlNode hardKeyNode = null;
			XmlNode firmKeyNode = null;

			//Uses keyId's is in the order of device key list
			XmlNodeList keyNodeList = deviceNode.SelectNodes("Key");
			foreach (XmlNode key in keyNodeList)
			{
				keyId = GetElementNodeId(key);
				if (keyId == 0)
					continue;

				keyNode = keyNodesHash[keyId] as XmlNode;

				if (keyNode == null)
					return;

				//hard key
				if ((hardKeyNode = keyNode.SelectSingleNode("HARDKEY")) != null)
				{
					// A HARDKEY becomes a hard key of the activity, filled by ReadAndAddHardKey.
					hardKey = dataManager.GetHardKey(keyId);
					if (hardKey != null)
					{
						ReadAndAddHardKey(hardKeyNode, hardKey, activity);
					}
				}
				//firm key
				else if ((firmKeyNode = keyNode.SelectSingleNode("FIRMKEY")) != null)
				{
					//Hardkey for id
					hardKey = dataManager.GetHardKey(keyId);

					// A firm key also carries a hard key under the same id, read from the FIRMKEY
					// node so that its action list and script are kept.
					ReadAndAddHardKey(firmKeyNode, hardKey as ICfHardKey, activity);

					//firmkey from firmkeys list
					if (activity.Type == ActivityType.System)
					{
						// In the system module the firm key object is only collected, with the
						// hard key's KeyId, for CreateFirmKey to place once a system-object button
						// names it.
						dbfirmKey = dataManager.GetFirmKey(keyId);
						dbfirmKey.KeyId = hardKey.KeyId;

						systemFirmKeys.Add(dbfirmKey);
					}
					//check if keyid is not already read(system activity sets firmkey props)
					else if (GetKeyFromId(hardKey.KeyId, KeyType.FirmKey, systemActivity) != null)
					{
						// In other modules a firm key is read only if the system activity already
						// holds a firm key with that KeyId, which is the case once a system-object
						// button on a system page has placed it.
						dbfirmKey = dataManager.GetFirmKey(keyId);

						if (dbfirmKey != null)
						{
							ReadAndAddFirmKey(firmKeyNode, dbfirmKey, hardKey, activity);
						}
					}
				}
			}
		}

		/// <summary>
		/// Fills a hard key from its HARDKEY or FIRMKEY node and adds it to the activity; returns
		/// without adding when an argument is null, or when the parent KEY element has no KeyID.
		/// </summary>
		private void ReadAndAddHardKey(XmlNode hardKeyNode, ICfHardKey hardKey, ICfActivity activity)
		{
			if (hardKeyNode == null || hardKey == null || activity == null)
				return;

			//Key Id
			string keyValue = GetNodeValue(hardKeyNode.ParentNode, "KeyID");

			if (string.IsNullOrEmpty(keyValue))
				return;

			// The value must be an unsigned integer, otherwise XmlConvert throws and the load
			// fails; KeyId.Invalid means the key is not added.
			KeyId keyId = (KeyId)XmlConvert.ToUInt32(keyValue);

			if (keyId == KeyId.Invalid)
				return;

			//Add keyid for activity, activity-key to loop prevention
			hardKey.KeyId = keyId;

			// Seeds the key-alias chain with this key using the same formula as ReadKeyLinkAction:
			// activity id 7 and key 12 give 712.
			uint key = activity.Id * 100 + (uint)keyId;
			keyLinkList.Add(key);

			//Action List
			XmlNode actionListNode = hardKeyNode.SelectSingleNode("KeyActionList");

			if (actionListNode != null)
			{
				UInt32 actionListId = GetElementNodeId(actionListNode);
				// The key is passed down as owner, so aliases inside its list are checked against
				// its chain and failed IR codes are logged against it.
				ICfActionList actionList = ReadActionList(actionListId, hardKey, null, activity);

				if (actionList != null)
					hardKey.SetActionList(actionList);
			}

			// Hard Key Launch Script
			hardKey.ProntoScript = GetNodeValue(hardKeyNode, "Script");

			if (hardKeyNode.SelectSingleNode("ActiveScript") != null)
			{
				hardKey.IsProntoScriptActive = true;
			}
			else
			{
				hardKey.IsProntoScriptActive = false;
			}
			// Both alias chains are reset so the next key or button starts with empty lists.
			buttonLinkList.Clear();
			keyLinkList.Clear();

			//Punch Through
			if (hardKeyNode.ParentNode.SelectSingleNode("NoPunchThrough") != null)
			{
				// PunchThrough is only ever switched off here; without NoPunchThrough the key
				// keeps its current value.
				hardKey.PunchThrough = false;
			}

			//Add key to activity, only hard keys are saved in an activity
			activity.AddKey(hardKey);
		}

		/// <summary>
		/// Gives a firm key its KeyId, look and label and adds it to the activity; returns true
		/// only when it was added, false when KeyID is missing or invalid or the activity already
		/// has a firm key with that id.
		/// </summary>
		private bool ReadAndAddFirmKey(XmlNode firmKeyNode, ICfFirmKey firmKey, ICfHardKey hardKey, ICfActivity activity)
		{
			//Key Id
			string keyValue = GetNodeValue(firmKeyNode.ParentNode, "KeyID");

			if (string.IsNullOrEmpty(keyValue))
				return false;

			KeyId keyId = (KeyId)XmlConvert.ToUInt32(keyValue);

			if (keyId == KeyId.Invalid)
				return false;

			//Add keyid for firmkey
			firmKey.KeyId = keyId;

			//Activity defined curr. doesn't hande system firmkeys(correctly)
			if (activity.Type != ActivityType.System)
			{
				// Outside the system module, position, colors, images and font come from the
				// system-object button registered by CreateFirmKey for this KeyId.
				SetSystemFirmKeyProperties(firmKey);
			}

			//Label
			ICfLabel label;
			firmKey.GetLabel(out label);
			// The label text is a string id resolved through stringsHash; an unknown id gives
			// empty text.
			label.Text = GetStringFromIdNode(firmKeyNode.SelectSingleNode("Label"));

			//Is keyid already read?
			if (GetKeyFromId(firmKey.KeyId, KeyType.FirmKey, activity) != null)
			{
				// The KeyId and label are already set at this point even when the key is refused
				// as a duplicate.
				return false;
			}

			//Action List is not set for firm keys

			//Add key
			activity.AddKey(firmKey);

			return true;
		}

		/// <summary>
		/// Builds one page of the activity and returns the id of the next page; returns 0 for id 0,
		/// an uncached id, a page the data manager does not give, or no Next element.
		/// </summary>
		private UInt32 ReadAndAddPage(UInt32 id, ICfActivity activity)
		{
			if (id == 0 || activity == null)
				return 0;

			//Get page node
			XmlNode pageNode = pageNodesHash[id] as XmlNode;

			if (pageNode == null)
				return 0;

			//Create page
			ICfPage page = dataManager.GetPage(id);

			if (page == null)
				return 0;

			string hidden = GetNodeValue(pageNode, "Hidden");

			// Only the text True, in any case, hides the page; any other value keeps the page's
			// current setting.
			if (!string.IsNullOrEmpty(hidden) && hidden.Equals("True", StringComparison.OrdinalIgnoreCase))
			{
				page.Hidden = true;
			}

			//Page Name
			page.Name = GetStringFromIdNode(pageNode.SelectSingleNode("Name"));

			page.ProntoScriptName = ConvertSpecialCharacters(GetNodeValue(pageNode, "ScriptName"));
			page.ProntoScript = GetNodeValue(pageNode, "Script");

			string repeatInterval = GetNodeValue(pageNode, "RepeatScript");

			if (!string.IsNullOrEmpty(repeatInterval))
			{
				// RepeatScript must be an integer; other text throws and fails the load.
				page.ProntoScriptRepeatInterval = XmlConvert.ToInt32(repeatInterval);
			}

			// Items are read before the page is added to the activity.
			ReadAndAddItems(pageNode, page, activity);

			//Add page to activity
			activity.AddPage(page);

			//Next page
			XmlNode nextPageNode = pageNode.SelectSingleNode("Next");

			if (nextPageNode == null)
				return 0; //No more pages for this device

			//Return the id of the next page
			return GetElementNodeId(nextPageNode);
		}

		/// <summary>
		/// Turns the page's Item references into items, keeping document order and folding frame
		/// members into their group.
		/// </summary>
		private void ReadAndAddItems(XmlNode pageNode, ICfPage page, ICfActivity activity)
		{
			XmlNodeList nodeList = pageNode.SelectNodes("Item");
			Collection<uint> idList = new Collection<uint>();

			UInt32 itemId = 0;

			//Collect IDs in a Collection
			foreach (XmlNode itemNode in nodeList)
			{
				itemId = GetElementNodeId(itemNode);
				
				if(itemId != 0)
				{
					idList.Add(itemId);
				}
			}

    	Collection<ICfItem> itemList = new Collection<ICfItem>();

			//Goes in the right order (Doesn't work nessesarily in DB Valids...)
			ICfItem item = null;
			XmlNode itemNode2 = null;
			int removeCount;

			// Walks the ids backwards; on reaching a frame, i is moved back past as many entries
			// as the frame has Item children, so the entries just before it are taken as its
			// members and not added at top level. For ids A, B, F where frame F holds A and B, i
			// starts at 2, reads F, steps back twice to 0, and the loop's decrement ends it with
			// only the group collected.
			for (int i = idList.Count - 1; i >= 0; i--)
			{
				item = null;
				itemNode2 = itemNodesHash[idList[i]] as XmlNode;

				if (itemNode2 != null)
				{					
					//Read button or button system object or link and add
					if (itemNode2.SelectSingleNode("BUTTON") != null)
					{
						// A BUTTON next to a SystemObject child is a firm key or settings button;
						// other buttons are ordinary button items.
						if (itemNode2.SelectSingleNode("SystemObject") != null)
						{
							item = ReadButtonSystemObject(itemNode2, activity);
						}
						else
						{
							item = ReadButtonItem(itemNode2.SelectSingleNode("BUTTON"), page, activity);
						}
					}
					//Read panel and add
					else if (itemNode2.SelectSingleNode("PANEL") != null)
					{
						item = ReadPanelItem(itemNode2.SelectSingleNode("PANEL"));
					}
					//Read group, remove items from list and add group
					else if (itemNode2.SelectSingleNode("FRAME") != null)
					{
						nodeList = itemNode2.SelectNodes("FRAME/Item");

						for (removeCount = 0; removeCount < nodeList.Count; removeCount++)
						{
							i--;
						}

						item = ReadGroupItem(itemNode2.SelectSingleNode("FRAME"), page, activity);
					}
					else if (itemNode2.SelectSingleNode("STATUSFIELD") != null)
					{
						item = ReadStatusFieldItem(itemNode2.SelectSingleNode("STATUSFIELD"));
					}

					if (item != null)
					{
						itemList.Add(item);
					}
				}
			}

			//Add in the correct order
			for (int i = itemList.Count - 1; i >= 0; i--)
			{
				// itemList was filled back to front, so reading it in reverse adds the items in
				// document order.
				page.AddItem(itemList[i]);
			}
		}

		/// <summary>
		/// Builds a button item from a BUTTON node; the id, the SystemObject check and
		/// TextAlignment come from the parent ITEM node.
		/// </summary>
		private ICfButtonItem ReadButtonItem(XmlNode buttonNode, ICfPage page, ICfActivity activity)
		{
			if (buttonNode == null)
				return null;

			// System-object buttons are handled by ReadButtonSystemObject and give null here.
			if (buttonNode.ParentNode.SelectSingleNode("SystemObject") != null)
				return null;

			// The ITEM id is put on buttonLinkList below, so an alias chain that leads back to
			// this button is cut off.
			UInt32 id = GetElementNodeId(buttonNode.ParentNode);

			if (id == 0)
				return null;

			//Duplicate button for link
			buttonLinkList.Add(id);

			//Get button
			ICfButtonItem item = dataManager.GetButtonItem(id);

			//Position
			item.Position = GetPositionFromString(GetNodeValue(buttonNode, "Position"));

			//Dimension
			item.Dimension = GetDimensionFromString(GetNodeValue(buttonNode, "Dimension"));

			//Background Color Normal
			item.BackgroundColor = GetColorFromString(GetNodeValue(buttonNode, "BGColor"));

			//Background Color Pressed
			item.BackgroundColorPressed = GetColorFromString(GetNodeValue(buttonNode, "BGColorPressed"));

			//Image Id's
			XmlNode bitmapNode = buttonNode.SelectSingleNode("BitmapNormal");

			if (bitmapNode != null)
			{
				item.ImageId = GetElementNodeId(bitmapNode);
			}

			bitmapNode = buttonNode.SelectSingleNode("BitmapPressed");

			if (bitmapNode != null)
			{
				item.PressedImageId = GetElementNodeId(bitmapNode);
			}

			//Label
			ICfLabel label = null;
			item.GetLabel(out label);

			label.Text = GetStringFromIdNode(buttonNode.SelectSingleNode("Label"));

			//TextColor
			label.TextColor = GetColorFromString(GetNodeValue(buttonNode, "TextColor"));

			//Font Height and Name
			ReadFont(GetNodeValue(buttonNode, "Font"), label);

			//Text Alignment
			ReadTextAlignment(GetNodeValue(buttonNode.ParentNode, "TextAlignment"), label);

			//Action List
			XmlNode actionListNode = buttonNode.SelectSingleNode("ActionList");

			if (actionListNode != null)
			{
				UInt32 actionListId = GetElementNodeId(actionListNode);
				// Actions are read with this button as owner, so aliases inside are checked
				// against its chain and failed IR codes are logged with its label.
				ICfActionList actionList = ReadActionList(actionListId, item, page, activity);

				if (actionList != null)
					item.SetActionList(actionList);
			}

			// Button Launch Script
			item.ProntoScriptName = ConvertSpecialCharacters(GetNodeValue(buttonNode, "ScriptName"));
			item.ProntoScript = GetNodeValue(buttonNode, "Script");

			if (buttonNode.SelectSingleNode("ActiveScript") != null)
			{
				item.IsProntoScriptActive = true;
			}
			else
			{
				item.IsProntoScriptActive = false;
			}

			// The alias chains are reset once the button's action list is complete.
			buttonLinkList.Clear();
			keyLinkList.Clear();

			return item;
		}

		/// <summary>
		/// Builds a panel item from a PANEL node; panels get no action list, NoFill makes one
		/// transparent and its absence makes it opaque.
		/// </summary>
		private ICfPanelItem ReadPanelItem(XmlNode panelNode)
		{
			if (panelNode == null)
				return null;

			UInt32 id = GetElementNodeId(panelNode.ParentNode);

			if (id == 0)
				return null;

			ICfPanelItem item = dataManager.GetPanelItem(id);

			//Position
			item.Position = GetPositionFromString(GetNodeValue(panelNode, "Position"));

			//Dimension
			item.Dimension = GetDimensionFromString(GetNodeValue(panelNode, "Dimension"));

			//Background Color
			item.BackgroundColor = GetColorFromString(GetNodeValue(panelNode, "BGColor"));

			//Transparent
			if (panelNode.SelectSingleNode("NoFill") != null)
			{
				item.Transparent = true;
			}
			else
			{
				item.Transparent = false;
			}

			//Image Id
			XmlNode bitmapNode = panelNode.SelectSingleNode("Bitmap");

			if (bitmapNode != null)
			{
				item.ImageId = GetElementNodeId(bitmapNode);
			}

			//Label
			ICfLabel label = null;
			item.GetLabel(out label);

			label.Text = GetStringFromIdNode(panelNode.SelectSingleNode("Label"));

			//TextColor
			label.TextColor = GetColorFromString(GetNodeValue(panelNode, "TextColor"));

			//Font Height and Name
			ReadFont(GetNodeValue(panelNode, "Font"), label);

			//Text Alignment
			ReadTextAlignment(GetNodeValue(panelNode.ParentNode, "TextAlignment"), label);

			// Panel Launch Script
			item.ProntoScriptName = ConvertSpecialCharacters(GetNodeValue(panelNode, "ScriptName"));

			return item;
		}

		/// <summary>
		/// Builds the group for a FRAME node and reads its members from the frame's own Item
		/// references; members may be buttons, system-object buttons, panels or status fields, and
		/// a nested FRAME is not read as a group.
		/// </summary>
		private ICfGroupItem ReadGroupItem(XmlNode groupNode, ICfPage page, ICfActivity activity)
		{
			if (groupNode == null)
				return null;

			UInt32 id = GetElementNodeId(groupNode.ParentNode);

			if (id == 0)
				return null;

			ICfGroupItem item = dataManager.GetGroupItem(id);

			XmlNodeList nodeList = groupNode.SelectNodes("Item");
			XmlNode itemNode = null;
			ICfItem groupItem = null;

			foreach (XmlNode node in nodeList)
			{
				id = GetElementNodeId(node);

				if (id == 0)
					continue;

				itemNode = itemNodesHash[id] as XmlNode;

				if (itemNode == null)
					continue;

				if (itemNode.SelectSingleNode("BUTTON") != null)
				{
					if (itemNode.SelectSingleNode("SystemObject") != null)
					{
						groupItem = ReadButtonSystemObject(itemNode, activity);
					}
					else
					{
						groupItem = ReadButtonItem(itemNode.SelectSingleNode("BUTTON"), page, activity);
					}
				}
				else if (itemNode.SelectSingleNode("PANEL") != null)
				{
					groupItem = ReadPanelItem(itemNode.SelectSingleNode("PANEL"));
				}
				else if (itemNode.SelectSingleNode("STATUSFIELD") != null)
				{
					groupItem = ReadStatusFieldItem(itemNode.SelectSingleNode("STATUSFIELD"));
				}
				if (groupItem != null)
				{
					item.AddItem(groupItem);
				}
			}

			return item;
		}

		/// <summary>
		/// Builds a system item for a STATUSFIELD node; the child element picks its type, and with
		/// none of the listed children the type stays as the data manager set it.
		/// </summary>
		private ICfSystemItem ReadStatusFieldItem(XmlNode statusFieldNode)
		{
			if (statusFieldNode == null)
				return null;

			UInt32 id = GetElementNodeId(statusFieldNode.ParentNode);

			if (id == 0)
				return null;

			ICfSystemItem item = dataManager.GetSystemItem(id);

			//System Item Type
			if (statusFieldNode.SelectSingleNode("TIMESTATUS") != null)
			{
				item.Type = SystemItemType.TimeStatus;
			}
			else if (statusFieldNode.SelectSingleNode("DATESTATUS") != null)
			{
				item.Type = SystemItemType.DateStatus;
			}
			else if (statusFieldNode.SelectSingleNode("BATTERYLEVELSTATUS") != null)
			{
				item.Type = SystemItemType.BatteryLevelStatus;
			}
			else if (statusFieldNode.SelectSingleNode("ACTIONPLAYSTATUS") != null)
			{
				item.Type = SystemItemType.ActionPlayStatus;
			}
			else if (statusFieldNode.SelectSingleNode("ACTIVITYNAMESTATUS") != null)
			{
				item.Type = SystemItemType.ActivityNameStatus;
			}
			else if (statusFieldNode.SelectSingleNode("USBSTATUS") != null)
			{
				item.Type = SystemItemType.UsbStatus;
			}
			else if (statusFieldNode.SelectSingleNode("WIFISTATUS") != null)
			{
				item.Type = SystemItemType.WifiStatus;
			}
			else if (statusFieldNode.SelectSingleNode("PAGENUMBERSTATUS") != null)
			{
				item.Type = SystemItemType.PageNrStatus;
			}

			//Position
			item.Position = GetPositionFromString(GetNodeValue(statusFieldNode, "Position"));

			//Dimension
			item.Dimension = GetDimensionFromString(GetNodeValue(statusFieldNode, "Dimension"));

			//Background Color
			item.BackgroundColor = GetColorFromString(GetNodeValue(statusFieldNode, "BGColor"));

			//Image Id's
			UInt32 val = 0u;
			XmlNode bitmapNode = null;
			XmlNodeList bitmapNodes = statusFieldNode.SelectNodes("Bitmap");

			if (bitmapNodes != null)
			{
				// Every Bitmap with a non-zero id is added in order; only the first entry can
				// become the default, so a zero id there leaves no default.
				for (int i = 0; i < bitmapNodes.Count; i++)
				{
					bitmapNode = bitmapNodes[i];

					if (bitmapNode != null)
					{
						val = GetElementNodeId(bitmapNode);

						if (val != 0)
						{
							item.AddImageId(val);

							if (i == 0)
								item.DefaultImageId = val;
						}
					}
				}
			}

			//Label
			ICfLabel label = null;
			item.GetLabel(out label);

			//TextColor
			label.TextColor = GetColorFromString(GetNodeValue(statusFieldNode, "TextColor"));

			//Font Height and Name
			ReadFont(GetNodeValue(statusFieldNode, "Font"), label);

			//Text Alignment
			ReadTextAlignment(GetNodeValue(statusFieldNode.ParentNode, "TextAlignment"), label);

			return item;
		}

		/// <summary>
		/// Handles ITEM nodes whose button names a system object. FirmKey1 to FirmKey5 attach the
		/// matching system firm key to the system activity and return null, so nothing is added to
		/// the page; Settings returns a settings item, and any other name gives null.
		/// </summary>
		private ICfSystemItem ReadButtonSystemObject(XmlNode systemObjectNode, ICfActivity activity)
		{
			if (systemObjectNode == null)
				return null;

			string systemObjectName = GetNodeValue(systemObjectNode, "SystemObject");

			if (string.IsNullOrEmpty(systemObjectName))
				return null;

			//Hardkeynode
			XmlNode firmKeyNode = null;
			ICfKey hardKeyNode = null;

			//firmkey
			if (systemObjectName.Equals("FirmKey1", StringComparison.OrdinalIgnoreCase))
			{
				// The firm key node is looked up in the system module, whichever module's page
				// holds the button.
				firmKeyNode = GetKeyNodeFromKeyId(systemDeviceNode, KeyId.Firm1);
				hardKeyNode = GetKeyFromId(KeyId.Firm1, KeyType.HardKey, systemActivity);

				CreateFirmKey(systemObjectNode, firmKeyNode, hardKeyNode);
			}
			else if (systemObjectName.Equals("FirmKey2", StringComparison.OrdinalIgnoreCase))
			{
				firmKeyNode = GetKeyNodeFromKeyId(systemDeviceNode, KeyId.Firm2);
				hardKeyNode = GetKeyFromId(KeyId.Firm2, KeyType.HardKey, systemActivity);

				CreateFirmKey(systemObjectNode, firmKeyNode, hardKeyNode);
			}
			else if (systemObjectName.Equals("FirmKey3", StringComparison.OrdinalIgnoreCase))
			{
				firmKeyNode = GetKeyNodeFromKeyId(systemDeviceNode, KeyId.Firm3);
				hardKeyNode = GetKeyFromId(KeyId.Firm3, KeyType.HardKey, systemActivity);

				CreateFirmKey(systemObjectNode, firmKeyNode, hardKeyNode);
			}
			else if (systemObjectName.Equals("FirmKey4", StringComparison.OrdinalIgnoreCase))
			{
				firmKeyNode = GetKeyNodeFromKeyId(systemDeviceNode, KeyId.Firm4);
				hardKeyNode = GetKeyFromId(KeyId.Firm4, KeyType.HardKey, systemActivity);

				CreateFirmKey(systemObjectNode, firmKeyNode, hardKeyNode);
			}
			else if (systemObjectName.Equals("FirmKey5", StringComparison.OrdinalIgnoreCase))
			{
				firmKeyNode = GetKeyNodeFromKeyId(systemDeviceNode, KeyId.Firm5);
				hardKeyNode = GetKeyFromId(KeyId.Firm5, KeyType.HardKey, systemActivity);

				CreateFirmKey(systemObjectNode, firmKeyNode, hardKeyNode);
			}
			else if (systemObjectName.Equals("Settings", StringComparison.OrdinalIgnoreCase))
			{
				firmKeyNode = GetKeyNodeFromKeyId(systemDeviceNode, KeyId.Firm5);
				hardKeyNode = GetKeyFromId(KeyId.Firm5, KeyType.HardKey, systemActivity);

				return CreateSettingsItem(systemObjectNode);
			}

			return null;
		}

		/// <summary>
		/// Places a collected system firm key: finds it in systemFirmKeys by the hard key's KeyId,
		/// adds it to the system activity through ReadAndAddFirmKey, copies the button look from
		/// the system-object ITEM node, and registers that node in systemFirmKeyNodesHash so other
		/// modules' firm keys can copy it too.
		/// </summary>
		private void CreateFirmKey(XmlNode systemObjectNode, XmlNode keyNode, ICfKey hardKey)
		{
			if (systemObjectNode == null || keyNode == null || hardKey == null)
				return;

			//Find firmkey in systemdevice
			XmlNode firmKeyNode = null;
			ICfFirmKey firmKey = null;

			// The key node must hold a FIRMKEY child; a key without one is not placed.
			firmKeyNode = keyNode.SelectSingleNode("FIRMKEY");
			if (firmKeyNode == null)
				return;

			for (int i = 0; i < systemFirmKeys.Count; i++)
			{
				if (systemFirmKeys[i] != null && systemFirmKeys[i].KeyId == hardKey.KeyId)
				{
					firmKey = systemFirmKeys[i];
					break;
				}
			}

			// Without a collected firm key for this KeyId nothing is placed; past this point, a
			// refusal by ReadAndAddFirmKey also stops before the look is copied or the node
			// registered.
			if (firmKey == null)
				return;

			//ReadAndAdd
			if (!ReadAndAddFirmKey(firmKeyNode, firmKey, hardKey as ICfHardKey, systemActivity))
				return;

			//Position
			firmKey.Position = GetPositionFromString(GetNodeValue(systemObjectNode, "BUTTON/Position"));

			//Dimension
			firmKey.Dimension = GetDimensionFromString(GetNodeValue(systemObjectNode, "BUTTON/Dimension"));

			//Background Color Normal
			firmKey.BackgroundColor = GetColorFromString(GetNodeValue(systemObjectNode, "BUTTON/BGColor"));

			//Background Color Pressed
			firmKey.BackgroundColorPressed = GetColorFromString(GetNodeValue(systemObjectNode, "BUTTON/BGColorPressed"));

			//Image Id's
			XmlNode bitmapNode = systemObjectNode.SelectSingleNode("BUTTON/BitmapNormal");

			if (bitmapNode != null)
			{
				firmKey.ImageId = GetElementNodeId(bitmapNode);
			}

			bitmapNode = systemObjectNode.SelectSingleNode("BUTTON/BitmapPressed");

			if (bitmapNode != null)
			{
				firmKey.PressedImageId = GetElementNodeId(bitmapNode);
			}

			//Label
			ICfLabel label = null;
			firmKey.GetLabel(out label);

			//TextColor
			label.TextColor = GetColorFromString(GetNodeValue(systemObjectNode, "BUTTON/TextColor"));

			//Font Height and Name
			ReadFont(GetNodeValue(systemObjectNode, "BUTTON/Font"), label);

			//Text Alignment
			ReadTextAlignment(GetNodeValue(systemObjectNode, "TextAlignment"), label);

			//No Punch Through
			//System Objects have no flag for punch through

			//Keep in hashtable for property lookup
			systemFirmKeyNodesHash.Add(firmKey.KeyId, systemObjectNode);
		}

		/// <summary>
		/// Builds the settings item from the system-object ITEM node; the normal bitmap is added
		/// first and made default, the pressed bitmap second.
		/// </summary>
		private ICfSystemItem CreateSettingsItem(XmlNode systemObjectNode)
		{
			if (systemObjectNode == null)
				return null;

			UInt32 id = GetElementNodeId(systemObjectNode);
			// The settings item takes the ITEM node's own id, not a key id.
			ICfSystemItem item = dataManager.GetSystemItem(id);

			item.Type = SystemItemType.Settings;

			//Position
			item.Position = GetPositionFromString(GetNodeValue(systemObjectNode, "BUTTON/Position"));

			//Dimension
			item.Dimension = GetDimensionFromString(GetNodeValue(systemObjectNode, "BUTTON/Dimension"));

			//Background Color
			item.BackgroundColor = GetColorFromString(GetNodeValue(systemObjectNode, "BUTTON/BGColor"));

			//Image Id's, Normal
			XmlNode bitmapNode = systemObjectNode.SelectSingleNode("BUTTON/BitmapNormal");

			if (bitmapNode != null)
			{
				UInt32 bitmapId = GetElementNodeId(bitmapNode);
				item.AddImageId(bitmapId);

				//Normal bitmap is default
				item.DefaultImageId = bitmapId;
			}

			//Pressed
			bitmapNode = systemObjectNode.SelectSingleNode("BUTTON/BitmapPressed");

			if (bitmapNode != null)
			{
				UInt32 bitmapId = GetElementNodeId(bitmapNode);
				item.AddImageId(bitmapId);

			}

			//Label
			ICfLabel label = null;
			item.GetLabel(out label);

			//TextColor
			label.TextColor = GetColorFromString(GetNodeValue(systemObjectNode, "BUTTON/TextColor"));

			//Font Height and Name
			ReadFont(GetNodeValue(systemObjectNode, "BUTTON/Font"), label);

			//Text Alignment
			ReadTextAlignment(GetNodeValue(systemObjectNode, "TextAlignment"), label);

			return item;
		}

		/// <summary>
		/// Resolves an action list id through the cache, gets the list object from the data manager
		/// and fills it; null for id 0, an unknown id or no list.
		/// </summary>
		private ICfActionList ReadActionList(UInt32 actionListId, ICfElement item, ICfPage page, ICfActivity activity)
		{
			if (actionListId == 0)
				return null;

			//Get actionlist node
			XmlNode actionListNode = actionlistNodesHash[actionListId] as XmlNode;

			if (actionListNode == null)
				return null;

			ICfActionList list = dataManager.GetActionList(actionListId);

			if (list == null)
				return null;

			ReadAndAddActions(actionListNode, list, item, page, activity);

			return list;
		}

		/// <summary>
		/// Reads each Action reference of a list in order and adds the resulting actions. The child
		/// element of the cached ACTION node decides the kind, checked in the order below with the
		/// first match winning; ids of 0 or unknown ids are skipped.
		/// </summary>
		private void ReadAndAddActions(XmlNode actionListNode, ICfActionList actionList, ICfElement item, ICfPage page, ICfActivity activity)
		{
			if (actionListNode == null || actionList == null)
				return;

			XmlNodeList actionNodes = actionListNode.SelectNodes("Action");
			ICfAction action = null;
			Collection<ICfAction> links = null;
			UInt32 actionId = 0;
			XmlNode actionNodePointer = null;
			XmlNode jumpActionNode = null;
			XmlNode soundActionNode = null;
			XmlNode specialActionNode = null;
			XmlNode buttonLinkActionNode = null;
			XmlNode keyLinkActionNode = null;
			XmlNode delayActionNode = null;
			XmlNode relayActionNode = null;
			XmlNode serialActionNode = null;
			XmlNode dbIrCodeActionNode = null;
			XmlNode irCodeActionNode = null;
			XmlNode powerSenseStartNode = null;
			ICfDevice projectDevice = null;

			for (int i = 0; i < actionNodes.Count; i++)
			{
				actionId = GetElementNodeId(actionNodes[i]);
				if (actionId == 0)
					continue;

				actionNodePointer = actionNodesHash[actionId] as XmlNode;

				if (actionNodePointer == null)
					continue;

				action = null;
				if (links != null)
					links.Clear();
				links = null;

				// Jump Action
				if ((jumpActionNode = actionNodePointer.SelectSingleNode("JUMPALIAS")) != null)
				{
					action = ReadJumpAction(jumpActionNode, actionId);
                    if (action != null) actionList.AddAction(action);
				}
				// Sound Action
				else if ((soundActionNode = actionNodePointer.SelectSingleNode("SOUNDACTION")) != null)
				{
					action = ReadSoundAction(soundActionNode, actionId);
					if (action != null) actionList.AddAction(action);
				}
				// Special Action
				else if ((specialActionNode = actionNodePointer.SelectSingleNode("SPECIALACTION")) != null)
				{
					action = ReadSpecialAction(specialActionNode, actionId);
					if (action != null) actionList.AddAction(action);
				}
				// Button Link Action
				else if ((buttonLinkActionNode = actionNodePointer.SelectSingleNode("BUTTONALIAS")) != null)
				{
					// Button and key aliases do not add a link action: the actions of the
					// referenced list are copied into this list one by one.
					links = ReadButtonLinkAction(buttonLinkActionNode, actionId, item, page, activity);
					if (links != null)
						for (int j = 0; j < links.Count; j++)
							if (links[j] != null)
								actionList.AddAction(links[j]);
				}
				// Key Link Action
				else if ((keyLinkActionNode = actionNodePointer.SelectSingleNode("KEYALIAS")) != null)
				{
					links = ReadKeyLinkAction(keyLinkActionNode, actionId, item, page, activity);
					if (links != null)
						for (int j = 0; j < links.Count; j++)
							if (links[j] != null)
								actionList.AddAction(links[j]);
				}
				// Delay Action
				else if ((delayActionNode = actionNodePointer.SelectSingleNode("DELAY")) != null)
				{
					action = ReadDelayAction(delayActionNode, actionId);
					if (action != null) actionList.AddAction(action);
				}
				// Relay Action
				else if ((relayActionNode = actionNodePointer.SelectSingleNode("RELAY")) != null)
				{
					action = ReadRelayAction(relayActionNode, actionId);
					if (action != null) actionList.AddAction(action);
				}
				// Serial Action
				else if ((serialActionNode = actionNodePointer.SelectSingleNode("RS232")) != null)
				{
					action = ReadSerialAction(serialActionNode, actionId);
					if (action != null) actionList.AddAction(action);
				}
				// DB Code
				else if ((dbIrCodeActionNode = actionNodePointer.SelectSingleNode("IRCODE/MYDBCODE")) != null)
				{
					// A database IR code that cannot be resolved is logged against the owning
					// button or hard key instead of being added.
					action = ReadDbIrCodeAction(dbIrCodeActionNode, actionId);
					if (action != null)
					{
						actionList.AddAction(action);
					}
					else // Custom DB Code logging
					{
						ICfButtonItem button = item as ICfButtonItem;

						if (button != null)
						{
							LogBasicIrCode(dbIrCodeActionNode, activity, page, button, true);
						}

						ICfHardKey hardKey = item as ICfHardKey;

						if (hardKey != null)
						{
							LogBasicIrCode(dbIrCodeActionNode, activity, hardKey, true);
						}
					}
				}
				// Basic Code
				else if ((irCodeActionNode = actionNodePointer.SelectSingleNode("IRCODE/BASICIRCODE")) != null)
				{
					// Basic IR codes use the device ReadDevice created for this activity; with
					// none, ReadIrCodeAction returns null and the code is logged.
					projectDevice = activityDeviceHash[activity] as ICfDevice;
					action = ReadIrCodeAction(irCodeActionNode, actionId, false, projectDevice);

					if (action != null)
					{
						actionList.AddAction(action);
					}
					else // Custom IR Code logging
					{
						ICfButtonItem button = item as ICfButtonItem;

						if (button != null)
						{
							LogBasicIrCode(irCodeActionNode, activity, page, button, false);
						}

						ICfHardKey hardKey = item as ICfHardKey;

						if (hardKey != null)
						{
							LogBasicIrCode(irCodeActionNode, activity, hardKey, false);
						}
					}
				}
				// PowerSense Action
				else if ((powerSenseStartNode = actionNodePointer.SelectSingleNode("POWERSENSE/START")) != null)
				{
					projectDevice = activityDeviceHash[activity] as ICfDevice;
					// A power-sense block consumes the entries after its START: i is passed by
					// reference and advanced over the entries the block reads, so this loop
					// continues after them.
					links = ReadPowerSense(powerSenseStartNode, actionId, actionNodes, ref i, projectDevice);

					for (int j = 0; j < links.Count; j++)
						if (links[j] != null)
							actionList.AddAction(links[j]);
				}
			}
		}

		/// <summary>
		/// A JUMPALIAS becomes a page jump; ModuleRef and PageRef give the target activity and page
		/// ids, and a missing reference leaves that id unchanged.
		/// </summary>
		private ICfJumpAction ReadJumpAction(XmlNode jumpActionNode, uint id)
		{
			if (jumpActionNode == null || id == 0)
				return null;

			//Get action and cast to jumpaction
			ICfJumpAction jumpAction = dataManager.GetJumpAction(id);

			if (jumpAction == null)
				return null;

			//Jump Page
			jumpAction.JumpType = JumpActionType.Page;

			//Device Id
			XmlNode moduleNode = jumpActionNode.SelectSingleNode("ModuleRef");

			if (moduleNode != null)
			{
				jumpAction.ActivityId = GetElementNodeId(moduleNode);
			}

			//Page Id
			XmlNode pageNode = jumpActionNode.SelectSingleNode("PageRef");

			if (pageNode != null)
			{
				jumpAction.PageId = GetElementNodeId(pageNode);
			}

			return jumpAction;
		}

		/// <summary>
		/// A sound action only carries a file name, converted like other text; a missing FileName
		/// gives an empty name.
		/// </summary>
		private ICfSoundAction ReadSoundAction(XmlNode soundActionNode, uint id)
		{
			if (soundActionNode == null || id == 0)
				return null;

			//Get action and cast to soundaction
			ICfSoundAction soundAction = dataManager.GetSoundAction(id);

			if (soundAction == null)
				return null;

			//Name
			string value = ConvertSpecialCharacters(GetNodeValue(soundActionNode, "FileName"));
			soundAction.FileName = value;

			return soundAction;
		}

		/// <summary>
		/// Special actions reuse the jump action type with a navigation kind taken from the node
		/// text; empty text gives null, and unrecognised text returns the action with its JumpType
		/// unchanged.
		/// </summary>
		private ICfJumpAction ReadSpecialAction(XmlNode specialActionNode, uint id)
		{
			if (specialActionNode == null || id == 0)
				return null;

			ICfJumpAction action = null;
			string value = specialActionNode.InnerText;

			if (!string.IsNullOrEmpty(value))
			{
				//Get action and cast to jumpaction
				action = dataManager.GetJumpAction(id);

				if (action == null)
					return null;

				if (value.Equals("Page Up", StringComparison.OrdinalIgnoreCase))
				{
					action.JumpType = JumpActionType.PageUp;
				}
				else if (value.Equals("Page Down", StringComparison.OrdinalIgnoreCase))
				{
					action.JumpType = JumpActionType.PageDown;
				}
				else if (value.Equals("Home", StringComparison.OrdinalIgnoreCase))
				{
					action.JumpType = JumpActionType.Home;
				}
				else if (value.Equals("Browse Backward", StringComparison.OrdinalIgnoreCase))
				{
					action.JumpType = JumpActionType.BrowseBackward;
				}
				else if (value.Equals("Browse Forward", StringComparison.OrdinalIgnoreCase))
				{
					action.JumpType = JumpActionType.BrowseForward;
				}
			}

			return action;
		}

		/// <summary>
		/// The delay is the node text as an unsigned number; empty text leaves it unchanged and
		/// non-numeric text throws.
		/// </summary>
		private ICfDelayAction ReadDelayAction(XmlNode delayActionNode, uint id)
		{
			if (delayActionNode == null || id == 0)
				return null;

			//Get action and cast to delayaction
			ICfDelayAction delayAction = dataManager.GetDelayAction(id);
	
			if (delayAction == null)
				return null;

			string value = delayActionNode.InnerText;

			if (!string.IsNullOrEmpty(value))
			{
				delayAction.Delay = XmlConvert.ToUInt32(value);
			}

			return delayAction;
		}

		/// <summary>
		/// Follows a BUTTONALIAS to the referenced button's action list and returns that list's
		/// actions, or null when the reference, the button node or its list is missing or the list
		/// is empty.
		/// </summary>
		private Collection<ICfAction> ReadButtonLinkAction(XmlNode buttonLinkActionNode, uint id, ICfElement item, ICfPage page, ICfActivity activity)
		{
			if (buttonLinkActionNode == null || id == 0)
				return null;
			
			//Get button id
			uint buttonId = GetElementNodeId(buttonLinkActionNode.SelectSingleNode("ButtonRef"));

			if (buttonId == 0)
				return null;

			//Check for loops
			if (buttonLinkList.Contains(buttonId))
				return null;

			// The chain works as a stack: the id is pushed before reading the target and removed
			// after, so two aliases to the same button in one list are both followed while a cycle
			// is cut. Button 10 aliases 20 and 20 aliases 10: the chain holds 10, then 10 and 20,
			// and the alias back to 10 is refused.
			buttonLinkList.Add(buttonId);

			//Get button node
			XmlNode buttonNode = itemNodesHash[buttonId] as XmlNode;

			// The early returns after the push leave the id on the chain until the owning button
			// or key resets it.
			if (buttonNode == null)
				return null;

			//Get actionlist node
			uint actionListId = GetElementNodeId(buttonNode.SelectSingleNode("BUTTON/ActionList"));

			if (actionListId == 0)
				return null;

			// The nested list is read with the original owner, page and activity, not the target
			// button.
			ICfActionList actionList = ReadActionList(actionListId, item, page, activity);

			buttonLinkList.Remove(buttonId);

			if (actionList == null)
				return null;

			Collection<ICfAction> actions = null;
			actionList.GetActions(out actions);

			if (actions == null || actions.Count == 0)
				return null;

			//Actions of button are supposed to be put inside the action
			return actions;
		}

		/// <summary>
		/// Follows a KEYALIAS to a key of a module and returns the actions of its HARDKEY list, or
		/// of its FIRMKEY list when there is no hard key list.
		/// </summary>
		private Collection<ICfAction> ReadKeyLinkAction(XmlNode keyLinkActionNode, uint id, ICfElement item, ICfPage page, ICfActivity activity)
		{
			if (keyLinkActionNode == null || id == 0)
				return null;

			//Get device id
			uint deviceId = GetElementNodeId(keyLinkActionNode.SelectSingleNode("ModuleRef"));

			if (deviceId == 0)
				return null;

			//Get KeyId
			string keyString = GetNodeValue(keyLinkActionNode, "KeyId");

			if (string.IsNullOrEmpty(keyString))
				return null;

			KeyId keyId = (KeyId)XmlConvert.ToUInt32(keyString);

			if (keyId == KeyId.Invalid)
				return null;

			//Check for loops
			uint key = deviceId * 100 + (uint)keyId;

			// The value uses the same formula as ReadAndAddHardKey, so an alias that leads back to
			// a key already on the chain is refused.
			if (keyLinkList.Contains(key))
				return null;

			keyLinkList.Add(key);

			//Find the whole key node
			XmlNode keyNode = GetKeyNodeFromKeyId(deviceNodesHash[deviceId] as XmlNode, keyId);

			// An uncached module id reaches GetKeyNodeFromKeyId as null and ends here.
			if (keyNode == null)
				return null;

			//Get actionlist node; is hard key or firm key aware
			uint actionListId = 0;
			ICfActionList actionList = null;

			// A hard key action list is preferred; a firm key list is used only when the hard key
			// list id is 0.
			if ((actionListId = GetElementNodeId(keyNode.SelectSingleNode("HARDKEY/KeyActionList"))) != 0)
			{
				actionList = ReadActionList(actionListId, item, page, activity);
			}
			else if ((actionListId = GetElementNodeId(keyNode.SelectSingleNode("FIRMKEY/KeyActionList"))) != 0)
			{
				actionList = ReadActionList(actionListId, item, page, activity);
			}
			else
			{
				return null;
			}
			
			keyLinkList.Remove(key);

			if (actionList == null)
				return null;

			Collection<ICfAction> actions = null;
			actionList.GetActions(out actions);

			//Actions of key are supposed to be put inside the action
			return actions;
		}

		/// <summary>
		/// Relay action from a RELAY node, with extender, port and command; returns null for id 0
		/// or when the data manager gives no action.
		/// </summary>
		private ICfRelayAction ReadRelayAction(XmlNode relayActionNode, uint id)
		{
			if (relayActionNode == null || id == 0)
				return null;

			//Get action and cast to softrelayaction
			ICfRelayAction relayAction = dataManager.GetRelayAction(id);

			if (relayAction == null)
				return null;

			//Extender
			XmlNode extenderNode = relayActionNode.SelectSingleNode("Extender");

			if (extenderNode != null)
				relayAction.ExtenderId = GetElementNodeId(extenderNode);
			
			//Port
			ExtenderPort port = ReadExtenderPort(relayActionNode.SelectSingleNode("Port"));

			// A port number of 0, as from a missing Port element or PortNumber attribute, becomes
			// relay port 1.
			if (port.Number == 0)
			{
				port.Type = PortType.Relay;
				port.Number = 1;
			}

			relayAction.ExtenderPort = port;

			//Command
			if (relayActionNode.SelectSingleNode("Command/Open") != null)
			{
				// Open, Close or Toggle is chosen by child element; with none the command is left
				// unchanged.
				relayAction.Command = RelayCommand.Open;
			}
			else if (relayActionNode.SelectSingleNode("Command/Close") != null)
			{
				relayAction.Command = RelayCommand.Close;
			}
			else if (relayActionNode.SelectSingleNode("Command/Toggle") != null)
			{
				relayAction.Command = RelayCommand.Toggle;
			}

			return relayAction;
		}

		/// <summary>
		/// Turns an RS232 action into a function action on a serial device. The device is requested
		/// with the localized unknown brand and type and a model text built from extender and port,
		/// so actions on the same extender port pass identical arguments; its port settings and a
		/// serial function for the command string are then filled.
		/// </summary>
		private ICfFunctionAction ReadSerialAction(XmlNode serialActionNode, uint id)
		{
			if (serialActionNode == null || id == 0)
				return null;

			// Extender Id
			ExtenderId extenderId = ExtenderId.Invalid;
			uint extenderNodeId = 0;

			XmlNode extenderNode = serialActionNode.SelectSingleNode("Extender");

			if(extenderNode != null)
			{
				extenderNodeId = GetElementNodeId(extenderNode);
				// The extender number shown in the model text is the one the data manager holds
				// for that extender id.
				extenderId = dataManager.GetExtender(extenderNodeId).ExtenderId;
			}

			// Port
			ExtenderPort extenderPort = ReadExtenderPort(serialActionNode.SelectSingleNode("Port"));

			// A port number of 0 becomes serial port 1.
			if (extenderPort.Number == 0)
			{
				extenderPort.Type = PortType.Serial;
				extenderPort.Number = 1;
			}

			//Create unknown device for unknown brand, unknown device type and other such
			//parameters

			string model = "";
			// Extender 2 and port 1 give Connected to Extender 2 Port 1; without an Extender
			// element the extender stays Invalid and the unknown-extender text is used.
			if (extenderId == ExtenderId.Invalid)
			{
				model = string.Format("Connected to Unknown Extender Port {0}", extenderPort.Number);
			}
			else
			{
				model = string.Format("Connected to Extender {0} Port {1}", (uint)extenderId, extenderPort.Number);
			}

			string brand = Program.RM.GetString("UnknownBrandName");
			string deviceType = Program.RM.GetString("UnknownDeviceTypeName");
			
			ICfDevice dbDevice = dataManager.GetDevice(brand, deviceType, model, DeviceControlType.Serial);

			if (dbDevice == null)
			{
				return null;
			}

			dbDevice.ExtenderId = extenderNodeId;
			dbDevice.ExtenderPort = extenderPort;

			//Serial Port Settings
			DevicePortSettings settings;
			settings = new DevicePortSettings();

			//BaudRate
			string value = GetNodeValue(serialActionNode, "Speed");

			if (!string.IsNullOrEmpty(value))
			{
				uint number = XmlConvert.ToUInt32(value);

				// Only the listed baud rates are accepted; any other number keeps the value of the
				// new settings.
				switch (number)
				{
					case 2400:
						settings.BaudRate = Rs232BaudRate.BaudRate2400;
						break;
					case 4800:
						settings.BaudRate = Rs232BaudRate.BaudRate4800;
						break;
					case 9600:
						settings.BaudRate = Rs232BaudRate.BaudRate9600;
						break;
					case 14400:
						settings.BaudRate = Rs232BaudRate.BaudRate14400;
						break;
					case 19200:
						settings.BaudRate = Rs232BaudRate.BaudRate19200;
						break;
					case 28800:
						settings.BaudRate = Rs232BaudRate.BaudRate28800;
						break;
					case 31250:
						settings.BaudRate = Rs232BaudRate.BaudRate31250;
						break;
					case 38400:
						settings.BaudRate = Rs232BaudRate.BaudRate38400;
						break;
					case 57600:
						settings.BaudRate = Rs232BaudRate.BaudRate57600;
						break;
					case 115200:
						settings.BaudRate = Rs232BaudRate.BaudRate115200;
						break;
					default:
						break;
				}
			}

			//Databits
			value = GetNodeValue(serialActionNode, "Databits");

			if (!string.IsNullOrEmpty(value))
			{
				uint number = XmlConvert.ToUInt32(value);

				switch (number)
				{
					case 7:
						settings.Databits = Rs232Databits.Databit7;
						break;
					case 8:
						settings.Databits = Rs232Databits.Databit8;
						break;
					default:
						break;
				}
			}

			//Parity
			value = GetNodeValue(serialActionNode, "Parity");

			if (!string.IsNullOrEmpty(value))
			{
				if (value.Equals("Even", StringComparison.OrdinalIgnoreCase))
				{
					settings.Parity = Rs232Parity.Even;
				}
				else if (value.Equals("Odd", StringComparison.OrdinalIgnoreCase))
				{
					settings.Parity = Rs232Parity.Odd;
				}
			}

			//Stopbits
			value = GetNodeValue(serialActionNode, "Stopbits");

			if (!string.IsNullOrEmpty(value))
			{
				uint number = XmlConvert.ToUInt32(value);

				switch (number)
				{
					case 1:
						settings.Stopbits = Rs232Stopbits.Stopbit1;
						break;
					case 2:
						settings.Stopbits = Rs232Stopbits.Stopbit2;
						break;
					default:
						break;
				}
			}

			// The settings built here replace whatever port settings the device had.
			dbDevice.PortSettings = settings;

			//Serial Function
			//Get CommandString
			value = GetNodeValue(serialActionNode, "CommandString");

			ICfSerialFunction dbSerFunc = dataManager.GetAndAddSerialFunction(dbDevice, value);

			//Serialfunction exception
			if (dbSerFunc == null)
			{
				return null;
			}

			//serial function name
			dbSerFunc.Name = GetStringFromIdNode(serialActionNode.SelectSingleNode("Name"));

			//If no name is found, add a name
			if (dbSerFunc.Name == string.Empty)
			{
				// A missing or unknown Name string gives an empty name, replaced by a fixed
				// default.
				dbSerFunc.Name = "Serial Function";
			}

			//NumberOfTimes
			value = GetNodeValue(serialActionNode, "NumberOfTimes");

			if (!string.IsNullOrEmpty(value))
			{
				uint number = XmlConvert.ToUInt32(value);

				// NumberOfTimes 1 means send once; any other number, including 0, turns repeat on.
				if (number == 1)
				{
					dbSerFunc.CommandRepeat = false;
				}
				else
				{
					dbSerFunc.CommandRepeat = true;
				}
			}

			//RepeatDelay
			value = GetNodeValue(serialActionNode, "RepeatDelay");

			if (!string.IsNullOrEmpty(value))
			{
				dbSerFunc.CommandRepeatDelay = XmlConvert.ToUInt32(value);
			}

			//CommandType
			if (serialActionNode.SelectSingleNode("ASCII") != null)
			{
				// An ASCII child selects ASCII; otherwise the command string is treated as hex.
				dbSerFunc.CommandType = SerialCommandType.Ascii;
			}
			else
			{
				dbSerFunc.CommandType = SerialCommandType.Hex;
			}

			//Get function action
			ICfFunctionAction dbFunctionAction = dataManager.GetFunctionAction(id);

			// The function action ties the action id to the device and the serial function.
			dbFunctionAction.DeviceId = dbDevice.Id;
			dbFunctionAction.FunctionId = dbSerFunc.Id;

			return dbFunctionAction;
		}

		/// <summary>
		/// Resolves the device of a MYDBCODE action from its Brand, Device and Model string ids and
		/// reads the code against it; an unknown device makes ReadIrCodeAction return null.
		/// </summary>
		private ICfFunctionAction ReadDbIrCodeAction(XmlNode irCodeActionNode, uint id)
		{
			if (irCodeActionNode == null || id == 0)
				return null;

			//Device info
			string brand = GetStringFromIdNode(irCodeActionNode.SelectSingleNode("Brand"));
			string device = GetStringFromIdNode(irCodeActionNode.SelectSingleNode("Device"));
			string model = GetStringFromIdNode(irCodeActionNode.SelectSingleNode("Model"));

			ICfDevice dbDevice = dataManager.GetDevice(brand, device, model, DeviceControlType.IR);

			return ReadIrCodeAction(irCodeActionNode, id, true, dbDevice);
		}

		// use a pass in device for all IR Actions, therefore ProjectDevice does not need to be returned for other code
        private ICfFunctionAction ReadIrCodeAction(XmlNode irCodeActionNode, uint id, bool dbCode, ICfDevice projectDevice)
		{
			// Adds the Code text as an IR function of the given device and returns a function
			// action pointing at it; null without a device or function. Database codes take their
			// name from Function, basic codes from Name.
			if (irCodeActionNode == null || id == 0)
				return null;

            if (projectDevice == null)
                return null;

			//IR Code
			string value = GetNodeValue(irCodeActionNode, "Code");

			//Is code protected
			bool isProtected = false;

			if (irCodeActionNode.SelectSingleNode("PROTECTED") != null)
			{
				isProtected = true;
			}

			// The function is created on the device from the code text and the protection flag; a
			// null result ends the read.
			ICfIrFunction irFunction = dataManager.GetAndAddIrFunction(projectDevice, value, isProtected);

			if (irFunction == null)
				return null;

			//Function Name
			if (dbCode)
			{
				irFunction.Name = GetStringFromIdNode(irCodeActionNode.SelectSingleNode("Function"));
			}
			else
			{
				irFunction.Name = GetStringFromIdNode(irCodeActionNode.SelectSingleNode("Name"));
			}

			//Duration
			IrDuration duration;

			XmlNode wpNode = irCodeActionNode.SelectSingleNode("Duration/WhilePressed");

			// WhilePressed gives that type with duration 0; otherwise a Duration/Duration number
			// is used, and with neither the function's duration is left unchanged.
			if (wpNode != null)
			{
				duration.Type = IrDurationType.WhilePressed;
				duration.Duration = 0;
				irFunction.IrDuration = duration;
			}
			else
			{
				XmlNode durNode = irCodeActionNode.SelectSingleNode("Duration/Duration");

				if (durNode != null)
				{
					duration.Type = IrDurationType.Duration;
					duration.Duration = XmlConvert.ToUInt32(durNode.InnerText);
					irFunction.IrDuration = duration;
				}
			}

			//Get function action
			ICfFunctionAction ircodeAction = dataManager.GetFunctionAction(id);

			ircodeAction.DeviceId = projectDevice.Id;
			ircodeAction.FunctionId = irFunction.Id;

			return ircodeAction;
		}

		/// <summary>
		/// Reads a POWERSENSE block that starts at the current entry and runs until an ACTION node
		/// with POWERSENSE/END. Port and the Test/On flag come from the START node's parent; each
		/// IR or database IR code inside gets its own power-sense object with that port and flag
		/// plus the first DELAY found after it. Delays are attached, not returned, and other
		/// entries are skipped.
		/// </summary>
		private Collection<ICfAction> ReadPowerSense(XmlNode powerSenseStartNode, uint id, XmlNodeList actionIdNodeList, ref int i, ICfDevice projectDevice)
		{
			if (powerSenseStartNode == null || id == 0 || actionIdNodeList == null)
				return null;

			ICfPowerSense dbPowerSense = dataManager.GetPowerSense(id);

			if (dbPowerSense == null)
				return null;

			Collection<ICfAction> actionCollection = new Collection<ICfAction>();

			//Port
			dbPowerSense.ExtenderPort = ReadExtenderPort(powerSenseStartNode.ParentNode.SelectSingleNode("Port"));

			if (powerSenseStartNode.ParentNode.SelectSingleNode("Test/On") != null)
			{
				dbPowerSense.PortOn = true;
			}
			else
			{
				dbPowerSense.PortOn = false;
			}

			XmlNode actionNode = null;
			uint actionId = 0;

			XmlNode delayActionNode = null;
			XmlNode dbIrCodeActionNode = null;
			XmlNode irCodeActionNode = null;

			ICfFunctionAction function = null;
			ICfDelayAction delayAction = null;

			// This loop advances the caller's i; an id of 0 or the end of the list stops it.
			do
			{
				++i;

				if (i >= actionIdNodeList.Count)
					break;

				actionId = GetElementNodeId(actionIdNodeList[i]);

				if (actionId == 0)
					break;

				actionNode = actionNodesHash[actionId] as XmlNode;

				if (actionNode != null)
				{
					int j = 0;

					// DB
					if ((dbIrCodeActionNode = actionNode.SelectSingleNode("IRCODE/MYDBCODE")) != null)
					{
						function = ReadDbIrCodeAction(dbIrCodeActionNode, actionId);

						if (function != null)
						{
							// The power-sense object is requested under the function action's id.
							ICfPowerSense functionPowerSense = dataManager.GetPowerSense(function.Id);

							if (functionPowerSense != null)
							{
								functionPowerSense.ExtenderPort = dbPowerSense.ExtenderPort;
								functionPowerSense.PortOn = dbPowerSense.PortOn;

								j = i;

								// Looks ahead with j without moving i, stopping at the first
								// DELAY, an END entry or the end of the list. The scan reuses
								// actionNode, so the outer END test sees the last node it looked
								// at: for START, IR1, DELAY, IR2, END, IR1 takes the delay, IR2's
								// scan reaches END and the block ends with i on IR2; the caller
								// then steps to END, which matches no action kind.
								do
								{
									++j;

									if (j >= actionIdNodeList.Count)
										break;

									actionId = GetElementNodeId(actionIdNodeList[j]);

									if (actionId == 0)
										break;


									actionNode = actionNodesHash[actionId] as XmlNode;

									if (actionNode != null)
									{
										if ((delayActionNode = actionNode.SelectSingleNode("DELAY")) != null)
										{
											delayAction = ReadDelayAction(delayActionNode, actionId);

											if (delayAction != null)
											{
												functionPowerSense.SetDelayAction(delayAction);
												break;
											}
										}
									}
								} while (actionNode.SelectSingleNode("POWERSENSE/END") == null);

								// Only functions that got a power-sense object are marked; the
								// function is returned either way.
								function.UsesPowerSense = true;
								function.SetPowerSense(functionPowerSense);
							}

							actionCollection.Add(function as ICfAction);
						}
					}
					//IR
					else if ((irCodeActionNode = actionNode.SelectSingleNode("IRCODE/BASICIRCODE")) != null)
					{
						function = ReadIrCodeAction(irCodeActionNode, actionId, false, projectDevice);

						if (function != null)
						{
							ICfPowerSense functionPowerSense = dataManager.GetPowerSense(function.Id);

							if (functionPowerSense != null)
							{
								functionPowerSense.ExtenderPort = dbPowerSense.ExtenderPort;
								functionPowerSense.PortOn = dbPowerSense.PortOn;

								j = i;

								do
								{
									++j;

									if (j >= actionIdNodeList.Count)
										break;

									actionId = GetElementNodeId(actionIdNodeList[j]);

									if (actionId == 0)
										break;

									actionNode = actionNodesHash[actionId] as XmlNode;

									if (actionNode != null)
									{
										if ((delayActionNode = actionNode.SelectSingleNode("DELAY")) != null)
										{
											delayAction = ReadDelayAction(delayActionNode, actionId);

											if (delayAction != null)
											{
												functionPowerSense.SetDelayAction(delayAction);
												break;
											}
										}
									}
								} while (actionNode.SelectSingleNode("POWERSENSE/END") == null);

								function.UsesPowerSense = true;
								function.SetPowerSense(functionPowerSense);
							}

							actionCollection.Add(function as ICfAction);
						}
					}
				}

			} while (actionNode.SelectSingleNode("POWERSENSE/END") == null);

			return actionCollection; 
		}

		/// <summary>
		/// Copies the root UserComments text, converted, into the data manager; without the element
		/// the comments become empty.
		/// </summary>
		private void ReadUserComments()
		{
			XmlNode userCommentNode = doc.SelectSingleNode("/ConfigurationFile/Roots/ROOT/UserCF/UserComments");

			if (userCommentNode == null)
			{
				dataManager.UserComments = "";
				return;
			}

			dataManager.UserComments = ConvertSpecialCharacters(userCommentNode.InnerText);
		}

		// Logging functions
		private void LogHiddenDevice(XmlNode deviceNode)
		{
			messagelog.LogMessage(string.Format("Hidden device \"{0}\" has been dropped",GetStringFromIdNode(deviceNode.SelectSingleNode("Name"))));
		}

		/// <summary>
		/// Writes a block about a button's IR code that could not be imported: a header naming
		/// button, page and activity, with Unknown for empty names, then the function name, the
		/// code and a blank line.
		/// </summary>
		private void LogBasicIrCode(XmlNode irCodeActionNode, ICfActivity activity, ICfPage page, ICfButtonItem button, bool dbCode)
		{
			// Log header
			string buttonText = "Unknown";
			string pageName = "Unknown";
			string activityName = "Unknown";
			ICfLabel label;
			button.GetLabel(out label);

			if (!string.IsNullOrEmpty(label.Text))
			{
				buttonText = label.Text;	
			}

			if (!string.IsNullOrEmpty(activity.Name))
			{
				activityName = activity.Name;
			}

			if (!string.IsNullOrEmpty(page.Name))
			{
				pageName = page.Name;
			}

			messagelog.LogMessage(string.Format("Custom IR Code in button \"{0}\" on page \"{1}\" of activity \"{2}\" could not be imported" , buttonText, pageName, activityName));

			// Log function info
			messagelog.LogMessage("");
			
			//Function Name
			if (dbCode)
			{
				messagelog.LogMessage(GetStringFromIdNode(irCodeActionNode.SelectSingleNode("Function")));
			}
			else
			{
				messagelog.LogMessage(GetStringFromIdNode(irCodeActionNode.SelectSingleNode("Name")));
			}

			string irCode = GetNodeValue(irCodeActionNode, "Code");

			char[] seps = { ' ' };
			string[] split = irCode.Split(seps);

			string line = "";
			int i = 0;

			// The code is split on single spaces and written 16 tokens per line: 40 tokens give
			// lines of 16, 16 and 8. Consecutive spaces give empty tokens, which count too.
			for(int j = 0; j < split.Length; j++)
			{
				if(i > 0) 
					line += " ";

				line += split[j];

				i++;

				if (i == 16)
				{
					messagelog.LogMessage(line);
					line = "";
					i = 0;
				}
			}

			if (i != 0)
			{
				messagelog.LogMessage(line);
			}
			
			messagelog.LogMessage("");
		}

		/// <summary>
		/// Hard key variant: the header names the key by its KeyId name, and the code is written on
		/// a single line.
		/// </summary>
		private void LogBasicIrCode(XmlNode irCodeActionNode, ICfActivity activity, ICfHardKey hardKey, bool dbCode)
		{
			// Log header
			string keyId = "Unknown";
			string activityName = "Unknown";

			if (!string.IsNullOrEmpty(hardKey.KeyId.ToString()))
			{
				keyId = hardKey.KeyId.ToString();	
			}

			if (!string.IsNullOrEmpty(activity.Name))
			{
				activityName = activity.Name;
			}

			messagelog.LogMessage(string.Format("Custom IR Code in HardKey \"{0}\" of activity \"{1}\" could not be imported" , keyId, activityName));
			
			// Log function info
			messagelog.LogMessage("");
			
			//Function Name
			if (dbCode)
			{
				messagelog.LogMessage(GetStringFromIdNode(irCodeActionNode.SelectSingleNode("Function")));
			}
			else
			{
				messagelog.LogMessage(GetStringFromIdNode(irCodeActionNode.SelectSingleNode("Name")));
			}

			messagelog.LogMessage(GetNodeValue(irCodeActionNode, "Code"));

			messagelog.LogMessage("");
		}

		//
		// Util functions
		//

		private string ConvertSpecialCharacters(string str)
		{
			// Replaces each \x escape and the two hex digits after it with one character; null
			// stays null. Codes below 128 are kept, a code inside start..end has offset added, and
			// any other code of 128 or more is shifted by 61440. With range 160 to 175 and offset
			// 256, A\xA5 becomes A followed by char 421, and \x41B becomes AB.
			if (str == null)
				return null;

			string[] separator = { "\\x" };
			string ret = null;
			string value = null;

			int curPos = 0;

			try
			{
				string[] buffer = str.Split(separator, StringSplitOptions.None);

				// The text before the first escape is copied unchanged.
				ret += buffer[0];

				for (int i = 1; i < buffer.Length; ++i)
				{
					// curPos tracks the escape matching buffer[i]; it is moved past the backslash
					// so the next IndexOf finds the following escape.
					curPos = str.IndexOf(@"\x", curPos);
					value = str.Substring(curPos + 2, 2);
					int temp = int.Parse(value, System.Globalization.NumberStyles.HexNumber);

					if (temp >= 128)
					{
						if (temp >= start && temp <= end)
						{
							temp += offset;
						}
						else
						{
							temp += 61440;
						}
					}

					ret += (char)temp;
					ret += buffer[i].Substring(2, buffer[i].Length - 2);
					++curPos;
				}

			}
			catch
			{
				// On a short or non-hex escape the text converted so far is returned and the rest
				// dropped, so ab\x4 yields ab.
				return ret;
			}

			return ret;
		}

		/// <summary>
		/// Parses x y into a Point: 12 40 gives (12, 40). Parsing stops at the first failure, so 12
		/// gives (12, 0) and empty text gives (0, 0).
		/// </summary>
		private Point GetPositionFromString(string value)
		{
			Point pos = new Point(0, 0);

			try
			{
				string[] buffer = value.Split(' ');

				pos.X = int.Parse(buffer[0]);
				pos.Y = int.Parse(buffer[1]);

			}
			catch (Exception)
			{
				// Just use default values
			}

			return pos;
		}

		/// <summary>
		/// Same rules as GetPositionFromString, for width and height: 80 30 gives 80 by 30.
		/// </summary>
		private Size GetDimensionFromString(string value)
		{
			Size dim = new Size(0, 0);

			try
			{
				string[] buffer = value.Split(' ');

				dim.Width = int.Parse(buffer[0]);
				dim.Height = int.Parse(buffer[1]);

			}
			catch (Exception)
			{
				// Just use default values
			}

			return dim;
		}
		
		/// <summary>
		/// Inner text of the first node at a relative XPath; an empty string, never null, when the
		/// node, path or match is missing, which is why callers test with IsNullOrEmpty.
		/// </summary>
		private string GetNodeValue(XmlNode node, string path)
		{
			if (node == null || string.IsNullOrEmpty(path))
				return "";

			XmlNode subNode = node.SelectSingleNode(path);

			if (subNode != null)
				return subNode.InnerText;

			return "";
		}

		private string GetAttributeValue(XmlNode node, int index)
		{
			if (node == null)
				return "";

			XmlNode attNode = node.Attributes.Item(index);

			if (attNode == null)
				return "";

			return attNode.Value;
		}
		
		/// <summary>
		/// Linear search of the activity's keys for the first one of the given type and KeyId; null
		/// when none matches. The activity must not be null.
		/// </summary>
		private ICfKey GetKeyFromId(KeyId keyId, KeyType type, ICfActivity activity)
        {
            System.Collections.ObjectModel.Collection<ICfKey> keyCollection;
            activity.GetKeys(out keyCollection);

            for (int i=0; i<keyCollection.Count; i++)
            {
                if (keyCollection[i].Type == type)
                {
                    if (keyCollection[i].KeyId == keyId)
                    {
                        return keyCollection[i];
                    }
                }
            }
            
            return null;
        }

		/// <summary>
		/// Builds a port from a Port node: the child element picks the type and the PortNumber
		/// attribute the number. A null node or missing attribute leaves the number as the new port
		/// has it; the relay and serial readers replace a 0 with port 1.
		/// </summary>
		private ExtenderPort ReadExtenderPort(XmlNode extenderPortNode)
		{
			ExtenderPort port = new ExtenderPort();

			if (extenderPortNode == null)
				return port;

			// Type
			if (extenderPortNode.SelectSingleNode("EthernetPort") != null)
			{
				port.Type = PortType.Ethernet;
			}
			else if (extenderPortNode.SelectSingleNode("IRPort") != null)
			{
                port.Type = PortType.IR;
            }
			else if (extenderPortNode.SelectSingleNode("PowerSensePort") != null)
			{
				port.Type = PortType.PowerSense;
			}
			else if (extenderPortNode.SelectSingleNode("RelayPort") != null)
			{
				port.Type = PortType.Relay;
			}
			else if (extenderPortNode.SelectSingleNode("RS232Port") != null)
			{
				port.Type = PortType.Serial;
			}

			// Number
			string number = GetAttributeValue(extenderPortNode, "PortNumber");
			if(!string.IsNullOrEmpty(number))
			{
				port.Number = XmlConvert.ToUInt32(number);
			}

			return port;
		}

		/// <summary>
		/// Finds, among the keys a module references, the cached KEY node whose KeyID equals keyId;
		/// null for no module, an invalid key id or no match.
		/// </summary>
		private XmlNode GetKeyNodeFromKeyId(XmlNode deviceNode, KeyId keyId)
		{
			if (deviceNode == null || keyId == KeyId.Invalid)
				return null;

			XmlNode keyNode = null;
			uint keyNodeId = 0;

			XmlNodeList nodeList = deviceNode.SelectNodes("Key");

			foreach (XmlNode node in nodeList)
			{
				keyNodeId = GetElementNodeId(node);

				if (keyNodeId == 0)
					continue;

				keyNode = keyNodesHash[keyNodeId] as XmlNode;

				if (keyNode == null)
					return null;

				string value = GetNodeValue(keyNode, "KeyID");

				if (!string.IsNullOrEmpty(value))
				{
					if ((uint)keyId == XmlConvert.ToUInt32(value))
						return keyNode;
				}
			}

			return null;
		}

		//Megabytes of memory can be saved by caching all the key/value pair elements (item/page/device/key/action/actionlist)
		//as XmlNodes into a hashtable. By caching all nodes
		//into a hash the actual parsing process takes more time, but the overall time is a lot less!
		private void CacheNodesIntoHash(string xpath, Hashtable hash)
		{
			XmlNodeList nodes = doc.SelectNodes(xpath);
			if (nodes == null)
			{
				return;
			}

			uint id = 0;
			foreach (XmlNode node in nodes)
			{
				id = GetElementNodeId(node);
				// Nodes without an id are skipped; a repeated id makes Hashtable.Add throw, which
				// fails Load.
				if (id != 0)
				{
					hash.Add(id, node);
				}
			}
		}

		/// <summary>
		/// Value of a named attribute, or null when absent; unlike GetNodeValue, callers get null
		/// rather than an empty string.
		/// </summary>
		private string GetAttributeValue(XmlNode node, string attribute)
		{
			if(node == null)
				return null;
			
			XmlNode attributeNode = node.Attributes.GetNamedItem(attribute);
			if(attributeNode != null)
				return attributeNode.Value;

			return null;
		}

		/// <summary>
		/// Id of the node at an absolute path in the document, 0 when nothing is found there.
		/// </summary>
		private uint GetElementNodeId(string xpath)
		{
			XmlNode node = doc.SelectSingleNode(xpath);
			return GetElementNodeId(node);
		}

		/// <summary>
		/// Reads the numeric id attribute; 0 means no node, no attribute or an empty value, and
		/// every caller treats 0 as no reference. Non-numeric text throws from XmlConvert.
		/// </summary>
		private uint GetElementNodeId(XmlNode node)
		{
			if (node == null)
				return 0;

			XmlNode idNode = node.Attributes.GetNamedItem("id");

			if (idNode == null)
				return 0;

			string idString = idNode.Value;

			if (string.IsNullOrEmpty(idString))
				return 0;

			return XmlConvert.ToUInt32(idString);
		}

		// Text fields are empty when no string is found for the id
		private string GetStringFromIdNode(XmlNode node)
		{
			// Resolves the node's id through stringsHash, so it gives text only after ReadStrings
			// has run.
			if (node == null)
				return "";

			uint id = GetElementNodeId(node);

			if (id == 0)
				return "";

			string retVal = stringsHash[id] as string;

			if (retVal == null)
				return "";

			return retVal;
		}

		/// <summary>
		/// Parses decimal R G B into an opaque color: 255 128 0 gives those channels at full alpha.
		/// Missing text, too few parts or numbers outside 0 to 255 return the empty default Color.
		/// </summary>
		private Color GetColorFromString(string colorString)
		{
			Color color = new Color();

			if (!string.IsNullOrEmpty(colorString))
			{
				try
				{
					string[] buffer = colorString.Split(' ');

					color = Color.FromArgb(int.Parse(buffer[0]), int.Parse(buffer[1]), int.Parse(buffer[2]));
				}
				catch (Exception)
				{
					// Just use default values
				}
			}

			return color;
		}

		/// <summary>
		/// Sets the label's font to a fixed name and its size from the second space-separated part:
		/// Name 14 gives size 14. The first part is ignored, and with no second part or a
		/// non-numeric one the size becomes 10.
		/// </summary>
		private void ReadFont(string fontString, ICfLabel label)
		{
			// System.Xml.XmlConvert.ToUInt32 throws exceptions if none numeric value are tryed to convert. (descriptive label texts for example)
			if (string.IsNullOrEmpty(fontString) || label == null)
				return;

			//  Set to unicode Maestro font
			label.FontName = "ProntoMaestro";

			char[] separator = { ' ' };

			try
			{
				string[] buffer = fontString.Split(separator, 2);
				label.FontSize = XmlConvert.ToUInt32(buffer[1]);
			}
			catch
			{
				// Just use default values
				label.FontSize = 10;
			}
		}

		/// <summary>
		/// Maps horizontal-then-vertical text, case-insensitively, to an alignment: LEFT TOP gives
		/// TopLeft. Unknown text leaves the label's alignment unchanged.
		/// </summary>
		private void ReadTextAlignment(string textAlignmentString, ICfLabel label)
		{
			if (string.IsNullOrEmpty(textAlignmentString) || label == null)
				return;

			if (textAlignmentString.Equals("CENTER BOTTOM", StringComparison.OrdinalIgnoreCase))
			{
				label.TextAlignment = TextAlignment.BottomCenter;
			}
			else if (textAlignmentString.Equals("LEFT BOTTOM", StringComparison.OrdinalIgnoreCase))
			{
				label.TextAlignment = TextAlignment.BottomLeft;
			}
			else if (textAlignmentString.Equals("RIGHT BOTTOM", StringComparison.OrdinalIgnoreCase))
			{
				label.TextAlignment = TextAlignment.BottomRight;
			}
			else if (textAlignmentString.Equals("CENTER CENTER", StringComparison.OrdinalIgnoreCase))
			{
				label.TextAlignment = TextAlignment.MiddleCenter;
			}
			else if (textAlignmentString.Equals("LEFT CENTER", StringComparison.OrdinalIgnoreCase))
			{
				label.TextAlignment = TextAlignment.MiddleLeft;
			}
			else if (textAlignmentString.Equals("RIGHT CENTER", StringComparison.OrdinalIgnoreCase))
			{
				label.TextAlignment = TextAlignment.MiddleRight;
			}
			else if (textAlignmentString.Equals("CENTER TOP", StringComparison.OrdinalIgnoreCase))
			{
				label.TextAlignment = TextAlignment.TopCenter;
			}
			else if (textAlignmentString.Equals("LEFT TOP", StringComparison.OrdinalIgnoreCase))
			{
				label.TextAlignment = TextAlignment.TopLeft;
			}
			else if (textAlignmentString.Equals("RIGHT TOP", StringComparison.OrdinalIgnoreCase))
			{
				label.TextAlignment = TextAlignment.TopRight;
			}
		}

		/// <summary>
		/// Copies position, size, colors, images, text color, font and alignment from the
		/// system-object button CreateFirmKey registered for this KeyId; nothing changes when no
		/// such button was seen, so it depends on the system pages being read first.
		/// </summary>
		private void SetSystemFirmKeyProperties(ICfFirmKey firmKey)
		{
			//Get system objectnode for button properties
			XmlNode systemObjectNode = systemFirmKeyNodesHash[firmKey.KeyId] as XmlNode;

			if (systemObjectNode == null)
				return;

			//Position
			firmKey.Position = GetPositionFromString(GetNodeValue(systemObjectNode, "BUTTON/Position"));

			//Dimension
			firmKey.Dimension = GetDimensionFromString(GetNodeValue(systemObjectNode, "BUTTON/Dimension"));

			//Background Color Normal
			firmKey.BackgroundColor = GetColorFromString(GetNodeValue(systemObjectNode, "BUTTON/BGColor"));

			//Background Color Pressed
			firmKey.BackgroundColorPressed = GetColorFromString(GetNodeValue(systemObjectNode, "BUTTON/BGColorPressed"));

			//Image Id's
			XmlNode bitmapNode = systemObjectNode.SelectSingleNode("BUTTON/BitmapNormal");

			if (bitmapNode != null)
			{
				firmKey.ImageId = GetElementNodeId(bitmapNode);
			}

			bitmapNode = systemObjectNode.SelectSingleNode("BUTTON/BitmapPressed");

			if (bitmapNode != null)
			{
				firmKey.PressedImageId = GetElementNodeId(bitmapNode);
			}

			//Label
			ICfLabel label = null;
			firmKey.GetLabel(out label);

			//TextColor
			label.TextColor = GetColorFromString(GetNodeValue(systemObjectNode, "BUTTON/TextColor"));

			//Font Height and Name
			ReadFont(GetNodeValue(systemObjectNode, "BUTTON/Font"), label);

			//Text Alignment
			ReadTextAlignment(GetNodeValue(systemObjectNode, "TextAlignment"), label);
		}
	}
}
