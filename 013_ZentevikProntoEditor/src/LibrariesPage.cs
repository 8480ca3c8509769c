/*
 * Lists script libraries from a LibraryManager in a grid found by name among the page's controls,
 * and lets the user drag, open or delete them. InitializeGallery builds the columns, hooks the
 * delete menu item and reloads the grid whenever the manager reports a change. Each row's Tag
 * holds its library, and SelectedLibrary reads it back for the drag, double click and delete
 * paths. A drag starts only after the pointer leaves a small box around the press point.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zentevik.Pronto.Controls;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// The "ProntoScript Libraries" tab of the building blocks pane: lists the installed script
    /// libraries in the pane's library grid. A row dragged onto an activity's includes list
    /// includes the library; a double click opens it for editing; Delete removes it.
    /// </summary>
    public class LibrariesPage : TabPage
    {
        private LibraryManager libraryManager;
        private IconListView libraryCategories;
        private DataGridView libraryDataGridView;
        private DragObject dragObject;
        private Rectangle dragBox = Rectangle.Empty;

        public IconListView LibraryCategories
        {
            get { return libraryCategories; }
            set { libraryCategories = value; }
        }

        public LibraryManager LibraryManager
        {
            get { return libraryManager; }
            set { libraryManager = value; }
        }

        public void InitializeGallery()
        {
            // Falls back to the main form's manager when none was assigned; with no manager or no
            // control named libraryDataGridView the method returns with nothing built.
            if (libraryManager == null)
                libraryManager = MainForm.LibraryManager;
            libraryDataGridView = Controls["libraryDataGridView"] as DataGridView;
            if (libraryManager == null || libraryDataGridView == null)
                return;

            // Columns are cleared first, so a repeat call does not add a second set.
            libraryDataGridView.Columns.Clear();
            libraryDataGridView.Columns.Add("Title", "Title");
            libraryDataGridView.Columns.Add("Version", "Version");
            libraryDataGridView.Columns.Add("Author", "Author");
            libraryDataGridView.Columns.Add("File", "File");

            ContextMenuStrip menu = libraryDataGridView.ContextMenuStrip;
            if (menu != null && menu.Items["deleteLibraryMenuItem"] != null)
                menu.Items["deleteLibraryMenuItem"].Click += delegate { DeleteSelectedLibrary(); };

            // Every change reported by the manager rebuilds the whole grid.
            libraryManager.LibrariesChanged += delegate { PopulateLibraries(); };
            PopulateLibraries();
        }

        private void PopulateLibraries()
        {
            // Only script libraries are listed; one that is not a LibraryScript gets an empty
            // title and author.
            libraryDataGridView.Rows.Clear();
            foreach (LibraryObjectBase library in libraryManager.GetLibraries(LibraryType.Script))
            {
                LibraryScript script = library as LibraryScript;
                int index = libraryDataGridView.Rows.Add(
                    script != null ? script.Title : "", library.FormattedVersion(),
                    script != null ? script.Author : "", library.Filename);
                DataGridViewRow row = libraryDataGridView.Rows[index];
                // The row keeps its library so selection maps back to it without a lookup.
                row.Tag = library;
                foreach (DataGridViewCell cell in row.Cells)
                    cell.ToolTipText = library.TooltipText;
            }
        }

        private LibraryObjectBase SelectedLibrary
        {
            get
            {
                if (libraryDataGridView == null || libraryDataGridView.SelectedRows.Count == 0)
                    return null;
                // Only the first selected row counts, and null comes back when its Tag is not a
                // library.
                return libraryDataGridView.SelectedRows[0].Tag as LibraryObjectBase;
            }
        }

        private void DeleteSelectedLibrary()
        {
            LibraryObjectBase library = SelectedLibrary;
            if (library == null)
                return;
            GalleryDeleteMessageBox dlg = new GalleryDeleteMessageBox();
            dlg.Text = Application.ProductName;
            dlg.Message = "Are you sure you want to delete the selected ProntoScript Library?";
            if (dlg.ShowDialog() == DialogResult.Yes)
                libraryManager.Delete(library);
        }

        public void libraryDataGridView_MouseDown(object sender, MouseEventArgs e)
        {
            DataGridView.HitTestInfo hit = libraryDataGridView.HitTest(e.X, e.Y);
            // A press outside any row clears the box, so a following move starts no drag.
            if (hit.RowIndex < 0)
            {
                dragBox = Rectangle.Empty;
                return;
            }
            Size size = SystemInformation.DragSize;
            // A box of the system drag size centred on the press; with a 4 by 4 drag size at (100,
            // 50) it covers x from 98 and y from 48, each 4 pixels wide.
            dragBox = new Rectangle(new Point(e.X - size.Width / 2, e.Y - size.Height / 2), size);
        }

        public void libraryDataGridView_MouseMove(object sender, MouseEventArgs e)
        {
            // Only a left-button move that leaves the box goes on.
            if ((e.Button & MouseButtons.Left) != MouseButtons.Left || dragBox == Rectangle.Empty || dragBox.Contains(e.X, e.Y))
                return;
            // The box is cleared first, so one press starts at most one drag.
            dragBox = Rectangle.Empty;
            LibraryObjectBase library = SelectedLibrary;
            if (library == null || !library.Valid)
                return;
            dragObject = new DragObject(library);
            dragObject.SetKeyState();
            // DoDragDrop returns only when the drag ends, so dragObject is set exactly while this
            // page's drag runs, which is what the feedback and query handlers test.
            libraryDataGridView.DoDragDrop(dragObject, DragDropEffects.All);
            dragObject = null;
        }

        public void libraryDataGridView_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (dragObject == null)
                return;
            e.UseDefaultCursors = false;
            // The drag object's cursor shows over a target that accepts the drop, the main form's
            // no-drop cursor elsewhere.
            Cursor.Current = (e.Effect != DragDropEffects.None) ? dragObject.DragCursor : MainForm.NoDropCursor;
        }

        public void libraryDataGridView_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // SetKeyState runs again on each query while this page's drag is active, as it did
            // before DoDragDrop.
            if (dragObject != null)
                dragObject.SetKeyState();
        }

        public void libraryDataGridView_DoubleClick(object sender, EventArgs e)
        {
            LibraryObjectBase library = SelectedLibrary;
            // A library whose file does not exist is not opened.
            if (library != null && !library.UnexistingFile)
                library.EditInExternalApplication();
        }

        public void libraryDataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
                DeleteSelectedLibrary();
        }
    }
}
