/*
 * Names the top-level operation a solution is performing, with Idle as the last member, and the
 * finer sub-steps for XML load and save and for zipping.
 */
namespace Zentevik.Pronto.Editor
{
    public enum SolutionOperation
    {
        LoadSolution,
        SaveSolution,
        DownloadProject,
        PackAndGoProject,
        LaunchSimulator,
        MergeProject,
        SynchronizingSolution,
        FastLearn,
        GalleryInsert,
        Idle
    }

    public enum SolutionSubOperation
    {
        LoadXml,
        SaveXml,
        SaveProjects,
        Zip,
        UnZip
    }
}
