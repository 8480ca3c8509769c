/*
 * Contract for an action that points at a macro through activity, category and macro ids.
 */
namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfMacroAction : ICfAction
    {
        uint ActivityId { get; set; }
        uint CategoryId { get; set; }
        uint MacroId { get; set; }
        bool GetValid();
    }
}
