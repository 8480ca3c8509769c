/*
 * Two tests. The first submits a home page delete through a CommandManager, then undoes it, and
 * checks which jumps point where. The second calls GalleryManager's private export and import work
 * methods by reflection, inside an AppDomain of its own. It exports a one-button gallery, damages
 * the archive, adds a second button and imports the damaged file in replace mode. The callback
 * hands its outcome back as a string in domain data.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using Xunit;
using Zentevik.Pronto.Editor;

namespace Editor.Tests
{
    /// <summary>
    /// Undo of a home page delete, and a gallery replace import of a damaged archive.
    /// </summary>
    public class HomePageUndoAndGalleryReplaceTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "HomePageUndoAndGalleryReplaceTests" + Guid.NewGuid().ToString("N"));

        public HomePageUndoAndGalleryReplaceTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        [Fact]
        public void UndoOfAHomePageDeleteLeavesJumpsToTheNewHomePageOnIt()
        {
            DataManager dataManager = new DataManager();
            CommandManager commands = new CommandManager();
            Activity activity = dataManager.CreateActivity();
            dataManager.AddActivity(activity);
            Page oldHome = activity.GetPage(0);
            Page newHome = dataManager.CreatePage();
            activity.AddPage(newHome);
            JumpAction toOld = dataManager.CreateJumpAction();
            toOld.JumpType = JumpActionType.Page;
            toOld.Page = oldHome;
            JumpAction toNew = dataManager.CreateJumpAction();
            toNew.JumpType = JumpActionType.Page;
            toNew.Page = newHome;

            Assert.True(commands.SubmitCommand(this, new HomePageDeleteCommand(oldHome, newHome, activity)));
            Assert.Same(newHome, toOld.Page);
            // Undo must restore only the jumps the delete moved. toOld goes back to oldHome, while
            // toNew, which already targeted newHome, stays there.
            commands.Undo();
            Assert.Same(oldHome, toOld.Page);
            Assert.Same(newHome, toNew.Page);
        }

        private static string Gallery(string name)
        {
            // This runs inside the second domain, so the base folder is read from the domain data
            // the outer test sets, not from the instance field.
            return Path.Combine((string)AppDomain.CurrentDomain.GetData("folder"), "Gallery", name);
        }

        private static void AddButton(string name)
        {
            Directory.CreateDirectory(Gallery("Basic"));
            using (Bitmap picture = new Bitmap(8, 4))
                picture.Save(Gallery(Path.Combine("Basic", name + ".png")));
        }

        private static string RunWork(string work, object argument)
        {
            string path = Gallery("");
            GalleryManager manager = new GalleryManager(ref path);
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            // The worker field's name is the work method's name up to its first underscore:
            // "exportGallerybkgndWorker_DoWork" gives "exportGallerybkgndWorker". That private
            // field is set to this worker, and the handler is then invoked on this thread, so the
            // work has finished before Result is read.
            string field = work.Substring(0, work.IndexOf('_'));
            typeof(GalleryManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, worker);
            DoWorkEventArgs e = new DoWorkEventArgs(argument);
            typeof(GalleryManager).GetMethod(work, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(manager, new object[] { worker, e });
            // Result's type isn't named here, so its ErrorMessage is read by reflection; a null
            // message becomes "ok".
            return (string)e.Result.GetType().GetProperty("ErrorMessage").GetValue(e.Result) ?? "ok";
        }

        private static void ReplaceWithDamagedArchive()
        {
            AddButton("Play");
            string gef = Path.Combine((string)AppDomain.CurrentDomain.GetData("folder"), "Gallery.gef");
            RunWork("exportGallerybkgndWorker_DoWork", gef);
            // The first entry's data is damaged; its headers and the archive comment stay whole.
            byte[] bytes = File.ReadAllBytes(gef);
            // In a ZIP local file header, 30 bytes long, the name length sits at offset 26 and the
            // extra field length at 28. Data begins past both: a 10-byte name with no extra field
            // gives 40.
            int data = 30 + BitConverter.ToUInt16(bytes, 26) + BitConverter.ToUInt16(bytes, 28);
            for (int i = data; i < data + 8; i++)
                bytes[i] ^= 0x5A;
            File.WriteAllBytes(gef, bytes);
            // Stop is added after the export, so it exists only in the live gallery; Stop.png
            // survives only if the failed import left the gallery as it was.
            AddButton("Stop");

            ImportGalleryArgs args = new ImportGalleryArgs();
            args.gefFilePath = gef;
            args.replaceGallery = true;
            string message = RunWork("importFromGefBkgndWorker_DoWork", args);
            AppDomain.CurrentDomain.SetData("result", (message != "ok") + " " + File.Exists(Gallery(Path.Combine("Basic", "Stop.png"))));
        }

        [Fact]
        public void GalleryReplaceImportOfADamagedArchiveKeepsTheGallery()
        {
            // The gallery work reads its folder from the app config, which Mono reads once per
            // domain, so it runs in a domain of its own.
            string config = Path.Combine(folder, "editor.config");
            File.WriteAllText(config, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" +
                "<add key=\"Gallery Path\" value=\"" + Path.Combine(folder, "Gallery") + "\" /></appSettings></configuration>");
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            setup.ConfigurationFile = config;
            AppDomain domain = AppDomain.CreateDomain("gallery-" + Guid.NewGuid().ToString("N"), null, setup);
            try
            {
                domain.SetData("folder", folder);
                // The callback is static, so it carries no instance state across; it depends on
                // the "folder" data set just before.
                domain.DoCallBack(ReplaceWithDamagedArchive);
                Assert.Equal("True True", domain.GetData("result"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
