/*
 * Shows and edits the appearance of one panel item or of a multi-selection of panel items:
 * background fill colour, image, position and size. RefreshPage wires up the designer-created
 * child controls on first use, subscribes to change events on the panel or on each selected
 * panel's parent Page, and fills the controls from the model. User edits from the numeric boxes,
 * colour picker, image buttons, drag-and-drop and paste become command objects submitted to the
 * active project's CommandManager; a rejected command is disposed and the controls are re-read
 * from the model. The submit flag is cleared while code writes to the controls so those writes are
 * not taken as user edits, and each model event handler skips changes whose Initiator is this
 * page.
 */
namespace Zentevik.Pronto.Editor
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using System.ComponentModel;
  using System.Drawing.Design;
  using System.Drawing.Imaging;
  using System.Xml.Serialization;
  using System.Collections.ObjectModel;
  using Zentevik.Pronto.Common;
  using Zentevik.Pronto.Controls;
  using Zentevik.Pronto.Editor.Properties;

  public class PanelAppearancePage : TabPage
  {
    #region Declarations

    /// <summary>
    /// Panels of a multi-selection; empty while a single panel is shown. Only the collection
    /// overload of RefreshPage fills it, and the single-panel overload and Reset clear it.
    /// </summary>
    private Collection<PanelItem> panelCollection = new Collection<PanelItem>();
    /// <summary>
    /// Re-read from the active project on every RefreshControls call, so commands go to the command
    /// manager of the project that was active at the last refresh.
    /// </summary>
    private CommandManager commandManager = null;
    /// <summary>
    /// The single panel being edited; null in multi-selection mode and after Reset.
    /// </summary>
    private PanelItem panel = null;
    /// <summary>
    /// True when panelCollection drives the controls; each edit path branches on it to build either
    /// a single-item or a multi-select command.
    /// </summary>
    private bool multiple = false;
    /// <summary>
    /// Cleared around programmatic writes to the controls. While it is false, the preview's
    /// image-changed handler, the colour handler and the numeric commit methods do nothing, so a
    /// display refresh never turns into a command.
    /// </summary>
    private bool submit = true;
    /// <summary>
    /// Set when a spin arrow key goes down or a mouse button is pressed on a numeric box. While
    /// set, W and H value changes are previewed live through the view manager, and the matching
    /// KeyUp or MouseUp commits the value once and clears it.
    /// </summary>
    private bool tempOperationInitiated = false;
    /// <summary>
    /// These control references are looked up by name from the designer-built child controls during
    /// the first RefreshPage call and stay null until then.
    /// </summary>
    private NumericUpDown numericW;
    private NumericUpDown numericH;
    private NumericUpDown numericX;
    private NumericUpDown numericY;
    private ToolStripColorPickerControl fillColorButton;
    private ImagePreviewControl panelImageControl;
    private ToolStripButton removeImagePanel;
    private ToolStripButton addImagePanel;
    private ToolStripButton saveImagePanel;
    private Button resetDimension;
    #endregion

    #region Public Methods
    /// <summary>
    /// Shows a single panel in the controls and starts listening to its own change events.
    /// </summary>
    public void RefreshPage(PanelItem item)
    {
      this.CheckAndInitializeControls();
      // Re-selecting the panel already shown returns here, after initialization, so its events are
      // not subscribed twice and text being typed in a box is not overwritten.
      if (this.panel == item) { return; }

      // Must run before panel and panelCollection are replaced, because UnSubscribeElementEvents
      // reads those fields to know which events to detach from.
      this.UnSubscribeElementEvents();
      this.multiple = false;
      this.panelCollection.Clear();
      this.panel = item;

      this.SubscribeElementEvents();
      this.RefreshControls();
      // Resetting to the image's native size only makes sense for one panel, so the button is
      // shown here and hidden by the multi-selection overload; it is enabled only when the preview
      // holds an image.
      this.resetDimension.Show();

      if (panelImageControl.Image == null)
      {
        this.resetDimension.Enabled = false;
      }
      else
      {
        this.resetDimension.Enabled = true;
      }
    }

    /// <summary>
    /// Shows a multi-selection. The foreach casts each element to PanelItem, so callers pass only
    /// panel items; an item of another type throws InvalidCastException. There is no same-selection
    /// early return, so the selection is rebuilt and resubscribed on every call.
    /// </summary>
    public void RefreshPage(Collection<Item> items)
    {
      this.CheckAndInitializeControls();
      this.UnSubscribeElementEvents();
      this.multiple = true;
      this.panelCollection.Clear();
      this.panel = null;
      foreach (PanelItem i in items)
      {
        this.panelCollection.Add(i);
      }
      this.SubscribeElementEvents();
      this.RefreshControls();
      this.resetDimension.Hide();
    }

    /// <summary>
    /// Detaches from model events and forgets the selection without touching the controls or the
    /// multiple flag; the next RefreshPage call sets the mode again.
    /// </summary>
    public void Reset()
    {
      this.UnSubscribeElementEvents();
      this.panel = null;
      this.panelCollection.Clear();
    }

    /// <summary>
    /// Commits a value still being typed in a numeric box, for callers that move away from the page
    /// before the box's Leave event would fire. Only the focused box is committed, checked in X, Y,
    /// W, H order; the commit methods themselves ignore blank text and unchanged values.
    /// </summary>
    public void CommitUnsavedWork()
    {
      if (panel == null && panelCollection.Count <= 0)
      {
          return;
      }
      
      if (numericX.Focused)
      {
        this.XPositionChanged();
        return;
      }

      if (numericY.Focused)
      {
        this.YPositionChanged();
        return;
      }

      if (numericW.Focused)
      {
        this.WdimentionChanged();
        return;
      }

      if (numericH.Focused)
      {
        this.HDimentionChanged();
      }
    }

    #endregion

    #region Private Methods
    
    #region Event Handlers

    /// <summary>
    /// Removes the handlers that SubscribeElementEvents attached, using the current panel and
    /// panelCollection. In multi-selection mode the page listens on each panel's parent Page rather
    /// than on the panels, and a Page shared by several panels is detached once per panel, matching
    /// the repeated attach.
    /// </summary>
    private void UnSubscribeElementEvents()
    {
      if (this.panel != null)
      {
        this.panel.ItemAttributeChanged -= new EventHandler<ItemAttributeChangeEventArgs>(panelItem_panelItemAttributeChanged);
        this.panel.PanelAttributeChanged -= new EventHandler<PanelAttributeChangeEventArgs>(panelItem_panelAttributeChanged);
      }

      foreach (PanelItem i in this.panelCollection)
      {
        if (i.Parent != null)
        {
          (i.Parent as Page).MultipleItemAttributeChanged -= new EventHandler<MultipleItemAttributeChangeEventArgs>(PanelAppearancePage_MultipleItemAttributeChanged);
          (i.Parent as Page).MultiplePanelAttributeChanged -= new EventHandler<MultiplePanelAttributeChangeEventArgs>(PanelAppearancePage_MultiplePanelAttributeChanged);
        }
      }
    }

    /// <summary>
    /// Attaches to the single panel's own events, or to the parent Page of every selected panel
    /// that has one. With three panels on one Page the same handlers are attached three times and
    /// run three times per event; the matching removal count in UnSubscribeElementEvents keeps
    /// attach and detach balanced.
    /// </summary>
    private void SubscribeElementEvents()
    {
      if (this.panel != null)
      {
        this.panel.ItemAttributeChanged += new EventHandler<ItemAttributeChangeEventArgs>(panelItem_panelItemAttributeChanged);
        this.panel.PanelAttributeChanged += new EventHandler<PanelAttributeChangeEventArgs>(panelItem_panelAttributeChanged);
      }

      foreach (PanelItem i in this.panelCollection)
      {
        if (i.Parent != null)
        {
          (i.Parent as Page).MultipleItemAttributeChanged += new EventHandler<MultipleItemAttributeChangeEventArgs>(PanelAppearancePage_MultipleItemAttributeChanged);
          (i.Parent as Page).MultiplePanelAttributeChanged += new EventHandler<MultiplePanelAttributeChangeEventArgs>(PanelAppearancePage_MultiplePanelAttributeChanged);
        }
      }
    }

    /// <summary>
    /// Handles batched panel changes reported by a Page. A change raised by this page's own command
    /// carries it as Initiator and is skipped, since the controls already show the new value. Only
    /// image or background colour changes redraw the preview, from the panels listed in the event.
    /// </summary>
    private void PanelAppearancePage_MultiplePanelAttributeChanged(object sender, MultiplePanelAttributeChangeEventArgs e)
    {
      if (e.Initiator == this) { return; }
      if (e.ImageChanged || e.BackColorChanged)
      {
        this.DisplayPanelImage(e.panels);
      }
    }

    /// <summary>
    /// Handles batched position or size changes reported by a Page, using the generic item list
    /// from the event. Changes this page initiated are skipped for the same reason as in the
    /// panel-attribute handler.
    /// </summary>
    private void PanelAppearancePage_MultipleItemAttributeChanged(object sender, MultipleItemAttributeChangeEventArgs e)
    {
      if ( e.Initiator == this ) { return; }

      if (e.PositionChanged)
      {
        this.DisplayItemPosition(e.items);
      }

      if (e.DimensionChanged)
      {
          this.DisplayItemDimension(e.items);
      }
    }

    /// <summary>
    /// Handles a size or position change on the single panel. If the sender is not a PanelItem
    /// nothing is redrawn. The single-panel DisplayItemDimension writes X and Y as well as W and H.
    /// </summary>
    private void panelItem_panelItemAttributeChanged(object sender, ItemAttributeChangeEventArgs e)
    {
      if (e.Initiator == this) { return; }

      PanelItem item = sender as PanelItem;
      if (e.DimensionChanged && item != null)
      {
          this.DisplayItemDimension(item);
      }

      if (e.PositionChanged && item != null)
      {
          this.DisplayItemPosition(item);
      }
    }

    /// <summary>
    /// Handles an image or colour change on the single panel. After the optional redraw, the remove
    /// and save buttons follow the sender's image while the reset button follows the image
    /// currently in the preview.
    /// </summary>
    private void panelItem_panelAttributeChanged(object sender, PanelAttributeChangeEventArgs e)
    {
      if (e.Initiator == this) { return; }

      PanelItem item = sender as PanelItem;
      if (e.ImageChanged || e.BackColorChanged)
      {
        if (item != null)
        {
            this.DisplayPanelImage(item);
        }
      }

      if (item.Image != null)
      {
        removeImagePanel.Enabled = true;
        saveImagePanel.Enabled = true;
      }
      else
      {
        removeImagePanel.Enabled = false;
        saveImagePanel.Enabled = false;
      }

      if (panelImageControl.Image == null)
      {
        this.resetDimension.Enabled = false;
      }
      else
      {
        this.resetDimension.Enabled = true;
      }
    }

    #region PasteSupport

    /// <summary>
    /// Check whether paste operation is allowed or not
    /// </summary>
    /// <param name="contentType">Content type of the object. Used for identifying 
    /// whether the object is allowed to paste or not.</param>
    /// <returns>true - if the paste operation is allowed false - if the paste is not allowed</returns>
    public bool IsPasteAllowed(ClipboardContentType contentType)
    {
      // Only panel content is accepted, and only when the clipboard holds exactly one element,
      // because the appearance of one source panel is copied onto the target or targets. The
      // active project's data manager is asked for the clipboard contents on each call.
      if (contentType == ClipboardContentType.Panel)
      {
        Collection<Element> clipboardContent = SolutionManager.Instance.ActiveProject.DataManager.CopyFromClipboard();
        return (clipboardContent.Count == 1);
      }
      return false;
    }

    /// <summary>
    /// To perform Paste operation
    /// </summary>
    public void PerformPaste()
    {
      // The clipboard is read once in IsPasteAllowed and again here; the first element is the
      // appearance source, and anything that is not a PanelItem ends the paste without a command.
      if (this.IsPasteAllowed(MainForm.Clipboard.ContentType))
      {
        Collection<Element> clipboardContent = SolutionManager.Instance.ActiveProject.DataManager.CopyFromClipboard();
        PanelItem item = clipboardContent[0] as PanelItem;
        if (item == null) { return; }

        Command pasteCommad = null;
        // With a single panel the copy targets it; otherwise the multi-panel command receives the
        // whole selection together with the first panel's parent Page.
        if (this.panel != null)
        {
          pasteCommad = new PanelAppearanceCopyCommand(this.panel, item);
        }
        else
        {
          pasteCommad = new MultiPanelAppearanceCopyCommand(this.panelCollection, this.panelCollection[0].Parent as Page, item);
        }

        // On success the preview is updated from the source panel rather than re-read from the
        // targets: its image when it has one, otherwise its background colour in both the preview
        // and the colour button.
        if (commandManager.SubmitCommand(this, pasteCommad))
        {
          if (item.Image != null)
          {
            this.panelImageControl.ImageSource = item.Image.ImageData;
          }
          else
          {
            this.panelImageControl.ImageSource = null;

            this.panelImageControl.FillColor = item.BackgroundColor;
            this.fillColorButton.CurrentColor = item.BackgroundColor;
          }
        }
        else 
        {
          // A command the manager rejects is disposed here and the controls are left unchanged.
          pasteCommad.Dispose();
          pasteCommad = null;
        }
      }
    }

    #endregion
    

    #endregion

    #region Control Management

    /// <summary>
    /// Runs on every RefreshPage but does its work once, using fillColorButton == null as the
    /// first-run marker. It builds the colour picker in code and adds it to the tool strip named
    /// PanelToolStrip, then looks up the designer-created controls by name and wires their events.
    /// The names used below have to match the page's designer layout.
    /// </summary>
    private void CheckAndInitializeControls()
    {
      if (this.fillColorButton == null)
      {
        this.fillColorButton = new ToolStripColorPickerControl();
        this.fillColorButton.ToolTipText = Program.RM.GetString("FillColorToolTip");
        this.fillColorButton.CurrentColor = Color.White;
        this.fillColorButton.DefaultColor = Color.White;
        this.fillColorButton.Image = Resources.fillColor;
        this.fillColorButton.ImageTransparentColor = Color.Transparent;
        this.fillColorButton.Name = "FillColorButton";
        this.fillColorButton.NoFillAvailable = true; //Set true for BackColor button, dependent object
        this.fillColorButton.SelectedColor = Color.White;
        this.fillColorButton.ButtonClick += new EventHandler(FillColorButton_ButtonClick);
        this.fillColorButton.DropDownItemClicked += new ToolStripItemClickedEventHandler(this.fillColorButton_DropDownItemClicked);

        (this.Controls["PanelToolStrip"] as ToolStrip).Items.Add(this.fillColorButton);

        
        // The four numeric boxes and the reset button sit inside the group named
        // PanelDimensionGroup, not directly on the page.
        this.numericW = (this.Controls["PanelDimensionGroup"].Controls["PanelNumericW"] as NumericUpDown);
        this.numericH = (this.Controls["PanelDimensionGroup"].Controls["PanelNumericH"] as NumericUpDown);
        this.numericX = (this.Controls["PanelDimensionGroup"].Controls["PanelNumericX"] as NumericUpDown);
        this.numericY = (this.Controls["PanelDimensionGroup"].Controls["PanelNumericY"] as NumericUpDown);
        this.resetDimension = (this.Controls["PanelDimensionGroup"].Controls["ResetDimensionButton"] as Button);

        this.panelImageControl = this.Controls["PanelImageControl"] as ImagePreviewControl;

        this.removeImagePanel = ((this.Controls["PanelToolStrip"] as ToolStrip).Items["RemoveImagePanel"] as ToolStripButton);
        this.addImagePanel = ((this.Controls["PanelToolStrip"] as ToolStrip).Items["AddImagePanel"] as ToolStripButton);
        this.saveImagePanel = ((this.Controls["PanelToolStrip"] as ToolStrip).Items["SaveImagePanel"] as ToolStripButton);

        //This will make sure that whenever the mouse moves while dragging a gallery item over this control,
        //the DragOver event handler is called and the Drag Cursor can be set appropriately
        this.panelImageControl.DragOver += new DragEventHandler(PanelImageControl_DragOver);
        this.panelImageControl.DragEnter += new DragEventHandler(PanelImageControl_DragEnter);
        this.panelImageControl.DragDrop += new DragEventHandler(this.PanelImageControl_DragDrop);

        // AddImagePanel_Click, RemoveImagePanel_Click and the drop handler only set the preview's
        // ImageSource; the command for the model is built in the handler attached here.
        this.panelImageControl.ImageChanged += new EventHandler<ImagePreviewControlEventArgs>(this.PanelImageControl_ImageChanged);

        // Each numeric box commits on Leave, on Return, and on release of a spin key or mouse
        // button. ValueChanged does work only for W and H, where it gives a live preview while a
        // spin is in progress.
        this.numericX.Leave += new EventHandler(this.PanelNumericX_Leave);
        this.numericX.KeyDown += new KeyEventHandler(this.PanelNumericX_KeyDown);
        this.numericX.KeyUp += new KeyEventHandler(this.PanelNumericX_KeyUp);
        this.numericX.MouseDown += new MouseEventHandler(this.PanelNumericX_MouseDown);
        this.numericX.MouseUp += new MouseEventHandler(this.PanelNumericX_MouseUp);
        this.numericX.ValueChanged += new EventHandler(this.PanelNumericX_ValueChanged);
        this.numericY.Leave += new EventHandler(this.PanelNumericY_Leave);
        this.numericY.KeyDown += new KeyEventHandler(this.PanelNumericY_KeyDown);
        this.numericY.KeyUp += new KeyEventHandler(this.PanelNumericY_KeyUp);
        this.numericY.MouseDown += new MouseEventHandler(this.PanelNumericY_MouseDown);
        this.numericY.MouseUp += new MouseEventHandler(this.PanelNumericY_MouseUp);
        this.numericY.ValueChanged += new EventHandler(this.PanelNumericY_ValueChanged);
        this.numericW.Leave += new EventHandler(this.PanelNumericW_Leave);
        this.numericW.KeyDown += new KeyEventHandler(this.PanelNumericW_KeyDown);
        this.numericW.KeyUp += new KeyEventHandler(this.PanelNumericW_KeyUp);
        this.numericW.MouseDown += new MouseEventHandler(this.PanelNumericW_MouseDown);
        this.numericW.MouseUp += new MouseEventHandler(this.PanelNumericW_MouseUp);
        this.numericW.ValueChanged += new EventHandler(this.PanelNumericW_ValueChanged);
        this.numericH.Leave += new EventHandler(this.PanelNumericH_Leave);
        this.numericH.KeyDown += new KeyEventHandler(this.PanelNumericH_KeyDown);
        this.numericH.KeyUp += new KeyEventHandler(this.PanelNumericH_KeyUp);
        this.numericH.MouseDown += new MouseEventHandler(this.PanelNumericH_MouseDown);
        this.numericH.MouseUp += new MouseEventHandler(this.PanelNumericH_MouseUp);
        this.numericH.ValueChanged += new EventHandler(this.PanelNumericH_ValueChanged);

        this.addImagePanel.Click += new EventHandler(AddImagePanel_Click);
        this.removeImagePanel.Click += new EventHandler(RemoveImagePanel_Click);
        this.saveImagePanel.Click += new EventHandler(SaveImagePanel_Click);
        this.resetDimension.Click += new EventHandler(resetDimension_Click);

        // Entering a box selects all its text, so typing replaces the value instead of inserting
        // into it.
        this.numericX.Enter += new EventHandler(SetTextSelected);
        this.numericY.Enter += new EventHandler(SetTextSelected);
        this.numericW.Enter += new EventHandler(SetTextSelected);
        this.numericH.Enter += new EventHandler(SetTextSelected);

      }
    }

    /// <summary>
    /// Resizes the single panel to its image's pixel size. The button is hidden in multi-selection
    /// mode, where panel is null, and disabled when the preview has no image.
    /// </summary>
    void resetDimension_Click(object sender, EventArgs e)
    {
        if (this.panel.Image != null)
        {
            Size dimension = new Size();
            dimension.Width = panel.Image.ImageData.Width;
            dimension.Height = panel.Image.ImageData.Height;
            
            // If the component size is the same as the image size - no reset needed
            if (this.panel.Dimension == dimension)
            {
                return;
            }
            
            // If the panel at the image's size would still reach zero or beyond on both axes, only
            // the size changes. Example: position (-50, 0) with a 120-pixel-wide image gives -50 +
            // 120 = 70 >= 0, so the position is kept.
            if (this.panel.Position.X + this.panel.Image.ImageData.Width >= 0 && this.panel.Position.Y + this.panel.Image.ImageData.Height >= 0)
            {

                // Reset the image size - Also check if the device type is TSU9400 or TSU9300. If so, the image size must be halved
                if (SolutionManager.Instance.ActiveProject.ProntoType == ProntoType.TSU9300 || SolutionManager.Instance.ActiveProject.ProntoType == ProntoType.TSU9400)
                {
                    // Example: a 200x100 image on one of these device types becomes a 100x50
                    // request. Integer division drops any remainder, so a 101-pixel side halves to
                    // 50.
                    dimension.Height = dimension.Height / 2;
                    dimension.Width = dimension.Width / 2;
                }

                ItemDimensionCommand itemDimensionCommand = new ItemDimensionCommand(this.panel, dimension);

                // On success the W and H boxes show the requested size; on rejection the command
                // is disposed and the boxes keep their previous text.
                if (commandManager.SubmitCommand(this, itemDimensionCommand))
                {
                    this.numericW.Text = dimension.Width.ToString();
                    this.numericH.Text = dimension.Height.ToString();
                }
                else
                {
                    itemDimensionCommand.Dispose();
                    itemDimensionCommand = null;
                }

                // If the component is placed outside the display - reset component size and position to match image size
            }
            else
            {
                // The panel would lie wholly left of or above the origin at the image's size, so
                // each offending coordinate is moved to keep 10 pixels of the image in view.
                // Example: for a 120-pixel-wide image X becomes (120 - 10) * -1 = -110, so the
                // panel spans -110 to 10. This branch uses the full image size on both axes.
                Point point = new Point(this.panel.Position.X, this.panel.Position.Y);
                if (this.panel.Position.X + this.panel.Image.ImageData.Width < 0)
                {
                    point.X = (this.panel.Image.ImageData.Width - 10) * -1;
                }
                if (this.panel.Position.Y + this.panel.Image.ImageData.Height < 0)
                {
                    point.Y = (this.panel.Image.ImageData.Height - 10) * -1;
                }
                // Size and position are submitted in one command, so they are accepted or rejected
                // together.
                ItemDimensionPositionCommand itemDimensionPositionCommand = new ItemDimensionPositionCommand(this.panel, new Size(this.panel.Image.ImageData.Width, this.panel.Image.ImageData.Height), point);

                if (commandManager.SubmitCommand(this, itemDimensionPositionCommand))
                {
                    this.numericW.Text = this.panel.Image.ImageData.Width.ToString();
                    this.numericH.Text = this.panel.Image.ImageData.Height.ToString();
                    this.numericX.Text = point.X.ToString();
                    this.numericY.Text = point.Y.ToString();
                }
                else
                {
                    itemDimensionPositionCommand.Dispose();
                    itemDimensionPositionCommand = null;
                }
            }
        }
    }

    /// <summary>
    /// Copies one panel's fill colour and image into the preview and the colour button, and enables
    /// remove and save only when the panel has an image. submit is false during the writes so the
    /// preview's ImageChanged handler does not send the panel's own image back as a new command.
    /// </summary>
    private void DisplayPanelImage(PanelItem item)
    {
      this.submit = false;
      this.panelImageControl.Enabled = true;
      this.Controls["PanelToolStrip"].Enabled = true;
      this.panelImageControl.FillColor = item.BackgroundColor;
      if (item.Image == null)
      {
        this.panelImageControl.ImageSource = null;
        this.removeImagePanel.Enabled = false;
        this.saveImagePanel.Enabled = false;        
      }
      else
      {
        this.panelImageControl.ImageSource = item.Image.ImageData;
        this.removeImagePanel.Enabled = true;
        this.saveImagePanel.Enabled = true;        
      }
      this.fillColorButton.CurrentColor = item.BackgroundColor;
      this.submit = true;
    }

    /// <summary>
    /// Shows the common appearance of a multi-selection. Starting from the second panel, each
    /// attribute keeps panel 0's value while all panels agree; at the first mismatch it becomes
    /// Color.Empty or null and is no longer compared. Example: colours Red, Red, Blue give
    /// Color.Empty; an image on one panel and none on another give no image.
    /// </summary>
    private void DisplayPanelImage(Collection<PanelItem> panels)
    {
      if (panels.Count <= 0) { return; }
      bool backColorIdentical = true;
      bool imageIdentical = true;

      ImageSource prevImageSource = null;
      Color prevBGColor = panels[0].BackgroundColor;
      if (panels[0].Image != null) { prevImageSource = panels[0].Image.ImageData; }
            

      for (int i = 1; i < panels.Count; i++)
      {
        if (backColorIdentical)
        {
          // Once a mismatch is found the flag stops further colour comparisons, so prevBGColor
          // stays Color.Empty for the rest of the loop.
          if ( !prevBGColor.Equals(panels[i].BackgroundColor) ) 
          { 
            backColorIdentical = false;
            prevBGColor = Color.Empty; 
          }
        }
        if (imageIdentical )
        {
          if (panels[i].Image != null)
          {
            if (!panels[i].Image.ImageData.IsSameAs(prevImageSource))
            {
              imageIdentical = false;
              prevImageSource = null;
            }
          }
          else 
          {
            if (prevImageSource != null) 
            { 
              imageIdentical = false;
              prevImageSource = null;
            }
          }
        }
      }

      this.submit = false;
      this.panelImageControl.FillColor = prevBGColor;
      this.panelImageControl.ImageSource = prevImageSource;
      // Remove and save follow whether a common image was found, so a selection with mixed images
      // disables both.
      this.removeImagePanel.Enabled = (prevImageSource == null) ? false : true;
      this.saveImagePanel.Enabled = (prevImageSource == null) ? false : true;
      this.fillColorButton.CurrentColor = prevBGColor;
      this.submit = true;
    }

    /// <summary>
    /// Writes one panel's size and position into the four boxes. RefreshControls then calls
    /// DisplayItemPosition, which sets the X and Y limits and writes X and Y again.
    /// </summary>
    private void DisplayItemDimension(PanelItem item)
    {
      this.submit = false;
      this.numericW.Text = item.Dimension.Width.ToString();
      this.numericH.Text = item.Dimension.Height.ToString();
      this.numericX.Text = item.Position.X.ToString();
      this.numericY.Text = item.Position.Y.ToString();
      this.submit = true;
    }

    /// <summary>
    /// Shows W and H for a multi-selection: a box gets panel 0's value when every panel agrees and
    /// is blanked otherwise. The commit methods return on blank text, so a mixed value changes only
    /// when the user types one. The X and Y limits are updated first because they depend on the
    /// smallest size in the selection.
    /// </summary>
    private void DisplayItemDimension(Collection<PanelItem> panels)
    {
      if (panels.Count <= 0) { return; }

      SetNumericControlLimits(panels);

      bool widthIdentical = true;
      bool heightIdentical = true;

      int prevWidth = panels[0].Dimension.Width;
      int prevHeight = panels[0].Dimension.Height;

      for (int i = 1; i < panels.Count; i++)
      {
        if (widthIdentical)
        {
          if (prevWidth != panels[i].Dimension.Width)
          {
            widthIdentical = false; 
          }
        }

        if (heightIdentical)
        {
          if (prevHeight != panels[i].Dimension.Height)
          {
            heightIdentical = false;
          }
        } 
      }

      this.submit = false;
      if (widthIdentical ) { this.numericW.Text = prevWidth.ToString(); }
      else { this.numericW.Text = ""; }

      if (heightIdentical) { this.numericH.Text = prevHeight.ToString(); }
      else { this.numericH.Text = ""; }
      this.submit = true;
    }

    /// <summary>
    /// Same as the PanelItem overload, but reads the generic item list carried by a Page's batched
    /// event and leaves the X and Y limits unchanged.
    /// </summary>
    private void DisplayItemDimension(Collection<Item> items)
    {
      if (items.Count <= 0) { return; }

      bool widthIdentical = true;
      bool heightIdentical = true;

      int prevWidth = items[0].Dimension.Width;
      int prevHeight = items[0].Dimension.Height;

      for (int i = 1; i < items.Count; i++)
      {
        if (widthIdentical)
        {
          if (prevWidth != items[i].Dimension.Width)
          {
            widthIdentical = false; 
          }
        }

        if (heightIdentical)
        {
          if (prevHeight != items[i].Dimension.Height)
          {
            heightIdentical = false;
          }
        } 
      }

      this.submit = false;
      if (widthIdentical) { this.numericW.Text = prevWidth.ToString(); }
      else { this.numericW.Text = ""; }

      if (heightIdentical) { this.numericH.Text = prevHeight.ToString(); }
      else { this.numericH.Text = ""; }
      this.submit = true;
    }

    /// <summary>
    /// The limits are set before the text, so the new X and Y are held to a range that matches the
    /// panel's current size.
    /// </summary>
    private void DisplayItemPosition(PanelItem item)
    {
      this.submit = false;
      SetNumericControlLimits(item);
      this.numericX.Text = item.Position.X.ToString();
      this.numericY.Text = item.Position.Y.ToString();
      this.submit = true;
    }

    /// <summary>
    /// Shows X and Y for a multi-selection with the same rule as the size overload: a shared value
    /// is shown, a mixed value leaves the box blank.
    /// </summary>
    private void DisplayItemPosition(Collection<PanelItem> panels)
    {
      if (panels.Count <= 0) { return; }

      SetNumericControlLimits(panels);

      bool xIdentical = true;
      bool yIdentical = true;

      int prevX = panels[0].Position.X;
      int prevY = panels[0].Position.Y;
      for (int i = 1; i < panels.Count; i++)
      {
        if (xIdentical)
        {
          if (prevX != panels[i].Position.X) { xIdentical = false; }
        }
        if (yIdentical)
        {
          if (prevY != panels[i].Position.Y) { yIdentical = false; }
        }
      }

      this.submit = false;
      if (xIdentical) { this.numericX.Text = prevX.ToString(); }
      else { this.numericX.Text = ""; }

      if (yIdentical) { this.numericY.Text = prevY.ToString(); }
      else { this.numericY.Text = ""; }
      this.submit = true;
    }

    /// <summary>
    /// Item-list counterpart used for a Page's batched position events; unlike the panel-list
    /// overload it does not touch the limits.
    /// </summary>
    private void DisplayItemPosition(Collection<Item> items)
    {
      if (items.Count <= 0) { return; }

      bool xIdentical = true;
      bool yIdentical = true;

      int prevX = items[0].Position.X;
      int prevY = items[0].Position.Y;
      for (int i = 1; i < items.Count; i++)
      {
        if (xIdentical)
        {
          if (prevX != items[i].Position.X) { xIdentical = false; }
        }
        if (yIdentical)
        {
          if (prevY != items[i].Position.Y) { yIdentical = false; }
        }
      }

      this.submit = false;
      if (xIdentical) { this.numericX.Text = prevX.ToString(); }
      else { this.numericX.Text = ""; }

      if (yIdentical) { this.numericY.Text = prevY.ToString(); }
      else { this.numericY.Text = ""; }
      this.submit = true;
    }

    /// <summary>
    /// Re-reads the command manager from the active project, then fills the image, size and
    /// position controls for the mode RefreshPage chose. multiple must already be set and, in
    /// single mode, panel must be non-null.
    /// </summary>
    private void RefreshControls()
    {
      commandManager = SolutionManager.Instance.ActiveProject.CommandManager;

      if (multiple)
      {
        this.DisplayPanelImage(this.panelCollection);
        this.DisplayItemDimension(this.panelCollection);
        this.DisplayItemPosition(this.panelCollection);
      }
      else
      {
        this.DisplayPanelImage(this.panel);
        this.DisplayItemDimension(this.panel);
        this.DisplayItemPosition(this.panel);
      }
    }

    /// <summary>
    /// Lets a panel move until one pixel remains on the positive side of the origin: X may go down
    /// to 1 - width. Example: width 80 gives a minimum X of -79, so the panel still covers x = 0.
    /// The upper limits come from PropertiesPaneController.AllowedPosition.
    /// </summary>
    private void SetNumericControlLimits(PanelItem panelItem)
    {
      this.numericX.Minimum = (decimal)(1 - panelItem.Dimension.Width);
      this.numericX.Maximum = (decimal)PropertiesPaneController.AllowedPosition.X;

      this.numericY.Minimum = (decimal)(1 - panelItem.Dimension.Height);
      this.numericY.Maximum = (decimal)PropertiesPaneController.AllowedPosition.Y;
    }

    /// <summary>
    /// Uses the smallest width and height in the selection so every panel keeps at least one pixel
    /// past the origin: widths 80 and 30 give a minimum X of 1 - 30 = -29. Element 0 is read
    /// without a count check; both callers return first on an empty collection.
    /// </summary>
    private void SetNumericControlLimits(Collection<PanelItem> panelcollection)
    {
      int minWidth = panelcollection[0].Dimension.Width;
      int minHeight = panelcollection[0].Dimension.Height;

      for (int count = 1; count < panelcollection.Count; count++)
      {
        if (minWidth > panelcollection[count].Dimension.Width)
        {
          minWidth = panelcollection[count].Dimension.Width;
        }

        if (minHeight > panelcollection[count].Dimension.Height)
        {
          minHeight = panelcollection[count].Dimension.Height;
        }
      }

      this.numericX.Minimum = (decimal)(1 - minWidth);
      this.numericX.Maximum = (decimal)PropertiesPaneController.AllowedPosition.X;

      this.numericY.Minimum = (decimal)(1 - minHeight);
      this.numericY.Maximum = (decimal)PropertiesPaneController.AllowedPosition.Y;
    }

    /// <summary>
    /// Builds a single-panel resize from whichever box differs from the model. Example with a
    /// 100x50 panel: W box 120 gives 120x50; W box 100 and H box 70 gives 100x70. Only one axis
    /// changes per call, matching callers that each commit one box. On rejection both boxes are
    /// reset from the model.
    /// </summary>
    private void SubmitItemDimensionCommand()
    {
      Size size = new Size();
      if (this.numericW.Value != (decimal)panel.Dimension.Width)
      {
        size.Width = (int)this.numericW.Value;
        size.Height = panel.Dimension.Height;
      }
      else
      {
        size.Height = (int)this.numericH.Value;
        size.Width = panel.Dimension.Width;
      }


      ItemDimensionCommand itemDimensionCommand = new ItemDimensionCommand(this.panel, size);
      if (!commandManager.SubmitCommand(this, itemDimensionCommand))
      {
        itemDimensionCommand.Dispose();
        itemDimensionCommand = null;
        this.numericW.Text = panel.Dimension.Width.ToString();
        this.numericH.Text = panel.Dimension.Height.ToString();
      }

    }

    #endregion

    #region Numeric Control Event

    /// <summary>
    /// Commits the X box. It returns when nothing is selected, when submit is false, when the box
    /// is blank, or when the value already matches: for one panel its X, for several panels an X
    /// they all share. Example: panels at X 10 and 20 with the box at 10 do not all share 10, so a
    /// command moving both to 10 is sent.
    /// </summary>
    private void XPositionChanged()
    {
      if (panel == null && panelCollection.Count <= 0) { return; }
      if (submit == false || numericX.Text == "") { return; }
      bool isSame = true;

      // The decimal box value is truncated to an int before it is compared or submitted.
      int nX = (int) this.numericX.Value;
      if (!multiple)
      {
        if (this.panel.Position.X != nX) { isSame = false; }
      }
      else
      {
        int prevX = this.panelCollection[0].Position.X;
        for (int count = 1; count < panelCollection.Count; count++)
        {
          if (isSame)
          {
            if (prevX != this.panelCollection[count].Position.X)
            {
              isSame = false;
            }
          }
        }
        if (isSame)
        {
          if (prevX != nX) { isSame = false; }
        }
      }

      if (isSame) { return; }
      
      if (!multiple)
      {
        ItemPositionCommand positionCommand = new ItemPositionCommand(this.panel, new Point(nX, this.panel.Position.Y));
        if (!commandManager.SubmitCommand(this, positionCommand))
        {
          positionCommand.Dispose();
          positionCommand = null;
          this.numericX.Text = this.panel.Position.X.ToString();
        }
      }
      else
      {
        // Each panel keeps its own Y and gets the new X; the item and point lists are built in the
        // same order and go to the command with the first panel's parent Page.
        Collection<Point> pointCollection = new Collection<Point>();
        Collection<Item> itemCollection = new Collection<Item>();
        for (int count = 0; count < this.panelCollection.Count; count++)
        {
          Point p = new Point( nX, this.panelCollection[count].Position.Y);
          pointCollection.Add(p);
          itemCollection.Add(this.panelCollection[count]);
        }

        MultiSelectItemPositionCommand positionCommand = new MultiSelectItemPositionCommand(itemCollection, pointCollection, itemCollection[0].Parent as Page);
        if (!commandManager.SubmitCommand(this, positionCommand))
        {
          positionCommand.Dispose();
          positionCommand = null;
          // On rejection the boxes are re-read from the selection, which blanks X again if the
          // panels still differ.
          this.DisplayItemPosition(panelCollection);
        }
      }
    }

    /// <summary>
    /// Mirror of XPositionChanged for the Y box: the same early returns, the same
    /// all-panels-already-match test, and each panel keeps its own X when several are moved.
    /// </summary>
    private void YPositionChanged()
    {
      if (panel == null && panelCollection.Count <= 0) { return; }
      if (submit == false || numericY.Text == "") { return; }
      bool isSame = true;

      int nY = (int)this.numericY.Value;
      if (!multiple)
      {
        if (this.panel.Position.Y != nY) { isSame = false; }
      }
      else
      {
        int prevY = this.panelCollection[0].Position.Y;
        for (int count = 1; count < panelCollection.Count; count++)
        {
          if (isSame)
          {
            if (prevY != this.panelCollection[count].Position.Y)
            {
              isSame = false;
            }
          }
        }
        if (isSame)
        {
          if (prevY != nY) { isSame = false; }
        }
      }

      if (isSame) { return; }

      if (!multiple)
      {
        ItemPositionCommand positionCommand = new ItemPositionCommand(this.panel, new Point(this.panel.Position.X, nY));
        if (!commandManager.SubmitCommand(this, positionCommand))
        {
          positionCommand.Dispose();
          positionCommand = null;
          this.numericY.Text = this.panel.Position.Y.ToString();
        }
      }
      else
      {
        Collection<Point> pointCollection = new Collection<Point>();
        Collection<Item> itemCollection = new Collection<Item>();
        for (int count = 0; count < this.panelCollection.Count; count++)
        {
          Point p = new Point(this.panelCollection[count].Position.X, nY);
          pointCollection.Add(p);
          itemCollection.Add(this.panelCollection[count]);
        }

        MultiSelectItemPositionCommand positionCommand = new MultiSelectItemPositionCommand(itemCollection, pointCollection, itemCollection[0].Parent as Page);
        if (!commandManager.SubmitCommand(this, positionCommand))
        {
          positionCommand.Dispose();
          positionCommand = null;
          this.DisplayItemPosition(panelCollection);
        }
      }
      
    }

    /// <summary>
    /// Commits the W box with the same guards and same-value test as the position methods. Before
    /// submitting, it sets X's minimum to 1 minus the typed width so the X range matches the new
    /// size.
    /// </summary>
    private void WdimentionChanged()
    {
      if (panel == null && panelCollection.Count <= 0) { return; }
      if (submit == false || numericW.Text == "") { return; }
      bool isSame = true;

      int nW = (int)this.numericW.Value;
      if (!multiple)
      {
        if (this.panel.Dimension.Width != nW) { isSame = false; }
      }
      else
      {
        int prevW = this.panelCollection[0].Dimension.Width;
        for (int count = 1; count < panelCollection.Count; count++)
        {
          if (isSame)
          {
            if (prevW != this.panelCollection[count].Dimension.Width)
            {
              isSame = false;
            }
          }
        }
        if (isSame)
        {
          if (prevW != nW) { isSame = false; }
        }
      }

      if (isSame) { return; }

      // Example: a width of 60 lets X go down to -59.
      this.numericX.Minimum = (new decimal(1)) - this.numericW.Value;
      this.numericX.Maximum = (decimal)PropertiesPaneController.AllowedPosition.X;

      if (!multiple)
      {
        this.SubmitItemDimensionCommand();
      }
      else
      {
        // Each panel keeps its own height and gets the new width, in the same order as
        // itemCollection.
        Collection<Size> sizeCollection = new Collection<Size>();
        Collection<Point> pointCollection = new Collection<Point>();
        Collection<Item> itemCollection = new Collection<Item>();
        
        for (int count = 0; count < this.panelCollection.Count; count++)
        {
          Size s = new Size(nW, panelCollection[count].Dimension.Height);
          sizeCollection.Add(s);
          pointCollection.Add(panelCollection[count].Position);
          itemCollection.Add(this.panelCollection[count]);
        }

        MultiSelectItemDimensionCommand dimensionCommand = new MultiSelectItemDimensionCommand(itemCollection, sizeCollection, itemCollection[0].Parent as Page);
        if (!commandManager.SubmitCommand(this, dimensionCommand))
        {
          dimensionCommand.Dispose();
          dimensionCommand = null;
          this.DisplayItemDimension(panelCollection);
        }
      }
    }

    /// <summary>
    /// Live preview during a spin: passes the W box value to the view manager without creating a
    /// command; the command is sent when the key or mouse button is released. A blank box or empty
    /// selection does nothing.
    /// </summary>
    private void TemporarilyChangeWidth()
    {
      if (numericW.Text == "")
      {
        return;
      }
      if ((panel == null) && (panelCollection.Count <= 0)) { return; }

      MainForm.ViewManager.TemporarilyChangeWidth((int)this.numericW.Value);
    }

    /// <summary>
    /// Height counterpart of TemporarilyChangeWidth, driven by the H box's ValueChanged handler.
    /// </summary>
    private void TemporarilyChangeHeight()
    {
      if (numericH.Text == "")
      {
        return;
      }
      if ((panel == null) && (panelCollection.Count <= 0)) { return; }

      MainForm.ViewManager.TemporarilyChangeHeight((int)this.numericH.Value);
    }

    private void TemporarilyChangeXPosition()
    {
      if (numericX.Text == "")
      {
        return;
      }
      if (panel == null && panelCollection.Count <= 0) { return; }

      MainForm.ViewManager.TemporarilyChangeXPosition((int)this.numericX.Value);
    }

    private void TemporarilyChangeYPosition()
    {
      if (numericY.Text == "")
      {
        return;
      }
      if (panel == null && panelCollection.Count <= 0) { return; }

      MainForm.ViewManager.TemporarilyChangeYPosition((int)this.numericY.Value);
    }

    /// <summary>
    /// Mirror of WdimentionChanged for height; before submitting it sets Y's minimum to 1 minus the
    /// typed height, so a height of 40 allows Y down to -39.
    /// </summary>
    private void HDimentionChanged()
    {
      if (panel == null && panelCollection.Count <= 0) { return; }
      if (submit == false || numericH.Text == "") { return; }
      bool isSame = true;

      int nH = (int)this.numericH.Value;
      if (!multiple)
      {
        if (this.panel.Dimension.Height != nH) { isSame = false; }
      }
      else
      {
        int prevH = this.panelCollection[0].Dimension.Height;
        for (int count = 1; count < panelCollection.Count; count++)
        {
          if (isSame)
          {
            if (prevH != this.panelCollection[count].Dimension.Height)
            {
              isSame = false;
            }
          }
        }
        if (isSame)
        {
          if (prevH != nH) { isSame = false; }
        }
      }
      
      if (isSame) { return; }

      this.numericY.Minimum = ( new decimal(1) ) - this.numericH.Value;
      this.numericY.Maximum = (decimal)PropertiesPaneController.AllowedPosition.Y;

      if (!multiple)
      {
        this.SubmitItemDimensionCommand();
      }
      else
      {
        Collection<Size> sizeCollection = new Collection<Size>();
        Collection<Item> itemCollection = new Collection<Item>();
        for (int count = 0; count < this.panelCollection.Count; count++)
        {
          Size s = new Size(panelCollection[count].Dimension.Width, nH);
          sizeCollection.Add(s);
          itemCollection.Add(this.panelCollection[count]);
        }

        MultiSelectItemDimensionCommand dimensionCommand = new MultiSelectItemDimensionCommand(itemCollection, sizeCollection, itemCollection[0].Parent as Page);
        if (!commandManager.SubmitCommand(this, dimensionCommand))
        {
          dimensionCommand.Dispose();
          dimensionCommand = null;
          this.DisplayItemDimension(panelCollection);
        }
      }
    }

    /// <summary>
    /// Turns the colour picker's selected colour into a command. It is skipped while submit is
    /// false and when the colour already matches: for one panel its own background colour, for
    /// several panels only when every panel already has that colour.
    /// </summary>
    private void ImageControlBackgroundColorChanged()
    {
      if (!this.submit) { return; }

      if (!multiple)
      {
        if (this.panel == null) { return; }
        if (this.panel.BackgroundColor == this.fillColorButton.SelectedColor) { return; }
        
        PanelBackgroundColorCommand backgroundColor = new PanelBackgroundColorCommand(this.panel, this.fillColorButton.SelectedColor);
        
        // On success the preview and the picker's current colour follow the chosen colour; on
        // rejection the command is disposed and both keep their old values.
        if (commandManager.SubmitCommand(this, backgroundColor))
        {
          this.panelImageControl.FillColor = this.panel.BackgroundColor;
          this.fillColorButton.CurrentColor = this.fillColorButton.SelectedColor;
        }
        else
        {
          backgroundColor.Dispose();
          backgroundColor = null;
        }
      }
      else
      {
        if (panelCollection.Count <= 0) { return; }
        bool isSame = true;
        foreach (PanelItem item in panelCollection)
        {
          if (item.BackgroundColor != this.fillColorButton.SelectedColor)
          {
            isSame = false;
            break;
          }
        }
        if (isSame) { return; }
        
        // The multi-panel attribute command is built here with a colour; PanelsImageChanged builds
        // the same command type with an image element.
        MultiPanelAttributeCommand backgroundColor = new MultiPanelAttributeCommand(panelCollection, panelCollection[0].Parent as Page, this.fillColorButton.SelectedColor);

        if ( commandManager.SubmitCommand(this, backgroundColor))
        {
          this.panelImageControl.FillColor = this.fillColorButton.SelectedColor;
          this.fillColorButton.CurrentColor = this.fillColorButton.SelectedColor;
        }
        else
        {
          backgroundColor.Dispose();
          backgroundColor = null;
        }
      }
    }

    /// <summary>
    /// Turns a new preview image for the single panel into a PanelImageCommand. It returns when the
    /// panel already has an equal image. An image that is not Valid produces no command and the
    /// preview is put back to the panel's image. A null image means removal and produces a command
    /// with no image element.
    /// </summary>
    private void PanelImageChanged(ImageSource image)
    {
      ImageElement imageElement = null;
      if (this.panel.Image != null && this.panel.Image.ImageData.IsSameAs(image)) { return; }
      if (image != null && !image.Valid)
      {
        if (this.panel.Image != null)
        {
          this.panelImageControl.ImageSource = this.panel.Image.ImageData;
        }
        else
        {
          this.panelImageControl.ImageSource = null;
        }
        return;
      }

      if (image != null)
      {
        // The image is wrapped in an element through the panel's data manager before the command
        // is built.
        imageElement = this.panel.DataManager.CreateImageElement(image);
      }

      PanelImageCommand panelImageCommand = new PanelImageCommand(this.panel, imageElement);
      if (!commandManager.SubmitCommand(this, panelImageCommand))
      {
        panelImageCommand.Dispose();
        panelImageCommand = null;
        // A rejected command puts the preview back to the panel's current image, or to none.
        this.submit = false;
        this.panelImageControl.ImageSource = (this.panel.Image != null) ? this.panel.Image.ImageData : null;
        this.submit = true;
      }

      // The remove and save buttons follow the model after the attempt, whether or not the command
      // was accepted.
      if (this.panel.Image != null)
      {
        this.removeImagePanel.Enabled = true;
        this.saveImagePanel.Enabled = true;
      }
      else
      {
        this.removeImagePanel.Enabled = false;
        this.saveImagePanel.Enabled = false;
      }

    }

    /// <summary>
    /// Multi-selection counterpart of PanelImageChanged. The no-op test requires every panel to
    /// already hold an image equal to the new one; a panel without an image counts as different, so
    /// a null image still submits a command when no panel had an image.
    /// </summary>
    private void PanelsImageChanged(ImageSource image)
    {
      if (panelCollection.Count <= 0) { return; }
      bool isSame = true;
      foreach (PanelItem item in panelCollection)
      {
        if (item.Image != null && item.Image.ImageData != null)
        {
          if (!item.Image.ImageData.IsSameAs(image))
          {
            isSame = false;
            break;
          }
        }
        else
        {
          isSame = false;
          break;
        }
      }
      if (isSame) { return; }

      // An invalid image produces no command; the preview is redrawn from the selection and
      // repainted.
      if (image != null && !image.Valid)
      {
        this.DisplayPanelImage(panelCollection);
        this.panelImageControl.Refresh();
        return;
      }

      MultiPanelAttributeCommand panelImageCommand = null;
      if (image != null)
      {
        panelImageCommand = new MultiPanelAttributeCommand(panelCollection, panelCollection[0].Parent as Page, panelCollection[0].DataManager.CreateImageElement(image));
      }
      else
      {
        panelImageCommand = new MultiPanelAttributeCommand(panelCollection, panelCollection[0].Parent as Page, null);
      }

      if (!commandManager.SubmitCommand(this, panelImageCommand))
      {
        panelImageCommand.Dispose();
        panelImageCommand = null;
        this.DisplayPanelImage(panelCollection);
        this.panelImageControl.Refresh();
        return;
      }

      // Here remove and save follow the preview's image rather than the model.
      if (this.panelImageControl.Image != null)
      {
        this.removeImagePanel.Enabled = true;
        this.saveImagePanel.Enabled = true;
      }
      else
      {
        this.removeImagePanel.Enabled = false;
        this.saveImagePanel.Enabled = false;
      }
    }

    #endregion

    #region Control Events

    /// <summary>
    /// Entry point for image changes reported by the preview; while submit is false it ignores
    /// them. The reset button follows the preview after the command path has run.
    /// </summary>
    private void PanelImageControl_ImageChanged(object sender, ImagePreviewControlEventArgs e)
    {
      if (!submit) { return; }

      if (this.multiple) 
      {
          this.PanelsImageChanged(e.Image);
      }
      else
      {
          this.PanelImageChanged(e.Image);
      }
      if (panelImageControl.Image == null)
      {
        this.resetDimension.Enabled = false;
      }
      else
      {
        this.resetDimension.Enabled = true;
      }
    }

    #region NumericTrackers

    private void PanelNumericX_Leave(object sender, EventArgs e)
    {
      if (submit) { this.XPositionChanged(); }
    }

    /// <summary>
    /// Spin keys only mark a spin in progress and the commit happens once on KeyUp, so a held key
    /// that repeats KeyDown sends one command. Return commits at once.
    /// </summary>
    private void PanelNumericX_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyData == Keys.Up || e.KeyData == Keys.Down) 
      { 
        this.tempOperationInitiated = true;
        return;
      }
      if (submit && e.KeyData == Keys.Return)
      {
        this.XPositionChanged();
      }
    }

    private void PanelNumericX_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.KeyData == Keys.Up || e.KeyData == Keys.Down)
      {
        if (submit && this.tempOperationInitiated)
        {
          this.XPositionChanged();
          this.tempOperationInitiated = false;
        }
      }
    }

    /// <summary>
    /// Any mouse press on the box sets the flag, so the matching MouseUp commits whatever value the
    /// box then holds.
    /// </summary>
    private void PanelNumericX_MouseDown(object sender, MouseEventArgs e)
    {
      this.tempOperationInitiated = true;
    }

    private void PanelNumericX_MouseUp(object sender, MouseEventArgs e)
    {
      if (submit && this.tempOperationInitiated)
      {
        this.XPositionChanged();
        this.tempOperationInitiated = false;
      }
    }

    /// <summary>
    /// X has no live preview, so its value changes need no handling.
    /// </summary>
    private void PanelNumericX_ValueChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// The Y handlers follow the same pattern as the X handlers.
    /// </summary>
    private void PanelNumericY_Leave(object sender, EventArgs e)
    {
      if (submit) { this.YPositionChanged(); }
    }

    private void PanelNumericY_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyData == Keys.Up || e.KeyData == Keys.Down)
      {
        this.tempOperationInitiated = true;
        return;
      }
      if (submit && e.KeyData == Keys.Return)
      {
        this.YPositionChanged();
      }
    }

    private void PanelNumericY_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.KeyData == Keys.Up || e.KeyData == Keys.Down)
      {
        if (submit && this.tempOperationInitiated)
        {
          this.YPositionChanged();
          this.tempOperationInitiated = false;
        }
      }
    }

    private void PanelNumericY_MouseDown(object sender, MouseEventArgs e)
    {
      this.tempOperationInitiated = true;
    }

    private void PanelNumericY_MouseUp(object sender, MouseEventArgs e)
    {
      if (submit && this.tempOperationInitiated)
      {
        this.YPositionChanged();
        this.tempOperationInitiated = false;
      }
    }

    private void PanelNumericY_ValueChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// The W handlers commit like X; in addition W's ValueChanged previews the width live while a
    /// spin is in progress.
    /// </summary>
    private void PanelNumericW_Leave(object sender, EventArgs e)
    {
      if (submit) { this.WdimentionChanged(); }
    }

    private void PanelNumericW_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyData == Keys.Up || e.KeyData == Keys.Down)
      {
        this.tempOperationInitiated = true;
        return;
      }
      if (submit && e.KeyData == Keys.Return)
      {
        this.WdimentionChanged();
      }
    }

    private void PanelNumericW_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.KeyData == Keys.Up || e.KeyData == Keys.Down)
      {
        if (submit && this.tempOperationInitiated)
        {
          this.WdimentionChanged();
          this.tempOperationInitiated = false;
        }
      }
    }

    private void PanelNumericW_MouseDown(object sender, MouseEventArgs e)
    {
      this.tempOperationInitiated = true;
    }

    private void PanelNumericW_MouseUp(object sender, MouseEventArgs e)
    {
      if (submit && this.tempOperationInitiated)
      {
        this.WdimentionChanged();
        this.tempOperationInitiated = false;
      }
    }

    /// <summary>
    /// Between press and release each value step is shown through the view manager without a
    /// command.
    /// </summary>
    private void PanelNumericW_ValueChanged(object sender, EventArgs e)
    {
      if (this.tempOperationInitiated)
      {
        this.TemporarilyChangeWidth();
      }
    }

    /// <summary>
    /// The H handlers match the W handlers, including the live preview on ValueChanged.
    /// </summary>
    private void PanelNumericH_Leave(object sender, EventArgs e)
    {
      if (submit) { this.HDimentionChanged(); }
    }

    private void PanelNumericH_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyData == Keys.Up || e.KeyData == Keys.Down)
      {
        this.tempOperationInitiated = true;
        return;
      }
      if (submit && e.KeyData == Keys.Return)
      {
        this.HDimentionChanged();
      }
    }

    private void PanelNumericH_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.KeyData == Keys.Up || e.KeyData == Keys.Down)
      {
        if (submit && this.tempOperationInitiated)
        {
          this.HDimentionChanged();
          this.tempOperationInitiated = false;
        }
      }
    }

    private void PanelNumericH_MouseDown(object sender, MouseEventArgs e)
    {
      this.tempOperationInitiated = true;
    }

    private void PanelNumericH_MouseUp(object sender, MouseEventArgs e)
    {
      if (submit && this.tempOperationInitiated)
      {
        this.HDimentionChanged();
        this.tempOperationInitiated = false;
      }
    }

    private void PanelNumericH_ValueChanged(object sender, EventArgs e)
    {
      if (this.tempOperationInitiated)
      {
        this.TemporarilyChangeHeight();
      }
    }

    #endregion

    /// <summary>
    /// Lets the user pick an image file, loads it into a new ImageSource and puts it in the
    /// preview; the command follows from PanelImageControl_ImageChanged. The stored setting
    /// supplies the dialog's start folder and is then overwritten with the chosen file's path.
    /// </summary>
    private void AddImagePanel_Click(object sender, EventArgs arg)
    {
      OpenFileDialog dialog = new OpenFileDialog();
      string path = null;
      AppConfiguration.GetValue("AddImageFolder Path", out path);
      dialog.InitialDirectory = path;
      dialog.Filter = "Image Files(*.PNG;*.BMP;*.JPG)|*.PNG;*.BMP;*.JPG";
      if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        if (this.panelImageControl != null)
        {
          ImageSource source = new ImageSource();
          source.FromFile(dialog.FileName);
          this.panelImageControl.ImagePath = dialog.FileName;
          this.panelImageControl.ImageSource = source;
        }
        AppConfiguration.SetValue("AddImageFolder Path", dialog.FileName);

      }
    }

    /// <summary>
    /// Saves the preview's current image to a user-chosen file; the default extension comes from
    /// the image source's own file extension.
    /// </summary>
    private void SaveImagePanel_Click(object sender, EventArgs e)
    {
      {
        if (this.panelImageControl != null && this.panelImageControl.ImageSource != null)
        {
          SaveFileDialog dialog = new SaveFileDialog();
          dialog.Filter = "Image Files(*.PNG;*.BMP;*.JPG)|*.PNG;*.BMP;*.JPG";
          dialog.DefaultExt = this.panelImageControl.ImageSource.FileExtension;
          if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
          {
            this.panelImageControl.ImageSource.Save(dialog.FileName);

          }
        }
      }
    }

    /// <summary>
    /// Clears the preview so the ImageChanged handler sends a null image as a removal; the remove,
    /// save and reset buttons are disabled at once.
    /// </summary>
    private void RemoveImagePanel_Click(object sender, EventArgs arg)
    {
      if (this.panelImageControl != null)
      {
        this.panelImageControl.ImagePath = null;
        this.panelImageControl.ImageSource = null;
        removeImagePanel.Enabled = false;
        saveImagePanel.Enabled = false;
        this.resetDimension.Enabled = false;
      }

    }

    /// <summary>
    /// Clicking the button part and choosing from the drop-down both apply the picker's selected
    /// colour through the same method.
    /// </summary>
    private void FillColorButton_ButtonClick(object sender, EventArgs e)
    {
      this.ImageControlBackgroundColorChanged();
    }

    void fillColorButton_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      this.ImageControlBackgroundColorChanged();
    }   
    #endregion

    #region Drag & Drop

    /// <summary>
    /// Takes the normal image of a gallery element dragged within the editor and puts it in the
    /// preview. The cast target follows the drag operation, so each insert/replace pair has to
    /// carry the matching gallery type; other operations set nothing.
    /// </summary>
    private void PanelImageControl_DragDrop(object sender, DragEventArgs e)
    {
      DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;
      if (dragObject == null) { return; }

      dragObject.SetKeyState();

      switch (dragObject.DragOperation)
      {
        case DragOperation.GalleryPanelInsert:
        case DragOperation.GalleryPanelImageReplace:
          this.panelImageControl.ImageSource = (dragObject.DragElement as GalleryPanel).NormalImage;
          break;

        case DragOperation.GalleryButtonInsert:
        case DragOperation.GalleryButtonImageReplace:
          this.panelImageControl.ImageSource = (dragObject.DragElement as GalleryButton).NormalImage;
          break;

        case DragOperation.GalleryActivityBackground:
        case DragOperation.GalleryActivityBackgroundReplace:
          this.panelImageControl.ImageSource = (dragObject.DragElement as GalleryBackground).NormalImage;
          break;

        case DragOperation.GalleryChannelIconInsert:
        case DragOperation.GalleryChannelIconImageReplace:
          this.panelImageControl.ImageSource = (dragObject.DragElement as GalleryChannelIcon).NormalImage;
          break;
      }
    }

    /// <summary>
    /// Each drag starts with no effect; DragOver decides on every mouse move.
    /// </summary>
    private void PanelImageControl_DragEnter(object sender, DragEventArgs e)
    {
      e.Effect = DragDropEffects.None;
    }

    /// <summary>
    /// For a file drop the text after the last dot of the first file decides the effect, for
    /// example "photo.png" gives "png", checked with ImageSource.IsFormatSupported. For an editor
    /// drag the listed gallery operations are accepted and switch the drag cursor; any other
    /// operation returns with the effect left as it was.
    /// </summary>
    private void PanelImageControl_DragOver(object sender, DragEventArgs e)
    {
      if (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop))
      {
        System.Collections.Specialized.StringCollection fileList = (e.Data as System.Windows.Forms.DataObject).GetFileDropList();
        int index = fileList[0].LastIndexOf('.');
        string extension = fileList[0].Substring(index + 1);
        if (ImageSource.IsFormatSupported(extension))
        {
          e.Effect = e.AllowedEffect;
        }
        else
        {
          e.Effect = DragDropEffects.None;
        }
      }
      else
      {
        DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;
        if (dragObject == null) { return; }

        dragObject.SetKeyState();
        switch (dragObject.DragOperation)
        {
          case DragOperation.GalleryActivityBackground:
          case DragOperation.GalleryActivityBackgroundReplace:
          case DragOperation.GalleryPageInsert:
          case DragOperation.GalleryButtonInsert:
          case DragOperation.GalleryButtonImageReplace:
          case DragOperation.GalleryChannelIconInsert:
          case DragOperation.GalleryChannelIconImageReplace:
          case DragOperation.GalleryPanelInsert:
          case DragOperation.GalleryPanelImageReplace:
            dragObject.DragCursor = MainForm.ImagesCursor;
            e.Effect = e.AllowedEffect;
            break;
          default:
            return;
        }
      }

    }

    #endregion

    #endregion

    /// <summary>
    /// Selects all text in the box that raised Enter; it is attached only to the four numeric
    /// boxes.
    /// </summary>
    private void SetTextSelected(object sender, EventArgs e)
    {
      NumericUpDown upDown = sender as NumericUpDown;
      upDown.Select(0, upDown.Text.Length);

    }

  }
}
