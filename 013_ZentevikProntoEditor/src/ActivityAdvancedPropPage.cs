/*
 * Keeps a tab page's script-name and script text boxes in step with one Activity and turns edits
 * into undoable commands. RefreshPage first looks the controls up once, then, when the element
 * really changes, moves the attribute-change subscription from the old activity to the new one,
 * re-reads the active project's command manager and copies the activity's values into the boxes.
 * Edits reach the model only through SubmitScriptNameChanged and SubmitScriptChanged, which run on
 * leaving a box, on Return in the name box, before an undo, or from CommitUnsavedWork, and submit
 * a command with this page as initiator. OnActivityAttributeChanged skips notifications this page
 * started and copies the rest into the boxes, while the buttons pass file save, file reload and
 * help to shared helpers.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

using Zentevik.Pronto.Controls;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// this class is used for the extended propery page on an activity to edit its script.
    /// </summary>
    public class ActivityAdvancedPropPage : TabPage
    {
        /// <summary>
        /// Read from the active project each time RefreshPage switches to a different element, so
        /// it stays null until the first such call.
        /// </summary>
        private CommandManager commandManager = null;
        /// <summary>
        /// The activity being edited; while it is null every submit, refresh and file handler
        /// returns without doing anything.
        /// </summary>
        private Activity current = null;
        /// <summary>
        /// Set on the first RefreshPage so control lookup and handler wiring happen once and
        /// handlers are never attached twice.
        /// </summary>
        private Boolean initializeControls = false;

        private TextBoxControl activityScriptName = null;
        private ProntoScriptTextBox activityScript = null;

        public void RefreshPage(Activity element)
        {
            // Runs before the early return, so the control fields are filled even when the first
            // call passes the element already held (for example null).
            CheckAndInitializeControls();

            if (current == element)
                return;

            // Must run while current still names the old activity, or the old activity keeps
            // calling back into this page.
            UnSubscribeElementEvents();

            commandManager = SolutionManager.Instance.ActiveProject.CommandManager;

            current = element;

            // When element is null this does nothing, so the boxes keep whatever text they showed
            // before.
            RefreshControls();

            SubscribeElementEvents();
        }

        public void Reset()
        {
            // Forgetting the activity makes the next RefreshPage treat any non-null element as new
            // and reload it.
            UnSubscribeElementEvents();
            current = null;
        }

        /// <summary>
        /// This method is called when there is no mouse click event to submit the change to the
        /// textbox (for undo/redo)
        /// </summary>
        public void CommitUnsavedWork()
        {
            if (current == null)
                return;

            // At most one box can have focus, so at most one pending edit is submitted; unfocused
            // boxes already committed on Leave.
            if (activityScriptName.Focused == true)
            {
                SubmitScriptNameChanged();
                return;
            }

            if (activityScript.Focused == true)
            {
                SubmitScriptChanged();
                return;
            }
        }

        private void UnSubscribeElementEvents()
        {
            if (current == null)
                return;

            // shut off events
            current.ActivityAttributeChanged -= new EventHandler<ActivityAttributeChangeEventArgs>(OnActivityAttributeChanged);
        }

        private void SubscribeElementEvents()
        {
            if (current == null)
                return;

            // Pairs with the removal above, which works with a fresh delegate because delegates
            // with the same target and method compare equal.
            current.ActivityAttributeChanged += new EventHandler<ActivityAttributeChangeEventArgs>(OnActivityAttributeChanged);
        }

        /// <summary>
        /// Activity attribute changed notification handler. Responds to undo/redo operations from the same instance of the editor
        /// as well as changes made in another instance.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnActivityAttributeChanged(object sender, ActivityAttributeChangeEventArgs e)
        {
            // Changes this page submitted are already shown in the boxes, so only undo, redo or
            // other editors' changes are copied in.
            if (e.Initiator == this || current == null)
                return;

            // Only the flagged attributes are copied, so a script change does not overwrite
            // half-typed text in the name box, and the reverse.
            if (e.ProntoScriptNameChanged)
                activityScriptName.Text = current.ProntoScriptName;
            if (e.ProntoScriptChanged)
                activityScript.Text = current.ProntoScript;
        }


        private void CheckAndInitializeControls()
        {
            if (initializeControls)
                return;

            initializeControls = true;

            // Both boxes live inside the ActivityScriptGroup container; if a name or type does not
            // match, the as-cast yields null and wiring the events below throws.
            activityScriptName = this.Controls["ActivityScriptGroup"].Controls["ActivityScriptNameTextBox"] as TextBoxControl;
            activityScript = this.Controls["ActivityScriptGroup"].Controls["ActivityScriptTextBox"] as ProntoScriptTextBox;

            activityScriptName.Leave += new EventHandler(activityScriptNameTextBox_Leave);
            activityScriptName.KeyDown += new KeyEventHandler(activityScriptNameTextBox_KeyDown);
            activityScriptName.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(activityScriptNameTextBox_HandleUndoRedo);

            // The script box has no KeyDown handler, so it commits only when it loses focus or
            // before an undo.
            activityScript.Leave += new EventHandler(activityScriptTextBox_Leave);
            activityScript.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(activityScriptTextBox_HandleUndoRedo);

            // The buttons are direct children of the page, not of the script group.
            Button saveToFileButton = this.Controls["activityscriptSaveToFileButton"] as Button;
            Button reloadFromFileButton = this.Controls["activityscriptReloadFromFileButton"] as Button;
            Button editingHelpButton = this.Controls["activityscriptEditingHelpButton"] as Button;

            saveToFileButton.Click += new EventHandler(saveToFileButton_Click);
            reloadFromFileButton.Click += new EventHandler(reloadFromFileButton_Click);
            editingHelpButton.Click += new EventHandler(pagescriptEditingHelpButton_Click);
        }

        private void RefreshControls()
        {
            if (current == null)
                return; // cannot refresh controls

            activityScriptName.Text = current.ProntoScriptName;
            activityScript.Text = current.ProntoScript;
        }

        private void SubmitScriptNameChanged()
        {
            if (current == null)
                return; // cannot refresh controls

            // Unchanged text submits nothing, so leaving an untouched box adds no entry to the
            // undo history.
            if(current.ProntoScriptName == activityScriptName.Text)
                return; // no change

            ActivityProntoScriptNameCommand cmd = new ActivityProntoScriptNameCommand(current, activityScriptName.Text);
            // If the manager refuses the command, it is disposed and the box goes back to the
            // model value; for example, with name Main and typed text X, a refusal shows Main
            // again.
            if (!commandManager.SubmitCommand(this, cmd))
            {
                cmd.Dispose();
                cmd = null;
                // restore old value
                activityScriptName.Text = current.ProntoScriptName;
            }
        }

        private void SubmitScriptChanged()
        {
            if (current == null)
                return; // cannot refresh controls

            if (current.ProntoScript == activityScript.Text)
                return; // no change

            ActivityProntoScriptCommand cmd = new ActivityProntoScriptCommand(current, activityScript.Text);
            if (!commandManager.SubmitCommand(this, cmd))
            {
                cmd.Dispose();
                cmd = null;
                // restore old value
                activityScript.Text = current.ProntoScript;
            }
        }


        private void activityScriptNameTextBox_Leave(object sender, EventArgs e)
        {
            //submit NEW NAME
            SubmitScriptNameChanged();
        }

        private void activityScriptNameTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // submit on <RETURN>
            if (e.KeyData == Keys.Return)
                SubmitScriptNameChanged();
        }

        /// <summary>
        /// Undo first submits the typed text as its own command, then undoes it; typing B over A
        /// without leaving and pressing undo records A to B and immediately reverts to A.
        /// </summary>
        private void activityScriptNameTextBox_HandleUndoRedo(object sender, UndoRedoEventArgs e)
        {
            if (e.curOperation.Equals("Undo"))
            {
                SubmitScriptNameChanged();
                if (commandManager.CanUndo)
                    commandManager.Undo();
            }
            else if (e.curOperation.Equals("Redo"))
            {
                // Redo submits nothing first, so text typed since the last commit stays in the box
                // until focus leaves.
                if (commandManager.CanRedo)
                    commandManager.Redo();
            }
        }

        private void activityScriptTextBox_Leave(object sender, EventArgs e)
        {
            //submit NEW SCRIPT
            SubmitScriptChanged();
        }

        private void activityScriptTextBox_HandleUndoRedo(object sender, UndoRedoEventArgs e)
        {
            if (e.curOperation.Equals("Undo"))
            {
                SubmitScriptChanged();
                if (commandManager.CanUndo)
                    commandManager.Undo();
            }
            else if (e.curOperation.Equals("Redo"))
            {
                if (commandManager.CanRedo)
                    commandManager.Redo();
            }
        }

        private void SetTextSelected(object sender, EventArgs e)
        {
            NumericUpDown updown = sender as NumericUpDown;
            updown.Select(0, updown.Text.Length);
        }

        private void saveToFileButton_Click(object sender, EventArgs e)
        {
            if (current == null)
                return;  //no file to be saved

            UtilityFunctions.WriteProntoScriptElementToFile(current);
        }

        private void reloadFromFileButton_Click(object sender, EventArgs e)
        {
            if (current == null)
                return;  //no file to be reloaded

            // Reload uses the active solution's current command manager rather than the
            // commandManager field cached by RefreshPage.
            UtilityFunctions.ReadProntoScriptElementFromFile(current, SolutionManager.Instance.ActiveSolution.ActiveCommandManager);
        }

        private void pagescriptEditingHelpButton_Click(object sender, EventArgs e)
        {
            PropertiesPane.ShowProntoscriptEditingHelp();
        }
    }
}
