/*
 * Describes one attribute of a class layout (its type, name, referenced class definition, count
 * and mask) and holds static helpers for the attribute type set. FindType maps a type name to an
 * AttribTypes value, and AttribSize gives the encoded width of that type. ParseValueString turns
 * text into little-endian bytes: composite formats first go through a Parse helper that packs them
 * into a UInt32, then a Gen helper writes the bytes. The fields are set once in the constructor
 * and only read afterwards.
 */
using System;

namespace ProntoCF
{
    class AttribDefinition
    {
        public enum AttribTypes
        {
            Ancestor,
            Composition,
            U8,
            U16,
            U32,
            S8,
            S16,
            S32,
            DataLenU16,
            DataLenU32,
            T_ColorRef,
            T_Gid,
            T_IrDuration,
            T_Position,
            T_Dimension,
            Pointer,
            DataPointer
        }

        private AttribTypes type;
        private String name;
        private ClassDefinition reftype;
        private int count;
        private byte mask;

        /// <summary>
        /// Arguments are stored as given without checks, so a null name or reftype is kept as is.
        /// </summary>
        internal AttribDefinition(
            AttribTypes type,
            String name,
            ClassDefinition reftype,
            int count,
            byte mask)
        {
            this.type = type;
            this.name = name;
            this.reftype = reftype;
            this.count = count;
            this.mask = mask;
        }

        public byte Mask
        {
            get { return mask; }
        }

        public int Count
        {
            get { return count; }
        }

        public AttribTypes AttribType
        {
            get { return type; }
        }

        internal ClassDefinition RefType
        {
            get { return reftype; }
        }

        public String Name
        {
            get { return name; }
        }

        /// <summary>
        /// Returns the encoded width in bytes. Ancestor, Composition, S8, S16 and S32 match no case
        /// and give 0.
        /// </summary>
        public static uint AttribSize(AttribTypes attribType)
        {
            uint size = 0;

            switch (attribType) {
                case AttribTypes.U8:
                    size = 1;
                    break;
                case AttribTypes.U16:
                case AttribTypes.DataLenU16:
                case AttribTypes.T_Gid:
                case AttribTypes.T_IrDuration:
                    size = 2;
                    break;
                case AttribTypes.U32:
                case AttribTypes.DataLenU32:
                case AttribTypes.T_ColorRef:
                case AttribTypes.T_Position:
                case AttribTypes.T_Dimension:
                case AttribTypes.Pointer:
                case AttribTypes.DataPointer:
                    size = 4;
                    break;
            }
            return size;
        }

        static byte[] GenU8(byte value)
        {
            byte[] bytes = new byte[1] { value };
            return bytes;
        }

        /// <summary>
        /// Writes least significant byte first: 0x1234 becomes {0x34, 0x12}. GenU32 uses the same
        /// order over four bytes.
        /// </summary>
        static byte[] GenU16(UInt16 value)
        {
            byte[] bytes = new byte[2];
            bytes[0] = (byte)(value & 0xFF);
            bytes[1] = (byte)((value >> 8) & 0xFF);
            return bytes;
        }

        static byte[] GenU32(UInt32 value)
        {
            byte[] bytes = new byte[4];
            bytes[0] = (byte)(value & 0xFF);
            bytes[1] = (byte)((value >> 8) & 0xFF);
            bytes[2] = (byte)((value >> 16) & 0xFF);
            bytes[3] = (byte)((value >> 24) & 0xFF);
            return bytes;
        }

        /// <summary>
        /// Expects "WxH": "320x240" puts 320 in the high half and 240 in the low half, giving
        /// 0x014000F0. Text without an "x" leaves one part, so reading xy[1] throws, and a part
        /// above 65535 makes UInt16.Parse throw OverflowException.
        /// </summary>
        static UInt32 ParseDimension(string valueText)
        {
            UInt32 uvalue = 0;
            String[] xy = valueText.Split("x".ToCharArray(), 2);
            UInt16 x = UInt16.Parse(xy[0]);
            UInt16 y = UInt16.Parse(xy[1]);

            uvalue = ((UInt32)x << 16) | ((UInt32)y);
            return uvalue;
        }

        static UInt32 ParsePosition(string valueText)
        {
            UInt32 uvalue = 0;
            // The first character is taken as the sign of x and is always dropped, so the text
            // must begin with '+' or '-'.
            string vt = valueText.Substring(1);
            // Splits at the sign between the two numbers: "+10-20" leaves vt as "10-20" and parts
            // "10" and "20".
            String[] xy = vt.Split("+-".ToCharArray(), 2);
            UInt16 x = UInt16.Parse(xy[0]);
            UInt16 y = UInt16.Parse(xy[1]);

            // A negative component is stored as 16-bit two's complement, so y=20 after '-' becomes
            // 0x10000-20 = 0xFFEC. "+10-20" therefore packs to 0x000AFFEC, and a negated zero
            // wraps back to 0.
            if (valueText.StartsWith("-")) {
                x = (UInt16)(0x10000 - x);
            }
            // vt no longer holds x's sign, so any '-' left in it is the separator in front of y.
            if (vt.Contains("-")) {
                y = (UInt16)(0x10000 - y);
            }
            uvalue = ((UInt32)x << 16) | ((UInt32)y);

            return uvalue;
        }

        /// <summary>
        /// Expects "R,G,B" with each part from 0 to 255, packed as 0x00RRGGBB: "255,128,0" gives
        /// 0x00FF8000. Fewer than three parts makes the indexing throw.
        /// </summary>
        static UInt32 ParseColor(string valueText)
        {
            UInt32 uvalue = 0;
            String[] rgb = valueText.Split(",".ToCharArray(), 3);
            byte r = byte.Parse(rgb[0]);
            byte g = byte.Parse(rgb[1]);
            byte b = byte.Parse(rgb[2]);

            uvalue = ((UInt32)r << 16) | ((UInt32)g << 8) | ((UInt32)b);
            return uvalue;
        }

        /// <summary>
        /// Returns null for types with no case here, including the signed types, T_IrDuration,
        /// Pointer and DataPointer. FormatException and OverflowException from the Parse calls are
        /// not caught.
        /// </summary>
        public static byte[] ParseValueString(AttribTypes attribType, String valueText)
        {
            byte[] bytes = null;

            switch (attribType) {
                case AttribTypes.U8:
                    bytes = GenU8(byte.Parse(valueText));
                    break;
                case AttribTypes.U16:
                case AttribTypes.DataLenU16:
                case AttribTypes.T_Gid:
                    bytes = GenU16(UInt16.Parse(valueText));
                    break;
                case AttribTypes.U32:
                case AttribTypes.DataLenU32:
                    bytes = GenU32(UInt32.Parse(valueText));
                    break;
                case AttribTypes.T_Dimension:
                    bytes = GenU32(ParseDimension(valueText));
                    break;
                case AttribTypes.T_Position:
                    bytes = GenU32(ParsePosition(valueText));
                    break;
                case AttribTypes.T_ColorRef:
                    bytes = GenU32(ParseColor(valueText));
                    break;
            }
            return bytes;
        }

        public static String ValueText(AttribTypes attribType, byte[] value)
        {
            if (value == null) {
                return "(empty)";
            }

            String Valtext = "[UNHANDLED]";
            return Valtext;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Any name not listed, including "Ancestor" and
        /// "Composition", returns Composition.
        /// </summary>
        public static AttribTypes FindType(string typeName)
        {
            if (typeName == "U8") return AttribTypes.U8;
            if (typeName == "U16") return AttribTypes.U16;
            if (typeName == "U32") return AttribTypes.U32;
            if (typeName == "S8") return AttribTypes.S8;
            if (typeName == "S16") return AttribTypes.S16;
            if (typeName == "S32") return AttribTypes.S32;
            if (typeName == "DataLenU16") return AttribTypes.DataLenU16;
            if (typeName == "DataLenU32") return AttribTypes.DataLenU32;
            if (typeName == "T_ColorRef") return AttribTypes.T_ColorRef;
            if (typeName == "T_Gid") return AttribTypes.T_Gid;
            if (typeName == "T_IrDuration") return AttribTypes.T_IrDuration;
            if (typeName == "T_Position") return AttribTypes.T_Position;
            if (typeName == "T_Dimension") return AttribTypes.T_Dimension;
            if (typeName == "Pointer") return AttribTypes.Pointer;
            if (typeName == "DataPointer") return AttribTypes.DataPointer;
            return AttribTypes.Composition;
        }
    }
}
