/*
 * Keeps the properties pane's tab control in step with whatever the editor has selected. Each
 * RefreshPane overload takes one kind of element and returns early if that element is already
 * shown. Otherwise it unhooks the previous element's events and records which page was open for
 * the old page set. It rebuilds the page set only when the kind of element or the view mode
 * changes, then has each page refresh from the new element and stores that element in current. A
 * multi-selection overload sorts the chosen items by kind and routes them either to a single-item
 * refresh or to a shared multi-item page set. Clipboard commands, commits and the checkboxes above
 * the tab control act on the page or element currently shown.
 */
using System.Windows.Forms;
using System.Resources;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System;

namespace Zentevik.Pronto.Editor
{

  /// <summary>
  /// Fills the properties pane with the tab pages that belong to the selected element.
  /// </summary>
  public class PropertiesPaneController : IDisposable
  {

    #region IDisposable Members

    /// <summary>
    /// Only suppresses finalization for this controller; it releases nothing itself.
    /// </summary>
    public void Dispose()
    {
      System.GC.SuppressFinalize(this);
    }

    #endregion

    /// <summary>
    /// Element whose properties are on display. It is set at the end of each single-element refresh
    /// and set to null by Reset and by the multi-item paths when they switch sets. Refreshes
    /// compare it with their argument so that a repeated refresh of the same element returns early.
    /// </summary>
    private Element current;
    public Element CurrentElement { get { return current; } }
    /// <summary>
    /// Firm key paired with the hard key in current when the pane was filled through the two-key
    /// overload. It is null on the other paths and is part of that overload's early-return test.
    /// </summary>
    private FirmKey firmkey;
    private ResourceManager resourcemanager;


    private PropertiesPane pane;
    /// <summary>
    /// Holds every page of the pane, indexed by ListOfTabPages, so pages can be taken out of the
    /// tab control and added back later. The tab control itself holds only the pages of the set now
    /// shown.
    /// </summary>
    private TabPage[] tabs;

    /// <summary>
    /// Copy of the last multi-item selection. The selection overload compares against it to skip a
    /// selection it has already shown, and ResetPrevElementEvents reads it to know which shared
    /// pages to reset.
    /// </summary>
    private Collection<Item> items = new Collection<Item>();


    /// <summary>
    /// Which page set the tab control now holds. Refresh paths rebuild pages only when the set they
    /// need differs from this value, or when the view mode changed where that matters, and the
    /// value also indexes lastselectedtab.
    /// </summary>
    TypeOfTabSets setshowing;
    /// <summary>
    /// Last selected page per page set, indexed by the TypeOfTabSets value. Its 23 slots cover None
    /// through MasterProjectTabs; a set with a higher value would need a larger array.
    /// </summary>
    ListOfTabPages[] lastselectedtab = new ListOfTabPages[23];

    /// <summary>
    /// Becomes true once the UseSystemCheckBox handler is attached, so the key refresh paths attach
    /// it only once for the lifetime of the controller.
    /// </summary>
    private bool subscribe = false;
    /// <summary>
    /// While false, the checkbox handlers and the combo box handler return without submitting
    /// commands. It is cleared around programmatic changes to those controls so that copying a
    /// model value into the UI does not create a new command.
    /// </summary>
    private bool submit = true;

    /// <summary>
    /// View mode seen at the last RefreshNeeded call; Advanced adds extra pages to several sets.
    /// </summary>
    private UserPreferences.ApplicationViewModeEnum viewmode;

    /// <summary>
    /// Tab control origin when nothing sits above it, paired with the lower origin used when a
    /// checkbox row is shown; MoveTabControlUp and MoveTabControlDown switch between the two.
    /// </summary>
    private readonly System.Drawing.Point TABCONTROL_POSITION_WITHOUT_TOP_CONTROLS = new System.Drawing.Point(6, 6);
    private readonly System.Drawing.Point TABCONTROL_POSITION_WITH_TOP_CONTROLS = new System.Drawing.Point(6, 29);

    /// <summary>
    /// Takes the pane, remembers each of its pages in tabs and empties the tab control. It then
    /// seeds the default page for each set, fills the hard-key combo box and starts listening for
    /// preference changes.
    /// </summary>
    public PropertiesPaneController(PropertiesPane PropPane)
    {

      this.pane = PropPane;
      this.resourcemanager = Zentevik.Pronto.Editor.Program.RM;
      // Sized from the pane's page count, read before the Clear below. The assignments that follow
      // fill indices 0 to 23, so the pane must start with at least 24 pages, and each index equals
      // the ListOfTabPages value of that page.
      tabs = new System.Windows.Forms.TabPage[pane.TabControl.TabPages.Count];

      tabs[0] = pane.ActionsTab;
      tabs[1] = pane.ProjectTab;
      tabs[2] = pane.ButtonAppearanceTab;
      tabs[3] = pane.PanelAppearanceTab;
      tabs[4] = pane.GroupAppearanceTab;
      tabs[5] = pane.ActivityAppearanceTab;
      tabs[6] = pane.SystemItemAppearanceTab;
      tabs[7] = pane.LabelTab;
      tabs[8] = pane.NoPropertiesTab;
      tabs[9] = pane.ActivityPageLabelTab;
      tabs[10] = pane.ControlPanelSettings1Tab;
      tabs[11] = pane.ControlPanelSettings2Tab;
      tabs[12] = pane.WirelessSettingsTab;
      tabs[13] = pane.LutronSettingsTab;
      tabs[14] = pane.EscientSettingsTab;
      tabs[15] = pane.ScenesTab;
      tabs[16] = pane.iMergeSettingsTab;
      tabs[17] = pane.WindowsMediaServerSettingsTab;
      tabs[18] = pane.PanelAdvancedTab;
      tabs[19] = pane.PageAdvancedTab;
      tabs[20] = pane.ActivityAdvancedTab;
      tabs[21] = pane.ActivityIncludesTab;
      // Slot 22 holds the solution network page, which is the page reached wherever
      // ListOfTabPages.MasterProjectNetworkTab is used as the index.
      tabs[22] = pane.SolutionNetworkTab;
      tabs[23] = pane.MasterProjectTab;

      // From here on the tab control holds only the pages of one set, added by the refresh
      // methods.
      pane.TabControl.TabPages.Clear();

      setshowing = TypeOfTabSets.None;
      // The None slot starts at OutOfBounds, which matches no case in any of the selection
      // switches.
      lastselectedtab[(int)TypeOfTabSets.None] = ListOfTabPages.OutOfBounds;
      // Default page per set, used when a set is shown and the page open just before does not
      // belong to it. For example, the first time a normal activity is shown after a button's
      // appearance page was open, ActivityAppearanceTab is selected.
      lastselectedtab[(int)TypeOfTabSets.SystemActivityTabs] = ListOfTabPages.ProjectTab;
      lastselectedtab[(int)TypeOfTabSets.NormalActivityTabs] = ListOfTabPages.ActivityAppearanceTab;
      lastselectedtab[(int)TypeOfTabSets.EscientActivityTabs] = ListOfTabPages.EscientSettingsTab;
      lastselectedtab[(int)TypeOfTabSets.LutronActivityTabs] = ListOfTabPages.LutronSettingsTab;
      lastselectedtab[(int)TypeOfTabSets.iMergeActivityTabs] = ListOfTabPages.iMergeSettingsTab;
      lastselectedtab[(int)TypeOfTabSets.MCEActivityTabs] = ListOfTabPages.WindowsMediaServerSettingsTab;
      lastselectedtab[(int)TypeOfTabSets.SpecialPageTabs] = ListOfTabPages.NoPropertiesTab;
      lastselectedtab[(int)TypeOfTabSets.NormalPageTabs] = ListOfTabPages.LabelTab;
      lastselectedtab[(int)TypeOfTabSets.ButtonItemTabs] = ListOfTabPages.ButtonAppearanceTab;
      lastselectedtab[(int)TypeOfTabSets.MulButtonItemsTabs] = ListOfTabPages.ButtonAppearanceTab;
      lastselectedtab[(int)TypeOfTabSets.MulPanelItemTabs] = ListOfTabPages.PanelAppearanceTab;
      lastselectedtab[(int)TypeOfTabSets.PanelItemTabs] = ListOfTabPages.PanelAppearanceTab;
      lastselectedtab[(int)TypeOfTabSets.SystemItemTabs] = ListOfTabPages.SystemItemAppearanceTab;
      lastselectedtab[(int)TypeOfTabSets.MulSystemItemTabs] = ListOfTabPages.NoPropertiesTab;
      lastselectedtab[(int)TypeOfTabSets.GroupItemTabs] = ListOfTabPages.GroupAppearanceTab;
      lastselectedtab[(int)TypeOfTabSets.FirmKeyTabs] = ListOfTabPages.ActionsTab;
      lastselectedtab[(int)TypeOfTabSets.HardKeyTabs] = ListOfTabPages.ActionsTab;
      lastselectedtab[(int)TypeOfTabSets.MacroCategoryTabs] = ListOfTabPages.ActivityPageLabelTab;
      lastselectedtab[(int)TypeOfTabSets.MacroTabs] = ListOfTabPages.ActivityPageLabelTab;
      lastselectedtab[(int)TypeOfTabSets.MasterProjectTabs] = ListOfTabPages.MasterProjectTab;


      // Each supported key id becomes a combo box entry whose Tag is the KeyId.
      // SetLinkToHardButtonControls and the combo box handler read that Tag back to match a
      // button's key.
      foreach (KeyId keyId in KeyAliasAction.SUPPORTED_KEYIDS)
      {
        ComboBoxItem cbi = new ComboBoxItem(StringEnum.GetStringValue(keyId), keyId);
        pane.LinkToHardButtonComboBox.Items.Add(cbi);
      }

      // Preference changes reach UpdateViewMode through this handler, which refreshes the pane
      // when the view mode changes.
      UserPreferences.Instance.PreferencesChanged += new EventHandler<UserPreferences.PreferencesChangedEventArgs>(this.PreferencesChanged);


    }

        #region helper semi-commands

        static public System.Drawing.Point AllowedPosition { get { return new System.Drawing.Point(639, 479); } }

        /// <summary>
        /// Reapplies the layout for the use-system checkbox from its current visibility. When it is
        /// visible it is shown again, which hides the other top controls and moves the tab control
        /// down; otherwise it is hidden and the tab control moves up.
        /// </summary>
        public void Refresh()
        {
            if (pane.UseSystemCheckBox.Visible == true)
            {
                ShowUseSystemCheckBox();
            }
            else
            {
                HideUseSystemCheckBox();
            }
        }


        /// <summary>
        /// Only sets SelectedTab, so the system activity pages need to be in the tab control
        /// already; a value without a case leaves the selection unchanged.
        /// </summary>
        public void ShowSystemActivityTab(SystemPropertyPage property)
        {
            switch (property)
            {
                case SystemPropertyPage.ProjectName:
                    pane.TabControl.SelectedTab = pane.ProjectTab;
                    break;
                case SystemPropertyPage.SystemBackgroundImage:
                    pane.TabControl.SelectedTab = pane.ActivityAppearanceTab;
                    break;
                case SystemPropertyPage.WiFiSettings:
                    pane.TabControl.SelectedTab = pane.WirelessSettingsTab;
                    break;
                case SystemPropertyPage.Settings:
                    pane.TabControl.SelectedTab = pane.ControlPanelSettings1Tab;
                    break;
            }
        }

        /// <summary>
        /// Shows the solution's pages. Unlike the other overloads it starts with Reset, which
        /// empties the tab control and sets setshowing to None, so the pages are rebuilt on every
        /// call that gets past the same-element check.
        /// </summary>
        public void RefreshPane(Solution solution)
        {
            if (solution == null) return;                   // That can only mean something wrong
            if (current == solution) return;                // This refresh is done lot's of time from different places
            Reset();
            // Because Reset has just emptied the tab control, this stores OutOfBounds into the
            // None slot, and previousset below is OutOfBounds as well.
            lastselectedtab[(int)setshowing] = CurrentlySelectedTab();			// Save the current tab we are on

            ListOfTabPages previousset = (ListOfTabPages)lastselectedtab[(int)setshowing];
            pane.Text = resourcemanager.GetString("SolutionProperties");


            HideAllTopControls();

            // After Reset setshowing is None, so this branch runs on every call that reaches it.
            if (setshowing != TypeOfTabSets.MasterProjectTabs)         // reload tabs
            {
                // current is already null after Reset, so only a multi-item selection still held
                // in items can cause pages to be reset here.
                ResetPrevElementEvents();
                pane.TabControl.Hide();
                pane.TabControl.TabPages.Clear();
                // MasterProjectNetworkTab indexes slot 22, the solution network page.
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.MasterProjectTab]);
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.MasterProjectNetworkTab]);
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ControlPanelSettings1Tab]);
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ControlPanelSettings2Tab]);
                setshowing = TypeOfTabSets.MasterProjectTabs;

                // Keeps a control panel settings page if that was the page open before. Anything
                // else falls back to the page remembered for this set, which starts as
                // MasterProjectTab; that value matches no case in the next switch, so the tab
                // control keeps its own selection.
                switch (previousset)
                {
                    // in that case the user jumped from a system activity to the project element
                    case ListOfTabPages.ControlPanelSettings1Tab:
                    case ListOfTabPages.ControlPanelSettings2Tab:
                        break;
                    default:
                        previousset = (ListOfTabPages)lastselectedtab[(int)setshowing];
                        break;
                }

                switch (previousset)
                {
                    case ListOfTabPages.ControlPanelSettings1Tab:
                        pane.TabControl.SelectedTab = pane.ControlPanelSettings1Tab;
                        break;
                    case ListOfTabPages.ControlPanelSettings2Tab:
                        pane.TabControl.SelectedTab = pane.ControlPanelSettings2Tab;
                        break;
                }
            }

            // The pages are refreshed whether or not the set was rebuilt, so they always show this
            // solution.
            pane.MasterProjectTab.RefreshPage(solution);
            pane.SolutionNetworkTab.RefreshPage(solution);
            pane.ControlPanelSettings1Tab.RefreshPage(solution);
            pane.ControlPanelSettings2Tab.RefreshPage(solution);


            pane.TabControl.Show();

            // Set last, after the pages are filled. The multi-item copy is dropped so that a later
            // selection of the same items is not taken as a repeat.
            current = solution;
            firmkey = null;
            items.Clear();

        }

        /// <summary>
        /// Shows an activity's pages and picks the set by activity type. The early return is
        /// skipped when the view mode changed, because RefreshNeeded has just stored the new mode
        /// and the Advanced-only pages must be added or removed.
        /// </summary>
        public void RefreshPane(Activity activity)
        {
            if (activity == null) return;                   // That can only mean something wrong

            bool newmode = RefreshNeeded();
            if ((current == activity) && (newmode == false)) return;   // This refresh is done lot's of time from different places

            // Unhooked while current still refers to the old element; once current is replaced,
            // these handlers could no longer be found to remove.
            UnsubscribeToCurrentElementEvents();
            // The page open in the old set is saved into the old set's slot and read straight back
            // as previousset, which is the page the user was on before this switch.
            lastselectedtab[(int)setshowing] = CurrentlySelectedTab();			// Save the current tab we are on

            ListOfTabPages previousset = (ListOfTabPages)lastselectedtab[(int)setshowing];
            pane.Text = resourcemanager.GetString("ActivityProperties");


            HideAllTopControls();

            switch (activity.Type)
            {
                case ActivityType.System:
                    pane.Text = resourcemanager.GetString("SystemProperties");

                    // The system set is rebuilt by RefreshSystemProperties, which reads the saved
                    // page itself.
                    if ((setshowing != TypeOfTabSets.SystemActivityTabs) || newmode) RefreshSystemProperties();
                    // The master project checkbox reflects whether the system activity's control
                    // panel settings inherit from the solution. It is shown after
                    // HideAllTopControls, so it is the only top control on this path.
                    SystemActivity system = activity as SystemActivity;
                    if (system != null)
                    {
                        pane.UseMasterProjectPropertiesCheckbox.Checked = system.ControlPanelSettings.InheritFromSolution;
                        ShowUseMasterProjectPropertiesCheckBox();
                    }
                    
                    pane.ProjectTab.RefreshPage(activity as SystemActivity);
                    pane.ActivityAppearanceTab.RefreshPage(activity);
                    pane.WirelessSettingsTab.RefreshPage(activity as SystemActivity);
                    pane.ControlPanelSettings1Tab.RefreshPage(activity as SystemActivity);
                    pane.ControlPanelSettings2Tab.RefreshPage(activity as SystemActivity);
                    // The includes page is refreshed only in Advanced mode, the only mode in which
                    // RefreshSystemProperties adds it.
                    if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                    {
                        pane.ActivityIncludesTab.RefreshPage(activity as SystemActivity);
                    }
                    pane.TabControl.Show();

                    break;

                case ActivityType.Normal:
                case ActivityType.Home:

                    if ((setshowing != TypeOfTabSets.NormalActivityTabs) || newmode)
                    {
                        ResetPrevElementEvents();
                        pane.TabControl.Hide();
                        pane.TabControl.TabPages.Clear();
                        // Advanced mode adds the activity advanced page and the includes page;
                        // IncludesTab indexes slot 21, which is ActivityIncludesTab.
                        pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActivityPageLabelTab]);
                        pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActivityAppearanceTab]);
                        pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActionsTab]);
                        if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                        {
                            pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActivityAdvancedTab]);
                        }
                        if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                        {
                            pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.IncludesTab]);
                        }

                        setshowing = TypeOfTabSets.NormalActivityTabs;

                        // If the page the user was on exists in this set it is kept, so coming
                        // from a button's ActionsTab leaves ActionsTab in front. Otherwise the
                        // page last used with this set is chosen.
                        switch (previousset)
                        {
                            case ListOfTabPages.ActivityPageLabelTab:
                            case ListOfTabPages.ActivityAppearanceTab:
                            case ListOfTabPages.ActionsTab:
                            case ListOfTabPages.IncludesTab:
                                break;
                            default:
                                previousset = (ListOfTabPages)lastselectedtab[(int)setshowing];
                                break;
                        }

                        switch (previousset)
                        {
                            case ListOfTabPages.ActionsTab:
                                pane.TabControl.SelectedTab = pane.ActionsTab;
                                break;
                            case ListOfTabPages.ActivityAppearanceTab:
                                pane.TabControl.SelectedTab = pane.ActivityAppearanceTab;
                                break;
                            case ListOfTabPages.ActivityPageLabelTab:
                                pane.TabControl.SelectedTab = pane.ActivityPageLabelTab;
                                break;
                            case ListOfTabPages.ActivityAdvancedTab:
                                if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                                {
                                    pane.TabControl.SelectedTab = pane.ActivityAdvancedTab;
                                }
                                break;
                            case ListOfTabPages.IncludesTab:
                                if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                                {
                                    pane.TabControl.SelectedTab = pane.ActivityIncludesTab;
                                }
                                break;
                        }
                    }

                    // The pages are refreshed on every call, rebuilt or not, so moving between two
                    // normal activities only reloads their contents.
                    pane.ActivityPageLabelTab.RefreshPage(activity);
                    pane.ActivityAppearanceTab.RefreshPage(activity);
                    pane.ActionsTab.RefreshPage(activity);
                    if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                    {
                        pane.ActivityAdvancedTab.RefreshPage(activity);
                    }
                    if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                    {
                        pane.ActivityIncludesTab.RefreshPage(activity);
                    }
                    pane.TabControl.Show();

                    break;

                // The Escient, Lutron, Windows Media Center and iMerge sets have no Advanced-only
                // pages, so their rebuild tests ignore a view mode change.
                case ActivityType.EscientServer:

                    if (setshowing != TypeOfTabSets.EscientActivityTabs)
                    {
                        ResetPrevElementEvents();
                        pane.TabControl.Hide();
                        pane.TabControl.TabPages.Clear();
                        pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActivityPageLabelTab]);
                        pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActionsTab]);
                        pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.EscientSettingsTab]);

                        setshowing = TypeOfTabSets.EscientActivityTabs;

                        switch (previousset)
                        {
                            case ListOfTabPages.ActionsTab:
                            case ListOfTabPages.ActivityPageLabelTab:
                            case ListOfTabPages.EscientSettingsTab:
                                break;
                            default:
                                previousset = (ListOfTabPages)lastselectedtab[(int)setshowing];
                                break;
                        }

                        switch (previousset)
                        {
                            case ListOfTabPages.ActivityPageLabelTab:
                                pane.TabControl.SelectedTab = pane.ActivityPageLabelTab;
                                break;
                            case ListOfTabPages.ActionsTab:
                                pane.TabControl.SelectedTab = pane.ActionsTab;
                                break;
                            case ListOfTabPages.EscientSettingsTab:
                                pane.TabControl.SelectedTab = pane.EscientSettingsTab;
                                break;
                        }
                    }

                    pane.ActivityPageLabelTab.RefreshPage(activity);
                    pane.ActionsTab.RefreshPage(activity);
                    pane.EscientSettingsTab.RefreshPage(activity);
                    pane.TabControl.Show();

                    break;

                case ActivityType.LutronLighting:

                    if (setshowing != TypeOfTabSets.LutronActivityTabs)
                    {
                        ResetPrevElementEvents();
                        pane.TabControl.Hide();
                        pane.TabControl.TabPages.Clear();
                        pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActivityPageLabelTab]);
                        pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActionsTab]);
                        pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.LutronSettingsTab]);
                        pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ScenesTab]);

                        setshowing = TypeOfTabSets.LutronActivityTabs;

                        switch (previousset)
                        {
                            case ListOfTabPages.ActionsTab:
                            case ListOfTabPages.ActivityPageLabelTab:
                            case ListOfTabPages.LutronSettingsTab:
                            case ListOfTabPages.ScenesTab:
                                break;
                            default:
                                previousset = (ListOfTabPages)lastselectedtab[(int)setshowing];
                                break;
                        }

                        switch (previousset)
                        {
                            case ListOfTabPages.ActivityPageLabelTab:
                                pane.TabControl.SelectedTab = pane.ActivityPageLabelTab;
                                break;
                            case ListOfTabPages.ActionsTab:
                                pane.TabControl.SelectedTab = pane.ActionsTab;
                                break;
                            case ListOfTabPages.LutronSettingsTab:
                                pane.TabControl.SelectedTab = pane.LutronSettingsTab;
                                break;
                            case ListOfTabPages.ScenesTab:
                                pane.TabControl.SelectedTab = pane.ScenesTab;
                                break;
                        }
                    }


                    pane.ActivityPageLabelTab.RefreshPage(activity);
                    pane.ActionsTab.RefreshPage(activity);
                    pane.LutronSettingsTab.RefreshPage(activity);
                    pane.ScenesTab.RefreshPage(activity);
                    pane.TabControl.Show();

                    break;

                case ActivityType.WindowsMediaCenter:

                    if (setshowing != TypeOfTabSets.MCEActivityTabs)
                    {
                        ResetPrevElementEvents();
                        pane.TabControl.Hide();
                        pane.TabControl.TabPages.Clear();
                        pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActivityPageLabelTab]);
                        pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActionsTab]);
                        pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.WindowsMediaServerSettingsTab]);

                        setshowing = TypeOfTabSets.MCEActivityTabs;

                        switch (previousset)
                        {
                            case ListOfTabPages.ActionsTab:
                            case ListOfTabPages.ActivityPageLabelTab:
                            case ListOfTabPages.WindowsMediaServerSettingsTab:
                                break;
                            default:
                                previousset = (ListOfTabPages)lastselectedtab[(int)setshowing];
                                break;
                        }

                        switch (previousset)
                        {
                            case ListOfTabPages.ActivityPageLabelTab:
                                pane.TabControl.SelectedTab = pane.ActivityPageLabelTab;
                                break;
                            case ListOfTabPages.ActionsTab:
                                pane.TabControl.SelectedTab = pane.ActionsTab;
                                break;
                            case ListOfTabPages.WindowsMediaServerSettingsTab:
                                pane.TabControl.SelectedTab = pane.WindowsMediaServerSettingsTab;
                                break;
                        }
                    }

                    pane.WindowsMediaServerSettingsTab.RefreshPage(activity);
                    pane.ActionsTab.RefreshPage(activity);
                    pane.ActivityPageLabelTab.RefreshPage(activity);
                    pane.TabControl.Show();

                    break;
                case ActivityType.IMergeServer:

                    if (setshowing != TypeOfTabSets.iMergeActivityTabs)
                    {
                        ResetPrevElementEvents();
                        pane.TabControl.Hide();
                        pane.TabControl.TabPages.Clear();
                        pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActivityPageLabelTab]);
                        pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActionsTab]);
                        pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.iMergeSettingsTab]);

                        setshowing = TypeOfTabSets.iMergeActivityTabs;

                        switch (previousset)
                        {
                            case ListOfTabPages.ActionsTab:
                            case ListOfTabPages.ActivityPageLabelTab:
                            case ListOfTabPages.iMergeSettingsTab:
                                break;
                            default:
                                previousset = (ListOfTabPages)lastselectedtab[(int)setshowing];
                                break;
                        }

                        switch (previousset)
                        {
                            case ListOfTabPages.ActivityPageLabelTab:
                                pane.TabControl.SelectedTab = pane.ActivityPageLabelTab;
                                break;
                            case ListOfTabPages.ActionsTab:
                                pane.TabControl.SelectedTab = pane.ActionsTab;
                                break;
                            case ListOfTabPages.iMergeSettingsTab:
                                pane.TabControl.SelectedTab = pane.iMergeSettingsTab;
                                break;
                        }
                    }

                    pane.iMergeSettingsTab.RefreshPage(activity);
                    pane.ActionsTab.RefreshPage(activity);
                    pane.ActivityPageLabelTab.RefreshPage(activity);
                    pane.TabControl.Show();

                    break;
            }

            // SubscribeToControlPanelSettingsEvents reads current and acts only when it is a
            // system activity, so it has to follow this assignment.
            current = activity;
            SubscribeToControlPanelSettingsEvents();
            firmkey = null;
            items.Clear();

        }

        /// <summary>
        /// Rebuilds the system activity set on every call. It reads the page saved for the set that
        /// was showing, which callers store just before calling, and keeps it if it belongs to the
        /// system set. Otherwise it uses the page last used with the system set, which is
        /// ProjectTab by default.
        /// </summary>
        private void RefreshSystemProperties()
        {
            ListOfTabPages previousset = (ListOfTabPages)lastselectedtab[(int)setshowing];
            ResetPrevElementEvents();
            pane.TabControl.Hide();
            pane.TabControl.TabPages.Clear();
            pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ProjectTab]);
            pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActivityAppearanceTab]);
            pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.WirelessSettingsTab]);
            pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ControlPanelSettings1Tab]);
            pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ControlPanelSettings2Tab]);
            if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
            {
                // IncludesTab indexes slot 21, ActivityIncludesTab, which is added only in
                // Advanced mode.
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.IncludesTab]);
            }
            setshowing = TypeOfTabSets.SystemActivityTabs;
            switch (previousset)
            {
                case ListOfTabPages.ProjectTab:
                case ListOfTabPages.ActivityAppearanceTab:
                case ListOfTabPages.ControlPanelSettings1Tab:
                case ListOfTabPages.ControlPanelSettings2Tab:
                case ListOfTabPages.WirelessSettingsTab:
                case ListOfTabPages.IncludesTab:
                    break;

                default:
                    previousset = (ListOfTabPages)lastselectedtab[(int)setshowing];
                    break;
            }

            switch (previousset)
            {
                case ListOfTabPages.ProjectTab:
                    pane.TabControl.SelectedTab = pane.ProjectTab;
                    break;

                case ListOfTabPages.ActivityAppearanceTab:
                    pane.TabControl.SelectedTab = pane.ActivityAppearanceTab;
                    break;

                case ListOfTabPages.WirelessSettingsTab:
                    pane.TabControl.SelectedTab = pane.WirelessSettingsTab;
                    break;

                case ListOfTabPages.ControlPanelSettings1Tab:
                    pane.TabControl.SelectedTab = pane.ControlPanelSettings1Tab;
                    break;

                case ListOfTabPages.ControlPanelSettings2Tab:
                    pane.TabControl.SelectedTab = pane.ControlPanelSettings2Tab;
                    break;

                case ListOfTabPages.IncludesTab:
                    if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                    {
                        pane.TabControl.SelectedTab = pane.ActivityIncludesTab;
                    }
                    break;
            }
        }

        /// <summary>
        /// Shows the project through its system activity. The system set is rebuilt on every call
        /// that passes the early return, and each page is filled from project.GetSystemActivity(),
        /// while current becomes the project itself.
        /// </summary>
        public void RefreshPane(Project project)
        {
            if (project == null) return;                   // That can only mean something wrong

            bool newmode = RefreshNeeded();
            if ((current == project) && (newmode == false)) return;   // This refresh is done lot's of time from different places

            UnsubscribeToCurrentElementEvents();
            lastselectedtab[(int)setshowing] = CurrentlySelectedTab();			// Save the current tab we are on

            HideAllTopControls();

            pane.Text = resourcemanager.GetString("SystemProperties");

            RefreshSystemProperties();
            SystemActivity system = project.GetSystemActivity();
            // Without a system activity the checkbox stays hidden, and the pages below receive
            // null.
            if (system != null)
            {
                pane.UseMasterProjectPropertiesCheckbox.Checked = system.ControlPanelSettings.InheritFromSolution;
                ShowUseMasterProjectPropertiesCheckBox();
            }
            
            pane.ProjectTab.RefreshPage(system);
            pane.ActivityAppearanceTab.RefreshPage(system);
            pane.WirelessSettingsTab.RefreshPage(system);
            pane.ControlPanelSettings1Tab.RefreshPage(system);
            pane.ControlPanelSettings2Tab.RefreshPage(system);
            if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
            {
                pane.ActivityIncludesTab.RefreshPage(system);
            }
            pane.TabControl.Show();

            current = project;
            // SubscribeToControlPanelSettingsEvents attaches its handler only when current's
            // ElementType is SystemActivity.
            SubscribeToControlPanelSettingsEvents();
            firmkey = null;
            items.Clear();

        }

        /// <summary>
        /// Normal, home and overlay pages share the label page and, in Advanced mode, the page
        /// advanced tab. System pages and any other type get the no-properties page.
        /// </summary>
        public void RefreshPane(Page page)
        {
            if (page == null) return;                   // That can only mean something wrong

            bool newmode = RefreshNeeded();
            if ((current == page) && (newmode == false)) return;   // This refresh is done lot's of time from different places

            UnsubscribeToCurrentElementEvents();
            lastselectedtab[(int)setshowing] = CurrentlySelectedTab();			// Save the current tab we are on

            ListOfTabPages previousset = (ListOfTabPages)lastselectedtab[(int)setshowing];

            pane.Text = resourcemanager.GetString("PageProperties");


            HideAllTopControls();

            switch (page.Type)
            {
                case PageType.Normal:
                case PageType.Home:
                case PageType.Overlay:
                    // Prepare the three possible pages
                    // reload tabs
                    if ((setshowing != TypeOfTabSets.NormalPageTabs) || newmode)
                    {
                        ResetPrevElementEvents();
                        pane.TabControl.Hide();
                        pane.TabControl.TabPages.Clear();
                        pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActivityPageLabelTab]);
                        if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                        {
                            pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.PageAdvancedTab]);
                        }
                        setshowing = TypeOfTabSets.NormalPageTabs;

                        switch (previousset)
                        {
                            case ListOfTabPages.ActivityPageLabelTab:
                            case ListOfTabPages.PageAdvancedTab:
                                break;

                            default:
                                previousset = (ListOfTabPages)lastselectedtab[(int)setshowing];
                                break;
                        }

                        switch (previousset)
                        {
                            case ListOfTabPages.ActivityPageLabelTab:
                                pane.TabControl.SelectedTab = pane.ActivityPageLabelTab;
                                break;

                            case ListOfTabPages.PageAdvancedTab:
                                if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                                {
                                    pane.TabControl.SelectedTab = pane.PageAdvancedTab;
                                }
                                break;
                        }
                    }


                    pane.ActivityPageLabelTab.RefreshPage(page);
                    if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                    {
                        pane.PageAdvancedTab.RefreshPage(page);
                    }
                    pane.TabControl.Show();

                    break;

                case PageType.System:
                default:

                    // Prepare the special system page
                    if (setshowing != TypeOfTabSets.SpecialPageTabs)
                    {
                        ResetPrevElementEvents();
                        pane.TabControl.Hide();
                        pane.TabControl.TabPages.Clear();
                        pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.NoPropertiesTab]);
                        setshowing = TypeOfTabSets.SpecialPageTabs;
                    }
                    pane.NoPropertiesTab.RefreshPage();
                    pane.TabControl.Show();

                    break;

            }
            current = page;
            firmkey = null;
            items.Clear();

        }

        /// <summary>
        /// Macro activities get the label page plus, in Advanced mode, the panel advanced page.
        /// Unlike the activity and page paths, the selection here comes from the page remembered
        /// for this set rather than from the page open before the switch.
        /// </summary>
        public void RefreshPane(MacroActivity activity)
        {
            if (activity == null) return;                   // That can only mean something wrong

            bool newmode = RefreshNeeded();
            if ((current == activity) && (newmode == false)) return;   // This refresh is done lot's of time from different places

            UnsubscribeToCurrentElementEvents();
            lastselectedtab[(int)setshowing] = CurrentlySelectedTab();			// Save the current tab we are on

            pane.Text = resourcemanager.GetString("MacroActivityProperties");

            HideAllTopControls();

            if ((setshowing != TypeOfTabSets.MacroActivityTabs) || newmode)
            {
                ResetPrevElementEvents();
                pane.TabControl.Hide();
                pane.TabControl.TabPages.Clear();
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActivityPageLabelTab]);
                if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                {
                    pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.PanelAdvancedTab]);
                }
                setshowing = TypeOfTabSets.MacroActivityTabs;

                switch (lastselectedtab[(int)setshowing])
                {
                    case ListOfTabPages.LabelTab:
                        pane.TabControl.SelectedTab = pane.LabelTab;
                        break;

                    case ListOfTabPages.PanelAdvancedTab:
                        if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                        {
                            pane.TabControl.SelectedTab = pane.PanelAdvancedTab;
                        }
                        break;
                }
            }

            pane.ActivityPageLabelTab.RefreshPage(activity);
            if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
            {
                pane.PanelAdvancedTab.RefreshPage(activity);
            }
            pane.TabControl.Show();

            current = activity;
            firmkey = null;
            items.Clear();

        }

        /// <summary>
        /// Same page layout as macro activities, but tracked as its own set so each remembers its
        /// own last page.
        /// </summary>
        public void RefreshPane(MacroCategory macroCategory)
        {
            if (macroCategory == null) return;                   // That can only mean something wrong

            bool newmode = RefreshNeeded();
            if ((current == macroCategory) && (newmode == false)) return;   // This refresh is done lot's of time from different places

            UnsubscribeToCurrentElementEvents();
            lastselectedtab[(int)setshowing] = CurrentlySelectedTab();			// Save the current tab we are on

            pane.Text = resourcemanager.GetString("MacroCategoryProperties");

            HideAllTopControls();

            if ((setshowing != TypeOfTabSets.MacroCategoryTabs) || newmode)
            {
                ResetPrevElementEvents();
                pane.TabControl.Hide();
                pane.TabControl.TabPages.Clear();
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActivityPageLabelTab]);
                if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                {
                    pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.PanelAdvancedTab]);
                }
                setshowing = TypeOfTabSets.MacroCategoryTabs;

                // The seeded value for this set, ActivityPageLabelTab, matches no case, so on
                // first use the tab control keeps its own selection.
                switch (lastselectedtab[(int)setshowing])
                {
                    case ListOfTabPages.LabelTab:
                        pane.TabControl.SelectedTab = pane.LabelTab;
                        break;

                    case ListOfTabPages.PanelAdvancedTab:
                        if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                        {
                            pane.TabControl.SelectedTab = pane.PanelAdvancedTab;
                        }
                        break;
                }
            }

            pane.ActivityPageLabelTab.RefreshPage(macroCategory);
            if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
            {
                pane.PanelAdvancedTab.RefreshPage(macroCategory);
            }
            pane.TabControl.Show();

            current = macroCategory;
            firmkey = null;
            items.Clear();

        }

        /// <summary>
        /// Macros add the actions page to the macro category layout.
        /// </summary>
        public void RefreshPane(Macro macro)
        {
            if (macro == null) return;                   // That can only mean something wrong

            bool newmode = RefreshNeeded();
            if ((current == macro) && (newmode == false)) return;   // This refresh is done lot's of time from different places

            UnsubscribeToCurrentElementEvents();
            lastselectedtab[(int)setshowing] = CurrentlySelectedTab();			// Save the current tab we are on

            pane.Text = resourcemanager.GetString("MacroProperties");

            HideAllTopControls();

            if ((setshowing != TypeOfTabSets.MacroTabs) || newmode)
            {
                ResetPrevElementEvents();
                pane.TabControl.Hide();
                pane.TabControl.TabPages.Clear();
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActivityPageLabelTab]);
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActionsTab]);
                if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                {
                    pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.PanelAdvancedTab]);
                }
                setshowing = TypeOfTabSets.MacroTabs;

                switch (lastselectedtab[(int)setshowing])
                {
                    case ListOfTabPages.LabelTab:
                        pane.TabControl.SelectedTab = pane.LabelTab;
                        break;

                    case ListOfTabPages.ActionsTab:
                        pane.TabControl.SelectedTab = pane.ActionsTab;
                        break;

                    case ListOfTabPages.PanelAdvancedTab:
                        if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                        {
                            pane.TabControl.SelectedTab = pane.PanelAdvancedTab;
                        }
                        break;
                }
            }

            pane.ActivityPageLabelTab.RefreshPage(macro);
            pane.ActionsTab.RefreshPage(macro);
            if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
            {
                pane.PanelAdvancedTab.RefreshPage(macro);
            }
            pane.TabControl.Show();

            current = macro;
            firmkey = null;
            items.Clear();

        }

        /// <summary>
        /// Shows a single button with the label, appearance and actions pages and, in Advanced
        /// mode, the panel advanced page. The hard-key link controls are then placed above the tab
        /// control.
        /// </summary>
        public void RefreshPane(ButtonItem button)
        {
            if (button == null) return;                   // That can only mean something wrong

            bool newmode = RefreshNeeded();
            if ((current == button) && (newmode == false)) return;   // This refresh is done lot's of time from different places

            UnsubscribeToCurrentElementEvents();
            lastselectedtab[(int)setshowing] = CurrentlySelectedTab();			// Save the current tab we are on

            pane.Text = resourcemanager.GetString("ButtonProperties");


            // Other top controls are hidden here; ShowLinkToHardButtonControls below shows the link
            // controls when they apply.
            HideAllTopControls();
            if ((setshowing != TypeOfTabSets.ButtonItemTabs) || newmode)
            {
                ResetPrevElementEvents();
                pane.TabControl.Hide();
                pane.TabControl.TabPages.Clear();
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.LabelTab]);
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ButtonAppearanceTab]);
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActionsTab]);
                if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                {
                    pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.PanelAdvancedTab]);
                }

                setshowing = TypeOfTabSets.ButtonItemTabs;

                // Chooses from the page remembered for the button set; the ProjectTab case selects
                // nothing.
                switch (lastselectedtab[(int)setshowing])
                {
                    case ListOfTabPages.ProjectTab:
                        break;

                    case ListOfTabPages.LabelTab:
                        pane.TabControl.SelectedTab = pane.LabelTab;
                        break;

                    case ListOfTabPages.ButtonAppearanceTab:
                        pane.TabControl.SelectedTab = pane.ButtonAppearanceTab;
                        break;

                    case ListOfTabPages.ActionsTab:
                        pane.TabControl.SelectedTab = pane.ActionsTab;
                        break;

                    case ListOfTabPages.PanelAdvancedTab:
                        if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                        {
                            pane.TabControl.SelectedTab = pane.PanelAdvancedTab;
                        }
                        break;
                }
            }

            pane.LabelTab.RefreshPage(button);
            pane.ButtonAppearanceTab.RefreshPage(button);
            pane.ActionsTab.RefreshPage(button);
            if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
            {
                pane.PanelAdvancedTab.RefreshPage(button);
            }
            pane.TabControl.Show();

            // The order matters here. current must already be the button before
            // SubscribeToButtonEvents and both link-control methods, which all read it.
            // ShowLinkToHardButtonControls attaches the control handlers before
            // SetLinkToHardButtonControls writes values with submit held false.
            current = button;
            firmkey = null;
            items.Clear(); // Clear any previous multi-item selection
            SubscribeToButtonEvents();
            ShowLinkToHardButtonControls();
            SetLinkToHardButtonControls();

        }

        /// <summary>
        /// Shows the shared label and appearance pages for several buttons. current and firmkey
        /// become null only when switching into this set, and the pages are refreshed from items,
        /// which the selection overload has already filled.
        /// </summary>
        private void RefreshPaneForButtons()
        {
            if (items == null) return;                   // That can only mean something wrong

            UnsubscribeToCurrentElementEvents();
            lastselectedtab[(int)setshowing] = CurrentlySelectedTab();			// Save the current tab we are on

            pane.Text = resourcemanager.GetString("ButtonProperties");

            HideAllTopControls();

            if (setshowing != TypeOfTabSets.MulButtonItemsTabs)
            {
                current = null;
                firmkey = null;
                pane.TabControl.Hide();
                pane.TabControl.TabPages.Clear();
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.LabelTab]);
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ButtonAppearanceTab]);

                setshowing = TypeOfTabSets.MulButtonItemsTabs;

                switch (lastselectedtab[(int)setshowing])
                {
                    case ListOfTabPages.LabelTab:
                        pane.TabControl.SelectedTab = pane.LabelTab;
                        break;

                    case ListOfTabPages.ButtonAppearanceTab:
                        pane.TabControl.SelectedTab = pane.ButtonAppearanceTab;
                        break;
                }
            }

            pane.LabelTab.RefreshPage(items);
            pane.ButtonAppearanceTab.RefreshPage(items);
            pane.TabControl.Show();
        }

        /// <summary>
        /// Shows a hard key reached through a firm key. The label and appearance pages come from
        /// the firm key, and the actions and advanced pages come from the hard key. Keys that
        /// cannot be configured go to the no-properties page instead.
        /// </summary>
        public void RefreshPane(FirmKey fKey, HardKey hKey)
        {
            if (hKey == null) return;   // That can only mean something wrong

            // If not configurable, refresh to special pane
            if (!hKey.IsConfigurable)
            {
                RefreshPaneForSpecialActivityKeys(fKey, hKey);
                return;
            }

            bool newmode = RefreshNeeded();

            // Both keys must match for the early return, so the same hard key under a different
            // firm key is shown again.
            if ((current == hKey) && (firmkey == fKey) && (newmode == false)) return;   // This refresh is done lot's of time from different places

            UnsubscribeToCurrentElementEvents();
            HideAllTopControls();
            lastselectedtab[(int)setshowing] = CurrentlySelectedTab();// Save the current tab we are on

            pane.Text = resourcemanager.GetString("FirmKeyProperties");


            if ((setshowing != TypeOfTabSets.FirmKeyTabs) || newmode)
            {
                ResetPrevElementEvents();
                items.Clear(); // Clear any previous multi-item selection
                pane.TabControl.Hide();
                pane.TabControl.TabPages.Clear();
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.LabelTab]);
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ButtonAppearanceTab]);
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActionsTab]);
                if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                {
                    pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.PanelAdvancedTab]);
                }

                setshowing = TypeOfTabSets.FirmKeyTabs;

                switch (lastselectedtab[(int)setshowing])
                {
                    case ListOfTabPages.ProjectTab:
                        break;

                    case ListOfTabPages.LabelTab:
                        pane.TabControl.SelectedTab = pane.LabelTab;
                        break;

                    case ListOfTabPages.ButtonAppearanceTab:
                        pane.TabControl.SelectedTab = pane.ButtonAppearanceTab;
                        break;

                    case ListOfTabPages.ActionsTab:
                        pane.TabControl.SelectedTab = pane.ActionsTab;
                        break;

                    case ListOfTabPages.PanelAdvancedTab:
                        if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                        {
                            pane.TabControl.SelectedTab = pane.PanelAdvancedTab;
                        }
                        break;
                }
            }

            pane.LabelTab.RefreshPage(fKey);
            pane.ButtonAppearanceTab.RefreshPage(fKey);
            pane.ActionsTab.RefreshPage(hKey);
            if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
            {
                pane.PanelAdvancedTab.RefreshPage(hKey);
            }
            pane.TabControl.Show();

            current = hKey;
            firmkey = fKey;
            // Keys outside the system activity get the use-system checkbox, which reflects
            // PunchThrough; keys of the system activity have it hidden. The value is written with
            // submit false, so UseSystemCheckBox_CheckedChanged does not submit a command for it.
            if (hKey.Parent is SystemActivity == false)
            {
                ShowUseSystemCheckBox();
                // The checkbox handler is attached the first time any key path shows the checkbox
                // and then stays attached; the subscribe flag stops a second attachment.
                if (subscribe == false)
                {
                    subscribe = true;
                    pane.UseSystemCheckBox.CheckedChanged += new System.EventHandler(UseSystemCheckBox_CheckedChanged);
                }
                SubscribeToHardkeyEvents();
                submit = false;
                if (hKey.PunchThrough == true)
                {
                    pane.UseSystemCheckBox.Checked = true;
                }
                else
                {
                    pane.UseSystemCheckBox.Checked = false;
                }
                submit = true;
            }
            else
            {
                HideUseSystemCheckBox();
            }


        }

        /// <summary>
        /// Shows the no-properties page for keys that cannot be configured. It reuses the None set,
        /// so moving between two such keys does not rebuild pages, and the title depends on whether
        /// a firm key was passed.
        /// </summary>
        private void RefreshPaneForSpecialActivityKeys(FirmKey fKey, HardKey hKey)
        {
            if (hKey == null) return;   // That can only mean something wrong

            // Only the hard key is compared, so the same key under another firm key returns here
            // without updating firmkey.
            if (current == hKey) return;   // This refresh is done lot's of time from different places

            UnsubscribeToCurrentElementEvents();
            lastselectedtab[(int)setshowing] = CurrentlySelectedTab();// Save the current tab we are on

            HideAllTopControls();

            if (fKey == null)
            {
                pane.Text = resourcemanager.GetString("HardKeyProperties");
            }
            else
            {
                pane.Text = resourcemanager.GetString("FirmKeyProperties");
            }
            if (setshowing != TypeOfTabSets.None)
            {
                ResetPrevElementEvents();
                items.Clear(); // Clear any previous multi-item selection
                pane.TabControl.Hide();
                pane.TabControl.TabPages.Clear();
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.NoPropertiesTab]);
                setshowing = TypeOfTabSets.None;
            }

            pane.NoPropertiesTab.RefreshPage(hKey);
            pane.TabControl.Show();

            current = hKey;
            firmkey = fKey;
        }

        /// <summary>
        /// RotaryKey converts to HardKey, which the calls to RefreshPaneForSpecialActivityKeys and
        /// SubscribeToHardkeyEvents rely on. Its set holds only the actions page, so the view mode
        /// is not checked.
        /// </summary>
        public void RefreshPane(RotaryKey rKey)
        {
            if (rKey == null) return;   // That can only mean something wrong

            // If not configurable, refresh to special pane
            if (!rKey.IsConfigurable)
            {
                RefreshPaneForSpecialActivityKeys(null, rKey);
                return;
            }

            if (current == rKey) return;   // This refresh is done lot's of time from different places

            UnsubscribeToCurrentElementEvents();
            lastselectedtab[(int)setshowing] = CurrentlySelectedTab();// Save the current tab we are on

            HideAllTopControls();

            pane.Text = "Rotary Properties";

            if (setshowing != TypeOfTabSets.RotaryKeyTabs)
            {
                ResetPrevElementEvents();
                items.Clear(); // Clear any previous multi-item selection
                pane.TabControl.Hide();
                pane.TabControl.TabPages.Clear();
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActionsTab]);

                // The rotary set always opens on the actions page, its only page.
                pane.TabControl.SelectedTab = pane.ActionsTab;

                setshowing = TypeOfTabSets.RotaryKeyTabs;

                // Show sits inside the block; when the set is unchanged, the tab control's
                // visibility is left as it was.
                pane.TabControl.Show();
            }

            pane.ActionsTab.RefreshPage(rKey);

            current = rKey;
            firmkey = null;

            if (rKey.Parent is SystemActivity == false)
            {
                ShowUseSystemCheckBox();
                if (subscribe == false)
                {
                    subscribe = true;
                    pane.UseSystemCheckBox.CheckedChanged += new System.EventHandler(UseSystemCheckBox_CheckedChanged);
                }
                SubscribeToHardkeyEvents();
                submit = false;
                if (rKey.PunchThrough == true)
                {
                    pane.UseSystemCheckBox.Checked = true;
                }
                else
                {
                    pane.UseSystemCheckBox.Checked = false;
                }
                submit = true;
            }
            else
            {
                HideUseSystemCheckBox();
            }
        }

        /// <summary>
        /// Shows a key reached without a firm key: the actions page and, in Advanced mode, the
        /// panel advanced page.
        /// </summary>
        public void RefreshPane(HardKey hKey)
        {
            if (hKey == null) return;   // That can only mean something wrong

            // If not configurable, refresh to special pane
            if (!hKey.IsConfigurable)
            {
                RefreshPaneForSpecialActivityKeys(null, hKey);
                return;
            }

            bool newmode = RefreshNeeded();

            if ((current == hKey) && (newmode == false)) return;   // This refresh is done lot's of time from different places

            UnsubscribeToCurrentElementEvents();
            HideAllTopControls();
            lastselectedtab[(int)setshowing] = CurrentlySelectedTab();// Save the current tab we are on

            pane.Text = resourcemanager.GetString("HardKeyProperties");

            if ((setshowing != TypeOfTabSets.HardKeyTabs) || newmode)
            {
                ResetPrevElementEvents();
                items.Clear(); // Clear any previous multi-item selection
                pane.TabControl.Hide();
                pane.TabControl.TabPages.Clear();
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.ActionsTab]);
                if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                {
                    pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.PanelAdvancedTab]);
                }

                setshowing = TypeOfTabSets.HardKeyTabs;

                switch (lastselectedtab[(int)setshowing])
                {
                    case ListOfTabPages.ActionsTab:
                        pane.TabControl.SelectedTab = pane.ActionsTab;
                        break;

                    case ListOfTabPages.PanelAdvancedTab:
                        if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                        {
                            pane.TabControl.SelectedTab = pane.PanelAdvancedTab;
                        }
                        break;
                }
            }
            pane.ActionsTab.RefreshPage(hKey);
            if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
            {
                pane.PanelAdvancedTab.RefreshPage(hKey);
            }
            pane.TabControl.Show();

            current = hKey;
            firmkey = null;
            if (hKey.Parent is SystemActivity == false)
            {
                ShowUseSystemCheckBox();
                if (subscribe == false)
                {
                    subscribe = true;
                    pane.UseSystemCheckBox.CheckedChanged += new System.EventHandler(UseSystemCheckBox_CheckedChanged);
                }
                SubscribeToHardkeyEvents();
                submit = false;
                if (hKey.PunchThrough == true)
                {
                    pane.UseSystemCheckBox.Checked = true;
                }
                else
                {
                    pane.UseSystemCheckBox.Checked = false;
                }
                submit = true;
            }
            else
            {
                HideUseSystemCheckBox();
            }

        }

        /// <summary>
        /// Shows one panel with the label and panel appearance pages and, in Advanced mode, the
        /// panel advanced page. items is cleared only when the set changes.
        /// </summary>
        public void RefreshPane(PanelItem panel)
        {
            if (panel == null) return;                   // That can only mean something wrong

            bool newmode = RefreshNeeded();
            if ((current == panel) && (newmode == false)) return;   // This refresh is done lot's of time from different places

            UnsubscribeToCurrentElementEvents();
            lastselectedtab[(int)setshowing] = CurrentlySelectedTab();			// Save the current tab we are on

            pane.Text = resourcemanager.GetString("PanelProperties");

            HideAllTopControls();

            if ((setshowing != TypeOfTabSets.PanelItemTabs) || newmode)
            {
                ResetPrevElementEvents();
                items.Clear(); // Clear any previous multi-item selection
                pane.TabControl.Hide();
                pane.TabControl.TabPages.Clear();
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.LabelTab]);
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.PanelAppearanceTab]);
                if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                {
                    pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.PanelAdvancedTab]);
                }

                setshowing = TypeOfTabSets.PanelItemTabs;

                switch (lastselectedtab[(int)setshowing])
                {
                    case ListOfTabPages.LabelTab:
                        pane.TabControl.SelectedTab = pane.LabelTab;
                        break;

                    case ListOfTabPages.PanelAppearanceTab:
                        pane.TabControl.SelectedTab = pane.PanelAppearanceTab;
                        break;

                    case ListOfTabPages.PanelAdvancedTab:
                        if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
                        {
                            pane.TabControl.SelectedTab = pane.PanelAdvancedTab;
                        }
                        break;
                }
            }
            pane.LabelTab.RefreshPage(panel);
            pane.PanelAppearanceTab.RefreshPage(panel);
            if (viewmode == UserPreferences.ApplicationViewModeEnum.Advanced)
            {
                pane.PanelAdvancedTab.RefreshPage(panel);
            }
            pane.TabControl.Show();

            current = panel;
            firmkey = null;

        }

        /// <summary>
        /// Several panels share the label and panel appearance pages, refreshed from items; current
        /// and firmkey are cleared only when switching into this set.
        /// </summary>
        private void RefreshPaneForPanels()
        {
            if (items == null) return;                   // That can only mean something wrong

            UnsubscribeToCurrentElementEvents();
            lastselectedtab[(int)setshowing] = CurrentlySelectedTab();			// Save the current tab we are on

            pane.Text = resourcemanager.GetString("PanelProperties");

            HideAllTopControls();

            if (setshowing != TypeOfTabSets.MulPanelItemTabs)
            {
                current = null;
                firmkey = null;
                pane.TabControl.Hide();
                pane.TabControl.TabPages.Clear();
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.LabelTab]);
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.PanelAppearanceTab]);
                setshowing = TypeOfTabSets.MulPanelItemTabs;

                switch (lastselectedtab[(int)setshowing])
                {
                    case ListOfTabPages.LabelTab:
                        pane.TabControl.SelectedTab = pane.LabelTab;
                        break;

                    case ListOfTabPages.PanelAppearanceTab:
                        pane.TabControl.SelectedTab = pane.PanelAppearanceTab;
                        break;
                }
            }

            pane.LabelTab.RefreshPage(items);
            pane.PanelAppearanceTab.RefreshPage(items);
            pane.TabControl.Show();
        }

        /// <summary>
        /// There is no RefreshNeeded call here, since this set has no Advanced-only pages.
        /// </summary>
        public void RefreshPane(SystemItem item)
        {
            if (item == null) return;                   // That can only mean something wrong
            if (current == item) return;                   // This refresh is done lot's of time from different places

            UnsubscribeToCurrentElementEvents();
            lastselectedtab[(int)setshowing] = CurrentlySelectedTab();			// Save the current tab we are on

            pane.Text = resourcemanager.GetString("SystemItemProperties");

            HideAllTopControls();

            if (setshowing != TypeOfTabSets.SystemItemTabs)
            {
                ResetPrevElementEvents();
                items.Clear(); // Clear any previous multi-item selection
                pane.TabControl.Hide();
                pane.TabControl.TabPages.Clear();
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.LabelTab]);
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.SystemItemAppearanceTab]);

                setshowing = TypeOfTabSets.SystemItemTabs;
            }

            // This switch sits outside the rebuild block, so the remembered page is applied on
            // every refresh of a system item.
            switch (lastselectedtab[(int)setshowing])
            {
                case ListOfTabPages.LabelTab:
                    pane.TabControl.SelectedTab = pane.LabelTab;
                    break;

                case ListOfTabPages.SystemItemAppearanceTab:
                    pane.TabControl.SelectedTab = pane.SystemItemAppearanceTab;
                    break;
            }

            pane.LabelTab.RefreshPage(item);
            pane.SystemItemAppearanceTab.RefreshPage(item);
            pane.TabControl.Show();

            current = item;
            firmkey = null;
        }

        /// <summary>
        /// Several system items share no editable properties, so the no-properties page is shown.
        /// </summary>
        public void RefreshPaneForSystemItems()
        {
            if (items == null) return;                   // That can only mean something wrong

            UnsubscribeToCurrentElementEvents();
            lastselectedtab[(int)setshowing] = CurrentlySelectedTab();			// Save the current tab we are on

            pane.Text = resourcemanager.GetString("MultipleObjectProperties");

            HideAllTopControls();

            if (setshowing != TypeOfTabSets.MulSystemItemTabs)
            {
                current = null;
                firmkey = null;
                pane.TabControl.Hide();
                pane.TabControl.TabPages.Clear();
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.NoPropertiesTab]);

                setshowing = TypeOfTabSets.MulSystemItemTabs;
            }

            pane.NoPropertiesTab.RefreshPage();
            pane.TabControl.Show();
        }

        /// <summary>
        /// A single group has only the group appearance page, so the set is rebuilt only when
        /// coming from another set.
        /// </summary>
        public void RefreshPane(GroupItem item)
        {
            if (item == null) return;                   // That can only mean something wrong
            if (current == item) return;                   // This refresh is done lot's of time from different places

            UnsubscribeToCurrentElementEvents();
            lastselectedtab[(int)setshowing] = CurrentlySelectedTab();			// Save the current tab we are on

            pane.Text = resourcemanager.GetString("GroupProperties");

            HideAllTopControls();

            if (setshowing != TypeOfTabSets.GroupItemTabs)
            {
                ResetPrevElementEvents();
                items.Clear(); // Clear any previous multi-item selection
                pane.TabControl.Hide();
                pane.TabControl.TabPages.Clear();
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.GroupAppearanceTab]);
                setshowing = TypeOfTabSets.GroupItemTabs;
            }

            pane.GroupAppearanceTab.RefreshPage(item);
            pane.TabControl.Show();

            current = item;
            firmkey = null;
        }

        /// <summary>
        /// Several groups, or a mix of buttons and panels, share the group appearance page. It uses
        /// the same set as a single group, so going from one group to several keeps the page in
        /// place.
        /// </summary>
        private void RefreshPaneForGroups()
        {
            if (items == null) return;                   // That can only mean something wrong

            UnsubscribeToCurrentElementEvents();
            lastselectedtab[(int)setshowing] = CurrentlySelectedTab();			// Save the current tab we are on

            pane.Text = resourcemanager.GetString("MultipleObjectProperties");

            HideAllTopControls();

            // current and firmkey are cleared on every call, not only when the set changes.
            current = null;
            firmkey = null;
            if (setshowing != TypeOfTabSets.GroupItemTabs)
            {
                pane.TabControl.Hide();
                pane.TabControl.TabPages.Clear();
                pane.TabControl.TabPages.Add(tabs[(int)ListOfTabPages.GroupAppearanceTab]);
                setshowing = TypeOfTabSets.GroupItemTabs;
            }

            pane.GroupAppearanceTab.RefreshPage(items);
            pane.TabControl.Show();
        }

        /// <summary>
        /// Routes a selection to the right refresh; a null or empty selection changes nothing.
        /// </summary>
        public void RefreshPane(Collection<Item> selection)
        {

            if (selection == null) return;
            if (selection.Count < 1) return;

            // Optimize for refresh to same items
            if (items.Count == selection.Count)
            {
                bool allfound = true;
                foreach (Item item in items)
                {
                    if (!selection.Contains(item))
                    {
                        allfound = false;
                    }
                }
                if (allfound)
                {
                    return;
                }
            }

            bool pbuttonsin = false;
            bool ppanelsin = false;
            bool psystemsin = false;
            bool pgroupsin = false;
            // items is replaced before routing, so ResetPrevElementEvents and the multi-item pages
            // see the new selection.
            items.Clear();
            for (int i = 0; i < selection.Count; i++)
            {
                items.Add(selection[i]);
                switch (selection[i].ElementType)
                {
                    case ElementType.ButtonItem:
                        pbuttonsin = true;
                        break;
                    case ElementType.PanelItem:
                        ppanelsin = true;
                        break;
                    case ElementType.SystemItem:
                        psystemsin = true;
                        break;
                    case ElementType.GroupItem:
                        pgroupsin = true;
                        break;
                }
            }


            // System items take priority, then groups, then buttons, with buttons mixed with
            // panels going to the group appearance page; what remains is treated as panels. For
            // example, two buttons and one panel set pbuttonsin and ppanelsin and end in
            // RefreshPaneForGroups.
            if (psystemsin == true)
            {
                if (items.Count == 1)
                {
                    // With one item, the typed single-element overload is used. The as cast gives
                    // null when the lone item is of another type, and those overloads return at
                    // once on null.
                    RefreshPane(items[0] as SystemItem);
                    return;
                }
                else
                {
                    // The pages are reset from items, which already holds the new selection,
                    // before the multi-item refresh runs.
                    ResetPrevElementEvents();
                    RefreshPaneForSystemItems();
                    return;
                }
            }
            else if (pgroupsin == true)
            {
                if (items.Count == 1)
                {
                    RefreshPane(items[0] as GroupItem);
                    return;
                }
                else
                {
                    ResetPrevElementEvents();
                    RefreshPaneForGroups();
                    return;
                }
            }
            else if (pbuttonsin == true)
            {
                if (ppanelsin == true)
                {
                    ResetPrevElementEvents();
                    RefreshPaneForGroups();
                    return;
                }
                else if (items.Count == 1)
                {
                    RefreshPane(items[0] as ButtonItem);
                    return;
                }
                else
                {
                    ResetPrevElementEvents();
                    RefreshPaneForButtons();
                    return;
                }
            }
            else
            {
                if (items.Count == 1)
                {
                    RefreshPane(items[0] as PanelItem);
                    return;
                }
                else
                {
                    ResetPrevElementEvents();
                    RefreshPaneForPanels();
                    return;
                }
            }
        }


        /// <summary>
        /// Returns the controller to its empty state. It resets the pages of the shown element,
        /// hides the top controls, unhooks the element's handlers, forgets current, firmkey and the
        /// set, and removes every page. items and lastselectedtab are kept, so remembered pages
        /// survive.
        /// </summary>
        public void Reset()
        {

            // ResetPrevElementEvents and UnsubscribeToCurrentElementEvents both read current, so
            // they run before it is set to null.
            ResetPrevElementEvents();
            HideAllTopControls();
            UnsubscribeToCurrentElementEvents();

            current = null;
            firmkey = null;

            setshowing = TypeOfTabSets.None;
            pane.Text = "Properties";

            // Under Mono, taking away the shown page while a control on it was the pane's last
            // active one makes the tab control read the removed page, so the first page is shown
            // first.
            if (pane.TabControl.TabCount > 0)
                pane.TabControl.SelectedIndex = 0;

            // With the pages gone, TabPages is empty and CurrentlySelectedTab returns OutOfBounds
            // until pages are added back.
            pane.TabControl.Controls.Clear();

        }

        #region pane internal commands

        /// <summary>
        /// Clipboard checks and actions go to the page in front. Only the actions page and the
        /// includes page handle cut, and any other page answers false.
        /// </summary>
        public bool IsCutAllowed()
        {
            ListOfTabPages showingtab = CurrentlySelectedTab();
            switch (showingtab)
            {
                case ListOfTabPages.ActionsTab:
                    return pane.ActionsTab.IsCutAllowed();

                case ListOfTabPages.IncludesTab:
                    return pane.ActivityIncludesTab.IsCutAllowed();
            }

            return false;
        }

        public void PerformCut()
        {
            ListOfTabPages showingtab = CurrentlySelectedTab();
            switch (showingtab)
            {
                case ListOfTabPages.ActionsTab:
                    pane.ActionsTab.PerformCut();
                    break;

                case ListOfTabPages.IncludesTab:
                    pane.ActivityIncludesTab.PerformCut();
                    break;
            }
        }




        /// <summary>
        /// Copy follows the same rule as cut: only the actions and includes pages can copy.
        /// </summary>
        public bool IsCopyAllowed()
        {
            ListOfTabPages showingtab = CurrentlySelectedTab();
            switch (showingtab)
            {
                case ListOfTabPages.ActionsTab:
                    return pane.ActionsTab.IsCopyAllowed();
                case ListOfTabPages.IncludesTab:
                    return pane.ActivityIncludesTab.IsCopyAllowed();
            }

            return false;
        }

        public void PerformCopy()
        {
            ListOfTabPages showingtab = CurrentlySelectedTab();
            switch (showingtab)
            {
                case ListOfTabPages.ActionsTab:
                    pane.ActionsTab.PerformCopy();
                    break;
                case ListOfTabPages.IncludesTab:
                    pane.ActivityIncludesTab.PerformCopy();
                    break;
            }
        }



        /// <summary>
        /// Paste also reaches the panel and button appearance pages, which use the clipboard
        /// content type to decide.
        /// </summary>
        public bool IsPasteAllowed(ClipboardContentType contentType)
        {
            ListOfTabPages showingtab = CurrentlySelectedTab();
            switch (showingtab)
            {
                case ListOfTabPages.ActionsTab:
                    return pane.ActionsTab.IsPasteAllowed(contentType);
                case ListOfTabPages.IncludesTab:
                    return pane.ActivityIncludesTab.IsPasteAllowed(contentType);
                case ListOfTabPages.PanelAppearanceTab:
                    return pane.PanelAppearanceTab.IsPasteAllowed(contentType);
                case ListOfTabPages.ButtonAppearanceTab:
                    return pane.ButtonAppearanceTab.IsPasteAllowed(contentType);
            }

            return false;
        }

        public void PerformPaste()
        {
            ListOfTabPages showingtab = CurrentlySelectedTab();
            switch (showingtab)
            {
                case ListOfTabPages.ActionsTab:
                    pane.ActionsTab.PerformPaste();
                    break;
                case ListOfTabPages.IncludesTab:
                    pane.ActivityIncludesTab.PerformPaste();
                    break;
                case ListOfTabPages.PanelAppearanceTab:
                    pane.PanelAppearanceTab.PerformPaste();
                    break;
                case ListOfTabPages.ButtonAppearanceTab:
                    pane.ButtonAppearanceTab.PerformPaste();
                    break;
            }
        }

        /// <summary>
        /// Delete, like cut and copy, is handled only by the actions and includes pages.
        /// </summary>
        public bool IsDeleteAllowed()
        {
            ListOfTabPages showingtab = CurrentlySelectedTab();
            switch (showingtab)
            {
                case ListOfTabPages.ActionsTab:
                    return pane.ActionsTab.IsDeleteAllowed();
                case ListOfTabPages.IncludesTab:
                    return pane.ActivityIncludesTab.IsDeleteAllowed();
            }

            return false;
        }

        public void PerformDelete()
        {
            ListOfTabPages showingtab = CurrentlySelectedTab();
            switch (showingtab)
            {
                case ListOfTabPages.ActionsTab:
                    pane.ActionsTab.PerformDelete();
                    break;
                case ListOfTabPages.IncludesTab:
                    pane.ActivityIncludesTab.PerformDelete();
                    break;
            }
        }

        /// <summary>
        /// Asks only the page in front to save edits still held in its controls. Pages without a
        /// branch here, such as the activity appearance page, commit nothing.
        /// </summary>
        public void CommitUnsavedWork()
        {
            if (pane.TabControl.SelectedTab == pane.ActivityPageLabelTab)
            {
                pane.ActivityPageLabelTab.CommitUnsavedWork();
            }
            else if (pane.TabControl.SelectedTab == pane.MasterProjectTab)  // This needs to be before the next test
            {
                pane.MasterProjectTab.CommitUnsavedWork();
            }
            else if (pane.TabControl.SelectedTab == pane.ProjectTab)
            {
                pane.ProjectTab.CommitUnsavedWork();
            }
            else if (pane.TabControl.SelectedTab == pane.WirelessSettingsTab)
            {
                pane.WirelessSettingsTab.CommitUnsavedWork();
            }
            else if (pane.TabControl.SelectedTab == pane.ControlPanelSettings1Tab)
            {
                pane.ControlPanelSettings1Tab.CommitUnsavedWork();
            }
            else if (pane.TabControl.SelectedTab == pane.iMergeSettingsTab)
            {
                pane.iMergeSettingsTab.CommitUnsavedWork();
            }
            else if (pane.TabControl.SelectedTab == pane.WindowsMediaServerSettingsTab)
            {
                pane.WindowsMediaServerSettingsTab.CommitUnsavedWork();
            }
            else if (pane.TabControl.SelectedTab == pane.EscientSettingsTab)
            {
                pane.EscientSettingsTab.CommitUnsavedWork();
            }
            else if (pane.TabControl.SelectedTab == pane.ScenesTab)
            {
                pane.ScenesTab.CommitUnsavedWork();
            }
            else if (pane.TabControl.SelectedTab == pane.LabelTab)
            {
                pane.LabelTab.CommitUnsavedWork();
            }
            else if (pane.TabControl.SelectedTab == pane.ButtonAppearanceTab)
            {
                pane.ButtonAppearanceTab.CommitUnsavedWork();
            }
            else if (pane.TabControl.SelectedTab == pane.PanelAppearanceTab)
            {
                pane.PanelAppearanceTab.CommitUnsavedWork();
            }
            else if (pane.TabControl.SelectedTab == pane.GroupAppearanceTab)
            {
                pane.GroupAppearanceTab.CommitUnsavedWork();
            }
            else if (pane.TabControl.SelectedTab == pane.SystemItemAppearanceTab)
            {
                pane.SystemItemAppearanceTab.CommitUnsavedWork();
            }
            else if (pane.TabControl.SelectedTab == pane.ActionsTab)
            {
                pane.ActionsTab.CommitUnsavedWork();
            }
            else if (pane.TabControl.SelectedTab == pane.PanelAdvancedTab)
            {
                pane.PanelAdvancedTab.CommitUnsavedWork();
            }
            else if (pane.TabControl.SelectedTab == pane.PageAdvancedTab)
            {
                pane.PageAdvancedTab.CommitUnsavedWork();
            }
            else if (pane.TabControl.SelectedTab == pane.ActivityAdvancedTab)
            {
                pane.ActivityAdvancedTab.CommitUnsavedWork();
            }
            else if (pane.TabControl.SelectedTab == pane.SolutionNetworkTab)
            {
                pane.SolutionNetworkTab.CommitUnsavedWork();
            }
        }

        #endregion pane internal commands

        #region To be moved to the main form	

        /// <summary>
        /// Activates the label tab, and puts the caret at the end of the label.
        /// </summary>
        public void ActivateLabelEdit()
        {
            // Locate the tab with name LabelTab
            for (int i = 0; i < pane.TabControl.TabCount; i++)
            {
                // Pages are matched by their Name, so this search depends on the label page being
                // named "LabelTab".
                if (pane.TabControl.TabPages[i].Name == "LabelTab")
                {
                    pane.TabControl.SelectedIndex = i;
                    pane.Activate();
                    pane.TabControl.TabPages[i].Select();
                    break;
                }
            }

            // We now are in the tab whose label text property we want to change

            if (pane.TabControl.SelectedTab == pane.LabelTab)
            {
                pane.LabelTab.SelectFullLabelText();
                return;
            }

            if (pane.TabControl.SelectedTab == pane.ActivityPageLabelTab)
            {
                pane.LabelTab.SelectFullLabelText();
                return;
            }


        }

        /// <summary>
        /// Brings the actions page to the front before asking it to open its channel macro dialog.
        /// </summary>
        public void ShowChannelMacroDlg()
        {
            pane.Focus();
            pane.TabControl.SelectedTab = pane.ActionsTab;
            pane.ActionsTab.ShowChannelMacroDlg();
        }

        #endregion To be moved to the main form		




        #endregion helper semi-commands

        #region helper switches

        /// <summary>
        /// Attaches ControlPanelSettingsChanged only when current is a system activity;
        /// UnsubscribeToCurrentElementEvents removes it under the same test.
        /// </summary>
        private void SubscribeToControlPanelSettingsEvents()
        {
            if (current == null) return;

            if (current.ElementType == ElementType.SystemActivity)
            {
                SystemActivity systemActivity = current as SystemActivity;
                systemActivity.ControlPanelSettings.ControlPanelSettingsChanged += new EventHandler<ControlPanelSettingsChangeEventArgs>(ControlPanelSettingsChanged);
            }
        }

        /// <summary>
        /// Hard keys and rotary keys both use the HardKey attribute event.
        /// </summary>
        private void SubscribeToHardkeyEvents()
        {
            if (current == null) return;

            if ((current.ElementType == ElementType.HardKey) ||
                (current.ElementType == ElementType.RotaryKey))
            {
                HardKey hardKey = current as HardKey;
                hardKey.HardKeyAttributeChanged += new EventHandler<HardKeyAttributeChangeEventArgs>(HardKeyAttributeChanged);
            }
        }
        /// <summary>
        /// Only a single button's attribute changes are followed; the multi-button pages attach
        /// nothing.
        /// </summary>
        private void SubscribeToButtonEvents()
        {
            if (current == null) return;

            if (current.ElementType == ElementType.ButtonItem)
            {
                ButtonItem button = current as ButtonItem;
                button.ButtonAttributeChanged += new EventHandler<ButtonAttributeChangeEventArgs>(button_ButtonAttributeChanged);
            }
        }

        /// <summary>
        /// Mirrors the three Subscribe methods. Removing a delegate that was never added has no
        /// effect, so this can run for any element.
        /// </summary>
        private void UnsubscribeToCurrentElementEvents()
        {
            if (current == null) return;

            switch (current.ElementType)
            {
                case ElementType.HardKey:
                case ElementType.RotaryKey:
                    HardKey hardKey = current as HardKey;
                    hardKey.HardKeyAttributeChanged -= new EventHandler<HardKeyAttributeChangeEventArgs>(HardKeyAttributeChanged);
                    break;
                case ElementType.SystemActivity:
                    SystemActivity systemActivity = current as SystemActivity;
                    systemActivity.ControlPanelSettings.ControlPanelSettingsChanged -= new EventHandler<ControlPanelSettingsChangeEventArgs>(ControlPanelSettingsChanged);
                    break;
                case ElementType.ButtonItem:
                    ButtonItem button = current as ButtonItem;
                    button.ButtonAttributeChanged -= new EventHandler<ButtonAttributeChangeEventArgs>(button_ButtonAttributeChanged);
                    break;
            }
        }

        /// <summary>
        /// Turns the selected page back into its ListOfTabPages value by comparing it with tabs.
        /// Each pass of the loop tests the same SelectedTab, so the answer comes from the first
        /// pass, and an empty tab control or no selection gives OutOfBounds. tabs[22] and tabs[23]
        /// have no test, so the solution network and master project pages also give OutOfBounds.
        /// </summary>
        private ListOfTabPages CurrentlySelectedTab()
        {
            if (pane.TabControl.TabPages.Count <= 0) return ListOfTabPages.OutOfBounds;

            int i;
            for (i = 0; i < pane.TabControl.TabPages.Count; i++)
            {
                if (pane.TabControl.SelectedTab == null) return ListOfTabPages.OutOfBounds;
                
                if (pane.TabControl.SelectedTab == tabs[0]) return ListOfTabPages.ActionsTab;
                if (pane.TabControl.SelectedTab == tabs[1]) return ListOfTabPages.ProjectTab;
                if (pane.TabControl.SelectedTab == tabs[2]) return ListOfTabPages.ButtonAppearanceTab;
                if (pane.TabControl.SelectedTab == tabs[3]) return ListOfTabPages.PanelAppearanceTab;
                if (pane.TabControl.SelectedTab == tabs[5]) return ListOfTabPages.ActivityAppearanceTab;
                if (pane.TabControl.SelectedTab == tabs[21]) return ListOfTabPages.IncludesTab;
                if (pane.TabControl.SelectedTab == tabs[4]) return ListOfTabPages.GroupAppearanceTab;
                if (pane.TabControl.SelectedTab == tabs[6]) return ListOfTabPages.SystemItemAppearanceTab;
                if (pane.TabControl.SelectedTab == tabs[7]) return ListOfTabPages.LabelTab;
                if (pane.TabControl.SelectedTab == tabs[9]) return ListOfTabPages.ActivityPageLabelTab;
                if (pane.TabControl.SelectedTab == tabs[8]) return ListOfTabPages.NoPropertiesTab;
                if (pane.TabControl.SelectedTab == tabs[10]) return ListOfTabPages.ControlPanelSettings1Tab;
                if (pane.TabControl.SelectedTab == tabs[11]) return ListOfTabPages.ControlPanelSettings2Tab;
                if (pane.TabControl.SelectedTab == tabs[12]) return ListOfTabPages.WirelessSettingsTab;
                if (pane.TabControl.SelectedTab == tabs[13]) return ListOfTabPages.LutronSettingsTab;
                if (pane.TabControl.SelectedTab == tabs[14]) return ListOfTabPages.EscientSettingsTab;
                if (pane.TabControl.SelectedTab == tabs[15]) return ListOfTabPages.ScenesTab;
                if (pane.TabControl.SelectedTab == tabs[16]) return ListOfTabPages.iMergeSettingsTab;
                if (pane.TabControl.SelectedTab == tabs[17]) return ListOfTabPages.WindowsMediaServerSettingsTab;
                if (pane.TabControl.SelectedTab == tabs[19]) return ListOfTabPages.PageAdvancedTab;
                if (pane.TabControl.SelectedTab == tabs[18]) return ListOfTabPages.PanelAdvancedTab;
                if (pane.TabControl.SelectedTab == tabs[20]) return ListOfTabPages.ActivityAdvancedTab;
            }
            return ListOfTabPages.OutOfBounds;
        }

        /// <summary>
        /// Values 0 to 23 index tabs and match the constructor's assignments; OutOfBounds stands
        /// for no page.
        /// </summary>
        private enum ListOfTabPages
        {
            ActionsTab = 0,
            ProjectTab = 1,
            ButtonAppearanceTab = 2,
            PanelAppearanceTab = 3,
            GroupAppearanceTab = 4,
            ActivityAppearanceTab = 5,
            SystemItemAppearanceTab = 6,
            LabelTab = 7,
            NoPropertiesTab = 8,
            ActivityPageLabelTab = 9,
            ControlPanelSettings1Tab = 10,
            ControlPanelSettings2Tab = 11,
            WirelessSettingsTab = 12,
            LutronSettingsTab = 13,
            EscientSettingsTab = 14,
            ScenesTab = 15,
            iMergeSettingsTab = 16,
            WindowsMediaServerSettingsTab = 17,
            PanelAdvancedTab = 18,
            PageAdvancedTab = 19,
            ActivityAdvancedTab = 20,
            IncludesTab = 21,
            MasterProjectNetworkTab = 22,
            MasterProjectTab = 23,
            OutOfBounds = 24
        }

        /// <summary>
        /// Each value indexes lastselectedtab, whose size limits the usable values.
        /// </summary>
        private enum TypeOfTabSets
        {
            None,
            SystemActivityTabs,
            NormalActivityTabs,
            EscientActivityTabs,
            LutronActivityTabs,
            iMergeActivityTabs,
            MCEActivityTabs,
            SpecialPageTabs,
            NormalPageTabs,
            ButtonItemTabs,
            MulButtonItemsTabs,
            MulPanelItemTabs,
            PanelItemTabs,
            SystemItemTabs,
            MulSystemItemTabs,
            GroupItemTabs,
            FirmKeyTabs,
            HardKeyTabs,
            RotaryKeyTabs,
            MacroActivityTabs,
            MacroCategoryTabs,
            MacroTabs,
            MasterProjectTabs,
            OutOfBounds
        }
        #endregion helper switches

        #region Single Item to hard key linking

        /// <summary>
        /// Hides every other top control first, so this checkbox is the only one above the tab
        /// control, then moves the tab control down to make room.
        /// </summary>
        private void ShowUseSystemCheckBox()
        {
            HideAllTopControls();
            pane.UseSystemCheckBox.Show();
            MoveTabControlDown();
            pane.Refresh();

        }

        private void HideUseSystemCheckBox()
        {
            pane.UseSystemCheckBox.Hide();
            MoveTabControlUp();
            pane.Refresh();
        }

        /// <summary>
        /// Each show first runs HideAllTopControls, which removes this same handler. After a show,
        /// exactly one handler is attached however often this is called.
        /// </summary>
        private void ShowUseMasterProjectPropertiesCheckBox()
        {
            HideAllTopControls();
            pane.UseMasterProjectPropertiesCheckbox.Show();
            MoveTabControlDown();
            pane.Refresh();

            pane.UseMasterProjectPropertiesCheckbox.CheckedChanged += new System.EventHandler(UseMasterProjectPropertiesCheckbox_CheckedChanged);
        }

        private void HideUseMasterProjectPropertiesCheckBox()
        {
            pane.UseMasterProjectPropertiesCheckbox.Hide();
            MoveTabControlUp();
            pane.Refresh();
            pane.UseMasterProjectPropertiesCheckbox.CheckedChanged -= new System.EventHandler(UseMasterProjectPropertiesCheckbox_CheckedChanged);
        }

        /// <summary>
        /// The link controls appear in Advanced mode or when the button is already linked; outside
        /// Advanced mode a linked button shows them disabled. Handlers are detached first and
        /// reattached only when the controls are shown, so at most one of each is attached.
        /// </summary>
        private void ShowLinkToHardButtonControls()
        {
            if (current == null) return;
            ButtonItem button = current as ButtonItem;
            if (button == null) return;

            bool show = (UserPreferences.Instance.ApplicationViewMode == UserPreferences.ApplicationViewModeEnum.Advanced) || (button.IsLinkedToHardKey == true);

            pane.LinkToHardButtonCheckbox.Visible = show;
            pane.LinkToHardButtonComboBox.Visible = show;
            pane.LinkToHardButtonPunchThroughCheckBox.Visible = show;
            pane.LinkToHardButtonCheckbox.CheckedChanged -= new System.EventHandler(LinkToHardButtonCheckbox_CheckedChanged);
            pane.LinkToHardButtonComboBox.SelectedIndexChanged -= new System.EventHandler(LinkToHardButtonComboBox_SelectedIndexChanged);
            pane.LinkToHardButtonPunchThroughCheckBox.CheckedChanged -= new System.EventHandler(LinkToHardButtonPunchThroughCheckBox_CheckedChanged);

            if (show == false)
            {
                HideAllTopControls();
				return;
			}

			bool advancedMode = UserPreferences.Instance.ApplicationViewMode == UserPreferences.ApplicationViewModeEnum.Advanced;
			
			pane.LinkToHardButtonCheckbox.Enabled = advancedMode;
			pane.LinkToHardButtonComboBox.Enabled = advancedMode;
			pane.LinkToHardButtonPunchThroughCheckBox.Enabled = advancedMode;            
			
			pane.LinkToHardButtonCheckbox.CheckedChanged += new System.EventHandler(LinkToHardButtonCheckbox_CheckedChanged);
			pane.LinkToHardButtonComboBox.SelectedIndexChanged += new System.EventHandler(LinkToHardButtonComboBox_SelectedIndexChanged);
			pane.LinkToHardButtonPunchThroughCheckBox.CheckedChanged += new System.EventHandler(LinkToHardButtonPunchThroughCheckBox_CheckedChanged);

			MoveTabControlDown();
		}

		private void HideLinkToHardButtonControls()
		{
			pane.LinkToHardButtonCheckbox.Visible = false;
			pane.LinkToHardButtonComboBox.Visible = false;
			pane.LinkToHardButtonPunchThroughCheckBox.Visible = false;
			MoveTabControlUp();
		}

		/// <summary>
		/// Writes the button's link state into the controls with submit held false. The earlier
		/// submit value is restored at the end, so a caller that had already cleared it keeps it
		/// cleared.
		/// </summary>
		private void SetLinkToHardButtonControls()
		{
			if (current == null) return;
			ButtonItem button = current as ButtonItem;
			if (button == null) return;

			bool oldsubmit = submit;
			submit = false;		
			bool advancedMode = UserPreferences.Instance.ApplicationViewMode == UserPreferences.ApplicationViewModeEnum.Advanced;

			if (current.ElementType == ElementType.ButtonItem)
			{
				pane.LinkToHardButtonCheckbox.Enabled = advancedMode;
				pane.LinkToHardButtonCheckbox.Checked = button.IsLinkedToHardKey;
				
				// The combo box and the punch-through checkbox can be edited only in Advanced mode
				// and only while the link is active.
				pane.LinkToHardButtonComboBox.Enabled = advancedMode && button.IsLinkedToHardKey;
				
				// A button whose grandparent activity is of System type cannot use punch-through,
				// so its checkbox is disabled and unchecked.
				if ((button.Parent.Parent as Activity).Type == Zentevik.Pronto.Editor.ActivityType.System)
				{
					pane.LinkToHardButtonPunchThroughCheckBox.Enabled = false;
					pane.LinkToHardButtonPunchThroughCheckBox.Checked = false;					
				}
				else
				{
					pane.LinkToHardButtonPunchThroughCheckBox.Enabled = advancedMode && button.IsLinkedToHardKey;
                	// GetLinkedHardKey is called only when the button is linked; an unlinked
                	// button shows the box unchecked.
                	pane.LinkToHardButtonPunchThroughCheckBox.Checked = button.IsLinkedToHardKey ? button.GetLinkedHardKey().PunchThrough : false;
                }

				// Starts from no selection and picks the entry whose Tag equals the button's
				// KeyId; if none matches, the combo box stays empty.
				pane.LinkToHardButtonComboBox.SelectedIndex = -1;				
				for (int i = 0; i < pane.LinkToHardButtonComboBox.Items.Count; i++)
				{
					KeyId tag = (KeyId)((ComboBoxItem)(pane.LinkToHardButtonComboBox.Items[i])).Tag;
					if (tag == button.KeyId)
					{
						pane.LinkToHardButtonComboBox.SelectedIndex = i;
						break;
					}
				}
			}
			else
			{
				pane.LinkToHardButtonCheckbox.Enabled = false;
				pane.LinkToHardButtonComboBox.Enabled = false;
				pane.LinkToHardButtonPunchThroughCheckBox.Enabled = false;
			}
			submit = oldsubmit;

		}

        /// <summary>
        /// Hides all three top-control groups and leaves the tab control in its upper position.
        /// Every refresh path calls it before showing the controls it needs.
        /// </summary>
        private void HideAllTopControls()
        {
            HideLinkToHardButtonControls();
            HideUseMasterProjectPropertiesCheckBox();
            HideUseSystemCheckBox();
            MoveTabControlUp();
        }

        /// <summary>
        /// Moves the tab control below the top controls and shortens it. For a pane 400 high it
        /// becomes 367 high at y 29, against 390 high at y 6 when up, so its bottom edge is at 396
        /// either way. Nothing changes if it is already in place.
        /// </summary>
        private void MoveTabControlDown()
        {
            if (pane.TabControl.Location != TABCONTROL_POSITION_WITH_TOP_CONTROLS)
            {
                pane.TabControl.Location = TABCONTROL_POSITION_WITH_TOP_CONTROLS;
                pane.TabControl.Height = pane.Height - 33;
            }
        }

        private void MoveTabControlUp()
        {
            if (pane.TabControl.Location != TABCONTROL_POSITION_WITHOUT_TOP_CONTROLS)
            {
                pane.TabControl.Location = TABCONTROL_POSITION_WITHOUT_TOP_CONTROLS;
                pane.TabControl.Height = pane.Height - 10;
            }
        }

        #endregion

        /// <summary>
        /// Resets the pages that showed the previous element, chosen by current's ElementType, and
        /// then the shared pages of a multi-item selection held in items. Element types in the
        /// first group need no page reset.
        /// </summary>
        private void ResetPrevElementEvents()
        {
            if (current != null)
            {
                switch (current.ElementType)
                {
                    case ElementType.Extender:
                    case ElementType.FirmKey:
                    case ElementType.FunctionAction:
                    case ElementType.ImageElement:
                    case ElementType.IrFunction:
                    case ElementType.JumpAction:
                    case ElementType.PowerSense:
                    case ElementType.RelayAction:
                    case ElementType.SerialFunction:
                    case ElementType.SoundAction:
                    case ElementType.ScriptInclude:
                    case ElementType.MacroActivity:
                    case ElementType.MacroAction:
                    case ElementType.Project:
                        break;

                    case ElementType.SystemActivity:
                        pane.ProjectTab.Reset();
                        pane.ActivityAppearanceTab.Reset();
                        pane.WirelessSettingsTab.Reset();
                        pane.ControlPanelSettings1Tab.Reset();
                        pane.ControlPanelSettings2Tab.Reset();
                        break;

                    case ElementType.Activity:
                    case ElementType.HomeActivity:
                        pane.ActivityPageLabelTab.Reset();
                        pane.ActivityAppearanceTab.Reset();
                        pane.ActionsTab.Reset();
                        pane.ActivityAdvancedTab.Reset();
                        break;

                    case ElementType.EscientServerActivity:
                        pane.ActivityPageLabelTab.Reset();
                        pane.EscientSettingsTab.Reset();
                        break;

                    case ElementType.LutronLightingActivity:
                        pane.ActivityPageLabelTab.Reset();
                        pane.LutronSettingsTab.Reset();
                        pane.ScenesTab.Reset();
                        break;

                    case ElementType.WindowsMediaCenterActivity:
                        pane.ActivityPageLabelTab.Reset();
                        pane.WindowsMediaServerSettingsTab.Reset();
                        break;

                    case ElementType.IMergeServerActivity:
                        pane.ActivityPageLabelTab.Reset();
                        pane.iMergeSettingsTab.Reset();
                        break;

                    case ElementType.Page:
                        pane.ActivityPageLabelTab.Reset();
                        pane.PageAdvancedTab.Reset();
                        break;

                    case ElementType.ButtonItem:
                        pane.LabelTab.Reset();
                        pane.ButtonAppearanceTab.Reset();
                        pane.ActionsTab.Reset();
                        pane.PanelAdvancedTab.Reset();
                        break;

                    case ElementType.PanelItem:
                        pane.LabelTab.Reset();
                        pane.PanelAppearanceTab.Reset();
                        pane.PanelAdvancedTab.Reset();
                        break;

                    case ElementType.SystemItem:
                        pane.LabelTab.Reset();
                        pane.SystemItemAppearanceTab.Reset();
                        break;

                    case ElementType.HardKey:
                        pane.LabelTab.Reset();
                        pane.ButtonAppearanceTab.Reset();
                        pane.ActionsTab.Reset();
                        pane.PanelAdvancedTab.Reset();
                        break;

                    case ElementType.GroupItem:
                        pane.GroupAppearanceTab.Reset();
                        break;

                    case ElementType.RotaryKey:
                        pane.ActionsTab.Reset();
                        break;

                    case ElementType.MacroCategory:
                        pane.ActivityPageLabelTab.Reset();
                        pane.PanelAdvancedTab.Reset();
                        break;

                    case ElementType.Macro:
                        pane.ActivityPageLabelTab.Reset();
                        pane.ActionsTab.Reset();
                        pane.PanelAdvancedTab.Reset();
                        break;

                    case ElementType.Solution:
                        pane.SolutionNetworkTab.Reset();
                        pane.ControlPanelSettings1Tab.Reset();
                        pane.ControlPanelSettings2Tab.Reset();
                        break;
                }
            }

            // Only selections of two or more items are handled here, and their kind is chosen with
            // the same priority as the selection routing.
            if (items.Count > 1)
            {
                bool pssysitemsin = false;
                bool pgroupsin = false;
                bool pbuttonsin = false;
                bool ppanelsin = false;
                for (int i = 0; i < items.Count; i++)
                {
                    switch (items[i].ElementType)
                    {
                        case ElementType.ButtonItem:
                            pbuttonsin = true;
                            break;
                        case ElementType.PanelItem:
                            ppanelsin = true;
                            break;
                        case ElementType.SystemItem:
                            pssysitemsin = true;
                            break;
                        case ElementType.GroupItem:
                            pgroupsin = true;
                            break;
                    }
                }

                if (pssysitemsin == true)
                {
                    pane.LabelTab.Reset();
                    pane.SystemItemAppearanceTab.Reset();
                }
                else if (pgroupsin == true)
                {
                    pane.GroupAppearanceTab.Reset();
                }
                else if (pbuttonsin == true)
                {
                    if (ppanelsin == true)
                    {
                        pane.GroupAppearanceTab.Reset();
                    }
                    else
                    {
                        pane.LabelTab.Reset();
                        pane.ButtonAppearanceTab.Reset();
                        pane.ActionsTab.Reset();
                        pane.PanelAdvancedTab.Reset();
                    }
                }
                else //panels
                {
                    pane.LabelTab.Reset();
                    pane.PanelAppearanceTab.Reset();
                    pane.PanelAdvancedTab.Reset();
                }
            }
        }

        /// <summary>
        /// Runs the refresh overload for the shown element after a view mode change. RefreshNeeded
        /// inside that overload sees the new preference, so the same-element check no longer stops
        /// the rebuild. Element types without a case, and projects and system items, are left as
        /// they are.
        /// </summary>
        private void UpdateViewMode()
        {
            if (current != null)
            {
                switch (current.ElementType)
                {
                    case ElementType.Project:
                        break;

                    case ElementType.SystemActivity:
                    case ElementType.Activity:
                    case ElementType.HomeActivity:
                        RefreshPane(current as Activity);
                        break;

                    case ElementType.Page:
                        RefreshPane(current as Page);
                        break;

                    case ElementType.ButtonItem:
                        RefreshPane(current as ButtonItem);
                        break;

                    case ElementType.PanelItem:
                        RefreshPane(current as PanelItem);
                        break;

                    case ElementType.SystemItem:
                        break;

                    // A hard key shown through a firm key is refreshed through the two-key
                    // overload, so its firm-key pages come back.
                    case ElementType.HardKey:
                        if (firmkey != null)
                        {
                            RefreshPane(firmkey, current as HardKey);
                        }
                        else
                        {
                            RefreshPane(current as HardKey);
                        }
                        break;

                    case ElementType.GroupItem:
                        RefreshPane(current as GroupItem);
                        break;

                    case ElementType.RotaryKey:
                        RefreshPane(current as RotaryKey);
                        break;

                    case ElementType.MacroActivity:
                        RefreshPane(current as MacroActivity);
                        break;

                    case ElementType.MacroCategory:
                        RefreshPane(current as MacroCategory);
                        break;

                    case ElementType.Macro:
                        RefreshPane(current as Macro);
                        break;

                    case ElementType.Solution:
                        RefreshPane(current as Solution);
                        break;
                }
            }
        }


        /// <summary>
        /// Stores the current preference and reports whether it differs from the stored one. Only
        /// the first call after a change returns true: if the stored mode was Advanced and the
        /// preference has since changed, the first call returns true and the next one returns
        /// false.
        /// </summary>
        private bool RefreshNeeded()
        {
            UserPreferences.ApplicationViewModeEnum oldmode = viewmode;
            viewmode = UserPreferences.Instance.ApplicationViewMode;
            return (oldmode != viewmode);
        }


        #region event handlers

        /// <summary>
        /// Submits a punch-through toggle for the shown key. If the command manager refuses it, the
        /// checkbox is set back to the key's PunchThrough with submit cleared, so that reset does
        /// not submit again.
        /// </summary>
        private void UseSystemCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (submit == false) return;

            if (current != null)
            {
              if ((current.ElementType == ElementType.HardKey) || (current.ElementType == ElementType.RotaryKey))
                {
                    HardKey selectedkey = current as HardKey;
                    KeyPunchThroughCommand keycommand = new KeyPunchThroughCommand(selectedkey);
                    if (SolutionManager.Instance.ActiveProject.CommandManager.SubmitCommand(this, keycommand) == false)
                    {
                        submit = false;
                        pane.UseSystemCheckBox.Checked = selectedkey.PunchThrough;
                        submit = true;
                    }
                }
            }
        }
        
		/// <summary>
		/// Works for a system activity, or for a project through its system activity, and toggles
		/// whether the control panel settings come from the solution. A refused command puts the
		/// checkbox back to InheritFromSolution.
		/// </summary>
		private void UseMasterProjectPropertiesCheckbox_CheckedChanged(object sender, EventArgs e)
		{            
            if (submit == false) return;

            if (current != null)
            {
                if ((current.ElementType == ElementType.SystemActivity) || (current.ElementType == ElementType.Project))
                {                    
                    SystemActivity selectedactivity = (current.ElementType == ElementType.SystemActivity ? current as SystemActivity : (current as Project).GetSystemActivity());
                    UseMasterProjectControlPanelSettingsCommand controlpanelsettingscommand = new UseMasterProjectControlPanelSettingsCommand(selectedactivity.ControlPanelSettings);
                    if (SolutionManager.Instance.ActiveProject.CommandManager.SubmitCommand(this, controlpanelsettingscommand) == false)
                    {
                        submit = false;
                        pane.UseMasterProjectPropertiesCheckbox.Checked = selectedactivity.ControlPanelSettings.InheritFromSolution;
                        submit = true;
                    }
                }
            }             
        }
        
        /// <summary>
        /// Only view mode changes lead to a refresh; other preference changes are ignored here.
        /// </summary>
        private void PreferencesChanged(object sender, UserPreferences.PreferencesChangedEventArgs e)
        {            
            if (e.ChangedPreference == UserPreferences.ChangedPreference.ApplicationViewMode)
            {
                UpdateViewMode();
            }
        }

        /// <summary>
        /// Toggles punch-through on the hard key linked to the shown button. If the command is
        /// refused, it is disposed and the checkbox is set back to the key's PunchThrough value.
        /// </summary>
        private void LinkToHardButtonPunchThroughCheckBox_CheckedChanged(object sender, EventArgs e)
        {
			if (current == null) return;
			if (submit == false) return;
			if (current.ElementType != ElementType.ButtonItem) return;
			ButtonItem button = current as ButtonItem;
            HardKey hardKey = button.GetLinkedHardKey();
            Command command = new KeyPunchThroughCommand(hardKey);
            if (SolutionManager.Instance.ActiveProject.CommandManager.SubmitCommand(this, command) == false)
			{
				command.Dispose();
                pane.LinkToHardButtonPunchThroughCheckBox.Checked = hardKey.PunchThrough;
			}
        }

        /// <summary>
        /// SetLinkToHardButtonControls sets the index to -1 only while submit is false, so this
        /// handler returns before reading Items with that index. Otherwise it submits a link to the
        /// chosen KeyId and disposes the command if it is refused.
        /// </summary>
        private void LinkToHardButtonComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
			if (current == null) return;
			if (submit == false) return;
			if (current.ElementType != ElementType.ButtonItem) return;
			ComboBoxItem cbi = (ComboBoxItem)pane.LinkToHardButtonComboBox.Items[pane.LinkToHardButtonComboBox.SelectedIndex];
			ButtonItem button = current as ButtonItem;
			KeyId keyid = (KeyId)cbi.Tag;
			Command command = new ButtonHardKeyLinkCommand(button, keyid);
			if (SolutionManager.Instance.ActiveProject.CommandManager.SubmitCommand(this, command) == false)
			{
				command.Dispose();
			}
		}

		/// <summary>
		/// Toggles whether the button's hard-key link is active; a refused command is disposed.
		/// </summary>
		private void LinkToHardButtonCheckbox_CheckedChanged(object sender, EventArgs e)
		{
			if (current == null) return;
			if (submit == false) return;
			if (current.ElementType != ElementType.ButtonItem) return;
			ButtonItem button = current as ButtonItem;
			Command command = new ButtonHardKeyLinkActiveCommand(button);
			if (SolutionManager.Instance.ActiveProject.CommandManager.SubmitCommand(this, command) == false)
			{
				command.Dispose();
			}
		}

        /// <summary>
        /// Changes whose Initiator is this controller are ignored. A punch-through change made
        /// elsewhere is copied into the checkbox with submit cleared.
        /// </summary>
        private void HardKeyAttributeChanged(object sender, HardKeyAttributeChangeEventArgs e)
        {
            if (e.Initiator == this) return;
            if (e.PunchThroughChanged)
            {
                HardKey key = (HardKey)sender;
                submit = false;
                pane.UseSystemCheckBox.Checked = key.PunchThrough;
                submit = true;
            }
        }
        /// <summary>
        /// Only events from the shown button matter. A link change updates the link controls and
        /// the panel advanced page.
        /// </summary>
        private void button_ButtonAttributeChanged(object sender, ButtonAttributeChangeEventArgs e)
        {
            if (sender != current) return;
            if (e.HardKeyLinkActiveChanged || e.HardKeyLinkChanged)
            {
                SetLinkToHardButtonControls();
				ButtonItem button = current as ButtonItem;
				pane.PanelAdvancedTab.RefreshPage(button);
            }
        }

      /// <summary>
      /// Copies an InheritFromSolution change made elsewhere into the checkbox, restoring the
      /// earlier submit value afterwards.
      /// </summary>
      private void ControlPanelSettingsChanged(object sender, ControlPanelSettingsChangeEventArgs e)
      {
        if (e.Initiator == this) return;
        if (e.InheritFromSolutionChanged)
        {
          bool oldsubmit = submit;
          submit = false;
          pane.UseMasterProjectPropertiesCheckbox.Checked = (sender as ControlPanelSettings).InheritFromSolution;
          submit = oldsubmit;
        }

      }

        #endregion

    }
}
