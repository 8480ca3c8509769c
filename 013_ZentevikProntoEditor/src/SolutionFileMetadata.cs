/*
 * Mutable value holding a solution file's XML version numbers and comments.
 */
namespace Zentevik.Pronto.Editor
{
    public struct SolutionFileMetadata
    {
        public int XmlMajorVersion;
        public int XmlMinorVersion;
        public string  Comments;
    }
}
