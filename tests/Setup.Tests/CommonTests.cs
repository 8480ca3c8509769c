/*
 * Covers the shared library: the recent-file list kept in the application config across separate
 * starts, ImageSource loading, conversion, thumbnails, comparison, saving and raw data, drawing
 * while another thread reloads, and Log output. The recent-file runs each execute in their own
 * AppDomain with the same config file, and each hands back its menu texts through domain data
 * under "result". Tests change the console, the current directory and the config, so parallel runs
 * are turned off for the assembly.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zentevik.Pronto.Common;

// Some tests change process-wide state (console, environment, static config path), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Setup.Tests
{
    public class CommonTests
    {
        /// <summary>
        /// Joins the texts of the menu's drop-down items with ';', which is how the recent-file
        /// results are compared.
        /// </summary>
        static string Texts(ToolStripMenuItem menu)
        {
            return string.Join(";", menu.DropDownItems.Cast<ToolStripItem>().Select(item => item.Text));
        }

        // Each run below stands for one start of the editor: Mono reads a config file once per domain.
        static void FirstRun()
        {
            var recent = new ToolStripMenuItem("Recent Files");
            // Four is the most entries the list keeps, and the lambda is what a click on an entry
            // calls with the full path.
            var manager = new RecentFileListManager(recent, path => { }, 4);
            manager.AddToRecentFiles("/projects/Home.xcf");
            manager.AddToRecentFiles("/projects/Den.mxcf");
            // Adding Home again does not add a third entry; Home ends first, then Den, as "1
            // Home.xcf;2 Den.mxcf" shows.
            manager.AddToRecentFiles("/projects/Home.xcf");
            // Stores the result in the domain's data under "result", since only such data can be
            // handed back out of the domain.
            AppDomain.CurrentDomain.SetData("result", Texts(recent));
        }

        static void SecondRun()
        {
            var recent = new ToolStripMenuItem("Recent Files");
            string clicked = null;
            var manager = new RecentFileListManager(recent, path => clicked = path, 4);
            string loaded = Texts(recent);
            // Entry 1 is Den, so the click hands back its full path, not the numbered text.
            recent.DropDownItems[1].PerformClick();
            manager.RemoveFromRecentFiles("/projects/Home.xcf");
            AppDomain.CurrentDomain.SetData("result", string.Join("|", loaded, clicked, Texts(recent)));
        }

        static void ThirdRun()
        {
            var recent = new ToolStripMenuItem("Recent Files");
            new RecentFileListManager(recent, path => { }, 4);
            string first;
            // Reads the first saved entry straight from the config to show that the removal in the
            // second run was written back.
            AppConfiguration.GetValue("Recent File List 0", out first);
            AppDomain.CurrentDomain.SetData("result", Texts(recent) + "|" + (first ?? "(none)"));
        }

        [Fact]
        public void RecentFilesAreKeptInTheConfig()
        {
            string config = Path.Combine(Programs.TempFolder(), "Editor.exe.config");
            // Every run starts from the same empty configuration; whatever later runs see must
            // have been written by earlier ones.
            File.WriteAllText(config, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n</configuration>\n");

            Assert.Equal("1 Home.xcf;2 Den.mxcf", Programs.InDomain(config, FirstRun));
            Assert.Equal("1 Home.xcf;2 Den.mxcf|/projects/Den.mxcf|1 Den.mxcf", Programs.InDomain(config, SecondRun));
            Assert.Equal("1 Den.mxcf|/projects/Den.mxcf", Programs.InDomain(config, ThirdRun));
        }

        [Fact]
        public void ImageSourceLoadsChecksConvertsThumbnailsAndCompares()
        {
            string root = Programs.TempFolder();
            string png = Path.Combine(root, "red.png");
            using (var bitmap = new Bitmap(40, 20))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(Color.Red);
                bitmap.Save(png, ImageFormat.Png);
            }

            var image = new ImageSource();
            Assert.True(image.FromFile(png));
            Assert.True(image.Valid);
            Assert.Equal(ImageSource.enumImageFormat.PNG, image.Format);
            Assert.Equal("png", image.FileExtension);
            Assert.Equal(new Size(40, 20), image.Size);

            string bmp = Path.Combine(root, "red.bmp");
            Assert.True(image.ConvertAndSave(bmp, ImageSource.enumImageFormat.BMP));
            var converted = new ImageSource();
            Assert.True(converted.FromFile(bmp));
            Assert.Equal(ImageSource.enumImageFormat.BMP, converted.Format);

            var rect = new Rectangle(10, 10, 20, 20);
            // A 40 by 20 image fitted into 20 by 20 keeps its ratio as 20 by 10; the ref rectangle
            // is moved to centre it, so y becomes 10 + (20 − 10) / 2 = 15.
            Bitmap thumbnail = image.Thumbnail(ref rect, true);
            Assert.Equal(new Size(20, 10), thumbnail.Size);
            Assert.Equal(new Rectangle(10, 15, 20, 10), rect);

            var same = new ImageSource();
            Assert.True(same.FromFile(png));
            Assert.True(image.IsSameAs(same));
            // The same picture saved as BMP does not count as the same image.
            Assert.False(image.IsSameAs(converted));

            // An image taken from a bitmap and saved reads back as the same image.
            var fromBitmap = new ImageSource();
            using (var loaded = new Bitmap(png))
                Assert.True(fromBitmap.FromBitmap(loaded));
            string saved = Path.Combine(root, "saved", "copy.png");
            Assert.True(fromBitmap.Save(saved));
            var reloaded = new ImageSource();
            Assert.True(reloaded.FromFile(saved));
            Assert.True(fromBitmap.IsSameAs(reloaded));
            // Its data are the bytes it saved, with nothing after them.
            byte[] data;
            Assert.True(fromBitmap.GetImageData(out data));
            Assert.Equal(File.ReadAllBytes(saved), data);

            // A bare file name is saved in the current folder.
            string current = Environment.CurrentDirectory;
            Environment.CurrentDirectory = root;
            try
            {
                Assert.True(image.Save("bare.png"));
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
            // Saving an image that was loaded from a file writes out the same bytes as that file.
            Assert.Equal(File.ReadAllBytes(png), File.ReadAllBytes(Path.Combine(root, "bare.png")));
        }

        [Fact]
        public void ImageSourceDrawsWhileAnotherThreadLoadsANewImage()
        {
            string png = Path.Combine(Programs.TempFolder(), "blue.png");
            using (var bitmap = new Bitmap(400, 400))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(Color.Blue);
                bitmap.Save(png, ImageFormat.Png);
            }
            var image = new ImageSource();
            Assert.True(image.FromFile(png));

            Exception failure = null;
            bool done = false;
            // Draws over and over until done is set, keeping any exception so the main thread can
            // assert that none happened.
            var drawer = new System.Threading.Thread(() =>
            {
                try
                {
                    using (var target = new Bitmap(400, 400))
                    using (Graphics g = Graphics.FromImage(target))
                        while (!done)
                            image.Draw(g, new Rectangle(0, 0, 400, 400), 1f);
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            drawer.Start();
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // Reloads the image for two seconds, or until the drawer fails, so that draws overlap
            // with loads.
            while (failure == null && watch.ElapsedMilliseconds < 2000)
                image.FromFile(png);
            done = true;
            drawer.Join();
            Assert.Null(failure);
        }

        [Fact]
        public void LogWritesErrorsWarningsExceptionsAndFailedAssertsToTheConsole()
        {
            var console = new StringWriter();
            TextWriter old = Console.Out;
            Console.SetOut(console);
            try
            {
                Log.Error("disk full");
                Log.Warning("battery low");
                Log.Exception("while saving", new IOException("read-only"));
                // A false assert is written with its message; the true one after it must write
                // nothing.
                Log.Assert(false, "no project");
                Log.Assert(true, "all fine");
            }
            finally
            {
                Console.SetOut(old);
            }

            string text = console.ToString();
            Assert.Contains("ERROR: disk full", text);
            Assert.Contains("WARNING: battery low", text);
            Assert.Contains("EXCEPTION: while saving", text);
            Assert.Contains("read-only", text);
            Assert.Contains("ASSERT: no project", text);
            Assert.DoesNotContain("all fine", text);
        }
    }
}
