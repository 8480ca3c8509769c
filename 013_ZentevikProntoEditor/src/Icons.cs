namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Images of the project tree (ProjectOverviewPane TreeImageList). A project shows its
    /// model's "_yes" image when its recent changes are on the control panel, "_no" otherwise.
    /// </summary>
    public enum Icons
    {
        MacroCategoryNode = 28,
        SolutionMacroCategoryNode = 29,
        TSU9300Node = 35,
        ProjectTSU9300Node = 36,
        TSU9400Node = 38,
        ProjectTSU9400Node = 39,
        TSU9600Node = 41,
        ProjectTSU9600Node = 42,
        TSU9800Node = 44,
        ProjectTSU9800Node = 45,
        TSW9500Node = 47,
        ProjectTSW9500Node = 48,
        SolutionNode = 49
    }
}
