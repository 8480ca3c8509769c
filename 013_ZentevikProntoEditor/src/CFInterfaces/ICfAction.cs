/*
 * Defines numeric codes for the kinds of action, and the base interface that every action element
 * implements to expose its kind through Type.
 */
using System;



namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public enum ActionType
    {
        Unknown = 0,
        ActionList = 1,
        FunctionAction = 2,
        DelayAction = 3,
        JumpAction = 4,
        SoundAction = 5,
        RelayAction = 6,
        ChannelMacroAction = 7,
        /// <summary>
        /// Values are explicit and skip 8, so code must not treat them as a dense range.
        /// </summary>
        MacroAction=9,
        KeyAliasAction = 10,
        OverlayAction = 11
    }

    public interface ICfAction : ICfElement
    {
        Zentevik.Pronto.Editor.ActionType Type { get; }
    }
}
