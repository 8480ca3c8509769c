/*
 * Holds a raw byte block read from the file at one address; the Data getter returns the stored
 * array itself, not a copy.
 */
namespace ProntoCF
{
    class CFDataItem : CFItem
    {
        internal byte[] data;

        public override CFItemType ItemType
        {
            get
            {
                return CFItemType.Data;
            }
        }

        public override string Description
        {
            get
            {
                return "DATA";
            }
        }

        public byte[] Data
        {
            get
            {
                return data;
            }
        }
    }
}
