using System.IO;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Removes the editor's temporary folders.
    /// </summary>
    public static class DeleteDirectoriesAndFiles
    {
        /// <summary>
        /// Deletes the folder with everything below it. Read-only files (as unzipped from a
        /// project) are made writable first. A folder that does not exist is left alone.
        /// </summary>
        public static void DeleteDirectory(string path)
        {
            if (!Directory.Exists(path))
                return;
            foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                File.SetAttributes(file, FileAttributes.Normal);
            Directory.Delete(path, true);
        }
    }
}
