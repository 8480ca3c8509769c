/*
 * Provides a leaf node for an activity's properties, shown under its activity. Create is the way
 * to build it, and it returns null for macro-type activities, so callers must skip adding a node
 * then. Its context menu starts from the parent node's configuration and then hides everything
 * that edits, moves or restructures. Its drag, edit, cut, copy, delete and move checks all answer
 * false.
 */
using System;

using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
	public class ActivityPropertiesNode
		:
		ProjectNode
	{
		private ActivityPropertiesNode(Activity activity)
			:
			base(activity, "Activity Properties")
		{
			// The base constructor has already run with the default caption. System activities get
			// a different caption afterwards.
			if (activity != null && activity.Type == ActivityType.System)
			{
				Text	= "System Properties";
			}
		}

		/// <summary>
		/// Reads activity.Type directly, so the argument must not be null. A macro-type activity
		/// yields null instead of a node.
		/// </summary>
		public static ActivityPropertiesNode Create(Activity activity)
		{
			if (activity.Type == ActivityType.Macro)
			{
				return null;
			}

			return new ActivityPropertiesNode(activity);
		}

	#region Overrides

		/// <summary>
		/// The parent node configures the whole menu first, then this method hides what does not
		/// apply. Reversing the order would let the parent re-show those items. If the parent is
		/// not a ProjectNode, untouched items keep their earlier state.
		/// </summary>
		public override void UpdateContextMenu(MenuItem[] menuitems)
		{
			ProjectNode parent = Parent as ProjectNode;
			if (parent != null)
			{
				parent.UpdateContextMenu(menuitems);
			}

			menuitems[(int)ContextMenuIndex.Expand].Visible					= false;
			menuitems[(int)ContextMenuIndex.Collapse].Visible				= false;

			menuitems[(int)ContextMenuIndex.AddActivity].Visible			= false;
			// Separator1 stays only if the parent left AddPage visible. For example, under an
			// ActivityNode AddPage is visible, so the separator remains.
			if (!menuitems[(int)ContextMenuIndex.AddPage].Visible)
			{
				menuitems[(int)ContextMenuIndex.Separator1].Visible			= false;
			}

			menuitems[(int)ContextMenuIndex.AddCategory].Visible			= false;
			menuitems[(int)ContextMenuIndex.RemoveCategory].Visible			= false;
			menuitems[(int)ContextMenuIndex.ClearCategory].Visible			= false;
			menuitems[(int)ContextMenuIndex.MoveUpCategory].Visible			= false;
			menuitems[(int)ContextMenuIndex.MoveDownCategory].Visible		= false;
			menuitems[(int)ContextMenuIndex.AddPageChildActivity].Visible	= false;
			menuitems[(int)ContextMenuIndex.InsertActivity].Visible			= false;
			menuitems[(int)ContextMenuIndex.Separator3].Visible				= false;

			menuitems[(int)ContextMenuIndex.Cut].Visible					= false;
			menuitems[(int)ContextMenuIndex.Copy].Visible					= false;
			menuitems[(int)ContextMenuIndex.Paste].Visible					= false;
			menuitems[(int)ContextMenuIndex.Delete].Visible					= false;
			menuitems[(int)ContextMenuIndex.Rename].Visible					= false;
			menuitems[(int)ContextMenuIndex.MoveUp].Visible					= false;
			menuitems[(int)ContextMenuIndex.MoveDown].Visible				= false;
			menuitems[(int)ContextMenuIndex.HidePage].Visible				= false;
			menuitems[(int)ContextMenuIndex.RenameLabel].Visible			= false;
			
			// Likewise, Separator2 is kept only when the parent left ResetLabelData visible, as
			// ActivityNode does.
			if (!menuitems[(int)ContextMenuIndex.ResetLabelData].Visible)
			{
				menuitems[(int)ContextMenuIndex.Separator2].Visible			= false;
			}
			
			menuitems[(int)ContextMenuIndex.MirrorPage].Visible				= false;
			menuitems[(int)ContextMenuIndex.SelectLabel].Visible			= false;
		}
		
		/// <summary>
		/// The icon index is fixed and does not depend on the activity's state.
		/// </summary>
		public override void UpdateImage()
		{
			ImageIndex	= 22;
			SelectedImageIndex	= ImageIndex;
		}

		public override bool DragAllowed
		{
			get
			{
				return false;
			}
		}

		public override bool EditAllowed
		{
			get
			{
				return false;
			}
		}

		public override bool IsCutAllowed()
		{
			return false;
		}

		public override bool IsCopyAllowed()
		{
			return false;
		}

		public override bool IsDeleteAllowed()
		{
			return false;
		}

		public override bool IsMoveUpAllowed()
		{
			return false;
		}

		public override bool IsMoveDownAllowed()
		{
			return false;
		}
	#endregion
	}
}
