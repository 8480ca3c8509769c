namespace Zentevik.Pronto.Editor.CFInterfaces
{
    /// <summary>
    /// The activity that holds the reusable macro categories.
    /// </summary>
    public interface ICFMacroActivity : ICfActivity
    {
    }
}
