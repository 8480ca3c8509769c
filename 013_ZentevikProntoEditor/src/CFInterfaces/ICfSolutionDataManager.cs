/*
 * Extends the data manager with solution-level data: the master project name, the control panel
 * settings and the project list.
 */
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfSolutionDataManager : ICfDataManager
    {
        string MasterProjectName { get; set; }
        ICfControlPanelSettings GetControlPanelSettings();
        Collection<Project> GetProjects();
        int AddProject(Project project);
    }
}
