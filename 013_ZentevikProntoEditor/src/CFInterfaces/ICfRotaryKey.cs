namespace Zentevik.Pronto.Editor.CFInterfaces
{
    /// <summary>
    /// The rotary wheel key; like a hard key, it carries an action list.
    /// </summary>
    public interface ICfRotaryKey : ICfHardKey
    {
    }
}
