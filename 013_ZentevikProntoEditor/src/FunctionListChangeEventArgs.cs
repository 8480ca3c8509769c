/*
 * Change data for the function list; constructors only pass the flags and optional count, indices
 * and items to ParentEventArgs.
 */
namespace Zentevik.Pronto.Editor
{
	public class FunctionListChangeEventArgs:ParentEventArgs<Function>
	{
		public FunctionListChangeEventArgs(ChangeFlags changes)
			: base(changes)
		{
		}

		public FunctionListChangeEventArgs(ChangeFlags changes, int count, int[] indices, Function[] items)
			: base(changes, count, indices, items)
		{
		}
	}
}
