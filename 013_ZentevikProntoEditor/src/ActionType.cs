/*
 * Enumerates action kinds from Delay 0 to Overlay 14 in declaration order, so inserting a member
 * renumbers later ones.
 */
namespace Zentevik.Pronto.Editor
{
    public enum ActionType
    {
        Delay = 0,
        IR,
        Jump,
        Sound,
        PowerSense,
        Relay,
        Serial,
        Function,
        ChannelMacro,
        Special,
        Legacy,
        Alias,
        Macro,
        KeyAlias,
        Overlay
    }
}
