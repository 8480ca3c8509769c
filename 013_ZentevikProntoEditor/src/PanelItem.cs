namespace Zentevik.Pronto.Editor
{
	using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Windows.Forms;
  using Zentevik.Pronto.Editor.CFInterfaces;

  /// <summary>
  /// Represents a panel item.
  /// </summary>
  public class PanelItem : Item, ICfPanelItem, ILink<ImageElement, ElementEventArgs>
	{
    #region Enums
    /// <summary>
    /// Contains state flags
    /// </summary>
    [Flags]
    public enum PanelItemStateFlags : short
    {
      /// <summary>
      /// All states are valid
      /// </summary>
      None = 0x0000,

      /// <summary>
      /// Image not defined
      /// </summary>
      ImageNotValid = 0x0001
    }
    #endregion


    /// <summary>
    /// An event for relevant attribute changes.
    /// </summary>
    public event System.EventHandler<PanelAttributeChangeEventArgs> PanelAttributeChanged;

    /// <summary>
    /// Fires an event that informs listening objects that the attributes of
    /// this panel item changed.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e"/>
    protected virtual void OnPanelAttributeChanged(object sender, PanelAttributeChangeEventArgs e)
    {
      if (this.active && PanelAttributeChanged != null)
      {
        PanelAttributeChanged(sender, e);
      }
    }

    #region Member Data
    /// <summary>
    /// The stored color is ignored while transparent is true.
    /// </summary>
    private Color backgroundColor; // Panel background color.

    // If transparent true, then background color is ignored.
    private bool transparent;
    private ImageElement image; // Poi to background image.
    /// <summary>
    /// This id is held only between loading and ResolveAfterLoad, which clears it back to 0.
    /// </summary>
    private uint imageId; // used when loading the dataBase
    private string prontoScriptName;
    private PanelItemStateFlags panelitemstate;

    #endregion Member Data

    #region Construction and Destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="PanelItem"/> class.
    /// </summary>
    /// <param name="dataManager">A back pointer to the data manager that holds the object.</param>
    /// <param name="id">the unique id of the new object.</param>
    public PanelItem(DataManager dataManager, uint id)
      : base(dataManager, id)
    {
      this.backgroundColor = Color.White;
      this.transparent = false;
      this.image = null;
      this.prontoScriptName = "";
      this.imageId = 0;

      // Every panel starts with its own label, so CreateCopy's label check is normally true.
      this.label = new Label();
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (!disposed)
      {
        try
        {
          if (disposing)
          {
            // Releases this panel's registration with its image so the image no longer lists it as
            // a reference.
            DropReference(this.image);
          }
        }
        finally
        {
          base.Dispose(disposing);
          this.disposed = true;
        }
      }
    }

    #endregion Construction and Destruction

    #region Accessors

    /// <summary>
    /// Gets or sets the color of the BG.
    /// </summary>
    /// <value>The color of the BG.</value>
    public Color BackgroundColor
    {
      get
      {
        // Transparency takes precedence over the stored color.
        if (transparent)
        {
          return Color.Transparent; // return null color.
        }

        return this.backgroundColor;
      }

      set
      {
        // Setting Color.Transparent turns the flag on through the Transparent property, which
        // raises its own BackColor event. With the event below, listeners therefore receive two
        // BackColor notifications.
        if (value == Color.Transparent) // Set BG color Transparent.
        {
          if (Transparent == true)
          {
            return; // No change.
          }

          Transparent = true; // Background color can have no value, so BG color is transparent.
          // The stored color is reset, so switching transparency off later restores Empty instead
          // of the previous color.
          this.backgroundColor = Color.Empty; // Set values to default.
        }
        else
        {
          if (this.backgroundColor == value && !this.transparent)
          {
            return; // No change.
          }

          Transparent = false; // No error, allow getting and setting background.
          this.backgroundColor = value; // Store new value.
        }

        PanelAttributeChangeEventArgs paace = new PanelAttributeChangeEventArgs(PanelAttributeChangeEventArgs.ChangeFlags.BackColor);
        OnPanelAttributeChanged(this, paace);
      }
    }

    /// <summary>
    /// Gets or sets the image id of the background image. Only used loading of save db.
    /// </summary>
    public uint ImageId
    {
      get
      {
        // The getter reports the id of the linked image, not the id stored during loading. A
        // missing or deleted image yields 0.
        if (this.image != null && this.image.Deleted == false)
        {
          return this.image.Id;
        }

        return 0;
      }

      set
      {
        this.imageId = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the background is transparent.
    /// </summary>
    public bool Transparent
    {
      get
      {
        return this.transparent;
      }

      set
      {
        if (this.transparent == value)
        {
          return; // No change.
        }

        this.transparent = value; // New value.

        PanelAttributeChangeEventArgs paace = new PanelAttributeChangeEventArgs(PanelAttributeChangeEventArgs.ChangeFlags.BackColor);
        OnPanelAttributeChanged(this, paace);
      }
    }

    /// <summary>
    /// A deleted image is reported as null, the same as having no image.
    /// </summary>
    public void GetImage(out ICfImageElement cfImage)
    {
      if (this.image != null && this.image.Deleted == false)
      {
        cfImage = this.image;
      }
      else
      {
        cfImage = null;
      }
    }

    /// <summary>
    /// Gets or sets the Pronto Script Name of the element.
    /// </summary>
    public string ProntoScriptName
    {
      get
      {
        return this.prontoScriptName;
      }

      set
      {
        // Null is normalised to an empty string, so null and "" count as the same value and raise
        // no event.
        if (string.IsNullOrEmpty(value))
        {
          value = "";
        }

        if (this.prontoScriptName == value)
        {
          return; // no error, no change
        }

        this.prontoScriptName = value;

        PanelAttributeChangeEventArgs paace = new PanelAttributeChangeEventArgs(PanelAttributeChangeEventArgs.ChangeFlags.ProntoScriptName);
        OnPanelAttributeChanged(this, paace);
      }
    }

    /// <summary>
    /// Makes the references point to internal elements after loading the data base.
    /// </summary>
    public override void ResolveAfterLoad()
    {
      // 0 means the panel has no image. The lookup goes through the Image setter, so the reference
      // is registered and the validity state is checked.
      if (this.imageId > 0u)
      {
        this.Image = dataManager.LookupImage(this.imageId);
      }

      this.imageId = 0u;
      base.ResolveAfterLoad();
    }

    #endregion Accessors

    # region Methods
    /// <summary>
    /// Gets the type of the element. //for ILink support.
    /// </summary>
    /// <value>The type of the element.</value>
    public override ElementType ElementType
    {
      get
      {
        return ElementType.PanelItem;
      }
    }
    #endregion

    #region Validity Checking
    /// <summary>
    /// Gets the reason (or an indication why) the panel is not valid.
    /// </summary>
    /// <value>The reason (or an indication why) the panel is not valid.</value>
    public override string ValidityReason
    {
      get
      {
        // The base class's reason takes precedence over the panel's own image warning.
        if (!base.Valid)
        {
          return base.ValidityReason;
        }
        else if (ImageNotValid == true)
        {
          return GetValidityReason(PanelItemStateFlags.ImageNotValid);
        }
        else
        {
          return "";
        }
      }
    }
    /// <summary>
    /// Get the validity reason text for the given state
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    protected string GetValidityReason(PanelItemStateFlags state)
    {
      switch (state)
      {
      case PanelItemStateFlags.ImageNotValid:
        return Program.RM.GetString("Warning_Panel_ImageNotValid");
      default:
        return "";
      }
    }
    /// <summary>
    /// Returns if this element is valid and can be send to the PRONTO
    /// </summary>
    /// <value></value>
    public override bool Valid
    {
      get
      {
        // The panel is valid only when the base class is valid and no panel-specific state flag is
        // set.
        if (!base.Valid)
          return false;
        else
          return (this.panelitemstate == PanelItemStateFlags.None);
      }
    }
    #endregion
    public override ItemType ItemType
    {
      get
      {
        return ItemType.Panel;
      }
    }
    /// <summary>
		/// See class Element for description.
		/// </summary>
    public override void SetKeyState()
    {
      // Check for panel copy.
      if (Control.MouseButtons == MouseButtons.Left
        && Control.ModifierKeys == Keys.Control)
      {
        // Ctrl+Left Mouse: Copy animation?
        this.dragOperation = DragOperation.PanelCopy;
        this.dragCursor = MainForm.CopyCursor;
        dragDescription = Program.RM.GetString("PanelCopy");
      }
      else if (Control.MouseButtons == MouseButtons.Left
        && Control.ModifierKeys == Keys.Shift)
      {
        // Shift+Left mouse = Appearance change: Copy animation?
        this.dragOperation = DragOperation.PanelAppearanceReplace;
        this.dragCursor = MainForm.ImagesCursor;
        dragDescription = Program.RM.GetString("AppearanceReplace");
      }
      else if (Control.MouseButtons == MouseButtons.Left)
      {
        // Move animation?
        this.dragOperation = DragOperation.PanelMove;
        this.dragCursor = MainForm.MoveCursor;
        dragDescription = Program.RM.GetString("PanelMove");
      }
    }
    #region Public Methods

    /// <summary>
    /// Gets or sets the Image to be displayed in this panel.
    /// </summary>
    public ImageElement Image
    {
      get
      {
        return this.image;
      }

      set
      {
        if (this.image == value)
        {
          return; // No change
        }

        // The old image's reference is removed before the new one is added, so each image lists
        // only the panels that currently use it.
        if (this.image != null)
        {
          this.image.RemoveReference(this);
        }

        this.image = value;

        if (this.image != null)
        {          
          this.image.AddReference(this);
        }

        // see if we need to change state
        if ((this.image != null)  && (this.image.Valid == false))
        {
          SetState (PanelItemStateFlags.ImageNotValid);
        }
        else
        {
          ResetState (PanelItemStateFlags.ImageNotValid);
        }

        PanelAttributeChangeEventArgs paace = new PanelAttributeChangeEventArgs(PanelAttributeChangeEventArgs.ChangeFlags.Image);
        OnPanelAttributeChanged(this, paace);
      }
    }

    /// <summary>
    /// Creates a copy of the element.
    /// </summary>
    /// <param name="usedatamanager"></param>
    /// <returns></returns>
    public override Element CreateCopy(DataManager usedatamanager)
    {
      if (usedatamanager == null)
      {
        return null;
      }

      PanelItem copy = usedatamanager.CreatePanelItem();

      // The label is copied deeply, and the image is cloned through the data manager rather than
      // shared with the copy.
      copy.Position = this.position;
      copy.Dimension = this.dimension;
      if (this.label != null)
      {
        copy.Label = new Label(this.label);
      }

      // The value is read through the getter, so a transparent panel is copied as transparent.
      copy.BackgroundColor = this.BackgroundColor;
      if (image != null)
      {
        copy.Image = usedatamanager.CreateImageElement(this.image);
      }

      copy.ProntoScriptName = this.prontoScriptName;

      return copy;
    }

    /// <summary>
    /// Creates a copy of the element, containing the given table of references.
    /// </summary>
    /// <param name="usedatamanager"></param>
    /// <returns></returns>
    public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
    {
      // The substitution table is not used, and this panel is not added to it.
      return this.CreateCopy(usedatamanager);
    }

    /// <summary>
    /// Substitutes links to the old elements with links to the new ones.
    /// </summary>
    /// <param name="substitutiontable"></param>
    public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
    {
    }

    /// <summary>
    /// Clears all external links from this element.
    /// </summary>
    public override void ClearExternalLinks()
    {
    }

    #endregion Public Methods

    #region External Notification Methods

    /// <summary>
    /// Callback method for external elements that this element depends on.
    /// </summary>
    /// <param name="args">some UPR</param>
    public virtual void Notify(PanelAttributeChangeEventArgs args)
    {
      this.active = true;
      OnPanelAttributeChanged(this, args);
    }

    private void SetState(PanelItemStateFlags more)
    {
      PanelItemStateFlags wouldbe = this.panelitemstate;

      // For example, None | ImageNotValid gives 0x0001. Propagation happens only when the flags
      // actually change.
      wouldbe |= more;
      if (this.panelitemstate != wouldbe)
      {
        this.panelitemstate = wouldbe;
        ElementEventArgs e = new ElementEventArgs(Zentevik.Pronto.Editor.ElementEventArgs.ChangeFlags.StateChanged, this);
        PropagateState(e);
      }
    }

    private void ResetState(PanelItemStateFlags less)
    {
      PanelItemStateFlags wouldbe = this.panelitemstate;

      // Clearing a flag that is not set leaves the state unchanged and raises no event.
      wouldbe &= ~less;
      if (this.panelitemstate != wouldbe)
      {
        this.panelitemstate = wouldbe;
        ElementEventArgs e = new ElementEventArgs(Zentevik.Pronto.Editor.ElementEventArgs.ChangeFlags.StateChanged, this);
        PropagateState(e);
      }
    }
    #endregion External Notification Methods
    #region State Change Methods
    protected override ElementEventArgs CheckAndSetState()
    {
      // The panel's flags are rebuilt from scratch each time rather than adjusted from their
      // previous values.
      ElementEventArgs e = base.CheckAndSetState();      
      PanelItemStateFlags wouldBe = PanelItemStateFlags.None;
      // Check for image not being valid.
      if (this.image != null && this.image.Valid == false)
      {
        wouldBe |= PanelItemStateFlags.ImageNotValid;
      }

      if (this.panelitemstate != wouldBe)
      {
        this.panelitemstate = wouldBe;
        e.WhatChanged |= ElementEventArgs.ChangeFlags.StateChanged;
      }

      if (e.WhatChanged != ElementEventArgs.ChangeFlags.NoChange)
      {
        // State is propagated only when the base check or the panel check reported a change.
        PropagateState(e);
      }

      return e;
    }

    #endregion State Change Methods
    #region ValidityChecks

    /// <summary>
    /// Gets a value indicating whether the image is not valid.
    /// </summary>
    /// <value><c>true</c> if image is not valid; otherwise, <c>false</c>.</value>
    protected bool ImageNotValid
    {
      get
      {
        return ((this.panelitemstate & PanelItemStateFlags.ImageNotValid) == PanelItemStateFlags.ImageNotValid);
      }
    }

    #endregion Validity Checks

    #region Linking

    /// <summary>
    /// Determines if the target of the link is external
    /// Used to see if we can make references
    /// </summary>
    /// <returns></returns>
    public bool IsTargetExternal()
    {
      return false;
    }

    /// <summary>
    /// Drop the specified link.
    /// </summary>
    /// <param name="target"></param>
    public void DropReference(ImageElement target)
    {
      // Acts only on the image currently linked to this panel. It clears the image without raising
      // an attribute event or updating the state flags.
      if (this.image != null && target == this.image)
      {
        this.image.RemoveReference(this);
        this.image = null;
      }            
    }
    /// <summary>
    /// Replace the specified link.
    /// </summary>
    /// <param name="original"></param>
    /// <param name="replacement"></param>
    public void ReplaceTarget(ImageElement original, ImageElement replacement)
    {
    }
    #endregion Linking

    #region ILink Members

    /// <summary>
    /// Called when the errorstate of our target has changed.
    /// </summary>
    /// <param name="args">The args.</param>
    public void OnTargetValidityChange(ElementEventArgs args)
    {
    }

    /// <summary>
    /// Called when the attributes of our target have changed.
    /// </summary>
    /// <param name="args">The args.</param>
    public void OnTargetAttributeChange(ElementEventArgs args)
    {
    }

    #endregion
  }
}
