using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

using Zentevik.Pronto.Common;

using Zentevik.Pronto.Editor.CFInterfaces;                               //20061005

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Summary description for MacroActivity.
	/// </summary>
	[Serializable()]
	public class MacroActivity : Activity,ICFMacroActivity
	{
		#region Construction & deserialzation (including links to and from)

		/// <summary>
		/// Fixed index of this activity kind; it does not depend on the instance.
		/// </summary>
		public static int Index
		{
			get { return 1;}
		}

		/// <summary>
		/// Guards AddDefaultMacroCategories so the defaults are copied in at most once per
		/// instance.
		/// </summary>
		private Boolean defaultMacroCategoriesAdded = false;
		
		/// <summary>
		/// Main constructor function for MacroActivity.
		/// The MacroActivity deals with macros and macrocategories. 
		/// </summary>
		/// <param name="dataManager">The parent datamanager instance.</param>
		/// <param name="id">The id of this macroActivity.</param>
		public MacroActivity(DataManager dataManager, uint id) : base(dataManager, id)
		{
		}

		/// <summary>
		/// Property that returns the element type. 
		/// </summary>
		public override ElementType ElementType
		{
			get{return ElementType.MacroActivity;}
		}

		/// <summary>
		/// Creates a MacroActivity copy, also creates copies of the pages(Macrocategory) and the actionlist 
		/// </summary>
		/// <param name="usedatamanager">The datamanager instance in case of copying from one project to another </param>
		/// <param name="substitutiontable">The substitutiontable </param>
		/// <returns> A MacroActivity </returns>
		public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
		{
			// A null table returns null instead of copying, because the copy must be registered in
			// it before its pages are copied.
			if (usedatamanager == null || substitutiontable == null)
				return null;
			Activity macroActivityCopy = usedatamanager.CreateBlankMacroActivity();
			// Registered before the pages are copied, so child copies that look up this activity
			// in the table already find the new one.
			substitutiontable.Add(this, macroActivityCopy);

			macroActivityCopy.Name = this.Name;
			macroActivityCopy.ProntoScriptName = this.ProntoScriptName;
			macroActivityCopy.ProntoType = this.ProntoType;
			macroActivityCopy.StretchBackground = this.StretchBackground;

			//Copying pages
			Page pageToCopy;
			for(int index=0; index < this.pages.Count;++index)
			{
				pageToCopy = this.pages[index];
				// Deleted pages are left out, so the copy holds only the pages the user still
				// sees.
				if(pageToCopy != null && !pageToCopy.Deleted)
				{
					macroActivityCopy.AddPage(pageToCopy.CreateCopy(usedatamanager, substitutiontable) as Page);
				}
			}
			// ActionList is copied without a null check, so an activity without an action list
			// cannot be copied here.
			macroActivityCopy.ActionList = this.ActionList.CreateCopy(usedatamanager, substitutiontable) as ActionList;
			return macroActivityCopy;
		}

		/// <summary>
		/// Most elements have sub-elements that contain links to somewhere in the tree. 
		/// A few examples: Activities refer to Groups and a Groups refer to Activities. 
		/// Buttons too can refer to Groups and vice versa. 
		/// After a copy, all those links will refer in the wrong place. 
		/// The Method SubstituteLinks substitutes those links to valid ones. 
		/// The substitutiontable is used for the substitutions. 
		/// Each copied element is present as a key in the table, with its value pointing to the element in the copied tree.
		/// </summary>
		/// <param name="substitutiontable">The substitutiontable.</param>
		public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
		{
		}

		/// <summary>
		/// The <code>ClearExternalLinks</code> method simply cleans the old external link references.
		/// </summary>
		public override void ClearExternalLinks()
		{
		}

		/// <summary>
		/// A read-only property that returns ActivityType.Macro
		/// </summary>
		public override ActivityType Type
		{
			get {return ActivityType.Macro;}
		}

		/// <summary>
		/// Method that copies the pages as macro categories to a new collection. 
		/// </summary>
		/// <returns> A collection of macroCategories</returns>
		public Collection<MacroCategory> GetMacroCategories()
		{
			Collection< MacroCategory > resultList = new Collection< MacroCategory >();

			// Every page is cast with "as", so a page that is not a MacroCategory shows up as a
			// null entry instead of being skipped.
			foreach (Page page in this.GetPages())
			{
				resultList.Add(page as MacroCategory);
			}
			return resultList;
		}

		/// <summary>
		/// Method that adds the default macroCategories to a MacroActivity. 
		/// This is only the case for new project. 
		/// </summary>

		public void AddDefaultMacroCategories()
		{
			if(defaultMacroCategoriesAdded)
				return;

			// The default categories come from the system project's macro activity and are copied,
			// never shared.
			MacroActivity defaultMacroActivity= SystemProjectManager.Instance.GetDefaultMacroActivity();

			if(defaultMacroActivity == null)
			{
				Log.Assert(defaultMacroActivity != null, "defaultMacroActivity should not be null");
				return;
			}

			Collection< MacroCategory > defaultCategories = defaultMacroActivity.GetMacroCategories();

			if(defaultCategories == null)
			{
				Log.Assert(defaultCategories != null, "defaultCategories should not be null");
				return;
			}

			// An empty default set is only reported; the flag below is still set, so no later call
			// retries.
			if(defaultCategories.Count == 0)
			{
				Log.Assert(defaultCategories.Count != 0, "the default categories count should not be 0");
			}											
			
			for(int i=0; i < defaultCategories.Count; ++i)
			{
				// Each category is copied into this data manager and added straight to the page
				// list, so no MacroCategoryListChanged event is raised for these additions.
				this.pages.Add(defaultCategories[i].CreateCopy(this.dataManager) as MacroCategory);
			}
			this.defaultMacroCategoriesAdded = true;
		}

		/// <summary>
		/// Method that adds macroCategories
		/// </summary>
		/// <param name="macroCategory">The macroCategory to add. </param>
		/// <returns> returns the position where it is added. </returns>
		public int AddCategory(MacroCategory macroCategory)
		{
			// Appending is an insert at the current end of the page list.
			return InsertCategory(this.pages.Count,macroCategory);
		}
		///<summary>
		/// Insert an element.
		///</summary>
		///<param name="index"> the position where it is inserted.</param>
		///<param name="macroCategory"> The macroCategory that is going to be inserted.</param>
		///<returns> returns the position where it is inserted.</returns>
		public int InsertCategory(int index, MacroCategory macroCategory)
		{												 
			// Notifications are suppressed during InsertPage so listeners get one macro-category
			// event from here instead of a generic page event.
			bool oldActionstate = Actionstate;										
			Actionstate = false;
			
			index = InsertPage(index, macroCategory);									
			
			Actionstate = oldActionstate;
			
			// A negative result from InsertPage means nothing was inserted, so no event is raised.
			if(index < 0) 
			{ 
				//we cannot insert it so the list hasnt really changed
				return -1;
			}

			if(Actionstate && this.MacroCategoryListChanged!=null)
			{
				int[] indices = new int[1];
				MacroCategory[] macros = new MacroCategory[1];

				// The event reports the index IndexOf gives after the insert, which may differ
				// from the requested index.
				indices[0] = IndexOf(macroCategory);
				macros[0] = macroCategory;

				MacroCategoryListChangeEventArgs e = new MacroCategoryListChangeEventArgs(ParentEventArgs<MacroCategory>.ChangeFlags.Added,1,indices,macros);
				OnMacroCategoryListChanged(this,e);
			}
			
			return index;
		}
		///<summary>
		/// Inserts the macroCategory after the referenceMacroCategory.
		///</summary>
		///<param name="macroCategory"> The macroCategory that has to be inserted. </param>
		///<param name="referenceMacroCategory"> After this macroCategory, the macroCategory has to be inserted.</param>
		///<returns> returns the position where it is inserted.</returns>
		public int InsertCategoryAfter(MacroCategory macroCategory, MacroCategory referenceMacroCategory)
		{
			// Returns -1 for null. Returns the current index without moving it if the category is
			// already present.
			if(macroCategory==null)
			{
				return -1;
			}
			int index = IndexOf(macroCategory);
			if(index >= 0)
			{
				return index;
			}

			index = IndexOf(referenceMacroCategory);

			// An unknown reference category gives -1 and nothing is inserted.
			if(index < 0)
			{
				return index;
			}

			// Example: with the reference at position 2, the new category goes to position 3.
			index ++;				
			return InsertCategory(index, macroCategory);			
		}
		///<summary>
		///The Method that handles the macroCategoryListChanged eventargs..
		///</summary>
		///<param name="args">The MacroCategoryListChangeEventArgs.</param>
		public virtual void Notify(MacroCategoryListChangeEventArgs args)
		{
			// Forces notifications on before re-raising, so an external Notify always reaches
			// listeners, even after a suppressed state.
			Actionstate = true;
			OnMacroCategoryListChanged(this,args);			
		}


		#region noInheritance DellOnwards 20061005

		/// <summary>
		/// The event is fired when the macroactivity changes.
		/// </summary>
		public event EventHandler<MacroCategoryListChangeEventArgs> MacroCategoryListChanged;

		/// <summary>
		/// Fires the MacroCategoryListChanged event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnMacroCategoryListChanged(object sender, MacroCategoryListChangeEventArgs e)
		{
			// Both the Actionstate switch and a subscriber are needed. While Actionstate is false,
			// changes are silent.
			if (Actionstate && MacroCategoryListChanged != null)
			{
				MacroCategoryListChanged(sender, e);
			}
		}

		#endregion
		#endregion


		/// <summary>
		/// After the loading a ProntoScript or the loading of XML, this function is called. 
		/// The macroactivity in this case just calls the resolveafterload method.
		/// </summary>
		public override void ResolveAfterLoad()
		{
			base.ResolveAfterLoad();
		}

	//**********************Drag and drop functions******************

		/// <summary>
		/// This function retrieves information if a drag/drop on a level in the tree is allowed. 
		/// After a it is determined if a drag is started somewhere, 
		/// i.e. a right mouse down on top of tree level, the Drag Application will retrieve the list of draggable elements 
		/// and pass this list to every level in the tree to see if a drop is allowed on that level. This function will do that. 
		/// </summary>
		/// <param name="draggedElement">The element to be dragged</param>
		/// <returns>If a drop is allowed</returns>
		public override bool IsDropAllowed(Element draggedElement)
		{
			// Only single function and button-type elements can be dropped on the macro activity
			// node.
			if(draggedElement == null)
			{
				return false;
			}
			switch(draggedElement.ElementType)
			{
				case ElementType.ButtonItem:	//fall-through
				case ElementType.DeviceDelay:
				case ElementType.IrFunction:
				case ElementType.SerialFunction:
					return true; // all drops fine
				default:
					return false; // no drop
			}
		}

		/// <summary>
		/// This function retrieves information if a drag/drop on a list in the GUI is allowed. 
		/// After a it is determined if a drag is started somewhere, 
		/// i.e. with a right mouse down on top of list or child order grid, or on the nodes in the tree, 
		/// the Drag Application will retrieve the list of draggable elements 
		/// and pass this list to every list or grid on every level... to see that it will accept or not. This function will do that.
		/// </summary>
		/// <param name="draggedActions">The input list containing actions to be dragged.</param>
		/// <returns>True if dropping is allowed; False if not</returns>
		public override bool IsDropAllowed(ActionListControl.DraggedActions draggedActions)
		{
			// Any non-null set of dragged actions is accepted without checking its contents.
			if(draggedActions == null)
			{
				return false;
			}

			return true;
		}

		#region Utility functions
		///<summary>
		///Method that returns the index of a macroCategory.
		///</summary>
		///<param name="macroCategory"> The macroCategory.</param>
		///<returns>returns the index.</returns>
		public virtual int IndexOf(MacroCategory macroCategory)
		{
			return base.IndexOf(macroCategory);
		}

		/// <summary>
		/// Removes an category from the project.
		/// </summary>
		/// <param name="macroCategory">MacroCategory to be removed</param>
		/// <returns>the index of the removed macro,or -1 if not removed.</returns>
		public int RemoveCategory(MacroCategory macroCategory)
		{
			// Same suppression pattern as InsertCategory: the page removal raises no event of its
			// own.
			bool oldActionstate = Actionstate; 
			Actionstate = false;

			int index = RemovePage(macroCategory);

			Actionstate = oldActionstate;

			// A negative index means the category was not in the list.
			if (index < 0) //we cant remove it, so the list hasnt really changed
			{
				return index; 
			}

			if (Actionstate && this.MacroCategoryListChanged != null)
			{
				int[] indexn = new int[1];
				MacroCategory[] macroCategories = new MacroCategory[1];

				// The reported index is the position the category had before removal.
				indexn[0] = index;
				macroCategories[0] = macroCategory;

				MacroCategoryListChangeEventArgs args = new MacroCategoryListChangeEventArgs(ParentEventArgs<MacroCategory>.ChangeFlags.Removed, 1, indexn, macroCategories);
				OnMacroCategoryListChanged(this, args);
			}

			return index;
		}
		#endregion

		#region Methods implemented to make this a non-macro activity
		
		/// <summary>
		/// Returns the DragOperation
		/// </summary>	
		public override DragOperation DragOperation
		{
			get
			{
				// The macro activity itself can never be dragged.
				return DragOperation.None;
			}
		}

		/// <summary>
		/// Method that determines if the element is allowed to be cut.
		/// </summary>
		/// <returns> always false.</returns>
		public override bool IsCutAllowed()
		{
			return false;
		}
		/// <summary>
		/// Method that determines if the element is allowed to be copied.
		/// </summary>
		/// <returns> always false.</returns>
		public override bool IsCopyAllowed()
		{
			return false;
		}
		/// <summary>
		/// Method that determines if the element is allowed to be pasted
		/// </summary>
		/// <param name="contentType">the contentType</param>
		/// <returns>true if the content is MacroCategory or Macro, else false</returns>
		public override bool IsPasteAllowed(ClipboardContentType contentType)
		{
			switch(contentType)
			{
				case ClipboardContentType.MacroCategory:
				case ClipboardContentType.Macro:
					return true;
				default:
					return false;
			}
		}
		/// <summary>
		/// This method determines if an element is allowed to be deleted from its parent.
		/// </summary>
		/// <returns> always false</returns>
		public override bool IsDeleteAllowed()
		{
			return false;
		}

		/// <summary>
		/// Method that determines if the element is allowed to move up. 
		/// </summary>
		/// <returns> always false. </returns>
		public override bool IsMoveUpAllowed()
		{
			return false;
		}
		/// <summary>
		/// Method that determines if the element is allowed to move down.
		/// </summary>
		/// <returns> always false.</returns>
		public override bool IsMoveDownAllowed()
		{
			return false;
		}

		#endregion

		/// <summary>
		/// This is for converting any other active element to a WallPanel.
		///</summary>
		///<param name="overlayFirmKey">The overlayFirmKey.</param>
		/// <returns> always true </returns>
		public override bool ConvertToWallPanel(KeyId overlayFirmKey)
		{
			// Does nothing and reports success; the macro activity needs no conversion.
			return true;
		}
	}
}
