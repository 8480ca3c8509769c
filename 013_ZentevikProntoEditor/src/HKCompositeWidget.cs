using System;
using System.Drawing;
namespace Zentevik.Pronto.Editor
{
	#region HKCompositeWidget
	/// <summary>
	/// HKCompositeWidget is an abstract composite widget class, which contains other widgets 
	/// as its own parts to form a new widget. The root ancestor of HKCompositeWidget is HKWidget.
	/// </summary>
	public abstract class HKCompositeWidget : HKWidget
	{
		/// <summary>
		/// widgets is a collection of HKWidget objects. Behaviors of many operations are defined in the HKCompositeWidget class in term of it.
		/// </summary>
		protected System.Collections.ObjectModel.Collection<HKWidget> widgets = new System.Collections.ObjectModel.Collection<HKWidget>();

		/// <summary>
		/// selectedindex stores the widget index which has been selected among the widgets contained in a composite widget.
		/// </summary>
		protected int selectedindex = -1;

		
		
		/// <summary>
		/// HKCompositeWidget constructor, used by derived classes.
		/// </summary>
		/// <param name="view"></param>
		public HKCompositeWidget(ActivityFrame view): base(view)
		{
		}

		/// <summary>
		/// Dispose
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if(!this.disposed)
			{
				try
				{
					if(disposing)
					{
						// Children are disposed here, so a widget owned by this composite must not
						// be disposed again by its caller.
						for (int i = 0; i < this.widgets.Count; i++)
						{
							this.widgets[i].Dispose();
							this.widgets[i]= null;
						}

						widgets.Clear();
						
					}
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
		}
		
		/// <summary>
		/// ZoomFactor
		/// </summary>
		public override float ZoomFactor
		{
			get{return zoom;}
			set
			{
				// Only forwards the value to children; the zoom of the composite itself is left
				// unchanged.
				for(int i=0; i<widgets.Count; i++)
					widgets[i].ZoomFactor = value;
			}
		}
				
		/// <summary>
		/// appends a widget to the end of the collection 'widgets'.
		/// </summary>
		/// <param name="widget">Widget to be added into the collection.</param>
		/// <returns>number of widgets in the collection.</returns>
		public virtual int InsertWidget(HKWidget widget)
		{
			widgets.Add(widget);
			
			return widgets.Count;
		}

		/// <summary>
		/// Inserts a widget into the collection at specific index.
		/// </summary>
		/// <param name="index">Position for the new widget in collection 'widgets'.</param>
		/// <param name="widget">Widget to be inserted.</param>
		public virtual void InsertWidget(int index, HKWidget widget)
		{
			widgets.Insert(index, widget);
			// Keeps selectedindex on the same widget after the insert shifts later entries up by
			// one.
			if (selectedindex >= index) selectedindex++;
		}

		/// <summary>
		/// Removes a widget from the collection instead of deletion.
		/// </summary>
		/// <param name="widget">Widget to be removed from the collection.</param>
		/// <returns>its index value.</returns>
		public virtual int RemoveWidget(HKWidget widget)
		{
			int reval = this.IndexOf(widget);

			// An unknown widget gives -1, which RemoveWidget(int) treats as a no-op, so -1 is
			// returned and nothing changes.
			this.RemoveWidget(reval);

			return reval; 
		}

		/// <summary>
		/// Removes a widget from the collection instead of deletion.
		/// </summary>
		/// <param name="index">Widget in the position of the index to be removed from the collection.</param>
		/// <returns>the Removed widget in the position of the index.</returns>
		public virtual HKWidget RemoveWidget(int index)
		{
			if (index < 0 || index >= widgets.Count)
				return null;

			// Removing the selected widget clears the selection; removing one before it shifts the
			// index down so it still points at the same widget.
			if (index == this.selectedindex)
			{
				this.widgets[index].Selected = false;
				this.selectedindex = -1;
			}
			else if (index < this.selectedindex)
				this.selectedindex--;

			HKWidget reval = this.widgets[index];
			widgets.RemoveAt(index);

			return reval; 
		}

		/// <summary>
		/// Removes all widgets from the collection.
		/// </summary>
		public virtual void RemoveAllWidgets()
		{
			if (this.selectedindex >= 0)
			{
				this.widgets[this.selectedindex].Selected = false;
				this.selectedindex = -1;
			}

			this.widgets.Clear();
		}

		/// <summary>
		/// Removes a widget from the collection and deletes it.
		/// </summary>
		/// <param name="widget">Widget to be deleted from the collection.</param>
		/// <returns>its index value.</returns>
		public virtual int DeleteWidget(HKWidget widget)
		{
			int reval = this.RemoveWidget(widget);
			// Only disposes when the widget was actually in the collection; a foreign widget is
			// left alone.
			if (reval >= 0)
			{
				widget.Dispose();
				widget = null;
			}

			return reval; 
		}

		/// <summary>
		/// Removes a widget from the collection and deletes it.
		/// </summary>
		/// <param name="index"></param>
		/// <returns>the deleted widget in the index.</returns>
		public virtual HKWidget DeleteWidget(int index)
		{
			HKWidget reval = this.RemoveWidget(index);
			if (reval != null)
			{
				reval.Dispose();
				// Nulling the local means this method always returns null, even when a widget was
				// deleted.
				reval = null;
			}

			return reval; 
		}
		
		/// <summary>
		/// Removes all widgets from the collection and deletes them.
		/// </summary>
		public virtual void DeleteAllWidgets()
		{
			if (this.selectedindex >= 0)
			{
				this.widgets[this.selectedindex].Selected = false;
				this.selectedindex = -1;
			}
			
			for (int i = 0; i < this.widgets.Count; i++)
			{
				this.widgets[i].Dispose();
				this.widgets[i] = null;
			}

			this.widgets.Clear();
		}

		/// <summary>
		/// Gets widget index in collection 'widgets'.
		/// </summary>
		/// <param name="widget"></param>
		/// <returns>its index value.</returns>
		public virtual int IndexOf(HKWidget widget)
		{
			for (int i = 0; i < widgets.Count; i++)
				if (object.ReferenceEquals(widgets[i], widget))
					return i;
				
			return -1; //not found.
		}

		/// <summary>
		/// Gets widget index in collection 'widgets' with widget's related element.
		/// </summary>
		/// <param name="element">Element related to a widget.</param>
		/// <returns>its index value.</returns>
		public virtual int IndexOf(Element element)
		{
			for (int i = 0; i < widgets.Count; i++)
			{
				if (widgets[i].IsRelated(element))
					return i;
			}

			return -1; //not found.
		}

		/// <summary>
		/// Gets number of widgets in the collection.
		/// </summary>
		public virtual int GetWidgetCount()
		{
			return this.widgets.Count;
		}

		/// <summary>
		/// Gets a widget index in the collection, in terms of a point specified by the user. 
		/// The index is for the top one widget if multi widgets happen to share the point.
		/// </summary>
		/// <param name="point"></param>
		/// <returns>index of the widget that is the closest to the point.</returns>
		public virtual int GetWidgetIndexAtPoint(Point point)
		{
			return IndexOf(GetWidgetAtPoint(point));
		}

		/// <summary>
		/// Gets a widget in the collection, in terms of a specified index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns>widget that is in the index position.</returns>
		public virtual HKWidget GetWidget(int index)
		{
			if (index >= 0 && index < this.widgets.Count)
				return this.widgets[index];
			else
				return null;
		}

		/// <summary>
		/// Gets a widget in the collection, in terms of a specified element.
		/// </summary>
		/// <param name="element"></param>
		/// <returns>widget that is associated with the element.</returns>
		public virtual HKWidget GetWidget(Element element)
		{
			for (int i = 0; i < this.widgets.Count; i ++)
			{
				if (this.widgets[i].IsRelated (element))
					return widgets[i];
			}

			return null; 
		}

		/// <summary>
		/// Gets a widget in the collection of widgets, the widget might be a nearest one to a specified point.
		/// </summary>
		/// <param name="point"></param>
		/// <returns>widget that is nearest to the point.</returns>
		public virtual HKWidget GetWidgetAtPoint(Point point)
		{
			int n = this.widgets.Count;
			// Walks from the end because later widgets are drawn on top, so the topmost hit wins.
			for(int i = n - 1; i >= 0; i--)
				if(this.widgets[i].Contains(point))
					return this.widgets[i];
			return null;
		}

		/// <summary>
		/// Gets next widget from the collection, in terms of a specified widget.
		/// </summary>
		/// <param name="widget"></param>
		/// <returns>next widget.</returns>
		public virtual HKWidget GetNextWidget(HKWidget widget)
		{
			if (this.widgets.Count <= 0)
				return null;

			// A null start widget yields the first widget for both next and previous; an unknown
			// widget yields null.
			if (widget == null)
				return this.widgets[0];

			for (int i =0; i<this.widgets.Count; i++)
				if (object.ReferenceEquals(this.widgets[i], widget))
						return i == this.widgets.Count - 1 ? this.widgets[0] : this.widgets[i+1];	


			return null;
		}

		/// <summary>
		/// Gets previous widget from the collection, in terms of a specified wdiget.
		/// </summary>
		/// <param name="widget"></param>
		/// <returns>previous widget.</returns>
		public virtual HKWidget GetPreviousWidget(HKWidget widget)
		{
			if (this.widgets.Count <= 0)
				return null;

			if (widget == null)
				return this.widgets[0];

			for (int i =0; i<this.widgets.Count; i++)
				if (object.ReferenceEquals(this.widgets[i], widget))
					return i == 0 ? this.widgets[this.widgets.Count - 1] : this.widgets[i-1];	


			return null;
		}
		
		/// <summary>
		/// Selects a widget from the collection, in terms of a specified index.
		/// </summary>
		/// <param name="index"></param>
		public virtual void SelectWidget(int index)
		{
			// Any out-of-range index, including -1, clears the selection.
			if (index < 0 || index >= this.widgets.Count)
			{
				if (this.selectedindex >= 0)  this.widgets[this.selectedindex].Selected = false;
				this.selectedindex = -1;
				return;
			}
			
			// Reselecting the current widget does nothing, so Selected is not toggled again.
			if (index != this.selectedindex)
			{
				if(this.selectedindex >= 0) this.widgets[this.selectedindex].Selected = false;

				this.widgets[index].Selected = true;
				this.selectedindex = index;
			}
		}

		/// <summary>
		/// Selects a widget from the collection, in terms of the specified widget.
		/// </summary>
		/// <param name="widget"></param>
		public virtual void SelectWidget(HKWidget widget)
		{
			if (widget == null)
				this.SelectWidget(-1);
			else
				this.SelectWidget(this.IndexOf(widget));
		}

		/// <summary>
		/// Selects a widget from the collection of widgets, the widget might be a nearest one to a specified point.
		/// </summary>
		/// <param name="point"></param>
		public virtual void SelectWidgetAtPoint(Point point)
		{
			this.SelectWidget(this.IndexOf(this.GetWidgetAtPoint(point)));
		}

		/// <summary>
		/// Selected widget.
		/// </summary>
		public virtual HKWidget SelectedWidget
		{
			get
			{
				if (this.selectedindex < 0 || this.selectedindex >= this.widgets.Count)
					return null;
				else
					return this.widgets[this.selectedindex];
			}
		}
	}
	#endregion
}
