/*
 * Represents one parsed object as its class definition plus an ordered list of fields, appended in
 * the order they are read. ObjectPointers and DataPointer derive their results by scanning that
 * field list. DataPointer pairs a length field with a data address that comes after it. AsText
 * renders the object as XML through CFXExporter.
 */
using System;
using System.Collections.Generic;

namespace ProntoCF
{
    /// <summary>
    /// Represents a CF object that has been found in RUF file. It has an address, fields and
    /// a definition what to expect. There is a field for every attribute in the object's 
    /// class definition.
    /// </summary>
    class CFObjectItem : CFItem
    {
        private ClassDefinition classInfo;
        /// <summary>
        /// Kept in read order; DataPointer depends on a length field preceding its DataPointer
        /// field.
        /// </summary>
        private LinkedList<CFObjectField> fields;

        internal CFObjectItem(ClassDefinition classInfo)
        {
            this.classInfo = classInfo;
            this.fields = new LinkedList<CFObjectField>();
        }

        public override CFItemType ItemType
        {
            get
            {
                return CFItemType.Object;
            }
        }

        public ClassDefinition ClassInfo
        {
            get
            {
                return classInfo;
            }
        }
        
        public LinkedList<CFObjectField> Fields
        {
            get
            {
                return fields;
            }
        }

        /// <summary>
        /// Builds a new list on each call, holding only Pointer fields whose value is nonzero.
        /// </summary>
        public LinkedList<CFObjectField> ObjectPointers
        {
            get
            {
                LinkedList<CFObjectField> list = new LinkedList<CFObjectField>();

                foreach (CFObjectField field in fields)
                {
                    if (field.AttribInfo.AttribType == AttribDefinition.AttribTypes.Pointer
                        && field.U32Value != 0)
                    {
                        list.AddLast(field);
                    }
                }
                return list;
            }
        }

        public void AddField(CFObjectField field)
        {
            fields.AddLast(field);
        }


        public override string Description
        {
            get
            {
                if (classInfo == null)
                    return "OBJECT";
                else
                    return classInfo.Name;
            }
        }

        public string AsText
        {
            get
            {
                // Builds a fresh XML string on each access.
                return CFXExporter.ItemAsString(this);
            }

        }

        public CFDataPointer DataPointer
        {
            get
            {
                // Scans the fields in order: each length field overwrites dataLen, and a later
                // nonzero DataPointer uses the current length. Example: DataLenU16 = 12, then
                // DataPointer 0x200, gives (0x200, 12). A DataPointer with no length before it
                // yields nothing. If several DataPointer fields qualify, the last one wins.
                CFDataPointer dataPointer = null;
                if (fields != null)
                {
                    uint dataLen = 0;
                    foreach (CFObjectField field in fields)
                    {
                        switch (field.AttribInfo.AttribType)
                        {
                            case AttribDefinition.AttribTypes.DataLenU16:
                                dataLen = field.U16Value;
                                break;

                            case AttribDefinition.AttribTypes.DataLenU32:
                                dataLen = field.U32Value;
                                break;

                            case AttribDefinition.AttribTypes.DataPointer:
                                uint dataAddress = field.U32Value;
                                if (dataAddress != 0 && dataLen != 0)
                                {
                                    dataPointer = new CFDataPointer(field.U32Value, dataLen);
                                }
                                break;
                        }
                    }
                }
                return dataPointer;
            }

        }
    }
}
