/*
 * A Windows Forms control that paints a border and, inside it, either an ImageSource scaled with
 * DrawBestFit or, when no image is set and ShowText is true, DefaultText centred on one line.
 * Border colour and width live in one shared Pen that OnPaint reads on each paint. The setters
 * only store values and do not invalidate, so changes appear on the next repaint.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Zentevik.Pronto.Common;
using System.Drawing.Drawing2D;

namespace Zentevik.Pronto.Editor 
{
	/// <summary>
	/// Shows an image fitted inside a border, or a default text when no image is set.
	/// </summary>
	public class FileImagePreview : Control
	{
		private bool showText;
		private System.ComponentModel.IContainer components = null;
		private string defaultText;
		private System.Drawing.Font textFont;
		private Zentevik.Pronto.Common.ImageSource sourceImage = null;
		private Pen borderPen = new Pen(Color.White,1.0F);
		private Brush textBrush = new SolidBrush(Color.Black);

		[Browsable(false)]
		public Zentevik.Pronto.Common.ImageSource ImageSource
		{
			get
			{
				return this.sourceImage;
			}
			set
			{
				this.sourceImage = value;
			}
		}

		[Browsable(false)] 
		public bool ShowText
		{
			get
			{
				return this.showText;
			}
			set
			{
				this.showText = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The text that is displayed in this control when the associated image is null and when the 'ShowText' property is set to true"), Browsable(true), Localizable(true)]
		public string DefaultText 
		{
			get
			{
				return this.defaultText;
			}
			set
			{
				this.defaultText = value;
			}
		}

		public Color BorderColor 
		{
			get
			{
				return this.borderPen.Color;
			}
			set
			{
				this.borderPen.Color = value;
			}
		}

		public int BorderWidth 
		{
			get
			{
				// The pen width is a float, so it is rounded to the nearest whole number here.
				return System.Convert.ToInt32(this.borderPen.Width);
			}
			set
			{
				this.borderPen.Width = value;
			}
		}

		public FileImagePreview()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// Inset alignment draws thicker strokes inside the rectangle, so the inner area
			// computed in OnPaint starts right after the border.
			this.borderPen.Alignment = PenAlignment.Inset;

			try 
			{
				this.textFont = new Font("Tahoma", 8.25f, FontStyle.Regular);
			}
			catch
			{
				// Used when creating the Tahoma font throws.
				this.textFont = SystemFonts.DefaultFont;
			}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);

			Rectangle rect = ClientRectangle;
			// check for border width
			if (BorderWidth == 1) 
			{
				rect.Width -= 1;
				rect.Height -= 1;
			}

			pe.Graphics.DrawRectangle(this.borderPen, rect);
			
			// Example: a 100x50 client with width 2 gives an inner rectangle at (2,2) sized 95x45.
			// With width 1 it gives (1,1) sized 97x47 once the correction below adds the pixel
			// back.
			rect.X += BorderWidth;
			rect.Y += BorderWidth;
			rect.Width -= BorderWidth * 2 + 1;
			rect.Height -= BorderWidth * 2 + 1;

			// check for border width
			if (BorderWidth == 1) 
			{
				rect.Width += 1;
				rect.Height += 1;
			}

			if (sourceImage != null)
			{					
				sourceImage.DrawBestFit(pe.Graphics, rect);
			}
			else if (this.showText)
			{			
				StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
				format.LineAlignment = StringAlignment.Center;
				format.Alignment = StringAlignment.Center;

				pe.Graphics.DrawString(defaultText, textFont, textBrush, rect, format);
			}
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The pen is disposed whatever the disposing flag, and nulling it makes a second
			// Dispose call skip it.
			if (this.borderPen != null) 
			{
				this.borderPen.Dispose();
				this.borderPen = null;
			}

			if( disposing )
			{
				if (components != null) 
				{
					 components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion		
	}
}
