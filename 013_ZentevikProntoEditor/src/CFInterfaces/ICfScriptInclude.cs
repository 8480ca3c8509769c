namespace Zentevik.Pronto.Editor.CFInterfaces
{
    /// <summary>
    /// A ProntoScript library included in an activity.
    /// </summary>
    public interface ICfScriptInclude : ICfInclude
    {
    }
}
