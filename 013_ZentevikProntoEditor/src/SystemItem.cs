using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// In Pronto CF, System Items link to an array of images.
	/// Based on the state of the system, the Pronto CF firmware decides which image to show.
	/// </summary>
	public class SystemItem : Item, ICfSystemItem, ILink<ImageElement, ElementEventArgs>
	{
		/// <summary>
		/// Raised only while isUpdating is true, so listeners hear nothing until Notify has been
		/// called at least once.
		/// </summary>
		public event EventHandler<SystemItemAttributeChangeEventArgs> SystemItemAttributeChanged;

		protected virtual void OnSystemItemAttributeChanged(object sender, SystemItemAttributeChangeEventArgs e)
		{
			if (isUpdating && SystemItemAttributeChanged != null)
			{
				SystemItemAttributeChanged(sender, e);
			}
		}

		/// <summary>
		/// Bit flags so more validity problems can be combined; None means the item is valid.
		/// </summary>
		[Flags]
		protected enum SystemItemStateFlags : short
		{
			/// <summary>
			/// State is OK.
			/// </summary>
			None = 0x0000,

			/// <summary>
			/// Some images are not valid because of size or address issues.
			/// </summary>
			ImagesNotValid = (1 << 0)
		};

		#region Private data members
		/// <summary>
		/// Type of System Item.
		/// </summary>
		private SystemItemType type = SystemItemType.ActionPlayStatus;

		/// <summary>
		/// Background color of system item (used for ActionPlayStatus status item only).
		/// </summary>
		private Color backgroundColor = Color.White;

		/// <summary>
		/// Is system item transparent (used for ActionPlayStatus status item only).
		/// </summary>
		private bool transparent = false;

		/// <summary>
		/// List of image IDs to be assigned to this system item.
		/// </summary>
		private Collection<ImageElement> images = new Collection<ImageElement>();

		/// <summary>
		/// Index (or IndexImageName) of default image associated with system item.
		/// </summary>
		private int defaultImageIndex = -1;

        /// <summary>
        /// Collection of image Ids that can be associated with an imagelist
        /// </summary>
        private Collection<uint> imageIds = null;

        /// <summary>
        /// Default image id read at load; ResolveAfterLoad turns it into defaultImageIndex once the
        /// images are looked up.
        /// </summary>
        uint defaultImageId = 0;

		/// <summary>
		/// Validity state of the system item.
		/// </summary>
		private SystemItemStateFlags systemitemstate = SystemItemStateFlags.ImagesNotValid;
		#endregion Private data members

		#region Constructor and destructor
		/// <summary>
		/// System Item constructor.
		/// </summary>
        public SystemItem(DataManager dataManager, uint id)
            : base(dataManager, id)
		{
			label = new Label();
		}

		/// <summary>
		/// Called by Dispose() and destructor to perform implementation-specific resource cleanup tasks.
		/// </summary>
		/// <param name="disposing">true if called by Dispose() and resources are allocated, false otherwise.</param>
		/// <remarks>This method will be called by Dispose() and by the destructor.</remarks>
		protected override void Dispose(bool disposing)
		{
			// Guard makes a second Dispose a no-op; the finally still runs base cleanup and sets
			// the flag if dropping a reference throws.
			if (!disposed)
			{
				try
				{
					if (disposing)
					{
						// Throw out ImageElement references.
                        if (images != null)
                        {
						    int nCount = images.Count;
						    // Walks backwards so RemoveAt does not shift entries still to be
						    // visited.
						    for (int nIndex = nCount - 1; nIndex >= 0; --nIndex)
						    {
							    if (images[nIndex] != null)
							    {
								    // Each image keeps a back-reference to this item; it must be
								    // released before the slot is dropped.
								    images[nIndex].RemoveReference(this);
								    images[nIndex] = null;
								    images.RemoveAt(nIndex);
							    }
						    }
                        }
					}
				}
				finally
				{
					base.Dispose(disposing);
					disposed = true;
				}
			}
		}
		#endregion

		#region Model
		/// <summary>
		/// Gets or sets the type of system item.
		/// </summary>
		public SystemItemType Type
		{
			get { return type; }
			set { type = value; }
		}

		/// <summary>
		/// Gets or sets the background color (used for ActionPlayStatus status item only).
		/// </summary>
		public Color BackgroundColor
		{
			get
			{
				if (transparent)
				{
					// Overwrite backgroundColor if set to Transparent.
					return Color.Transparent;
				}

				return backgroundColor;
			}

			set
			{
				// Transparent is stored as a flag, not as a colour, so the previous
				// backgroundColor survives and comes back when Transparent is cleared.
				if (value == Color.Transparent)
				{
					Transparent = true;
					return;
				}

				if (backgroundColor == value)
				{
					// Exit if value did not change.
					return;
				}

				backgroundColor = value;
			}
		}
        
        /// <summary>
        /// Deleted or null images are skipped, so the ids need not line up with image indexes.
        /// </summary>
        public void GetImageIds(out Collection<uint> cfImageIds)
        {
            cfImageIds = new Collection<uint>();
            ImageElement i = null;
            for (int nIndex = 0; nIndex < images.Count; ++nIndex)
            {
                i = images[nIndex];
                if (i != null && !i.Deleted)
                {
                    cfImageIds.Add(i.Id);
                }
            }
        }

        public void AddImageId(uint id)
        {
            if (imageIds == null)
            {
                imageIds = new Collection<uint>();
            }
            imageIds.Add(id);
        }

        /// <summary>
        /// The getter reports the resolved DefaultImage, falling back to the first image; the
        /// setter only stores the id for ResolveAfterLoad, so a set is not read back until after
        /// loading.
        /// </summary>
        public uint DefaultImageId
        {
            get
            {
                ImageElement defaultImage = DefaultImage;
                if (defaultImage != null && !defaultImage.Deleted)
                {
                    return defaultImage.Id;
                }
                // Zero means there is no usable default image.
                return 0;
            }
            set
            {
                defaultImageId = value;
            }
        }

		/// <summary>
		/// Gets or sets whether the background is transparent (used for ActionPlayStatus status item only).
		/// </summary>
		public bool Transparent
		{
			get { return transparent; }

			set
			{
				if (transparent == value)
				{
					// Exit if value did not change.
					return;
				}

				transparent = value;
			}
		}
        
        /// <summary>
        /// Same filter as GetImageIds: null and deleted images are left out.
        /// </summary>
        public void GetImages(out Collection<ICfImageElement> cfImages)
        {
            cfImages = new Collection<ICfImageElement>();
            ImageElement  i = null;

            for (int nIndex = 0; nIndex < images.Count; ++nIndex)
            {
                i = images[nIndex];
                if (i != null && !i.Deleted)
                {
                    cfImages.Add(i);
                }
            }
        }

		#endregion Model

        #region Controller

        /// <summary>
        /// Ids gathered while loading are resolved to image elements here; ids that find no image
        /// are dropped silently.
        /// </summary>
        public override void ResolveAfterLoad()
        {
            // We need to resolve the image element
            if (imageIds != null)
            {
                ImageElement image = null;

                for (int count = 0; count < imageIds.Count; count++)
                {
                    image = P3Solution.LookupImage(imageIds[count]);
                    if (image != null)
                    {
                        images.Add(image);
                        image.AddReference(this);
                        // If the default id is missing, defaultImageIndex stays as it was, and
                        // DefaultImage then falls back to the first image.
                        if (image.Id == defaultImageId)
                        {
                            defaultImageIndex = images.IndexOf(image);
                        }
                    }
                }

                // The id list is released once resolved, so a second call adds nothing more.
                imageIds.Clear();
                imageIds = null;
            }
            // Images are resolved before the base class resolves.
            base.ResolveAfterLoad();
        }



		#region State management
		public override ElementType ElementType
		{
			get { return ElementType.SystemItem; }
		}

		public override string ValidityReason
		{
			get
			{
				// A base-class problem is reported before this item's own image problem.
				if (!base.Valid)
				{
					return base.ValidityReason;
				}

				if (ImagesNotValid)
				{
					return GetValidityReason(SystemItemStateFlags.ImagesNotValid);
				}

				return "";
			}
		}

		protected string GetValidityReason(SystemItemStateFlags state)
		{
			switch (state)
			{
				case SystemItemStateFlags.ImagesNotValid:
					return Program.RM.GetString("Warning_SystemItem_ImagesNotValid");

				default:
					return "";
			}
		}

		public override bool Valid
		{
			get
			{
				if (!base.Valid)
				{
					return false;
				}

				// Any flag left set makes the item invalid; the field starts as ImagesNotValid
				// until a state check clears it.
				return (systemitemstate == SystemItemStateFlags.None);
			}
		}

		private void SetState(SystemItemStateFlags more)
		{
			// Bits are only added; listeners are notified only when the combined state really
			// changes.
			SystemItemStateFlags newState = systemitemstate | more;
			if (systemitemstate != newState)
			{
				systemitemstate = newState;
				PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.Validity, this));
			}
		}

		private void ResetState(SystemItemStateFlags less)
		{
			SystemItemStateFlags newState = systemitemstate & ~less;
			if (systemitemstate != newState)
			{
				systemitemstate = newState;
				PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.Validity, this));
			}
		}

		/// <summary>
		/// The state is rebuilt from scratch rather than merged, so flags that no longer apply are
		/// cleared.
		/// </summary>
		protected override ElementEventArgs CheckAndSetState()
		{
			ElementEventArgs args = base.CheckAndSetState();
			SystemItemStateFlags newState = SystemItemStateFlags.None;

			if (images == null)
			{
				newState |= SystemItemStateFlags.ImagesNotValid;
			}
			else
			{
				for (int nIndex = 0; nIndex < images.Count; ++nIndex)
				{
					// Assumes no null entries; the image list never holds null because AddImage
					// and ChangeImage reject null.
					if (!images[nIndex].Valid)
					{
						newState |= SystemItemStateFlags.ImagesNotValid;
						break;
					}
				}
			}

			if (systemitemstate != newState)
			{
				systemitemstate = newState;
				args.WhatChanged |= ElementEventArgs.ChangeFlags.Validity;
			}

			// One propagation covers both base-class and own changes.
			if (args.WhatChanged != 0)
			{
				PropagateState(args);
			}

			return args;
		}
		#endregion State management

        public override ItemType ItemType
        {
            get { return ItemType.SystemItem; }
        }


		public override void SetKeyState()
		{
			if (Control.MouseButtons == MouseButtons.Left)
			{
				dragOperation = DragOperation.SystemItemMove;
				dragCursor = MainForm.MoveCursor;
				dragDescription = Program.RM.GetString("SystemItemMove");
			}
		}

		#region Specific to this subclass
		/// <summary>
		/// Gets the default image.
		/// </summary>
		/// <returns>The default image to use for this system item.</returns>
		public ImageElement DefaultImage
		{
			get
			{
				if (images.Count <= 0)
				{
					return null;
				}

				// An index outside the list falls back to the first image instead of failing.
				if ((defaultImageIndex < 0) || (defaultImageIndex >= images.Count))
				{
					return images[0];
				}



				return images[defaultImageIndex];
			}
		}

		/// <summary>
		/// Gets or sets the index of the image to use for this system item.
		/// </summary>
		/// <returns>The index (IndexImageName) of the image to use for this system item.</returns>
		public int DefaultImageIndex
		{
			get { return defaultImageIndex; }

			set
			{
				if (defaultImageIndex == value)
				{
					// Exit if value did not change.
					return;
				}
				defaultImageIndex = value;
				// An index outside the range is clamped to 0, even when the list is empty.
				if ((defaultImageIndex < 0) || (defaultImageIndex >= images.Count))
				{
					defaultImageIndex = 0;
				}

                SystemItemAttributeChangeEventArgs args = new SystemItemAttributeChangeEventArgs(SystemItemAttributeChangeEventArgs.ChangeFlags.DefaultImage);
				// Only reaches listeners once Notify has turned on isUpdating.
				OnSystemItemAttributeChanged(this, args);
			}
		}

		/// <summary>
		/// Gets a copy of the system item images.
		/// </summary>
		/// <returns>A Collection of the images associated with the system item.</returns>
        public Collection<ImageElement> GetImages()
		{
            // A new list, so callers cannot change this item's images; the elements themselves are
            // shared.
            Collection<ImageElement> copiedimages = new Collection<ImageElement>();
			foreach (ImageElement image in images)
			{
                if (image != null)
                {
                    copiedimages.Add(image);
                }
			}

			return copiedimages;
		}

		/// <summary>
		/// Gets a reference to the requested system item image.
		/// </summary>
		/// <param name="index">The index of the requested image.</param>
		/// <returns>A reference to the requested image or null if invalid.</returns>
		public ImageElement GetImage(int index)
		{
			// Read access also creates an empty list if none exists.
			if (images == null)
			{
                images = new Collection<ImageElement>();
			}
			if ((index >= 0) && (index < images.Count))
			{
				return images[index];
			}

			return null;
		}

		/// <summary>
		/// Adds the specified image to the system item.
		/// </summary>
		/// <param name="image">The image to be added to this system item.</param>
		public void AddImage(ImageElement image)
		{
			if (images == null)
			{
                images = new Collection<ImageElement>();
			}

			// A null image is ignored, so the list never holds null from this path.
			if (image != null)
			{
				images.Add(image);
				image.AddReference(this);
				CheckAndSetState();
			}
		}

		/// <summary>
		/// Replaces the image at index index within the system item by the image specified image.
		/// </summary>
		/// <param name="image">The image to replace with.</param>
		/// <param name="index">The index of the image to replace.</param>
		public void ChangeImage(ImageElement image, int index)
		{
			if (images == null)
			{
				images = new Collection<ImageElement>();
			}

			// Only replaces an existing slot; a null image or an index outside the range does
			// nothing.
			if (image != null && index >= 0 && index < images.Count)
			{
				if (images[index] != null)
				{
					// Releases the back-reference of the image being replaced before the new one
					// takes its slot.
					images[index].RemoveReference(this);
				}
				images[index] = image;
				image.AddReference(this);
				CheckAndSetState();
				SystemItemAttributeChangeEventArgs args = new SystemItemAttributeChangeEventArgs(SystemItemAttributeChangeEventArgs.ChangeFlags.Images);
				OnSystemItemAttributeChanged(this, args);
			}
		}
		#endregion Specific to this subclass

		#region Virtual Functions
		public override Element CreateCopy(DataManager usedatamanager)
		{
        	if (usedatamanager == null)
				return null;

			SystemItem copy = usedatamanager.CreateSystemItem();

			// Position, size, label and type are copied; images are copied as new elements in the
			// target data manager.
			copy.Position = position;
			copy.Dimension = dimension;
			if (label != null)
			{
				copy.Label = new Label(label);
			}
			// Goes through the public getter, so a transparent item copies as Color.Transparent
			// and the copy's setter turns Transparent on.
			copy.BackgroundColor = BackgroundColor;
			copy.Type = type;

			foreach (ImageElement image in images)
			{
                copy.AddImage(usedatamanager.CreateImageElement(image));
			}

			// Set after the images are added so the index range check in the setter sees the full
			// list.
			copy.DefaultImageIndex = defaultImageIndex;

			return copy;
		}

        /// <summary>
        /// The substitution table is ignored; the images are copied directly instead.
        /// </summary>
        public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
        {
            return this.CreateCopy(usedatamanager);
        }

		public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
		{
		}
        public override void ClearExternalLinks()
        {
        }
		#endregion Virtual Functions
		#region Observer interface
		public virtual void Notify(SystemItemAttributeChangeEventArgs args)
		{
			// Turns on event delivery for good; isUpdating is never cleared here.
			isUpdating = true;

            OnSystemItemAttributeChanged(this, args);
		}
		#endregion Observer interface

        #region Specific to system items

        protected bool ImagesNotValid
        {
            get { return (systemitemstate & SystemItemStateFlags.ImagesNotValid) == SystemItemStateFlags.ImagesNotValid; }
        }
        #endregion

        #region Link interface
        public bool IsTargetExternal()
        {
            // System Activity know only about internal ImageElement
            return false;
        }

        /// <summary>
        /// Removes every slot holding the target, going backwards so indexes stay valid;
        /// defaultImageIndex is not changed.
        /// </summary>
        public void DropReference(ImageElement target)
        {
            int nCount = images.Count;
            for (int nIndex = nCount - 1; nIndex >= 0; --nIndex)
            {
                if (images[nIndex] != null && target == images[nIndex])
                {
                    images[nIndex].RemoveReference(this);
                    images[nIndex] = null;
                    images.RemoveAt(nIndex);
                }
            }
        }
        public void ReplaceTarget(ImageElement original, ImageElement replacement)
        {
        }
        public void OnTargetValidityChange(ElementEventArgs args)
        {
        }
        public void OnTargetAttributeChange(ElementEventArgs args)
        {
        }
        #endregion
        #endregion Controller

	}
}
