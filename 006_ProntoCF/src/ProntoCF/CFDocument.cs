/*
 * Holds every item read from the file in two views: an address-sorted map for lookups and a
 * BindingList kept in the same ascending address order for display. Items must all be added before
 * Parse runs. Parse builds the DocNode tree from the object at address 0. Node constructors then
 * resolve pointers through Item, GetCFString, GetCFScript and GetData. Each node registers itself
 * in the nodes map through AddNode, so GetNode can find a node by its object's address.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;

namespace ProntoCF
{
    /// <summary>
    /// Represents a whole RUF file
    /// </summary>
    class CFDocument
    {
        /// <summary>
        /// All items in ascending address order; AddItem keeps this order by inserting each new
        /// item before its successor.
        /// </summary>
        private BindingList<CFItem> cfItems;
        /// <summary>
        /// Address-keyed lookup behind Item, HasItemAt and AddItem's ordering; an address can hold
        /// only one item.
        /// </summary>
        private SortedList<uint, CFItem> addressList;
        /// <summary>
        /// DocNodes keyed by their object's address, filled while Parse builds the tree.
        /// </summary>
        private SortedList<uint, DocNode> nodes;
        private DocNode rootNode;

        public CFDocument()
        {
            cfItems = new BindingList<CFItem>();
            addressList = new SortedList<uint, CFItem>();
            nodes = new SortedList<uint, DocNode>();
        }

        /// <summary>
        /// adds an item to the sorted list
        /// </summary>
        public void AddItem(CFItem item, uint address)
        {
            // The address is stamped on the item before the map insert, so it stays set even if
            // the insert throws on a duplicate address.
            item.address = address;
            addressList.Add(address, item);
            // Finds where the new key landed in the sorted map to locate its successor. Example:
            // with items at 0x10 and 0x30, adding 0x20 lands at index 1. Its successor is 0x30, so
            // the item is inserted just before 0x30 in cfItems. An item with the highest address
            // is appended instead.
            int insertIndex = addressList.IndexOfKey(address);
            insertIndex++;
            if (insertIndex < addressList.Count)
            {
                CFItem successor = addressList.Values[addressList.IndexOfKey(address)+1];
                cfItems.Insert(cfItems.IndexOf(successor), item);
            }
            else
            {
                cfItems.Add(item);
            }
        }

        internal void AddNode(DocNode node)
        {
            // Objects without an address are not registered. A second node for the same address
            // makes SortedList.Add throw, and the catch ignores that, so the first node registered
            // keeps the address.
            if (node.ObjectItem.Address != null)
            {
                uint address = node.ObjectItem.Address.Value;
                try
                {
                    nodes.Add(address, node);
                }
                catch (Exception)
                {
                }
            }
        }

        public DocNode GetNode(uint address)
        {
            DocNode node = null;
            nodes.TryGetValue(address, out node);
            return node;
        }

        public CFItem Item(uint address)
        {
            CFItem item = null;

            addressList.TryGetValue(address, out item);
            return item;
        }

        /// <summary>
        /// Fetch the data pointed to by address as string. Assumes data is a cf string.
        /// </summary>
        public string GetCFString(uint address)
        {
            // Address 0 is treated as "no string" rather than looked up.
            if (address == 0)
            {
                return null;
            }
            CFObjectItem cfStringObject = (CFObjectItem)Item(address);
            // Only the first field named cfData is used; a zero pointer or a missing data item
            // gives null.
            foreach (CFObjectField field in cfStringObject.Fields)
            {
                string fieldName = field.AttribInfo.Name;
                if (fieldName.Equals("cfData"))
                {
                    // string
                    uint dataAddress = field.U32Value;
                    if (dataAddress == 0)
                    {
                        return null;
                    }
                    byte[] dataBuffer = GetData(dataAddress);
                    if (dataBuffer == null)
                    {
                        return null;
                    }
                    // Decodes the whole buffer, including any trailing zero byte, unlike
                    // GetCFScript.
                    return System.Text.Encoding.UTF8.GetString(dataBuffer);
                }
            }
            return null;
        }

        internal byte[] GetData(uint dataAddress)
        {
            if (dataAddress == 0)
            {
                return null;
            }
            CFDataItem item = (CFDataItem)Item(dataAddress);
            if (item == null)
            {
                return null;
            }
            return item.data;
        }

        public string GetCFScript(uint address)
        {
            // string
            uint length = 0;
            uint ptrData = 0;

            if (address == 0)
            {
                return null;
            }
            CFObjectItem cfScriptObject = (CFObjectItem)Item(address);
            // Length and cfData may come in either order; both must end up nonzero or no script is
            // returned. The Length value itself is not used to cut the buffer.
            foreach (CFObjectField field in cfScriptObject.Fields)
            {
                string fieldName = field.AttribInfo.Name;
                if (fieldName.Equals("Length"))
                {
                    length = field.U32Value;
                }
                else if (fieldName.Equals("cfData"))
                {
                    ptrData = field.U32Value;
                }
            }
            if (length == 0 || ptrData == 0)
            {
                return null;
            }
            byte[] dataBuffer = GetData(ptrData);
            if (dataBuffer == null) 
            {
                return null;
            }
            // Drops exactly one trailing zero byte. Example: bytes 61 62 00 decode to "ab"; bytes
            // 61 62 decode unchanged.
            if (dataBuffer[dataBuffer.Length-1] == 0)
            {
                return System.Text.Encoding.UTF8.GetString(dataBuffer, 0, dataBuffer.Length-1);
            }
            return System.Text.Encoding.UTF8.GetString(dataBuffer);
        }

        public void Parse()
        {
            CFItem documentRootItem;
            // The document root is the object stored at address 0.
            addressList.TryGetValue(0, out documentRootItem);
            CFObjectItem documentRootObject = (CFObjectItem)documentRootItem;
            ushort rootClassId = documentRootObject.ClassInfo.ClassId;
            switch (rootClassId)
            {
                // Only class id 151 produces a root node; any other id leaves Root null.
                case 151:
                    rootNode = new DocUserRoot(this, documentRootObject);
                    break;
            }
        }

        public DocNode Root
        {
            get
            {
                return rootNode;
            }
        }

        public BindingList<CFItem> Items
        {
            get
            {
                return cfItems;
            }
        }

        public bool HasItemAt(uint address)
        {
            return addressList.ContainsKey(address);
        }
    }
}
