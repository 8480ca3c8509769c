using System;
using System.Collections.ObjectModel;
using System.Drawing;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// CompositeWidget is the base of the page widgets that hold other widgets: the page, the
	/// activity, a group and the multiple selection. Operations on the parts are defined here in
	/// terms of the 'widgets' collection, whose order is the drawing order.
	/// </summary>
	public abstract class CompositeWidget : Widget
	{
		/// <summary>
		/// The contained widgets; later ones are drawn on top.
		/// </summary>
		protected Collection<Widget> widgets = new Collection<Widget>();

		private bool disposed;

		protected CompositeWidget(PageFrame pageFrame) : base(pageFrame)
		{
		}

		/// <summary>
		/// The composite owns its parts and disposes them; a holder of borrowed widgets (the
		/// multiple selection) removes them before it is disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				try
				{
					if (disposing)
					{
						for (int i = 0; i < widgets.Count; i++)
						{
							if (widgets[i] != null)
							{
								widgets[i].Dispose();
							}
						}
						widgets.Clear();
					}
					disposed = true;
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
		}

		public override ZoomMode ZoomMode
		{
			get { return zoom; }
			set
			{
				for (int i = 0; i < widgets.Count; i++)
				{
					widgets[i].ZoomMode = value;
				}
				base.ZoomMode = value;
			}
		}

		/// <summary>
		/// Appends a widget and returns its index.
		/// </summary>
		public virtual int InsertWidget(Widget widget)
		{
			widgets.Add(widget);
			return widgets.Count - 1;
		}

		/// <summary>
		/// Inserts a widget at an index, clamped into the collection.
		/// </summary>
		public virtual void InsertWidget(int index, Widget widget)
		{
			if (index < 0)
			{
				index = 0;
			}
			if (index > widgets.Count)
			{
				index = widgets.Count;
			}
			widgets.Insert(index, widget);
		}

		/// <summary>
		/// Takes a widget out of the collection without disposing it; returns its former index or
		/// -1.
		/// </summary>
		public virtual int RemoveWidget(Widget widget)
		{
			int index = IndexOf(widget);
			if (index >= 0)
			{
				widgets.RemoveAt(index);
			}
			return index;
		}

		public virtual Widget RemoveWidget(int index)
		{
			if (index < 0 || index >= widgets.Count)
			{
				return null;
			}
			Widget widget = widgets[index];
			widgets.RemoveAt(index);
			return widget;
		}

		public virtual void RemoveAllWidgets()
		{
			widgets.Clear();
		}

		/// <summary>
		/// Removes a widget and disposes it; returns its former index or -1.
		/// </summary>
		public virtual int DeleteWidget(Widget widget)
		{
			int index = RemoveWidget(widget);
			if (index >= 0)
			{
				widget.Dispose();
			}
			return index;
		}

		public virtual void DeleteWidget(int index)
		{
			Widget widget = RemoveWidget(index);
			if (widget != null)
			{
				widget.Dispose();
			}
		}

		public virtual int IndexOf(Widget widget)
		{
			for (int i = 0; i < widgets.Count; i++)
			{
				if (object.ReferenceEquals(widgets[i], widget))
				{
					return i;
				}
			}
			return -1;
		}

		public virtual int IndexOf(Element element)
		{
			for (int i = 0; i < widgets.Count; i++)
			{
				if (widgets[i].IsRelated(element))
				{
					return i;
				}
			}
			return -1;
		}

		public virtual int GetWidgetCount()
		{
			return widgets.Count;
		}

		public virtual Widget GetWidget(int index)
		{
			if (index >= 0 && index < widgets.Count)
			{
				return widgets[index];
			}
			return null;
		}

		public virtual Widget GetWidget(Element element)
		{
			int index = IndexOf(element);
			return index >= 0 ? widgets[index] : null;
		}

		/// <summary>
		/// The topmost visible widget containing the point (in page coordinates), or null.
		/// </summary>
		public virtual Widget GetWidgetAtPoint(Point point)
		{
			for (int i = widgets.Count - 1; i >= 0; i--)
			{
				if (widgets[i].Visible && widgets[i].Contains(point))
				{
					return widgets[i];
				}
			}
			return null;
		}

		/// <summary>
		/// The widget after the given one, wrapping to the first; the first widget for null.
		/// </summary>
		public virtual Widget GetNextWidget(Widget widget)
		{
			if (widgets.Count == 0)
			{
				return null;
			}
			if (widget == null)
			{
				return widgets[0];
			}
			int index = IndexOf(widget);
			if (index < 0)
			{
				return null;
			}
			return index == widgets.Count - 1 ? widgets[0] : widgets[index + 1];
		}

		/// <summary>
		/// The widget before the given one, or null when it is the first or unknown.
		/// </summary>
		public virtual Widget GetPreviousWidget(Widget widget)
		{
			int index = IndexOf(widget);
			if (index <= 0)
			{
				return null;
			}
			return widgets[index - 1];
		}

		public override bool IsRelated(Element elem)
		{
			return IndexOf(elem) >= 0;
		}

		public override bool Contains(Point point)
		{
			return GetWidgetAtPoint(point) != null;
		}

		public override void GetContainedElements(out Collection<Element> elements)
		{
			elements = new Collection<Element>();
			for (int i = 0; i < widgets.Count; i++)
			{
				elements.Add(widgets[i].DataElement);
			}
		}

		public override void Draw(Graphics g, float scale)
		{
			for (int i = 0; i < widgets.Count; i++)
			{
				widgets[i].Draw(g, scale);
			}
		}

		public override void TemporarilyMoveBy(Point tempOffset, bool correctForZoomFactor)
		{
			for (int i = 0; i < widgets.Count; i++)
			{
				widgets[i].TemporarilyMoveBy(tempOffset, correctForZoomFactor);
			}
		}

		public override void ResetTemporaryOffset()
		{
			for (int i = 0; i < widgets.Count; i++)
			{
				widgets[i].ResetTemporaryOffset();
			}
		}

		public override void DrawSelected(Graphics g, float scale)
		{
			for (int i = 0; i < widgets.Count; i++)
			{
				widgets[i].DrawSelected(g, scale);
			}
		}
	}
}
