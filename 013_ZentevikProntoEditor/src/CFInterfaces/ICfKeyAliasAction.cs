/*
 * Read-only contract: an activity id, two key ids and an alias behaviour, none of which can be set
 * here.
 */
namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfKeyAliasAction : ICfAction
    {
        uint ActivityId { get; }
        KeyId KeyId { get; }
        KeyId BinaryKeyId { get; }
        KeyAliasBehaviourType KeyAliasBehaviour { get; }
    }
}
