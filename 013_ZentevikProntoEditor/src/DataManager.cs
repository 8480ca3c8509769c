using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.CFInterfaces;
using Zentevik.Pronto.Editor.DbInterfaces;

namespace Zentevik.Pronto.Editor
{
	#region DataManager Class

	/// <summary>
	/// Derives from Element so it can be copied, link-substituted and disposed like its children;
	/// every element built in this class receives this manager as its first constructor argument.
	/// </summary>
	public class DataManager : Element, ICfDataManager, IDbDataManager
	{
		#region Constructors

		/// <summary>
		/// Passes null and 1 to the Element base constructor, then allocates the id tables and the
		/// ordered lists; the OrderedDictionary capacities are only initial sizes, and each table
		/// grows past them when more ids arrive.
		/// </summary>
		public DataManager() : base(null, 1)
		{
			this.imagesHash		= new OrderedDictionary(200);	//200 should be enough!
			this.extendersHash	= new OrderedDictionary(16);
			this.devicesHash	= new OrderedDictionary(20);
			this.pagesHash		= new OrderedDictionary(100);
			this.activitiesHash	= new OrderedDictionary(20);
			this.functionsHash	= new OrderedDictionary(500);	//500 should be enough!
			this.deviceDelaysHash = new OrderedDictionary(5);
			this.includesHash	= new OrderedDictionary(10);
			this.macroCategoriesHash = new OrderedDictionary(10);
			this.macrosHash		= new OrderedDictionary(10);
			
			// The lists start empty; ResolveAfterLoad fills them from the tables, while for a new
			// project SetDefaultsForNewProject and the Set and Add methods fill them.
			this.images			= new Collection<ImageElement>();
			this.devices		= new Collection<Device>();
			this.extenders		= new Collection<Extender>();
			this.activities		= new Collection<Activity>();
			this.includes		= new Collection<Include>();

			// Marks the manager as valid in the inherited elementstate field.
			elementstate		= ElementStateFlags.Valid;
		}

		/// <summary>
		/// The disposed flag makes this run at most once; Close runs only for an explicit dispose,
		/// and the finally block still calls base.Dispose and sets the flag when Close throws.
		/// </summary>
		protected override void Dispose(bool disposing) 
		{
			if(!this.disposed)
			{
				try
				{
					if(disposing)
					{
						Close();
					}
				} 
				finally 
				{
					base.Dispose(disposing);
					disposed = true;
				}
			}
		}
	    #endregion

		#region Constants
		/// <summary>
		/// Number of extender slots; ResolveAfterLoad and SetDefaultsForNewProject fill the
		/// extenders list up to this count, and each slot's index doubles as the ExtenderId of the
		/// extender stored there.
		/// </summary>
		public static readonly int MaxExtenderCount	= 16;
		#endregion

		#region Private Fields
		/// <summary>
		/// The three built-in activities are kept in fields so they can be reached without
		/// searching; after ResolveAfterLoad they also sit at activities[0], [1] and [2] in the
		/// order system, macro, home.
		/// </summary>
		private SystemActivity	systemActivity;
		private HomeActivity	homeActivity;
		private MacroActivity	macroActivity;

		/// <summary>
		/// Ordered lists used after loading; entries flagged Deleted stay in them, so the public
		/// getters and counts filter those out.
		/// </summary>
		private Collection<Activity>		activities;
		private Collection<ImageElement>	images;
		private Collection<Device>			devices;
		private Collection<Extender>		extenders;
		private Collection<Include>			includes;

		/// <summary>
		/// Highest id seen or handed out per kind. The Get methods raise a counter to the largest
		/// loaded id and the Create methods increment it before use, so a new element gets one more
		/// than the largest id so far: with devices 3 and 7 loaded, CreateDevice yields 8.
		/// </summary>
		private uint imageElementCount;
		private uint extenderCount;
		private uint deviceCount;
		private uint activityCount;
		/// <summary>
		/// Shared by pages, overlay pages and macro categories; likewise itemCount is shared by
		/// buttons, panels, system items, groups and macros, keyCount by hard, firm and rotary
		/// keys, and actionCount by every action kind.
		/// </summary>
		private uint pageCount;
		private uint functionCount;
		private uint keyCount;
		private uint itemCount;
		private uint actionListCount;
		private uint actionCount;
		private uint deviceDelayCount;
		private uint includeCount;

		/// <summary>
		/// Load-time tables keyed by a boxed uint id and filled by the Get methods. Indexing with a
		/// uint looks up by key, while the int loop variables in the resolve methods select by
		/// insertion position. ClearHashTables sets every table to null, so the id-based Get and
		/// Lookup methods only work before the resolve step ends.
		/// </summary>
		private OrderedDictionary imagesHash;
		private OrderedDictionary devicesHash;
		private OrderedDictionary extendersHash;
		private OrderedDictionary pagesHash;
		private OrderedDictionary activitiesHash;
		private OrderedDictionary functionsHash;
		private OrderedDictionary deviceDelaysHash;
		private OrderedDictionary includesHash;
		private OrderedDictionary macroCategoriesHash;
		private OrderedDictionary macrosHash;

		/// <summary>
		/// Target model of the project; CreateMoreKeysPageForActivity compares it with the model of
		/// an individual activity.
		/// </summary>
		private ProntoType prontoType;
		#endregion

		#region Events
		/// <summary>
		/// Backing delegates for the four events; the On methods raise them only while the
		/// inherited eventsenabled flag is set.
		/// </summary>
		private EventHandler<DataManagerAttributeChangeEventArgs> dataManagerAttributeChanged;
		private EventHandler<ActivityListChangeEventArgs> activityListChanged;
		private EventHandler<ExtenderListChangeEventArgs> extenderListChanged;
		private EventHandler<DeviceListChangeEventArgs> deviceListChanged;

		public event EventHandler<DataManagerAttributeChangeEventArgs>
			DataManagerAttributeChanged
		{
			add		{ dataManagerAttributeChanged += value; }
			remove	{ dataManagerAttributeChanged -= value; }
		}
		/// <summary>
		/// Invokes the subscribers synchronously with the given sender; when eventsenabled is false
		/// or no handler is attached, nothing happens.
		/// </summary>
		private void OnDataManagerAttributeChanged(
			object sender, DataManagerAttributeChangeEventArgs e)
		{
			if (eventsenabled && dataManagerAttributeChanged != null)
			{
				dataManagerAttributeChanged(sender, e);
			}
		}
			
		public event EventHandler<ActivityListChangeEventArgs> ActivityListChanged
		{
			add		{ activityListChanged += value; }
			remove	{ activityListChanged -= value; }
		}
		/// <summary>
		/// The activity list methods check the same two conditions before building their arguments,
		/// so no event object is created when nobody listens.
		/// </summary>
		private void OnActivityListChanged(object sender, ActivityListChangeEventArgs e)
		{
			if (eventsenabled && activityListChanged != null)
			{
				activityListChanged(sender, e);
			}
		}
		
		public event EventHandler<ExtenderListChangeEventArgs> ExtenderListChanged
		{
			add		{ extenderListChanged += value; }
			remove	{ extenderListChanged -= value; }
		}		
		
		/// <summary>
		/// Raised only through Notify; the extender methods in this class change the list without
		/// raising it.
		/// </summary>
		private void OnExtenderListChanged(object sender, ExtenderListChangeEventArgs e)
		{
			if (eventsenabled && extenderListChanged != null)
			{
				extenderListChanged(sender, e);
			}			
		}

		public event EventHandler<DeviceListChangeEventArgs> DeviceListChanged
		{
			add		{ deviceListChanged += value; }
			remove	{ deviceListChanged -= value; }
		}
		
		/// <summary>
		/// Raised by InsertDevice, RemoveDevice, ReplaceDevice, DeleteDevice and RestoreDevice, and
		/// by Notify.
		/// </summary>
		private void OnDeviceListChanged(object sender, DeviceListChangeEventArgs e)
		{
			if (eventsenabled && deviceListChanged != null)
			{
				deviceListChanged(sender, e);
			}	
		}

		#endregion

		#region Public Properties
		/// <summary>
		/// Plain storage; setting it raises no event.
		/// </summary>
		public ProntoType	ProntoType
		{
			get
			{
				return prontoType;
			}
			set
			{
				prontoType = value;
			}
		}
		#endregion

		#region Public GetXXX Methods
		/// <summary>
		/// Get-or-create by id, used while loading: the first call for an id creates the image and
		/// stores it in imagesHash, later calls return the same object, and imageElementCount is
		/// raised to the id. The image is not put into images here; EliminateDuplicateImages or
		/// ResolveAfterLoadXgf does that later.
		/// </summary>
		public ICfImageElement GetImageElement(uint id)
		{
			ImageElement element = (ImageElement)imagesHash[id];
			if(element == null)
			{
				element = new ImageElement(this, id);

				this.imagesHash.Add(id, element);
			}
			if(this.imageElementCount < id)
				this.imageElementCount = id;
			return element;
		}
		/// <summary>
		/// Only one system activity exists: the first call creates it with the given id and later
		/// calls return it whatever id they pass, though each call still raises activityCount.
		/// </summary>
		public ICfSystemActivity GetSystemActivity(uint id)
		{
			if(this.systemActivity == null)
				this.systemActivity = new SystemActivity(this, id);
			if(this.activityCount < id)
				this.activityCount = id;
			return this.systemActivity;
		}
		/// <summary>
		/// Same single-instance rule as GetSystemActivity, applied to the home activity.
		/// </summary>
		public ICfHomeActivity GetHomeActivity(uint id)
		{
			if(this.homeActivity == null)
				this.homeActivity = new HomeActivity(this, id);
			if(this.activityCount < id)
				this.activityCount = id;
			return this.homeActivity;
		}
		/// <summary>
		/// Plain activities and the specialised kinds below share activitiesHash and activityCount;
		/// the built-in system, home and macro activities are kept in fields instead.
		/// </summary>
		public ICfActivity GetActivity(uint id)
		{
			Activity element = (Activity)activitiesHash[id];
			if(element == null)
			{
				element = new Activity(this, id);
				this.activitiesHash.Add(id, element);
			}
			if(this.activityCount < id)
				this.activityCount = id;
			return element;
		}
		/// <summary>
		/// If the id already holds an activity of another class, the direct cast throws
		/// InvalidCastException, whereas the function getters below return null on a type clash.
		/// The three getters that follow behave the same way for their own classes.
		/// </summary>
		public ICfLutronLightingActivity GetLutronLightingActivity(uint id)
		{
			LutronLightingActivity element = (LutronLightingActivity)activitiesHash[id];
			if(element == null)
			{
				element = new LutronLightingActivity(this, id);
				activitiesHash.Add(id, element);
			}
			if(this.activityCount < id)
				this.activityCount = id;
			return element;
		}
		public ICfEscientServerActivity GetEscientServerActivity(uint id)
		{
			EscientServerActivity element = (EscientServerActivity)activitiesHash[id];
			if(element == null)
			{
				element = new EscientServerActivity(this, id);
				activitiesHash.Add(id, element);
			}
			if(this.activityCount < id)
				this.activityCount = id;
			return element;
		}
		public ICfIMergeServerActivity GetIMergeServerActivity(uint id)
		{
			IMergeServerActivity element = (IMergeServerActivity)activitiesHash[id];
			if (element == null)
			{
				element = new IMergeServerActivity(this, id);
				activitiesHash.Add(id, element);
			}
			if (this.activityCount < id)
				this.activityCount = id;
			return element;
		}
		public ICfWindowsMediaCenterActivity
			GetWindowsMediaCenterActivity(uint id)
		{
			WindowsMediaCenterActivity element =
				(WindowsMediaCenterActivity)activitiesHash[id];
			if(element == null)
			{
				element = new WindowsMediaCenterActivity(this, id);
				activitiesHash.Add(id, element);
			}
			if(this.activityCount < id)
				this.activityCount = id;
			return element;
		}
		public ICfSpecialPagesActivity GetSpecialPagesActivity(uint id)
		{
			SpecialPagesActivity element =
				(SpecialPagesActivity)activitiesHash[id];
			if(element == null)
			{
				element = new SpecialPagesActivity(this, id);
				activitiesHash.Add(id, element);
			}
			if(this.activityCount < id)
				this.activityCount = id;
			return element;
		}
		/// <summary>
		/// Single macro activity, handled like the system activity.
		/// </summary>
		public ICFMacroActivity GetReusableMacrosActivity(uint id)
		{
			if(this.macroActivity == null)
				this.macroActivity = new MacroActivity(this, id);
			if(this.activityCount < id)
				this.activityCount = id;
			return this.macroActivity;
		}
		/// <summary>
		/// Categories have their own table but raise pageCount, so they draw ids from the page
		/// range.
		/// </summary>
		public ICFMacroCategory GetReusableMacroCategory(uint id)
		{
			MacroCategory element = (MacroCategory)macroCategoriesHash[id];
			if(element == null)
			{
				element = new MacroCategory(this, id);
				macroCategoriesHash.Add(id, element);
			}
			if(this.pageCount < id)
				this.pageCount = id;

			return element;
		}
		/// <summary>
		/// Macros raise itemCount, sharing the id range of the page items.
		/// </summary>
		public ICFMacro GetMacro(uint id)
		{
			Macro element = (Macro)macrosHash[id];
			if(element == null)
			{
				element = new Macro(this, id);
				macrosHash.Add(id, element);
			}
			if(this.itemCount < id)
				this.itemCount = id;
			return element;
		}
		/// <summary>
		/// Delegates to the macro activity; returns null while none has been created or loaded.
		/// </summary>
		public Collection<MacroCategory> GetMacroCategories()
		{
			if(this.macroActivity != null)
				return this.macroActivity.GetMacroCategories();
			return null;	//Should never be the case!
		}
		/// <summary>
		/// Extenders loaded here are later placed into slots by their ExtenderId in
		/// ResolveAfterLoad, not by this id.
		/// </summary>
		public ICfExtender GetExtender(uint id)
		{
			Extender element = (Extender)extendersHash[id];
			if(element == null)
			{
				element = new Extender(this, id);
				extendersHash.Add(id, element);
			}
			if(this.extenderCount < id)
				this.extenderCount = id;
			return element;
		}
		public ICfDevice GetDevice(uint id)
		{
			Device element = (Device)devicesHash[id];
			if(element == null)
			{
				element = new Device(this, id);
				devicesHash.Add(id, element);
			}
			if(this.deviceCount < id)
				this.deviceCount = id;
			return element;
		}
		/// <summary>
		/// Returns a loaded device whose brand, type, model and control type all match, strings
		/// compared with CompareTo; otherwise it registers a new device under deviceCount+1 and
		/// fills in the four values. The counter already holds the highest id seen, so that id is
		/// free: with devices 1 to 4 loaded the new one gets 5. It reads devicesHash, so it only
		/// works while the load tables exist.
		/// </summary>
		public ICfDevice GetDevice(string brand, string deviceType, string model, 
			DeviceControlType controlType)
		{
			ICfDevice dev = null;
			ICollection vals = devicesHash.Values;
			foreach(Device device in vals)
			{
				if(device.Brand.CompareTo(brand) == 0 && 
					device.DeviceType.CompareTo(deviceType) == 0 && 
					device.Model.CompareTo(model) == 0 && 
					device.ControlType == controlType)
				{
					return device;
				}
			}
			deviceCount++;
			dev = GetDevice(deviceCount);
			if(dev != null)
			{
				dev.Brand = brand;
				dev.DeviceType = deviceType;
				dev.Model = model;
				dev.ControlType = controlType;
			}
			return dev;
		}
		/// <summary>
		/// Keys are not cached: each call builds a new object with the given id and only raises the
		/// shared keyCount. Action lists, actions, includes and items below follow the same
		/// pattern.
		/// </summary>
		public ICfHardKey GetHardKey(uint id)
		{
			if(this.keyCount < id)
				this.keyCount = id;
			return new HardKey(this, id);
		}
		public ICfFirmKey GetFirmKey(uint id)
		{
			if(this.keyCount < id)
				this.keyCount = id;
			return new FirmKey(this, id);
		}
		public ICfRotaryKey GetRotaryKey(uint id)
		{
			if(this.keyCount < id)
				this.keyCount = id;
			return new RotaryKey(this, id);
		}
		public ICfActionList GetActionList(uint id)
		{
			if(this.actionListCount < id)
				this.actionListCount = id;
			return new ActionList(this, id);
		}
		/// <summary>
		/// Returns the registered function when it is an IR function and null when the id belongs
		/// to another function type; an unknown id creates and registers a new IrFunction and
		/// raises functionCount.
		/// </summary>
		public ICfIrFunction GetIrFunction(uint id)
		{
			Function function = (Function)functionsHash[id];
			if(function != null)
			{
				if(function.Type == FunctionType.IR)
					return (ICfIrFunction)function;
				else
					return null;	//If returned represents another function type inform the caller!
			}
			else
			{
				IrFunction irfunction = new IrFunction(this, id);
				functionsHash.Add(id, irfunction);
				if(functionCount < id)
					functionCount = id;
				return irfunction;
			}
		}

		/// <summary>
		/// Reuses one IR function per device and code. A cache keyed by device keeps the codes and
		/// their functions in two parallel lists, so position i in one belongs with position i in
		/// the other. A new code gets id functionCount+1, is added to the device and appended to
		/// both lists together, keeping them aligned. A null device or empty code returns null. It
		/// goes through GetIrFunction, so it needs functionsHash, which exists only until the
		/// resolve step.
		/// </summary>
		public ICfIrFunction GetAndAddIrFunction(
			ICfDevice device, string irCode, bool protectedCode)
		{
			if (device == null || String.IsNullOrEmpty(irCode))
				return null;

			if (!dictionaryIRCodes.ContainsKey(device))
			{
				dictionaryIRCodes.Add(device, new Collection<string>());
				dictionaryIRFunctions.Add(device, new Collection<ICfIrFunction>());
			}

			// IndexOf compares the code strings by value, so the same code text sent twice for one
			// device maps to the function created the first time.
			int index = dictionaryIRCodes[device].IndexOf(irCode);
			if (index >= 0)
			{
				return dictionaryIRFunctions[device][index];
			}
			else
			{
				// Pre-incrementing gives an id above every one seen so far, so GetIrFunction
				// creates a function rather than finding one.
				functionCount++;
				ICfIrFunction irfunction = GetIrFunction(functionCount);
				if (irfunction != null)
				{
					irfunction.ProtectedCode = protectedCode;
					irfunction.IrCode = irCode;
					device.AddFunction(irfunction);

					dictionaryIRFunctions[device].Add(irfunction);
					dictionaryIRCodes[device].Add(irCode);
				}
				
				return irfunction;
			}
		}

		/// <summary>
		/// Serial counterpart of GetIrFunction, with the same null result when the id belongs to
		/// another function type.
		/// </summary>
		public ICfSerialFunction GetSerialFunction(uint id)
		{
			Function function = (Function)functionsHash[id];
			if(function != null)
			{
				if(function.Type == FunctionType.Serial)
					return (ICfSerialFunction)function;
				else
					return null;	//If returned represents another function type inform the caller!
			}
			else
			{
				SerialFunction serialfunction = new SerialFunction(this, id);
				functionsHash.Add(id, serialfunction);
				if(functionCount < id)
					functionCount = id;
				return serialfunction;
			}
		}

		/// <summary>
		/// Reuses a serial function of the device whose Command equals the given command; otherwise
		/// creates one under a new function id, sets the command and adds it to the device. Unlike
		/// the IR variant it searches the device's own functions instead of a cache.
		/// </summary>
		public ICfSerialFunction GetAndAddSerialFunction(ICfDevice device, string command)
		{
			if (device == null)
				return null;

			ICfSerialFunction serFunction = null;

			Collection<ICfFunction> allFunctions;
			device.GetFunctions(out allFunctions);			
			for (int funcNr = 0; funcNr < allFunctions.Count; funcNr++)
			{
				serFunction = allFunctions[funcNr] as ICfSerialFunction;
				if (serFunction != null && serFunction.Command.CompareTo(command) == 0)
				{
					return serFunction;
				}
			}

			functionCount++;
			serFunction = GetSerialFunction(functionCount);
			if (serFunction != null)
			{
				serFunction.Command = command;
				device.AddFunction(serFunction);
			}
			
			return serFunction;
		}
		
		/// <summary>
		/// Registers a delay with its type on first use; a later call with the same id but a
		/// different DelayType returns null instead of the stored delay.
		/// </summary>
		public ICfDeviceDelay GetDeviceDelay(uint id, DelayType delayType)
		{
			DeviceDelay deviceDelay = (DeviceDelay)deviceDelaysHash[id];
			if(deviceDelay != null)
			{
				if(deviceDelay.DelayType == delayType)
					return deviceDelay;
				else
					return null;	//If returned represents another delay inform the caller!
			}
			else
			{
				deviceDelay = new DeviceDelay(this, id);
				deviceDelay.DelayType = delayType;
				deviceDelaysHash.Add(id, deviceDelay);
				if(deviceDelayCount < id)
					deviceDelayCount = id;
				return deviceDelay;
			}
		}
		
		/// <summary>
		/// Pages and overlay pages share pagesHash and pageCount; each getter casts the stored
		/// entry to its own class.
		/// </summary>
		public ICfPage GetPage(uint id)
		{
			Page element = (Page)pagesHash[id];
			if(element == null)
			{
				element = new Page(this, id);
				this.pagesHash.Add(id, element);
			}
			if(this.pageCount < id)
				this.pageCount = id;
			return element;
		}

		public ICfOverlayPage GetOverlayPage(uint id)
		{
			OverlayPage element = (OverlayPage)pagesHash[id];
			if (element == null)
			{
				element = new OverlayPage(this, id);
				this.pagesHash.Add(id, element);
			}
			if (this.pageCount < id)
				this.pageCount = id;
			return element;
		}
			
		/// <summary>
		/// Every action kind raises the same actionCount, so action ids form one range across
		/// kinds.
		/// </summary>
		public ICfFunctionAction GetFunctionAction(uint id)
		{
			if(this.actionCount < id)
				this.actionCount = id;
			return new FunctionAction(this, id);
		}
		public ICfDelayAction GetDelayAction(uint id)
		{
			if(this.actionCount < id)
				this.actionCount = id;
			return new DelayAction(this, id);
		}
		public ICfJumpAction GetJumpAction(uint id)
		{
			if(this.actionCount < id)
				this.actionCount = id;
			return new JumpAction(this, id);
		}
		public ICfMacroAction GetMacroAction(uint id)
		{
			if(this.actionCount < id)
				this.actionCount = id;
			return new MacroAction(this, id);
		}
		public ICfOverlayAction GetOverlayAction(uint id)
		{
			if(this.actionCount < id)
				this.actionCount = id;
			return new OverlayAction(this, id);
		}
		/// <summary>
		/// Script includes are built afresh each call and raise includeCount.
		/// </summary>
		public ICfScriptInclude GetScriptInclude(uint id)
		{
			if(this.includeCount < id)
				this.includeCount = id;
			return new ScriptInclude(this, id);
		}
		public ICfSoundAction GetSoundAction(uint id)
		{
			if(this.actionCount < id)
				this.actionCount = id;
			return new SoundAction(this, id);
		}
		public ICfRelayAction GetRelayAction(uint id)
		{
			if(this.actionCount < id)
				this.actionCount = id;
			return new RelayAction(this, id);
		}
		public ICfChannelMacroAction GetChannelMacroAction(uint id)
		{
			if(this.actionCount < id)
				this.actionCount = id;
			return new ChannelMacroAction(this, id);
		}
		/// <summary>
		/// Power senses use no counter; the id is passed through unchanged.
		/// </summary>
		public ICfPowerSense GetPowerSense(uint id)
		{
			return new PowerSense(this, id);
		}
		/// <summary>
		/// Items are built afresh each call and share itemCount with macros.
		/// </summary>
		public ICfButtonItem GetButtonItem(uint id)
		{
			if(this.itemCount < id)
				this.itemCount = id;
			return new ButtonItem(this, id);
		}
		public ICfPanelItem GetPanelItem(uint id)
		{
			if(this.itemCount < id)
				this.itemCount = id;
			return new PanelItem(this, id);
		}
		public ICfSystemItem GetSystemItem(uint id)
		{
			if(this.itemCount < id)
				this.itemCount = id;
			return new SystemItem(this, id);
		}
		public ICfGroupItem GetGroupItem(uint id)
		{
			if(this.itemCount < id)
				this.itemCount = id;
			return new GroupItem(this, id);
		}

		/// <summary>
		/// Copies the non-null, non-deleted activities into a new collection typed by the
		/// interface; the caller gets a snapshot, so adding to it does not change the manager.
		/// </summary>
		public void GetActivities(out Collection<ICfActivity> cfActivities)
		{
			cfActivities = new Collection<ICfActivity>();
			Activity cfLocalActivity = null;
			for(int index = 0; index < activities.Count; index++)
			{
				cfLocalActivity = activities[index];
				if(cfLocalActivity != null && !cfLocalActivity.Deleted)
				{
					cfActivities.Add(cfLocalActivity);
				}
			}
		}
		
		/// <summary>
		/// Only images that are neither deleted nor unreferenced are returned.
		/// </summary>
		public void GetImages(out Collection<ICfImageElement> cfImages)
		{
			cfImages = new Collection<ICfImageElement>();
			ImageElement cfLocalImage = null;
			for(int index = 0; index < images.Count; index++)
			{
				cfLocalImage = images[index];
				if(cfLocalImage != null && !cfLocalImage.Deleted && cfLocalImage.Referred)
				{
					cfImages.Add(cfLocalImage);
				}
			}
		}

		/// <summary>
		/// Null slots and deleted extenders are left out, so fewer than MaxExtenderCount entries
		/// may come back.
		/// </summary>
		public void GetExtenders(out Collection<ICfExtender> cfExtenders)
		{
			cfExtenders = new Collection<ICfExtender>();
			Extender	cfLocalExtender = null;
			for(int index = 0; index < extenders.Count; index++)
			{
				cfLocalExtender = extenders[index];
				if(cfLocalExtender != null && !cfLocalExtender.Deleted)
				{
					cfExtenders.Add(cfLocalExtender);
				}
			}
		}

		public void GetDevices(out Collection<ICfDevice> cfDevices)
		{
			cfDevices = new Collection<ICfDevice>();
			Device	cfLocalDevice = null;
			for(int index = 0; index < devices.Count; index++)
			{
				cfLocalDevice = devices[index];
				if(cfLocalDevice != null && !cfLocalDevice.Deleted)
				{
					cfDevices.Add(cfLocalDevice);
				}
			}
		}
		#endregion

		#region Public "Create" methods
		/// <summary>
		/// Null and empty input both store an empty string, so the getter never returns null.
		/// </summary>
		public string UserComments
		{
			get { return this.userComments;}
			set	
			{
				if (String.IsNullOrEmpty(value))
				{
					this.userComments = "";
					return;
				}
				this.userComments = value; 
			}
		}

		/// <summary>
		/// Database-facing wrappers that forward to the Create methods, which assign the next id
		/// from the counters.
		/// </summary>
		public void CreateDevice(out IDbDevice device)
		{
			device = CreateDevice();
		}

		public void CreateIrFunction(out IDbIrFunction irFunction)
		{
			irFunction = CreateIrFunction();
		}

		public void CreateSerialFunction(out IDbSerialFunction serialFunction)
		{
			serialFunction = CreateSerialFunction();
		}

		/// <summary>
		/// Casts with as, so an object of another class becomes null and InsertDevice then returns
		/// -1.
		/// </summary>
		public int AddDevice(IDbDevice device)
		{
			return AddDevice(device as Device);
		}

		/// <summary>
		/// Same filter as the ICfDevice overload, typed for the database interface.
		/// </summary>
		public void GetDevices(out Collection<IDbDevice> dbDevices)
		{
			dbDevices = new Collection<IDbDevice>();
			Device	cfLocalDevice = null;
			for (int index = 0; index < devices.Count; index++)
			{
				cfLocalDevice = devices[index];
				if (cfLocalDevice != null && !cfLocalDevice.Deleted)
				{
					dbDevices.Add(cfLocalDevice);
				}
			}
		}
		#endregion


		/// <summary>
		/// The manager reports Unknown, which has no case in CopyToClipboard(Element) and so falls
		/// to its logging default.
		/// </summary>
		public override ElementType ElementType
		{
			get	{ return ElementType.Unknown; }
		}		

		#region Element Base Class Implementation
		/// <summary>
		/// Second load phase, run after the Get methods have filled the tables. Steps run in this
		/// order: the IR caches are reset, images are deduplicated and resolved, extenders are put
		/// into their slots, devices are listed and resolved, and activities come last. The tables
		/// are nulled at the end, after which the id-based getters no longer work.
		/// </summary>
		public override void ResolveAfterLoad()
		{	
			// Resets the per-device caches used by GetAndAddIrFunction.
			dictionaryIRCodes.Clear();
			dictionaryIRFunctions.Clear();
			// Rebuilds images from imagesHash, dropping images that fail to load and pointing
			// duplicate ids at one shared image.
			EliminateDuplicateImages();

			int index;
			for(index = 0; index < images.Count; index++)
			{
				images[index].Parent = this;
				images[index].ResolveAfterLoad();
			}

			// Appends MaxExtenderCount empty slots; each loaded extender then lands at the index
			// equal to its ExtenderId, and extenders whose id is ExtenderId.Invalid are skipped.
			for(index = 0; index < MaxExtenderCount; index++)
				extenders.Add(null);

			Extender extender = null;
			// Positional walk over extendersHash: the int index selects by insertion order, not by
			// id key.
			for(index = 0; index < extendersHash.Count; index++)
			{
				extender = (Extender)extendersHash[index];
				if(extender != null && extender.ExtenderId != ExtenderId.Invalid)
				{
					extenders[(int)extender.ExtenderId] = extender;
					extender.Restore();
				}
			}
			// Empty slots get a newly created extender whose ExtenderId is the slot index; for
			// example slot 5 with nothing loaded gets ExtenderId 5 and the next id from
			// extenderCount. Filled slots are parented and resolved.
			for(index = 0; index < extenders.Count; index++)
			{
				extender = extenders[index];
				if(extender == null)
				{
					extender = CreateExtender();
					extender.ExtenderId = (ExtenderId)index;
					extenders[index] = extender;	//Assign the created extender to the slot
					extender.Parent = this;
				}
				else
				{
					extender.Parent = this;
					extender.ResolveAfterLoad();
				}
			}

			// Devices enter the list in table insertion order, then each one is parented and
			// resolved.
			this.devices.Clear();
			Device device = null;
			for(index = 0; index < devicesHash.Count; index++)
			{
				device = (Device)devicesHash[index];
				if(device != null)
				{
					this.devices.Add(device);
				}
			}
			for(index = 0; index < devices.Count; index++)
			{
				devices[index].Parent = this;
				devices[index].ResolveAfterLoad();
			}

			// A file without a system activity gets one built from the template or as a blank
			// default; a loaded one is parented and resolved. The macro and home activities follow
			// the same rule.
			if(this.systemActivity == null)
			{
				this.activityCount++;
				this.systemActivity = CreateSystemActivity();
				this.systemActivity.Parent = this;
				activities.Add(this.systemActivity);				
			}
			else
			{
				systemActivity.Parent = this;
				systemActivity.ResolveAfterLoad();
			}

			if(this.macroActivity == null)
			{
				this.activityCount++;
				this.macroActivity = CreateReusableMacrosActivity();
				this.macroActivity.Parent = this;
				activities.Add(this.macroActivity);				
			}
			else
			{
				macroActivity.Parent = this;
				macroActivity.ResolveAfterLoad();
			}

			if(this.homeActivity == null)
			{
				this.activityCount++;
				this.homeActivity = CreateHomeActivity();
				this.homeActivity.Parent = this;
				this.activities.Add(this.homeActivity);				
			}
			else
			{
				this.homeActivity.Parent = this;
				this.homeActivity.ResolveAfterLoad();
			}


			// The list is rebuilt so the three built-in activities occupy indices 0, 1 and 2,
			// followed by the other activities in table insertion order.
			activities.Clear();
			activities.Add(this.systemActivity);	//Activity[0]
			activities.Add(this.macroActivity);		//Activity[1]
			activities.Add(this.homeActivity);		//Activity[2]

			Activity activity = null;
			for(int activityId = 0; activityId < activitiesHash.Count; activityId++)
			{
				activity = (Activity)activitiesHash[activityId];
				if(activity != null)
				{
					activities.Add(activity);
				}
			}

			//Activity[0] is the system activity, Activity[1] is the macro activity and
			//Activity[2] is the home, which have been resolved above
			for(int activityId = 3; activityId < activities.Count; activityId++)
			{
				activities[activityId].Parent = this;
				activities[activityId].ResolveAfterLoad();
			}
			this.ClearHashTables();	//This method clears all the hash tables and frees the memory used by them
		}
	
		/// <summary>
		/// Renumbers the referenced images 1, 2, 3 in list order before writing; unreferenced ones
		/// are skipped and keep their old ids. With images A, B and C where only A and C are
		/// referenced, A gets 1 and C gets 2.
		/// </summary>
		public override void ResolveBeforeSave()
		{
			uint nextId = 1;
			ImageElement image = null;
			for(int imageIndex = 0; imageIndex < images.Count; imageIndex++)
			{
				image = images[imageIndex];
				if(image != null && image.Referred)
				{
					image.Id = nextId;
					image.ResolveBeforeSave();
					nextId++;
				}
			}		
		}
		#endregion

		/// <summary>
		/// Load phase for the XGF format: images are loaded from the project temp folder and kept
		/// only when loading succeeds, devices are listed and resolved, the macro activity is
		/// resolved but not put into activities, and the other activities come from the table in
		/// insertion order. Unlike ResolveAfterLoad it creates no default activities or extenders
		/// and does not deduplicate images; it also nulls the tables at the end.
		/// </summary>
		public void ResolveAfterLoadXgf()
		{
			string filesdirpath	= Project.TempFolderPath;

			images.Clear();
			ImageElement image = null;
			for(int imageId = 0; imageId < imagesHash.Count; imageId++)
			{
				image = (ImageElement)imagesHash[imageId];
				if(image != null)
				{
					bool success = image.Load(filesdirpath);
					if (success)
					{
						images.Add(image);
						image.Parent = this;
						image.ResolveAfterLoad();
					}
				}
			}
			
			devices.Clear();
			Device device = null;
			for(int deviceId = 0; deviceId < devicesHash.Count; deviceId++)
			{
				device = (Device)devicesHash[deviceId];
				if(device != null)
				{
					devices.Add(device);
				}
			}
			for(int deviceIndex = 0; deviceIndex < devices.Count; deviceIndex++)
			{
				devices[deviceIndex].Parent = this;
				devices[deviceIndex].ResolveAfterLoad();
			}

			activities.Clear();
			if(macroActivity != null)
			{
				macroActivity.Parent = this;
				macroActivity.ResolveAfterLoad();
			}

			Activity activity = null;
			for(int activityId = 0; activityId < activitiesHash.Count; activityId++)
			{
				activity = (Activity)activitiesHash[activityId];
				if(activity != null)
				{
					activities.Add(activity);
					activity.Parent = this;
					activity.ResolveAfterLoad();
				}
			}

			this.ClearHashTables();	//This method clears all the hash tables and frees the memory used by them
		}

		/// <summary>
		/// Resolves images one by one and saves them in temp files directory,
		/// so that they can later be accessed for establishing connection with database
		/// </summary>
		/// <returns>Images resolved and written into temp files folder</returns>
		public Collection<ImageElement> ResolveAndSaveAllImages(Activity activity)
		{
			// This local list hides the images field; it records each image once by reference, so
			// an image used by several keys or items is saved once and keeps the first id it got.
			Collection<ImageElement> images = new Collection<ImageElement>();
			uint imageId = 1;//First image should have ID 1

			ImageElement image = null;
			//Start with the background image first so that it has id 1
			image = activity.BackgroundImage;
			// The order fixes the ids: background first, then each firm key's normal and pressed
			// image, then the page items depth first. With a background, one firm key with two
			// distinct images and a page with one button image, ids run 1 to 4 when every save
			// succeeds.
			if(image != null && !images.Contains(image))
			{
				imageId = ResolveAndSaveImage(image, imageId);
				images.Add(image);
			}

			//Loop through the firm keys and save the images
			Collection<FirmKey> firmkeys = activity.GetFirmKeys();
			for(int keyCount = 0; keyCount < firmkeys.Count; keyCount++)
			{
				if(firmkeys[keyCount] != null)
				{
					image = firmkeys[keyCount].Image;
					if(image != null && !images.Contains(image))
					{
						imageId = ResolveAndSaveImage(image, imageId);
						images.Add(image);
					}
					image = firmkeys[keyCount].PressedImage;
					if(image != null && !images.Contains(image))
					{
						imageId = ResolveAndSaveImage(image, imageId);
						images.Add(image);
					}
				}
			}

			//Loop through pages and then the items, buttons and panels
			Collection<Page> activityPages = activity.GetPages();
			Collection<Item> activityPageItems = null;
			// Pages continue numbering where the firm keys stopped, since imageId is passed into
			// and returned from each call.
			foreach(Page page in activityPages)
			{
				activityPageItems = page.GetItems();
				imageId = ResolveAndSaveAllImages(activityPageItems, imageId, images);
			}
			return images;
		}

		/// <summary>
		/// Resolves images one by one and saves them in temp files directory,
		/// so that they can later be accessed for establishing connection with database
		/// </summary>
		/// <returns>Images resolved and written into temp files folder</returns>
		public Collection<ImageElement> ResolveAndSaveAllImages(Page page)
		{
			//Just resolve the images belonging to the current page
			Collection<ImageElement> images = new Collection<ImageElement>();
			uint imageId = 1;//First image should have ID 1
			Collection<Item> items = page.GetItems();
			imageId = ResolveAndSaveAllImages(items, imageId, images);
			return images;
		}

		/// <summary>
		/// Walks items recursively and returns the next free id. Buttons contribute their normal
		/// and pressed images, panels one image, system items all their images, and groups recurse
		/// into their children; other item types are ignored.
		/// </summary>
		private uint ResolveAndSaveAllImages(Collection<Item> items, uint imageId, Collection<ImageElement> images)
		{
			ButtonItem button = null;
			PanelItem panel = null;
			GroupItem group = null;
			SystemItem system = null;
			ImageElement image = null;
			Collection<Item> itemCollection = null;
			
			foreach(Item item in items)
			{
				switch(item.ItemType)
				{
					case ItemType.Button:
						button = item as ButtonItem;
						if(button != null)
						{
							image = button.Image;
							if(image != null && !images.Contains(image))
							{
								imageId = ResolveAndSaveImage(image, imageId);
								images.Add(image);
							}
							image = button.PressedImage;
							if(image != null && !images.Contains(image))
							{
								imageId = ResolveAndSaveImage(image, imageId);
								images.Add(image);
							}
						}
						break;
					case ItemType.Panel:
						panel = item as PanelItem;
						if(panel != null)
						{
							image = panel.Image;
							if(image != null && !images.Contains(image))
							{
								imageId = ResolveAndSaveImage(image, imageId);
								images.Add(image);
							}
						}
						break;
					case ItemType.SystemItem:
						system = item as SystemItem;
						if(system != null)
						{
							Collection<ImageElement> systemImages = system.GetImages();
							foreach(ImageElement systemImage in systemImages)
							{
								if(systemImage != null && !images.Contains(systemImage))
								{
									imageId = ResolveAndSaveImage(systemImage, imageId);
									images.Add(systemImage);
								}
							}
						}
						break;
					case ItemType.Group:
						group = item as GroupItem;
						if(group != null)
						{							
							itemCollection = group.GetItems();
							// Nested groups share imageId and the result list, so ids stay
							// consecutive across nesting levels.
							imageId = ResolveAndSaveAllImages(itemCollection, imageId, images);
						}
						break;
				}
			}
			return imageId;
		}

		/// <summary>
		/// Assigns the id, prepares the image and writes it to the temp folder, advancing the id
		/// only when Save reports success. A failed save leaves the image holding the id and the
		/// next image gets the same number: if image 3 fails, the following image is also 3.
		/// </summary>
		private uint ResolveAndSaveImage(ImageElement image, uint imageId)
		{
			//First, set the image ID
			image.Id = imageId;

			//Resolve each image and save it to a file
			image.ResolveBeforeSave();

			//Save image into temp files directory
			if(image.Save(Project.TempFolderPath))
			{					
				//First image should have ID 1
				imageId++;
			}
			return imageId;
		}






		/// <summary>
		/// Backing value for UserComments; starts empty and the setter keeps it non-null.
		/// </summary>
		private string userComments = "";
		// IR Code is unique per Device, so dictionaries of pairs
		// <Device, collection of IR Codes> and <Device, collection of IR functions> are used
		Dictionary<ICfDevice, Collection<string>> dictionaryIRCodes			= new Dictionary<ICfDevice, Collection<string>>();
		/// <summary>
		/// Parallel to dictionaryIRCodes: for each device, entry i here is the function created for
		/// code i there, and both lists are only ever appended to together.
		/// </summary>
		Dictionary<ICfDevice, Collection<ICfIrFunction>> dictionaryIRFunctions = new Dictionary<ICfDevice, Collection<ICfIrFunction>>();

		#region User Methods - Creat, Clear, Get, Save, Load
		#region Create a new element
		/// <summary>
		/// Takes the next include id and links the script as the include's library object; the
		/// include is not added to any collection here.
		/// </summary>
		public ScriptInclude CreateScriptInclude(LibraryScript script)
		{
			this.includeCount++;
			ScriptInclude include =  new ScriptInclude(this, this.includeCount);
			include.LibraryObject = script;
			return include;
		}

		/// <summary>
		/// Reserves the next image id, loads the file, and on failure gives the id back and returns
		/// null. If an equal image already exists according to IsSameAs, the new one is disposed,
		/// the id given back and the existing image returned; only a distinct image is appended to
		/// images. Decrementing restores the counter because no other id was issued in between.
		/// </summary>
		public ImageElement CreateImageElement(string fileName)
		{
			this.imageElementCount++;
			ImageElement image =  new ImageElement(this, this.imageElementCount);
			bool success = image.Load(fileName);
			if(!success)
			{
				imageElementCount--;
				image.Dispose();
				return null;
			}
			for(int index = 0; index < images.Count; index++)
			{
				if(image.IsSameAs(images[index]))
				{
					imageElementCount--;
					image.Dispose();
					return images[index];
				}
			}
			images.Add(image);	//Only add to the collection when really a new new image
			return image;
		}

		/// <summary>
		/// Same as the file overload, but the source is checked for Valid before decoding; an
		/// invalid or undecodable source yields null with the id given back.
		/// </summary>
		public ImageElement CreateImageElement(ImageSource imagedata)
		{
			this.imageElementCount++;
			ImageElement image =  new ImageElement(this, this.imageElementCount);
			if(!imagedata.Valid)
			{
				imageElementCount--;
				image.Dispose();
				return null;
			}
			bool success = image.FromSource(imagedata);
			if(!success)
			{
				imageElementCount--;
				image.Dispose();
				return null;
			}
			for(int index = 0; index < images.Count; index++)
			{
				if(image.IsSameAs(images[index]))
				{
					imageElementCount--;
					image.Dispose();
					return images[index];
				}
			}
			images.Add(image);	//Only add to the collection when really a new new image
			return image;
		}

		/// <summary>
		/// Returns an existing equal image without copying, else a copy bound to this manager; this
		/// method does not append the copy to images, and null input returns null.
		/// </summary>
		public ImageElement CreateImageElement(ImageElement referenceImageElement)
		{
			if(referenceImageElement == null)
				return null;

			//First see if the image exists, in which case return that image
			for(int index = 0; index < images.Count; index++)
			{
				if(referenceImageElement.IsSameAs(images[index]))
				{
					return images[index];
				}
			}
			
			//if this is a new image, then create a copy of it
			ImageElement copyImage = referenceImageElement.CreateCopy(this) as ImageElement;
			return copyImage;
		}

		/// <summary>
		/// Prefers the default system activity template from SystemProjectManager, copied into this
		/// manager after taking an activity id; without a template it builds a blank one with a
		/// stretched background and the default hard and firm keys.
		/// </summary>
		public SystemActivity CreateSystemActivity()
		{
			SystemActivity defaultactivity = SystemProjectManager.Instance.GetDefaultSystemActivity();
			if(defaultactivity != null)
			{
				this.activityCount++;
				return defaultactivity.CreateCopy(this) as SystemActivity;
			}
			else
			{
				defaultactivity = CreateBlankSystemActivity();
				defaultactivity.StretchBackground = true;
				defaultactivity.AddDefaultHardKeys();
				defaultactivity.AddDefaultFirmKeys();
				return defaultactivity;
			}
		}

		/// <summary>
		/// Same template-or-blank choice for the macro activity; the blank one gets the default
		/// macro categories.
		/// </summary>
		public MacroActivity CreateReusableMacrosActivity()
		{
			MacroActivity defaultactivity = SystemProjectManager.Instance.GetDefaultMacroActivity();
			if(defaultactivity != null)
			{
				this.activityCount++;
				return defaultactivity.CreateCopy(this) as MacroActivity;
			}
			else
			{
				defaultactivity = CreateBlankMacroActivity();
				defaultactivity.AddDefaultMacroCategories();
				defaultactivity.StretchBackground = true;
				return defaultactivity;
			}
		}

		/// <summary>
		/// Home counterpart, adding the default hard and firm keys on the blank path.
		/// </summary>
		public HomeActivity CreateHomeActivity()
		{
			HomeActivity defaultactivity = SystemProjectManager.Instance.GetDefaultHomeActivity();
			if(defaultactivity != null)
			{
				this.activityCount++;
				return defaultactivity.CreateCopy(this) as HomeActivity;
			}
			else
			{
				defaultactivity = CreateBlankHomeActivity();
				defaultactivity.StretchBackground = true;
				defaultactivity.AddDefaultHardKeys();
				defaultactivity.AddDefaultFirmKeys();
				return defaultactivity;
			}
		}

		/// <summary>
		/// Builds a usable activity: a first page at index 0, and an action list whose first action
		/// jumps to that page, plus default keys, a stretched background and a localized name. It
		/// takes ids for the activity, the page and the jump action.
		/// </summary>
		public Activity CreateActivity()
		{
			this.activityCount++;
			Activity activity = new Activity(this, this.activityCount);
			Page page = CreatePage();					//First Page
			activity.InsertPage(0, page);
			JumpAction jumpAction = CreateJumpAction();	//First Action
			jumpAction.JumpType = JumpActionType.Page;
			jumpAction.Activity = activity;
			jumpAction.Page = page;
			activity.ActionList.AddAction(jumpAction);
			//add HardKeys
			activity.AddDefaultHardKeys();
			activity.AddDefaultFirmKeys();
			//Other basic initializations
			activity.StretchBackground = true;
			activity.Name = Program.RM.GetString("NewActivityName");
			return activity;
		}

		/// <summary>
		/// The four specialised activity creators from here on share the template-or-blank pattern;
		/// only the template getter and the blank creator differ.
		/// </summary>
		public LutronLightingActivity CreateLightingControlActivity()
		{
			LutronLightingActivity defaultactivity =
				SystemProjectManager.Instance.GetDefaultLutronLightingActivity();
			if(defaultactivity != null)
			{
				this.activityCount++;
				return defaultactivity.CreateCopy(this) as LutronLightingActivity;
			}
			else
			{
				defaultactivity = CreateBlankLightingControlActivity();
				defaultactivity.StretchBackground = true;
				defaultactivity.AddDefaultHardKeys();
				defaultactivity.AddDefaultFirmKeys();
				return defaultactivity;
			}
		}

		public EscientServerActivity CreateEscientServerActivity()
		{
			EscientServerActivity defaultactivity =
				SystemProjectManager.Instance.GetDefaultEscientActivity();
			if(defaultactivity != null)
			{
				this.activityCount++;
				return defaultactivity.CreateCopy(this) as EscientServerActivity;
			}
			else
			{
				defaultactivity = CreateBlankEscientServerActivity();
				defaultactivity.StretchBackground = true;
				defaultactivity.AddDefaultHardKeys();
				defaultactivity.AddDefaultFirmKeys();
				return defaultactivity;
			}
		}

		public IMergeServerActivity CreateIMergeServerActivity()
		{
			IMergeServerActivity defaultactivity =
				SystemProjectManager.Instance.GetDefaultIMergeServerActivity();
			if (defaultactivity != null)
			{
				this.activityCount++;
				return defaultactivity.CreateCopy(this) as IMergeServerActivity;
			}
			else
			{
				defaultactivity = CreateBlankIMergeServerActivity();
				defaultactivity.StretchBackground = true;
				defaultactivity.AddDefaultHardKeys();
				defaultactivity.AddDefaultFirmKeys();
				return defaultactivity;
			}
		}

		public WindowsMediaCenterActivity CreateWindowsMediaCenterActivity()
		{
			WindowsMediaCenterActivity defaultactivity =
				SystemProjectManager.Instance.GetDefaultWindowsMediaCenterActivity();
			if(defaultactivity != null)
			{
				this.activityCount++;
				return defaultactivity.CreateCopy(this) as WindowsMediaCenterActivity;
			}
			else
			{
				defaultactivity = CreateBlankWindowsMediaCenterActivity();
				defaultactivity.StretchBackground = true;
				defaultactivity.AddDefaultHardKeys();
				defaultactivity.AddDefaultFirmKeys();
				return defaultactivity;
			}
		}
		
		/// <summary>
		/// The id comes from extenderCount and is unrelated to the ExtenderId slot the caller sets
		/// afterwards.
		/// </summary>
		public Extender CreateExtender()
		{
			this.extenderCount++;
			return new Extender(this, this.extenderCount);
		}

		/// <summary>
		/// Next device id is one above the highest seen; the device is not in devices until
		/// AddDevice or InsertDevice places it.
		/// </summary>
		public Device CreateDevice()
		{
			this.deviceCount++;
			return new Device(this, this.deviceCount);
		}

		public HardKey CreateHardKey()
		{
			this.keyCount++;
			return new HardKey(this, this.keyCount);
		}

		public FirmKey CreateFirmKey()
		{
			this.keyCount++;
			return new FirmKey(this, this.keyCount);
		}

		public RotaryKey CreateRotaryKey()
		{
			this.keyCount++;
			return new RotaryKey(this, this.keyCount);
		}

		public ActionList CreateActionList()
		{
			this.actionListCount++;
			return new ActionList(this, this.actionListCount);
		}

		public IrFunction CreateIrFunction()
		{
			this.functionCount++;
			return new IrFunction(this, functionCount++);
		}

		public SerialFunction CreateSerialFunction()
		{
			this.functionCount++;
			return new SerialFunction(this, functionCount++);
		}

		public DeviceDelay CreateDeviceDelay()
		{
			this.deviceDelayCount++;
			return new DeviceDelay(this, deviceDelayCount++);
		}

		/// <summary>
		/// Takes the next page id and sets the localized default name; the caller places the page
		/// in an activity.
		/// </summary>
		public Page CreatePage()
		{
			this.pageCount++;
			Page newpage = new Page(this, this.pageCount);
			newpage.Name = Program.RM.GetString("NewPageName");
			return newpage;			
		}

		/// <summary>
		/// Picks the template model: normally the project's ProntoType, but in a TSW9500 project an
		/// activity targeting TSU9600 or TSU9800 uses its own model. Returns null when
		/// SystemProjectManager has no more-keys page for that model, and pageCount only advances
		/// when a template is copied.
		/// </summary>
		public Page CreateMoreKeysPageForActivity(Activity activity)
		{
			ProntoType prontotype = this.ProntoType;

			if(this.ProntoType == ProntoType.TSW9500)
			{
				if(activity.ProntoType == ProntoType.TSU9600 ||
					activity.ProntoType == ProntoType.TSU9800)
				{
					prontotype = activity.ProntoType;
				}
			}

			Page defaultHardKeyPage = SystemProjectManager.Instance.GetDefaultMoreKeysPage(prontotype);
			if(defaultHardKeyPage != null)
			{
				this.pageCount++;
				return defaultHardKeyPage.CreateCopy(this) as Page;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Blank overlay with its own page id and the default page name, unlike the model overload,
		/// which copies a template and may return null.
		/// </summary>
		public OverlayPage CreateOverlayPage()
		{
			this.pageCount++;
			OverlayPage overlay = new OverlayPage(this, this.pageCount);
			//Set default PageName 
			overlay.Name = Program.RM.GetString("NewPageName");
			return overlay;
		}

		/// <summary>
		/// Uses the activity's model, not the project's, to choose the overlay template.
		/// </summary>
		public OverlayPage CreateOverlayPageForActivity(Activity activity)
		{
			return CreateOverlayPage(activity.ProntoType);
		}

		/// <summary>
		/// Copies the model's default overlay template; returns null and leaves pageCount unchanged
		/// when there is none.
		/// </summary>
		public OverlayPage CreateOverlayPage(ProntoType prontoType)
		{
			OverlayPage defaultoverlay = SystemProjectManager.Instance.GetDefaultOverlayPage(prontoType);
			if(defaultoverlay != null)
			{
				this.pageCount++;
				return defaultoverlay.CreateCopy(this) as OverlayPage;
			}
			else
			{
				return null;
			}
		}

		public FunctionAction CreateFunctionAction()
		{
			this.actionCount++;
			return new FunctionAction(this, actionCount++);
		}

		public DelayAction CreateDelayAction()
		{
			this.actionCount++;
			return new DelayAction(this, actionCount++);
		}

		public JumpAction CreateJumpAction()
		{
			this.actionCount++;
			return new JumpAction(this, actionCount++);
		}

		public SoundAction CreateSoundAction()
		{
			this.actionCount++;
			return new SoundAction(this, actionCount++);
		}

		public RelayAction CreateRelayAction()
		{
			this.actionCount++;
			return new RelayAction(this, actionCount++);
		}

		public ChannelMacroAction CreateChannelMacroAction()
		{
			this.actionCount++;
			return new ChannelMacroAction(this, actionCount++);
		}

		public MacroAction CreateMacroAction()
		{
			this.actionCount++;
			return new MacroAction(this, actionCount++);
		}

		public OverlayAction CreateOverlayAction()
		{
			this.actionCount++;
			return new OverlayAction(this, actionCount++);
		}

		/// <summary>
		/// A KeyAlias is a way to simulate a page key swap
		/// It maps a Key on any page to the same key on an alternate 
		/// page in the activity
		/// </summary>
		/// <returns></returns>
		public KeyAliasAction CreateKeyAliasAction()
		{
			this.actionCount++;
			return new KeyAliasAction(this, actionCount++);
		}

		/// <summary>
		/// Creates a Power Sense with id 1
		/// </summary>
		/// <returns>Power Sense for a new page</returns>
		public PowerSense CreatePowerSense()
		{
			return new PowerSense(this, 1);
		}

		/// <summary>
		/// Buttons get the localized default label text; the other items are created bare.
		/// </summary>
		public ButtonItem CreateButtonItem()
		{
			this.itemCount++;
			ButtonItem item = new ButtonItem(this, this.itemCount);
			item.Label.Text = Program.RM.GetString("DefaultLabelText");
			return item;
		}

		public PanelItem CreatePanelItem()
		{
			this.itemCount++;
			return new PanelItem(this, this.itemCount);
		}

		public SystemItem CreateSystemItem()
		{
			this.itemCount++;
			return new SystemItem(this, this.itemCount);
		}

		public GroupItem CreateGroupItem()
		{
			this.itemCount++;
			return new GroupItem(this, this.itemCount);
		}

		public MacroCategory CreateMacroCategory()
		{
			this.pageCount++;	//Macro Categories(Pages) and macros(Items) have a different id range
			MacroCategory category = new MacroCategory(this, this.pageCount);
			category.Name = Program.RM.GetString("NewMacroCategoryName");
			return category;
		}

		public Macro CreateMacro()
		{
			this.itemCount++;
			Macro macro = new Macro(this, this.itemCount);
			macro.Name = Program.RM.GetString("NewMacroName");
			return macro;
		}

		/// <summary>
		/// The blank creators only take an id and set a name; they add no pages or keys, which the
		/// template-or-blank creators above add on their blank path.
		/// </summary>
		public SystemActivity CreateBlankSystemActivity()
		{
			this.activityCount++;
			SystemActivity activity = new SystemActivity(this, this.activityCount);
			activity.Name = Program.RM.GetString("SystemActivityName");
			return activity;
		}

		public MacroActivity CreateBlankMacroActivity()
		{
			this.activityCount++;
			MacroActivity activity = new MacroActivity(this, this.activityCount);
			// Unlike the other blank activities, this name is a fixed string rather than a
			// resource lookup.
			activity.Name = "Re-usable Macros";
			return activity;
		}

		public HomeActivity CreateBlankHomeActivity()
		{
			this.activityCount++;
			HomeActivity activity = new HomeActivity(this, this.activityCount);
			activity.Name = Program.RM.GetString("HomeActivityName");
			return activity;
		}

		public Activity CreateBlankActivity()
		{
			this.activityCount++;
			Activity activity = new Activity(this, this.activityCount);
			activity.Name = Program.RM.GetString("NewActivityName");
			return activity;
		}

		public LutronLightingActivity CreateBlankLightingControlActivity()
		{
			this.activityCount++;
			LutronLightingActivity activity = new LutronLightingActivity(this, activityCount);
			activity.Name = Program.RM.GetString("NewLutronLightingActivityName");
			return activity; 
		}

		public EscientServerActivity CreateBlankEscientServerActivity()
		{
			this.activityCount++;
			EscientServerActivity activity = new EscientServerActivity(this, activityCount);
			activity.Name = Program.RM.GetString("NewEscientServerActivityName");
			return activity;
		}

		public IMergeServerActivity CreateBlankIMergeServerActivity()
		{
			this.activityCount++;
			IMergeServerActivity activity =
				new IMergeServerActivity(this, activityCount);
			activity.Name = Program.RM.GetString("NewIMergeServerActivityName");
			return activity;
		}

		public WindowsMediaCenterActivity CreateBlankWindowsMediaCenterActivity()
		{
			this.activityCount++;
			WindowsMediaCenterActivity activity =
				new WindowsMediaCenterActivity(this, activityCount);
			activity.Name = Program.RM.GetString("NewWindowsMediaCenterActivityName");
			return activity;
		}
		#endregion

		#region Lookup Methods
		/// <summary>
		/// The built-in activities live in fields rather than activitiesHash, so they are matched
		/// by Id first; other ids go to the table, which exists only until the resolve step. The as
		/// cast yields null for a missing id or an entry of another class, and the other Lookup
		/// methods work the same way.
		/// </summary>
		public Activity LookupActivity(uint id)
		{
			if(systemActivity != null && systemActivity.Id == id)
				return systemActivity;
			if(macroActivity != null && macroActivity.Id == id)
				return macroActivity;
			if(homeActivity != null && homeActivity.Id == id)
				return homeActivity;
			return activitiesHash[id] as Activity;
		}

		public Device LookupDevice(uint id)
		{
			return devicesHash[id] as Device;
		}

		public Extender LookupExtender(uint id)
		{
			return extendersHash[id] as Extender;
		}

		public ImageElement LookupImage(uint id)
		{
			return imagesHash[id] as ImageElement;
		}

		public Page LookupPage(uint id)
		{
			return pagesHash[id] as Page;
		}

		public Function LookupFunction(uint id)
		{
			return functionsHash[id] as Function;
		}

		public MacroCategory LookupMacroCategory(uint id)
		{
			return macroCategoriesHash[id] as MacroCategory;
		}

		public Macro LookupMacro(uint id)
		{
			return macrosHash[id] as Macro;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Disposes and removes all images, extenders, devices and activities, walking each list
		/// from the end so RemoveAt never shifts an entry still to be visited, then drops the
		/// built-in activity fields. Only image entries are checked for null, so the other three
		/// lists must hold no null entries when this runs.
		/// </summary>
		public virtual void Close()
		{
			int count = 0;
			if(images != null)
			{
				count = images.Count;
				for(int index = count - 1; index >= 0; index--)
				{
					if(images[index] != null)
						images[index].Dispose();
					images[index] = null;
					images.RemoveAt(index);
				}
			}
			if(extenders != null)
			{
				count = extenders.Count;
				for(int index = count - 1; index >= 0; index--)
				{
					extenders[index].Dispose();
					extenders[index] = null;
					extenders.RemoveAt(index);
				}
			}
			if(devices != null)
			{
				count = devices.Count;
				for(int index = count - 1; index >= 0; index--)
				{
					devices[index].Dispose();
					devices[index] = null;
					devices.RemoveAt(index);
				}
			}
			if(activities != null)
			{
				count = activities.Count;
				for(int index = count - 1; index >= 0; index--)
				{
					activities[index].Dispose();
					activities[index] = null;
					activities.RemoveAt(index);
				}
			}
			systemActivity = null;
			homeActivity = null;
			macroActivity = null;
		}

		/// <summary>
		/// Rebuilds images from imagesHash in insertion order. Each image is loaded from the temp
		/// folder; one that fails is nulled in the table at its position. An image equal to one
		/// already kept, by IsSameAs, is not added; its id key is pointed at the kept image
		/// instead, so every id that named either copy now resolves to the same object. Returns
		/// true in every case.
		/// </summary>
		public bool EliminateDuplicateImages()
		{
			bool duplicate = false;
			images.Clear();
			ImageElement image = null;
			for(int index = 0; index < imagesHash.Count; index++)
			{
				image = (ImageElement)imagesHash[index];
				if(image != null)
				{
					string filesdirpath = Project.TempFolderPath;
					bool success = image.Load(filesdirpath);
					if(!success)
					{	
						//If the image cannot be loaded for some reason then drop it
						imagesHash[index] = null;
						continue;
					}
					duplicate = false;
					for(int otherindex = 0; otherindex < images.Count; otherindex++)
					{
						if(image.IsSameAs(images[otherindex]))
						{
							// Setting a value by an existing uint key replaces it in place, so the
							// table's order and count stay fixed during this positional loop.
							imagesHash[image.Id] = images[otherindex];	//Use the equivalent image
							duplicate = true;
							break;
						}
					}
					if(!duplicate)
						images.Add(image);	//Only add to the collection when really a new new image
				}
			}
			return true;
		}

		//Simple implementation only used for XGF(from TPM)
		public bool SaveImages(string filesDirPath)
		{
			// Writes each referenced image to the folder; the Save results are not checked and
			// true is returned regardless.
			ImageElement image = null;
			for(int index = 0; index < images.Count; index++)
			{
				image = images[index];
				if(image != null && image.Referred)	//Only save referred images
				{
					image.Save(filesDirPath);
				}
			}
			return true;
		}

		/**
			* Copies the library files included by the activity
			*/
		public int SaveLibraries(string libraryDirPath, ICfActivity activity, out bool error)
		{
			// Copies each include's file into a subfolder of libraryDirPath named by the string
			// value of its library type, creating the folder when absent and overwriting an
			// existing file. A failure is logged, sets error and moves on to the next include; the
			// return value counts only successful copies.
			error = false;
			int count = 0;
			foreach(Include include in activity.GetIncludes())
			{
				try
				{
					string dirName = StringEnum.GetStringValue(include.LibraryType as Enum);
					string libtypedirpath = Path.Combine(libraryDirPath, dirName);
					if(!System.IO.Directory.Exists(libtypedirpath))
						System.IO.Directory.CreateDirectory(libtypedirpath);
					include.FileInfo.CopyTo(Path.Combine(libtypedirpath, include.Filename), true);
					count++;
				}
				catch(Exception exception)
				{
					Log.Exception(exception);
					error = true;
				}
			}
			return count;
		}

		/// <summary>
		/// Sums the copies over every activity in the list, deleted ones included; the per-activity
		/// error flags are discarded, and the nullable result is never null here.
		/// </summary>
		public int? SaveLibraries(string libraryDirPath)
		{
			int count = 0;
			bool error;
			int workcount;
			foreach(ICfActivity activity in activities)
			{
				workcount = SaveLibraries(libraryDirPath, activity, out error);
				count += workcount;
			}
			return count;
		}

		/// <summary>
		/// Appends new extenders for the missing slots, from the current count up to
		/// MaxExtenderCount, giving each its position as ExtenderId. With 10 extenders present it
		/// adds ids 10 to 15; with 16 or more it adds nothing.
		/// </summary>
		public void SetDefaultsForNewProject()
		{
			Extender	extender = null;
			for(int extenderCount = this.extenders.Count; 
				extenderCount < MaxExtenderCount; extenderCount++)
			{
				extender = CreateExtender();
				extender.ExtenderId = (ExtenderId)extenderCount;
				extender.Parent = this;
				extenders.Add(extender);
			}
		}
		#endregion

		#region Private Functions
		/// <summary>
		/// Clears all the hashtables.
		/// This function must be called after the table data has been 
		/// tranferred to collections, networks and other forms of data storage.
		/// Note: This mean also all the hash tables are out of use after this call.
		/// </summary>
		private void ClearHashTables()
		{
			// Images not marked Used have their image data disposed before the table is emptied;
			// all ten tables are then set to null, so a later Get or Lookup call that reads one
			// throws NullReferenceException.
			ImageElement image = null;
			for(int index = 0; index < imagesHash.Count; index++)
			{
				image = (ImageElement)imagesHash[index];
				if(image != null && !image.Used)
				{
					image.ImageData.Dispose();	//This will cause the underlying image to be disposed
					image = null;				//Free the object
				}
			}
			imagesHash.Clear();
			imagesHash = null;
				
			extendersHash.Clear();
			extendersHash = null;

			devicesHash.Clear();
			devicesHash = null;

			pagesHash.Clear();
			pagesHash = null;

			activitiesHash.Clear();
			activitiesHash = null;

			functionsHash.Clear();
			functionsHash = null;

			deviceDelaysHash.Clear();
			deviceDelaysHash = null;
	
			includesHash.Clear();
			includesHash = null;

			macrosHash.Clear();
			macrosHash = null;

			macroCategoriesHash.Clear();
			macroCategoriesHash = null;
		}
		#endregion

		#endregion

		#region Methods used by ProDb

		/**
			* To be used only after resolving the macro categories
			*/
		public void ReconnectMacros(MacroCategory originalCategory, 
			MacroCategory replacedCategory, uint targetStartIndex)
		{
			// Retargets every link aimed at the original category to the replacement, then the
			// links of each original macro to the replacement macro shifted by targetStartIndex.
			// With 5 items in the replacement and targetStartIndex 2, the loop covers indices 0 to
			// 2, mapping original macro i to replacement macro i+2. Each link collection is
			// cleared after use.
			Collection<ILink<MacroCategory, MacroCategoryAttributeChangeEventArgs>> 
				MacroCategoryLinks = originalCategory.GetLinks();
			foreach(ILink<MacroCategory, MacroCategoryAttributeChangeEventArgs> link in MacroCategoryLinks)
			{
				link.ReplaceTarget(originalCategory, replacedCategory);
			}

			if(MacroCategoryLinks != null)
				MacroCategoryLinks.Clear();
			
			for(int index=0; index<replacedCategory.ItemCount-targetStartIndex; index++)
			{
				Collection<ILink<Macro, MacroAttributeChangeEventArgs>> macroLinks;
				macroLinks = originalCategory.GetMacros()[index].GetLinks();
				foreach(ILink<Macro, MacroAttributeChangeEventArgs> link in macroLinks)
				{
					link.ReplaceTarget(
						originalCategory.GetMacros()[index],
						replacedCategory.GetMacros()[index+(int)targetStartIndex]);
				}

				if(macroLinks != null)
					macroLinks.Clear();
			}
		}


		/**
			* To be used only after resolving the activities
			*/
		public void ReconnectJumps(Activity originalActivity, Activity replacedActivity)
		{
			//Reconnect activity jumps for the activities
			Collection<ILink<Activity, ActivityAttributeChangeEventArgs>> 
				activityLinks = originalActivity.GetLinks();
			// Activity links first, then page links paired by position: page i of the original is
			// retargeted to page i of the replacement, for as many pages as the replacement has.
			foreach(ILink<Activity, ActivityAttributeChangeEventArgs> link in activityLinks)
			{
				link.ReplaceTarget(originalActivity, replacedActivity);
			}

			if(activityLinks != null)
				activityLinks.Clear();
			
			//Reconnect 'page jumps' for the activity
			for(int index=0; index<replacedActivity.PageCount; index++)
			{
				Collection<ILink<Page, PageAttributeChangeEventArgs>> pageLinks;
				pageLinks = originalActivity.GetPage(index).GetLinks();
				foreach(ILink<Page, PageAttributeChangeEventArgs> link in pageLinks)
				{
					link.ReplaceTarget(
						originalActivity.GetPage(index),
						replacedActivity.GetPage(index));
				}

				if(pageLinks != null)
					pageLinks.Clear();
			}
		}

		/**
			* To be used only after resolving the home activities and home pages
			*/
		public void ReconnectHomeJumps(Page originalPage, Page replacedPage)
		{
			//Reconnect page jumps for the activities
			Collection<ILink<Page, PageAttributeChangeEventArgs>> 
				pageLinks = originalPage.GetLinks();
			// Single-page version, used for home pages: retargets the page's links and then clears
			// them.
			foreach(ILink<Page, PageAttributeChangeEventArgs> link in pageLinks)
			{
				link.ReplaceTarget(originalPage, replacedPage);
			}

			if(pageLinks != null)
				pageLinks.Clear();
		}
		#endregion

		#region Public GetXXX methods for everything
		/// <summary>
		/// Unlike GetImages with an out parameter, deleted images are kept here as long as they are
		/// referenced.
		/// </summary>
		public Collection<ImageElement> GetImages()
		{
			Collection<ImageElement> imagesLocal = new Collection<ImageElement>();
			ImageElement element = null;
			for(int index = 0; index < images.Count; index++)
			{
				element = images[index];
				if(element != null && element.Referred)
				{
					imagesLocal.Add(element);
				}
			}
			return imagesLocal;
		}

		public SystemActivity GetSystemActivity()
		{
			return this.systemActivity;
		}

		/// <summary>
		/// Slot 0 is kept for the system activity: it is appended when the list is empty and
		/// otherwise overwrites index 0.
		/// </summary>
		public void SetSystemActivity(SystemActivity activity)
		{
			this.systemActivity = activity;
			if(activities.Count == 0)
				activities.Add(this.systemActivity);
			else
				activities[0] = this.systemActivity;
			this.systemActivity.Parent = this;
		}

		public MacroActivity GetReusableMacrosActivity()
		{
			return this.macroActivity;
		}

		/// <summary>
		/// Appends only when exactly one activity is present, otherwise overwrites index 1, so the
		/// system activity must be set first; CreateCopy calls the three setters in slot order.
		/// </summary>
		public void SetReusableMacrosActivity(MacroActivity activity)
		{
			this.macroActivity = activity;
			if(activities.Count == 1)
				activities.Add(this.macroActivity);
			else
				activities[1] = this.macroActivity;
			this.macroActivity.Parent = this;
		}

		public HomeActivity GetHomeActivity()
		{
			return this.homeActivity;
		}

		/// <summary>
		/// Same rule for slot 2, which needs slots 0 and 1 filled first.
		/// </summary>
		public void SetHomeActivity(HomeActivity activity)
		{
			this.homeActivity = activity;
			if(activities.Count == 2)
				activities.Add(this.homeActivity);
			else
				activities[2] = this.homeActivity;
			this.homeActivity.Parent = this;
		}

		/// <summary>
		/// Returns the first activity of that type in list order, deleted or not, or null; the
		/// single-type getters below work the same way.
		/// </summary>
		public EscientServerActivity GetEscientServerActivity()
		{
			for (int index = 0; index < activities.Count; index++)
			{
				if(activities[index].Type == ActivityType.EscientServer)
					return activities[index] as EscientServerActivity;
			}
			return null;
		}

		public LutronLightingActivity GetLutronLightingActivity()
		{
			for (int index = 0; index < activities.Count; index++)
				if(activities[index].Type == ActivityType.LutronLighting)
					return activities[index] as LutronLightingActivity;
			return null;
		}

		public IMergeServerActivity GetIMergeServerActivity()
		{
			for (int index = 0; index < activities.Count; index++)
				if(activities[index].Type == ActivityType.IMergeServer)
					return activities[index] as IMergeServerActivity;
			return null;
		}

		public WindowsMediaCenterActivity GetWindowsMediaCenterActivity()
		{
			for (int index = 0; index < activities.Count; index++)
				if(activities[index].Type == ActivityType.WindowsMediaCenter)
					return activities[index] as WindowsMediaCenterActivity;
			return null;
		}

		public SpecialPagesActivity GetSpecialPagesActivity()
		{
			for (int index = 0; index < activities.Count; index++)
				if(activities[index].Type == ActivityType.SpecialPages)
					return activities[index] as SpecialPagesActivity;
			return null;
		}

		public Collection<Activity> GetActivities()
		{
			Collection<Activity> localactivities = new Collection<Activity>();
			Activity	activity = null;
			for(int index = 0; index < activities.Count; index++)
			{
				activity = activities[index];
				if(activity != null && !activity.Deleted)
				{
					localactivities.Add(activity);
				}
			}
			return localactivities;
		}

		/**
			* This read only property counts the activities that are not deleted.
			*/
		public int ActivityCount
		{
			get
			{
				Activity	activity = null;
				int	count = 0;
				for(int index = 0; index < this.activities.Count; index++)
				{
					activity = activities[index];
					if(activity != null && !activity.Deleted)
					{
						count++;
					}
				}
				return count;
			}
		}

		/**
			* Returns the index of the activity without counting the deleted activities
			* in front of it.
			*/
		public int IndexOf(Activity activity)
		{
			// Converts a raw list position into the visible one by subtracting the deleted
			// activities before it: with [A, B deleted, C], C is at raw 2 and visible 1. An
			// activity not in the list gets -1, as does a deleted one.
			if(activity == null || activity.Deleted)
				return -1;
			int index = activities.IndexOf(activity);

			int deletedCount = 0;
			for(int localIndex = 0; localIndex < index; localIndex++)
			{
				if(activities[localIndex].Deleted)
					deletedCount++;
			}
			return index-deletedCount;
		}

		public Collection<Activity> GetActivitiesIncludingDeleted()
		{
			Collection<Activity> localactivities = new Collection<Activity>();
			Activity activity = null;
			for(int index = 0; index < activities.Count; index++)
			{
				activity = activities[index];
				if(activity != null)
				{
					localactivities.Add(activity);
				}
			}
			return localactivities;
		}
		#region Collection of Activities

		/// <summary>
		/// Appends at the raw end of the list, after any deleted activities.
		/// </summary>
		public int AddActivity(Activity activity)
		{
			return InsertActivity(this.activities.Count, activity);
		}

		/**
			* This function removes the activity from the collection without deleting it
			* and returns its former index.
			*/
		public int RemoveActivity(Activity activity)
		{
			// Physically removes the activity and clears its parent; both the return value and the
			// event carry the raw position, deleted entries counted.
			if(activity == null)
				return -1;
			int index = activities.IndexOf(activity);

			if(index < 0)
				return index;

			activities.Remove(activity);
			activity.Parent = null;
			//Fire event for removing activity
			if(eventsenabled && activityListChanged != null)
			{
				int[] indices = new int[1]; indices[0] = index;
				Activity[] activitiesLocal = new Activity[1]; activitiesLocal[0] = activity;
				ActivityListChangeEventArgs eventargs = new ActivityListChangeEventArgs(
					ActivityListChangeEventArgs.ChangeFlags.Removed, 1, indices, activitiesLocal);
				OnActivityListChanged(this, eventargs);
			}

			return index;
		}

		/**
			* This method does not throw any exception, but fails silently when the array index
			* is invalid or the activity was null in the first place. Also does not delete
			* any linked actions or items or firm and rotary keys, deleting only the activity.
			*/
		public int DeleteActivity(Activity activity)
		{
			// Only flags the activity as deleted; it keeps its place in the list, and the event
			// reports its raw position.
			if(activity == null)
				return -1;
			int index = activities.IndexOf(activity);
			
			if(index < 0)
				return index;
			
			activity.Delete();
			//Fire event for deleting activity
			if(eventsenabled && activityListChanged != null)
			{
				int[] indices = new int[1]; indices[0] = index;
				Activity[] activitiesLocal = new Activity[1]; activitiesLocal[0] = activity;
				ActivityListChangeEventArgs eventargs = new ActivityListChangeEventArgs(
					ActivityListChangeEventArgs.ChangeFlags.Deleted, 1, indices, activitiesLocal);
				OnActivityListChanged(this, eventargs);
			}
			return index;
		}

		/**
			* This method silently fails if the activity was null in the first place or it did not 
			* belong to the data manager to begin with. Also does not restore any linked 
			* actions or items or firm and rotary keys, restoring only the activity.
			*/
		public int RestoreActivity(Activity activity)
		{
			// Clears the deleted flag in place and again reports the raw position.
			if(activity == null)
				return -1;
			int index = activities.IndexOf(activity);
			
			if(index < 0)
				return index;
			
			activity.Restore();
			//Fire event for restoring activity
			if(eventsenabled && activityListChanged != null)
			{
				int[] indices = new int[1]; indices[0] = index;
				Activity[] activitiesLocal = new Activity[1]; activitiesLocal[0] = activity;
				ActivityListChangeEventArgs eventargs = new ActivityListChangeEventArgs(
					ActivityListChangeEventArgs.ChangeFlags.Restored, 1, indices, activitiesLocal);
				OnActivityListChanged(this, eventargs);
			}

			return index;
		}

		/// <summary>
		/// An activity already present returns its current raw index without moving. Otherwise the
		/// index is clamped to 0..Count; the return value is that raw index while the event reports
		/// the visible index from IndexOf.
		/// </summary>
		public int InsertActivity(int index, Activity activity)
		{
			if(activity == null)
				return -1;

			int currentIndex = activities.IndexOf(activity);
			if(currentIndex >= 0)
				return currentIndex;	//The activity already exists in the collection

			if(index < 0)
				index = 0;
			else if(index > activities.Count)
				index = activities.Count;

			activity.Parent = this;
			activities.Insert(index, activity);
			//Fire event for inserting activity
			if(eventsenabled && activityListChanged != null)
			{
				int[] indices = new int[1]; indices[0] = IndexOf(activity);
					Activity[] activitiesLocal = new Activity[1]; activitiesLocal[0] = activity;
				ActivityListChangeEventArgs eventargs = new ActivityListChangeEventArgs(
					ActivityListChangeEventArgs.ChangeFlags.Added, 1, indices, activitiesLocal);
				OnActivityListChanged(this, eventargs);
			}
			return index;
		}

		/// <summary>
		/// After the system or home activity, the new one goes to the position after
		/// HomeActivity.Index; otherwise right after the reference's raw position. A reference not
		/// in the list yields -1.
		/// </summary>
		public int InsertActivityAfter(Activity insertActivity, Activity referenceActivity)
		{
			if(insertActivity == null || referenceActivity == null)
				return -1;
			
			//First see the insertActivity is part of the collection
			int index = activities.IndexOf(insertActivity);
			if(index >= 0)
				return index;	//Activity already in the collection

			//Find the current index of the referenceActivity.
			if(referenceActivity == systemActivity || referenceActivity == homeActivity)
				index = HomeActivity.Index+1;
			else
			{
				index = activities.IndexOf(referenceActivity);
				if(index < 0) 
					return index;	//Reference Activity was not found, bail out!
				index++;			//Activity after activity index;
			}
			return InsertActivity(index, insertActivity);
		}

		/**
			* If either parameters were null or we could find one of the two activities
			* in the list then the operation is not performed and we return -1, otherwise
			* we return the NEW index of the 'relocated' activity(index).
			*/
		public int ReorderActivity(Activity activity, Activity referenceActivity)
		{
			// Moves activity to just after referenceActivity. The target accounts for the removal:
			// if the activity comes before the reference, the reference shifts down once the
			// activity is removed, so its old index is used, otherwise index+1. In [S, M, H, A, B,
			// C], moving A after C targets 5 and gives [S, M, H, B, C, A]; moving C after A
			// targets 4 and gives [S, M, H, A, C, B]. A null, system or home reference targets
			// HomeActivity.Index+1.
			int currentIndex	= -1;	//i.e. outcome index
			int referenceIndex	= -1;	//i.e. 1nd index
			int index			= 0;
			int nrOfActivities	= activities.Count;
		
			//First find the current activity index
			for(index = 0; index < nrOfActivities; index++)
			{
				if(activities[index] == activity)
				{
					currentIndex = index;
					break;
				}
			}
			//then find the reference or the first activity
			if(referenceActivity == null || 
				referenceActivity == systemActivity || referenceActivity == homeActivity)
			{
				referenceIndex = HomeActivity.Index+1;
			}
			else
			{
				for(index = 0; index < nrOfActivities; index++)
				{
					if(activities[index] == referenceActivity)
					{
						referenceIndex = index;	//Without the reference activity
						if(currentIndex <= index)
							break;	//The activity list would not change after resolving
						//the 'current' activity after 'reference' activity.

						referenceIndex++; //due to 'disappearing' current activity
						break;
					}
				}
			}
			// A missing activity returns -1; a missing reference, or a target equal to the current
			// place, returns the current index with no change and no event.
			if (currentIndex < 0 || referenceIndex < 0 || currentIndex == referenceIndex)
				return currentIndex;
			// After RemoveAt the list has one fewer entry, so Count-1 is the largest index Insert
			// then accepts.
			if (referenceIndex >= nrOfActivities)
				referenceIndex = nrOfActivities - 1;
			activities.RemoveAt(currentIndex);
			activities.Insert(referenceIndex, activity);
			//Fire event for replacing a activity
			if(eventsenabled && activityListChanged != null)
			{
				int[] indices = new int[1]; indices[0] = IndexOf(activity);
				Activity[] activitiesLocal = new Activity[1]; activitiesLocal[0] = activity;
				ActivityListChangeEventArgs eventargs = new ActivityListChangeEventArgs(
					ActivityListChangeEventArgs.ChangeFlags.Reordered, 1, 
					indices, activitiesLocal);
				OnActivityListChanged(this, eventargs);
			}
			return referenceIndex;
		}
		#endregion
		#region Collection of Devices
		public Collection<Device> GetDevices()
		{
			Collection<Device> localdevices = new Collection<Device>();
			Device	device = null;
			for(int index = 0; index < devices.Count; index++)
			{
				device = devices[index];
				if(device != null && !device.Deleted)
				{
					localdevices.Add(device);
				}
			}
			return localdevices;
		}

		/**
			* This read only property counts the devices that are not deleted.
			*/
		public int DeviceCount
		{
			get
			{
				Device	device = null;
				int	count = 0;
				for(int index = 0; index < this.devices.Count; index++)
				{
					device = devices[index];
					if(device != null && !device.Deleted)
					{
						count++;
					}
				}
				return count;
			}
		}

		/**
			* Returns the index of the device without counting the deleted devices
			* in front of it.
			*/
		public int IndexOf(Device device)
		{
			// Visible position of a device, computed as IndexOf(Activity) does for activities.
			if(device == null || device.Deleted)
				return -1;
			int index = devices.IndexOf(device);

			int deletedCount = 0;
			for(int localindex = 0; localindex < index; localindex++)
			{
				if(devices[localindex].Deleted)
					deletedCount++;
			}
			return index-deletedCount;
		}

		public int IndexOfIncludingDeleted(Device device)
		{
			return devices.IndexOf(device);
		}

		public Collection<Device> GetDevicesIncludingDeleted()
		{
			Collection<Device> localdevices = new Collection<Device>();
			Device	device = null;
			for(int index = 0; index < devices.Count; index++)
			{
				device = devices[index];
				if(device != null)
				{
					localdevices.Add(device);
				}
			}
			return localdevices;
		}

		public int AddDevice(Device device)
		{
			return InsertDevice(this.devices.Count, device);
		}

		/// <summary>
		/// Mirrors InsertActivity: a device already present returns its raw index, the index is
		/// clamped, and the event reports the visible index while the return value is raw.
		/// </summary>
		public int InsertDevice(int index, Device device)
		{
			if(device == null)
				return -1;

			int currentIndex = devices.IndexOf(device);
			if(currentIndex >= 0)
				return currentIndex;	//The device already exists in the collection

			if(index < 0)
				index = 0;
			else if(index > devices.Count)
				index = devices.Count;

			device.Parent = this;
			devices.Insert(index, device);
			if(eventsenabled && deviceListChanged != null)
			{
				int[] indices = new int[1]; indices[0] = IndexOf(device);
				Device[] devicesLocal = new Device[1]; devicesLocal[0] = device;
				DeviceListChangeEventArgs eventargs = new DeviceListChangeEventArgs(
					DeviceListChangeEventArgs.ChangeFlags.Added, 1, 
					indices, devicesLocal);
				OnDeviceListChanged(this, eventargs);
			}
			return index;
		}

		/// <summary>
		/// The new device goes right after the reference's raw position; a reference not in the
		/// list yields -1.
		/// </summary>
		public int InsertDeviceAfter(Device insertDevice, Device referenceDevice)
		{
			if(insertDevice == null || referenceDevice == null)
				return -1;
			
			//First see the insertDevice is part of the collection
			int index = devices.IndexOf(insertDevice);
			if(index >= 0)
				return index;	//Device already in the collection

			//Find the current index of the referenceDevice.
			if(referenceDevice == null)
				index = 0;
			else
			{
				index = devices.IndexOf(referenceDevice);
				if(index < 0) 
					return index;	//Reference Device was not found, bail out!
				index++;			//Device after reference device index;
			}
			return InsertDevice(index, insertDevice);
		}


		/// <summary>
		/// The visible index is read before removal, since afterwards the device is no longer in
		/// the list; the event carries that visible index and the method returns the raw one.
		/// </summary>
		public int RemoveDevice(Device device)
		{
			if(device == null)
				return -1;	//If any param is null don't proceed

			int activeindex = devices.IndexOf(device);

			if(activeindex < 0)
				return -1;	//Device not in the list, then cannot be removed!

			int deviceindex = IndexOf(device);
			devices.Remove(device);
			device.Parent = null;
			//Fire an event for removing an device
			if(eventsenabled && deviceListChanged != null)
			{
				int[] indices = new int[1]; indices[0] = deviceindex;
				Device[] devicesLocal = new Device[1]; devicesLocal[0] = device;
				DeviceListChangeEventArgs eventargs = new DeviceListChangeEventArgs(
					DeviceListChangeEventArgs.ChangeFlags.Removed, 1, 
					indices, devicesLocal);
				OnDeviceListChanged(this, eventargs);
			}
			return activeindex;
		}

		/// <summary>
		/// Replaces an Device with a new Device replacement
		/// Re-establish equivalent functions and update the links
		/// that referred to the original device and its functions
		/// </summary>
		/// <param name="original">Device to be replaced</param>
		/// <param name="replacement">Device with which to replace</param>
		/// <returns>The index at which the replaced device was positioned</returns>
		public int ReplaceDevice(Device original, Device replacement)
		{
			if(original == null || replacement == null)
				return -1;	//If any param is null don't proceed

			int activeindex = devices.IndexOf(original);

			if(activeindex < 0)
				return -1;	//Original device is not in the list, then cannot be replaced!

			int deviceindex = IndexOf(original);

			// Everything referring to the original is captured before it leaves the list: its
			// functions including deleted ones, the function actions returned by
			// ReconnectBrokenLinks, a map from original to equivalent replacement functions, the
			// device links and each function's links.
			Collection<Function> functions = original.GetFunctionsIncludingDeleted();
			Dictionary<FunctionAction, Function> hardKeyReferences = 
				original.ReconnectBrokenLinks(replacement);

			Dictionary<Function, Function> functionMap =
				Device.GetEquivalentFunctions(original, replacement);
			Collection<ILink<Device, DeviceAttributeChangeEventArgs>> 
				deviceLinks = original.GetLinks();
			Dictionary<Function, Collection<ILink<Function, ElementEventArgs>>>
				functionLinks = new Dictionary<Function,Collection<ILink<Function,ElementEventArgs>>>();
			foreach(Function function in functions)
			{
				functionLinks.Add(function, function.GetLinks());
			}
			
			// The replacement takes the original's raw position.
			devices.Remove(original);
			original.Parent = null;
			//We are inserting at the same index
			devices.Insert(activeindex, replacement);
			replacement.Parent = this;
			foreach(ILink<Device, DeviceAttributeChangeEventArgs> link in deviceLinks)
			{
				link.ReplaceTarget(original, replacement);
			}
			// Each link to an original function is retargeted to its mapped equivalent; a linked
			// function with no entry in functionMap makes the indexer throw KeyNotFoundException,
			// so the map must cover every function that has links.
			foreach(Function function in functions)
			{
				foreach(ILink<Function, ElementEventArgs> link in functionLinks[function])
				{
					link.ReplaceTarget(function, functionMap[function]);
				}
			}

			// Reassigns the function of each function action collected by ReconnectBrokenLinks.
			foreach(KeyValuePair<FunctionAction, Function> pair in hardKeyReferences)
			{
				pair.Key.Function = pair.Value;
			}
			//clear all temporary data
			if(functions != null)
				functions.Clear();
			if(hardKeyReferences != null)
				hardKeyReferences.Clear();
			if(functionMap != null)
				functionMap.Clear();
			if(deviceLinks != null)
				deviceLinks.Clear();
			if(functionLinks != null)
			{
				foreach(KeyValuePair<Function, Collection<ILink<Function, ElementEventArgs>>> pair in functionLinks)
				{
					pair.Value.Clear();
				}
				functionLinks.Clear();
			}
			//Fire an event for replacing an device
			if(eventsenabled && deviceListChanged != null)
			{
				// Both indices are the replacement's visible position, paired with the original
				// and the replacement in the devices array.
				int[] indices = new int[2]; indices[0] = indices[1] =
											IndexOf(replacement);
				Device[] devicesLocal = new Device[2]; 
				devicesLocal[0] = original; devicesLocal[1] = replacement;
				DeviceListChangeEventArgs eventargs = new DeviceListChangeEventArgs(
					DeviceListChangeEventArgs.ChangeFlags.Replaced, 2, 
					indices, devicesLocal);
				OnDeviceListChanged(this, eventargs);
			}
			return activeindex;
		}

		/**
			* This method does not throw any exception, but fails silently when the array index
			* is invalid or the device was null in the first place. Also does not delete
			* any linked actions, locallactivities or items or firm and rotary keys, deleting only 
			* the device.
			*/
		public int DeleteDevice(Device device)
		{
			// The visible index has to be read before Delete, because IndexOf returns -1 for a
			// deleted device.
			if(device == null)
				return -1;

			int activeindex = devices.IndexOf(device);

			if(activeindex < 0)
				return -1;

			int deviceindex = IndexOf(device);
			device.Delete();
			//Fire an event for removing an device
			if(eventsenabled && deviceListChanged != null)
			{
				int[] indices = new int[1]; indices[0] = deviceindex;
				Device[] devicesLocal = new Device[1]; devicesLocal[0] = device;
				DeviceListChangeEventArgs eventargs = new DeviceListChangeEventArgs(
					DeviceListChangeEventArgs.ChangeFlags.Deleted, 1, 
					indices, devicesLocal);
				OnDeviceListChanged(this, eventargs);
			}
			return activeindex;
		}

		/**
			* This method silently fails if the device was null in the first place or it did not 
			* belong to the data manager to begin with. Also does not restore any linked 
			* actions or items or firm and rotary keys, restoring only the device.
			*/
		public int RestoreDevice(Device device)
		{
			if(device == null)
				return -1;
			int activeindex = devices.IndexOf(device);

			if(activeindex < 0)
				return -1;

			// Here IndexOf is read after Restore for the same reason: before it the device is
			// still deleted and would report -1.
			device.Restore();
			//Fire an event for restoring an device
			if(eventsenabled && deviceListChanged != null)
			{
				int[] indices = new int[1]; indices[0] = IndexOf(device);
				Device[] devicesLocal = new Device[1]; devicesLocal[0] = device;
				DeviceListChangeEventArgs eventargs = new DeviceListChangeEventArgs(
					DeviceListChangeEventArgs.ChangeFlags.Restored, 1, 
					indices, devicesLocal);
				OnDeviceListChanged(this, eventargs);
			}
			return activeindex;
		}
		#endregion
		#region Collection of Extenders
		/// <summary>
		/// Counts non-null, non-deleted slots, so the value lies between 0 and the list length.
		/// </summary>
		public int ExtenderCount
		{
			get
			{
				int count = 0;
				for(int index = 0; index < extenders.Count; index++)
				{
					if(extenders[index] != null && !extenders[index].Deleted)
					{
						count++;					
					}
				}
				return count;
			}
		}

		public Collection<Extender> GetExtenders()
		{
			Collection<Extender> localextenders = new Collection<Extender>();
			Extender	extender;
			for(int index = 0; index < extenders.Count; index++)
			{
				extender = extenders[index];
				if(extender != null && !extender.Deleted)
				{
					localextenders.Add(extender);
				}
			}
			return localextenders;
		}

		/// <summary>
		/// Entries are used without a null check, so the list must hold no null slots; a deleted
		/// extender with the id is passed over.
		/// </summary>
		public Extender GetExtender(ExtenderId id)
		{
			Extender	extender;
			for(int index = 0; index < extenders.Count; index++)
			{
				extender = extenders[index];
				if(extender.ExtenderId == id && !extender.Deleted)
					return extender;
			}
			return null;
		}

		public Extender GetExtenderIncludingDeleted(ExtenderId id)
		{
			Extender	extender;
			for(int index = 0; index < extenders.Count; index++)
			{
				extender = extenders[index];
				if(extender.ExtenderId == id)
					return extender;
			}
			return null;
		}

		/// <summary>
		/// No extender is created or inserted; the loop stops at the first one with that id and
		/// restores it.
		/// </summary>
		public Extender AddExtender(ExtenderId id)
		{
			Extender	extender = null;
			for(int index = 0; index < extenders.Count; index++)
			{
				extender = extenders[index];
				if(extender.ExtenderId == id)
				{
					extender.Restore();
					break;
				}
			}
			return extender;
		}

		/// <summary>
		/// Flags every extender with the id as deleted; they stay in their slots.
		/// </summary>
		public void RemoveExtender(ExtenderId id)
		{
			Extender	extender;
			for(int index = 0; index < extenders.Count; index++)
			{
				extender = extenders[index];
				if(extender.ExtenderId == id)
				{
					extender.Delete();
				}
			}
		}

		/// <summary>
		/// Puts the extender in place of the last existing one with the same ExtenderId, disposing
		/// that one, or appends it when none matches. deleted becomes true when the previous
		/// extender was not deleted, and then the newcomer is restored, so the slot stays active.
		/// </summary>
		public void AddExtender(Extender extender)
		{
			if(extender == null)
				return;
			int prevIndex = -1;
			int index;
			for(index = 0; index < extenders.Count; index++)
			{
				if(extenders[index].ExtenderId == extender.ExtenderId)
					prevIndex = index;
			}
			bool deleted = false;
			if(prevIndex >= 0)
			{
				Extender prevExtender = extenders[prevIndex];
				deleted = !prevExtender.Deleted;
				extenders.RemoveAt(prevIndex);
				prevExtender.Dispose();
				prevExtender = null;

			}
			else
				prevIndex = extenders.Count;
			extenders.Insert(prevIndex, extender);
			extender.Parent = this;
			if(deleted)
				extender.Restore();
		}
		#endregion
		#endregion

		#region Notification
		/// <summary>
		/// Sets eventsenabled before raising, so events stay enabled for later changes too; the
		/// other Notify overloads do the same.
		/// </summary>
		public void Notify(DataManagerAttributeChangeEventArgs args)
		{
			eventsenabled = true;
			OnDataManagerAttributeChanged(this, args);
		}

		public void Notify(ActivityListChangeEventArgs args)
		{
			eventsenabled = true;
			OnActivityListChanged(this, args);
		}

		public void Notify(ExtenderListChangeEventArgs args)
		{
			eventsenabled = true;
			OnExtenderListChanged(this, args);
		}

		public void Notify(DeviceListChangeEventArgs args)
		{
			eventsenabled = true;
			OnDeviceListChanged(this, args);
		}
		#endregion

		#region Copy/Cut/Paste
		/// <summary>
		/// Sets the elements in items to be the new contents of the Clipboard
		/// </summary>
		/// <param name="items">Items to put into clipboard</param>
		public void CopyToClipboard(Collection<Item> items)
		{
			// Null or empty selections leave the shared MainForm clipboard unchanged; the other
			// collection overloads apply the same rule.
			if(items == null || items.Count == 0)
				return;
			Clipboard clipboard = MainForm.Clipboard;
			clipboard.Copy(items);
		}

		/// <summary>
		/// Sets the elements in firmkeys to be the new contents of the Clipboard
		/// </summary>
		/// <param name="firmkeys">FirmKeys to put into clipboard</param>
		public void CopyToClipboard(Collection<FirmKey> firmkeys)
		{
			if(firmkeys == null || firmkeys.Count == 0)
				return;
			Clipboard clipboard = MainForm.Clipboard;
			clipboard.Copy(firmkeys);
		}

		/// <summary>
		/// Sets the elements in actions to be the new contents of the Clipboard
		/// </summary>
		/// <param name="actions">Actions to put into clipboard</param>
		public void CopyToClipboard(Collection<Action> actions)
		{
			if(actions == null || actions.Count == 0)
				return;
			Clipboard clipboard = MainForm.Clipboard;
			clipboard.Copy(actions);
		}

		/// <summary>
		/// Sets the elements in includes to be the new contents of the Clipboard
		/// </summary>
		/// <param name="includes"></param>
		public void CopyToClipboard(Collection<Include> includes)
		{
			if(includes == null || includes.Count == 0)
				return;
			MainForm.Clipboard.Copy(includes);
		}

		/// <summary>
		/// Sets the element to be the new contents of the Clipboard
		/// </summary>
		/// <param name="element"></param>
		public void CopyToClipboard(Element element)
		{
			// Routes the element to the clipboard's Copy overload for its type; element types
			// without a case are only logged.
			if(element == null)
				return;
			Clipboard clipboard = MainForm.Clipboard;
			switch(element.ElementType)
			{
				case ElementType.Activity:
					clipboard.Copy(element as Activity);
					break;
				case ElementType.LutronLightingActivity:
					clipboard.Copy(element as LutronLightingActivity);
					break;
				case ElementType.EscientServerActivity:
					clipboard.Copy(element as EscientServerActivity);
					break;
				case ElementType.IMergeServerActivity:
					clipboard.Copy(element as IMergeServerActivity);
					break;
				case ElementType.WindowsMediaCenterActivity:
					clipboard.Copy(element as WindowsMediaCenterActivity);
					break;
				case ElementType.Device:
					clipboard.Copy(element as Device);
					break;
				case ElementType.Page:
					clipboard.Copy(element as Page);
					break;
				case ElementType.FirmKey:
					clipboard.Copy(element as FirmKey);
					break;
				case ElementType.ButtonItem:
					clipboard.Copy(element as ButtonItem);
					break;
				case ElementType.PanelItem:
					clipboard.Copy(element as PanelItem);
					break;
				case ElementType.SystemItem:
					clipboard.Copy(element as SystemItem);
					break;
				case ElementType.GroupItem:
					clipboard.Copy(element as GroupItem);
					break;
				case ElementType.DelayAction:
					clipboard.Copy(element as DelayAction);
					break;
				case ElementType.SoundAction:
					clipboard.Copy(element as SoundAction);
					break;
				case ElementType.RelayAction:
					clipboard.Copy(element as RelayAction);
					break;
				case ElementType.JumpAction:
					clipboard.Copy(element as JumpAction);
					break;
				case ElementType.ChannelMacroAction:
					clipboard.Copy(element as ChannelMacroAction);
					break;
				case ElementType.FunctionAction:
					clipboard.Copy(element as FunctionAction);
					break;
				case ElementType.MacroCategory:
					clipboard.Copy(element as MacroCategory);
					break;
				case ElementType.Macro:
					clipboard.Copy(element as Macro);
					break;
				case ElementType.Project:
					clipboard.Copy(element as Project);
					break;
				default:
					Log.Error("Default case reached with value "+element.ElementType);
					break;
			}

		}


		/// <summary>
		/// Creates copies of the clipboard contents in this data manager
		/// </summary>
		public Collection<Element> CopyFromClipboard()
		{
			// Pastes by copying into this manager. A single element is copied alone; for a
			// multiple selection all copies share one substitution table, and when it is non-empty
			// each copy has its links redirected to the copies of linked elements rather than the
			// originals. Finally ClearExternalLinks runs on every copy. Unhandled content types
			// return an empty collection.
			Clipboard clipboard = MainForm.Clipboard;
			Collection<Element> localElements = new Collection<Element>();
			switch(clipboard.ContentType)
			{
				case ClipboardContentType.Activity:
				case ClipboardContentType.LutronLightingControlActivity:
				case ClipboardContentType.EscientServerActivity:
				case ClipboardContentType.IMergeServerActivity:
				case ClipboardContentType.WindowsMediaCenterActivity:
				case ClipboardContentType.Device:
				case ClipboardContentType.Page:
				case ClipboardContentType.MacroCategory:
				case ClipboardContentType.Macro:
				case ClipboardContentType.Button:
				case ClipboardContentType.Panel:
				case ClipboardContentType.SystemItem:
				case ClipboardContentType.Group:
				case ClipboardContentType.FirmKey:
				case ClipboardContentType.Action:
					if(clipboard.Content != null)
						localElements.Add(clipboard.Content.CreateCopy(this));
					break;
				case ClipboardContentType.MultipleSelectionWithItems:
				case ClipboardContentType.MultipleSelectionWithActions:
				case ClipboardContentType.MultipleSelectionWithFirmKeys:
				case ClipboardContentType.MultipleSelectionWithIncludes:
					Collection<Element> elements = clipboard.Contents;
					if(elements != null)
					{
						Dictionary<Element, Element> substitutiontable = 
							new Dictionary<Element,Element>();
						for(int index = 0; index < elements.Count; index++)
						{
							if(elements[index] != null)
							{
								localElements.Add(elements[index].CreateCopy(
									this, substitutiontable));
							}
						}
						if(substitutiontable.Count > 0)
						{
							for(int index = 0; index < localElements.Count; index++)
							{
								localElements[index].SubstituteLinks(substitutiontable);
							}
						}
					}
					break;
			}
			for(int index = 0; index < localElements.Count; index++)
			{
				localElements[index].ClearExternalLinks();
			}
			return localElements;
		}

		#endregion

		#region Create Copy
		/// <summary>
		/// Whole-manager copy: the two-argument overload builds the copy and records
		/// original-to-copy pairs, then the links in the copy are redirected once every element
		/// exists.
		/// </summary>
		public override Element CreateCopy(DataManager usedatamanager)
		{
			Dictionary<Element, Element> substitutiontable = new Dictionary<Element, Element>();
			Element localDataManager = CreateCopy(usedatamanager, substitutiontable);
			if(substitutiontable.Count > 0)
			{
				localDataManager.SubstituteLinks(substitutiontable);
			}
			return localDataManager;
		}
		

		/// <summary>
		/// Builds a new manager: comments and model, then extenders, non-deleted devices, the three
		/// built-in activities through their setters in slot order, the non-deleted activities from
		/// index 3, and finally any missing extender slots. Deleted devices and activities are left
		/// out, while extenders keep their active state through Restore. The three built-in
		/// activities must be non-null here.
		/// </summary>
		public override Element CreateCopy(
			DataManager usedatamanager, 
			Dictionary<Element, Element> substitutiontable)
		{
			//We have to move all the states to new manager except the states linked to another manager
			DataManager copyDataManager = new DataManager();	//create a new DataManager
			copyDataManager.UserComments = UserComments;
			copyDataManager.ProntoType = this.ProntoType;

			//Create Copy of all the extenders
			Extender original = null;
			Extender newextender = null;
			for(int extenderIndex = 0; extenderIndex < extenders.Count; extenderIndex++)
			{
				original = extenders[extenderIndex];
				if(original != null)
				{	//Create copy of each extender in the new manager
					newextender = original.CreateCopy(copyDataManager, substitutiontable) as Extender;
					if(newextender != null)
					{
						// The copy is restored only when the original was active; AddExtender then
						// appends it unless an earlier copy has the same ExtenderId.
						if(!original.Deleted)
							newextender.Restore();
						copyDataManager.AddExtender(newextender);
					}
				}
			}

			//Create Copy of all the devices
			Device device = null;
			for(int deviceIndex = 0; deviceIndex < devices.Count; deviceIndex++)
			{
				device = devices[deviceIndex];
				if(device != null && !device.Deleted)
				{	//Create copy of each device in the new manager
					copyDataManager.AddDevice(
						device.CreateCopy(copyDataManager, substitutiontable) as Device);
				}
			}

			// First copy the three default activities
			SystemActivity copySystemActivity =
				systemActivity.CreateCopy(copyDataManager,
				                              substitutiontable) as SystemActivity;
			copyDataManager.SetSystemActivity(copySystemActivity);
			
			MacroActivity copyMacroActivity =
				macroActivity.CreateCopy(copyDataManager,
				                         substitutiontable) as MacroActivity;
			copyDataManager.SetReusableMacrosActivity(copyMacroActivity);
			
			HomeActivity copyHomeActivity =
				homeActivity.CreateCopy(copyDataManager,
				                        substitutiontable) as HomeActivity;
			copyDataManager.SetHomeActivity(copyHomeActivity);

			//Create Copy of all the activities
			Activity	localActivity = null;
			for(int activityIndex = 3; activityIndex < activities.Count; activityIndex++)
			{
				localActivity = activities[activityIndex];
				if(localActivity != null && !localActivity.Deleted)
				{	//Create copy of each activity in the new manager
					copyDataManager.AddActivity(
						localActivity.CreateCopy(
						copyDataManager, substitutiontable) as Activity);
				}
			}
			//make sure all important  default stuff are set
			copyDataManager.SetDefaultsForNewProject();
			return	copyDataManager;
		}

		/// <summary>
		/// Forwards the substitution to every activity and device, deleted ones included; extenders
		/// and images are not visited.
		/// </summary>
		public override void SubstituteLinks(
			Dictionary<Element, Element> substitutiontable)
		{
			//Call this method for all the activities
			for(int index = 0; index < activities.Count; index++)
			{
				activities[index].SubstituteLinks(substitutiontable);
			}

			//call this method for all the devices
			for(int index = 0; index < devices.Count; index++)
			{
				devices[index].SubstituteLinks(substitutiontable);
			}
		}

		/// <summary>
		/// Same traversal over activities and devices, calling ClearExternalLinks on each.
		/// </summary>
		public override void ClearExternalLinks()
		{
			//Call this method for all the activities
			for(int index = 0; index < activities.Count; index++)
			{
				activities[index].ClearExternalLinks();
			}

			//call this method for all the devices
			for(int index = 0; index < devices.Count; index++)
			{
				devices[index].ClearExternalLinks();
			}

		}
		#endregion
	}
	#endregion
}
