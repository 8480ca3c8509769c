/*
 * Shows one page of a device panel at a zoom factor inside a scrolling control, with the owning
 * activity's background and firm keys drawn beneath the page's items, and turns clicks, drags,
 * keys, gallery drops and menu tools into commands. The selection lives in one multi-select widget
 * that all selection, painting, arranging and mouse code share; its first widget is the reference
 * for aligning. Edits first change widgets temporarily while the mouse moves, then on release the
 * final rectangles go to ApplyBounds, which submits one command through the active project's
 * command manager with the pane as sender. ShowPage must run before any edit, and
 * CalculateViewPort must run again whenever the area, layout or zoom changes. Three nested command
 * classes handle ungrouping, inserting and reordering.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.ViewModel;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// The canvas of a page pane. It shows one page (the activity background and firm keys
	/// beneath, the page's items on top) at a zoom factor, keeps the selection of item widgets,
	/// and turns mouse and keyboard input, the insert menu and the arrange tools into commands on
	/// the page. Widget coordinates are page units; screen = page * ZoomFactor + AutoScrollPosition.
	/// </summary>
	public class PageFrame : ScrollableControl
	{
		/// <summary>
		/// The selected widgets (none means the page itself is selected) and the page widget.
		/// </summary>
		public class SelectionChangeEventArgs : EventArgs
		{
			/// <summary>
			/// This is the frame's own selection object, not a snapshot, so handlers that keep it
			/// see later changes.
			/// </summary>
			public MulSelWidget selectedWidgets;
			public PageWidget selectedPage;

			public SelectionChangeEventArgs(MulSelWidget selectedWidgets, PageWidget selectedPage)
			{
				this.selectedWidgets = selectedWidgets;
				this.selectedPage = selectedPage;
			}
		}

		/// <summary>
		/// None is also the state while a possible drag-and-drop is pending (dragWidget set, no
		/// move or resize); Moving and Resizing are set on a left press and cleared on release.
		/// </summary>
		private enum MouseMode
		{
			None,
			Moving,
			Resizing
		}

		/// <summary>
		/// Size of the resize handles; it is also the margin added around every rectangle in
		/// Invalidate(Rectangle), so handles drawn just outside a widget are repainted with it.
		/// </summary>
		private const int DefaultDragRectWidth = 6;
		/// <summary>
		/// Lower bound that the GridInterval setter enforces; Snap also checks it.
		/// </summary>
		private const int MinimumGridInterval = 2;

		/// <summary>
		/// The owning pane; it is the sender of every command and supplies the ViewManager for the
		/// status bar.
		/// </summary>
		private readonly PagePane pane;
		private Page page;
		private PageWidget pageWidget;
		private ActivityWidget activityWidget;
		/// <summary>
		/// Created once for the frame's lifetime; holds the selected item widgets in selection
		/// order, and index 0 is the aligning reference.
		/// </summary>
		private readonly MulSelWidget selection;

		/// <summary>
		/// In Auto mode the factor is recomputed from the available area on every
		/// CalculateViewPort.
		/// </summary>
		private ZoomMode zoomMode = ZoomMode.Auto;
		private float zoomFactor = 1.0f;
		private PageDisplayMode layout = PageDisplayMode.PortraitMode;
		/// <summary>
		/// The space the pane offers the frame; while either side is zero, auto zoom stays at 1.0
		/// and the frame keeps its size.
		/// </summary>
		private Size availableArea;
		private Zentevik.Pronto.Controls.RectangularOutline pageOutline;

		private bool snapToGrid;
		private bool showGrid;
		/// <summary>
		/// Grid spacing in page units, not screen pixels.
		/// </summary>
		private uint gridInterval = 10;

		private MouseMode mouseMode = MouseMode.None;
		/// <summary>
		/// Kept in client pixels; move offsets taken from it are divided by the zoom factor before
		/// use.
		/// </summary>
		private Point mouseDownPoint;
		/// <summary>
		/// Which handle of dragWidget is being dragged while resizing.
		/// </summary>
		private DragResize dragResize = DragResize.None;
		/// <summary>
		/// The widget being moved or resized, or the source of a pending drag-and-drop while
		/// mouseMode is None.
		/// </summary>
		private Widget dragWidget;

		private readonly Pen outerSelectionPen = new Pen(Color.Black, 1);
		private readonly Pen innerSelectionPen = new Pen(Color.White, 1);
		private readonly Pen referencePen = new Pen(Color.Blue, 1);
		private readonly Pen hilightPen = new Pen(Color.Orange, 1);
		private readonly Pen borderPen = new Pen(Color.Gray, 1);
		private readonly ImageList imageListSmall = new ImageList();
		private readonly ImageList imageListLarge = new ImageList();

		/// <summary>
		/// Raised when the selection changes.
		/// </summary>
		public event EventHandler<SelectionChangeEventArgs> SelectionChanged;

		/// <summary>
		/// Raised when the user asks to edit the label of the selected item (F2 or a double click).
		/// </summary>
		public event EventHandler<EventArgs> PerformLabelEdit;

		public PageFrame(PagePane pane)
		{
			this.pane = pane;
			selection = new MulSelWidget(this);
			// User painting with double buffering: OnPaint clears and redraws everything, and
			// Selectable lets the frame take the focus so it gets key input.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint |
			         ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw |
			         ControlStyles.Selectable, true);
			// Scrollbars appear when AutoScrollMinSize, set in CalculateViewPort to the zoomed
			// page, exceeds the frame.
			AutoScroll = true;
			// Needed for OnDragOver and OnDragDrop to be called.
			AllowDrop = true;
			TabStop = true;
			innerSelectionPen.DashStyle = DashStyle.Dot;
			referencePen.Width = 2;
			// The action icons drawn on buttons, in ActionIconType order; the small list holds the
			// same pictures at half size.
			Bitmap[] icons = new Bitmap[]
			{
				Properties.Resources.actionIconWarningLarge,
				Properties.Resources.actionIconJumpLarge,
				Properties.Resources.actionIconChannelLarge,
				Properties.Resources.actionIconFunctionLarge,
				Properties.Resources.actionIconMacroLarge,
				Properties.Resources.actionIconProntoScriptLarge,
				Properties.Resources.actionIconNullLarge
			};
			// The image lists scale each added bitmap to their ImageSize; both lists receive the
			// same bitmaps in the same order, so an icon's index is the same in both.
			imageListSmall.ImageSize = new Size(8, 8);
			imageListLarge.ImageSize = new Size(16, 16);
			foreach (Bitmap icon in icons)
			{
				imageListSmall.Images.Add(icon);
				imageListLarge.Images.Add(icon);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Closing the page first clears the widgets' selection flags and disposes the page
				// and activity widgets while the selection still refers to them.
				ClosePage();
				selection.RemoveAllWidgets();
				selection.Dispose();
				outerSelectionPen.Dispose();
				innerSelectionPen.Dispose();
				referencePen.Dispose();
				hilightPen.Dispose();
				borderPen.Dispose();
				imageListSmall.Dispose();
				imageListLarge.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Properties

		public Page Page
		{
			get { return page; }
		}

		public Activity Activity
		{
			// Null when no page is shown or its parent is not an Activity.
			get { return page == null ? null : page.Parent as Activity; }
		}

		public float ZoomFactor
		{
			get { return zoomFactor; }
		}

		public ZoomMode ZoomMode
		{
			get { return zoomMode; }
		}

		/// <summary>
		/// Always the constant handle size.
		/// </summary>
		public int DragRectWidth
		{
			get { return DefaultDragRectWidth; }
		}

		public Pen OuterSelectionPen { get { return outerSelectionPen; } }
		public Pen InnerSelectionPen { get { return innerSelectionPen; } }
		public Pen ReferencePen { get { return referencePen; } }
		public Pen HilightPen { get { return hilightPen; } }
		public Pen BorderPen { get { return borderPen; } }
		public ImageList ImageListSmall { get { return imageListSmall; } }
		public ImageList ImageListLarge { get { return imageListLarge; } }

		/// <summary>
		/// The control drawn around the page frame by the pane; it is kept in step with the frame.
		/// </summary>
		public Zentevik.Pronto.Controls.RectangularOutline PageOutline
		{
			get { return pageOutline; }
			set { pageOutline = value; }
		}

		/// <summary>
		/// The outline shows in its active colour while the frame has the focus.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			if (pageOutline != null)
			{
				pageOutline.ShowActive = true;
			}
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			if (pageOutline != null)
			{
				pageOutline.ShowActive = false;
			}
		}

		public bool SnapToGrid
		{
			get { return snapToGrid; }
			set { snapToGrid = value; }
		}

		public bool ShowGrid
		{
			get { return showGrid; }
			set
			{
				showGrid = value;
				Invalidate();
			}
		}

		public uint GridInterval
		{
			get { return gridInterval; }
			set
			{
				// Values below the minimum are raised to it: setting 0 or 1 gives 2. The repaint
				// shows the new grid at once.
				gridInterval = Math.Max((uint)MinimumGridInterval, value);
				Invalidate();
			}
		}

		/// <summary>
		/// The page size in page units for the device and the current layout.
		/// </summary>
		public Size PageSize
		{
			get
			{
				// Without a page or data manager the TSU9600 specs are used, and without any specs
				// a 640 by 480 page; the layout field picks the landscape or portrait pair.
				ProntoType prontoType = (page != null && page.DataManager != null) ? page.DataManager.ProntoType : ProntoType.TSU9600;
				IDeviceSpecs specs = DeviceSpecManager.GetDeviceSpecs(prontoType);
				if (specs == null)
				{
					return new Size(640, 480);
				}
				if (layout == PageDisplayMode.LandscapeMode)
				{
					return new Size(specs.LandscapeModeWidth, specs.LandscapModeHeight);
				}
				return new Size(specs.PortraitModeWidth, specs.PortraitModeHeight);
			}
		}

		/// <summary>
		/// The page in page units at the origin; moves, key nudges and inserts test against it so
		/// items keep at least part of themselves on the page.
		/// </summary>
		private Rectangle PageRect
		{
			get { return new Rectangle(Point.Empty, PageSize); }
		}

		private ViewManager ViewManager
		{
			get { return pane == null ? null : pane.ViewManager; }
		}

		/// <summary>
		/// Commands are submitted in the pane's name (never the frame's): the page and item events
		/// they raise then reach the widgets, which ignore only what the frame itself initiates.
		/// </summary>
		private object CommandSender
		{
			get { return pane; }
		}

		private CommandManager CommandManager
		{
			get
			{
				// Null without an active project; SubmitCommand then disposes the command and
				// reports failure.
				Project project = SolutionManager.Instance.ActiveProject;
				return project == null ? null : project.CommandManager;
			}
		}

		#endregion

		#region Showing a page

		public void ShowPage(Page newPage)
		{
			// Showing the page already shown is a no-op; any other page, including null, closes
			// the current one first.
			if (page == newPage && pageWidget != null)
			{
				return;
			}
			ClosePage();
			// Assigned after ClosePage, because ClosePage sets page to null.
			page = newPage;
			if (page != null)
			{
				Activity activity = page.Parent as Activity;
				if (activity != null)
				{
					// The activity widget exists only when the page belongs to an activity;
					// otherwise painting skips the background and firm keys.
					activityWidget = new ActivityWidget(this, activity);
				}
				pageWidget = new PageWidget(this, page);
				// The new widgets are told the current zoom before anything is drawn.
				ApplyZoomToWidgets();
			}
			// The page size can differ between devices and layouts, so the frame size and scroll
			// area are recomputed.
			CalculateViewPort();
			// Selecting nothing resets status fields and raises SelectionChanged, which carries
			// the new page widget when a page is shown.
			SelectWidget(null);
			Invalidate();
		}

		private void ClosePage()
		{
			// The selection holds references to the page's widgets, so it is emptied before they
			// are disposed.
			ClearSelection();
			if (pageWidget != null)
			{
				pageWidget.Dispose();
				pageWidget = null;
			}
			if (activityWidget != null)
			{
				activityWidget.Dispose();
				activityWidget = null;
			}
			page = null;
		}

		/// <summary>
		/// Only the scroll position is reset; the shown page stays.
		/// </summary>
		public void PrepareForNewProject()
		{
			ResetScrollPositions();
			Invalidate();
		}

		public void ResetCurProject()
		{
			ClosePage();
			Invalidate();
		}

		public bool IsActivityDisplayed(Activity activity)
		{
			return activity != null && Activity == activity;
		}

		/// <summary>
		/// Gate for every edit in the frame: false without a page, for a locked page, and for the
		/// four server or media page types, which stay read-only.
		/// </summary>
		public bool IsEditAllowedOnCurPage()
		{
			if (page == null || page.Locked)
			{
				return false;
			}
			switch (page.Type)
			{
				case PageType.EscientServer:
				case PageType.IMergeServer:
				case PageType.LutronLighting:
				case PageType.WindowsMediaCenter:
					return false;
				default:
					return true;
			}
		}

		#endregion

		#region Layout and zoom

		/// <summary>
		/// The pane calls this on layout; the viewport and, in Auto mode, the zoom follow the new
		/// area.
		/// </summary>
		public void SetLocationAndAvailableArea(Point location, Size area)
		{
			Location = location;
			availableArea = area;
			CalculateViewPort();
		}

		/// <summary>
		/// Sizes the frame to the zoomed page within the available area; the rest scrolls.
		/// </summary>
		public void CalculateViewPort()
		{
			// Widgets are re-zoomed only when the automatic factor actually moved.
			if (zoomMode == ZoomMode.Auto)
			{
				float old = zoomFactor;
				ComputeAutoZoom();
				if (old != zoomFactor)
				{
					ApplyZoomToWidgets();
				}
			}
			// One pixel is added because the page border is drawn at x = width * zoom; e.g. a 240
			// by 320 page at zoom 1.5 needs a 361 by 481 scroll area.
			Size zoomed = new Size((int)Math.Ceiling(PageSize.Width * zoomFactor) + 1, (int)Math.Ceiling(PageSize.Height * zoomFactor) + 1);
			AutoScrollMinSize = zoomed;
			// The frame never exceeds the area; when the zoomed page plus scrollbar room is
			// smaller, the frame shrinks to it and the pane background shows around it.
			if (availableArea.Width > 0 && availableArea.Height > 0)
			{
				Size = new Size(Math.Min(availableArea.Width, zoomed.Width + SystemInformation.VerticalScrollBarWidth),
				                Math.Min(availableArea.Height, zoomed.Height + SystemInformation.HorizontalScrollBarHeight));
			}
			if (pageOutline != null)
			{
				// The outline control sits one pixel outside the frame on each side.
				pageOutline.Bounds = new Rectangle(Left - 1, Top - 1, Width + 2, Height + 2);
			}
			Invalidate();
		}

		/// <summary>
		/// Fits the page into the area minus two pixels for the outline, taking the smaller axis
		/// factor and clamping it to 0.25 through 4. For example, area 482 by 642 and page 240 by
		/// 320 give fx = 2, fy = 2, zoom 2; area 200 by 300 and page 640 by 480 give about 0.309.
		/// </summary>
		private void ComputeAutoZoom()
		{
			Size pageSize = PageSize;
			if (availableArea.Width <= 0 || availableArea.Height <= 0 || pageSize.Width <= 0 || pageSize.Height <= 0)
			{
				zoomFactor = 1.0f;
				return;
			}
			float fx = (float)(availableArea.Width - 2) / pageSize.Width;
			float fy = (float)(availableArea.Height - 2) / pageSize.Height;
			zoomFactor = Math.Max(0.25f, Math.Min(4.0f, Math.Min(fx, fy)));
		}

		/// <summary>
		/// Unknown modes return before anything changes, so zoomMode keeps its old value.
		/// </summary>
		public void Zoom(ZoomMode mode)
		{
			switch (mode)
			{
				case ZoomMode.TwentyFivePercentZoom: zoomFactor = 0.25f; break;
				case ZoomMode.FiftyPercentZoom: zoomFactor = 0.5f; break;
				case ZoomMode.HundredPercentZoom: zoomFactor = 1.0f; break;
				case ZoomMode.TwoHundredPercentZoom: zoomFactor = 2.0f; break;
				case ZoomMode.FourHundredPercentZoom: zoomFactor = 4.0f; break;
				case ZoomMode.Auto: ComputeAutoZoom(); break;
				default: return;
			}
			// The mode is stored before CalculateViewPort so that call keeps a fixed factor or
			// recomputes the auto one.
			zoomMode = mode;
			// Called explicitly because in Auto mode CalculateViewPort sees an unchanged factor
			// here and would not re-zoom the widgets.
			ApplyZoomToWidgets();
			CalculateViewPort();
		}

		/// <summary>
		/// Makes the widgets recompute their screen rectangles for the zoom factor.
		/// </summary>
		private void ApplyZoomToWidgets()
		{
			if (pageWidget != null)
			{
				// Setting Unknown first makes the second assignment always a change of value, even
				// when the mode is the same and only the factor moved.
				pageWidget.ZoomMode = ZoomMode.Unknown;
				pageWidget.ZoomMode = zoomMode;
			}
			if (activityWidget != null)
			{
				activityWidget.ZoomMode = ZoomMode.Unknown;
				activityWidget.ZoomMode = zoomMode;
			}
		}

		public void TogglePageLayout(PageDisplayMode newLayout)
		{
			// The layout decides which dimensions PageSize returns, so the viewport is
			// recalculated right away.
			layout = newLayout;
			CalculateViewPort();
		}

		public void RestrictPageFrameSize()
		{
			CalculateViewPort();
		}

		public void ResetScrollPositions()
		{
			AutoScrollPosition = Point.Empty;
		}

		#endregion

		#region Coordinates

		/// <summary>
		/// A client point in page units.
		/// </summary>
		private Point ToPage(Point client)
		{
			// Removes the scroll offset (zero or negative) and divides by the zoom, flooring so
			// points left of or above the page stay negative; e.g. client (100, 50), scroll (-40,
			// 0), zoom 2 gives page (70, 25).
			return new Point((int)Math.Floor((client.X - AutoScrollPosition.X) / zoomFactor),
			                 (int)Math.Floor((client.Y - AutoScrollPosition.Y) / zoomFactor));
		}

		/// <summary>
		/// Rounds to the nearest grid multiple when snapping is on; Math.Round rounds halves to
		/// even, so with grid 10, 14 gives 10, 15 gives 20 and 25 gives 20.
		/// </summary>
		private int Snap(int value)
		{
			if (!snapToGrid || gridInterval < MinimumGridInterval)
			{
				return value;
			}
			int grid = (int)gridInterval;
			return (int)Math.Round((double)value / grid) * grid;
		}

		/// <summary>
		/// Invalidates a rectangle given in zoomed page pixels, as the widgets compute them.
		/// </summary>
		public new void Invalidate(Rectangle rect)
		{
			// This hides the base overload, so calls through a Control reference go to the base
			// one. The rectangle is shifted by the scroll offset and widened by the handle size
			// before invalidation.
			rect.Offset(AutoScrollPosition);
			rect.Inflate(DefaultDragRectWidth, DefaultDragRectWidth);
			base.Invalidate(rect);
		}

		#endregion

		#region Painting

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			// The whole client area is cleared, so with no page the frame shows only its back
			// colour.
			g.Clear(BackColor);
			if (page == null || pageWidget == null)
			{
				return;
			}
			Size pageSize = PageSize;
			GraphicsState state = g.Save();
			// From here drawing is in zoomed page pixels with the scrolled page at the origin.
			g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
			// The page area is filled black first, so places the background images leave bare show
			// black.
			g.FillRectangle(Brushes.Black, 0, 0, pageSize.Width * zoomFactor, pageSize.Height * zoomFactor);
			// Layers go from bottom to top: activity background and firm keys, the page's items,
			// action icons, grid, border.
			if (activityWidget != null)
			{
				activityWidget.DrawForBackground(g, zoomFactor);
				activityWidget.DrawFirmkeysForBackground(g, zoomFactor);
			}
			pageWidget.Draw(g, zoomFactor);
			if (UserPreferences.Instance.ShowActionIcons)
			{
				pageWidget.DrawForActions(g, zoomFactor);
			}
			// The grid is skipped when lines would be less than 3 screen pixels apart; e.g.
			// interval 2 is hidden at zoom 1 (2 px) but shown at zoom 2 (4 px).
			if (showGrid && gridInterval * zoomFactor >= 3)
			{
				// A semi-transparent gray pen, created and disposed on each paint.
				using (Pen gridPen = new Pen(Color.FromArgb(96, Color.Gray)))
				{
					for (int x = 0; x <= pageSize.Width; x += (int)gridInterval)
					{
						g.DrawLine(gridPen, x * zoomFactor, 0, x * zoomFactor, pageSize.Height * zoomFactor);
					}
					for (int y = 0; y <= pageSize.Height; y += (int)gridInterval)
					{
						g.DrawLine(gridPen, 0, y * zoomFactor, pageSize.Width * zoomFactor, y * zoomFactor);
					}
				}
			}
			// This border at width * zoom is why CalculateViewPort adds one pixel to the scroll
			// area.
			g.DrawRectangle(Pens.Gray, 0, 0, pageSize.Width * zoomFactor, pageSize.Height * zoomFactor);
			// Restoring drops the scroll translation before the selection marks are drawn.
			g.Restore(state);

			// Selection marks are drawn in client pixels; the widgets add the scroll offset.
			int count = selection.GetWidgetCount();
			for (int i = 0; i < count; i++)
			{
				Widget widget = selection.GetWidget(i);
				// The aligning reference gets its own mark instead of the normal selection
				// outline.
				if (widget.SelectionReference)
				{
					widget.DrawReference(g, 1.0f);
				}
				else
				{
					widget.DrawSelected(g, 1.0f);
				}
				// Handles show only for a single selection on an editable page and not during a
				// move or resize.
				if (count == 1 && mouseMode == MouseMode.None && IsEditAllowedOnCurPage())
				{
					widget.DrawDragRectangles(g, 1.0f);
				}
			}
		}

		public void UpdateActionIconSettings()
		{
			Invalidate();
		}

		#endregion

		#region Selection

		/// <summary>
		/// The flags on each widget are reset before the list is emptied so the widgets stop
		/// drawing as selected.
		/// </summary>
		private void ClearSelection()
		{
			int count = selection.GetWidgetCount();
			for (int i = 0; i < count; i++)
			{
				Widget widget = selection.GetWidget(i);
				widget.SelectionReference = false;
				widget.Select = false;
			}
			selection.RemoveAllWidgets();
		}

		/// <summary>
		/// Selects one widget alone; null selects the page.
		/// </summary>
		public void SelectWidget(Widget widget)
		{
			Collection<Widget> widgets = new Collection<Widget>();
			if (widget != null)
			{
				widgets.Add(widget);
			}
			SelectWidgets(widgets);
		}

		/// <summary>
		/// Selects the given widgets; with several, the first is the reference for aligning.
		/// </summary>
		public void SelectWidgets(Collection<Widget> widgets)
		{
			// Rebuilds the selection from scratch; nulls, duplicates and widgets whose element is
			// not an Item (such as the page widget) are skipped, and insertion order sets which
			// widget is the reference.
			ClearSelection();
			if (widgets != null)
			{
				foreach (Widget widget in widgets)
				{
					if (widget != null && selection.IndexOf(widget) < 0 && widget.DataElement is Item)
					{
						selection.InsertWidget(widget);
						widget.Select = true;
					}
				}
			}
			// Only a multiple selection gets a reference; a lone widget draws as plainly selected.
			if (selection.GetWidgetCount() > 1)
			{
				selection.GetWidget(0).SelectionReference = true;
			}
			// The event is raised even when the selection ended up the same.
			Invalidate();
			RaiseSelectionChangedEvent();
		}

		/// <summary>
		/// The current selection is copied in order so the reference stays first; a toggled-in
		/// widget goes last, and removing the first one makes the next one the reference.
		/// </summary>
		private void ToggleWidget(Widget widget)
		{
			Collection<Widget> widgets = new Collection<Widget>();
			int count = selection.GetWidgetCount();
			for (int i = 0; i < count; i++)
			{
				widgets.Add(selection.GetWidget(i));
			}
			if (widgets.Contains(widget))
			{
				widgets.Remove(widget);
			}
			else
			{
				widgets.Add(widget);
			}
			SelectWidgets(widgets);
		}

		/// <summary>
		/// The status bar is updated even with no subscribers; the event itself needs a shown page.
		/// </summary>
		public void RaiseSelectionChangedEvent()
		{
			SetStatusBarFields();
			if (SelectionChanged != null && pageWidget != null)
			{
				SelectionChanged(this, new SelectionChangeEventArgs(selection, pageWidget));
			}
		}

		/// <summary>
		/// The selected items, in selection order.
		/// </summary>
		public Collection<Item> GetSelectedItems()
		{
			// Non-item elements in the selection are filtered out; the result keeps the
			// selection's order, which the arrange code pairs with the widgets.
			Collection<Element> elements;
			selection.GetContainedElements(out elements);
			Collection<Item> items = new Collection<Item>();
			foreach (Element element in elements)
			{
				Item item = element as Item;
				if (item != null)
				{
					items.Add(item);
				}
			}
			return items;
		}

		/// <summary>
		/// Selects the item after the selected one (the first one when none is selected).
		/// </summary>
		public void SelectNextItem()
		{
			if (pageWidget == null)
			{
				return;
			}
			// With zero or several selected, the page widget is asked for the next widget from no
			// current one.
			Widget current = selection.GetWidgetCount() == 1 ? selection.GetWidget(0) : null;
			SelectWidget(pageWidget.GetNextWidget(current));
		}

		public void SetStatusBarFields()
		{
			ViewManager viewManager = ViewManager;
			if (viewManager == null)
			{
				return;
			}
			Collection<Item> items = GetSelectedItems();
			// Anything but exactly one item shows the page name (empty without a page) and clears
			// position and size.
			if (items.Count != 1)
			{
				viewManager.SetStatusLabel(page == null ? "" : page.Name);
				viewManager.ResetStatusLocation();
				viewManager.ResetStatusDimension();
				return;
			}
			viewManager.SetStatusLabel(items[0].Label != null ? items[0].Label.Text : "");
			viewManager.SetStatusLocation(items[0].Position);
			viewManager.SetStatusDimension(items[0].Dimension);
		}

		public void SetTempLabelOnCurWidget(string tempLabel)
		{
			// Ignored unless exactly one widget is selected.
			if (selection.GetWidgetCount() == 1)
			{
				selection.GetWidget(0).SetTempLabel(tempLabel);
			}
		}

		#endregion

		#region Temporary changes from the property pages

		private Widget SingleSelection
		{
			// The selected widget when exactly one is selected, else null; the property-page
			// previews and label editing need this.
			get { return selection.GetWidgetCount() == 1 ? selection.GetWidget(0) : null; }
		}

		/// <summary>
		/// Previews a property-page value on the single selected widget. The old area is
		/// invalidated before the change and the new one after it, so both repaint; no command is
		/// submitted here.
		/// </summary>
		private void ChangeTemporarily(Size? size, Point? location)
		{
			Widget widget = SingleSelection;
			if (widget == null)
			{
				return;
			}
			Invalidate(widget.InvalidateRect);
			if (size.HasValue)
			{
				widget.Size = size.Value;
			}
			if (location.HasValue)
			{
				widget.Location = location.Value;
			}
			widget.DrawTemporarily();
			Invalidate(widget.InvalidateRect);
		}

		public void TemporarilyChangeWidth(int newWidth)
		{
			Widget widget = SingleSelection;
			if (widget != null)
			{
				// Each preview keeps the other coordinate or side from the widget's current
				// values.
				ChangeTemporarily(new Size(newWidth, widget.Size.Height), null);
			}
		}

		public void TemporarilyChangeHeight(int newHeight)
		{
			Widget widget = SingleSelection;
			if (widget != null)
			{
				ChangeTemporarily(new Size(widget.Size.Width, newHeight), null);
			}
		}

		public void TemporarilyChangeXPosition(int newXPos)
		{
			Widget widget = SingleSelection;
			if (widget != null)
			{
				ChangeTemporarily(null, new Point(newXPos, widget.Location.Y));
			}
		}

		public void TemporarilyChangeYPosition(int newYPos)
		{
			Widget widget = SingleSelection;
			if (widget != null)
			{
				ChangeTemporarily(null, new Point(widget.Location.X, newYPos));
			}
		}

		#endregion

		#region Inserting

		/// <summary>
		/// On a refused submit, or with no active project, the command is disposed here; callers
		/// must not reuse it and dispose any items they created themselves.
		/// </summary>
		private bool SubmitCommand(Command command)
		{
			CommandManager commandManager = CommandManager;
			if (commandManager == null || !commandManager.SubmitCommand(CommandSender, command))
			{
				command.Dispose();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Puts new items on top of the page, as a paste or an insert; the page widget then shows
		/// and selects them.
		/// </summary>
		private bool InsertItems(Collection<Item> items, ProntoType originalProntoType, bool paste = false)
		{
			// The new items are placed above the current topmost item, the last in the page's
			// list, or with a null reference on an empty page.
			if (!IsEditAllowedOnCurPage() || items.Count == 0)
			{
				return false;
			}
			Collection<Item> pageItems = page.GetItems();
			Item referenceItem = pageItems.Count > 0 ? pageItems[pageItems.Count - 1] : null;
			// ItemInsertCommand derives from the paste command, so both fit one variable; only the
			// description differs.
			MultiSelectItemPasteCommand command = paste ? new MultiSelectItemPasteCommand(items, referenceItem, page, originalProntoType)
				: new ItemInsertCommand(items, referenceItem, page, originalProntoType);
			return SubmitCommand(command);
		}

		private Point NextInsertPosition(Size itemSize)
		{
			// The page widget's insert position is read and then advanced within the page size, so
			// consecutive inserts do not land on the same spot; the result is snapped when
			// snapping is on.
			Point position = pageWidget.GetNextItemInsertPosition();
			pageWidget.IncrementInsertPosition(PageSize);
			return new Point(Snap(position.X), Snap(position.Y));
		}

		public void InsertItem(InsertableItems type)
		{
			if (!IsEditAllowedOnCurPage())
			{
				return;
			}
			Item item = null;
			switch (type)
			{
				case InsertableItems.Button:
					item = SystemProjectManager.Instance.GetDefaultButton();
					break;
				case InsertableItems.Panel:
					item = SystemProjectManager.Instance.GetDefaultPanel();
					break;
				case InsertableItems.TextField:
					item = SystemProjectManager.Instance.GetDefaultTextField();
					break;
			}
			if (item == null)
			{
				return;
			}
			// A default template with no usable size gets 60 by 40.
			if (item.Dimension.Width <= 0 || item.Dimension.Height <= 0)
			{
				item.Dimension = new Size(60, 40);
			}
			item.Position = NextInsertPosition(item.Dimension);
			Collection<Item> items = new Collection<Item>();
			items.Add(item);
			// If the insert is refused nothing else owns the new item, so it is disposed here.
			if (!InsertItems(items, page.DataManager.ProntoType))
			{
				item.Dispose();
			}
			// Focus returns to the frame so key commands act on the new item.
			Focus();
		}

		/// <summary>
		/// A page holds each kind of system item once; when it is there already it is selected.
		/// </summary>
		public void InsertSystemItem(SystemItemType type)
		{
			if (!IsEditAllowedOnCurPage())
			{
				return;
			}
			// Returns the system item of that type already on the page, or null.
			SystemItem present = page.IsSystemItemPresent(type);
			if (present != null)
			{
				SelectWidget(pageWidget.GetWidget(present));
				return;
			}
			SystemItem item = SystemProjectManager.Instance.GetSystemItem(type);
			if (item == null)
			{
				// Without a system template, a fresh system item is created in the active project
				// with a 60 by 20 size.
				item = SolutionManager.Instance.ActiveProject.CreateSystemItem();
				item.Type = type;
				item.Dimension = new Size(60, 20);
				item.Position = NextInsertPosition(item.Dimension);
			}
			// A template lying at negative coordinates or wholly outside the page gets the next
			// insert position instead.
			if (item.Position.X < 0 || item.Position.Y < 0 || !PageRect.IntersectsWith(new Rectangle(item.Position, item.Dimension)))
			{
				item.Position = NextInsertPosition(item.Dimension);
			}
			Collection<Item> items = new Collection<Item>();
			items.Add(item);
			if (!InsertItems(items, page.DataManager.ProntoType))
			{
				item.Dispose();
			}
			Focus();
		}

		/// <summary>
		/// A channel macro goes into the action list of a single selected button.
		/// </summary>
		public bool IsChannelMacroAllowed()
		{
			Collection<Item> items = GetSelectedItems();
			// True only on an editable page with exactly one selected item that is a button.
			return IsEditAllowedOnCurPage() && items.Count == 1 && items[0] is ButtonItem;
		}

		#endregion

		#region Delete, clipboard

		public bool IsDeleteAllowed()
		{
			return IsEditAllowedOnCurPage() && selection.GetWidgetCount() > 0;
		}

		public bool IsCopyAllowed()
		{
			// Copying needs no edit rights, so it works on locked and read-only pages too.
			return page != null && selection.GetWidgetCount() > 0;
		}

		public bool IsPasteAllowed()
		{
			if (!IsEditAllowedOnCurPage())
			{
				return false;
			}
			// Pasting is offered only for clipboard contents made of items or groups of them.
			ClipboardContentType type = MainForm.Clipboard.ContentType;
			return type == ClipboardContentType.Button || type == ClipboardContentType.Panel ||
			       type == ClipboardContentType.SystemItem || type == ClipboardContentType.Group ||
			       type == ClipboardContentType.MultipleSelectionWithItems;
		}

		public void DeleteItem()
		{
			if (!IsDeleteAllowed())
			{
				return;
			}
			Collection<Item> items = GetSelectedItems();
			// All selected items are deleted as one command, so one undo restores them all.
			SubmitCommand(new MultiSelectItemDeleteCommand(items, page));
		}

		public void PerformCopy()
		{
			if (IsCopyAllowed())
			{
				MainForm.Clipboard.Copy(GetSelectedItems());
			}
		}

		public void PerformCut()
		{
			if (!IsDeleteAllowed())
			{
				return;
			}
			Collection<Item> items = GetSelectedItems();
			// The clipboard is filled before the cut command runs, so it keeps the items even if
			// the command is refused.
			MainForm.Clipboard.Copy(items);
			SubmitCommand(new MultiSelectItemCutCommand(items, page));
		}

		/// <summary>
		/// Puts copies of the clipboard items on the page; a system item already on the page is
		/// not pasted again.
		/// </summary>
		public void PerformPaste()
		{
			if (!IsPasteAllowed())
			{
				return;
			}
			Collection<Item> items = new Collection<Item>();
			// System items whose type is on the page are skipped; contents that are not items are
			// skipped too, and each copy is made in this page's data manager.
			foreach (Element content in MainForm.Clipboard.Contents)
			{
				SystemItem systemItem = content as SystemItem;
				if (systemItem != null && page.IsSystemItemPresent(systemItem.Type) != null)
				{
					continue;
				}
				Item copy = content is Item ? content.CreateCopy(page.DataManager) as Item : null;
				if (copy != null)
				{
					items.Add(copy);
				}
			}
			// The clipboard's device type goes with the paste as the items' original type.
			InsertItems(items, MainForm.Clipboard.ProntoType, true);
		}

		#endregion

		#region Group, reorder

		public void GroupItems()
		{
			Collection<Item> items = GetSelectedItems();
			// At least two items are needed, and a selection that contains a group is not grouped.
			if (!IsEditAllowedOnCurPage() || items.Count < 2)
			{
				return;
			}
			foreach (Item item in items)
			{
				if (item.ItemType == ItemType.Group)
				{
					return;
				}
			}
			SubmitCommand(new GroupCommand(items, page));
		}

		public void UngroupItems()
		{
			Collection<Item> items = GetSelectedItems();
			// Only a single selected group item can be ungrouped.
			if (!IsEditAllowedOnCurPage() || items.Count != 1 || !(items[0] is GroupItem))
			{
				return;
			}
			SubmitCommand(new UngroupCommand(items[0] as GroupItem, page));
		}

		public void ReorderItem(ReorderingOperation operation)
		{
			Collection<Item> items = GetSelectedItems();
			// Reordering works on exactly one selected item.
			if (!IsEditAllowedOnCurPage() || items.Count != 1)
			{
				return;
			}
			SubmitCommand(new ReorderCommand(items[0], page, operation));
		}

		#endregion

		#region Arranging

		/// <summary>
		/// Applies new positions (and sizes) to the selected items as one command.
		/// </summary>
		private void ApplyBounds(Collection<Item> items, Collection<Rectangle> bounds)
		{
			// bounds[i] belongs to items[i], so both collections must have the same length and
			// order.
			Collection<Size> sizes = new Collection<Size>();
			Collection<Point> positions = new Collection<Point>();
			bool changed = false;
			for (int i = 0; i < items.Count; i++)
			{
				sizes.Add(bounds[i].Size);
				positions.Add(bounds[i].Location);
				if (items[i].Position != bounds[i].Location || items[i].Dimension != bounds[i].Size)
				{
					changed = true;
				}
			}
			// When no item moves or resizes, nothing is submitted and no empty undo step is
			// created.
			if (!changed)
			{
				return;
			}
			// A single item gets the single-item command; several go into one multi-item command
			// so one undo reverts them together.
			if (items.Count == 1)
			{
				SubmitCommand(new ItemDimensionPositionCommand(items[0], sizes[0], positions[0]));
			}
			else
			{
				SubmitCommand(new MultiSelectItemDimensionPositionCommand(items, sizes, positions, page));
			}
		}

		private Collection<Rectangle> CurrentBounds(Collection<Item> items)
		{
			Collection<Rectangle> bounds = new Collection<Rectangle>();
			foreach (Item item in items)
			{
				bounds.Add(new Rectangle(item.Position, item.Dimension));
			}
			return bounds;
		}

		/// <summary>
		/// Aligns the selected items to the first selected one (the reference).
		/// </summary>
		public void AlignSelectedWidgets(AligningOperation operation)
		{
			Collection<Item> items = GetSelectedItems();
			if (!IsEditAllowedOnCurPage() || items.Count < 2)
			{
				return;
			}
			Collection<Rectangle> bounds = CurrentBounds(items);
			// The reference is the first selected item and is never moved. For AlignCenter, a
			// reference at x 10 with width 100 and an item of width 40 gives x = 10 + 60 / 2 = 40;
			// odd differences truncate.
			Rectangle reference = bounds[0];
			for (int i = 1; i < bounds.Count; i++)
			{
				Rectangle r = bounds[i];
				switch (operation)
				{
					case AligningOperation.AlignLeft: r.X = reference.Left; break;
					case AligningOperation.AlignRight: r.X = reference.Right - r.Width; break;
					case AligningOperation.AlignCenter: r.X = reference.Left + (reference.Width - r.Width) / 2; break;
					case AligningOperation.AlignTop: r.Y = reference.Top; break;
					case AligningOperation.AlignBottom: r.Y = reference.Bottom - r.Height; break;
					case AligningOperation.AlignMiddle: r.Y = reference.Top + (reference.Height - r.Height) / 2; break;
				}
				bounds[i] = r;
			}
			ApplyBounds(items, bounds);
		}

		/// <summary>
		/// Centres the selection as a whole on the page.
		/// </summary>
		public void CenterSelectedWidgets(CenteringOperation operation)
		{
			Collection<Item> items = GetSelectedItems();
			if (!IsEditAllowedOnCurPage() || items.Count == 0)
			{
				return;
			}
			Collection<Rectangle> bounds = CurrentBounds(items);
			// The union of all rectangles is centred and every item gets the same shift, so their
			// relative layout is kept.
			Rectangle union = bounds[0];
			foreach (Rectangle r in bounds)
			{
				union = Rectangle.Union(union, r);
			}
			Size pageSize = PageSize;
			int dx = 0;
			int dy = 0;
			// Any operation other than CenterHorizontally centres vertically.
			if (operation == CenteringOperation.CenterHorizontally)
			{
				// For example, page width 240 and a union at x 20, width 100 give dx = 70 - 20 =
				// 50.
				dx = (pageSize.Width - union.Width) / 2 - union.X;
			}
			else
			{
				dy = (pageSize.Height - union.Height) / 2 - union.Y;
			}
			for (int i = 0; i < bounds.Count; i++)
			{
				Rectangle r = bounds[i];
				r.Offset(dx, dy);
				bounds[i] = r;
			}
			ApplyBounds(items, bounds);
		}

		/// <summary>
		/// Changes the gaps between the selected items, ordered along the axis: even spreads the
		/// outer items' span, a delta widens or narrows every gap, and remove closes them.
		/// </summary>
		private void Space(bool vertical, int? delta, bool even)
		{
			Collection<Item> items = GetSelectedItems();
			// Even spacing needs three items, since with two the gap would just stay the same.
			if (!IsEditAllowedOnCurPage() || items.Count < 2 || (even && items.Count < 3))
			{
				return;
			}
			// The items are sorted by position along the axis; the sorted copy is also passed to
			// ApplyBounds so rectangles and items stay paired.
			System.Collections.Generic.List<Item> order = new System.Collections.Generic.List<Item>(items);
			order.Sort(delegate(Item a, Item b)
			{
				return vertical ? a.Position.Y.CompareTo(b.Position.Y) : a.Position.X.CompareTo(b.Position.X);
			});
			Collection<Item> sorted = new Collection<Item>(order);
			Collection<Rectangle> bounds = CurrentBounds(sorted);
			int gap = 0;
			if (even)
			{
				int total = 0;
				foreach (Rectangle r in bounds)
				{
					total += vertical ? r.Height : r.Width;
				}
				Rectangle first = bounds[0];
				Rectangle last = bounds[bounds.Count - 1];
				int span = vertical ? last.Bottom - first.Top : last.Right - first.Left;
				// The gap is the free space inside the outer span shared out over n - 1 gaps; e.g.
				// widths 20, 30, 20 at x 0, 50, 150 give span 170, total 70 and gap 50, so the
				// items go to x 0, 70, 150. Integer division can leave the last item a few units
				// short.
				gap = (span - total) / (bounds.Count - 1);
			}
			// The first item stays put and each following item is placed after the already placed
			// one, so the layout grows from the first item.
			for (int i = 1; i < bounds.Count; i++)
			{
				Rectangle previous = bounds[i - 1];
				Rectangle r = bounds[i];
				int currentGap = vertical ? r.Top - previous.Bottom : r.Left - previous.Right;
				// A delta changes each gap by one unit and never below zero; with no delta and no
				// even spacing the gap is closed to zero.
				int newGap = even ? gap : (delta.HasValue ? Math.Max(0, currentGap + delta.Value) : 0);
				if (vertical)
				{
					r.Y = previous.Bottom + newGap;
				}
				else
				{
					r.X = previous.Right + newGap;
				}
				bounds[i] = r;
			}
			ApplyBounds(sorted, bounds);
		}

		/// <summary>
		/// Each public spacing tool picks the axis and one of the three modes of Space.
		/// </summary>
		public void SpaceVertically() { Space(true, null, true); }
		public void SpaceHorizontally() { Space(false, null, true); }
		public void IncreaseVerticalSpacing() { Space(true, 1, false); }
		public void DecreaseVerticalSpacing() { Space(true, -1, false); }
		public void RemoveVerticalSpacing() { Space(true, null, false); }
		public void IncreaseHorizontalSpacing() { Space(false, 1, false); }
		public void DecreaseHorizontalSpacing() { Space(false, -1, false); }
		public void RemoveHorizontalSpacing() { Space(false, null, false); }

		#endregion

		#region Gallery drop

		/// <summary>
		/// A gallery button, channel icon or panel dropped on the page is inserted there with its
		/// pictures; with Shift it gives its pictures to the button or panel under the cursor.
		/// Functions, delays, pages, activities and actions go to the button under the cursor, and
		/// a button's actions or a button's or panel's appearance to another one, as on the keys of
		/// an activity.
		/// </summary>
		protected override void OnDragOver(DragEventArgs drgevent)
		{
			base.OnDragOver(drgevent);
			// The drop is refused unless a DragObject arrives over an editable shown page and
			// GetDropTarget finds a target.
			drgevent.Effect = DragDropEffects.None;
			DragObject dragObject = drgevent.Data.GetData(typeof(DragObject)) as DragObject;
			if (dragObject != null && pageWidget != null && IsEditAllowedOnCurPage() && GetDropTarget(dragObject, drgevent) != null)
			{
				drgevent.Effect = drgevent.AllowedEffect;
			}
		}

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			base.OnDragDrop(drgevent);
			DragObject dragObject = drgevent.Data.GetData(typeof(DragObject)) as DragObject;
			if (dragObject == null || pageWidget == null || !IsEditAllowedOnCurPage())
			{
				return;
			}
			GalleryObjectBase gallery = dragObject.DragElement as GalleryObjectBase;
			Element target = GetDropTarget(dragObject, drgevent);
			// Non-gallery drags (actions or appearance) are handed to DropOnItem; for those
			// operations GetDropTarget yields only a button or panel.
			if (gallery == null && target != null)
			{
				DropOnItem(dragObject, (Item)target);
			}
			if (gallery == null || target == null)
			{
				return;
			}
			DataManager dataManager = page.DataManager;
			// Images are created in this page's data manager; the gallery's hover image becomes
			// the button's pressed image.
			ImageElement image = gallery.NormalImage == null ? null : dataManager.CreateImageElement(gallery.NormalImage);
			ImageElement pressedImage = gallery.HoverImage == null ? null : dataManager.CreateImageElement(gallery.HoverImage);
			// A replace targets the hit button or panel; an insert's target is the page, which
			// reaches the final branch.
			if (target is ButtonItem)
			{
				SubmitCommand(new ButtonImagesCommand((ButtonItem)target, image, pressedImage));
			}
			else if (target is PanelItem)
			{
				SubmitCommand(new PanelImageCommand((PanelItem)target, image));
			}
			else
			{
				Item item;
				// A panel insert makes a panel with only the normal image; button and channel icon
				// inserts make a button with both images.
				if (dragObject.DragOperation == DragOperation.GalleryPanelInsert)
				{
					PanelItem panel = SystemProjectManager.Instance.GetDefaultPanel();
					panel.Image = image;
					item = panel;
				}
				else
				{
					ButtonItem button = SystemProjectManager.Instance.GetDefaultButton();
					button.Image = image;
					button.PressedImage = pressedImage;
					item = button;
				}
				// A positive gallery image size becomes the item size; otherwise the template size
				// stays.
				Size size = gallery.ImageSize;
				if (size.Width > 0 && size.Height > 0)
				{
					item.Dimension = size;
				}
				// The drag image is held at its centre, so the item is centred on the drop point.
				Point pagePoint = ToPage(PointToClient(new Point(drgevent.X, drgevent.Y)));
				// For example, a drop at page point (100, 80) with a 40 by 20 item places it at
				// (80, 70) before snapping.
				item.Position = new Point(Snap(pagePoint.X - item.Dimension.Width / 2), Snap(pagePoint.Y - item.Dimension.Height / 2));
				Collection<Item> items = new Collection<Item>();
				items.Add(item);
				if (!InsertItems(items, page.DataManager.ProntoType))
				{
					item.Dispose();
				}
			}
			Focus();
		}

		/// <summary>
		/// The page for an insert, the button or panel under the cursor for a picture replace,
		/// or null where the drop is refused.
		/// </summary>
		private Element GetDropTarget(DragObject dragObject, DragEventArgs drgevent)
		{
			// The operation is refreshed from the current keys before it is read, so holding or
			// releasing Shift during the drag changes what is allowed.
			dragObject.SetKeyState();
			// The drop point comes in screen coordinates and is turned into client and then page
			// units before the hit test.
			Widget hit = pageWidget.GetWidgetAtPoint(ToPage(PointToClient(new Point(drgevent.X, drgevent.Y))));
			Element hitElement = hit == null ? null : hit.DataElement;
			switch (dragObject.DragOperation)
			{
				case DragOperation.GalleryButtonInsert:
				case DragOperation.GalleryChannelIconInsert:
				case DragOperation.GalleryPanelInsert:
					return page;
				case DragOperation.GalleryButtonImageReplace:
				case DragOperation.GalleryChannelIconImageReplace:
					return hitElement as ButtonItem;
				case DragOperation.GalleryPanelImageReplace:
					return hitElement as PanelItem;
				case DragOperation.ButtonAppearanceReplace:
					// Dropping an appearance on the button or panel it came from is refused.
					return hitElement == dragObject.DragElement ? null : hitElement as ButtonItem;
				case DragOperation.PanelAppearanceReplace:
					return hitElement == dragObject.DragElement ? null : hitElement as PanelItem;
			}
			// Operations that ActionListControl counts as action drops go to a hit button; all
			// others are refused.
			return ActionListControl.ReplacesActions(dragObject.DragOperation).HasValue ? hitElement as ButtonItem : null;
		}

		/// <summary>
		/// Copies the dragged appearance to the button or panel, or puts the drag's actions into
		/// the button's actions (after the last one), through the commands; then selects it.
		/// </summary>
		private void DropOnItem(DragObject dragObject, Item target)
		{
			if (dragObject.DragOperation == DragOperation.ButtonAppearanceReplace)
			{
				SubmitCommand(new ButtonAppearanceCopyCommand((ButtonItem)target, (ButtonItem)dragObject.DragElement));
			}
			else if (dragObject.DragOperation == DragOperation.PanelAppearanceReplace)
			{
				SubmitCommand(new PanelAppearanceCopyCommand((PanelItem)target, (PanelItem)dragObject.DragElement));
			}
			else
			{
				Collection<Action> actions = ((ButtonItem)target).ActionList.GetActions();
				// The dropped actions go after the button's last action, or with a null reference
				// when it has none.
				ActionListControl.DropActions(dragObject, ((ButtonItem)target).ActionList, actions.Count > 0 ? actions[actions.Count - 1] : null, CommandSender);
			}
			// The target is selected so its new actions or appearance show in the property pages.
			SelectWidget(pageWidget.GetWidget(target));
		}

		#endregion

		#region Mouse and keyboard

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Every press takes the focus, even with other buttons or no page, so key commands
			// reach the frame.
			Focus();
			if (pageWidget == null || e.Button != MouseButtons.Left)
			{
				return;
			}
			Point pagePoint = ToPage(e.Location);
			mouseDownPoint = e.Location;
			// Each press starts with no move, resize or pending drag.
			mouseMode = MouseMode.None;
			dragWidget = null;

			// A handle of the single selected widget starts a resize.
			Widget single = SingleSelection;
			if (single != null && IsEditAllowedOnCurPage())
			{
				// A handle hit on the single selected widget starts a resize before any hit
				// testing of other widgets.
				DragResize dr = single.IsDragResizePossible(pagePoint);
				if (dr != DragResize.None)
				{
					dragResize = dr;
					dragWidget = single;
					mouseMode = MouseMode.Resizing;
					return;
				}
			}

			Widget hit = pageWidget.GetWidgetAtPoint(pagePoint);
			if (hit == null)
			{
				// A click on empty page area selects the page itself.
				SelectWidget(null);
				return;
			}
			// Alt or Shift on a button or panel starts a drag of its actions or its appearance.
			if (ModifierKeys == Keys.Alt || ModifierKeys == Keys.Shift)
			{
				// The widget is remembered with mouseMode still None, so a later move can start a
				// drag-and-drop.
				dragWidget = hit;
			}
			// Control or Shift toggles the widget in the selection and never starts a move.
			if ((ModifierKeys & (Keys.Control | Keys.Shift)) != 0)
			{
				ToggleWidget(hit);
				return;
			}
			// Pressing on a widget already selected keeps the whole selection, so several items
			// can be moved together.
			if (selection.IndexOf(hit) < 0)
			{
				SelectWidget(hit);
			}
			// Alt stays a drag-and-drop only, and read-only pages never start a move.
			if (IsEditAllowedOnCurPage() && ModifierKeys != Keys.Alt)
			{
				dragWidget = hit;
				mouseMode = MouseMode.Moving;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// A pending drag starts once the mouse has gone 2 pixels from the press point;
			// dragWidget is cleared so one press starts at most one drag.
			if (e.Button == MouseButtons.Left && mouseMode == MouseMode.None && dragWidget != null &&
			    (Math.Abs(e.X - mouseDownPoint.X) >= 2 || Math.Abs(e.Y - mouseDownPoint.Y) >= 2))
			{
				DragObject dragObject = new DragObject(dragWidget.DataElement);
				dragWidget = null;
				dragObject.SetKeyState();
				// Only action and appearance drags start a drag-and-drop; other operations end the
				// pending drag without one.
				if (dragObject.DragOperation == DragOperation.ButtonActionReplace || dragObject.DragOperation == DragOperation.ButtonAppearanceReplace ||
				    dragObject.DragOperation == DragOperation.PanelAppearanceReplace)
				{
					DoDragDrop(dragObject, DragDropEffects.All);
				}
				return;
			}
			if (e.Button != MouseButtons.Left || mouseMode == MouseMode.None || dragWidget == null)
			{
				return;
			}
			if (mouseMode == MouseMode.Moving)
			{
				// The offset is the total since the press, not since the last move event; the
				// temporary offset is reset and the whole offset applied again each time.
				Point offset = new Point(e.X - mouseDownPoint.X, e.Y - mouseDownPoint.Y);
				if (Math.Abs(offset.X) < 2 && Math.Abs(offset.Y) < 2)
				{
					return;
				}
				// The mouse offset in page units; every moved item must stay on the page.
				Point pageOffset = new Point((int)Math.Round(offset.X / zoomFactor), (int)Math.Round(offset.Y / zoomFactor));
				selection.ResetTemporaryOffset();
				// After the reset, a refused offset leaves the selection at its start position
				// until an allowed offset comes.
				if (IsMoveAllowed(pageOffset))
				{
					selection.TemporarilyMoveBy(pageOffset, false);
				}
			}
			else
			{
				// The resize follows the snapped cursor position in page units for the grabbed
				// handle.
				Point pagePoint = ToPage(e.Location);
				pagePoint = new Point(Snap(pagePoint.X), Snap(pagePoint.Y));
				dragWidget.TemporarilyResizeBy(pagePoint, dragResize);
			}
			Invalidate();
		}

		/// <summary>
		/// Tested against the items' committed positions, so the offset is relative to where the
		/// drag began; any item that would leave the page entirely refuses the whole move.
		/// </summary>
		private bool IsMoveAllowed(Point pageOffset)
		{
			foreach (Item item in GetSelectedItems())
			{
				Rectangle moved = new Rectangle(item.Position, item.Dimension);
				moved.Offset(pageOffset);
				if (!PageRect.IntersectsWith(moved))
				{
					return false;
				}
			}
			return true;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			MouseMode mode = mouseMode;
			// The mode is cleared first so the repaint after release shows handles again.
			mouseMode = MouseMode.None;
			if (mode == MouseMode.None || dragWidget == null)
			{
				return;
			}
			Collection<Item> items = GetSelectedItems();
			Collection<Rectangle> bounds = new Collection<Rectangle>();
			int count = selection.GetWidgetCount();
			for (int i = 0; i < count; i++)
			{
				Widget widget = selection.GetWidget(i);
				Point location = widget.Location;
				if (mode == MouseMode.Moving && i == 0)
				{
					// The first item snaps to the grid; the others keep their distance to it.
					Point snapped = new Point(Snap(location.X), Snap(location.Y));
					for (int j = 0; j < count; j++)
					{
						Widget other = selection.GetWidget(j);
						other.TemporarilyMoveBy(new Point(snapped.X - location.X, snapped.Y - location.Y), false);
					}
				}
				// The rectangle is read after the snap shift so the committed bounds include it.
				bounds.Add(new Rectangle(selection.GetWidget(i).Location, selection.GetWidget(i).Size));
			}
			dragWidget = null;
			// The widgets take the committed values back from their items, or the old ones when
			// nothing changed.
			selection.ResetTemporaryOffset();
			for (int i = 0; i < count; i++)
			{
				Widget widget = selection.GetWidget(i);
				Item item = widget.DataElement as Item;
				// After a resize each widget reloads its dimension from its item.
				if (mode == MouseMode.Resizing && widget is ItemWidget && item != null)
				{
					(widget as ItemWidget).HandleDimensionChangedEvent(item);
				}
			}
			if (mode == MouseMode.Resizing && bounds.Count == 1)
			{
				// A resize at or below the widget minimum is dropped and the item keeps its old
				// size.
				if (bounds[0].Width <= ItemWidget.MIN_WIDTH || bounds[0].Height <= ItemWidget.MIN_HEIGHT)
				{
					Invalidate();
					return;
				}
			}
			// Items and bounds both follow the selection order, so they pair up; an unchanged
			// result submits nothing.
			ApplyBounds(items, bounds);
			Invalidate();
			RaiseSelectionChangedEvent();
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			// A double click opens label editing only for a single selection with a subscriber.
			if (SingleSelection != null && PerformLabelEdit != null)
			{
				PerformLabelEdit(this, EventArgs.Empty);
			}
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Arrow keys and Tab would otherwise be taken by the form for focus movement;
			// returning true delivers them to OnKeyDown.
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
				case Keys.Tab:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			// Control nudges by one grid interval, otherwise by one page unit.
			int step = e.Control && gridInterval > 0 ? (int)gridInterval : 1;
			int dx = 0;
			int dy = 0;
			switch (e.KeyCode)
			{
				case Keys.Left: dx = -step; break;
				case Keys.Right: dx = step; break;
				case Keys.Up: dy = -step; break;
				case Keys.Down: dy = step; break;
				case Keys.Tab:
					SelectNextItem();
					e.Handled = true;
					return;
				case Keys.F2:
					if (SingleSelection != null && PerformLabelEdit != null)
					{
						PerformLabelEdit(this, EventArgs.Empty);
					}
					e.Handled = true;
					return;
				default:
					// Other keys are left unhandled for the form.
					return;
			}
			// Arrow keys are marked handled even when nothing can move.
			e.Handled = true;
			Collection<Item> items = GetSelectedItems();
			if (!IsEditAllowedOnCurPage() || items.Count == 0)
			{
				return;
			}
			Collection<Rectangle> bounds = CurrentBounds(items);
			for (int i = 0; i < bounds.Count; i++)
			{
				Rectangle r = bounds[i];
				r.Offset(dx, dy);
				// If any item would leave the page entirely, the whole nudge is dropped.
				if (!PageRect.IntersectsWith(r))
				{
					return;
				}
				bounds[i] = r;
			}
			ApplyBounds(items, bounds);
		}

		#endregion

		#region Commands of the frame

		/// <summary>
		/// Takes the items out of a group and puts them on the page in its place. The group item is
		/// left behind, so this step cannot be undone.
		/// </summary>
		private class UngroupCommand : Command
		{
			private readonly GroupItem groupItem;
			private readonly Page page;

			public UngroupCommand(GroupItem groupItem, Page page)
			{
				this.groupItem = groupItem;
				this.page = page;
				// The fallback text is used when the resource string is missing.
				description = Program.RM.GetString("CommandUnGroupDescription") ?? "Ungroup";
			}

			public override bool IsUndoable
			{
				get { return false; }
			}

			/// <summary>
			/// Like the other item commands, the page is changed silently and then told in one go:
			/// the group left, its items came.
			/// </summary>
			public override bool Execute(object initiator)
			{
				// UnGroup runs silently; the events are sent afterwards in one batch.
				page.SuppressNotifications = true;
				Collection<Item> items = page.UnGroup(groupItem);
				page.SuppressNotifications = false;
				// A null result means the page did not ungroup, and nothing is notified.
				if (items == null)
				{
					return false;
				}
				if (Notify)
				{
					ItemListChangeEventArgs removed = new ItemListChangeEventArgs(
						ItemListChangeEventArgs.ChangeFlags.Removed, 1, new int[] { -1 }, new int[] { 0 }, new Item[] { groupItem });
					removed.Initiator = initiator;
					int[] indices = new int[items.Count];
					int[] order = new int[items.Count];
					Item[] added = new Item[items.Count];
					for (int i = 0; i < items.Count; i++)
					{
						// Indices are read from the page after the ungroup, where the items now
						// sit.
						indices[i] = page.IndexOf(items[i]);
						order[i] = i;
						added[i] = items[i];
					}
					ItemListChangeEventArgs addedArgs = new ItemListChangeEventArgs(
						ItemListChangeEventArgs.ChangeFlags.Added, items.Count, indices, order, added);
					addedArgs.Initiator = initiator;
					// Removal is announced before the additions, so listeners drop the group
					// before its items arrive.
					page.Notify(removed);
					page.Notify(addedArgs);
				}
				return true;
			}

			public override bool Undo()
			{
				return false;
			}

			public override bool Redo()
			{
				// Redo runs the ungroup again with the command as initiator.
				return Execute(this);
			}
		}

		/// <summary>
		/// Inserts new items: the paste under the insert's own description.
		/// </summary>
		private class ItemInsertCommand : MultiSelectItemPasteCommand
		{
			public ItemInsertCommand(Collection<Item> items, Item referenceItem, Page page, ProntoType originalProntoType)
				: base(items, referenceItem, page, originalProntoType)
			{
				// The insert description replaces the one set by the paste base constructor.
				description = Program.RM.GetString("CommandItemInsertCommandDescription");
			}
		}

		/// <summary>
		/// Changes the drawing order of one item; undo puts it back at its old place.
		/// </summary>
		private class ReorderCommand : Command
		{
			private readonly Item item;
			private readonly Page page;
			private readonly ReorderingOperation operation;
			/// <summary>
			/// Stays -1 until Execute has run, and Undo then does nothing.
			/// </summary>
			private int oldIndex = -1;

			public ReorderCommand(Item item, Page page, ReorderingOperation operation)
			{
				this.item = item;
				this.page = page;
				this.operation = operation;
				description = Program.RM.GetString("CommandItemReorderDescription") ?? "Reorder item";
			}

			public override bool Execute(object initiator)
			{
				// The old index is recorded on each execute; the command reports failure when
				// ReorderItem returns that same index.
				oldIndex = page.IndexOfIncludingDeleted(item);
				return page.ReorderItem(item, operation) != oldIndex;
			}

			public override bool Undo()
			{
				if (oldIndex < 0)
				{
					return false;
				}
				// The item is taken out and put back at its old index silently, then a single
				// Reordered event is sent.
				page.SuppressNotifications = true;
				page.RemoveItem(item);
				page.InsertItem(oldIndex, item);
				page.SuppressNotifications = false;
				if (Notify)
				{
					ItemListChangeEventArgs args = new ItemListChangeEventArgs(
						ItemListChangeEventArgs.ChangeFlags.Reordered, 1, new int[] { page.IndexOf(item) }, new Item[] { item });
					args.Initiator = this;
					page.Notify(args);
				}
				return true;
			}

			public override bool Redo()
			{
				// Redo reruns Execute, which records the old index again.
				return Execute(this);
			}
		}

		#endregion
	}
}
