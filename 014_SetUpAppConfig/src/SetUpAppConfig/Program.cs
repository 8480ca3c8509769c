using System;
using System.Drawing;
using System.IO;
using Zentevik.Pronto.Common;

namespace SetUpAppConfig
{
    class Program
    {
        // Hard-coded basic settings from ReconfigPronto.BAT:
        // The app data folder path has spaces in it,
        // - THAT IS WHY WE USE AppConfig to retrieve those values
        // E.G.  %ALLUSERSPROFILE%\Zentevik\ProntoEdit Professional 3
        // On an English system, typically it is:-
        // C:\ProgramData\Zentevik\ProntoEdit Professional 3
        // E.G.  %USERPROFILE%\Pronto Projects
        // On an English system, typically it is:-
        // C:\Users\{You}\Documents\Pronto Projects
        static void Main(string[] args)
        {
            // const - do not make changes here.
            const string AppName = "ProntoEdit Professional 3";
            const string VendorFolderName = "Zentevik";
            // Starts with a separator so it can be appended straight to the CommonApplicationData
            // folder, giving e.g. C:\ProgramData\Zentevik\ProntoEdit Professional 3.
            string CommonPhilProntoProFolderName = Path.DirectorySeparatorChar + VendorFolderName + Path.DirectorySeparatorChar + AppName;

            // Command line passes original path to installation folder name.
            string installFolderPath = args[0];
            // The installer passes the install folder as args[0]; a missing argument throws before
            // anything is written. The settings land in the configuration file of this executable,
            // e.g. "C:\Apps" gives "C:\Apps\ProntoEdit Professional 3.exe".
            string programPath = Path.Combine(installFolderPath, AppName + ".exe");
            // Must be set before the first SetValue, otherwise the helper's own configuration file
            // is edited instead.
            Zentevik.Pronto.Common.AppConfiguration.ConfigFilePath = programPath;

            // Each SetValue opens, saves and refreshes the file separately, so a failure part way
            // leaves the earlier keys already written.
            Zentevik.Pronto.Common.AppConfiguration.SetValue("Initialized", true);

            string userProfile = Environment.UserName;

            // Localized path:
            // e.g. Environment.GetFolderPath(Environment.SpecialFolder.Personal)
            // On English system, typically it is:-
            // C:\Users\{You}\Documents\Pronto Projects
            string personalProntoProjectsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Pronto Projects");
            // The same Documents based path seeds every "last used" and import folder, so all file
            // dialogs start in one place.
            Zentevik.Pronto.Common.AppConfiguration.SetValue("Pronto Projects Path", personalProntoProjectsPath);
            Zentevik.Pronto.Common.AppConfiguration.SetValue("Last File Open Path", personalProntoProjectsPath);
            Zentevik.Pronto.Common.AppConfiguration.SetValue("GalleryImportFolder Path", personalProntoProjectsPath);
            Zentevik.Pronto.Common.AppConfiguration.SetValue("ScriptImportFolder Path", personalProntoProjectsPath);
            Zentevik.Pronto.Common.AppConfiguration.SetValue("AddImageFolder Path", personalProntoProjectsPath);

            // Application data folderpath:-
            // For English computer is:-
            // C:\ProgramData\Zentevik\ProntoEdit Professional 3
            // Generated dynamically based on system locale.
            string galleryFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + CommonPhilProntoProFolderName, "Gallery");
            Zentevik.Pronto.Common.AppConfiguration.SetValue("Gallery Path", galleryFolder);
            string moduleFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + CommonPhilProntoProFolderName, "ProntoScriptModules");
            Zentevik.Pronto.Common.AppConfiguration.SetValue("ProntoScriptModule Path", moduleFolder);

            // TEMP / TMP Folder Path:-
            // Default / For English computer is:-
            // C:\Users\{You - Your Username}\AppData\Local\Temp
            // %TEMP% OR %TMP%
            // %USERPROFILE%\AppData\Local\Temp
            string solutionFolder = Path.Combine("%TEMP%", "PEPData");
            // Stored with %TEMP% unexpanded, so the value resolves per user when read, not to the
            // installing account's temp folder.
            Zentevik.Pronto.Common.AppConfiguration.SetValue("TempSolution Path", solutionFolder);
            // Kept under the solution folder, so it has to stay built from solutionFolder.
            string tempFolder = Path.Combine(solutionFolder, "Data");
            Zentevik.Pronto.Common.AppConfiguration.SetValue("TempFolder Path", tempFolder);

            string tempImageConvFolder = Path.Combine("%TEMP%", "PEPTempImageConv");
            Zentevik.Pronto.Common.AppConfiguration.SetValue("TempImageConv Path", tempImageConvFolder);

            string appBase = String.Format("{0}", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + CommonPhilProntoProFolderName);
            Zentevik.Pronto.Common.AppConfiguration.SetValue("AppData Path", appBase);

            string simulationFolder = Path.Combine(installFolderPath, "Simulator");
            Zentevik.Pronto.Common.AppConfiguration.SetValue("SimulatorFolder Path", simulationFolder);

            string scriptsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + CommonPhilProntoProFolderName, "ProntoScripts");
            Zentevik.Pronto.Common.AppConfiguration.SetValue("ProntoScriptsFolder Path", scriptsFolder);

            string includesFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + CommonPhilProntoProFolderName;
            Zentevik.Pronto.Common.AppConfiguration.SetValue("IncludesFolder Path", includesFolder);

            string defaultPronto = "TSU9600";
            Zentevik.Pronto.Common.AppConfiguration.SetValue("Default ProntoType", defaultPronto);

            string systemProjectsFolder = Path.Combine(installFolderPath, "SystemProjects");
            Zentevik.Pronto.Common.AppConfiguration.SetValue("SystemProjectFolder Path", systemProjectsFolder);

            string soundFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + CommonPhilProntoProFolderName, "Sounds");
            Zentevik.Pronto.Common.AppConfiguration.SetValue("SoundsFolder Path", soundFolder);

            // The database path is args[1]; with only one argument this throws after all the
            // earlier keys have been saved.
            string databasePath = args[1];
            Zentevik.Pronto.Common.AppConfiguration.SetValue("Database Path", databasePath);

            Zentevik.Pronto.Common.AppConfiguration.SetValue("Last PackAndGo Save Path", personalProntoProjectsPath);
            Zentevik.Pronto.Common.AppConfiguration.SetValue("Last File Save Path", personalProntoProjectsPath);

            Zentevik.Pronto.Common.AppConfiguration.SetValue("Grid", false);
            Zentevik.Pronto.Common.AppConfiguration.SetValue("SnapToGrid", false);
            // Stored as the text "10"; the bool settings above are stored as "False".
            Zentevik.Pronto.Common.AppConfiguration.SetValue("GridInterval", 10);

            string projectFolder = Path.Combine(installFolderPath, "QSWTemplateProjects");
            Zentevik.Pronto.Common.AppConfiguration.SetValue("QSW Template Projects Path", projectFolder);

            // Stored as a single signed ARGB integer, e.g. white is -1, not as the "r,g,b" text
            // that GetValue(Color) parses.
            Zentevik.Pronto.Common.AppConfiguration.SetValue("DefaultLabelColor", Color.White.ToArgb());

        }
    }
}
