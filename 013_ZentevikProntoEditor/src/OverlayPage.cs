namespace Zentevik.Pronto.Editor
{
	using System;
  using System.Collections.Generic;
  using System.Drawing;
  using Zentevik.Pronto.Editor.CFInterfaces;

	/// <summary>
	/// Represents an overlay page.
  /// This is a page that appears as a layer on top of an active page,
  /// disappearing as soon as the user presses a key or an action stops the active overlay.
	/// </summary>
  public class OverlayPage : Page, ICfOverlayPage
	{
    #region Public Methods

		/// <summary>
		/// Initializes a new instance of the <see cref="OverlayPage"/> class.
		/// </summary>
		/// <param name="dataManager">A back pointer to the data manager that holds the object.</param>
    /// <param name="id">the unique id of the new object.</param>
    public OverlayPage(DataManager dataManager, uint id)
      : base(dataManager, id)
    {
      // Overlay pages are always created with the Overlay page type.
      Type = PageType.Overlay;
    }

    /// <summary>
    /// Creates a copy of the element.
    /// </summary>
    /// <param name="usedatamanager"></param>
    /// <param name="substitutiontable"></param>
    /// <returns></returns>
      public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
      {
        // Both arguments are required; if either is null, no copy is made.
        if (usedatamanager == null || substitutiontable == null)
        {
          return null;
        }

        OverlayPage copy = usedatamanager.CreateOverlayPage();

        // Dictionary.Add throws if this page has already been copied with the same table.
        substitutiontable.Add(this, copy);

        copy.Type = this.Type;
        copy.Locked = this.Locked;
        copy.ProntoScript = this.ProntoScript;
        copy.ProntoScriptRepeatInterval = this.ProntoScriptRepeatInterval;
        // The name and the script tag are set to fixed resource strings rather than copied from
        // the original.
        copy.Name = Program.RM.GetString("OverlayPageName"); // Fixed name in Pronto device.
        copy.ProntoScriptName = Program.RM.GetString("OverlayPageTag");

        Item item = null;
        for (int i = 0; i < this.items.Count; i++)
        {
          item = this.items[i];
          // Null and deleted items are skipped, so the copy contains only live items.
          if (item != null && item.Deleted == false)
          {
            copy.AddItem(item.CreateCopy(usedatamanager, substitutiontable) as Item);
          }
        } // Next

	      return copy;
      }

    /// <summary>
    /// An overlay page always reports itself as hidden.
    /// </summary>
    public override bool Hidden
    {
      get
      {
        return true;
      }
    }

    public override Icon Icon
    {
      get
      {
        // An owned icon copy is created from the resource bitmap on every read; the temporary handle is destroyed.
        IntPtr hIcon = Zentevik.Pronto.Editor.Properties.Resources.overlayPage.GetHicon();
        Icon icon = (Icon)Icon.FromHandle(hIcon).Clone();
        DestroyIcon(hIcon);
        return icon;
      }
    }

    /// <summary>
    /// See class Element for description.
    /// </summary>
    /// <returns></returns>
    public override bool IsDragAllowed()
    {
      // Overlay pages cannot be dragged, and nothing can be dropped onto them.
      return false;
    }

    /// <summary>
    /// Determines whether the drop of the dragged element is allowed.
    /// See class ActionListControl, implementation of IActionList.
    /// </summary>
    /// <param name="draggedElement"></param>
    /// <returns></returns>
    public override bool IsDropAllowed(Element draggedElement)
    {
      return false;
    }

    #endregion Public Methods
	}
} // end namespace Zentevik.Pronto.Editor
