/*
 * Loads a gallery folder tree into memory and serves it to the editor. Each top-level folder named
 * after a GalleryItemType becomes a GalleryItem, each of its subfolders becomes a named
 * GalleryCategory, and loose files in the type folder form a final "Miscellaneous" category.
 * selectedcategories holds one selected category index per GalleryItem, in the same order, so the
 * Current* properties resolve through CurrentGalleryItemIndex and both lists must be rebuilt
 * together. Sorting reorders only a category's SortedList of indices, never its GalleryObjects.
 * Import and export run their zip work on BackgroundWorker threads behind a modal ProgressDialog,
 * and a successful import ends in Refresh, which rescans the folders and invokes the registered
 * refresh delegates.
 */
namespace Zentevik.Pronto.Editor
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.IO;
	using System.Resources;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.Threading;
	using System.Windows.Forms;

	using Zentevik.Pronto.Common;
	using Zentevik.Pronto.Controls;
	using Zentevik.Pronto.Editor.Dialogs;

	using ICSharpCode.SharpZipLib.Zip;

	public class GalleryManager
	{
		#region Local classes
		/// <summary>
		/// One category of an item type. GalleryObjects keeps the load order from the folder scan.
		/// SortedList holds indices into GalleryObjects in display order. SortedListIndex and
		/// StartIndex are positions within SortedList, not GalleryObjects indices, so they stay
		/// meaningful when Sort reorders SortedList.
		/// </summary>
		protected class GalleryCategory
		{
			#region Local variables
			string categoryname;
			Collection<IGalleryObject> galleryobjects;
			Collection<int> sortedlist;
			/// <summary>
			/// Starts empty, so the first Sort call with any non-empty key differs from it and
			/// triggers a sort; Sort skips the work when this already equals the requested key.
			/// </summary>
			public string sorttype = "";
			/// <summary>
			/// Both positions start at 0, the first entry of SortedList; a freshly built category
			/// therefore shows and selects its first object.
			/// </summary>
			public int sortedlistindex;
			public int startindex;

			/// <summary>
			/// Full path of the folder that was scanned; RefreshCategory and RefreshCurrentCategory
			/// rebuild the category from this path rather than from the gallery root.
			/// </summary>
			string categoryFolderPath;
			#endregion

			#region Properties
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

			public Collection<int> SortedList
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
			#endregion

		}

		/// <summary>
		/// One item type with its categories. The two default indices stay at -1 until
		/// SetDefaultItem records a choice; while either is -1, GetDefaultItem falls back to
		/// matching the file path stored in configuration.
		/// </summary>
		protected class GalleryItem
		{
			#region Local variables
			GalleryItemType galleryItemType;
			Collection<GalleryCategory> gallerycategories;
			string sorttype = "";
			/// <summary>
			/// Only stored and exposed through CurrentGalleryItemSortOrder; Partition orders by
			/// SortType alone and does not read this value.
			/// </summary>
			string sortorder = "Ascending";
			/// <summary>
			/// -1 means no default recorded for this item type; ReSetDefaultButton and
			/// ReSetDefaultPanel put both indices back to -1, and ReEvaluate* shift
			/// DefaultSortedIndex after deletions.
			/// </summary>
			int defaultsortedindex = -1;
			int defaultcategoryindex = -1;
			#endregion

			#region Properties
			public string ItemName
			{
				// The enum member name, the same text PopulateGalleryFiles compares folder names
				// with for most types.
				get { return galleryItemType.ToString(); }
			}

			public GalleryItemType ItemType
			{
				get { return galleryItemType; }
				set { galleryItemType = value; }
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

			public Collection<GalleryCategory> GalleryCategories
			{
				get { return gallerycategories; }
				set { gallerycategories = value; }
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
			#endregion
		}
		#endregion

		#region Local variables
		/// <summary>
		/// Index into galleryitems. The setter does no bounds check; the Current* getters return
		/// null when it is past the end, and PopulateGalleryFiles points it at the preferred item
		/// type after a scan.
		/// </summary>
		int currentgalleryitem = 0;
		/// <summary>
		/// One entry per GalleryItem, in the same order: each Construct*Objects call appends
		/// exactly one entry, 0 when the item has at least one category and -1 when it has none.
		/// Refresh clears this list together with galleryitems so that index n in both lists still
		/// refers to the same item.
		/// </summary>
		private Collection<int> selectedcategories = new Collection<int>();
		Collection<GalleryItem> galleryitems;
		/// <summary>
		/// The lowercased file extension is looked up as a substring of this space-separated list,
		/// so ".PNG" passes as ".png" and ".tif" does not.
		/// </summary>
		string supportedfiles = ".png .jpg .bmp .gif";

		public delegate void RefreshGalleryDelegate();
		/// <summary>
		/// Multicast delegate filled by RegisterGalleryRefresh and invoked at the end of Refresh,
		/// RefreshCategory and RefreshCurrentCategory so that views can redraw from the rebuilt
		/// model.
		/// </summary>
		RefreshGalleryDelegate RefreshGallery;
		/// <summary>
		/// Root folder scanned by PopulateGalleryFiles and used by CreateNewCategory and
		/// RefreshCategory. ItemExists, import and export read the "Gallery Path" configuration
		/// value instead of this field.
		/// </summary>
		string galleryPath = null;

		/// <summary>
		/// These three file paths start as null; the constructor does not read them from
		/// configuration, and only the property setters write them back there.
		/// </summary>
		string defaultbutton;
		string defaultpanel;
		string defaultbackground;
		#endregion

		#region Properties
		public int CurrentGalleryItemIndex
		{
			get { return currentgalleryitem; }
			set	{ currentgalleryitem = value; }
		}

		/// <summary>
		/// Reads and writes the selection slot of the current item. It needs selectedcategories to
		/// have an entry at CurrentGalleryItemIndex, so it can only be used after a scan; the
		/// Collection indexer throws otherwise.
		/// </summary>
		public int CurrentCategoryIndex
		{
			get { return selectedcategories[CurrentGalleryItemIndex]; }
			set { selectedcategories[CurrentGalleryItemIndex] = value; }
		}

        /// <summary>
        /// Returns null before the first scan or when the current index is past the end of
        /// galleryitems.
        /// </summary>
        protected GalleryItem CurrentGalleryItem
		{
			get
			{
				if(galleryitems != null && galleryitems.Count > CurrentGalleryItemIndex)
				{
					return(galleryitems[CurrentGalleryItemIndex]);
				}
				else
				{
					return null;
				}
			}
		}

		protected GalleryCategory CurrentGalleryCategory
		{
			get
			{
				// The item checks come first so that CurrentCategoryIndex is read only for an item
				// that exists; a -1 selection (an item with no categories) or an index beyond the
				// categories gives null.
				if(galleryitems != null && galleryitems.Count > CurrentGalleryItemIndex && CurrentCategoryIndex >= 0 &&
					galleryitems[CurrentGalleryItemIndex].GalleryCategories.Count > CurrentCategoryIndex)
				{
					return(galleryitems[CurrentGalleryItemIndex].GalleryCategories[CurrentCategoryIndex]);
				}
				else
				{
					return null;
				}
			}
		}
        /// <summary>
        /// Returns the selected category name of the first item of the given type that has a valid
        /// selection. It returns null when nothing is loaded, when the type is absent, when the
        /// selection is -1 or when the stored index is beyond the categories.
        /// </summary>
        public string GetSelectedCategoryName(GalleryItemType type)
        {
            string categoryname = null;
            if (galleryitems != null)
            {
                for (int nItem = 0; nItem < galleryitems.Count; nItem++)
                {
                    if (galleryitems[nItem].ItemType == type)
                    {
                        int catIndex = selectedcategories[nItem];
                        if (catIndex != -1)
                        {
                            if (galleryitems[nItem].GalleryCategories.Count > catIndex)
                            {
                                return galleryitems[nItem].GalleryCategories[catIndex].CategoryName;
                            }
                        }
                    }
                }
            }
            return categoryname;
        }
        /// <summary>
        /// Creates GalleryFolderPath\&lt;type&gt;\NewCategory and returns "NewCategory", or null if
        /// creating the folder throws. Directory.CreateDirectory succeeds when the folder already
        /// exists, so repeated calls return the same name. The in-memory model is not changed; a
        /// later RefreshCategory or Refresh is what picks the folder up.
        /// </summary>
        public string CreateNewCategory(GalleryItemType type)
        {
            string categoryName = "NewCategory";
            StringBuilder NewCategoryPath = new StringBuilder(GalleryFolderPath);
            NewCategoryPath.Append(Path.DirectorySeparatorChar+type.ToString()+Path.DirectorySeparatorChar+categoryName);
            try
            {
                DirectoryInfo galleryCategoryInfo = Directory.CreateDirectory(NewCategoryPath.ToString());
            }
            catch (Exception e)
            {
                categoryName = null;
            }
            return categoryName;
        }

        /// <summary>
        /// Builds the on-disk path of a gallery item from the "Gallery Path" setting and reports
        /// whether that file exists; the path is returned through itemFilePath either way. For
        /// example, type Pages, category "Home" and item "Main" give
        /// &lt;gallery&gt;\Pages\Home\Main.xgf, and category "Miscellaneous" gives
        /// &lt;gallery&gt;\Pages\Main.xgf.
        /// </summary>
        public static bool ItemExists(GalleryItemType itemType,string categoryName, string itemName,out string itemFilePath)
        {
            AppConfiguration.GetValue("Gallery Path", out itemFilePath);
            StringBuilder ItemPath = new StringBuilder(itemFilePath);
            ItemPath.Append(Path.DirectorySeparatorChar + itemType.ToString() + Path.DirectorySeparatorChar);

            // Activities ignore categoryName and use a layout subfolder instead, chosen from the
            // active project's ProntoType; SolutionManager.Instance.ActiveProject must therefore
            // be set.
            if (itemType == GalleryItemType.Activities)
            {
                // PortraitMode picks the portrait folder; every other layout value falls to the
                // landscape folder.
                switch (Project.GetLayoutForProntoType(SolutionManager.Instance.ActiveProject.ProntoType))
                {
                    case PageDisplayMode.PortraitMode:
                        ItemPath.Append(StringEnum.GetStringValue(PageDisplayMode.PortraitMode));
                        break;
                    default:
                        ItemPath.Append(StringEnum.GetStringValue(PageDisplayMode.LandscapeMode));
                        break;
                }
                ItemPath.Append(Path.DirectorySeparatorChar);
            }
            else
            {
                // "Miscellaneous" is the name the Construct*Category methods give to loose files
                // in the type folder itself, so it maps back to the type folder rather than to a
                // subfolder.
                if(categoryName != "Miscellaneous")
                    ItemPath.Append(categoryName + Path.DirectorySeparatorChar);
            }

            ItemPath.Append(itemName);
            ItemPath.Append(".xgf");
            itemFilePath = ItemPath.ToString();

            if (File.Exists(itemFilePath))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The objects of the selected category in load order; index them through SortedList to get
        /// display order. Returns null when there is no current category.
        /// </summary>
        public Collection<IGalleryObject> GalleryObjects
		{
			get
			{
				if(CurrentGalleryCategory != null)
				{
					return(CurrentGalleryCategory.GalleryObjects);
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// 0 when there is no current category, so callers can loop without a null check.
		/// </summary>
		public int CurrentObjectCount
		{
			get
			{
				if(GalleryObjects != null)
				{
					return(GalleryObjects.Count);
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Display-order indices into GalleryObjects for the current category, or null when there
		/// is none.
		/// </summary>
		public Collection<int> SortedList
		{
			get
			{
				if(CurrentGalleryCategory != null)
				{
					return(CurrentGalleryCategory.SortedList);
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// -1 when there is no current category; the setter silently does nothing in that case.
		/// </summary>
		public int StartIndex
		{
			get
			{
				if(CurrentGalleryCategory != null)
				{
					return(CurrentGalleryCategory.StartIndex);
				}
				else
				{
					return -1;
				}
			}
			set
			{
				if(CurrentGalleryCategory != null)
				{
					CurrentGalleryCategory.StartIndex = value;
				}
			}
		}

		/// <summary>
		/// Position within SortedList of the selected object, or -1 when there is no current
		/// category; writes are dropped when there is none.
		/// </summary>
		public int SortedListIndex
		{
			get
			{
				if(CurrentGalleryCategory != null)
				{
					return(CurrentGalleryCategory.SortedListIndex);
				}
				else
				{
					return -1;
				}
			}
			set
			{
				if(CurrentGalleryCategory != null)
				{
					CurrentGalleryCategory.SortedListIndex = value;
				}
			}
		}
		
		/// <summary>
		/// The sort key last passed to Sort for the current item, or an empty string before the
		/// first scan.
		/// </summary>
		public string CurrentGalleryItemSort
		{
			get
			{
				if(CurrentGalleryItem != null)
				{
					return(CurrentGalleryItem.SortType);
				}
				else
				{
					return String.Empty;
				}
			}
		}

		/// <summary>
		/// Empty string when there is no current item; the setter is ignored then.
		/// </summary>
		public string CurrentGalleryItemSortOrder
		{
			get
			{
				if (CurrentGalleryItem != null)
				{
					return (CurrentGalleryItem.SortOrder);
				}
				else
				{
					return String.Empty;
				}
			}
			set
			{
				if(CurrentGalleryItem != null)
				{
					CurrentGalleryItem.SortOrder = value;
				}
			}
		}

		/// <summary>
		/// Setting the path does not rescan; call Refresh afterwards to load the new tree.
		/// </summary>
		public string GalleryFolderPath
		{
			get
			{
				return (galleryPath);
			}
			set
			{
				galleryPath = value;
			}
		}

		/// <summary>
		/// Every assignment is also written to configuration under "Default Button", including the
		/// empty string that ImportGallery assigns when replacing the gallery.
		/// </summary>
		public string DefaultButton
		{
			get
			{
				return defaultbutton;
			}
			set
			{
				defaultbutton = value;
				AppConfiguration.SetValue("Default Button", value);
			}
		}

		/// <summary>
		/// Stored path of the default panel image; each assignment is saved to configuration under
		/// "Default Panel".
		/// </summary>
		public string DefaultPanel
		{
			get
			{
				return defaultpanel;
			}
			set
			{
				defaultpanel= value;
				AppConfiguration.SetValue("Default Panel", value);
			}
		}

		/// <summary>
		/// Stored path of the default background; each assignment is saved to configuration under
		/// "Default Background". Only SetDefaultItem and ImportGallery assign it.
		/// </summary>
		public string DefaultBackground
		{
			get
			{
				return defaultbackground;
			}
			set
			{
				defaultbackground = value;
				AppConfiguration.SetValue("Default Background", value);
			}
		}

		/// <summary>
		/// True only when a category is selected and the current item is Buttons with a
		/// DefaultButton path, or Images with a DefaultPanel path; every other item type gives
		/// false.
		/// </summary>
		public bool DefaultItemEnabled
		{
			get
			{
				if(CurrentGalleryItem != null && GalleryObjects != null)
				{
					if(CurrentGalleryItem.ItemType == GalleryItemType.Buttons)
					{
						if(!String.IsNullOrEmpty(DefaultButton))
						{
							return (true);
						}
					}
					else if(CurrentGalleryItem.ItemType == GalleryItemType.Images)
					{
						if(!String.IsNullOrEmpty(DefaultPanel))
						{
							return (true);
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Visible for the Buttons and Images item types only; every other type and the state with
		/// no item give false.
		/// </summary>
		public bool DefaultItemVisible
		{
			get
			{
				if(CurrentGalleryItem != null)
				{
					if(CurrentGalleryItem.ItemType == GalleryItemType.Buttons || CurrentGalleryItem.ItemType == GalleryItemType.Images)
					{
						return true;
					}
				}
				return false;
			}
		}
		#endregion
		
		#region Constructors

		/// <summary>
		/// Only copies the path; the ref parameter is read and never written. Nothing is scanned
		/// until PopulateGalleryFiles or Refresh runs.
		/// </summary>
		public GalleryManager(ref string galleryPath)
		{
			GalleryFolderPath = galleryPath;
		}

		#endregion
		
		#region Populate gallery object in memory
		/// <summary>
		/// Builds a category from the .xgf files of a folder, or returns null when the folder has
		/// none, so folders without such files never become categories. Each file is opened as a
		/// zip archive by FileSearch, and only archives containing a preview.png entry become
		/// GalleryActivity objects. A ZipException skips just that file, so a category can exist
		/// with zero objects when every file fails.
		/// </summary>
		GalleryCategory ConstructActivityCategory(DirectoryInfo dinfo, bool TopDirectoryOnly)
		{
			GalleryCategory category = null;
			Collection<IGalleryObject> galleryObjects = null;
			IGalleryObject obj = null;
			ZipFile zipFile = null;
			int PreviewFileIndex = -1;
			ProntoType prontotype;

			// Named categories take files from all nested folders. The type folder itself takes
			// only its own files, because its subfolders are already separate categories.
			SearchOption searchOption = SearchOption.AllDirectories;

			if(TopDirectoryOnly)
			{
				searchOption = SearchOption.TopDirectoryOnly;
			}

			FileInfo[] fi = dinfo.GetFiles("*.xgf", searchOption);

			if(fi.Length > 0)
			{
				category = new GalleryCategory();
				category.CategoryFolderPath = dinfo.FullName;

				// The loose-file category is always named "Miscellaneous", which ItemExists maps
				// back to the type folder.
				if(!TopDirectoryOnly)
				{
					category.CategoryName = dinfo.Name;
				}
				else
				{
					category.CategoryName = "Miscellaneous";
				}

				galleryObjects = new Collection<IGalleryObject>();
				category.GalleryObjects = galleryObjects;

				foreach(FileInfo file in fi)
				{
					try
					{
						FileSearch(zipFile, file, out PreviewFileIndex, out prontotype);
						// FindEntry gives -1 when the archive has no preview.png entry; those
						// files are left out of the category.
						if(PreviewFileIndex != -1)
						{
							obj = new GalleryActivity(file.DirectoryName, file.FullName, file.Name, PreviewFileIndex, prontotype);
							if(obj != null)
							{
								galleryObjects.Add(obj);
							}
						}
					}
					catch(ZipException ex)
					{
						string ErrorMessage = ex.Message; //place holder for debug log
					}
				}

				// The starting display order is the load order: for n objects SortedList is 0, 1,
				// ..., n-1.
				category.SortedList = new Collection<int>();

				for(int i = 0; i < galleryObjects.Count; i++)
				{
					category.SortedList.Add(i);
				}
			}
			return (category);
		}

		/// <summary>
		/// Appends the Activities GalleryItem first and fills its category list in place, so the
		/// item's index in galleryitems matches the selectedcategories entry appended at the end.
		/// Subfolder categories come in GetDirectories order and the "Miscellaneous" category comes
		/// last; for subfolders A and B plus loose files, the list is A, B, Miscellaneous, with
		/// selection 0.
		/// </summary>
		void ConstructActivityObjects(GalleryItemType type, DirectoryInfo dInfo)
		{
			Collection<GalleryCategory> categories = new Collection<GalleryCategory>();
			GalleryItem item = new GalleryItem();

			item.ItemType = type;
			item.GalleryCategories = categories;

			if(galleryitems == null)
			{
				galleryitems = new Collection<GalleryItem>();
			}
			galleryitems.Add(item);

			DirectoryInfo[] folders = dInfo.GetDirectories("*", SearchOption.TopDirectoryOnly);

			GalleryCategory category;

			for(int nfolder = 0; nfolder < folders.GetLength(0); nfolder++)
			{
				category = ConstructActivityCategory(folders[nfolder], false);
				if(category != null)
				{
					categories.Add(category);
				}
			}

			category = ConstructActivityCategory(dInfo, true);

			if(category != null)
			{
				categories.Add(category);
			}

			// Exactly one selection entry per item keeps selectedcategories aligned with
			// galleryitems; -1 marks an item with no categories, which CurrentGalleryCategory
			// turns into null.
			if(categories.Count > 0)
			{
				selectedcategories.Add(0);
			}
			else
			{
				selectedcategories.Add(-1);
			}
		}

		/// <summary>
		/// Builds a background category from every file of the folder whose extension is in
		/// supportedfiles. A folder holding only other files still yields a category with no
		/// objects, because the null return depends only on the raw file count.
		/// </summary>
		GalleryCategory ConstructBackgroundCategory(DirectoryInfo dinfo, bool TopDirectoryOnly)
		{
			GalleryCategory category = null;
			Collection<IGalleryObject> galleryObjects;
			IGalleryObject obj = null;
			FileInfo[] files;
			FileInfo file;

			SearchOption searchOption = SearchOption.AllDirectories;
			if(TopDirectoryOnly)
			{
				searchOption = SearchOption.TopDirectoryOnly;
			}

			files = dinfo.GetFiles("*.*", searchOption);

			if(files.Length > 0)
			{
				category = new GalleryCategory();
				category.CategoryFolderPath = dinfo.FullName;

				if(!TopDirectoryOnly)
				{
					category.CategoryName = dinfo.Name;
				}
				else
				{
					category.CategoryName = "Miscellaneous";
				}

				galleryObjects = new Collection<IGalleryObject>();
				category.GalleryObjects = galleryObjects;

				for(int nfile = 0; nfile < files.Length; nfile++)
				{
					file = files[nfile];
					// Lowercasing lets ".JPG" match the ".jpg" entry of the list.
					if(supportedfiles.IndexOf(file.Extension.ToLower()) >= 0)
					{
						obj = new GalleryBackground(file.DirectoryName, file.FullName, file.Name);
						if(obj != null)
						{
							galleryObjects.Add(obj);
						}
					}
				}

				category.SortedList = new Collection<int>();

				for(int i = 0; i < galleryObjects.Count; i++)
				{
					category.SortedList.Add(i);
				}
			}
			return(category);
		}

		/// <summary>
		/// Same item-building pass as ConstructActivityObjects, using background categories: named
		/// subfolders first, then "Miscellaneous", then one selectedcategories entry.
		/// </summary>
		void ConstructBackgroundObjects(GalleryItemType type, DirectoryInfo dinfo)
		{
			Collection<GalleryCategory> categories = new Collection<GalleryCategory>();
			GalleryItem item = new GalleryItem();

			item.ItemType = type;
			item.GalleryCategories = categories;

			if(galleryitems == null)
			{
				galleryitems = new Collection<GalleryItem>();
			}
			galleryitems.Add(item);

			DirectoryInfo[] folders = dinfo.GetDirectories("*", SearchOption.TopDirectoryOnly);

			GalleryCategory category;

			for(int nfolder = 0; nfolder < folders.GetLength(0); nfolder++)
			{
				category = ConstructBackgroundCategory(folders[nfolder], false);
				if(category != null)
				{
					categories.Add(category);
				}
			}

			category = ConstructBackgroundCategory(dinfo, true);

			if(category != null)
			{
				categories.Add(category);
			}

			if(categories.Count > 0)
			{
				selectedcategories.Add(0);
			}
			else
			{
				selectedcategories.Add(-1);
			}
		}

		/// <summary>
		/// Builds a button category from files whose names contain "_R." and are followed by an
		/// extension. A button is created only when the matching "_P." file exists next to it, so
		/// Blue_R.png needs Blue_P.png. Files whose pressed image is missing are dropped without
		/// notice.
		/// </summary>
		GalleryCategory ConstructButtonCategory(DirectoryInfo dinfo, bool TopDirectoryOnly)
		{
			GalleryCategory category = null;
			Collection<IGalleryObject> galleryObjects;
			IGalleryObject obj = null;
			FileInfo[] files;
			FileInfo file;

			SearchOption searchOption = SearchOption.AllDirectories;

			if(TopDirectoryOnly)
			{
				searchOption = SearchOption.TopDirectoryOnly;
			}

			files = dinfo.GetFiles("*_R.*", searchOption);

			if(files != null && files.Length > 0)
			{
				category = new GalleryCategory();
				category.CategoryFolderPath = dinfo.FullName;

				if(!TopDirectoryOnly)
				{
					category.CategoryName = dinfo.Name;
				}
				else
				{
					category.CategoryName = "Miscellaneous";
				}

				galleryObjects = new Collection<IGalleryObject>();
				category.GalleryObjects = galleryObjects;

				for(int nfile = 0; nfile < files.Length; nfile++)
				{
					file = files[nfile];
					if(supportedfiles.IndexOf(file.Extension.ToLower()) >= 0)
					{
						// The pressed image path is derived by replacing "_R." with "_P." in the
						// full path; File.Exists then decides whether the pair is complete.
						string pressedImage = file.FullName.Replace("_R.", "_P.");
						if(File.Exists(pressedImage))
						{
							obj = new GalleryButton(file.DirectoryName, file.FullName, pressedImage, file.Name);
							if(obj != null)
							{
								galleryObjects.Add(obj);
							}
						}
					}
				}

				category.SortedList = new Collection<int>();

				for(int i = 0; i < galleryObjects.Count; i++)
				{
					category.SortedList.Add(i);
				}
			}
			return(category);
		}

		/// <summary>
		/// Same pairing rule as ConstructButtonCategory, producing GalleryChannelIcon objects; a
		/// category appears as soon as one "_R." file exists, even if no pair completes.
		/// </summary>
		GalleryCategory ConstructChannelIconCategory(DirectoryInfo dinfo, bool TopDirectoryOnly)
		{
			GalleryCategory category = null;
			Collection<IGalleryObject> galleryObjects;
			IGalleryObject obj = null;
			FileInfo[] files;
			FileInfo file;

			SearchOption searchOption = SearchOption.AllDirectories;

			if(TopDirectoryOnly)
			{
				searchOption = SearchOption.TopDirectoryOnly;
			}

			files = dinfo.GetFiles("*_R.*", searchOption);

			if(files != null && files.Length > 0)
			{
				category = new GalleryCategory();
				category.CategoryFolderPath = dinfo.FullName;

				if(!TopDirectoryOnly)
				{
					category.CategoryName = dinfo.Name;
				}
				else
				{
					category.CategoryName = "Miscellaneous";
				}

				galleryObjects = new Collection<IGalleryObject>();
				category.GalleryObjects = galleryObjects;

				for(int nfile = 0; nfile < files.Length; nfile++)
				{
					file = files[nfile];
					if(supportedfiles.IndexOf(file.Extension.ToLower()) >= 0)
					{
						string pressedImage = file.FullName.Replace("_R.", "_P.");
						if(File.Exists(pressedImage))
						{
							obj = new GalleryChannelIcon(file.DirectoryName, file.FullName, pressedImage, file.Name);
							if(obj != null)
							{
								galleryObjects.Add(obj);
							}
						}
					}
				}

				category.SortedList = new Collection<int>();

				for(int i = 0; i < galleryObjects.Count; i++)
				{
					category.SortedList.Add(i);
				}
			}
			return(category);
		}

		/// <summary>
		/// Builds the Buttons item: one category per subfolder, then the loose-file category, then
		/// one selection entry that keeps selectedcategories aligned with galleryitems.
		/// </summary>
		void ConstructButtonObjects(GalleryItemType type, DirectoryInfo dinfo)
		{
			Collection<GalleryCategory> categories = new Collection<GalleryCategory>();
			GalleryItem item = new GalleryItem();

			item.ItemType = type;
			item.GalleryCategories = categories;

			if(galleryitems == null)
			{
				galleryitems = new Collection<GalleryItem>();
			}
			galleryitems.Add(item);

			DirectoryInfo[] folders = dinfo.GetDirectories("*", SearchOption.TopDirectoryOnly);

			GalleryCategory category;

			for(int nfolder = 0; nfolder < folders.GetLength(0); nfolder++)
			{
				category = ConstructButtonCategory(folders[nfolder], false);
				if(category != null)
				{
					categories.Add(category);
				}
			}

			category = ConstructButtonCategory(dinfo, true);

			if(category != null)
			{
				categories.Add(category);
			}

			if(categories.Count > 0)
			{
				selectedcategories.Add(0);
			}
			else
			{
				selectedcategories.Add(-1);
			}
		}

		/// <summary>
		/// Builds the ChannelIcons item in the same order as the other Construct*Objects methods,
		/// appending one GalleryItem and one selection entry.
		/// </summary>
		void ConstructChannelIconObjects(GalleryItemType type, DirectoryInfo dinfo)
		{
			Collection<GalleryCategory> categories = new Collection<GalleryCategory>();
			GalleryItem item = new GalleryItem();

			item.ItemType = type;
			item.GalleryCategories = categories;

			if(galleryitems == null)
			{
				galleryitems = new Collection<GalleryItem>();
			}
			galleryitems.Add(item);

			DirectoryInfo[] folders = dinfo.GetDirectories("*", SearchOption.TopDirectoryOnly);

			GalleryCategory category;

			for(int nfolder = 0; nfolder < folders.GetLength(0); nfolder++)
			{
				category = ConstructChannelIconCategory(folders[nfolder], false);
				if(category != null)
				{
					categories.Add(category);
				}
			}

			category = ConstructChannelIconCategory(dinfo, true);

			if(category != null)
			{
				categories.Add(category);
			}

			if(categories.Count > 0)
			{
				selectedcategories.Add(0);
			}
			else
			{
				selectedcategories.Add(-1);
			}
		}

		/// <summary>
		/// Same scan and extension filter as ConstructBackgroundCategory, producing GalleryPanel
		/// objects; PopulateGalleryFiles uses it for the Images item type.
		/// </summary>
		GalleryCategory ConstructPanelCategory(DirectoryInfo dinfo, bool TopDirectoryOnly)
		{
			GalleryCategory category = null;
			Collection<IGalleryObject> galleryObjects;
			IGalleryObject obj = null;
			FileInfo[] files;
			FileInfo file;

			SearchOption searchOption = SearchOption.AllDirectories;
			if(TopDirectoryOnly)
			{
				searchOption = SearchOption.TopDirectoryOnly;
			}

			files = dinfo.GetFiles("*.*", searchOption);

			if(files.Length > 0)
			{
				category = new GalleryCategory();
				category.CategoryFolderPath = dinfo.FullName;

				if(!TopDirectoryOnly)
				{
					category.CategoryName = dinfo.Name;
				}
				else
				{
					category.CategoryName = "Miscellaneous";
				}

				galleryObjects = new Collection<IGalleryObject>();
				category.GalleryObjects = galleryObjects;

				for(int nfile = 0; nfile < files.Length; nfile++)
				{
					file = files[nfile];
					if(supportedfiles.IndexOf(file.Extension.ToLower()) >= 0)
					{
						obj = new GalleryPanel(file.DirectoryName, file.FullName, file.Name);
						if(obj != null)
						{
							galleryObjects.Add(obj);
						}
					}
				}

				category.SortedList = new Collection<int>();

				for(int i = 0; i < galleryObjects.Count; i++)
				{
					category.SortedList.Add(i);
				}
			}
			return(category);
		}

		/// <summary>
		/// Builds the Images item from panel categories, appending one GalleryItem and one
		/// selectedcategories entry like the other item builders.
		/// </summary>
		void ConstructPanelObjects(GalleryItemType type, DirectoryInfo dinfo)
		{
			Collection<GalleryCategory> categories = new Collection<GalleryCategory>();
			GalleryItem item = new GalleryItem();

			item.ItemType = type;
			item.GalleryCategories = categories;

			if(galleryitems == null)
			{
				galleryitems = new Collection<GalleryItem>();
			}
			galleryitems.Add(item);

			DirectoryInfo[] folders = dinfo.GetDirectories("*", SearchOption.TopDirectoryOnly);

			GalleryCategory category;

			for(int nfolder = 0; nfolder < folders.GetLength(0); nfolder++)
			{
				category = ConstructPanelCategory(folders[nfolder], false);
				if(category != null)
				{
					categories.Add(category);
				}
			}

			category = ConstructPanelCategory(dinfo, true);

			if(category != null)
			{
				categories.Add(category);
			}

			if(categories.Count > 0)
			{
				selectedcategories.Add(0);
			}
			else
			{
				selectedcategories.Add(-1);
			}
		}

		/// <summary>
		/// Same archive scan as ConstructActivityCategory, producing GalleryPage objects; each .xgf
		/// file needs a preview.png entry, and a ZipException skips only that file.
		/// </summary>
		GalleryCategory ConstructPageCategory(DirectoryInfo dinfo, bool TopDirectoryOnly)
		{
			GalleryCategory category = null;
			Collection<IGalleryObject> galleryObjects = null;
			IGalleryObject obj = null;
			ZipFile zipFile = null;
			int PreviewFileIndex = -1;
			ProntoType prontotype;

			SearchOption searchOption = SearchOption.AllDirectories;

			if(TopDirectoryOnly)
			{
				searchOption = SearchOption.TopDirectoryOnly;
			}

			FileInfo[] fi = dinfo.GetFiles("*.xgf", searchOption);

			if(fi.Length > 0)
			{
				category = new GalleryCategory();
				category.CategoryFolderPath = dinfo.FullName;

				if(!TopDirectoryOnly)
				{
					category.CategoryName = dinfo.Name;
				}
				else
				{
					category.CategoryName = "Miscellaneous";
				}

				galleryObjects = new Collection<IGalleryObject>();
				category.GalleryObjects = galleryObjects;

				foreach(FileInfo file in fi)
				{
					try
					{
						FileSearch(zipFile, file, out PreviewFileIndex, out prontotype);
						if(PreviewFileIndex != -1)
						{
							obj = new GalleryPage(file.DirectoryName, file.FullName, file.Name, PreviewFileIndex, prontotype);
							if(obj != null)
							{
								galleryObjects.Add(obj);
							}
						}
						if(zipFile != null)
						{
							zipFile.Close();
						}
					}
					catch(ZipException ex)
					{
						string ErrorMessage = ex.Message; //place holder for debug log
					}
				}

				category.SortedList = new Collection<int>();

				for(int i = 0; i < galleryObjects.Count; i++)
				{
					category.SortedList.Add(i);
				}
			}
			return (category);
		}

		/// <summary>
		/// Builds the Pages item: subfolder categories first, then "Miscellaneous", then one
		/// selection entry.
		/// </summary>
		void ConstructPageObjects(GalleryItemType type, DirectoryInfo dInfo)
		{
			Collection<GalleryCategory> categories = new Collection<GalleryCategory>();
			GalleryItem item = new GalleryItem();

			item.ItemType = type;
			item.GalleryCategories = categories;

			if(galleryitems == null)
			{
				galleryitems = new Collection<GalleryItem>();
			}
			galleryitems.Add(item);

			DirectoryInfo[] folders = dInfo.GetDirectories("*", SearchOption.TopDirectoryOnly);

			GalleryCategory category;

			for(int nfolder = 0; nfolder < folders.GetLength(0); nfolder++)
			{
				category = ConstructPageCategory(folders[nfolder], false);
				if(category != null)
				{
					categories.Add(category);
				}
			}

			category = ConstructPageCategory(dInfo, true);

			if(category != null)
			{
				categories.Add(category);
			}

			if(categories.Count > 0)
			{
				selectedcategories.Add(0);
			}
			else
			{
				selectedcategories.Add(-1);
			}
		}

		/// <summary>
		/// Opens the archive, looks up "preview.png" ignoring case, reads the archive comment and
		/// closes the archive before the comment is parsed. The zipFile parameter is a by-value
		/// copy, so the archive opened here never reaches the caller. A file that is not a valid
		/// zip makes the ZipFile constructor throw, and the caller skips that file.
		/// </summary>
		void FileSearch(ZipFile zipFile, FileInfo file,  out int PreviewFileIndex, out ProntoType prontotype)
		{
			zipFile = new ZipFile(file.FullName);
			PreviewFileIndex = zipFile.FindEntry("preview.png", true);

			string fileComment = zipFile.ZipFileComment.ToString();
			zipFile.Close();

			prontotype = GetProntoType(fileComment);
		}

		/// <summary>
		/// Reads the item type from the archive comment: the comment is split into lines and each
		/// line into key and value at its first colon. The key must be exactly "Type", with no
		/// trimming and with case respected, and the value must equal one of the listed strings.
		/// For example, "Name:x\nType:9400" gives TSU9400. A later "Type" line overrides an earlier
		/// one, and no match leaves ProntoType.Unknown.
		/// </summary>
		static ProntoType GetProntoType(string filecomments)
		{
			ProntoType type = ProntoType.Unknown;
			string[] separator = new string[] { "\n", "\r\n" };

			char[] introseparator = new char[] { ':' };
			// "\r\n" is a separator as well as "\n", so Windows line endings leave no trailing
			// carriage return on the values.
			string[] items = filecomments.Split(separator, StringSplitOptions.RemoveEmptyEntries);
			for (int nitem = 0; nitem < items.Length; nitem++)
			{
				string[] kvpairs = items[nitem].Split(introseparator, 2, StringSplitOptions.None);
				if (kvpairs[0].CompareTo("Type") == 0)
				{
					if (kvpairs[1].Equals("9600"))
						type = ProntoType.TSU9600;
					else if (kvpairs[1].Equals("9400"))
						type = ProntoType.TSU9400;
					else if (kvpairs[1].Equals("9800"))
						type = ProntoType.TSU9800;
					else if (kvpairs[1].Equals("9300"))
						type = ProntoType.TSU9300;
					else if (kvpairs[1].Equals("9001"))
						type = ProntoType.RC9001;
					else if (kvpairs[1].Equals(Project.GetStringFromProntoType(ProntoType.TSW9500)))
						type = ProntoType.TSW9500;
				}
			}
			return type;
		}
		#endregion

		/// <summary>
		/// Rebuilds galleryitems from the top-level folders of GalleryFolderPath.
		/// selectedcategories is appended to but not cleared here, so it must be empty on entry for
		/// the two lists to stay aligned; Refresh clears it before calling this method.
		/// </summary>
		public void PopulateGalleryFiles()
		{
			bool page = false; ;
			bool activity = false;
			bool background = false;
			bool button = false;
			bool channelIcon = false;
			bool panel = false;

			// With no path set, the model is left exactly as it was.
			if(String.IsNullOrEmpty(GalleryFolderPath))
			{
				return;
			}

			DirectoryInfo galleryroot = new DirectoryInfo(GalleryFolderPath);

			try
			{
				StringEnum itemtype = new StringEnum(typeof(GalleryItemType));

				// This listing throws DirectoryNotFoundException for a missing root before
				// galleryitems is replaced, so in that case the previous collection stays in
				// place, and the catch at the end ignores the exception.
				DirectoryInfo[] folders = galleryroot.GetDirectories("*", SearchOption.TopDirectoryOnly);

				galleryitems = new Collection<GalleryItem>();

				for (int nfolder = 0; nfolder < folders.GetLength(0); nfolder++)
				{
					// Folder names are compared case-sensitively with the enum names, except
					// ChannelIcons, which is compared with its StringEnum string value. Folders
					// matching no type are ignored. Each match appends one GalleryItem and one
					// selectedcategories entry.
					if (folders[nfolder].Name.Equals(GalleryItemType.Activities.ToString()))
					{
						ConstructActivityObjects(GalleryItemType.Activities, folders[nfolder]);
						activity = true;
					}
					else if (folders[nfolder].Name.Equals(GalleryItemType.Backgrounds.ToString()))
					{
						ConstructBackgroundObjects(GalleryItemType.Backgrounds, folders[nfolder]);
						background = true;
					}
					else if(folders[nfolder].Name.Equals(GalleryItemType.Buttons.ToString()))
					{
						ConstructButtonObjects(GalleryItemType.Buttons, folders[nfolder]);
						button = true;
					}
					else if(folders[nfolder].Name.Equals(itemtype.GetStringValue(GalleryItemType.ChannelIcons.ToString())))
					{
						ConstructChannelIconObjects(GalleryItemType.ChannelIcons, folders[nfolder]);
						channelIcon = true;
					}
					else if(folders[nfolder].Name.Equals(GalleryItemType.Images.ToString()))
					{
						ConstructPanelObjects(GalleryItemType.Images, folders[nfolder]);
						panel = true;
					}
					else if(folders[nfolder].Name.Equals(GalleryItemType.Pages.ToString()))
					{
						ConstructPageObjects(GalleryItemType.Pages, folders[nfolder]);
						page = true;
					}
				}

				GalleryItem item = null;
				GalleryItemType lastItemPopulated = GalleryItemType.None;

				// Chooses which item becomes current, by fixed priority among the types found:
				// Buttons, then ChannelIcons, Images, Backgrounds, Pages and finally Activities.
				// With none found it stays None, and CurrentGalleryItemIndex keeps its old value.
				if (button)
					lastItemPopulated = GalleryItemType.Buttons;
				else if (channelIcon)
					lastItemPopulated = GalleryItemType.ChannelIcons;
				else if (panel)
					lastItemPopulated = GalleryItemType.Images;
				else if (background)
					lastItemPopulated = GalleryItemType.Backgrounds;
				else if (page)
					lastItemPopulated = GalleryItemType.Pages;
				else if (activity)
					lastItemPopulated = GalleryItemType.Activities;

				//CurrentGalleryItemIndex should get shown in Gallery, populate it as current and show the correct items of last gallery populated
				for (int nindex = 0; nindex < galleryitems.Count; nindex++)
				{
					// The scan makes at most one item per type, so at most one index matches here.
					item = galleryitems[nindex];
					if (item.ItemType == lastItemPopulated)
					{
						CurrentGalleryItemIndex = nindex;
					}
				}
			}
			catch(DirectoryNotFoundException n)
			{
				//Ignore - No Gallery Directory
			}
		}

		/// <summary>
		/// Runs CollectperItem for each item index; the obj argument itself is not read.
		/// </summary>
		void GetFileAttributes(Object obj)
		{
			for(int item = 0; item < galleryitems.Count; item++)
			{
				CollectperItem(item);
			}
		}

		/// <summary>
		/// obj must be a boxed int index into galleryitems, or the unboxing cast throws. Reading
		/// NormalImage and ImageSize on every GalleryObjectBase loads them ahead of use; objects of
		/// other types are skipped.
		/// </summary>
		void CollectperItem(Object obj)
		{
			GalleryItem item = null;
			GalleryCategory category = null;
			GalleryObjectBase galleryobject = null;

			int itemindex = (int)obj;

			item = galleryitems[itemindex];

			for(int cindex = 0; cindex < item.GalleryCategories.Count; cindex++)
			{
				category = item.GalleryCategories[cindex];

				for(int oindex = 0; oindex < category.GalleryObjects.Count; oindex++)
				{
					galleryobject = category.GalleryObjects[oindex] as GalleryObjectBase;
					if(galleryobject != null)
					{
						// We need to make this object cache the images as it will be used readily
						Image image = galleryobject.NormalImage;
						Size size = galleryobject.ImageSize;
					}
				}
			}
		}

		/// <summary>
		/// One row per item in galleryitems order: the first entry is the StringEnum display string
		/// of the item type, and the rest are its category names in category order. Column k of a
		/// row therefore maps to category index k - 1; for Buttons with categories A and
		/// Miscellaneous, the row is the type string followed by "A" and "Miscellaneous". Returns
		/// null before the first scan.
		/// </summary>
		public Collection<System.Collections.Specialized.StringCollection> GetItems()
		{
			if(galleryitems == null)
			{
				return null;
			}

			StringEnum itemtype = new StringEnum(typeof(GalleryItemType));
			Collection<System.Collections.Specialized.StringCollection> items = new Collection<System.Collections.Specialized.StringCollection>();

			for(int nRow = 0; nRow < galleryitems.Count; nRow++)
			{
				System.Collections.Specialized.StringCollection columns = new System.Collections.Specialized.StringCollection();
				columns.Add(itemtype.GetStringValue(galleryitems[nRow].ItemType.ToString()));

				for(int column = 0; column < galleryitems[nRow].GalleryCategories.Count; column++)
				{
					columns.Add(galleryitems[nRow].GalleryCategories[column].CategoryName);
				}
				items.Add(columns);
			}
			return (items);
		}

		/// <summary>
		/// Registration uses +=, so registering the same delegate twice makes it run twice on each
		/// refresh; nothing here removes a registration.
		/// </summary>
		public void RegisterGalleryRefresh(RefreshGalleryDelegate refreshme)
		{
			RefreshGallery += refreshme;
		}

		public void Refresh()
		{
			if(galleryitems != null)
			{
				// Both collections are cleared so PopulateGalleryFiles rebuilds them index-aligned.
				galleryitems.Clear();
			}
			// selectedcategories is cleared even when galleryitems is still null, so the scan
			// always starts with both lists empty.
			selectedcategories.Clear();

			PopulateGalleryFiles();

			// The delegates run even when PopulateGalleryFiles returned early, so views redraw
			// against whatever model remains.
			if(RefreshGallery != null)
			{
				RefreshGallery();
			}
		}

		/// <summary>
		/// Refreshes one category by name, or loads a whole item type that was not loaded yet. When
		/// the type is missing from galleryitems and its folder exists, the full item is built and
		/// appended together with its selection entry. When the type is loaded, the category named
		/// categoryName is rebuilt from its CategoryFolderPath and replaces the old one at the same
		/// index. The refresh delegates run at the end unless an early return happens.
		/// </summary>
		public void RefreshCategory(GalleryItemType type, string categoryName)
		{
			GalleryItem galleryItem = null;
			Collection<GalleryCategory> galleryCategories = null;
			int catindex = -1;
			DirectoryInfo root = null;
			GalleryCategory oldCategory = null;

			if (galleryitems != null)
			{
				for (int nitem = 0; nitem < galleryitems.Count; nitem++)
				{
					// No break here, so if two items shared a type the last one would win; a
					// normal scan makes only one per type.
					if (galleryitems[nitem].ItemType == type)
					{
						galleryItem = galleryitems[nitem];
						galleryCategories = galleryItem.GalleryCategories;
					}
				}
			}

			if (galleryItem == null)
			{
				StringBuilder path = new StringBuilder();
				path.Append(GalleryFolderPath);
				path.Append(Path.DirectorySeparatorChar);
				path.Append(type.ToString());

				string itempath = path.ToString();

				// A type whose folder does not exist leaves the model untouched and does not
				// invoke the refresh delegates.
				if (!Directory.Exists(itempath))
				{
					// Nothing to do
					return;
				}

				try
				{
					root = new DirectoryInfo(itempath);
				}
				catch (Exception)
				{
					return;
				}
				finally
				{
					// Appends the new GalleryItem and its selection entry at the end of both
					// lists. catindex stays -1 on this path, so the single-category rebuild below
					// is skipped.
					switch (type)
					{
						case GalleryItemType.Activities:
							ConstructActivityObjects(type, root);
							break;
						case GalleryItemType.Backgrounds:
							ConstructBackgroundObjects(type, root);
							break;
						case GalleryItemType.Buttons:
							ConstructButtonObjects(type, root);
							break;
						case GalleryItemType.ChannelIcons:
							ConstructChannelIconObjects(type, root);
							break;
						case GalleryItemType.Images:
							ConstructPanelObjects(type, root);
							break;
						case GalleryItemType.Pages:
							ConstructPageObjects(type, root);
							break;
					}
				}
			}
			else if (galleryItem != null && galleryCategories != null)
			{
				for (int ncategory = 0; ncategory < galleryCategories.Count; ncategory++)
				{
					// Names are compared exactly; with duplicate names, the last match is the one
					// rebuilt.
					if (galleryCategories[ncategory].CategoryName == categoryName)
					{
						catindex = ncategory;
						oldCategory = galleryCategories[ncategory];
						root = new DirectoryInfo(galleryCategories[ncategory].CategoryFolderPath);
					}
				}
			}

			// The rebuild always uses a named-category scan over all nested folders of the stored
			// path.
			if (catindex >= 0)
			{
				GalleryCategory category = null;
				switch (galleryItem.ItemType)
				{ 
					case GalleryItemType.Activities:
						category = ConstructActivityCategory(root, false);
						break;
					case GalleryItemType.Backgrounds:
						category = ConstructBackgroundCategory(root, false);
						break;
					case GalleryItemType.Buttons:
						category = ConstructButtonCategory(root, false);
						break;
					case GalleryItemType.ChannelIcons:
						category = ConstructChannelIconCategory(root, false);
						break;
					case GalleryItemType.Images:
						category = ConstructPanelCategory(root, false);
						break;
					case GalleryItemType.Pages:
						category = ConstructPageCategory(root, false);
						break;
				}

				// A null result, meaning the folder now has no matching files, leaves the old
				// category in place unchanged.
				if (category != null)
				{
					// Preserve last sorted selected index
					string objectName = "";

					// The new category starts with load-order SortedList and an empty SortType, so
					// the previous sort is not re-applied; the next Sort call with the same key
					// sorts again. The selection is restored by matching on Label. Any exception
					// while restoring falls back to position 0, and the finally always swaps in
					// the new category.
					try
					{
						//Get IGalleryObject of Selected Item of objectname to be used to search in category GalleryObjects of "category" created after clearing of selected category
						//"category" will have different GalleryObjects than category which was cleared
						//Set selected index to selected object

						if (oldCategory.GalleryObjects != null)
						{
							int oldCatGalObjsCnt = oldCategory.GalleryObjects.Count;
							objectName = oldCategory.GalleryObjects[oldCategory.SortedListIndex].Label;
							// The old object list is emptied, so any caller still holding the old
							// GalleryObjects collection sees it as empty.
							oldCategory.GalleryObjects.Clear();
						}

						for (int nitem = 0; nitem < category.GalleryObjects.Count; nitem++)
						{
							if (category.GalleryObjects[nitem].Label == objectName)
							{
								category.SortedListIndex = oldCategory.SortedList[nitem];
							}
						}
					}
					catch
					{
						category.SortedListIndex = 0;
					}
					finally
					{
						galleryItem.GalleryCategories[catindex] = category;
					}
				}
			}

			if (RefreshGallery != null)
			{
				RefreshGallery();
			}

		}

		/// <summary>
		/// Rebuilds the selected category from its own folder and swaps it in at the same index.
		/// The new category restarts with load order, no sort key and position 0. If the rebuild
		/// finds no matching files, the old category stays. The refresh delegates run even when
		/// there is no current category.
		/// </summary>
		public void RefreshCurrentCategory()
		{
			if (CurrentGalleryCategory != null)
			{
				DirectoryInfo categoryRoot = new DirectoryInfo(CurrentGalleryCategory.CategoryFolderPath);
				if (CurrentGalleryItem != null && CurrentCategoryIndex >= 0 && CurrentGalleryItem.GalleryCategories != null
					&& CurrentGalleryItem.GalleryCategories.Count > CurrentCategoryIndex)
				{
					GalleryCategory category = null;
					switch (CurrentGalleryItem.ItemType)
					{
						case GalleryItemType.Activities:
							category = ConstructActivityCategory(categoryRoot, false);
							break;
						case GalleryItemType.Backgrounds:
							category = ConstructBackgroundCategory(categoryRoot, false);
							break;
						case GalleryItemType.Buttons:
							category = ConstructButtonCategory(categoryRoot, false);
							break;
						case GalleryItemType.ChannelIcons:
							category = ConstructChannelIconCategory(categoryRoot, false);
							break;
						case GalleryItemType.Images:
							category = ConstructPanelCategory(categoryRoot, false);
							break;
						case GalleryItemType.Pages:
							category = ConstructPageCategory(categoryRoot, false);
							break;
					}
					if (category != null)
					{
						GalleryCategory currentCategory = CurrentGalleryItem.GalleryCategories[CurrentCategoryIndex];
						if (currentCategory.GalleryObjects != null)
						{
							// The old list is cleared before the swap, so views holding the
							// previous collection see no stale objects.
							currentCategory.GalleryObjects.Clear();
						}
						CurrentGalleryItem.GalleryCategories[CurrentCategoryIndex] = category;
					}
				}
			}

			if (RefreshGallery != null)
			{
				RefreshGallery();
			}

		}

		/// <summary>
		/// Records the object at GalleryObjects[sortedindex] as the default for its type. The index
		/// is used directly on GalleryObjects, not through SortedList, and GetDefaultItem reads it
		/// back the same way. Buttons and panels store both the file path, which is saved to
		/// configuration, and a cached object; backgrounds store only the path. Both indices are
		/// recorded on the current item for any GalleryObjectBase.
		/// </summary>
		public void SetDefaultItem(int sortedindex)
		{
			GalleryObjectBase obj = null;

			if(CurrentGalleryCategory != null && CurrentGalleryCategory.GalleryObjects.Count > sortedindex)
			{
				obj = CurrentGalleryCategory.GalleryObjects[sortedindex] as GalleryObjectBase;
				if(obj != null)
				{
					if(obj is GalleryButton)
					{
						DefaultButton = obj.ImageFile;
						defaultGalleryButton = obj as GalleryButton;
					}
					else if(obj is GalleryPanel)
					{
						DefaultPanel = obj.ImageFile;
						defaultGalleryPanel = obj as GalleryPanel;
					}
					else if(obj is GalleryBackground)
					{
						DefaultBackground = obj.ImageFile;
					}
					CurrentGalleryItem.DefaultCategoryIndex = CurrentCategoryIndex;
					CurrentGalleryItem.DefaultSortedIndex = sortedindex;
				}
			}
		}

		/// <summary>
		/// Looks up the default for the current item's type, or gives null before a scan.
		/// </summary>
		public IGalleryObject GetDefaultItem()
		{
			if (CurrentGalleryItem != null)
			{
				return GetDefaultItem(CurrentGalleryItem.ItemType);
			}
			else
			{
				return null;
			}
		}
		
		//Default is for Button and Panel since they are solely used as parent
		public IGalleryObject GetDefaultItem(GalleryItemType type)
		{
			// The recorded indices win. Without them, the stored file path is matched against
			// every object of the item, category by category, in display order, and the first
			// object whose ImageFile equals the path exactly (ordinal, case-sensitive) is
			// returned. Returns null before a scan or when no object matches.
			if (galleryitems == null)
			{
				return null;
			}

			GalleryItem item = null;

			// Stops at the first item of the requested type.
			for (int nItem = 0; nItem < galleryitems.Count; nItem++)
			{
				item = galleryitems[nItem];
				if (item != null && item.ItemType == type)
				{
					break;
				}
			}

			if (item == null)
			{
				return null;
			}

			int DefaultCategoryIdx = item.DefaultCategoryIndex;
			int DefaultSortedIndex = item.DefaultSortedIndex;
			GalleryCategory category = null;

			// Both indices are set together by SetDefaultItem and reset together by the ReSet*
			// methods; only ReEvaluate* change DefaultSortedIndex alone.
			if (DefaultCategoryIdx != -1 && DefaultSortedIndex != -1)
			{
				category = item.GalleryCategories[DefaultCategoryIdx];
				IGalleryObject defaultItem = category.GalleryObjects[item.DefaultSortedIndex];
				return defaultItem;
			}
			else
			{
				string defaultFileLocation = "";

				if (type == GalleryItemType.Buttons)
				{
					if (String.IsNullOrEmpty(DefaultButton))
					{
						return null;
					}
					defaultFileLocation = DefaultButton;
				}
				else if (type == GalleryItemType.Images)
				{
					if (String.IsNullOrEmpty(DefaultPanel))
					{
						return null;
					}
					defaultFileLocation = DefaultPanel;
				}

				GalleryObjectBase defaultObject = null;

				for (int categorycount = 0; categorycount < item.GalleryCategories.Count; categorycount++)
				{
					category = item.GalleryCategories[categorycount];

					// Walking SortedList means that when two objects share the path, the one
					// earlier in display order is returned.
					for (int cat = 0; cat < category.SortedList.Count; cat++)
					{
						defaultObject = category.GalleryObjects[category.SortedList[cat]] as GalleryObjectBase;
						if (defaultObject.ImageFile.Equals(defaultFileLocation))
						{
							return defaultObject;
						}
					}
				}

			}
			return null;
		}

		/// <summary>
		/// The object cached by SetDefaultItem is returned first; only ReSetDefaultButton clears
		/// that cache, and Refresh leaves it alone. Otherwise the default is resolved through
		/// GetDefaultItem, and anything that is not a GalleryButton becomes null.
		/// </summary>
		public GalleryButton GetDefaultGalleryButton()
		{
			if (defaultGalleryButton != null)
			{
				return defaultGalleryButton;
			}

			IGalleryObject defaultObj = GetDefaultItem(GalleryItemType.Buttons);

			return defaultObj as GalleryButton;
		}

		/// <summary>
		/// Same lookup as GetDefaultGalleryButton for the Images item, using the panel cache that
		/// ReSetDefaultPanel clears.
		/// </summary>
		public GalleryPanel GetDefaultGalleryPanel()
		{
			if (defaultGalleryPanel != null)
			{
				return defaultGalleryPanel;
			}

			IGalleryObject defaultObj = GetDefaultItem(GalleryItemType.Images);

			return defaultObj as GalleryPanel;
		}

		/// <summary>
		/// Drops the cached button and the recorded indices, but keeps the DefaultButton path, so
		/// later lookups fall back to matching that path.
		/// </summary>
		public void ReSetDefaultButton()
		{
			defaultGalleryButton = null;

			if (galleryitems == null)
				return;

			GalleryItem button = null;

			for (int nItem = 0; nItem < galleryitems.Count; nItem++)
			{
				button = galleryitems[nItem];
				if (button != null && button.ItemType == GalleryItemType.Buttons)
				{
					break;
				}
			}

			if (button == null)
				return;

			button.DefaultCategoryIndex = -1;
			button.DefaultSortedIndex = -1;
		}

		/// <summary>
		/// Panel counterpart of ReSetDefaultButton; the local named button holds the Images item,
		/// and the DefaultPanel path is kept.
		/// </summary>
		public void ReSetDefaultPanel()
		{
			defaultGalleryPanel = null;

			if (galleryitems == null)
				return;

			GalleryItem button = null;

			for (int nItem = 0; nItem < galleryitems.Count; nItem++)
			{
				button = galleryitems[nItem];
				if (button != null && button.ItemType == GalleryItemType.Images)
				{
					break;
				}
			}

			if (button == null)
				return;

			button.DefaultCategoryIndex = -1;
			button.DefaultSortedIndex = -1;
		}

		/// <summary>
		/// Keeps the recorded default index pointing at the same object after the object at
		/// deletedIndex is removed. With the default at 5, deleting 2 moves it to 4, while deleting
		/// 5 or 7 leaves it at 5. When no default is recorded (-1), any non-negative index returns
		/// early. Only DefaultSortedIndex is adjusted; the category index is left as it is.
		/// </summary>
		public void ReEvaluateDefaultButton(int deletedIndex)
		{
			if (galleryitems == null)
				return;

			GalleryItem button = null;

			for (int nItem = 0; nItem < galleryitems.Count; nItem++)
			{
				button = galleryitems[nItem];
				if (button != null && button.ItemType == GalleryItemType.Buttons)
				{
					break;
				}
			}

			if (button == null)
				return;

			if (deletedIndex >= button.DefaultSortedIndex)
				return;
			else
			{
				button.DefaultSortedIndex -= 1;
			}

		}

		/// <summary>
		/// Same shift as ReEvaluateDefaultButton, applied to the Images item's recorded default.
		/// </summary>
		public void ReEvaluateDefaultPanel(int deletedIndex)
		{
			if (galleryitems == null)
				return;

			GalleryItem button = null;

			for (int nItem = 0; nItem < galleryitems.Count; nItem++)
			{
				button = galleryitems[nItem];
				if (button != null && button.ItemType == GalleryItemType.Images)
				{
					break;
				}
			}

			if (button == null)
				return;

			if (deletedIndex >= button.DefaultSortedIndex)
				return;
			else
			{
				button.DefaultSortedIndex -= 1;
			}
		}
		
		#region Sorting
		/// <summary>
		/// Sets the sort key on the current item first, because Partition reads it from the item
		/// and not from the category. A category already sorted with this key, or an empty
		/// category, is left alone. Otherwise the selected object's GalleryObjects index is
		/// remembered, SortedList is sorted, and both positions move to wherever that object
		/// landed. For example, SortedList [0,1,2] with position 2 becoming [2,0,1] sets StartIndex
		/// and SortedListIndex to 0. galleryitems must already be loaded.
		/// </summary>
		public void Sort(string sort)
		{
			galleryitems[CurrentGalleryItemIndex].SortType = sort;

			if(CurrentGalleryCategory != null && !CurrentGalleryCategory.SortType.Equals(sort))
			{
				if(CurrentGalleryCategory.SortedList.Count > 0)
				{
					CurrentGalleryCategory.SortType = sort;

					int OldActualItemIndex = CurrentGalleryCategory.SortedList[CurrentGalleryCategory.SortedListIndex];

					Mysort(CurrentGalleryCategory.GalleryObjects, CurrentGalleryCategory.SortedList);

					for(int nIndex = 0; nIndex < CurrentGalleryCategory.SortedList.Count; nIndex++)
					{
						if(CurrentGalleryCategory.SortedList[nIndex] == OldActualItemIndex)
						{
							CurrentGalleryCategory.StartIndex = nIndex;
							CurrentGalleryCategory.SortedListIndex = nIndex;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Sorts the whole range; an empty collection gives an upper bound of -1, and the range
		/// check in QuicksortCollection makes that a no-op.
		/// </summary>
		void Mysort(Collection<IGalleryObject> objectcollection, Collection<int> displaycollection)
		{
				QuicksortCollection(objectcollection, 0, objectcollection.Count - 1, displaycollection);
		}

		/// <summary>
		/// Recursive quicksort over positions nLower..nUpper of SortedList; ranges of zero or one
		/// element return at once.
		/// </summary>
		void QuicksortCollection(Collection<IGalleryObject> galleryobjects, int nLower, int nUpper, Collection<int> sortedlist)
		{
			if(nLower < nUpper)
			{
				int nPivot = Partition(galleryobjects, nLower, nUpper, sortedlist);
				QuicksortCollection(galleryobjects, nLower, nPivot - 1, sortedlist);
				QuicksortCollection(galleryobjects, nPivot + 1, nUpper, sortedlist);
			}
		}

		/// <summary>
		/// Uses the object at position nLower as pivot and moves SortedList entries so that entries
		/// not greater than the pivot end up left of it and greater ones right; GalleryObjects
		/// itself never changes. The pivot is swapped into nRight, whose position is returned. For
		/// labels [C,A,D,B]: D and B are swapped, giving [C,A,B,D]; then C swaps with position 2,
		/// giving [B,A,C,D], and 2 is returned. Pivot values live in the shared fields dimPivot,
		/// typePivot and labPivot.
		/// </summary>
		int Partition(Collection<IGalleryObject> galleryobjects, int nLower, int nUpper, Collection<int> sortedlist)
		{
			int nLeft = nLower + 1;
			int nRight = nUpper;
			dimPivot = (galleryobjects[sortedlist[nLower]] as GalleryObjectBase).ImageSize.Width;
			typePivot = (galleryobjects[sortedlist[nLower]] as GalleryObjectBase).ProntoType;
			labPivot = galleryobjects[sortedlist[nLower]].Label;
			int sTemp;

			ResourceManager rm = Program.RM;

			while(nLeft <= nRight)
			{
				// The sort keys are compared with strings from the resource manager, so callers of
				// Sort must pass those same resource values. Labels use String.CompareTo, which
				// compares with the current culture.
				if (galleryitems[CurrentGalleryItemIndex].SortType.Equals(rm.GetString("GallerySortOrderAlphabetic")))
				{
					while (nLeft <= nRight && galleryobjects[sortedlist[nLeft]].Label.CompareTo(labPivot) <= 0)
					{
						nLeft++;
					}

					while (nLeft <= nRight && galleryobjects[sortedlist[nRight]].Label.CompareTo(labPivot) > 0)
					{
						nRight--;
					}
				}
				else if (galleryitems[CurrentGalleryItemIndex].SortType.Equals(rm.GetString("GallerySortOrderWidth")))
				{
					// Ordering by width reads ImageSize, which can load the image of each object
					// it touches.
					while (nLeft <= nRight)
					{
						Size sz = (galleryobjects[sortedlist[nLeft]] as GalleryObjectBase).ImageSize;
						if (sz.Width <= dimPivot) { nLeft++; } else { break; }
					}

					while (nLeft <= nRight)
					{
						if ((galleryobjects[sortedlist[nRight]] as GalleryObjectBase).ImageSize.Width > dimPivot)
						{
							nRight--;
						}
						else
						{
							break;
						}
					}
				}
				else if (galleryitems[CurrentGalleryItemIndex].SortType.Equals(rm.GetString("GallerySortOrderProntoType")))
				{
					// Orders by each object's ProntoType value with CompareTo against typePivot,
					// so objects sharing the pivot's type stay on the left side.
					while (nLeft <= nRight && (galleryobjects[sortedlist[nLeft]] as GalleryObjectBase).ProntoType.CompareTo(typePivot) <= 0)
					{
						nLeft++;
					}

					while (nLeft <= nRight && (galleryobjects[sortedlist[nRight]] as GalleryObjectBase).ProntoType.CompareTo(typePivot) > 0)
					{
						nRight--;
					}
				}

				// After the two scans, nLeft sits on an entry greater than the pivot and nRight on
				// one not greater; swapping them and stepping both inward continues the partition.
				if (nLeft < nRight)
				{
					sTemp = sortedlist[nLeft];
					sortedlist[nLeft] = sortedlist[nRight];
					sortedlist[nRight] = sTemp;
					nLeft++;
					nRight--;
				}
			}

			{
				// Places the pivot at its final position, with everything at or left of nRight not
				// greater than it.
				sTemp = sortedlist[nLower];
				sortedlist[nLower] = sortedlist[nRight];
				sortedlist[nRight] = sTemp;
				labPivot = null;
				dimPivot = 0;
			}
			return (nRight);
		}
		#endregion

		#region Import Gallery

		/// <summary>
		/// Kind of GEF archive, decided from its archive comment by GetGalleryType; Unknown stops
		/// the import before anything changes.
		/// </summary>
		enum GalleryType
		{
			Unknown = 0,
			Db = 1,
			File = 2
		}

		/// <summary>
		/// Native import of an unzipped gallery into the gallery folder; strings are marshalled as
		/// Unicode, and the return value is false on failure.
		/// </summary>
		[DllImport("GalleryDbImport.dll", CharSet = CharSet.Unicode)]
		public static extern bool ImportGalleryFromGefDb(string inputGalleryDir, string outputGalleryDir, int fileCount);

		/// <summary>
		/// Polled by the import timer. ImportGefDbProgress maps the value onto the 40–100 part of
		/// the progress bar.
		/// </summary>
		[DllImport("GalleryDbImport.dll", CharSet = CharSet.Unicode)]
		public static extern int GetProgress();

		/// <summary>
		/// The workers are kept in fields because the zip and timer progress callbacks report
		/// through them; each is detached and nulled once its dialog closes.
		/// </summary>
		BackgroundWorker exportGallerybkgndWorker;

		BackgroundWorker importFromGefBkgndWorker;
		BackgroundWorker importFromGefDbBkgndWorker;

		/// <summary>
		/// Objects cached by SetDefaultItem for fast return from GetDefaultGalleryButton and
		/// GetDefaultGalleryPanel.
		/// </summary>
		GalleryButton defaultGalleryButton = null;
		GalleryPanel defaultGalleryPanel = null;

		/// <summary>
		/// Pivot values shared between Partition calls for the current partition step.
		/// </summary>
		string labPivot;
		int dimPivot;
		string typePivot;

		/// <summary>
		/// Shared by import and export. It is created before the worker starts, so the
		/// ProgressChanged handlers find it, and the completion handlers close it and set it back
		/// to null.
		/// </summary>
		ProgressDialog progressDialog = null;

		/// <summary>
		/// Lets the user pick a .gef file, checks its kind and runs the matching import on a
		/// BackgroundWorker while a modal progress dialog is shown. Replacing asks for
		/// confirmation, with No as the default button, and clears the three stored defaults once
		/// confirmed.
		/// </summary>
		public void ImportGallery(bool replaceGallery)
		{
			if (replaceGallery)
			{
				DialogResult btnRes = MessageBox.Show("Replacing the gallery will completely remove the existing gallery. Do you want to proceed?",
															 "Replace Gallery",
															 MessageBoxButtons.YesNo,
															 MessageBoxIcon.Warning,
															 MessageBoxDefaultButton.Button2);
				if (btnRes == DialogResult.No)
				{
					return;
				}

				// Clear out defaults data too.
				DefaultBackground = "";
				DefaultButton = "";
				DefaultPanel = "";
			}
			
			OpenFileDialog dlg = new OpenFileDialog();
			
			string GalleryInstallfolder = null;
			AppConfiguration.GetValue("GalleryImportFolder Path", out GalleryInstallfolder);
			
			dlg.InitialDirectory = GalleryInstallfolder;
			dlg.Filter = "Gallery Export Files (*.gef)|*.gef";
			DialogResult result = dlg.ShowDialog();

			if (result != DialogResult.OK)
			{
				return;
			}

			// The chosen file path is remembered in configuration and offered as the starting
			// folder on the next import.
			AppConfiguration.SetValue("GalleryImportFolder Path", dlg.FileName);

			// Determine what version of Gef file that it is
			GalleryType galleryType = GetGalleryType(dlg.FileName);

			// An unrecognised archive comment stops here, before any worker runs or any file is
			// touched.
			if (galleryType == GalleryType.Unknown)
			{
				MessageBox.Show("The selected GEF file is either invalid or corrupt and cannot be imported.",
					"Import Gallery", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			
			progressDialog = new ProgressDialog();

			progressDialog.Text = "Importing Gallery";

			// Create IO argument
			ImportGalleryArgs importArgs = new ImportGalleryArgs();
			importArgs.gefFilePath = dlg.FileName;
			importArgs.replaceGallery = replaceGallery;

			// File based gef
			if (galleryType == GalleryType.File)
			{
				// Initialize background worker
				importFromGefBkgndWorker = new BackgroundWorker();

				importFromGefBkgndWorker.WorkerReportsProgress = true;
				importFromGefBkgndWorker.DoWork += new DoWorkEventHandler(importFromGefBkgndWorker_DoWork);
				importFromGefBkgndWorker.ProgressChanged += new ProgressChangedEventHandler(importFromGefBkgndWorker_ProgressChanged);
				importFromGefBkgndWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(importFromGefBkgndWorker_RunWorkerCompleted);

				// RunWorkerAsync comes before ShowDialog. BackgroundWorker posts ProgressChanged
				// and RunWorkerCompleted to the UI message loop, so they run inside ShowDialog's
				// loop even when the work finishes quickly, and the completion handler's Close is
				// what ends ShowDialog.
				importFromGefBkgndWorker.RunWorkerAsync(importArgs);

				progressDialog.ShowDialog();

				// Detaching after the dialog returns means the handlers are removed only once the
				// work has finished.
				importFromGefBkgndWorker.DoWork -= new DoWorkEventHandler(importFromGefBkgndWorker_DoWork);
				importFromGefBkgndWorker.ProgressChanged -= new ProgressChangedEventHandler(importFromGefBkgndWorker_ProgressChanged);
				importFromGefBkgndWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(importFromGefBkgndWorker_RunWorkerCompleted);
				importFromGefBkgndWorker = null;
			}
			else if (galleryType == GalleryType.Db)
			{
				// Initialize background worker
				importFromGefDbBkgndWorker = new BackgroundWorker();

				importFromGefDbBkgndWorker.WorkerReportsProgress = true;
				importFromGefDbBkgndWorker.DoWork += new DoWorkEventHandler(importFromGefDbBkgndWorker_DoWork);
				importFromGefDbBkgndWorker.ProgressChanged += new ProgressChangedEventHandler(importFromGefDbBkgndWorker_ProgressChanged);
				importFromGefDbBkgndWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(importFromGefDbBkgndWorker_RunWorkerCompleted);

				importFromGefDbBkgndWorker.RunWorkerAsync(importArgs);

				progressDialog.ShowDialog();

				importFromGefDbBkgndWorker.DoWork -= new DoWorkEventHandler(importFromGefDbBkgndWorker_DoWork);
				importFromGefDbBkgndWorker.ProgressChanged -= new ProgressChangedEventHandler(importFromGefDbBkgndWorker_ProgressChanged);
				importFromGefDbBkgndWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(importFromGefDbBkgndWorker_RunWorkerCompleted);
				importFromGefDbBkgndWorker = null;
			}
		}

		/// <summary>
		/// Sets Normal attributes on the directory and on each entry directly inside it, then
		/// repeats for every subdirectory. An exception is written to the console and ends the
		/// processing of that subtree only, because each recursive call has its own catch.
		/// </summary>
		public static void RemoveReadOnly(string path) //path is the directory under which we want to delete files. Recursive function
		{
		    try
		    {
		        DirectoryInfo di = new DirectoryInfo(path);
		        di.Attributes = FileAttributes.Normal;
		        FileSystemInfo[] fsis = di.GetFileSystemInfos();
		        foreach (FileSystemInfo fsi in fsis)
		        {
		            fsi.Attributes = FileAttributes.Normal;
		        }
		        DirectoryInfo[] dis = di.GetDirectories();
		        foreach (DirectoryInfo subdi in dis)
		        {
		        	RemoveReadOnly(subdi.FullName);
		        }
		    }

			catch (Exception e)
			{
			    Console.WriteLine(e.Message);
			}
		}

		/// <summary>
		/// Compares the whole archive comment exactly: "V_2_0_0_0" means a file-based archive that
		/// is unzipped straight into the gallery, and "V_1_0_0_0" means one that the native
		/// importer processes. Any other comment, including an empty one, is Unknown. ExportGallery
		/// passes the "V_2_0_0_0" marker to Zip.ZipFiles, and archives carrying that comment are
		/// imported here as File.
		/// </summary>
		static GalleryType GetGalleryType(string gefFilePath)
		{
			// Get zip comments
			string zipComment = Zip.GetZipComments(gefFilePath);

			if (zipComment == "V_2_0_0_0")
			{
				return GalleryType.File;
			}
			else if (zipComment == "V_1_0_0_0")
			{
				return GalleryType.Db;
			}

			return GalleryType.Unknown;
		}

		/// <summary>
		/// Unzips the archive into a temporary Gallery folder under the user profile and hands that
		/// folder to the native importer. Progress runs 0–40 during the unzip and 40–100 during the
		/// native import. The status object is placed in e.Result first, so the outer catch can
		/// mark it as failed; that catch logs any exception and keeps the worker from failing with
		/// an error.
		/// </summary>
		void importFromGefDbBkgndWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				GalleryImportExportStatus result = new GalleryImportExportStatus();
				e.Result = result;

				// Generate temporary location
				string userProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
				string gallerytemp = Path.Combine(userProfilePath, "Local Settings", "Temp", "Gallery");

				// Contents left from an earlier run are removed first, so the native importer only
				// sees this archive's files.
				if (Directory.Exists(gallerytemp))
				{
					try
					{
						// A delete failure other than UnauthorizedAccessException is caught by the
						// outer handler, which logs it and reports failure.
						Directory.Delete(gallerytemp, true);
					}
					catch (UnauthorizedAccessException)
					{
						// We can ignore especially, if Temp is not there we will create one
					}
				}

				// Try opening it...
				try
				{
					Directory.CreateDirectory(gallerytemp);
				}
				catch (Exception ex)
				{
					// These four kinds of error end the work with a failure message; the
					// completion handler shows it and skips Refresh.
					if (ex is UnauthorizedAccessException ||
						ex is DirectoryNotFoundException ||
						ex is PathTooLongException ||
						ex is IOException)
					{
						result.Result = false;
						result.ErrorMessage = "Failed to import the gallery as the system temporary location is not accessible. Please restart the system and try again.";
						return;
					}
				}

				/** Start the Unzipping **/
				ImportGalleryArgs importArgs = e.Argument as ImportGalleryArgs;

				string errorMsg = null;

				Zip.ZipProgress += new ZipProgressHandler(UnzipGefDbProgress);
				int fileCount = -1;
				// fileCount from the unzip is passed on to the native importer.
				ZipError error = Zip.UnzipFile(importArgs.gefFilePath, gallerytemp, out errorMsg, out fileCount);
				Zip.ZipProgress -= new ZipProgressHandler(UnzipGefDbProgress);

				// Any unzip error is returned before the gallery folder is emptied, so a bad
				// archive leaves the existing gallery untouched on this path.
				if (error != ZipError.Success)
				{
					result.Result = false;

					switch (error)
					{
						case ZipError.InputZipFileInaccessible:
							{
								result.ErrorMessage = "Failed to import the selected GEF file as it is either inaccessible or corrupt.";
								break;
							}
						case ZipError.OutputFolderInaccessible:
							{
								result.ErrorMessage = "Failed to import the selected GEF file as the installed gallery is either inaccessible or corrupt.";
								break;
							}
						default:
							{
								result.ErrorMessage = "Failed to import the selected GEF file.";
								break;
							}
					}
					return;
				}

				// Get gallery db folder				
				string gallerydb = null;
				AppConfiguration.GetValue("Gallery Path", out gallerydb);

				// Delete contents if to be replaced
				if (importArgs.replaceGallery)
				{
					// Removal of all gallery content
					try
					{
						// 1. Remove read only from all directories
						GalleryManager.RemoveReadOnly(gallerydb);

						// 2. Get all files and delete gef files
						string[] list = Directory.GetFiles(gallerydb, "*.*", SearchOption.AllDirectories);
						{
							for (int i = 0; i < list.Length; i++)
							{
								if (Path.GetExtension(list[i]) != ".gef")
								{
									File.Delete(list[i]);
								}
							}
						}

						// 3. Get all directories and delete them
						string[] dirs = Directory.GetDirectories(gallerydb);
						for (int i = 0; i < dirs.Length; i++)
						{
							if (Directory.GetFiles(dirs[i]).Length == 0)
								Directory.Delete(dirs[i], true);
						}
					}
					catch (Exception ex)
					{
						if (ex is UnauthorizedAccessException ||
                            ex is DirectoryNotFoundException ||
                            ex is PathTooLongException)
						{
						}
					}
				}

				// Set a timer call to report progress periodically...
				TimerCallback tcb = this.ImportGefDbProgress;
				// The first tick comes after 500 ms and then one every second, on a thread-pool
				// thread. ReportProgress can be called from there, and the timer is disposed once
				// the native call returns.
				System.Threading.Timer stateTimer = new System.Threading.Timer(tcb, null, 500, 1000);

				// Subsequent step is to import it to Gallery
				result.Result = ImportGalleryFromGefDb(gallerytemp, gallerydb, fileCount);
				if (!result.Result)
				{
					result.ErrorMessage = "Failed to import the selected GEF file as it is either inaccessible or corrupt.";
				}
				stateTimer.Dispose();
			}
			catch (Exception ex)
			{
				Log.Exception("Error when doing background work", ex);
				GalleryImportExportStatus failed = e.Result as GalleryImportExportStatus;
				if (failed != null)
				{
					failed.Result = false;
					failed.ErrorMessage = "Failed to import the selected GEF file.";
				}
			}
		}

		/// <summary>
		/// Scales unzip progress into the first 40 percent: 50 percent unzipped reports 20.
		/// </summary>
		void UnzipGefDbProgress(object sender, ProgressChangedEventArgs e)
		{
			// The unzip process only accounts for 40%
			int progress = (int)(e.ProgressPercentage * 0.4);
			importFromGefDbBkgndWorker.ReportProgress(progress, e.UserState);
		}

		/// <summary>
		/// A count of 50 reports 70; 0 reports nothing, so the bar holds at the unzip value until
		/// the native import starts counting.
		/// </summary>
		void ImportGefDbProgress(Object stateInfo)
		{
			int processedItems = GalleryManager.GetProgress();
			if (processedItems > 0)
			{
				// Ideally we need the count to be reported in a 
				// more reliable fashion i.e. through the library.
				// However, we need to take into account the files
				// that were removed after unzipping the gef.
				// 60 as the process accounts for the 60%.
				int progress = (int)(processedItems * 0.6) + 40;
				importFromGefDbBkgndWorker.ReportProgress(progress, null);
			}
		}

		/// <summary>
		/// Runs on the UI thread; values above 100 are asserted and not shown.
		/// </summary>
		void importFromGefDbBkgndWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			Log.Assert(progressDialog != null);

			if (e.ProgressPercentage > 100)
			{
				Log.Assert(false, "Progress percentage cannot be greater than 100");
			}
			else
			{
				string progress = String.Format("{0}% completed", e.ProgressPercentage);
				progressDialog.SetProgress(e.ProgressPercentage, progress);
			}
		}

		/// <summary>
		/// Shows 100 percent and waits 500 ms on the UI thread so the full bar is visible, then
		/// closes the dialog, which returns control to ImportGallery. On failure the message is
		/// shown and Refresh is skipped; on success Refresh rescans the gallery and notifies the
		/// views.
		/// </summary>
		void importFromGefDbBkgndWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			Log.Assert(progressDialog != null);

			string progress = String.Format("{0}% completed", 100);
			progressDialog.SetProgress(100, progress);
			System.Threading.Thread.Sleep(500);
			progressDialog.Close();
			progressDialog = null;

			GalleryImportExportStatus result = (GalleryImportExportStatus)e.Result;
			if (result != null)
			{
				if (!result.Result)
				{
					MessageBox.Show(result.ErrorMessage,
					"Import Gallery", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}

			Refresh();
		}

		/// <summary>
		/// Imports a file-based archive by unzipping it straight into the gallery folder. When
		/// replacing, the archive is tested before any deletion, so a corrupt file fails without
		/// removing the existing gallery. Deletion then keeps only .gef files and drops top-level
		/// folders left with no direct files. Unzip progress passes through unchanged.
		/// </summary>
		void importFromGefBkgndWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			GalleryImportExportStatus result = new GalleryImportExportStatus();
			e.Result = result;

			// Get gallery db folder
			string gallerydb = null;
			AppConfiguration.GetValue("Gallery Path", out gallerydb);

			ImportGalleryArgs importArgs = e.Argument as ImportGalleryArgs;

			// Delete contents if to be replaced
			if (importArgs.replaceGallery)
			{
				// The archive is tested before anything is removed from the gallery.
				bool archiveValid = false;
				ZipFile testZip = null;
				try
				{
					testZip = new ZipFile(importArgs.gefFilePath);
					// TestArchive(true) checks the contents as well as the headers; any exception
					// while opening or testing counts as invalid.
					archiveValid = testZip.TestArchive(true);
				}
				catch (Exception)
				{
				}
				finally
				{
					if (testZip != null)
						testZip.Close();
				}
				if (!archiveValid)
				{
					result.Result = false;
					result.ErrorMessage = "Failed to import the selected GEF file as it is either inaccessible or corrupt.";
					return;
				}

				// Removal of all gallery content
				try
				{
					// 1. Remove read only from all directories
					GalleryManager.RemoveReadOnly(gallerydb);

					// 2. Get all files and delete gef files
					string[] list = Directory.GetFiles(gallerydb, "*.*", SearchOption.AllDirectories);
					{
						for (int i = 0; i < list.Length; i++)
						{
							if (Path.GetExtension(list[i]) != ".gef")
							{
								File.Delete(list[i]);
							}
						}
					}

					// 3. Get all directories and delete them
					string[] dirs = Directory.GetDirectories(gallerydb);
					for (int i = 0; i < dirs.Length; i++)
					{
						if (Directory.GetFiles(dirs[i]).Length == 0)
							Directory.Delete(dirs[i], true);
					}
				}
				catch (Exception ex)
				{
					// Deletion errors are caught here, and the unzip below still runs.
					if (ex is UnauthorizedAccessException || ex is DirectoryNotFoundException || ex is PathTooLongException)
					{
					}
				}
			}

			// Unzip gef to gallery location
			string errorMsg = null;

			Zip.ZipProgress += new ZipProgressHandler(ImportGefProgress);
			int fileCount = -1;
			ZipError error = Zip.UnzipFile(importArgs.gefFilePath, gallerydb, out errorMsg, out fileCount);
			Zip.ZipProgress -= new ZipProgressHandler(ImportGefProgress);

			// Each ZipError value is turned into a message; the completion handler shows it, and
			// Refresh is skipped.
			if (error != ZipError.Success)
			{
				result.Result = false;
				switch (error)
				{
					case ZipError.InputZipFileInaccessible:
						{
							result.ErrorMessage = "Failed to import the selected GEF file as it is either inaccessible or corrupt.";
							break;
						}
					case ZipError.OutputFolderInaccessible:
						{
							result.ErrorMessage = "Failed to import the selected GEF file as the installed gallery is either inaccessible or corrupt.";
							break;
						}
					default:
						{
							result.ErrorMessage = "Failed to import the selected GEF file.";
							break;
						}
				}
			}
		}

		/// <summary>
		/// Forwards unzip progress unchanged, because the unzip is the whole of this import.
		/// </summary>
		void ImportGefProgress(object sender, ProgressChangedEventArgs e)
		{
			importFromGefBkgndWorker.ReportProgress(e.ProgressPercentage, e.UserState);
		}

		/// <summary>
		/// Runs on the UI thread, showing the percentage; values above 100 are asserted and not
		/// shown.
		/// </summary>
		void importFromGefBkgndWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			Log.Assert(progressDialog != null);

			if (e.ProgressPercentage > 100)
			{
				Log.Assert(false, "Progress percentage cannot be greater than 100");
			}
			else
			{
				string progress = String.Format("{0}% completed", e.ProgressPercentage);
				progressDialog.SetProgress(e.ProgressPercentage, progress);
			}
		}

		/// <summary>
		/// Same finishing sequence as the database import: 100 percent, a 500 ms pause, closing the
		/// dialog, then either the error message or Refresh.
		/// </summary>
		void importFromGefBkgndWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			Log.Assert(progressDialog != null);

			string progress = String.Format("{0}% completed", 100);
			progressDialog.SetProgress(100, progress);
			System.Threading.Thread.Sleep(500);
			progressDialog.Close();
			progressDialog = null;

			GalleryImportExportStatus result = (GalleryImportExportStatus)e.Result;
			if (result != null)
			{
							if (!result.Result)
			{
				MessageBox.Show(result.ErrorMessage,
				"Import Gallery", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			}

			Refresh();
		}

		/// <summary>
		/// Result of a worker run passed back through e.Result; it starts as success with no
		/// message, and the workers set Result to false and a message on failure.
		/// </summary>
		protected class GalleryImportExportStatus
		{
			#region Local Variables

			private bool result;
			private string errorMessage;

			#endregion

			#region Properties

			public bool Result
			{
				get { return result; }
				set { result = value; }
			}

			public string ErrorMessage
			{
				get { return errorMessage; }
				set{ errorMessage = value; }
			}

			#endregion

			#region Constructor

			public GalleryImportExportStatus()
			{
				result = true;
				errorMessage = null;
			}

			#endregion
		}

		#endregion
		
		#region Export Gallery

		/// <summary>
		/// Checks that the gallery exists, asks for a target .gef file, rejects a read-only target
		/// folder and one without enough free space, then zips on a BackgroundWorker behind a modal
		/// progress dialog. The export does not change the in-memory model, so no refresh follows.
		/// </summary>
		public void ExportGallery()
		{
			//Path to read Gallery
			string galleryFolder = null;
			AppConfiguration.GetValue("Gallery Path", out galleryFolder);

			//Check if gallery directory exists
			if (!Directory.Exists(galleryFolder))
			{
				MessageBox.Show("Gallery cannot be located or is corrupt. Please reinstall the application and try again.",
					"Export Gallery", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			string destinationFolder = null;

			SaveFileDialog dlg = new SaveFileDialog();

			dlg.InitialDirectory = Environment.SpecialFolder.MyComputer.ToString();
			dlg.DefaultExt = "gef";
			dlg.Filter = "Gallery Export Files (*.gef)|*.gef";
			dlg.FileName = "Gallery.gef";
			DialogResult result = dlg.ShowDialog();

			if (result != DialogResult.OK)
			{
				return;
			}

			destinationFolder = Path.GetDirectoryName(dlg.FileName);

			//Check if Directory is not Read-Only
			DirectoryInfo dirtoWrite = new DirectoryInfo(destinationFolder);
			// The test is equality, so only a folder whose attributes are exactly Directory plus
			// ReadOnly is rejected here.
			if (dirtoWrite.Attributes.Equals(FileAttributes.ReadOnly | FileAttributes.Directory))
			{
			    MessageBox.Show("The Gallery cannot be exported to the target folder as it is read-only.",
					"Export Gallery", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			//Check if destination folder has enough space for writing zip
			DirectoryInfo gallery = new DirectoryInfo(galleryFolder);

			// The uncompressed size of the whole gallery is used as the space needed. An exception
			// from DirSize propagates out of ExportGallery.
			long size = DirSize(gallery);

			DriveInfo[] info = DriveInfo.GetDrives();
			foreach(DriveInfo drive in info)
			{
				// Only a fixed drive whose root equals the target's root is checked; for example,
				// a 300 MB gallery with 200 MB free aborts. Other drive types skip this check,
				// leaving space problems to Zip.ZipFiles, which reports LowDiskSpace.
				if(drive.DriveType == DriveType.Fixed && drive.Name == Path.GetPathRoot(destinationFolder))
				{
					if(drive.TotalFreeSpace >= size)
						break;
					MessageBox.Show("The Gallery cannot be exported to the target folder as there is not enough free disk space.",
					"Export Gallery", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}

			progressDialog = new ProgressDialog();

			progressDialog.Text = "Exporting Gallery";

			exportGallerybkgndWorker = new BackgroundWorker();

			exportGallerybkgndWorker.WorkerReportsProgress = true;
			exportGallerybkgndWorker.DoWork += new DoWorkEventHandler(exportGallerybkgndWorker_DoWork);
			exportGallerybkgndWorker.ProgressChanged += new ProgressChangedEventHandler(exportGallerybkgndWorker_ProgressChanged);
			exportGallerybkgndWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(exportGallerybkgndWorker_RunWorkerCompleted);

			// The full file name from the dialog is the worker argument; DoWork names it
			// destFolder but passes it unchanged as the zip target.
			exportGallerybkgndWorker.RunWorkerAsync(dlg.FileName);

			progressDialog.ShowDialog();

			exportGallerybkgndWorker.DoWork -= new DoWorkEventHandler(exportGallerybkgndWorker_DoWork);
			exportGallerybkgndWorker.ProgressChanged -= new ProgressChangedEventHandler(exportGallerybkgndWorker_ProgressChanged);
			exportGallerybkgndWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(exportGallerybkgndWorker_RunWorkerCompleted);
			exportGallerybkgndWorker = null;
		}

		/// <summary>
		/// Zips the configured gallery folder into the chosen file with the "V_2_0_0_0" marker that
		/// GetGalleryType recognises as a file-based archive. Each ZipError value is turned into a
		/// user message for the completion handler.
		/// </summary>
		void exportGallerybkgndWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			GalleryImportExportStatus result = new GalleryImportExportStatus();
			e.Result = result;

			// Get gallery db folder
			string gallerydb = null;
			AppConfiguration.GetValue("Gallery Path", out gallerydb);

			string destFolder = e.Argument as string;

			Zip.ZipProgress += new ZipProgressHandler(ExportZipProgress);
			ZipError error = Zip.ZipFiles(gallerydb, destFolder, "V_2_0_0_0");
			Zip.ZipProgress -= new ZipProgressHandler(ExportZipProgress);

			if (error != ZipError.Success)
			{
				result.Result = false;
				switch(error)
				{
					case ZipError.InputFolderEmpty:
					{
						result.ErrorMessage = "The gallery is empty and cannot be exported. Please reinstall the application and try again.";
						break;
					}
					case ZipError.InputFolderInaccessible:
					{
						result.ErrorMessage = "The gallery cannot be accessed or is corrupt. Please reinstall the application and try again.";
						break;
					}
					case ZipError.OutputZipFileInaccessible:
					{
						result.ErrorMessage = "The target GEF file could not be written. Please select another location and try again.";
						break;
					}
					case ZipError.LowDiskSpace:
					{
						result.ErrorMessage = "There is insufficient disk space to write at the target location or " +
											  "\n the target location is not valid. Please select another location and try again."; 
						break;
					}
					default:
					{
						result.ErrorMessage = "Failed to export the gallery.";
						break;
					}
				}
			}
		}

		/// <summary>
		/// Forwards zip progress unchanged to the export worker.
		/// </summary>
		void ExportZipProgress(object sender, ProgressChangedEventArgs e)
		{
			exportGallerybkgndWorker.ReportProgress(e.ProgressPercentage, e.UserState);
		}

		/// <summary>
		/// Runs on the UI thread; values above 100 are asserted and not shown.
		/// </summary>
		void exportGallerybkgndWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			Log.Assert(progressDialog != null);

			if (e.ProgressPercentage > 100)
			{
				Log.Assert(false, "Progress percentage cannot be greater than 100");
			}
			else
			{
				string progress = String.Format("{0}% completed", e.ProgressPercentage);
				progressDialog.SetProgress(e.ProgressPercentage, progress);
			}
		}

		/// <summary>
		/// Shows 100 percent, pauses 500 ms, closes the dialog and shows an error only when the
		/// export failed.
		/// </summary>
		void exportGallerybkgndWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			Log.Assert(progressDialog != null);

			string progress = String.Format("{0}% completed", 100);
			progressDialog.SetProgress(100, progress);
			System.Threading.Thread.Sleep(500);
			progressDialog.Close();
			progressDialog = null;

			GalleryImportExportStatus result = (GalleryImportExportStatus)e.Result;
			if (result != null)
			{
				if (!result.Result)
				{
					MessageBox.Show(result.ErrorMessage,
					"Export Gallery", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}
		#endregion

		/// <summary>
		/// Sums the lengths of all files in the folder and, recursively, in every subfolder, giving
		/// bytes before compression.
		/// </summary>
		long DirSize(DirectoryInfo d)
		{
			long resultSize = 0;
			FileInfo[] allfiles = d.GetFiles();
			foreach (FileInfo f in allfiles)
			{
				resultSize += f.Length;
			}
			DirectoryInfo[] allsubdirs = d.GetDirectories();
			foreach (DirectoryInfo sub in allsubdirs)
			{
				resultSize += DirSize(sub);
			}
			return (resultSize);
		}
	}
}
