namespace Zentevik.Pronto.Editor
{
  using System;
  using System.Collections.ObjectModel;
  using System.Text;
  using System.Windows.Forms;
  using Zentevik.Pronto.Editor.CFInterfaces;

  /// <summary>
  /// Represents a macro category, start of a cascading menu.
  /// </summary>
  public class MacroCategory : Page, ICFMacroCategory
  {
    /// <summary>
    /// Objects that reference this category. AddReference keeps each one at most once, and
    /// PropagateState forwards validity changes to every entry.
    /// </summary>
    private Collection<ILink<MacroCategory, MacroCategoryAttributeChangeEventArgs>> links;

    /// <summary>
    /// The macro set membership of this macro category changed.
    /// </summary>
    public event System.EventHandler<MacroListChangeEventArgs> MacroListChanged;

    /// <summary>
    /// Fires an event that informs listening objects that the macro set membership of
    /// this macro category changed.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e"/>
    protected virtual void OnMacroListChanged(object sender, MacroListChangeEventArgs e)
    {
      // Listeners are only called while active is true. InsertMacro clears active for a moment so
      // that the insertion raises no events of its own.
      if (this.active && MacroListChanged != null)
      {
        MacroListChanged(sender, e);
      }
    }

    /// <summary>
    /// The attributes of this macro category changed.
    /// </summary>
    public event System.EventHandler<MacroCategoryAttributeChangeEventArgs> MacroCategoryAttributeChanged;

    /// <summary>
    /// Fires an event that informs listening objects that the attributes of
    /// this macro category changed.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e"/>
    protected virtual void OnMacroCategoryAttributeChanged(object sender, MacroCategoryAttributeChangeEventArgs e)
    {
      if (this.active && MacroCategoryAttributeChanged != null)
      {
        MacroCategoryAttributeChanged(sender, e);
      }
    }

    #region Public Methods

    /// <summary>
    /// Initializes a new instance of the <see cref="MacroCategory"/> class.
    /// </summary>
    /// <param name="dataManager">A back pointer to the data manager that holds this object.</param>
    /// <param name="id">the unique id of the new object.</param>
    public MacroCategory(DataManager dataManager, uint id)
      : base(dataManager, id)
    {
      Type = PageType.Macro;
      this.links = new Collection<ILink<MacroCategory, MacroCategoryAttributeChangeEventArgs>>();
    }

    /// <summary>
    /// Get a list of all macros in the collection.
    /// </summary>
    /// <returns></returns>
    public Collection<Macro> GetMacros()
    {
      Collection<Macro> macros = new Collection<Macro>();
      foreach (Item asItem in GetItems())
      {
        Macro macro = asItem as Macro;
        if (macro != null)
        {
          macros.Add(macro);
        }
      }

      return macros;
    }

    #endregion Public Methods

    #region External Notification Methods

    /// <summary>
    /// Callback method for external elements that this element depends on.
    /// </summary>
    /// <param name="args">some UPR</param>
    public virtual void Notify(MacroListChangeEventArgs args)
    {
      // Notify sets active to true before raising, and it stays true afterwards, even if it was
      // false before the call.
      this.active = true;
      OnMacroListChanged(this, args);
    }

    #region Notify

    /// <summary>
    /// Callback method for external elements that this element depends on.
    /// </summary>
    /// <param name="args">some UPR</param>
    public virtual void Notify(MacroCategoryAttributeChangeEventArgs args)
    {
      // Like the macro list overload, this leaves the category active once the event has been
      // raised.
      this.active = true;
      OnMacroCategoryAttributeChanged(this, args);
    }

    #endregion Notify

    #endregion External Notification Methods

    #region Drag and Drop Methods

    /// <summary>
    /// Determines whether the drop of the dragged element is allowed.
    /// See class ActionListControl, implementation of IActionList.
    /// </summary>
    /// <param name="draggedElement"></param>
    /// <returns></returns>
    public override bool IsDropAllowed(Element draggedElement)
    {
      if (draggedElement == null)
      {
        return false;
      }

      // Action-level elements, macros and other categories may be dropped here. Every other
      // element type is refused.
      switch (draggedElement.ElementType)
      {
        case ElementType.ButtonItem:
        case ElementType.DeviceDelay:
        case ElementType.IrFunction:
        case ElementType.SerialFunction:
        {
          return true; // Macro category drop ok.
        }

        case ElementType.Macro:
        {
          return true; // Macro category drop ok.
        }

        case ElementType.MacroCategory:
        {
          // A category cannot be dropped onto itself, but any other category is accepted.
          return (draggedElement != this); // Macro category drop ok.
        }

        default:
        {
          return false;
        }
      }
    }

    /// <summary>
    /// Determines whether the drop of the dragged actions is allowed.
    /// See class ActionListControl, implementation of IActionList.
    /// </summary>
    /// <param name="draggedActions"></param>
    /// <returns></returns>
    public override bool IsDropAllowed(ActionListControl.DraggedActions draggedActions)
    {
      // Any non-null set of dragged actions is accepted; its contents are not inspected.
      if (draggedActions == null)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Determines whether the move up action is allowed.
    /// See class ActionListControl, implementation of IActionList.
    /// </summary>
    /// <returns></returns>
    public override bool IsMoveUpAllowed()
    {
      MacroActivity activity = Parent as MacroActivity;
      // Moving needs a MacroActivity parent with at least two pages. A category under any other
      // parent can never be moved.
      if (activity == null || activity.PageCount <= 1)
      {
        return false;
      }

      if (activity.IndexOf(this) == 0)
      {
        return false; // Do not move first page up.
      }

      return true;
    }

    /// <summary>
    /// Determines whether the move down action is allowed.
    /// See class ActionListControl, implementation of IActionList.
    /// </summary>
    /// <returns></returns>
    public override bool IsMoveDownAllowed()
    {
      MacroActivity activity = Parent as MacroActivity;
      if (activity == null || activity.PageCount <= 1)
      {
        return false;
      }

      int index = activity.IndexOf(this);
      // The last position cannot move down. For example, with PageCount 3, index 2 returns false.
      if (index >= activity.PageCount - 1)
      {
        return false; // Do not move last page down.
      }

      return true;
    }

    #endregion Drag and Drop Methods

    #region Copy and Paste Methods

    /// <summary>
    /// Determines whether the delete action is allowed.
    /// See class ActionListControl, implementation of IActionList.
    /// </summary>
    /// <returns></returns>
    public override bool IsDeleteAllowed()
    {
      // The last remaining page of a MacroActivity cannot be deleted, and a category without a
      // MacroActivity parent cannot be deleted at all.
      Activity activity = Parent as MacroActivity;
      if (activity == null || activity.PageCount <= 1)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Determines whether the paste action is allowed.
    /// See class ActionListControl, implementation of IActionList.
    /// </summary>
    /// <param name="contentType">Type of the clipboard content.</param>
    /// <returns></returns>
    public override bool IsPasteAllowed(ClipboardContentType contentType)
    {
      switch (contentType)
      {
        case ClipboardContentType.MacroCategory:
        case ClipboardContentType.Macro:
        {
          return true;
        }

        default:
        {
          return false;
        }
      }
    }

    /// <summary>
    /// Determines whether the copy action is allowed.
    /// See class ActionListControl, implementation of IActionList.
    /// </summary>
    /// <returns></returns>
    public override bool IsCopyAllowed()
    {
      return true;
    }

    /// <summary>
    /// Determines whether the cut action is allowed.
    /// See class ActionListControl, implementation of IActionList.
    /// </summary>
    /// <returns></returns>
    public override bool IsCutAllowed()
    {
      // Cut removes the category, so it follows the same rule as delete.
      return IsDeleteAllowed();
    }

    #endregion Copy and Paste Methods

    #region Methods

    /// <summary>
    /// See class Element for description.
    /// </summary>
    public override DragOperation DragOperation
    {
      get
      {
        return this.dragOperation;
      }
    }

    /// <summary>
    /// See class Element for description.
    /// </summary>
    public override Cursor DragCursor
    {
      get
      {
        return this.dragCursor;
      }

      set
      {
        this.dragCursor = value;
      }
    }

    /// <summary>
    /// See class Element for description.
    /// </summary>
    public override string DragDescription
    {
      get
      {
        return this.dragDescription;
      }
    }

    /// <summary>
    /// See class Element for description.
    /// </summary>
    public override void SetKeyState()
    {
      // Only a plain left button press updates the drag state. Otherwise the previous operation,
      // cursor and description are kept.
      if (Control.MouseButtons == MouseButtons.Left)
      {
        // Move animation?
        this.dragOperation = DragOperation.MacroCategoryMove;
        this.dragCursor = MainForm.MoveCursor;
        dragDescription = Program.RM.GetString("PageJump");
      }
    }

    /// <summary>
    /// Gets the type of the element. //for ILink support.
    /// </summary>
    /// <value>The type of the element.</value>
    public override ElementType ElementType
    {
      get
      {
        return ElementType.MacroCategory;
      }
    }

    /// <summary>
    /// Creates a copy of the element.
    /// </summary>
    /// <param name="usedatamanager"></param>
    /// <param name="substitutiontable"></param>
    /// <returns></returns>
    public override Element CreateCopy(DataManager usedatamanager, System.Collections.Generic.Dictionary<Element, Element> substitutiontable)
    {
      if (usedatamanager == null || substitutiontable == null)
      {
        return null;
      }

      // The copy is created through the target data manager, so it belongs to that manager rather
      // than to this category's manager.
      MacroCategory copy = usedatamanager.CreateMacroCategory();

      if (substitutiontable == null)
      {
        substitutiontable = new System.Collections.Generic.Dictionary<Element, Element>();
      }

      // The original is registered before the macros are copied, so nested copies can map back to
      // this category. Dictionary.Add throws if this category is already in the table.
      substitutiontable.Add(this, copy);

      copy.Name = this.Name;
      copy.Type = this.Type;
      copy.ProntoScriptName = this.ProntoScriptName;
      copy.Hidden = this.Hidden;

      Macro aMacro=null;
      // Only Macro items are copied; items of any other type are left out of the copy.
      foreach (Item it in GetItems())
      {
        aMacro = it as Macro;
        if (aMacro!= null)
        {
          copy.AddItem(aMacro.CreateCopy(usedatamanager, substitutiontable) as Macro);
        }
      }
      return copy;
    }

    /// <summary>
    /// Inserts a macro at a specified position
    /// </summary>
    public int InsertMacro(int index, Macro macro)
    {
      // The previous active state is restored after InsertItem, so listeners see only the single
      // Added event built below.
      bool oldActive = this.active;
      this.active = false;
      int realindex = InsertItem(index, macro);
      this.active = oldActive;
      // A negative result means the insert failed. It is passed back unchanged and no event is
      // raised.
      if (realindex < 0)
      {
        return realindex;
      }

      if (this.active && MacroListChanged != null)
      {
        // The index in the event comes from IndexOf after the insert, which skips deleted items,
        // so it can be lower than the raw insert position.
        int[] gIndices = new int[] { IndexOf(macro) };
        Macro[] gMacros = new Macro[] { macro };
        MacroListChangeEventArgs ugpr = new MacroListChangeEventArgs(ParentEventArgs<Macro>.ChangeFlags.Added, 1, gIndices, gMacros);
        OnMacroListChanged(this, ugpr);
      }

      return index;
    }

    /// <summary>
    /// Inserts a macro after a specified macro
    /// </summary>
    public int InsertMacroAfter(Macro macro,
                                Macro referenceMacro)
    {
      if (macro == null)
      {
        return -1;
      }

      // A macro that is already present and not deleted is not inserted again; its current
      // position is returned instead.
      int index = IndexOf(macro);
      if (index >= 0)
      {
        return index; // Item already exists and is not deleted.
      }

      if (referenceMacro == null)
      {
        // The append position counts deleted items too, because InsertMacro works on the raw item
        // list.
        index = items.Count; // Append
      }
      else
      {
        // The reference macro is looked up in the raw list, deleted entries included, so the
        // position matches the list that InsertItem uses.
        index = IndexOfIncludingDeleted(referenceMacro); // may return deleted item
        if (index < 0)
        {
          return index;
        }

        // For example, a reference macro at raw index 2 gives an insert position of 3.
        ++index; // Position after the given macro.
      }

      return InsertMacro(index, macro);
    }

    /// <summary>
    /// Removes a macro from this category
    /// </summary>
    public int RemoveMacro(Macro macro)
    {
      if (macro == null)
      {
        return -1;
      }

      // The returned index is the raw position, while the event below carries the visible
      // position. The two differ when deleted items come before the macro.
      int index = items.IndexOf(macro); // Consider deleted items as well.
      if (index < 0)
      {
        return -1;
      }

      int greindex = IndexOf(macro); // Do not consider deleted items.

      items.Remove(macro);
      // Parent is cleared so the detached macro no longer points back to this category.
      macro.Parent = null;

      if (this.active && MacroListChanged != null)
      {
        int[] gIndices = new int[] { greindex };
        Macro[] gMacros = new Macro[] { macro };
        MacroListChangeEventArgs ugpr = new MacroListChangeEventArgs(ParentEventArgs<Macro>.ChangeFlags.Removed, 1, gIndices, gMacros);
        OnMacroListChanged(this, ugpr);
      }

      return index;
    }

    /// <summary>
    /// Add reference to this Macro Category
    /// </summary>
    /// <param name="link">the macro category to which we want to add a reference</param>
    public void AddReference(ILink<MacroCategory, MacroCategoryAttributeChangeEventArgs> link)
    {
      // A duplicate link is ignored, so LinkCount counts each distinct link only once.
      if (links.Contains(link) == false)
      {
        links.Add(link);
      }
    }

    /// <summary>
    /// Removes a reference for this Macro Category
    /// </summary>
    /// <param name="link">the Macro Category to which we want to remove the reference.</param>
    public void RemoveReference(ILink<MacroCategory, MacroCategoryAttributeChangeEventArgs> link)
    {
      if (links.Contains(link) == true)
      {
        links.Remove(link);
      }
    }

    /// <summary>
    /// Drop the link wit the Macro category with the given Id.
    /// </summary>
    /// <param name="link"></param>
    public void DropLink(ILink<MacroCategory, MacroCategoryAttributeChangeEventArgs> link)
    {
      // The category only asks a link it knows about to drop its reference; an unknown link is
      // ignored.
      if (links.Contains(link) == true)
      {
        link.DropReference(this);
      }
    }

    /// <summary>
    /// The number of links the macro category has.
		/// Only links at the state change level should be considered.
    /// </summary>
    public override int LinkCount
    {
      get
      {
        return links.Count;
      }
    }

    /// <summary>
    /// Get the collection of links the macro category has.
    /// </summary>
    public Collection<ILink<MacroCategory, MacroCategoryAttributeChangeEventArgs>> GetLinks()
    {
      // A snapshot is returned, so callers can add or remove links, for example through DropLink,
      // while they iterate over it.
      Collection<ILink<MacroCategory, MacroCategoryAttributeChangeEventArgs>> lst = new Collection<ILink<MacroCategory, MacroCategoryAttributeChangeEventArgs>>();
      foreach (ILink<MacroCategory, MacroCategoryAttributeChangeEventArgs> link in links)
      {
        lst.Add(link);
      }

      return lst;
    }

    /// <summary>
    /// element state changed, propagate.
    /// </summary>
    /// <param name="e"></param>
    protected override void PropagateState(ElementEventArgs e)
    {
      // Linked objects are told first, then child items, and finally this category's own
      // listeners.
      if (links != null)
      {
        for (int i = 0; i < links.Count; i++)
        {
          links[i].OnTargetValidityChange(e);
        } // Next
      }

      if (items != null)
      {
        for (int i = 0; i < items.Count; i++)
        {
          items[i].ParentStateChanged(e);
        } // Next
      }

      OnElementStateChanged(this, e);
    }

    #endregion Methods
  }
}
