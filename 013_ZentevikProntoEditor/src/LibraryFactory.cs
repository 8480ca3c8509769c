using System;
using System.IO;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Factory to create library objects from a library file, chosen by the file's extension.
	/// </summary>
	public class LibraryFactory
	{
        public static LibraryObjectBase CreateLibrary(string path)
        {
            // Creating the FileInfo does not require the file to exist.
            FileInfo fileInfo = new FileInfo(path);
            return CreateLibrary(fileInfo);
        }

		public static LibraryObjectBase CreateLibrary(FileInfo fileInfo)
		{
            LibraryObjectBase library = null;
			// Extension includes the leading period. The path must have an extension, because an
			// empty Extension makes Substring(1) throw.
			string extension = fileInfo.Extension.Substring(1); // this removes the period
			// Extensions match without regard to case, so ".ABC" and ".abc" create the same
			// library type.
			if (extension.Equals(LibraryScript.EXTENSION, StringComparison.InvariantCultureIgnoreCase))
				library = new LibraryScript(fileInfo);
            else if (extension.Equals(LibraryScriptProtected.EXTENSION, StringComparison.InvariantCultureIgnoreCase))
                library = new LibraryScriptProtected(fileInfo);

			// An extension that matches neither library type returns null, so callers must check
			// the result.
			return library;
		}
	}
}
