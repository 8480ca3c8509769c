namespace Zentevik.Pronto.Controls
{
    partial class IPTextBoxControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Box1 = new System.Windows.Forms.TextBox();
            this.Box2 = new System.Windows.Forms.TextBox();
            this.Box3 = new System.Windows.Forms.TextBox();
            this.Box4 = new System.Windows.Forms.TextBox();
            this.Dot1 = new System.Windows.Forms.Label();
            this.Dot2 = new System.Windows.Forms.Label();
            this.Dot3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Box1
            // 
            this.Box1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.Box1.Location = new System.Drawing.Point(0, 1);
            this.Box1.MaxLength = 3;
            this.Box1.Name = "Box1";
            this.Box1.Size = new System.Drawing.Size(20, 13);
            this.Box1.TabIndex = 3;
            this.Box1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.Box1.Enter += new System.EventHandler(this.Box_Enter);
            this.Box1.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Box_PreviewKeyDown);
            this.Box1.Leave += new System.EventHandler(this.Box_Leave);
            this.Box1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Box_KeyPress);
            // 
            // Box2
            // 
            this.Box2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.Box2.Location = new System.Drawing.Point(27, 1);
            this.Box2.MaxLength = 3;
            this.Box2.Name = "Box2";
            this.Box2.Size = new System.Drawing.Size(20, 13);
            this.Box2.TabIndex = 4;
            this.Box2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.Box2.Enter += new System.EventHandler(this.Box_Enter);
            this.Box2.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Box_PreviewKeyDown);
            this.Box2.Leave += new System.EventHandler(this.Box_Leave);
            this.Box2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Box_KeyPress);
            // 
            // Box3
            // 
            this.Box3.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.Box3.Location = new System.Drawing.Point(54, 1);
            this.Box3.MaxLength = 3;
            this.Box3.Name = "Box3";
            this.Box3.Size = new System.Drawing.Size(20, 13);
            this.Box3.TabIndex = 5;
            this.Box3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.Box3.Enter += new System.EventHandler(this.Box_Enter);
            this.Box3.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Box_PreviewKeyDown);
            this.Box3.Leave += new System.EventHandler(this.Box_Leave);
            this.Box3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Box_KeyPress);
            // 
            // Box4
            // 
            this.Box4.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.Box4.Location = new System.Drawing.Point(81, 1);
            this.Box4.MaxLength = 3;
            this.Box4.Name = "Box4";
            this.Box4.Size = new System.Drawing.Size(20, 13);
            this.Box4.TabIndex = 6;
            this.Box4.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.Box4.Enter += new System.EventHandler(this.Box_Enter);
            this.Box4.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Box_PreviewKeyDown);
            this.Box4.Leave += new System.EventHandler(this.Box_Leave);
            this.Box4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Box_KeyPress);
            // 
            // Dot1
            // 
            this.Dot1.Location = new System.Drawing.Point(19, 1);
            this.Dot1.Name = "Dot1";
            this.Dot1.Size = new System.Drawing.Size(8, 13);
            this.Dot1.TabIndex = 0;
            this.Dot1.Text = ".";
            // 
            // Dot2
            // 
            this.Dot2.Location = new System.Drawing.Point(46, 1);
            this.Dot2.Name = "Dot2";
            this.Dot2.Size = new System.Drawing.Size(8, 13);
            this.Dot2.TabIndex = 1;
            this.Dot2.Text = ".";
            // 
            // Dot3
            // 
            this.Dot3.Location = new System.Drawing.Point(73, 1);
            this.Dot3.Name = "Dot3";
            this.Dot3.Size = new System.Drawing.Size(8, 13);
            this.Dot3.TabIndex = 2;
            this.Dot3.Text = ".";
            // 
            // IPTextBoxControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Controls.Add(this.Box4);
            this.Controls.Add(this.Box3);
            this.Controls.Add(this.Box2);
            this.Controls.Add(this.Box1);
            this.Controls.Add(this.Dot1);
            this.Controls.Add(this.Dot2);
            this.Controls.Add(this.Dot3);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.MinimumSize = new System.Drawing.Size(106, 19);
            this.Name = "IPTextBoxControl";
            this.Size = new System.Drawing.Size(106, 19);
            this.Leave += new System.EventHandler(this.IPTextBoxControl_Leave);
            this.EnabledChanged += new System.EventHandler(this.IPTextBoxControl_EnabledChanged);
            this.SizeChanged += new System.EventHandler(this.IPTextBoxControl_SizeChanged);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox Box1;
        private System.Windows.Forms.TextBox Box2;
        private System.Windows.Forms.TextBox Box3;
        private System.Windows.Forms.TextBox Box4;
        private System.Windows.Forms.Label Dot1;
        private System.Windows.Forms.Label Dot2;
        private System.Windows.Forms.Label Dot3;
    }
}
