namespace Zentevik.Pronto.Editor.CFInterfaces
{
    /// <summary>
    /// A category page of reusable macros.
    /// </summary>
    public interface ICFMacroCategory : ICfPage
    {
    }
}
