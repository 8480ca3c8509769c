using System;
using System.Drawing;
using System.Drawing.Design;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// The wrapper for Activity
	/// </summary>
	public class ActivityWidget : CompositeWidget
	{
		private Activity activity;
		private ImageRenderer imageRenderer;
		private bool disposed = false;
		private ImageSource image = null;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="pageFrame"></param>
		/// <param name="activity"></param>
		public ActivityWidget(PageFrame pageFrame, Activity activity) : base(pageFrame)
		{
			this.activity = activity;
			// With no background image the renderer stays null and Draw skips the image.
			if (activity.BackgroundImage != null)
			{
				Image = activity.BackgroundImage.ImageData;
			}
			else
				Image = null;
			Collection<FirmKey> list = activity.GetFirmKeys();
			if (list != null)
			{
				for (int i=0; i<list.Count; i++)
				{
					widgets.Add(new FirmKeyWidget(pageFrame, list[i]));
				}
			}
			
			this.activity.ActivityAttributeChanged += new EventHandler<ActivityAttributeChangeEventArgs>(activity_ActivityAttributeChanged);
			this.activity.FirmKeyListChanged += new EventHandler<FirmKeyListChangeEventArgs>(activity_FirmKeyListChanged);
		}

		/// <summary>
		/// Dispose of resources
		/// </summary>
		/// <param name="disposing">True if we should dispose of resources, false if we are finalizing</param>
		protected override void Dispose(bool disposing)
		{
			// The disposed flag makes a second Dispose call do nothing, and base.Dispose runs in
			// finally even if the unsubscribe throws.
			if (!disposed)
			{
				try
				{
					if (disposing)
					{
						if (imageRenderer != null)
						{
							imageRenderer.Dispose();
							imageRenderer = null;
						}

						// Unsubscribing stops the activity from keeping this widget alive and
						// calling handlers on a disposed widget.
						activity.ActivityAttributeChanged -= new EventHandler<ActivityAttributeChangeEventArgs>(activity_ActivityAttributeChanged);
						activity.FirmKeyListChanged -= new EventHandler<FirmKeyListChangeEventArgs>(activity_FirmKeyListChanged);					
					}
					disposed = true;
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
		}

		/// <summary>
		/// The bounds of the activity
		/// </summary>
		public override Rectangle Bounds
		{
			get
			{
				// The activity always takes the fixed 640 by 480 area, whatever its background
				// size.
				return new Rectangle(0, 0, 640, 480);
			}
		}

		/// <summary>
		/// The wrapped element
		/// </summary>
		public override Element DataElement
		{
			get
			{
				return activity;
			}
		}

		/// <summary>
		/// Is the given Element related to us ?
		/// </summary>
		/// <param name="elem"></param>
		/// <returns></returns>
		public override bool IsRelated(Element elem)
		{
			// Only the wrapped activity instance counts; an equal but different object does not.
			return ReferenceEquals(elem, activity);
		}

		/// <summary>
		/// We are an Activity Widget
		/// </summary>
		public override WidgetType Type
		{
			get
			{
				return WidgetType.ActivityWidget;
			}
		}

		/// <summary>
		/// Background rendering of firm keys
		/// </summary>
		/// <param name="g"></param>
		/// <param name="scale"></param>
		public void DrawFirmkeysForBackground(Graphics g, float scale)
		{	
			if (widgets != null)
			{
				if (activity.Type == ActivityType.System)
				{
					for (int i=0; i<widgets.Count; i++)
					{
						if (pageFrame.Activity.Type == ActivityType.System)
						{
							widgets[i].DrawForBackground(g, scale);
						}
						else
						{
							FirmKey firmKey = 
								pageFrame.Activity.GetFirmKeyFromID(((FirmKey)widgets[i].DataElement).KeyId);
							if (firmKey != null && firmKey.PunchThrough)
							{
								widgets[i].DrawForBackground(g, scale);
							}
						}
					}
				}
				else if (activity.Type == ActivityType.Normal || activity.Type == ActivityType.Home)
				{
					for (int i=0; i < widgets.Count; i++)
					{
						// For normal and home activities the punch-through keys are skipped here;
						// only keys that are not punch-through belong to the background.
						if (!((FirmKey)widgets[i].DataElement).PunchThrough)
						{
							widgets[i].DrawForBackground(g, scale);
						}
					}
				}
			}
		}

		/// <summary>
		/// NEW Draw routine
		/// </summary>
		/// <param name="g"></param>
		/// <param name="scale"></param>
		public override void Draw(Graphics g, float scale)
		{
			//This call draws the background image synchronously. It doesn't spin a thread, so don't be worried about multithread among page frames.
			if (imageRenderer != null)
			{
				imageRenderer.DrawUnscaled(g, scale);
				
			}
			if (widgets != null)
			{
				for (int i=0; i<widgets.Count; i++)
				{
					widgets[i].Draw(g, scale);
				}
			}
		}

		/// <summary>
		/// Background rendering of the activity image, stretched if requested
		/// </summary>
		/// <param name="g"></param>
		/// <param name="scale"></param>
		public override void DrawForBackground(Graphics g, float scale)
		{	
			if (imageRenderer != null)
			{
				if (activity.StretchBackground)
				{
					// Stretching maps the whole source image onto BackgroundSize; an image of 320
					// by 240 with a size of 640 by 480 is drawn twice as wide and twice as high.
					Size bgSize= activity.BackgroundSize;
					Rectangle destRect = new Rectangle(0, 0, bgSize.Width, bgSize.Height);
					Rectangle srcRect = new Rectangle(0, 0, imageRenderer.Image.Width , imageRenderer.Image.Height );
					imageRenderer.DrawImage(g, destRect, srcRect, scale);
				}
				else
					imageRenderer.DrawUnscaled(g, scale);
			}
		}
		

		/// <summary>
		/// This is a bit quick and dirty. We don't create a new image renderer but just use the existing one.
		/// This is because we have no "Image" Widget to wrap a graphical element.
		/// We assume that is that we need to keep the image alive longer than the actual widget...
		/// </summary>
		protected virtual ImageSource Image
		{
			get
			{
				return image;
			}
			set
			{
				image = value;
				// The renderer exists only while there is an image: it is made on the first
				// non-null image, reused for later ones, and disposed when the image becomes null.
				if (imageRenderer == null)
				{
					if (image != null)
						imageRenderer = new ImageRenderer(this, image);
				}
				else
				{
					if (image != null)
						imageRenderer.Image = image;
					else if (imageRenderer != null)
					{
						imageRenderer.Dispose();
						imageRenderer = null;
					}
				} 
			}
		}


		#region Event Handlers ####################################################
		/// <summary>
		/// Handles Attribute changes from the Activity
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void activity_ActivityAttributeChanged(object sender, ActivityAttributeChangeEventArgs e)
		{
			// Only background changes need a new image; other attribute changes leave the drawing
			// as is.
			if (e.BackgroundChanged)
			{
				if (activity.BackgroundImage != null)
					Image = activity.BackgroundImage.ImageData;
				else
					Image = null;
				// The whole frame is refreshed, as the old and new images may cover different
				// areas.
				pageFrame.Refresh();
			}
		}

		/// <summary>
		/// Handles Firmkey List change from the Activity
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void activity_FirmKeyListChanged(object sender, FirmKeyListChangeEventArgs e)
		{
			// Changes this page frame made itself are skipped, as it has already updated its
			// widgets.
			if (e.Initiator == pageFrame)
				return;

			if (e.Deleted || e.Removed)
			{
				Widget widget;
				for (int i=0; i<e.Count; i++)
				{
					widget = this.GetWidget(e.Item[i]);
					if (widget != null)
					{
						// The old area is invalidated before the widget is removed and disposed,
						// while its InvalidateRect can still be read.
						pageFrame.Invalidate(widget.InvalidateRect);
						this.RemoveWidget(widget);
						widget.Dispose();
					}
				}
			}

			// A single event may carry both removals and additions; removals are handled first.
			if (e.Added || e.Restored)
			{
				Widget widget = null;
				Item item = null;
				for (int i=0; i<e.Count; i++)
				{
					item = e.Item[i];
					// Null items are skipped, so no widget is made for them.
					if (item != null)
					{
						// An item that is not a FirmKey reaches the widget as null through the as
						// cast.
						widget = new FirmKeyWidget(pageFrame, item as FirmKey);
						widgets.Add(widget);
						pageFrame.Invalidate(widget.InvalidateRect);
					}
				}				
			}
		}
		#endregion
	}
}
