using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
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
        private readonly string folder = Path.Combine(Path.GetTempPath(), "BinaryTests" + Guid.NewGuid().ToString("N"));
        private readonly string device;

        public BinaryTests()
        {
            Directory.CreateDirectory(folder);
            device = Path.Combine(folder, "device");
            Directory.CreateDirectory(Project.TempFolderPath);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("COMM_DEVICE_DIR", null);
            DeleteDirectoriesAndFiles.DeleteDirectory(folder);
        }

        private static int Int(byte[] data, int offset)
        {
            return BitConverter.ToInt32(data, offset);
        }

        private static int Type(byte[] data, int offset)
        {
            return BitConverter.ToUInt16(data, offset);
        }

        /// <summary>The text of the label (a CFstring: length, then a pointer to the bytes) of the
        /// labelled object at offset.</summary>
        private static string Label(byte[] data, int offset)
        {
            int label = Int(data, offset + 4);
            Assert.Equal(100, Type(data, label));
            return Encoding.UTF8.GetString(data, Int(data, label + 8), Int(data, label + 4)).TrimEnd('\0');
        }

        /// <summary>The offsets an S_CFARRAY at offset holds, after checking its element type.</summary>
        private static int[] Array(byte[] data, int offset, int elementType)
        {
            Assert.Equal(101, Type(data, offset));
            Assert.Equal(elementType, Type(data, offset + 4));
            int[] elements = new int[BitConverter.ToUInt16(data, offset + 6)];
            for (int i = 0; i < elements.Length; i++)
                elements[i] = Int(data, offset + 8 + 4 * i);
            return elements;
        }

        private string Binary(Project project)
        {
            string path = Path.Combine(Project.TempFolderPath, "ConfigEdit.bin");
            int fails;
            Assert.True(ConfigBinaryWriter.GenerateBinaryFile(project, path, out fails));
            Assert.Equal(0, fails);
            return path;
        }

        [Fact]
        public void BinaryHoldsTheActivitiesPagesAndItems()
        {
            byte[] data = File.ReadAllBytes(Binary(ProjectFileTests.MakeProject("Watch TV")));

            // S_CFUSERROOT: the root object, its signature, then home, system and activities.
            Assert.Equal(151, Type(data, 0));
            Assert.Equal("PCCF", Encoding.ASCII.GetString(data, 4, 4));
            Assert.Equal(404, Type(data, Int(data, 24)));
            Assert.Equal("Home", Label(data, Int(data, 24)));
            // S_CFACTIVITY: labelled object, hard keys, pages; S_CFPAGE: labelled object, flags, items.
            int activity = Array(data, Int(data, 32), 404).Single(a => Label(data, a) == "Watch TV");
            int page = Array(data, Int(data, activity + 12), 403).Single();
            Assert.Equal("Channels", Label(data, page));
            int item = Array(data, Int(data, page + 12), 500).Single();
            Assert.Equal(501, Type(data, item));
        }

        [Fact]
        public void DownloadGoesToTheDeviceWithProgress()
        {
            string binary = Binary(ProjectFileTests.MakeProject("Watch TV"));

            Environment.SetEnvironmentVariable("COMM_DEVICE_DIR", device);
            Assert.Equal(CommDllErrorCodeTranslator.CompositeDeviceNotFound, CommDLL.StartDownloadSession("", 0));
            Assert.False(string.IsNullOrEmpty(CommDllErrorCodeTranslator.Translate(CommDllErrorCodeTranslator.CompositeDeviceNotFound)));

            Directory.CreateDirectory(device);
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
            Assert.Equal(30, progress[0]);
            Assert.Equal(100, progress[progress.Count - 1]);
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
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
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
            Run("mcs", "-r:Zentevik.Pronto.Editor.exe -r:System.Windows.Forms -out:PackAndGoStep.exe PackAndGoStep.cs", output);
            File.Copy(Path.Combine(output, "Editor.Tests.dll.config"), Path.Combine(output, "PackAndGoStep.exe.config"), true);
            string file = Path.Combine(folder, "Living room.exe");
            Run("mono", "PackAndGoStep.exe \"" + project + "\" \"" + file + "\"", output);

            // The file is the installer with the package behind it: run, it shows what it holds
            // and gives back the binary.
            string extracted = Path.Combine(folder, "out");
            Directory.CreateDirectory(extracted);
            string shown = Run("/bin/sh", "-c 'chmod +x \"" + file + "\" && \"" + file + "\" -x \"" + extracted + "\"'", folder);
            Assert.Contains("Installer: Installer Ltd", shown);
            Assert.Contains("Comments: Living room remote", shown);
            Assert.Contains("Control panel: 9600", shown);
            Assert.Equal(File.ReadAllBytes(Path.Combine(output, Project.TempFolderPath, "ConfigEdit.bin")), File.ReadAllBytes(Path.Combine(extracted, "ConfigEdit.bin")));
            Assert.Equal(File.ReadAllBytes(Path.Combine(output, "Comm.dll")), File.ReadAllBytes(Path.Combine(extracted, "Comm.dll")));
        }
    }
}
