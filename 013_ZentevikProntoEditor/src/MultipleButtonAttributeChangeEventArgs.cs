namespace Zentevik.Pronto.Editor
{
  using System.Collections.ObjectModel;

  /// <summary>
  /// Class wrapping multiple Button Attribute Change event args, so only 1 event needs to
  /// be sent, but the application knows what buttons changed (i.e. multi-select).
  /// </summary>
  public class MultipleButtonAttributeChangeEventArgs : ButtonAttributeChangeEventArgs
  {
    /// <summary>
    /// List of buttons that changed.
    /// </summary>
    public Collection<ButtonItem> buttons;

    /// <summary>
    /// Initializes a new instance of the <see cref="MultipleButtonAttributeChangeEventArgs"/> class.
    /// </summary>
    /// <param name="buttons">List of buttons that changed</param>
    /// <param name="changes">Flags indicating the attributes in the button that changed.</param>
    public MultipleButtonAttributeChangeEventArgs(Collection<ButtonItem> buttons, ChangeFlags changes)
        : base(changes)
    {
      // The buttons are copied in their original order; a null collection throws at the Count
      // access.
      this.buttons = new Collection<ButtonItem>();

      for (int i = 0; i < buttons.Count; i++)
      {
        this.buttons.Add(buttons[i]);
      }
    }
  }
}
