/*
 * Edits the control panel's scroll area as two corner points, X1,Y1 and X2,Y2, typed into four
 * numeric boxes. The constructor reads the system activity's background size, fills the boxes from
 * the passed settings and shows the allowed range. Leaving any box clamps its text into 0 to
 * width−1 or height−1 through ValidateScrollArea. Pressing Return in a box moves focus onward,
 * which triggers that clamp. OK turns the four texts into two points, submits them as one command
 * to the active project's command manager, and closes the form.
 */
using System;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using System.Drawing;

namespace Zentevik.Pronto.Editor.Dialogs
{
   public class LayoutDialog : Form
   {
      #region Public

      // ---------------------------------------------------------------------
      // Constructors
      // ---------------------------------------------------------------------
      #region Constructors

      public LayoutDialog(ControlPanelSettings cpSettings)
      {
         // The controls must exist before handlers are attached and before their text is set, so
         // InitializeComponent comes first. CalculateBackgroundSize must run before the range
         // label is built from backgroundSize.
         InitializeComponent();
         CheckAndInitializeControls();
         CalculateBackgroundSize();
         settings = cpSettings;
         
         layoutNumericX1.Text = settings.ScrollAreaTop.X.ToString();
         layoutNumericY1.Text = settings.ScrollAreaTop.Y.ToString();
         layoutNumericX2.Text = settings.ScrollAreaBottom.X.ToString();
         layoutNumericY2.Text = settings.ScrollAreaBottom.Y.ToString();
         // Shows the inclusive pixel range: for a 640x480 background this reads (0,0) to
         // (639,479). If no project or system activity was found, backgroundSize stays 0x0 and the
         // label reads (-1,-1).
         rangeLabel.Text = String.Format("Range : (0,0) to ({0},{1})", backgroundSize.Width - 1, backgroundSize.Height - 1);
      }

      #endregion

      #endregion

      #region Private

      // ---------------------------------------------------------------------
      // private member variables
      // ---------------------------------------------------------------------

      ControlPanelSettings settings;
      /// <summary>
      /// Size of the system activity's background, read once in the constructor. It sets the upper
      /// clamp for every coordinate box.
      /// </summary>
      private System.Drawing.Size backgroundSize;

      private System.ComponentModel.IContainer components = null;
      private System.Windows.Forms.GroupBox GrpScrollAreaonControlPanel;
      private Zentevik.Pronto.Controls.NumericTextBoxControl layoutNumericY2;
      private Zentevik.Pronto.Controls.NumericTextBoxControl layoutNumericX2;
      private Zentevik.Pronto.Controls.NumericTextBoxControl layoutNumericY1;
      private Zentevik.Pronto.Controls.NumericTextBoxControl layoutNumericX1;
      private System.Windows.Forms.PictureBox LayoutpictureBox1;
      private System.Windows.Forms.Label rangeLabel;
      private System.Windows.Forms.Label LayoutLabel6;
      private System.Windows.Forms.Label LayoutLabel5;
      private System.Windows.Forms.Label LayoutLabel4;
      private System.Windows.Forms.Label LayoutLabel3;
      private System.Windows.Forms.Label LayoutLabel2;
      private System.Windows.Forms.Label LayoutLabel1;
      private System.Windows.Forms.Button cancelButton;
      private System.Windows.Forms.Button okButton;

      // ---------------------------------------------------------------------
      // private methods
      // ---------------------------------------------------------------------

      void CalculateBackgroundSize()
      {
         // get active activity's backgroundsize
         Project project = SolutionManager.Instance.ActiveProject;
         // The assert reports a missing project, but the check below still guards the lookup. When
         // either step yields null, backgroundSize keeps its default.
         Log.Assert(project != null);

         if (project != null)
         {
            Activity sysActivity = project.DataManager.GetSystemActivity();
            Log.Assert(sysActivity != null);

            if (sysActivity != null)
            {
               backgroundSize = sysActivity.BackgroundSize;
            }
         }
      }
      
      /// <summary>
      /// Wires each coordinate box to its own Return and Leave handlers. X boxes clamp against the
      /// width and Y boxes against the height.
      /// </summary>
      private void CheckAndInitializeControls()
      {
         // PRONTOWIN-1412 & PRONTOWIN-1425
         this.layoutNumericX1.KeyDown += new KeyEventHandler(MaskedTextBox1_Keydown);
         this.layoutNumericY1.KeyDown += new KeyEventHandler(MaskedTextBox2_Keydown);
         this.layoutNumericX2.KeyDown += new KeyEventHandler(MaskedTextBox3_Keydown);
         this.layoutNumericY2.KeyDown += new KeyEventHandler(MaskedTextBox4_Keydown);

         this.layoutNumericX1.Leave += new EventHandler(MaskedTextBox1_Leave);
         this.layoutNumericX2.Leave += new EventHandler(MaskedTextBox3_Leave);
         this.layoutNumericY1.Leave += new EventHandler(MaskedTextBox2_Leave);
         this.layoutNumericY2.Leave += new EventHandler(MaskedTextBox4_Leave);
      }

      /// <summary>
      /// Clamps a box's text in place into 0 to width−1 for X or 0 to height−1 for Y. With a
      /// 640-wide background, "700" becomes "639", "-5" becomes "0", "40000" overflows Int16 and
      /// becomes "639", and an empty box becomes "0".
      /// </summary>
      private void ValidateScrollArea(Zentevik.Pronto.Controls.NumericTextBoxControl numericText, Direction direction)
      {
         //PRONTOWIN-1318,PRONTOWIN-1319,PRONTOWIN-1320,PRONTOWIN-1321

         if(numericText.Text != "" )
         {
            int valueToCompare = 0;
            switch (direction)
            {
               case Direction.X:
                  valueToCompare = backgroundSize.Width - 1;
                  break;
               case Direction.Y:
                  valueToCompare = backgroundSize.Height - 1;
                  break;
               // Any other direction logs an error and keeps the limit at 0, so any positive value
               // is then clamped to 0.
               default:
                  Log.Error("Default case reached");
                  break;
            }
            try
            {
               if (Int16.Parse(numericText.Text) > valueToCompare)
               {
                  numericText.Text = valueToCompare.ToString();
               }
               else if (Int16.Parse(numericText.Text) < 0)
               {
                  numericText.Text = "0";
               }
            }
            catch (OverflowException exception)
            {
               // Text outside the Int16 range, whether too large or too negative, is replaced by
               // the upper limit rather than by 0.
               numericText.Text = valueToCompare.ToString();
               Log.Warning(exception.Message);
            }
            catch (Exception unknownException)
            {
               // Any other parse failure, such as text that is not a number, is shown to the user
               // with its stack trace and logged. The text is left unchanged.
               MessageBox.Show(unknownException.Message + unknownException.StackTrace, "ProntoEditProfessional", MessageBoxButtons.OK, MessageBoxIcon.Error);
               Log.Error(unknownException.Message);
            }
         }
         else
         {
            numericText.Text = "0";
         }
      }

      private void MaskedTextBox1_Leave(object sender, EventArgs e)
      {
         // X1 is the top corner's X, so it is clamped against the background width.
         ValidateScrollArea(layoutNumericX1, Direction.X);
      }

      //PRONTOWIN-1412
      private void MaskedTextBox1_Keydown(object sender, KeyEventArgs e)
      {
         if (e.KeyData == Keys.Return)
         {
            // Return moves focus to the next tab stop after X1 without wrapping. The Leave event
            // that follows runs the clamp for this box.
            this.SelectNextControl(layoutNumericX1, true, true, true, false);             
         }
      }

      //PRONTOWIN-1425
      private void MaskedTextBox2_Keydown(object sender, KeyEventArgs e)
      {
         if (e.KeyData == Keys.Return)
         {
            this.SelectNextControl(layoutNumericY1, true, true, true, false);            
         }
      }

      private void MaskedTextBox2_Leave(object sender, EventArgs e)
      {
         ValidateScrollArea(layoutNumericY1, Direction.Y);
      }

      private void MaskedTextBox3_Leave(object sender, EventArgs e)
      {
         ValidateScrollArea(layoutNumericX2, Direction.X);
      }

      //PRONTOWIN-1412
      private void MaskedTextBox3_Keydown(object sender, KeyEventArgs e)
      {
         if (e.KeyData == Keys.Return)
         {
            this.SelectNextControl(layoutNumericX2, true, true, true, false);
         }
      }

      //PRONTOWIN-1425
      private void MaskedTextBox4_Keydown(object sender, KeyEventArgs e)
      {
         if (e.KeyData == Keys.Return)
         {
            // Only this handler passes wrap as true, so the search can restart from the beginning
            // of the tab order if no tab stop follows Y2.
            this.SelectNextControl(layoutNumericY2, true, true, true, true);
         }
      }

      private void MaskedTextBox4_Leave(object sender, EventArgs e)
      {
         ValidateScrollArea(layoutNumericY2, Direction.Y);
      }
      
      //PRONTOWIN-1123
      private void okButton_Click(object sender, EventArgs e)
      {
         // Any failure here, such as a missing active project or text that Convert.ToInt16 cannot
         // parse, is only logged. No command is submitted, yet the dialog still closes with OK.
         try
         {
            // get command manager for this project
            CommandManager commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
            Point scrollAreaTop, scrollAreaBottom;

            // create a new command and submit it
            scrollAreaTop = new Point(
               //PRONTOWIN-1480 - Scroll area limit crash  fixed
               (System.Int16)System.Convert.ToInt16(layoutNumericX1.Text),
               (System.Int16)System.Convert.ToInt16(layoutNumericY1.Text)
               );
            scrollAreaBottom = new Point(
               //PRONTOWIN-1480 - Scroll area limit crash  fixed
               (System.Int16)System.Convert.ToInt16(layoutNumericX2.Text),
               (System.Int16)System.Convert.ToInt16(layoutNumericY2.Text)
               );
            // The settings object is not changed here directly. The new corners travel inside this
            // command, which is submitted below.
            Command scrollAreaCommand = new ControlPanelScrollAreaCommand(settings, scrollAreaTop, scrollAreaBottom);

            commandManager.SubmitCommand(this, scrollAreaCommand);
         }
         catch (Exception exception)
         {
            Log.Warning(exception.Message);
         }

         //close form
         this.DialogResult = DialogResult.OK;
         Dispose();
      }

      /// <summary>
      /// Disposes the designer-created components only when disposing is true, then lets the base
      /// form release its own resources.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Builds the designer layout: the four boxes sit inside the group box in tab order X1, Y1,
      /// X2, Y2. OK is the form's AcceptButton, and Cancel is its CancelButton with DialogResult
      /// Cancel, so Escape closes the form without submitting. The range label text set here is
      /// replaced in the constructor.
      /// </summary>
      private void InitializeComponent()
      {
         this.GrpScrollAreaonControlPanel = new System.Windows.Forms.GroupBox();
         this.layoutNumericY2 = new Zentevik.Pronto.Controls.NumericTextBoxControl();
         this.layoutNumericX2 = new Zentevik.Pronto.Controls.NumericTextBoxControl();
         this.layoutNumericY1 = new Zentevik.Pronto.Controls.NumericTextBoxControl();
         this.layoutNumericX1 = new Zentevik.Pronto.Controls.NumericTextBoxControl();
         this.LayoutpictureBox1 = new System.Windows.Forms.PictureBox();
         this.rangeLabel = new System.Windows.Forms.Label();
         this.LayoutLabel6 = new System.Windows.Forms.Label();
         this.LayoutLabel5 = new System.Windows.Forms.Label();
         this.LayoutLabel4 = new System.Windows.Forms.Label();
         this.LayoutLabel3 = new System.Windows.Forms.Label();
         this.LayoutLabel2 = new System.Windows.Forms.Label();
         this.LayoutLabel1 = new System.Windows.Forms.Label();
         this.cancelButton = new System.Windows.Forms.Button();
         this.okButton = new System.Windows.Forms.Button();
         this.GrpScrollAreaonControlPanel.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.LayoutpictureBox1)).BeginInit();
         this.SuspendLayout();
         // 
         // GrpScrollAreaonControlPanel
         // 
         this.GrpScrollAreaonControlPanel.Controls.Add(this.layoutNumericY2);
         this.GrpScrollAreaonControlPanel.Controls.Add(this.layoutNumericX2);
         this.GrpScrollAreaonControlPanel.Controls.Add(this.layoutNumericY1);
         this.GrpScrollAreaonControlPanel.Controls.Add(this.layoutNumericX1);
         this.GrpScrollAreaonControlPanel.Controls.Add(this.LayoutpictureBox1);
         this.GrpScrollAreaonControlPanel.Controls.Add(this.rangeLabel);
         this.GrpScrollAreaonControlPanel.Controls.Add(this.LayoutLabel6);
         this.GrpScrollAreaonControlPanel.Controls.Add(this.LayoutLabel5);
         this.GrpScrollAreaonControlPanel.Controls.Add(this.LayoutLabel4);
         this.GrpScrollAreaonControlPanel.Controls.Add(this.LayoutLabel3);
         this.GrpScrollAreaonControlPanel.Controls.Add(this.LayoutLabel2);
         this.GrpScrollAreaonControlPanel.Controls.Add(this.LayoutLabel1);
         this.GrpScrollAreaonControlPanel.ForeColor = System.Drawing.Color.RoyalBlue;
         this.GrpScrollAreaonControlPanel.Location = new System.Drawing.Point(12, 12);
         this.GrpScrollAreaonControlPanel.Name = "GrpScrollAreaonControlPanel";
         this.GrpScrollAreaonControlPanel.Size = new System.Drawing.Size(335, 201);
         this.GrpScrollAreaonControlPanel.TabIndex = 1;
         this.GrpScrollAreaonControlPanel.TabStop = false;
         this.GrpScrollAreaonControlPanel.Text = "Scroll Area on Control Panel";
         // 
         // layoutNumericY2
         // 
         this.layoutNumericY2.Location = new System.Drawing.Point(254, 93);
         this.layoutNumericY2.Name = "layoutNumericY2";
         this.layoutNumericY2.Size = new System.Drawing.Size(36, 20);
         this.layoutNumericY2.TabIndex = 8;
         // 
         // layoutNumericX2
         // 
         this.layoutNumericX2.Location = new System.Drawing.Point(205, 93);
         this.layoutNumericX2.Name = "layoutNumericX2";
         this.layoutNumericX2.Size = new System.Drawing.Size(36, 20);
         this.layoutNumericX2.TabIndex = 6;
         // 
         // layoutNumericY1
         // 
         this.layoutNumericY1.Location = new System.Drawing.Point(254, 47);
         this.layoutNumericY1.Name = "layoutNumericY1";
         this.layoutNumericY1.Size = new System.Drawing.Size(36, 20);
         this.layoutNumericY1.TabIndex = 3;
         // 
         // layoutNumericX1
         // 
         this.layoutNumericX1.Location = new System.Drawing.Point(205, 47);
         this.layoutNumericX1.Name = "layoutNumericX1";
         this.layoutNumericX1.Size = new System.Drawing.Size(36, 20);
         this.layoutNumericX1.TabIndex = 1;
         // 
         // LayoutpictureBox1
         // 
         this.LayoutpictureBox1.Image = Zentevik.Pronto.Editor.Properties.Resources.layout;
         this.LayoutpictureBox1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
         this.LayoutpictureBox1.Location = new System.Drawing.Point(10, 25);
         this.LayoutpictureBox1.Name = "LayoutpictureBox1";
         this.LayoutpictureBox1.Size = new System.Drawing.Size(179, 160);
         this.LayoutpictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
         this.LayoutpictureBox1.TabIndex = 11;
         this.LayoutpictureBox1.TabStop = false;
         // 
         // rangeLabel
         // 
         this.rangeLabel.AutoSize = true;
         this.rangeLabel.ForeColor = System.Drawing.Color.Black;
         this.rangeLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
         this.rangeLabel.Location = new System.Drawing.Point(198, 148);
         this.rangeLabel.Name = "rangeLabel";
         this.rangeLabel.Size = new System.Drawing.Size(132, 13);
         this.rangeLabel.TabIndex = 10;
         this.rangeLabel.Text = "Range: (0, 0) to (639, 479)";
         // 
         // LayoutLabel6
         // 
         this.LayoutLabel6.AutoSize = true;
         this.LayoutLabel6.ForeColor = System.Drawing.Color.Black;
         this.LayoutLabel6.ImeMode = System.Windows.Forms.ImeMode.NoControl;
         this.LayoutLabel6.Location = new System.Drawing.Point(292, 97);
         this.LayoutLabel6.Name = "LayoutLabel6";
         this.LayoutLabel6.Size = new System.Drawing.Size(33, 13);
         this.LayoutLabel6.TabIndex = 9;
         this.LayoutLabel6.Text = "pixels";
         // 
         // LayoutLabel5
         // 
         this.LayoutLabel5.AutoSize = true;
         this.LayoutLabel5.ForeColor = System.Drawing.Color.Black;
         this.LayoutLabel5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
         this.LayoutLabel5.Location = new System.Drawing.Point(292, 51);
         this.LayoutLabel5.Name = "LayoutLabel5";
         this.LayoutLabel5.Size = new System.Drawing.Size(33, 13);
         this.LayoutLabel5.TabIndex = 4;
         this.LayoutLabel5.Text = "pixels";
         // 
         // LayoutLabel4
         // 
         this.LayoutLabel4.AutoSize = true;
         this.LayoutLabel4.ForeColor = System.Drawing.Color.Black;
         this.LayoutLabel4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
         this.LayoutLabel4.Location = new System.Drawing.Point(242, 97);
         this.LayoutLabel4.Name = "LayoutLabel4";
         this.LayoutLabel4.Size = new System.Drawing.Size(10, 13);
         this.LayoutLabel4.TabIndex = 7;
         this.LayoutLabel4.Text = ",";
         // 
         // LayoutLabel3
         // 
         this.LayoutLabel3.AutoSize = true;
         this.LayoutLabel3.ForeColor = System.Drawing.Color.Black;
         this.LayoutLabel3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
         this.LayoutLabel3.Location = new System.Drawing.Point(242, 51);
         this.LayoutLabel3.Name = "LayoutLabel3";
         this.LayoutLabel3.Size = new System.Drawing.Size(10, 13);
         this.LayoutLabel3.TabIndex = 2;
         this.LayoutLabel3.Text = ",";
         // 
         // LayoutLabel2
         // 
         this.LayoutLabel2.AutoSize = true;
         this.LayoutLabel2.ForeColor = System.Drawing.Color.RoyalBlue;
         this.LayoutLabel2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
         this.LayoutLabel2.Location = new System.Drawing.Point(208, 77);
         this.LayoutLabel2.Name = "LayoutLabel2";
         this.LayoutLabel2.Size = new System.Drawing.Size(78, 13);
         this.LayoutLabel2.TabIndex = 5;
         this.LayoutLabel2.Text = "( X2     ,     Y2 )";
         // 
         // LayoutLabel1
         // 
         this.LayoutLabel1.AutoSize = true;
         this.LayoutLabel1.ForeColor = System.Drawing.Color.RoyalBlue;
         this.LayoutLabel1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
         this.LayoutLabel1.Location = new System.Drawing.Point(208, 31);
         this.LayoutLabel1.Name = "LayoutLabel1";
         this.LayoutLabel1.Size = new System.Drawing.Size(78, 13);
         this.LayoutLabel1.TabIndex = 0;
         this.LayoutLabel1.Text = "( X1     ,     Y1 )";
         // 
         // cancelButton
         // 
         this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.cancelButton.Location = new System.Drawing.Point(189, 219);
         this.cancelButton.Name = "cancelButton";
         this.cancelButton.Size = new System.Drawing.Size(75, 23);
         this.cancelButton.TabIndex = 2;
         this.cancelButton.Text = "Cancel";
         this.cancelButton.UseVisualStyleBackColor = true;
         // 
         // okButton
         // 
         this.okButton.Location = new System.Drawing.Point(272, 219);
         this.okButton.Name = "okButton";
         this.okButton.Size = new System.Drawing.Size(75, 23);
         this.okButton.TabIndex = 3;
         this.okButton.Text = "OK";
         this.okButton.UseVisualStyleBackColor = true;
         this.okButton.Click += new System.EventHandler(this.okButton_Click);
         // 
         // LayoutDialog
         // 
         this.AcceptButton = this.okButton;
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.CancelButton = this.cancelButton;
         this.ClientSize = new System.Drawing.Size(357, 248);
         this.Controls.Add(this.okButton);
         this.Controls.Add(this.cancelButton);
         this.Controls.Add(this.GrpScrollAreaonControlPanel);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "LayoutDialog";
         this.Text = "Layout";
         this.GrpScrollAreaonControlPanel.ResumeLayout(false);
         this.GrpScrollAreaonControlPanel.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.LayoutpictureBox1)).EndInit();
         this.ResumeLayout(false);
      }
   
      #endregion
   }
}
