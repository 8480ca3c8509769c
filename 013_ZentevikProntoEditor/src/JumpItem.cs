/*
 * Presents a jump action as one row of an action list and lets the user edit it in place with up
 * to three drop-down lists: the jump type, a target activity and, for page jumps, a target page.
 * Edit fills the lists from the action and its data manager and returns them to the caller.
 * Picking a jump type shows or hides the other two lists, and picking an activity refills the page
 * list. Save turns the selections back into a jump type, activity and page, and either submits
 * them as a command or writes them straight to the action. Change events from the action redraw
 * the row's text, marker and tooltip until Clear unhooks them.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;



namespace Zentevik.Pronto.Editor
{
	class JumpItem : ActionListControl.ActionListItem
	{
        /// <summary>
        /// Raised for key presses in any of the three combo boxes, with this item as sender rather
        /// than the combo box.
        /// </summary>
        public override event EventHandler<KeyEventArgs> KeyDown;
        JumpAction action;

		/// <summary>
		/// Jump types in the same order as the entries of jumpCombo, so a combo index maps straight
		/// to a type.
		/// </summary>
		private Collection<JumpActionType> jumps = new Collection<JumpActionType>();
		/// <summary>
		/// Activities listed in activityCombo, index for index; filled by PopulateControls and read
		/// by Save.
		/// </summary>
		private Collection<Activity> activities = new Collection<Activity>();
        /// <summary>
        /// Pages of the currently picked activity, index for index with pageCombo.
        /// </summary>
        private Collection<Page> pages = new Collection<Page>();

		public ComboBox jumpCombo = new ComboBox();
		public ComboBox activityCombo = new ComboBox();
		public ComboBox pageCombo = new ComboBox();

        /// <summary>
        /// Taken from the active project when the item is built; Save submits changes through it
        /// when asked to issue a command.
        /// </summary>
        CommandManager commandManager;

		public JumpItem(JumpAction action, 
						Zentevik.Pronto.Controls.MultiImageListView.MultiImageListViewItem owner, 
						bool inEditMode) : base(owner)
		{
			this.action = action;
			owner.Tag = this.action;

            commandManager = SolutionManager.Instance.ActiveProject.CommandManager;

			// Fixed sizes; the activity and page drop-down widths are widened later to fit the
			// longest name once those lists are filled.
			jumpCombo.Size = new System.Drawing.Size(85, 15);
			jumpCombo.DropDownWidth = 100;

			activityCombo.Size = new System.Drawing.Size(85, 15);
			activityCombo.DropDownWidth = 125;

            pageCombo.Size = new System.Drawing.Size(85, 15);
            pageCombo.DropDownWidth = 125;

            jumpCombo.KeyDown += new KeyEventHandler(jumpCombo_KeyDown);
            activityCombo.KeyDown += new KeyEventHandler(jumpActivityCombo_KeyDown);
            pageCombo.KeyDown += new KeyEventHandler(jumpPageCombo_KeyDown);

            // Only the type and activity lists drive other lists; choosing a page has no side
            // effect until Save.
            jumpCombo.SelectedIndexChanged += new EventHandler(jumpCombo_SelectedIndexChanged);
			activityCombo.SelectedIndexChanged += new EventHandler(jumpActivityCombo_SelectedIndexChanged);

		    // DropDownList keeps the user to listed entries, so a selected index always names an
		    // item in the matching collection.
		    jumpCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			activityCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			pageCombo.DropDownStyle = ComboBoxStyle.DropDownList;

			// With no action the combos still exist, but no row text is built and no action events
			// are hooked.
			if (action == null)
			{
				return;
			}
			this.editingmode = inEditMode;
			this.InitializeDisplayString();
			// Icon of the item itself; the owner's ImageIndex is used separately for the invalid
			// marker.
			this.ImageIndex = 3;

			action.ElementStateChanged += new EventHandler<ElementEventArgs>(action_ElementStateChanged);
            action.JumpActionChanged += new EventHandler<JumpActionAttributeChangeEventArgs>(action_JumpActionChanged);
		}



		#region Properties

		public override Action Action
		{
			get { return action; }
		}

		#endregion Properties

		public override Control[] Edit()
		{
			// Only the type list is placed here; the activity and page lists are placed by
			// jumpCombo_SelectedIndexChanged, which fires when PopulateControls selects the
			// current type.
			jumpCombo.Location = new System.Drawing.Point(75, owner.Position.Y - 1);

			// Set before filling the lists so that a redraw during editing does not show the
			// invalid marker.
			this.editingmode = true;

			this.PopulateControls();

			Control[] ctl = { jumpCombo, activityCombo, pageCombo };
			return ctl;
		}

		public override void Save(bool issueCommand)
		{
			// Leaving edit mode first lets every exit path below redraw the row with the normal
			// validity marker.
			this.editingmode = false;

			if (action == null)
			{
				return;
			}

			// No jump type chosen: keep the action as it was.
			if (jumpCombo.SelectedIndex < 0)
			{
				this.Cancel();
				return;
			}

			JumpActionType newjt = JumpActionType.Home;
			Activity newactivity = null;
			Page newPage = null;
			
			// The combo index is read through JumpTypeOrder, whose values must match the order of
			// entries added in PopulateControls; every type except page and activity jumps leaves
			// the activity and page null.
			switch ((JumpTypeOrder)jumpCombo.SelectedIndex)
			{
				case JumpTypeOrder.HomeJump:
					newjt = JumpActionType.Home;
					break;
				case JumpTypeOrder.PageUpJump:
					newjt = JumpActionType.PageUp;
					break;
				case JumpTypeOrder.PageDownJump:
					newjt = JumpActionType.PageDown;
					break;
				case JumpTypeOrder.BrowseBackwardJump:
					newjt = JumpActionType.BrowseBackward;
					break;
				case JumpTypeOrder.BrowseForwardJump:
					newjt = JumpActionType.BrowseForward;
					break;
				case JumpTypeOrder.PageJump:
					newjt = JumpActionType.Page;
                    // Page jumps need both an activity and a page selected; without them (an
                    // activity with no pages) the edit is dropped, as with no jump type.
                    if (activityCombo.SelectedIndex < 0 || pageCombo.SelectedIndex < 0)
                    {
                        this.Cancel();
                        return;
                    }
                    newactivity = activities[activityCombo.SelectedIndex];
                    newPage = pages[pageCombo.SelectedIndex];
                    break;
				// newPage stays null here, so an activity jump never carries a page.
				case JumpTypeOrder.ActivityJump:
					newjt = JumpActionType.Activity;
					newactivity = activities[activityCombo.SelectedIndex];
					break;
			}
			// Compares by reference: for example, a Home jump saved again as Home, on an action
			// with no activity or page, changes nothing and is treated as a cancel.
			if ((newjt == action.JumpType) && 
				(newactivity == action.Activity) && 
				(newPage == action.Page))
			{
				this.Cancel();
				return;
			}

            // When the command manager refuses the command, the row is redrawn from the unchanged
            // action so the editing prompt does not stay.
            if (issueCommand)
            {
                JumpActionCommand cmd = new JumpActionCommand(action, newjt, newactivity, newPage);
                if (!commandManager.SubmitCommand(this, cmd))
                {
                    this.InitializeDisplayString();
                }
            }
            else
            {
                // Writes the new values directly, without a command, and redraws at once.
                action.JumpType = newjt;
                action.Activity = newactivity;
                action.Page = newPage;
                this.InitializeDisplayString();
            }
		}

		/// <summary>
		/// Restores the row text, marker and tooltip from the action's stored values.
		/// </summary>
		public override void Cancel()
		{
			this.editingmode = false;
			this.InitializeDisplayString();
		}

		/// <summary>
		/// Drops the cached lists and unhooks the action's events; with action set to null, later
		/// redraws return at once.
		/// </summary>
		public override void Clear()
		{
			activities.Clear();
			pages.Clear();

			action.ElementStateChanged -= new EventHandler<ElementEventArgs>(action_ElementStateChanged);
			action.JumpActionChanged -= new EventHandler<JumpActionAttributeChangeEventArgs>(action_JumpActionChanged);
			action = null;
			image = null;
			this.editingmode = false;
		}



		#region Private methods

		/// <summary>
		/// Builds the row text from the jump type, filling a missing activity or page with the
		/// NoneSelected text.
		/// </summary>
		private void InitializeDisplayString()
		{
			if (action == null)
			{
				return;
			}

            string activityString = Program.RM.GetString("NoneSelected");
            string pageString = Program.RM.GetString("NoneSelected");

			switch (action.JumpType)
			{
				case JumpActionType.Activity:
					
					if (action.Activity != null)
					{
                        activityString = action.Activity.Name;
					}
					this.Text = String.Format(Program.RM.GetString("JumpActivityFormat"), activityString);
					break;
                case JumpActionType.Page:
                    if (action.Activity != null)
                    {
                        activityString = action.Activity.Name;
                    }
                    if (action.Page != null)
                    {
                        pageString = action.Page.Name;
                    }
                    this.Text = String.Format(Program.RM.GetString("JumpPageFormat"), activityString, pageString);
                    break;
				case JumpActionType.Home:
					this.Text = Program.RM.GetString("JumpHomePageFormat");
					break;
				case JumpActionType.PageUp:
					this.Text = Program.RM.GetString("JumpPageUpFormat");
					break;
				case JumpActionType.PageDown:
					this.Text = Program.RM.GetString("JumpPageDownFormat");
					break;
				case JumpActionType.BrowseBackward:
					this.Text = Program.RM.GetString("JumpBrowseBackFormat");
					break;
				case JumpActionType.BrowseForward:
					this.Text = Program.RM.GetString("JumpBrowseForwardFormat");
					break;
			}
			// Owner icon 10 marks an invalid action, but never while editing; -1 removes the
			// marker.
			if (action.Valid || this.editingmode)
			{
				owner.ImageIndex = -1;
			}
			else
			{
				owner.ImageIndex = 10;
			}

			// Repaints only this row and puts the action's validity reason in the tooltip.
			owner.ListView.Invalidate(owner.Bounds);
			owner.ToolTipText = action.ValidityReason;
		}

		private void PopulateControls()
		{
			// Clears both the combo entries and the parallel collections so their indices stay in
			// step.
			this.jumpCombo.Items.Clear();
			this.activityCombo.Items.Clear();
            this.pageCombo.Items.Clear();

			this.jumps.Clear();
			this.activities.Clear();
            this.pages.Clear();

			// Entry order here, the jumps collection and JumpTypeOrder must all agree; Save relies
			// on index 5 meaning a page jump and 6 an activity jump.
			this.jumpCombo.Items.Add(Program.RM.GetString("JumpHomePageFormat"));
			this.jumpCombo.Items.Add(Program.RM.GetString("JumpPageUpFormat"));
			this.jumpCombo.Items.Add(Program.RM.GetString("JumpPageDownFormat"));
			this.jumpCombo.Items.Add(Program.RM.GetString("JumpBrowseBackFormat"));
			this.jumpCombo.Items.Add(Program.RM.GetString("JumpBrowseForwardFormat"));
            this.jumpCombo.Items.Add(Program.RM.GetString("JumpPageSelectFormat"));
            this.jumpCombo.Items.Add(Program.RM.GetString("JumpActivitySelectFormat"));


			// Filled before the selection below, because setting SelectedIndex fires
			// jumpCombo_SelectedIndexChanged, which reads this collection.
			this.jumps.Add(JumpActionType.Home);
			this.jumps.Add(JumpActionType.PageUp);
			this.jumps.Add(JumpActionType.PageDown);
			this.jumps.Add(JumpActionType.BrowseBackward);
			this.jumps.Add(JumpActionType.BrowseForward);
            this.jumps.Add(JumpActionType.Page);
            this.jumps.Add(JumpActionType.Activity);

            switch (action.JumpType)
            {
                case JumpActionType.Home:
                    this.jumpCombo.SelectedIndex = 0;
                    break;
                case JumpActionType.PageUp:
                    this.jumpCombo.SelectedIndex = 1;
                    break;
                case JumpActionType.PageDown:
                    this.jumpCombo.SelectedIndex = 2;
                    break;
                case JumpActionType.BrowseBackward:
                    this.jumpCombo.SelectedIndex = 3;
                    break;
                case JumpActionType.BrowseForward:
                    this.jumpCombo.SelectedIndex = 4;
                    break;
                case JumpActionType.Page:
                    this.jumpCombo.SelectedIndex = 5;
                    break;
                case JumpActionType.Activity:
                    this.jumpCombo.SelectedIndex = 6;
                    break;
            }

			// System and macro activities are skipped in both the combo and the activities
			// collection, so index i of one still matches the other.
			Collection<Activity> actColl = action.DataManager.GetActivities();
			// Stays 0 when the action's activity is not listed, so the first listed activity is
			// preselected.
			int index = 0;
			string longestString = null;
			for (int i = 0; i < actColl.Count; i++ )
			{
				Activity a = actColl[i];
				if (
					 (a.ElementType == ElementType.SystemActivity) ||
					 (a.ElementType == ElementType.MacroActivity)
				   ) 
				{
					continue;
				}
				int newIndex = this.activityCombo.Items.Add(a.Name); 

				// Picks the longest name by character count, which is then measured in pixels; for
				// names "TV" and "Lights", "Lights" is kept.
				if (longestString == null)
				{
					longestString = a.Name;
				}
				else if (longestString.Length < a.Name.Length)
				{
					longestString = a.Name;
				}

				this.activities.Add(a);
				if (a == action.Activity)
				{
					index = newIndex;
				}
			}

			if (longestString != null)
			{
				System.Drawing.Graphics g = this.activityCombo.CreateGraphics();

				System.Drawing.SizeF size = g.MeasureString(longestString, this.activityCombo.Font);

				// Widens the drop-down to the measured text plus room for a vertical scroll bar.
				activityCombo.DropDownWidth = 
					(int)size.Width + SystemInformation.VerticalScrollBarWidth;

				g.Dispose();
			}


			// Selecting an activity fires jumpActivityCombo_SelectedIndexChanged, which fills the
			// page list; with no activities the page list stays empty.
			if (activityCombo.Items.Count > 0)
			{
				this.activityCombo.SelectedIndex = index;
			}
		}

		/// <summary>
		/// Places and shows the target lists the chosen type needs and swaps the row text for an
		/// editing prompt.
		/// </summary>
		private void jumpCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			JumpActionType jumpType = this.jumps[this.jumpCombo.SelectedIndex];
			switch (jumpType)
			{
				case JumpActionType.Page :
                    // The page list sits to the right of the activity list, on the row's line.
                    this.activityCombo.Location = new System.Drawing.Point(165, owner.Position.Y - 1);
                    this.pageCombo.Location = new System.Drawing.Point(263, owner.Position.Y - 1);
                    this.activityCombo.Visible = true;
                    this.pageCombo.Visible = true;
                    this.Text = Program.RM.GetString("JumpPageEditingFormat");
					break;
				case JumpActionType.Activity :
					this.activityCombo.Visible = true;
                    this.pageCombo.Visible = false;
                    this.activityCombo.Location = new System.Drawing.Point(165, owner.Position.Y - 1);
					this.Text = Program.RM.GetString("JumpEditingFormat");
					break;
				default:
					this.activityCombo.Visible = false;
                    this.pageCombo.Visible = false;
                    this.Text = Program.RM.GetString("JumpEditingFormat");
					break;
			}
		}

		/// <summary>
		/// Rebuilds the page list for the chosen activity, skipping deleted pages, and preselects
		/// the action's page or else the first one; an activity with no pages leaves the page list
		/// without a selection, which Save treats as a cancel for page jumps.
		/// </summary>
		private void jumpActivityCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
            this.pageCombo.Items.Clear();
            this.pages.Clear();

			Activity activity = this.activities[this.activityCombo.SelectedIndex];
            Collection<Page> pColl = activity.GetPages();
			int index = 0;

			string longestString = null;
            for (int i = 0; i < pColl.Count; i++)
			{
                Page p = pColl[i];
				
                if (p.Deleted)
                {
                    continue;
                }
                int newIndex = this.pageCombo.Items.Add(p.Name);



				if (longestString == null)
				{
					longestString = p.Name;
				}
				else if (longestString.Length < p.Name.Length)
				{
					longestString = p.Name;
				}

				this.pages.Add(p);
				if (p == action.Page)
				{
					index = newIndex;
				}
			}

			if (longestString != null)
			{
				System.Drawing.Graphics g = this.pageCombo.CreateGraphics();

				System.Drawing.SizeF size = g.MeasureString(longestString, this.pageCombo.Font);

				pageCombo.DropDownWidth = 
					(int)size.Width + SystemInformation.VerticalScrollBarWidth;

				g.Dispose();
			}

			if (pageCombo.Items.Count > 0)
			{
				this.pageCombo.SelectedIndex = index;
			}
		}

        /// <summary>
        /// Each combo's handler re-raises the key press as this item's KeyDown.
        /// </summary>
        void jumpCombo_KeyDown(object sender, KeyEventArgs e)
        {
            if (KeyDown != null)
            {
                KeyDown(this, e);
            }
        }

        void jumpPageCombo_KeyDown(object sender, KeyEventArgs e)
        {
            if (KeyDown != null)
            {
                KeyDown(this, e);
            }
        }

        void jumpActivityCombo_KeyDown(object sender, KeyEventArgs e)
        {
            if (KeyDown != null)
            {
                KeyDown(this, e);
            }
        }

        #endregion Private methods

        #region Action callbacks
        /// <summary>
        /// Redraws only when the jump type or its target changes.
        /// </summary>
        void action_JumpActionChanged(object sender, JumpActionAttributeChangeEventArgs e)
        {
            if (e.JumpTypeChanged || e.TargetChanged)
            {
                this.InitializeDisplayString();
            }
        }

        /// <summary>
        /// Redraws when the action's parent, parent state or validity changes.
        /// </summary>
        void action_ElementStateChanged(object sender, ElementEventArgs e)
        {
            if (e.Parent || e.ParentState || e.Valid)
            {
                this.InitializeDisplayString();
            }
        }
        #endregion Action callbacks

        #region JumpTypeOrder enum
        /// <summary>
        /// Positions of the jump types in jumpCombo, used by Save to turn a selected index into a
        /// type.
        /// </summary>
        enum JumpTypeOrder
        {
            HomeJump = 0,
            PageUpJump = 1,
            PageDownJump = 2,
            BrowseBackwardJump = 3,
            BrowseForwardJump = 4,
            PageJump = 5,
            ActivityJump = 6
        };
        #endregion JumpTypeOrder enum
	}
}
