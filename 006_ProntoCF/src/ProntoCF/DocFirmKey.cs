/*
 * A node that adds no behaviour beyond DocNode.
 */
namespace ProntoCF
{
    class DocFirmKey : DocNode
    {
        public DocFirmKey(CFDocument doc, CFObjectItem objectItem)
            : base(doc, objectItem)
        {
        }
    }
}
