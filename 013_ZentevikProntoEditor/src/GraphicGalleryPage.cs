using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Resources;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Zentevik.Pronto.Controls;
using Zentevik.Pronto.Editor.Properties;

namespace Zentevik.Pronto.Editor
{
	///<summary>The Graphic Gallery Page in ProntoEdit.</summary>
	public class GraphicGalleryPage : TabPage
	{
		//----------------------------------------------------------------------------
		//-- Private Variables
		//----------------------------------------------------------------------------
		private Zentevik.Pronto.Controls.GalleryControl galleryControl;
		private Zentevik.Pronto.Controls.ImagePreviewControl defaultPreview;
		private Zentevik.Pronto.Controls.IconListView galleryCategories;
		private Zentevik.Pronto.Controls.TwoStateButton sortButton;
		private System.Windows.Forms.ToolTip sortOrderTooltip = new ToolTip();
		private System.Windows.Forms.ComboBox itemsComboBox;
		private System.Windows.Forms.ComboBox SortComboBox;
		private System.Windows.Forms.Label defaultLabel;
		private System.Windows.Forms.Button deleteButton;
		private ImageDragDrop imageDragDrop = new ImageDragDrop();
		private System.Windows.Forms.Cursor dragdropcursor = Cursors.Arrow;
		private DragObject dragObject;
		private GalleryManager galleryManager;
		private System.Collections.ObjectModel.Collection<StringCollection> galleryitemcategories;
		private Bitmap noDefaultItemImage;
		private bool galleryInitialized;
		private bool defaultItemFocusChange;
		private bool disposed = false;  // To detect redundant calls


		//----------------------------------------------------------------------------
		//-- Constructor
		//----------------------------------------------------------------------------
		#region Constructor
		/// <summary>
		/// The Gallery Class constructor.
		/// </summary>
		public GraphicGalleryPage ()
		{
		}
		#endregion Constructor

		#region IDisposable Implementation

		/// <summary>
		/// The flag makes repeated Dispose calls a no-op, so the bitmaps and the drag helper are
		/// released at most once and base.Dispose runs only once.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					if (imageDragDrop != null) imageDragDrop.Dispose();
					imageDragDrop = null;
					if (noDefaultItemImage != null) noDefaultItemImage.Dispose();
					noDefaultItemImage = null;
				}

				base.Dispose (disposing);
				disposed = true;
			}
		}

		#endregion IDisposable Implementation

		#region Private Properties
		GalleryManager GraphicsGalleryManager
		{
			get {return galleryManager; }
			set 
			{
				// A null value is ignored and the previous manager is kept, so
				// PopulateGallery(null) still populates from whatever manager was set earlier.
				if (value != null) galleryManager = value; 
			}
		}
		Collection<StringCollection> Galleryitemcategories
		{
			get { return galleryitemcategories; }
			set 
			{
				// A null value is ignored, so a manager returning null from GetItems leaves the
				// previous category lists in place.
				if (value != null) galleryitemcategories = value; 
			}
		}
		bool GalleryInitialized
		{
			get { return galleryInitialized; }
			set { galleryInitialized = value; }
		}
		bool FocusChanged
		{
			get { return defaultItemFocusChange; }
			set { defaultItemFocusChange = value; }
		}

		#endregion Private Properties


		//----------------------------------------------------------------------------
		//-- Public Methods
		//----------------------------------------------------------------------------
		#region Public Methods

		/// <summary>
		/// Populates the gallery component with the contents of the gallery file.
		/// this method is called immediately after the gallery file is loaded</summary>
		/// <param name="galleryManager">galleryManager</param> 
		public void PopulateGallery (GalleryManager galleryManager)
		{
			GraphicsGalleryManager = galleryManager;

			if (GraphicsGalleryManager != null)
			{
				// Each StringCollection holds one item type: element 0 is the type name and
				// elements 1..n are its category names.
				Galleryitemcategories = GraphicsGalleryManager.GetItems();

				if (Galleryitemcategories != null && Galleryitemcategories.Count > 0)
				{
					for (int i = 0; i < Galleryitemcategories.Count; i++)
					{
						// Add the gallery item type names to the items combo box
						itemsComboBox.Items.Add(Galleryitemcategories[i][0]);
					}
					// Setting SelectedIndex raises itemsComboBox_SelectedIndexChanged, which fills
					// the category list for the restored type.
					itemsComboBox.SelectedIndex = GraphicsGalleryManager.CurrentGalleryItemIndex;
				}
				else
				{
					// With no item types, the control is fetched again by name because
					// InitControls may not have run on this path.
					galleryControl = this.Controls["galleryControl"] as GalleryControl;
					galleryControl.Reset();
				}

			}
		}


		/// <summary>Refresh the Gallery</summary>
		public void RefreshGallery ()
		{
			// clear all contents.
			itemsComboBox.Items.Clear();
			SortComboBox.Items.Clear();
			galleryCategories.Items.Clear();
			galleryCategories.ResetAllSelections();

			// The combo boxes must be cleared first, or PopulateGallery appends duplicate type
			// names to itemsComboBox.
			PopulateGallery(MainForm.GalleryManager);
			PopulateSortCombo();
			EnableDefaultButtons();
		}


		/// <summary>
		/// Shows a gallery item type of gallery manager.
		/// </summary>
		/// <param name="type">Gallery Item Type</param> 
		public void ShowGalleryItem(GalleryItemType type)
		{
			StringEnum SEnum = new StringEnum(typeof(GalleryItemType));
			// The combo holds display strings, so the enum value is mapped to its string value
			// before comparing. If no entry matches, the selection stays unchanged.
			string itemName = SEnum.GetStringValue(type.ToString());

			for (int i = 0; i < this.itemsComboBox.Items.Count; i++)
			{
				if ((this.itemsComboBox.Items[i] as string) == itemName)
					this.itemsComboBox.SelectedIndex = i;
			}
		}

		/// <summary>Populate items of gallery sort combo.</summary>
		void PopulateSortCombo()
		{
			// Nothing is added when no item types are loaded, which also keeps SelectedItem from
			// being read while it is null.
			if (this.itemsComboBox.Items.Count > 0)
			{
			ResourceManager rm = Program.RM;
			this.SortComboBox.Items.Clear();
			this.SortComboBox.Items.Add(rm.GetString("GallerySortOrderAlphabetic"));

			// "Activities" and "Pages" get a type-based second sort key; all other item types get
			// a width-based one.
			if ((itemsComboBox.SelectedItem).ToString() == "Activities" || (itemsComboBox.SelectedItem).ToString() == "Pages")
			{
				SortComboBox.Items.Add(rm.GetString("GallerySortOrderProntoType"));
			}
			else
			{
				SortComboBox.Items.Add(rm.GetString("GallerySortOrderWidth"));
			}
			// Alphabetic is always the starting sort after the list is rebuilt.
			SortComboBox.SelectedItem = rm.GetString("GallerySortOrderAlphabetic");
			}
		}

		/// <summary>
		/// Initialize the Graphic Gallery.
		/// </summary>
		public void InitializeGallery()
		{
			InitControls();

			// InitControls runs on every call, but the refresh delegate is registered and the
			// gallery is populated only once.
			if (GalleryInitialized == false)
			{
				GraphicsGalleryManager = MainForm.GalleryManager;
				// Register a delegate to populate the gallery which triggers events in the app
				GraphicsGalleryManager.RegisterGalleryRefresh(new GalleryManager.RefreshGalleryDelegate(RefreshGallery));
				PopulateGallery(GraphicsGalleryManager);
				PopulateSortCombo();
				GalleryInitialized = true;
				EnableDefaultButtons();

			}
		}


		#endregion Public Methods

		#region Private Methods
		void InitControls()
		{

			// Controls are looked up by name, so renaming one in the designer leaves its field
			// null and breaks the handlers wired below.
			this.sortButton = this.Controls["SortOrder"] as TwoStateButton;
			this.galleryCategories = this.Controls["galleryCategories"] as IconListView;
			this.galleryControl = this.Controls["galleryControl"] as GalleryControl;
			this.defaultPreview = this.Controls["DefaultItem"] as ImagePreviewControl;
			this.deleteButton = this.Controls["buttonDelete"] as Button;
			this.itemsComboBox = this.Controls["itemsComboBox"] as ComboBox;
			this.SortComboBox = this.Controls["SortComboBox"] as ComboBox;
			this.defaultLabel = this.Controls["DefaultItemLabel"] as System.Windows.Forms.Label;

			this.defaultPreview.DragOver += new System.Windows.Forms.DragEventHandler(this.defaultItem_DragOver);
			this.defaultPreview.DragDrop += new System.Windows.Forms.DragEventHandler(this.defaultItem_DragDrop);
			this.defaultPreview.DragEnter += new System.Windows.Forms.DragEventHandler(this.defaultItem_DragEnter);

			this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
			this.galleryControl.GalleryItemDelete += new EventHandler<EventArgs>(this.galleryControl_GalleryItemDelete);

			// The same bitmap is kept in a field so EnableDefaultButtons and the selection handler
			// can fall back to it, and Dispose releases it.
			noDefaultItemImage = Resources.galleryDefaultPreview;
			this.defaultPreview.Image = noDefaultItemImage;
			sortOrderTooltip.AutomaticDelay = 500;

		}

		/// <summary>Shows/Hides the default item preview dependant on gallery type</summary> 
		void EnableDefaultButtons()
		{
			bool visible = GraphicsGalleryManager.DefaultItemVisible;

			this.defaultPreview.Visible = visible;
			this.defaultLabel.Visible = visible;

			// When defaults are disabled for this item type, any previously shown default is
			// replaced with the placeholder.
			if (GraphicsGalleryManager.DefaultItemEnabled == false) 
			{
				this.defaultPreview.Image = this.noDefaultItemImage;			
			}
		}

		/// <summary>Sort the gallery items in the alternate list display order</summary> 
		void SortOrderChange()
		{
			// Reverses SortedList in place to turn the ascending order into a descending one, then
			// keeps the same item selected.
			if (GraphicsGalleryManager.CurrentObjectCount > 0)
			{
				// The selected entry's value is captured before the reversal so its new position
				// can be found afterward.
				int sIndex = GraphicsGalleryManager.SortedList [GraphicsGalleryManager.SortedListIndex];
				int temp;
				for (int i = 0; i < GraphicsGalleryManager.SortedList.Count; i ++)
				{
					// Only the first half of the positions is swapped. For Count 4, i=0 swaps 0
					// and 3 and i=1 swaps 1 and 2. For Count 5, i=2 swaps with itself and i=3
					// stops.
					if (i < GraphicsGalleryManager.SortedList.Count - i)
					{
						temp = GraphicsGalleryManager.SortedList [(GraphicsGalleryManager.SortedList.Count -1) - i];
						GraphicsGalleryManager.SortedList [(GraphicsGalleryManager.SortedList.Count -1) - i] = GraphicsGalleryManager.SortedList[i];
						GraphicsGalleryManager.SortedList[i] = temp;
					}
				}
				for (int i = 0; i < GraphicsGalleryManager.SortedList.Count; i ++)
				{
					// The start index is moved to the selected item's new position so the
					// selection stays in view after the order flips.
					if (sIndex == GraphicsGalleryManager.SortedList [i])
					{
						GraphicsGalleryManager.StartIndex = i;
						GraphicsGalleryManager.SortedListIndex = i;
					}
				}
				galleryControl.ShowGalleryItems(GraphicsGalleryManager.GalleryObjects, GraphicsGalleryManager.SortedList, GraphicsGalleryManager.StartIndex, GraphicsGalleryManager.SortedListIndex, false);
			}
		}

		/// <summary>Deletes the selected gallery item after user confirmation</summary> 
		void DeleteGalleryItem()
		{
			 GalleryDeleteMessageBox dlg = new GalleryDeleteMessageBox();
			dlg.Text = Application.ProductName;
			if (dlg.ShowDialog() == DialogResult.Yes)
			{
				GalleryObjectBase gbo  = null;
				// The index comes from the control's selection and is used directly against
				// GalleryObjects, so the two must refer to the same list.
				gbo = GraphicsGalleryManager.GalleryObjects[galleryControl.SelectionIndex] as GalleryObjectBase;
				if (gbo == null) return;
				try
				{
					if (gbo is GalleryButton || gbo is GalleryChannelIcon)
					{
						// This flag stays true only when neither the image file nor the hover
						// image file is marked read-only, and only then are both files deleted.
						bool readOnly = true;

						if (File.Exists(gbo.ImageFile)) 
						{
							FileAttributes attributes = File.GetAttributes(gbo.ImageFile);
							if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) 
							{
								readOnly = false;
							}
						}
						if (File.Exists(gbo.HoverImageFile)) 
						{
							FileAttributes attributes = File.GetAttributes(gbo.HoverImageFile);
							if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) 
							{
								readOnly = false;
							}
						}
						if (readOnly) 
						{
							File.Delete (gbo.ImageFile);
							File.Delete (gbo.HoverImageFile);
						}
						else 
						{
							//Show a message informing user it is read only
							MessageBox.Show("This gallery item is read only and cannot be deleted.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							return;
						}
					}
					// Other gallery objects
					else
					{
						// For other types, only ImageFile is checked and deleted. A missing file
						// is skipped without a message, and the default handling below still runs.
						if (File.Exists(gbo.ImageFile)) 
						{
							FileAttributes attributes = File.GetAttributes(gbo.ImageFile);
							if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) 
							{
								//Show a message informing user it is read only
								MessageBox.Show("This gallery item is read only and cannot be deleted.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
								return;
							}
							File.Delete (gbo.ImageFile);
						}
					}

					// If deleting the default button or panel, then reevaluate the default
					// button and set the new default as loaded in the Pronto File
					// If not deleting the default then reevaluate the default button to set the buttons
					// that are now default potentially.
					if (gbo is GalleryButton)
					{
						// Deleting the current default button clears it, so the manager picks a
						// new default. Otherwise the default is only re-evaluated against the
						// current selection.
						if (gbo.ImageFile == GraphicsGalleryManager.DefaultButton)
						{
							// Blank the default button and reset.
							GraphicsGalleryManager.DefaultButton = "";
							GraphicsGalleryManager.ReSetDefaultButton();
						}
						else
						{
							GraphicsGalleryManager.ReEvaluateDefaultButton(GraphicsGalleryManager.SortedListIndex);
						}
					}
					if (gbo is GalleryPanel)
					{
						if (gbo.ImageFile == GraphicsGalleryManager.DefaultPanel)
						{
							// Blank the default panel and reset.
							GraphicsGalleryManager.DefaultPanel = "";
							GraphicsGalleryManager.ReSetDefaultPanel();
						}
						else
						{
							GraphicsGalleryManager.ReEvaluateDefaultPanel(GraphicsGalleryManager.SortedListIndex);
						}
					}

					// With more than one item, the view, sort, start position and selection are
					// restored after the category is reloaded. The last item cannot be reselected,
					// so the selection steps back by one.
					if (galleryControl.ItemCount > 1)
					{
						// Note the indexes and start point
						galleryControl.ShowControls = false;
						int selectionIndex = GraphicsGalleryManager.SortedListIndex;
						int startIndex = galleryControl.StartIndex;
						bool lastItemSelected = false;
						// For example, with 5 objects and index 4 selected, the selection becomes
						// 3 after the refresh.
						if (GraphicsGalleryManager.SortedListIndex + 1 == GraphicsGalleryManager.GalleryObjects.Count)
						{
							lastItemSelected = true;
						}
						// Note the current sort and sort button state
						string currentSort = SortComboBox.Text;
						bool sortAscending = sortButton.NormalButtonState;
						GraphicsGalleryManager.RefreshCurrentCategory();
						GraphicsGalleryManager.Sort(currentSort);
						// Sort produces ascending order, so descending mode reverses the list again.
						if (!sortAscending)
						{
							int count = GraphicsGalleryManager.SortedList.Count;
							for (int i = 0; i < count / 2; i++)
							{
								int temp = GraphicsGalleryManager.SortedList[(count - 1) - i];
								GraphicsGalleryManager.SortedList[(count - 1) - i] = GraphicsGalleryManager.SortedList[i];
								GraphicsGalleryManager.SortedList[i] = temp;
							}
						}
						SortComboBox.SelectedItem = currentSort;
						galleryControl.ShowControls = true;
						if (lastItemSelected) selectionIndex--;
						galleryControl.ShowGalleryItems(GraphicsGalleryManager.GalleryObjects, GraphicsGalleryManager.SortedList, 
							startIndex, selectionIndex, false);
						GraphicsGalleryManager.SortedListIndex = selectionIndex;
					}
					else
					{
						// Refresh the gallery
						GraphicsGalleryManager.Refresh();
					}
				}
				catch (Exception) { }

			}
		}
		#endregion Private Methods

		#region Event Handlers
		/// <summary>Event handler when the selected index of gallery item is changed</summary> 
		public void itemsComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The type index is stored before the sort settings are read, because the
			// CurrentGalleryItemSort properties depend on it.
			this.GraphicsGalleryManager.CurrentGalleryItemIndex = this.itemsComboBox.SelectedIndex;
			galleryCategories.Items.Clear();  // Clear the category list on item change.
			galleryCategories.ResetAllSelections();

			ResourceManager rm = Program.RM;

			// An empty stored sort falls back to alphabetic; any sort-order text other than
			// "Ascending" is treated as descending.
			if (GraphicsGalleryManager.CurrentGalleryItemSort.Equals("")) 
			{
				SortComboBox.Text = rm.GetString("GallerySortOrderAlphabetic");
			}
			else 
			{
				SortComboBox.Text = GraphicsGalleryManager.CurrentGalleryItemSort;
			}
			if (GraphicsGalleryManager.CurrentGalleryItemSortOrder.Equals("Ascending")) 
			{
				this.sortButton.NormalButtonState = true;
			}
			else 
			{
				this.sortButton.NormalButtonState = false;
			}
			
			SetSortOrderButtonTooltips();
			PopulateSortCombo();
			EnableDefaultButtons();

			// Fewer than two entries means only the type name is present and there are no
			// categories to list.
			if (Galleryitemcategories[GraphicsGalleryManager.CurrentGalleryItemIndex].Count < 2)
			{
				galleryControl.Reset();
				return;	// No categories
			}

			// Add the names of the Gallery Category items in the gallery listview
			for (int j = 1; j < Galleryitemcategories[GraphicsGalleryManager.CurrentGalleryItemIndex].Count; j++)
			{
				galleryCategories.Items.Add(Galleryitemcategories[GraphicsGalleryManager.CurrentGalleryItemIndex][j]);
			}

			// A stored category index outside the new list falls back to the first category.
			// Selecting an item raises CategorySelectionChanged, which shows its items.
			if (GraphicsGalleryManager.CurrentCategoryIndex > -1 && GraphicsGalleryManager.CurrentCategoryIndex < galleryCategories.Items.Count)
			{
				galleryCategories.Items[GraphicsGalleryManager.CurrentCategoryIndex].Selected = true;
			}
			else
			{
				galleryCategories.Items[0].Selected = true;
			}
			galleryCategories.AdjustColumnWidth();

			IGalleryObject di = GraphicsGalleryManager.GetDefaultItem();

			if (di != null)
			{
				this.defaultPreview.ImageSource = di.NormalImage;
			}
			else
			{
				this.defaultPreview.Image = noDefaultItemImage;
			}
		}

		/// <summary>Event handler when the selected index of gallery category is changed</summary> 
		public void CategorySelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			// Selection-change events fire for deselection too; only the newly selected item is
			// acted on.
			if (e.IsSelected == false) return;

			//Update the index
			GraphicsGalleryManager.CurrentCategoryIndex = e.ItemIndex;
			galleryControl.ShowControls = false;
			
			//Update the listview to the new list.
			this.Cursor = Cursors.WaitCursor;
			// Sort always produces ascending order, so descending mode reverses the list
			// afterward.
			GraphicsGalleryManager.Sort(SortComboBox.Text);
			// Nothing is hidden or redrawn while sorting; ShowControls is off until
			// ShowGalleryItems runs.
			if (sortButton.NormalButtonState == false)
			{
				SortOrderChange();
			}
			this.Cursor = Cursors.Default;
			EnableDefaultButtons();
			galleryControl.ShowControls = true;
			galleryControl.ShowGalleryItems(GraphicsGalleryManager.GalleryObjects, GraphicsGalleryManager.SortedList, GraphicsGalleryManager.StartIndex, GraphicsGalleryManager.SortedListIndex, FocusChanged);
		}

		/// <summary>Event handler when the selected index of gallery sort combo is changed</summary> 
		public void SortValueChanged(object sender, EventArgs e)
		{

			// Selecting the sort that is already current returns early, which avoids re-sorting,
			// and the wait cursor is restored on both paths.
			if (GraphicsGalleryManager.CurrentObjectCount <= 0)
				return;

			this.Cursor = Cursors.WaitCursor;

			if (GraphicsGalleryManager.CurrentGalleryItemSort.Equals(SortComboBox.Text))
			{
				this.Cursor = Cursors.Default;
				return;
			}

			galleryControl.ShowControls = false;
			GraphicsGalleryManager.Sort(SortComboBox.Text);

			if (sortButton.NormalButtonState == false)
			{
				SortOrderChange();
			}
			galleryControl.ShowControls = true;
			galleryControl.ShowGalleryItems(GraphicsGalleryManager.GalleryObjects, GraphicsGalleryManager.SortedList, GraphicsGalleryManager.StartIndex, GraphicsGalleryManager.SortedListIndex, false); 

			this.Cursor = Cursors.Default;
		}

		/// <summary>Event handler when the selection of gallery control is changed</summary> 
		public void galleryControl_SelectionChanged(object sender, GalleryEventArgs e)
		{
			GraphicsGalleryManager.SortedListIndex = e.ItemIndex;
		}

		/// <summary>Event handler when the start index of gallery control is changed</summary> 
		public void galleryControl_StartIndexChanged(object sender, GalleryEventArgs e)
		{
			GraphicsGalleryManager.StartIndex = e.ItemIndex;
		}

		/// <summary>Event handler when sort order button is clicked</summary> 
		public void SortOrder_Click(object sender, EventArgs e)
		{
			// The list is reversed before the button state flips, so the reversal always matches
			// the order that was shown.
			SortOrderChange();
			sortButton.NormalButtonState = !sortButton.NormalButtonState;

			if (sortButton.NormalButtonState) 
			{
				GraphicsGalleryManager.CurrentGalleryItemSortOrder = "Ascending";
			}
			else 
			{
				GraphicsGalleryManager.CurrentGalleryItemSortOrder = "Descending";
			}
			SetSortOrderButtonTooltips();
		}

		void SetSortOrderButtonTooltips()
		{
			if (sortButton.NormalButtonState) 
			{
				sortOrderTooltip.SetToolTip(sortButton, Program.RM.GetString("SortOrderTooltipAscending"));
			}
			else 
			{
				sortOrderTooltip.SetToolTip(sortButton, Program.RM.GetString("SortOrderTooltipDescending"));
			}
		}

		/// <summary>Event handler when the dragging of gallery item is started.</summary> 
		public void galleryControl_GalleryItemDragged(object sender, GalleryItemDragEventArgs e)
		{
			if (e.galleryObject == null) 
				return;

			// Create Image Drag and Drop support
			Bitmap bmp = e.galleryObject.DragImage((int)MainForm.ViewManager.Zoom);
			if (bmp != null)
			{
				int w = bmp.Width;
				int h = bmp.Height;
				
				// The image list is built per drag and destroyed in the last step below.
				imageDragDrop.CreateImageList(w,h, 33,1,1);
					
				Bitmap b = null;
				try
				{
					b = new Bitmap(w, h, bmp.PixelFormat);
					Graphics grp = Graphics.FromImage(b);
					grp.CompositingMode = CompositingMode.SourceOver;
					grp.CompositingQuality = CompositingQuality.HighQuality;
					grp.InterpolationMode = InterpolationMode.HighQualityBicubic;

					// The first fill is overwritten by the second, which also treats Windows NT
					// 5.0 like a display of 16 bits or less and uses a solid background there.
					if (System.Windows.Forms.Screen.PrimaryScreen.BitsPerPixel > 16)
					{
						// Create a transparent color based on video characteristics
						grp.FillRectangle(Brushes.Transparent, 0, 0, w, h);
					}
					else
					{
						grp.FillRectangle(Brushes.WhiteSmoke, 0, 0, w, h);
					}

					// OS and video characteristics do not allow transparent so use a color.
					if (System.Windows.Forms.Screen.PrimaryScreen.BitsPerPixel <= 16 ||
						((System.Environment.OSVersion.Platform == System.PlatformID.Win32NT) &&  
						(System.Environment.OSVersion.Version.Major == 5) && 
						(System.Environment.OSVersion.Version.Minor == 0)))
					{
						grp.FillRectangle(Brushes.WhiteSmoke, 0, 0, w, h);
					}
					else
					{
						grp.FillRectangle(Brushes.Transparent, 0, 0, w, h);
					}

					// Draw the image
					grp.DrawImage(bmp, new Rectangle(0, 0, w, h), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
					grp.Dispose(); 
					grp = null;
				}
				catch
				{
					// If drawing fails, a plain scaled copy of the source bitmap is used instead.
					b = new Bitmap(bmp, new Size(w,h));
				}

				// GetHbitmap returns a GDI handle that the image list receives.
				IntPtr pbmp = b.GetHbitmap();
				imageDragDrop.AddToImageList(ref pbmp, new IntPtr(0));

				if (bmp != null)
				{
					bmp.Dispose(); 
					bmp = null;
				}
				if (b != null)
				{
					b.Dispose(); 
					b = null;
				}

				// The hotspot is the image centre, for example (40, 15) for an 80x30 image.
				imageDragDrop.StartDrag(0,(int)(w / 2), (int)(h / 2));
			
				IDragObject dragElement = e.galleryObject as IDragObject;
				dragObject = new DragObject(dragElement, imageDragDrop);
				dragObject.SetKeyState();
				// GalleryItemDragDrop does not return until the drop or cancel completes, so the
				// image list is cleaned up afterward.
				galleryControl.GalleryItemDragDrop(dragObject, DragDropEffects.All);
				imageDragDrop.CompleteDrag();
				imageDragDrop.DestroyImageList();
			}
		}

		/// <summary>Event handler when the feedback of item is given during drag and drop</summary> 
		public void galleryControl_GalleryItemGiveFeedBack(object sender, GiveFeedbackEventArgs e)
		{
			if (dragObject != null)
			{   
				// Default cursors are replaced only during a drag started here; other drags keep
				// the system cursors.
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

		/// <summary>Event handler when the drag event is initiated.</summary> 
		public void galleryControl_GalleryItemQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			// The drag image is hidden once the drag ends, before the key state and position are
			// updated.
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

		/// <summary>Event handler when the dragged item is dropped on default prevew</summary> 
		void defaultItem_DragDrop(object sender, DragEventArgs e)
		{
			DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;
			if (dragObject == null)
				return;

			dragObject.SetKeyState();

			if (dragObject.DragElement is GalleryButton || dragObject.DragElement is GalleryPanel)
			{
				// The default is taken from the control's current selection, not from the dragged
				// element, so both must refer to the same item.
				GraphicsGalleryManager.SetDefaultItem(
					GraphicsGalleryManager.SortedList[galleryControl.SortedListIndex]);

				this.defaultPreview.ImageSource = (dragObject.DragElement as IGalleryObject).NormalImage; 
			}
		}

		/// <summary>Event handler when drag event is entered on default prevew</summary> 
		void defaultItem_DragEnter(object sender, DragEventArgs e)
		{
			// Entering refuses the drop; DragOver then allows it only for buttons and panels.
			e.Effect = DragDropEffects.None; 
		}

		/// <summary>Event handler when drag event is over on default prevew</summary> 
		void defaultItem_DragOver(object sender, DragEventArgs e)
		{
			DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;
			if (dragObject == null)
				return;

			dragObject.SetKeyState();

			if (dragObject.DragElement is GalleryButton || dragObject.DragElement is GalleryPanel)
			{
				e.Effect = e.AllowedEffect;
			}
		}

		/// <summary>Event handler when delete button is clicked</summary> 
		void deleteButton_Click(object sender, EventArgs e)
		{
			DeleteGalleryItem();
		}

		/// <summary>Event handler when gallery item is deleted</summary> 
		void galleryControl_GalleryItemDelete(object sender, EventArgs e)
		{
			DeleteGalleryItem();
		}

		#endregion Event Handlers


	}
}
