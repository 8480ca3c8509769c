/*
 * Shows fixed ProntoScript editing help in a read-only, resizable text box, with a Close button
 * that hides the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor.Dialogs
{
    /// <summary>
    /// The ProntoScript editing help window opened from the actions page. It is created once and
    /// only hidden when closed, so it can be shown again.
    /// </summary>
    public class ProntoScriptEditingHelpDialog : Form
    {
        private TextBox helpText;
        private Button closeButton;

        public ProntoScriptEditingHelpDialog()
        {
            InitializeComponent();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only user closes are turned into a hide; other reasons, such as application
            // shutdown, let the form close.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }

        private void InitializeComponent()
        {
            this.helpText = new TextBox();
            this.closeButton = new Button();
            this.SuspendLayout();
            // 
            // helpText
            // 
            this.helpText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.helpText.Location = new Point(12, 12);
            this.helpText.Multiline = true;
            this.helpText.Name = "helpText";
            this.helpText.ReadOnly = true;
            this.helpText.ScrollBars = ScrollBars.Vertical;
            this.helpText.Size = new Size(416, 200);
            this.helpText.Text =
                "Editing the ProntoScript of a page, activity or button\r\n\r\n" +
                "Type the script in the ProntoScript box. The script is stored when the box loses the focus.\r\n" +
                "Ctrl+Z undoes and Ctrl+Y redoes the last change.\r\n\r\n" +
                "Save to file writes the script to <script name>.js in the ProntoScripts folder, where it can be " +
                "edited with any text editor.\r\n" +
                "Reload from file reads that file back into the script box.\r\n\r\n" +
                "Libraries included by the activity (Includes tab) are available to its scripts.";
            // 
            // closeButton
            // 
            this.closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.closeButton.Location = new Point(353, 222);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(75, 23);
            this.closeButton.Text = "Close";
            this.closeButton.Click += delegate { this.Hide(); };
            // 
            // ProntoScriptEditingHelpDialog
            // 
            this.CancelButton = this.closeButton;
            this.ClientSize = new Size(440, 257);
            this.Controls.Add(this.helpText);
            this.Controls.Add(this.closeButton);
            this.MinimizeBox = false;
            this.Name = "ProntoScriptEditingHelpDialog";
            this.ShowInTaskbar = false;
            this.Text = "ProntoScript Editing Help";
            this.ResumeLayout(false);
        }
    }
}
