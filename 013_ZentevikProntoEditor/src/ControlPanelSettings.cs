/*
 * Holds a set of control panel settings (time, language, volumes, backlight, key behaviour, scroll
 * area and network) and reads and writes them as XML child elements. Most getters first ask
 * InheritFromSolution, which looks up the active solution's settings through Parent and the
 * solution's project list; when that succeeds they return the solution's value instead of the
 * local field, while setters always write the local field. The Wi-Fi and Ethernet sub-settings
 * share IP data with this object: each network setter pushes its value into both, and
 * NetworkOption decides which of them is Enabled. ReadXml never sets NetworkOption or the shared
 * IP fields, so ResolveAfterLoad has to run after loading to derive them from the adapters'
 * Enabled flags. Validity combines a stored project-name flag with the live Valid state of the two
 * adapters.
 */
using System;
using System.Drawing;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
/// <summary>
/// Serialization is done by hand through IXmlSerializable: WriteXml emits one element per setting,
/// and ReadXml dispatches on element names, so the order in which elements are written does not
/// matter when reading them back.
/// </summary>
public class ControlPanelSettings : ICfControlPanelSettings, IXmlSerializable
    {
        /// <summary>
        /// Bits are combined with OR in controlpanelSettingsState. Within this class only
        /// ProjectNameNotSet is ever set or cleared; the Wi-Fi and Ethernet checks read the
        /// adapters' Valid properties directly instead of these bits.
        /// </summary>
        [Flags]
        private enum ControlPanelSettingsStateFlags : short
        {
            None = 0x0,
            ProjectNameNotSet = 0x0000001,
            WifiSettingsNotValid = 0x0000002,
            EthernetSettingsNotValid = 0x0000004
        }

		/// <summary>
		/// 241 is both the upper bound and the always-on marker. The LCDTimeout setter clamps
		/// anything above it down to 241, and LCDBacklightAlwaysOn reports true exactly when the
		/// timeout equals it.
		/// </summary>
		public const uint LCD_BACKLIGHT_ALWAYS_ON = 241;
		public const uint LCD_BACKLIGHT_MIN_TIMEOUT = 4;
		public const uint LCD_BACKLIGHT_MAX_TIMEOUT = 241;

		/// <summary>
		/// The key backlight range is 4 to 240. Unlike the LCD range, it has no separate always-on
		/// value.
		/// </summary>
		public const uint KEY_BACKLIGHT_MIN_TIMEOUT = 4;
		public const uint KEY_BACKLIGHT_MAX_TIMEOUT = 240;

		/// <summary>
		/// Only Notify raises this event. No property setter in this class fires it, so code that
		/// changes settings must call Notify itself for listeners to hear about the change.
		/// </summary>
		public event EventHandler<ControlPanelSettingsChangeEventArgs> ControlPanelSettingsChanged;
		
		/// <summary>
		/// The null check is required because invoking an event that has no subscribers throws
		/// NullReferenceException.
		/// </summary>
		private void OnControlPanelSettingsChanged(object sender, ControlPanelSettingsChangeEventArgs e)
		{
			if( ControlPanelSettingsChanged != null )
			{
				ControlPanelSettingsChanged( sender, e );
			}
		}

		/// <summary>
		/// Defaults are assigned straight to the fields, bypassing the setters. As a result the
		/// ProjectNameNotSet bit from the field initializer stays set, and the Wireless value given
		/// to networkOption is not yet reflected in the adapters' Enabled flags.
		/// </summary>
		public ControlPanelSettings()
        {
            projectName = "";
            timeFormat = ControlPanelTimeFormat.AMPM;
            timeZone = ControlPanelTimeZone.EasternUS;
            daylightSaving = false;
			// Each adapter receives this object as its constructor argument. Both must exist
			// before ResolveAfterLoad below, because that method reads and writes through them.
			wifiSettings = new WifiSettings(this);
			ethernetSettings = new EthernetSettings(this);
			networkOption = NetworkOption.Wireless;
			language = ControlPanelLanguage.English;
            pickupSensorState = true;
            animationMode = AnimationMode.None;
            generalVol = ControlPanelVolume.Level3;
            buttonVol = ControlPanelVolume.Level3;
            // The timeout defaults (20 for the LCD, 15 for the keys) skip the setters' clamping,
            // but both already fall inside their allowed ranges of 4–241 and 4–240.
            lcdTimeout = 20;
            brightness = ControlPanelBrightness.Level3;
            keyBacklightTimeout = 15;
            firmKeyBehaviour = KeyBehaviour.TurnDisplayOnOnly;
            cursorKeyBehaviour = KeyBehaviour.SendIROnly;
            scrollAreaTop = new Point( 0, 59 );
            scrollAreaBottom = new Point( 639, 459 );
            // Runs last so that it can overwrite the Wireless default. It picks NetworkOption from
            // whichever new adapter reports Enabled and copies that adapter's IP values into both
            // adapters.
            ResolveAfterLoad();
		}

		/// <summary>
		/// Field initializers run before Copy, so the ProjectNameNotSet bit starts set and
		/// useSolution starts false; Copy then overwrites both. Parent is not copied, so the new
		/// object's InheritFromSolution reads false until a Parent is assigned.
		/// </summary>
		public ControlPanelSettings(ControlPanelSettings other)
		{
			Copy(other);
        }

        #region ProjectName

        #region Pubic Interface implementation

        /// <summary>
        /// Tests the raw field rather than the getter. The getter can fall back to the active
        /// project's name, so it would report a name even when none has been set.
        /// </summary>
        public bool isProjectNameSet()
        {
            return ( !string.IsNullOrEmpty( projectName ) );
        }

        public string ProjectName
        {
            get
            {
                // An unset name resolves to the active project's name, or to "" when no project is
                // active. The stored field is left unchanged either way.
                if( string.IsNullOrEmpty( projectName ) )
                {
                    if( SolutionManager.Instance.ActiveProject != null )
                    {
                        return SolutionManager.Instance.ActiveProject.Name;
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return projectName;
                }
            }

            // Keeps the ProjectNameNotSet bit in step with the value. Null or "" sets the bit, and
            // any other text clears it; for example, state 1 with a non-empty name becomes 0.
            set
            {
                projectName = value;

                if( string.IsNullOrEmpty( projectName ) )
                {
                    SetState( ControlPanelSettingsStateFlags.ProjectNameNotSet );
                }
                else
                {
                    ResetState( ControlPanelSettingsStateFlags.ProjectNameNotSet );
                }
            }
        }
        #endregion
        #endregion

        #region TimeFormat
        /// <summary>
        /// The same pattern repeats in most getters below: when inheriting and a solution object
        /// exists, its value wins; otherwise the local field is returned. Because setters always
        /// write the local field, a value set while inheriting stays hidden until inheritance is
        /// turned off.
        /// </summary>
        public ControlPanelTimeFormat TimeFormat 
        {
            get 
            {
                // InheritFromSolution has already called GetSolutionControlPanelSettings once.
                // This second call walks the solution's projects again on every read.
                if( InheritFromSolution )
                {
                    ControlPanelSettings solution = GetSolutionControlPanelSettings();
                    // A null solution object falls through to the local field instead of failing.
                    if( solution != null )
                    {
                        return solution.TimeFormat;
                    }
                }

                return timeFormat;
            }

            set
            {
                timeFormat = value;
            }
        }

        #endregion

        #region TimeZone
        public ControlPanelTimeZone TimeZone
        {
            get 
            {
                if( InheritFromSolution )
                {
                    ControlPanelSettings solution = GetSolutionControlPanelSettings();
                    if( solution != null )
                    {
                        return solution.TimeZone;
                    }
                }

                return timeZone;
            }

            set
            {
                timeZone = value;
            }
        }
        #endregion

        #region DayLightSaving

        public bool DayLightSaving
        {
            get 
            {
                if( InheritFromSolution )
                {
                    ControlPanelSettings solution = GetSolutionControlPanelSettings();
                    if( solution != null )
                    {
                        return solution.DayLightSaving;
                    }
                }
                return daylightSaving;
            }

            set
            {
                daylightSaving = value;
            }
        }
        #endregion

        #region Wifi
		/// <summary>
		/// Hands out the held adapter instance through the interface. Changes made through
		/// cfWifiSettings therefore act on this object's Wi-Fi settings.
		/// </summary>
		public void GetWifiSettings(out ICfWifiSettings cfWifiSettings)
		{
			cfWifiSettings = wifiSettings;
		}
		#endregion

        #region Ethernet

        public void GetEthernetSettings(out ICfEthernetSettings cfEthernetSettings)
		{
            cfEthernetSettings = ethernetSettings;
		}
        #endregion

        #region Network Option
        /// <summary>
        /// Not inherited. The getter returns the local field even when InheritFromSolution is true.
        /// </summary>
        public NetworkOption NetworkOption
        {
            get
            {
                return networkOption;
            }

            set
            {
                networkOption = value;

                // Keeps at most one adapter enabled. A value outside these three cases only stores
                // the field and leaves both Enabled flags as they were.
                switch(networkOption)
                {
                    case NetworkOption.NoNetwork:
                        wifiSettings.Enabled = false;
                        ethernetSettings.Enabled = false;
                        break;

                    case NetworkOption.Wireless:
                        wifiSettings.Enabled = true;
                        ethernetSettings.Enabled = false;
                        break;

                    case NetworkOption.Ethernet:
                        wifiSettings.Enabled = false;
                        ethernetSettings.Enabled = true;
                        break;
                }
            }
        }
        #endregion

        #region Language
        public ControlPanelLanguage Language
        {
            get 
            {
                if( InheritFromSolution )
                {
                    ControlPanelSettings solution = GetSolutionControlPanelSettings();
                    if( solution != null )
                    {
                        return solution.Language;
                    }
                }

                return language;
            }

            set
            {
                language = value;
            }
        }
        #endregion

        #region PickupSensorSate

        #region Public Interface Implementation

        public bool PickupSensorState 
        {
            get 
            {
                if( InheritFromSolution )
                {
                    ControlPanelSettings solution = GetSolutionControlPanelSettings();
                    if( solution != null )
                    {
                        return solution.PickupSensorState;
                    }
                }
                return pickupSensorState;
            }

            set
            {
                pickupSensorState = value;
            }
        }
        #endregion

        #endregion

        #region AnimationMode

        public AnimationMode AnimationMode
        {
            get 
            {
                if( InheritFromSolution )
                {
                    ControlPanelSettings solution = GetSolutionControlPanelSettings();
                    if( solution != null )
                    {
                        return solution.AnimationMode;
                    }
                }
                return animationMode;
            }

            set
            {
                animationMode = value;
            }
        }
        #endregion

        #region GeneralVolume
        public ControlPanelVolume GeneralVolume
        {
            get 
            {
                if( InheritFromSolution )
                {
                    ControlPanelSettings solution = GetSolutionControlPanelSettings();
                    if( solution != null )
                    {
                        return solution.GeneralVolume;
                    }
                }
                return generalVol;
            }

            set
            {
                generalVol = value;
            }
        }
        #endregion

        #region ButtonVolume

        public ControlPanelVolume ButtonVolume
        {
            get 
            {
                if( InheritFromSolution )
                {
                    ControlPanelSettings solution = GetSolutionControlPanelSettings();
                    if( solution != null )
                    {
                        return solution.ButtonVolume;
                    }
                }
                return buttonVol;
            }

            set
            {
                buttonVol = value;
            }
        }
        #endregion

		#region LCDTimeout
		/// <summary>
		/// Backlight timeout for the LCD. Reads may come from the solution; writes are clamped to
		/// the range 4 to 241.
		/// </summary>
		public uint LCDTimeout 
		{
			get 
			{
				if (InheritFromSolution)
				{
					ControlPanelSettings solution = GetSolutionControlPanelSettings();
				    if (solution != null)
				    {
				        return solution.LCDTimeout;
				    }
				}
				return lcdTimeout;
			}

			set
			{
				// Clamping examples: 300 becomes 241, which is always on; 2 becomes 4; 20 is
				// stored unchanged.
				if( value > LCD_BACKLIGHT_ALWAYS_ON )
				{
					lcdTimeout = LCD_BACKLIGHT_ALWAYS_ON;
				}
				else if( value < LCD_BACKLIGHT_MIN_TIMEOUT )
				{
					lcdTimeout = LCD_BACKLIGHT_MIN_TIMEOUT;
				}
				else
				{
					lcdTimeout = value;
				}
			}
		}
        #endregion

        #region AutoDim

        /// <summary>
        /// Stores the enum level. LCDAutoDim below offers a numeric view of the same field.
        /// </summary>
        public ControlPanelAutoDim AutoDim
        {
            get
            {
                if (InheritFromSolution)
                {
                    ControlPanelSettings solution = GetSolutionControlPanelSettings();
                    if (solution != null)
                    {
                        return solution.AutoDim;
                    }
                }
                return autoDim;
            }
            set
            {
                autoDim = value;
            }
        }

        #endregion
        #region LCDAutoDim

        /// <summary>
        /// A numeric form of autoDim, taken from the string value attached to each enum level.
        /// ReadXml and WriteXml use this form.
        /// </summary>
        public byte LCDAutoDim
        { 
			get 
			{
                if (InheritFromSolution)
                {
                    ControlPanelSettings solution = GetSolutionControlPanelSettings();
                    if (solution != null)
                    {
                        return solution.LCDAutoDim;
                    }
                }
                // The level's string value is parsed as a byte. If there is no string or it is not
                // a number from 0 to 255, the exception is logged and 0 is returned.
                byte value = 0;
                try
                {
                    string str = StringEnum.GetStringValue(autoDim);
                    value = Convert.ToByte(str);
                }
                catch (Exception e)
                {
                    Log.Exception(e);
                }
                return value;
			}

			set
			{
                // Rounds the byte up to a level. Levels are visited in ascending order of their
                // underlying enum values, and the first one whose parsed string value is at least
                // the input wins.
                try
                {
                    byte curvalue = Convert.ToByte(value);
                    // Preset before the loop, so Level4 is kept when no level reaches the input
                    // value. It is also kept when parsing a level's string throws partway through.
                    autoDim = ControlPanelAutoDim.Level4;
                    byte autoDimLevel;
                    string str;
                    // Enum.GetValues yields the members sorted by their underlying values, not in
                    // declaration order.
                    foreach (ControlPanelAutoDim iter in Enum.GetValues(typeof(ControlPanelAutoDim)))
                    {
                        str = StringEnum.GetStringValue(iter);
                        autoDimLevel = Convert.ToByte(str);
                        if (curvalue <= autoDimLevel)
                        {
                            autoDim = iter;
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Exception(e);
                }
			}
		}

        #endregion

        #region LCDBrightness
        /// <summary>
        /// Same inherit-or-local pattern; the setter writes the local field without any range
        /// check.
        /// </summary>
        public ControlPanelBrightness LCDBrightness 
		{
			get 
			{
                if (InheritFromSolution)
                {
                    ControlPanelSettings solution = GetSolutionControlPanelSettings();
                    if (solution != null)
                    {
                        return solution.LCDBrightness;
                    }
                }
                return brightness;
			}

			set
			{
				brightness = value;
			}
		}

        #endregion

		#region KeyBacklightTimeout
		/// <summary>
		/// Key backlight timeout. Reads may come from the solution; writes are clamped to the range
		/// 4 to 240.
		/// </summary>
		public uint KeyBacklightTimeout
		{
			get 
			{
				if (InheritFromSolution)
				{
					ControlPanelSettings solution = GetSolutionControlPanelSettings();
				    if (solution != null)
				    {
				        return solution.KeyBacklightTimeout;
				    }
				}
				return keyBacklightTimeout;
			}

			set
			{
				// Clamping examples: 300 becomes 240; 0 becomes 4; 15 is stored unchanged.
				if( value > KEY_BACKLIGHT_MAX_TIMEOUT )
				{
					keyBacklightTimeout = KEY_BACKLIGHT_MAX_TIMEOUT;
				}
				else if( value < KEY_BACKLIGHT_MIN_TIMEOUT )
				{
					keyBacklightTimeout = KEY_BACKLIGHT_MIN_TIMEOUT;
				}
				else
				{
					keyBacklightTimeout = value;
				}
			}
		}

		#endregion

		#region FirmKeyBehaviour

        /// <summary>
        /// Same inherit-or-local pattern as TimeFormat.
        /// </summary>
        public KeyBehaviour FirmKeyBehaviour
        {
            get 
			{
				if (InheritFromSolution)
				{
					ControlPanelSettings solution = GetSolutionControlPanelSettings();
				    if (solution != null)
				    {
				        return solution.FirmKeyBehaviour;
				    }
				}
				return firmKeyBehaviour;
			}

            set
            {
                firmKeyBehaviour = value;
            }
        }
        #endregion

        #region CursorKeyBehaviour

        /// <summary>
        /// Same inherit-or-local pattern as TimeFormat.
        /// </summary>
        public KeyBehaviour CursorKeyBehaviour
        {
            get 
			{
                if (InheritFromSolution)
                {
                    ControlPanelSettings solution = GetSolutionControlPanelSettings();
                    if (solution != null)
                    {
                        return solution.CursorKeyBehaviour;
                    }
                }
				return cursorKeyBehaviour;
			}

            set
            {
                cursorKeyBehaviour = value;
            }
        }
        #endregion

        #region ScrollAreaTop

        /// <summary>
        /// Not inherited. The getter always returns the local point.
        /// </summary>
        public Point ScrollAreaTop
        {
            get
            {
                return scrollAreaTop;
            }

            set
            {
                scrollAreaTop = value;
            }
        }
        #endregion

        #region ScrollAreaBottom
        
        /// <summary>
        /// Not inherited. The getter always returns the local point.
        /// </summary>
        public Point ScrollAreaBottom
        {
            get
            {
                return scrollAreaBottom;
            }

            set
            {
                scrollAreaBottom = value;
            }
        }
        #endregion

		#region Private Data Members
		/// <summary>
		/// Raw backing values. Getters may bypass them in favour of the solution's settings, and
		/// the constructor writes them directly without going through the setters.
		/// </summary>
		private string projectName;

		private ControlPanelTimeFormat timeFormat;
		private ControlPanelTimeZone timeZone;
		private bool daylightSaving;

		private WifiSettings wifiSettings;
		private EthernetSettings ethernetSettings;
		private NetworkOption networkOption;

		private ControlPanelLanguage language;

		private bool pickupSensorState;

        private AnimationMode animationMode;

		private ControlPanelVolume generalVol;
		private ControlPanelVolume buttonVol;

        private uint lcdTimeout;
		private ControlPanelBrightness brightness;

        private uint keyBacklightTimeout;

		private KeyBehaviour firmKeyBehaviour;
		private KeyBehaviour cursorKeyBehaviour;

		private Point scrollAreaTop;
		private Point scrollAreaBottom;

		private ControlPanelAutoDim autoDim;

		/// <summary>
		/// Starts with ProjectNameNotSet, so a new object reports a missing name until the
		/// ProjectName setter receives non-empty text.
		/// </summary>
		ControlPanelSettingsStateFlags controlpanelSettingsState = ControlPanelSettingsStateFlags.ProjectNameNotSet;

		/// <summary>
		/// The owning element. Its DataManager is matched against the solution's projects to find
		/// the solution-level settings.
		/// </summary>
		Element parent;
		/// <summary>
		/// The stored inherit request. InheritFromSolution only honours it when a parent and a
		/// solution-level object are both available.
		/// </summary>
		bool useSolution = false;

		#endregion

		#region WifiSettings

		/// <summary>
		/// The private setter exists so that Copy can install a fresh adapter copy; other code can
		/// only read the reference.
		/// </summary>
		public WifiSettings WifiSettings
		{
			get { return wifiSettings; }
			private set { wifiSettings = value; }
		}
		#endregion

		#region Ethernet Settings

		public EthernetSettings EthernetSettings
		{
			get { return ethernetSettings; }
			private set { ethernetSettings = value; }
		}
		#endregion

		#region LCDBacklightAlwaysOn

		// This member is required for Code Factory generated code!, no GUI support
		public bool LCDBacklightAlwaysOn
		{
			// Reads through the LCDTimeout getter, so an inherited timeout of 241 also reports
			// true.
			get { return (LCDTimeout == LCD_BACKLIGHT_ALWAYS_ON); }	
		}
		#endregion


        #region Network configuration

        /// <summary>
        /// Mirror values for the network setup. Each setter below stores the value here and also
        /// pushes it into both adapters, so the Wi-Fi and Ethernet settings always receive the same
        /// IP data.
        /// </summary>
        IPConfiguration ipconfig;
        string ipaddress;
        string subnetMask;
        string defaultGateway;
        string dns;

        /// <summary>
        /// Reads the solution's IPConfiguration when inheriting. Writes go to the local field and
        /// to both adapters.
        /// </summary>
        public IPConfiguration IPConfiguration
        {
            get
            {
                if( InheritFromSolution )
                {
                    // InheritFromSolution is only true after GetSolutionControlPanelSettings has
                    // returned an object, which is what this dereference relies on.
                    return ( GetSolutionControlPanelSettings().IPConfiguration);
                }

                return ipconfig;
            }

            set
            {
                ipconfig = value;
                WifiSettings.IPConfiguration = value;
                EthernetSettings.IPConfiguration = value;
            }
        }

        /// <summary>
        /// The getter always returns the local value, even when InheritFromSolution is true.
        /// </summary>
        public string IPAddress
        {
            get
            {
                return ipaddress;
            }

            set
            {
                ipaddress = value;
                WifiSettings.IPAddress = value;
                EthernetSettings.IPAddress = value;
            }
        }

        /// <summary>
        /// When inheriting, the value comes from the solution's Ethernet adapter rather than from
        /// the solution's own SubnetMask field.
        /// </summary>
        public string SubnetMask
        {
            get
            {
                if( InheritFromSolution )
                {
                    // Reads through the solution's EthernetSettings property.
                    return( GetSolutionControlPanelSettings().EthernetSettings.SubnetMask );
                }

                return subnetMask;
            }

            set 
            { 
                subnetMask = value;
                WifiSettings.SubnetMask = value;
                EthernetSettings.SubnetMask = value;
            }
        }

        /// <summary>
        /// When inheriting, the value is read from the solution's Ethernet adapter, like
        /// SubnetMask.
        /// </summary>
        public string DefaultGateway
        {
            get
            {
                if( InheritFromSolution )
                {
                    return( GetSolutionControlPanelSettings().EthernetSettings.DefaultGateway );
                }
                return defaultGateway;
            }

            set
            {
                defaultGateway = value;
                WifiSettings.DefaultGateway = value;
                EthernetSettings.DefaultGateway = value;
            }
        }

        /// <summary>
        /// When inheriting, the value is read from the solution's Ethernet adapter, like
        /// SubnetMask.
        /// </summary>
        public string DNS
        {
            get
            {
                if( InheritFromSolution )
                {
                    return( GetSolutionControlPanelSettings().EthernetSettings.DNS );
                }
                return dns;
            }

            set
            {
                dns = value;
                WifiSettings.DNS = value;
                EthernetSettings.DNS = value;
            }
        }

        #endregion

        /// <summary>
        /// Raises ControlPanelSettingsChanged with this object as the sender. It is the only path
        /// to the event.
        /// </summary>
        public void Notify(ControlPanelSettingsChangeEventArgs args)
		{
			//
			// Execute notification
			//
			OnControlPanelSettingsChanged(this, args);
		}

		/// <summary>
		/// Values are read through the other object's getters, so its effective values are copied,
		/// including inherited and fallback ones, rather than its raw fields.
		/// </summary>
		public void Copy(ControlPanelSettings other)
		{
			// If other has no stored name, the active project's name is copied. This can leave the
			// copy with a set name and a cleared ProjectNameNotSet bit.
			ProjectName = other.ProjectName;

			TimeFormat = other.TimeFormat;
			TimeZone = other.TimeZone;
			DayLightSaving = other.DayLightSaving;

			// The adapter copies must be created before the NetworkOption setter and the IP
			// setters further down, because those setters write into WifiSettings and
			// EthernetSettings. In the copy constructor both are null until this point.
			WifiSettings = new WifiSettings(other.WifiSettings);
			// Points the copied adapter at the new owner instead of at other.
			WifiSettings.Parent = this;

			EthernetSettings = new EthernetSettings(other.EthernetSettings);
			EthernetSettings.Parent = this;

			// The setter re-applies the Enabled flags on the freshly copied adapters.
			NetworkOption = other.NetworkOption;
			Language = other.Language;
            PickupSensorState = other.PickupSensorState;
            AnimationMode = other.AnimationMode;
            GeneralVolume = other.GeneralVolume;
            ButtonVolume = other.ButtonVolume;
            LCDTimeout = other.LCDTimeout;
            LCDBrightness = other.LCDBrightness;
            KeyBacklightTimeout = other.KeyBacklightTimeout;
            FirmKeyBehaviour = other.FirmKeyBehaviour;
            CursorKeyBehaviour = other.CursorKeyBehaviour;
            ScrollAreaTop = other.ScrollAreaTop;
            ScrollAreaBottom = other.ScrollAreaBottom;

            // Copies the field rather than the InheritFromSolution getter. The getter would read
            // false whenever other has no parent or no solution object, which would lose the
            // stored request.
            useSolution = other.useSolution;

            // Each of these setters writes into both new adapters. Both copies therefore end up
            // with other's effective IP data, whatever their own copied values were.
            IPConfiguration = other.IPConfiguration;
            IPAddress = other.IPAddress;
            SubnetMask = other.SubnetMask;
            DefaultGateway = other.DefaultGateway;
            DNS = other.DNS;
            // LCDAutoDim needs no separate copy because it is derived from autoDim.
            AutoDim = other.AutoDim;

        }

        #region Validity
        /// <summary>
        /// Returns the first problem found, checked in this fixed order: project name, then Wi-Fi,
        /// then Ethernet. For example, with a name set, Wi-Fi invalid and Ethernet valid, it
        /// returns the Wi-Fi message even though Valid is true. An empty string means no problem
        /// was found.
        /// </summary>
        public string ValidityReason
        {
            get
            {
                if( ProjectNameNotSet )
                {
                    return GetValidityReason( ControlPanelSettingsStateFlags.ProjectNameNotSet );
                }
                else if( WiFiSettingsNotValid )
                {
                    return GetValidityReason( ControlPanelSettingsStateFlags.WifiSettingsNotValid );
                }
                else if( EthernetSettingsNotValid )
                {
                    return GetValidityReason( ControlPanelSettingsStateFlags.EthernetSettingsNotValid );
                }

                return "";
            }
        }

        /// <summary>
        /// Maps one flag to a localized message from the resource manager. A combined or unknown
        /// flag reaches the default branch and yields "".
        /// </summary>
        string GetValidityReason( ControlPanelSettingsStateFlags state )
        {
            switch( state )
            {
                case ControlPanelSettingsStateFlags.ProjectNameNotSet:
                    return Program.RM.GetString( "Warning_ControlPanelSettings_ProjectNameNotSet" );

                case ControlPanelSettingsStateFlags.WifiSettingsNotValid:
                    return Program.RM.GetString( "Warning_ControlPanelSettings_WifiSettingsNotValid" );

				case ControlPanelSettingsStateFlags.EthernetSettingsNotValid:
					return Program.RM.GetString("Warning_ControlPanelSettings_EthernetSettingsNotValid");

                default:
                    return "";
            }
        }

        /// <summary>
        /// False only when both adapters are invalid. A missing project name does not affect this
        /// result.
        /// </summary>
        public bool Valid
        {
            get
            {
                if( WiFiSettingsNotValid && EthernetSettingsNotValid )
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Adds bits. For example, state 0 with more = ProjectNameNotSet (1) becomes 1, and adding
        /// a bit that is already set leaves the state unchanged.
        /// </summary>
        void SetState( ControlPanelSettingsStateFlags more )
        {
            ControlPanelSettingsStateFlags all = controlpanelSettingsState;
            all |= more;
            if( controlpanelSettingsState != all )
            {
                controlpanelSettingsState = all;
            }
        }

        /// <summary>
        /// Clears bits. For example, state 1 with less = ProjectNameNotSet gives 1 &amp; ~1 = 0,
        /// and clearing a bit that is not set changes nothing.
        /// </summary>
        void ResetState( ControlPanelSettingsStateFlags less )
        {
            ControlPanelSettingsStateFlags all = controlpanelSettingsState;
            all &= ~less;
            if( controlpanelSettingsState != all )
            {
                controlpanelSettingsState = all;
            }
        }

        /// <summary>
        /// True when the ProjectNameNotSet bit is present, whatever other bits are set.
        /// </summary>
        bool ProjectNameNotSet
        {
            get { return ( controlpanelSettingsState & ControlPanelSettingsStateFlags.ProjectNameNotSet ) == ControlPanelSettingsStateFlags.ProjectNameNotSet; }
        }

        /// <summary>
        /// Evaluated live from the Wi-Fi adapter each time instead of from a stored bit.
        /// </summary>
        bool WiFiSettingsNotValid
        {
            get 
			{ 
				bool valid = wifiSettings.Valid;
				return (!valid); 
			}
        }

        /// <summary>
        /// Evaluated live from the Ethernet adapter each time instead of from a stored bit.
        /// </summary>
        bool EthernetSettingsNotValid
        {
            get 
			{
				bool valid = ethernetSettings.Valid;
				return (!valid); 
			}
        }
        #endregion

		#region SolutionControlPanelSettings

		/// <summary>
		/// Returns the active solution's own settings object, but only when this object's Parent
		/// shares a DataManager with one of that solution's projects. It returns null when there is
		/// no active solution, no parent, or no matching project.
		/// </summary>
		public ControlPanelSettings GetSolutionControlPanelSettings()
		{
		    Solution solution =SolutionManager.Instance.ActiveSolution;
		    if (solution == null)
		    {
		        return null;
		    }

            if (Parent == null)
            {
                return null;
            }

		    ControlPanelSettings value;

		    // The first project whose DataManager compares equal with == to the parent's decides
		    // the result. The return value is the solution's settings, never the project's.
		    foreach (Project project in solution.DataManager.GetProjects())
		    {
		        if (project.DataManager == Parent.DataManager)
		        {
		            value = solution.DataManager.ControlPanelSettings;
                    return value;
		        }
		    }

		    // Parent belongs to none of the active solution's projects, so there is nothing to
		    // inherit from.
		    return null;
		}
		#endregion

        /// <summary>
        /// Updates für Hack isUsed and IpConfiguration after 
        /// deserialzing! (deserialze does not call constructor!)
        /// </summary>
        public void ResolveAfterLoad()
        {
            // by now, the wifisettings use the old
            // isUsed mechanism, so we update the control
            // panel settings local variables
            if( WifiSettings.Enabled )
            {
                // Wi-Fi is checked first, so when both adapters report Enabled, Wireless wins.
                // Setting NetworkOption first disables Ethernet; the IP values are then read from
                // Wi-Fi and written back through the setters into both adapters, leaving Ethernet
                // mirroring Wi-Fi's IP data.
                NetworkOption = NetworkOption.Wireless;
                IPConfiguration = WifiSettings.IPConfiguration;
                IPAddress = WifiSettings.IPAddress;
                SubnetMask = WifiSettings.SubnetMask;
                DefaultGateway = WifiSettings.DefaultGateway;
                DNS = WifiSettings.DNS;
            }
            else if (EthernetSettings.Enabled)
            {
                // Only Ethernet is enabled: the option becomes Ethernet, and its IP values are
                // copied into both adapters.
                NetworkOption = NetworkOption.Ethernet;
                IPConfiguration = EthernetSettings.IPConfiguration;
                IPAddress = EthernetSettings.IPAddress;
                SubnetMask = EthernetSettings.SubnetMask;
                DefaultGateway = EthernetSettings.DefaultGateway;
                DNS = EthernetSettings.DNS;
            }
            else
            {
               // Neither adapter is enabled: NoNetwork disables both, and the shared IP fields are
               // still taken from the Wi-Fi adapter.
               NetworkOption = NetworkOption.NoNetwork;
               IPConfiguration = WifiSettings.IPConfiguration;
               IPAddress = WifiSettings.IPAddress;
               SubnetMask = WifiSettings.SubnetMask;
               DefaultGateway = WifiSettings.DefaultGateway;
               DNS = WifiSettings.DNS;
            }
        }

        /// <summary>
        /// The effective inherit decision, which requires three things: a parent that is not a
        /// SolutionDataManager, an existing solution-level object, and the stored request.
        /// </summary>
        public bool InheritFromSolution
		{  
			get 
			{ 
                // An object whose parent is the solution's data manager always reports its own
                // fields and never inherits.
                if (Parent == null ||
                    Parent is SolutionDataManager)
                {
                    return false;
                }

				// Without a reachable solution object, the getters keep using the local values
				// even if inheritance was requested.
				if( GetSolutionControlPanelSettings() == null )
				{
					return false;
				}

				return ( useSolution ); 
			} 

			// Stores only the request. The getter can still read false when the conditions above
			// fail.
			set { useSolution = value; }
		} 

		/// <summary>
		/// The owner used for the solution lookup. Copy and the copy constructor do not transfer
		/// it.
		/// </summary>
		public Element Parent
		{ 
			get{return parent;}
			set{parent = value;}
		}

		#region Writing XML

		/// <summary>
		/// Write a single Point object as an element.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="elementName"></param>
		/// <param name="point"></param>
		protected virtual void WritePoint (XmlWriter writer, string elementName, Point point)
		{
			// Written as "X Y" separated by one space; for example, the default bottom point (639,
			// 459) becomes "639 459". ReadPoint splits on that space.
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(point.X);
			stringBuilder.Append(" ");
			stringBuilder.Append(point.Y);

			writer.WriteElementString(elementName, stringBuilder.ToString());
		}

        /// <summary>
        /// Read a single Point object from an element.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns>Returns the Point</returns>
        protected virtual Point ReadPoint( XmlReader reader )
        {
            // Starts at (0, 0). Any coordinate that cannot be read keeps its starting value.
            Point point = new Point( 0, 0 );

            // An empty element, or one with no following node, returns (0, 0).
            if( ReadElement( reader ) == false )
            {
                return point;
            }

            string xString = reader.Value;

            try
            {
                // For example, "12 80" gives (12, 80). "12" sets X, then indexing the missing
                // second part throws, so the result is (12, 0) with a logged warning. "a 5" throws
                // on X and returns (0, 0).
                string[] ss = xString.Split( new char[] { ' ' } );
                point.X = Int32.Parse( ss[ 0 ] );
                point.Y = Int32.Parse( ss[ 1 ] );
            }
            catch( Exception e )
            {
                Log.Warning( e.Message );
            }

            return point;
        }

        /// <summary>
        /// When the element has content, moves the reader to the next node, whose Value the caller
        /// then reads. For a start tag followed directly by its end tag, that next node is the end
        /// tag, and its Value is empty.
        /// </summary>
        bool ReadElement( XmlReader reader )
        {
            if( !reader.IsEmptyElement )
            {
                //
                // Look for the value part
                //
                if( reader.Read() == true )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// No schema is supplied. XML shape is handled entirely by ReadXml and WriteXml.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Expects the reader on the ControlPanelSettings start element. Elements with unknown
        /// names are skipped, and values that are not recognized leave the current setting
        /// unchanged. It does not set NetworkOption or the shared IP fields, so ResolveAfterLoad
        /// must follow.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            //
            // Nothing to read for an empty element
            //
            if( reader.IsEmptyElement )
            {
                // An empty element has no children, so every current value is kept.
                return;
            }

            //
            // Loop for all of the child elements
            //
            while( reader.Read() )
            {
                // Each branch compares the node name with the reader's atomized copy of the
                // expected name. NameTable.Get returns null for a name the reader has never seen,
                // and that comparison is simply false.
                if( reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get( "InheritFromSolution" ) )
                {
                    // The element's presence alone sets the request; any content it has is
                    // ignored.
                    InheritFromSolution = true;
                }
                else if( reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get( "TimeFormat" ) )
                {
                    // Maps the stored text back to the enum, the reverse of the strings WriteXml
                    // produces. Unknown text keeps the current format.
                    if( ReadElement( reader ) == true )
                    {
                        string tf = reader.Value;

                        if( tf == "NoTime" )
                        {
                            TimeFormat = ControlPanelTimeFormat.NoTime;
                        }
                        else if( tf == "AM/PM" )
                        {
                            TimeFormat = ControlPanelTimeFormat.AMPM;
                        }
                        else if( tf == "24H" )
                        {
                            TimeFormat = ControlPanelTimeFormat.TwentyFourHour;
                        }
                    }
                }
                else if( reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get( "TimeZone" ) )
                {
                    if( ReadElement( reader ) == true )
                    {
                        // A number is expected, the same integer that WriteXml writes. Text that
                        // is not numeric, or out of range, makes XmlConvert.ToUInt32 throw, and
                        // that exception is not caught here.
                        TimeZone = (ControlPanelTimeZone)XmlConvert.ToUInt32( reader.Value );
                    }
                }
                else if( reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get( "DayLightSavingTime" ) )
                {
                    if( ReadElement( reader ) == true )
                    {
                        string str = reader.Value;

                        if( str == "On" )
                        {
                            DayLightSaving = true;
                        }
                        else if( str == "Off" )
                        {
                            DayLightSaving = false;
                        }
                    }
                }
                else if( reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get( "WiFiSettings" ) )
                {
                    // The adapter receives the reader while it is positioned on its own start
                    // element.
                    WifiSettings.ReadXml( reader );
                }
                else if( reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get( "EthernetSettings" ) )
                {
                    // The adapter receives the reader while it is positioned on its own start
                    // element.
                    EthernetSettings.ReadXml( reader );
                }
                else if( reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get( "Language" ) )
                {
                    if( ReadElement( reader ) == true )
                    {
                        string str = reader.Value;

                        // Only these five names are recognized; any other text keeps the current
                        // language.
                        if( str == "Dutch" )
                        {
                            Language = ControlPanelLanguage.Dutch;
                        }
                        else if( str == "English" )
                        {
                            Language = ControlPanelLanguage.English;
                        }
                        else if( str == "French" )
                        {
                            Language = ControlPanelLanguage.French;
                        }
                        else if( str == "German" )
                        {
                            Language = ControlPanelLanguage.German;
                        }
                        else if( str == "Spanish" )
                        {
                            Language = ControlPanelLanguage.Spanish;
                        }
                    }
                }
                else if( reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get( "PickUpSensor" ) )
                {
                    if( ReadElement( reader ) == true )
                    {
                        string str = reader.Value;

                        // Only "On" and "Off" are recognized; any other text keeps the current
                        // setting.
                        if( str == "On" )
                        {
                            PickupSensorState = true;
                        }
                        else if( str == "Off" )
                        {
                            PickupSensorState = false;
                        }
                    }
                }
                else if( reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get( "AnimationMode" ) )
                {
                    if( ReadElement( reader ) == true )
                    {
                        string str = reader.Value;

                        // Only these four names are recognized; any other text keeps the current
                        // mode.
                        if( str == "ActivitiesOnly" )
                        {
                            AnimationMode = AnimationMode.ActivitiesOnly;
                        }
                        else if( str == "Full" )
                        {
                            AnimationMode = AnimationMode.Full;
                        }
                        else if( str == "None" )
                        {
                            AnimationMode = AnimationMode.None;
                        }
                        else if( str == "PageOnly" )
                        {
                            AnimationMode = AnimationMode.PageOnly;
                        }
                    }
                }
                else if( reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get( "GeneralVolume" ) )
                {
                    if( ReadElement( reader ) == true )
                    {
                        string str = reader.Value;

                        // Only "Off" and "Level1" through "Level4" are recognized; any other text
                        // keeps the current volume.
                        if( str == "Off" )
                        {
                            GeneralVolume = ControlPanelVolume.Off;
                        }
                        else if( str == "Level1" )
                        {
                            GeneralVolume = ControlPanelVolume.Level1;
                        }
                        else if( str == "Level2" )
                        {
                            GeneralVolume = ControlPanelVolume.Level2;
                        }
                        else if( str == "Level3" )
                        {
                            GeneralVolume = ControlPanelVolume.Level3;
                        }
                        else if( str == "Level4" )
                        {
                            GeneralVolume = ControlPanelVolume.Level4;
                        }
                    }
                }
                else if( reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get( "ButtonVolume" ) )
                {
                    if( ReadElement( reader ) == true )
                    {
                        string str = reader.Value;

                        // The same five names as GeneralVolume; any other text keeps the current
                        // volume.
                        if( str == "Off" )
                        {
                            ButtonVolume = ControlPanelVolume.Off;
                        }
                        else if( str == "Level1" )
                        {
                            ButtonVolume = ControlPanelVolume.Level1;
                        }
                        else if( str == "Level2" )
                        {
                            ButtonVolume = ControlPanelVolume.Level2;
                        }
                        else if( str == "Level3" )
                        {
                            ButtonVolume = ControlPanelVolume.Level3;
                        }
                        else if( str == "Level4" )
                        {
                            ButtonVolume = ControlPanelVolume.Level4;
                        }
                    }
                }
                else if( reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get( "LCDTimeOut" ) )
                {
                    if( ReadElement( reader ) == true )
                    {
                        // The setter clamps the value, so "500" is stored as 241 and "1" as 4.
                        LCDTimeout = XmlConvert.ToUInt32( reader.Value );
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get("LCDAutoDim"))
                {
                    if (ReadElement(reader))
                    {
                        // Lower-cased before parsing. "true" becomes 1, "false" becomes 0, a
                        // number from 0 to 255 is used as is, and anything else gives 0; the
                        // setter then rounds the result to a level.
                        string value = reader.Value.ToLower();


                        bool boolval;
                        if (bool.TryParse(value, out boolval))
                        {
                            LCDAutoDim = (byte)((boolval) ? 1 : 0);
                        }
                        else
                        {
                            byte byteval;
                            bool isInt = byte.TryParse(value, out byteval);
                            LCDAutoDim = (isInt) ? byteval : (byte)0;
                        }
                    }
                }
                else if( reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get( "LCDBacklightBrightness" ) )
                {
                    if( ReadElement( reader ) == true )
                    {
                        string str = reader.Value;

                        // Only "Level1" through "Level4" are recognized; any other text keeps the
                        // current brightness.
                        if( str == "Level1" )
                        {
                            LCDBrightness = ControlPanelBrightness.Level1;
                        }
                        else if( str == "Level2" )
                        {
                            LCDBrightness = ControlPanelBrightness.Level2;
                        }
                        else if( str == "Level3" )
                        {
                            LCDBrightness = ControlPanelBrightness.Level3;
                        }
                        else if( str == "Level4" )
                        {
                            LCDBrightness = ControlPanelBrightness.Level4;
                        }
                    }
                }
                else if( reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get( "KeyBacklightTimeOut" ) )
                {
                    if( ReadElement( reader ) == true )
                    {
                        // The setter clamps the value, so "300" is stored as 240 and "0" as 4.
                        KeyBacklightTimeout = XmlConvert.ToUInt32( reader.Value );
                    }
                }
                else if( reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get( "FirmkeysBehaviour" ) )
                {
                    if( ReadElement( reader ) == true )
                    {
                        string str = reader.Value;

                        // Only these three names are recognized; any other text keeps the current
                        // behaviour.
                        if( str == "SendIROnly" )
                        {
                            FirmKeyBehaviour = KeyBehaviour.SendIROnly;
                        }
                        else if( str == "TurnDisplayOnAndSendIR" )
                        {
                            FirmKeyBehaviour = KeyBehaviour.TurnDisplayOnAndSendIR;
                        }
                        else if( str == "TurnDisplayOnOnly" )
                        {
                            FirmKeyBehaviour = KeyBehaviour.TurnDisplayOnOnly;
                        }
                    }
                }
                else if( reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get( "CursorkeysBehaviour" ) )
                {
                    if( ReadElement( reader ) == true )
                    {
                        string str = reader.Value;

                        // The same three names as FirmkeysBehaviour; any other text keeps the
                        // current behaviour.
                        if( str == "SendIROnly" )
                        {
                            CursorKeyBehaviour = KeyBehaviour.SendIROnly;
                        }
                        else if( str == "TurnDisplayOnAndSendIR" )
                        {
                            CursorKeyBehaviour = KeyBehaviour.TurnDisplayOnAndSendIR;
                        }
                        else if( str == "TurnDisplayOnOnly" )
                        {
                            CursorKeyBehaviour = KeyBehaviour.TurnDisplayOnOnly;
                        }
                    }
                }
                else if( reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get( "ScrollAreaTop" ) )
                {
                    // ReadPoint advances into the element and yields (0, 0) for missing
                    // coordinates.
                    ScrollAreaTop = ReadPoint( reader );
                }
                else if( reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get( "ScrollAreaBottom" ) )
                {
                    ScrollAreaBottom = ReadPoint( reader );
                }
                else if( reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get( "ProjectName" ) )
                {
                    if( ReadElement( reader ) == true )
                    {
                        // Goes through the setter, so the ProjectNameNotSet bit follows the text;
                        // an empty value sets the bit again.
                        ProjectName = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("ControlPanelSettings"))
                {
                    // Stops at the matching end tag, which ends the loop for this object's
                    // element.
                    break;
                }
            }
        }

		/// <summary>
		/// Writes the values returned by the getters, so an inheriting object saves a snapshot of
		/// the solution's values along with the InheritFromSolution marker. An enum value not
		/// covered by one of the switches writes no element, and reading the file back then keeps
		/// the default.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
            if( InheritFromSolution )
            {
                // The marker is an element with empty content; ReadXml only checks that it is
                // present.
                writer.WriteElementString( "InheritFromSolution", "" );
            }

			//
			// Write the Time Format element.
			//
            switch( this.TimeFormat )
            {
                // These strings must match the ones ReadXml compares against, or the format will
                // not round-trip.
                case ControlPanelTimeFormat.AMPM:
                    writer.WriteElementString( "TimeFormat", "AM/PM" );
                    break;

                case ControlPanelTimeFormat.NoTime:
                    writer.WriteElementString( "TimeFormat", "NoTime" );
                    break;

                case ControlPanelTimeFormat.TwentyFourHour:
                    writer.WriteElementString( "TimeFormat", "24H" );
                    break;
            }
			//
			// Write the Time Zone element.
			//
			writer.WriteElementString("TimeZone", ((int)TimeZone).ToString());

			//
			// Write the Daylight Saving element.
			//
			writer.WriteElementString("DayLightSavingTime", (DayLightSaving == true ? "On" : "Off"));

			//
			// Write the WiFi settings.
			//
			writer.WriteStartElement("WiFiSettings");
			// The adapter writes its own children inside the wrapper element that is opened and
			// closed here.
			WifiSettings.WriteXml(writer);
			writer.WriteEndElement();

            //
            // Write the Ethernet settings.
            //
            writer.WriteStartElement("EthernetSettings");
			// Same wrapping for the Ethernet adapter; ReadXml later hands this element back to it.
			EthernetSettings.WriteXml(writer);
            writer.WriteEndElement();

            //
			// Write the Language element.
			//
            switch( this.Language )
            {
                case ControlPanelLanguage.Dutch:
                    writer.WriteElementString( "Language", "Dutch" );
                    break;

                case ControlPanelLanguage.English:
                    writer.WriteElementString( "Language", "English" );
                    break;

                case ControlPanelLanguage.French:
                    writer.WriteElementString( "Language", "French" );
                    break;

                case ControlPanelLanguage.German:
                    writer.WriteElementString( "Language", "German" );
                    break;

                case ControlPanelLanguage.Spanish:
                    writer.WriteElementString( "Language", "Spanish" );
                    break;
            }

			//
			// Write the Pick up sensor element.
			//
            writer.WriteElementString( "PickUpSensor", (this.PickupSensorState == true ? "On" : "Off") );

            //
			// Write the Animation Mode element.
            //
            switch( this.AnimationMode )
            {
                case AnimationMode.ActivitiesOnly:
                    writer.WriteElementString( "AnimationMode", "ActivitiesOnly" );
                    break;

                case AnimationMode.Full:
                    writer.WriteElementString( "AnimationMode", "Full" );
                    break;

                case AnimationMode.PageOnly:
                    writer.WriteElementString( "AnimationMode", "PageOnly" );
                    break;

                case AnimationMode.None:
                    writer.WriteElementString( "AnimationMode", "None" );
                    break;
            }

			//
			// Write the General Volume element.
			//
			switch (this.GeneralVolume) 
			{
				case ControlPanelVolume.Off:
					writer.WriteElementString("GeneralVolume", "Off");
					break;

				case ControlPanelVolume.Level1:
					writer.WriteElementString("GeneralVolume", "Level1");
					break;

				case ControlPanelVolume.Level2:
					writer.WriteElementString("GeneralVolume", "Level2");
					break;

				case ControlPanelVolume.Level3:
					writer.WriteElementString("GeneralVolume", "Level3");
					break;

				case ControlPanelVolume.Level4:
					writer.WriteElementString("GeneralVolume", "Level4");
					break;
			}

			//
			// Write the Button Volume element
			//
			switch (this.ButtonVolume) 
			{
				case ControlPanelVolume.Off:
					writer.WriteElementString("ButtonVolume", "Off");
					break;

				case ControlPanelVolume.Level1:
					writer.WriteElementString("ButtonVolume", "Level1");
					break;

				case ControlPanelVolume.Level2:
					writer.WriteElementString("ButtonVolume", "Level2");
					break;

				case ControlPanelVolume.Level3:
					writer.WriteElementString("ButtonVolume", "Level3");
					break;

				case ControlPanelVolume.Level4:
					writer.WriteElementString("ButtonVolume", "Level4");
					break;
			}
			//
			// Write the LCD timeout element.
			//
            writer.WriteElementString( "LCDTimeOut", this.LCDTimeout.ToString() );
            // Writes the numeric autoDim level as a decimal byte, which ReadXml parses through its
            // number branch.
            writer.WriteElementString("LCDAutoDim", XmlConvert.ToString(this.LCDAutoDim));
            //
			// Write the LCD Backlight Brightness element.
			//
			switch( this.LCDBrightness )
            {
                case ControlPanelBrightness.Level1:
                    writer.WriteElementString( "LCDBacklightBrightness", "Level1" );
                    break;

                case ControlPanelBrightness.Level2:
                    writer.WriteElementString( "LCDBacklightBrightness", "Level2" );
                    break;

                case ControlPanelBrightness.Level3:
                    writer.WriteElementString( "LCDBacklightBrightness", "Level3" );
                    break;

                case ControlPanelBrightness.Level4:
                    writer.WriteElementString( "LCDBacklightBrightness", "Level4" );
                    break;
            }

			//
			// Write the Key Backlight Timeout element.
			//
            writer.WriteElementString("KeyBacklightTimeOut", KeyBacklightTimeout.ToString());

			//
			// Write the Firmkeys Behaviour element.
			//
            switch( FirmKeyBehaviour )
            {
                case KeyBehaviour.SendIROnly:
                    writer.WriteElementString( "FirmkeysBehaviour", "SendIROnly" );
                    break;

                case KeyBehaviour.TurnDisplayOnAndSendIR:
                    writer.WriteElementString( "FirmkeysBehaviour", "TurnDisplayOnAndSendIR" );
                    break;

                case KeyBehaviour.TurnDisplayOnOnly:
                    writer.WriteElementString( "FirmkeysBehaviour", "TurnDisplayOnOnly" );
                    break;
            }

			//
			// Write the Cursor key Behaviour element.
			//
            switch( CursorKeyBehaviour )
            {
                case KeyBehaviour.SendIROnly:
                    writer.WriteElementString( "CursorkeysBehaviour", "SendIROnly" );
                    break;

                case KeyBehaviour.TurnDisplayOnAndSendIR:
                    writer.WriteElementString( "CursorkeysBehaviour", "TurnDisplayOnAndSendIR" );
                    break;

                case KeyBehaviour.TurnDisplayOnOnly:
                    writer.WriteElementString( "CursorkeysBehaviour", "TurnDisplayOnOnly" );
                    break;
            }

			//
			// Write the Scroll Area Top element.
			//
            WritePoint( writer, "ScrollAreaTop", ScrollAreaTop );

			//
			// Write the Scroll Area Bottom element.
			//
            WritePoint( writer, "ScrollAreaBottom", ScrollAreaBottom );

			//
			// Write the Project Name element.
			//

            string ret = "";
            // Uses the raw-field test, so the active project's name that the getter falls back to
            // is never written. An unset name is saved as empty and stays unset when the file is
            // read back.
            if( isProjectNameSet() )
            {
                ret = ProjectName;
            }

            writer.WriteElementString( "ProjectName", ret );
        }
        #endregion
    }
}
