/*
 * Keeps a most-recent-first list of file paths, saves it to AppConfiguration under numbered keys,
 * and shows it as clickable menu items. The items appear either inside a submenu or inline between
 * two items of a parent menu. Both constructors build a pool of maxEntries reusable menu items and
 * null placeholders in recentFiles, then load the saved keys. AddToRecentFiles and
 * RemoveFromRecentFiles reorder that list, rewrite every key and rebuild the menu. Slot i of
 * recentFiles pairs with pooled item i, and a click hands that item's stored path to the caller's
 * ClickedHandler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.IO;
namespace Zentevik.Pronto.Common
{
    public class RecentFileListManager
    {
        /// <summary>
        /// Menu item that stores its full file path in Tag, so the shown text can be shortened
        /// while a click still reports the real path; the parameterless form starts with an empty
        /// path.
        /// </summary>
        public class RecentFileMenuItem : ToolStripMenuItem
        {
            public RecentFileMenuItem()
            {
                Tag = "";
            }

            public RecentFileMenuItem(string filePath, string displayName, EventHandler eventHandler)
            {
                Tag = filePath;
                Text = displayName;
                Click += eventHandler;
            }

            public string FilePath
            {
                // Tag is read back with as, so a non-string Tag yields null.
                get {return Tag as string;}
                set{Tag = value;}
            }
        }

        public delegate void ClickedHandler(string filePath);

        private ClickedHandler clickedHandler;

        /// <summary>
        /// In submenu mode its drop-down holds the entries; in inline mode it is a placeholder item
        /// inside parentMenu that marks where the entries start.
        /// </summary>
        protected ToolStripMenuItem recentFileMenuItem;
        /// <summary>
        /// Inline mode only: the entries occupy the parent menu positions just before this item.
        /// </summary>
        protected ToolStripItem recentFileEndMenuItem;
        protected ToolStripMenuItem parentMenu;

        /// <summary>
        /// Items created once by the constructor and reused on every rebuild, indexed like
        /// recentFiles.
        /// </summary>
        private Collection<RecentFileMenuItem> menuItemsList;


        /// <summary>
        /// Number of slots loaded, shown and saved; the constructor argument replaces this default.
        /// </summary>
        protected int maxEntries = 4;
        /// <summary>
        /// Character limit passed to ShortenPathname when short-path display is chosen.
        /// </summary>
        protected int maxShortenPathLength = 96;
        /// <summary>
        /// Shared click handler of every pooled item; it forwards the item's full path, not its
        /// display text.
        /// </summary>
        protected void OnClick(Object sender, EventArgs e)
        {
            RecentFileMenuItem fileItem = sender as RecentFileMenuItem;
            clickedHandler(fileItem.FilePath);
        }
        private bool inlineDisplay = false;
        private bool useShortPathForDisplay = false;
        /// <summary>
        /// Short paths and file names exclude each other; with both off the full path is shown.
        /// Nothing is redrawn until the next load, add or remove.
        /// </summary>
        public bool UseShortPathForDisplay
        {
            set { useShortPathForDisplay = value; if (useShortPathForDisplay) { useFileNameForDisplay = false; } }
        }
        private bool useFileNameForDisplay = true;
        public bool UseFileNameForDisplay
        {
            set { useFileNameForDisplay = value; if (useFileNameForDisplay) { useShortPathForDisplay = false; } }
        }
        /// <summary>
        /// Inline mode: index in parentMenu of the first entry, taken once in the constructor, so
        /// the items above the placeholder must keep their positions afterwards.
        /// </summary>
        private int inlineStartIndex = 0;
        private int inlineEndIndex = 0;

        /// <summary>
        /// Most-recent-first paths, with null marking an empty slot; the constructors fill it with
        /// maxEntries nulls so indexing up to maxEntries-1 stays in range.
        /// </summary>
        private Collection<string> recentFiles = new Collection<string>();

        /// <summary>
        /// Target collection for submenu-mode rebuilds; it is virtual so a subclass can send the
        /// entries elsewhere.
        /// </summary>
        protected virtual ToolStripItemCollection MenuItems
        {
            get
            {
                return recentFileMenuItem.DropDownItems;
            }
        }

        /// <summary>
        /// Submenu mode: the submenu starts disabled and is enabled by a rebuild that finds at
        /// least one path.
        /// </summary>
        public RecentFileListManager(ToolStripMenuItem recentFileMenuItem, ClickedHandler clickedHandler, int maxEntries)
        {
            if (recentFileMenuItem == null)
            {
                throw new ArgumentNullException("Recent menu item cannot be null");
            }
            this.recentFileMenuItem = recentFileMenuItem;
            this.recentFileMenuItem.Checked = false;
            this.recentFileMenuItem.Enabled = false;
            this.maxEntries = maxEntries;
            this.clickedHandler = clickedHandler;

            menuItemsList = new Collection<RecentFileMenuItem>();

            for (int i = 0; i < maxEntries; i++)
            {
                menuItemsList.Add(new RecentFileMenuItem(null, null, OnClick));
                recentFiles.Add(null);
            }

            LoadRecentFileList();
        }

        /// <summary>
        /// Inline mode: the entries replace everything in parentMenu from recentFileMenuItem up to,
        /// but not including, recentFileEndMenuItem.
        /// </summary>
        public RecentFileListManager(ToolStripMenuItem parentMenu, ToolStripMenuItem recentFileMenuItem, ToolStripItem recentFileEndMenuItem, ClickedHandler clickedHandler, int maxEntries)
        {
            if (recentFileMenuItem == null || recentFileMenuItem == null)
            {
                throw new ArgumentNullException("Recent menu item cannot be null");
            }
            // Set before loading so LoadRecentFileList picks the inline rebuild.
            inlineDisplay = true;
            // Read before any rebuild removes the placeholder, so this is the placeholder's own
            // position.
            inlineStartIndex = parentMenu.DropDownItems.IndexOf(recentFileMenuItem);
            this.parentMenu = parentMenu;
            this.recentFileMenuItem = recentFileMenuItem;
            this.recentFileEndMenuItem = recentFileEndMenuItem;
            this.recentFileMenuItem.Checked = false;
            this.recentFileMenuItem.Enabled = false;
            this.maxEntries = maxEntries;
            this.clickedHandler = clickedHandler;

            menuItemsList = new Collection<RecentFileMenuItem>();

            for (int i = 0; i < maxEntries; i++)
            {
                menuItemsList.Add(new RecentFileMenuItem(null, null, OnClick));
                recentFiles.Add(null);
            }
            
            LoadRecentFileList();
        }

        public void LoadRecentFileList()
        {
            string recentFileKey = null;
            string recentFilePath = null;


            for (int loop = 0; loop < maxEntries; loop++)
            {
                recentFileKey = String.Format("Recent File List {0}", (loop));
                AppConfiguration.GetValue(recentFileKey, out recentFilePath);
                if (!String.IsNullOrEmpty(recentFilePath))
                {
                        // Insert shifts the existing placeholders right instead of replacing them,
                        // so the list grows by one for each stored path. Example: with maxEntries
                        // 4 and keys 0 and 2 set, the list becomes [p0, null, p2, null, null,
                        // null], and only the first four slots are shown.
                        recentFiles.Insert(loop, recentFilePath);
                }
            }

            if (inlineDisplay)
            {
                UpdateInlineMenuItems();
            }
            else
            {
                UpdateMenuItems();
            }
        }

        /// <summary>
        /// Updates the file menu entries
        /// </summary>
        protected void UpdateMenuItems()
        {
            // The drop-down is emptied first and the pooled items are re-added below.
            MenuItems.Clear();
     
            for (int index = 0; index < maxEntries; index++)
            {
                if (!String.IsNullOrEmpty(recentFiles[index]))
                {
                    string str = null;
                    if(useFileNameForDisplay)
                    {
                        str = Path.GetFileName(recentFiles[index]);
                    }
                    else if(useShortPathForDisplay)
                    {
                        str = ShortenPathname(recentFiles[index], maxShortenPathLength);
                    }
                    else // Entire path
                    {
                        str = recentFiles[index];
                    }

                    // Path.GetFileName gives an empty string for a path that ends in a separator,
                    // and such a slot gets no menu item.
                    if (!String.IsNullOrEmpty(str))
                    {
                        // The path is appended to a format string, so braces are doubled to print
                        // literally: a{1}.txt becomes a{{1}}.txt and shows as a{1}.txt.
                        if (str.Contains("{"))
                        {
                            str = str.Replace("{", "{{");
                        }
                        if (str.Contains("}"))
                        {
                            str = str.Replace("}", "}}");
                        }

                        // The number comes from the items already added, so numbering stays 1, 2,
                        // 3 even when a slot in between is empty.
                        menuItemsList[index].Text = String.Format("{0} " + str, MenuItems.Count + 1);
                        menuItemsList[index].FilePath = recentFiles[index];
                        MenuItems.Add(menuItemsList[index]);
                    }
                }
            }

            // An empty list disables the submenu so it cannot be opened.
            if (MenuItems.Count == 0)
            {
                recentFileMenuItem.Enabled = false;
            }
            else
            {
                recentFileMenuItem.Enabled = true;
            }

        }

        /// <summary>
        /// Updates the file menu entries
        /// </summary>
        protected void UpdateInlineMenuItems()
        {
            // The end marker's index is read each time because the number of items between the
            // markers changes with every rebuild.
            inlineEndIndex = parentMenu.DropDownItems.IndexOf(recentFileEndMenuItem);

            // Removes backwards from just above the end marker down to the start index, so each
            // RemoveAt leaves the lower indexes unchanged; the first call also removes the
            // placeholder itself.
            for (int index = inlineEndIndex - 1; index >= inlineStartIndex; index--)
            {
                parentMenu.DropDownItems.RemoveAt(index);
            }
            int count = 0;
            for (int index = 0; index < maxEntries; index++)
            {
                if (!String.IsNullOrEmpty(recentFiles[index]))
                {
                    string str = null;
                    if (useFileNameForDisplay)
                    {
                        str = Path.GetFileName(recentFiles[index]);
                    }
                    else if (useShortPathForDisplay)
                    {
                        str = ShortenPathname(recentFiles[index], maxShortenPathLength);
                    }
                    else // Entire path
                    {
                        str = recentFiles[index];
                    }

                    if (!String.IsNullOrEmpty(str))
                    {

                        if (str.Contains("{"))
                        {
                            str = str.Replace("{", "{{");
                        }
                        if (str.Contains("}"))
                        {
                            str = str.Replace("}", "}}");
                        }

                        menuItemsList[index].Text = String.Format("{0} " + str, count + 1);
                        menuItemsList[index].FilePath = recentFiles[index];
                        // Consecutive inserts from the start index put the entries in list order
                        // just above the end marker.
                        parentMenu.DropDownItems.Insert(inlineStartIndex + count, menuItemsList[index]);
                        count++;
                    }
                }
            }
            if (count == 0)
            {
                // With no entries the disabled placeholder is put back, so the spot stays visible
                // and the next rebuild removes it again.
                parentMenu.DropDownItems.Insert(inlineStartIndex, recentFileMenuItem);
                recentFileMenuItem.Enabled = false;
            }
            else
            {
                recentFileMenuItem.Enabled = true;
            }

        }

        /// <summary>
        /// Moves a known path to the front, or pushes a new one in and drops slot maxEntries-1.
        /// Example with [a,b,c,d]: adding c gives [c,a,b,d], and adding e gives [e,a,b,c].
        /// </summary>
        public void AddToRecentFiles(string filePath)
        {
            if (String.IsNullOrEmpty(filePath))
            {
                return;
            }

            int fileIndex = recentFiles.IndexOf(filePath);

            if (fileIndex < 0)
            {
               
                recentFiles.RemoveAt(maxEntries - 1);
            }
            else
            {
                
                recentFiles.RemoveAt(fileIndex);
            }
         
            recentFiles.Insert(0, filePath);

            // Non-empty slots are written and the key for a slot that has become empty is removed
            // from the settings.
            for (int index = 0; index < recentFiles.Count; index++)
            {
                if (!String.IsNullOrEmpty(recentFiles[index]))
                {
                    AppConfiguration.SetValue(String.Format("Recent File List {0}", index), recentFiles[index]);
                }
                else
                {
                    AppConfiguration.RemoveKey(String.Format("Recent File List {0}", index));
                }
            }
            if (inlineDisplay)
            {
                UpdateInlineMenuItems();
            }
            else
            {
                UpdateMenuItems();
            }
        }

        /// <summary>
        /// An unknown path changes nothing; otherwise the later slots shift up.
        /// </summary>
        public void RemoveFromRecentFiles(string filePath)
        {
            if (String.IsNullOrEmpty(filePath))
            {
                return;
            }

            int fileIndex = recentFiles.IndexOf(filePath);

            if (fileIndex < 0)
            {
                return;
            }

            // The keys are rewritten below to match the shifted list.
            recentFiles.RemoveAt(fileIndex);
            // A null is added back at the last slot so the list keeps its length and the rebuild
            // below still indexes maxEntries slots.
            recentFiles.Insert(maxEntries - 1, null);

            for (int index = 0; index < maxEntries; index++)
            {
                if (!String.IsNullOrEmpty(recentFiles[index]))
                {
                    AppConfiguration.SetValue(String.Format("Recent File List {0}", index), recentFiles[index]);
                }
                else
                {
                    AppConfiguration.RemoveKey(String.Format("Recent File List {0}", index));
                }
            }


            if (inlineDisplay)
            {
                UpdateInlineMenuItems();
            }
            else
            {
                UpdateMenuItems();
            }
        }
        
        /// <summary>
        /// Shortens a path by putting ... in place of part of it. It keeps the root and, where it
        /// can, the file name, and the longest directory segment is the first one taken out.
        /// </summary>
        public string ShortenPathname(string pathname, int maxLength)
        {
            if (pathname.Length <= maxLength)
                return pathname;

            // A root such as C:\ (3 characters) is kept whole; a longer root without a trailing
            // separator, such as a UNC share, gets one so that the rest starts at a segment.
            string pathPrefix = Path.GetPathRoot(pathname);
            if (pathPrefix.Length > 3)
                pathPrefix += Path.DirectorySeparatorChar;


            string newPathName = pathname.Substring(pathPrefix.Length);


            string[] pathNameList = newPathName.Split(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
            // Index of the last segment, the file name.
            int pathNameLength = pathNameList.Length - 1;	
            int fileNameLength;	
            // A single segment longer than 5 characters is cut. When the limit leaves no room it
            // keeps only 3 characters; otherwise it keeps the first maxLength-3 characters of the
            // whole path plus ..., exactly maxLength long.
            if (pathNameList.Length == 1)
            {
                if (pathNameList[0].Length > 5)
                {
                    if ((pathPrefix.Length + 6) >= maxLength)
                        return pathPrefix + pathNameList[0].Substring(0, 3) + "...";
                    else
                        return pathname.Substring(0, maxLength - 3) + "...";
                }
                else
                    return pathname;

            }
            else if (pathPrefix.Length + 4 + pathNameList[pathNameLength].Length > maxLength)
            {


                // The file name alone overflows, so every directory is replaced by ...\ and the
                // name itself is cut. Example: with maxLength 20 and root C:\ the prefix is
                // C:\...\ (7 characters); a 30-character name keeps 20-7-3=10 characters plus ...,
                // 20 in total.
                pathPrefix += "...\\";

                fileNameLength = pathNameList[pathNameLength].Length;

                if (fileNameLength < 6)
                    return pathPrefix + pathNameList[pathNameLength]; // Unable to reduce path string length


                if ((pathPrefix.Length + 6) >= maxLength)
                    fileNameLength = 3;
                else
                    fileNameLength = maxLength - pathPrefix.Length - 3;

                return pathPrefix + pathNameList[pathNameLength].Substring(0, fileNameLength) + "...";

            }
            else if (pathNameList.GetLength(0) == 2)
            {
                // With exactly one directory and the file name, the directory becomes ....
                return pathPrefix + "..." + Path.DirectorySeparatorChar + pathNameList[1];

            }

            // General case example: maxLength 30 and C:\alpha\verylongfoldername\beta\file.txt (41
            // characters). The longest directory is segment 1 (18 characters), the estimate
            // 41-18+3=26 fits, and the output is C:\alpha\...\beta\file.txt.
            int maxCharactersInSingleSegment = 0;
            int pathNamePos = 0;

            //Finds the longest full path name section in the path
            for (int i = 0; i < pathNameLength; i++)
            {
                if (pathNameList[i].Length > maxCharactersInSingleSegment)
                {
                    pathNamePos = i;
                    maxCharactersInSingleSegment = pathNameList[i].Length;
                }
            }

            // Estimate after the longest directory is replaced by the three characters of ....
            int tempLength = pathname.Length - maxCharactersInSingleSegment + 3;
            int secondPathPos = pathNamePos + 1;

            // While still too long, the cut widens by one segment to the left, then one to the
            // right, until the estimate fits or the cut spans from the first directory to the file
            // name.
            while (tempLength > maxLength)
            {

                if (pathNamePos > 0)
                    tempLength -= pathNameList[--pathNamePos].Length - 1;

                if (tempLength <= maxLength)
                    break;
                if (secondPathPos < pathNameLength)
                    tempLength -= pathNameList[++secondPathPos].Length - 1;
                if (pathNamePos == 0 && secondPathPos == pathNameLength)
                    break;
            }

            // Rebuild: the directories before the cut, then ..., then the directories from
            // secondPathPos on, then the file name, joined with backslashes.
            for (int i = 0; i < pathNamePos; i++)
            {
                pathPrefix += pathNameList[i] + '\\';
            }

            pathPrefix += "...\\";

            for (int i = secondPathPos; i < pathNameLength; i++)
                pathPrefix += pathNameList[i] + '\\';

            pathPrefix += pathNameList[pathNameLength];
            return pathPrefix;
        }
    }
}
