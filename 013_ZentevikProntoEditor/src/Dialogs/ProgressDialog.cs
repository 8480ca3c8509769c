/*
 * Shows a progress bar from 0 to 100 with a text line above it, both driven by callers through
 * SetProgress. The form hides its control box and swallows Alt+F4, so closing it is left to the
 * caller. It also answers the shell's registered QueryCancelAutoPlay message by handing it to
 * Communication.CommDLL.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Runtime.InteropServices;

namespace Zentevik.Pronto.Editor.Dialogs
{
   public class ProgressDialog : Form
   {
      /// <summary>
      /// Id of the registered QueryCancelAutoPlay message; 0 means it has not been registered yet.
      /// </summary>
      private uint queryCancelAutoPlay;

      private System.ComponentModel.IContainer components = null;
      private System.Windows.Forms.ProgressBar progressBar;
      private System.ComponentModel.BackgroundWorker backgroundWorker;
      private System.Windows.Forms.Label progressLabel;

      [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
      static extern uint RegisterWindowMessage(string lpString);

      public ProgressDialog()
      {
         InitializeComponent();
         this.progressBar.Minimum = 0;
         this.progressBar.Maximum = 100;
      }

       protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            // The message is registered on the first message the window receives. Windows returns
            // the same id for the same string on every call, so one registration is enough.
            if (queryCancelAutoPlay == 0)
                queryCancelAutoPlay = RegisterWindowMessage("QueryCancelAutoPlay");

            if (m.Msg == queryCancelAutoPlay)
            {
                Communication.CommDLL.HandleQueryCancelAutoPlay(ref m, this);
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Alt+F4 arrives as a key-down message. Returning true marks it handled, so the form
            // is not closed from the keyboard. Every other key goes to the base handling.
            if (msg.Msg == (int)(Constants.WM_SYSKEYDOWN) || msg.Msg == (int)(Constants.WM_KEYDOWN))
            {
                Keys key = (keyData);
                switch (key)
                {
                    case Keys.F4 | Keys.Alt:
                        return true;
                    default:
                        break;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

      protected override void OnLoad(EventArgs e) 
      {
         base.OnLoad(e);
         Size newClientSize = ClientSize;
         // Sets the height to the bar's height plus 58 pixels. With the designer's 23-pixel bar
         // this gives 81.
         newClientSize.Height = progressBar.Height + 58;
         ClientSize = newClientSize;
      }

      public int Step
      {
         set { this.progressBar.Step = value; }
      }

      /// <summary>
      /// A percentage below 1 only shows the localized progressLabelText string and ignores
      /// progressText and the bar. Values from 1 to 100 set the bar, and ProgressBar.Value throws
      /// for values above Maximum (100).
      /// </summary>
      public void SetProgress(int percentageCompletion, string progressText)
      {
         if (percentageCompletion < 1)
         {
            ResourceManager rm = Zentevik.Pronto.Editor.Program.RM;
            progressLabel.Text = rm.GetString("progressLabelText");
         }
         else
         {
            progressBar.Value = percentageCompletion;
            this.progressLabel.Text = progressText;
            // Update repaints the label right away instead of waiting for the message loop.
            this.progressLabel.Update();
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

      private void InitializeComponent()
      {
         this.progressBar = new System.Windows.Forms.ProgressBar();
         this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
         this.progressLabel = new System.Windows.Forms.Label();
         this.SuspendLayout();
         // 
         // progressBar
         // 
         this.progressBar.Location = new System.Drawing.Point(12, 36);
         this.progressBar.Name = "progressBar";
         this.progressBar.Size = new System.Drawing.Size(379, 23);
         this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
         this.progressBar.TabIndex = 0;
         this.progressBar.Value = 1;
         // 
         // backgroundWorker
         // 
         this.backgroundWorker.WorkerReportsProgress = true;
         // 
         // progressLabel
         // 
         this.progressLabel.AutoSize = true;
         this.progressLabel.Location = new System.Drawing.Point(12, 17);
         this.progressLabel.Name = "progressLabel";
         this.progressLabel.Size = new System.Drawing.Size(0, 13);
         this.progressLabel.TabIndex = 1;
         // 
         // ProgressDialog
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(403, 81);
         this.ControlBox = false;
         this.Controls.Add(this.progressLabel);
         this.Controls.Add(this.progressBar);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "ProgressDialog";
         this.Opacity = 0.99;
         this.ShowIcon = false;
         this.ShowInTaskbar = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.Text = "ProgressDialog";
         this.ResumeLayout(false);
         this.PerformLayout();
      }
   }
}
