/*
 * Shows a macro activity in the project tree as an ActivityNode variant with its own fixed icon.
 * Its context menu replaces the activity menu rather than extending it. Page and label items are
 * hidden. The cut, copy, paste, delete and move items are shown but disabled, and EditAllowed is
 * false, so the node cannot be changed through the menu or by editing.
 */
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
	public class MacroActivityNode
		:
		ActivityNode
	{
		/// <summary>
		/// By the time this body runs, the ProjectNode constructor has already invoked this class's
		/// UpdateImage, which sets the same index.
		/// </summary>
		public MacroActivityNode(MacroActivity activity)
			:
			base(activity)
		{
			ImageIndex		= 26;
			SelectedImageIndex	= ImageIndex;
		}

	#region Overrides

		public override bool EditAllowed
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Does not call ActivityNode.UpdateContextMenu, so every setting is made here. The three
		/// ProjectOverviewPane.MenuItemTypes entries are not touched and keep the state left by the
		/// last node that set them.
		/// </summary>
		public override void UpdateContextMenu(MenuItem[] menuitems)
		{
			if (this.IsExpanded)
			{
				menuitems[(int)ContextMenuIndex.Expand].Visible	= false;
				menuitems[(int)ContextMenuIndex.Collapse].Visible	= true;
			}
			else
			{
				menuitems[(int)ContextMenuIndex.Expand].Visible	= true;
				menuitems[(int)ContextMenuIndex.Collapse].Visible	= false;
			}

			menuitems[(int)ContextMenuIndex.ExpandAll].Visible				= true;
			menuitems[(int)ContextMenuIndex.CollapseAll].Visible			= true;
			menuitems[(int)ContextMenuIndex.Separator1].Visible				= true;
			menuitems[(int)ContextMenuIndex.AddActivity].Visible			= true;
			// Page insertion does not apply to a macro activity, unlike ActivityNode, which shows
			// both items.
			menuitems[(int)ContextMenuIndex.AddPage].Visible				= false;
			menuitems[(int)ContextMenuIndex.InsertPage].Visible				= false;
			menuitems[(int)ContextMenuIndex.Separator2].Visible				= true;

			menuitems[(int)ContextMenuIndex.AddCategory].Visible			= true;
			menuitems[(int)ContextMenuIndex.RemoveCategory].Visible			= true;
			menuitems[(int)ContextMenuIndex.ClearCategory].Visible			= true;
			menuitems[(int)ContextMenuIndex.MoveUpCategory].Visible			= true;
			menuitems[(int)ContextMenuIndex.MoveDownCategory].Visible		= true;
			menuitems[(int)ContextMenuIndex.AddPageChildActivity].Visible	= true;
			menuitems[(int)ContextMenuIndex.InsertActivity].Visible			= true;
			menuitems[(int)ContextMenuIndex.Separator3].Visible				= true;

			menuitems[(int)ContextMenuIndex.Cut].Visible					= true;
			menuitems[(int)ContextMenuIndex.Copy].Visible					= true;
			menuitems[(int)ContextMenuIndex.Paste].Visible					= true;
			menuitems[(int)ContextMenuIndex.Delete].Visible					= true;
			menuitems[(int)ContextMenuIndex.Rename].Visible					= true;

			menuitems[(int)ContextMenuIndex.MoveUp].Visible					= true;
			menuitems[(int)ContextMenuIndex.MoveDown].Visible				= true;

			menuitems[(int)ContextMenuIndex.HidePage].Visible				= false;
			menuitems[(int)ContextMenuIndex.LockPage].Visible				= false;
			
			// Label items and ShowWhere, which ActivityNode shows, are hidden here.
			menuitems[(int)ContextMenuIndex.RenameLabel].Visible			= false;
			menuitems[(int)ContextMenuIndex.ResetLabelData].Visible			= false;
			menuitems[(int)ContextMenuIndex.ShowWhere].Visible				= false;

			// Enabled is forced off instead of consulting the inherited checks. The items appear
			// greyed out whatever the underlying activity allows.
			menuitems[(int)ContextMenuIndex.Cut].Enabled					= false;
			menuitems[(int)ContextMenuIndex.Copy].Enabled					= false;
			menuitems[(int)ContextMenuIndex.Paste].Enabled					= false;
			menuitems[(int)ContextMenuIndex.Delete].Enabled					= false;

			menuitems[(int)ContextMenuIndex.MoveUp].Enabled					= false;
			menuitems[(int)ContextMenuIndex.MoveDown].Enabled				= false;

			menuitems[(int)ContextMenuIndex.MirrorPage].Visible				= false;
			menuitems[(int)ContextMenuIndex.SelectLabel].Visible			= false;
		}
		
		/// <summary>
		/// Uses index 26 regardless of the activity's validity, unlike ActivityNode. The validity
		/// reason still goes into the tooltip.
		/// </summary>
		public override void UpdateImage()
		{
			Activity activity = (Activity)Tag;

			ImageIndex		= ImageIndex	= 26;
			this.ToolTipText	= activity.ValidityReason;
			
			SelectedImageIndex	= ImageIndex;
		}
	#endregion
	}
}
