/*
 * Contract for a jump action that targets an activity and a page by id, with overlay and
 * transition modes; GetActivity and GetPage return the objects for those ids.
 */
namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfJumpAction : ICfAction
    {
        JumpActionType JumpType { get; set; }
        uint ActivityId { get; set; }
        uint PageId { get; set; }
        OverlayDisplayMode OverlayDisplayMode { get; set; }
        JumpTransitionMode JumpTransitionMode { get; set; }
        void GetActivity(out ICfActivity cfActivity);
        void GetPage(out ICfPage cfPage);
    }
}
