/*
 * Coordinates the editor's docking panes inside an MDI main form and switches between a project
 * view (overview, properties, building blocks and one document pane per open page or activity) and
 * a database view (one database pane over the client area). Initialize must be called with the
 * main form before most other members, because it creates every fixed pane, stores the form in mf
 * and hooks the dock panel's change events. Page and activity panes are tracked in two
 * dictionaries: ShowPage and ShowActivity add to them, and the FormClosed handlers remove from
 * them. The dock panel's events keep ActiveDocument, ActiveContent and the selected-pane enum
 * current. Clipboard commands, property display and status bar updates are routed through that
 * shared state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Implements IDisposable so that the panes created in Initialize, and any open page and
    /// activity panes, are disposed together with the manager.
    /// </summary>
    public class ViewManager : IDisposable
    {
        #region Variable and Type Declarations

        /// <summary>
        /// Fallback client size. CalculateSizes uses both values, width and height, whenever the
        /// measured MDI client is narrower than MINIMUM_CLIENTAREA_WIDTH.
        /// </summary>
        private const int DEFAULT_CLIENTAREA_WIDTH = 1018;
        private const int DEFAULT_CLIENTAREA_HEIGHT = 634;
        private const int MINIMUM_CLIENTAREA_WIDTH = 800;

        public delegate void PageActivatedHandler(object sender, PageActivatedEventArgs args);
        /// <summary>
        /// Raised by PagePaneActivated and ActivityPaneActivated, and only for a pane that is still
        /// registered in pageDictionary or activityDictionary.
        /// </summary>
        public event PageActivatedHandler PageActivated;

        /// <summary>
        /// MDI client size measured once in Initialize. It is the base for minPropertiesPaneWidth.
        /// </summary>
        private Size sizeAvailableAtStart;
        /// <summary>
        /// Nullable so that the first CalculateSizes call computes the value, and every later
        /// resize keeps the value from start-up.
        /// </summary>
        private int? minPropertiesPaneWidth;

        /// <summary>
        /// The three fixed project-view panes are created in Initialize and disposed in Dispose.
        /// They are never replaced in between.
        /// </summary>
        private ProjectOverviewPane projectOverviewPane;
        private PropertiesPane propertiesPane;
        private BuildingBlocksPane buildingBlocksPane;
        /// <summary>
        /// Write it only through the ActiveSolution setter, which moves the ActiveProjectChanged
        /// subscription to the new solution.
        /// </summary>
        private Solution curActiveSolution;
        /// <summary>
        /// Holds one PagePane per Page. ShowPage reuses an existing entry instead of opening a
        /// second pane, and PagePaneClosed removes the entry when the pane closes.
        /// </summary>
        private Dictionary<Page, PagePane> pageDictionary;
        /// <summary>
        /// Holds one ActivityPane per Activity, maintained the same way by ShowActivity and
        /// ActivityPaneClosed.
        /// </summary>
        private Dictionary<Activity, ActivityPane> activityDictionary;

        /// <summary>
        /// The view in use. SwitchView changes it, and SetCurProjViewPane also forces it back to
        /// ProjectView whenever dock content becomes active.
        /// </summary>
        private ViewManager.EditorView curEditorView = EditorView.ProjectView;
        private bool disposed;

        private DatabasePane databasePane;
        /// <summary>
        /// Full client size after the default substitution but before the margins are subtracted.
        /// SwitchView and Resize pass it to the database pane.
        /// </summary>
        private Size sizeDatabasePane;

        /// <summary>
        /// Main form given to Initialize. It stays null before that call, and the status bar
        /// wrappers at the end check for this.
        /// </summary>
        private MainForm mf;

        /// <summary>
        /// Created in Initialize around propertiesPane. Every Show*Properties call and
        /// CommitUnsavedWork in the properties pane go through it.
        /// </summary>
        private PropertiesPaneController propertiesPaneController;

        /// <summary>
        /// Project-view pane treated as selected. It drives the rotation in SelectNextPane and
        /// decides which pane CommitUnsavedWork asks to save.
        /// </summary>
        private ProjectViewPane curProjViewPaneSel;

        /// <summary>
        /// Singleton read once in the constructor and used by NotifyUserPreference.
        /// </summary>
        private UserPreferences userPreferences;

        //The current active Editor document
        private PepDockContent activeContent;
        //The current active PepDockDocument
        private PepDockContent activeDocument;

        /// <summary>
        /// ProjectView shows the dock panel and its floating windows; DatabaseView hides them and
        /// shows databasePane. Switches that receive UnknownView only log an error.
        /// </summary>
        public enum EditorView
        {
            UnknownView,
            ProjectView,
            DatabaseView
        }

        #region events

        /// <summary>
        /// The current active Editor document.
        /// </summary>
        public PepDockContent ActiveDocument
        {
            // Kept in step with the dock panel by DockPanel_ActiveDocumentChanged. The close
            // handlers reset it to null when the pane being closed is the one stored here.
            get { return activeDocument; }
            set { activeDocument = value; }
        }

        #endregion

        /// <summary>
        /// Carries either a page or an activity. Each constructor sets one of the two fields and
        /// leaves the other null.
        /// </summary>
        public class PageActivatedEventArgs : EventArgs
        {
            private Page page;
            private Activity activity;

            public PageActivatedEventArgs(Activity activity)
            {
                this.activity = activity;
            }

            public PageActivatedEventArgs(Page page)
            {
                this.page = page;
            }

            public ElementType ElementType
            {
                get
                {
                    // The result depends only on page. Arguments built from an activity, or from a
                    // null page, report ElementType.Activity.
                    if (page != null)
                    {
                        return ElementType.Page;
                    }
                    else
                    {
                        return ElementType.Activity;
                    }
                }
            }

            public Page Page
            {
                get
                {
                    return page;
                }
            }

            public Activity Activity
            {
                get
                {
                    return activity;
                }
            }
        }

        /// <summary>
        /// Identifies a project-view pane. It is both the type of curProjViewPaneSel and the value
        /// each PepDockContent reports through ProjectViewPaneType.
        /// </summary>
        public enum ProjectViewPane
        {
            UnknownPane,
            ProjectOverviewPane,
            PagePane,
            ActivityPane,
            PropertiesPane,
            BuildingBlocksPane
        }

        //All the Database Custom Views
        public enum DatabaseViewPane
        {
            UnknownPane,
            MyDatabasePane,
            FactoryDatabasePane,
            OtherDatabasePane
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Only the dictionaries and preferences are set up here. The panes and mf stay null until
        /// Initialize runs.
        /// </summary>
        public ViewManager()
        {
            pageDictionary = new Dictionary<Page, PagePane>();
            activityDictionary = new Dictionary<Activity, ActivityPane>();
            userPreferences = UserPreferences.Instance;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Works on a copy of the Size struct, so the caller's value is unchanged. Example: a
        /// 640x480 client is under 800 wide, so it becomes 1018x634. That value is stored in
        /// sizeDatabasePane, and the 15 and 8 pixel margins then give 1003x626.
        /// </summary>
        private void CalculateSizes(Size sizeAvailable)
        {
            if (sizeAvailable.Width < MINIMUM_CLIENTAREA_WIDTH)
            {
                sizeAvailable.Width = DEFAULT_CLIENTAREA_WIDTH;
                sizeAvailable.Height = DEFAULT_CLIENTAREA_HEIGHT;
            }
            sizeDatabasePane = sizeAvailable;
            sizeAvailable.Width -= 15;
            sizeAvailable.Height -= 8;

            // Computed with integer arithmetic from the start-up width, not the current one.
            // Example: a start width of 1000 gives 38 * 1000 / 100 = 380, and that value is kept
            // for every later call.
            if (minPropertiesPaneWidth == null)
            {
                minPropertiesPaneWidth = 38 * sizeAvailableAtStart.Width / 100;
            }

            int nWidth1 = (sizeAvailable.Width - (int)minPropertiesPaneWidth) * 65 / 100;
            int nWidth2 = sizeAvailable.Width;
            int nWidth3 = (int)minPropertiesPaneWidth;

            int nHeight1 = sizeAvailable.Height * 60 / 100;
            int nHeight2 = sizeAvailable.Height;
        }

        /// <summary>
        /// Releases the database pane's resources before hiding it. SwitchView calls this when it
        /// returns to ProjectView.
        /// </summary>
        private void HideAllDatabaseViewPanes()
        {
            databasePane.CleanDbResources();
            databasePane.Hide();
        }

        private void ShowAllDatabaseViewPanes()
        {
            databasePane.Show();
        }

        /// <summary>
        /// Makes the database pane an MDI child of the main form, so it is shown inside the form's
        /// client area.
        /// </summary>
        private void SetMDIParent(Form parentForm)
        {
            databasePane.MdiParent = parentForm;
        }

        #region Public Interface

        #region IDispose

        /// <summary>
        /// Standard dispose pattern: release the panes, then tell the garbage collector that
        /// finalization is not needed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// On the first call with disposing true, this disposes the overview pane, each open
        /// activity and page pane, and then the properties, building blocks and database panes. The
        /// disposed flag makes every later call do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    projectOverviewPane.Dispose();

                    foreach (KeyValuePair<Activity, ActivityPane> pair in activityDictionary)
                    {
                        pair.Value.Dispose();
                    }

                    foreach (KeyValuePair<Page, PagePane> pair in pageDictionary)
                    {
                        pair.Value.Dispose();
                    }

                    propertiesPane.Dispose();
                    buildingBlocksPane.Dispose();
                    databasePane.Dispose();
                }
            }
            // Set even when disposing is false, so no later call releases the panes either.
            disposed = true;
        }

        #endregion

        /// <summary>
        /// The order of steps matters. mf is stored before InitializeRedockablePanels, which reads
        /// mf.DockPanel. The properties controller is built after its pane. The database pane is
        /// created hidden and only then attached as an MDI child. The dock panel handlers are
        /// attached last, once every pane exists. A null form only logs and returns, leaving the
        /// manager uninitialized.
        /// </summary>
        public void Initialize(MainForm parentForm)
        {
            if (parentForm == null)
            {
                // The assert receives a condition already known to be false, so it always reports
                // before the method returns.
                Common.Log.Assert(parentForm != null, "parentForm should not be null");
                return;
            }
            Common.Log.Assert(parentForm.IsMdiContainer, "The parentForm is not a MdiContainer");
            mf = parentForm;
            foreach (Control control in parentForm.Controls)
            {
                // Matches the exact MdiClient type, not derived types. If several MdiClient
                // controls were present, the last one would set the sizes.
                if (control.GetType() == typeof(MdiClient))
                {
                    sizeAvailableAtStart = new Size(control.Size.Width, control.Size.Height);
                    CalculateSizes(control.Size);
                }
            }

            projectOverviewPane = new ProjectOverviewPane(this);

            propertiesPane = new PropertiesPane(this);

            buildingBlocksPane = new BuildingBlocksPane(this);
            // At this point only the three fixed panes exist. DockPanelDeserialize maps saved
            // layout entries onto exactly these instances.
            InitializeRedockablePanels(false);

            propertiesPaneController = new PropertiesPaneController(propertiesPane);
            // Links the pane and its controller in both directions. The controller cannot be built
            // before the pane it wraps.
            propertiesPane.PropertiesPaneController = propertiesPaneController;

            databasePane = new DatabasePane(this);
            // Stays hidden until SwitchView changes to DatabaseView.
            databasePane.Visible = false;

            SetMDIParent(parentForm);

            buildingBlocksPane.Initialize();

            databasePane.Initialize();

            curEditorView = EditorView.ProjectView;
            curProjViewPaneSel = ProjectViewPane.ProjectOverviewPane;

            //If any new activeContent is set we notify the change
            parentForm.DockPanel.ActiveContentChanged += new EventHandler(DockPanelActiveContentChanged);
            // If any new document has been activated we notify the change
            parentForm.DockPanel.ActiveDocumentChanged += new EventHandler(DockPanel_ActiveDocumentChanged);

        }

        /// <summary>
        /// Callback for DockPanel.LoadFromXml. It turns a persisted type name back into the
        /// existing pane instance. Any other name, including saved page or activity documents,
        /// yields null, so those are not recreated from the layout file.
        /// </summary>
        private IDockContent DockPanelDeserialize(string target)
        {
            switch (target)
            {
                case "Zentevik.Pronto.Editor.ProjectOverviewPane":
                    return projectOverviewPane;
                case "Zentevik.Pronto.Editor.PropertiesPane":
                    return propertiesPane;
                case "Zentevik.Pronto.Editor.BuildingBlocksPane":
                    return buildingBlocksPane;

            }
            return null;
        }

        /// <summary>
        /// With reset false, the layout is loaded from panels.xml if that file exists; otherwise
        /// the default docking below is applied. With reset true, the file is deleted, every page
        /// and activity pane is closed, and the home page is opened. The default layout is then
        /// always applied.
        /// </summary>
        public void InitializeRedockablePanels(bool reset)
        {
            if (reset)
            {
                try
                {
                    // A failure is logged and not rethrown, so the reset continues. File.Delete
                    // does not throw when the file is already absent.
                    System.IO.File.Delete(System.IO.Path.Combine(Project.AppDataPath, "panels.xml"));
                }
                catch (Exception e)
                {
                    Zentevik.Pronto.Common.Log.Exception(e);
                }

                // Close all opened pages.
                PagePane[] copyPageCollection = new PagePane[this.pageDictionary.Values.Count];
                // The panes are closed from a copied array because each Close raises
                // PagePaneClosed, which removes the entry from pageDictionary. Enumerating the
                // dictionary itself while that happens would throw.
                this.pageDictionary.Values.CopyTo(copyPageCollection, 0);
                foreach (PagePane pane in copyPageCollection)
                {
                    pane.Close();
                }

                // Close all opened activities.
                ActivityPane[] copyActivityCollection = new ActivityPane[this.activityDictionary.Values.Count];
                // Same snapshot approach as for pages: ActivityPaneClosed removes entries from
                // activityDictionary while the panes are closed.
                this.activityDictionary.Values.CopyTo(copyActivityCollection, 0);
                foreach (ActivityPane pane in copyActivityCollection)
                {
                    pane.Close();
                }

                // Open home page
                this.ShowHomePage();

            }

            // The !reset test sends a reset to the default layout even if the delete above failed
            // and the file still exists.
            if (System.IO.File.Exists(System.IO.Path.Combine(Project.AppDataPath, "panels.xml")) && !reset)
            {
                try
                {
                    // If loading throws, the error is logged and the default layout in the else
                    // branch is not applied.
                    mf.DockPanel.LoadFromXml(System.IO.Path.Combine(Project.AppDataPath, "panels.xml"), new DeserializeDockContent(DockPanelDeserialize));
                }
                catch (Exception e)
                {
                    Zentevik.Pronto.Common.Log.Exception(e);
                }
            }
            else
            {
                // Default layout: building blocks at the bottom, overview on the left, properties
                // on the right, each side sized from the pane's AutoHidePortion. The portions are
                // read before docking, because a change of dock state sets the pane's
                // AutoHidePortion to the dock panel's portion for that side.
                mf.DockPanel.DockBottomPortion = buildingBlocksPane.AutoHidePortion;
                mf.DockPanel.DockRightPortion = propertiesPane.AutoHidePortion;
                mf.DockPanel.DockLeftPortion = projectOverviewPane.AutoHidePortion;
                // For each pane the order is: attach it to the dock panel, choose its side, then
                // show it.
                buildingBlocksPane.DockPanel = mf.DockPanel;
                buildingBlocksPane.DockState = DockState.DockBottom;
                buildingBlocksPane.Show();

                projectOverviewPane.DockPanel = mf.DockPanel;
                projectOverviewPane.DockState = DockState.DockLeft;
                projectOverviewPane.Show();

                propertiesPane.DockPanel = mf.DockPanel;
                propertiesPane.DockState = DockState.DockRight;
                propertiesPane.Show();

                mf.DockPanel.UpdateDockWindowZOrder(System.Windows.Forms.DockStyle.Bottom, true);
            }
        }

        /// <summary>
        /// Recomputes sizes from the MDI client the same way Initialize does, without remeasuring
        /// the start size. Only while the database view is showing is the new size pushed to the
        /// database pane.
        /// </summary>
        public void Resize(Form parentForm)
        {
            if (parentForm == null)
            {
                Common.Log.Assert(parentForm != null, "parentForm should not be null");
                return;
            }
            Common.Log.Assert(parentForm.IsMdiContainer, "The parentForm is not a MdiContainer");

            foreach (Control control in parentForm.Controls)
            {
                if (control.GetType() == typeof(MdiClient))
                {
                    CalculateSizes(control.Size);
                }
            }

            if (CurrentView == EditorView.DatabaseView)
            {
                databasePane.SetNewSize(this.sizeDatabasePane);
            }
        }
        
        /// <summary>
        /// The solution is stored first, which moves the ActiveProjectChanged subscription; a null
        /// solution stops there. Only ProjectView refreshes the panes: it enables them, rebuilds
        /// the overview tree, activates the overview pane, and loads the project database into the
        /// building blocks pane. In DatabaseView or UnknownView only the solution is stored.
        /// </summary>
        public void UpdateViews(Solution solution)
        {
            ActiveSolution = solution;
            if (ActiveSolution == null)
            {
                return;
            }
            switch (curEditorView)
            {
                case EditorView.ProjectView:
                    projectOverviewPane.Enabled = true;
                    projectOverviewPane.BuildTree();

                    propertiesPane.Enabled = true;
                    buildingBlocksPane.Enabled = true;

                    projectOverviewPane.Activate();
                    // pass project number to building blocks
                    curProjViewPaneSel = ProjectViewPane.ProjectOverviewPane;
                    buildingBlocksPane.InitProjectdatabase();
                    break;

                case EditorView.UnknownView:
                case EditorView.DatabaseView:
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// True only when the active document is an ActivityPane. An activity pane that is open but
        /// not active does not count.
        /// </summary>
        public bool IsActivityViewVisible()
        {
            return this.ActivityPane != null;
        }

        /// <summary>
        /// The panes are collected into a list before any is closed, because each close handler
        /// removes its entry from a dictionary. Afterwards the fixed panes are disabled, the
        /// selection is cleared, and ActiveSolution is set to null, which unsubscribes from the old
        /// solution. The controller is reset last.
        /// </summary>
        public void CloseSolution()
        {
            projectOverviewPane.Clear();
            projectOverviewPane.Enabled = false;

            List<PepDockContent> windows = new List<PepDockContent>();
            foreach (KeyValuePair<Page, PagePane> pair in pageDictionary)
            {
                windows.Add(pair.Value);
            }
            foreach (KeyValuePair<Activity, ActivityPane> pair in activityDictionary)
            {
                windows.Add(pair.Value);
            }
            foreach (PepDockContent window in windows)
            {
                window.Close();
            }

            propertiesPane.Enabled = false;

            buildingBlocksPane.CleanUpProjectdatabase();
            buildingBlocksPane.Enabled = false;

            curProjViewPaneSel = ProjectViewPane.UnknownPane;

            ActiveSolution = null;

            propertiesPaneController.Reset();
        }

        #region Public EditorView Specific

        /// <summary>The switch of view is independent of the type of element being currently displayed inside the panes.</summary>
        public void SwitchView(EditorView viewtype)
        {
            // Asking for the current view returns at once, so it does not commit work, sync the
            // database or refresh menus.
            if (viewtype == curEditorView)
            {
                return;
            }

            switch (viewtype)
            {
                case EditorView.DatabaseView:
                    // Must run while curEditorView is still ProjectView. CommitUnsavedWork does
                    // nothing in any other view, and the view only changes further down.
                    CommitUnsavedWork();

                    if (!databasePane.Enabled)
                    {
                        databasePane.Enabled = true;
                    }

                    if (ActiveProject != null)
                    {
                        ActiveProject.DbSyncManager.SyncDatabaseAndProject(true, true);
                    }

                    // Clears the status fields and turns the switch button into an offer to go
                    // back to the project view.
                    if (mf != null)
                    {
                        mf.ResetStatusLocation();
                        mf.ResetStatusDimension();
                        mf.SetStatusLabel("");
                        String label = Program.RM.GetString("switchToProjectText");
                        System.Drawing.Image image = Properties.Resources.project;
                        mf.SetSwitchViewTextAndImage(label, image);
                    }

                    // The dock panel and every floating window are hidden, so only the database
                    // pane remains visible.
                    mf.DockPanel.Visible = false;

                    foreach (FloatWindow floatWindow in mf.DockPanel.FloatWindows)
                    {
                        floatWindow.Hide();
                    }
                    ShowAllDatabaseViewPanes();

                    curEditorView = EditorView.DatabaseView;

                    // Resizes the pane after it is shown, using the full client size saved by
                    // CalculateSizes.
                    databasePane.SetNewSize(sizeDatabasePane);
                    break;

                case EditorView.ProjectView:
                    // The view is set first. SetStatusBarFields is then only called when the
                    // active document implements IPageView.
                    curEditorView = EditorView.ProjectView;
                    if (this.mf.DockPanel.ActiveDocument != null)
                    {
                        IPageView activeDoc = this.mf.DockPanel.ActiveDocument as IPageView;
                        if (activeDoc != null)
                        {
                            activeDoc.SetStatusBarFields();
                        }
                    }

                    if (mf != null)
                    {
                        String label = Program.RM.GetString("switchToDatabaseText");
                        System.Drawing.Image image = Properties.Resources.databaseMyDb;
                        mf.SetSwitchViewTextAndImage(label, image);
                    }
                    // Releases the database resources before the dock panel and the floating
                    // windows are made visible again.
                    HideAllDatabaseViewPanes();
                    mf.DockPanel.Visible = true;

                    FloatWindow[] floatWindows = new FloatWindow[(mf.DockPanel.FloatWindows).Count];
                    (mf.DockPanel.FloatWindows).CopyTo(floatWindows, 0);

                    foreach (FloatWindow floatWindow in floatWindows)
                    {
                        floatWindow.Visible = true;
                    }                        
                    break;

                // Logs the error and leaves curEditorView unchanged. The menus and toolbar are
                // still refreshed below.
                case EditorView.UnknownView:
                default:
                    Common.Log.Error("Default case reached with value " + viewtype);
                    break;
            }
            // Runs after every switch except the early return for the same view, so that menu and
            // toolbar state matches the new view.
            if (mf != null)
            {
                mf.UpdateMenuAndToolbar();
            }
        }

        /// <summary>
        /// Toggles between the two views. UnknownView is logged and left as it is.
        /// </summary>
        public void SwitchViews()
        {
            switch (curEditorView)
            {
                case EditorView.DatabaseView:
                    SwitchView(EditorView.ProjectView);
                    break;
                case EditorView.ProjectView:
                    SwitchView(EditorView.DatabaseView);
                    break;
                case EditorView.UnknownView:
                default:
                    Common.Log.Error("Default case reached with value " + curEditorView);
                    break;
            }
        }

        /// <summary>
        /// A null device does nothing. Otherwise the view changes to the database (a no-op if it is
        /// already showing), and then the device's functions are shown.
        /// </summary>
        public void SwitchToComponentFunctionView(Device device)
        {
            if (device == null)
            {
                return;
            }

            this.SwitchView(EditorView.DatabaseView);
            this.databasePane.SwitchToFunctionsView(device);
        }

		#endregion

		#region Public ProjectView Specific

		/// <summary>
		/// Always moves to the project view first. The page and activity cases act only when the
		/// active document is that kind of pane; otherwise nothing is activated and
		/// curProjViewPaneSel keeps its previous value.
		/// </summary>
		public void SelectPane(ProjectViewPane pane)
		{
			if (curEditorView != EditorView.ProjectView)
			{
				SwitchView(EditorView.ProjectView);
			}

			switch (pane)
			{
				case ProjectViewPane.ActivityPane:
					if (this.ActivityPane != null)
					{
						this.ActivityPane.Activate();
						curProjViewPaneSel = ProjectViewPane.ActivityPane;
					}
					break;

				case ProjectViewPane.BuildingBlocksPane:
					buildingBlocksPane.Activate();
					curProjViewPaneSel = ProjectViewPane.BuildingBlocksPane;
					break;

				case ProjectViewPane.PagePane:
					if (this.PagePane != null)
					{
						this.PagePane.Activate();
						curProjViewPaneSel = ProjectViewPane.PagePane;
					}
					break;

				case ProjectViewPane.ProjectOverviewPane:
					projectOverviewPane.Activate();
					curProjViewPaneSel = ProjectViewPane.ProjectOverviewPane;
					break;

				case ProjectViewPane.PropertiesPane:
					propertiesPane.Activate();
					curProjViewPaneSel = ProjectViewPane.PropertiesPane;
					break;

				case ProjectViewPane.UnknownPane:
				default:
					Common.Log.Error("Default case reached with value " + pane);
					break;
			}
		}

		/// <summary>
		/// Cycles the project-view focus. From the overview it goes to the active page pane, else
		/// the active activity pane, else the properties pane. From a page or activity pane it goes
		/// to properties, then building blocks, then back to the overview. An unknown selection
		/// restarts at the overview. In the database view nothing happens.
		/// </summary>
		public void SelectNextPane()
		{
			switch (curEditorView)
			{
				case EditorView.ProjectView:
					switch (curProjViewPaneSel)
					{
						case ProjectViewPane.ProjectOverviewPane:
							curEditorView = EditorView.ProjectView;
							if (this.PagePane != null)
							{
								this.PagePane.Activate();
								curProjViewPaneSel = ProjectViewPane.PagePane;
							}
							else if (this.ActivityPane != null)
							{
								this.ActivityPane.Activate();
								curProjViewPaneSel = ProjectViewPane.ActivityPane;
							}
							else
							{
								this.PropertiesPane.Activate();
								curProjViewPaneSel = ProjectViewPane.PropertiesPane;
							}
							break;

						case ProjectViewPane.PagePane:
						case ProjectViewPane.ActivityPane:
							curEditorView = EditorView.ProjectView;
							propertiesPane.Activate();
							curProjViewPaneSel = ProjectViewPane.PropertiesPane;
							break;

						case ProjectViewPane.PropertiesPane:
							buildingBlocksPane.Activate();
							curEditorView = EditorView.ProjectView;
							curProjViewPaneSel = ProjectViewPane.BuildingBlocksPane;
							break;

						case ProjectViewPane.BuildingBlocksPane:
							projectOverviewPane.Activate();
							curEditorView = EditorView.ProjectView;
							curProjViewPaneSel = ProjectViewPane.ProjectOverviewPane;
							break;

						case ProjectViewPane.UnknownPane:
						default:
							Common.Log.Error("Default case reached with value " + curProjViewPaneSel);
							SelectPane(ProjectViewPane.ProjectOverviewPane);
							break;
					}
					break;

				case EditorView.DatabaseView:
					break;

				case EditorView.UnknownView:
				default:
					Common.Log.Error("Default case reached with value " + curEditorView);
					break;
			}
		}


		#endregion
		
		#region Public Query Methods

		/// <summary>
		/// Only the active document is asked. A null activity, no active document, or an active
		/// document that is not a PepDockDocument all give false.
		/// </summary>
		public bool IsActivityDisplayed(Activity activity)
		{
			if (activity == null)
			{				
				return false;
			}

			if (this.mf.DockPanel.ActiveDocument != null)
			{
				PepDockDocument activeDoc = this.mf.DockPanel.ActiveDocument as PepDockDocument;

				if (activeDoc != null)
				{
					return activeDoc.IsActivityDisplayed(activity);
				}
			}

			return false;
		}

		/// <summary>
		/// Checks whether the page has an open pane, active or not, by scanning the keys with ==. A
		/// null page gives false, because dictionary keys cannot be null.
		/// </summary>
		public bool IsPageDisplayed(Page page)
		{
			foreach (KeyValuePair<Page, PagePane> pair in pageDictionary)
			{
				if (pair.Key == page)
				{
					return true;
				}
			}

			return false;
		}
		#endregion

        #region Public PropertiesPane Specific

        /// <summary>
        /// Reads the solution from SolutionManager.Instance rather than from the ActiveSolution
        /// property.
        /// </summary>
        public void ShowSolution()
        {
            propertiesPaneController.RefreshPane(SolutionManager.Instance.ActiveSolution);
        }

        /// <summary>
        /// The project is loaded on demand. If it is already active, its system activity pane is
        /// opened directly. Otherwise the project is only made active, and
        /// ActiveSolution_ActiveProjectChanged opens that pane when the solution raises
        /// ActiveProjectChanged. In both cases the properties pane shows the system activity.
        /// </summary>
        public void ShowProject(Project project)
        {
			if (!project.Loaded)			
			{
				project.Load();
			}

			if (ActiveSolution.ActiveProject == project)
			{
                ShowActivity(project.GetSystemActivity(), false);
			}
			else
			{
				ActiveSolution.ActiveProject = project;
			}
			propertiesPaneController.RefreshPane(project.GetSystemActivity());

        }

        /// <summary>
        /// The containing project is made active first. Macro activities are only shown in the
        /// properties pane and never get a document pane. Otherwise an existing pane is refreshed,
        /// or a new one is laid out for the active project's ProntoType, filled, registered, shown
        /// as a document and hooked to the close and activation handlers. Either way the pane is
        /// activated at the end.
        /// </summary>
        public void ShowActivity(Activity activity, bool retainselection)
        {
			ActiveSolution.ActiveProject = ActiveSolution.GetProjectContainingActivity(activity);
            if (activity.Type == ActivityType.Macro)
            {
                propertiesPaneController.RefreshPane(activity as MacroActivity);
                return;
            }
            ActivityPane panel;
			if (!activityDictionary.TryGetValue(activity, out panel))
			{
				panel = new ActivityPane(this, this.mf.DockPanel, activity);
                panel.SetActivityLayout(SolutionManager.Instance.ActiveProject.ProntoType);
                panel.ShowActivity(retainselection);
				activityDictionary.Add(activity, panel);
				panel.Show(mf.DockPanel, DockState.Document);
				
				panel.FormClosed += new FormClosedEventHandler(ActivityPaneClosed);
				panel.Activated += new EventHandler(ActivityPaneActivated);
			}
			else
			{
                panel.ShowActivity(retainselection);
			}
			panel.Activate();
        }

        /// <summary>
        /// Macro activities are skipped here. ShowActivity already shows them in the properties
        /// pane.
        /// </summary>
        public void ShowActivityProperties(Activity activity)
        {
            if (activity.Type == ActivityType.Macro)
            {
                return;
            }
            propertiesPaneController.RefreshPane(activity);
        }


        /// <summary>
        /// Works like ShowActivity: an existing pane is refreshed with ShowPage; a new pane is
        /// shown as a document, set up for the active project's ProntoType, registered and hooked
        /// to the handlers.
        /// </summary>
        public void ShowPage(Page page)
        {
			ActiveSolution.ActiveProject = ActiveSolution.GetProjectContainingPage(page);
            PagePane panel;
            if (!pageDictionary.TryGetValue(page, out panel))
            {
                panel = new PagePane(this, this.mf.DockPanel, page);
                panel.Show(mf.DockPanel, DockState.Document);
                panel.ProjectOpened(SolutionManager.Instance.ActiveProject.ProntoType);
                pageDictionary.Add(page, panel);

                panel.FormClosed += new FormClosedEventHandler(PagePaneClosed);
                panel.Activated += new EventHandler(PagePaneActivated);
            }
            else
            {
                panel.ShowPage(page);
            }
            panel.Activate();
        }

        // Display MacroCategory Properties in the Properties Pane
        public void ShowMacroCategory(MacroCategory macroCategory)
        {
			// Makes the project that owns the category active before its properties are shown.
			ActiveSolution.ActiveProject = ActiveSolution.GetProjectContainingMacroCategory(macroCategory);
            propertiesPaneController.RefreshPane(macroCategory);
        }

        // Display Macro Properties in the Properties Pane
        public void ShowMacro(Macro macro)
        {
			// Makes the project that owns the macro active before its properties are shown.
			ActiveSolution.ActiveProject = ActiveSolution.GetProjectContainingMacro(macro);
            propertiesPaneController.RefreshPane(macro);
        }

        public void ShowPageProperties(Page page)
        {
            propertiesPaneController.RefreshPane(page);
        }

        /// <summary>
        /// The whole collection of items is handed to the properties controller as one selection.
        /// </summary>
        public void ShowItemProperties(System.Collections.ObjectModel.Collection<Item> items)
        {
            propertiesPaneController.RefreshPane(items);
        }

        public void ShowHardKeyProperties(HardKey key)
        {
            propertiesPaneController.RefreshPane(key);
        }

		public void ShowFirmKeyProperties(FirmKey fKey,HardKey hKey)
		{
			propertiesPaneController.RefreshPane(fKey,hKey);
		}

        public void ShowRotaryProperties(RotaryKey rKey)
        {
            propertiesPaneController.RefreshPane(rKey);
        }


        #endregion

        #region Public ProjectView Specific

        /// <summary>
        /// All four conditions must hold, in this order. Short-circuiting means ActiveContent is
        /// only asked when it is set. ActiveContent follows the dock panel's active content through
        /// SetCurProjViewPane, so the command targets the pane that last had focus.
        /// </summary>
        public bool IsCutAllowed()
        {
            return (CurrentView == EditorView.ProjectView
                && ActiveProject != null
                && ActiveContent != null
                && ActiveContent.IsCutAllowed());
        }

        /// <summary>
        /// Checks only view, project and content, not IsCutAllowed. The content pane decides what a
        /// cut does there.
        /// </summary>
        public void PerformCut()
        {
            if (CurrentView == EditorView.ProjectView
                && ActiveProject != null
                && ActiveContent != null)
            {
                ActiveContent.PerformCut();
            }
        }


        public bool IsCopyAllowed()
        {
            return (CurrentView == EditorView.ProjectView
                && ActiveProject != null
                && ActiveContent != null
                && ActiveContent.IsCopyAllowed());
        }

        public void PerformCopy()
        {
            if (CurrentView == EditorView.ProjectView
                && ActiveProject != null
                && ActiveContent != null)
            {
                ActiveContent.PerformCopy();
            }
        }


        /// <summary>
        /// Same gate as cut and copy, but the content type is passed through so the pane can accept
        /// or reject that kind of clipboard data.
        /// </summary>
        public bool IsPasteAllowed(ClipboardContentType contentType)
        {
            return (CurrentView == EditorView.ProjectView
                && ActiveProject != null
                && ActiveContent != null
                && ActiveContent.IsPasteAllowed(contentType));
        }

        public void PerformPaste()
        {
            if (CurrentView == EditorView.ProjectView
                && ActiveProject != null
                && ActiveContent != null)
            {
                ActiveContent.PerformPaste();
            }
        }


        /// <summary>
        /// Delete follows the same pattern: the three shared conditions, then the pane's own
        /// IsDeleteAllowed.
        /// </summary>
        public bool IsDeleteAllowed()
        {
            return (CurrentView == EditorView.ProjectView
                && ActiveProject != null
                && ActiveContent != null
                && ActiveContent.IsDeleteAllowed());
        }

        public void PerformDelete()
        {
            if (CurrentView == EditorView.ProjectView
                && ActiveProject != null
                && ActiveContent != null)
            {
                ActiveContent.PerformDelete();
            }
        }


        #endregion

        /// <summary>
        /// Save the content of the property page
        /// </summary>
        public void CommitUnsavedWork()
        {
            // Only the properties pane and the building blocks pane are asked to save, and only in
            // the project view with an active project. Any other selected pane, or any other view,
            // leaves nothing to commit.
            if (CurrentView == EditorView.ProjectView && ActiveProject != null)
            {
                switch (curProjViewPaneSel)
                {
                    case ProjectViewPane.PropertiesPane:
                        propertiesPaneController.CommitUnsavedWork();
                        break;

                    case ProjectViewPane.BuildingBlocksPane:
                        buildingBlocksPane.CommitUnsavedWork();
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Marks the properties pane as selected, so a later CommitUnsavedWork, for example when
        /// switching to the database view, saves the label through the controller.
        /// </summary>
        public void EnableLabelEdit()
        {
            propertiesPaneController.ActivateLabelEdit();
            curProjViewPaneSel = ProjectViewPane.PropertiesPane;
        }

        /// <summary>
        /// An ActivityPane as active document is tried first, then a PagePane. Any other active
        /// document is ignored.
        /// </summary>
        public void SetTempLabel(string tempLabel)
        {
            IDockContent content = this.mf.DockPanel.ActiveDocument;
            ActivityPane ap = content as ActivityPane;
            if (ap != null)
            {
                ap.SetTempLabelOnItem(tempLabel);
            }
            else
            {
                PagePane pp = content as PagePane;
                if (pp != null)
                {
                    pp.SetTempLabelOnItem(tempLabel);
                }
            }
        }

		/// <summary>
		/// Only a page with an open pane is updated. Any exception, including the one a null page
		/// causes in TryGetValue, is caught and ignored.
		/// </summary>
		public void SetTempLabel(Page page, string tempLabel)
		{
			try
			{
				PagePane panel;
				if (pageDictionary.TryGetValue(page, out panel))
				{
					panel.SetTempLabelOnItem(tempLabel);				
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Activity counterpart of the page overload, with the same lookup and the same handling of
		/// exceptions.
		/// </summary>
		public void SetTempLabel(Activity activity, string tempLabel)
		{
			try
			{
				ActivityPane panel;
				if (activityDictionary.TryGetValue(activity, out panel))
				{
					panel.SetTempLabelOnItem(tempLabel);				
				}
			}
			catch
			{
			}
		}

        /// <summary>
        /// Moves to the next widget only in an active document that is a PepDockDocument. Otherwise
        /// nothing happens.
        /// </summary>
        public void SelectNextWidgetinView()
        {
            if (this.mf.DockPanel.ActiveDocument != null)
            {
                PepDockDocument activeDoc = this.mf.DockPanel.ActiveDocument as PepDockDocument;

                if (activeDoc != null)
                {
                    activeDoc.SelectNextWidget();
                }
            }
        }

        /// <summary>
        /// The channel macro dialog opens only when the active document is a page pane that allows
        /// channel macros. With no active page pane an error is logged instead.
        /// </summary>
        public void OnKeyF8Pressed()
        {
            if (this.PagePane != null)
            {
                if (this.PagePane.IsChannelMacroAllowed())
                {
                    propertiesPaneController.ShowChannelMacroDlg();
                }
            }
            else
            {
                Common.Log.Error("ViewManager.OnKeyF8Pressed() while no PagePane activated");
            }
        }

        /// <summary>
        /// This and the three methods that follow forward a temporary geometry change to the active
        /// page pane. They do nothing when the active document is not a page.
        /// </summary>
        public void TemporarilyChangeWidth(int newWidth)
        {
            if (this.PagePane != null)
            {
                this.PagePane.TemporarilyChangeWidth(newWidth);
            }
        }

        public void TemporarilyChangeHeight(int newHeight)
        {
            if (this.PagePane != null)
            {
                this.PagePane.TemporarilyChangeHeight(newHeight);
            }
        }

        public void TemporarilyChangeXPosition(int newXPos)
        {
            if (this.PagePane != null)
            {
                this.PagePane.TemporarilyChangeXPosition(newXPos);
            }
        }

        public void TemporarilyChangeYPosition(int newYPos)
        {
            if (this.PagePane != null)
            {
                this.PagePane.TemporarilyChangeYPosition(newYPos);
            }
        }

        /// <summary>
        /// SelectPane makes sure the project view is showing before the gallery tab is selected and
        /// the item shown.
        /// </summary>
        public void ShowGalleryItem(GalleryItemType galleryItemType)
        {
            this.SelectPane(ProjectViewPane.BuildingBlocksPane);
            GraphicGalleryPage galleryPage = this.buildingBlocksPane.GalleryPage;
            this.buildingBlocksPane.SelectTabPage(galleryPage);
            galleryPage.ShowGalleryItem(galleryItemType);

        }

        // Display Database
        public void ShowDatabase(DatabaseViewTabs databaseView)
        {
            // The view is switched before the tab is chosen, because the database pane is only
            // visible in the database view.
            SwitchView(EditorView.DatabaseView);
            databasePane.SelectDatabaseView(databaseView);
        }

        /// <summary>
        /// Setting this pane activated and selecting equipment control and code tab
        /// If the current configuration is already opened then it flash the configuration
        /// </summary>
        public void ShowEquipmentAndCodes()
        {
            this.SelectPane(ProjectViewPane.BuildingBlocksPane);

            EquipmentsAndCodesPage equipmentAndCodesDetailPage = this.buildingBlocksPane.EquipmentAndCodesPage;
            bool flash = false;
            // Evaluated before SelectTabPage, because after that call the tab is always the
            // selected one and the flash could no longer tell the cases apart.
            if (this.buildingBlocksPane.SelectedTab == equipmentAndCodesDetailPage)
            {
                flash = true;
            }

            this.buildingBlocksPane.SelectTabPage(equipmentAndCodesDetailPage);

            if (flash)
            {
                this.buildingBlocksPane.Flash();
            }
        }

        /// <summary>
        /// Does nothing without an active project or a system activity. Otherwise the system
        /// activity is selected in the overview tree, the properties pane gets focus, and the
        /// requested tab is opened.
        /// </summary>
        public void ShowSystemProperties(SystemPropertyPage systemProperty)
        {
            if (ActiveProject == null)
                return;

            SystemActivity systemActivity = ActiveProject.GetSystemActivity();
            if (systemActivity != null)
            {
                projectOverviewPane.SelectActivity(systemActivity);
                SelectPane(ProjectViewPane.PropertiesPane);
                propertiesPaneController.ShowSystemActivityTab(systemProperty);
            }
        }


        /// <summary>
        /// Shows page index 0 of the system activity. Whether the page is already open is checked
        /// before the tree selection, which may open it. Only an already open page is flashed,
        /// through the active page pane.
        /// </summary>
        public void ShowSystemPage()
        {
            if (ActiveProject == null)
				return;

			SystemActivity systemActivity = ActiveProject.GetSystemActivity();
            if (systemActivity == null)
				return;

			Page page = systemActivity.GetPage(0);
            if (page != null)
            {
                bool flash = false;
                if (IsPageDisplayed(page))
                {
                    flash = true;
                }
                projectOverviewPane.SelectPage(page);
                if (flash)
                {
                    this.PagePane.Flash();
                }
            }
        }

        /// <summary>
        /// Same steps as ShowSystemPage, applied to the first page of the home activity. The reset
        /// path of InitializeRedockablePanels calls this method.
        /// </summary>
        public void ShowHomePage()
        {
            if (ActiveProject == null)
                return;

            HomeActivity homeActivity = ActiveProject.GetHomeActivity();
            if (homeActivity == null) return;
            Page page = homeActivity.GetPage(0);
            if (page != null)
            {
                bool flash = false;
                if (IsPageDisplayed(page))
                {
                    flash = true;
                }
                projectOverviewPane.SelectPage(page);
                if (flash)
                {
                    this.PagePane.Flash();
                }
            }
        }

        /// <summary>
        /// Switches to the project view, where the building blocks pane lives, before opening the
        /// extender dialog.
        /// </summary>
        public void ShowExtenders()
        {
            SwitchView(EditorView.ProjectView);
            this.buildingBlocksPane.OpenConfigureExtenderDialog();
        }

        /// <summary>
        /// Reports an ActionIcons preference change, with this manager as the sender.
        /// </summary>
        public void NotifyUserPreference()
        {
            userPreferences.Notify(this, UserPreferences.ChangedPreference.ActionIcons);
        }

        /// <summary>
        /// Closes from a snapshot, because PagePaneClosed removes entries while the loop runs.
        /// Layout of the dock panel and the properties pane is suspended so they do not lay out
        /// again after every single close. Uses MainForm.Instance rather than mf.
        /// </summary>
        public void CloseAllPagePanes()
        {
            PagePane[] copyCollection = new PagePane[this.pageDictionary.Count];
            this.pageDictionary.Values.CopyTo(copyCollection, 0);

            MainForm.Instance.DockPanel.SuspendLayout();
            this.PropertiesPane.SuspendLayout();

            foreach (PagePane pane in copyCollection)
            {
                pane.Close();
            }

            MainForm.Instance.DockPanel.ResumeLayout();
            this.PropertiesPane.ResumeLayout();
        }

        /// <summary>
        /// Same approach as CloseAllPagePanes, applied to activity panes and activityDictionary.
        /// </summary>
        public void CloseAllActivityPanes()
        {
            ActivityPane[] copyCollection = new ActivityPane[this.activityDictionary.Count];
            this.activityDictionary.Values.CopyTo(copyCollection, 0);

            MainForm.Instance.DockPanel.SuspendLayout();
            this.PropertiesPane.SuspendLayout();

            foreach (ActivityPane pane in copyCollection)
            {
                pane.Close();
            }
            MainForm.Instance.DockPanel.ResumeLayout();
            this.PropertiesPane.ResumeLayout();
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Zoom of the active document if it implements IPageView, otherwise ZoomMode.Unknown.
        /// </summary>
        public ZoomMode Zoom
        {
            get
            {
                if (this.mf.DockPanel.ActiveDocument != null)
                {
                    IPageView pageView = this.mf.DockPanel.ActiveDocument as IPageView;
                    if (pageView != null)
                    {
                        return pageView.Zoom;
                    }
                }
                return ZoomMode.Unknown;
            }
        }

        public Solution ActiveSolution
        {
            get
            {
                return curActiveSolution;
            }
            // Unsubscribes from the old solution before storing the new one, so at most one
            // solution notifies this manager. Removing a freshly built delegate works because
            // delegates compare equal by target and method.
            private set
            {
                if (curActiveSolution != null)
                {
                    curActiveSolution.ActiveProjectChanged -= new Solution.ActiveProjectChangedEventHandler(ActiveSolution_ActiveProjectChanged);
                }
                curActiveSolution = value;
                if (curActiveSolution != null)
                {
                    curActiveSolution.ActiveProjectChanged += new Solution.ActiveProjectChangedEventHandler(ActiveSolution_ActiveProjectChanged);
                }
            }
        }

        /// <summary>
        /// Null whenever no solution is set, which is why the clipboard gates check it.
        /// </summary>
        public Project ActiveProject
        {
            get
            {
                if (ActiveSolution != null)
                {
                    return ActiveSolution.ActiveProject;
                }
                return null;
            }
        }

        public EditorView CurrentView
        {
            get
            {
                return curEditorView;
            }
        }

        public ProjectViewPane CurrentProjViewPanel
        {
            get
            {
                return curProjViewPaneSel;
            }
        }

        // Project view panes

        public ProjectOverviewPane ProjectOverviewPane
        {
            get
            {
                return projectOverviewPane;
            }
        }

        /// <summary>
        /// Returns the active document only when it is a PagePane, not just any open page pane.
        /// Many members therefore treat a non-null result as "a page is active".
        /// </summary>
        public PagePane PagePane
        {
            get
            {
                if (this.mf.DockPanel.ActiveDocument != null)
                {
                    return this.mf.DockPanel.ActiveDocument as PagePane;
                }
                return null;
            }
        }

        /// <summary>
        /// Same rule for activities: null unless the active document is an ActivityPane.
        /// </summary>
        public ActivityPane ActivityPane
        {
            get
            {
                if (this.mf.DockPanel.ActiveDocument != null)
                {
                    return this.mf.DockPanel.ActiveDocument as ActivityPane;
                }
                return null;
            }
        }

        public PropertiesPane PropertiesPane
        {
            get
            {
                return propertiesPane;
            }
        }

        public BuildingBlocksPane BuildingBlocksPane
        {
            get
            {
                return buildingBlocksPane;
            }
        }

        public DatabasePane DatabasePane
        {
            get
            {
                return databasePane;
            }
        }

        /// <summary>The current active Editor document.</summary>
        public PepDockContent ActiveContent
        {
            get { return activeContent; }
            // Set only by SetCurProjViewPane, and reset to null by the close handlers when the
            // closing pane is the one stored.
            private set { activeContent = value; }
        }

        #endregion

        #region Private Event handlers

        /// <summary>
        /// Unregisters the closed pane and detaches both handlers. It also clears ActiveDocument
        /// and ActiveContent if they point to this pane, so later commands never reach it. Any
        /// exception during this cleanup is caught and ignored.
        /// </summary>
        private void PagePaneClosed(object sender, FormClosedEventArgs e)
        {
            PagePane pagePane = sender as PagePane;
            if (pagePane != null)
            {
                try
                {
                    try
                    {
                        pageDictionary.Remove(pagePane.Page);
                    }
                    catch
                    {
                    }

                    pagePane.FormClosed -= new FormClosedEventHandler(PagePaneClosed);
                    pagePane.Activated -= new EventHandler(PagePaneActivated);

                    if (this.ActiveDocument == pagePane)
                    {
                        this.ActiveDocument = null;
                    }
                    if (this.ActiveContent == pagePane)
                    {
                        this.ActiveContent = null;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Activity counterpart of PagePaneClosed, with the same unregistering and clearing steps
        /// and the same handling of exceptions.
        /// </summary>
        private void ActivityPaneClosed(object sender, FormClosedEventArgs e)
        {
            ActivityPane activityPane = sender as ActivityPane;
            if (activityPane != null)
            {
                activityPane.FormClosed -= new FormClosedEventHandler(ActivityPaneClosed);
                try
                {
                    try
                    {
                        activityDictionary.Remove(activityPane.Activity);
                    }
                    catch
                    {
                    }

                    activityPane.FormClosed -= new FormClosedEventHandler(ActivityPaneClosed);
                    activityPane.Activated -= new EventHandler(ActivityPaneActivated);

                    if (this.ActiveDocument == activityPane)
                    {
                        this.ActiveDocument = null;
                    }
                    if (this.ActiveContent == activityPane)
                    {
                        this.ActiveContent = null;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// PageActivated is raised only for a pane that is not being disposed and is still
        /// registered under its page. Panes that are closing, or not yet added, are skipped.
        /// </summary>
        private void PagePaneActivated(object sender, EventArgs e)
        {
            PagePane panel = sender as PagePane;
            if (panel != null && !panel.Disposing && pageDictionary.ContainsKey(panel.Page))
            {
                PageActivated(sender, new PageActivatedEventArgs(panel.Page));
            }
        }

        /// <summary>
        /// Same filter as PagePaneActivated, using activityDictionary and carrying the activity in
        /// the arguments.
        /// </summary>
        private void ActivityPaneActivated(object sender, EventArgs e)
        {
            ActivityPane panel = sender as ActivityPane;
            if (panel != null && !panel.Disposing && activityDictionary.ContainsKey(panel.Activity))
            {
                PageActivated(sender, new PageActivatedEventArgs(panel.Activity));
            }
        }

        #endregion

        #region DockPanelEvents

        //The handler when any changes occur in ActiveDocument of the DockPanel
        private void DockPanel_ActiveDocumentChanged(object sender, EventArgs e)
        {
            // Stores the new active document only when it is a PepDockContent that is not being
            // disposed. Anything else clears ActiveDocument.
            DockPanel dockPanel = sender as DockPanel;

            if (dockPanel.ActiveDocument != null)
            {
                PepDockContent content = dockPanel.ActiveDocument as PepDockContent;
                if (content != null && !content.Disposing)
                {
                    this.ActiveDocument = content;
                }
                else
                {
                    this.ActiveDocument = null;
                }
            }
            else
            {
                this.ActiveDocument = null;
            }
        }

        //Event handler that triggers when ActiveContent of DockPanel is changed
        private void DockPanelActiveContentChanged(object sender, EventArgs e)
        {
            // A null active content leaves the state unchanged. For page and activity documents
            // the selection event is raised again. Every live content then becomes the selected
            // pane, which also forces curEditorView to ProjectView.
            PepDockPanel dockPanel = sender as PepDockPanel;

            if (dockPanel.ActiveContent != null)
            {
                PepDockContent content = dockPanel.ActiveContent as PepDockContent;

                if (content != null && !content.Disposing)
                {
                    switch (content.ProjectViewPaneType)
                    {
                        case ProjectViewPane.PagePane:
                        case ProjectViewPane.ActivityPane:
                            PepDockDocument document = content as PepDockDocument;
                            if (document != null)
                            {
                                document.RaiseSelectionChangedEvent();
                            }
                            break;
                    }

                    SetCurProjViewPane(content.ProjectViewPaneType);
                }
            }
        } 

        #endregion

        /// <summary>
        /// When the active project changes, every activity pane and then every page pane is closed.
        /// The new project's system activity is then opened in a fresh pane.
        /// </summary>
        private void ActiveSolution_ActiveProjectChanged(Project project)
        {
            CloseAllActivityPanes();
            CloseAllPagePanes();

            this.ShowActivity(project.GetSystemActivity(), false);
        }

        /// <summary>
        /// Records the pane and takes its content as ActiveContent. For a page or activity pane the
        /// active document is cast, so ActiveContent becomes null if the active document is of the
        /// other kind. An unknown pane clears both.
        /// </summary>
        public void SetCurProjViewPane(ProjectViewPane currentPane)
        {
            if (curEditorView != EditorView.ProjectView)
            {
                curEditorView = EditorView.ProjectView;
            }
            switch (currentPane)
            {
                case ProjectViewPane.ProjectOverviewPane:
                    curProjViewPaneSel = ProjectViewPane.ProjectOverviewPane;
                    this.ActiveContent = this.ProjectOverviewPane;
                    break;
                case ProjectViewPane.PagePane:
                    curProjViewPaneSel = ProjectViewPane.PagePane;
                    this.ActiveContent = this.PagePane;
                    break;
                case ProjectViewPane.ActivityPane:
                    curProjViewPaneSel = ProjectViewPane.ActivityPane;
                    this.ActiveContent = this.ActivityPane;
                    break;
                case ProjectViewPane.PropertiesPane:
                    curProjViewPaneSel = ProjectViewPane.PropertiesPane;
                    this.ActiveContent = this.PropertiesPane;
                    break;
                case ProjectViewPane.BuildingBlocksPane:
                    curProjViewPaneSel = ProjectViewPane.BuildingBlocksPane;
                    this.ActiveContent = this.BuildingBlocksPane;
                    break;
                case ProjectViewPane.UnknownPane:
                default:
                    curProjViewPaneSel = ProjectViewPane.UnknownPane;
                    this.ActiveContent = null;
                    break;
            }
        }

        // Wrapper functions to simplify calls and handling

        public void SetStatusLabel(string label)
        {
            // This wrapper and the four that follow do nothing before Initialize has set mf.
            if (mf != null)
            {
                mf.SetStatusLabel(label);
            }
        }

        public void ResetStatusDimension()
        {
            if (mf != null)
            {
                mf.ResetStatusDimension();
            }
        }

        public void ResetStatusLocation()
        {
            if (mf != null)
            {
                mf.ResetStatusLocation();
            }
        }

        public void SetStatusLocation(Point location)
        {
            if (mf != null)
            {
                mf.SetStatusLocation(location);
            }
        }

        public void SetStatusDimension(Size size)
        {
            if (mf != null)
            {
                mf.SetStatusDimension(size);
            }
        }
        
    }

    
}
