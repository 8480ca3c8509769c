/*
 * Whether a serial command string is ASCII text or hex.
 */
using System.Text;

namespace Zentevik.Pronto.Editor
{
    public enum SerialCommandType
    {
        Ascii,
        Hex
    };
}
