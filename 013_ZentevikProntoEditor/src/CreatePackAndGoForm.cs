/*
 * A modal dialog collects a Pack & Go target path, an installer name and comments. The constructor
 * fills the path from the folder stored under a configuration key plus the project name and a
 * resource-supplied extension, and Browse lets the user pick another path. OK closes the dialog
 * only when the path's folder exists and no file is there yet; otherwise it shows an error and
 * stays open. Callers read FilePath, Installer and Comments after an OK result.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Asks where to write the Pack &amp; Go file, the installer's name and the comments shown to
    /// whoever runs it. OK is accepted only for a path that can be written.
    /// </summary>
    public class CreatePackAndGoForm : Form
    {
        private System.Windows.Forms.Label fileLabel;
        private TextBox fileTextBox;
        private Button browseButton;
        private System.Windows.Forms.Label installerLabel;
        private TextBox installerTextBox;
        private System.Windows.Forms.Label commentsLabel;
        private TextBox commentsTextBox;
        private Button okButton;
        private Button cancelButton;

        public CreatePackAndGoForm(string projectName)
        {
            InitializeComponent();
            string folder;
            AppConfiguration.GetValue("Last PackAndGo Save Path", out folder);
            string extension = Program.RM.GetString("PackAndGoFileExtension") ?? "exe";
            // TrimStart keeps a single dot whether the resource holds "exe" or ".exe". A missing
            // folder leaves just the file name, e.g. "Demo.exe", which is a relative path.
            fileTextBox.Text = Path.Combine(folder ?? String.Empty, projectName + "." + extension.TrimStart('.'));
        }

        public string FilePath
        {
            // Trimmed here, so the OK checks and the caller see the same value without surrounding
            // spaces.
            get { return fileTextBox.Text.Trim(); }
        }

        public string Installer
        {
            get { return installerTextBox.Text; }
        }

        public string Comments
        {
            get { return commentsTextBox.Text; }
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = Program.RM.GetString("PackAndGoFileFilter");
                // No overwrite prompt here because okButton_Click refuses any existing file.
                dialog.OverwritePrompt = false;
                if (FilePath.Length > 0)
                {
                    dialog.InitialDirectory = Path.GetDirectoryName(FilePath);
                    dialog.FileName = Path.GetFileName(FilePath);
                }
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    fileTextBox.Text = dialog.FileName;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // GetFullPath resolves a relative path against the current directory before its folder
            // is checked.
            if (FilePath.Length == 0 || !Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(FilePath))))
            {
                MessageBox.Show(this, Program.RM.GetString("PackAndGoCreationErrorMessage"), Application.ProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // An existing file is refused either way; a read-only one just gets its own message.
            if (File.Exists(FilePath))
            {
                if ((File.GetAttributes(FilePath) & FileAttributes.ReadOnly) != 0)
                {
                    MessageBox.Show(this, Program.RM.GetString("PackAndGoCreateErrorFileReadOnly"), Application.ProductName,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                MessageBox.Show(this, Program.RM.GetString("PackAndGoExeExistsError"), Application.ProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Setting DialogResult closes the modal dialog; Cancel closes through its own
            // DialogResult without any checks.
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            fileLabel = new System.Windows.Forms.Label();
            fileTextBox = new TextBox();
            browseButton = new Button();
            installerLabel = new System.Windows.Forms.Label();
            installerTextBox = new TextBox();
            commentsLabel = new System.Windows.Forms.Label();
            commentsTextBox = new TextBox();
            okButton = new Button();
            cancelButton = new Button();
            SuspendLayout();

            fileLabel.Text = "File:";
            fileLabel.Location = new Point(12, 15);
            fileLabel.Size = new Size(80, 20);
            fileTextBox.Location = new Point(95, 12);
            fileTextBox.Size = new Size(290, 20);
            browseButton.Text = "...";
            browseButton.Location = new Point(391, 11);
            browseButton.Size = new Size(30, 22);
            browseButton.Click += new EventHandler(browseButton_Click);

            installerLabel.Text = "Installer:";
            installerLabel.Location = new Point(12, 45);
            installerLabel.Size = new Size(80, 20);
            installerTextBox.Location = new Point(95, 42);
            installerTextBox.Size = new Size(326, 20);

            commentsLabel.Text = Program.RM.GetString("LCommentsText") ?? "Comments:";
            commentsLabel.Location = new Point(12, 75);
            commentsLabel.Size = new Size(80, 20);
            commentsTextBox.Location = new Point(95, 72);
            commentsTextBox.Size = new Size(326, 100);
            commentsTextBox.Multiline = true;
            commentsTextBox.ScrollBars = ScrollBars.Vertical;

            okButton.Text = "OK";
            okButton.Location = new Point(265, 185);
            okButton.Size = new Size(75, 23);
            okButton.Click += new EventHandler(okButton_Click);
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(346, 185);
            cancelButton.Size = new Size(75, 23);

            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(433, 220);
            Controls.AddRange(new Control[] { fileLabel, fileTextBox, browseButton, installerLabel, installerTextBox,
                commentsLabel, commentsTextBox, okButton, cancelButton });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Pack & Go";
            ResumeLayout(false);
        }
    }
}
