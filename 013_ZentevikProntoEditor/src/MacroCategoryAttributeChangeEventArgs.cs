using Zentevik.Pronto.Editor;

/// <summary>
/// Summary description for MacroCategoryAttributeChangeEventArgs.
/// </summary>
public class MacroCategoryAttributeChangeEventArgs : PageAttributeChangeEventArgs
{
	/// <summary>
	/// Reuses the page attribute flags for a macro category.
	/// </summary>
	public MacroCategoryAttributeChangeEventArgs(ChangeFlags change) : base(change)
	{
	}
}
