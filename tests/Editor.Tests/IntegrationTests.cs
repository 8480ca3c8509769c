using System.Windows.Forms;
using Xunit;
using Zentevik.Pronto.Editor;

namespace Editor.Tests
{
    /// <summary>
    /// The Edit menu works on the solution's active command manager (MainForm.OnEditUndo).
    /// </summary>
    [Collection("Project temporary folder")]
    public class IntegrationTests
    {
        [Fact]
        public void ExtenderAddedWithTheSolutionNodeSelectedIsUndoneByTheEditMenu()
        {
            SystemProjectManager.Instance.Init();
            Solution solution;
            Assert.True(SolutionManager.Instance.New(out solution));
            Project project = ProjectFactory.CreateProject(ProntoType.TSU9600);
            solution.DataManager.AddProject(project);
            solution.ActiveProject = project;
            // The solution node selected, as when the dialog is opened from the solution's network page.
            solution.ActiveCommandManager = solution.CommandManager;
            solution.CommandManager.SubmitCommand(this, new ProjectNameCommand(project, "Den"));

            using (ConfigureExtenders dialog = new ConfigureExtenders())
            {
                dialog.Show();
                ((ListView)dialog.Controls.Find("extenderList", true)[0]).Items[1].Checked = true;
                Assert.Single(project.DataManager.GetExtenders());
            }
            solution.ActiveCommandManager.Undo();
            Assert.Empty(project.DataManager.GetExtenders());
            Assert.Equal("Den", project.Name);
        }
    }
}
