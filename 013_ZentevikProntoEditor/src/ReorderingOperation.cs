/*
 * Order changes: bring to front, one step forward, one step backward, or send to back.
 */
namespace Zentevik.Pronto.Editor
{
    public enum ReorderingOperation
    {
        BringToFront,
        BringForward,
        SendBackward,
        SendToBack
    }
}
