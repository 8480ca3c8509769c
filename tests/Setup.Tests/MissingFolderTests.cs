/*
 * Checks that an archive path inside a folder that was never made is reported as
 * InputZipFileInaccessible, both by the library call Zip.UnzipFile and by the Zip.exe program run
 * under Mono through Programs.Run.
 */
using System.IO;
using Xunit;
using Zentevik.Pronto.Common;
using Zip = Zentevik.Pronto.Common.Zip;

namespace Setup.Tests
{
    // An archive asked for in a folder that is gone, as a recent file whose folder was deleted.
    public class MissingFolderTests
    {
        [Fact]
        public void UnzipReportsAnArchiveInAMissingFolderAsInaccessible()
        {
            string root = Programs.TempFolder();
            string comments;
            int count;

            // root exists, but its gone subfolder is never created, so the archive's folder is
            // missing.
            Assert.Equal(ZipError.InputZipFileInaccessible,
                Zip.UnzipFile(Path.Combine(root, "gone", "solution.zip"), Path.Combine(root, "out"), out comments, out count));
        }

        [Fact]
        public void ZipProgramReportsAnArchiveInAMissingFolderAsInaccessible()
        {
            string root = Programs.TempFolder();
            string output;

            // Even for this failure the program exits with 0; it reports the error by printing the
            // error's name on standard output.
            Assert.Equal(0, Programs.Run("Zip.exe", "e \"" + Path.Combine(root, "gone", "a.zip") + "\" \"" + Path.Combine(root, "out") + "\"", out output));
            Assert.Equal("InputZipFileInaccessible", output.Trim());
        }
    }
}
