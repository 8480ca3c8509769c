namespace Zentevik.Pronto.Editor.CFInterfaces
{
    /// <summary>
    /// A page shown over the current page by an overlay action.
    /// </summary>
    public interface ICfOverlayPage : ICfPage
    {
    }
}
