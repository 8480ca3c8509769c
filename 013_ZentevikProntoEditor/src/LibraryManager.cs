using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Forms;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Keeps the libraries installed on this PC: the "Includes" folder under the configured
    /// IncludesFolder Path, one subfolder per library type (named by the type's string value, as
    /// in a project). Imports libraries that a loaded project brings along, and imports and exports
    /// the whole folder as a .gef archive.
    /// </summary>
    public class LibraryManager
    {
        public const string IncludesFolderName = "Includes";

        /// <summary>Zip comment that marks an exported library archive.</summary>
        private const string ExportComment = "LIB_1_0_0_0";

        private string includesPath;
        private Dictionary<LibraryType, Collection<LibraryObjectBase>> libraries = new Dictionary<LibraryType, Collection<LibraryObjectBase>>();

        /// <summary>Raised after the set of installed libraries has changed.</summary>
        public event EventHandler LibrariesChanged;

        public LibraryManager(string includesFolder)
        {
            includesPath = Path.Combine(includesFolder ?? "", IncludesFolderName);
        }

        public string IncludesPath
        {
            get { return includesPath; }
        }

        /// <summary>The subfolder that holds libraries of a type, here and in a project.</summary>
        public string GetLibrarySubFolder(LibraryType type)
        {
            return StringEnum.GetStringValue(type);
        }

        public string GetLibraryFolder(LibraryType type)
        {
            return Path.Combine(includesPath, GetLibrarySubFolder(type));
        }

        public Collection<LibraryObjectBase> GetLibraries(LibraryType type)
        {
            Collection<LibraryObjectBase> list;
            if (!libraries.TryGetValue(type, out list))
            {
                list = new Collection<LibraryObjectBase>();
                libraries[type] = list;
            }
            return list;
        }

        /// <summary>Scans the folder of every library type.</summary>
        public void PopulateAll()
        {
            libraries.Clear();
            foreach (LibraryType type in Enum.GetValues(typeof(LibraryType)))
            {
                Collection<LibraryObjectBase> list = GetLibraries(type);
                DirectoryInfo folder = new DirectoryInfo(GetLibraryFolder(type));
                if (!folder.Exists)
                    continue;
                foreach (FileInfo file in folder.GetFiles())
                {
                    if (file.Extension.Length == 0)
                        continue;
                    LibraryObjectBase library = LibraryFactory.CreateLibrary(file);
                    if (library != null)
                        list.Add(library);
                }
            }
            OnLibrariesChanged();
        }

        /// <summary>
        /// Finds the installed library with the file name of the given one; a library that is not
        /// installed yet is copied into the library folder. A library whose file is missing is
        /// handed back as it is. Returns true when a file was imported.
        /// </summary>
        public bool ImportIfNeeded(LibraryObjectBase library, out LibraryObjectBase localLibrary)
        {
            localLibrary = null;
            if (library == null)
                return false;

            foreach (LibraryObjectBase installed in GetLibraries(library.LibraryType))
            {
                if (string.Equals(installed.Filename, library.Filename, StringComparison.OrdinalIgnoreCase))
                {
                    localLibrary = installed;
                    return false;
                }
            }

            if (library.UnexistingFile)
            {
                localLibrary = library;
                return false;
            }

            try
            {
                string folder = GetLibraryFolder(library.LibraryType);
                Directory.CreateDirectory(folder);
                string target = Path.Combine(folder, library.Filename);
                library.FileInfo.CopyTo(target, true);
                localLibrary = LibraryFactory.CreateLibrary(target);
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }

            if (localLibrary == null)
            {
                localLibrary = library;
                return false;
            }
            GetLibraries(library.LibraryType).Add(localLibrary);
            OnLibrariesChanged();
            return true;
        }

        /// <summary>Removes an installed library file.</summary>
        public void Delete(LibraryObjectBase library)
        {
            if (library == null || library.FileInfo == null)
                return;
            library.FileInfo.Delete();
            GetLibraries(library.LibraryType).Remove(library);
            library.NotifyDeleted();
            OnLibrariesChanged();
        }

        /// <summary>File > Import library: merges with or replaces the installed libraries.</summary>
        public void Import(bool replace)
        {
            string caption = Program.RM.GetString("ImportProntoScriptLibraries");
            if (replace)
            {
                if (MessageBox.Show(Program.RM.GetString("WarningMessageForReplaceProntoScriptLibraries"),
                    Program.RM.GetString("ReplaceProntoScriptLibraries"), MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    return;
                }
            }

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "ProntoScript Library Export Files (*.gef)|*.gef";
            if (dlg.ShowDialog() != DialogResult.OK)
                return;

            string errorMessage;
            Cursor.Current = Cursors.WaitCursor;
            bool result = ImportFrom(dlg.FileName, replace, out errorMessage);
            Cursor.Current = Cursors.Default;
            if (!result)
                MessageBox.Show(errorMessage, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Unpacks an exported library archive into the library folders, after emptying them when
        /// replace is set. A file that is no library archive is refused.
        /// </summary>
        public bool ImportFrom(string gefFilePath, bool replace, out string errorMessage)
        {
            errorMessage = null;
            if (Zip.GetZipComments(gefFilePath) != ExportComment)
            {
                errorMessage = "The selected GEF file is either invalid or corrupt and cannot be imported.";
                return false;
            }

            if (replace && Directory.Exists(includesPath))
            {
                Directory.Delete(includesPath, true);
            }

            string comment;
            int fileCount;
            ZipError error = Zip.UnzipFile(gefFilePath, includesPath, out comment, out fileCount);
            PopulateAll();
            if (error != ZipError.Success)
            {
                errorMessage = "Failed to import the selected GEF file as it is either inaccessible or corrupt.";
                return false;
            }
            return true;
        }

        /// <summary>File > Export library: writes all installed libraries to a .gef archive.</summary>
        public void Export()
        {
            string caption = Program.RM.GetString("ExportProntoScriptLibraries");
            if (!Directory.Exists(includesPath))
            {
                MessageBox.Show(Program.RM.GetString("WarningMessageForCorruptScriptLibraries"), caption,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.DefaultExt = "gef";
            dlg.Filter = "ProntoScript Library Export Files (*.gef)|*.gef";
            dlg.FileName = "ProntoScriptLibraries.gef";
            if (dlg.ShowDialog() != DialogResult.OK)
                return;

            string errorMessage;
            Cursor.Current = Cursors.WaitCursor;
            bool result = ExportTo(dlg.FileName, out errorMessage);
            Cursor.Current = Cursors.Default;
            if (!result)
                MessageBox.Show(errorMessage, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public bool ExportTo(string gefFilePath, out string errorMessage)
        {
            errorMessage = null;
            ZipError error = Zip.ZipFiles(includesPath, gefFilePath, ExportComment);
            switch (error)
            {
                case ZipError.Success:
                    return true;
                case ZipError.InputFolderEmpty:
                    errorMessage = "There are no ProntoScript libraries to export.";
                    break;
                case ZipError.OutputZipFileInaccessible:
                case ZipError.LowDiskSpace:
                    errorMessage = "The target GEF file could not be written. Please select another location and try again.";
                    break;
                default:
                    errorMessage = Program.RM.GetString("WarningMessageForCorruptScriptLibraries");
                    break;
            }
            return false;
        }

        private void OnLibrariesChanged()
        {
            if (LibrariesChanged != null)
                LibrariesChanged(this, EventArgs.Empty);
        }
    }
}
