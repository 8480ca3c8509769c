#if TRACE
#define LOGGING

#endif

using System;

using System.Drawing;

using System.Collections.Generic;

using System.Collections.ObjectModel;

using Zentevik.Pronto.Editor.CFInterfaces;

using Common = Zentevik.Pronto.Common;



namespace Zentevik.Pronto.Editor

{

	/// <summary>

	/// Represents an editable home activity.

	/// </summary>

	/// <remarks>

	/// Every editor document has exactly one home activity.

	/// All normal activities are started from the home activity.

	/// The home activity cannot be termitated from the remote, so

	/// normally it cannot be deleted.

	/// </remarks>

	public sealed class HomeActivity : Activity, ICfHomeActivity

	{

        #region Public Interface



	    /// <summary>

	    /// Gets the home activity's index.

	    /// </summary>

	    /// <value>The index.</value>

        public static int Index

        {

            get { return 2; }

        }



        /// <summary>

        /// Constructor. Do not construct explicitly, use the creator methods from AbstractData instead.

        /// </summary>

        public HomeActivity(DataManager dataManager, uint id)

			: base(dataManager, id)

		{

		}



        /// <summary>

        /// Gets the type of this activity.

        /// </summary>

        public override ActivityType Type

        {

            get { return ActivityType.Home; }

        }



        /// <summary>

        /// CopyHomeActivityToNormalActivity Copies the HomeActivity to NormalActivity 

        /// </summary>

        public Element CopyHomeActivityToNormalActivity(DataManager usedatamanager)

        {

            Dictionary<Element, Element> substitutiontable = new Dictionary<Element, Element>();

            Element retCopyElement = base.CreateCopy(usedatamanager, substitutiontable);

            if (substitutiontable.Count > 0)

            {

                retCopyElement.SubstituteLinks(substitutiontable);

            }

            return retCopyElement;

        }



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

            base.ResolveAfterLoad();



            if (PageCount == 0)

            {

                // Add at least one page because home activities cannot be an empty page.

                Page newFirstPage = aa.CreatePage();

                pages.Add(newFirstPage);

            }



            pages[0].Type = PageType.Home;



                Name = Program.RM.GetString("HomeActivityName");

        }



        /// <summary>

        /// Gets or sets a value indicating the type of element.

        /// </summary>

        public override ElementType ElementType

        {

            get { return ElementType.HomeActivity; }

        }



        /// <summary>

        /// Inserts a page

        /// </summary>

        /// <param name="insertPage">The page to be inserted.</param>

        /// <param name="referencePage">The reference page. The new page will be inserted after this.</param>

        /// <returns>The index of the new page, -1 if not found.</returns>

        public override int InsertPageAfter(Page insertPage, Page referencePage)

        {

            if (insertPage == null) // Decides whether page to insert is null or not

            {

                return -1; // return -1 for invalid page i.e. insertPage

            }



            int i = pages.IndexOf(insertPage); // Finds the index of insertPage 

            if (i >= 0)

            {

                return i;

            }



            if (referencePage == null) // Decides whether referenceElement page is null or not

            {

                i = 1;   // Without a reference page, insert right after the home page

            }

            else

            {

                i = pages.IndexOf(referencePage); // Setting i to referencePage index else

                if (i < 0)

                {

                    return i; // return i i.e. -1 if referencePage is not within present pages range

                }

                i++;

            }

            return InsertPage(i, insertPage); // Invokes insertpage function 



        }



        /// <summary>

        /// Gets an icon to use in the tree view

        /// </summary>

        public override Icon Icon

        {

            get

            {

                Bitmap currentImage;

                if (Valid)

                {

                    if (IsScaled)

                    {

                        currentImage = Properties.Resources.activityHomeScaled;

                    }

                    else

                    {

                        currentImage = Properties.Resources.activityHome;

                    }

                }

                else

                {

                    currentImage = Properties.Resources.warningActivityHome;

                }

                IntPtr hIcon = currentImage.GetHicon();

                Icon result;

                using (Icon tempIcon = Icon.FromHandle(hIcon))

                {

                    result = (Icon)tempIcon.Clone();

                }

                DestroyIcon(hIcon);

                currentImage.Dispose();

                return result;

            }

        }

        #endregion



        #region ICloneable Member



        /// <summary>

        /// Makes an independent copy of this object. 

        /// Elements will have a new, unique ID.

        /// </summary>

        /// <param name="usedatamanager">the datamanager the clone is supposed to belong to</param>

        /// <param name="substitutiontable">all instances of the copied objects from the first table

        /// are supposed to be replaced with its corresponding element in the second table</param>

        /// <returns>An independent copy of this object as a Element</returns>

        /// <remarks>See the MSDN documentation concerning C# cloning. A shallow copy is very probably what you do not need,

        /// and the compiler warns you about it.</remarks>

        public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)

        {

            if (usedatamanager == null || substitutiontable == null)

            {

                return null;

            }



            HomeActivity abc = usedatamanager.CreateBlankHomeActivity();

            substitutiontable.Add(this, abc);



            // General Settings

            abc.Name = Name;

            abc.ProntoScriptName = ProntoScriptName;

            abc.ProntoScript = ProntoScript;

            abc.ProntoType = ProntoType;

            abc.StretchBackground = StretchBackground;

            if (backgroundImage != null)

            {

                abc.BackgroundImage = usedatamanager.CreateImageElement(backgroundImage);

            }



            // Pages -- We have to create a new page collection, since CreateBlankHomeActivity

            // content with an initial default page. The source Activity may or may not have a empty

            // page collection.

            Collection<Page> discardCollection1 = abc.GetPagesIncludingDeleted();

            if (discardCollection1 != null)

            {

                for (int fIdx = 0; fIdx < discardCollection1.Count; fIdx++)

                {

                    abc.RemovePage(discardCollection1[fIdx]);

                    discardCollection1[fIdx].Dispose();

                    discardCollection1[fIdx] = null;

                }

            }

            Page currentPage = null;

            for (int fIdx = 0; fIdx < pages.Count; fIdx++)

            {

                currentPage = pages[fIdx];

                if (currentPage != null && !currentPage.Deleted)

                {

                    abc.AddPage(currentPage.CreateCopy(usedatamanager, substitutiontable) as Page);

                }

            }



            // Hardkeys

            HardKey currentHardKey = null;

            for (int fIdx = 0; fIdx < hardKeys.Count; fIdx++)

            {

                currentHardKey = hardKeys[fIdx];

                if (currentHardKey != null && !currentHardKey.Deleted)

                {

                    abc.AddHardKey(currentHardKey.CreateCopy(usedatamanager, substitutiontable) as HardKey);

                }

            }



            // Firmkeys

            FirmKey currentFirmKey = null;

            for (int fIdx = 0; fIdx < firmKeys.Count; fIdx++)

            {

                currentFirmKey = firmKeys[fIdx];

                if (currentFirmKey != null && !currentFirmKey.Deleted)

                {

                    abc.AddFirmKey(currentFirmKey.CreateCopy(usedatamanager, substitutiontable) as FirmKey);

                }

            }



            // Includes

            Collection<ICfInclude> incList = GetIncludes();

            for (int i = 0; i < incList.Count; i++)

            {

                Include currentInclude = incList[i] as Include;



                if (currentInclude != null)

                {

                    Include newInc = currentInclude.CreateCopy(usedatamanager) as Include;

                    abc.AddInclude(newInc);

                }

            }



            // add defaults

            abc.AddDefaultHardKeys();

            abc.AddMissingFirmKeys();



            abc.ActionList = ActionList.CreateCopy(usedatamanager, substitutiontable) as ActionList;



            return abc;

        }

        #endregion



        // Override the default SetKeyState to have a Replace Key available for HomeActivity Icons

        /// <summary>

		/// Set the mouse cursor image hint, depending on mouse and key states.

		/// Called whenever the element is highlighted in treeview, so its's pretty cheap already.

		/// </summary>

		public override void SetKeyState()

		{

			if((System.Windows.Forms.Control.MouseButtons == System.Windows.Forms.MouseButtons.Left) &&

				(System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Alt))

			{

				dragOperation = DragOperation.ActivityReplace;

				dragCursor = Zentevik.Pronto.Editor.MainForm.ReplaceJumpsCursor;

				dragDescription = Program.RM.GetString("ActivityReplace");

			} 

			else if((System.Windows.Forms.Control.MouseButtons == System.Windows.Forms.MouseButtons.Left))

			{

                dragOperation = DragOperation.ActivityJump;

				dragCursor = Zentevik.Pronto.Editor.MainForm.JumpsCursor;

				dragDescription = Program.RM.GetString("ActivityJump");

			}

		}



        /// <summary>

        /// Determines whether this element can be cut.

        /// </summary>

        /// <returns>

        /// 	<c>true</c> if this element can be cut; otherwise, <c>false</c>.

        /// </returns>

        public override bool IsCutAllowed()

        {

            return false;

        }



        /// <summary>

        /// Determines whether this element can be copied.

        /// </summary>

        /// <returns>

        /// 	<c>true</c> if this element can be copied; otherwise, <c>false</c>.

        /// </returns>

        public override bool IsCopyAllowed()

        {

            return false;

        }



        /// <summary>

        /// Determines whether this element can be deleted.

        /// </summary>

        /// <returns>

        /// 	<c>true</c> if this element can be deleted; otherwise, <c>false</c>.

        /// </returns>

        public override bool IsDeleteAllowed()

        {

            return false;

        }



        /// <summary>

        /// Determines whether this element can be moved upwards (with respect to collections).

        /// /// </summary>

        /// <returns>

        /// 	<c>true</c> if this element can be moved upwards; otherwise, <c>false</c>.

        /// </returns>

        public override bool IsMoveUpAllowed()

        {

            return false;

        }



        /// <summary>

        /// Determines whether this element can be moved downwards (with respect to collections).

        /// /// </summary>

        /// <returns>

        /// 	<c>true</c> if this element can be moved downwards; otherwise, <c>false</c>.

        /// </returns>

        public override bool IsMoveDownAllowed()

        {

            return false;

        }

	}

}
