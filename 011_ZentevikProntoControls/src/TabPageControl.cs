/*
 * PageChangeEventArgs carries one page index. TabPageButton pairs a CustomTabPage with a
 * CustomTabButton, so that a single Index assignment writes the same number into the page's
 * PageIndex and the button's AssociatedTabPageIndex. Both halves reject null, and the constructor
 * sets both, so Index can always reach them.
 */
using System;
using System.Windows.Forms;


namespace Zentevik.Pronto.Controls
{
    public class PageChangeEventArgs : System.EventArgs
    {
        /// <summary>
        /// A public field, so handlers can read it and also change it.
        /// </summary>
        public int CurrentPageIndex = 0;

        public PageChangeEventArgs(int iIndex)
        {
            CurrentPageIndex = iIndex;
        }
    }

    //Wrapper to bind the TabPage with the TabButton and provide a synchronized index.
    internal class TabPageButton
    {
        private CustomTabButton tabButton;
        private CustomTabPage tabPage;
        /// <summary>
        /// Stays 0 after construction; page and button get no index until Index is assigned.
        /// </summary>
        private int index;

        public CustomTabPage TabPage
        {
            get { return tabPage; }
            set
            {
                if (value == null)
                {
                    throw new System.Exception("Cannot add null objects to TabPageButton");
                }

                tabPage = value;
            }
        }

        public CustomTabButton TabButton
        {
            get { return tabButton; }
            set
            {
                if (value == null)
                {
                    throw new System.Exception("Cannot add null objects to TabPageButton");
                }

                tabButton = value;
            }
        }

        public int Index
        {
            get { return index; }
            set
            {
                // The stored value is set first, then copied to both objects. For example, Index =
                // 2 gives PageIndex 2 and AssociatedTabPageIndex 2.
                this.index = value;
                this.TabPage.PageIndex = this.index;
                this.TabButton.AssociatedTabPageIndex = this.index;
            }
        }

        public TabPageButton(CustomTabPage page, CustomTabButton button)
        {
            // Both arguments are checked before either is stored, so a failed construction sets
            // neither half.
            if (page == null || button == null)
            {
                throw new System.Exception("Cannot add null objects to TabPageButton");
            }

            this.TabButton = button;
            this.TabPage = page;
        }
    }
}
