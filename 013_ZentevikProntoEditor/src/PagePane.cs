/*
 * Hosts one page in a dockable document window. The constructor builds a PageFrame child control
 * and hands it the designer-made outline. It then loads the action-icon setting, and later Load
 * adds the grid and zoom settings. Toolbar clicks and drop-down choices become calls on the
 * PageFrame. The frame's SelectionChanged events come back here to refresh the property view and
 * to enable or hide the group, ungroup and delete buttons. Grid and snap state is kept both in
 * private fields and in the shared UserPreferences, and the fields decide which value the next
 * toggle writes. Dispose removes the frame-selection and page event subscriptions.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;
using Zentevik.Pronto.Editor.Properties;
using WeifenLuo.WinFormsUI.Docking;

namespace Zentevik.Pronto.Editor
{
  public partial class PagePane : PepDockDocument
  {
    /// <summary>
    /// Event payload naming a page to open; the constructor stores its argument in the public
    /// pageToOpen field without checking it.
    /// </summary>
    public class ShowPageEventArgs : EventArgs
    {
      #region Public Data Members
      public Page pageToOpen;
      #endregion

      #region Constructors
      //------------------------------------------
      public ShowPageEventArgs(Page page)
      {
        this.pageToOpen = page;
      }
      #endregion //constructors
    }

    #region Private Data Members

    /// <summary>
    /// Created once in the constructor and never replaced. Most forwarding methods below call it
    /// without a null check, so they rely on construction having completed.
    /// </summary>
    private PageFrame               pageFrame; // page pane displaying a pronto page.
    /// <summary>
    /// Only toggleViewButton_Click and SetActivityLayout change this. Each change is followed by
    /// InitializePageFrame and TogglePageLayout, so the frame is re-placed for the new layout.
    /// </summary>
    private PageDisplayMode         curLayout; // the screen layout that should be used to display the page
    private ToolTip                 tooltips;
    private Page                    page;
    private UserPreferences         preferences;
    /// <summary>
    /// Starts true, then the constructor and UpdateActionIconSettings overwrite it from the stored
    /// ShowActionIcons value. It is used to set the check on viewOptionActionIcons.
    /// </summary>
    private bool                    showActionIcon = true;
    /// <summary>
    /// Holds the last snap value read from preferences by ToggleSnapToGrid. snapToGrid_Click writes
    /// its inverse, so it must be re-read after every change for the next click to flip correctly.
    /// </summary>
    private bool                    blnSnapToGrid;
    /// <summary>
    /// Holds the last show-grid value read from preferences by ToggleShowGrid; toggleGrid_Click
    /// uses it the same way snapToGrid_Click uses the snap field.
    /// </summary>
    private bool                    blnShowGrid;
    /// <summary>
    /// Last committed grid interval. CommitGridInterval falls back to it on bad input and only
    /// pushes a change when a new value differs from it.
    /// </summary>
    private uint                    uintGridInterval;

		#endregion //private data members

    #region Constructors and Destructors

    public PagePane(ViewManager viewManager, DockPanel dockPanel, Page page)
      : base(viewManager, dockPanel)
    {
			// The designer controls must exist before the code below touches PageOutline, the tool
			// drop-downs or viewOptions.
			InitializeComponent();

      preferences = UserPreferences.Instance;
      Page = page;

			//add pagepanel
      pageFrame = new PageFrame(this);
      Controls.Add(pageFrame);
      // Same colour as the pane and toolbar backgrounds set in the designer, (230, 235, 240).
      pageFrame.BackColor = Color.FromArgb(0xE6, 0xEB, 0xF0);

      // Starts in landscape; SetActivityLayout and the toggle view button switch it later.
      curLayout = PageDisplayMode.LandscapeMode;

      pageFrame.PageOutline = PageOutline;
			tooltips = new ToolTip();

			System.Resources.ResourceManager resourceManager = Program.RM;
			
      toggleViewButton.ToolTipText = resourceManager.GetString("ToggleViewButtonTooltip");

      // Moves the frame to the top of the pane's z-order, above the designer's PageOutline and
      // toolbar.
      pageFrame.BringToFront();
      SetFocusOnPageFrame();
      SubcribeToPageFrameSelectionChangeEvent();

      pageFrame.PerformLabelEdit += new EventHandler<EventArgs>(OnPerformLabelEdit);
      MouseDown += new MouseEventHandler(PagePanel_MouseDown);

      // Index 0 in each drop-down is, in the designer's item order, left align, center vertically,
      // space even vertically and bring to front.
      widgetAlign.SelectionIndex = 0;
      widgetCenter.SelectionIndex = 0;
      widgetDistribute.SelectionIndex = 0;
      widgetReorder.SelectionIndex = 0;

      // The view options button and its separator stay hidden; RestoreToDefaultLayout hides them
      // again.
      viewOptions.Visible = false;
      viewoptionsSeparator.Visible = false;

      // Replaces the designer's drop-down with a ContextMenuStrip that shows both image and check
      // margins, so the check state of the view options is visible next to their icons.
      ContextMenuStrip m = new ContextMenuStrip();
      int n = viewOptions.DropDown.Items.Count - 1;
      // Adding a ToolStripItem to another strip takes it out of its old one. Walking from the last
      // index down keeps the lower indices valid while items leave. Inserting each item at 0 keeps
      // the original order: for A, B, C it inserts C, then B, then A, giving A, B, C.
      for (int i = n; i >= 0; --i)
      {
        m.Items.Insert(0, viewOptions.DropDown.Items[i]);
      }
      m.ShowImageMargin = true;
      m.ShowCheckMargin = true;
      m.RenderMode = ToolStripRenderMode.System;
      viewOptions.DropDown = m;

      // Setting Checked fires viewOptionActionIcons_CheckedChanged when the value changes. That
      // handler writes preferences only if the check differs from them.
      AppConfiguration.GetValue("ShowActionIcons", out showActionIcon);
      viewOptionActionIcons.Checked = showActionIcon;

      Icon = page.Icon;
      // The page is shown first, then the frame is placed below the toolbar, and only then is the
      // viewport computed from that area.
      pageFrame.ShowPage(page);
      InitializePageFrame();
      pageFrame.CalculateViewPort();
      
      // From here on, every resize recomputes the frame area and re-zooms when Autozoom is
      // selected.
      Resize += new EventHandler(PagePane_Resize);

      // Gives the title "activity name - page name". The cast of page.Parent uses as, so this line
      // relies on the parent being an Activity.
      Text = (page.Parent as Activity).Name + " - " + page.Name;

      // Locked pages get a disabled toolbar.
      PageToolStripUpdate();
      SubscribeToPageAttributeChangeEvent();
      SubscribeToPageElementStateChangeEvent();
    }
    #endregion //constructors and destructors

    #region Properties
    public PageFrame PageFrame
    {
      get { return pageFrame; }
    }

    /// <summary>
    /// Gets the layout this page is displaying in
    /// </summary>
    public PageDisplayMode PageLayout
    {
      get { return curLayout; }
    }

    public Page Page
    {
      get { return page; }
      // Only the constructor sets the page; ShowPage changes what the frame shows without touching
      // this field.
      private set { page = value; }
    }
    #endregion //properties

    #region Private Methods

    /// <summary>
    /// Does nothing when there is no page. It is also run on every PageAttributeChanged, so locking
    /// or unlocking a page toggles the whole toolbar.
    /// </summary>
    private void PageToolStripUpdate()
    {
      if (page != null)
      {
        PageToolStrip.Enabled = !page.Locked;
      }
    }

    /// <summary>
    /// Width is the pane width minus 6. Height is the pane height minus the toolbar's bottom edge
    /// and another 6. For example, a 758 by 379 pane with the designer toolbar at y 6 and height 25
    /// gives 752 by 342.
    /// </summary>
    private Size CalculateAvailableArea()
    {
      Size availableArea = new Size();

      availableArea.Width = Size.Width - 6;
      availableArea.Height = this.Size.Height - (PageToolStrip.Location.Y + PageToolStrip.Height) - 6;
      return availableArea;
    }

    /// <summary>
    /// Both layouts put the frame at x 3, matching the pane's left padding of 3, and directly under
    /// the toolbar, for example y 31 for the designer toolbar. Any other layout value returns (0,
    /// 0).
    /// </summary>
    private Point CalculatePageFrameLocation()
    {
      Point location = new Point();

      // Calculate the location as the client area location plus half the 'remaining height and width' respectively
      if (curLayout == PageDisplayMode.LandscapeMode)
      {
        location = new Point(3, PageToolStrip.Location.Y + PageToolStrip.Height);
      }
      else if (curLayout == PageDisplayMode.PortraitMode)
      {
        location = new Point(3, PageToolStrip.Location.Y + PageToolStrip.Height);
      }
      return location;
    }

    /// <summary>
    /// Page-level variant, used when nothing is selected. For the four page types tested here, the
    /// insert, align, center, distribute, reorder and system-item tools are disabled; for other
    /// pages they are enabled. With no selection, group is shown but disabled, ungroup is hidden
    /// and Delete is off.
    /// </summary>
    private void UpdateToolbarButtonStatus(Page curPage)
    {
      if (curPage.Type == PageType.EscientServer || curPage.Type == PageType.IMergeServer || curPage.Type == PageType.LutronLighting || curPage.Type == PageType.WindowsMediaCenter)
      {
        AddButton.Enabled = false;
        AddPanel.Enabled = false;
        AddTextField.Enabled = false;

        widgetAlign.Enabled = false;
        widgetCenter.Enabled = false;
        widgetDistribute.Enabled = false;
        widgetReorder.Enabled = false;
        addSystemItem.Enabled = false;
      }
      else
      {
        AddButton.Enabled = true;
        AddPanel.Enabled = true;
        AddTextField.Enabled = true;

        widgetAlign.Enabled = true;
        widgetCenter.Enabled = true;
        widgetDistribute.Enabled = true;
        widgetReorder.Enabled = true;
        addSystemItem.Enabled = true;
      }

      //show the group button from the start
      groupButton.Enabled = false;
      groupButton.Visible = true;

      ungroupButton.Enabled = false;
      ungroupButton.Visible = false;

      Delete.Enabled = false;
    }

    /// <summary>
    /// Selection variant; PageFrameSelectionChanged calls it only with at least one item, so Delete
    /// is always enabled here. A single group swaps the group button for an enabled ungroup button.
    /// A single non-group item leaves group visible but disabled. For several items, group is
    /// enabled only when none is already a group: two buttons enable it, but a button plus a group
    /// does not.
    /// </summary>
    private void UpdateToolbarButtonStatus(Collection<Item> items)
    {
      Delete.Enabled = true;
      if (items.Count == 1)
      {
        if (items[0].ItemType == ItemType.Group)
        {
          groupButton.Enabled = false;
          groupButton.Visible = false;

          ungroupButton.Enabled = true;
          ungroupButton.Visible = true;
        }
        else
        {
          groupButton.Enabled = false;
          groupButton.Visible = true;

          ungroupButton.Enabled = false;
          ungroupButton.Visible = false;
        }
      }
      else
        //select multiple item
      {
        bool isGroupAllowed = true;
        foreach (Item item in items)
        {
          if (item.ItemType == ItemType.Group)
          {
            isGroupAllowed = false;
            break;
          }
        }
        groupButton.Enabled = isGroupAllowed;
        groupButton.Visible = true;

        ungroupButton.Enabled = false;
        ungroupButton.Visible = false;
      }
    }

    private void InitializePageFrame()
    {
      Size availableArea = CalculateAvailableArea();
      Point location = CalculatePageFrameLocation();
      // Callers run this before CalculateViewPort, so the viewport is computed from the new area.
      pageFrame.SetLocationAndAvailableArea(location, availableArea);
    }

    /// <summary>
    /// Runs on every Resize. Only Autozoom, at combo index 0, re-zooms to fit; the fixed
    /// percentages keep their zoom.
    /// </summary>
    public void SetNewSize()
    {
      InitializePageFrame();
      pageFrame.CalculateViewPort();
      if (zoomComboBox.SelectedIndex == 0)
      {
        pageFrame.Zoom(ZoomMode.Auto);
      }
    }

    private void SetFocusOnPageFrame()
    {
      // Skipped when focus is already inside the frame, so a focused child widget keeps focus.
      if (!pageFrame.ContainsFocus)
      {
        pageFrame.Select();
        pageFrame.Focus();
      }
    }

    /// <summary>
    /// This does not invert the value itself. It reads the current preference, then sets the button
    /// image and tooltip to describe the opposite action, then passes the value to the frame.
    /// </summary>
    private void ToggleSnapToGrid()
    {
      blnSnapToGrid = preferences.SnapToGrid;
      if (blnSnapToGrid)
      {
        snapToGrid.Image = Properties.Resources.toggleSnapToGridOn;
        snapToGrid.ToolTipText = "Don't Snap To Grid";
      }
      else
      {
        snapToGrid.Image = Properties.Resources.toggleSnapToGridOff;
        snapToGrid.ToolTipText = "Snap To Grid";
      }
      pageFrame.SnapToGrid = blnSnapToGrid;
    }

    /// <summary>
    /// Works like ToggleSnapToGrid, but for grid visibility: it reads the preference and syncs the
    /// button and the frame.
    /// </summary>
    private void ToggleShowGrid()
    {
      blnShowGrid = preferences.ShowGrid;
      if (blnShowGrid)
      {
        toggleGrid.Image = Properties.Resources.toggleGridOn;
        toggleGrid.ToolTipText = "Hide Grid";
      }
      else
      {
        toggleGrid.Image = Properties.Resources.toggleGridOff;
        toggleGrid.ToolTipText = "Show Grid";
      }
      pageFrame.ShowGrid = blnShowGrid;
    }

    /// <summary>
    /// Parses the text box and falls back to the last interval for 0 or 1. Convert also throws on
    /// empty, non-numeric or too-large text, and those cases revert too. For example, "1" or "abc"
    /// with a previous value of 10 restores "10"; "15" sends 15 to both the frame and preferences.
    /// </summary>
    private void CommitGridInterval()
    {
      uint gridInt;
      try
      {
        gridInt = Convert.ToUInt32(gridInterval.Text);
        if (gridInt <= 1)
        {
          gridInt = uintGridInterval;
          gridInterval.Text = gridInt.ToString();
        }

      }
      catch   // failed conversion, revert back to previous setting
      {
        gridInt = uintGridInterval;
        gridInterval.Text = uintGridInterval.ToString();
      }

      // Only a real change is written, so a Leave after an Enter commit with the same text does
      // nothing.
      if (gridInt != uintGridInterval)
      {
        pageFrame.GridInterval = gridInt;
        uintGridInterval = gridInt;
        preferences.GridInterval = (int)uintGridInterval;

      }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Sets the text on the UI (window title and tab)
    /// </summary>
    /// <param name="pageTitle">The new title</param>
    public void SetUIText(string pageTitle)
    {
      // An empty title falls back to the PagePaneText resource, which is what CloseCurProject
      // relies on by passing "".
      if (pageTitle != "")
      {
        this.Text = pageTitle;
      }
      else
      {
        this.Text = Program.RM.GetString("PagePaneText");
      }
    }

    /// <summary>
    /// Sets the layout back to the default one.
    /// </summary>
    public void RestoreToDefaultLayout()
    {
      zoomSeperator.Visible = false;
      viewOptions.Visible = false;
      viewoptionsSeparator.Visible = false;
      InitializePageFrame();

      // Stretches the toolbar to the pane width minus 11 while keeping its height.
      PageToolStrip.Size = new Size(Size.Width - 11, PageToolStrip.Size.Height);
    }

    /// <summary>
    /// This is called when a new page has to be displayed, e.g. due to the selection of a new project
    /// </summary>
    public void ProjectOpened(ProntoType prontoType)
    {
      InitializePageFrame();

      // The frame is re-placed first, then reset for the new project, and then the layout is
      // chosen from the device type.
      pageFrame.PrepareForNewProject();
      SetActivityLayout(prontoType);
    }

    public void SubcribeToPageFrameSelectionChangeEvent()
    {
      // No null check, and a second call would add the handler twice; the constructor calls it
      // once, after creating the frame.
      pageFrame.SelectionChanged += PageFrameSelectionChanged;
    }

    public void UnSubcribeToPageFrameSelectionChangeEvent()
    {
      // Guarded against a null frame so that Dispose can call it unconditionally.
      if (pageFrame != null)
      {
        pageFrame.SelectionChanged -= PageFrameSelectionChanged;
      }
    }

    public void SubscribeToPageAttributeChangeEvent()
    {
      if (page != null)
      {
        // Adds a handler that keeps the toolbar's enabled state, the window icon and the selection
        // in step with changes to the page.
        page.PageAttributeChanged += page_PageAttributeChanged;
      }
    }

    public void UnSubscribeToPageAttributeChangeEvent()
    {
      if (page != null)
      {
        page.PageAttributeChanged -= page_PageAttributeChanged;
      }
    }

    private void SubscribeToPageElementStateChangeEvent()
    {
      if (page != null)
      {
        // Lets this pane close itself when its page is deleted or removed.
        page.ElementStateChanged += page_ElementStateChanged;
      }
    }

    private void UnSubscribeToPageElementStateChangeEvent()
    {
      if (page != null)
      {
        page.ElementStateChanged -= page_ElementStateChanged;
      }
    }

    public void SetTempLabelOnItem(string tempLabel)
    {
      pageFrame.SetTempLabelOnCurWidget(tempLabel);
    }

    public void InsertButton()
    {
      pageFrame.InsertItem(InsertableItems.Button);
    }

    public void InsertSystemItem(SystemItemType type)
    {
      pageFrame.InsertSystemItem(type);
    }

    public bool IsChannelMacroAllowed()
    {
      return pageFrame.IsChannelMacroAllowed();
    }

    public void InsertPanel()
    {
      pageFrame.InsertItem(InsertableItems.Panel);
    }

    public void InsertTextField()
    {
      pageFrame.InsertItem(InsertableItems.TextField);
    }

    public override bool IsDeleteAllowed()
    {
      return pageFrame.IsDeleteAllowed();
    }

    public override void PerformDelete()
    {
      pageFrame.DeleteItem();
    }

    public void UpdateActionIconSettings()
    {
      // The frame is refreshed first, then the stored flag is re-read and mirrored in the menu
      // check. CheckedChanged writes it back only if it differs from preferences.
      pageFrame.UpdateActionIconSettings();
      AppConfiguration.GetValue("ShowActionIcons", out showActionIcon);
      viewOptionActionIcons.Checked = showActionIcon;
    }

    public void SetStatusbarFields()
    {
      if (pageFrame != null)
      {
        pageFrame.SetStatusBarFields();
      }
    }

    public void TemporarilyChangeWidth(int newWidth)
    {
      pageFrame.TemporarilyChangeWidth(newWidth);
    }

    public void TemporarilyChangeHeight(int newHeight)
    {
      pageFrame.TemporarilyChangeHeight(newHeight);
    }

    public void TemporarilyChangeXPosition(int newXPos)
    {
      pageFrame.TemporarilyChangeXPosition(newXPos);
    }

    public void TemporarilyChangeYPosition(int newYPos)
    {
      pageFrame.TemporarilyChangeYPosition(newYPos);
    }

    public void Flash()
    {
    }

    public bool IsEditAllowedOnCurPage()
    {
      // Returns false when no frame exists instead of throwing.
      return (pageFrame != null) && pageFrame.IsEditAllowedOnCurPage();
    }

    public void ShowPage(Page page)
    {
      // Only the frame changes. The page field, the window title and the page event subscriptions
      // stay tied to the page given to the constructor.
      pageFrame.ShowPage(page);
    }
    #endregion //public methods


    protected override void OnMouseClick(MouseEventArgs e)
    {
      base.OnMouseClick(e);
      // Clicks on the pane's own surface, outside the frame, send focus back to the frame.
      SetFocusOnPageFrame();
    }

    private void PagePanel_MouseDown(object sender, MouseEventArgs e)
    {
      pageFrame.Select();
    }

    public override bool IsCutAllowed()
    {
      // Cutting uses the same check as deleting.
      return pageFrame.IsDeleteAllowed();
    }

    public override bool IsCopyAllowed()
    {
      return pageFrame.IsCopyAllowed();
    }

    public override bool IsPasteAllowed(ClipboardContentType contentType)
    {
      return pageFrame.IsPasteAllowed();
    }

    public override void PerformCut()
    {
      pageFrame.PerformCut();
    }

    public override void PerformCopy()
    {
      pageFrame.PerformCopy();
    }

    public override void PerformPaste()
    {
      pageFrame.PerformPaste();
    }

    #region Event Handlers

    private void PagePaneActivated(object sender, EventArgs e)
    {
      // Marks this pane as the current page view and re-raises the frame's selection. The property
      // view and toolbar state are then rebuilt for this pane before focus moves to the frame.
      ViewManager.SetCurProjViewPane(ViewManager.ProjectViewPane.PagePane);
      pageFrame.RaiseSelectionChangedEvent();
      SetFocusOnPageFrame();
    }

    private void PagePaneTextChanged(object sender, EventArgs e)
    {
      Text = Text;
    }

    private void PagePaneLoad(object sender, EventArgs e)
    {
      Collection<ProntoType> prontoTypes = UserPreferences.Instance.GetSupportedProntoTypes();
      // With fewer than two supported types there is nothing to toggle between, so the view button
      // is hidden.
      if (prontoTypes.Count < 2)
      {
        toggleViewButton.Visible = false;
      }
      ToggleSnapToGrid();
      ToggleShowGrid();
      // The interval is read after the grid toggles and then pushed to the frame together with
      // both flags.
      uintGridInterval = (uint)preferences.GridInterval;
      gridInterval.Text = uintGridInterval.ToString();

      pageFrame.SnapToGrid = blnSnapToGrid;
      pageFrame.ShowGrid = blnShowGrid;
      pageFrame.GridInterval = uintGridInterval;
      // Changing the index from its initial -1 to 0 fires zoomComboBox_SelectedIndexChanged, which
      // applies Autozoom.
      zoomComboBox.SelectedIndex = 0;
    }

    private void page_ElementStateChanged(object sender, ElementEventArgs e)
    {
        // Changes raised with this pane as sender are ignored.
        if (sender == this)
            return;
        // A deleted or removed page closes the pane; other state changes are ignored.
        if (e.Deleted || e.Removed)
        {
            base.Close();
            return;
        }
    }
    private void PagePane_Resize(object sender, EventArgs e)
    {
      SetNewSize();
    }

    private void PageFrameSelectionChanged(object sender, PageFrame.SelectionChangeEventArgs e)
    {
      // An empty selection shows the page's properties and page-level toolbar state, then returns.
      if (e.selectedWidgets.GetWidgetCount() == 0)
      {
        ViewManager.ShowPageProperties(e.selectedPage.DataElement as Page);
        UpdateToolbarButtonStatus(e.selectedPage.DataElement as Page);
        return;
      }

      Collection<Element> selectedElements = new Collection<Element>();
      // Each contained element is cast to Item with as before the list goes to the property view
      // and to the selection-based toolbar update.
      e.selectedWidgets.GetContainedElements(out selectedElements);
      Collection<Item> selectedItems = new Collection<Item>();
      foreach (Element element in selectedElements)
      {
        selectedItems.Add(element as Item);
      }

      ViewManager.ShowItemProperties(selectedItems);
      UpdateToolbarButtonStatus(selectedItems);
    }

    private void OnPerformLabelEdit(object sender, EventArgs e)
    {
      ViewManager.EnableLabelEdit();
    }
    #endregion //event handlers

    private void AddButton_Click(object sender, EventArgs e)
    {
      InsertButton();
    }

    private void AddPanel_Click(object sender, EventArgs e)
    {
      InsertPanel();
    }

    private void AddTextField_Click(object sender, EventArgs e)
    {
      InsertTextField();
    }

    private void Delete_Click(object sender, EventArgs e)
    {
      PerformDelete();
    }

    private void widgetAlign_SelectedIndexChanged(object sender, ToolsDropDownEventArgs e)
    {
      // The indices follow the designer's order in widgetAlign; any index outside 0 to 5 does
      // nothing.
      switch (e.SelectionIndex)
      {
      
      case 0://Align Left
        pageFrame.AlignSelectedWidgets(AligningOperation.AlignLeft);
        break;
      
      case 1://Align Center
        pageFrame.AlignSelectedWidgets(AligningOperation.AlignCenter);
        break;
      
      case 2://Align Right
        pageFrame.AlignSelectedWidgets(AligningOperation.AlignRight);
        break;
      
      case 3://Align Top
        pageFrame.AlignSelectedWidgets(AligningOperation.AlignTop);
        break;
      
      case 4://Align Middle
        pageFrame.AlignSelectedWidgets(AligningOperation.AlignMiddle);
        break;
      
      case 5://Align Bottom
        pageFrame.AlignSelectedWidgets(AligningOperation.AlignBottom);
        break;
      }
    }

    private void widgetCenter_SelectedIndexChanged(object sender, ToolsDropDownEventArgs e)
    {
      // Index 0 is centerVertically and 1 is centerHorizontally, matching the designer's
      // two-column drop-down.
      switch (e.SelectionIndex)
      {
      
      case 0://Center Vertically
        pageFrame.CenterSelectedWidgets(CenteringOperation.CenterVertically);
        break;
      
      case 1://Center Horizontally
        pageFrame.CenterSelectedWidgets(CenteringOperation.CenterHorizontally);
        break;
      }
    }

    private void widgetDistribute_SelectedIndexChanged(object sender, ToolsDropDownEventArgs e)
    {
      // The eight entries sit in two rows of four: indices 0 to 3 are the vertical operations and
      // 4 to 7 their horizontal counterparts, in the same order.
      switch (e.SelectionIndex)
      {
      
      case 0://Space Even Vertically
        pageFrame.SpaceVertically();
        break;
      
      case 1://Add Vertical Space
        pageFrame.IncreaseVerticalSpacing();
        break;
      
      case 2://Reduce Vertical Space
        pageFrame.DecreaseVerticalSpacing();
        break;
      
      case 3://Remove Vertical Space
        pageFrame.RemoveVerticalSpacing();
        break;
      
      
      case 4://Space Even Horizontally
        pageFrame.SpaceHorizontally();
        break;
      
      case 5://Add Horizontal Space
        pageFrame.IncreaseHorizontalSpacing();
        break;
      
      case 6://Reduce Horizontal Space
        pageFrame.DecreaseHorizontalSpacing();
        break;
      
      case 7://Remove Horizontal Space
        pageFrame.RemoveHorizontalSpacing();
        break;
      }
    }

    private void widgetReorder_SelectedIndexChanged(object sender, ToolsDropDownEventArgs e)
    {
      // Matches the designer's single row of four reorder buttons; other indices are ignored.
      switch (e.SelectionIndex)
      {
      
      case 0://Bring To Front
        pageFrame.ReorderItem(ReorderingOperation.BringToFront);
        break;
      
      case 1://Bring Forward
        pageFrame.ReorderItem(ReorderingOperation.BringForward);
        break;
      
      case 2://Send Backward
        pageFrame.ReorderItem(ReorderingOperation.SendBackward);
        break;
      
      case 3://Send To Back
        pageFrame.ReorderItem(ReorderingOperation.SendToBack);
        break;
      }
    }
    private void sendingIconItem_Click(object sender, EventArgs e)
    {
      // Each system-item menu entry inserts one SystemItemType; the sending icon maps to
      // ActionPlayStatus and the page label to PageNrStatus.
      pageFrame.InsertSystemItem(SystemItemType.ActionPlayStatus);
    }
    private void activityNameItem_Click(object sender, EventArgs e)
    {
      pageFrame.InsertSystemItem(SystemItemType.ActivityNameStatus);
    }
    private void batteryLevelItem_Click(object sender, EventArgs e)
    {
      pageFrame.InsertSystemItem(SystemItemType.BatteryLevelStatus);
    }
    private void timeItem_Click(object sender, EventArgs e)
    {
      pageFrame.InsertSystemItem(SystemItemType.TimeStatus);
    }
    private void dateItem_Click(object sender, EventArgs e)
    {
      pageFrame.InsertSystemItem(SystemItemType.DateStatus);
    }
    private void pageLabelItem_Click(object sender, EventArgs e)
    {
      pageFrame.InsertSystemItem(SystemItemType.PageNrStatus);
    }
    

    private void settingsItem_Click(object sender, EventArgs e)
    {
      pageFrame.InsertSystemItem(SystemItemType.Settings);
    }
    private void wifiLevelItem_Click(object sender, EventArgs e)
    {
      pageFrame.InsertSystemItem(SystemItemType.WifiStatus);
    }
    private void usbItem_Click(object sender, EventArgs e)
    {
      pageFrame.InsertSystemItem(SystemItemType.UsbStatus);
    }

    /// <summary>
    /// Group the selected item
    /// </summary>
    private void groupButton_Click(object sender, EventArgs e)
    {
      pageFrame.GroupItems();
    }

    /// <summary>
    /// Ungroup the selected item
    /// </summary>
    private void ungroupButton_Click(object sender, EventArgs e)
    {
      pageFrame.UngroupItems();
    }

    /// <summary>
    /// Toggle between landscape and portrait mode
    /// </summary>
    private void toggleViewButton_Click(object sender, EventArgs e)
    {
      // Flips between the two layouts; any other layout value is left unchanged but the frame is
      // still re-placed and re-toggled.
      if (curLayout == PageDisplayMode.LandscapeMode)
      {
        curLayout = PageDisplayMode.PortraitMode;
      }
      else if (curLayout == PageDisplayMode.PortraitMode)
      {
        curLayout = PageDisplayMode.LandscapeMode;
      }

      InitializePageFrame();

      pageFrame.TogglePageLayout(PageLayout);

      MainForm mainForm = this.MdiParent as MainForm;
      // The size restriction applies only when the MDI parent is a MainForm that is maximized.
      if ((mainForm != null) && (mainForm.WindowState == FormWindowState.Maximized))
      {
        pageFrame.RestrictPageFrameSize();
      }

      pageFrame.ResetScrollPositions();

      pageFrame.Select();
    }

    private void viewOptionActionIcons_CheckedChanged(object sender, EventArgs e)
    {
      UserPreferences preferences = UserPreferences.Instance;
      // Writing and notifying only on a real difference means that syncing the check to the stored
      // value does not re-notify the ViewManager.
      if (viewOptionActionIcons.Checked != preferences.ShowActionIcons)
      {
        preferences.ShowActionIcons = viewOptionActionIcons.Checked;
        ViewManager.NotifyUserPreference();

        pageFrame.UpdateActionIconSettings();
      }
    }

    private void PageOutline_Enter(object sender, EventArgs e)
    {
      SetFocusOnPageFrame();
    }

    private void page_PageAttributeChanged(object sender, PageAttributeChangeEventArgs e)
    {
      PageToolStripUpdate();

      if (Page != null)
      {
        // When the page icon changes, the dock panel is refreshed so its tab shows the new icon.
        if (Icon != Page.Icon)
        {
          Icon = Page.Icon;
          if (DockPanel != null)
          {
            DockPanel.Refresh();
          }
        }

        // A lock change clears the frame's selection through SelectWidget(null).
        if (e.LockChanged)
        {
          pageFrame.SelectWidget(null);
        }
      }
    }

    private void zoomComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      ZoomMode mode;
      // Indices follow the designer's list: Autozoom, 50%, 100%, 200%, 400%. Any other index, such
      // as -1, is logged and the frame receives ZoomMode.Unknown.
      switch (zoomComboBox.SelectedIndex)
      {
        case 0: mode = ZoomMode.Auto; break;
        case 1: mode = ZoomMode.FiftyPercentZoom; break;
        case 2: mode = ZoomMode.HundredPercentZoom; break;
        case 3: mode = ZoomMode.TwoHundredPercentZoom; break;
        case 4: mode = ZoomMode.FourHundredPercentZoom; break;
        default: 
          Log.Error("Default case reached with value " + zoomComboBox.SelectedIndex);
          mode = ZoomMode.Unknown;
          break;
      }
      pageFrame.Zoom(mode);
    }

    private void snapToGrid_Click(object sender, EventArgs e)
    {
      // Writes the inverse of the last read value, then re-reads it. For example, false becomes
      // true, the button shows the On image with "Don't Snap To Grid", and the frame snaps.
      preferences.SnapToGrid = !blnSnapToGrid;
      ToggleSnapToGrid();

    }

    private void toggleGrid_Click(object sender, EventArgs e)
    {
      // Same pattern as snapToGrid_Click for grid visibility.
      preferences.ShowGrid = !blnShowGrid;
      ToggleShowGrid();
    }

    private void gridInterval_KeyPress(object sender, KeyPressEventArgs e)
    {
      // Enter commits and selects the text for the next entry. Other non-digit characters are
      // swallowed, but control keys such as Backspace pass through; with MaxLength 3, typed values
      // stay within 0 to 999.
      if (e.KeyChar == '\r')
            {
              CommitGridInterval();
              gridInterval.SelectAll();

            }
            else if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
              e.Handled = true;
            }
    }

    private void gridInterval_Leave(object sender, EventArgs e)
    {
      CommitGridInterval();
    }

    private void PageToolStrip_Click(Object sender, EventArgs e)
    {
        // Clicking the toolbar activates the pane, which runs PagePaneActivated.
        Activate();
    }
    #region Overrides

    public override ZoomMode Zoom
    {
      get { return pageFrame.ZoomMode; }
    }

    public override void CloseCurProject()
    {
      // Resets the frame and reverts the title to the resource default.
      pageFrame.ResetCurProject();
      SetUIText("");
    }

    public override void SelectNextWidget()
    {
      pageFrame.SelectNextItem();
    }

    public override bool IsActivityDisplayed(Activity activity)
    {
      return pageFrame.IsActivityDisplayed(activity);
    }

    public override void SetActivityLayout(ProntoType prontoType)
    {
      // The layout comes from the device type. The frame is then re-placed and switched to it.
      curLayout = Project.GetLayoutForProntoType(prontoType);
      InitializePageFrame();
      pageFrame.TogglePageLayout(PageLayout);
    }

    public override void RaiseSelectionChangedEvent()
    {
      pageFrame.RaiseSelectionChangedEvent();
    }

    public override ViewManager.ProjectViewPane ProjectViewPaneType
    {
        get { return ViewManager.ProjectViewPane.PagePane; }
    }
    #endregion //overrides

    private void addSystemItem_DropDownOpening(object sender, EventArgs e)
    {
      // The battery item is enabled only when the active project's device specs report a battery.
      batteryLevelItem.Enabled = SolutionManager.Instance.ActiveProject.DeviceSpecs.HasBattery;
    }

    #region IDisposable overrides

    protected override void Dispose(bool disposing)
    {
             // Designer components are disposed first, outside the try, and only on the disposing
             // path.
             if (disposing && (components != null))
            {
                components.Dispose();
            }
      try
      {
        if (disposing)
        {
          this.Load -= PagePaneLoad;
          this.Activated -= PagePaneActivated;
          this.TextChanged -= PagePaneTextChanged;
          this.Resize -= PagePane_Resize;
          MouseDown -= PagePanel_MouseDown;

          // The handlers, docking link, subscriptions and frame are released only when disposing.
          // Exceptions from these steps are caught.
          DockPanel = null;

          UnSubcribeToPageFrameSelectionChangeEvent();
          UnSubscribeToPageAttributeChangeEvent();
          UnSubscribeToPageElementStateChangeEvent();
          if (pageFrame != null)
          {
            pageFrame.Dispose();
          }
        }
      }
      catch
      {
      }
      finally
      {
        try
        {
          // Running in finally means base disposal still happens when any cleanup step above
          // throws.
          base.Dispose(disposing);
        }
        catch
        {
        }
      }
    }
    #endregion //IDisposable overrides
  }
}
