/*
 * A Windows Forms list view that keeps at most one item checked, tracks a selected extender index,
 * and blocks column resizing by the user. Checking an item unchecks every other item and moves
 * focus and selection to it. The index is set from clicks on an item's check box and from
 * selection changes. Selection changes are ignored while a check is being applied.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// List view that allows a single checked extender and tracks the selected extender index.
	/// </summary>
	public class ExtenderListView : ListView
	{
		private int ExtenderIndex = -1;

		private const int WS_HSCROLL = 0x100000;
		private const int WS_VSCROLL = 0x200000;
		private const int GWL_STYLE = -16;
		
		[DllImport("user32", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		static extern int GetWindowLong(IntPtr hwnd, int nIndex);

		public ExtenderListView()
		{
		}

		[Browsable(false)] 
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
		public int SelectedExtenderIndex 
		{ 
			get 
			{ 
				return ExtenderIndex;
			} 
			set 
			{
				ExtenderIndex = value;
			} 
		} 
		
		/// <summary>
		/// While true, OnSelectedIndexChanged leaves SelectedExtenderIndex unchanged.
		/// </summary>
		private bool gettingChecked = false;
		public void SetFocusOnCheckedItem(int item)
		{
			Items[item].Focused = true;
			Items[item].Selected = true;
		}
		protected override void OnItemCheck(ItemCheckEventArgs ice)
		{
			base.OnItemCheck (ice);
			if(ice.NewValue == CheckState.Checked)
			{
				for(int i = 0; i < Items.Count; i++)
				{
					if(i == ice.Index)
					{
						// Set before selecting, so the selection this causes is not taken as a
						// user selection.
						gettingChecked = true;
						SetFocusOnCheckedItem(i);
					}
					else
						Items[i].Checked = false;
				}
				gettingChecked = false;
			}
		}
		protected override void OnMouseClick(MouseEventArgs e)
		{
			ListViewHitTestInfo info = HitTest(e.X, e.Y);
			// A hit on the state image is a click on the check box, so that item becomes the
			// extender index.
			if ( ((object)info.Location).Equals(ListViewHitTestLocations.StateImage) )
			{
				this.ExtenderIndex = info.Item.Index;
				Items[info.Item.Index].Focused = true;
			}
			base.OnMouseClick (e);
		}
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			if(!gettingChecked)
			{
				for(int i = 0; i < Items.Count; i++)
				{
					if(Items[i].Selected)
					{
						SelectedExtenderIndex = i;
						break;
					}
				}
			}
			base.OnSelectedIndexChanged (e);
		}
		
		protected override void OnColumnWidthChanging(ColumnWidthChangingEventArgs e)
		{
			e.Cancel = true;
			// Keeps the column's current width.
			e.NewWidth = Columns[e.ColumnIndex].Width;
		}
		protected bool HScrollBarVisible
		{
			get 
			{
				// Without a handle there is no window style to read.
				if(!IsHandleCreated)
					return false;
				return ((int)(GetWindowLong(Handle, GWL_STYLE)) & WS_HSCROLL) != 0;
			}
		}
		public void ResizeColumnToHideScroll()
		{
			int lastWidth = Columns[Columns.Count-1].Width;
			if(HScrollBarVisible)
			{
				// Narrows the last column by the scroll bar width.
				Columns[Columns.Count-1].Width = lastWidth-SystemInformation.VerticalScrollBarWidth;
			}
			else
			{
				int width = 0;
				for(int i = 0; i < Columns.Count; i++)
					width += Columns[i].Width;
				// For example, columns of 100 and 150 in a 300-wide client area make the last
				// column 200.
				if(width < ClientSize.Width)
					Columns[Columns.Count-1].Width = lastWidth
									+ ClientSize.Width
									- width;
			}
		}
	}
}
