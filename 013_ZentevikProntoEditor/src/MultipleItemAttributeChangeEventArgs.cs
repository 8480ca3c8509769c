namespace Zentevik.Pronto.Editor
{
  using System.Collections.ObjectModel;

  /// <summary>
  /// Class wrapping multiple ItemAttributeChange eventargs, so only 1
  /// event needs to be sent, but the application knows what items
  /// changed (i.e. multi-select).
  /// </summary>
  public class MultipleItemAttributeChangeEventArgs : ItemAttributeChangeEventArgs
  {
    /// <summary>
    /// List of items that changed
    /// </summary>
    public Collection<Item> items;

    /// <summary>
    /// Initializes a new instance of the <see cref="MultipleItemAttributeChangeEventArgs"/> class.
    /// </summary>
    /// <param name="items">List of items that changed.</param>
    /// <param name="changes">Flags indicating the attributes in the items that changed.</param>
    public MultipleItemAttributeChangeEventArgs(Collection<Item> items, ChangeFlags changes)
      : base(changes)
    {
      // The list is copied, so later changes to the caller's collection do not affect these args.
      // A null argument throws when Count is read.
      this.items = new Collection<Item>();

      for (int i = 0; i < items.Count; i++)
      {
        this.items.Add(items[i]);
      }
    }
  }
}
