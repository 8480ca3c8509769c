/*
 * Serves as the shared base for project-tree nodes. Each node carries a model object in its Tag,
 * and subclasses override the virtual hooks for icon, display text, context menu and permissions.
 * The tree hands one MenuItem array to UpdateContextMenu, and each node type rewrites it in place.
 * The cut, copy, paste, delete and move checks default to asking the tagged Element. The class
 * also renders drag images from element names and marshals text changes onto the tree's UI thread.
 */
using System;

using System.Windows.Forms;




namespace Zentevik.Pronto.Editor
{
	public class ProjectNode
		:
		TreeNode
	{
		/// <summary>
		/// Caches the highlight state. The Highlight setter compares against it to skip repeated
		/// colour changes.
		/// </summary>
		protected bool	highlight;

		/// <summary>
		/// Backing store for UserExpanded, read and written only through that property here.
		/// </summary>
		private	bool userExpanded;

	#region Construction

		/// <summary>
		/// Tag is set before the virtual calls because overrides of UpdateImage and
		/// GetDisplayString read it. These overrides run before the derived constructor body, so
		/// they must not depend on anything that body sets.
		/// </summary>
		protected ProjectNode(
			object	tag,
			string	text
				)
			:
			base(text)
		{
			Tag = tag;
			UpdateImage();

			// The default GetDisplayString returns the current Text, so SetText is called only
			// when an override produces a different string.
			string displayString = GetDisplayString();
			if (displayString != text)
			{
				SetText(displayString);
			}
		}
	#endregion


	#region Overrides

		/// <summary>
		/// A node whose Tag is not an Element cannot be dragged. Otherwise the element decides.
		/// </summary>
		public virtual bool DragAllowed
		{
			get
			{
				Element element = Tag as Element;

				if (element == null)
				{
					return false;
				}
				
				return element.IsDragAllowed();
			}
		}

		public virtual bool EditAllowed
		{
			get
			{
				return true;
			}
		}
	#endregion


	#region Properties

		public bool UserExpanded
		{
			get
			{
				return userExpanded;
			}

			set
			{
				userExpanded = value;
			}
		}

		/// <summary>
		/// Write-only. Turning the highlight off restores the tree's own colours, so the node must
		/// be in a TreeView by then. Assigning the current value again does nothing.
		/// </summary>
		public bool Highlight
		{
			set
			{
				if (highlight == value)
				{
					return;
				}

				highlight = value;
				if (highlight)
				{
					this.BackColor	= System.Drawing.SystemColors.Highlight;
					this.ForeColor	= System.Drawing.SystemColors.HighlightText;
				}
				else
				{
					this.BackColor	= TreeView.BackColor;
					this.ForeColor	= TreeView.ForeColor;

				}
			}
		}

		/// <summary>
		/// Null when the Tag is not an Element, which makes each default Is...Allowed check below
		/// return false.
		/// </summary>
		public Element DataElement
		{
			get
			{
				return Tag as Element;
			}
		}

		/// <summary>
		/// Builds a one-image drag list that shows the element's name on a highlight-coloured
		/// strip. Returns null if the Tag does not resolve to an activity, page, macro or category.
		/// A page "Main" in activity "TV" gives the label "TV - Main". A macro gives "Category -
		/// Macro".
		/// </summary>
		public ImageDragDrop DragImage
		{
			get
			{
				Element element = Tag as Element;

				if (element == null)
				{
					return null;
				}

				Page page					= null;
				Activity activity			= null;
				Macro macro					= null;
				MacroCategory macroCategory	= null;

				switch (element.ElementType)
				{
				case ElementType.Macro:
					macro			= element as Macro;
					macroCategory	= macro.Parent as MacroCategory;
					break;

				case ElementType.MacroCategory:
					macroCategory	= element as MacroCategory;
					break;

				case ElementType.Page:
					page		= element as Page;
					activity	= page.Parent as Activity;
					break;

				// Any other element type is treated as an activity. If it is not one, all four
				// references stay null and no image is made.
				default:
					activity	= element as Activity;
					break;
				}

				if (activity == null && page == null && macro == null && macroCategory == null)
				{
					return null;
				}

				string text = "";

				if (macro != null)
				{
					text	= macroCategory.Name + " - " + macro.Name;
				}
				else if (macroCategory != null)
				{
					text	= macroCategory.Name;
				}
				else
				{
					if (page == null)
					{
						text	= activity.Name;
					}
					else
					{
						// If a page's parent is not an Activity, the label is the page name alone.
						if (activity != null)
						{
							text	= activity.Name;
							text	+= " - ";
						}

						text	+= page.Name;
					}
				}

				// The text is measured with the default font and a 300-pixel layout width. The
				// width gets 2 extra pixels, and the height is replaced by the tree's row height
				// so the image matches one row.
				System.Drawing.Graphics g = TreeView.CreateGraphics();
				System.Drawing.SizeF size = g.MeasureString(
					text,
					System.Drawing.SystemFonts.DefaultFont,
					300
						);

				size.Width	+= 2;
				size.Height	=  TreeView.ItemHeight;
				
				g.Dispose();
				g = null;

				System.Drawing.StringFormat stringFormat = new System.Drawing.StringFormat(
					System.Drawing.StringFormatFlags.NoWrap | System.Drawing.StringFormatFlags.NoWrap
						);
				stringFormat.Trimming	= System.Drawing.StringTrimming.EllipsisCharacter;

				System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(
					(int) size.Width,
					(int) size.Height,
					System.Drawing.Imaging.PixelFormat.Format32bppArgb
						);

				g	= System.Drawing.Graphics.FromImage(bitmap);

				// The text rectangle is inset by one pixel. No-wrap with ellipsis trimming cuts
				// long labels to fit the strip.
				System.Drawing.RectangleF rect = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);

				g.FillRectangle(System.Drawing.SystemBrushes.Highlight, 0, 0, bitmap.Width, bitmap.Height);

				rect.X		+= 1;
				rect.Y		+= 1;
				rect.Width	-= 1;
				rect.Height	-= 1;

				g.DrawString(
					text,
					System.Drawing.SystemFonts.DefaultFont,
					System.Drawing.SystemBrushes.HighlightText,
					rect,
					stringFormat
						);

				g.Dispose();
				g = null;

				ImageDragDrop imageDragDrop	= new ImageDragDrop();
				imageDragDrop.CreateImageList(bitmap.Width, bitmap.Height, 33, 1, 1);
				// GetHbitmap creates a separate GDI bitmap, so disposing the managed Bitmap
				// afterwards does not invalidate the handle passed to the image list.
				IntPtr iconHandle	= bitmap.GetHbitmap();

				imageDragDrop.AddToImageList(ref iconHandle, IntPtr.Zero);

				bitmap.Dispose();
				bitmap	= null;

				return imageDragDrop;
			}
		}

		/// <summary>
		/// Off the UI thread, the update is queued with BeginInvoke and the call returns at once,
		/// so Text changes later. A node not yet in a tree is updated directly.
		/// </summary>
		public void SetText(string text)
		{
			if (TreeView != null && TreeView.InvokeRequired)
			{
				TreeView.BeginInvoke(
					new MethodInvoker(
						delegate()
						{
							this.SetText(text);
						}
					)
						);

				return;
			}

			Text = text;
		}
	#endregion


	#region ContextMenu
		/// <summary>
		/// Default layout for nodes without their own menu logic: activity and category items are
		/// shown, while item-editing and page items are hidden. PageNode falls back to it when its
		/// Tag is not a Page.
		/// </summary>
		public virtual void UpdateContextMenu(MenuItem[] menuitems)
		{
			menuitems[(int)ContextMenuIndex.Expand].Visible					= false;
			menuitems[(int)ContextMenuIndex.Collapse].Visible				= false;
			menuitems[(int)ContextMenuIndex.ExpandAll].Visible				= true;
			menuitems[(int)ContextMenuIndex.CollapseAll].Visible			= true;
			menuitems[(int)ContextMenuIndex.Separator1].Visible				= true;
			menuitems[(int)ContextMenuIndex.AddActivity].Visible			= true;
			menuitems[(int)ContextMenuIndex.AddPage].Visible				= false;
			menuitems[(int)ContextMenuIndex.InsertPage].Visible				= false;
			menuitems[(int)ContextMenuIndex.Separator2].Visible				= true;
			menuitems[(int)ContextMenuIndex.AddCategory].Visible			= true;
			menuitems[(int)ContextMenuIndex.RemoveCategory].Visible			= true;
			menuitems[(int)ContextMenuIndex.ClearCategory].Visible			= true;
			menuitems[(int)ContextMenuIndex.MoveUpCategory].Visible			= true;
			menuitems[(int)ContextMenuIndex.MoveDownCategory].Visible		= false;

			menuitems[(int)ContextMenuIndex.Cut].Visible					= false;
			menuitems[(int)ContextMenuIndex.Copy].Visible					= false;
			menuitems[(int)ContextMenuIndex.Paste].Visible					= false;
			menuitems[(int)ContextMenuIndex.Delete].Visible					= false;
			menuitems[(int)ContextMenuIndex.Rename].Visible					= false;
			menuitems[(int)ContextMenuIndex.MoveUp].Visible					= false;
			menuitems[(int)ContextMenuIndex.MoveDown].Visible				= false;
			menuitems[(int)ContextMenuIndex.HidePage].Visible				= false;
			menuitems[(int)ContextMenuIndex.Rename].Visible					= false;
			menuitems[(int)ContextMenuIndex.ResetLabelData].Visible			= true;
			menuitems[(int)ContextMenuIndex.ShowWhere].Visible				= true;
			
			menuitems[(int)ContextMenuIndex.MirrorPage].Visible				= false;
			menuitems[(int)ContextMenuIndex.SelectLabel].Visible			= false;
		}

		public virtual void UpdateImage() {}
	#endregion


	#region CutCopy

		/// <summary>
		/// These checks delegate to the tagged Element. Subclasses override them to refuse an
		/// action outright.
		/// </summary>
		public virtual bool IsCutAllowed()
		{
			return (DataElement != null && DataElement.IsCutAllowed());
		}

		public virtual bool IsCopyAllowed()
		{
			return (DataElement != null && DataElement.IsCopyAllowed());
		}

		public virtual bool IsPasteAllowed(ClipboardContentType contentType)
		{
			return (DataElement != null && DataElement.IsPasteAllowed(contentType));
		}

		public virtual bool IsDeleteAllowed()
		{
			return (DataElement != null && DataElement.IsDeleteAllowed());
		}

		public virtual bool IsMoveUpAllowed()
		{
			return (DataElement != null && DataElement.IsMoveUpAllowed());
		}

		public virtual bool IsMoveDownAllowed()
		{
			return (DataElement != null && DataElement.IsMoveDownAllowed());
		}

		/// <summary>
		/// Both default to the current Text. Overrides can separate the text shown from the text
		/// offered for editing.
		/// </summary>
		public virtual string GetEditString()
		{
			return (Text);
		}

		public virtual string GetDisplayString()
		{
			return (Text);
		}
	#endregion

	}
}
