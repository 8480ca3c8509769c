namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Positions in the project tree's context menu (ProjectOverviewPane.CreateContextMenu) as the
    /// master project, project and macro nodes name them: the add entries are the insert and
    /// import/export project entries. Entries that menu does not hold share the separator before
    /// Cut, so showing or hiding them changes no command.
    /// </summary>
    public enum MenuItems
    {
        Expand = 0,
        Collapse = 1,
        Separator2 = 4,
        AddSolution = 5,
        AddPage = 6,
        AddPanel = 7,
        AddMacroProject = 30,
        AddProject = 29,
        Separator3 = 13,
        AddMacroCategory = 14,
        AddMacro = 15,
        Cut = 17,
        Copy = 18,
        Paste = 19,
        Delete = 20,
        Separator4 = 21,
        MoveUp = 22,
        MoveDown = 23,
        Separator5 = 25,
        Properties = 27,
        AddMacroGroup = 16,
        AddFolder = 16,
        AddGuide = 16,
        AddTemplate2 = 16,
        AddDevice = 16,
        AddPanelImage = 16,
        Lock = 16,
        Unlock = 16,
        Checkin = 16,
        Checkout = 16,
        Rename = 16
    }
}
