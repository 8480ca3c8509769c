/*
 * Renders a label's text, or a single symbol character, into an off-screen bitmap sized to the
 * owning widget and copies that bitmap onto a target Graphics at a requested scale. The text is
 * split into lines once whenever it changes. Per-line draw positions are computed lazily on first
 * draw and cached until a reset. The Update and Reset methods clear whichever cached state a label
 * change invalidates, so the next DrawAt rebuilds only that state. Brush and font are created
 * lazily from the label. Symbol fonts live in a static dictionary shared by every instance and
 * keyed by point size.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Text;
using System.Text;
using Zentevik.Pronto.Editor.ViewModel;

#endregion

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// <para>
    /// Utility class for rendering a single-, or multi-line label
    /// with direct formatting.
    /// </para>
    /// </summary>
    public class LabelRenderer : IDisposable
    {
        #region Fields

        /// <summary>
        /// Source of text, symbol, font, colour and alignment settings; read on every draw and
        /// measurement, so changes to it only show after the matching Update method is called.
        /// </summary>
        private Label label;

        private Font textfont;   // the text font
        private Brush brush;   // the brush to draw the text

        /// <summary>
        /// Widget bounds; only Width and Height size the bitmap and the offset math, while Location
        /// is the default draw position used by Draw.
        /// </summary>
        private Rectangle rect;
        /// <summary>
        /// One entry per text line, produced by InitializeStrings; empty lines are stored as a
        /// single space.
        /// </summary>
        private StringCollection stringsToRender;  // The string lines ready to be rendered
        /// <summary>
        /// Cached top-left (or bottom-left for Far vertical alignment) draw points, one per line,
        /// in bitmap coordinates; null means they must be recomputed by Offsets.
        /// </summary>
        private Collection<PointF> offsets;
        private bool disposed;
        /// <summary>
        /// True while InitializeStrings or Offsets is rebuilding state; DrawAt returns without
        /// drawing while it is set.
        /// </summary>
        private bool updating;

        /// <summary>
        /// Off-screen surface the text is rendered into before being copied to the target;
        /// recreated by ResetLabelGraphics and left null when the rect has zero width or height.
        /// </summary>
        private Bitmap labelBitmap;
        private Graphics labelGraphics;

        /// <summary>
        /// Fully transparent (alpha 0) brush used to fill the destination rectangle before the
        /// bitmap is drawn.
        /// </summary>
        private SolidBrush transparentBrush;
        private string labelText;

        /// <summary>
        /// Static cache of symbol fonts keyed by pixel point size, shared by all renderers; Dispose
        /// does not release these fonts.
        /// </summary>
        static Dictionary<float, Font> symbolfonts = new Dictionary<float, Font>();

        #endregion

        #region Constructors

        /// <summary>
        ///  Initializes a new instance of the <see cref="LabelRenderer"/> class.
        /// </summary>
        /// <param name="label"></param>
        /// <param name="widget"></param>
        public LabelRenderer(Label label, Widget widget)
        {
            // All three constructors do the same setup and differ only in where the rectangle
            // comes from; the rect must be set before ResetLabelGraphics, which sizes the bitmap
            // from it, and InitializeStrings reads labelText, so that is copied first.
            this.label = label;

            this.transparentBrush = new SolidBrush(Color.FromArgb(0, 255, 255, 255));

            this.stringsToRender = new StringCollection();
            this.rect = new Rectangle(widget.Location, widget.Size);

            this.labelText = label.Text;

            ResetOffsets();
            ResetLabelGraphics();

            InitializeStrings();
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref="LabelRenderer"/> class.
        /// </summary>
        /// <param name="label"></param>
        /// <param name="hkWidget"></param>
        public LabelRenderer(Label label, HKWidget hkWidget)
        {
            this.label = label;

            this.transparentBrush = new SolidBrush(Color.FromArgb(0, 255, 255, 255));

            this.stringsToRender = new StringCollection();
            this.rect = new Rectangle(hkWidget.Location, hkWidget.Size);

            this.labelText = label.Text;

            ResetOffsets();
            ResetLabelGraphics();

            InitializeStrings();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelRenderer"/> class.
        /// </summary>
        /// <param name="label"></param>
        /// <param name="hkitemWidget"></param>
        public LabelRenderer(Label label, HKItemWidget hkitemWidget)
        {
            this.label = label;

            this.transparentBrush = new SolidBrush(Color.FromArgb(0, 255, 255, 255));

            this.stringsToRender = new StringCollection();
            // This widget type exposes Position and Dimension instead of Location and Size.
            this.rect = new Rectangle(hkitemWidget.Position, hkitemWidget.Dimension);

            this.labelText = label.Text;

            ResetOffsets();
            ResetLabelGraphics();

            InitializeStrings();
        }

        #endregion

        #region Destructors

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposing through the TextBrush and TextFont setters with null makes those setters
        /// dispose the current brush and font; the finalizer path passes false and only marks the
        /// instance as disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    TextBrush = null;
                    TextFont = null;

                    if (stringsToRender != null)
                    {
                        stringsToRender.Clear();
                    }
                    stringsToRender = null;

                    if (offsets != null)
                    {
                        offsets.Clear();
                    }
                    offsets = null;

                    if (labelBitmap != null)
                    {
                        labelBitmap.Dispose();
                    }

                    if (labelGraphics != null)
                    {
                        labelGraphics.Dispose();
                    }

                    if (this.transparentBrush != null)
                    {
                        this.transparentBrush.Dispose();
                    }
                }
                this.disposed = true;
            }
        }

        ~LabelRenderer()
        {
            Dispose(false);
        }

        #endregion // Destructors

        #region Properties

        /// <summary>
        /// Gets or sets the label rect.
        /// </summary>
        /// <value>The label rect.</value>
        public System.Drawing.Rectangle LabelRect
        {
            get { return this.rect; }
			set
			{
                this.rect = value;
                // A new size invalidates both the cached offsets (which depend on width and
                // height) and the bitmap, but the text lines stay as they are.
                ResetOffsets();
                ResetLabelGraphics();
            }
        }

        /// <summary>
        /// Sets the displayed text.
        /// Lines are separated by a '\n'.
        /// </summary>
		public string LabelText
		{
		    get { return labelText; }
		    set
		    {
                // Assigning the same string is a no-op, so repeated assignments do not rebuild the
                // lines or the bitmap.
                if (labelText != value)
                {
                    labelText = value;
                    ResetOffsets();
                    ResetLabelGraphics();

                    InitializeStrings();
                }
		    }
		}

        /// <summary>
        /// Sets the text brush.
        /// </summary>
        public Brush TextBrush
        {
            get
            {
                // The brush is built lazily from the label's TextColor and kept until UpdateColor
                // or Dispose clears it; with no label the system control-text brush is returned
                // without being cached.
                if (brush == null)
                {
                    if (this.label == null)
                    {
                        return SystemBrushes.ControlText;
                    }
                    brush = new SolidBrush(this.label.TextColor);
                }
                return brush;
            }
            set
            {
                // Replacing the brush disposes the old one, so a brush handed to this setter
                // becomes owned by the renderer.
                if (!object.ReferenceEquals(value, brush))
                {
                    if (brush != null)
                    {
                        brush.Dispose();
                    }
                    brush = value;
                }
            }
        }

        /// <summary>
        /// Sets the used text font.
        /// </summary>
        public Font TextFont
        {
            get
            {
                // Built lazily from the label's font name, point size and style in pixel units; an
                // empty or unsupported name falls back to Label.DefaultFont, and any exception
                // from the Font constructor falls back to the system default font.
                if (textfont == null)
                {
                    if (label == null)
                    {
                        textfont = SystemFonts.DefaultFont;
                    }

                    String fontToUse = label.FontName;
                    if (string.IsNullOrEmpty(fontToUse) || !label.IsFontSupported)
                    {
                        fontToUse = Label.DefaultFont;
                    }

                    try
                    {
                        textfont = new Font(fontToUse, label.PointSize, label.SystemFontStyle, GraphicsUnit.Pixel);
                    }
                    catch
                    {
                        textfont = SystemFonts.DefaultFont;
                    }
                }
                return textfont;
            }
            set
            {
                // As with TextBrush, a different font assigned here disposes the previous one;
                // UpdateFont assigns null to force a rebuild on next access.
                if (!object.ReferenceEquals(value, textfont))
                {
                    if (textfont != null)
                    {
                        textfont.Dispose();
                    }
                    textfont = value;
                }
            }
        }

        public Font SymbolFont
        {
            get
            {
                // The first access in the process fills the shared cache with one font per listed
                // FontSize, keyed by Label.PointSizeOf; if creating any of them throws, the
                // partial cache is cleared and every key maps to the system default font instead.
                if (symbolfonts.Count <= 0)
                {
                    try
                    {
                        Font font = null;
                        font = new Font("ProntoMaestro", Label.PointSizeOf(FontSize.Eight), GraphicsUnit.Pixel);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.Eight), font);
                        font = new Font("ProntoMaestro", Label.PointSizeOf(FontSize.Ten), GraphicsUnit.Pixel);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.Ten), font);
                        font = new Font("ProntoMaestro", Label.PointSizeOf(FontSize.Twelve), GraphicsUnit.Pixel);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.Twelve), font);
                        font = new Font("ProntoMaestro", Label.PointSizeOf(FontSize.Fourteen), GraphicsUnit.Pixel);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.Fourteen), font);
                        font = new Font("ProntoMaestro", Label.PointSizeOf(FontSize.Sixteen), GraphicsUnit.Pixel);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.Sixteen), font);
                        font = new Font("ProntoMaestro", Label.PointSizeOf(FontSize.Eighteen), GraphicsUnit.Pixel);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.Eighteen), font);
                        font = new Font("ProntoMaestro", Label.PointSizeOf(FontSize.Twenty), GraphicsUnit.Pixel);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.Twenty), font);
                        font = new Font("ProntoMaestro", Label.PointSizeOf(FontSize.TwentyTwo), GraphicsUnit.Pixel);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.TwentyTwo), font);
                        font = new Font("ProntoMaestro", Label.PointSizeOf(FontSize.TwentyFour), GraphicsUnit.Pixel);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.TwentyFour), font);
                        font = new Font("ProntoMaestro", Label.PointSizeOf(FontSize.TwentyEight), GraphicsUnit.Pixel);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.TwentyEight), font);
                        font = new Font("ProntoMaestro", Label.PointSizeOf(FontSize.ThirtyTwo), GraphicsUnit.Pixel);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.ThirtyTwo), font);
                        font = new Font("ProntoMaestro", Label.PointSizeOf(FontSize.FourtyEight), GraphicsUnit.Pixel);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.FourtyEight), font);
                        font = new Font("ProntoMaestro", Label.PointSizeOf(FontSize.SeventyTwo), GraphicsUnit.Pixel);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.SeventyTwo), font);
                    }
                    catch
                    {
                        symbolfonts.Clear();
                        symbolfonts.Add(Label.PointSizeOf(FontSize.Eight), SystemFonts.DefaultFont);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.Ten), SystemFonts.DefaultFont);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.Twelve), SystemFonts.DefaultFont);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.Fourteen), SystemFonts.DefaultFont);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.Sixteen), SystemFonts.DefaultFont);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.Eighteen), SystemFonts.DefaultFont);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.Twenty), SystemFonts.DefaultFont);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.TwentyTwo), SystemFonts.DefaultFont);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.TwentyFour), SystemFonts.DefaultFont);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.TwentyEight), SystemFonts.DefaultFont);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.ThirtyTwo), SystemFonts.DefaultFont);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.FourtyEight), SystemFonts.DefaultFont);
                        symbolfonts.Add(Label.PointSizeOf(FontSize.SeventyTwo), SystemFonts.DefaultFont);
                    }
                }

                // A point size not in the prefilled set gets its own symbol font added on demand,
                // so later renderers with the same size reuse it.
                if (!symbolfonts.ContainsKey(label.PointSize))
                {
                    Font font = new Font("ProntoMaestro", label.PointSize, GraphicsUnit.Pixel);
                    symbolfonts.Add(label.PointSize, font);
                }

                return symbolfonts[label.PointSize];
            }
        }

        #endregion // Properties

        #region Widget API

        #region State Setters

        public void UpdateText()
        {
            // For a symbol label only the bitmap is rebuilt; the text lines and cached offsets are
            // kept, since a symbol always uses a single offset.
            if (label.UsesSymbol)
            {
                ResetLabelGraphics();
            }
            else
            {
                labelText = label.Text;
                ResetOffsets();
                ResetLabelGraphics();

                InitializeStrings();
            }
        }

        /// <summary>
        /// Changing the font alters measured sizes and line height, so both offsets and bitmap are
        /// invalidated along with the font.
        /// </summary>
        public void UpdateFont()
        {
            TextFont = null; // Resets fonts
            ResetOffsets();
            ResetLabelGraphics();
        }

        public void UpdateAlignment()
        {
            ResetOffsets();
            ResetLabelGraphics();
        }

        /// <summary>
        /// Colour only affects the brush, so offsets remain valid and only the brush and bitmap are
        /// reset.
        /// </summary>
        public void UpdateColor()
        {
            this.TextBrush = null; // Resets brush
            ResetLabelGraphics();
        }

        /// <summary>
        /// Clearing to null makes the next Offsets call recompute positions with the current label
        /// settings.
        /// </summary>
        public void ResetOffsets()
        {
            if (offsets != null)
            {
                offsets.Clear();
            }
            offsets = null;
        }

        public void ResetLabelGraphics()
        {
            if (labelBitmap != null)
            {
                labelBitmap.Dispose();
                labelBitmap = null;

                if (labelGraphics != null)
                {
                    labelGraphics.Dispose();
                    labelGraphics = null;
                }
            }

            // A zero width or height leaves the bitmap and graphics null, which makes DrawAt
            // return without drawing.
            if ((rect.Width != 0) && (rect.Height != 0))
            {
                labelBitmap = new Bitmap(rect.Width, rect.Height);
                labelGraphics = Graphics.FromImage(labelBitmap);
            }
        }

        #endregion // State Setters

        #endregion // Widget API

        #region Internal methods

        /// <summary>
        /// Converts the text of the label in an array of lines.
        /// </summary>
        private void InitializeStrings()
        {
            updating = true;

            this.stringsToRender.Clear();
            if (String.IsNullOrEmpty(labelText))
            {
                updating = false;
                return;
            }

            // Normalising CRLF first means mixed line endings split the same way; for example
            // "A\r\n\nB" becomes ["A", " ", "B"].
            string source = labelText.Replace("\r\n", "\n");
            String[] lines = source.Split('\n');
            foreach (string l in lines)
            {
                var line = l;
                if (line.Length == 0)
                {
                    // Empty lines are kept as a space so each source line still has its own entry
                    // and offset.
                    line = " ";
                }
                stringsToRender.Add(line);
            }

            updating = false;
        }

        private Collection<PointF> Offsets(Graphics g, Rectangle rect)
        {
            if (offsets == null)
            {
                // Offsets are computed once and cached; a null Graphics returns null without
                // caching, and callers skip drawing in that case.
                updating = true;
                if (g == null)
                {
                    updating = false;
                    return null;
                }
                offsets = new Collection<PointF>();

                RectangleF textbrect = rect;   // converts to RectangleF
                float linespacings = 0.0f;
                float xpos = 0.0f;
                float ypos = 0.0f;

                // Computes the string alignment based on the rectangle
                StringFormat strformat = new StringFormat(StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.LineLimit | StringFormatFlags.NoClip);
                strformat.Trimming = StringTrimming.None;

                // assigns the strings alignment
                strformat.Alignment = label.HorizontalAlignment;
                strformat.LineAlignment = label.VerticalAlignment;

                StringBuilder completeText = new StringBuilder();

                int count = 0;
                // The full text is rejoined with newlines only to measure its total height for
                // vertical centring; the trailing newline is removed so it does not add an extra
                // line to the measurement.
                if (label.UseText)
                {
                    count = this.stringsToRender.Count;

                    foreach (string line in this.stringsToRender)
                    {
                        completeText.Append(line);
                        completeText.Append("\n");
                    }
                    completeText.Length = completeText.Length - 1;
                }
                else
                {
                    count = 1;
                    completeText.Append(label.Symbol.ToString());
                }

                // Computes the dimensions of the lines
                textbrect.Size = g.MeasureString(completeText.ToString(), this.TextFont, new PointF(0, 0), strformat);

                // assignes the horizontal offset based on the label alignment
                StringAlignment alignment = label.HorizontalAlignment;
                // The x position is the anchor for the StringFormat horizontal alignment: 0 for
                // left, the middle for centre, the right edge for right; for example a width of
                // 120 gives xpos 60 for centred text.
                switch (alignment)
                {
                    case StringAlignment.Near:
                        xpos = 0;
                        break;

                    case StringAlignment.Center:
                        xpos = rect.Width / 2;
                        break;

                    case StringAlignment.Far:
                        xpos = rect.Width;
                        break;
                }

                // assignes the vertical offset based on the label alignment
                StringAlignment alignement = label.VerticalAlignment;
                switch (alignement)
                {
                    case StringAlignment.Near:
                        ypos = 0;
                        break;

                    // Centring places the block's top half the spare height down; for example a
                    // rect height of 40 and measured text height of 30 give ypos 5.
                    case StringAlignment.Center:
                        linespacings = rect.Height - textbrect.Height;
                        ypos = linespacings / 2;
                        break;

                    // For bottom alignment ypos starts at the bottom edge and lines are stacked
                    // upward below, because DrawText then draws them with LineAlignment Far.
                    case StringAlignment.Far:
                        ypos = rect.Height;
                        break;
                }

                // Computes the string position
                // 1) computes the line height
                linespacings = g.MeasureString("Yy", this.TextFont, new PointF(0, 0), strformat).Height;

                // 2) computes the offsets
                switch (label.VerticalAlignment)
                {
                    case StringAlignment.Near:
                    case StringAlignment.Center:
                        // Top and centred lines step downward from ypos; with ypos 5 and line
                        // height 15, two lines get y values 5 and 20.
                        for (int i = 0; i < count; i++)
                        {
                            offsets.Add(new PointF(xpos, ypos));
                            ypos += linespacings;
                        }
                        break;
                    case StringAlignment.Far:  // left to right text, bottom-down
                        // Lines are walked from last to first and inserted at the front so the
                        // list stays in line order; with height 40, line height 15 and two lines,
                        // the result is y values 25 and 40, each being that line's bottom edge.
                        for (int i = count - 1; i >= 0; i--)
                        {
                            offsets.Insert(0, new PointF(xpos, ypos));
                            ypos -= linespacings;
                        }
                        break;
                }
                updating = false;
            }
            return offsets;
        }

        /// <summary>
        /// Uses the stored rect, so offsets are relative to the bitmap origin and do not depend on
        /// where the label is drawn.
        /// </summary>
        private Collection<PointF> Offsets(Graphics g)
        {
            return Offsets(g, this.rect);
        }

        #endregion // Internal Methods

        #region Public interface

        /// <summary>
        /// Draws a label rendering in the graphics with the aligment.
        /// </summary>
        /// <param name="g">The graphics to render the label in.</param>
        /// <param name="scale">The scale to render the label at.</param>
        public void Draw(Graphics g, float scale)
        {
            // Draws at the widget's own location; DrawAt can place the same rendering elsewhere.
            DrawAt(g, this.rect.Location, scale);
        }

        /// <summary>
        /// Draws a label rendering using the specified scale and location.
        /// </summary>
        /// <param name="g">The graphics to render the widget in.</param>
        /// <param name="p">The location of the label.</param>
        /// <param name="scale">The scale to render the widget at.</param>
        public void DrawAt(Graphics g, Point p, float scale)
        {
            // A fresh bitmap is created on every draw so text from the previous draw is not left
            // in it.
            ResetLabelGraphics();
            Rectangle rectangle = new Rectangle(p, this.rect.Size);

            // Nothing is drawn when the label has no font size, when a text label has no lines, or
            // when the rect is empty and no bitmap exists.
            if ((label.FontSize == (uint)FontSize.None) ||
                ((label.UseText) && ((stringsToRender == null) || (stringsToRender.Count <= 0))) ||
                (labelGraphics == null || labelBitmap == null))
            {
                return;
            }

            if (updating)
                return;

            // The destination area is filled with the transparent brush, the lines are drawn into
            // the bitmap, and the bitmap is copied to the target using the same scale.
            Scaling.FillScaledRectangle(g, scale, transparentBrush, rectangle);
            DrawText(labelGraphics, scale);
            Scaling.DrawScaledImage(g, scale, labelBitmap, rectangle);
        }

        private void DrawText(Graphics g, float scale)
        {
            // Computes the string alignment based on the rectangle
            StringFormat strformat = new StringFormat(StringFormatFlags.FitBlackBox | StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.LineLimit | StringFormatFlags.NoClip);
            strformat.Trimming = StringTrimming.None;

            // assigns the strings horizontal alignment
            strformat.Alignment = label.HorizontalAlignment;

            // Centred text already has its vertical shift in the offsets, so only bottom alignment
            // needs LineAlignment Far, where each offset marks the bottom of its line.
            switch (label.VerticalAlignment)
            {
                case StringAlignment.Near:
                case StringAlignment.Center:
                    strformat.LineAlignment = StringAlignment.Near;
                    break;

                case StringAlignment.Far: // alignment must be Far to be shifted to the bottom.
                    strformat.LineAlignment = StringAlignment.Far;
                    break;
            }
            
            // renders the lines
            g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            // Text contrast is set for the anti-aliased grid-fit rendering chosen above; GDI+
            // accepts values from 0 to 12.
            g.TextContrast = 12;

            if (label.UseText)
            {
                int count = this.stringsToRender.Count;
                for (int i = 0; i < count; i++)
                {
                    // The first call in the loop computes and caches the offsets using the
                    // bitmap's Graphics; later iterations return the cached collection.
                    var varOffsets = this.Offsets(g);

                    if (varOffsets != null)
                        Scaling.DrawScaledString(g, scale, this.stringsToRender[i], this.TextFont, this.TextBrush, varOffsets[i], strformat);
                }
            }
            else
            {
                // A symbol uses the shared symbol font for the label's point size and always the
                // first offset.
                var varOffsets = Offsets(g);
                if (varOffsets != null)
                    Scaling.DrawScaledString(g, scale, label.Symbol.ToString(), this.SymbolFont, this.TextBrush, varOffsets[0], strformat);
            }
        }

        /// <summary>
        /// Drawing for a background produces the same output as a normal Draw.
        /// </summary>
        public void DrawForBackground(Graphics g, float scale)
        {
            Draw(g, scale);
        }
        #endregion // Public interface
    } // LabelRenderer
}
