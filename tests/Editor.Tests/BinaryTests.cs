using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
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
    public class BinaryTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "BinaryTests" + Guid.NewGuid().ToString("N"));
        private readonly string device;

        public BinaryTests()
        {
            Directory.CreateDirectory(folder);
            device = Path.Combine(folder, "device");
            AppConfiguration.SetValue("TempFolder Path", Path.Combine(folder, "temp"));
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
            int[] activities = Array(data, Int(data, 32), 404);
            Assert.Single(activities);
            // S_CFACTIVITY: labelled object, hard keys, pages; S_CFPAGE: labelled object, flags, items.
            int[] pages = Array(data, Int(data, activities[0] + 12), 403);
            Assert.Single(pages);
            int[] items = Array(data, Int(data, pages[0] + 12), 500);
            Assert.Equal(501, Type(data, items[0]));
            Assert.Contains("Watch TV", Encoding.UTF8.GetString(data));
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

        [Fact]
        public void PackAndGoFileGivesBackTheBinary()
        {
            Project project = ProjectFileTests.MakeProject("Watch TV");
            string file = Path.Combine(folder, "Living room.exe");
            Project.PackAndGoWorkerArgs args = new Project.PackAndGoWorkerArgs();
            args.filePath = file;
            args.installer = "Installer Ltd";
            args.comments = "Living room remote";
            object[] call = { args, null };
            // The worker step that PackAndGo runs once the user has filled in its dialog.
            Assert.True((bool)typeof(Project).GetMethod("DoPackAndGo", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(project, call));

            string extracted = Path.Combine(folder, "out");
            Directory.CreateDirectory(extracted);
            Process installer = Process.Start(new ProcessStartInfo("/bin/sh", "-c 'chmod +x \"" + file + "\" && \"" + file + "\" -x \"" + extracted + "\"'")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            string output = installer.StandardOutput.ReadToEnd();
            installer.WaitForExit();
            Assert.Equal(0, installer.ExitCode);
            Assert.Contains("Installer: Installer Ltd", output);
            Assert.Contains("Comments: Living room remote", output);
            Assert.Contains("Control panel: 9600", output);
            Assert.Equal(File.ReadAllBytes(Path.Combine(Project.TempFolderPath, "ConfigEdit.bin")), File.ReadAllBytes(Path.Combine(extracted, "ConfigEdit.bin")));
        }
    }
}
