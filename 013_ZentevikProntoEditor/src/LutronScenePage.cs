/*
 * Edits the twelve scene names of a Lutron lighting activity through a tab page of text boxes, and
 * keeps the boxes and the activity in step in both directions. RefreshPage binds the page to an
 * activity. It moves the change-event subscription from the old activity to the new one, finds the
 * text boxes by name on first use, and copies the scene names into them. Edits flow back when a
 * box loses focus, or when Return moves focus on, through SubmitSceneCommand. That method wraps
 * the new name in a command and submits it to the active project's command manager. Changes made
 * elsewhere arrive through the activity's attribute-change event and rewrite the boxes, while
 * CommitUnsavedWork and Reset let the host flush a pending edit or detach the page.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Zentevik.Pronto.Controls;

//This file contains editor codes for lutronLightingActivity

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Provides editing for Lutron Scene Settings
    /// </summary>
    public class LutronScenePage : TabPage
    {
        // Monitored repository

        private CommandManager commandManager;

        // Monitored activity
        private LutronLightingActivity current;

        /// <summary>
        /// Set once the text box fields have been looked up and wired; every text box field stays
        /// null until the first RefreshPage call runs CheckAndInitializeControls.
        /// </summary>
        private bool initializeControls;

        /// <summary>
        /// One box per scene name. The number after ID is not the scene index: the Page1 boxes ID6
        /// to ID10 hold indexes 5 to 9, and ID16 and ID17 hold indexes 10 and 11 (command numbers
        /// 11 and 12).
        /// </summary>
        private TextBoxControl lutronScenePage1ID6TextBox;
        private TextBoxControl lutronScenePage1ID7TextBox;
        private TextBoxControl lutronScenePage1ID8TextBox;
        private TextBoxControl lutronScenePage1ID9TextBox;
        private TextBoxControl lutronScenePage1ID10TextBox;
        private TextBoxControl lutronScenePage1ID16TextBox;
        private TextBoxControl lutronScenePage1ID17TextBox;
        /// <summary>
        /// Page2 boxes ID1 to ID5 hold scene indexes 0 to 4, which are command numbers 1 to 5.
        /// </summary>
        private TextBoxControl lutronScenePage2ID1TextBox;
        private TextBoxControl lutronScenePage2ID2TextBox;
        private TextBoxControl lutronScenePage2ID3TextBox;
        private TextBoxControl lutronScenePage2ID4TextBox;
        private TextBoxControl lutronScenePage2ID5TextBox;
        /// <summary>
        /// Page2ID16 and Page2ID17 show the same scenes as Page1ID16 and Page1ID17. This class only
        /// writes to them and wires no handlers to them, so text typed into these two boxes is not
        /// submitted by this class.
        /// </summary>
        private TextBoxControl lutronScenePage2ID16TextBox;
        private TextBoxControl lutronScenePage2ID17TextBox;
        /// <summary>
        /// Initializes a new instance of the <see cref="LutronScenePage"/> class.
        /// </summary>
        public LutronScenePage()
        {
        }

        #region Public Methodss

        /// <summary>
        /// Observed object
        /// </summary>
        /// <param name="activity">The activity.</param>
        public void RefreshPage(Activity activity)
        {
            // A null activity, or one that is not a LutronLightingActivity, becomes null here, and
            // that leaves the page bound to nothing.
            LutronLightingActivity newActivity = activity as LutronLightingActivity;
            // Rebinding the same activity returns at once. The boxes are not rewritten, the
            // command manager is not re-read, and the same handler is not subscribed a second
            // time.
            if (current == newActivity) return;
            // This must run before current is replaced, because the unsubscribe helper removes the
            // handler from whatever current holds.
            UnSubscribeToPrevElementEvents();
            current = newActivity;
            SubscribeToLutronSceneSettingsEvents();
            
            // The name lookup and handler wiring run only on the first refresh; later refreshes
            // reuse the stored references.
            if (initializeControls == false)
            {
                CheckAndInitializeControls();
            }
            
            // Re-read on each rebinding so that commands go to whichever project is active at that
            // moment. It is fetched even when the new activity is null.
            commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
            if (current == null) return;
            Collection<LutronLightingActivityScene> aScenes = current.GetScenes();
            // Index mapping: 0 to 4 go to Page2 boxes ID1 to ID5, 5 to 9 go to Page1 boxes ID6 to
            // ID10, and 10 and 11 go to both the ID16 and ID17 pairs. When the collection is
            // non-empty, all twelve indexes from 0 to 11 are read.
            if (aScenes.Count > 0)
            {
                lutronScenePage2ID1TextBox.Text = aScenes[0].Name;
                lutronScenePage2ID2TextBox.Text = aScenes[1].Name;
                lutronScenePage2ID3TextBox.Text = aScenes[2].Name;
                lutronScenePage2ID4TextBox.Text = aScenes[3].Name;
                lutronScenePage2ID5TextBox.Text = aScenes[4].Name;
                lutronScenePage1ID6TextBox.Text = aScenes[5].Name;
                lutronScenePage1ID7TextBox.Text = aScenes[6].Name;
                lutronScenePage1ID8TextBox.Text = aScenes[7].Name;
                lutronScenePage1ID9TextBox.Text = aScenes[8].Name;
                lutronScenePage1ID10TextBox.Text = aScenes[9].Name;
                lutronScenePage1ID16TextBox.Text = aScenes[10].Name;
                lutronScenePage1ID17TextBox.Text = aScenes[11].Name;
                lutronScenePage2ID16TextBox.Text = aScenes[10].Name;
                lutronScenePage2ID17TextBox.Text = aScenes[11].Name;
            }

        }

        /// <summary>
        /// Commit unsaved work
        /// </summary>
        public void CommitUnsavedWork()
        {
            // current is only set by RefreshPage, which also initializes the controls, so passing
            // this check means the text box fields have been looked up.
            if (current == null) return;

            Collection<LutronLightingActivityScene> aScenes = current.GetScenes();
            
            if (aScenes == null) return;
            // Leaving a box submits its text, so only the box that still has focus can hold an
            // unsubmitted edit. Only that one box is checked, and it is submitted only when its
            // text differs from the stored name.
            if (lutronScenePage2ID1TextBox.Focused)
            {
                if (lutronScenePage2ID1TextBox.Text != aScenes[0].Name)
                {
                    SubmitSceneCommand(lutronScenePage2ID1TextBox);
                }
            }
            else if (lutronScenePage2ID2TextBox.Focused)
            {
                if (lutronScenePage2ID2TextBox.Text != aScenes[1].Name)
                {
                    SubmitSceneCommand(lutronScenePage2ID2TextBox);
                }
            }
            else if (lutronScenePage2ID3TextBox.Focused)
            {
                if (lutronScenePage2ID3TextBox.Text != aScenes[2].Name)
                {
                    SubmitSceneCommand(lutronScenePage2ID3TextBox);
                }
            }
            else if (lutronScenePage2ID4TextBox.Focused)
            {
                if (lutronScenePage2ID4TextBox.Text != aScenes[3].Name)
                {
                    SubmitSceneCommand(lutronScenePage2ID4TextBox);
                }
            }
            else if (lutronScenePage2ID5TextBox.Focused)
            {
                if (lutronScenePage2ID5TextBox.Text != aScenes[4].Name)
                {
                    SubmitSceneCommand(lutronScenePage2ID5TextBox);
                }
            }
            else if (lutronScenePage1ID6TextBox.Focused)
            {
                // Example: if Page1ID6 has focus and its text differs from aScenes[5].Name, that
                // box alone is submitted, and SubmitSceneCommand sends it as scene number 6.
                if (lutronScenePage1ID6TextBox.Text != aScenes[5].Name)
                {
                    SubmitSceneCommand(lutronScenePage1ID6TextBox);
                }
            }
            else if (lutronScenePage1ID7TextBox.Focused)
            {
                if (lutronScenePage1ID7TextBox.Text != aScenes[6].Name)
                {
                    SubmitSceneCommand(lutronScenePage1ID7TextBox);
                }
            }
            else if (lutronScenePage1ID8TextBox.Focused)
            {
                if (lutronScenePage1ID8TextBox.Text != aScenes[7].Name)
                {
                    SubmitSceneCommand(lutronScenePage1ID8TextBox);
                }
            }
            else if (lutronScenePage1ID9TextBox.Focused)
            {
                if (lutronScenePage1ID9TextBox.Text != aScenes[8].Name)
                {
                    SubmitSceneCommand(lutronScenePage1ID9TextBox);
                }
            }
            else if (lutronScenePage1ID10TextBox.Focused)
            {
                if (lutronScenePage1ID10TextBox.Text != aScenes[9].Name)
                {
                    SubmitSceneCommand(lutronScenePage1ID10TextBox);
                }
            }
            else if (lutronScenePage1ID16TextBox.Focused)
            {
                if (lutronScenePage1ID16TextBox.Text != aScenes[10].Name)
                {
                    SubmitSceneCommand(lutronScenePage1ID16TextBox);
                }
            }
            else if (lutronScenePage1ID17TextBox.Focused)
            {
                if (lutronScenePage1ID17TextBox.Text != aScenes[11].Name)
                {
                    SubmitSceneCommand(lutronScenePage1ID17TextBox);
                }
            }
        }

        /// <summary>
        /// Handles the HandleUndoRedo event of each editable box. curOperation is matched exactly
        /// against "Undo" and "Redo", and any other value does nothing.
        /// </summary>
        public void HandleUnoRedo(object sender, UndoRedoEventArgs e)
        {
            if (e.curOperation.Equals("Undo"))
            {
                // CanUndo is checked first, so with nothing to undo, pending text in the focused
                // box is not committed here either.
                if (commandManager.CanUndo)
                {
                    // Pending text is submitted as a command first. The undo that follows then
                    // acts on a history that includes the edit being typed, instead of leaving
                    // that text in the box unsubmitted.
                    CommitUnsavedWork();
                    commandManager.Undo();
                }
            }
            else if (e.curOperation.Equals("Redo"))
            {
                // Redo does not commit pending text first.
                if (commandManager.CanRedo)
                    commandManager.Redo();
            }
        }

        /// <summary>
        /// Sets the page to an uninitialized state
        /// </summary> 
        public void Reset()
        {
            // Detaching before clearing current stops the old activity from calling into this
            // page. Because current is then null, the next RefreshPage binds again even when it is
            // given the same activity.
            UnSubscribeToPrevElementEvents();
            current = null;
        }


        #endregion

        #region Private Methods
        /// <summary>
        /// Pairs with UnSubscribeToPrevElementEvents. RefreshPage calls it only after current has
        /// been assigned the new activity.
        /// </summary>
        private void SubscribeToLutronSceneSettingsEvents()
        {
            if (current == null) return;
            // Monitor the Lutron-settings change events so we can keep up to date
            current.LutronActivityAttributeChanged +=
                lutron_lutronSettingsChanged;
        }

        /// <summary>
        /// Removes the handler from the activity currently held, so callers must run it before they
        /// overwrite current.
        /// </summary>
        private void UnSubscribeToPrevElementEvents()
        {
            if (current == null) return;
            // Stop monitoring the Lutron-settings change events so we
            // don't accidentally update any old ones if we accidentally make changes
            current.LutronActivityAttributeChanged -=
                lutron_lutronSettingsChanged;
        }

        /// <summary>
        /// Refreshes the boxes when the bound activity reports a change. Only scene-name changes
        /// are acted on; other attribute changes are ignored.
        /// </summary>
        private void lutron_lutronSettingsChanged(object sender,
            LutronActivityAttributeChangeEventArgs e)
        {
            // The UI is the originator of this change, so no point in updating ourselves

            if (e.Initiator == this)
                return;
            // Names are read from the activity that raised the event, not from current.
            LutronLightingActivity _activity = sender as LutronLightingActivity;
            Collection<LutronLightingActivityScene> aScenes = null;

            if (e.SceneNameChanged)
            {
                aScenes = _activity.GetScenes();
                // Same index-to-box mapping as RefreshPage, including the duplicate writes of
                // indexes 10 and 11 to the two mirror boxes.
                if (aScenes.Count > 0)
                {
                    lutronScenePage2ID1TextBox.Text = aScenes[0].Name;
                    lutronScenePage2ID2TextBox.Text = aScenes[1].Name;
                    lutronScenePage2ID3TextBox.Text = aScenes[2].Name;
                    lutronScenePage2ID4TextBox.Text = aScenes[3].Name;
                    lutronScenePage2ID5TextBox.Text = aScenes[4].Name;
                    lutronScenePage1ID6TextBox.Text = aScenes[5].Name;
                    lutronScenePage1ID7TextBox.Text = aScenes[6].Name;
                    lutronScenePage1ID8TextBox.Text = aScenes[7].Name;
                    lutronScenePage1ID9TextBox.Text = aScenes[8].Name;
                    lutronScenePage1ID10TextBox.Text = aScenes[9].Name;
                    lutronScenePage1ID16TextBox.Text = aScenes[10].Name;
                    lutronScenePage1ID17TextBox.Text = aScenes[11].Name;
                    lutronScenePage2ID16TextBox.Text = aScenes[10].Name;
                    lutronScenePage2ID17TextBox.Text = aScenes[11].Name;
                }
            }
        }

        /// <summary>
        /// Finds the fourteen boxes by control name inside the two group boxes, then wires handlers
        /// to twelve of them.
        /// </summary>
        private void CheckAndInitializeControls()
        {
            if (!initializeControls)
            {
                // The flag is also checked by RefreshPage. Setting it here limits the wiring to
                // one run, so no handler is attached twice.
                initializeControls = true;

                // Page2 boxes are looked up in LutronScenesGroupBox2 and Page1 boxes in
                // LutronScenesGroupBox1. The as cast yields null if a found control is not a
                // TextBoxControl.
                lutronScenePage2ID1TextBox = this.Controls["LutronScenesGroupBox2"].Controls["LutronScenePage2ID1TextBox"] as TextBoxControl;
                lutronScenePage2ID2TextBox = this.Controls["LutronScenesGroupBox2"].Controls["LutronScenePage2ID2TextBox"] as TextBoxControl;
                lutronScenePage2ID3TextBox = this.Controls["LutronScenesGroupBox2"].Controls["LutronScenePage2ID3TextBox"] as TextBoxControl;
                lutronScenePage2ID4TextBox = this.Controls["LutronScenesGroupBox2"].Controls["LutronScenePage2ID4TextBox"] as TextBoxControl;
                lutronScenePage2ID5TextBox = this.Controls["LutronScenesGroupBox2"].Controls["LutronScenePage2ID5TextBox"] as TextBoxControl;
                lutronScenePage1ID6TextBox = this.Controls["LutronScenesGroupBox1"].Controls["LutronScenePage1ID6TextBox"] as TextBoxControl;
                lutronScenePage1ID7TextBox = this.Controls["LutronScenesGroupBox1"].Controls["LutronScenePage1ID7TextBox"] as TextBoxControl;
                lutronScenePage1ID8TextBox = this.Controls["LutronScenesGroupBox1"].Controls["LutronScenePage1ID8TextBox"] as TextBoxControl;
                lutronScenePage1ID9TextBox = this.Controls["LutronScenesGroupBox1"].Controls["LutronScenePage1ID9TextBox"] as TextBoxControl;
                lutronScenePage1ID10TextBox = this.Controls["LutronScenesGroupBox1"].Controls["LutronScenePage1ID10TextBox"] as TextBoxControl;
                lutronScenePage1ID16TextBox = this.Controls["LutronScenesGroupBox1"].Controls["LutronScenePage1ID16TextBox"] as TextBoxControl;
                lutronScenePage1ID17TextBox = this.Controls["LutronScenesGroupBox1"].Controls["LutronScenePage1ID17TextBox"] as TextBoxControl;
                lutronScenePage2ID16TextBox = this.Controls["LutronScenesGroupBox2"].Controls["LutronScenePage2ID16TextBox"] as TextBoxControl;
                lutronScenePage2ID17TextBox = this.Controls["LutronScenesGroupBox2"].Controls["LutronScenePage2ID17TextBox"] as TextBoxControl;

                // Each editable box gets three handlers: Return moves focus on, Leave submits the
                // name, and the box's undo/redo event goes to HandleUnoRedo. Page2ID16 and
                // Page2ID17 get none of these.
                lutronScenePage1ID16TextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LutronScenePage1ID16TextBox_KeyDown);
                lutronScenePage1ID16TextBox.Leave += new System.EventHandler(this.LutronScenePage1ID16TextBox_Leave);
                lutronScenePage1ID16TextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUnoRedo);
                lutronScenePage1ID17TextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LutronScenePage1ID17TextBox_KeyDown);
                lutronScenePage1ID17TextBox.Leave += new System.EventHandler(this.LutronScenePage1ID17TextBox_Leave);
                lutronScenePage1ID17TextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUnoRedo);
                lutronScenePage1ID6TextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LutronScenePage1ID6TextBox_KeyDown);
                lutronScenePage1ID6TextBox.Leave += new System.EventHandler(this.LutronScenePage1ID6TextBox_Leave);
                lutronScenePage1ID6TextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUnoRedo);
                lutronScenePage1ID7TextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LutronScenePage1ID7TextBox_KeyDown);
                lutronScenePage1ID7TextBox.Leave += new System.EventHandler(this.LutronScenePage1ID7TextBox_Leave);
                lutronScenePage1ID7TextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUnoRedo);
                lutronScenePage1ID8TextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LutronScenePage1ID8TextBox_KeyDown);
                lutronScenePage1ID8TextBox.Leave += new System.EventHandler(this.LutronScenePage1ID8TextBox_Leave);
                lutronScenePage1ID8TextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUnoRedo);
                lutronScenePage1ID9TextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LutronScenePage1ID9TextBox_KeyDown);
                lutronScenePage1ID9TextBox.Leave += new System.EventHandler(this.LutronScenePage1ID9TextBox_Leave);
                lutronScenePage1ID9TextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUnoRedo);
                lutronScenePage1ID10TextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LutronScenePage1ID10TextBox_KeyDown);
                lutronScenePage1ID10TextBox.Leave += new System.EventHandler(this.LutronScenePage1ID10TextBox_Leave);
                lutronScenePage1ID10TextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUnoRedo);
                lutronScenePage2ID1TextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LutronScenePage2ID1TextBox_KeyDown);
                lutronScenePage2ID1TextBox.Leave += new System.EventHandler(this.LutronScenePage2ID1TextBox_Leave);
                lutronScenePage2ID1TextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUnoRedo);
                lutronScenePage2ID2TextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LutronScenePage2ID2TextBox_KeyDown);
                lutronScenePage2ID2TextBox.Leave += new System.EventHandler(this.LutronScenePage2ID2TextBox_Leave);
                lutronScenePage2ID2TextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUnoRedo);
                lutronScenePage2ID3TextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LutronScenePage2ID3TextBox_KeyDown);
                lutronScenePage2ID3TextBox.Leave += new System.EventHandler(this.LutronScenePage2ID3TextBox_Leave);
                lutronScenePage2ID3TextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUnoRedo);
                lutronScenePage2ID4TextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LutronScenePage2ID4TextBox_KeyDown);
                lutronScenePage2ID4TextBox.Leave += new System.EventHandler(this.LutronScenePage2ID4TextBox_Leave);
                lutronScenePage2ID4TextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUnoRedo);
                lutronScenePage2ID5TextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LutronScenePage2ID5TextBox_KeyDown);
                lutronScenePage2ID5TextBox.Leave += new System.EventHandler(this.LutronScenePage2ID5TextBox_Leave);
                lutronScenePage2ID5TextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUnoRedo);
            }
        }
        #endregion

        #region Scene Names

        /// <summary>
        /// Turns the text of one box into a rename command. The box is identified by reference,
        /// which gives a 1-based scene number from 1 to 12, one more than the collection index its
        /// text is compared against. If the text is unchanged, the method returns without creating
        /// a command.
        /// </summary>
        private void SubmitSceneCommand(object sender)
        {
            if (current == null) return;

            Collection<LutronLightingActivityScene> aScenes = current.GetScenes();
            
            // With no scenes there is nothing to rename, and the indexed reads below are never
            // reached.
            if (aScenes == null || aScenes.Count == 0) return;
            aScenes = current.GetScenes();
            int index = 1;
            if ((sender as TextBoxControl) == lutronScenePage2ID1TextBox)
            {
                if ((sender as TextBoxControl).Text == aScenes[0].Name) return;
                index = 1;
            }
            else if ((sender as TextBoxControl) == lutronScenePage2ID2TextBox)
            {
                if ((sender as TextBoxControl).Text == aScenes[1].Name) return;
                index = 2;
            }
            else if ((sender as TextBoxControl) == lutronScenePage2ID3TextBox)
            {
                if ((sender as TextBoxControl).Text == aScenes[2].Name) return;
                index = 3;
            }
             else if ((sender as TextBoxControl) == lutronScenePage2ID4TextBox)
            {
                if ((sender as TextBoxControl).Text == aScenes[3].Name) return;
                index = 4;
            }
            else if ((sender as TextBoxControl) == lutronScenePage2ID5TextBox)
            {
                if ((sender as TextBoxControl).Text == aScenes[4].Name) return;
                index = 5;
            }
            else if ((sender as TextBoxControl) == lutronScenePage1ID6TextBox)
            {
                if ((sender as TextBoxControl).Text == aScenes[5].Name) return;
                index = 6;
            }
            else if ((sender as TextBoxControl) == lutronScenePage1ID7TextBox)
            {
                if ((sender as TextBoxControl).Text == aScenes[6].Name) return;
                index = 7;
            }
             else if ((sender as TextBoxControl) == lutronScenePage1ID8TextBox)
            {
                if ((sender as TextBoxControl).Text == aScenes[7].Name) return;
                index = 8;
            }
             else if ((sender as TextBoxControl) == lutronScenePage1ID9TextBox)
            {
                if ((sender as TextBoxControl).Text == aScenes[8].Name) return;
                index = 9;
            }
            else if ((sender as TextBoxControl) == lutronScenePage1ID10TextBox)
            {
                if ((sender as TextBoxControl).Text == aScenes[9].Name) return;
                index = 10;
            }
            else if ((sender as TextBoxControl) == lutronScenePage1ID16TextBox)
            {
                if ((sender as TextBoxControl).Text == aScenes[10].Name) return;
                // Example: for Page1ID16 the text is compared with aScenes[10].Name, and the
                // command number is 11, which also selects the mirror update after a successful
                // submit.
                index = 11;
            }
            else if ((sender as TextBoxControl) == lutronScenePage1ID17TextBox)
            {
                if ((sender as TextBoxControl).Text == aScenes[11].Name) return;
                index = 12;
            }
            
            // The command receives the bound activity, the 1-based scene number as a uint, and the
            // new text.
            LutronActivitySceneNameCommand cmd =
                new LutronActivitySceneNameCommand(
                    current,
                    (uint)index,
                    (sender as TextBoxControl).Text);

            // If the manager refuses the command, the command is disposed and the box is reset to
            // the stored name at index minus one. For example, scene number 3 restores
            // aScenes[2].Name.
            if (commandManager.SubmitCommand(this, cmd) == false)
            {
                cmd.Dispose();
                cmd = null;
                (sender as TextBoxControl).Text = aScenes[index - 1].Name;
            }
            else
            {
                // On success, the Page2 mirror box of scene 11 or 12 is set to the same text,
                // because the rename event from this page may not refresh it.
                if (index == 11) lutronScenePage2ID16TextBox.Text = (sender as TextBoxControl).Text;
                if (index == 12) lutronScenePage2ID17TextBox.Text = (sender as TextBoxControl).Text;
            }

        }

        /// <summary>
        /// Return moves focus to the next tab stop, looking into nested containers and without
        /// wrapping. The Leave event that follows then submits the name.
        /// </summary>
        private void LutronScenePage1ID16TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                SelectNextControl(sender as TextBoxControl, true, true, true, false);
            }
        }

        /// <summary>
        /// Leaving the box submits its text; SubmitSceneCommand ignores text that matches the
        /// stored name.
        /// </summary>
        private void LutronScenePage1ID16TextBox_Leave(object sender, EventArgs e)
        {
            SubmitSceneCommand(sender);
        }

        /// <summary>
        /// Same Return handling as Page1ID16, here for the box that holds scene number 12.
        /// </summary>
        private void LutronScenePage1ID17TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                SelectNextControl(sender as TextBoxControl, true, true, true, false);
            }
        }

        /// <summary>
        /// Submits scene number 12 and, on success, copies the text into Page2ID17.
        /// </summary>
        private void LutronScenePage1ID17TextBox_Leave(object sender, EventArgs e)
        {
            SubmitSceneCommand(sender);
        }

        /// <summary>
        /// Submits scene number 6, which is compared against aScenes[5].
        /// </summary>
        private void LutronScenePage1ID6TextBox_Leave(object sender, EventArgs e)
        {
            SubmitSceneCommand(sender);
        }

        private void LutronScenePage1ID6TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                SelectNextControl(sender as TextBoxControl, true, true, true, false);
            }
        }

        /// <summary>
        /// Submits scene number 7, which is compared against aScenes[6].
        /// </summary>
        private void LutronScenePage1ID7TextBox_Leave(object sender, EventArgs e)
        {
            SubmitSceneCommand(sender);
        }

        private void LutronScenePage1ID7TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                SelectNextControl(sender as TextBoxControl, true, true, true, false);
            }
        }

        /// <summary>
        /// Submits scene number 8, which is compared against aScenes[7].
        /// </summary>
        private void LutronScenePage1ID8TextBox_Leave(object sender, EventArgs e)
        {
            SubmitSceneCommand(sender);
        }

        private void LutronScenePage1ID8TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                SelectNextControl(sender as TextBoxControl, true, true, true, false);
            }
        }

        /// <summary>
        /// Submits scene number 9, which is compared against aScenes[8].
        /// </summary>
        private void LutronScenePage1ID9TextBox_Leave(object sender, EventArgs e)
        {
            SubmitSceneCommand(sender);
        }

        private void LutronScenePage1ID9TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                SelectNextControl(sender as TextBoxControl, true, true, true, false);
            }
        }

        /// <summary>
        /// Submits scene number 10, which is compared against aScenes[9].
        /// </summary>
        private void LutronScenePage1ID10TextBox_Leave(object sender, EventArgs e)
        {
            SubmitSceneCommand(sender);
        }

        private void LutronScenePage1ID10TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                SelectNextControl(sender as TextBoxControl, true, true, true, false);
            }
        }

        /// <summary>
        /// Submits scene number 1, which is compared against aScenes[0].
        /// </summary>
        private void LutronScenePage2ID1TextBox_Leave(object sender, EventArgs e)
        {
            SubmitSceneCommand(sender);
        }

        private void LutronScenePage2ID1TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                SelectNextControl(sender as TextBoxControl, true, true, true, false);
            }
        }

        /// <summary>
        /// Submits scene number 2, which is compared against aScenes[1].
        /// </summary>
        private void LutronScenePage2ID2TextBox_Leave(object sender, EventArgs e)
        {
            SubmitSceneCommand(sender);
        }

        private void LutronScenePage2ID2TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                SelectNextControl(sender as TextBoxControl, true, true, true, false);
            }
        }

        /// <summary>
        /// Submits scene number 3, which is compared against aScenes[2].
        /// </summary>
        private void LutronScenePage2ID3TextBox_Leave(object sender, EventArgs e)
        {
            SubmitSceneCommand(sender);
        }

        private void LutronScenePage2ID3TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                SelectNextControl(sender as TextBoxControl, true, true, true, false);
            }
        }

        /// <summary>
        /// Submits scene number 4, which is compared against aScenes[3].
        /// </summary>
        private void LutronScenePage2ID4TextBox_Leave(object sender, EventArgs e)
        {
            SubmitSceneCommand(sender);
        }

        private void LutronScenePage2ID4TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                SelectNextControl(sender as TextBoxControl, true, true, true, false);
            }
        }

        /// <summary>
        /// Submits scene number 5, which is compared against aScenes[4].
        /// </summary>
        private void LutronScenePage2ID5TextBox_Leave(object sender, EventArgs e)
        {
            SubmitSceneCommand(sender);
        }

        /// <summary>
        /// Like the other Return handlers, wrap is false here. If the box is the last tab stop,
        /// Return leaves focus where it is, so no Leave fires, and the text waits for a later focus
        /// change or for CommitUnsavedWork.
        /// </summary>
        private void LutronScenePage2ID5TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                SelectNextControl(sender as TextBoxControl, true, true, true, false);
            }
        }


        #endregion
    }
}
