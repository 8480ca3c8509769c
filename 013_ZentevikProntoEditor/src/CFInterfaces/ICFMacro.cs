namespace Zentevik.Pronto.Editor.CFInterfaces
{
    /// <summary>
    /// A reusable macro: a button item that carries an action list.
    /// </summary>
    public interface ICFMacro : ICfButtonItem
    {
    }
}
