/*
 * Hosts three database views in one borderless form and shows one at a time. ShowView marks the
 * chosen view visible and enables the My database tool strip commands only when that view is
 * chosen. Then, if the database service is connected, it loads the chosen view. The choice is kept
 * in selectedView, so showing the pane again or reloading works on the same view. Initialize is
 * separate from the constructor: it hands this pane to each view, and the views exist once
 * InitializeComponent has run. Most tool strip handlers forward to myDatabaseView, usually after
 * asking it whether the command is enabled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.Framework;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// The window of the editor's database view: it holds My database, the factory database and
    /// another opened database file, shows one of them at a time, and offers the component, trash
    /// and function commands of My database on its tool strip.
    /// </summary>
    public partial class DatabasePane : Form
    {
        private ViewManager viewManager;
        /// <summary>
        /// Starts as My database, matching the designer, where only myDatabaseView is visible at
        /// first.
        /// </summary>
        private DatabaseViewTabs selectedView = DatabaseViewTabs.MyDbView;

        public DatabasePane(ViewManager viewManager)
        {
            this.viewManager = viewManager;
            InitializeComponent();
        }

        /// <summary>The project open in the editor, or null.</summary>
        public Project ActiveProject
        {
            get { return viewManager.ActiveProject; }
        }

        public DatabaseViewTabs SelectedView
        {
            get { return selectedView; }
        }

        public void Initialize()
        {
            myDatabaseView.Initialize(this);
            factoryDatabaseView.Initialize(this);
            otherDatabaseView.Initialize(this);
        }

        /// <summary>Shows one of the databases and loads its components; another database file is asked for.</summary>
        public void SelectDatabaseView(DatabaseViewTabs view)
        {
            ShowView(view, true);
        }

        /// <summary>The pane is shown again (switch of view): the database shown last is loaded again.</summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Reacts only to becoming visible on a form that is not disposed. Passing false
            // reloads My database or the factory database, but leaves the other database as it is,
            // with no file prompt.
            if (Visible && !IsDisposed)
                ShowView(selectedView, false);
        }

        private void ShowView(DatabaseViewTabs view, bool openOtherDatabase)
        {
            // Visibility and tool strip state are set before the connection check. So when the
            // service is down, the chosen view still becomes the visible one, and only its data is
            // not loaded.
            selectedView = view;
            myDatabaseView.Visible = (view == DatabaseViewTabs.MyDbView);
            factoryDatabaseView.Visible = (view == DatabaseViewTabs.FactoryDbView);
            otherDatabaseView.Visible = (view == DatabaseViewTabs.OtherDbView);
            // AddTool collected the component, function and trash buttons in myDbToolStripItems.
            // They all call into myDatabaseView, so they are disabled while the factory or other
            // view is shown.
            myDbToolStripItems.ForEach(delegate(ToolStripItem item) { item.Enabled = (view == DatabaseViewTabs.MyDbView); });

            // A null instance or a lost connection shows an error and skips loading.
            if (DatabaseAccess.Instance == null || !DatabaseAccess.Instance.ConnectedToDb)
            {
                MessageBox.Show(Program.RM.GetString("Database_Service_Not_Running"), Application.ProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The wait cursor covers only the synchronous load. It is reset after the switch for
            // every view, including a return to the other database that loads nothing.
            Cursor.Current = Cursors.WaitCursor;
            switch (view)
            {
                case DatabaseViewTabs.MyDbView:
                    myDatabaseView.SwitchToMyDb(false);
                    break;
                case DatabaseViewTabs.FactoryDbView:
                    factoryDatabaseView.LoadData(false);
                    break;
                case DatabaseViewTabs.OtherDbView:
                    // The opened file stays loaded; a file is asked for only from the menu.
                    if (openOtherDatabase)
                        otherDatabaseView.LoadData(true);
                    break;
            }
            Cursor.Current = Cursors.Default;
        }

        public void ViewMyDatabase()
        {
            SelectDatabaseView(DatabaseViewTabs.MyDbView);
        }

        /// <summary>File > Reload Database: reads the shown database again from the service.</summary>
        public void ReloadDatabase()
        {
            // Only My database and the factory database are read again; with the other database
            // shown, nothing happens. Unlike ShowView, no connection check is made here.
            switch (selectedView)
            {
                case DatabaseViewTabs.MyDbView:
                    myDatabaseView.SwitchToMyDbWithoutSorting(false);
                    break;
                case DatabaseViewTabs.FactoryDbView:
                    factoryDatabaseView.LoadData(true);
                    break;
            }
        }

        /// <summary>Shows the functions of the My database component that a project device came from.</summary>
        public void SwitchToFunctionsView(Device device)
        {
            // My database is selected before the lookup, so it is shown even when there is no
            // project or no component is found.
            SelectDatabaseView(DatabaseViewTabs.MyDbView);
            if (ActiveProject == null)
                return;
            int componentId = ActiveProject.DbSyncManager.StoreSelectedDmDevice(device);
            // A negative id means no component matched the device, so the functions view is not
            // opened.
            if (componentId >= 0)
                myDatabaseView.SwitchToFunctionView(componentId);
        }

        public void SetNewSize(Size size)
        {
            this.Location = new Point(0, 0);
            this.Size = size;
        }

        /// <summary>Saves pending edits and lets go of the loaded tables when the project view returns.</summary>
        public void CleanDbResources()
        {
            // Without a connection nothing is cleaned. Pending updates run first, while the My
            // database data is still held, and only then are the component list and trash
            // resources released.
            if (DatabaseAccess.Instance == null || !DatabaseAccess.Instance.ConnectedToDb)
                return;
            myDatabaseView.ExecutePendingUpdates();
            myDatabaseView.CleanMyDbViewResources();
            myDatabaseView.CleanTrashViewResources();
        }

        public void CloseOtherDbConn()
        {
            if (DatabaseAccess.Instance != null && DatabaseAccess.Instance.ConnectedToDb)
                otherDatabaseView.CloseConnection();
        }

        public void UnregisterServiceChannel()
        {
            // Only the instance is checked, not the connection, so the channel is unregistered
            // even when the service is disconnected.
            if (DatabaseAccess.Instance != null)
                DatabaseAccess.Instance.UnregisterDbChannel();
        }

        public void CleanBasicIrCode()
        {
            myDatabaseView.DisposeBasicIrCode();
        }

        public void ShowDatabaseSearchTips()
        {
            MessageBox.Show(
                "Type one or more words separated by spaces. A component is shown when every word matches:\n\n" +
                "- the beginning of its brand, or\n- any part of its device type, or\n- any part of its model.\n\n" +
                "Example: \"son dvd\" shows the DVD players of Sony.",
                Program.RM.GetString("DBSearchString"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void newComponent_Click(object sender, EventArgs e)
        {
            // Switches myDatabaseView to its main view before inserting, whichever of its groups
            // was shown.
            myDatabaseView.SwitchToMyDatabaseView();
            myDatabaseView.InsertNewComponent();
        }

        private void duplicateComponent_Click(object sender, EventArgs e)
        {
            // Each Is...Enabled check turns the click into a no-op when myDatabaseView reports the
            // command as not applicable.
            if (myDatabaseView.IsDuplicateComponentEnabled())
                myDatabaseView.DuplicateSelectedComponent();
        }

        private void deleteComponent_Click(object sender, EventArgs e)
        {
            if (myDatabaseView.IsDeleteComponentEnabled())
                myDatabaseView.DeleteSelectedComponent();
        }

        private void trash_Click(object sender, EventArgs e)
        {
            myDatabaseView.SwitchToTrash();
        }

        /// <summary>
        /// Restore, trash and new-function clicks call myDatabaseView directly, with no enabled
        /// check in this class.
        /// </summary>
        private void restoreFromTrash_Click(object sender, EventArgs e)
        {
            myDatabaseView.RestoreSelectionInTrash();
        }

        private void restoreAllFromTrash_Click(object sender, EventArgs e)
        {
            myDatabaseView.RestoreAllInTrash();
        }

        private void deleteFromTrash_Click(object sender, EventArgs e)
        {
            if (myDatabaseView.IsDeleteFromTrashEnabled())
                myDatabaseView.DeleteSelectionInTrash();
        }

        private void emptyTrash_Click(object sender, EventArgs e)
        {
            if (myDatabaseView.IsDeleteAllFromTrashEnabled())
                myDatabaseView.DeleteAllInTrash();
        }

        private void newFunction_Click(object sender, EventArgs e)
        {
            myDatabaseView.InsertNewFunction();
        }

        private void duplicateFunction_Click(object sender, EventArgs e)
        {
            if (myDatabaseView.IsDuplicateFunctionEnabled())
                myDatabaseView.DuplicateSelectedFunction();
        }

        private void deleteFunction_Click(object sender, EventArgs e)
        {
            if (myDatabaseView.IsDeleteFunctionEnabled())
                myDatabaseView.DeleteSelectedFunction();
        }
    }
}
