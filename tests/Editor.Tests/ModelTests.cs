/*
 * Tests of page editing and action lists on an empty project made active in a new solution. The
 * constructor adds an activity, shows its first page in a PageFrame and captures the PageWidget
 * the frame reports through SelectionChanged. Tests change items through the frame and actions
 * through ActionListControl or the model, then check the page or action list. Where a change went
 * through the project's CommandManager, they check its undo too. Private members of Function and
 * PageFrame are set or called by reflection to reproduce a drag and drop without a mouse.
 */
using System.Collections.ObjectModel;
using Xunit;
using Zentevik.Pronto.Editor;
using Action = Zentevik.Pronto.Editor.Action;

namespace Editor.Tests
{
    /// <summary>
    /// Page editing and action lists as the page pane and the action page drive them: a PageFrame
    /// showing a page of the active project, and an ActionListControl on a button's action list.
    /// </summary>
    public class ModelTests
    {
        private readonly Project project;
        private readonly DataManager dataManager;
        private readonly Page page;
        private readonly PageFrame frame;
        /// <summary>
        /// This is not readonly because the SelectionChanged handler assigns it; tests use it to
        /// find the widget drawn for an item.
        /// </summary>
        private PageWidget pageWidget;

        public ModelTests()
        {
            Solution solution;
            SolutionManager.Instance.New(out solution);
            project = ProjectFactory.CreateEmptyProject(ProntoType.TSU9600);
            solution.DataManager.AddProject(project);
            solution.ActiveProject = project;
            dataManager = project.DataManager;
            Activity activity = dataManager.CreateActivity();
            dataManager.AddActivity(activity);
            page = activity.GetPage(0);
            frame = new PageFrame(null);
            // pageWidget is read by tests after ShowPage, so the handler is attached before it.
            frame.SelectionChanged += (s, e) => pageWidget = e.selectedPage;
            frame.ShowPage(page);
        }

        [Fact]
        public void InsertedItemsLandOnThePageSelectedAndOnceForASystemItem()
        {
            // A page that already holds a clock, opened in a new frame.
            SystemItem clock = dataManager.CreateSystemItem();
            clock.Type = SystemItemType.TimeStatus;
            // The clock is added straight to the page, not through the command manager, so it is
            // not on the undo stack.
            page.SuppressNotifications = true;
            page.AddItem(clock);
            page.SuppressNotifications = false;
            // A local frame hides the field, so these inserts go through a frame that opened the
            // page with the clock already on it.
            PageFrame frame = new PageFrame(null);
            frame.ShowPage(page);

            frame.InsertItem(InsertableItems.TextField);
            frame.InsertItem(InsertableItems.TextField);
            // Clock plus two text fields gives 3, and the latest insert is the one selected.
            Assert.Equal(3, page.ItemCount);
            Assert.Same(page.GetItems()[2], frame.GetSelectedItems()[0]);
            // Each insert lands a little lower and further right than the one before.
            Assert.NotEqual(page.GetItems()[1].Position, page.GetItems()[2].Position);

            // A second clock is not added; the one there is selected instead.
            frame.InsertSystemItem(SystemItemType.TimeStatus);
            // The count stays 3 because a TimeStatus item is already there; the existing clock is
            // selected instead.
            Assert.Equal(3, page.ItemCount);
            Assert.Same(clock, frame.GetSelectedItems()[0]);

            // The refused clock added nothing to undo, so undo reverts the second text field: 3
            // becomes 2.
            project.CommandManager.Undo();
            Assert.Equal(2, page.ItemCount);
        }

        [Fact]
        public void MultiSelectionIsAlignedGroupedAndUngrouped()
        {
            frame.InsertItem(InsertableItems.TextField);
            frame.InsertItem(InsertableItems.TextField);
            Item first = page.GetItems()[0];
            Item second = page.GetItems()[1];
            // Selection works on widgets, so each item's widget is looked up through the captured
            // page widget.
            frame.SelectWidgets(new Collection<Widget> { pageWidget.GetWidget(first), pageWidget.GetWidget(second) });
            Assert.Equal(2, frame.GetSelectedItems().Count);

            frame.AlignSelectedWidgets(AligningOperation.AlignLeft);
            Assert.Equal(first.Position.X, second.Position.X);

            frame.GroupItems();
            // Grouping replaces the two items with one GroupItem holding both, so the count falls
            // from 2 to 1.
            Assert.Equal(1, page.ItemCount);
            GroupItem group = page.GetItems()[0] as GroupItem;
            Assert.NotNull(group);
            Assert.Equal(2, group.ItemCount);

            // The group is selected first; ungrouping then puts both items back, with first again
            // at index 0.
            frame.SelectWidget(pageWidget.GetWidget(group));
            frame.UngroupItems();
            Assert.Equal(2, page.ItemCount);
            Assert.Same(first, page.GetItems()[0]);
        }

        [Fact]
        public void ActionsAreAddedDeletedAndRestoredInAButtonsActionList()
        {
            ButtonItem button = dataManager.CreateButtonItem();
            ActionListControl control = new ActionListControl();
            // Shown in a window, as on the properties pane's action page.
            System.Windows.Forms.Form form = new System.Windows.Forms.Form();
            form.Controls.Add(control);
            form.Show();
            control.ActionList = button.ActionList;

            control.AddDelayAction();
            control.AddRelayAction();
            Assert.Equal(2, button.ActionList.ActionCount);
            // Actions are appended in the order added, so the relay is at index 1.
            Assert.IsType<RelayAction>(button.ActionList.GetActions()[1]);

            control.SaveState();
            // The delete removes one of the two actions and is undone through the project's
            // CommandManager, restoring 2.
            control.PerformDelete();
            Assert.Equal(1, button.ActionList.ActionCount);
            project.CommandManager.Undo();
            Assert.Equal(2, button.ActionList.ActionCount);

            // A relay without an extender is refused with a reason.
            RelayAction relay = button.ActionList.GetActions()[1] as RelayAction;
            // This project has no extender, so the restored relay is invalid and gives a non-empty
            // reason.
            Assert.False(relay.Valid);
            Assert.False(string.IsNullOrEmpty(relay.ValidityReason));
            form.Close();
        }

        [Fact]
        public void ChannelMacroNeedsADeviceFunctionForEveryDigit()
        {
            Device device = dataManager.CreateDevice();
            device.ControlType = DeviceControlType.IR;
            dataManager.AddDevice(device);
            foreach (string name in new[] { "1", "2" })
            {
                SerialFunction function = dataManager.CreateSerialFunction();
                function.Name = name;
                function.Command = "key " + name;
                device.AddFunction(function);
            }
            ChannelMacroAction macro = dataManager.CreateChannelMacroAction();
            dataManager.CreateButtonItem().ActionList.AddAction(macro);
            macro.Device = device;
            // "12" needs a function per digit. The device has "1" and "2", so the macro is valid
            // and yields 2 digit function actions.
            macro.Channel = "12";
            Assert.True(macro.GetValid());
            Collection<Zentevik.Pronto.Editor.CFInterfaces.ICfFunctionAction> digits;
            macro.GetDigitFunctionActions(out digits);
            Assert.Equal(2, digits.Count);

            // A digit the device has no function for is refused with its message.
            macro.Channel = "13";
            // "13" needs a "3" the device lacks, so it fails with the missing-digit-function
            // resource text.
            Assert.False(macro.GetValid());
            Assert.Equal(Program.RM.GetString("Warning_Channel_DigitFunctionNotAvailable"), macro.ValidityReason);
        }

        [Fact]
        public void FunctionDroppedOnAButtonBecomesItsActionUntilUndone()
        {
            Device device = dataManager.CreateDevice();
            dataManager.AddDevice(device);
            SerialFunction function = dataManager.CreateSerialFunction();
            function.Name = "Power";
            device.AddFunction(function);
            frame.InsertItem(InsertableItems.Button);
            ButtonItem button = (ButtonItem)page.GetItems()[0];
            // The default button may already hold actions, so the count is taken first and the
            // dropped action is expected at index count.
            int count = button.ActionList.ActionCount;
            // The operation a left-button drag out of Component Functions leaves on the function.
            typeof(Function).GetField("dragOperation", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(function, DragOperation.FunctionInsert);
            // Two pixels inside the button's top-left corner, converted to screen coordinates as
            // DragEventArgs carries them.
            System.Drawing.Point point = frame.PointToScreen(button.Position + new System.Drawing.Size(2, 2));
            System.Windows.Forms.DragEventArgs drop = new System.Windows.Forms.DragEventArgs(new System.Windows.Forms.DataObject(new DragObject(function)),
                0, point.X, point.Y, System.Windows.Forms.DragDropEffects.All, System.Windows.Forms.DragDropEffects.All);
            // OnDragDrop is non-public, so it is invoked by reflection. The drop goes through the
            // command manager, which is why undo removes the action.
            typeof(PageFrame).GetMethod("OnDragDrop", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(frame, new object[] { drop });

            Assert.Equal(count + 1, button.ActionList.ActionCount);
            FunctionAction action = Assert.IsType<FunctionAction>(button.ActionList.GetActions()[count]);
            Assert.Same(function, action.Function);
            Assert.Same(device, action.Device);
            project.CommandManager.Undo();
            Assert.Equal(count, button.ActionList.ActionCount);
        }

        [Fact]
        public void FunctionActionKeepsTheFunctionNameWhenTheFunctionGoes()
        {
            Device device = dataManager.CreateDevice();
            dataManager.AddDevice(device);
            SerialFunction function = dataManager.CreateSerialFunction();
            function.Name = "Power";
            device.AddFunction(function);
            FunctionAction action = dataManager.CreateFunctionAction();
            action.Device = device;
            action.Function = function;
            int renames = 0;
            // Only events whose args report a name change are counted.
            function.NameChanged += (s, e) => { if (e.NameChanged) renames++; };

            Assert.True(project.CommandManager.SubmitCommand(this, new FunctionNameCommand("On", function)));
            Assert.Equal(1, renames);
            Assert.Equal("On", action.FunctionName);

            // With its links dropped, the action loses its Function but keeps the last name it
            // saw, "On", and becomes invalid.
            function.DropAllLinks();
            Assert.Null(action.Function);
            Assert.Equal("On", action.FunctionName);
            Assert.False(action.Valid);
        }
    }
}
