namespace Zip
{
    using System;
    using System.IO;
    using ICSharpCode.SharpZipLib.Zip;
    class Program
    {
        /// <summary>
        /// Enumeration for Zip result
        /// </summary>
        public enum ZipError
        {
            Success,                    // Success
            InputFolderEmpty,           // File is empty or doesn't exist
            InputFolderInaccessible,    // Access error to the folder
            InputZipFileInaccessible,   // Access error to the input zip file
            OutputZipFileInaccessible,  // Access error to the output zip file
            OutputFolderInaccessible,   // Access error to output folder
        }

        static void Main(string[] args)
        {
            // The only supported mode is "e" followed by exactly two paths; anything else prints
            // usage.
            if (3 == args.Length && "e" == args[0])
            {
                string inputZipFile = args[1];
                string outputDir = args[2];
                if (string.IsNullOrEmpty(inputZipFile) || string.IsNullOrEmpty(outputDir))
                {
                    Console.WriteLine("Usage : Zip e <Input Zip File> <Output Zip File>");
                    return;
                }
                ZipError result = UnzipFile(inputZipFile, outputDir);
                Console.WriteLine(result.ToString());
            }
            else
            {
                Console.WriteLine("Usage : Zip e <Input Zip File> <Output Zip File>");
            }
        }
        /// <summary>
        /// Method to unzip a compressed zip archive
        /// </summary>
        /// <param name="inputZipFile">Input zip file </param>
        /// <param name="outputDirectory">Output directory that the contents of the zip file will be written on</param>
        /// <returns>Enumeration member representing the result</returns>
        public static ZipError UnzipFile(string inputZipFile, string outputDirectory)
        {
            // Throw an ArgumentNullException if invalid arguments are given
            if (inputZipFile == null || outputDirectory == null)
            {
                throw new ArgumentNullException("The Input ZipFile and/or Output Dir cannot be null");
            }
            FileStream inputFileStream = null;
            // Check if compressedFile path is valid, and that it and directory are accessible
            try
            {
                inputFileStream = File.OpenRead(inputZipFile);
            }
            catch (Exception e)
            {
                // Only these exception types map to InputZipFileInaccessible; any other
                // exception is caught and ignored, so execution goes on with a null stream.
                if (e is UnauthorizedAccessException ||
                    e is PathTooLongException ||
                    e is System.IO.FileNotFoundException ||
                    e is IOException)
                {
                    if (null != inputFileStream)
                        inputFileStream.Close();
                    return ZipError.InputZipFileInaccessible;
                }
            }

            string filePath = null;
            string directoryPath = null;
            // Continue while there are entries from GetNextEntry
            ZipEntry entry;
            // The entry loop reads sequentially from the start of the archive; each Read below
            // returns only the current entry's data and then 0 at its end.
            ZipInputStream zipInputStream = new ZipInputStream(inputFileStream);
            while (null != (entry = zipInputStream.GetNextEntry()))
            {
                // Declare FileStream for writing to later
                FileStream output = null;         
                // Wrap all work with files within try block
                try
                {
                    // Create filePath if entry name is valid
                    if (0 == entry.Name.Length)
                    {
                        // Entries with an empty name are skipped, because they would resolve to
                        // the output folder itself.
                        continue;
                    }
                    // Entry names are joined with the platform separator and not checked further,
                    // so the containment check below is what keeps writes inside the output folder.
                    filePath = Path.Combine(outputDirectory, entry.Name);
                    // Skip entries whose path resolves outside the output directory
                    if (!IsWithinDirectory(filePath, outputDirectory))
                    {
                        continue;
                    }
                    // Check if entry is a directory
                    if (entry.IsDirectory)
                    {
                        // if the directory does not exist, create the directory
                        directoryPath = Path.GetDirectoryName(filePath);
                        // For a directory entry whose name ends in a separator, GetDirectoryName
                        // drops only the trailing separator, so this creates the directory itself.
                        if (!Directory.Exists(directoryPath))
                        {
                            Directory.CreateDirectory(directoryPath);
                        }
                        continue;
                    }
                    // Check if entry is a file
                    else if (entry.IsFile)
                    {
                        // if the directory does not exist, create the directory
                        directoryPath = Path.GetDirectoryName(filePath);
                        // Parent folders are created for file entries even when the archive holds
                        // no directory entry for them.
                        if (!Directory.Exists(directoryPath))
                        {
                            Directory.CreateDirectory(directoryPath);
                        }
                    }
                    // Create file in provided location on machine if not a directory
                    // Prepare for overwriting by checking if the destination file already exists in the target directory
                    if (File.Exists(filePath))
                    {
                        // Set the desired properties
                        File.SetAttributes(filePath, FileAttributes.Normal);
                        File.Delete(filePath);                        
                    }
                    // Create the output file
                    output = File.Create(filePath);
                    // Create an output stream (destination) to use within the read\write loop
                    int size = 2048;
                    byte[] data = new byte[2048];
                    // The loop copies in 2048-byte chunks until Read returns 0, so an empty entry
                    // yields an empty file.
                    while (true)
                    {
                        // Read up to n bytes from the input stream (source) and loop through until 'size' is reached (end of the stream)
                        size = zipInputStream.Read(data, 0, data.Length);
                        // Continue while size is greater than 0
                        if (size <= 0)
                        {
                            // Set flag to terminate while loop
                            break;
                        }
                        // Write the input to the stream (destination)
                        output.Write(data, 0, size);
                    }
                    // Close output
                    output.Close();
                }
                catch (Exception e)
                {
                    // Swallow the exception types required to stop the unwinding of the stack and sequential excutation
                    if (e is UnauthorizedAccessException ||
                        e is DirectoryNotFoundException ||
                        e is PathTooLongException ||
                        e is FileNotFoundException)
                    {
                        if (null != output)
                            output.Close();
                        continue;
                    }
                }                
            }
            zipInputStream.Close();
            inputFileStream.Close();
            // Success is returned whether or not some entries were skipped.
            return ZipError.Success;
        }

        private static bool IsWithinDirectory(string path, string directory)
        {
            // Appending one separator after trimming makes the check match whole folder names
            // only: with base C:\out, C:\out\a.txt passes but C:\outside\a.txt does not, and
            // C:\out\ is not doubled into C:\out\\.
            string basePath = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            // Both sides are full paths, so entry names containing .. segments are resolved before
            // comparing; entries that climb out of the output folder fail here.
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
