using System;

using System.Collections.Generic;

using Common = Zentevik.Pronto.Common;

using System.Collections.ObjectModel;

using Zentevik.Pronto.Editor.CFInterfaces;



namespace Zentevik.Pronto.Editor

{

    /// <summary>

    /// Represents an common image.

    /// </summary>

    /// <remarks>

    /// This object is only used as a wrapper for images and

    /// can be handled differently from other element types, resulting perhaps in

    /// use of a completely different collection class. Do not rely on ElementCollection

    /// to suit your needs.

    /// </remarks>

    public class ImageElement : Element, ICfImageElement, ITarget<ImageElement, ElementEventArgs>

    {

        #region Private members



        /// <summary>

        /// File name.

        /// This data is read from/written to the browser config file.

        /// </summary>

        private string fileName;



        /// <summary>

        /// Image data. Do not forget to dispose of this by a hand-made destructor.

        /// </summary>

        private Common.ImageSource imageData;



        /// <summary>

        /// A unused image will not be exported, and a used image will not be allowed to be removed.

        /// </summary>

        private bool used;



        /// <summary>

        /// References to this element.

        /// </summary>

        private Collection<ILink<ImageElement, ElementEventArgs>> links;



        #endregion



        /// <summary>
        /// Starts with ImageNotInvalid set, so a new element reports Valid as false until Load or
        /// FromSource succeeds and clears the flag.
        /// </summary>
        private ImageElementStateFlags imageelementstate = ImageElementStateFlags.ImageNotInvalid;



        #region Constructor and Destructor



        /// <summary>

        /// Constructor. Do not construct explicitly, use the creator methods from AbstractData instead.

        /// </summary>

        public ImageElement(DataManager dataManager, uint id)

			: base(dataManager, id)

		{

            // Created here so Load and FromSource can assume it is non-null; they assert on it
            // rather than create it.
            imageData = new Common.ImageSource();

            fileName = "";

            used = false;

            links = new Collection<ILink<ImageElement, ElementEventArgs>>();

        }



        /// <summary>

        /// Protected dispose implementation, see base class Element for calling logics.

        /// </summary>

        protected override void Dispose(bool disposing)

        {

            // Makes a repeated Dispose a no-op. The flag is set in the finally block, so it is set
            // even if dropping links or disposing the image throws.
            if (!disposed)

            {

                try

                {

                    if (disposing)

                    {

                        // Links are dropped before the image data is disposed, so every element
                        // still referring to this image releases it while it is intact.
                        DropAllLinks();

                        imageData.Dispose();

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



        #region Public properties



        /// <summary>

        /// Gets or sets the name of the file.

        /// </summary>

        /// <value>The name of the file.</value>

        public string FileName

        {

            get { return fileName; }

            set { fileName = value; }

        }



        /// <summary>

        /// Gets the image extension - used whilst saving the file

        /// </summary>

        /// <value>The image extension.</value>

        public string ImageExtension

        {

            get

            {

                // Null only if imageData is null. Otherwise the extension is whatever the stored
                // format reports.
                return imageData == null ? null : imageData.FileExtension;

            }

        }



        /// <summary>

        /// Extracts a filestream.

        /// </summary>

        /// <param name="outData">Array containing the exported data.</param>

        /// <param name="extension">The extension to be used for storing.</param>

        /// <returns>True on success, otherwise false.</returns>

        public bool GetImageData(out byte[] outData, out string extension)

        {

            outData = null;

            extension = null;

            bool result = false;



            if (imageData != null)

            {

                // PNG and JPEG bytes are handed out unchanged with their own extension. Every
                // other format is converted to PNG and reported as "png".
                if ((imageData.Format == Common.ImageSource.enumImageFormat.PNG) || (imageData.Format == Common.ImageSource.enumImageFormat.JPEG))

                {

                    // JPEG & PNG images are exported "as-is", i.e. no conversion is done, most important

                    // reason is "background quality", but also optimization.

                    result = imageData.GetImageData(out outData);

                    extension = ImageExtension;

                }

                else

                {

                    // As all internal remote image storage use PNG format images we always

                    // get PNG source for storage. Depth is not a problem here, since PNG

                    // has full alpha support.



                    result = imageData.GetImageData(out outData, true);

                    extension = "png";

                }

            }

            return result;

        }



        #endregion



        #region Resolve/Load/Save



        /// <summary>

        /// Resolves the element and all children to integrate them into the whole data context.

        /// </summary>

        /// <remarks>

        /// Called on all SaveElements after the browser StartScene block has been parsed, 

        /// assigns all element IDs to elements, resolves all links between the elements and

        /// sets up the element tree.

        /// </remarks>

        public override void ResolveAfterLoad()

        {

            // Anything resolved from a loaded configuration was part of that configuration, so it
            // counts as used.
            used = true;

            base.ResolveAfterLoad();

        }



        public override void ResolveBeforeSave()

        {

            // With no image data, FileName ends up as the empty string.
            string tmpName = "";



            if (imageData != null)

            {

                // The name comes from the element Id, so it is unique per document. For example,
                // Id 42 gives ".\Bitmaps\Bitmap_id42." followed by the format's extension.
                tmpName = String.Format(@".\Bitmaps\Bitmap_id{0}.", Id);



                switch (imageData.Format)

                {

                    case Common.ImageSource.enumImageFormat.PNG:

                    case Common.ImageSource.enumImageFormat.JPEG:

                    case Common.ImageSource.enumImageFormat.BMP:

                        tmpName += imageData.FileExtension;

                        break;



                    // Formats other than PNG, JPEG and BMP get the PNG extension.
                    default:

                        // all other formats are converted to PNG when Load()'ed

                        tmpName += Common.ImageSource.FormatFileExtension(Common.ImageSource.enumImageFormat.PNG);

                        break;

                }

            }



            FileName = tmpName;

            base.ResolveBeforeSave();

        }





        /// <summary>

        /// Gets or sets a value indicating the type of element.

        /// </summary>

        public override ElementType ElementType

        {

            get { return ElementType.ImageElement; }

        }

        #endregion



        #region Validity and state



        public override string ValidityReason

        {

            get

            {

                // Base-class problems take precedence over the image warning.
                if (!base.Valid) return base.ValidityReason;

                if (ImageNotValid)

                {

                    return GetValidityReason(ImageElementStateFlags.ImageNotInvalid);

                }

                return "";

            }

        }



        protected string GetValidityReason(ImageElementStateFlags state)

        {

            switch (state)

            {

                case ImageElementStateFlags.ImageNotInvalid:

                    return Program.RM.GetString("Warning_ImageElement_ImageNotInvalid");

            }

            return "";

        }



        /// <summary>

        /// Indicates whether this element is referentially intact and supported by

        /// all associated data objects.

        /// </summary>

        public override bool Valid

        {

            get

            {

                if (!base.Valid) return false;

                // Any set flag makes the element invalid, not only ImageNotInvalid.
                return (imageelementstate == ImageElementStateFlags.None);

            }

        }



        [Flags]

        protected enum ImageElementStateFlags : short

        {

            None = 0,

            ImageNotInvalid = 1,

        }



        #endregion



        #region Public accessors



        /// <summary>

        /// Gets the image data.

        /// </summary>

        public Common.ImageSource ImageData

        {

            get { return imageData; }

        }



        /// <summary>

        /// Used image: will be exported when sgting is saved.

        /// </summary>

        public bool Used

        {

            get { return used; }



            set

            {

                used = value;

            }

        }



        /// <summary>

        /// Indicates whether this element is referenced by something.

        /// </summary>

        public bool Referred

        {

            get

            {

                // No links at all means unreferenced.
                if ((links == null) || (LinkCount == 0))

                {

                    return false;

                }



                // check whether link target is not deleted or removed

                for (int i = 0; i < links.Count; i++)

                {

                    Element target = links[i] as Element;

                    // Links that are not Elements, or whose element is deleted or removed, do not
                    // count as references.
                    if (target != null && (!target.Deleted && !target.Removed))

                    {

                        return true;

                    }

                }

                return false;

            }

        }



        #endregion



        #region Load and save



        /// <summary>

        /// Loads the image from individual image file.

        /// </summary>

        /// <param name="filesDirPath">Working files directory path.</param>

        /// <returns>True when successfully loaded.</returns>

        public bool Load(string filesDirPath)

        {

            Common.Log.Assert(imageData != null,

                "Image Data has to be initialized in ctor");



            string tmpName = "";

            if (!String.IsNullOrEmpty(fileName))

            {

                // Drops the leading '.' of the relative name. ".\Bitmaps\Bitmap_id42.png" appended
                // to "C:\work" yields "C:\work\Bitmaps\Bitmap_id42.png", so filesDirPath is
                // expected without a trailing separator.
                tmpName = fileName.Substring(1).Replace('\\', System.IO.Path.DirectorySeparatorChar);

            }

            string fullPath = filesDirPath;

            fullPath += tmpName;



            bool ret = imageData.FromFile(fullPath);



            // The flag mirrors the outcome of the last load. SetState and ResetState raise
            // ValidityChanged only when the flag actually flips.
            if (!ret)

            {

                // set... flag

                SetState(ImageElementStateFlags.ImageNotInvalid);

            }

            else

            {

                // reset... flag

                ResetState(ImageElementStateFlags.ImageNotInvalid);

            }

            return ret;

        }



        /// <summary>

        /// Loads the image from an ImageSource instance.

        /// </summary>

        /// <param name="imagesource">Source image to be copied.</param>

        /// <returns>True when successfully loaded.</returns>

        public bool FromSource(Common.ImageSource imagesource)

        {

            Common.Log.Assert(imageData != null,

                "Image Data has to be initialized in ctor");



            // Same flag handling as Load: a failed copy marks the element invalid, and a
            // successful one clears the mark.
            bool ret = imageData.FromObject(imagesource);

            if (!ret)

            {

                // set... flag

                SetState(ImageElementStateFlags.ImageNotInvalid);

            }

            else

            {

                // reset... flag

                ResetState(ImageElementStateFlags.ImageNotInvalid);

            }

            return ret;

        }





        /// <summary>

        /// Saves image data to a filesystem.

        /// </summary>

        /// <param name="filesDirPath">Working files directory path.</param>

        /// <returns>True if successful.</returns>

        public bool Save(string filesDirPath)

        {

            string tmpName = "";

            if (!String.IsNullOrEmpty(fileName))

            {

                // Same path rule as Load: the leading '.' is dropped and the rest is appended to
                // filesDirPath.
                tmpName = fileName.Substring(1).Replace('\\', System.IO.Path.DirectorySeparatorChar);

            }



            string fullPath = filesDirPath;

            fullPath += tmpName;



            // Returns false without writing when there is no image data.
            return imageData != null && imageData.Save(fullPath);

        }

        #endregion



        #region Cloning



        /// <summary>

        /// Makes an independent copy of this object.

        /// Elements will have a new, unique ID.

        /// </summary>

        /// <returns>An independent copy of this object as an Element.</returns>

        /// <remarks>See the MSDN documentation concerning C# cloning. A shallow copy is very probably what you do not need,

        /// and the compiler warns you about it.</remarks>

        public override Element CreateCopy(DataManager usedatamanager)

        {

            if (usedatamanager == null)

            {

                return null;

            }

            // The copy gets a new Id but initially keeps this FileName. ResolveBeforeSave later
            // renames it from its own Id.
            ImageElement abc = usedatamanager.CreateImageElement(imageData);

            if (abc != null)

            {

                abc.FileName = FileName;

            }

            return abc;

        }



        /// <summary>

        /// Makes an independent copy of this object.

        /// Elements will have a new, unique ID.

        /// </summary>

        /// <param name="usedatamanager">the datamanager the clone is supposed to belong to</param>

        /// <param name="substitutiontable">all instances of the copied objects from the first table

        /// are supposed to be replaced with its corresponding element in the second table</param>

        /// <returns>An independent copy of this object as an Element.</returns>

        /// <remarks>See the MSDN documentation concerning C# cloning. A shallow copy is very probably what you do not need,

        /// and the compiler warns you about it.</remarks>

        public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)

        {

            // The substitution table is ignored because an image holds no links to other elements.
            return CreateCopy(usedatamanager);

        }



        /// <summary>

        /// Replaces all linked elements with their corresponding element in a substitution table.

        /// </summary>

        /// <param name="substitutiontable">The substitution table to check.</param>

        public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)

        {

            // no substitution necessary

        }



        public override void ClearExternalLinks()

        {

        }



        #endregion



        #region Comparison



        /// <summary>

        /// Compares this image to another one.

        /// </summary>

        /// <param name="other">The target image element to compare against.</param>

        /// <returns>True if the image data is identical.</returns>

        /// <remarks>Created because the BCL Object.Equals(object) method is too heavily abused everywhere.</remarks>

        public virtual bool IsSameAs(ImageElement other)

        {

            // Check if references are equal

            if (ReferenceEquals(this, other))

                return true;



            // if other is null return false because

            // "this" is not null

            if (((object)other) == null)

                return false;



            // Equality is decided by the image data, not by Id or FileName.
            return ImageData.IsSameAs(other.ImageData);

        }



        #endregion



        #region Comparison



        /// <summary>

        /// Sets state.

        /// </summary>

        /// <param name="more">Additional state flags.</param>

        private void SetState(ImageElementStateFlags more)

        {

            ImageElementStateFlags temp = imageelementstate;

            temp |= more;

            // ValidityChanged is propagated only when a flag really changes, so repeated calls
            // stay silent.
            if (imageelementstate != temp)

            {

                imageelementstate = temp;

                PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.ValidityChanged, this));

            }

        }



        /// <summary>

        /// Resets state.

        /// </summary>

        /// <param name="less">Flags no longer valid, to be removed.</param>

        private void ResetState(ImageElementStateFlags less)

        {

            ImageElementStateFlags temp = imageelementstate;

            temp &= ~less;

            if (imageelementstate != temp)

            {

                imageelementstate = temp;

                PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.ValidityChanged, this));

            }

        }



        protected override ElementEventArgs CheckAndSetState()

        {

            ElementEventArgs args = base.CheckAndSetState();



            if (args.WhatChanged != ElementEventArgs.ChangeFlags.NoChange)

            {

                PropagateState(args);

            }



            return args;

        }



        protected bool ImageNotValid

        {

            // True when the ImageNotInvalid bit is set, whatever other bits hold.
            get { return (((short)imageelementstate & (short)ImageElementStateFlags.ImageNotInvalid) == (short)ImageElementStateFlags.ImageNotInvalid); }

        }

        #endregion Comparison



        #region ITarget<ImageElement, ElementEventArgs> Member



        public void AddReference(ILink<ImageElement, ElementEventArgs> link)

        {

            // Adding the same link twice leaves a single entry.
            if (!links.Contains(link))

            {

                links.Add(link);

            }

        }



        public void RemoveReference(ILink<ImageElement, ElementEventArgs> link)

        {

            if (links.Contains(link))

            {

                links.Remove(link);

            }

        }



        public void DropLink(ILink<ImageElement, ElementEventArgs> link)

        {

            if (links.Contains(link))

            {

                link.DropReference(this);

            }

        }



        public void DropAllLinks()

        {

            // The index is recomputed from Count on each pass. The loop ends only because each
            // DropReference removes that link from this collection.
            for (int i = links.Count - 1; i >= 0; i = links.Count - 1)

            {

                links[i].DropReference(this);

            }

        }



        public void DropExternalLinks()

        {

            // Walks from the last link down. The index is kept within Count, since each
            // DropReference removes that link from this collection.
            for (int i = links.Count - 1; i >= 0; i = Math.Min(i, links.Count) - 1)

            {

                if (links[i].IsTargetExternal())

                {

                    links[i].DropReference(this);

                }

            }

        }



        public Collection<ILink<ImageElement, ElementEventArgs>> GetLinks()

        {

            // A snapshot is returned, so callers can drop links while iterating it without
            // touching the live collection.
            Collection<ILink<ImageElement, ElementEventArgs>> cpyLinks = new Collection<ILink<ImageElement, ElementEventArgs>>();

            foreach (ILink<ImageElement, ElementEventArgs> link in links)

            {

                cpyLinks.Add(link);

            }

            return cpyLinks;

        }



        public int LinkCount

        {

            get { return links.Count; }

        }



        #endregion

    }

}
