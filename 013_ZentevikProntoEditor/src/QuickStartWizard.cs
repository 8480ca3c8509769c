/*
 * The constructor fills the model list. Selecting a model loads its template file names, and
 * selecting a template proposes its file name as the project name. OK is enabled only with a
 * template selected and a non-blank name. On OK the template is loaded, detached from its file and
 * renamed. If loading fails, an error is shown and the dialog stays open, because okButton sets
 * DialogResult only on success.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Starts a project from a quick start template: the user picks a model, one of its templates
    /// (QSW Template Projects Path\&lt;model&gt;\*.xcf) and a name. On OK, Project holds the
    /// loaded template as a new, unsaved project.
    /// </summary>
    public class QuickStartWizard : Form
    {
        private System.Windows.Forms.Label modelLabel;
        private ComboBox modelComboBox;
        private System.Windows.Forms.Label templateLabel;
        private ListBox templateListBox;
        private System.Windows.Forms.Label nameLabel;
        private TextBox nameTextBox;
        private Button okButton;
        private Button cancelButton;
        private Project project;

        public QuickStartWizard()
        {
            InitializeComponent();
            // InitializeComponent has already wired SelectedIndexChanged, so setting index 0 below
            // also fills the template list.
            foreach (ProntoType prontoType in UserPreferences.Instance.GetSupportedProntoTypes())
                modelComboBox.Items.Add(prontoType);
            if (modelComboBox.Items.Count > 0)
                modelComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// The project made from the chosen template, or null before OK.
        /// </summary>
        public Project Project
        {
            get { return project; }
        }

        private void modelComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            templateListBox.Items.Clear();
            List<string> filenames;
            SystemProjectManager.Instance.GetQSWTemplateFilenames((ProntoType)modelComboBox.SelectedItem, out filenames);
            foreach (string filename in filenames)
                templateListBox.Items.Add(new TemplateItem(filename));
            if (templateListBox.Items.Count > 0)
                templateListBox.SelectedIndex = 0;
            UpdateOkButton();
        }

        private void templateListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Replaces whatever name was typed each time the template selection changes.
            if (templateListBox.SelectedItem != null)
                nameTextBox.Text = templateListBox.SelectedItem.ToString();
            UpdateOkButton();
        }

        private void UpdateOkButton()
        {
            // A whitespace-only name counts as empty.
            okButton.Enabled = templateListBox.SelectedItem != null && nameTextBox.Text.Trim().Length > 0;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Needed because a double-click on the template list calls this handler directly,
            // without going through the button's enabled state.
            if (!okButton.Enabled)
                return;
            // Enabled implies a selected item, and every item in the list is a TemplateItem.
            TemplateItem template = (TemplateItem)templateListBox.SelectedItem;
            Cursor = Cursors.WaitCursor;
            project = SystemProjectManager.Instance.GetQSWProject((ProntoType)modelComboBox.SelectedItem, template.Path);
            Cursor = Cursors.Default;
            if (project == null)
            {
                MessageBox.Show(this, Program.RM.GetString("UnSupportedXCFLoadMessage"), Application.ProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The template file itself must never be overwritten: the project starts without a
            // path and is saved under a new name.
            project.FilePath = null;
            project.Name = nameTextBox.Text.Trim();
            // The trimmed name is also written into the system activity's control panel settings,
            // so both names match.
            project.GetSystemActivity().ControlPanelSettings.ProjectName = project.Name;
            project.IsSaveAs = true;
            // Setting DialogResult closes the modal form with OK.
            DialogResult = DialogResult.OK;
        }

        private class TemplateItem
        {
            public readonly string Path;

            public TemplateItem(string path)
            {
                Path = path;
            }

            public override string ToString()
            {
                // Shows the bare file name. For example, "Templates\Basic.xcf" is listed as
                // "Basic".
                return System.IO.Path.GetFileNameWithoutExtension(Path);
            }
        }

        private void InitializeComponent()
        {
            modelLabel = new System.Windows.Forms.Label();
            modelComboBox = new ComboBox();
            templateLabel = new System.Windows.Forms.Label();
            templateListBox = new ListBox();
            nameLabel = new System.Windows.Forms.Label();
            nameTextBox = new TextBox();
            okButton = new Button();
            cancelButton = new Button();
            SuspendLayout();

            modelLabel.Text = "Control panel:";
            modelLabel.Location = new Point(12, 15);
            modelLabel.Size = new Size(90, 20);
            modelComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            modelComboBox.Location = new Point(105, 12);
            modelComboBox.Size = new Size(200, 21);
            modelComboBox.SelectedIndexChanged += new EventHandler(modelComboBox_SelectedIndexChanged);

            templateLabel.Text = "Template:";
            templateLabel.Location = new Point(12, 45);
            templateLabel.Size = new Size(90, 20);
            templateListBox.Location = new Point(105, 42);
            templateListBox.Size = new Size(260, 120);
            templateListBox.SelectedIndexChanged += new EventHandler(templateListBox_SelectedIndexChanged);
            templateListBox.DoubleClick += new EventHandler(okButton_Click);

            nameLabel.Text = "Project name:";
            nameLabel.Location = new Point(12, 175);
            nameLabel.Size = new Size(90, 20);
            nameTextBox.Location = new Point(105, 172);
            nameTextBox.Size = new Size(260, 20);
            nameTextBox.TextChanged += delegate { UpdateOkButton(); };

            okButton.Text = "OK";
            okButton.Enabled = false;
            okButton.Location = new Point(209, 205);
            okButton.Size = new Size(75, 23);
            okButton.Click += new EventHandler(okButton_Click);
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(290, 205);
            cancelButton.Size = new Size(75, 23);

            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(377, 240);
            Controls.AddRange(new Control[] { modelLabel, modelComboBox, templateLabel, templateListBox,
                nameLabel, nameTextBox, okButton, cancelButton });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Quick Start Wizard";
            ResumeLayout(false);
        }
    }
}
