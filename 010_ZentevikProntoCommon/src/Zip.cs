/*
 * Static helpers over SharpZipLib that zip a directory tree into one archive, unzip an archive
 * into a folder, and copy a single entry into a caller's stream. Other helpers read an archive's
 * comment or test whether it holds an entry. ZipFiles and UnzipFile log the listed file-system
 * failures through Log.Exception and report them as ZipError values. They also raise percentage
 * progress through the static ZipProgress event as items are processed. Entry names inside
 * archives use forward slashes, so backslashes in caller paths are converted when entries are
 * looked up or written, and EnumFiles supplies the file list that ZipFiles compresses.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using System.Runtime.InteropServices;

namespace Zentevik.Pronto.Common
{
    /// <summary>
    /// Fields follow the order of the Win32 COPYDATASTRUCT, where lpData points to cbData bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4,
            CharSet = CharSet.Auto)]
    public struct COPYDATASTRUCT
    {
        public Int32 dwData;
        public Int32 cbData;
        public IntPtr lpData;
    }
    /// <summary>
    /// Receives the percentage as ProgressPercentage and the string Zip as UserState.
    /// </summary>
    public delegate void ZipProgressHandler(object sender, System.ComponentModel.ProgressChangedEventArgs e);

    public enum ZipError
    {
        Success = 0,
        InputFolderEmpty,
        InputFolderInaccessible,
        InputZipFileInaccessible,
        OutputZipFileInaccessible,
        OutputFolderInaccessible,
        LowDiskSpace,
    };

    public class Zip
    {
        /// <summary>
        /// Handler chain shared by every call of both zip operations; subscriptions stay until they
        /// are removed.
        /// </summary>
        private static ZipProgressHandler d;
        public static event ZipProgressHandler ZipProgress
        {

            // Synchronized on a static accessor locks on the type, so concurrent subscribe and
            // unsubscribe calls are serialized.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                d += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                d -= value;
            }
        }

        public static void OnZipProgress(System.ComponentModel.ProgressChangedEventArgs e)
        {
            if (d != null)
            {
                // The sender is a fresh object, so it does not identify which operation reported
                // progress.
                d(new object(), e);
            }
        }
        /// <summary>
        /// Copies one entry's bytes into the caller's stream and returns true. It returns false
        /// when the entry is missing, is a directory or the copy fails; the stream is written but
        /// neither rewound nor closed.
        /// </summary>
        public static bool ExtractFileFromZip(String inputZipFile, String fileName, Stream stream)
        {
            // Entry names use /, so docs\a.txt is looked up as docs/a.txt.
            fileName = fileName.Replace("\\", "/");
            // This lookup runs outside the try, so an error opening or reading the archive here
            // reaches the caller instead of returning false.
            ZipFile zf = new ZipFile(inputZipFile);
            ZipEntry entry = zf.GetEntry(fileName);
            zf.Close();

            if (entry == null)
            {
                return false;
            }
            if (entry.IsDirectory)
            {
                return false;
            }

            if (entry.IsFile == false)
            {
                return false;
            }

            try
            {
                // The data is then read sequentially, scanning the entries until a name matches
                // exactly.
                using (FileStream fsInput = File.OpenRead(inputZipFile))
                {
                    using (ZipInputStream zipStream = new ZipInputStream(fsInput))
                    {
                        while ((entry = zipStream.GetNextEntry()) != null)
                        {
                            if (entry.Name == fileName)
                            {
                                // Copies in 2 KB chunks until Read returns 0 at the end of this
                                // entry.
                                int size = 2048;
                                byte[] buffer = new byte[2048];
                                while (true)
                                {
                                    size = zipStream.Read(buffer, 0, buffer.Length);
                                    if (size <= 0)
                                    {
                                        break;
                                    }
                                    stream.Write(buffer, 0, size);
                                }
                                return true;
                            }
                        }
                    }
                }

                // Reached only when the sequential scan never meets the name found by the lookup
                // above.
                return false;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                return false;

            }
        }

        /// <summary>
        /// Unzip the input file to the output directory
        /// </summary>
        ///<returns>
        ///ZipError: returns the zip error in sucessful operation ZipError.Success is returned
        /// </returns>
        /// <exceptions>
        /// An ArgumentNullException is thrown if any of the inputs are null.
        /// </exceptions>
        public static ZipError UnzipFile(string inputZipFile, string outputDirectory, out string zipComments, out int fileCount)
        {
            if ((inputZipFile == null) || (outputDirectory == null))
            {
                throw new ArgumentNullException("The Input ZipFile and/or Output Dir cannot be null");

            }
            // Counts entries processed; entries skipped by the path check or by a caught I/O error
            // are not counted.
            fileCount = 0;
            FileStream inputFileStream = null;
            try
            {
                inputFileStream = File.OpenRead(inputZipFile);
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                if ((ex is UnauthorizedAccessException) ||
                    (ex is PathTooLongException) ||
                    (ex is IOException) ||
                    (ex is FileNotFoundException))
                {
                    // The out parameter must be assigned before returning.
                    zipComments = null;
                    if (inputFileStream != null)
                    {
                        inputFileStream.Close();
                    }
                    return ZipError.InputZipFileInaccessible;
                }
            }
            // A second, indexed open reads the entry count and the archive comment and then
            // closes; extraction uses the stream opened above.
            ZipFile zf = new ZipFile(inputZipFile);
            // Size counts every entry, directories included, and is the denominator for progress.
            int totalItemsInZip = zf.Size;

            zipComments = zf.ZipFileComment;

            zf.Close();

            int progressValue = 0;
            string outputFilePath = null;
            string fileDir = null;
            ZipEntry entry;

            ZipInputStream strmIn = new ZipInputStream(inputFileStream);
            while ((entry = strmIn.GetNextEntry()) != null)
            {
                FileStream strmOut = null;
                try
                {
                    if (entry.Name.Length > 0)
                    {
                        // Both paths are made absolute, and the base ends in a separator so that
                        // C:\out does not accept C:\outside. Example: the entry ../x.txt resolves
                        // to C:\x.txt, fails the prefix test and is skipped.
                        string baseDirectory = Path.GetFullPath(outputDirectory + Path.DirectorySeparatorChar);
                        outputFilePath = Path.GetFullPath(Path.Combine(outputDirectory, entry.Name));
                        if (!outputFilePath.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        // For a directory entry such as a/b/ the full path ends in a separator, so
                        // this is the directory itself; it is created below even though no file is
                        // written.
                        fileDir = Path.GetDirectoryName(outputFilePath);

                        // Create the directory path if it doesn't exists
                        if (!Directory.Exists(fileDir))
                        {
                            Directory.CreateDirectory(fileDir);
                        }

                        // Delete the output file if it already exists
                        if (File.Exists(outputFilePath))
                        {
                            // Resetting the attributes clears read-only, so the delete can succeed
                            // on such files.
                            File.SetAttributes(outputFilePath, FileAttributes.Normal);
                            File.Delete(outputFilePath);
                        }

                        if (entry.IsFile)
                        {
                            //Create a file
                            strmOut = File.Create(outputFilePath);

                            // Read returns 0 at the end of the current entry, not at the end of
                            // the archive.
                            int size = 2048;
                            byte[] buffer = new byte[2048];

                            while (true)
                            {
                                size = strmIn.Read(buffer, 0, buffer.Length);

                                if (size > 0)
                                {
                                    strmOut.Write(buffer, 0, size);

                                }
                                else
                                {
                                    break;
                                }

                            }

                            strmOut.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                    if ((ex is UnauthorizedAccessException) ||
                        (ex is DirectoryNotFoundException) ||
                        (ex is PathTooLongException) ||
                        (ex is IOException) ||
                        (ex is FileNotFoundException))
                    {

                        if (strmOut != null)
                        {
                            strmOut.Close();
                        }

                        // Access, path and I/O errors skip this entry without counting it; other
                        // exceptions fall through and the entry is still counted.
                        continue;
                    }
                }
                fileCount++;

                // 0x64 scales the count to a percentage, and an event fires only when the
                // whole-number value rises. Example: 3 of 8 entries gives 300/8 = 37.5, truncated
                // to 37.
                int td = (int)((float)0x64 * fileCount / (float)totalItemsInZip);
                if (td > progressValue)
                {
                    progressValue = td;
                    System.ComponentModel.ProgressChangedEventArgs e =
                        new System.ComponentModel.ProgressChangedEventArgs(progressValue, "Zip");
                    OnZipProgress(e);
                }
            }

            // Success is returned even when some entries were skipped.
            strmIn.Close();
            inputFileStream.Close();

            return ZipError.Success;

        }

        /// <summary>
        /// Zips the inputDirectory files to the outputZipFile
        /// </summary>
        /// <remarks>
        /// This defaults to using file compression
        /// </remarks>
        ///<returns>
        ///ZipError: returns the zip error in sucessful operation ZipError.Success is returned
        /// </returns>
        /// <exceptions>
        /// An ArgumentNullException is thrown if any of the inputs are null.
        /// </exceptions>
        public static ZipError ZipFiles(string inputDirectory, string outputZipFile, string zipComments)
        {
            if ((inputDirectory == null) || (outputZipFile == null))
            {

                throw new ArgumentNullException("The Input Dir and/or the output Zip File cannot be null");

            }
            FileStream outputZipStream = null;
            try
            {
                // Creating the archive first truncates any existing file at outputZipFile.
                outputZipStream = File.Create(outputZipFile);
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                if ((ex is UnauthorizedAccessException) ||
                    (ex is PathTooLongException) ||
                    (ex is IOException) ||
                    (ex is DirectoryNotFoundException))
                {

                    return ZipError.OutputZipFileInaccessible;
                }
            }

            ZipOutputStream strmZipOutputStream = new ZipOutputStream(outputZipStream);

            // Deflate level 5 on SharpZipLib's scale of 0 to 9.
            strmZipOutputStream.SetLevel(5);
            strmZipOutputStream.SetComment(zipComments);

            //dump just the file names, stripping the paths
            int index = inputDirectory.Length;
            // index is the length of the prefix to strip, including one separator. C:\Data (7
            // characters) and C:\Data\ (8 characters) both give 8, so C:\Data\x\y.xml is stored as
            // x/y.xml.
            if (inputDirectory.Substring(inputDirectory.Length - 1) != Path.DirectorySeparatorChar.ToString())
            {
                index = index + 1;
            }

            ArrayList fileList = new ArrayList();
            // The archive file already exists at this point, so it stays on disk after either of
            // the early returns below.
            bool enumerateResult = EnumFiles(inputDirectory, ref fileList);

            if (enumerateResult == false)
            {
                strmZipOutputStream.Close();
                outputZipStream.Close();

                return ZipError.InputFolderInaccessible;

            }
            else if (fileList.Count == 0)
            {

                strmZipOutputStream.Close();
                outputZipStream.Close();

                return ZipError.InputFolderEmpty;
            }

            // One 2 KB buffer is reused for every file.
            byte[] buffer = new byte[2048];
            int fileCounter = 0;
            int progressValue = 0;
            foreach (string filepath in fileList)
            {
                FileStream fileStream = null;
                try
                {
                    fileStream = File.OpenRead(filepath);
                    //Make the full path as part of the entry name e.g "\\Project\\Database.xml"
                    string fileNameInArchive = filepath.Substring(index).Replace("\\", "/");
                    //Get the file information, this will tell us the file date
                    ZipEntry newEntry = new ZipEntry(fileNameInArchive);
                    FileInfo fileInfo = new FileInfo(filepath);
                    // The entry's timestamp is the source file's last write time.
                    newEntry.DateTime = fileInfo.LastWriteTime;

                    //Assigning the output stream 
                    strmZipOutputStream.PutNextEntry(newEntry);

                    // Read 2K at a time until EOF
                    while (true)
                    {
                        int readCount = fileStream.Read(buffer, 0, buffer.Length);
                        if (readCount > 0)
                        {
                            strmZipOutputStream.Write(buffer, 0, readCount);

                        }
                        else
                        {
                            break;

                        }

                    }

                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                    // PathTooLongException and FileNotFoundException derive from IOException, so
                    // they are tested first and only skip the file. Any other IOException closes
                    // the archive and returns LowDiskSpace.
                    if ((ex is UnauthorizedAccessException) ||
                        (ex is PathTooLongException) ||
                        (ex is FileNotFoundException))
                    {
                        if (fileStream != null)
                        {
                            fileStream.Close();
                        }

                        // Skipped files are not counted, so progress can end below 100.
                        continue;

                    }
                    else if (ex is System.IO.IOException)
                    {

                        if (fileStream != null)
                        {
                            fileStream.Close();
                        }

                        try
                        {
                            // Closing the zip stream can itself throw while flushing; that error
                            // is logged so the file stream is still closed.
                            strmZipOutputStream.Close();
                        }
                        catch (IOException closeEx)
                        {
                            Log.Exception(closeEx);
                        }
                        outputZipStream.Close();
                        return ZipError.LowDiskSpace;
                    }

                }
                finally
                {
                    // Runs on every path, continue and return included, so the input file is
                    // released either way; closing a stream twice has no further effect.
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                }

                fileCounter++;

                // Same percentage rule as UnzipFile, measured against the files listed rather than
                // the files stored.
                int td = (int)((float)0x64 * fileCounter / (float)fileList.Count);
                if (td > progressValue)
                {
                    progressValue = td;
                    System.ComponentModel.ProgressChangedEventArgs e = new System.ComponentModel.ProgressChangedEventArgs(progressValue, "Zip");
                    OnZipProgress(e);

                }
            }

            try
            {
                // Finish writes the archive's central directory; an IOException from here returns
                // LowDiskSpace, and the finally closes both streams on every path.
                strmZipOutputStream.Finish();
                strmZipOutputStream.Close();
                outputZipStream.Close();
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                if (ex is System.IO.IOException)
                {
                    return ZipError.LowDiskSpace;
                }

            }
            finally
            {
                strmZipOutputStream.Close();
                outputZipStream.Close();

            }

            return ZipError.Success;
        }

        /// <summary>
        /// Returns the archive comment, or null when the archive cannot be opened or read.
        /// </summary>
        public static string GetZipComments(string zipFile)
        {
            string zipComments = null;
            try
            {
                ZipFile zf = new ZipFile(zipFile);
                zipComments = zf.ZipFileComment;
                zf.Close();

            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            return zipComments;

        }

        /// <summary>
        /// This method walks through the directory and collects filenames in an arralist
        /// </summary>
        /// <exceptions>
        /// An ArgumentNullException is thrown if any of the inputs are null.
        /// </exceptions>
        public static bool EnumFiles(string path, ref ArrayList fileList)
        {
            if ((path == null))
            {
                throw new ArgumentNullException("The Input Path cannot be null");
            }
            try
            {
                //add all the files at this directory
                string[] files = Directory.GetFiles(path);
                foreach (string file in files)
                {
                    fileList.Add(file);
                }
                //go thru each of the directories at this path.
                string[] dirs = Directory.GetDirectories(path);
                foreach (string dir in dirs)
                {
                    EnumFiles(dir, ref fileList);
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                if ((ex is UnauthorizedAccessException) ||
                    (ex is ArgumentException) ||
                    (ex is ArgumentNullException) ||
                    (ex is PathTooLongException) ||
                    (ex is DirectoryNotFoundException) ||
                    (ex is IOException))
                {
                    return false;
                }
            }

            return true;

        }


        /// <summary>
        /// Looks the name up, with / separators, through the archive's index; any exception, such
        /// as a missing or unreadable archive, yields false.
        /// </summary>
        public static bool ContainsFile(string inputZipFile, string fileName)
        {
            try
            {
                fileName = fileName.Replace("\\", "/");

                ZipFile zf = new ZipFile(inputZipFile);
                ZipEntry entry = zf.GetEntry(fileName);
                zf.Close();

                if (entry == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                return false;
            }
        }
    }
}
