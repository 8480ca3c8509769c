namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Pastes a page after a reference page (first when there is none): the insert under the
    /// paste's own description.
    /// </summary>
    public class PagePasteCommand : PageInsertCommand
    {
        public PagePasteCommand(Page page, Page referencePage, Activity activity)
            : base(page, referencePage, activity)
        {
            this.description = Program.RM.GetString("CommandPagePasteDescription");
        }
    }
}
