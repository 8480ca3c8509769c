/*
 * Models the configuration objects (buttons, panels, status fields, relay, serial, sound and
 * special actions, the root with its settings, scripts and strings) that a Visitor walks to
 * produce the binary configuration. Each Accept first passes the visitor into the objects it
 * refers to, looking them up by id in the writer's ConfigData and skipping ids below zero, and
 * only then calls the visitor's own Visit method for itself, so referenced objects are always
 * visited before the object that uses them. Every failure during a visit is rethrown as a
 * ConfigBinaryWriterException carrying the inner message and a trace of the object. The action
 * Clone methods build copies flagged IsCloned with a fixed CFtype code. Text is kept as UTF-8
 * bytes inside CFstring objects.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Zentevik.Pronto.Editor.BinaryTranslate
{
	/// <summary>
	/// Represents all objects to generate a binary configuration in the right format.
	/// </summary>
	public partial class ConfigBinaryWriter
	{
        public partial class ConfigData
        {

            public partial class RealButton : RealItem
            {
                /// <summary>
                /// Creates an instance of RealButton
                /// </summary>
                /// <param name="configdata">ConfigData</param>
                public RealButton(ConfigData configdata) : base(configdata)
                {
                    // Both bitmap ids and both script ids start at -1, which Accept reads as
                    // "none", because each lookup below is done only for ids of zero or more.
                    this.bitmapNormalId = this.bitmapPressedId = -1;
                    ProntoScriptId = ProntoScriptNameId = -1;
                }
                public override int BitmapNormalId
                {
                    get { return bitmapNormalId; }
                    set { bitmapNormalId = value; }
                }
                public override int BitmapPressedId
                {
                    get { return bitmapPressedId; }
                    set { this.bitmapPressedId = value; }
                }
                /// <summary>
                /// Performs the accept operation
                /// </summary>
                /// <param name="visitor">visitor of type Visitor</param>
                public override void Accept(Visitor visitor)
                {
                    // The visit order is label, normal bitmap, pressed bitmap, action list, font,
                    // script name label, script, and finally the button itself; changing this
                    // order changes the order in which the visitor receives the objects.
                    try
                    {
                        if (this.LabelId >= 0)
                        {
                            // Ids are resolved through visitor.Writer.configData, so a lookup that
                            // fails there throws and ends up in the catch below.
                            visitor.Writer.configData.GetLabel(this.LabelId).Accept(visitor);
                        }
                        if (bitmapNormalId >= 0)
                        {
                            visitor.Writer.configData.GetBitmap(this.bitmapNormalId).Accept(visitor);
                        }
                        if (bitmapPressedId >= 0)
                        {
                            visitor.Writer.configData.GetBitmap(this.bitmapPressedId).Accept(visitor);
                        }
                        if (this.actionList != null)
                        {
                            actionList.Accept(visitor);
                        }
                        if (this.GetFontObject() != null)
                        {
                            this.GetFontObject().Accept(visitor);
                        }
                        if (this.ProntoScriptNameId >= 0)
                        {
                            visitor.Writer.configData.GetLabel(this.ProntoScriptNameId).Accept(visitor);
                        }

                        if (this.ProntoScriptId >= 0)
                        {
                            visitor.Writer.configData.GetScriptObject(this.ProntoScriptId).Accept(visitor);
                        }
                        visitor.VisitRealButton(this);

                    }
                    catch (Exception e)
                    {
                        // Only the message text of the caught exception is carried over; since
                        // every nested Accept wraps in the same way, a failure deep in the tree
                        // comes back with one extra "Exception in" line for each level it passes
                        // through.
                        throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                    }
                }
            }

            /// <summary>
            /// A panel refers to a single background bitmap, a label, a font and a script name
            /// label; unlike a button it has no pressed bitmap, action list or script.
            /// </summary>
            public class RealPanel : RealItem
            {
                private int bitmapId;
                private bool isTransparent;
                /// <summary>
                /// Holds the label id of the script name; -1, set in the constructor, means no such
                /// label is visited.
                /// </summary>
                public int ProntoScriptNameId;
                public RealPanel(ConfigData configData)
                    : base(configData)
                {
                    this.isTransparent = false;
                    this.bitmapId = ProntoScriptNameId = -1;
                }
                public override int BitmapId
                {
                    get { return bitmapId; }
                    set { this.bitmapId = value; }
                }
                public override bool IsTransparent
                {
                    get
                    {
                        return isTransparent;
                    }
                    set { isTransparent = value; }
                }
                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        // The panel's order is bitmap, label, font, script name label, then the
                        // panel; note that the bitmap comes before the label here, the reverse of
                        // RealButton.
                        if (this.bitmapId >= 0)
                        {
                            visitor.Writer.configData.GetBitmap(this.bitmapId).Accept(visitor);
                        }
                        if (this.LabelId >= 0)
                        {
                            visitor.Writer.configData.GetLabel(this.LabelId).Accept(visitor);
                        }
                        if (this.GetFontObject() != null)
                        {
                            this.GetFontObject().Accept(visitor);
                        }
                        if (this.ProntoScriptNameId >= 0)
                        {
                            visitor.Writer.configData.GetLabel(this.ProntoScriptNameId).Accept(visitor);
                        }
                        visitor.VisitRealPanel(this);
                    }
                    catch (Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                    }

                }
            }
            /// <summary>
            /// A relay action points at an extender and a port number and carries an open, close or
            /// toggle command.
            /// </summary>
            public class ConfigRelayAction : Action
            {
                /// <summary>
                /// The values are 0, 1 and 2 in declaration order: open, close, toggle.
                /// </summary>
                public enum enumRelayCommandType
                {
                    RELAY_CMD_OPEN = 0,
                    RELAY_CMD_CLOSE,
                    RELAY_CMD_TOGGLE
                }
                /// <summary>
                /// Both ids start at -1; while extenderId is negative Accept does not visit any
                /// extender.
                /// </summary>
                private int extenderId;
                private int portNumberId;
                public enumRelayCommandType RelayCmdType;


                public ConfigRelayAction(ConfigData configData)
                    : base(configData)
                {
                    this.extenderId = -1;
                    this.portNumberId = -1;
                }
                public override int ExtenderId
                {
                    get { return extenderId; }
                    set
                    {
                        // Every assignment, whatever its value, calls GetExtender and sets InUse
                        // on the extender it returns before the id is stored; the out flag
                        // wasAdded is not read afterwards.
                        bool alreadyExisted = false;
                        bool wasAdded;

                        ConfigExtender extender = configData.GetExtender(value, alreadyExisted, out wasAdded);
                        extender.InUse = true;

                        extenderId = value;
                    }
                }
                public override int PortNumberId
                {
                    get { return this.portNumberId; }
                    set { this.portNumberId = value; }
                }
                /// <summary>
                /// The copy gets CFtype 355 and IsCloned, and takes port, extender and command type
                /// from this action.
                /// </summary>
                public override Action Clone()
                {
                    try
                    {
                        // The object initializer writes the private extenderId field directly, so
                        // the ExtenderId setter, and with it the InUse marking, does not run for
                        // the copy.
                        return new ConfigRelayAction(this.configData)
                        {
                            CFtype = 355,
                            portNumberId = this.portNumberId,
                            extenderId = this.extenderId,
                            RelayCmdType = this.RelayCmdType,
                            IsCloned = true
                        };

                    }
                    catch (Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                    }

                }
                public enum CF_IOStateValues
                {
                    IO_STATE_LOW = 0,
                    IO_STATE_HIGH = 1,

                }
                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        // The ExtenderId getter is used here, so the extender is visited before
                        // the relay action whenever an id of zero or more is set.
                        if (this.ExtenderId >= 0)
                        {
                            visitor.Writer.configData.GetExtender(this.ExtenderId).Accept(visitor);
                        }
                        visitor.VisitRelayAction(this);
                    }
                    catch (Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                    }
                }
            }

            /// <summary>
            /// The root of the object tree: it owns the settings, the home, system and device
            /// modules and the optional OEM and product id strings, and its Accept drives the whole
            /// traversal.
            /// </summary>
            public class ConfigRoot : CFobject
            {

                public string XMLversion;

                public Settings CFsettings;

                public Module CFhomeModule;
                public Module CFsystemModule;
                public Module CFdeviceModule;
                private CFstring cfOemId;
                private CFstring cfProductId;

                /// <summary>
                /// Starts at -1 and is not changed anywhere in this class.
                /// </summary>
                public int RootType;
                /// <summary>
                /// The constructor sets the format version to 3.0 by default; callers may overwrite
                /// both bytes.
                /// </summary>
                public byte VersionMajor;
                public byte VersionMinor;
                public ConfigRoot(ConfigData configData)
                    : base(configData)
                {
                    this.RootType = -1;
                    this.VersionMajor = (byte)3;
                    this.VersionMinor = (byte)0;
                    // Settings is always created here, so CFsettings is non-null unless someone
                    // assigns null to the public field, a case Accept still checks for.
                    this.CFsettings = new Settings(configData);

                }
                /// <summary>
                /// Write-only: a null or empty value leaves any earlier CFstring in place instead
                /// of clearing it, while a non-empty value replaces it with a new string of CFtype
                /// 100 holding the UTF-8 bytes of the value.
                /// </summary>
                public String OemId
                {
                    set
                    {
                        if (value != null && value.Length != 0)
                        {
                            this.cfOemId = new CFstring(this.configData);
                            this.cfOemId.CFtype = 100;
                            this.cfOemId.SetLabel(value);
                        }
                    }
                }
                /// <summary>
                /// Works like OemId: null or empty is ignored, and any other value builds a fresh
                /// CFstring of CFtype 100.
                /// </summary>
                public string ProductId
                {
                    set
                    {
                        if (value != null && value.Length != 0)
                        {
                            this.cfProductId = new CFstring(this.configData);
                            this.cfProductId.CFtype = 100;
                            this.cfProductId.SetLabel(value);
                        }
                    }
                }
                /// <summary>
                /// Stays null until a non-empty OemId has been assigned; Accept visits the string
                /// only when it is non-null.
                /// </summary>
                public CFstring CFoemId
                {
                    get { return cfOemId; }
                }

                public CFstring CFproductId
                {
                    get { return cfProductId; }
                }

                /// <summary>
                /// Device-wide settings written as an object of CFtype 102, including display,
                /// keys, sound, time, Wi-Fi and Ethernet options.
                /// </summary>
                public class Settings : CFobject
                {
                    public bool DayLightSaving;
                    public AnimationMode Animationmode;
                    public ControlPanelLanguage Language;
                    public KeyBehaviour CursorKeyBehaviour;
                    public KeyBehaviour FirmKeyBehaviour;

                    /// <summary>
                    /// Each adjustable volume or brightness value is a private field paired with a
                    /// public Adjusted flag; the property setter raises the flag on every
                    /// assignment, even of an unchanged value, and nothing here lowers it again.
                    /// </summary>
                    private ControlPanelVolume generalVolume;
                    public bool GeneralVolumeAdjusted = false;

                    private ControlPanelBrightness keyBackLightBrightness;
                    public bool KeyBackLightBrightnessAdjusted = false;
                    public uint KeyBackLightTimeOut;

                    private ControlPanelVolume keyVolume;
                    public bool KeyVolumeAdjusted = false;

                    private ControlPanelBrightness lcdBackLightBrightness;

                    public ControlPanelVolume GeneralVolume
                    {
                        get { return generalVolume; }
                        set { generalVolume = value; GeneralVolumeAdjusted = true; }
                    }

                    public ControlPanelBrightness KeyBackLightBrightness
                    {
                        get { return keyBackLightBrightness; }
                        set { keyBackLightBrightness = value; KeyBackLightBrightnessAdjusted = true; }
                    }

                    public ControlPanelVolume KeyVolume
                    {
                        get { return keyVolume; }
                        set { keyVolume = value; KeyVolumeAdjusted = true; }
                    }

                    public ControlPanelBrightness LCDBackLightBrightness
                    {
                        get { return lcdBackLightBrightness; }
                        set { lcdBackLightBrightness = value; LCDBackLightBrightnessAdjusted = true; }
                    }

                    /// <summary>
                    /// Although declared below its property, this flag is initialised to false like
                    /// the others, because field initializers run before the constructor body
                    /// regardless of where they appear.
                    /// </summary>
                    public bool LCDBackLightBrightnessAdjusted = false;
                    public uint LCDTimeOut;
                    private CFstring cfProjectName;
                    public bool PickUpSensor;
                    public ControlPanelTimeFormat TimeFormat;
                    public ControlPanelTimeZone TimeZone;
                    public CF_Position BottomPosition;
                    public CF_Position TopPosition;
                    //Wifi settings
                    public uint Channel;
                    public WifiMode WiFiModes;
                    public String SSID;
                    public String PassKey;
                    public String PassPhrase;
                    public WifiEncryption EncryptionMode;
                    public IPConfiguration WiFiIPConfigurationType;
                    public String FixedIP;
                    public String GateWay;
                    public String FixedIPDNS;
                    public String NetMask;
                    public uint WiFiTimeOut;
                    public CFethernetSettings ethernetSettings;
                    public CFwifiTuning wifiTuning;

                    /// <summary>
                    /// Set to 0 by the constructor; the byte is stored as given with no range
                    /// check.
                    /// </summary>
                    public byte DimBehaviour;
                    /// <summary>
                    /// Defaults: daylight saving and pickup sensor on, cursor and firm keys set to
                    /// turn the display on and send IR, no animation, English, no time shown, Wi-Fi
                    /// ad hoc with DHCP and encryption off; the Ethernet and Wi-Fi tuning objects
                    /// are created here because Accept visits them without a null check.
                    /// </summary>
                    public Settings(ConfigData configData)
                        : base(configData)
                    {
                        this.CFtype = 102;
                        this.DayLightSaving = true;
                        this.PickUpSensor = true;
                        this.FirmKeyBehaviour = KeyBehaviour.TurnDisplayOnAndSendIR;
                        this.CursorKeyBehaviour = KeyBehaviour.TurnDisplayOnAndSendIR;
                        this.EncryptionMode = WifiEncryption.Off;
                        this.Animationmode = AnimationMode.None;
                        this.Language = ControlPanelLanguage.English;
                        this.WiFiModes = WifiMode.Adhoc;
                        this.TimeFormat = ControlPanelTimeFormat.NoTime;
                        this.WiFiIPConfigurationType = IPConfiguration.DHCP;
                        this.ethernetSettings = new CFethernetSettings(configData);
                        this.wifiTuning = new CFwifiTuning(configData);
                        this.DimBehaviour = 0;
                    }
                    /// <summary>
                    /// The getter returns null both when no name was ever set and when the stored
                    /// label is empty; the setter ignores null or empty values and otherwise stores
                    /// the name after ResolveExtendedCharacters has turned its hex escapes into
                    /// characters.
                    /// </summary>
                    public string ProjectName
                    {
                        get
                        {
                            string str = null;
                            if (this.cfProjectName != null && this.cfProjectName.GetLabel().Length != 0)
                            {
                                str = cfProjectName.GetLabel();

                            }
                            return str;
                        }
                        set
                        {
                            if (value != null && value.Length != 0)
                            {
                                this.cfProjectName = new CFstring(this.configData);
                                this.cfProjectName.CFtype = 100;
                                this.cfProjectName.SetLabel(ResolveExtendedCharacters(value));
                            }
                        }
                    }
                    public CFstring CFprojectName
                    {
                        get { return cfProjectName; }
                    }
                    /// <summary>
                    /// Visits the project name string if present, then the Ethernet settings, then
                    /// the Wi-Fi tuning, and last the settings object itself.
                    /// </summary>
                    public override void Accept(Visitor visitor)
                    {
                        try
                        {
                            if (cfProjectName != null)
                            {
                                this.cfProjectName.Accept(visitor);
                            }
                            this.ethernetSettings.Accept(visitor);
                            this.wifiTuning.Accept(visitor);
                            visitor.VisitSettings(this);
                        }
                        catch (Exception e)
                        {
                            throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                        }

                    }
                    #region Support functions
                    /// <summary>
                    /// Resolves extended characters of the passed string
                    /// </summary>
                    /// <param name="str">String</param>
                    /// <returns>String</returns>
                    public static string ResolveExtendedCharacters(string str)
                    {
                        try
                        {
                            char[] charArray = str.ToCharArray();
                            StringBuilder stringBuilder = new StringBuilder();
                            for (int i = 0; i < charArray.Length; i++)
                            {
                                // The check only guarantees that the 'x' exists; the two digits at
                                // i + 2 and i + 3 are read without a bounds check.
                                if (charArray[i] == '\\' && (i < charArray.Length - 1) && charArray[i + 1] == 'x')
                                {
                                    StringBuilder extChar = new StringBuilder();
                                    extChar.Append(charArray[i + 2]);
                                    extChar.Append(charArray[i + 3]);
                                    string temp = extChar.ToString();
                                    // With two hex digits the value lies between 0 and 255, so
                                    // each escape yields exactly one character in that range.
                                    int charVal = Convert.ToInt32(temp, 16);
                                    stringBuilder.Append((char)charVal);
                                    // Adding 3 here plus the loop's own i++ steps over all four
                                    // characters of the escape.
                                    i += 3;
                                }
                                else
                                {
                                    stringBuilder.Append(charArray[i]);
                                }
                            }
                            return stringBuilder.ToString();
                        }
                        catch (Exception e)
                        {
                            // The message carries the input string so the offending escape can be
                            // found.
                            throw new ConfigBinaryWriterException("{0}\nException in ResolveExtendedCharacters('{1}')", e.Message, str);
                        }
                    }
                    public enum CF_DateFormat
                    {
                        DATEFORMAT_DDMMYYYY = 0
                    }
                    public enum CF_ActivationRules
                    {
                        ACTIVATIONRULE_TURNDISPLAYONONLY = 0,
                        ACTIVATIONRULE_SENDIRONLY,
                        ACTIVATIONRULE_TURNDISPLAYONANDSENDIR,
                        ACTIVATIONRULE_IGNOREKEY
                    }
                    public enum CF_WIFIKeyTypes
                    {
                        WIFI_KEY_NONE = 0,	/* no encryption */
                        WIFI_KEY_HEX,		/* encryption by hex key */
                        WIFI_KEY_PASSPHRASE	/* encryption by passphrase */
                    };
                    #endregion
                }

                /// <summary>
                /// Walks the chain of modules that starts at CFdeviceModule, following each
                /// NextModuleId until one is negative, and appends every module to the caller's
                /// list without clearing it first. If CFdeviceModule is null nothing is added. The
                /// walk relies on the chain ending in a negative NextModuleId.
                /// </summary>
                public void GetActivityList(List<Module> activityList)
                {
                    try
                    {
                        Module m = CFdeviceModule;
                        while (m != null)
                        {
                            activityList.Add(m);
                            if (m.NextModuleId >= 0)
                            {
                                m = configData.GetModule(m.NextModuleId);
                            }
                            else
                            {
                                m = null;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}()", e.Message, DebugSupport.Trace.Function(this));
                    }
                }
                /// <summary>
                /// Visit order: settings, used extenders, devices, font files, script libraries,
                /// then the home, device and system modules, the OEM and product id strings, and
                /// last the root itself. The helper methods fill fresh lists passed by ref, so each
                /// run starts from empty lists.
                /// </summary>
                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        if (CFsettings != null)
                        {
                            this.CFsettings.Accept(visitor);
                        }

                        List<ConfigExtender> extenderList = new List<ConfigExtender>();
                        this.configData.GetUsedExtenders(ref extenderList);
                        foreach (ConfigExtender item in extenderList)
                        {
                            item.Accept(visitor);
                        }

                        foreach (ConfigDevice item in configData.devices.Values)
                        {
                            item.Accept(visitor);
                        }

                        List<FontFileElement> fontList = new List<FontFileElement>();
                        configData.GetAllFontElements(ref fontList);
                        foreach (FontFileElement item in fontList)
                        {
                            item.Accept(visitor);
                        }

                        List<ScriptFileElement> scriptFileList = new List<ScriptFileElement>();
                        configData.GetAllScriptLibraries(ref scriptFileList);
                        foreach (ScriptFileElement item in scriptFileList)
                        {
                            item.Accept(visitor);
                        }
                        if (CFhomeModule != null)
                        {
                            CFhomeModule.Accept(visitor);
                        }
                        // The device module is visited between the home and system modules, not in
                        // the order the fields are declared.
                        if (CFdeviceModule != null)
                        {
                            CFdeviceModule.Accept(visitor);
                        }
                        if (CFsystemModule != null)
                        {
                            CFsystemModule.Accept(visitor);
                        }



                        if (CFoemId != null)
                        {
                            CFoemId.Accept(visitor);
                        }
                        if (CFproductId != null)
                        {
                            CFproductId.Accept(visitor);
                        }


                        // The root is handed to the visitor last, after every object it refers to.
                        visitor.VisitUserRoot(this);
                    }
                    catch (Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}()", e.Message, DebugSupport.Trace.Function(this));
                    }
                }

            }

            /// <summary>
            /// Holds a script as UTF-8 bytes and exposes it either as text or as the raw byte
            /// array.
            /// </summary>
            public class ConfigScriptObject : CFobject
            {
                private byte[] scriptBytes;

                public ConfigScriptObject(ConfigData configData)
                    : base(configData)
                {
                }
                /// <summary>
                /// Decodes the stored bytes as UTF-8; before any assignment scriptBytes is null and
                /// GetString throws.
                /// </summary>
                public string ScriptText
                {
                    get
                    {
                        UTF8Encoding enc = new UTF8Encoding();
                        return enc.GetString(scriptBytes);
                    }
                    // Encodes the text to UTF-8 and always replaces the stored bytes, so a text
                    // with a non-ASCII character yields more bytes than characters.
                    set
                    {
                        char[] tempChar = new char[value.Length];
                        tempChar = value.ToCharArray();
                        UTF8Encoding encoding = new UTF8Encoding();
                        this.scriptBytes = encoding.GetBytes(tempChar);
                    }
                }

                public byte[] Script
                {
                    get
                    {

                        return scriptBytes;
                    }
                    // This setter only takes effect while no bytes are stored: it copies the given
                    // array into a new one, so later edits to the caller's array do not reach the
                    // script, and once bytes exist from either property further assignments here
                    // are ignored.
                    set // should be same as text
                    {
                        // make sure we don't miss to initialize it
                        if (scriptBytes == null)
                        {
                            scriptBytes = new byte[value.Length];
                            value.CopyTo(scriptBytes, 0);
                        }
                    }

                }
                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        // A script refers to nothing else, so only the script itself is visited.
                        visitor.VisitScript(this);
                    }
                    catch (Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                    }
                }
            }
            /// <summary>
            /// A serial action holds port settings, timing values, a name label and the command
            /// bytes to send, built from a string in ASCII-with-escapes or hex form.
            /// </summary>
            public class ConfigSerialAction : Action
            {
                public enum enumSerialCommandStringType
                {
                    COMMAND_ASCII,
                    COMMAND_HEX
                }

                public bool alreadySized = false;
                public bool alreadyStored = false;
                public int NameId;
                private int extenderId;
                private int portNumberId;
                public CF_SerialDatabits DataBits;
                public CF_SerialStopbits StopBits;
                public CF_SerialSpeed Speed;
                public CF_SerialParity Parity;
                public CF_SerialStatementTypes CommandType;
                public bool WhilePressed;
                public int RepeatDelay;
                public enumSerialCommandStringType CmdStringType;

                public int CommandLen;
                public int CommandExpiryTime;

                public int CommandTimeOut;

                /// <summary>
                /// Filled only by the SerialCommandString setter and trimmed to exactly the bytes
                /// produced.
                /// </summary>
                private byte[] serialCommand;

                public int DeviceId;
                public int SerialFunctionId;


                /// <summary>
                /// Defaults are 8 data bits, 1 stop bit, 57600 bps, no parity, a send statement and
                /// ASCII command strings; the name and extender ids start at -1, meaning none.
                /// </summary>
                public ConfigSerialAction(ConfigData configData)
                    : base(configData)
                {
                    this.configData = configData;
                    this.NameId = this.extenderId = -1;
                    this.portNumberId = -1;
                    this.DataBits = CF_SerialDatabits.SERIAL_DATABITS_8;
                    this.StopBits = CF_SerialStopbits.SERIAL_STOPBITS_1;
                    this.Speed = CF_SerialSpeed.SERIAL_SPEED_57600BPS;
                    this.Parity = CF_SerialParity.SERIAL_PARITY_NONE;
                    this.CommandType = CF_SerialStatementTypes.SERIAL_SEND;
                    this.CmdStringType = enumSerialCommandStringType.COMMAND_ASCII;

                }
                public override int ExtenderId
                {
                    get { return extenderId; }
                    set
                    {

                        // Unlike the relay action, a negative value is ignored altogether, so the
                        // previous id stays and no extender is looked up or marked.
                        if (value >= 0)
                        {
                            bool alreadyExisted = false;
                            bool wasAdded;

                            ConfigExtender extender = configData.GetExtender(value, alreadyExisted, out wasAdded);
                            extender.InUse = true;

                            extenderId = value;
                        }

                    }
                }
                public override int PortNumberId
                {
                    get
                    {
                        return this.portNumberId;
                    }
                    set
                    {
                        portNumberId = value;
                    }
                }

                /// <summary>
                /// Builds a copy with CFtype 354 and IsCloned, giving it a new name label with the
                /// same text so the copy does not share the original's label. The command byte
                /// array is shared by reference; since the string setter always makes a new array,
                /// setting a new command on one action does not change the other. DeviceId,
                /// SerialFunctionId and CommandLen keep the constructor defaults in the copy.
                /// </summary>
                public override Action Clone()
                {
                    try
                    {
                        ConfigSerialAction newAction = new ConfigSerialAction(configData);


                        newAction.CFtype = 354;
                        newAction.WhilePressed = WhilePressed;
                        newAction.RepeatDelay = RepeatDelay;
                        newAction.extenderId = this.extenderId;
                        newAction.serialCommand = this.serialCommand;
                        newAction.CmdStringType = CmdStringType;
                        // Takes a fresh label id, then creates that label (the true argument) and
                        // copies the text of this action's name into it.
                        newAction.NameId = configData.GetNewLabelId();
                        bool wasAdded;
                        configData.GetLabel(newAction.NameId, true, out wasAdded).SetLabel(configData.GetLabel(this.NameId).GetLabel());
                        newAction.portNumberId = this.portNumberId;
                        newAction.DataBits = this.DataBits;
                        newAction.StopBits = this.StopBits;
                        newAction.Speed = this.Speed;
                        newAction.Parity = this.Parity;
                        newAction.CommandTimeOut = this.CommandTimeOut;
                        newAction.CommandExpiryTime = this.CommandExpiryTime;
                        newAction.CommandType = this.CommandType;
                        newAction.IsCloned = true;
                        return newAction;
                    }
                    catch (Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                    }

                }
                /// <summary>
                /// The getter maps each byte to the char with the same code, so it neither decodes
                /// UTF-8 nor restores escapes or hex form: a hex command "41 42" reads back as
                /// "AB".
                /// </summary>
                public string SerialCommandString
                {
                    get
                    {
                        StringBuilder str = new StringBuilder();
                        for (int i = 0; i < serialCommand.Length; i++)
                        {
                            str.Append((char)serialCommand[i]);
                        }
                        return str.ToString();
                    }
                    // How the value is parsed depends on CmdStringType, so that field must be set
                    // before this property.
                    set
                    {
                        try
                        {
                            byte[] bytes;
                            int j = 0;
                            // Hex form: tokens are split at single spaces and each is parsed as
                            // base 16 and cast to a byte. Example: "1B 41 0D" gives 0x1B, 0x41,
                            // 0x0D and j = 3. A trailing space ends the loop cleanly, an empty
                            // token from two adjacent spaces cannot be parsed and is rewrapped,
                            // and a token above FF keeps only its low 8 bits.
                            if (this.CmdStringType == enumSerialCommandStringType.COMMAND_HEX)
                            {
                                int blank = 0;
                                string tempStr = value;
                                // The buffer has one byte per input character, which is enough
                                // because each token takes at least one character.
                                bytes = new byte[tempStr.Length];
                                while (blank != -1 && tempStr != "")
                                {
                                    blank = tempStr.IndexOf(' ');
                                    if (blank != -1)
                                    {
                                        bytes[j] = (byte)Convert.ToUInt32(tempStr.Substring(0, blank), 16);
                                    }
                                    else
                                    {
                                        bytes[j] = (byte)Convert.ToUInt32(tempStr, 16);
                                    }
                                    // When no blank was found, Substring(0) leaves the string as
                                    // it is, but the loop stops anyway because blank is now -1.
                                    tempStr = tempStr.Substring(blank + 1);
                                    j++;
                                }
                            }
                            else
                            {
                                // ASCII with possible special chars
                                char[] chars = value.ToCharArray();
                                // One byte per input character is enough because an escape never
                                // produces more bytes than the characters it consumes.
                                bytes = new byte[chars.Length];


                                // i and j advance together; an escape moves i forward again inside
                                // the body so that it consumes two or more characters but produces
                                // one output slot.
                                for (int i = 0; i < chars.Length; j++, i++)
                                {
                                    // A backslash that is the last character is not treated as an
                                    // escape and is copied as a plain byte.
                                    if (i != chars.Length - 1 && chars[i] == '\\')
                                    {
                                        // look through special combinations
                                        i++; // next char
                                        // Supported escapes are a doubled backslash (92), e (27),
                                        // t (9), n (10) and r (13). The s case and any unlisted
                                        // letter write nothing, yet j still advances in the loop
                                        // header, so each leaves a zero byte in its slot.
                                        switch (chars[i])
                                        {
                                            case '\\':
                                                bytes[j] = 92;
                                                break;
                                            case 'e':
                                                bytes[j] = 27;
                                                break;
                                            case 's':
                                                break;
                                            case 't':
                                                bytes[j] = 9;
                                                break;
                                            case 'n':
                                                bytes[j] = 10;
                                                break;
                                            case 'r':
                                                bytes[j] = 13;
                                                break;
                                            // Up to two following characters are gathered as hex
                                            // digits. Example: "\x1B" becomes 27. If they do not
                                            // parse, for instance "\xZZ" or an "\x" at the end,
                                            // the backslash, the x and the gathered characters are
                                            // written as literal bytes, so "\xZZ" yields four
                                            // bytes.
                                            case 'x':
                                                StringBuilder hex = new StringBuilder();
                                                // next char;
                                                if (++i < chars.Length)
                                                    hex.Append(chars[i]);
                                                // next char;
                                                if (++i < chars.Length)
                                                    hex.Append(chars[i]);
                                                try
                                                {
                                                    bytes[j] = (byte)Convert.ToUInt32(hex.ToString(), 16);
                                                }
                                                catch (Exception)
                                                {
                                                    // After this fallback j points at the last byte
                                                    // written, and the loop's j++ moves past it.
                                                    bytes[j++] = 92;
                                                    bytes[j] = (byte)'x';
                                                    char[] temparr = hex.ToString().ToCharArray();
                                                    for (int m = 0; m < temparr.Length; m++)
                                                    {
                                                        bytes[++j] = (byte)temparr[m];
                                                    }
                                                }
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // A plain character is cast straight to a byte, so
                                        // characters above 255 keep only their low 8 bits.
                                        bytes[j] = (byte)chars[i];
                                    }
                                }

                            }
                            // j is now the number of bytes produced, so the stored command is
                            // trimmed to exactly that length.
                            this.serialCommand = new byte[j];


                            for (int k = 0; k < j; k++)
                            {
                                this.serialCommand[k] = bytes[k];
                            }
                        }
                        catch (Exception e)
                        {
                            throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                        }
                    }
                }
                /// <summary>
                /// Returns the stored array itself, not a copy.
                /// </summary>
                public byte[] SerialCommand
                {
                    get { return serialCommand; }
                }
                /// <summary>
                /// Values are indexes from 0: 5 data bits is 0 and 8 data bits is 3.
                /// </summary>
                public enum CF_SerialDatabits
                {
                    SERIAL_DATABITS_5 = 0,
                    SERIAL_DATABITS_6,
                    SERIAL_DATABITS_7,
                    SERIAL_DATABITS_8
                }

                /// <summary>
                /// SERIAL_STOPBITS_15 is 1, placed between one stop bit (0) and two (2).
                /// </summary>
                public enum CF_SerialStopbits
                {
                    SERIAL_STOPBITS_1 = 0,
                    SERIAL_STOPBITS_15,
                    SERIAL_STOPBITS_2
                }

                /// <summary>
                /// Values count up from 0 in declaration order, so 57600 bps, the constructor
                /// default, is 10 and 115200 bps is 11.
                /// </summary>
                public enum CF_SerialSpeed
                {
                    SERIAL_SPEED_300BPS = 0,
                    SERIAL_SPEED_1200BPS,
                    SERIAL_SPEED_2400BPS,
                    SERIAL_SPEED_4800BPS,
                    SERIAL_SPEED_9600BPS,
                    SERIAL_SPEED_14400BPS,
                    SERIAL_SPEED_19200BPS,
                    SERIAL_SPEED_28800BPS,
                    SERIAL_SPEED_31250BPS,
                    SERIAL_SPEED_38400BPS,
                    SERIAL_SPEED_57600BPS,
                    SERIAL_SPEED_115200BPS,
                    SERIAL_SPEED_RESERVED1,
                    SERIAL_SPEED_RESERVED2,
                    SERIAL_SPEED_RESERVED3,
                    SERIAL_SPEED_USECURRENT
                }

                public enum CF_SerialParity
                {
                    SERIAL_PARITY_NONE = 0,
                    SERIAL_PARITY_EVEN,
                    SERIAL_PARITY_ODD,
                    SERIAL_PARITY_MARK,
                    SERIAL_PARITY_SPACE
                }

                public enum CF_SerialStatementTypes
                {
                    SERIAL_SEND = 0,
                    SERIAL_READ = 1,
                    SERIAL_MATCH = 2,
                    SERIAL_TWOWAY = 3
                }
                /// <summary>
                /// Visits the extender, then the name label, then the serial action itself; ids
                /// below zero are skipped.
                /// </summary>
                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        if (this.ExtenderId >= 0)
                        {
                            visitor.Writer.configData.GetExtender(this.ExtenderId).Accept(visitor);
                        }
                        if (NameId >= 0)
                        {
                            visitor.Writer.configData.GetLabel(NameId).Accept(visitor);
                        }
                        visitor.VisitSerialAction(this);
                    }
                    catch (Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                    }
                }
            }
            /// <summary>
            /// A sound action points at a SoundElement and carries a duration and a file name.
            /// </summary>
            public class ConfigSoundAction : Action
            {
                public SoundElement soundElement;

                public int Duration;
                public string Filename;


                public ConfigSoundAction(ConfigData configData) : base(configData) {}
                
                
                /// <summary>
                /// The copy gets CFtype 307 and IsCloned, shares the same SoundElement object and
                /// takes the duration; Filename is not copied.
                /// </summary>
                public override Action Clone()
                {
                    return new ConfigSoundAction(this.configData)
                    {
                        CFtype = 307,
                        soundElement = this.soundElement,
                        Duration = this.Duration,
                        IsCloned = true
                    };
                }
                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        // The sound element is visited before the action, and not at all when none
                        // is set.
                        if (this.soundElement != null)
                        {
                            this.soundElement.Accept(visitor);
                        }
                        visitor.VisitSoundAction(this);
                    }
                    catch (Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                    }
                }
            }
            /// <summary>
            /// Describes one sound file by path and size; its Accept visits only itself.
            /// </summary>
            public class SoundElement : CFobject
            {
                public string FilePath;
                public int Size;
                public bool AllreadySized;
                public bool AllreadyStored;

                public SoundElement(ConfigData configData)
                    : base(configData)
                {

                }
                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        visitor.VisitSoundElement(this);
                    }
                    catch (Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                    }
                }
            }
            /// <summary>
            /// Stores a single unsigned number, the special action code, with no range check.
            /// </summary>
            public class ConfigSpecialAction : Action
            {
                private uint gid;
                public ConfigSpecialAction(ConfigData configData)
                    : base(configData)
                {

                }
                public uint SpecialAction
                {
                    get { return gid; }
                    set { gid = value; }
                }

                public override Action Clone()
                {
                    // The copy gets CFtype 304 and IsCloned and takes the same code.
                    return new ConfigSpecialAction(this.configData)
                    {
                        CFtype = 304,
                        SpecialAction = this.SpecialAction,
                        IsCloned = true
                    };
                }
                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        visitor.VisitSpecialAction(this);
                    }
                    catch (Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                    }
                }
            }
            /// <summary>
            /// A status field refers to a list of bitmaps plus an optional label and font.
            /// </summary>
            public class RealStatusField : RealItem
            {
                private int statusSubtype;
                public List<int> bitmapIds;
                public RealStatusField(ConfigData configData)
                    : base(configData)
                {
                    // The list starts empty, so a field with no bitmaps visits none.
                    this.bitmapIds = new List<int>();
                }
                public override int StatusSubtype
                {
                    get { return statusSubtype; }
                    set { statusSubtype = value; }
                }
                public override List<int> BitmapIds
                {
                    get { return bitmapIds; }
                    set { bitmapIds = value; }
                }
                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        // Every entry is visited in list order with no check for negative ids,
                        // unlike the single bitmap ids on buttons and panels, so each entry must
                        // name a bitmap that GetBitmap can return.
                        foreach (int index in this.bitmapIds)
                            visitor.Writer.configData.GetBitmap(index).Accept(visitor);

                        if (this.LabelId >= 0)
                        {
                            visitor.Writer.configData.GetLabel(this.LabelId).Accept(visitor);
                        }
                        if (this.GetFontObject() != null)
                        {
                            this.GetFontObject().Accept(visitor);
                        }
                        visitor.VisitRealStatusField(this);
                    }
                    catch (Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                    }
                }

            }
            public partial class CFstring : CFobject
            {
                public bool alreadySized = false;
                public bool alreadyStored = false;
                /// <summary>
                /// The UTF-8 bytes of the text; null until SetLabel is first called.
                /// </summary>
                private byte[] label;
                public bool Readonly;
                public CFstring(ConfigData configData)
                    : base(configData)
                {

                }
                /// <summary>
                /// Returns the stored array itself, not a copy.
                /// </summary>
                public byte[] LabelBytes
                {
                    get { return label; }
                }

                /// <summary>
                /// Encodes the text as UTF-8, so a character outside ASCII takes two or more bytes
                /// and LabelBytes can be longer than the string.
                /// </summary>
                public void SetLabel(string str)
                {
                    UTF8Encoding encoding = new UTF8Encoding();
                    this.label = encoding.GetBytes(str);
                }

                /// <summary>
                /// Decodes the stored bytes as UTF-8; before any SetLabel the bytes are null and
                /// GetString throws.
                /// </summary>
                public string GetLabel()
                {

                    UTF8Encoding encoding = new UTF8Encoding();
                    return encoding.GetString(label);

                }
            }

        }     
    }

}
