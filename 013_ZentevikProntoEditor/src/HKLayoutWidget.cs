using System;
using System.Drawing;
using Zentevik.Pronto.Common;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace Zentevik.Pronto.Editor
{
	#region HKLayoutWidget
	/// <summary>
	/// Draws the remote's base image and one button widget per configured hard button that the
	/// activity defines.
	/// </summary>
	public class HKLayoutWidget : HKCompositeWidget
	{
		private Activity activity;
		private ImageRenderer imageRenderer;

		#region Constructors and operation
		public HKLayoutWidget(ActivityFrame view, Activity element): base(view)
		{
			this.activity = element;
			Location = new System.Drawing.Point(0,0);
			if(view.HardButtonConfiguration.BaseImage != null)
				Size = new System.Drawing.Size(view.HardButtonConfiguration.BaseImage.Width,view.HardButtonConfiguration.BaseImage.Height);

			Zentevik.Pronto.Common.ImageSource image = this.view.HardButtonConfiguration.BaseImage;
			if(image != null)
				this.imageRenderer = new ImageRenderer(this, image);

			Collection<HardButtonInfo> hardbuttons = this.view.HardButtonConfiguration.Keys;

			if(hardbuttons != null)
			{
				for (int i = 0; i < hardbuttons.Count; i++)
				{
					HardButtonInfo info = hardbuttons[i];
					// Buttons without a matching hard key in the activity get no widget and no
					// subscription.
					HardKey key = this.activity.GetHardKeyFromID(info.Id);
					if(key != null)
					{
						HKButtonWidget widget = new HKButtonWidget(view, key, info);
						// Each subscription is removed again in Dispose, found through the
						// widget's element.
						key.HardKeyAttributeChanged +=
							new EventHandler<HardKeyAttributeChangeEventArgs>(OnHardKeyAttributeChanged);
						widgets.Add(widget);
					}
				}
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

						// Unsubscribes before base disposal clears the widget list, otherwise the
						// keys could no longer be reached.
						for (int i = 0; i < widgets.Count; i ++)
						{
							HardKey key = widgets[i].Element as HardKey;
							if(key != null)
							{
								key.HardKeyAttributeChanged -= 
									new EventHandler<HardKeyAttributeChangeEventArgs>(OnHardKeyAttributeChanged);
							}
						}
		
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
			get{return WidgetType.HardKeyLayoutWidget;}
		}

		public override bool IsRelated(Element elem)
		{
			return object.ReferenceEquals(elem, this.activity);
		}

		/// <summary>
		/// Draws a view of hard key layout widget with a specified graphics.
		/// First background image is drawed if the image exists,
		/// and then its own widgets are drew iteratively.  
		/// </summary>
		/// <param name="g"></param>
		/// <param name="scale"></param>
		public override void Draw(Graphics g, float scale)
		{
			if (this.imageRenderer != null)
				imageRenderer.Draw(g, scale);

			for (int i = 0; i < this.widgets.Count; i++)
				this.widgets[i].Draw(g, scale);
		}

		/// <summary>
		/// Empty overriding method. See HKActivityWidget.DrawSelectionState instead.
		/// </summary>
		public override void DrawSelectionState(Graphics g, float scale)
		{
		}
		#endregion
		
		/// <summary>
		/// Selected HKButtonWidget.
		/// </summary>
		public HardKey SelectedHardKey
		{
			get
			{
				HKButtonWidget hkb = this.SelectedWidget as HKButtonWidget;
				if (hkb != null)
					return hkb.HardKey;
				else
					return null;		
			}
		}
		
		/// <summary>
		/// Gets a HKButtonWidget in the collection of widgets, in terms of the specified element.
		/// </summary>
		/// <param name="key">Element of HardKey.</param>
		public HKButtonWidget GetWidget(HardKey key)
		{ 		
			for (int i = 0; i < this.widgets.Count; i ++)
				if (this.widgets[i].Element == key)
					return this.widgets[i] as HKButtonWidget; 

			return null;
		}

		/// <summary>
		/// Gets a HKButtonWidget in the collection of widgets, in terms of the specified element id.
		/// </summary>
		/// <param name="id">Element id of HardKey.</param>
		public HKButtonWidget GetWidget(KeyId id)
		{ 		
			for (int i = 0; i < this.widgets.Count; i ++)
				if ((this.widgets[i] as HKButtonWidget).KeyId == id)
					return this.widgets[i] as HKButtonWidget; 

			return null;
		}

		/// <summary>
		/// Selects a HKButtonWidget in the collection of widgets, in terms of the specified element.
		/// </summary>
		/// <param name="key">Element of HardKey.</param>
		public void SelectWidget(HardKey key)
		{
			this.SelectWidget(this.GetWidget(key));
			// Mirrors the selection onto the activity layer by key id, so a firm key with the same
			// id becomes selected, or selection there is cleared.
			if (this.view.HKActivityWidget != null)
				if (this.SelectedWidget == null)
					this.view.HKActivityWidget.SelectWidget((FirmKey)null);
				else
					this.view.HKActivityWidget.SelectWidget(this.SelectedHardKey.KeyId);
		}

		/// <summary>
		/// Selects a HKButtonWidget in the collection of widgets, in terms of the specified element id.
		/// </summary>
		/// <param name="id">Element id of HardKey.</param>
		public void SelectWidget(KeyId id)
		{
			this.SelectWidget(this.GetWidget(id));
			if (this.view.HKActivityWidget != null)
				if (this.SelectedWidget == null)
					this.view.HKActivityWidget.SelectWidget((FirmKey)null);
				else
					this.view.HKActivityWidget.SelectWidget(this.SelectedHardKey.KeyId);
		}
	
		#region Event Handler
	
		private void OnHardKeyAttributeChanged(object sender, HardKeyAttributeChangeEventArgs e)
		{
			// Changes started by this view are ignored because the view already applied them.
			if (e.Initiator == this.view)
				return;

			HardKey key = sender as HardKey;
			if (key == null)
				return;
			
			if (e.PunchThroughChanged)
			{
				// A punch-through change affects the firm key sharing this id, so it refreshes all
				// its attributes.
				HKFirmKeyWidget widget = this.view.HKActivityWidget.GetWidget(key.KeyId);
				if (widget != null)
					widget.UpdateAllAtributes();
			}
			
			this.view.SelectWidget(key);
		}

		#endregion
	}
	#endregion
}
