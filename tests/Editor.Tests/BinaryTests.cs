/*
 * Writes the control panel binary for a project made by ProjectFileTests.MakeProject and reads it
 * back with the ProntoCF reader. It downloads the binary through CommDLL into the folder named by
 * COMM_DEVICE_DIR and packs it with Pack & Go in a separately compiled program run under mono.
 * Each test instance makes its own folder in the constructor; Dispose deletes it and clears
 * COMM_DEVICE_DIR. The binary itself goes to the shared Project.TempFolderPath, which is why the
 * class sits in the "Project temporary folder" collection and never runs in parallel with the
 * other users of that folder. The Pack & Go test needs mcs, mono and /bin/sh to be found when the
 * processes start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ProntoCF;
using Xunit;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor;
using Zentevik.Pronto.Editor.BinaryTranslate;
using Zentevik.Pronto.Editor.Communication;

namespace Editor.Tests
{
    /// <summary>
    /// The control panel binary made from a project, its download to the stand-in device and
    /// the Pack &amp; Go file that carries it.
    /// </summary>
    [Collection("Project temporary folder")]
    public class BinaryTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "BinaryTests" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Stands for the control panel; it is only created partway through the download test, so
        /// the first session start finds no device.
        /// </summary>
        private readonly string device;

        public BinaryTests()
        {
            Directory.CreateDirectory(folder);
            device = Path.Combine(folder, "device");
            // Created here because Binary writes into it.
            Directory.CreateDirectory(Project.TempFolderPath);
        }

        public void Dispose()
        {
            // Cleared so that later tests do not see this test's device folder.
            Environment.SetEnvironmentVariable("COMM_DEVICE_DIR", null);
            DeleteDirectoriesAndFiles.DeleteDirectory(folder);
        }

        private string Binary(Project project)
        {
            // Every call writes the same file, so a second call replaces the first binary.
            string path = Path.Combine(Project.TempFolderPath, "ConfigEdit.bin");
            int fails;
            // The out count of failures must be zero as well as the call succeeding.
            Assert.True(ConfigBinaryWriter.GenerateBinaryFile(project, path, out fails));
            Assert.Equal(0, fails);
            return path;
        }

        private static CFObjectItem Target(CFDocument doc, CFObjectItem item, string field)
        {
            // Follows a reference field: its U32Value is an item index in the document. First
            // throws if the item has no field by that name.
            return (CFObjectItem)doc.Item(item.Fields.First(f => f.AttribInfo.Name == field).U32Value);
        }

        [Fact]
        public void BinaryHoldsTheActivitiesPagesAndItems()
        {
            // Read back by the simulator's CF reader (006 ProntoCF) with its grammar; labels keep
            // the writer's closing zero.
            CFDocument doc;
            // The grammar file is read from the test output folder.
            using (FileStream binary = File.OpenRead(Binary(ProjectFileTests.MakeProject("Watch TV"))))
                doc = new CFImporter(new GrammarDefinition(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Grammar.xml"))).FromCF(binary);
            // Parse builds the Root tree the activities are read from.
            doc.Parse();

            DocActivity[] activities = doc.Root.Children.Cast<DocActivity>().ToArray();
            // The project yields four activities in this order, the last two sharing the same type
            // label.
            Assert.Equal(new[] { "Home Activity", "System Activity", "Activity", "Activity" }, activities.Select(a => a.TypeLabel));
            // Titles carry the writer's closing zero, so the comparison includes it.
            DocPage page = activities.Single(a => a.TitleLabel == "Watch TV\0").Pages.Single();
            Assert.Equal("Channels\0", page.TitleLabel);
            // Page, then its item list, then the list's element, which is the button.
            CFObjectItem button = Target(doc, Target(doc, page.ObjectItem, "cfItems"), "element");
            Assert.Equal("cfButton", button.ClassInfo.Name);
            Assert.Equal("BBC\0", doc.GetCFString(button.Fields.First(f => f.AttribInfo.Name == "cfLabel").U32Value));
            // Button, then its action list, then the actions, then the first action, which must be
            // a jump to an activity.
            Assert.Equal("cfActivityJump", Target(doc, Target(doc, Target(doc, button, "cfActionList"), "cfActions"), "element").ClassInfo.Name);
        }

        [Fact]
        public void DownloadGoesToTheDeviceWithProgress()
        {
            string binary = Binary(ProjectFileTests.MakeProject("Watch TV"));

            Environment.SetEnvironmentVariable("COMM_DEVICE_DIR", device);
            // Before the folder exists, starting a session reports the device as not found, and
            // the translator has a message for that code.
            Assert.Equal(CommDllErrorCodeTranslator.CompositeDeviceNotFound, CommDLL.StartDownloadSession("", 0));
            Assert.False(string.IsNullOrEmpty(CommDllErrorCodeTranslator.Translate(CommDllErrorCodeTranslator.CompositeDeviceNotFound)));

            Directory.CreateDirectory(device);
            // The DeviceType file names the panel type the device reports.
            File.WriteAllText(Path.Combine(device, "DeviceType"), "TSU9600");
            string[] types;
            CommDLL.GetConnectedDeviceTypes(out types);
            Assert.Equal(ProntoType.TSU9600, Project.GetProntoTypeFromString(types[0]));
            List<int> progress = new List<int>();
            DownloadProgressHandler handler = (s, e) => progress.Add(e.ProgressPercentage);
            CommDLL.DownloadProgress += handler;
            try
            {
                Assert.Equal(0, CommDLL.StartDownloadSession("", 0));
                Assert.Equal(0, CommDLL.DownloadFile(binary, ""));
                Assert.Equal(0, CommDLL.CloseDownloadSession("", 0));
            }
            finally
            {
                CommDLL.DownloadProgress -= handler;
            }
            // The first progress report is 30 percent and the last 100.
            Assert.Equal(30, progress[0]);
            Assert.Equal(100, progress[progress.Count - 1]);
            // The download leaves a byte-for-byte copy of the binary in the device folder under
            // the name ConfigEdit.bin.
            Assert.Equal(File.ReadAllBytes(binary), File.ReadAllBytes(Path.Combine(device, "ConfigEdit.bin")));
        }

        private static string Run(string program, string arguments, string folder)
        {
            ProcessStartInfo start = new ProcessStartInfo(program, arguments);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.WorkingDirectory = folder;
            using (Process process = Process.Start(start))
            {
                // Output is read to the end before waiting, so a full pipe cannot stall the child
                // while the test waits on it.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // A non-zero exit fails the test with the command and its output.
                Assert.True(process.ExitCode == 0, program + " " + arguments + ": " + output);
                return output;
            }
        }

        /// <summary>The step PackAndGo runs once the user has filled in its dialog.</summary>
        private const string PackAndGoStep = @"
using System.Reflection;
using Zentevik.Pronto.Editor;
class PackAndGoStep
{
    static int Main(string[] args)
    {
        SystemProjectManager.Instance.Init();
        ConfigFileMetadata metadata = Project.ReadConfigFileMetadata(args[0]);
        Project project = ProjectFactory.CreateEmptyProject(metadata.ProntoType, metadata.XmlMajorVersion, metadata.XmlMinorVersion);
        if (!project.Open(args[0], metadata, false, false))
            return 1;
        Project.PackAndGoWorkerArgs step = new Project.PackAndGoWorkerArgs();
        step.filePath = args[1];
        step.installer = ""Installer Ltd"";
        step.comments = ""Living room remote"";
        object[] call = { step, null };
        return (bool)typeof(Project).GetMethod(""DoPackAndGo"", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(project, call) ? 0 : 2;
    }
}";

        [Fact]
        public void PackAndGoFileGivesBackTheBinary()
        {
            // Pack & Go packs the PackAndGo.exe and Comm.dll found beside the running program, so
            // it runs in a program started from the test output folder, as the editor runs from
            // its own folder.
            string output = AppDomain.CurrentDomain.BaseDirectory;
            string project = Path.Combine(folder, "Living room.xcf");
            Assert.True(ProjectFileTests.MakeProject("Watch TV").Export(project, false));
            File.WriteAllText(Path.Combine(output, "PackAndGoStep.cs"), PackAndGoStep);
            // Compiles the step against the editor program in the output folder.
            Run("mcs", "-r:Zentevik.Pronto.Editor.exe -r:System.Windows.Forms -out:PackAndGoStep.exe PackAndGoStep.cs", output);
            // The step runs with the same application settings as the tests.
            File.Copy(Path.Combine(output, "Editor.Tests.dll.config"), Path.Combine(output, "PackAndGoStep.exe.config"), true);
            string file = Path.Combine(folder, "Living room.exe");
            // The step opens the exported project and writes the Pack & Go file to the given path.
            Run("mono", "PackAndGoStep.exe \"" + project + "\" \"" + file + "\"", output);

            // The file is the installer with the package behind it: run, it shows what it holds
            // and gives back the binary.
            string extracted = Path.Combine(folder, "out");
            Directory.CreateDirectory(extracted);
            // Makes the file executable and runs it with -x, which extracts into the given folder
            // and prints what it holds.
            string shown = Run("/bin/sh", "-c 'chmod +x \"" + file + "\" && \"" + file + "\" -x \"" + extracted + "\"'", folder);
            Assert.Contains("Installer: Installer Ltd", shown);
            Assert.Contains("Comments: Living room remote", shown);
            Assert.Contains("Control panel: 9600", shown);
            // The extracted binary must match the one Pack & Go left under the temp folder,
            // relative to the output folder the step ran in.
            Assert.Equal(File.ReadAllBytes(Path.Combine(output, Project.TempFolderPath, "ConfigEdit.bin")), File.ReadAllBytes(Path.Combine(extracted, "ConfigEdit.bin")));
            // Comm.dll is packed from beside the running program, so it matches the output
            // folder's copy.
            Assert.Equal(File.ReadAllBytes(Path.Combine(output, "Comm.dll")), File.ReadAllBytes(Path.Combine(extracted, "Comm.dll")));
        }

        [Fact]
        public void RelayActionWithoutAnExtenderIsLeftOutWhenNoLogIsAttached()
        {
            Project project = ProjectFileTests.MakeProject("Watch TV");
            ButtonItem button = (ButtonItem)project.DataManager.GetActivities().Single(a => a.Name == "Watch TV").GetPage(0).GetItems()[0];
            // A relay action that names no extender, added after the button's existing action.
            RelayAction relay = project.DataManager.CreateRelayAction();
            button.ActionList.AddAction(relay);

            // Read as a binary is, but with no message log to report the dropped action to.
            ConfigBinaryWriter.ConfigData data = new ConfigBinaryWriter.ConfigData();
            int fails;
            // Reads the project as binary generation does, but with no message log attached.
            data.ReadFromProjectDataManager(project, out fails);
            // The button's first action still gets through.
            Assert.True(data.ActionIdExists((int)button.ActionList.GetActions()[0].Id));
            // The relay action is dropped, so no id is recorded for it.
            Assert.False(data.ActionIdExists((int)relay.Id));
        }
    }
}
