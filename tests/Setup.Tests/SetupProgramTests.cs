/*
 * Runs the suite's setup programs under Mono and checks what they leave in files, the Mono
 * registry and the Mono event log. Registry work goes through one machine registry folder shared
 * by all tests: MachineKey sets MONO_REGISTRY_PATH around each key access, and the programs get
 * the same folder through their environment. The config tests run SetUpAppConfig.exe on a folder
 * holding an empty editor exe, then read the resulting config back with AppConfiguration inside a
 * new AppDomain whose config file is that one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Microsoft.Win32;
using Xunit;
using Zentevik.Pronto.Common;

namespace Setup.Tests
{
    public class SetupProgramTests
    {
        /// <summary>
        /// The config file read below is this name with .config appended, in the install folder.
        /// </summary>
        const string EditorExe = "ProntoEdit Professional 3.exe";

        // Mono keeps the machine registry in the MONO_REGISTRY_PATH of its first use in a process: one folder for all tests.
        static readonly string MachineRegistry = Programs.TempFolder();

        static RegistryKey MachineKey(string name)
        {
            // Set only for the CreateSubKey call and cleared in finally so it does not stay in
            // this process's environment; the caller must close the returned key.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", MachineRegistry);
            try
            {
                return Registry.LocalMachine.CreateSubKey(name);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", null);
            }
        }

        static string InstallFolder()
        {
            string folder = Programs.TempFolder();
            File.WriteAllText(Path.Combine(folder, EditorExe), "");
            return folder;
        }

        /// <summary>
        /// Runs inside the new domain, so AppConfiguration reads that domain's config file; the
        /// values are joined with | in a fixed order and stored as domain data under result, which
        /// InDomain returns.
        /// </summary>
        static void ReadSettings()
        {
            string database, missing;
            bool initialized, grid;
            int interval, labelColor;
            Point location;
            Size size;
            Color color;
            AppConfiguration.GetValue("Database Path", out database);
            // An absent key leaves missing null, shown as (none) in the result.
            AppConfiguration.GetValue("No Such Key", out missing);
            AppConfiguration.GetValue("Initialized", out initialized);
            AppConfiguration.GetValue("Grid", out grid);
            AppConfiguration.GetValue("GridInterval", out interval);
            // labelColor is an ARGB int; the result only records whether it equals white, compared
            // by ARGB value.
            AppConfiguration.GetValue("DefaultLabelColor", out labelColor);
            AppConfiguration.GetValue("MainWindow Location", out location);
            AppConfiguration.GetValue("MainWindow Size", out size);
            AppConfiguration.GetValue("Background Color", out color);
            AppDomain.CurrentDomain.SetData("result", string.Join("|", database, missing ?? "(none)", initialized, grid, interval,
                Color.FromArgb(labelColor).ToArgb() == Color.White.ToArgb(), location.X + "," + location.Y, size.Width + "x" + size.Height,
                color.R + "," + color.G + "," + color.B));
        }

        [Fact]
        public void SetUpAppConfigWritesTheEditorSettingsThatReadBackByType()
        {
            string folder = InstallFolder();
            string output;

            // The arguments are the install folder and the database path; exit code 0 means
            // success.
            Assert.Equal(0, Programs.Run("SetUpAppConfig.exe", "\"" + folder + "\" /data/ComponentDatabase.db", out output));

            // The editor keeps window places and colours as "x,y" texts in the same file.
            AppConfiguration.ConfigFilePath = Path.Combine(folder, EditorExe);
            try
            {
                // Values go in as texts such as 10,20 and come back as a Point, a Size and a Color
                // by the out type ReadSettings picks.
                AppConfiguration.SetValue("MainWindow Location", "10,20");
                AppConfiguration.SetValue("MainWindow Size", "800,600");
                AppConfiguration.SetValue("Background Color", "255,128,0");
            }
            finally
            {
                // Reset in finally so later AppConfiguration use in this process does not keep
                // writing to this test's folder.
                AppConfiguration.ConfigFilePath = "";
            }
            string result = Programs.InDomain(Path.Combine(folder, EditorExe + ".config"), ReadSettings);

            // In order: database path, (none) for the absent key, Initialized True, Grid False,
            // GridInterval 10, white label colour, location 10,20, size 800x600 from the text
            // 800,600, and colour 255,128,0.
            Assert.Equal("/data/ComponentDatabase.db|(none)|True|False|10|True|10,20|800x600|255,128,0", result);
        }

        [Fact]
        public void SetUpAppConfigWithoutTheDatabasePathFailsAfterTheEarlierKeys()
        {
            string folder = InstallFolder();
            string output;

            // Without the database path the program ends with a nonzero code, yet the config file
            // is still written up to that point.
            Assert.NotEqual(0, Programs.Run("SetUpAppConfig.exe", "\"" + folder + "\"", out output));

            string config = File.ReadAllText(Path.Combine(folder, EditorExe + ".config"));
            // SoundsFolder Path is present while Database Path and GridInterval are not, which
            // pins where the run stopped.
            Assert.Contains("SoundsFolder Path", config);
            Assert.DoesNotContain("Database Path", config);
            Assert.DoesNotContain("GridInterval", config);
        }

        [Fact]
        public void CreateEventLogSourceMakesEachSourceOnce()
        {
            string events = Programs.TempFolder();
            // local: followed by a folder makes Mono keep the event log as files under that folder
            // for the child process.
            var env = new Dictionary<string, string> { { "MONO_EVENTLOG_TYPE", "local:" + events } };
            string output;

            Assert.Equal(0, Programs.Run("CreateEventLogSource.exe", "\"Pronto Data Server\" ProntoEdit", out output, env));
            Assert.Equal("Created Event Source 'Pronto Data Server'." + Environment.NewLine + "Created Event Source 'ProntoEdit'.", output.Trim());

            // A second run for a source that exists prints nothing; its exit code is not checked.
            Programs.Run("CreateEventLogSource.exe", "\"Pronto Data Server\"", out output, env);
            Assert.Equal("", output);

            // The same setting in this process makes EventLog read the same store; it is cleared
            // in finally.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + events);
            try
            {
                Assert.True(EventLog.SourceExists("Pronto Data Server"));
                // The program's sources are registered in the Application log.
                Assert.Equal("Application", EventLog.LogNameFromSourceName("ProntoEdit", "."));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            }
        }

        [Fact]
        public void PepInstallDetectorPrintsTheFirstInstalledVersionInRange()
        {
            // Mono keeps the machine registry in MONO_REGISTRY_PATH, and subkey names in lower case.
            string registry = MachineRegistry;
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            try
            {
                // Four uninstall keys: demo at versions 3, 5 and 12.1, and another product at 7.
                foreach (string product in new[] { "demo 3", "demo 5", "demo 12.1", "other 7" })
                    Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + product).Close();
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", null);
            }
            var env = new Dictionary<string, string> { { "MONO_REGISTRY_PATH", registry } };
            string output;

            // demo 4 prints demo 5 with exit code 0.
            Assert.Equal(0, Programs.Run("PepInstallDetector.exe", "demo 4", out output, env));
            Assert.Equal("demo 5", output);
            // With the two numbers 1 and 3, demo 3 is printed; the exit code is not checked here.
            Programs.Run("PepInstallDetector.exe", "demo 1 3", out output, env);
            Assert.Equal("demo 3", output);
            // demo 6 prints nothing although demo 12.1 is installed, and still exits with 0.
            Assert.Equal(0, Programs.Run("PepInstallDetector.exe", "demo 6", out output, env));
            Assert.Equal("", output);

            // A fresh, empty registry folder holds no uninstall keys.
            env["MONO_REGISTRY_PATH"] = Programs.TempFolder();
            // The program then exits with 254 and prints this error.
            Assert.Equal(254, Programs.Run("PepInstallDetector.exe", "demo 4", out output, env));
            Assert.Equal("Error getting registry path.", output.Trim());
        }

        [Fact]
        public void PepInstallDetectorMatchesTheProductNameInAnyCase()
        {
            // The key is made in mixed case, so the match on the quoted name must ignore case, and
            // the printed name is the lower-case form Mono stored.
            MachineKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\Pronto Editor 9").Close();
            var env = new Dictionary<string, string> { { "MONO_REGISTRY_PATH", MachineRegistry } };
            string output;

            Assert.Equal(0, Programs.Run("PepInstallDetector.exe", "\"Pronto Editor\" 6 10", out output, env));
            Assert.Equal("pronto editor 9", output);
        }

        [Fact]
        public void CopyDatabaseCopiesTheDatabaseIntoThePronto2FolderAndPointsBothKeysThere()
        {
            string root = Programs.TempFolder();
            string oldFolder = Path.Combine(root, "Pronto", "Common Database");
            string newFolder = Path.Combine(root, "Pronto2", "Common Database");
            Directory.CreateDirectory(oldFolder);
            // The source file has an upper-case .DB extension; the copy is read back as
            // ComponentDatabase.db.
            File.WriteAllText(Path.Combine(oldFolder, "ComponentDatabase.DB"), "rows");
            using (RegistryKey key = MachineKey(@"Software\Pronto\CommonDB"))
            {
                // The old key points at the Pronto folder and carries a DBVersion that both keys
                // must hold afterwards.
                key.SetValue("Database Path", oldFolder);
                key.SetValue("DBVersion", "2.1");
            }
            string output;

            // CopyDatabase.exe takes no arguments and finds the database through the registry
            // folder in its environment.
            Assert.Equal(0, Programs.Run("CopyDatabase.exe", "", out output, new Dictionary<string, string> { { "MONO_REGISTRY_PATH", MachineRegistry } }));

            Assert.Equal("rows", File.ReadAllText(Path.Combine(newFolder, "ComponentDatabase.db")));
            // Both the old and the new CommonDB keys must end up with the new folder and the
            // unchanged version 2.1.
            foreach (string name in new[] { @"Software\Pronto\CommonDB", @"Software\Pronto2\CommonDB" })
                using (RegistryKey key = MachineKey(name))
                    Assert.Equal(newFolder + "|2.1", key.GetValue("Database Path") + "|" + key.GetValue("DBVersion"));
        }
    }
}
