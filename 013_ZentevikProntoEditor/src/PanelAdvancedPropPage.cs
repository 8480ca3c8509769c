/*
 * Shows and edits the script name of whichever element is currently selected: a panel, button,
 * hard key, macro, macro category or macro activity. Each RefreshPage overload clears the other
 * element fields, sets the type tag, detaches from the old element's change event and re-reads the
 * name into one text box found by control name. Edits become commands sent to the active project's
 * command manager when the box loses focus, on Return, or before an undo. Change events raised by
 * other parts of the program write the new name back into the box.
 */
namespace Zentevik.Pronto.Editor
{
    using System;
    using System.Windows.Forms;
    using System.ComponentModel;

    using Zentevik.Pronto.Controls;

    /// <summary>
    /// User control to display propeties for selected panel or button.
    /// </summary>
    public class PanelAdvancedPropPage : TabPage
    {
        /// <summary>
        /// Taken from the active project on every RefreshPage call, so submissions always go to the
        /// project that was active when the element was selected.
        /// </summary>
        private CommandManager commandManager;
        private ButtonItem button = null;
        private PanelItem panel = null;
        private HardKey hardKey = null;
        private MacroActivity macroActivity = null;
        private MacroCategory macroCategory = null;
        private Macro macro = null;
        private Zentevik.Pronto.Controls.TextBoxControl scriptName = null;
        /// <summary>
        /// Selects which element field the switches read. Reset leaves it at its last value while
        /// nulling the fields, so code that switches on it must tolerate a null element.
        /// </summary>
        private ElementType type;
        /// <summary>
        /// Set once CheckAndInitializeControls has looked up the text box and hooked its events, so
        /// the handlers are attached only one time.
        /// </summary>
        private bool initializeControls = false;

        public void RefreshPage(PanelItem item)
        {
            // Runs before any other step because RefreshControls and the event handlers write to
            // scriptName, which stays null until this lookup.
            CheckAndInitializeControls();

            // Selecting the same panel again keeps the current subscription and leaves the text
            // box as typed.
            if (this.panel == item)
            {
                return;
            }

            // Must run while type and panel still describe the previous element, since
            // UnSubscribeElementEvents detaches from whichever field the old type selects.
            UnSubscribeElementEvents();

            this.button = null;
            this.hardKey = null;
            this.macro = null;
            this.macroCategory = null;
            this.macroActivity = null;

            this.panel = item;
            this.type = ElementType.PanelItem;
            this.commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
            RefreshControls();
            // Subscribes only after the field and type are set, so the handler is attached to the
            // new element.
            SubscribeElementEvents();
        }

        /// <summary>
        /// Unlike the other overloads, this one has no same-element check, so selecting the current
        /// button again re-reads its name and detaches and re-attaches its handler.
        /// </summary>
        public void RefreshPage(ButtonItem element)
        {
            CheckAndInitializeControls();

            UnSubscribeElementEvents();

            this.panel = null;
            this.hardKey = null;
            this.macro = null;
            this.macroCategory = null;
            this.macroActivity = null;

            this.button = element;
            this.type = ElementType.ButtonItem;
            this.commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
            RefreshControls();
            SubscribeElementEvents();
        }

        /// <summary>
        /// Sets the name and disables the page's controls through RefreshControls. No change
        /// handler is attached for hard keys, and UnSubscribeElementEvents has no case for them.
        /// </summary>
        public void RefreshPage(HardKey element)
        {
            CheckAndInitializeControls();

            if (this.hardKey == element)
            {
                return;
            }

            UnSubscribeElementEvents();

            this.panel = null;
            this.button = null;
            this.macro = null;
            this.macroCategory = null;
            this.macroActivity = null;

            this.hardKey = element;
            this.type = ElementType.HardKey;
            this.commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
            RefreshControls();
        }

        public void RefreshPage(Macro element)
        {
            CheckAndInitializeControls();

            if (this.macro == element)
            {
                return;
            }

            UnSubscribeElementEvents();

            this.panel = null;
            this.button = null;
            this.hardKey = null;
            this.macroCategory = null;
            this.macroActivity = null;

            this.macro = element;
            this.type = ElementType.Macro;
            this.commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
            RefreshControls();
            SubscribeElementEvents();
        }

        public void RefreshPage(MacroActivity element)
        {
            CheckAndInitializeControls();

            if (this.macroActivity == element)
            {
                return;
            }

            UnSubscribeElementEvents();

            this.panel = null;
            this.button = null;
            this.hardKey = null;
            this.macro = null;
            this.macroCategory = null;

            this.macroActivity = element;
            this.type = ElementType.MacroActivity;
            this.commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
            RefreshControls();
            SubscribeElementEvents();
        }

        public void RefreshPage(MacroCategory element)
        {
            CheckAndInitializeControls();

            if (this.macroCategory == element)
            {
                return;
            }

            UnSubscribeElementEvents();

            this.panel = null;
            this.button = null;
            this.hardKey = null;
            this.macro = null;
            this.macroCategory = element;
            this.macroActivity = null;

            this.type = ElementType.MacroCategory;
            this.commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
            RefreshControls();
            SubscribeElementEvents();
        }

        /// <summary>
        /// Detaches from the current element and clears every element field, but type is left as it
        /// was.
        /// </summary>
        public void Reset()
        {
            UnSubscribeElementEvents();

            this.button = null;
            this.panel = null;
            this.hardKey = null;
            this.macro = null;
            this.macroCategory = null;
            this.macroActivity = null;
        }

        /// <summary>
        /// Lets callers push text still being typed into a command before the selection changes. It
        /// returns early only when the panel, button, macro and macro category fields are all null.
        /// </summary>
        public void CommitUnsavedWork()
        {
            if (this.button == null
                && this.panel == null
                && this.macro == null
                && this.macroCategory == null)
            {
                return;
            }

            SubmitScriptNameChanged();
        }

        /// <summary>
        /// Each case checks its field for null because, after Reset, type still names a kind whose
        /// field has been cleared.
        /// </summary>
        private void UnSubscribeElementEvents()
        {
            switch (this.type)
            {
                case ElementType.PanelItem:
                    if (this.panel == null)
                        break;
                    this.panel.PanelAttributeChanged -= new EventHandler<PanelAttributeChangeEventArgs>(PanelAttributeChanged);
                    break;
                case ElementType.ButtonItem:
                    if (this.button == null)
                        break;
                    this.button.ButtonAttributeChanged -= new EventHandler<ButtonAttributeChangeEventArgs>(ButtonAttributeChanged);
                    break;
                case ElementType.Macro:
                    if (this.macro == null)
                        break;
                    this.macro.MacroAttributeChanged -= new EventHandler<MacroAttributeChangeEventArgs>(MacroAttributeChanged);
                    break;
                case ElementType.MacroCategory:
                    if (this.macroCategory == null)
                        break;
                    this.macroCategory.MacroCategoryAttributeChanged -= new EventHandler<MacroCategoryAttributeChangeEventArgs>(MacroCategoryAttributeChanged);
                    break;
                case ElementType.MacroActivity:
                    if (this.macroActivity == null)
                        break;
                    this.macroActivity.ActivityAttributeChanged -= new EventHandler<ActivityAttributeChangeEventArgs>(ActivityAttributeChanged);
                    break;
            }
        }

        /// <summary>
        /// Unlike UnSubscribeElementEvents there are no null checks here, so callers must set the
        /// field that type selects first.
        /// </summary>
        private void SubscribeElementEvents()
        {
            switch (this.type)
            {
                case ElementType.PanelItem:
                    this.panel.PanelAttributeChanged += new EventHandler<PanelAttributeChangeEventArgs>(PanelAttributeChanged);
                    break;
                case ElementType.ButtonItem:
                    this.button.ButtonAttributeChanged += new EventHandler<ButtonAttributeChangeEventArgs>(ButtonAttributeChanged);
                    break;
                case ElementType.Macro:
                    this.macro.MacroAttributeChanged += new EventHandler<MacroAttributeChangeEventArgs>(MacroAttributeChanged);
                    break;
                case ElementType.MacroCategory:
                    this.macroCategory.MacroCategoryAttributeChanged += new EventHandler<MacroCategoryAttributeChangeEventArgs>(MacroCategoryAttributeChanged);
                    break;
                case ElementType.MacroActivity:
                    this.macroActivity.ActivityAttributeChanged += new EventHandler<ActivityAttributeChangeEventArgs>(ActivityAttributeChanged);
                    break;
            }
        }

        /// <summary>
        /// This event function gets called whenever the activity properties changed
        /// Update the property accordingly
        /// </summary>
        private void ActivityAttributeChanged(object sender, ActivityAttributeChangeEventArgs e)
        {
            // Events whose initiator is this page are skipped, so a change the page submitted
            // itself does not rewrite the text box while it is in use.
            if (e.Initiator == this) return;

            if (e.ProntoScriptNameChanged == true)
                this.scriptName.Text = (sender as Activity).ProntoScriptName;
        }

        /// <summary>
        /// This event function gets called whenever the panel component properties changed
        /// Update the property accordingly
        /// </summary>
        private void PanelAttributeChanged(object sender, PanelAttributeChangeEventArgs e)
        {
            if (e.Initiator == this) return;
            if (e.ProntoScriptNameChanged == true)
                this.scriptName.Text = (sender as PanelItem).ProntoScriptName;
        }

        /// <summary>
        /// This event function gets called whenever the button component properties changed
        /// Update the property accordingly
        /// </summary>
        private void ButtonAttributeChanged(object sender, ButtonAttributeChangeEventArgs e)
        {
            if (e.Initiator == this) return;
            if (e.ProntoScriptNameChanged == true)
                this.scriptName.Text = (sender as ButtonItem).ProntoScriptName;
        }

        /// <summary>
        /// Finds the text box as the child PanelScriptNameTextBox of the child PanelScriptBox, then
        /// hooks Leave, KeyDown and HandleUndoRedo. The flag is set before the lookup, so this runs
        /// at most once even if the lookup result is null.
        /// </summary>
        private void CheckAndInitializeControls()
        {
            if (initializeControls) return;

            initializeControls = true;
            scriptName = this.Controls["PanelScriptBox"].Controls["PanelScriptNameTextBox"] as Zentevik.Pronto.Controls.TextBoxControl;

            this.scriptName.Leave += new EventHandler(this.PanelScriptNameTextBox_Leave);
            this.scriptName.KeyDown += new KeyEventHandler(this.PanelScriptNameTextBox_KeyDown);
            this.scriptName.HandleUndoRedo+=new EventHandler<UndoRedoEventArgs>(PanelScriptNameTextBox_HandleUndoRedo);
        }

        /// <summary>
        /// Initializes all the properties with the current properties
        /// </summary>
        private void RefreshControls()
        {
            // The loop below disables every direct child when enableAll is false, and afterwards
            // the text box's own Enabled is set from advancedModeReadOnly alone. For a button
            // linked to a hard key, every child including PanelScriptBox is disabled, and the text
            // box is then marked enabled. Because its parent box is disabled, WinForms still shows
            // it as disabled. For a macro activity, the other controls stay enabled but the text
            // box is disabled.
            bool enableAll = true;
            bool advancedModeReadOnly = false;
            scriptName.Enabled = true;
            switch (this.type)
            {
                case ElementType.PanelItem:
                    this.scriptName.Text = this.panel.ProntoScriptName;
                    break;
                case ElementType.ButtonItem:
                    this.scriptName.Text = this.button.ProntoScriptName;
                    if (button.IsLinkedToHardKey) enableAll = false;
                    break;
                case ElementType.HardKey:
                    this.scriptName.Text = this.hardKey.ProntoScriptName;
                    enableAll = false;
                    break;
                case ElementType.Macro:
                    this.scriptName.Text = this.macro.ProntoScriptName;
                    advancedModeReadOnly = macro.ProntoScriptNameReadOnly;
                    break;
                case ElementType.MacroCategory:
                    this.scriptName.Text = this.macroCategory.ProntoScriptName;
                    advancedModeReadOnly = macroCategory.ProntoScriptNameReadOnly;
                    break;
                case ElementType.MacroActivity:
                    this.scriptName.Text = this.macroActivity.ProntoScriptName;
                    advancedModeReadOnly = true;
                    break;
            }

            for (int i = 0; i < Controls.Count; i++)
            {
                this.Controls[i].Enabled = enableAll;
            }
            scriptName.Enabled = !advancedModeReadOnly;
        }

        /// <summary>
        /// Submits the changed script name
        /// </summary>
        private void SubmitScriptNameChanged()
        {
            switch (this.type)
            {
                case ElementType.PanelItem:
                    {
                        if (this.panel == null) return;
                        if (this.panel.ProntoScriptName == this.scriptName.Text) return;

                        PanelProntoScriptNameCommand command;
                        command = new PanelProntoScriptNameCommand(this.panel, this.scriptName.Text);
                        // A false result means the change was not applied, so the command is
                        // released and the text box is reset to the element's unchanged name.
                        if (!this.commandManager.SubmitCommand(this, command))
                        {
                            command.Dispose();
                            command = null;

                            this.scriptName.Text = this.panel.ProntoScriptName;
                        }
                    }
                    break;
                case ElementType.ButtonItem:
                    {
                        if (this.button == null) return;
                        if (this.button.ProntoScriptName == this.scriptName.Text) return;

                        ButtonProntoScriptNameCommand command;
                        command = new ButtonProntoScriptNameCommand(this.button, this.scriptName.Text);
                        if (!this.commandManager.SubmitCommand(this, command))
                        {
                            command.Dispose();
                            command = null;

                            this.scriptName.Text = this.button.ProntoScriptName;
                        }
                    }
                    break;
                case ElementType.Macro:
                    {
                        if (this.macro == null) return;
                        if (this.macro.ProntoScriptName == this.scriptName.Text) return;

                        MacroProntoScriptNameCommand command;
                        command = new MacroProntoScriptNameCommand(this.macro, this.scriptName.Text);
                        if (!this.commandManager.SubmitCommand(this, command))
                        {
                            command.Dispose();
                            command = null;

                            this.scriptName.Text = this.macro.ProntoScriptName;
                        }
                    }
                    break;
                case ElementType.MacroCategory:
                    {
                        if (this.macroCategory == null) return;
                        if (this.macroCategory.ProntoScriptName == this.scriptName.Text) return;

                        MacroCategoryProntoScriptNameCommand command;
                        command = new MacroCategoryProntoScriptNameCommand(this.macroCategory, this.scriptName.Text);
                        if (!this.commandManager.SubmitCommand(this, command))
                        {
                            command.Dispose();
                            command = null;

                            this.scriptName.Text = this.macroCategory.ProntoScriptName;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Leaving the text box commits the edit in the same way as pressing Return.
        /// </summary>
        private void PanelScriptNameTextBox_Leave(object sender, EventArgs e)
        {
            SubmitScriptNameChanged();
        }

        private void PanelScriptNameTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyData includes modifier keys, so only a plain Return matches. Shift+Return or
            // Ctrl+Return does not submit.
            if (e.KeyData == Keys.Return)
            {
                SubmitScriptNameChanged();
            }
        }

        private void PanelScriptNameTextBox_HandleUndoRedo(object sender, UndoRedoEventArgs e)
        {
            // A pending edit is first turned into a command, so that Undo reverts the text just
            // typed rather than an earlier command. Redo submits nothing first and runs only when
            // the manager reports CanRedo.
            if (e.curOperation.Equals("Undo"))
            {
                this.SubmitScriptNameChanged();
                if(this.commandManager.CanUndo)
                    this.commandManager.Undo();
                return;
            }
            else if (e.curOperation.Equals("Redo") && this.commandManager.CanRedo)
                this.commandManager.Redo();
        }

        /// <summary>
        /// This event function gets called whenever the macro category properties changed
        /// Update the property accordingly
        /// </summary>
        private void MacroCategoryAttributeChanged(object sender, MacroCategoryAttributeChangeEventArgs e)
        {
            // Same pattern as the other change handlers: it ignores self-initiated changes and
            // copies the new name from the sender only when the name changed.
            if (e.Initiator == this) return;
            if (e.ProntoScriptNameChanged == true)
                this.scriptName.Text = (sender as MacroCategory).ProntoScriptName;
        }

        /// <summary>
        /// This event function gets called whenever the macro component properties changed
        /// Update the property accordingly
        /// </summary>
        private void MacroAttributeChanged(object sender, MacroAttributeChangeEventArgs e)
        {
            if (e.Initiator == this) return;
            if (e.ProntoScriptNameChanged == true)
                this.scriptName.Text = (sender as Macro).ProntoScriptName;
        }
    }
}
