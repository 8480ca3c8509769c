/*
 * Shows a dialog with six radio buttons, one for no key and one for each of firm keys 1 to 5, and
 * closes as soon as the user checks one. Each button's CheckedChanged event goes to one shared
 * handler that sets DialogResult to OK, which ends a ShowDialog call. The caller then reads
 * KeyIdForOverlayAction to learn which key was picked, where KeyId.Invalid means none.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.Properties;

namespace Zentevik.Pronto.Editor.Dialogs
{
   /// <summary>
   /// Form to be used to select a FirmKey to toggle between a page and its Overlay page and to mark the Overlay page
   /// </summary>
   public class OverlayFirmKeySelectionDialog : Form
   {
      private System.ComponentModel.IContainer components = null;
      private System.Windows.Forms.Label lblSelectFirmKeys;
      private System.Windows.Forms.RadioButton radioOverlayFK5;
      private System.Windows.Forms.RadioButton radioOverlayFK4;
      private System.Windows.Forms.RadioButton radioOverlayFK3;
      private System.Windows.Forms.RadioButton radioOverlayFK2;
      private System.Windows.Forms.RadioButton radioOverlayFK1;
      private System.Windows.Forms.RadioButton radioOverlayNone;
      private System.Windows.Forms.PictureBox imgFirmKeys;

      public OverlayFirmKeySelectionDialog()
      {
         InitializeComponent();
         // All six buttons share one handler. A new button must be subscribed here and also mapped
         // in KeyIdForOverlayAction.
         this.radioOverlayNone.CheckedChanged += new EventHandler(this.radioOverlay_CheckedChanged);
         this.radioOverlayFK1.CheckedChanged += new EventHandler(this.radioOverlay_CheckedChanged);
         this.radioOverlayFK2.CheckedChanged += new EventHandler(this.radioOverlay_CheckedChanged);
         this.radioOverlayFK3.CheckedChanged += new EventHandler(this.radioOverlay_CheckedChanged);
         this.radioOverlayFK4.CheckedChanged += new EventHandler(this.radioOverlay_CheckedChanged);
         this.radioOverlayFK5.CheckedChanged += new EventHandler(this.radioOverlay_CheckedChanged);
      }

      /// <summary>
      /// Ensures that the form sees all keys that are pressed
      /// </summary>
      protected override bool IsInputKey(Keys keyData)
      {
         // Returning true for every key makes the form treat all keys as input keys, so none are
         // preprocessed as dialog navigation.
         return true;
      }

      //=====================================================================================================
      // Public Methods
      //=====================================================================================================
      public KeyId KeyIdForOverlayAction
      {
         get
         {
            // The no-key button and the state where nothing is checked both fall through to
            // KeyId.Invalid.
            KeyId overlayfk = KeyId.Invalid;

            if (radioOverlayFK1.Checked)
            {
               overlayfk = KeyId.Firm1;
            }
            else if (radioOverlayFK2.Checked)
            {
               overlayfk = KeyId.Firm2;
            }
            else if (radioOverlayFK3.Checked)
            {
               overlayfk = KeyId.Firm3;
            }
            else if (radioOverlayFK4.Checked)
            {
               overlayfk = KeyId.Firm4;
            }
            else if (radioOverlayFK5.Checked)
            {
               overlayfk = KeyId.Firm5;
            }
            return overlayfk;
         }
      }

      //=====================================================================================================
      // Event Handlers
      //=====================================================================================================
      /// <summary>
      /// After the user has selected an option, close the form and return Ok
      /// </summary>
      private void radioOverlay_CheckedChanged(object sender, EventArgs e)
      {
         // Checking one radio button unchecks the previous one, so CheckedChanged fires twice.
         // Testing Checked lets only the newly checked button close the dialog.
         RadioButton control = sender as RadioButton;
         if (control.Checked)
         {
            // Setting DialogResult closes a form shown with ShowDialog.
            DialogResult = DialogResult.OK;
         }
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// ControlBox is false, so the title bar offers no close button. The buttons are laid out top
      /// to bottom in tab order: no key, then firm keys 1 to 5.
      /// </summary>
      private void InitializeComponent()
      {
         this.lblSelectFirmKeys = new System.Windows.Forms.Label();
         this.radioOverlayFK5 = new System.Windows.Forms.RadioButton();
         this.radioOverlayFK4 = new System.Windows.Forms.RadioButton();
         this.radioOverlayFK3 = new System.Windows.Forms.RadioButton();
         this.radioOverlayFK2 = new System.Windows.Forms.RadioButton();
         this.radioOverlayFK1 = new System.Windows.Forms.RadioButton();
         this.radioOverlayNone = new System.Windows.Forms.RadioButton();
         this.imgFirmKeys = new System.Windows.Forms.PictureBox();
         ((System.ComponentModel.ISupportInitialize)(this.imgFirmKeys)).BeginInit();
         this.SuspendLayout();
         // 
         // lblSelectFirmKeys
         // 
         this.lblSelectFirmKeys.AutoSize = true;
         this.lblSelectFirmKeys.Location = new System.Drawing.Point(9, 9);
         this.lblSelectFirmKeys.Name = "lblSelectFirmKeys";
         this.lblSelectFirmKeys.Size = new System.Drawing.Size(369, 13);
         this.lblSelectFirmKeys.TabIndex = 2;
         this.lblSelectFirmKeys.Text = "Please select the FirmKey which you want to use to toggle the Overlay Page:";
         // 
         // radioOverlayFK5
         // 
         this.radioOverlayFK5.AutoSize = true;
         this.radioOverlayFK5.Location = new System.Drawing.Point(12, 148);
         this.radioOverlayFK5.Name = "radioOverlayFK5";
         this.radioOverlayFK5.Size = new System.Drawing.Size(71, 17);
         this.radioOverlayFK5.TabIndex = 11;
         this.radioOverlayFK5.Text = "FirmKey 5";
         this.radioOverlayFK5.UseVisualStyleBackColor = true;
         // 
         // radioOverlayFK4
         // 
         this.radioOverlayFK4.AutoSize = true;
         this.radioOverlayFK4.Location = new System.Drawing.Point(12, 125);
         this.radioOverlayFK4.Name = "radioOverlayFK4";
         this.radioOverlayFK4.Size = new System.Drawing.Size(71, 17);
         this.radioOverlayFK4.TabIndex = 10;
         this.radioOverlayFK4.Text = "FirmKey 4";
         this.radioOverlayFK4.UseVisualStyleBackColor = true;
         // 
         // radioOverlayFK3
         // 
         this.radioOverlayFK3.AutoSize = true;
         this.radioOverlayFK3.Location = new System.Drawing.Point(12, 102);
         this.radioOverlayFK3.Name = "radioOverlayFK3";
         this.radioOverlayFK3.Size = new System.Drawing.Size(71, 17);
         this.radioOverlayFK3.TabIndex = 9;
         this.radioOverlayFK3.Text = "FirmKey 3";
         this.radioOverlayFK3.UseVisualStyleBackColor = true;
         // 
         // radioOverlayFK2
         // 
         this.radioOverlayFK2.AutoSize = true;
         this.radioOverlayFK2.Location = new System.Drawing.Point(12, 79);
         this.radioOverlayFK2.Name = "radioOverlayFK2";
         this.radioOverlayFK2.Size = new System.Drawing.Size(71, 17);
         this.radioOverlayFK2.TabIndex = 8;
         this.radioOverlayFK2.Text = "FirmKey 2";
         this.radioOverlayFK2.UseVisualStyleBackColor = true;
         // 
         // radioOverlayFK1
         // 
         this.radioOverlayFK1.AutoSize = true;
         this.radioOverlayFK1.Location = new System.Drawing.Point(12, 56);
         this.radioOverlayFK1.Name = "radioOverlayFK1";
         this.radioOverlayFK1.Size = new System.Drawing.Size(70, 17);
         this.radioOverlayFK1.TabIndex = 7;
         this.radioOverlayFK1.Text = "Firmkey 1";
         this.radioOverlayFK1.UseVisualStyleBackColor = true;
         // 
         // radioOverlayNone
         // 
         this.radioOverlayNone.AutoSize = true;
         this.radioOverlayNone.Location = new System.Drawing.Point(12, 33);
         this.radioOverlayNone.Name = "radioOverlayNone";
         this.radioOverlayNone.Size = new System.Drawing.Size(85, 17);
         this.radioOverlayNone.TabIndex = 6;
         this.radioOverlayNone.Text = "(No FirmKey)";
         this.radioOverlayNone.UseVisualStyleBackColor = true;
         // 
         // imgFirmKeys
         // 
         this.imgFirmKeys.Image = Resources.firmKeys;
         this.imgFirmKeys.Location = new System.Drawing.Point(140, 79);
         this.imgFirmKeys.Name = "imgFirmKeys";
         this.imgFirmKeys.Size = new System.Drawing.Size(228, 53);
         this.imgFirmKeys.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
         this.imgFirmKeys.TabIndex = 12;
         this.imgFirmKeys.TabStop = false;
         // 
         // OverlayFirmKeySelectionDialog
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.BackColor = System.Drawing.Color.FromArgb(230, 235, 240);
         this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
         this.ClientSize = new System.Drawing.Size(401, 179);
         this.ControlBox = false;
         this.Controls.Add(this.imgFirmKeys);
         this.Controls.Add(this.radioOverlayFK5);
         this.Controls.Add(this.radioOverlayFK4);
         this.Controls.Add(this.radioOverlayFK3);
         this.Controls.Add(this.radioOverlayFK2);
         this.Controls.Add(this.radioOverlayFK1);
         this.Controls.Add(this.radioOverlayNone);
         this.Controls.Add(this.lblSelectFirmKeys);
         this.DoubleBuffered = true;
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "OverlayFirmKeySelectionDialog";
         this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.Text = "Overlay Page";
         ((System.ComponentModel.ISupportInitialize)(this.imgFirmKeys)).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();
      }
   }
}
