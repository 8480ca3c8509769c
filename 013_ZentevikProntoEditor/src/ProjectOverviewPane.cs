/*
 * Shows the active solution as a tree of projects, activities, pages, macro categories and macros,
 * and turns clicks, keys, menus, drags and clipboard actions on that tree into commands sent to
 * the solution's command managers. Most gestures do not edit the tree themselves: the commands
 * change the model, the model raises list and attribute events, and the handlers subscribed while
 * each node was built then insert, move, rename or remove the matching nodes. Nodes keep their
 * model object in Tag, and a removed subtree must go through the RemoveNode overloads so that its
 * handlers are unsubscribed. Selecting a node runs UpdateSelectedNodeProperties, which opens the
 * matching view and points ActiveCommandManager at the command manager that owns the element. Drag
 * and drop, gallery and script-module saves, and project import and export follow the same command
 * path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Docked pane built on PepDockContent, whose ViewManager it uses to open views. Its overrides
    /// of the IsCutAllowed, IsCopyAllowed, IsPasteAllowed and IsDeleteAllowed queries and the
    /// Perform* edit actions work on whatever node is selected in ProjectTree.
    /// </summary>
    public class ProjectOverviewPane : PepDockContent
    {
        #region Win32

        /// <summary>
        /// Plain SendMessage, used here only to ask the tree-view control for the handle of the
        /// edit box it shows during label editing.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Wide-character SendMessage, so the pointer passed with WM_SETTEXT is read as UTF-16
        /// text, which is what Marshal.StringToHGlobalUni produces in ProjectTree_BeforeLabelEdit.
        /// </summary>
        [DllImport ("user32.dll")]
        static extern IntPtr SendMessageW (IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Base value of the Win32 tree-view message range; the tree-view messages used here are
        /// offsets from it.
        /// </summary>
        private const Int32 TV_FIRST = 0x1100;
        /// <summary>
        /// Tree-view message that returns the handle of the label edit box, or zero when no label
        /// is being edited.
        /// </summary>
        private const Int32 TVM_GETEDITCONTROL = (TV_FIRST + 15);
        /// <summary>
        /// Win32 message that replaces a window's text with the null-terminated string that lParam
        /// points to.
        /// </summary>
        private const Int32 WM_SETTEXT = (0x0000000C);
        #endregion
        /// <summary>
        /// Data manager of the active project. BuildTree and ActiveSolution_ActiveProjectChanged
        /// set it and Clear sets it to null; most insert, cut, paste and drop paths create elements
        /// through it, so they expect an active project.
        /// </summary>
        private DataManager dataManager;
        /// <summary>
        /// Drag started from this tree. It stays non-null only while that drag runs:
        /// QueryContinueDrag clears it on drop or cancel, and GiveFeedback reads it to choose
        /// cursors.
        /// </summary>
        private DragObject dragObject;
        /// <summary>
        /// Drag object seen by DragOver when it armed the expand timer; the timer tick hides its
        /// image while the highlighted node expands and shows it again afterwards.
        /// </summary>
        private DragObject tempDragObject;
        /// <summary>
        /// Image helper for a drag started here; ProjectTree_ItemDrag completes, disposes and
        /// clears it once DoDragDrop returns.
        /// </summary>
        private ImageDragDrop dragImage;
        /// <summary>
        /// Cursor copied from dragObject on every QueryContinueDrag while a drag started here is
        /// running.
        /// </summary>
        private Cursor dragCursor;
        /// <summary>
        /// Selection saved on DragEnter, because the tree selection is cleared during a drag so
        /// that only the drop highlight shows. DragLeave restores it; DragDrop discards it because
        /// the drop target becomes the selection.
        /// </summary>
        private ProjectNode previousSelectedNode;
        /// <summary>
        /// Node under the pointer during a drag. DragOver moves the highlight to it, DragDrop and
        /// DragLeave clear it, and the expand timer expands it.
        /// </summary>
        private ProjectNode highlightedNode;
        /// <summary>
        /// Context menu items indexed by MenuItemTypes values; nodes receive the whole array in
        /// UpdateContextMenu and switch items on or off by index.
        /// </summary>
        private MenuItem[] menuitems;
        /// <summary>
        /// Hover delay for dragging: DragOver restarts it whenever it highlights a node worth
        /// expanding, and the tick, DragDrop and QueryContinueDrag stop it.
        /// </summary>
        private System.Windows.Forms.Timer activityExpandTimer;
        /// <summary>
        /// Set by a right-button node click and read once by the next context menu popup, so the
        /// menu is built for the node that was just right-clicked.
        /// </summary>
        private bool selectedThroughRightClick;
        /// <summary>
        /// Set when the Apps key already filled the context menu for the selected node, so the next
        /// Popup skips its own hit test once and then clears the flag.
        /// </summary>
        private bool contextmenuhandled;
        /// <summary>
        /// While true, activity_PageListChanged and MacroCategoryListChanged ignore their events;
        /// Resume clears it and rebuilds the whole tree to catch up.
        /// </summary>
        private bool suspended;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip ProjectOverviewToolStrip;
        private System.Windows.Forms.TreeView ProjectTree;
        private System.Windows.Forms.ImageList TreeImageList;
        private System.Windows.Forms.ToolStripButton MenuInsertActivity;
        private System.Windows.Forms.ToolStripDropDownButton projectOverviewInsertSpecialActivity;
        private System.Windows.Forms.ToolStripMenuItem MenuInsertEscientServer;
        private System.Windows.Forms.ToolStripMenuItem MenuInsertLutronLightingSystem;
        private System.Windows.Forms.ToolStripMenuItem MenuInsertIMergeMusicServer;
        private System.Windows.Forms.ToolStripMenuItem MenuInsertWindowsMediaCenter;
        private System.Windows.Forms.ToolStripButton menuDelete;
        private System.Windows.Forms.ToolStripButton MenuInsertMacroCategory;
        private System.Windows.Forms.ToolStripButton MenuInsertMacro;
        private System.Windows.Forms.ToolStripButton MenuInsertProject;
        private System.Windows.Forms.ToolStripDropDownButton MenuInsertNewProject;
        private System.Windows.Forms.ToolStripSplitButton ToolStripButtonInsertPage;
        private System.Windows.Forms.ToolStripMenuItem MenuInsertPage;
        private System.Windows.Forms.ToolStripMenuItem MenuInsertOverlayPage;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorProject;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorDelete;

        /// <summary>
        /// Order matters here: menuitems must exist before CreateContextMenu fills it,
        /// InitializeComponent must create ProjectTree before it is configured, and
        /// MenuInsertNewProject must exist before CreateProntoTypeMenuItems adds entries to it.
        /// </summary>
        public ProjectOverviewPane(ViewManager viewManager) : base(viewManager)
        {
            dragCursor = Cursors.Default;
            // One slot for each MenuItemTypes value below OutOfBounds, which is 31, so valid
            // indexes run from 0 to 30.
            menuitems = new MenuItem[31];
            InitializeComponent();
            this.Text = this.Text;
            // Keeps the selected node drawn as selected when focus moves to a view, so the tree
            // still shows which element is open.
            ProjectTree.HideSelection = false;
            // The menu is created once; UpdateContextMenu rewrites the visibility of its items on
            // every popup.
            ProjectTree.ContextMenu = CreateContextMenu();
            ProjectTree.ContextMenu.Popup += new EventHandler(ProjectTree_ContextMenu_Popup);
            // Lets clipboard, undo and Delete keys reach the label edit box while a node is being
            // renamed.
            ProjectTree.PreviewKeyDown += new PreviewKeyDownEventHandler(ProjectTree_PreviewKeyDown);
            ProjectTree.ShowNodeToolTips = true;
            activityExpandTimer = new System.Windows.Forms.Timer();
            // One second, in milliseconds, that the pointer must stay on an expandable node during
            // a drag before activityExpandTimer_Tick expands it.
            activityExpandTimer.Interval = 1000;
            activityExpandTimer.Tick += new EventHandler(activityExpandTimer_Tick);
            // Keeps the tree selection in step when a view activates a page or activity elsewhere;
            // the handler selects without reopening the view.
            this.ViewManager.PageActivated += new ViewManager.PageActivatedHandler(ViewManager_PageActivated);
            // Lets ProjectOverviewClosing turn a user close into a hide.
            this.FormClosing += new FormClosingEventHandler(ProjectOverviewClosing);
            AutoHidePortion = Size.Width;
            HideOnClose = true;
            // Adds one New Project dropdown entry per supported project type.
            CreateProntoTypeMenuItems();
        }

        /// <summary>
        /// Rebuilds the whole tree from the active solution and picks an initial selection. Without
        /// an active solution it returns and leaves the tree as it is.
        /// </summary>
        public void BuildTree()
        {
            if (SolutionManager.Instance.ActiveSolution == null)
            {
                return;
            }
            // dataManager is replaced only when the solution has an active project; otherwise the
            // previous value is kept.
            if (SolutionManager.Instance.ActiveSolution.ActiveProject != null)
            {
                dataManager = SolutionManager.Instance.ActiveSolution.ActiveProject.DataManager;
            }
            BuildNodes();
            SolutionNode solutionNode = GetSolutionNode();
            if (solutionNode != null)
            {
                ProjectTree.SelectedNode = solutionNode;
                // With exactly one project, selection goes past the solution node to the home
                // activity's first page, when the project is loaded.
                if (solutionNode.Nodes.Count == 1)
                {
                    Project project = solutionNode.Nodes[0].Tag as Project;
                    if (project != null && project.Loaded)
                    {
                        HomeActivityNode homeActivityNode = solutionNode.Nodes[0].Nodes[HomeActivity.Index] as HomeActivityNode;
                        if (homeActivityNode != null && homeActivityNode.Nodes.Count > 0)
                        {
                            // Nodes[1] rather than Nodes[0], because CreateActivityNode puts the
                            // activity properties node first under every non-macro activity, so
                            // the first page is the second child.
                            ProjectTree.SelectedNode = homeActivityNode.Nodes[1];
                        }
                    }
                }
                // Opens the view for whichever node was finally chosen.
                UpdateSelectedNodeProperties();
            }
        }

        /// <summary>
        /// Empties the tree through RemoveNode so every model handler is unsubscribed. The loop
        /// re-reads Nodes[0] because each RemoveNode call detaches that node; BeginUpdate holds
        /// painting until the end.
        /// </summary>
        public void Clear()
        {
            ProjectTree.BeginUpdate();
            while (ProjectTree.Nodes.Count > 0)
            {
                RemoveNode(ProjectTree.Nodes[0] as SolutionNode);
            }
            ProjectTree.EndUpdate();
            // After this, operations that go through dataManager need BuildTree or an
            // active-project change before they can run again.
            dataManager = null;
        }

        /// <summary>
        /// Creates an empty category through the active project's data manager;
        /// PerFormInsertMacroCategory places it next to the selection and submits it with undo
        /// enabled.
        /// </summary>
        public void InsertMacroCategory()
        {
            MacroCategory category = dataManager.CreateMacroCategory();
            PerFormInsertMacroCategory(category, true);
        }

        /// <summary>
        /// Same pattern for a macro: created here, placed by PerFormInsertMacro from the current
        /// selection, submitted as an undoable command.
        /// </summary>
        public void InsertMacro()
        {
            Macro macro = dataManager.CreateMacro();
            PerFormInsertMacro(macro, true);
        }

        /// <summary>
        /// No permission check here; PerfrormInsertActivity itself returns without effect when
        /// nothing or the solution node is selected.
        /// </summary>
        public void InsertActivity()
        {
            Activity activity = dataManager.CreateActivity();
            PerfrormInsertActivity(activity);
        }

        /// <summary>
        /// Creates a page only when the current selection can take one, then lets PerformInsertPage
        /// work out the activity and reference page.
        /// </summary>
        public void InsertPage()
        {
            if (IsInsertPageAllowed())
            {
                Page page = dataManager.CreatePage();
                PerformInsertPage(page);
            }
        }

        /// <summary>
        /// Inserts an overlay page into the activity of the selection, found through
        /// GetActiveActivityNode, so the selection may be the activity or one of its pages.
        /// </summary>
        public void InsertOverlayPage()
        {
            if (IsInsertOverlayPageAllowed())
            {
                ActivityNode activityNode = GetActiveActivityNode();
                if (activityNode == null)
                {
                    return;
                }
                Activity activity = activityNode.Tag as Activity;
                // The activity's own data manager builds the overlay page; a null result means
                // nothing is inserted.
                OverlayPage overlayPage = activity.DataManager.CreateOverlayPageForActivity(activity);
                if (overlayPage != null)
                {
                    PerformInsertPage(overlayPage);
                }
            }
        }

        /// <summary>
        /// Called once per solution node from CreateSolutionNode and undone by
        /// UnsubscribeToSolutionEvents in RemoveNode(SolutionNode). A null solution is ignored.
        /// </summary>
        private void SubscribeToSolutionEvents(Solution solution)
        {
            if (solution != null)
            {
                solution.ActiveProjectChanged += new Solution.ActiveProjectChangedEventHandler(ActiveSolution_ActiveProjectChanged);
                solution.DataManager.ProjectListChanged += new EventHandler<ProjectListChangeEventArgs>(ActiveSolutionDataManager_ProjectListChanged);
                solution.DataManager.SolutionDataManagerAttributeChanged += new EventHandler<SolutionDataManagerAttributeChangeEventArgs>(ActiveSolutionDataManager_SolutionDataManagerAttributeChanged);
            }
        }

        /// <summary>
        /// Removing a freshly created delegate works because C# delegates compare equal when target
        /// and method match, so these lines detach the handlers added in SubscribeToSolutionEvents.
        /// </summary>
        private void UnsubscribeToSolutionEvents(Solution solution)
        {
            if (solution != null)
            {
                solution.ActiveProjectChanged -= new Solution.ActiveProjectChangedEventHandler(ActiveSolution_ActiveProjectChanged);
                solution.DataManager.ProjectListChanged -= new EventHandler<ProjectListChangeEventArgs>(ActiveSolutionDataManager_ProjectListChanged);
                solution.DataManager.SolutionDataManagerAttributeChanged -= new EventHandler<SolutionDataManagerAttributeChangeEventArgs>(ActiveSolutionDataManager_SolutionDataManagerAttributeChanged);
            }
        }

        /// <summary>
        /// Called from CreateProjectNode and undone in RemoveNode(SolutionProjectNode). Activity
        /// list changes are only followed when the project has a data manager at the time of the
        /// call.
        /// </summary>
        public void SubScribeToProjectEvents(Project project)
        {
            if (project != null)
            {
                project.ProjectAttributeChanged += new EventHandler<ProjectAttributeChangeEventArgs>(project_ProjectAttributeChanged);
                project.ProjectModified += new EventHandler<DocumentChangeEventArgs>(project_ProjectModified);
                project.ProntoTypeChanged += new EventHandler<ProjectProntoTypeChangeEventArgs>(project_ProntoTypeChanged);
                project.ProjectControlPanelSyncStateChanged += new EventHandler(project_ProjectControlPanelSyncStateChanged);
                if (project.DataManager != null)
                {
                    project.DataManager.ActivityListChanged += new EventHandler<ActivityListChangeEventArgs>(dataManager_ActivityListChanged);
                }
            }
        }

        /// <summary>
        /// Mirror of SubScribeToProjectEvents; the data manager check must give the same answer as
        /// it did at subscribe time for the activity-list handler to be detached.
        /// </summary>
        public void UnsubscribeToProjectEvents(Project project)
        {
            if (project != null)
            {
                project.ProjectAttributeChanged -= new EventHandler<ProjectAttributeChangeEventArgs>(project_ProjectAttributeChanged);
                project.ProjectModified -= new EventHandler<DocumentChangeEventArgs>(project_ProjectModified);
                project.ProntoTypeChanged -= new EventHandler<ProjectProntoTypeChangeEventArgs>(project_ProntoTypeChanged);
                project.ProjectControlPanelSyncStateChanged -= new EventHandler(project_ProjectControlPanelSyncStateChanged);
                if (project.DataManager != null)
                {
                    project.DataManager.ActivityListChanged -= new EventHandler<ActivityListChangeEventArgs>(dataManager_ActivityListChanged);
                }
            }
        }

        /// <summary>
        /// Called from CreateActivityNode and undone in RemoveNode(ActivityNode); activity must not
        /// be null. Macro activities also raise category list changes, which
        /// MacroCategoryListChanged turns into category nodes.
        /// </summary>
        public void SubscribeToActivityEvents(Activity activity)
        {
            activity.PageListChanged += new EventHandler<PageListChangeEventArgs>(activity_PageListChanged);
            activity.ActivityAttributeChanged += new EventHandler<ActivityAttributeChangeEventArgs>(activity_ActivityAttributeChanged);
            activity.ElementStateChanged += new EventHandler<ElementEventArgs>(activity_ElementStateChanged);
            if (activity is MacroActivity)
            {
                (activity as MacroActivity).MacroCategoryListChanged += new EventHandler<MacroCategoryListChangeEventArgs>(MacroCategoryListChanged);
            }
        }

        /// <summary>
        /// Mirror of SubscribeToActivityEvents, including the extra category handler for macro
        /// activities.
        /// </summary>
        public void UnsubscribeToActivityEvents(Activity activity)
        {
            activity.PageListChanged -= new EventHandler<PageListChangeEventArgs>(activity_PageListChanged);
            activity.ActivityAttributeChanged -= new EventHandler<ActivityAttributeChangeEventArgs>(activity_ActivityAttributeChanged);
            activity.ElementStateChanged -= new EventHandler<ElementEventArgs>(activity_ElementStateChanged);
            if (activity is MacroActivity)
            {
                (activity as MacroActivity).MacroCategoryListChanged -= new EventHandler<MacroCategoryListChangeEventArgs>(MacroCategoryListChanged);
            }
        }

        /// <summary>
        /// Called from CreatePageNode and undone in RemoveNode(PageNode); the page must not be
        /// null.
        /// </summary>
        public void SubscribeToPageEvents(Page page)
        {
            page.PageAttributeChanged += new EventHandler<PageAttributeChangeEventArgs>(page_PageAttributeChanged);
            page.ElementStateChanged += new EventHandler<ElementEventArgs>(page_ElementStateChanged);
        }

        /// <summary>
        /// Mirror of SubscribeToPageEvents.
        /// </summary>
        public void UnsubscribeToPageEvents(Page page)
        {
            page.PageAttributeChanged -= new EventHandler<PageAttributeChangeEventArgs>(page_PageAttributeChanged);
            page.ElementStateChanged -= new EventHandler<ElementEventArgs>(page_ElementStateChanged);
        }

        /// <summary>
        /// Called from CreateMacroNode and undone in RemoveNode(MacroNode).
        /// </summary>
        public void SubscribeToMacroEvents(Macro macro)
        {
            macro.ElementStateChanged += new EventHandler<ElementEventArgs>(MacroElementStateChanged);
            macro.MacroAttributeChanged += new EventHandler<MacroAttributeChangeEventArgs>(MacroAttributeChanged);
        }

        /// <summary>
        /// Mirror of SubscribeToMacroEvents.
        /// </summary>
        public void UnsubscribeToMacroEvents(Macro macro)
        {
            macro.ElementStateChanged -= new EventHandler<ElementEventArgs>(MacroElementStateChanged);
            macro.MacroAttributeChanged -= new EventHandler<MacroAttributeChangeEventArgs>(MacroAttributeChanged);
        }

        /// <summary>
        /// Called from CreateMacroCategoryNode and undone in RemoveNode(MacroCategoryNode); the
        /// macro list handler keeps the category's macro nodes in step.
        /// </summary>
        public void SubscribeToMacroCategoryEvents(MacroCategory category)
        {
            category.MacroCategoryAttributeChanged += new EventHandler<MacroCategoryAttributeChangeEventArgs>(MacroCategoryAttributeChanged);
            category.MacroListChanged += new EventHandler<MacroListChangeEventArgs>(MacroCategoryMacroListChanged);
        }

        /// <summary>
        /// Mirror of SubscribeToMacroCategoryEvents.
        /// </summary>
        public void UnubscribeToMacroCategoryEvents(MacroCategory category)
        {
            category.MacroCategoryAttributeChanged -= new EventHandler<MacroCategoryAttributeChangeEventArgs>(MacroCategoryAttributeChanged);
            category.MacroListChanged -= new EventHandler<MacroListChangeEventArgs>(MacroCategoryMacroListChanged);
        }

        /// <summary>
        /// Selects the page's node and opens the page in its view.
        /// </summary>
        public void SelectPage(Page page)
        {
            SelectPage(page, true);
        }

        /// <summary>
        /// Finds the node through the page's parent activity; a page whose parent is not an
        /// Activity, or whose node is not in the tree, changes nothing. Pass showpage false when
        /// the page is already displayed, as ViewManager_PageActivated does.
        /// </summary>
        public void SelectPage(Page page, bool showpage)
        {
            Activity activity = page.Parent as Activity;
            if (activity == null)
            {
                return;
            }
            PageNode pageNode = GetPageNode(activity, page);
            if (pageNode != null)
            {
                ProjectTree.SelectedNode = pageNode;
                if (showpage)
                {
                    this.ViewManager.ShowPage(page);
                }
            }
        }

        /// <summary>
        /// Selects the activity's node and opens the activity in its view.
        /// </summary>
        public void SelectActivity(Activity activity)
        {
            SelectActivity(activity, true);
        }

        /// <summary>
        /// A null activity or one without a node in the tree changes nothing; showactivity false
        /// only moves the selection.
        /// </summary>
        public void SelectActivity(Activity activity, bool showactivity)
        {
            if (activity == null)
            {
                return;
            }
            ActivityNode activityNode = GetActivityNode(activity);
            if (activityNode == null)
            {
                return;
            }
            ProjectTree.SelectedNode = activityNode;
            if (showactivity)
            {
                this.ViewManager.ShowActivity(activity, false);
            }
        }

        /// <summary>
        /// Re-runs UpdateSelectedNodeProperties, which commits pending view edits and reopens the
        /// view for the current selection.
        /// </summary>
        public void RefreshSelection()
        {
            UpdateSelectedNodeProperties();
        }

        /// <summary>
        /// Recomputes every node image, starting at the solution node.
        /// </summary>
        public void RefreshNodeImages()
        {
            RefreshNodeImages(GetSolutionNode());
        }

        /// <summary>
        /// Depth-first walk: each node updates its own image, then its children. The foreach casts
        /// every child to ProjectNode, so every node below the root must be one.
        /// </summary>
        private void RefreshNodeImages(ProjectNode node)
        {
            node.UpdateImage();
            foreach (ProjectNode childNode in node.Nodes)
            {
                RefreshNodeImages(childNode);
            }
        }

        /// <summary>
        /// Drops any existing tree through RemoveNode, which also detaches its event handlers, then
        /// builds a new one for the active solution. Only the root is expanded; the other levels
        /// stay collapsed.
        /// </summary>
        private void BuildNodes()
        {
            if (ProjectTree.Nodes.Count > 0)
            {
                ProjectTree.BeginUpdate();
                while (ProjectTree.Nodes.Count > 0)
                {
                    RemoveNode(ProjectTree.Nodes[0] as SolutionNode);
                }
                ProjectTree.EndUpdate();
            }
            SolutionNode solutionNode = CreateSolutionNode(SolutionManager.Instance.ActiveSolution);
            if (solutionNode != null)
            {
                ProjectTree.Nodes.Add(solutionNode);
                solutionNode.Expand();
            }
        }

        /// <summary>
        /// Builds the solution node with one child per project, in the order the solution data
        /// manager returns them, and only then subscribes to solution events. Returns null for a
        /// null solution.
        /// </summary>
        private SolutionNode CreateSolutionNode(Solution solution)
        {
            if (solution == null)
            {
                return null;
            }
            SolutionNode solutionNode = new SolutionNode(solution);
            foreach (Project project in solution.DataManager.GetProjects())
            {
                SolutionProjectNode projectNode = CreateProjectNode(project);
                if (projectNode != null)
                {
                    solutionNode.Nodes.Add(projectNode);
                }
            }
            SubscribeToSolutionEvents(solution);
            return solutionNode;
        }

        /// <summary>
        /// Creates the project node and subscribes to the project. Activity children are only added
        /// for loaded projects; an unloaded project's node stays empty until
        /// UpdateSelectedNodeProperties fills it on first selection.
        /// </summary>
        private SolutionProjectNode CreateProjectNode(Project project)
        {
            if (project == null)
            {
                return null;
            }
            SolutionProjectNode projectNode = new SolutionProjectNode(project);
            SubScribeToProjectEvents(project);
            BuildActivityNodes(projectNode);
            return projectNode;
        }

        /// <summary>
        /// Picks the node class that matches activity.Type, then adds children in a fixed order:
        /// the properties node first for every non-macro activity, then one child per page. Several
        /// handlers rely on this layout when they add one to a page index.
        /// </summary>
        private ActivityNode CreateActivityNode(Activity activity)
        {
            if (activity == null)
            {
                return null;
            }
            ActivityNode activityNode = null;
            switch (activity.Type)
            {
                case ActivityType.System:
                    activityNode = new SystemActivityNode(activity as SystemActivity);
                    break;
                case ActivityType.Home:
                    activityNode = new HomeActivityNode(activity as HomeActivity);
                    break;
                case ActivityType.Normal:
                    activityNode = new ActivityNode(activity);
                    break;
                case ActivityType.LutronLighting:
                    activityNode = new LutronActivityNode(activity as LutronLightingActivity);
                    break;
                case ActivityType.EscientServer:
                    activityNode = new EscientServerActivityNode(activity as EscientServerActivity);
                    break;
                case ActivityType.IMergeServer:
                    activityNode = new IMergeServerActivityNode(activity as IMergeServerActivity);
                    break;
                case ActivityType.WindowsMediaCenter:
                    activityNode = new WindowsMediaCenterActivityNode(activity as WindowsMediaCenterActivity);
                    break;
                case ActivityType.Macro:
                    activityNode = new MacroActivityNode(activity as MacroActivity);
                    break;
            }
            // Macro activities get no properties node, so their category nodes start at child
            // index 0.
            if (activity.Type != ActivityType.Macro)
            {
                // ActivityPropertiesNode.Create may return null, and then no properties node is
                // added.
                ProjectNode propertiesNode = ActivityPropertiesNode.Create(activity);
                if (propertiesNode != null)
                {
                    activityNode.Nodes.Add(propertiesNode);
                }
            }
            // Subscribing before the pages are built means the handler is in place by the time
            // this node is inserted into the tree.
            SubscribeToActivityEvents(activity);
            BuildPageNodes(activityNode);
            return activityNode;
        }

        /// <summary>
        /// Builds a category node, subscribes to it, then adds one macro node per macro in the
        /// category.
        /// </summary>
        private MacroCategoryNode CreateMacroCategoryNode(MacroCategory category)
        {
            MacroCategoryNode categoryNode = new MacroCategoryNode(category);
            SubscribeToMacroCategoryEvents(category);
            BuildMacroNodes(categoryNode);
            return categoryNode;
        }

        /// <summary>
        /// Builds a leaf node for a macro and subscribes to its state and attribute events.
        /// </summary>
        private MacroNode CreateMacroNode(Macro macro)
        {
            MacroNode macroNode = new MacroNode(macro);
            SubscribeToMacroEvents(macro);
            return macroNode;
        }

        /// <summary>
        /// Adds one activity node per activity, in data manager order. A missing project, an
        /// unloaded project or a null activity list leaves the node empty.
        /// </summary>
        private void BuildActivityNodes(SolutionProjectNode projectNode)
        {
            Project project = projectNode.Tag as Project;
            if (project == null)
            {
                return;
            }
            if (!project.Loaded)
            {
                return;
            }
            Collection<Activity> activities = project.DataManager.GetActivities();
            if (activities == null)
            {
                return;
            }
            for (int index = 0; index < activities.Count; index++)
            {
                ActivityNode activityNode = CreateActivityNode(activities[index]);
                if (activityNode != null)
                {
                    projectNode.Nodes.Add(activityNode);
                }
            }
        }

        /// <summary>
        /// Adds the children of an activity node. For a macro activity the pages GetPages returns
        /// are its macro categories; for any other activity they become page nodes after the
        /// properties node.
        /// </summary>
        private void BuildPageNodes(ProjectNode activityNode)
        {
            Activity activity = activityNode.Tag as Activity;
            if (activity == null)
            {
                return;
            }
            Collection<Page> pages = activity.GetPages();
            if (pages == null)
            {
                return;
            }
            for (int index = 0; index < pages.Count; index++)
            {
                ProjectNode childNode;
                if (activity.Type == ActivityType.Macro)
                {
                    childNode = CreateMacroCategoryNode(pages[index] as MacroCategory);
                }
                else
                {
                    childNode = CreatePageNode(pages[index]);
                }
                if (childNode != null)
                {
                    activityNode.Nodes.Add(childNode);
                }
            }
        }

        /// <summary>
        /// Adds one macro node per macro of the category, in the category's order; a null macro
        /// list leaves it empty.
        /// </summary>
        private void BuildMacroNodes(MacroCategoryNode categoryNode)
        {
            MacroCategory category = categoryNode.Tag as MacroCategory;
            if (category == null)
            {
                return;
            }
            Collection<Macro> macros = category.GetMacros();
            if (macros == null)
            {
                return;
            }
            for (int index = 0; index < macros.Count; index++)
            {
                MacroNode macroNode = CreateMacroNode(macros[index]);
                if (macroNode != null)
                {
                    categoryNode.Nodes.Add(macroNode);
                }
            }
        }

        /// <summary>
        /// Builds a page node and subscribes to its attribute and state events.
        /// </summary>
        private PageNode CreatePageNode(Page page)
        {
            PageNode pageNode = new PageNode(page);
            SubscribeToPageEvents(page);
            return pageNode;
        }

        /// <summary>
        /// Tears down a solution node and its projects: handlers unsubscribed, Tag cleared so the
        /// node no longer holds the model object, node detached. A null node or one without a
        /// Solution in Tag is left alone.
        /// </summary>
        private void RemoveNode(SolutionNode node)
        {
            if (node == null)
            {
                return;
            }
            Solution solution = node.Tag as Solution;
            if (solution == null)
            {
                return;
            }
            // Counts down so that removing Nodes[index - 1] never shifts a child not yet visited:
            // with three projects it removes Nodes[2], then Nodes[1], then Nodes[0].
            for (int index = node.Nodes.Count; index > 0; index--)
            {
                RemoveNode(node.Nodes[index - 1] as SolutionProjectNode);
            }
            UnsubscribeToSolutionEvents(solution);
            node.Tag = null;
            node.Remove();
        }

        /// <summary>
        /// Same teardown one level lower: activity nodes back to front, then the project's own
        /// handlers, Tag and node.
        /// </summary>
        private void RemoveNode(SolutionProjectNode node)
        {
            if (node == null)
            {
                return;
            }
            Project project = node.Tag as Project;
            if (project == null)
            {
                return;
            }
            for (int index = node.Nodes.Count; index > 0; index--)
            {
                RemoveNode(node.Nodes[index - 1] as ActivityNode);
            }
            UnsubscribeToProjectEvents(project);
            node.Tag = null;
            node.Remove();
        }

        /// <summary>
        /// Removes an activity subtree inside BeginUpdate and EndUpdate; TreeView nests these
        /// calls, so repainting waits for the outermost EndUpdate when this runs inside Clear or
        /// BuildNodes. The node's Tag must still hold its Activity.
        /// </summary>
        private void RemoveNode(ActivityNode node)
        {
            if (node == null)
            {
                return;
            }
            ProjectTree.BeginUpdate();
            if ((node.Tag as Activity).Type != ActivityType.Macro)
            {
                // The properties node is the first child of every non-macro activity node and has
                // no handlers of its own, so it is only cleared and detached.
                TreeNode propertiesNode = node.FirstNode;
                propertiesNode.Tag = null;
                propertiesNode.Remove();
            }
            // The remaining children are category nodes under a macro activity and page nodes
            // otherwise; they are removed back to front so indexes stay valid.
            for (int index = node.Nodes.Count; index > 0; index--)
            {
                TreeNode childNode = node.Nodes[index - 1];
                if (childNode is MacroCategoryNode)
                {
                    RemoveNode(childNode as MacroCategoryNode);
                }
                else
                {
                    RemoveNode(childNode as PageNode);
                }
            }
            Activity activity = node.Tag as Activity;
            UnsubscribeToActivityEvents(activity);
            node.Tag = null;
            node.Remove();
            ProjectTree.EndUpdate();
        }

        /// <summary>
        /// Unsubscribes the page, clears Tag and detaches the node; null is ignored.
        /// </summary>
        private void RemoveNode(PageNode node)
        {
            if (node == null)
            {
                return;
            }
            Page page = node.Tag as Page;
            UnsubscribeToPageEvents(page);
            node.Tag = null;
            node.Remove();
        }

        /// <summary>
        /// Unsubscribes the macro, clears Tag and detaches the node; null is ignored.
        /// </summary>
        private void RemoveNode(MacroNode node)
        {
            if (node == null)
            {
                return;
            }
            Macro macro = node.Tag as Macro;
            UnsubscribeToMacroEvents(macro);
            node.Tag = null;
            node.Remove();
        }

        /// <summary>
        /// Removes the category's macro nodes back to front, then the category's own handlers, Tag
        /// and node.
        /// </summary>
        private void RemoveNode(MacroCategoryNode node)
        {
            if (node == null)
            {
                return;
            }
            for (int index = node.Nodes.Count; index > 0; index--)
            {
                RemoveNode(node.Nodes[index - 1] as MacroNode);
            }
            MacroCategory category = node.Tag as MacroCategory;
            UnubscribeToMacroCategoryEvents(category);
            node.Tag = null;
            node.Remove();
        }

        /// <summary>
        /// Tells ViewManager that this pane is now the current project view pane.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            this.ViewManager.SetCurProjViewPane(Zentevik.Pronto.Editor.ViewManager.ProjectViewPane.ProjectOverviewPane);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            this.Text = this.Text;
        }

        /// <summary>
        /// Chooses what the context menu shows. The Apps-key path has already filled the menu and
        /// set contextmenuhandled, so that popup only clears the flag. Otherwise the menu is built
        /// for the selected node when the pointer is over it, when that node was just
        /// right-clicked, or when it is the solution node; in every other case
        /// UpdateContextMenu(null) shows the general menu.
        /// </summary>
        private void ProjectTree_ContextMenu_Popup(object sender, EventArgs e)
        {
            if (contextmenuhandled)
            {
                contextmenuhandled = false;
                return;
            }
            TreeViewHitTestInfo hitTestInfo = ProjectTree.HitTest(ProjectTree.PointToClient(Control.MousePosition));
            if (hitTestInfo.Node == ProjectTree.SelectedNode)
            {
                UpdateContextMenu(ProjectTree.SelectedNode as ProjectNode);
            }
            else if (selectedThroughRightClick || ProjectTree.SelectedNode is SolutionNode)
            {
                UpdateContextMenu(ProjectTree.SelectedNode as ProjectNode);
            }
            else
            {
                UpdateContextMenu(null);
            }
            // The right-click flag is good for one popup only.
            selectedThroughRightClick = false;
        }

        /// <summary>
        /// Apps-key path: fills the menu for the selected node and sets contextmenuhandled so the
        /// Popup handler does not replace that choice with its pointer-based hit test.
        /// </summary>
        private void ShowContextMenuForSelectedNode()
        {
            if (ProjectTree.SelectedNode != null)
            {
                contextmenuhandled = true;
                UpdateContextMenu(ProjectTree.SelectedNode as ProjectNode);
            }
        }

        /// <summary>
        /// While a label is being edited, marking these keys as input keys passes them to the edit
        /// box instead of letting them act on the tree, so Delete or Ctrl+X inside a rename does
        /// not delete or cut the node.
        /// </summary>
        private void ProjectTree_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            TreeNode selectedNode = ProjectTree.SelectedNode;
            if (selectedNode != null && selectedNode.IsEditing)
            {
                switch (e.KeyData)
                {
                    case Keys.Delete:
                    case Keys.Control | Keys.C:
                    case Keys.Control | Keys.V:
                    case Keys.Control | Keys.X:
                    case Keys.Control | Keys.Y:
                    case Keys.Control | Keys.Z:
                        e.IsInputKey = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Resets the selected node to normal colours when the tree gets focus, then activates the
        /// pane so OnActivated makes it the current project view pane.
        /// </summary>
        private void ProjectTree_Enter(object sender, EventArgs e)
        {
            TreeNode selectedNode = ProjectTree.SelectedNode;
            if (selectedNode != null)
            {
                selectedNode.BackColor = Color.White;
                selectedNode.ForeColor = ProjectTree.ForeColor;
            }
            Activate();
        }

        /// <summary>
        /// Turns a finished label edit into a rename command for the node's model object. LabelEdit
        /// is switched off again at once because only the F2 path enables it. When the submission
        /// fails, the edit is cancelled so the old text stays and the command is disposed.
        /// </summary>
        private void ProjectTree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            ProjectTree.LabelEdit = false;
            // Label is null when the user cancelled the edit, so nothing is renamed.
            if (e.Label == null)
            {
                e.CancelEdit = true;
                return;
            }
            ProjectNode node = e.Node as ProjectNode;
            if (node == null)
            {
                return;
            }
            // The node type is compared exactly, not with "is", so subclasses such as the
            // specialised activity nodes fall through to the last branch.
            if (node.GetType() == typeof(PageNode))
            {
                Page page = node.Tag as Page;
                if (page == null)
                {
                    e.CancelEdit = true;
                    return;
                }
                PageNameCommand command = new PageNameCommand(page, e.Label);
                if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                {
                    e.CancelEdit = true;
                    command.Dispose();
                }
            }
            else if (node.GetType() == typeof(MacroCategoryNode))
            {
                MacroCategory category = node.Tag as MacroCategory;
                if (category == null)
                {
                    e.CancelEdit = true;
                    return;
                }
                MacroCategoryNameCommand command = new MacroCategoryNameCommand(category, e.Label);
                if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                {
                    e.CancelEdit = true;
                    command.Dispose();
                }
            }
            else if (node.GetType() == typeof(MacroNode))
            {
                Macro macro = node.Tag as Macro;
                if (macro == null)
                {
                    e.CancelEdit = true;
                    return;
                }
                MacroNameCommand command = new MacroNameCommand(macro, e.Label);
                if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                {
                    e.CancelEdit = true;
                    command.Dispose();
                }
            }
            else if (node.GetType() == typeof(SolutionProjectNode))
            {
                Project project = node.Tag as Project;
                if (project == null)
                {
                    e.CancelEdit = true;
                    return;
                }
                ProjectNameCommand command = new ProjectNameCommand(project, e.Label);
                if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                {
                    e.CancelEdit = true;
                    command.Dispose();
                    return;
                }
                e.CancelEdit = true;
                e.Node.Text = (node as SolutionProjectNode).GetDisplayString();
            }
            else if (node.GetType() == typeof(SolutionNode))
            {
                Solution solution = node.Tag as Solution;
                if (solution == null)
                {
                    e.CancelEdit = true;
                    return;
                }
                if (e.Label.Length == 0)
                {
                    e.CancelEdit = true;
                    return;
                }
                MasterProjectNameCommand command = new MasterProjectNameCommand(e.Label);
                if (!solution.CommandManager.SubmitCommand(this, command))
                {
                    e.CancelEdit = true;
                    command.Dispose();
                }
            }
            else
            {
                Activity activity = node.Tag as Activity;
                if (activity == null)
                {
                    e.CancelEdit = true;
                    return;
                }
                ActivityNameCommand command = new ActivityNameCommand(activity, e.Label);
                if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                {
                    e.CancelEdit = true;
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Refreshes the toolbar for the new selection. Insert Macro, Insert Macro Category and the
        /// special-activity dropdown follow Insert Activity, which is off only for no selection or
        /// the solution node. The overlay item is recomputed only while Insert Page is enabled.
        /// </summary>
        private void ProjectTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            menuDelete.Enabled = IsDeleteAllowed();
            MenuInsertActivity.Enabled = IsInsertActivityAllowed();
            projectOverviewInsertSpecialActivity.Enabled = MenuInsertActivity.Enabled;
            MenuInsertMacro.Enabled = MenuInsertActivity.Enabled;
            MenuInsertMacroCategory.Enabled = MenuInsertActivity.Enabled;
            ToolStripButtonInsertPage.Enabled = IsInsertPageAllowed();
            if (ToolStripButtonInsertPage.Enabled)
            {
                MenuInsertOverlayPage.Enabled = IsInsertOverlayPageAllowed();
            }
        }

        /// <summary>
        /// Prepares a rename: nodes that are not ProjectNodes or do not allow editing cancel it.
        /// The edit box is then filled through Win32 with GetEditString, since the node's Text can
        /// be a display form that differs from the editable name.
        /// </summary>
        private void ProjectTree_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            ProjectNode node = e.Node as ProjectNode;
            if (node == null)
            {
                e.CancelEdit = true;
                return;
            }
            if (!node.EditAllowed)
            {
                e.CancelEdit = true;
                return;
            }
            IntPtr editControl = SendMessage(ProjectTree.Handle, TVM_GETEDITCONTROL, IntPtr.Zero, IntPtr.Zero);
            IntPtr editText = Marshal.StringToHGlobalUni(node.GetEditString());
            SendMessageW(editControl, WM_SETTEXT, IntPtr.Zero, editText);
            // SendMessage is synchronous, so the string buffer can be freed as soon as the call
            // returns.
            Marshal.FreeHGlobal(editText);
        }

        /// <summary>
        /// Keyboard commands on the selected node: F7 cycles siblings, F2 starts a rename, Return
        /// reopens the view, Delete deletes when allowed, Ctrl+Up and Ctrl+Down reorder, and Apps
        /// opens the node's context menu.
        /// </summary>
        private void ProjectTree_KeyDown(object sender, KeyEventArgs e)
        {
            ProjectNode node = ProjectTree.SelectedNode as ProjectNode;
            if (node == null)
            {
                return;
            }
            switch (e.KeyData)
            {
                case Keys.F7:
                    PerformToggle();
                    break;
                case Keys.F2:
                    // LabelEdit is enabled just for this edit; ProjectTree_AfterLabelEdit turns it
                    // off again, so labels are only editable through F2.
                    ProjectTree.LabelEdit = true;
                    node.BeginEdit();
                    break;
                case Keys.Return:
                    UpdateSelectedNodeProperties();
                    break;
                case Keys.Delete:
                    if (IsDeleteAllowed())
                    {
                        PerformDelete();
                    }
                    break;
                case Keys.Control | Keys.Up:
                    PerformMoveUp();
                    break;
                case Keys.Control | Keys.Down:
                    PerformMoveDown();
                    break;
                case Keys.Apps:
                    ShowContextMenuForSelectedNode();
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// The tree moves the selection on Up and Down itself; opening the view on key release
        /// makes the view follow keyboard navigation.
        /// </summary>
        private void ProjectTree_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.KeyData)
            {
                case Keys.Up:
                case Keys.Down:
                    UpdateSelectedNodeProperties();
                    break;
            }
        }

        /// <summary>
        /// F7 moves to the next sibling and wraps round to the first one: with siblings A, B and C,
        /// selecting C moves to A. An only child stays where it is, and a root node without a next
        /// sibling wraps to the first root.
        /// </summary>
        private void PerformToggle()
        {
            TreeNode selectedNode = ProjectTree.SelectedNode;
            if (selectedNode == null)
            {
                return;
            }
            if (selectedNode.NextNode != null)
            {
                ProjectTree.SelectedNode = selectedNode.NextNode;
            }
            else if (selectedNode.Parent != null)
            {
                if (selectedNode.Parent.Nodes.Count == 1)
                {
                    return;
                }
                ProjectTree.SelectedNode = selectedNode.Parent.Nodes[0];
            }
            else
            {
                ProjectTree.SelectedNode = ProjectTree.Nodes[0];
            }
            UpdateSelectedNodeProperties();
        }

        /// <summary>
        /// Clicking the label of a project or activity node selects and expands it and clears
        /// UserExpanded, marking the expansion as automatic. Clicking its plus/minus box only
        /// records the user's own choice in UserExpanded, and re-selects the node when a selected
        /// node was just collapsed. Activity clicks also collapse other automatically expanded
        /// activities; other nodes are simply selected.
        /// </summary>
        private void ProjectTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node == null)
            {
                return;
            }
            if (e.Node is SolutionProjectNode)
            {
                TreeViewHitTestInfo hitTestInfo = ProjectTree.HitTest(ProjectTree.PointToClient(Control.MousePosition));
                if (hitTestInfo.Location != TreeViewHitTestLocations.PlusMinus)
                {
                    ProjectTree.SelectedNode = e.Node;
                    ProjectTree.SelectedNode.Expand();
                    (e.Node as SolutionProjectNode).UserExpanded = false;
                    UpdateSelectedNodeProperties();
                }
                else
                {
                    (e.Node as SolutionProjectNode).UserExpanded = e.Node.IsExpanded;
                    if (e.Node.IsSelected && !e.Node.IsExpanded)
                    {
                        ProjectTree.SelectedNode = e.Node;
                        UpdateSelectedNodeProperties();
                    }
                }
            }
            else if (e.Node is ActivityNode)
            {
                TreeViewHitTestInfo hitTestInfo = ProjectTree.HitTest(ProjectTree.PointToClient(Control.MousePosition));
                if (hitTestInfo.Location != TreeViewHitTestLocations.PlusMinus)
                {
                    ProjectTree.SelectedNode = e.Node;
                    CollapseAllExceptUserExpandedNodes();
                    ProjectTree.SelectedNode.Expand();
                    (e.Node as ActivityNode).UserExpanded = false;
                    UpdateSelectedNodeProperties();
                }
                else
                {
                    (e.Node as ActivityNode).UserExpanded = e.Node.IsExpanded;
                    if (e.Node.IsSelected && !e.Node.IsExpanded)
                    {
                        ProjectTree.SelectedNode = e.Node;
                        CollapseAllExceptUserExpandedNodes();
                        UpdateSelectedNodeProperties();
                    }
                }
            }
            else
            {
                ProjectTree.SelectedNode = e.Node;
                UpdateSelectedNodeProperties();
            }
            // Remembered for the context menu popup that follows a right click.
            if (e.Button == MouseButtons.Right)
            {
                selectedThroughRightClick = true;
            }
        }

        /// <summary>
        /// A double click expands an activity and counts as an automatic expansion, so the collapse
        /// logic may close it later.
        /// </summary>
        private void ProjectTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node != null && e.Node is ActivityNode)
            {
                e.Node.Expand();
                (e.Node as ActivityNode).UserExpanded = false;
            }
        }

        /// <summary>
        /// A mouse press on the pane outside the tree focuses the tree and activates the pane.
        /// </summary>
        private void ProjectOverviewPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (!ProjectTree.ContainsFocus)
            {
                ProjectTree.Select();
                Activate();
            }
        }

        /// <summary>
        /// Starts a drag from a node. Only a left-button drag of a node that allows dragging
        /// starts; the DragObject wraps the node's Tag and drag image, and SetKeyState sets the
        /// initial DragOperation. Copy operations also need the node to allow copying, and
        /// operations not listed start no drag at all.
        /// </summary>
        private void ProjectTree_ItemDrag(object sender, ItemDragEventArgs e)
        {
            ProjectNode node = e.Item as ProjectNode;
            if (!node.DragAllowed)
            {
                return;
            }
            if (Control.MouseButtons != MouseButtons.Left)
            {
                return;
            }
            IDragObject dragElement = node.Tag as IDragObject;
            dragImage = node.DragImage;
            dragObject = new DragObject(dragElement, dragImage);
            dragObject.SetKeyState();
            if (dragImage != null && dragObject.DragOperation != DragOperation.None)
            {
                // The drag image follows the pointer with a vertical offset of minus half the drag
                // cursor's height.
                dragImage.StartDrag(0, 2, -dragObject.DragCursor.Size.Height / 2);
            }
            switch (dragObject.DragOperation)
            {
                case DragOperation.ActivityJump:
                case DragOperation.ActivityReplace:
                case DragOperation.PageJump:
                case DragOperation.PageReplace:
                case DragOperation.MacroInsert:
                case DragOperation.MacroCategoryMove:
                    // DoDragDrop blocks until the drop or cancel completes, so the cleanup below
                    // runs after the whole drag is over.
                    ProjectTree.DoDragDrop(dragObject, DragDropEffects.All);
                    break;
                case DragOperation.ActivityMove:
                case DragOperation.PageMove:
                    ProjectTree.DoDragDrop(dragObject, DragDropEffects.All);
                    break;
                case DragOperation.ActivityCopy:
                case DragOperation.PageCopy:
                    if (node.IsCopyAllowed())
                    {
                        ProjectTree.DoDragDrop(dragObject, DragDropEffects.All);
                    }
                    break;
            }
            // Frees the drag image helper whether or not a drag actually ran.
            if (dragImage != null)
            {
                dragImage.CompleteDrag();
                dragImage.DestroyImageList();
                dragImage.Dispose();
                dragImage = null;
            }
        }

        /// <summary>
        /// A drag entering the tree refuses drops until DragOver decides otherwise. The selection
        /// is saved and cleared so only the drop highlight shows, and the old selected node's area
        /// is repainted at once.
        /// </summary>
        private void ProjectTree_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            previousSelectedNode = ProjectTree.SelectedNode as ProjectNode;
            ProjectTree.SelectedNode = null;
            highlightedNode = null;
            if (previousSelectedNode != null)
            {
                previousSelectedNode.Highlight = true;
                previousSelectedNode.Highlight = false;
                ProjectTree.Invalidate(previousSelectedNode.Bounds);
                ProjectTree.Update();
            }
        }

        /// <summary>
        /// Runs on every pointer move during a drag: it scrolls near the edges, moves the highlight
        /// and arms the expand timer, then sets e.Effect to the allowed effect only when the drag
        /// operation fits the element under the pointer. Every early return leaves the effect at
        /// None.
        /// </summary>
        private void ProjectTree_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            // Only DragObject payloads are handled; any other data is refused.
            DragObject draggedObject = e.Data.GetData(typeof(DragObject)) as DragObject;
            if (draggedObject == null)
            {
                return;
            }
            Point clientPoint = ProjectTree.PointToClient(new Point(e.X, e.Y));
            ProjectNode targetNode = ProjectTree.GetNodeAt(clientPoint) as ProjectNode;
            // Empty space below the nodes accepts only gallery activity inserts, which are aimed
            // at the last activity of the active project.
            if (targetNode == null)
            {
                if (draggedObject.DragOperation == DragOperation.GalleryActivityInsert)
                {
                    targetNode = GetLastActivityNode();
                }
                else
                {
                    return;
                }
            }
            // Auto-scroll: within one item height of the top the previous visible node is scrolled
            // into view, and within one and a half item heights of the bottom the next one is.
            // With an item height of 16 and a tree height of 339, the bottom zone starts at 315.
            // The drag image is hidden while scrolling and shown again afterwards.
            if (clientPoint.Y <= ProjectTree.ItemHeight && targetNode.PrevVisibleNode != null)
            {
                draggedObject.HideImage();
                targetNode.PrevVisibleNode.EnsureVisible();
                draggedObject.ShowImage();
            }
            if (clientPoint.Y >= ProjectTree.Height - ProjectTree.ItemHeight * 1.5 && targetNode.NextVisibleNode != null)
            {
                draggedObject.HideImage();
                targetNode.NextVisibleNode.EnsureVisible();
                draggedObject.ShowImage();
            }
            // The highlight work runs only when the pointer has moved to a different node, not on
            // every move.
            if (highlightedNode != targetNode)
            {
                draggedObject.HideImage();
                if (highlightedNode != null)
                {
                    highlightedNode.Highlight = false;
                    ProjectTree.Invalidate(highlightedNode.Bounds);
                }
                highlightedNode = targetNode;
                if (highlightedNode != null)
                {
                    highlightedNode.Highlight = true;
                    ProjectTree.Invalidate(highlightedNode.Bounds);
                }
                // Collapsed nodes worth opening during a drag are the solution, a loaded project,
                // and an activity when a page is being moved, copied, replaced or inserted from
                // the gallery.
                bool expandNode = false;
                if (targetNode is SolutionNode && !targetNode.IsExpanded)
                {
                    expandNode = true;
                }
                else if (targetNode is SolutionProjectNode && !targetNode.IsExpanded)
                {
                    Project project = targetNode.Tag as Project;
                    if (project != null && project.Loaded)
                    {
                        expandNode = true;
                    }
                }
                else if (targetNode.Parent is SolutionProjectNode && !targetNode.IsExpanded)
                {
                    switch (draggedObject.DragOperation)
                    {
                        case DragOperation.PageMove:
                        case DragOperation.PageCopy:
                        case DragOperation.PageReplace:
                        case DragOperation.GalleryPageInsert:
                            expandNode = true;
                            break;
                    }
                }
                if (expandNode)
                {
                    // The timer restarts from zero for each newly highlighted node, so expansion
                    // needs one full interval on the same node.
                    tempDragObject = draggedObject;
                    activityExpandTimer.Stop();
                    activityExpandTimer.Start();
                }
                ProjectTree.Update();
                draggedObject.ShowImage();
            }
            // Targets without an Element in Tag never accept a drop.
            Element targetElement = targetNode.Tag as Element;
            if (targetElement == null)
            {
                return;
            }
            // Refreshes DragOperation from the current key state before checking the target.
            draggedObject.SetKeyState();
            switch (draggedObject.DragOperation)
            {
                // Moves must stay inside one project, cannot target the dragged element itself,
                // and need the target to accept the dragged element.
                case DragOperation.ActivityMove:
                case DragOperation.PageMove:
                    {
                        Element draggedElement = draggedObject.DragElement as Element;
                        if (draggedElement == null)
                        {
                            return;
                        }
                        if (SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(targetElement) == SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(draggedElement)
                            && !draggedElement.Equals(targetElement) && targetElement.IsDropAllowed(draggedElement))
                        {
                            e.Effect = e.AllowedEffect;
                        }
                        break;
                    }
                // Copies have no same-project rule; only the target's IsDropAllowed decides.
                case DragOperation.ActivityCopy:
                case DragOperation.PageCopy:
                    {
                        Element draggedElement = draggedObject.DragElement as Element;
                        if (targetElement.IsDropAllowed(draggedElement))
                        {
                            e.Effect = e.AllowedEffect;
                        }
                        break;
                    }
                // Replace uses the move rules and also switches the drag cursor to the move cursor
                // when the drop would be accepted.
                case DragOperation.ActivityReplace:
                case DragOperation.PageReplace:
                    {
                        Element draggedElement = draggedObject.DragElement as Element;
                        if (draggedElement == null)
                        {
                            return;
                        }
                        if (SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(targetElement) == SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(draggedElement)
                            && !draggedElement.Equals(targetElement) && targetElement.IsDropAllowed(draggedElement))
                        {
                            draggedObject.DragCursor = MainForm.MoveCursor;
                            e.Effect = e.AllowedEffect;
                        }
                        break;
                    }
                // Gallery activities can be dropped on any activity, or on empty space through the
                // last-activity fallback above.
                case DragOperation.GalleryActivityInsert:
                    if (targetElement is Activity)
                    {
                        e.Effect = e.AllowedEffect;
                    }
                    break;
                // Gallery backgrounds go onto normal, home or system activities only.
                case DragOperation.GalleryActivityBackground:
                case DragOperation.GalleryActivityBackgroundReplace:
                    switch (targetElement.ElementType)
                    {
                        case ElementType.Activity:
                        case ElementType.HomeActivity:
                        case ElementType.SystemActivity:
                            e.Effect = e.AllowedEffect;
                            break;
                    }
                    break;
                // Gallery pages go onto normal or home activities, or onto home or normal pages;
                // other page types refuse.
                case DragOperation.GalleryPageInsert:
                    switch (targetElement.ElementType)
                    {
                        case ElementType.Activity:
                        case ElementType.HomeActivity:
                            e.Effect = e.AllowedEffect;
                            break;
                        case ElementType.Page:
                            {
                                Page page = targetElement as Page;
                                if (page == null)
                                {
                                    return;
                                }
                                if (page.Type == PageType.Home || page.Type == PageType.Normal)
                                {
                                    e.Effect = e.AllowedEffect;
                                }
                                break;
                            }
                    }
                    break;
                // Actions dragged from an action list are accepted wherever the target's
                // IsDropAllowed accepts the DraggedActions.
                case DragOperation.ActionsMove:
                case DragOperation.ActionsCopy:
                    {
                        ActionListControl.DraggedActions draggedActions = draggedObject.DragElement as ActionListControl.DraggedActions;
                        if (targetElement.IsDropAllowed(draggedActions))
                        {
                            e.Effect = e.AllowedEffect;
                        }
                        break;
                    }
                // A button's actions can be dropped wherever the target accepts the button item.
                case DragOperation.ButtonActionReplace:
                    {
                        ButtonItem buttonItem = draggedObject.DragElement as ButtonItem;
                        if (buttonItem == null)
                        {
                            return;
                        }
                        if (targetElement.IsDropAllowed(buttonItem))
                        {
                            e.Effect = e.AllowedEffect;
                        }
                        break;
                    }
                // Library scripts go onto normal, home or system activities.
                case DragOperation.LibraryInsert:
                    {
                        Activity activity = targetElement as Activity;
                        if (activity != null && (activity.ElementType == ElementType.Activity || activity.ElementType == ElementType.HomeActivity || activity.ElementType == ElementType.SystemActivity))
                        {
                            e.Effect = e.AllowedEffect;
                        }
                        break;
                    }
                // Category moves must stay inside one project, be accepted by the target, and land
                // on a macro activity or another category.
                case DragOperation.MacroCategoryMove:
                    {
                        Element draggedElement = draggedObject.DragElement as Element;
                        if (draggedElement == null)
                        {
                            return;
                        }
                        if (SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(targetElement) != SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(draggedElement))
                        {
                            return;
                        }
                        if (!targetElement.IsDropAllowed(draggedElement))
                        {
                            return;
                        }
                        if (targetElement.ElementType == ElementType.MacroActivity || targetElement.ElementType == ElementType.MacroCategory)
                        {
                            e.Effect = e.AllowedEffect;
                        }
                        break;
                    }
                // Delays and functions are accepted where the target allows them, and the move
                // cursor is shown.
                case DragOperation.DelayInsert:
                    {
                        DeviceDelay delay = draggedObject.DragElement as DeviceDelay;
                        if (delay == null)
                        {
                            return;
                        }
                        if (targetElement.IsDropAllowed(delay))
                        {
                            e.Effect = e.AllowedEffect;
                            draggedObject.DragCursor = MainForm.MoveCursor;
                        }
                        break;
                    }
                case DragOperation.FunctionInsert:
                    {
                        Function function = draggedObject.DragElement as Function;
                        if (function == null)
                        {
                            return;
                        }
                        if (targetElement.IsDropAllowed(function))
                        {
                            e.Effect = e.AllowedEffect;
                            draggedObject.DragCursor = MainForm.MoveCursor;
                        }
                        break;
                    }
                // Macros must stay inside one project and land on the macro activity, a category
                // or another macro that accepts them.
                case DragOperation.MacroInsert:
                    {
                        Element draggedElement = draggedObject.DragElement as Element;
                        if (draggedElement == null)
                        {
                            return;
                        }
                        if (SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(targetElement) == SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(draggedElement))
                        {
                            if (!targetElement.IsDropAllowed(draggedElement))
                            {
                                return;
                            }
                            switch (targetElement.ElementType)
                            {
                                case ElementType.MacroActivity:
                                case ElementType.MacroCategory:
                                case ElementType.Macro:
                                    e.Effect = e.AllowedEffect;
                                    draggedObject.DragCursor = MainForm.MoveCursor;
                                    break;
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Carries out a drop on the node under the pointer. The expand timer is stopped and the
        /// highlight removed first; the target then becomes the selection, because several of the
        /// Perform and DragDrop helpers read their placement from ProjectTree.SelectedNode.
        /// </summary>
        private void ProjectTree_DragDrop(object sender, DragEventArgs e)
        {
            DragObject draggedObject = e.Data.GetData(typeof(DragObject)) as DragObject;
            if (draggedObject == null)
            {
                return;
            }
            activityExpandTimer.Stop();
            if (highlightedNode != null)
            {
                highlightedNode.Highlight = false;
                ProjectTree.Invalidate(highlightedNode.Bounds);
                highlightedNode = null;
                ProjectTree.Update();
            }
            Point clientPoint = ProjectTree.PointToClient(new Point(e.X, e.Y));
            TreeNode targetNode = ProjectTree.GetNodeAt(clientPoint);
            // Same fallback as DragOver: a gallery activity dropped on empty space is aimed at the
            // last activity of the active project.
            if (targetNode == null && draggedObject.DragOperation == DragOperation.GalleryActivityInsert)
            {
                targetNode = GetLastActivityNode();
            }
            ProjectTree.SelectedNode = targetNode;
            previousSelectedNode = null;
            Element targetElement = targetNode.Tag as Element;
            if (targetElement == null)
            {
                return;
            }
            switch (draggedObject.DragOperation)
            {
                // These operations all reorder or move existing elements. A drop onto the element
                // itself or onto one of its own descendants is skipped, since ContainsElement
                // walks the target's parent chain looking for the dragged element.
                case DragOperation.ActivityMove:
                case DragOperation.ActivityReplace:
                case DragOperation.PageMove:
                case DragOperation.PageReplace:
                case DragOperation.MacroInsert:
                case DragOperation.MacroCategoryMove:
                    {
                        Element draggedElement = draggedObject.DragElement as Element;
                        if (draggedElement == null)
                        {
                            return;
                        }
                        if (!draggedElement.Equals(targetElement) && !ContainsElement(draggedElement, targetElement))
                        {
                            PerformDragDropMove(draggedElement, targetNode);
                            targetNode.Expand();
                        }
                        break;
                    }
                // Copies only refuse a target inside the dragged element; dropping onto the
                // element itself is allowed.
                case DragOperation.ActivityCopy:
                case DragOperation.PageCopy:
                    {
                        Element draggedElement = draggedObject.DragElement as Element;
                        if (draggedElement == null)
                        {
                            return;
                        }
                        if (!ContainsElement(draggedElement, targetElement))
                        {
                            PerformDragDropCopy(draggedElement, targetNode);
                            targetNode.Expand();
                        }
                        break;
                    }
                // Loads an activity, its devices and its macro categories from the gallery file
                // into the target's project. While CurrentSolutionOperation is GalleryInsert,
                // UpdateSelectedNodeProperties returns early, so the inserts below do not open
                // views one by one; Idle is restored before the final refresh.
                case DragOperation.GalleryActivityInsert:
                    {
                        GalleryActivity galleryActivity = draggedObject.DragElement as GalleryActivity;
                        if (galleryActivity == null)
                        {
                            return;
                        }
                        UseWaitCursor = true;
                        SolutionManager.Instance.ActiveSolution.CurrentSolutionOperation = SolutionOperation.GalleryInsert;
                        // Lets the wait cursor appear before the gallery file is read.
                        Application.DoEvents();
                        Collection<Device> devices;
                        Dictionary<MacroCategory, Collection<Macro>> macroCategories;
                        TreeNode selectedNode = ProjectTree.SelectedNode;
                        Project project = SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(selectedNode.Tag as Element);
                        XgfManager xgfManager = new XgfManager(project.DataManager);
                        Activity activity = xgfManager.GetActivityAndDevices(galleryActivity.ImageFile, out devices, out macroCategories);
                        if (macroCategories != null)
                        {
                            // Categories are inserted without undo; each insert moves the
                            // selection to the new category node through MacroCategoryListChanged.
                            foreach (MacroCategory category in macroCategories.Keys)
                            {
                                PerFormInsertMacroCategory(category, false);
                            }
                        }
                        // Restores the drop target as selection, since PerfrormInsertActivity
                        // places the new activity relative to the selection.
                        ProjectTree.SelectedNode = selectedNode;
                        if (activity != null)
                        {
                            PerfrormInsertActivity(activity);
                        }
                        if (devices != null)
                        {
                            PerfrormInsertDevices(devices);
                        }
                        SolutionManager.Instance.ActiveSolution.CurrentSolutionOperation = SolutionOperation.Idle;
                        UpdateSelectedNodeProperties();
                        UseWaitCursor = false;
                        break;
                    }
                // Sets a gallery background image on the target activity through a command that
                // keeps the activity's current StretchBackground value.
                case DragOperation.GalleryActivityBackground:
                case DragOperation.GalleryActivityBackgroundReplace:
                    {
                        Activity activity = targetNode.Tag as Activity;
                        if (activity == null)
                        {
                            return;
                        }
                        GalleryBackground background = draggedObject.DragElement as GalleryBackground;
                        if (background == null)
                        {
                            return;
                        }
                        ImageElement imageElement = dataManager.CreateImageElement(background.ImageFile);
                        if (imageElement == null)
                        {
                            return;
                        }
                        ActivityBackgroundCommand command = new ActivityBackgroundCommand(activity, imageElement, activity.StretchBackground);
                        if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                        {
                            command.Dispose();
                            return;
                        }
                        UpdateSelectedNodeProperties();
                        break;
                    }
                // Loads a page from the gallery file into the target's project and inserts it
                // relative to the selection, as PerformInsertPage does for new pages.
                case DragOperation.GalleryPageInsert:
                    {
                        GalleryPage galleryPage = draggedObject.DragElement as GalleryPage;
                        if (galleryPage == null)
                        {
                            return;
                        }
                        UseWaitCursor = true;
                        Application.DoEvents();
                        TreeNode selectedNode = ProjectTree.SelectedNode;
                        Project project = SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(selectedNode.Tag as Element);
                        XgfManager xgfManager = new XgfManager(project.DataManager);
                        Page page = xgfManager.GetPage(galleryPage.ImageFile);
                        if (page != null)
                        {
                            PerformInsertPage(page);
                        }
                        UseWaitCursor = false;
                        break;
                    }
                // Adds a library script as an include of a normal, home or system activity; the
                // include is created through the active data manager.
                case DragOperation.LibraryInsert:
                    {
                        Activity activity = targetNode.Tag as Activity;
                        if (activity == null)
                        {
                            return;
                        }
                        if (activity.ElementType != ElementType.Activity && activity.ElementType != ElementType.HomeActivity && activity.ElementType != ElementType.SystemActivity)
                        {
                            return;
                        }
                        LibraryScript libraryScript = draggedObject.DragElement as LibraryScript;
                        ScriptInclude scriptInclude = dataManager.CreateScriptInclude(libraryScript);
                        IncludeInsertCommand command = new IncludeInsertCommand(activity, scriptInclude);
                        if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                        {
                            command.Dispose();
                        }
                        break;
                    }
                // Dragged actions become a new macro, or replace an existing macro's actions; see
                // PerFormDragDropActions.
                case DragOperation.ActionsMove:
                case DragOperation.ActionsCopy:
                    {
                        ActionListControl.DraggedActions draggedActions = draggedObject.DragElement as ActionListControl.DraggedActions;
                        if (draggedActions == null)
                        {
                            return;
                        }
                        PerFormDragDropActions(draggedActions, targetNode);
                        break;
                    }
                case DragOperation.FunctionInsert:
                    {
                        Function function = draggedObject.DragElement as Function;
                        if (function == null)
                        {
                            return;
                        }
                        PerformDragDropFunction(function, targetNode);
                        break;
                    }
                case DragOperation.DelayInsert:
                    {
                        DeviceDelay delay = draggedObject.DragElement as DeviceDelay;
                        if (delay == null)
                        {
                            return;
                        }
                        PerformDragDropDelay(delay, targetNode);
                        break;
                    }
                // A button drop reuses the action path with a copy of the button's action list
                // contents.
                case DragOperation.ButtonActionReplace:
                    {
                        ButtonItem buttonItem = draggedObject.DragElement as ButtonItem;
                        if (buttonItem == null)
                        {
                            return;
                        }
                        PerFormDragDropActions(buttonItem.ActionList.GetActions(), targetNode);
                        break;
                    }
            }
        }

        /// <summary>
        /// The drag left the tree: the highlight is dropped, the selection saved on DragEnter is
        /// restored, and the tree is repainted.
        /// </summary>
        private void ProjectTree_DragLeave(object sender, EventArgs e)
        {
            if (highlightedNode != null)
            {
                highlightedNode.Highlight = false;
            }
            ProjectTree.SelectedNode = previousSelectedNode;
            previousSelectedNode = null;
            ProjectTree.Refresh();
        }

        /// <summary>
        /// Runs repeatedly at the source of a drag started here. On drop or cancel it clears
        /// dragObject, hides the image and stops the expand timer; while the drag continues it
        /// refreshes the key state, copies the cursor and moves the drag image.
        /// </summary>
        private void ProjectTree_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (e.Action == DragAction.Cancel || e.Action == DragAction.Drop)
            {
                dragObject = null;
                if (dragImage != null)
                {
                    dragImage.HideImage(true);
                }
                activityExpandTimer.Stop();
            }
            if (dragObject != null)
            {
                dragObject.SetKeyState();
                dragCursor = dragObject.DragCursor;
                if (dragImage != null)
                {
                    dragImage.DragImage();
                }
            }
        }

        /// <summary>
        /// Custom cursors for drags started here: the drag object's cursor while the current target
        /// accepts, the no-drop cursor otherwise. Drags from elsewhere keep default cursors.
        /// </summary>
        private void ProjectTree_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (dragObject != null)
            {
                e.UseDefaultCursors = false;
                if (e.Effect != DragDropEffects.None)
                {
                    Cursor.Current = dragObject.DragCursor;
                    return;
                }
                Cursor.Current = MainForm.NoDropCursor;
            }
        }

        /// <summary>
        /// Copies an activity or page into the project that holds the drop target, so the copy is
        /// created by that project's data manager even when it comes from another project.
        /// </summary>
        private void PerformDragDropCopy(Element draggedElement, TreeNode targetNode)
        {
            switch (draggedElement.ElementType)
            {
                case ElementType.Activity:
                case ElementType.EscientServerActivity:
                case ElementType.IMergeServerActivity:
                case ElementType.LutronLightingActivity:
                case ElementType.WindowsMediaCenterActivity:
                    {
                        Project project = SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(targetNode.Tag as Element);
                        if (project == null)
                        {
                            return;
                        }
                        Activity activity = (draggedElement as Activity).CreateCopy(project.DataManager) as Activity;
                        PerfrormInsertActivity(activity);
                        break;
                    }
                case ElementType.Page:
                    {
                        Project project = SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(targetNode.Tag as Element);
                        if (project != null)
                        {
                            Page page = (draggedElement as Page).CreateCopy(project.DataManager) as Page;
                            DragDropCopyPage(page);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Inserts a copied page relative to the selection: after a selected page, with no
        /// reference page for a properties node, or after the activity's last child when an
        /// activity is selected. The command goes to the command manager of the selected element's
        /// project.
        /// </summary>
        private void DragDropCopyPage(Page page)
        {
            TreeNode selectedNode = ProjectTree.SelectedNode;
            Page referencePage = null;
            Activity activity = null;
            if (selectedNode is PageNode)
            {
                referencePage = selectedNode.Tag as Page;
                if (referencePage == null)
                {
                    return;
                }
                activity = referencePage.Parent as Activity;
                if (activity == null)
                {
                    return;
                }
            }
            else if (selectedNode is ActivityPropertiesNode)
            {
                activity = selectedNode.Tag as Activity;
                if (activity == null)
                {
                    return;
                }
            }
            else
            {
                activity = selectedNode.Tag as Activity;
                if (activity == null)
                {
                    return;
                }
                referencePage = selectedNode.LastNode.Tag as Page;
            }
            Project project = SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(selectedNode.Tag as Element);
            if (project != null)
            {
                PageInsertCommand command = new PageInsertCommand(page, referencePage, activity);
                if (!project.CommandManager.SubmitCommand(this, command))
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Routes a move to the helper for the dragged element's type; other element types are
        /// ignored.
        /// </summary>
        private void PerformDragDropMove(Element draggedElement, TreeNode targetNode)
        {
            switch (draggedElement.ElementType)
            {
                case ElementType.Activity:
                case ElementType.EscientServerActivity:
                case ElementType.IMergeServerActivity:
                case ElementType.LutronLightingActivity:
                case ElementType.WindowsMediaCenterActivity:
                    DropActivityOnTarget(draggedElement, targetNode);
                    break;
                case ElementType.Page:
                    DropPageOnTarget(draggedElement, targetNode);
                    break;
                case ElementType.MacroCategory:
                    DropMacroCategoryOnTarget(draggedElement, targetNode);
                    break;
                case ElementType.Macro:
                    DropMacroOnTarget(draggedElement, targetNode);
                    break;
            }
        }

        /// <summary>
        /// Reorders an activity next to the target activity; a properties node stands for its
        /// parent activity. The system activity is not a valid reference, so a drop on it uses the
        /// home activity found at HomeActivity.Index among the project's children.
        /// </summary>
        private void DropActivityOnTarget(Element draggedElement, TreeNode targetNode)
        {
            Activity activity = draggedElement as Activity;
            if (activity == null)
            {
                return;
            }
            if (targetNode is ActivityPropertiesNode)
            {
                targetNode = targetNode.Parent;
            }
            Activity targetActivity = targetNode.Tag as Activity;
            if (targetActivity == null)
            {
                return;
            }
            SolutionProjectNode projectNode = targetNode.Parent as SolutionProjectNode;
            if (targetActivity.Type == ActivityType.System)
            {
                HomeActivityNode homeActivityNode = projectNode.Nodes[HomeActivity.Index] as HomeActivityNode;
                if (homeActivityNode == null)
                {
                    return;
                }
                targetActivity = homeActivityNode.Tag as Activity;
                if (targetActivity == null)
                {
                    return;
                }
            }
            ActivityReorderCommand command = new ActivityReorderCommand(activity, targetActivity, dataManager);
            if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
            }
        }

        /// <summary>
        /// Moves a page. Target can be a page, an activity or a properties node; a reorder command
        /// is used when source and target activity are the same and a move command otherwise.
        /// targetPage stays null when an activity was the target.
        /// </summary>
        private void DropPageOnTarget(Element draggedElement, TreeNode targetNode)
        {
            Page page = draggedElement as Page;
            if (page == null)
            {
                return;
            }
            Activity sourceActivity = page.Parent as Activity;
            if (sourceActivity == null)
            {
                return;
            }
            Activity targetActivity = null;
            Page targetPage = null;
            if (targetNode is PageNode)
            {
                targetPage = targetNode.Tag as Page;
                if (targetPage == null)
                {
                    return;
                }
                targetActivity = targetPage.Parent as Activity;
                if (targetActivity == null)
                {
                    return;
                }
            }
            else if (targetNode is ActivityPropertiesNode)
            {
                targetNode = targetNode.Parent;
                targetActivity = targetNode.Tag as Activity;
                if (targetActivity == null)
                {
                    return;
                }
            }
            else
            {
                targetActivity = targetNode.Tag as Activity;
                if (targetActivity == null)
                {
                    return;
                }
            }
            if (targetPage != null)
            {
                if (page.Parent == targetPage.Parent)
                {
                    PageReorderCommand command = new PageReorderCommand(page, targetPage, sourceActivity);
                    if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                    {
                        command.Dispose();
                    }
                }
                else
                {
                    PageMoveCommand command = new PageMoveCommand(page, targetPage, sourceActivity, targetActivity);
                    if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                    {
                        command.Dispose();
                    }
                }
            }
            else if (page.Parent == targetActivity)
            {
                PageReorderCommand command = new PageReorderCommand(page, targetPage, sourceActivity);
                if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                {
                    command.Dispose();
                }
            }
            else
            {
                PageMoveCommand command = new PageMoveCommand(page, targetPage, sourceActivity, targetActivity);
                if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Reorders a category. Dropped on a category, that category is the reference; dropped on
        /// the macro activity, the first category of the dragged category's own macro activity is
        /// used. Other targets are logged and ignored.
        /// </summary>
        private void DropMacroCategoryOnTarget(Element draggedElement, TreeNode targetNode)
        {
            MacroCategory category = draggedElement as MacroCategory;
            if (category == null)
            {
                return;
            }
            MacroCategory targetCategory;
            MacroActivity macroActivity = category.Parent as MacroActivity;
            if (targetNode is MacroCategoryNode)
            {
                targetCategory = targetNode.Tag as MacroCategory;
            }
            else if (targetNode is MacroActivityNode)
            {
                targetCategory = macroActivity.GetMacroCategories()[0];
            }
            else
            {
                Zentevik.Pronto.Common.Log.Error("Wrong node selected for Macro Category Drop");
                return;
            }
            MacroCategoryReorderCommand command = new MacroCategoryReorderCommand(category, targetCategory, macroActivity);
            if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
            }
        }

        /// <summary>
        /// Moves a macro. The reference macro and target category come from a target macro, a
        /// category or the macro activity, where the first category is used. A reorder command is
        /// used within one category and a move command across categories.
        /// </summary>
        private void DropMacroOnTarget(Element draggedElement, TreeNode targetNode)
        {
            MacroCategory targetCategory = null;
            Macro targetMacro = null;
            Macro macro = draggedElement as Macro;
            if (macro == null)
            {
                return;
            }
            if (targetNode is MacroNode)
            {
                targetMacro = targetNode.Tag as Macro;
                targetCategory = targetMacro.Parent as MacroCategory;
            }
            else if (targetNode is MacroCategoryNode)
            {
                targetCategory = targetNode.Tag as MacroCategory;
            }
            else if (targetNode is MacroActivityNode)
            {
                MacroActivity macroActivity = targetNode.Tag as MacroActivity;
                targetCategory = macroActivity.GetMacroCategories()[0];
            }
            if (targetMacro != null)
            {
                if (macro.Parent == targetMacro.Parent)
                {
                    MacroReorderCommand command = new MacroReorderCommand(macro, targetMacro, targetCategory);
                    if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                    {
                        command.Dispose();
                    }
                }
                else
                {
                    MacroMoveCommand command = new MacroMoveCommand(macro, targetMacro, macro.Parent as MacroCategory, targetCategory);
                    if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                    {
                        command.Dispose();
                    }
                }
            }
            else if (macro.Parent == targetCategory)
            {
                MacroReorderCommand command = new MacroReorderCommand(macro, targetMacro, targetCategory);
                if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                {
                    command.Dispose();
                }
            }
            else
            {
                MacroMoveCommand command = new MacroMoveCommand(macro, targetMacro, macro.Parent as MacroCategory, targetCategory);
                if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Makes a macro from dragged actions. Each action is copied through the active data
        /// manager, so the originals are untouched. On the macro activity the new macro goes into
        /// its first category, on a category into that category; on a macro the copies replace the
        /// macro's whole action list, and the macro is reselected afterwards.
        /// </summary>
        private void PerFormDragDropActions(Collection<Action> draggedActions, TreeNode targetNode)
        {
            if (draggedActions == null || draggedActions.Count == 0)
            {
                return;
            }
            if (targetNode == null)
            {
                return;
            }
            MacroActivity macroActivity = dataManager.GetReusableMacrosActivity();
            if (targetNode.Tag is MacroActivity)
            {
                Macro macro = dataManager.CreateMacro();
                foreach (Action action in draggedActions)
                {
                    macro.ActionList.AddAction(action.CreateCopy(dataManager) as Action);
                }
                MacroCategory category = macroActivity.GetMacroCategories()[0];
                MacroInsertCommand command = new MacroInsertCommand(macro, null, category, macroActivity);
                if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                {
                    command.Dispose();
                }
            }
            else if (targetNode.Tag is MacroCategory)
            {
                MacroCategory category = targetNode.Tag as MacroCategory;
                Macro macro = dataManager.CreateMacro();
                foreach (Action action in draggedActions)
                {
                    macro.ActionList.AddAction(action.CreateCopy(dataManager) as Action);
                }
                MacroInsertCommand command = new MacroInsertCommand(macro, null, category, macroActivity);
                if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                {
                    command.Dispose();
                }
            }
            else if (targetNode.Tag is Macro)
            {
                MacroNode macroNode = targetNode as MacroNode;
                Macro macro = macroNode.Tag as Macro;
                Collection<Action> actions = new Collection<Action>();
                foreach (Action action in draggedActions)
                {
                    actions.Add(action.CreateCopy(dataManager) as Action);
                }
                ActionReplaceCommand command = new ActionReplaceCommand(macro.ActionList, actions);
                if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                {
                    command.Dispose();
                    return;
                }
                ProjectTree.SelectedNode = macroNode;
                UpdateSelectedNodeProperties();
            }
        }

        /// <summary>
        /// Makes a function action from the dragged function, with the device taken from the
        /// function's parent. On the macro activity or a category it becomes a new one-action
        /// macro; on a macro it is appended. The action is disposed when the command is refused.
        /// </summary>
        private void PerformDragDropFunction(Function draggedFunction, TreeNode targetNode)
        {
            if (draggedFunction == null)
            {
                return;
            }
            if (targetNode == null)
            {
                return;
            }
            MacroActivity macroActivity = dataManager.GetReusableMacrosActivity();
            if (targetNode.Tag is MacroActivity)
            {
                Macro macro = dataManager.CreateMacro();
                MacroCategory category = macroActivity.GetMacroCategories()[0];
                FunctionAction functionAction = dataManager.CreateFunctionAction();
                functionAction.Device = draggedFunction.Parent as Device;
                functionAction.Function = draggedFunction;
                macro.ActionList.AddAction(functionAction);
                MacroInsertCommand command = new MacroInsertCommand(macro, null, category, macroActivity);
                if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                {
                    functionAction.Dispose();
                    command.Dispose();
                }
            }
            else if (targetNode.Tag is MacroCategory)
            {
                MacroCategory category = targetNode.Tag as MacroCategory;
                Macro macro = dataManager.CreateMacro();
                FunctionAction functionAction = dataManager.CreateFunctionAction();
                functionAction.Device = draggedFunction.Parent as Device;
                functionAction.Function = draggedFunction;
                macro.ActionList.AddAction(functionAction);
                MacroInsertCommand command = new MacroInsertCommand(macro, null, category, macroActivity);
                if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                {
                    functionAction.Dispose();
                    command.Dispose();
                }
            }
            else if (targetNode.Tag is Macro)
            {
                MacroNode macroNode = targetNode as MacroNode;
                Macro macro = macroNode.Tag as Macro;
                FunctionAction functionAction = dataManager.CreateFunctionAction();
                functionAction.Device = draggedFunction.Parent as Device;
                functionAction.Function = draggedFunction;
                Action referenceAction = null;
                // The last existing action is the reference for the insert; an empty list gives
                // null.
                if (macro.ActionList.ActionCount > 0)
                {
                    referenceAction = macro.ActionList.GetActions()[macro.ActionList.ActionCount - 1];
                }
                ActionInsertCommand command = new ActionInsertCommand(functionAction, referenceAction, macro.ActionList);
                if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                {
                    functionAction.Dispose();
                    command.Dispose();
                    return;
                }
                ProjectTree.SelectedNode = macroNode;
                UpdateSelectedNodeProperties();
            }
        }

        /// <summary>
        /// Same three cases as PerformDragDropFunction, using a delay action that copies the
        /// dragged delay's value.
        /// </summary>
        private void PerformDragDropDelay(DeviceDelay draggedDelay, TreeNode targetNode)
        {
            if (draggedDelay == null)
            {
                return;
            }
            if (targetNode == null)
            {
                return;
            }
            MacroActivity macroActivity = dataManager.GetReusableMacrosActivity();
            if (targetNode.Tag is MacroActivity)
            {
                Macro macro = dataManager.CreateMacro();
                MacroCategory category = macroActivity.GetMacroCategories()[0];
                DelayAction delayAction = dataManager.CreateDelayAction();
                delayAction.Delay = draggedDelay.Delay;
                macro.ActionList.AddAction(delayAction);
                MacroInsertCommand command = new MacroInsertCommand(macro, null, category, macroActivity);
                if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                {
                    delayAction.Dispose();
                    command.Dispose();
                }
            }
            else if (targetNode.Tag is MacroCategory)
            {
                MacroCategory category = targetNode.Tag as MacroCategory;
                Macro macro = dataManager.CreateMacro();
                DelayAction delayAction = dataManager.CreateDelayAction();
                delayAction.Delay = draggedDelay.Delay;
                macro.ActionList.AddAction(delayAction);
                MacroInsertCommand command = new MacroInsertCommand(macro, null, category, macroActivity);
                if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                {
                    delayAction.Dispose();
                    command.Dispose();
                }
            }
            else if (targetNode.Tag is Macro)
            {
                MacroNode macroNode = targetNode as MacroNode;
                Macro macro = macroNode.Tag as Macro;
                DelayAction delayAction = dataManager.CreateDelayAction();
                delayAction.Delay = draggedDelay.Delay;
                Action referenceAction = null;
                if (macro.ActionList.ActionCount > 0)
                {
                    referenceAction = macro.ActionList.GetActions()[macro.ActionList.ActionCount - 1];
                }
                ActionInsertCommand command = new ActionInsertCommand(delayAction, referenceAction, macro.ActionList);
                if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                {
                    delayAction.Dispose();
                    command.Dispose();
                    return;
                }
                ProjectTree.SelectedNode = macroNode;
                UpdateSelectedNodeProperties();
            }
        }

        /// <summary>
        /// Walks up from targetElement through Parent and returns true when draggedElement is one
        /// of its ancestors. The target itself is not compared, and reaching a null Parent returns
        /// false.
        /// </summary>
        private bool ContainsElement(Element draggedElement, Element targetElement)
        {
            if (targetElement.Parent == null)
            {
                return false;
            }
            if (targetElement.Parent.Equals(draggedElement))
            {
                return true;
            }
            return ContainsElement(draggedElement, targetElement.Parent);
        }

        private void MenuInsertActivity_Click(object sender, EventArgs e)
        {
            InsertActivity();
        }

        /// <summary>
        /// Each of the four special-activity handlers creates its activity type through the active
        /// data manager and places it with PerfrormInsertActivity. EnableOrDisableSpecialActivities
        /// can disable these entries.
        /// </summary>
        private void MenuInsertEscientMusicServer_Click(object sender, EventArgs e)
        {
            EscientServerActivity activity = dataManager.CreateEscientServerActivity();
            PerfrormInsertActivity(activity);
        }

        private void MenuInsertLutronLightingSystem_Click(object sender, EventArgs e)
        {
            LutronLightingActivity activity = dataManager.CreateLightingControlActivity();
            PerfrormInsertActivity(activity);
        }

        private void MenuInsertIMergeServer_Click(object sender, EventArgs e)
        {
            IMergeServerActivity activity = dataManager.CreateIMergeServerActivity();
            PerfrormInsertActivity(activity);
        }

        private void MenuInsertWindowsMediaCenter_Click(object sender, EventArgs e)
        {
            WindowsMediaCenterActivity activity = dataManager.CreateWindowsMediaCenterActivity();
            PerfrormInsertActivity(activity);
        }

        /// <summary>
        /// The menu and toolbar path skips IsInsertPageAllowed; PerformInsertPage still returns
        /// without effect for the solution node and the special activity types.
        /// </summary>
        private void MenuInsertPage_Click(object sender, EventArgs e)
        {
            PerformInsertPage(dataManager.CreatePage());
        }

        private void MenuInsertOverlayPage_Click(object sender, EventArgs e)
        {
            InsertOverlayPage();
        }

        /// <summary>
        /// Menu entry for a new macro category, submitted with undo enabled.
        /// </summary>
        private void MenuInsertMacroCategory_Click(object sender, EventArgs e)
        {
            PerFormInsertMacroCategory(dataManager.CreateMacroCategory(), true);
        }

        /// <summary>
        /// Menu entry for a new macro, submitted with undo enabled.
        /// </summary>
        private void MenuInsertMacro_Click(object sender, EventArgs e)
        {
            PerFormInsertMacro(dataManager.CreateMacro(), true);
        }

        /// <summary>
        /// The menu and toolbar Delete calls PerformDelete without checking IsDeleteAllowed; the
        /// Delete key path checks it first.
        /// </summary>
        private void MenuDelete_Click(object sender, EventArgs e)
        {
            PerformDelete();
        }

        private void MenuCut_Click(object sender, EventArgs e)
        {
            PerformCut();
        }

        private void MenuCopy_Click(object sender, EventArgs e)
        {
            PerformCopy();
        }

        private void MenuPaste_Click(object sender, EventArgs e)
        {
            PerformPaste();
        }

        /// <summary>
        /// Strips every character the platform forbids in file names, so "Living/Room?" becomes
        /// "LivingRoom". A name made only of such characters becomes an empty string.
        /// </summary>
        private string RemoveInvalidFilenameCharacters(string name)
        {
            char[] invalidChars = Path.GetInvalidFileNameChars();
            foreach (char invalidChar in invalidChars)
            {
                name = name.Replace(invalidChar.ToString(), "");
            }
            return name;
        }

        /// <summary>
        /// Saves the selected page or activity to the gallery as a file. A gallery category that is
        /// selected is used, otherwise a new one is created. The file name comes from the element's
        /// name with invalid characters removed.
        /// </summary>
        private void MenuSaveToGallery_Click(object sender, EventArgs e)
        {
            TreeNode selectedNode = ProjectTree.SelectedNode;
            if (selectedNode == null)
            {
                return;
            }
            if (selectedNode is PageNode)
            {
                Page page = selectedNode.Tag as Page;
                if (page != null)
                {
                    string categoryName = MainForm.GalleryManager.GetSelectedCategoryName(GalleryItemType.Pages);
                    if (categoryName == null)
                    {
                        categoryName = MainForm.GalleryManager.CreateNewCategory(GalleryItemType.Pages);
                    }
                    string filePath = null;
                    string itemName = RemoveInvalidFilenameCharacters(page.Name);
                    // The dialog appears only when an item of that name already exists or the
                    // cleaned name is empty; otherwise the path returned by ItemExists is used.
                    // Cancelling the dialog saves nothing.
                    if (GalleryManager.ItemExists(GalleryItemType.Pages, categoryName, itemName, out filePath) || itemName == "")
                    {
                        SaveToGalleryDialog dialog = new SaveToGalleryDialog(GalleryItemType.Pages, categoryName, itemName);
                        DialogResult result = dialog.ShowDialog();
                        if (result == DialogResult.Cancel)
                        {
                            return;
                        }
                        filePath = dialog.FilePath;
                    }
                    TreeNode currentNode = ProjectTree.SelectedNode;
                    // The save runs through the data manager of the project that holds the
                    // selected element.
                    Project project = SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(currentNode.Tag as Element);
                    XgfManager xgfManager = new XgfManager(project.DataManager);
                    xgfManager.SavePage(page, filePath, project.ProntoType);
                    MainForm.GalleryManager.RefreshCategory(GalleryItemType.Pages, categoryName);
                }
            }
            else
            {
                Activity activity = selectedNode.Tag as Activity;
                if (activity != null)
                {
                    string categoryName = MainForm.GalleryManager.GetSelectedCategoryName(GalleryItemType.Activities);
                    if (categoryName == null)
                    {
                        categoryName = MainForm.GalleryManager.CreateNewCategory(GalleryItemType.Activities);
                    }
                    string filePath = null;
                    string itemName = RemoveInvalidFilenameCharacters(activity.Name);
                    if (GalleryManager.ItemExists(GalleryItemType.Activities, categoryName, itemName, out filePath) || itemName == "")
                    {
                        SaveToGalleryDialog dialog = new SaveToGalleryDialog(GalleryItemType.Activities, categoryName, itemName);
                        DialogResult result = dialog.ShowDialog();
                        if (result == DialogResult.Cancel)
                        {
                            return;
                        }
                        filePath = dialog.FilePath;
                    }
                    TreeNode currentNode = ProjectTree.SelectedNode;
                    Project project = SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(currentNode.Tag as Element);
                    XgfManager xgfManager = new XgfManager(project.DataManager);
                    xgfManager.SaveActivity(activity, filePath, activity.ProntoType);
                    string layoutCategory;
                    // Activities are refreshed under the layout category matching the project's
                    // display mode rather than under categoryName; any layout other than portrait
                    // counts as landscape.
                    switch (Project.GetLayoutForProntoType(project.ProntoType))
                    {
                        case PageDisplayMode.PortraitMode:
                            layoutCategory = StringEnum.GetStringValue(PageDisplayMode.PortraitMode);
                            break;
                        case PageDisplayMode.LandscapeMode:
                        default:
                            layoutCategory = StringEnum.GetStringValue(PageDisplayMode.LandscapeMode);
                            break;
                    }
                    MainForm.GalleryManager.RefreshCategory(GalleryItemType.Activities, layoutCategory);
                }
            }
        }

        /// <summary>
        /// Saves the selected activity as a script module file, using the same naming and overwrite
        /// rules as the gallery save.
        /// </summary>
        private void MenuSaveToProntoScriptModules_Click(object sender, EventArgs e)
        {
            TreeNode selectedNode = ProjectTree.SelectedNode;
            if (selectedNode == null)
            {
                return;
            }
            Activity activity = selectedNode.Tag as Activity;
            if (activity != null)
            {
                // Remembers whether the category was created here, because a new category folder
                // must also be registered after the first file lands in it.
                bool newCategory = false;
                string categoryName = MainForm.ScriptManager.GetSelectedCategoryName(ScriptItemType.Categories);
                if (categoryName == null)
                {
                    categoryName = MainForm.ScriptManager.CreateNewCategory(ScriptItemType.Categories);
                    newCategory = true;
                }
                string filePath = null;
                string itemName = RemoveInvalidFilenameCharacters(activity.Name);
                if (ProntoScriptManager.ItemExists(ScriptItemType.Categories, categoryName, itemName, out filePath) || itemName == "")
                {
                    SaveToGalleryDialog dialog = new SaveToGalleryDialog(ScriptItemType.Categories, categoryName, itemName);
                    DialogResult result = dialog.ShowDialog();
                    if (result == DialogResult.Cancel)
                    {
                        return;
                    }
                    filePath = dialog.FilePath;
                }
                TreeNode currentNode = ProjectTree.SelectedNode;
                Project project = SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(currentNode.Tag as Element);
                XgfManager xgfManager = new XgfManager(project.DataManager);
                xgfManager.SaveActivity(activity, filePath, activity.ProntoType);
                if (newCategory)
                {
                    // The category folder is the saved path with the separator, item name and
                    // ".xgf" removed, so ".../Lights/Dimmer.xgf" gives ".../Lights".
                    string categoryPath = filePath.Replace(Path.DirectorySeparatorChar + itemName + ".xgf", "");
                    DirectoryInfo categoryDirectory = new DirectoryInfo(categoryPath);
                    MainForm.ScriptManager.PupulateNewCategory(categoryDirectory);
                }
                MainForm.ScriptManager.RefreshCategory(ScriptItemType.Categories, categoryName);
            }
        }

        private void MenuImportProject_Click(object sender, EventArgs e)
        {
            ImportProject();
        }

        private void MenuExportProject_Click(object sender, EventArgs e)
        {
            // The context menu export always exports the active project, not necessarily the one
            // selected.
            ExportProject(SolutionManager.Instance.ActiveProject);
        }

        /// <summary>
        /// Toggles the selected node and, for activities, records the result as the user's own
        /// choice.
        /// </summary>
        private void MenuCollapseExpand_Click(object sender, EventArgs e)
        {
            TreeNode selectedNode = ProjectTree.SelectedNode;
            if (selectedNode != null)
            {
                selectedNode.Toggle();
            }
            if (selectedNode is ActivityNode)
            {
                (selectedNode as ActivityNode).UserExpanded = selectedNode.IsExpanded;
            }
        }

        /// <summary>
        /// Expands everything, restores the selection if expanding cleared it, then records each
        /// node's state as user-chosen.
        /// </summary>
        private void MenuExpandAll_Click(object sender, EventArgs e)
        {
            TreeNode selectedNode = ProjectTree.SelectedNode;
            ProjectTree.ExpandAll();
            if (ProjectTree.SelectedNode == null)
            {
                ProjectTree.SelectedNode = selectedNode;
            }
            SetUserExpandedFlagOnAllNodes();
        }

        /// <summary>
        /// Collapses everything; a selected page or properties node would be hidden, so its
        /// activity is selected instead and its view opened.
        /// </summary>
        private void MenuCollapseAll_Click(object sender, EventArgs e)
        {
            TreeNode selectedNode = ProjectTree.SelectedNode;
            ProjectTree.CollapseAll();
            if (selectedNode is PageNode || selectedNode is ActivityPropertiesNode)
            {
                ProjectTree.SelectedNode = selectedNode.Parent;
                UpdateSelectedNodeProperties();
            }
            SetUserExpandedFlagOnAllNodes();
        }

        protected void MenuMoveUp_Click(object sender, EventArgs e)
        {
            PerformMoveUp();
        }

        /// <summary>
        /// Moves the selected activity, category, macro or page one place up by submitting a
        /// reorder command. The reference is usually the sibling two places above: with A, B, C and
        /// C selected, A is passed. The whole body runs inside a try whose catch ignores any
        /// exception.
        /// </summary>
        private void PerformMoveUp()
        {
            ProjectNode node = ProjectTree.SelectedNode as ProjectNode;
            if (node == null)
            {
                return;
            }
            if (!node.IsMoveUpAllowed())
            {
                return;
            }
            Element element = node.Tag as Element;
            if (element == null)
            {
                return;
            }
            // The first child has nothing above it, so index zero or less does nothing.
            int index = node.Index;
            if (index <= 0)
            {
                return;
            }
            try
            {
                if (element is Activity)
                {
                    Activity activity = element as Activity;
                    if (activity == null)
                    {
                        return;
                    }
                    Activity referenceActivity = node.PrevNode.PrevNode.Tag as Activity;
                    if (referenceActivity == null)
                    {
                        return;
                    }
                    ActivityReorderCommand command = new ActivityReorderCommand(activity, referenceActivity, dataManager);
                    if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                    {
                        command.Dispose();
                    }
                }
                else if (element is MacroCategory)
                {
                    MacroCategory category = element as MacroCategory;
                    if (category == null)
                    {
                        return;
                    }
                    MacroActivity macroActivity = category.Parent as MacroActivity;
                    if (macroActivity == null)
                    {
                        return;
                    }
                    MacroCategory referenceCategory;
                    // For the second category there is no sibling two places above, so the roles
                    // swap: the selected category becomes the reference and the category before it
                    // is the one moved.
                    if (macroActivity.IndexOf(category) == 1)
                    {
                        referenceCategory = category;
                        category = GetMacroCategoryNode(referenceCategory).PrevNode.Tag as MacroCategory;
                    }
                    else
                    {
                        referenceCategory = node.PrevNode.PrevNode.Tag as MacroCategory;
                    }
                    if (referenceCategory == null)
                    {
                        return;
                    }
                    MacroActivityNode macroActivityNode = GetActivityNode(macroActivity) as MacroActivityNode;
                    if (macroActivityNode == null)
                    {
                        return;
                    }
                    MacroCategoryReorderCommand command = new MacroCategoryReorderCommand(category, referenceCategory, macroActivity);
                    if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                    {
                        command.Dispose();
                    }
                }
                else if (element is Macro)
                {
                    Macro macro = element as Macro;
                    if (macro == null)
                    {
                        return;
                    }
                    MacroCategory category = macro.Parent as MacroCategory;
                    if (category == null)
                    {
                        return;
                    }
                    MacroActivity macroActivity = category.Parent as MacroActivity;
                    if (macroActivity == null)
                    {
                        return;
                    }
                    Macro referenceMacro;
                    // Same swap for the second macro in a category, using the category's model
                    // index.
                    if (category.IndexOf(macro) == 1)
                    {
                        referenceMacro = macro;
                        macro = GetMacroNode(referenceMacro).PrevNode.Tag as Macro;
                    }
                    else
                    {
                        referenceMacro = node.PrevNode.PrevNode.Tag as Macro;
                    }
                    if (referenceMacro == null)
                    {
                        return;
                    }
                    MacroCategoryNode categoryNode = GetMacroCategoryNode(category);
                    if (categoryNode == null)
                    {
                        return;
                    }
                    MacroReorderCommand command = new MacroReorderCommand(macro, referenceMacro, category);
                    if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                    {
                        command.Dispose();
                    }
                }
                else
                {
                    TreeNode parentNode = node.Parent;
                    if (parentNode == null)
                    {
                        return;
                    }
                    Page page = element as Page;
                    if (page == null)
                    {
                        return;
                    }
                    // For pages the reference can be null when the sibling two above has no Page
                    // in Tag, such as the properties node.
                    Page referencePage = node.PrevNode.PrevNode.Tag as Page;
                    Activity activity = page.Parent as Activity;
                    if (activity == null)
                    {
                        return;
                    }
                    PageReorderCommand command = new PageReorderCommand(page, referencePage, activity);
                    if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                    {
                        command.Dispose();
                    }
                }
            }
            catch
            {
            }
        }

        protected void MenuMoveDown_Click(object sender, EventArgs e)
        {
            PerformMoveDown();
        }

        /// <summary>
        /// Moves the selected element one place down by passing the next sibling as the reference
        /// to the same reorder commands. The node must allow it, and a missing next sibling or a
        /// wrong type ends the move; any exception is ignored by the catch.
        /// </summary>
        private void PerformMoveDown()
        {
            ProjectNode node = ProjectTree.SelectedNode as ProjectNode;
            if (node == null)
            {
                return;
            }
            if (!node.IsMoveDownAllowed())
            {
                return;
            }
            Element element = node.Tag as Element;
            if (element == null)
            {
                return;
            }
            try
            {
                if (element is Activity)
                {
                    Activity activity = element as Activity;
                    if (activity == null)
                    {
                        return;
                    }
                    Activity referenceActivity = node.NextNode.Tag as Activity;
                    if (referenceActivity == null)
                    {
                        return;
                    }
                    ActivityReorderCommand command = new ActivityReorderCommand(activity, referenceActivity, dataManager);
                    if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                    {
                        command.Dispose();
                    }
                }
                else if (element is MacroCategory)
                {
                    MacroCategory category = element as MacroCategory;
                    if (category == null)
                    {
                        return;
                    }
                    MacroActivity macroActivity = category.Parent as MacroActivity;
                    if (macroActivity == null)
                    {
                        return;
                    }
                    MacroActivityNode macroActivityNode = GetActivityNode(macroActivity) as MacroActivityNode;
                    if (macroActivityNode == null)
                    {
                        return;
                    }
                    MacroCategory referenceCategory = node.NextNode.Tag as MacroCategory;
                    if (referenceCategory == null)
                    {
                        return;
                    }
                    MacroCategoryReorderCommand command = new MacroCategoryReorderCommand(category, referenceCategory, macroActivity);
                    if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                    {
                        command.Dispose();
                    }
                }
                else if (element is Macro)
                {
                    Macro macro = element as Macro;
                    if (macro == null)
                    {
                        return;
                    }
                    MacroCategory category = macro.Parent as MacroCategory;
                    if (category == null)
                    {
                        return;
                    }
                    MacroActivity macroActivity = category.Parent as MacroActivity;
                    if (macroActivity == null)
                    {
                        return;
                    }
                    Macro referenceMacro = node.NextNode.Tag as Macro;
                    if (referenceMacro == null)
                    {
                        return;
                    }
                    MacroCategoryNode categoryNode = GetMacroCategoryNode(category);
                    if (categoryNode == null)
                    {
                        return;
                    }
                    MacroReorderCommand command = new MacroReorderCommand(macro, referenceMacro, category);
                    if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                    {
                        command.Dispose();
                    }
                }
                else
                {
                    TreeNode parentNode = node.Parent;
                    if (parentNode == null)
                    {
                        return;
                    }
                    Page page = element as Page;
                    if (page == null)
                    {
                        return;
                    }
                    Page referencePage = node.NextNode.Tag as Page;
                    if (referencePage == null)
                    {
                        return;
                    }
                    Activity activity = page.Parent as Activity;
                    if (activity == null)
                    {
                        return;
                    }
                    PageReorderCommand command = new PageReorderCommand(page, referencePage, activity);
                    if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                    {
                        command.Dispose();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Toggles the selected page's visibility through a command and refreshes its image on
        /// success.
        /// </summary>
        protected void MenuHidePage_Click(object sender, EventArgs e)
        {
            PageNode pageNode = ProjectTree.SelectedNode as PageNode;
            if (pageNode == null)
            {
                return;
            }
            Page page = pageNode.Tag as Page;
            if (page == null)
            {
                return;
            }
            PageVisibilityCommand command = new PageVisibilityCommand(page);
            if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
                return;
            }
            pageNode.UpdateImage();
        }

        /// <summary>
        /// Toggles the selected page's lock through a command and refreshes its image on success.
        /// </summary>
        protected void MenuLockPage_Click(object sender, EventArgs e)
        {
            PageNode pageNode = ProjectTree.SelectedNode as PageNode;
            if (pageNode == null)
            {
                return;
            }
            Page page = pageNode.Tag as Page;
            if (page == null)
            {
                return;
            }
            PageLockCommand command = new PageLockCommand(page);
            if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
                return;
            }
            pageNode.UpdateImage();
        }

        /// <summary>
        /// Cut, copy, paste and delete permissions are decided by the selected node; without a
        /// selected ProjectNode each answer is false.
        /// </summary>
        public override bool IsCutAllowed()
        {
            ProjectNode node = ProjectTree.SelectedNode as ProjectNode;
            if (node == null)
            {
                return false;
            }
            return node.IsCutAllowed();
        }

        public override bool IsCopyAllowed()
        {
            ProjectNode node = ProjectTree.SelectedNode as ProjectNode;
            if (node == null)
            {
                return false;
            }
            return node.IsCopyAllowed();
        }

        public override bool IsPasteAllowed(ClipboardContentType contentType)
        {
            ProjectNode node = ProjectTree.SelectedNode as ProjectNode;
            if (node == null)
            {
                return false;
            }
            return node.IsPasteAllowed(contentType);
        }

        public override bool IsDeleteAllowed()
        {
            ProjectNode node = ProjectTree.SelectedNode as ProjectNode;
            if (node == null)
            {
                return false;
            }
            return node.IsDeleteAllowed();
        }

        /// <summary>
        /// Activities can be inserted anywhere except with no selection or with the solution node
        /// selected; PerfrormInsertActivity turns the selection into a position.
        /// </summary>
        public bool IsInsertActivityAllowed()
        {
            TreeNode selectedNode = ProjectTree.SelectedNode;
            if (selectedNode == null)
            {
                return false;
            }
            if (selectedNode is SolutionNode)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when the activity of the selection, found through GetActiveActivityNode, says it
        /// can take an overlay page.
        /// </summary>
        public bool IsInsertOverlayPageAllowed()
        {
            ActivityNode activityNode = GetActiveActivityNode();
            if (activityNode == null)
            {
                return false;
            }
            Activity activity = activityNode.Tag as Activity;
            return activity.IsInsertOverlayPageAllowed();
        }

        /// <summary>
        /// Pages can be inserted with a normal or home activity selected, or a normal, home or
        /// overlay page; every other element type, including a properties node's activity, is
        /// decided by ElementType.
        /// </summary>
        public bool IsInsertPageAllowed()
        {
            TreeNode selectedNode = ProjectTree.SelectedNode;
            if (selectedNode == null)
            {
                return false;
            }
            Element element = selectedNode.Tag as Element;
            if (element == null)
            {
                return false;
            }
            switch (element.ElementType)
            {
                case ElementType.Activity:
                case ElementType.HomeActivity:
                    return true;
                case ElementType.Page:
                    Page page = element as Page;
                    if (page == null)
                    {
                        return false;
                    }
                    if (page.Type == PageType.Normal || page.Type == PageType.Home || page.Type == PageType.Overlay)
                    {
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Dispatches Cut by node type; the solution node, properties nodes and other types do
        /// nothing.
        /// </summary>
        public override void PerformCut()
        {
            TreeNode selectedNode = ProjectTree.SelectedNode;
            if (selectedNode == null)
            {
                return;
            }
            if (selectedNode is MacroCategoryNode)
            {
                CutMacroCategory(selectedNode as MacroCategoryNode);
                return;
            }
            if (selectedNode is MacroNode)
            {
                CutMacro(selectedNode as MacroNode);
                return;
            }
            if (selectedNode is PageNode)
            {
                CutPage(selectedNode as PageNode);
                return;
            }
            if (selectedNode is ActivityNode)
            {
                CutActivity(selectedNode as ActivityNode);
                return;
            }
            if (selectedNode is SolutionProjectNode)
            {
                CutProject(selectedNode as SolutionProjectNode);
            }
        }

        /// <summary>
        /// Dispatches Delete by node type; the solution node and properties nodes do nothing.
        /// </summary>
        public override void PerformDelete()
        {
            TreeNode selectedNode = ProjectTree.SelectedNode;
            if (selectedNode == null)
            {
                return;
            }
            if (selectedNode is MacroCategoryNode)
            {
                DeleteMacroCategory(selectedNode as MacroCategoryNode);
                return;
            }
            if (selectedNode is MacroNode)
            {
                DeleteMacro(selectedNode as MacroNode);
                return;
            }
            if (selectedNode is PageNode)
            {
                DeletePage(selectedNode as PageNode);
                return;
            }
            if (selectedNode is ActivityNode)
            {
                DeleteActivity(selectedNode as ActivityNode);
                return;
            }
            if (selectedNode is SolutionProjectNode)
            {
                DeleteProject(selectedNode as SolutionProjectNode);
            }
        }

        public override void PerformCopy()
        {
            TreeNode selectedNode = ProjectTree.SelectedNode;
            // A properties node carries its activity in Tag, so copying it would copy the whole
            // activity; it is skipped instead.
            if (selectedNode is ActivityPropertiesNode)
            {
                return;
            }
            Element element = selectedNode.Tag as Element;
            if (element == null)
            {
                return;
            }
            dataManager.CopyToClipboard(element);
        }

        /// <summary>
        /// Pastes the clipboard content next to the selection. The selected element must accept the
        /// clipboard's content type, and each node type supplies the references the paste commands
        /// need. Only a clipboard that yields exactly one element is pasted.
        /// </summary>
        public override void PerformPaste()
        {
            TreeNode selectedNode = ProjectTree.SelectedNode;
            if (selectedNode == null)
            {
                return;
            }
            Element element = selectedNode.Tag as Element;
            if (element == null || !element.IsPasteAllowed(MainForm.Clipboard.ContentType))
            {
                return;
            }
            Activity referenceActivity = null;
            Page referencePage = null;
            MacroCategory referenceCategory = null;
            Macro referenceMacro = null;
            Project referenceProject = null;
            if (selectedNode is MacroNode)
            {
                referenceMacro = selectedNode.Tag as Macro;
                if (referenceMacro == null)
                {
                    return;
                }
                referenceCategory = referenceMacro.Parent as MacroCategory;
                if (referenceCategory == null)
                {
                    return;
                }
                referenceActivity = referenceCategory.Parent as MacroActivity;
                if (referenceActivity == null)
                {
                    return;
                }
            }
            else if (selectedNode is MacroCategoryNode)
            {
                referenceCategory = selectedNode.Tag as MacroCategory;
                if (referenceCategory == null)
                {
                    return;
                }
                referenceActivity = referenceCategory.Parent as MacroActivity;
                if (referenceActivity == null)
                {
                    return;
                }
            }
            else if (selectedNode is MacroActivityNode)
            {
                referenceActivity = selectedNode.Tag as MacroActivity;
                if (referenceActivity == null)
                {
                    return;
                }
                // With the macro activity selected, the last category is the reference; an
                // activity without categories leaves it null.
                Collection<MacroCategory> categories = (referenceActivity as MacroActivity).GetMacroCategories();
                if (categories.Count > 0)
                {
                    referenceCategory = categories[categories.Count - 1];
                }
            }
            else if (selectedNode is PageNode)
            {
                referencePage = selectedNode.Tag as Page;
                if (referencePage == null)
                {
                    return;
                }
                referenceActivity = referencePage.Parent as Activity;
                if (referenceActivity == null)
                {
                    return;
                }
            }
            else if (selectedNode is ActivityPropertiesNode)
            {
                selectedNode = selectedNode.Parent;
                referenceActivity = selectedNode.Tag as Activity;
                if (referenceActivity == null)
                {
                    return;
                }
            }
            else if (selectedNode is SolutionProjectNode)
            {
                referenceProject = selectedNode.Tag as Project;
                if (referenceProject == null)
                {
                    return;
                }
            }
            else
            {
                // An activity node gives its last child as reference page, so a pasted page ends
                // up placed after the activity's existing pages.
                referenceActivity = selectedNode.Tag as Activity;
                if (referenceActivity == null)
                {
                    return;
                }
                referencePage = selectedNode.LastNode.Tag as Page;
            }
            Collection<Element> elements;
            // A project on the clipboard is pasted as a fresh copy, so the same clipboard can be
            // pasted again; other content is copied out through the active project's data manager.
            if (MainForm.Clipboard.ContentType == ClipboardContentType.Project)
            {
                elements = new Collection<Element>();
                elements.Add((MainForm.Clipboard.Content as Project).CreateCopy());
            }
            else
            {
                elements = SolutionManager.Instance.ActiveProject.DataManager.CopyFromClipboard();
            }
            if (elements.Count == 1)
            {
                switch (elements[0].ElementType)
                {
                    case ElementType.Activity:
                    case ElementType.EscientServerActivity:
                    case ElementType.IMergeServerActivity:
                    case ElementType.LutronLightingActivity:
                    case ElementType.WindowsMediaCenterActivity:
                        {
                            Activity activity = elements[0] as Activity;
                            if (activity == null)
                            {
                                return;
                            }
                            // The system activity cannot be a paste reference, so the home
                            // activity at HomeActivity.Index among its siblings is used instead.
                            if (referenceActivity.Type == ActivityType.System)
                            {
                                referenceActivity = GetActivityNode(referenceActivity).Parent.Nodes[HomeActivity.Index].Tag as Activity;
                                if (referenceActivity == null)
                                {
                                    return;
                                }
                            }
                            PasteActivity(activity, referenceActivity, dataManager);
                            break;
                        }
                    case ElementType.Page:
                        {
                            Page page = elements[0] as Page;
                            if (page == null)
                            {
                                return;
                            }
                            PastePage(page, referencePage, referenceActivity);
                            break;
                        }
                    case ElementType.MacroCategory:
                        {
                            MacroCategory category = elements[0] as MacroCategory;
                            if (category == null)
                            {
                                return;
                            }
                            PasteMacroCategory(category, referenceCategory, referenceActivity as MacroActivity);
                            break;
                        }
                    case ElementType.Macro:
                        {
                            Macro macro = elements[0] as Macro;
                            if (macro == null)
                            {
                                return;
                            }
                            PasteMacro(macro, referenceMacro, referenceCategory, referenceActivity as MacroActivity);
                            break;
                        }
                    case ElementType.Project:
                        {
                            Project project = elements[0] as Project;
                            if (project == null)
                            {
                                return;
                            }
                            PasteProject(project, referenceProject, SolutionManager.Instance.ActiveSolution.DataManager);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Keeps a project's activity nodes in step with its data manager. The sender is matched to
        /// a project by data manager identity, and a sender that belongs to no project is ignored.
        /// Added and restored activities are inserted at the event's index, so the project node's
        /// children must mirror the data manager's activity order.
        /// </summary>
        private void dataManager_ActivityListChanged(object sender, ActivityListChangeEventArgs e)
        {
            DataManager senderDataManager = sender as DataManager;
            if (senderDataManager == null)
            {
                return;
            }
            Project project = null;
            foreach (Project candidate in SolutionManager.Instance.ActiveSolution.DataManager.GetProjects())
            {
                if (candidate.DataManager == senderDataManager)
                {
                    project = candidate;
                    break;
                }
            }
            if (project == null)
            {
                return;
            }
            SolutionProjectNode projectNode = GetProjectNode(project);
            ActivityNode activityNode = null;
            if (e.Added)
            {
                activityNode = CreateActivityNode(e.Item[0]);
                if (projectNode != null)
                {
                    projectNode.Nodes.Insert(e.Index[0], activityNode);
                    ProjectTree.SelectedNode = activityNode;
                    UpdateSelectedNodeProperties();
                }
            }
            // A removal refreshes the view only when the removed activity was on display, so an
            // unrelated view stays open.
            if (e.Deleted || e.Removed)
            {
                bool displayed = this.ViewManager.IsActivityDisplayed(e.Item[0]);
                activityNode = GetActivityNode(e.Item[0]);
                RemoveNode(activityNode);
                if (displayed)
                {
                    UpdateSelectedNodeProperties();
                }
            }
            // A reorder moves the existing node, with its page nodes and subscriptions, to the new
            // index instead of rebuilding it.
            if (e.Reordered)
            {
                activityNode = GetActivityNode(e.Item[0]);
                activityNode.Remove();
                projectNode.Nodes.Insert(e.Index[0], activityNode);
                ProjectTree.SelectedNode = activityNode;
                UpdateSelectedNodeProperties();
            }
            if (e.Restored)
            {
                activityNode = CreateActivityNode(e.Item[0]);
                projectNode.Nodes.Insert(e.Index[0], activityNode);
                ProjectTree.SelectedNode = activityNode;
                UpdateSelectedNodeProperties();
            }
        }

        /// <summary>
        /// The solution node is the only root node; an empty tree gives null.
        /// </summary>
        private SolutionNode GetSolutionNode()
        {
            if (ProjectTree.Nodes.Count == 0)
            {
                return null;
            }
            SolutionNode solutionNode = ProjectTree.Nodes[0] as SolutionNode;
            return solutionNode;
        }

        /// <summary>
        /// Linear search of the solution node's children by Tag identity; null when not found.
        /// </summary>
        private SolutionProjectNode GetProjectNode(Project project)
        {
            SolutionNode solutionNode = GetSolutionNode();
            if (solutionNode == null)
            {
                return null;
            }
            foreach (TreeNode childNode in solutionNode.Nodes)
            {
                SolutionProjectNode projectNode = childNode as SolutionProjectNode;
                if (projectNode != null && projectNode.Tag == project)
                {
                    return projectNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks for the activity among one project's children by Tag identity.
        /// </summary>
        private ActivityNode GetActivityNode(Project project, Activity activity)
        {
            SolutionProjectNode projectNode = GetProjectNode(project);
            if (projectNode == null)
            {
                return null;
            }
            foreach (TreeNode childNode in projectNode.Nodes)
            {
                ActivityNode activityNode = childNode as ActivityNode;
                if (activityNode != null && activityNode.Tag == activity)
                {
                    return activityNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves the selection to an activity node: an activity directly, or a page's parent
        /// activity. Other selections give null.
        /// </summary>
        private ActivityNode GetActiveActivityNode()
        {
            TreeNode selectedNode = ProjectTree.SelectedNode;
            if (selectedNode == null)
            {
                return null;
            }
            Element element = selectedNode.Tag as Element;
            if (element == null)
            {
                return null;
            }
            Activity activity = null;
            if (element is Activity)
            {
                activity = element as Activity;
            }
            else if (element is Page)
            {
                activity = element.Parent as Activity;
            }
            if (activity != null)
            {
                return GetActivityNode(activity);
            }
            return null;
        }

        /// <summary>
        /// Searches the active project first, since it holds the activity in most calls, then every
        /// project node in the tree.
        /// </summary>
        private ActivityNode GetActivityNode(Activity activity)
        {
            if (SolutionManager.Instance.ActiveProject != null)
            {
                ActivityNode activeProjectNode = GetActivityNode(SolutionManager.Instance.ActiveProject, activity);
                if (activeProjectNode != null)
                {
                    return activeProjectNode;
                }
            }
            SolutionNode solutionNode = GetSolutionNode();
            if (solutionNode != null)
            {
                foreach (TreeNode childNode in solutionNode.Nodes)
                {
                    SolutionProjectNode projectNode = childNode as SolutionProjectNode;
                    if (projectNode != null)
                    {
                        Project project = projectNode.Tag as Project;
                        ActivityNode activityNode = GetActivityNode(project, activity);
                        if (activityNode != null)
                        {
                            return activityNode;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Scans the activity node's children, properties node included, for the page by Tag
        /// identity.
        /// </summary>
        private PageNode GetPageNode(Activity activity, Page page)
        {
            ActivityNode activityNode = GetActivityNode(activity);
            if (activityNode != null && activityNode.Tag == activity)
            {
                foreach (ProjectNode childNode in activityNode.Nodes)
                {
                    if (childNode.Tag == page)
                    {
                        return childNode as PageNode;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a category node anywhere in the tree. The stack receives loaded non-active
        /// projects first and the active project last, so the active one is popped and searched
        /// first. Within a project only the first macro activity node is searched, because the loop
        /// breaks after it.
        /// </summary>
        private MacroCategoryNode GetMacroCategoryNode(MacroCategory category)
        {
            Stack<Project> projects = new Stack<Project>();
            foreach (Project project in SolutionManager.Instance.ActiveSolution.DataManager.GetProjects())
            {
                if (project.Loaded && project != SolutionManager.Instance.ActiveProject)
                {
                    projects.Push(project);
                }
            }
            if (SolutionManager.Instance.ActiveProject != null)
            {
                projects.Push(SolutionManager.Instance.ActiveProject);
            }
            while (projects.Count > 0)
            {
                Project project = projects.Pop();
                if (project == null)
                {
                    continue;
                }
                SolutionProjectNode projectNode = GetProjectNode(project);
                if (projectNode == null)
                {
                    continue;
                }
                foreach (TreeNode childNode in projectNode.Nodes)
                {
                    MacroActivityNode macroActivityNode = childNode as MacroActivityNode;
                    if (macroActivityNode != null)
                    {
                        for (int index = 0; index < macroActivityNode.Nodes.Count; index++)
                        {
                            if (macroActivityNode.Nodes[index].Tag == category)
                            {
                                return macroActivityNode.Nodes[index] as MacroCategoryNode;
                            }
                        }
                        break;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a macro node, searching projects in the same order as GetMacroCategoryNode and
        /// only the first macro activity of each. Logs assertions and returns null when there is no
        /// solution or solution data manager.
        /// </summary>
        private MacroNode GetMacroNode(Macro macro)
        {
            if (SolutionManager.Instance == null || SolutionManager.Instance.ActiveSolution == null || SolutionManager.Instance.ActiveSolution.DataManager == null)
            {
                Zentevik.Pronto.Common.Log.Assert(!(SolutionManager.Instance == null));
                Zentevik.Pronto.Common.Log.Assert(!(SolutionManager.Instance.ActiveSolution == null));
                Zentevik.Pronto.Common.Log.Assert(!(SolutionManager.Instance.ActiveSolution.DataManager == null));
                return null;
            }
            Project activeProject = SolutionManager.Instance.ActiveProject;
            Collection<Project> allProjects = SolutionManager.Instance.ActiveSolution.DataManager.GetProjects();
            Stack<Project> projects = new Stack<Project>();
            foreach (Project project in allProjects)
            {
                if (project.Loaded && project != activeProject)
                {
                    projects.Push(project);
                }
            }
            if (activeProject != null)
            {
                projects.Push(activeProject);
            }
            while (projects.Count > 0)
            {
                Project project = projects.Pop();
                if (project == null)
                {
                    continue;
                }
                SolutionProjectNode projectNode = GetProjectNode(project);
                if (projectNode == null)
                {
                    continue;
                }
                foreach (TreeNode childNode in projectNode.Nodes)
                {
                    MacroActivityNode macroActivityNode = childNode as MacroActivityNode;
                    if (macroActivityNode != null)
                    {
                        for (int categoryIndex = 0; categoryIndex < macroActivityNode.Nodes.Count; categoryIndex++)
                        {
                            MacroCategoryNode categoryNode = macroActivityNode.Nodes[categoryIndex] as MacroCategoryNode;
                            if (categoryNode != null)
                            {
                                for (int macroIndex = 0; macroIndex < categoryNode.Nodes.Count; macroIndex++)
                                {
                                    MacroNode macroNode = categoryNode.Nodes[macroIndex] as MacroNode;
                                    if (macroNode != null && categoryNode.Nodes[macroIndex].Tag == macro)
                                    {
                                        return macroNode;
                                    }
                                }
                            }
                        }
                        break;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Node of the last activity in the active project's list; used as the target for gallery
        /// activity drops on empty space.
        /// </summary>
        private ActivityNode GetLastActivityNode()
        {
            Collection<Activity> activities = SolutionManager.Instance.ActiveProject.DataManager.GetActivities();
            if (activities == null)
            {
                return null;
            }
            Activity lastActivity = activities[activities.Count - 1];
            if (lastActivity == null)
            {
                return null;
            }
            return GetActivityNode(lastActivity);
        }

        /// <summary>
        /// A new active project changes which data manager later inserts and drops use, and which
        /// special activities are allowed.
        /// </summary>
        private void ActiveSolution_ActiveProjectChanged(Project project)
        {
            dataManager = project.DataManager;
            EnableOrDisableSpecialActivities();
        }

        /// <summary>
        /// Adds or removes project nodes as the solution's project list changes. A new or restored
        /// project is inserted at the event's index and its home activity's first page is selected.
        /// </summary>
        private void ActiveSolutionDataManager_ProjectListChanged(object sender, ProjectListChangeEventArgs e)
        {
            SolutionProjectNode projectNode;
            if (e.Added || e.Restored)
            {
                projectNode = CreateProjectNode(e.Item[0]);
                GetSolutionNode().Nodes.Insert(e.Index[0], projectNode);
                HomeActivity homeActivity = e.Item[0].GetHomeActivity();
                PageNode pageNode = GetPageNode(homeActivity, homeActivity.GetPages()[0]);
                ProjectTree.SelectedNode = pageNode;
                UpdateSelectedNodeProperties();
            }
            if (e.Deleted || e.Removed)
            {
                projectNode = GetProjectNode(e.Item[0]);
                if (projectNode == null)
                {
                    return;
                }
                // The next selection is chosen before removal, while the sibling links still
                // exist: the solution node for an only child, the previous sibling for the last
                // child, the next sibling otherwise.
                TreeNode nextSelectedNode;
                if (projectNode.Parent.Nodes.Count <= 1)
                {
                    nextSelectedNode = projectNode.Parent;
                }
                else if (projectNode.Parent.LastNode == projectNode)
                {
                    nextSelectedNode = projectNode.PrevNode;
                }
                else
                {
                    nextSelectedNode = projectNode.NextNode;
                }
                RemoveNode(projectNode);
                ProjectTree.SelectedNode = nextSelectedNode;
                UpdateSelectedNodeProperties();
            }
        }

        /// <summary>
        /// Shows a new master project name on the solution node when it comes from the active
        /// solution's data manager; changes made from this pane are skipped.
        /// </summary>
        private void ActiveSolutionDataManager_SolutionDataManagerAttributeChanged(object sender, SolutionDataManagerAttributeChangeEventArgs e)
        {
            if (e.Initiator == this)
            {
                return;
            }
            if (e.MasterProjectNameChanged)
            {
                SolutionDataManager solutionDataManager = sender as SolutionDataManager;
                Solution solution = SolutionManager.Instance.ActiveSolution;
                if (solutionDataManager != null && solution != null && solution.DataManager == solutionDataManager)
                {
                    SolutionNode solutionNode = GetSolutionNode();
                    if (solutionNode != null)
                    {
                        solutionNode.Text = solutionDataManager.MasterProjectName;
                    }
                }
            }
        }

        /// <summary>
        /// Renames a project node to the new project name and selects it; events with this pane as
        /// Initiator are skipped.
        /// </summary>
        private void project_ProjectAttributeChanged(object sender, ProjectAttributeChangeEventArgs e)
        {
            if (e.Initiator == this)
            {
                return;
            }
            Project project = sender as Project;
            if (project == null)
            {
                return;
            }
            if (e.NameChanged)
            {
                SolutionProjectNode projectNode = GetProjectNode(project);
                if (projectNode != null)
                {
                    projectNode.Text = project.Name;
                    ProjectTree.SelectedNode = projectNode;
                    UpdateSelectedNodeProperties();
                }
            }
        }

        /// <summary>
        /// Redraws the project node's display string, which can change when the project is
        /// modified.
        /// </summary>
        private void project_ProjectModified(object sender, DocumentChangeEventArgs e)
        {
            Project project = sender as Project;
            if (sender == null)
            {
                return;
            }
            SolutionProjectNode projectNode = GetProjectNode(project);
            if (projectNode != null)
            {
                projectNode.SetText(projectNode.GetDisplayString());
            }
        }

        /// <summary>
        /// A project type change can change which special activities are allowed, the project's
        /// display string and its icon.
        /// </summary>
        private void project_ProntoTypeChanged(object sender, ProjectProntoTypeChangeEventArgs e)
        {
            Project project = sender as Project;
            if (sender == null)
            {
                return;
            }
            SolutionProjectNode projectNode = GetProjectNode(project);
            if (projectNode != null)
            {
                EnableOrDisableSpecialActivities();
                ProjectTree.BeginUpdate();
                projectNode.SetText(projectNode.GetDisplayString());
                projectNode.UpdateImage();
                ProjectTree.EndUpdate();
            }
        }

        /// <summary>
        /// Sync state changes only alter the project icon.
        /// </summary>
        private void project_ProjectControlPanelSyncStateChanged(object sender, EventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            Project project = sender as Project;
            SolutionProjectNode projectNode = GetProjectNode(project);
            if (projectNode != null)
            {
                projectNode.UpdateImage();
            }
        }

        /// <summary>
        /// Keeps page nodes in step with an activity's page list, unless the pane is suspended.
        /// New, restored and reordered pages go to the model index plus one, because the properties
        /// node sits at child index 0: page 0 goes to tree index 1.
        /// </summary>
        private void activity_PageListChanged(object sender, PageListChangeEventArgs e)
        {
            if (suspended)
            {
                return;
            }
            PageNode pageNode = null;
            ActivityNode activityNode = null;
            Activity activity = sender as Activity;
            if (activity == null)
            {
                return;
            }
            if (e.Added)
            {
                activityNode = GetActivityNode(activity);
                if (activityNode != null)
                {
                    pageNode = CreatePageNode(e.Item[0]);
                    activityNode.Nodes.Insert(activity.IndexOf(e.Item[0]) + 1, pageNode);
                    ProjectTree.SelectedNode = pageNode;
                    UpdateSelectedNodeProperties();
                }
            }
            // Selection moves to the previous page only when the removed page was its parent's
            // last child.
            if (e.Deleted || e.Removed)
            {
                pageNode = GetPageNode(activity, e.Item[0]);
                if (pageNode != null)
                {
                    TreeNode nextSelectedNode = null;
                    if (pageNode == pageNode.Parent.LastNode)
                    {
                        nextSelectedNode = pageNode.PrevNode;
                    }
                    RemoveNode(pageNode);
                    if (nextSelectedNode != null)
                    {
                        ProjectTree.SelectedNode = nextSelectedNode;
                        UpdateSelectedNodeProperties();
                    }
                }
            }
            if (e.Reordered)
            {
                pageNode = GetPageNode(activity, e.Item[0]);
                TreeNode parentNode = pageNode.Parent;
                pageNode.Remove();
                parentNode.Nodes.Insert(activity.IndexOf(e.Item[0]) + 1, pageNode);
                ProjectTree.SelectedNode = pageNode;
                UpdateSelectedNodeProperties();
            }
            if (e.Restored)
            {
                activityNode = GetActivityNode(activity);
                if (activityNode != null)
                {
                    pageNode = CreatePageNode(e.Item[0]);
                    activityNode.Nodes.Insert(activity.IndexOf(e.Item[0]) + 1, pageNode);
                    ProjectTree.SelectedNode = pageNode;
                    UpdateSelectedNodeProperties();
                }
            }
            // A replaced page keeps its node and only gets a new image.
            if (e.Replaced)
            {
                pageNode = GetPageNode(activity, e.Item[0]);
                if (pageNode != null)
                {
                    pageNode.UpdateImage();
                }
            }
        }

        /// <summary>
        /// Renames an activity node and selects it; events with this pane as Initiator are skipped.
        /// </summary>
        private void activity_ActivityAttributeChanged(object sender, ActivityAttributeChangeEventArgs e)
        {
            if (e.Initiator == this)
            {
                return;
            }
            Activity activity = sender as Activity;
            if (activity == null)
            {
                return;
            }
            if (e.NameChanged)
            {
                ActivityNode activityNode = GetActivityNode(activity);
                if (activityNode != null)
                {
                    activityNode.Text = activity.Name;
                    ProjectTree.SelectedNode = activityNode;
                    UpdateSelectedNodeProperties();
                }
            }
        }

        /// <summary>
        /// Refreshes an activity's image when its state is valid; changes from this pane are
        /// skipped.
        /// </summary>
        private void activity_ElementStateChanged(object sender, ElementEventArgs e)
        {
            if (e.Initiator == this)
            {
                return;
            }
            Activity activity = sender as Activity;
            if (activity == null)
            {
                return;
            }
            if (e.Valid)
            {
                ActivityNode activityNode = GetActivityNode(activity);
                if (activityNode != null)
                {
                    activityNode.UpdateImage();
                }
            }
        }

        /// <summary>
        /// Renames or re-images a page node and selects it. Events with this pane as Initiator are
        /// skipped; for renames typed into the tree, the label edit has already put the new text on
        /// the node.
        /// </summary>
        private void page_PageAttributeChanged(object sender, PageAttributeChangeEventArgs e)
        {
            if (e.Initiator == this)
            {
                return;
            }
            PageNode pageNode = null;
            Page page = sender as Page;
            if (page == null)
            {
                return;
            }
            Activity activity = page.Parent as Activity;
            if (activity == null)
            {
                return;
            }
            if (e.NameChanged)
            {
                pageNode = GetPageNode(activity, page);
                if (pageNode != null)
                {
                    pageNode.Text = page.Name;
                    ProjectTree.SelectedNode = pageNode;
                    UpdateSelectedNodeProperties();
                }
            }
            if (e.VisibilityChanged || e.LockChanged)
            {
                pageNode = GetPageNode(activity, page);
                ProjectTree.SelectedNode = pageNode;
                pageNode.UpdateImage();
                UpdateSelectedNodeProperties();
            }
        }

        /// <summary>
        /// Refreshes a page's image and reopens the selected view when its state is valid; changes
        /// from this pane are skipped.
        /// </summary>
        private void page_ElementStateChanged(object sender, ElementEventArgs e)
        {
            if (e.Initiator == this)
            {
                return;
            }
            Page page = sender as Page;
            if (page == null)
            {
                return;
            }
            Activity activity = page.Parent as Activity;
            if (activity == null)
            {
                return;
            }
            if (e.Valid)
            {
                PageNode pageNode = GetPageNode(activity, page);
                pageNode.UpdateImage();
                UpdateSelectedNodeProperties();
            }
        }

        /// <summary>
        /// Keeps category nodes in step with a macro activity. Categories use the model index
        /// directly, since macro activities have no properties node. Ignored while suspended.
        /// </summary>
        private void MacroCategoryListChanged(object sender, MacroCategoryListChangeEventArgs e)
        {
            if (suspended)
            {
                return;
            }
            MacroActivity macroActivity = sender as MacroActivity;
            MacroActivityNode macroActivityNode = null;
            MacroCategoryNode categoryNode = null;
            if (macroActivity == null)
            {
                return;
            }
            if (e.Added)
            {
                macroActivityNode = (MacroActivityNode)GetActivityNode(macroActivity);
                if (macroActivityNode != null)
                {
                    categoryNode = CreateMacroCategoryNode(e.Item[0]);
                    macroActivityNode.Nodes.Insert(macroActivity.IndexOf(e.Item[0]), categoryNode);
                    ProjectTree.SelectedNode = categoryNode;
                    UpdateSelectedNodeProperties();
                }
            }
            if (e.Deleted || e.Removed)
            {
                categoryNode = GetMacroCategoryNode(e.Item[0]);
                if (categoryNode != null)
                {
                    TreeNode nextSelectedNode = null;
                    // Selection moves to the previous category only when the removed category was
                    // the last child.
                    if (categoryNode == categoryNode.Parent.LastNode)
                    {
                        nextSelectedNode = categoryNode.PrevNode;
                    }
                    RemoveNode(categoryNode);
                    if (nextSelectedNode != null)
                    {
                        ProjectTree.SelectedNode = nextSelectedNode;
                        UpdateSelectedNodeProperties();
                    }
                }
            }
            if (e.Reordered)
            {
                macroActivityNode = GetActivityNode(macroActivity) as MacroActivityNode;
                if (macroActivityNode != null)
                {
                    categoryNode = GetMacroCategoryNode(e.Item[0]);
                    macroActivityNode.Nodes.Remove(categoryNode);
                    macroActivityNode.Nodes.Insert(macroActivity.IndexOf(e.Item[0]), categoryNode);
                    ProjectTree.SelectedNode = categoryNode;
                    UpdateSelectedNodeProperties();
                }
            }
            if (e.Restored)
            {
                macroActivityNode = GetActivityNode(macroActivity) as MacroActivityNode;
                if (macroActivityNode != null)
                {
                    categoryNode = CreateMacroCategoryNode(e.Item[0]);
                    macroActivityNode.Nodes.Insert(macroActivity.IndexOf(e.Item[0]), categoryNode);
                    ProjectTree.SelectedNode = categoryNode;
                    UpdateSelectedNodeProperties();
                }
            }
        }

        /// <summary>
        /// Keeps macro nodes in step with a category's macro list; the index is the model index
        /// because category nodes hold only macro nodes.
        /// </summary>
        private void MacroCategoryMacroListChanged(object sender, MacroListChangeEventArgs e)
        {
            MacroCategory category = sender as MacroCategory;
            MacroCategoryNode categoryNode = null;
            MacroNode macroNode = null;
            if (category == null)
            {
                return;
            }
            if (e.Added)
            {
                categoryNode = GetMacroCategoryNode(category);
                if (categoryNode != null)
                {
                    macroNode = CreateMacroNode(e.Item[0]);
                    categoryNode.Nodes.Insert(category.IndexOf(e.Item[0]), macroNode);
                    ProjectTree.SelectedNode = macroNode;
                    UpdateSelectedNodeProperties();
                }
            }
            if (e.Deleted || e.Removed)
            {
                macroNode = GetMacroNode(e.Item[0]);
                if (macroNode != null)
                {
                    TreeNode nextSelectedNode = null;
                    if (macroNode == macroNode.Parent.LastNode)
                    {
                        nextSelectedNode = macroNode.PrevNode;
                    }
                    RemoveNode(macroNode);
                    if (nextSelectedNode != null)
                    {
                        ProjectTree.SelectedNode = nextSelectedNode;
                        UpdateSelectedNodeProperties();
                    }
                }
            }
            if (e.Reordered)
            {
                macroNode = GetMacroNode(e.Item[0]);
                categoryNode = GetMacroCategoryNode(category);
                if (macroNode != null && categoryNode != null)
                {
                    categoryNode.Nodes.Remove(macroNode);
                    categoryNode.Nodes.Insert(category.IndexOf(e.Item[0]), macroNode);
                    ProjectTree.SelectedNode = macroNode;
                    UpdateSelectedNodeProperties();
                }
            }
            if (e.Restored)
            {
                categoryNode = GetMacroCategoryNode(category);
                if (categoryNode != null)
                {
                    macroNode = CreateMacroNode(e.Item[0]);
                    categoryNode.Nodes.Insert(category.IndexOf(e.Item[0]), macroNode);
                    ProjectTree.SelectedNode = macroNode;
                    UpdateSelectedNodeProperties();
                }
            }
        }

        /// <summary>
        /// Renames a category node and selects it; events with this pane as Initiator are skipped,
        /// as are categories whose parent is not an Activity.
        /// </summary>
        private void MacroCategoryAttributeChanged(object sender, MacroCategoryAttributeChangeEventArgs e)
        {
            if (e.Initiator == this)
            {
                return;
            }
            MacroCategory category = sender as MacroCategory;
            if (category == null)
            {
                return;
            }
            Activity activity = category.Parent as Activity;
            if (activity == null)
            {
                return;
            }
            if (e.NameChanged)
            {
                MacroCategoryNode categoryNode = GetMacroCategoryNode(category);
                if (categoryNode != null)
                {
                    categoryNode.Text = category.Name;
                    ProjectTree.SelectedNode = categoryNode;
                    UpdateSelectedNodeProperties();
                }
            }
        }

        /// <summary>
        /// Renames a macro node and selects it; events with this pane as Initiator are skipped, as
        /// are macros whose parent is not a MacroCategory.
        /// </summary>
        private void MacroAttributeChanged(object sender, MacroAttributeChangeEventArgs e)
        {
            if (e.Initiator == this)
            {
                return;
            }
            Macro macro = sender as Macro;
            if (macro == null)
            {
                return;
            }
            MacroCategory category = macro.Parent as MacroCategory;
            if (category == null)
            {
                return;
            }
            if (e.NameChanged)
            {
                MacroNode macroNode = GetMacroNode(macro);
                if (macroNode != null)
                {
                    macroNode.Text = macro.Name;
                    ProjectTree.SelectedNode = macroNode;
                    UpdateSelectedNodeProperties();
                }
            }
        }

        /// <summary>
        /// Refreshes a macro's image after a state change made elsewhere.
        /// </summary>
        private void MacroElementStateChanged(object sender, ElementEventArgs e)
        {
            if (e.Initiator == this)
            {
                return;
            }
            Macro macro = sender as Macro;
            if (macro == null)
            {
                return;
            }
            MacroNode macroNode = GetMacroNode(macro);
            if (macroNode != null)
            {
                macroNode.UpdateImage();
            }
        }

        /// <summary>
        /// Adds one New Project entry per supported type, with that type's device icon. The enum
        /// value is kept in Tag for InsertNewProject_Click.
        /// </summary>
        private void CreateProntoTypeMenuItems()
        {
            foreach (ProntoType prontoType in ProjectFactory.GetSupportedProntoTypes())
            {
                ToolStripMenuItem menuItem = new ToolStripMenuItem(prontoType.ToString());
                menuItem.Image = DeviceSpecManager.GetDeviceSpecs(prontoType).IconBitmap;
                menuItem.Tag = prontoType;
                menuItem.Click += new EventHandler(InsertNewProject_Click);
                MenuInsertNewProject.DropDownItems.Add(menuItem);
            }
        }

        /// <summary>
        /// A null node gives the general menu: expand all, collapse all, Insert Activity and the
        /// special-activity inserts. Everything node-specific is hidden; items 14 to 16, 29 and 30
        /// are left as they are. Any real node sets the items itself through its own
        /// UpdateContextMenu.
        /// </summary>
        private void UpdateContextMenu(ProjectNode node)
        {
            if (node == null)
            {
                menuitems[0].Visible = false;
                menuitems[1].Visible = false;
                menuitems[2].Visible = true;
                menuitems[3].Visible = true;
                menuitems[4].Visible = true;
                menuitems[5].Visible = true;
                menuitems[6].Visible = false;
                menuitems[7].Visible = false;
                menuitems[8].Visible = true;
                menuitems[9].Visible = true;
                menuitems[10].Visible = true;
                menuitems[11].Visible = true;
                menuitems[12].Visible = true;
                menuitems[13].Visible = false;
                menuitems[17].Visible = false;
                menuitems[18].Visible = false;
                menuitems[19].Visible = false;
                menuitems[20].Visible = false;
                menuitems[21].Visible = false;
                menuitems[22].Visible = false;
                menuitems[23].Visible = false;
                menuitems[24].Visible = false;
                menuitems[28].Visible = false;
                menuitems[25].Visible = false;
                menuitems[26].Visible = false;
                menuitems[27].Visible = false;
                return;
            }
            node.UpdateContextMenu(menuitems);
        }

        /// <summary>
        /// Builds every context menu item and stores it at its MenuItemTypes index. The items are
        /// created out of index order, but AddRange adds them in array order, so the menu follows
        /// the index order. Paste starts disabled, and UpdateContextMenu(null) sets the first
        /// visibility before the items are added.
        /// </summary>
        private ContextMenu CreateContextMenu()
        {
            ContextMenu contextMenu = new ContextMenu();
            MenuItem menuItem = null;
            menuItem = new MenuItem("Expand");
            menuItem.Click += new EventHandler(MenuCollapseExpand_Click);
            menuitems[0] = menuItem;
            menuItem = new MenuItem("Collapse");
            menuItem.Click += new EventHandler(MenuCollapseExpand_Click);
            menuitems[1] = menuItem;
            menuItem = new MenuItem("Expand All");
            menuItem.Click += new EventHandler(MenuExpandAll_Click);
            menuitems[2] = menuItem;
            menuItem = new MenuItem("Collapse All");
            menuItem.Click += new EventHandler(MenuCollapseAll_Click);
            menuitems[3] = menuItem;
            menuItem = new MenuItem("-");
            menuitems[4] = menuItem;
            menuItem = new MenuItem("Insert Activity");
            menuItem.Click += new EventHandler(MenuInsertActivity_Click);
            menuitems[5] = menuItem;
            menuItem = new MenuItem("Insert Page");
            menuItem.Click += new EventHandler(MenuInsertPage_Click);
            menuitems[6] = menuItem;
            menuItem = new MenuItem(Program.RM.GetString("MenuInsertOverlayPage"));
            menuItem.Click += new EventHandler(MenuInsertOverlayPage_Click);
            menuitems[7] = menuItem;
            menuItem = new MenuItem("-");
            menuitems[8] = menuItem;
            menuItem = new MenuItem("Insert Macro Category");
            menuItem.Click += new EventHandler(MenuInsertMacroCategory_Click);
            menuitems[14] = menuItem;
            menuItem = new MenuItem("Insert Macro");
            menuItem.Click += new EventHandler(MenuInsertMacro_Click);
            menuitems[15] = menuItem;
            menuItem = new MenuItem("-");
            menuitems[16] = menuItem;
            menuItem = new MenuItem("Insert Escient Music Server");
            menuItem.Click += new EventHandler(MenuInsertEscientMusicServer_Click);
            menuitems[9] = menuItem;
            menuItem = new MenuItem("Insert Lutron Lighting System");
            menuItem.Click += new EventHandler(MenuInsertLutronLightingSystem_Click);
            menuitems[10] = menuItem;
            menuItem = new MenuItem("Insert iMerge Music Server");
            menuItem.Click += new EventHandler(MenuInsertIMergeServer_Click);
            menuitems[11] = menuItem;
            menuItem = new MenuItem("Insert Windows Media Center");
            menuItem.Click += new EventHandler(MenuInsertWindowsMediaCenter_Click);
            menuitems[12] = menuItem;
            menuItem = new MenuItem("-");
            menuitems[13] = menuItem;
            menuItem = new MenuItem("Cut");
            menuItem.Click += new EventHandler(MenuCut_Click);
            menuitems[17] = menuItem;
            menuItem = new MenuItem("Copy");
            menuItem.Click += new EventHandler(MenuCopy_Click);
            menuitems[18] = menuItem;
            menuItem = new MenuItem("Paste");
            menuItem.Enabled = false;
            menuItem.Click += new EventHandler(MenuPaste_Click);
            menuitems[19] = menuItem;
            menuItem = new MenuItem("Delete");
            menuItem.Click += new EventHandler(MenuDelete_Click);
            menuitems[20] = menuItem;
            menuItem = new MenuItem("-");
            menuitems[21] = menuItem;
            menuItem = new MenuItem("Move Up in List");
            menuItem.Click += new EventHandler(MenuMoveUp_Click);
            menuitems[22] = menuItem;
            menuItem = new MenuItem("Move Down in List");
            menuItem.Click += new EventHandler(MenuMoveDown_Click);
            menuitems[23] = menuItem;
            menuItem = new MenuItem("Hide Page");
            menuItem.Click += new EventHandler(MenuHidePage_Click);
            menuitems[24] = menuItem;
            menuItem = new MenuItem("Lock Page");
            menuItem.Click += new EventHandler(MenuLockPage_Click);
            menuitems[28] = menuItem;
            menuItem = new MenuItem("-");
            menuitems[25] = menuItem;
            menuItem = new MenuItem("Save to Gallery");
            menuItem.Click += new EventHandler(MenuSaveToGallery_Click);
            menuitems[26] = menuItem;
            menuItem = new MenuItem(Program.RM.GetString("SavetoProntoScriptModules"));
            menuItem.Click += new EventHandler(MenuSaveToProntoScriptModules_Click);
            menuitems[27] = menuItem;
            menuItem = new MenuItem(Program.RM.GetString("MenuExportProject"));
            menuItem.Click += new EventHandler(MenuExportProject_Click);
            menuitems[30] = menuItem;
            menuItem = new MenuItem(Program.RM.GetString("MenuImportProject"));
            menuItem.Click += new EventHandler(MenuImportProject_Click);
            menuitems[29] = menuItem;
            UpdateContextMenu(null);
            contextMenu.MenuItems.AddRange(menuitems);
            return contextMenu;
        }

        /// <summary>
        /// Cuts a page: the cut command is submitted first, and the page is put on the clipboard
        /// only if it was accepted. A page that is its parent's only child is left alone.
        /// </summary>
        private void CutPage(PageNode node)
        {
            if (node == null)
            {
                return;
            }
            if (node.Parent.Nodes.Count == 1)
            {
                return;
            }
            Page page = node.Tag as Page;
            Activity activity = page.Parent as Activity;
            PageCutCommand command = new PageCutCommand(page, activity);
            if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
                return;
            }
            dataManager.CopyToClipboard(page);
        }

        /// <summary>
        /// Cuts a project through the solution's own command manager, then puts it on the solution
        /// data manager's clipboard on success.
        /// </summary>
        private void CutProject(SolutionProjectNode node)
        {
            if (node == null)
            {
                return;
            }
            Project project = node.Tag as Project;
            ProjectCutCommand command = new ProjectCutCommand(project, SolutionManager.Instance.ActiveSolution.DataManager);
            if (!SolutionManager.Instance.ActiveSolution.CommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
                return;
            }
            SolutionManager.Instance.ActiveSolution.DataManager.CopyToClipboard(project);
        }

        /// <summary>
        /// Cuts an activity through the active command manager, then copies it to the clipboard on
        /// success.
        /// </summary>
        private void CutActivity(ActivityNode node)
        {
            if (node == null)
            {
                return;
            }
            Activity activity = node.Tag as Activity;
            ActivityCutCommand command = new ActivityCutCommand(activity, dataManager);
            if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
                return;
            }
            dataManager.CopyToClipboard(activity);
        }

        /// <summary>
        /// Cuts a category out of its macro activity, then copies it to the clipboard on success.
        /// </summary>
        private void CutMacroCategory(MacroCategoryNode node)
        {
            if (node == null)
            {
                return;
            }
            MacroCategory category = node.Tag as MacroCategory;
            MacroCategoryCutCommand command = new MacroCategoryCutCommand(category, category.Parent as MacroActivity);
            if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
                return;
            }
            dataManager.CopyToClipboard(category);
        }

        /// <summary>
        /// Cuts a macro out of its category, then copies it to the clipboard on success.
        /// </summary>
        private void CutMacro(MacroNode node)
        {
            if (node == null)
            {
                return;
            }
            Macro macro = node.Tag as Macro;
            MacroCutCommand command = new MacroCutCommand(macro, macro.Parent as MacroCategory);
            if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
                return;
            }
            dataManager.CopyToClipboard(macro);
        }

        /// <summary>
        /// Deletes a page unless it is its parent's only child or a system page. Deleting a home
        /// page needs a replacement: the page at model index 1 is passed to HomePageDeleteCommand,
        /// and without one nothing is deleted.
        /// </summary>
        private void DeletePage(PageNode node)
        {
            if (node == null)
            {
                return;
            }
            if (node.Parent.Nodes.Count == 1)
            {
                return;
            }
            Page page = node.Tag as Page;
            if (page.Type == PageType.System)
            {
                return;
            }
            Activity activity = page.Parent as Activity;
            if (page.Type != PageType.Home)
            {
                PageDeleteCommand command = new PageDeleteCommand(page, activity);
                if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                {
                    command.Dispose();
                }
            }
            else
            {
                Page newHomePage = activity.GetPage(1);
                if (newHomePage != null)
                {
                    HomePageDeleteCommand command = new HomePageDeleteCommand(page, newHomePage, activity);
                    if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
                    {
                        command.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes a project through the solution's command manager; the tree follows through
        /// ActiveSolutionDataManager_ProjectListChanged.
        /// </summary>
        private void DeleteProject(SolutionProjectNode node)
        {
            if (node == null)
            {
                return;
            }
            Project project = node.Tag as Project;
            ProjectDeleteCommand command = new ProjectDeleteCommand(project, SolutionManager.Instance.ActiveSolution.DataManager);
            if (!SolutionManager.Instance.ActiveSolution.CommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
            }
        }

        /// <summary>
        /// System, home and macro activities cannot be deleted; the others go through
        /// ActivityDeleteCommand and leave the tree through dataManager_ActivityListChanged.
        /// </summary>
        private void DeleteActivity(ActivityNode node)
        {
            if (node == null)
            {
                return;
            }
            Activity activity = node.Tag as Activity;
            if (activity.Type == ActivityType.System || activity.Type == ActivityType.Home || activity.Type == ActivityType.Macro)
            {
                return;
            }
            ActivityDeleteCommand command = new ActivityDeleteCommand(activity, dataManager);
            if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
            }
        }

        /// <summary>
        /// Deletes a category from its macro activity; MacroCategoryListChanged removes the node.
        /// </summary>
        private void DeleteMacroCategory(MacroCategoryNode node)
        {
            if (node == null)
            {
                return;
            }
            MacroCategory category = node.Tag as MacroCategory;
            MacroCategoryDeleteCommand command = new MacroCategoryDeleteCommand(category, category.Parent as MacroActivity);
            if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
            }
        }

        /// <summary>
        /// Deletes a macro from its category; MacroCategoryMacroListChanged removes the node.
        /// </summary>
        private void DeleteMacro(MacroNode node)
        {
            if (node == null)
            {
                return;
            }
            Macro macro = node.Tag as Macro;
            MacroDeleteCommand command = new MacroDeleteCommand(macro, macro.Parent as MacroCategory);
            if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
            }
        }

        /// <summary>
        /// Thin wrappers that submit paste commands and dispose them when refused; project pastes
        /// use the solution's command manager, the others the active one.
        /// </summary>
        private void PastePage(Page page, Page referencePage, Activity referenceActivity)
        {
            PagePasteCommand command = new PagePasteCommand(page, referencePage, referenceActivity);
            if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
            }
        }

        private void PasteProject(Project project, Project referenceProject, SolutionDataManager dataManager)
        {
            ProjectPasteCommand command = new ProjectPasteCommand(project, referenceProject, dataManager);
            if (!SolutionManager.Instance.ActiveSolution.CommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
            }
        }

        private void PasteActivity(Activity activity, Activity referenceActivity, DataManager dataManager)
        {
            ActivityPasteCommand command = new ActivityPasteCommand(activity, referenceActivity, dataManager);
            if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
            }
        }

        public void PasteMacroCategory(MacroCategory category, MacroCategory referenceCategory, MacroActivity referenceActivity)
        {
            MacroCategoryPasteCommand command = new MacroCategoryPasteCommand(category, referenceCategory, referenceActivity);
            if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
            }
        }

        public void PasteMacro(Macro macro, Macro referenceMacro, MacroCategory referenceCategory, MacroActivity referenceActivity)
        {
            MacroPasteCommand command = new MacroPasteCommand(macro, referenceMacro, referenceCategory, referenceActivity);
            if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
            }
        }

        /// <summary>
        /// Inserts a page relative to the selection: after a selected page, with no reference page
        /// for a properties node, or after an activity's last child. The solution node and the
        /// special and system activity types take no pages here.
        /// </summary>
        private void PerformInsertPage(Page page)
        {
            TreeNode selectedNode = ProjectTree.SelectedNode;
            Page referencePage = null;
            Activity activity = null;
            if (selectedNode is SolutionNode)
            {
                return;
            }
            if (selectedNode is PageNode)
            {
                referencePage = selectedNode.Tag as Page;
                activity = referencePage.Parent as Activity;
            }
            else if (selectedNode is ActivityPropertiesNode)
            {
                activity = selectedNode.Tag as Activity;
            }
            else
            {
                activity = selectedNode.Tag as Activity;
                if (activity == null)
                {
                    return;
                }
                referencePage = selectedNode.LastNode.Tag as Page;
            }
            switch (activity.ElementType)
            {
                case ElementType.EscientServerActivity:
                case ElementType.IMergeServerActivity:
                case ElementType.LutronLightingActivity:
                case ElementType.SystemActivity:
                case ElementType.WindowsMediaCenterActivity:
                    return;
            }
            Command command;
            // Overlay pages use their own command with no reference page.
            if (page.Type == PageType.Overlay)
            {
                command = new OverlayPageInsertCommand(page as OverlayPage, activity);
            }
            else
            {
                command = new PageInsertCommand(page, referencePage, activity);
            }
            if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
            }
        }

        /// <summary>
        /// Inserts a category. Pending view edits are committed first so they are not lost when the
        /// model changes. The reference is the selected category, the selected macro's category, or
        /// otherwise the last category under the project's second child, which this code treats as
        /// the macro activity. canUndo is passed to SubmitCommand.
        /// </summary>
        private void PerFormInsertMacroCategory(MacroCategory macroCategory, bool canUndo)
        {
            this.ViewManager.CommitUnsavedWork();
            TreeNode selectedNode = ProjectTree.SelectedNode;
            MacroCategory referenceCategory = null;
            if (selectedNode is SolutionNode)
            {
                return;
            }
            Project project = SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(selectedNode.Tag as Element);
            SolutionProjectNode projectNode = GetProjectNode(project);
            if (selectedNode is MacroCategoryNode)
            {
                referenceCategory = selectedNode.Tag as MacroCategory;
            }
            else if (selectedNode is MacroNode)
            {
                referenceCategory = selectedNode.Parent.Tag as MacroCategory;
            }
            else
            {
                referenceCategory = projectNode.Nodes[1].LastNode.Tag as MacroCategory;
            }
            MacroActivity macroActivity = referenceCategory.Parent as MacroActivity;
            MacroCategoryInsertCommand command = new MacroCategoryInsertCommand(macroCategory, referenceCategory, macroActivity);
            if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command, canUndo))
            {
                command.Dispose();
            }
        }

        /// <summary>
        /// Inserts a macro after the selected macro, into a selected category, or otherwise into
        /// the first category under the project's second child. referenceMacro is null unless a
        /// macro is selected.
        /// </summary>
        public void PerFormInsertMacro(Macro macro, bool canUndo)
        {
            this.ViewManager.CommitUnsavedWork();
            TreeNode selectedNode = ProjectTree.SelectedNode;
            MacroCategory category = null;
            Macro referenceMacro = null;
            if (selectedNode is SolutionNode)
            {
                return;
            }
            Project project = SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(selectedNode.Tag as Element);
            SolutionProjectNode projectNode = GetProjectNode(project);
            if (selectedNode is MacroCategoryNode)
            {
                category = selectedNode.Tag as MacroCategory;
            }
            else if (selectedNode is MacroNode)
            {
                referenceMacro = selectedNode.Tag as Macro;
                category = referenceMacro.Parent as MacroCategory;
            }
            else
            {
                category = projectNode.Nodes[1].Nodes[0].Tag as MacroCategory;
            }
            MacroActivity macroActivity = category.Parent as MacroActivity;
            MacroInsertCommand command = new MacroInsertCommand(macro, referenceMacro, category, macroActivity);
            if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command, canUndo))
            {
                command.Dispose();
            }
        }

        /// <summary>
        /// Turns the selection into an activity index under the project node, then inserts the new
        /// activity relative to the activity at that index through the project's own command
        /// manager. A project node gives the last activity. System, home and macro selections, and
        /// their pages and macros, give HomeActivity.Index. Other pages and properties nodes give
        /// their parent's index, and other activity nodes their own.
        /// </summary>
        private void PerfrormInsertActivity(Activity activity)
        {
            TreeNode selectedNode = ProjectTree.SelectedNode;
            if (selectedNode == null)
            {
                return;
            }
            int index;
            Project project = SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(selectedNode.Tag as Element);
            if (selectedNode is SolutionNode)
            {
                return;
            }
            if (selectedNode is SolutionProjectNode)
            {
                index = project.DataManager.ActivityCount - 1;
            }
            else if (selectedNode is SystemActivityNode)
            {
                index = HomeActivity.Index;
            }
            else if (selectedNode is ActivityPropertiesNode)
            {
                Activity selectedActivity = selectedNode.Tag as Activity;
                if (selectedActivity.Type == ActivityType.System || selectedActivity.Type == ActivityType.Home || selectedActivity.Type == ActivityType.Macro)
                {
                    index = HomeActivity.Index;
                }
                else
                {
                    index = selectedNode.Parent.Index;
                }
            }
            else if (selectedNode is PageNode)
            {
                Page selectedPage = selectedNode.Tag as Page;
                if (selectedPage.Type == PageType.System || selectedPage.Type == PageType.Home || selectedPage.Type == PageType.Macro)
                {
                    index = HomeActivity.Index;
                }
                else
                {
                    index = selectedNode.Parent.Index;
                }
            }
            else if (selectedNode is MacroNode)
            {
                index = HomeActivity.Index;
            }
            else
            {
                index = selectedNode.Index;
            }
            // The index never goes below HomeActivity.Index, so the reference can never come
            // before the home activity.
            if (index < HomeActivity.Index)
            {
                index = HomeActivity.Index;
            }
            SolutionProjectNode projectNode = GetProjectNode(project);
            if (projectNode == null)
            {
                return;
            }
            selectedNode = projectNode.Nodes[index] as ProjectNode;
            ActivityInsertCommand command = new ActivityInsertCommand(activity, selectedNode.Tag as Activity, project.DataManager);
            if (!project.CommandManager.SubmitCommand(this, command))
            {
                command.Dispose();
            }
        }

        /// <summary>
        /// Adds gallery devices to the selected element's project without undo entries, one command
        /// per device.
        /// </summary>
        private void PerfrormInsertDevices(Collection<Device> devices)
        {
            TreeNode selectedNode = ProjectTree.SelectedNode;
            Project project = SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(selectedNode.Tag as Element);
            for (int index = 0; index < devices.Count; index++)
            {
                DeviceInsertCommand command = new DeviceInsertCommand(devices[index], project.DataManager);
                if (!SolutionManager.Instance.ActiveSolution.ActiveCommandManager.SubmitCommand(this, command, false))
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Opens the view that matches the selected element and makes that element's command
        /// manager the active one. It does nothing while a solution operation such as a gallery
        /// insert is running. Pending view edits are committed first.
        /// </summary>
        private void UpdateSelectedNodeProperties()
        {
            if (ProjectTree.SelectedNode == null)
            {
                return;
            }
            if (SolutionManager.Instance.ActiveSolution.CurrentSolutionOperation != SolutionOperation.Idle)
            {
                return;
            }
            this.ViewManager.CommitUnsavedWork();
            TreeNode selectedNode = ProjectTree.SelectedNode;
            Element element = ProjectTree.SelectedNode.Tag as Element;
            if (element == null)
            {
                return;
            }
            this.ViewManager.CommitUnsavedWork();
            CommandManager commandManager = null;
            // Elements outside any project leave commandManager null unless the solution branch
            // below sets it.
            Project containingProject = SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(element);
            if (containingProject != null)
            {
                commandManager = containingProject.CommandManager;
            }
            if (element.ElementType == ElementType.Page)
            {
                this.ViewManager.ShowPage(element as Page);
            }
            else if (element.ElementType == ElementType.Activity || element.GetType().BaseType == typeof(Activity))
            {
                if (ProjectTree.SelectedNode is ActivityPropertiesNode)
                {
                    this.ViewManager.ShowActivity(element as Activity, false);
                }
                else
                {
                    this.ViewManager.ShowActivity(element as Activity, true);
                }
            }
            else if (element.ElementType == ElementType.MacroCategory)
            {
                this.ViewManager.ShowMacroCategory(element as MacroCategory);
            }
            else if (element.ElementType == ElementType.Macro)
            {
                this.ViewManager.ShowMacro(element as Macro);
            }
            else if (element.ElementType == ElementType.Project)
            {
                Project project = element as Project;
                if (element != null)
                {
                    // Loaded is read before ShowProject; when ShowProject loads the project, its
                    // activity nodes are built now, since CreateProjectNode skipped them for
                    // unloaded projects.
                    bool wasLoaded = project.Loaded;
                    this.ViewManager.ShowProject(project);
                    if (!wasLoaded)
                    {
                        SolutionProjectNode projectNode = GetProjectNode(project);
                        if (projectNode != null)
                        {
                            BuildActivityNodes(projectNode);
                            ProjectTree.SelectedNode.Expand();
                        }
                    }
                }
            }
            else if (element.ElementType == ElementType.Solution)
            {
                commandManager = SolutionManager.Instance.ActiveSolution.CommandManager;
                this.ViewManager.ShowSolution();
            }
            // Undo and redo from now on apply to the owner of this element.
            SolutionManager.Instance.ActiveSolution.ActiveCommandManager = commandManager;
            // Restores the node captured at the start, in case showing a view moved the tree
            // selection.
            ProjectTree.SelectedNode = selectedNode;
            Activate();
        }

        /// <summary>
        /// Collapses activity nodes the user did not expand, except the selected one; only the
        /// tree's top-level nodes are checked.
        /// </summary>
        private void CollapseAllExceptUserExpandedNodes()
        {
            for (int index = 0; index < ProjectTree.Nodes.Count; index++)
            {
                TreeNode node = ProjectTree.Nodes[index];
                if (node is ActivityNode && ProjectTree.SelectedNode != node && !(node as ActivityNode).UserExpanded)
                {
                    node.Collapse();
                }
            }
        }

        /// <summary>
        /// Expands the highlighted node after the hover delay, hiding the drag image around the
        /// expansion; the timer stops after one expansion.
        /// </summary>
        private void activityExpandTimer_Tick(object sender, EventArgs eArgs)
        {
            if (sender == activityExpandTimer && highlightedNode != null)
            {
                if (tempDragObject != null)
                {
                    tempDragObject.HideImage();
                }
                highlightedNode.Expand();
                activityExpandTimer.Stop();
                if (tempDragObject != null)
                {
                    tempDragObject.ShowImage();
                }
            }
        }

        /// <summary>
        /// Records each top-level activity node's current state as user-chosen after expand all or
        /// collapse all.
        /// </summary>
        private void SetUserExpandedFlagOnAllNodes()
        {
            for (int index = 0; index < ProjectTree.Nodes.Count; index++)
            {
                TreeNode node = ProjectTree.Nodes[index];
                if (node is ActivityNode)
                {
                    (node as ActivityNode).UserExpanded = node.IsExpanded;
                }
            }
        }

        /// <summary>
        /// Stops page-list and category-list handling, for example around bulk changes; Resume must
        /// follow.
        /// </summary>
        public void Suspend()
        {
            suspended = true;
        }

        /// <summary>
        /// Clears suspension and rebuilds the tree so that changes made while suspended appear.
        /// </summary>
        public void Resume()
        {
            suspended = false;
            BuildTree();
        }

        /// <summary>
        /// Enables the four special-activity toolbar entries and context menu items 9 to 12 unless
        /// the active project's ProntoType is the one value checked; without an active project they
        /// are left unchanged.
        /// </summary>
        private void EnableOrDisableSpecialActivities()
        {
            if (SolutionManager.Instance.ActiveProject != null)
            {
                MenuInsertEscientServer.Enabled = SolutionManager.Instance.ActiveProject.ProntoType != ProntoType.TSW9500;
                MenuInsertIMergeMusicServer.Enabled = SolutionManager.Instance.ActiveProject.ProntoType != ProntoType.TSW9500;
                MenuInsertLutronLightingSystem.Enabled = SolutionManager.Instance.ActiveProject.ProntoType != ProntoType.TSW9500;
                MenuInsertWindowsMediaCenter.Enabled = SolutionManager.Instance.ActiveProject.ProntoType != ProntoType.TSW9500;
                menuitems[9].Enabled = SolutionManager.Instance.ActiveProject.ProntoType != ProntoType.TSW9500;
                menuitems[11].Enabled = SolutionManager.Instance.ActiveProject.ProntoType != ProntoType.TSW9500;
                menuitems[10].Enabled = SolutionManager.Instance.ActiveProject.ProntoType != ProntoType.TSW9500;
                menuitems[12].Enabled = SolutionManager.Instance.ActiveProject.ProntoType != ProntoType.TSW9500;
            }
        }

        /// <summary>
        /// Imports a project file into the active solution. The file type decides the action:
        /// projects are inserted relative to the selected element's project, solution files and
        /// unknown types only show a message. Any exception is shown and logged.
        /// </summary>
        public void ImportProject()
        {
            string fileName = null;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.FileName = fileName;
            string initialDirectory = null;
            Zentevik.Pronto.Common.AppConfiguration.GetValue("Last File Open Path", out initialDirectory);
            openFileDialog.InitialDirectory = initialDirectory;
            openFileDialog.Filter = Program.RM.GetString("prontoFileFilter");
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                fileName = openFileDialog.FileName;
                try
                {
                    ProntoFileType fileType = UtilityFunctions.GetProntoFileType(fileName);
                    switch (fileType)
                    {
                        case ProntoFileType.Project:
                            Project project = ProjectFactory.CreateProjectFromFile(fileName, true, true, true);
                            if (project == null)
                            {
                                MessageBox.Show("Import failed", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                return;
                            }
                            // The imported project keeps its own control panel settings instead of
                            // inheriting the solution's.
                            project.GetSystemActivity().ControlPanelSettings.InheritFromSolution = false;
                            Project referenceProject = null;
                            if (ProjectTree.SelectedNode != null)
                            {
                                referenceProject = SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(ProjectTree.SelectedNode.Tag as Element);
                            }
                            ProjectInsertCommand command = new ProjectInsertCommand(project, referenceProject, SolutionManager.Instance.ActiveSolution.DataManager);
                            if (!SolutionManager.Instance.ActiveSolution.CommandManager.SubmitCommand(this, command))
                            {
                                command.Dispose();
                                return;
                            }
                            // The last open path is stored only after the project was inserted.
                            Zentevik.Pronto.Common.AppConfiguration.SetValue("Last File Open Path", openFileDialog.FileName);
                            break;
                        case ProntoFileType.Solution:
                            MessageBox.Show(Program.RM.GetString("SolutionMergingNotSupported"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            break;
                        case ProntoFileType.Unknown:
                            MessageBox.Show(Program.RM.GetString("FileTypeNotSupported"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            break;
                        default:
                            Zentevik.Pronto.Common.Log.Error("Default case reached with value " + fileType);
                            break;
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    Zentevik.Pronto.Common.Log.Exception(exception);
                }
            }
        }

        /// <summary>
        /// False when there is no active project or the export did not happen.
        /// </summary>
        public bool ExportProject()
        {
            return SolutionManager.Instance.ActiveProject != null && ExportProject(SolutionManager.Instance.ActiveProject);
        }

        /// <summary>
        /// Asks for a file name and exports the project. The dialog starts in the solution's
        /// folder, or else the last save path, or else a folder named after the current year under
        /// the configured projects path, which is created when missing. A name without the
        /// configured extension gets it appended.
        /// </summary>
        private bool ExportProject(Project project)
        {
            if (project == null)
            {
                throw new ArgumentNullException("'project' can not be null");
            }
            string initialDirectory = null;
            if (string.IsNullOrEmpty(SolutionManager.Instance.ActiveSolution.FilePath))
            {
                Zentevik.Pronto.Common.AppConfiguration.GetValue("Last File Save Path", out initialDirectory);
                if (string.IsNullOrEmpty(initialDirectory))
                {
                    string projectsPath = null;
                    Zentevik.Pronto.Common.AppConfiguration.GetValue("Pronto Projects Path", out projectsPath);
                    if (!string.IsNullOrEmpty(projectsPath))
                    {
                        string year = DateTime.Now.Year.ToString();
                        initialDirectory = Path.Combine(projectsPath, year);
                        if (!Directory.Exists(initialDirectory))
                        {
                            Directory.CreateDirectory(initialDirectory);
                        }
                    }
                }
            }
            else
            {
                initialDirectory = SolutionManager.Instance.ActiveSolution.FilePath;
            }
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = initialDirectory;
            saveFileDialog.FileName = project.FileName;
            ResourceManager resourceManager = Program.RM;
            string extension = resourceManager.GetString("prontoFileExtension");
            saveFileDialog.DefaultExt = extension;
            saveFileDialog.Filter = resourceManager.GetString("prontoFileFilter");
            DialogResult result = saveFileDialog.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                string fileName = saveFileDialog.FileName;
                if (Path.GetExtension(fileName) != "." + extension)
                {
                    fileName = fileName + "." + extension;
                }
                return project.Export(fileName, true);
            }
            return false;
        }

        /// <summary>
        /// Creates an empty project of the type stored in the menu item's Tag and inserts it
        /// relative to the selected element's project; when New returns false nothing is inserted.
        /// </summary>
        private void InsertNewProject_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem != null)
            {
                ProntoType prontoType = (ProntoType)menuItem.Tag;
                Project project = ProjectFactory.CreateEmptyProject(prontoType);
                if (!project.New())
                {
                    return;
                }
                Project referenceProject = null;
                if (ProjectTree.SelectedNode != null)
                {
                    referenceProject = SolutionManager.Instance.ActiveSolution.GetProjectContainingElement(ProjectTree.SelectedNode.Tag as Element);
                }
                ProjectInsertCommand command = new ProjectInsertCommand(project, referenceProject, SolutionManager.Instance.ActiveSolution.DataManager);
                if (!SolutionManager.Instance.ActiveSolution.CommandManager.SubmitCommand(this, command))
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Keeps the selection in step with the view without reopening it; element types other than
        /// activity and page are logged.
        /// </summary>
        private void ViewManager_PageActivated(object sender, ViewManager.PageActivatedEventArgs args)
        {
            switch (args.ElementType)
            {
                case ElementType.Activity:
                    SelectActivity(args.Activity, false);
                    break;
                case ElementType.Page:
                    SelectPage(args.Page, false);
                    break;
                default:
                    Zentevik.Pronto.Common.Log.Error("Default case reached with value " + args.ElementType);
                    break;
            }
        }

        private void ProjectOverviewClosing(object sender, FormClosingEventArgs e)
        {
            // A user close only hides the pane, so the same instance and tree come back when it
            // is shown again.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                Hide();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Identifies this pane to ViewManager.
        /// </summary>
        public override ViewManager.ProjectViewPane ProjectViewPaneType
        {
            get
            {
                return Zentevik.Pronto.Editor.ViewManager.ProjectViewPane.ProjectOverviewPane;
            }
        }

        /// <summary>
        /// Disposes the designer components container, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout for the toolbar, tree and image list. The tree's drag, label edit, key
        /// and click handlers are wired here; context menu and PreviewKeyDown handlers are wired in
        /// the constructor. The image list's key order must match NodeImages.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProjectOverviewPane));
            this.ProjectOverviewToolStrip = new System.Windows.Forms.ToolStrip();
            this.MenuInsertActivity = new System.Windows.Forms.ToolStripButton();
            this.ToolStripButtonInsertPage = new System.Windows.Forms.ToolStripSplitButton();
            this.MenuInsertPage = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuInsertOverlayPage = new System.Windows.Forms.ToolStripMenuItem();
            this.projectOverviewInsertSpecialActivity = new System.Windows.Forms.ToolStripDropDownButton();
            this.MenuInsertEscientServer = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuInsertLutronLightingSystem = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuInsertIMergeMusicServer = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuInsertWindowsMediaCenter = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuInsertMacroCategory = new System.Windows.Forms.ToolStripButton();
            this.MenuInsertMacro = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorProject = new System.Windows.Forms.ToolStripSeparator();
            this.MenuInsertProject = new System.Windows.Forms.ToolStripButton();
            this.MenuInsertNewProject = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparatorDelete = new System.Windows.Forms.ToolStripSeparator();
            this.menuDelete = new System.Windows.Forms.ToolStripButton();
            this.ProjectTree = new System.Windows.Forms.TreeView();
            this.TreeImageList = new System.Windows.Forms.ImageList(this.components);
            this.ProjectOverviewToolStrip.SuspendLayout();
            this.SuspendLayout();
            //
            // ProjectOverviewToolStrip
            //
            this.ProjectOverviewToolStrip.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ProjectOverviewToolStrip.AutoSize = false;
            this.ProjectOverviewToolStrip.BackColor = System.Drawing.Color.FromArgb(230, 235, 240);
            this.ProjectOverviewToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.ProjectOverviewToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.ProjectOverviewToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuInsertActivity,
            this.ToolStripButtonInsertPage,
            this.projectOverviewInsertSpecialActivity,
            this.MenuInsertMacroCategory,
            this.MenuInsertMacro,
            this.toolStripSeparatorProject,
            this.MenuInsertProject,
            this.MenuInsertNewProject,
            this.toolStripSeparatorDelete,
            this.menuDelete});
            this.ProjectOverviewToolStrip.Location = new System.Drawing.Point(6, 6);
            this.ProjectOverviewToolStrip.Name = "ProjectOverviewToolStrip";
            this.ProjectOverviewToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.ProjectOverviewToolStrip.Size = new System.Drawing.Size(329, 25);
            this.ProjectOverviewToolStrip.TabIndex = 1;
            this.ProjectOverviewToolStrip.Text = "ProjectOverviewToolStrip";
            //
            // MenuInsertActivity
            //
            this.MenuInsertActivity.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.MenuInsertActivity.Image = global::Zentevik.Pronto.Editor.Properties.Resources.activityNormal;
            this.MenuInsertActivity.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.MenuInsertActivity.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.MenuInsertActivity.Name = "MenuInsertActivity";
            this.MenuInsertActivity.Size = new System.Drawing.Size(23, 22);
            this.MenuInsertActivity.Text = "Insert Activity";
            this.MenuInsertActivity.Click += new System.EventHandler(this.MenuInsertActivity_Click);
            //
            // ToolStripButtonInsertPage
            //
            this.ToolStripButtonInsertPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButtonInsertPage.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuInsertPage,
            this.MenuInsertOverlayPage});
            this.ToolStripButtonInsertPage.Image = global::Zentevik.Pronto.Editor.Properties.Resources.page;
            this.ToolStripButtonInsertPage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButtonInsertPage.Name = "ToolStripButtonInsertPage";
            this.ToolStripButtonInsertPage.Size = new System.Drawing.Size(32, 22);
            this.ToolStripButtonInsertPage.Text = "Insert Page";
            this.ToolStripButtonInsertPage.ButtonClick += new System.EventHandler(this.MenuInsertPage_Click);
            //
            // MenuInsertPage
            //
            this.MenuInsertPage.Image = global::Zentevik.Pronto.Editor.Properties.Resources.page;
            this.MenuInsertPage.Name = "MenuInsertPage";
            this.MenuInsertPage.Size = new System.Drawing.Size(171, 22);
            this.MenuInsertPage.Text = "Insert Page";
            this.MenuInsertPage.ToolTipText = "Insert Page";
            this.MenuInsertPage.Click += new System.EventHandler(this.MenuInsertPage_Click);
            //
            // MenuInsertOverlayPage
            //
            this.MenuInsertOverlayPage.Image = global::Zentevik.Pronto.Editor.Properties.Resources.overlayPage;
            this.MenuInsertOverlayPage.Name = "MenuInsertOverlayPage";
            this.MenuInsertOverlayPage.Size = new System.Drawing.Size(171, 22);
            this.MenuInsertOverlayPage.Text = "Insert Overlay Page";
            this.MenuInsertOverlayPage.ToolTipText = "Insert Overlay Page";
            this.MenuInsertOverlayPage.Click += new System.EventHandler(this.MenuInsertOverlayPage_Click);
            //
            // projectOverviewInsertSpecialActivity
            //
            this.projectOverviewInsertSpecialActivity.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.projectOverviewInsertSpecialActivity.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuInsertEscientServer,
            this.MenuInsertLutronLightingSystem,
            this.MenuInsertIMergeMusicServer,
            this.MenuInsertWindowsMediaCenter});
            this.projectOverviewInsertSpecialActivity.Image = global::Zentevik.Pronto.Editor.Properties.Resources.activitySpecial;
            this.projectOverviewInsertSpecialActivity.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.projectOverviewInsertSpecialActivity.Name = "projectOverviewInsertSpecialActivity";
            this.projectOverviewInsertSpecialActivity.Size = new System.Drawing.Size(29, 22);
            this.projectOverviewInsertSpecialActivity.Text = "Insert Special Activity";
            this.projectOverviewInsertSpecialActivity.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            //
            // MenuInsertEscientServer
            //
            this.MenuInsertEscientServer.Image = global::Zentevik.Pronto.Editor.Properties.Resources.activityEscient;
            this.MenuInsertEscientServer.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.MenuInsertEscientServer.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.MenuInsertEscientServer.Name = "MenuInsertEscientServer";
            this.MenuInsertEscientServer.Size = new System.Drawing.Size(216, 22);
            this.MenuInsertEscientServer.Text = "Insert Escient Music Server";
            this.MenuInsertEscientServer.Click += new System.EventHandler(this.MenuInsertEscientMusicServer_Click);
            //
            // MenuInsertLutronLightingSystem
            //
            this.MenuInsertLutronLightingSystem.Image = global::Zentevik.Pronto.Editor.Properties.Resources.activityLutron;
            this.MenuInsertLutronLightingSystem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.MenuInsertLutronLightingSystem.Name = "MenuInsertLutronLightingSystem";
            this.MenuInsertLutronLightingSystem.Size = new System.Drawing.Size(216, 22);
            this.MenuInsertLutronLightingSystem.Text = "Insert Lutron Lighting System";
            this.MenuInsertLutronLightingSystem.Click += new System.EventHandler(this.MenuInsertLutronLightingSystem_Click);
            //
            // MenuInsertIMergeMusicServer
            //
            this.MenuInsertIMergeMusicServer.Image = global::Zentevik.Pronto.Editor.Properties.Resources.activityImerge;
            this.MenuInsertIMergeMusicServer.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.MenuInsertIMergeMusicServer.Name = "MenuInsertIMergeMusicServer";
            this.MenuInsertIMergeMusicServer.Size = new System.Drawing.Size(216, 22);
            this.MenuInsertIMergeMusicServer.Text = "Insert iMerge Music Server";
            this.MenuInsertIMergeMusicServer.Click += new System.EventHandler(this.MenuInsertIMergeServer_Click);
            //
            // MenuInsertWindowsMediaCenter
            //
            this.MenuInsertWindowsMediaCenter.Image = global::Zentevik.Pronto.Editor.Properties.Resources.activityMediaCenter;
            this.MenuInsertWindowsMediaCenter.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.MenuInsertWindowsMediaCenter.Name = "MenuInsertWindowsMediaCenter";
            this.MenuInsertWindowsMediaCenter.Size = new System.Drawing.Size(216, 22);
            this.MenuInsertWindowsMediaCenter.Text = "Insert Windows Media Center";
            this.MenuInsertWindowsMediaCenter.Click += new System.EventHandler(this.MenuInsertWindowsMediaCenter_Click);
            //
            // MenuInsertMacroCategory
            //
            this.MenuInsertMacroCategory.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.MenuInsertMacroCategory.Image = ((System.Drawing.Image)(resources.GetObject("MenuInsertMacroCategory.Image")));
            this.MenuInsertMacroCategory.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.MenuInsertMacroCategory.Name = "MenuInsertMacroCategory";
            this.MenuInsertMacroCategory.Size = new System.Drawing.Size(23, 22);
            this.MenuInsertMacroCategory.Text = "toolStripButton1";
            this.MenuInsertMacroCategory.ToolTipText = "Insert Reusable Macro Category";
            this.MenuInsertMacroCategory.Click += new System.EventHandler(this.MenuInsertMacroCategory_Click);
            //
            // MenuInsertMacro
            //
            this.MenuInsertMacro.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.MenuInsertMacro.Image = ((System.Drawing.Image)(resources.GetObject("MenuInsertMacro.Image")));
            this.MenuInsertMacro.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.MenuInsertMacro.Name = "MenuInsertMacro";
            this.MenuInsertMacro.Size = new System.Drawing.Size(23, 22);
            this.MenuInsertMacro.Text = "Insert Reusable Macro";
            this.MenuInsertMacro.Click += new System.EventHandler(this.MenuInsertMacro_Click);
            //
            // toolStripSeparatorProject
            //
            this.toolStripSeparatorProject.Name = "toolStripSeparatorProject";
            this.toolStripSeparatorProject.Size = new System.Drawing.Size(6, 25);
            //
            // MenuInsertProject
            //
            this.MenuInsertProject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.MenuInsertProject.Image = global::Zentevik.Pronto.Editor.Properties.Resources.fileImportProject;
            this.MenuInsertProject.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.MenuInsertProject.Name = "MenuInsertProject";
            this.MenuInsertProject.Size = new System.Drawing.Size(23, 22);
            this.MenuInsertProject.Text = "Import Project";
            this.MenuInsertProject.Click += new System.EventHandler(this.MenuImportProject_Click);
            //
            // MenuInsertNewProject
            //
            this.MenuInsertNewProject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.MenuInsertNewProject.Image = global::Zentevik.Pronto.Editor.Properties.Resources.newProject;
            this.MenuInsertNewProject.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.MenuInsertNewProject.Name = "MenuInsertNewProject";
            this.MenuInsertNewProject.Size = new System.Drawing.Size(29, 22);
            this.MenuInsertNewProject.Text = "Insert New Project";
            //
            // toolStripSeparatorDelete
            //
            this.toolStripSeparatorDelete.Name = "toolStripSeparatorDelete";
            this.toolStripSeparatorDelete.Size = new System.Drawing.Size(6, 25);
            //
            // menuDelete
            //
            this.menuDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.menuDelete.Image = global::Zentevik.Pronto.Editor.Properties.Resources.editDelete;
            this.menuDelete.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuDelete.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.menuDelete.Name = "menuDelete";
            this.menuDelete.Size = new System.Drawing.Size(23, 22);
            this.menuDelete.Text = "Delete";
            this.menuDelete.Click += new System.EventHandler(this.MenuDelete_Click);
            //
            // ProjectTree
            //
            this.ProjectTree.AllowDrop = true;
            this.ProjectTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ProjectTree.BackColor = System.Drawing.Color.White;
            this.ProjectTree.ImageIndex = 0;
            this.ProjectTree.ImageList = this.TreeImageList;
            this.ProjectTree.Location = new System.Drawing.Point(5, 34);
            this.ProjectTree.Name = "ProjectTree";
            this.ProjectTree.SelectedImageIndex = 0;
            this.ProjectTree.ShowLines = false;
            this.ProjectTree.Size = new System.Drawing.Size(230, 339);
            this.ProjectTree.TabIndex = 2;
            this.ProjectTree.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.ProjectTree_NodeMouseDoubleClick);
            this.ProjectTree.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.ProjectTree_QueryContinueDrag);
            this.ProjectTree.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.ProjectTree_GiveFeedback);
            this.ProjectTree.DragLeave += new System.EventHandler(this.ProjectTree_DragLeave);
            this.ProjectTree.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.ProjectTree_AfterLabelEdit);
            this.ProjectTree.Enter += new System.EventHandler(this.ProjectTree_Enter);
            this.ProjectTree.DragDrop += new System.Windows.Forms.DragEventHandler(this.ProjectTree_DragDrop);
            this.ProjectTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.ProjectTree_AfterSelect);
            this.ProjectTree.DragEnter += new System.Windows.Forms.DragEventHandler(this.ProjectTree_DragEnter);
            this.ProjectTree.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ProjectTree_KeyUp);
            this.ProjectTree.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.ProjectTree_NodeMouseClick);
            this.ProjectTree.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.ProjectTree_BeforeLabelEdit);
            this.ProjectTree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ProjectTree_KeyDown);
            this.ProjectTree.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.ProjectTree_ItemDrag);
            this.ProjectTree.DragOver += new System.Windows.Forms.DragEventHandler(this.ProjectTree_DragOver);
            //
            // TreeImageList
            //
            this.TreeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("TreeImageList.ImageStream")));
            this.TreeImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.TreeImageList.Images.SetKeyName(0, "activitySystem.png");
            this.TreeImageList.Images.SetKeyName(1, "activityHome.png");
            this.TreeImageList.Images.SetKeyName(2, "activityEscient.png");
            this.TreeImageList.Images.SetKeyName(3, "activityLutron.png");
            this.TreeImageList.Images.SetKeyName(4, "activityImerge.png");
            this.TreeImageList.Images.SetKeyName(5, "activityMediaCenter.png");
            this.TreeImageList.Images.SetKeyName(6, "activityNormal.png");
            this.TreeImageList.Images.SetKeyName(7, "pageSystem.png");
            this.TreeImageList.Images.SetKeyName(8, "pageHome.png");
            this.TreeImageList.Images.SetKeyName(9, "page.png");
            this.TreeImageList.Images.SetKeyName(10, "pageHidden.png");
            this.TreeImageList.Images.SetKeyName(11, "warningActivitySystem.png");
            this.TreeImageList.Images.SetKeyName(12, "warningActivityHome.png");
            this.TreeImageList.Images.SetKeyName(13, "warningActivityEscient.png");
            this.TreeImageList.Images.SetKeyName(14, "warningActivityLutron.png");
            this.TreeImageList.Images.SetKeyName(15, "warningActivityImerge.png");
            this.TreeImageList.Images.SetKeyName(16, "warningActivityMediaCenter.png");
            this.TreeImageList.Images.SetKeyName(17, "warningActivityNormal.png");
            this.TreeImageList.Images.SetKeyName(18, "warningPageSystem.png");
            this.TreeImageList.Images.SetKeyName(19, "warningPageHome.png");
            this.TreeImageList.Images.SetKeyName(20, "warningPage.png");
            this.TreeImageList.Images.SetKeyName(21, "warningPageHidden.png");
            this.TreeImageList.Images.SetKeyName(22, "activityProperties.png");
            this.TreeImageList.Images.SetKeyName(23, "pageHomeLocked.png");
            this.TreeImageList.Images.SetKeyName(24, "pageLocked.png");
            this.TreeImageList.Images.SetKeyName(25, "pageHiddenLocked.png");
            this.TreeImageList.Images.SetKeyName(26, "ReusableMacroActivity.png");
            this.TreeImageList.Images.SetKeyName(27, "ReusableMacroCategory.png");
            this.TreeImageList.Images.SetKeyName(28, "ReusableMacro.png");
            this.TreeImageList.Images.SetKeyName(29, "warningReusableMacro.png");
            this.TreeImageList.Images.SetKeyName(30, "overlayPage.png");
            this.TreeImageList.Images.SetKeyName(31, "activitySystemScaled.png");
            this.TreeImageList.Images.SetKeyName(32, "activityHomeScaled.png");
            this.TreeImageList.Images.SetKeyName(33, "activityNormalScaled.png");
            this.TreeImageList.Images.SetKeyName(34, "projectTSU9300.png");
            this.TreeImageList.Images.SetKeyName(35, "projectTSU9300_yes.png");
            this.TreeImageList.Images.SetKeyName(36, "projectTSU9300_no.png");
            this.TreeImageList.Images.SetKeyName(37, "projectTSU9400.png");
            this.TreeImageList.Images.SetKeyName(38, "projectTSU9400_yes.png");
            this.TreeImageList.Images.SetKeyName(39, "projectTSU9400_no.png");
            this.TreeImageList.Images.SetKeyName(40, "projectTSU9600.png");
            this.TreeImageList.Images.SetKeyName(41, "projectTSU9600_yes.png");
            this.TreeImageList.Images.SetKeyName(42, "projectTSU9600_no.png");
            this.TreeImageList.Images.SetKeyName(43, "projectTSU9800.png");
            this.TreeImageList.Images.SetKeyName(44, "projectTSU9800_yes.png");
            this.TreeImageList.Images.SetKeyName(45, "projectTSU9800_no.png");
            this.TreeImageList.Images.SetKeyName(46, "projectTSW9500.png");
            this.TreeImageList.Images.SetKeyName(47, "projectTSW9500_yes.png");
            this.TreeImageList.Images.SetKeyName(48, "projectTSW9500_no.png");
            this.TreeImageList.Images.SetKeyName(49, "masterProject.png");
            //
            // ProjectOverviewPane
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(230, 235, 240);
            this.ClientSize = new System.Drawing.Size(241, 379);
            this.ControlBox = false;
            this.Controls.Add(this.ProjectTree);
            this.Controls.Add(this.ProjectOverviewToolStrip);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight)));
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProjectOverviewPane";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Project Overview";
            this.ProjectOverviewToolStrip.ResumeLayout(false);
            this.ProjectOverviewToolStrip.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Index of each context menu item in menuitems; nodes use these values to show or hide
        /// items. OutOfBounds equals the array length.
        /// </summary>
        public enum MenuItemTypes : int
        {
            Expand = 0,
            Collapse = 1,
            ExpandAll = 2,
            CollapseAll = 3,
            SeparatorCollapseExpand = 4,
            InsertActivity = 5,
            InsertPage = 6,
            InsertOverlayPage = 7,
            SeparatorInsertNormal = 8,
            InsertEscient = 9,
            InsertLutron = 10,
            InsertIMerge = 11,
            InsertMediaCenter = 12,
            SeparatorInsertSpecial = 13,
            InsertMacroCategory = 14,
            InsertMacro = 15,
            SeperatorInsertMacro = 16,
            Cut = 17,
            Copy = 18,
            Paste = 19,
            Delete = 20,
            SeparatorCutCopyPaste = 21,
            MoveUp = 22,
            MoveDown = 23,
            HidePage = 24,
            SeparatorHidePage = 25,
            SaveToGallery = 26,
            SaveToProntoScriptModules = 27,
            LockPage = 28,
            ImportProject = 29,
            ExportProject = 30,
            OutOfBounds = 31,
        }

        /// <summary>
        /// Index of each image in TreeImageList, in the same order as the SetKeyName calls in
        /// InitializeComponent; OutOfBounds is one past the last image.
        /// </summary>
        public enum NodeImages : int
        {
            SystemActivity = 0,
            HomeActivity = 1,
            EscientActivity = 2,
            LutronActivity = 3,
            ImergeActivity = 4,
            MediaCenterActivity = 5,
            NormalActivity = 6,
            SystemPage = 7,
            HomePage = 8,
            NormalPage = 9,
            HiddenPage = 10,
            WarningSystemActivity = 11,
            WarningHomeActivity = 12,
            WarningEscientActivity = 13,
            WarningLutronActivity = 14,
            WarningImergeActivity = 15,
            WarningMediaCenterActivity = 16,
            WarningNormalActivity = 17,
            WarningSystemPage = 18,
            WarningHomePage = 19,
            WarningNormalPage = 20,
            WarningHiddenPage = 21,
            ActivityProperties = 22,
            HomePageLocked = 23,
            NormalPageLocked = 24,
            HiddenPageLocked = 25,
            MacroActivity = 26,
            MacroCategory = 27,
            Macro = 28,
            WarningMacro = 29,
            OverlayPage = 30,
            SystemActivityScaled = 31,
            HomeActivityScaled = 32,
            NormalActivityScaled = 33,
            ProjectTSU9300 = 34,
            ProjectTSU9300Downloaded = 35,
            ProjectTSU9300NotDownloaded = 36,
            ProjectTSU9400 = 37,
            ProjectTSU9400Downloaded = 38,
            ProjectTSU9400NotDownloaded = 39,
            ProjectTSU9600 = 40,
            ProjectTSU9600Downloaded = 41,
            ProjectTSU9600NotDownloaded = 42,
            ProjectTSU9800 = 43,
            ProjectTSU9800Downloaded = 44,
            ProjectTSU9800NotDownloaded = 45,
            ProjectTSW9500 = 46,
            ProjectTSW9500Downloaded = 47,
            ProjectTSW9500NotDownloaded = 48,
            MasterProject = 49,
            OutOfBounds = 50,
        }
    }
}
