/*
 * Controls are built and wired in the constructor. OnShown resets the stored selection and fills
 * the list from DatabaseAccess for the checked database, and switching databases refills it.
 * Selecting a single row stores its set-of-codes id and control type and enables OK. OK or a
 * double-click on a row closes the dialog with OK, after which the caller reads
 * SelectedSetOfCodeId, SelectedControlType and SelectedDatabase.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Equipment and codes > Replace device: lists the components of My database or the factory
    /// database and returns the chosen one's set of codes id, control type and database.
    /// </summary>
    public class ReplaceDeviceDialog : Form
    {
        private System.Windows.Forms.Label replacedLabel = new System.Windows.Forms.Label();
        private RadioButton myDatabaseRadioButton = new RadioButton();
        private RadioButton factoryDatabaseRadioButton = new RadioButton();
        private ListView componentsList = new ListView();
        private Button okButton = new Button();
        private Button cancelButton = new Button();

        /// <summary>
        /// Set by the caller before showing; it is only read in OnShown.
        /// </summary>
        private string replacedDevice = "";
        private string selectedSetOfCodeId;
        private string selectedControlType;
        /// <summary>
        /// Matches the My database radio button, which starts out checked.
        /// </summary>
        private DatabaseAccess.DatabaseType selectedDatabase = DatabaseAccess.DatabaseType.MyDatabase;

        public ReplaceDeviceDialog()
        {
            Text = Program.RM.GetString("CommandDeviceReplaceDescription");
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(520, 380);

            replacedLabel.Location = new Point(12, 12);
            replacedLabel.Size = new Size(496, 20);
            myDatabaseRadioButton.Text = Program.RM.GetString("DatabaseVersionControlDefaultText");
            myDatabaseRadioButton.Location = new Point(12, 38);
            myDatabaseRadioButton.AutoSize = true;
            myDatabaseRadioButton.Checked = true;
            factoryDatabaseRadioButton.Text = Program.RM.GetString("FactoryDBText");
            factoryDatabaseRadioButton.Location = new Point(200, 38);
            factoryDatabaseRadioButton.AutoSize = true;

            componentsList.Location = new Point(12, 66);
            componentsList.Size = new Size(496, 266);
            componentsList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            componentsList.View = View.Details;
            componentsList.FullRowSelect = true;
            componentsList.MultiSelect = false;
            componentsList.HideSelection = false;
            // Headers use the StringEnum text of each column, while FillComponents reads row
            // values by the enum member's name.
            foreach (MyDbColumnHeaders column in new MyDbColumnHeaders[] { MyDbColumnHeaders.BrandName, MyDbColumnHeaders.TypeName, MyDbColumnHeaders.ModelName, MyDbColumnHeaders.ControlType })
                componentsList.Columns.Add(StringEnum.GetStringValue(column), 120);

            okButton.Text = "OK";
            // Because of this DialogResult, clicking OK closes the form without a handler.
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(352, 344);
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // Stays disabled until exactly one row is selected.
            okButton.Enabled = false;
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(434, 344);
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            AcceptButton = okButton;
            CancelButton = cancelButton;

            Controls.AddRange(new Control[] { replacedLabel, myDatabaseRadioButton, factoryDatabaseRadioButton, componentsList, okButton, cancelButton });

            // The two radio buttons exclude each other, so switching either one changes this
            // button's Checked state, and one handler covers both directions.
            myDatabaseRadioButton.CheckedChanged += new EventHandler(Database_CheckedChanged);
            componentsList.SelectedIndexChanged += new EventHandler(ComponentsList_SelectedIndexChanged);
            componentsList.DoubleClick += new EventHandler(ComponentsList_DoubleClick);
        }

        /// <summary>Name of the device being replaced, shown at the top.</summary>
        public string ReplacedDevice
        {
            get { return replacedDevice; }
            set { replacedDevice = value; }
        }

        public string SelectedSetOfCodeId
        {
            get { return selectedSetOfCodeId; }
        }

        public string SelectedControlType
        {
            get { return selectedControlType; }
        }

        public DatabaseAccess.DatabaseType SelectedDatabase
        {
            get { return selectedDatabase; }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The label is rebuilt on every show, so a ReplacedDevice set between shows is picked
            // up.
            replacedLabel.Text = CommandText + ": " + replacedDevice;
            // Cleared so that a reopened dialog does not return the previous run's choice before a
            // new row is selected.
            selectedSetOfCodeId = null;
            selectedControlType = null;
            FillComponents();
        }

        private string CommandText
        {
            get { return Program.RM.GetString("CommandDeviceReplaceDescription"); }
        }

        private void Database_CheckedChanged(object sender, EventArgs e)
        {
            FillComponents();
        }

        /// <summary>Lists the components of the chosen database; the row tag keeps its id and control type.</summary>
        private void FillComponents()
        {
            // The returned database always matches the radio button checked when the list was last
            // filled.
            selectedDatabase = myDatabaseRadioButton.Checked ? DatabaseAccess.DatabaseType.MyDatabase : DatabaseAccess.DatabaseType.FactoryDatabase;
            componentsList.BeginUpdate();
            componentsList.Items.Clear();
            DataTable components;
            // If the query fails or returns no table, the list stays empty and OK stays disabled.
            if (DatabaseAccess.Instance.GetAllComponents(selectedDatabase, out components) && components != null)
            {
                foreach (DataRow row in components.Rows)
                {
                    ListViewItem listItem = new ListViewItem(new string[] {
                        row[MyDbColumnHeaders.BrandName.ToString()].ToString(),
                        row[MyDbColumnHeaders.TypeName.ToString()].ToString(),
                        row[MyDbColumnHeaders.ModelName.ToString()].ToString(),
                        row[MyDbColumnHeaders.ControlType.ToString()].ToString() });
                    // The whole row is kept because SetOfCodesID is not a visible column.
                    listItem.Tag = row;
                    componentsList.Items.Add(listItem);
                }
            }
            componentsList.EndUpdate();
            okButton.Enabled = false;
        }

        private void ComponentsList_SelectedIndexChanged(object sender, EventArgs e)
        {
            okButton.Enabled = componentsList.SelectedItems.Count == 1;
            if (!okButton.Enabled)
                return;
            DataRow row = componentsList.SelectedItems[0].Tag as DataRow;
            // Values are read by column name, and a DBNull value becomes an empty string through
            // ToString.
            selectedSetOfCodeId = row[MyDbColumnHeaders.SetOfCodesID.ToString()].ToString();
            selectedControlType = row[MyDbColumnHeaders.ControlType.ToString()].ToString();
        }

        private void ComponentsList_DoubleClick(object sender, EventArgs e)
        {
            if (okButton.Enabled)
            {
                // A double-click does nothing unless a single row is selected, and it then acts
                // like OK.
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
