/*
 * Drives the archive helpers end to end on temporary folders. A folder is zipped with a comment,
 * then the archive is queried, one entry is read into memory, and the whole archive is unzipped
 * while progress is recorded. Two tests build an archive holding an entry whose name climbs one
 * folder up. They check that both UnzipFile and the Zip.exe program extract only the plain entry.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using Zentevik.Pronto.Common;
using Zip = Zentevik.Pronto.Common.Zip;

namespace Setup.Tests
{
    public class ZipTests
    {
        // An archive with one plain entry and one whose name climbs out of the output folder.
        static string ArchiveWithEscapingEntry(string root)
        {
            string zip = Path.Combine(root, "escape.zip");
            using (var stream = new ZipOutputStream(File.Create(zip)))
            {
                foreach (string name in new[] { "ok.txt", "../escaped.txt" })
                {
                    stream.PutNextEntry(new ZipEntry(name));
                    // Each entry holds its own name as ASCII, so ok.txt extracts with the text
                    // "ok.txt", which the program test checks.
                    byte[] data = Encoding.ASCII.GetBytes(name);
                    stream.Write(data, 0, data.Length);
                }
            }
            return zip;
        }

        [Fact]
        public void ZipsAFolderWithACommentThenListsExtractsAndUnzipsIt()
        {
            string root = Programs.TempFolder();
            string input = Path.Combine(root, "in");
            Directory.CreateDirectory(Path.Combine(input, "Project"));
            File.WriteAllText(Path.Combine(input, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(input, "Project", "Database.xml"), "<db/>");
            string zip = Path.Combine(root, "solution.zip");

            Assert.Equal(ZipError.Success, Zip.ZipFiles(input, zip, "Version 4.1"));
            Assert.Equal("Version 4.1", Zip.GetZipComments(zip));
            var files = new ArrayList();
            // EnumFiles walks the input folder, not the archive; a count of two means it goes into
            // the Project subfolder too.
            Assert.True(Zip.EnumFiles(input, ref files));
            Assert.Equal(2, files.Count);
            // Entry paths are matched relative to the zipped folder, with backslashes.
            Assert.True(Zip.ContainsFile(zip, "Project\\Database.xml"));
            Assert.False(Zip.ContainsFile(zip, "Project\\Missing.xml"));
            using (var one = new MemoryStream())
            {
                Assert.True(Zip.ExtractFileFromZip(zip, "Project\\Database.xml", one));
                Assert.Equal("<db/>", Encoding.ASCII.GetString(one.ToArray()));
            }

            var progress = new List<int>();
            ZipProgressHandler handler = (sender, e) => progress.Add(e.ProgressPercentage);
            // ZipProgress is static on the type, so the handler is removed in finally; otherwise
            // later tests would keep adding to this list.
            Zip.ZipProgress += handler;
            string comments;
            int count;
            try
            {
                Assert.Equal(ZipError.Success, Zip.UnzipFile(zip, Path.Combine(root, "out"), out comments, out count));
            }
            finally
            {
                Zip.ZipProgress -= handler;
            }
            Assert.Equal("Version 4.1", comments);
            Assert.Equal(2, count);
            // With two entries the expected values fit one report per entry: 1 of 2 gives 50, and
            // 2 of 2 gives 100.
            Assert.Equal(new[] { 50, 100 }, progress);
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(root, "out", "a.txt")));
            Assert.Equal("<db/>", File.ReadAllText(Path.Combine(root, "out", "Project", "Database.xml")));
        }

        [Fact]
        public void UnzipSkipsAnEntryThatWouldLandOutsideTheOutputFolder()
        {
            string root = Programs.TempFolder();
            string zip = ArchiveWithEscapingEntry(root);
            string comments;
            int count;

            // The skipped entry is not an error: the result stays Success while count drops to 1.
            Assert.Equal(ZipError.Success, Zip.UnzipFile(zip, Path.Combine(root, "out"), out comments, out count));

            Assert.Equal(1, count);
            Assert.True(File.Exists(Path.Combine(root, "out", "ok.txt")));
            // The escaping name resolves to root, the parent of out, so that is where a leaked
            // file would show.
            Assert.False(File.Exists(Path.Combine(root, "escaped.txt")));
        }

        [Fact]
        public void ZipProgramUnzipsSkipsEscapingEntriesAndReportsAMissingArchive()
        {
            string root = Programs.TempFolder();
            string zip = ArchiveWithEscapingEntry(root);
            string output;

            // Run returns the exit code and captures standard output; the e verb takes the archive
            // and then the output folder, both quoted for spaces.
            Assert.Equal(0, Programs.Run("Zip.exe", "e \"" + zip + "\" \"" + Path.Combine(root, "out") + "\"", out output));
            Assert.Equal("Success", output.Trim());
            Assert.Equal("ok.txt", File.ReadAllText(Path.Combine(root, "out", "ok.txt")));
            Assert.False(File.Exists(Path.Combine(root, "escaped.txt")));

            // Only the printed error name is checked here, and no output folder may be left
            // behind.
            Programs.Run("Zip.exe", "e \"" + Path.Combine(root, "missing.zip") + "\" \"" + Path.Combine(root, "out2") + "\"", out output);
            Assert.Equal("InputZipFileInaccessible", output.Trim());
            Assert.False(Directory.Exists(Path.Combine(root, "out2")));
        }
    }
}
