namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Pastes an activity after a reference activity (at the end when there is none): the insert under the paste's own description.
    /// </summary>
    public class ActivityPasteCommand : ActivityInsertCommand
    {
        public ActivityPasteCommand(Activity activity, Activity referenceActivity, DataManager dataManager)
            : base(activity, referenceActivity, dataManager)
        {
            this.description = Program.RM.GetString("CommandActivityPasteDescription");
        }
    }
}
