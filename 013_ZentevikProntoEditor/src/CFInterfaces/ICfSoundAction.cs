/*
 * Contract for an action naming a sound file; the full path is read-only.
 */
namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfSoundAction : ICfAction
    {
        string FileName { get; set; }
        string FileNameWithPath { get; }
    }
}
