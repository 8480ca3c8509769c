/*
 * Shows and edits position (X, Y) and size (W, H) through four NumericUpDown controls, either for
 * one Item or for a selection of several, and submits edits as commands to the active project's
 * CommandManager. The two RefreshPage overloads set the mode through multiple, move event
 * subscriptions to the new target, hook the controls once and display the values. In multi mode a
 * field shows a number only when every item shares it, otherwise it is blank. An edit writes the
 * typed value into that coordinate of all items while each keeps its other coordinate. Edits
 * commit on Leave, on Return, or through CommitUnsavedWork. Changes this page initiated are
 * ignored when echoed back.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Drawing;

namespace Zentevik.Pronto.Editor
{
	public class GroupAppearancePage : TabPage
	{
		/// <summary>
		/// Refetched in RefreshControls, so commands go to the project active at the last refresh.
		/// </summary>
		private CommandManager commandManager;
		/// <summary>
		/// The single bound item; null in multi mode.
		/// </summary>
		private Item current;
		/// <summary>
		/// The bound selection in multi mode; null in single mode.
		/// </summary>
		private Collection<Item> itemCollection;
		/// <summary>
		/// Chooses whether the display and commit methods read current or itemCollection.
		/// </summary>
		private bool multiple;
		private bool initializeControls;
		private NumericUpDown groupNumericX;
		private NumericUpDown groupNumericY;
		private NumericUpDown groupNumericW;
		private NumericUpDown groupNumericH;

		/// <summary>
		/// Passing the already-bound item returns at once; the collection overload has no such
		/// check and always rebinds.
		/// </summary>
		public void RefreshPage(Item item)
		{
			if (current == item) return;

			// Must run before current and itemCollection are overwritten, since it reads them to
			// find which events to detach.
			UnsubscribeElementEvents();
			this.multiple = false;
			itemCollection = null;
			current = item;
			SubscribeElementEvents();
			CheckAndInitializeControls();
			RefreshControls();
		}

		public void RefreshPage(Collection<Item> items)
		{
			UnsubscribeElementEvents();
			this.multiple = true;
			itemCollection = null;
			current = null;
			itemCollection = items;
			SubscribeElementEvents();
			CheckAndInitializeControls();
			RefreshControls();
		}

		public void Reset()
		{
			UnsubscribeElementEvents();
			current = null;
			itemCollection = null;
			multiple = false;
		}

		/// <summary>
		/// For a collection it detaches from the Page that parents the first item, using the same
		/// test as SubscribeElementEvents, so the two stay paired while itemCollection is
		/// unchanged.
		/// </summary>
		private void UnsubscribeElementEvents()
		{
			if (current != null)
			{
				current.ItemAttributeChanged -= new EventHandler<ItemAttributeChangeEventArgs>(
					groupItem_groupItemAttributeChanged);
			}
			// A collection with one item, or whose first item is not parented by a Page, gets no
			// subscription, so outside changes to it are not shown.
			if (itemCollection != null && itemCollection.Count > 1)
			{
				if (itemCollection[0].Parent is Page)
				{
					(itemCollection[0].Parent as Page).MultipleItemAttributeChanged -= new EventHandler<MultipleItemAttributeChangeEventArgs>(GroupAppearancePage_MultipleItemAttributeChanged);
				}
			}
		}

		private void SubscribeElementEvents()
		{
			if (current != null)
			{
				current.ItemAttributeChanged += new EventHandler<ItemAttributeChangeEventArgs>(
					groupItem_groupItemAttributeChanged);
			}
			if (itemCollection != null && itemCollection.Count > 1)
			{
				if (itemCollection[0].Parent is Page)
				{
					(itemCollection[0].Parent as Page).MultipleItemAttributeChanged += new EventHandler<MultipleItemAttributeChangeEventArgs>(GroupAppearancePage_MultipleItemAttributeChanged);
				}
			}
		}

		/// <summary>
		/// Displays the items carried by the event rather than itemCollection.
		/// </summary>
		private void GroupAppearancePage_MultipleItemAttributeChanged(object sender, MultipleItemAttributeChangeEventArgs e)
		{
			if (e.Initiator == this) return; //Handled by local UI

			if (e.PositionChanged) DisplayItemPosition(e.items);

			if (e.DimensionChanged) DisplayItemDimension(e.items);
		}

		/// <summary>
		/// Dimension is shown first; DisplayItemDimension also rewrites X and Y from the item.
		/// </summary>
		private void groupItem_groupItemAttributeChanged(object sender, ItemAttributeChangeEventArgs e)
		{
			if (e.Initiator == this) return; //Handled by local UI

			if (e.DimensionChanged) DisplayItemDimension(sender as Item);

			if (e.PositionChanged) DisplayItemPosition(sender as Item);
		}

		/// <summary>
		/// All four controls are looked up by name inside GroupAppearancePanel; each gets the same
		/// commit on Leave and on Return, plus whole-text selection on Enter.
		/// </summary>
		private void CheckAndInitializeControls()
		{
			if (!initializeControls)
			{
				initializeControls = true;
				groupNumericX =
					this.Controls["GroupAppearancePanel"].Controls["GroupNumericX"] as NumericUpDown;
				groupNumericY =
					this.Controls["GroupAppearancePanel"].Controls["GroupNumericY"] as NumericUpDown;
				groupNumericW =
					this.Controls["GroupAppearancePanel"].Controls["GroupNumericW"] as NumericUpDown;
				groupNumericH =
					this.Controls["GroupAppearancePanel"].Controls["GroupNumericH"] as NumericUpDown;
				groupNumericX.Leave += new EventHandler(GroupNumericX_Leave);
				groupNumericX.KeyDown += new KeyEventHandler(GroupNumericX_KeyDown);
				groupNumericY.Leave += new EventHandler(GroupNumericY_Leave);
				groupNumericY.KeyDown += new KeyEventHandler(GroupNumericY_KeyDown);
				groupNumericW.Leave += new EventHandler(GroupNumericW_Leave);
				groupNumericW.KeyDown += new KeyEventHandler(GroupNumericW_KeyDown);
				groupNumericH.Leave += new EventHandler(GroupNumericH_Leave);
				groupNumericH.KeyDown += new KeyEventHandler(GroupNumericH_KeyDown);

				groupNumericX.Enter += new EventHandler(SetTextSelected);
				groupNumericY.Enter += new EventHandler(SetTextSelected);
				groupNumericW.Enter += new EventHandler(SetTextSelected);
				groupNumericH.Enter += new EventHandler(SetTextSelected);
			}
		}

		/// <summary>
		/// The X/Y limits are recomputed from this item's size before the position text is written.
		/// </summary>
		private void DisplayItemPosition(Item item)
		{
			this.SetNumericControlLimits(item);
			groupNumericX.Text = item.Position.X.ToString();
			groupNumericY.Text = item.Position.Y.ToString();
		}

		/// <summary>
		/// Each item's X and Y are compared with the first item's; a field is blanked once any item
		/// differs. Example: X values 10, 10, 30 blank X, while Y values 5, 5, 5 show 5.
		/// </summary>
		private void DisplayItemPosition(Collection<Item> items)
		{
			// Returning early on an empty collection also keeps SetNumericControlLimits from
			// reading items[0].
			if (items.Count <= 0) return;

			SetNumericControlLimits(items);

			bool XEqual = true;
			bool YEqual = true;

			int tempX = items[0].Position.X;
			int tempY = items[0].Position.Y;

			for (int i = 1; i < items.Count; i++)
			{
				if (XEqual)
				{
					if (tempX != items[i].Position.X)
					{
						XEqual = false;
					}
				}
				if (YEqual)
				{
					if (tempY != items[i].Position.Y)
					{
						YEqual = false;
					}
				}
			}
			if (XEqual)
			{
				groupNumericX.Text = tempX.ToString();
			}
			else
			{
				groupNumericX.Text = "";
			}
			if (YEqual)
			{
				groupNumericY.Text = tempY.ToString();
			}
			else
			{
				groupNumericY.Text = "";
			}
		}

		/// <summary>
		/// Also rewrites X and Y, so a size change refreshes the shown position as well.
		/// </summary>
		private void DisplayItemDimension(Item item)
		{
			this.SetNumericControlLimits(item);
			groupNumericW.Text = item.Dimension.Width.ToString();
			groupNumericH.Text = item.Dimension.Height.ToString();
			groupNumericX.Text = item.Position.X.ToString();
			groupNumericY.Text = item.Position.Y.ToString();
		}

		/// <summary>
		/// Same shared-value test as DisplayItemPosition, applied to width and height.
		/// </summary>
		private void DisplayItemDimension(Collection<Item> items)
		{
			if (items.Count <= 0) return;

			SetNumericControlLimits(items);

			bool WEqual = true;
			bool HEqual = true;

			int tempW = items[0].Dimension.Width;
			int tempH = items[0].Dimension.Height;

			for (int i = 1; i < items.Count; i++)
			{
				if (WEqual)
				{
					if (tempW != items[i].Dimension.Width)
					{
						WEqual = false;
					}
				}
				if (HEqual)
				{
					if (tempH != items[i].Dimension.Height)
					{
						HEqual = false;
					}
				}
			}
			if (WEqual)
			{
				groupNumericW.Text = tempW.ToString();
			}
			else
			{
				groupNumericW.Text = "";
			}
			if (HEqual)
			{
				groupNumericH.Text = tempH.ToString();
			}
			else
			{
				groupNumericH.Text = "";
			}
		}

		/// <summary>
		/// Picks the single or multi display path according to multiple.
		/// </summary>
		private void RefreshControls()
		{
			commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
			if (!multiple)
			{
				DisplayItemPosition(current);
				DisplayItemDimension(current);
			}
			else
			{
                DisplayItemPosition(itemCollection);
                DisplayItemDimension(itemCollection);
			}
		}

		#region Event/Command Helpers
		/// <summary>
		/// A blank X box means mixed values are shown and untouched, so nothing is submitted. In
		/// single mode Y is kept and the box is reset to the model X if the command is refused.
		/// </summary>
		private void XpositionChanged()
		{
			if (current == null && itemCollection == null) return;
			if (groupNumericX.Text == "") return;
			
			if (!multiple)
			{
				if (current.Position.X == groupNumericX.Value) return;
				ItemPositionCommand itemPositionCommand =
					new ItemPositionCommand(current, new Point((int)groupNumericX.Value, current.Position.Y));
				if (!commandManager.SubmitCommand(this, itemPositionCommand))
				{
					itemPositionCommand.Dispose();
					itemPositionCommand = null;
					groupNumericX.Text = current.Position.X.ToString();
				}
			}
			else
			{
				// Multi mode returns without a command only when every item already has the typed
				// X. Example: items at X 10 and 10 with 10 typed do nothing; with 20 typed, both
				// move to X 20 and keep their own Y.
				bool allEqual = true;
				int tempX = (int)groupNumericX.Value;
				int itemX = itemCollection[0].Position.X;
				for (int i = 1; i < itemCollection.Count; i++)
				{
					if (allEqual)
					{
						if (itemX != itemCollection[i].Position.X)
						{
							allEqual = false;
						}
					}
				}
				if (allEqual && itemX != tempX)
				{
					allEqual = false;
				}
				if (allEqual == true) return;

				// One point per item, in the same index order as itemCollection; the first item's
				// parent Page is passed to the command.
				Collection<Point> allNewPosition = new Collection<Point>();
				for (int i = 0; i < itemCollection.Count; i++)
				{
					Point temppos = new Point(tempX, itemCollection[i].Position.Y);
					allNewPosition.Add(temppos);
				}

				
				MultiSelectItemPositionCommand muliPositionCommand =
					new MultiSelectItemPositionCommand(itemCollection, allNewPosition, itemCollection[0].Parent as Page);
				if (!commandManager.SubmitCommand(this, muliPositionCommand))
				{
					muliPositionCommand.Dispose();
					muliPositionCommand = null;
					// On refusal the fields are redisplayed from the items, restoring the shared
					// value or a blank.
					DisplayItemPosition(itemCollection);
				}
			}
		}

		/// <summary>
		/// Y counterpart of XpositionChanged: the typed Y is applied to every item, each keeping
		/// its own X.
		/// </summary>
		private void YPositionChanged()
		{
			if (current == null && itemCollection == null) return;
			if (groupNumericY.Text == "") return;
			
			if (!multiple)
			{
				if (current.Position.Y == groupNumericY.Value) return;
				ItemPositionCommand itemPositionCommand =
					new ItemPositionCommand(current, new Point(current.Position.X, (int)groupNumericY.Value));
				if (!commandManager.SubmitCommand(this, itemPositionCommand))
				{
					itemPositionCommand.Dispose();
					itemPositionCommand = null;
					groupNumericY.Text = current.Position.Y.ToString();
				}
			}
			else
			{
				bool allEqual = true;
				int tempY = (int)groupNumericY.Value;
				int itemY = itemCollection[0].Position.Y;
				for (int i = 1; i < itemCollection.Count; i++)
				{
					if (allEqual)
					{
						if (itemY != itemCollection[i].Position.Y)
						{
							allEqual = false;
						}
					}
				}
				if (allEqual && itemY != tempY)
				{
					allEqual = false;
				}
				if (allEqual == true) return;

				Collection<Point> allNewPosition = new Collection<Point>();
				for (int i = 0; i < itemCollection.Count; i++)
				{
					Point temppos = new Point(itemCollection[i].Position.X, tempY);
					allNewPosition.Add(temppos);
				}


				
				MultiSelectItemPositionCommand muliPositionCommand =
					new MultiSelectItemPositionCommand(itemCollection, allNewPosition, itemCollection[0].Parent as Page);
				if (!commandManager.SubmitCommand(this, muliPositionCommand))
				{
					muliPositionCommand.Dispose();
					muliPositionCommand = null;
					DisplayItemPosition(itemCollection);
				}
			}

		}

		/// <summary>
		/// Before submitting, X's minimum is recomputed from the typed width. Example: width 40
		/// gives X &gt;= -39. The width is applied to every item, each keeping its own height.
		/// </summary>
		private void WDimensionChanged()
		{
			if (current == null && itemCollection == null) return;
			if (groupNumericW.Text == "") return;
			
			groupNumericX.Minimum = 1 - groupNumericW.Value;
			groupNumericX.Maximum = PropertiesPaneController.AllowedPosition.X;

			if (!multiple)
			{
				if (current.Dimension.Width == groupNumericW.Value) return;
				ItemDimensionCommand itemDimensionCommand =
					new ItemDimensionCommand(current, new Size((int)groupNumericW.Value, current.Dimension.Height));
				if (!commandManager.SubmitCommand(this, itemDimensionCommand))
				{
					itemDimensionCommand.Dispose();
					itemDimensionCommand = null;
					groupNumericW.Text = current.Dimension.Width.ToString();
				}
			}
			else
			{
				bool allEqual = true;
				int tempW = (int)groupNumericW.Value;
				int itemW = itemCollection[0].Dimension.Width;
				for (int i = 1; i < itemCollection.Count; i++)
				{
					if (allEqual)
					{
						if (itemW != itemCollection[i].Dimension.Width)
						{
							allEqual = false;
						}
					}
				}
				if (allEqual && itemW != tempW)
				{
					allEqual = false;
				}
				if (allEqual == true) return;

				Collection<Size> allNewDimension = new Collection<Size>();
				for (int i = 0; i < itemCollection.Count; i++)
				{
					Size tempDimension = new Size(tempW, itemCollection[i].Dimension.Height);
					allNewDimension.Add(tempDimension);
				}
				
				MultiSelectItemDimensionCommand muliDimensionCommand =
					new MultiSelectItemDimensionCommand(itemCollection, allNewDimension, itemCollection[0].Parent as Page);
				if (!commandManager.SubmitCommand(this, muliDimensionCommand))
				{
					muliDimensionCommand.Dispose();
					muliDimensionCommand = null;
					DisplayItemDimension(itemCollection);
				}
			}
		}

		/// <summary>
		/// Height counterpart of WDimensionChanged; Y's minimum follows the typed height, and each
		/// item keeps its own width.
		/// </summary>
		private void HDimensionChanged()
		{
			if (current == null && itemCollection == null) return;
			if (groupNumericH.Text == "") return;
			
			groupNumericY.Minimum = 1 - groupNumericH.Value;
			groupNumericY.Maximum = PropertiesPaneController.AllowedPosition.Y;

			if (!multiple)
			{
				if (current.Dimension.Height == groupNumericH.Value) return;
				ItemDimensionCommand itemDimensionCommand =
					new ItemDimensionCommand(current, new Size(current.Dimension.Width, (int)groupNumericH.Value));
				if (!commandManager.SubmitCommand(this, itemDimensionCommand))
				{
					itemDimensionCommand.Dispose();
					itemDimensionCommand = null;
					groupNumericH.Text = current.Dimension.Height.ToString();
				}
			}
			else
			{
				bool allEqual = true;
				int tempH = (int)groupNumericH.Value;
				int itemH = itemCollection[0].Dimension.Height;
				for (int i = 1; i < itemCollection.Count; i++)
				{
					if (allEqual)
					{
						if (itemH != itemCollection[i].Dimension.Height)
						{
							allEqual = false;
						}
					}
				}
				if (allEqual && itemH != tempH)
				{
					allEqual = false;
				}
				if (allEqual == true) return;

				Collection<Size> allNewDimension = new Collection<Size>();
				for (int i = 0; i < itemCollection.Count; i++)
				{
					Size tempDimension = new Size(itemCollection[i].Dimension.Width, tempH);
					allNewDimension.Add(tempDimension);
				}
				
				MultiSelectItemDimensionCommand muliDimensionCommand =
					new MultiSelectItemDimensionCommand(itemCollection, allNewDimension, itemCollection[0].Parent as Page);
				if (!commandManager.SubmitCommand(this, muliDimensionCommand))
				{
					muliDimensionCommand.Dispose();
					muliDimensionCommand = null;
					DisplayItemDimension(itemCollection);
				}
			}
		}
        #endregion

        #region Event Handler
		/// <summary>
		/// X ranges from 1 - width to AllowedPosition.X and Y from 1 - height to AllowedPosition.Y,
		/// so at least one unit of the item stays at or beyond 0. Example: width 100 gives X &gt;=
		/// -99.
		/// </summary>
		private void SetNumericControlLimits(Item item)
		{
			groupNumericX.Minimum = 1 - item.Dimension.Width;
			groupNumericX.Maximum = PropertiesPaneController.AllowedPosition.X;
			groupNumericY.Minimum = 1 - item.Dimension.Height;
			groupNumericY.Maximum = PropertiesPaneController.AllowedPosition.Y;
		}

		/// <summary>
		/// Uses the smallest width and height, which gives the highest minimum, so one shared value
		/// keeps every item partly at or beyond 0. Example: widths 30 and 80 give X &gt;= -29.
		/// Reads index 0, so it needs a non-empty collection.
		/// </summary>
		private void SetNumericControlLimits(Collection<Item> itemcollection)
		{
			int tempW = itemcollection[0].Dimension.Width;
			int tempH = itemcollection[0].Dimension.Height;

			for (int i = 1; i < itemcollection.Count; i++)
			{
				if ((tempW > itemcollection[i].Dimension.Width))
				{
					tempW = itemcollection[i].Dimension.Width;
				}
				if (tempH > itemcollection[i].Dimension.Height)
				{
					tempH = itemcollection[i].Dimension.Height;
				}
			}
			groupNumericX.Minimum = 1 - tempW;
			groupNumericX.Maximum = PropertiesPaneController.AllowedPosition.X;
			groupNumericY.Minimum = 1 - tempH;
			groupNumericY.Maximum = PropertiesPaneController.AllowedPosition.Y;
		}

		/// <summary>
		/// Commits the value in whichever of the four boxes has focus, for callers that must flush
		/// an edit that has not yet triggered Leave or Return.
		/// </summary>
		public void CommitUnsavedWork()
		{
			if (current == null && itemCollection == null) return;

			if (groupNumericX.Focused)
			{
				XpositionChanged();
			}
			else if (groupNumericY.Focused)
			{
				YPositionChanged();
			}
			else if (groupNumericW.Focused)
			{
				WDimensionChanged();
			}
			else if (groupNumericH.Focused)
			{
				HDimensionChanged();
			}
		}
	    
		private void GroupNumericX_Leave(object sender, EventArgs e)
		{
			XpositionChanged();
		}
		
		/// <summary>
		/// Return commits without moving focus; the box's Leave later runs the same commit again,
		/// which the equality checks turn into no command.
		/// </summary>
		private void GroupNumericX_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData.Equals(Keys.Return))
			{
				XpositionChanged();
			}
		}

		private void GroupNumericY_Leave(object sender, EventArgs e)
		{
			YPositionChanged();
		}
		
		private void GroupNumericY_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData.Equals(Keys.Return))
			{
				YPositionChanged();
			}
		}

		private void GroupNumericW_Leave(object sender, EventArgs e)
		{
			WDimensionChanged();
		}
		
		private void GroupNumericW_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData.Equals(Keys.Return))
			{
				WDimensionChanged();
			}
		}
		private void GroupNumericH_Leave(object sender, EventArgs e)
		{
			HDimensionChanged();
		}
		
		private void GroupNumericH_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData.Equals(Keys.Return))
			{
				HDimensionChanged();
			}
		}
		
		#endregion

		#region Windows Control Level Event Handler and Helpers

		/// <summary>
		/// Hooked only to the four NumericUpDown controls. Selecting all the text on entry makes
		/// typing replace the value.
		/// </summary>
		private void SetTextSelected(object sender, System.EventArgs e)
		{
			NumericUpDown senderControl = sender as NumericUpDown;
			senderControl.Select( 0, senderControl.Text.Length );
		}
		#endregion
	}
}
