/*
 * Writes projects to .xcf files in a per-test temp folder and reads them back. MakeProject builds
 * a small project that other test classes also use. Reopen reads the file's metadata, then builds
 * an empty project of the model and XML version it names and opens the file into it. Tests cover a
 * round trip of activity, page, button and jump, a merge into a solution's active project through
 * FileMergeCommand, and which versions and files are recognised or refused.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor;
using Zentevik.Pronto.Editor.XmlParser;

namespace Editor.Tests
{
    /// <summary>
    /// Project files (.xcf) as the editor writes and reads them: saved, opened again, merged,
    /// and refused when they are of another version or no project at all.
    /// </summary>
    [Collection("Project temporary folder")]
    public class ProjectFileTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ProjectFileTests" + Guid.NewGuid().ToString("N"));

        public ProjectFileTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            DeleteDirectoriesAndFiles.DeleteDirectory(folder);
        }

        /// <summary>
        /// This flag is static, shared by all callers in the process. It takes Init's result, so a
        /// false result is retried on the next call.
        /// </summary>
        private static bool systemProjectsLoaded;

        /// <summary>A new project of one model with an activity "Watch TV" whose first page
        /// holds a button that jumps to the home activity.</summary>
        internal static Project MakeProject(string activityName)
        {
            // A new project takes its system activity from the model's system project, as at
            // the editor's start.
            lock (typeof(ProjectFileTests))
            {
                // The check and Init run under a lock on the type, so only one caller initialises
                // at a time.
                if (!systemProjectsLoaded)
                    systemProjectsLoaded = SystemProjectManager.Instance.Init();
            }
            Project project = ProjectFactory.CreateEmptyProject(ProntoType.TSU9600);
            Assert.True(project.New(new DataManager()));
            DataManager dataManager = project.DataManager;
            Activity activity = dataManager.CreateActivity();
            activity.Name = activityName;
            dataManager.AddActivity(activity);
            Page page = activity.GetPage(0);
            page.Name = "Channels";
            ButtonItem button = project.CreateDefaultButton();
            button.Label.Text = "BBC";
            JumpAction jump = dataManager.CreateJumpAction();
            jump.JumpType = JumpActionType.Activity;
            // The jump targets the home activity, so a reopened file can show the link still
            // resolves to that project's home activity.
            jump.Activity = project.GetHomeActivity();
            button.ActionList.AddAction(jump);
            page.AddItem(button);
            return project;
        }

        private Project Reopen(string path)
        {
            ConfigFileMetadata metadata = Project.ReadConfigFileMetadata(path);
            // The empty project must match the file's own model and XML version, read from
            // metadata, before Open parses the file.
            Project project = ProjectFactory.CreateEmptyProject(metadata.ProntoType, metadata.XmlMajorVersion, metadata.XmlMinorVersion);
            Assert.True(project.Open(path, metadata, false, false));
            return project;
        }

        [Fact]
        public void SavedProjectOpensWithItsPagesItemsAndActions()
        {
            string path = Path.Combine(folder, "Living room.xcf");
            Assert.True(MakeProject("Watch TV").Export(path, false));
            Assert.Equal(ProntoFileType.Project, UtilityFunctions.GetProntoFileType(path));

            Project opened = Reopen(path);
            // Filtering to Normal activities skips the home activity and any other non-Normal
            // ones.
            Activity activity = opened.DataManager.GetActivities().Single(a => a.Type == ActivityType.Normal);
            Assert.Equal("Watch TV", activity.Name);
            Page page = activity.GetPage(0);
            Assert.Equal("Channels", page.Name);
            ButtonItem button = (ButtonItem)page.GetItems()[0];
            Assert.Equal("BBC", button.Label.Text);
            JumpAction jump = (JumpAction)button.ActionList.GetActions()[0];
            Assert.Same(opened.GetHomeActivity(), jump.Activity);
        }

        private static string[] NormalActivities(Project project)
        {
            // Only names of Normal activities are returned, so merge checks ignore non-Normal
            // activities such as the home activity.
            return project.DataManager.GetActivities().Where(a => a.Type == ActivityType.Normal).Select(a => a.Name).ToArray();
        }

        [Fact]
        public void MergeAddsTheOtherProjectsActivities()
        {
            string path = Path.Combine(folder, "Bedroom.xcf");
            Assert.True(MakeProject("Listen to radio").Export(path, false));

            Solution solution;
            Assert.True(SolutionManager.Instance.New(out solution));
            Project target = MakeProject("Watch TV");
            solution.DataManager.AddProject(target);
            solution.ActiveProject = target;

            // The saved file is opened into a separate project and merged into the active target
            // through the solution's command manager.
            Assert.True(solution.CommandManager.SubmitCommand(this, new FileMergeCommand(Reopen(path))));
            Assert.Contains("Listen to radio", NormalActivities(target));
            Assert.Contains("Watch TV", NormalActivities(target));
        }

        [Fact]
        public void NewerVersionsAndOtherFilesAreRefused()
        {
            bool majorOk, minorOk;
            Assert.True(XmlParserFactory.IsSupportedXmlVersion(4, 0, out majorOk, out minorOk));
            // 4.0 is accepted, while 7.0 fails on its major version. 6.9 has an accepted major but
            // a refused minor, so the out flags tell which part failed.
            Assert.False(XmlParserFactory.IsSupportedXmlVersion(7, 0, out majorOk, out minorOk));
            Assert.False(majorOk);
            XmlParserFactory.IsSupportedXmlVersion(6, 9, out majorOk, out minorOk);
            Assert.True(majorOk);
            Assert.False(minorOk);

            string newer = Path.Combine(folder, "newer.xcf");
            Directory.CreateDirectory(Path.Combine(folder, "newer"));
            File.WriteAllText(Path.Combine(folder, "newer", "ConfigEdit.xml"), "<x/>");
            // The archive comment carries the header lines; "007.000" reads back as major version
            // 7. The file still counts as a project even though that version is unsupported.
            Zip.ZipFiles(Path.Combine(folder, "newer"), newer, "Type:9600\nVersion:007.000\nMyDb:1\nComments:");
            Assert.Equal(ProntoFileType.Project, UtilityFunctions.GetProntoFileType(newer));
            Assert.Equal(7, Project.ReadConfigFileMetadata(newer).XmlMajorVersion);

            string text = Path.Combine(folder, "notes.xcf");
            File.WriteAllText(text, "no project");
            // A text file with the project extension is still Unknown, so the type is judged from
            // content, not the name.
            Assert.Equal(ProntoFileType.Unknown, UtilityFunctions.GetProntoFileType(text));
        }
    }
}
