namespace Zentevik.Pronto.Editor.CFInterfaces
{
    /// <summary>
    /// A jump that shows an overlay page; display and transition modes come from ICfJumpAction.
    /// </summary>
    public interface ICfOverlayAction : ICfJumpAction
    {
    }
}
