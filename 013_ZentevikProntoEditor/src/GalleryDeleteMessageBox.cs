/*
 * A fixed-size confirmation dialog with a warning icon, a message and Yes and No buttons that
 * close it with their DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Asks the user to confirm the deletion of a gallery item: Yes returns DialogResult.Yes, No
    /// (the default, also Escape) returns DialogResult.No. Message replaces the question shown.
    /// </summary>
    public class GalleryDeleteMessageBox : Form
    {
        private PictureBox iconBox;
        private System.Windows.Forms.Label messageLabel;
        private Button yesButton;
        private Button noButton;

        public GalleryDeleteMessageBox()
        {
            InitializeComponent();
        }

        public string Message
        {
            get { return messageLabel.Text; }
            // The label keeps its fixed 300 by 44 size, so a longer message is cut off.
            set { messageLabel.Text = value; }
        }

        /// <summary>
        /// No is both the accept and the cancel button, so Enter and Escape both answer No.
        /// </summary>
        private void InitializeComponent()
        {
            this.iconBox = new PictureBox();
            this.messageLabel = new System.Windows.Forms.Label();
            this.yesButton = new Button();
            this.noButton = new Button();
            this.SuspendLayout();
            // 
            // iconBox
            // 
            this.iconBox.Image = SystemIcons.Warning.ToBitmap();
            this.iconBox.Location = new Point(12, 12);
            this.iconBox.Name = "iconBox";
            this.iconBox.Size = new Size(32, 32);
            // 
            // messageLabel
            // 
            this.messageLabel.Location = new Point(56, 12);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new Size(300, 44);
            this.messageLabel.Text = "Are you sure you want to delete the selected gallery item?";
            // 
            // yesButton
            // 
            this.yesButton.DialogResult = DialogResult.Yes;
            this.yesButton.Location = new Point(196, 66);
            this.yesButton.Name = "yesButton";
            this.yesButton.Size = new Size(75, 23);
            this.yesButton.Text = "&Yes";
            // 
            // noButton
            // 
            this.noButton.DialogResult = DialogResult.No;
            this.noButton.Location = new Point(281, 66);
            this.noButton.Name = "noButton";
            this.noButton.Size = new Size(75, 23);
            this.noButton.Text = "&No";
            // 
            // GalleryDeleteMessageBox
            // 
            this.AcceptButton = this.noButton;
            this.CancelButton = this.noButton;
            this.ClientSize = new Size(368, 101);
            this.Controls.Add(this.iconBox);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.yesButton);
            this.Controls.Add(this.noButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GalleryDeleteMessageBox";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
