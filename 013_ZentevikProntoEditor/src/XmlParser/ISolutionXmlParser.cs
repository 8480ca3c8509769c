/*
 * Defines the solution parser contract: Load reports failure text through errorMessage, Save
 * returns only a bool, and progress handlers are added and removed with Subscribe and UnSubscribe.
 */
using System.ComponentModel;

namespace Zentevik.Pronto.Editor.XmlParser
{
    public delegate void SolutionXmlProgressHandler(object sender, ProgressChangedEventArgs e);

    public interface ISolutionXmlParser
    {
        bool Load(string xmlFilePath, out string errorMessage);
        bool Save(string xmlFilePath);
        void Subscribe(SolutionXmlProgressHandler xmlProgress);
        void UnSubscribe(SolutionXmlProgressHandler xmlProgress);
        int MajorVersion { get; }
        int MinorVersion { get; }
    }
}
