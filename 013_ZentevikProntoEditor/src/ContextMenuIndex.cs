namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Positions in the project tree's context menu (ProjectOverviewPane.CreateContextMenu) as the
    /// activity, page and property nodes name them. Entries that menu does not hold share the
    /// separator before Cut, so showing or hiding them changes no command.
    /// </summary>
    public enum ContextMenuIndex
    {
        Expand = 0,
        Collapse = 1,
        ExpandAll = 2,
        CollapseAll = 3,
        Separator1 = 4,
        AddActivity = 5,
        AddPage = 6,
        InsertPage = 7,
        Separator2 = 8,
        InsertActivity = 9,
        Separator3 = 13,
        AddCategory = 14,
        Cut = 17,
        Copy = 18,
        Paste = 19,
        Delete = 20,
        MoveUp = 22,
        MoveDown = 23,
        HidePage = 24,
        LockPage = 28,
        RemoveCategory = 16,
        ClearCategory = 16,
        MoveUpCategory = 16,
        MoveDownCategory = 16,
        AddPageChildActivity = 16,
        Rename = 16,
        RenameLabel = 16,
        ResetLabelData = 16,
        ShowWhere = 16,
        MirrorPage = 16,
        SelectLabel = 16
    }
}
