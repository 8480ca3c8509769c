/*
 * Represents a page in the project tree, with the Page model object as the node's Tag. The context
 * menu is built in passes. A general page layout is set first, then the page type narrows it.
 * Last, pages of a home activity lose the reset-label item. The icon depends on type, validity,
 * lock and hidden state. Editing is allowed only for unlocked normal and home pages.
 */
using System;

using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
	public class PageNode
		:
		ProjectNode
	{
		/// <summary>
		/// The page name is the initial text. The ProjectNode constructor stores the page and sets
		/// its icon.
		/// </summary>
		public PageNode(Page page)
			:
			base(page, page.Name)
		{
		}

	#region Overrides

		/// <summary>
		/// If Tag is not a Page, the generic ProjectNode menu is used instead.
		/// </summary>
		public override void UpdateContextMenu(MenuItem[] menuitems)
		{
			Page page = Tag as Page;
			if (page == null)
			{
				base.UpdateContextMenu(menuitems);
				return;
			}

			// This is the general layout for an ordinary page. Page insertion, clipboard, move,
			// hide/lock and label items are shown, while activity and category items are hidden.
			menuitems[(int)ContextMenuIndex.Expand].Visible					= false;
			menuitems[(int)ContextMenuIndex.Collapse].Visible				= false;
			menuitems[(int)ContextMenuIndex.ExpandAll].Visible				= true;
			menuitems[(int)ContextMenuIndex.CollapseAll].Visible			= true;
			menuitems[(int)ContextMenuIndex.Separator1].Visible				= true;
			menuitems[(int)ContextMenuIndex.AddActivity].Visible			= false;
			menuitems[(int)ContextMenuIndex.AddPage].Visible				= true;
			menuitems[(int)ContextMenuIndex.InsertPage].Visible				= true;
			menuitems[(int)ContextMenuIndex.Separator2].Visible				= true;

			menuitems[(int)ContextMenuIndex.AddCategory].Visible			= false;
			menuitems[(int)ContextMenuIndex.RemoveCategory].Visible			= false;
			menuitems[(int)ContextMenuIndex.ClearCategory].Visible			= false;
			menuitems[(int)ContextMenuIndex.MoveUpCategory].Visible			= false;
			menuitems[(int)ContextMenuIndex.MoveDownCategory].Visible		= false;
			menuitems[(int)ContextMenuIndex.AddPageChildActivity].Visible	= false;
			menuitems[(int)ContextMenuIndex.InsertActivity].Visible			= false;
			menuitems[(int)ContextMenuIndex.Separator3].Visible				= false;

			menuitems[(int)ContextMenuIndex.Cut].Visible					= true;
			menuitems[(int)ContextMenuIndex.Copy].Visible					= true;
			menuitems[(int)ContextMenuIndex.Paste].Visible					= true;
			menuitems[(int)ContextMenuIndex.Delete].Visible					= true;
			menuitems[(int)ContextMenuIndex.Rename].Visible					= true;

			menuitems[(int)ContextMenuIndex.MoveUp].Visible					= true;
			menuitems[(int)ContextMenuIndex.MoveDown].Visible				= true;

			menuitems[(int)ContextMenuIndex.HidePage].Visible				= true;
			menuitems[(int)ContextMenuIndex.LockPage].Visible				= true;
			menuitems[(int)ProjectOverviewPane.MenuItemTypes.SeparatorHidePage].Visible = true;
			menuitems[(int)ProjectOverviewPane.MenuItemTypes.SaveToGallery].Visible = true;
			menuitems[(int)ProjectOverviewPane.MenuItemTypes.SaveToProntoScriptModules].Visible = false;
			
			menuitems[(int)ContextMenuIndex.RenameLabel].Visible			= true;
			menuitems[(int)ContextMenuIndex.ResetLabelData].Visible			= true;
			menuitems[(int)ContextMenuIndex.ShowWhere].Visible				= false;

			// Enabled states are computed before the type switch. Items that the switch later
			// hides keep these values but are not shown.
			menuitems[(int)ContextMenuIndex.Cut].Enabled					= IsCutAllowed();
			menuitems[(int)ContextMenuIndex.Copy].Enabled					= IsCopyAllowed();
			menuitems[(int)ContextMenuIndex.Paste].Enabled					= IsPasteAllowed(MainForm.Clipboard.ContentType);
			menuitems[(int)ContextMenuIndex.Delete].Enabled					= IsDeleteAllowed();

			menuitems[(int)ContextMenuIndex.MoveUp].Enabled					= IsMoveUpAllowed();
			menuitems[(int)ContextMenuIndex.MoveDown].Enabled				= IsMoveDownAllowed();

			// Requires the page's parent to be an Activity. Insert is enabled according to whether
			// that activity accepts an inserted overlay page.
			menuitems[(int)ContextMenuIndex.InsertPage].Enabled				= ((Tag as Page).Parent as Activity).IsInsertOverlayPageAllowed();
			
			// Check marks mirror the page's current hidden and locked flags.
			menuitems[(int)ContextMenuIndex.HidePage].Checked				= page.Hidden;
			menuitems[(int)ContextMenuIndex.LockPage].Checked				= page.Locked;

			// Narrows the menu by page type. Types not listed keep the general layout.
			switch (page.Type)
			{
				// For the system page and the other built-in page types listed with it, the menu
				// offers no add, insert, clipboard, rename, move, hide, lock or label items.
				case PageType.System:
				case PageType.EscientServer:
				case PageType.LutronLighting:
				case PageType.IMergeServer:
				case PageType.WindowsMediaCenter:
				{
					menuitems[(int)ContextMenuIndex.Separator1].Visible				= false;
					menuitems[(int)ContextMenuIndex.AddPage].Visible				= false;
					menuitems[(int)ContextMenuIndex.Separator2].Visible				= false;
					menuitems[(int)ContextMenuIndex.InsertPage].Visible				= false;

					menuitems[(int)ContextMenuIndex.Cut].Visible					= false;
					menuitems[(int)ContextMenuIndex.Copy].Visible					= false;
					menuitems[(int)ContextMenuIndex.Paste].Visible					= false;
					menuitems[(int)ContextMenuIndex.Delete].Visible					= false;
					menuitems[(int)ContextMenuIndex.Rename].Visible					= false;

					menuitems[(int)ContextMenuIndex.MoveUp].Visible					= false;
					menuitems[(int)ContextMenuIndex.MoveDown].Visible				= false;

					menuitems[(int)ContextMenuIndex.HidePage].Visible				= false;
					menuitems[(int)ContextMenuIndex.LockPage].Visible				= false;
					
					menuitems[(int)ContextMenuIndex.RenameLabel].Visible			= false;
					menuitems[(int)ContextMenuIndex.ResetLabelData].Visible			= false;

					break;
				}

				// A home page cannot be renamed, moved or hidden. It can still be locked and have
				// its label renamed, and label reset is hidden.
				case PageType.Home:
				{
					menuitems[(int)ContextMenuIndex.Rename].Visible					= false;

					menuitems[(int)ContextMenuIndex.MoveUp].Visible					= false;
					menuitems[(int)ContextMenuIndex.MoveDown].Visible				= false;

					menuitems[(int)ContextMenuIndex.HidePage].Visible				= false;
					menuitems[(int)ContextMenuIndex.LockPage].Visible				= true;

					menuitems[(int)ContextMenuIndex.RenameLabel].Visible			= true;
					menuitems[(int)ContextMenuIndex.ResetLabelData].Visible			= false;

					break;
				}
			}
			
			// Runs after the switch, so it overrides it: any page of a HomeActivity loses label
			// reset, whatever its type.
			if ((page.Parent as Activity) is HomeActivity)
			{
				menuitems[(int)ContextMenuIndex.ResetLabelData].Visible = false;
			}
			
			menuitems[(int)ContextMenuIndex.MirrorPage].Visible				= false;
			menuitems[(int)ContextMenuIndex.SelectLabel].Visible			= false;
		}

		/// <summary>
		/// Picks an icon index by page type, testing flags in a fixed order within each type. A
		/// hidden, valid, unlocked normal page reaches the default branch and gets 10. A hidden
		/// invalid page gets 21 whether locked or not.
		/// </summary>
		public override void UpdateImage()
		{
			Page page = (Page)Tag;

			switch (page.Type)
			{
				case PageType.System:
				{
					if (page.Valid)
					{
						ImageIndex	= 7;
					}
					else
					{
						ImageIndex	= 18;
					}
					break;
				}

				case PageType.Home:
				{
					if (page.Valid)
					{
						if (page.Locked)
						{
							ImageIndex	= 23;
						}
						else
						{
							ImageIndex	= 8;
						}
					}
					else
					{
						ImageIndex	= 19;
					}
					break;
				}

				// Macro and overlay pages get one icon each, ignoring the validity, lock and
				// hidden flags.
				case PageType.Macro:
				{
					ImageIndex	= 27;
					break;
				}

				case PageType.Overlay:
				{
					ImageIndex	= 30;
					break;
				}

				// For every other type, Hidden is tested first, then Valid, then Locked, so the
				// hidden icons take precedence over the visible ones.
				default:
				{
					if (page.Hidden)
					{
						if (page.Valid)
						{
							if (page.Locked)
							{
								ImageIndex	= 25;
							}
							else
							{
								ImageIndex	= 10;
							}
						}
						else
						{
							ImageIndex	= 21;
						}
					}
					else if (page.Valid)
					{
						if (page.Locked)
						{
							ImageIndex	= 24;
						}
						else
						{
							ImageIndex	= 9;
						}
					}
					else
					{
						ImageIndex	= 20;
					}
					break;
				}
			}

			// The tooltip shows the page's validity reason. The selected icon matches the normal
			// one.
			this.ToolTipText	= page.ValidityReason;
			SelectedImageIndex	= ImageIndex;
		}

		/// <summary>
		/// A null Tag gives false, and a Tag that is not a Page makes the cast throw. Lock is
		/// tested before type, so a locked home page is not editable although an unlocked one is.
		/// Macro, overlay and system pages always give false.
		/// </summary>
		public override bool EditAllowed
		{
			get
			{
				Page page = (Page)Tag;

				if (page == null)
				{
					return	false;
				}

				if (page.Locked)
				{
					return false;
				}

				switch (page.Type)
				{
					case PageType.Normal:
					case PageType.Home:
					{
						return	true;
					}
					case PageType.System:
					default:
					{
						return	false;
					}
				}
			}
		}
	#endregion
	}
}
