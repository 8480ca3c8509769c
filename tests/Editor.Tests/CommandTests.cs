/*
 * Each test builds model objects through one DataManager, submits edit commands to one
 * CommandManager the way the panes do, and then checks the model and its change events after
 * submit, undo and redo. xUnit makes a new instance of the class for every test, so both fields
 * start fresh each time and no undo history is shared between tests. A failed submit is also
 * checked: it must leave nothing to undo.
 */
using System.Collections.Generic;
using System.Drawing;
using Xunit;
using Zentevik.Pronto.Editor;
using Label = Zentevik.Pronto.Editor.Label;

namespace Editor.Tests
{
    /// <summary>
    /// Edit commands run as the panes run them: submitted to a CommandManager, then undone and redone.
    /// </summary>
    public class CommandTests
    {
        private readonly DataManager dataManager = new DataManager();
        private readonly CommandManager commands = new CommandManager();

        /// <summary>
        /// Creates an activity and registers it with the shared DataManager, so it takes part in
        /// the activity order used by the reorder command; a new activity comes with one page,
        /// which the tests reach as GetPage(0).
        /// </summary>
        private Activity NewActivity()
        {
            Activity activity = dataManager.CreateActivity();
            dataManager.AddActivity(activity);
            return activity;
        }

        [Fact]
        public void PageInsertAndDeleteAreUndoneAndRedone()
        {
            Activity activity = NewActivity();
            Page first = activity.GetPage(0);
            Page page = dataManager.CreatePage();
            List<string> events = new List<string>();
            // Records each page-list event as its kind and first index, so the whole sequence can
            // be compared at the end; the rejected delete adds no entry, which is why the expected
            // list starts with "Added 1".
            activity.PageListChanged += (s, e) => events.Add(e.WhatChanged + " " + e.Index[0]);

            // The only page of an activity stays: the command fails and nothing is kept for undo.
            Assert.False(commands.SubmitCommand(this, new PageDeleteCommand(first, activity)));
            Assert.False(commands.CanUndo);

            // Inserting after the first page puts the new page at index 1.
            Assert.True(commands.SubmitCommand(this, new PageInsertCommand(page, first, activity)));
            Assert.Equal(1, activity.IndexOf(page));
            commands.Undo();
            Assert.Equal(1, activity.PageCount);
            // Undoing the insert also clears the page's parent, not only its place in the list.
            Assert.Null(page.Parent);
            commands.Redo();
            Assert.Same(page, activity.GetPage(1));

            // This delete is allowed because the activity now holds two pages; undo then reports
            // "Restored" rather than "Added".
            Assert.True(commands.SubmitCommand(this, new PageDeleteCommand(page, activity)));
            Assert.Equal(1, activity.PageCount);
            commands.Undo();
            Assert.Same(page, activity.GetPage(1));
            Assert.Equal(new[] { "Added 1", "Removed 1", "Added 1", "Deleted 1", "Restored 1" }, events);
        }

        [Fact]
        public void RenameSwapsNamesAndTellsWhoChangedThem()
        {
            Activity activity = NewActivity();
            string oldName = activity.Name;
            List<object> initiators = new List<object>();
            // Only name changes are recorded, so other attribute notices cannot change the
            // expected list of initiators.
            activity.ActivityAttributeChanged += (s, e) => { if (e.NameChanged) initiators.Add(e.Initiator); };
            ActivityNameCommand command = new ActivityNameCommand(activity, "Watch TV");

            Assert.True(commands.SubmitCommand(this, command));
            Assert.Equal("Watch TV", activity.Name);
            // The manager shows the command's own Description as the text of the next undo.
            Assert.Equal(command.Description, commands.UndoDescription);
            commands.Undo();
            Assert.Equal(oldName, activity.Name);
            commands.Redo();
            Assert.Equal("Watch TV", activity.Name);
            // The pane that made the change skips its own notice; undo and redo come from the command.
            Assert.Equal(new object[] { this, command, command }, initiators);
        }

        [Fact]
        public void PageMoveGoesBackToItsPlaceInTheFirstActivity()
        {
            Activity source = NewActivity();
            Activity target = NewActivity();
            Page page = dataManager.CreatePage();
            source.AddPage(page);
            Page staying = source.GetPage(0);

            // The page goes after the target's first page, so it lands at index 1 there and its
            // parent becomes the target.
            Assert.True(commands.SubmitCommand(this, new PageMoveCommand(page, target.GetPage(0), source, target)));
            Assert.Equal(1, source.PageCount);
            Assert.Equal(1, target.IndexOf(page));
            Assert.Same(target, page.Parent);
            commands.Undo();
            Assert.Same(source, page.Parent);
            Assert.Equal(1, source.IndexOf(page));
            // Undo puts the page back at its old index, after the page that never moved.
            Assert.Same(staying, source.GetPage(0));
            Assert.Equal(1, target.PageCount);

            Activity third = NewActivity();
            // Moves the third activity so that it comes right after source: the order source,
            // target, third becomes source, third, target.
            Assert.True(commands.SubmitCommand(this, new ActivityReorderCommand(third, source, dataManager)));
            Assert.Equal(new[] { source, third, target }, dataManager.GetActivities());
            commands.Undo();
            Assert.Equal(new[] { source, target, third }, dataManager.GetActivities());
        }

        [Fact]
        public void ButtonAppearanceCopyIsUndoneAsOneStep()
        {
            ButtonItem button = dataManager.CreateButtonItem();
            ButtonItem reference = dataManager.CreateButtonItem();
            button.BackgroundColor = Color.Red;
            button.Dimension = new Size(10, 10);
            reference.BackgroundColor = Color.Blue;
            reference.BackgroundColorPressed = Color.Green;
            reference.Dimension = new Size(40, 20);
            // The new label is built from the reference's label and then assigned back through the
            // setter, so the reference ends with a yellow, 14-point label.
            Label look = new Label(reference.Label);
            look.TextColor = Color.Yellow;
            look.FontSize = 14;
            reference.Label = look;
            // The text is saved to check that copying the appearance leaves the button's own label
            // text alone.
            string text = button.Label.Text;

            Assert.True(commands.SubmitCommand(this, new ButtonAppearanceCopyCommand(button, reference)));
            Assert.Equal(Color.Blue, button.BackgroundColor);
            Assert.Equal(Color.Green, button.BackgroundColorPressed);
            Assert.Equal(new Size(40, 20), button.Dimension);
            Assert.Equal(Color.Yellow, button.Label.TextColor);
            Assert.Equal(14u, button.Label.FontSize);
            Assert.Equal(text, button.Label.Text);
            commands.Undo();
            Assert.Equal(Color.Red, button.BackgroundColor);
            Assert.Equal(new Size(10, 10), button.Dimension);
            // Black is the text colour the button's label had before the copy, so undo restores
            // the whole label look and not just the button fields.
            Assert.Equal(Color.Black, button.Label.TextColor);
            // The colours, size and label all came back through one undo, and nothing else is left
            // on the stack.
            Assert.False(commands.CanUndo);
        }

        [Fact]
        public void ControlPanelSettingIsSetAndPutBack()
        {
            ControlPanelSettings settings = new ControlPanelSettings();
            uint before = settings.LCDTimeout;
            int notices = 0;
            // Counts only LCD-timeout notices; the expected 3 is one each for submit, undo and
            // redo.
            settings.ControlPanelSettingsChanged += (s, e) => { if (e.LcdTimeoutChanged) notices++; };

            Assert.True(commands.SubmitCommand(this, new ControlPanelLcdTimeoutCommand(settings, 30)));
            Assert.Equal(30u, settings.LCDTimeout);
            Assert.True(commands.Modified);
            commands.Undo();
            Assert.Equal(before, settings.LCDTimeout);
            // Undo back to the state before the only command clears Modified again.
            Assert.False(commands.Modified);
            commands.Redo();
            Assert.Equal(30u, settings.LCDTimeout);
            Assert.Equal(3, notices);
        }

        [Fact]
        public void ChannelMacroStartAndEndFunctionsComeBackOnUndo()
        {
            Device device = dataManager.CreateDevice();
            dataManager.AddDevice(device);
            SerialFunction function = dataManager.CreateSerialFunction();
            function.Name = "Enter";
            device.AddFunction(function);
            ChannelMacroAction macro = dataManager.CreateChannelMacroAction();
            macro.Device = device;
            macro.Channel = "12";
            FunctionAction start = dataManager.CreateFunctionAction();
            start.Device = device;
            start.Function = function;
            macro.StartFunctionAction = start;
            FunctionAction end = dataManager.CreateFunctionAction();
            end.Device = device;
            end.Function = function;
            macro.EndFunctionAction = end;

            // No start or end function: both are taken off, and undo puts the same ones back.
            Assert.True(commands.SubmitCommand(this, new ChannelMacroActionCommand(macro, "12", device, null, null, macro.DelayAction.Delay)));
            Assert.Null(macro.StartFunctionAction);
            Assert.Null(macro.EndFunctionAction);
            commands.Undo();
            Assert.Same(start, macro.StartFunctionAction);
            Assert.Same(end, macro.EndFunctionAction);
            // Undo restores the very same action objects, still linked to the same function.
            Assert.Same(function, macro.EndFunctionAction.Function);
        }
    }
}
