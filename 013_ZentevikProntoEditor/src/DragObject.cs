using System;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Holds object that user is dragging - implements the concept of 'Drag Source'
    /// Made non-abstract to release the .Net 2.0 restriction on dervied generic
    /// classes passed as an argument. Ideally we can go back to an interface if that
    /// constraint goes away.
    /// </summary>
	public class DragObject
    {
        private IDragObject dragElement;
        
        private ImageDragDrop dragImage;
		
		public DragObject(IDragObject element)
		{
			if (element == null)
				throw new ArgumentNullException("dragElement cannot be a null reference");

            this.dragElement = element;
		}
		
		public DragObject(IDragObject element, ImageDragDrop image)
		{
			if (element == null)
				throw new ArgumentNullException("dragElement cannot be a null reference");

            this.dragElement = element;
            // The image may be null, and HideImage and ShowImage then do nothing.
            this.dragImage = image;
		}
        #region Properties
        public IDragObject DragElement
        { 
            get { return this.dragElement; }
        }

        public DragOperation DragOperation
        {
            get { return this.dragElement.DragOperation; }
        }

		/// <summary>
        /// Property to obtain/change the cursor that should be displayed
		/// </summary>
        public virtual Cursor DragCursor
        {
            get
            {
                return this.dragElement.DragCursor;
            } 
            set 
            {
                this.dragElement.DragCursor = value;
            }
        }
        
        public virtual string DragDescription
        {
            get { return this.dragElement.DragDescription; }
        }

        public ImageDragDrop DragImage
        {
            get { return this.dragImage; }
        }
        #endregion
        #region method
        /// <summary>
        /// Hide the drag image, if one exists and we want to hide it
        /// </summary>
        public void HideImage()
        {
            if (this.dragImage != null)
                this.dragImage.HideImage(true);            
        }

        /// <summary>
        /// Display the drag image, if one exists and we want to show it
        /// </summary>
        public void ShowImage()
        {
            if(this.dragImage != null)
                this.dragImage.HideImage(false);           
        }
        public void SetKeyState()
        {
            this.dragElement.SetKeyState();
        }
        #endregion
    }
}
