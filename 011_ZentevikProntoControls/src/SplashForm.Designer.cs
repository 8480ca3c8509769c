namespace Zentevik.Pronto.Controls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Splash form class.
    /// </summary>
    public partial class SplashForm : Form
    {
        private Timer displayTimer;

        private Label labelStatus;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// To delegate a notification message.
        /// </summary>
        public delegate void NotifyComplete();

        /// <summary>
        /// To delegate a trigger operation.
        /// </summary>
        /// <param name="notify">Delegate to notify operation complete.</param>
        public delegate void TriggerOperation(NotifyComplete notify);

        /// <summary>
        /// To delcare a method for registering triggers.
        /// </summary>
        /// <param name="synchronous">
        /// To trigger this operation synchronously or asynchronously.
        /// True if this operation is synchronous, otherwise false.
        /// </param>
        /// <param name="triggerOperation">To indicate a trigger operation</param>
        /// <param name="timeout">
        /// To indicate a timeout value for the trigger operation. If zero it will be notified,
        /// using <see cref="HandleNotifications"/>.
        /// </param>
        public delegate void RegisterOperation(bool synchronous, TriggerOperation triggerOperation, uint timeout);

        /// <summary>
        /// Free resources.
        /// </summary>
        /// <param name="disposing">Indicating if managed resources should be release.</param>
        protected override void Dispose(bool disposing)
        {
            if ((disposing) && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashForm));
            this.displayTimer = new System.Windows.Forms.Timer(this.components);
            this.labelStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // displayTimer
            // 
            this.displayTimer.Interval = 2000;
            this.displayTimer.Tick += new System.EventHandler(this.displayTimer_Tick);
            // 
            // labelStatus
            // 
            this.labelStatus.AutoEllipsis = true;
            this.labelStatus.BackColor = System.Drawing.Color.Black;
            this.labelStatus.ForeColor = System.Drawing.Color.White;
            this.labelStatus.Location = new System.Drawing.Point(12, 9);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(311, 13);
            this.labelStatus.TabIndex = 0;
            this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // SplashForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(400, 100);
            this.ControlBox = false;
            this.Controls.Add(this.labelStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SplashForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "splash";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
