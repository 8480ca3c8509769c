/*
 * Hosts a docked pane whose tab control holds four pages: components and codes, a graphics
 * gallery, script modules and script libraries. The pane keeps little logic of its own. The
 * constructor routes each gallery control's events to handler methods on the page that contains
 * it, and the delete, commit and project-database calls are forwarded to the EquipmentsAndCodes
 * page. The libraries tab is present only while the user preference is in Advanced view mode; it
 * is added or removed at construction and again whenever that preference changes. A user close
 * hides the pane instead of destroying it, so the same instance and its pages stay alive to be
 * shown again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zentevik.Pronto.Controls;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Dockable pane, including its TabControl and various tabs.
	/// </summary>
	[System.CLSCompliant(false)]
    public partial class BuildingBlocksPane : PepDockContent
    {
        /// <summary>
        /// Layout snapshots of the pane and its child controls. They are written only by
        /// Initialize, so each holds the size or position the control had at that call, or an empty
        /// Size or Point before it.
        /// </summary>
        private Size initialSize;
        private Size buildingBlockTabInitialSize;
        private Size buildingBlockToolStripInitialSize;
        private Size projectDevicesListInitialSize;
        private Point deviceLocationLabelInitialPosition;
        private Point deviceLocationInitialPosition;
        private Size deviceLocationInitialSize;
        private Point deviceFunctionsLabelInitialPosition;
        private Point deviceFunctionsListInitialPosition;
        private Size deviceFunctionsListInitialSize;
        private Point selectExtenderInitialPosition;
        private Point extenderListViewInitialPosition;
        private Size extenderListViewInitialSize;
        private Point selectPortInitialPosition;
        private Point extenderPortsInitialPosition;
        private Size extenderPortsInitialSize;
        private Point configureExtendersInitialPosition;
        private Size galleryCategoriesInitialSize;
        private Size galleryControlInitialSize;
        private Point labelSortInitialPosition;
        private Point SortComboBoxInitialPosition;
        private Point SortOrderInitialPosition;
        private Point DefaultItemInitialPosition;
        private Point DeleteButtonInitialPosition;
        private Point DefaultItemLabelInitialPosition;
        private Size scriptCategoriesInitialSize;
        private Size scriptControlInitialSize;
        private Point labelSortScriptInitialPosition;
        private Point scriptSortComboBoxInitialPosition;
        private Point scriptSortOrderInitialPosition;


        /// <summary>
        /// Order matters here: InitializeComponent creates every control and page, so InitControls
        /// and all the event wiring below must come after it.
        /// </summary>
        public BuildingBlocksPane (ViewManager viewManager)
            : base ( viewManager )
        {
            InitializeComponent();

            // Only the equipment page is set up in the constructor; the three gallery pages are
            // set up later, in the Load handler.
            EquipmentsAndCodes.InitControls();

            this.Text = Text;

            // These graphics gallery controls are fields of this pane, but their events go to
            // methods on the GraphicGallery page object. The pane only connects them and takes no
            // part in sorting, selection or dragging.
            this.itemsComboBox.SelectedIndexChanged += new EventHandler (this.GraphicGallery.itemsComboBox_SelectedIndexChanged);
            this.SortComboBox.SelectedIndexChanged += new EventHandler (this.GraphicGallery.SortValueChanged);
            this.galleryControl.SelectionChanged += new EventHandler<GalleryEventArgs> (this.GraphicGallery.galleryControl_SelectionChanged);
            this.galleryControl.StartIndexChanged += new EventHandler<GalleryEventArgs> (this.GraphicGallery.galleryControl_StartIndexChanged);
            this.galleryControl.GalleryItemDragged += new EventHandler<GalleryItemDragEventArgs> (this.GraphicGallery.galleryControl_GalleryItemDragged);
            this.galleryControl.GalleryItemGiveFeedBack += new EventHandler<GiveFeedbackEventArgs> (this.GraphicGallery.galleryControl_GalleryItemGiveFeedBack);
            this.galleryControl.GalleryItemQueryContinueDrag += new EventHandler<QueryContinueDragEventArgs> (this.GraphicGallery.galleryControl_GalleryItemQueryContinueDrag);
            this.SortOrder.Click += new EventHandler (this.GraphicGallery.SortOrder_Click);
            this.galleryCategories.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler (this.GraphicGallery.CategorySelectionChanged);


            // The script gallery gets the same routing as the graphics gallery, plus two pairs of
            // drop handlers: DragOver/DragDrop for the control as a whole and
            // GalleryItmDragOver/GalleryItmDragDrop for individual gallery items. A change to drop
            // behaviour may need to touch both pairs.
            this.scriptSortComboBox.SelectedIndexChanged += new EventHandler(this.ProntoScriptGallery.SortValueChanged);
            this.scriptControl.SelectionChanged += new EventHandler<GalleryEventArgs> (this.ProntoScriptGallery.scriptControl_SelectionChanged);
            this.scriptControl.StartIndexChanged += new EventHandler<GalleryEventArgs> (this.ProntoScriptGallery.scriptControl_StartIndexChanged);
            this.scriptControl.GalleryItemDragged += new EventHandler<GalleryItemDragEventArgs> (this.ProntoScriptGallery.scriptControl_GalleryItemDragged);
            this.scriptControl.GalleryItemGiveFeedBack += new EventHandler<GiveFeedbackEventArgs> (this.ProntoScriptGallery.scriptControl_GalleryItemGiveFeedBack);
            this.scriptControl.GalleryItemQueryContinueDrag += new EventHandler<QueryContinueDragEventArgs> (this.ProntoScriptGallery.scriptControl_GalleryItemQueryContinueDrag);
            this.scriptControl.DragOver+= new DragEventHandler(this.ProntoScriptGallery.scriptControl_DragOver);
            this.scriptControl.DragDrop +=new DragEventHandler(this.ProntoScriptGallery.scriptControl_DragDrop);
            this.scriptControl.GalleryItmDragOver += new EventHandler<DragEventArgs>(this.ProntoScriptGallery.scriptControl_GalleryItemDragOver);
            this.scriptControl.GalleryItmDragDrop += new EventHandler<DragEventArgs>(this.ProntoScriptGallery.scriptControl_GalleryItmDragDrop);
            this.scriptSortOrder.Click += new EventHandler(this.ProntoScriptGallery.SortOrder_Click);
            this.scriptCategories.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(this.ProntoScriptGallery.CategorySelectionChanged);


            // The library grid's mouse, drag-feedback, double-click and key events all go to the
            // LibraryGallery page, which owns how rows are dragged, opened and deleted from the
            // keyboard.
            this.libraryDataGridView.QueryContinueDrag += new QueryContinueDragEventHandler (this.LibraryGallery.libraryDataGridView_QueryContinueDrag);

            this.libraryDataGridView.GiveFeedback += new GiveFeedbackEventHandler (this.LibraryGallery.libraryDataGridView_GiveFeedback);
            this.libraryDataGridView.DoubleClick += new EventHandler (this.LibraryGallery.libraryDataGridView_DoubleClick);
            this.libraryDataGridView.MouseDown += new MouseEventHandler (this.LibraryGallery.libraryDataGridView_MouseDown);
            this.libraryDataGridView.MouseMove += new MouseEventHandler (this.LibraryGallery.libraryDataGridView_MouseMove);
            this.libraryDataGridView.KeyDown += new KeyEventHandler (this.LibraryGallery.libraryDataGridView_KeyDown);


            // The pane listens on the shared preferences instance; PreferencesChanged reacts only
            // to a change of ApplicationViewMode.
            UserPreferences.Instance.PreferencesChanged += new EventHandler <UserPreferences.PreferencesChangedEventArgs> ( this.PreferencesChanged );
            this.FormClosing += new FormClosingEventHandler ( this.BuildingBlocksPaneClosing );

            // Applies the current view mode once now, because the preference event fires only on
            // later changes. The designer always adds the libraries tab, so outside Advanced mode
            // it is removed here.
            this.UpdateApplicationViewMode();

            // permanently docked as upper tip
            this.AutoHidePortion = this.Size.Height + 25;

            // initialSize is assigned only in Initialize, so this uses whatever value the field
            // holds when the constructor runs.
            this.MinimumSize = this.initialSize;

            // Together with BuildingBlocksPaneClosing, this keeps the pane alive when it is
            // closed, so callers can keep their reference and show it again.
            this.HideOnClose = true;
        }   // BuildingBlocksPane()

        /// <summary>
        /// Adds or removes the libraries tab to match the preference. Each branch checks Contains
        /// first, so repeated calls with the same mode change nothing. A re-added page goes to the
        /// end of TabPages, which is where the designer placed it.
        /// </summary>
        private void UpdateApplicationViewMode()
        {
            if ( UserPreferences.Instance.ApplicationViewMode == UserPreferences.ApplicationViewModeEnum.Advanced )
            {
                if (!this.BuildingBlockTab.TabPages.Contains(this.LibraryGallery))
                {
                    this.BuildingBlockTab.TabPages.Add(this.LibraryGallery);
                }
            }
            else
            {
                if ( this.BuildingBlockTab.TabPages.Contains ( this.LibraryGallery ) )
                {
                    this.BuildingBlockTab.TabPages.Remove ( this.LibraryGallery );
                }
            }
        }

        /// <summary>
        /// Initialize anything that is dependant on tool specific behavior.
        /// </summary>
        public void Initialize ()
        {
            // Records the sizes and positions of the pane and its main controls as they are at the
            // moment of the call. The values therefore depend on when callers invoke this, not on
            // the designer values.
            this.initialSize = new Size ( this.Size.Width, this.Size.Height );
            this.buildingBlockTabInitialSize = new Size ( this.BuildingBlockTab.Size.Width, this.BuildingBlockTab.Size.Height );
            this.buildingBlockToolStripInitialSize = new Size( this.buildingBlockToolStrip.Width, this.buildingBlockToolStrip.Height);
            this.projectDevicesListInitialSize = new Size(this.projectDevicesList.Size.Width, this.projectDevicesList.Size.Height);
            this.deviceLocationLabelInitialPosition = new Point(this.deviceLocationLabel.Left, this.deviceLocationLabel.Top);
            this.deviceLocationInitialPosition = new Point(this.deviceLocation.Left, this.deviceLocation.Top);
            this.deviceLocationInitialSize = new Size(this.deviceLocation.Width, this.deviceLocation.Height);
            this.deviceFunctionsLabelInitialPosition = new Point(this.DeviceFunctionsLabel.Left, this.DeviceFunctionsLabel.Top);
            this.deviceFunctionsListInitialPosition = new Point(this.deviceFunctionsList.Left, this.deviceFunctionsList.Top);
            this.deviceFunctionsListInitialSize = new Size(this.deviceFunctionsList.Width, this.deviceFunctionsList.Height);
            this.selectExtenderInitialPosition = new Point(this.SelectExtender.Left, this.SelectExtender.Top);
            this.extenderListViewInitialPosition = new Point(this.extenderListView.Left, this.extenderListView.Top);
            this.extenderListViewInitialSize = new Size(this.extenderListView.Width, this.extenderListView.Height);
            this.selectPortInitialPosition = new Point(this.SelectPort.Left, this.SelectPort.Top);
            this.extenderPortsInitialPosition = new Point(this.extenderPorts.Left, this.extenderPorts.Top);
            this.extenderPortsInitialSize = new Size(this.extenderPorts.Width, this.extenderPorts.Height);
            this.configureExtendersInitialPosition = new Point(this.configureExtenders.Left, this.configureExtenders.Top);
            this.galleryCategoriesInitialSize = new Size(this.galleryCategories.Width, this.galleryCategories.Height);
            this.galleryControlInitialSize = new Size(this.galleryControl.Width, this.galleryControl.Height);
            this.labelSortInitialPosition = new Point(this.labelSort.Left, this.labelSort.Top);
            this.SortComboBoxInitialPosition = new Point(this.SortComboBox.Left, this.SortComboBox.Top);
            this.SortOrderInitialPosition = new Point(this.SortOrder.Left, this.SortOrder.Top);
            this.DefaultItemInitialPosition = new Point(this.DefaultItem.Left, this.DefaultItem.Top);
            this.DeleteButtonInitialPosition = new Point(this.buttonDelete.Left, this.buttonDelete.Top);
            this.DefaultItemLabelInitialPosition = new Point(this.DefaultItemLabel.Left, this.DefaultItemLabel.Top);
            this.scriptCategoriesInitialSize = new Size(this.scriptCategories.Width, this.scriptCategories.Height);
            this.scriptControlInitialSize = new Size(this.scriptControl.Width, this.scriptControl.Height);
            this.labelSortScriptInitialPosition = new Point(this.labelSortScript.Left, this.labelSortScript.Top);
            this.scriptSortComboBoxInitialPosition = new Point(this.scriptSortComboBox.Left, this.scriptSortComboBox.Top);
            this.scriptSortOrderInitialPosition = new Point(this.scriptSortOrder.Left, this.scriptSortOrder.Top);
        }


        /// <summary>
        /// Exposes the page objects so outside code can call their methods directly rather than
        /// going through this pane.
        /// </summary>
        public GraphicGalleryPage GalleryPage
        {
            get
            {
                return this.GraphicGallery;
            }
        }


        public EquipmentsAndCodesPage EquipmentAndCodesPage
        {
            get
            {
                return this.EquipmentsAndCodes;
            }
        }

        /// <summary>
        /// Gets the BuildingBlockTab SelectedTab
        /// </summary>
        public TabPage SelectedTab
        {
            get
            {
                // Returns whichever page is selected. The libraries page can be returned only in
                // Advanced mode, because otherwise it is not in the tab control.
                return this.BuildingBlockTab.SelectedTab;
            }
        }
        #region "Event handlers"
        private void BuildingBlocksPane_Activated ( object sender, EventArgs e )
        {
            // Each activation records this pane as the current project view pane in ViewManager.
            this.ViewManager.SetCurProjViewPane ( ViewManager.ProjectViewPane.BuildingBlocksPane );
        }   // BuildingBlocksPane_Activated()

        private void BuildingBlocksPane_Load ( object sender, EventArgs e )
        {
            // Runs once when the form first loads. The libraries page is initialized even when its
            // tab has been removed, so its contents are ready if the view mode later switches to
            // Advanced.
            this.GraphicGallery.InitializeGallery();
            this.ProntoScriptGallery.InitializeGallery();
            this.LibraryGallery.InitializeGallery();
        }   // BuildingBlocksPane_Load()

        private void BuildingBlocksPaneClosing ( object sender, System.Windows.Forms.FormClosingEventArgs e )
        {
            // A user close only hides the pane. FormClosing is cancelled for UserClosing, so
            // the form, its pages and their contents stay alive and the same instance can be shown
            // again.
            if ( e.CloseReason == CloseReason.UserClosing )
            {
                this.Hide();
                e.Cancel = true;
            }
        }
        #endregion


        #region "Private method(s)"
        private void PreferencesChanged(object sender, UserPreferences.PreferencesChangedEventArgs e)
        {
            // Other preference changes pass through this handler without effect.
            if (e.ChangedPreference == UserPreferences.ChangedPreference.ApplicationViewMode)
            {
                this.UpdateApplicationViewMode();
            }
        }
        #endregion

        #region "Public method(s)"
        /// <summary>
        /// Open the projects build database and re-populate controls
        /// with it's contents.
        /// </summary>
        public void InitProjectdatabase()
        {
            // Hands this pane's ViewManager to the equipment page, which fills its controls from
            // the project database.
            this.EquipmentsAndCodes.PopulateProjectDatabase ( this.ViewManager );
        }   // InitProjectdatabase()

        /// <summary>
        /// Cleanup the current project's database.
        /// </summary>
        public void CleanUpProjectdatabase()
        {
            this.EquipmentsAndCodes.ClearProjectDatabase();
        }   // CleanUpProjectdatabase()

        /// <summary>
        /// Check with any  data panes to see if they wish to commit their
        /// data to the database.
        /// </summary>
        public void CommitUnsavedWork()
        {
            // Only the equipment page takes part in committing, and only while its tab is
            // selected. With a gallery tab selected, this call does nothing.
            if ( this.BuildingBlockTab.SelectedTab == this.EquipmentsAndCodes )
            {
                this.EquipmentsAndCodes.CommitUnsavedWork();
            }
        }   // CommitUnsavedWork()

        /// <summary>
        /// Used for external components to set the tab page to the one they wish
        /// to view in the Building Blocks pane.
        /// </summary>
        /// <param name="tabPage"></param>
        public void SelectTabPage ( TabPage tabPage )
        {
            // Control.Contains checks whether the page is a child of the tab control. A page that
            // is not present, such as the libraries tab outside Advanced mode, leaves the
            // selection unchanged instead of failing.
            if ( this.BuildingBlockTab.Contains ( tabPage ) )
            {
                this.BuildingBlockTab.SelectedTab = tabPage;
            }
        }   // SelectTabPage()

        public void OpenConfigureExtenderDialog ()
        {
            // The dialog is modal with this pane as owner. Only a Cancel result is acted on: focus
            // returns to the extender list. Any other result leaves the focus where the dialog
            // left it.
            ConfigureExtenders configExtenders = new ConfigureExtenders ();
            DialogResult result = configExtenders.ShowDialog ( this );

            if ( result == DialogResult.Cancel )
            {
                this.EquipmentsAndCodes.SetFocusToExtenders ();
            }
        }
        #endregion

        //We use this re-map to walk the user through every available control.
        // Specifically we had to add the ability to tab between two multicolumn listviews.
        private void BuildingBlockTab_PreviewKeyDown ( object sender, PreviewKeyDownEventArgs e )
        {
            // Marking Tab as an input key stops WinForms from spending it on its own focus
            // navigation and lets it arrive as an ordinary key event. All other keys keep their
            // normal handling.
            if ( e.KeyCode == Keys.Tab )
            {
                e.IsInputKey = true;
            }
        }


        private void configureExtenders_Click ( object sender, EventArgs e )
        {
            // The button and outside callers share one path, so any change to the dialog flow
            // belongs in OpenConfigureExtenderDialog.
            this.OpenConfigureExtenderDialog();
        }


        #region "Public properties and method(s)"
        /// <summary>
        /// Checks if a delete is allowed.
        /// </summary>
        /// <returns>True if can delete</returns>
        public override bool IsDeleteAllowed ()
        {
            // Both conditions must hold. For example, with the Graphics Gallery tab selected this
            // returns false whatever the equipment page would answer, because the && stops before
            // calling the page. The gallery pages' own delete buttons are not covered by this
            // check.
            return ( this.BuildingBlockTab.SelectedTab == this.EquipmentsAndCodes
                && this.EquipmentsAndCodes.IsDeleteAllowed ()
                );
        }   // IsDeleteAllowed()

        /// <summary>
        /// Performs the delete.
        /// </summary>
        public override void PerformDelete ()
        {
            if ( this.BuildingBlockTab.SelectedTab == this.EquipmentsAndCodes )
            {
                // Uses the same tab test as IsDeleteAllowed, so a call made while another tab is
                // selected performs no delete.
                this.EquipmentsAndCodes.PerformDelete ();
            }
        }   // PerformDelete()

        /// <summary>
        /// Flash this pane.
        /// </summary>
        public void Flash ()
        {
        }   // Flash()

        /// <summary>
        /// Get the type of project window pane, which allows
        /// outside code to differentiate between project windows.
        /// </summary>
        /// <returns>Type of project window</returns>
        public override ViewManager.ProjectViewPane ProjectViewPaneType
        {
            get
            {
                // Always the same value, matching the one the Activated handler passes to
                // ViewManager.
                return ViewManager.ProjectViewPane.BuildingBlocksPane;
            }
        }   // ProjectViewPaneType
        #endregion
    }   // class BuildingBlocksPane
}
