/*
 * Hosts a Windows Forms control that draws one activity's hard-key layout and firm-key widgets
 * onto an off-screen bitmap, and turns mouse, keyboard and drag-and-drop input into edits.
 * ShowActivity and ChangeLayout rebuild the two widget objects for the current activity and device
 * type. Most edits (insert, delete, move, action, image and appearance changes) are wrapped in a
 * command object and submitted to the project's command manager, and a refused command is
 * disposed. The layout widget keeps the selection, and each change is pushed to the owning pane
 * through RaiseSelectionChangedEvent, which also refreshes the status bar. Drag state lives in
 * shared fields that are set on mouse-down and cleared by the drop, query-continue and key-up
 * handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.ObjectModel;

using Zentevik.Pronto.Editor.UndoRedo;
using Zentevik.Pronto.Editor.ViewModel;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
  /// <summary>
  /// Owned by an ActivityPane. It sizes itself to the base image of the hard-button configuration
  /// and centres itself in its parent.
  /// </summary>
  public class ActivityFrame : Control
  {
    /// <summary>
    /// Activity being shown. It is null until ShowActivity runs and again after CloseProject, and
    /// several members check it before acting.
    /// </summary>
    private Activity currentActivity;

    /// <summary>
    /// Taken from the active project each time the layout is built and cleared by CloseProject. The
    /// command manager receives the undoable edits made here.
    /// </summary>
    private DataManager dataManager;
    private CommandManager commandManager;

    /// <summary>
    /// Hard-button layout for prontoType. It supplies the base image size, the zoom factor and the
    /// per-key tooltip text, and it is loaded by ChangeLayout.
    /// </summary>
    private HardButtonConfiguration keyconfig;
    /// <summary>
    /// Device type currently laid out. CloseProject resets it to Unknown, and ShowActivity treats
    /// Unknown as the cue to run ChangeLayout first.
    /// </summary>
    private ProntoType prontoType;

    /// <summary>
    /// The layout widget holds the hard-key widgets and the selection, and the activity widget
    /// holds the movable firm-key widgets. The two are built together and disposed together by
    /// DisposeHardKeyLayoutWidget.
    /// </summary>
    private HKLayoutWidget hkLayoutWidget;
    private HKActivityWidget hkActivityWidget;

    private ActivityPane activityPane;
    private MainForm mainForm;
    private System.Windows.Forms.ToolTip toolTip;

    /// <summary>
    /// Off-screen surface sized to the base image. OnPaint draws both widget layers into it and
    /// then copies it to the screen, and SetLocationAndAvailableArea recreates it whenever the size
    /// is recomputed.
    /// </summary>
    private Bitmap canvasBitmap;
    private Graphics canvasBitmapGraphics;

    private Pen outerSelectionPen;
    private Pen innerSelectionPen;

    private Cursor dragCursor = Cursors.Default;
    /// <summary>
    /// Drag started by this control from a firm-key widget. It is non-null from BeginDragOperation
    /// until the end of the drag in OnQueryContinueDrag, and OnGiveFeedback reads its cursor.
    /// </summary>
    private DragObject dragObject; 
    /// <summary>
    /// Area centred on the mouse-down point with the system drag size; a drag starts only once the
    /// pointer leaves it. Rectangle.Empty means no drag is armed.
    /// </summary>
    private Rectangle dragRect;

    /// <summary>
    /// True while an arrow key is nudging a firm key. It blocks mouse selection and drags, and
    /// OnKeyUp clears it after submitting the move.
    /// </summary>
    private bool beginItemMove;
    /// <summary>
    /// Set once a mouse drag has started, so that OnMouseMove does not start a second one.
    /// </summary>
    private bool itemDragged;
    /// <summary>
    /// True when the last drag-over was not an allowed spot or the pointer left the control. A
    /// firm-key drag that ends with this set has its widget put back.
    /// </summary>
    private bool possibleInvalidDrop;

    /// <summary>
    /// Widget location minus the mouse-down point; adding it to a later mouse point gives the
    /// widget's new top-left. Example: a widget at (40,60) clicked at (50,70) gives (-10,-10), and
    /// a pointer at (80,90) then yields (70,80).
    /// </summary>
    private Point relativeOffset = new Point(0, 0);

    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Wires the shared context menu so that its items are rebuilt on each popup, and turns on
    /// double buffering. The widgets themselves are built later by ShowActivity or ChangeLayout.
    /// </summary>
    public ActivityFrame(ActivityPane parent, ContextMenu contextMenu)
    {
			InitializeComponent();
      activityPane = parent;

      outerSelectionPen = new Pen(Color.Blue);
      innerSelectionPen = new Pen(Color.White);

      toolTip = new ToolTip();
      toolTip.ShowAlways = true;

      ContextMenu = contextMenu;
      // Dispose detaches this handler again and disposes the menu.
      contextMenu.Popup += new EventHandler(ContextMenu_Popup);

      //--- This will allows our control to paintomize painting events and reduce screen flicker.
      SetStyle(ControlStyles.AllPaintingInWmPaint |                 
               ControlStyles.OptimizedDoubleBuffer, true);
      UpdateStyles();
    }

    public Activity Activity
    {
      get { return currentActivity; }
    }

    /// <summary>
    /// Requires the widgets to exist, which needs ShowActivity or ChangeLayout to have built them;
    /// before that the field is null.
    /// </summary>
    public HardKey SelectedHardKey
    {
      get { return hkLayoutWidget.SelectedHardKey; }
    }

    public FirmKey SelectedFirmKey
    {
      get { return hkActivityWidget.SelectedFirmKey; }
    }

    public HKLayoutWidget HKLayoutWidget
    {
      get { return hkLayoutWidget; }
    }

    public HKActivityWidget HKActivityWidget
    {
      get { return hkActivityWidget; }
    }

    public HardButtonConfiguration HardButtonConfiguration
    {
      get { return keyconfig; }
    }

    /// <summary>
    /// Read from the hard-button configuration, so it has a value only after ChangeLayout has
    /// loaded one.
    /// </summary>
    public float ZoomFactor
    {
      get { return keyconfig.ZoomFactor; }
    }

    public Pen OuterSelectionPen
    {
      get { return outerSelectionPen; }
    }

    public Pen InnerSelectionPen
    {
      get { return innerSelectionPen; }
    }

    /// <summary>
    /// Marshals to the UI thread when needed, then rebuilds both widgets for the given activity.
    /// With retainSelection, the id of the selected hard key is selected again in the new layout,
    /// so a key with the same id stays selected when switching activities.
    /// </summary>
    public void ShowActivity(Activity activity, bool retainSelection)
    {
      if (InvokeRequired)
      {
        object[] param = { activity, retainSelection };
        Invoke(new ShowActivityDelegate(ShowActivity), param);
        return;
      }

      // The pane is cast to Form to read its MDI parent. mainForm is null when that parent is not
      // a MainForm.
      mainForm = ((Form) activityPane).MdiParent as MainForm;

      if (prontoType == ProntoType.Unknown)
      {
        currentActivity = activity;

        // ChangeLayout builds the widgets for currentActivity, which is why the activity is stored
        // just before this call.
        ChangeLayout(SolutionManager.Instance.ActiveProject.ProntoType); // invoke change layout sets everything up
        return;
      }

      dataManager = SolutionManager.Instance.ActiveProject.DataManager;
      commandManager = SolutionManager.Instance.ActiveProject.CommandManager;

      // The selection has to be read before the old widgets are disposed, because SelectedHardKey
      // reads it from the layout widget.
      HardKey hk = null;
      if (retainSelection && currentActivity != null)
      {
        hk = SelectedHardKey;
      }

      DisposeHardKeyLayoutWidget();
      // Sizing comes before widget construction, so the canvas and the widgets match the current
      // base image.
      SetLocationAndAvailableArea();

      hkLayoutWidget = new HKLayoutWidget(this, activity);
      // The device scale goes only to the firm-key widget; OnPaint draws the hard-key layer at
      // scale 1.
      hkActivityWidget = new HKActivityWidget(this, activity, GetScale());

      currentActivity = activity;

      if (hk != null)
      {
        hkLayoutWidget.SelectWidget(hk.KeyId);
      }

      // Update paints only regions that are already invalid; it does not invalidate the control
      // itself.
      Update();

      RaiseSelectionChangedEvent();
    }

    /// <summary>
    /// Does nothing when the type is unchanged. Otherwise it loads the hard-button configuration
    /// for the new type and syncs the pane's view-mode combo. If an activity is shown, it also
    /// rebuilds the widgets at the new size and repaints. The selection is cleared and announced
    /// only when this pane is the active document.
    /// </summary>
    public void ChangeLayout(ProntoType newType)
    {
      if (prontoType == newType)
      {
        return;
      }

      prontoType = newType;
      keyconfig = SystemProjectManager.Instance.GetHardButtonInfo(prontoType);
      activityPane.SetViewModeComboItem(newType);

      if (currentActivity != null)
      {
        dataManager = SolutionManager.Instance.ActiveProject.DataManager;
        commandManager = SolutionManager.Instance.ActiveProject.CommandManager;

        DisposeHardKeyLayoutWidget();
        SetLocationAndAvailableArea();

        hkLayoutWidget = new HKLayoutWidget(this, currentActivity);
        hkActivityWidget = new HKActivityWidget(this, currentActivity, GetScale());
        Refresh();

        // update property frame
        if (activityPane.ViewManager.ActiveDocument == activityPane)
        {
          SelectWidget(null);
          RaiseSelectionChangedEvent();
        }
      }
    }

    /// <summary>
    /// Resetting the type to Unknown sends the next ShowActivity through ChangeLayout again. With
    /// the widgets disposed, the repaint draws no keys.
    /// </summary>
    public void CloseProject()
    {
      prontoType = ProntoType.Unknown;
      DisposeHardKeyLayoutWidget();
      dataManager = null;
      commandManager = null;
      currentActivity = null;

      Refresh();
    }

    /// <summary>
    /// Submits an insert command. The matching widget is added and selected only if the command
    /// manager accepts it; a refused command is disposed and the view is left as it was.
    /// </summary>
    public void AddFirmKey(KeyId id)
    {
      FirmKeyInsertCommand command = new FirmKeyInsertCommand(id, currentActivity);
      if (!commandManager.SubmitCommand(this, command))
      {
        command.Dispose(); command = null;
      }
      else
      {
        hkActivityWidget.AddFirmKeyWidget(id, GetScale());
        hkLayoutWidget.SelectWidget(id);
        RaiseSelectionChangedEvent();
      }
    }

    /// <summary>
    /// Returns false when there is no activity, when the activity's firm keys are not configurable,
    /// or when no firm key is selected. Otherwise the selected key decides.
    /// </summary>
    public bool IsDeleteAllowed()
    {
      if (currentActivity == null)
	    {
		    return false;
	    }

      if (!currentActivity.AreFirmKeysConfigurable)
      {
	      return false;
      }

      FirmKey key = SelectedFirmKey;
	    if (key == null)
	    {
		    return false;
	    }

	    return key.IsDeleteAllowed();
    }

    /// <summary>
    /// Removes the widget only and submits no command, unlike the overload without parameters.
    /// </summary>
    public void DeleteFirmKey(HKWidget widget)
    {
      hkActivityWidget.DeleteWidget(widget);
    }

    /// <summary>
    /// Submits a delete command for the selected firm-key widget's key, and removes the widget only
    /// after the command is accepted. Nothing happens when no widget is selected.
    /// </summary>
    public void DeleteFirmKey()
    {
      if (hkActivityWidget.SelectedWidget == null)
      {
        return;
      }

      FirmKey key = hkActivityWidget.SelectedWidget.Element as FirmKey;
      FirmKeyDeleteCommand command = new FirmKeyDeleteCommand(key, currentActivity);
      if (!commandManager.SubmitCommand(this, command))
      {
        command.Dispose(); command = null;
      }
      else
      {
        hkActivityWidget.DeleteFirmKeyWidget(key);
        RaiseSelectionChangedEvent();
      }
    }

    public void SelectFirmKey(KeyId id)
    {
      hkLayoutWidget.SelectWidget(id);
      RaiseSelectionChangedEvent();
    }

    /// <summary>
    /// Maps an element to a layout selection. Hard and rotary keys are selected directly, a firm
    /// key is selected by its key id, and null or any other type clears the selection. Returns
    /// silently before any layout exists, and marshals to the UI thread first when needed.
    /// </summary>
    public void SelectWidget(Element element)
    {
      if (InvokeRequired)
      {
        object[] param = { element };
        Invoke(new SelectWidgetDelegate(SelectWidget), param);
        return;
      }

      if (hkLayoutWidget == null)
      {
        return;
      }
      
      HardKey hk = null;
      FirmKey key = null;

      if (element != null)
      {
        switch (element.ElementType)
        {
          case ElementType.HardKey:
          case ElementType.RotaryKey:
            hk = element as HardKey;
            break;

          case ElementType.FirmKey:
            key = element as FirmKey;
            break;
        }
      }

      if (hk != null)
      {
        hkLayoutWidget.SelectWidget(hk);
      }
      else if (key != null)
      {
        hkLayoutWidget.SelectWidget(key.KeyId);
      }
      else
      {
        hkLayoutWidget.SelectWidget(null);
      }

      Update();

      RaiseSelectionChangedEvent();
    }

    /// <summary>
    /// Bound to Tab. The layout widget picks the widget after the current one, and its element then
    /// goes through SelectWidget so that the pane is notified.
    /// </summary>
    public void SelectNextWidget()
    {
      HKWidget currentWidget = hkLayoutWidget.SelectedWidget;
      currentWidget = hkLayoutWidget.GetNextWidget(currentWidget);
      SelectWidget(currentWidget.Element);
    }

    /// <summary>
    /// Bound to Shift+Tab; mirrors SelectNextWidget in the other direction.
    /// </summary>
    public void SelectPreviousWidget()
    {
      HKWidget currentWidget = hkLayoutWidget.SelectedWidget;
      currentWidget = hkLayoutWidget.GetPreviousWidget(currentWidget);
      SelectWidget(currentWidget.Element);
    }

    /// <summary>
    /// Notifies the pane only when it is the dock panel's active document. Whether this control
    /// held focus is captured first, and focus is restored after the notification only in that
    /// case.
    /// </summary>
    public void RaiseSelectionChangedEvent()
    {
      // remember if we have focus or not
      bool hasFocus = false;
      if (ContainsFocus)
      {
        hasFocus = true;
      }

      if (activityPane.DockPanel.ActiveDocument == activityPane)
      {
        activityPane.ActivityFrameSelectionChanged(hkLayoutWidget.SelectedWidget);

        if (hasFocus)
        {
          Focus();
          Select();
        }

        SetStatusBarFields();
      }
    }

    /// <summary>
    /// Acts only for the pane that the view manager holds as its activity pane. With no selected
    /// hard key it clears the label, size and location. Otherwise the label comes from the
    /// configuration entry with the same key id, and location and size are shown only when a
    /// firm-key widget is selected.
    /// </summary>
    public void SetStatusBarFields()
    {
      if (activityPane.ViewManager.ActivityPane != activityPane)
      {
        return;
      }

      HardKey hk = SelectedHardKey;
      if (hk == null)
      {
        activityPane.ViewManager.SetStatusLabel("");
        activityPane.ViewManager.ResetStatusDimension();
        activityPane.ViewManager.ResetStatusLocation();
        return;
      }

      // If no entry matches, the label keeps its previous text.
      for (int count = 0; count < keyconfig.Keys.Count; count++)
      {
        if (keyconfig.Keys[count].Id == hk.KeyId)
        {
          activityPane.ViewManager.SetStatusLabel(keyconfig.Keys[count].ToolTipText);
          break;
        }
      }
 
      HKFirmKeyWidget widget = hkActivityWidget.SelectedWidget as HKFirmKeyWidget;
      if (widget == null)
      {
        activityPane.ViewManager.ResetStatusLocation();
        activityPane.ViewManager.ResetStatusDimension();
        return;
      }

      activityPane.ViewManager.SetStatusLocation(widget.Position);
      activityPane.ViewManager.SetStatusDimension(widget.Dimension);
    }

    /// <summary>
    /// Does nothing unless an activity is shown and a firm key is selected; in that case the text
    /// is forwarded to the activity widget.
    /// </summary>
    public void SetTempLabelOnWidget(string text)
    {
      if (currentActivity == null)
      {
        return;
      }

      if (SelectedFirmKey != null)
      {
        hkActivityWidget.SetTempLabel(text);
      }
    }

    /// <summary>
    /// Sizes the control to the base image and centres it in the parent, clamping each coordinate
    /// to 0 when the parent is smaller. Example: a parent of 800x600 and an image of 300x700 give
    /// X=(800-300)/2=250 and Y=(600-700)/2=-50, which is clamped to 0. Returns early while no
    /// configuration is loaded.
    /// </summary>
    public void SetLocationAndAvailableArea()
    {
      if (keyconfig == null)
      {
        return;
      }

      Size size = keyconfig.BaseImage.Size;
      Size parentSize = Parent.Size;

      Point point = new Point();
      point.X = (parentSize.Width - size.Width)/2;
      point.Y = (parentSize.Height - size.Height)/2;

      if (point.X < 0)
      {
        point.X = 0;
      }

      if (point.Y < 0)
      {
        point.Y = 0;
      }

      Size = size;
      Location = point;

      // The old Graphics and bitmap are released before the canvas is recreated at the new size.
      if (canvasBitmapGraphics != null)
      {
        canvasBitmapGraphics.Dispose();
      }
      if (canvasBitmap != null)
      {
        canvasBitmap.Dispose();
      }
      canvasBitmap = new Bitmap(size.Width, size.Height);
      canvasBitmapGraphics = Graphics.FromImage(canvasBitmap);
      Scaling.SetGraphicsRenderingQuality(canvasBitmapGraphics);
    }

    /// <summary>
    /// Disposes both widget objects and nulls the fields. The null checks allow repeated calls, and
    /// ShowActivity, ChangeLayout, CloseProject and Dispose all call it.
    /// </summary>
    private void DisposeHardKeyLayoutWidget()
    {
      if (hkLayoutWidget != null)
      {
        hkLayoutWidget.Dispose();
        hkLayoutWidget = null;
      }
      if (hkActivityWidget != null)
      {
        hkActivityWidget.Dispose();
        hkActivityWidget = null;
      }
    }
  
    /// <summary>
    /// Hit-tests the hard-key layer first and then the firm-key layer, so a hard-key widget wins
    /// where the two overlap.
    /// </summary>
    private HKWidget GetWidgetAt(Point pt)
    {
      HKWidget widget = hkLayoutWidget.GetWidgetAtPoint(pt);
      if (widget == null)
      {
        widget = hkActivityWidget.GetWidgetAtPoint(pt);
      }
      return widget;
    }

    /// <summary>
    /// Uses the same hit order as GetWidgetAt. A click on empty space clears the selection.
    /// </summary>
    private void SelectWidgetAtPoint(Point pt)
    {
      HKWidget widget = hkLayoutWidget.GetWidgetAtPoint(pt);
      if (widget == null)
      {
        widget = hkActivityWidget.GetWidgetAtPoint(pt);
      }

      if (widget == null)
      {
        SelectWidget(null);
      }
      else
      {
        SelectWidget(widget.Element);
      }
    }

    /// <summary>
    /// Checks the firm-key layer first, the reverse of GetWidgetAt, and returns the element's
    /// IsConfigurable flag. Returns false when no widget is under the point.
    /// </summary>
    private bool IsWidgetAtPointConfigurable(Point pt)
    {
      HKWidget widget = hkActivityWidget.GetWidgetAtPoint(pt);
      if (widget != null)
      {
        return (widget.Element as FirmKey).IsConfigurable;
      }

      widget = hkLayoutWidget.GetWidgetAtPoint(pt);
      return (widget != null && (widget.Element as HardKey).IsConfigurable);
    }

    /// <summary>
    /// Resolves the hard key whose actions a drop changes. For a hard-key widget that is its own
    /// key; for a firm-key widget it is the activity's hard key with the same id. Returns null for
    /// other widget types.
    /// </summary>
    private HardKey GetHardKeyFromWidget(HKWidget widget)
    {
      if (widget.Type == WidgetType.HardButtonWidget)
      {
        return widget.Element as HardKey;
      }
      else if (widget.Type == WidgetType.FirmkeyWidget)
      {
        FirmKey key = widget.Element as FirmKey;
        return currentActivity.GetHardKeyFromID(key.KeyId);
      }
      return null;
    }

    private ActionList GetActionList(Element element)
    {
      switch (element.ElementType)
      {
        case ElementType.HardKey:
          return (element as HardKey).ActionList;

        case ElementType.FirmKey:
          return (element as FirmKey).ActionList;
      }
      return null;
    }

    /// <summary>
    /// Wraps the selected firm-key widget's element in a DragObject, which reads the modifier keys
    /// to choose the operation. Only the three firm-key operations start a real drag. DoDragDrop
    /// blocks until the drag ends, so possibleInvalidDrop is reset after the drop handlers have
    /// run.
    /// </summary>
    private void BeginDragOperation()
    {
      HKWidget widget = hkActivityWidget.SelectedWidget;
      if (widget == null)
      {
        return;
      }

      IDragObject drgElement = widget.Element;

      dragObject = new DragObject(drgElement);
      dragObject.SetKeyState();

      switch (dragObject.DragOperation)
      {
        case DragOperation.FirmKeyMove:
        case DragOperation.FirmKeyActionReplace:
        case DragOperation.FirmKeyAppearanceReplace:
          DoDragDrop(dragObject, DragDropEffects.All);
          break;
        default:
          itemDragged = false;
          break;
      }

      possibleInvalidDrop = false;
    }

    /// <summary>
    /// The argument is a target top-left taken from CalculateDragOffset or from the arrow keys, and
    /// a point of (0,0) is ignored. The widget is moved only temporarily: SubmitItemMoveCommand
    /// commits the move, and ResetItemDragMoveOperation takes it back.
    /// </summary>
    private void MoveSelectedWidget(Point offset)
    {
      if (offset.X == 0 && offset.Y == 0)
      {
        return;
      }

      hkActivityWidget.TemporarilyMoveTo(offset);
      SetStatusBarFields();
    }

    /// <summary>
    /// Adds relativeOffset to a pointer position to get the widget's top-left, which keeps the grab
    /// point under the cursor.
    /// </summary>
    private Point CalculateDragOffset(Point curPoint)
    {
      Point offset = new Point(0, 0);
      offset.X = curPoint.X + relativeOffset.X;
      offset.Y = curPoint.Y + relativeOffset.Y;
      return offset;
    }

    /// <summary>
    /// Clears the selected widget's temporary offset. It is used when a firm-key drag is cancelled
    /// or ends on an invalid spot.
    /// </summary>
    private void ResetItemDragMoveOperation()
    {
      HKWidget widget = hkActivityWidget.SelectedWidget;
      if (widget != null)
      {
        widget.ResetTemporaryOffset();
      }
    }

    /// <summary>
    /// Commits the widget's current position as an undoable command. Nothing is submitted when no
    /// firm-key widget is selected or when the position equals the item's stored one, for example a
    /// drag released where it started.
    /// </summary>
    private void SubmitItemMoveCommand()
    {
      HKFirmKeyWidget wgt = hkActivityWidget.SelectedWidget as HKFirmKeyWidget;
      if (wgt == null)
      {
        return;
      }
      Point pt = wgt.Position;
      if (pt == wgt.Item.Position)
      {
        return;
      }

      FirmKeyPositionCommand command = new FirmKeyPositionCommand(wgt.FirmKey, pt);
      if (command != null)
      {
        if (!commandManager.SubmitCommand(this, command))
        {
          command.Dispose(); command = null;
        }
        else
        {
          SetStatusBarFields();
        }
      }
    }

    //------------------------------------------------------------------------
    //--- Events
    //------------------------------------------------------------------------

    protected override void OnPaint(PaintEventArgs e)
    {
      // Does nothing without an active project. Otherwise it draws both layers into the canvas,
      // hard keys at scale 1 and firm keys at the device scale, copies the canvas to the screen,
      // and then draws the firm-key selection state straight onto the screen graphics.
      if (SolutionManager.Instance.ActiveProject == null)
      {
        return;
      }

      float scale = GetScale();
      if (canvasBitmapGraphics != null)
      {
        canvasBitmapGraphics.Clear(Color.FromArgb(255, 230, 235, 240));
      }

      if (hkLayoutWidget != null)
      {
        hkLayoutWidget.Draw(canvasBitmapGraphics, 1.0f);
      }

      if (hkActivityWidget != null)
      {
        hkActivityWidget.Draw(canvasBitmapGraphics, scale);
      }

      if (canvasBitmap != null)
      {
        e.Graphics.DrawImage(canvasBitmap, 0, 0, Size.Width, Size.Height);
      }

      if (hkActivityWidget != null)
      {
        hkActivityWidget.DrawSelectionState(e.Graphics, 1.0f);
      }

      base.OnPaint(e);
    }

    /// <summary>
    /// Ratio, computed by Scaling.GetScale, between the device dimensions for the project's type
    /// and those for its system activity's type. Requires an active project with a system activity,
    /// as the asserts state.
    /// </summary>
    private float GetScale()
    {
      Project activeProject = SolutionManager.Instance.ActiveProject;
      Log.Assert(activeProject != null);
      Log.Assert(activeProject.GetSystemActivity() != null);

      Project project = SolutionManager.Instance.ActiveProject;
      Activity activity = project.GetSystemActivity();

      Size editSize = DeviceSpecManager.GetDeviceSpecs(project.ProntoType).Dimension;
      Size systemSize = DeviceSpecManager.GetDeviceSpecs(activity.ProntoType).Dimension;

      return Scaling.GetScale(editSize, systemSize);
    }

    /// <summary>
    /// Makes this pane current first, then ignores the click while an arrow-key nudge is active. A
    /// right click selects whatever is under the pointer, so the context menu applies to it. A left
    /// click on a hard key only selects it, a left click on empty space clears the selection, and a
    /// left click on a firm key also arms a drag by storing dragRect and relativeOffset.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);

      activityPane.ViewManager.SetCurProjViewPane(ViewManager.ProjectViewPane.ActivityPane);
      activityPane.Activate();

      if (hkActivityWidget == null || beginItemMove)
      {
        return;
      }

      if (e.Button == MouseButtons.Right)
      {
         SelectWidgetAtPoint(e.Location);
      }
      else if (e.Button == MouseButtons.Left)
      {
        HKWidget wgt = hkLayoutWidget.GetWidgetAtPoint(e.Location);

        if (wgt != null)
        {
          SelectWidgetAtPoint(e.Location);
          return;
        }

        wgt = hkActivityWidget.GetWidgetAtPoint(e.Location);

        if (wgt == null)
        {
          SelectWidget(null);
          return;
        }

        SelectWidget(wgt.Element);

        Size dragSize = SystemInformation.DragSize;
        // Example: with a 4x4 drag size and a click at (100,50), dragRect spans from (98,48) to
        // (102,52).
        Point pt = new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2));
        dragRect = new Rectangle(pt, dragSize);

        relativeOffset.X = wgt.Location.X - e.X;
        relativeOffset.Y = wgt.Location.Y - e.Y;
      }
    }

    /// <summary>
    /// Disarms a pending drag, so that pointer movement after the button is released cannot start
    /// one.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      dragRect = Rectangle.Empty;
    }

    /// <summary>
    /// With the left button held, a drag starts once the pointer leaves dragRect while a firm key
    /// is selected and no drag or nudge is running. With no left button, only the hard-key tooltip
    /// is maintained.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      if (e.Button == MouseButtons.Left)
      {
        if (dragRect != Rectangle.Empty &&
          !dragRect.Contains(e.X, e.Y) &&
          SelectedFirmKey != null &&
          !itemDragged && !beginItemMove)
        {
          itemDragged = true;

          // ModifierKeys is compared against exact values, so Alt and Shift held together still
          // move the widget to follow the pointer.
          if (ModifierKeys != Keys.Alt && ModifierKeys != Keys.Shift)
          {
            MoveSelectedWidget(CalculateDragOffset(e.Location));
          }
          BeginDragOperation();
        }
      }
      else
      {
        // Show a tooltip when hovering over a button widget
        if (hkLayoutWidget != null)
        {
          HKWidget wgt = hkLayoutWidget.GetWidgetAtPoint(e.Location);
          if (wgt != null)
          {
            string toolTipText = (wgt as HKButtonWidget).HardButtonInfo.ToolTipText;

            if (toolTip.GetToolTip(this) != toolTipText)
            {
              toolTip.SetToolTip(this, toolTipText);
            }
          }
          else
          {
            // Away from any hard key, the tooltip is removed and hidden.
            toolTip.RemoveAll();
            toolTip.Hide(this);
          }
        }
      }
    }

    /// <summary>
    /// Rebuilds the shared menu each time it opens. The menu is left empty when there is no
    /// activity, when the activity type is not listed below, or when the pointer is outside the
    /// firm-key area. Otherwise the pane builds a firm-key menu if a firm key is selected and an
    /// activity menu if not.
    /// </summary>
    private void ContextMenu_Popup(object sender, EventArgs e)
    {
      if (currentActivity == null)
      {
        ContextMenu.MenuItems.Clear();
        return;
      }

      switch (currentActivity.Type)
      {
        case ActivityType.Normal:
        case ActivityType.System:
        case ActivityType.Home:
          // Bounds are in client coordinates, so they are converted to screen coordinates before
          // being compared with Control.MousePosition.
          if (!this.RectangleToScreen(hkActivityWidget.Bounds).Contains(Control.MousePosition))
          {
            ContextMenu.MenuItems.Clear();
            return;
          }

          if (SelectedFirmKey == null)
          {
            activityPane.ConstructActivityContextMenu();
          }
          else
          {
	          activityPane.ConstructFirmKeyContextMenu();
	        }
          break;

        default:
          ContextMenu.MenuItems.Clear();
          break;
      }
    }

    //--- Drag and Drop

    protected override void OnDragEnter(DragEventArgs drgevent)
    {
      // A drag entering the control starts out as a valid drop; OnDragOver sets the flag again for
      // firm-key moves.
      possibleInvalidDrop = false;

      base.OnDragEnter (drgevent);
    }

    protected override void OnDragOver(DragEventArgs drgevent)
    {
      base.OnDragOver (drgevent);
      // Starts from no effect and allows the permitted effect only when the target suits the
      // operation. Backgrounds need the activity to be an activity-type element, while jumps,
      // functions, delays and actions need a configurable key under the pointer.
      drgevent.Effect = DragDropEffects.None;

      DragObject dragObject = drgevent.Data.GetData(typeof(DragObject)) as DragObject;
      if (dragObject == null)
      {
        return;
      }

      // Drag coordinates arrive in screen space and are converted to client space for hit-testing.
      Point pt = PointToClient(new Point(drgevent.X, drgevent.Y));

      switch (dragObject.DragOperation)
      {
        case DragOperation.GalleryActivityBackground:
        case DragOperation.GalleryActivityBackgroundReplace:
          switch (currentActivity.ElementType)
          {
            case ElementType.Activity:
            case ElementType.HomeActivity:
            case ElementType.SystemActivity:
              drgevent.Effect = drgevent.AllowedEffect;
              break;
          }
          break;

        case DragOperation.ActivityMove:
        case DragOperation.ActivityCopy:
        case DragOperation.PageMove:
        case DragOperation.PageCopy:
          if (IsWidgetAtPointConfigurable(pt))
          {
            // The cursor is stored on the drag object, where OnGiveFeedback reads it.
            dragObject.DragCursor = MainForm.JumpsCursor;
            drgevent.Effect = drgevent.AllowedEffect;
          }
          break;

        case DragOperation.ActivityJump:
        case DragOperation.ActivityReplace:
        case DragOperation.PageJump:
        case DragOperation.PageReplace:
          if (IsWidgetAtPointConfigurable(pt))
          {
            drgevent.Effect = drgevent.AllowedEffect;
          }
          break;

        case DragOperation.FunctionInsert:
        case DragOperation.FunctionReplace:
        case DragOperation.DelayInsert:
        case DragOperation.DelayReplace:
          if (IsWidgetAtPointConfigurable(pt))
          {
            drgevent.Effect = drgevent.AllowedEffect;
          }
          break;

        case DragOperation.ActionsMove:         
        case DragOperation.ActionsCopy:
          if (IsWidgetAtPointConfigurable(pt))
          {
            dragObject.DragCursor = MainForm.ActionsCursor;
            drgevent.Effect = drgevent.AllowedEffect;
          }
          break;

        case DragOperation.FirmKeyMove:
          // For a firm-key move, the widget follows the pointer on each drag-over. The drop counts
          // as invalid unless the last position was inside the activity widget and IsMoveAllowed
          // accepted it.
          HKWidget wgt = hkActivityWidget.SelectedWidget;
          if (wgt == null)
          {
            return;
          }

          possibleInvalidDrop = true;

          if (hkActivityWidget.Contains(pt))
          {
            Point checkPoint = CalculateDragOffset(pt);

            if (hkActivityWidget.IsMoveAllowed(checkPoint, hkActivityWidget.Bounds))
            {
              drgevent.Effect = drgevent.AllowedEffect;
              MoveSelectedWidget(checkPoint);
              possibleInvalidDrop = false;
            }
          }
          break;

        case DragOperation.FirmKeyActionReplace:
          if (IsWidgetAtPointConfigurable(pt))
          {
            drgevent.Effect = drgevent.AllowedEffect;
          }
          break;

        case DragOperation.GalleryButtonImageReplace:
        case DragOperation.GalleryPanelImageReplace:
        case DragOperation.FirmKeyAppearanceReplace:
          if (IsWidgetAtPointConfigurable(pt))
          {
            // GetWidgetAt prefers the hard-key layer, so where a hard key overlaps the firm key
            // the drop is refused.
            HKWidget widget = GetWidgetAt(pt);
            if (widget.Type == WidgetType.FirmkeyWidget)
            {
              drgevent.Effect = drgevent.AllowedEffect;
            }
          }
          break;
      }
    }

    protected override void OnDragDrop(DragEventArgs e)
    {
      // Dispatches the drop by operation to a handler that builds and submits the matching
      // command. A firm-key move commits its position here and also resets all mouse-drag state.
      DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;
      if (dragObject == null)
      {
        return;
      }

      Point pt = PointToClient(new Point(e.X, e.Y));

      switch (dragObject.DragOperation)
      {
        // Backgrounds
        case DragOperation.GalleryActivityBackground:
        case DragOperation.GalleryActivityBackgroundReplace:
          OnActivityBackgroundDrop(dragObject);
          break;

        // Pages
        case DragOperation.PageMove:
        case DragOperation.PageCopy: 
        case DragOperation.PageJump:
        case DragOperation.PageReplace:
          OnPageDrop(dragObject, pt);
          break;

        // Activities
        case DragOperation.ActivityMove: 
        case DragOperation.ActivityCopy: 
        case DragOperation.ActivityJump:
        case DragOperation.ActivityReplace:
          OnActivityDrop(dragObject, pt);
          break;

        // Functions
        case DragOperation.FunctionInsert: 
        case DragOperation.FunctionReplace:
          OnFunctionDrop(dragObject, pt);
          break;

        // Devicedelays
        case DragOperation.DelayInsert: 
        case DragOperation.DelayReplace:
          OnDelayDrop(dragObject, pt);
          break;

        // Move the firmkey item
        case DragOperation.FirmKeyMove:
          SubmitItemMoveCommand();
          itemDragged = false;
          relativeOffset = new Point(0, 0);
          dragRect = Rectangle.Empty;
          possibleInvalidDrop = false;
          break;

        // Actions
        case DragOperation.ActionsMove:
        case DragOperation.ActionsCopy:
        case DragOperation.FirmKeyActionReplace:
          OnActionsDrop(dragObject, pt);
          break;

        case DragOperation.FirmKeyAppearanceReplace:
          OnAppearanceDrop(dragObject, pt);
          break;

        // Images
        case DragOperation.GalleryButtonImageReplace: 
        case DragOperation.GalleryPanelImageReplace: 
          OnGalleryImagesDrop(dragObject, pt);
          break;
      }
      base.OnDragDrop (e);
    }

    protected override void OnDragLeave(EventArgs e)
    {
      // Leaving the control marks the drop as invalid, so a firm-key drag released outside it has
      // its widget put back in OnQueryContinueDrag.
      possibleInvalidDrop = true;
      base.OnDragLeave (e);
    }

    protected override void OnQueryContinueDrag (QueryContinueDragEventArgs qcdevent)
    {
      // Runs on the drag source during a drag it started. On drop or cancel the mouse-drag state
      // is cleared. On any action other than continue, a firm-key drag that was cancelled or
      // dropped on an invalid spot has its temporary move reset, and the drag object is released.
      if (qcdevent.Action == DragAction.Cancel ||
        qcdevent.Action == DragAction.Drop)
      {
        itemDragged = false;
        relativeOffset = new Point(0, 0);
        dragRect = Rectangle.Empty;
      }

      if (qcdevent.Action != DragAction.Continue && dragObject != null)
      {
        switch (dragObject.DragOperation)
        {
          case DragOperation.FirmKeyMove:
          case DragOperation.FirmKeyActionReplace:
          case DragOperation.FirmKeyAppearanceReplace:
            if (qcdevent.Action == DragAction.Cancel ||
              (qcdevent.Action == DragAction.Drop && possibleInvalidDrop))
            {
              ResetItemDragMoveOperation();
            }
            break;
        }
        dragObject.SetKeyState();
        dragCursor = dragObject.DragCursor;
        dragObject = null;
      }

      // The status bar is refreshed on every call, so the position shown follows the widget while
      // it is being dragged.
      SetStatusBarFields ();
      base.OnQueryContinueDrag (qcdevent);
    }

    protected override void OnGiveFeedback (GiveFeedbackEventArgs gfbevent)
    {
      // Applies only to drags started here. It shows the drag object's cursor when a drop is
      // allowed and the no-drop cursor otherwise, in place of the default cursors.
      if (dragObject != null)
      {
        gfbevent.UseDefaultCursors = false;
        if (gfbevent.Effect != DragDropEffects.None)
        {
          Cursor.Current = dragObject.DragCursor;
        }
        else
        {
          Cursor.Current = MainForm.NoDropCursor;
        }
      }

      base.OnGiveFeedback(gfbevent);
    }

    //--- Firm keys and background etc

    private void OnActivityBackgroundDrop(DragObject dragObject)
    {
      // Creates an image element from the gallery background's file and submits a background
      // command that keeps the activity's current stretch setting. Any missing piece ends the drop
      // silently.
      if (currentActivity == null)
      {
        return;
      }

      GalleryBackground background = dragObject.DragElement as GalleryBackground;
      if (background == null)
      {
        return;
      }

      ImageElement elm = dataManager.CreateImageElement(background.ImageFile);
      if (elm == null)
      {
        return;
      }

      ActivityBackgroundCommand command = new ActivityBackgroundCommand(currentActivity, elm, currentActivity.StretchBackground);
      if (!commandManager.SubmitCommand(this, command))
      {
        command.Dispose(); command = null;
      }
    }

    private void OnFunctionDrop(DragObject dragObject, Point pt)
    {
      // Builds a function action for the device that owns the function. It then either adds the
      // action to the target key's actions or replaces all of them with it, depending on the
      // operation. A drop on a firm key changes the hard key with the same id.
      Function func = dragObject.DragElement as Function;
      if (func == null)
      {
        return;
      }

      HKWidget widget = GetWidgetAt(pt);
      if (widget == null)
      {
        return;
      }

      HardKey hardKey = GetHardKeyFromWidget(widget);
      if (hardKey == null)
      {
        return;
      }

      // On refusal, the new action is disposed along with the command.
      FunctionAction funcAction = dataManager.CreateFunctionAction();
      funcAction.Device = func.Parent as Device;
      funcAction.Function = func;

      switch (dragObject.DragOperation)
      {
        case DragOperation.FunctionInsert:
          HardKeyActionInsertCommand insertCommand = new HardKeyActionInsertCommand(hardKey, funcAction, null);
          if (!commandManager.SubmitCommand(this, insertCommand))
          {
            funcAction.Dispose();
            insertCommand.Dispose(); insertCommand = null;
            return;
          }
          break;

        case DragOperation.FunctionReplace:
          Collection<Action> col = new Collection<Action>();
          col.Add(funcAction);

          HardKeyActionReplaceCommand replaceCommand = new HardKeyActionReplaceCommand(hardKey, col);

          if (!commandManager.SubmitCommand(this, replaceCommand))
          {
            funcAction.Dispose();
            replaceCommand.Dispose(); replaceCommand = null;
            return;
          }
          break;
      }
      // The changed key is then selected, which notifies the pane through SelectWidget.
      SelectWidget(hardKey);
    }

    private void OnDelayDrop(DragObject dragObject, Point pt)
    {
      // Follows the same flow as OnFunctionDrop, using a delay action that carries the dragged
      // delay value.
      DeviceDelay devDelay = dragObject.DragElement as DeviceDelay;
      if (devDelay == null)
      {
        return;
      }

      HKWidget widget = GetWidgetAt(pt);
      if (widget == null)
      {
        return;
      }

      HardKey hardKey = GetHardKeyFromWidget(widget);
      if (hardKey == null)
      {
        return;
      }

      DelayAction delayAction = dataManager.CreateDelayAction();
      delayAction.Delay = devDelay.Delay;

      switch (dragObject.DragOperation)
      {
        case DragOperation.DelayInsert:
          HardKeyActionInsertCommand insertCommand = new HardKeyActionInsertCommand(hardKey, delayAction, null);
          if (!commandManager.SubmitCommand(this, insertCommand))
          {
            delayAction.Dispose();
            insertCommand.Dispose(); insertCommand = null;
            return;
          }
          break;

        case DragOperation.DelayReplace:
          Collection<Action> col = new Collection<Action>();
          col.Add(delayAction);

          HardKeyActionReplaceCommand replaceCommand = new HardKeyActionReplaceCommand(hardKey, col);

          if (!commandManager.SubmitCommand(this, replaceCommand))
          {
            delayAction.Dispose();
            replaceCommand.Dispose(); replaceCommand = null;
            return;
          }
          break;
      }
      SelectWidget(hardKey);
    }


    private void OnPageDrop(DragObject dragObject, Point pt)
    {
      // Turns a dropped page into a page jump action. Move, copy and jump all add the action to
      // the key, and only replace swaps out the key's existing actions.
      Page page = dragObject.DragElement as Page;
      if (page == null)
      {
        return;
      }

      HKWidget widget = GetWidgetAt(pt);
      if (widget == null)
      {
        return;
      }

      HardKey hardKey = GetHardKeyFromWidget(widget);
      if (hardKey == null)
      {
        return;
      }

      JumpAction jumpAction = dataManager.CreateJumpAction();
      jumpAction.JumpType = JumpActionType.Page;
      jumpAction.Page = page;

      switch (dragObject.DragOperation)
      {
        case DragOperation.PageMove: 
        case DragOperation.PageCopy: 
        case DragOperation.PageJump:
          HardKeyActionInsertCommand insertCommand = new HardKeyActionInsertCommand(hardKey, jumpAction, null);
          if (!commandManager.SubmitCommand(this, insertCommand))
          {
            jumpAction.Dispose();
            insertCommand.Dispose(); insertCommand = null;
            return;
          }
          break;

        case DragOperation.PageReplace:
          Collection<Action> col = new Collection<Action>();
          col.Add(jumpAction);

          HardKeyActionReplaceCommand replaceCommand = new HardKeyActionReplaceCommand(hardKey, col);

          if (!commandManager.SubmitCommand(this, replaceCommand))
          {
            jumpAction.Dispose();
            replaceCommand.Dispose(); replaceCommand = null;
            return;
          }
          break;
      }
      SelectWidget(hardKey);
    }

    private void OnActivityDrop(DragObject dragObject, Point pt)
    {
      // Follows the same flow as OnPageDrop, except that the jump targets an activity.
      Activity activity = dragObject.DragElement as Activity;
      if (activity == null)
      {
        return;
      }

      HKWidget widget = GetWidgetAt(pt);
      if (widget == null)
      {
        return;
      }

      HardKey hardKey = GetHardKeyFromWidget(widget);
      if (hardKey == null)
      {
        return;
      }

      JumpAction jumpAction = dataManager.CreateJumpAction();
      jumpAction.JumpType = JumpActionType.Activity;
      jumpAction.Activity = activity;

      switch (dragObject.DragOperation)
      {
        case DragOperation.ActivityMove: 
        case DragOperation.ActivityCopy: 
        case DragOperation.ActivityJump:
          HardKeyActionInsertCommand insertCommand = new HardKeyActionInsertCommand(hardKey, jumpAction, null);
          if (!commandManager.SubmitCommand(this, insertCommand))
          {
            jumpAction.Dispose();
            insertCommand.Dispose(); insertCommand = null;
            return;
          }
          break;

        case DragOperation.ActivityReplace:
          Collection<Action> col = new Collection<Action>();
          col.Add(jumpAction);

          HardKeyActionReplaceCommand replaceCommand = new HardKeyActionReplaceCommand(hardKey, col);

          if (!commandManager.SubmitCommand(this, replaceCommand))
          {
            jumpAction.Dispose();
            replaceCommand.Dispose(); replaceCommand = null;
            return;
          }
          break;
      }
      SelectWidget(hardKey);
    }

    private void OnGalleryImagesDrop(DragObject dragObject, Point pt)
    {
      // Hit-tests only the firm-key layer. A gallery button sets both the normal and the hover
      // image, and it is refused if either image is present but invalid. A gallery panel sets only
      // the normal image, which must be present and valid.
      HKWidget widget = hkActivityWidget.GetWidgetAtPoint(pt);
      if (widget == null)
      {
        return;
      }

      FirmKey firmKey = widget.Element as FirmKey;
      if (firmKey == null)
      {
        return;
      }

      switch (dragObject.DragOperation)
      {
        case DragOperation.GalleryButtonImageReplace: 
          GalleryButton btn = dragObject.DragElement as GalleryButton;
          if (btn == null)
          {
            return;
          }

          if ((btn.NormalImage != null && !btn.NormalImage.Valid) ||
            (btn.HoverImage != null && !btn.HoverImage.Valid))
          {
            return;
          }

          // If either image element cannot be created, the drop ends without a command.
          ImageElement normImg = dataManager.CreateImageElement(btn.NormalImage);
          if (normImg == null)
          {
            return;
          }

          ImageElement hoverImg = dataManager.CreateImageElement(btn.HoverImage);
          if (hoverImg == null)
          {
            return;
          }

          FirmKeyImagesCommand imagesCommand = new FirmKeyImagesCommand(firmKey, normImg, hoverImg);
          if (!commandManager.SubmitCommand(this, imagesCommand))
          {
            imagesCommand.Dispose(); imagesCommand = null;
            return;
          }
          break;

        case DragOperation.GalleryPanelImageReplace: 
          GalleryPanel panel = dragObject.DragElement as GalleryPanel;
          if (panel == null || panel.NormalImage == null || !panel.NormalImage.Valid)
          {
            return;
          }

          ImageElement imageElm = dataManager.CreateImageElement(panel.NormalImage);
          if (imageElm == null)
          {
            return;
          }
          FirmKeyImageCommand keyCommand = new FirmKeyImageCommand(firmKey, imageElm);
          if (!commandManager.SubmitCommand(this, keyCommand))
          {
            keyCommand.Dispose(); keyCommand = null;
            return;
          }
          break;
      }
      SelectWidget(firmKey);
    }

    private void OnActionsDrop(DragObject dragObject, Point pt)
    {
      // Replaces the actions of the hard key under the drop point.
      HKWidget widget = GetWidgetAt(pt);
      if (widget == null)
      {
        return;
      }

      HardKey hardKey = GetHardKeyFromWidget(widget);
      if (hardKey == null)
      {
        return;
      }

      switch (dragObject.DragOperation)
      {
        case DragOperation.ActionsMove:         
        case DragOperation.ActionsCopy:
          ActionListControl.DraggedActions actionArr = dragObject.DragElement as ActionListControl.DraggedActions;
          // The dragged actions are copied through the data manager so that the target key
          // receives new objects. The copies are disposed if the command is refused.
          if (actionArr == null || actionArr.Count < 1)
          {
            return;
          }

          //--- Copy actions
          Collection<Action> actions = new Collection<Action>();
          
          for (int count = 0; count < actionArr.Count; count++)
          {
            actions.Add(actionArr[count].CreateCopy(dataManager) as Action);
          }

          HardKeyActionReplaceCommand replaceCommand1 = new HardKeyActionReplaceCommand(hardKey, actions);
          if (!commandManager.SubmitCommand(this, replaceCommand1))
          {
            foreach (Action item in actions)
            {
              item.Dispose();
            }
            actions.Clear();

            replaceCommand1.Dispose(); replaceCommand1 = null;
            return;
          }
          break;

        case DragOperation.FirmKeyActionReplace:
          // A firm-key action replace takes the source key's action list together with its
          // ProntoScript and its active flag. It is skipped when the source and the target resolve
          // to the same hard key.
          FirmKey firmKey = dragObject.DragElement as FirmKey;
          if (firmKey == null)
          {
            return;
          }

          HardKey sourceHotKey = currentActivity.GetHardKeyFromID(firmKey.KeyId);
          if (sourceHotKey == null || hardKey == sourceHotKey)
          {
            return;
          }

          Collection<Action> srcActions = sourceHotKey.ActionList.GetActions();

          HardKeyActionReplaceCommand replaceCommand2 = new HardKeyActionReplaceCommand(
            hardKey, srcActions, sourceHotKey.ProntoScript, sourceHotKey.IsProntoScriptActive);

          if (!commandManager.SubmitCommand(this, replaceCommand2))
          {
            foreach (Action item in srcActions)
            {
              item.Dispose();
            }
            srcActions.Clear();

            replaceCommand2.Dispose(); replaceCommand2 = null;
            return;
          }
          break;
      }
      SelectWidget(hardKey);
    }

    private void OnAppearanceDrop(DragObject dragObject, Point pt)
    {
      // Copies the dragged firm key's appearance onto the firm key under the drop point with a
      // single command. Only the firm-key layer is hit-tested.
      HKWidget widget = hkActivityWidget.GetWidgetAtPoint(pt);
      if (widget == null)
      {
        return;
      }

      FirmKey firmKey = widget.Element as FirmKey;
      if (firmKey == null)
      {
        return;
      }

      FirmKey srcFirmKey = dragObject.DragElement as FirmKey;
      if (srcFirmKey == null)
      {
        return;
      }

      FirmKeyAppearanceCopyCommand command = new FirmKeyAppearanceCopyCommand(firmKey, srcFirmKey);
      if (!commandManager.SubmitCommand(this, command))
      {
        command.Dispose(); command = null;
        return;
      }

      SelectWidget(firmKey);
    }

    //------------------------------------------------------------------------
    //--- Keyboard events
    //------------------------------------------------------------------------

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // Handles Tab and Shift+Tab before the form can use them to move focus, and cycles the
      // selection instead. F2 starts label editing on a selected firm key and F7 opens the
      // properties pane for a selected hard key. All four keys are consumed even when nothing is
      // selected.
      if ((msg.Msg == (int) Constants.WM_KEYDOWN) || (msg.Msg == (int) Constants.WM_SYSKEYDOWN) )
      {
	      switch (keyData)
		    {
		      case Keys.Shift | Keys.Tab:
		        SelectPreviousWidget();
            return true;

          case Keys.Tab:
            SelectNextWidget();
            return true;

          case Keys.F2:
            if (SelectedFirmKey != null)
            {
              activityPane.PerformLabelEdit();
            }
            return true;

          case Keys.F7:
            if (SelectedHardKey != null)
            {
              activityPane.SelectPropertiesPane();
            }
            return true;
		    }
      }

      return base.ProcessCmdKey (ref msg, keyData);
    }
 
    protected override void OnKeyDown(KeyEventArgs e)
    {
      // Arrow keys nudge the selected firm-key widget one unit from its current location and set
      // beginItemMove, which blocks mouse clicks and drags until the key is released. The step is
      // taken only if IsMoveAllowed accepts the new spot within the activity widget's bounds.
      base.OnKeyDown(e);
      HKWidget wgt = hkActivityWidget != null ? hkActivityWidget.SelectedWidget : null;
      if (wgt == null)
      {
        return;
      }
      // Example: Left pressed with the widget at (40,60) tries (39,60).
      Point pt = wgt.Location;

      switch (e.KeyData)
      {
        case Keys.Up:
          pt.Y -= 1;
          beginItemMove = true;
          break;

        case Keys.Down:
          pt.Y += 1;
          beginItemMove = true;
          break;

        case Keys.Left:
          pt.X -= 1;
          beginItemMove = true;
          break;

        case Keys.Right:
          pt.X += 1;
          beginItemMove = true;
          break;

        default:
          return;
      }

      if (hkActivityWidget.IsMoveAllowed(pt, hkActivityWidget.Bounds))
      {
        MoveSelectedWidget(pt);
      }
      SetStatusBarFields();
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
      // When an arrow key is released after a nudge, the accumulated position is submitted as one
      // move command.
      base.OnKeyUp (e);
      switch (e.KeyData)
      {
        case Keys.Left:    
        case Keys.Up:
        case Keys.Right:
        case Keys.Down:
          if (beginItemMove)
          {
            SubmitItemMoveCommand();
            beginItemMove = false;
          }
          break;        
      }
    }

    protected override bool IsInputKey(Keys keyData)
    {
      // Marks the arrow keys as input keys, so they reach OnKeyDown instead of being used for
      // focus navigation.
      switch (keyData)
      {
        case Keys.Left:
        case Keys.Up:
        case Keys.Right:
        case Keys.Down:
          return true;

        default:
          return base.IsInputKey (keyData);
      }
    }

    protected override void Dispose(bool disposing)
    {
      // Releases the widgets, menu, pens, canvas and tooltip only when disposing. An exception is
      // logged, and base.Dispose in the finally block still runs.
      if (disposing && components != null)
      {
        components.Dispose();
      }

      try
      {
        if (disposing)
        {
		      DisposeHardKeyLayoutWidget();

		      if (ContextMenu != null)
		      {
            // Detaching with a new delegate works because delegates with the same target and
            // method compare equal.
            ContextMenu.Popup -= new EventHandler(ContextMenu_Popup);
            ContextMenu.Dispose();
          }

		      if (outerSelectionPen != null)
		      {
            outerSelectionPen.Dispose();
          }

		      if (innerSelectionPen != null)
		      {
            innerSelectionPen.Dispose();
          }

		      if (canvasBitmap != null)
		      {
            canvasBitmap.Dispose();
          }

		      if (canvasBitmapGraphics != null)
		      {
            canvasBitmapGraphics.Dispose();
          }

		      if (toolTip != null)
		      {
            toolTip.Dispose();
          }

		      activityPane = null;
        }
      }
      catch (Exception ex)
      {
        Log.Exception(ex);
      }
      finally
      {
        // Always call base class method
        base.Dispose(disposing);
      }
    }


    /// <summary>
    /// Signatures used by Invoke when ShowActivity or SelectWidget is called from a thread other
    /// than the UI thread.
    /// </summary>
    private delegate void ShowActivityDelegate(Activity activity, bool retainSelection);
    private delegate void SelectWidgetDelegate(Element element);

		/// <summary>
		/// AllowDrop must be set for the drag-enter, drag-over and drop handlers to be called.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// ActivityFrame
			// 
			this.AllowDrop = true;
			this.ResumeLayout(false);

		}
  }
}
