using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Zentevik.Pronto.Controls
{
    /// <summary>
    /// Holds CustomTabPages, each paired with a CustomTabButton that the control creates when the
    /// page is added. Selection runs from 1 to TabPageCount; only the selected page is visible.
    /// </summary>
    public class CustomTabControl : UserControl
    {
        private List<TabPageButton> tabPageButtons = new List<TabPageButton>();
        private CustomTabButton selectedTabButton;
        private int selection;

        public CustomTabControl()
        {
            this.ControlAdded += new ControlEventHandler(this.CustomTabControl_ControlAdded);
            this.ControlRemoved += new ControlEventHandler(this.CustomTabControl_ControlRemoved);
            this.MouseClick += new MouseEventHandler(this.CustomTabControl_MouseClick);
        }

        public int TabPageCount
        {
            get { return tabPageButtons.Count; }
        }

        public CustomTabButton SelectedTabButton
        {
            get { return selectedTabButton; }
        }

        /// <summary>
        /// The 1-based index of the selected page. A value outside 1..TabPageCount is ignored.
        /// </summary>
        public int Selection
        {
            get { return selection; }
            set
            {
                if (value < 1 || value > tabPageButtons.Count)
                {
                    return;
                }
                selection = value;
                foreach (TabPageButton pair in tabPageButtons)
                {
                    bool selected = (pair.Index == value);
                    pair.TabButton.Selected = selected;
                    pair.TabPage.Visible = selected;
                    pair.TabButton.Invalidate();
                    if (selected)
                    {
                        selectedTabButton = pair.TabButton;
                        // Showing a page may raise it; pages stay behind the buttons.
                        pair.TabPage.SendToBack();
                    }
                }
            }
        }

        /// <summary>Returns the button's 1-based index, or 0 when it belongs to no page.</summary>
        public int GetTabButtonIndex(CustomTabButton tabButton)
        {
            foreach (TabPageButton pair in tabPageButtons)
            {
                if (pair.TabButton == tabButton)
                {
                    return pair.Index;
                }
            }
            return 0;
        }

        public CustomTabButton GetTabButton(CustomTabPage tabPage)
        {
            foreach (TabPageButton pair in tabPageButtons)
            {
                if (pair.TabPage == tabPage)
                {
                    return pair.TabButton;
                }
            }
            return null;
        }

        protected virtual void CustomTabControl_MouseClick(Object sender, MouseEventArgs e)
        {
        }

        private void CustomTabControl_ControlAdded(object sender, ControlEventArgs e)
        {
            CustomTabPage page = e.Control as CustomTabPage;
            if (page == null || GetTabButton(page) != null)
            {
                return;
            }
            CustomTabButton button = new CustomTabButton();
            button.TabButtonTitle = page.Text;
            button.Click += new EventHandler(this.TabButton_Click);
            button.CustomTabButtonClicked += new EventHandler<ClickEventArgs>(this.TabButton_CustomTabButtonClicked);
            TabPageButton pair = new TabPageButton(page, button);
            tabPageButtons.Add(pair);
            pair.Index = tabPageButtons.Count;
            this.Controls.Add(button);
            // The first page is selected; later pages stay hidden until they are selected.
            if (selection == 0)
            {
                this.Selection = 1;
            }
            else if (selection != pair.Index)
            {
                page.Visible = false;
            }
        }

        private void CustomTabControl_ControlRemoved(object sender, ControlEventArgs e)
        {
            CustomTabPage page = e.Control as CustomTabPage;
            if (page == null)
            {
                return;
            }
            TabPageButton removed = null;
            foreach (TabPageButton pair in tabPageButtons)
            {
                if (pair.TabPage == page)
                {
                    removed = pair;
                }
            }
            if (removed == null)
            {
                return;
            }
            CustomTabButton kept = (selectedTabButton == removed.TabButton) ? null : selectedTabButton;
            tabPageButtons.Remove(removed);
            for (int i = 0; i < tabPageButtons.Count; i++)
            {
                tabPageButtons[i].Index = i + 1;
            }
            this.Controls.Remove(removed.TabButton);
            removed.TabButton.Dispose();
            selectedTabButton = null;
            selection = 0;
            this.Selection = (kept == null) ? 1 : GetTabButtonIndex(kept);
        }

        private void TabButton_Click(object sender, EventArgs e)
        {
            (sender as CustomTabButton).Clicked = true;
        }

        private void TabButton_CustomTabButtonClicked(object sender, ClickEventArgs e)
        {
            this.Selection = e.SelectedPageIndex;
        }
    }
}
