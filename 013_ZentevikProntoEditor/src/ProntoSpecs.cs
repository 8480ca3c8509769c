/*
 * Supplies fixed hardware specifications for four Pronto models through the IDeviceSpecs
 * interface: screen sizes in portrait and landscape, feature flags, the page display mode and an
 * icon bitmap. Each class has a private constructor and hands out one lazily created instance
 * through its static Instance property, guarded by a per-class lock. Every property returns a
 * constant or a value computed from the two private size constants, so the objects hold no mutable
 * state. In each class, Dimension returns the size pair that matches that class's PageDisplayMode.
 */
using System.Drawing;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// This class provides the specifications of a TSU9300 Pronto
	/// It's based on the Singleton software pattern.
	/// </summary>
	class SpecsTSU9300 : IDeviceSpecs
	{
		#region Private const members

		/// <summary>
		/// WIDTH and HEIGHT are the portrait screen size in pixels. The landscape values below are
		/// computed separately, not by swapping these two.
		/// </summary>
		const int WIDTH = 240;
		const int HEIGHT = 320;

		#endregion Private const members

		#region Constructors

		//PRIVATE CONSTRUCTOR BECAUSE SINGLETON PATTERN
		SpecsTSU9300 ()
		{
		}

		#endregion Constructors

		#region Public Methods and Properties

		// >>> Singleton instance
		static SpecsTSU9300 instance = null;
		/// <summary>
		/// This lock is shared by all callers of Instance. It keeps the null check and the creation
		/// together, so concurrent first calls still produce a single object.
		/// </summary>
		static object instanceLock = new object();
		
		public static SpecsTSU9300 Instance
		{
			get 
			{
				// The lock is taken on every read, not only on the first one, so each access pays
				// for it even after the instance exists.
				lock (instanceLock)
				{
					// The instance is created only on the first call, and every later call returns
					// that same object.
					if (instance == null)
					{
		 				instance = new SpecsTSU9300 ();
					}

					return instance;
				}
			}
		}
		// <<< Singleton instance

		public int PortraitModeWidth {get {return WIDTH;} }
		public int PortraitModeHeight {get {return HEIGHT;} }
		/// <summary>
		/// Landscape width is derived from HEIGHT: 320*2 = 640. Landscape height is a fixed 480, so
		/// the landscape size is 640x480, not the 320x240 that swapping WIDTH and HEIGHT would
		/// give.
		/// </summary>
		public int LandscapeModeWidth {get {return HEIGHT*2;} }
		public int LandscapModeHeight {get {return 480;} }
		
		public bool SupportsEthernet {get {return false;} }
		public bool SupportsWLan {get {return true;} }
		public bool SupportsProntoScript {get {return false;} }

		public PageDisplayMode PageDisplayMode {get {return PageDisplayMode.PortraitMode;} }
		
		public bool HasBattery {get {return true;} }
		public bool HasCursorKeys {get {return true;} }
		public bool HasHardButtons {get {return true;} }
		public bool HasPickupSensor {get {return true;} }
		public bool HasKeyBacklight {get {return true;} }

		/// <summary>
		/// PageDisplayMode is PortraitMode here, so Dimension returns the portrait pair 240x320. A
		/// new Size value is built on each call.
		/// </summary>
		public Size Dimension {get {return new Size(PortraitModeWidth, PortraitModeHeight);} }

		public bool SupportsIrLearning{get{return true;}}

		public bool SupportsSpecialActivities {get {return true;} }

		/// <summary>
		/// The icon is read from the embedded project resources each time the property is accessed.
		/// </summary>
		public Bitmap IconBitmap {get{return Properties.Resources.projectTSU9300;}}

		#endregion Public Methods and Properties
	}


	/// <summary>
	/// This class provides the specifications of a TSU9400 Pronto
	/// It's based on the Singleton software pattern.
	/// </summary>
	class SpecsTSU9400 : IDeviceSpecs
	{
		#region Private const members

		/// <summary>
		/// These are the same portrait sizes as SpecsTSU9300. Among the shown members, the two
		/// classes differ only in SupportsProntoScript and the icon resource.
		/// </summary>
		const int WIDTH = 240;
		const int HEIGHT = 320;

		#endregion Private const members

		#region Constructors

		//PRIVATE CONSTRUCTOR BECAUSE SINGLETON PATTERN
		SpecsTSU9400 ()
		{
		}

		#endregion Constructors

		#region Public Methods and Properties

		// >>> Singleton instance
		static SpecsTSU9400 instance = null;
		/// <summary>
		/// Each class has its own lock object, so first access to one model never waits on another
		/// model's creation.
		/// </summary>
		static object instanceLock = new object();
		
		public static SpecsTSU9400 Instance
		{
			get 
			{
				lock (instanceLock)
				{
					if (instance == null)
					{
		 				instance = new SpecsTSU9400 ();
					}

					return instance;
				}
			}
		}
		// <<< Singleton instance

		public int PortraitModeWidth {get {return WIDTH;} }
		public int PortraitModeHeight {get {return HEIGHT;} }
		public int LandscapeModeWidth {get {return HEIGHT*2;} }
		public int LandscapModeHeight {get {return 480;} }
		
		public bool SupportsEthernet {get {return false;} }
		public bool SupportsWLan {get {return true;} }
		public bool SupportsProntoScript {get {return true;} }

		public PageDisplayMode PageDisplayMode {get {return PageDisplayMode.PortraitMode;} }
		
		public bool HasBattery {get {return true;} }
		public bool HasCursorKeys {get {return true;} }
		public bool HasHardButtons {get {return true;} }
		public bool HasPickupSensor {get {return true;} }
		public bool HasKeyBacklight {get {return true;} }

		public Size Dimension {get {return new Size(PortraitModeWidth, PortraitModeHeight);} }

		public bool SupportsIrLearning{get{return true;}}

		public Bitmap IconBitmap {get{return Properties.Resources.projectTSU9400;}}

		public bool SupportsSpecialActivities {get {return true;} }
	
		#endregion Public Methods and Properties
	}

	/// <summary>
	/// This class provides the specifications of a TSU9800 Pronto
	/// It's based on the Singleton software pattern.
	/// </summary>
	class SpecsTSU9800 : IDeviceSpecs
	{
		#region Private const members

		/// <summary>
		/// Unlike the handheld classes above, the constants here hold the landscape size, 640x480.
		/// The portrait values are derived from them by halving and swapping.
		/// </summary>
		const int WIDTH = 640;
		const int HEIGHT = 480;

		#endregion Private const members

		#region Constructors

		//PRIVATE CONSTRUCTOR BECAUSE SINGLETON PATTERN
		SpecsTSU9800 ()
		{
		}

		#endregion Constructors

		#region Public Methods and Properties

		// >>> Singleton instance
		static SpecsTSU9800 instance = null;
		static object instanceLock = new object();
		
		public static SpecsTSU9800 Instance
		{
			get 
			{
				lock (instanceLock)
				{
					if (instance == null)
					{
		 				instance = new SpecsTSU9800 ();
					}

					return instance;
				}
			}
		}
		// <<< Singleton instance

		public int PortraitModeWidth {get {return HEIGHT/2;} }
		/// <summary>
		/// Portrait width is HEIGHT/2 = 240 and portrait height is WIDTH/2 = 320, the same portrait
		/// size as the other two handhelds. Integer division is exact for these constants.
		/// </summary>
		public int PortraitModeHeight {get {return WIDTH/2;} }
		public int LandscapeModeWidth {get {return WIDTH;} }
		public int LandscapModeHeight {get {return HEIGHT;} }
		
		public bool SupportsEthernet {get {return true;} }
		public bool SupportsWLan {get {return true;} }
		public bool SupportsProntoScript {get {return true;} }

		public PageDisplayMode PageDisplayMode {get {return PageDisplayMode.LandscapeMode;} }
		
		public bool HasBattery {get {return true;} }
		public bool HasCursorKeys {get {return true;} }
		public bool HasHardButtons {get {return true;} }
		public bool HasPickupSensor {get {return true;} }
		public bool HasKeyBacklight {get {return true;} }

		/// <summary>
		/// PageDisplayMode is LandscapeMode, so Dimension returns the landscape pair 640x480.
		/// </summary>
		public Size Dimension {get {return new Size(LandscapeModeWidth, LandscapModeHeight);} }
			
		public bool SupportsIrLearning{get{return true;}}

		public Bitmap IconBitmap {get{return Properties.Resources.projectTSU9800;}}
		public bool SupportsSpecialActivities {get {return true;} }
		#endregion Public Methods and Properties
	}

	/// <summary>
	/// This class provides the specifications of a TSW9500 Pronto
	/// It's based on the Singleton software pattern.
	/// </summary>
	class SpecsTSW9500 : IDeviceSpecs
	{
		#region Private const members

		/// <summary>
		/// The constants hold the landscape size, 320x240. The portrait values below swap them to
		/// 240x320 with no scaling.
		/// </summary>
		const int WIDTH = 320;
		const int HEIGHT = 240;

		#endregion Private const members

		#region Constructors

		//PRIVATE CONSTRUCTOR BECAUSE SINGLETON PATTERN
		SpecsTSW9500 ()
		{
		}

		#endregion Constructors

		#region Public Methods and Properties

		// >>> Singleton instance
		static SpecsTSW9500 instance = null;
		static object instanceLock = new object();
		
		public static SpecsTSW9500 Instance
		{
			get 
			{
				lock (instanceLock)
				{
					if (instance == null)
					{
						instance = new SpecsTSW9500 ();
					}

					return instance;
				}
			}
		}
		// <<< Singleton instance

		public int PortraitModeWidth {get {return HEIGHT;} }
		public int PortraitModeHeight {get {return WIDTH;} }
		public int LandscapeModeWidth {get {return WIDTH;} }
		public int LandscapModeHeight {get {return HEIGHT;} }
		
		public bool SupportsEthernet {get {return true;} }
		public bool SupportsWLan {get {return false;} }
		public bool SupportsProntoScript {get {return true;} }

		public PageDisplayMode PageDisplayMode {get {return PageDisplayMode.LandscapeMode;} }
		
		/// <summary>
		/// All five hardware flags are false, as are WLAN, IR learning and special activities. This
		/// leaves Ethernet and ProntoScript as the only true feature flags in this class.
		/// </summary>
		public bool HasBattery {get {return false;} }
		public bool HasCursorKeys {get {return false;} }
		public bool HasHardButtons {get {return false;} }
		public bool HasPickupSensor {get {return false;} }
		public bool HasKeyBacklight {get {return false;} }

		/// <summary>
		/// PageDisplayMode is LandscapeMode, so Dimension returns 320x240, half the 640x480
		/// landscape size of SpecsTSU9800.
		/// </summary>
		public Size Dimension {get {return new Size(LandscapeModeWidth, LandscapModeHeight);} }

		public bool SupportsIrLearning{get{return false;}}

		public bool SupportsSpecialActivities {get {return false;} }

		public Bitmap IconBitmap {get{return Properties.Resources.projectTSW9500;}}

		#endregion Public Methods and Properties


	}
}
