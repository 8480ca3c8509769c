/*
 * Gathers shared definitions for the editor: a configuration-file metadata struct, a static class
 * of numeric limits and defaults, many enums for settings, keys, drag-and-drop, elements and
 * database columns, and interfaces for clipboard handling, device specs, drag objects, parent
 * containers and link tracking. Several enums attach a display string through StringValue, and
 * that string can differ from the member's numeric value. ILink and ITarget share the type
 * parameters T1 and T2: a target adds, removes and drops ILink instances, and each link is handed
 * a T1 to drop or replace and a T2 when its target's attributes change. Where members have no
 * explicit values, numbering follows declaration order, so reordering them changes their values.
 */
using System.IO.Ports;
namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Value type grouping a Pronto type, XML major and minor version numbers, a database version
	/// and comments; a default instance has both XML versions at 0, MyDbVersion at 0f and Comments
	/// null.
	/// </summary>
	public struct ConfigFileMetadata
	{
		public ProntoType ProntoType;
		public int XmlMajorVersion;
		public int XmlMinorVersion;
		public float MyDbVersion;
		public string Comments;
	}

	/// <summary>
	/// Every member is const, so its value is compiled into each caller; changing one takes effect
	/// in a caller only after that caller is rebuilt.
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// Win32 window-message ids: WM_KEYDOWN is 0x0100 and WM_SYSKEYDOWN, sent for a key pressed
		/// with Alt held or for F10, is 0x0104.
		/// </summary>
		public const int WM_KEYDOWN = 0x0100;
		public const int WM_SYSKEYDOWN = 0x0104;

		/// <summary>
		/// Win32 image-list creation flags; a colour-depth flag is ORed with ILC_MASK to add a
		/// mask, e.g. ILC_COLOR32 | ILC_MASK gives 0x0021, and ILC_COLOR, being 0, selects the
		/// default depth.
		/// </summary>
		public const int ILC_COLOR32 = 0x0020;
		public const int ILC_COLORDDB = 0x00FE;
		public const int ILC_COLOR = 0x0000;
		public const int ILC_COLOR16 = 0x0010;
		public const int ILC_MASK = 0x0001;

		/// <summary>
		/// Ports per extender by kind, one count for each of the five PortType members: four each
		/// of IR, serial, relay and power sense plus one Ethernet, 17 in total.
		/// </summary>
		public const int ExtenderPortCountIR = 4;
		public const int ExtenderPortCountSerial = 4;
		public const int ExtenderPortCountRelay = 4;
		public const int ExtenderPortCountPowerSense = 4;
		public const int ExtenderPortCountEthernet = 1;

		/// <summary>
		/// Lower and upper bounds for a delay action, 10 and 32000; being uint, neither bound nor a
		/// value compared against them can be negative.
		/// </summary>
		public const uint DelayAction_Minimum = 10;
		public const uint DelayAction_Maximum = 32000;

		/// <summary>
		/// Default serial line settings: 9600 baud, eight data bits, one stop bit and no parity,
		/// often written 9600 8N1.
		/// </summary>
		public const Rs232BaudRate Default_BaudRate = Rs232BaudRate.BaudRate9600;
		public const Rs232Databits Default_DataBits = Rs232Databits.Databit8;
		public const Rs232Stopbits Default_StopBits = Rs232Stopbits.Stopbit1;
		public const Rs232Parity Default_Parity = Rs232Parity.None;

		/// <summary>
		/// Default timings stored as float; 0.01f is held as the nearest binary float rather than
		/// exactly 0.01, which matters if a value is compared with ==.
		/// </summary>
		public const float Default_GenericDelay = 0.01f;
		public const float Default_PowerOnDelay = 1f;
		public const float Default_IRDuration = 10f;
		public const float Default_RSDuration = 0f;
		public const float Default_SendIRDuration = 250f;

		/// <summary>
		/// iMerge output zones are counted from 1, so the range 1 to 16 covers sixteen zones and 0
		/// is not a zone.
		/// </summary>
		public const int IMergeOutputZone_Minimum = 1;
		public const int IMergeOutputZone_Maximum = 16;
	}

	/// <summary>
	/// Numeric values run 0 to 4 by order while each StringValue carries its own string; Level2,
	/// for instance, has value 2 but string "15", and Off has value 0 and string "0".
	/// </summary>
	public enum ControlPanelAutoDim
	{
		[StringValue("0")]
		Off,

		[StringValue("10")]
		Level1,

		[StringValue("15")]
		Level2,

		[StringValue("20")]
		Level3,

		[StringValue("25")]
		Level4
	}

	/// <summary>
	/// Four levels valued 0 to 3 with no Off member, unlike ControlPanelVolume and
	/// ControlPanelAutoDim.
	/// </summary>
	public enum ControlPanelBrightness
	{
		Level1,
		Level2,
		Level3,
		Level4
	}

	/// <summary>
	/// Values 0 to 4 follow declaration order, so a default value is English.
	/// </summary>
	public enum ControlPanelLanguage
	{
		English,
		German,
		French,
		Dutch,
		Spanish
	}

    /// <summary>
    /// NoTime is 0, so a default value is the no-time setting; AMPM is 1 and TwentyFourHour 2.
    /// </summary>
    public enum ControlPanelTimeFormat
    {
        NoTime,                 // without time display
        AMPM,                   // 12 hour AM/PM format
        TwentyFourHour          // 24 hour format
    }

    /// <summary>
    /// Each member's StringValue holds a label with GMT offset and place; the numeric values only
    /// count declaration order from Kwajalein at 0 to Tonga at 72, London being 25, so they carry
    /// no offset and inserting a zone renumbers every later one.
    /// </summary>
    public enum ControlPanelTimeZone
    {
        [StringValue("GMT  +12:00   Kwajalein")]
        Kwajalein,
        [StringValue("GMT  -11:00   Samoa / Midway")]
        Samoa,
        [StringValue("GMT  -10:00   Hawaii")]
        Hawaii,
        [StringValue("GMT  -09:00   Alaska")]
        Alaska,
        [StringValue("GMT  -08:00   Pacific US")]
        PacificUS,
        [StringValue("GMT  -07:00   Mountain US")]
        MountainUS,
        [StringValue("GMT  -07:00   Chihuahua")]
        Chihuahua,
        [StringValue("GMT  -07:00   Arizona")]
        Arizona,
        [StringValue("GMT  -06:00   Central US")]
        CentralUS,
        [StringValue("GMT  -06:00   Saskatchewan")]
        Saskatchewan,
        [StringValue("GMT  -06:00   Mexico City")]
        Mexicocity,
        [StringValue("GMT  -06:00   Chicago")]
        CentralAmerica,
        [StringValue("GMT  -05:00   Eastern US / Montreal")]
        EasternUS,
        [StringValue("GMT  -05:00   Indiana (USA)")]
        Indiana,
        [StringValue("GMT  -05:00   Bogota / Lima")]
        Bogota,
        [StringValue("GMT  -04:00   Atlantic")]
        Atlantic,
        [StringValue("GMT  -04:30   Caracas")]
        Caracas,
        [StringValue("GMT  -04:00   Santiago / La Paz")]
        Santiago,
        [StringValue("GMT  -03:30   Newfoundland")]
        Newfoundland,
        [StringValue("GMT  -03:00   Brasilia")]
        Brasilia,
        [StringValue("GMT  -03:00   Buenos Aires")]
        BuenosAires,
        [StringValue("GMT  -03:00   Greenland")]
        Greenland,
        [StringValue("GMT  -02:00   Mid-Atlantic")]
        MidAtlantic,
        [StringValue("GMT  -01:00   Azores")]
        Azores,
        [StringValue("GMT  -01:00   Cape Verde")]
        CapeVerde,
        [StringValue("GMT  +00:00   London / Dublin")]
        London,
        [StringValue("GMT  +00:00   Casablanca")]
        Casablanca,
        [StringValue("GMT  +01:00   Prague / Budapest")]
        Prague,
        [StringValue("GMT  +01:00   Warsaw")]
        Warsaw,
        [StringValue("GMT  +01:00   Paris / Madrid")]
        Paris,
        [StringValue("GMT  +01:00   Berlin / Rome")]
        Berlin,
        [StringValue("GMT  +01:00   W Cent Africa")]
        WestCentralAfrica,
        [StringValue("GMT  +02:00   Bucharest / Sofija")]
        Bucharest,
        [StringValue("GMT  +02:00   Cairo")]
        Cairo,
        [StringValue("GMT  +02:00   Helsinki / Riga")]
        Helsinki,
        [StringValue("GMT  +02:00   Athens / Istanbul")]
        Athens,
        [StringValue("GMT  +02:00   Jerusalem")]
        Jerusalem,
        [StringValue("GMT  +02:00   Pretoria")]
        Pretoria,
        [StringValue("GMT  +03:00   Moscow")]
        Moscow,
        [StringValue("GMT  +03:00   Riyadh / Kuwait")]
        Riyadh,
        [StringValue("GMT  +03:00   Nairobi")]
        Nairobi,
        [StringValue("GMT  +03:00   Baghdad")]
        Baghdad,
        [StringValue("GMT  +03:30   Tehran")]
        Tehran,
        [StringValue("GMT  +04:00   Abu Dhabi / Tbilisi")]
        AbuDhabi,
        [StringValue("GMT  +04:00   Baku")]
        Baku,
        [StringValue("GMT  +04:30   Kabul")]
        Kabul,
        [StringValue("GMT  +05:00   Yekaterinburg")]
        Yekaterinburg,
        [StringValue("GMT  +05:00   Islamabad")]
        Islamabad,
        [StringValue("GMT  +05:30   New Delhi")]
        NewDelhi,
        [StringValue("GMT  +05:45   Kathmandu")]
        Kathmandu,
        [StringValue("GMT  +06:00   Astana / Dhaka")]
        Astana,
        [StringValue("GMT  +05:30   Sri Lanka")]
        SriLanka,
        [StringValue("GMT  +06:00   Almaty")]
        Almaty,
        [StringValue("GMT  +06:30   Yangoon")]
        Yangoon,
        [StringValue("GMT  +07:00   Bangkok / Hanoi")]
        Bangkok,
        [StringValue("GMT  +07:00   Krasnoyarsk")]
        Krasnoyarsk,
        [StringValue("GMT  +08:00   Taipei")]
        Taipei,
        [StringValue("GMT  +08:00   Perth")]
        Perth,
        [StringValue("GMT  +08:00   Ulaanbataar")]
        Ulaanbataar,
        [StringValue("GMT  +09:00   Seoul")]
        Seoul,
        [StringValue("GMT  +09:00   Tokyo / Osaka")]
        Tokyo,
        [StringValue("GMT  +09:00   Yakutsk")]
        Yakutsk,
        [StringValue("GMT  +09:30   Darwin")]
        Darwin,
        [StringValue("GMT  +09:30   Adelaide")]
        Adelaide,
        [StringValue("GMT  +10:00   Sydney")]
        Sydney,
        [StringValue("GMT  +10:00   Brisbane")]
        Brisbane,
        [StringValue("GMT  +10:00   Hobart")]
        Hobart,
        [StringValue("GMT  +10:00   Vladivostok")]
        Vladivostok,
        [StringValue("GMT  +10:00   Guam")]
        Guam,
        [StringValue("GMT  +11:00   Magadan")]
        Magadan,
        [StringValue("GMT  +12:00   Fiji Islands")]
        FijiIslands,
        [StringValue("GMT  +12:00   New Zealand")]
        NewZealand,
        [StringValue("GMT  +13:00   Tonga")]
        Tonga
    }


    /// <summary>
    /// Off is 0 and Level1 to Level4 are 1 to 4, so the numeric value equals the level.
    /// </summary>
    public enum ControlPanelVolume
	{
		Off,
		Level1,
		Level2,
		Level3,
		Level4
	}

	/// <summary>
	/// Numbering starts at 1, so MyDbView is 1 and OtherDbView 3; zero matches no member, so a
	/// default DatabaseViewTabs value has no name.
	/// </summary>
	public enum DatabaseViewTabs
	{
        MyDbView = 1,
        FactoryDbView,
        OtherDbView
	}

	/// <summary>
	/// General is 0, so it is the default; PowerOn is 1.
	/// </summary>
	public enum DelayType
	{
		General = 0,
		PowerOn
	}

	/// <summary>
	/// Unknown is -1 and IR is 0, so a default-initialised field reads as IR, not Unknown; the
	/// display labels are "IR" and "RS".
	/// </summary>
	public enum DeviceControlType
	{
        [StringValue("Unknown")]
        Unknown = -1,
        [StringValue("IR")]
        IR = 0, 
        [StringValue("RS")]
        Serial = 1 
	}

	public enum Direction
	{
		X = 0,
		Y = 1
	}

	/// <summary>
	/// Drag kinds: None is 0 and the rest count up in order to ElementsExplorerImageReplace at 45;
	/// IDragObject reports one of these through its DragOperation property.
	/// </summary>
	public enum DragOperation
	{
        None = 0,
        ActivityMove,
        ActivityCopy,
        ActivityJump,
        ActivityReplace,
        PageMove,
        PageCopy,
        PageJump,
        PageReplace,
        ButtonMove,
        ButtonCopy,
        PanelMove,
        PanelCopy,
        SystemItemMove,
        GroupMove,
        GroupCopy,
        MultiSelectionMove,
        MultiSelectionCopy,
        GalleryActivityInsert,
        GalleryActivityBackground,
        GalleryActivityBackgroundReplace,
        GalleryPageInsert,
        GalleryButtonInsert,
        GalleryButtonImageReplace,
        GalleryChannelIconInsert,
        GalleryChannelIconImageReplace,
        GalleryPanelInsert,
        GalleryPanelImageReplace,
        FunctionInsert,
        FunctionReplace,
        DelayInsert,
        DelayReplace,
        ActionsMove,
        ActionsCopy,
        FirmKeyMove,
        FirmKeyActionReplace,
        FirmKeyAppearanceReplace,
        ButtonActionReplace,
        ButtonAppearanceReplace,
        PanelAppearanceReplace,
        LibraryInsert,
        LibraryMove,
        MacroInsert,
        MacroCategoryMove,
        ElementsExplorerInsert,
        ElementsExplorerImageReplace
	}

	/// <summary>
	/// Resize handles: None is 0, then TopLeft at 1 going clockwise round the box through Top,
	/// TopRight, Right, BottomRight, Bottom and BottomLeft to Left at 8.
	/// </summary>
	public enum DragResize
	{
		None = 0,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		BottomLeft,
		Left
	}

	/// <summary>
	/// Element kinds numbered from Unknown 0 to KeyAliasAction 38 in declaration order; a kind
	/// appended at the end leaves all existing values unchanged.
	/// </summary>
	public enum ElementType
	{
        Unknown = 0,
        ActionList,
        Activity,
        ButtonItem,
        ChannelMacroAction,
        DelayAction,
        DeviceDelay,
        Device,
        EscientServerActivity,
        Extender,
        FirmKey,
        FunctionAction,
        GroupItem,
        HardKey,
        HomeActivity,
        ImageElement,
        IMergeServerActivity,
        IrFunction,
        JumpAction,
        LutronLightingActivity,
        Page,
        PanelItem,
        PowerSense,
        RelayAction,
        SerialFunction,
        SoundAction,
        SystemActivity,
        SystemItem,
        WindowsMediaCenterActivity,
        ScriptInclude,
        RotaryKey,
        MacroActivity,
        MacroCategory,
        Macro,
        MacroAction,
        Project,
        Solution,
        OverlayAction,
        KeyAliasAction,
	}

	/// <summary>
	/// Invalid is -1 and the sixteen ids Zero to F take 0 to 15, so each matches one hex digit,
	/// e.g. (int)ExtenderId.A is 10.
	/// </summary>
	public enum ExtenderId
	{
		Invalid = -1,
		Zero,
		One,
		Two,
		Three,
		Four,
		Five,
		Six,
		Seven,
		Eight,
		Nine,
		A,
		B,
		C,
		D,
		E,
		F
	}

	public enum ExtenderModel
	{
		Basic,
		Advanced
	}

	/// <summary>
	/// Stored as uint with each value equal to its point size, e.g. (uint)FontSize.Twelve is 12;
	/// None is 0 and MAXIMUM 255, and a cast such as (FontSize)13 compiles even though no member
	/// has that value.
	/// </summary>
	public enum FontSize : uint
	{
		None = 0,
		Eight = 8,
		Ten = 10,
		Twelve = 12,
		Fourteen = 14,
		Sixteen = 16,
		Eighteen = 18,
		Twenty = 20,
		TwentyTwo = 22,
		TwentyFour = 24,
		TwentyEight = 28,
		ThirtyTwo = 32,
		FourtyEight = 48,
		SeventyTwo = 72,
		MAXIMUM = 255
	}

	/// <summary>
	/// Unknown is 0, so a default value names neither IR nor serial.
	/// </summary>
	public enum FunctionType
	{
		Unknown = 0,
		IR,
		Serial
	}

	/// <summary>
	/// Gallery sections with display labels; None is 0, and ChannelIcons shows as "Channel Icons".
	/// </summary>
	public enum GalleryItemType
	{
		[StringValue("None")]
		None = 0,

		[StringValue("Activities")]
		Activities,

		[StringValue("Pages")]
		Pages,

		[StringValue("Buttons")]
		Buttons,

		[StringValue("Channel Icons")]
		ChannelIcons,

		[StringValue("Images")]
		Images,

		[StringValue("Backgrounds")]
		Backgrounds
	}

    /// <summary>
    /// FixedIP is 0, so a default value selects a fixed address rather than DHCP.
    /// </summary>
    public enum IPConfiguration
    {
        FixedIP,
        DHCP
    }

	/// <summary>
	/// Internal contract for one entry in an action list: it exposes its Action, raises KeyDown
	/// with Windows Forms key arguments, returns the controls to show from Edit, and offers Save
	/// with an issueCommand flag, Cancel and Clear.
	/// </summary>
	internal interface IActionListItem
	{
		Action Action
		{
			get;
		}

		event System.EventHandler<System.Windows.Forms.KeyEventArgs> KeyDown;

		System.Windows.Forms.Control[] Edit();

		void Save(bool issueCommand);

		void Cancel();

		void Clear();
	}

	/// <summary>
	/// Each Perform method has a matching Is...Allowed query; only the paste query takes a
	/// ClipboardContentType, so paste can be allowed or refused per kind of content.
	/// </summary>
	public interface IClipboard
	{
		bool IsCutAllowed();

		bool IsCopyAllowed();

		bool IsPasteAllowed(ClipboardContentType contentType);

		bool IsDeleteAllowed();

		void PerformCut();

		void PerformDelete();

		void PerformCopy();

		void PerformPaste();
	}

	/// <summary>
	/// Read-only description of a device: separate portrait and landscape widths and heights, an
	/// overall Dimension size, feature flags, a PageDisplayMode whose zero value is UnknownMode,
	/// and an icon bitmap.
	/// </summary>
	public interface IDeviceSpecs {
		int PortraitModeWidth {
			get;
		}

		int PortraitModeHeight {
			get;
		}

		int LandscapeModeWidth {
			get;
		}

		int LandscapModeHeight {
			get;
		}

		bool SupportsEthernet {
			get;
		}

		bool SupportsWLan {
			get;
		}

		bool SupportsProntoScript {
			get;
		}

		PageDisplayMode PageDisplayMode {
			get;
		}

		bool HasBattery {
			get;
		}

		bool HasCursorKeys {
			get;
		}

		bool HasHardButtons {
			get;
		}

		bool HasPickupSensor {
			get;
		}

		bool HasKeyBacklight {
			get;
		}

		System.Drawing.Size Dimension {
			get;
		}

		bool SupportsIrLearning {
			get;
		}

        bool SupportsSpecialActivities
        {
            get;
        }

        System.Drawing.Bitmap IconBitmap
        {
            get;
        }
	}

	/// <summary>
	/// Only DragCursor can be set; the operation and description are read-only, and SetKeyState
	/// takes no arguments.
	/// </summary>
	public interface IDragObject
	{
		/// <summary>
		/// Gets the drag operation.
		/// </summary>
		DragOperation DragOperation
		{
			get;
		}

		/// <summary>
		/// Gets or sets the drag cursor.
		/// </summary>
		System.Windows.Forms.Cursor DragCursor
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the drag description.
		/// </summary>
		string DragDescription
		{
			get;
		}

		/// <summary>
		/// Sets the key state.
		/// </summary>
		void SetKeyState();
	}

	/// <summary>
	/// Link side of a reference pair: T1 is the target type, passed to DropReference and
	/// ReplaceTarget, and T2 the argument type for attribute changes, while validity changes always
	/// arrive as ElementEventArgs.
	/// </summary>
	public interface ILink<T1, T2>
	{
		bool IsTargetExternal();

		/// <summary>
		/// Drops the reference to a target
		/// </summary>
		/// <param name="target"></param>
		void DropReference(T1 target);

		/// <summary>
		/// Replaces the target.
		/// </summary>
		/// <param name="original">The original.</param>
		/// <param name="replacement">The replacement.</param>
		void ReplaceTarget(T1 original, T1 replacement);

        void OnTargetValidityChange(ElementEventArgs args);

		void OnTargetAttributeChange(T2 args);
	}

	/// <summary>
	/// View operations for the page editor; Zoom is read-only here, and SetActivityLayout takes the
	/// ProntoType to lay out for.
	/// </summary>
	public interface IPageView
	{
        void CloseCurProject();

		bool IsActivityDisplayed(Activity activity);

		void SelectNextWidget();

		void SelectPropertiesPane();

        void SetActivityLayout(ProntoType prontoType);

        void SetStatusBarFields();

        ZoomMode Zoom { get; }

        void RaiseSelectionChangedEvent();
	}

	/// <summary>
	/// Container contract for children of type T: Remove, Delete and Undelete each have one-item
	/// and collection overloads; the one-item Add, Remove, Delete, Undelete, MoveUp and MoveDown
	/// return int, InsertChild, RemoveChildAt and DeleteChildAt return bool, and ContentsChanged
	/// carries ParentEventArgs&lt;T&gt;.
	/// </summary>
	internal interface IParent<T>
	{
		#region Events

		event System.EventHandler<ParentEventArgs<T>> ContentsChanged;

		#endregion Events

		#region Properties

		int Count
		{
			get;
		}

		System.Boolean IsEmpty
		{
			get;
		}

		#endregion Properties

		#region Methods

		int AddChild(T obj);

		//// Add a list of children to this object
		void AddChild(System.Collections.ObjectModel.Collection<T> objects);

		bool InsertChild(T obj, int index);

		int RemoveChild(T obj);

		//// Remove a list of children to this object
		void RemoveChild(System.Collections.ObjectModel.Collection<T> objects);

		bool RemoveChildAt(int index);

		int DeleteChild(T obj);

		//// Delete a list of children to this object
		void DeleteChild(System.Collections.ObjectModel.Collection<T> objects);

		bool DeleteChildAt(int index);

		int UndeleteChild(T obj);

		//// Undelete a list of children to this object
		void UndeleteChild(System.Collections.ObjectModel.Collection<T> objects);

		bool IsMoveUpPossible(T obj);

		bool IsMoveDownPossible(T obj);

		int MoveUp(T obj);

		int MoveDown(T obj);

		bool CanContain(T obj);

		bool Contains(T obj);

		int IndexOf(T obj);

		T Child(int index);

		void CopyTo(System.Collections.ObjectModel.Collection<T> objects);

		void CopyFrom(System.Collections.ObjectModel.Collection<T> objects);

		#endregion Methods
	}

	/// <summary>
	/// Target side of the pair: it uses the same T1 and T2 as ILink, so only links of matching
	/// types can be added, removed or dropped; GetLinks returns them as a Collection and LinkCount
	/// gives their number.
	/// </summary>
	public interface ITarget<T1, T2>
	{
		/// <summary>
		/// Adds the reference.
		/// </summary>
		/// <param name="link">The link.</param>
		void AddReference(ILink<T1, T2> link);

		/// <summary>
		/// Removes the reference.
		/// </summary>
		/// <param name="link">The link.</param>
		void RemoveReference(ILink<T1, T2> link);

		/// <summary>
		/// Drops the link.
		/// </summary>
		/// <param name="link">The link.</param>
		void DropLink(ILink<T1, T2> link);

		/// <summary>
		/// Drops all links.
		/// </summary>
		void DropAllLinks();

		/// <summary>
		/// Drops the external links.
		/// </summary>
		void DropExternalLinks();

		/// <summary>
		/// Gets the links.
		/// </summary>
		/// <returns>A list of links</returns>
		System.Collections.ObjectModel.Collection<ILink<T1, T2>> GetLinks();

		#region Properties

		/// <summary>
		/// To check wheather it is locally defined or not
		/// </summary>
		bool Valid
		{
			get;
		}

		/// <summary>
		/// Gets the link count.
		/// </summary>
		int LinkCount
		{
			get;
		}

		#endregion Properties
	}

	public enum InsertableItems
	{
		Button = 0,
		Panel,
		TextField,
		SystemItems
	}

	/// <summary>
	/// WhilePressed, valued 0, shows as "Default", and Duration, valued 1, as "Duration".
	/// </summary>
	public enum IrDurationType
	{
		[StringValue("Default")]
		WhilePressed = 0,

		[StringValue("Duration")]
		Duration
	}

	public enum IrFormat
	{
		Unknown = 0,
		Ecf,
		Hex,
		Sif,
		Protected
	}

	public enum ItemType
	{
		Unknown = 0,
		Button,
		Panel,
		SystemItem,
		Group,
		FirmKey
	}

	/// <summary>
	/// Activity is 0 and Page 1; the five other members take 2 to 6 in order, ending with Home.
	/// </summary>
	public enum JumpActionType
	{
		Activity = 0,
		Page,
		BrowseBackward,
		BrowseForward,
		PageUp,
		PageDown,
		Home
	}

	/// <summary>
	/// UseAnimationMode is 0 and None 1, then numbering jumps to 12, so 2 to 11 have no member; the
	/// XmlEnum attribute makes XmlSerializer write None as "None".
	/// </summary>
	public enum JumpTransitionMode
	{
		UseAnimationMode,

		[System.Xml.Serialization.XmlEnum(Name = "None")]
		None,

		SlideToCenterFromLeftAndRightEdges = 12
	}

    /// <summary>
    /// Stored in a byte; OnlyPerformActionList is 0 and so the default, PerformFakePress is 1.
    /// </summary>
    public enum KeyAliasBehaviourType : byte
    {
        OnlyPerformActionList,
        PerformFakePress
    }

    /// <summary>
    /// Each XmlEnum name equals its member name, so XmlSerializer writes Jump, Show, Toggle or
    /// Hide.
    /// </summary>
    public enum OverlayDisplayMode
    {
        [System.Xml.Serialization.XmlEnum(Name = "Jump")]
        Jump,

        [System.Xml.Serialization.XmlEnum(Name = "Show")]
        Show,

        [System.Xml.Serialization.XmlEnum(Name = "Toggle")]
        Toggle,

        [System.Xml.Serialization.XmlEnum(Name = "Hide")]
        Hide
    }

    /// <summary>
    /// TurnDisplayOnOnly is 0 and thus the default; IgnoreKey is 3.
    /// </summary>
    public enum KeyBehaviour
	{
		TurnDisplayOnOnly = 0,
		SendIROnly,
		TurnDisplayOnAndSendIR,
		IgnoreKey
	}

	/// <summary>
	/// Values are explicit and not contiguous: 18, 21 and 26 to 29 are unused, and the rotary keys
	/// appear twice, as 36 and 37 and as 998 and 999. Some members have no StringValue, and
	/// RotaryCW and RotaryCW_BIN share the label "Rotary CW" (likewise the two CCW members), so a
	/// label alone cannot pick one of them.
	/// </summary>
	public enum KeyId
	{
		Invalid = 0,

		[StringValue("Backlight")]
		Backlight = 1,

		[StringValue("Page Up")]
		PageUp = 2,

		[StringValue("Page Down")]
		PageDown = 3,

		[StringValue("FirmKey 1")]
		Firm1 = 4,

		[StringValue("FirmKey 2")]
		Firm2 = 5,

		[StringValue("FirmKey 3")]
		Firm3 = 6,

		[StringValue("FirmKey 4")]
		Firm4 = 7,

		[StringValue("Volume Up")]
		VolumeUp = 8,

		[StringValue("Volume Down")]
		VolumeDown = 9,

		[StringValue("Channel Up")]
		ChannelUp = 10,

		[StringValue("Channel Down")]
		ChannelDown = 11,

		[StringValue("Cursor Up")]
		CursorUp = 12,

		[StringValue("Cursor Down")]
		CursorDown = 13,

		[StringValue("Cursor Left")]
		CursorLeft = 14,

		[StringValue("Cursor Right")]
		CursorRight = 15,

		[StringValue("OK")]
		CursorOk = 16,

		[StringValue("Mute")]
		Mute = 17,

		RC95Exit = 19,

		RC95Navigate = 20,

		Navigate = 22,

		SmartSurf_RC54Home = 23,

		Ok = 24,

		[StringValue("Home")]
		Home_RC54Exit = 25,

		Firm5 = 30,

		[StringValue("Menu")]
		Menu = 31,

		[StringValue("Guide")]
		Guide = 32,

		[StringValue("Power")]
		Power = 33,

		[StringValue("Info")]
		Info = 34,

		[StringValue("Back")]
		Return = 35,

		[StringValue("Rotary CCW")]
		RotaryCCW_BIN = 36,

		[StringValue("Rotary CW")]
		RotaryCW_BIN = 37,

		[StringValue("Rotary CW")]
		RotaryCW = 998,

		[StringValue("Rotary CCW")]
		RotaryCCW = 999
	}

	/// <summary>
	/// Values 1, 4 and 8 are distinct bits, so they combine with OR, e.g. AltKey | ControlKey is 9;
	/// with no Flags attribute, ToString on 9 prints the number rather than both names.
	/// </summary>
	public enum KeyState
	{
		AltKey = 1,
		ShiftKey = 4,
		ControlKey = 8
	}

	public enum KeyType
	{
		HardKey = 0,
		FirmKey,
		RotaryKey
	}

	/// <summary>
	/// Flags stored in a short; states combine with OR, so UnexistingFile | InvalidFilename is 6,
	/// and Unknown, 0, means no flag is set.
	/// </summary>
	[System.Flags]
	public enum LibraryStateFlags : short
	{
		Unknown = 0,
		Valid = 1,
		UnexistingFile = 2,			// it does not exists in the project folder
		InvalidFilename = 4,		// its filename does not meet predefined standard(Example: .lib|.fnt|.wav|.snd extensions)
		InvalidContent = 8			// Error while parsing library file (syntax errors)
	}

	/// <summary>
	/// Script shows as "Libraries", Audio as "Sounds" and Font as "Fonts".
	/// </summary>
	public enum LibraryType
	{
		[StringValue("Libraries")]
		Script = 0,

		[StringValue("Sounds")]
		Audio,

		[StringValue("Fonts")]
		Font
	}

	public enum MacroCategoryType
	{
        Normal = 0,
        Global,
	}

	/// <summary>
	/// Bit values 0x0001, 0x0002 and 0x0010 do not overlap, so they can be ORed, though the enum
	/// has no Flags attribute.
	/// </summary>
	public enum MouseButtonState
	{
		LeftMouseButton = 0x0001,
		RightMouseButton = 0x0002,
		MiddleMouseButton = 0x0010
	}

	/// <summary>
	/// BrandName to IsDelete take 0 to 10 in order and DummyColumn is set apart at 100; each member
	/// carries its header text as StringValue.
	/// </summary>
	public enum MyDbColumnHeaders
	{
        [StringValue("Brand Name")]
        BrandName = 0,
        [StringValue("Component Type")]
        TypeName,
        [StringValue("Model Name")]
        ModelName,
        [StringValue("Control Type")]
        ControlType,
        [StringValue("In Project")]
        InProject,
        [StringValue("Out Of Sync")]
        OutOfSync,
        [StringValue("SetOfCodesID")]
        SetOfCodesID,
        [StringValue("Updated")]
        Updated,
        [StringValue("BrandID")]
        BrandID,
        [StringValue("TypeID")]
        TypeID,
        [StringValue("IsDelete")]
        IsDelete,
        [StringValue("DummyColumn")]
        DummyColumn = 100
	}

	/// <summary>
	/// Thirteen properties numbered from IsModel 0 to Comments 12 in declaration order.
	/// </summary>
	public enum MyDbComponentProperties
	{
        IsModel = 0,
        GenericDelay,
        SpecificDelay,
        StartBits,
        StopBits,
        Parity,
        BaudRate,
        Author,
        CodeDate,
        Approved,
        Version,
        IsDelete,
        Comments
	}

	/// <summary>
	/// Sixteen fields numbered from CodeLinkID 0 to AKACodeName 15 in declaration order.
	/// </summary>
	public enum MyDbFunctionHeaders
	{
        CodeLinkID = 0,
        SetOfCodesID,
        CodeID,
        UniversalNameID,
        FunctionName,
        Duration,
        Ratings,
        RepeatFlag,
        Source,
        IRCode,
        SerialCode,
        EthernetCode,
        IsRCSCode,
        SerialCodeType,
        AKACodeNameID,
        AKACodeName
	}

	public enum NetworkAddressType
	{
		IpAddress = 0,
		HostName
	}

	public enum NetworkOption
	{
		NoNetwork = 0,
		Wireless,
		Ethernet
	}

	/// <summary>
	/// UnknownMode is 0 with label "Unknown", LandscapeMode 1 and PortraitMode 2.
	/// </summary>
	public enum PageDisplayMode {
		[StringValue("Unknown")]
		UnknownMode = 0,

		[StringValue("Landscape")]
		LandscapeMode,

		[StringValue("Portrait")]
		PortraitMode
	}

    /// <summary>
    /// Values differ from ActivityType: here EscientServer is 3 and LutronLighting 4, the reverse
    /// of ActivityType, and Macro is 7 here but 8 there, so a numeric cast between the two enums
    /// pairs the wrong kinds.
    /// </summary>
    public enum PageType
    {
        Normal = 0,
        System,
        Home,
		EscientServer,
		LutronLighting,
        IMergeServer,
        WindowsMediaCenter,
        Macro,
        Overlay
    }

	/// <summary>
	/// NoChange is 0, followed by Added, Removed, Deleted and Restored at 1 to 4.
	/// </summary>
	public enum ParentStateChange
	{
		NoChange = 0,
		Added,
		Removed,
		Deleted,
		Restored
	}

	/// <summary>
	/// IR 0 to Ethernet 4, the same five port kinds the ExtenderPortCount constants count.
	/// </summary>
	public enum PortType
	{
        IR = 0,
        Serial,
        Relay,
        PowerSense,
        Ethernet
	}

	/// <summary>
	/// Idle comes last at 8, so a default ProjectOperation value is LoadProject, not Idle.
	/// </summary>
	public enum ProjectOperation
	{
        LoadProject = 0,
        SaveProject,
        DownloadProject,
        PackAndGoProject,
        LaunchSimulator,
        MergeProject,
        SynchronizingProject,
        FastLearn,
        Idle
	}

	public enum ProjectSubOperation
	{
        LoadXml = 0,
        SaveXml,
        Zip,
        UnZip,
		GenerateBinary,
        DownloadBinary,
        GeneratePackAndGo
    }

	/// <summary>
	/// Unknown comes last at 2, so a default value is Project, not Unknown.
	/// </summary>
	public enum ProntoFileType
	{
        Project = 0,
        Solution,
        Unknown
	}
}
