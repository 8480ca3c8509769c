namespace Zentevik.Pronto.Editor 
{
  using System.Collections.ObjectModel;

  /// <summary>
  /// Class wrapping multiple Panel Attribute Change event args, so only 1 event needs to
  /// be sent, but the application knows what panels changed (i.e. multi-select).
  /// </summary>
  public class MultiplePanelAttributeChangeEventArgs : PanelAttributeChangeEventArgs
  {
    /// <summary>
    /// List of panels that changed.
    /// </summary>
    public Collection<PanelItem> panels;

    /// <summary>
    /// Initializes a new instance of the <see cref="MultiplePanelAttributeChangeEventArgs"/> class.
    /// </summary>
    /// <param name="panels">List of panels that changed.</param>
    /// <param name="changes">Flags indicating the attributes in the panel that changed.</param>
    public MultiplePanelAttributeChangeEventArgs(Collection<PanelItem> panels, ChangeFlags changes)
      : base(changes)
    {
      // The panels are copied in order, so the caller may reuse or clear its own collection
      // afterwards.
      this.panels = new Collection<PanelItem>();

      for (int i = 0; i < panels.Count; i++)
      {
        this.panels.Add(panels[i]);
      }
    }
  }
}
