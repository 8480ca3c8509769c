/*
 * Tests that drive the properties pane's settings pages as the form would. The constructor links a
 * PropertiesPane and a new PropertiesPaneController, loads the system projects, starts a new
 * solution and makes a TSU9600 project its active project. A test calls RefreshPane for a system
 * activity or a button, sets a control found by name or index on a tab, and runs its Leave
 * handler: directly when it is public, through Raise by reflection when it is private. Each test
 * checks that the value reached the model and, where a command was made, that CommandManager.Undo
 * brings back the old value.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zentevik.Pronto.Controls;
using Zentevik.Pronto.Editor;

namespace Editor.Tests
{
    /// <summary>
    /// The settings pages of the properties pane, filled by PropertiesPaneController for the
    /// selected element of a project made as File > New makes it; a change made on a page goes
    /// into the project as a command that undoes.
    /// </summary>
    [Collection("Project temporary folder")]
    public class SettingsTests
    {
        /// <summary>
        /// Static, so SystemProjectManager.Init runs only until it first succeeds; once it is true,
        /// later test instances skip it, and a false result is tried again by the next test after
        /// failing the assert.
        /// </summary>
        private static bool systemProjectsLoaded;
        private readonly PropertiesPane pane = new PropertiesPane(null);
        private readonly PropertiesPaneController controller;
        private readonly Project project;

        public SettingsTests()
        {
            // Pane and controller are linked both ways before any RefreshPane call.
            controller = new PropertiesPaneController(pane);
            pane.PropertiesPaneController = controller;
            if (!systemProjectsLoaded)
                systemProjectsLoaded = SystemProjectManager.Instance.Init();
            Assert.True(systemProjectsLoaded);
            Solution solution;
            // New returns its solution through an out parameter; the assert ends the test if no
            // solution was made.
            Assert.True(SolutionManager.Instance.New(out solution));
            project = ProjectFactory.CreateProject(ProntoType.TSU9600);
            solution.DataManager.AddProject(project);
            solution.ActiveProject = project;
        }

        [Fact]
        public void ControlPanelSettingsGoIntoTheProjectUndoAndClampTheTimeout()
        {
            SystemActivity system = project.GetSystemActivity();
            // Set before RefreshPane, which fills the pages from the activity's settings as they
            // stand at that moment.
            system.ControlPanelSettings.InheritFromSolution = false;
            controller.RefreshPane(system);
            ControlPanelBrightness before = system.ControlPanelSettings.LCDBrightness;

            Control backlight = pane.ControlPanelSettings1Tab.Controls["LCDBackLightSettingGroup"];
            ComboBox brightness = backlight.Controls["BrightnessComboBox"] as ComboBox;
            // Picks an index other than the current brightness (1 when it is 0, otherwise 0), so
            // the change is real and Undo has something to restore; the next assert relies on the
            // combo box index equalling the enum value.
            brightness.SelectedIndex = (int)before == 0 ? 1 : 0;
            Assert.Equal(brightness.SelectedIndex, (int)system.ControlPanelSettings.LCDBrightness);
            project.CommandManager.Undo();
            Assert.Equal(before, system.ControlPanelSettings.LCDBrightness);

            // A timeout above 240 seconds is refused and 240 is stored.
            TextBox timeout = backlight.Controls["lcdTimeoutPanel"].Controls["TimeOutTextBox1"] as TextBox;
            timeout.Text = "300";
            // Setting Text alone does not run the Leave handler, so Raise calls the private
            // handler by reflection, as focus leaving the box would.
            Raise(pane.ControlPanelSettings1Tab, "TimeOutTextBox1_Leave", timeout);
            Assert.Equal(240u, system.ControlPanelSettings.LCDTimeout);
        }

        [Fact]
        public void WifiPageTakesAnIpAddressAndRefusesOneOutOfRange()
        {
            SystemActivity system = project.GetSystemActivity();
            system.ControlPanelSettings.InheritFromSolution = false;
            controller.RefreshPane(system);
            // Each control is found by name inside the GrpIPSettings group; after a rename the
            // as-cast gives null and the test fails with a NullReferenceException.
            IPTextBoxControl address = pane.WirelessSettingsTab.Controls["GrpIPSettings"].Controls["IPAddressMaskedTextBox"] as IPTextBoxControl;

            address.Text = "192.168.1.20";
            // This Leave handler is public, so it is called directly rather than through Raise.
            pane.WirelessSettingsTab.IPAddressMaskedTextBox_Leave(address, EventArgs.Empty);
            Assert.Equal("192.168.1.20", system.ControlPanelSettings.WifiSettings.IPAddress);

            // 300 lies outside the 0 to 255 range of an IPv4 part.
            address.Text = "300.1.2.3";
            pane.WirelessSettingsTab.IPAddressMaskedTextBox_Leave(address, EventArgs.Empty);
            Assert.NotEqual("300.1.2.3", system.ControlPanelSettings.WifiSettings.IPAddress);
            Assert.Equal("0.0.0.0", system.ControlPanelSettings.WifiSettings.IPAddress);
        }

        [Fact]
        public void ButtonLabelTextGoesIntoTheButtonAndUndoes()
        {
            Page page = project.GetHomeActivity().GetPage(0);
            ButtonItem button = project.CreateDefaultButton();
            page.AddItem(button);
            controller.RefreshPane(button);

            // Controls[1] takes the label box by its position on the tab, so a change in the tab's
            // control order breaks this lookup.
            TextBox text = pane.LabelTab.Controls[1] as TextBox;
            text.Text = "Power";
            Raise(pane.LabelTab, "LabelTextBox_Leave", text);

            Assert.Equal("Power", button.Label.Text);
            project.CommandManager.Undo();
            // Only checks that the text is no longer Power, since the default label of a new
            // button is not fixed here.
            Assert.NotEqual("Power", button.Label.Text);
        }

        [Fact]
        public void ButtonLinksToTheActivitysHardKeyFromTheSystemProjectAndUndoes()
        {
            Page page = project.GetHomeActivity().GetPage(0);
            ButtonItem button = project.CreateDefaultButton();
            page.AddItem(button);
            // The link box is offered in the advanced view.
            UserPreferences.Instance.ApplicationViewMode = UserPreferences.ApplicationViewModeEnum.Advanced;
            try
            {
                controller.RefreshPane(button);
                // Checking the box alone makes the link; the Undo below shows that it went in as a
                // command.
                pane.LinkToHardButtonCheckbox.Checked = true;
            }
            finally
            {
                // The preference is a shared singleton, so it is reset in finally and a failure
                // above cannot leave later tests in the advanced view.
                UserPreferences.Instance.ApplicationViewMode = UserPreferences.ApplicationViewModeEnum.Standard;
            }

            Assert.True(button.IsLinkedToHardKey);
            Assert.Equal(KeyId.Home_RC54Exit, button.GetLinkedHardKey().KeyId);
            project.CommandManager.Undo();
            Assert.False(button.IsLinkedToHardKey);
        }

        /// <summary>Runs what leaving the box runs on a shown page.</summary>
        private static void Raise(Control page, string handler, Control box)
        {
            // Finds a non-public instance method by name on the page's runtime type and calls it
            // with the box as sender and empty event args; an unknown name makes GetMethod return
            // null and this line throw.
            page.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { box, EventArgs.Empty });
        }
    }
}
