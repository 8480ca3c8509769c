using System;
using System.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Deletes an activity's home page and makes newHomePage the home page, moving links that
    /// pointed to the old page onto the new one.
    /// </summary>
    public class HomePageDeleteCommand : Command
    {
        private Page oldHomePage = null; // Old home page
        private Page newHomePage = null; // New home page
        private Activity activity = null; // activity to which the page belongs
        private List<ILink<Page, PageAttributeChangeEventArgs>> movedLinks =
            new List<ILink<Page, PageAttributeChangeEventArgs>>(); // links moved to the new home page

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="oldHomePage"></param>
        /// <param name="newHomePage"></param>
        /// <param name="activity"></param>
        public HomePageDeleteCommand(Page oldHomePage,
            Page newHomePage, Activity activity)
        {
            this.oldHomePage = oldHomePage;
            this.newHomePage = newHomePage;
            this.activity = activity;

            // Set description value from internationalized resources.
            this.description = Program.RM.GetString("CommandPageDeleteCommandDescription");
        }

        /// <summary>
        /// Type: Destructor
        /// Name: ~HomePageDeleteCommand
        /// Purpose: All resources used are freed here before destroying the object.
        /// </summary>

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                oldHomePage = null;
                newHomePage = null;
                activity = null;

                //Let the base class explicitly free up it's resources.
                base.Dispose(disposing);

                //Set Disposed flag to true indicating that object has been
                //disposed out of memory.
                disposed = true;
            }
        }

        // Inherit the documentation from the parent.
        #region Command Members

        /// <summary>
        /// Execute the command. (Note that the command ought to be created
        /// before passing the parameters in.)
        /// </summary>
        /// <returns></returns>
        public override bool Execute(object initiator)
        {
            int oldIndex = -1;

            if (activity.GetPages().IndexOf(newHomePage) == -1)
            {
                return false;
            }

            // Remove the old home page from the activity.
            activity.SuppressNotifications = true;
            // DeletePage returns the page's former position, or -1 if the page could not be
            // deleted, in which case nothing else is changed.
            oldIndex = activity.DeletePage(oldHomePage);
            activity.SuppressNotifications = false;

            if (oldIndex == -1)
            {
                // delete failed. Cannot proceed.
                return false;
            }

            // Send a notification indicating page deletion
            if (Notify)
            {
                PageListChangeEventArgs eventArgs = new PageListChangeEventArgs(
                    PageListChangeEventArgs.ChangeFlags.Deleted);

                eventArgs.Count = 1;
                eventArgs.Index = new int[eventArgs.Count];
                eventArgs.Item = new Page[eventArgs.Count];

                eventArgs.Index[0] = oldIndex;
                eventArgs.Item[0] = oldHomePage;

                eventArgs.Initiator = initiator;

                activity.Notify(eventArgs);
            }

            // In this command's context, because the old page was removed, we
            // will have atleast one page (the new home page) remaining. So, 
            // we don't check for zero pages in activity.
            Collection<Page> pages = activity.GetPages();

            // Get the new home page's position
            int newIndex = pages.IndexOf(newHomePage);
            // If the new page is missing, the old page is already deleted and no home page is set
            // on this path.
            if (newIndex == -1)
            {
                // Cannot proceed, since the alleged new home page is no where
                // in the activity.
                return false;
            }

            // Set the new home page type to - Home
            newHomePage.Type = PageType.Home;

            // Set all the links that point to oldHomePage now to point to
            // the new home page.
            Collection<ILink<Page, PageAttributeChangeEventArgs>> links = oldHomePage.GetLinks();
            foreach (ILink<Page, PageAttributeChangeEventArgs> link in links)
            {
                // The links handle relinking because the source already knows
                // what it needs to update the target.
                link.ReplaceTarget(oldHomePage, newHomePage);
            }

            // At points that have a link to a page (oldHomePage) that has been deleted, the
            // link is useless. Clear the link list.
            if (links != null)
            {
                movedLinks = new List<ILink<Page, PageAttributeChangeEventArgs>>(links);
                links.Clear();
            }

            // Send a notification indicating page replacement
            if (Notify)
            {
                PageListChangeEventArgs eventArgs = new PageListChangeEventArgs(
                    PageListChangeEventArgs.ChangeFlags.Replaced);

                eventArgs.Count = 1;
                eventArgs.Index = new int[eventArgs.Count];
                eventArgs.Item = new Page[eventArgs.Count];
                // No need to worry about notification order in this case.
                eventArgs.Index[0] = newIndex;
                eventArgs.Item[0] = newHomePage;

                eventArgs.Initiator = initiator;
                activity.Notify(eventArgs);
            }

            return true;
        }

        /// <summary>
        /// Reverse the execute
        /// </summary>
        /// <returns></returns>
        public override bool Undo()
        {
            int newIndex = -1;

            // Restore the old home page into the activity
            activity.SuppressNotifications = true;
            // RestorePage's return value is not checked, so a failed restore still goes on with
            // the later steps.
            int oldIndex = activity.RestorePage(oldHomePage);
            activity.SuppressNotifications = false;

            // Send notification indicating restore
            if (Notify)
            {
                PageListChangeEventArgs eventArgs = new PageListChangeEventArgs(
                    PageListChangeEventArgs.ChangeFlags.Restored);

                eventArgs.Count = 1;
                eventArgs.Index = new int[eventArgs.Count];
                eventArgs.Item = new Page[eventArgs.Count];

                eventArgs.Index[0] = oldIndex;
                eventArgs.Item[0] = oldHomePage;

                eventArgs.Initiator = this;

                activity.Notify(eventArgs);
            }

            // Get the new home page's position
            Collection<Page> pages = activity.GetPages();
            newIndex = pages.IndexOf(newHomePage);
            if (newIndex == -1)
            {
                // Cannot proceed, since the alleged new home page is no where
                // in the activity.
                return false;
            }

            // Set the new home page type back to - Normal
            newHomePage.Type = PageType.Normal;

            // Set the links that were moved to the new HP to point to
            // the old HP.
            Collection<ILink<Page, PageAttributeChangeEventArgs>> links = newHomePage.GetLinks();
            foreach (ILink<Page, PageAttributeChangeEventArgs> link in movedLinks)
            {
                // The links handle relinking because the source already knows
                // what it needs to update the target.
                link.ReplaceTarget(newHomePage, oldHomePage);
            }

            // The moved links now point to the old home page. Remove them from the link list.
            if (links != null)
            {
                foreach (ILink<Page, PageAttributeChangeEventArgs> link in movedLinks)
                {
                    links.Remove(link);
                }
            }

            // Send a notification indicating page replacement
            if (Notify)
            {
                PageListChangeEventArgs eventArgs = new PageListChangeEventArgs(
                    PageListChangeEventArgs.ChangeFlags.Replaced);

                eventArgs.Count = 1;
                eventArgs.Index = new int[eventArgs.Count];
                eventArgs.Item = new Page[eventArgs.Count];
                // No need to worry about notification order in this case.
                eventArgs.Index[0] = newIndex;
                eventArgs.Item[0] = newHomePage;

                eventArgs.Initiator = this;
                activity.Notify(eventArgs);
            }

            return true;
        }

        /// <summary>
        /// Redo
        /// </summary>
        /// <returns></returns>
        public override bool Redo()
        {
            return Execute(this);
        }

        #endregion
    }
}
