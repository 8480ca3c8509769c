using System;
using System.IO;
using System.Collections.Generic;

namespace ProntoCF
{
    /// <summary>
    /// This class performs custom interpretation of CF objects from a data stream.
    /// </summary>
    class CFImporter
    {
        private GrammarDefinition grammar;
        /// <summary>
        /// Offsets of arrays whose elements are plain 32-bit values and not pointers. FromCF resets
        /// this list, and it fills up while fields are read.
        /// </summary>
        private List<uint> plainArrays;

        private CFImporter()
        {
        }

        public CFImporter(GrammarDefinition grammar)
        {
            this.grammar = grammar;
        }

        /// <summary>
        /// This function reads one 16bit value from the given offset in the stream.
        /// </summary>
        private static ushort readU16(Stream stream, uint offset)
        {
            // Reads the class id at the start of an object and the array length at offset 6.
            byte[] valueBytes = new byte[2];
            stream.Seek(offset, SeekOrigin.Begin);
            stream.Read(valueBytes, 0, 2);
            return BitConverter.ToUInt16(valueBytes, 0);
        }

        private static byte readU8(Stream stream, uint offset)
        {
            stream.Seek(offset, SeekOrigin.Begin);
            return (byte)stream.ReadByte();
        }

        /// <summary>
        /// Appends the fields of classInfo found at cfoffset to objectItem and returns how many
        /// bytes they take, so callers can step past nested compositions. realClass is passed
        /// unchanged through Ancestor attributes.
        /// </summary>
        private uint addObjectFields(CFObjectItem objectItem, Stream stream, uint cfoffset, ClassDefinition classInfo, ClassDefinition realClass)
        {
            byte objectInstanceMask = 0;

            // Objects are 4-byte aligned, so an offset such as 0x1002 is rejected before anything
            // is read.
            if ((cfoffset % 4) != 0)
            {
                throw new ApplicationException("Invalid offset " + cfoffset.ToString("X8"));
            }
            // The byte at offset 2 selects which optional attributes this instance carries.
            objectInstanceMask = readU8(stream, cfoffset + 2);

            uint readOffset = cfoffset;
            // iterate over the immediate attributes requested by class info
            foreach (AttribDefinition attribInfo in classInfo.Attributes)
            {
                // An attribute is present only when all of its mask bits are set. Mask 0x05 is
                // read when the instance byte is 0x07 and skipped when it is 0x04. A zero mask is
                // always read.
                if ((attribInfo.Mask & objectInstanceMask) != attribInfo.Mask)
                {
                    continue;
                }

                for (int count = 0; count < attribInfo.Count; count++)
                {
                    uint advance = 0;
                    if (attribInfo.AttribType == AttribDefinition.AttribTypes.Composition)
                    {
                        // The nested class is laid out inline, and the recursive call returns its
                        // size.
                        advance = addObjectFields(objectItem, stream, readOffset, attribInfo.RefType, attribInfo.RefType);
                    }
                    else if (attribInfo.AttribType == AttribDefinition.AttribTypes.Ancestor)
                    {
                        advance = addObjectFields(objectItem, stream, readOffset, attribInfo.RefType, realClass);
                    }
                    else
                    {
                        advance = AttribDefinition.AttribSize(attribInfo.AttribType);
                        byte[] valueBytes = new byte[advance];
                        stream.Seek(readOffset, SeekOrigin.Begin);
                        stream.Read(valueBytes, 0, (int)advance);
                        CFObjectField cfField = new CFObjectField(classInfo, attribInfo, valueBytes);
                        objectItem.AddField(cfField);

                        // quick hack to get data arrays right
                        if (classInfo.ClassId == 406 &&
                            attribInfo.AttribType == AttribDefinition.AttribTypes.Pointer &&
                            attribInfo.Name.Equals("cfSceneNumbers") &&
                            !plainArrays.Contains(cfField.U32Value))
                        {
                            // The array this pointer targets is parsed later from the pending
                            // stack. Recording it here makes its elements read as U32 values, so
                            // they are not followed as pointers.
                            plainArrays.Add(cfField.U32Value);
                        }
                    }
                    readOffset += advance;
                }
            }
            if (classInfo.Type == ClassDefinition.ClassType.Array)
            {
                // Array objects keep a 16-bit element count at offset 6. The elements follow the
                // fixed attributes at 4 bytes each, so 3 elements after 8 attribute bytes end 20
                // bytes past cfoffset.
                ushort arrayLength = readU16(stream, cfoffset + 6);
                AttribDefinition.AttribTypes attribType = AttribDefinition.AttribTypes.Pointer;
                if (plainArrays.Contains(cfoffset))
                {
                    attribType = AttribDefinition.AttribTypes.U32;
                }
                AttribDefinition lastMemberInfo = new AttribDefinition(attribType, "element", classInfo, arrayLength, 0);
                for (ushort loadCount = 0; loadCount < arrayLength; loadCount++)
                {
                    byte[] valueBytes = new byte[4];
                    stream.Seek(readOffset, SeekOrigin.Begin);
                    stream.Read(valueBytes, 0, 4);
                    CFObjectField cfField = new CFObjectField(classInfo, lastMemberInfo, valueBytes);
                    objectItem.AddField(cfField);
                    readOffset += 4;
                }
            }    
            return readOffset - cfoffset;
        }


        /// <summary>
        /// Adds the data item to the document
        /// </summary>
        private void addCFDataItem(CFDocument doc, Stream stream, CFDataPointer dataPointer)
        {
            CFDataItem dataItem = new CFDataItem();
            dataItem.address = dataPointer.Address;
            uint dataLen = dataPointer.Size;
            // The sum is taken in 64 bits so it cannot wrap. In 32 bits, 0xFFFFFFF0 + 0x20 would
            // become 0x10 and pass the check.
            if ((ulong)dataItem.address.Value + dataLen > (ulong)stream.Length)
            {
                throw new ApplicationException("Invalid data length " + dataLen.ToString()
                    + " at " + dataItem.address.Value.ToString("X8"));
            }
            byte[] dataBytes = new byte[dataLen];
            stream.Seek(dataItem.address.Value, SeekOrigin.Begin);
            stream.Read(dataBytes, 0, (int)dataLen);
            dataItem.data = dataBytes;
            doc.AddItem(dataItem, dataPointer.Address);
        }

        /// <summary>
        /// Adds the object pointed to by offset to the document,
        /// follows all pointers and adds the objects' data.
        /// </summary>
        private CFObjectItem addCFObject(CFDocument doc, Stream stream, uint offset)
        {
            CFObjectItem firstObject = null;
            // An explicit stack is used instead of recursion, so long pointer chains do not deepen
            // the call stack.
            Stack<uint> pending = new Stack<uint>();
            pending.Push(offset);

            while (pending.Count > 0)
            {
                uint current = pending.Pop();
                // Addresses already in the document are skipped, which stops cycles and repeats of
                // shared targets. The start offset is always parsed.
                if (firstObject != null && doc.HasItemAt(current))
                {
                    continue;
                }
                if ((current % 4) != 0)
                {
                    throw new ApplicationException("Invalid offset " + current.ToString("X8"));
                }
                // The class id is the first 16-bit value of every object. An id the grammar does
                // not know stops the whole import.
                ushort classId = readU16(stream, current);
                ClassDefinition cdef = grammar.GetClass(classId);
                if (cdef == null)
                {
                    throw new ApplicationException("Unknown object Id #" + classId.ToString());
                }
                CFObjectItem cfObject = new CFObjectItem(cdef);
                // Fields must be read before the pointers below are collected and before the
                // DataPointer lookup.
                addObjectFields(cfObject, stream, current, cdef, null);
                doc.AddItem(cfObject, current);
                if (firstObject == null)
                {
                    firstObject = cfObject;
                }

                // if any pointer field is nonzero and has not been processed before, process it: add it to the document
                List<uint> pointers = new List<uint>();
                foreach (CFObjectField field in cfObject.Fields)
                {
                    if (field.AttribInfo.AttribType == AttribDefinition.AttribTypes.Pointer)
                    {
                        uint pointer = field.U32Value;
                        if (pointer != 0)
                        {
                            // Nonzero pointers must be 4-byte aligned like objects. Zero means
                            // there is no target.
                            if ((pointer % 4) != 0)
                            {
                                throw new ApplicationException("Invalid pointer " + pointer.ToString("X8")
                                + " in object at " + current.ToString("X8") + " for field "
                                + field.AttribInfo.Name);
                            }
                            pointers.Add(pointer);
                        }
                    }
                }
                // Pushed in reverse so they pop in field order, which gives a depth-first walk in
                // the order the fields appear.
                for (int index = pointers.Count - 1; index >= 0; index--)
                {
                    pending.Push(pointers[index]);
                }

                CFDataPointer dataPointer = cfObject.DataPointer;
                if (dataPointer != null)
                {
                    addCFDataItem(doc, stream, dataPointer);
                }
            }
 
            return firstObject;
        }

        /// <summary>
        /// This function takes a sequence of bytes formatted as a CF file from the
        /// stream and converts it to CFDocument. It fetches all data/objects found 
        /// in the stream into the document.
        /// It will raise an exception if some errors are found, e.g., bad pointers.
        /// </summary>
        public CFDocument FromCF(Stream stream)
        {
            CFDocument doc = new CFDocument();
            plainArrays = new List<uint>();
            // The object at offset 0 is the document root, and everything else is reached from it.
            addCFObject(doc, stream, 0);
            return doc;
        }
    }

}
