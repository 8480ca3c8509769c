/*
 * Turns a project into a binary configuration file, a set of PNG images and an images.xml index
 * describing those images. GenerateBinaryFile drives the whole run: it opens a message log, builds
 * a ConfigData, fills it from the project, then creates a ConfigBinaryWriter with punch-through
 * switched off and calls WriteFile. ConfigData keeps one dictionary per element type keyed by XML
 * id, and each type has a parallel dictionary of "initialised" flags. WriteFile applies
 * punch-through if enabled and attaches the system module's firm key buttons to other modules. It
 * then runs a SizeVisitor and a StoreVisitor over the root, writes the buffer, and finally dumps
 * the bitmaps. The ConfigData log is static and shared, and it is cleared in GenerateBinaryFile's
 * finally block.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using DebugSupport;
using Zentevik.Pronto.Editor.Communication;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor;
using StructureElementType = Zentevik.Pronto.Editor.BinaryTranslate.ConfigBinaryWriter.S_CFOBJECTTYPE;


namespace Zentevik.Pronto.Editor.BinaryTranslate
{
	public partial class ConfigBinaryWriter
	{
		public const string xmlFilename = "images.xml";

		/// <summary>
		/// Percentage reported once the project data has been read; the only earlier report is 0.
		/// </summary>
		private const int dataManagerReadProgressPercentage = 10;

		/// <summary>
		/// Static, so every subscriber receives progress from any conversion that is running.
		/// </summary>
		public static event BinaryConversionProgressHandler BinaryConversionProgress;

		/// <summary>
		/// Sends a fresh object as sender and "Download" as the user state, so handlers cannot tell
		/// conversions apart by sender.
		/// </summary>
		private static void SetProgress(int percentage)
		{
			if (BinaryConversionProgress != null)
			{
                ProgressChangedEventArgs progressArgs = new ProgressChangedEventArgs(percentage, "Download");
				BinaryConversionProgress(new object(), progressArgs);
			}
		}

		private static byte[] rootSignature = { (byte)'P', (byte)'C', (byte)'C', (byte)'F', 0xFF, 0xFF, 0xFF, 0xFF };

        public partial class ConfigData
        {
			/// <summary>
			/// Static and shared by all ConfigData instances: the last ConfigData(ILog) constructed
			/// sets it, and CleanUp resets it to null.
			/// </summary>
			private static ILog log;
			public ConfigRoot configRoot;

			public int ErrorCount;

			public bool prontoScriptPresent;

			/// <summary>
			/// Taken from the first connected device type when the constructor finds one; otherwise
			/// it keeps the enum's default value.
			/// </summary>
			public ProntoType deviceType;

			// Each type of element has a list which contains all the elements of
			// that type and a list which indicates whether the corresponding
			// element's contents have been initialised...
			Dictionary<int, Module> modules;
			Dictionary<int, bool> modulesInitialized;

			Dictionary<int, Item> items;
			Dictionary<int, bool> itemsInitialized;

			Dictionary<int, Page> pages;
			Dictionary<int, bool> pagesInitialized;

			Dictionary<int, CFstring> labels;
			Dictionary<int, bool> labelsInitialized;

			Dictionary<int, Item> keys;
			Dictionary<int, bool> keysInitialized;

			Dictionary<int, ActionList> actionLists;
			Dictionary<int, bool> actionListsInitialized;

			Dictionary<int, Action> actions;
			Dictionary<int, bool> actionsInitialized;

			public Dictionary<int, ConfigBitmap> bitmaps;
			Dictionary<int, bool> bitmapsInitialized;

			Dictionary<int, ConfigExtender> extenders;
			Dictionary<int, bool> extendersInitialized;

			Dictionary<int, ConfigDevice> devices;
			Dictionary<int, bool> devicesInitialized;

			Dictionary<int, ConfigScriptObject> scripts;
			Dictionary<int, bool> scriptsInitialized;

			Dictionary<int, CFfont> fonts;
			Dictionary<int, bool> fontsInitialized;

			/// <summary>
			/// These three are keyed by file name or path and have no initialised-flag companions.
			/// </summary>
			Dictionary<string, SoundElement> filenamesAndSounds;
			Dictionary<string, FontFileElement> filePathsAndFonts;
			Dictionary<string, ScriptFileElement> libraries;

			public ConfigData()
			{
				try
				{
					configRoot = new ConfigRoot(this);

					modules = new Dictionary<int, Module>();
					modulesInitialized = new Dictionary<int, bool>(); 

					items = new Dictionary<int, Item>();
					itemsInitialized = new Dictionary<int, bool>(); 

					pages = new Dictionary<int, Page>();
					pagesInitialized = new Dictionary<int, bool>(); 

					labels = new Dictionary<int, CFstring>();
					labelsInitialized = new Dictionary<int, bool>(); 

					keys = new Dictionary<int, Item>();
					keysInitialized = new Dictionary<int, bool>(); 

					labels = new Dictionary<int, CFstring>();
					labelsInitialized = new Dictionary<int, bool>(); 

					actionLists = new Dictionary<int, ActionList>();
					actionListsInitialized = new Dictionary<int, bool>(); 

					actions = new Dictionary<int, Action>();
					actionsInitialized = new Dictionary<int, bool>(); 

					bitmaps = new Dictionary<int, ConfigBitmap>();
					bitmapsInitialized = new Dictionary<int, bool>(); 

					extenders = new Dictionary<int, ConfigExtender>();
					extendersInitialized = new Dictionary<int, bool>(); 

					devices = new Dictionary<int, ConfigDevice>();
					devicesInitialized = new Dictionary<int, bool>(); 

					scripts = new Dictionary<int, ConfigScriptObject>();
					scriptsInitialized = new Dictionary<int, bool>(); 

					fonts = new Dictionary<int, CFfont>();
					fontsInitialized = new Dictionary<int, bool>();
					
					filenamesAndSounds = new Dictionary<string, SoundElement>();
					filePathsAndFonts = new Dictionary<string, FontFileElement>();
					libraries = new Dictionary<string, ScriptFileElement>();

					// Asks the communication layer which devices are connected; only the first
					// entry is used, and a null or empty result leaves deviceType untouched.
					string[] deviceTypes = null;
					Zentevik.Pronto.Editor.Communication.CommDLL.GetConnectedDeviceTypes(out deviceTypes);
					if (deviceTypes != null && deviceTypes.Length > 0)
					{
						deviceType = Project.GetProntoTypeFromString(deviceTypes[0]);
					}
				}
				catch (Exception ex)
				{
					// Any failure while building the containers is rethrown as a
					// ConfigBinaryWriterException that carries the original message and the
					// function name.
					throw new ConfigBinaryWriter.ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, Trace.Function(this));
				}
			}

			/// <summary>
			/// Chains to the parameterless constructor first, so the log is assigned only after all
			/// dictionaries and the device type are set up. Because log is static, this replaces
			/// the log seen by every other instance.
			/// </summary>
			public ConfigData(ILog Log)
				:this()
			{
				log = Log;
			}

			/// <summary>
			/// Static; GenerateBinaryFile calls it in its finally block so the shared log does not
			/// outlive a conversion.
			/// </summary>
			public static void CleanUp()
			{
				log = null;
			} 

			// Modules:

			// If a caller requests a module which exists in the dictionary
			// of modules, this method simply returns the pointer, otherwise
			// a new module is created, added to the dictionary and returned
			// so that the caller has a place to store the Module data...
			public Module GetModule(int moduleId, bool initialize, out bool alreadyInitialized)
			{
				try
				{
					Module module;
					// Receives the stored flag for an existing module; TryGetValue resets it to
					// false if no flag exists.
					bool init = false;

					// Defaults to false, so a caller passing initialize=false never sees a
					// duplicate reported.
					alreadyInitialized = false;

					// The first reference to an id creates an empty placeholder, which lets
					// elements refer to modules whose data has not been read yet. Example:
					// GetModule(7,false) creates module 7 flagged false. A later GetModule(7,true)
					// sets the flag to true with alreadyInitialized false. A third
					// GetModule(7,true) returns the same module with alreadyInitialized true.
					if (!modules.TryGetValue(moduleId, out module))
					{
						module = new Module(this);
						modules.Add(moduleId, module);

						module.CFtype = (int) StructureElementType.TYPE_MODULE;
						// The flag records whether the creating call was the defining one.
						modulesInitialized.Add(moduleId, initialize);
						module.XmlID = moduleId;
					}
					else if (initialize)
					{
						modulesInitialized.TryGetValue(moduleId, out init);
						if (init)
						{
							alreadyInitialized = true;
						}
						else
						{
							// Promotes a placeholder to initialised; calls with initialize=false
							// never change an existing flag.
							modulesInitialized[moduleId] = initialize;
						}
					}
					return module;
				}
				catch (Exception ex)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}\n'moduleId' = {2}", ex.Message, Trace.Function(this), moduleId);
				}
			}

			// Delivers a similar result as above, but does not allow for other modules
			// than those already existing and does not allow for initialization (needed 
			// for InfraRed codes)...
			public bool ModuleExists(int moduleId)
			{
				// Only looks up the id; unlike GetModule it never creates a placeholder.
				try
				{
					bool found = true;
					Module module;

					if (!modules.TryGetValue(moduleId, out module))
					{
						found = false;
					}
					return found;
				}
				catch (Exception ex)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}, 'moduleId' = {2}", ex.Message, Trace.Function(this), moduleId);
				}
			}

			// Delivers a module from the dictionary...
			public Module GetModule(int moduleId)
			{
				// Strict lookup with no placeholder creation. The "uninitialised" exception is
				// caught by this method's own catch and wrapped again, so the final message
				// contains both texts.
				try
				{
					Module module;

					if (!modules.TryGetValue(moduleId, out module))
					{
						throw new ConfigBinaryWriterException("Uninitialised module requested with ID  {0}", moduleId);
					}
					return module;
				}
				catch (Exception ex)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}, 'moduleId' = {2}", ex.Message, Trace.Function(this), moduleId);
				}
			}

			public void RemoveModule(int moduleId)
			{
				try
				{
					// Removes both the module and its flag; Dictionary.Remove on an unknown id
					// returns false and throws nothing.
					modules.Remove(moduleId);
					modulesInitialized.Remove(moduleId);
				}
				catch (Exception ex)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}, 'moduleId' = {2}", ex.Message, Trace.Function(this), moduleId);
				}
			}

			// Extenders:

			// If a caller requests an extender which exists in the dictionary
			// of extenders, this method simply returns the pointer, otherwise
			// a new extender is created, added to the extenders dictionary and returned
			// so that the caller has a place to store the extender data...
			public ConfigExtender GetExtender(int extenderId, bool initialize, out bool alreadyInitialized)
			{
				try
				{
					ConfigExtender extender;
					bool init = false;

					alreadyInitialized = false;

					if (!extenders.TryGetValue(extenderId, out extender))
					{
						// Placeholder creation follows the same pattern as GetModule: CFtype and
						// XmlID are set here and the flag stores the caller's initialize value.
						extender = new ConfigExtender(this);
						extenders.Add(extenderId, extender);

						extender.CFtype = (int) StructureElementType.TYPE_EXTENDER;
						extendersInitialized.Add(extenderId, initialize);
						extender.XmlID = extenderId;
					}
					else if (initialize)
					{
						extendersInitialized.TryGetValue(extenderId, out init);
						if (init)
						{
							alreadyInitialized = true;
						}
						else
						{
							bool exists;
							// If the flag entry is missing for an existing extender it is added
							// instead of assigned, so the flag dictionary catches up with the
							// extender dictionary.
							if (extendersInitialized.TryGetValue(extenderId, out exists))
							{
								extendersInitialized[extenderId] = initialize;
							}
							else
							{
								extendersInitialized.Add(extenderId, initialize);
							}
						}
					}
					return extender;
				}
				catch (Exception ex)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}\n'extenderId' = {2}", ex.Message, Trace.Function(this), extenderId);
				}
			}

			// Delivers a similar result as above, but does not allow for other extenders
			// than those already existing and does not allow for initialization (needed 
			// for InfraRed codes)...
			public ConfigExtender GetExtender(int extenderId)
			{
				// Strict lookup: an unknown id throws instead of creating an extender.
				try
				{
					ConfigExtender extender;

					if (!extenders.TryGetValue(extenderId, out extender))
					{
						throw new ConfigBinaryWriterException("Uninitialised extender requested with ID  {0}", extenderId);
					}
					return extender;
				}
				catch (Exception ex)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}, 'extenderId' = {2}", ex.Message, Trace.Function(this), extenderId);
				}
			}

			/// <summary>
			/// Pure existence check with no side effects on either dictionary.
			/// </summary>
			public bool ExtenderExists(int extenderId)
			{
				try
				{
					bool found = true;
					ConfigExtender extender;

					if (!extenders.TryGetValue(extenderId, out extender))
					{
						found = false;
					}
					return found;
				}
				catch (Exception ex)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}, 'extenderId' = {2}", ex.Message, Trace.Function(this), extenderId);
				}
			}

			/// <summary>
			/// The caller's list is reused through ref and must not be null; it is cleared and then
			/// refilled with every extender in reverse enumeration order. Example: extenders
			/// enumerated A, B, C give usedExtenders C, B, A.
			/// </summary>
			public void GetUsedExtenders(ref List<ConfigExtender> usedExtenders)
			{
				// The values are first copied into a temporary list so they can be walked
				// backwards by index.
				List<ConfigExtender> extenderList = new List<ConfigExtender>();
				
				foreach(ConfigExtender extender in extenders.Values)
				{
					extenderList.Add(extender);
				}

				usedExtenders.Clear();
				for (int i=extenderList.Count -1; i >= 0; i--)
				{
					usedExtenders.Add(extenderList[i]);
				}
			}

			public void RemoveExtender(int extenderId)
			{
				try
				{
					extenders.Remove(extenderId);
					extendersInitialized.Remove(extenderId);
				}
				catch (Exception ex)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}, 'moduleId' = {2}", ex.Message, Trace.Function(this), extenderId);
				}
			}

			public ActionList GetActionList(int actionListId, bool initialize, out bool alreadyInitialized)
			{
				try
				{
					ActionList actionList;
					bool init = false;

					alreadyInitialized = false;

					// Same create-or-promote scheme as GetModule, applied to action lists.
					if (!actionLists.TryGetValue(actionListId, out actionList))
					{
						actionList = new ActionList(this);
						actionLists.Add(actionListId, actionList);

						actionList.CFtype = (int) StructureElementType.TYPE_ACTIONLIST;
						actionListsInitialized.Add(actionListId, initialize);
						actionList.XmlID = actionListId;
					}
					else if (initialize)
					{
						actionListsInitialized.TryGetValue(actionListId, out init);
						if (init)
						{
							alreadyInitialized = true;
						}
						else
						{
							actionListsInitialized[actionListId] = initialize;
						}
					}
					return actionList;
				}
				catch (Exception ex)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}\n'actionListId' = {2}", ex.Message, Trace.Function(this), actionListId);
				}
			}

			// Delivers a similar result as above, but does not allow for other action lists
			// than those already existing and does not allow for initialization (needed 
			// for DataBox codes)...
			public ActionList GetActionList(int actionListID)
			{
				// Strict lookup for action lists; an unknown id throws.
				try
				{
					ActionList actionList;

					if (!actionLists.TryGetValue(actionListID, out actionList))
					{
						throw new ConfigBinaryWriterException("Uninitialised action list requested with ID  {0}", actionListID);
					}
					return actionList;
				}
				catch (Exception ex)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}, 'actionListID' = {2}", ex.Message, Trace.Function(this), actionListID);
				}
			}

			/// <summary>
			/// Returns one more than the highest existing id, so gaps are not reused and an empty
			/// dictionary gives 1. Example: ids {2, 5, 9} give 10. Negative ids never raise
			/// highestId above 0. The new id is not reserved, so two calls made before anything is
			/// added return the same value.
			/// </summary>
			public int GetNewActionListId()
			{
				int highestId = 0;

				foreach (int listId in actionLists.Keys)
				{
					if (listId > highestId)
					{
						highestId = listId;
					}
				}
				return highestId + 1;
			}

			Item GetKey(int itemID, int itemType, bool initialize, out bool alreadyInitialized)
			{
				try
				{
					Item key = null;
					bool init = false;
            
					alreadyInitialized = false;

					// Key placeholders are typed at creation: the item type decides between
					// FirmKey and HardKey.
					if (!keys.TryGetValue(itemID, out key))
					{
						switch (itemType)
						{
							case (int)StructureElementType.TYPE_FIRMKEY:
								key = new FirmKey(this);
								break;
							case (int)StructureElementType.TYPE_HARDKEY:
								key = new HardKey(this);
								break;
							default:
								// An unknown type throws before anything is added, so no
								// half-registered key is left behind.
								throw new ConfigBinaryWriterException("Error in {0}\nunknown key type {1}", Trace.Function(this), itemType);
						}
						key.CFtype = itemType;
						key.XmlID = itemID;
						keys.Add(itemID, key);
						// Flags and keys share the same id, so the initialised check below always
						// finds the entry made here.
						keysInitialized.Add(itemID, initialize);
					}
					else if (initialize)
					{
						keysInitialized.TryGetValue(itemID, out init);

						if (init)
						{
							alreadyInitialized = true;
						}
						else
						{
							// When a placeholder is initialised, its CFtype is overwritten with
							// the type given by the defining call, while the object created at
							// first reference is kept.
							key.CFtype = itemType;
							keysInitialized[itemID] = initialize;
						}
					}
					return key;                
				}
				catch (Exception ex)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}, 'itemID' = {2}", ex.Message, Trace.Function(this), itemID);
				}
			}

			/// <summary>
			/// Strict lookup: an unknown key id throws instead of creating a key.
			/// </summary>
			Item GetKey(int itemID)
			{
				try
				{
					Item key;

					if (!keys.TryGetValue(itemID, out key))
					{
						throw new ConfigBinaryWriterException("Uninitialised key requested with ID  {0}", itemID);
					}
					return key;
				}
				catch (Exception ex)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}, 'itemID' = {2}", ex.Message, Trace.Function(this), itemID);
				}
			}

			/// <summary>
			/// Same highest-plus-one scheme as GetNewActionListId, applied to key ids.
			/// </summary>
			public int GetNewKeyId()
			{
				int highestId = 0;

				foreach (int keyId in keys.Keys)
				{
					if (keyId > highestId)
					{
						highestId = keyId;
					}
				}
				return highestId + 1;
			}
		}

		ConfigData configData;

		/// <summary>
		/// Output path of the binary file; a log file name, when needed, is derived from it.
		/// </summary>
		string filename;

		/// <summary>
		/// When true and the output name has an extension, WriteFile also writes a text log of the
		/// stored structure.
		/// </summary>
		public bool MakeLogFile = false;
        /// <summary>
        /// The constructor sets this to true; GenerateBinaryFile switches it off before writing.
        /// </summary>
        public bool ApplyPunchThrough;

		ILog log;
		int CurrentBitmapCount = 0;
		/// <summary>
		/// Filled from the bitmap dictionary only after the project data has been read.
		/// </summary>
		int TotalBitmapCount = 0;
		private Project project;

        public Project Project
        {
            get { return project; }
            set { project = value; }
        }

        /// <summary>
        /// Returns true once WriteFile completes. On any exception it logs the error, appends a
        /// failure note to the message log, forces errorCount to 0 and returns false. The finally
        /// block always clears the shared ConfigData log and closes the message log.
        /// </summary>
        public static bool GenerateBinaryFile(Project project, string outputFilePath, out int errorCount)
        {
            StreamWriter messageLog = null;
            try
            {
                errorCount = 0;
                // Reset at the start of each run, so GetLastError reflects the current conversion.
                lastError = enumConversionError.CONVERSION_ERROR_UNSUPPORTED_ELEMENTS;
                // The message log is created fresh in the project's temp folder, overwriting the
                // previous run's log.
                messageLog = new StreamWriter(Path.Combine(Project.TempFolderPath, "MessageLog.txt"));

                messageLog.WriteLine("Binary configuration file generation message log:");
                messageLog.WriteLine();

                CFmessageLog configMessageLog = new CFmessageLog(messageLog);
                SetProgress(0);

                // The data reader and the writer share the same message log, so both write their
                // messages into one file.
                ConfigData configData = new ConfigData(configMessageLog);
                ConfigBinaryWriter binaryWriter = new ConfigBinaryWriter(outputFilePath, configData, configMessageLog);

                // errorCount comes only from reading the project; the total is written to the log
                // after the file has been produced.
                configData.ReadFromProjectDataManager(project, out errorCount);

                SetProgress(dataManagerReadProgressPercentage);
                binaryWriter.ApplyPunchThrough = false;
                // Must follow ReadFromProjectDataManager, because the bitmap dictionary is empty
                // until the data has been read.
                binaryWriter.TotalBitmapCount = configData.bitmaps.Count;
                binaryWriter.Project = project;

                binaryWriter.WriteFile();

                messageLog.WriteLine(" ");
                if (errorCount == 0)
                {
                    messageLog.WriteLine("No errors.");
                }
                else
                {
                    messageLog.WriteLine("Number of Errors: {0}.", errorCount);
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                if (messageLog != null)
                {
                    messageLog.WriteLine(ex.Message);
                    messageLog.WriteLine();
                    messageLog.WriteLine("Binary configuration file generation failed.");
                    messageLog.WriteLine("No download to control panel.");
                }
                // On failure the count read earlier is discarded; the false return value is the
                // failure signal.
                errorCount = 0;
                return false;
            }
            finally
            {
                ConfigData.CleanUp();
                if (messageLog != null)
                {
                    messageLog.Close();
                }
            }
        }

		public static enumConversionError GetLastError()
		{
			return lastError;
		}

		static enumConversionError lastError = enumConversionError.CONVERSION_ERROR_UNSUPPORTED_ELEMENTS;

		public ConfigBinaryWriter(string filename, ConfigData configData,
			ILog log)
		{
			this.log = log;
			this.filename = filename;
			this.configData = configData;
			// Punch-through is on by default for writers built directly with this constructor.
			ApplyPunchThrough = true;
		}

		/// <summary>
		/// Without a log these helpers silently drop the message.
		/// </summary>
		public void ShowError(string msg)
		{
			if (log != null)
			{
				log.ShowError(msg);
			}
		}

		public void ShowInfo(string msg)
		{
			if (log != null)
			{
				log.ShowInfo(msg);
			}
		}

		/// <summary>
		/// Formatting happens only when a log exists, so a bad format string throws only in that
		/// case.
		/// </summary>
		public void ShowError(string format, params object[] list)
		{
			if (log != null)
			{
				log.ShowError(String.Format(format, list));
			}
		}

		public void ShowInfo(string format, params object[] list)
		{
			if (log != null)
			{
				log.ShowInfo(String.Format(format, list));
			}
		}

		public void WriteFile()
		{
			try
			{
				// Punch-through runs first so that copied GIDs, cloned action lists and new labels
				// are included when sizes are calculated. It is applied to the device module chain
				// and to the home module chain.
				if (ApplyPunchThrough)
				{
					FillPunchTroughKeys(configData.configRoot.CFsystemModule, configData.configRoot.CFdeviceModule);
					FillPunchTroughKeys(configData.configRoot.CFsystemModule, configData.configRoot.CFhomeModule);
				}

				List<ConfigData.Module> modulesWithActivities = new List<ConfigData.Module>();
				// The list holds the activity modules plus the home and system modules, so the
				// system module receives its own firm key buttons too.
				configData.configRoot.GetActivityList(modulesWithActivities);
				modulesWithActivities.Add(configData.configRoot.CFhomeModule);
				modulesWithActivities.Add(configData.configRoot.CFsystemModule);

				foreach (ConfigData.Module module in modulesWithActivities)
				{
					CloneFirmKeyButtons(configData.configRoot.CFsystemModule, module);
				}

				// Calculate binary storage sizes
				SizeVisitor sizer = new SizeVisitor(this);
				// Sizes must be known before storing: the StoreVisitor is built from this sizer.
				configData.configRoot.Accept(sizer);

				{
					// Store elements in buffer...
					string logFilename = filename;
					StreamWriter logFile = null;
					if (MakeLogFile)
					{
						// Replaces the text after the last dot with "txt", so "out.bin" gives
						// "out.txt". A name with no dot, or whose only dot is at position 0,
						// produces no log even when MakeLogFile is set.
						int pos = filename.LastIndexOf(".");
						if (pos > 0)
						{
							logFilename = filename.Remove(pos + 1);
							logFilename += "txt";
							logFile = new StreamWriter(logFilename);
						}
					}

					StoreVisitor storer = new StoreVisitor(this, sizer, logFile);
					configData.configRoot.Accept(storer);

					// Write binary data (and Log, if required to see the structure)...
					storer.StoreBuffer(filename);

					// Closed only after the buffer has been written, because the storer writes
					// into it until then.
					if (logFile != null)
					{
						logFile.Close();
					}
					
					XmlTextWriter XMLFile;
					try
					{
						// The image folder is created on demand before the index file is opened.
						if (!Directory.Exists(Project.TempImageConvPath))
						{
							Directory.CreateDirectory(Project.TempImageConvPath);
						}
						XMLFile = new XmlTextWriter(Path.Combine(Project.TempImageConvPath, "images.xml"), System.Text.Encoding.UTF8);
						XMLFile.WriteStartDocument();
						XMLFile.WriteStartElement("images");

						// Each bitmap gets an image entry carrying its id, data file name,
						// pre-resize hash, transparency mask and colour, and target width and
						// height.
						foreach (KeyValuePair<int, ConfigData.ConfigBitmap> kvp in configData.bitmaps)
						{
							XMLFile.WriteStartElement("image");
							XMLFile.WriteAttributeString("id", kvp.Key.ToString());
							XMLFile.WriteElementString("filename", kvp.Value.DataFilename);
							XMLFile.WriteElementString("hash", kvp.Value.HashCodeBeforeResize.ToString());
							XMLFile.WriteStartElement("transparancy");
							XMLFile.WriteStartElement("mask");
							XMLFile.WriteValue(kvp.Value.AlphaBlendedTransparency);
							XMLFile.WriteEndElement();
							XMLFile.WriteStartElement("color");
							XMLFile.WriteValue(kvp.Value.TransparencyColor);
							XMLFile.WriteEndElement();
							XMLFile.WriteEndElement();
							XMLFile.WriteStartElement("size");
							XMLFile.WriteElementString("width", kvp.Value.ResizeWidth.ToString());
							XMLFile.WriteElementString("height", kvp.Value.ResizeHeight.ToString());
							XMLFile.WriteEndElement();
							XMLFile.WriteEndElement();

							//save images...
							try
							{
								// The raw Data bytes are written unchanged to "<id>.png" in the
								// same folder as the index.
								FileStream bitmap = new FileStream(Path.Combine(Project.TempImageConvPath, kvp.Key.ToString() + ".png"), System.IO.FileMode.Create);
								bitmap.Write(kvp.Value.Data, 0, kvp.Value.Data.Length);
								bitmap.Close();
							}
							catch (Exception ex)
							{
								// A failure on one image is logged and the loop moves on to the
								// next bitmap.
								Log.Exception(ex);
							}

						}
						XMLFile.WriteEndElement();
						XMLFile.WriteEndDocument();
						XMLFile.Close();
					}
					catch (Exception ex)
					{
						// Failures while writing the index or images are logged but not rethrown,
						// so the binary file written above still counts as success.
						Log.Exception(ex);
					}
				}
			}
			catch (Exception ex)
			{
				// Any other failure is logged and rethrown wrapped; GenerateBinaryFile catches it
				// and returns false.
				Log.Exception(ex);
				throw new ConfigBinaryWriterException("'{0}'\nException in {1}()", ex.Message, Trace.Function(this));
			}
		}

		/// <summary>
		/// Walks the module chain that starts at module, following NextModuleId, and matches each
		/// key with the system module key that has the same KeyID. Firm keys that allow
		/// punch-through take data from the system key only when their own label is missing or
		/// empty, and they then receive a copy of the system key's label. Other keys go straight to
		/// FillPunchThroughHardKey.
		/// </summary>
		void FillPunchTroughKeys(ConfigData.Module systemModule, ConfigData.Module module)
		{
			try
			{
				// Reference to keys of the device module...
				ConfigData.HardKey TargetHardKey = null;
				ConfigData.HardKey ReferenceHardKey = null;

				// Pointers used to be able to access the FirmKey members if required...
				ConfigData.FirmKey ReferenceFirmKey = null;
				ConfigData.FirmKey TargetFirmKey = null;
				ConfigData.CFstring label = null;

				while (module != null)
				{

					// Work through device module...
					foreach (ConfigData.Item item in module.Keys)
					{
						// item is a reference from the device module....
						ReferenceHardKey = item as ConfigData.HardKey;

						TargetHardKey = systemModule.GetKeyWithKeyId(ReferenceHardKey.KeyID);
						if (TargetHardKey != null)
						{
							// The device module contains a key which can be found
							// in the System module...

							//check for punch through of only hardkeys
							TargetFirmKey = ReferenceHardKey as ConfigData.FirmKey;
							// Here TargetFirmKey is the chain module's key and ReferenceFirmKey is
							// the system module's key, whatever the names suggest.
							ReferenceFirmKey = TargetHardKey as ConfigData.FirmKey;

							if ((TargetFirmKey != null) && (!TargetFirmKey.NoPunchThrough))
							{


								// A firm key whose label has text keeps its own behaviour and is
								// marked as not punched through.
								if ((TargetFirmKey.LabelId < 0) || (configData.GetLabel(TargetFirmKey.LabelId).GetLabel().Length == 0))
								{
									// If succesful get data from the system module keys
									bool success = FillPunchThroughHardKey(TargetHardKey, ReferenceHardKey);


									if ((success)
										&& (ReferenceFirmKey != null)
										&& (ReferenceFirmKey.LabelId >= 0))
									{
										//create a label in the firmkey for this one..
										int NewID = configData.GetNewLabelId();
										bool alreadyFilled;
										bool initialize = true;
										label = configData.GetLabel(NewID, initialize, out alreadyFilled);
										label.SetLabel(configData.GetLabel(ReferenceFirmKey.LabelId).GetLabel());
										TargetFirmKey.LabelId = NewID;
									}

								}
								else
								{
									TargetFirmKey.PunchThrough = false;
								}
							}
							else
							{
								FillPunchThroughHardKey(TargetHardKey, ReferenceHardKey);
							}
						}
					}

					// A negative NextModuleId ends the chain; an unknown positive id makes
					// GetModule throw, which the catch below wraps.
					if (module.NextModuleId >= 0)
					{
						module = configData.GetModule(module.NextModuleId);
					}
					else
					{
						module = null;
					} 
				}
			}
			catch (Exception ex)
			{
				Log.Exception(ex);
				throw new ConfigBinaryWriterException("'{0}'\nException in {1}()", ex.Message, Trace.Function(this));
			}
		}

		/// <summary>
		/// Copies behaviour from systemHardKey into hardKey only when hardKey has no actions, no
		/// GID and does not forbid punch-through. A system GID takes priority over the system
		/// action list. The return value and hardKey.PunchThrough both report whether anything was
		/// copied.
		/// </summary>
		private bool FillPunchThroughHardKey(ConfigData.HardKey systemHardKey, ConfigData.HardKey hardKey)
		{
			try
			{
				bool success = false;

				// Conditions are such that punch through is required...
				if (((hardKey.actionList == null) || (hardKey.actionList.Length == 0))
					&& (!hardKey.HasGID)
					&& (!hardKey.NoPunchThrough))
				{

					// If the source data has a GID then apply it...
					if (systemHardKey.HasGID)
					{
						hardKey.GID = systemHardKey.GID;
						hardKey.PunchThrough = true;
						success = true;

					}
					else
					{
						// Or maybe there is a script to apply...
						if (systemHardKey.actionList != null)
						{
							// Be sure no shared action lists are created - so clone...
							hardKey.actionList = systemHardKey.actionList.Clone();
							hardKey.PunchThrough = true;
							success = true;
						}
						else
						{
							hardKey.PunchThrough = false;
							success = false;
						}
					}
				}
				else
				{
					hardKey.PunchThrough = false;
					success = false;
				}
				return success;
			}
			catch (Exception ex)
			{
				Log.Exception(ex);
				throw new ConfigBinaryWriterException("'{0}'\nException in {1}()", ex.Message, Trace.Function(this));
			}
		}

		/// <summary>
		/// Reads the items on the system module's first page and, for each item whose GID is one of
		/// the five firm key GIDs, links it as FirmKeyButton on module's firm key with the matching
		/// KeyId. Items with other GIDs are ignored, and nothing happens if the system module is
		/// null or has no first page.
		/// </summary>
		private void CloneFirmKeyButtons(ConfigData.Module systemModule, ConfigData.Module module)
		{
			try
			{
				// Reference to keys of the device module...
				ConfigData.HardKey hardKey = null;

				// Pointers used to be able to access the FirmKey members if required...
				ConfigData.FirmKey firmKey = null;

				if ((systemModule != null) && (systemModule.FirstPageId >= 0))
				{
					ConfigData.Page page = configData.GetPage(systemModule.FirstPageId);
					foreach (int id in page.ItemIDs)
					{
						// Work through system module...
						ConfigData.Item sourceItem = configData.GetItem(id);

						switch (sourceItem.GID)
						{
							case enumDataGID.GID_FIRMKEY1:
								// GetKeyWithKeyId can return null; the CFtype check also skips
								// keys of the matching id that are not firm keys.
								hardKey = module.GetKeyWithKeyId((int)KeyId.Firm1);
								if (hardKey != null
									&& hardKey.CFtype == (int)StructureElementType.TYPE_FIRMKEY)
								{
									firmKey = hardKey as ConfigData.FirmKey;
									// The same system item object is assigned, so every module's
									// firm key refers to one shared button.
									firmKey.FirmKeyButton = sourceItem;
								}
								break;

							case enumDataGID.GID_FIRMKEY2:
								hardKey = module.GetKeyWithKeyId((int)KeyId.Firm2);
								if (hardKey != null
									&& hardKey.CFtype == (int)StructureElementType.TYPE_FIRMKEY)
								{
									firmKey = hardKey as ConfigData.FirmKey;
									firmKey.FirmKeyButton = sourceItem;
								}
								break;

							case enumDataGID.GID_FIRMKEY3:
								hardKey = module.GetKeyWithKeyId((int)KeyId.Firm3);
								if (hardKey != null
									&& hardKey.CFtype == (int)StructureElementType.TYPE_FIRMKEY)
								{
									firmKey = hardKey as ConfigData.FirmKey;
									firmKey.FirmKeyButton = sourceItem;
								}
								break;

							case enumDataGID.GID_FIRMKEY4:
								hardKey = module.GetKeyWithKeyId((int)KeyId.Firm4);
								if (hardKey != null
									&& hardKey.CFtype == (int)StructureElementType.TYPE_FIRMKEY)
								{
									firmKey = hardKey as ConfigData.FirmKey;
									firmKey.FirmKeyButton = sourceItem;
								}
								break;

							case enumDataGID.GID_FIRMKEY5:
								hardKey = module.GetKeyWithKeyId((int)KeyId.Firm5);
								if (hardKey != null
									&& hardKey.CFtype == (int)StructureElementType.TYPE_FIRMKEY)
								{
									firmKey = hardKey as ConfigData.FirmKey;
									firmKey.FirmKeyButton = sourceItem;
								}
								break;
						} // switch(GID)
					} // foreach(items in page)...
				} // if(CFsystemModule != null )...
			}
			catch (Exception ex)
			{
				Log.Exception(ex);
				throw new ConfigBinaryWriterException("'{0}'\nException in {1}()", ex.Message, Trace.Function(this));
			}
		}
	}

    /// <summary>
    /// Signature of the static BinaryConversionProgress event raised by SetProgress.
    /// </summary>
    public delegate void BinaryConversionProgressHandler(object sender, ProgressChangedEventArgs e);
}
