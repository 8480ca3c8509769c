using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Activity pane is a document that is used to edit Activity.
    /// </summary>
    public class ActivityPane : PepDockDocument
    {
        #region Private Variables

        /// <summary>
        /// Draws the activity's keys and owns the widget selection. Most of the pane's operations
        /// delegate to it.
        /// </summary>
        private ActivityFrame activityFrame;
        private Zentevik.Pronto.Common.MenuCommandManager menuCommandManager;
        /// <summary>
        /// One context menu is shared by the frame for both activity and firm-key clicks. Its items
        /// are swapped by the Construct...ContextMenu methods.
        /// </summary>
        private ContextMenu contextMenu;
        private MenuItem contextmenuFirmKey1;
        private MenuItem contextmenuFirmKey2;
        private MenuItem contextmenuFirmKey3;
        private MenuItem contextmenuFirmKey4;
        private MenuItem contextmenuFirmKey5;
        private MenuItem contextmenuDelete;
        private bool active = false;
        private Activity activity;

        #endregion

        #region Component generated code
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip ActivityToolStrip;
        private System.Windows.Forms.ToolStripButton MenuDelete;
        private System.Windows.Forms.ToolStripDropDownButton MenuFirmKey;
        private System.Windows.Forms.ToolStripMenuItem MenuFirmKey1;
        private System.Windows.Forms.ToolStripMenuItem MenuFirmKey2;
        private System.Windows.Forms.ToolStripMenuItem MenuFirmKey3;
        private System.Windows.Forms.ToolStripMenuItem MenuFirmKey4;
        private System.Windows.Forms.ToolStripMenuItem MenuFirmKey5;
        private ToolStripSeparator viewSeparator;
        private System.Windows.Forms.ToolStripComboBox comboChangeViewMode;
        private Panel activityPanel;

        #endregion

        /// <summary>
        /// Creates an instance and initializes the fields
        /// </summary>
        /// <param name="viewManager">View Manager object</param>
        /// <param name="dockPanel">DockPanel object</param>
        /// <param name="activity">Activity</param>
        public ActivityPane(ViewManager viewManager, DockPanel dockPanel, Activity activity)
            : base(viewManager, dockPanel)
        {
            // This must run first, because the toolbar items it creates supply the texts for the
            // context-menu items below.
            InitializeComponent();
            this.Activity = activity;

            // Set icon 
            Icon = this.Activity.Icon;

            // Listen to element state changed so that we can update activity icons real-time                
            this.Activity.ElementStateChanged += new EventHandler<ElementEventArgs>(Activity_ElementStateChanged);
            
            // Set the activity pane title as its default name.
            SetDefaultText();

            // Populate Project View mode combo box
            PopulateViewModeCombo();

            //Hide the combo, separator when the number of pronto types supported is <= 1
            Collection<ProntoType> prontoTypes = UserPreferences.Instance.GetSupportedProntoTypes();
            // With fewer than two remote types there is nothing to switch between, so the combo
            // and its separator are hidden. They are still populated.
            if (prontoTypes.Count < 2)
            {
                comboChangeViewMode.Visible = false;
                viewSeparator.Visible = false;
            }

            // Show the activity name in the Activity Pane title.
            if (string.IsNullOrEmpty(activity.Name))
            {
                // This replaces the default title set just above. An unnamed activity shows the
                // resource default title instead.
                this.Text = Program.RM.GetString("ActivityPaneText");
            }
            else
            {
                this.Text = activity.Name;
            }

            // listen to handle mouse down event
            this.MouseDown += new MouseEventHandler(ActivityPanel_MouseDown);

            // initialize context menu
            contextMenu = new ContextMenu();
            
            // Add context menu for firm key1~5 and delete
            contextmenuFirmKey1 = new MenuItem(MenuFirmKey1.Text);                                
            // The context-menu items are separate objects from the toolbar items and only copy
            // their texts. Renaming a toolbar item after this point does not change the context
            // menu.
            contextmenuFirmKey2 = new MenuItem(MenuFirmKey2.Text);                                
            contextmenuFirmKey3 = new MenuItem(MenuFirmKey3.Text);                                
            contextmenuFirmKey4 = new MenuItem(MenuFirmKey4.Text);                                
            contextmenuFirmKey5 = new MenuItem(MenuFirmKey5.Text);                                
            contextmenuDelete = new MenuItem(MenuDelete.Text);

            // handle menu selection for each firm key
            contextmenuFirmKey1.Click += new EventHandler(MenuAddFirmKey1_Click);                                
            contextmenuFirmKey2.Click += new EventHandler(MenuAddFirmKey2_Click);                                
            contextmenuFirmKey3.Click += new EventHandler(MenuAddFirmKey3_Click);                                
            contextmenuFirmKey4.Click += new EventHandler(MenuAddFirmKey4_Click);                                
            contextmenuFirmKey5.Click += new EventHandler(MenuAddFirmKey5_Click);                                
            contextmenuDelete.Click += new EventHandler(Delete_Click);                                
            
            //Create the activity frame
            this.activityFrame = new ActivityFrame(this, contextMenu);
            // The frame is placed in the scrolling panel, not directly on the form, so a zoomed
            // frame larger than the pane can be scrolled.
            this.activityFrame.Parent = this.activityPanel;
            this.activityPanel.Controls.Add(activityFrame);
            this.activityFrame.BackColor = Color.FromArgb(255,230,235,240);
            this.activityFrame.BringToFront();
            // Focusing the frame sends keyboard input to it and not to the toolbar.
            this.activityFrame.Select();
            this.activityFrame.Focus();

            // Add the menu command manager to control the button state in the toolbar
            this.menuCommandManager = new Zentevik.Pronto.Common.MenuCommandManager();
            // The menu command manager keeps the toolbar Delete button's enabled state in step
            // with OnUpdateDelete.
            this.menuCommandManager.AddCommand(new MenuCommand("Delete", new MenuCommand.ExecuteHandler(this.OnDelete), new MenuCommand.UpdateHandler(this.OnUpdateDelete)), null, this.MenuDelete);

            // Listen to resize of activity pane to redraw the activity frame
            this.Resize += new EventHandler(ActivityPane_Resize);
        }

        /// <summary>
        /// Location of Activity frame
        /// </summary>
        public Point FrameLocation
        {
            get
            {
                // The frame starts 3 pixels from the left and just below the toolbar. With the
                // designer layout (toolbar at y 6, height 25), this gives (3, 31).
                return new Point(
                    3,
                    ActivityToolStrip.Location.Y + ActivityToolStrip.Height);
            }
        }
        
        /// <summary>
        /// Available space for Activity frame
        /// </summary>
        public Size AvailableArea
        {
            get
            {
                // This subtracts a 6 pixel margin from the width, and from the height the toolbar
                // bottom plus 6. For a size of 384 x 379 with the toolbar ending at 31, the area
                // is 378 x 342.
                Size availableArea = new Size(
                    Size.Width - 6,
                    Size.Height - (ActivityToolStrip.Location.Y + ActivityToolStrip.Height + 6));

                return availableArea;
            }
        }

        /// <summary>
        /// Gets or sets the title of the activity pane.
        /// </summary>
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                //If the new text is null, then use the default text.
                if (string.IsNullOrEmpty(value))
                {
                    // An empty or null title is never shown; it falls back to the resource
                    // default.
                    value = Program.RM.GetString("ActivityPaneText");
                }
                base.Text = value;
            }
        }

        /// <summary>
        /// To know whether the activity pane is active
        /// </summary>
        public bool Active
        {
            get
            {
                return this.active;
            }
            set
            {
                this.active = value;
            }
        }

        /// <summary>
        /// Property to get activity associated with this pane
        /// </summary>
        public Activity Activity
        {
            get
            {
                return activity;
            }
            private set
            {
                activity = value;
            }
        }

        /// <summary>
        /// Method to show activity in the activity frame
        /// </summary>
        /// <param name="retainSelection">To know whether the current selection need to be retained.</param>		
        public void ShowActivity(bool retainSelection)
        {
            //Show the activity
            this.activityFrame.ShowActivity(this.Activity, retainSelection);

            //Based on the Activity's capability set the firmkey's enable state
            if (activity.AreFirmKeysConfigurable)
            {
                this.MenuFirmKey.Enabled = true;
            }
            else
            {
                this.MenuFirmKey.Enabled = false;
            }
        }

        /// <summary>
        /// Set the pronto type in view mode combo.
        /// </summary>
        /// <param name="prontoType"></param>
        public void SetViewModeComboItem(ProntoType prontoType)
        {
            // The combo holds the types' ToString texts, so the lookup is by text and not by enum
            // value.
            int newIndex = comboChangeViewMode.Items.IndexOf(prontoType.ToString());

            //Set the default to the first item.
            if (newIndex < 0)
            {
                // An unknown type falls back to the first entry. This needs the combo to hold at
                // least one item.
                comboChangeViewMode.SelectedIndex = 0;
                return;
            }

            // Setting the same index again is skipped so the layout is not rebuilt by a needless
            // SelectedIndexChanged.
            if (newIndex != comboChangeViewMode.SelectedIndex)
            {
                comboChangeViewMode.SelectedIndex = newIndex;
            }
        }

        /// <summary>
        /// Method to give the temporary label on an item.
        /// This is needed to have In place editing.
        /// </summary>
        public void SetTempLabelOnItem(string text)
        {
            if (this.activityFrame.Activity == null)
                return;

            // With no hard key selected, the label being edited is the activity's own name, so the
            // pane title shows it.
            if (this.activityFrame.SelectedHardKey == null)
            {
                this.Text = text;
            }
            else
            {
                this.activityFrame.SetTempLabelOnWidget(text);
            }
        }

        /// <summary>
        /// Invokes in-place label editing for an item.
        /// </summary>
        public void PerformLabelEdit()
        {
            this.ViewManager.EnableLabelEdit();
        }

        #region Overridden methods

        /// <summary>
        /// Handles the activated event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // The pane registers itself as current before focusing, so the view manager routes
            // commands to this pane.
            this.ViewManager.SetCurProjViewPane(ViewManager.ProjectViewPane.ActivityPane);

            this.activityFrame.Select();
            this.activityFrame.Focus();

            //Explicitly calling selection changed
            this.activityFrame.RaiseSelectionChangedEvent();
        }

        #endregion

        #region Event Handlers

        //Selecting the frame - to route keyboard key strokes
        private void ActivityPanel_MouseDown(object sender, MouseEventArgs e)
        {
            // Clicking the empty pane area focuses the frame for keystrokes and clears the widget
            // selection, which shows the activity's own properties.
            this.activityFrame.Select();
            this.activityFrame.SelectWidget(null);
        }

        /// <summary>
        /// Layout activity pane
        /// </summary>
        private void ActivityPane_Resize(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Invoked when the state of an element has changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Element event args.</param>
        private void Activity_ElementStateChanged(object sender, ElementEventArgs e)
        {
            //if activity is deleted, then close the window
            if (e.Deleted || e.Removed)
            {
                // The pane closes itself once its activity is deleted or removed, since it has
                // nothing left to edit.
                Close();
            }
            else
            {
                // The following code updates the icons real-time
                if (this.Activity != null)
                {
                    // The icon is replaced and the DockPanel repainted only when the icon object
                    // changed, so other state changes cause no redraw.
                    if (Icon != this.Activity.Icon)
                    {
                        Icon = this.Activity.Icon;

                        // NOTE: Code below uses brute force to update all icons. 
                        // If this causes flickering, it can be more targeted.
                        if (DockPanel != null)
                            DockPanel.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Method to handle e activity frame selection changed event
        /// </summary>
        /// <param name="selectedWidget"></param>
        public void ActivityFrameSelectionChanged(HKWidget selectedWidget)
        {
            if (selectedWidget == null)
            {
                // A null widget means nothing is selected, so the activity itself is shown.
                this.ViewManager.ShowActivityProperties(activityFrame.Activity);
                return;
            }

            HardKey selectedHardKey = null;
            FirmKey selectedFirmKey = null;
            switch (selectedWidget.Type)
            {
                case WidgetType.HardButtonWidget:
                    {
                        selectedHardKey = selectedWidget.Element as HardKey;

                        // For firm-key hard buttons, both the soft key and its hard key are shown.
                        // The soft key comes from the activity and is null when none was added for
                        // that slot.
                        switch (selectedHardKey.KeyId)
                        {
                            case KeyId.Firm1:
                            case KeyId.Firm2:
                            case KeyId.Firm3:
                            case KeyId.Firm4:
                            case KeyId.Firm5:

                                // Get the firmkey from activity
                                selectedFirmKey = (selectedHardKey.Parent as Activity).GetFirmKeyFromID(selectedHardKey.KeyId);

                                this.ViewManager.ShowFirmKeyProperties(selectedFirmKey, selectedHardKey);
                                break;

                            case KeyId.RotaryCW:
                            case KeyId.RotaryCCW:

                                // The rotary ids are expected to be RotaryKey instances; otherwise
                                // the property display receives null.
                                this.ViewManager.ShowRotaryProperties(selectedHardKey as RotaryKey);
                                break;

                            default:
                                this.ViewManager.ShowHardKeyProperties(selectedHardKey);
                                break;
                        }
                        break;
                    }

                case WidgetType.FirmkeyWidget:
                    {
                        selectedFirmKey = selectedWidget.Element as FirmKey;
                        // This is the reverse lookup: a selected soft key is paired with its hard
                        // key so both show together.
                        selectedHardKey = (selectedFirmKey.Parent as Activity).GetHardKeyFromID(selectedFirmKey.KeyId);
                        this.ViewManager.ShowFirmKeyProperties(selectedFirmKey, selectedHardKey);
                        break;
                    }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Setting the text to null or empty will reset the text
        /// to the default text.
        /// </summary>
        private void SetDefaultText()
        {
            // This goes through the Text override, so an empty resource string also resolves to
            // the default.
            Text = Program.RM.GetString("ActivityPaneText");
        }


        /// <summary>
        /// Adds the firmkey of specified type
        /// </summary>
        /// <param name="keyId"></param>
        private void AddFirmKey(KeyId keyId)
        {
            if (activityFrame.Activity == null)
                return;

            // Each firm slot holds at most one soft key. Asking for an existing one selects it and
            // does not add a duplicate.
            if (activityFrame.Activity.GetFirmKeyFromID(keyId) == null)
                activityFrame.AddFirmKey(keyId);
            else
                activityFrame.SelectFirmKey(keyId);
        }
        

        #region ViewMode combo related code
        /// <summary>
        /// Method to populate the view mode combo box
        /// </summary>
        private void PopulateViewModeCombo()
        {
            Collection<ProntoType> prontoTypes = UserPreferences.Instance.GetSupportedProntoTypes();

            // Items are added in the order the preferences return them, and nothing is selected
            // here. The first SelectedIndexChanged fires only when SetViewModeComboItem is called.
            foreach (ProntoType prontoType in prontoTypes)
            {
                comboChangeViewMode.Items.Add(prontoType.ToString());
            }
        }
        #endregion

        #endregion

        #region Context menu event handlers

        /// <summary>
        /// Delete menu handler
        /// </summary>
        /// <param name="command"></param>
        public void OnDelete(MenuCommand command)
        {
            PerformDelete();
        }

        /// <summary>
        /// Update handler
        /// </summary>
        /// <param name="command"></param>
        public void OnUpdateDelete(MenuCommand command)
        {
            // This is polled by the menu command manager to enable or disable the toolbar Delete
            // button.
            command.Enabled = IsDeleteAllowed();
        }

        /// <summary>
        /// Menu selection handler for menu1, which will add a firmkey .
        /// </summary>
        /// <param name="sender">Assumed to be MenuItem</param>
        /// <param name="e">Event args</param>
        public void MenuAddFirmKey1_Click(object sender, EventArgs e)
        {
            AddFirmKey(KeyId.Firm1);
        }

        /// <summary>
        /// Menu selection handler for menu2, which will add a firmkey .
        /// </summary>
        /// <param name="sender">Assumed to be MenuItem</param>
        /// <param name="e">Event args</param>
        public void MenuAddFirmKey2_Click(object sender, EventArgs e)
        {
            AddFirmKey(KeyId.Firm2);
        }

        /// <summary>
        /// Menu selection handler for menu3, which will add a firmkey .
        /// </summary>
        /// <param name="sender">Assumed to be MenuItem</param>
        /// <param name="e">Event args</param>
        public void MenuAddFirmKey3_Click(object sender, EventArgs e)
        {
            AddFirmKey(KeyId.Firm3);
        }

        /// <summary>
        /// Menu selection handler for menu4, which will add a firmkey .
        /// </summary>
        /// <param name="sender">Assumed to be MenuItem</param>
        /// <param name="e">Event args</param>
        public void MenuAddFirmKey4_Click(object sender, EventArgs e)
        {
            AddFirmKey(KeyId.Firm4);
        }

        /// <summary>
        /// Menu selection handler for menu5, which will add a firmkey .
        /// </summary>
        /// <param name="sender">Assumed to be MenuItem</param>
        /// <param name="e">Event args</param>
        public void MenuAddFirmKey5_Click(object sender, EventArgs e)
        {
            AddFirmKey(KeyId.Firm5);
        }

        /// <summary>
        /// Delete menu handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Delete_Click(object sender, EventArgs e)
        {
            PerformDelete();
        }

        /// <summary>
        /// Constructs the context menu for FirmKey
        /// </summary>
        public void ConstructFirmKeyContextMenu()
        {
            // Clearing first matters because the same MenuItem objects are added again on every
            // call; without it the entries would repeat.
            contextMenu.MenuItems.Clear();
            contextMenu.MenuItems.Add(contextmenuDelete);

            // Based on this.OnUpdateDelete(.) -> Delete should be allowed only when a firmkey is selected
            contextmenuDelete.Enabled = this.IsDeleteAllowed();

        }

        /// <summary>
        /// Constructs the context menu for Activity
        /// </summary>
        public void ConstructActivityContextMenu()
        {
            contextMenu.MenuItems.Clear();
            contextMenu.MenuItems.Add(contextmenuFirmKey1);
            contextMenu.MenuItems.Add(contextmenuFirmKey2);
            contextMenu.MenuItems.Add(contextmenuFirmKey3);
            contextMenu.MenuItems.Add(contextmenuFirmKey4);
            contextMenu.MenuItems.Add(contextmenuFirmKey5);
        }
        #endregion

        #region Tool Strip Button Click Event Handlers

        /// <summary>
        /// Called when user selects a view from the view mode combo.
        /// </summary>
        public void comboChangeViewMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo holds strings, so the selection is converted back to a remote type before
            // the layout changes.
            string selectedText = comboChangeViewMode.SelectedItem as string;
            this.activityFrame.ChangeLayout(Project.GetProntoTypeFromString(selectedText));
        }
        #endregion

        #region Overridden Methods


        /// <summary>
        /// To know whether delete is allowed or not
        /// </summary>
        /// <returns></returns>
        public override bool IsDeleteAllowed()
        {
            // Delete permission comes entirely from the frame's current selection.
            return this.activityFrame.IsDeleteAllowed();
        }

        /// <summary>
        /// Performs the delete operation
        /// </summary>
        public override void PerformDelete()
        {
            // This goes straight to the frame without calling IsDeleteAllowed. Callers such as
            // OnDelete rely on the frame to handle a selection it cannot delete.
            this.activityFrame.DeleteFirmKey();
        }

        /// <summary>
        /// Refreshes the pane.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            // refresh activityframe first
            if (this.activityFrame != null)
            {
                // The null check lets Refresh run before the constructor has created the frame.
                // After the base refresh, the frame recomputes its place from FrameLocation and
                // AvailableArea.
                this.activityFrame.SetLocationAndAvailableArea();
            }
        }

        /// <summary>
        /// The zoom factor of activity frame.
        /// </summary>
        public override ZoomMode Zoom
        {
            get
            {
                // Each factor is rounded up to the next listed step. For example, 0.75 gives
                // HundredPercentZoom and 3 gives FourHundredPercentZoom; anything above 4 gives
                // Unknown.
                float factor = this.activityFrame.ZoomFactor;

                // To find the zoom mode based on zoom factor
                if (factor <= 0.25f)
                {
                    return ZoomMode.TwentyFivePercentZoom;
                }
                else if (factor <= 0.5f)
                {
                    return ZoomMode.FiftyPercentZoom;
                }
                else if (factor <= 1f)
                {
                    return ZoomMode.HundredPercentZoom;
                }
                else if (factor <= 2f)
                {
                    return ZoomMode.TwoHundredPercentZoom;
                }
                else if (factor <= 4f)
                {
                    return ZoomMode.FourHundredPercentZoom;
                }
                else
                {
                    return ZoomMode.Unknown;
                }
            }
        }

		#region CloseCurProject()
		/// <summary>
		/// Close the current project.
		/// </summary>
		public override void CloseCurProject()
		{
            this.activityFrame.CloseProject();
            // With no project, soft keys cannot be added, so the menu is disabled until
            // ShowActivity enables it again.
            MenuFirmKey.Enabled = false;
			SetDefaultText();
        }

        /// <summary>
        /// Set the activity layout to specified pronto type 
        /// </summary>
        /// <param name="prontoType"></param>
        public override void SetActivityLayout(ProntoType prontoType)
        {
            this.activityFrame.ChangeLayout(prontoType);
        }
        #endregion

        #region IsActivityDisplayed
        /// <summary>
        /// Method to return if the specidied activity is displayed in this pane.
        /// </summary>
        /// <param name="activity"></param>
        /// <returns></returns>
        public override bool IsActivityDisplayed(Activity activity)
        {
            if (activity != null)
            {
                // This is a reference comparison: only the same Activity instance counts as
                // displayed.
                if (this.activityFrame.Activity == activity)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Selects the next widget
        /// </summary>
        public override void SelectNextWidget()
        {
            this.activityFrame.SelectNextWidget();
        }

        #region SetStatusBarFields
        public override void SetStatusBarFields()
        {
            this.activityFrame.SetStatusBarFields();
        }
        #endregion

        #region RaiseSelectionChangedEvent
        public override void RaiseSelectionChangedEvent()
        {
            this.activityFrame.RaiseSelectionChangedEvent();
        }
        #endregion

        /// <summary>
        /// Method to provide the type of project view pane
        /// </summary>
        public override ViewManager.ProjectViewPane ProjectViewPaneType
        {
            get
            {
                return ViewManager.ProjectViewPane.ActivityPane;
            }
        }

        #endregion

        #region Dispose Overloaded Method
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The designer components are disposed outside the try block, so a failure there is
            // not logged and skips the rest of this method's cleanup.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Any exception during cleanup is logged and swallowed, and the finally block makes
            // sure base.Dispose always runs.
            try
            {
                if (disposing)
                {
                    //Dispose managed resources                              
                    if (this.menuCommandManager != null)
                    {
                        this.menuCommandManager.Dispose();
                    }
                    if (contextmenuFirmKey1 != null)
                    {
                        // Each handler is detached before its item is disposed. A new delegate for
                        // the same method and target removes the earlier subscription.
                        contextmenuFirmKey1.Click -= new EventHandler(MenuAddFirmKey1_Click);
                        contextmenuFirmKey1.Dispose();
                    }
                    if (contextmenuFirmKey2 != null)
                    {
                        contextmenuFirmKey2.Click -= new EventHandler(MenuAddFirmKey2_Click);
                        contextmenuFirmKey2.Dispose();
                    }
                    if (contextmenuFirmKey3 != null)
                    {
                        contextmenuFirmKey3.Click -= new EventHandler(MenuAddFirmKey3_Click);
                        contextmenuFirmKey3.Dispose();
                    }
                    if (contextmenuFirmKey4 != null)
                    {
                        contextmenuFirmKey4.Click -= new EventHandler(MenuAddFirmKey4_Click);
                        contextmenuFirmKey4.Dispose();
                    }
                    if (contextmenuFirmKey5 != null)
                    {
                        contextmenuFirmKey5.Click -= new EventHandler(MenuAddFirmKey5_Click);
                        contextmenuFirmKey5.Dispose();
                    }
                    if (contextmenuDelete != null)
                    {
                        contextmenuDelete.Click -= new EventHandler(Delete_Click);
                        contextmenuDelete.Dispose();
                    }
					if (contextMenu != null)
					{
						contextMenu.Dispose();
					}
                    if (this.ActivityToolStrip != null)
                    {
                        this.ActivityToolStrip.Dispose();                        
                    }
                    if (this.MenuDelete != null)
                    {
                        this.MenuDelete.Click -= new EventHandler(Delete_Click);
                        this.MenuDelete.Dispose();                        
                    }
                    if (this.MenuFirmKey != null)
                    {
                        this.MenuFirmKey.Dispose();                        
                    }
                    if (this.MenuFirmKey1 != null)
                    {
                        this.MenuFirmKey1.Click -= new EventHandler(MenuAddFirmKey1_Click);
                        this.MenuFirmKey1.Dispose();                        
                    }
                    if (this.MenuFirmKey2 != null)
                    {
                        this.MenuFirmKey2.Click -= new EventHandler(MenuAddFirmKey2_Click);
                        this.MenuFirmKey2.Dispose();                        
                    }
                    if (this.MenuFirmKey3 != null)
                    {
                        this.MenuFirmKey3.Click -= new EventHandler(MenuAddFirmKey3_Click);
                        this.MenuFirmKey3.Dispose();
                    }
                    if (this.MenuFirmKey4 != null)
                    {
                        this.MenuFirmKey4.Click -= new EventHandler(MenuAddFirmKey4_Click);
                        this.MenuFirmKey4.Dispose();                        
                    }
                    if (this.MenuFirmKey5 != null)
                    {
                        this.MenuFirmKey5.Click -= new EventHandler(MenuAddFirmKey5_Click);
                        this.MenuFirmKey5.Dispose();                        
                    }
                    if (this.viewSeparator != null)
                    {
                        this.viewSeparator.Dispose();                        
                    }
                    if (this.comboChangeViewMode != null)
                    {
                        this.comboChangeViewMode.SelectedIndexChanged -= new EventHandler(comboChangeViewMode_SelectedIndexChanged);
                        this.comboChangeViewMode.Dispose();
                    }
                    if (this.activityPanel != null)
                    {
                        this.activityPanel.Dispose();
                    }
					if (activity != null)
					{
						// Unsubscribing stops the activity's event from holding a reference to
						// this disposed pane and calling Close on it.
						activity.ElementStateChanged -= new EventHandler<ElementEventArgs>(Activity_ElementStateChanged);
					}
					this.MouseDown -= new MouseEventHandler(ActivityPanel_MouseDown);
					this.Resize -= new EventHandler(ActivityPane_Resize);
                    if (this.activityFrame != null)
                    {
                        // The frame is disposed last, after every handler that could call into it
                        // has been detached.
                        this.activityFrame.Dispose();
                    }
                }
            } 
            catch (Exception exception) 
            {
                Log.Exception (exception);
            } 
            finally 
            {
                base.Dispose(disposing);
            }
        }
  
    #endregion
    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.ActivityToolStrip = new System.Windows.Forms.ToolStrip();
        this.MenuFirmKey = new System.Windows.Forms.ToolStripDropDownButton();
        this.MenuFirmKey1 = new System.Windows.Forms.ToolStripMenuItem();
        this.MenuFirmKey2 = new System.Windows.Forms.ToolStripMenuItem();
        this.MenuFirmKey3 = new System.Windows.Forms.ToolStripMenuItem();
        this.MenuFirmKey4 = new System.Windows.Forms.ToolStripMenuItem();
        this.MenuFirmKey5 = new System.Windows.Forms.ToolStripMenuItem();
        this.MenuDelete = new System.Windows.Forms.ToolStripButton();
        this.viewSeparator = new System.Windows.Forms.ToolStripSeparator();
        this.comboChangeViewMode = new System.Windows.Forms.ToolStripComboBox();
        this.activityPanel = new System.Windows.Forms.Panel();
        this.ActivityToolStrip.SuspendLayout();
        this.SuspendLayout();
        // 
        // ActivityToolStrip
        // 
        this.ActivityToolStrip.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
        this.ActivityToolStrip.AutoSize = false;
        this.ActivityToolStrip.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(235)))), ((int)(((byte)(240)))));
        this.ActivityToolStrip.Dock = System.Windows.Forms.DockStyle.None;
        this.ActivityToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        this.ActivityToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuFirmKey,
            this.MenuDelete,
            this.viewSeparator,
            this.comboChangeViewMode});
        this.ActivityToolStrip.Location = new System.Drawing.Point(6, 6);
        this.ActivityToolStrip.Name = "ActivityToolStrip";
        this.ActivityToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
        this.ActivityToolStrip.Size = new System.Drawing.Size(372, 25);
        this.ActivityToolStrip.TabIndex = 1;
        // 
        // MenuFirmKey
        // 
        this.MenuFirmKey.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.MenuFirmKey.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuFirmKey1,
            this.MenuFirmKey2,
            this.MenuFirmKey3,
            this.MenuFirmKey4,
            this.MenuFirmKey5});
        this.MenuFirmKey.Image = global::Zentevik.Pronto.Editor.Properties.Resources.firmKey;
        this.MenuFirmKey.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.MenuFirmKey.Name = "MenuFirmKey";
        this.MenuFirmKey.Size = new System.Drawing.Size(29, 22);
        this.MenuFirmKey.ToolTipText = "Add FirmKey";
        // 
        // MenuFirmKey1
        // 
        this.MenuFirmKey1.Image = global::Zentevik.Pronto.Editor.Properties.Resources.firmKey1;
        this.MenuFirmKey1.Name = "MenuFirmKey1";
        this.MenuFirmKey1.Size = new System.Drawing.Size(152, 22);
        this.MenuFirmKey1.Text = "Firm Key 1";
        this.MenuFirmKey1.Click += new System.EventHandler(this.MenuAddFirmKey1_Click);
        // 
        // MenuFirmKey2
        // 
        this.MenuFirmKey2.Image = global::Zentevik.Pronto.Editor.Properties.Resources.firmKey2;
        this.MenuFirmKey2.Name = "MenuFirmKey2";
        this.MenuFirmKey2.Size = new System.Drawing.Size(152, 22);
        this.MenuFirmKey2.Text = "Firm Key 2";
        this.MenuFirmKey2.Click += new System.EventHandler(this.MenuAddFirmKey2_Click);
        // 
        // MenuFirmKey3
        // 
        this.MenuFirmKey3.Image = global::Zentevik.Pronto.Editor.Properties.Resources.firmKey3;
        this.MenuFirmKey3.Name = "MenuFirmKey3";
        this.MenuFirmKey3.Size = new System.Drawing.Size(152, 22);
        this.MenuFirmKey3.Text = "Firm Key 3";
        this.MenuFirmKey3.Click += new System.EventHandler(this.MenuAddFirmKey3_Click);
        // 
        // MenuFirmKey4
        // 
        this.MenuFirmKey4.Image = global::Zentevik.Pronto.Editor.Properties.Resources.firmKey4;
        this.MenuFirmKey4.Name = "MenuFirmKey4";
        this.MenuFirmKey4.Size = new System.Drawing.Size(152, 22);
        this.MenuFirmKey4.Text = "Firm Key 4";
        this.MenuFirmKey4.Click += new System.EventHandler(this.MenuAddFirmKey4_Click);
        // 
        // MenuFirmKey5
        // 
        this.MenuFirmKey5.Image = global::Zentevik.Pronto.Editor.Properties.Resources.firmKey5;
        this.MenuFirmKey5.Name = "MenuFirmKey5";
        this.MenuFirmKey5.Size = new System.Drawing.Size(152, 22);
        this.MenuFirmKey5.Text = "Firm Key 5";
        this.MenuFirmKey5.Click += new System.EventHandler(this.MenuAddFirmKey5_Click);
        // 
        // MenuDelete
        // 
        this.MenuDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.MenuDelete.Image = global::Zentevik.Pronto.Editor.Properties.Resources.firmKeyDelete;
        this.MenuDelete.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.MenuDelete.Name = "MenuDelete";
        this.MenuDelete.Size = new System.Drawing.Size(23, 22);
        this.MenuDelete.Text = "Delete";
        this.MenuDelete.ToolTipText = "Delete";
        this.MenuDelete.Click += new System.EventHandler(this.Delete_Click);
        // 
        // viewSeparator
        // 
        this.viewSeparator.Name = "viewSeparator";
        this.viewSeparator.Size = new System.Drawing.Size(6, 25);
        // 
        // comboChangeViewMode
        // 
        this.comboChangeViewMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboChangeViewMode.Name = "comboChangeViewMode";
        this.comboChangeViewMode.Size = new System.Drawing.Size(121, 25);
        this.comboChangeViewMode.ToolTipText = "Viewing Mode";
        this.comboChangeViewMode.SelectedIndexChanged += new System.EventHandler(this.comboChangeViewMode_SelectedIndexChanged);
        // 
        // activityPanel
        // 
        this.activityPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.activityPanel.AutoScroll = true;
        this.activityPanel.Location = new System.Drawing.Point(6, 34);
        this.activityPanel.Name = "activityPanel";
        this.activityPanel.Size = new System.Drawing.Size(372, 342);
        this.activityPanel.TabIndex = 2;
        // 
        // ActivityPane
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(235)))), ((int)(((byte)(240)))));
        this.ClientSize = new System.Drawing.Size(384, 379);
        this.ControlBox = false;
        this.Controls.Add(this.activityPanel);
        this.Controls.Add(this.ActivityToolStrip);
        this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Document;
        this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "ActivityPane";
        this.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
        this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
        this.Text = "Activity";
        this.ActivityToolStrip.ResumeLayout(false);
        this.ActivityToolStrip.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();

    } 
    #endregion
    }
}
