/*
 * Loads script modules from a folder tree into an in-memory gallery model, keeps selection and
 * sort state for it, and imports or exports the whole folder as a zipped .gef archive.
 * PopulateScriptFiles, usually called through Refresh, looks for the Categories folder.
 * ConstructActivityObjects then makes one ScriptCategory per subfolder plus one for loose files,
 * and ConstructActivityCategory opens each .xgf zip and keeps those that hold preview.png. The
 * scriptitems and selectedcategories lists run in parallel, and CurrentScriptModuleItemIndex picks
 * the pair that the current-category properties read. Sorting permutes only a category's
 * SortedList of indices. Import and export run on a BackgroundWorker behind a modal
 * ProgressDialog.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using ICSharpCode.SharpZipLib.Zip;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;
using Zentevik.Pronto.Editor.Dialogs;


using System.Collections.Generic;
using System.Text;

namespace Zentevik.Pronto.Editor
{
    public class ProntoScriptManager
    {
        /// <summary>
        /// Groups every category found under one top-level type folder, together with that type's
        /// sort settings. The ToString of ItemType is also the folder name PopulateScriptFiles
        /// looks for, so ItemName returns that same folder name.
        /// </summary>
        protected class ScriptItem
        {
            /// <summary>
            /// Sort string for the whole item; Sort stores the requested sort text here, and
            /// Partition reads it from here, not from the category, to choose which key to compare.
            /// </summary>
            string sorttype = "";
            string sortorder = "Ascending";
            private ScriptItemType scriptItemType;
            private Collection<ScriptCategory> scriptCategories;
            /// <summary>
            /// Both default indices start at -1, meaning no default has been chosen.
            /// </summary>
            int defaultsortedindex = -1;
            int defaultcategoryindex = -1;

            public string ItemName
            {
                get { return scriptItemType.ToString(); }
            }
            public ScriptItemType ItemType
            {
                get { return scriptItemType; }
                set { scriptItemType = value; }
            }
            public string SortType
            {
                get { return sorttype; }
                set { sorttype = value; }
            }
            public string SortOrder
            {
                get { return sortorder; }
                set { sortorder = value; }
            }
            public Collection<ScriptCategory> ScriptCategories
            {
                get { return scriptCategories; }
                set { scriptCategories = value; }
            }
            public int DefaultCategoryIndex
            {
                get { return defaultcategoryindex; }
                set { defaultcategoryindex = value; }
            }
            public int DefaultSortedIndex
            {
                get { return defaultsortedindex; }
                set { defaultsortedindex = value; }
            }
        }
        /// <summary>
        /// Holds the gallery objects built from one folder's .xgf files, plus a permutation of
        /// their indices that gives the display order. GalleryObjects keeps file-enumeration order;
        /// sorting reorders only SortedList.
        /// </summary>
        protected class ScriptCategory
        {
            private string categoryname;
            /// <summary>
            /// Records which sort string SortedList currently follows; it starts empty, so the
            /// first Sort call with any non-empty string reorders the list.
            /// </summary>
            public string sorttype = "";
            private Collection<IGalleryObject> galleryobjects;
            /// <summary>
            /// Sort sets this and StartIndex to the same position within SortedList, the slot that
            /// now holds the previously selected object.
            /// </summary>
            public int sortedlistindex = 0;
            public int startindex = 0;
            /// <summary>
            /// Starts as the identity sequence 0..n-1 over GalleryObjects and is permuted in place
            /// by Partition.
            /// </summary>
            private Collection<Int32> sortedlist;
            /// <summary>
            /// Folder the category was built from; both refresh methods rebuild the category by
            /// scanning this folder again. For the loose-file category it is the type folder
            /// itself.
            /// </summary>
            private string categoryFolderPath = null;
            public string CategoryName
            {
                get { return categoryname; }
                set { categoryname = value; }
            }
            public string SortType
            {
                get { return sorttype; }
                set { sorttype = value; }
            }
            public Collection<IGalleryObject> GalleryObjects
            {
                get { return galleryobjects; }
                set { galleryobjects = value; }
            }
            public Collection<Int32> SortedList
            {
                get { return sortedlist; }
                set { sortedlist = value; }
            }
            public int StartIndex
            {
                get { return startindex; }
                set { startindex = value; }
            }
            public int SortedListIndex
            {
                get { return sortedlistindex; }
                set { sortedlistindex = value; }
            }
            public string CategoryFolderPath
            {
                get { return categoryFolderPath; }
                set { categoryFolderPath = value; }
            }
        }

        /// <summary>
        /// Callback with no arguments, raised after Refresh, RefreshCategory and
        /// RefreshCurrentCategory rebuild the model.
        /// </summary>
        public delegate void RefreshScriptModulesDelegate();

        /// <summary>
        /// Position in scriptitems of the item that the current-* properties act on; the same value
        /// indexes selectedcategories.
        /// </summary>
        int currentScriptitem;
        /// <summary>
        /// One selected-category index per entry of scriptitems, in the same order.
        /// ConstructActivityObjects appends 0 when the item has categories and -1 when it has none.
        /// </summary>
        private Collection<int> selectedcategories = new Collection<int>();
        Collection<ScriptItem> scriptitems;
        /// <summary>
        /// Multicast delegate built up by RegisterGalleryRefresh; it stays null until something
        /// registers.
        /// </summary>
        RefreshScriptModulesDelegate RefreshScriptModules;
        private string prontoScriptPath;

        /// <summary>
        /// Set by ImportScript and ExportScript before their worker starts, updated by the progress
        /// handlers, and closed and cleared by the completion handlers.
        /// </summary>
        Zentevik.Pronto.Editor.Dialogs.ProgressDialog progressDialog;
        /// <summary>
        /// Each worker field is non-null only while its operation runs, and the progress forwarders
        /// ImportGefProgress and ExportZipProgress report through it during that time.
        /// </summary>
        BackgroundWorker exportScriptbkgndWorker;
        BackgroundWorker importFromGefBkgndWorker;

        /// <summary>
        /// Only stores the root path; nothing is read from disk until PopulateScriptFiles or
        /// Refresh runs.
        /// </summary>
        public ProntoScriptManager(ref string scriptModulesPath)
        {
            ScriptFolderPath = scriptModulesPath;
        }

        /// <summary>
        /// 
        /// </summary>
        public int CurrentScriptModuleItemIndex
        {
            get { return currentScriptitem; }
            set { currentScriptitem = value; }
        }
        /// <summary>
        /// 
        /// </summary>
        public int CurrentCategoryIndex
        {
            // Reads the selectedcategories entry paired with the current item, so it throws when
            // that list has no entry at CurrentScriptModuleItemIndex, for example before anything
            // is loaded.
            get { return selectedcategories[CurrentScriptModuleItemIndex]; }
            set { selectedcategories[CurrentScriptModuleItemIndex] = value; }
        }
        /// <summary>
        /// 
        /// </summary>
        protected ScriptItem CurrentScriptModuleItem
        {
            get
            {
                // Returns null rather than throwing when nothing is loaded or the index is past
                // the end; negative indexes are not checked here.
                if (this.scriptitems != null && scriptitems.Count > CurrentScriptModuleItemIndex)
                {
                    return scriptitems[CurrentScriptModuleItemIndex];
                }
                return null;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        protected ScriptCategory CurrentScriptModuleCategory
        {
            get
            {
                // The four checks run left to right and short-circuit, so the item count is tested
                // before CurrentCategoryIndex touches selectedcategories. A -1 selection, stored
                // for an item with no categories, yields null.
                if ((this.scriptitems != null) && (scriptitems.Count > CurrentScriptModuleItemIndex) && (CurrentCategoryIndex >= 0) && (scriptitems[CurrentScriptModuleItemIndex].ScriptCategories.Count > CurrentCategoryIndex))
                {
                    return scriptitems[CurrentScriptModuleItemIndex].ScriptCategories[CurrentCategoryIndex];
                }
                return null;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetSelectedCategoryName(ScriptItemType type)
        {
            // Returns the selected category name of the first item of the given type whose
            // selection is valid. It returns null when nothing is loaded, when no item has that
            // type, or when every such item has selection -1.
            if (scriptitems != null)
            {
                for (int scriptitemsindex = 0; scriptitemsindex < scriptitems.Count; scriptitemsindex++)
                {
                    if (scriptitems[scriptitemsindex].ItemType == type)
                    {
                        int selectedcategory = selectedcategories[scriptitemsindex];
                        // The -1 check covers items built with no categories; the count check
                        // keeps a stale index from throwing.
                        if(( selectedcategory != -1) && (scriptitems[scriptitemsindex].ScriptCategories.Count > selectedcategory))
                        {
                            return scriptitems[scriptitemsindex].ScriptCategories[selectedcategory].CategoryName;
                        }
                    }
                }
            }
            return null;            
        }
        /// <summary>
        /// Creates a new category directory in the respecitve base folder as per the type passed as parameter.
        /// </summary>
        /// <param name="type">type of the base item</param>
        /// <returns>the created category name</returns>
        public string CreateNewCategory(ScriptItemType type)
        {
            // Builds ScriptFolderPath/type/NewCategory, so with root R and type Categories the
            // folder is R/Categories/NewCategory. Every call uses the same name, and
            // Directory.CreateDirectory does not fail when the folder already exists, so a second
            // call returns NewCategory again without creating anything.
            string newCategory = "NewCategory";
            StringBuilder newCategoryPath = new StringBuilder(ScriptFolderPath);
            newCategoryPath.Append(Path.DirectorySeparatorChar);
            newCategoryPath.Append(type.ToString());
            newCategoryPath.Append(Path.DirectorySeparatorChar);
            newCategoryPath.Append(newCategory);

            try
            {
                Directory.CreateDirectory(newCategoryPath.ToString());
            }
            catch (Exception)
            {
                // Any failure to create the folder is reported only as a null return.
                newCategory = null;
            }
            return newCategory;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="dinfo"></param>
        public void PupulateNewCategory(DirectoryInfo dinfo)
        {
            ScriptItem item = new ScriptItem();
            // The new category is attached to the first loaded item, so scriptitems must already
            // hold at least one item.
            item = scriptitems[0];
            // Scans dinfo and its subfolders. A folder with no .xgf files yields null and nothing
            // is added; the model is not otherwise refreshed.
            ScriptCategory category = ConstructActivityCategory(dinfo, false);            
            if (category != null)
            {
                item.ScriptCategories.Add(category);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="itemType"></param>
        /// <param name="categoryName"></param>
        /// <param name="itemName"></param>
        /// <param name="itemFilePath"></param>
        /// <returns></returns>
        public static bool ItemExists(ScriptItemType itemType, string categoryName, string itemName, out string itemFilePath)
        {
            // Builds the expected .xgf path from the configured root rather than from
            // ScriptFolderPath. With root R, type Categories, category Lights and item Dimmer, the
            // result is R/Categories/Lights/Dimmer.xgf.
            AppConfiguration.GetValue("ProntoScriptModule Path", out itemFilePath);
            StringBuilder sb = new StringBuilder(itemFilePath);
            sb.Append(Path.DirectorySeparatorChar + itemType.ToString() + Path.DirectorySeparatorChar);
            // Miscellaneous is the name ConstructActivityCategory gives to loose files at the type
            // folder's top level, so that category maps to the type folder itself, for example
            // R/Categories/Dimmer.xgf.
            if (categoryName != "Miscellaneous")
            {
                sb.Append(categoryName + Path.DirectorySeparatorChar);
            }
            sb.Append(itemName);
            sb.Append(".xgf");

            // The out parameter carries the built path whether or not the file exists.
            itemFilePath = sb.ToString();
            if (File.Exists(itemFilePath))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public Collection<IGalleryObject> GalleryObjects
        {
            get
            {
                // These pass-through properties all read CurrentScriptModuleCategory, so they
                // follow whatever item and category indices are current. With no current category
                // they return null, 0 or -1, and their setters do nothing.
                if (CurrentScriptModuleCategory != null)
                {
                    return CurrentScriptModuleCategory.GalleryObjects;
                }
                return null;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public int CurrentObjectCount
        {
            get
            {
                if (GalleryObjects != null)
                {
                    return GalleryObjects.Count;
                }
                return 0;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public Collection<Int32> SortedList
        {
            get
            {
                if (CurrentScriptModuleCategory != null)
                {
                    return CurrentScriptModuleCategory.SortedList;
                }
                return null;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public int StartIndex
        {
            get
            {
                if (CurrentScriptModuleCategory != null)
                {
                    return CurrentScriptModuleCategory.StartIndex;
                }
                // -1 signals that there is no current category, not a valid position.
                return -1;
            }
            set
            {
                if (CurrentScriptModuleCategory != null)
                {
                    CurrentScriptModuleCategory.StartIndex = value;
                }
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public int SortedListIndex
        {
            get
            {
                if (CurrentScriptModuleCategory != null)
                {
                    return CurrentScriptModuleCategory.SortedListIndex;
                }
                return -1;
            }
            set
            {
                if (CurrentScriptModuleCategory != null)
                {
                    CurrentScriptModuleCategory.SortedListIndex = value;
                }
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public string CurrentGalleryItemSort
        {
            get
            {                
                  // Returns the item-level sort string that Sort last stored, or an empty string
                  // when no item is current.
                  if (CurrentScriptModuleItem != null)
                   {
                      return CurrentScriptModuleItem.SortType;
                   }  
                return "";  
            }
        }
        /// <summary>
        /// added for enabling/disabling sorting option while user invoked ascending or descending
        /// </summary>
        public string CurrentGalleryItemSortOrder
        {
            get
            {   
                if (CurrentScriptModuleItem != null)
                {
                    return CurrentScriptModuleItem.SortOrder;
                }
                return "";
            }
            set
            { 
                // The assignment is ignored when no item is current.
                if (CurrentScriptModuleItem != null)
                    CurrentScriptModuleItem.SortOrder = value;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public string ScriptFolderPath
        {
            get { return prontoScriptPath; }
            set { prontoScriptPath = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="info"></param>
        private ScriptCategory ConstructActivityCategory(DirectoryInfo dinfo, bool TopDirectoryOnly)
        {
            // Returns null when the search finds no .xgf files, so empty folders never become
            // categories. A category can still end up with zero gallery objects when every file
            // lacks preview.png or fails to open as a zip.
            ScriptCategory category = null;
            Collection<IGalleryObject> categoryScriptFiles = null;
            IGalleryObject galleryObject = null;
            ZipFile zipFile = null;
            int PreviewFileIndex = -1;
            ProntoType prontotype;
            // Subfolder categories search recursively, so files in nested folders join their
            // top-level subfolder's category. The loose-file category looks only at the type
            // folder's own files, so it does not repeat them.
            SearchOption SearchDepthOption = SearchOption.AllDirectories;

            if(TopDirectoryOnly)
                SearchDepthOption = SearchOption.TopDirectoryOnly;

            FileInfo[] allscriptFiles = dinfo.GetFiles("*.xgf", SearchDepthOption);
            if (allscriptFiles.Length > 0)
            {
                category = new ScriptCategory();
                category.CategoryFolderPath = dinfo.FullName;

                // The loose-file category is named Miscellaneous, which is the name ItemExists
                // maps back to the type folder.
                if (!TopDirectoryOnly)
                    category.CategoryName = dinfo.Name;
                else
                    category.CategoryName = "Miscellaneous";

                categoryScriptFiles = new Collection<IGalleryObject>();
                category.GalleryObjects = categoryScriptFiles;

                foreach (FileInfo scriptfile in allscriptFiles)
                {                   
                    try
                    {
                        // FileSearch opens the archive and returns -1 as the preview index when
                        // the archive has no preview.png entry.
                        FileSearch(zipFile, scriptfile, out PreviewFileIndex, out prontotype);

                        // Only archives containing preview.png become gallery objects; the entry's
                        // index and the parsed type are passed to GalleryActivity.
                        if (PreviewFileIndex != -1)
                        {
                            galleryObject = new GalleryActivity(scriptfile.DirectoryName, scriptfile.FullName, scriptfile.Name, PreviewFileIndex, prontotype);
                            if (galleryObject != null)
                            {
                                categoryScriptFiles.Add(galleryObject);
                            }
                        }   
                    }
                    catch (ZipException ex)
                    {
                        // A ZipException skips this file and scanning continues with the next one;
                        // other exception types are not caught here.
                        string exMessage = ex.Message;                 
                    }            
                }
                // Starts the display order as the identity, so with three objects SortedList is
                // 0,1,2 until Sort permutes it.
                category.SortedList = new Collection<int>();
                for (int index = 0; index < categoryScriptFiles.Count; index++)
                {
                    category.SortedList.Add(index);
                }
            }
            return category;
        }
        /// <summary>
        ///         
        /// </summary>
        /// <param name="info"></param>
        private void ConstructActivityObjects(ScriptItemType type, DirectoryInfo dInfo)
        {
            //Getting the category folders
            Collection<ScriptCategory> scriptCategories = new Collection<ScriptCategory>();
            //Setting and adding the Activities item
            ScriptItem item = new ScriptItem();
            // The item is added before its categories are filled, and it is added even when no
            // category is found, so every scanned type folder has an entry.
            item.ItemType = type;
            item.ScriptCategories = scriptCategories;
            if (scriptitems == null)
            {
                // Created on demand because RefreshCategory can reach this method when no list
                // exists yet.
                scriptitems = new Collection<ScriptItem>();
            }
            scriptitems.Add(item);

            //Getting the category directories
            DirectoryInfo[] allcategories = dInfo.GetDirectories("*", SearchOption.TopDirectoryOnly);
            // Each immediate subfolder becomes its own category, in enumeration order; subfolders
            // with no .xgf files anywhere below them are dropped.
            for (int categoryindex = 0; categoryindex < allcategories.GetLength(0); categoryindex++)
            {
                ScriptCategory GalleryCategory = ConstructActivityCategory(allcategories[categoryindex], false);
                if (GalleryCategory != null)
                {
                    scriptCategories.Add(GalleryCategory);
                }
            }

            //Getting the uncategorised xgf files
            ScriptCategory unCategorisedGalleryCategory = ConstructActivityCategory(dInfo, true);
            // Loose files are scanned last, so Miscellaneous is always the final category when it
            // is present.
            if (unCategorisedGalleryCategory != null)
            {
                scriptCategories.Add(unCategorisedGalleryCategory);
            }

            // Keeps selectedcategories aligned with scriptitems by appending exactly one entry per
            // item, selecting the first category by default.
            if (scriptCategories.Count > 0)
            {
                selectedcategories.Add(0);
            }
            else
            {
                selectedcategories.Add(-1);
            }
        }
        /// <summary>
        /// Method to get the preview information from the these files (reduce the startup time 
        /// by just collecting the basic data on start up)
        /// </summary>
        private void FileSearch(ZipFile zipFile, FileInfo file, out int PreviewFileIndex, out ProntoType prontotype)
        {
            // Opens the .xgf as a zip archive; SharpZipLib throws ZipException if the file is not
            // one, and ConstructActivityCategory catches that.
            zipFile = new ZipFile(file.FullName);
            // FindEntry with ignoreCase true matches preview.png in any letter case and returns
            // the entry index, or -1 when the entry is missing.
            PreviewFileIndex = zipFile.FindEntry(@"preview.png", true);
            string comments = zipFile.ZipFileComment.ToString();
            // The archive is closed before the comment is parsed, so no file handle stays open
            // across the whole folder scan.
            zipFile.Close();
            prontotype = GetProntoType(comments);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="filecomments"></param>
        /// <returns></returns>
        private static ProntoType GetProntoType(string filecomments)
        {
            // Create default
            ProntoType prontotype = ProntoType.Unknown;

            // Accepts both Unix and Windows line ends and drops empty lines.
            string[] delim = new string[] { "\n", "\r\n" };
            string[] lines = filecomments.Split(delim, StringSplitOptions.RemoveEmptyEntries);
            char[] delimColon = new[] { ':' };
            foreach (string line in lines)
            {
                // Splits at the first colon only, so a value that contains colons stays whole:
                // Type:9400 gives key Type and value 9400.
                string[] endata = line.Split(delimColon, 2, StringSplitOptions.None);
                // Key and value are matched exactly, without trimming, so a line such as Type:
                // 9400 with a space leaves the result Unknown. When several Type lines appear, the
                // last recognised one wins.
                if (endata[0].CompareTo("Type") == 0)
                {
                    if (endata[1].Equals("9600"))
                    {
                        prontotype = ProntoType.TSU9600;
                    }
                    else if (endata[1].Equals("9400"))
                    {
                        prontotype = ProntoType.TSU9400;
                    }
                    else if (endata[1].Equals("9800"))
                    {
                        prontotype = ProntoType.TSU9800;
                    }
                    else if (endata[1].Equals("9300"))
                    {
                        prontotype = ProntoType.TSU9300;
                    }
                    else if (endata[1].Equals("9001"))
                    {
                        prontotype = ProntoType.RC9001;
                    }
                    else if (endata[1].Equals(Project.GetStringFromProntoType(ProntoType.TSW9500)))
                    {
                        prontotype = ProntoType.TSW9500;
                    }
                }
            }

            return prontotype;
        }
        /// <summary>
        /// Method to get the xml files from the directory
        /// </summary>
        public void PopulateScriptFiles()
        {
            bool scriptsModuleFound = false;

            // With no root path configured, the method leaves the existing model untouched.
            if (string.IsNullOrEmpty(ScriptFolderPath))
                return;

            DirectoryInfo dInfo = new DirectoryInfo(ScriptFolderPath);

            try
            {
                // Getting the types of scriptitems
                StringEnum enumObject = new StringEnum(typeof(ScriptItemType));
                // Getting the directories of scriptitems
                DirectoryInfo[] subdirectories = dInfo.GetDirectories("*", SearchOption.TopDirectoryOnly);
                // The item list is replaced only after GetDirectories succeeds. A missing root
                // raises DirectoryNotFoundException first, and the previous list stays as it was.
                scriptitems = new Collection<ScriptItem>();

                for (int diRectoryIndex = 0; diRectoryIndex < subdirectories.GetLength(0); diRectoryIndex++)
                {
                    // Only a top-level folder named exactly like ScriptItemType.Categories is
                    // loaded; other folders are ignored.
                    if (subdirectories[diRectoryIndex].Name.Equals(ScriptItemType.Categories.ToString()))
                    {
                        this.ConstructActivityObjects(ScriptItemType.Categories, subdirectories[diRectoryIndex]);
                        scriptsModuleFound = true;
                    }

                }

                ScriptItem objectItem = null;
                ScriptItemType SelectedType = ScriptItemType.None;

                // With no Categories folder, SelectedType stays None, no item matches, and
                // CurrentScriptModuleItemIndex keeps its earlier value.
                if (scriptsModuleFound)
                    SelectedType = ScriptItemType.Categories;

                for (int scriptindex = 0; scriptindex < scriptitems.Count; scriptindex++)
                {
                    objectItem = scriptitems[scriptindex];
                    if (objectItem.ItemType == SelectedType)
                    {
                        CurrentScriptModuleItemIndex = scriptindex;
                    }
                }  
            }
            catch (DirectoryNotFoundException)
            {
            }       
                    
        }
        /// <summary>
        /// 
        /// </summary>
        private void GetFileAttributes(object obj)
        {
            // Visits each item by position; CollectperItem receives the index boxed as object and
            // unboxes it.
            for (int scriptitemsindex = 0; scriptitemsindex < scriptitems.Count; scriptitemsindex++)
            {
                this.CollectperItem(scriptitemsindex);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        private void CollectperItem(object obj)
        {
            ScriptItem currentitem = null;
            ScriptCategory currentCategory = null;
            GalleryObjectBase galleryObjBase = null;
            int scriptitemindex = (int)obj;

            currentitem = scriptitems[scriptitemindex];
            for (int scriptcategoriesindex = 0; scriptcategoriesindex < currentitem.ScriptCategories.Count; scriptcategoriesindex++)
            {
                currentCategory = currentitem.ScriptCategories[scriptcategoriesindex];
                for (int scriptObjectsindex = 0; scriptObjectsindex < currentCategory.GalleryObjects.Count; scriptObjectsindex++)
                {
                    galleryObjBase = currentCategory.GalleryObjects[scriptObjectsindex] as GalleryObjectBase;
                    //Quick hack to collect zip file image based attributes (so that the gallery does not start at UIThread)
                    if (galleryObjBase != null)
                    {
                        // Reading these properties is what loads the image data; the values
                        // themselves are discarded.
                        var testing = galleryObjBase.NormalImage;
                        Size testsize = galleryObjBase.ImageSize;
                    }
                }
            }   
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public Collection<StringCollection> GetItems()
        {
            // Null rather than an empty collection signals that nothing has been loaded.
            if (scriptitems == null)
            {
                return null;
            }

            StringEnum enumObject = new StringEnum(typeof(ScriptItemType));
            Collection<StringCollection> info = new Collection<StringCollection>();
            for (int scriptindex = 0; scriptindex < scriptitems.Count; scriptindex++)
            {
                StringCollection cats = new StringCollection();
                // Each returned list starts with the item type's display text from StringEnum and
                // continues with its category names in order. An item with categories Lights and
                // Miscellaneous gives display text, Lights, Miscellaneous.
                cats.Add(enumObject.GetStringValue(scriptitems[scriptindex].ItemType.ToString()));

                for (int catindex = 0; catindex < scriptitems[scriptindex].ScriptCategories.Count; catindex++)
                {
                    cats.Add(scriptitems[scriptindex].ScriptCategories[catindex].CategoryName);
                }
                info.Add(cats);
            }
            return info;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="refreshme"></param>
        public void RegisterGalleryRefresh(RefreshScriptModulesDelegate refreshme)
        {
            // Handlers accumulate: registering the same method twice makes it run twice per
            // refresh, and nothing here removes handlers.
            RefreshScriptModules += refreshme;
        }
        /// <summary>
        /// 
        /// </summary>
        public void Refresh()
        {
            if (scriptitems != null)
            {
                // selectedcategories is cleared together with scriptitems, because
                // ConstructActivityObjects appends one entry per item on each load.
                scriptitems.Clear();
                selectedcategories.Clear();
            }
            // Rebuilds both lists from disk, then notifies listeners so their views reload from
            // the new model.
            PopulateScriptFiles();
            if (RefreshScriptModules != null)
            {
                RefreshScriptModules();
            }
        }
        /// <summary>
        ///     used to refersh categories when adding a new one via the pronto script options
        /// </summary>
        /// <param name="categoryName">name of category we are refreshing</param>
        public void RefreshCategory(ScriptItemType type, string categoryName)
        {
            ScriptItem item = null;
            Collection<ScriptCategory> categories = null;
            int categoryindex = -1;
            DirectoryInfo dInfo = null;
            ScriptCategory matchingCategory = null;

            // Getting the scriptitem
            if (scriptitems != null)
            {
                // When more than one item has the same type, the last one found is used.
                for (int index = 0; index < scriptitems.Count; index++)
                {
                    if (scriptitems[index].ItemType == type)
                    {
                        item = scriptitems[index];
                        categories = item.ScriptCategories;
                    }
                }
            }

            // No item of this type is loaded yet, so one is built from the type folder if that
            // folder exists; only the Categories type is handled. This path leaves categoryindex
            // at -1, so only the refresh delegate runs afterwards.
            if (item == null)
            {
                //checking whether the respective folder exists 
                StringBuilder path = new StringBuilder();
                path.Append(ScriptFolderPath);
                path.Append(Path.DirectorySeparatorChar);
                path.Append(type.ToString());
                string typePath = path.ToString();
                if (!Directory.Exists(typePath))
                {
                    return;
                }
                   
                try
                {
                    dInfo = new DirectoryInfo(typePath);
                }
                catch (Exception)
                {
                    return;
                }
                finally               
                {
                    switch(type)
                    {
                        case ScriptItemType.Categories:
                            ConstructActivityObjects(type, dInfo);
                            break;
                        default:
                            break;
                    }
                }
            }

            else if ((item != null) && (categories != null))
            {
                // Getting the category
                for (int scriptCategoryindex = 0; scriptCategoryindex < categories.Count; scriptCategoryindex++)
                {
                    // Matches the category name exactly; when names repeat, the last match is the
                    // one rebuilt.
                    if (categories[scriptCategoryindex].CategoryName == categoryName)
                    {
                        categoryindex = scriptCategoryindex;
                        matchingCategory = categories[scriptCategoryindex];
                        dInfo = new DirectoryInfo(categories[scriptCategoryindex].CategoryFolderPath);
                    }
                }                               
            }
            // A category is rebuilt only when an existing one matched. A rebuild that finds no
            // .xgf files returns null, and the old category stays in place.
            if (categoryindex >= 0)
            {
                ScriptCategory category = null;
                switch (item.ItemType)
                {
                    case ScriptItemType.Categories:
                         category = ConstructActivityCategory(dInfo, false);
                         break;
                    default:
                         break;
                }
                if (category != null)
                {
                    // The selection is carried across the rebuild by label, because the rebuilt
                    // category has a fresh identity SortedList and an empty SortType.
                    string LabelForPivotScriptFile = "";
                    try
                    {
                        if (matchingCategory.GalleryObjects != null)
                        {
                            int GalleryObjectcount = matchingCategory.GalleryObjects.Count;
                            // Indexes GalleryObjects with the old SortedListIndex; an out-of-range
                            // value throws to the catch, which resets the selection to 0. The old
                            // objects are cleared only after the label is read.
                            LabelForPivotScriptFile = matchingCategory.GalleryObjects[matchingCategory.SortedListIndex].Label;
                            matchingCategory.GalleryObjects.Clear();
                        }
                        for (int sortedListIndex = 0; sortedListIndex < category.GalleryObjects.Count; sortedListIndex++)
                        {
                            if ((category.GalleryObjects[sortedListIndex].Label) == LabelForPivotScriptFile)
                            {
                                // For each new object with the recorded label, SortedListIndex
                                // takes the old SortedList entry at that object's position. The
                                // last match wins, and a position past the end of the old
                                // SortedList throws to the catch.
                                category.SortedListIndex = matchingCategory.SortedList[sortedListIndex];
                            }
                        }
                    } 

                    catch
                    {
                        category.SortedListIndex = 0;
                    }
                    finally
                    {
                        // The finally block installs the rebuilt category at the same position
                        // even when carrying the selection over failed.
                        item.ScriptCategories[categoryindex] = category;
                    }
                }
            }
            // Listeners are notified whether or not anything was rebuilt.
            if (RefreshScriptModules != null)
            {
                RefreshScriptModules();
            }      
        }
        /// <summary>
        /// 
        /// </summary>
        public void RefreshCurrentCategory()
        {
            // Rebuilds the current category from its folder in place, keeping its position in the
            // item's list. Unlike RefreshCategory, it does not carry the selection over, so the
            // new category starts with SortedListIndex and StartIndex at 0.
            if (CurrentScriptModuleCategory != null)
            {
                DirectoryInfo dInfo = new DirectoryInfo(CurrentScriptModuleCategory.CategoryFolderPath);
                if (CurrentScriptModuleItem != null && CurrentCategoryIndex >= 0)
                {
                    if ((CurrentScriptModuleItem.ScriptCategories != null) &&
                        (CurrentScriptModuleItem.ScriptCategories.Count > CurrentCategoryIndex))
                    {
                        ScriptCategory gallery = null;
                        switch (CurrentScriptModuleItem.ItemType)
                        {
                            case ScriptItemType.Categories:
                                gallery = ConstructActivityCategory(dInfo, false);
                                break;
                            default:
                                break;
                        }
                        // If the folder no longer holds any .xgf file, the rebuild returns null
                        // and the old category is kept.
                        if (gallery != null)
                        {
                            ScriptCategory currentCategory = CurrentScriptModuleItem.ScriptCategories[CurrentCategoryIndex];
                            if (currentCategory.GalleryObjects != null)
                            {
                                // clear the current objects to minimize worst-case memory usage and help out the GC
                                currentCategory.GalleryObjects.Clear();
                            }

                            CurrentScriptModuleItem.ScriptCategories[CurrentCategoryIndex] = gallery;
                        }
                    }
                }
            }
            if (RefreshScriptModules != null)
            {
                RefreshScriptModules();
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sort"></param>
        public void Sort(string sort)
        {
            // Stored on the item before sorting because Partition reads the item's SortType to
            // pick its key; this line throws when nothing is loaded.
            scriptitems[CurrentScriptModuleItemIndex].SortType = sort;
            if (CurrentScriptModuleCategory != null)
            {
                // Skips the work when the category is already in this order.
                if (!CurrentScriptModuleCategory.SortType.Equals(sort))
                {
                    // An empty category is left unsorted, and its SortType is unchanged.
                    if (CurrentScriptModuleCategory.SortedList.Count > 0)
                    {
                        CurrentScriptModuleCategory.SortType = sort;
                        // Remembers which object is selected, as an index into GalleryObjects, so
                        // that its new position can be found after sorting.
                        int currentIndex = CurrentScriptModuleCategory.SortedList[CurrentScriptModuleCategory.SortedListIndex];

                        Mysort(CurrentScriptModuleCategory.GalleryObjects, CurrentScriptModuleCategory.SortedList);

                        // Finds the selected object's new position. For example, SortedList 2,0,1
                        // with SortedListIndex 1 gives currentIndex 0; if sorting yields 0,1,2,
                        // the object is found at position 0, so StartIndex and SortedListIndex
                        // both become 0.
                        for (int sortedListIndex = 0; sortedListIndex < CurrentScriptModuleCategory.SortedList.Count; sortedListIndex++)
                        {
                            if ((CurrentScriptModuleCategory.SortedList[sortedListIndex]) == currentIndex)
                            {
                                CurrentScriptModuleCategory.StartIndex = sortedListIndex;
                                CurrentScriptModuleCategory.SortedListIndex = sortedListIndex;
                                break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectcollection"></param>
        /// <param name="displaycollection"></param>
        private void Mysort(Collection<IGalleryObject> objectcollection, Collection<int> displaycollection)
        {
            // With an empty collection the upper bound is -1, so QuicksortCollection returns at
            // once.
            QuicksortCollection(objectcollection, 0, objectcollection.Count - 1, displaycollection);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="galleryobjects"></param>
        /// <param name="nLower"></param>
        /// <param name="nUpper"></param>
        /// <param name="sortedlist"></param>
        private void QuicksortCollection(Collection<IGalleryObject> galleryobjects, int nLower, int nUpper, Collection<int> sortedlist)
        {
            // Ranges of zero or one element are already ordered. Recursion depth follows the split
            // sizes, so an already ordered list recurses once per element.
            if (nLower < nUpper)
            {
                int nSplit = Partition(galleryobjects, nLower, nUpper, sortedlist);
                QuicksortCollection(galleryobjects, nLower, nSplit - 1, sortedlist);
                QuicksortCollection(galleryobjects, nSplit + 1, nUpper, sortedlist);
            }
        }
        /// <summary>
        /// Keys of the pivot for the Partition call in progress; each call sets all three at its
        /// start.
        /// </summary>
        string labPivot;
        int dimPivot;
        string typePivot;
        /// <summary>
        /// 
        /// </summary>
        /// <param name="galleryobjects"></param>
        /// <param name="nLower"></param>
        /// <param name="nUpper"></param>
        /// <param name="sortedlist"></param>
        /// <returns></returns>
        private int Partition(Collection<IGalleryObject> galleryobjects, int nLower, int nUpper, Collection<int> sortedlist)
        {
            // Uses two pointers. The object at the first position is the pivot; nLeft moves past
            // entries whose key is at most the pivot's, nRight moves past entries whose key is
            // greater, and misplaced pairs are swapped. Only sortedlist entries move, and
            // galleryobjects are read through them.
            int nLeft = nLower + 1;
            int nRight = nUpper;
            int nTemp;

            // the pivot will be the 1st element.
            dimPivot = (galleryobjects[sortedlist[nLower]] as GalleryObjectBase).ImageSize.Width;
            // Width and type keys need every object to be a GalleryObjectBase; otherwise the as
            // cast yields null and the property access throws.
            typePivot = (galleryobjects[sortedlist[nLower]] as GalleryObjectBase).ProntoType;
            labPivot = galleryobjects[sortedlist[nLower]].Label;

            ResourceManager rm = Program.RM;
            while (nLeft <= nRight)
            {
                // The sort string is compared with localized resource strings, so SortType must
                // hold exactly one of these three texts.
                if (scriptitems[CurrentScriptModuleItemIndex].SortType.Equals(rm.GetString("GallerySortOrderAlphabetic")))
                {
                    // lab sorting
                    while ((nLeft <= nRight) && (galleryobjects[sortedlist[nLeft]].Label.CompareTo(labPivot) <= 0))
                        nLeft++;
                    // Labels are ordered with string.CompareTo, which follows the current
                    // culture's ordering; labels equal to the pivot stay on the left.
                    while ((nLeft <= nRight) && (galleryobjects[sortedlist[nRight]].Label.CompareTo(labPivot) > 0))
                        nRight--;
                }
                else if (scriptitems[CurrentScriptModuleItemIndex].SortType.Equals(rm.GetString("GallerySortOrderWidth")))
                {
                    // dim sorting:: Width
                    while ((nLeft <= nRight) && ((galleryobjects[sortedlist[nLeft]] as GalleryObjectBase).ImageSize.Width <= dimPivot))
                        nLeft++;
                    // Width sorting compares ImageSize.Width as integers; equal widths stay on the
                    // left with the pivot.
                    while ((nLeft <= nRight) && ((galleryobjects[sortedlist[nRight]] as GalleryObjectBase).ImageSize.Width > dimPivot))
                        nRight--;
                }
                else if (scriptitems[CurrentScriptModuleItemIndex].SortType.Equals(rm.GetString("GallerySortOrderProntoType")))
                {
                    // type sorting
                    while ((nLeft <= nRight) && ((galleryobjects[sortedlist[nLeft]] as GalleryObjectBase).ProntoType.CompareTo(typePivot) <= 0))
                        nLeft++;
                    // Type sorting compares the ProntoType text of each object as strings.
                    while ((nLeft <= nRight) && ((galleryobjects[sortedlist[nRight]] as GalleryObjectBase).ProntoType.CompareTo(typePivot) > 0))
                        nRight--;
                }

                // A swap is needed only when both scans stopped on misplaced entries; advancing
                // both pointers afterwards keeps the loop moving.
                if (nLeft < nRight)
                {
                    // Swap the values.
                    nTemp = sortedlist[nLeft];
                    sortedlist[nLeft] = sortedlist[nRight];
                    sortedlist[nRight] = nTemp;
                    nLeft++;
                    nRight--;
                }
            }

            // Move the pivot to its proper partitioning place.
            nTemp = sortedlist[nLower];
            // Swaps the pivot into nRight, the last slot holding a key no greater than the pivot.
            // With labels b,a,c at sortedlist 0,1,2 and pivot b, nLeft passes a and stops at c,
            // nRight drops to 1, and the loop ends. Swapping positions 0 and 1 gives 1,0,2 with
            // split 1.
            sortedlist[nLower] = sortedlist[nRight];
            sortedlist[nRight] = nTemp;

            // The label and width pivot fields are cleared once the pivot is placed.
            labPivot = null;
            dimPivot = 0;

            return nRight;   // nRight is now the proper index for the pivot.
        }

        // <summary>
        // brings import functionality for prontogish
        // </summary>
        public void ImportScript(bool replaceScript)
        {

            // Issue a warning to the user in PCC regarding replacement of PSM_1 folder
            // since it may cause loss of other resources if it is used in another profile or project. 

            if (replaceScript)
            {
                // The default button is No, so pressing Enter cancels a replacement.
                DialogResult msgResult = MessageBox.Show(Program.RM.GetString("WarningMessageForReplaceScriptModules"),
                    Program.RM.GetString("ReplaceProntoScriptModules"), 
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button2, 0);               
                    
                if (msgResult == DialogResult.No)
                    return;
            }

            // configure file dialog
            // open the gef file
            OpenFileDialog ofd = new OpenFileDialog();
            string filePath = null;
            // Opens in the last used location; the chosen file's full path is stored back under
            // the same key after the dialog closes.
            AppConfiguration.GetValue("ScriptImportFolder Path", out filePath);            
            ofd.InitialDirectory = filePath;
            ofd.Filter = Program.RM.GetString("FilterMessageForProntoScriptExport");
            if (ofd.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            AppConfiguration.SetValue("ScriptImportFolder Path", ofd.FileName);

            ScriptType sType = GetScriptType(ofd.FileName);

            if (sType == ScriptType.Unknown)
            {
                MessageBox.Show("The selected GEF file is either invalid or corrupt and cannot be imported.", 
                    Program.RM.GetString("ImportProntoScriptModules"), 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
 
            //Instantiate the Progress dialog
            progressDialog = new ProgressDialog();
            progressDialog.Text = Program.RM.GetString("ImportingProntoScriptModules");

            // The worker receives the file path and the replace flag in one ImportGalleryArgs
            // object through RunWorkerAsync.
            ImportGalleryArgs importGalleryArgs = new ImportGalleryArgs();
            importGalleryArgs.gefFilePath = ofd.FileName;
            importGalleryArgs.replaceGallery = replaceScript;
            // ShowDialog below blocks this method until the completion handler closes the dialog.
            // As a result, the unsubscribing, clearing and Refresh that follow run only after the
            // import has finished.
            if (sType == ScriptType.File)
            {
                this.importFromGefBkgndWorker = new BackgroundWorker();
                importFromGefBkgndWorker.WorkerReportsProgress = true;
                importFromGefBkgndWorker.DoWork += new DoWorkEventHandler(importFromGefBkgndWorker_DoWork);
                importFromGefBkgndWorker.ProgressChanged += new ProgressChangedEventHandler(importFromGefBkgndWorker_ProgressChanged);
                importFromGefBkgndWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(importFromGefBkgndWorker_RunWorkerCompleted);

                // Start the asynchronous operation.
                importFromGefBkgndWorker.RunWorkerAsync(importGalleryArgs);

                // Open up the progress UI
                // open the progress dialog as modal dialog box
                progressDialog.ShowDialog();

                // Unsubscribing with new delegate instances works because delegate removal matches
                // by target and method.
                importFromGefBkgndWorker.DoWork -= new DoWorkEventHandler(importFromGefBkgndWorker_DoWork);
                importFromGefBkgndWorker.ProgressChanged -= new ProgressChangedEventHandler(importFromGefBkgndWorker_ProgressChanged);
                importFromGefBkgndWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(importFromGefBkgndWorker_RunWorkerCompleted);
                // Cleared only after the dialog returns, because ImportGefProgress reports through
                // this field while the unzip runs.
                this.importFromGefBkgndWorker = null;

                //import operation completed then need to update gallery view
                Refresh();
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="path"></param>
        private static void RemoveReadOnly(string path)
        {
            // Recursively sets every file and folder under path to Normal attributes, which clears
            // ReadOnly so the following Directory.Delete can remove them.
            try
            {
                // Remove the read only attribute for the directory
                DirectoryInfo dInfo = new DirectoryInfo(path);
                dInfo.Attributes = FileAttributes.Normal;

                // Remove the read only attribute for all files
                foreach (FileSystemInfo file in dInfo.GetFileSystemInfos())
                {
                    file.Attributes = FileAttributes.Normal;
                }

                foreach (DirectoryInfo subDirectory in dInfo.GetDirectories())
                {
                    RemoveReadOnly(subDirectory.FullName);
                }
            }
            catch (Exception ex)
            {
                // Errors are written to the console and stop processing only for the folder where
                // they occurred; the caller continues.
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Gets the type of the ScriptManager data based from the comment ic v1.0:File otherwise it is
        /// unknown.
        /// </summary>
        /// <param name="gefFilePath"></param>
        /// <returns></returns>
        private static ScriptType GetScriptType(string gefFilePath)
        {
            // Zip.GetZipComments returns the archive comment; anything except the exact export
            // marker is treated as Unknown.
            string ZipComments = Zip.GetZipComments(gefFilePath);

            if (ZipComments == "V1.0.0.0")   
            {
                return ScriptType.File;
            }
            else
            {
                return ScriptType.Unknown;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void importFromGefBkgndWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread, so it shows no UI; problems are returned through e.Result
            // to the completion handler.
            try
            {

                ScriptImportExportStatus serr = new ScriptImportExportStatus();
                // Assigned first so the completion handler always receives a status object; it
                // stays marked successful unless a zip error is mapped below.
                e.Result = serr;

                // Get the gallery path
                string scriptpath = null;
                // Reads the configured root, not ScriptFolderPath; import and export both use this
                // key.
                AppConfiguration.GetValue("ProntoScriptModule Path", out scriptpath);

                // Get the GEF file path from DoWorkEventArgs
                ImportGalleryArgs importGalleryArgs = e.Argument as ImportGalleryArgs;

                // Replacing deletes the whole script folder, root included, before unzipping;
                // without replace, the archive is extracted over the existing files.
                if (importGalleryArgs.replaceGallery == true)
                {
                    // Remove the read only attribute
                    RemoveReadOnly(scriptpath);

                    // Remove the contents of the scriptmodule directory
                    try
                    {
                        // Read-only attributes were cleared first because Directory.Delete fails
                        // on read-only files.
                        Directory.Delete(scriptpath, true);
                    }
                    catch (Exception ex)
                    {
                        if (!(ex is UnauthorizedAccessException || ex is DirectoryNotFoundException || ex is PathTooLongException))
                        {
                        }
                    }
                }

                string unziporiginfile;
                int numFiles = -1;

                // ZipProgress is a static event, so the handler is attached only for the duration
                // of this call and removed right after it.
                Common.Zip.ZipProgress += new ZipProgressHandler(ImportGefProgress);
                // Extracts into the script root and returns a ZipError code, which is mapped to a
                // user message below.
                ZipError result = Common.Zip.UnzipFile(importGalleryArgs.gefFilePath, scriptpath, out unziporiginfile, out numFiles);
                Common.Zip.ZipProgress -= new ZipProgressHandler(ImportGefProgress);

                if (result != ZipError.Success)
                {
                    serr.Result = false;
                    switch (result)
                    {
                        case ZipError.InputZipFileInaccessible:
                            //Invalid/Inaccessible GEF File
                            serr.ErrorMessage = "Failed to import the selected GEF file as it is either inaccessible or corrupt.";
                            break;
                        case ZipError.OutputFolderInaccessible:
                            //Invalid/Inaccessible Gallery File
                            serr.ErrorMessage = "Failed to import the selected GEF file as the installed scriptModules is either inaccessible or corrupt.";
                            break;
                        default:
                            //Unknown/Generic Error
                            serr.ErrorMessage = "Failed to import the selected GEF file.";
                            break;
                    }
                }
            }

            catch (Exception ex)
            {
                Log.Exception("Error when doing background work", ex);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImportGefProgress(object sender, ProgressChangedEventArgs e)
        {
            // Forwards the zip library's progress to the worker, whose ReportProgress raises
            // ProgressChanged on the context of the thread that started the worker.
            this.importFromGefBkgndWorker.ReportProgress(e.ProgressPercentage, e.UserState);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void importFromGefBkgndWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Log.Assert(this.progressDialog != null);
            // Values above 100 are rejected after an assertion, which leaves the dialog at its
            // last shown value.
            if (e.ProgressPercentage > 100)
            {
                Log.Assert(false, "Progress percentage cannot be greater than 100");
                return;
            }

            // A value of 45 shows the text 45% completed.
            string ProgressMessage = string.Format("{0}% completed", e.ProgressPercentage);
            this.progressDialog.SetProgress(e.ProgressPercentage, ProgressMessage);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void importFromGefBkgndWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after DoWork finishes, whatever its outcome.
            Log.Assert(this.progressDialog != null);
            // Make sure that it is reported as 100% complete
            string ProgressMessage = string.Format("{0}% completed", 100);
            // Forces the dialog to 100%, since the last reported percentage may be lower.
            this.progressDialog.SetProgress(100, ProgressMessage);
            // Pauses the UI thread for 500 ms before the dialog is closed.
            Thread.Sleep(500);
            // Closing the modal dialog lets ShowDialog in ImportScript return, after which
            // ImportScript unsubscribes the worker and calls Refresh.
            this.progressDialog.Close();
            this.progressDialog = null;

            // Check for error conditions
            ScriptImportExportStatus serr = (ScriptImportExportStatus)e.Result;
            // A null result is treated as success; only a status with Result false shows its
            // message.
            if ((serr != null) && (serr.Result == false))
            {
                MessageBox.Show(serr.ErrorMessage, Program.RM.GetString("ImportProntoScriptModules"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public void ExportScript()
        {
            string scriptpath = null;

            // Exports the configured root folder, the same folder that import writes into.
            AppConfiguration.GetValue("ProntoScriptModule Path", out scriptpath);

            if (Directory.Exists(scriptpath) == false)
            {
                MessageBox.Show(Program.RM.GetString("WarningMessageForCorruptScriptModules"),
                    Program.RM.GetString("ExportProntoScriptModules"),
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Open a file save dialog
            string targetpath = null;
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.InitialDirectory = Environment.SpecialFolder.MyComputer.ToString();
            // The dialog proposes ProntoScriptModules.gef with the .gef extension and filter.
            sfd.DefaultExt = "gef";
            sfd.Filter = "ProntoScript Export Files (*.gef)|*.gef";
            sfd.FileName = "ProntoScriptModules.gef";

            if (sfd.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            targetpath = Path.GetDirectoryName(sfd.FileName);

            //Check whether the target directory is Read Only.
            DirectoryInfo directoryInfo = new DirectoryInfo(targetpath);
            // Only a folder whose attributes are exactly ReadOnly plus Directory is rejected; a
            // folder with any further attribute set passes this test.
            if (directoryInfo.Attributes.Equals(FileAttributes.ReadOnly | FileAttributes.Directory) == true)
            {
                MessageBox.Show("The ProntoScript Modules cannot be exported to the target folder as it is read-only.",
                    "Export ProntoScript",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            //Check whether the target directory has enough space to write the exported script module.
            DirectoryInfo scriptDirectory = new DirectoryInfo(scriptpath);
            // The uncompressed size of all files in the script tree serves as the space estimate
            // for the archive.
            long totalSize = DirSize(scriptDirectory);
            DriveInfo[] localDrives = DriveInfo.GetDrives();
            foreach (DriveInfo localDrive in localDrives)
            {
                // The free-space check applies only when the target's root matches a fixed drive.
                // Other targets go straight to export, where the zip code can still report
                // LowDiskSpace.
                if (localDrive.DriveType == DriveType.Fixed && localDrive.Name == Path.GetPathRoot(targetpath))
                {
                    //Now that we have a match base Path.GetPathRoot, we are done. 
                    if (localDrive.TotalFreeSpace < totalSize)
                    {
                        //There is insufficient disk space.
                        MessageBox.Show("The ProntoScript Modules cannot be exported to the target folder as there is not enough free disk space.",
                            "Export ProntoScript",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    break;
                }
            }

            //Instantiate the Progress dialog
            progressDialog = new ProgressDialog();
            // Same pattern as import: the modal dialog blocks here until
            // exportGallerybkgndWorker_RunWorkerCompleted closes it.
            progressDialog.Text = Program.RM.GetString("ExportingProntoScriptModules");

            //Instantiate the Background worker which will do the Background operation.
            exportScriptbkgndWorker = new BackgroundWorker();
            exportScriptbkgndWorker.WorkerReportsProgress = true;
            exportScriptbkgndWorker.DoWork += new DoWorkEventHandler(exportGallerybkgndWorker_DoWork);
            exportScriptbkgndWorker.ProgressChanged += new ProgressChangedEventHandler(exportGallerybkgndWorker_ProgressChanged);
            exportScriptbkgndWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(exportGallerybkgndWorker_RunWorkerCompleted);

            // Start the asynchronous operation.
            exportScriptbkgndWorker.RunWorkerAsync(sfd.FileName);

            // Open up the progress UI
            // open the progress dialog as modal dialog box
            progressDialog.ShowDialog();

            // Handlers are detached and the worker is cleared only after the dialog returns,
            // because ExportZipProgress uses the field during the export.
            exportScriptbkgndWorker.DoWork -= new DoWorkEventHandler(exportGallerybkgndWorker_DoWork);
            exportScriptbkgndWorker.ProgressChanged -= new ProgressChangedEventHandler(exportGallerybkgndWorker_ProgressChanged);
            exportScriptbkgndWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(exportGallerybkgndWorker_RunWorkerCompleted);
            this.exportScriptbkgndWorker = null;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void exportGallerybkgndWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Starts as success; only a mapped ZipError marks it as failed.
                ScriptImportExportStatus serr = new ScriptImportExportStatus();
                e.Result = serr;
                // Get the target path
                string scriptpath = null;
                AppConfiguration.GetValue("ProntoScriptModule Path", out scriptpath);

                // Get the gef file path from DoWorkEventArgs
                string gefFilePath = e.Argument as string;

                Common.Zip.ZipProgress += new ZipProgressHandler(ExportZipProgress);              
                ZipError result = Common.Zip.ZipFiles(scriptpath, gefFilePath, "V1.0.0.0");
                Common.Zip.ZipProgress -= new ZipProgressHandler(ExportZipProgress);

                if (result != ZipError.Success)
                {
                    serr.Result = false;
                    switch (result)
                    {
                        case ZipError.InputFolderEmpty:
                            //No files in Gallery Directory
                            serr.ErrorMessage = "The ScriptModules is empty and cannot be exported.";
                            break;
                        case ZipError.InputFolderInaccessible:
                            //Invalid/Inaccessible Gallery File
                            serr.ErrorMessage = "The ScriptModules cannot be accessed or is corrupt. Please reinstall the application and try again.";
                            break;
                        case ZipError.OutputZipFileInaccessible:
                            //Invalid/Inaccessible Destination GEF File
                            serr.ErrorMessage = "The target GEF file could not be written. Please select another location and try again.";
                            break;
                        case ZipError.LowDiskSpace:
                            //Out of space to write Destination GEF File
                            serr.ErrorMessage = "There is insufficient disk space to write at the target location or \n the target location is not valid. Please select another location and try again.";
                            break;
                        default:
                            //Unknown/Generic Error
                            serr.ErrorMessage = "Failed to export the scriptModules.";
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exception("Error when doing background work", ex);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExportZipProgress(object sender, ProgressChangedEventArgs e)
        {
            // Forwards zip progress to the export worker. The field must still be set, and
            // ExportScript ensures this by clearing it only after the dialog returns.
            this.exportScriptbkgndWorker.ReportProgress(e.ProgressPercentage, e.UserState);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void exportGallerybkgndWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Log.Assert(this.progressDialog != null);
            if (e.ProgressPercentage > 100)
            {
                Log.Assert(false, "Progress percentage cannot be greater than 100");
                return;
            }
            string ProgressMessage = string.Format("{0}% completed", e.ProgressPercentage);
            this.progressDialog.SetProgress(e.ProgressPercentage, ProgressMessage);
        }
        /// <summary>
        /// Mirrors the import completion handler: it shows 100%, pauses 500 ms, closes the modal
        /// dialog so ExportScript can continue, then shows any export error.
        /// </summary>
        private void exportGallerybkgndWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {            
            Log.Assert(this.progressDialog != null);
            // Make sure that it is reported as 100% complete
            string ProgressMessage = string.Format("{0}% completed", 100);
            this.progressDialog.SetProgress(100, ProgressMessage);
            Thread.Sleep(500);
            this.progressDialog.Close();
            this.progressDialog = null;

            // Check for error conditions
            ScriptImportExportStatus serr = (ScriptImportExportStatus)e.Result;
            if ((serr != null) && (serr.Result == false))
            {
                MessageBox.Show(serr.ErrorMessage, Program.RM.GetString("ExportProntoScriptModules"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        private long DirSize(DirectoryInfo d)
        {
            // Recursively sums file lengths in bytes: a folder with files of 100 and 200 bytes and
            // a subfolder holding one file of 50 bytes gives 350.
            long Size = 0;
            // Add file sizes.
            FileInfo[] fis = d.GetFiles();
            foreach (FileInfo fi in fis)
            {
                Size += fi.Length;
            }
            // Add subdirectory sizes.
            DirectoryInfo[] dis = d.GetDirectories();
            foreach (DirectoryInfo di in dis)
            {
                Size += DirSize(di);
            }
            return (Size);
        }
        /// <summary>
        /// Carries the outcome of a background import or export from DoWork to the completion
        /// handler through e.Result.
        /// </summary>
        protected class ScriptImportExportStatus
        {
            private bool result;
            private string errorMessage;

            public bool Result
            {
                get { return result; }
                set { result = value; }
            }
            public string ErrorMessage
            {
                get { return errorMessage; }
                set { errorMessage = value; }
            }

            /// <summary>
            /// Defaults to success with no message, so a worker that hits no mapped error reports
            /// nothing.
            /// </summary>
            public ScriptImportExportStatus()
            {
                result = true;
                errorMessage = null;
            }
        }
        /// <summary>
        /// Result of checking an archive's comment; only File lets ImportScript continue.
        /// </summary>
        private enum ScriptType
        {
            Unknown = 0,
            File = 1,
        }

        /// <summary>
        /// Declares native functions from GalleryDbImport.dll; CharSet.Unicode marshals their
        /// string arguments as UTF-16.
        /// </summary>
        [DllImport("GalleryDbImport.dll", CharSet = CharSet.Unicode)]
        public static extern bool ImportGalleryFromGefDb(string inputGalleryDir, string outputGalleryDir, int fileCount);
        [DllImport("GalleryDbImport.dll", CharSet = CharSet.Unicode)]
        public static extern int GetProgress();

    }
}
