/*
 * Draws a control with a rounded filled background, an optional outline, a title string and an
 * optional etched separator line, and gives it a Windows Forms designer that can realign and drag
 * that separator. Each paint rebuilds the two rounded paths from the current size and corner
 * radius. It then fills, outlines, and draws text and separator with brushes and a pen built
 * lazily from the color properties. The designer's hit test marks the separator as selected in the
 * control's public flag. The drag handlers then move SeparatorLocation through property
 * descriptors inside designer transactions.
 */
#region Using Directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

#endregion

namespace Zentevik.Pronto.Controls
{
    /// <summary>
    /// Rounded pane with a title and an optional separator line.
    /// </summary>
    [Designer(typeof(TextPaneDesignerClass))]
    public class TextPane : System.Windows.Forms.Control
    {
        #region Private members

        /// <summary>
        /// Fill outline, rebuilt on every paint from ClientRectangle shrunk by one pixel on each
        /// side.
        /// </summary>
        private GraphicsPath clientPath = new GraphicsPath();

        /// <summary>
        /// Outline drawn with BorderColorPen. It is rebuilt only while ShowBorder is true and uses
        /// the full ClientRectangle, so it sits one pixel outside the fill.
        /// </summary>
        private GraphicsPath borderPath = new GraphicsPath();

        /// <summary>
        /// Used as the side of each corner arc's bounding square, so the visible curve has half
        /// this radius. The constructor sets it again through CornerRadius.
        /// </summary>
        private int cornerRadius = 40;
        private bool showSeparator = true;

        #region Active Control region members

        /// <summary>
        /// Separator extent in pixels along its layout direction, measured from positionSeparator.
        /// </summary>
        private int lengthSeperator;
        /// <summary>
        /// Start of the separator in client coordinates: its top end when vertical, its left end
        /// when horizontal.
        /// </summary>
        private Point positionSeparator;
        #endregion

        #region text pane region members

        private string titleText;
        private Point titleTextPosition;
        /// <summary>
        /// Owned by the control, because the TitleFont setter disposes the previous font.
        /// </summary>
        private Font titleFont;
        private Color controlColor;

        private Color borderColor;

        private Color titleColor;

        /// <summary>
        /// Created on the first read of ControlBrush from controlColor and disposed when replaced.
        /// titleBrush and borderColorPen follow the same scheme.
        /// </summary>
        private SolidBrush controlBrush;

        private SolidBrush titleBrush;

        private Pen borderColorPen;

        private SeparatorLayout separatorLayout;

        /// <summary>
        /// Set by the designer's hit test while the pointer is over the separator. OnPaint then
        /// draws a 2x2 handle at each end, and the drag handlers move the separator only while this
        /// is true.
        /// </summary>
        public bool separatorSelected = false;

        #endregion Region

        /// <summary>
        /// Decides both whether borderPath is rebuilt and whether it is drawn.
        /// </summary>
        private bool showBorder;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #endregion

        #region Public/Internal/Protected Enum constructs

        /// <summary>
        /// Picks the axis SeparatorLength runs along, both in OnPaint and in the designer's hit
        /// rectangle.
        /// </summary>
        public enum SeparatorLayout
        {
            Horizontal = 0,

            Vertical = 1,
        }

        #endregion

        public TextPane()
        {
            InitializeComponent();

            // ResizeRedraw repaints the whole control on resize so the rounded paths follow the
            // new size. OptimizedDoubleBuffer avoids flicker from the several draw calls made per
            // paint.
            SetStyle(
                ControlStyles.ContainerControl |
                ControlStyles.ResizeRedraw |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.OptimizedDoubleBuffer,
                true);
            UpdateStyles();
            ControlColor = Color.Violet;
            TitleColor = Color.White;
            TabStop = false;
            // Size must be set before the two separator lines below, which derive from it. With
            // 100x100 the separator starts at (50, 5) and runs 90 pixels down.
            Size = new Size(100, 100);
            SeparatorLength = Height - 10;
            SeparatorLocation = new Point(Width / 2, 5);
            Separatorlayout = SeparatorLayout.Vertical;
            CornerRadius = 40;
            ShowSeparator = true;
            ShowBorder = true;
            BorderColor = Color.Gray;
            // If the font cannot be created, the system default font is used, so TitleFont stays
            // non-null and the title is still drawn.
            try
            {
                TitleFont = new Font("Arial", 22);
            }
            catch
            {
                TitleFont = SystemFonts.DefaultFont;
            }
        }

        #region TitleColor

        /// <summary>
        ///  *	Sets/Gets the title color
        /// </summary>
        /// <remarks>Controls the color of the Text label</remarks>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Appearance")]
        [Description("Sets the color of the control title.")]
        public Color TitleColor
        {
            get
            {
                return titleColor;
            }
            set
            {
                titleColor = value;
                // Assigning null through the property disposes the old brush. The next read of
                // TitleBrush builds a new one in the new color.
                TitleBrush = null;
            }
        } //TitleColor

        #endregion TitleColor

        #region TitleBrush

        /// <summary>
        ///  *	Sets/Gets the title brush
        /// </summary>
        [Browsable(false)] // not allowed in designer
        [RefreshProperties(RefreshProperties.All)]
        [Category("Appearance")]
        [Description("Sets/Gets the Brush used for the drawing the title")]
        public SolidBrush TitleBrush
        {
            get
            {
                if (titleBrush == null)
                {
                    titleBrush = new SolidBrush(TitleColor);
                }
                return titleBrush;
            }
            set
            {
                // Reassigning the current brush must return early; otherwise it would be disposed
                // and then stored.
                if (titleBrush == value)
                {
                    return;
                }
                if (titleBrush != null)
                {
                    titleBrush.Dispose();
                    titleBrush = null;
                }
                titleBrush = value;
            }
        }//titlebrush

        #endregion titlebrush

        #region Showborder

        /// <summary>
        ///  *	hides/Shows border
        /// </summary>
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Appearance")]
        [Description("Hides/Shows the border of the control")]
        public bool ShowBorder
        {
            get
            {
                return showBorder;
            }
            set
            {
                // No Invalidate here, so the change shows on the next paint. CornerRadius, title
                // and separator length and layout setters behave the same way.
                showBorder = value;
            }
        }//ShowBorder

        #endregion Showborder

        #region BorderColor

        [Category("Appearance")]
        public Color BorderColor
        {
            get
            {
                return borderColor;
            }
            set
            {
                borderColor = value;
                // Drops the cached pen so the next read creates a 2-pixel pen in the new color.
                BorderColorPen = null;
            }
        }//bordercolor

        #endregion BorderColor

        #region BorderColorPen

        [Browsable(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Appearance")]
        [Description("Pen used to draw the border of the control")]
        public Pen BorderColorPen
        {
            get
            {
                if (borderColorPen == null)
                {
                    borderColorPen = new Pen(BorderColor, 2);
                }
                return borderColorPen;
            }
            set
            {
                if (borderColorPen == value)
                {
                    return;
                }
                if (borderColorPen != null)
                {
                    borderColorPen.Dispose();
                    borderColorPen = null;
                }

                borderColorPen = value;
            }
        }//..BorderPen

        #endregion BorderPen
        /// <summary>
        /// Re-exposes the base BackColor only to attach designer attributes; its behaviour is
        /// unchanged.
        /// </summary>
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Appearance")]

        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
            }
        }//..Text Pane's background

        #region Controlcolor

        /// <summary>
        ///  *	fills the control's color in the control.
        /// </summary>
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Appearance")]
        [Description("Fills in the color in the control.")]
        public Color ControlColor
        {
            get
            {
                return controlColor;
            }
            set
            {
                controlColor = value;
                ControlBrush = null;
            }
        }//..ControlColor

        #endregion controlcolor

        #region ControlBrush

        [Browsable(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Appearance")]
        [Description("Fills in the color in the control.")]
        public SolidBrush ControlBrush
        {
            get
            {
                if (controlBrush == null)
                {
                    controlBrush = new SolidBrush(ControlColor);
                }
                return controlBrush;
            }
            set
            {
                if (controlBrush == value)
                {
                    return;
                }
                if (controlBrush != null)
                {
                    controlBrush.Dispose();
                    controlBrush = null;
                }
                controlBrush = value;
            }
        }//..Control Brush

        #endregion controlbrush

        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Increases/Decreases the corner radius of the control")]
        public int CornerRadius
        {
            get
            {
                return cornerRadius;
            }
            set
            {
                // OnPaint rebuilds the paths from this value. It also sets the default title
                // offset when TitleTextPosition is (0, 0).
                cornerRadius = value;
            }
        }

        #region TitleText

        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Appearance")]
        [Description("Sets/Gets the text on the control")]
        public string TitleText
        {
            get
            {
                return titleText;
            }
            set
            {
                titleText = value;
            }
        }//title text

        #endregion TitleText

        #region TitleTextPosition

        [RefreshProperties(RefreshProperties.All)]
        [Category("Appearance")]
        [Browsable(true)]
        [Description("Sets/Gets the position of the title text on the control")]
        public Point TitleTextPosition
        {
            get
            {
                return titleTextPosition;
            }
            set
            {
                // OnPaint treats (0, 0) as unset and replaces it with a spot derived from
                // CornerRadius.
                titleTextPosition = value;
            }
        }//..TitleTextPosition

        #endregion TitleTextPosition

        #region TitleFont

        [Category("Appearance")]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [Description("Sets/Gets the title text font.")]
        public Font TitleFont
        {
            get
            {
                return titleFont;
            }
            set
            {
                // Disposes the font held before storing the new one, so a font passed in becomes
                // owned by the control.
                if (titleFont != null)
                {
                    titleFont.Dispose();
                    titleFont = null;
                }
                titleFont = value;
            }
        }//..titlefont

        #endregion TitleFont

        #region ShowSeparator

        /// <summary>
        /// *	shows/hides the separator
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Separator-Layout")]
        [Browsable(true)]
        [Description("Shows/Hides the separator")]

        public bool ShowSeparator
        {
            get
            {
                return showSeparator;
            }
            set
            {
                showSeparator = value;
            }
        }//..ShowSeparator

        #endregion ShowSeparator

        #region SeparatorLocation

        /// <summary>
        /// *	sets the Separator's position
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Separator-Layout")]
        [Browsable(true)]
        [Description("Positions the separator")]

        public Point SeparatorLocation
        {
            get
            {
                return positionSeparator;
            }
            set
            {
                positionSeparator = value;
                // Only this separator setter repaints. The designer verbs set it last, so one
                // repaint shows layout, length and location together.
                Invalidate();
            }
        }//..SeparatorPosition

        #endregion SeparatorLocation

        #region SeparatorLength

        /// <summary>
        ///  * Sets the Seperator's depth/height
        /// </summary>
        [Category("Separator-Layout")]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Sets or Gets the length of the separator")]

        public int SeparatorLength
        {
            get
            {
                return lengthSeperator;
            }
            set
            {
                lengthSeperator = value;
            }
        }//..Separator'sLength

        #endregion SeparatorLength

        #region Separatorlayout

        /// <summary>
        /// *Sets the layout of the separator
        /// </summary>
        [Category("Separator-Layout")]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Denotes the horizontal or Vertical Layout of the separator")]

        public SeparatorLayout Separatorlayout
        {
            get
            {
                return separatorLayout;
            }
            set
            {
                separatorLayout = value;
            }
        }//..Separatorlayout

        #endregion separatorlayout

        #region overridden methods
        /// <summary>
        /// Builds the rounded paths of the control's background and border.
        /// </summary>
        public void CreateGraphicsPath()
        {
            // Reset clears the previous figure, since the same path object is reused on every
            // paint.
            clientPath.Reset();
            clientPath.FillMode = FillMode.Winding;
            RectangleF rectClient = (RectangleF)ClientRectangle;
            // Shrinking by one pixel keeps the fill inside the 2-pixel border drawn along the
            // unshrunk rectangle.
            rectClient.Inflate(-1, -1);
            float rectHeaderLeftPos = rectClient.Left;
            // Right and Bottom lie one past the last pixel, so 1 is subtracted. For example, a
            // 100x100 control gives a rectangle from (1, 1) to (98, 98).
            float rectHeaderRightPos = rectClient.Right - 1;
            float rectHeaderTopPos = rectClient.Top;
            float rectHeaderBottomPos = rectClient.Bottom - 1;
            // Keeps arc rectangles at least one unit wide when CornerRadius is zero or negative.
            float rectHeaderCornerRadius = Math.Max(cornerRadius, 1);
            clientPath.StartFigure();
            // Traced for 100x100 and radius 40: the left edge runs up from (1, 58) to (1, 41),
            // then the arc in box (1, 1, 40, 40) sweeps from 180° to 270°. Within one figure,
            // GraphicsPath joins each segment to the previous end point with a straight line.
            clientPath.AddLine(new PointF(rectHeaderLeftPos, rectHeaderBottomPos - rectHeaderCornerRadius), new PointF(rectHeaderLeftPos, rectHeaderTopPos + rectHeaderCornerRadius));
            clientPath.AddArc(new RectangleF(rectHeaderLeftPos, rectHeaderTopPos, rectHeaderCornerRadius, rectHeaderCornerRadius), 180, 90);
            clientPath.AddLine(new PointF(rectHeaderLeftPos + rectHeaderCornerRadius, rectHeaderTopPos), new PointF(rectHeaderRightPos - rectHeaderCornerRadius, rectHeaderTopPos));
            clientPath.AddArc(new RectangleF(rectHeaderRightPos - rectHeaderCornerRadius, rectHeaderTopPos, rectHeaderCornerRadius, rectHeaderCornerRadius), 270, 90);
            clientPath.AddLine(new PointF(rectHeaderRightPos, rectHeaderTopPos + rectHeaderCornerRadius), new PointF(rectHeaderRightPos, rectHeaderBottomPos - rectHeaderCornerRadius));
            clientPath.AddArc(new RectangleF(rectHeaderRightPos - rectHeaderCornerRadius, rectHeaderBottomPos - rectHeaderCornerRadius, rectHeaderCornerRadius, rectHeaderCornerRadius), 0, 90);
            clientPath.AddLine(new PointF(rectHeaderRightPos - rectHeaderCornerRadius, rectHeaderBottomPos), new PointF(rectHeaderLeftPos + rectHeaderCornerRadius, rectHeaderBottomPos));
            clientPath.AddArc(new RectangleF(rectHeaderLeftPos, rectHeaderBottomPos - rectHeaderCornerRadius, rectHeaderCornerRadius, rectHeaderCornerRadius), 90, 90);
            // Closing the figure joins the last arc back to the starting line.
            clientPath.CloseFigure();

            if (ShowBorder)
            {
                // When ShowBorder is false, the path keeps its last contents but is not drawn.
                borderPath.Reset();
                borderPath.FillMode = FillMode.Winding;
                RectangleF rectBorder = (RectangleF)ClientRectangle;

                float rectMainLeftPos = rectBorder.Left;
                float rectMainRightPos = rectBorder.Right - 1;
                float rectMainTopPos = rectBorder.Top;
                float rectMainBottomPos = rectBorder.Bottom - 1;
                float rectMainCornerRadius = Math.Max(cornerRadius, 1);
                borderPath.StartFigure();
                borderPath.AddLine(new PointF(rectMainLeftPos, rectMainBottomPos - rectMainCornerRadius), new PointF(rectMainLeftPos, rectMainTopPos + rectMainCornerRadius));
                borderPath.AddArc(new RectangleF(rectMainLeftPos, rectMainTopPos, rectMainCornerRadius, rectMainCornerRadius), 180, 90);
                borderPath.AddLine(new PointF(rectMainLeftPos + rectMainCornerRadius, rectMainTopPos), new PointF(rectMainRightPos - rectMainCornerRadius, rectMainTopPos));
                borderPath.AddArc(new RectangleF(rectMainRightPos - rectMainCornerRadius, rectMainTopPos, rectMainCornerRadius, rectMainCornerRadius), 270, 90);
                borderPath.AddLine(new PointF(rectMainRightPos, rectMainTopPos + rectMainCornerRadius), new PointF(rectMainRightPos, rectMainBottomPos - rectMainCornerRadius));
                borderPath.AddArc(new RectangleF(rectMainRightPos - rectMainCornerRadius, rectMainBottomPos - rectMainCornerRadius, rectMainCornerRadius, rectMainCornerRadius), 0, 90);
                borderPath.AddLine(new PointF(rectMainRightPos - rectMainCornerRadius, rectMainBottomPos), new PointF(rectMainLeftPos + rectMainCornerRadius, rectMainBottomPos));
                borderPath.AddArc(new RectangleF(rectMainLeftPos, rectMainBottomPos - rectMainCornerRadius, rectMainCornerRadius, rectMainCornerRadius), 90, 90);
                borderPath.CloseFigure();
            }
        }//clientbackground

        /// <summary>
        /// Handles drawing of the Panel's border and the background of the control.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            // The paths are rebuilt on every paint, so size and corner radius changes need no
            // extra bookkeeping.
            base.OnPaint(pe);
            this.CreateGraphicsPath();

            pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            pe.Graphics.PixelOffsetMode = PixelOffsetMode.HighSpeed;
            // Drawing order matters: the fill comes first, then the border over its edge, then the
            // title and separator on top.
            pe.Graphics.FillPath(ControlBrush, clientPath);
            if (ShowBorder)
            {
                pe.Graphics.DrawPath(BorderColorPen, borderPath);
            }

            if (TitleFont != null)
            {
                // An unset position of (0, 0) is replaced through the property, so the replacement
                // persists. A radius of 40 gives (10, 10).
                if (titleTextPosition.X == 0 && titleTextPosition.Y == 0)
                {
                    TitleTextPosition = new Point(cornerRadius / 4, cornerRadius / 4);
                }
                pe.Graphics.DrawString(TitleText, TitleFont, TitleBrush, TitleTextPosition.X, TitleTextPosition.Y);
            }
            if (showSeparator)
            {
                if (separatorLayout == SeparatorLayout.Horizontal)
                {
                    // A gray line plus a white line one pixel below it (or to its right when
                    // vertical) gives an etched look. For example, at (10, 50) with length 80, the
                    // gray line runs to (90, 50) and the white one from (10, 51) to (90, 51).
                    pe.Graphics.DrawLine(Pens.Gray, new Point(SeparatorLocation.X, SeparatorLocation.Y), new Point(SeparatorLength + SeparatorLocation.X, SeparatorLocation.Y));
                    pe.Graphics.DrawLine(Pens.White, new Point(SeparatorLocation.X, SeparatorLocation.Y + 1), new Point(SeparatorLength + SeparatorLocation.X, SeparatorLocation.Y + 1));
                    if (separatorSelected)
                    {
                        // Handles mark both ends while the designer has the separator selected.
                        // The far handle starts 2 pixels before the end, at (88, 50) in the
                        // example above.
                        pe.Graphics.DrawRectangle(Pens.Black, new Rectangle(SeparatorLocation.X, SeparatorLocation.Y, 2, 2));
                        pe.Graphics.DrawRectangle(Pens.Black, new Rectangle(SeparatorLocation.X + SeparatorLength - 2, SeparatorLocation.Y, 2, 2));
                    }
                }
                else
                {
                    pe.Graphics.DrawLine(Pens.Gray, new Point(SeparatorLocation.X, SeparatorLocation.Y), new Point(SeparatorLocation.X, SeparatorLength + SeparatorLocation.Y));
                    pe.Graphics.DrawLine(Pens.White, new Point(SeparatorLocation.X + 1, SeparatorLocation.Y), new Point(SeparatorLocation.X + 1, SeparatorLength + SeparatorLocation.Y));
                    if (separatorSelected)
                    {
                        pe.Graphics.DrawRectangle(Pens.Black, new Rectangle(SeparatorLocation.X, SeparatorLocation.Y, 2, 2));
                        pe.Graphics.DrawRectangle(Pens.Black, new Rectangle(SeparatorLocation.X, SeparatorLocation.Y + SeparatorLength - 2, 2, 2));
                    }
                }
            }
        }


        /// <summary>
        ///Performs operations associated with freeing Resources 
        ///for the control. Implements System.IDisposable.dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Clean up any resources being used.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Assigning null through these properties disposes the cached brush and pen via their
            // setters.
            ControlBrush = null;
            BorderColorPen = null;
            TitleBrush = null;

            // The paths are disposed whether or not disposing is true.
            if (clientPath != null)
            {
                clientPath.Dispose();
            }
            if (borderPath != null)
            {
                borderPath.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion Overridden Methods

        /// <summary>
        /// Zero margin, so layout around the pane adds no spacing.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            this.Margin = new System.Windows.Forms.Padding(0);
            ResumeLayout(false);
        }
    }

    #region Designer Class
    //////////////////////////////////////////////
    /// Designer Code
    //////////////////////////////////////////////

    internal class TextPaneDesignerClass : System.Windows.Forms.Design.ParentControlDesigner
    {
        /// <summary>
        /// The pane being designed, set by Initialize; every handler below reads or writes it.
        /// </summary>
        private TextPane txtPane;
        /// <summary>
        /// Cursor chosen by the last hit test. Null lets the base designer choose, as happens after
        /// a drag ends.
        /// </summary>
        private Cursor separatorCursor;
        private System.ComponentModel.Design.DesignerVerbCollection verbs;
        /// <summary>
        /// Drag origin, paired with the separator location when the drag began. OnMouseDragMove
        /// adds the pointer's travel to OrigX and OrigY.
        /// </summary>
        private Point mouseStart;

        private int OrigX;
        private int OrigY;

        /// <summary>
        /// Designer Initializattion
        /// </summary>
        /// <param name="component">Component being associated</param>
		public override void Initialize(System.ComponentModel.IComponent component)
        {
            base.Initialize(component);
            txtPane = (TextPane)component;
        }


        /// <summary>
        /// Additional verb members
        /// </summary>
        public override System.ComponentModel.Design.DesignerVerbCollection Verbs
        {
            get
            {
                // The collection is built once and then reused on every read.
                if (verbs == null)
                {
                    verbs = new System.ComponentModel.Design.DesignerVerbCollection();
                    verbs.Add(new System.ComponentModel.Design.DesignerVerb("Separator Horizontal Alignment", new EventHandler(OnHorzAlign)));
                    verbs.Add(new System.ComponentModel.Design.DesignerVerb("Separator Vertical Alignment", new EventHandler(OnVertAlign)));
                }
                return verbs;
            }
        }//verbs

        private void OnHorzAlign(object sender, System.EventArgs e)
        {
            // Without a designer host, nothing changes.
            System.ComponentModel.Design.IDesignerHost designHost = (System.ComponentModel.Design.IDesignerHost)GetService(typeof(System.ComponentModel.Design.IDesignerHost));
            if (designHost != null)
            {
                System.ComponentModel.Design.DesignerTransaction dt = null;

                try
                {
                    // The transaction groups the three property changes into one undoable step.
                    dt = designHost.CreateTransaction(txtPane.Name + "Horizontal Layout");

                    //change property
                    Point newLocation = new Point(10, txtPane.Height / 2);
                    // For a 100x100 pane, the separator starts at (10, 50) and runs 80 pixels,
                    // leaving 10 pixels at each side.
                    int newLength = txtPane.Width - 20;
                    // Setting values through property descriptors, rather than the properties
                    // directly, lets the designer record the change for undo and code
                    // serialization. The names must match the property names exactly, including
                    // the lower-case l in Separatorlayout.
                    PropertyDescriptor propDesc = System.ComponentModel.TypeDescriptor.GetProperties(txtPane)["Separatorlayout"];
                    propDesc.SetValue(txtPane, TextPane.SeparatorLayout.Horizontal);
                    propDesc = System.ComponentModel.TypeDescriptor.GetProperties(txtPane)["SeparatorLength"];
                    propDesc.SetValue(txtPane, newLength);
                    propDesc = System.ComponentModel.TypeDescriptor.GetProperties(txtPane)["SeparatorLocation"];
                    propDesc.SetValue(txtPane, newLocation);
                }
                finally
                {
                    // Committed in finally, so changes made before an exception are still kept.
                    if (dt != null)
                    {
                        dt.Commit();
                    }
                }
            }//designhost

        }

        private void OnVertAlign(object sender, System.EventArgs e)
        {
            System.ComponentModel.Design.IDesignerHost designHost = (System.ComponentModel.Design.IDesignerHost)GetService(typeof(System.ComponentModel.Design.IDesignerHost));
            if (designHost != null)
            {
                System.ComponentModel.Design.DesignerTransaction dt = null;

                try
                {
                    dt = designHost.CreateTransaction(txtPane.Name + "Vertical Layout");
                    //change property
                    Point newLocation = new Point(txtPane.Width / 2, 5);
                    // For a 100x100 pane, this gives a 95-pixel separator starting at (50, 5).
                    int newLength = txtPane.Height - 5;
                    PropertyDescriptor propDesc = System.ComponentModel.TypeDescriptor.GetProperties(txtPane)["Separatorlayout"];
                    propDesc.SetValue(txtPane, TextPane.SeparatorLayout.Vertical);
                    propDesc = System.ComponentModel.TypeDescriptor.GetProperties(txtPane)["SeparatorLength"];
                    propDesc.SetValue(txtPane, newLength);
                    propDesc = System.ComponentModel.TypeDescriptor.GetProperties(txtPane)["SeparatorLocation"];
                    propDesc.SetValue(txtPane, newLocation);
                }
                finally
                {
                    if (dt != null)
                    {
                        dt.Commit();
                    }
                }
            }//designhost
        }//onvert..


        protected override bool GetHitTest(Point point)
        {
            // The point arrives in screen coordinates, while the separator rectangle is in client
            // coordinates.
            Point ptClient = Control.PointToClient(point);
            int width = 0;
            int height = 0;
            // The hit rectangle is 2 pixels thick across the separator and SeparatorLength long
            // along it.
            if (txtPane.Separatorlayout == TextPane.SeparatorLayout.Horizontal)
            {
                width = txtPane.SeparatorLength;
                height = 2;
            }
            else
            {
                height = txtPane.SeparatorLength;
                width = 2;
            }
            Rectangle rctSeparator = new Rectangle(txtPane.SeparatorLocation.X, txtPane.SeparatorLocation.Y, width, height);
            if (rctSeparator.Contains(ptClient))
            {
                txtPane.separatorSelected = true;
                separatorCursor = Cursors.Arrow;
            }
            else
            {
                txtPane.separatorSelected = false;

                separatorCursor = Cursors.SizeAll;
            }
            // Returning false leaves mouse handling to the designer, so drags reach the
            // OnMouseDrag overrides below rather than the control.
            return false;
        }//..gethittest

        protected override void OnMouseDragBegin(int x, int y)
        {
            // Only a drag that starts while the hit test has selected the separator is taken over.
            // Any other drag goes to the base designer, which moves or sizes the pane.
            if (txtPane.separatorSelected)
            {
                mouseStart = new Point(x, y);
                // Capturing the mouse keeps move events coming when the pointer leaves the pane.
                Control.Capture = true;
                OrigX = txtPane.SeparatorLocation.X;
                OrigY = txtPane.SeparatorLocation.Y;
            }
            else
            {
                base.OnMouseDragBegin(x, y);
            }
        }//..onmousedragbegin

        protected override void OnMouseDragEnd(bool cancel)
        {
            if (txtPane.separatorSelected)
            {
                separatorCursor = null;
                txtPane.separatorSelected = false;
                // Offsetting by its own negation resets mouseStart to (0, 0).
                mouseStart.Offset(-mouseStart.X, -mouseStart.Y);
                Control.Capture = false;
            }
            else
            {
                base.OnMouseDragEnd(cancel);
            }
        }//.._mousedragend

        protected override void OnMouseDragMove(int x, int y)
        {
            //if the cursor within the Separator 
            //then do the operation that you wanted
            if (txtPane.separatorSelected)
            {
                PropertyDescriptor propDesc;
                System.ComponentModel.Design.IDesignerHost designHost = (System.ComponentModel.Design.IDesignerHost)GetService(typeof(System.ComponentModel.Design.IDesignerHost));
                if (designHost != null)
                {
                    System.ComponentModel.Design.DesignerTransaction dt = null;

                    try
                    {
                        // Each move step runs in its own transaction.
                        dt = designHost.CreateTransaction(txtPane.Name + "Horizontal Layout");

                        // Only the pointer's travel since the drag began is used, so the
                        // coordinate space of x and y cancels out.
                        int newX = (x - mouseStart.X) + OrigX;
                        int newY = (y - mouseStart.Y) + OrigY;
                        // Clamps to the pane. On a 100-pixel-wide pane, starting at X 50 and
                        // dragging 60 right gives 110, which becomes 96. Values below zero become
                        // 0, and a value of exactly the width is kept as is.
                        newX = (newX > txtPane.Size.Width ? txtPane.Size.Width - 4 : newX);
                        newX = (newX < 0 ? 0 : newX);
                        newY = (newY > txtPane.Size.Height ? txtPane.Size.Height - 4 : newY);
                        newY = (newY < 0 ? 0 : newY);

                        propDesc = System.ComponentModel.TypeDescriptor.GetProperties(txtPane)["SeparatorLocation"];
                        propDesc.SetValue(txtPane, new Point(newX, newY));
                    }
                    finally
                    {
                        if (dt != null)
                        {
                            dt.Commit();
                        }
                    }
                }//..designhost
            }
            else
            {
                //Relay the message to the base class
                base.OnMouseDragMove(x, y);
            }
        }//onmousedragmove

        protected override void OnSetCursor()
        {
            // separatorCursor is null before any hit test and after a drag ends.
            if (separatorCursor == null)
            {
                base.OnSetCursor();
            }
            else
            {
                Cursor.Current = separatorCursor;
            }
            return;
        }

        protected override void Dispose(bool disposing)
        {
            // Clean up any resources being used.
            base.Dispose(disposing);
        }

    }//txtPaneDesignerClass

    #endregion Designer Class
}//..Namespace
