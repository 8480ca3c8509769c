using System;
using System.Drawing;
using System.Collections.ObjectModel;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
	#region HKActivityWidget
	public class HKActivityWidget : HKCompositeWidget
	{
		private Activity activity;
		private ImageRenderer imageRenderer;
		private Zentevik.Pronto.Common.ImageSource image;




		#region Constants and Variables
		/// <summary>
		/// Defines activity widget background size for display.
		/// </summary>
		private Size backgroundSize;

		private float scaling = 1;
		#endregion
		

		#region Constructors and operation
		/// <summary>
		/// construct HKActivityWidget with element of Activity and scale.
		/// </summary>
		/// <param name="view"></param>
		/// <param name="element"></param>
		/// <param name="scale"></param>
		public HKActivityWidget(ActivityFrame view, Activity element, float scale): base(view)
		{
			this.activity = element;
			if(this.activity.BackgroundImage != null)
				Image = this.activity.BackgroundImage.ImageData;
			else
				Image = null;
			
			Location = this.view.HardButtonConfiguration.ActivityRectangle.Location;
			Size = this.view.HardButtonConfiguration.ActivityRectangle.Size;
			backgroundSize = this.view.HardButtonConfiguration.BackgroundSize;

			zoom = this.view.HardButtonConfiguration.ZoomFactor;
			
			// Children are scaled by the frame zoom times the caller's scale; for example zoom 0.5
			// and scale 2 gives 1.
			scaling = zoom * scale;

			this.activity.ActivityAttributeChanged +=
				new EventHandler<ActivityAttributeChangeEventArgs>(OnActivityAttributeChanged);

			// Child widgets and list and attribute subscriptions exist only for activities with
			// configurable firm keys.
			if(activity.AreFirmKeysConfigurable)
			{
				Collection<FirmKey> firmkeys = this.activity.GetFirmKeys();

				if(firmkeys != null)
				{
					for (int i = 0; i < firmkeys.Count; i++)
					{	
						HKFirmKeyWidget widget = new HKFirmKeyWidget(view, firmkeys[i]);
						widget.ZoomFactor = scaling;
						// Children position themselves relative to this widget's location.
						widget.Origin = Location;
						widgets.Add(widget);
					}
				}
	
				this.activity.FirmKeyListChanged +=
					new EventHandler<FirmKeyListChangeEventArgs>(OnActivityFirmKeyListChanged);

				this.activity.MultipleItemAttributeChanged +=
					new EventHandler<MultipleItemAttributeChangeEventArgs>(OnMultipleItemAttributeChanged);

			}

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
						if(imageRenderer != null)
						{
							imageRenderer.Dispose();
							imageRenderer = null;
						}
						
						if(this.activity != null)
						{
							this.activity.ActivityAttributeChanged -=
								new EventHandler<ActivityAttributeChangeEventArgs>(OnActivityAttributeChanged);
							this.activity.FirmKeyListChanged -=
								new EventHandler<FirmKeyListChangeEventArgs>(OnActivityFirmKeyListChanged);
							this.activity.MultipleItemAttributeChanged -=
								new EventHandler<MultipleItemAttributeChangeEventArgs>(OnMultipleItemAttributeChanged);
						}

						this.activity = null;
					}
				}
				finally
				{
					base.Dispose (disposing);
				}
			}
		}
	
		#endregion

		#region Inherited from HKWidget

		public override Element Element
		{
			get{return this.activity;}
		}

		public override WidgetType Type
		{
			get{return WidgetType.ActivityWidget;}
		}

		public override bool IsRelated(Element elem)
		{
			return object.ReferenceEquals(elem, this.activity);
		}

		/// <summary>
		/// Calculates drawing rectangle and graphics scale and then draws a view of activity widget with a specified graphics.
		/// First background image is drawed if the image exists,
		/// and then contained its own widgets is drawed iteratively.  
		/// </summary>
		/// <param name="g"></param>
		/// <param name="scale"></param>
		public override void Draw(Graphics g, float scale)
		{
			// Children are drawn into an off-screen bitmap of background size, then stretched onto
			// Bounds, so child coordinates are in background pixels.
			Bitmap bufimage = new Bitmap(backgroundSize.Width, backgroundSize.Height);
			Graphics bufg = Graphics.FromImage(bufimage);
			
			if (this.imageRenderer != null)
			{
				Rectangle dst = new Rectangle(new Point(0,0), backgroundSize); 
				Rectangle src;
				// Stretching uses the whole image; otherwise only the part that fits the widget at
				// the current scaling is taken, e.g. width 200 at scaling 2 reads 100 source
				// pixels.
				if (this.activity.StretchBackground)
					src = new Rectangle(0, 0, this.imageRenderer.Image.Width,this.imageRenderer.Image.Height);
				else
					src = new Rectangle(0, 0, (int)(this.Size.Width/scaling), (int)(this.Size.Height/scaling));
				imageRenderer.DrawImage(bufg, dst, src, 1);

			}
			

			for (int i = 0; i < this.widgets.Count; i++)
					this.widgets[i].Draw(bufg, scale);

			g.DrawImage(bufimage, this.Bounds);
			bufg.Dispose();
			bufg = null;
			bufimage.Dispose();
			bufimage = null;
		}

		public override void DrawSelectionState(Graphics g, float scale)
		{	
			HKWidget w = this.SelectedWidget;

			if (w != null)
			{
				System.Drawing.Drawing2D.GraphicsContainer container = g.BeginContainer();

				// The clip keeps the selection drawing inside the activity area.
				Zentevik.Pronto.Editor.ViewModel.Scaling.SetScaledClip(g, scale, this.Bounds);
				
				w.DrawSelectionState(g, scale);

				g.EndContainer(container);
			}
		}

		public override void SetTempLabel(string text)
		{
			HKWidget w = SelectedWidget;
			if (w != null)
				w.SetTempLabel (text);
		}

		public override bool IsMoveAllowed(Point offset, Rectangle area)
		{
			HKWidget w = SelectedWidget;
			// Assumes every selected child relates to a FirmKey; only configurable keys may move.
			if (w == null || !(w.Element as FirmKey).IsConfigurable)
				return false;
			
			return w.IsMoveAllowed(offset, area);
		}

		public override void TemporarilyMoveTo(Point offset)
		{
			HKWidget w = SelectedWidget;
			if (w != null)
				w.TemporarilyMoveTo(offset);
		}
		
		public override void ResetTemporaryOffset()
		{
			HKWidget w = SelectedWidget;
			if (w != null)
				w.ResetTemporaryOffset();
		}	

		#endregion

		public Zentevik.Pronto.Common.ImageSource Image
		{
			get{return this.image;}
			set
			{
				// Same reference means no renderer rebuild.
				if(object.ReferenceEquals(this.image, value))
					return;
			
				if(this.imageRenderer != null)
					this.imageRenderer.Dispose();
				this.imageRenderer = null;
				this.image = value;
				
				if(this.image != null)
					this.imageRenderer = new ImageRenderer(this, this.image);
			}
		}

		/// <summary>
		/// Selected HKFirmKeyWidget.
		/// </summary>
		public FirmKey SelectedFirmKey
		{
			get
			{
				HKFirmKeyWidget hkf = this.SelectedWidget as HKFirmKeyWidget;
				if (hkf != null)
					return hkf.FirmKey;
				else
					return null;		
			}
		}
	
		/// <summary>
		/// Gets a HKFirmKeyWidget in the collection of widgets, in terms of the specified element.
		/// </summary>
		/// <param name="key"></param>
		/// <returns>HKFirmKeyWidget that is associated with the element.</returns>
		public HKFirmKeyWidget GetWidget(FirmKey key)
		{ 		
			for (int i = 0; i < this.widgets.Count; i ++)
				if (this.widgets[i].Element == key)
					return this.widgets[i] as HKFirmKeyWidget; 

			return null;
		}

		/// <summary>
		/// Gets a HKFirmKeyWidget in the collection of widgets, in terms of the specified element id.
		/// </summary>
		/// <param name="id"></param>
		/// <returns>HKFirmKeyWidget that is associated with the element id.</returns>
		public HKFirmKeyWidget GetWidget(KeyId id)
		{ 		
			for (int i = 0; i < this.widgets.Count; i ++)
				if ((this.widgets[i] as HKFirmKeyWidget).KeyId == id)
					return this.widgets[i] as HKFirmKeyWidget; 

			return null;
		}

		/// <summary>
		/// Inserts HKFirmKeyWidget. The widget is already created with an element by user, 
		/// so only need to insert it and do initailization.
		/// </summary>
		/// <returns>the inserted widget.</returns>
		public HKFirmKeyWidget AddFirmKeyWidget(FirmKey key)
		{
			// Adding a key already shown just selects its existing widget.
			HKFirmKeyWidget widget = GetWidget(key);
			if (widget != null)
			{
				this.SelectWidget(widget);
				return widget;
			}
			
			widget = new HKFirmKeyWidget(this.view, key);
			widget.ZoomFactor = scaling;
			widget.Origin = Location;

			widgets.Add(widget);
			SelectWidget(widget);

			return widget;
		}

		/// <summary>
		/// Inserts a HKFirmKeyWidget. The widget is created from an existing element 
		/// with a scale according to the zoom percentage.
		/// The widget is then inserted and initialized.
		/// </summary>
		/// <returns>the inserted widget.</returns>
		public HKFirmKeyWidget AddFirmKeyWidget(KeyId id, float scale)
		{
			
			HKFirmKeyWidget widget = GetWidget(id);
			if (widget != null)
			{
				this.SelectWidget(widget);
				return widget;
			}

			FirmKey key = this.activity.GetFirmKeyFromID(id);

			if (key != null)
			{
				// Converts the key's dimension and position back to unscaled units by dividing by
				// scale before the widget is built.
				key.Dimension = ViewModel.Scaling.ScaleSize(key.Dimension, 1/scale);
				key.Position = ViewModel.Scaling.ScalePoint(key.Position, 1/scale);
				return AddFirmKeyWidget(key);
				
			}
			else
				return null;
		}

		/// <summary>
		/// Deletes HKFirmKeyWidget. The controls are removed from the canvas and then destoyed.
		/// </summary>
		public void DeleteFirmKeyWidget(FirmKey key)
		{
			HKFirmKeyWidget widget = GetWidget(key);

			if (widget != null)
				this.DeleteWidget(widget);
		}

		/// <summary>
		/// Deletes HKFirmKeyWidget. The controls are removed from the canvas and then destoyed.
		/// </summary>
		public void DeleteFirmKeyWidget(KeyId id)
		{
			HKFirmKeyWidget widget = GetWidget(id);

			if (widget != null)
				this.DeleteWidget(widget);
		}

		

		/// <summary>
		/// Selects a HKFirmKeyWidget in the collection of widgets, in terms of the specified element.
		/// </summary>
		/// <param name="key">Element of FirmKey.</param>
		public void SelectWidget(FirmKey key)
		{
			this.SelectWidget(this.GetWidget(key));
		}

		/// <summary>
		/// Selects a HKFirmKeyWidget in the collection of widgets, in terms of the specified element id.
		/// </summary>
		/// <param name="id">Element id of FirmKey.</param>
		public void SelectWidget(KeyId id)
		{
			this.SelectWidget(this.GetWidget(id));
		}

		#region Event Handler
		private void OnActivityAttributeChanged(object sender, ActivityAttributeChangeEventArgs e)
		{
			if(e.BackgroundChanged)
			{
				if(this.activity.BackgroundImage !=null)
					Image = this.activity.BackgroundImage.ImageData;
				else
					Image = null;

				view.Invalidate(this.Bounds);
				view.Update();
			}

		}

		private void OnActivityFirmKeyListChanged(object sender, FirmKeyListChangeEventArgs e)
		{
			// Changes started by this view are ignored because the view already updated itself.
			if (e.Initiator == this.view)
				return;

			KeyId id = KeyId.Invalid;
			bool chg = false;
			
			if (e.Added || e.Restored)
				for (int i=0; i<e.Count; i++)
				{
					AddFirmKeyWidget(e.Item[i]); 
					id = ((FirmKey)e.Item[i]).KeyId;
					chg = true;
				}
			
			if (e.Deleted || e.Removed)
				for (int i=0; i<e.Count; i++)
				{
					DeleteFirmKeyWidget(e.Item[i]);
					id = e.Item[i].KeyId;
					chg = true;
				}

			if (chg)
			{
				view.Invalidate(this.Bounds);
				// Selects the last key added or deleted; if both happen, the deleted one wins.
				this.view.SelectFirmKey(id);
			}

		}

		private void OnMultipleItemAttributeChanged(object sender, MultipleItemAttributeChangeEventArgs e)
		{
			if (e.Initiator == this.view)
				return;
			
			FirmKey key = null;
			
			for (int i=0; i<e.items.Count; i++)
			{
				key = e.items[i] as FirmKey;

				if (key != null)
				{
					// Assumes a widget exists for each changed key.
					HKFirmKeyWidget widget = GetWidget(key);

					if (e.LabelChanged)
						widget.HandleLabelChangedEvent(key, e.LabelEventArgs);
					if (e.PositionChanged)
						widget.HandlePositionChangedEvent(key);
					if (e.DimensionChanged)
						widget.HandleDimensionChangedEvent(key);

					view.Invalidate(widget.InvalidateRect);
				}
			}
			
			// Rect invalidations are batched and painted once at the end.
			view.Update();
		}
		#endregion
	}
	#endregion
}
