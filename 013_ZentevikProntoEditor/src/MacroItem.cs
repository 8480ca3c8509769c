/*
 * Presents a macro action as one row of an action list and edits it in place with two drop-down
 * lists, a macro category and a macro within it. Edit fills the category list from the data
 * manager, and selecting a category refills the macro list and preselects the action's macro. Save
 * checks both selections and either submits them as a command or writes them to the action, then
 * subscribes to rename events of the action's macro and category so the row text follows them.
 * Clear unhooks those handlers together with the action's own events.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Text;
using static Zentevik.Pronto.Controls.MultiImageListView;


namespace Zentevik.Pronto.Editor
{
	class MacroItem : ActionListControl.ActionListItem
	{
        /// <summary>
        /// Raised for key presses in either combo box, with this item as sender.
        /// </summary>
        public override event EventHandler<System.Windows.Forms.KeyEventArgs> KeyDown;
        MacroAction action;
		
		/// <summary>
		/// Categories in the same order as categoryCombo entries; replaced by the data manager's
		/// collection in PopulateControls.
		/// </summary>
		Collection<MacroCategory> categories = new Collection<MacroCategory>();
		/// <summary>
		/// Macros of the selected category, index for index with macroCombo.
		/// </summary>
		Collection<Macro> macros = new Collection<Macro>();

		public ComboBox categoryCombo = new ComboBox();
		public ComboBox macroCombo = new ComboBox();

        CommandManager commandManager;

		public MacroItem(MacroAction action, 
							Zentevik.Pronto.Controls.MultiImageListView.MultiImageListViewItem owner, 
							bool inEditMode) : base(owner)
		{
			this.action = action;
			owner.Tag = this.action;

            commandManager = SolutionManager.Instance.ActiveProject.CommandManager;

			// Fixed sizes; drop-down widths are set later from the longest listed name.
			this.categoryCombo.Size = new System.Drawing.Size(85, 15);
			this.macroCombo.Size = new System.Drawing.Size(150, 15);

            this.categoryCombo.KeyDown += new KeyEventHandler(categoryCombo_KeyDown);
			// Only a category choice refills another list; choosing a macro has no side effect
			// until Save.
			this.categoryCombo.SelectedIndexChanged += new EventHandler(categoryCombo_SelectedIndexChanged);

            this.macroCombo.KeyDown += new KeyEventHandler(macroCombo_KeyDown);
            
            this.categoryCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.macroCombo.DropDownStyle = ComboBoxStyle.DropDownList;

			// With no action, no text is built and no action events are hooked.
			if (action == null)
			{
				return;
			}
			this.editingmode = inEditMode;
			this.InitializeDisplayString();

			action.ElementStateChanged += new EventHandler<ElementEventArgs>(ActionElementStateChanged);
			action.MacroActionChanged += new EventHandler<MacroActionAttributeChangeEventArgs>(MacroActionChanged);
		}


        /// <summary>
        /// Ignores renames started by this item and redraws the row text when another source
        /// renames the category.
        /// </summary>
        private void MacroCategoryAttributeChanged(object sender, MacroCategoryAttributeChangeEventArgs e)
        {
            if (e.Initiator == this)
            {
                return;
            }
            if (e.NameChanged)
            {
                this.InitializeDisplayString();
            }
        }

        /// <summary>
        /// Ignores renames started by this item and redraws when the macro is renamed elsewhere.
        /// </summary>
        private void MacroAttributeChanged(object sender, MacroAttributeChangeEventArgs e)
        {
            if (e.Initiator == this)
            {
                return;
            }
            if (e.NameChanged)
            {
                this.InitializeDisplayString();
            }
        }

		void categoryCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.macroCombo.Items.Clear();
			this.macros.Clear();

			MacroCategory category = this.categories[this.categoryCombo.SelectedIndex];
			// macros now refers to the category's own collection, unfiltered, so macroCombo index
			// i matches macros[i].
			this.macros = category.GetMacros();

			int selectedIndex = -1;

			string longestString = null;
			for (int i = 0; i < macros.Count; i++)			
			{
				Macro m = macros[i];
				this.macroCombo.Items.Add(m.Name);

				if ((longestString == null) || (longestString.Length < m.Name.Length))
				{
					longestString = m.Name;
				}

				if (m == action.Macro)
				{
					selectedIndex = i;
				}
			}


			if (longestString != null)
			{
				System.Drawing.Graphics g = this.macroCombo.CreateGraphics();

				System.Drawing.SizeF size = g.MeasureString(longestString, this.macroCombo.Font);

				macroCombo.DropDownWidth = 
					(int)size.Width + SystemInformation.VerticalScrollBarWidth;

				macroCombo.DropDownHeight = 250;

				g.Dispose();
			}


			// Prefers the same macro object; otherwise falls back to a case-insensitive name
			// match, then to the first macro. For example, an action holding "Power" selects a
			// listed "POWER".
			if (macroCombo.Items.Count > 0)
			{
				if (selectedIndex >= 0)
				{
					this.macroCombo.SelectedIndex = selectedIndex;
				}
				else
				{
					selectedIndex = 0;
					if (action.Macro != null)
					{
						for (int i = 0; i < macros.Count; i++)			
						{
							if (String.Compare(macros[i].Name, action.Macro.Name, true) == 0)
							{
								selectedIndex = i;
								break;
							}
						}
					}

					this.macroCombo.SelectedIndex = selectedIndex;
				}
			}
		}

		#region Properties

		public override Action Action
		{
			get { return action; }
		}

		#endregion Properties


        void macroCombo_KeyDown(object sender, KeyEventArgs e)
        {
            if (KeyDown != null)
            {
                KeyDown(this, e);
            }
        }

        void categoryCombo_KeyDown(object sender, KeyEventArgs e)
        {
            if (KeyDown != null)
            {
                KeyDown(this, e);
            }
        }


		public override Control[] Edit()
		{
			// Both lists sit on the row's line, the category left of the macro.
			this.categoryCombo.Location = new System.Drawing.Point(93, owner.Position.Y - 1);
			this.macroCombo.Location = new System.Drawing.Point(197, owner.Position.Y - 1);

			this.editingmode = true;

			this.PopulateControls();

			// Set after PopulateControls, so this prompt is what the row shows while editing.
			this.Text = "Macro ";

			Control[] ctl = { macroCombo, categoryCombo };
			return ctl;
		}

		public override void Save(bool issueCommand)
		{
			this.editingmode = false;

			if (action == null)
			{
				return;
			}

			// Both a category and a macro are required; otherwise the edit is dropped.
			if ((categoryCombo.SelectedIndex < 0) || (macroCombo.SelectedIndex < 0))
			{
				this.Cancel();
				return;
			}

			MacroCategory newcat = categories[this.categoryCombo.SelectedIndex];
			Macro newmacro = macros[this.macroCombo.SelectedIndex];
			// Compares by reference; an unchanged selection counts as a cancel.
			if ((newcat == action.MacroCategory) && (newmacro == action.Macro))
			{
				this.Cancel();
				return;
			}

            if (issueCommand)
            {
                MacroActionCommand cmd = new MacroActionCommand(action, newcat, newmacro);
                // A refused command leaves the action unchanged, so the row is redrawn from it.
                if (!commandManager.SubmitCommand(this, cmd))
                {
                    this.InitializeDisplayString();
                }
            }
            else
            {
                action.MacroCategory = newcat;
                action.Macro = newmacro;

                this.InitializeDisplayString();

            }

            // Hooks the rename events of whichever macro and category the action now holds, so
            // renames made elsewhere update the row.
            if (action.Macro != null)
            {
                action.Macro.MacroAttributeChanged += new EventHandler<MacroAttributeChangeEventArgs>(this.MacroAttributeChanged);
            }
            if (action.MacroCategory != null)
            {
                action.MacroCategory.MacroCategoryAttributeChanged += new EventHandler<MacroCategoryAttributeChangeEventArgs>(this.MacroCategoryAttributeChanged);
            }
		}

		public override void Cancel()
		{
			this.editingmode = false;
			this.InitializeDisplayString();
		}

		/// <summary>
		/// Unhooks from the action and from its current macro and category; with action null, later
		/// redraws return at once.
		/// </summary>
		public override void Clear()
		{

			this.categories.Clear();
			this.macros.Clear();

			action.ElementStateChanged -= new EventHandler<ElementEventArgs>(ActionElementStateChanged);
			action.MacroActionChanged -= new EventHandler<MacroActionAttributeChangeEventArgs>(MacroActionChanged);

            if (action.Macro != null) 
            {
                action.Macro.MacroAttributeChanged -= new EventHandler<MacroAttributeChangeEventArgs>(MacroAttributeChanged); 
            }
            if (action.MacroCategory != null)
            {
                action.MacroCategory.MacroCategoryAttributeChanged -= new EventHandler<MacroCategoryAttributeChangeEventArgs>(MacroCategoryAttributeChanged); 
            }
			
			action = null;
			image = null;
			this.editingmode = false;
		}



		#region Private methods

		/// <summary>
		/// Formats the category and macro names, using the NoneSelected text for a missing one.
		/// </summary>
		private void InitializeDisplayString()
		{
			if (action == null)
			{
				return;
			}

			string category = Program.RM.GetString("NoneSelected");
			string macroName = Program.RM.GetString("NoneSelected");

			if (action.MacroCategory != null)
			{
				category = action.MacroCategory.Name;
			}

			if (action.Macro != null)
			{
				macroName = action.Macro.Name;
			}

			this.Text = String.Format(Program.RM.GetString("MacroFormat"), category, macroName);
			this.ImageIndex = 8;

			// Owner icon 10 marks an invalid action, except while editing.
			if (action.Valid || this.editingmode)
			{
				owner.ImageIndex = -1;
			}
			else
			{
				owner.ImageIndex = 10;
			}

			owner.ListView.Invalidate(owner.Bounds);
			owner.ToolTipText = action.ValidityReason; 
		}

		private void PopulateControls()
		{
			this.categoryCombo.Items.Clear();
			this.macroCombo.Items.Clear();

			this.categories.Clear();
			this.macros.Clear();

			this.categories = action.DataManager.GetMacroCategories();


			// Stays 0 when the action's category is not listed, so the first category is
			// preselected.
			int selectedIndex = 0;
			string longestString = null;
			for (int i = 0; i < this.categories.Count; i++)			
			{
				MacroCategory c = this.categories[i];
				string category = c.Name;
				this.categoryCombo.Items.Add(category);

				if (longestString == null)
				{
					longestString = category;
				}
				else if (longestString.Length < category.Length)
				{
					longestString = category;
				}


				if (c == action.MacroCategory)
				{
					selectedIndex = i;
				}
			}

			if (longestString != null)
			{
				System.Drawing.Graphics g = this.categoryCombo.CreateGraphics();

				System.Drawing.SizeF size = g.MeasureString(longestString, this.categoryCombo.Font);

				// Width is the measured text alone, without the scroll bar allowance used for the
				// macro list.
				categoryCombo.DropDownWidth = (int)size.Width;

				g.Dispose();
			}

			
			// Selecting a category fires categoryCombo_SelectedIndexChanged, which fills the macro
			// list.
			if (categoryCombo.Items.Count > 0)
			{
				this.categoryCombo.SelectedIndex = selectedIndex;
			}
			this.ImageIndex = 8;
		}

		/// <summary>
		/// Redraws only when the macro target changes.
		/// </summary>
		void MacroActionChanged(object sender, MacroActionAttributeChangeEventArgs e)
		{	
			if (e.TargetChanged)
			{
				this.InitializeDisplayString();
			}
		}


		/// <summary>
		/// Redraws when the action's parent, parent state or validity changes.
		/// </summary>
		void ActionElementStateChanged(object sender, ElementEventArgs e)
		{
			if (e.Parent || e.ParentState || e.Valid)
			{
				this.InitializeDisplayString();
			}
		}

		#endregion Private methods
	}
}
