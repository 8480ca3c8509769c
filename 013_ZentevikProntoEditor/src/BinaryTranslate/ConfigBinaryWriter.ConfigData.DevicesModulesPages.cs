/*
 * Holds the ConfigData types for devices, network settings, hard and firm keys, fonts and files,
 * IR, jump, key-alias and power-sense actions, modules, pages and ports, and walks them with a
 * visitor. Each Accept looks up the objects it references by integer id in the writer's
 * configData, passes the visitor to them, and calls its own Visit method, in most types as the
 * last step. A negative id means there is no reference, and the constructors set these ids to -1.
 * Module and Page follow their next-object links by recursion, so the tail of a chain is visited
 * first. ConfigDevice makes later copies of a shared IR code or serial function reuse the offset
 * of the first copy.
 */
#region Using Directives
using System;
using System.Security;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;


#endregion Using Directives

namespace Zentevik.Pronto.Editor.BinaryTranslate
{
    #region ConfigBinaryWriter

    public partial class ConfigBinaryWriter
    {
        public partial class ConfigData
        {
            public partial class ConfigDevice : CFobject
            {
                /// <summary>
                /// Visits the device's name label and then the device itself, before its IR codes
                /// and serial functions; most other types visit themselves last. For each id in
                /// IRcodeIDs and SerialFunctionIDs it scans every action, so the work grows as ids
                /// times actions.
                /// </summary>
                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        // A negative nameId means the device has no label, so no label lookup is
                        // done.
                        if (nameId >= 0)
                        {
                            visitor.Writer.configData.GetLabel(nameId).Accept(visitor);
                        }

                        visitor.VisitDevice(this);

                        // Each IR code id gets its own match counter and offset, so nothing
                        // carries over from one id to the next.
                        foreach (int i in IRcodeIDs)
                        {
                            int cntr = 0;
                            int offset = 0;

                            foreach(Action action in configData.actions.Values)
                            {
                                // The exact type is compared, so an object whose class derives
                                // from ConfigIRcode does not match here.
                                if (action.GetType() == typeof(ConfigIRcode))
                                {
                                    ConfigIRcode ircode = action as ConfigIRcode;

                                    // An action matches when it belongs to this device, through
                                    // DeviceId equal to XmlID, and has the code id of the current
                                    // loop.
                                    if (ircode.DeviceId == XmlID && ircode.CodeId == i)
                                    {
                                        // first IRcode is always put in store
                                        if (cntr == 0)
                                        {
                                            // Only the first match is visited, whatever the
                                            // visitor type. With a non-store visitor the later
                                            // matches are skipped completely.
                                            ircode.Accept(visitor);

                                            // Offset is read only after the first match has taken
                                            // the store visitor. Example: IRcodeIDs holds 7 and
                                            // three matching actions exist. The first is visited
                                            // and reports Offset 40, so 40 is added to
                                            // IRcodeOffsets and the other two are given Offset 40.
                                            if (visitor.GetType() == typeof(StoreVisitor))
                                            {
                                                offset = ircode.Offset;
                                                // One entry is added for each id that has at least
                                                // one match. The positions in IRcodeOffsets line up
                                                // with IRcodeIDs only when every id is found.
                                                IRcodeOffsets.Add(offset);
                                            }
                                        }
                                        else
                                        {
                                            // Later matches are not visited. Under the store
                                            // visitor they only take the first copy's offset.
                                            if (visitor.GetType() == typeof(StoreVisitor))
                                            {
                                                ircode.Offset = offset;
                                                // Both flags are set so that the duplicate is marked
                                                // as sized and stored, and it points at the data of
                                                // the first copy.
                                                ircode.alreadyStored = ircode.alreadySized = true;
                                            }
                                        }

                                        // cntr counts matches for this id only. Its value decides
                                        // whether the next match is the first copy or a duplicate.
                                        cntr++;
                                    }
                                }
                            }
                        }

                        // Serial functions follow the same first-copy scheme as IR codes, keyed on
                        // SerialFunctionId instead of CodeId.
                        foreach (int i in SerialFunctionIDs)
                        {
                            int cntr = 0;
                            int offset = 0;

                            foreach (Action action in configData.actions.Values)
                            {
                                if (action.GetType() == typeof(ConfigSerialAction))
                                {
                                    ConfigSerialAction serialFunc = action as ConfigSerialAction;

                                    // A serial function matches when it belongs to this device and
                                    // has the current serial function id.
                                    if (serialFunc.DeviceId == XmlID && serialFunc.SerialFunctionId == i)
                                    {
                                        // first Serial Function is always put in store
                                        if (cntr == 0)
                                        {
                                            serialFunc.Accept(visitor);

                                            if (visitor.GetType() == typeof(StoreVisitor))
                                            {
                                                offset = serialFunc.Offset;
                                                // As with IR codes, SerialFunctionOffsets gets one
                                                // offset for each id that has a match, in the order
                                                // of SerialFunctionIDs.
                                                SerialFunctionOffsets.Add(offset);
                                            }
                                        }
                                        else
                                        {
                                            if (visitor.GetType() == typeof(StoreVisitor))
                                            {
                                                // A duplicate serial function reuses the first
                                                // copy's offset and is flagged as sized and stored.
                                                serialFunc.Offset = offset;
                                                serialFunc.alreadyStored = serialFunc.alreadySized = true;
                                            }
                                        }

                                        cntr++;
                                    }
                                }
                            }
                        }



                    }
                    catch (System.Exception e)
                    {
                        // The caught message is passed on together with this object's trace. When
                        // Accept calls are nested, each level that wraps the error adds its own
                        // location.
                        throw new ConfigBinaryWriterException("{0}\nException in {1}",
                            e.Message, DebugSupport.Trace.Function(this));
                    }
                }
            }

            /// <summary>
            /// Network settings object. It always owns an IP configuration, which is created in the
            /// constructor.
            /// </summary>
            public class CFethernetSettings : CFobject
            {
                /// <summary>
                /// Per-object sized and stored flags, kept in the same way as on the other writable
                /// records in this file.
                /// </summary>
                public bool AlreadySized;
                public bool AlreadyStored;

                public bool EthernetEnabled;
                public byte InterfaceIndex;

                public CFipConfig ipConfig;

                public CFethernetSettings(ConfigData configData)
                    : base(configData)
                {
                    // Fixed type code for this record; ethernet starts disabled.
                    this.CFtype = 0x6D;
                    EthernetEnabled = false;

                    // The IP configuration exists from construction on, so Accept can visit it
                    // without a null check as long as it is not replaced.
                    ipConfig = new CFipConfig(configData);
                }

                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        // The IP configuration is visited before the ethernet settings that own
                        // it.
                        ipConfig.Accept(visitor);
                        visitor.VisitEthernetSettings(this);
                    }
                    catch (System.Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}",
                            e.Message, DebugSupport.Trace.Function(this));
                    }
                }
            }

            /// <summary>
            /// Key with an optional action list and an optional script with its own name label. Ids
            /// of -1 mean that part is absent.
            /// </summary>
            public class HardKey : Item
            {
                #region Public Properties
                public byte UDP_FunctionID;

                public int KeyID;

                public bool PunchThrough;
                public bool NoPunchThrough;

                public ActionList actionList;

                public int ProntoScriptNameId;
                public int ProntoScriptId;

                public bool IsProntoScriptActive;
                #endregion

                #region Constructor

                public HardKey(ConfigData configData)
                    : base(configData)
                {
                    // Both script ids start at -1, so no label or script is visited unless they
                    // are assigned.
                    this.ProntoScriptId =
                        this.ProntoScriptNameId = -1;
                }

                #endregion

                #region Public Methods

                /// <summary>
                /// Visits the script name label, the script object and the action list, in that
                /// order, then the key itself.
                /// </summary>
                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        if (this.ProntoScriptNameId >= 0)
                        {
                            visitor.Writer.configData.GetLabel(this.ProntoScriptNameId).Accept(visitor);
                        }
                        if (this.ProntoScriptId >= 0)
                        {
                            visitor.Writer.configData.GetScriptObject(this.ProntoScriptId).Accept(visitor);
                        }

                        // actionList can be null when the key has no actions, and then it is
                        // skipped.
                        if (this.actionList != null)
                        {
                            this.actionList.Accept(visitor);
                        }

                        visitor.VisitHardKey(this);
                    }
                    catch (System.Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}",
                            e.Message, DebugSupport.Trace.Function(this));
                    }
                }

                #endregion
            }

            /// <summary>
            /// Hard key that also carries its own label id. Its Accept visits that label in place
            /// of the script name label.
            /// </summary>
            public class FirmKey : HardKey
            {
                #region Public Properties
                /// <summary>
                /// Backing field for the LabelId override. It is public, so it can also be written
                /// directly.
                /// </summary>
                public int labelId;
                #endregion

                #region Public Fields
                public ConfigData.Item FirmKeyButton;
                #endregion

                #region Constructor

                public FirmKey(ConfigData configData)
                    : base(configData)
                {
                    // This assignment goes through the LabelId override, so it sets labelId to -1.
                    this.LabelId = -1;
                    this.ProntoScriptId = -1;
                }

                #endregion

                #region Properties

                public override int LabelId
                {
                    set { this.labelId = value; }
                    get { return this.labelId; }
                }

                #endregion

                #region Public Methods

                /// <summary>
                /// Visits the script object, the label and the action list, then the firm key. The
                /// inherited ProntoScriptNameId is not visited here.
                /// </summary>
                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        if (this.ProntoScriptId >= 0)
                        {
                            visitor.Writer.configData.GetScriptObject(this.ProntoScriptId).Accept(visitor);
                        }

                        if (this.LabelId >= 0)
                        {
                            visitor.Writer.configData.GetLabel(this.LabelId).Accept(visitor);
                        }
                        if (this.actionList != null)
                        {
                            this.actionList.Accept(visitor);
                        }

                        visitor.VisitFirmKey(this);
                    }
                    catch (System.Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}()",
                            e.Message, DebugSupport.Trace.Function(this));
                    }
                }

                #endregion
            }

            /// <summary>
            /// Font record with a name label, a file-name label and an optional font file element.
            /// </summary>
            public class CFfont : CFobject
            {
                public bool alreadySized;
                public bool alreadyStored;

                public int NameId;
                public int Size;

                public ConfigData.FontFileElement fontElement;

                /// <summary>
                /// Label id of the font file name. It is also passed to GetFontElement when
                /// FontFilePath is set.
                /// </summary>
                public int FontFilenameId;

                #region Constructor

                public CFfont(ConfigData configData)
                    : base(configData)
                {
                    this.NameId = -1;
                    this.FontFilenameId = -1;
                }

                #endregion

                #region Properties

                /// <summary>
                /// Reads as null while no font file element is attached.
                /// </summary>
                public string FontFilePath
                {
                    get { return fontElement != null ? fontElement.FilePath : null; }
                    set
                    {
                        // Null or empty paths are ignored, so an attached element stays in place.
                        // Set FontFilenameId before this property, because its current value is
                        // passed to GetFontElement.
                        if (value != null && value.Length > 0)
                            this.fontElement = configData.GetFontElement(value, this.FontFilenameId);
                    }
                }

                #endregion


                #region Public Methods

                /// <summary>
                /// Visits the name label and the file-name label, then the font file element
                /// directly through VisitFileElement, and then the font.
                /// </summary>
                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        if (this.NameId >= 0)
                        {
                            visitor.Writer.configData.GetLabel(this.NameId).Accept(visitor);
                        }

                        if (this.FontFilenameId >= 0)
                        {
                            visitor.Writer.configData.GetLabel(this.FontFilenameId).Accept(visitor);
                        }
                        // The element is handed straight to VisitFileElement rather than to its
                        // own Accept, so the element's FilenameId label is not visited on this
                        // path.
                        if (this.fontElement != null)
                        {
                            visitor.VisitFileElement(this.fontElement);
                        }

                        visitor.VisitFont(this);
                    }
                    catch (System.Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}",
                            e.Message, DebugSupport.Trace.Function(this));
                    }
                }

                #endregion
            }

            /// <summary>
            /// Base record for files stored in the configuration. The protected constructor means
            /// only subclasses are created, and each sets its own type.
            /// </summary>
            public class FileElement : CFobject
            {
                #region Fields

                public string FilePath;

                public int FilenameId;

                public int Size;

                public bool AllreadySized;

                public bool AllreadyStored;

                /// <summary>
                /// Defaults to 0 (Font) until a subclass constructor sets another type.
                /// </summary>
                public FileType type;

                #endregion

                #region Enums

                /// <summary>
                /// The high byte groups the kinds and the low byte picks a variant. For example,
                /// the Image kinds run from 0x0200 to 0x0203, and the Audio kinds use 0x03xx.
                /// </summary>
                public enum FileType : ushort
                {
                    Font = 0x0000,
                    Script = 0x0100,
                    ScriptUTF8 = 0x0101,
                    ScriptUTF8Encrypted = 0x0102,
                    Image = 0x0200,
                    ImagePNG = 0x0201,
                    ImageJPEG = 0x0202,
                    ImageBMP = 0x0203,
                    Audio = 0x300,
                    AudioWAV = 0x0301,
                    AudioMPG = 0x0302,
                    AudioOGG = 0x0310,
                    AudioOGGVorbis = 0x0311,
                    AudioOGGSpeex = 0x0312,
                    Text = 0xF000,
                    TextUTF8 = 0xF001,
                    Binary = 0xFF00
                }

                #endregion

                #region Constructors

                /// <summary>
                /// FilenameId starts at -1, which means no file-name label.
                /// </summary>
                protected FileElement(ConfigData configData)
                    : base(configData)
                {
                    this.FilenameId = -1;
                }

                #endregion

                #region Public Methods

                /// <summary>
                /// Visits the file-name label, if there is one, before the element itself.
                /// </summary>
                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        if (this.FilenameId >= 0)
                        {
                            visitor.Writer.configData.GetLabel(this.FilenameId).Accept(visitor);
                        }

                        visitor.VisitFileElement(this);
                    }
                    catch (System.Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}",
                            e.Message, DebugSupport.Trace.Function(this));
                    }
                }

                #endregion
            }

            /// <summary>
            /// File element whose type is always Font once it is constructed.
            /// </summary>
            public class FontFileElement : FileElement
            {
                public FontFileElement(ConfigData configData)
                    : base(configData)
                {
                    this.type = FileType.Font;
                }
            }

            /// <summary>
            /// Intermediate base for script files. It sets no type itself, so the type field keeps
            /// its default until a subclass sets it.
            /// </summary>
            public class ScriptFileElement : FileElement
            {
                protected ScriptFileElement(ConfigData configData)
                    : base(configData)
                {

                }
            }

            /// <summary>
            /// Script file element typed as plain UTF-8.
            /// </summary>
            public class ScriptUTF8FileElement : ScriptFileElement
            {
                public ScriptUTF8FileElement(ConfigData configData)
                    : base(configData)
                {
                    this.type = FileType.ScriptUTF8;
                }
            }

            /// <summary>
            /// Script file element typed as encrypted UTF-8.
            /// </summary>
            public class ScriptUTF8EncryptedFileElement : ScriptFileElement
            {
                public ScriptUTF8EncryptedFileElement(ConfigData configData)
                    : base(configData)
                {
                    this.type = FileType.ScriptUTF8Encrypted;
                }
            }

            /// <summary>
            /// IP settings for the ethernet record. The address strings stay null until they are
            /// assigned.
            /// </summary>
            public class CFipConfig : CFobject
            {
                public bool AlreadySized;
                public bool AlreadyStored;

                public IPConfiguration IPConfigurationType;

                public string FixedIP;
                public string NetMask;
                public string GateWay;
                public string FixedIPDNS;

                public CFipConfig(ConfigData configData)
                    : base(configData)
                {
                    this.CFtype = 0x6E;
                    // Starts in DHCP mode, so the fixed-address fields are not filled by the
                    // constructor.
                    this.IPConfigurationType = IPConfiguration.DHCP;
                }

                /// <summary>
                /// References nothing else and only visits itself.
                /// </summary>
                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        visitor.VisitIPconfig(this);
                    }
                    catch (System.Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}",
                            e.Message, DebugSupport.Trace.Function(this));
                    }
                }
            }

            /// <summary>
            /// IR code action that belongs to a device and a code id, with the raw code bytes, a
            /// name label and an optional extender.
            /// </summary>
            public class ConfigIRcode : Action
            {

                /// <summary>
                /// ConfigDevice.Accept sets both flags, together with Offset, on duplicates that
                /// take the first copy's data.
                /// </summary>
                public bool alreadySized;
                public bool alreadyStored;

                public int Duration;
                public bool Protected;
                public bool WhilePressed;
                /// <summary>
                /// Private copy of the code bytes; it is filled only through the IRcode setter or
                /// Clone.
                /// </summary>
                byte[] irCode;
                public enumIRcodeType IRcodeType;
                public int NameId;

                /// <summary>
                /// Backing fields for the ExtenderId and PortNumberId overrides; -1 means none.
                /// </summary>
                int extenderId;
                int portNumberId;

                public bool UseParentExtender;
                public int NumberOfRepeats;

                /// <summary>
                /// Together with CodeId this is the key ConfigDevice.Accept uses to find IR codes
                /// that share one stored copy.
                /// </summary>
                public int DeviceId;
                public int CodeId;

                public ConfigIRcode(ConfigData configData)
                    : base(configData)
                {
                    // Duration, NameId and extenderId start at -1 through the chained assignment,
                    // and the port id is set on the next line.
                    this.Duration = this.NameId = this.extenderId = -1;
                    this.portNumberId = -1;
                }

                public byte[] IRcode
                {
                    get { return irCode; }
                    set
                    {
                        // The setter stores a copy, so later changes to the caller's array do not
                        // reach this object. A null value fails on value.Length.
                        irCode = new byte[value.Length];

                        value.CopyTo(irCode, 0);
                    }
                }

                public override int ExtenderId
                {
                    get
                    {
                        return this.extenderId;
                    }
                    set
                    {
                        // Negative values are ignored and the previous extender id is kept.
                        if (value >= 0)
                        {
                            bool localExtender = false;
                            bool configExtenderIsUsed;

                            // Looks up the extender as a non-local one and marks it in use before
                            // the id is stored. The returned used flag is not read.
                            this.configData.GetExtender(value, localExtender, out configExtenderIsUsed).InUse = true;

                            this.extenderId = value;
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
                        this.portNumberId = value;
                    }
                }

                #region Public Methods

                /// <summary>
                /// Builds a new action with a fixed type code and copies the timing, repeat, name
                /// and code settings. The code bytes are deep-copied, so they must not be null.
                /// </summary>
                public override Action Clone()
                {
                    ConfigIRcode ircode = new ConfigIRcode(this.configData);

                    ircode.CFtype = 0x15F;
                    ircode.IRcodeType = this.IRcodeType;
                    ircode.Duration = this.Duration;
                    ircode.NumberOfRepeats = this.NumberOfRepeats;
                    ircode.WhilePressed = this.WhilePressed;
                    ircode.NameId = this.NameId;
                    ircode.irCode = new byte[irCode.Length];
                    // A fresh array is filled, so the clone and the source never share code bytes.
                    this.irCode.CopyTo(ircode.irCode, 0);

                    ircode.IsCloned = true;

                    return ircode;
                }

                /// <summary>
                /// Visits the name label and the extender, then the IR code.
                /// </summary>
                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        if (this.NameId >= 0)
                        {
                            visitor.Writer.configData.GetLabel(this.NameId).Accept(visitor);
                        }
                        if (this.ExtenderId >= 0)
                        {
                            // The extender is fetched with the single-argument GetExtender here;
                            // the setter used the three-argument form.
                            visitor.Writer.configData.GetExtender(this.ExtenderId).Accept(visitor);
                        }

                        visitor.VisitIRcode(this);
                    }
                    catch (System.Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}",
                            e.Message, DebugSupport.Trace.Function(this));
                    }
                }

                #endregion
            }

            /// <summary>
            /// Jump action that refers to a module and a page by id, with overlay and transition
            /// settings.
            /// </summary>
            public class ConfigJump : Action
            {

                public int ModuleRef;
                public int PageRef;

                public int Overlay;
                public int Transition;

                public ConfigJump(ConfigData configData)
                    : base(configData)
                {
                    // Module and page references start at -1, and overlay and transition start at
                    // 0.
                    this.ModuleRef = this.PageRef = -1;
                    this.Overlay =
                        this.Transition = 0;
                }

                #region Public Methods

                /// <summary>
                /// Copies all four jump settings into a new action, sets its fixed type code and
                /// marks it as cloned.
                /// </summary>
                public override Action Clone()
                {
                    ConfigJump res = new ConfigJump(this.configData);

                    res.CFtype = 0x131;
                    res.ModuleRef = this.ModuleRef;
                    res.PageRef = this.PageRef;
                    res.Overlay = this.Overlay;
                    res.Transition = this.Transition;
                    res.IsCloned = true;

                    return res;
                }

                /// <summary>
                /// Only the jump itself is visited; the referenced module and page are not followed
                /// from here.
                /// </summary>
                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        visitor.VisitJump(this);
                    }
                    catch (System.Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}",
                            e.Message, DebugSupport.Trace.Function(this));
                    }
                }

                #endregion
            }

            /// <summary>
            /// Key alias action that refers to a module and a key id within it.
            /// </summary>
            public class ConfigKeyAlias : Action
            {
                public int ModuleRef;
                public byte KeyId;
                public byte Behaviour;

                public ConfigKeyAlias(ConfigData configData)
                    : base(configData)
                {
                    this.ModuleRef = -1;
                    this.KeyId = 0;
                    this.Behaviour = 0;
                }

                #region Public Methods

                /// <summary>
                /// Builds the clone inside try, so any failure surfaces as
                /// ConfigBinaryWriterException with this object's location.
                /// </summary>
                public override Action Clone()
                {
                    ConfigKeyAlias res;

                    try
                    {
                        res = new ConfigKeyAlias(this.configData);

                        res.CFtype = 0x12F;
                        res.ModuleRef = this.ModuleRef;
                        res.KeyId = this.KeyId;
                        res.IsCloned = true;
                    }
                    catch (System.Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}",
                            e.Message, DebugSupport.Trace.Function(this));
                    }

                    return res;
                }

                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        visitor.VisitKeyAlias(this);
                    }
                    catch (System.Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}",
                            e.Message, DebugSupport.Trace.Function(this));
                    }
                }

                #endregion
            }

            /// <summary>
            /// A module: its keys, first page, optional overlay page, action lists, script,
            /// background image, extender and several optional name strings. Modules can be chained
            /// through NextModuleId.
            /// </summary>
            public class Module : CFobject
            {
                #region Public Properties

                public int NameId;

                public int FirstPageId;

                public ActivityType activityType;

                /// <summary>
                /// Keys keeps the insertion order, and keysHashTable indexes the same keys by
                /// KeyID. AddKey keeps the two in step.
                /// </summary>
                public List<Item> Keys;
                public Dictionary<int, HardKey> keysHashTable;

                public bool Hidden;
                /// <summary>
                /// Id of the next module in a chain, or -1 at the end of the chain.
                /// </summary>
                public int NextModuleId;

                int extenderId;
                int portNumberId;

                public String EscientIPaddress;

                /// <summary>
                /// Scene numbers and scene names are separate lists; Accept visits only the names.
                /// </summary>
                public List<uint> SceneNumberList;

                public List<CFstring> SceneNameList;

                public CF_MediaContentTypes MediaContentType;

                public int ProntoScriptNameId;
                public int ProntoScriptId;

                public int backgroundImageId;

                public ActionList actionList;

                /// <summary>
                /// Action lists for the two rotation directions. Each is visited only when it is
                /// set.
                /// </summary>
                public ActionList ccwActionList;
                public ActionList cwActionList;

                public List<ScriptInclude> automaticScriptIncludes;

                public int width;
                public int height;

                /// <summary>
                /// Page visited after the other parts of the module; -1 means no overlay page.
                /// </summary>
                public int OverlayPageId;

                /// <summary>
                /// String records created by the matching setters below. They stay null until a
                /// non-null value is set.
                /// </summary>
                CFstring cfEscientServerName;
                CFstring cfEscientBrandName;
                CFstring cfLightingBrandName;
                CFstring cfPlayerName;

                #endregion

                #region Enums

                public enum CF_MediaContentTypes
                {
                    MEDIA_CONTENTTYPE_DEFAULT_MUSIC   = 0x00,
                    MEDIA_CONTENTTYPE_MUSIC           = 0x01,
                    MEDIA_CONTENTTYPE_MOVIES          = 0x02,
                    MEDIA_CONTENTTYPE_RADIO           = 0x04,
                    MEDIA_CONTENTTYPE_PICTURES        = 0x08
                }

                #endregion

                #region Constructor

                /// <summary>
                /// Sets every reference id to -1 and creates all collections empty, so Accept can
                /// loop over them without null checks.
                /// </summary>
                public Module(ConfigData configData)
                    : base(configData)
                {
                    try
                    {
                        this.NameId = -1;
                        this.FirstPageId = -1;
                        this.activityType = ActivityType.ACTIVITY_TYPE_NORMAL;
                        this.Keys = new List<Item>();
                        this.keysHashTable = new Dictionary<int, HardKey>();
                        this.NextModuleId = -1;
                        // The backing fields are written directly, so the ExtenderId setter and
                        // its extender lookup do not run during construction.
                        this.extenderId = this.portNumberId = -1;
                        this.SceneNumberList = new List<uint>();
                        this.SceneNameList = new List<CFstring>();
                        this.MediaContentType = CF_MediaContentTypes.MEDIA_CONTENTTYPE_MUSIC;
                        this.ProntoScriptId =
                            this.ProntoScriptNameId = -1;
                        this.backgroundImageId = -1;
                        this.automaticScriptIncludes = new List<ScriptInclude>();
                        this.width =
                            this.height = 0;
                        this.OverlayPageId = -1;
                    }
                    catch(System.Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}",
                            e.Message, DebugSupport.Trace.Function(this));
                    }
                }

                #endregion

                #region Properties

                /// <summary>
                /// The setter stores the id and then marks the matching non-local extender as in
                /// use. Unlike ConfigIRcode, it does this without checking the value first.
                /// </summary>
                public override int ExtenderId
                {
                    set
                    {
                        this.extenderId = value;

                        bool localExtender = false;
                        bool extenderIsUsed;

                        this.configData.GetExtender(value, localExtender, out extenderIsUsed).InUse = true;
                    }

                    get
                    {
                        return extenderId;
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
                        this.portNumberId = value;
                    }
                }

                /// <summary>
                /// The module's label is its name id. The property is read-only here.
                /// </summary>
                public override int LabelId
                {
                    get
                    {
                        return this.NameId;
                    }
                }
                #endregion

                #region Public Methods

                /// <summary>
                /// The key is added to the ordered list and indexed by KeyID. A second key with the
                /// same KeyID replaces the first in the index, but both stay in Keys.
                /// </summary>
                public void AddKey(Item key)
                {
                    try
                    {
                        Keys.Add(key);

                        // The key must be a HardKey. Otherwise the cast gives null, reading KeyID
                        // throws, and the error is rethrown as ConfigBinaryWriterException after
                        // the key is already in Keys.
                        HardKey hardKey = key as HardKey;

                        keysHashTable[hardKey.KeyID] = hardKey;
                    }
                    catch (System.Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}",
                            e.Message, DebugSupport.Trace.Function(this));
                    }
                }

                /// <summary>
                /// Returns null when no key with that id has been added, because TryGetValue leaves
                /// the out value at its default.
                /// </summary>
                public HardKey GetKeyWithKeyId(int keyId)
                {
                    HardKey hardKey;

                    this.keysHashTable.TryGetValue(keyId, out hardKey);

                    return hardKey;
                }

                #endregion

                /// <summary>
                /// Each non-null value builds a new string record with a fixed type code and
                /// replaces any earlier one; null leaves the current record unchanged. The three
                /// setters below work the same way.
                /// </summary>
                public String EscientServerName
                {
                    set
                    {
                        if (value != null)
                        {
                            cfEscientServerName = new CFstring(configData);
                            cfEscientServerName.CFtype = 0x64;
                            cfEscientServerName.SetLabel(value);
                        }
                    }
                }

                public CFstring CFescientServerName
                {
                    get
                    {
                        return cfEscientServerName;
                    }
                }

                public String EscientBrandName
                {
                    set
                    {
                        if (value != null)
                        {
                            cfEscientBrandName = new CFstring(configData);
                            cfEscientBrandName.CFtype = 0x64;
                            cfEscientBrandName.SetLabel(value);
                        }
                    }
                }

                public CFstring CFescientBrandName
                {
                    get
                    {
                        return cfEscientBrandName;
                    }
                }

                public String LightingBrandName
                {
                    set
                    {
                        if (value != null)
                        {
                            cfLightingBrandName = new CFstring(configData);
                            cfLightingBrandName.CFtype = 0x64;
                            cfLightingBrandName.SetLabel(value);
                        }
                    }
                }

                public CFstring CFlightingBrandName
                {
                    get
                    {
                        return cfLightingBrandName;
                    }
                }

                public String PlayerName
                {
                    set
                    {
                        if (value != null)
                        {
                            cfPlayerName = new CFstring(configData);
                            cfPlayerName.CFtype = 0x64;
                            cfPlayerName.SetLabel(value);
                        }
                    }
                }

                public CFstring CFplayerName
                {
                    get
                    {
                        return cfPlayerName;
                    }
                }

                #region Public Methods

                /// <summary>
                /// Visits the rest of the chain first, then this module's parts in a fixed order,
                /// and calls VisitModule last. Example: with A linked to B and B to C, A.Accept
                /// finishes C, then B, then A, so VisitModule runs for C, B and A in that order.
                /// </summary>
                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        // Recursion goes one level deeper for each module in the chain. The chain
                        // must end at a negative NextModuleId; a cycle would recurse until the
                        // stack runs out.
                        if (this.NextModuleId >= 0)
                        {
                            Module module = configData.GetModule(this.NextModuleId);

                            module.Accept(visitor);
                        }

                        // Set only after the next module returns, because that call sets
                        // ParentModule to itself. This module's children then see this module as
                        // their parent. It is not reset afterwards.
                        visitor.ParentModule = this;

                        if (this.NameId >= 0)
                        {
                            visitor.Writer.configData.GetLabel(this.NameId).Accept(visitor);
                        }
                        foreach (CFstring tmpCfString in this.SceneNameList)
                        {
                            tmpCfString.Accept(visitor);
                        }
                        if (this.CFescientServerName != null)
                        {
                            this.CFescientServerName.Accept(visitor);
                        }
                        if (this.CFescientBrandName != null)
                        {
                            this.CFescientBrandName.Accept(visitor);
                        }
                        if (this.CFlightingBrandName != null)
                        {
                            this.CFlightingBrandName.Accept(visitor);
                        }
                        if (this.ExtenderId >= 0)
                        {
                            visitor.Writer.configData.GetExtender(this.ExtenderId).Accept(visitor);
                        }

                        if (this.actionList != null)
                        {
                            this.actionList.Accept(visitor);
                        }
                        // The first page is visited before the keys. Through Page.Accept this also
                        // covers the rest of that page's chain.
                        if (this.FirstPageId >= 0)
                        {
                            visitor.Writer.configData.GetPage(this.FirstPageId).Accept(visitor);
                        }

                        // Keys are visited in the order they were added, not in KeyID order.
                        foreach (Item key in this.Keys)
                        {
                            key.Accept(visitor);
                        }

                        if (this.cfPlayerName != null)
                        {
                            this.cfPlayerName.Accept(visitor);
                        }

                        if (this.ProntoScriptNameId >= 0)
                        {
                            visitor.Writer.configData.GetLabel(this.ProntoScriptNameId).Accept(visitor);
                        }
                        if (this.ProntoScriptId >= 0)
                        {
                            visitor.Writer.configData.GetScriptObject(this.ProntoScriptId).Accept(visitor);
                        }
                        if (this.backgroundImageId >= 0)
                        {
                            visitor.Writer.configData.GetBitmap(this.backgroundImageId).Accept(visitor);
                        }
                        if (this.cwActionList != null)
                        {
                            this.cwActionList.Accept(visitor);
                        }
                        if (this.ccwActionList != null)
                        {
                            this.ccwActionList.Accept(visitor);
                        }
                        // The overlay page is visited after the other parts and just before the
                        // module itself.
                        if (this.OverlayPageId >= 0)
                        {
                            visitor.Writer.configData.GetPage(this.OverlayPageId).Accept(visitor);
                        }

                        visitor.VisitModule(this);
                    }
                    catch (System.Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}",
                            e.Message, DebugSupport.Trace.Function(this));
                    }
                }

                #endregion
            }

            /// <summary>
            /// A page that holds its items by id and its firm keys as objects. Pages can be chained
            /// through NextPageId.
            /// </summary>
            public class Page : CFobject
            {
                #region Public Fields

                public int NameId;

                public int NextPageId;

                public bool Hidden;

                /// <summary>
                /// Ordinary items are kept by XmlID and looked up again in Accept; firm keys are
                /// kept as objects.
                /// </summary>
                public List<int> ItemIDs;
                public List<Item> FirmKeys;

                public int ProntoScriptNameId;
                public int ProntoScriptId;

                public int RepeatTimerValue;

                public bool IsOverlayPage;

                #endregion

                #region Constructor

                /// <summary>
                /// The reference ids start at -1, the lists start empty, and the page is neither
                /// hidden nor an overlay.
                /// </summary>
                public Page(ConfigData configData)
                    : base(configData)
                {
                    this.NextPageId = -1;
                    this.NameId = -1;

                    this.Hidden = false;

                    this.ItemIDs = new List<int>();
                    this.FirmKeys = new List<Item>();

                    this.ProntoScriptId =
                        this.ProntoScriptNameId = -1;

                    this.IsOverlayPage = false;
                }

                #endregion

                #region Properties

                /// <summary>
                /// The page's label is its name id.
                /// </summary>
                public override int LabelId
                {
                    get
                    {
                        return this.NameId;
                    }
                }
                #endregion

                #region Public methodsitemId

                /// <summary>
                /// Sorts an item by its type code. Null items and items with type code 510 or 175
                /// are dropped, 176 goes to FirmKeys, and any other type code adds the item's XmlID
                /// to ItemIDs.
                /// </summary>
                public void AddItem(Item item)
                {
                    try
                    {
                        if (item != null && item.CFtype != 510)
                        {
                            // Example: an item with type code 176 is kept as an object in
                            // FirmKeys, while one with type code 100 has only its XmlID kept.
                            if (item.CFtype == 176)
                                this.FirmKeys.Add(item);
                            else
                                if (item.CFtype != 175)
                                    this.ItemIDs.Add(item.XmlID);
                        }
                    }
                    catch (System.Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}()",
                            e.Message, DebugSupport.Trace.Function(this));
                    }
                }

                /// <summary>
                /// Follows the page chain first, as Module.Accept does, so the last page of a chain
                /// is visited first. Then come the items, the firm keys, the labels and the script,
                /// and the page itself last.
                /// </summary>
                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        // One recursion level per linked page. The chain must end at a negative
                        // NextPageId.
                        if (this.NextPageId >= 0)
                        {
                            visitor.Writer.configData.GetPage(this.NextPageId).Accept(visitor);
                        }

                        Item item;

                        // Each item is fetched again by id, in the order AddItem received it.
                        foreach (int itemId in this.ItemIDs)
                        {
                            item = visitor.Writer.configData.GetItem(itemId);
                            item.Accept(visitor);
                        }

                        foreach (Item firmKey in this.FirmKeys)
                        {
                            firmKey.Accept(visitor);
                        }

                        if (this.NameId >= 0)
                        {
                            visitor.Writer.configData.GetLabel(this.NameId).Accept(visitor);
                        }

                        if (this.ProntoScriptNameId >= 0)
                        {
                            visitor.Writer.configData.GetLabel(this.ProntoScriptNameId).Accept(visitor);
                        }
                        if (this.ProntoScriptId >= 0)
                        {
                            visitor.Writer.configData.GetScriptObject(this.ProntoScriptId).Accept(visitor);
                        }

                        // The page is visited after everything it references.
                        visitor.VisitPage(this);
                    }
                    catch (System.Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}()",
                            e.Message, DebugSupport.Trace.Function(this));
                    }
                }

                #endregion
            }

            /// <summary>
            /// Port record with a type and a port number. It has no references, so Accept only
            /// visits itself.
            /// </summary>
            public class CFport : CFobject
            {

                public enumPortType PortType;
                public int PortNumber;

                public bool AlreadySized,
                    AlreadyStored;

                public CFport(ConfigData configData)
                    : base(configData)
                {

                }

                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        visitor.VisitPort(this);
                    }
                    catch (System.Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}",
                            e.Message, DebugSupport.Trace.Function(this));
                    }
                }
            }

            /// <summary>
            /// Power-sense action with an optional extender and port, a start or end status, and an
            /// optional test element.
            /// </summary>
            public class ConfigPowerSenseAction : Action
            {
                /// <summary>
                /// START follows END, so END is 0 and START is 1.
                /// </summary>
                public enum enumPowerSenseStatus
                {
                    POWERSENSE_END = (int)0,
                    POWERSENSE_START
                }

                #region Constant enumrations
                /// <summary>
                /// Each enum numbers its members from 0 in the order they are declared.
                /// </summary>
                public enum CF_BooleanStatementTypes
                {
                    BOOLEAN_AND = (int)0,
                    BOOLEAN_OR,
                    BOOLEAN_XOR,
                    BOOLEAN_NOT
                }

                public enum CF_IOStatementTypes
                {
                    IO_GET = (int)0,
                    IO_WAIT,
                    IO_MATCH,
                    IO_SET,
                    IO_TOGGLE,
                    IO_GETRELAY
                }

                public enum CF_ControlFlowStatementTypes
                {
                    CONTROLFLOW_IFELSE = (int)0,
                    CONTROLFLOW_END
                }
                #endregion

                int extenderId;
                int portNumberId;

                public TestElement Test;

                public enumPowerSenseStatus powerSenseStatus;

                public string Name;

                /// <summary>
                /// Extender and port start at -1. Test stays null until CreateTestObject is called.
                /// </summary>
                public ConfigPowerSenseAction(ConfigData configData)
                    : base(configData)
                {
                    this.extenderId = -1;
                    this.portNumberId = -1;
                }

                /// <summary>
                /// The setter marks the non-local extender in use and then stores the id. It does
                /// this for any value, without checking it first.
                /// </summary>
                public override int ExtenderId
                {
                    set
                    {
                        bool localExtender = false;
                        bool extenderIsUsed;

                        this.configData.GetExtender(value, localExtender, out extenderIsUsed).InUse = true;
                        this.extenderId = value;
                    }
                    get
                    {
                        return this.extenderId;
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
                        this.portNumberId = value;
                    }
                }

                /// <summary>
                /// Replaces any existing test with a new element of the given type and sets the
                /// type code that matches it. Only boolean and variable tests are supported.
                /// </summary>
                public void CreateTestObject(ConfigData.enumTestType testType)
                {
                    this.Test = new TestElement(configData);

                    this.Test.TestType = testType;

                    switch (testType)
                    {
                        case enumTestType.TEST_BOOLEAN:
                            this.Test.CFtype = 0x7E;
                            break;
                        case enumTestType.TEST_VARIABLE:
                            this.Test.CFtype = 0x7F;
                            break;
                        default:
                            // The new element has already replaced Test when this throws, so Test
                            // keeps the unsupported type with no type code set.
                            throw new ConfigBinaryWriterException("Unsupported {0} in {1}", testType, DebugSupport.Trace.Function(this));
                    }
                }

                #region Public Methods

                /// <summary>
                /// Copies the port, extender and status into a new action. If the source has a
                /// test, the clone gets a fresh test of the same type rather than a copy of the
                /// source's test.
                /// </summary>
                public override Action Clone()
                {
                    ConfigPowerSenseAction res;

                    try
                    {
                        res = new ConfigPowerSenseAction(this.configData);

                        res.CFtype = 0x164;
                        res.PortNumberId = this.PortNumberId;
                        // The field is copied directly, so the setter's extender lookup does not
                        // run again for the clone.
                        res.extenderId = this.extenderId;
                        res.powerSenseStatus = this.powerSenseStatus;
                        if (this.Test != null)
                        {
                            res.CreateTestObject(this.Test.TestType);
                        }

                        res.IsCloned = true;

                        return res;
                    }
                    catch (System.Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}",
                            e.Message, DebugSupport.Trace.Function(this));
                    }
                }

                /// <summary>
                /// Visits the extender, when there is one, before the power-sense action.
                /// </summary>
                public override void Accept(Visitor visitor)
                {
                    try
                    {
                        if (this.ExtenderId >= 0)
                        {
                            visitor.Writer.configData.GetExtender(this.ExtenderId).Accept(visitor);
                        }

                        visitor.VisitPowerSenseAction(this);
                    }
                    catch (System.Exception e)
                    {
                        throw new ConfigBinaryWriterException("{0}\nException in {1}",
                            e.Message, DebugSupport.Trace.Function(this));
                    }
                }

                #endregion
            }

            public partial class RealButton : RealItem
            {
                /// <summary>
                /// Sized and stored flags, named like the flags ConfigDevice.Accept sets on IR
                /// codes and serial functions.
                /// </summary>
                public bool alreadySized;
                public bool alreadyStored;

                /// <summary>
                /// Three separate flags for the button's kind; nothing here makes them exclusive.
                /// </summary>
                public bool Normal;
                public bool Toggle;
                public bool Enumeration;

                public ActionList actionList;

                /// <summary>
                /// Private bitmap ids for the normal and pressed states, declared in this part of
                /// the partial class.
                /// </summary>
                private int bitmapNormalId;
                private int bitmapPressedId;

                public int ProntoScriptNameId;
                public int ProntoScriptId;

                public bool IsProntoScriptActive;

            }

        }
    }
    #endregion
}
