namespace Zentevik.Pronto.Editor
{
	/// <summary>Actionlist change event args.</summary>
	public class ActionListChangeEventArgs : ParentEventArgs<Action>
	{
		#region contructor and desturctor

		/// <summary>Action list change event argument constructor</summary>
		/// <param name="changes">Flags to indicate the type of change(s) that occurred</param>
		public ActionListChangeEventArgs(ChangeFlags changes)
			: base(changes)
		{
		}

		/// <summary>Action list change event argument constructor</summary>
		/// <param name="changes">Flags to indicate the type of change(s) that occurred</param>
		/// <param name="count">Amount of action items that have changed</param>
		/// <param name="indices">Action indeces for each of the changed items</param>
		/// <param name="items">Actions that have changed</param>
		public ActionListChangeEventArgs(ChangeFlags changes, int count, int[] indices, Action[] items)
			: base(changes, count, indices, items)
		{
		}
		#endregion
	}
}
