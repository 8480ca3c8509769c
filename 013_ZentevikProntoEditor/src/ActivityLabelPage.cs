/*
 * Edits the name of whichever element the properties pane shows, an Activity, Page, Macro or
 * MacroCategory, through one text box. Each RefreshPage overload drops the subscription on the old
 * element, clears the other references, sets type, subscribes to the new element's change event,
 * decides whether the box is editable, re-reads the command manager and loads the name. The type
 * field then drives which reference and event the subscribe, unsubscribe and submit switches use,
 * so it must change only between unsubscribing and subscribing. Typed text becomes a name command
 * on leave, Return, CommitUnsavedWork or before an undo, while every text change raises
 * SetTempLabel for activities and pages so listeners can show the unsaved label. Change
 * notifications from other initiators write the new name back into the box.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// This is for the properties page for an activity. 
    /// </summary>
    public class ActivityLabelPage : TabPage
    {
        /// <summary>
        /// Refreshed from the active project by every RefreshPage overload that switches element;
        /// submit, undo and redo all go through it.
        /// </summary>
        private CommandManager commandManager = null;

        /// <summary>
        /// After any RefreshPage overload exactly one of these four references is set, and type
        /// names which one.
        /// </summary>
        private Activity activity = null;
        private Page page = null;
        private Macro macro = null;
        private MacroCategory macroCategory = null;
        private bool initializeControls = false;
        private TextBoxControl activityLabelTextBox = null;
        /// <summary>
        /// Stays Unknown until the first RefreshPage, so before then the subscribe, unsubscribe and
        /// submit switches match no case and do nothing.
        /// </summary>
        private ElementType type = ElementType.Unknown;
        /// <summary>
        /// Carries the unsaved label text together with the element it belongs to and that
        /// element's kind; there are constructors only for pages, activities and macros.
        /// </summary>
        public class TempLabelEventArgs : EventArgs
        {
            /// <summary>
            /// Public field holding the box text at the moment the event was raised.
            /// </summary>
            public string tempLabel;
            private ElementType type;
            private Element element;
            public TempLabelEventArgs(Page page, string curTempLabel)
            {
                element = page;
                tempLabel = curTempLabel;
                type = ElementType.Page;
            }

            public TempLabelEventArgs(Activity activity, string curTempLabel)
            {
                element = activity;
                tempLabel = curTempLabel;
                type = ElementType.Activity;
            }

            public TempLabelEventArgs(Macro macro, string curTempLabel)
            {
                element = macro;
                tempLabel = curTempLabel;
                type = ElementType.Macro;
            }
            public ElementType ElementType
            {
                get {
                    return type;
                }
            }
            public Element Element
            {
                get
                {
                    return element;
                }
            }
        }
        /// <summary>
        /// Raised on every text change of the box while an activity or page is shown; no event is
        /// raised for macros or categories.
        /// </summary>
        public event EventHandler<TempLabelEventArgs> SetTempLabel;
        public void RefreshPage(Activity element)
        {
            // Showing the same element again returns here, so the enabled state and the text are
            // not reloaded.
            if (element == activity)
                return;

            // Must run while type and the references still describe the old element, since the
            // switch inside uses both.
            UnSubscribeToElementEvents();
            page = null;
            macro = null;
            macroCategory = null;
            activity = element;
            type = ElementType.Activity;
            SubscribeToElementEvents();
            // Runs before the box is touched below, because activityLabelTextBox is null until
            // this first lookup.
            CheckAndInitializeControls();
	    // Disallow editing for home and macro activity.
	    if (activity.Type == ActivityType.Home ||
		activity.Type == ActivityType.Macro)
	    {
		// Home and macro activities keep their names, so the box is read-only for them.
		activityLabelTextBox.Enabled = false;
	    }
	    else
	    {
	 	activityLabelTextBox.Enabled = true;
	    }
            commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
            // Assigning Text raises TextChanged, so SetTempLabel listeners get the stored name as
            // well.
            this.activityLabelTextBox.Text = activity.Name;
        }

        public void RefreshPage(Page element)
        {
            if (page == element)
                return;

            UnSubscribeToElementEvents();
            activity = null;
            macro = null;
            macroCategory = null;
            page = element;
            type = ElementType.Page;
            SubscribeToElementEvents();
            CheckAndInitializeControls();
            // Locked pages and overlay pages cannot be renamed; for example, an unlocked overlay
            // page still gets a disabled box.
            activityLabelTextBox.Enabled = !page.Locked && page.Type != PageType.Overlay;
            commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
            this.activityLabelTextBox.Text = page.Name;
        }

        public void RefreshPage(Macro element)
        {
            if (macro == element)
                return;

            UnSubscribeToElementEvents();
            activity = null;
            page = null;
            macro = element;
            macroCategory = null;
            type = ElementType.Macro;
            SubscribeToElementEvents();
            CheckAndInitializeControls();
            activityLabelTextBox.Enabled = true;
            commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
            this.activityLabelTextBox.Text = macro.Name;
        }

        public void RefreshPage(MacroActivity element)
        {
            // The cast selects the Activity overload rather than calling this one again, so a
            // macro activity follows the activity rules, including the disable for
            // ActivityType.Macro.
            RefreshPage((Activity)element);
        }
        public void RefreshPage(MacroCategory element)
        {
            if (macroCategory == element)
                return;

            UnSubscribeToElementEvents();
            activity = null;
            page = null;
            macro = null;
            macroCategory = element;
            type = ElementType.MacroCategory;
            SubscribeToElementEvents();
            CheckAndInitializeControls();
            activityLabelTextBox.Enabled = true;
            commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
            this.activityLabelTextBox.Text = macroCategory.Name;
        }
        public void Reset()
        {
            // Removes the subscription for the element named by type so its changes no longer
            // reach the box.
            UnSubscribeToElementEvents();
            page = null;
            activity = null;
        }

        private void UnSubscribeToElementEvents()
        {
            // Each case returns early when its reference is null, leaving type unchanged.
            switch (type)
            {
                case ElementType.Page:
                    // shut off events
                    if (page == null)
                        return;
                    page.PageAttributeChanged -= new EventHandler<PageAttributeChangeEventArgs>(page_PageAttributeChanged);
                    break;
                case ElementType.Activity:
                    if (activity == null)
                        return;
                    // shut off events
                    activity.ActivityAttributeChanged -= new EventHandler<ActivityAttributeChangeEventArgs>(activity_ActivityAttributeChanged);
                    break;
                case ElementType.Macro:
                    if (macro == null)
                        return;
                    macro.MacroAttributeChanged -= new EventHandler<MacroAttributeChangeEventArgs>(MacroAttributeChanged);
                    break;
                case ElementType.MacroCategory:
                    if (macroCategory == null)
                        return;
                    macroCategory.MacroCategoryAttributeChanged -= new EventHandler<MacroCategoryAttributeChangeEventArgs>(MacroCategoryAttributeChanged);
                    break;
            }
        }

        /// <summary>
        /// The counterpart of UnSubscribeToElementEvents; RefreshPage calls it only after type and
        /// the new reference are set.
        /// </summary>
        public void SubscribeToElementEvents()
        {
            switch (type)
            {
                case ElementType.Page:
                    if (page == null)
                        return;
                    page.PageAttributeChanged += new EventHandler<PageAttributeChangeEventArgs>(page_PageAttributeChanged);
                    break;
                case ElementType.Activity:
                    if (activity == null)
                        return;
                    activity.ActivityAttributeChanged += new EventHandler<ActivityAttributeChangeEventArgs>(activity_ActivityAttributeChanged);
                    break;
                case ElementType.Macro:
                    if (macro == null)
                        return;
                    macro.MacroAttributeChanged += new EventHandler<MacroAttributeChangeEventArgs>(MacroAttributeChanged);
                    break;
                case ElementType.MacroCategory:
                    if (macroCategory == null)
                        return;
                    macroCategory.MacroCategoryAttributeChanged += new EventHandler<MacroCategoryAttributeChangeEventArgs>(MacroCategoryAttributeChanged);
                    break;
            }
        }

        private void MacroCategoryAttributeChanged(object sender, MacroCategoryAttributeChangeEventArgs e)
        {
            if (e.Initiator == this)
                return;
            // Only a name change is copied; sender is cast with as, so the handler relies on the
            // category raising the event itself.
            if (e.NameChanged)
                activityLabelTextBox.Text = (sender as MacroCategory).Name;
        }

        private void MacroAttributeChanged(object sender, MacroAttributeChangeEventArgs e)
        {
            if (e.Initiator == this)
                return;
            if (e.NameChanged)
                activityLabelTextBox.Text = (sender as Macro).Name;
        }

        private void page_PageAttributeChanged(object sender, PageAttributeChangeEventArgs e)
        {
            if (e.Initiator == this)
                return;
            if (e.NameChanged)
                activityLabelTextBox.Text = (sender as Page).Name;
            // A lock change enables or disables editing straight from the page's Locked flag.
            if (e.LockChanged)
            {
                activityLabelTextBox.Enabled = !(sender as Page).Locked;
            }
        }
        private void activity_ActivityAttributeChanged(object sender, ActivityAttributeChangeEventArgs e)
        {
            if (e.Initiator == this)
                return;
            if (e.NameChanged)
                activityLabelTextBox.Text = (sender as Activity).Name;
        }

        private void CheckAndInitializeControls()
        {
            if (initializeControls)
                return;
            initializeControls = true;

            activityLabelTextBox = this.Controls["ActivityLabelTextBox"] as TextBoxControl;
            activityLabelTextBox.Leave += new EventHandler(ActivityLabelTextBox_Leave);
            activityLabelTextBox.KeyDown += new KeyEventHandler(ActivityLabelTextBox_KeyDown);
            activityLabelTextBox.TextChanged += new EventHandler(ActivityLabelTextBox_TextChanged);
            activityLabelTextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(ActivityLabelTextBox_HandleUndoRedo);
        }

        /// <summary>
        /// For the element named by type, compares its name with the box text, submits a rename
        /// command with this page as initiator when they differ, and on refusal disposes the
        /// command and puts the stored name back.
        /// </summary>
        private void SubmitNameChangedCommand()
        {
            switch (type)
            {
                case ElementType.Activity: 
                    {
                        if (activity == null)
                            return;

                        // String.Equals is ordinal and case-sensitive, so changing Main to main
                        // counts as a rename and submits a command.
                        if (activity.Name.Equals(activityLabelTextBox.Text))
                            return; // no change

                        ActivityNameCommand cmd = new ActivityNameCommand(activity, activityLabelTextBox.Text);
                        if (!commandManager.SubmitCommand(this, cmd))
                        {
                            cmd.Dispose();
                            cmd = null;
                            // restore old value
                            activityLabelTextBox.Text = activity.Name;
                        }
                    }
                    break;
                case ElementType.Page:
                    {
                        if (page == null)
                            return;

                        if (page.Name.Equals(activityLabelTextBox.Text))
                            return; // no change

                        PageNameCommand cmd = new PageNameCommand(page, activityLabelTextBox.Text);
                        if (!commandManager.SubmitCommand(this, cmd))
                        {
                            cmd.Dispose();
                            cmd = null;
                            // restore old value
                            activityLabelTextBox.Text = page.Name;
                        }
                    }
                    break;
                case ElementType.Macro:
                    {
                        if (macro == null)
                            return;

                        if (macro.Name.Equals(activityLabelTextBox.Text))
                            return; // no change

                        MacroNameCommand cmd = new MacroNameCommand(macro, activityLabelTextBox.Text);
                        if (!commandManager.SubmitCommand(this, cmd))
                        {
                            cmd.Dispose();
                            cmd = null;
                            // restore old value
                            activityLabelTextBox.Text = macro.Name;
                        }
                    }
                    break;

                // This case has no braces, so its command variable needs a name distinct from the
                // cmd variables declared in the braced cases above.
                case ElementType.MacroCategory:
                    if (macroCategory == null)
                        return;

                    if (macroCategory.Name.Equals(activityLabelTextBox.Text))
                        return; // no change

                    MacroCategoryNameCommand cmdmcat = new MacroCategoryNameCommand(macroCategory, activityLabelTextBox.Text);
                    if (!commandManager.SubmitCommand(this, cmdmcat))
                    {
                        cmdmcat.Dispose();
                        cmdmcat = null;
                        // restore old value
                        activityLabelTextBox.Text = macroCategory.Name;
                    }
                    break;
            }
        }

        public void CommitUnsavedWork()
        {
            // With no element loaded there is nothing to compare the text against.
            if (activity == null && page == null && macroCategory == null && macro == null)
                return;

            // Only a focused box can hold uncommitted text; leaving the box has already submitted
            // it otherwise.
            if (activityLabelTextBox.Focused == true)
            {
                SubmitNameChangedCommand();
            }
        }

        /// <summary>
        /// Selects all of the box text, so typing replaces the whole name.
        /// </summary>
        public void SelectFullLabelText()
        {
            this.activityLabelTextBox.SelectAll();
        }

        private void ActivityLabelTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // submit on <RETURN>
            if (e.KeyData == Keys.Return)
                SubmitNameChangedCommand();
        }

        private void ActivityLabelTextBox_Leave(object sender, EventArgs e)
        {
            //submit NEW NAME
            SubmitNameChangedCommand();
        }

        /// <summary>
        /// Also fires when RefreshPage, a change notification or a refused command sets Text, so
        /// listeners see those values too; an unexpected type is only logged.
        /// </summary>
        private void ActivityLabelTextBox_TextChanged(object sender, EventArgs e)
        {
            if (SetTempLabel != null)
            {
                String strTempLabel = activityLabelTextBox.Text;
                if (type == ElementType.Activity)
                    SetTempLabel(this, new TempLabelEventArgs(activity, strTempLabel));
                else if (type == ElementType.Page)
                    SetTempLabel(this, new TempLabelEventArgs(page, strTempLabel));
                else if (type == ElementType.Macro)
                    return;
                else if (type == ElementType.MacroCategory)
                    return;
                else
                    Log.Error("The variable 'type' has an incorrect value: " + type);
            }
        }

        private void ActivityLabelTextBox_HandleUndoRedo(object sender, UndoRedoEventArgs e)
        {
            if (e.curOperation.Equals("Undo"))
            {
                // If there is nothing to undo, the typed text is not submitted here and waits
                // until focus leaves the box or Return is pressed.
                if (commandManager.CanUndo)
                {
                    // Submitting first makes the typed rename its own command, so the undo that
                    // follows reverts exactly that edit; if the box is not focused nothing is
                    // submitted.
                    CommitUnsavedWork();  // store text that has yet to be committed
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
    }
}
