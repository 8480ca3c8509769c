/*
 * Function contract for a serial command, its ASCII or hex form, and its repeat settings.
 */
namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfSerialFunction : ICfFunction
    {
        string Command { get; set; }
        SerialCommandType CommandType { get; set; }
        bool CommandRepeat { get; set; }
        uint CommandRepeatDelay { get; set; }
    }
}
