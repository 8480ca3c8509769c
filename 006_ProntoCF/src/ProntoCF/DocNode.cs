/*
 * Base node of the document tree. It wraps one parsed object and registers itself with the
 * document on construction, so GetNode can find it by address. Subclasses override the script and
 * label properties. Label picks the first of script name, title or type label that is not null.
 */
using System.Collections.Generic;

namespace ProntoCF
{
	class DocNode
	{
		protected CFObjectItem objectItem;
		private List<DocNode> children;

        private DocNode()
        {
            children = new List<DocNode>();
        }

        public DocNode(CFDocument doc, CFObjectItem objectItem)
            : this()
        {
            this.objectItem = objectItem;
            // Runs before the subclass constructor body, so the node is registered even if that
            // body later fails.
            doc.AddNode(this);
        }


        public CFObjectItem ObjectItem
        {
            get
            {
                return objectItem;
            }
        }

        public ushort ClassId
        {
            get
            {
                return objectItem.ClassInfo.ClassId;
            }
        }

        public List<DocNode> Children
        {
            get
            {
                return children;
            }
        }

        public virtual string ScriptName
        {
            get
            {
                return null;
            }
        }

        public virtual string Script
        {
            get
            {
                return null;
            }
        }

        public bool HasScript
        {
            get
            {
                return Script != null;
            }
        }

        public virtual string TypeLabel
        {
            get
            {
                return "Node";
            }
        }
        
        public virtual string TitleLabel
        {
            get
            {
                return null;
            }
        }
        
        public uint? Address
        {
            get
            {
                return objectItem.Address;
            }
        }

        public virtual string Label
        {
            get
            {
                // Example: a hard key with no script name and no title shows its TypeLabel, "Hard
                // Key".
                if (ScriptName != null)
                    return ScriptName;
                if (TitleLabel != null)
                    return TitleLabel;
                return TypeLabel;
            }
        }
    }
}
