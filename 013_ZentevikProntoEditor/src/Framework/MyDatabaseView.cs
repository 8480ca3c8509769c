/*
 * Shows the user's component database in a tab page: a component grid, a trash grid, and property
 * and function panes that take turns being visible. Initialize must run first, because it takes
 * the DatabaseAccess singleton, loads the status bitmaps and builds the controls. LoadData then
 * fetches components into componentsTable and fills the brand, type and control-type combo
 * columns. It adds a text DummyColumn and a Bitmap InProject column, appends the new-component
 * row, and sets each InProject icon from the active project's DbSyncManager. The Switch methods
 * toggle which group is visible and reload data. The trash methods act on the first selected trash
 * row and reload or delete locally only when the database call succeeds.
 */
#pragma warning disable CS0219
#pragma warning disable CS0168
#pragma warning disable CS0184
#pragma warning disable CS0618
#pragma warning disable IDE1006
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.ServiceProcess;

using Zentevik.Pronto.Controls;
using Zentevik.Pronto.Editor.Properties;

using Zentevik.Pronto.Editor.Dialogs;
using Zentevik.Pronto.Editor.DbInterfaces;
using System.Media;

namespace Zentevik.Pronto.Editor.Framework
{
    /// <summary>
    ///     The class represents the myDatabase panel with the three tables associated with it.
    /// </summary>
    public partial class MyDatabaseView : CustomTabPage
	{

		#region private Fields
		/// MyDatabase Pane Fields
		private DatabasePane databasePane = null;
		/// <summary>
		/// Holds whichever table was loaded last, because LoadData and LoadTrashData both assign
		/// it; CleanMyDbViewResources disposes whatever it holds.
		/// </summary>
		private DataTable componentsTable = null;
		private DatabaseAccess databaseAccess = null;
		private DatabasePaneType visiblePane;
		
		private Bitmap bmpBlank;
		private Bitmap bmpCheck;
		private Bitmap bmpWarning;

		/// <summary>
		/// True while LoadData rebuilds the grid; every return path of LoadData sets it back to
		/// false.
		/// </summary>
		private bool myDBGridLoading = false;
		/// <summary>
		/// Records the showOnlyRecent argument of the last LoadData call.
		/// </summary>
		private bool recentView = false;
		private DataRow currentRow;
		private string searchExpression;

		private const int functionColumnWidth = 745;

		private ToolTip tt;
		private bool textChange = false;
		/// <summary>
		/// Read by SwitchToMyDbWithoutSorting to put the previous sort column and direction back
		/// after a reload; when it is null, brand ascending is used.
		/// </summary>
		private DataGridViewColumn sortedColumn; //Fix for MyDB sorting and display issue//
		private int dgvColumnClicked = -1;          //Fix for MyDB sorting and display issue//
		private SortOrder sortOrder;             //Fix for MyDB sorting and display issue//
		private string prevModelName = String.Empty;//Fix for MyDB sorting and display issue//
		/// <summary>
		/// -1 means no row is remembered; SwitchToFunctionView stores the selected row index, and
		/// LoadData reselects that row once and then resets this to -1.
		/// </summary>
		private int currentPropertiesRow = -1;      //Fix for Recent List Display isste//
		/// <summary>
		/// These two style objects are shared by every cell they are assigned to, so changing their
		/// colours recolours all of those cells at once.
		/// </summary>
		private DataGridViewCellStyle dgvCellStyleSelected = new DataGridViewCellStyle(); //Fix for MyDB sorting and display issue//
		private DataGridViewCellStyle dgvCellStyleNotSelected = new DataGridViewCellStyle(); //Fix for MyDB sorting and display issue//

		/// MyDatabase Pane Controls
		private CustomDataGridView myDbDataGrid;
		private TextPane myDbComponentListGroup;
		private TextPane textPaneMyDBSearch;
		private TextPane componentPropertiesGroup;
		private TextPane componentFunctionsGroup;
		private TextPane myDbTrashListGroup;
		private Button btnMyDBDeviceProp;
		private Button btnMyDBDeviceFunc;
		private Button btnMyDbAddToProject;
		private Button btnViewAllComponents;
		private Button btnTrashComponentList;
		private TextBox txtMyDbSearch;
		private Button btnMyDbSearchTips;
		private System.Windows.Forms.Label lblMyDbComponentList;
		private System.Windows.Forms.Label lblComponentFunctionHeader;
		private DataGridView trashDataGrid;
		
		/// Properties Pane Fields
		private String uniqueComponentId = "";
		private String brand = "";
		private String deviceType = "";
		private String model = "";
		private DeviceControlType controlType = DeviceControlType.IR;

		private String genericDelay;
		private String powerOnDelay;
		private String owner;
		private String version;
		private bool approved;
		private String baudRate;
		private String dataBits;
		private String parity;
		private String stopBits;
		private String comments;

		private bool loadingProperties = true;
		private bool updateDatabase;

		/// Properties Pane Controls
		private GroupBox grpIdentity;
		private GroupBox grpOwnership;
		private GroupBox grpDelay;
		private GroupBox grpRS232;
		private GroupBox grpComments;
		private ComboBox cboBrand;
		private ComboBox cboDevice;
		private ComboBox cboControlType;
		private ComboBox cboBaudRate;
		private ComboBox cboParity;
		private ComboBox cboDataBits;
		private ComboBox cboStopBits;
		private TextBox txtModelNumber;
		private TextBox txtOwner;
		private TextBox txtVersion;
		private TextBox txtComments;
		private CheckBox chkApproved;
		private NumericUpDown numPowerOnDelay;
		private NumericUpDown numGenericDelay;
		private Button btnComponentPropertiesComponentList;
		private Button btnComponentPropertiesFunctionsList;
		private PictureBox imgCommentsWarning;

		/// Function Pane Fields
		private DataGridViewComboBoxEditingControl editableCombo;
	  
		private int currentComponentId = -1;
        private String prevFunctionName = String.Empty;

        private DeviceControlType componentControlType;

		private IDbFunction currentFunction;
		private DataRow currentFunctionRow = null;

		private BindingManagerBase bindingManager;
		private DataTable propertiesDataTable;
		private DataTable componentFunctionsDataTable;
		private System.ComponentModel.BackgroundWorker backGroundWorker;
		private BasicIrCode basicIrCode;
		private ProntoType prontoType;

		private CurrentOperation currentOperation;

		private LearnIrWorkerArgs learnIrWorkerArgs = null;
		/// <summary>
		/// Reset to -1 by the constructor and by CleanMyDbViewResources.
		/// </summary>
		private int newRowPosition;
		private BindingManagerBase functionsBindingManager;
		private DataTable addedFunctionsTable;
		private DataTable deletedFunctionsTable;
		private DataTable modifiedFunctionsTable;
		private bool functionGridLoading = false;
		
		private bool initializingControls = false;
		/// <summary>
		///  Used to differentiate between a user typed in a different name for the function
		///  and when the worker ends with a canceled or failed state.
		/// </summary>
		private bool operationBeforeSelection = false;

		private ContextMenuStrip serialDelimitersStrip;

		private DbFunctionsTestDialog testLearnProgressDialog;
		private ConflictResolution conflictResolution;

		/// Function Pane Controls
		private DataGridView componentFunctionsDataGrid;
		private IrCodeTextBox txtIrCode;
		private GroupBox grpComponentDuration;
		private RadioButton radFunctionMinimumDuration;
		private RadioButton radFunctionDefaultDuration;
		private NumericUpDown nudFunctionDuration;
		private GroupBox grpSerialCommand;
		private RadioButton radSerialAscii;
		private RadioButton radSerialHex;
		private TextBox txtSerialCodeAscii;
		private HexCodeTextBox txtSerialCodeHex;
		private Button btnAsciiLimiters;
		private GroupBox grpFunctionWait;
		private RadioButton radSendOnce;
		private RadioButton radRepeat;
		private NumericUpDown nudRepeatInterval;
		private Button btnRC56;
		private Button btnRCMM;
		private Button btnFastLearn;
		private CheckBox chkRawLearn;
		private TextBox txtResult;
		private Button btnComponentList;
		private Button btnAddComponentToProject;
		private Button btnFunctionToProperties;
		private SoundPlayer player;
		#endregion

		#region public Methods

		/// <summary>
		/// Sets the fields to empty defaults and creates the tooltip. It touches no controls or
		/// database access; Initialize does that work.
		/// </summary>
		public MyDatabaseView()
		{
			componentsTable = null;
			databasePane = null;
			databaseAccess = null;
			brand = "";
			deviceType = "";
			model = "";
			controlType = DeviceControlType.IR;
			uniqueComponentId = "";
			newRowPosition = -1;

			tt = new ToolTip();

		}
		/// <summary>
		///	  Do the initialization work for the myDatabase Pane.
		/// </summary>
		/// <param name="dbPane"></param>
		public void Initialize(DatabasePane dbPane)
		{
			// The DbRestored subscription makes a completed restore reload the grid. The three
			// bitmaps are stored as instances in InProject cells and compared against in
			// CellFormatting.
			databasePane = dbPane;
            databaseAccess = DatabaseAccess.Instance;
            if( databaseAccess != null )
            {
                databaseAccess.DbRestored += new EventHandler<DatabaseRestoreEventArgs>( databaseAccess_DbRestored );
            }
			bmpBlank = new Bitmap(Resources.blank);
			bmpCheck = new Bitmap(Resources.checkbox);
			bmpWarning = new Bitmap(Resources.warning);

			InitControls();
		}
		#endregion

		#region handlers
		/// <summary>
		/// Sets tooltips for the InProject column only. A warning icon gets the sync manager's
		/// status text as its tooltip, and any other icon gets an empty tooltip.
		/// </summary>
		private void myDbDataGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{

			// Only for the InProject column
			if ((e.ColumnIndex == myDbDataGrid.Columns[MyDbColumnHeaders.InProject.ToString()].Index) && (e.Value != null))
			{

				// Get the cell
				DataGridViewCell curCell = myDbDataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex];


				// Warning (Only set the new tooltip text if there is a change or it will churn)
				if (e.Value.Equals(bmpWarning))
				{

					// Get ComponentId
					int componentId;
					// If the row's SetOfCodesID is not an integer, the tooltip is left as it is.
					if (!Int32.TryParse(myDbDataGrid.Rows[e.RowIndex].Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value.ToString(), out componentId))
					{
						return;
					}

					// Get status
					bool codeSetPresent, codeSetValid;
					string status = "";
					databasePane.ActiveProject.DbSyncManager.GetComponentStatus(componentId, out codeSetPresent, out codeSetValid, out status);
					// The text is cut for a hover tooltip; for example "Code set changed. Click to
					// resolve." becomes "Code set changed.".
					status = status.Replace(" Click to resolve.", "");
					curCell.ToolTipText = status;
				}

				// No warning
				else
				{
					curCell.ToolTipText = "";
				}
			}
		}

        /// <summary>
        /// Reloads the full list with the default sort only when the restore reports success; a
        /// failed restore leaves the grid untouched.
        /// </summary>
        private void databaseAccess_DbRestored( object sender, DatabaseRestoreEventArgs e )
        {
            if( e.Restored )
            {
                LoadData( false, true );
            }
        }
        #endregion

		#region public Methods

        /// <summary>
        /// Returns false and leaves the grid unbound if there is no database connection or the
        /// component fetch fails. Otherwise it rebuilds the grid, normalises brand and type
        /// spellings, then applies filter, sort and in-project marks in that order, and returns
        /// true.
        /// </summary>
        public bool LoadData(bool showOnlyRecent, bool sortView)
		{
			currentRow = null;
			recentView = showOnlyRecent;
			myDBGridLoading = true;

			// In the full view the search box is shown and the view-all button is disabled; the
			// recent view reverses both.
			if (!showOnlyRecent)
			{
				textPaneMyDBSearch.Visible = true;
				btnViewAllComponents.Enabled = false;
				this.lblMyDbComponentList.Text = Program.RM.GetString("Database_Label_MyDbView");
			}
			else
			{
				textPaneMyDBSearch.Visible = false;
				btnViewAllComponents.Enabled = true;
				this.lblMyDbComponentList.Text = Program.RM.GetString("Database_Label_RecentView");
			}

			EnableViewButtons();
			// Unbinds the grid before the new table is fetched, so the failure paths below end
			// with an empty grid.
			myDbDataGrid.DataSource = null;

			if (databaseAccess.ConnectedToDb == false)
			{
				myDbDataGrid.DataSource = null;
				myDBGridLoading = false;
				return false;
			}

			if (!databaseAccess.GetAllComponents(DatabaseAccess.DatabaseType.MyDatabase, out componentsTable))
			{
				myDbDataGrid.DataSource = null;
				myDBGridLoading = false;
				return false;
			}

			myDbDataGrid.AllowUserToAddRows = false;

			// This local variable hides the brand field. The combo items are replaced only when
			// the brand fetch succeeds, and each item comes from column 1 of the brand table.
			DataGridViewComboBoxColumn brand = myDbDataGrid.Columns[MyDbColumnHeaders.BrandName.ToString()] as DataGridViewComboBoxColumn;
			if (brand != null)
			{
				DataTable brandTable = null;
				if (databaseAccess.GetAllBrands(DatabaseAccess.DatabaseType.MyDatabase, out brandTable))
				{
					brand.Items.Clear();
					foreach (DataRow curRow in brandTable.Rows)
					{
						brand.Items.Add(curRow[1]);
					}
				}
			}

			DataGridViewComboBoxColumn devicetype = myDbDataGrid.Columns[MyDbColumnHeaders.TypeName.ToString()] as DataGridViewComboBoxColumn;
			if (devicetype != null)
			{
				DataTable deviceTable = null;
				if (databaseAccess.GetAllDeviceTypes(DatabaseAccess.DatabaseType.MyDatabase, out deviceTable))
				{
					devicetype.Items.Clear();
					foreach (DataRow curRow in deviceTable.Rows)
					{
						devicetype.Items.Add(curRow[1]);
					}
				}
			}

			DataGridViewComboBoxColumn ControlType = myDbDataGrid.Columns[MyDbColumnHeaders.ControlType.ToString()] as DataGridViewComboBoxColumn;
			if (ControlType != null)
			{
				DataTable ControlTypeTable = null;
				// Control type items come from column 0 of their table, unlike brands and device
				// types, which use column 1.
				if (databaseAccess.GetControlTypes(out ControlTypeTable))
				{
					ControlType.Items.Clear();
					foreach (DataRow curRow in ControlTypeTable.Rows)
					{
						ControlType.Items.Add(curRow[0]);
					}
				}
			}
			
			
			// Two columns are added to the fetched table: DummyColumn is set to "0" on each row,
			// and InProject is typed Bitmap so it can later hold the status icons.
			componentsTable.Columns.Add(MyDbColumnHeaders.DummyColumn.ToString());
			componentsTable.Columns.Add(MyDbColumnHeaders.InProject.ToString(), typeof(Bitmap));
			foreach (DataRow curRow in componentsTable.Rows)
			{
				curRow[MyDbColumnHeaders.DummyColumn.ToString()] = "0";
			}

			myDbDataGrid.AutoGenerateColumns = false;
			myDbDataGrid.DataSource = componentsTable.DefaultView;
			
			//Fix for MyDB sorting and display issue//          
			componentsTable.AcceptChanges();
			bindingManager = myDbDataGrid.BindingContext[myDbDataGrid.DataSource, myDbDataGrid.DataMember];

			// A combo cell whose value matches no item exactly formats as empty. Such cells are
			// matched against the items ignoring case and surrounding spaces, and the item's
			// spelling is written to the database and the cell. For example, a stored "abc "
			// becomes the item "ABC".
			for (int i = 0; i < myDbDataGrid.Rows.Count; i++)
			{
				if (myDbDataGrid.Rows[i].Cells[MyDbColumnHeaders.BrandName.ToString()].FormattedValue.ToString() == String.Empty)
				{

					for (int j = 0; j < brand.Items.Count; j++)
					{
						if (String.Compare(myDbDataGrid.Rows[i].Cells[MyDbColumnHeaders.BrandName.ToString()].Value.ToString().Trim(), brand.Items[j].ToString().Trim(), true) == 0)
						{

							UpdateComponentBrandName(i, brand.Items[j].ToString());

							myDbDataGrid.Rows[i].Cells[MyDbColumnHeaders.BrandName.ToString()].Value = brand.Items[j];
							break;
						}
					}
				}

				if (myDbDataGrid.Rows[i].Cells[MyDbColumnHeaders.TypeName.ToString()].FormattedValue.ToString() == String.Empty)
				{

					for (int k = 0; k < devicetype.Items.Count; k++)
					{
						if (string.Compare(myDbDataGrid.Rows[i].Cells[MyDbColumnHeaders.TypeName.ToString()].Value.ToString().Trim(), devicetype.Items[k].ToString().Trim(), true) == 0)
						{
							UpdateComponentComponentType(i, devicetype.Items[k].ToString());
							myDbDataGrid.Rows[i].Cells[MyDbColumnHeaders.TypeName.ToString()].Value = devicetype.Items[k];
							break;
						}
					}
				}
			}

			// The new-component row is appended last, so the loops elsewhere that stop at
			// Rows.Count - 1 skip it.
			AddNewComponentRow();
			if (showOnlyRecent)
			{
				// The recent view is filtered; the full view clears the saved search expression
				// instead.
				FilterViewUsingSearch(true);
			}
			else
			{
				searchExpression = "";
			}

			// When sortView is true, SortData is called on the brand column with SortOrder.None.
			if (sortView)
			{				//Fix for MyDB sorting and display issue//
				SortData(myDbDataGrid.Columns[MyDbColumnHeaders.BrandName.ToString()].Index, SortOrder.None);
			}

			myDbDataGrid.Focus();
			EnableViewButtons();
			// The search box is cleared after loading, so leftover text does not describe the
			// freshly loaded list.
			if( txtMyDbSearch.Text.Length > 0 )
			{
				txtMyDbSearch.Clear();
			}

			myDBGridLoading = false;

			//Fix for Recent List Display issue//
			if (currentPropertiesRow != -1 && currentPropertiesRow < myDbDataGrid.Rows.Count - 1)
			{
				myDbDataGrid.CurrentCell = myDbDataGrid[1, currentPropertiesRow];
				currentPropertiesRow = -1;
			}

			// Status icons are set only after the load flag is cleared. Clearing uniqueComponentId
			// drops any component id held from before the reload.
			MarkInProjectAndSyncComponents(false);
			uniqueComponentId = "";
			return true;
		}

		/// <summary>
		/// Shows an error box only when there is no connection; a failed fetch just unbinds the
		/// grid. The table is bound directly rather than through DefaultView, which
		/// RestoreAllInTrash relies on.
		/// </summary>
		public bool LoadTrashData()
		{
			if (databaseAccess.ConnectedToDb == false)
			{
				MessageBox.Show(Program.RM.GetString("Database_Service_Error"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				trashDataGrid.DataSource = null;
				return false;
			}

			if (!databaseAccess.GetComponentsInTrash(out componentsTable))
			{
				trashDataGrid.DataSource = null;
				return false;
			}

			trashDataGrid.AutoGenerateColumns = false;
			trashDataGrid.DataSource = componentsTable;
			trashDataGrid.Focus();
			return true;
		}

		/// <summary>
		/// Reloads with the default sort and ignores LoadData's result. The list group is then made
		/// the only visible group.
		/// </summary>
		public void SwitchToMyDb(bool showOnlyRecent)
		{
			VisiblePane(DatabasePaneType.MyDatabase);
			Cursor = Cursors.WaitCursor;
			LoadData(showOnlyRecent, true);
			myDbTrashListGroup.Visible = false;
			componentFunctionsGroup.Visible = false;
            componentPropertiesGroup.Visible = false;
			myDbComponentListGroup.Visible = true;			
			Cursor = Cursors.Default;
		}

		/// <summary>
		/// Switches to the myDatabase list and restores the previous sort column and direction
		/// (or ascending by brand if none) after reloading.
		/// </summary>
		/// <param name="showOnlyRecent"></param>
		public void SwitchToMyDbWithoutSorting(bool showOnlyRecent)
		{
			VisiblePane(DatabasePaneType.MyDatabase);
			Cursor = Cursors.WaitCursor;
			// The sort is captured before LoadData, which runs with sortView false, and SortData
			// reapplies it afterwards. With no earlier sort this gives the brand column ascending.
			int sortColumnIndex = -1;
			SortOrder order = SortOrder.None;
			if (sortedColumn != null)
			{
				sortColumnIndex = sortedColumn.Index;
				order = sortedColumn.HeaderCell.SortGlyphDirection;
			}
			else
			{
				sortColumnIndex = myDbDataGrid.Columns[MyDbColumnHeaders.BrandName.ToString()].Index;
				order = SortOrder.Ascending;
			}
			sortOrder = order;
			LoadData(showOnlyRecent, false);
			SortData(sortColumnIndex, order);
			myDbTrashListGroup.Visible = false;
			componentFunctionsGroup.Visible = false;
			componentPropertiesGroup.Visible = false;
			myDbComponentListGroup.Visible = true;
			Cursor = Cursors.Default;
		}

		public void SwitchToTrash()
		{
			myDbTrashListGroup.Visible = true;
			componentFunctionsGroup.Visible = false;
			componentPropertiesGroup.Visible = false;
			myDbComponentListGroup.Visible = false;
			LoadTrashData();
		}

		/// <summary>
		/// Updates the DataGrid by adding/removing Check marks for InProject column based on whether
		/// the component is in the active project or not. If addToProject flag is set only the selected row
		/// is updated else all rows are updated
		/// </summary>
		/// <param name="addToProject"></param>
		public void MarkInProjectAndSyncComponents(bool addToProject)
		{
			if (addToProject)
			{
				myDbDataGrid.Rows[myDbDataGrid.SelectedRows[0].Index].Cells[MyDbColumnHeaders.InProject.ToString()].Value = bmpCheck;
				return;
			}

			if (databasePane.ActiveProject == null)
			{
				for (int i = 0; i < myDbDataGrid.Rows.Count - 1; i++)
				{
					myDbDataGrid.Rows[i].Cells[MyDbColumnHeaders.InProject.ToString()].Value = bmpBlank;
				}
				return;
			}

			for (int i = 0; i < myDbDataGrid.Rows.Count - 1; i++)
			{
				int setOfCodesID = -1;
				DataRowView rowView = myDbDataGrid.Rows[i].DataBoundItem as DataRowView;
				// This local currentRow hides the field of the same name. The icon is written to
				// the bound DataRow rather than to the cell.
				DataRow currentRow = rowView.Row as DataRow;

				// Rows whose SetOfCodesID does not parse keep their current icon.
				if (Int32.TryParse(myDbDataGrid.Rows[i].Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value.ToString(), out setOfCodesID))
				{
					bool codeSetPresent, codeSetValid;
					string status = "";
					databasePane.ActiveProject.DbSyncManager.GetComponentStatus(setOfCodesID, out codeSetPresent, out codeSetValid, out status);
					DataGridViewCell cell = myDbDataGrid.Rows[i].Cells[MyDbColumnHeaders.InProject.ToString()];
					if (codeSetPresent)
					{
						if (codeSetValid)
						{
							currentRow[MyDbColumnHeaders.InProject.ToString()] = bmpCheck;
						}
						else
						{
							currentRow[MyDbColumnHeaders.InProject.ToString()] = bmpWarning;
						}
					}
					else
					{
						currentRow[MyDbColumnHeaders.InProject.ToString()] = bmpBlank;
					}
				}
			}
		}

		///<summary>
		///	If the user is in the middle of editing/creating a row in the myDB pane,
		///	End the edit for the myDB grid and add or update component.
		///</summary> 
		public void ExecutePendingUpdates()
		{
			// Commits the work of the visible pane; any other visiblePane value does nothing.
			switch (this.visiblePane)
			{
				case DatabasePaneType.ComponentProperties:
					UpdateComponentProperties();
					break;
				case DatabasePaneType.ComponentFunctions:
					UpdateComponentFunctions();
					break;
				case DatabasePaneType.MyDatabase:
                    HandleAddOrUpdateComponent();
					break;
			}
		}

		public void BackupMyDatabase()
		{
			databaseAccess.BackupMyDatabase(this);
		}

		public void RestoreMyDatabase()
		{
			databaseAccess.RestoreMyDatabase(this);
		}

		/// <summary>
		/// Deleting from the trash needs at least one selected row.
		/// </summary>
		public bool IsDeleteFromTrashEnabled()
		{
			if (trashDataGrid.SelectedRows.Count <= 0)
				return false;
			return true;
		}

		/// <summary>
		/// Deleting all from the trash needs at least one row in the trash grid.
		/// </summary>
		public bool IsDeleteAllFromTrashEnabled()
		{
			if (trashDataGrid.RowCount <= 0)
				return false;
			return true;
		}

		/// <summary>
		/// Acts only on the first selected row. The row is removed from the grid only after the
		/// database delete succeeds; otherwise an error box is shown.
		/// </summary>
		public void DeleteSelectionInTrash()
		{
			if (trashDataGrid.SelectedRows.Count <= 0)
				return;
			DataRowView rowView = trashDataGrid.SelectedRows[0].DataBoundItem as DataRowView;
			if (rowView != null)
			{
				if (databaseAccess.DeleteComponentFromTrash(rowView.Row))
				{
					rowView.Row.Delete();
				}
				else
				{
					MessageBox.Show(Program.RM.GetString("Database_Service_Problem"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// On success the trash grid is reloaded from the database rather than cleared locally.
		/// </summary>
		public void DeleteAllInTrash()
		{
			if (trashDataGrid.RowCount <= 0)
				return;

			if (databaseAccess.DeleteAllTrashComponents())
			{
				LoadTrashData();
			}
			else
			{
				MessageBox.Show(Program.RM.GetString("Database_Service_Problem"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// A restored component is deleted from the trash grid's table so it no longer shows there;
		/// it reappears in the component list only after that list is reloaded.
		/// </summary>
		public void RestoreSelectionInTrash()
		{
			if (trashDataGrid.SelectedRows.Count <= 0)
				return;
			DataRowView rowView = trashDataGrid.SelectedRows[0].DataBoundItem as DataRowView;
			if (rowView != null)
			{
				if (databaseAccess.RestoreComponentFromTrash(rowView.Row))
				{
					rowView.Row.Delete();
				}
				else
				{
					MessageBox.Show(Program.RM.GetString("Database_Service_Problem"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		public void RestoreAllInTrash()
		{
			if (trashDataGrid.RowCount <= 0)
				return;
			// The cast works because LoadTrashData binds the DataTable itself, not its
			// DefaultView.
			if (databaseAccess.RestoreAllTrashComponents(trashDataGrid.DataSource as DataTable))
			{
				LoadTrashData();
			}
			else
			{
				MessageBox.Show(Program.RM.GetString("Database_Service_Problem"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Duplicating is allowed only when there is at least one row besides the new-component row
		/// and a row is selected.
		/// </summary>
		public bool IsDuplicateComponentEnabled()
		{
			// dummy row is always added so count should be accordingly.
			if (myDbDataGrid.RowCount <= 1)
				return false;

			if (myDbDataGrid.SelectedRows.Count <= 0)
				return false;
			return true;
		}

		public bool IsDeleteComponentEnabled()
		{
			// Same rule as IsDuplicateComponentEnabled: a grid holding only the new-component row
			// has nothing to delete.
			if (myDbDataGrid.RowCount <= 1)
				return false;

			if (myDbDataGrid.SelectedRows.Count <= 0)
				return false;
			return true;
		}

		/// <summary>
		/// Scrolls to the last row, which is the new-component row, and puts its brand cell in edit
		/// mode with the text selected.
		/// </summary>
		public void InsertNewComponent()
		{
			if (myDbDataGrid.Rows.Count <= 0)
				return;
			myDbDataGrid.Focus();
			myDbDataGrid.FirstDisplayedScrollingRowIndex = myDbDataGrid.Rows.Count - 1;
			myDbDataGrid.Rows[myDbDataGrid.Rows.Count - 1].Selected = true;
			myDbDataGrid.Rows[myDbDataGrid.Rows.Count - 1].Cells[MyDbColumnHeaders.BrandName.ToString()].Selected = true;
			myDbDataGrid.CurrentCell = myDbDataGrid.Rows[myDbDataGrid.Rows.Count - 1].Cells[MyDbColumnHeaders.BrandName.ToString()];
			myDbDataGrid.BeginEdit(true);
		}

		public void DuplicateSelectedComponent()
		{
			DuplicateComponent();
		}

		public void DeleteSelectedComponent()
		{
			DeleteComponent();
		}

		/// <summary>
		/// Disposes componentsTable, which holds whichever table was loaded last, and unbinds the
		/// grid. The selection state is also reset.
		/// </summary>
		public void CleanMyDbViewResources()
		{
			if (componentsTable != null)
			{
				componentsTable.Dispose();
				componentsTable = null;
			}
			if (myDbDataGrid.DataSource != null)
				myDbDataGrid.DataSource = null;

			currentRow = null;
			newRowPosition = -1;
		}

		public void CleanTrashViewResources()
		{
			if (trashDataGrid.DataSource != null)
				trashDataGrid.DataSource = null;

		}

		/// <summary>
		/// Selects the component with the given id in the myDatabase list and shows its functions.
		/// </summary>
		/// <param name="componentId"></param>
		public void SwitchToFunctionView(int componentId)
		{
			for (int i = 0; i < myDbDataGrid.RowCount; i++)
			{
				int setOfCodesId = -1;
				Int32.TryParse(myDbDataGrid.Rows[i].Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value.ToString(), out setOfCodesId);

				if ((setOfCodesId > 0) && (setOfCodesId == componentId))
				{
					myDbDataGrid.CurrentCell = myDbDataGrid[myDbDataGrid.Columns[MyDbColumnHeaders.BrandName.ToString()].Index, i];
					currentPropertiesRow = myDbDataGrid.SelectedRows[0].Index;//Fix for Recent List Display issue//
					VisiblePane(DatabasePaneType.ComponentFunctions);
					databaseAccess.AddComponentToRecentList(myDbDataGrid.SelectedRows[0].Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value.ToString());
					if (!(LoadComponentFunctions(myDbDataGrid.SelectedRows[0].Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value.ToString())))
						VisiblePane(DatabasePaneType.MyDatabase);

				}
			}
		}

		public void SwitchToMyDatabaseView()
		{
			VisiblePane(DatabasePaneType.MyDatabase);
		}
		#endregion

		#region handlers
		/// <summary>
		/// Skips the InProject column. Otherwise, when a row is selected and has an id, it gives
		/// the whole row the standard highlight and then marks only the entered cell gold with
		/// black text.
		/// </summary>
		private void dgvMyDbGrid_CellEnter(object sender, DataGridViewCellEventArgs e)
		{
			if (myDbDataGrid.Columns[e.ColumnIndex].Name == MyDbColumnHeaders.InProject.ToString())
			{
				return;
			}
			object setOfCodesId = null;
			if (myDbDataGrid.SelectedRows.Count > 0)
			{
				setOfCodesId = myDbDataGrid.Rows[e.RowIndex].Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value;
				if (setOfCodesId != null)
				{
					//Colour new cell
					this.dgvCellStyleSelected.SelectionBackColor = Color.Gold;
					this.dgvCellStyleSelected.SelectionForeColor = Color.Black;

					//Colour old cell
					this.dgvCellStyleNotSelected.SelectionBackColor = SystemColors.Highlight;
					this.dgvCellStyleNotSelected.SelectionForeColor = SystemColors.HighlightText;

					for(int i=0; i<myDbDataGrid.Columns.Count;i++)
					{
						myDbDataGrid.Rows[e.RowIndex].Cells[i].Style = this.dgvCellStyleNotSelected;
					}

					this.myDbDataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Style = this.dgvCellStyleSelected;
				}
			}
		}
		
		/// <summary>
		/// A cell left in edit mode with a non-empty value is committed and saved through
		/// HandleAddOrUpdateComponent before its style is reset.
		/// </summary>
		private void dgvMyDbGrid_CellLeave(object sender, DataGridViewCellEventArgs e)
		{
			if (myDbDataGrid.IsCurrentCellInEditMode && myDbDataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value != null)
			{
				if (myDbDataGrid.IsCurrentCellInEditMode && myDbDataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() != "")
				{
					myDbDataGrid.EndEdit();
					HandleAddOrUpdateComponent();
				}
			}
			
			object setOfCodesId = null;
			if (myDbDataGrid.SelectedRows.Count > 0)
			{
				setOfCodesId = myDbDataGrid.Rows[e.RowIndex].Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value;
				if (setOfCodesId != null)
				{
					//Colour old cell
					this.dgvCellStyleNotSelected.SelectionBackColor = SystemColors.Highlight;
					this.dgvCellStyleNotSelected.SelectionForeColor = SystemColors.HighlightText;

					// Returns the cell being left to the standard highlight, so only the newly
					// entered cell stays gold.
					this.myDbDataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Style = this.dgvCellStyleNotSelected;
				}
			}
		}
		#endregion

	}
}
