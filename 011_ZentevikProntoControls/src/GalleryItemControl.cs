/*
 * A radio-button tile that shows one gallery object as a thumbnail above a label strip, at a fixed
 * 80×115 size, drawn entirely in OnPaint. The tile's appearance depends on three states: checked
 * and focused, checked but unfocused, and unchecked. Each state uses its own mix of pens and
 * brushes, which are created lazily from the colour properties and rebuilt after a colour changes.
 * Mouse handlers wired in InitializeComponent track hover and detect the start of a drag.
 * MouseDown records a drag rectangle; a left-button move outside it raises GalleryItemDragged.
 * Drag feedback events are relayed to subscribers with the tile as sender.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Controls
{
    /// <summary>
    /// Summary description for GalleryItemControl.
    /// </summary>
    public class GalleryItemControl : RadioButton
    {
        /// <summary>
        /// Raised on every mouse press, with the MouseEventArgs of that press.
        /// </summary>
        public event EventHandler FocusChanged = null;
        public event EventHandler<GalleryItemDragEventArgs> GalleryItemDragged = null;
        public event EventHandler<GiveFeedbackEventArgs> GalleryItemGiveFeedback = null;
        public event EventHandler<QueryContinueDragEventArgs> GalleryItemQueryContinueDrag = null;
        /// <summary>
        /// Layout constants: an 80 px image area, a 5 px gap and a 30 px label strip, all 80 px
        /// wide, giving 80×(80+5+30) = 80×115.
        /// </summary>
        private static readonly int IMAGEHEIGHT = 80;
        private static readonly int TEXTHEIGHT = 30;
        private static readonly int WIDTH = 80;
        private static readonly int SEPARATOR = 5;
        /// <summary>
        /// The pens and brushes built from these colours stay null until their getters first run.
        /// </summary>
        private Color activebordercolor = SystemColors.MenuHighlight;
        private Color inactivebordercolor = SystemColors.InactiveBorder;
        private Pen activeborderpen = null;
        private Pen inactiveborderpen = null;

        private Color fillcolor = Color.LightYellow;
        private Brush fillbrush = null;
        private Brush activebrush = null;
        private Brush inactivebrush = null;
        private Font font = new Font("Tahoma", 8);
        private bool undermouse = false;
        /// <summary>
        /// Stays Rectangle.Empty until the first mouse press, so MouseMove ignores moves made
        /// before any press.
        /// </summary>
        private Rectangle dragrectangle;
        private ToolTip tp = new ToolTip();
        /// <summary>
        /// -1 until a caller assigns a position through SortedListIndex; the control only stores
        /// it.
        /// </summary>
        private int index = -1;
        /// <summary>
        /// Supplies the label and both images; while null the tile paints only its fill, border and
        /// no text or thumbnail.
        /// </summary>
        private IGalleryObject myObject;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;


        public GalleryItemControl()
        {
            InitializeComponent();

            // AutoSize is turned off so the fixed size is kept.
            Size = new Size(WIDTH, IMAGEHEIGHT + TEXTHEIGHT + SEPARATOR);
            AutoSize = false;
            Appearance = Appearance.Button;
            
            // With UserPaint and Opaque, OnPaint does all the drawing, including the background.
            // Double buffering draws each frame off-screen before showing it.
            SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.Selectable
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            
            UpdateStyles();
            // If creating the Tahoma font throws, the system default font is used.
            try
            {
                font = new Font("Tahoma", 8);
            }
            catch
            {
                font = SystemFonts.DefaultFont;
            }
        }

        /// <summary>
        /// 76×76, matching the thumbnail rectangle OnPaint uses: a 2 px inset inside the 80×80
        /// image area.
        /// </summary>
        public static Size ImageArea
        {
            get
            {
                return new Size(WIDTH - 4, IMAGEHEIGHT - 4);
            }
        }

        /// <summary>
        /// Same 80×115 size the constructor assigns.
        /// </summary>
        public static Size ControlArea
        {
            get
            {
                return new Size(WIDTH, TEXTHEIGHT + IMAGEHEIGHT + SEPARATOR);
            }
        }

        public int SortedListIndex
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
            }

        }

        /// <summary>
        /// Clearing the pen and brush through their setters disposes the old ones; the getters
        /// rebuild them in the new colour. The setter does not invalidate, so the change shows at
        /// the next repaint.
        /// </summary>
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color ActiveBorderColor
        {
            get
            {
                return activebordercolor;
            }
            set
            {
                activebordercolor = value;
                ActiveBorderPen = null;
                ActiveBrush = null;

            }
        }

        /// <summary>
        /// The getter creates a 2 px pen on demand. The setter disposes the previous pen when a
        /// different one is assigned, so an assigned pen is disposed by the control once it is
        /// replaced; assigning null forces a rebuild on next use.
        /// </summary>
        [RefreshProperties(RefreshProperties.Repaint)]
        public Pen ActiveBorderPen
        {
            get
            {
                if (activeborderpen == null)
                {
                    activeborderpen = new Pen(activebordercolor, 2);
                }
                return activeborderpen;
            }
            set
            {
                if (activeborderpen != value)
                {
                    if (activeborderpen != null)
                    {
                        activeborderpen.Dispose();
                        activeborderpen = null;
                    }
                    activeborderpen = value;
                }
            }
        }

        /// <summary>
        /// Fills the label strip of a checked, focused tile; it is built from the active border
        /// colour with the same lazy create-and-dispose pattern.
        /// </summary>
        [RefreshProperties(RefreshProperties.Repaint)]
        public Brush ActiveBrush
        {
            get
            {
                if (activebrush == null)
                {
                    activebrush = new SolidBrush(activebordercolor);
                }
                return activebrush;
            }
            set
            {
                if (activebrush != value)
                {
                    if (activebrush != null)
                    {
                        activebrush.Dispose();
                        activebrush = null;
                    }
                    activebrush = value;
                }
            }
        }

        /// <summary>
        /// Fills the label strip of a checked tile without focus, built from inactivebordercolor
        /// when first requested.
        /// </summary>
        [RefreshProperties(RefreshProperties.Repaint)]
        public Brush InActiveBrush
        {
            get
            {
                if (inactivebrush == null)
                {
                    inactivebrush = new SolidBrush(inactivebordercolor);
                }
                return inactivebrush;
            }
            set
            {
                if (inactivebrush != value)
                {
                    if (inactivebrush != null)
                    {
                        inactivebrush.Dispose();
                        inactivebrush = null;
                    }
                    inactivebrush = value;
                }
            }
        }



        /// <summary>
        /// Resets only the border pen, which the getter rebuilds 1 px wide in the new colour.
        /// </summary>
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color InactiveBorderColor
        {
            get
            {
                return inactivebordercolor;
            }
            set
            {
                inactivebordercolor = value;
                InactiveBorderPen = null;
            }
        }

        [RefreshProperties(RefreshProperties.Repaint)]
        public Pen InactiveBorderPen
        {
            get
            {
                if (inactiveborderpen == null)
                {
                    inactiveborderpen = new Pen(inactivebordercolor, 1);
                }
                return inactiveborderpen;
            }
            set
            {
                if (inactiveborderpen != value)
                {
                    if (inactiveborderpen != null)
                    {
                        inactiveborderpen.Dispose();
                        inactiveborderpen = null;
                    }
                    inactiveborderpen = value;
                }
            }
        }

        [RefreshProperties(RefreshProperties.Repaint)]
        public Color FillColor
        {
            get
            {
                return fillcolor;
            }
            set
            {
                fillcolor = value;
                FillBrush = null;
            }
        }

        /// <summary>
        /// Fills the image area on every paint, whatever the state.
        /// </summary>
        [RefreshProperties(RefreshProperties.Repaint)]
        public Brush FillBrush
        {
            get
            {
                if (fillbrush == null)
                {
                    fillbrush = new SolidBrush(FillColor);
                }
                return fillbrush;
            }
            set
            {
                if (fillbrush != value)
                {
                    if (fillbrush != null)
                    {
                        fillbrush.Dispose();
                        fillbrush = null;
                    }
                    fillbrush = value;
                }
            }
        }


        /// <summary>
        /// The gallery object's label, or null when no object is set.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public string ImageName
        {
            get
            {
                if (MyGalleryObject != null)
                {
                    return MyGalleryObject.Label;
                }
                return null;
            }
        }

       
        
        [Browsable(false)]
        [ReadOnly(true)]
        public ImageSource NormalImage
        {
            get
            {
                if (MyGalleryObject != null)
                {
                    return MyGalleryObject.NormalImage;
                }
                return null;
            }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public ImageSource HoverImage
        {
            get
            {
                if (MyGalleryObject != null)
                {
                    return MyGalleryObject.HoverImage;
                }
                return null;
            }
        }

        /// <summary>
        /// Invalidate makes the tile repaint with the new label and images.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public IGalleryObject MyGalleryObject
        {
            get
            {
                return myObject;
            }
            set
            {
                myObject = value;
                Invalidate();
            }
        }


        /// <summary>
        /// The background is painted explicitly because the Opaque style leaves it to this method.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            // r is the image frame at the client origin, 79×80; t is the label strip below the
            // gap, starting at y = 85 and 30 px high.
            Rectangle r = new Rectangle(ClientRectangle.Location, new Size(WIDTH - 1, IMAGEHEIGHT));
            Rectangle t = new Rectangle(r.X, r.Y + IMAGEHEIGHT + SEPARATOR, r.Width, TEXTHEIGHT);
            // LineLimit draws only lines that fit fully in the 30 px strip; FitBlackBox lets
            // glyphs overhang the layout box.
            StringFormat sf = new StringFormat(StringFormatFlags.FitBlackBox | StringFormatFlags.LineLimit); ;
            e.Graphics.FillRectangle(FillBrush, r);
 

            // Checked and focused: a 2 px active border, an active-colour strip and white text.
            // Checked but unfocused: the inactive pen, brush and gray text. Unchecked: a thinner
            // inset border, no strip fill and black text.
            if (Checked)
            {
                if (this.ContainsFocus)
                {//if active
                    e.Graphics.DrawRectangle(ActiveBorderPen, r);
                    e.Graphics.FillRectangle(ActiveBrush, t);
                    e.Graphics.DrawString(ImageName, font, Brushes.White, t, sf);
                }
                else
                {
                    e.Graphics.DrawRectangle(InactiveBorderPen, r);
                    e.Graphics.FillRectangle(InActiveBrush, t);
                    e.Graphics.DrawString(ImageName, font, Brushes.Gray, t, sf);
                }
            }
            else
            {
                // Shrinks the frame by 1 px on each side, to 77×78 at (1,1).
                r.X += 1;
                r.Y += 1;
                r.Width -= 2;
                r.Height -= 2;
                e.Graphics.DrawRectangle(InactiveBorderPen, r);
                e.Graphics.DrawString(ImageName, font, Brushes.Black, t, sf);
            }
            // r is reused as the thumbnail rectangle (2,2,76,76), the same size as ImageArea.
            r.X = 2;
            r.Y = 2;
            r.Width = WIDTH - 4;
            r.Height = IMAGEHEIGHT - 4;
            // Under the mouse the hover image is preferred, falling back to the normal image; with
            // neither, only the fill shows.
            if (undermouse)
            {
                if (HoverImage != null)
                {
                    HoverImage.DrawThumbnail(e.Graphics, r);
                }
                else
                {
                    if (NormalImage != null)
                    {
                        NormalImage.DrawThumbnail(e.Graphics, r);
                    }
                }
            }
            else
            {
                if (NormalImage != null)
                {
                    NormalImage.DrawThumbnail(e.Graphics, r);
                }
            }
        }

        /// <summary>
        /// Arrow keys are reported as input keys, so they reach this control's key events instead
        /// of being handled as dialog navigation.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    return true;
                default:
                    return base.IsInputKey(keyData);
            }
        }

        /// <summary>
        /// Only the flag changes here; the hover image appears at the next repaint.
        /// </summary>
        private void GalleryItemControl_MouseEnter(object sender, EventArgs e)
        {
            undermouse = true;
        }

        private void GalleryItemControl_MouseLeave(object sender, EventArgs e)
        {
            undermouse = false;
        }



        /// <summary>
        /// The drag rectangle has the system drag size centred on the press point; for example, a
        /// 4×4 drag size pressed at (40,50) gives (38,48,4,4).
        /// </summary>
        private void GalleryItemControl_MouseDown(object sender, MouseEventArgs e)
        {
            Size s = SystemInformation.DragSize;
            dragrectangle = new Rectangle(new Point(e.X - (s.Width / 2), e.Y - (s.Height / 2)), s);
            if (FocusChanged != null)
            {
                FocusChanged(this, e);
            }
        }

        /// <summary>
        /// While the left button is held and the pointer is outside the drag rectangle, the hover
        /// flag is cleared and Refresh repaints at once with the normal image before the event is
        /// raised. dragrectangle is not cleared here, so each further move outside it repeats this.
        /// </summary>
        private void GalleryItemControl_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                if ((dragrectangle != Rectangle.Empty) && (!dragrectangle.Contains(e.X, e.Y)))
                {
                    if (MyGalleryObject != null)
                    {
                        undermouse = false;
                        Refresh();
                        if (GalleryItemDragged != null)
                        {
                            GalleryItemDragged(this, new GalleryItemDragEventArgs(MyGalleryObject));
                        }
                    }
                }
            }
            else
            {
                // Any move without the left button restores the default cursor.
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Passes the same args on, so a subscriber's settings, such as UseDefaultCursors, apply to
        /// the running drag.
        /// </summary>
        private void GalleryItemControl_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (GalleryItemGiveFeedback != null)
            {
                GalleryItemGiveFeedback(this, e);
            }
        }

        /// <summary>
        /// A subscriber can set Action on the shared args to continue, drop or cancel the drag.
        /// </summary>
        private void GalleryItemControl_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (GalleryItemQueryContinueDrag != null)
            {
                GalleryItemQueryContinueDrag(this, e);
            }
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // GalleryItemControl
            // 
            this.AllowDrop = true;
            this.MouseLeave += new System.EventHandler(this.GalleryItemControl_MouseLeave);
            this.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.GalleryItemControl_QueryContinueDrag);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GalleryItemControl_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.GalleryItemControl_MouseMove);
            this.MouseEnter += new System.EventHandler(this.GalleryItemControl_MouseEnter);
            this.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.GalleryItemControl_GiveFeedback);
            this.ResumeLayout(false);

        }
        #endregion
    }

    /// <summary>
    /// Summary description for GalleryItemDragEventArgs.
    /// </summary>
    public class GalleryItemDragEventArgs : EventArgs
    {
        /// <summary>
        /// The gallery object being dragged, taken from MyGalleryObject when the drag started.
        /// </summary>
        public IGalleryObject galleryObject;
        public GalleryItemDragEventArgs(IGalleryObject galObject)
        {
            galleryObject = galObject;
        }
    }
}
