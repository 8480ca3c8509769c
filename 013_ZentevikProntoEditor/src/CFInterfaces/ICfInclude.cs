/*
 * Contract for a library include with its path, version, file info and library type. Valid is
 * redeclared here and hides ICfElement.Valid, so one public property satisfies both.
 */
using System;
using System.IO;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfInclude : ICfElement
    {
        LibraryObjectBase LibraryObject { get; set; }
        string Path { get; }
        string Version { get; }
        string Filename { get; }
        FileInfo FileInfo { get; }
        LibraryType LibraryType { get; }
        bool Valid { get; }
    }
}
