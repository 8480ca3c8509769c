/*
 * Carries the set of control-panel settings that changed, as EventArgs for event handlers. A
 * caller builds it from a combination of ChangeFlags bits and may assign Initiator afterwards.
 * Handlers then read the boolean properties, each of which tests WhatChanged against one flag, or
 * against the whole AllNew mask for AllNewChanged.
 */
using System;
namespace Zentevik.Pronto.Editor
{
	public class ControlPanelSettingsChangeEventArgs: EventArgs
	{
		/// <summary>
		/// Each member is one distinct bit, so members can be OR-ed together. The underlying type
		/// is long because EthernetDefaultGateway through LcdAutoDim use bits 32 to 36, which do
		/// not fit in an int.
		/// </summary>
		[Flags]
			public enum ChangeFlags : long
		{
			/// <summary>
			/// With this empty set, every property returns false, because masking with zero never
			/// equals a non-zero flag.
			/// </summary>
			NoChange		= 0,
			ProjectName		= 0x00000001,
			TimeFormat		= 0x00000002,
			TimeZone		= 0x00000004,
			DayLightSaving	= 0x00000008,
			NetworkOption	= 0x00000010,
			WifiMode		= 0x00000020,
			WifiChannel		= 0x00000040,
			WifiTimeout		= 0x00000080,
			WifiSsid		= 0x00000100,
			WifiEncryption	= 0x00000200,
			WifiEncryptionKeyType				= 0x00000400,
			WifiEncryptionKey	 				= 0x00000800,
			WifiIPConfiguration					= 0x00001000,
			WifiIpAdress						= 0x00002000,
			WifiSubnetMask						= 0x00004000,
			WifiDefaultGateway					= 0x00008000,
			WifiDNS								= 0x00010000,
			Language							= 0x00020000,
			PickupSensorState					= 0x00040000,
			AnimationMode						= 0x00080000,			
			GeneralVolume						= 0x00100000,				
			ButtonVolume						= 0x00200000,
			LcdTimeout							= 0x00400000,
			Brightness							= 0x00800000,			
			KeyBacklightTimeout					= 0x01000000,
			FirmKeyBehaviour					= 0x02000000,
			CursorKeyBehaviour					= 0x04000000,
			ScrollAreaBottom					= 0x08000000,
			ScrollAreaTop						= 0x10000000,
			EthernetIPConfiguration				= 0x20000000,
			EthernetIpAdress					= 0x40000000,
			/// <summary>
			/// This is bit 31. As a hex literal it is an unsigned 32-bit value, which widens to the
			/// long underlying type as a positive number.
			/// </summary>
			EthernetSubnetMask					= 0x80000000,
			EthernetDefaultGateway				= 0x100000000,
			EthernetDNS							= 0x200000000,
			AdvancedWifiSettings				= 0x400000000,
			InheritFromSolution					= 0x800000000,
			LcdAutoDim							= 0x1000000000,
			/// <summary>
			/// Sets bits 0 to 27 only, which is ProjectName through ScrollAreaBottom. With a value
			/// of AllNew alone, ScrollAreaTop and every flag above it still read as unchanged.
			/// </summary>
			AllNew								= 0x0fffffff,
		}
		
		/// <summary>
		/// Public and writable, so handlers see whatever value it holds when they read it.
		/// </summary>
		public ChangeFlags WhatChanged;
		/// <summary>
		/// Not set by the constructor, so it stays null unless the code that raises the event
		/// assigns it.
		/// </summary>
		public object Initiator;
		
		/// <summary>
		/// Stores the flags as given. Bits outside the declared members are kept, and no property
		/// reads them.
		/// </summary>
		public ControlPanelSettingsChangeEventArgs(ChangeFlags change)
		{
			WhatChanged = change;
		}

		/// <summary>
		/// Each property masks WhatChanged with its own flag and compares the result to that flag.
		/// For a single-bit flag this is true exactly when that bit is set. Example: 0x00020002
		/// (TimeFormat | Language) makes only TimeFormatChanged and LanguageChanged true.
		/// </summary>
		public bool ProjectNameChanged
		{
			get {return (WhatChanged & ChangeFlags.ProjectName) == ChangeFlags.ProjectName;}
		}

		public bool TimeFormatChanged
		{
			get {return (WhatChanged & ChangeFlags.TimeFormat) == ChangeFlags.TimeFormat;}
		}

		public bool TimeZoneChanged
		{
			get {return (WhatChanged & ChangeFlags.TimeZone) == ChangeFlags.TimeZone;}
		}
		public bool DayLightSavingChanged
		{
			get {return (WhatChanged & ChangeFlags.DayLightSaving) == ChangeFlags.DayLightSaving;}
		}
		public bool NetworkOptionChanged
		{
			get {return (WhatChanged & ChangeFlags.NetworkOption) == ChangeFlags.NetworkOption;}
		}
		public bool WifiModeChanged
		{
			get {return (WhatChanged & ChangeFlags.WifiMode) == ChangeFlags.WifiMode;}
		}
		public bool WifiChannelChanged
		{
			get {return (WhatChanged & ChangeFlags.WifiChannel) == ChangeFlags.WifiChannel;}
		}
		public bool WifiTimeoutChanged
		{
			get {return (WhatChanged & ChangeFlags.WifiTimeout) == ChangeFlags.WifiTimeout;}
		}
		public bool WifiSsidChanged
		{
			get {return (WhatChanged & ChangeFlags.WifiSsid) == ChangeFlags.WifiSsid;}
		}
		public bool WifiEncryptionChanged
		{
			get {return (WhatChanged & ChangeFlags.WifiEncryption) == ChangeFlags.WifiEncryption;}
		}
		public bool WifiEncryptionKeyTypeChanged
		{
			get {return (WhatChanged & ChangeFlags.WifiEncryptionKeyType) == ChangeFlags.WifiEncryptionKeyType;}		
		}
		public bool WifiEncryptionKeyChanged
		{
			get {return (WhatChanged & ChangeFlags.WifiEncryptionKey) == ChangeFlags.WifiEncryptionKey;}		
		}
		public bool WifiIPConfigurationChanged
		{
			get {return (WhatChanged & ChangeFlags.WifiIPConfiguration) == ChangeFlags.WifiIPConfiguration;}		
		}
		public bool WifiIpAdressChanged
		{
			get {return (WhatChanged & ChangeFlags.WifiIpAdress) == ChangeFlags.WifiIpAdress;}		
		}
		public bool WifiSubnetMaskChanged
		{
			get {return (WhatChanged & ChangeFlags.WifiSubnetMask) == ChangeFlags.WifiSubnetMask;}		
		}
		public bool WifiDefaultGatewayChanged
		{
			get {return (WhatChanged & ChangeFlags.WifiDefaultGateway) == ChangeFlags.WifiDefaultGateway;}		
		}
		public bool WifiDNSChanged
		{
			get {return (WhatChanged & ChangeFlags.WifiDNS) == ChangeFlags.WifiDNS;}		
		}
		public bool LanguageChanged
		{
			get {return (WhatChanged & ChangeFlags.Language) == ChangeFlags.Language;}
		}
		public bool PickupSensorStateChanged
		{
			get {return (WhatChanged & ChangeFlags.PickupSensorState) == ChangeFlags.PickupSensorState;}
		}
		public bool AnimationModeChanged
		{
			get {return (WhatChanged & ChangeFlags.AnimationMode) == ChangeFlags.AnimationMode;}		
		}
		public bool GeneralVolumeChanged
		{
			get {return (WhatChanged & ChangeFlags.GeneralVolume) == ChangeFlags.GeneralVolume;}		
		}
		public bool ButtonVolumeChanged
		{
			get {return (WhatChanged & ChangeFlags.ButtonVolume) == ChangeFlags.ButtonVolume;}		
		}
		public bool LcdTimeoutChanged
		{
			get {return (WhatChanged & ChangeFlags.LcdTimeout) == ChangeFlags.LcdTimeout;}		
		}
		/// <summary>
		/// Its flag is bit 36, the highest member, so the test relies on the long width of the
		/// enum.
		/// </summary>
		public bool LcdAutoDimChanged
		{
			get {return (WhatChanged & ChangeFlags.LcdAutoDim) == ChangeFlags.LcdAutoDim;}
		}
		public bool BrightnessChanged
		{
			get {return (WhatChanged & ChangeFlags.Brightness) == ChangeFlags.Brightness;}		
		}
		public bool KeyBacklightTimeoutChanged
		{
			get {return (WhatChanged & ChangeFlags.KeyBacklightTimeout) == ChangeFlags.KeyBacklightTimeout;}		
		}
		public bool FirmKeyBehaviourChanged
		{
			get {return (WhatChanged & ChangeFlags.FirmKeyBehaviour) == ChangeFlags.FirmKeyBehaviour;}		
		}
		public bool CursorKeyBehaviourChanged
		{
			get {return (WhatChanged & ChangeFlags.CursorKeyBehaviour) == ChangeFlags.CursorKeyBehaviour;}		
		}
		public bool ScrollAreaBottomChanged
		{
			get {return (WhatChanged & ChangeFlags.ScrollAreaBottom) == ChangeFlags.ScrollAreaBottom;}		
		}
		public bool ScrollAreaTopChanged
		{
			get {return (WhatChanged & ChangeFlags.ScrollAreaTop) == ChangeFlags.ScrollAreaTop;}		
		}
		public bool EthernetIPConfigurationChanged
		{
			get {return (WhatChanged & ChangeFlags.EthernetIPConfiguration) == ChangeFlags.EthernetIPConfiguration;}		
		}
		public bool EthernetIpAdressChanged
		{
			get {return (WhatChanged & ChangeFlags.EthernetIpAdress) == ChangeFlags.EthernetIpAdress;}		
		}
		public bool EthernetSubnetMaskChanged
		{
			get {return (WhatChanged & ChangeFlags.EthernetSubnetMask) == ChangeFlags.EthernetSubnetMask;}		
		}
		public bool EthernetDefaultGatewayChanged
		{
			get {return (WhatChanged & ChangeFlags.EthernetDefaultGateway) == ChangeFlags.EthernetDefaultGateway;}		
		}
		public bool EthernetDNSChanged
		{
			get {return (WhatChanged & ChangeFlags.EthernetDNS) == ChangeFlags.EthernetDNS;}		
		}
		public bool AdvancedWifiChanged
		{
			get {return (WhatChanged & ChangeFlags.AdvancedWifiSettings) == ChangeFlags.AdvancedWifiSettings;}
		}
		public bool InheritFromSolutionChanged
		{
			get {return (WhatChanged & ChangeFlags.InheritFromSolution) == ChangeFlags.InheritFromSolution;}		
		}
		/// <summary>
		/// AllNew spans 28 bits, so this is true only when all of them are set. For example,
		/// 0x0ffffffe (no ProjectName) gives false, while AllNew | EthernetDNS gives true.
		/// </summary>
		public bool AllNewChanged
		{
			get {return (WhatChanged & ChangeFlags.AllNew) == ChangeFlags.AllNew;}
		}

	}

}
