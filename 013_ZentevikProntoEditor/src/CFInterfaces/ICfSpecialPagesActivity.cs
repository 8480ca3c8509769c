namespace Zentevik.Pronto.Editor.CFInterfaces
{
    /// <summary>
    /// The activity that holds the special pages.
    /// </summary>
    public interface ICfSpecialPagesActivity : ICfActivity
    {
    }
}
