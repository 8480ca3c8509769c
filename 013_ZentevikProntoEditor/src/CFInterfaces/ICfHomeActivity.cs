namespace Zentevik.Pronto.Editor.CFInterfaces
{
    /// <summary>
    /// The home activity of a project.
    /// </summary>
    public interface ICfHomeActivity : ICfActivity
    {
    }
}
