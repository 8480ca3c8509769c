/*
 * Edits a page's script name, script text and script repeat interval. Controls are looked up by
 * name and wired once, on the first RefreshPage. After that, an edit is turned into a page command
 * when a field is left, Return is pressed, a radio button becomes checked or undo is requested,
 * and a rejected command puts the page's stored value back into the control. Changes made to the
 * page elsewhere arrive through PageAttributeChanged and update the controls, while the submit
 * flag keeps programmatic updates from being sent back as commands.
 */
using System;
using System.Windows.Forms;
using Zentevik.Pronto.Editor.CFInterfaces;
using Zentevik.Pronto.Controls;
namespace Zentevik.Pronto.Editor
{
	public class PageAdvancedPropPage : TabPage
	{
		private CommandManager commandManager;
		private Page current;
		/// <summary>
		/// Set by CheckAndInitializeControls so that control lookup and handler wiring happen only
		/// once.
		/// </summary>
		private bool initializeControls = false;

		/// <summary>
		/// Starts false and is set by RefreshPage, so nothing is submitted before a page is
		/// attached. It is cleared by Reset and briefly while the interval display is updated.
		/// </summary>
		private bool submit = false;
		private TextBoxControl pageScriptName = null;                                                
		private RadioButton pageScriptExecuteOnce = null;
		private RadioButton PageScriptExcuteRepeat = null;
		private NumericUpDown scriptExecuteUpDown = null;
		private ProntoScriptTextBox pageScript = null;
		
		/// <summary>
		///  Method to refresh page data
		/// </summary>
		public void RefreshPage(Page element)
		{
			CheckAndInitializeControls();
			// Passing the current page again changes nothing. Otherwise the old page is
			// unsubscribed before the switch so it stops updating these controls.
			if (this.current == element)
				return;

			UnSubscribeElementEvents();
			submit = true;
			this.current = element;

			SubscribeElementEvents();
			RefreshControls();
			EnableControlsForPage(element);
		}


		/// <summary>
		/// Detaches from the page and stops submissions; the controls keep their last text.
		/// </summary>
		public void Reset()
		{
			UnSubscribeElementEvents();
			this.current = null;
			this.submit = false;
		}

		/// <summary>
		/// Submits the edit in whichever text box has focus, since its Leave handler has not run
		/// yet. Nothing happens when no page is attached.
		/// </summary>
		public void CommitUnsavedWork()
		{
			if (this.current == null)
				return;

			if (this.pageScriptName.Focused)
			{
				this.SubmitScriptNameChanged();
			}
			else if (this.pageScript.Focused) 
			{
				this.SubmitScriptChanged();
			}
		}


		/// <summary>
		/// Locked pages are read-only. The name is editable only when the page is unlocked and not
		/// an Overlay, the script box is read-only and grey when locked, and the interval box is
		/// enabled only when unlocked and Repeat is checked.
		/// </summary>
		private void EnableControlsForPage(Page page)
		{
			this.pageScriptName.Enabled   = !page.Locked && !(page.Type == PageType.Overlay);
			this.pageScriptExecuteOnce.Enabled = !page.Locked;
			this.PageScriptExcuteRepeat.Enabled   = !page.Locked;
			this.pageScript.ReadOnly			  = page.Locked;
			if (page.Locked)
				this.pageScript.BackColor			  = System.Drawing.SystemColors.Control;
			else
				this.pageScript.BackColor			  = this.pageScriptName.BackColor;

			this.scriptExecuteUpDown.Enabled = !page.Locked && this.PageScriptExcuteRepeat.Checked;
		}
    
		private void UnSubscribeElementEvents()
		{
			if (this.current == null)
				return;

			this.current.PageAttributeChanged -= new EventHandler<PageAttributeChangeEventArgs>(current_PageAttributeChanged);
		}

		private void SubscribeElementEvents()
		{
			if (this.current == null)
				return;

			this.current.PageAttributeChanged += new EventHandler<PageAttributeChangeEventArgs>(current_PageAttributeChanged);
		}

		private void current_PageAttributeChanged(object sender, PageAttributeChangeEventArgs e)
		{
			// We do not need to update controles if we initiated the change
			if (e.Initiator == this)
				return;

			Page  pageData = sender as Page;
        
			// Update the needed controles
			if (e.ProntoScriptNameChanged)
				this.pageScriptName.Text = pageData.ProntoScriptName;
			if (e.ProntoScriptChanged)
				this.pageScript.Text = pageData.ProntoScript;
			if (e.LockChanged)
				this.EnableControlsForPage(pageData);

			// Setting the radio buttons fires their CheckedChanged handlers, which must not submit
			// a new interval command for this external change.
			this.submit = false;

			if (e.ProntoScriptRepeatIntervalChanged)
				this.DisplayScriptInterval(pageData);

			this.submit = true;
		}

		/// <summary>
		/// All control handlers are attached in this one-time block. The three buttons are direct
		/// children of the page; the other controls sit inside PageScriptBox.
		/// </summary>
		private void CheckAndInitializeControls()
		{
			if (!this.initializeControls)
			{
				this.initializeControls = true;
				this.pageScriptName				  = this.Controls["PageScriptBox"].Controls["PageScriptNameTextBox"]                                     as TextBoxControl;
				this.pageScriptExecuteOnce              = this.Controls["PageScriptBox"].Controls["PageAdvPanel"].Controls["PageScriptExecuteOnceRadioButton"] as RadioButton;
                this.PageScriptExcuteRepeat             = this.Controls["PageScriptBox"].Controls["PageAdvPanel"].Controls["PageScriptExcuteRepeatRadioButton"] as RadioButton;
                this.scriptExecuteUpDown                = this.Controls["PageScriptBox"].Controls["ScriptExecuteUpDownControl"] as NumericUpDown;
                this.pageScript                    = this.Controls["PageScriptBox"].Controls["PageScriptTextBox"]                   as ProntoScriptTextBox;

                this.pageScriptName.Leave             += new EventHandler(this.PageScriptNameTextBox_Leave);
                this.pageScriptName.KeyDown           += new KeyEventHandler(this.PageScriptNameTextBox_KeyDown);
                this.pageScriptName.HandleUndoRedo    += new EventHandler<UndoRedoEventArgs>(this.PageScriptNameTextBox_HandleUndoRedo);
								
				this.pageScriptExecuteOnce.CheckedChanged       += new EventHandler(this.PageScriptExecuteOnceRadioButton_CheckedChanged);
                this.PageScriptExcuteRepeat.CheckedChanged      += new EventHandler(this.PageScriptExcuteRepeatRadioButton_CheckedChanged);
								
                this.scriptExecuteUpDown.Leave                  += new EventHandler(this.ScriptExecuteUpDownControl_Leave);
                this.scriptExecuteUpDown.KeyDown                += new KeyEventHandler(this.ScriptExecuteUpDownControl_KeyDown);
								
				this.pageScript.Leave                 += new EventHandler(this.PageScriptTextBox_Leave);
				this.pageScript.HandleUndoRedo        += new EventHandler<UndoRedoEventArgs>(this.PageScriptTextBox_HandleUndoRedo);
								
				this.scriptExecuteUpDown.Enter        += new EventHandler(this.SetTextSelected);

				// Simple buttons added as children of the controls object
				Button doSaveToFileButton = this.Controls["pagescriptSaveToFileButton"] as Button;
				Button doReloadFromFileButton = this.Controls["pagescriptReloadFromFileButton"] as Button;
				Button doHelpButton = this.Controls["pagescriptEditingHelpButton"] as Button;
				doSaveToFileButton.Click += new System.EventHandler(saveToFileButton_Click);
				doReloadFromFileButton.Click += new EventHandler(reloadFromFileButton_Click);
				doHelpButton.Click += new System.EventHandler(pagescriptEditingHelpButton_Click);
			}
		}

        private void RefreshControls()
        {
            if (this.current == null)
                return;

            // The command manager is re-read from the active project on each page switch.
            this.commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
            this.pageScriptName.Text = this.current.ProntoScriptName;
            DisplayScriptInterval(this.current);
            this.pageScript.Text = this.current.ProntoScript;
        }

        /// <summary>
        /// The interval is stored in milliseconds and shown in seconds, and zero means run once.
        /// Example: 2500 checks Repeat and shows 2.5. For zero the up-down text is left as it is.
        /// Submission is off so the radio CheckedChanged handlers do not send a command.
        /// </summary>
        private void DisplayScriptInterval(Page page)
        {
            if (this.current == null)
                return;

            this.submit = false;
            if (this.current.ProntoScriptRepeatInterval == 0)
            {
                this.pageScriptExecuteOnce.Checked = true;
            }
            else
            {
                this.PageScriptExcuteRepeat.Checked = true;
                this.scriptExecuteUpDown.Text = (this.current.ProntoScriptRepeatInterval / 1000f).ToString();
            }
            this.submit = true;
        }

        /// <summary>
        /// Sends the name only if it differs from the page's name. A rejected command restores the
        /// stored name in the box.
        /// </summary>
        private void SubmitScriptNameChanged()
        {
            if (!this.submit)
                return;
            if (this.current == null)
                return;

            if (this.current.ProntoScriptName == this.pageScriptName.Text)
                return;

            PageProntoScriptNameCommand command = new PageProntoScriptNameCommand(this.current, this.pageScriptName.Text);
            if (!this.commandManager.SubmitCommand(this, command))
            {
                command.Dispose();
                command = null;
                this.pageScriptName.Text = this.current.ProntoScriptName;
            }
        }

        /// <summary>
        /// Turns the radio choice and up-down value into a repeat-interval command: Once means 0,
        /// and Repeat means seconds times 1000, so 1.5 gives 1500. Nothing is sent when the page
        /// already holds that value, and a rejection redisplays the stored interval.
        /// </summary>
        private void ScriptExecuteTimeIntervalChanged()
        {
            // An emptied box is refilled from the control's Value so it shows a number again.
            if (this.scriptExecuteUpDown.Text == "")
            {
                this.scriptExecuteUpDown.Text = this.scriptExecuteUpDown.Value.ToString();
            }

            if (!this.submit)
                return;

            if (this.current == null)
                return;

            PageProntoScriptRepeatIntervalCommand command;
            if (this.pageScriptExecuteOnce.Checked)
            {
                if (this.current.ProntoScriptRepeatInterval == 0)
                    return;

                command = new PageProntoScriptRepeatIntervalCommand(this.current, 0);
            }
            else
            {
                if ((int)(this.current.ProntoScriptRepeatInterval) == (this.scriptExecuteUpDown.Value * 1000))
                    return;
                
                command = new PageProntoScriptRepeatIntervalCommand(this.current, (int)(this.scriptExecuteUpDown.Value * 1000));
            }

            if (!this.commandManager.SubmitCommand(this, command))
            {
                command.Dispose();
                command = null;
                this.DisplayScriptInterval(this.current);
            }
        }

        /// <summary>
        /// Works like the name submission: only a changed script is sent, and a rejection restores
        /// the stored text.
        /// </summary>
        private void SubmitScriptChanged()
        {
            if (!this.submit)
                return;

            if (this.current == null)
                return;

            if (this.current.ProntoScript == this.pageScript.Text)
                return;

            PageProntoScriptCommand command = new PageProntoScriptCommand(this.current, this.pageScript.Text);
            if (!this.commandManager.SubmitCommand(this, command))
            {
                command.Dispose();
                command = null;
                this.pageScript.Text = this.current.ProntoScript;
            }
        }

        private void PageScriptNameTextBox_Leave(object sender, System.EventArgs e)
        {
            this.SubmitScriptNameChanged();
        }

        private void PageScriptNameTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == System.Windows.Forms.Keys.Return)
            {
                this.SubmitScriptNameChanged();
            }
        }

        /// <summary>
        /// Pending text is submitted first so that the typed change becomes a command before Undo
        /// runs.
        /// </summary>
        private void PageScriptNameTextBox_HandleUndoRedo(object sender, UndoRedoEventArgs e)
        {
            if (e.curOperation.Equals("Undo"))
            {
                this.SubmitScriptNameChanged();
                if (this.commandManager.CanUndo)
                    this.commandManager.Undo();
            }
            else
            {
                if (e.curOperation.Equals("Redo"))
                    if (this.commandManager.CanRedo)
                        this.commandManager.Redo();
            }
        }

        /// <summary>
        /// Switching radio buttons fires CheckedChanged on both of them. Only the one becoming
        /// checked acts, so a single interval submission is made.
        /// </summary>
        private void PageScriptExecuteOnceRadioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            if ((sender as RadioButton).Checked)
            {
                this.scriptExecuteUpDown.Enabled = false;
                ScriptExecuteTimeIntervalChanged();
            }
        }

        private void PageScriptExcuteRepeatRadioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            if ((sender as RadioButton).Checked)
            {
                this.scriptExecuteUpDown.Enabled = true;
                ScriptExecuteTimeIntervalChanged();
            }            
        }

        private void ScriptExecuteUpDownControl_Leave(object sender, System.EventArgs e)
        {
            ScriptExecuteTimeIntervalChanged();
        }

        private void ScriptExecuteUpDownControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == System.Windows.Forms.Keys.Return)
            {
                ScriptExecuteTimeIntervalChanged();
            }
        }

        private void PageScriptTextBox_Leave(object sender, System.EventArgs e)
        {
            this.SubmitScriptChanged();
        }

        private void PageScriptTextBox_HandleUndoRedo(object sender, UndoRedoEventArgs e)
        {
            if (e.curOperation.Equals("Undo"))
            {
                this.SubmitScriptChanged();
                if (this.commandManager.CanUndo)
                    this.commandManager.Undo();
            }
            else
            {
                if (e.curOperation.Equals("Redo"))
                    if (this.commandManager.CanRedo)
                        this.commandManager.Redo();
            }
        }

        /// <summary>
        /// Selects the whole value on entry so that typing replaces it.
        /// </summary>
        private void SetTextSelected(object sender, EventArgs e)
        {
            NumericUpDown nUpDn = sender as NumericUpDown;
            nUpDn.Select(0, nUpDn.Text.Length);
        }

		private void saveToFileButton_Click( object sender, EventArgs e)
		{
			if (current == null)
				return;

			// The page is passed through its ICfProntoScriptElement interface to the shared file
			// helpers.
			UtilityFunctions.WriteProntoScriptElementToFile((ICfProntoScriptElement) current);
		}

		private void reloadFromFileButton_Click(object sender, EventArgs e)
		{
			if (current == null)
				return;

			// Reloading uses the active solution's command manager rather than the commandManager
			// field.
			UtilityFunctions.ReadProntoScriptElementFromFile((ICfProntoScriptElement)current, SolutionManager.Instance.ActiveSolution.ActiveCommandManager);
		}

		private void pagescriptEditingHelpButton_Click (object sender, EventArgs e)
		{
            PropertiesPane.ShowProntoscriptEditingHelp();
		}
	}
}
