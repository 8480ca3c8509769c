/*
 * Lists action icon kinds numbered from zero; ActionIconCount, valued 7, equals the number listed
 * before it.
 */
namespace Zentevik.Pronto.Editor
{
    public enum ActionIconType
    {
        ActionIconWarning = 0,
        ActionIconJump,
        ActionIconChannel,
        ActionIconFunction,
        ActionIconMacro,
        ActionIconProntoScript,
        ActionIconEmpty,
        ActionIconCount,
    }
}
