/*
 * Abstract base for a positioned, sized, labelled element that announces attribute changes and
 * tracks its own validity. The Position, Dimension and Label setters raise ItemAttributeChanged
 * only when the value really changes and only while the inherited notificationsEnabled flag is
 * true. Label validity is held as a bit in itemstate, which drives Valid and ValidityReason.
 * SetState and ResetState change that bit one flag at a time and propagate a Valid change upward,
 * while CheckAndSetState recomputes the whole state from scratch and leaves reporting to its
 * caller.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.CFInterfaces;
using Zentevik.Pronto.Editor.ViewModel;

namespace Zentevik.Pronto.Editor
{
	public abstract class Item : Element, ICfItem
	{
        [Flags]
		public enum ItemStateFlags : short
		{
			None = 0,
			LabelNotValid = 1
		}
		
		public event EventHandler<ItemAttributeChangeEventArgs> ItemAttributeChanged;
        
		/// <summary>
		/// Returns silently when notifications are turned off or nobody has subscribed.
		/// </summary>
		protected virtual void OnItemAttributeChanged(object sender, ItemAttributeChangeEventArgs e)
		{
            if (!notificationsEnabled || ItemAttributeChanged == null)
            {
                return;
            }

            ItemAttributeChanged(sender, e);
		}

		protected Point position; // Location of the item
		protected Size dimension;
		protected Label label;

		public abstract ItemType ItemType { get; }

		/// <summary>
		/// Each set bit is one reason the item is invalid; any nonzero value makes Valid false.
		/// </summary>
		protected ItemStateFlags itemstate;

		protected DragOperation
			dragOperation;

		protected Cursor dragCursor = Cursors.Default;
		protected string dragDescription = "";

		public Item(DataManager mgr, UInt32 id) : base(mgr, id)
		{
			parent = null;
			position = new Point(0, 0);
			dimension = new Size(0, 0);
		}

		public virtual Point Position
		{
			get { return position; }
			set
			{
				// An equal value returns early, so no event is raised and handlers never see no-op
				// changes.
				if (position == value)
					return;
				position = value;

				ItemAttributeChangeEventArgs args = new ItemAttributeChangeEventArgs(ItemAttributeChangeEventArgs.ChangeFlags.Position);
				OnItemAttributeChanged(this, args);
			}
		}

		public virtual Size Dimension
		{
			get { return dimension; }
			set
			{
				if (dimension == value)
					return;
				dimension = value;

                ItemAttributeChangeEventArgs args = new ItemAttributeChangeEventArgs(ItemAttributeChangeEventArgs.ChangeFlags.Dimension);
				OnItemAttributeChanged(this, args);
			}
		}

		public virtual Label Label
		{
			get { return label; }
			set
			{
				// Null is ignored, so this setter can never clear the label; an equivalent label
				// is also ignored and raises no event.
				if (value == null)
					return;
				if (label != null && label.IsSameAs(value))
					return;
				label = value;
				// The validity bit is updated before the event is raised, so handlers already see
				// the current Valid state.
				if (!label.Valid)
				{
					SetState(ItemStateFlags.LabelNotValid);
				}
				else
				{
					ResetState(ItemStateFlags.LabelNotValid);
				}

                ItemAttributeChangeEventArgs args = new ItemAttributeChangeEventArgs(ItemAttributeChangeEventArgs.ChangeFlags.Label);
				OnItemAttributeChanged(this, args);
			}
		}

		/// <summary>
		/// Scale the Item.  If scale == 1 nothing will be done
		/// </summary>
		///<param name="scale">Scale factor 1.0 means nothing should be done</param>
		public void Scale(float scale)
		{
			// Exact equality with 1.0 is the only case skipped; any other factor rescales
			// dimension and position before the font.
			if (scale != 1.0)
			{
				Dimension = Scaling.ScaleSize(Dimension, scale);
				Position = Scaling.ScalePoint(Position, scale);
				if (this.Label != null)
				{
					try {
                        // Convert.ToUInt32 rounds to the nearest integer, e.g. FontSize 12 at
                        // scale 1.5 gives 18; a negative result throws OverflowException, which is
                        // logged, leaving the old font size while size and position are already
                        // scaled.
                        this.Label.FontSize = Convert.ToUInt32((float)this.Label.FontSize * scale);
                    }
					catch (Exception ex) {
						Log.Exception(ex);
					}
				}
			}
		}

		#region ICfElement Overrides

		public void GetLabel(out ICfLabel cfLabel)
		{
			// Passes out null when the item has no label.
			cfLabel = this.Label;
		}

		#endregion

        /// <summary>
        /// After loading, resolve all cross references.
        /// </summary>
        public override void ResolveAfterLoad()
        {
            base.ResolveAfterLoad();
        }

		public override string ValidityReason
		{
			get
			{
				// An element-level problem takes precedence over the label reason.
				if (!base.Valid)
					return base.ValidityReason;
				if (LabelNotValid)
				{
					return GetValidityReason(ItemStateFlags.LabelNotValid);
				}
				return "";
			}
		}

		protected string GetValidityReason(ItemStateFlags state)
		{
			switch (state)
			{
				case ItemStateFlags.LabelNotValid:
					// Looks up a localized message from the program's resource manager.
					return Program.RM.GetString("Warning_Item_LabelNotValid");
				default:
					return "";
			}
		}

		public override bool Valid
		{
			get
			{
				if (!base.Valid)
					return false;

				// If one of the state items is set, this is invalid. 
				return (itemstate == ItemStateFlags.None);
			}
		}

		public override DragOperation DragOperation
		{
			get { return dragOperation; }
		}

		public override Cursor DragCursor
		{
			get { return dragCursor; }
		}

		public override string DragDescription
		{
			get { return dragDescription; }
		}

        /// <summary>
        /// Turns notifications on and leaves them on, so later setter changes also raise events.
        /// </summary>
        public virtual void Notify(ItemAttributeChangeEventArgs args)
        {
            notificationsEnabled = true;
            
            OnItemAttributeChanged(this, args);
        }

		protected virtual void SetState(ItemStateFlags more)
		{
			// Propagation happens only when the bit actually changes; setting an already-set flag
			// does nothing.
			ItemStateFlags newitemstate = itemstate;
			newitemstate |= more;
			if (itemstate != newitemstate)
			{
				itemstate = newitemstate;
				PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.Valid, this));
			}
		}

		protected virtual void ResetState(ItemStateFlags less)
		{
			ItemStateFlags newitemstate = itemstate;
			// Clears only the given bits, e.g. state LabelNotValid with less = LabelNotValid gives
			// None.
			newitemstate &= ~less;
			if (itemstate != newitemstate)
			{
				itemstate = newitemstate;
				PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.Valid, this));
			}
		}

		/// <summary>
		/// Rebuilds itemstate from the label alone, treating a null label as invalid; it marks
		/// Valid in the returned args instead of calling PropagateState.
		/// </summary>
		protected override ElementEventArgs CheckAndSetState()
		{
			ElementEventArgs result = base.CheckAndSetState();
			ItemStateFlags newValue = ItemStateFlags.None;
			if (label == null || !label.Valid)
			{
				newValue |= ItemStateFlags.LabelNotValid;
			}
			if (itemstate != newValue)
			{
				itemstate = newValue;
				result.WhatChanged |= ElementEventArgs.ChangeFlags.Valid;
			}
			return result;
		}

		public void OnLabelStateChanges(ElementEventArgs e)
		{
			// Reacts only to validity changes; label must be non-null here because its Valid is
			// read directly.
			if (e.Valid) {
				if (!label.Valid) {
					SetState(ItemStateFlags.LabelNotValid);
				} else {
                    ResetState(ItemStateFlags.LabelNotValid);
				}
			}
		}

		protected bool LabelNotValid
		{
			// Masks the single bit, so other future flags would not affect this test.
			get { return ((itemstate & ItemStateFlags.LabelNotValid) == ItemStateFlags.LabelNotValid); }
		}
	}
}
