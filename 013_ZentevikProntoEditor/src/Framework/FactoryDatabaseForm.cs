/*
 * Shows the factory component database in a virtual-mode grid with live search, column sorting and
 * buttons that copy the selected components to My Database and, optionally, to the active project.
 * It also defines two button cell types and a column for them, which draw a grey disabled-style
 * button when their Enabled flag is off. FactoryDatabaseView must get Initialize before LoadData:
 * Initialize looks up the named child controls and builds the grid columns, and LoadData fetches
 * the table through DatabaseAccess and sorts it by brand. The grid keeps no data; CellValueNeeded
 * reads each cell from the shared rows array, which SortData and the search timer replace before
 * resetting RowCount. Typing builds a DataTable filter in searchExpression that the timer applies
 * and later sorts reuse, so search, sorting and the popular-components checkbox share one table,
 * filter and sort state.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Drawing;
using WeifenLuo.WinFormsUI.Docking;
using System.Collections.Generic;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;
using System.Text;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;
using SortOrder = System.Windows.Forms.SortOrder;

namespace Zentevik.Pronto.Editor.Framework
{
    #region LearnIrButtonCell class

    /// <summary>
    /// A grid button cell whose caption is fixed to Learn while enabled; with Enabled false it
    /// paints a disabled-style button with grey text. The flag changes only the drawing, since this
    /// class handles no mouse input.
    /// </summary>
    class LearnIrButtonCell : DataGridViewButtonCell
    {
        private bool enabledValue;
        public bool Enabled
        {
            get
            {
                return enabledValue;
            }
            set
            {
                enabledValue = value;
            }
        }

        /// <summary>
        /// Base cloning knows nothing of Enabled, and the constructor sets it to true, so without
        /// this copy every cell made from a disabled template would come back enabled.
        /// </summary>
        public override object Clone()
        {
            LearnIrButtonCell cell = (LearnIrButtonCell)base.Clone();
            cell.Enabled = Enabled;
            return cell;
        }

        public LearnIrButtonCell()
        {
            // New cells start enabled, so they paint through the base renderer until a caller
            // clears Enabled.
            enabledValue = true;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // The disabled path draws each part itself, in the order background, border, button,
            // text, and honours paintParts for the first two so partial repaints from the grid
            // still work.
            if (!enabledValue)
            {
                SolidBrush cellBackground;

                if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
                {
                    cellBackground = new SolidBrush(cellStyle.BackColor);
                    graphics.FillRectangle(cellBackground, cellBounds);
                    cellBackground.Dispose();
                }
                if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
                {
                    PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
                }
                // The button rectangle is inset by the widths from BorderWidths so it does not
                // cover the border just painted.
                Rectangle buttonArea = cellBounds;
                Rectangle buttonAdjustment = BorderWidths(advancedBorderStyle);
                buttonArea.X += buttonAdjustment.X;
                buttonArea.Y += buttonAdjustment.Y;
                buttonArea.Height -= buttonAdjustment.Height;
                buttonArea.Width -= buttonAdjustment.Width;
                ButtonRenderer.DrawButton(graphics, buttonArea, System.Windows.Forms.VisualStyles.PushButtonState.Disabled);

                // Disabled text comes from the cell's FormattedValue property, not the Learn
                // caption, so a disabled cell shows its own value in grey.
                if (FormattedValue is String)
                {
                    TextRenderer.DrawText(graphics,
                                            (string)FormattedValue,
                                            DataGridView.Font,
                                            buttonArea,
                                            SystemColors.GrayText);
                }
            }
            else
            {
                // Learn is passed as the formatted value, so an enabled cell always reads Learn
                // whatever its Value holds.
                base.Paint(graphics, clipBounds, cellBounds, rowIndex,
                        elementState, value, "Learn", errorText,
                        cellStyle, advancedBorderStyle, paintParts);
            }
        }
    }
    #endregion // LearnIrButtonCell class end.

    #region TestIrButtonCell class

    /// <summary>
    /// A grid button that is held down to test a code: mouse down calls StartIr, and the release or
    /// the timer tick then choose between StopIr and a ShowDialog and EndDialog pair. Every action
    /// comes from the owner through the delegate fields, and unset delegates are skipped.
    /// </summary>
    class TestIrButtonCell : DataGridViewButtonCell
    {
        /// <summary>
        /// Per-cell timer marking a timed window after a press; timer_Tick switches it off, so it
        /// fires once per StartTimer.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// True from StartTimer until the tick, Reset or the next press; OnMouseUp uses it to tell
        /// a release inside the timed window from one after it.
        /// </summary>
        private bool durationTimerAlive;
        private bool isPressed;
        private string buttonText;
        private bool enabledValue;

        /// <summary>
        /// Holds StartIr's result from the last press; when it is false OnMouseUp does nothing.
        /// Starting true means a release with no StartIr delegate still reaches the stop branch.
        /// </summary>
        bool irNeedsToBeStopped = true;

        public delegate bool StartIrHandler(object sender, DataGridViewCellMouseEventArgs e);
        public StartIrHandler StartIr;
        public delegate bool StopIrHandler(object sender);
        public StopIrHandler StopIr;
        public delegate void ShowUserDialog(object sender, DataGridViewCellMouseEventArgs e);
        public ShowUserDialog ShowDialog;
        public delegate void EndUserDialogHandler(object sender, EventArgs e);
        public EndUserDialogHandler EndDialog;

        public TestIrButtonCell()
        {
            enabledValue = true;
            // The timer is created stopped; only StartTimer switches it on.
            timer = new Timer();
            timer.Tick += new EventHandler(timer_Tick);
            timer.Enabled = false;
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // Switching the timer off first means it fires once per StartTimer.
            timer.Enabled = false;
            durationTimerAlive = false;
            // If the button is still held, the tick only closes the window and the later release
            // stops the IR. Example: StartTimer(500) during the press and a release at 200 ms
            // shows the dialog, then at 500 ms StopIr and EndDialog run; a release at 800 ms goes
            // straight to StopIr.
            if (!isPressed && enabledValue)
            {
                if (StopIr != null)
                    StopIr(this);
                if (EndDialog != null)
                    EndDialog(this, e);
                timer.Dispose();
            }
        }

        /// <summary>
        /// Text is read by Clone, which copies it into the clone's Value when the cell does not
        /// take its text from the column; the enabled caption stays Test.
        /// </summary>
        public string Text
        {
            get
            {
                return buttonText;
            }
            set
            {
                buttonText = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return enabledValue;
            }
            set
            {
                enabledValue = value;
            }
        }

        public override object Clone()
        {
            TestIrButtonCell cell = (TestIrButtonCell)base.Clone();
            // A cell showing its column's text reads that column for its value, and a clone has
            // no column yet (Mono then fails on the null column).
            if (!cell.UseColumnTextForButtonValue)
                cell.Value = Text;
            // Only Enabled and the button value are carried over here; this method sets none of
            // the delegate fields on the clone.
            cell.Enabled = Enabled;
            return cell;
        }

        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
        {
            // A press clears any earlier timed window before StartIr runs, so durationTimerAlive
            // is true at release only if StartTimer was called after this point.
            isPressed = true;
            durationTimerAlive = false;
            if (StartIr != null && enabledValue)
                irNeedsToBeStopped = StartIr(this, e);
        }

        protected override void OnMouseUp(DataGridViewCellMouseEventArgs e)
        {
            // When StartIr returned false there is nothing to stop, so the release is ignored and
            // isPressed stays set until the next press or Reset.
            if (!irNeedsToBeStopped)
                return;

            isPressed = false;
            // A release inside the timed window shows the dialog and leaves stopping to
            // timer_Tick; otherwise the IR stops at once. A disabled cell does neither.
            if (durationTimerAlive && enabledValue)
            {
                if (ShowDialog != null)
                    ShowDialog(this, e);
            }
            else
            {
                if (StopIr != null && enabledValue)
                    StopIr(this);
            }
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Same disabled drawing as LearnIrButtonCell; enabled cells show the fixed caption
            // Test.
            if (!enabledValue)
            {
                SolidBrush cellBackground;

                if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
                {
                    cellBackground = new SolidBrush(cellStyle.BackColor);
                    graphics.FillRectangle(cellBackground, cellBounds);
                    cellBackground.Dispose();
                }
                if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
                {
                    PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
                }
                Rectangle buttonArea = cellBounds;
                Rectangle buttonAdjustment = BorderWidths(advancedBorderStyle);
                buttonArea.X += buttonAdjustment.X;
                buttonArea.Y += buttonAdjustment.Y;
                buttonArea.Height -= buttonAdjustment.Height;
                buttonArea.Width -= buttonAdjustment.Width;
                ButtonRenderer.DrawButton(graphics, buttonArea, System.Windows.Forms.VisualStyles.PushButtonState.Disabled);

                if (FormattedValue is String)
                {
                    TextRenderer.DrawText(graphics,
                                            (string)FormattedValue,
                                            DataGridView.Font,
                                            buttonArea,
                                            SystemColors.GrayText);
                }
            }
            else
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex,
                        elementState, value, "Test", errorText,
                        cellStyle, advancedBorderStyle, paintParts);
            }
        }

        /// <summary>
        /// Interval in milliseconds, exposed as uint; zero, or a value above int.MaxValue, cannot
        /// become a valid Timer interval.
        /// </summary>
        public uint TimerValue
        {
            get
            {
                return (uint)timer.Interval;
            }
            set
            {
                timer.Interval = (int)value;
            }
        }

        public void StartTimer( int msec )
        {
            // A zero or negative msec leaves the timer off and the window closed, so the next
            // release stops the IR at once.
            if ( msec > 0 )
            {
                timer.Interval = msec;
                timer.Enabled = true;
                durationTimerAlive = true;
            }
        }

        /// <summary>
        /// Returns the cell to idle: timer off at the default 250 ms interval, EndDialog raised
        /// whether or not a dialog was shown, and both press flags cleared.
        /// </summary>
        public void Reset()
        {
            timer.Stop();
            timer.Interval = 250;
            timer.Enabled = false;
            if ( EndDialog != null )
                EndDialog( this, new EventArgs() );
            isPressed = false;
            durationTimerAlive = false;
        }
    }

    #endregion // TestIrButtonCell class end.

    #region TestIrButtonColumn class

    /// <summary>
    /// Column whose template is a TestIrButtonCell, so rows the grid adds get clones of it.
    /// </summary>
    public class TestIrButtonColumn : DataGridViewButtonColumn
    {
        public TestIrButtonColumn()
        {
            CellTemplate = new TestIrButtonCell();
        }

        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // Ensure that the cell used for the template is a TestIrButtonCell.
                if (value != null && !value.GetType().IsAssignableFrom(typeof(TestIrButtonCell)))
                {
                    throw new InvalidCastException("Must be a DgvButtonCell");
                }
                base.CellTemplate = value;
            }
        }
    }
    #endregion // TestIrButtonColumn class end.

    /// <summary>
    /// Tab page over the factory database. InitControls finds its controls in this.Controls by
    /// name, so the page must already hold dgvFactoryGrid, chkBxPopularComponents, the buttons and
    /// the textPaneFactoryDBSearch pane with the search box and tips button.
    /// </summary>
    public class FactoryDatabaseView : CustomTabPage
    {
        DatabasePane databasePane = null;
        /// <summary>
        /// Full result of GetAllComponents; disposed and replaced on reload or when the checkbox
        /// changes.
        /// </summary>
        private DataTable componentsTable = null;
        private DataGridView factoryDbDataGrid = null;
        private DatabaseAccess databaseAccess = null;
        /// <summary>
        /// Filter text rebuilt on each keystroke and kept afterwards, so later sorts apply the same
        /// filter.
        /// </summary>
        private StringBuilder searchExpression;
        private TextBox textBoxSearch;
        private Button btnFactoryFunctions;
        private Button btnAddFactoryToMyDb;
        private Button btnAddFactoryToProject;
        private Button btnFactoryDBSearchTips;
        private CheckBox chkBxPopularComponents;
        /// <summary>
        /// Runs the filter on its tick rather than on every keystroke; each keystroke starts it.
        /// </summary>
        private Timer clock;
        /// <summary>
        /// Column now showing a sort glyph; null until the first sort.
        /// </summary>
        private DataGridViewColumn sortedColumn;
        /// <summary>
        /// Direction the next sort will use, not the one on screen: SetSortGlyphOnColumnHeader
        /// flips it after every sort, so repeated header clicks alternate.
        /// </summary>
        private SortOrder sortOrder;
        /// <summary>
        /// Filtered and sorted rows that CellValueNeeded serves by grid row index; null means read
        /// componentsTable in its own order.
        /// </summary>
        DataRow[] rows;
        /// <summary>
        /// Set while LoadData sets the checkbox, so the CheckedChanged handler does not fetch the
        /// table a second time.
        /// </summary>
        private bool loadingDatabase;

        public FactoryDatabaseView()
        {
            // The interval starts at 300 ms; txtFactorySearch_TextChanged adjusts it on each
            // keystroke.
            this.clock = new Timer();
            this.clock.Interval = 300;
            this.clock.Tick += new System.EventHandler(this.clock_Tick);
        }

        /// <summary>
        /// Must run before LoadData, which uses the grid, buttons and checkbox that InitControls
        /// looks up.
        /// </summary>
        public void Initialize(DatabasePane dbPane)
        {
            this.databasePane = dbPane;
            this.databaseAccess = DatabaseAccess.Instance;

            InitControls();
        }

        /// <summary>
        /// With reload false and a table already loaded, returns true without fetching; otherwise
        /// the old table is disposed and fetched again. Buttons are updated first so they follow
        /// the selection and active project even on the early return.
        /// </summary>
        public bool LoadData(bool reload)
        {
            EnableViewButtons();

            if (!reload && this.componentsTable != null)
            {
                return true;
            }

            // dispose previous datatable
            if (this.componentsTable != null)
            {
                this.componentsTable.Dispose();
                this.componentsTable = null;
            }

            // Without a connection componentsTable stays null, so search, sorting and
            // CellValueNeeded do nothing until a later load succeeds.
            if (this.databaseAccess.ConnectedToDb == false)
            {
                this.factoryDbDataGrid.DataSource = null;

                return false;
            }

            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

            bool checkboxStatus = true;
            // The saved Show Popular Components setting drives both the checkbox and the
            // GetAllComponents request.
            AppConfiguration.GetValue("Show Popular Components", out checkboxStatus);
            // Set before Checked changes, because that raises CheckedChanged and the handler would
            // fetch the table again.
            loadingDatabase = true;
            chkBxPopularComponents.Checked = checkboxStatus;
            // request for components data
            if (this.databaseAccess.GetAllComponents(DatabaseAccess.DatabaseType.FactoryDatabase, out componentsTable, checkboxStatus) == false)
            {
                // Data grid view will be blank, after removing the data source.
                this.factoryDbDataGrid.DataSource = null;
                System.Windows.Forms.Cursor.Current = Cursors.Default;
                loadingDatabase = false;
                return false;
            }

            // Load data in  the grid
            this.factoryDbDataGrid.AutoGenerateColumns = false;
            // In virtual mode the grid needs only a row count; cell text comes from
            // CellValueNeeded.
            this.factoryDbDataGrid.RowCount = componentsTable.Rows.Count;
            // Sorts by brand with the current sortOrder; on the first load that is None, which
            // SortData turns into ascending.
            SortData(this.factoryDbDataGrid.Columns[MyDbColumnHeaders.BrandName.ToString()].Index, sortOrder);

            factoryDbDataGrid.Focus();

            EnableViewButtons();

            System.Windows.Forms.Cursor.Current = Cursors.Default;
            loadingDatabase = false;
            return true;
        }


        private void txtFactorySearch_TextChanged(object sender, EventArgs e)
        {
            if (this.componentsTable == null)
                return;

            // Example: the delay drops from 300 to 275, then 250, then 225, and after that
            // alternates between 250 and 225 on each keystroke.
            if (clock.Interval < 250)
                clock.Interval = 250;
            else
                clock.Interval -= 25;

            clock.Start();
            if (this.searchExpression == null)
                this.searchExpression = new StringBuilder();

            // The filter is rebuilt from the whole box text, not appended to.
            this.searchExpression.Remove(0, this.searchExpression.Length);
            string withprefix = string.Empty;
            string allwithprefix = string.Empty;
            string searchString = "";

            searchString = this.textBoxSearch.Text;
            char[] charsToIgnore = "!@#$%^&*[]_,~\\".ToCharArray();

            for (int i = 0; i < searchString.Length; i++)
            {
                withprefix = searchString[i].ToString();

                // Each listed character is wrapped in brackets so the DataTable LIKE takes it
                // literally, for example a*b becomes a[*]b.
                if (withprefix.IndexOfAny(charsToIgnore) >=0)
                {
                    withprefix = @"[" + withprefix + @"]";
                    
                }

                allwithprefix += withprefix;
            }

            // Quotes are doubled to fit inside the quoted LIKE strings, then the text is split on
            // single spaces into words that must all match.
            string[] inputs = allwithprefix.Replace("'", "''").Trim().Split(' ');
            for (int i = 0; i < inputs.Length; i++)
            {
                if (i != 0)
                    this.searchExpression.Append(" AND ");

                // Each word gives one bracketed group joined by AND: the brand must start with the
                // word, while the type or model need only contain it. For sony tv the filter is (
                // BrandName LIKE 'sony%' OR TypeName LIKE '%sony%' OR ModelName LIKE '%sony%' )
                // AND the same group for tv.
                this.searchExpression.Append("( ");
                this.searchExpression.Append(MyDbColumnHeaders.BrandName.ToString() + " LIKE '" + inputs[i].Trim() + "%' ");
                this.searchExpression.Append(" OR " + MyDbColumnHeaders.TypeName.ToString() + " LIKE '%" + inputs[i].Trim() + "%' ");
                this.searchExpression.Append(" OR " + MyDbColumnHeaders.ModelName.ToString() + " LIKE '%" + inputs[i].Trim() + "%' ) ");
            }
        }

        private void clock_Tick(object sender, EventArgs e)
        {
            clock.Stop();

            // Applies the filter with no sort expression, replacing the sorted rows; clearing and
            // resizing the grid makes it ask CellValueNeeded for every shown cell again.
            rows = this.componentsTable.Select(searchExpression.ToString());
            factoryDbDataGrid.Rows.Clear();

            factoryDbDataGrid.RowCount = rows.Length;
            // An empty box restores the brand ascending order; with text present the rows stay in
            // Select order until a header is clicked.
            if (string.IsNullOrEmpty(textBoxSearch.Text))
            {
                sortOrder = SortOrder.Ascending;
                SortData(this.factoryDbDataGrid.Columns[MyDbColumnHeaders.BrandName.ToString()].Index, sortOrder);
            }


        }

        private void factoryDbDataGrid_SelectionChanged(object sender, EventArgs e)
        {
            EnableViewButtons();
        }

        private void factoryDbDataGrid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // The Updated column is not sortable; SortData has no expression for it.
            if (e.ColumnIndex == this.factoryDbDataGrid.Columns[MyDbColumnHeaders.Updated.ToString()].Index)
                return;

            this.Cursor = Cursors.WaitCursor;
            
            // The direction comes from the sortOrder field, which alternates after each sort, so
            // the passed order matters only when it is None.
            SortData(e.ColumnIndex, sortOrder);
            // After re-sorting, the current cell moves to the first row's brand cell, but only
            // when a current cell exists.
            if (this.factoryDbDataGrid.CurrentCell != null)
            {
                this.factoryDbDataGrid.CurrentCell = this.factoryDbDataGrid[MyDbColumnHeaders.BrandName.ToString(), 0];
            }

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Raised by the virtual-mode grid for each cell it shows and each Value read. e.RowIndex
        /// indexes rows when rows is set, else componentsTable.Rows; columns not handled here, such
        /// as Updated, get no value.
        /// </summary>
        private void factoryDbDataGrid_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (this.componentsTable == null || this.componentsTable.Rows.Count == 0)
                return;

            // BrandName
            if (e.ColumnIndex == this.factoryDbDataGrid.Columns[MyDbColumnHeaders.BrandName.ToString()].Index)
            {
                if (this.rows == null)
                {
                    e.Value = this.componentsTable.Rows[e.RowIndex][this.componentsTable.Columns[MyDbColumnHeaders.BrandName.ToString()]].ToString();
                }
                else if (this.rows.Length > 0 && e.RowIndex <= this.rows.Length)
                {
                    e.Value = this.rows[e.RowIndex][this.componentsTable.Columns[MyDbColumnHeaders.BrandName.ToString()]].ToString();
                }
            }
            // TypeName
            else if (e.ColumnIndex == this.factoryDbDataGrid.Columns[MyDbColumnHeaders.TypeName.ToString()].Index)
            {
                if (this.rows == null)
                {
                    e.Value = this.componentsTable.Rows[e.RowIndex][this.componentsTable.Columns[MyDbColumnHeaders.TypeName.ToString()]].ToString();
                }
                else if (this.rows.Length > 0 && e.RowIndex <= this.rows.Length)
                {
                    e.Value = this.rows[e.RowIndex][this.componentsTable.Columns[MyDbColumnHeaders.TypeName.ToString()]].ToString();
                }
            }
            // ModelName
            else if (e.ColumnIndex == this.factoryDbDataGrid.Columns[MyDbColumnHeaders.ModelName.ToString()].Index)
            {
                if (this.rows == null)
                {
                    // ModelName and ControlType read the table column at the grid's column index,
                    // so the table must hold them at the same positions as the grid's column
                    // order: fourth and fifth.
                    e.Value = this.componentsTable.Rows[e.RowIndex][e.ColumnIndex].ToString();
                }
                else if (this.rows.Length > 0 && e.RowIndex <= this.rows.Length)
                {
                    e.Value = this.rows[e.RowIndex][e.ColumnIndex].ToString();
                }
            }
            // ControlType
            else if (e.ColumnIndex == this.factoryDbDataGrid.Columns[MyDbColumnHeaders.ControlType.ToString()].Index)
            {
                if (this.rows == null)
                {
                    e.Value = this.componentsTable.Rows[e.RowIndex][e.ColumnIndex].ToString();
                }
                else if (this.rows.Length > 0 && e.RowIndex <= this.rows.Length)
                {
                    e.Value = this.rows[e.RowIndex][e.ColumnIndex].ToString();
                }
            }
            //Set of Codes ID
            else if (e.ColumnIndex == this.factoryDbDataGrid.Columns[MyDbColumnHeaders.SetOfCodesID.ToString()].Index)
            {
                if (this.rows == null)
                {
                    // The hidden SetOfCodesID column is served here too; AddComponentToMyDb reads
                    // it through the cell Value.
                    e.Value = this.componentsTable.Rows[e.RowIndex][this.componentsTable.Columns[MyDbColumnHeaders.SetOfCodesID.ToString()]].ToString();
                }
                else if (this.rows.Length > 0 && e.RowIndex <= this.rows.Length)
                {
                    e.Value = this.rows[e.RowIndex][MyDbColumnHeaders.SetOfCodesID.ToString()].ToString();
                }
            }

        }

        private void btnAddFactoryToProject_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            // Copies the selection to My Database and then into the active project; the result is
            // not checked here.
            AddComponentToMyDb( true ); // copy to project
            Cursor.Current = Cursors.Default;
        }

        private void btnAddFactoryToMyDb_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            AddComponentToMyDb( false ); // don't copy to project
            Cursor.Current = Cursors.Default;
        }

        private void btnFactoryDBSearchTips_Click(object sender, EventArgs e)
        {
            this.databasePane.ShowDatabaseSearchTips();
        }

        private void InitControls()
        {
            // Controls are looked up by name and cast, so a control of another type throws
            // InvalidCastException here.
            this.factoryDbDataGrid = (DataGridView)this.Controls["dgvFactoryGrid"];
            // In virtual mode the grid stores no cell values and raises CellValueNeeded instead.
            this.factoryDbDataGrid.VirtualMode = true;

            this.factoryDbDataGrid.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(this.factoryDbDataGrid_ColumnHeaderMouseClick);
            this.factoryDbDataGrid.SelectionChanged += new EventHandler(this.factoryDbDataGrid_SelectionChanged);
            this.factoryDbDataGrid.CellValueNeeded += new DataGridViewCellValueEventHandler(this.factoryDbDataGrid_CellValueNeeded);

            this.factoryDbDataGrid.SortCompare += factoryDbDataGrid_SortCompare;
            this.factoryDbDataGrid.KeyDown += factoryDbDataGrid_KeyDown;

            this.textBoxSearch = (TextBox)((TextPane)this.Controls["textPaneFactoryDBSearch"]).Controls["txtFactorySearch"];
            this.textBoxSearch.TextChanged += new EventHandler(this.txtFactorySearch_TextChanged);

            this.btnFactoryFunctions = (Button)this.Controls["btnFactoryFunctions"];

            this.btnAddFactoryToMyDb = (Button)this.Controls["btnAddFactoryToMyDb"];
            this.btnAddFactoryToMyDb.Click += new EventHandler(this.btnAddFactoryToMyDb_Click);

            this.btnAddFactoryToProject = (Button)this.Controls["btnAddFactoryToProject"];
            this.btnAddFactoryToProject.Click += new EventHandler(this.btnAddFactoryToProject_Click);

            this.btnFactoryDBSearchTips = (Button)((TextPane)this.Controls["textPaneFactoryDBSearch"]).Controls["btnFactoryDBSearchTips"];
            this.btnFactoryDBSearchTips.Click += new EventHandler(this.btnFactoryDBSearchTips_Click);

            this.chkBxPopularComponents = (CheckBox)this.Controls["chkBxPopularComponents"];
            this.chkBxPopularComponents.CheckedChanged += new EventHandler(chkBxPopularComponents_CheckedChanged);

            // set the grid properties.
            SetFactoryDbGridProperties();

            EnableViewButtons();
        }

        private void chkBxPopularComponents_CheckedChanged(object sender, EventArgs e)
        {
            // Ignored while LoadData sets the checkbox from the saved setting.
            if (loadingDatabase)
                return;

            //Dispose previous datatable.
            if (this.componentsTable != null)
            {
                this.componentsTable.Dispose();
                this.componentsTable = null;
            }

            if (this.databaseAccess.ConnectedToDb == false)
            {
                this.factoryDbDataGrid.DataSource = null;
                return;
            }

            this.factoryDbDataGrid.DataSource = null;
            this.factoryDbDataGrid.Rows.Clear();

            // Rows from the old table are dropped so CellValueNeeded does not serve them while the
            // new table loads.
            rows = null;
            
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

            if (!this.databaseAccess.GetAllComponents(DatabaseAccess.DatabaseType.FactoryDatabase, out componentsTable, ((CheckBox)sender).Checked))
            {
                // On a failed fetch the grid stays empty and the setting is not saved.
                System.Windows.Forms.Cursor.Current = Cursors.Default;
                return;
            }

            AppConfiguration.SetValue("Show Popular Components", ((CheckBox)sender).Checked);
            //Load data in  the grid.

            this.factoryDbDataGrid.AutoGenerateColumns = false;
            this.factoryDbDataGrid.RowCount = componentsTable.Rows.Count;
            int index = -1;
            SortOrder order = SortOrder.None;
            // Keeps the user's sort by reading the on-screen direction from the glyph, since the
            // sortOrder field already holds the opposite. Example: brand shown ascending leaves
            // sortOrder at Descending; here order becomes Ascending, SortData re-sorts ascending
            // and flips the field back to Descending.
            if (sortedColumn != null)
            {
                index = sortedColumn.Index;
                order = sortedColumn.HeaderCell.SortGlyphDirection;
            }
            else
            {
                // With no sort yet, falls back to brand ascending.
                index = this.factoryDbDataGrid.Columns[MyDbColumnHeaders.BrandName.ToString()].Index;
                order = SortOrder.Ascending;
            }
            sortOrder = order;
            SortData(index, order);

            factoryDbDataGrid.Focus();
            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }

        private void factoryDbDataGrid_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            System.Windows.Forms.MessageBox.Show("Sort");
        }

        private void factoryDbDataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+A is marked handled so the grid's own key processing does not act on it.
            if (e.KeyCode == Keys.A && e.Control)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Clears the old glyph, shows the direction just used on the new column and flips
        /// sortOrder for the next sort: with Ascending the glyph shows ascending and the field
        /// becomes Descending, and the reverse.
        /// </summary>
        private void SetSortGlyphOnColumnHeader(int columnIndex)
        {
            DataGridViewColumn newColumn = factoryDbDataGrid.Columns[columnIndex];
            ListSortDirection nextSortOrder = ListSortDirection.Descending;

            if (this.sortOrder == SortOrder.Ascending)
            {
                nextSortOrder = ListSortDirection.Ascending;
                this.sortOrder = SortOrder.Descending;
            }
            else
            {
                nextSortOrder = ListSortDirection.Descending;
                this.sortOrder = SortOrder.Ascending;
            }

            if (sortedColumn != null)
                sortedColumn.HeaderCell.SortGlyphDirection = SortOrder.None;
            newColumn.HeaderCell.SortGlyphDirection = (nextSortOrder == ListSortDirection.Ascending) ? SortOrder.Ascending : SortOrder.Descending;
            this.sortedColumn = newColumn;
        }

        /// <summary>
        /// Sorting the data in Ascending or Descending order on the basis of the column index.
        /// </summary>
        /// <param name="columnIndex">column Index.</param>
        /// <param name="order">Order SortOrder</param>
        private void SortData(int columnIndex, SortOrder order)
        {
            if (componentsTable == null)
            {
                return;
            }

            // Sorting uses the sortOrder field, not the order argument; None only resets the field
            // to Ascending, as happens on the first load.
            if (order == SortOrder.None)
            {
                // If None is passed , make it Asending.
                this.sortOrder = SortOrder.Ascending;
            }
            string sortExpression = "";
            // Each sortable column sorts by itself first, with the other three as tie-breakers,
            // all in the same direction.
            if (this.factoryDbDataGrid.Columns[MyDbColumnHeaders.BrandName.ToString()].Index == columnIndex)
            {
                sortExpression = (sortOrder == SortOrder.Ascending) ? "BrandName ASC, TypeName ASC, ModelName ASC, ControlType ASC" : "BrandName DESC, TypeName DESC, ModelName DESC, ControlType DESC";
                // Any search filter stays applied while sorting.
                if (searchExpression != null && !string.IsNullOrEmpty(searchExpression.ToString()))
                {
                    rows = this.componentsTable.Select(searchExpression.ToString(), sortExpression);
                }
                else
                {
                    // Select needs a filter to take a sort expression; 1=1 matches every row.
                    rows = this.componentsTable.Select("1=1", sortExpression);
                }
            }
            else if (this.factoryDbDataGrid.Columns[MyDbColumnHeaders.TypeName.ToString()].Index == columnIndex)
            {
                sortExpression = (sortOrder == SortOrder.Ascending) ? "TypeName ASC, BrandName ASC, ModelName ASC, ControlType ASC" : "TypeName DESC, BrandName DESC, ModelName DESC, ControlType DESC";
                if (searchExpression != null && !string.IsNullOrEmpty(searchExpression.ToString()))
                {
                    rows = this.componentsTable.Select(searchExpression.ToString(), sortExpression);
                }
                else
                {
                    rows = this.componentsTable.Select("1=1", sortExpression);
                }
            }
            else if (this.factoryDbDataGrid.Columns[MyDbColumnHeaders.ModelName.ToString()].Index == columnIndex)
            {
                sortExpression = (sortOrder == SortOrder.Ascending) ? "ModelName ASC, TypeName ASC, BrandName ASC, ControlType ASC" : "ModelName DESC, TypeName DESC, BrandName DESC, ControlType DESC";
                if (searchExpression != null && !string.IsNullOrEmpty(searchExpression.ToString()))
                {
                    rows = this.componentsTable.Select(searchExpression.ToString(), sortExpression);
                }
                else
                {
                    rows = this.componentsTable.Select("1=1", sortExpression);
                }
            }
            else if (this.factoryDbDataGrid.Columns[MyDbColumnHeaders.ControlType.ToString()].Index == columnIndex)
            {
                sortExpression = (sortOrder == SortOrder.Ascending) ? "ControlType ASC, ModelName ASC, TypeName ASC, BrandName ASC " : "ControlType DESC, ModelName DESC, TypeName DESC, BrandName DESC";
                if (searchExpression != null && !string.IsNullOrEmpty(searchExpression.ToString()))
                {
                    rows = this.componentsTable.Select(searchExpression.ToString(), sortExpression);
                }
                else
                {
                    rows = this.componentsTable.Select("1=1", sortExpression);
                }
            }

            // Clearing and resetting RowCount makes the virtual grid fetch every shown cell again
            // from the new rows. For a column with no case above, rows keeps its previous content.
            factoryDbDataGrid.Rows.Clear();
            factoryDbDataGrid.RowCount = rows.Length;

            // The glyph, and with it the direction flip, is skipped for Updated.
            if (this.factoryDbDataGrid.Columns[MyDbColumnHeaders.Updated.ToString()].Index != columnIndex)
                SetSortGlyphOnColumnHeader(columnIndex);
        }

        private void SetFactoryDbGridProperties()
        {
            this.factoryDbDataGrid.AutoResizeRows();
            // Column order matters, since CellValueNeeded reads ModelName and ControlType by grid
            // column index; hidden columns pass weight 0.
            CreateAndAddColumn(MyDbColumnHeaders.SetOfCodesID, 0, false);
            CreateAndAddColumn(MyDbColumnHeaders.BrandName, 300, true);
            CreateAndAddColumn(MyDbColumnHeaders.TypeName, 300, true);
            CreateAndAddColumn(MyDbColumnHeaders.ModelName, 500, true);
            CreateAndAddColumn(MyDbColumnHeaders.ControlType, 230, true);
            CreateAndAddColumn(MyDbColumnHeaders.Updated, 200, true);

            CreateAndAddColumn(MyDbColumnHeaders.BrandID, 0, false);
            CreateAndAddColumn(MyDbColumnHeaders.TypeID, 0, false);
            CreateAndAddColumn(MyDbColumnHeaders.IsDelete, 0, false);
        }

        private DataGridViewTextBoxColumn CreateAndAddColumn(MyDbColumnHeaders columnHeader, float weight, bool visible)
        {
            DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();

            // Programmatic mode stops the grid from sorting on header clicks but still lets the
            // code set the sort glyph.
            column.SortMode = DataGridViewColumnSortMode.Programmatic;
            column.HeaderText = StringEnum.GetStringValue(columnHeader);   // Column Header Text
            // Name is the enum member name, which every lookup by MyDbColumnHeaders name in this
            // class relies on; the header text is the enum's string value.
            column.Name = columnHeader.ToString();               // Column Name

            // FillWeight must be positive, so the 0 given for hidden columns is never assigned.
            if (visible == true)
                column.FillWeight = weight;                     // Column Weight and width

            column.Visible = visible;                           // Visibility of the column

            factoryDbDataGrid.Columns.Add(column);              // Add column into the datagrid

            return column;
        }

        private void EnableViewButtons()
        {

            // Adding to My Database needs at least one selected row; adding to the project also
            // needs an active project.
            if (factoryDbDataGrid.SelectedRows.Count > 0)
            {
                if (!this.btnAddFactoryToMyDb.Enabled)
                {
                    this.btnAddFactoryToMyDb.Enabled = true;
                }
                if (this.databasePane.ActiveProject == null)
                {
                    if (this.btnAddFactoryToProject.Enabled)
                        this.btnAddFactoryToProject.Enabled = false;
                }
                else
                {
                    this.btnAddFactoryToProject.Enabled = true;
                }
            }
            else
            {
                if (this.btnAddFactoryToMyDb.Enabled)
                {
                    this.btnAddFactoryToMyDb.Enabled = false;
                }
                if (this.btnAddFactoryToProject.Enabled)
                {
                    this.btnAddFactoryToProject.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Copies each selected row to My Database by its hidden SetOfCodesID, records the copy in
        /// the recent list and, when asked and a project is open, adds it to the project. Stops at
        /// the first failed copy and returns false, leaving rows already copied in place; no
        /// selection or no connection returns without copying.
        /// </summary>
        private bool AddComponentToMyDb(bool addToProject)
        {
            // check database connectivity.
            if (this.databaseAccess.ConnectedToDb == false)
            {
                return false;
            }

            // copy selected components from factory to MyDB.
            if (factoryDbDataGrid.SelectedRows.Count > 0)
            {
                foreach (DataGridViewRow gridRow in factoryDbDataGrid.SelectedRows)
                {
                    // In virtual mode this Value comes from CellValueNeeded, which serves
                    // SetOfCodesID from the current rows.
                    string setOfCodesId = gridRow.Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value.ToString();

                    string idInMyDb = "";
                    if (this.databaseAccess.AddComponentFromFactoryDatabaseToMyDatabase(setOfCodesId, out idInMyDb) == false)
                    {
                        return false;
                    }
                    // The recent list and the project get the My Database id, not the factory
                    // SetOfCodesID.
                    this.databaseAccess.AddComponentToRecentList(idInMyDb);
                    if (addToProject && this.databasePane.ActiveProject != null)
                    {
                        this.databaseAccess.AddComponentFromMyDatabaseToProject(this.databasePane.ActiveProject, idInMyDb);
                    }
                }
            }

            return true;
        }
    }
    
}
