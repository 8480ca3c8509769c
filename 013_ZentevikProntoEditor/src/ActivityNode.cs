/*
 * Represents one activity in the project tree. The node holds the Activity as its Tag and shows
 * the activity name. When the tree asks, it fills a shared context-menu array and picks its own
 * icon and tooltip. This class fixes the visibility of its items. The enabled state of the editing
 * items comes from the inherited Is...Allowed checks, which consult the activity.
 */
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
	public class ActivityNode
		:
		ProjectNode
	{
		/// <summary>
		/// The activity name becomes the initial text. The base constructor stores the activity as
		/// Tag and runs UpdateImage, so the icon is set before this empty body runs.
		/// </summary>
		public ActivityNode(Activity activity)
			:
			base(activity, activity.Name)
		{
		}

	#region Overrides

		/// <summary>
		/// The menu array is shared between node types, so each visibility is set explicitly
		/// instead of relying on what an earlier node left.
		/// </summary>
		public override void UpdateContextMenu(MenuItem[] menuitems)
		{
			// Only one of Expand and Collapse is shown, chosen by the node's current expansion
			// state.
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
			menuitems[(int)ContextMenuIndex.AddPage].Visible				= true;
			menuitems[(int)ContextMenuIndex.InsertPage].Visible				= true;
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

			// Page-only toggles are hidden on an activity node. The next three indices come from
			// ProjectOverviewPane.MenuItemTypes, so that enum and ContextMenuIndex must address
			// the same array.
			menuitems[(int)ContextMenuIndex.HidePage].Visible				= false;
			menuitems[(int)ContextMenuIndex.LockPage].Visible				= false;
			menuitems[(int)ProjectOverviewPane.MenuItemTypes.SeparatorHidePage].Visible = true;
			menuitems[(int)ProjectOverviewPane.MenuItemTypes.SaveToGallery].Visible = true;
			menuitems[(int)ProjectOverviewPane.MenuItemTypes.SaveToProntoScriptModules].Visible = true;
			
			menuitems[(int)ContextMenuIndex.RenameLabel].Visible			= true;
			menuitems[(int)ContextMenuIndex.ResetLabelData].Visible			= true;
			menuitems[(int)ContextMenuIndex.ShowWhere].Visible				= true;

			// Enabled states come from the inherited checks, which ask the activity. Paste also
			// depends on what the application clipboard currently holds.
			menuitems[(int)ContextMenuIndex.Cut].Enabled					= IsCutAllowed();
			menuitems[(int)ContextMenuIndex.Copy].Enabled					= IsCopyAllowed();
			menuitems[(int)ContextMenuIndex.Paste].Enabled					= IsPasteAllowed(MainForm.Clipboard.ContentType);
			menuitems[(int)ContextMenuIndex.Delete].Enabled					= IsDeleteAllowed();

			menuitems[(int)ContextMenuIndex.MoveUp].Enabled					= IsMoveUpAllowed();
			menuitems[(int)ContextMenuIndex.MoveDown].Enabled				= IsMoveDownAllowed();

			// The constructor sets Tag to an Activity. Insert is enabled according to whether that
			// activity accepts an inserted overlay page.
			menuitems[(int)ContextMenuIndex.InsertPage].Enabled				= (Tag as Activity).IsInsertOverlayPageAllowed();

			menuitems[(int)ContextMenuIndex.MirrorPage].Visible				= false;
			menuitems[(int)ContextMenuIndex.SelectLabel].Visible			= false;
		}
		
		/// <summary>
		/// Validity is tested before scaling. A valid scaled activity gets index 33 and a valid
		/// unscaled one gets 6. An invalid activity gets 17 whether scaled or not.
		/// </summary>
		public override void UpdateImage()
		{
			Activity activity = (Activity)Tag;

			if (activity.Valid)
			{
                if (activity.IsScaled)
                {
                    ImageIndex = 33;
                }
                else
                {
					ImageIndex	= 6;
				}
			}
			else
			{
				ImageIndex	= 17;
			}

			// The tooltip carries the activity's validity reason, so hovering an invalid node
			// explains its icon.
			this.ToolTipText	= activity.ValidityReason;
			
			// Mirroring the index keeps the icon unchanged when the node is selected.
			SelectedImageIndex	= ImageIndex;
			
		}
	#endregion
	}
}
