/*
 * Exports a project whose first button shows a picture and whose activity includes a library
 * script, both read from the test run's base directory. It then checks that the archive holds both
 * under folder paths written with forward slashes.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor;

namespace Editor.Tests
{
    /// <summary>
    /// Paths the editor builds on disk: a saved project carries its pictures and libraries in their
    /// folders (a path built with a backslash leaves them out).
    /// </summary>
    [Collection("Project temporary folder")]
    public class PathsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "PathsTests" + Guid.NewGuid().ToString("N"));

        public PathsTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            DeleteDirectoriesAndFiles.DeleteDirectory(folder);
        }

        [Fact]
        public void SavedProjectPacksItsPicturesAndLibrariesInTheirFolders()
        {
            Project project = ProjectFileTests.MakeProject("Watch TV");
            DataManager dataManager = project.DataManager;
            Activity activity = dataManager.GetActivities().Single(a => a.Name == "Watch TV");
            string output = AppDomain.CurrentDomain.BaseDirectory;
            ButtonItem button = (ButtonItem)activity.GetPage(0).GetItems()[0];
            button.Image = dataManager.CreateImageElement(Path.Combine(output, "Gallery", "Buttons", "Basic", "Play_R.png"));
            activity.AddInclude(dataManager.CreateScriptInclude(new LibraryScript(Path.Combine(output, "Includes", "Libraries", "Labels.js"))));

            string path = Path.Combine(folder, "Den.xcf");
            Assert.True(project.Export(path, false));

            // The picture is stored under a generated name, Bitmap_id1.png, not under its source
            // name Play_R.png.
            Assert.True(Zip.ContainsFile(path, "Bitmaps/Bitmap_id1.png"));
            Assert.True(Zip.ContainsFile(path, "Libraries/Labels.js"));
        }
    }
}
