/*
 * Defines the project parser contract: load and save by filename with bool results, progress
 * subscription, version numbers, and a flag for invalid libraries having been validated.
 */
using System.ComponentModel;

namespace Zentevik.Pronto.Editor.XmlParser
{
    public delegate void XmlProgressHandler(object sender, ProgressChangedEventArgs e);

    public interface IXmlParser
    {
        bool Load(string filename);
        bool Save(string filename);
        void Subscribe(XmlProgressHandler xmlProgress);
        void UnSubscribe(XmlProgressHandler xmlProgress);
        int MajorVersion { get; }
        int MinorVersion { get; }
        bool InvalidLibrariesValidated { get; }
        }
}
