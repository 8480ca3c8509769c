/*
 * Declares editor enums for aligning and centering, animation, clipboard content and undoable
 * command kinds. Each numbers its members from 0 in declaration order, so inserting a member
 * shifts every later value. The using directive sits inside the namespace, so it applies only to
 * code within it.
 */
namespace Zentevik.Pronto.Editor
{
    using System.Windows.Forms;

    /// <summary>
    /// AlignLeft is 0 and AlignMiddle 5, in declaration order.
    /// </summary>
    public enum AligningOperation
    {
        AlignLeft = 0,
        AlignRight,
        AlignCenter,
        AlignTop,
        AlignBottom,
        AlignMiddle,
    }

    /// <summary>
    /// Full is 0, so a default AnimationMode value is Full, while None is 3.
    /// </summary>
    public enum AnimationMode
    {
        Full = 0,
        PageOnly,
        ActivitiesOnly,
        None,
    }

    public enum CenteringOperation
    {
        CenterHorizontally = 0,
        CenterVertically,
    }

    /// <summary>
    /// The type IClipboard.IsPasteAllowed takes; Unknown is 0 and Project 20, with a separate
    /// member for each server activity kind and four multiple-selection members at 16 to 19.
    /// </summary>
    public enum ClipboardContentType
    {
        Unknown = 0,
        Activity,
        LutronLightingControlActivity,
        EscientServerActivity,
        IMergeServerActivity,
        WindowsMediaCenterActivity,
        Device,
        Page,
        MacroCategory,
        Macro,
        Button,
        Panel,
        SystemItem,
        Group,
        FirmKey,
        Action,
        MultipleSelectionWithItems,
        MultipleSelectionWithActions,
        MultipleSelectionWithFirmKeys,
        MultipleSelectionWithIncludes,
        Project,
    }

	/// <summary>
	/// CommandNone is 0 and the rest follow in declaration order up to
	/// CommandWindowsMediaCenterActivityNetworkAddress at 76.
	/// </summary>
	public enum CommandType
	{
        CommandNone = 0,
        CommandActionCut,
        CommandActionDelete,
        CommandActionInsert,
        CommandActionPaste,
        CommandActionReorder,
        CommandActivityActionlist,
        CommandActivityBackground,
        CommandActivityCut,
        CommandActivityDelete,
        CommandActivityInsert,
        CommandActivityName,
        CommandActivityMove,
        CommandActivityPaste,
        CommandActivityReorder,
        CommandButtonActionlist,
        CommandButtonAppearanceCopy,
        CommandButtonBackgroundColor,
        CommandButtonImage,
        CommandButtonImages,
        CommandButtonPressedBackgroundColor,
        CommandButtonPressedImage,
        CommandChannelMacroAction,
        CommandControlPanelSettings,
        CommandDelayAction,
        CommandDeviceExtender,
        CommandDeviceExtenderPort,
        CommandDeviceLocation,
        CommandDeviceDelete,
        CommandEscientServerActivityMediaType,
        CommandEscientServerActivityNetworkAddress,
        CommandExtenderDelete,
        CommandExtenderInsert,
        CommandExtenderProperty,
        CommandFunctionAction,
        CommandGroup,
        CommandUnGroup,
        CommandIMergeServerActivityOutputZone,
        CommandIMergeServerActivityNetworkAddress,
        CommandItemDimension,
        CommandItemLabel,
        CommandItemPosition,
        CommandItemCut,
        CommandItemDelete,
        CommandItemInsert,
        CommandItemPaste,
        CommandItemReorder,
        CommandHardKeyActionlist,
        CommandKeyPunchthrough,
        CommandLutronLightingActivityExtender,
        CommandLutronLightingActivityExtenderPort,
        CommandLutronLightingActivitySceneName,
        CommandMultiSelectItemCut,
        CommandMultiSelectItemDelete,
        CommandMultiSelectItemDimension,
        CommandMultiSelectItemLabel,
        CommandMultiSelectItemPaste,
        CommandMultiSelectItemPosition,
        CommandPageCut,
        CommandPageDelete,
        CommandPageInsert,
        CommandPageMove,
        CommandPageName,
        CommandPagePaste,
        CommandPageReorder,
        CommandPageVisibility,
        CommandPanelAppearanceCopy,
        CommandPanelBackgroundColor,
        CommandPanelImage,
        CommandPanelTransparency,
        CommandRelayAction,
        CommandRelayActionCommandValue,
        CommandRelayActionExtender,
        CommandRelayActionExtenderPort,
        CommandSoundAction,
        CommandUserComment,
        CommandWindowsMediaCenterActivityNetworkAddress,
	}
}
