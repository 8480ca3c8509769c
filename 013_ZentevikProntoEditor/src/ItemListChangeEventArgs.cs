/*
 * Event arguments for changes to a list of Item objects; each constructor passes its flags and any
 * count, indices, order and items to ParentEventArgs<Item>.
 */
namespace Zentevik.Pronto.Editor
{
  public class ItemListChangeEventArgs : ParentEventArgs<Item>
  {
    public ItemListChangeEventArgs(ChangeFlags changes)
      : base(changes)
    {
    }

    public ItemListChangeEventArgs(ChangeFlags changes, int count, int[] indices, Item[] items)
      : base(changes, count, indices, items)
    {
    }

    /// <summary>
    /// Like the overload above, but it also passes an order array, placed between the indices and
    /// the items.
    /// </summary>
    public ItemListChangeEventArgs(ChangeFlags changes, int count, int[] indices, int[] order, Item[] items)
      : base(changes, count, indices, order, items)
    {
    }
  }
}
