/*
 * Event data for changes to a macro activity's category list, raised by MacroActivity through its
 * MacroCategoryListChanged event.
 */
using Zentevik.Pronto.Editor;

/// <summary>
/// Summary description for MacroCategoryListChangeEventArgs.
/// </summary>
public class MacroCategoryListChangeEventArgs : ParentEventArgs<MacroCategory>
{
	public MacroCategoryListChangeEventArgs(ChangeFlags changes) : base(changes)	
	{	
	}

    /// <summary>
    /// MacroActivity passes Added or Removed, a count of 1, and one-element index and category
    /// arrays.
    /// </summary>
    public MacroCategoryListChangeEventArgs(ChangeFlags changes, int count, int[] indices, MacroCategory[] items )
        : base(changes, count, indices, items)
	{	
	}
}
