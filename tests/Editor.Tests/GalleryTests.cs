/*
 * Each test gets its own temporary folder, made in the constructor and deleted in Dispose.
 * InDomain writes a config that points the gallery and module paths into that folder and runs a
 * static method in a new domain. It passes the folder in and a |-joined result string out through
 * domain data. The static helpers run inside that domain: AddButton creates gallery items, Buttons
 * lists them, and RunWork drives a manager's private background step by reflection. The library
 * tests need no config and run in the test's own domain.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor;

namespace Editor.Tests
{
    /// <summary>
    /// The gallery, script module and library import and export of the File menu, run through the
    /// managers' own import and export work (the part after the file dialogs). The gallery and
    /// module work reads its folder from the app config, which Mono reads once per domain: that work
    /// runs in a domain of its own with a config naming the test folders.
    /// </summary>
    public class GalleryTests : IDisposable
    {
        /// <summary>
        /// A random suffix keeps repeated or parallel runs from sharing a folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "GalleryTests" + Guid.NewGuid().ToString("N"));

        public GalleryTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // An IOException during cleanup is ignored, so a file still held open does not fail a
            // test whose checks passed.
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        private string InDomain(CrossAppDomainDelegate code)
        {
            string config = Path.Combine(folder, "editor.config");
            // Both paths point into the test folder; the gallery and module folders are created
            // later, by the helpers that fill them.
            File.WriteAllText(config, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" +
                "<add key=\"Gallery Path\" value=\"" + Path.Combine(folder, "Gallery") + "\" />" +
                "<add key=\"ProntoScriptModule Path\" value=\"" + Path.Combine(folder, "ProntoScriptModules") + "\" />" +
                "</appSettings></configuration>");
            AppDomainSetup setup = new AppDomainSetup();
            // The same base directory lets the new domain load the same editor assemblies.
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            setup.ConfigurationFile = config;
            AppDomain domain = AppDomain.CreateDomain("gallery-" + Guid.NewGuid().ToString("N"), null, setup);
            try
            {
                domain.SetData("folder", folder);
                // The tests pass static methods, so no test object has to cross into the new
                // domain; the code sees only what SetData put there.
                domain.DoCallBack(code);
                // Null when the code never called Result.
                return domain.GetData("result") as string;
            }
            finally
            {
                // Unloading in finally drops the domain, and the config it read, even when the
                // code throws.
                AppDomain.Unload(domain);
            }
        }

        private static string Folder(string name)
        {
            return Path.Combine((string)AppDomain.CurrentDomain.GetData("folder"), name);
        }

        private static void Result(params string[] parts)
        {
            AppDomain.CurrentDomain.SetData("result", string.Join("|", parts));
        }

        private static void AddButton(string name)
        {
            // Items live under Gallery/Buttons/Basic as a pair of pictures with _R and _P
            // suffixes; the label Buttons reports is the shared name.
            string category = Path.Combine(Folder("Gallery"), "Buttons", "Basic");
            Directory.CreateDirectory(category);
            using (Bitmap picture = new Bitmap(8, 4))
            {
                picture.Save(Path.Combine(category, name + "_R.png"));
                picture.Save(Path.Combine(category, name + "_P.png"));
            }
        }

        private static string Buttons()
        {
            string path = Folder("Gallery");
            // The path goes in by ref, so the manager may change it.
            GalleryManager manager = new GalleryManager(ref path);
            manager.PopulateGalleryFiles();
            // With no items the result is an empty string rather than a failure, so the expected
            // text can show it.
            if (manager.GalleryObjects == null)
                return "";
            // Labels are sorted, so the result does not depend on the order in which files are
            // found.
            return string.Join(",", manager.GalleryObjects.Select(o => o.Label).OrderBy(l => l));
        }

        // Runs one of a manager's background steps as its worker would; returns its error message.
        private static string RunWork(object manager, string workerField, string work, object argument)
        {
            // A fresh worker that reports progress is put into the manager's private field, so the
            // step can report progress on it.
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            Type type = manager.GetType();
            type.GetField(workerField, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, worker);
            DoWorkEventArgs e = new DoWorkEventArgs(argument);
            // The DoWork handler runs on this thread with the worker and the event args, as the
            // worker would call it; its outcome is then read back from e.Result.
            type.GetMethod(work, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(manager, new object[] { worker, e });
            // The result's ErrorMessage property is read by reflection; null means no error and
            // becomes ok.
            return (string)e.Result.GetType().GetProperty("ErrorMessage").GetValue(e.Result) ?? "ok";
        }

        private static string ExportGallery(string gef)
        {
            string path = Folder("Gallery");
            return RunWork(new GalleryManager(ref path), "exportGallerybkgndWorker", "exportGallerybkgndWorker_DoWork", gef);
        }

        private static string ImportGallery(string gef, bool replace)
        {
            ImportGalleryArgs args = new ImportGalleryArgs();
            args.gefFilePath = gef;
            args.replaceGallery = replace;
            string path = Folder("Gallery");
            return RunWork(new GalleryManager(ref path), "importFromGefBkgndWorker", "importFromGefBkgndWorker_DoWork", args);
        }

        private static void ExportAndImportBack()
        {
            AddButton("Play");
            AddButton("Stop");
            // Export, wipe the gallery folder, then import as a merge: the expected
            // ok|ok|Play,Stop needs both steps to succeed and both items to come back.
            string exported = ExportGallery(Folder("Gallery.gef"));
            Directory.Delete(Folder("Gallery"), true);
            Directory.CreateDirectory(Folder("Gallery"));
            string imported = ImportGallery(Folder("Gallery.gef"), false);
            Result(exported, imported, Buttons());
        }

        [Fact]
        public void GalleryExportThenImportGivesBackTheSameItems()
        {
            Assert.Equal("ok|ok|Play,Stop", InDomain(ExportAndImportBack));
        }

        private static void MergeThenReplace()
        {
            AddButton("Play");
            ExportGallery(Folder("Gallery.gef"));
            // After the export Play is removed and Stop added, so a merge must give both; the
            // replace import after Play's _R picture is deleted must leave only Play, restored
            // from the archive.
            Directory.Delete(Path.Combine(Folder("Gallery"), "Buttons"), true);
            AddButton("Stop");
            ImportGallery(Folder("Gallery.gef"), false);
            string merged = Buttons();
            File.Delete(Path.Combine(Folder("Gallery"), "Buttons", "Basic", "Play_R.png"));
            ImportGallery(Folder("Gallery.gef"), true);
            Result(merged, Buttons());
        }

        [Fact]
        public void GalleryImportMergeKeepsBothSetsAndReplaceKeepsOnlyTheImportedOne()
        {
            Assert.Equal("Play,Stop|Play", InDomain(MergeThenReplace));
        }

        [Fact]
        public void GalleryImportRefusesAFileThatIsNoGallery()
        {
            string content = Path.Combine(folder, "content");
            Directory.CreateDirectory(content);
            File.WriteAllText(Path.Combine(content, "Volume.xgf"), "module");
            string modules = Path.Combine(folder, "Modules.gef");
            string gallery = Path.Combine(folder, "Gallery.gef");
            // Two archives with the same content that differ only in the version text written into
            // them; GetGalleryType goes by that text, giving Unknown for one and File for the
            // other.
            Assert.Equal(ZipError.Success, Zip.ZipFiles(content, modules, "V1.0.0.0"));
            Assert.Equal(ZipError.Success, Zip.ZipFiles(content, gallery, "V_2_0_0_0"));

            // GetGalleryType is private and static, so it is called through reflection with a null
            // target.
            MethodInfo getType = typeof(GalleryManager).GetMethod("GetGalleryType", BindingFlags.Static | BindingFlags.NonPublic);
            Assert.Equal("Unknown", getType.Invoke(null, new object[] { modules }).ToString());
            Assert.Equal("File", getType.Invoke(null, new object[] { gallery }).ToString());
        }

        private static void ModulesExportThenReplace()
        {
            string modules = Folder("ProntoScriptModules");
            string category = Path.Combine(modules, "Categories", "Basic");
            Directory.CreateDirectory(category);
            File.WriteAllText(Path.Combine(category, "Volume.xgf"), "module");
            ProntoScriptManager manager = new ProntoScriptManager(ref modules);
            // The script manager's export step has the same method name as the gallery's but runs
            // on the manager's own worker field.
            string exported = RunWork(manager, "exportScriptbkgndWorker", "exportGallerybkgndWorker_DoWork", Folder("Modules.gef"));
            // Other.xgf is added after the export, so the replace import must remove it and leave
            // only Volume.xgf.
            File.WriteAllText(Path.Combine(category, "Other.xgf"), "module");

            ImportGalleryArgs args = new ImportGalleryArgs();
            args.gefFilePath = Folder("Modules.gef");
            args.replaceGallery = true;
            string imported = RunWork(manager, "importFromGefBkgndWorker", "importFromGefBkgndWorker_DoWork", args);
            Result(exported, imported, string.Join(",", Directory.GetFiles(category).Select(Path.GetFileName)));
        }

        [Fact]
        public void ScriptModulesExportThenReplaceImportGivesBackTheModules()
        {
            Assert.Equal("ok|ok|Volume.xgf", InDomain(ModulesExportThenReplace));
        }

        [Fact]
        public void LibraryExportThenImportMergesAndAFileThatIsNoLibraryArchiveIsRefused()
        {
            // The library manager takes its folder directly and reads no config, so this test runs
            // in the test's own domain.
            LibraryManager manager = new LibraryManager(folder);
            string libraries = manager.GetLibraryFolder(LibraryType.Script);
            Directory.CreateDirectory(libraries);
            // The header comment supplies the title and version that ToString shows, as in Timer
            // (v1.2).
            File.WriteAllText(Path.Combine(libraries, "Timer.js"), "/*!\n * @title Timer\n * @version 1.2\n * @author Me\n */\n");
            string gef = Path.Combine(folder, "Libraries.gef");
            string message;
            Assert.True(manager.ExportTo(gef, out message));
            File.Delete(Path.Combine(libraries, "Timer.js"));
            File.WriteAllText(Path.Combine(libraries, "Other.js"), "/*!\n * @title Other\n * @version 1.0\n * @author Me\n */\n");

            // The merge import brings Timer back and keeps Other, giving two libraries.
            Assert.True(manager.ImportFrom(gef, false, out message));
            Assert.Equal(new[] { "Other (v1.0)", "Timer (v1.2)" }, manager.GetLibraries(LibraryType.Script).Select(l => l.ToString()).OrderBy(s => s).ToArray());

            string notLibraries = Path.Combine(folder, "Gallery.gef");
            // An archive with the gallery version text is refused with a message containing
            // invalid, and both libraries stay in place.
            Assert.Equal(ZipError.Success, Zip.ZipFiles(libraries, notLibraries, "V_2_0_0_0"));
            Assert.False(manager.ImportFrom(notLibraries, true, out message));
            Assert.Contains("invalid", message);
            Assert.Equal(2, manager.GetLibraries(LibraryType.Script).Count);
        }

        [Fact]
        public void ALibraryOpensInTheDesktopsOpenerWhenNoLibraryEditorIsSet()
        {
            // A recording xdg-open first on PATH; a message box (no opener) would hold the edit's thread.
            string opened = Path.Combine(folder, "opened.txt");
            // The script writes to a temporary name and then renames it, so the test never reads a
            // half-written file.
            File.WriteAllText(Path.Combine(folder, "xdg-open"), "#!/bin/sh\necho \"$1\" > \"" + opened + ".tmp\" && mv \"" + opened + ".tmp\" \"" + opened + "\"\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + Path.Combine(folder, "xdg-open") + "\"").WaitForExit();
            string library = Path.Combine(folder, "Timer.js");
            File.WriteAllText(library, "/*!\n * @title Timer helper\n * @version 1.0\n * @author Me\n */\n");
            string path = Environment.GetEnvironmentVariable("PATH");
            // Putting the test folder first on PATH makes the lookup find this script before any
            // other xdg-open.
            Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + path);
            try
            {
                // The edit runs on a background thread, so a call that blocks cannot hang the test
                // or keep the process alive.
                new Thread(new LibraryScript(library).EditInExternalApplication) { IsBackground = true }.Start();
                // Polls up to 100 times at 100 ms, about ten seconds in all.
                for (int wait = 0; wait < 100 && !File.Exists(opened); wait++)
                    Thread.Sleep(100);
                // The opener gets the library's path as its first argument, which the script
                // records.
                Assert.Equal(library, File.Exists(opened) ? File.ReadAllText(opened).Trim() : "nothing opened");
            }
            finally
            {
                // PATH is process-wide, so it is restored even when the check fails.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
