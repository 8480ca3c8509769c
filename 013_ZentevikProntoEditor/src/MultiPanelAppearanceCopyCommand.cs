using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Gives several panels of a page the look of another panel and tells the page's views with
    /// one notice.
    /// </summary>
    public class MultiPanelAppearanceCopyCommand : MultiPanelAttributeCommand
    {
        public MultiPanelAppearanceCopyCommand(Collection<PanelItem> panels, Page page, PanelItem refPanel)
            : base(panels, page, PanelAttributeChangeEventArgs.ChangeFlags.Appearance)
        {
            foreach (PanelItem panel in panels)
            {
                Add(new PanelAppearanceCopyCommand(panel, refPanel));
            }
            this.description = Program.RM.GetString("CommandPanelAppearanceCopyDescription");
        }
    }
}
