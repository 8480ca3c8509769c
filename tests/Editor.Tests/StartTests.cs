using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

namespace Editor.Tests
{
    /// <summary>
    /// The editor started from its Main as a user starts it: a copy of its program folder, run
    /// under Mono in the X display the tests run in; windows are found by title with xdotool and
    /// closed the way a window manager closes them.
    /// </summary>
    public class StartTests : IDisposable
    {
        private static readonly string EditorFolder = FindEditorFolder();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "StartTests" + Guid.NewGuid().ToString("N"));
        private readonly string project;

        public StartTests()
        {
            CopyFolder(EditorFolder, folder);
            project = Path.Combine(folder, "Pronto Projects", "Living room.xcf");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Living room.xcf"), project);
        }

        public void Dispose()
        {
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        [Fact]
        public void PlainStartShowsEmptyProjectAndCloseSavesLayoutForNextStart()
        {
            using (Process editor = Start(""))
            {
                string window = WaitForWindow(editor, "\\[");
                Assert.NotNull(window);
                CloseWindow(window);
                Assert.True(editor.WaitForExit(30000));
            }
            Assert.True(File.Exists(Path.Combine(folder, "panels.xml")));
            string config = File.ReadAllText(Path.Combine(folder, "Zentevik.Pronto.Editor.exe.config"));
            Assert.Contains("key=\"WindowSize\"", config);

            // The next start reads the saved layout back and shows its project again.
            using (Process editor = Start(""))
            {
                Assert.NotNull(WaitForWindow(editor, "\\["));
                editor.Kill();
            }
        }

        [Fact]
        public void StartWithProjectFileOpensIt()
        {
            using (Process editor = Start("\"" + project + "\""))
            {
                Assert.NotNull(WaitForWindow(editor, "Living room"));
                editor.Kill();
            }
        }

        [Fact]
        public void SecondCopyHandsItsFileToTheRunningOne()
        {
            using (Process first = Start(""))
            {
                Assert.NotNull(WaitForWindow(first, "\\["));
                using (Process second = Start("\"" + project + "\""))
                {
                    Assert.True(second.WaitForExit(30000));
                }
                Assert.NotNull(WaitForWindow(first, "Living room"));
                first.Kill();
            }
        }

        [Fact]
        public void FileOfAnotherKindIsRefusedBeforeTheMainWindow()
        {
            string bad = Path.Combine(folder, "notes.xcf");
            File.WriteAllText(bad, "not a project");
            using (Process editor = Start("\"" + bad + "\""))
            {
                // The refusal is a message box; the main window never comes.
                Assert.NotNull(WaitForWindow(editor, "."));
                Assert.Null(WaitForWindow(editor, "\\[", 3000));
                editor.Kill();
            }
        }

        private Process Start(string arguments)
        {
            var info = new ProcessStartInfo("mono", "Zentevik.Pronto.Editor.exe " + arguments)
            {
                UseShellExecute = false,
                WorkingDirectory = folder,
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        /// <summary>Id of a window of the process whose title matches, or null after the timeout.</summary>
        private static string WaitForWindow(Process process, string title, int timeout = 60000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < timeout && !process.HasExited)
            {
                var info = new ProcessStartInfo("xdotool", "search --onlyvisible --pid " + process.Id + " --name \"" + title + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
                using (Process search = Process.Start(info))
                {
                    string output = search.StandardOutput.ReadToEnd().Trim();
                    search.WaitForExit();
                    if (output.Length > 0)
                        return output.Split('\n')[0];
                }
                Thread.Sleep(500);
            }
            return null;
        }

        private static void CloseWindow(string window)
        {
            IntPtr display = XOpenDisplay(null);
            try
            {
                var message = new XClientMessageEvent
                {
                    type = 33, // ClientMessage
                    display = display,
                    window = new IntPtr(long.Parse(window)),
                    message_type = XInternAtom(display, "WM_PROTOCOLS", false),
                    format = 32,
                    data0 = XInternAtom(display, "WM_DELETE_WINDOW", false),
                };
                XSendEvent(display, message.window, false, IntPtr.Zero, ref message);
                XFlush(display);
            }
            finally
            {
                XCloseDisplay(display);
            }
        }

        private static string FindEditorFolder()
        {
            // tests/Editor.Tests/bin/<configuration>/net48 -> 013_ZentevikProntoEditor/bin/<configuration>/net48
            DirectoryInfo output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            string configuration = output.Parent.Name;
            string root = output.Parent.Parent.Parent.Parent.Parent.FullName;
            return Path.Combine(root, "013_ZentevikProntoEditor", "bin", configuration, output.Name);
        }

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string sub in Directory.GetDirectories(from))
                CopyFolder(sub, Path.Combine(to, Path.GetFileName(sub)));
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct XClientMessageEvent
        {
            public int type;
            public IntPtr serial;
            public bool send_event;
            public IntPtr display;
            public IntPtr window;
            public IntPtr message_type;
            public int format;
            public IntPtr data0, data1, data2, data3, data4;
            public IntPtr pad0, pad1, pad2, pad3, pad4, pad5, pad6, pad7, pad8, pad9, pad10, pad11;
        }

        [DllImport("libX11")] private static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11")] private static extern int XCloseDisplay(IntPtr display);
        [DllImport("libX11")] private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11")] private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref XClientMessageEvent e);
        [DllImport("libX11")] private static extern int XFlush(IntPtr display);
    }
}
