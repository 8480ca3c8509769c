/*
 * Declares, as nested types of ConfigBinaryWriter, the enums and fixed-layout structs used to
 * describe objects in the binary configuration format. Most structs are sequential with Pack = 1,
 * so each field starts where the previous one ends. The S_CFOBJECT header is embedded as the first
 * field of many others, and larger structs nest S_CFROOT, S_CFVISUALOBJECT, S_CFIMAGE or
 * S_CFACTIVITY_WITHOUTSCRIPT the same way. The enums supply the codes that the byte and ushort
 * fields hold.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Zentevik.Pronto.Editor.BinaryTranslate {
    public partial class ConfigBinaryWriter {

        public enum enumIRcodeType { IRTYPE_ECF = 0x00, IRTYPE_HEX = 0x01 };
        public enum enumExtenderType { EXTENDER_TYPE_BASIC = 0x00, EXTENDER_TYPE_ADVANCED = 0x01 };
        /// <summary>
        /// Numbering starts at 0x01, and the largest value is 0x05, so each one fits in the byte
        /// field S_CFPORT.PortType after a cast.
        /// </summary>
        public enum enumPortType {PORT_TYPE_SERIAL=0x01, PORT_TYPE_RELAY = 0x02, PORT_TYPE_POWERSENSE=0x03, PORT_TYPE_IRPORT=0x04, PORT_TYPE_ETHERNET=0x05};
        public enum enumConversionError {CONVERSION_ERROR_UNSUPPORTED_ELEMENTS = 0 , CONVERSION_ERROR_UNSUPPORTED_IMAGE=0x01 };

        /// <summary>
        /// The Gid fields of S_CFSTATUSFIELD and S_CFPANEL are ushort, so every value here must
        /// stay at or below 0xFFFF; the largest, 0x6286, does.
        /// </summary>
        public enum enumDataGID { // Generic IDentifier used for data bindings

            GID_NONE = 0x00,         // No binding

            GID_FIRMKEY1 = 0x04,     // firmkey assignment GIDs
            GID_FIRMKEY2 = 0x05,
            GID_FIRMKEY3 = 0x06,
            GID_FIRMKEY4 = 0x07,
            GID_FIRMKEY5 = 0x10,
        
            GID_STATUS_TIME = 0x100,  // status area bindings
            GID_STATUS_DATE = 0x101,
            GID_STATUS_BATTERY = 0x102,
            GID_STATUS_PAGENUMBER = 0x103,
            GID_STATUS_MODULENAME = 0x104,
            GID_STATUS_ACTIONPLAYSTATUS = 0x107,
            GID_STATUS_PAGENAME = 0x108,
            GID_STATUS_LASTUSEPAGENAME = 0x109,

            GID_MENUMODE = 0x400,           // menu bindings
            GID_DEVICEHOME = 0x401,
            GID_PAGEUP = 0x403,
            GID_PAGEDOWN = 0x404,
            GID_BACKLIGHT = 0x405,
            GID_PAGE_BACK = 0x409,
            GID_PAGE_FORWARD = 0x410,
            GID_NEXTDEVICE = 0x415,
            GID_PREVDEVICE = 0x416,
            GID_TOGGLENAVIGATIONMODE = 0x417,
            GID_DEVICEOVERVIEW = 0x418,
            GID_PAGEOVERVIEW = 0x419,
            GID_CURSORKEYWINDOW = 0x0420,

            GID_INFORMATIONPAGE = 0x0510,   // special pages

            GID_BATTERYLOW = 0x883, // Defines the low battery limit for PTH 

            GID_NO_IR = 0x6286,         // reserved for Kandy USB report ID

            GID_SETTINGS = 0x502,

            GID_WIFI = 0x112,
            GID_USB = 0x113
        };

        /// <summary>
        /// Pack = 1 removes alignment padding: Root occupies its own size, then
        /// cfSystemPageActivities starts immediately after it and cfSystemAreaActivities four bytes
        /// later.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFSYSTEMROOT {
            public S_CFROOT Root;
            public int    cfSystemPageActivities;
            public int    cfSystemAreaActivities;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFUSERROOT {
            public S_CFROOT Root;
            public int    cfHomeActivity;
            public int    cfSystemActivity;
            public int    cfActivities;
            public int    cfExtenders;
            public int    cfDevices;
            public int    cfSettings;
            public int    cfFonts;
            public int    cfScriptLibraries;
        };

        /// <summary>
        /// With no StructLayout attribute, C#'s default sequential layout with default packing
        /// applies, unlike the Pack = 1 structs around it.
        /// </summary>
        public struct S_CFSERIALDEVICE {
            public S_CFDEVICE cdDevice;
        };

        /// <summary>
        /// The header is 4 bytes, with ObjectType at offset 0, ExtensionCount at 2 and RootType at
        /// 3, so a field that follows an embedded S_CFOBJECT starts at offset 4.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFOBJECT {
            public ushort ObjectType;
            /// <summary>
            /// This is read as enumExtensionFlags bits, not as a count. For example, 0x05 is
            /// HAS_NAME | HAS_IMAGES, and 0x28 is HAS_PAGES | HAS_ITEMS.
            /// </summary>
            public byte   ExtensionCount;
            public byte   RootType;

            /// <summary>Bits of ExtensionCount: which optional fields follow the object.</summary>
            [System.Flags]
            public enum enumExtensionFlags : byte { HAS_NAME = 1 << 0, HAS_EXTRAOBJECT = 1 << 1, HAS_IMAGES = 1 << 2, HAS_PAGES = 1 << 3, HAS_HARDKEYS = 1 << 4, HAS_ITEMS = 1 << 5 }
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFLIGHTING {
            public S_CFACTIVITY_WITHOUTSCRIPT Activity;
            public int     cfExtender;
            public ushort  PortNumber;
            /// <summary>
            /// Relative to cfExtender, PortNumber sits at +4 and this filler at +6, which places
            /// cfSceneNames at +8, on a 4-byte boundary.
            /// </summary>
            public ushort  unAlloc;
            public int     cfSceneNames;
            public int     cfSceneNumbers;
            public int     Brand;
            public int     cfActionList;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFLABELLEDOBJECT{
            public S_CFOBJECT Object;
            public int        cfLabel;
        };


        /// <summary>
        /// 8 bytes in total: Object at 0–3, PortType at 4, unAlloc at 5 and PortNumber at 6–7.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFPORT{
            public S_CFOBJECT Object;
            public byte       PortType;
            public byte       unAlloc;
            public ushort     PortNumber;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFSCRIPT {
            public S_CFOBJECT Object;
            public uint       Length;
            public int        cfData;
        };

        /// <summary>
        /// Being private, this struct is usable only inside ConfigBinaryWriter. It is 12 bytes, and
        /// unAlloc fills offsets 6–7 so that cfData starts at offset 8.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct S_CFSTRING {
            public S_CFOBJECT Object;
            public ushort     Length;
            public ushort     unAlloc;
            public int        cfData;
        };


        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFSTATUSFIELD {
            public S_CFVISUALOBJECT VisualObject;
            public ushort SubType;
            public ushort Gid;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFPANEL{
            public S_CFVISUALOBJECT VisualObject;
            public byte   IsTransparent;
            public byte   unAlloc;
            public ushort Gid;
            public int    cfScriptName;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFPNG{
            public S_CFIMAGE  Image;
            /// <summary>
            /// IsAlphaTransparent, unAlloc and unAlloc1 together take 4 bytes, so TransparencyColor
            /// starts exactly 4 bytes past the end of Image.
            /// </summary>
            public byte IsAlphaTransparent;
            public byte unAlloc;
            public ushort unAlloc1;
            public int TransparencyColor;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFSPECIALACTION {
            public S_CFOBJECT Action;
            public ushort     SpecialAction;
            public ushort     unAlloc;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct S_CFSOUND{
            public S_CFOBJECT Object;
            public uint       Size;
            public int        cfData;
        };

        /// <summary>
        /// Like S_CFSERIALDEVICE, this has no Pack setting. With a 4-byte header followed by two
        /// 4-byte fields, it still lays out at offsets 0, 4 and 8.
        /// </summary>
        public struct S_CFSOUNDACTION{
            public S_CFOBJECT Action;
            public int        Sound;
            public uint       Duration;
        };
    }
}
