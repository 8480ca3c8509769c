/*
 * Two tests of editor data. One submits a relay-action command through a CommandManager, checks
 * that it sets both the extender and the port, and checks that one Undo puts back the earlier
 * pair. The other marks script names of a page and its first button read-only and exports the
 * project. It then reads the file's metadata, builds an empty project of that device type and XML
 * version, opens the file into it and checks the names and flags. Each test instance gets its own
 * temporary folder, made in the constructor and deleted in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor;

namespace Editor.Tests
{
    /// <summary>
    /// A relay action moved to another extender and port, and read-only script names of pages and
    /// buttons kept through a save and reopen.
    /// </summary>
    [Collection("Project temporary folder")]
    public class RelayPortAndScriptNameTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" form, 32 hex digits without dashes, keeps this folder apart from those
        /// of other test instances and runs.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "RelayPortAndScriptNameTests" + Guid.NewGuid().ToString("N"));

        public RelayPortAndScriptNameTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // xUnit builds and disposes a new instance for every test, so the exported file is
            // removed with its folder after each test.
            DeleteDirectoriesAndFiles.DeleteDirectory(folder);
        }

        [Fact]
        public void RelayActionTakesTheNewExtendersPortAndUndoGivesTheOldOneBack()
        {
            DataManager dataManager = new DataManager();
            CommandManager commands = new CommandManager();
            Extender first = dataManager.CreateExtender();
            Extender second = dataManager.CreateExtender();
            RelayAction action = dataManager.CreateRelayAction();
            // The action starts on the first extender's relay port 1, so both fields differ from
            // what the command sets and Undo has a real pair to restore.
            action.Extender = first;
            action.ExtenderPort = new ExtenderPort(PortType.Relay, 1);

            // What RelayItem.Save submits when the user picks another extender and its port 3.
            Assert.True(commands.SubmitCommand(this, new RelayActionCommand(action, second, new ExtenderPort(PortType.Relay, 3))));
            Assert.Same(second, action.Extender);
            Assert.Equal(3u, action.ExtenderPort.Number);
            // A single Undo must put back the extender and the port together, as one step.
            commands.Undo();
            Assert.Same(first, action.Extender);
            Assert.Equal(1u, action.ExtenderPort.Number);
        }

        [Fact]
        public void ReadOnlyScriptNamesOfPageAndButtonStayReadOnlyAfterReopen()
        {
            // Single throws unless exactly one activity has type Normal, so the project from
            // MakeProject must hold one such activity.
            Project project = ProjectFileTests.MakeProject("Watch TV");
            Page page = project.DataManager.GetActivities().Single(a => a.Type == ActivityType.Normal).GetPage(0);
            page.ProntoScriptName = "Channels";
            page.ProntoScriptNameReadOnly = true;
            // The cast throws InvalidCastException if the page's first item is not a ButtonItem.
            ButtonItem button = (ButtonItem)page.GetItems()[0];
            button.ProntoScriptName = "Bbc";
            button.ProntoScriptNameReadOnly = true;
            string path = Path.Combine(folder, "Living room.xcf");
            Assert.True(project.Export(path, false));

            // The metadata is read before opening because the empty project must be made for the
            // file's device type and XML version before Open can fill it.
            ConfigFileMetadata metadata = Project.ReadConfigFileMetadata(path);
            Project opened = ProjectFactory.CreateEmptyProject(metadata.ProntoType, metadata.XmlMajorVersion, metadata.XmlMinorVersion);
            Assert.True(opened.Open(path, metadata, false, false));
            // page and button are reassigned to the reopened objects, so the asserts below read
            // loaded values and not the objects set before export.
            page = opened.DataManager.GetActivities().Single(a => a.Type == ActivityType.Normal).GetPage(0);
            button = (ButtonItem)page.GetItems()[0];
            Assert.Equal("Channels", page.ProntoScriptName);
            Assert.True(page.ProntoScriptNameReadOnly);
            Assert.Equal("Bbc", button.ProntoScriptName);
            Assert.True(button.ProntoScriptNameReadOnly);
        }
    }
}
