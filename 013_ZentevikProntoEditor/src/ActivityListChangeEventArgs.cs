/*
 * Activity-list change event data that forwards change flags, and optionally a count, indices and
 * items, unchanged to the generic parent base.
 */
namespace Zentevik.Pronto.Editor
{
    public class ActivityListChangeEventArgs:ParentEventArgs<Activity>
    {

        public ActivityListChangeEventArgs(ChangeFlags changes) : base(changes)
        {
        }

        public ActivityListChangeEventArgs(ChangeFlags changes, int count, int[] indices, Activity[] items)
            : base(changes, count, indices, items)
        {
        }

    }//ActivityListChangeEventArgs

}//namespace Zentevik.Pronto.Editor
