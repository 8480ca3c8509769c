/*
 * Wraps a library object. Its constructor collects the file name, size, data pointer and file type
 * from the fields in any order. Only when all three conditions hold does it decode the data block
 * as UTF-8 script text. Label prefers the file name and otherwise shows the object's hex address.
 */
using System;
using System.Text;

namespace ProntoCF
{
    /// <summary>
    /// A library file with its name and type; script libraries also carry their script text.
    /// </summary>
    class DocLibrary : DocNode
    {
        private string fileName;
        private string script;
        private ushort fileType;

        public DocLibrary(CFDocument doc, CFObjectItem objectItem)
            : base(doc, objectItem)
        {
            uint fileSize = 0;
            uint ptrData = 0;

            foreach (CFObjectField field in objectItem.Fields)
            {
                string fieldName = field.AttribInfo.Name;
                if (fieldName.Equals("FileName"))
                {
                    fileName = doc.GetCFString(field.U32Value);
                }
                else if (fieldName.Equals("FileSize"))
                {
                    fileSize = field.U32Value;
                }
                else if (fieldName.Equals("cfData"))
                {
                    ptrData = field.U32Value;
                }
                else if (fieldName.Equals("FileType"))
                {
                    fileType = field.U16Value;
                }
            }

            // Size and pointer must be nonzero and the type must equal 0x101; otherwise Script
            // stays null and HasScript is false.
            if (fileSize > 0 && ptrData > 0 && fileType == 0x101)
            {
                byte[] dataBuffer = doc.GetData(ptrData);
                if (dataBuffer != null)
                {
                    // Decodes the whole data block; a trailing zero byte is not removed here,
                    // unlike GetCFScript.
                    script = System.Text.Encoding.UTF8.GetString(dataBuffer);
                }
            }
        }

        public ushort FileType
        {
            get
            {
                return fileType;
            }
        }

        public override string TypeLabel
        {
            get
            {
                return "Library";
            }
        }

        public override string Label
        {
            get
            {
                if (fileName != null)
                {
                    return fileName;
                }
                else
                {
                    // Example: an unnamed library at 0x1A0 is labelled "Library @000001A0".
                    return TypeLabel + " @" + objectItem.Address.Value.ToString("X8");
                }
            }
        }

        public override string ScriptName
        {
            get
            {
                return fileName;
            }
        }

        public override string Script
        {
            get
            {
                return script;
            }
        }
    }
}
