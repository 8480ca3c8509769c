using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.Drawing.Drawing2D;

namespace Zentevik.Pronto.Controls
{
	/// <summary>
	/// Declares a horizontal or vertical ruler with a number of markings for measurement.
	/// This ruler has a guide mark that can be moved by the user. Then the guide mark's position
	/// is publisehd by the GuideOffset property. If the guide mark moves, then an event gets published.
	/// All components on the ruler aree specified in arbitrary values.
	/// </summary>
	/// <remarks>
	/// This component can be used as a unit displaying how many points or pixels a distance is.
	/// This component is not limited to use points or pixel. Actually, this component does not
	/// know nor does it care what measurement unit is used. The values the component displays can
	/// be adjusted with many properties. The drawing of the units depneds on the property 
	/// <see cref="PixelsPerUnit"/> 
	/// </remarks>
	public class RulerControl : UserControl
	{
		#region Types

		#region + RulerOrientation
		public enum RulerOrientation
		{
			Horizontal,
			Vertical,
		}    
		#endregion

		#endregion

		#region Private Fields

		// Events
		private EventHandler<RulerGuideChangeEventArgs> handlerRulerGuideChanged;

		// Designer components
		private IContainer components;

		#region + Not persisted

		// Static resources
		private Pen penBorder = null;
		private Pen penGuide = null;
		private Brush brushFill = null;
		private Brush brushBack = null;
		private GraphicsPath pathBorder = null;
		private GraphicsPath pathMarker = null;
		private GraphicsPath pathGuide = null;
		private FontFamily fontfamily;
		private Single fontsize;
		private Boolean showGuide = false;
		private Int32 textwidth;
		#endregion

		#region + Persisted
		private Color colorBorder = Color.Black;
		private Color colorGuide = Color.Blue;
		private Color colorFill = Color.White;
		private Boolean showRuler = true;
		private Boolean showBorder = true;

		// Controls style
		private Boolean isHorizontal = true;

		// Calculation constants
		private Single pixelsPerUnit = 1;
		private Int32 smallMarker = 2;		// Distance in units between two small markers
		private Int32 largeMarker = 5;		// Distance in marker units between two large markers
		private Int32 smallsize = 5;		// Size of small marker in pixels
		private Int32 largesize = 10;		// Size of large marker in pixels

		// Guide related data
		private Int32 guideposition = 0;	// Original position of the guide mark in units
		private Int32 scrolloffset = 0;		// Number of pixels the ruler is scrollen relative to the source
		private Int32 maxguideoffset = 1000;// Last position of the guide in pixels (implicitly gives first position) 

		#endregion

		#endregion

		#region Events

		/// <summary>
		/// Raised when the guide mark moves or its visibility changes
		/// </summary>
		public event EventHandler<RulerGuideChangeEventArgs> RulerGuideChanged
		{
			// Locked on the instance so adding and removing handlers from different threads do not
			// lose one another.
			add
			{
				lock (this)
				{
					handlerRulerGuideChanged += value;
				}
			}

			remove
			{
				lock (this)
				{
					handlerRulerGuideChanged -= value;
				}
			}
		}

		/// <summary>
		/// Raises the RulerGuideChanged event
		/// </summary>
		protected virtual void OnRulerGuideChanged(Object sender, RulerGuideChangeEventArgs e)
		{
			// Raised on the calling thread; the handlers are copied out of the field before they
			// are called.
			if (handlerRulerGuideChanged != null)
				handlerRulerGuideChanged(sender, e);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets and sets the orientation of the ruler. Two orientations are possible:
		/// Horizontal and Vertical.
		/// </summary>
		[
		Description("Specifies the orientation of this ruler"),
		Category("Miscellaneous"),
		Browsable(true)
		]
		public RulerControl.RulerOrientation Orientation
		{
			get
			{
				if (this.isHorizontal)
					return RulerOrientation.Horizontal;
				else
					return RulerOrientation.Vertical;
			}

			set
			{
				if (Orientation == value)
					return;
				if (value == RulerOrientation.Horizontal)
					isHorizontal = true;
				else
					isHorizontal = false;
				// The cached paths are built for one orientation, so they are discarded and
				// rebuilt on the next paint.
				MarkerPath = null;
				BorderPath = null;
				GuidePath = null;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets and sets the logical units in each unit on the ruler.
		/// </summary>
		[
		Category("Miscellaneous"),
		Description("Specifies the logical units of the measured item represented by one pixel on this ruler"),
		Browsable(true)
		]
		public Single PixelsPerUnit
		{
			get
			{
				return pixelsPerUnit;
			}
			set
			{
				if (value <= 0)
					return;

				if (pixelsPerUnit == value)
					return;

				pixelsPerUnit = value;

				// The small mark has to be at least two pixels away from the
				// prevous one. Otherwise the user cannot tell the small marks
				// appart.
				if (smallMarker < (Int32)Math.Ceiling(2 / pixelsPerUnit))
					smallMarker = (Int32)Math.Ceiling(2 / pixelsPerUnit);

				// Check the new position of the guide mark
				Int32 offset = GuideOffset;

				// If the guide mark is moved out of sight to the left
				// then put it at the currently visible position
				if (offset < 0)
					guideposition = (Int32)(scrolloffset / pixelsPerUnit);

				// If the guide is no longer visible, then put it inside the visible part
				else if (offset > maxguideoffset)
					guideposition = (Int32)((scrolloffset + maxguideoffset) / pixelsPerUnit);

				// Fire a change event
				OnRulerGuideChanged(this, new RulerGuideChangeEventArgs(GuideOffset, Orientation));

				MarkerPath = null;
				GuidePath = null;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets and sets the number of units inbetween two small markings
		/// </summary>
		[
		Description("Specifies the number logical units separating two minor markings. Has to be at least twice the number of units per pixel"),
		Browsable(true),
		Category("Miscellaneous")
		]
		public Int32 UnitsPerMinorMark
		{
			get
			{
				return smallMarker;
			}

			set
			{
				// Enforce limits
				if (value < (Int32)(2 / pixelsPerUnit))
					value = (Int32)(2 / pixelsPerUnit);

				if (smallMarker == value)
					return;

				smallMarker = value;

				MarkerPath = null;
				GuidePath = null;
				Invalidate();
			}
		}

		/// <summary>
		/// Specifies the number of small markings resulting in a large marking
		/// </summary>
		[
		Category("Miscellaneous"),
		Browsable(true),
		Description("Specifies the number minor markings separating two major markings. Has to be at least five times the number of units per small marking")
		]
		public Int32 MinorMarksPerMajorMark
		{
			get
			{
				return largeMarker;
			}

			set
			{
				if (value < 5)
					value = 5;

				if (largeMarker == value)
					return;

				largeMarker = value;

				MarkerPath = null;
				GuidePath = null;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets and sets the position of the guide mark in units
		/// </summary>
		[
		Browsable(true),
		Category("Miscellaneous"),
		Description("Specifies the position of the guide mark in logical units")
		]
		public Int32 GuidePosition
		{
			get
			{
				return guideposition;
			}
			set
			{
				if (value < 0)
					value = 0;

				// When a pixel covers several units, the position is snapped down to a multiple of
				// the units per pixel; at 0.25 pixels per unit, 10 becomes 8.
				if (pixelsPerUnit < 1)
					value = value - (value % (Int32)(1 / pixelsPerUnit));


				// Pixel offset of the candidate position within the visible part; values outside
				// 0..maxguideoffset are clamped to the nearest visible unit.
				Int32 offset = (Int32)(value * pixelsPerUnit) - scrolloffset;

				// If the new guide position is outside the visible bix, then limit its position
				// inside the visible box again
				if (offset < 0)
					value = (Int32)(scrolloffset / pixelsPerUnit);
				else if (offset > maxguideoffset)
					value = (Int32)((scrolloffset + maxguideoffset) / pixelsPerUnit);

				// There has not been any change
				if (guideposition == value)
					return;

				// Update the position of the guide
				guideposition = value;

				GuidePath = null;
				// Refresh repaints at once so the guide follows the drag without waiting for the
				// message queue; a hidden guide needs no repaint.
				if (showGuide)
					Refresh();
				// Reports the offset relative to the visible area, not the position in units.
				OnRulerGuideChanged(this, new RulerGuideChangeEventArgs(GuideOffset, Orientation));
			}
		}

		/// <summary>
		/// Gets the current offset of the guide relative to the visible part of the box
		/// </summary>
		public Int32 GuideOffset
		{
			get
			{
				// Truncates the scaled position, so with a fractional PixelsPerUnit nearby units
				// can map to the same pixel.
				return (Int32)(guideposition * pixelsPerUnit) - scrolloffset;
			}
		}

		/// <summary>
		/// Gets and sets the offset of the content relative to the top (or left) of this control
		/// </summary>
		public Int32 ScrollOffset
		{
			get
			{
				return scrolloffset;
			}

			set
			{
				// Only positive amounts of scrolling is allowed
				if (value < 0)
					value = 0;

				// Nothing has changed
				if (scrolloffset == value)
					return;

				// Move the guide and update stuff if the mark is outside the box
				scrolloffset = value;

				Int32 offset = GuideOffset;

				// The guide is to be moved to the left
				if (offset < 0)
					guideposition = (Int32)Math.Ceiling(scrolloffset / pixelsPerUnit);

				// The guide is to be moved to the right
				else if (offset > maxguideoffset)
					guideposition = (Int32)((scrolloffset + maxguideoffset) / pixelsPerUnit);

				// Fire a change event
				OnRulerGuideChanged(this, new RulerGuideChangeEventArgs(GuideOffset, Orientation));

				// Tick positions depend on the scroll offset, so both cached paths must be
				// rebuilt.
				MarkerPath = null;
				GuidePath = null;

				Refresh();
			}
		}

		/// <summary>
		/// Specifies the offset of the last guideposition. Implictly the first
		/// visible guide postion. The visiable part between these two is defined.
		/// </summary>
		public int MaxGuideOffset
		{
			get
			{
				return maxguideoffset;
			}
			set
			{
				// No negative Values for guide postions
				if (value < 0)
					value = 0;

				// The invariance did not change
				if (maxguideoffset == value)
					return;

				maxguideoffset = value;

				//--- The invariance could be broken -> re-enforce it
				if (GuideOffset > maxguideoffset)
					GuidePosition = (Int32)((scrolloffset + maxguideoffset) / pixelsPerUnit);
			}
		}

		/// <summary>
		/// Gets and sets the border color of the ruler 
		/// </summary>
		[
		Browsable(true),
		Category("Miscellaneous"),
		Description("Specifies the border color")
		]
		public Color BorderColor
		{
			get
			{
				return colorBorder;
			}

			set
			{
				if (colorBorder == value)
					return;

				colorBorder = value;
				// Setting the pen to null disposes the old one; the getter creates a new pen in
				// the current colour on demand.
				BorderPen = null;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets and sets the fill color of the ruler 
		/// </summary>
		[
		Description("The fill color for the component"),
		Category("Miscellaneous"),
		Browsable(true)
		]
		public Color FillColor
		{
			get
			{
				return colorFill;
			}

			set
			{
				if (colorFill == value)
					return;

				colorFill = value;
				FillBrush = null;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets and sets the color used to draw the guide lines
		/// </summary>
		[
		Description("Specifies the color of the guide lines"),
		Category("Miscellaneous"),
		Browsable(true)
		]
		public Color GuideColor
		{
			get
			{
				return colorGuide;
			}

			set
			{
				if (colorGuide == value)
					return;

				colorGuide = value;
				GuidePen = null;
				Invalidate();
			}
		}

		#endregion

		#region Private Properties

		/// <summary>
		/// Gets and sets the pen used to draw the guide mark
		/// </summary>
		[Browsable(false)]
		public Pen GuidePen
		{
			get
			{
				// Created on first use and kept until replaced; a pen passed to the setter is
				// owned and disposed by this control from then on.
				if (penGuide == null)
					penGuide = new Pen(colorGuide);
				return penGuide;
			}

			set
			{
				if (value != penGuide)
				{
					// The old pen is disposed, so a pen handed to this setter must not be used
					// elsewhere afterwards.
					if (penGuide != null)
						penGuide.Dispose();
					penGuide = value;
				}
			}
		}

		/// <summary>
		/// Gets and sets the background color of the completed control
		/// </summary>
		[
		Category("Appearance"),
		Browsable(true),
		Description("The background color for the component")
		]
		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				if (base.BackColor == value)
					return;

				base.BackColor = value;
				BackBrush = null;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets and sets whether the border lines are visible in the ruler control
		/// </summary>
		[
		Browsable(true),
		Category("Miscellaneous"),
		Description("Specifies whether the border lines are visible")
		]
		public Boolean ShowBorder
		{
			get
			{
				return showBorder;
			}
			set
			{
				if (showBorder == value)
					return;

				showBorder = value;

				// Trash the border path
				BorderPath = null;

				Invalidate();
			}
		}

		/// <summary>
		/// Gets and sets whether the ruler markers are visible in the ruler control
		/// </summary>
		[
		Description("Specifies whether the ruler is visible"),
		Browsable(true),
		Category("Miscellaneous")
		]
		public Boolean ShowRuler
		{
			get
			{
				return showRuler;
			}
			set
			{
				if (showRuler == value)
					return;

				showRuler = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets and sets whether the ruler guide (draggable mark) is visible in the ruler control
		/// </summary>
		[
		Category("Miscellaneous"),
		Browsable(true),
		Description("Specifies whether the guide lines are visible")
		]
		public Boolean ShowGuide
		{
			get
			{
				return showGuide;
			}
			set
			{
				if (showGuide == value)
					return;

				showGuide = value;

				// Fire an event
				OnRulerGuideChanged(this, new RulerGuideChangeEventArgs(showGuide, Orientation));

				// Force a redraw of the text control
				Invalidate();
			}
		}

		#endregion

		#region Protected Properties

		/// <summary>
		/// Gets and sets the font used for the text in this control
		/// </summary>
		[
		Browsable(true),
		Category("Appearance"),
		Description("The font used to display text in the control")
		]
		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				base.Font = value;

				// Family and size are cached because the paths build text through
				// GraphicsPath.AddString, which takes these separately.
				fontfamily = value.FontFamily;
				fontsize = value.SizeInPoints;

				Graphics graph = CreateGraphics();
				// Width of a three-digit label, used to reserve room to the left of the vertical
				// ruler's major ticks.
				textwidth = (Int32)graph.MeasureString("123", new Font(fontfamily, fontsize)).Width;
				graph.Dispose();

				MarkerPath = null;
				GuidePath = null;
				Invalidate();
			}
		}

		#endregion

		#region Private Resource Properties

		/// <summary>
		/// Gets and sets the pen used to draw the border and the markers
		/// </summary>
		private Pen BorderPen
		{
			get
			{
				if (penBorder == null)
					penBorder = new Pen(colorBorder);
				return penBorder;
			}

			set
			{
				if (value != penBorder)
				{
					if (penBorder != null)
						penBorder.Dispose();
					penBorder = value;
				}
			}
		}

		/// <summary>
		/// Gets and sets the brush used to fill the ruler
		/// </summary>
		private Brush FillBrush
		{
			get
			{
				if (brushFill == null)
					brushFill = new SolidBrush(colorFill);
				return brushFill;
			}

			set
			{
				if (value != brushFill)
				{
					if (brushFill != null)
						brushFill.Dispose();
					brushFill = value;
				}
			}
		}

		/// <summary>
		/// Gets and sets the brush used to paint the background
		/// </summary>
		private Brush BackBrush
		{
			get
			{
				if (brushBack == null)
					brushBack = new SolidBrush(base.BackColor);
				return brushBack;
			}

			set
			{
				if (value != brushBack)
				{
					if (brushBack != null)
						brushBack.Dispose();
					brushBack = value;
				}
			}
		}

		/// <summary>
		/// Gets and sets the path tracing the border of the control
		/// </summary>
		private GraphicsPath BorderPath
		{
			get
			{
				if (pathBorder == null)
				{
					// Coords relative to origin
					pathBorder = new GraphicsPath();

					// Always 0, 0 for a control, since Bounds is given in the parent's
					// coordinates; this gives the drawing origin in client coordinates.
					Int32 x1 = Bounds.Left - this.Location.X;
					Int32 y1 = Bounds.Top - this.Location.Y;

					// Size
					Int32 x2 = x1 + this.Bounds.Width - 1;
					Int32 y2 = this.Bounds.Height + y1 - 1;

					// Without a full border only the edge facing the content is drawn: the bottom
					// for horizontal, the right for vertical.
					if (showBorder)
					{
						pathBorder.AddLine(new PointF(x1, y1), new PointF(x1, y2));
						pathBorder.AddLine(new PointF(x1, y2), new PointF(x2, y2));
						pathBorder.AddLine(new PointF(x2, y2), new PointF(x2, y1));
						pathBorder.AddLine(new PointF(x2, y1), new PointF(x1, y1));						
					}
					else
						if (isHorizontal)
							pathBorder.AddLine(new PointF(x1, y2), new PointF(x2, y2));
						else
							pathBorder.AddLine(new PointF(x2, y2), new PointF(x2, y1));
				}
				return pathBorder;
			}

			set
			{
				if (pathBorder != null)
					pathBorder.Dispose();
				// The old path is disposed, so the setter doubles as cache invalidation: assigning
				// null forces a rebuild on the next get.
				pathBorder = value;
			}
		}

		/// <summary>
		/// Gets and sets the path of the marker infos
		/// </summary>
		private GraphicsPath MarkerPath
		{
			get
			{
				if (pathMarker == null)
				{
					pathMarker = new GraphicsPath();

					// Position of data relative to origin of control, does not matter that much
					Int32 x1 = Bounds.Left - this.Location.X;
					Int32 y1 = Bounds.Top - this.Location.Y;

					// Size of data
					Int32 x2 = this.Bounds.Width - 1;
					Int32 y2 = this.Bounds.Height - 1;

					// The length of the different markers
					const Int32 smallmarker_length = 5;
					const Int32 largemarker_length = 10;

					Collection<Point> smallmarkers = null;
					Collection<Point> largemarkers = null;
					Collection<Int32> labels = new Collection<Int32>();

					// Compute all visible markers
					ComputeMarkers(out smallmarkers, out largemarkers, out labels);

					// Horizontal ruler, not important which coordinates x1 or y1 are
					if (isHorizontal)
					{
						// Make the small markers
						for (Int32 i = 0; i < smallmarkers.Count; i++)
						{
							Point marker = smallmarkers[i];
							pathMarker.StartFigure();
							// Ticks grow upward from the bottom edge, which is the side facing the
							// content.
							pathMarker.AddLine(marker, new Point(marker.X, marker.Y - smallmarker_length));
						}

						// Draw the large marker
						for (Int32 i = 0; i < largemarkers.Count; i++)
						{
							Point marker = largemarkers[i];
							pathMarker.StartFigure();
							// Labels are drawn above the major tick, their top one font size above
							// the tick's upper end.
							pathMarker.AddLine(marker, new Point(marker.X, marker.Y - largemarker_length));

							pathMarker.StartFigure();
							pathMarker.AddString(
								labels[i].ToString(),
								fontfamily, 0, fontsize,
								new Point(marker.X, marker.Y - largemarker_length - (Int32)fontsize),
								StringFormat.GenericDefault);
						}
					}

					// Vertical ruler
					else
					{
						// Draw the small markers
						for (Int32 i = 0; i < smallmarkers.Count; i++)
						{
							Point marker = smallmarkers[i];
							pathMarker.StartFigure();
							pathMarker.AddLine(marker, new Point(marker.X - smallmarker_length, marker.Y));
						}

						// Right-aligned so numbers end just before the tick, within the textwidth
						// space measured in the Font setter.
						StringFormat sf = new StringFormat(StringFormatFlags.NoWrap);
						sf.Alignment = StringAlignment.Far;
						sf.LineAlignment = StringAlignment.Near;

						// Draw the large markers
						for (Int32 i = 0; i < largemarkers.Count; i++)
						{
							Point marker = largemarkers[i];
							pathMarker.StartFigure();
							pathMarker.AddLine(marker, new Point(marker.X - largemarker_length, marker.Y));

							pathMarker.StartFigure();
							pathMarker.AddString(
								labels[i].ToString(),
								fontfamily, 0, fontsize,
								new Rectangle(marker.X - largemarker_length - textwidth, marker.Y, textwidth, (Int32)fontsize),
								sf);
						}
					}
				}
				return pathMarker;
			}

			set
			{
				if (pathMarker != null)
					pathMarker.Dispose();
				pathMarker = value;
			}
		}

		/// <summary>
		/// Gets and sets the path of the guide mark
		/// </summary>
		private GraphicsPath GuidePath
		{
			get
			{
				if (pathGuide == null)
				{
					pathGuide = new GraphicsPath();

					Int32 x1 = Bounds.Left - this.Location.X;
					Int32 y1 = Bounds.Top - this.Location.Y;

					Int32 x2 = x1 + this.Bounds.Width - 1;
					Int32 y2 = this.Bounds.Height + y1 - 1;

					// Guide mark for horizontal ruler
					if (isHorizontal)
					{
						Point p1 = new Point(GuideOffset + x1, y2);
						// The line stops 7 pixels short of the top, leaving room for the small
						// ellipse head and the number beside it.
						Point p2 = new Point(p1.X, y1 + 7);

						// Line representation
						pathGuide.AddLine(p1, p2);

						// Lenticular representation
						pathGuide.AddEllipse(new Rectangle(p2.X - 2, p2.Y, 4, -4));

						// Text representation
						pathGuide.StartFigure();
						pathGuide.AddString(
								guideposition.ToString(), fontfamily,
								(Int32)FontStyle.Regular, fontsize, new Point(p2.X + 1, p2.Y), StringFormat.GenericDefault);
					}

					// Guide marker for vertical ruler
					else
					{
						Point p1 = new Point(x2, GuideOffset + y1);
						Point p2 = new Point(x1 + 7, p1.Y);

						// Line representation
						pathGuide.AddLine(p1, p2);

						// Lenticular representation
						pathGuide.AddEllipse(new Rectangle(p2.X, p2.Y - 2, -4, 4));

						// Text representaion
						pathGuide.StartFigure();
						pathGuide.AddString(guideposition.ToString(), fontfamily,
							(Int32)FontStyle.Regular, fontsize, new Point(p2.X, p2.Y + 1), StringFormat.GenericDefault);
					}
				}
				return pathGuide;
			}

			set
			{
				if (pathGuide != null)
					pathGuide.Dispose();
				pathGuide = value;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Computes the different markers to be used in painting
		/// </summary>
		private void ComputeMarkers(out Collection<Point> smallmarkers,
			out Collection<Point> largemarkers, out Collection<Int32> labels)
		{
			smallmarkers = new Collection<Point>();
			largemarkers = new Collection<Point>();
			labels = new Collection<Int32>();

			// Do not show any markings at all
			if (smallMarker < (Int32)(2 / pixelsPerUnit) || largeMarker < 2)
				return;
			// Pixel distance between minor ticks. For example, smallMarker 2 at 1.5 pixels per
			// unit gives 3 pixels; anything below 1 would make the loop below never advance, so it
			// stops here.
			Int32 everyticks = (Int32)(smallMarker * pixelsPerUnit);
			if (everyticks < 1)
				return;

			// Check whether to run through x or y coords
			Int32 range = 0;
			if (isHorizontal)
				range = this.Width;
			else
				range = this.Height;

			// Relative offset of this control
			Int32 x1 = Bounds.Left - this.Location.X;
			Int32 y1 = Bounds.Top - this.Location.Y;

			// Size of data
			Int32 x2 = x1 + this.Bounds.Width - 1;
			Int32 y2 = this.Bounds.Height + y1 - 1;

			// Ticks are generated from the content origin, which lies scrollOffset pixels before
			// the visible edge; the loop walks through the hidden part too so labels stay aligned
			// with the content.
			Int32 start = -scrolloffset;
			Int32 outer_counter = 0;
			Int32 majorlabel = 0;

			while (start < range)
			{
				Point tickpos = new Point();
				if (isHorizontal)
					tickpos = new Point(start + x1, y2);
				else
					tickpos = new Point(x2, start + y1);

				// The first tickmark will never show: it is flush with the window boundary
				if (start >= 1)
					smallmarkers.Add(tickpos);

				start += everyticks;

				// The counter wraps to 0 after largeMarker ticks and is then raised to 1, so every
				// largeMarker-th tick (the 1st, 6th, 11th... with the default of 5) becomes a
				// major mark.
				if (outer_counter >= largeMarker)
					outer_counter = 0;
				outer_counter++;

				if (outer_counter == 1)
				{
					majorlabel++;

					// This tests start after it has already been advanced by everyticks, so a
					// major mark at the very edge (tickpos at 0) still gets added, unlike the
					// minor mark check above which uses the value before advancing.
					if (start >= 1)
					{
						largemarkers.Add(tickpos);
						// The label is in units: with smallMarker 2 and largeMarker 5 the major
						// marks read 0, 10, 20 and so on, counted from the unscrolled origin
						// because majorlabel also advances for marks scrolled out of view.
						labels.Add((majorlabel - 1) * smallMarker * largeMarker);
					}
				}
			}
		}

		#endregion

		#region Public Methods

		#endregion

		#region Overrides

		#region + (protected)

		/// <summary>
		/// Gets the fixed minimum size of the ruler
		/// </summary>
		public override Size MinimumSize
		{
			get
			{
				// Always reports 30 by 30 no matter what was assigned; the setter only stores the
				// value in the base.
				return new Size(30, 30);
			}
			set
			{
				base.MinimumSize = value;
			}
		}

		/// <summary>
		/// Gets the default size of the ruler
		/// </summary>
		protected override Size DefaultSize
		{
			get
			{
				return new Size(100, 30);
			}
		}

		#endregion

		#region + Control overrides

		/// <summary>
		/// Creates the control
		/// </summary>
		public RulerControl()
		{
			InitializeComponent();
			// The ruler does not take focus, so clicking it leaves focus on the edited content.
			this.SetStyle(ControlStyles.Selectable, false);
			UpdateStyles();
			// Needed because drags call Refresh on every mouse move; without buffering the ruler
			// flickers.
			DoubleBuffered = true;
		}

		/// <summary>
		/// Sets the font used by the ruler
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Falls back to the system font when Arial cannot be created.
			try
			{
				this.Font = new Font(new FontFamily("Arial"), 8.25F);
			}
			catch
			{
				this.Font = System.Drawing.SystemFonts.DefaultFont;
			}
		}

		/// <summary>
		/// Sets the new size of the control
		/// </summary>
		private void RulerControl_Resize(object sender, EventArgs e)
		{
			// Discard the cached paths
			BorderPath = null;
			MarkerPath = null;
			GuidePath = null;

			// smallsize and largesize follow the width here.
			smallsize = this.Bounds.Width - 20;
			largesize = this.Bounds.Width - 10;
			if (smallsize < 5)
				smallsize = 5;
			if (largesize < 10)
				largesize = 10;

			Refresh();
		}

		/// <summary>
		/// Paints the ruler, its markers and the guide mark
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// All drawing happens here rather than in OnPaint; the paths are rebuilt lazily, only
			// for the parts shown.
			base.OnPaintBackground(e);
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			Rectangle recBounds = this.Bounds;
			recBounds.X = recBounds.X - this.Location.X;
			recBounds.Y = recBounds.Y - this.Location.Y;
			recBounds.Width -= 1;
			recBounds.Height -= 1;

			if (ShowRuler)
			{
				e.Graphics.FillRectangle(FillBrush, recBounds);
				e.Graphics.DrawPath(BorderPen, BorderPath);
				e.Graphics.DrawPath(BorderPen, MarkerPath);
			}
			else
				e.Graphics.FillRectangle(BackBrush, recBounds);

			// Drawn last so the guide stays on top of the ticks.
			if (showGuide)
				e.Graphics.DrawPath(GuidePen, GuidePath);
		}

		/// <summary>
		/// Drags the guide mark or updates the cursor over it
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// No guide mark has to be drawn, no point in continuing
			if (!showGuide)
				return;

			// Implement the dragging behaviour
			if (Capture)
			{
				if (isHorizontal)
				{
					Int32 x = e.X;
					if (x < 0)
						x = 0;
					if (x > maxguideoffset)
						x = maxguideoffset;
					// The pointer is clamped to the visible range, then turned back into units
					// with Ceiling, matching the rounding in ScrollOffset.
					GuidePosition = (Int32)Math.Ceiling((x + scrolloffset) / pixelsPerUnit);
				}
				else
				{
					Int32 y = e.Y;
					if (y < 0)
						y = 0;
					if (y > maxguideoffset)
						y = maxguideoffset;
					GuidePosition = (Int32)Math.Ceiling((y + scrolloffset) / pixelsPerUnit);
				}
			}
			else
			{
				Int32 pos = GuideOffset;

				if (isHorizontal)
					pos -= e.X;
				else
					pos -= e.Y;

				// A five-pixel hit zone, two on each side of the guide, shows the split cursor as
				// a cue that it can be dragged.
				if (pos >= -2 && pos <= 2)
					if (isHorizontal)
						this.Cursor = Cursors.VSplit;
					else
						this.Cursor = Cursors.HSplit;
				else
					this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Starts dragging the guide mark when it is hit
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (!showGuide)
				return;

			Int32 pos = GuideOffset;

			if (isHorizontal)
				pos -= e.X;
			else
				pos -= e.Y;

			// Turn on the drag flag
			if (pos >= -2 && pos <= 2)
			{
				if (isHorizontal)
					this.Cursor = Cursors.VSplit;
				else
					this.Cursor = Cursors.HSplit;
				Capture = true;
			}
			else
				this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Overrides the Dispose methode to clean up the graphic resources
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			// Get rid of garbage
			if (disposing)
			{
				// The resource setters dispose the current objects when given null, which releases
				// the GDI+ handles.
				this.BorderPen = null;
				this.GuidePen = null;
				this.FillBrush = null;
				this.BackBrush = null;

				this.BorderPath = null;
				this.MarkerPath = null;
				this.GuidePath = null;
			}

			// Let the base do their job
			base.Dispose(disposing);
		}

		#endregion

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Inherit;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			BackColor = Color.Transparent;
			this.Name = "RulerControl";
			this.Resize += new EventHandler(RulerControl_Resize);
			this.SizeChanged += new EventHandler(RulerControl_Resize);
			ResumeLayout(false);
		}

		#endregion
	}

	/// <summary>
	/// Describes the event for a change of the guide mark of a ruler control
	/// </summary>
	public class RulerGuideChangeEventArgs : EventArgs
	{
		#region Types

		/// <summary>
		/// Specifies whether the change event is about visiblty changed or guide
		/// offset changed.
		/// </summary>
		public enum ChangeFlags
		{
			Visibility,
			Offset
		}

		#endregion

		#region Public Fields

		/// <summary>
		/// Defines the new position of the guide mark
		/// </summary>
		public Int32 Offset;

		/// <summary>
		/// Specifies whether the guide is visible
		/// </summary>
		public bool Visible;

		/// <summary>
		/// Specifies the orientation of the ruler
		/// </summary>
		public RulerControl.RulerOrientation Orientation;

		/// <summary>
		/// Specifing what in the ruler changed. Visibility or offset
		/// </summary>
		public ChangeFlags WhatChanged;
		#endregion

		/// <summary>
		/// Creates a new RulerGuideChangeEventArgs
		/// </summary>
		/// <param name="offset">Defines the offset (relative to the visible part of the ruler) of the
		/// guide mark</param>
		/// <param name="orientation">The orientation of the ruler which changed</param>
		public RulerGuideChangeEventArgs(Int32 offset, RulerControl.RulerOrientation orientation)
		{
			// Visible stays false for offset events; consumers should check WhatChanged first.
			WhatChanged = ChangeFlags.Offset;
			Offset = offset;
			Orientation = orientation;
		}

		/// <summary>
		/// Creates a new RulerGuideChangeEventArgs
		/// </summary>
		/// <param name="visible">New vibility of the guide mark</param>
		/// <param name="orientation">Orientation of the ruler which changed</param>
		public RulerGuideChangeEventArgs(Boolean visible, RulerControl.RulerOrientation orientation)
		{
			// Offset stays 0 for visibility events, so it does not give the guide's position.
			WhatChanged = ChangeFlags.Visibility;
			Visible = visible;
			Orientation = orientation;
		}

		#region Public Properties

		/// <summary>
		/// Returns whether the event was fired due to a change of the visibility
		/// </summary>
		public Boolean VisibilityChanged
		{
			get
			{
				return WhatChanged == ChangeFlags.Visibility;
			}
		}

		/// <summary>
		/// Returns whether the event was fired due to a change of the guide mark's offset
		/// </summary>
		public Boolean OffsetChanged
		{
			get
			{
				return WhatChanged == ChangeFlags.Offset;
			}
		}

		#endregion
	}
}
