/*
 * Starts the built editor as a separate Mono process and checks its windows by polling xdotool for
 * visible windows of that process id whose title matches a regular expression. Each test copies
 * the editor's build folder, found from the test output folder, into a fresh temporary folder,
 * adds a sample project under Pronto Projects, and runs the editor there, so files the editor
 * writes land in the copy. Windows are closed by sending a WM_DELETE_WINDOW client message through
 * libX11, and message boxes are answered by focusing them and pressing Return. Dispose deletes the
 * copy.
 */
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
    /// closed the way a window manager closes them. Each test runs as its own user name, so the
    /// single-instance hand-over only meets the copies that test started. The message that the
    /// data service is not running is answered with OK, as a user would.
    /// </summary>
    public class StartTests : IDisposable
    {
        /// <summary>
        /// Computed once for the class from the test assembly's location; FindEditorFolder shows
        /// the folder layout it expects.
        /// </summary>
        private static readonly string EditorFolder = FindEditorFolder();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "StartTests" + Guid.NewGuid().ToString("N"));
        private readonly string project;
        /// <summary>
        /// Eight hex characters of a GUID give each test instance its own name, which Start passes
        /// to the editor as USER.
        /// </summary>
        private readonly string user = "editortest" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public StartTests()
        {
            CopyFolder(EditorFolder, folder);
            project = Path.Combine(folder, "Pronto Projects", "Living room.xcf");
            // The sample project comes from the Data folder of the test output; File.Copy throws
            // if it is missing there.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Living room.xcf"), project);
        }

        public void Dispose()
        {
            // Only an IOException from the delete is swallowed; any other exception still surfaces
            // from Dispose.
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        [Fact]
        public void PlainStartShowsEmptyProjectAndCloseSavesLayoutForNextStart()
        {
            using (Process editor = Start(""))
            {
                // The C# text "\\[" is the pattern \[, which matches a literal [ anywhere in the
                // title.
                string window = WaitForWindow(editor, "\\[");
                Assert.NotNull(window);
                CloseWindow(window);
                // Waits up to 30 seconds for the close to end the process; the layout files are
                // checked only after it has exited.
                Assert.True(editor.WaitForExit(30000));
            }
            // panels.xml and the exe config are looked for in the copied folder, the editor's
            // working directory.
            Assert.True(File.Exists(Path.Combine(folder, "panels.xml")));
            string config = File.ReadAllText(Path.Combine(folder, "Zentevik.Pronto.Editor.exe.config"));
            Assert.Contains("key=\"WindowSize\"", config);

            // The next start reads the saved layout back and shows its project again.
            using (Process editor = Start(""))
            {
                Assert.NotNull(WaitForWindow(editor, "\\["));
                // Killed rather than closed, since this start only checks that the window appears
                // again.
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
                    // The second copy must end by itself within 30 seconds after passing its file
                    // on.
                    Assert.True(second.WaitForExit(30000));
                }
                // The running copy's title then matches the handed-over project's name.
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
                // The refusal is a message box, and after OK the editor ends without a main window.
                string message = WaitForWindow(editor, "^Editor$", 60000, false);
                // With answerMessages false, the first box titled exactly Editor is returned
                // rather than pressed, so the test chooses when to answer it.
                Assert.NotNull(message);
                Press(message, "Return");
                Assert.True(editor.WaitForExit(30000));
                Assert.Null(WaitForWindow(editor, "\\[", 1000));
            }
        }

        private Process Start(string arguments)
        {
            // mono gets the exe name relative to WorkingDirectory, the copied folder;
            // UseShellExecute must be false for EnvironmentVariables to apply.
            var info = new ProcessStartInfo("mono", "Zentevik.Pronto.Editor.exe " + arguments)
            {
                UseShellExecute = false,
                WorkingDirectory = folder,
            };
            // Only USER is replaced; the rest of the environment, DISPLAY included, is inherited
            // from the test process.
            info.EnvironmentVariables["USER"] = user;
            return Process.Start(info);
        }

        /// <summary>
        /// Id of a window of the process whose title matches, or null after the timeout; on the
        /// way the data service message (a box titled with the product name) gets its OK.
        /// </summary>
        private static string WaitForWindow(Process process, string title, int timeout = 60000, bool answerMessages = true)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Polls every half second until a match, the timeout or the process's exit; the
            // default 60000 ms allows about 120 rounds.
            while (watch.ElapsedMilliseconds < timeout && !process.HasExited)
            {
                string found = Search(process, title);
                if (found != null)
                    return found;
                // Between rounds, a box titled exactly Editor is answered with Return when
                // answerMessages is set, so such a box cannot stay open while the wait goes on.
                string message = answerMessages ? Search(process, "^Editor$") : null;
                if (message != null)
                    Press(message, "Return");
                Thread.Sleep(500);
            }
            return null;
        }

        private static string Search(Process process, string title)
        {
            // --onlyvisible and --pid limit the search to shown windows of this process; the title
            // is passed to --name as a regular expression, in quotes on the xdotool command line.
            string output = Xdotool("search --onlyvisible --pid " + process.Id + " --name \"" + title + "\"");
            // xdotool prints one window id per line; empty output means no match, and only the
            // first id is used.
            return output.Length > 0 ? output.Split('\n')[0] : null;
        }

        private static void Press(string window, string key)
        {
            Xdotool("windowfocus " + window);
            Xdotool("key " + key);
        }

        private static string Xdotool(string arguments)
        {
            var info = new ProcessStartInfo("xdotool", arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process xdotool = Process.Start(info))
            {
                string output = xdotool.StandardOutput.ReadToEnd().Trim();
                // Standard error is also read to the end so that a full error pipe cannot stall
                // xdotool before WaitForExit; its text is dropped.
                xdotool.StandardError.ReadToEnd();
                xdotool.WaitForExit();
                return output;
            }
        }

        private static void CloseWindow(string window)
        {
            // A null name makes XOpenDisplay use the DISPLAY variable; this connection is its own
            // and is closed in finally.
            IntPtr display = XOpenDisplay(null);
            try
            {
                // The window id is the decimal text xdotool printed; format 32 makes the data
                // items 32-bit values, and data0 carries the WM_DELETE_WINDOW atom under the
                // WM_PROTOCOLS message type.
                var message = new XClientMessageEvent
                {
                    type = 33, // ClientMessage
                    display = display,
                    window = new IntPtr(long.Parse(window)),
                    message_type = XInternAtom(display, "WM_PROTOCOLS", false),
                    format = 32,
                    data0 = XInternAtom(display, "WM_DELETE_WINDOW", false),
                };
                // Sent straight to the window with propagate false and an empty event mask; XFlush
                // pushes it to the server before the connection is closed.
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
            // Parent.Name is the configuration folder, reused so the editor build matches the
            // tests' configuration; five Parent steps go from the configuration folder up past
            // bin, Editor.Tests and tests to the folder that holds them.
            string configuration = output.Parent.Name;
            string root = output.Parent.Parent.Parent.Parent.Parent.FullName;
            return Path.Combine(root, "013_ZentevikProntoEditor", "bin", configuration, output.Name);
        }

        private static void CopyFolder(string from, string to)
        {
            // Copies files first, then each subfolder recursively; File.Copy without overwrite
            // throws if a name already exists in the target.
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string sub in Directory.GetDirectories(from))
                CopyFolder(sub, Path.Combine(to, Path.GetFileName(sub)));
        }

        /// <summary>
        /// Sequential layout lets XSendEvent read the struct in place as Xlib's client message
        /// event; IntPtr stands for the C long and pointer fields, which have pointer width on
        /// Linux.
        /// </summary>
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
            /// <summary>
            /// With the twelve pad fields the struct spans 24 long-sized slots, the size of XEvent,
            /// so X can read a whole event from it.
            /// </summary>
            public IntPtr pad0, pad1, pad2, pad3, pad4, pad5, pad6, pad7, pad8, pad9, pad10, pad11;
        }

        [DllImport("libX11")] private static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11")] private static extern int XCloseDisplay(IntPtr display);
        [DllImport("libX11")] private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11")] private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref XClientMessageEvent e);
        [DllImport("libX11")] private static extern int XFlush(IntPtr display);
    }
}
