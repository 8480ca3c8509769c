/*
 * Holds one field of a parsed object: its raw little-endian bytes plus the attribute and class
 * definitions that describe them. The typed getters reinterpret the same byte array at different
 * widths. ValueText renders those bytes by attribute type for display and XML export. The SetValue
 * methods replace the array with a new one of the width they write.
 */
namespace ProntoCF
{
    /// <summary>
    /// A CFObjectField represents one field of an object. A field is defined by an attribute definition.
    /// The attribute definition is maintained within a class instance ("grammar").
    /// </summary>
    class CFObjectField
    {
        private AttribDefinition attribInfo;
		private ClassDefinition classInfo;
		private byte[] value;
        /// <summary>
        /// Optional cross-reference text; when set, the XML exporter writes it as an attribute
        /// beside the value.
        /// </summary>
        internal string Xref;

        internal CFObjectField(ClassDefinition classInfo, AttribDefinition attribInfo, byte[] value)
        {
			this.classInfo = classInfo;
			this.attribInfo = attribInfo;
			this.value = value;
        }

        internal byte[] Value
        {
            get
            {
                return value;
            }
        }

        public byte[] Bytes
        {
            get
            {
                // When no value is stored, returns a fresh array of zeros sized for the attribute
                // type instead of null.
                byte[] byteValue = value;
                if (byteValue == null)
                {
                    uint attribSize = AttribDefinition.AttribSize(attribInfo.AttribType);
                    byteValue = new byte[attribSize];
                    for (int pos = 0; pos < attribSize; pos++)
                    {
                        byteValue[pos] = 0;
                    }
                }
                return byteValue;
            }
        }

        public byte U8Value
        {
            get
            {
                return Value[0];
            }
        }

        public ushort U16Value
        {
            get
            {
                // Little-endian: bytes 0x34, 0x12 give 0x1234.
                return (ushort)(Value[0] | Value[1] << 8);
            }
        }

        private ushort U16Value_2
        {
            get
            {
                // Reads the second 16-bit half (bytes 2 and 3), used for the second number of
                // dimensions and positions.
                return (ushort)(Value[2] | Value[3] << 8);
            }
        }

        public uint U32Value
        {
            get
            {
                // Little-endian: bytes 0x78, 0x56, 0x34, 0x12 give 0x12345678. The array must hold
                // at least four bytes.
                return ((uint)Value[0] | (((uint)Value[1]) << 8)
                    | (((uint)Value[2]) << 16) | (((uint)Value[3]) << 24));
            }
        }

        /// <summary>
        /// Getter for the class object custom of this object field 
        /// </summary>
        internal ClassDefinition ClassInfo
        {
            get
            {
                return classInfo;
            }
        }

        /// <summary>
        /// Getter of the attribute type custom of this object field
        /// </summary>
        internal AttribDefinition AttribInfo
        {
            get
            {
                return attribInfo;
            }
        }

        /// <summary>
        /// Writes the value low byte first, so U32Value reads it back unchanged; the stored array
        /// becomes exactly four bytes long.
        /// </summary>
        public void SetValueU32(uint value)
        {
            byte[] bytes = new byte[4];
            bytes[0] = (byte)(value & 0xFF);
            bytes[1] = (byte)((value >> 8) & 0xFF);
            bytes[2] = (byte)((value >> 16) & 0xFF);
            bytes[3] = (byte)((value >> 24) & 0xFF);
            this.value = bytes;
        }

        public void SetValueU16(ushort value)
        {
            byte[] bytes = new byte[2];
            bytes[0] = (byte)(value & 0xFF);
            bytes[1] = (byte)((value >> 8) & 0xFF);
            this.value = bytes;
        }

        public void SetValueU8(byte value)
        {
            byte[] bytes = new byte[1];
            bytes[0] = value;
            this.value = bytes;
        }

        /// <summary>
        /// Empty text leaves the current value unchanged; other text is parsed according to the
        /// attribute type.
        /// </summary>
        public void SetValue(string valueText)
        {
            if (valueText != "")
            {
                value = AttribDefinition.ParseValueString(AttribInfo.AttribType, valueText);
            }
        }

        public string ValueText
        {
            get
            {
                if (Value == null)
                {
                    return "(empty)";
                }
                switch (AttribInfo.AttribType)
                {
                    case AttribDefinition.AttribTypes.Pointer:
                        if (U32Value == 0)
                        {
                            return "NULL";
                        }
                        else
                        {
                            return "cfref://0x" + U32Value.ToString("X8");
                        }

                    case AttribDefinition.AttribTypes.DataPointer:
                        if (U32Value == 0)
                        {
                            return "NULL";
                        }
                        else
                        {
                            return "cfdata://0x" + U32Value.ToString("X8");
                        }

                    case AttribDefinition.AttribTypes.U8:
                        return U8Value.ToString();

                    case AttribDefinition.AttribTypes.U16:
                    case AttribDefinition.AttribTypes.DataLenU16:
                    case AttribDefinition.AttribTypes.T_Gid:
                        return U16Value.ToString();

                    case AttribDefinition.AttribTypes.U32:
                    case AttribDefinition.AttribTypes.DataLenU32:
                        return U32Value.ToString();

                    // Example: bytes 0x40, 0x01, 0xF0, 0x00 give "320x240". T_Position formats the
                    // same two halves as "+320+240".
                    case AttribDefinition.AttribTypes.T_Dimension:
                        return U16Value+"x"+U16Value_2;

                    case AttribDefinition.AttribTypes.T_Position:
                        return "+"+U16Value+"+"+U16Value_2;

                    case AttribDefinition.AttribTypes.T_ColorRef:
                        return Value[0] + "," + Value[1] + "," + Value[2];
                }

                // Any other type falls back to a hex dump of every stored byte. Example: bytes 01
                // FF give "[ 0x01 0xFF ]".
                string valueText = "[";
                foreach (byte b in Value)
                {
                    valueText += " 0x" + b.ToString("X2");
                }
                valueText += " ]";
                return valueText;
            }
        }
    }
}
