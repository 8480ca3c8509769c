namespace ProntoCF
{
    /// <summary>
    /// base clase that is something we find in a RUF file: we only know it's an abstract entity with an address (size unknown, even address not necessary?)
    /// </summary>
    class CFItem
    {
        /// <summary>
        /// Null until CFDocument.AddItem assigns the address.
        /// </summary>
        internal uint? address;

        public virtual CFItemType ItemType
        {
            get
            {
                return CFItemType.Junk;
            }
        }

        public virtual string Description
        {
            get
            {
                return "unknown";
            }
        }

        /// <summary>
        /// Label, ItemTag and Size are not virtual, so subclasses cannot change them. ItemTag is
        /// the same for every item and becomes the XML id.
        /// </summary>
        public string Label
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
                return address;
            }
        }

        public string ItemTag
        {
            get
            {
                return "tagXXXXX";
            }
        }

        public uint? Size
        {
            get
            {
                return null;
            }
        }
    }
}
