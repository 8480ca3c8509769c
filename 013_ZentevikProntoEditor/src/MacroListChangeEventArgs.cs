/*
 * Event data for changes to a list of Macro items; both constructors hand their arguments
 * unchanged to ParentEventArgs<Macro>.
 */
using Zentevik.Pronto.Editor;

/// <summary>
/// Summary description for MacroListChangeEventArgs.
/// </summary>
public class MacroListChangeEventArgs : ParentEventArgs<Macro>
{
    public MacroListChangeEventArgs(ChangeFlags changes)
        : base(changes)
    {
    }

    public MacroListChangeEventArgs(ChangeFlags changes, int count, int[] indices, Macro[] items)
        : base(changes, count, indices, items)
	{
	}
}
