/*
 * Holds the address and size of a data block; both are fixed at construction.
 */
using System;

namespace ProntoCF
{
    class CFDataPointer
    {
        private UInt32 address;
        private UInt32 size;

        public CFDataPointer(UInt32 address, UInt32 size)
        {
            // A zero size is rejected, so Size is always at least 1.
            if (size == 0) {
                throw new System.ArgumentOutOfRangeException("zero length");
            }
            this.address = address;  
            this.size = size;
        }

        public UInt32 Address
        {
            get { return address; }
        }

        public UInt32 Size
        {
            get { return size; }
        }
    }
}
