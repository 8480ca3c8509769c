/*
 * Tree nodes for several activity kinds, each a subclass of ActivityNode that customises the same
 * hooks. UpdateContextMenu lets the base prepare the shared menu array, then hides or disables
 * fixed positions in it, so every override needs at least 31 items. UpdateImage reads the Activity
 * held in Tag and picks an image-list index from its Valid flag, and also from IsScaled for the
 * home and system nodes. It then copies the validity reason into the tooltip. Four node types also
 * pick the first image in their constructor, but they leave the tooltip unset until UpdateImage
 * runs.
 */
using System.Windows.Forms;
using System.Runtime.Remoting;
using Zentevik.Pronto.Editor;

namespace Zentevik.Pronto.Editor {
	#region HomeActivityNode
	/// <summary>
	/// Home node, for which EditAllowed returns false.
	/// </summary>
	internal class HomeActivityNode : ActivityNode {
		#region construction
		public HomeActivityNode( HomeActivity homeActivity ) : base( homeActivity ) {
		}
		#endregion

		#region ActivityNode Methods & Proterties
		/// <summary>
		/// The base runs first, so these changes are applied on top of whatever it sets. Indices go
		/// up to 30, so a shorter array throws IndexOutOfRangeException.
		/// </summary>
		public override void UpdateContextMenu( MenuItem[] menuitems ) {
			base.UpdateContextMenu( menuitems );
			menuitems[17].Enabled = false;
			menuitems[18].Enabled = false;
			menuitems[20].Enabled = false;
			menuitems[25].Visible = false;
			menuitems[26].Visible = false;
			menuitems[27].Visible = false;
			menuitems[29].Visible = false;
			menuitems[30].Visible = false;
		}
		public override void UpdateImage() {
			// The cast throws if Tag holds something other than an Activity. A null Tag passes the
			// cast but fails when Valid is read below.
			Activity activity = (Activity)Tag;
			// Validity outranks scaling. An invalid activity gets 12 whether or not it is scaled,
			// a valid scaled one gets 32, and a valid unscaled one gets 1.
			if ( activity.Valid ) {
				if ( activity.IsScaled ) {
					ImageIndex = 32;
				} else {
					ImageIndex = 1;
				}
			} else {
				ImageIndex = 12;
			}
			ToolTipText = activity.ValidityReason;
			// Copying the index keeps the icon the same when the node is selected.
			SelectedImageIndex = ImageIndex;
		}
		public override bool EditAllowed {
			get { return false; }
		}
		#endregion
	}
	#endregion
	#region SystemActivityNode
	public class SystemActivityNode : ActivityNode {
		#region construction
		public SystemActivityNode( SystemActivity systemActivity ) : base( systemActivity ) {}
		#endregion

		#region ActivityNode Methods & Proterties
		/// <summary>
		/// Hides every item from 4 through 30 except 28, leaving 0 to 3 and 28 as the base left
		/// them. Items 17 to 20 are also disabled.
		/// </summary>
		public override void UpdateContextMenu( MenuItem[] menuitems ) {
			base.UpdateContextMenu(menuitems);
			menuitems[4].Visible = false;
			menuitems[5].Visible = false;
			menuitems[6].Visible = false;
			menuitems[7].Visible = false;
			menuitems[8].Visible = false;
			menuitems[9].Visible = false;
			menuitems[10].Visible = false;
			menuitems[11].Visible = false;
			menuitems[12].Visible = false;
			menuitems[13].Visible = false;
			menuitems[14].Visible = false;
			menuitems[15].Visible = false;
			menuitems[16].Visible = false;
			menuitems[17].Visible = false;
			menuitems[18].Visible = false;
			menuitems[19].Visible = false;
			menuitems[20].Visible = false;
			menuitems[21].Visible = false;
			menuitems[22].Visible = false;
			menuitems[23].Visible = false;
			menuitems[24].Visible = false;
			menuitems[17].Enabled = false;
			menuitems[18].Enabled = false;
			menuitems[19].Enabled = false;
			menuitems[20].Enabled = false;
			menuitems[25].Visible = false;
			menuitems[26].Visible = false;
			menuitems[27].Visible = false;
			menuitems[29].Visible = false;
			menuitems[30].Visible = false;
		}
		public override void UpdateImage() {
			Activity _activity = (Activity)Tag;
			// Same ranking as the home node, with its own indices: invalid gives 11, valid and
			// scaled gives 31, valid and unscaled gives 0.
			if ( _activity.Valid ) {
				if ( _activity.IsScaled ) {
					ImageIndex = 31;
				} else {
                    ImageIndex = 0;
				}
			} else {
				ImageIndex = 11;
			}
			ToolTipText = _activity.ValidityReason;
			SelectedImageIndex = ImageIndex;
		}
		public override bool EditAllowed {
			get { return false; }
		}
		#endregion
	}
	#endregion
	#region WindowsMediaCenterActivityNode
	public class WindowsMediaCenterActivityNode : ActivityNode {
		#region construction
		/// <summary>
		/// Chooses the first icon from Valid with the same indices UpdateImage uses (5 or 16), so
		/// the node shows the right icon before any UpdateImage call. No tooltip is set here.
		/// </summary>
		public WindowsMediaCenterActivityNode( WindowsMediaCenterActivity windowsMediaCenterActivity ) : base( windowsMediaCenterActivity ) {
			if ( windowsMediaCenterActivity.Valid ) {
				ImageIndex = 5;
			} else {
				ImageIndex = 16;
			}
			SelectedImageIndex = ImageIndex;
		}
		#endregion

		#region ActivityNode Methods & Proterties
		/// <summary>
		/// Unlike the home and system nodes, this hides only items 6, 7, 27, 29 and 30 and enables
		/// nothing, so the rest stay as the base set them.
		/// </summary>
		public override void UpdateContextMenu( MenuItem[] menuitems ) {
			base.UpdateContextMenu( menuitems );
			menuitems[27].Visible = false;
			menuitems[6].Visible = false;
			menuitems[7].Visible = false;
			menuitems[29].Visible = false;
			menuitems[30].Visible = false;
		}
		public override void UpdateImage() {
			Activity activity = (Activity)Tag;
			// There is no IsScaled check here, so only Valid decides between 5 and 16.
			if ( activity.Valid ) {
				ImageIndex = 5;
			} else {
				ImageIndex = 16;
			}
			ToolTipText = activity.ValidityReason;
			SelectedImageIndex = ImageIndex;
		}
		#endregion
	}
	#endregion
	#region LutronNode
	public class LutronActivityNode : ActivityNode {
		#region construction
		/// <summary>
		/// The first icon is 3 or 14, the same pair UpdateImage picks from.
		/// </summary>
		public LutronActivityNode( LutronLightingActivity lutronLightingActivity ) : base( lutronLightingActivity ) {
			if ( lutronLightingActivity.Valid ) {
				ImageIndex = 3;
			} else {
				ImageIndex = 14;
			}
			SelectedImageIndex = ImageIndex;
		}
		#endregion

		#region ActivityNode Methods & Proterties
		public override void UpdateContextMenu( MenuItem[] menuitems ) {
			base.UpdateContextMenu( menuitems );
			menuitems[27].Visible = false;
			menuitems[6].Visible = false;
			menuitems[7].Visible = false;
			menuitems[29].Visible = false;
			menuitems[30].Visible = false;
		}
		public override void UpdateImage() {
			Activity _activity = (Activity)Tag;
			if ( _activity.Valid ) {
				ImageIndex = 3;
			} else {
				ImageIndex = 14;
			}
			ToolTipText = _activity.ValidityReason;
			SelectedImageIndex = ImageIndex;
		}
		#endregion
	}
	#endregion
	#region EscientServerActivityNode
	public class EscientServerActivityNode : ActivityNode {
		#region construction
		/// <summary>
		/// The first icon is 2 or 13, matching UpdateImage below.
		/// </summary>
		public EscientServerActivityNode( EscientServerActivity escientServerActivity ) : base( escientServerActivity ) {
			if ( escientServerActivity.Valid ) {
				ImageIndex = 2;
			} else {
				ImageIndex = 13;
			}
			SelectedImageIndex = ImageIndex;
		}
		#endregion

		#region ActivityNode Methods & Proterties
		public override void UpdateContextMenu( MenuItem[] menuitems ) {
			base.UpdateContextMenu( menuitems );
			menuitems[27].Visible = false;
			menuitems[6].Visible = false;
			menuitems[7].Visible = false;
			menuitems[29].Visible = false;
			menuitems[30].Visible = false;
		}
		public override void UpdateImage() {
			Activity _activity = (Activity)Tag;
			if ( _activity.Valid ) {
				ImageIndex = 2;
			} else {
				ImageIndex = 13;
			}
			ToolTipText = _activity.ValidityReason;
			SelectedImageIndex = ImageIndex;
		}
		#endregion
	}
	#endregion
	#region IMergeServerActivityNode
	public class IMergeServerActivityNode : ActivityNode {
		#region construction
		/// <summary>
		/// The first icon is 4 or 15, matching UpdateImage below.
		/// </summary>
		public IMergeServerActivityNode( IMergeServerActivity iMergeServerActivity ) : base( iMergeServerActivity ) {
			if ( iMergeServerActivity.Valid ) {
				ImageIndex = 4;
			} else {
				ImageIndex = 15;
			}
			SelectedImageIndex = ImageIndex;
		}
		#endregion

		#region ActivityNode Methods & Proterties
		/// <summary>
		/// Same hidden set as the other device nodes: 6, 7, 27, 29 and 30.
		/// </summary>
		public override void UpdateContextMenu( MenuItem[] menuitems ) {
			base.UpdateContextMenu( menuitems );
			menuitems[27].Visible = false;
			menuitems[6].Visible = false;
			menuitems[7].Visible = false;
			menuitems[29].Visible = false;
			menuitems[30].Visible = false;
		}
		public override void UpdateImage() {
			Activity _activity = (Activity)Tag;
			if ( _activity.Valid ) {
				ImageIndex = 4;
			} else {
				ImageIndex = 15;
			}
			// ValidityReason becomes the hover text and is refreshed on each UpdateImage call,
			// since the constructor sets only the icon.
			ToolTipText = _activity.ValidityReason;
			SelectedImageIndex = ImageIndex;
		}
		#endregion
	}
	#endregion
}
