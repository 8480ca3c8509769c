/*
 * Wraps the comctl32 image-list drag functions so that a bitmap follows the cursor over a WinForms
 * control during a drag. A caller creates a native image list, adds bitmaps to it, then calls
 * StartDrag, which begins the native drag and arms the state. Each later DragImage call enters the
 * owner window on the first move and then moves the image to the cursor in the owner's client
 * coordinates. CompleteDrag leaves and ends the drag. The isDragging, startDrag and hWndLast
 * fields carry the drag state between these calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{

    public class ImageDragDrop : IDisposable
    {

        private Control owner;
        private bool isDragging = false;
        /// <summary>
        /// Set when BeginDrag succeeded but DragEnter has not been called yet; the first DragImage
        /// call after StartDrag clears it.
        /// </summary>
        private bool startDrag = false;
        /// <summary>
        /// Window handle last given to DragEnter, kept so that DragLeave in CompleteDrag targets
        /// that same window.
        /// </summary>
        private IntPtr hWndLast = IntPtr.Zero;
        private bool disposed = false;
        private IntPtr imageListHandle = IntPtr.Zero;

        public IntPtr ImageListHandle
        {
            get
            {
                return imageListHandle;
            }
            set
            {
                imageListHandle = value;
            }
        }

        public Control Owner
        {
            get
            {
                return this.owner;
            }
            set
            {
                this.owner = value;
            }
        }

        #region Interop
        [DllImport("comctl32.dll", PreserveSig = true)]
        extern static IntPtr ImageList_Create(int MinCx, int MinCy, int flags, int cInitial, int cGrow);

        [DllImport("comctl32.dll", PreserveSig = true)]
        extern static bool ImageList_Destroy(IntPtr handle);

        [DllImport("comctl32.dll", PreserveSig = true)]
        extern static int ImageList_Add(IntPtr imageHandle, IntPtr hBitmap, IntPtr hMask);

        [DllImport("comctl32", PreserveSig = true)]
        extern static int ImageList_BeginDrag(IntPtr himlTrack, int iTrack, int dxHotspot, int dyHotspot);

        [DllImport("comctl32", PreserveSig = true)]
        extern static void ImageList_EndDrag();

        [DllImport("comctl32", PreserveSig = true)]
        extern static int ImageList_DragEnter(IntPtr hwndLock, int X, int Y);

        [DllImport("comctl32", PreserveSig = true)]
        extern static int ImageList_DragLeave(IntPtr hwndLock);

        [DllImport("comctl32", PreserveSig = true)]
        extern static int ImageList_DragMove(int X, int Y);

        [DllImport("comctl32", PreserveSig = true)]
        extern static int ImageList_DragShowNolock(int show);

        [DllImport("GDI32.dll")]
        extern static bool DeleteObject(IntPtr gdihandle);
        #endregion

        public void StartDrag(int imageIndex)
        {
            StartDrag(imageIndex, 0, 0);
        }

        public void StartDrag(int imageIndex, int xOffset, int yOffset)
        {
            // Ends any drag already in progress, so a second StartDrag never stacks on an open
            // BeginDrag.
            CompleteDrag();
            int nImage = ImageList_BeginDrag(this.ImageListHandle, imageIndex, xOffset, yOffset);
            // Only a nonzero result arms the state; on failure isDragging stays false, so
            // DragImage and CompleteDrag do nothing.
            if (nImage != 0)
            {
                this.isDragging = true;
                this.startDrag = true;
            }
        }

        public void CreateImageList(int minx, int miny, int creationFlags, int initialCount, int growby)
        {
            this.ImageListHandle = ImageList_Create(minx, miny, creationFlags, initialCount, growby);
        }

        public void AddToImageList(ref IntPtr imgHandle, IntPtr mask)
        {
            // The bitmap handle is deleted right after it is added, so the caller must not use
            // imgHandle again.
            int index = ImageList_Add(this.ImageListHandle, imgHandle, mask);
            DeleteObject(imgHandle);
        }

        public bool DestroyImageList()
        {
            return ImageList_Destroy(this.ImageListHandle);
        }

        public bool HideImage(bool hide)
        {
            // Re-reads the owner handle each call. Hiding calls DragLeave; showing calls DragEnter
            // at the cursor converted to client coordinates, e.g. screen (500,300) with the client
            // origin at (400,200) gives (100,100).
            this.hWndLast = this.Owner == null ? IntPtr.Zero : this.Owner.Handle;
            if (hide)
            {
                return ImageList_DragLeave(this.hWndLast) != 0;
            }
            Point point = Cursor.Position;
            if (this.Owner != null)
            {
                point = this.Owner.PointToClient(point);
            }
            return ImageList_DragEnter(this.hWndLast, point.X, point.Y) != 0;
        }

        public void DragImage()
        {
            Point point = new Point(); // prevent false assigned-not-used compile warning.
            if (this.isDragging)
            {
                point = Cursor.Position;
                if (this.Owner != null)
                {
                    point = this.Owner.PointToClient(point);
                }
                // The first move after StartDrag enters the window before moving, because DragMove
                // follows a DragEnter.
                if (this.startDrag)
                {
                    this.hWndLast = this.Owner == null ? IntPtr.Zero : this.Owner.Handle;
                    ImageList_DragEnter(this.hWndLast, point.X, point.Y);
                    this.startDrag = false;
                }
                ImageList_DragMove(point.X, point.Y);
            }
        }

        public void CompleteDrag()
        {
            // Does nothing unless a drag is active, so repeated calls or a call before any
            // StartDrag have no effect.
            if (this.isDragging)
            {
                ImageList_DragLeave(this.hWndLast);
                ImageList_EndDrag();
                // Clearing the handle lets the next drag pick up the owner again through
                // DragImage.
                this.hWndLast = IntPtr.Zero;
                this.isDragging = false;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both the Dispose and finalizer paths end any drag and destroy the image list, and the
        /// disposed flag keeps this from running more than once.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.CompleteDrag();
                this.DestroyImageList();
            }
            this.disposed = true;
        }

        /// <summary>
        /// Runs only if Dispose was never called, since Dispose suppresses finalization.
        /// </summary>
        ~ImageDragDrop()
        {
            Dispose(false);
        }

        #endregion
    }
}
