using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor.Framework
{
    /// <summary>
    /// The progress window shown while an IR code is learned or tested in My database: a caption,
    /// a status message and a Cancel button that the caller shows and wires when the operation can
    /// be cancelled.
    /// </summary>
    public class DbFunctionsTestDialog : Form
    {
        private System.Windows.Forms.Label statusMessageLabel;
        private Button cancelButton;

        public DbFunctionsTestDialog(string caption)
        {
            InitializeComponent();
            this.Text = caption;
        }

        public System.Windows.Forms.Label StatusMessageLabel
        {
            get { return statusMessageLabel; }
        }

        public new Button CancelButton
        {
            get { return cancelButton; }
        }

        private void InitializeComponent()
        {
            this.statusMessageLabel = new System.Windows.Forms.Label();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // statusMessageLabel
            // 
            this.statusMessageLabel.Location = new Point(12, 12);
            this.statusMessageLabel.Name = "statusMessageLabel";
            this.statusMessageLabel.Size = new Size(336, 48);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new Point(273, 68);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.Text = "Cancel";
            // 
            // DbFunctionsTestDialog
            // 
            this.ClientSize = new Size(360, 103);
            this.ControlBox = false;
            this.Controls.Add(this.statusMessageLabel);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DbFunctionsTestDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
