/*
 * Shows the includes of an activity in a single-column list and turns user actions on it into
 * commands submitted to the active project's command manager. RefreshPage binds the page to an
 * activity, wires the controls once, and fills the list with the system activity's includes first,
 * followed by the activity's own includes. The number of system rows is kept in
 * numOfSystemIncludes; almost every method uses it, because indices for the activity's own
 * includes are relative to the activity and must be shifted by it to address list rows. Changes
 * raised through the activity's IncludeListChanged event are mirrored into the rows unless this
 * page initiated them. The updating flag marks stretches where the list is being rebuilt so that
 * event handlers can ignore them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.CFInterfaces;
using Zentevik.Pronto.Editor.Properties;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Tab page that expects child controls named includesList and IncludesToolStrip to already
    /// exist in Controls; InitializeControls looks them up by name rather than creating them.
    /// </summary>
    public class ActivityIncludesPage : TabPage
    {
        /// <summary>
        /// The member order matches the order in which images are added to imgList in
        /// InitializeControls, so each value is used directly as an ImageIndex; reordering either
        /// side changes which icon a row shows.
        /// </summary>
        private enum IncludeIcon
        {
            Warning,
            UnencryptedScript,
            EncryptedScript,
            UnencryptedSystemScript,
            EncryptedSystemScript
        }

        /// <summary>
        /// Values are cast to StateImageIndex and index into stateImageList, whose images are added
        /// in the order unchecked, checked, unchecked disabled, checked pressed, so CheckedDisabled
        /// (3) shows the checked pressed image.
        /// </summary>
        private enum ListViewCheckBoxStateEnum
        {
            UncheckedNormal,
            CheckedNormal,
            UncheckedDisabled,
            CheckedDisabled
        }

        private ListView includesList;
        private ToolStripButton icbDelete;
        private ToolStripButton icbMoveDown;
        private ToolStripButton icbMoveUp;
        private ToolStrip includeToolStrip;
        /// <summary>
        /// Created in InitializeMenuCommands; it binds the MoveUp, MoveDown and Delete handlers and
        /// their enable checks to the toolbar buttons.
        /// </summary>
        private MenuCommandManager menuCommandManager;
        /// <summary>
        /// Taken from the active project on every RefreshPage, so commands go to whichever project
        /// is active when the page was last refreshed.
        /// </summary>
        private CommandManager commandManager;
        private DataManager dataManager;
        private Activity activity;
        /// <summary>
        /// Number of rows at the top of includesList that belong to the system activity; for a
        /// derived activity, list row = activity index + this value. It is reset in RefreshPage,
        /// incremented in CreateListViewItem for each system row and decremented in RemoveInclude.
        /// </summary>
        private int numOfSystemIncludes;
        /// <summary>
        /// Created in the constructor so it already exists when InitializeControls fills it and
        /// assigns it as the list's small image list.
        /// </summary>
        private ImageList imgList;
        private ImageList stateImageList;

        // lock thread from various event processing while updating
        private bool updating;

        /// <summary>
        /// Set while a drag that started in this list is in progress; IncludesListQueryContinueDrag
        /// clears it on drop or cancel, and IncludesListGiveFeedback only overrides the cursor
        /// while it is set.
        /// </summary>
        private DragObject dragObject;
        private ImageDragDrop dragImage;

        /// <summary>
        /// Creates only the icon image list with 32-bit colour depth; the controls themselves are
        /// wired lazily by InitializeControls on the first RefreshPage.
        /// </summary>
        public ActivityIncludesPage()
        {
            imgList = new ImageList();
            imgList.ColorDepth = ColorDepth.Depth32Bit;
        }

        /// <summary>
        /// Rebinds the page to activity and rebuilds every row. activity must not be null, because
        /// its event is subscribed without a check. The previous activity is unsubscribed first so
        /// its later changes are not mirrored into this list.
        /// </summary>
        public void RefreshPage(Activity activity)
        {
            // Set first so that event handlers ignore anything raised while the controls are
            // initialized and the rows are cleared; EndUpdate clears it again, and it is reset
            // explicitly at the end.
            updating = true;

            if (this.activity != null)
            {
                this.activity.IncludeListChanged -= activity_IncludeListChanged;
            }
            this.activity = activity;

            activity.IncludeListChanged += activity_IncludeListChanged;

            commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
            dataManager = SolutionManager.Instance.ActiveProject.DataManager;

            // After the first call this does nothing, because includesList is then non-null.
            InitializeControls();

            BeginUpdate();

            includesList.Items.Clear();

            Collection<ICfInclude> includes;
            activity.GetIncludes(out includes);

            // Reset before the loops because CreateListViewItem increments it once for each system
            // row it inserts.
            numOfSystemIncludes = 0;

            // Insert system activity includes at the top
            foreach (Include include in SolutionManager.Instance.ActiveProject.GetSystemActivity().GetIncludes())
            {
                // With index -1, each system include is inserted at row numOfSystemIncludes, right
                // after the previous system row, so the system includes keep their order at the
                // top.
                CreateListViewItem(include, true);
            }

            // When the page shows the system activity itself, its rows have just been listed by
            // the loop above, so the activity's own include list is not added a second time.
            if (!ShowingSystemActivity())
            {
                foreach (Include include in includes)
                {
                    // With index -1, an activity include is appended at the end, after all system
                    // rows.
                    CreateListViewItem(include, false);
                }
            }

            AdjustColumnWidth();
            EndUpdate();
            updating = false;
        }

        /// <summary>
        /// Defines whether the ListView shows system activity or a derived activity
        /// </summary>
        /// <returns></returns>
        private bool ShowingSystemActivity()
        {
            // Returns false before any activity has been bound, which keeps the system-row
            // restrictions in force.
            if (activity == null)
            {
                return false;
            }

            // The check compares exact types, so only an instance whose runtime type is exactly
            // SystemActivity counts as the system activity.
            return activity.GetType() == typeof(SystemActivity);
        }

        /// <summary>
        /// Passes -1 so that the three-argument overload appends the row at the end of its own
        /// block.
        /// </summary>
        private ListViewItem CreateListViewItem(Include include, bool systemActivyInclude)
        {
            return CreateListViewItem(include, systemActivyInclude, -1);
        }

        /*
        * Note:
        * 
        * Option-1       index=-1
        * 
        * Sys1 User1
        * Sys2 User2 <- Insert X here = index
        * Sys3 User3
        * 
        * Option-2        index=0
        * 
        * * X <- Insert X here = index
        * Sys1 User1
        * Sys2 User2
        * Sys3 User3
        * 
        * Option-3        index=n
        * 
        * Sys1 User1
        * Sys2 User2
        * Sys3 User3 X <- Insert X here = index
        * 
        */

        private ListViewItem CreateListViewItem(Include include, bool systemActivity, int index)
        {
            // index is relative to the kind of row. For an activity include it is an activity
            // index and is shifted past the system rows. For a system include it is already a list
            // row. Example with 3 system rows: an activity include at index 1 goes to row 4; with
            // -1 it goes to row Items.Count; a system include with -1 goes to row 3, just before
            // the first activity row.
            ListViewItem listViewItem = new ListViewItem();

            if (!systemActivity)
            {
                if (index == -1)
                {
                    index = includesList.Items.Count;
                }
                else
                {
                    index += numOfSystemIncludes;
                }
            }
            else
            {
                if (index == -1)
                {
                    index = numOfSystemIncludes;
                }

                // Counted for every system row, including ones placed with an explicit index, so
                // that later activity rows are shifted correctly.
                numOfSystemIncludes++;
            }

            // Sets an alternating default state from the row count before insertion; UpdateRowIcon
            // below replaces it for script includes, so only non-script rows keep it.
            if (includesList.Items.Count % 2 == 0)
            {
                listViewItem.StateImageIndex = (int)ListViewCheckBoxStateEnum.UncheckedNormal;
            }
            else
            {
                listViewItem.StateImageIndex = (int)ListViewCheckBoxStateEnum.CheckedNormal;
            }

            // Items.Insert throws if index is greater than Items.Count, so the indices in an event
            // must match the rows currently shown.
            includesList.Items.Insert(index, listViewItem);

            // Tag must be set before UpdateRowIcon is called, because UpdateRowIcon reads the
            // include back from it.
            listViewItem.Tag = include;
            UpdateRowIcon(listViewItem, systemActivity);

            AdjustColumnWidth();

            return listViewItem;
        }

        /// <summary>
        /// Derives the tooltip, checkbox state, icon and text from the Include in item.Tag. A row
        /// flagged systemActivity gets a disabled checkbox and a grey icon only when a derived
        /// activity is shown; when the system activity itself is shown, its rows look like normal
        /// rows.
        /// </summary>
        private void UpdateRowIcon(ListViewItem item, bool systemActivity)
        {
            Include include = item.Tag as Include;

            item.ToolTipText = include.TooltipText;

            // Rows whose include is not a ScriptInclude keep whatever StateImageIndex they already
            // had.
            ScriptInclude scriptInclude = include as ScriptInclude;
            if (scriptInclude != null)
            {
                if (systemActivity && !ShowingSystemActivity())
                {
                    if (scriptInclude.AutoInclude)
                    {
                        // The disabled states are never toggled by includesList_MouseDown, which
                        // only flips between the two Normal states.
                        item.StateImageIndex = (int)ListViewCheckBoxStateEnum.CheckedDisabled;
                    }
                    else
                    {
                        item.StateImageIndex = (int)ListViewCheckBoxStateEnum.UncheckedDisabled;
                    }
                }
                else
                {
                    if (scriptInclude.AutoInclude)
                    {
                        item.StateImageIndex = (int) ListViewCheckBoxStateEnum.CheckedNormal;
                    }
                    else
                    {
                        item.StateImageIndex = (int) ListViewCheckBoxStateEnum.UncheckedNormal;
                    }
                }
            }

            // An invalid include shows the warning icon whatever its library type.
            if (!include.Valid)
            {
                item.ImageIndex = (int)IncludeIcon.Warning;
            }
            else
            {
                // Only Script has a case, so rows of other library types keep their previous
                // ImageIndex. The Script case dereferences scriptInclude, so a Script include is
                // expected to be a ScriptInclude.
                LibraryType type = include.LibraryType;
                switch (type)
                {
                    case LibraryType.Script:
                        if (systemActivity && !ShowingSystemActivity())
                        {
                            if (scriptInclude.Encrypted)
                            {
                                item.ImageIndex = (int)IncludeIcon.EncryptedSystemScript;
                            }
                            else
                            {
                                item.ImageIndex = (int)IncludeIcon.UnencryptedSystemScript;
                            }
                        }
                        else
                        {
                            if (scriptInclude.Encrypted)
                            {
                                item.ImageIndex = (int)IncludeIcon.EncryptedScript;
                            }
                            else
                            {
                                item.ImageIndex = (int)IncludeIcon.UnencryptedScript;
                            }
                        }
                        break;
                }
            }

            item.Text = include.ToString();
        }

        /// <summary>
        /// The body runs once per page, guarded by includesList being null, so image lists are
        /// filled and handlers attached only once even though RefreshPage calls this method every
        /// time.
        /// </summary>
        private void InitializeControls()
        {
            if (includesList == null)
            {
                // The lookups use the control names as keys, so these strings must match the names
                // given to the child controls and toolbar items.
                includesList = Controls["includesList"] as ListView;
                includeToolStrip = Controls["IncludesToolStrip"] as ToolStrip;
                icbDelete = includeToolStrip.Items["icbDeleteInclude"] as ToolStripButton;
                icbMoveUp = includeToolStrip.Items["icbIncludeMoveUp"] as ToolStripButton;
                icbMoveDown = includeToolStrip.Items["icbIncludeMoveDown"] as ToolStripButton;

                // Added in IncludeIcon order: warning, script, protected script, then the grey
                // versions used for system scripts.
                imgList.Images.Add(Resources.warning);
                imgList.Images.Add(Resources.prontoScriptLibraryIcon);
                imgList.Images.Add(Resources.prontoScriptProtectedLibraryIcon);
                imgList.Images.Add(Resources.prontoScriptLibraryGreyIcon);
                imgList.Images.Add(Resources.prontoScriptProtectedLibraryGreyIcon);
                includesList.SmallImageList = imgList;

                // The checkbox images are drawn at runtime with CheckBoxRenderer, each onto its
                // own 16x16 bitmap, and take the current visual style.
                stateImageList = new ImageList();
                Bitmap bitmap = new Bitmap(16, 16);
                Graphics bitmapGraphics = Graphics.FromImage(bitmap);
                CheckBoxRenderer.DrawCheckBox(bitmapGraphics, new System.Drawing.Point(0, 0), System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal);

                Bitmap uncheckBitmap = new Bitmap(16, 16);
                bitmapGraphics = Graphics.FromImage(uncheckBitmap);
                CheckBoxRenderer.DrawCheckBox(bitmapGraphics, new System.Drawing.Point(0, 0), System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);

                Bitmap checkBitmapPressed = new Bitmap(16, 16);
                bitmapGraphics = Graphics.FromImage(checkBitmapPressed);
                CheckBoxRenderer.DrawCheckBox(bitmapGraphics, new System.Drawing.Point(0, 0), System.Windows.Forms.VisualStyles.CheckBoxState.CheckedPressed);

                Bitmap uncheckBitmapDisabled = new Bitmap(16, 16);
                bitmapGraphics = Graphics.FromImage(uncheckBitmapDisabled);
                CheckBoxRenderer.DrawCheckBox(bitmapGraphics, new System.Drawing.Point(0, 0), System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled);

                // This order defines what each ListViewCheckBoxStateEnum value shows: 0 unchecked,
                // 1 checked, 2 unchecked disabled, 3 checked pressed.
                stateImageList.Images.Add(uncheckBitmap);
                stateImageList.Images.Add(bitmap);
                stateImageList.Images.Add(uncheckBitmapDisabled);
                stateImageList.Images.Add(checkBitmapPressed);
                includesList.StateImageList = stateImageList;

                // Checkbox clicks are handled by hit-testing the state image in
                // includesList_MouseDown rather than through the list's own checkbox support.
                includesList.MouseDown += includesList_MouseDown;

                // Creates a single column with width -2 (size to the header); AdjustColumnWidth
                // later sets it to the client width.
                includesList.Columns.Add("Column");
                includesList.Columns[0].Width = -2;
                // Enables the drag handlers below, which handle both reordering rows within the
                // list and dropping libraries dragged in from elsewhere.
                includesList.AllowDrop = true;

                includesList.DragOver += IncludesListDragOver;
                includesList.DragEnter += IncludesListDragEnter;
                includesList.DragDrop += IncludesListDragDrop;
                includesList.ItemDrag += IncludesListItemDrag;
                includesList.QueryContinueDrag += IncludesListQueryContinueDrag;
                includesList.GiveFeedback += IncludesListGiveFeedback;
                includesList.KeyDown += includesList_KeyDown;
                includesList.DoubleClick += includesList_DoubleClick;

                InitializeMenuCommands();
            }
        }

        /// <summary>
        /// Toggles the auto-include flag when a click lands on a row's state image. Clicks
        /// elsewhere, on empty space or on non-script rows return without any change.
        /// </summary>
        private void includesList_MouseDown(object sender, MouseEventArgs e)
        {
            ListViewHitTestInfo hit = includesList.HitTest(e.Location);
            if (hit.Item == null)
            {
                return;
            }

            ScriptInclude si = hit.Item.Tag as ScriptInclude;
            if (si == null)
            {
                // State image should only appears for script includes so any
                // other type of include shouldn't be checkable but need to be
                // double checked that it is not.
                return;
            }

            if (hit.Location == ListViewHitTestLocations.StateImage)
            {
                bool ai = false;

                // Make sure that only one list item is selected, if we are going to change the 
                // checkbox due to a mouse click in a checkbox.
                includesList.SelectedItems.Clear();
                // Selecting only the clicked row keeps the click from leaving an earlier
                // multi-selection in place.
                hit.Item.Selected = true;

                // Only the two Normal states toggle; a disabled state (a system row seen from a
                // derived activity) reaches the final else and no command is sent.
                if (hit.Item.StateImageIndex == (int)ListViewCheckBoxStateEnum.CheckedNormal)
                {
                    ai = false;
                    hit.Item.StateImageIndex = (int)ListViewCheckBoxStateEnum.UncheckedNormal;
                }
                else if (hit.Item.StateImageIndex == (int)ListViewCheckBoxStateEnum.UncheckedNormal)
                {
                    ai = true;
                    hit.Item.StateImageIndex = (int)ListViewCheckBoxStateEnum.CheckedNormal;
                }
                else
                {
                    return;
                }

                // The new value is sent as one-element arrays. This page is passed to
                // SubmitCommand as the initiator, which is what activity_IncludeListChanged
                // compares against e.Initiator.
                LibraryAutoIncludeCommand lic = new LibraryAutoIncludeCommand(activity, new ScriptInclude[] { si }, new bool[] { ai });
                // A command the manager does not accept is disposed here.
                if (!commandManager.SubmitCommand(this, lic))
                {
                    lic.Dispose();
                    lic = null;
                }
            }
        }

        /// <summary>
        /// Another checkbox path driven by ItemCheck events; it is ignored while updating. Any new
        /// state other than Checked or Unchecked is logged, and the command is still submitted with
        /// false.
        /// </summary>
        private void includesList_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (updating)
            {
                return;
            }

            ScriptInclude si = includesList.Items[(e.Index)].Tag as ScriptInclude;
            Log.Assert(si != null);

            if (si != null)
            {
                bool ai = false;
                LibraryAutoIncludeCommand lic;
                switch (e.NewValue)
                {
                    case CheckState.Checked:
                        ai = true;
                        break;
                    case CheckState.Unchecked:
                        ai = false;
                        break;
                    default:
                        Log.Error("Invalid checkbox state");
                        break;
                }

                {
                    lic = new LibraryAutoIncludeCommand(activity, new ScriptInclude[] { si }, new bool[] { ai });
                    if (!commandManager.SubmitCommand(this, lic))
                    {
                        lic.Dispose();
                        lic = null;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the first selected include in an external application, but only if its library
        /// object is a LibraryScript whose file exists and is not protected.
        /// </summary>
        private void includesList_DoubleClick(object sender, System.EventArgs e)
        {
            if (includesList.SelectedItems.Count > 0)
            {
                Include include = includesList.SelectedItems[0].Tag as Include;

                LibraryScript libraryObject = include.LibraryObject as LibraryScript;
                if (libraryObject != null
                    && !libraryObject.UnexistingFile
                    && !libraryObject.Protected)
                {
                    libraryObject.EditInExternalApplication();
                }
            }
        }

        /// <summary>
        /// Ctrl+A selects every row, and Space with no modifiers toggles auto-include across the
        /// selection; neither key does anything when no row is selected.
        /// </summary>
        private void includesList_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (includesList.SelectedItems.Count == 0)
            {
                return;
            }


            if (e.Control && e.KeyCode == Keys.A)
            {
                // Select all rows
                foreach (ListViewItem item in includesList.Items)
                {
                    item.Selected = true;
                }
            }
            else if (e.Modifiers == Keys.None && e.KeyCode == Keys.Space)
            {
                // Toggle AutoInc in all selected rows

                // Check if this is a system activity include
                if (includesList.SelectedIndices[0] < numOfSystemIncludes && !ShowingSystemActivity())
                {
                    // Do not modify StateImageIndex since it is a system activity include
                    return;
                }

                // First pass: autoIncludeSelectedItems stays true only if every selected row is a
                // script that is already auto-included, and the loop stops at the first row that
                // is not. Any selected non-script row cancels the whole toggle.
                bool autoIncludeSelectedItems = true;
                for (int i = 0; i < includesList.SelectedItems.Count && autoIncludeSelectedItems != false; i++)
                {
                    ScriptInclude scriptInclude = includesList.SelectedItems[i].Tag as ScriptInclude;
                    if (scriptInclude == null)
                    {
                        return;
                    }

                    if (!scriptInclude.AutoInclude)
                    {
                        autoIncludeSelectedItems = false;
                    }
                }

                // Second pass: only rows whose flag equals autoIncludeSelectedItems are collected,
                // and each gets the opposite value. Example: for a selection {on, off, on} the
                // first pass yields false, so only the off row is switched on; for {on, on} both
                // rows are switched off.
                List<ScriptInclude> scriptIncludes = new List<ScriptInclude>();
                List<bool> autoIncludes = new List<bool>();
                List<int> indexes = new List<int>();

                // Select all those rows that must change the AutoInclude attribute
                for (int i = 0; i < includesList.SelectedItems.Count; i++)
                {
                    ScriptInclude scriptInclude = includesList.SelectedItems[i].Tag as ScriptInclude;
                    if (scriptInclude == null)
                    {
                        return;
                    }

                    if (scriptInclude.AutoInclude == autoIncludeSelectedItems)
                    {
                        scriptIncludes.Add(scriptInclude);
                        autoIncludes.Add(!autoIncludeSelectedItems);
                        // SelectedIndices[i] pairs with SelectedItems[i] and records which row to
                        // repaint once the command is accepted.
                        indexes.Add(includesList.SelectedIndices[i]);
                    }
                }

                // Submit command to change scriptInclude.AutoInclude properties
                LibraryAutoIncludeCommand lic = new LibraryAutoIncludeCommand(activity, scriptIncludes.ToArray(), autoIncludes.ToArray());
                // Rows are repainted only after the command is accepted; if it is rejected, the
                // command is disposed and the rows keep their old images.
                if (!commandManager.SubmitCommand(this, lic))
                {
                    lic.Dispose();
                    lic = null;
                    return;
                }
                
                // Change StateImageIndex of ListView items
                int stateImageIndex;
                if (autoIncludeSelectedItems)
                {
                    stateImageIndex = (int)ListViewCheckBoxStateEnum.UncheckedNormal;
                }
                else
                {
                    stateImageIndex = (int)ListViewCheckBoxStateEnum.CheckedNormal;
                }

                // Change StateImageIndex of ListView items
                for (int i = 0; i < indexes.Count; i++)
                {
                    includesList.Items[indexes[i]].StateImageIndex = stateImageIndex;
                }
            }
        }

        /// <summary>
        /// Mirrors a change in the model into the list. A sender that is a SystemActivity marks the
        /// event indices as rows of system includes rather than activity indices. One event can
        /// carry several flags, and each is applied in turn; file changes and auto-include changes
        /// both just redraw the affected rows.
        /// </summary>
        private void activity_IncludeListChanged(object sender, IncludeListChangeEventArgs e)
        {
            bool systemInclude = false;
            SystemActivity systemActivity = sender as SystemActivity;

            if (systemActivity != null)
            {
                // this was a system include;
                systemInclude = true;
            }

            // Events caused by this page through SubmitCommand(this, ...) are skipped. Paths that
            // submit with a null initiator, such as PerformDelete, PerformPaste and drops, depend
            // on this handler to update the rows.
            if (e.Initiator == this)
            {
                return;
            }

            if (e.Added || e.Restored)
            {
                AddInclude(e.Count, e.Item, e.Index, systemInclude);
            }
            if (e.Deleted)
            {
                RemoveInclude(e.Count, e.Item, e.Index, systemInclude);
            }
            if (e.Reordered)
            {
                ReorderIncludes(e.Count, e.Item, e.Index, systemInclude);
            }
            if (e.FileDeleted || e.FileModified)
            {
                UpdateInclude(e.Count, e.Item, e.Index, systemInclude);
            }
            if (e.AutoIncluded)
            {
                UpdateInclude(e.Count, e.Item, e.Index, systemInclude);
            }
        }

        /// <summary>
        /// Starts dragging the selected includes only if they could move in at least one direction.
        /// DoDragDrop blocks until the drag ends, so the cleanup after it runs once the drop or
        /// cancel has happened.
        /// </summary>
        private void IncludesListItemDrag(object sender, ItemDragEventArgs e)
        {
            if (includesList.SelectedItems.Count > 0)
            {
                if (!MoveDownAllowed() && !MoveUpAllowed())
                {
                    return;
                }

                DraggedIncludes draggedIncludes = new DraggedIncludes();
                int i, count = includesList.SelectedItems.Count;
                for (i = 0; i < count; i++)
                {
                    draggedIncludes.Add(includesList.SelectedItems[i].Tag as Include);
                }

                dragImage = draggedIncludes.DragImage(includesList.SelectedItems);
                dragObject = new DragObject(draggedIncludes, dragImage);
                dragObject.SetKeyState();

                if (dragImage != null)
                {
                    dragImage.StartDrag(0, 2, -dragObject.DragCursor.Size.Height / 2);
                }

                includesList.DoDragDrop(dragObject, DragDropEffects.All);

                draggedIncludes.Clear();
                if (dragImage != null)
                {
                    dragImage.CompleteDrag();
                    dragImage.DestroyImageList();
                    dragImage.Dispose();
                    dragImage = null;
                }
            }
        }

        /// <summary>
        /// Turns a drop into a single command: LibraryMove reorders the dragged includes within the
        /// activity, and LibraryInsert builds a new script include from a dragged library.
        /// </summary>
        private void IncludesListDragDrop(object sender, DragEventArgs e)
        {
            DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;

            if (dragObject == null)
            {
                return;
            }

            Command command = null;

            switch (dragObject.DragOperation)
            {
                case DragOperation.LibraryMove:

                    DraggedIncludes items = dragObject.DragElement as DraggedIncludes;
                    if (items == null)
                    {
                        Log.Assert(false);
                        return;
                    }

                    Include currentItem;

                    // Activity position of the first dragged include; it is used to pick the
                    // direction and, like newIndex, is converted to a list row below.
                    int currentIndex = activity.IndexOf(items[0]);
                    int newIndex;

                    Point p = includesList.PointToClient(new Point(e.X, e.Y));
                    ListViewHitTestInfo hit = includesList.HitTest(p);

                    // If the drop did not hit any row, the target falls back to the last row, so a
                    // drop in the empty space below the rows moves the includes down to the end.
                    if (hit.Item == null)
                    {
                        // the drop location was not in the listview        
                        currentItem = includesList.Items[includesList.Items.Count - 1].Tag as Include;
                        newIndex = activity.IndexOf(currentItem);
                    }
                    else
                    {
                        // the drop location was in the listview
                        currentItem = hit.Item.Tag as Include;
                        newIndex = activity.IndexOf(currentItem);
                    }

                    // Converts activity indices to list rows so they can be compared and used to
                    // index includesList.Items. Example with 2 system rows: activity indices 1 and
                    // 4 become rows 3 and 6.
                    if (!ShowingSystemActivity())
                    {
                        newIndex += numOfSystemIncludes;
                        currentIndex += numOfSystemIncludes;
                    }
                    
                    int[] oldIndexes = new int[items.Count];
                    int[] newIndexes = new int[items.Count];
                    Include[] reorderItems = new Include[items.Count];

                    // Dropping onto the row of the first dragged include does nothing.
                    if (currentIndex == newIndex)
                    {
                        return;
                    }

                    if (newIndex < currentIndex)
                    {
                        // move up
                        if (!MoveUpAllowed())
                        {
                            return;
                        }

                        // Moving up: the i-th dragged include is sent just after the model
                        // position of the row at newIndex + i, counted including deleted includes.
                        // Example: if the target row's include is at model index 2, the first
                        // dragged include goes to 3.
                        for (int i = 0; i < items.Count; i++)
                        {
                            Include item = items[i];
                            oldIndexes[i] = activity.IndexOfIncludingDeleted(item);

                            Include currItem = includesList.Items[newIndex + i].Tag as Include;
                            newIndexes[i] = activity.IndexOfIncludingDeleted(currItem) + 1;

                            reorderItems[i] = item;
                        }
                    }
                    else
                    {
                        // move down
                        if (!MoveDownAllowed())
                        {
                            return;
                        }

                        // Counts how many dragged includes lie above the drop target; once they
                        // leave, the target's model index shrinks by that many. Example with no
                        // system rows: dragging A (0) and B (1) onto D at index 3 gives a count of
                        // 2, so the targets are 3 - 2 + 1 = 2 and then 3.
                        int numOfItemToMove = 0;

                        // calculate how many items to remove in the destination
                        // since we cant rely on active.IndexOfIncludingDeleted()
                        // since that index cannot be used in the include listview

                        //      A
                        //      B^  this item is still in th listview and occupy SPACE here
                        //      C   this item is about to be moved here
                        // so we have to account for this

                        for (int i = 0; i < items.Count; i++)
                        {
                            int idx = activity.IndexOf(items[i]);
                            if (idx < newIndex)
                            {
                                numOfItemToMove++;
                            }
                        }


                        int lastIndex = -1;
                        for (int i = 0; i < items.Count; i++)
                        {
                            Include item = items[i];
                            oldIndexes[i] = activity.IndexOfIncludingDeleted(item);

                            // Only the first dragged include is placed relative to the target row;
                            // the others follow at consecutive indices.
                            if (lastIndex == -1)
                            {
                                Include currItem = includesList.Items[newIndex].Tag as Include;
                                lastIndex = activity.IndexOfIncludingDeleted(currItem) - numOfItemToMove + 1;
                            }
                            else
                            {
                                lastIndex++;
                            }

                            newIndexes[i] = lastIndex;
                            reorderItems[i] = item;
                        }

                    }

                    // The command receives the dragged includes and their target indices in
                    // matching order.
                    command = new IncludeReorderCommand(activity, reorderItems, newIndexes);
                    break;

                case DragOperation.LibraryInsert:
                    // The dragged element is a library; dataManager builds a script include from
                    // it, and that include is handed to an insert command.
                    LibraryScript lib = dragObject.DragElement as LibraryScript;
                    ScriptInclude include = dataManager.CreateScriptInclude(lib);
                    command = new IncludeInsertCommand(activity, include);
                    break;

                // Returning here means command is never null when it reaches SubmitCommand below.
                default:
                    // do nothing
                    return;

            }

            // With a null initiator the resulting IncludeListChanged event is not skipped, so
            // ReorderIncludes or AddInclude update the rows.
            if (!commandManager.SubmitCommand(null, command))
            {
                command.Dispose();
                command = null;
            }
        }

        // event handler.        
        private void IncludesListDragEnter(object sender, DragEventArgs e)
        {
            // Any data is reported as Move on entry; DragOver then narrows the effect for each
            // kind of drag operation.
            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// The effect starts at None, so anything that is not a DragObject with a known operation
        /// shows no-drop. Library inserts take whatever effect the source allows, while moves
        /// switch the drag cursor to MainForm.MoveCursor.
        /// </summary>
        private void IncludesListDragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;

            DragObject dragObject = e.Data.GetData(typeof(DragObject)) as DragObject;
            if (dragObject == null)
            {
                return;
            }

            switch (dragObject.DragOperation)
            {
                case DragOperation.LibraryInsert:
                    e.Effect = e.AllowedEffect;
                    break;
                case DragOperation.LibraryMove:
                    dragObject.DragCursor = MainForm.MoveCursor;
                    e.Effect = DragDropEffects.Move;
                    break;
                default:
                    e.Effect = DragDropEffects.None;
                    break;
            }
            dragObject.ShowImage();
        }

        /// <summary>
        /// Only drags that started in this list, where dragObject is set, get custom cursors; all
        /// other drags keep the default ones.
        /// </summary>
        void IncludesListGiveFeedback(object sender, GiveFeedbackEventArgs e)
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
        /// On drop or cancel it clears dragObject, which ends the custom feedback, and hides the
        /// drag image; otherwise it refreshes the key state and moves the drag image.
        /// </summary>
        void IncludesListQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (e.Action == DragAction.Cancel || e.Action == DragAction.Drop)
            {
                dragObject = null;
                if (dragImage != null)
                {
                    dragImage.HideImage(true);
                }
            }

            if (dragObject != null)
            {
                dragObject.SetKeyState();
                if (dragImage != null)
                    dragImage.DragImage();
            }
        }

        /// <summary>
        /// Signature used to marshal UpdateInclude onto the control's thread.
        /// </summary>
        private delegate void UpdateIncludeDelegate(int count, Include[] includes, int[] indices, bool initiatedBySystemActivity);
        /// <summary>
        /// Redraws the rows of changed includes. When called from another thread it re-invokes
        /// itself on the UI thread with the same arguments. Indices from the system activity are
        /// used as list rows directly, while the others are shifted past the system rows.
        /// </summary>
        private void UpdateInclude(int count, Include[] includes, int[] indices, bool initiatedBySystemActivity)
        {
            if (this.InvokeRequired)
            {
                object[] args = new object[] { count, includes, indices, initiatedBySystemActivity };
                this.Invoke(new UpdateIncludeDelegate(UpdateInclude), args);
                return;
            }

            BeginUpdate();
            for (int i = 0; i < count; i++)
            {
                int index = indices[i];

                if (!initiatedBySystemActivity)
                {
                    index += numOfSystemIncludes;
                }

                // An index outside the list makes Items[index] throw; the catch skips that row and
                // continues with the remaining ones.
                try
                {
                    ListViewItem item = includesList.Items[index];
                    UpdateRowIcon(item, initiatedBySystemActivity);
                }
                catch
                {
                }
            }
            EndUpdate();
        }

        /// <summary>
        /// Moves existing rows for a reorder event in two passes: first each reordered row is found
        /// by reference in its Tag and removed, then each is inserted at its target row and
        /// selected. Example: for rows A B C D with A moving to 2, removal gives B C D and
        /// insertion gives B C A D. Includes that are not found are skipped.
        /// </summary>
        private void ReorderIncludes(int count, Include[] includes, int[] indices, bool initiatedBySystemActivity)
        {
            includesList.SelectedItems.Clear();

            if (!initiatedBySystemActivity)
            {
                for (int i = 0; i < count; i++)
                {
                    // The caller's indices array is modified in place, shifted past the system
                    // rows.
                    indices[i] = indices[i] + numOfSystemIncludes;
                }
            }

            ListViewItem[] reordered = new ListViewItem[count];
            Include item = null;

            bool reorderedItemFound;

            // Search all listviewitems, find reordered items, update them
            for (int x = 0; x < count; x++)
            {
                reorderedItemFound = false;

                for (int y = 0; y < includesList.Items.Count && !reorderedItemFound; y++)
                {
                    item = includesList.Items[y].Tag as Include;
                    if (item != null && item == includes[x])
                    {
                        // store a local reference, when the item is removed below, the
                        // search above will fail with a Length=0 array
                        reordered[x] = includesList.Items[y];
                        reorderedItemFound = true;
                    }
                }

                if (!reorderedItemFound)
                {
                    reordered[x] = null;
                }
                else
                {
                    includesList.Items.Remove(reordered[x]); // NB! use the local reference
                }
            }

            for (int i = 0; i < count; i++)
            {
                if (reordered[i] != null)
                {
                    // NB! use the local reference
                    includesList.Items.Insert(indices[i], reordered[i]);
                    reordered[i].Selected = true;
                    reordered[i].Focused = true;
                }
            }
        }

        /// <summary>
        /// Inserts and selects rows for added or restored includes after clearing the previous
        /// selection. An index of -1 marks an include that is already shown and is skipped; any
        /// other index goes to CreateListViewItem, which shifts activity indices past the system
        /// rows.
        /// </summary>
        private void AddInclude(int count, Include[] includes, int[] indices, bool systemInclude)
        {
            BeginUpdate();
            includesList.SelectedItems.Clear();

            ListViewItem item;
            for (int i = 0; i < count; i++)
            {
                if (indices[i] == -1)
                {
                    // Item is already added
                    item = null;
                }
                else
                {
                    item = CreateListViewItem(includes[i], systemInclude, indices[i]);
                }

                if (item != null)
                {
                    item.Selected = true;
                }
            }
            AdjustColumnWidth();
            EndUpdate();
        }

        /// <summary>
        /// Removes one row for each entry in indices, then selects a neighbouring row. A system
        /// index is used as a row directly and lowers the system count; an activity index is
        /// shifted by the current count. Selection goes to the lowest removed row, clamped to the
        /// last row. Example: removing rows 3 and 4 of 5 leaves 3 rows, so row 2 is selected;
        /// removing row 1 of 4 when count is 1 selects row 0.
        /// </summary>
        private void RemoveInclude(int count, Include[] includes, int[] indices, bool systemInclude)
        {
            BeginUpdate();
            includesList.SelectedItems.Clear();

            int selectedIndex = -1;
            for (int i = 0; i < indices.Length; i++)
            {
                int index = indices[i];

                if (systemInclude)
                {
                    numOfSystemIncludes--;
                }
                else
                {
                    index += numOfSystemIncludes;
                }

                if ((selectedIndex == -1) || (index < selectedIndex))
                {
                    selectedIndex = index;
                }

                // Removing a row shifts the later rows up, so each index must already refer to the
                // list as it stands after the earlier removals in this loop.
                includesList.Items[index].Remove();
            }

            if (selectedIndex > -1)
            {
                int itemCount = includesList.Items.Count;

                if (selectedIndex >= itemCount)
                {
                    // last of item was deleted, select last one after deleted
                    if (itemCount > 0)
                    {
                        selectedIndex = itemCount - 1;
                    }
                    else
                    {
                        selectedIndex = -1;
                    }
                }
                else if (selectedIndex == count)
                {
                    // select the previous of the first of the deleted
                    selectedIndex--;
                }

                if (selectedIndex != -1)
                {
                    includesList.Items[selectedIndex].Selected = true;
                }
            }
            AdjustColumnWidth();
            EndUpdate();
        }


        /// <summary>
        /// Binds each toolbar button to an execute handler and to an update handler that sets
        /// Enabled from MoveUpAllowed, MoveDownAllowed or IsDeleteAllowed.
        /// </summary>
        private void InitializeMenuCommands()
        {
            menuCommandManager = new MenuCommandManager();

            menuCommandManager.AddCommand(new MenuCommand("MoveUp",
                new MenuCommand.ExecuteHandler(OnMoveUp),
                new MenuCommand.UpdateHandler(OnUpdateMoveUp)),
                null, icbMoveUp);

            menuCommandManager.AddCommand(new MenuCommand("MoveDown",
                new MenuCommand.ExecuteHandler(OnMoveDown),
                new MenuCommand.UpdateHandler(OnUpdateMoveDown)),
                null, icbMoveDown);

            menuCommandManager.AddCommand(new MenuCommand("Delete",
                new MenuCommand.ExecuteHandler(OnDelete),
                new MenuCommand.UpdateHandler(OnUpdateDelete)),
                null, icbDelete);
        }

        private void OnDelete(MenuCommand command)
        {
            PerformDelete();
        }

        private void OnUpdateDelete(MenuCommand command)
        {
            command.Enabled = IsDeleteAllowed();
        }

        /// <summary>
        /// Moves each selected row up by one in the list immediately, then submits a reorder
        /// command with this page as the initiator so that the echoed event is skipped. The target
        /// for each include is the model index, counting deleted includes, of the row that was
        /// above it.
        /// </summary>
        private void OnMoveUp(MenuCommand command)
        {
            if (!MoveUpAllowed())
            {
                return;
            }

            Include[] reorderItems;
            int[] oldIndexes;
            int[] newIndexes;

            int count = includesList.SelectedItems.Count;

            reorderItems = new Include[count];
            oldIndexes = new int[count];
            newIndexes = new int[count];

            int i;

            for (i = 0; i < count; i++)
            {
                // Computed for all selected rows before any row moves, each from the row directly
                // above it.
                oldIndexes[i] = activity.IndexOfIncludingDeleted(includesList.Items[includesList.SelectedIndices[i] - 1].Tag as Include);
            }

            for (i = 0; i < count; i++)
            {
                ListViewItem item = includesList.SelectedItems[i];
                Include currItem = includesList.SelectedItems[i].Tag as Include;
                newIndexes[i] = activity.IndexOfIncludingDeleted(currItem);

                int index = includesList.SelectedIndices[i];
                reorderItems[i] = item.Tag as Include;

                // The row is removed and re-inserted one position higher; the first row moved
                // takes the focus.
                includesList.Items.Remove(item);
                includesList.Items.Insert(index - 1, item);

                if (i == 0)
                {
                    includesList.Items[index - 1].Focused = true;
                }
            }

            IncludeReorderCommand irc = new IncludeReorderCommand(activity, reorderItems, oldIndexes);
            if (!commandManager.SubmitCommand(this, irc))
            {
                return;
            }

            // Scrolls so that the topmost selected row is visible after the move.
            int firstIndex = -1;
            if (includesList.SelectedIndices.Count > 0)
            {
                firstIndex = includesList.SelectedIndices[0];
            }

            if (firstIndex >= 0)
            {
                includesList.EnsureVisible(firstIndex);
            }
        }

        /// <summary>
        /// Mirror of OnMoveUp: the targets are the model indices of the rows below. Rows are moved
        /// from the bottom of the selection upward, so a moved row never swaps with a selected row
        /// that has not been handled yet.
        /// </summary>
        private void OnMoveDown(MenuCommand command)
        {
            if (!MoveDownAllowed())
            {
                return;
            }

            Include[] reorderItems;
            int[] oldIndexes;
            int[] newIndexes;

            int count = includesList.SelectedItems.Count;

            reorderItems = new Include[count];
            oldIndexes = new int[count];
            newIndexes = new int[count];

            int i;

            for (i = 0; i < count; i++)
            {
                oldIndexes[i] = activity.IndexOfIncludingDeleted(includesList.Items[includesList.SelectedIndices[i] + 1].Tag as Include);
            }

            int index;
            ListViewItem item;

            for (i = count - 1; i >= 0; i--)
            {
                index = includesList.SelectedIndices[i];
                item = includesList.SelectedItems[i];

                Include currItem = item.Tag as Include;
                newIndexes[i] = activity.IndexOfIncludingDeleted(currItem);

                reorderItems[i] = item.Tag as Include;

                includesList.Items.RemoveAt(index);
                includesList.Items.Insert(index + 1, item);

                if (i == 0)
                {
                    includesList.Items[index + 1].Focused = true;
                }
            }
            IncludeReorderCommand irc = new IncludeReorderCommand(activity, reorderItems, oldIndexes);
            if (!commandManager.SubmitCommand(this, irc))
            {
                return;
            }

            int firstIndex = -1;
            if (includesList.SelectedIndices.Count > 0)
            {
                firstIndex = includesList.SelectedIndices[0];
            }

            if (firstIndex >= 0)
            {
                includesList.EnsureVisible(firstIndex);
            }
        }

        /// <summary>
        /// Requires at least two rows, a selection, and the first row left unselected. For a
        /// derived activity, no selected row may be a system row or the first activity row, since
        /// moving it would enter the system block. Example with 2 system rows: selecting row 2
        /// gives 2 - 1 &lt; 2, so moving up is refused.
        /// </summary>
        private bool MoveUpAllowed()
        {
            if (includesList.Items.Count <= 1)
            {
                return false;
            }

            if (includesList.SelectedItems.Count == 0)
            {
                return false;
            }

            if (includesList.Items[0].Selected)
            {
                return false;
            }

            foreach (ListViewItem item in includesList.SelectedItems)
            {
                if (item.Index - 1 < numOfSystemIncludes && !ShowingSystemActivity())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same rules applied to the last row; only system rows are blocked here, because the first
        /// activity row can still move down.
        /// </summary>
        private bool MoveDownAllowed()
        {
            if (includesList.Items.Count <= 1)
            {
                return false;
            }

            if (includesList.SelectedItems.Count == 0)
            {
                return false;
            }

            if (includesList.Items[includesList.Items.Count - 1].Selected)
            {
                return false;
            }

            foreach (ListViewItem item in includesList.SelectedItems)
            {
                if (item.Index < numOfSystemIncludes && !ShowingSystemActivity())
                {
                    return false;
                }
            }

            return true;
        }

        private void OnUpdateMoveUp(MenuCommand command)
        {
            command.Enabled = MoveUpAllowed();
        }


        private void OnUpdateMoveDown(MenuCommand command)
        {
            command.Enabled = MoveDownAllowed();
        }

        #region ClipboardHandling

        /// <summary>
        /// Allows a cut for any non-empty selection, unless a derived activity is shown and a
        /// selected row lies within the system block. The early returns when there are no system
        /// rows, or when the system activity is shown, skip the row scan.
        /// </summary>
        public bool IsCutAllowed()
        {
            if (includesList.SelectedItems.Count == 0)
            {
                return false;
            }

            if (numOfSystemIncludes == 0)
            {
                return true;
            }

            if (ShowingSystemActivity())
            {
                return true;
            }

            foreach (ListViewItem item in includesList.SelectedItems)
            {
                if (item.Index < numOfSystemIncludes)
                {
                    return false;
                }
            }

            return true;
        }

        public bool IsCopyAllowed()
        {
            return includesList.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Pasting is offered only when the clipboard holds includes.
        /// </summary>
        public bool IsPasteAllowed(ClipboardContentType contentType)
        {
            return contentType == ClipboardContentType.MultipleSelectionWithIncludes;
        }

        /// <summary>
        /// Delete follows exactly the same rules as cut.
        /// </summary>
        public bool IsDeleteAllowed()
        {
            return IsCutAllowed();
        }

        /// <summary>
        /// Submits a cut command with this page as the initiator, then copies the includes to the
        /// clipboard and removes their rows directly, because the echoed event is skipped. Rows are
        /// collected beforehand so the removal loop does not walk SelectedItems while it changes.
        /// </summary>
        public void PerformCut()
        {
            if (IsCutAllowed())
            {
                Collection<Include> items = new Collection<Include>();
                Collection<ListViewItem> listViewItems = new Collection<ListViewItem>();

                for (int i = 0; i < includesList.SelectedItems.Count; i++)
                {
                    items.Add(includesList.SelectedItems[i].Tag as Include);
                    listViewItems.Add(includesList.SelectedItems[i]);
                }

                IncludeCutCommand icc = new IncludeCutCommand(activity, items);
                if (!commandManager.SubmitCommand(this, icc))
                {
                    icc.Dispose();
                    icc = null;
                    return;
                }

                dataManager.CopyToClipboard(items);

                foreach (ListViewItem item in listViewItems)
                {
                    item.Remove();
                }
            }
        }

        /// <summary>
        /// Copies the selection in two forms: the includes through dataManager, and their file
        /// names one per line as plain text. An empty selection still calls CopyToClipboard with an
        /// empty collection, but sets no text.
        /// </summary>
        public void PerformCopy()
        {
            Collection<Include> includes = new Collection<Include>();
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

            Include include;

            foreach (ListViewItem item in includesList.SelectedItems)
            {
                include = item.Tag as Include;
                includes.Add(include);
                stringBuilder.Append(include.Filename + "\n");
            }

            dataManager.CopyToClipboard(includes);

            if (stringBuilder.Length > 0)
            {
                System.Windows.Forms.Clipboard.SetText(stringBuilder.ToString().Substring(0, (stringBuilder.Length - 1)));// remove last '\n'
            }
        }

        /// <summary>
        /// Keeps only the Include elements from the clipboard, and only when the clipboard holds
        /// includes; otherwise the paste command gets an empty collection. The null initiator lets
        /// activity_IncludeListChanged add the rows.
        /// </summary>
        public void PerformPaste()
        {
            Collection<Element> elements = dataManager.CopyFromClipboard();
            Collection<Include> includes = new Collection<Include>();

            if (MainForm.Clipboard.ContentType == ClipboardContentType.MultipleSelectionWithIncludes
                && elements != null)
            {
                Include include = null;

                for (int i = 0; i < elements.Count; i++)
                {
                    include = elements[i] as Include;
                    if (include != null)
                    {
                        includes.Add(include);
                    }
                }
            }

            IncludePasteCommand ipc =
                    new IncludePasteCommand(activity, includes);

            if (!commandManager.SubmitCommand(null, ipc))
            {
                ipc.Dispose();
                ipc = null;
            }
        }

        /// <summary>
        /// Unlike PerformCut, it removes no rows itself: the command is submitted with a null
        /// initiator and RemoveInclude handles the resulting event.
        /// </summary>
        public void PerformDelete()
        {
            if (IsDeleteAllowed())
            {
                Collection<Include> items = new Collection<Include>();
                Collection<ListViewItem> listViewItems = new Collection<ListViewItem>();

                foreach (ListViewItem item in includesList.SelectedItems)
                {
                    items.Add(item.Tag as Include);
                    listViewItems.Add(item);
                }

                if (items.Count < 1)
                {
                    return;
                }

                IncludeDeleteCommand idc = new IncludeDeleteCommand(activity, items);
                if (!commandManager.SubmitCommand(null, idc))
                {
                    return;
                }

                AdjustColumnWidth();
            }
        }

        #endregion

        #region Utility
        /// <summary>
        /// Sets the single column to the list's client width so the text column fills the visible
        /// area.
        /// </summary>
        private void AdjustColumnWidth()
        {
            includesList.Columns[0].Width = includesList.ClientRectangle.Width;
        }

        /// <summary>
        /// Sets the updating flag together with ListView.BeginUpdate. The flag is a plain bool
        /// rather than a counter, so any EndUpdate clears it, even inside an outer update such as
        /// the one in RefreshPage.
        /// </summary>
        private void BeginUpdate()
        {
            updating = true;
            includesList.BeginUpdate();
        }

        private void EndUpdate()
        {
            includesList.EndUpdate();
            updating = false;
        }
        #endregion
    }
}
