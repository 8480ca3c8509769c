/*
 * Describes the layout of one class: its name, numeric id, kind, and the ordered list of attribute
 * definitions. The list is built through Add, and its order is the order in which the importer
 * reads each field's bytes.
 */
using System;
using System.Collections.Generic;

namespace ProntoCF
{
    /// <summary>
    /// ClassDefinition defines the layout of CF objects. It comes from the Grammar.
    /// Aka: Class Object
    /// </summary>
    class ClassDefinition
    {
        private ClassType type;
        private string name;
        private ushort classid;
        /// <summary>
        /// The order of this list is the field order in the stream, so the order of Add calls
        /// defines the layout.
        /// </summary>
        private LinkedList<AttribDefinition> attributes;
        internal byte maxMask;

        public enum ClassType 
        {
            Internal,
            Array,
            FromGrammarFile
        }

        public ClassDefinition(string name, ushort classid, ClassType type)
        {
            this.type = type;
            this.name = name;
            this.classid = classid;
            attributes = new LinkedList<AttribDefinition>();
        }

        public byte MaxMask
        {
            get
            {
                return maxMask;
            }
        }

		public ClassType Type
		{
			get
			{
				return type;
			}
		}
		
		public ushort ClassId
		{
			get
			{
				return classid;
			}
		}
		public string Name
		{
			get
			{
				return name;
			}
		}
		public LinkedList<AttribDefinition> Attributes
		{
			get
			{
				return attributes;
			}
		}

        public void Add(AttribDefinition attribInfo)
        {
            attributes.AddLast(attribInfo);
        }

    }
}
