namespace Zentevik.Pronto.Controls
{
    /// <summary>
    /// The editor's plain text box: an AutoscrollTextBox, so Ctrl+Z and Ctrl+Y go to the owner
    /// through HandleUndoRedo.
    /// </summary>
    public class TextBoxControl : AutoscrollTextBox
    {
    }
}
