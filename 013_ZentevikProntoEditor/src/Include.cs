using System;
using System.IO;
using System.Collections.Generic;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Represents a reference to a library object.
	/// </summary>
	public abstract class Include : Element, ICfInclude
	{
        #region Public Interface
		/// <summary>
		/// The library object. Do not use AddReference/RemoveReference to ensure it is 
		/// maintained, use set accessor Reference resp.
		/// </summary>
		private LibraryObjectBase libObject;

		/// <summary>
		/// Constructor. Do not construct explicitly, use the creator methods from CoreInterfaces.DataManager instead.
		/// </summary>
        protected Include(DataManager dataManager, uint id)
			: base(dataManager, id)	// No Parent for core data
		{
			// An include starts valid. Its overall validity still also depends on the library
			// object.
			elementstate = Element.ElementStateFlags.Valid;
		}

		public LibraryObjectBase LibraryObject
		{
			get
			{
				return libObject;
			}
			set
			{
				libObject = value;
			}
		}

		/// <summary>
		/// Gets the path of this include.
		/// </summary>
		public string Path
		{
			// This and the following accessors dereference LibraryObject directly, so they throw
			// NullReferenceException while it is unset.
			get { return LibraryObject.FileInfo.FullName; }
		}

		/// <summary>
		/// Gets the target version of this include.
		/// </summary>
		/// <value>The version.</value>
		public string Version
		{
			get { return LibraryObject.Version.ToString(); }
		}

		public string Filename
		{
			get { return LibraryObject.Filename; }
		}

		public override string ToString()
		{
			return LibraryObject.ToString();
		}

		public FileInfo FileInfo
		{
			get { return LibraryObject.FileInfo; }
		}

		public LibraryType LibraryType
		{
			get { return LibraryObject.LibraryType; }
		}

		public string TooltipText
		{
			get { return LibraryObject.TooltipText; }
		}

		/// <summary>
		/// Gets or sets a value indicating the type of element.
		/// </summary>
		public override ElementType ElementType
		{
			// Includes report Unknown rather than a dedicated element type.
			get { return ElementType.Unknown; }
		}

		/// <summary>
		/// Indicates whether this element is referentially intact and supported by
		/// all associated data objects.
		/// </summary>
		public override bool Valid
		{
			// Requires both element validity and library object validity. A null LibraryObject
			// throws here too.
			get { return (base.Valid && LibraryObject.Valid); }
		}
        #endregion

		/// <summary>
		/// Replaces all linked elements with their corresponding element in a substitution table.
		/// </summary>
		/// <param name="substitutiontable">The substitution table to check.</param>
		public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
		{
            // Nothing to do this time!
		}

		public override void ClearExternalLinks()
		{
			// nothing to do here!
		}

		/// <summary>
		/// Always returns null, whatever the data manager. Callers copying an activity must
		/// tolerate a null include.
		/// </summary>
		public override Element CreateCopy(DataManager usedatamanager)
		{
            if (usedatamanager == null)
            {
                return null;
            }

			// includes are not copied
			return null;
		}
	}
}
