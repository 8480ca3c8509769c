/*
 * Edits the control panel's scroll area as two corner points, top and bottom, shown in four
 * numeric boxes. RefreshPage binds the page to an activity's ControlPanelSettings, finds the child
 * controls on first use, subscribes to settings and Pronto type change events, and fills the
 * boxes. An edit is pushed when its box loses focus, or through CommitUnsavedWork before an undo.
 * The value is clamped to the hard button background size and wrapped in a
 * ControlPanelScrollAreaTop or ControlPanelScrollAreaBottom command submitted through the
 * project's CommandManager. A refused command puts the stored value back in the box, and the
 * submit flag is cleared while the page writes model values into the boxes itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace Zentevik.Pronto.Editor
{
    /// <summary> 
    /// This class represents the Layout Settings that are accessible from the user interface of ProntoEdit 
    /// The Accesibility for these members are limited to the assembly.
    /// </summary> 
    public class LayoutPage : TabPage
    {

        /// <summary>
        /// The instance of which gets the commands from the commandmanager
        /// </summary>
        private CommandManager commandManager;

        /// <summary>
        /// The instance of which gets the information of the ControlPanelSettings
        /// </summary>
        private ControlPanelSettings currentCPSettings;

        /// <summary>
        /// Bool to know whether the controls have been initialized or not
        /// </summary>
        private bool initializeControls = false;


        /// <summary>
        /// X of ScrollAreaTop; set by CheckAndInitializeControls from the child named
        /// LayoutNumericTextBox1.
        /// </summary>
        private Zentevik.Pronto.Controls.NumericTextBoxControl layoutNumericX1;

        /// <summary>
        /// Y of ScrollAreaTop, from LayoutNumericTextBox2.
        /// </summary>
        private Zentevik.Pronto.Controls.NumericTextBoxControl layoutNumericY1;

        /// <summary>
        /// X of ScrollAreaBottom, from LayoutNumericTextBox3.
        /// </summary>
        private Zentevik.Pronto.Controls.NumericTextBoxControl layoutNumericX2;

        /// <summary>
        /// Y of ScrollAreaBottom, from LayoutNumericTextBox4.
        /// </summary>
        private Zentevik.Pronto.Controls.NumericTextBoxControl layoutNumericY2;

        /// <summary>
        /// Shows the allowed coordinate range for the current Pronto type; taken from LayoutLabel7.
        /// </summary>
        private System.Windows.Forms.Label label;

        /// <summary> 
        /// The method which initializes the common properties of all the ctrls in the layout page 
        /// </summary> 
        public void RefreshPage(SystemActivity activity)
        {
            // The same settings object is already bound and its change handler keeps the boxes in
            // step, so there is nothing to rebind or refill.
            if (currentCPSettings == activity.ControlPanelSettings)
            {
                return;
            }

            // Handlers must come off the old settings object before the reference is replaced, or
            // they would keep updating this page from settings it no longer shows.
            UnSubscribeToPrevElementEvents();


            currentCPSettings = activity.ControlPanelSettings;

            SubscribeToCPSettingsEvents();

            // The control fields are null until this first runs, so it must come before any box or
            // the label is touched below.
            CheckAndInitializeControls();




            // Fetched again on each rebind so commands go to the command manager of the project
            // that is active now.
            commandManager = ProjectManager.Instance.ActiveProject.CommandManager;

            HardButtonConfiguration hB = ProjectManager.Instance.GetHardButtonInfo(ProjectManager.Instance.ActiveProject.ProntoType);
            Size s = hB.BackgroundSize;

            // The range is the background size minus one on each axis; a 240 by 220 background
            // gives "Range : (0,0) to (239,219)".
            label.Text = String.Format("Range : (0,0) to ({0},{1})", s.Width - 1, s.Height - 1);



            // Cleared while the boxes are filled from the model, so no submit path reached
            // meanwhile builds a command from these values.
            submit = false;

            layoutNumericX1.Text = currentCPSettings.ScrollAreaTop.X.ToString();
            layoutNumericY1.Text = currentCPSettings.ScrollAreaTop.Y.ToString();
            layoutNumericX2.Text = currentCPSettings.ScrollAreaBottom.X.ToString();
            layoutNumericY2.Text = currentCPSettings.ScrollAreaBottom.Y.ToString();

            submit = true;
        }

        /// <summary>
        /// Method to Reset the current ControlPanel Settings 
        /// </summary>
        public void Reset()
        {
            // After this the next RefreshPage rebinds even when handed the same settings object,
            // and the submit methods and CommitUnsavedWork return at once.
            UnSubscribeToPrevElementEvents();

            currentCPSettings = null;
        }

        /// <summary>
        /// Method to Store unSaved work 
        /// </summary>
        public void CommitUnsavedWork()
        {
            // Only the box that holds focus can carry an unsubmitted edit, because the other boxes
            // submitted theirs in their Leave handlers. It is pushed only when its text differs
            // from the stored value.
            if (currentCPSettings == null)
            {
                return;
            }


            if (layoutNumericX1.Focused)
            {
                if (layoutNumericX1.Text != currentCPSettings.ScrollAreaTop.X.ToString())
                {
                    SubmitScrollAreaTopXChanged();
                }
            }

            if (layoutNumericY1.Focused)
            {
                if (layoutNumericY1.Text != currentCPSettings.ScrollAreaTop.Y.ToString())
                {
                    SubmitScrollAreaTopYChanged();
                }
            }

            if (layoutNumericX2.Focused)
            {
                if (layoutNumericX2.Text != currentCPSettings.ScrollAreaBottom.X.ToString())
                {
                    SubmitScrollAreaBottomXChanged();
                }
            }

            if (layoutNumericY2.Focused)
            {
                if (layoutNumericY2.Text != currentCPSettings.ScrollAreaBottom.Y.ToString())
                {
                    SubmitScrollAreaBottomYChanged();
                }
            }

        }


        private void SubscribeToCPSettingsEvents()
        {
            if (currentCPSettings == null)
            {
                return;
            }

            // Paired with UnSubscribeToPrevElementEvents, which removes the same two handlers.
            currentCPSettings.ControlPanelSettingsChanged += new EventHandler<ControlPanelSettingsChangeEventArgs>(cp_controlPanelSettingsChanged);

            // A Pronto type change alters the background size, so the range label must be rebuilt.
            ProjectManager.Instance.ActiveProject.ProntoTypeChanged += new EventHandler<ProjectProntoTypeChangeEventArgs>(ActiveProject_ProntoTypeChanged);
        }

        private void UnSubscribeToPrevElementEvents()
        {
            if (currentCPSettings == null)
            {
                return;
            }

            currentCPSettings.ControlPanelSettingsChanged -= new EventHandler<ControlPanelSettingsChangeEventArgs>(cp_controlPanelSettingsChanged);

            ProjectManager.Instance.ActiveProject.ProntoTypeChanged -= new EventHandler<ProjectProntoTypeChangeEventArgs>(ActiveProject_ProntoTypeChanged);
        }

        /// <summary>
        /// Prontotype change event handler
        /// </summary>
        private void ActiveProject_ProntoTypeChanged(object sender, ProjectProntoTypeChangeEventArgs e)
        {
            // The change came from this page's own command, and the boxes already show it.
            if (e.Initiator == this)
                return;

            submit = false;

            // The label is rebuilt for the new type's background size; the boxes are refilled from
            // the stored settings but not clamped to the new range.
            HardButtonConfiguration hB = ProjectManager.Instance.GetHardButtonInfo(ProjectManager.Instance.ActiveProject.ProntoType);
            Size s = hB.BackgroundSize;

            label.Text = String.Format("Range : (0,0) to ({0},{1})", s.Width - 1, s.Height - 1);

            layoutNumericX1.Text = currentCPSettings.ScrollAreaTop.X.ToString();
            layoutNumericY1.Text = currentCPSettings.ScrollAreaTop.Y.ToString();
            layoutNumericX2.Text = currentCPSettings.ScrollAreaBottom.X.ToString();
            layoutNumericY2.Text = currentCPSettings.ScrollAreaBottom.Y.ToString();

            submit = true;

        }

        private void cp_controlPanelSettingsChanged(object sender, ControlPanelSettingsChangeEventArgs e)
        {
            if (e.Initiator == this)
            {
                return;
            }

            // Only the corner the event flags as changed is rewritten, so an edit still in
            // progress in the other corner's boxes is left alone.
            ControlPanelSettings cp = sender as ControlPanelSettings;
            submit = false;



            if (e.ScrollAreaTopChanged)
            {
                layoutNumericX1.Text = cp.ScrollAreaTop.X.ToString();
                layoutNumericY1.Text = cp.ScrollAreaTop.Y.ToString();

            }

            if (e.ScrollAreaBottomChanged)
            {
                layoutNumericX2.Text = cp.ScrollAreaBottom.X.ToString();
                layoutNumericY2.Text = cp.ScrollAreaBottom.Y.ToString();
            }

            submit = true;


        }




        private void CheckAndInitializeControls()
        {
            // Runs once per page; the children are looked up by name inside the group named
            // GrpScrollAreaonControlPanel, so those names must match the designer's.
            if (!initializeControls)
            {
                initializeControls = true;

                layoutNumericX1 = (Zentevik.Pronto.Controls.NumericTextBoxControl)this.Controls["GrpScrollAreaonControlPanel"].Controls["LayoutNumericTextBox1"];
                layoutNumericY1 = (Zentevik.Pronto.Controls.NumericTextBoxControl)this.Controls["GrpScrollAreaonControlPanel"].Controls["LayoutNumericTextBox2"];
                layoutNumericX2 = (Zentevik.Pronto.Controls.NumericTextBoxControl)this.Controls["GrpScrollAreaonControlPanel"].Controls["LayoutNumericTextBox3"];
                layoutNumericY2 = (Zentevik.Pronto.Controls.NumericTextBoxControl)this.Controls["GrpScrollAreaonControlPanel"].Controls["LayoutNumericTextBox4"];




                label = (this.Controls["GrpScrollAreaonControlPanel"].Controls["LayoutLabel7"]) as System.Windows.Forms.Label;

                // Enter moves focus on, which raises Leave on the box that had it.
                layoutNumericX1.KeyDown += new KeyEventHandler(MaskedTextBox1_Keydown);
                layoutNumericY1.KeyDown += new KeyEventHandler(MaskedTextBox2_Keydown);
                layoutNumericX2.KeyDown += new KeyEventHandler(MaskedTextBox3_Keydown);
                layoutNumericY2.KeyDown += new KeyEventHandler(MaskedTextBox4_Keydown);





                // Leave is where each box's edit is validated and submitted as a command.
                layoutNumericX1.Leave += new EventHandler(MaskedTextBox1_Leave);
                layoutNumericX2.Leave += new EventHandler(MaskedTextBox3_Leave);
                layoutNumericY1.Leave += new EventHandler(MaskedTextBox2_Leave);
                layoutNumericY2.Leave += new EventHandler(MaskedTextBox4_Leave);


                // All four boxes share one undo/redo handler, so undo works the same from any of
                // them.
                layoutNumericX1.HandleUndoRedo += new EventHandler<Zentevik.Pronto.Controls.UndoRedoEventArgs>(HandleUndoRedo);
                layoutNumericY1.HandleUndoRedo += new EventHandler<Zentevik.Pronto.Controls.UndoRedoEventArgs>(HandleUndoRedo);
                layoutNumericX2.HandleUndoRedo += new EventHandler<Zentevik.Pronto.Controls.UndoRedoEventArgs>(HandleUndoRedo);
                layoutNumericY2.HandleUndoRedo += new EventHandler<Zentevik.Pronto.Controls.UndoRedoEventArgs>(HandleUndoRedo);


            }
        }

        /// <summary>
        /// Clamps an X box to 0 through width minus one and turns an empty box into "0". Parsing is
        /// done as Int16, so any text past Int16 range, even a large negative one, overflows and
        /// becomes the maximum: with width 240, "300" becomes "239", and so does "40000".
        /// </summary>
        void ValidateScrollAreaX(Zentevik.Pronto.Controls.NumericTextBoxControl numericText)
        {
            if (numericText.Text != "")
            {
                HardButtonConfiguration hB = ProjectManager.Instance.GetHardButtonInfo(ProjectManager.Instance.ActiveProject.ProntoType);
                Size s = hB.BackgroundSize;
                int max = s.Width - 1;

                try
                {
                    if (Int16.Parse(numericText.Text) > max)
                    {
                        numericText.Text = max.ToString();
                    }
                    else if (Int16.Parse(numericText.Text) < 0)
                    {
                        numericText.Text = "0";
                    }

                }
                catch (OverflowException)
                {
                    // Overflow always goes to the maximum, whatever the sign of the typed number.
                    numericText.Text = max.ToString();
                }
                catch (Exception ex)
                {
                    // Other parse failures are reported and the box is put back to the stored
                    // value, so the Int32.Parse in the submit method sees a valid number.
                    MessageBox.Show(ex.Message + ex.StackTrace, "ProntoEditProfessional", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // The stored X is chosen by which box was passed in: Top for layoutNumericX1,
                    // Bottom for the other.
                    numericText.Text = (numericText == layoutNumericX1 ? currentCPSettings.ScrollAreaTop.X : currentCPSettings.ScrollAreaBottom.X).ToString();
                }

            }
            else
            {
                numericText.Text = "0";
            }

        }

        /// <summary>
        /// Validation runs first, so the Int32.Parse calls below see a number within range. An
        /// unchanged value returns without making a command, and the new Point keeps the stored Y.
        /// </summary>
        void SubmitScrollAreaTopXChanged()
        {
            if (currentCPSettings == null)
            {
                return;
            }

            ValidateScrollAreaX(layoutNumericX1);


            ControlPanelScrollAreaTopCommand scrollAreaTopXCommand;

            if (currentCPSettings.ScrollAreaTop.X == Int32.Parse(layoutNumericX1.Text))
                return;

            if (submit)
            {
                scrollAreaTopXCommand = new ControlPanelScrollAreaTopCommand(currentCPSettings, new Point(Int32.Parse(layoutNumericX1.Text), currentCPSettings.ScrollAreaTop.Y));

                // A refused command is disposed, and the box is reset to the model so it does not
                // show a value that was never applied.
                if (!commandManager.SubmitCommand(this, scrollAreaTopXCommand))
                {
                    scrollAreaTopXCommand.Dispose();
                    scrollAreaTopXCommand = null;

                    layoutNumericX1.Text = currentCPSettings.ScrollAreaTop.X.ToString();

                }
            }


        }

        /// <summary>
        /// Same as ValidateScrollAreaX but against height minus one and parsing as Int32, so
        /// overflow needs text beyond Int32 range. With height 220, "500" becomes "219" and "-5"
        /// becomes "0".
        /// </summary>
        void ValidatingScrollAreaY(Zentevik.Pronto.Controls.NumericTextBoxControl numericText)
        {
            if (numericText.Text != "")
            {
                HardButtonConfiguration hB = ProjectManager.Instance.GetHardButtonInfo(ProjectManager.Instance.ActiveProject.ProntoType);
                Size s = hB.BackgroundSize;
                int max = s.Height - 1;
                try
                {
                    if (Int32.Parse(numericText.Text) > max)
                    {
                        numericText.Text = max.ToString();
                    }
                    else if (Int32.Parse(numericText.Text) < 0)
                    {
                        numericText.Text = "0";
                    }
                }
                catch (OverflowException)
                {
                    numericText.Text = max.ToString();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message + ex.StackTrace, "ProntoEditProfessional", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // The stored Y is chosen by box: Top for layoutNumericY1, Bottom for
                    // layoutNumericY2.
                    numericText.Text = (numericText == layoutNumericY1 ? currentCPSettings.ScrollAreaTop.Y : currentCPSettings.ScrollAreaBottom.Y).ToString();
                }


            }
            else
            {
                numericText.Text = "0";
            }

        }

        /// <summary>
        /// Mirrors SubmitScrollAreaTopXChanged for the top Y, keeping the stored top X in the new
        /// Point.
        /// </summary>
        void SubmitScrollAreaTopYChanged()
        {
            if (currentCPSettings == null)
            {
                return;
            }


            ValidatingScrollAreaY(layoutNumericY1);

            ControlPanelScrollAreaTopCommand scrollAreaTopYCommand;

            if (currentCPSettings.ScrollAreaTop.Y == Int32.Parse(layoutNumericY1.Text))
                return;

            if (submit)
            {
                scrollAreaTopYCommand = new ControlPanelScrollAreaTopCommand(currentCPSettings, new Point(currentCPSettings.ScrollAreaTop.X, Int32.Parse(layoutNumericY1.Text)));

                if (!commandManager.SubmitCommand(this, scrollAreaTopYCommand))
                {
                    scrollAreaTopYCommand.Dispose();
                    scrollAreaTopYCommand = null;

                    layoutNumericY1.Text = currentCPSettings.ScrollAreaTop.Y.ToString();
                }
            }
        }

        /// <summary>
        /// Mirrors the top X path for the bottom corner, keeping the stored bottom Y.
        /// </summary>
        void SubmitScrollAreaBottomXChanged()
        {
            if (currentCPSettings == null)
            {
                return;
            }


            ValidateScrollAreaX(layoutNumericX2);

            ControlPanelScrollAreaBottomCommand scrollAreaBottomXCommand;

            if (currentCPSettings.ScrollAreaBottom.X == Int32.Parse(layoutNumericX2.Text))
                return;

            if (submit)
            {
                scrollAreaBottomXCommand = new ControlPanelScrollAreaBottomCommand(currentCPSettings, new Point(Int32.Parse(layoutNumericX2.Text), currentCPSettings.ScrollAreaBottom.Y));

                if (!commandManager.SubmitCommand(this, scrollAreaBottomXCommand))
                {
                    scrollAreaBottomXCommand.Dispose();
                    scrollAreaBottomXCommand = null;

                    layoutNumericX2.Text = currentCPSettings.ScrollAreaBottom.X.ToString();

                }
            }


        }

        /// <summary>
        /// Bottom Y counterpart, keeping the stored bottom X in the new Point.
        /// </summary>
        void SubmitScrollAreaBottomYChanged()
        {
            if (currentCPSettings == null)
            {
                return;
            }


            ValidatingScrollAreaY(layoutNumericY2);

            ControlPanelScrollAreaBottomCommand scrollAreaBottomYCommand;

            if (currentCPSettings.ScrollAreaBottom.Y == Int32.Parse(layoutNumericY2.Text))
                return;

            if (submit)
            {
                scrollAreaBottomYCommand = new ControlPanelScrollAreaBottomCommand(currentCPSettings, new Point(currentCPSettings.ScrollAreaBottom.X, Int32.Parse(layoutNumericY2.Text)));

                if (!commandManager.SubmitCommand(this, scrollAreaBottomYCommand))
                {
                    scrollAreaBottomYCommand.Dispose();
                    scrollAreaBottomYCommand = null;

                    layoutNumericY2.Text = currentCPSettings.ScrollAreaBottom.Y.ToString();
                }
            }
        }




        /// <summary>
        /// Leaving the box is the normal moment its edit becomes a command.
        /// </summary>
        void MaskedTextBox1_Leave(object sender, EventArgs e)
        {
            SubmitScrollAreaTopXChanged();

        }

        /// <summary>
        /// Only a bare Enter counts; Enter with a modifier held gives other KeyData and is ignored.
        /// </summary>
        void MaskedTextBox1_Keydown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Enter)
            {
                // Moving focus forward among tab stops raises Leave on this box and so submits it;
                // wrap is false here.
                this.SelectNextControl(layoutNumericX1, true, true, true, false);
            }



        }

        void MaskedTextBox2_Keydown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Enter)
            {
                this.SelectNextControl(layoutNumericY1, true, true, true, false);
            }

        }

        void MaskedTextBox2_Leave(object sender, EventArgs e)
        {
            SubmitScrollAreaTopYChanged();
        }

        void MaskedTextBox3_Leave(object sender, EventArgs e)
        {
            SubmitScrollAreaBottomXChanged();
        }

        void MaskedTextBox3_Keydown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Enter)
            {
                this.SelectNextControl(layoutNumericX2, true, true, true, false);
            }
        }

        void MaskedTextBox4_Keydown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Enter)
            {
                // Unlike the other three, wrap is true, so Enter on the last box cycles focus back
                // to the start of the tab order.
                this.SelectNextControl(layoutNumericY2, true, true, true, true);
            }
        }

        void MaskedTextBox4_Leave(object sender, EventArgs e)
        {
            SubmitScrollAreaBottomYChanged();
        }



        /// <summary>
        /// The operation is matched by the strings "Undo" and "Redo"; any other value does nothing.
        /// </summary>
        void HandleUndoRedo(object sender, Zentevik.Pronto.Controls.UndoRedoEventArgs e)
        {
            if (e.curOperation.Equals("Undo"))
            {
                // The focused box's pending edit becomes a command first, so Undo reverts it
                // rather than an earlier command whose value the box would then overwrite on
                // leave.
                CommitUnsavedWork();

                if (commandManager.CanUndo)
                {
                    commandManager.Undo();
                }

            }
            else if (e.curOperation.Equals("Redo"))
            {
                // Redo commits nothing first, so a pending edit in the focused box is still
                // submitted later, when that box loses focus.
                if (commandManager.CanRedo)
                {
                    commandManager.Redo();
                }
            }
        }

        /// <summary>
        /// True except while the page itself writes model values into the boxes; the submit methods
        /// build a command only while it is true.
        /// </summary>
        bool submit = true;

    }
}
