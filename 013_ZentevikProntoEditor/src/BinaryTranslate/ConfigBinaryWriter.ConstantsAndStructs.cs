/*
 * Holds the numeric type codes, size limits and bit masks, together with the record structs that
 * ConfigBinaryWriter fills when it turns an editor configuration into binary form. Records are
 * built in layers: most begin with an S_CFOBJECT header, directly or through a labelled, visual,
 * function or activity wrapper, and add their own fields after it. Structs marked Sequential with
 * Pack = 1 get no padding between fields, so the explicit unAlloc, Padding and dummy fields round
 * groups of small fields out to four bytes. Structs with byte-array fields keep those arrays null
 * until CreateObject allocates fixed-length buffers, so CreateObject must run before the buffers
 * are filled. Several properties pack small values into a single byte, and the file also supplies
 * the writer's exception type and an error-only logger.
 */
using System.Runtime.InteropServices;
using DebugSupport;
using System.Diagnostics;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;



namespace Zentevik.Pronto.Editor.BinaryTranslate
{
	public partial class ConfigBinaryWriter
	{
        /// <summary>
        /// Holds only const fields and no instance state. Type codes are grouped by the hundreds:
        /// 100–111 for miscellaneous records, 125–127 for tests, 150–152 for roots, 175–176 for
        /// keys, 200–202 for images, 300–359 for actions, 400–408 for labelled objects and 500–510
        /// for visual objects.
        /// </summary>
        public class ConfigConstants
        {
            #region -------------------------- C O N F I G   costants-----------------------------------
            /// <summary>
            /// ProntoEdit settings for target evaluation
            /// </summary>
            public const string CFversion = "2.1";
            /// <summary>
            /// Major and minor numbers of the type table, 3 and 1. Both fit the byte-sized
            /// CF_Version_Major and CF_Version_Minor fields of S_CFROOT.
            /// </summary>
            public const int CFTYPES_MAJOR_VERSION = 3;
            public const int CFTYPES_MINOR_VERSION = 1;
            #region internal constants
            /// <summary>
            /// Button subtype values 0–2. They fit the byte SubType field of S_CFBUTTON.
            /// </summary>
            public const int CF_BUTTON_NORMAL = 0;
            public const int CF_BUTTON_TOGGLE = 1;
            public const int CF_BUTTON_ENUMERATION = 2;

            /// <summary>
            /// Lengths of the essid, passkey and passphrase arrays that S_CFWIFI.CreateObject
            /// allocates. Because those fields are arrays, these lengths are enforced only by that
            /// allocation.
            /// </summary>
            public const int ESSID_MAX_SIZE = 33;
            public const int PASSKEY_MAX_SIZE = 64;
            public const int PASSPHRASE_MAX_SIZE = 64;

            /// <summary>
            /// The value fits in 16 bits, the same width as the UInt16 HeaderInfo field of
            /// S_CFSETTINGS.
            /// </summary>
            public const int SETTINGS_HEADER = 0x5A5B;

            /// <summary>
            /// Length of every address, netmask, gateway and DNS buffer that the CreateObject
            /// methods in this file allocate.
            /// </summary>
            public const int INET_ADDR_MAX_SIZE = 16;


            /// <summary>
            /// Subtype values 0 and 1 for the byte SubType field of S_CFEXTENDER.
            /// </summary>
            public const int CF_EXTENDERSUBTYPE_BASIC = 0;
            public const int CF_EXTENDERSUBTYPE_ADVANCED = 1;

            /// <summary>
            /// Length of the bssid array that S_CFWIFITUNING.CreateObject allocates.
            /// </summary>
            public const int BSSID_MAX_SIZE = 6;
            #endregion
            #region public constants
            /// <summary>
            /// Root kind values 0–2. They are distinct from the root object type codes 150–152
            /// further down.
            /// </summary>
            public const int CF_ROOT_TYPE_ABS = 0;      /* Absolute root */
            public const int CF_ROOT_TYPE_SYS = 1;      /* System root */
            public const int CF_ROOT_TYPE_USR = 2;      // user

            /// <summary>
            /// Firm key IDs 4–7 are consecutive, but the fifth is 30. Code that walks the firm keys
            /// cannot derive the IDs as 4 plus an index. All of these IDs fit the byte KeyID field
            /// of the key structs.
            /// </summary>
            public const int CF_KEYID_FIRMKEY1 = 4;  /* first soft/firm key */
            public const int CF_KEYID_FIRMKEY2 = 5;  /* second soft/firm key */
            public const int CF_KEYID_FIRMKEY3 = 6;  /* third soft/firm key */
            public const int CF_KEYID_FIRMKEY4 = 7;  /* fourth soft/firm key */
            // and a fifth firm key added for the P7200
            public const int CF_KEYID_FIRMKEY5 = 30; /* Fifth soft/firm key */

            /// <summary>
            /// The values 100–111 are listed out of numeric order, with 108–110 ahead of 104. Each
            /// value is still used only once.
            /// </summary>
            public const int CF_MSC_STRING = 100;
            public const int CF_MSC_ARRAY = 101;
            public const int CF_MSC_SETTINGS = 102;
            public const int CF_MSC_SOUND = 103;
            public const int CF_FILE = 108;
            public const int CF_ETHERNETCONFIG = 109;
            public const int CF_IPCONF_EXT = 110;
            public const int CF_MSC_PORT = 104;
            public const int CF_MSC_ACTIONLIST = 105;
            public const int CF_MSC_FONT = 106;
            public const int CF_MSC_SCRIPT = 107;
            public const int CF_WIFITUNING = 111;

            /// <summary>
            /// Type codes 125–127 for test records.
            /// </summary>
            public const int CF_TST_TEST = 125;
            public const int CF_TST_BOOLEANTEST = 126;
            public const int CF_TST_VARIABLETEST = 127;

            /// <summary>
            /// Type codes for the root object records, kept apart from the CF_ROOT_TYPE kind values
            /// above.
            /// </summary>
            public const int CF_ROOT_ROOT = 150;
            public const int CF_ROOT_USERROOT = 151;
            public const int CF_ROOT_SYSTEMROOT = 152;

            /// <summary>
            /// Type codes for hard and firm key records. The record shapes are S_CFHARDKEY and
            /// S_CFFIRMKEY.
            /// </summary>
            public const int CF_KEY_HARDKEY = 175;
            public const int CF_KEY_FIRMKEY = 176;

            public const int CF_IMG_IMAGE = 200;
            public const int CF_IMG_BITMAP = 201;
            public const int CF_IMG_PNG = 202;  // also includes SVG object in CF1.3

            /// <summary>
            /// Action codes 300–308 are declared out of order, with 308 before 306. Of the codes
            /// that have a struct in this file, every 350-range record embeds S_CFFUNCTION, and so
            /// does S_CFDELAY, which is code 306.
            /// </summary>
            public const int CF_ACT_ACTION = 300;
            public const int CF_ACT_CONDITION = 301;
            public const int CF_ACT_BUTTONALIAS = 302;
            public const int CF_ACT_KEYALIAS = 303;
            public const int CF_ACT_SPECIALACTION = 304;
            public const int CF_ACT_JUMPALIAS = 305;
            public const int CF_ACT_ACTIVITYALIAS = 308;
            public const int CF_ACT_DELAY = 306;
            public const int CF_ACT_SOUNDACTION = 307;
            public const int CF_ACT_FUNCTION = 350;
            public const int CF_ACT_IRCODE = 351;
            public const int CF_ACT_DBCODE = 352;
            public const int CF_ACT_RELAYACTION = 353;
            public const int CF_ACT_SERIALCOMMAND = 354;
            public const int CF_ACT_IOCOMMAND = 355;
            public const int CF_ACT_CONTROLFLOW = 356;
            public const int CF_ACT_BOOLEANSTATEMENT = 357;
            public const int CF_ACT_HEXIRCODE = 358;
            public const int CF_ACT_ECFIRCODE = 359;

            /// <summary>
            /// Labelled object codes 400–408 are declared out of numeric order, with 407 and 408
            /// before 402.
            /// </summary>
            public const int CF_LAB_LABELLEDOBJECT = 400;
            public const int CF_LAB_DEVICE = 401;
            public const int CF_LAB_SERIALDEVICE = 407;
            public const int CF_LAB_IRDEVICE = 408;
            public const int CF_LAB_EXTENDER = 402;
            public const int CF_LAB_PAGE = 403;
            public const int CF_LAB_ACTIVITY = 404;
            public const int CF_LAB_CESERVER = 405;
            public const int CF_LAB_LUTRON = 406;

            /// <summary>
            /// Type codes 500–510 for visual object records. The button struct embeds
            /// S_CFVISUALOBJECT.
            /// </summary>
            public const int CF_VIS_VISUALOBJECT = 500;
            public const int CF_VIS_BUTTON = 501;
            public const int CF_VIS_SCROLLBUTTON = 502;
            public const int CF_VIS_SCROLLBAR = 503;
            public const int CF_VIS_SLIDERBAR = 504;
            public const int CF_VIS_LISTBOX = 505;
            public const int CF_VIS_PROGRESSBAR = 506;
            public const int CF_VIS_PANEL = 507;
            public const int CF_VIS_STATUSFIELD = 508;
            public const int CF_VIS_SYSTEMCHECKBOX = 509;
            public const int CF_VIS_FRAME = 510;

            /// <summary>
            /// Status field kinds form their own value space, separate from the type codes. The
            /// numbering has gaps at 12–15, 17 and 18, so a range check on 1–34 would also accept
            /// unused values.
            /// </summary>
            public const int CF_STATUSFIELD_TIME = 1;
            public const int CF_STATUSFIELD_DATE = 2;
            public const int CF_STATUSFIELD_PAGENR = 3;
            public const int CF_STATUSFIELD_NROFPAGES = 4;
            public const int CF_STATUSFIELD_IRWIDGET = 5;
            public const int CF_STATUSFIELD_BATTERYLOW = 6;
            public const int CF_STATUSFIELD_BATTERYLEVEL = 7;
            public const int CF_STATUSFIELD_WIFILEVEL = 8;
            public const int CF_STATUSFIELD_USBSTATUS = 9;
            public const int CF_STATUSFIELD_ONOFFSTATUS = 10;
            public const int CF_STATUSFIELD_LUTRONONOFFSTATUS = 11;

            public const int CF_STATUSFIELD_LCDTIMEOUT = 16;
            public const int CF_STATUSFIELD_PAGENUMBER = 19;
            public const int CF_STATUSFIELD_MODULENAME = 20;
            public const int CF_STATUSFIELD_BACKLIGHTTIMEOUT = 21;
            public const int CF_STATUSFIELD_BEEPVOLUME = 22;
            public const int CF_STATUSFIELD_DAY = 23;
            public const int CF_STATUSFIELD_MONTH = 24;
            public const int CF_STATUSFIELD_YEAR = 25;
            public const int CF_STATUSFIELD_MODE = 26;
            public const int CF_STATUSFIELD_MESSAGE = 27;
            public const int CF_STATUSFIELD_VERSIONINFO = 28;
            public const int CF_STATUSFIELD_ACTIONSTATUS = 29;
            public const int CF_STATUSFIELD_2WAYINFO = 30;
            public const int CF_STATUSFIELD_PAGENAME = 31;
            public const int CF_STATUSFIELD_DATETIME = 32;
            public const int CF_STATUSFIELD_FREEMEMORY = 33;
            public const int CF_STATUSFIELD_LCDCONTRAST = 34;

            /// <summary>
            /// Extension bits are defined per record kind, so one value can mean different things
            /// on different records; 0x0001 is the script bit for hard keys, activities, pages,
            /// buttons and panels. Only bits for the same record kind are OR-ed together. For
            /// example, an activity with a script and an action list gets 0x0001 | 0x0010 = 0x0011.
            /// </summary>
            public const int CF_HARDKEY_EXTENSION_MASK_SCRIPT = 0x0001;
            public const int CF_FIRMKEY_EXTENSION_MASK_SCRIPT = 0x0002;
            public const int CF_ACTIVITY_EXTENSION_MASK_SCRIPT = 0x0001;
            public const int CF_CESERVER_EXTENSION_MASK_PLAYERZONE = 0x0002;
            public const int CF_PAGE_EXTENSION_MASK_SCRIPT = 0x0001;
            public const int CF_SETTINGS_EXTENSION_MASK_DNS = 0x0001;
            public const int CF_SETTINGS_EXTENSION_MASK_ETHERNET_CONFIG = 0x0002;
            public const int CF_BUTTON_EXTENSION_MASK_SCRIPT = 0x0001;
            public const int CF_PANEL_EXTENSION_MASK_SCRIPT = 0x0001;
            public const int CF_SETTINGS_EXTENSION_MASK_WIFI_TUNING = 0x0004;
            public const int CF_USERROOT_EXTENSION_MASK_FONTS = 0x0001;
            public const int CF_USERROOT_EXTENSION_MASK_SCRIPTLIBS = 0x0002;
            public const int CF_ACTIVITY_EXTENSION_MASK_BACKGROUND = 0x0008;
            public const int CF_ACTIVITY_EXTENSION_MASK_ACTIONLIST = 0x0010;
            public const int CF_ACTIVITY_EXTENSION_MASK_ROTARYACTIONLIST = 0x0020;
            public const int CF_ACTIVITY_EXTENSION_MASK_AUTOSCRIPT = 0x0040;
            public const int CF_CESERVER_EXTENSION_MASK_ACTIONLIST = 0x0004;
            public const int CF_LIGHTING_EXTENSION_MASK_ACTIONLIST = 0x0002;
            public const int CF_VISUALOBJECT_EXTENSION_MASK_BOLDITALIC = 0x0002;
            public const int CF_SERIALCOMMAND_EXTENSION_MASK_DEVICE = 0x0001;
            public const int CF_SERIALCOMMAND_EXTENSION_MASK_WHILEPRESSED = 0x0002;
            public const int CF_IRCODE_EXTENSION_MASK_DEVICE = 0x0001;
            public const int CF_DBCODE_EXTENSION_MASK_DEVICE = 0x0001;
            public const int CF_FONT_EXTENSION_MASK_FILE = 0x0001;
            public const int CF_FILE_EXTENSION_MASK_TYPED = 0x0001;
            public const int CF_JUMPALIAS_MASK_OVERLAY_TRANSITION = 0x0001;
            public const int CF_SETTINGS_EXTENSION_MASK_DIM_BEHAVIOUR = 0x0008;
            /// <summary>
            /// 0x80 is the highest activity bit here. The overlay bit 0x00000001 belongs to a
            /// separate second-level mask, so it does not clash with the activity script bit of the
            /// same value.
            /// </summary>
            public const int CF_ACTIVITY_EXTENSION_MASK_EXTENSION = 0x00000080;
            public const int CF_ACTIVITY_EXTENDED_EXTENSION_MASK_OVERLAY = 0x00000001;
            #endregion
            #endregion
            /// <summary>
            /// The brand strings are upper case, so text matched against them must use the same
            /// case or be compared case-insensitively.
            /// </summary>
            public const string ESCIENT_BRANDNAME = "ESCIENT";
            public const string IMERGE_BRANDNAME  = "IMERGE";
            public const string MCEPC_BRANDNAME   = "MCEPC";
            public const string LUTRON_BRANDNAME  = "LUTRON";
        }

        #region ------------------------- Interface towards Port---------------------------------------------
        /// <summary>
        /// Shared visual part of buttons. It embeds the labelled-object header first and then adds
        /// font, colours, geometry, image and text-style data. Properties take no space in the
        /// layout, so unAlloc1 directly follows unAlloc. Together, the bitfield byte, unAlloc and
        /// unAlloc1 fill four bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct S_CFVISUALOBJECT
            {
                public S_CFLABELLEDOBJECT cfObj;
                public int cfFont;
                public int TextColor;
                public int TextBGColor;

                /// <summary>
                /// Position and Dimension are embedded structs, so their four bytes each sit inline
                /// at this point in the record.
                /// </summary>
                public CF_Position Position;
                public CF_Dimension Dimension;

                public int cfImages;
                /// <summary>
                /// Bit 0 is Hidden, bits 1–2 are the horizontal alignment, bits 3–4 the vertical
                /// alignment, bit 5 Bold and bit 6 Italic. Bit 7 is never touched by the properties
                /// below.
                /// </summary>
                public byte bitfield_Hidden_HTextAlignment_VTextAlignment_Bold_Italic;

                public byte unAlloc;
                /// <summary>
                /// Any nonzero value sets bit 0. The getter always returns 0 or 1, so setting 5
                /// reads back as 1.
                /// </summary>
                public byte Hidden
                {
                    get
                    {
                        byte result = Convert.ToByte(bitfield_Hidden_HTextAlignment_VTextAlignment_Bold_Italic &
                            0x01);
                        return result;
                    }
                    set
                    {
                        if (value != 0)
                        {
                            bitfield_Hidden_HTextAlignment_VTextAlignment_Bold_Italic |= 0x01;
                        }
                        else
                        {
                            // 0xFE clears only bit 0 and leaves the alignment and style bits as
                            // they were.
                            bitfield_Hidden_HTextAlignment_VTextAlignment_Bold_Italic &= 0xFE;
                        }
                    }
                }
                /// <summary>
                /// Stores a 0–3 value in bits 1–2 and drops higher bits of the input. For example,
                /// RIGHT (2) is stored as (2 &amp; 3) &lt;&lt; 1 = 0x04, and reading gives (0x04
                /// &gt;&gt; 1) &amp; 3 = 2.
                /// </summary>
                public byte HTextAlignment
                {
                    get
                    {
                        byte result = Convert.ToByte((bitfield_Hidden_HTextAlignment_VTextAlignment_Bold_Italic >>
                                        1) & 0x03);
                        return result;
                    }
                    set
                    {
                        // Clearing bits 1–2 with 0xF9 before OR-ing is needed. Without it,
                        // changing the alignment from 1 to 2 would OR the bits together and read
                        // back as 3.
                        bitfield_Hidden_HTextAlignment_VTextAlignment_Bold_Italic &= 0xF9;
                        bitfield_Hidden_HTextAlignment_VTextAlignment_Bold_Italic |= Convert.ToByte((value & 0x03) << 1);
                    }
                }
                /// <summary>
                /// Stores a 0–3 value in bits 3–4. 0xE7 clears them first; for example, TOP (1)
                /// becomes 1 &lt;&lt; 3 = 0x08.
                /// </summary>
                public byte VTextAlignment
                {
                    get
                    {
                        byte result = Convert.ToByte((bitfield_Hidden_HTextAlignment_VTextAlignment_Bold_Italic >>
                                    3) & 0x03);
                        return result;
                    }
                    set
                    {
                        bitfield_Hidden_HTextAlignment_VTextAlignment_Bold_Italic &= 0xE7;
                        bitfield_Hidden_HTextAlignment_VTextAlignment_Bold_Italic |= Convert.ToByte((value & 0x03) << 3);
                    } 
                }
                /// <summary>
                /// Bit 5. Convert.ToInt32(true) is 1, so true sets 0x20 after 0xDF has cleared the
                /// old bit.
                /// </summary>
                public bool Bold
                {
                    get
                    {
                        bool result = Convert.ToBoolean((bitfield_Hidden_HTextAlignment_VTextAlignment_Bold_Italic >> 5) & 0x01);
                        return result;
                    }
                    set
                    {
                        bitfield_Hidden_HTextAlignment_VTextAlignment_Bold_Italic &= 0xDF;
                        bitfield_Hidden_HTextAlignment_VTextAlignment_Bold_Italic |= Convert.ToByte(Convert.ToInt32(value) << 5);
                    }
                }
                /// <summary>
                /// Bit 6. The setter works like Bold, using mask 0xBF and value 0x40.
                /// </summary>
                public bool Italic
                {
                    get
                    {
                        bool result = Convert.ToBoolean((bitfield_Hidden_HTextAlignment_VTextAlignment_Bold_Italic >> 6) & 0x01);
                        return result;
                    }
                    set
                    {
                        bitfield_Hidden_HTextAlignment_VTextAlignment_Bold_Italic &= 0xBF;
                        bitfield_Hidden_HTextAlignment_VTextAlignment_Bold_Italic |= Convert.ToByte(Convert.ToInt32(value) << 6);
                    }
                }

                public ushort unAlloc1;
            }

            //CF_Position

            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct CF_Position
            {
                /// <summary>
                /// With Pack = 1 the layout is four bytes, and y comes before x. Filling the fields
                /// in x, y order would swap the coordinates in the stored bytes.
                /// </summary>
                public ushort y;
                public ushort x;
            }
            //CF_Dimension
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct CF_Dimension
            {
                /// <summary>
                /// Height comes before Width in the four-byte layout.
                /// </summary>
                public ushort Height;
                public ushort Width;
            }

            //S_CFIP_CONF
            public struct S_CFIP_CONF
            {
                /// <summary>
                /// Has no StructLayout attribute. The three address arrays stay null until
                /// CreateObject runs.
                /// </summary>
                public S_CFOBJECT Object;
                public byte[] address; 
                public byte[] netmask; 
                public byte[] gateway; 
                /// <summary>
                /// Each call allocates new zero-filled buffers of INET_ADDR_MAX_SIZE (16) bytes,
                /// which replaces anything stored before. Because this is a struct, the call must
                /// be made on the stored variable; calling it on a copy leaves the original arrays
                /// null.
                /// </summary>
                public void CreateObject()
                {
                    address = new byte[ConfigConstants.INET_ADDR_MAX_SIZE];
                    netmask = new byte[ConfigConstants.INET_ADDR_MAX_SIZE];
                    gateway = new byte[ConfigConstants.INET_ADDR_MAX_SIZE];
                }
            }

            /// <summary>
            /// Extends the plain IP configuration with a dhcp byte and a fourth 16-byte DNS buffer.
            /// dummy1 and dummy2 are filler fields.
            /// </summary>
            public struct S_CFIP_CONF_EXT
            {
                public S_CFOBJECT Object;
                public byte dhcp;
                public byte[] address;
                public byte[] netmask;
                public byte[] gateway;
                public byte[] dns;
                public Int16 dummy1;
                public byte dummy2;
                public void CreateObject()
                {
                    address = new byte[ConfigConstants.INET_ADDR_MAX_SIZE];
                    netmask = new byte[ConfigConstants.INET_ADDR_MAX_SIZE];
                    gateway = new byte[ConfigConstants.INET_ADDR_MAX_SIZE];
                    dns = new byte[ConfigConstants.INET_ADDR_MAX_SIZE];
                }
            }

            //S_CFWIFI
            public struct S_CFWIFI
            {
                public S_CFOBJECT Object;
                /// <summary>
                /// Null until CreateObject gives it ESSID_MAX_SIZE bytes.
                /// </summary>
                public byte[] essid; //33
                public byte channel;
                public byte dhcp;
                public byte mode;
                public byte encryption;
                public byte encryptionKeyType;
                public UInt16 paddingBytes;
                public byte[] passkey;
                public byte[] passphrase;
                /// <summary>
                /// Embedded by value. Its own arrays are allocated through the CreateObject chain
                /// below, not by assigning this field.
                /// </summary>
                public S_CFIP_CONF ip_config;
                /// <summary>
                /// Allocates 33 + 64 + 64 bytes of Wi-Fi buffers, then three 16-byte buffers in the
                /// nested ip_config. Calling ip_config.CreateObject on the field itself, not on a
                /// copy, is what makes those arrays stick.
                /// </summary>
                public void CreateObject()
                {
                    this.essid  = new byte[ConfigConstants.ESSID_MAX_SIZE];
                    this.passkey = new byte[ConfigConstants.PASSKEY_MAX_SIZE];
                    this.passphrase = new byte[ConfigConstants.PASSPHRASE_MAX_SIZE];
                    ip_config.CreateObject();   
                }
            }

            //S_CFSETTINGS
            public struct S_CFSETTINGS
            {
                /// <summary>
                /// Device settings record. It embeds the complete S_CFWIFI by value, with its own
                /// nested IP configuration, and keeps the DNS buffer separate in
                /// WiFiNetworkConfig_dns.
                /// </summary>
                public S_CFOBJECT Object;
                public UInt16 HeaderInfo;
                public byte LCDTimeOut;
                public byte LCDBacklightBrightness;
                public byte KeyBacklightTimeOut;
                public byte KeyBacklightBrightness; 
                public byte GeneralVolume;
                public byte ButtonVolume;
                public byte TimeFormat;
                public byte TimeZone;
                public byte DayLightSavingTime;
                public byte TiltSensorMode;
                public byte AnimationMode;
                public byte CurrentLanguageIndex;   // Current Language
                public byte FirmKeysBehaviour;
                public byte CursorKeysBehaviour;
                /// <summary>
                /// Two CF_Position values, each stored y-first.
                /// </summary>
                public CF_Position UserAreaTop;
                public CF_Position UserAreaBottom;
                public S_CFWIFI WiFiNetworkConfig;
                public int WiFiTimeOut;
                public int ProjectName;
                public byte[] WiFiNetworkConfig_dns;
                public int EthernetConfig;
                public int WifiTuning;
                public byte DimBehaviour;
                public byte unAlloc1;
                public Int16 unAlloc2;
                
                /// <summary>
                /// Assigning a new S_CFWIFI resets every Wi-Fi field to its default before the
                /// buffers are allocated. Calling this on a settings record that is already filled
                /// therefore wipes its Wi-Fi data. It then allocates the 16-byte DNS buffer.
                /// </summary>
                public void CreateObject()
                {
                    WiFiNetworkConfig = new S_CFWIFI();
                    WiFiNetworkConfig.CreateObject();

                    this.WiFiNetworkConfig_dns = new byte[ConfigConstants.INET_ADDR_MAX_SIZE];
                }
            }
            
            //S_CFROOT
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct S_CFROOT
            {
                /// <summary>
                /// Root record. Sequential layout with Pack = 1 places the header, the eight
                /// signature bytes, the version bytes, filler and the two ints back to back.
                /// </summary>
                public S_CFOBJECT Object;

                //data fields only
                private byte sig0;
                private byte sig1;
                private byte sig2;
                private byte sig3;
                private byte sig4;
                private byte sig5;
                private byte sig6;
                private byte sig7;

                /// <summary>
                /// The getter builds a new array on every read, so changing the returned array does
                /// not change the struct; the result has to be assigned back. The setter reads
                /// indices 0–7. A longer array has its extra bytes ignored. A shorter one throws
                /// IndexOutOfRangeException after the earlier bytes have already been stored, and
                /// null throws NullReferenceException.
                /// </summary>
                public byte[] Signature
                {
                    get
                    {
                        byte[] res = 
                        {
                            sig0,  sig1,  sig2,  sig3,
                            sig4,  sig5,  sig6,  sig7
                        };
                        return res;
                    }
                    set
                    {
                        sig0 = value[0];
                        sig1 = value[1]; 
                        sig2 = value[2];
                        sig3 = value[3];
                        sig4 = value[4];
                        sig5 = value[5];
                        sig6 = value[6];
                        sig7 = value[7];
                    }
                }
                /// <summary>
                /// The minor version comes before the major in the layout, followed by two filler
                /// bytes.
                /// </summary>
                public byte CF_Version_Minor;
                public byte CF_Version_Major;
                public UInt16 unAlloc;
                public int OemId; // keyvalue
                public int ProductId; // keyvalue
            }
            /// <summary>
            /// Has no StructLayout attribute. bssid stays null until CreateObject allocates
            /// BSSID_MAX_SIZE (6) bytes.
            /// </summary>
            public struct S_CFWIFITUNING
            {
                public S_CFOBJECT Object;
                public byte interfaceIndex;     // to a possible extension: multiple radio interfaces
                public byte wifiBitmask;        // bitfields
                public UInt16 scanTime;
                public UInt32 channelMask;
                public UInt32 rescanInterval;
                public byte[] bssid;
                public byte roamingMode;
                public byte region;
                public void CreateObject()
                {
                    bssid = new byte[ConfigConstants.BSSID_MAX_SIZE];
                }
            }
        #endregion
        #region ------------------------- C O M M A N D---------------------------
        /// <summary>
        /// Header followed by a data-type code, an element count and the element values.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFARRAY
        {
            public S_CFOBJECT Object;
            public UInt16 TypeOfData;
            public UInt16 NrOfElements;
            public int[] Element;
            /// <summary>
            /// Assigns all four fields, as a struct constructor must. A negative count makes new
            /// int[] throw, and that error is rethrown as ConfigBinaryWriterException carrying the
            /// original message and the count. In the default unchecked context, counts above 65535
            /// are truncated by the ushort cast, so 70000 stores NrOfElements 4464 while Element
            /// keeps 70000 slots. new S_CFARRAY() without an argument skips this constructor and
            /// leaves Element null.
            /// </summary>
            public S_CFARRAY(int numberOfElements)
            {
                try
                {
                    Object = new S_CFOBJECT();
                    TypeOfData = 0;
                    Element = new int[numberOfElements];
                    NrOfElements = (ushort)numberOfElements;
                }
                catch (Exception ex)
                {
                    // ex.Message is passed as an argument, not as part of the format string, so
                    // braces inside the message cannot break string.Format.
                    throw new ConfigBinaryWriterException("{0}\nException in S_CFARRAY constructor, 'numberOfElements' = {1}",
                        ex.Message, numberOfElements);
                }
            }
        }
       
        /// <summary>
        /// Image header. The byte IsTransparent, the byte unAlloc and the UInt16 unAlloc1 together
        /// fill four bytes between Size and cfData.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFIMAGE
        {
            public S_CFOBJECT Object;
            public int Size;
            public byte IsTransparent;
            public byte unAlloc;
            public UInt16 unAlloc1;
            public int cfData;
        }
        /// <summary>
        /// Starts with the image header and then adds a transparency colour.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFBITMAP
        {
            public S_CFIMAGE Image;
            public int TransparencyColor;
        }
        /// <summary>
        /// Has no layout attribute. It consists of the image header alone.
        /// </summary>
        public struct S_CFJPG
        {
            public S_CFIMAGE Image;
        }
        /// <summary>
        /// Device record that adds four int fields after the labelled-object header.
        /// </summary>
        public struct S_CFDEVICE
        {
            public S_CFLABELLEDOBJECT LabelledObject;
            public int cfExtender;
            public int cfPort;

            public int cfScriptName;
            public int cfFunctions;
        }
        /// <summary>
        /// Function-based record. IrType and unAlloc fill two bytes ahead of the UInt16 Size, and
        /// PaddingBytes follows Duration so that cfDevice starts after a four-byte group.
        /// </summary>
        public struct S_CFIRCODE
        {
            public S_CFFUNCTION Function;

            public byte IrType;
            public byte unAlloc;
            public UInt16 Size;
            public int cfData;
            public UInt16 Duration;
            public UInt16 PaddingBytes;
            public int cfDevice;
        }

        /// <summary>
        /// Function-based record. Its two UInt16, two byte and one UInt16 fields come before
        /// cfDevice.
        /// </summary>
        public struct S_CFDBCODE
        {
            public S_CFFUNCTION Function;

            public UInt16 UDP_BrandId;
            public UInt16 UDP_CodeSetId;
            public byte UDP_DeviceId;
            public byte UDP_FunctionId;
            public UInt16 Duration;
            public int cfDevice;
        }

        /// <summary>
        /// Function-based record. The statement type, the state and two padding bytes fill four
        /// bytes ahead of TimeOut.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFIOCOMMAND
        {
            public S_CFFUNCTION Statement;

            public byte IOStatementType;
            public byte State;
            public UInt16 PaddingBytes;
            public UInt32 TimeOut;
        }
        /// <summary>
        /// S_CFBUTTON_WITHOUTSCRIPT below has the same fields in the same order up to cfActionList
        /// and ends there. The two layouts differ only by the trailing cfScriptName and cfScript
        /// ints, which are eight bytes with Pack = 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFBUTTON
        {
            public  S_CFVISUALOBJECT VisualObject;
            /// <summary>
            /// Holds one of the CF_BUTTON_* subtype values 0–2. unAlloc and Gid complete the
            /// four-byte group.
            /// </summary>
            public byte SubType;
            public byte unAlloc;
            public UInt16 Gid;
            public int TextColorPressed;
            public int TextBGColorPressed;
            public int cfActionList;
            public int cfScriptName;
            public int cfScript;
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFBUTTON_WITHOUTSCRIPT
        {
            public S_CFVISUALOBJECT VisualObject;
            public byte SubType;
            public byte unAlloc;
            public UInt16 Gid;
            public int TextColorPressed;
            public int TextBGColorPressed;
            public int cfActionList;
        }
        /// <summary>
        /// Has no access modifier, so this nested struct is private to ConfigBinaryWriter and
        /// usable only inside its partial parts.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct S_CFPAGE
        {
            public S_CFLABELLEDOBJECT LabelledObject;
            /// <summary>
            /// The low nibble holds SubType (0–15) and bit 4 holds Hidden. Bits 5–7 are kept
            /// unchanged by both setters.
            /// </summary>
            public byte SubType_Hidden;
            public byte unAlloc;
            public UInt16 unAlloc1;
            public int cfItems;
            public int cfFirmKeys;
            public int cfScriptName;
            public int cfScript;
            public uint RepeatTimerValue;
            /// <summary>
            /// Values above 15 lose their high bits, so setting 18 stores 2. 0xF0 clears only the
            /// low nibble, which preserves Hidden.
            /// </summary>
            public byte SubType
            {
                get
                {
                    byte result = Convert.ToByte(SubType_Hidden & 0x0F);
                    return result;
                }
                set
                {
                    SubType_Hidden &= 0xF0;
                    SubType_Hidden |= Convert.ToByte(value & 0x0F);
                }
            }
            /// <summary>
            /// Only bit 0 of the value is used, so setting 2 clears the flag. This differs from
            /// S_CFVISUALOBJECT.Hidden, where any nonzero value sets it. 0xEF clears bit 4 before
            /// the OR.
            /// </summary>
            public byte Hidden
            {
                get
                {
                    byte result = Convert.ToByte((SubType_Hidden >> 4) & 0x01);
                    return result;
                }
                set
                {
                   SubType_Hidden &= 0xEF;
                   SubType_Hidden |= Convert.ToByte((value & 0x01) << 4);
                }
            }
        }
        
        /// <summary>
        /// Hard key record: the header, a key ID byte with filler, Gid, and then action list and
        /// script ints. The variant that follows ends after cfActionList.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFHARDKEY
        {
            public S_CFOBJECT Object;
            public byte KeyID;
            public byte unAlloc;
            public UInt16 Gid;
            public int cfActionList;
            public int cfScript;
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFHARDKEY_WITHOUTSCRIPT
        {
            public S_CFOBJECT Object;
            public byte KeyID;
            public byte unAlloc;
            public UInt16 Gid;
            public int cfActionList;
        }
        /// <summary>
        /// Private nested struct. It embeds the script-less hard key and appends its own cfScript
        /// after the label and button ints, so the script int comes last and not inside the
        /// hard-key part.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct S_CFFIRMKEY
        {
            public S_CFHARDKEY_WITHOUTSCRIPT HardKey;
            public int cfLabel;
            public int cfFirmKeyButton;
            public int cfScript;
        }   
        
        /// <summary>
        /// Activity record. SubType_Hidden uses the same packing as S_CFPAGE, a low-nibble subtype
        /// and bit 4 for hidden, and the unAlloc, width and height bytes complete its four-byte
        /// group. width and height are bytes, so each is limited to 0–255.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFACTIVITY
        {
            public S_CFLABELLEDOBJECT LabelledObject;
            public int cfHardKeys;
            public int cfPages;
            public byte SubType_Hidden;
            public byte unAlloc;
            public byte width;
            public byte height;
            public int cfScriptName;
            public int cfScript;
            public int cfActionList;
            public int cfBackground;
            public int cfRotaryCCWActionList;
            public int cfRotaryCWActionList;
            public int cfScriptLibraries;
            public UInt32 cfExtension;
            public int cfOverlay;

            /// <summary>
            /// Same masking as S_CFPAGE.SubType: only the low nibble is stored, and the Hidden bit
            /// is preserved.
            /// </summary>
            public byte SubType
            {
                get
                {
                    byte result = Convert.ToByte(SubType_Hidden & 0x0F);
                    return result;
                }
                set
                {
                    SubType_Hidden &= 0xF0;
                    SubType_Hidden |= Convert.ToByte(value & 0x0F);
                }
            }
            /// <summary>
            /// Same as S_CFPAGE.Hidden: only bit 0 of the value counts, stored at bit 4.
            /// </summary>
            public byte Hidden
            {
                get
                {
                    byte result = Convert.ToByte((SubType_Hidden >> 4) & 0x01);
                    return result;
                }
                set
                {
                    SubType_Hidden &= 0xEF;
                    SubType_Hidden |= Convert.ToByte((value & 0x01) << 4);
                }
            }
        }
        /// <summary>
        /// Same fields as the start of S_CFACTIVITY, ending after height, with no script, action
        /// list, background, extension or overlay ints.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFACTIVITY_WITHOUTSCRIPT
        {
            public S_CFLABELLEDOBJECT LabelledObject;
            public int cfHardKeys;
            public int cfPages;
            public byte SubType_Hidden;
            public byte unAlloc;
            public byte width;
            public byte height;
            public byte SubType
            {
                get
                {
                    byte result = Convert.ToByte(SubType_Hidden & 0x0F);
                    return result;
                }
                set
                {
                    SubType_Hidden &= 0xF0;
                    SubType_Hidden |= Convert.ToByte(value & 0x0F);
                }
            }
            public byte Hidden
            {
                get
                {
                    byte result = Convert.ToByte((SubType_Hidden >> 4) & 0x01);
                    return result;
                }
                set
                {
                    SubType_Hidden &= 0xEF;
                    SubType_Hidden |= Convert.ToByte((value & 0x01) << 4);
                }
            }
        }
        /// <summary>
        /// Embeds the script-less activity by value and then adds network and naming data.
        /// IpAddress stays null until CreateObject.
        /// </summary>
        public struct S_CFCESERVER
        {
            public S_CFACTIVITY_WITHOUTSCRIPT Activity;
            public byte[] IpAddress;
            public UInt16 PortNumber;
            public UInt16 unAlloc;
            public int ServerName;
            public int Brand;
            public int PlayerName;
            public int cfActionList;
            public void CreateObject()
            {
                // Allocates a new zero-filled INET_ADDR_MAX_SIZE buffer. Calling it again discards
                // the old address.
                IpAddress = new byte[ConfigConstants.INET_ADDR_MAX_SIZE];
            }
        }
           
        /// <summary>
        /// Labelled record with an address buffer, a ports int and a subtype byte that takes a
        /// CF_EXTENDERSUBTYPE_* value. The two UnAlloc fields complete the four-byte group.
        /// </summary>
        public struct S_CFEXTENDER
        {
            public S_CFLABELLEDOBJECT LabelledObject;
            public byte[] IpAddress;
            public int cfPorts;
            public byte SubType;
            public byte UnAlloc;
            public UInt16 UnAlloc1;
            public void CreateObject()
            {
                IpAddress = new byte[ConfigConstants.INET_ADDR_MAX_SIZE];
            }
        }
        #endregion

        #region -------------------------- S C R I P T ---------------------------
        /// <summary>
        /// Header followed by a single cfActions int.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFACTIONLIST
        {
            public S_CFOBJECT Object;
            public int cfActions;
        }
        /// <summary>
        /// File record. The UInt16 file type and UInt16 unAlloc together fill the last four bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFFILE
        {
            public S_CFOBJECT Object;
            public int cfFilename;
            public UInt32 Size;
            public int cfData;
            public UInt16 cfFileType;
            public UInt16 unAlloc;
        }
        /// <summary>
        /// Font record. Size is a byte, so sizes are limited to 0–255, and the two unAlloc fields
        /// fill out the group before FontFile.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFFONT
        {
            public S_CFOBJECT Object;
            public int cfName;
            public byte Size;
            public byte unAlloc;
            public UInt16 unAlloc1;
            public int FontFile;
        }
        /// <summary>
        /// Common front part of the function-based commands. PortNumber and the three padding bytes
        /// make four bytes, so the fields that each command adds start after a four-byte group.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFFUNCTION
        {
            public S_CFOBJECT Action;
            public int Name;
            public int cfExtender;
            public byte PortNumber;
            public byte PaddingByte;
            public UInt16 PaddingBytes;
        }

        /// <summary>
        /// Combines two conditional statement ints, while S_CFCONTROLFLOW below holds one. Both use
        /// the same type byte plus three padding bytes after the function part.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFBOOLEANSTATEMENT
        {
            public S_CFFUNCTION Statement;
            public byte BooleanStatementType;
            public byte PaddingByte;
            public UInt16 PaddingBytes;
            public int cfFirstConditionalStatement;
            public int cfSecondConditionalStatement;
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFCONTROLFLOW
        {
            public S_CFFUNCTION Statement;
            public byte ControlFlowStatementType;
            public byte PaddingByte;
            public UInt16 PaddingBytes;
            public int cfConditionalStatement;

        }
        /// <summary>
        /// Serial command record. The line settings are single bytes, and the whilePressed flag
        /// sits in bit 0 of bitfield_whilePressed, followed by three filler bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFSERIALCOMMAND
        {
            public S_CFFUNCTION Statement;
            public byte Speed;
            public byte DataBits;
            public byte Parity;
            public byte StopBits;
            public byte SerialStatementType;
            public byte PaddingByte;
            public UInt16 Length;
            public UInt32 Expire;
            public UInt32 Ttl;
            public UInt16 Delay;
            public UInt16 DataSize;
            public UInt32 TimeOut;
            public UInt32 Count;
            public int cfData;
            public int cfDevice;
            public byte bitfield_whilePressed;
            /// <summary>
            /// Convert.ToByte(bool) yields 1 or 0. 0xFE clears bit 0 first, so false really clears
            /// the flag, and bits 1–7 are left as they were.
            /// </summary>
            public bool WhilePressed
            {
                get
                {
                    bool result = Convert.ToBoolean(bitfield_whilePressed & 0x01);
                    return result;
                }
                set
                {
                    bitfield_whilePressed &= 0xFE;
                    bitfield_whilePressed |= Convert.ToByte(value);
                }
            }
            public byte unAlloc;
            public Int16 unAlloc1;
        }
        /// <summary>
        /// Function part followed by an int Duration.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFDELAY
        {
            public S_CFFUNCTION Function;
            public int Duration;
        }
        /// <summary>
        /// Alias records start with the header in a field named Action, then activity and button
        /// ints.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFBUTTONALIAS
        {
            public S_CFOBJECT Action;
            public int cfActivity;
            public int cfButton;
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFACTIVITYALIAS
        {
            public S_CFOBJECT Action;
            public int cfActivity;
        }

        /// <summary>
        /// Activity int, then the KeyId and Behaviour bytes with two filler bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFKEYALIAS
        {
            public S_CFOBJECT Action;
            public int cfActivity;
            public byte KeyId;
            public byte Behaviour;
            public Int16 unAlloc;
        }
        /// <summary>
        /// Activity and page ints, then one-byte overlay and transition values and two filler
        /// bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFJUMPALIAS
        {
            public S_CFOBJECT Action;
            public int cfActivity;
            public int cfPage;
            public byte overlay;
            public byte transition;
            public Int16 unAlloc;
        }
        #endregion
        /// <summary>
        /// Formats the message when the exception is built. If the format string has a placeholder
        /// with no matching argument, string.Format throws FormatException instead of this
        /// exception being created.
        /// </summary>
        public class ConfigBinaryWriterException : Exception
        {
            public ConfigBinaryWriterException(string format, params object[] list)
                : base(string.Format(format, list))
            {
            }
        }

        /// <summary>
        /// ILog implementation that writes only errors, one line each, to the given StreamWriter.
        /// Info messages are discarded. It never flushes or closes the writer, so the caller owns
        /// it and must flush or close it for the lines to reach the file.
        /// </summary>
        public class CFmessageLog : ILog
        {
            private StreamWriter messageLogfile;

            public CFmessageLog(StreamWriter messageLogfile)
            {
                this.messageLogfile = messageLogfile;
            }

            public void ShowError(string msg)
            {
              // A null writer is accepted, and errors are then silently dropped.
              if(messageLogfile != null)
                {
                  messageLogfile.WriteLine(msg);
                }
            }
            public void ShowInfo(string msg)
            {
            }
            /// <summary>
            /// string.Format runs only when a writer is present, so with a null writer even a
            /// mismatched format string does not throw.
            /// </summary>
            public void ShowError(string format, params object[] list)
            {
                if(messageLogfile != null)
                {
                    messageLogfile.WriteLine(string.Format(format, list));
                }
              }
            public void ShowInfo(string format, params object[] list)
            {
            }
        }

        /// <summary>
        /// Values 0–2 fit the two-bit HTextAlignment field of S_CFVISUALOBJECT. The bit value 3 has
        /// no name here.
        /// </summary>
        public enum ConfigHorizontalTextalignment
        {
            CF_TEXTALIGNMENT_CENTER = 0,
            CF_TEXTALIGNMENT_LEFT   = 1,
            CF_TEXTALIGNMENT_RIGHT  = 2
        }

		/// <summary>
		/// Values 0–2 fit the two-bit VTextAlignment field, at bits 3–4 of the visual object's
		/// bitfield byte.
		/// </summary>
		public enum ConfigVerticalTextalignment
		{
			CF_TEXTALIGNMENT_CENTER = 0,
			CF_TEXTALIGNMENT_TOP    = 1,
			CF_TEXTALIGNMENT_BOTTOM = 2
		}

        /// <summary>
        /// Holds exactly one S_CFDEVICE by value in the field cdDevice.
        /// </summary>
        public struct S_CFIRDEVICE
        {
            public S_CFDEVICE cdDevice;
        }
        /// <summary>
        /// Unlike S_CFWIFI, which embeds a whole S_CFIP_CONF, this record holds ip_config as an
        /// int. The index and enabled bytes plus the Int16 dummy fill four bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFETHERNETCONFIG
        {
            public S_CFOBJECT Object;
            public int ip_config;
            public byte interfaceIndex;
            public byte enabled;
            public Int16 dummy;
        }
	}
}
