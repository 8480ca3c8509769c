using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Shows a MessageLog.txt report: the conversion log of an older project file, or the items
    /// the binary translation discarded on download, Pack &amp; Go or simulate.
    /// </summary>
    public class ImportXcfMessageLogForm : Form
    {
        private System.Windows.Forms.Label messageLabel;
        private TextBox logTextBox;
        private Button okButton;
        private string log;

        /// <summary>
        /// Report of the conversion of the imported project file; the parser wrote its log to
        /// MessageLog.txt in the temporary folder.
        /// </summary>
        public ImportXcfMessageLogForm(string importedFilePath)
            : this(Path.Combine(Project.TempFolderPath, "MessageLog.txt"),
                   "Project Conversion Report",
                   "The project " + Path.GetFileName(importedFilePath) + " was made with an older version and has been converted. Please check the following items:")
        {
        }

        public ImportXcfMessageLogForm(string logFilePath, string title, string message)
        {
            try
            {
                log = File.ReadAllText(logFilePath);
            }
            catch (IOException)
            {
                log = String.Empty;
            }
            InitializeComponent();
            Text = title;
            messageLabel.Text = message;
            logTextBox.Text = log;
        }

        /// <summary>
        /// True when the log holds nothing but white space, so there is nothing to show.
        /// </summary>
        public bool IsEmptyLog
        {
            get { return log.Trim().Length == 0; }
        }

        private void InitializeComponent()
        {
            messageLabel = new System.Windows.Forms.Label();
            logTextBox = new TextBox();
            okButton = new Button();
            SuspendLayout();

            messageLabel.Location = new Point(12, 9);
            messageLabel.Size = new Size(460, 52);
            messageLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            logTextBox.Location = new Point(12, 64);
            logTextBox.Size = new Size(460, 248);
            logTextBox.Multiline = true;
            logTextBox.ReadOnly = true;
            logTextBox.ScrollBars = ScrollBars.Both;
            logTextBox.WordWrap = false;
            logTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(397, 322);
            okButton.Size = new Size(75, 23);
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            AcceptButton = okButton;
            CancelButton = okButton;
            ClientSize = new Size(484, 357);
            Controls.Add(messageLabel);
            Controls.Add(logTextBox);
            Controls.Add(okButton);
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }
    }
}
