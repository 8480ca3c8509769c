using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;
using Zentevik.Pronto.Editor.Dialogs;
using PrintDocument=System.Drawing.Printing.PrintDocument;
using PrintPageEventArgs=System.Drawing.Printing.PrintPageEventArgs;

namespace Zentevik.Pronto.Editor.Framework
{
	/// <summary>
	/// This class holds all of the components and functions for the
	/// 'Other Database' tab page in the Database Toolbox.
	/// </summary>
	public class OtherDatabaseView : CustomTabPage
	{
		private DataGridView otherDbDataGrid;
		private TextBox textBoxSearch;
		private Button btnAddCompToMyDb;
		private Button btnAddCompToProject;
		private Button btnCloseOtherDb;
		private DataTable componentsTable;
		private Button btnOtherDbSearchTips;

		private DatabasePane databasePane;
		private DatabaseAccess databaseAccess;

		private DataView otherDbDataView;   // Used to filter the other database.

		public OtherDatabaseView()
		{
			this.componentsTable = null;
			this.databasePane = null;
			this.databaseAccess = null;
			this.otherDbDataView = null;
		}

		public void Initialize(DatabasePane dbPane)
		{
			this.databasePane = dbPane;
			this.databaseAccess = DatabaseAccess.Instance;
			this.InitControls();
		}

		/// <summary>
		/// Does nothing when no other database is loaded. If the connection fails to close, the
		/// view and grid binding are left as they are.
		/// </summary>
		public void CloseConnection()
		{
			if(this.otherDbDataGrid.DataSource != null)
			{
				// Close the connection to the other db file.
				if(!this.databaseAccess.CloseOtherDbConnection())
					return;
				
				// Clean up the data source.
				if(this.otherDbDataView != null)
				{
					this.otherDbDataView.Dispose();
					this.otherDbDataView = null;
				}

				this.otherDbDataGrid.DataSource = null;
			}
		}

		/// <summary>
		/// Populate component list box
		/// </summary>
		/// <param name="showOpenDbDialog">If set to true, the user is asked to select a database file to open</param>
		public bool LoadData(bool showOpenDbDialog)
		{
			// Check if there are selected rows.
			this.EnableViewButtons();
			string ottherDbPath = null;

			if(showOpenDbDialog)
			{
				// Allow the user to select a database to open.
				ottherDbPath = OpenDbFileDialog();
				if(String.IsNullOrEmpty(ottherDbPath))
				{
					if(this.otherDbDataGrid.DataSource == null)
						this.btnCloseOtherDb.Enabled = false;
					return false;
				}

				// Make a copy of file in user's database folder.
				this.CopyDbFileToTempPath(ref ottherDbPath);
				if(String.IsNullOrEmpty(ottherDbPath))
				{
					if(this.otherDbDataGrid.DataSource == null)
						this.btnCloseOtherDb.Enabled = false;
					MessageBox.Show("Failed to open the selected Other Database file.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
					return false;
				}

				// The old connection is closed only after a new file has been copied, so a failed
				// pick keeps the current database open.
				this.CloseConnection();
			}
			else
			{
				// No need to refresh view.
				if(this.otherDbDataView != null)
					return true;
			}

			// Clean up the data source.
			if(this.otherDbDataView != null)
			{
				this.otherDbDataView.Dispose();
				this.otherDbDataView = null;
			}

			if(this.componentsTable != null)
			{
				this.componentsTable.Dispose();
				this.componentsTable = null;
			}
			
			// This checks the connection to the user's own database. Without it the other file is
			// not read.
			if(!this.databaseAccess.ConnectedToDb)
			{
				this.otherDbDataGrid.DataSource = null;
				return false;
			}

			Cursor.Current = Cursors.WaitCursor;

			if(!this.databaseAccess.GetAllComponentsFromDbFile(ottherDbPath, out this.componentsTable))
			{
				this.otherDbDataGrid.DataSource = null;
				Cursor.Current = Cursors.Default;
				this.btnCloseOtherDb.Enabled = false;
				return false;
			}
			
			this.otherDbDataView = new DataView(this.componentsTable);

			// Load the components into the grid.
			this.otherDbDataGrid.AutoGenerateColumns = false;
			this.otherDbDataGrid.DataSource = this.otherDbDataView;
			this.otherDbDataGrid.Focus();

			Cursor.Current = Cursors.Default;

			// Check if there are selected rows.
			this.EnableViewButtons();
			// Close stays disabled when the opened file has no components, even though its
			// connection remains open.
			if(this.componentsTable.Rows.Count > 0)
				this.btnCloseOtherDb.Enabled = true;
			else
				this.btnCloseOtherDb.Enabled = false;

			return true;
		}

		/// <summary>
		/// Builds a DataView RowFilter from the search text. Each space-separated word must match:
		/// brand as a prefix, or type or model anywhere. Special characters are wrapped in brackets
		/// so LIKE treats them literally, and quotes are doubled. For example, "50% sony" becomes
		/// (brand LIKE '50[%]%' OR ...) AND (brand LIKE 'sony%' OR ...).
		/// </summary>
		private void txtOtherDbSearch_TextChanged(object sender, EventArgs e)
		{
			if(this.componentsTable == null)
				return;

			System.Text.StringBuilder tempFilter = new StringBuilder();
			string defaultSortOrder = "";
			string currentChar = string.Empty;
			string toSearch = string.Empty;
			string textSearch = this.textBoxSearch.Text;
			char[] escapeArray = {'!', '@', '#', '$', '%', '^', '&', '*', '[', ']', '_', ',', '~', '\\'};

			int i;
			for (i = 0; i < textSearch.Length; i++)
			{ 
				currentChar = textSearch[i].ToString();
				if (currentChar.IndexOfAny(escapeArray) >= 0) 
					currentChar = "[" + currentChar + "]";
				toSearch += currentChar;
			}

			// Splitting on single spaces leaves empty words between repeated spaces, and an empty
			// word matches every row.
			string[] sop = toSearch.Replace("'", "''").Trim().Split(' ');
			for (i = 0; i < sop.Length; i++)
			{
				if (i != 0)
					tempFilter.Append(" AND ");
				tempFilter.Append("( ");
				tempFilter.Append(MyDbColumnHeaders.BrandName.ToString() + " LIKE '" + sop[i].Trim() + "%' ");
				tempFilter.Append(" OR " + MyDbColumnHeaders.TypeName.ToString() + " LIKE '%" + sop[i].Trim() + "%' ");
				tempFilter.Append(" OR " + MyDbColumnHeaders.ModelName.ToString() + " LIKE '%" + sop[i].Trim() + "%' ) ");
			}
			
			this.GetRowsByFilter(tempFilter.ToString(), defaultSortOrder);
		}

		private void otherDbDataGrid_SelectionChanged(object sender, EventArgs e)
		{
			this.EnableViewButtons();
		}

		private void btnAddCompToMyDb_Click(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;

			this.AddComponentToMyDb(false);

			Cursor.Current = Cursors.Default;
		}

		private void btnAddCompToProject_Click(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;

			this.AddComponentToMyDb(true);
			
			Cursor.Current = Cursors.Default;
		}

		private void btnOtherDbSearchTips_Click(object sender, EventArgs e)
		{
			this.databasePane.ShowDatabaseSearchTips();
		}

		private void InitControls()
		{
			this.otherDbDataGrid = this.Controls["dgvOtherDb"] as DataGridView;
			this.otherDbDataGrid.SelectionChanged += new EventHandler(otherDbDataGrid_SelectionChanged);
			
			this.textBoxSearch = ((this.Controls["textPaneOtherDBSearch"] as TextPane).Controls["txtOtherDbSearch"] as TextBox);
			this.textBoxSearch.TextChanged +=new EventHandler(txtOtherDbSearch_TextChanged);
			
			this.btnAddCompToMyDb = this.Controls["btnAddCompToMyDb"] as Button;
			this.btnAddCompToMyDb.Click +=new EventHandler(btnAddCompToMyDb_Click);
			
			this.btnAddCompToProject = this.Controls["btnAddCompToProject"] as Button;
			this.btnAddCompToProject.Click +=new EventHandler(btnAddCompToProject_Click);
			
			this.btnCloseOtherDb = this.Controls["btnCloseOtherDb"] as Button;
			this.btnCloseOtherDb.Click +=new EventHandler(btnCloseOtherDb_Click);
			
			this.btnOtherDbSearchTips = (this.Controls["textPaneOtherDBSearch"] as TextPane).Controls["btnOtherDbSearchTips"] as Button;
			this.btnOtherDbSearchTips.Click += new EventHandler(btnOtherDbSearchTips_Click);

			// Initialize my other database grid.
			this.SetOtherDbDeviceGridProperties();

			this.EnableViewButtons();
		}

		/// <summary>
		/// Replaces dbFilePath with the temp copy's path, or with an empty string when copying
		/// fails. The configured path must contain "ComponentDatabase.db"; if it does not, IndexOf
		/// returns -1 and Remove throws.
		/// </summary>
		private void CopyDbFileToTempPath(ref string dbFilePath)
		{
			// Read the path to user's database file from the configuration.
			// Strips the database file name from the path.
			// Copies the opened file to the new location.
			string dbFile;
			AppConfiguration.GetValue("Database Path", out dbFile);
			int i = dbFile.IndexOf("ComponentDatabase.db", StringComparison.OrdinalIgnoreCase);
			dbFile = dbFile.Remove(i);
			dbFile += Program.RM.GetString("Database_TempDb_File");

			try
			{
				// Copy opened file to temp file location, overwrite existing file.
				File.Copy(dbFilePath, dbFile, true);

				// If temp file is encrypted, try to decrypt it.
				if((File.GetAttributes(dbFile) & FileAttributes.Encrypted) == FileAttributes.Encrypted)
				{
					// Decrypt temp file.
					File.Decrypt(dbFile);

					// If still encrypted, the file can't be opened.
					if((File.GetAttributes(dbFile) & FileAttributes.Encrypted) == FileAttributes.Encrypted)
					{
						MessageBox.Show("The selected Other Database file is encrypted and cannot be opened by this application.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
						// Here dbFilePath is left holding the caller's original path, not an empty
						// string, so the caller goes on to open the original file.
						return;
					}
				}
			}
			catch(IOException)
			{
				dbFile = String.Empty;
			}
			catch(UnauthorizedAccessException)
			{
				dbFile = String.Empty;
			}
			catch(ArgumentException)
			{
				dbFile = String.Empty;
			}
			catch(NotSupportedException)
			{
				dbFile = String.Empty;
			}

			// Clear the temp file's attributes.
			if(!String.IsNullOrEmpty(dbFile))
				File.SetAttributes(dbFile, FileAttributes.Normal);

			// Return the set path to the temp file.
			dbFilePath = dbFile;
		}

		private void btnCloseOtherDb_Click(object sender, EventArgs e)
		{
			// Clean up the data source and close the connection to the other db file.
			this.CloseConnection();

			// Refresh the window;
			this.otherDbDataGrid.Refresh();
			this.btnCloseOtherDb.Enabled = false;
		}

		/// <summary>
		/// The hidden id columns stay in the grid so code can read them through row cells, for
		/// example SetOfCodesID in AddComponentToMyDb.
		/// </summary>
		private void SetOtherDbDeviceGridProperties()
		{
			this.otherDbDataGrid.AutoResizeRows();
			this.CreateAndAddColumn(MyDbColumnHeaders.SetOfCodesID, 0, false);
			this.CreateAndAddColumn(MyDbColumnHeaders.BrandName, 300.0F, true);
			this.CreateAndAddColumn(MyDbColumnHeaders.TypeName, 300.0F, true);
			this.CreateAndAddColumn(MyDbColumnHeaders.ModelName, 500.0F, true);
			this.CreateAndAddColumn(MyDbColumnHeaders.ControlType, 200.0F, true);
			this.CreateAndAddColumn(MyDbColumnHeaders.BrandID, 0, false);
			this.CreateAndAddColumn(MyDbColumnHeaders.TypeID, 0, false);
			this.CreateAndAddColumn(MyDbColumnHeaders.IsDelete, 0, false);
		}
		
		/// <summary>
		/// Creates a database column that will have the search results
		/// </summary>
		/// <param name="columnHeader">string Column Header</param>
		/// <param name="weight"></param>
		/// <param name="visible"></param>
		/// <returns></returns>
		private DataGridViewTextBoxColumn CreateAndAddColumn(MyDbColumnHeaders columnHeader, float weight, bool visible)
		{		
			//Create the Child Column to the holder column
			DataGridViewTextBoxColumn dbColumn = new DataGridViewTextBoxColumn();
			dbColumn.SortMode = DataGridViewColumnSortMode.Automatic;
			dbColumn.HeaderText = StringEnum.GetStringValue(columnHeader);
			dbColumn.Name = columnHeader.ToString();
			dbColumn.DataPropertyName = columnHeader.ToString();
			if(visible==true)
				dbColumn.FillWeight = weight;
			dbColumn.Visible = visible;
			this.otherDbDataGrid.Columns.Add(dbColumn);
			return dbColumn;
		}

		private void EnableViewButtons()
		{
			if(this.otherDbDataGrid.Rows.Count > 0 && this.otherDbDataGrid.SelectedRows.Count > 0)
			{
				if(!this.btnAddCompToMyDb.Enabled)
					this.btnAddCompToMyDb.Enabled = true;

				if(this.databasePane.ActiveProject == null)
				{
					if(this.btnAddCompToProject.Enabled)
						this.btnAddCompToProject.Enabled = false;
				}
				else
					this.btnAddCompToProject.Enabled = true;
			}
			else
			{
				if(this.btnAddCompToMyDb.Enabled)
					this.btnAddCompToMyDb.Enabled = false;

				if(this.btnAddCompToProject.Enabled)
					this.btnAddCompToProject.Enabled = false;
			}
		}

		/// <summary>
		/// Called when searching or sorting the DataGrid
		/// </summary>
		void GetRowsByFilter(string expression, string sortOrder)
		{
			if(this.otherDbDataView != null)
			{
				this.otherDbDataView.Sort = sortOrder;
				this.otherDbDataView.RowFilter = expression;
			}
		}

		/// <summary>
		/// Copies each selected component into the user's database and adds it to the recent list,
		/// and to the open project when asked. It stops at the first failure, so components already
		/// copied stay copied.
		/// </summary>
		private bool AddComponentToMyDb(bool addToProject)
		{
			if(!this.databaseAccess.ConnectedToDb)
				return false;

			string otherSetOfCodesId;
			string mydbSetofCodesId;

			if(this.otherDbDataGrid.SelectedRows.Count > 0)
			{
				foreach(DataGridViewRow row in this.otherDbDataGrid.SelectedRows)
				{
					otherSetOfCodesId = row.Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value.ToString();
					mydbSetofCodesId = "";
					if(!this.databaseAccess.AddComponentFromOtherDatabaseToMyDatabase(otherSetOfCodesId, out mydbSetofCodesId))
					{
						return false;
					}
					else
					{
						this.databaseAccess.AddComponentToRecentList(mydbSetofCodesId);

						//should we add to the project automatically, if a project is open?
						if(addToProject)
						{
							if(this.databasePane.ActiveProject != null)
								this.databaseAccess.AddComponentFromMyDatabaseToProject(this.databasePane.ActiveProject, mydbSetofCodesId);
						}
					}
				}
			}
			return true;
		}
		
		/// <summary>
		/// Returns null on cancel or when the file lacks the database extension, compared without
		/// regard to case. FilterIndex 2 selects the second filter entry, which is 1-based.
		/// </summary>
		private string OpenDbFileDialog()
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = Program.RM.GetString("Database_File_Filter");
			dlg.FilterIndex = 2;
			dlg.RestoreDirectory = true;
			dlg.CheckFileExists = true;
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				if(dlg.FileName != null && dlg.FileName != String.Empty)
				{
					if(dlg.FileName.EndsWith(Program.RM.GetString("Database_File_Extension"), true, null))
					{
						return dlg.FileName;
					}
				}
			}
			return null;
		}
	}
}
