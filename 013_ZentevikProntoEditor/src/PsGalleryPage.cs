/*
 * Shows the ProntoScript module gallery in a tab page: a category list, a gallery control of
 * module items, a sort-criterion combo and a two-state ascending/descending button.
 * ProntoScriptManager holds the shared state the page reads and writes, namely the category
 * collections, the integer SortedList, the selected and first-visible positions and the stored
 * sort choice. The page re-sorts and redisplays through it when the category, criterion or
 * direction changes. InitializeGallery must run first: it binds the named child controls and
 * registers RefreshGallery with the manager. Activities dropped on the gallery are saved into the
 * selected category through XgfManager, and gallery items can be dragged out with a rendered drag
 * image.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Resources;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Reflection;

using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Orders ListViewItem objects by the text of one sub-item column, ignoring case, in the
    /// direction set by Order; it starts at column 0 with SortOrder.None.
    /// </summary>
    public class ListViewColumnSorter : IComparer
    {
        private int ColumnToSort;
        private SortOrder OrderOfSort;
        private CaseInsensitiveComparer ObjectCompare;

        public ListViewColumnSorter()
        {
            ColumnToSort = 0;
            OrderOfSort = SortOrder.None;
            ObjectCompare = new CaseInsensitiveComparer();
        }

        /// <summary>
        /// Both arguments must be ListViewItem objects with a sub-item at SortColumn, or the cast
        /// or the index throws. Under SortOrder.None every pair compares equal. Example: "b"
        /// against "A" compares greater, so Ascending puts "A" first, while Descending negates the
        /// result and puts "b" first.
        /// </summary>
        public int Compare(object x, object y)
        {
            int compareResult;
            ListViewItem listviewX, listviewY;

            // Cast the objects to be compared to ListViewItem objects
            listviewX = (ListViewItem)x;
            listviewY = (ListViewItem)y;

            // Compare the two items
            compareResult = ObjectCompare.Compare(listviewX.SubItems[ColumnToSort].Text, listviewY.SubItems[ColumnToSort].Text);

            // Calculate correct return value based on object comparison
            if (OrderOfSort == SortOrder.Ascending)
            {
                // Ascending sort is selected, return normal result of compare operation
                return compareResult;
            }
            else if (OrderOfSort == SortOrder.Descending)
            {
                // Descending sort is selected, return negative result of compare operation
                return (-compareResult);
            }
            else
            {
                // Return '0' to indicate they are equal
                return 0;
            }
        }

        public int SortColumn
        {
            set
            {
                ColumnToSort = value;
            }
            get
            {
                return ColumnToSort;
            }
        }

        public SortOrder Order
        {
            set
            {
                OrderOfSort = value;
            }
            get
            {
                return OrderOfSort;
            }
        }
    }

    /// <summary>
    /// Represents a tab page holding a IconListView to display a ProntoScript collections in a gallery.
    /// </summary>
    public class ProntoScriptGalleryPage : TabPage
    {
        /// <summary>
        /// The child controls below are not created here; InitControls binds them by name from
        /// Controls, so the page must already hold controls named scriptControl, scriptCategories,
        /// scriptSortOrder, scriptSortComboBox, DefaultItemLabel and buttonDeleteModule.
        /// </summary>
        private GalleryControl scriptControl;
        private Zentevik.Pronto.Controls.IconListView scriptCategories;
        private TwoStateButton sortButton;
        private ComboBox SortComboBox;
        private System.Windows.Forms.Label defaultLabel;
        private XgfManager xgfManager;
        private Button deleteButton;
        /// <summary>
        /// Set when a drag starts from the gallery and read by the feedback and continue-drag
        /// handlers while that drag runs.
        /// </summary>
        private DragObject dragObject;
        private ProntoScriptManager scriptManager;
        private Collection<StringCollection> scriptitemcategories;

        private bool galleryInitialized = false;
        private bool defaultItemFocusChange = false;
        /// <summary>
        /// Lets Dispose run its body once, even if it is called again.
        /// </summary>
        private bool disposed = false;

        ToolTip sortOrderTooltip = new ToolTip();

        ImageDragDrop imageDragDrop = new ImageDragDrop();

        Cursor dragdropcursor = Cursors.Arrow;

        #region properties

        private ProntoScriptManager ScriptManager
        {
            get
            { return scriptManager; }
            set
            {
                // A null assignment is ignored, so the previous manager stays in place.
                if (value != null)
                {
                    scriptManager = value;
                }
            }
        }

        private Collection<StringCollection> Galleryitemcategories
        {
            get
            { return scriptitemcategories; }
            set
            {
                // Null is ignored here too, keeping the previously loaded collection.
                if (value != null)
                {
                    scriptitemcategories = value;
                }
            }
        }

        /// <summary>
        /// Becomes true after the first InitializeGallery, so the refresh callback is registered
        /// and the gallery populated only once.
        /// </summary>
        private bool GalleryInitialized
        {
            get
            { return galleryInitialized; }
            set
            { galleryInitialized = value; }
        }
        /// <summary>
        /// Value passed as the last ShowGalleryItems argument when a category is selected.
        /// </summary>
        private bool FocusChanged
        {
            get
            { return defaultItemFocusChange; }
            set
            { defaultItemFocusChange = value; }

        }

        #endregion

        #region methods

        /// <summary>
        /// The disposed flag keeps a second call from disposing imageDragDrop or the base page
        /// again; managed members are released only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // dispose of all managed objects here
                    if (imageDragDrop != null)
                    {
                        imageDragDrop.Dispose();
                    }
                    imageDragDrop = null;
                }
                base.Dispose(disposing);
                disposed = true;
            }
        }

        public ProntoScriptGalleryPage()
            : base()
        {
        }

        /// <summary>
        /// Fills the category list for the manager's current script module and restores the stored
        /// sort criterion and direction. Entry 0 of that module's string collection is not listed;
        /// entries 1 onward become categories, so a collection with fewer than two entries leaves
        /// the gallery reset and the list empty.
        /// </summary>
        public void PopulateScript(ProntoScriptManager scriptManager)
        {
            ResourceManager res_man = Program.RM;
            ScriptManager = scriptManager;
            if (ScriptManager != null)
            {
                Galleryitemcategories = ScriptManager.GetItems();
                if (Galleryitemcategories == null || Galleryitemcategories.Count == 0)
                {
                    // With no categories at all the gallery is reset, and the list, combo and
                    // button keep their previous contents.
                    scriptControl = this.Controls["scriptControl"] as GalleryControl;
                    scriptControl.Reset();
                    return;
                }
                scriptCategories.Items.Clear();
                scriptCategories.ResetAllSelections();
                // An empty stored criterion falls back to the alphabetic resource text.
                if (ScriptManager.CurrentGalleryItemSort.Equals(""))
                {
                    SortComboBox.Text = res_man.GetString("GallerySortOrderAlphabetic");
                }
                else
                {
                    SortComboBox.Text = ScriptManager.CurrentGalleryItemSort;
                }
                // Only the exact string "Ascending" selects the normal, ascending button state;
                // any other value, including empty, means descending.
                if (ScriptManager.CurrentGalleryItemSortOrder.Equals("Ascending"))
                {
                    sortButton.NormalButtonState = true;
                }
                else
                {
                    sortButton.NormalButtonState = false;
                }

                SetSortOrderButtonTooltips();

                // The list was cleared above, so this call adds no combo items here; the call that
                // InitializeGallery and RefreshGallery make after PopulateScript fills the combo
                // once categories exist.
                PopulateSortCombo();

                if (Galleryitemcategories[ScriptManager.CurrentScriptModuleItemIndex].Count < 2)
                {
                    scriptControl.Reset();
                    return;
                }
                for (int i = 1; i < Galleryitemcategories[ScriptManager.CurrentScriptModuleItemIndex].Count; i++)
                {
                    scriptCategories.Items.Add(Galleryitemcategories[ScriptManager.CurrentScriptModuleItemIndex][i]);
                }
                // A stored index outside the list falls back to the first category; for example,
                // index 5 with three categories selects item 0.
                if (ScriptManager.CurrentCategoryIndex < scriptCategories.Items.Count && ScriptManager.CurrentCategoryIndex >= 0)
                {
                    scriptCategories.Items[ScriptManager.CurrentCategoryIndex].Selected = true;
                }
                else
                {
                    scriptCategories.Items[0].Selected = true;
                }
                scriptCategories.AdjustColumnWidth();
            }
        }

        /// <summary>
        /// Registered with the script manager as its refresh callback; rebuilds the combo and
        /// category list from MainForm.ScriptManager.
        /// </summary>
        public void RefreshGallery()
        {
            this.SortComboBox.Items.Clear();
            this.scriptCategories.Items.Clear();
            this.scriptCategories.ResetAllSelections();
            this.PopulateScript(MainForm.ScriptManager);
            this.PopulateSortCombo();
        }

        /// <summary>
        /// Adds the two options only when categories are listed, and then resets the selection to
        /// the alphabetic option.
        /// </summary>
        private void PopulateSortCombo()
        {
            if (scriptCategories.Items.Count > 0)
            {
                ResourceManager res_man = Program.RM;

                SortComboBox.Items.Clear();
                SortComboBox.Items.Add(res_man.GetString("GallerySortOrderAlphabetic"));
                SortComboBox.Items.Add(res_man.GetString("GallerySortOrderProntoType"));
                SortComboBox.SelectedItem = res_man.GetString("GallerySortOrderAlphabetic");
            }
        }

        /// <summary>
        /// Must run before any handler on this page, because InitControls binds the child controls
        /// the handlers use. The title and the control bindings are refreshed on every call.
        /// </summary>
        public void InitializeGallery()
        {
            ResourceManager res_man = Program.RM;

            this.Text = res_man.GetString("ProntoScriptTabText");
            InitControls();
            if (!GalleryInitialized)
            {
                ScriptManager = MainForm.ScriptManager;
                ScriptManager.RegisterGalleryRefresh(new ProntoScriptManager.RefreshScriptModulesDelegate(RefreshGallery));
                PopulateScript(ScriptManager);
                PopulateSortCombo();
                GalleryInitialized = true;
            }
        }

        /// <summary>
        /// The as casts yield null when a named control is missing, and the handler wiring below
        /// would then throw. Each handler is removed before it is added, so repeated calls leave
        /// exactly one subscription; removing a handler that is not attached does nothing. Delete
        /// stays disabled until a category or item selection enables it.
        /// </summary>
        private void InitControls()
        {
            sortButton = this.Controls["scriptSortOrder"] as TwoStateButton;
            scriptCategories = this.Controls["scriptCategories"] as Zentevik.Pronto.Controls.IconListView;
            scriptControl = this.Controls["scriptControl"] as GalleryControl;
            SortComboBox = this.Controls["scriptSortComboBox"] as ComboBox;
            defaultLabel = this.Controls["DefaultItemLabel"] as System.Windows.Forms.Label;
            deleteButton = this.Controls["buttonDeleteModule"] as Button;
            deleteButton.Click -= new EventHandler(deleteButton_Click);
            deleteButton.Click += new EventHandler(deleteButton_Click);
            scriptControl.GalleryItemDelete -= new EventHandler<EventArgs>(scriptControl_GalleryItemDelete);
            scriptControl.GalleryItemDelete += new EventHandler<EventArgs>(scriptControl_GalleryItemDelete);
            deleteButton.Enabled = false;
            sortOrderTooltip.AutomaticDelay = 500;
        }

        /// <summary>
        /// Reverses ScriptManager.SortedList in place and keeps the same entry selected. Swapping i
        /// with Count-1-i only while i &lt; Count-i stops at the middle: for [7, 2, 9] with
        /// SortedListIndex 0 the list becomes [9, 2, 7], the saved value 7 is found at index 2, and
        /// StartIndex and SortedListIndex both become 2. With an empty gallery it does nothing.
        /// </summary>
        private void SortOrderChange()
        {
            if (ScriptManager.CurrentObjectCount <= 0)
            {
                return;
            }
            int tempindex;
            // The value of the selected entry, not its position, is read before the swaps so it
            // can be located afterwards.
            int sortedLastItem = ScriptManager.SortedList[ScriptManager.SortedListIndex];
            for (int i = 0; i < ScriptManager.SortedList.Count; i++)
            {
                if (i < ScriptManager.SortedList.Count - i)
                {
                    tempindex = ScriptManager.SortedList[ScriptManager.SortedList.Count - 1 - i];
                    ScriptManager.SortedList[ScriptManager.SortedList.Count - 1 - i] = ScriptManager.SortedList[i];
                    ScriptManager.SortedList[i] = tempindex;
                }
            }
            // If the value occurs more than once, the last match wins.
            for (int i = 0; i < ScriptManager.SortedList.Count; i++)
            {
                if (sortedLastItem == ScriptManager.SortedList[i])
                {
                    ScriptManager.StartIndex = i;
                    ScriptManager.SortedListIndex = i;
                }
            }

            scriptControl.ShowGalleryItems(ScriptManager.GalleryObjects, ScriptManager.SortedList, ScriptManager.StartIndex, ScriptManager.SortedListIndex, false);

        }

        /// <summary>
        /// Strips every character that Path.GetInvalidFileNameChars reports, so "Vol/Up" becomes
        /// "VolUp"; a name made only of such characters becomes empty, and ItemDragDrop then asks
        /// for a path through its dialog.
        /// </summary>
        private string RemoveInvalidFilenameCharacters(string name)
        {
            char[] invalidChars = Path.GetInvalidFileNameChars();
            foreach (char c in invalidChars)
            {
                name = name.Replace(c.ToString(), "");
            }
            return name;
        }

        /// <summary>
        /// NormalButtonState true is the ascending state, matching PopulateScript and
        /// SortOrder_Click.
        /// </summary>
        private void SetSortOrderButtonTooltips()
        {
            ResourceManager res_man = Program.RM;
            if (sortButton.NormalButtonState)
            {
                sortOrderTooltip.SetToolTip(sortButton, res_man.GetString("SortOrderTooltipAscending"));
            }
            else
            {
                sortOrderTooltip.SetToolTip(sortButton, res_man.GetString("SortOrderTooltipDescending"));
            }
        }

        /// <summary>
        /// Saves an activity dropped on the gallery into the selected category. Only DragObject
        /// payloads with an ActivityMove operation and an Activity element are accepted; anything
        /// else returns with no effect.
        /// </summary>
        private void ItemDragDrop(DragEventArgs e)
        {
            DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;

            if (dragObject == null)
            {
                return;
            }
            dragObject.SetKeyState();

            if (dragObject.DragOperation != DragOperation.ActivityMove)
            {
                return;
            }

            xgfManager = new XgfManager(SolutionManager.Instance.ActiveProject.DataManager);

            Activity activity = dragObject.DragElement as Activity;

            if (activity == null)
                return;

            this.UseWaitCursor = true;

            bool categoryCreated = false;
            // With no category selected a new one is created, and categoryCreated records that it
            // must be populated after the save.
            string categoryName = MainForm.ScriptManager.GetSelectedCategoryName(ScriptItemType.Categories);
            if (categoryName == null)
            {
                categoryName = MainForm.ScriptManager.CreateNewCategory(ScriptItemType.Categories);
                categoryCreated = true;
            }

            string filename = null;
            string strippedname = RemoveInvalidFilenameCharacters(activity.Name);
            // ItemExists supplies the target path through filename. When a file with that name
            // already exists, or the stripped name is empty, the dialog chooses the path instead;
            // cancelling ends the drop and clears the wait cursor.
            if (ProntoScriptManager.ItemExists(ScriptItemType.Categories, categoryName, strippedname, out filename) || strippedname == "")
            {
                SaveToGalleryDialog dialog = new SaveToGalleryDialog(ScriptItemType.Categories, categoryName, strippedname);
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.Cancel)
                {
                    this.UseWaitCursor = false;
                    return;
                }
                filename = dialog.FilePath;
            }

            xgfManager.SaveActivity(activity, filename, SolutionManager.Instance.ActiveProject.ProntoType);

            if (categoryCreated)
            {
                // Recovers the category folder by removing the separator, the name and the .xgf
                // extension from the path; for Gallery\Cat1\Power.xgf and the name Power this
                // gives Gallery\Cat1.
                string categoryPath = filename.Replace(Path.DirectorySeparatorChar + strippedname + ".xgf", "");
                DirectoryInfo directoryInfo = new DirectoryInfo(categoryPath);

                MainForm.ScriptManager.PupulateNewCategory(directoryInfo);
                categoryCreated = false;
            }

            MainForm.ScriptManager.RefreshCategory(ScriptItemType.Categories, categoryName);

            this.UseWaitCursor = false;
            return;
        }

        /// <summary>
        /// Effect starts as None, so every early return refuses the drop; only ActivityMove drags
        /// get the copy cursor and the effects the source allows.
        /// </summary>
        private void ItemDragOver(DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;

            DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;

            if (dragObject == null)
            {
                return;
            }

            DragOperation dragOperation = dragObject.DragOperation;
            if (dragOperation != DragOperation.ActivityMove)
            {
                return;
            }
            dragObject.DragCursor = MainForm.CopyCursor;

            e.Effect = e.AllowedEffect;

            return;

        }
        /// <summary>
        /// Deletes the selected module after confirmation by removing its ImageFile from disk, then
        /// redisplays the category. A read-only file stops the delete with a message. Any exception
        /// from the file or refresh steps ends the method silently in the empty catch.
        /// </summary>
        private void DeleteModuleItem()
        {
            GalleryDeleteMessageBox deleteMessageBox = new GalleryDeleteMessageBox();
            deleteMessageBox.Text = Application.ProductName;
            deleteMessageBox.Message = "Are you sure you want to delete the selected ProntoScript Module?";
            DialogResult deleteResult = deleteMessageBox.ShowDialog();
            if (deleteResult != DialogResult.Yes)
            {
                return;
            }

            GalleryObjectBase galleryObject = null;

            // The item is looked up in GalleryObjects by the gallery control's SelectionIndex.
            galleryObject = scriptManager.GalleryObjects[scriptControl.SelectionIndex] as GalleryObjectBase;
            if (galleryObject == null)
            {
                return;
            }
            try
            {
                if (File.Exists(galleryObject.ImageFile))
                {
                    FileAttributes attributes = File.GetAttributes(galleryObject.ImageFile);
                    if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        MessageBox.Show("This ProntoScript Module is read only and cannot be deleted.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                        return;
                    }
                    File.Delete(galleryObject.ImageFile);
                }

                // ItemCount is read before the category is refreshed; with more than one item the
                // current view is rebuilt, otherwise the whole manager is refreshed.
                if (scriptControl.ItemCount > 1)
                {
                    scriptControl.ShowControls = false;
                    int selIndex = ScriptManager.SortedListIndex;
                    int starIndex = scriptControl.StartIndex;
                    bool endItemSelected = false;
                    // Whether the last entry was selected is decided before the refresh; if it
                    // was, the selection moves back one, so index 3 of 4 becomes 2 once three
                    // items remain.
                    if (ScriptManager.SortedListIndex + 1 == ScriptManager.GalleryObjects.Count)
                        endItemSelected = true;
                    // The criterion and direction are captured before RefreshCurrentCategory so
                    // the same ordering is applied again afterwards.
                    string tempSortCriteria = SortComboBox.Text;
                    bool sortAscending = sortButton.NormalButtonState;
                    ScriptManager.RefreshCurrentCategory();
                    ScriptManager.Sort(tempSortCriteria);
                    // Sort produces ascending order, so descending mode reverses the list again.
                    if (!sortAscending)
                    {
                        int count = ScriptManager.SortedList.Count;
                        // Swaps only the first count/2 positions; for a count of 5 it swaps 0 with
                        // 4 and 1 with 3 and leaves the middle entry in place.
                        for (int i = 0; i < count / 2; i++)
                        {
                            int temp = ScriptManager.SortedList[(count - 1) - i];
                            ScriptManager.SortedList[(count - 1) - i] = ScriptManager.SortedList[i];
                            ScriptManager.SortedList[i] = temp;
                        }
                    }
                    SortComboBox.SelectedItem = tempSortCriteria;
                    scriptControl.ShowControls = true;
                    if (endItemSelected)
                        selIndex--;
                    // The previous first-visible index is reused for the redisplay.
                    scriptControl.ShowGalleryItems(ScriptManager.GalleryObjects, ScriptManager.SortedList, starIndex, selIndex, false);
                    ScriptManager.SortedListIndex = selIndex;
                }
                else
                {
                    ScriptManager.Refresh();
                }

            }
            catch (Exception)
            {
            }

        }


        #endregion

        #region GalleryControlDelegates
        private void deleteButton_Click(object sender, EventArgs e)
        {
            DeleteModuleItem();
        }
        private void scriptControl_GalleryItemDelete(object sender, EventArgs e)
        {
            DeleteModuleItem();
        }
        /// <summary>
        /// The ListView also reports the old item being deselected, and those events are ignored.
        /// The new index is stored, the category is sorted by the combo's criterion, reversed when
        /// the button is in its descending state, and shown. Delete is enabled only if the gallery
        /// shows at least one item control.
        /// </summary>
        public void CategorySelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {

            if (e.IsSelected == false)
            {
                return;
            }
            ScriptManager.CurrentCategoryIndex = e.ItemIndex;
            scriptControl.ShowControls = false;

            this.Cursor = Cursors.WaitCursor;

            ScriptManager.Sort(SortComboBox.Text);

            if (!sortButton.NormalButtonState)
                SortOrderChange();

            this.Cursor = Cursors.Default;

            scriptControl.ShowControls = true;

            scriptControl.ShowGalleryItems(ScriptManager.GalleryObjects, ScriptManager.SortedList, ScriptManager.StartIndex, ScriptManager.SortedListIndex, FocusChanged);

            if (scriptControl.GalleryItemControlCount > 0)
            {
                deleteButton.Enabled = true;
            }
            else
            {
                deleteButton.Enabled = false;
            }
        }

        /// <summary>
        /// A negative index means nothing is selected and disables delete; the index is stored as
        /// the manager's SortedListIndex either way.
        /// </summary>
        public void scriptControl_SelectionChanged(object sender, GalleryEventArgs e)
        {
            ScriptManager.SortedListIndex = e.ItemIndex;
            if (e.ItemIndex >= 0)
            {
                deleteButton.Enabled = true;
            }
            else
            {
                deleteButton.Enabled = false;
            }
        }
        /// <summary>
        /// Keeps the manager's StartIndex in step with the gallery control so later redisplays
        /// reuse it.
        /// </summary>
        public void scriptControl_StartIndexChanged(object sender, GalleryEventArgs e)
        {
            ScriptManager.StartIndex = e.ItemIndex;
        }

        /// <summary>
        /// Builds a drag image from the item's DragImage at the current zoom, runs the drag through
        /// the gallery control, then tears down the image list.
        /// </summary>
        public void scriptControl_GalleryItemDragged(object sender, GalleryItemDragEventArgs e)
        {
            if (e.galleryObject == null)
                return;
            Bitmap srcImage = e.galleryObject.DragImage((int)MainForm.ViewManager.Zoom);
            if (srcImage != null)
            {
                int width = srcImage.Width;
                int height = srcImage.Height;

                imageDragDrop.CreateImageList(width, height, 33, 1, 1);
                Bitmap normalizedImage = null;
                try
                {
                    normalizedImage = new Bitmap(width, height, srcImage.PixelFormat);
                    // Paint with transparent color
                    Graphics target = Graphics.FromImage(normalizedImage);
                    target.CompositingMode = CompositingMode.SourceOver;
                    target.CompositingQuality = CompositingQuality.HighQuality;
                    target.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    if (Screen.PrimaryScreen.BitsPerPixel > 16)
                    {
                        target.FillRectangle(Brushes.Transparent, 0, 0, width, height);
                    }
                    else
                    {
                        target.FillRectangle(Brushes.WhiteSmoke, 0, 0, width, height);
                    }

                    // Displays with more than 16 bits per pixel get a transparent background; 16
                    // bits or fewer, or Windows NT 5.0, get WhiteSmoke instead.
                    if (Screen.PrimaryScreen.BitsPerPixel <= 16 ||
                        (Environment.OSVersion.Platform == PlatformID.Win32NT &&
                        Environment.OSVersion.Version.Major == 5 &&
                        Environment.OSVersion.Version.Minor == 0))
                    {
                        target.FillRectangle(Brushes.WhiteSmoke, 0, 0, width, height);
                    }
                    else
                    {
                        target.FillRectangle(Brushes.Transparent, 0, 0, width, height);
                    }

                    target.DrawImage(srcImage, new Rectangle(0, 0, width, height),
                        new Rectangle(0, 0, srcImage.Width, srcImage.Height), GraphicsUnit.Pixel);
                    target.Dispose();
                    target = null;
                }
                catch
                {
                    // If building the normalized copy fails, a plain resized copy of the source is
                    // used.
                    normalizedImage = new Bitmap(srcImage, new Size(width, height));
                }
                // The image goes to the image list as a GDI bitmap handle, and both bitmaps are
                // disposed once it has been added.
                IntPtr hImageList = normalizedImage.GetHbitmap();
                imageDragDrop.AddToImageList(ref hImageList, new IntPtr(0));
                if (srcImage != null)
                {
                    srcImage.Dispose();
                    srcImage = null;
                }
                if (normalizedImage != null)
                {
                    normalizedImage.Dispose();
                    normalizedImage = null;
                }

                // The drag hotspot is the image centre, so an 80 by 40 image uses (40, 20).
                imageDragDrop.StartDrag(0, width / 2, height / 2);

                IDragObject dragElement = e.galleryObject as IDragObject;
                // Stored in the field so GiveFeedback and QueryContinueDrag can use its cursor and
                // key state during this drag.
                dragObject = new DragObject(dragElement, imageDragDrop);
                // we need to set the key state before the drag starts
                // so we don't have to wait until getting inside target control
                dragObject.SetKeyState();

                scriptControl.GalleryItemDragDrop(dragObject, DragDropEffects.All);

                // Runs after GalleryItemDragDrop returns and ends the drag image.
                imageDragDrop.CompleteDrag();
                imageDragDrop.DestroyImageList();

            }
        }

        /// <summary>
        /// Only drags started from this page replace the default cursors: the drag object's cursor
        /// where a drop is allowed, and MainForm.NoDropCursor elsewhere.
        /// </summary>
        public void scriptControl_GalleryItemGiveFeedBack(object sender, GiveFeedbackEventArgs e)
        {
            if (dragObject != null)
            {
                e.UseDefaultCursors = false;
                if (e.Effect != DragDropEffects.None)
                {
                    Cursor.Current = dragObject.DragCursor;
                }
                else
                {
                    Cursor.Current = MainForm.NoDropCursor;
                }
            }

        }

        /// <summary>
        /// Hides the drag image on cancel or drop, and on every query refreshes the key state and
        /// redraws the image.
        /// </summary>
        public void scriptControl_GalleryItemQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (e.Action == DragAction.Cancel || e.Action == DragAction.Drop)
            {
                imageDragDrop.HideImage(true);
            }

            if (dragObject != null)
            {
                dragObject.SetKeyState();
                dragdropcursor = dragObject.DragCursor;
                imageDragDrop.DragImage();
            }
        }


        /// <summary>
        /// The gallery background and the gallery items both route to the same drag-over and drop
        /// logic.
        /// </summary>
        public void scriptControl_DragOver(object sender, DragEventArgs e)
        {
            ItemDragOver(e);
        }

        public void scriptControl_DragDrop(object sender, DragEventArgs e)
        {
            ItemDragDrop(e);
        }

        public void scriptControl_GalleryItemDragOver(object sender, DragEventArgs e)
        {
            this.ItemDragOver(e);
        }

        public void scriptControl_GalleryItmDragDrop(object sender, DragEventArgs e)
        {
            this.ItemDragDrop(e);
        }

        /// <summary>
        /// Re-sorts only when the gallery has items and the combo text differs from the stored
        /// criterion; otherwise it just restores the cursor. After sorting it reverses the list for
        /// the descending state and redisplays.
        /// </summary>
        public void SortValueChanged(object sender, EventArgs e)
        {
            if (ScriptManager.CurrentObjectCount <= 0)
            {
                return;
            }
            this.Cursor = Cursors.WaitCursor;

            if (ScriptManager.CurrentGalleryItemSort.Equals(SortComboBox.Text))
            {
                this.Cursor = Cursors.Default;
                return;
            }
            scriptControl.ShowControls = false;
            ScriptManager.Sort(this.SortComboBox.Text);
            if (!sortButton.NormalButtonState)
                SortOrderChange();
            scriptControl.ShowControls = true;
            scriptControl.ShowGalleryItems(ScriptManager.GalleryObjects, ScriptManager.SortedList, ScriptManager.StartIndex, ScriptManager.SortedListIndex, false);
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// The list is reversed before the button flips, so the shown order matches the new
        /// direction, which is stored as "Ascending" or "Descending" for PopulateScript to restore.
        /// </summary>
        public void SortOrder_Click(object sender, EventArgs e)
        {
            SortOrderChange();
            sortButton.NormalButtonState = !sortButton.NormalButtonState;
            if (sortButton.NormalButtonState)
                ScriptManager.CurrentGalleryItemSortOrder = "Ascending";
            else
                ScriptManager.CurrentGalleryItemSortOrder = "Descending";

            SetSortOrderButtonTooltips();

        }
        #endregion
    }
}
