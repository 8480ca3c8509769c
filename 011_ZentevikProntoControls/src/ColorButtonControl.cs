/*
 * Draws a fixed 18×18 tool strip button that shows a color swatch: a rectangle outlined in
 * BorderColor and filled with ForeColor, laid over the normal button background. The pen and brush
 * for those colors are built on first paint and then cached. Each color setter drops its cached
 * object, so the next paint rebuilds it from the new color.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Zentevik.Pronto.Controls
{
    public class ColorButtonControl : ToolStripButton
    {
        private Pen penBorder;
        private Brush brushForeColor;

        public ColorButtonControl()
        {
            InitializeComponent();
            this.AutoSize = false;
            this.Size = new System.Drawing.Size(18, 18);
            this.Margin = new Padding(0);
        }

        [Category("Appearance")]
        [Description("Specifies the border color of the inner rectangle")]
        [Browsable(true)]
        public Color BorderColor
        {
            get { return colorBorder; }
            // Assigning null through the private property disposes the cached pen, so the next
            // OnPaint creates one in the new color.
            set { colorBorder = value; BorderColorPen = null; }
        }
        private Color colorBorder = System.Drawing.SystemColors.ActiveBorder;

        [Browsable(true)]
        [Description("The foreground color of the inner rectangle")]
        [Category("Appearance")]
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            // Same reset for the fill brush, so a new ForeColor shows on the next paint.
            set { base.ForeColor = value; ForeColorBrush = null; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Example: a content rectangle at (2,2) sized 14×14 gives a border at (3,3) sized
            // 11×11 and a fill at (4,4) sized 10×10, which sits just inside the border's lines.
            Rectangle bounds = this.ContentRectangle;

            // Draw the inner rectangle border
            bounds.Width -= 3; bounds.Height -= 3; bounds.X += 1; bounds.Y += 1;        
            e.Graphics.DrawRectangle(BorderColorPen, bounds);

            // Draw the inner rectangle contents
            bounds.Width -= 1; bounds.Height -= 1; bounds.X += 1; bounds.Y += 1;
            e.Graphics.FillRectangle(ForeColorBrush, bounds);
        }

        private Pen BorderColorPen
        {
            get { if (penBorder == null) penBorder = new Pen(colorBorder); return penBorder; }
            // The old pen is disposed only when a different one is assigned, so assigning the same
            // pen again keeps it usable.
            set { if (value != penBorder) { if (penBorder != null) penBorder.Dispose(); penBorder = value; } }
        }

        private Brush ForeColorBrush
        {
            get
            { 
                if (brushForeColor == null) 
                    brushForeColor = new SolidBrush(ForeColor);
                return brushForeColor; 
            }
            set 
            { 
                if (value != brushForeColor) 
                { 
                    if (brushForeColor != null) brushForeColor.Dispose(); brushForeColor = value; 
                }
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            if (disposing)
            {
                BorderColorPen.Dispose();
                ForeColorBrush.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components;
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
