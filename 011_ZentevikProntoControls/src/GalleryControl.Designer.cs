using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace Zentevik.Pronto.Controls
{
    public partial class GalleryControl : UserControl
    {
        #region Designer generated code

        /// <summary>
        /// each component needed for the control.
        /// </summary>
        private IContainer components;

        private Panel galleryPanel;
        private VScrollBar vScrollBar;

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        ///   true if managed resources should be disposed; otherwise, false.
        /// </param>
        /// <!-- #EndRegion --> 
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <!-- #Region Description --> 
        /// <summary>
        ///   Required method for Designer support - do not modify
        ///   the contents of this method with the code editor.
        /// </summary>
        /// <!-- #EndRegion --> 
        private void InitializeComponent()
        {
            this.galleryPanel = new System.Windows.Forms.Panel();
            this.vScrollBar = new System.Windows.Forms.VScrollBar();
            this.SuspendLayout();
            // 
            // galleryPanel
            // 
            this.galleryPanel.BackColor = System.Drawing.Color.Transparent;
            this.galleryPanel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.galleryPanel.Location = new System.Drawing.Point(3, 3);
            this.galleryPanel.Name = "galleryPanel";
            this.galleryPanel.Size = new System.Drawing.Size(590, 232);
            this.galleryPanel.TabIndex = 4;
            this.galleryPanel.TabStop = true;
            // 
            // vScrollBar
            // 
            this.vScrollBar.AllowDrop = true;
            this.vScrollBar.LargeChange = 6;
            this.vScrollBar.Location = new System.Drawing.Point(593, 3);
            this.vScrollBar.Name = "vScrollBar";
            this.vScrollBar.Size = new System.Drawing.Size(17, 232);
            this.vScrollBar.SmallChange = 6;
            this.vScrollBar.TabIndex = 0;
            this.vScrollBar.ValueChanged += new System.EventHandler(this.vScrollBar_ValueChanged);
            // 
            // GalleryControl
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.galleryPanel);
            this.Controls.Add(this.vScrollBar);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Name = "GalleryControl";
            this.Size = new System.Drawing.Size(613, 239);
            this.Resize += new System.EventHandler(this.GalleryControl_Resize);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.GalleryControl_Paint);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
