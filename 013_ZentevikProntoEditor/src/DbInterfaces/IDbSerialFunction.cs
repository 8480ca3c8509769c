/*
 * Database function contract for a serial command, its format and its repeat settings.
 */
namespace Zentevik.Pronto.Editor.DbInterfaces
{
    public interface IDbSerialFunction : IDbFunction
    {
        string Command { get; set; }
        SerialCommandType CommandType { get; set; }
        bool CommandRepeat { get; set; }
        uint CommandRepeatDelay { get; set; }
    }
}
